/*
 * Looks up a user name by the UserNo request value and writes it as the whole response body,
 * falling back to a fixed not-found text when the value is missing or matches no TestUser row.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public partial class Admin_GetUserName : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        string UserName = "无此用户";
        string UserNO = Request["UserNo"];
        if (!string.IsNullOrEmpty(UserNO))
        {
            UserNO = EvviTro.prg.Text2Html(UserNO);
            if (UserNO != null)
            {
                // Doubling single quotes keeps the value inside the quoted SQL literal.
                UserNO = UserNO.Replace("'", "''");
            }
            string strSQL = "SELECT [UserName] FROM [TestUser] WHERE [UserNo]='{0}'";
            strSQL = string.Format(strSQL, UserNO);
            DataTable dt = EvviTro.Userdb.CreateDataTable(strSQL);
            if (dt.Rows.Count > 0)
            {
                UserName = dt.Rows[0][0].ToString();
            }
        }
        Response.Write(UserName);
    }
}
