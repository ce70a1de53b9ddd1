namespace EvviTro {
    
    
    public partial class RandExam_Test_Deal {
        
        protected global::System.Web.UI.WebControls.Label lblResultCaption;
        
        protected global::System.Web.UI.HtmlControls.HtmlTable Table1;
    }
}
