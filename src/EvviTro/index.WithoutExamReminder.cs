/*
 * Gates the index page behind a login when the first UserSetting row says train tests need one,
 * sending sessions without a UserID to Login.aspx. On the first request only, it picks the banner
 * image and intro text from the ShowCopyright app setting and AppInfo.IsReg(). The page also
 * exposes typed accessors for the current application instance and profile.
 */
namespace EvviTro
{
    using System;
    using System.Data;

    public partial class index : System.Web.UI.Page
    {
        private int FTKID;

        protected void Page_Load(object sender, EventArgs e)
        {
            string commandText = "SELECT IsTrainTestNeedLogin FROM UserSetting";
            DataTable table = Userdb.CreateDataTable(commandText);
            // Reads only the first row, so UserSetting must hold at least one. bool.Parse throws
            // unless the stored text parses as "True" or "False", in any letter case.
            if (bool.Parse(table.Rows[0]["IsTrainTestNeedLogin"].ToString()) && (base.Session["UserID"] == null))
            {
                base.Response.Redirect("Login.aspx");
            }
            // Postbacks skip this setup.
            if (!this.IsPostBack)
            {
                AppInfo.InitTheLocalSelect();
                string str2 = System.Configuration.ConfigurationSettings.AppSettings["ShowCopyright"];
                // Exact, case-sensitive match. A missing key yields null, and any value other than
                // "TRUE" takes the else branch.
                if (str2 == "TRUE")
                {
                    // Registered installs leave imgLogo unchanged in this branch.
                    if (!AppInfo.IsReg())
                    {
                        imgLogo.ImageUrl = "~/image/img/banner_03.gif";
                    }
                    Literal1.Text = "《医学学习考试系统》是为医院、医学院校、医疗管理部门、医疗培训机构进行人员测评、考核、职称晋升考试量身定做的无纸化在线考试系统。<a href='http://www.exam-vendor.example' target='_parent'  style='color:#FF0000'>详情点击</a><hr style=' border-color:#FFFFFF; border-bottom-color:#999999; border-style:dotted;border-width:1px' />联系地址：示例软件科技有限公司<br />联系电话：000-00000000、00000001<br />网&nbsp;&nbsp;址：www.exam-vendor.example<br />电子信箱：info@exam-vendor.example<br />Copyright &copy; 2004-2008 <a href='http://www.exam-vendor.example' target='_parent'  style='color:#1085d0'>示例软件科技有限公司</a> All Rights Reserved.<br />";
                }
                else
                {
                    if (!AppInfo.IsReg())
                    {
                        imgLogo.ImageUrl = "~/image/img/banner_13.gif";
                    }
                    else
                    {
                        imgLogo.ImageUrl = "~/image/img/banner_13_reg.gif";
                    }
                    Literal1.Text = "《医学学习考试系统》是为医院、医学院校、医疗管理部门、医疗培训机构进行人员测评、考核、职称晋升考试量身定做的无纸化在线考试系统。";
                }
            }
        }

        /// <summary>
        /// InitializeComponent runs before base.OnInit, which raises the Init event.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            this.InitializeComponent();
            base.OnInit(e);
        }

        private void InitializeComponent()
        {
        }

        protected ASP.global_asax ApplicationInstance
        {
            get
            {
                // A direct cast, which throws InvalidCastException if the running instance is
                // another type.
                return (ASP.global_asax) this.Context.ApplicationInstance;
            }
        }

        protected System.Web.Profile.DefaultProfile Profile
        {
            get
            {
                return (System.Web.Profile.DefaultProfile) this.Context.Profile;
            }
        }
    }
}
