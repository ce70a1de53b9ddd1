public partial class Admin_Score {
    protected global::System.Web.UI.WebControls.Label lblTKName;
    protected global::System.Web.UI.WebControls.GridView grvStyle;
}
