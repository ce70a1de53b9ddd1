/*
 * Lists the exams the logged-in user still has to take and links to each one. Without a UserID in
 * session, the page sends the browser to Login.aspx by script. Otherwise it runs two similar
 * queries, one for fixed-paper exams and one for randomized exams, and appends a row to tblTest
 * for each result, with a serial number shared by both loops. Where an exam limits IPs and
 * ip.IsCurIPInIPQD rejects the client's IP, the row shows a refusal instead of a link. If neither
 * query returns a row, a message and btnBack appear; btnBack_Click ends the session and returns to
 * Login.aspx.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using EvviTro;

public partial class AllExam : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        // Rows are built only on the first request; a postback from btnBack skips this block and
        // is handled by btnBack_Click.
        if (!IsPostBack)
        {
            if (Session["UserID"] == null)
            {
                // The redirect runs in the browser, so the return is what stops Page_Load from
                // building rows; ComeUrl names this page for the login page.
                string s = "<script language=javascript>location.href='Login.aspx?ComeUrl=AllExam.aspx';</script>";
                Response.Write(s);
                return;
            }
            EvviTro.Top Top = (EvviTro.Top)this.FindControl("Top");
            Top.SetTK("返回首页", "index.aspx");
            // sn is not reset between the two loops, so with two fixed-paper exams the first
            // randomized exam is numbered 3.
            int sn = 1;
            bool IsHaveExame = false;
            string CurIP = EvviTro.prg.GetLoginIP();
            // Returns only rows where this user's reply is unfinished and the exam itself has not
            // ended; both flags are compared as the text 'FALSE'.
            string SelSql = "SELECT B.[ExamLogID],B.[ExamName],B.[ReadMe],B.[IsExamLimitIP],B.[ExamLimitIP] FROM [ExamReplyLog] A INNER JOIN [ExamLog] B ON A.[ExamLogID]=B.[ExamLogID] WHERE A.[IsReplyEnd]='FALSE' AND B.[IsExamEnd]='FALSE' AND A.UserID={0}";
            SelSql = String.Format(SelSql, Session["UserID"].ToString());
            DataTable dtExamLog = EvviTro.Userdb.CreateDataTable(SelSql);
            foreach (DataRow dr in dtExamLog.Rows)
            {
                HtmlTableRow trTest = new HtmlTableRow();
                HtmlTableCell tdTesti = new HtmlTableCell();
                tdTesti.Align = "center"; tdTesti.BorderColor = "#CCCCCC"; tdTesti.Height = "25";
                HtmlTableCell tdTestName = new HtmlTableCell();
                tdTestName.Align = "center"; tdTestName.BorderColor = "#CCCCCC";
                HtmlTableCell tdRanLog = new HtmlTableCell();
                HtmlTableCell tdTestReadMe = new HtmlTableCell();
                tdRanLog.BorderColor = "#CCCCCC";
                tdTestReadMe.Align = "left"; tdTestReadMe.BorderColor = "#CCCCCC";
                int ExamLogID = int.Parse(dr["ExamLogID"].ToString());
                string ExamName = dr["ExamName"].ToString().Trim();
                // Starts as true so exams without an IP limit are always linked; the stored range
                // is checked only when the limit flag is set.
                bool IsCurIP = true;
                // bool.Parse accepts only the text "True" or "False" (any case); any other stored
                // value throws.
                bool IsExamLimitIP = bool.Parse(dr["IsExamLimitIP"].ToString());
                if (IsExamLimitIP)
                {
                    string ExamLimitIP = dr["ExamLimitIP"].ToString().Trim();
                    IsCurIP = ip.IsCurIPInIPQD(CurIP, ExamLimitIP);
                }
                tdRanLog.InnerHtml = "统一命题";
                if (IsCurIP)
                {
                    tdTesti.InnerHtml = sn.ToString();
                    tdTestName.InnerHtml = String.Format("<a href='Exam_Test.aspx?ExamLogID={0}'><b>{1}</b></a>", ExamLogID, ExamName);
                    // Passed through GetReadMeHTML so that an empty description still gives the
                    // cell some content.
                    tdTestReadMe.InnerHtml = GetReadMeHTML(dr["ReadMe"].ToString().Trim());
                }
                else
                {
                    // A blocked exam still takes a serial number and still sets IsHaveExame, so it
                    // keeps the empty-list message hidden.
                    tdTesti.InnerHtml = sn.ToString();
                    tdTestName.InnerHtml = String.Format("<b>{0}，您不能参加考试</b>", ExamName);
                    tdTestReadMe.InnerHtml = String.Format("<b>您当前的IP是{0}，此IP受限，不能参加考试</b>", CurIP);
                }
                trTest.Cells.Add(tdTesti);
                trTest.Cells.Add(tdTestName);
                trTest.Cells.Add(tdRanLog);
                trTest.Cells.Add(tdTestReadMe);
                tblTest.Rows.Add(trTest);
                IsHaveExame = true;
                sn++;
            }
            // Same shape as the first query, run against the randomized exam tables; these rows
            // link to RandExam_Test.aspx instead.
            SelSql = "SELECT B.[RandExamLogID],B.[ExamName],B.[ReadMe],B.[IsExamLimitIP],B.[ExamLimitIP] FROM [RandExamReplyLog] A INNER JOIN [RandExamLog] B ON A.[RandExamLogID]=B.[RandExamLogID] WHERE A.[IsReplyEnd]='FALSE' AND B.[IsExamEnd]='FALSE' AND A.UserID={0}";
            SelSql = String.Format(SelSql, Session["UserID"].ToString());
            DataTable dtRandExamLog = EvviTro.Userdb.CreateDataTable(SelSql);
            foreach (DataRow dr in dtRandExamLog.Rows)
            {
                HtmlTableRow trTest = new HtmlTableRow();
                HtmlTableCell tdTesti = new HtmlTableCell();
                tdTesti.Align = "center"; tdTesti.BorderColor = "#CCCCCC"; tdTesti.Height = "25";
                HtmlTableCell tdTestName = new HtmlTableCell();
                tdTestName.Align = "center"; tdTestName.BorderColor = "#CCCCCC";
                HtmlTableCell tdRanLog = new HtmlTableCell();
                HtmlTableCell tdTestReadMe = new HtmlTableCell();
                tdRanLog.BorderColor = "#CCCCCC";
                tdTestReadMe.Align = "left"; tdTestReadMe.BorderColor = "#CCCCCC";
                int RandExamLogID = int.Parse(dr["RandExamLogID"].ToString());
                string ExamName = dr["ExamName"].ToString().Trim();
                bool IsCurIP = true;
                bool IsExamLimitIP = bool.Parse(dr["IsExamLimitIP"].ToString());
                if (IsExamLimitIP)
                {
                    string ExamLimitIP = dr["ExamLimitIP"].ToString().Trim();
                    IsCurIP = ip.IsCurIPInIPQD(CurIP, ExamLimitIP);
                }
                tdRanLog.InnerHtml = "随机命题";
                if (IsCurIP)
                {
                    tdTesti.InnerHtml = sn.ToString();
                    tdTestName.InnerHtml = String.Format("<a href='RandExam_Test.aspx?RandExamLogID={0}'><b>{1}</b></a>", RandExamLogID, ExamName);
                    tdTestReadMe.InnerHtml = GetReadMeHTML(dr["ReadMe"].ToString().Trim());
                }
                else
                {
                    tdTesti.InnerHtml = sn.ToString();
                    tdTestName.InnerHtml = String.Format("<b>{0}，您不能参加考试</b>", ExamName);
                    tdTestReadMe.InnerHtml = String.Format("<b>您当前的IP是{0}，此IP受限，不能参加考试</b>", CurIP);
                }
                trTest.Cells.Add(tdTesti);
                trTest.Cells.Add(tdTestName);
                trTest.Cells.Add(tdRanLog);
                trTest.Cells.Add(tdTestReadMe);
                tblTest.Rows.Add(trTest);
                IsHaveExame = true;
                sn++;
            }
            // Shown only when neither loop added a row.
            if (!IsHaveExame)
            {
                ltMsg.Visible = true;
                btnBack.Visible = true;
                ltMsg.Text = "<br><br><h1>你已交卷，目前没有试卷，</h1><h1>请在下次通知考试时再登录。谢谢！</h1>";
            }
        }
    }
    /// <summary>
    /// Returns a non-breaking space for empty text so that the table cell is not left empty; any
    /// other text is returned unchanged and inserted as HTML.
    /// </summary>
    private string GetReadMeHTML(string ReadMe)
    {
        if (ReadMe == "")
            return "&nbsp;";
        else
            return ReadMe;
    }
    protected void btnBack_Click(object sender, EventArgs e)
    {
        // Without a session user, only the redirect to Login.aspx happens.
        if (Session["UserID"] != null)
        {
            int UserID = int.Parse(Session["UserID"].ToString());
            // The user's online entry is removed with the id read above, and then the session is
            // abandoned.
            EvviTro.Online.Del(UserID);
            Session.Abandon();
        }
        Response.Redirect("Login.aspx");
    }
}
