public partial class Admin_ExamLog_UserGrade {
    
    protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    
    protected global::System.Web.UI.WebControls.Label lblUserName;
    
    protected global::System.Web.UI.WebControls.GridView grvTest;
}
