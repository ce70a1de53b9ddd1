using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.OleDb;
using System.Data.SqlClient;
using ASP;

public partial class User_Left : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        EvviTro.prg.User_CheckLogin(this);
    }

    protected void btnLogOut_Click(object sender, EventArgs e)
    {
        int UserID = int.Parse(Page.Session["UserID"].ToString());
        EvviTro.Online.Del(UserID);
        Page.Session["UserID"] = null;
        Page.Session["UserPower"] = null;
        Page.Session.Abandon();

        Response.Write("<script>window.open('index.aspx','_top')</script>");
    }
}
