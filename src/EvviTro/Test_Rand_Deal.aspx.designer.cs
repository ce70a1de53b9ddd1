namespace EvviTro {
    
    
    /// <summary>
    /// Test_Rand_Deal 类。
    /// </summary>
    /// <remarks>
    /// 自动生成的类。
    /// </remarks>
    public partial class Test_Rand_Deal {
        
        protected global::System.Web.UI.HtmlControls.HtmlTable Table1;
        
        protected global::System.Web.UI.WebControls.Label lbRetest;
        
        protected global::System.Web.UI.WebControls.Table tblAllTest;
    }
}
