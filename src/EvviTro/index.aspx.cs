/*
 * Prepares the entry page on its first, non-postback load. It reads the IsTrainTestNeedLogin flag
 * from the first UserSetting row and, when the flag is set, sends visitors with no UserID in
 * session to Login.aspx. For a logged-in user, ShowTestMessage looks up the fixed and random exams
 * still open for that user and pops them up as one message through prg.WriteMSG. Last, the
 * ShowCopyright app setting and AppInfo.IsReg choose the logo image and the fixed product and
 * contact text put into Literal1.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
namespace EvviTro
{
    public partial class index : System.Web.UI.Page
    {
        private int FTKID;
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                string strSql = "SELECT IsTrainTestNeedLogin FROM UserSetting";
                DataTable dtbl = Userdb.CreateDataTable(strSql);
                // bool.Parse accepts only "True" or "False" text, in any case, and throws
                // otherwise; an empty UserSetting table makes Rows[0] throw.
                bool isTrainTestNeedLogin = bool.Parse(dtbl.Rows[0]["IsTrainTestNeedLogin"].ToString());

                if (isTrainTestNeedLogin)
                {
                    //用户没有登录
                    if (Session["UserID"] == null)
                    {
                        // Response.Redirect with one argument ends the response, so nothing below
                        // runs for a redirected visitor.
                        Response.Redirect("Login.aspx");
                    }
                }
                AppInfo.InitTheLocalSelect();
                // This does not depend on the login setting: anonymous visitors just get no
                // reminder.
                if (Session["UserID"] != null)
                {
                    ShowTestMessage(int.Parse(Session["UserID"].ToString()));

                }
                string ShowCopyright = System.Configuration.ConfigurationSettings.AppSettings["ShowCopyright"];
                // The comparison is exact and case-sensitive, so a missing key (null) or "true"
                // falls to the else branch.
                if (ShowCopyright == "TRUE")
                {
                    if (!AppInfo.IsReg())
                    {
                        imgLogo.ImageUrl = "~/image/img/banner_13_reg.gif";
                    }
                    Literal1.Text = "《示例医学考试系统》是为医院、医学院校、医疗管理部门、医疗培训机构进行人员测评、考核、职称晋升考试量身定做的无纸化在线考试系统。<a href='http://www.exam-system.example/' target='_parent'  style='color:#FF0000'>详情点击</a><hr style=' border-color:#FFFFFF; border-bottom-color:#999999; border-style:dotted;border-width:1px' />" +
                               "联系地址：示例省示例市示例路1号<br />" +
                                 "联系电话：400-000-0000、0000-0000000<br />" +
                                 "网&nbsp;&nbsp;&nbsp;&nbsp;址：www.exam-system.example<br />" +
                                 "电子信箱：support@exam-system.example<br />" +
                                 "Copyright &copy; 2003-2013 <a href='http://www.exam-system.example/' target='_parent'  style='color:#1085d0'>示例软件有限责任公司</a> All Rights Reserved.<br />";
                }
                else
                {
                    if (!AppInfo.IsReg())
                    {
                        imgLogo.ImageUrl = "~/image/img/banner_13_reg.gif";
                    }
                    else
                    {
                        imgLogo.ImageUrl = "~/image/img/banner_13_reg.gif";
                    }
                    Literal1.Text = "《示例医学考试系统》是为医院、医学院校、医疗管理部门、医疗培训机构进行人员测评、考核、职称晋升考试量身定做的无纸化在线考试系统。";
                    Literal1.Text += "<br/>示例软件有限责任公司";
                    Literal1.Text += " <br/>联系电话：400-000-0000、0000-0000000";
                    Literal1.Text += " <br/>QQ：10000";
                    Literal1.Text += " &nbsp;<br/>邮箱：<a href='mailto:support@exam-system.example' style='color:BLACK'>support@exam-system.example</a>";
                    Literal1.Text += " &nbsp;<br/>网址：<a href=\"http://www.exam-system.example\" target=_blank style='color:BLACK'>www.exam-system.example</a>";
                }
            }
        }

        #region Web 窗体设计器生成的代码

        override protected void OnInit(System.EventArgs e)
        {
            // CODEGEN: 该调用是 ASP.NET Web 窗体设计器所必需的。
            InitializeComponent();
            base.OnInit(e);
        }
        private void InitializeComponent()
        {
           
        }
        #endregion
        /// <summary>
        /// Builds one reminder text for userid from two queries. The first joins ExamLog to
        /// ExamReplyLog and the second joins RandExamLog to RandExamReplyLog, and both keep only
        /// exams and replies whose end flags are 'FALSE'. Each row is sorted by the current time.
        /// It counts as running when now lies strictly between start and end, and as upcoming when
        /// now is before start; otherwise it is skipped, so finished windows and exact boundary
        /// times add nothing.
        /// </summary>
        private void ShowTestMessage(int userid)
        {
            string strShow = "";
            DateTime dateET;//考试结束时间
            DateTime dateST;//考试开始时间
            DateTime datePresent = DateTime.Now;//当前时间

            string strSql = "SELECT A.[ExamName],A.[ExamStartTime],A.[ExamEndTime],B.[UserName] FROM [ExamLog] A " +
                            "INNER JOIN [ExamReplyLog] B ON A.[ExamLogID]=B.[ExamLogID] AND B.[UserID]= {0} WHERE A.[IsExamEnd]='FALSE' AND B.[IsReplyEnd]='FALSE'";
            strSql = string.Format(strSql, userid);
            DataTable dtbl = Userdb.CreateDataTable(strSql);
            if (dtbl.Rows.Count > 0)
            {
                // The greeting takes UserName from the first row and is added only when fixed
                // exams exist; "\\n" puts a backslash and an n into the text, not a real line
                // break.
                strShow = dtbl.Rows[0]["UserName"].ToString() + " 您好\\n";
                foreach (DataRow dr in dtbl.Rows)
                {
                    // Convert.ToDateTime parses the text with the current culture, so the stored
                    // format has to match it.
                    dateET = Convert.ToDateTime(dr["ExamEndTime"].ToString());
                    dateST = Convert.ToDateTime(dr["ExamStartTime"].ToString());
                    // For example, with start 09:00 and end 11:00, now 10:00 gives the running
                    // line with the end time, now 08:00 gives the upcoming line with the start
                    // time, and now 12:00 gives neither.
                    if (datePresent < dateET && datePresent > dateST)
                    {
                        strShow = strShow + "  《" + dr["ExamName"].ToString() + "》的考试正在进行，请尽快登录考试，结束时间：" + dateET + "\\n";
                    }
                    else if (datePresent < dateST)
                    {
                        strShow = strShow + "  您在" + dateST + "需要参加《" + dr["ExamName"].ToString() + "》的考试，请注意准时参加！\\n";
                    }
                }
            }

            strSql = "SELECT A.[ExamName],A.[ExamStartTime],A.[ExamEndTime],B.[UserName] FROM [RandExamLog] A " +
                    "INNER JOIN [RandExamReplyLog] B ON A.[RandExamLogID]=B.[RandExamLogID] AND B.[UserID]= {0} WHERE A.[IsExamEnd]='FALSE' AND B.[IsReplyEnd]='FALSE'";
            strSql = string.Format(strSql, userid);
            DataTable dtbl1 = Userdb.CreateDataTable(strSql);
            // No greeting is added here, so when only random exams are pending the text starts
            // straight with an exam line.
            if (dtbl1.Rows.Count > 0)
            {
                foreach (DataRow dr in dtbl1.Rows)
                {
                    dateET = Convert.ToDateTime(dr["ExamEndTime"].ToString());
                    dateST = Convert.ToDateTime(dr["ExamStartTime"].ToString());
                    if (datePresent < dateET && datePresent > dateST)
                    {
                        strShow = strShow + "  《" + dr["ExamName"].ToString() + "》的考试正在进行，请尽快登录考试，结束时间：" + dateET + "\\n";
                    }
                    else if (datePresent < dateST)
                    {
                        strShow = strShow + "  您在" + dateST + "需要参加《" + dr["ExamName"].ToString() + "》的考试，请注意准时参加！\\n";
                    }
                }
            }
            // Nothing is shown when neither query yielded a running or upcoming exam.
            if (strShow != "")
            {
                prg.WriteMSG(this.Page, strShow);
            }
        }
        
    }
}
