

public partial class Admin_ExamLog_TestAdd {

    protected global::System.Web.UI.WebControls.Label lblExamName;

    protected global::System.Web.UI.WebControls.Button btnCreatTest;

    protected global::System.Web.UI.WebControls.Literal ltrVar;

    protected global::System.Web.UI.WebControls.Label lblTestCount1;

    protected global::System.Web.UI.WebControls.Button btnAddSelect;

    protected global::System.Web.UI.WebControls.Button btnAddAll;

    protected global::System.Web.UI.WebControls.GridView gvTest;

    protected global::System.Web.UI.WebControls.Label lblSelectTestCount;

    protected global::System.Web.UI.WebControls.CheckBox ckbNotRepeat;

    protected global::System.Web.UI.WebControls.TextBox tbxDays;

    protected global::System.Web.UI.WebControls.TextBox tbxTestNum1;

    protected global::System.Web.UI.WebControls.DropDownList ddlTKClass1;

    protected global::System.Web.UI.WebControls.DropDownList ddlTK1;

    protected global::System.Web.UI.WebControls.DropDownList ddlSubject1;

    protected global::System.Web.UI.WebControls.DropDownList ddlChapter1;

    protected global::System.Web.UI.WebControls.DropDownList ddlStyle1;

    protected global::System.Web.UI.WebControls.TextBox tbxTestNum2;

    protected global::System.Web.UI.WebControls.DropDownList ddlTKClass2;

    protected global::System.Web.UI.WebControls.DropDownList ddlTK2;

    protected global::System.Web.UI.WebControls.DropDownList ddlSubject2;

    protected global::System.Web.UI.WebControls.DropDownList ddlChapter2;

    protected global::System.Web.UI.WebControls.DropDownList ddlStyle2;

    protected global::System.Web.UI.WebControls.TextBox tbxTestNum3;

    protected global::System.Web.UI.WebControls.DropDownList ddlTKClass3;

    protected global::System.Web.UI.WebControls.DropDownList ddlTK3;

    protected global::System.Web.UI.WebControls.DropDownList ddlSubject3;

    protected global::System.Web.UI.WebControls.DropDownList ddlChapter3;

    protected global::System.Web.UI.WebControls.DropDownList ddlStyle3;

    protected global::System.Web.UI.WebControls.TextBox tbxTestNum4;

    protected global::System.Web.UI.WebControls.DropDownList ddlTKClass4;

    protected global::System.Web.UI.WebControls.DropDownList ddlTK4;

    protected global::System.Web.UI.WebControls.DropDownList ddlSubject4;

    protected global::System.Web.UI.WebControls.DropDownList ddlChapter4;

    protected global::System.Web.UI.WebControls.DropDownList ddlStyle4;

    protected global::System.Web.UI.WebControls.TextBox tbxTestNum5;

    protected global::System.Web.UI.WebControls.DropDownList ddlTKClass5;

    protected global::System.Web.UI.WebControls.DropDownList ddlTK5;

    protected global::System.Web.UI.WebControls.DropDownList ddlSubject5;

    protected global::System.Web.UI.WebControls.DropDownList ddlChapter5;

    protected global::System.Web.UI.WebControls.DropDownList ddlStyle5;

    protected global::System.Web.UI.WebControls.TextBox tbxTestNum6;

    protected global::System.Web.UI.WebControls.DropDownList ddlTKClass6;

    protected global::System.Web.UI.WebControls.DropDownList ddlTK6;

    protected global::System.Web.UI.WebControls.DropDownList ddlSubject6;

    protected global::System.Web.UI.WebControls.DropDownList ddlChapter6;

    protected global::System.Web.UI.WebControls.DropDownList ddlStyle6;

    protected global::System.Web.UI.WebControls.TextBox tbxTestNum7;

    protected global::System.Web.UI.WebControls.DropDownList ddlTKClass7;

    protected global::System.Web.UI.WebControls.DropDownList ddlTK7;

    protected global::System.Web.UI.WebControls.DropDownList ddlSubject7;

    protected global::System.Web.UI.WebControls.DropDownList ddlChapter7;

    protected global::System.Web.UI.WebControls.DropDownList ddlStyle7;

    protected global::System.Web.UI.WebControls.TextBox tbxTestNum8;

    protected global::System.Web.UI.WebControls.DropDownList ddlTKClass8;

    protected global::System.Web.UI.WebControls.DropDownList ddlTK8;

    protected global::System.Web.UI.WebControls.DropDownList ddlSubject8;

    protected global::System.Web.UI.WebControls.DropDownList ddlChapter8;

    protected global::System.Web.UI.WebControls.DropDownList ddlStyle8;

    protected global::System.Web.UI.WebControls.TextBox tbxTestNum9;

    protected global::System.Web.UI.WebControls.DropDownList ddlTKClass9;

    protected global::System.Web.UI.WebControls.DropDownList ddlTK9;

    protected global::System.Web.UI.WebControls.DropDownList ddlSubject9;

    protected global::System.Web.UI.WebControls.DropDownList ddlChapter9;

    protected global::System.Web.UI.WebControls.DropDownList ddlStyle9;

    protected global::System.Web.UI.WebControls.TextBox tbxTestNum10;

    protected global::System.Web.UI.WebControls.DropDownList ddlTKClass10;

    protected global::System.Web.UI.WebControls.DropDownList ddlTK10;

    protected global::System.Web.UI.WebControls.DropDownList ddlSubject10;

    protected global::System.Web.UI.WebControls.DropDownList ddlChapter10;

    protected global::System.Web.UI.WebControls.DropDownList ddlStyle10;

    protected global::System.Web.UI.WebControls.TextBox tbxTestNum11;

    protected global::System.Web.UI.WebControls.DropDownList ddlTKClass11;

    protected global::System.Web.UI.WebControls.DropDownList ddlTK11;

    protected global::System.Web.UI.WebControls.DropDownList ddlSubject11;

    protected global::System.Web.UI.WebControls.DropDownList ddlChapter11;

    protected global::System.Web.UI.WebControls.DropDownList ddlStyle11;

    protected global::System.Web.UI.WebControls.TextBox tbxTestNum12;

    protected global::System.Web.UI.WebControls.DropDownList ddlTKClass12;

    protected global::System.Web.UI.WebControls.DropDownList ddlTK12;

    protected global::System.Web.UI.WebControls.DropDownList ddlSubject12;

    protected global::System.Web.UI.WebControls.DropDownList ddlChapter12;

    protected global::System.Web.UI.WebControls.DropDownList ddlStyle12;

    protected global::System.Web.UI.WebControls.TextBox tbxTestNum13;

    protected global::System.Web.UI.WebControls.DropDownList ddlTKClass13;

    protected global::System.Web.UI.WebControls.DropDownList ddlTK13;

    protected global::System.Web.UI.WebControls.DropDownList ddlSubject13;

    protected global::System.Web.UI.WebControls.DropDownList ddlChapter13;

    protected global::System.Web.UI.WebControls.DropDownList ddlStyle13;

    protected global::System.Web.UI.WebControls.TextBox tbxTestNum14;

    protected global::System.Web.UI.WebControls.DropDownList ddlTKClass14;

    protected global::System.Web.UI.WebControls.DropDownList ddlTK14;

    protected global::System.Web.UI.WebControls.DropDownList ddlSubject14;

    protected global::System.Web.UI.WebControls.DropDownList ddlChapter14;

    protected global::System.Web.UI.WebControls.DropDownList ddlStyle14;

    protected global::System.Web.UI.WebControls.TextBox tbxTestNum15;

    protected global::System.Web.UI.WebControls.DropDownList ddlTKClass15;

    protected global::System.Web.UI.WebControls.DropDownList ddlTK15;

    protected global::System.Web.UI.WebControls.DropDownList ddlSubject15;

    protected global::System.Web.UI.WebControls.DropDownList ddlChapter15;

    protected global::System.Web.UI.WebControls.DropDownList ddlStyle15;

}
