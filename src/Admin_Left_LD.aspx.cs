/*
 * On the first, non-postback load the page passes itself to Admin_CheckLogin.CheckLogin; postbacks
 * such as the logout click skip that call and hand the page to Admin_CheckLogin.Admin_LogOut.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

using System.Data.SqlClient;

public partial class Admin_Left_LD : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {
            Admin_CheckLogin.CheckLogin(this);
        }
    }

    protected void btnLogOut_Click(object sender,EventArgs e)
    {
        Admin_CheckLogin.Admin_LogOut(this.Page);
    }
    
}
