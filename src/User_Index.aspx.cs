/*
 * On first load, redirects to Login.aspx when the session UserID is missing or is not an integer.
 * Otherwise it reads UserPower from TestUser and redirects to Admin_Index.aspx unless the value is
 * "2".
 */
using System;
using System.Data;

public partial class User_Index : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {
            if (Session["UserID"] == null)
            {
                Response.Redirect("Login.aspx"); return;
            }
            string sUserID = Session["UserID"].ToString();
            int iUserID;
            if (!int.TryParse(sUserID, out iUserID))
            {
                Response.Redirect("Login.aspx"); return;
            }
            string sql = "SELECT UserPower FROM TestUser WHERE UserID={0}";
            // Only an int that TryParse accepted is formatted into the SQL text.
            sql = string.Format(sql, iUserID);
            DataTable dt = EvviTro.Userdb.CreateDataTable(sql);
            // If no row matches, the page stays shown and there is no redirect.
            if (dt.Rows.Count > 0)
            {
                string sPower = dt.Rows[0]["UserPower"].ToString();
                if (sPower != "2")
                {
                    Response.Redirect("Admin_Index.aspx");
                }
            }
        }
    }
}
