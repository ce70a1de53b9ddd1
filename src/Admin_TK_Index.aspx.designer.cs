public partial class Admin_TK_Index {
    protected global::System.Web.UI.WebControls.Literal ltlTitle;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl frame;
}
