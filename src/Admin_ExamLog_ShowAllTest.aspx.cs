/*
 * Shows every question of one exam record as rows of an HTML table, and can export that table to a
 * Word file. Page_Load checks the admin login, reads ExamLogID from the query string and calls
 * CreatePage. That method reads the exam name and TKID from ExamLog, lists the AllTest questions
 * joined to Style from the per-exam store, and asks GetOneTest for each question's HTML by its
 * Type code. Export2Word builds the same table again and hands it to prg.Export2Word.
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

public partial class Admin_ExamLog_ShowAllTest : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        // Runs before the IsPostBack test, so the login check covers the export postback as well.
        Admin_CheckLogin.CheckLogin(this);//管理员访问检查。
        if (!IsPostBack)
        {
            if (Request.QueryString["ExamLogID"] != null)
            {
                // A non-numeric ExamLogID throws a FormatException here, and nothing in this page
                // catches it.
                int ExamLogID = int.Parse(Request.QueryString["ExamLogID"].ToString());
                CreatePage(ExamLogID);
            }
            else
            {
                prg.WriteMSG(this, "必须要有ExamLogID参数！");
                // Response.End stops the request after the message, so no empty page is rendered.
                Response.End();
            }
        }
    }
    //得到一道完整题目
    private string GetOneTest(int TKID, string StyleType, int AllTestid)
    {
        // A new CreateExamLogTest is built per question on ExamMaindb\ExamLogTest_{ID}.db, where
        // ID comes from the query string, not an argument; ExamLogID 12 opens ExamLogTest_12.db.
        CreateExamLogTest creatTest = new CreateExamLogTest(Server.MapPath(string.Format("ExamMaindb\\ExamLogTest_{0}.db", int.Parse(Request.QueryString["ExamLogID"].ToString()))));
        // Type codes are matched exactly, after the caller trims them; any code other than these
        // four throws and stops the page.
        switch (StyleType)
        {
            //得到一个单选题目
            case "ATEST":
                return creatTest.GetOneATest(AllTestid, TKID);
            //得到一个多选题目
            case "XTEST":
                return creatTest.GetOneXTest(AllTestid, TKID);
            //得到一个判断题目
            case "BTEST":
                return creatTest.GetOneBTest(AllTestid, TKID);
            //得到一个A3题目
            case "A3TEST":
                return creatTest.GetOneA3Test(AllTestid, TKID);
            default:
                throw new Exception(String.Format("题型[{0}]暂无处理方式，请与作者联系！", StyleType));
        }
    }
    //导出到Word
    private void Export2Word(int ExamLogID)
    {
        string strSql = "SELECT TKID,ExamName,AllTestIDs FROM ExamLog WHERE ExamLogID={0}";
        strSql = string.Format(strSql, ExamLogID);
        DataTable rsTestTable = Userdb.CreateDataTable(strSql);
        if (rsTestTable.Rows.Count > 0)
        {
            DataRow row = rsTestTable.Rows[0];
            lblCaption.Text = row["ExamName"].ToString();
            int TKID = int.Parse(row["TKID"].ToString());
            string AllTestIDs = row["AllTestIDs"].ToString();
            strSql = "SELECT A.[AllTestID],A.[TKID],B.[Type] FROM [AllTest] A INNER JOIN [Style] B ON A.[Styleid]=B.[Styleid] ORDER BY B.Sortid,B.StyleID";
            strSql = string.Format(strSql, AllTestIDs);
            DataTable rsTb = new ExamLogTestdb(TKID, ExamLogID).CreateDataTable(strSql);
            // Questions are numbered from 1 in Sortid then StyleID order, so the second row is
            // labelled 2.
            int i = 1;
            foreach (DataRow dr in rsTb.Rows)
            {
                HtmlTableRow TrClient = new HtmlTableRow();
                HtmlTableCell TdClien = new HtmlTableCell();
                TdClien.Attributes.Add("class", "forumRowHighlight");
                string StyleType = dr["Type"].ToString().Trim();
                int AllTestid = int.Parse(dr["AllTestID"].ToString());
                // Each question's own TKID from the AllTest row is passed on, not the exam's TKID
                // read above.
                TdClien.InnerHtml = string.Format("<b>{0}.</b>", i) + GetOneTest(int.Parse(dr["TKID"].ToString()), StyleType, AllTestid);
                TrClient.Cells.Add(TdClien);
                tblTest.Rows.Add(TrClient);
                i++;
            }
            // On the export postback Page_Load skips CreatePage, so the rows built here are the
            // table content that gets exported.
            prg.Export2Word(tblTest, lblCaption.Text + ".doc");
        }
        else
        {
            throw new Exception(string.Format("表ExamLog中ExamLogID={0}的数据不存在", ExamLogID));
        }
    }
    //创建页面
    private void CreatePage(int ExamLogID)
    {
        string strSql = "SELECT TKID,ExamName,AllTestIDs FROM ExamLog WHERE ExamLogID={0}";
        strSql = string.Format(strSql, ExamLogID);
        DataTable rsTestTable = Userdb.CreateDataTable(strSql);
        if (rsTestTable.Rows.Count > 0)
        {
            DataRow row = rsTestTable.Rows[0];
            lblCaption.Text = row["ExamName"].ToString();
            int TKID = int.Parse(row["TKID"].ToString());
            string AllTestIDs = row["AllTestIDs"].ToString();
            strSql = "SELECT A.[AllTestID],A.[TKID],B.[Type] FROM [AllTest] A INNER JOIN [Style] B ON A.[Styleid]=B.[Styleid] ORDER BY B.Sortid,B.StyleID";
            strSql = string.Format(strSql, AllTestIDs);
            DataTable rsTb = new ExamLogTestdb(TKID, ExamLogID).CreateDataTable(strSql);
            int i = 1;
            foreach (DataRow dr in rsTb.Rows)
            {
                HtmlTableRow TrClient = new HtmlTableRow();
                HtmlTableCell TdClien = new HtmlTableCell();
                TdClien.Attributes.Add("class", "forumRowHighlight");
                string StyleType = dr["Type"].ToString().Trim();
                int AllTestid = int.Parse(dr["AllTestID"].ToString());
                TdClien.InnerHtml = string.Format("<b>{0}.</b>", i) + GetOneTest(int.Parse(dr["TKID"].ToString()), StyleType, AllTestid);
                TrClient.Cells.Add(TdClien);
                tblTest.Rows.Add(TrClient);
                i++;
            }
        }
        else
        {
            throw new Exception(string.Format("表ExamLog中ExamLogID={0}的数据不存在", ExamLogID));
        }
    }
    protected void btnExport2Word_Click(object sender, EventArgs e)
    {
        // The ID is read from the query string again, since the form posts back to the same URL.
        int ExamLogID = int.Parse(Request.QueryString["ExamLogID"].ToString());
        Export2Word(ExamLogID);
    }
}
