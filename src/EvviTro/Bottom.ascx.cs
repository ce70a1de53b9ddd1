/*
 * Page footer control that refreshes online-user tracking on every load and, on the first load
 * only, shows the online count and a login or logout link chosen by the session.
 */
namespace EvviTro
{
    using System;
    using System.Web;
    using System.Web.Security;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.Web.UI.WebControls.WebParts;
    using System.Web.UI.HtmlControls;

    public partial class Bottom : System.Web.UI.UserControl
    {
        #region Web 窗体设计器生成的代码
        override protected void OnInit(EventArgs e)
        {
            //
            // CODEGEN: 该调用是 ASP.NET Web 窗体设计器所必需的。
            //
            InitializeComponent();
            // Designer setup runs before the base OnInit raises the Init event.
            base.OnInit(e);
        }

        /// <summary>
        /// 设计器支持所需的方法 - 不要使用代码编辑器修改
        /// 此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
        }
        #endregion

        protected void Page_Load(object sender, System.EventArgs e)
        {
            // Runs on every load, postbacks included.
            Online.HtmlRefresh();

            // 下面这段代码负责在第一次加载页面时执行一些必要操作
            if (!this.IsPostBack)
            {
                // Application["UserCount"] is read right after this call.
                Online.SetUserCount();
                lblUserCount.Text = "在线人数:" + Application["UserCount"].ToString();
                // A UserName in the session means someone is logged in, so the link offers logout;
                // otherwise it points to the login page, index.aspx.
                if (Session["UserName"] != null)
                {
                    hplLogin.Text = "退出系统";
                    hplLogin.NavigateUrl = "Logout.aspx";
                }
                else
                {
                    hplLogin.Text = "用户登录";
                    hplLogin.NavigateUrl = "index.aspx";
                }
            }
        }
    }
}
