/*
 * Passes the session's UserID to EvviTro.Online.RefreshOutTime on each request. The response is
 * marked already expired and no-cache, so browsers and proxies do not serve a stored copy.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.OleDb;
using System.Data.SqlClient;
using ASP;

public partial class IamOnline : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        Response.Buffer = true;
        Response.ExpiresAbsolute = System.DateTime.Now.AddSeconds(-1);
        Response.Expires = -1000;
        Response.CacheControl = "no-cache";

        int UserID;
        // If there is no UserID, nothing is refreshed.
        if (Session["UserID"] != null)
        {
            UserID = int.Parse(Session["UserID"].ToString());
            EvviTro.Online.RefreshOutTime(UserID);
        }
    }
}
