public partial class Admin_RandExamLog_TestAdd1 {
    protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    protected global::System.Web.UI.WebControls.Literal ltrVar;
    protected global::System.Web.UI.WebControls.Label lblExamName;
    protected global::System.Web.UI.WebControls.DropDownList ddlTKClass1;
    protected global::System.Web.UI.WebControls.DropDownList ddlTK1;
    protected global::System.Web.UI.WebControls.DropDownList ddlSubject1;
    protected global::System.Web.UI.WebControls.DropDownList ddlChapter1;
    protected global::System.Web.UI.WebControls.DropDownList ddlStyle1;
    protected global::System.Web.UI.WebControls.TextBox tbxTestNum1;
    protected global::System.Web.UI.WebControls.Label lblTestCount1;
    protected global::System.Web.UI.WebControls.Button btnCreatTest;
    protected global::System.Web.UI.WebControls.Label lblSelectTestCount;
    protected global::System.Web.UI.WebControls.GridView gvTest;
    protected global::System.Web.UI.WebControls.Button btnAddSelect;
    protected global::System.Web.UI.WebControls.Button btnAddAll;
    protected global::System.Web.UI.WebControls.Button Button1;
}
