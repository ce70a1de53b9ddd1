/*
 * Builds the entry menu for one question bank on first load. It reads TKID and TKName from the
 * query string and points the image link and the text link of each of three entries (the
 * SourceMenu, RandTest and AllExam pages) at that page, with both values appended. It also sets
 * the header's back link to the home page.
 */
using System;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace EvviTro
{
    /// <summary>
    /// 普通记数程序测试主菜单
    /// </summary>
    public class Menu : System.Web.UI.Page
    {
        protected Top Top;
        protected HyperLink imgTrain_SourceMenu;
        protected HyperLink lnkTrain_SourceMenu;
        protected HyperLink imgRandTest;
        protected HyperLink lnkRandTest;
        protected HyperLink imgExam;
        protected HyperLink lnkExam;
        protected HtmlForm Form1;
        protected Bottom Bottom;

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                // TKID must be present and must be an integer. A missing key throws
                // NullReferenceException at ToString, and non-numeric text throws FormatException.
                // For example, TKID=5 and TKName=Anatomy produce
                // SourceMenu.aspx?TKID=5&TKName=Anatomy.
                int TKID = Convert.ToInt32(Request.QueryString["TKID"].ToString());
                string TKName = Request.QueryString["TKName"].ToString();

                //超链接标签1
                imgTrain_SourceMenu.NavigateUrl = string.Format("SourceMenu.aspx?TKID={0}&TKName={1}", TKID, TKName);
                lnkTrain_SourceMenu.NavigateUrl = string.Format("SourceMenu.aspx?TKID={0}&TKName={1}", TKID, TKName);

                imgRandTest.NavigateUrl = string.Format("RandTest.aspx?TKID={0}&TKName={1}", TKID, TKName);
                lnkRandTest.NavigateUrl = string.Format("RandTest.aspx?TKID={0}&TKName={1}", TKID, TKName);


                imgExam.NavigateUrl = string.Format("AllExam.aspx?TKID={0}&TKName={1}", TKID, TKName);
                lnkExam.NavigateUrl = string.Format("AllExam.aspx?TKID={0}&TKName={1}", TKID, TKName);

                // FindControl looks up the header control by its ID, and the cast assumes that
                // control is a Top.
                Top T = (Top)this.FindControl("Top");
                T.SetTK("返回首页", "index.aspx");
            }
        }
        #region Web 窗体设计器生成的代码
        override protected void OnInit(EventArgs e)
        {
            //
            // CODEGEN：该调用是 ASP.NET Web 窗体设计器所必需的。
            //
            InitializeComponent();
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
    }
}
