/*
 * Builds the question-bank management frameset from the GoUrl query value: a title for the chosen
 * section, plus a left menu frame and a right content frame that both receive that value. All of
 * this happens on the first request only.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public partial class Admin_TK_Index : System.Web.UI.Page
{ 
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {
            Admin_CheckLogin.CheckLogin(this);
            if (Request.QueryString["GoUrl"] != null)
            {

                string sGoUrl = Request.QueryString["GoUrl"].ToString();

                // Only these five pages set a title; any other value leaves the title as it is but
                // still loads the frames.
                if (sGoUrl == "Admin_TK_Source_Manage.aspx")
                {
                    ltlTitle.Text = "来源管理";
                }
                else if (sGoUrl == "Admin_TK_Subject_Manage.aspx")
                {
                    ltlTitle.Text = "科目管理";
                }
                else if (sGoUrl == "Admin_TK_Style_Manage.aspx")
                {
                    ltlTitle.Text = "题型管理";
                }
                else if (sGoUrl == "Admin_TK_Chapter_Manage.aspx")
                {
                    ltlTitle.Text = "章节管理";
                }
                else if (sGoUrl == "Admin_TK_Test_Manage.aspx")
                {
                    ltlTitle.Text = "试题管理";
                }

                string sVale = "<frame name='leftFrame' scrolling='auto' style='overflow-y:hidden;' noresize src='Admin_TK_Left.aspx?GoUrl={0}' marginwidth='0' marginheight='0'>" +
                    "<frame name='right' src='Admin_Main.aspx?GoUrl={1}' scrolling='AUTO' NORESIZE frameborder='0' marginwidth='10' marginheight='10' border='no'>";
                // The value is URL-encoded for use as a query value and then attribute-encoded, so
                // it cannot close the quoted src attribute.
                string sSafeGoUrl = HttpUtility.HtmlAttributeEncode(HttpUtility.UrlEncode(sGoUrl));
                frame.InnerHtml = string.Format(sVale, sSafeGoUrl, sSafeGoUrl);
            }
            EvviTro.AppInfo.InitTheSelect();
            //程序初始化
            if (Session["UserID"] == null)
            {
                // After initialisation, a session with no user ID is sent to the login page.
                Response.Redirect("Admin_Login.aspx");
            }
        }
    }
}
