/*
 * Adds or edits a random-question exam record in the RandExamLog table. Page_Load fixes the mode
 * in ViewState on the first request: "modi" with a numeric RandExamLogID loads the row through
 * ShowData, and anything else becomes "add" with default times. btnOK_Click reads that mode back
 * on postback to choose between UPDATE and INSERT. Both paths end in GoBack, which shows an alert,
 * navigates to the stored return URL and ends the response.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using EvviTro;

/// <summary>
/// 随机命题试卷的添加与修改（Admin_RandExamLog_Manage 以 Action=add/modi、RandExamLogID、GoUrl 链接）
/// </summary>
public partial class Admin_RandExamLog : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        // Runs before any query-string handling, on postbacks as well.
        Admin_CheckLogin.CheckLogin(this);
        if (!IsPostBack)
        {
            ViewState["Action"] = "add";
            if (Request.QueryString["Action"] != null)
            {
                // Lower-cased and trimmed so that "Modi" or " MODI " still selects edit mode.
                ViewState["Action"] = Request.QueryString["Action"].ToLower().Trim();
            }
            ViewState["GoUrl"] = "Admin_RandExamLog_Manage.aspx";
            // The caller's GoUrl replaces the default only when it is non-blank and prg.IsLocalUrl
            // accepts it; otherwise GoBack returns to the management list.
            if (Request.QueryString["GoUrl"] != null && Request.QueryString["GoUrl"].Trim() != "" && prg.IsLocalUrl(Request.QueryString["GoUrl"].Trim()))
            {
                ViewState["GoUrl"] = Request.QueryString["GoUrl"].Trim();
            }

            if (ViewState["Action"].ToString() == "modi")
            {
                int RandExamLogID;
                // A missing or non-integer id, such as RandExamLogID=abc, stops the page here and
                // never reaches ShowData.
                if (Request.QueryString["RandExamLogID"] == null || !int.TryParse(Request.QueryString["RandExamLogID"], out RandExamLogID))
                {
                    prg.WriteMSG(this.Page, "修改试卷必须要有RandExamLogID参数！");
                    Response.End();
                    return;
                }
                // Kept in ViewState because btnOK_Click needs it on the postback, where it is read
                // back with int.Parse.
                ViewState["RandExamLogID"] = RandExamLogID;
                lblCaption.Text = "修改随机命题试卷";
                ShowData(RandExamLogID);
            }
            else
            {
                // Any action other than "modi" is stored as "add", so btnOK_Click only has to test
                // for "modi".
                ViewState["Action"] = "add";
                lblCaption.Text = "添加随机命题试卷";
                DateTime now = DateTime.Now;
                txbExamStartTime.Text = now.ToString("yyyy-MM-dd HH:mm:ss");
                // The defaults give a one-week window and a 60-minute exam: a page opened at 14:00
                // gets an end time of 14:00 seven days later.
                txbExamEndTime.Text = now.AddDays(7).ToString("yyyy-MM-dd HH:mm:ss");
                txbExamMinutes.Text = "60";
            }
        }
    }

    private void ShowData(int RandExamLogID)
    {
        string sql = string.Format("SELECT ExamName,ExamStartTime,ExamEndTime,ExamMinutes,ReadMe,IsOpenScore,IsViewDetailTest,IsExamLimitIP,ExamLimitIP FROM RandExamLog WHERE RandExamLogID={0}", RandExamLogID);
        DataTable dt = Userdb.CreateDataTable(sql);
        // An id with no matching row ends the response, so edit mode never shows a form with empty
        // fields.
        if (dt.Rows.Count <= 0)
        {
            prg.WriteMSG(this.Page, string.Format("没有找到编号为{0}的试卷，可能已经被删除，请检查！", RandExamLogID));
            Response.End();
            return;
        }
        DataRow dr = dt.Rows[0];
        txbExamName.Text = dr["ExamName"].ToString();
        txbExamStartTime.Text = dr["ExamStartTime"].ToString();
        txbExamEndTime.Text = dr["ExamEndTime"].ToString();
        txbExamMinutes.Text = dr["ExamMinutes"].ToString();
        txbReadMe.Text = dr["ReadMe"].ToString();
        // Flags are stored as text. ToUpper lets both "True" and "TRUE" tick the box, and any
        // other value, including empty, leaves it clear.
        cbIsOpenScore.Checked = dr["IsOpenScore"].ToString().ToUpper() == "TRUE";
        cbIsViewDetailTest.Checked = dr["IsViewDetailTest"].ToString().ToUpper() == "TRUE";
        cbIsExamLimitIP.Checked = dr["IsExamLimitIP"].ToString().ToUpper() == "TRUE";
        txbExamLimitIP.Text = dr["ExamLimitIP"].ToString();
    }

    private string BoolText(bool b)
    {
        // Produces the upper-case text form that ShowData compares against, so a saved flag reads
        // back as checked.
        return b ? "TRUE" : "FALSE";
    }

    protected void btnOK_Click(object sender, EventArgs e)
    {
        string ExamName = txbExamName.Text.Trim();
        // The checks run in order. Each failure shows a message and returns before anything is
        // written.
        if (prg.IsEmptyValue(this.Page, ExamName, "请输入试卷名称！"))
        {
            return;
        }
        DateTime StartTime, EndTime;
        if (!DateTime.TryParse(txbExamStartTime.Text.Trim(), out StartTime) || !DateTime.TryParse(txbExamEndTime.Text.Trim(), out EndTime))
        {
            prg.ShowMSG(this.Page, "请正确填写考试的开始时间与结束时间！");
            return;
        }
        // Equal times are rejected as well as reversed ones.
        if (EndTime <= StartTime)
        {
            prg.ShowMSG(this.Page, "考试的结束时间必须晚于开始时间！");
            return;
        }
        int ExamMinutes;
        // Zero, negative and non-numeric durations are refused.
        if (!int.TryParse(txbExamMinutes.Text.Trim(), out ExamMinutes) || ExamMinutes <= 0)
        {
            prg.ShowMSG(this.Page, "请正确填写考试时长（分钟）！");
            return;
        }
        // The times are re-formatted from the parsed values, so whatever layout the user typed is
        // stored in one fixed layout.
        string sStart = StartTime.ToString("yyyy-MM-dd HH:mm:ss");
        string sEnd = EndTime.ToString("yyyy-MM-dd HH:mm:ss");
        // Single quotes are doubled because the values sit inside quoted SQL literals; for
        // example, it's becomes it''s.
        string sName = ExamName.Replace("'", "''");
        string sReadMe = txbReadMe.Text.Replace("'", "''");
        string sLimitIP = txbExamLimitIP.Text.Trim().Replace("'", "''");

        string sql;
        if (ViewState["Action"].ToString() == "modi")
        {
            int RandExamLogID = int.Parse(ViewState["RandExamLogID"].ToString());
            sql = "UPDATE RandExamLog SET ExamName='{0}',ExamStartTime='{1}',ExamEndTime='{2}',ExamMinutes={3},ReadMe='{4}',IsOpenScore='{5}',IsViewDetailTest='{6}',IsExamLimitIP='{7}',ExamLimitIP='{8}' WHERE RandExamLogID={9}";
            sql = string.Format(sql, sName, sStart, sEnd, ExamMinutes, sReadMe, BoolText(cbIsOpenScore.Checked), BoolText(cbIsViewDetailTest.Checked), BoolText(cbIsExamLimitIP.Checked), sLimitIP, RandExamLogID);
            Userdb.ExecuteSQL(sql);
            prg.AddOperateLog(this.Page, "修改随机试卷，试卷ID：" + RandExamLogID.ToString(), sql);
            GoBack("试卷修改成功！");
        }
        else
        {
            // The new id is the current largest id plus one, so with a largest id of 41 the new
            // exam gets 42.
            int RandExamLogID = Userdb.GetMaxID("RandExamLog", "RandExamLogID") + 1;
            // A new exam starts as not ended, with TestNum and Score at 0. AddTests on the
            // required-question page later recomputes these totals.
            sql = "INSERT INTO RandExamLog (RandExamLogID,ExamName,ExamStartTime,ExamEndTime,ExamMinutes,IsExamEnd,AddUserID,AddTime,ReadMe,IsOpenScore,IsViewDetailTest,IsExamLimitIP,ExamLimitIP,TestNum,Score) VALUES ({0},'{1}','{2}','{3}',{4},'FALSE',{5},'{6}','{7}','{8}','{9}','{10}','{11}',0,0)";
            // AddUserID comes from Session["UserID"], parsed as an integer.
            sql = string.Format(sql, RandExamLogID, sName, sStart, sEnd, ExamMinutes, int.Parse(Session["UserID"].ToString()), DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), sReadMe, BoolText(cbIsOpenScore.Checked), BoolText(cbIsViewDetailTest.Checked), BoolText(cbIsExamLimitIP.Checked), sLimitIP);
            Userdb.ExecuteSQL(sql);
            //建立试卷的必选题数据库 ExamMaindb/RandExamLogTest_n.db
            RandExamLogTestdb db = new RandExamLogTestdb(-1, RandExamLogID);
            // The object is needed only for its construction and is closed right away. The
            // required-question page opens the same store with the same (-1, id) arguments.
            db.CloseConnection();
            prg.AddOperateLog(this.Page, "添加随机试卷，试卷ID：" + RandExamLogID.ToString(), sql);
            GoBack("试卷添加成功！");
        }
    }

    private void GoBack(string Msg)
    {
        // Single quotes are removed from the return URL, and the URL is JavaScript-encoded before
        // it is placed in the script.
        Response.Write(string.Format("<script language=javascript>alert('{0}');location.href='{1}';</script>", Msg, HttpUtility.JavaScriptStringEncode(ViewState["GoUrl"].ToString().Replace("'", ""))));
        // Ending the response keeps the rest of the page from rendering after the redirect script.
        Response.End();
    }

    protected void btnBack_Click(object sender, EventArgs e)
    {
        // Always returns to the management list and ignores GoUrl.
        Response.Redirect("Admin_RandExamLog_Manage.aspx");
    }
}
