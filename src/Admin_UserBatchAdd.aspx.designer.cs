

/// <summary>
/// Admin_UserBatchAdd 类。
/// </summary>
/// <remarks>
/// 自动生成的类。
/// </remarks>
public partial class Admin_UserBatchAdd {

    protected global::System.Web.UI.HtmlControls.HtmlForm form1;

    protected global::System.Web.UI.WebControls.TextBox tbxData;

    protected global::System.Web.UI.WebControls.TextBox tbxOK;

    protected global::System.Web.UI.WebControls.TextBox tbxBad;

    protected global::System.Web.UI.WebControls.FileUpload fileup;
}
