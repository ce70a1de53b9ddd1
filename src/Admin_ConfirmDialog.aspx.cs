/*
 * Rebuilds a target address from the query string on the first request and puts it in the tbxUrl
 * text box. It appends url, then TKID, Action, Testid and Type, always in that order.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public partial class Admin_ConfirmDialog : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        // Runs only on the first request, so on postbacks the box keeps the value that was posted
        // back.
        if (!IsPostBack)
        {
            String sUrl = "";
            if (Request.QueryString["url"] != null)
            {
                // The question mark is added only together with url. For url=a.aspx, TKID=5 and
                // Action=del the box shows a.aspx?TKID=5&Action=del.
                sUrl = sUrl + Request.QueryString["url"].ToString() + "?";
            }
            if (Request.QueryString["TKID"] != null)
            {
                sUrl = sUrl + "TKID=" + Request.QueryString["TKID"].ToString();
            }
            if (Request.QueryString["Action"] != null)
            {
                sUrl = sUrl + "&Action=" + Request.QueryString["Action"].ToString();
            }
            if (Request.QueryString["Testid"] != null)
            {
                sUrl = sUrl + "&Testid=" + Request.QueryString["Testid"].ToString();
            }
            if (Request.QueryString["Type"] != null)
            {
                sUrl = sUrl + "&Type=" + Request.QueryString["Type"].ToString();
            }
            tbxUrl.Text = sUrl;
        }
    }
}
