namespace EvviTro {
    
    
    /// <summary>
    /// index1 类。
    /// </summary>
    /// <remarks>
    /// 自动生成的类。
    /// </remarks>
    public partial class index1 {
        
        protected global::System.Web.UI.WebControls.Image imgLogo;
        
        protected global::System.Web.UI.WebControls.Literal ltrUserInfo;
        
        protected global::System.Web.UI.WebControls.HyperLink hplLogin;
        
        protected global::System.Web.UI.WebControls.Label lblName;
        
        protected global::System.Web.UI.WebControls.TreeView TreeView1;
        
        protected global::System.Web.UI.WebControls.TreeView TreeViewChild;
    }
}
