
public partial class Admin_RandExamLog_UserReply {
    
    protected global::System.Web.UI.WebControls.Label lblUserName;
    
    protected global::System.Web.UI.HtmlControls.HtmlTable tblTest;
    
    protected global::System.Web.UI.WebControls.Literal lt_MultiPage;
}
