/*
 * Builds a per-department pass/fail report for one exam. Page_Load requires an ExamLogID query
 * value and keeps it in ViewState. On Analyse or Export, FillArrTJData groups ExamReplyLog rows by
 * the taker's OfficeID through TestUser and counts scores against the line in txbJGX. It then
 * appends a total row, and CreatePage turns the list into rows of tblTest. The arrTJData field is
 * rebuilt on each request, so Export repeats the whole sequence before handing the table to
 * Export2Word.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data;
using EvviTro;

public partial class Admin_ExamLog_Analyse : System.Web.UI.Page
{
    /// <summary>
    /// Holds one report row. TestNum is the number of submissions, JGNum counts scores at or above
    /// the line, and BJGNum counts scores below it.
    /// </summary>
    struct TTJData
    {
        public string Office;
        public int TestNum;
        public int BJGNum;
        public int JGNum;
        public double MaxScore;
        public double MinScore;
        public double AvgScore;
    }

    /// <summary>
    /// Filled by FillArrTJData and read by CreatePage within the same request; it holds boxed
    /// TTJData values.
    /// </summary>
    ArrayList arrTJData;
    /// <summary>
    /// An Office lookup loaded on the first GetOfficeName call and reused for the rest of the
    /// request.
    /// </summary>
    DataTable FdtOffice;
    protected void Page_Load(object sender, EventArgs e)
    {
        Admin_CheckLogin.CheckLogin(this);
        // Re-read from the query string on every request, postbacks included; without it the
        // response ends.
        if (Request.QueryString["ExamLogID"] != null)
            ViewState["ExamLogID"] = Request.QueryString["ExamLogID"].ToString();
        else
        {
            prg.WriteMSG(Page, "必须要有ExamLogID参数！");
            Response.End();
        }
        if (!IsPostBack)
        {
            SetFocus(txbJGX);
            SetCaption();
        }
    }

    void SetCaption()
    {
        // A missing ExamLog row throws here instead of showing a message.
        int ExamLogID = int.Parse(ViewState["ExamLogID"].ToString());
        string sql = "SELECT ExamName,Score FROM ExamLog WHERE ExamLogID={0}";
        sql = string.Format(sql, ExamLogID);
        DataTable dt = Userdb.CreateDataTable(sql);
        if (dt.Rows.Count == 0)
            throw new Exception(string.Format("错误：表ExamLog不存在ExamLogID={0}的记录，请检查。", ExamLogID));
        string examName = dt.Rows[0][0].ToString();
        double TotalScore = double.Parse(dt.Rows[0][1].ToString());
        lblCption.Text = string.Format("{0}　(总分：{1}分)", examName, TotalScore);
    }

    private string GetOfficeName(int OfficeID)
    {
        string sql;
        if (FdtOffice == null)
        {
            sql = "SELECT OfficeID,Office FROM Office";
            sql = string.Format(sql, OfficeID);
            FdtOffice = Userdb.CreateDataTable(sql);
            DataColumn[] PKs = new DataColumn[1];
            PKs[0] = FdtOffice.Columns["OfficeID"];
            // Setting the primary key lets Rows.Find search by OfficeID; an ID with no Office row
            // falls back to the fixed name below.
            FdtOffice.PrimaryKey = PKs;
        }
        DataRow dr = FdtOffice.Rows.Find(OfficeID);
        if (dr == null)
            return "无科室";
        return dr[1].ToString();
    }


    void ClearTable()
    {
        // Rows at index 0 and 1 are kept. Deleting from the last index downward means removals
        // never shift rows still to visit; with 5 rows it removes 4, 3 and then 2.
        if (tblTest.Rows.Count > 3)
        {
            int iCnt = tblTest.Rows.Count - 1;
            for (int i = iCnt; i > 1; i--)
	        {
		        HtmlTableRow tr = tblTest.Rows[i];
                tblTest.Rows.Remove(tr);
	        }
        }
    }


    void CreatePage()
    {
        ClearTable();
        TTJData td = new TTJData();
        int iCnt = arrTJData.Count;
        for (int i = 0; i < iCnt; i++)
        {
	        td = (TTJData)arrTJData[i];
            HtmlTableRow tr = new HtmlTableRow();
            HtmlTableCell td1 = new HtmlTableCell();
	        HtmlTableCell td2 = new HtmlTableCell();
            HtmlTableCell td3 = new HtmlTableCell();
            HtmlTableCell td4 = new HtmlTableCell();
            HtmlTableCell td5 = new HtmlTableCell();
            HtmlTableCell td6 = new HtmlTableCell();
            HtmlTableCell td7 = new HtmlTableCell();
            HtmlTableCell td8 = new HtmlTableCell();
            HtmlTableCell td9 = new HtmlTableCell();
            //为表格的单元格添加属性
            td1.Attributes.Add("class", "forumrow");
            td2.Attributes.Add("class", "forumrow");
            td3.Attributes.Add("class", "forumrow");
            td4.Attributes.Add("class", "forumrow");
            td5.Attributes.Add("class", "forumrow");
            td6.Attributes.Add("class", "forumrow");
            td7.Attributes.Add("class", "forumrow");
            td8.Attributes.Add("class", "forumrow");
            td9.Attributes.Add("class", "forumrow");
            td1.Align = "center";
            td2.Align = "center";
            td3.Align = "center";
            td4.Align = "center";
            td5.Align = "center";
            td6.Align = "center";
            td7.Align = "center";
            td8.Align = "center";
            td9.Align = "center";
            td1.InnerText = td.Office;
	        td2.InnerText = td.TestNum.ToString();
            td3.InnerText = td.BJGNum.ToString();
            // The divisor is cast to double so the rate keeps its fraction; for example, 3 below
            // the line out of 8 gives 300/8.0 = 37.50%.
            double Rate = td.BJGNum * 100 / (double)td.TestNum;
            td4.InnerText = string.Format("{0:N2}%", Rate);
            td5.InnerText = td.JGNum.ToString();
            Rate = td.JGNum * 100 / (double)td.TestNum;
            td6.InnerText = string.Format("{0:N2}%", Rate);
            td7.InnerText = td.MaxScore.ToString();
            td8.InnerText = td.MinScore.ToString();
            td9.InnerText = string.Format("{0:N2}", td.AvgScore);
            tr.Cells.Add(td1);
            tr.Cells.Add(td2);
            tr.Cells.Add(td3);
            tr.Cells.Add(td4);
            tr.Cells.Add(td5);
            tr.Cells.Add(td6);
            tr.Cells.Add(td7);
            tr.Cells.Add(td8);
            tr.Cells.Add(td9);
            tblTest.Rows.Add(tr);
        }
    }

    /// <summary>
    /// Passing counts use &gt;= and failing counts use &lt;, so a score exactly on the line counts
    /// only as passing.
    /// </summary>
    int GetAllJGNum(int ExamLogID, double JGX)
    {
        string sql = "SELECT COUNT(*) AS TestNum FROM ExamReplyLog  WHERE ExamLogID={0} AND UserScore>={1}";
        sql = string.Format(sql, ExamLogID, JGX);
        DataTable dt = Userdb.CreateDataTable(sql);
        if (dt.Rows.Count == 0)
            return 0;
        return int.Parse(dt.Rows[0][0].ToString());
    }

    int GetAllBJGNum(int ExamLogID, double JGX)
    {
        string sql = "SELECT COUNT(*) AS TestNum FROM ExamReplyLog  WHERE ExamLogID={0} AND UserScore<{1}";
        sql = string.Format(sql, ExamLogID, JGX);
        DataTable dt = Userdb.CreateDataTable(sql);
        if (dt.Rows.Count == 0)
            return 0;
        return int.Parse(dt.Rows[0][0].ToString());
    }

    /// <summary>
    /// The department counts join TestUser on UserID, the same join the grouping query in
    /// FillArrTJData uses, so they agree with each department's TestNum.
    /// </summary>
    int GetJGNum(int ExamLogID, int OfficeID, double JGX)
    {
        string sql = "SELECT COUNT(*) AS TestNum FROM ExamReplyLog A INNER JOIN TestUser B ON A.UserID=B.UserID WHERE A.ExamLogID={0} AND B.OfficeID={1} AND A.UserScore>={2}";
        sql = string.Format(sql, ExamLogID, OfficeID, JGX);
        DataTable dt = Userdb.CreateDataTable(sql);
        if (dt.Rows.Count==0)
            return 0;
        return int.Parse(dt.Rows[0][0].ToString());
    }

    int GetBJGNum(int ExamLogID, int OfficeID, double JGX)
    {
        string sql = "SELECT COUNT(*) AS TestNum FROM ExamReplyLog A INNER JOIN TestUser B ON A.UserID=B.UserID WHERE A.ExamLogID={0} AND B.OfficeID={1} AND A.UserScore<{2}";
        sql = string.Format(sql, ExamLogID, OfficeID, JGX);
        DataTable dt = Userdb.CreateDataTable(sql);
        if (dt.Rows.Count == 0)
            return 0;
        return int.Parse(dt.Rows[0][0].ToString());
    }

    void FillArrTJData(int ExamLogID,double JGX)
    {
        arrTJData = new ArrayList();
        // Grouping yields one row per OfficeID that has at least one submission; departments with
        // none get no report row.
        string sql = "SELECT B.OfficeID,MAX(A.UserScore) AS MaxScore,MIN(A.UserScore) AS MinScore,AVG(A.UserScore) AS AvgScore,COUNT(*) AS TestNum FROM ExamReplyLog A INNER JOIN TestUser B ON A.UserID=B.UserID WHERE A.ExamLogID={0} GROUP BY B.OfficeID";
        sql=string.Format(sql, ExamLogID);
        DataTable dt = Userdb.CreateDataTable(sql);
        foreach (DataRow dr in dt.Rows)
        {
            TTJData td = new TTJData();
            int OfficeID=int.Parse(dr["OfficeID"].ToString());
            td.Office = GetOfficeName(OfficeID);
            // Each department costs two further queries for its pass and fail counts.
            td.JGNum = GetJGNum(ExamLogID, OfficeID, JGX);
            td.BJGNum = GetBJGNum(ExamLogID, OfficeID, JGX);
            td.TestNum = int.Parse(dr["TestNum"].ToString());
            td.MaxScore = double.Parse(dr["MaxScore"].ToString());
            td.MinScore = double.Parse(dr["MinScore"].ToString());
            td.AvgScore = double.Parse(dr["AvgScore"].ToString());
            arrTJData.Add(td);
        }

        // The total is taken over all of the exam's submissions without the TestUser join, so it
        // can exceed the sum of the department rows when a submission's user has no TestUser row.
        sql = "SELECT MAX(UserScore) AS MaxScore,MIN(UserScore) AS MinScore,AVG(UserScore) AS AvgScore,COUNT(*) AS TestNum FROM ExamReplyLog WHERE ExamLogID={0}";
        sql = string.Format(sql, ExamLogID);
        dt = Userdb.CreateDataTable(sql);
        if (dt.Rows.Count > 0)
        {
            DataRow dr = dt.Rows[0];
            TTJData td = new TTJData();
            td.Office = "合计";
            td.JGNum = GetAllJGNum(ExamLogID, JGX);
            td.BJGNum = GetAllBJGNum(ExamLogID, JGX);
            td.TestNum = int.Parse(dr["TestNum"].ToString());
            // MAX, MIN and AVG over no rows return NULL, which double.Parse could not read, so the
            // total row is left out and the report ends up empty.
            if (td.TestNum == 0)
                return;
            td.MaxScore = double.Parse(dr["MaxScore"].ToString());
            td.MinScore = double.Parse(dr["MinScore"].ToString());
            td.AvgScore = double.Parse(dr["AvgScore"].ToString());
            arrTJData.Add(td);
        }
    }

    protected void btnAnalyse_Click(object sender, EventArgs e)
    {
        int ExamLogID = int.Parse(ViewState["ExamLogID"].ToString());
        double JGX = double.Parse(txbJGX.Text);
        FillArrTJData(ExamLogID,JGX);
        CreatePage();
        // Export becomes clickable here, once the table has been filled.
        btnExportToWord.Enabled = true;
    }
    protected void btnExportToWord_Click(object sender, EventArgs e)
    {
        int ExamLogID = int.Parse(ViewState["ExamLogID"].ToString());
        double JGX = double.Parse(txbJGX.Text);
        // The pass line is read again, so a value changed since Analyse changes the exported
        // figures.
        FillArrTJData(ExamLogID,JGX);
        CreatePage();

        // The caption, holding the exam name and total score, becomes the .doc file name.
        prg.Export2Word(tblTest,lblCption.Text+".doc");
    }
}
