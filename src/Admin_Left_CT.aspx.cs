/*
 * Admin page that checks the login once on first load and logs the admin out when the log-out
 * button is clicked. Both steps go through Admin_CheckLogin with this page.
 */
using System;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;


	/// <summary>
	/// Admin_Left_CT 的摘要说明。
	/// </summary>
	public class Admin_Left_CT : System.Web.UI.Page, IRequiresSessionState
	{
        protected LinkButton btnLogOut;
        protected HtmlTable tbMenu;
        protected RefreshOutTime RefreshOutTime1;
        protected HtmlForm form1;
		
		protected void Page_Load(object sender, System.EventArgs e)
		{
            if (!IsPostBack)
            {
                // Runs only on the first request, so postbacks such as the log-out click skip this
                // check.
                Admin_CheckLogin.CheckLogin(this);
            }
		}

        protected void btnLogOut_Click(object sender, EventArgs e)
        {
            Admin_CheckLogin.Admin_LogOut(this);
        }
	}
