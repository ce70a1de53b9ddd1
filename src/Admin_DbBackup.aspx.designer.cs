public partial class Admin_DbBackup {
    
    protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    
    protected global::System.Web.UI.WebControls.FileUpload fileAll;
    
    protected global::System.Web.UI.WebControls.Button btnReAll;
}
