public partial class Admin_UserSetting {
    
    protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    
    protected global::System.Web.UI.WebControls.RadioButtonList rblIsTrainTestNeedLogin;
    
    protected global::System.Web.UI.WebControls.Label lblMsg;
    
    protected global::System.Web.UI.WebControls.RadioButtonList rblShowTestAnser;
    
    protected global::System.Web.UI.WebControls.Label lblAnserMsg;
    
    protected global::System.Web.UI.WebControls.FileUpload FileUpload1;
    
    protected global::System.Web.UI.WebControls.TextBox tbxEP;
}
