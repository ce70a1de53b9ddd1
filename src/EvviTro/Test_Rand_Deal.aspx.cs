/*
 * Grades a submitted random practice test and shows the results. On the first request, GetPostData
 * turns each form key of the form Type_AllTestID_TableName_TableID_ChildTableID_StyleID into an
 * entry in arrPostData. SetArrPostData merges the reply and score keys that belong to the same
 * question into one entry. SetAnswer then fills in each entry's correct answer from the question
 * table named by TableName. ViewPostData totals the results per style through
 * GetValueFromArrPostData and writes them with GetOneRow, then calls CreateAllTest. CreateAllTest
 * lays out each group of questions with the student's replies through MyCreateWrongTest. These
 * steps must run in this order, because each one reads what the step before it stored in
 * arrPostData.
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

namespace EvviTro
{
    public partial class Test_Rand_Deal : System.Web.UI.Page
    {

        //用于存储考生一次考试的答案
        //ATestid  试题表的ID值
        //TableName 试题表的表名
        //Answer    试题的答案
        //Reply     考生的回答
        //Score     试题的分数
        //StyleID   题型ID值
        private struct PostData
        {
            /// <summary>
            /// Together with TableName, TableID, ChildTableID and StyleID, this is the identity
            /// SetArrPostData uses to decide whether two form keys belong to the same question.
            /// </summary>
            public int AllTestID;
            public string TableName;
            public int TableID;
            public int ChildTableID;
            /// <summary>
            /// Filled by SetAnswer from the database, never from the form, and compared with Reply
            /// when scoring.
            /// </summary>
            public string Answer;
            /// <summary>
            /// Set to "?" whenever a key is parsed, so a question with no REPLY key keeps "?" as
            /// its reply.
            /// </summary>
            public string Reply;
            /// <summary>
            /// Comes only from a SCORE key; each question's score is added to both the per-style
            /// total and the correct total.
            /// </summary>
            public double Score;
            public int StyleID;
        }

        protected Label Label1;
        /// <summary>
        /// Created only in the first-request branch of Page_Load, before CreateAllTest reads it.
        /// </summary>
        CreateWrongTest MyCreateWrongTest;
        /// <summary>
        /// Holds boxed PostData values, one per distinct question, in the order their first form
        /// key appeared.
        /// </summary>
        ArrayList arrPostData;
        string ReplyEndTime;

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                MyCreateWrongTest = new CreateWrongTest();

                Top Top = (Top)this.FindControl("Top");
                Top.SetTK("返回模拟考场", "index1.aspx?TestType=2");

                // Session["TKID"] must be set; a missing value throws here. TKID is passed to
                // every db.CreateDataTable call on this page.
                int TKID = Convert.ToInt32(Session["TKID"].ToString());
                ReplyEndTime = "'" + DateTime.Now.ToString() + "'";

                // arrPostData must exist before SetAnswer fills in answers, and answers must be
                // present before ViewPostData compares them with replies.
                GetPostData();
                SetAnswer(TKID);
                ViewPostData(TKID);
            }
        }
        //设置已经提交的考生答案的数据
        private void SetAnswer(int TKID)
        {
            String OneSQL = "";
            PostData OnePostData = new PostData();
            int PostDataCount = arrPostData.Count;
            for (int i = 0; i < PostDataCount; i++)
            {
                OnePostData = (PostData)arrPostData[i];
                // BTEST and A3TEST answers are read from their item tables by ChildTableID; every
                // other supported type is read by TableID from its own table.
                switch (OnePostData.TableName)
                {
                    case "ATEST":
                        OneSQL = "SELECT Answer FROM ATEST WHERE ATestid={0}";
                        OneSQL = String.Format(OneSQL, OnePostData.TableID);
                        break;
                    case "BTEST":
                        OneSQL = "SELECT Answer FROM BTestItem WHERE BTestItemid={0}";
                        OneSQL = String.Format(OneSQL, OnePostData.ChildTableID);
                        break;
                    case "A3TEST":
                        OneSQL = "SELECT Answer FROM A3TestItem WHERE A3TestItemid={0}";
                        OneSQL = String.Format(OneSQL, OnePostData.ChildTableID);
                        break;
                    case "XTEST":
                        OneSQL = "SELECT Answer FROM XTEST WHERE XTestid={0}";
                        OneSQL = String.Format(OneSQL, OnePostData.TableID);
                        break;
                    case "JDTEST":
                        OneSQL = "SELECT Answer FROM JDTEST WHERE JDTestid={0}";
                        OneSQL = String.Format(OneSQL, OnePostData.TableID);
                        break;
                    case "TKTEST":
                        OneSQL = "SELECT Answer FROM TKTEST WHERE TKTestid={0}";
                        OneSQL = String.Format(OneSQL, OnePostData.TableID);
                        break;
                    case "PDTEST":
                        OneSQL = "SELECT Answer FROM PDTEST WHERE PDTestid={0}";
                        OneSQL = String.Format(OneSQL, OnePostData.TableID);
                        break;
                    default:
                        // For an unknown type, a message is written and the response is ended, so
                        // no grading is shown.
                        prg.WriteMSG(this.Page, String.Format("题型[{0}]暂无处理方式，请与作者联系！", OnePostData.TableName));
                        Response.End();
                        break;
                }
                DataTable dt = db.CreateDataTable(OneSQL, TKID);
                // Takes the first returned row; if the question is not found, Rows[0] throws.
                OnePostData.Answer = dt.Rows[0]["Answer"].ToString();
                // PostData is a struct, so the changed copy has to be stored back into the list,
                // or the answer would be lost.
                arrPostData[i] = OnePostData;
            }
        }

        /// <summary>
        /// Looks for an existing entry with the same five identifying fields. If it finds one, it
        /// copies only the field that Type names; if not, it appends aData whole. Example:
        /// Score_15_ATEST_7_0_2=2 followed by Reply_15_ATEST_7_0_2=B first appends an entry with
        /// Score 2 and Reply "?", then finds that entry and sets its Reply to "B".
        /// </summary>
        private void SetArrPostData(PostData aData, String Type)
        {
            PostData OneData = new PostData();
            OneData.Reply = "?";

            int Len = arrPostData.Count;
            bool IsHave = false;

            // A linear scan over every entry so far, run once for each matching form key.
            for (int i = 0; i < Len; i++)
            {
                OneData = (PostData)arrPostData[i];
                if (OneData.AllTestID == aData.AllTestID
                    && OneData.TableName == aData.TableName
                    && OneData.TableID == aData.TableID
                    && OneData.ChildTableID == aData.ChildTableID
                    && OneData.StyleID == aData.StyleID)
                {
                    IsHave = true;
                    // For Type "ANSWER", a match changes nothing, so a posted answer key only
                    // creates the entry.
                    switch (Type)
                    {
                        case "REPLY":
                            OneData.Reply = aData.Reply;
                            break;
                        case "SCORE":
                            OneData.Score = aData.Score;
                            break;
                    }
                    arrPostData[i] = OneData;
                    break;
                }
            }

            if (!IsHave)
            {
                arrPostData.Add(aData);
            }
        }

        //用于处理考生的回答
        private void ViewPostData(int TKID)
        {
            // Reset for each style by GetValueFromArrPostData through the ref parameters.
            double TestScore = 0, TestRightScore = 0;
            int TestCount = 0, TestRightCount = 0;
            //得分合计，做对的题得分合计，题量合计，做对的题量合计
            double SumTestScore = 0, SumTestRightScore = 0;
            int SumTestCount = 0, SumTestRightCount = 0;

            int StyleID;
            String Style;

            String OneSQL = "SELECT StyleID,Style FROM Style";
            DataTable dt = db.CreateDataTable(OneSQL, TKID);
            // Goes through every row of Style, not only the styles present in the test. A style
            // gets a row only when its total score is positive, so styles with no questions or
            // only zero-score questions are left out of the table and out of the totals.
            foreach (DataRow dr in dt.Rows)
            {
                StyleID = Convert.ToInt32(dr["StyleID"].ToString());
                Style = dr["Style"].ToString();
                GetValueFromArrPostData(StyleID,
                    ref TestScore, ref TestRightScore, ref TestCount, ref TestRightCount);
                if (TestScore > 0)
                {
                    Table1.Rows.Add(GetOneRow(Style, TestCount, TestRightCount, TestScore, TestRightScore));
                    SumTestScore += TestScore;
                    SumTestRightScore += TestRightScore;
                    SumTestCount += TestCount;
                    SumTestRightCount += TestRightCount;
                }
            }
            // The final row adds up only the styles that were shown above it.
            Table1.Rows.Add(GetOneRow("合计", SumTestCount, SumTestRightCount, SumTestScore, SumTestRightScore));

            //说明
            TableRow otr;
            TableCell otd;
            otr = new TableRow();
            otd = new TableCell();
            otd.VerticalAlign = VerticalAlign.Middle;
            otd.Width = 800;
            otd.Text = "说明:下列试题中，题干显示为红色表示您答错或没有作答的试题。";
            otd.ForeColor = System.Drawing.Color.Green;
            otd.Font.Bold = true;
            otd.Font.Size = 14;
            otr.Cells.Add(otd);
            tblAllTest.Rows.Add(otr);

            {
                // Builds a comma-separated list of question ids ending in -1, so the list is never
                // empty and never ends with a comma; ids 15 and 16 give "15,16,-1". The list fills
                // the IN clauses in CreateAllTest and is stored in Session["AllTestIDs"] for a
                // retest.
                String StrAllTestIDs="";
                foreach (PostData x in arrPostData)
                {
                    StrAllTestIDs += x.AllTestID + ",";
                }
                StrAllTestIDs += "-1";
                Session["AllTestIDs"] = StrAllTestIDs;
                String StrMsg = "<br><input type='submit' style='cursor:hand; background:none; border:none;background-image:url(image/button_bg.gif);width:112px;height:27px; color:#ffffff' name='Submit' value='&nbsp;重新测试' />";
                // lbRetest shows a submit button labelled as a retest above the question list.
                lbRetest.Text = String.Format(StrMsg, StrAllTestIDs);
                lbRetest.ControlStyle.ForeColor = System.Drawing.Color.Blue;
                CreateAllTest(StrAllTestIDs,TKID);
            }
        }

        #region Web 窗体设计器生成的代码
        override protected void OnInit(EventArgs e)
        {
            //
            // CODEGEN: 该调用是 ASP.NET Web 窗体设计器所必需的。
            //
            InitializeComponent();
            // InitializeComponent runs before base.OnInit, as the designer pattern expects.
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
        /// Walks arrPostData and starts a new section whenever TableName or StyleID differs from
        /// the previous entry. Grouping therefore depends on entries of one type being next to each
        /// other; if a type appears again after another type, its section is built a second time.
        /// Each section reads its title and explanation from the first matching Style row, which
        /// must exist, and uses the score of the group's first entry for the whole group.
        /// </summary>
        private void CreateAllTest(String AllTestIDs,int TKID)
        {
            Table tbl = null;
            TableRow otr;
            TableCell otd;
            String TableTitle;
            String TableExplan, SelPreSQL, SelSQL;
            // SelCount counts the sections actually shown, starting at 1, and is turned into a
            // Chinese numeral by GetChineseNum.
            int PreStyleID = -1, SelCount = 1;
            double DefaultScore;
            String PreTableName = "";
            String PreSQL = "SELECT * FROM AllTest A,ATest B,Chapter C WHERE A.TableName='ATEST' AND A.TableID=B.ATestid AND A.Cptid=C.Cptid AND A.StyleID={0} AND AllTestID in ({1})";
            String MultiSQL = "SELECT * FROM AllTest A,BTest B,Chapter C WHERE A.TableName='BTEST' AND A.TableID=B.BTestid AND A.Cptid=C.Cptid AND A.StyleID={0} AND AllTestID in ({1})";
            String A3SQL = "SELECT * FROM AllTest A,A3Test B,Chapter C WHERE A.TableName='A3TEST' AND A.TableID=B.A3Testid AND A.Cptid=C.Cptid AND A.StyleID={0} AND AllTestID in ({1})";
            String XSQL = "SELECT * FROM AllTest A,XTest B,Chapter C WHERE A.TableName='XTEST' AND A.TableID=B.XTestid AND A.Cptid=C.Cptid AND A.StyleID={0} AND AllTestID in ({1})";
            String JDSQL = "SELECT * FROM AllTest A,JDTest B,Chapter C WHERE A.TableName='JDTEST' AND A.TableID=B.JDTestid AND A.Cptid=C.Cptid AND A.StyleID={0} AND AllTestID in ({1})";
            String TKSQL = "SELECT * FROM AllTest A,TKTest B,Chapter C WHERE A.TableName='TKTEST' AND A.TableID=B.TKTestid AND A.Cptid=C.Cptid AND A.StyleID={0} AND AllTestID in ({1})";
            String PDSQL = "SELECT * FROM AllTest A,PDTest B,Chapter C WHERE A.TableName='PDTEST' AND A.TableID=B.PDTestid AND A.Cptid=C.Cptid AND A.StyleID={0} AND AllTestID in ({1})";

            PostData OnePostData;
            foreach (PostData OnePostData_Loopvar in arrPostData)
            {
                OnePostData = (PostData)OnePostData_Loopvar;
                // Only the first entry of each contiguous run passes this test; later entries of
                // the same run are covered by the inner loops below.
                if ((PreTableName != OnePostData.TableName) || (PreStyleID != OnePostData.StyleID))
                {
                    PreTableName = OnePostData.TableName;
                    PreStyleID = OnePostData.StyleID;
                    SelPreSQL = "SELECT * FROM Style WHERE StyleID={0} AND Type ='{1}'";
                    SelPreSQL = String.Format(SelPreSQL, PreStyleID, PreTableName);
                    DataTable dt = db.CreateDataTable(SelPreSQL, TKID);
                    TableTitle = dt.Rows[0]["Style"].ToString();
                    TableExplan = dt.Rows[0]["Explain"].ToString();
                    DefaultScore = OnePostData.Score;
                    String ChineseNum = MyCreateWrongTest.GetChineseNum(SelCount);
                    switch (PreTableName)
                    {
                        case "ATEST":
                            ArrayList arrAText = new ArrayList();
                            // Gathers the replies of every ATEST entry with this style, in list
                            // order, for CreateATEST to pair with the selected questions.
                            foreach (PostData OnePostData2 in arrPostData)
                            {
                                if (OnePostData2.TableName == "ATEST" && OnePostData2.StyleID == PreStyleID)
                                {
                                    arrAText.Add(OnePostData2.Reply); //学生答案
                                }
                            }
                            // The IN clause restricts the query to the submitted questions, and
                            // StyleID restricts it to this style.
                            SelSQL = String.Format(PreSQL, PreStyleID,AllTestIDs);
                            MyCreateWrongTest.ATEST_Score = DefaultScore;
                            // The false argument is passed the same way for every question type.
                            tbl = MyCreateWrongTest.CreateATEST(SelSQL, PreStyleID, TableTitle, TKID,false,arrAText);
                            break;
                        case "BTEST":
                            ArrayList arrBText = new ArrayList();
                            foreach (PostData OnePostData2 in arrPostData)
                            {
                                if (OnePostData2.TableName == "BTEST" && OnePostData2.StyleID == PreStyleID)
                                {
                                    arrBText.Add(OnePostData2.Reply); //学生答案
                                }
                            }
                            MyCreateWrongTest.BTEST_Score = DefaultScore;
                            SelSQL = String.Format(MultiSQL, PreStyleID,AllTestIDs);
                            tbl = MyCreateWrongTest.CreateBTEST(SelSQL, PreStyleID, TableTitle, TKID,false,arrBText);
                            break;
                        case "A3TEST":
                            ArrayList arrA3Text = new ArrayList();
                            foreach (PostData OnePostData2 in arrPostData)
                            {
                                if (OnePostData2.TableName == "A3TEST" && OnePostData2.StyleID == PreStyleID)
                                {
                                    arrA3Text.Add(OnePostData2.Reply); //学生答案
                                }
                            }
                            MyCreateWrongTest.A3TEST_Score = DefaultScore;
                            SelSQL = String.Format(A3SQL, PreStyleID,AllTestIDs);
                            tbl = MyCreateWrongTest.CreateA3TEST(SelSQL, PreStyleID, TableTitle, TKID,false,arrA3Text);
                            break;
                        case "XTEST":
                            ArrayList arrXText = new ArrayList();
                            foreach (PostData OnePostData2 in arrPostData)
                            {
                                if (OnePostData2.TableName == "XTEST" && OnePostData2.StyleID == PreStyleID)
                                {
                                    arrXText.Add(OnePostData2.Reply); //学生答案
                                }
                            }
                            MyCreateWrongTest.XTEST_Score = DefaultScore;
                            SelSQL = String.Format(XSQL, PreStyleID,AllTestIDs);
                            tbl = MyCreateWrongTest.CreateXTEST(SelSQL, PreStyleID, TableTitle, TKID,false,arrXText);
                            break;
                        case "JDTEST":
                            ArrayList arrJDText = new ArrayList();
                            foreach (PostData OnePostData2 in arrPostData)
                            {
                                if (OnePostData2.TableName == "JDTEST" && OnePostData2.StyleID == PreStyleID)
                                {
                                    arrJDText.Add(OnePostData2.Reply); //学生答案
                                }
                            }
                            MyCreateWrongTest.JDTEST_Score = DefaultScore;
                            SelSQL = String.Format(JDSQL, PreStyleID,AllTestIDs);
                            tbl = MyCreateWrongTest.CreateJDTEST(SelSQL, PreStyleID, TableTitle, TKID,false,arrJDText);
                            break;
                        case "TKTEST":
                            ArrayList arrTKText = new ArrayList();
                            foreach (PostData OnePostData2 in arrPostData)
                            {
                                if (OnePostData2.TableName == "TKTEST" && OnePostData2.StyleID == PreStyleID)
                                {
                                    arrTKText.Add(OnePostData2.Reply); //学生答案
                                }
                            }
                            MyCreateWrongTest.TKTEST_Score = DefaultScore;
                            SelSQL = String.Format(TKSQL, PreStyleID, AllTestIDs);
                            tbl = MyCreateWrongTest.CreateTKTEST(SelSQL, PreStyleID, TableTitle, TKID,false,arrTKText);
                            break;
                        case "PDTEST":
                            ArrayList arrPDText = new ArrayList();
                            foreach (PostData OnePostData2 in arrPostData)
                            {
                                if (OnePostData2.TableName == "PDTEST" && OnePostData2.StyleID == PreStyleID)
                                {
                                    arrPDText.Add(OnePostData2.Reply); //学生答案
                                }
                            }
                            MyCreateWrongTest.PDTEST_Score = DefaultScore;
                            SelSQL = String.Format(PDSQL, PreStyleID,AllTestIDs);
                            tbl = MyCreateWrongTest.CreatePDTEST(SelSQL, PreStyleID, TableTitle, TKID,false,arrPDText);
                            break;

                    }
                    // For a type with no case above, a numbered header and a notice are added
                    // instead of a question table.
                    if (PreTableName != "ATEST" && PreTableName != "BTEST" && PreTableName != "A3TEST" && PreTableName != "XTEST" && PreTableName != "JDTEST"&& PreTableName != "TKTEST"&& PreTableName != "PDTEST")
                    {
                        SelCount = SelCount + 1;
                        otr = new TableRow();
                        otd = new TableCell();
                        otd.VerticalAlign = VerticalAlign.Middle;
                        otd.Text = ChineseNum + "、" + TableExplan;
                        otd.Attributes.Add("class", "tixing");
                        otd.Font.Bold = true;
                        otd.Font.Size = 18;
                        otr.Cells.Add(otd);
                        tblAllTest.Rows.Add(otr);
                        otr = new TableRow();
                        otd = new TableCell();
                        otd.VerticalAlign = VerticalAlign.Middle;
                        otd.Text = "尚未有此种题型的处理办法，请与作者联系";
                        otd.Font.Bold = true;
                        otd.Font.Size = 18;
                        otr.Cells.Add(otd);
                        tblAllTest.Rows.Add(otr);
                    }
                    // A type whose query returns no rows gets no header and does not advance the
                    // section number.
                    if (tbl.Rows.Count > 0)
                    {
                        SelCount = SelCount + 1;
                        otr = new TableRow();
                        otd = new TableCell();
                        otd.VerticalAlign = VerticalAlign.Middle;
                        otd.Text = ChineseNum + "、" + TableExplan;
                        otd.Attributes.Add("class", "tixing");
                        otr.Cells.Add(otd);
                        tblAllTest.Rows.Add(otr);
                        otr = new TableRow();
                        otd = new TableCell();
                        otd.VerticalAlign = VerticalAlign.Middle;
                        otd.Controls.Add(tbl);
                        otr.Cells.Add(otd);
                        tblAllTest.Rows.Add(otr);
                    }
                }
            }
            //用于再次测试考题的AllTestID的“序列”
            Session["AllTestIDs"] = AllTestIDs ;
            // The retest button is added as the final centred row of tblAllTest.
            String StrMsg = "<input type='submit' style='cursor:hand; background:none; border:none;background-image:url(image/button_bg.gif);width:112px;height:27px; color:#ffffff' name='Submit' value='&nbsp;重新测试' />";
            otr = new TableRow();
            otd = new TableCell();
            otd.VerticalAlign = VerticalAlign.Middle;
            otd.HorizontalAlign = HorizontalAlign.Center;
            otd.Text = String.Format(StrMsg, AllTestIDs);
            otd.Font.Bold = true;
            otd.Font.Size = 18;
            otr.Cells.Add(otd);
            tblAllTest.Rows.Add(otr);
        }




        //根据题型的ID值，来找到这种题型的相关成绩
        private void GetValueFromArrPostData(int StyleID,ref double TestScore, ref double TestRightScore, ref int TestCount, ref int TestRightCount)
        {
            // The four totals are zeroed first, so values from the previous style do not carry
            // over.
            TestScore = 0;
            TestRightScore = 0;
            TestCount = 0;
            TestRightCount = 0;
            foreach (PostData OnePostData in arrPostData)
            {
                if (OnePostData.StyleID == StyleID)
                {
                    TestScore += OnePostData.Score;
                    TestCount += 1;
                    string sAnswer, sReply;
                    // Fill-in answers are compared with all spaces removed. For example, the
                    // stored answer "a b" and the reply "a,b" (turned into "a b" by GetPostData)
                    // both become "ab" and count as correct.
                    if (OnePostData.TableName == "TKTEST")
                    {
                        sAnswer = OnePostData.Answer.Replace(" ","");
                        sReply = OnePostData.Reply.Replace(" ", "");
                    }
                    else
                    {
                        sAnswer = OnePostData.Answer;
                        sReply = OnePostData.Reply;
                    }
                    // String.Equals is ordinal and case-sensitive, so "ab" and "AB" do not match.
                    if (sAnswer.Equals(sReply))
                    {
                        TestRightScore += OnePostData.Score;
                        TestRightCount += 1;
                    }
                }
            }
        }

        //取得网页上传送来的参数，放入到数据中
        private void GetPostData()
        {
            // Rebuilt on every call, so entries always reflect the current form only.
            arrPostData = new ArrayList();
            int Count = Request.Form.Keys.Count;
            string StrKey,StrValue,Strype;
            string[] arr = null;
            // One struct is reused for every key; only Reply is reset each time, so a field that a
            // key does not set keeps the value from the previous key.
            PostData OnePostData = new PostData();
            for (int i = 0; i < Count; i++)
            {
                StrKey = Request.Form.Keys[i].ToString();   //结构如：“Answer_$2_ATEST_$3_$2_$1.0”
                StrValue = Request.Form[i].ToString();
                // Example: "Reply_15_ATEST_7_0_2" gives AllTestID 15, TableName ATEST, TableID 7,
                // ChildTableID 0 and StyleID 2. A matching key with fewer than six parts, or with
                // non-numeric id parts, throws.
                arr = StrKey.Split('_');
                Strype = arr[0].ToUpper();
                // The prefix is upper-cased, so matching ignores case; keys with other prefixes,
                // such as the submit button, are skipped.
                if (Strype.Equals("ANSWER") || Strype.Equals("REPLY") || Strype.Equals("SCORE"))
                {
                    OnePostData.Reply = "?";
                    OnePostData.AllTestID = Convert.ToInt32(arr[1]);
                    OnePostData.TableName = arr[2].ToUpper();
                    OnePostData.TableID = Convert.ToInt32(arr[3]);
                    OnePostData.ChildTableID = Convert.ToInt32(arr[4]);
                    OnePostData.StyleID = Convert.ToInt32(arr[5]);
                    switch (Strype)
                    {
                        case "REPLY":
                            if (OnePostData.TableName == "XTEST")
                            {
                                // Multiple-choice values posted as "A,C" become "AC".
                                OnePostData.Reply = StrValue.Replace(",", ""); 
                            }
                            else if (OnePostData.TableName == "TKTEST")
                            {
                                // Fill-in replies use commas as separators, both ASCII and
                                // full-width; they become spaces here and are removed again when
                                // graded.
                                OnePostData.Reply = StrValue.Replace(",", " "); //20070311
                                OnePostData.Reply = OnePostData.Reply.Replace("，", " "); //20080528 考生答案里使用中文逗号，也作为分隔符
                            }
                            else if (OnePostData.TableName == "A3TEST")
                            {
                                // Both ASCII and full-width commas are removed, so a posted "A,B"
                                // becomes "AB".
                                OnePostData.Reply = StrValue.Replace(",", ""); //20080328 连续型多选不存在“，”
                                OnePostData.Reply = OnePostData.Reply.Replace("，", ""); //20080328 连续型多选不存在“，”
                            }
                            else
                            {
                                OnePostData.Reply = StrValue;
                            }
                            break;
                        case "SCORE":
                            OnePostData.Score = Convert.ToDouble(StrValue);
                            break;
                    }
                    SetArrPostData(OnePostData, Strype);
                }
            }
        }

        #region 得到一行显示成绩的列
        /// <summary>
        /// Builds six cells: label, question count, correct count, total score, correct score, and
        /// the correct score as a share of the total.
        /// </summary>
        private HtmlTableRow GetOneRow(string TableName, int TestCount, int TestRightCount, double TestScore, double TestRightScore)
        {
            double TestRate;
            HtmlTableRow otr = new HtmlTableRow();
            HtmlTableCell otd = new HtmlTableCell();
            otd.InnerText = TableName;
            otd.Align = "center";
            otd.BorderColor = "#CCCCCC";
            otr.Cells.Add(otd);
            otd = new HtmlTableCell();
            otd.InnerText = TestCount.ToString();
            otd.Align = "center";
            otd.BorderColor = "#CCCCCC";
            otr.Cells.Add(otd);
            otd = new HtmlTableCell();
            otd.InnerText = TestRightCount.ToString();
            otd.Align = "center";
            otd.BorderColor = "#CCCCCC";
            otr.Cells.Add(otd);
            otd = new HtmlTableCell();
            otd.InnerText = TestScore.ToString();
            otd.Align = "center";
            otd.BorderColor = "#CCCCCC";
            otr.Cells.Add(otd);
            otd = new HtmlTableCell();
            otd.InnerText = TestRightScore.ToString();
            otd.Align = "center";
            otd.BorderColor = "#CCCCCC";
            otr.Cells.Add(otd);
            // Example: 4 correct points out of 6 gives 0.6667, which the "p" format shows as a
            // percentage, such as 66.67 %, in the current culture's style.
            TestRate = TestRightScore / TestScore;
            otd = new HtmlTableCell();
            otd.InnerText = TestRate.ToString("p");
            otd.Align = "center";
            otd.BorderColor = "#CCCCCC";
            otr.Cells.Add(otd);
            return otr;
        }
        #endregion
    }
}
