/*
 * Renders a single question into the lt_Test literal. Four query-string values are required:
 * AllTestid, TKID, StyleType and dbName. A missing one writes a message and ends the response, and
 * the numeric ones must parse as integers or int.Parse throws. dbName chooses the source: "fromdb"
 * uses EvviTro.CreateTest, and any other value is handed to the CreateExamLogTest constructor.
 * StyleType then picks the matching GetOne…Test method on whichever object was built.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public partial class Admin_ShowOneTest : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        // Only the first request renders; postbacks do nothing here.
        if (!this.IsPostBack)
        {
            string StyleType = "";
            int TKID = -1;
            int AllTestid = -1;
            string dbName = "";

            if (Request.QueryString["AllTestid"] != null)
            {
                AllTestid = int.Parse(Request.QueryString["AllTestid"].ToString());
            }
            else
            {
                EvviTro.prg.WriteMSG(this.Page, "必须要有AllTestid参数！");
                // Response.End stops the request here, so later code never runs with the default
                // -1 or empty values.
                Response.End();
            }
            if (Request.QueryString["TKID"] != null)
            {
                TKID = int.Parse(Request.QueryString["TKID"].ToString());
            }
            else
            {
                EvviTro.prg.WriteMSG(this.Page, "必须要有TKID参数！");
                Response.End();
            }
            if (Request.QueryString["StyleType"] != null)
            {
                StyleType = Request.QueryString["StyleType"].ToString().Trim();
            }
            else
            {
                EvviTro.prg.WriteMSG(this.Page, "必须要有StyleType参数！");
                Response.End();
            }
            if (Request.QueryString["dbName"] != null)
            {
                dbName = Request.QueryString["dbName"].ToString().Trim();
            }
            else
            {
                EvviTro.prg.WriteMSG(this.Page, "必须要有dbName参数！");
                Response.End();
            }
            // Exactly one of pp and cp is created, and each case below repeats the same dbName
            // test so it calls only the object that exists.
            EvviTro.CreateTest pp = null;
            CreateExamLogTest cp = null;
            // The comparison is exact and case-sensitive, so "FromDB" is passed to
            // CreateExamLogTest as a name.
            if (dbName == "fromdb")
            {
                pp = new EvviTro.CreateTest();
            }
            else
            {
                cp = new CreateExamLogTest(dbName);
            }
            // Each case label is a type code. For example, StyleType=BTEST with dbName=fromdb ends
            // in pp.GetOneBTest(AllTestid, TKID), and the returned string becomes lt_Test.Text.
            switch (StyleType)
            {
                case "ATEST"://情景组合型
                    if (dbName == "fromdb")
                    {
                        this.lt_Test.Text = pp.GetOneATest(AllTestid, TKID);
                    }
                    else
                    {
                        this.lt_Test.Text = cp.GetOneATest(AllTestid, TKID);
                    }
                    break;
                case "XTEST"://A1与A2型
                    if (dbName == "fromdb")
                    {
                        this.lt_Test.Text = pp.GetOneXTest(AllTestid, TKID);
                    }
                    else
                    {
                        this.lt_Test.Text = cp.GetOneXTest(AllTestid, TKID);
                    }
                    break;
                case "BTEST"://B型题
                    if (dbName == "fromdb")
                    {
                        this.lt_Test.Text = pp.GetOneBTest(AllTestid, TKID);
                    }
                    else
                    {
                        this.lt_Test.Text = cp.GetOneBTest(AllTestid, TKID);
                    }
                    break;
                case "A3TEST"://案例分析题
                    if (dbName == "fromdb")
                    {
                        this.lt_Test.Text = pp.GetOneA3Test(AllTestid, TKID);
                    }
                    else
                    {
                        this.lt_Test.Text = cp.GetOneA3Test(AllTestid, TKID);
                    }
                    break;
                case "JDTEST"://简答题
                    if (dbName == "fromdb")
                    {
                        this.lt_Test.Text = pp.GetOneJDTest(AllTestid, TKID);
                    }
                    else
                    {
                        this.lt_Test.Text = cp.GetOneJDTest(AllTestid, TKID);
                    }
                    break;
                case "TKTEST"://填空题
                    if (dbName == "fromdb")
                    {
                        this.lt_Test.Text = pp.GetOneTKTest(AllTestid, TKID);
                    }
                    else
                    {
                        this.lt_Test.Text = cp.GetOneTKTest(AllTestid, TKID);
                    }
                    break;
                case "PDTEST"://判断题
                    if (dbName == "fromdb")
                    {
                        this.lt_Test.Text = pp.GetOnePDTest(AllTestid, TKID);
                    }
                    else
                    {
                        this.lt_Test.Text = cp.GetOnePDTest(AllTestid, TKID);
                    }
                    break;
                // An unknown or differently cased code, such as btest, reports the unsupported
                // type and ends the response.
                default:
                    EvviTro.prg.WriteMSG(this.Page, "题型["+StyleType+"]暂无处理方式，请与作者联系！");
                    Response.End();
                    break;
            }
        }
    }
}
