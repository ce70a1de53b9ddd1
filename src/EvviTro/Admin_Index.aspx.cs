/*
 * Builds the admin frameset on first load, with a left menu frame chosen by the user's power level
 * and a main frame showing Admin_Main.aspx. Users without a UserID in session are sent to the
 * login page. A ControlDatabase query value swaps in a full-width frameset that shows only the
 * Admin_Left menu. On postback nothing here runs.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

namespace EvviTro
{
    public partial class Admin_Index : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {

            if (!IsPostBack)
            {
                AppInfo.InitTheSelect();
                if (Session["UserID"] == null)
                    Response.Redirect("Admin_Login.aspx");
                string leftPageURL = "Admin_Left.aspx";

                #region 检查用户权限，按权限选择左侧菜单页面：超级管理员1、课程负责人3、比赛教师4，权限5和6使用相同页面
                // Without a UserPower value the default Admin_Left.aspx stays. An unlisted value
                // such as "2" throws instead of falling back.
                if (Session["UserPower"] != null)
                {

                    string userPower = Session["UserPower"].ToString().Trim();
                    switch (userPower)
                    {
                        case "1":
                            leftPageURL = "Admin_Left.aspx";
                            break;
                        case "3":
                            leftPageURL = "Admin_Left_CT.aspx";
                            break;
                        case "4":
                            leftPageURL = "Admin_Left_KSCT.aspx";
                            break;
                        case "5":
                            leftPageURL = "Admin_Left_LD.aspx";
                            break;
                        case "6":
                            leftPageURL = "Admin_Left_LD.aspx";
                            break;
                        default:
                            throw (new Exception(string.Format("用户权限[{0}]暂无处理方式，请与作者联系！", userPower)));
                    }
                }

                #endregion

                #region 处理导入数据库操作

                // This check runs after the power switch, so an unlisted power still throws here.
                // The frame src is fixed to Admin_Left.aspx whatever the power, and cols='100%,*'
                // gives that left frame the whole width.
                if (Request.QueryString["ControlDatabase"] != null && Request.QueryString["ControlDatabase"].ToString() == "ControlDatabaseSqlInput")
                {
                    leftPageURL += "?ControlDatabase=ControlDatabaseSqlInput";
                    ltrFromeSet.Text = "<frameset id='frame' runat='server' cols='100%,*' frameborder='NO' border='0' framespacing='0' rows='*'>"
                        + "<frame name='leftFrame' scrolling='auto' style='overflow-y:hidden;' noresize src='Admin_Left.aspx?ControlDatabase=ControlDatabaseSqlInput' marginwidth='0' marginheight='0'>"
                        + "<frame name='main' src='Admin_Main.aspx' scrolling='AUTO' NORESIZE frameborder='0' marginwidth='10' marginheight='10' border='no'>"
                        + "</frameset>";
                    // Returning skips the default frameset below, which would otherwise overwrite
                    // this one.
                    return;
                }


                #endregion

                // The left frame is 200 pixels wide and {0} takes the chosen menu page; for
                // example, power "4" gives src='Admin_Left_KSCT.aspx'.
                this.ltrFromeSet.Text = string.Format("<frameset id='frame' runat='server' cols='200,*' frameborder='NO' border='0' framespacing='0' rows='*'>"
                  + "<frame name='leftFrame' scrolling='auto' style='overflow-y:hidden;' noresize src='{0}' marginwidth='0' marginheight='0'>"
                  + "<frame name='main' src='Admin_Main.aspx' scrolling='AUTO' NORESIZE frameborder='0' marginwidth='10' marginheight='10' border='no'>"
                  + "</frameset>", leftPageURL);
            }

        }
    }
}
