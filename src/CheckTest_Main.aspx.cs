/*
 * Builds a review page listing the questions of one question bank and one question type, drawn as
 * nested server-side tables with buttons that work in the browser. Page_Load requires TestStyle
 * and TKID, loads the Style rows of that type into arrStyleData, and then calls CreateAllTest to
 * walk them. For each style it stores the type's score in a static field of MyCheckTest and builds
 * that type's table through the matching MyCheckTest.Create method with a fixed SQL query. It then
 * adds a numbered heading and the table to tblAllTest. Styles whose table comes back empty are
 * skipped without using up a section number.
 */
using System;
using System.Data;
using System.Collections;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using EvviTro;

public partial class CheckTest_Main : System.Web.UI.Page
{
    /// <summary>
    /// One Style row in the form needed for rendering: ID, display name, explanation, type code and
    /// score.
    /// </summary>
    struct StyleData
    {
        public int StyleID;
        public string Style;
        public string Explain;
        public string sType;
        public double Score;
    }

    /// <summary>
    /// Filled in Page_Load on the first request only and read by CreateAllTest in the same request;
    /// as an instance field it is not kept across postbacks.
    /// </summary>
    private ArrayList arrStyleData;         //要显示的题型数据

    //TestStyle
    //TKID
    protected void Page_Load(object sender, System.EventArgs e)
    {
        // 在此处放置用户代码以初始化页面
        if (!Page.IsPostBack)
        {
            string TestStyle = "";              //测试类型
            int TKID = -1;                      //当前课程的ID
            if (Request.QueryString["TestStyle"] != null)
            {
                // Upper-cased before it is used in the Style query; the type codes handled in
                // CreateAllTest are all upper case.
                TestStyle = Request.QueryString["TestStyle"].ToString().ToUpper();
            }
            else
            {
                // A missing parameter writes a message and ends the response, so nothing below
                // runs without both.
                prg.WriteMSG(this.Page, "必须要有TestStyle参数！");
                Response.End();
            }
            if (Request.QueryString["TKID"] != null)
            {
                // A non-numeric TKID throws here.
                TKID = int.Parse(Request.QueryString["TKID"].ToString());
            }
            else
            {
                prg.WriteMSG(this.Page, "必须要有TKID参数！");
                Response.End();
            }

            #region 建立要显示的题型数据
            arrStyleData = new ArrayList();

            string sql;             //查询子目录语句
            // Single quotes are doubled so the value stays inside the SQL literal.
            sql = "SELECT * FROM Style WHERE Type='" + TestStyle.Replace("'", "''") + "'";

            string StyleID;
            DataTable dtStyle = db.CreateDataTable(sql, TKID);
            StyleData sd;
            foreach (DataRow rowStyle in dtStyle.Rows)
            {
                StyleID = rowStyle["StyleID"].ToString();

                sd = new StyleData();
                sd.StyleID = Convert.ToInt32(StyleID);
                sd.Style = rowStyle["Style"].ToString();
                sd.Explain = rowStyle["Explain"].ToString();
                sd.sType = rowStyle["Type"].ToString();
                sd.Score = Convert.ToDouble(rowStyle["Score"].ToString());
                arrStyleData.Add(sd);
            }

            #endregion

            CreateAllTest(TKID);
        }
    }

    /// <summary>
    /// 显示当前段落下内容
    /// </summary>
    /// <param name="TKID"></param>
    /// <returns></returns>
    private void CreateAllTest(int TKID)
    {
        Table tbl = null;
        TableRow tr;
        TableCell tc;

        string StyleName, strExplain, strType;
        string sql = "";
        double Score;
        // Section counter; it advances only when a section heading is actually added.
        int No = 1;

        int StyleID;                //题型ID

        #region A,B,X,JD,TK,PD型题查询语句
        //A型题查询语句
        string sqlATest_IMAGE;
        sqlATest_IMAGE = "SELECT * FROM AllTest A,ATest B ";
        sqlATest_IMAGE += " WHERE A.TableName='ATEST' ";
        sqlATest_IMAGE += " AND A.TableID=B.ATestid";
        // The A and X queries keep only questions where the main title or any option from A to F
        // contains ".gif]"; the B and A3 queries apply the same test to group and item text
        // through a subquery.
        sqlATest_IMAGE += " AND (MainTitle LIKE '%.gif]%' OR A LIKE '%.gif]%' OR B LIKE '%.gif]%' OR C LIKE '%.gif]%' OR D LIKE '%.gif]%' OR E LIKE '%.gif]%' OR F LIKE '%.gif]%' ) ";
        sqlATest_IMAGE += " ORDER BY AllTestID";

        //B型题查询语句
        string sqlBTest_IMAGE;
        sqlBTest_IMAGE = "SELECT * FROM AllTest A,BTest B ";
        sqlBTest_IMAGE += " WHERE A.TableName='BTEST' ";
        sqlBTest_IMAGE += " AND A.TableID=B.BTestid";
        sqlBTest_IMAGE += " AND B.BTestID IN";
        sqlBTest_IMAGE += " (";
        // The subquery joins each group to its items, so a group is kept when its own text or the
        // text of any of its items matches.
        sqlBTest_IMAGE += " SELECT C.BTestID FROM BTest C INNER JOIN BTestItem D ON C.BTestID=D.BTestID ";
        sqlBTest_IMAGE += " WHERE  BTitle LIKE '%.gif]%' OR";
        sqlBTest_IMAGE += " MainTitle LIKE '%.gif]%' OR";
        sqlBTest_IMAGE += " A LIKE '%.gif]%' OR";
        sqlBTest_IMAGE += " B LIKE '%.gif]%' OR";
        sqlBTest_IMAGE += " C LIKE '%.gif]%' OR";
        sqlBTest_IMAGE += " D LIKE '%.gif]%' OR";
        sqlBTest_IMAGE += " E LIKE '%.gif]%' OR";
        sqlBTest_IMAGE += " F LIKE '%.gif]%'";
        sqlBTest_IMAGE += " ) ";
        sqlBTest_IMAGE += " ORDER BY AllTestID";

        //A3型题查询语句
        string sqlA3Test_IMAGE;
        sqlA3Test_IMAGE = "SELECT * FROM AllTest A,A3Test B ";
        sqlA3Test_IMAGE += " WHERE A.TableName='A3TEST' ";
        sqlA3Test_IMAGE += " AND A.TableID=B.A3Testid";
        sqlA3Test_IMAGE += " AND B.A3TestID IN";
        sqlA3Test_IMAGE += " (";
        sqlA3Test_IMAGE += " SELECT C.A3TestID FROM A3Test C INNER JOIN A3TestItem D ON C.A3TestID=D.A3TestID ";
        sqlA3Test_IMAGE += " WHERE  FrontTitle LIKE '%.gif]%' OR";
        sqlA3Test_IMAGE += " MainTitle LIKE '%.gif]%' OR";
        sqlA3Test_IMAGE += " A LIKE '%.gif]%' OR";
        sqlA3Test_IMAGE += " B LIKE '%.gif]%' OR";
        sqlA3Test_IMAGE += " C LIKE '%.gif]%' OR";
        sqlA3Test_IMAGE += " D LIKE '%.gif]%' OR";
        sqlA3Test_IMAGE += " E LIKE '%.gif]%' OR";
        sqlA3Test_IMAGE += " F LIKE '%.gif]%'";
        sqlA3Test_IMAGE += " ) ";
        sqlA3Test_IMAGE += " ORDER BY AllTestID";

        //X型题查询语句
        string sqlXTest_IMAGE;
        sqlXTest_IMAGE = "SELECT * FROM AllTest A,XTest B ";
        sqlXTest_IMAGE += " WHERE A.TableName='XTEST' ";
        sqlXTest_IMAGE += " AND A.TableID=B.XTestid";
        sqlXTest_IMAGE += " AND (MainTitle LIKE '%.gif]%' OR A LIKE '%.gif]%' OR B LIKE '%.gif]%' OR C LIKE '%.gif]%' OR D LIKE '%.gif]%' OR E LIKE '%.gif]%' OR F LIKE '%.gif]%' ) ";
        sqlXTest_IMAGE += " ORDER BY AllTestID";


        //JD型题查询语句
        string sqlJDTest_IMAGE;
        sqlJDTest_IMAGE = "SELECT * FROM AllTest A,JDTest B ";
        sqlJDTest_IMAGE += " WHERE A.TableName='JDTEST' ";
        sqlJDTest_IMAGE += " AND A.TableID=B.JDTestid";
        sqlJDTest_IMAGE += " AND (MainTitle LIKE '%.gif]%' OR Answer LIKE '%.gif]%')";

        //TK型题查询语句
        string sqlTKTest_IMAGE;
        sqlTKTest_IMAGE = "SELECT * FROM AllTest A,TKTest B ";
        sqlTKTest_IMAGE += " WHERE A.TableName='TKTEST' ";
        // TK questions get no ".gif]" filter, so every TK row joined to AllTest is selected.
        sqlTKTest_IMAGE += " AND A.TableID=B.TKTestid";

        //PD型题查询语句
        string sqlPDTest_IMAGE;
        sqlPDTest_IMAGE = "SELECT * FROM AllTest A,PDTest B ";
        sqlPDTest_IMAGE += " WHERE A.TableName='PDTEST' ";
        sqlPDTest_IMAGE += " AND A.TableID=B.PDTestid";
        // PD questions are tested on MainTitle and options A and B only.
        sqlPDTest_IMAGE += " AND (MainTitle LIKE '%.gif]%' OR A LIKE '%.gif]%' OR B LIKE '%.gif]%' ) ";
        sqlPDTest_IMAGE += " ORDER BY AllTestID";
        #endregion

        foreach (StyleData dt in arrStyleData)
        {
            StyleName = dt.Style;
            strExplain = dt.Explain;
            strType = dt.sType;
            StyleID = dt.StyleID;
            Score = dt.Score;

            // The numeral is computed from No before the switch, so a section added in this pass
            // uses the current count.
            string Chinese = EvviTro.MyCheckTest.GetChineseNum(No);

            switch (strType)
            {
                case "ATEST":
                    // Each type's score is stored in a static field of MyCheckTest before its
                    // Create call; a static field is shared by every request in the application.
                    EvviTro.MyCheckTest.ATEST_Score = Score;      //保存当前题型的分数
                    sql = sqlATest_IMAGE;
                    // The last argument is false for every type on this page.
                    tbl = EvviTro.MyCheckTest.CreateATEST(sql, StyleID, StyleName, TKID, false);
                    break;
                case "BTEST":
                    EvviTro.MyCheckTest.BTEST_Score = Score;      //保存当前题型的分数
                    sql = sqlBTest_IMAGE;
                    tbl = EvviTro.MyCheckTest.CreateBTEST(sql, StyleID, StyleName, TKID, false);
                    break;
                case "A3TEST":
                    EvviTro.MyCheckTest.A3TEST_Score = Score;      //保存当前题型的分数
                    sql = sqlA3Test_IMAGE;
                    tbl = EvviTro.MyCheckTest.CreateA3TEST(sql, StyleID, StyleName, TKID, false);
                    break;
                case "XTEST":
                    EvviTro.MyCheckTest.XTEST_Score = Score;      //保存当前题型的分数
                    sql = sqlXTest_IMAGE;
                    tbl = EvviTro.MyCheckTest.CreateXTEST(sql, StyleID, StyleName, TKID, false);
                    break;
                case "JDTEST":
                    EvviTro.MyCheckTest.JDTEST_Score = Score;     //保存当前题型的分数
                    sql = sqlJDTest_IMAGE;
                    tbl = EvviTro.MyCheckTest.CreateJDTEST(sql, StyleID, StyleName, TKID, false);
                    break;
                case "TKTEST":
                    EvviTro.MyCheckTest.TKTEST_Score = Score;     //保存当前题型的分数
                    sql = sqlTKTest_IMAGE;
                    tbl = EvviTro.MyCheckTest.CreateTKTEST(sql, StyleID, StyleName, TKID, false);
                    break;
                case "PDTEST":
                    EvviTro.MyCheckTest.PDTEST_Score = Score;     //保存当前题型的分数
                    sql = sqlPDTest_IMAGE;
                    tbl = EvviTro.MyCheckTest.CreatePDTEST(sql, StyleID, StyleName, TKID, false);
                    break;
                default:
                    {
                        // Unknown types get a larger bold heading and a notice that this type has
                        // no handler yet; tbl is set to null so the block below adds no second
                        // heading.
                        tbl = null;
                        No++;
                        tr = new TableRow();
                        tc = new TableCell();
                        tc.VerticalAlign = VerticalAlign.Middle;
                        tc.Width = 800;
                        tc.Text = Chinese + "、" + strExplain;
                        tc.Font.Bold = true;
                        tc.Font.Size = 18;
                        tr.Cells.Add(tc);
                        tblAllTest.Rows.Add(tr);

                        tr = new TableRow();
                        tc = new TableCell();
                        tc.VerticalAlign = VerticalAlign.Middle;
                        tc.Width = 800;
                        tc.Text = "尚未有此种题型的处理办法，请与作者联系";
                        tc.Font.Bold = true;
                        tc.Font.Size = 18;
                        tr.Cells.Add(tc);
                        tblAllTest.Rows.Add(tr);
                    }
                    break;
            }
            // A null or empty table skips the section and leaves No unchanged; e.g. if the first
            // style yields no rows, the second style is numbered with the first numeral.
            if (tbl != null && tbl.Rows.Count > 0)
            {
                No++;
                tr = new TableRow();
                tc = new TableCell();
                tc.VerticalAlign = VerticalAlign.Middle;
                tc.Width = 800;
                tc.Text = Chinese + "、" + strExplain;
                tc.Font.Bold = true;
                tc.Font.Size = 14;
                tr.Cells.Add(tc);
                tblAllTest.Rows.Add(tr);

                tr = new TableRow();
                tc = new TableCell();
                tc.VerticalAlign = VerticalAlign.Middle;
                tc.Width = 800;
                // The type's whole table is nested inside a single cell of the outer table.
                tc.Controls.Add(tbl);
                tr.Cells.Add(tc);
                tblAllTest.Rows.Add(tr);
            }
        }

        //最后一行为发送按钮
        tr = new TableRow();
        tc = new TableCell();
        tc.VerticalAlign = VerticalAlign.Middle;
        tc.HorizontalAlign = HorizontalAlign.Center;
        tc.Width = 400;
        tc.Text = "<br>";
        // The buttons call the client-side functions CheckAnswer and HideAllKeys, and the last one
        // goes back in browser history; all three run in the browser and not as server events.
        tc.Text += "<button style='cursor:hand' onclick='CheckAnswer();'>批阅试题</button>";
        tc.Text += "&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;";
        tc.Text += "<button style='cursor:hand' onclick='HideAllKeys();'>重新做题</button>";
        tc.Text += "&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;";
        tc.Text += "<button style='cursor:hand' onclick='javascript:history.go(-1);'>返&nbsp;&nbsp;&nbsp;&nbsp;回</button>";
        tr.Cells.Add(tc);
        tblAllTest.Rows.Add(tr);
    }
}
