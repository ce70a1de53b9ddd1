/*
 * Keep-alive request: sends no-cache headers and, when the session holds a UserID, passes it to
 * Online.RefreshOutTime; otherwise it does nothing.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using EvviTro;

public partial class RefreshOutTime_Page : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        int UserID;
        Response.Buffer = true;
        // The past expiry time, negative Expires and no-cache together stop browsers caching the
        // reply, so every poll reaches the server.
        Response.ExpiresAbsolute = DateTime.Now.AddSeconds(-1);
        Response.Expires = -1000;
        Response.CacheControl = "no-cache";
        //session不为空时才进行刷新
        if (Session["UserID"] != null)
        {
            // Parsing the session value throws if it is not an integer.
            UserID = int.Parse(Session["UserID"].ToString());
            Online.RefreshOutTime(UserID);
        }
    }
}
