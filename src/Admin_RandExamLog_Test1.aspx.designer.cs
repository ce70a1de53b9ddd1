public partial class Admin_RandExamLog_Test1 {
    protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    protected global::System.Web.UI.WebControls.Label lblExamName;
    protected global::System.Web.UI.HtmlControls.HtmlTable tblTest;
    protected global::System.Web.UI.WebControls.Button btnAdd;
    protected global::System.Web.UI.WebControls.Button btnDelTest;
    protected global::System.Web.UI.WebControls.Button btnDelAllTest;
    protected global::System.Web.UI.WebControls.Button btnTestInfo;
    protected global::System.Web.UI.WebControls.Literal lt_MultiPage;
}
