/// <summary>
/// Admin_About 类。
/// </summary>
/// <remarks>
/// 自动生成的类。
/// </remarks>
public partial class Admin_About {
        
    protected global::System.Web.UI.WebControls.Label lblAppName;
        
    protected global::System.Web.UI.WebControls.Label lblCompany;
        
    protected global::System.Web.UI.WebControls.Label lblTel;
        
    protected global::System.Web.UI.WebControls.Label lblQQ;
        
    protected global::System.Web.UI.WebControls.Literal ltEmail;
        
    protected global::System.Web.UI.WebControls.Literal ltHomePage;
}
