/// <summary>
/// Admin_ConfirmDialog 类。
/// </summary>
/// <remarks>
/// 自动生成的类。
/// </remarks>
public partial class Admin_ConfirmDialog {
        
    protected global::System.Web.UI.WebControls.TextBox tbxUrl;
}
