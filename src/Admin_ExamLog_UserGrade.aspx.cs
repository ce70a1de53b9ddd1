/*
 * Lets an administrator view and hand-grade the answers of one exam submission. Page_Load requires
 * the ExamReplyLogID and ExamLogID query parameters and stores them in ViewState, where every
 * postback handler reads them back. It then shows the user name with the paper total and the
 * user's score. BindGrid reads the submission's detail rows from the database named by
 * ExamLogdb.GetExamDbName, and looks up each question's stem and type name in the exam's test file
 * ExamMaindb\ExamLogTest_{ExamLogID}.db. Row updating checks the entered score against the
 * question type's full score, saves it to the detail row, re-sums the scores into ExamReplyLog
 * through Userdb, rebinds the grid and writes an operation log with the headline before and after.
 */
using EvviTro;
using System;
using System.Data;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.IO;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

public partial class Admin_ExamLog_UserGrade : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        // Runs on every request, postbacks included, before any parameter is read.
        EvviTro.Admin_CheckLogin.CheckLogin(this.Page);
        // Editing a row causes a postback and a rebind, so this keeps the browser from jumping
        // back to the top of a long grid.
        this.Page.MaintainScrollPositionOnPostBack = true;
        if (!IsPostBack)
        {

            // The trimmed ids are kept in ViewState because the edit, update, refresh and back
            // handlers read them from there on later postbacks.
            if (Request.QueryString["ExamReplyLogID"] != null)
            {
                ViewState["ExamReplyLogID"] = Request.QueryString["ExamReplyLogID"].ToString().Trim();
            }
            else
            {
                prg.WriteMSG(this.Page, "必须要有ExamReplyLogID参数！");
                // Response.End stops the request here, so the int.Parse calls below never see a
                // missing id.
                Response.End();
            }
            if (Request.QueryString["ExamLogID"] != null)
            {
                ViewState["ExamLogID"] = Request.QueryString["ExamLogID"].ToString().Trim();
            }
            else
            {
                prg.WriteMSG(this.Page, "必须要有ExamLogID参数！");
                Response.End();
            }
            // int.Parse throws FormatException if a query value is not an integer, for example
            // ExamLogID=abc.
            int ExamLogID = int.Parse(ViewState["ExamLogID"].ToString());
            int ExamReplyLogID = int.Parse(ViewState["ExamReplyLogID"].ToString());
            string UserName = GetUserName(ExamReplyLogID);
            // Both totals are sums over this submission's ExamReplyDetailLog rows, UserScore for
            // the user's score and Score for the full marks.
            double userscore = GetAllUserScore(ExamLogID, ExamReplyLogID);
            double fullscore = GetAllScore(ExamLogID, ExamReplyLogID);
            lblUserName.Text = string.Format("{0}　答题情况(试卷总分：{1}，用户得分：{2})", UserName,fullscore,userscore);
            BindGrid(ExamLogID, ExamReplyLogID);
        }
    }
    /// <param name="ExamLogID">考试记录编号</param>
    /// <param name="ExamReplyLogID">试卷记录编号</param>
    private void BindGrid(int ExamLogID,int ExamReplyLogID)
    {
        // The path is relative to the page and is mapped to a physical file. For example,
        // ExamLogID 12 gives ExamMaindb\ExamLogTest_12.db. If that file does not exist, the grid
        // is not bound at all.
        string dbPath = @"ExamMaindb\ExamLogTest_{0}.db";
        dbPath = string.Format(dbPath, ExamLogID);
        dbPath = Server.MapPath(dbPath);
        System.IO.FileInfo fi = new System.IO.FileInfo(dbPath);
        if (fi.Exists)
        {
            EvviTro.ExamLogTestdb db = new EvviTro.ExamLogTestdb(dbPath);
            // The answer rows and the question stems come from two different stores: the answer
            // rows come from the database chosen by both ids, and the stems come from the test
            // file opened above.
            string strdbName = EvviTro.ExamLogdb.GetExamDbName(ExamLogID, ExamReplyLogID);
            // Ordering by Styleid and then AllTestid groups the rows by question type in the grid.
            string strsql = "SELECT ExamReplyDetailLogID,AllTestid,TableName,Tableid,ChildTableid,Answer,Reply,Score,UserScore,Styleid FROM ExamReplyDetailLog WHERE ExamReplyLogID={0} ORDER BY Styleid,AllTestid";
            strsql = string.Format(strsql, ExamReplyLogID);
            DataTable dt = EvviTro.ExamLogdb.CreateDataTable(strsql, strdbName);
            //增加列
            DataColumn myDataColumn = new DataColumn();
            // MainTitle and Style are display-only columns added to the in-memory table and filled
            // for each row below; nothing writes them back.
            myDataColumn.DataType = System.Type.GetType("System.String");
            myDataColumn.ColumnName = "MainTitle";
            myDataColumn.Caption = "MainTitle";
            dt.Columns.Add(myDataColumn);
            myDataColumn = new DataColumn();
            myDataColumn.DataType = System.Type.GetType("System.String");
            myDataColumn.ColumnName = "Style";
            myDataColumn.Caption = "Style";
            dt.Columns.Add(myDataColumn);
            //获取各题的题干
            foreach (DataRow dr in dt.Rows)
            {
                // The query selects Tableid but this reads TableID. DataTable column lookup falls
                // back to a case-insensitive match when there is no exact one, so the column is
                // still found.
                int Tableid = int.Parse(dr["TableID"].ToString());
                int Styleid = int.Parse(dr["Styleid"].ToString());
                string strMainTitle = "";
                string style = "", styletype = "";
                // GetStyleType opens its own connection on each call, so a paper of N answers
                // makes N style lookups plus up to N stem lookups.
                GetStyleType(Styleid, dbPath, ref style, ref styletype);
                // The Type code from the Style table decides which table holds the stem. ATEST,
                // XTEST, JDTEST, TKTEST and PDTEST each look up MainTitle by that table's own id,
                // while BTEST and A3TEST get a fixed label without any query.
                switch (styletype)
                {
                    case "ATEST":   //最佳选择题
                        string strsqlA = "SELECT MainTitle FROM ATEST WHERE ATestid={0}";
                        strsqlA = string.Format(strsqlA, Tableid);
                        DataTable dtA = db.CreateDataTable(strsqlA);
                        if (dtA.Rows.Count > 0)
                        {
                            strMainTitle = dtA.Rows[0]["MainTitle"].ToString().Trim();
                        }
                        else
                        {
                            // A missing stem throws and aborts the whole bind, so a single bad row
                            // leaves the page without a grid.
                            throw new Exception(string.Format("表ATEST中没有ATestid={0}的数据，请检查！",Tableid));
                        }
                        break;
                    case "XTEST":    //多选题
                        string strsqlX = "SELECT MainTitle FROM XTEST WHERE XTestid={0}";
                        strsqlX = string.Format(strsqlX, Tableid);
                        DataTable dtX = db.CreateDataTable(strsqlX);
                        if (dtX.Rows.Count > 0)
                        {
                            strMainTitle = dtX.Rows[0]["MainTitle"].ToString().Trim();
                        }
                        else
                        {
                            throw new Exception(string.Format("表XTEST中没有XTestid={0}的数据，请检查！", Tableid));
                        }
                        break;
                    case "BTEST":    //B型题
                        strMainTitle = "B型题";
                        break;
                    case "A3TEST":    //A3型题
                        strMainTitle = "A3型题";
                        break;
                    case "JDTEST":    //是非题
                        string strsqlJ = "SELECT MainTitle FROM JDTEST WHERE JDTestid={0}";
                        strsqlJ = string.Format(strsqlJ, Tableid);
                        DataTable dtJ = db.CreateDataTable(strsqlJ);
                        if (dtJ.Rows.Count > 0)
                        {
                            strMainTitle = dtJ.Rows[0]["MainTitle"].ToString().Trim();
                        }
                        else
                        {
                            throw new Exception(string.Format("表JDTEST中没有JDTestid={0}的数据，请检查！",Tableid));
                        }
                        break;
                    case "TKTEST":   //填空题
                        string strsqlTK = "SELECT MainTitle FROM TKTEST WHERE TKTestid={0}";
                        strsqlTK = string.Format(strsqlTK, Tableid);
                        DataTable dtTK = db.CreateDataTable(strsqlTK);
                        if (dtTK.Rows.Count > 0)
                        {
                            strMainTitle = dtTK.Rows[0]["MainTitle"].ToString().Trim();
                        }
                        else
                        {
                            throw new Exception(string.Format("表TKTEST中没有TKTestid={0}的数据，请检查！", Tableid));
                        }
                        break;
                    case "PDTEST":   //片段题
                        string strsqlPD = "SELECT MainTitle FROM PDTEST WHERE PDTestid={0}";
                        strsqlPD = string.Format(strsqlPD, Tableid);
                        DataTable dtPD = db.CreateDataTable(strsqlPD);
                        if (dtPD.Rows.Count > 0)
                        {
                            strMainTitle = dtPD.Rows[0]["MainTitle"].ToString().Trim();
                        }
                        else
                        {
                            throw new Exception(string.Format("表PDTEST中没有PDTestid={0}的数据，请检查！",Tableid));
                        }
                        break;
                    default:
                        // An unknown type code stops the request after the message, so no partial
                        // grid is rendered.
                        prg.WriteMSG(this.Page, string.Format("题型[{0}]暂无处理方式，请与作者联系！",styletype));
                        Response.End();
                        break;
                }
                // Writing to the new columns marks the rows as modified.
                dr["MainTitle"] = strMainTitle;
                dr["Style"] = style;
            }
            db.CloseConnection();
            // AcceptChanges resets those modified states, which is all it does here because the
            // table is only bound for display.
            dt.AcceptChanges();
            grvTest.DataSource = dt;
            // AllTestid is the data key, so grvTest.DataKeys[rowIndex] returns that value for a
            // row.
            grvTest.DataKeyNames = new string[]{"AllTestid"};
            grvTest.DataBind();
        }
    }
    /// <summary>
    /// 获取总得分
    /// </summary>
    /// <param name="ExamLogID">考试记录编号</param>
    /// <param name="ExamReplyLogID">试卷记录编号</param>
    private double GetAllScore(int ExamLogID, int ExamReplyLogID)
    {
        string strdbName = EvviTro.ExamLogdb.GetExamDbName(ExamLogID, ExamReplyLogID);
        // IFNULL turns the NULL that SUM gives for no matching rows into 0, so the conversion
        // below gets a number.
        string strsql = "SELECT IFNULL(SUM(Score),0) FROM ExamReplyDetailLog WHERE ExamReplyLogID={0}";
        strsql = string.Format(strsql, ExamReplyLogID);
        DataTable dt = EvviTro.ExamLogdb.CreateDataTable(strsql, strdbName);
        // An aggregate query without GROUP BY always returns exactly one row, so Rows[0] exists
        // even when there are no details.
        double ret = Convert.ToDouble(dt.Rows[0][0].ToString());
        return ret;
    }
    /// <summary>
    /// 获取用户所得总分
    /// </summary>
    /// <param name="ExamLogID">考试记录编号</param>
    /// <param name="ExamReplyLogID">试卷记录编号</param>
    private double GetAllUserScore(int ExamLogID, int ExamReplyLogID)
    {
        string strdbName = EvviTro.ExamLogdb.GetExamDbName(ExamLogID, ExamReplyLogID);
        string strsql = "SELECT IFNULL(SUM(UserScore),0) FROM ExamReplyDetailLog WHERE ExamReplyLogID={0}";
        strsql = string.Format(strsql, ExamReplyLogID);
        DataTable dt = EvviTro.ExamLogdb.CreateDataTable(strsql, strdbName);
        double ret = Convert.ToDouble(dt.Rows[0][0].ToString());
        return ret;
    }
    /// <summary>
    /// 获取用户名
    /// </summary>
    /// <param name="ExamReplyLogID">ExamReplyLogID</param>
    private string GetUserName(int ExamReplyLogID)
    {
        // The user name comes from the main store through Userdb, by joining the submission to
        // TestUser on UserID.
        string strsql = "SELECT B.UserName FROM ExamReplyLog A,TestUser B WHERE A.UserID=B.UserID AND A.ExamReplyLogID={0}";
        strsql = string.Format(strsql, ExamReplyLogID);
        DataTable dt = Userdb.CreateDataTable(strsql);
        if (dt.Rows.Count > 0)
        {
            return dt.Rows[0][0].ToString();
        }
        else
        {
            // A submission without a matching user row throws instead of showing a blank name.
            throw new Exception(string.Format("表ExamReplyLog中 ExamReplyLogID={0}的数据不存在，可能已被删除，还要检查表：UserName", ExamReplyLogID));
        }
    }
    /// <summary>
    /// 获取试题类型和题型类别
    /// </summary>
    /// <param name="Styleid">题型编号</param>
    /// <param name="dbName">测试库文件</param>
    /// <param name="Style">Style，中文名称</param>
    /// <param name="StyleType">Type，英文名称</param>
    private void GetStyleType(int Styleid, string dbName, ref string Style, ref string StyleType)
    {
        // The Style table in the exam's test file maps a type id to its display name (Style) and
        // to the type code (Type) that BindGrid switches on.
        string strsql = "SELECT Style,Type FROM Style WHERE Styleid={0}";
        strsql = string.Format(strsql, Styleid);

        EvviTro.ExamLogTestdb db = new EvviTro.ExamLogTestdb(dbName);
        db.CloseConnection();
        DataTable dt = db.CreateDataTable(strsql);
        if (dt.Rows.Count > 0)
        {
            Style = dt.Rows[0]["Style"].ToString();
            StyleType = dt.Rows[0]["Type"].ToString();
        }
        else
        {
            throw new Exception(string.Format("表Style中Styleid={0}的数据不存在，可能已被删除", Styleid));
        }
    }

    protected void btnRefresh_Click(object sender, EventArgs e)
    {
        // Leaving edit mode and then rebinding is needed because the grid's data is rebuilt from
        // the stores on each bind, not cached.
        grvTest.EditIndex = -1;
        int ExamLogID = int.Parse(ViewState["ExamLogID"].ToString());
        int ExamReplyLogID = int.Parse(ViewState["ExamReplyLogID"].ToString());
        BindGrid(ExamLogID, ExamReplyLogID);
    }
    protected void btnGoBack_Click(object sender, EventArgs e)
    {
        int ExamLogID = int.Parse(ViewState["ExamLogID"].ToString());
        // Returns to the exam's user list and carries only ExamLogID.
        Response.Redirect(string.Format("Admin_ExamLog_User.aspx?ExamLogID={0}", ExamLogID));
    }
    protected void grvTest_RowCancelingEdit(object sender, GridViewCancelEditEventArgs e)
    {
        grvTest.EditIndex = -1;
        int ExamLogID = int.Parse(ViewState["ExamLogID"].ToString());
        int ExamReplyLogID = int.Parse(ViewState["ExamReplyLogID"].ToString());
        BindGrid(ExamLogID, ExamReplyLogID);
    }
    protected void grvTest_RowEditing(object sender, GridViewEditEventArgs e)
    {
        // Setting EditIndex before the rebind makes the chosen row render with its edit controls,
        // which RowUpdating reads next.
        grvTest.EditIndex = e.NewEditIndex;
        int ExamLogID = int.Parse(ViewState["ExamLogID"].ToString());
        int ExamReplyLogID = int.Parse(ViewState["ExamReplyLogID"].ToString());
        BindGrid(ExamLogID, ExamReplyLogID);
    }
    protected void grvTest_RowUpdating(object sender, GridViewUpdateEventArgs e)
    {
        int ExamLogID = int.Parse(ViewState["ExamLogID"].ToString());
        int ExamReplyLogID = int.Parse(ViewState["ExamReplyLogID"].ToString());
        string strdbName = EvviTro.ExamLogdb.GetExamDbName(ExamLogID, ExamReplyLogID);
        Convert.ToInt32(grvTest.DataKeys[e.RowIndex].Values[0].ToString());
        // The detail row's id is read from column 7, the column RowDataBound hides.
        int detailid = Convert.ToInt32(grvTest.Rows[e.RowIndex].Cells[7].Text);
        double score;
        try
        {
            GridViewRow row = grvTest.Rows[e.RowIndex];
            // In edit mode, column 6 renders a TextBox as its first control, and the new score is
            // read from it.
            TextBox txt = (TextBox)row.Cells[6].Controls[0];
            // A non-numeric entry, a missing detail row or a missing style row all end in the
            // catch below, which shows one generic message and saves nothing.
            score = Convert.ToDouble(txt.Text.Trim());
            DataTable dtreply = EvviTro.ExamLogdb.CreateDataTable(string.Format("SELECT styleID FROM ExamReplyDetailLog WHERE ExamReplyDetailLogID={0}", detailid), strdbName);
            string Styleid = dtreply.Rows[0][0].ToString();
            string dbPath = @"ExamMaindb\ExamLogTest_{0}.db";
            dbPath = string.Format(dbPath, ExamLogID);
            dbPath = Server.MapPath(dbPath);
            System.IO.FileInfo fi = new System.IO.FileInfo(dbPath);
            // If the test file is missing, the upper-bound check is skipped and any parsed score
            // is accepted.
            if (fi.Exists)
            {
                EvviTro.ExamLogTestdb db = new EvviTro.ExamLogTestdb(dbPath);
                DataTable dtStyle = db.CreateDataTable(string.Format("SELECT Score FROM Style WHERE StyleID={0}", Styleid));
                // Style.Score is the full mark for one question of that type. For example, with a
                // full mark of 2, entering 3 shows an alert and returns without saving.
                double scorefull = Convert.ToDouble(dtStyle.Rows[0][0].ToString());
                if (score > scorefull)
                {
                    this.Page.RegisterStartupScript("", string.Format("<SCRIPT>alert('分值太大，请输入小于等于{0}的数！')</SCRIPT>", scorefull));
                    return;
                }
            }
        }
        catch (Exception)
        {
            this.Page.RegisterStartupScript("", "<SCRIPT>alert('请正确填写分数！')</SCRIPT>");
            return;
        }
        string strsql = "UPDATE ExamReplyDetailLog SET UserScore={0},IsRight='{1}',IsGrade='{2}' WHERE ExamReplyDetailLogID={3}";
        // Any score above 0 marks the answer right, partial credit included. For example, 0.5 out
        // of 2 stores IsRight TRUE, and IsGrade is always set to TRUE.
        string strisright = "FALSE";
        if (score > 0)
        {
            strisright = "TRUE";
        }
        strsql = string.Format(strsql, score, strisright, "TRUE", detailid);
        //更新考卷表
        EvviTro.ExamLogdb.ExecuteSQL(strsql, strdbName);
        //更新试卷表 UserScore
        strsql = string.Format("SELECT SUM(UserScore) FROM ExamReplyDetailLog WHERE ExamReplyLogID={0}", ExamReplyLogID);
        DataTable dt = EvviTro.ExamLogdb.CreateDataTable(strsql, strdbName);
        double allscore = 0;
        if (dt.Rows[0][0].ToString().Trim() != "")
        {
            allscore = Convert.ToDouble(dt.Rows[0][0].ToString());
        }
        //更新主数据库
        strsql = "UPDATE ExamReplyLog SET UserScore={0} WHERE ExamReplyLogID={1}";
        strsql = string.Format(strsql, allscore, ExamReplyLogID);
        Userdb.ExecuteSQL(strsql);
        grvTest.EditIndex = -1;

        BindGrid(ExamLogID, ExamReplyLogID);
        string UserName = GetUserName(ExamReplyLogID);
        double myscore = GetAllUserScore(ExamLogID, ExamReplyLogID);
        double fullscore = GetAllScore(ExamLogID, ExamReplyLogID);
        // The headline is captured before it is rewritten, so the operation log can record the
        // totals before and after the change.
        string strold = lblUserName.Text;
        lblUserName.Text = string.Format("{0}　答题情况(试卷总分：{1}，用户得分：{2})", UserName, fullscore, myscore);

        prg.AddOperateLog(this.Page, "手工阅卷，试卷ID：" + ExamLogID.ToString(), "修改前：" + strold + "；修改后：" + lblUserName.Text);
    }
    protected void grvTest_RowDataBound(object sender, GridViewRowEventArgs e)
    {
        // Column 7 is hidden in the header and data rows only, so footer rows keep all their
        // cells.
        if (e.Row.RowType == DataControlRowType.Header || e.Row.RowType == DataControlRowType.DataRow)
            e.Row.Cells[7].Visible = false;
    }
}
