public partial class Admin_TK_Chapter_Manage {
    protected global::System.Web.UI.WebControls.Label lbName;
    protected global::System.Web.UI.WebControls.Label lblCaption;
    protected global::System.Web.UI.WebControls.Literal lt_MultiPage;
    protected global::System.Web.UI.WebControls.GridView GridView1;
    protected global::System.Web.UI.HtmlControls.HtmlTable tableAdd;
    protected global::System.Web.UI.HtmlControls.HtmlTable tableDatas;
    protected global::System.Web.UI.HtmlControls.HtmlTable tablePrompt;
    protected global::System.Web.UI.WebControls.TextBox tbxSort;
    protected global::System.Web.UI.WebControls.TextBox tbxChapter;
    protected global::System.Web.UI.WebControls.DropDownList ddlSource;
}
