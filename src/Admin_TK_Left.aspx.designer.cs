public partial class Admin_TK_Left {
    protected global::System.Web.UI.WebControls.Literal ltMenu;
}
