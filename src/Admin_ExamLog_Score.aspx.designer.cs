public partial class Admin_ExamLog_Score {
    
    protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    
    protected global::System.Web.UI.WebControls.Label lblCption;
    
    protected global::System.Web.UI.WebControls.DropDownList ddlOrderBy;
    
    protected global::System.Web.UI.WebControls.RadioButton rdAsc;
    
    protected global::System.Web.UI.WebControls.TextBox txbJGX;
    
    protected global::System.Web.UI.HtmlControls.HtmlTable tblTest;
    
    protected global::System.Web.UI.WebControls.Literal lt_MultiPage;
}
