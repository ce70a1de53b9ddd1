namespace EvviTro {


    /// <summary>
    /// User_AlterPSW 类。
    /// </summary>
    /// <remarks>
    /// 自动生成的类。
    /// </remarks>
    public partial class User_AlterPSW {

        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::System.Web.UI.WebControls.TextBox txbUserNO;

        protected global::System.Web.UI.WebControls.TextBox txbUserName;

        protected global::System.Web.UI.WebControls.TextBox txbOldPSW;

        protected global::System.Web.UI.WebControls.TextBox txbPSW;

        protected global::System.Web.UI.WebControls.TextBox txbPSW2;

        protected global::System.Web.UI.WebControls.Label lblErr;

        protected global::System.Web.UI.WebControls.RadioButtonList rblUserPower;

        protected global::System.Web.UI.WebControls.RadioButtonList rblUserSex;

        protected global::System.Web.UI.WebControls.RadioButtonList rblIsLock;

        protected global::System.Web.UI.WebControls.TextBox txbBirthday;

        protected global::System.Web.UI.WebControls.TextBox txbUserTel;

        protected global::System.Web.UI.WebControls.TextBox txbUserAddress;

        protected global::System.Web.UI.WebControls.TextBox txbOffice;
    }
}
