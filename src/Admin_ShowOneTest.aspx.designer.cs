public partial class Admin_ShowOneTest {
    protected global::System.Web.UI.WebControls.Literal lt_Test;
}
