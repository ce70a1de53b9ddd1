public partial class Admin_ShowTKTestCount {
    protected global::System.Web.UI.HtmlControls.HtmlTable tableTestCount;
    protected global::System.Web.UI.WebControls.Label lblAllTestCount;
}
