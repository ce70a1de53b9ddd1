public partial class Admin_UserTestDbBackup {
    
    protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    
    protected global::System.Web.UI.WebControls.FileUpload fileAll;
}
