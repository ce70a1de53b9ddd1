

public partial class Admin_ExamLog_ShowAllTest {

    protected global::System.Web.UI.WebControls.Label lblCaption;

    protected global::System.Web.UI.HtmlControls.HtmlTable tblTest;

}
