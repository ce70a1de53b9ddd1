

/// <summary>
/// Admin_UserKind_Manage 类。
/// </summary>
/// <remarks>
/// 自动生成的类。
/// </remarks>
public partial class Admin_UserKind_Manage {

    protected global::System.Web.UI.HtmlControls.HtmlForm form1;

    protected global::System.Web.UI.WebControls.SqlDataSource dsUserKind;

    protected global::System.Web.UI.WebControls.GridView grvUserKind;

    protected global::System.Web.UI.WebControls.Label lblErr;
}
