public partial class AllExam {
    
    protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    
    protected global::System.Web.UI.HtmlControls.HtmlTable tblTest;
    
    protected global::System.Web.UI.WebControls.Literal ltMsg;
    
    protected global::System.Web.UI.WebControls.Button btnBack;
}
