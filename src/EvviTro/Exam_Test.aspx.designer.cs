namespace EvviTro {
    
    
    public partial class Exam_Test {
        
        protected global::System.Web.UI.WebControls.Literal ltSeconds;
        
        protected global::System.Web.UI.WebControls.Literal ltForm;
        
        protected global::System.Web.UI.WebControls.Literal ltlTestName;
        
        protected global::System.Web.UI.WebControls.Label lblTime;
        
        protected global::System.Web.UI.WebControls.Label lblScore;
        
        protected global::System.Web.UI.WebControls.Table tblAllTest;
        
        protected global::System.Web.UI.WebControls.Literal ltFormEnd;
    }
}
