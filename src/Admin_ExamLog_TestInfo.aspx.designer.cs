

public partial class Admin_ExamLog_TestInfo {

    protected global::System.Web.UI.WebControls.Label lblExamName;

    protected global::System.Web.UI.HtmlControls.HtmlTable tblTest;

}
