/*
 * Shows how one answerer replied to a RandExam paper, one question per table row and 20 per page.
 * Page_Load requires RandExamReplyLogID and RandExamLogID in the query string and stores both in
 * ViewState. On first load it fills the heading with the user name, the paper's total score and
 * the user's score, then builds the rows. CreatePage reads detail rows from the log database
 * returned by ExamLogdb.GetRandExamDbName. It looks up each question's style, title and TKID in a
 * separate file, ExamMaindb\RandExamLogTest_{log}_{reply}.db; without that file, no rows are
 * built. The refresh and back buttons reuse the ids in ViewState.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data;
using System.Data.SQLite;
using EvviTro;

/// <summary>
/// 答题者回答试卷的情况
/// </summary>
public partial class Admin_RandExamLog_UserReply : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        Admin_CheckLogin.CheckLogin(this);
        // Query-string ids are read only on the first request; on postbacks the buttons take them
        // from ViewState.
        if (!(IsPostBack))
        {
            if (Request.QueryString["RandExamReplyLogID"] != null)
            {
                this.ViewState["RandExamReplyLogID"] = Request.QueryString["RandExamReplyLogID"].ToString().Trim();
            }
            else
            {
                prg.WriteMSG(this.Page, "必须要有RandExamReplyLogID参数！");
                // Response.End stops the request, so the int.Parse calls below never run without
                // the parameter.
                this.Response.End();
            }
            if (Request.QueryString["RandExamLogID"] != null)
            {
                this.ViewState["RandExamLogID"] = Request.QueryString["RandExamLogID"].ToString().Trim();
            }
            else
            {
                prg.WriteMSG(this.Page, "必须要有RandExamLogID参数！");
                this.Response.End();
            }
            // Both ids must be integer text, or int.Parse throws.
            int RandExamLogID = int.Parse(this.ViewState["RandExamLogID"].ToString());
            int RandExamReplyLogID = int.Parse(this.ViewState["RandExamReplyLogID"].ToString());
            string UserName = GetUserName(RandExamReplyLogID);
            double UserScore = GetAllUserScore(RandExamLogID, RandExamReplyLogID);
            double SumScore = GetAllScore(RandExamLogID, RandExamReplyLogID);
            lblUserName.Text = string.Format("{0}　答题情况(试卷总分：{1}，用户得分：{2})",UserName,SumScore,UserScore);
            CreatePage(RandExamLogID, RandExamReplyLogID);
        }
    }
    /// <summary>
    /// 清空表格中的数据(保留表头)，包括换页之类的数据
    /// </summary>
    private void ClearTable()
    {
        // The first four rows form the kept header. Rows are removed from the last index down so
        // that each removal leaves the indexes still to visit unchanged. For example, with 7 rows
        // j runs 6, 5, 4 and rows 0 to 3 remain.
        if (tblTest.Rows.Count > 4)
        {
            int i = tblTest.Rows.Count - 1;
            for (int j = i; j > 3; j--)
            {
                HtmlTableRow row = tblTest.Rows[j];
                tblTest.Rows.Remove(row);
            }
        }
    }
    /// <summary>
    /// 创建页面
    /// </summary>
    private void CreatePage(int RandExamLogID, int RandExamReplyLogID)
    {
        //清除所有行数据
        ClearTable();

        //取得数据表地址
        string dbName = "ExamMaindb\\RandExamLogTest_{0}_{1}.db";
        dbName = string.Format(dbName, RandExamLogID, RandExamReplyLogID);
        dbName = System.Web.HttpContext.Current.Server.MapPath(dbName);
        // The question-content database for this exam and reply. Every title, style and TKID
        // lookup below reads it.
        System.IO.FileInfo fi = new System.IO.FileInfo(dbName);

        if (fi.Exists)
        {
            ExamLogTestdb TestDB = new ExamLogTestdb(dbName);

            string UserExamDbName = ExamLogdb.GetRandExamDbName(RandExamLogID, RandExamReplyLogID);
            //考题总数
            int TestCount = 0;
            // Paging links carry TestCount, so later pages take the count from the URL as given
            // instead of running the COUNT query.
            if (Request.QueryString["TestCount"] != null)
            {
                TestCount = Convert.ToInt32(Request.QueryString["TestCount"].ToString());
            }
            else
            {
                string strSQL = "SELECT COUNT(*) FROM RandExamReplyDetailLog WHERE RandExamReplyLogID={0}";
                strSQL = string.Format(strSQL, RandExamReplyLogID);
                // COUNT(*) always returns one row, so Rows[0] exists even for a reply with no
                // detail rows, and the count is then 0.
                DataTable dtCount = ExamLogdb.CreateDataTable(strSQL, UserExamDbName);
                DataRow drCount = dtCount.Rows[0];
                TestCount = Convert.ToInt32(drCount[0].ToString());
            }

            int CurrentPageIndex = 1;
            // Without a page parameter, the first page is shown.
            if (Request.QueryString["page"] != null)
            {
                CurrentPageIndex = Convert.ToInt32(Request.QueryString["page"].ToString());
            }
            //每页显示的考题数目
            int PageCount = 20;

            //设置需要调转的表页格式
            string url = "Admin_RandExamLog_UserReply.aspx?RandExamReplyLogID={0}&TestCount={1}&RandExamLogID={2}&";
            // The base url repeats both ids and the known count for the links that prg.MultiPage
            // builds.
            url = string.Format(url, RandExamReplyLogID, TestCount, ViewState["RandExamLogID"].ToString());

            int count = TestCount;
            string spre = "";
            string spost = "";
            string curstyle = "";
            int MultiPageCount;

            // prg.MultiPage builds the paging markup from the total count, 20 per page, the
            // current page and the base url.
            lt_MultiPage.Text = prg.MultiPage(count, PageCount, CurrentPageIndex, url, spre, spost, curstyle, out MultiPageCount);

            string sqlstr;
            // Page 1 needs no OFFSET. Page n skips PageCount*(n-1) rows; page 3, for example,
            // gives OFFSET 40 and shows rows 41 to 60. Ordering by Styleid and then AllTestid
            // keeps the page boundaries the same on every request.
            if (CurrentPageIndex == 1)
            {
                sqlstr = "SELECT AllTestid,TableName,Tableid,ChildTableid,Answer,Reply,Score,Styleid FROM RandExamReplyDetailLog WHERE RandExamReplyLogID={0} ORDER BY Styleid,AllTestid LIMIT {1}";
                sqlstr = string.Format(sqlstr, RandExamReplyLogID, PageCount);
            }
            else
            {
                sqlstr = "SELECT AllTestid,TableName,Tableid,ChildTableid,Answer,Reply,Score,Styleid FROM RandExamReplyDetailLog WHERE RandExamReplyLogID={0} ORDER BY Styleid,AllTestid LIMIT {1} OFFSET {2}";
                sqlstr = string.Format(sqlstr, RandExamReplyLogID, PageCount, PageCount * (CurrentPageIndex - 1));
            }
            DataTable dt = ExamLogdb.CreateDataTable(sqlstr, UserExamDbName);

            foreach (DataRow dr in dt.Rows)
            {
                HtmlTableRow htr = new HtmlTableRow();
                //试题序号
                HtmlTableCell c1 = new HtmlTableCell();
                //题型
                HtmlTableCell c3 = new HtmlTableCell();
                //分数
                HtmlTableCell c4 = new HtmlTableCell();
                //答案
                HtmlTableCell c5 = new HtmlTableCell();
                //回答
                HtmlTableCell c6 = new HtmlTableCell();
                //试题内容
                HtmlTableCell c7 = new HtmlTableCell();
                //显示
                HtmlTableCell c9 = new HtmlTableCell();

                c1.Attributes.Add("class", "forumrow");
                c3.Attributes.Add("class", "forumrow");
                c4.Attributes.Add("class", "forumrow");
                c5.Attributes.Add("class", "forumrow");
                c6.Attributes.Add("class", "forumrow");
                c7.Attributes.Add("class", "forumrow");
                c9.Attributes.Add("class", "forumrow");

                string TableName = dr["TableName"].ToString();
                // The query selects "Tableid" while this reads "TableID". DataTable column names
                // match without regard to case when only one column fits.
                int TableID = int.Parse(dr["TableID"].ToString());

                string sql = "SELECT TKID FROM AllTest WHERE TableName = '{0}' AND TableID = {1}";
                sql = string.Format(sql, TableName, TableID);
                // The TKID is needed for the show link. With no matching AllTest row, Rows[0]
                // throws and the page fails.
                DataTable dtTKID = TestDB.CreateDataTable(sql);
                int TKID = int.Parse(dtTKID.Rows[0]["TKID"].ToString());

                int AllTestid = int.Parse(dr["AllTestid"].ToString());
                c1.InnerText = AllTestid.ToString().Trim();
                c1.Align = "center";
                htr.Cells.Add(c1);

                int sid = int.Parse(dr["Styleid"].ToString());
                string sStyle = "";
                string sStyleType = "";
                string stiname = "";
 
                // GetStyleType opens its own connection to the same question file and throws if
                // the Styleid is missing.
                GetStyleType(sid, dbName, ref sStyle, ref sStyleType);
                //题型
                c3.InnerText = sStyle;
                htr.Cells.Add(c3);

                //处理大题干名称
                switch (sStyleType)
                {
                    case "ATEST":
                        //A1型题，A2型题
                        string sql1 = "SELECT MainTitle FROM ATEST WHERE ATestid={0}";
                        sql1 = string.Format(sql1, TableID);
                        DataTable dtMainTitle = TestDB.CreateDataTable(sql1);
                        if (dtMainTitle.Rows.Count > 0)
                        {
                            stiname = dtMainTitle.Rows[0]["MainTitle"].ToString().Trim();
                        }
                        else
                        {
                            throw new Exception(string.Format("表ATEST中没有ATestid={0}的数据，请检查！", TableID));
                        }
                        break;
                    case "XTEST":
                        //X题型
                        string sqlstr1 = "SELECT MainTitle FROM XTEST WHERE XTestid={0}";
                        sqlstr1 = string.Format(sqlstr1, TableID);
                        DataTable dtMainTitle1 = TestDB.CreateDataTable(sqlstr1);
                        if (dtMainTitle1.Rows.Count > 0)
                        {
                            stiname = dtMainTitle1.Rows[0]["MainTitle"].ToString().Trim();
                        }
                        else
                        {
                            throw new Exception(string.Format("表XTEST中没有XTestid={0}的数据，请检查！", TableID));
                        }
                        break;
                    case "BTEST":
                        //B型题
                        stiname = "B型题";
                        break;
                    case "A3TEST":
                        //A3/A4型题
                        stiname = "A3型题";
                        break;
                    case "JDTEST":
                        //简答题
                        string sqlstr2 = "SELECT MainTitle FROM JDTEST WHERE JDTestid={0}";
                        sqlstr2 = string.Format(sqlstr2, TableID);
                        DataTable dtMainTitle2 = TestDB.CreateDataTable(sqlstr2);
                        if (dtMainTitle2.Rows.Count > 0)
                        {
                            stiname = dtMainTitle2.Rows[0]["MainTitle"].ToString().Trim();
                        }
                        else
                        {
                            throw new Exception(string.Format("表JDTEST中没有JDTestid={0}的数据，请检查！", TableID));
                        }
                        break;
                    case "TKTEST":
                        //填空题
                        string sqlstr3 = "SELECT MainTitle FROM TKTEST WHERE TKTestid={0}";
                        sqlstr3 = string.Format(sqlstr3, TableID);
                        DataTable dtMainTitle3 = TestDB.CreateDataTable(sqlstr3);
                        if (dtMainTitle3.Rows.Count > 0)
                        {
                            stiname = dtMainTitle3.Rows[0]["MainTitle"].ToString().Trim();
                        }
                        else
                        {
                            throw new Exception(string.Format("表TKTEST中没有TKTestid={0}的数据，请检查！", TableID));
                        }
                        break;
                    case "PDTEST":
                        //判断题
                        string sqlstr4 = "SELECT MainTitle FROM PDTEST WHERE PDTestid={0}";
                        sqlstr4 = string.Format(sqlstr4, TableID);
                        DataTable dtMainTitle4 = TestDB.CreateDataTable(sqlstr4);
                        if (dtMainTitle4.Rows.Count > 0)
                        {
                            stiname = dtMainTitle4.Rows[0]["MainTitle"].ToString().Trim();
                        }
                        else
                        {
                            throw new Exception(string.Format("表PDTEST中没有PDTestid={0}的数据，请检查！", TableID));
                        }
                        break;
                    default:
                        prg.WriteMSG(this.Page, string.Format("题型[{0}]暂无处理方式，请与作者联系！", sStyleType));
                        this.Response.End();
                        break;
                }
                // Closes the question file's connection once this row's lookups are done.
                TestDB.CloseConnection();

                //成绩
                c4.InnerText = dr["Score"].ToString().Trim();
                c4.Align = "center";
                htr.Cells.Add(c4);

                //答案
                c5.InnerText = dr["Answer"].ToString().Trim();
                c5.Align = "center";
                htr.Cells.Add(c5);

                //回答
                //答错时红色显示
                if (dr["Answer"].ToString().Trim() == dr["Reply"].ToString().Trim())
                {
                    c6.InnerText = dr["Reply"].ToString().Trim();
                }
                else
                {
                    c6.InnerHtml="<font color=red>" + Server.HtmlEncode(dr["Reply"].ToString().Trim()) + "</fornt>";
                }
                c6.Align = "center";
                htr.Cells.Add(c6);

                //试题内容
                c7.InnerText = stiname;
                htr.Cells.Add(c7);

                //显示该题
                string FloatFrame = "<a href='Admin_ShowOneTest.aspx?AllTestid={0}&StyleType={1}&TKID={2}&dbName={3}' target='_blank'>显示</a>";
                // The link opens Admin_ShowOneTest in a new window and passes the mapped file path
                // of the question database with the question's id, style type and TKID.
                string output9 = string.Format(FloatFrame, AllTestid, sStyleType, TKID, dbName);
                c9.InnerHtml = output9;
                c9.Align = "center";
                htr.Cells.Add(c9);
                tblTest.Rows.Add(htr);
            }
        }
    }
    /// <summary>
    /// 根据对应的StyleID返回题型名称和大类型
    /// </summary>
    /// <param name="Styleid">StyleID唯一的</param>
    /// <param name="dbName">数据表</param>
    /// <param name="Style">返回的名称</param>
    /// <param name="StyleType">返回的大类型</param>
    private void GetStyleType(int Styleid, string dbName, ref string Style, ref string StyleType)
    {
        string sql = "SELECT Style,Type FROM Style WHERE Styleid={0}";
        sql = string.Format(sql, Styleid);

        ExamLogTestdb TestDB = new ExamLogTestdb(dbName);
        DataTable dt = TestDB.CreateDataTable(sql);
        TestDB.CloseConnection();

        // A missing Style row throws, which aborts the whole page rather than leaving the cell
        // blank.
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
    /// <summary>
    /// 总分
    /// </summary>
    /// <param name="RandExamLogID">轮考编号</param>
    /// <param name="RandExamReplyLogID">轮考回答编号</param>
    /// <returns></returns>
    private double GetAllScore(int RandExamLogID, int RandExamReplyLogID)
    {
        string dbName = ExamLogdb.GetRandExamDbName(RandExamLogID, RandExamReplyLogID);
        // Sums Score, the marks available per question. IFNULL turns the null sum of a reply with
        // no detail rows into 0, so the conversion sees "0".
        string sqlstr = "SELECT IFNULL(SUM(Score),0) FROM RandExamReplyDetailLog WHERE RandExamReplyLogID={0}";
        sqlstr = string.Format(sqlstr, RandExamReplyLogID);
        DataTable dt = ExamLogdb.CreateDataTable(sqlstr, dbName);
        return Convert.ToDouble(dt.Rows[0][0].ToString());
    }
    /// <summary>
    /// 得到考生得分
    /// </summary>
    /// <param name="RandExamLogID">轮考编号</param>
    /// <param name="RandExamReplyLogID">轮考回答编号</param>
    /// <returns></returns>
    private double GetAllUserScore(int RandExamLogID, int RandExamReplyLogID)
    {
        string dbName = ExamLogdb.GetRandExamDbName(RandExamLogID, RandExamReplyLogID);
        // Sums UserScore, the points awarded, with the same IFNULL fallback to 0 as GetAllScore.
        string sqlstr = "SELECT IFNULL(SUM(UserScore),0) FROM RandExamReplyDetailLog WHERE RandExamReplyLogID={0}";
        sqlstr = string.Format(sqlstr, RandExamReplyLogID);
        DataTable dt = ExamLogdb.CreateDataTable(sqlstr, dbName);
        return Convert.ToDouble(dt.Rows[0][0].ToString());
    }
    /// <summary>
    /// 得到答题考生姓名
    /// </summary>
    /// <param name="RandExamReplyLogID">轮考回答编号</param>
    /// <returns></returns>
    private string GetUserName(int RandExamReplyLogID)
    {
        // The reply id leads to the user id in RandExamReplyLog, which is joined to TestUser for
        // the name; the first matching row is returned.
        string sqlstr = string.Format("SELECT B.UserName FROM RandExamReplyLog A,TestUser B WHERE A.UserID=B.UserID AND A.RandExamReplyLogID={0}", RandExamReplyLogID);
        DataTable dt = Userdb.CreateDataTable(sqlstr);
        if (dt.Rows.Count>0)
        {
            return dt.Rows[0][0].ToString();
        }
        else
        {
            throw new Exception(string.Format("表RandExamReplyLog中 RandExamReplyLogID={0}的数据不存在，可能已被删除，还要检查表：UserName",RandExamReplyLogID));
        }
    }
    // 刷新
    protected void btnRefresh_Click(object sender, EventArgs e)
    {
        // Rebuilds the rows from the ids kept in ViewState. The page number still comes from the
        // current URL.
        int RandExamLogID = int.Parse(this.ViewState["RandExamLogID"].ToString());
        int RandExamReplyLogID = int.Parse(this.ViewState["RandExamReplyLogID"].ToString());
        CreatePage(RandExamLogID, RandExamReplyLogID);
    }
    // 返回原页
    protected void btnGoBack_Click(object sender, EventArgs e)
    {
        int RandExamLogID = int.Parse(this.ViewState["RandExamLogID"].ToString());
        // Returns to the list of users for the same RandExamLogID.
        this.Response.Redirect(string.Format("Admin_RandExamLog_User.aspx?RandExamLogID={0}", RandExamLogID));
    }

}
