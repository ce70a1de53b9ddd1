/*
 * On the first request, reads TKID and TKName from the query string, copies them into two text
 * boxes and binds the rptSource repeater to every Source row. It also points the Top control's two
 * links at index.aspx and at Menu.aspx, which carries the same TKID and TKName.
 */
using System;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace EvviTro
{
	/// <summary>
	///SourceMenu 的摘要说明。
	/// </summary>
	public class SourceMenu : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.Repeater rptTK;
		protected System.Web.UI.WebControls.Panel Panel1;
		protected Top Top;
		protected System.Web.UI.WebControls.Repeater rptSource;
		protected System.Web.UI.HtmlControls.HtmlForm Form1;
		protected Bottom Bottom;
		protected System.Web.UI.WebControls.TextBox tbxTKName;
		protected System.Web.UI.WebControls.TextBox tbxTKID;

		protected void Page_Load(object sender, System.EventArgs e)
		{
			if (!IsPostBack)
			{
				int TKID = Convert.ToInt32(Request.QueryString["TKID"].ToString());
				string TKName = Request.QueryString["TKName"].ToString();
				tbxTKName.Text = TKName;
				tbxTKID.Text = TKID.ToString();
				Bind_rptSource(TKID);
				// This local shadows the Top field and is found by control ID.
				Top Top = (Top)this.FindControl("Top");
				Top.SetTK("返回首页", "index.aspx");
				// For TKID 5 and TKName "A", the link is Menu.aspx?TKID=5&TKName=A; the name is
				// inserted as read from the query string.
				Top.SetTrain("主菜单", string.Format("Menu.aspx?TKID={0}&TKName={1}", TKID, TKName));
			}
		}

		#region Web 窗体设计器生成的代码
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: 该调用是 ASP.NET Web 窗体设计器所必需的。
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

		/// <summary>
		///取得来源绑定数据
		/// </summary>
		private void Bind_rptSource(int TKID)
		{
			// No filter is applied, so every Source row is bound; TKID only goes through to
			// db.CreateDataTable.
			string SQL = "Select Srcid,Source FROM Source";
			DataTable dt = db.CreateDataTable(SQL, TKID);
			rptSource.DataSource = dt.DefaultView;
			rptSource.DataBind();
		}
	}
}
