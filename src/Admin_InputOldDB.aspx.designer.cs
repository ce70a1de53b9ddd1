public partial class Admin_InputOldDB {
    
    protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    
    protected global::System.Web.UI.WebControls.FileUpload FileUpload2;
}
