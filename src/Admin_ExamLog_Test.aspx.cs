/*
 * Lists the questions of one exam paper, identified by ExamLogID, 20 per page, and lets an admin
 * delete one question, a checked selection or all of them. On the first request, Page_Load
 * validates the ID, shows the paper's name and carries out any Action=del that arrived from a row
 * link. On every request it then rebuilds the table through CreatePage. CreatePage reads question
 * IDs from a per-exam ExamLogTestdb, takes one page with LIMIT/OFFSET, and for each question looks
 * up its bank name, a type-specific title, a sub-question count and a score before adding a
 * checkbox and action links. Each deletion first rewrites TestNum and Score in ExamLog in the main
 * database, then removes the questions from the per-exam store, then records an operation log.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Xml.Linq;

/// <summary>
/// 试卷题目管理。
/// </summary>
public partial class Admin_ExamLog_Test : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        // The login check runs on every request, postbacks included.
        Admin_CheckLogin.CheckLogin(this);

        // ID validation, the name lookup and Action handling run only on the first request.
        // Postbacks rely on the ID already kept in ViewState.
        if (!IsPostBack)
        {
            if (Request.QueryString["ExamLogID"] != null)
            {
                ViewState["ExamLogID"] = Request.QueryString["ExamLogID"].ToString().Trim();
            }
            else
            {
                EvviTro.prg.WriteMSG(this.Page, "必须要有ExamLogID参数！");
                Response.End();
            }

            // int.Parse throws on a non-numeric ExamLogID before the query runs.
            string sql = string.Format("SELECT ExamName FROM ExamLog WHERE ExamLogID={0}", 
                int.Parse(ViewState["ExamLogID"].ToString()) );
            DataTable dt=dt=EvviTro.Userdb.CreateDataTable(sql);
            if (dt.Rows.Count > 0)
            {
                lblExamName.Text = dt.Rows[0]["ExamName"].ToString()+"　　试题列表";
            }
            else
            {
                EvviTro.prg.WriteMSG(this.Page,
                    string.Format("没有找到试题编号为{0}的试卷，可能已经被删除，请检查！", ViewState["ExamLogID"].ToString()));
                // A paper that no longer exists ends the request after the message, so CreatePage
                // never runs for it.
                Response.End();
            }

            // Action comes from the delete link built in CreatePage. The deletion runs before the
            // CreatePage call below, so the rebuilt table already lacks the removed question.
            if (Request.QueryString["Action"] != null)
            {
                int ExamLogID = int.Parse(ViewState["ExamLogID"].ToString());
                string action = Request.QueryString["Action"].ToLower().Trim();

                // TestID keeps -1 only until the check below, which ends the request when
                // AlltestID is absent.
                int TestID = -1;
                if (Request.QueryString["AlltestID"] != null)
                {
                    TestID = int.Parse(Request.QueryString["AlltestID"].ToString());
                }
                else
                {
                    EvviTro.prg.WriteMSG(this.Page, "进行删除操作必须要有AlltestID参数！");
                    Response.End();
                }

                // The action is lowercased and trimmed, so "DEL " also matches. Only "del" is
                // handled, and any other value throws.
                switch (action)
                {
                    case "del":
                        DelOneTest(ExamLogID, TestID);
                        break;
                    default:
                        throw new Exception(string.Format("没有对{0}参数的操作方法", action));
                }

            }
        }

        // CreatePage runs on every request, because rows added in code are not recreated
        // automatically between requests.
        int iExamLogID = int.Parse(ViewState["ExamLogID"].ToString());
        CreatePage(iExamLogID);
    }

    private int MyGetCount(string sValue)
    {
        string sTemp = sValue;
        string[] arr = sTemp.Split(',');
        int count = arr.Length;
        return count;
    }

    /// <summary>
    /// 清空显示表格
    /// </summary>
    private void ClearTable()
    {
        // Rows at index 0 to 3 are fixed header rows, and only index 4 and above are removed. For
        // example, with 7 rows, indexes 6, 5 and 4 are removed.
        if (tblTest.Rows.Count > 4)
        {
            int immax = tblTest.Rows.Count - 1;
            for (int im = immax; im > 3; im--)
            {
                HtmlTableRow tr = tblTest.Rows[im];
                tblTest.Rows.Remove(tr);
            }
        }
    }

    /// <summary>
    /// 创建页面
    /// </summary>
    private void CreatePage(int ExamLogID)
    {
        ClearTable();

        string sql = "SELECT AllTestid FROM AllTest";
        // This one tempdb instance serves every per-exam query in the method and is closed and
        // disposed after the row loop.
        ExamLogTestdb tempdb = new ExamLogTestdb(-1, ExamLogID);
        DataTable dtTemp = tempdb.CreateDataTable(sql);
        string strAllTestids = "";
        if (dtTemp.Rows.Count > 0)
        {
            foreach (DataRow dr in dtTemp.Rows)
            {
                // IDs are joined with a trailing comma, for example "3,7,9,", for use in the IN
                // clause below.
                strAllTestids = strAllTestids + dr["AllTestid"].ToString() + ",";
            }
        }

        // The trailing comma is cut only when at least one ID was collected. With no questions,
        // the list stays empty.
        if (strAllTestids != "")
        {
            strAllTestids = strAllTestids.Remove(strAllTestids.Length - 1, 1);
        }

        sql = "SELECT COUNT(AllTestid) FROM AllTest";
        DataTable dtCount = tempdb.CreateDataTable(sql);
        // The total count drives the pager and is independent of the page slice taken below.
        int iCount = int.Parse(dtCount.Rows[0][0].ToString());

        int iPageIndex = 1;
        if (Request.QueryString["page"] != null)
        {
            // The page number is 1-based, and Convert.ToInt32 throws on non-numeric text.
            iPageIndex = Convert.ToInt32(Request.QueryString["page"].ToString());
        }

        int pageSize = 20;
        string actionUrl = "Admin_ExamLog_Test.aspx?ExamLogID={0}&";
        actionUrl = string.Format(actionUrl, ExamLogID);
        int totalCount = iCount;
        string sAll = "";
        string unitString = "";
        string unitsString = "";

        int pageCount;
        lt_MultiPage.Text = EvviTro.prg.MultiPage(totalCount, pageSize, iPageIndex, actionUrl, sAll, unitString, unitsString, out pageCount);

        // Page 1 uses LIMIT alone, while later pages skip pageSize*(page-1) rows. For example,
        // page 3 gives OFFSET 40 and lists rows 41 to 60 in Style order.
        if (iPageIndex == 1)
        {
            sql = "SELECT A.AllTestid, A.TableID, A.TKID, B.Styleid, B.OldStyleID,B.Style,B.Type FROM AllTest A,Style B"
                + " WHERE A.Styleid=B.Styleid AND A.AllTestid IN ({0}) ORDER BY B.Style LIMIT {1}";

            sql = string.Format(sql, strAllTestids, pageSize);
        }
        else
        {
            sql = "SELECT A.AllTestid, A.TableID, A.TKID, B.Styleid, B.OldStyleID,B.Style,B.Type FROM AllTest A,Style B"
                + " WHERE A.Styleid=B.Styleid AND A.AllTestid IN ({0}) ORDER BY B.Style LIMIT {1} OFFSET {2}";

            sql = string.Format(sql, strAllTestids, pageSize, pageSize * (iPageIndex - 1));
        }


        DataTable dt = tempdb.CreateDataTable(sql);
        foreach (DataRow dr in dt.Rows)
        {
            HtmlTableRow tr = new HtmlTableRow();
            HtmlTableCell td0 = new HtmlTableCell();
            HtmlTableCell td1 = new HtmlTableCell();
            HtmlTableCell td2 = new HtmlTableCell();
            HtmlTableCell td3 = new HtmlTableCell();
            HtmlTableCell td4 = new HtmlTableCell();
            HtmlTableCell td5 = new HtmlTableCell();
            HtmlTableCell td6 = new HtmlTableCell();
            HtmlTableCell td7 = new HtmlTableCell();

            td0.Attributes.Add("class", "forumrow");
            td1.Attributes.Add("class", "forumrow");
            td2.Attributes.Add("class", "forumrow");
            td3.Attributes.Add("class", "forumrow");
            td4.Attributes.Add("class", "forumrow");
            td5.Attributes.Add("class", "forumrow");
            td6.Attributes.Add("class", "forumrow");
            td7.Attributes.Add("class", "forumrow");

            int iTKID = int.Parse(dr["TKID"].ToString());
            int iAllTestID = int.Parse(dr["AllTestid"].ToString());

            //设置单选框
            HtmlInputCheckBox cbb = new HtmlInputCheckBox();
            cbb.Value = iAllTestID.ToString().Trim();
            // The control ID contains "AllTestid", which is the substring GetSelectAllTestIDs
            // searches for in the posted form keys. The checkbox value is the question ID itself.
            cbb.ID = "cbbAllTestid_" + iAllTestID.ToString().Trim();
            cbb.EnableViewState = true;
            td0.Controls.Add(cbb);
            tr.Cells.Add(td0);

            td1.InnerText = iAllTestID.ToString();
            td1.Align = "center";
            tr.Cells.Add(td1);

            string xqlist = "SELECT TKName FROM TK WHERE TKID = " + iTKID + "";
            // The question bank name comes from the main database with one query per row, using
            // the row's TKID.
            DataTable dtTest = EvviTro.Userdb.CreateDataTable(xqlist);
            td2.InnerText = dtTest.Rows[0]["TKName"].ToString();
            tr.Cells.Add(td2);

            //题型
            td3.InnerText = dr["Style"].ToString().Trim();
            tr.Cells.Add(td3);

            //分数
            int Styleid = int.Parse(dr["Styleid"].ToString());
            // This is the per-item score for the question's style, bank and exam. The BTEST and
            // A3TEST cases below scale it by their item count.
            double iScore = EvviTro.prg.GetStyleScoreFromExamLogTestdb(Styleid, iTKID, ExamLogID);

            int iTableID = int.Parse(dr["TableID"].ToString());
            int iCount1 = 0;//A中的测试题数

            string sTitle = "";
            string strStyleType = dr["Type"].ToString().Trim();
            // The type decides which table holds the title and how the count and score are worked
            // out. ATEST, XTEST, JDTEST, TKTEST and PDTEST count 1 at the base score, while BTEST
            // and A3TEST multiply the base score by their sub-question count. For example, a base
            // of 2 with 5 items gives 10.
            switch (strStyleType)
            {
                case "ATEST":
                    iCount1 = 1;
                    sql = "SELECT MainTitle FROM ATEST WHERE ATestid={0}";
                    sql = string.Format(sql, iTableID);
                    DataTable dtA = tempdb.CreateDataTable(sql);
                    tempdb.CloseConnection();
                    if (dtA.Rows.Count > 0)
                    {
                        sTitle = dtA.Rows[0]["MainTitle"].ToString().Trim();
                    }
                    else
                    {
                        // A question whose detail row is missing throws, so the table is never
                        // shown with a blank title.
                        throw new Exception(string.Format("表ATEST中没有ATestid={0}的数据，请检查！", iTableID));
                    }

                    break;
                case "XTEST":
                    iCount1 = 1;

                    sql = "SELECT MainTitle FROM XTEST WHERE XTestid={0}";
                    sql = string.Format(sql, iTableID);
                    DataTable dtX = tempdb.CreateDataTable(sql);
                    if (dtX.Rows.Count > 0)
                    {
                        sTitle = dtX.Rows[0]["MainTitle"].ToString().Trim();
                    }
                    else
                    {
                        throw new Exception(string.Format("表XTEST中没有XTestid={0}的数据，请检查！", iTableID));
                    }
                    break;
                case "BTEST":
                    iCount1 = EvviTro.prg.GetBTestItemCountOfExamLogTestdb(iAllTestID, iTKID, ExamLogID);
                    iScore = iScore * iCount1;

                    // BTEST has no title lookup and shows a fixed label instead.
                    sTitle = "B型题";
                    break;
                case "A3TEST":
                    iCount1 = EvviTro.prg.GetA3TestItemCountOfExamLogTestdb(iAllTestID, iTKID, ExamLogID);
                    iScore = iScore * iCount1;

                    //取出主表题干
                    sql = "SELECT FrontTitle FROM A3TEST WHERE A3Testid={0}";
                    sql = string.Format(sql, iTableID);

                    DataTable dtA3 = tempdb.CreateDataTable(sql);
                    if (dtA3.Rows.Count > 0)
                    {
                        sTitle = dtA3.Rows[0]["FrontTitle"].ToString().Trim();
                    }
                    else
                    {
                        throw new Exception(string.Format("表A3TEST没有A3Testid={0}的数据，请检查！", iTableID));
                    }
                    break;
                case "JDTEST":
                    iCount1 = 1;
                    sql = "SELECT MainTitle FROM JDTEST WHERE JDTestid={0}";
                    sql = string.Format(sql, iTableID);
                    DataTable dtxx = tempdb.CreateDataTable(sql);
                    if (dtxx.Rows.Count > 0)
                    {
                        sTitle = dtxx.Rows[0]["MainTitle"].ToString().Trim();
                    }
                    else
                    {
                        throw new Exception(string.Format("表JDTEST中没有JDTestid={0}的数据，请检查！", iTableID));
                    }
                    break;
                case "TKTEST":
                    iCount1 = 1;
                    sql = "SELECT MainTitle FROM TKTEST WHERE TKTestid={0}";
                    sql = string.Format(sql, iTableID);
                    DataTable dttk = tempdb.CreateDataTable(sql);
                    if (dttk.Rows.Count > 0)
                    {
                        sTitle = dttk.Rows[0]["MainTitle"].ToString().Trim();
                    }
                    else
                    {
                        throw new Exception(string.Format("表TKTEST中没有TKATestid={0}的数据，请检查！", iTableID));
                    }
                    break;
                case "PDTEST":
                    iCount1 = 1;
                    sql = "SELECT MainTitle FROM PDTEST WHERE PDTestid={0}";
                    sql = string.Format(sql, iTableID);
                    DataTable dtpd = tempdb.CreateDataTable(sql);
                    if (dtpd.Rows.Count > 0)
                    {
                        sTitle = dtpd.Rows[0]["MainTitle"].ToString().Trim();
                    }
                    else
                    {
                        throw new Exception(string.Format("表PDTEST中没有PDTestid={0}的数据，请检查！", iTableID));
                    }

                    break;
                default:
                    // An unrecognised type shows a message and ends the request, leaving the table
                    // unfinished.
                    EvviTro.prg.WriteMSG(this.Page, string.Format("题型[{0}]暂无处理方式，请与作者联系！", strStyleType));
                    Response.End();
                    break;
            }

            //小题数
            td4.InnerText = iCount1.ToString().Trim();
            td4.Align = "center";
            tr.Cells.Add(td4);

            td5.InnerText = iScore.ToString().Trim();
            td5.Align = "center";
            tr.Cells.Add(td5);

            td6.InnerText = sTitle;
            tr.Cells.Add(td6);

            //删除
            string strTemp1 = "<a href='Admin_ExamLog_Test.aspx?Action=del&AllTestid={0}&page={1}&ExamLogID={2}&TKID={3}' onClick=\"return confirm('确定要删除此试题吗？');\">删除</a>";
            // The delete link carries the current page, so after Page_Load deletes the question
            // the same page is rebuilt. The onClick confirm dialog must return true for the link
            // to be followed.
            strTemp1 = string.Format(strTemp1, iAllTestID, iPageIndex, ExamLogID, iTKID);

            string strTempDB = "ExamMaindb\\ExamLogTest_{0}.db";
            strTempDB = string.Format(strTempDB, ExamLogID);
            // The per-exam database file is named ExamLogTest_{ExamLogID}.db. Its mapped server
            // path is passed to the display page as dbName.
            strTempDB = HttpContext.Current.Server.MapPath(strTempDB);

            strTemp1 += string.Format("&nbsp;&nbsp;<a href='Admin_ShowOneTest.aspx?AllTestid={0}&StyleType={1}&TKID={2}&dbName={3}' target='_blank'>显示</a>",
                iAllTestID, strStyleType, iTKID, strTempDB);

            // The replace link passes the row's OldStyleID as StyleID, together with the paper,
            // bank and question IDs.
            strTemp1 += string.Format("&nbsp;&nbsp;<a href='Admin_ExamLog_TestAdd.aspx?ExamLogID={0}&TKID={1}&StyleID={2}&AllTestid={3}'>替换</a>",
                ExamLogID, iTKID, dr["OldStyleID"].ToString(), iAllTestID);


            td7.InnerHtml = strTemp1;
            td7.Align = "center";
            tr.Cells.Add(td7);

            tblTest.Rows.Add(tr);
        }//#foreach

        // The shared connection is closed and disposed only after all rows are built.
        tempdb.CloseConnection();
        tempdb.Dispose();


    }

    /// <summary>
    /// 删除全部试题
    /// </summary>
    private void DelAllTest()
    {
        string strExamLogID = ViewState["ExamLogID"].ToString();

        // The paper's TestNum and Score are reset to 0 in ExamLog before the per-exam store is
        // emptied.
        string strSql = "UPDATE ExamLog SET TestNum=0,Score=0 WHERE ExamLogID={0}";
        strSql = string.Format(strSql, strExamLogID);
        EvviTro.Userdb.ExecuteSQL(strSql);

        int ExamLogID = int.Parse(ViewState["ExamLogID"].ToString());
        ExamLogTestdb temp = new ExamLogTestdb(-1, ExamLogID);
        temp.DeleteAllTest();
        temp.CloseConnection();
        temp.Dispose();

        EvviTro.prg.AddOperateLog(this.Page, "清空试卷，试卷ID" + ExamLogID.ToString(), "");
    }

    /// <summary>
    /// 删除一个试题
    /// </summary>
    private void DelOneTest(int ExamLogID, int AlltestID)
    {
        // A single deletion goes through the list path, with one ID as the whole comma list.
        DelSeletTest(ExamLogID, AlltestID.ToString().Trim());
    }

    /// <summary>
    /// 删除选定的试题
    /// </summary>
    /// <param name="ExamLogID">试卷编号</param>
    /// <param name="SelectAllTestIDs">要删除的试题编号字符串</param>
    private void DelSeletTest(int ExamLogID, string SelectAllTestIDs)
    {
        // An empty ID list shows a message and changes nothing.
        if (SelectAllTestIDs != "")
        {
            int iTestNum = 0;
            double iScore = 0;
            // GetDelTestNumAndScore fills iTestNum and iScore through ref, and both are then
            // written as the paper's TestNum and Score.
            EvviTro.prg.GetDelTestNumAndScore(SelectAllTestIDs, ExamLogID, -1, ref iTestNum, ref iScore);

            string strSql = "UPDATE ExamLog SET TestNum={0},Score={1} WHERE ExamLogID={2}";
            strSql = string.Format(strSql, iTestNum, iScore, ExamLogID);
            EvviTro.Userdb.ExecuteSQL(strSql);

            ExamLogTestdb temp = new ExamLogTestdb(-1, ExamLogID);
            // The rows are removed from the per-exam store only after ExamLog has been updated.
            temp.DeleteTest(SelectAllTestIDs);
            temp.CloseConnection();
            temp.Dispose();


            // Two log entries are written, one with the paper and question IDs and one generic
            // entry.
            EvviTro.prg.AddOperateLog(this.Page, "删除试题，试卷ID：" + ExamLogID.ToString(), "删除试题ID：" + SelectAllTestIDs);
            EvviTro.prg.AddOperateLog(this.Page, "删除试题", "");
        }
        else
        {
            EvviTro.prg.ShowMSG(this.Page, "请选择要删除的试题后再进行删除操作");
        }
    }

    /// <summary>
    /// 获取数据库中保存的全部试题编号
    /// </summary>
    /// <param name="ExamLogID">试卷编号</param>
    private string GetAllTestIDsFromDB(int ExamLogID)
    {
        string strSql = "SELECT AllTestIDs FROM ExamLog WHERE ExamLogID={0}";
        strSql = string.Format(strSql, ExamLogID);
        DataTable dt = EvviTro.Userdb.CreateDataTable(strSql);
        if (dt.Rows.Count > 0)
        {
            return dt.Rows[0][0].ToString().Trim();
        }
        else
        {
            throw new Exception(string.Format("表ExamLog不存在ExamLogID={0}的数据，可能已被其它管理员删除！", ExamLogID));
        }
    }

    /// <summary>
    /// 获取选定的试题的编号字符串
    /// </summary>
    /// <returns>以逗号','分隔的字符串</returns>
    private string GetSelectAllTestIDs()
    {
        // Every posted form key is scanned, and any key containing "AllTestid" contributes its
        // value. Browsers post only checked checkboxes, so unchecked rows add nothing.
        int iTotalCount = Request.Form.Keys.Count;
        string strTemps = "";

        for (int i = 0; i < iTotalCount; i++)
        {
            string sTemp = Request.Form.Keys[i].ToString().Trim();
            if (sTemp.IndexOf("AllTestid") != -1)
            {
                string sValue = Request.Form[i].ToString().Trim();
                strTemps += sValue + ",";
            }
        }

        // The trailing comma is removed, so "3,7," becomes "3,7". When nothing is checked, the
        // empty string is returned and the caller shows an alert.
        if (strTemps != "")
        {
            if (strTemps[strTemps.Length - 1] == ',')
            {
                strTemps = strTemps.Substring(0, strTemps.Length - 1);
            }
        }

        return strTemps;
    }

    protected void btnAdd_Click(object sender, EventArgs e)
    {
        Response.Redirect (string.Format("Admin_ExamLog_TestAdd.aspx?ExamLogID={0}", 
            ViewState["ExamLogID"].ToString()));
    }
    protected void btnDelTest_Click(object sender, EventArgs e)
    {
        int iExamLogID = int.Parse(ViewState["ExamLogID"].ToString());

        string strIDs = GetSelectAllTestIDs();
        if (strIDs != "")
        {
            DelSeletTest(iExamLogID, strIDs);
            // Page_Load has already built the table before this handler runs, so it is rebuilt
            // here to show the state after the deletion.
            CreatePage(iExamLogID);
        }
        else
        {
            Response.Write("<script language=\"JavaScript\">alert('当前未选定要删除的试题');</script>");
        }
    }
    //删除全部试题
    protected void btnDelAllTest_Click(object sender, EventArgs e)
    {
        // The table is rebuilt after clearing, for the same reason, so that only the header rows
        // remain.
        DelAllTest();
        int iExamLogID = int.Parse(ViewState["ExamLogID"].ToString());
        CreatePage(iExamLogID);
    }
    
    //查看试卷属性按钮
    protected void btnTestInfo_Click(object sender, EventArgs e)
    {
        // The ID is parsed as an int before redirecting, so a non-numeric stored value throws
        // instead of being passed on.
        Response.Redirect(string.Format("Admin_ExamLog_TestInfo.aspx?ExamLogID={0}",
            int.Parse(ViewState["ExamLogID"].ToString())));
    }
}
