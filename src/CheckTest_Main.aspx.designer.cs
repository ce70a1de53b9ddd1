public partial class CheckTest_Main {
    protected global::System.Web.UI.WebControls.Table tblAllTest;
}
