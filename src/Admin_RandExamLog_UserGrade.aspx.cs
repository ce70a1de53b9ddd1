/*
 * Shows one user's answers to one randomly generated exam and lets an administrator grade them by
 * hand. Two IDs from the query string, the exam and the user's reply record, are kept in ViewState
 * and used to reach three stores: the answer database named by ExamLogdb.GetRandExamDbName, a
 * question database file under ExamMaindb named after both IDs, and the user database reached
 * through Userdb. BindGrid joins answer rows with question titles and type names taken from the
 * question file, while GetAllScore, GetAllUserScore and GetUserName build the heading label.
 * Saving a row writes its score, recomputes the reply's total into RandExamReplyLog, then rebinds,
 * refreshes the heading and logs the heading text from before and after.
 */
using System;
using System.Data;
using System.IO;
using System.Web;
using System.Web.UI.WebControls;
using EvviTro;

public partial class Admin_RandExamLog_UserGrade : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        //先检查管理员是否登录
        Admin_CheckLogin.CheckLogin(this.Page);

        // Grading is done row by row with postbacks, so the scroll position is restored after each
        // one.
        this.Page.MaintainScrollPositionOnPostBack = true;

        if (!Page.IsPostBack)
        {
            // Both IDs are required; if either is missing, a message is written and Response.End
            // stops the request, so the parsing below only runs with both present.
            if (Request.QueryString["RandExamReplyLogID"] != null)
            {
                ViewState["RandExamReplyLogID"] = Request.QueryString["RandExamReplyLogID"].ToString().Trim();
            }
            else
            {
                prg.WriteMSG(this.Page, "必须要有RandExamReplyLogID参数！");
                Response.End();
            }
            if (Request.QueryString["RandExamLogID"] != null)
            {
                ViewState["RandExamLogID"] = Request.QueryString["RandExamLogID"].ToString().Trim();
            }
            else
            {
                prg.WriteMSG(this.Page, "必须要有RandExamLogID参数！");
                Response.End();
            }

            // Both values are parsed as int here, so a non-numeric ID throws FormatException
            // before anything is shown.
            int RandExamLogID = int.Parse(ViewState["RandExamLogID"].ToString());
            int RandExamReplyLogID = int.Parse(ViewState["RandExamReplyLogID"].ToString());
            string UserName = GetUserName(RandExamReplyLogID);
            double UserScore = GetAllUserScore(RandExamLogID, RandExamReplyLogID);
            double AllScore = GetAllScore(RandExamLogID, RandExamReplyLogID);
            // The heading shows the user name, then the exam total (sum of Score) and the user's
            // total (sum of UserScore) for this reply.
            lblUserName.Text = string.Format("{0}　答题情况(试卷总分：{1}，用户得分：{2})", UserName, AllScore, UserScore);
            BindGrid(RandExamLogID, RandExamReplyLogID);
        }
    }

    /// <summary>
    /// 绑定数据表 RandExamReplyDetailLog 到网格
    /// </summary>
    /// <param name="RandExamLogID"></param>
    /// <param name="RandExamReplyLogID"></param>
    private void BindGrid(int RandExamLogID, int RandExamReplyLogID)
    {
        //临时数据库名称
        string dbName;
        // The question file's name depends on both IDs; e.g. exam 5 and reply 12 give
        // ExamMaindb\RandExamLogTest_5_12.db, which is then mapped to a physical server path.
        dbName = @"ExamMaindb\RandExamLogTest_{0}_{1}.db";
        dbName = string.Format(dbName, RandExamLogID, RandExamReplyLogID);
        dbName = HttpContext.Current.Server.MapPath(dbName);
        FileInfo fi = new FileInfo(dbName);
        // If that file does not exist the method returns before binding, and the grid is left as
        // it was.
        if (!fi.Exists) return;

        ExamLogTestdb db = new ExamLogTestdb(dbName);           //临时数据库对象

        //用户数据库名称
        string dbNameUser = ExamLogdb.GetRandExamDbName(RandExamLogID, RandExamReplyLogID);

        //先从返回数据库得到table数据
        string sql;
        // Answer rows come from the answer database, ordered by type and then by question, so all
        // questions of one type sit together.
        sql = "SELECT AllTestid,TableName,Tableid,ChildTableid,Answer,Reply,Score,UserScore,Styleid";
        sql += " FROM RandExamReplyDetailLog WHERE RandExamReplyLogID={0} ORDER BY Styleid,AllTestid";
        sql = string.Format(sql, RandExamReplyLogID);
        DataTable RandExamReplyDetailLog = ExamLogdb.CreateDataTable(sql, dbNameUser);
        // Two string columns that the query does not return are added, and the loop below fills
        // them for display.
        DataColumn dtColumn = new DataColumn();

        //添加表头：MainTitle
        dtColumn.DataType = System.Type.GetType("System.String");
        dtColumn.ColumnName = "MainTitle";
        dtColumn.Caption = "MainTitle";
        RandExamReplyDetailLog.Columns.Add(dtColumn);

        //添加表头：Style
        dtColumn = new DataColumn();
        dtColumn.DataType = System.Type.GetType("System.String");
        dtColumn.ColumnName = "Style";
        dtColumn.Caption = "Style";
        RandExamReplyDetailLog.Columns.Add(dtColumn);

        int TableID, Styleid;
        string MainTitle;
        string Style;
        string StyleType;

        foreach (DataRow dr in RandExamReplyDetailLog.Rows)
        {
            // The query returns Tableid but the row is read as TableID; DataTable column lookup
            // falls back to a case-insensitive match, so both name the same column.
            TableID = int.Parse(dr["TableID"].ToString());
            Styleid = int.Parse(dr["Styleid"].ToString());

            MainTitle = "";
            Style = "";
            StyleType = "";
            // Reads the type name and type code from the Style table in the question file, opening
            // a separate connection for each answer row.
            GetStyleType(Styleid, dbName, out Style, out StyleType);

            // The type code picks the question table whose MainTitle is shown; if the question row
            // is missing, an exception stops the page.
            switch (StyleType)
            {
                case "ATEST":
                    {
                        sql = "SELECT MainTitle FROM ATEST WHERE ATestid={0}";
                        sql = string.Format(sql, TableID);
                        DataTable ATEST = db.CreateDataTable(sql);
                        if (ATEST.Rows.Count > 0)
                        {
                            MainTitle = ATEST.Rows[0]["MainTitle"].ToString().Trim();
                        }
                        else
                        {
                            throw new System.Exception(string.Format("表ATEST中没有ATestid={0}的数据，请检查！", TableID));
                        }
                    }
                    break;
                case "XTEST":
                    {
                        sql = "SELECT MainTitle FROM XTEST WHERE XTestid={0}";
                        sql = string.Format(sql, TableID);
                        DataTable XTEST = db.CreateDataTable(sql);
                        if (XTEST.Rows.Count > 0)
                        {
                            MainTitle = XTEST.Rows[0]["MainTitle"].ToString().Trim();
                        }
                        else
                        {
                            throw new System.Exception(string.Format("表XTEST中没有XTestid={0}的数据，请检查！", TableID));
                        }
                    }
                    break;
                case "BTEST":
                    {
                        // B and A3 types show a fixed label instead of a looked-up title.
                        MainTitle = "B型题";
                    }
                    break;
                case "A3TEST":
                    {
                        MainTitle = "A3型题";
                    }
                    break;
                case "JDTEST":
                    {
                        sql = "SELECT MainTitle FROM JDTEST WHERE JDTestid={0}";
                        sql = string.Format(sql, TableID);
                        DataTable JDTEST = db.CreateDataTable(sql);
                        if (JDTEST.Rows.Count > 0)
                        {
                            MainTitle = JDTEST.Rows[0]["MainTitle"].ToString().Trim();
                        }
                        else
                        {
                            throw new Exception(string.Format("表JDTEST中没有JDTestid={0}的数据，请检查！", TableID));
                        }
                    }
                    break;
                case "TKTEST":
                    {
                        sql = "SELECT MainTitle FROM TKTEST WHERE TKTestid={0}";
                        sql = string.Format(sql, TableID);
                        DataTable TKTEST = db.CreateDataTable(sql);
                        if (TKTEST.Rows.Count > 0)
                        {
                            MainTitle = TKTEST.Rows[0]["MainTitle"].ToString().Trim();
                        }
                        else
                        {
                            throw new Exception(string.Format("表TKTEST中没有TKTestid={0}的数据，请检查！", TableID));
                        }
                    }
                    break;
                case "PDTEST":
                    {
                        sql = "SELECT MainTitle FROM PDTEST WHERE PDTestid={0}";
                        sql = string.Format(sql, TableID);
                        DataTable PDTEST = db.CreateDataTable(sql);
                        if (PDTEST.Rows.Count > 0)
                        {
                            MainTitle = PDTEST.Rows[0]["MainTitle"].ToString().Trim();
                        }
                        else
                        {
                            throw new Exception(string.Format("表PDTEST中没有PDTestid={0}的数据，请检查！", TableID));
                        }
                    }
                    break;
                default:
                    {
                        // An unknown type code writes a message naming it and ends the response,
                        // so no grid is shown for any row.
                        EvviTro.prg.WriteMSG(this.Page, string.Format("题型[{0}]暂无处理方式，请与作者联系！", StyleType));
                        Response.End();
                    }
                    break;
            }
            dr["MainTitle"] = MainTitle;
            dr["Style"] = Style;
        }
        db.CloseConnection();

        // AcceptChanges marks the filled-in columns as unchanged before the table is bound.
        RandExamReplyDetailLog.AcceptChanges();
        grvTest.DataSource = RandExamReplyDetailLog;
        // AllTestid is the data key so RowUpdating can find which answer row was edited.
        grvTest.DataKeyNames = new string[] { "AllTestid" };
        grvTest.DataBind();
    }


    private double GetAllScore(int RandExamLogID, int RandExamReplyLogID)
    {
        //用户数据库名称
        string dbName = ExamLogdb.GetRandExamDbName(RandExamLogID, RandExamReplyLogID);
        string sql;
        // IFNULL turns the NULL sum over zero matching rows into 0, and an aggregate without GROUP
        // BY always returns one row, so Rows[0] exists.
        sql = "SELECT IFNULL(SUM(Score),0) FROM RandExamReplyDetailLog WHERE RandExamReplyLogID={0}";
        sql = string.Format(sql, RandExamReplyLogID);

        DataTable dt = ExamLogdb.CreateDataTable(sql, dbName);

        return Convert.ToDouble(dt.Rows[0][0].ToString());
    }

    private double GetAllUserScore(int RandExamLogID, int RandExamReplyLogID)
    {
        //用户数据库名称
        string dbName = ExamLogdb.GetRandExamDbName(RandExamLogID, RandExamReplyLogID);
        string sql;
        sql = "SELECT IFNULL(SUM(UserScore),0) FROM RandExamReplyDetailLog WHERE RandExamReplyLogID={0}";
        sql = string.Format(sql, RandExamReplyLogID);

        DataTable dt = ExamLogdb.CreateDataTable(sql, dbName);

        return Convert.ToDouble(dt.Rows[0][0].ToString());
    }


    /// <summary>
    /// The name comes from the user database by joining the reply record to TestUser on UserID; a
    /// missing row throws instead of returning an empty name.
    /// </summary>
    private string GetUserName(int RandExamReplyLogID)
    {
        string sql;
        sql = "SELECT B.UserName";
        sql += " FROM RandExamReplyLog A,TestUser B";
        sql += " WHERE A.UserID=B.UserID AND A.RandExamReplyLogID={0}";
        sql = string.Format(sql, RandExamReplyLogID);

        DataTable RandExamReplyLog = Userdb.CreateDataTable(sql);
        if (RandExamReplyLog.Rows.Count > 0)
        {
            return RandExamReplyLog.Rows[0][0].ToString();
        }
        else
        {
            throw new System.Exception(string.Format("表RandExamReplyLog中 RandExamReplyLogID={0}的数据不存在，可能已被删除，还要检查表：UserName", RandExamReplyLogID));
        }
    }

    /// <summary>
    /// Reads the display name and type code of one Style row from the given question file; the out
    /// values are set only when the row exists, and otherwise it throws.
    /// </summary>
    private void GetStyleType(int Styleid, string dbName, out string Style, out string StyleType)
    {
        string sql;
        sql = "SELECT Style,Type FROM Style WHERE Styleid={0}";
        sql = string.Format(sql, Styleid);
        ExamLogTestdb db = new ExamLogTestdb(dbName);
        DataTable dt = db.CreateDataTable(sql);
        db.CloseConnection();

        if (dt.Rows.Count > 0)
        {
            Style = dt.Rows[0]["Style"].ToString();
            StyleType = dt.Rows[0]["Type"].ToString();
        }
        else
        {
            throw new System.Exception(string.Format("表Style中Styleid={0}的数据不存在，可能已被删除", Styleid));
        }
    }

    protected void btnRefresh_Click(object sender, EventArgs e)
    {
        // Leaves any edit mode and rebinds from the databases, so changes saved elsewhere show up.
        grvTest.EditIndex = -1;
        int RandExamLogID = int.Parse(ViewState["RandExamLogID"].ToString());
        int RandExamReplyLogID = int.Parse(ViewState["RandExamReplyLogID"].ToString());
        BindGrid(RandExamLogID, RandExamReplyLogID);
    }

    protected void btnGoBack_Click(object sender, EventArgs e)
    {
        int RandExamLogID = int.Parse(ViewState["RandExamLogID"].ToString());
        // Goes back to the user list for the same exam.
        Response.Redirect(string.Format("Admin_RandExamLog_User.aspx?RandExamLogID={0}", RandExamLogID));
    }

    protected void grvTest_RowCancelingEdit(object sender, GridViewCancelEditEventArgs e)
    {
        grvTest.EditIndex = -1;
        int RandExamLogID = int.Parse(ViewState["RandExamLogID"].ToString());
        int RandExamReplyLogID = int.Parse(ViewState["RandExamReplyLogID"].ToString());
        BindGrid(RandExamLogID, RandExamReplyLogID);
    }
    protected void grvTest_RowEditing(object sender, GridViewEditEventArgs e)
    {
        grvTest.EditIndex = e.NewEditIndex;
        int RandExamLogID = int.Parse(ViewState["RandExamLogID"].ToString());
        int RandExamReplyLogID = int.Parse(ViewState["RandExamReplyLogID"].ToString());
        BindGrid(RandExamLogID, RandExamReplyLogID);
    }

    protected void grvTest_RowUpdating(object sender, GridViewUpdateEventArgs e)
    {
        int RandExamLogID = int.Parse(ViewState["RandExamLogID"].ToString());
        int RandExamReplyLogID = int.Parse(ViewState["RandExamReplyLogID"].ToString());
        //用户数据库名称
        string dbNameUser = ExamLogdb.GetRandExamDbName(RandExamLogID, RandExamReplyLogID);

        // The edited row's AllTestid comes from DataKeys, which BindGrid set, and not from a
        // visible cell.
        int AllTestid = Convert.ToInt32(grvTest.DataKeys[e.RowIndex].Values[0].ToString());

        double UserScore;                       //分数

        try
        {
            GridViewRow gr = grvTest.Rows[e.RowIndex];    //要修改的行对象
            // Cell 6 must be the UserScore column; in edit mode its first control is the TextBox.
            TextBox txtScore = (TextBox)gr.Cells[6].Controls[0];//UserScore

            string strID = txtScore.ID;
            UserScore = Convert.ToDouble(txtScore.Text.Trim());

            //检查分数的大小不能超过试卷题型设置里的分值
            string sql;
            // Finds the answer row's type so its maximum score can be read from the question
            // file's Style table.
            sql = "SELECT styleID FROM RandExamReplyDetailLog WHERE AllTestid={0}";
            sql = string.Format(sql, AllTestid);
            DataTable dtStyle = ExamLogdb.CreateDataTable(sql, dbNameUser);
            string StyleID = dtStyle.Rows[0][0].ToString();

            //临时数据库名称
            string dbNameTest = @"ExamMaindb\RandExamLogTest_{0}_{1}.db";
            dbNameTest = string.Format(dbNameTest, RandExamLogID, RandExamReplyLogID);
            dbNameTest = HttpContext.Current.Server.MapPath(dbNameTest);
            FileInfo fi = new FileInfo(dbNameTest);
            // If the question file is missing, the cap is not checked and the entered score is
            // saved as typed.
            if (fi.Exists)
            {
                ExamLogTestdb db = new ExamLogTestdb(dbNameTest);           //临时数据库对象

                sql = "SELECT Score FROM Style WHERE StyleID={0}";
                sql = string.Format(sql, StyleID);
                DataTable dtScore = db.CreateDataTable(sql);
                double ScoreMax = Convert.ToDouble(dtScore.Rows[0][0].ToString());

                // E.g. with a Style score of 5, entering 6 shows an alert naming 5 and nothing is
                // saved, while 5 or less goes on to the update.
                if (UserScore > ScoreMax)
                {
                    this.Page.RegisterStartupScript("", string.Format("<SCRIPT>alert('分值太大，请输入小于等于{0}的数！')</SCRIPT>", ScoreMax));
                    return;
                }
            }



        }
        catch (Exception)
        {
            // Parse errors and missing lookup rows both end here, with an alert asking for a
            // correctly entered score and no write.
            this.Page.RegisterStartupScript("", "<SCRIPT>alert('请正确填写分数！')</SCRIPT>");
            return;
        }


        string sqlUser;
        sqlUser = "UPDATE RandExamReplyDetailLog SET UserScore={0},IsRight='{1}',IsGrade='{2}' WHERE AllTestid={3}";

        // Any score above zero marks the answer right; e.g. 0 stores IsRight FALSE and 2.5 stores
        // TRUE, while IsGrade is always set to TRUE here.
        string IsRight = "FALSE";
        if (UserScore > 0)
        {
            IsRight = "TRUE";
        }
        sqlUser = string.Format(sqlUser, UserScore, IsRight, "TRUE", AllTestid);
        ExamLogdb.ExecuteSQL(sqlUser, dbNameUser);

        //更新返回数据库的得分值 UserScore
        sqlUser = "SELECT SUM(UserScore) FROM RandExamReplyDetailLog WHERE RandExamReplyLogID={0}";
        // This SUM has no IFNULL, so it yields an empty value when no rows match, and the check
        // below then keeps the total at 0.
        sqlUser = string.Format(sqlUser, RandExamReplyLogID);
        DataTable dt = ExamLogdb.CreateDataTable(sqlUser, dbNameUser);
        double ScoreUserTotal = 0;
        if (dt.Rows[0][0].ToString().Trim() != "")
        {
            ScoreUserTotal = Convert.ToDouble(dt.Rows[0][0].ToString());
        }

        string sqlControl;
        sqlControl = "UPDATE RandExamReplyLog SET UserScore={0} WHERE RandExamReplyLogID={1}";
        sqlControl = string.Format(sqlControl, ScoreUserTotal, RandExamReplyLogID);
        // The new total is copied into the reply record in the user database so it matches the sum
        // of the detail rows.
        Userdb.ExecuteSQL(sqlControl);


        grvTest.EditIndex = -1;
        // Rebinding after the writes shows the saved score and leaves edit mode, since EditIndex
        // was just reset.
        BindGrid(RandExamLogID, RandExamReplyLogID);

        //给 lblUserName赋值
        string UserName = GetUserName(RandExamReplyLogID);
        UserScore = GetAllUserScore(RandExamLogID, RandExamReplyLogID);
        double AllScore = GetAllScore(RandExamLogID, RandExamReplyLogID);
        // The heading text from before the refresh is kept so the log entry records both the old
        // and the new totals.
        string strTemp = lblUserName.Text;
        lblUserName.Text = string.Format("{0}　答题情况(试卷总分：{1}，用户得分：{2})", UserName, AllScore, UserScore);

        prg.AddOperateLog(this.Page, "手工阅卷，数据文件：" + dbNameUser, "修改前：" + strTemp + "；修改后：" + lblUserName.Text);
    }
}
