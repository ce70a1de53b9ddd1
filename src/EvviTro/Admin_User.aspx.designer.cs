namespace EvviTro {


    /// <summary>
    /// Admin_User 类。
    /// </summary>
    /// <remarks>
    /// 自动生成的类。
    /// </remarks>
    public partial class Admin_User {

        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::System.Web.UI.WebControls.Label lblCption;

        protected global::System.Web.UI.WebControls.TextBox txbUserNO;

        protected global::System.Web.UI.WebControls.TextBox txbUserName;

        protected global::System.Web.UI.WebControls.RadioButtonList rblUserPower;

        protected global::System.Web.UI.WebControls.TextBox tbxUserPSW;

        protected global::System.Web.UI.WebControls.RequiredFieldValidator rqUserPSW;

        protected global::System.Web.UI.WebControls.Label lblPswMsg;

        protected global::System.Web.UI.WebControls.RadioButtonList rblUserSex;

        protected global::System.Web.UI.WebControls.TextBox tbxYear;

        protected global::System.Web.UI.WebControls.DropDownList ddlMonth;

        protected global::System.Web.UI.WebControls.DropDownList ddlDay;

        protected global::System.Web.UI.WebControls.TextBox txbUserTel;

        protected global::System.Web.UI.WebControls.TextBox txbUserAddress;

        protected global::System.Web.UI.WebControls.RadioButtonList rblIsLock;

        protected global::System.Web.UI.WebControls.DropDownList ddlUserKind;

        protected global::System.Web.UI.WebControls.DropDownList ddlOffice;

        protected global::System.Web.UI.WebControls.DropDownList ddlDuty;

        protected global::System.Web.UI.WebControls.TextBox txbUserIdCard;

        protected global::System.Web.UI.WebControls.Label lblMsg;
    }
}
