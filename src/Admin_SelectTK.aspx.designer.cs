public partial class Admin_SelectTK {
    protected global::System.Web.UI.WebControls.RadioButtonList rblFilter;
    protected global::System.Web.UI.WebControls.RadioButtonList rblTK;
}
