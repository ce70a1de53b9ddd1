/*
 * Shows an admin one user's answers to one exam by reading the reply records and the exam's own
 * test database, then filling a server-side HTML table twenty questions per page. On first load,
 * Page_Load copies both IDs from the query string into ViewState, writes a header with the user
 * name, the sum of Score and the sum of UserScore, and then calls CreatePage. CreatePage works out
 * the row count for the pager and reads one page of ExamReplyDetailLog rows. For each row it gets
 * the question kind through GetStyleType and reads a title from the table for that kind. The
 * refresh button rebuilds the table from the IDs kept in ViewState, and the back button returns to
 * the exam's user list.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using EvviTro;
using dbBible;
using System.IO;
using System.Data;

public partial class Admin_ExamLog_UserReply : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        // The check runs before anything else on every request, postbacks included.
        Admin_CheckLogin.CheckLogin(Page);
        // Only the first request reads the query string and builds the table; postbacks depend on
        // the IDs stored in ViewState, which both button handlers read.
        if (!IsPostBack)
        {
            if (Request.QueryString["ExamReplyLogID"] != null)
            {
                // Kept in ViewState so btnRefresh_Click and btnGoBack_Click can reuse it on a
                // postback, when this branch does not run.
                ViewState["ExamReplyLogID"] = Request.QueryString["ExamReplyLogID"].ToString().Trim();
            }
            else
            {
                prg.WriteMSG(Page, "必须要有ExamReplyLogID参数！");
                // Response.End stops the request here, so the int.Parse calls below never receive
                // a missing ID.
                Response.End();
            }

            if (Request.QueryString["ExamLogID"] != null)
            {
                ViewState["ExamLogID"] = Request.QueryString["ExamLogID"].ToString().Trim();
            }
            else
            {
                prg.WriteMSG(Page, "必须要有ExamLogID参数！");
                Response.End();
            }
            
            // Both IDs must be integer text; a non-numeric value throws FormatException here.
            int ExamLogID = int.Parse(ViewState["ExamLogID"].ToString());
            int ExamReplyLogID = int.Parse(ViewState["ExamReplyLogID"].ToString());
            string uname = GetUserName(ExamReplyLogID);
            double userscore = GetAllUserScore(ExamLogID, ExamReplyLogID);
            double allscore = GetAllScore(ExamLogID, ExamReplyLogID);
            // The user name is HTML-encoded because Label.Text is written to the page as markup.
            // Both scores cover every detail row of the reply, not just the rows on the current
            // page.
            lblUserName.Text = string.Format("{0}　答题情况(试卷总分：{1}，用户得分：{2})", HttpUtility.HtmlEncode(uname), allscore, userscore);

            CreatePage(ExamLogID, ExamReplyLogID);
        }
    }

    /// <summary>
    /// Removes rows from the last index down to 4, so no removal shifts a row still to be visited;
    /// the first four rows (indices 0 to 3) stay. For example, with 10 rows rNum is 9, rows 9 down
    /// to 4 are removed, and 4 remain.
    /// </summary>
    private void ClearTable()
    {
        if (tblTest.Rows.Count > 4)
        {
            int rNum = tblTest.Rows.Count - 1;
            for (int i = rNum; i > 3; i--)
            {
                HtmlTableRow tRow = tblTest.Rows[i];
                tblTest.Rows.Remove(tRow);
            }
        }
    }

    private void CreatePage(int ExamLogID,int ExamReplyLogID)
    {
        // Clearing first means the table holds only the rows added by this call.
        ClearTable();
        // Each exam has its own file under ExamMaindb: ExamLogID 7 becomes
        // ExamMaindb\ExamLogTest_7.db, which MapPath then resolves to a physical path.
        string logTestdbPath = "ExamMaindb\\ExamLogTest_{0}.db";
        logTestdbPath = string.Format(logTestdbPath, ExamLogID);
        logTestdbPath = HttpContext.Current.Server.MapPath(logTestdbPath);
        FileInfo fi = new FileInfo(logTestdbPath);
        // If the file is missing, no rows are added and the pager text is left unchanged.
        if (fi.Exists)
        {
            ExamLogTestdb LogTestdb = new ExamLogTestdb(logTestdbPath);
            // Reply data comes from a separate database named by ExamLogdb.GetExamDbName for these
            // two IDs. Question data comes from LogTestdb.
            string dbName = ExamLogdb.GetExamDbName(ExamLogID, ExamReplyLogID);
            int TestCount = 0;
            // The pager links built below carry TestCount, so later pages skip the COUNT query.
            // With no TestCount, the count is the number of detail rows for this reply.
            if (Request.QueryString["TestCount"] != null)
            {
                TestCount = Convert.ToInt32(Request.QueryString["TestCount"].ToString());
            }
            else
            {
                string sqlj1 = "SELECT COUNT(*) FROM ExamReplyDetailLog WHERE ExamReplyLogID={0}";
                sqlj1 = string.Format(sqlj1, ExamReplyLogID);
                DataTable dtj1 = ExamLogdb.CreateDataTable(sqlj1, dbName);
                DataRow djj1 = dtj1.Rows[0];
                TestCount = Convert.ToInt32(djj1[0].ToString());
            }
            // Page numbers start at 1; a missing page parameter means the first page.
            int npage = 1;
            if (Request.QueryString["page"] != null)
            {
                npage = Convert.ToInt32(Request.QueryString["page"].ToString());
            }
            int pageSize = 20;
            // The base URL for pager links ends with '&' so one more parameter can follow. It
            // carries TestCount forward for the next request.
            string myUrl = "Admin_ExamLog_UserReply.aspx?ExamReplyLogID={0}&TestCount={1}&ExamLogID={2}&";
            myUrl = string.Format(myUrl, ExamReplyLogID, TestCount, ViewState["ExamLogID"].ToString());
            int ReCount = TestCount;
            string showPages = "";
            string showRowsCount = "";
            string pleaseSelectPages = "";
            int ToPage;
            // prg.MultiPage gets the total row count, page size, current page and base URL, and
            // its returned text is placed in lt_MultiPage.
            lt_MultiPage.Text = prg.MultiPage(ReCount, pageSize, npage, myUrl, showPages, showRowsCount, pleaseSelectPages, out ToPage);

            string sqls = "";
            // Rows are sorted by Styleid, then AllTestid, so questions of one kind stay together
            // across pages. OFFSET is pageSize*(npage-1): page 3 skips 40 rows and shows rows 41
            // to 60. Page 1 uses LIMIT alone.
            if (npage == 1)
            {
                sqls = "SELECT AllTestid,TableName,Tableid,ChildTableid,Answer,Reply,Score,Styleid FROM ExamReplyDetailLog WHERE ExamReplyLogID={0} ORDER BY Styleid,AllTestid LIMIT {1}";
                sqls = string.Format(sqls, ExamReplyLogID, pageSize);
            }
            else
            {
                sqls = "SELECT AllTestid,TableName,Tableid,ChildTableid,Answer,Reply,Score,Styleid FROM ExamReplyDetailLog WHERE ExamReplyLogID={0} ORDER BY Styleid,AllTestid LIMIT {1} OFFSET {2}";
                sqls = string.Format(sqls, ExamReplyLogID, pageSize, pageSize * (npage - 1));
            }
            DataTable dtall = ExamLogdb.CreateDataTable(sqls, dbName);
            foreach (DataRow dr in dtall.Rows)
            {
                // Each detail row adds seven cells in this order: AllTestid, style text, Score,
                // correct answer, user reply, title and a detail link.
                HtmlTableRow htr = new HtmlTableRow();
                HtmlTableCell tc1 = new HtmlTableCell();
                HtmlTableCell tc2 = new HtmlTableCell();
                HtmlTableCell tc3 = new HtmlTableCell();
                HtmlTableCell tc4 = new HtmlTableCell();
                HtmlTableCell tc5 = new HtmlTableCell();
                HtmlTableCell tc6 = new HtmlTableCell();
                HtmlTableCell tc7 = new HtmlTableCell();
                HtmlTableCell tc8 = new HtmlTableCell();

                tc1.Attributes.Add("class", "forumrow");
                tc2.Attributes.Add("class", "forumrow");
                tc3.Attributes.Add("class", "forumrow");
                tc4.Attributes.Add("class", "forumrow");
                tc5.Attributes.Add("class", "forumrow");
                tc6.Attributes.Add("class", "forumrow");
                tc7.Attributes.Add("class", "forumrow");
                tc8.Attributes.Add("class", "forumrow");

                string tname = dr["TableName"].ToString();
                int tableid = int.Parse(dr["TableID"].ToString());
                //得到tkid
                string sqlAll = "SELECT TKID FROM AllTest WHERE TableName = '{0}' AND TableID = {1}";
                // Single quotes in the table name are doubled for the SQL string literal. The
                // first matching AllTest row gives the TKID used in the detail link; if no row
                // matches, Rows[0] throws.
                sqlAll = string.Format(sqlAll, tname.Replace("'", "''"), tableid);
                DataTable dtAll = LogTestdb.CreateDataTable(sqlAll);
                int TKID = int.Parse(dtAll.Rows[0]["TKID"].ToString());

                int AllTestid = int.Parse(dr["AllTestid"].ToString());
                tc1.InnerText = AllTestid.ToString().Trim();
                tc1.Align = "center";
                htr.Cells.Add(tc1);

                int Styleid = int.Parse(dr["Styleid"].ToString());
                string styleinfo = "";
                string style = "";
                string styletype = "";
                // GetStyleType fills both strings or throws. styletype then selects the table that
                // supplies the title below.
                GetStyleType(Styleid, logTestdbPath, ref style, ref styletype);
                tc2.InnerText = style;
                htr.Cells.Add(tc2);

                // ATEST, XTEST, JDTEST, TKTEST and PDTEST read MainTitle, keyed by Tableid, from
                // the table of the same name, and throw if that row is missing. BTEST and A3TEST
                // use fixed labels. Any other type writes a message and ends the response, so no
                // further rows are built.
                switch (styletype)
                {
                    case "ATEST":
                        string sqla = "SELECT MainTitle FROM ATEST WHERE ATestid={0}";
                        sqla = string.Format(sqla, tableid);
                        DataTable dta = LogTestdb.CreateDataTable(sqla);
                        if (dta.Rows.Count > 0)
                        {
                            styleinfo = dta.Rows[0]["MainTitle"].ToString().Trim();
                        }
                        else
                        {
                            throw new Exception(string.Format( "表ATEST中没有ATestid={0}的数据，请检查！",tableid));
                        }
                        break;
                    case "XTEST":
                        string sqlx = "SELECT MainTitle FROM XTEST WHERE XTestid={0}";
                        sqlx = string.Format(sqlx, tableid);
                        DataTable dtx = LogTestdb.CreateDataTable(sqlx);
                        if (dtx.Rows.Count > 0)
                        {
                            styleinfo = dtx.Rows[0]["MainTitle"].ToString().Trim();
                        }
                        else
                        {
                            throw new Exception(string.Format( "表XTEST中没有XTestid={0}的数据，请检查！",tableid));
                        }
                        break;
                    case "BTEST":
                        styleinfo = "B型题";
                        break;
                    case "A3TEST":
                        styleinfo = "A3型题";
                        break;
                    case "JDTEST":
                        string sqlj1 = "SELECT MainTitle FROM JDTEST WHERE JDTestid={0}";
                        sqlj1 = string.Format(sqlj1, tableid);
                        DataTable dtj1 = LogTestdb.CreateDataTable(sqlj1);
                        if (dtj1.Rows.Count > 0)
                        {
                            styleinfo = dtj1.Rows[0]["MainTitle"].ToString().Trim();
                        }
                        else
                        {
                            throw new Exception(string.Format( "表JDTEST中没有JDTestid={0}的数据，请检查！",tableid));
                        }
                        break;
                    case "TKTEST":
                        string sqlj2 = "SELECT MainTitle FROM TKTEST WHERE TKTestid={0}";
                        sqlj2 = string.Format(sqlj2, tableid);
                        DataTable dtj2 = LogTestdb.CreateDataTable(sqlj2);
                        if (dtj2.Rows.Count > 0)
                        {
                            styleinfo = dtj2.Rows[0]["MainTitle"].ToString().Trim();
                        }
                        else
                        {
                            throw new Exception(string.Format( "表TKTEST中没有TKTestid={0}的数据，请检查！",tableid));
                        }
                        break;
                    case "PDTEST":
                        string sqlj3 = "SELECT MainTitle FROM PDTEST WHERE PDTestid={0}";
                        sqlj3 = string.Format(sqlj3, tableid);
                        DataTable dtj3 = LogTestdb.CreateDataTable(sqlj3);
                        if (dtj3.Rows.Count > 0)
                        {
                            styleinfo = dtj3.Rows[0]["MainTitle"].ToString().Trim();
                        }
                        else
                        {
                            throw new Exception(string.Format("表PDTEST中没有PDTestid={0}的数据，请检查！", tableid));
                        }
                        break;
                    default:
                        prg.WriteMSG(Page, string.Format("题型[{0}]暂无处理方式，请与作者联系！", styletype));
                        Response.End();
                        break;
                }
                // Runs once per row, after that row's AllTest and title lookups on LogTestdb.
                LogTestdb.CloseConnection();
                tc4.InnerText = dr["Score"].ToString().Trim();
                tc4.Align = "center";
                htr.Cells.Add(tc4);

                tc5.InnerText = dr["Answer"].ToString().Trim();
                tc5.Align = "center";
                htr.Cells.Add(tc5);

                // The trimmed answer and trimmed reply are compared as exact, case-sensitive
                // strings. A mismatch is shown in red and HTML-encoded because it goes into
                // InnerHtml; equal text goes into InnerText.
                if (dr["Answer"].ToString().Trim() == dr["Reply"].ToString().Trim())
                {
                    tc6.InnerText = dr["Reply"].ToString().Trim();
                }
                else
                {
                    tc6.InnerHtml = "<font color=red>"+HttpUtility.HtmlEncode(dr["Reply"].ToString().Trim())+"</font>";
                }
                tc6.Align = "center";
                htr.Cells.Add(tc6);

                tc7.InnerText = styleinfo;
                htr.Cells.Add(tc7);

                // The link opens Admin_ShowOneTest.aspx in a new window and passes AllTestid,
                // styletype, TKID and the physical path of the test database.
                string detailurl = "<a href='Admin_ShowOneTest.aspx?AllTestid={0}&StyleType={1}&TKID={2}&dbName={3}' target='_blank'>显示</a>";
                detailurl = string.Format(detailurl, AllTestid, styletype, TKID, logTestdbPath);
                tc8.InnerHtml = detailurl;
                tc8.Align = "center";
                htr.Cells.Add(tc8);

                tblTest.Rows.Add(htr);
            }

        }
    }

    /// <summary>
    /// Reads Style (the text shown in the second cell) and Type (the key for CreatePage's switch)
    /// for one Styleid from the given test database. It opens its own connection and closes it
    /// before reading the result. A missing Style row throws instead of leaving the ref strings
    /// unchanged.
    /// </summary>
    private void GetStyleType(int Styleid, string dbName, ref string Style, ref string StyleType)
    {
        string sql = "SELECT Style,Type FROM Style WHERE Styleid={0}";
        sql = string.Format(sql, Styleid);
        dbBible.ExamLogTestdb logdb = new dbBible.ExamLogTestdb(dbName);
        DataTable dt = logdb.CreateDataTable(sql);
        logdb.CloseConnection();
        if (dt.Rows.Count > 0)
        {
            Style = dt.Rows[0]["Style"].ToString();
            StyleType = dt.Rows[0]["Type"].ToString();
        }
        else
        {
            throw new Exception(string.Format( "表Style中Styleid={0}的数据不存在，可能已被删除",Styleid));
        }
    }

    /// <summary>
    /// Sums Score over every detail row of the reply in the reply database. IFNULL turns the NULL
    /// sum of zero rows into 0, so a reply with no rows gives 0.0. The header shows this value as
    /// the exam total.
    /// </summary>
    private double GetAllScore(int ExamLogID, int ExamReplyLogID)
    {
        string dbName = ExamLogdb.GetExamDbName(ExamLogID, ExamReplyLogID);
        string sqlall = "SELECT IFNULL(SUM(Score),0) FROM ExamReplyDetailLog WHERE ExamReplyLogID={0}";
        sqlall = string.Format(sqlall, ExamReplyLogID);
        DataTable dtall = ExamLogdb.CreateDataTable(sqlall, dbName);
        return Convert.ToDouble(dtall.Rows[0][0].ToString());
    }

    /// <summary>
    /// Works like GetAllScore but sums UserScore, which gives the points this user earned.
    /// </summary>
    private double GetAllUserScore(int ExamLogID, int ExamReplyLogID)
    {
        string dbName = ExamLogdb.GetExamDbName(ExamLogID, ExamReplyLogID);
        string sqluser = "SELECT IFNULL(SUM(UserScore),0) FROM ExamReplyDetailLog WHERE ExamReplyLogID={0}";
        sqluser = string.Format(sqluser, ExamReplyLogID);
        DataTable dtuser = ExamLogdb.CreateDataTable(sqluser, dbName);
        return Convert.ToDouble(dtuser.Rows[0][0].ToString());
    }

    /// <summary>
    /// Joins ExamReplyLog to TestUser on UserID to find the name behind this reply. It throws if
    /// the reply row or its user is missing, which stops Page_Load before the table is built.
    /// </summary>
    private string GetUserName(int ExamReplyLogID)
    {
        string sqlname = string.Format("SELECT B.UserName FROM ExamReplyLog A,TestUser B WHERE A.UserID=B.UserID AND A.ExamReplyLogID={0}", ExamReplyLogID);
        DataTable dtname = Userdb.CreateDataTable(sqlname);
        if (dtname.Rows.Count > 0)
        {
            return dtname.Rows[0][0].ToString();
        }
        else
        {
            throw new Exception(string.Format("表ExamReplyLog中 ExamReplyLogID={0}的数据不存在，可能已被删除，还要检查表：UserName",ExamReplyLogID));
        }
    }
    protected void btnRefresh_Click(object sender, EventArgs e)
    {
        // The IDs come from ViewState; CreatePage still reads TestCount and page from whatever
        // query string the postback request carries.
        int ExamLogID = int.Parse(ViewState["ExamLogID"].ToString());
        int ExamReplyLogID = int.Parse(ViewState["ExamReplyLogID"].ToString());
        CreatePage(ExamLogID, ExamReplyLogID);
    }
    protected void btnGoBack_Click(object sender, EventArgs e)
    {
        int ExamLogID = int.Parse(ViewState["ExamLogID"].ToString());
        // Goes back to the user list for the same exam; Response.Redirect ends this request.
        Response.Redirect(string.Format("Admin_ExamLog_User.aspx?ExamLogID={0}",ExamLogID));
    }
}
