/*
 * Lists the question banks of one class in a repeater, laid out three per table row. On every
 * request it first reads the IsTrainTestNeedLogin flag from the first UserSetting row, and
 * redirects to index.aspx when the flag is set and no UserID is in session. Only on first load
 * does it bind the TK rows for the TKClassID query value, ordered by SortID. The ItemDataBound
 * handler uses the iCol counter, reset before each bind, to emit row breaks.
 */
using System;
using System.Data;
using System.Data.SQLite;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

namespace EvviTro
{
    /// <summary>
    /// TK 的摘要说明。
    /// </summary>
    public class TK : System.Web.UI.Page
    {
        protected Top Top;
        protected Repeater rptTK;
        protected HtmlForm Form1;
        protected Bottom Bottom;
        protected HyperLink HyperLink1;

        protected void Page_Load(object sender, EventArgs e)
        {
            // 在此处放置用户代码以初始化页面
            string QueryString = "SELECT IsTrainTestNeedLogin FROM UserSetting";
            DataTable Users = Userdb.CreateDataTable(QueryString);
            // bool.Parse accepts only True or False text, in any case; any other value throws.
            bool IsTrainTestNeedLogin = bool.Parse(Users.Rows[0]["IsTrainTestNeedLogin"].ToString());
            if (IsTrainTestNeedLogin && Session["UserID"] == null)
            {
                // Response.Redirect with one argument ends the response, so the rest of Page_Load
                // does not run.
                Response.Redirect("index.aspx");
            }
            if (!this.IsPostBack)
            {
                int TKClassID = Convert.ToInt32(Request.QueryString["TKClassID"].ToString());

                this.Bind_rptTK(TKClassID);

                Top T = (Top)this.FindControl("Top");
                T.SetTK("返回首页", "index.aspx");
            }
        }
        private int iCol;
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
            this.rptTK.ItemDataBound += new System.Web.UI.WebControls.RepeaterItemEventHandler(this.rptTK_ItemDataBound);
        }
        #endregion

        #region Bind_rptTK????
        private void Bind_rptTK(int TKClassID)
        {
            string QueryString = "Select TKID,TKName,SortID FROM TK WHERE TKClassID={0} ORDER BY SortID";
            QueryString = string.Format(QueryString, TKClassID);
            DataTable TKTable = Userdb.CreateDataTable(QueryString);
            this.rptTK.DataSource = TKTable.DefaultView;
            // The counter must be reset before DataBind, since the handler reads it for every
            // bound item.
            iCol = 0;
            this.rptTK.DataBind();
        }
        #endregion

        private void rptTK_ItemDataBound(object sender, System.Web.UI.WebControls.RepeaterItemEventArgs e)
        {
            //单数个[三个]则换行
            if ((iCol % 3) == 0)
            {
                e.Item.Controls.Add(new LiteralControl("</tr><tr>"));
            }

            iCol++;
        }
    }
}
