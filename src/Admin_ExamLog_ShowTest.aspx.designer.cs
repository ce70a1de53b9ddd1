public partial class Admin_ExamLog_ShowTest {
    
    protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    
    protected global::System.Web.UI.HtmlControls.HtmlTable tbSelect;
    
    protected global::System.Web.UI.WebControls.RadioButtonList rdBtnLines;
    
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl divButton;
    
    protected global::System.Web.UI.WebControls.Literal ltlBack;
    
    protected global::System.Web.UI.HtmlControls.HtmlTable tblTest;
    
    protected global::System.Web.UI.WebControls.Label lblCaption;
    
    protected global::System.Web.UI.WebControls.Literal ltName;
    
    protected global::System.Web.UI.WebControls.Literal ltTest;
}
