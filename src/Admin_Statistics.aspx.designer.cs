public partial class Admin_Statistics {
    
    protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    
    protected global::System.Web.UI.WebControls.TextBox tbxUserNo;
    
    protected global::System.Web.UI.WebControls.TextBox tbxUserName;
    
    protected global::System.Web.UI.WebControls.TextBox tbxAddUser;
    
    protected global::System.Web.UI.WebControls.DropDownList ddlOffice;
    
    protected global::System.Web.UI.WebControls.DropDownList ddlUserKind;
    
    protected global::System.Web.UI.WebControls.TextBox tbxStartTime;
    
    protected global::System.Web.UI.WebControls.TextBox tbxEndTime;
    
    protected global::System.Web.UI.WebControls.RadioButtonList rdBtnlExam;
    
    protected global::System.Web.UI.HtmlControls.HtmlTable tabbtn;
    
    protected global::System.Web.UI.HtmlControls.HtmlTable tblUser;
}
