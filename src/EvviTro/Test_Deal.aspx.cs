/*
 * Grades a submitted practice test and renders the results. On the first request, GetPostData
 * parses the posted ANSWER/REPLY/SCORE fields into one PostData entry per question in arrPostData.
 * SetAnswer then adds each entry's stored answer from the table for its question type.
 * ViewPostData totals scores per style into Table1 and calls CreateAllTest, which passes each
 * type's replies to CreateWrongTest to build the question tables in tblAllTest. These steps must
 * run in this order and need the session keys TKID and Cptid; the retest button uses Srcid, Sbjid,
 * Cptid and TKID to rebuild the test URL.
 */
using System;
using System.Data;
using System.Collections;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace EvviTro
{
    /// <summary>
    ///Test_Deal 的摘要说明。
    /// </summary>
    public class Test_Deal : System.Web.UI.Page
    {
        protected Top Top;
        protected System.Web.UI.HtmlControls.HtmlTable Table1;
        protected System.Web.UI.WebControls.Button btnReTest;
        protected System.Web.UI.WebControls.Table tblAllTest;
        protected System.Web.UI.WebControls.Button Button1;
        protected Bottom Bottom;
        protected System.Web.UI.HtmlControls.HtmlForm form1;
        protected System.Web.UI.WebControls.Label Label1;
        //========================自定义方法所用到的变量begin============================
        private CreateWrongTest MyCreateWrongTest;
        /// <summary>
        /// Holds PostData structs boxed in an ArrayList, so any change to an element must be
        /// written back by index to persist.
        /// </summary>
        private ArrayList arrPostData;
        private string ReplyEndTime;
        //========================自定义方法所用到的变量end==============================
        protected void Page_Load(object sender, System.EventArgs e)
        {
            // Grading runs only when the page is not handling its own postback; the retest button
            // needs only the session values read in its handler.
            if (!this.IsPostBack)
            {
                // Must exist before ViewPostData, which reaches CreateAllTest and calls into this
                // object.
                MyCreateWrongTest = new CreateWrongTest();
                this.ReplyEndTime = "'" + System.DateTime.Now.ToString() + "'";
                this.GetPostData();
                int TKID = Convert.ToInt32(Session["TKID"].ToString());
                // SetAnswer depends on arrPostData from GetPostData, and ViewPostData depends on
                // the answers SetAnswer fills in; this order is required.
                this.SetAnswer(TKID);
                this.ViewPostData(TKID);
                string Srcid = Session["Srcid"].ToString();
                string Sbjid = Session["Sbjid"].ToString();
                Top top = (Top)this.FindControl("Top");
                top.SetTK("返回章节练习", "index1.aspx?TestType=1");
            }
        }

        /// <summary>
        /// 取得实际数据
        /// </summary>
        private void SetAnswer(int TKID)
        {
            // For each posted question, picks a query by TableName and stores the first returned
            // Answer.
            string SQL = "";

            PostData aData = new PostData();
            for (int i = 0, j = arrPostData.Count; i < j; i++)
            {
                aData = (PostData)arrPostData[i];
                switch (aData.TableName)
                {
                    // ATEST, XTEST, JDTEST, TKTEST and PDTEST are keyed by TableID; BTEST and
                    // A3TEST are keyed by ChildTableID in their item tables.
                    case "ATEST":
                        SQL = "SELECT Answer FROM ATEST WHERE ATestid={0}";
                        SQL = string.Format(SQL, aData.TableID); 
                        break; 
                    case "BTEST":
                        SQL = "SELECT Answer FROM BTestItem WHERE BTestItemid={0}";
                        SQL = string.Format(SQL, aData.ChildTableID);
                        break;
                    case "A3TEST":
                        SQL = "SELECT Answer FROM A3TestItem WHERE A3TestItemid={0}";
                        SQL = string.Format(SQL, aData.ChildTableID);
                        break;
                    case "XTEST":
                        SQL = "SELECT Answer FROM XTEST WHERE XTestid={0}";
                        SQL = string.Format(SQL, aData.TableID); 
                        break; 
                    case "JDTEST":
                        SQL = "SELECT Answer FROM JDTEST WHERE JDTestid={0}";
                        SQL = string.Format(SQL, aData.TableID); 
                        break;
                    case "TKTEST":
                        SQL = "SELECT Answer FROM TKTEST WHERE TKTestid={0}";
                        SQL = string.Format(SQL, aData.TableID); 
                        break;
                    case "PDTEST":
                        SQL = "SELECT Answer FROM PDTEST WHERE PDTestid={0}";
                        SQL = string.Format(SQL, aData.TableID); 
                        break;  
                    // Response.End stops the request here, so an unknown type never reaches the
                    // query below.
                    default:
                        prg.WriteMSG(this.Page, string.Format("题型[{0}]暂无处理方式，请与作者联系！", aData.TableName));
                        Response.End();
                        break;
                }
                DataTable dtTmp = db.CreateDataTable(SQL, TKID);
                // Only the first row is read.
                aData.Answer = dtTmp.Rows[0]["Answer"].ToString();
                // aData is a copy of the boxed struct, so writing it back is what keeps the new
                // Answer.
                arrPostData[i] = aData;
            }
        }

        /// <summary>
        /// 把答卷数据放到arrPostData里
        /// </summary>
        private void SetArrPostData(PostData aData, string Type)
        {
            // Merges one parsed form field into arrPostData, matching on AllTestID, TableName,
            // TableID, ChildTableID and StyleID. For example, REPLY_3_ATEST_12_0_1 and
            // SCORE_3_ATEST_12_0_1 end up as one entry that holds both the reply and the score.
            PostData bData = new PostData();
            bData.Reply = "?";
            int aDataCount = arrPostData.Count;
            bool hasFind = false;
            for (int i = 0; i < aDataCount; i++)
            {
                bData = (PostData)arrPostData[i];
                // The non-short-circuit & evaluates all five comparisons; the result is the same
                // as with &&.
                if ((bData.AllTestID == aData.AllTestID)
                    & (bData.TableName == aData.TableName)
                    & (bData.TableID == aData.TableID)
                    & (bData.ChildTableID == aData.ChildTableID)
                    & (bData.StyleID == aData.StyleID)
                    )
                {
                    hasFind = true;
                    // Type "ANSWER" matches an entry but copies nothing into it; only REPLY and
                    // SCORE update fields.
                    switch (Type)
                    {
                        case "REPLY":
                            bData.Reply = aData.Reply;
                            break;
                        case "SCORE":
                            bData.Score = aData.Score;
                            break;
                    };
                    arrPostData[i] = bData;
                    break;
                }
            }
            // A field with no matching entry is added whole, carrying whatever Reply and Score it
            // was built with.
            if (!hasFind)
            {
                arrPostData.Add(aData);
            }
        }



        /// <summary>
        /// Builds one summary row with six cells: name, question count, correct count, total score,
        /// correct score, and correct score divided by total score in "p" format. For example, 8 of
        /// 10 points gives 0.8, shown as a percentage.
        /// </summary>
        private HtmlTableRow GetOneRow(string TableName,
            int TestCount, int TestRightCount, double TestScore, double TestRightScore)
        {
            HtmlTableRow aRow = new HtmlTableRow();
            HtmlTableCell aCell = new HtmlTableCell();
            aCell.InnerText = TableName;
            aCell.Align = "center";
            aCell.BorderColor = "#CCCCCC";
            aRow.Cells.Add(aCell);

            aCell = new HtmlTableCell();
            aCell.InnerText = TestCount.ToString();
            aCell.Align = "center";
            aCell.BorderColor = "#CCCCCC";
            aRow.Cells.Add(aCell);

            aCell = new HtmlTableCell();
            aCell.InnerText = TestRightCount.ToString();
            aCell.Align = "center";
            aCell.BorderColor = "#CCCCCC";
            aRow.Cells.Add(aCell);

            aCell = new HtmlTableCell();
            aCell.InnerText = TestScore.ToString();
            aCell.Align = "center";
            aCell.BorderColor = "#CCCCCC";
            aRow.Cells.Add(aCell);

            aCell = new HtmlTableCell();
            aCell.InnerText = TestRightScore.ToString();
            aCell.Align = "center";
            aCell.BorderColor = "#CCCCCC";
            aRow.Cells.Add(aCell);

            double pctScore = TestRightScore / TestScore;
            aCell = new HtmlTableCell();
            aCell.InnerText = pctScore.ToString("p");
            aCell.Align = "center";
            aCell.BorderColor = "#CCCCCC";
            aRow.Cells.Add(aCell);
            return aRow;
        }
        /// <summary>
        /// Post 结构
        /// </summary>
        private struct PostData
        {
            /// <summary>
            /// These five fields together identify one question; SetArrPostData matches entries on
            /// them.
            /// </summary>
            public int AllTestID;
            public string TableName;
            public int TableID;
            public int ChildTableID;
            /// <summary>
            /// Filled from the database by SetAnswer, not from the form.
            /// </summary>
            public string Answer;
            /// <summary>
            /// Starts as "?" and keeps it when no REPLY field arrives for the question.
            /// </summary>
            public string Reply;
            /// <summary>
            /// Comes from the SCORE field and is the weight summed in GetValueFromArrPostData.
            /// </summary>
            public double Score;
            public int StyleID;
        }


        private void GetPostData()
        {
            // Starts a fresh list on each call, so entries never carry over between requests.
            arrPostData = new ArrayList();
            int PostItemCount = Request.Form.Keys.Count;
            string PostName;
            string PostValue;
            string[] arrPostName = null;

            PostData aData = new PostData();
            for (int i = 0; i < PostItemCount; i++)
            {
                PostName = Request.Form.Keys[i].ToString();
                PostValue = Request.Form[i].ToString();

                // A name such as REPLY_3_XTEST_15_0_2 splits into kind, AllTestID 3, table XTEST,
                // TableID 15, ChildTableID 0 and StyleID 2.
                arrPostName = PostName.Split('_');
                PostName = arrPostName[0].ToUpper();
                // Only these three prefixes are parsed; every other form key is skipped.
                if (PostName.Equals("ANSWER") || PostName.Equals("REPLY") || PostName.Equals("SCORE"))
                {
                    aData.Reply = "?";
                    aData.AllTestID = Convert.ToInt32(arrPostName[1]);
                    aData.TableName = arrPostName[2].ToUpper();
                    aData.TableID = Convert.ToInt32(arrPostName[3]);
                    aData.ChildTableID = Convert.ToInt32(arrPostName[4]);
                    aData.StyleID = Convert.ToInt32(arrPostName[5]);

                    switch (PostName)
                    {
                        case "REPLY":
                            // An XTEST reply posted as "A,C" becomes "AC" before it is compared
                            // with Answer.
                            if (aData.TableName == "XTEST")
                            {
                                aData.Reply = PostValue.Replace(",", "");
                            }
                            else if (aData.TableName == "TKTEST")
                            {
                                // ASCII and full-width commas both become spaces; grading later
                                // strips spaces, so "x,y" compares as "xy".
                                aData.Reply = PostValue.Replace(",", " ");
                                aData.Reply = aData.Reply.Replace("，", " ");
                            }
                            else
                            {
                                aData.Reply = PostValue;
                            }
                            break;
                        case "SCORE":
                            aData.Score = Convert.ToDouble(PostValue);
                            break;
                    }
                    // PostName doubles as the Type argument, deciding which field SetArrPostData
                    // copies into an existing entry.
                    this.SetArrPostData(aData, PostName);
                }
            }
        }

        /// <summary>
        /// 从arrPostData里取数据
        /// </summary>
        private void GetValueFromArrPostData(
            int StyleID,
            ref double TestScore,
            ref double TestRightScore,
            ref int TestCount,
            ref int TestRightCount)
        {
            // The ref outputs are reset first because ViewPostData passes the same variables for
            // every style.
            TestScore = 0d;
            TestRightScore = 0d;
            TestCount = 0;
            TestRightCount = 0;
            string Answer, Reply;
            foreach (PostData aData in arrPostData)
            {
                if (aData.StyleID == StyleID)
                {
                    TestScore = TestScore + aData.Score;
                    TestCount = TestCount + 1;
                    // For TKTEST, spaces are removed from both sides; every other type needs an
                    // exact, case-sensitive match.
                    if (aData.TableName == "TKTEST")
                    {
                        Answer = aData.Answer.Replace(" ", "");
                        Reply = aData.Reply.Replace(" ", "");
                    }
                    else
                    {
                        Answer = aData.Answer;
                        Reply = aData.Reply;
                    }
                    if (Answer.Equals(Reply))
                    {
                        // A question adds its Score to the correct total only when the reply
                        // matches; otherwise it counts toward TestScore alone.
                        TestRightScore = TestRightScore + aData.Score;
                        TestRightCount = TestRightCount + 1;
                    }
                }
            }
        }


        /// <summary>
        /// 将做练习的情况列出
        /// </summary>
        private void ViewPostData(int TKID)
        {
            double TestScore = 0d;//测试试题总分
            double TestRightScore = 0d;//测试试题正确分
            int TestCount = 0;//测试试题总数
            int TestRightCount = 0;//测试试题正确数
            double AllTestScore = 0d;
            double AllTestRightScore = 0d;
            int AllTestTestCount = 0;
            int AllTestRightCount = 0;
            int StyleID;
            string Style;
            string SQL = "SELECT StyleID,Style FROM Style";
            DataTable dt = db.CreateDataTable(SQL, TKID);
            // Each Style row is totalled separately from arrPostData, matched by StyleID.
            foreach (DataRow dr in dt.Rows)
            {
                StyleID = Convert.ToInt32(dr["StyleID"].ToString());
                Style = dr["Style"].ToString();
                this.GetValueFromArrPostData(StyleID, ref TestScore, ref TestRightScore, ref TestCount, ref TestRightCount);
                // Styles whose summed score is 0 get no row and add nothing to the grand totals.
                if (TestScore > 0d)
                {
                    Table1.Rows.Add(this.GetOneRow(Style, TestCount, TestRightCount, TestScore, TestRightScore));
                    AllTestScore = AllTestScore + TestScore;
                    AllTestRightScore = AllTestRightScore + TestRightScore;
                    AllTestTestCount = AllTestTestCount + TestCount;
                    AllTestRightCount = AllTestRightCount + TestRightCount;
                }
            }
            // The total row uses the sums of the styles that were shown.
            Table1.Rows.Add(this.GetOneRow("合计", AllTestTestCount, AllTestRightCount, AllTestScore, AllTestRightScore));
            TableRow aRow = new TableRow();
            TableCell aCell = new TableCell();

            aCell.VerticalAlign = VerticalAlign.Middle;
            aCell.Width = 800;
            aCell.Text = "说明:下列试题中，题干显示为红色表示您答错或没有作答的试题。";
            aCell.ForeColor = System.Drawing.Color.Green;
            aCell.Font.Bold = true;
            aCell.Font.Size = 14;
            aRow.Cells.Add(aCell);

            tblAllTest.Rows.Add(aRow);
            // Cptid must be in the session as a numeric string; it selects the chapter passed to
            // CreateAllTest.
            string Cptid = Session["Cptid"].ToString();
            string TK = Session["TKID"].ToString();
            this.CreateAllTest(Convert.ToInt32(Cptid), TKID);
        }

        #region Web 窗体设计器生成的代码
        /// <summary>
        /// InitializeComponent is empty; base.OnInit still runs the standard page initialization.
        /// </summary>
        override protected void OnInit(EventArgs e)
        {
            //
            // CODEGEN: 该调用是 ASP.NET Web 窗体设计器所必需的。
            //
            InitializeComponent();
            base.OnInit(e);
        }

        /// <summary>
        /// 设计器支持所需的方法 - 不要使用代码编辑器修改
        /// 此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
        }
        #endregion
        /// <summary>
        /// Walks every Style row and, for each known question type, has CreateWrongTest build a
        /// table of that type's questions using the replies posted for it.
        /// </summary>
        private void CreateAllTest(int Cptid, int TKID)
        {
            Table tblTmp = null;
            TableRow aRow;
            TableCell aCell;
            string SQL = "SELECT * FROM Style";
            DataTable dt = db.CreateDataTable(SQL, TKID);
            string Style, Explain, QueType;
            int StyleID;
            double QueScore;
            // StyleCount only advances when a section header is written, so a style whose table
            // comes back empty does not use up a number.
            int StyleCount = 1;
            string StyleChinese;
            foreach (DataRow dr in dt.Rows)
            {
                Style = dr["Style"].ToString();
                Explain = dr["Explain"].ToString();
                QueType = dr["Type"].ToString();
                StyleID = Convert.ToInt32(dr["StyleID"].ToString());
                QueScore = Convert.ToDouble(dr["Score"].ToString());
                // The number is taken before the switch, so each header uses the current count
                // before it advances.
                StyleChinese = MyCreateWrongTest.GetChineseNum(StyleCount);
                // Each case gathers Reply strings for its TableName in the order the fields were
                // posted, with no IDs. It sets the per-type score from the Style row's Score and
                // calls the matching CreateTrain method.
                switch (QueType)
                {
                    case "ATEST":
                        ArrayList arrATestAnswer = new ArrayList();
                        foreach (PostData aData in arrPostData)
                        {
                            if (aData.TableName == "ATEST")
                            {
                                arrATestAnswer.Add(aData.Reply);
                            }
                        }
                        MyCreateWrongTest.ATEST_Score = QueScore;
                        tblTmp = MyCreateWrongTest.CreateTrainATEST(Cptid/*章节ID*/, StyleID/*题型ID*/, Style/*题型名称*/, TKID, arrATestAnswer);
                        break;
                    case "BTEST":
                        ArrayList arrBTestAnswer = new ArrayList();
                        foreach (PostData aData in arrPostData)
                        {
                            if (aData.TableName == "BTEST")
                            {
                                arrBTestAnswer.Add(aData.Reply);
                            }
                        }
                        MyCreateWrongTest.BTEST_Score = QueScore;
                        tblTmp = MyCreateWrongTest.CreateTrainBTEST(Cptid/*章节ID*/, StyleID/*题型ID*/, Style/*题型名称*/, TKID, arrBTestAnswer);
                        break;
                    case "A3TEST":
                        ArrayList arrA3TestAnswer = new ArrayList();
                        foreach (PostData aData in arrPostData)
                        {
                            if (aData.TableName == "A3TEST")
                            {
                                arrA3TestAnswer.Add(aData.Reply);
                            }
                        }
                        MyCreateWrongTest.A3TEST_Score = QueScore;
                        // A3TEST is the only call with an extra argument, passed as false.
                        tblTmp = MyCreateWrongTest.CreateTrainA3TEST(Cptid/*章节ID*/, StyleID/*题型ID*/, Style/*题型名称*/, TKID, false, arrA3TestAnswer);
                        break;
                    case "XTEST":
                        ArrayList arrXTestAnswer = new ArrayList();
                        foreach (PostData aData in arrPostData)
                        {
                            if (aData.TableName == "XTEST")
                            {
                                arrXTestAnswer.Add(aData.Reply);
                            }
                        }
                        MyCreateWrongTest.XTEST_Score = QueScore;
                        tblTmp = MyCreateWrongTest.CreateTrainXTEST(Cptid/*章节ID*/, StyleID/*题型ID*/, Style/*题型名称*/, TKID, arrXTestAnswer);
                        break;
                    case "TKTEST":
                        ArrayList arrTKTestAnswer = new ArrayList();
                        foreach (PostData aData in arrPostData)
                        {
                            if (aData.TableName == "TKTEST")
                            {
                                arrTKTestAnswer.Add(aData.Reply);
                            }
                        }
                        MyCreateWrongTest.TKTEST_Score = QueScore;
                        tblTmp = MyCreateWrongTest.CreateTrainTKTEST(Cptid/*章节ID*/, StyleID/*题型ID*/, Style/*题型名称*/, TKID, arrTKTestAnswer);
                        break;
                    case "JDTEST":
                        ArrayList arrJDTestAnswer = new ArrayList();
                        foreach (PostData aData in arrPostData)
                        {
                            if (aData.TableName == "JDTEST")
                            {
                                arrJDTestAnswer.Add(aData.Reply);
                            }
                        }
                        MyCreateWrongTest.JDTEST_Score = QueScore;
                        tblTmp = MyCreateWrongTest.CreateTrainJDTEST(Cptid/*章节ID*/, StyleID/*题型ID*/, Style/*题型名称*/, TKID, arrJDTestAnswer);
                        break;
                    case "PDTEST":
                        ArrayList arrPDTestAnswer = new ArrayList();
                        foreach (PostData aData in arrPostData)
                        {
                            if (aData.TableName == "PDTEST")
                            {
                                arrPDTestAnswer.Add(aData.Reply);
                            }
                        }
                        MyCreateWrongTest.PDTEST_Score = QueScore;
                        tblTmp = MyCreateWrongTest.CreateTrainPDTEST(Cptid/*章节ID*/, StyleID/*题型ID*/, Style/*题型名称*/, TKID, arrPDTestAnswer);
                        break;
                    // For an unknown type, writes a numbered header and a red notice, and leaves
                    // tblTmp null so the block below adds nothing more.
                    default:
                        tblTmp = null;
                        StyleCount = StyleCount + 1;
                        aRow = new TableRow();
                        aCell = new TableCell();
                        aCell.VerticalAlign = VerticalAlign.Middle;
                        aCell.Text = StyleChinese + "、" + Explain;
                        aCell.Attributes.Add("class", "tixing");
                        aCell.Font.Bold = true;
                        aCell.Font.Size = 18;
                        aRow.Cells.Add(aCell);
                        tblAllTest.Rows.Add(aRow);
                        aRow = new TableRow();
                        aCell = new TableCell();
                        aCell.VerticalAlign = VerticalAlign.Middle;
                        aCell.Text = string.Format("<span style='color: #FF0000;'>尚未有{0}此种题型的处理办法，请与作者联系</span>", QueType);
                        aCell.Font.Bold = true;
                        aCell.Font.Size = 18;
                        aRow.Cells.Add(aCell);
                        tblAllTest.Rows.Add(aRow);
                        break;
                }
                // A header and the question table are added only when the returned table has rows.
                if (tblTmp != null && tblTmp.Rows.Count > 0)
                {
                    StyleCount = StyleCount + 1;
                    aRow = new TableRow();
                    aCell = new TableCell();
                    aCell.VerticalAlign = VerticalAlign.Middle;
                    aCell.Text = StyleChinese + "、" + Explain;
                    aCell.Attributes.Add("class", "tixing");
                    aRow.Cells.Add(aCell);
                    tblAllTest.Rows.Add(aRow);
                    aRow = new TableRow();
                    aCell = new TableCell();
                    aCell.VerticalAlign = VerticalAlign.Middle;
                    aCell.Controls.Add(tblTmp);
                    aRow.Cells.Add(aCell);
                    tblAllTest.Rows.Add(aRow);
                }
            }
        }
        /// <summary>
        /// Rebuilds the test URL from the session, for example Srcid 1, Sbjid 2, Cptid 3 and TKID 4
        /// give Train_Test.aspx?Srcid=1&amp;Sbjid=2&amp;Cptid=3&amp;TKID=4.
        /// </summary>
        protected void btnReTest_Click(object sender, EventArgs e)
        {
            string Srcid = Session["Srcid"].ToString();
            string Sbjid = Session["Sbjid"].ToString();
            string Cptid = Session["Cptid"].ToString();
            string TKID = Session["TKID"].ToString();
            string Curl = "Train_Test.aspx?Srcid={0}&Sbjid={1}&Cptid={2}&TKID={3}";
            Curl = string.Format(Curl, Srcid, Sbjid, Cptid, TKID);
            Response.Redirect(Curl);
        }
    }
}
