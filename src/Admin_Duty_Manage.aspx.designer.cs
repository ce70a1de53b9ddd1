

/// <summary>
/// Admin_Duty_Manage 类。
/// </summary>
/// <remarks>
/// 自动生成的类。
/// </remarks>
public partial class Admin_Duty_Manage {

    protected global::System.Web.UI.HtmlControls.HtmlForm form1;

    protected global::System.Web.UI.WebControls.SqlDataSource dsDuty;

    protected global::System.Web.UI.WebControls.GridView grvDuty;

    protected global::System.Web.UI.WebControls.Label lblErr;
}
