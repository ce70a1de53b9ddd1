/*
 * Rebuilds a submitted test paper for review. It collects the posted answer fields into a list of
 * PostData entries, looks up each item's correct answer, and renders each question type as a
 * section of tblAllTest, followed by a submit button. Page_Load fixes the order of work:
 * GetPostData fills arrPostData, SetAnswer enriches it in place, and CreateAllTest walks it to
 * build sections, handing the question markup to a CreateTest instance. The paper's TKID and
 * AllTestIDs come from session state, not from the request. GetValueFromArrPostData and GetOneRow
 * tally and format per-type counts, scores and a right-score rate from the same list.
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
    /// <summary>
    /// 机试考试--答题
    /// </summary>
    public class RandReTest : System.Web.UI.Page
    {
        #region 定义结构及对象
        /// <summary>
        /// Created on first load in Page_Load. CreateAllTest sets its per-type score property
        /// before each Create call, so its state carries from one section to the next.
        /// </summary>
        private CreateTest MyCreateTest;
        //结构体声明及定义
        private struct PostData		//定义保存答题的结构
        {
            /// <summary>
            /// The five fields AllTestID, TableName, TableID, ChildTableID and StyleID together
            /// identify one answered item. SetArrPostData merges posted fields that share all five.
            /// </summary>
            public int AllTestID;
            public string TableName;
            public int TableID;
            public int ChildTableID;
            public string Answer;
            public string Reply;
            public double Score;
            public int StyleID;
        }
        private struct StyleData	//定义从AllTest取得的题型结构
        {
            public int StyleID;
            public string Style;
            public string Explain;
            public string sType;
            public double Score;
            public int StyleNum;
        }
        private ArrayList arrStyleData;
        /// <summary>
        /// Holds boxed PostData structs in form-key order, and GetPostData creates it anew on each
        /// first load. Reading an element yields a copy, so any change must be written back by
        /// index.
        /// </summary>
        private ArrayList arrPostData;

        /// <summary>
        /// Set to the current time in current-culture format, wrapped in single quotes.
        /// </summary>
        private string ReplyEndTime;
        #endregion

        protected Top Top;
        protected Label lbTKName;
        protected Table tblAllTest;
        protected Bottom Bottom;

        protected void Page_Load(object sender, System.EventArgs e)
        {
            // 在此处放置用户代码以初始化页面
            if (!this.IsPostBack)
            {
                this.MyCreateTest = new CreateTest();
                Top T = (Top)this.FindControl("Top");
                T.SetTK("返回模拟考场", "index1.aspx?TestType=2");

                // Session must hold TKID and AllTestIDs. If either is missing, ToString on null
                // throws NullReferenceException.
                int TKID = Convert.ToInt32(Session["TKID"].ToString());

                string QueryString = "SELECT TKName FROM TK WHERE TKID={0}";
                QueryString = string.Format(QueryString, TKID);
                DataTable TKTable = Userdb.CreateDataTable(QueryString);
                // The title label keeps its markup value when no TK row matches.
                if (TKTable.Rows.Count > 0)
                {
                    this.lbTKName.Text = TKTable.Rows[0]["TKName"].ToString();
                }

                this.ReplyEndTime = "'" + DateTime.Now.ToString() + "'";	//记录得到数据的时间

                // This call must run first, because SetAnswer and CreateAllTest both read
                // arrPostData, which GetPostData creates.
                this.GetPostData();		//得到回答后的数据

                this.SetAnswer(TKID);   //得到答案

                string AllTestIDs = "";
                AllTestIDs = Session["AllTestIDs"].ToString();

                // AllTestIDs is spliced into an IN (...) list, so it must be a comma-separated
                // list of ids such as 12,15,20.
                this.CreateAllTest(AllTestIDs, TKID);

                TableRow one = new TableRow();
                one.VerticalAlign = VerticalAlign.Middle;
                one.HorizontalAlign = HorizontalAlign.Center;

                TableCell td = new TableCell();
                td.VerticalAlign = VerticalAlign.Middle;
                td.HorizontalAlign = HorizontalAlign.Center;
                td.Width = 800;
                // A plain HTML submit button, rendered as raw text in a final centered row after
                // all the sections.
                td.Text = "<br><input type='submit' style='cursor:hand; background:none; border:none;background-image:url(image/piye.gif);width:112px;height:27px; ' name='Submit' value='&nbsp;' />";

                one.Cells.Add(td);
                this.tblAllTest.Rows.Add(one);
            }
        }

        #region FromDB()取得正确答案
        /// <summary>
        /// Fills the Answer of each entry from the question's source table. ATEST, XTEST, JDTEST,
        /// TKTEST and PDTEST are looked up by TableID, while BTEST and A3TEST are looked up in
        /// their item tables by ChildTableID. For example, an entry with TableName BTEST, TableID 4
        /// and ChildTableID 9 reads BTestItem row 9.
        /// </summary>
        private void SetAnswer(int TKID)
        {
            string QueryString = "";
            PostData aPostData;
            int iCount = this.arrPostData.Count;

            for (int i = 0; i < iCount; i++)
            {
                aPostData = (PostData)this.arrPostData[i];
                switch (aPostData.TableName)
                {
                    case "ATEST":
                        QueryString = "SELECT Answer FROM ATEST WHERE ATestid={0}";
                        QueryString = string.Format(QueryString, aPostData.TableID);
                        break;
                    case "BTEST":
                        QueryString = "SELECT Answer FROM BTestItem WHERE BTestItemid={0}";
                        QueryString = string.Format(QueryString, aPostData.ChildTableID);
                        break;
                    case "A3TEST":
                        QueryString = "SELECT Answer FROM A3TestItem WHERE A3TestItemid={0}";
                        QueryString = string.Format(QueryString, aPostData.ChildTableID);
                        break;
                    case "XTEST":
                        QueryString = "SELECT Answer FROM XTEST WHERE XTestid={0}";
                        QueryString = string.Format(QueryString, aPostData.TableID);
                        break;
                    case "JDTEST":
                        QueryString = "SELECT Answer FROM JDTEST WHERE JDTestid={0}";
                        QueryString = string.Format(QueryString, aPostData.TableID);
                        break;
                    case "TKTEST":
                        QueryString = "SELECT Answer FROM TKTEST WHERE TKTestid={0}";
                        QueryString = string.Format(QueryString, aPostData.TableID);
                        break;
                    case "PDTEST":
                        QueryString = "SELECT Answer FROM PDTEST WHERE PDTestid={0}";
                        QueryString = string.Format(QueryString, aPostData.TableID);
                        break;
                    // An unknown TableName writes a message and then calls Response.End, which in
                    // Web Forms aborts the rest of the request.
                    default:
                        prg.WriteMSG(this.Page, string.Format("题型[{0}]暂无处理方式，请与作者联系！", aPostData.TableName));
                        Response.End();
                        break;
                }
                DataTable Answers = db.CreateDataTable(QueryString, TKID);

                // Assumes the lookup returns a row; an empty result makes Rows[0] throw.
                aPostData.Answer = Answers.Rows[0]["Answer"].ToString();
                // The write-back is needed because aPostData is a copy of the boxed struct.
                this.arrPostData[i] = aPostData;		//保存答案
            }
        }

        #endregion

        #region SetArrPostData()将答案保存到ArrayList中
        /// <summary>
        /// Merges one parsed form field into arrPostData. It searches linearly for an entry with
        /// the same five identifying fields. If one is found, it copies only the field named by
        /// Type: Reply for REPLY, Score for SCORE, and nothing for ANSWER. If none matches, aData
        /// is appended whole. For example, REPLY_7_ATEST_3_0_1 followed by SCORE_7_ATEST_3_0_1
        /// produce a single entry holding both the reply and the score.
        /// </summary>
        private void SetArrPostData(PostData aData, string Type)
        {
            PostData aPostData;
            aPostData.Reply = "?";	//初始化为空
            int iCount = this.arrPostData.Count;
            bool IsFind = false;
            for (int i = 0; i < iCount; i++)
            {
                aPostData = (PostData)this.arrPostData[i];
                if (aPostData.AllTestID == aData.AllTestID &&
                    aPostData.TableName == aData.TableName &&
                    aPostData.TableID == aData.TableID &&
                    aPostData.ChildTableID == aData.ChildTableID &&
                    aPostData.StyleID == aData.StyleID)
                {
                    IsFind = true;
                    switch (Type)
                    {
                        case "REPLY":
                            aPostData.Reply = aData.Reply;
                            break;
                        case "SCORE":
                            aPostData.Score = aData.Score;
                            break;
                    }
                    this.arrPostData[i] = aPostData;
                    break;
                }
            }
            if (!IsFind)
            {
                this.arrPostData.Add(aData);
            }
        }
        #endregion

        #region GetOneRow()生成指定题型的统计行
        /// <summary>
        /// Builds a six-cell statistics row: type name, item count, right count, total score, right
        /// score, and the rate TestRightScore / TestScore in percent format. For example, 20 points
        /// in total with 15 earned gives 0.75, shown as about 75.00 %; the exact text depends on
        /// culture.
        /// </summary>
        private TableRow GetOneRow(string TableName, int TestCount, int TestRightCount, double TestScore, double TestRightScore)
        {
            double TestRate;
            TableRow one = new TableRow();

            TableCell td = new TableCell();
            td.Text = TableName;
            one.Cells.Add(td);

            td = new TableCell();
            td.Text = TestCount.ToString();
            one.Cells.Add(td);

            td = new TableCell();
            td.Text = TestRightCount.ToString();
            one.Cells.Add(td);

            td = new TableCell();
            td.Text = TestScore.ToString();
            one.Cells.Add(td);

            td = new TableCell();
            td.Text = TestRightScore.ToString();
            one.Cells.Add(td);

            // Double division does not throw. A TestScore of 0 yields NaN (for 0/0) or infinity,
            // and either is formatted as text.
            TestRate = TestRightScore / TestScore;
            td = new TableCell();
            td.Text = TestRate.ToString("p");
            one.Cells.Add(td);
            return one;
        }
        #endregion

        #region GetPostData()将回答后的数据从Request.Form中取出并保存到ArrayList中
        /// <summary>
        /// Parses each posted field whose name splits on '_' into prefix, AllTestID, TableName,
        /// TableID, ChildTableID and StyleID. For example, REPLY_12_XTEST_5_0_3 gives AllTestID 12,
        /// TableName XTEST, TableID 5, ChildTableID 0 and StyleID 3. Fields with other prefixes,
        /// such as Submit, are skipped. A field with a matching prefix but fewer than six parts, or
        /// with non-numeric ids, throws.
        /// </summary>
        private void GetPostData()
        {
            this.arrPostData = new ArrayList();
            //读取POST过来的数据
            int iCount = Request.Form.Keys.Count;
            string strKey, strValue, strKey0;
            string[] strProKey = null;
            // aData is declared once outside the loop. Fields not assigned for a key, namely Score
            // and Answer, therefore keep the values from the previous matching key when a new
            // entry is appended.
            PostData aData = new PostData();
            for (int i = 0; i < iCount; i++)
            {
                strKey = Request.Form.Keys[i].ToString();
                strValue = Request.Form[i].ToString();
                strProKey = strKey.Split('_');
                // The prefix comparison is case-insensitive through ToUpper. The table name is
                // upper-cased too, so it compares equal to the upper-case labels used throughout
                // the class.
                strKey0 = strProKey[0].ToUpper();
                if (strKey0.Equals("ANSWER") || strKey0.Equals("REPLY") || strKey0.Equals("SCORE"))
                {
                    aData.Reply = "?";	//初始化为空
                    aData.AllTestID = Convert.ToInt32(strProKey[1]);
                    aData.TableName = strProKey[2].ToUpper();
                    aData.TableID = Convert.ToInt32(strProKey[3]);
                    aData.ChildTableID = Convert.ToInt32(strProKey[4]);
                    aData.StyleID = Convert.ToInt32(strProKey[5]);		//得到回传数据的通用处理

                    switch (strKey0)		//得到回传数据的可变处理
                    {
                        case "REPLY":
                            if (aData.TableName == "XTEST")
                            {
                                // Multi-choice replies arrive as comma-joined values, so A,C
                                // becomes AC.
                                aData.Reply = strValue.Replace(",", "");
                            }
                            else if (aData.TableName == "TKTEST")
                            {
                                // In fill-in replies, both ASCII and full-width commas become
                                // spaces, so x,y becomes x y. GetValueFromArrPostData later
                                // removes spaces for this type before comparing.
                                aData.Reply = strValue.Replace(",", " ");	//将“,”改为空格
                                aData.Reply = aData.Reply.Replace("，", " ");	//将"，”改为空格
                            }
                            else
                            {
                                aData.Reply = strValue;
                            }
                            break;
                        case "SCORE":
                            aData.Score = Convert.ToDouble(strValue);
                            break;
                    }

                    this.SetArrPostData(aData, strKey0);
                }
            }
        }
        #endregion

        #region GetValueFromArrPostData()从指定的数据集合中按StyleID统计本类型试题的个数、正确个数、得分、正确得分
        /// <summary>
        /// Resets the four outputs. Then, for each entry with the given StyleID, it adds the
        /// entry's Score to TestScore and counts it, and adds it to the right totals when Answer
        /// equals Reply. The comparison is exact and case-sensitive. For example, three entries of
        /// 2 points with two matches give TestScore 6, TestRightScore 4, TestCount 3 and
        /// TestRightCount 2.
        /// </summary>
        private void GetValueFromArrPostData(int StyleID, ref double TestScore, ref double TestRightScore, ref int TestCount, ref int TestRightCount)
        {
            TestScore = 0;
            TestRightScore = 0;
            TestCount = 0;
            TestRightCount = 0;
            string Answer;
            string Reply;
            foreach (PostData aData in this.arrPostData)
            {
                if (aData.StyleID == StyleID)
                {
                    TestScore = TestScore + aData.Score;
                    TestCount = TestCount + 1;
                    if (aData.TableName == "TKTEST")
                    {
                        // For TKTEST every space is removed from both sides, so an answer of a b
                        // and a reply of ab count as right.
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
                        TestRightScore = TestRightScore + aData.Score;
                        TestRightCount = TestRightCount + 1;
                    }
                }
            }
        }
        #endregion

        #region Web 窗体设计器生成的代码
        /// <summary>
        /// InitializeComponent runs before base.OnInit, so any handlers it wires are attached
        /// before the Init and Load events fire.
        /// </summary>
        override protected void OnInit(EventArgs e)
        {
            //
            // CODEGEN：该调用是 ASP.NET Web 窗体设计器所必需的。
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

        #region CreateAllTest()*** 根据条件创建练习考场 ***
        /// <summary>
        /// Walks arrPostData and starts a new section whenever TableName or StyleID differs from
        /// the previous entry, so a group renders once only if its entries are contiguous in form
        /// order. For each section it reads the Style row for the heading text and sets the
        /// matching score on MyCreateTest from the group's first entry. It then formats a query
        /// limited to this StyleID and to the AllTestIDs list, and asks MyCreateTest to build the
        /// question table.
        /// </summary>
        private void CreateAllTest(string AllTestIDs, int TKID)
        {
            Table tbl = null;
            TableRow one;
            TableCell td;
            string Style;
            string TableName = "";
            string QueryString;
            string MyStyle, MyExplain;
            int MyStyleID = 0;
            double MyStyleScore;
            // Counts sections for their labels. It advances only when a section or an
            // unsupported-type notice is emitted.
            int Num = 1;

            #region sql
            // Each query joins AllTest with one question table and Chapter; {0} is the StyleID and
            // {1} is the comma-separated AllTestIDs.
            string AllTest_ATestid = "SELECT * "
                + "FROM AllTest A,ATest B,Chapter C "
                + "WHERE A.TableName='ATEST' AND A.TableID=B.ATestid AND "
                + "A.Cptid=C.Cptid AND A.StyleID={0} "
                + "AND AllTestID in ({1})";

            string AllTest_BTestid = "SELECT * "
                + "FROM AllTest A,BTest B,Chapter C "
                + "WHERE A.TableName='BTEST' AND A.TableID=B.BTestid AND "
                + "A.Cptid=C.Cptid AND A.StyleID={0} "
                + "AND AllTestID in ({1})";

            string AllTest_A3Testid = "SELECT * "
                + "FROM AllTest A,A3Test B,Chapter C "
                + "WHERE A.TableName='A3TEST' AND A.TableID=B.A3Testid AND "
                + "A.Cptid=C.Cptid AND A.StyleID={0} "
                + "AND AllTestID in ({1})";

            string AllTest_XTestid = "SELECT * "
                + "FROM AllTest A,XTest B,Chapter C "
                + "WHERE A.TableName='XTEST' AND A.TableID=B.XTestid AND "
                + "A.Cptid=C.Cptid AND A.StyleID={0} "
                + "AND AllTestID in ({1})";

            string AllTest_JDTestid = "SELECT * "
                + "FROM AllTest A,JDTest B,Chapter C "
                + "WHERE A.TableName='JDTEST' AND A.TableID=B.JDTestid AND "
                + "A.Cptid=C.Cptid AND A.StyleID={0} "
                + "AND AllTestID in ({1})";

            string AllTest_TKTestid = "SELECT * "
                + "FROM AllTest A,TKTest B,Chapter C "
                + "WHERE A.TableName='TKTEST' AND A.TableID=B.TKTestid AND "
                + "A.Cptid=C.Cptid AND A.StyleID={0} "
                + "AND AllTestID in ({1})";

            string AllTest_PDTestid = "SELECT * "
                + "FROM AllTest A,PDTest B,Chapter C "
                + "WHERE A.TableName='PDTEST' AND A.TableID=B.PDTestid AND "
                + "A.Cptid=C.Cptid AND A.StyleID={0} "
                + "AND AllTestID in ({1})";
            #endregion

            foreach (PostData MyPostData in this.arrPostData)
            {
                // TableName starts empty and MyStyleID starts at 0, so the first entry opens a
                // section unless it has an empty name and StyleID 0.
                if (TableName != MyPostData.TableName || MyStyleID != MyPostData.StyleID)
                {
                    TableName = MyPostData.TableName;
                    MyStyleID = MyPostData.StyleID;
                    QueryString = "SELECT * FROM Style WHERE StyleID={0} AND Type ='{1}'";
                    QueryString = string.Format(QueryString, MyStyleID, TableName);
                  
                    // Rows[0] assumes a Style row exists for this StyleID and type; if none
                    // exists, it throws.
                    DataTable Styles = db.CreateDataTable(QueryString, TKID);
             
                    MyStyle = Styles.Rows[0]["Style"].ToString();
                    MyExplain = Styles.Rows[0]["Explain"].ToString();

                    // The score for the whole group is taken from its first entry.
                    MyStyleScore = MyPostData.Score;
                    // Section label produced by MyCreateTest.GetChineseNum from the running
                    // counter Num.
                    Style = MyCreateTest.GetChineseNum(Num);

                    ArrayList ThisPostData;


                    switch (TableName)
                    {
                        case "ATEST":
                            // Gathers the replies of this group in arrPostData order.
                            ThisPostData = new ArrayList();
                            foreach (PostData MyPostData1 in this.arrPostData)
                            {
                                if (MyPostData1.TableName == "ATEST" && MyPostData1.StyleID == MyStyleID)
                                {
                                    ThisPostData.Add(MyPostData1.Reply);
                                }
                            }

                            QueryString = string.Format(AllTest_ATestid, MyStyleID, AllTestIDs);
                            MyCreateTest.ATEST_Score = MyStyleScore;
                            tbl = MyCreateTest.CreateATEST(QueryString, MyStyleID, MyStyle, TKID, false, 0, "");

                            break;
                        case "BTEST":
                            ThisPostData = new ArrayList();
                            foreach (PostData MyPostData1 in this.arrPostData)
                            {
                                if (MyPostData1.TableName == "BTEST" && MyPostData1.StyleID == MyStyleID)
                                {
                                    ThisPostData.Add(MyPostData1.Reply);
                                }
                            }

                            MyCreateTest.BTEST_Score = MyStyleScore;
                            QueryString = string.Format(AllTest_BTestid, MyStyleID, AllTestIDs);
                            tbl = MyCreateTest.CreateBTEST(QueryString, MyStyleID, MyStyle, TKID, false, "");
                            break;
                        case "A3TEST":
                            ThisPostData = new ArrayList();
                            foreach (PostData MyPostData1 in this.arrPostData)
                            {
                                if (MyPostData1.TableName == "A3TEST" && MyPostData1.StyleID == MyStyleID)
                                {
                                    ThisPostData.Add(MyPostData1.Reply);
                                }
                            }

                            MyCreateTest.A3TEST_Score = MyStyleScore;
                            QueryString = string.Format(AllTest_A3Testid, MyStyleID, AllTestIDs);
                            tbl = MyCreateTest.CreateA3TEST(QueryString, MyStyleID, MyStyle, TKID, false, "");

                            break;
                        case "XTEST":
                            ThisPostData = new ArrayList();
                            foreach (PostData MyPostData1 in this.arrPostData)
                            {
                                if (MyPostData1.TableName == "XTEST" && MyPostData1.StyleID == MyStyleID)
                                {
                                    ThisPostData.Add(MyPostData1.Reply);
                                }
                            }

                            MyCreateTest.XTEST_Score = MyStyleScore;
                            QueryString = string.Format(AllTest_XTestid, MyStyleID, AllTestIDs);
                            tbl = MyCreateTest.CreateXTEST(QueryString, MyStyleID, MyStyle, TKID, false, 0, "");

                            break;
                        case "JDTEST":
                            ThisPostData = new ArrayList();
                            foreach (PostData MyPostData1 in this.arrPostData)
                            {
                                if (MyPostData1.TableName == "JDTEST" && MyPostData1.StyleID == MyStyleID)
                                {
                                    ThisPostData.Add(MyPostData1.Reply);
                                }
                            }

                            MyCreateTest.JDTEST_Score = MyStyleScore;
                            QueryString = string.Format(AllTest_JDTestid, MyStyleID, AllTestIDs);
                            tbl = MyCreateTest.CreateJDTEST(QueryString, MyStyleID, MyStyle, TKID, false, 0, "");
                            break;
                        case "TKTEST":
                            ThisPostData = new ArrayList();
                            foreach (PostData MyPostData1 in this.arrPostData)
                            {
                                if (MyPostData1.TableName == "TKTEST" && MyPostData1.StyleID == MyStyleID)
                                {
                                    ThisPostData.Add(MyPostData1.Reply);
                                }
                            }

                            MyCreateTest.TKTEST_Score = MyStyleScore;
                            QueryString = string.Format(AllTest_TKTestid, MyStyleID, AllTestIDs);
                            tbl = MyCreateTest.CreateTKTEST(QueryString, MyStyleID, MyStyle, TKID, false, 0, "");
                            break;
                        case "PDTEST":
                            ThisPostData = new ArrayList();
                            foreach (PostData MyPostData1 in this.arrPostData)
                            {
                                if (MyPostData1.TableName == "PDTEST" && MyPostData1.StyleID == MyStyleID)
                                {
                                    ThisPostData.Add(MyPostData1.Reply);
                                }
                            }

                            MyCreateTest.PDTEST_Score = MyStyleScore;
                            QueryString = string.Format(AllTest_PDTestid, MyStyleID, AllTestIDs);
                            tbl = MyCreateTest.CreatePDTEST(QueryString, MyStyleID, MyStyle, TKID, false, 0, "");
                            break;
                        // An unsupported type gets a heading row and a notice row added directly,
                        // without a built table.
                        default:

                            Num++;
                            one = new TableRow();
                            td = new TableCell();
                            td.VerticalAlign = VerticalAlign.Middle;
                            td.Text = Style + "、" + MyExplain;
                            td.Attributes.Add("class", "tixing");
                            td.Font.Bold = true;
                            td.Font.Size = 18;
                            one.Cells.Add(td);
                            this.tblAllTest.Rows.Add(one);

                            one = new TableRow();
                            td = new TableCell();
                            td.VerticalAlign = VerticalAlign.Middle;
                            td.Text = "尚未有此种题型的处理办法，请与作者联系";
                            td.Font.Bold = true;
                            td.Font.Size = 18;
                            one.Cells.Add(td);
                            this.tblAllTest.Rows.Add(one);
                            break;

                    }
                    // A built table with no rows adds nothing to the page, and Num stays
                    // unchanged.
                    if (tbl.Rows.Count > 0)
                    {
                        Num++;
                        one = new TableRow();
                        td = new TableCell();
                        td.VerticalAlign = VerticalAlign.Middle;
                        // The heading text is the section label, an enumeration comma, and the
                        // style's explanation.
                        td.Text = Style + "、" + MyExplain;
                        td.Attributes.Add("class", "tixing");

                        one.Cells.Add(td);
                        this.tblAllTest.Rows.Add(one);

                        one = new TableRow();
                        td = new TableCell();
                        td.VerticalAlign = VerticalAlign.Middle;
                        // The built question table is nested inside a single cell of tblAllTest.
                        td.Controls.Add(tbl);

                        one.Cells.Add(td);
                        this.tblAllTest.Rows.Add(one);
                    }

                }
            }
        }
        #endregion
    }
}
