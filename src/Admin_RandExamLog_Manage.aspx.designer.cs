public partial class Admin_RandExamLog_Manage {
    protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    protected global::System.Web.UI.WebControls.TextBox txbExamName;
    protected global::System.Web.UI.WebControls.TextBox txbAddUser;
    protected global::System.Web.UI.WebControls.DropDownList ddlYear;
    protected global::System.Web.UI.WebControls.DropDownList ddlMonth;
    protected global::System.Web.UI.WebControls.DropDownList ddlDay;
    protected global::System.Web.UI.WebControls.Button btnFind;
    protected global::System.Web.UI.WebControls.Button btnShowAll;
    protected global::System.Web.UI.WebControls.Button btnAdd;
    protected global::System.Web.UI.WebControls.Button btnDeleteSelect;
    protected global::System.Web.UI.HtmlControls.HtmlTable tableRandExamLog;
    protected global::System.Web.UI.WebControls.Literal lt_MultiPage;
}
