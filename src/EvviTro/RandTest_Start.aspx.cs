/*
 * Builds a randomized practice exam page. On the first request Page_Load turns the user away if a
 * formal exam is in progress, shows the question bank name for the session's TKID, and turns
 * posted per-style question counts into StyleData entries in arrStyleData. CreateAllTest then
 * walks that list in order, draws random questions for each style through MyCreateTest, and adds a
 * numbered heading plus question table per style to tblAllTest, ending with a submit button. Both
 * shared fields are set only inside Page_Load's non-postback branch, so CreateAllTest depends on
 * running after them there.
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

namespace EvviTro {
    public class RandTest_Start : System.Web.UI.Page {
        /// <summary>
        /// One chosen question style: its Style table columns plus StyleNum, the capped count
        /// requested in the form. StyleNum is always greater than zero for entries kept in
        /// arrStyleData.
        /// </summary>
        struct StyleData {
            public int StyleID;
            public string Style;
            public string Explain;
            public string sType;
            public double Score;
            public int StyleNum;
        };
        /// <summary>
        /// StyleData entries built by Page_Load in the row order returned by the Style query;
        /// CreateAllTest renders sections in this same order.
        /// </summary>
        private ArrayList arrStyleData;

        /// <summary>
        /// Created in Page_Load before CreateAllTest runs; CreateAllTest sets its per-type score
        /// properties and calls its per-type builders.
        /// </summary>
        private CreateTest MyCreateTest;

        protected Top Top;
        protected Label lbTKName;
        protected Table tblAllTest;
        protected Bottom Bottom;

        /// <summary>
        /// All work happens only on the first GET; a postback renders nothing from here, so
        /// tblAllTest is filled just once per paper.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e) {
            if (!Page.IsPostBack) {
                // A script that alerts and redirects is written and the method returns early, so
                // no session values are changed and no paper is built.
                if (prg.IsOnExam()) {
                    string strWarn = "<script language=javascript>alert('您正在进行正式考试，不能进行模拟考试。');"
                        + "location.href='index.aspx';</script>";
                    Response.Write(strWarn);
                    return;
                }

                MyCreateTest = new CreateTest();

                //显示题库名称
                int intTKID = Convert.ToInt32(Session["TKID"].ToString());
                // TKID comes from session and is converted to int first, so only a number reaches
                // this query; if no row matches, the label keeps its markup text.
                string sql = "SELECT TKName FROM TK WHERE TKID={0}";
                sql = string.Format(sql, intTKID);
                DataTable dTb = Userdb.CreateDataTable(sql);
                if (dTb.Rows.Count > 0) {
                    lbTKName.Text = dTb.Rows[0]["TKName"].ToString();
                }

                //读取科目序列
                string strSbjid = Request.Form["Sbjid"].ToString();

                //建立考试
                Session["Cptid"] = (int)-1;
                Session["Caption"] = string.Format("模拟考试({0})", DateTime.Now);
                Session["TypeID"] = "2";

                string strStyleID, strSession;
                string sql1 = "SELECT * FROM Style";
                // Every Style row is read, but only styles whose "Style"+StyleID field is present
                // in the posted form are used.
                DataTable dStyle = db.CreateDataTable(sql1, intTKID);
                arrStyleData = new ArrayList();
                StyleData stData;
                foreach (DataRow myRow in dStyle.Rows) {
                    strStyleID = myRow["StyleID"].ToString();
                    strSession="Style"+strStyleID;
                    // A missing field means the style was not chosen. A field that is present but
                    // not an integer leaves StyleNum at 0 through the empty catch, so the style is
                    // dropped below.
                    if(Request.Form[strSession]!=null){
                        stData=new StyleData();
                        stData.StyleID=Convert.ToInt32(strStyleID);
                        stData.Style=myRow["Style"].ToString();
                        stData.Explain=myRow["Explain"].ToString();
                        stData.sType=myRow["Type"].ToString();
                        stData.Score=Convert.ToDouble(myRow["Score"].ToString());
                        stData.StyleNum=0;
                        try{
                            stData.StyleNum=Convert.ToInt32(Request.Form[strSession].ToString());
                        }catch{}
                        // Caps the requested count per type: for BTEST and A3TEST a value above 50
                        // becomes 10 (for example 60 becomes 10 while 30 stays 30); every other
                        // type, ATEST included, is cut to 50.
                        switch(stData.sType){
                            case "BTEST":
                                if(stData.StyleNum>50){
                                    stData.StyleNum=10;
                                }
                                break;
                            case "A3TEST":
                                if(stData.StyleNum>50){
                                    stData.StyleNum=10;
                                }
                                break;
                            default:
                                if(stData.StyleNum>50){
                                    stData.StyleNum=50;
                                }
                                break;
                        }
                        // Zero or negative counts are discarded, so CreateAllTest only sees styles
                        // with at least one question requested.
                        if(stData.StyleNum>0){
                            arrStyleData.Add(stData);
                        }
                    }
                }
                //为整张试卷建立许多试题

                CreateAllTest(strSbjid, intTKID);

                // Recorded after the paper is built, so the time reflects when the questions were
                // ready.
                Session["ReplyStartTime"] = DateTime.Now.ToString();
            }
        }

        /// <summary>
        /// Draws questions per style from the subjects in Sbjids and appends them to tblAllTest.
        /// Relies on arrStyleData and MyCreateTest being set by Page_Load.
        /// </summary>
        private void CreateAllTest(string Sbjids, int TKID) {
            Table tab = null;
            TableRow tabRow;
            TableCell tabCell;
            string strStyle, strExplain, strType;
            int intStyleID, intStyleNum;
            double doubleScore;
            int intRecNo = 1;
            // Rebuilds the comma list from entries that parse as int, trimmed and re-printed, so "
            // 3,x, 5" becomes "3,5" before it is placed in the IN clause.
            ArrayList arrSafeSbjid = new ArrayList();
            foreach (string strSbjidItem in Sbjids.Split(',')) {
                int intSbjidItem;
                if (int.TryParse(strSbjidItem.Trim(), out intSbjidItem)) {
                    arrSafeSbjid.Add(intSbjidItem.ToString());
                }
            }
            Sbjids = string.Join(",", (string[])arrSafeSbjid.ToArray(typeof(string)));
            // Each template joins AllTest to one type's detail table and to Chapter, with {0} the
            // subject list and {1} the StyleID, and excludes rows whose IsFav is 'false' in any
            // case. The leading "SELECT" is left off and added in the switch below.
            string sql1 = " * FROM AllTest A,ATest B,Chapter C WHERE A.TableName='ATEST' "
                + "AND A.TableID=B.ATestid AND A.Cptid=C.Cptid AND C.Sbjid in ({0}) "
                + "AND A.StyleID={1} AND lower(A.IsFav)='false'";
            string sql2 = " * FROM AllTest A,BTest B,Chapter C WHERE A.TableName='BTEST' "
                + "AND A.TableID=B.BTestid AND A.Cptid=C.Cptid AND C.Sbjid in ({0}) "
                + "AND A.StyleID={1} AND lower(A.IsFav)='false'";
            string sql3 = " * FROM AllTest A,A3Test B,Chapter C WHERE A.TableName='A3TEST' "
                + "AND A.TableID=B.A3Testid AND A.Cptid=C.Cptid AND C.Sbjid in ({0}) "
                + "AND A.StyleID={1} AND lower(A.IsFav)='false'";
            string sql4 = " * FROM AllTest A,XTest B,Chapter C WHERE A.TableName='XTEST' "
                + "AND A.TableID=B.XTestid AND A.Cptid=C.Cptid AND C.Sbjid in ({0}) "
                + "AND A.StyleID={1} AND lower(A.IsFav)='false'";
            string sql5 = " * FROM AllTest A,JDTest B,Chapter C WHERE A.TableName='JDTEST' "
                + "AND A.TableID=B.JDTestid AND A.Cptid=C.Cptid AND C.Sbjid in ({0}) "
                + "AND A.StyleID={1} AND lower(A.IsFav)='false'";
            string sql6 = " * FROM AllTest A,TKTest B,Chapter C WHERE A.TableName='TKTEST' "
                + "AND A.TableID=B.TKTestid AND A.Cptid=C.Cptid AND C.Sbjid in ({0}) "
                + "AND A.StyleID={1} AND lower(A.IsFav)='false'";
            string sql7 = " * FROM AllTest A,PDTest B,Chapter C WHERE A.TableName='PDTEST' "
                + "AND A.TableID=B.PDTestid AND A.Cptid=C.Cptid AND C.Sbjid in ({0}) "
                + "AND A.StyleID={1} AND lower(A.IsFav)='false'";
            string sql, tipSql;
            // intRecNo only advances when a section is actually shown, so numbering has no gaps:
            // if the second style returns no rows, the third style is shown as number 2.
            foreach (StyleData stData in arrStyleData) {
                strStyle = stData.Style;
                strExplain = stData.Explain;
                strType = stData.sType;
                intStyleID = stData.StyleID;
                doubleScore = stData.Score;
                intStyleNum = stData.StyleNum;
                // Computed before the switch from the current intRecNo, so the heading uses the
                // number the section will take.
                string strChineseNum = MyCreateTest.GetChineseNum(intRecNo);
                switch(strType){
                    case "ATEST":
                        // The score is set on MyCreateTest before the builder runs, since the
                        // builder call carries no score argument.
                        MyCreateTest.ATEST_Score = doubleScore;
                        sql = string.Format(sql1, Sbjids, intStyleID);
                        tipSql = AppInfo.GetMyLS();
                        // When IsMyErr accepts the GetMyLS text, the query gets a plain "SELECT"
                        // and at most 3 random rows, ignoring StyleNum. Otherwise the returned
                        // text is placed in front and up to StyleNum random rows are taken.
                        if(AppInfo.IsMyErr(tipSql)){
                            sql = "SELECT " + sql + " ORDER BY RANDOM() LIMIT 3";
                        }else{
                            sql = tipSql + sql + " ORDER BY RANDOM() LIMIT " + intStyleNum.ToString();
                        }
                        // The random sample is wrapped in an outer query so the chosen questions
                        // are listed in AllTestid order rather than in random order.
                        sql = "SELECT * FROM (" + sql + ") ORDER BY AllTestid";
                        // The builder returns a Table of questions; a null or empty result causes
                        // the section to be skipped below.
                        tab = MyCreateTest.CreateATEST(sql, intStyleID, strStyle, TKID, false,0,"");
                        break;
                    case "BTEST":
                        MyCreateTest.BTEST_Score = doubleScore;
                        sql = string.Format(sql2, Sbjids, intStyleID);
                        tipSql = AppInfo.GetMyLS();
                        if(AppInfo.IsMyErr(tipSql)){
                            sql = "SELECT " + sql + " ORDER BY RANDOM() LIMIT 3";
                        }else{
                            sql = tipSql + sql + " ORDER BY RANDOM() LIMIT " + intStyleNum.ToString();
                        }
                        sql = "SELECT * FROM (" + sql + ") ORDER BY AllTestid";
                        tab = MyCreateTest.CreateBTEST(sql, intStyleID, strStyle, TKID, false,"");
                        break;
                    case "A3TEST":
                        MyCreateTest.A3TEST_Score = doubleScore;
                        sql = string.Format(sql3, Sbjids, intStyleID);
                        tipSql = AppInfo.GetMyLS();
                        if(AppInfo.IsMyErr(tipSql)){
                            sql = "SELECT " + sql + " ORDER BY RANDOM() LIMIT 3";
                        }else{
                            sql = tipSql + sql + " ORDER BY RANDOM() LIMIT " + intStyleNum.ToString();
                        }
                        sql = "SELECT * FROM (" + sql + ") ORDER BY AllTestid";
                        tab = MyCreateTest.CreateA3TEST(sql, intStyleID, strStyle, TKID, false,"");
                        break;
                    case "XTEST":
                        MyCreateTest.XTEST_Score = doubleScore;
                        sql = string.Format(sql4, Sbjids, intStyleID);
                        tipSql = AppInfo.GetMyLS();
                        if(AppInfo.IsMyErr(tipSql)){
                            sql = "SELECT " + sql + " ORDER BY RANDOM() LIMIT 3";
                        }else{
                            sql = tipSql + sql + " ORDER BY RANDOM() LIMIT " + intStyleNum.ToString();
                        }
                        sql = "SELECT * FROM (" + sql + ") ORDER BY AllTestid";
                        tab = MyCreateTest.CreateXTEST(sql, intStyleID, strStyle, TKID, false,0,"");
                        break;
                    case "JDTEST":
                        MyCreateTest.JDTEST_Score = doubleScore;
                        sql = string.Format(sql5, Sbjids, intStyleID);
                        tipSql = AppInfo.GetMyLS();
                        if(AppInfo.IsMyErr(tipSql)){
                            sql = "SELECT " + sql + " ORDER BY RANDOM() LIMIT 3";
                        }else{
                            sql = tipSql + sql + " ORDER BY RANDOM() LIMIT " + intStyleNum.ToString();
                        }
                        sql = "SELECT * FROM (" + sql + ") ORDER BY AllTestid";
                        tab = MyCreateTest.CreateJDTEST(sql, intStyleID, strStyle, TKID , false,0, "");
                        break;
                    case "TKTEST":
                        MyCreateTest.TKTEST_Score = doubleScore;
                        sql = string.Format(sql6, Sbjids, intStyleID);
                        tipSql = AppInfo.GetMyLS();
                        if(AppInfo.IsMyErr(tipSql)){
                            sql = "SELECT " + sql + " ORDER BY RANDOM() LIMIT 3";
                        }else{
                            sql = tipSql + sql + " ORDER BY RANDOM() LIMIT " + intStyleNum.ToString();
                        }
                        sql = "SELECT * FROM (" + sql + ") ORDER BY AllTestid";
                        tab = MyCreateTest.CreateTKTEST(sql, intStyleID, strStyle, TKID, false,0,"");
                        break;
                    case "PDTEST":
                        MyCreateTest.PDTEST_Score = doubleScore;
                        sql = string.Format(sql7, Sbjids, intStyleID);
                        tipSql = AppInfo.GetMyLS();
                        if(AppInfo.IsMyErr(tipSql)){
                            sql = "SELECT " + sql + " ORDER BY RANDOM() LIMIT 3";
                        }else{
                            sql = tipSql + sql + " ORDER BY RANDOM() LIMIT " + intStyleNum.ToString();
                        }
                        sql = "SELECT * FROM (" + sql + ") ORDER BY AllTestid";
                        tab = MyCreateTest.CreatePDTEST(sql, intStyleID, strStyle, TKID, false,0,"");
                        break;
                    // An unrecognized type still uses up a number and gets a bold heading and a
                    // message row; tab is set to null so the shared block below does not add a
                    // second heading.
                    default:
                        //尚未有此种题型的处理办法
                        intRecNo++;
                        tab = null;
                        tabRow = new TableRow();
                        tabCell = new TableCell();
                        tabCell.VerticalAlign = VerticalAlign.Middle;
                        tabCell.Text = strChineseNum + "、" + strExplain;
                        tabCell.Attributes.Add("class","tixing");
                        tabCell.Font.Bold = true;
                        tabCell.Font.Size = 18;
                        tabRow.Cells.Add(tabCell);
                        tblAllTest.Rows.Add(tabRow);

                        tabRow = new TableRow();
                        tabCell = new TableCell();
                        tabCell.VerticalAlign = VerticalAlign.Middle;
                        tabCell.Text = "尚未有此种题型的处理办法，请与作者联系";
                        tabCell.Font.Bold = true;
                        tabCell.Font.Size = 18;
                        tabRow.Cells.Add(tabCell);
                        tblAllTest.Rows.Add(tabRow);

                        break;


                }
                // Adds a heading row with the Chinese number and the style explanation, then a row
                // that holds the question table.
                if (tab != null && tab.Rows.Count > 0) {
                    intRecNo++;
                    tabRow = new TableRow();
                    tabCell = new TableCell();
                    tabCell.VerticalAlign = VerticalAlign.Middle;
                    tabCell.Text = strChineseNum + "、" + strExplain;
                    tabCell.Attributes.Add("class","tixing");
                    tabRow.Cells.Add(tabCell);
                    tblAllTest.Rows.Add(tabRow);

                    tabRow = new TableRow();
                    tabCell = new TableCell();
                    tabCell.VerticalAlign = VerticalAlign.Middle;
                    tabCell.Controls.Add(tab);
                    tabRow.Cells.Add(tabCell);
                    tblAllTest.Rows.Add(tabRow);
                }
            }

            //增加“提交按钮”
            tabRow = new TableRow();
            // The submit row is added after every section, even when no style produced questions.
            tabCell = new TableCell();
            tabCell.VerticalAlign = VerticalAlign.Middle;
            tabCell.HorizontalAlign = HorizontalAlign.Center;
            tabCell.Width = 800;
            // The button is raw HTML in the cell text, so it posts the form as a normal submit,
            // not through a server control event.
            tabCell.Text = "<br><input type='submit' style='cursor:hand; background:none; border:none;background-image:url(image/piye.gif);width:112px;height:27px; ' name='Submit' value='&nbsp;' />";
            tabRow.Cells.Add(tabCell);
            tblAllTest.Rows.Add(tabRow);
        }

        /// <summary>
        /// Runs the designer hook before base initialization, as in the standard Web Forms pattern.
        /// </summary>
        protected override void OnInit(EventArgs e) {
            InitializeComponent();
            base.OnInit(e);
        }

        /// <summary>
        /// Empty; no controls or events are wired here.
        /// </summary>
        private void InitializeComponent() {
        }
    }
}
