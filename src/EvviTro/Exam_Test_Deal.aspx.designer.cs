namespace EvviTro {
    
    
    public partial class Exam_Test_Deal {
        
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        
        protected global::System.Web.UI.WebControls.Label lblResultCaption;
        
        protected global::System.Web.UI.HtmlControls.HtmlTable Table1;
    }
}
