public partial class Admin_RandExamLog {
    protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    protected global::System.Web.UI.WebControls.Label lblCaption;
    protected global::System.Web.UI.WebControls.TextBox txbExamName;
    protected global::System.Web.UI.WebControls.TextBox txbExamStartTime;
    protected global::System.Web.UI.WebControls.TextBox txbExamEndTime;
    protected global::System.Web.UI.WebControls.TextBox txbExamMinutes;
    protected global::System.Web.UI.WebControls.CheckBox cbIsOpenScore;
    protected global::System.Web.UI.WebControls.CheckBox cbIsViewDetailTest;
    protected global::System.Web.UI.WebControls.CheckBox cbIsExamLimitIP;
    protected global::System.Web.UI.WebControls.TextBox txbExamLimitIP;
    protected global::System.Web.UI.WebControls.TextBox txbReadMe;
    protected global::System.Web.UI.WebControls.Button btnOK;
    protected global::System.Web.UI.WebControls.Button btnBack;
}
