

public partial class Admin_ExamLog_Test {

    protected global::System.Web.UI.WebControls.Label lblExamName;

    protected global::System.Web.UI.HtmlControls.HtmlTable tblTest;

    protected global::System.Web.UI.WebControls.Literal lt_MultiPage;

}
