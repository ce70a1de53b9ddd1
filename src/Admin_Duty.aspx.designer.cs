

/// <summary>
/// Admin_Duty 类。
/// </summary>
/// <remarks>
/// 自动生成的类。
/// </remarks>
public partial class Admin_Duty {

    protected global::System.Web.UI.HtmlControls.HtmlForm form1;

    protected global::System.Web.UI.WebControls.TextBox tbxDuty;

    protected global::System.Web.UI.WebControls.TextBox tbxSortID;

    protected global::System.Web.UI.WebControls.FileUpload fileup;
}
