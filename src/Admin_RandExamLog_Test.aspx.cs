/*
 * Administers the question-range rows (RandExamRange) of one random exam paper, shown twenty per
 * page in the dynamically built table tblTest. Page_Load checks RandExamLogID, shows the exam
 * name, carries out a single delete requested with Action=del, and then calls CreatePage on every
 * request, postbacks included, because the rows it builds are not restored between requests.
 * CreatePage clears those rows, counts the records, renders the pager through prg.MultiPage,
 * fetches one page with LIMIT and OFFSET, and adds one table row per record with its bank,
 * subject, chapter and type names looked up. The delete buttons call CreatePage a second time
 * after deleting, and ClearTable at its start discards the rows built during Page_Load.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using EvviTro;

public partial class Admin_RandExamLog_Test : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        Admin_CheckLogin.CheckLogin(this.Page);
        if (!IsPostBack)
        {
            if (Request.QueryString["RandExamLogID"] != null)
            {
                ViewState["RandExamLogID"] = Request.QueryString["RandExamLogID"].ToString().Trim();
            }
            else
            {
                prg.WriteMSG(this.Page, "必须要有RandExamLogID参数！");
                Response.End();
            }

            // Parsing the stored id as int ensures only a number is formatted into this query.
            string strsql = string.Format("SELECT ExamName FROM RandExamLog WHERE RandExamLogID={0}", int.Parse(ViewState["RandExamLogID"].ToString()));
            DataTable dt = Userdb.CreateDataTable(strsql);
            if (dt.Rows.Count > 0)
            {
                // The name is shown with a fixed "question list" suffix.
                lblExamName.Text = dt.Rows[0]["ExamName"].ToString() + "　　试题列表";
            }
            else
            {
                prg.WriteMSG(this.Page, string.Format("没有找到试题编号为{0}的试卷，可能已经被删除，请检查！", ViewState["RandExamLogID"].ToString()));
                Response.End();
            }
            int.Parse(ViewState["RandExamLogID"].ToString());
            if (Request.QueryString["Action"] != null)
            {
                // The action is lower-cased and trimmed, so Del and DEL both match the del case.
                string Action = Request.QueryString["Action"].ToLower().Trim();
                int RandExamRangeID=-1;
                if (Request.QueryString["RandExamRangeID"] != null)
                {
                    // The id must parse as int, otherwise a FormatException is thrown before any
                    // delete runs.
                    RandExamRangeID = int.Parse(Request.QueryString["RandExamRangeID"].ToString());
                }
                else
                {
                    prg.WriteMSG(this.Page, "进行删除操作必须要有RandExamRangeID参数！");
                    Response.End();
                }
                // del is the only supported action. Any other value throws.
                switch (Action)
                {
                    case "del"://删除单条记录
                        // The delete runs before CreatePage below, so the rebuilt list no longer
                        // shows the row.
                        DelOneTest(RandExamRangeID);
                        break;
                    default:
                        throw new Exception(string.Format("没有对{0}参数的操作方法", Action));
                }
            }           
        }
        // TKID -1 is only used in the pager link. Each row's own TKID replaces it inside
        // CreatePage's loop.
        CreatePage(int.Parse(ViewState["RandExamLogID"].ToString()), -1);

    }
    /// <summary>
    /// 删除此考卷中的所有试题
    /// </summary>
    private void DelAllTest(int RandExamLogID)
    {
        // Removes every range row of the paper and records the statement through
        // prg.AddOperateLog.
        string strsql = "DELETE FROM RandExamRange WHERE RandExamLogID={0}";
        strsql = string.Format(strsql, RandExamLogID);
        Userdb.ExecuteSQL(strsql);
        prg.AddOperateLog(this.Page,"随机试卷，删除所有试题", strsql);
    }
    /// <summary>
    /// 删除一个试题
    /// </summary>
    /// <param name="RandExamRangeID">RandExamRangeID</param>
    private void DelOneTest(int RandExamRangeID)
    {
        // Unlike the other two deletes, this one writes no operation log.
        string strsql = "DELETE FROM RandExamRange WHERE RandExamRangeID={0}";
        strsql = string.Format(strsql, RandExamRangeID);
        Userdb.ExecuteSQL(strsql);
    }
    /// <summary>
    /// 删除选定的多条记录
    /// </summary>
    /// <param name="SelectRandExamLogIDs">要删除的试卷记录编号列表</param>
    private void DelSeletTest(string SelectRandExamLogIDs)
    {
        // The list comes from GetSelectRandExamLogIDs and holds only comma-separated integers, for
        // example 5,9,12.
        string strsql = "DELETE FROM RandExamRange WHERE RandExamRangeID IN ({0})";
        strsql = string.Format(strsql, SelectRandExamLogIDs);
        Userdb.ExecuteSQL(strsql);
        prg.AddOperateLog(this.Page,"随机试卷，删除试题", strsql);
    }
    /// <summary>
    /// 获取选定的行的ExamLogID列表
    /// </summary>
    /// <returns>选定的行的ExamLogID列表，逗号分开</returns>
    private string GetSelectRandExamLogIDs()
    {
        // Scans every posted form field. The checkboxes built in CreatePage have IDs containing
        // RandExamRangeID, and only checked boxes are posted by browsers, so the values found are
        // the ids of the selected rows.
        int cnt = Request.Form.Keys.Count;
        string strCheckBoxName="";
        string SelectRandExamLogIDs = "";
        for (int i = 0; i < cnt; i++)
        {
            strCheckBoxName=Request.Form.Keys[i].ToString().Trim();           
            // IndexOf instead of an exact match still finds the key when the posted name carries a
            // naming-container prefix.
            if (strCheckBoxName.IndexOf("RandExamRangeID") != -1)
            {
                string id = Request.Form[i].ToString().Trim();
                int parsedId;
                // Values that are not integers are skipped, so only digits reach the IN list.
                if (int.TryParse(id, out parsedId))
                {
                    SelectRandExamLogIDs = SelectRandExamLogIDs + parsedId + ",";
                }
            }
        }
        // Strips the trailing comma, so 5,9, becomes 5,9. An empty result stays empty, and the
        // caller checks for it.
        if (SelectRandExamLogIDs != "" && SelectRandExamLogIDs[SelectRandExamLogIDs.Length - 1] == ',')
        {
            SelectRandExamLogIDs = SelectRandExamLogIDs.Substring(0, SelectRandExamLogIDs.Length - 1);
        }
        return SelectRandExamLogIDs;
    }
    /// <summary>
    /// 清除表格数据
    /// </summary>
    private void ClearTable()
    {
        // Rows at index 0 to 3 are kept. Removing from the end backward keeps the indices valid;
        // for example, with 7 rows, rows 6, 5 and 4 are removed.
        if (tblTest.Rows.Count > 4)
        {
            int cnt = tblTest.Rows.Count - 1;
            for (int i = cnt; i > 3; i--)
            {
                HtmlTableRow row = tblTest.Rows[i];
                tblTest.Rows.Remove(row);
            }
        }
    }
    /// <summary>
    /// 创建界面及数据
    /// </summary>
    /// <param name="RandExamLogID">考试主记录编号</param>
    /// <param name="TKID">题库编号</param>
    private void CreatePage(int RandExamLogID, int TKID)
    {
        ClearTable();
        //获取数据的条数
        string strsql = "SELECT COUNT(*) FROM RandExamRange WHERE RandExamLogID={0}";
        strsql = string.Format(strsql, RandExamLogID);
        DataTable dt = Userdb.CreateDataTable(strsql);
        DataRow dr = dt.Rows[0];
        int cnt = int.Parse(dr[0].ToString());
        #region 建立分页界面
        // Convert.ToInt32 throws on a non-numeric page value.
        int page = 1;
        if (Request.QueryString["page"] != null)
        {
            page = Convert.ToInt32(Request.QueryString["page"].ToString());
        }
        int multi = 20;//每页网页显示数据数目
        // The link ends with & so that another query parameter can follow it.
        string url = "Admin_RandExamLog_Test.aspx?RandExamLogID={0}&TKID={1}&";//目标链接
        url = string.Format(url, RandExamLogID,TKID);
        //执行分页
        int totalnum = cnt;//总共信息的数目 
        string s1 = "";//分页前的字符
        string s2 = "";//当前页的字符 
        string s3 = "";//省略号 
        int totalpage = 0;//总共的页数
        // The pager HTML goes into lt_MultiPage and is built from the record count, the page size
        // of 20 and the current page.
        lt_MultiPage.Text = prg.MultiPage(totalnum, multi, page, url, s1, s2, s3, out totalpage);
        //获取要显示的数据
        if (page == 1)
        {
            // Page 1 needs no offset. The ordering by Sbjid, Cptid and Styleid keeps the pages
            // stable between requests.
            strsql = "SELECT RandExamRangeID,Sbjid,Styleid,TestNum,Cptid,TKID,Score,Style FROM RandExamRange WHERE RandExamLogID={0} ORDER BY Sbjid,Cptid,Styleid LIMIT {1}";
            strsql = string.Format(strsql, RandExamLogID, multi);
        }
        else
        {
            strsql = "SELECT RandExamRangeID,Sbjid,Styleid,TestNum,Cptid,TKID,Score,Style FROM RandExamRange WHERE RandExamLogID={0} ORDER BY Sbjid,Cptid,Styleid LIMIT {1} OFFSET {2}";
            // The offset skips earlier pages. For example, page 3 gives OFFSET 40 and shows
            // records 41 to 60.
            strsql = string.Format(strsql, RandExamLogID, multi, multi * (page - 1));
        }
        DataTable dt1 = Userdb.CreateDataTable(strsql);
        #endregion
        //按条件进行分页
        foreach (DataRow dr1 in dt1.Rows)
        {
            HtmlTableRow tr = new HtmlTableRow();
            HtmlTableCell td = new HtmlTableCell();
            HtmlTableCell td1 = new HtmlTableCell();
            HtmlTableCell td2 = new HtmlTableCell();
            HtmlTableCell td3 = new HtmlTableCell();
            HtmlTableCell td4 = new HtmlTableCell();
            HtmlTableCell td5 = new HtmlTableCell();
            HtmlTableCell td6 = new HtmlTableCell();
            HtmlTableCell td7 = new HtmlTableCell();
            td.Attributes.Add("class", "forumrow");
            td1.Attributes.Add("class", "forumrow");
            td2.Attributes.Add("class", "forumrow");
            td3.Attributes.Add("class", "forumrow");
            td4.Attributes.Add("class", "forumrow");
            td5.Attributes.Add("class", "forumrow");
            td6.Attributes.Add("class", "forumrow");
            td7.Attributes.Add("class", "forumrow");
            // TKID is overwritten with the row's own bank id, so the name lookups and the delete
            // and modify links below use that bank, not the parameter.
            TKID = int.Parse(dr1["TKID"].ToString());
            int RandExamRangeID = int.Parse(dr1["RandExamRangeID"].ToString());
            //增加checkbox列
            HtmlInputCheckBox cbb = new HtmlInputCheckBox();
            cbb.Value = RandExamRangeID.ToString().Trim();
            // The id in the checkbox ID keeps each checkbox unique and contains the text that
            // GetSelectRandExamLogIDs searches for.
            cbb.ID = "cbbRandExamRangeID_" + RandExamRangeID.ToString().Trim();
            cbb.EnableViewState = true;
            td.Controls.Add(cbb);
            tr.Cells.Add(td);
            //增加编号列
            td1.InnerText = RandExamRangeID.ToString().Trim();
            td1.Align = "center";
            tr.Cells.Add(td1);
            //增加库/科目/章节
            int Sbjid = int.Parse(dr1["Sbjid"].ToString());
            int Cptid = int.Parse(dr1["Cptid"].ToString());
            td2.InnerText = GetTKName(TKID) + "_" + GetSubject(Sbjid, TKID);
            // A Cptid of -1 means no chapter, so only the bank and subject names are shown.
            if (Cptid != -1)
            {
                td2.InnerText += "_" + GetChapter(Cptid, TKID);
            }
            tr.Cells.Add(td2);

            //增加题型列
            int Styleid = int.Parse(dr1["Styleid"].ToString());
            string TestStyle;
            double StyleScore;
            GetStyleInfo(Styleid, TKID, out TestStyle, out StyleScore);
            td3.InnerText = TestStyle;
            tr.Cells.Add(td3);
            
            //增加数目列
            td6.InnerText = dr1["Style"].ToString();
            tr.Cells.Add(td6);

            td4.InnerText = dr1["TestNum"].ToString().Trim();
            td4.Align = "center";
            tr.Cells.Add(td4);
            //增加分数列
            double TestScore=Convert.ToDouble(dr1["Score"].ToString())*Convert.ToInt32(dr1["TestNum"].ToString());           
            td5.InnerText = TestScore.ToString();
            td5.Align = "center";
            tr.Cells.Add(td5);
            //增加“编辑”列
            string strHTML = "<a href='Admin_RandExamLog_Test.aspx?Action=del&RandExamLogID={0}&page={1}&TKID={2}&RandExamRangeID={3}' onClick=\"return confirm('确定要删除此试题吗？');\">删除</a>";
            strHTML = string.Format(strHTML,RandExamLogID, page,TKID, RandExamRangeID);
            // The modify link opens the add page with Action=modi and passes the paper id under
            // the name ExamLogID.
            strHTML += string.Format("&nbsp;&nbsp;<a href='Admin_RandExamLog_TestAdd.aspx?Action=modi&RandExamRangeID={0}&TKID={1}&ExamLogID={2}'>修改</a>", 
                RandExamRangeID,TKID,RandExamLogID);

            td7.InnerHtml = strHTML;
            td7.Align = "center";
            tr.Cells.Add(td7);
            tblTest.Rows.Add(tr);
        }
    }
    /// <summary>
    /// 获取题库名称
    /// </summary>
    private string GetTKName(int TKID)
    {
        // Rows[0] throws IndexOutOfRangeException when TK has no row for the bank.
        string strsql = "SELECT TKName FROM TK WHERE TKID = " + TKID + "";
        DataTable dt = Userdb.CreateDataTable(strsql);
        return dt.Rows[0]["TKName"].ToString();        
    }
    /// <summary>
    /// 获取科目
    /// </summary>
    private string GetSubject(int Sbjid, int TKID)
    {
        string strsql = "SELECT Subject FROM Subject WHERE Sbjid={0}";
        strsql = string.Format(strsql, Sbjid);
        // The subject is looked up by passing the row's TKID to db.CreateDataTable.
        DataTable dt = db.CreateDataTable(strsql, TKID);
        if (dt.Rows.Count > 0)
        {
            return dt.Rows[0][0].ToString();
        }
        else
        {
            // A missing subject falls back to the "all subjects" label instead of throwing, unlike
            // a missing chapter.
            return "全部科目";
        }
    }
    /// <summary>
    /// 获取章节名称
    /// </summary>
    private string  GetChapter(int Cptid, int TKID)
    {
        string strsql = "SELECT Chapter FROM Chapter WHERE Cptid={0}";
        strsql = string.Format(strsql, Cptid);
        DataTable dt = db.CreateDataTable(strsql, TKID);
        if (dt.Rows.Count > 0)
        {
            return dt.Rows[0][0].ToString();
        }
        else
        {
            // A missing chapter throws and aborts building the whole page.
            throw new Exception(string.Format("表Chapter中Cptid={0}的数据不存在", Cptid));
        }
    }
    /// <summary>
    /// 取随机抽题的设置
    /// </summary>
    /// <param name="Styleid">题型编号</param>
    /// <param name="StyleScore">每题分值</param>
    private void GetStyleInfo(int Styleid, int TKID, out string TestStyle, out double StyleScore)
    {
        TestStyle = "";
        StyleScore = 0;
        string strsql = "SELECT Style,Score FROM Style WHERE Styleid={0}";
        strsql = string.Format(strsql, Styleid);
        DataTable dt = db.CreateDataTable(strsql, TKID);
        if (dt.Rows.Count > 0)
        {
            TestStyle = dt.Rows[0]["Style"].ToString();
            StyleScore = Convert.ToDouble(dt.Rows[0]["Score"].ToString());
        }
        else
        {
            throw new Exception(string.Format("表Style中Styleid={0}的数据不存在，可能已被删除", Styleid));
        }

    }

    protected void btnDelAllTest_Click(object sender, EventArgs e)
    {
        // After all rows are deleted, the count is 0, so the rebuilt table has no data rows.
        int TKID = -1;
        int RandExamLogID = int.Parse(ViewState["RandExamLogID"].ToString());
        DelAllTest(RandExamLogID);
        CreatePage(RandExamLogID, TKID);
    }
    protected void btnDelTest_Click(object sender, EventArgs e)
    {
        int.Parse(ViewState["RandExamLogID"].ToString());
        string SelectRandExamLogIDs = GetSelectRandExamLogIDs();
        // An empty list means no checkbox was checked, so nothing is deleted and an alert is shown
        // instead.
        if (SelectRandExamLogIDs != "")
        {
            DelSeletTest(SelectRandExamLogIDs);
            int RandExamLogID1 = int.Parse(ViewState["RandExamLogID"].ToString());
            int TKID1 = -1;
            CreatePage(RandExamLogID1, TKID1);
        }
        else
        {
            // Response.Write places the script ahead of the page's own HTML output.
            Response.Write("<script language=\"JavaScript\">alert('当前未选定要删除的试题');</script>");
        }
    }
    protected void btnAdd_Click(object sender, EventArgs e)
    {
        // The add page receives the paper id under the name ExamLogID.
        Response.Redirect(string.Format("Admin_RandExamLog_TestAdd.aspx?ExamLogID={0}", ViewState["RandExamLogID"].ToString()));
    }
}
