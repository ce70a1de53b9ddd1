namespace EvviTro {
    
    
    /// <summary>
    /// Admin_Login 类。
    /// </summary>
    /// <remarks>
    /// 自动生成的类。
    /// </remarks>
    public partial class Admin_Login {
        
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        
        protected global::System.Web.UI.WebControls.TextBox tbxUserNo;
        
        protected global::System.Web.UI.WebControls.TextBox txtPassword;
        
        protected global::System.Web.UI.WebControls.Label lblErrMsg;
    }
}
