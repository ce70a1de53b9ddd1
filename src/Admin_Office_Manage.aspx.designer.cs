

/// <summary>
/// Admin_Office_Manage 类。
/// </summary>
/// <remarks>
/// 自动生成的类。
/// </remarks>
public partial class Admin_Office_Manage {

    protected global::System.Web.UI.HtmlControls.HtmlForm form1;

    protected global::System.Web.UI.WebControls.SqlDataSource dsOffice;

    protected global::System.Web.UI.WebControls.GridView grvOffice;

    protected global::System.Web.UI.WebControls.Label lblErr;
}
