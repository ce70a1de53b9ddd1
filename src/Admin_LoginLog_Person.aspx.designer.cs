public partial class Admin_LoginLog_Person {
    
    protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    
    protected global::System.Web.UI.WebControls.GridView gvList;
}
