/*
 * Lets a user set a new password for a user number and store its md5 form. On first load it sets
 * the caption: with no "pas" query key it shows the lbOK label and hides the four form rows, and
 * with "pas" equal to "repassword" it hides that label. OK checks that both password boxes match,
 * looks the user up in TestUser, and updates the password through the EvviTro helpers. Cancel
 * redirects to index.aspx.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public class PasswordRestoration : System.Web.UI.Page
{
    protected Label lblCaption;
    protected Label lbOK;
    protected TextBox tbxUserName;
    protected RequiredFieldValidator RequiredFieldValidator1;
    protected HtmlTableRow trShow1;
    protected TextBox tbxPSW1;
    protected RequiredFieldValidator RequiredFieldValidator2;
    protected HtmlTableRow trShow2;
    protected TextBox tbxPSW2;
    protected RequiredFieldValidator RequiredFieldValidator3;
    protected HtmlTableRow trShow3;
    protected Button btnOK;
    protected Button btnCancel;
    protected HtmlTableRow trShow4;
    protected HtmlForm form1;

    protected void Page_Load(object sender, EventArgs e)
    {
        // Runs only on the first request, so button postbacks do not reset the caption or row
        // visibility.
        if (!IsPostBack)
        {
            lblCaption.Text = "修改密码";
            if (Request.QueryString["pas"] == null)
            {
                lbOK.Visible = true;
                trShow1.Visible = false;
                trShow2.Visible = false;
                trShow3.Visible = false;
                trShow4.Visible = false;
            }
            else
            {
                if (Request.QueryString["pas"].ToString() == "repassword")
                {
                    lbOK.Visible = false;
                }
            }
        }
    }

    protected void btnCancel_Click(object sender, EventArgs e)
    {
        Response.Redirect("index.aspx");
    }

    protected void btnOK_Click(object sender, EventArgs e)
    {
        // Returns before any database call, so a mismatch never queries or updates.
        if (tbxPSW1.Text != tbxPSW2.Text)
        {
            EvviTro.prg.ShowMSG(this.Page, "确认密码不正确，请重新输入。");
            return;
        }
        string strUserName = tbxUserName.Text;
        // Doubling single quotes keeps a name such as O'Neil inside the SQL literal as O''Neil.
        string strSQL = string.Format("SELECT * FROM [TestUser] WHERE [UserNo]='{0}'", strUserName.Replace("'", "''"));
        DataTable dtblUserInfo = EvviTro.Userdb.CreateDataTable(strSQL);
        if (dtblUserInfo.Rows.Count > 0)
        {
            // Uses the same escaped user number as the lookup, and stores the md5 result rather
            // than the typed text.
            strSQL = string.Format("UPDATE [TestUser] SET [UserPSW]='{0}' WHERE [UserNo]='{1}'", EvviTro.prg.md5(tbxPSW1.Text), strUserName.Replace("'", "''"));
            EvviTro.Userdb.ExecuteSQL(strSQL);
            EvviTro.prg.ShowMSG(this.Page, "修改密码成功！");
        }
        else
        {
            EvviTro.prg.ShowMSG(this.Page, "本用户名不存在，请重新输入！");
        }
    }
}
