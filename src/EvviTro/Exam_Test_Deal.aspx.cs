/*
 * Grades a submitted exam paper on the first, non-postback request. It checks that the signed-in
 * user may still submit for the exam log named in the query, turns the posted form fields into one
 * record per question, and fills in each record's correct answer and per-style score from the
 * question bank. It then totals right and wrong items per question style into Table1, writes every
 * answer to a SQLite database made for this user's reply log, marks the reply log as finished with
 * the score, and logs the user out. The records live in arrPostData and the exam log ID in
 * ViewState, so GetPostData, SetAnswer and ViewPostData must run in that order within one request.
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

using System.Data.SQLite;

namespace EvviTro
{
    /// <summary>
    /// Exa_Test_Deal 的摘要说明
    /// 考生交卷处理：①读入表单数据
    ///              ②计算成绩
    ///              ③存储考生答案信息
    /// </summary>
    public partial class Exam_Test_Deal : System.Web.UI.Page
    {
        /// <summary>
        /// Submission time, captured once at the start of Page_Load and already wrapped in single
        /// quotes so ViewPostData can put it straight into the UPDATE text; it records when the
        /// paper arrived, not when grading finished.
        /// </summary>
        private string ReplyEndTime;
        /// <summary>
        /// Holds PostData values boxed in an ArrayList; since PostData is a struct, changing an
        /// item means reading it out, editing the copy and storing it back at the same index.
        /// </summary>
        private ArrayList arrPostData;

        /// <summary>
        /// One graded question: AllTestID, TableName, TableID, ChildTableID and StyleID come from
        /// the form field name, Reply from the posted value, and Answer and Score from the database
        /// in SetAnswer.
        /// </summary>
        private struct PostData
        {
            public int AllTestID;
            public string TableName;
            public int TableID;
            public int ChildTableID;
            public string Answer;
            public string Reply;
            public double Score;
            public int StyleID;
            /// <summary>
            /// Passed with the exam log ID to the ExamLogTestdb constructor in SetAnswer and
            /// ViewPostData.
            /// </summary>
            public int TKID;
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                // 记录当前的格式化时间，为UpdateExamLog准备字符串参数
                ReplyEndTime = "'" + prg.DateTimeToStr(DateTime.Now) + "'";

                // Stored in ViewState so SetAnswer and ViewPostData can read the ID later; a
                // missing ExamLogID parameter throws here before any check runs.
                ViewState["ExamLogID"] = Request["ExamLogID"].ToString().Trim();

                int TKID = -1;
                // A non-numeric ExamLogID makes Convert.ToInt32 throw a FormatException.
                int ExamLogID = Convert.ToInt32(Request["ExamLogID"].ToString());
                if (Session["UserID"] == null)
                {
                    // Without a session user the page only emits this redirect script and returns,
                    // so the Top control below is not set up on this path.
                    Response.Write("<script language=javascript>alert('请登录后再进行答题！');location.href='index.aspx?ComeUrl=index1.aspx?TestType=指定考试';</script>");
                    return;
                }
                int UserID = Convert.ToInt32(Session["UserID"].ToString());

                // When IsExamUser fails it has already written its own alert script, so grading is
                // skipped and only the Top link is set.
                if (IsExamUser(ExamLogID, UserID))
                {
                    // Order matters: SetAnswer walks the list GetPostData builds, and ViewPostData
                    // compares the Answer and uses the Score that SetAnswer fills in.
                    GetPostData();//获得用户提交时的数据信息（答案，是否来自指定考试等）
                    //得到数据库中用户的正确答案信息
                    //重组用户答题信息
                    SetAnswer(TKID);

                    //得到用户考试结果：用户分数，窗口显示信息
                    ViewPostData(TKID);

                    //退出登录
                    Online.Del(UserID);
                    // Abandoned only after ViewPostData, which still reads Session["UserID"] to
                    // find the reply log.
                    Session.Abandon();

                }

                // FindControl returns null when no control has the ID Top, and the SetTK call
                // would then throw a NullReferenceException.
                Top Top = (Top)this.FindControl("Top");
                Top.SetTK("返回首页", "index.aspx");
            }
        }

        //检查考生是否还是考试用户
        private Boolean IsExamUser(int ExamLogID, int UserID)
        {
            // Runs four checks in a fixed order and stops at the first failure, each writing an
            // alert script that redirects to the index page: deadline, allow list, bound IP,
            // already submitted.
            string QueryUserSQL = "SELECT ExamEndTime,ExamMinutes FROM ExamLog WHERE ExamLogID={0}";
            QueryUserSQL = string.Format(QueryUserSQL, ExamLogID);
            // Rows[0] assumes the exam log exists; an unknown ExamLogID throws an
            // IndexOutOfRangeException.
            DataTable dtExamLog = Userdb.CreateDataTable(QueryUserSQL);

            //超过交卷时间5分钟则该次考试结果判定为无效(考试结束后5分钟，如果不是IsReplyEnd状态，为达到时间限制交卷)
            DateTime dtTimeLimit = Convert.ToDateTime(dtExamLog.Rows[0]["ExamEndTime"].ToString());
            // Example: with ExamEndTime 10:00 the limit is 10:05, so a submission at 10:04 passes
            // and one at 10:06 is rejected; both sides use server local time.
            DateTime dtOverTime= dtTimeLimit.AddMinutes(5);
            if (DateTime.Now > dtOverTime)
            {
                string strWriteJavas = "<script language=javascript>alert('考试结束时间为{0}，您已经超过了交卷时间，此次考试无效');location.href='index.aspx?ComeUrl=index1.aspx?TestType=指定考试';</script>";
                strWriteJavas = string.Format(strWriteJavas, dtTimeLimit);
                Response.Write(strWriteJavas);
                return false;
            }

            QueryUserSQL = "SELECT LoginIP,IsReplyEnd FROM ExamReplyLog WHERE ExamLogID={0} AND UserID={1}";
            QueryUserSQL = string.Format(QueryUserSQL, ExamLogID, UserID);
            DataTable dt = Userdb.CreateDataTable(QueryUserSQL);

            // No ExamReplyLog row for this exam and user means the user is not on the list for
            // this exam.
            if (dt.Rows.Count == 0)  
            {
                string strWriteJavas = "<script language=javascript>alert('您不在此次考试的允许名单中，请与管理员联系！');location.href='index.aspx?ComeUrl=index1.aspx?TestType=指定考试';</script>";
                Response.Write(strWriteJavas);
                return false;
            }
            string SubLoginIP = prg.GetLoginIP();
            DataRow dr = dt.Rows[0];
            string LoginIP = dr["LoginIP"].ToString();
            // Convert.ToBoolean on a string accepts only True or False in any letter case,
            // ignoring surrounding whitespace; other text throws a FormatException.
            Boolean IsReplyEnd= Convert.ToBoolean(dr["IsReplyEnd"].ToString());

            // An empty stored LoginIP means no machine is bound, so any address may submit;
            // otherwise the submitting address must match exactly.
            if (LoginIP != SubLoginIP && LoginIP != "")
            {
                string strWriteJavas = "<script language=javascript>alert('您只能在IP地址为{0}的电脑上进行答题，您现在所用电脑的IP地址为{1}，请与管理员联系！');location.href='index.aspx?ComeUrl=index1.aspx?TestType=指定考试';</script>";
                strWriteJavas = string.Format(strWriteJavas, LoginIP, SubLoginIP);
                Response.Write(strWriteJavas);
                return false;
            }
            // IsReplyEnd is set to TRUE by the final UPDATE in ViewPostData, so a second
            // submission of the same paper stops here.
            if (IsReplyEnd) 
            {
                string strWriteJavas = "<script language=javascript>alert('你已经交卷，不能再进行考试！');location.href='index.aspx?ComeUrl=index1.aspx?TestType=指定考试';</script>";
                Response.Write(strWriteJavas);
                return false;
            }
            return true;
        }


        //引用:7.2.1
        //目的：重组用户答题结构
        //处理：①读入Post表单数据
        //      ②设置数据成正确数据库表（AllTest,BTestItem,A3TestItem,TKTest等）条目的id号
        //参数：①TKID：从应用程序集合中获取的考试信息
        //      ②把结果存入 arrPostData[i].：存储POST表单数据

        private void SetAnswer(int TKID)
        {
            // I：寻找正确结果，并赋给变量
            string QueryUserSQL = "";

            PostData arrTkData;

            int i = 0, j = arrPostData.Count;
            while (i < j)
            {
                // I：求正确结果
                // 根据某种数据库分类进行查询，未知的类型得到无效数据
                arrTkData = (PostData)arrPostData[i];
                // The TKID argument is replaced by each item's own TKID, so the value the caller
                // passes does not affect which ExamLogTestdb is opened.
                TKID = arrTkData.TKID;
                // ATEST, XTEST, JDTEST, TKTEST and PDTEST look up the answer by TableID, while
                // BTEST and A3TEST read it from their item tables by ChildTableID.
                switch (arrTkData.TableName)
                {
                    case "ATEST":
                        QueryUserSQL = "SELECT Answer FROM ATEST WHERE ATestid={0}";
                        QueryUserSQL = string.Format(QueryUserSQL, arrTkData.TableID);
                        break;
                    case "BTEST":
                        QueryUserSQL = "SELECT Answer FROM BTestItem WHERE BTestItemid={0}";
                        QueryUserSQL = string.Format(QueryUserSQL, arrTkData.ChildTableID);
                        break;
                    case "A3TEST":
                        QueryUserSQL = "SELECT Answer FROM A3TestItem WHERE A3TestItemid={0}";
                        QueryUserSQL = string.Format(QueryUserSQL, arrTkData.ChildTableID);
                        break;
                    case "XTEST":
                        QueryUserSQL = "SELECT Answer FROM XTEST WHERE XTestid={0}";
                        QueryUserSQL = string.Format(QueryUserSQL, arrTkData.TableID);
                        break;
                    case "JDTEST":
                        QueryUserSQL = "SELECT Answer FROM JDTEST WHERE JDTestid={0}";
                        QueryUserSQL = string.Format(QueryUserSQL, arrTkData.TableID);
                        break;
                    case "TKTEST":
                        QueryUserSQL = "SELECT Answer FROM TKTEST WHERE TKTestid={0}";
                        QueryUserSQL = string.Format(QueryUserSQL, arrTkData.TableID);
                        break;
                    case "PDTEST":
                        QueryUserSQL = "SELECT Answer FROM PDTEST WHERE PDTestid={0}";
                        QueryUserSQL = string.Format(QueryUserSQL, arrTkData.TableID);
                        break;
                    default:
                        prg.WriteMSG(this.Page, string.Format("题型[{0}]暂无处理方式，请与作者联系！",arrTkData.TableName));
                        // Response.End stops the request here, so the query below never runs with
                        // the SQL text left over from an earlier item.
                        Response.End();
                        break;
                }
                // A new ExamLogTestdb is opened and closed for every item, so a paper of N
                // questions costs N connections and 2N queries.
                int ExamLogID = int.Parse(this.ViewState["ExamLogID"].ToString());
                ExamLogTestdb dbTk = new ExamLogTestdb(TKID, ExamLogID);
                DataTable dt = dbTk.CreateDataTable(QueryUserSQL);
                // 每题分数取试卷中该题题型的分数
                DataTable dtScore = dbTk.CreateDataTable(string.Format("SELECT S.Score FROM AllTest A,Style S WHERE A.StyleID=S.StyleID AND A.AllTestid={0}", arrTkData.AllTestID));
                // Closed right after both queries; the filled DataTables are disconnected, so
                // reading them afterwards needs no open connection.
                dbTk.CloseConnection();

                // 已经得到了正确答案(回填arrPostData)
                arrTkData.Answer = dt.Rows[0]["Answer"].ToString();
                // Any posted SCORE value is overwritten here by the style's score, so the
                // per-question score always comes from the Style table; a missing AllTest or Style
                // row makes Rows[0] throw.
                arrTkData.Score = Convert.ToDouble(dtScore.Rows[0]["Score"].ToString());
                // Writes the edited copy back; without it the boxed struct in the list keeps a
                // null Answer and its old Score.
                arrPostData[i] = arrTkData;
                i++;
            }

            return;
        }

        //引用:7.2.2
        //目的：将以字符串形式储存的POST表单数据结构化，并存入数组arrPostData[i]
        //处理：①使用form标签对所有表格数据采用同一提交处理放法，名称使用如下格式：
        //        名称_AllTestid_TableName_TableID_ChildTableID_StyleID
        //      ②在读取数据时基于上面规则对数据分析，并放入arrPostData[i]中缓存
        private void GetPostData()
        {
            // Recreated on each call, so no records carry over from an earlier call.
            arrPostData = new ArrayList();

            // 应使用HTTP POST方法，读取数据保存在Request.form中，而不是Request中
            int iCount = Request.Form.Keys.Count;

            string ControlsNames, strKeysValue, Types;
            string[] TestItem = null;
            // One struct is reused for every key: Reply is reset to "?" per key but Score is not,
            // so a record created from a REPLY key may carry the previous key's score until
            // SetAnswer replaces it.
            PostData pdData = new PostData();

            for (int i = 0; i < iCount; i++)
            {

                ControlsNames = Request.Form.Keys[i].ToString();
                // Request.Form[i] joins repeated values of one name with commas, which is why the
                // branches below strip or replace commas.
                strKeysValue = Request.Form[i].ToString();
                TestItem = ControlsNames.Split('_');
                Types = TestItem[0].ToUpper();
                // The prefix is compared after upper-casing, so Reply and reply both match; any
                // other form field is skipped.
                if (Types.Equals("REPLY") || Types.Equals("SCORE"))
                {
                    pdData.Reply = "?";
                    // Example: Reply_12_BTEST_3_7_2 gives AllTestID 12, table BTEST, TableID 3,
                    // ChildTableID 7 and StyleID 2; a REPLY or SCORE key with fewer than six parts
                    // or non-numeric IDs throws.
                    pdData.AllTestID = Convert.ToInt32(TestItem[1]);
                    pdData.TableName = TestItem[2].ToUpper();
                    pdData.TableID = Convert.ToInt32(TestItem[3]);
                    pdData.ChildTableID = Convert.ToInt32(TestItem[4]);
                    pdData.StyleID = Convert.ToInt32(TestItem[5]);
                    switch (Types)
                    {
                        case "REPLY":
                            // CheckBox的id中包含小数点时，小数点将变成逗号输出
                            if (pdData.TableName.Equals("XTEST"))
                            {
                                // Checked values such as A,C become AC, so a set of choices
                                // compares with the stored answer as one string.
                                pdData.Reply = strKeysValue.Replace(",", "");
                            }
                            else if (pdData.TableName.Equals("TKTEST"))
                            {
                                // TKTEST values are joined with the full-width bar ｜, and a
                                // full-width comma inside the text becomes the same separator.
                                pdData.Reply = strKeysValue.Replace(",", "｜");
                                pdData.Reply = pdData.Reply.Replace("，", "｜");
                            }
                            else if (pdData.TableName.Equals("A3TEST"))
                            {
                                // Both ASCII and full-width commas are removed, leaving the values
                                // run together.
                                pdData.Reply = strKeysValue.Replace(",", "");
                                pdData.Reply = pdData.Reply.Replace("，", "");
                            }
                            else
                            {
                                pdData.Reply = strKeysValue;
                            }
                            break;
                        case "SCORE":
                            pdData.Score = Convert.ToDouble(strKeysValue);
                            break;
                    }
                    // Merges the record into arrPostData so the REPLY and SCORE keys of one
                    // question end up in a single entry.
                    SetArrPostData(pdData, Types); 
                }
            }
            
            return;
        }

        //引用:7.2.2.1
        //目的：根据AllTestid缓存ArrPostData用户提交数据
        //处理：①先根据TalbeName判断是否重复
        //      ②如果重复则取一个提交数据，如果不空替换
        //      ③如果不重复则添加
        private void SetArrPostData(PostData aData, string Type)
        {
         
            PostData tData;
            tData.Reply = "?";
            int i = arrPostData.Count;
            bool isExist = false;
            // Linear search for an entry with the same five key fields; only the field named by
            // Type is copied into it, and the first match ends the loop.
            for (int j=0; j < i; j++) 
            {
                tData = (PostData)arrPostData[j];
                if (tData.AllTestID == aData.AllTestID && tData.TableName == aData.TableName && tData.TableID == aData.TableID && tData.ChildTableID == aData.ChildTableID && tData.StyleID == aData.StyleID)
                {
                    isExist = true;
                    switch (Type)
                    {
                        case "REPLY":
                            // The reply is replaced whatever the new value is, including an empty
                            // string.
                            tData.Reply = aData.Reply;
                            break;
                        case "SCORE":
                            tData.Score = aData.Score;
                            break;
                    }
                    arrPostData[j] = tData;
                    break;
                }

            }
            // No match means this is the first key seen for the question, so the whole record,
            // including its placeholder field, is appended.
            if (!isExist)
            {
                arrPostData.Add(aData);
            }
            return;
         }

        //引用:7.2.3
        //目的：根据题型的不同，分别统计成绩数据，得到一个子类标题下得到的数据行,
        //参数：标题，本分类题目总题数，本分类正确题目总题数，本分类试题总分，本分类正确试题总分
        private HtmlTableRow GetOneRow(string TableName, int TestCount, int TestRightCount,double TestScore,double TestRightScore)
        {
            double dScore;
            // Builds six centered cells in this order: style name, item count, correct count,
            // total score, correct score and correct-score ratio.
            HtmlTableRow rowScore = new HtmlTableRow();

            HtmlTableCell cell1 = new HtmlTableCell();
            cell1.InnerText = TableName;
            cell1.Align = "center";
            cell1.BorderColor = "#CCCCCC";
            rowScore.Cells.Add(cell1);

            cell1 = new HtmlTableCell();
            cell1.InnerText = TestCount.ToString();
            cell1.Align = "center";
            cell1.BorderColor = "#CCCCCC";
            rowScore.Cells.Add(cell1);

            cell1 = new HtmlTableCell();
            cell1.InnerText = TestRightCount.ToString();
            cell1.Align = "center";
            cell1.BorderColor = "#CCCCCC";
            rowScore.Cells.Add(cell1);

            cell1 = new HtmlTableCell();
            cell1.InnerText = TestScore.ToString();
            cell1.Align = "center";
            cell1.BorderColor = "#CCCCCC";
            rowScore.Cells.Add(cell1);

            cell1 = new HtmlTableCell();
            cell1.InnerText = TestRightScore.ToString();
            cell1.Align = "center";
            cell1.BorderColor = "#CCCCCC";
            rowScore.Cells.Add(cell1);

            // Example: 30 right out of 40 gives 0.75, shown by the p format as 75.00 % under the
            // current culture; a TestScore of 0, possible for the total row when nothing was
            // scored, yields NaN rather than throwing.
            dScore = TestRightScore / TestScore;
            cell1 = new HtmlTableCell();
            cell1.InnerText = dScore.ToString("p");
            cell1.Align = "center";
            cell1.BorderColor = "#CCCCCC";
            rowScore.Cells.Add(cell1);

            return rowScore;
        }

        //引用:7.2.3.1
        //传入新的StyleID,得到统的状态UserPostData的统计状态
        private void GetValueFromArrPostData(int StyleID, ref double TestScore, ref double TestRightScore, ref int TestCount, ref int TestRightCount)
        {
            // Outputs are reset first, so totals from the previous style never leak into the next
            // one.
            TestScore = 0;
            TestRightScore = 0;
            TestCount = 0;
            TestRightCount = 0;
            foreach (PostData itemPostData in arrPostData)
            {
                if (itemPostData.StyleID == StyleID)
                {
                    TestScore = TestScore + itemPostData.Score;
                    TestCount = TestCount + 1;
                    // A question counts as right only when answer and reply are equal character
                    // for character, case included; Answer is set only by SetAnswer, so calling
                    // this earlier throws. Example: three style-2 items worth 2 each with two
                    // right give TestScore 6, TestRightScore 4, TestCount 3, TestRightCount 2.
                    if (itemPostData.Answer.Equals(itemPostData.Reply))
                    {
                        TestRightScore=TestRightScore + itemPostData.Score;
                        TestRightCount = TestRightCount + 1;
                    }
                }
            }
        }

        //引用:7.2.4
        //目的：统计考生成绩，并将表格存入ExamLogDetail库对象
        //处理：①根据用户缓存数组计算成绩
        //      ②将结果保存到ExamLog数据库表格对象
        //      ③保存考生交卷卷面考试数据UserPostData到ExamLogDetail对象
        //      ④根据ExamLog的IsOpenScore属性，是否公开考试成绩
        //      ⑤根据题目停留时间、交卷时间更新ExamReplyLog记录（答题日期，用户IP，交卷结束时间）
        private void ViewPostData(int TKID)
        {
            double TestScore = 0, TestRightScore = 0, SumTestScore = 0, SumTestRightScore = 0;
            int TestCount = 0, TestRightCount = 0, SumTestCount = 0, SumTestRightCount = 0;
            // 从数据结构UserPostData中读分数信息map状态
            // 柱状统计SumXX来自总成绩，格状统计来自UserPostData统计
            int StyleID;
            string StyleName;
            int IterTKID = 0;
            string IterTableName = "", IterType="";
            int IterStyleID = 0;
            string QueryUserSQL;

            int ExamLogID = int.Parse(this.ViewState["ExamLogID"].ToString());
            foreach (PostData PostdataItem in arrPostData)
            {
                // 如果类型改变则读数据库
                if (IterTableName != PostdataItem.TableName || IterStyleID != PostdataItem.StyleID)
                {
                    IterTKID = PostdataItem.TKID;
                    IterTableName = PostdataItem.TableName;
                    IterStyleID = PostdataItem.StyleID;
                    TKID = IterTKID;
                    QueryUserSQL = "SELECT StyleID,Style,Type FROM Style";
                    ExamLogTestdb dbTk = new ExamLogTestdb(TKID, ExamLogID);
                    DataTable dt = dbTk.CreateDataTable(QueryUserSQL);
                    dbTk.CloseConnection();
                    foreach (DataRow drTmp in dt.Rows)
                    {
                        StyleID = Convert.ToInt32(drTmp["StyleID"].ToString());
                        StyleName = drTmp["Style"].ToString();
                        IterType = drTmp["Type"].ToString();
                      
                        // 如果变量map的map的map相同，则产生新的表格行。
                        if (IterTableName==IterType && IterStyleID==StyleID)
                        {
                            GetValueFromArrPostData(StyleID, ref TestScore, ref TestRightScore, ref TestCount, ref TestRightCount);
                            if (TestScore > 0)
                            {
                                Table1.Rows.Add(GetOneRow(StyleName, TestCount, TestRightCount, TestScore, TestRightScore));
                                SumTestScore = SumTestScore + TestScore;
                                SumTestRightScore = SumTestRightScore + TestRightScore;
                                SumTestCount = SumTestCount + TestCount;
                                SumTestRightCount = SumTestRightCount + TestRightCount;
                            }

                        }

                    }
                }
            }
            // Added after every style row, so the grand total is always the last row of Table1.
            Table1.Rows.Add(GetOneRow("合计", SumTestCount, SumTestRightCount, SumTestScore, SumTestRightScore));      
            // 修改考试记录表，用户分数
            int UserID = Convert.ToInt32(Session["UserID"].ToString());

            QueryUserSQL = "SELECT IsOpenScore FROM ExamLog WHERE ExamLogID={0}";
            QueryUserSQL = string.Format(QueryUserSQL, ExamLogID);
            DataTable dtIsOpenScore = Userdb.CreateDataTable(QueryUserSQL);
            Boolean IsOpenScore = Boolean.Parse(dtIsOpenScore.Rows[0]["IsOpenScore"].ToString());
            if (IsOpenScore)
            {
                //在考试规则上以六十分为及格与否的标准
                if (SumTestRightScore > 59)
                {
                    lblResultCaption.Text = "恭喜，您的考试成绩如下";
                }
                else
                {
                    lblResultCaption.Text = "遗憾，您的考试成绩如下";
                }
                this.Table1.Visible = true;
            }
            else
            {
                // With scores hidden the table is made invisible, though it was still filled
                // above.
                lblResultCaption.Text = "考试结束，您的考试成绩提交成功。";
                lblResultCaption.Attributes.Add("style", "font-size:20pt;line-height:120%;");
                this.Table1.Visible = false;
            }

            //考试答卷记录添加
            //得到数据库中用户考试记录ID
            QueryUserSQL = "SELECT ExamReplyLogID FROM ExamReplyLog WHERE ExamLogID={0} AND UserID={1}";
            QueryUserSQL = string.Format(QueryUserSQL, ExamLogID, UserID);
            DataTable dt2 = Userdb.CreateDataTable(QueryUserSQL);
            // Rows[0] assumes the reply log row exists; IsExamUser found it earlier in the same
            // request.
            int ExamReplyLogID = Convert.ToInt32(dt2.Rows[0]["ExamReplyLogID"].ToString());

            // 用户作答情况保存在ExamLogDetail中
            string TempExamReplyLogDataBase = ExamLogdb.GetExamDbName(ExamLogID,ExamReplyLogID);
            // A separate SQLite database, named by GetExamDbName from the exam log and reply log
            // IDs, is created before the connection opens.
            ExamLogdb.CreateTempExamLogDataBase(TempExamReplyLogDataBase);
            SQLiteConnection LogDetailConn = ExamLogdb.CreateConnection(TempExamReplyLogDataBase);
            LogDetailConn.Open();    
            // 开始一个事务，以提高插入速度，避免当出现多个用户并发的向ExamReplyDetailLog表插入记录时，由表临时锁定而导致的个别用户读取错误
            SQLiteTransaction RecordTransact = LogDetailConn.BeginTransaction();
            SQLiteCommand insertCommand = new SQLiteCommand();
            insertCommand.Connection = LogDetailConn;   
            try
            {
                foreach (PostData PostdataItem in arrPostData)
                {
                    // abc需要分析出具体的数字化选项
                    QueryUserSQL = "INSERT INTO ExamReplyDetailLog (ExamReplyLogID,AllTestid,TableName,[TableID],ChildTableID,SelectOrder,Answer,Reply,Score,UserScore,StyleID,IsRight) VALUES ({0}, {1}, {2},{3},{4},{5}, {6}, {7}, {8}, {9}, {10}, '{11}')";
                    double dUserScore = 0;
                    string dIsRight = "FALSE";
                    if (PostdataItem.Answer == PostdataItem.Reply)
                    {
                        dUserScore=PostdataItem.Score;
                        dIsRight = "TRUE";
                    }
                  
                    // TableName, Answer and Reply go in as parameters; the numbers and the IsRight
                    // text TRUE or FALSE are formatted into the SQL, and SelectOrder is always the
                    // literal ABCDEF.
                    QueryUserSQL = string.Format(QueryUserSQL, ExamReplyLogID, PostdataItem.AllTestID, "@TableName", PostdataItem.TableID, PostdataItem.ChildTableID, "'ABCDEF'", "@Answer", "@Reply", PostdataItem.Score,dUserScore,PostdataItem.StyleID,dIsRight);
                    insertCommand.CommandText = QueryUserSQL;
                    // Cleared on each pass because one command object is shared by every row.
                    insertCommand.Parameters.Clear();
                    insertCommand.Parameters.AddWithValue("@TableName", PostdataItem.TableName);
                    insertCommand.Parameters.AddWithValue("@Answer", PostdataItem.Answer);
                    insertCommand.Parameters.AddWithValue("@Reply", PostdataItem.Reply);
                    insertCommand.ExecuteNonQuery();
                }
                //交易结束，提交事务
                RecordTransact.Commit();
            }
            catch (Exception ex)
            {
                // A failed insert undoes all rows for this paper and the exception propagates, so
                // the ExamReplyLog update below is skipped and IsReplyEnd stays false.
                RecordTransact.Rollback();
                throw ex;
            }
            finally
            {
                // Closed on both success and failure.
                LogDetailConn.Close();
            }

            // 修改考试记录表
            string strScore = SumTestRightScore.ToString();
            // Only the date part goes into ReplyDate, while ReplyEndTime carries the full time
            // captured at the start of Page_Load.
            string ReplyDate = "'" + prg.DateTimeToStr(DateTime.Now.Date) + "'";
            string LogIP = "'" + prg.GetLoginIP() + "'";
       
            // Setting IsReplyEnd to TRUE is what makes IsExamUser reject later submissions of this
            // paper; UserScore is the sum of right scores across all styles.
            QueryUserSQL = "UPDATE ExamReplyLog  SET ExamLogID={0},UserLoginIP={1},ReplyEndTime={2},UserScore={3},ReplyDate={4},IsReplyEnd={5} WHERE ExamReplyLogID={6}";
            QueryUserSQL = string.Format(QueryUserSQL, ExamLogID, LogIP, ReplyEndTime, strScore, ReplyDate, "'TRUE'", ExamReplyLogID);

            Userdb.ExecuteSQL(QueryUserSQL);
        }


        override protected void OnInit(EventArgs e)
        {
            //
            // CODEGEN: 该调用是 ASP.NET Web 窗体设计器所必需的。
            //
            InitializeComponent();
            // The designer method runs before base.OnInit raises the Init event.
            base.OnInit(e);
        }

        /// <summary>
        /// 设计器支持所需的方法 - 不要使用代码编辑器修改
        /// 此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {

        }

        protected void btnReTest_Click(object sender, EventArgs e)
        {
            // Sends the user to the logout page instead of back to an exam.
            Response.Redirect("Logout.aspx");
        }
    }
}
