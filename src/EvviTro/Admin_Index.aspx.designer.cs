namespace EvviTro {
    
    
    /// <summary>
    /// Admin_Index 类。
    /// </summary>
    /// <remarks>
    /// 自动生成的类。
    /// </remarks>
    public partial class Admin_Index {
        
        protected global::System.Web.UI.WebControls.Literal ltrFromeSet;
    }
}
