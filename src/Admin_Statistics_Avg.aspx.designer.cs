public partial class Admin_Statistics_Avg {
    
    protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    
    protected global::System.Web.UI.WebControls.DropDownList ddlOffice;
    
    protected global::System.Web.UI.WebControls.DropDownList ddlUserKind;
    
    protected global::System.Web.UI.WebControls.TextBox tbxStartTime;
    
    protected global::System.Web.UI.WebControls.TextBox tbxEndTime;
    
    protected global::System.Web.UI.WebControls.RadioButtonList rdBtnlExam;
    
    protected global::System.Web.UI.HtmlControls.HtmlTable tabbtn;
    
    protected global::System.Web.UI.HtmlControls.HtmlTable tblUser;
}
