/*
 * Lists the questions held for one random exam as a paged HTML table, and lets an administrator
 * delete one question, the checked questions, or all of them. On the first request Page_Load
 * stores the exam id from the query string in ViewState and carries out a del action sent by a row
 * link. On every request it then builds the table through CreatePage. Postback button handlers run
 * after Page_Load, so they change the data and call CreatePage again, and ClearTable drops the
 * rows of the earlier build while keeping the first four rows of the markup. The checkbox IDs that
 * CreatePage builds are what GetSelectAllTestIDs later looks for among the posted form keys.
 */
using System;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using EvviTro;

/// <summary>
/// 随机试卷必选题列表管理页面
/// </summary>
public partial class Admin_RandExamLog_Test1 : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e) {
        Admin_CheckLogin.CheckLogin((Page)this);
        if (!IsPostBack) {
            // RandExamLogID -- 试卷ID
            if (Request.QueryString["RandExamLogID"] != null) {
                // The id is stored only on the first request, and postbacks read it back from
                // ViewState. Every later int.Parse of ViewState["RandExamLogID"] depends on this
                // line having run, and a non-numeric value throws FormatException at the first
                // such parse.
                ViewState["RandExamLogID"] = Request.QueryString["RandExamLogID"].ToString().Trim();
            }
            else {
                prg.WriteMSG(Page, "必须要有RandExamLogID参数！");
                // Response.End stops the request here, so the code below never runs without an id.
                Response.End();
            }

            // 加载试卷名称
            string sql = string.Format("SELECT ExamName FROM RandExamLog WHERE RandExamLogID={0}", int.Parse(ViewState["RandExamLogID"].ToString()));
            DataTable dt = Userdb.CreateDataTable(sql);
            if (dt.Rows.Count > 0)  // 有表确认，没有直接跳过
            {
                lblExamName.Text = dt.Rows[0]["ExamName"].ToString() + "　必选题列表";
            }
            else {
                prg.WriteMSG(Page, string.Format("没有找到试题编号为{0}的试卷，可能已经被删除，请检查！", ViewState["RandExamLogID"].ToString()));
                Response.End();
            }

            // Action -- 执行动作
            if (Request.QueryString["Action"] != null) {
                int RandExamLogID = int.Parse(ViewState["RandExamLogID"].ToString());
                string Action = Request.QueryString["Action"].ToLower().Trim();
                // AlltestID keeps -1 only until the query value is read; without that value the
                // request ends before the switch.
                int AlltestID = -1;
                if (Request.QueryString["AlltestID"] != null) {
                    AlltestID = int.Parse(Request.QueryString["AlltestID"].ToString());
                }
                else {
                    prg.WriteMSG(Page, "进行删除操作必须要有AlltestID参数！");
                    Response.End();
                }

                // The action was lower-cased and trimmed, so "DEL" or " del " also match; any
                // other action throws.
                switch (Action) {
                    case "del": // 删除一个试题
                        // The question is deleted before the table is built at the end of
                        // Page_Load, so the listed rows already leave it out.
                        DelOneTest(RandExamLogID, AlltestID);
                        break;
                    default:
                        throw new Exception(string.Format("没有对{0}参数的操作方法", Action));
                }
            }
        }
        // This also runs on postbacks, before any button handler; handlers that change data build
        // the table a second time.
        int RandExamLogID2 = int.Parse(ViewState["RandExamLogID"].ToString());
        CreatePage(RandExamLogID2);
    }

    /// <summary>
    /// 计算用逗号隔开的字段数量
    /// </summary>
    /// <param name="sValue"></param>
    /// <returns></returns>
    private int MyGetCount(string sValue) {
        // Example: "3,5,9" gives 3; an empty string still splits into one empty element, so the
        // result is 1, never 0.
        string[] sts = sValue.Split(',');
        int k = sts.Length;
        return k;
    }

    /// <summary>
    /// 清除tblTest中除前四行之外的所有行
    /// </summary>
    private void ClearTable() {
        // Rows 0 to 3 are kept. Example: with 10 rows, k runs from 9 down to 4 and removes six
        // rows, leaving 4; removing from the end keeps the lower indexes valid while the loop
        // runs.
        if (tblTest.Rows.Count > 4) {
            int allRows = tblTest.Rows.Count - 1;
            for (int k = allRows; k > 3; k--) {
                HtmlTableRow row = tblTest.Rows[k];
                tblTest.Rows.Remove(row);
            }
        }
    }

    /// <summary>
    /// 卷页
    /// </summary>
    /// <param name="RandExamLogID"></param>
    private void CreatePage(int RandExamLogID) {
        ClearTable(); // 清除表中的前一个页面
        // 查询这个RandExamLogID下的试题ID
        string sql = "SELECT AllTestid FROM AllTest";
        // One store object, opened for this exam id, serves every query below and is closed and
        // disposed after the loop.
        RandExamLogTestdb db = new RandExamLogTestdb(-1, RandExamLogID);
        DataTable dt = db.CreateDataTable(sql);
        string sAlltestid = "";
        if (dt.Rows.Count > 0) {
            foreach (DataRow dr in dt.Rows) {
                // Example: ids 4, 7 and 12 build "4,7,12,", and the Substring below trims this to
                // "4,7,12" for the IN list.
                sAlltestid = sAlltestid + dr["AllTestid"].ToString() + ",";
            }
        }
        if (sAlltestid.Length > 0) {
            sAlltestid = sAlltestid.Substring(0, sAlltestid.Length - 1);
        }

        // 显示每个试题
        dt = db.CreateDataTable("SELECT COUNT(AllTestid) FROM AllTest");
        // COUNT returns a single row, so Rows[0][0] is the total passed to the pager.
        int totalRecord = int.Parse(dt.Rows[0][0].ToString()); // 记录总数

        int PageIndex = 1;
        if (Request.QueryString["page"] != null) {
            // Convert.ToInt32 throws on a non-numeric page value; with no page value the first
            // page is shown.
            PageIndex = Convert.ToInt32(Request.QueryString["page"].ToString()); // 当前显示页
        }
        int PageSize = 20; // 每页显示的记录数
        string LinkPage = "Admin_RandExamLog_Test1.aspx?RandExamLogID={0}&";
        LinkPage = string.Format(LinkPage, RandExamLogID);
        string CssClass = "";
        string Style = "";
        string Script = "";
        int pageCount;
        lt_MultiPage.Text = prg.MultiPage(totalRecord, PageSize, PageIndex, LinkPage, CssClass, Style, Script, out pageCount); // 页码

        // Page 1 needs no OFFSET. A later page skips PageSize*(PageIndex-1) rows; for example page
        // 3 skips 40 and shows rows 41 to 60, ordered by style name.
        if (PageIndex == 1) // 第一页 
        {
            sql = "SELECT A.AllTestid, A.TableID, A.TKID, B.Styleid, B.OldStyleID,B.Style,B.Type FROM AllTest A,Style B WHERE A.Styleid=B.Styleid AND A.AllTestid IN ({0}) ORDER BY B.Style LIMIT {1}";
            sql = string.Format(sql, sAlltestid, PageSize);
        }
        else {
            sql = "SELECT A.AllTestid, A.TableID, A.TKID, B.Styleid, B.OldStyleID,B.Style,B.Type FROM AllTest A,Style B WHERE A.Styleid=B.Styleid AND A.AllTestid IN ({0}) ORDER BY B.Style LIMIT {1} OFFSET {2}";
            sql = string.Format(sql, sAlltestid, PageSize, PageSize * (PageIndex - 1)); // 超出范围也不会出错误，只是没有数据显示
        }

        DataTable dt2 = db.CreateDataTable(sql); // 当前页记录
        foreach (DataRow dr in dt2.Rows) {
            HtmlTableRow row = new HtmlTableRow();
            HtmlTableCell cell1 = new HtmlTableCell();
            HtmlTableCell cell2 = new HtmlTableCell();
            HtmlTableCell cell3 = new HtmlTableCell();
            HtmlTableCell cell4 = new HtmlTableCell();
            HtmlTableCell cell5 = new HtmlTableCell();
            HtmlTableCell cell6 = new HtmlTableCell();
            HtmlTableCell cell7 = new HtmlTableCell();
            HtmlTableCell cell8 = new HtmlTableCell();

            cell1.Attributes.Add("class", "forumrow");
            cell2.Attributes.Add("class", "forumrow");
            cell3.Attributes.Add("class", "forumrow");
            cell4.Attributes.Add("class", "forumrow");
            cell5.Attributes.Add("class", "forumrow");
            cell6.Attributes.Add("class", "forumrow");
            cell7.Attributes.Add("class", "forumrow");
            cell8.Attributes.Add("class", "forumrow");

            // 设置CheckBox
            int TKID = int.Parse(dr["TKID"].ToString());
            int AllTestid = int.Parse(dr["AllTestid"].ToString());

            // The ID contains "AllTestid", which GetSelectAllTestIDs searches for in the posted
            // form keys; a checkbox posts its value only when checked, so only checked questions
            // reach that method.
            HtmlInputCheckBox cbb = new HtmlInputCheckBox();
            cbb.Value = AllTestid.ToString().Trim();
            cbb.ID = "cbbAllTestid_" + AllTestid.ToString().Trim();
            cbb.EnableViewState = true;
            cell1.Controls.Add(cbb);
            row.Cells.Add(cell1);

            // 显示题号
            cell2.InnerText = AllTestid.ToString();
            cell2.Align = "center";
            row.Cells.Add(cell2);

            // 显示科目名称
            sql = "SELECT TKName FROM TK WHERE TKID = " + TKID + "";
            // Reassigning dt2 does not disturb the loop, because foreach already holds the
            // enumerator of the page's original rows; Rows[0] expects the TK row to exist.
            dt2 = Userdb.CreateDataTable(sql);
            cell3.InnerText = dt2.Rows[0]["TKName"].ToString();
            row.Cells.Add(cell3);

            // 显示题型名称
            cell4.InnerText = dr["Style"].ToString().Trim();
            row.Cells.Add(cell4);

            // 获取分数
            int Styleid = int.Parse(dr["Styleid"].ToString());
            // fs is the score for one item of this style, subject and exam; the BTEST and A3TEST
            // cases below multiply it by their item count.
            double fs = prg.GetStyleScoreFromRandExamLogTestdb(Styleid, TKID, RandExamLogID);

            // 取得题目TableID
            int TableID = int.Parse(dr["TableID"].ToString());
            int To = 0;
            string Main = "";

            // 取得题干 
            string TypeName = dr["Type"].ToString().Trim();
            // To is the item count shown in the count column, and it is 1 for single-item types;
            // each case reads the stem from that type's own table by TableID and throws if no row
            // is found.
            switch (TypeName) {
                case "ATEST":
                    To = 1;
                    sql = "SELECT MainTitle FROM ATEST WHERE ATestid={0}";
                    sql = string.Format(sql, TableID);

                    dt = db.CreateDataTable(sql);
                    db.CloseConnection();
                    if (dt.Rows.Count > 0) {
                        Main = dt.Rows[0]["MainTitle"].ToString().Trim();
                    }
                    else {
                        throw new Exception(string.Format("表ATEST中没有ATestid={0}的数据，请检查！", TableID));
                    }
                    break;
                case "XTEST":
                    To = 1;
                    sql = "SELECT MainTitle FROM XTEST WHERE XTestid={0}";
                    sql = string.Format(sql, TableID);

                    dt = db.CreateDataTable(sql);
                    if (dt.Rows.Count > 0) {
                        Main = dt.Rows[0]["MainTitle"].ToString().Trim();
                    }
                    else {
                        throw new Exception(string.Format("表XTEST中没有XTestid={0}的数据，请检查！", TableID));
                    }
                    break;
                case "BTEST":
                    // 此项须在这里进行，因为要给题型为B型题的进行赋分
                    To = prg.GetBTestItemCountOfRandExamLogTestdb(AllTestid, TKID, RandExamLogID);
                    // Example: a per-item score of 2 with 5 items gives 10 for the whole group;
                    // Main is then fixed text rather than a stem read from a table.
                    fs = fs * To;

                    Main = "B型题";
                    break;
                case "A3TEST":
                    // 此项须在这里进行，因为要给题型为A3型题的进行赋分
                    To = prg.GetA3TestItemCountOfRandExamLogTestdb(AllTestid, TKID, RandExamLogID);
                    // The score is scaled the same way as for BTEST, and the text shown comes from
                    // FrontTitle rather than MainTitle.
                    fs = fs * To;

                    sql = "SELECT FrontTitle FROM A3TEST WHERE A3Testid={0}";
                    sql = string.Format(sql, TableID);
                    dt = db.CreateDataTable(sql);
                    if (dt.Rows.Count > 0) {
                        Main = dt.Rows[0]["FrontTitle"].ToString().Trim();
                    }
                    else {
                        throw new Exception(string.Format("表A3TEST没有A3Testid={0}的数据，请检查！", TableID));
                    }
                    break;
                case "JDTEST":
                    To = 1;
                    sql = "SELECT MainTitle FROM JDTEST WHERE JDTestid={0}";
                    sql = string.Format(sql, TableID);
                    dt = db.CreateDataTable(sql);
                    if (dt.Rows.Count > 0) {
                        Main = dt.Rows[0]["MainTitle"].ToString().Trim();
                    }
                    else {
                        throw new Exception(string.Format("表JDTEST中没有JDTestid={0}的数据，请检查！", TableID));
                    }
                    break;
                case "TKTEST":
                    To = 1;
                    sql = "SELECT MainTitle FROM TKTEST WHERE TKTestid={0}";
                    sql = string.Format(sql, TableID);
                    dt = db.CreateDataTable(sql);
                    if (dt.Rows.Count > 0) {
                        Main = dt.Rows[0]["MainTitle"].ToString().Trim();
                    }
                    else {
                        throw new Exception(string.Format("表TKTEST中没有TKATestid={0}的数据，请检查！", TableID));
                    }
                    break;
                case "PDTEST":
                    To = 1;
                    sql = "SELECT MainTitle FROM PDTEST WHERE PDTestid={0}";
                    sql = string.Format(sql, TableID);
                    dt = db.CreateDataTable(sql);
                    if (dt.Rows.Count > 0) {
                        Main = dt.Rows[0]["MainTitle"].ToString().Trim();
                    }
                    else {
                        throw new Exception(string.Format("表PDTEST中没有PDTestid={0}的数据，请检查！", TableID));
                    }
                    break;
                default:
                    prg.WriteMSG(Page, string.Format("题型[{0}]暂无处理方式，请与作者联系！", TypeName));
                    // An unknown type ends the whole response partway through the build, so the
                    // rows after it are never shown.
                    Response.End();
                    break;
            }

            // 显示题目数量
            cell5.InnerText = To.ToString().Trim();
            cell5.Align = "center";
            row.Cells.Add(cell5);

            // 显示分数
            cell6.InnerText = fs.ToString().Trim();
            cell6.Align = "center";
            row.Cells.Add(cell6);

            // 显示题干
            cell7.InnerText = Main;
            row.Cells.Add(cell7);

            // 添加命令
            string sDel = "<a href='Admin_RandExamLog_Test1.aspx?Action=del&AllTestid={0}&page={1}&RandExamLogID={2}&TKID={3}' onClick=\"return confirm('确定要删除此试题吗？');\">删除</a>";
            // The delete link carries the current page, so after the deletion Page_Load builds
            // that same page again; when the user declines the confirm() prompt, the browser
            // cancels the navigation.
            sDel = string.Format(sDel, AllTestid, PageIndex, RandExamLogID, TKID);

            string dbName = @"ExamMaindb\RandExamLogTest_{0}.db";
            dbName = string.Format(dbName, RandExamLogID);
            // MapPath resolves the relative path against the current request and gives the
            // physical path of this exam's database file, which is passed to the show page.
            dbName = HttpContext.Current.Server.MapPath(dbName);
            sDel += "&nbsp;&nbsp;<a href='Admin_ShowOneTest.aspx?AllTestid={0}&StyleType={1}&TKID={2}&dbName={3}' target='_blank'>显示</a>";
            // Each string.Format runs over the whole accumulated string, so text inserted by
            // earlier calls must contain no braces, or this call throws FormatException.
            sDel = string.Format(sDel, AllTestid, TypeName, TKID, dbName);

            // 添加替换连接
            sDel += "&nbsp;&nbsp;<a href='Admin_RandExamLog_TestAdd1.aspx?RandExamLogID={0}&TKID={1}&StyleID={2}&AllTestid={3}'>替换</a>";
            // The replace link passes OldStyleID as StyleID, not the Styleid used above for
            // scoring.
            sDel = string.Format(sDel, RandExamLogID, TKID, dr["OldStyleID"].ToString(), AllTestid);

            cell8.InnerHtml = sDel;
            cell8.Align = "center";
            row.Cells.Add(cell8);

            tblTest.Rows.Add(row);
        }
        // The connection is closed only after every row has been built, because each type case
        // uses the same db.
        db.CloseConnection();
        db.Dispose();
    }

    /// <summary>
    /// 清空整张试卷
    /// </summary>
    private void DelAllTest() {
        int RandExamLogID2 = int.Parse(ViewState["RandExamLogID"].ToString());
        RandExamLogTestdb db = new RandExamLogTestdb(-1, RandExamLogID2);
        // After the deletion, a log entry records which exam was cleared.
        db.DeleteAllTest();
        db.CloseConnection();
        db.Dispose();
        prg.AddOperateLog(Page, "清空试卷，试卷ID" + RandExamLogID2.ToString(), "");
    }

    /// <summary>
    /// 删除一个试题
    /// </summary>
    /// <param name="RandExamLogID"></param>
    /// <param name="AlltestID"></param>
    private void DelOneTest(int RandExamLogID, int AlltestID) {
        // A single id is passed as a one-element list, so one delete path serves both the row link
        // and the checked-rows button.
        DelSeletTest(RandExamLogID, AlltestID.ToString().Trim());
    }

    /// <summary>
    /// 删除所有选中的试题
    /// </summary>
    /// <param name="RandExamLogID"></param>
    /// <param name="SelectAllTestIDs"></param>
    private void DelSeletTest(int RandExamLogID, string SelectAllTestIDs) {
        // An empty list only shows a message and deletes nothing; otherwise the comma list goes to
        // DeleteTest and two log entries are written, the first naming the deleted ids.
        if (SelectAllTestIDs != "") {
            RandExamLogTestdb db = new RandExamLogTestdb(-1, RandExamLogID);
            db.DeleteTest(SelectAllTestIDs);
            db.CloseConnection();
            db.Dispose();

            prg.AddOperateLog(Page, "删除试题，试卷ID：" + RandExamLogID.ToString(), "删除试题ID：" + SelectAllTestIDs);

            prg.AddOperateLog(Page, "删除试题", "");
        }
        else {
            prg.ShowMSG(Page, "请选择要删除的试题后再进行删除操作");
        }
    }

    /// <summary>
    /// 试卷包括的全部试题ID列表
    /// </summary>
    /// <returns></returns>
    private string GetAllTestIDsFromDB(int RandExamLogID) {
        string sql = "SELECT AllTestIDs FROM RandExamLog WHERE RandExamLogID={0}";
        sql = string.Format(sql, RandExamLogID);
        DataTable dt = Userdb.CreateDataTable(sql);
        if (dt.Rows.Count > 0) {
            // Returns the first column of the first matching row, trimmed; if no row matches, it
            // throws instead of returning an empty string.
            return dt.Rows[0][0].ToString().Trim();
        }
        else {
            throw new Exception(string.Format("表RandExamLog不存在RandExamLogID={0}的数据，可能已被其它管理员删除！", RandExamLogID));
        }
    }

    /// <summary>
    /// 取得选中的试题ID列表
    /// </summary>
    /// <returns></returns>
    private string GetSelectAllTestIDs() {
        int allTimes = Request.Form.Keys.Count;
        string selectValue = "";
        for (int k = 0; k < allTimes; k++) {
            string isAthisTest = Request.Form.Keys[k].ToString().Trim();
            // IndexOf is a case-sensitive substring match, so a key whose name only contains
            // "AllTestid", such as one with a prefix, still matches.
            if (isAthisTest.IndexOf("AllTestid") != -1) {
                string thisValue = Request.Form[k].ToString().Trim();
                int testID;
                // Values that are not integers are skipped. Example: posted cbbAllTestid_7=7 and
                // cbbAllTestid_9=9 give "7,9".
                if (int.TryParse(thisValue, out testID)) {
                    selectValue = selectValue + thisValue + ",";
                }
            }
        }
        // Removes the trailing comma; with nothing selected the result stays an empty string.
        if (selectValue != "" && selectValue[selectValue.Length - 1] == ',') {
            selectValue = selectValue.Substring(0, selectValue.Length - 1);
        }
        return selectValue;
    }


    /// <summary>
    /// 添加试题
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void btnAdd_Click(object sender, EventArgs e) {
        Response.Redirect(string.Format("Admin_RandExamLog_TestAdd1.aspx?RandExamLogID={0}", ViewState["RandExamLogID"].ToString()));

    }

    /// <summary>
    /// 删除选中试题
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void btnDelTest_Click(object sender, EventArgs e) {
        int RandExamLogID = int.Parse(ViewState["RandExamLogID"].ToString());
        string selectValue = GetSelectAllTestIDs();
        // When nothing is checked, nothing is deleted and no message is shown. Otherwise Page_Load
        // has already built the table as it was before the deletion, and CreatePage clears those
        // rows and builds it again.
        if (selectValue != "") {
            DelSeletTest(RandExamLogID, selectValue);
            CreatePage(RandExamLogID);
        }
    }

    /// <summary>
    /// 清空整张试卷
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void btnDelAllTest_Click(object sender, EventArgs e) {
        // DelAllTest reads the exam id from ViewState itself; the table is then built again, now
        // empty of questions.
        DelAllTest();
        int RandExamLogID = int.Parse(ViewState["RandExamLogID"].ToString());
        CreatePage(RandExamLogID);
    }

    /// <summary>
    /// 显示试卷信息
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void btnTestInfo_Click(object sender, EventArgs e) {
        // The id is parsed back to an integer, so a non-numeric ViewState value throws before the
        // redirect.
        Response.Redirect(string.Format("Admin_RandExamLog_TestInfo.aspx?RandExamLogID={0}", int.Parse(ViewState["RandExamLogID"].ToString())));
    }
}
