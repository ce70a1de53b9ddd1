

public partial class Admin_ExamLog_Manage {

    protected global::System.Web.UI.WebControls.TextBox txbExamName;

    protected global::System.Web.UI.WebControls.TextBox txbAddUser;

    protected global::System.Web.UI.WebControls.DropDownList ddlYear;

    protected global::System.Web.UI.WebControls.DropDownList ddlMonth;

    protected global::System.Web.UI.WebControls.DropDownList ddlDay;

    protected global::System.Web.UI.HtmlControls.HtmlTable tableExamLog;

    protected global::System.Web.UI.WebControls.Literal lt_MultiPage;

}
