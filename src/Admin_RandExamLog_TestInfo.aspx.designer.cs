public partial class Admin_RandExamLog_TestInfo {
    protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    protected global::System.Web.UI.WebControls.Label lblExamName;
    protected global::System.Web.UI.HtmlControls.HtmlTable tblTest;
    protected global::System.Web.UI.WebControls.Button btnRefresh;
    protected global::System.Web.UI.WebControls.Button btnBack;
}
