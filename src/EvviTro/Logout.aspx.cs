/*
 * On the first request, logs the current user out by removing them from Online and ending the
 * session, then sends the browser to index.aspx.
 */
namespace EvviTro {
    using System;
    using System.Web;
    using System.Web.Caching;
    using System.Web.Profile;
    using System.Web.Security;
    using System.Web.SessionState;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;
    using System.Web.UI.WebControls.WebParts;
    
    public partial class logout : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState {
        
        protected System.Web.UI.HtmlControls.HtmlForm Form1;
        
        protected new DefaultProfile Profile {
            get {
                return ((DefaultProfile)(this.Context.Profile));
            }
        }
        
        protected new ASP.global_asax ApplicationInstance {
            get {
                return ((ASP.global_asax)(this.Context.ApplicationInstance));
            }
        }
        
        protected void Page_Load(object sender, System.EventArgs e) {
            if (!IsPostBack) {
                // A missing UserID skips the cleanup, but the redirect still runs.
                if ((Session["UserID"] != null)) {
                    int userId =
                            System.Convert.ToInt32(Session["UserID"].ToString());
                    Online.Del(userId);
                    // Abandon takes effect at the end of the request, so the current session
                    // object is still usable and its keys are cleared here as well.
                    Session.Abandon();
                    Session["UserID"] = null;
                    Session["UserName"] = null;
                    Session["UserPower"] = null;
                    Session["PowerDetail"] = null;                   
                }
                this.Response.Redirect("index.aspx");
            }
        }
        
        /// <summary>
        /// InitializeComponent is empty, so this override only passes initialization on to the base
        /// page.
        /// </summary>
        protected override void OnInit(EventArgs e) {
            InitializeComponent();
            base.OnInit(e);
        }
        
        private void InitializeComponent() {                       
        }
    }
}
