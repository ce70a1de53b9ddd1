/*
 * Fills the about page's labels with fixed application, vendor, phone and contact values on the
 * first request, and shows the support address and home page as links.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public partial class Admin_About : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {
            lblAppName.Text = "示例医学考试系统";
            lblCompany.Text = "示例软件有限公司";           
            lblTel.Text = "000-000-0000、0000-0000000";
            string email = "support@vendor.example";
            lblQQ.Text = "10000";
            // The same address is used twice in the raw HTML, as the mailto target and as the
            // visible link text.
            ltEmail.Text = string.Format("<a href='mailto:{0}'>{1}</a>", email, email);
            string homepage = "http://www.vendor.example/";
            ltHomePage.Text = string.Format("<a href='{0}' target=_blank>{1}</a>", homepage, homepage);

        }
    }
}
