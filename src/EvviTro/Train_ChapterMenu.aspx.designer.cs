namespace EvviTro {
    
    
    /// <summary>
    /// Train_ChapterMenu 类。
    /// </summary>
    /// <remarks>
    /// 自动生成的类。
    /// </remarks>
    public partial class Train_ChapterMenu {
        
        protected global::System.Web.UI.WebControls.Table tblChapter;
    }
}
