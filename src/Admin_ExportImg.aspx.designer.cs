public partial class Admin_ExportImg {
    protected global::System.Web.UI.WebControls.Button btnPrg;
    protected global::System.Web.UI.WebControls.Button btnUnZip;
    protected global::System.Web.UI.WebControls.Literal ltPrg;
}
