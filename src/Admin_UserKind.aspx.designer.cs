

/// <summary>
/// Admin_UserKind 类。
/// </summary>
/// <remarks>
/// 自动生成的类。
/// </remarks>
public partial class Admin_UserKind {

    protected global::System.Web.UI.HtmlControls.HtmlForm form1;

    protected global::System.Web.UI.WebControls.TextBox tbxUserKind;

    protected global::System.Web.UI.WebControls.TextBox tbxSortID;

    protected global::System.Web.UI.WebControls.FileUpload fileup;
}
