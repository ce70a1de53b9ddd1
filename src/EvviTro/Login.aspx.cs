/*
 * Handles the login page. Page_Load adds client script to the user-number box and, on the first
 * request, sets the banner image and intro text from the ShowCopyright setting and AppInfo.IsReg.
 * btnLogin_Click first works out the ComeUrl target from the query string and then calls TryLogin.
 * TryLogin finds the user by number, compares the stored password value with prg.md5 of the
 * entered password, registers the user with Online, fills Session, and redirects. ComeUrl is an
 * instance field, so it lives only for the current request and must be set before TryLogin reads
 * it.
 */
using System;
using System.Data;
using System.Configuration;
using System.Data.SQLite;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace EvviTro
{
    public partial class Login : System.Web.UI.Page
    {
        protected Image imgLogo;
        protected TextBox tbxUserNo;
        protected Label lbUserName;
        protected TextBox txbUserPSW;
        protected Button btnLogin;
        protected Label lblErr;
        protected Literal Literal2;
        protected Literal Literal1;
        protected HtmlForm form1;

        /// <summary>
        /// Set only in btnLogin_Click; TryLogin falls back to "index.aspx" when it is null or
        /// empty.
        /// </summary>
        private string ComeUrl;
        protected void Page_Load(object sender, EventArgs e)
        {
            // When the box loses focus, it calls the page's GetUserName script function.
            tbxUserNo.Attributes.Add("onblur", "GetUserName();");
            // Rewrites the Enter key code (13) to Tab (9) on the client, so Enter moves to the
            // next field in browsers that honor a changed keyCode.
            tbxUserNo.Attributes.Add("onkeydown", "if (event.keyCode==13) event.keyCode=9;");
            tbxUserNo.Focus();

            if (!IsPostBack)
            {
                // Only the exact text "TRUE" shows the long intro and contact block; any other
                // value, or a missing setting, takes the short branch.
                string ShowCopyright = ConfigurationSettings.AppSettings["ShowCopyright"];

                if (ShowCopyright == "TRUE")
                {
                    // The banner changes only when AppInfo.IsReg returns false.
                    if (!AppInfo.IsReg())
                    {
                        imgLogo.ImageUrl = "~/image/img/banner_13_reg.gif";
                    }

                    Literal2.Text = "《示例医学考试系统》是为医院、医学院校、医疗管理部门、医疗培训机构进行人员测评、考核、职称晋升考试量身定做的无纸化在线考试系统。" +
                                        "<a href='http://www.examvendor.example' target='_parent'>详情点击</a>";

                    Literal1.Text = "联系地址：示例市示例路1号<br />" +
                                     "联系电话：000-000-0000<br />" +
                                  "网&nbsp;&nbsp;址：www.examvendor.example<br />" +
                                   "电子信箱：contact@examvendor.example<br />" +
                                   "Copyright &copy; 2004-2008 <a href='http://www.examvendor.example/' target='_parent'" +
                                   "  style='color:#1085d0'>示例软件有限责任公司</a> All Rights Reserved.<br />";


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
                    Literal2.Text = "《示例医学考试系统》是为医院、医学院校、医疗管理部门、医疗培训机构进行人员测评、考核、职称晋升考试量身定做的无纸化在线考试系统。";
                    Literal1.Text = "";
                }//if (ShowCopyright == "TRUE") 

                // A MustLogin parameter of any value shows a prompt to log in first.
                if (Request.QueryString["MustLogin"] != null)
                {
                    lblErr.Text = "请先登录！系统设置：练习需登录";
                    lblErr.Visible = true;
                }
            }
        }
        private void TryLogin()
        {
            string tmpUserNO = tbxUserNo.Text.Trim();
            string tmpPassWord = txbUserPSW.Text.Trim();

            // Text2Html runs before the empty check and the hashing, so stored password values
            // must match the converted text.
            tmpUserNO = prg.Text2Html(tmpUserNO);
            tmpPassWord = prg.Text2Html(tmpPassWord);
            // Only an empty password is stopped here; an empty user number simply finds no row.
            if (tmpPassWord == "")
            {
                lblErr.Text = "请填写密码";
                lblErr.Visible = true;
                return;
            }

            string sql;
            sql = "SELECT UserID,UserNo,UserName,UserPSW,UserPower,PowerDetail,Userkindid,IsLock,IFNULL(Office,'') AS Office,IFNULL(Duty,'') AS Duty FROM TestUser A " +
                       " LEFT JOIN Office B ON A.OfficeID=B.OfficeID LEFT JOIN Duty C ON A.DutyID=C.DutyID WHERE UserNo = '{0}'";
                        
            // Single quotes are doubled so the number stays inside the quoted SQL literal.
            sql = string.Format(sql, tmpUserNO.Replace("'", "''"));

            DataTable tbl = Userdb.CreateDataTable(sql);

            int userCount = tbl.Rows.Count;
            // Several users sharing the same number block login rather than picking one.
            if (userCount > 1)
            {
                lblErr.Text = "用户数量过多";
                lblErr.Visible = true;
                return;
            }

            if (userCount == 1)
            {
                DataRow row = tbl.Rows[0];

                //如果用户存在就判断密码是否正确
                if (row["UserPSW"].ToString() == prg.md5(tmpPassWord))
                {
                    // A locked user gets a message and no session.
                    if (!Convert.ToBoolean(row["IsLock"].ToString()))
                    {
                       // This fixed page name goes only to Online.Add; the redirect below uses the
                       // ComeUrl field instead.
                       string ComeUlr = "Index.aspx";

                        //用户在线
                        int uid = int.Parse(row["UserID"].ToString());
                        int power = int.Parse(row["UserPower"].ToString());
                        Online.Add(uid, row["UserName"].ToString(), power, ComeUlr);

                        sql = "select Userkind from Userkind where Userkindid={0}";
                        // Rows[0] throws when the user's Userkindid has no Userkind row.
                        sql = string.Format(sql, row["Userkindid"].ToString());
                        DataTable Userkindtable = Userdb.CreateDataTable(sql);
                        Session["Userkind"] = Userkindtable.Rows[0]["Userkind"].ToString();

                        // Other pages read these session keys; for example, the admin pages use
                        // UserPower and UserID for the office limit.
                        Session["UserID"] = row["UserID"].ToString();
                        Session["UserName"] = row["UserName"].ToString();
                        Session["UserPower"] = row["UserPower"].ToString();
                        Session["PowerDetail"] = row["PowerDetail"].ToString();
                        Session["Office"] = row["Office"].ToString();
                        Session["Duty"] = row["Duty"].ToString();
                        Session["UserNo"] = row["UserNo"].ToString();

                        if (ComeUrl == "" || ComeUrl == null)
                        {
                            ComeUrl = "index.aspx";
                        }

                        // Response.Redirect(string) ends the current response after sending the
                        // redirect.
                        Response.Redirect(ComeUrl);
                    }
                    else
                    {
                        lblErr.Text = "用户已被锁定，请与管理员联系";
                        lblErr.Visible = true;
                    }
                }
                else
                {
                    // A wrong password and an unknown number show the same message.
                    lblErr.Text = "用户名或密码错误";
                    lblErr.Visible = true;
                }
            }
            else
            {
                lblErr.Text = "用户名或密码错误";
                lblErr.Visible = true;
            }
        }

        protected void btnLogin_Click(object sender, EventArgs e)
        {
            if (Request.QueryString["ComeUrl"] != null)
            {
                // A ComeUrl parameter takes precedence; "!" is turned back into "&" so a target
                // carrying several parameters can travel in one query value.
                ComeUrl = Request.QueryString["ComeUrl"].ToString();
                ComeUrl = ComeUrl.Replace("!", "&");
            }
            else if ((Request.QueryString["TKID"] != null) || (Request.QueryString["TKName"] != null))
            {
                string tkid = Request.QueryString["TKID"].ToString();
                string tkname = Request.QueryString["TKName"].ToString();

                ComeUrl = string.Format("AllExam.aspx?TKID={0}&TKName={1}", tkid, tkname);//判断是跳去哪个页面的
            }

            // When ComeUrl is only a bare page name, TKID and TKName are appended. For example,
            // "Exam_Menu.aspx" with TKID=3 becomes "Exam_Menu.aspx?TKID=3&TKName=…".
            if (ComeUrl == "AllExam.aspx")
            {
                if ((Request.QueryString["TKID"] != null) || (Request.QueryString["TKName"] != null))
                {
                    string tkid = Request.QueryString["TKID"].ToString();
                    string tkname = Request.QueryString["TKName"].ToString();

                    ComeUrl = string.Format("AllExam.aspx?TKID={0}&TKName={1}", tkid, tkname);//判断是跳去哪个页面的
                }
            }
            else if (ComeUrl == "Exam_Menu.aspx")
            {
                if ((Request.QueryString["TKID"] != null) || (Request.QueryString["TKName"] != null))
                {
                    string tkid = Request.QueryString["TKID"].ToString();
                    string tkname = Request.QueryString["TKName"].ToString();

                    ComeUrl = string.Format("Exam_Menu.aspx?TKID={0}&TKName={1}", tkid, tkname);//判断是跳去哪个页面的
                }
            }
            else if (ComeUrl == "RandExam_Menu.aspx")
            {
                if ((Request.QueryString["TKID"] != null) || (Request.QueryString["TKName"] != null))
                {
                    string tkid = Request.QueryString["TKID"].ToString();
                    string tkname = Request.QueryString["TKName"].ToString();

                    ComeUrl = string.Format("RandExam_Menu.aspx?TKID={0}&TKName={1}", tkid, tkname);//判断是跳去哪个页面的
                }
            }
            else if (ComeUrl == "RandExam_Test.aspx")
            {
                if ((Request.QueryString["TKID"] != null) || (Request.QueryString["TKName"] != null))
                {
                    string tkid = Request.QueryString["TKID"].ToString();
                    string tkname = Request.QueryString["TKName"].ToString();

                    ComeUrl = string.Format("RandExam_Test.aspx?TKID={0}&TKName={1}", tkid, tkname);//判断是跳去哪个页面的
                }
            }
            // Runs after ComeUrl is settled, because TryLogin redirects to it on success.
            TryLogin();
        }
    }
}
