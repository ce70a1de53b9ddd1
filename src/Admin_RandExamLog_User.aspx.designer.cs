
public partial class Admin_RandExamLog_User {
    
    protected global::System.Web.UI.WebControls.Label lblExamName;
    
    protected global::System.Web.UI.WebControls.TextBox txbUserNO;
    
    protected global::System.Web.UI.WebControls.TextBox txbUserName;
    
    protected global::System.Web.UI.WebControls.DropDownList ddlDuty;
    
    protected global::System.Web.UI.WebControls.DropDownList ddlOffice;
    
    protected global::System.Web.UI.WebControls.DropDownList ddlUserKind;
    
    protected global::System.Web.UI.WebControls.RadioButtonList rblAction;
    
    protected global::System.Web.UI.HtmlControls.HtmlTable tblTest;
    
    protected global::System.Web.UI.WebControls.Literal lt_MultiPage;
}
