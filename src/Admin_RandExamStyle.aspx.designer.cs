public partial class Admin_RandExamStyle {
    protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    protected global::System.Web.UI.WebControls.GridView grvStyle;
}
