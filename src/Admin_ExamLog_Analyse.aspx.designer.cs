public partial class Admin_ExamLog_Analyse {
    
    protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    
    protected global::System.Web.UI.WebControls.Label lblCption;
    
    protected global::System.Web.UI.WebControls.TextBox txbJGX;
    
    protected global::System.Web.UI.WebControls.Button btnExportToWord;
    
    protected global::System.Web.UI.HtmlControls.HtmlTable tblTest;
}
