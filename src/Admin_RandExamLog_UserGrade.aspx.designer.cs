
public partial class Admin_RandExamLog_UserGrade {
    
    protected global::System.Web.UI.WebControls.Label lblUserName;
    
    protected global::System.Web.UI.WebControls.GridView grvTest;
}
