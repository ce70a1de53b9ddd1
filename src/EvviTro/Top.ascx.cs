/*
 * Header user control that, on first load, picks the header style from the ShowCopyright setting.
 * It also writes the logged-in user's details from session values and points the login link at
 * either login or logout. The hosting page calls the Set methods to reveal and fill the trail of
 * bank, training, source, subject and chapter links with a caption and URL each.
 */
using System;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.SQLite;
namespace EvviTro
{
	/// <summary>
	///		Top 的摘要说明。
	/// </summary>
	public class Top : System.Web.UI.UserControl
	{
		protected Literal ltrUserInfo;
		protected HyperLink hplLogin;
		protected HtmlGenericControl divv;
		protected HyperLink hplTK;
		protected Label lblTrain;
		protected HyperLink hplTrain;
		protected Label lblSource;
		protected HyperLink hplSource;
		protected Label lblSubject;
		protected HyperLink hplSubject;
		protected Label lblChapter;
		protected HyperLink hplChapter;
		protected global::RefreshOutTime RefreshOutTime1;
		protected Label lblSource1;
		protected HyperLink hplTest;
		protected Label lblTest;

		protected void Page_Load(object sender, System.EventArgs e)
		{
			// 在此处放置用户代码以初始化页面
			if (!IsPostBack)
			{
                //取得是否显示版权信息标志
                string sShowCopyright=System.Configuration.ConfigurationSettings.AppSettings["ShowCopyright"];
                // The comparison is exact, so a missing setting or a different case such as "true"
                // also gets the head1 class.
                if (sShowCopyright != "TRUE")
                {
                    divv.Attributes.Add("class","head1");
                }
                    
                //判断是否已登录
                AppInfo.IsReg();
				// UserID alone decides logged in or not; the detail fields below are each
				// optional.
				if (Session["UserID"] == null)
				{
                    ltrUserInfo.Text = "<span>未登录</span>&nbsp;&nbsp;";
				}
				else
				{
                    // Each present field is HTML-encoded and appended. For example, UserNo 7 and
                    // UserName A with nothing else gives 编号:<span>7</span>&nbsp;姓名:<span>A</span>
                    // followed by a full-width space.
                    string UserInfo = "";
					if(Session["UserNo"]!=null)
					{
                        UserInfo=UserInfo+"编号:<span>" + HttpUtility.HtmlEncode(Session["UserNo"].ToString())+"</span>";
					}

					if(Session["UserName"]!=null)
					{
                        UserInfo = UserInfo + "&nbsp;姓名:<span>" + HttpUtility.HtmlEncode(Session["UserName"].ToString()) + "</span>";
					}

					if(Session["Duty"]!=null)
					{
                        UserInfo = UserInfo + "&nbsp;职称:<span>" + HttpUtility.HtmlEncode(Session["Duty"].ToString()) + "</span>";
					}

					if(Session["Office"]!=null)
					{
                        UserInfo = UserInfo + "&nbsp;科室:<span>" + HttpUtility.HtmlEncode(Session["Office"].ToString()) + "</span>";
					}

					if(Session["Userkind"]!=null)
					{
                        UserInfo = UserInfo + "&nbsp;用户类别或单位:<span>" + HttpUtility.HtmlEncode(Session["Userkind"].ToString()) + "</span>";
					}

					ltrUserInfo.Text = UserInfo+"　";
				}

				// 个性化登录链接
				if (Session["UserName"] != null)
				{
					hplLogin.Text = "退出系统"; 
					hplLogin.NavigateUrl = "Logout.aspx";
				}
				else
				{
					hplLogin.Text = "用户登录"; 
					hplLogin.NavigateUrl = "Login.aspx";
				}

			}
		}

		#region Web 窗体设计器生成的代码
		/// <summary>
		/// InitializeComponent runs before base.OnInit, so anything it wires up is in place before
		/// the base init handling.
		/// </summary>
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

		public void ShowLogin()
		{
		}

		/// <summary>
		/// Unlike the other Set methods there is no separator label to reveal here, only the link
		/// itself.
		/// </summary>
		public void SetTK(string Caption,string Link)
		{
			hplTK.Visible=true;
			hplTK.Text=Caption;
			hplTK.NavigateUrl=Link;
		}
		/// <summary>
		/// Shows the label and link together and sets the caption and URL; the later Set methods
		/// follow the same pattern for their own label and link pair.
		/// </summary>
		public void SetTrain(string Caption,string Link)
		{
			lblTrain.Visible=true;
			hplTrain.Visible=true;
			hplTrain.Text=Caption;
			hplTrain.NavigateUrl=Link;
		}
		public void SetSource(string Caption,string Link)
		{
			lblSource.Visible=true;
			hplSource.Visible=true;
			hplSource.Text=Caption;
			hplSource.NavigateUrl=Link;
		}
		public void SetSubject(string Caption,string Link)
		{
			lblSubject.Visible=true;
			hplSubject.Visible=true;
			hplSubject.Text=Caption;
			hplSubject.NavigateUrl=Link;
		}
		public void SetChapter(string Caption,string Link)
		{
			lblChapter.Visible=true;
			hplChapter.Visible=true;
			hplChapter.Text=Caption;
			hplChapter.NavigateUrl=Link;
		}
    }

}
