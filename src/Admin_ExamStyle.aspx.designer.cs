

public partial class Admin_ExamStyle {

    protected global::System.Web.UI.WebControls.GridView grvStyle;

}
