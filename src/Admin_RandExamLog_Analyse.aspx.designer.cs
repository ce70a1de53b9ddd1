
public partial class Admin_RandExamLog_Analyse {
    
    protected global::System.Web.UI.WebControls.Label lblCption;
    
    protected global::System.Web.UI.WebControls.TextBox txbJGX;
    
    protected global::System.Web.UI.WebControls.Button btnExportToWord;
    
    protected global::System.Web.UI.HtmlControls.HtmlTable tblTest;
}
