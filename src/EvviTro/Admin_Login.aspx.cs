/*
 * Signs a user in against the TestUser table. The first load only attaches client script to the
 * user number box; each postback runs TryLogin. TryLogin looks the user up by number, compares the
 * stored UserPSW with prg.md5 of the typed password and rejects locked accounts. It then fills the
 * session values that other pages read and records the user through Online.Add. A written script
 * then sends the parent window to the admin or the user start page, depending on UserPower.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SQLite;

namespace EvviTro
{
    public partial class Admin_Login : Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if (IsPostBack)
            {
                TryLogin();
            }
            else
            {
                // Leaving the box calls the page script GetUserName. Enter is rewritten to Tab so
                // it moves focus instead of submitting the form.
                tbxUserNo.Attributes.Add("onblur", "GetUserName();");
                tbxUserNo.Attributes.Add("onkeydown", "if (event.keyCode==13) event.keyCode=9;");
                tbxUserNo.Focus();
            }
        }

        protected void TryLogin()
        {
            String sUserNo = tbxUserNo.Text.Trim();
            String sUserPSW = txtPassword.Text.Trim();
            String sQuery = "SELECT UserID,UserNo,UserName,UserPSW,UserPower,PowerDetail,Userkindid,IsLock,IFNULL(Office,'') AS Office,IFNULL(Duty,'') AS Duty FROM TestUser A LEFT JOIN Office B ON A.OfficeID=B.OfficeID LEFT JOIN Duty C ON A.DutyID=C.DutyID WHERE UserNo = '{0}'";
            // Single quotes are doubled so the typed number stays inside the quoted SQL literal.
            sQuery = String.Format(sQuery,sUserNo.Replace("'", "''"));
            DataTable dt = Userdb.CreateDataTable(sQuery);
            int iUserRows = dt.Rows.Count;
            // More than one row for a user number is refused rather than picking one of them. No
            // rows means the user is unknown.
            if (iUserRows > 1)
            {
                lblErrMsg.Text = "用户数量过多";
                return;
            }
            else if (iUserRows == 0)
            {
                lblErrMsg.Text = "无此用户";
                return;
            }
            else if (dt.Rows[0]["UserPSW"].ToString().Trim() != prg.md5(sUserPSW))
            {
                lblErrMsg.Text = "密码错误";
                return;
            }
            else
            {
                lblErrMsg.Text = "";
            }
            // The lock test comes after the password check, so the locked message appears only
            // when the password was correct.
            if (Convert.ToBoolean(dt.Rows[0]["IsLock"].ToString()))
            {
                lblErrMsg.Text = "您已被锁定，请与管理员联系";
                return;
            }
            String sUserKindQuery = "select Userkind from Userkind where Userkindid={0}";
            sUserKindQuery = String.Format(sUserKindQuery,dt.Rows[0]["Userkindid"].ToString());
            DataTable dtkind = Userdb.CreateDataTable(sUserKindQuery);
            // A UserKind row must exist for the user's Userkindid, because the first row is read
            // without checking the row count.
            String sUserkind = dtkind.Rows[0]["Userkind"].ToString();
            Session["Userkind"] = sUserkind;

            Session["UserID"] = dt.Rows[0]["UserID"].ToString().Trim();
            Session["UserName"] = dt.Rows[0]["UserName"].ToString().Trim();
            // Other pages read these keys; for example, the enrollment page compares UserPower
            // with 4 and uses UserID to find the office.
            Session["UserPower"] = dt.Rows[0]["UserPower"].ToString().Trim();
            Session["PowerDetail"] = dt.Rows[0]["PowerDetail"].ToString().Trim();
            Session["Office"] = dt.Rows[0]["Office"].ToString();
            Session["Duty"] = dt.Rows[0]["Duty"].ToString();
            Session["UserNo"] = dt.Rows[0]["UserNo"].ToString();
            
            int iUserID = Int32.Parse(dt.Rows[0]["UserID"].ToString());
            int iUserPower = Int32.Parse(dt.Rows[0]["UserPower"].ToString());
            Online.Add(iUserID, dt.Rows[0]["UserName"].ToString().Trim(), 
                iUserPower, "Admin_Login.aspx");
            String strUserPower = dt.Rows[0]["UserPower"].ToString().Trim();
            
            // Any power other than 2 goes to the admin start page, and power 2 goes to the user
            // start page. Both redirects change the parent window's location rather than this
            // page's.
            if (strUserPower != "2")
            {
                //管理员
                String backUrl = "Admin_Index.aspx";
                if (backUrl.Trim() != "")
                {
                    Response.Write("<script>window.parent.location='Admin_Index.aspx'</script>");
                }
            }
            else
            {
                //考生
                Response.Write("<script>window.parent.location='User_Index.aspx'</script>");
            }
        }
    }
}
