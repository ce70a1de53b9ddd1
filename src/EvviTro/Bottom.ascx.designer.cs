namespace EvviTro {
    
    
    /// <summary>
    /// Bottom 类。
    /// </summary>
    /// <remarks>
    /// 自动生成的类。
    /// </remarks>
    public partial class Bottom {
        
        protected global::System.Web.UI.WebControls.Label lblUserCount;
        
        protected global::System.Web.UI.WebControls.HyperLink hplLogin;
    }
}
