/*
 * Shows one user's answers to one exam, together with the paper's total score, the user's score
 * and 20 answers per page. On the first request, Page_Load stores the ExamLogID and ExamReplyLogID
 * query values in ViewState, and the refresh button later rebuilds the table from those stored
 * ids. Answer rows come from the reply database that ExamLogdb.GetExamDbName picks. Question data
 * comes from the per-exam file ExamMaindb\ExamLogTest_{ExamLogID}.db. For each answer, CreatePage
 * looks up the TKID, the style names and a title, then appends a table row with a link to
 * Admin_ShowOneTest.aspx.
 */
using EvviTro;
using System;
using System.Data;
using System.IO;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

public partial class User_ExamLog_UserReply : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {        
        // The user login check runs on every request, refresh postbacks included.
        EvviTro.prg.User_CheckLogin(this.Page);
        // Setup runs only on the first request; postbacks rely on the ids already kept in
        // ViewState.
        if (!this.IsPostBack)
        {
            if (Request.QueryString["ExamReplyLogID"] != null)
            {
                ViewState["ExamReplyLogID"] = Request.QueryString["ExamReplyLogID"].ToString().Trim();
            }
            else
            {
                EvviTro.prg.WriteMSG(this.Page, "必须要有ExamReplyLogID参数！");
                // Response.End stops the request here, so the parsing below never sees a missing
                // id.
                Response.End();
            }
            if (Request.QueryString["ExamLogID"] != null)
            {
                ViewState["ExamLogID"] = Request.QueryString["ExamLogID"].ToString().Trim();
            }
            else
            {
                EvviTro.prg.WriteMSG(this.Page, "必须要有ExamLogID参数！");
                Response.End();
            }


            // int.Parse throws when either id is not an integer.
            int ExamLogID = int.Parse(ViewState["ExamLogID"].ToString());
            int ExamReplyLogID = int.Parse(ViewState["ExamReplyLogID"].ToString());
            string UserName = GetUserName(ExamReplyLogID);

            // Both totals sum columns of the same ExamReplyDetailLog rows. If those rows have
            // Score values 2, 2 and 1 and UserScore values 2, 0 and 1, the heading shows a paper
            // total of 5 and a user score of 3.
            double UserScore = GetAllUserScore(ExamLogID, ExamReplyLogID);
            double AllScore = GetAllScore(ExamLogID, ExamReplyLogID);
            lblUserName.Text = string.Format("{0}　答题情况(试卷总分：{1}，用户得分：{2})", UserName, AllScore, UserScore);
            CreatePage(ExamLogID, ExamReplyLogID);
        }
    }

    /// <summary>
    /// 清空HTML表格
    /// </summary>
    private void ClearTable()
    {
        // The first four rows (indices 0 to 3) are fixed and are kept. The others are removed from
        // the last one backwards, so the indices still to be visited stay valid; a table of 10
        // rows loses indices 9 down to 4.
        if (tblTest.Rows.Count > 4)
        {
            int RowCount = tblTest.Rows.Count - 1;
            for (int i = RowCount; i > 3; i--)
            {
                HtmlTableRow tr = tblTest.Rows[i];
                tblTest.Rows.Remove(tr);
            }
        }
    }

    /// <summary>
    /// 加载试卷
    /// </summary>
    private void CreatePage(int ExamLogID, int ExamReplyLogID)
    {
        // Clearing first lets a refresh rebuild the rows without duplicating them.
        ClearTable();
        // ExamLogID 7 resolves to ExamMaindb\ExamLogTest_7.db under the page's folder.
        string dbName = @"ExamMaindb\ExamLogTest_{0}.db";
        dbName = string.Format(dbName, ExamLogID);
        dbName = System.Web.HttpContext.Current.Server.MapPath(dbName);
        FileInfo fi = new FileInfo(dbName);
        // If the per-exam file does not exist, the table keeps only its fixed rows and no message
        // is shown.
        if (fi.Exists)
        {
            ExamLogTestdb db = new ExamLogTestdb(dbName);
            // Answer details are read from the reply database named here, while question data is
            // read through db.
            string ExamdbName = ExamLogdb.GetExamDbName(ExamLogID, ExamReplyLogID);
            //获取试题数量
            int TestCount = 0;
            // Paged requests carry the count in the query string because the pager URL below
            // includes it; only the first load counts the rows.
            if (Request.QueryString["TestCount"] != null)
            {
                TestCount = Convert.ToInt32(Request.QueryString["TestCount"].ToString());
            }
            else
            {
                string sql = "SELECT COUNT(*) FROM ExamReplyDetailLog WHERE ExamReplyLogID={0}";
                sql = string.Format(sql, ExamReplyLogID);
                DataTable dt = ExamLogdb.CreateDataTable(sql, ExamdbName);
                DataRow dr = dt.Rows[0];
                TestCount = Convert.ToInt32(dr[0].ToString());
            }

            // Without a page parameter, the first page is shown.
            int CurrentPage = 1;
            if (Request.QueryString["page"] != null)
            {
                CurrentPage = Convert.ToInt32(Request.QueryString["page"].ToString());
            }
            int PageSize = 20;
            // The base URL carries both ids and the count, so later pages keep the same reply and
            // skip the COUNT query.
            string URL = "User_ExamLog_UserReply.aspx?ExamReplyLogID={0}&TestCount={1}&ExamLogID={2}&";
            URL = string.Format(URL, ExamReplyLogID, TestCount, ExamLogID);
            //多页处理
            int RecordCount = TestCount;
            string STRBegin = "";
            string STREnd = "";
            string URLExtrameter = "";
            int PageCount;
            lt_MultiPage.Text = prg.MultiPage(RecordCount, PageSize, CurrentPage, URL, STRBegin, STREnd, URLExtrameter, out PageCount);

            //显示用户答题细节
            string sql2;
            // Page 1 uses LIMIT only; page n skips 20 × (n − 1) rows, so page 3 uses OFFSET 40 and
            // shows the 41st to 60th answers.
            if (CurrentPage == 1)
            {
                sql2 = "SELECT AllTestid,TableName,Tableid,ChildTableid,Answer,Reply,Score,Styleid FROM ExamReplyDetailLog WHERE ExamReplyLogID={0} LIMIT {1}";
                sql2 = string.Format(sql2, ExamReplyLogID, PageSize);
            }
            else
            {
                sql2 = "SELECT AllTestid,TableName,Tableid,ChildTableid,Answer,Reply,Score,Styleid FROM ExamReplyDetailLog WHERE ExamReplyLogID={0} LIMIT {1} OFFSET {2}";
                sql2 = string.Format(sql2, ExamReplyLogID, PageSize, PageSize * (CurrentPage - 1));
            }
            DataTable dt2 = ExamLogdb.CreateDataTable(sql2, ExamdbName);
            foreach (DataRow dr2 in dt2.Rows)
            {
                HtmlTableRow tr = new HtmlTableRow();
                HtmlTableCell tc = new HtmlTableCell();
                HtmlTableCell tc3 = new HtmlTableCell();
                HtmlTableCell tc4 = new HtmlTableCell();
                HtmlTableCell tc5 = new HtmlTableCell();
                HtmlTableCell tc6 = new HtmlTableCell();
                HtmlTableCell tc7 = new HtmlTableCell();
                HtmlTableCell tc8 = new HtmlTableCell();
                tc.Attributes.Add("class", "forumrow");
                tc3.Attributes.Add("class", "forumrow");
                tc4.Attributes.Add("class", "forumrow");
                tc5.Attributes.Add("class", "forumrow");
                tc6.Attributes.Add("class", "forumrow");
                tc7.Attributes.Add("class", "forumrow");
                tc8.Attributes.Add("class", "forumrow");

                string TableName = dr2["TableName"].ToString();
                // DataTable column lookup ignores case by default, so "TableID" finds the selected
                // Tableid column.
                int TableID = int.Parse(dr2["TableID"].ToString());
                string sql3 = "SELECT TKID FROM AllTest WHERE TableName = '{0}' AND TableID = {1}";
                sql3 = string.Format(sql3, TableName.Replace("'", "''"), TableID);                
                DataTable dt3 = db.CreateDataTable(sql3);
                // The TKID comes from the per-exam AllTest table; when no row matches, Rows[0]
                // throws.
                int TKID = int.Parse(dt3.Rows[0]["TKID"].ToString());

                int AllTestid = int.Parse(dr2["AllTestid"].ToString());
                tc.InnerText = AllTestid.ToString().Trim();
                tc.Align = "center";
                // Cells are added in this order: id, style name, score, correct answer, reply,
                // title, link.
                tr.Cells.Add(tc);

                int Styleid = int.Parse(dr2["Styleid"].ToString());
                string MainTile = "";
                string StyleName="", StyleFinalName_ENG="";
                // GetStyleType opens the Other-type exam database for this ExamLogID once for
                // every row.
                GetStyleType(Styleid, out StyleName, out StyleFinalName_ENG);

                tc3.InnerText = StyleName;
                tr.Cells.Add(tc3);

                // The English style type decides where the title comes from. B and A3 items get
                // fixed labels, and four types read MainTitle by TableID from their own table and
                // throw when it is missing. Any other type writes a message and ends the response.
                switch (StyleFinalName_ENG)
                {
                    case "ATEST":
                        string sql4 = "SELECT MainTitle FROM ATEST WHERE ATestid={0}";
                        sql4 = string.Format(sql4, TableID);
                        DataTable dt4 = db.CreateDataTable(sql4);
                        if (dt4.Rows.Count > 0)
                        {
                            MainTile = dt4.Rows[0]["MainTitle"].ToString().Trim();
                        }
                        else
                        {
                            throw new Exception(string.Format("表ATEST中没有ATestid={0}的数据，请检查！", TableID));
                        }
                        break;
                    case "XTEST":
                        string sql5 = "SELECT MainTitle FROM XTEST WHERE XTestid={0}";
                        sql5 = string.Format(sql5, TableID);
                        DataTable dt5 = db.CreateDataTable(sql5);
                        if (dt5.Rows.Count > 0)
                        {
                            MainTile = dt5.Rows[0]["MainTitle"].ToString().Trim();
                        }
                        else
                        {
                            throw new Exception(string.Format("表ATEST中没有ATestid={0}的数据，请检查！", TableID));
                        }
                        break;
                    case "BTEST":
                        MainTile = "B型题";
                        break;
                    case "A3TEST":
                        MainTile = "A3型题";
                        break;
                    case "JDTEST":
                        string sql6 = "SELECT MainTitle FROM JDTEST WHERE JDTestid={0}";
                        sql6 = string.Format(sql6, TableID);
                        DataTable dt6 = db.CreateDataTable(sql6);
                        if (dt6.Rows.Count > 0)
                        {
                            MainTile = dt6.Rows[0]["MainTitle"].ToString().Trim();
                        }
                        else
                        {
                            throw new Exception(string.Format("表JDTEST中没有JDTestid={0}的数据，请检查！", TableID));
                        }
                        break;
                    case "TKTEST":
                        string sql7 = "SELECT MainTitle FROM TKTEST WHERE TKTestid={0}";
                        sql7 = string.Format(sql7, TableID);
                        DataTable dt7 = db.CreateDataTable(sql7);
                        if (dt7.Rows.Count > 0)
                        {
                            MainTile = dt7.Rows[0]["MainTitle"].ToString().Trim();
                        }
                        else
                        {
                            throw new Exception(string.Format("表TKTEST中没有TKTestid={0}的数据，请检查！", TableID));
                        }
                        break;
                    case "PDTEST":
                        string sql8 = "SELECT MainTitle FROM PDTEST WHERE PDTestid={0}";
                        sql8 = string.Format(sql8, TableID);
                        DataTable dt8 = db.CreateDataTable(sql8);
                        if (dt8.Rows.Count > 0)
                        {
                            MainTile = dt8.Rows[0]["MainTitle"].ToString().Trim();
                        }
                        else
                        {
                            throw new Exception(string.Format("表PDTEST中没有PDTestid={0}的数据，请检查！", TableID));
                        }
                        break;
                    default:

                        prg.WriteMSG(this.Page, string.Format("题型[{0}]暂无处理方式，请与作者联系！",StyleFinalName_ENG));
                        Response.End();
                        break;
                }

                tc4.InnerText = dr2["Score"].ToString().Trim();
                tc4.Align = "center";
                tr.Cells.Add(tc4);

                tc6.InnerText = dr2["Answer"].ToString().Trim();
                tc6.Align = "center";
                tr.Cells.Add(tc6);

                // A reply is shown in red when, after trimming, it differs from the answer in a
                // case-sensitive comparison; answer AB with reply A is red. The red branch encodes
                // the reply itself because it sets InnerHtml, while InnerText does its own
                // encoding.
                if (dr2["Answer"].ToString().Trim() == dr2["Reply"].ToString().Trim())
                {
                    tc5.InnerText = dr2["Reply"].ToString().Trim();
                }
                else
                {
                    tc5.InnerHtml = "<font color=red>" + Server.HtmlEncode(dr2["Reply"].ToString().Trim()) + "</font>";
                }
                tc5.Align = "center";
                tr.Cells.Add(tc5);
                
                tc7.InnerText = MainTile;
                tr.Cells.Add(tc7);

                // The link passes the physical path of the per-exam database file as dbName and
                // opens in a new window.
                tc8.InnerHtml = string.Format("<a href='Admin_ShowOneTest.aspx?AllTestid={0}&StyleType={1}&TKID={2}&dbName={3}' target='_blank'>显示</a>", AllTestid, StyleFinalName_ENG, TKID, dbName);
                tc8.Align = "center";
                tr.Cells.Add(tc8);

                tblTest.Rows.Add(tr);
            }
        }
    }

    /// <summary>
    /// 获取一道题的科目
    /// </summary>
    private string GetSubject(int AllTestid, int TKID)
    {
        string sql = "SELECT C.Subject FROM AllTest A,Chapter B,Subject C WHERE A.Cptid=B.Cptid AND B.Sbjid=C.Sbjid AND AllTestid={0}";
        sql = string.Format(sql, AllTestid);
        DataTable dt = EvviTro.db.CreateDataTable(sql, TKID);
        if (dt.Rows.Count > 0)
        {
            return dt.Rows[0][0].ToString();
        }
        else
        {
            throw new Exception(string.Format("表AllTest中AllTestid={0}的数据不存在，可能已被删除，还要检查表：Chapter、Subject", AllTestid));
        }
    }

    /// <summary>
    /// 字典表：获取题型名称表和题型类型表中的中文名称和英文名称
    /// </summary>
    /// <param name="Styleid">题型ID</param>
    /// <param name="Style">题型名称，通常是中文</param>
    /// <param name="StyleType">题型类型，通常是英文</param>
    private void GetStyleType(int Styleid, out string Style, out string StyleType)
    {
        // The Style table supplies Style as the display name and Type as the English key that the
        // switch in CreatePage tests.
        string sql = "SELECT Style,Type FROM Style WHERE Styleid={0}";
        sql = string.Format(sql, Styleid);
        
        // Depends on ViewState holding ExamLogID, which Page_Load sets on the first request.
        ExamLogTestdb db = new ExamLogTestdb(UserExamType.Other, int.Parse(ViewState["ExamLogID"].ToString()));


        DataTable dt = db.CreateDataTable(sql);
        if (dt.Rows.Count > 0)
        {
            Style = dt.Rows[0]["Style"].ToString();
            StyleType = dt.Rows[0]["Type"].ToString();
        }
        else
        {
            // An unknown Styleid throws instead of leaving the out values unset.
            throw new Exception(string.Format("表Style中Styleid={0}的数据不存在，可能已被删除", Styleid));
        }
    }

    private double GetAllScore(int ExamLogID, int ExamReplyLogID)
    {
        string dbName = ExamLogdb.GetExamDbName(ExamLogID, ExamReplyLogID);
        string sql = "SELECT IFNULL(SUM(Score),0) FROM ExamReplyDetailLog WHERE ExamReplyLogID={0}";
        sql = string.Format(sql, ExamReplyLogID);
        DataTable dt = ExamLogdb.CreateDataTable(sql, dbName);
        return Convert.ToDouble(dt.Rows[0][0].ToString());
    }

    private double GetAllUserScore(int ExamLogID, int ExamReplyLogID)
    {
        string dbName = ExamLogdb.GetExamDbName(ExamLogID, ExamReplyLogID);
        string sql = "SELECT IFNULL(SUM(UserScore),0) FROM ExamReplyDetailLog WHERE ExamReplyLogID={0}";
        sql = string.Format(sql, ExamReplyLogID);
        DataTable dt = ExamLogdb.CreateDataTable(sql, dbName);
        // Same query shape as GetAllScore, but it sums UserScore, the points the user earned.
        return Convert.ToDouble(dt.Rows[0][0].ToString());
    }

    private string GetUserName(int ExamReplyLogID)
    {
        // The name comes from the user database by joining ExamReplyLog to TestUser on UserID; a
        // missing reply log throws.
        string sql = string.Format("SELECT B.UserName FROM ExamReplyLog A,TestUser B WHERE A.UserID=B.UserID AND A.ExamReplyLogID={0}", ExamReplyLogID);
        DataTable dt = EvviTro.Userdb.CreateDataTable(sql);
        if (dt.Rows.Count > 0)
        {
            return dt.Rows[0][0].ToString();
        }
        else
        {
            throw new Exception(string.Format("表ExamReplyLog中 ExamReplyLogID={0}的数据不存在，可能已被删除，还要检查表：UserName", ExamReplyLogID));
        }
    }
    protected void btnRefresh_Click(object sender, EventArgs e)
    {
        // Rebuilds from the ids stored in ViewState, while CreatePage still reads page and
        // TestCount from the current URL; the heading label is not recomputed.
        int ExamLogID = int.Parse(ViewState["ExamLogID"].ToString());
        int ExamReplyLogID = int.Parse(ViewState["ExamReplyLogID"].ToString());
        CreatePage(ExamLogID, ExamReplyLogID);

    }
}
