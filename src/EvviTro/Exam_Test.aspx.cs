/*
 * Renders an assigned exam paper for the logged-in user and opens the answer form around it. On
 * the first request, Page_Load creates the CreateExamLogTest helper and checks the session.
 * IsExamUser then checks the exam window and the user's reply record and writes the remaining
 * countdown into ltSeconds. Only if that passes does CreateAllTest fill tblAllTest section by
 * section through the helper's per-type generators. The form tag is written into literals around
 * the table, so the submit button added last posts to Exam_Test_Deal.aspx. Every rejection writes
 * an alert-and-redirect script and returns without building the paper.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;


using System.Drawing;

namespace EvviTro
{
    public partial class Exam_Test : System.Web.UI.Page
    {
        /// <summary>
        /// Assigned in Page_Load before CreateAllTest runs; CreateAllTest needs it for the section
        /// numerals and for every question generator, so it must be set first. It is only assigned
        /// on the first request, not on postbacks.
        /// </summary>
        CreateExamLogTest MyCreateExamLogTest;
        protected void Page_Load(object sender, EventArgs e)
        {
            // All work happens on the first request, since the answers are posted to
            // Exam_Test_Deal.aspx rather than back to this page.
            if (!IsPostBack)
            {
                // Throws if ExamLogID is missing from the request or is not an integer.
                int ExamLogID = Convert.ToInt32(Request["ExamLogID"].ToString());
                MyCreateExamLogTest = new CreateExamLogTest(ExamLogID);
                // Both session keys must be present. Otherwise a script alerts the user and sends
                // them to the login page with a return URL, and nothing else is rendered.
                if (Session["UserName"] == null || Session["UserID"] == null)
                {
                    string s = "<script language=javascript>alert('请登录后再进行答题！');location.href='index.aspx?ComeUrl=index1.aspx?TestType=指定考试';</script>";
                    Response.Write(s);
                    return;
                }
                int UserID = Convert.ToInt32(Session["UserID"].ToString());
                // When IsExamUser returns false it has already written its own alert-and-redirect
                // script, so the page just stops.
                if (!IsExamUser(ExamLogID, UserID))
                    return;
                // -1 is only the starting value handed to ExamLogTestdb; CreateAllTest overwrites
                // TKID for each group it renders.
                int TKID = -1;
                CreateAllTest(ExamLogID, TKID);

                Top Top1 = (Top)this.FindControl("Top");
                Top1.SetTK("返回首页", "index.aspx");
                Top1.ShowLogin();

                // The form is opened in a literal so its action can carry ExamLogID and UserID to
                // Exam_Test_Deal.aspx. onSubmit calls ShowConfirmClose(false) and then lets
                // ShowConfirm decide whether the post goes ahead. ltFormEnd closes the form after
                // the question table.
                ltForm.Text = "<form id='form1' name='form1' action='Exam_Test_Deal.aspx?ExamLogID={0}&UserID={1}' method='post' onSubmit=\"ShowConfirmClose(false); return ShowConfirm();\">";
                ltForm.Text = string.Format(ltForm.Text, ExamLogID, UserID);
                ltFormEnd.Text = "</form>";
            }
        }

        /// <summary>
        /// Returns true only when the exam has started, it is no more than five minutes past the
        /// end time, the user has an unsubmitted ExamReplyLog row, and their personal time has not
        /// run out. On success it also records the first start time and writes the remaining
        /// seconds into ltSeconds. Each failure writes an alert-and-redirect script and returns
        /// false. The ExamLog row must exist, because Rows[0] is read without a count check.
        /// </summary>
        private bool IsExamUser(int ExamLogID, int UserID)
        {
            string SQL = "SELECT ExamStartTime,ExamEndTime,ExamMinutes FROM ExamLog WHERE ExamLogID={0}";
            SQL = string.Format(SQL, ExamLogID);
            DataTable dt = Userdb.CreateDataTable(SQL);
            DateTime dtExamStartTime = Convert.ToDateTime(dt.Rows[0]["ExamStartTime"].ToString());
            if (DateTime.Now < dtExamStartTime)
            {
                string s = "<script language=javascript>alert('考试开始时间为{0}，还没到考试时间，不能进行考试');location.href='index.aspx?ComeUrl=index1.aspx?TestType=指定考试';</script>";
                s = string.Format(s, dtExamStartTime);
                Response.Write(s);
                return false;
            }
            DateTime dtExamEndTime = Convert.ToDateTime(dt.Rows[0]["ExamEndTime"].ToString());
            // Entry is still accepted for five minutes after ExamEndTime; for example, an exam
            // ending at 10:00 can be opened until 10:05.
            DateTime dtEndTime2 = dtExamEndTime.AddMinutes(5);
            if (DateTime.Now > dtEndTime2)
            {
                string s = "<script language=javascript>alert('考试结束时间为{0}，您已经超过了交卷时间，不能进行考试');location.href='index.aspx?ComeUrl=index1.aspx?TestType=指定考试';</script>";
                s = string.Format(s, dtExamEndTime);
                Response.Write(s);
                return false;
            }
            SQL = "SELECT LoginIP,IsReplyEnd,ReplyStartTime FROM ExamReplyLog WHERE ExamLogID={0} AND UserID={1}";
            SQL = string.Format(SQL, ExamLogID, UserID);
            DataTable dt2 = Userdb.CreateDataTable(SQL);
            // No ExamReplyLog row for this exam and user means the user was not put on this exam's
            // list.
            if (dt2.Rows.Count == 0)
            {
                string s = "<script language=javascript>alert('您不在此次考试的允许名单中，请与管理员联系！');location.href='index.aspx?ComeUrl=index1.aspx?TestType=指定考试';</script>";
                Response.Write(s);
                return false;
            }
            DataRow dr = dt2.Rows[0];
            bool IsReplyEnd = Convert.ToBoolean(dr["IsReplyEnd"].ToString());
            if (IsReplyEnd)
            {
                string s = "<script language=javascript>alert('你已经交卷，不能再进行考试！');location.href='index.aspx?ComeUrl=index1.aspx?TestType=指定考试';</script>";
                Response.Write(s);
                return false;
            }
            DateTime dtNowTime = DateTime.Now;
            // EndSeconds is the time left until the exam's fixed end, and it caps each user's
            // personal countdown.
            TimeSpan dsTimeSpan = dtExamEndTime - dtNowTime;
            int EndSeconds = Convert.ToInt32(dsTimeSpan.TotalSeconds);
            // From here on, ExamMinutes holds seconds, not minutes: a stored 45 becomes 2700.
            int ExamMinutes = int.Parse(dt.Rows[0]["ExamMinutes"].ToString()) * 60;
            string rsReplyStartTime = dt2.Rows[0]["ReplyStartTime"].ToString().Trim();
            // An empty ReplyStartTime marks the user's first entry. The full allowance is given,
            // capped at the exam end, and the current time is stored so that reloads resume the
            // same countdown. Example: a 60-minute exam ending at 10:00 and first opened at 9:30
            // gives 3600 capped to EndSeconds 1800, so the page gets Seconds=1800.
            if (rsReplyStartTime == "")
            {
                if (ExamMinutes > EndSeconds)
                    ExamMinutes = EndSeconds;
                ltSeconds.Text = string.Format("var Seconds={0};", ExamMinutes);
                SQL = "UPDATE ExamReplyLog SET ReplyStartTime='{0}' WHERE ExamLogID={1} AND UserID={2}";
                SQL = string.Format(SQL, prg.DateTimeToStr(dtNowTime), ExamLogID, UserID);
                Userdb.ExecuteSQL(SQL);
                return true;
            }
            else
            {
                // Later entries count down from the stored start. Example: started at 9:00 on a
                // 45-minute exam, now 9:20, so EndTime is 9:45 and 1500 seconds remain; if the
                // exam ends at 9:40, the cap lowers that to 1200.
                DateTime drReplyStartTime = DateTime.Parse(rsReplyStartTime);
                DateTime EndTime = drReplyStartTime.AddSeconds(ExamMinutes);
                if (dtNowTime > EndTime)
                {
                    string s = "<script language=javascript>alert('您{0}开始考试，此次考试用时{1}分钟，您已经超过了考试用时，此次考试无效');location.href='index.aspx?ComeUrl=index1.aspx?TestType=指定考试';</script>";
                    // Divides by 60 so the message shows the allowance in minutes again.
                    s = string.Format(s, drReplyStartTime, ExamMinutes / 60);
                    Response.Write(s);
                    return false;
                }
                ExamMinutes = Convert.ToInt32((EndTime - dtNowTime).TotalSeconds);
                if (ExamMinutes > EndSeconds)
                    ExamMinutes = EndSeconds;
                ltSeconds.Text = string.Format("var Seconds={0};", ExamMinutes);
                return true;
            }
        }

        /// <summary>
        /// Fills tblAllTest with one section for each row of Style in Sortid order. Each section
        /// has a heading row with a Chinese numeral and a score note, then one sub-table of that
        /// type's questions for each distinct TKID. The submit button comes last. Question ids come
        /// from AllTest as read through ExamLogTestdb for this exam log, and the header labels come
        /// from the ExamLog row.
        /// </summary>
        private void CreateAllTest(int ExamLogID, int TKID)
        {
            Table tbl = null;
            TableRow tr;
            TableCell tc;

            string SQL = "SELECT IsConfuse,ExamName,ExamMinutes,Score FROM ExamLog WHERE ExamLogID={0}";
            SQL = string.Format(SQL, ExamLogID);
            DataTable dt = Userdb.CreateDataTable(SQL);
            bool IsConfuse = bool.Parse(dt.Rows[0]["IsConfuse"].ToString());
            ltlTestName.Text = dt.Rows[0]["ExamName"].ToString();
            lblTime.Text = dt.Rows[0]["ExamMinutes"].ToString();
            lblScore.Text = dt.Rows[0]["Score"].ToString();
            string ExamTeststr = "";
            ExamLogTestdb db = new ExamLogTestdb(TKID, ExamLogID);
            // Collects the AllTestid values into a comma-separated string that goes into the IN
            // clause of every section query.
            DataTable dt2 = db.CreateDataTable("SELECT AllTestid FROM AllTest");
            if (dt2.Rows.Count > 0)
            {
                foreach (DataRow dr in dt2.Rows)
                {
                    ExamTeststr += dr["AllTestid"].ToString() + ",";
                }
                ExamTeststr += ExamTeststr + "-1";
            }
            SQL = "SELECT * FROM Style ORDER BY Sortid";
            DataTable dtStyle = db.CreateDataTable(SQL);
            int StyleID, TestNo = 1;
            string Type, Style, Explain;
            string SQL2 = "";
            string q;
            // Each template joins AllTest to one question-type table on TableID. It is filled per
            // group with the StyleID, the id list and a TKID.
            string SQLATest = "SELECT * FROM AllTest A,ATest B WHERE A.TableID=B.ATestid AND A.StyleID={0} AND A.AllTestid in ({1}) AND TKID={2}";
            string SQLBTest = "SELECT * FROM AllTest A,BTest B WHERE A.TableID=B.BTestid AND A.StyleID={0} AND A.AllTestid in ({1}) AND TKID={2}";
            string SQLA3Test = "SELECT * FROM AllTest A,A3Test B WHERE A.TableID=B.A3Testid AND A.StyleID={0} AND A.AllTestid in ({1}) AND TKID={2}";
            string SQLXTest = "SELECT * FROM AllTest A,XTest B WHERE A.TableID=B.XTestid AND A.StyleID={0} AND A.AllTestid in ({1}) AND TKID={2}";
            string SQLJDTest = "SELECT * FROM AllTest A,JDTest B WHERE A.TableID=B.JDTestid AND A.StyleID={0} AND A.AllTestid in ({1}) AND TKID={2}";
            string SQLTKTest = "SELECT * FROM AllTest A,TKTest B WHERE A.TableID=B.TKTestid AND A.StyleID={0} AND A.AllTestid in ({1}) AND TKID={2}";
            string SQLPDTest = "SELECT * FROM AllTest A,PDTest B WHERE A.TableID=B.PDTestid AND A.StyleID={0} AND A.AllTestid in ({1}) AND TKID={2}";
            // When IsConfuse is set, the database shuffles the question order within each section
            // on every load.
            if (IsConfuse)
            {
                SQLATest += " ORDER BY RANDOM()";
                SQLBTest += " ORDER BY RANDOM()";
                SQLA3Test += " ORDER BY RANDOM()";
                SQLXTest += " ORDER BY RANDOM()";
                SQLJDTest += " ORDER BY RANDOM()";
                SQLTKTest += " ORDER BY RANDOM()";
                SQLPDTest += " ORDER BY RANDOM()";
            }
            foreach (DataRow dr in dtStyle.Rows)
            {
                StyleID = Convert.ToInt32(dr["StyleID"].ToString());
                Type = dr["Type"].ToString();
                Style = dr["Style"].ToString();
                double dbScore = Convert.ToDouble(dr["Score"].ToString());
                // Example: an Explain of '单选题', a GetStyleScore result of 20 and a per-question
                // Score of 2 render as '单选题（共20分，每题2分）'.
                Explain = dr["Explain"].ToString() + "（共" + db.GetStyleScore(StyleID, Type) + "分，每题" + dbScore + "分）";
                // TestNo numbers the sections; q is its Chinese numeral from the helper and
                // prefixes the heading.
                q = MyCreateExamLogTest.GetChineseNum(TestNo);
                TestNo++;

                //显示题型说明
                tr = new TableRow();
                tc = new TableCell();
                tc.VerticalAlign = VerticalAlign.Middle;
                tc.Width = 800;
                tc.Text = q + "、" + Explain;
                tc.Attributes.Add("class", "tixing");
                tr.Cells.Add(tc);
                tblAllTest.Rows.Add(tr);

                //查询此种题型的套题
                SQL = "SELECT DISTINCT TKID FROM AllTest WHERE TableName='{0}' AND StyleID={1}";
                // One section type can hold questions from several TKID groups, and each group
                // found gets its own sub-table under the same heading.
                SQL = string.Format(SQL, Type, StyleID);
                DataTable dtTemp = db.CreateDataTable(SQL);
                db.CloseConnection();
                // TestNo2 restarts at 1 for each section. It is passed by ref, so question numbers
                // continue across all TKID groups of that section.
                int TestNo2 = 1;
                //如果题型中有套题，则生成此套题试卷
                if (dtTemp.Rows.Count > 0)
                {
                    foreach (DataRow dropTK in dtTemp.Rows)
                    {
                        TKID = Convert.ToInt32(dropTK["TKID"].ToString());
                        //生成A1型题
                        switch (Type)
                        {
                            // Each case gives the helper the section's per-question score before
                            // calling the generator for that type, with the query narrowed to this
                            // StyleID and TKID.
                            case "ATEST":
                                MyCreateExamLogTest.ATEST_Score = dbScore;
                                SQL2 = string.Format(SQLATest, StyleID, ExamTeststr, TKID);
                                tbl = MyCreateExamLogTest.CreateATEST(SQL2, StyleID, TKID, true,ref TestNo2);
                                break;
                            //生成B1型题
                            case "BTEST":
                                MyCreateExamLogTest.BTEST_Score = dbScore;
                                SQL2 = string.Format(SQLBTest, StyleID, ExamTeststr, TKID);
                                tbl = MyCreateExamLogTest.CreateBTEST(SQL2, StyleID, TKID, true,ref TestNo2);
                                break;
                            //生成A3型题
                            case "A3TEST":
                                MyCreateExamLogTest.A3TEST_Score = dbScore;
                                SQL2 = string.Format(SQLA3Test, StyleID, ExamTeststr, TKID);
                                tbl = MyCreateExamLogTest.CreateA3TEST(SQL2, StyleID, TKID, true,ref TestNo2);
                                break;
                            //生成X类型题
                            case "XTEST":
                                MyCreateExamLogTest.XTEST_Score = dbScore;
                                SQL2 = string.Format(SQLXTest, StyleID, ExamTeststr, TKID);
                                tbl = MyCreateExamLogTest.CreateXTEST(SQL2, StyleID, TKID, true,ref TestNo2);
                                break;
                            //生成Q类型题
                            case "JDTEST":
                                MyCreateExamLogTest.JDTEST_Score = dbScore;
                                SQL2 = string.Format(SQLJDTest, StyleID, ExamTeststr, TKID);
                                tbl = MyCreateExamLogTest.CreateJDTEST(SQL2, StyleID, TKID, true,ref TestNo2);
                                break;
                            //生成R类型题
                            case "TKTEST":
                                MyCreateExamLogTest.TKTEST_Score = dbScore;
                                SQL2 = string.Format(SQLTKTest, StyleID, ExamTeststr, TKID);
                                tbl = MyCreateExamLogTest.CreateTKTEST(SQL2, StyleID, TKID, true,ref TestNo2);
                                break;
                            //生成判断题
                            case "PDTEST":
                                MyCreateExamLogTest.PDTEST_Score = dbScore;
                                SQL2 = string.Format(SQLPDTest, StyleID, ExamTeststr, TKID);
                                tbl = MyCreateExamLogTest.CreatePDTEST(SQL2, StyleID, TKID, true,ref TestNo2);
                                break;
                            // An unhandled type gets a repeated bold heading and a red notice. It
                            // also gets an empty Table, so the row-adding code after the switch
                            // still has a control to place.
                            default:
                                //没有处理办法的显示题型说明
                                TestNo++;
                                tr = new TableRow();
                                tc = new TableCell();
                                tc.VerticalAlign = VerticalAlign.Middle;
                                tc.Text = q + "、" + Explain;
                                tc.Attributes.Add("class", "tixing");
                                tc.Font.Bold = true;
                                tc.Font.Size = 18;
                                tr.Cells.Add(tc);
                                tblAllTest.Rows.Add(tr);

                                tr = new TableRow();
                                tc = new TableCell();
                                tc.VerticalAlign = VerticalAlign.Middle;
                                tc.Width = 800;
                                tc.Text = string.Format("<span style='color: #FF0000;'>尚未有{0}此种题型的处理办法，请与作者联系</span>", Type);
                                tc.Font.Bold = true;
                                tc.Font.Size = 18;
                                tr.Cells.Add(tc);
                                tblAllTest.Rows.Add(tr);
                                tbl = new Table();
                                break;
                        }
                        // Wraps whichever table the switch produced in its own row of tblAllTest.
                        tr = new TableRow();
                        tc = new TableCell();
                        tc.VerticalAlign = VerticalAlign.Middle;
                        tc.Controls.Add(tbl);
                        tr.Cells.Add(tc);
                        tblAllTest.Rows.Add(tr);
                    }
                }
            }
            // The button is plain HTML, so it submits the literal form opened in Page_Load.
            tr = new TableRow();
            tc = new TableCell();
            tc.VerticalAlign = VerticalAlign.Middle;
            tc.HorizontalAlign = HorizontalAlign.Center;
            tc.Text = "<br><input type='submit' style='cursor:hand; background:none; border:none;background-image:url(image/button_bg.gif);width:112px;height:27px; color:#ffffff'' name='Submit' value='交&nbsp;卷' />";
            tr.Cells.Add(tc);
            tblAllTest.Rows.Add(tr);
        }

        /// <summary>
        /// Runs the empty designer hook before base initialisation.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            InitializeComponent();
            base.OnInit(e);
        }

        private void InitializeComponent()
        {
        }
    }
}
