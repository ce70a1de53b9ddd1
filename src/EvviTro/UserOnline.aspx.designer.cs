namespace EvviTro {
    
    
    public partial class UserOnline {
        
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        
        protected global::System.Web.UI.WebControls.TextBox txbUserNO;
        
        protected global::System.Web.UI.WebControls.TextBox txbUserName;
        
        protected global::System.Web.UI.WebControls.DropDownList ddlDuty;
        
        protected global::System.Web.UI.WebControls.DropDownList ddlOffice;
        
        protected global::System.Web.UI.WebControls.DropDownList ddlUserKind;
        
        protected global::System.Web.UI.WebControls.TextBox txbLoginIP;
        
        protected global::System.Web.UI.HtmlControls.HtmlTable tableUser;
        
        protected global::System.Web.UI.WebControls.Literal lt_MultiPage;
    }
}
