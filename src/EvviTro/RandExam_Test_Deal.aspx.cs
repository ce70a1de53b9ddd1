/*
 * Grades one submitted exam attempt when the page is first requested. It confirms the user is
 * logged in, assigned to the exam, within the deadline plus a grace period, on the permitted IP
 * and not already finished. It then turns the posted REPLY/SCORE form fields into PostData entries
 * in arrPostData, fills in each correct answer and per-style score, and builds a per-style summary
 * table. It stores per-question records in two per-attempt SQLite files and marks the reply log
 * finished. GetPostData, SetAnswer and ViewPostData share arrPostData and must run in that order
 * within one request.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.SQLite;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
namespace EvviTro
{
    public partial class RandExam_Test_Deal : System.Web.UI.Page
    {
        /// <summary>
        /// Captured at the start of the first load as a quoted date-time string ready for SQL. As a
        /// plain field it lives only for this request, and the final UPDATE in ViewPostData uses
        /// it.
        /// </summary>
        string ReplyEndTime;
        /// <summary>
        /// Holds one PostData per answered question. GetPostData builds it, SetAnswer completes it
        /// and ViewPostData reads and marks it.
        /// </summary>
        ArrayList arrPostData; 
        protected void Page_Load(object sender, EventArgs e)
        {
            // Grading runs only when the page is not a postback, so postbacks from its own
            // controls such as btnReTest skip it.
            if(!IsPostBack)
            {
                ReplyEndTime = "'" + prg.DateTimeToStr(DateTime.Now) + "'";
                
                // TKID is passed by value, so SetAnswer and ViewPostData change only their own
                // copies and this local stays -1.
                int TKID = -1;
                
                // SetAnswer reads the exam id back from ViewState when it looks up scores. A
                // missing RandExamLogID request value throws here.
                ViewState["RandExamLogID"] = Request["RandExamLogID"].ToString();

                int RandExamLogID = Convert.ToInt32(ViewState["RandExamLogID"].ToString());
                // Without a login, an alert asking the user to log in first sends them to
                // index.aspx, and the method returns before the Top control is set up.
                if (Session["UserID"] == null)
                {
                    Response.Write("<script language=javascript>alert('请登录后再进行答题！');location.href='index.aspx?ComeUrl=index1.aspx?TestType=指定考试';</script>");
                    return;
                }
                int UserID = Convert.ToInt32(Session["UserID"].ToString());

                //判断是否是考试用户
                if (IsExamUser(RandExamLogID,UserID))
                {
                    //提取提交内容
                    GetPostData();
                    // Needs arrPostData already filled by GetPostData. ViewPostData in turn needs
                    // the answers and scores this call adds.
                    SetAnswer(TKID);
                    //显示
                    ViewPostData(TKID);
                    // After the results are saved, the user is removed from Online and the session
                    // is abandoned, so a later request has no UserID and needs a new login.
                    Online.Del(UserID);
                    Session.Abandon();
                }
                // Runs whether or not IsExamUser passed, so the header link back to index.aspx is
                // set up after a rejection alert as well.
                Top Top = (Top)this.FindControl("Top");
                Top.SetTK("返回首页", "index.aspx");
                
            }
        }

        //判断是否是考试用户
        private bool IsExamUser(int RandExamLogID,int UserID)
        {            
            // Runs its checks in this order and stops at the first failure: deadline, assignment,
            // IP, prior submission. Each failure writes an alert script that redirects to
            // index.aspx and returns false.
            string sql = "SELECT ExamEndTime,ExamMinutes FROM RandExamLog WHERE RandExamLogID={0}";
            sql = string.Format(sql, RandExamLogID);
            DataTable dt = Userdb.CreateDataTable(sql);
            // The RandExamLog row must exist, since Rows[0] is read without a count check.
            // ExamMinutes is selected, but only ExamEndTime is used.
            DateTime ExamEndTime = Convert.ToDateTime(dt.Rows[0]["ExamEndTime"].ToString());
            // Allows five minutes of grace. An exam ending at 10:00 accepts submissions until
            // 10:05 server time; at 10:05:01 the attempt is rejected as void.
            DateTime AllowTimeToReply = ExamEndTime.AddMinutes(5);
            string Script;
            if (DateTime.Now > AllowTimeToReply)
            {
                Script = "<script language=javascript>alert('考试结束时间为{0}，您已经超过了交卷时间，此次考试无效');location.href='index.aspx?ComeUrl=index1.aspx?TestType=指定考试';</script>";
                Script = string.Format(Script,ExamEndTime);
                Response.Write(Script);
                return false;
            }
            sql = "SELECT LoginIP,IsReplyEnd FROM RandExamReplyLog WHERE RandExamLogID={0} AND UserID={1}";
            sql = string.Format(sql, RandExamLogID,UserID);
            DataTable dtUsers = Userdb.CreateDataTable(sql);
            // No RandExamReplyLog row for this exam and user means the user is not on the exam's
            // list.
            if (dtUsers.Rows.Count == 0)
            {
                Script = "<script language=javascript>alert('您不在此次考试的允许名单中，请与管理员联系！');location.href='index.aspx?ComeUrl=index1.aspx?TestType=指定考试';</script>";
                Response.Write(Script);
                return false;
            }
            string LoginIP = prg.GetLoginIP();
            DataRow dr = dtUsers.Rows[0];
            string LimitIP = dr["LoginIP"].ToString();
            bool IsReplyEnd = Convert.ToBoolean(dr["IsReplyEnd"].ToString());
            
            // An empty LoginIP means no restriction. Otherwise the client IP from prg.GetLoginIP
            // must match it exactly as a string.
            if(LimitIP != LoginIP && LimitIP != "")
            {
                Script = "<script language=javascript>alert('您只能在IP地址为{0}的电脑上进行答题，您现在所用电脑的IP地址为{1}，请与管理员联系！');location.href='index.aspx?ComeUrl=index1.aspx?TestType=指定考试';</script>";
                Script = string.Format(Script,LimitIP,LoginIP);
                Response.Write(Script);
                return false;
            }

            // The final UPDATE in ViewPostData sets IsReplyEnd to TRUE, so this rejects a second
            // submission of the same attempt.
            if (IsReplyEnd)
            {
                Script = "<script language=javascript>alert('你已经交卷，不能再进行考试！');location.href='index.aspx?ComeUrl=index1.aspx?TestType=指定考试';</script>";
                Response.Write(Script);
                return false;
            }
            return true;
        }

        //取得答案
        private void SetAnswer(int TKID)
        {            
            string sql = "";
            
            // Each item read from arrPostData is an unboxed copy of the struct, so every change is
            // written back to arrPostData[i] at the end of the loop.
            PostData curPostData = new PostData();
            int c = arrPostData.Count;
            for (int i = 0; i < c; i++)
            {
                curPostData = (PostData)arrPostData[i];
                TKID = curPostData.TKID;
                // Picks the answer table by question type. Most types look up by TableID, while
                // BTEST and A3TEST answers live in item tables keyed by ChildTableID.
                switch (curPostData.TableName)
                {
                    case "ATEST":
                        sql = "SELECT Answer FROM ATEST WHERE ATestid={0}";
                        sql = string.Format(sql, curPostData.TableID);
                        break;
                    case "BTEST":
                        sql = "SELECT Answer FROM BTestItem WHERE BTestItemid={0}";
                        sql = string.Format(sql,curPostData.ChildTableID);                        
                        break;
                    case "A3TEST":
                        sql = "SELECT Answer FROM A3TestItem WHERE A3TestItemid={0}";
                        sql = string.Format(sql, curPostData.ChildTableID);
                        break;
                    case "XTEST":
                        sql = "SELECT Answer FROM XTEST WHERE XTestid={0}";
                        sql = string.Format(sql, curPostData.TableID);
                        break;
                    case "JDTEST":
                        sql = "SELECT Answer FROM JDTEST WHERE JDTestid={0}";
                        sql = string.Format(sql, curPostData.TableID);
                        break;
                    case "TKTEST":
                        sql = "SELECT Answer FROM TKTEST WHERE TKTestid={0}";
                        sql = string.Format(sql, curPostData.TableID);
                        break;
                    case "PDTEST":
                        sql = "SELECT Answer FROM PDTEST WHERE PDTestid={0}";
                        sql = string.Format(sql, curPostData.TableID);
                        break;
                    default:
                        // An unlisted type writes a message saying it has no handling and ends the
                        // response, so grading stops and nothing is saved.
                        prg.WriteMSG(this.Page,string.Format("题型[{0}]暂无处理方式，请与作者联系！",curPostData.TableName));
                        Response.End();
                        break;
                }
                // Every question must have an answer row, since Rows[0] is read without a count
                // check. The current entry's TKID is passed to db.CreateDataTable with the query.
                DataTable dt = db.CreateDataTable(sql,TKID);
                curPostData.Answer = dt.Rows[0]["Answer"].ToString();
                //每题分数取本次考试该题型的分数
                sql = string.Format("SELECT Score FROM RandExamRange WHERE RandExamLogID={0} AND Style='{1}'", ViewState["RandExamLogID"], EscapeSql(curPostData.Style));
                dt = Userdb.CreateDataTable(sql);
                // The score comes from this exam's RandExamRange row for the entry's Style and
                // replaces any Score posted in a SCORE field. A style with no row scores 0, which
                // later keeps it out of the result table.
                curPostData.Score = dt.Rows.Count > 0 ? Convert.ToDouble(dt.Rows[0]["Score"].ToString()) : 0;
                arrPostData[i] = curPostData;                
            }
        }

        //提取提交的内容
        private void GetPostData()
        {
            arrPostData = new ArrayList();
            
            // Uses only form keys whose first underscore-separated part is REPLY or SCORE in any
            // case; all other keys are ignored.
            int n = Request.Form.Keys.Count;
            string key, value, ReplyType;
            string[] s = null;             
            PostData curPostData = new PostData();
            for (int i = 0; i < n; i++)
            {
                key = Request.Form.Keys[i].ToString();
                value = Request.Form[i].ToString();                
                // Keys are laid out as
                // Type_AllTestID_TableName_TableID_ChildTableID_StyleID_Style_TKID. For example,
                // Reply_12_atest_34_0_2_X_5 gives AllTestID 12, TableName ATEST, TableID 34,
                // ChildTableID 0, StyleID 2 and TKID 5, with Style taken from "X" via
                // prg.ReturnMarkChar. Fewer than eight parts or non-numeric ids throw.
                s = key.Split('_');
                ReplyType = s[0].ToUpper();
                if (ReplyType.Equals("REPLY") || ReplyType.Equals("SCORE"))
                {
                    // curPostData is reused for every field, but Reply restarts at "?" each time,
                    // so a question posted only as SCORE keeps "?" as its reply.
                    curPostData.Reply = "?";
                    curPostData.AllTestID = Convert.ToInt32(s[1]);
                    curPostData.TableName = s[2].ToUpper();
                    curPostData.TableID = Convert.ToInt32(s[3]);
                    curPostData.ChildTableID = Convert.ToInt32(s[4]);
                    curPostData.StyleID = Convert.ToInt32(s[5]);
                    curPostData.Style = prg.ReturnMarkChar(s[6]);
                    curPostData.TKID = Convert.ToInt32(s[7]);
                    curPostData.isUse = false;
                    switch (ReplyType)
                    {
                        case "REPLY":
                            if (curPostData.TableName == "XTEST")
                            {
                                // Request.Form joins repeated values with commas, so ticking A and
                                // C in an XTEST question gives "A,C", which becomes "AC" for
                                // comparison with the stored answer.
                                curPostData.Reply = value.Replace(",",""); 
                            }
                            else
                            {
                                if (curPostData.TableName == "TKTEST")
                                {
                                    // TKTEST replies turn both ASCII and full-width commas into
                                    // the full-width bar, so "a,b，c" becomes "a｜b｜c".
                                    curPostData.Reply = value.Replace(",", "｜");
                                    curPostData.Reply = curPostData.Reply.Replace("，", "｜");
                                }
                                else
                                {
                                    curPostData.Reply = value;
                                }
                            }
                            break;
                        case "SCORE":
                            curPostData.Score = Convert.ToDouble(value);
                            break;
                        default:
                            break;
                    }
                    // SetArrPostData merges the REPLY and SCORE fields of the same question into
                    // one entry.
                    SetArrPostData(curPostData, ReplyType);
                }
                
            }
        }

        /// <summary>
        /// Matches entries on AllTestID, TableName, TableID, ChildTableID, StyleID and TKID; Style
        /// is not compared. On the first match only Reply or Score is copied, depending on Type;
        /// with no match, aData is appended as a new entry.
        /// </summary>
        private void SetArrPostData(PostData aData,string Type)
        {
            PostData curPostData = new PostData();
            curPostData.Reply = "?";
            int c = arrPostData.Count;
            int Flag = 0;//0表示数组中没有此项
            
            for (int i = 0; i < c; i++)
            {
                curPostData = (PostData)arrPostData[i];
                if (curPostData.AllTestID == aData.AllTestID &&
                    curPostData.TableName == aData.TableName &&
                    curPostData.TableID == aData.TableID &&
                    curPostData.ChildTableID == aData.ChildTableID &&
                    curPostData.StyleID == aData.StyleID &&
                    curPostData.TKID == aData.TKID)
                {
                    Flag = 1;
                    switch (Type)
                    {
                        case "REPLY":
                            curPostData.Reply = aData.Reply;
                            break;
                        case "SCORE":
                            curPostData.Score = aData.Score;
                            break;
                    }
                    // Writes the modified struct copy back so the change persists.
                    arrPostData[i] = curPostData;
                    break;
                }
            }
            if(Flag == 0)
            {
                arrPostData.Add(aData);
            }      

        }

        //取得一行数据

        private HtmlTableRow GetOneRow(string TableName, int TestCount, int TestRightCount,
                                               double TestScore, double TestRightScore)
        {

            // Builds one result row of six centered cells: label, question count, correct count,
            // total score, earned score and earned share.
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

            // The share is computed in double. For example, 3 of 5 points gives 0.6, which format
            // "p" shows as 60.00 % in the current culture's layout. A total of 0 yields NaN rather
            // than an exception, which the 合计 row can hit.
            double p = TestRightScore / TestScore;
            aCell = new HtmlTableCell();            
            aCell.InnerText = p.ToString("p");
            aCell.Align = "center";
            aCell.BorderColor = "#CCCCCC";
            aRow.Cells.Add(aCell);
            return aRow;
        }

        //从arrPostData变量中取数据
        private void GetValueFromArrPostData(int TKID,string Style, int StyleID, ref double TestScore, ref double TestRightScore,
                                                                                      ref int TestCount, ref int TestRightCount)
        {
            // Sums every unused entry with the given Style across the whole list, not only
            // adjacent ones, and marks each counted entry isUse. For styles A, B, A, the call for
            // A counts entries 0 and 2, so B's row cannot count them again.
            TestScore = 0;
            TestRightScore = 0;
            TestCount = 0;
            TestRightCount = 0;
            for (int i = 0; i < arrPostData.Count; i++)
            {
                PostData curPostData = (PostData)arrPostData[i];
                if (curPostData.Style == Style && 
                    curPostData.isUse == false)
                {
                    TestScore += curPostData.Score;
                    TestCount++;
                    // A reply is correct only on an exact, case-sensitive match with Answer.
                    // SetAnswer sets Answer from ToString, so it is non-null here.
                    if (curPostData.Answer.Equals(curPostData.Reply))
                    {
                        TestRightScore += curPostData.Score;
                        TestRightCount ++;
                    }
                    curPostData.isUse = true;
                    // Removing and re-inserting at the same index replaces the boxed struct so
                    // isUse persists, and leaves the count and indices unchanged for the loop.
                    arrPostData.RemoveAt(i);
                    arrPostData.Insert(i, curPostData);
                    
                }
            }
        }
        //插入到详细提交记录
        private void InsertToRandExamLogTest(int RandExamLogID,int RandExamReplyLogID)
        {   
            // The file name combines both ids, so exam 7 with reply 42 maps to
            // ExamMaindb\RandExamLogTest_7_42.db under the site. GetStyleID later opens the same
            // path.
            string PathStr = "ExamMaindb\\RandExamLogTest_{0}_{1}.db";
            PathStr = string.Format(PathStr,RandExamLogID,RandExamReplyLogID);
            PathStr = HttpContext.Current.Server.MapPath(PathStr);
            ExamLogdb.CreateExamLogTest(PathStr);
            ExamLogTestdb ltdb = new ExamLogTestdb(PathStr);
            
            // All inserts share one transaction. Any exception rolls them back and is rethrown,
            // and the connection is closed in every case.
            ltdb.BeginTransaction();
            try
            {
                foreach (PostData curPostData in arrPostData)
                {
                    string sql = "SELECT Explain FROM RandExamRange WHERE RandExamLogID={0} AND Style='{1}'";
                    sql = string.Format(sql,RandExamLogID,EscapeSql(curPostData.Style));
                    DataTable dt = Userdb.CreateDataTable(sql);
                    // Skips entries whose Style has no RandExamRange row for this exam.
                    if (dt.Rows.Count > 0)
                    {
                        string Explain = dt.Rows[0][0].ToString();
                        // ltdb receives the entry's TKID before each insert call.
                        ltdb.SetTKID(curPostData.TKID);

                        ltdb.TryInsertToExamLagTextdb(curPostData.AllTestID.ToString(), curPostData.Style, curPostData.Score, Explain);
                    }
                }
                ltdb.Commit();
            }
            catch (Exception e)
            {
                ltdb.Rollback();
                throw e;
            }
            finally
            {
                ltdb.CloseConnection();
            }
        }

        //取得styleID
        private int GetStyleID(string Style, string Type,int RandExamLogID,int RandExamReplyLogID)
        {
            // Looks up StyleID by style name and question type, using TableName as Type, in the
            // per-attempt file, and returns 1 when no row matches. Each call opens and closes its
            // own connection.
            string PathStr = "ExamMaindb\\RandExamLogTest_{0}_{1}.db";
            PathStr = string.Format(PathStr, RandExamLogID, RandExamReplyLogID);
            PathStr = HttpContext.Current.Server.MapPath(PathStr);
            string sql = "SELECT StyleID FROM Style WHERE Style='{0}' AND Type='{1}'";
            sql = string.Format(sql,EscapeSql(Style),EscapeSql(Type));
            ExamLogTestdb settdb = new ExamLogTestdb(PathStr);
            DataTable dt = settdb.CreateDataTable(sql);
            settdb.CloseConnection();
            if (dt.Rows.Count > 0)
            {
                return int.Parse(dt.Rows[0]["StyleID"].ToString());
            }
            else
            {
                return 1;
            }
            
        }

        private static string EscapeSql(string value)
        {
            // Doubles single quotes so the value can sit inside a quoted SQL literal, e.g. O'Neil
            // becomes O''Neil. Null stays null.
            return value == null ? null : value.Replace("'", "''");
        }

        //显示阅卷结果
        private void ViewPostData(int TKID)
        {   
            double TestScore = 0;
            double TestRightScore = 0;
            int TestCount = 0;
            int TestRightCount = 0;
            double AllTestScore = 0;
            double AllTestRightScore = 0;
            int AllTestCount = 0;
            int AllTestRightCount = 0;

            //显示阅卷结果
            string Style = "";
            // Starts a summary whenever an unused entry's Style differs from the last summarized
            // one. GetValueFromArrPostData then gathers that style from the whole list.
            for (int i = 0; i < arrPostData.Count; i++)
            {
                PostData curPostData = (PostData)arrPostData[i];

                //如果不是上次处理的子项 则统计
                if (Style != curPostData.Style && 
                    curPostData.isUse == false)
                {
                    int TKID1 = curPostData.TKID;
                    Style = curPostData.Style;
                    TKID = TKID1;
                    string Style1 = curPostData.Style;
                    int StyleID = curPostData.StyleID;
                    GetValueFromArrPostData(TKID1, Style1,StyleID,  ref TestScore, 
                                       ref TestRightScore,ref TestCount, ref TestRightCount);
                    // Styles that sum to 0 points get no row and add nothing to the totals stored
                    // at the end.
                    if (TestScore > 0)
                    {
                        Table1.Rows.Add(GetOneRow(Style1, TestCount, TestRightCount, TestScore, TestRightScore));
                        AllTestScore += TestScore;
                        AllTestRightScore += TestRightScore;
                        AllTestCount += TestCount;
                        AllTestRightCount += TestRightCount;
                        
                    }                    

                }
            }

            //显示阅卷结果            
            Table1.Rows.Add(GetOneRow("合计",AllTestCount, AllTestRightCount, AllTestScore, AllTestRightScore));
            
            // The ids are read again from the request and session, not from ViewState.
            int RandExamLogID = Convert.ToInt32(Request["RandExamLogID"].ToString());
            
            int UserID = Convert.ToInt32(Session["UserID"].ToString());
            
            string sql = "SELECT IsOpenScore FROM RandExamLog WHERE RandExamLogID={0}";
            sql = string.Format(sql,RandExamLogID);
            DataTable dt = Userdb.CreateDataTable(sql);
            bool IsOpenScore = bool.Parse(dt.Rows[0]["IsOpenScore"].ToString());
            // IsOpenScore only decides whether the user sees the table or a plain "submitted"
            // message; the scores are stored either way.
            if (IsOpenScore == true)
            {
                lblResultCaption.Text = "恭喜，您的考试成绩如下";
                Table1.Visible = true;
            }
            else
            {
                lblResultCaption.Text = "考试结束，您的考试成绩提交成功。";
                lblResultCaption.Attributes.Add("style", "font-size:20pt;line-height:120%;");
                Table1.Visible = false;
            }

            sql = "SELECT RandExamReplyLogID FROM RandExamReplyLog WHERE RandExamLogID={0} AND UserID={1}";
            sql = string.Format(sql, RandExamLogID, UserID);
            DataTable dt1 = Userdb.CreateDataTable(sql);
            // Requires the reply log row that IsExamUser already confirmed earlier in this
            // request.
            int RandExamReplyLogID = Convert.ToInt32(dt1.Rows[0]["RandExamReplyLogID"].ToString());
            
            //插入到详细提交记录
            try
            {
                // Must run before the detail loop, because GetStyleID opens the per-attempt file
                // this call passes to ExamLogdb.CreateExamLogTest.
                InsertToRandExamLogTest(RandExamLogID, RandExamReplyLogID);

            }
            catch (Exception e)
            {
                throw e;
            }

            //创建临时数据库
            string TempFile = ExamLogdb.GetRandExamDbName(RandExamLogID,RandExamReplyLogID);
            // ExamLogdb.GetRandExamDbName names the detail database for this pair of ids, and the
            // database is created before the connection is opened.
            try
            {
                ExamLogdb.CreateTempRandExamLogDataBase(TempFile);
            }
            catch (Exception e)
            {
                throw e;
            }
            
            SQLiteConnection TempConn = ExamLogdb.CreateConnection(TempFile);
            TempConn.Open();
            // All detail rows share one transaction. It is rolled back and the error rethrown on
            // failure, and the connection is closed in finally.
            SQLiteTransaction TempTransaction = TempConn.BeginTransaction();
            SQLiteCommand TempCommand = new SQLiteCommand();
            TempCommand.Connection = TempConn;
            try
            {                
                int id = 0;
                // id numbers all entries from 1. CurTestid numbers entries within a run of the
                // same TableName and restarts at 1 when the type changes, so ATEST, ATEST, BTEST,
                // ATEST gives 1, 2, 1, 1.
                int CurTestid = 1;
                int StyleID = 0;
                string TablenameI = "";
                foreach (PostData curPostData in arrPostData)
                {
                    id++;   
					//新的题型。所需位置就重新从1开始
                    if (TablenameI == curPostData.TableName)
                    {
                        CurTestid++;
                    }
                    else
                    {
                        TablenameI = curPostData.TableName;
                        CurTestid = 1;
                    }
                    StyleID = GetStyleID(curPostData.Style,curPostData.TableName,
                                          RandExamLogID, RandExamReplyLogID);
                    
                    // Answer and Reply are bound as parameters, and the other values are formatted
                    // into the text. AllTestid gets the running id, [TableID] gets CurTestid, and
                    // SelectOrder is always 'ABCDEF'.
                    sql = "INSERT INTO RandExamReplyDetailLog (RandExamReplyLogID,AllTestid,TableName,[TableID],ChildTableID,SelectOrder,Answer,Reply,Score,UserScore,StyleID,IsRight) VALUES ({0}, {1}, {2},{3},{4},{5}, @Answer, @Reply, {6}, {7}, {8}, '{9}')";
                    double curTestScore = 0;
                    string IsRight = "FALSE";

                    // On an exact match, UserScore gets the full Score and IsRight is 'TRUE';
                    // otherwise they are 0 and 'FALSE'.
                    if (curPostData.Answer == curPostData.Reply)
                    {
                        curTestScore = curPostData.Score;                        
                        IsRight = "TRUE";
                    }
                    sql = string.Format(sql, RandExamReplyLogID, id, "'" + curPostData.TableName + "'", CurTestid, curPostData.ChildTableID,
                                            "'ABCDEF'",
                                            curPostData.Score, curTestScore, StyleID,IsRight);
                    TempCommand.CommandText = sql;
                    TempCommand.Parameters.Clear();
                    TempCommand.Parameters.AddWithValue("@Answer", curPostData.Answer);
                    TempCommand.Parameters.AddWithValue("@Reply", curPostData.Reply);
                    TempCommand.ExecuteNonQuery();
                }
                TempTransaction.Commit();
            }
            catch(Exception e)
            {
                TempTransaction.Rollback();
                throw e;
            }
            finally
            {
                TempConn.Close();
            }
            // These totals come from the summary pass, so styles that scored 0 are left out.
            string TestCount1 = AllTestCount.ToString();
            string TestScoreC = AllTestScore.ToString();
            string TestRightScoreC = AllTestRightScore.ToString();

            DateTime CurTime = DateTime.Now;
            // ReplyDate keeps only the date part, while ReplyEndTime holds the time captured at
            // the start of Page_Load.
            string ReplyDate = "'" + prg.DateTimeToStr(CurTime.Date) + "'";
            string AllTestIDs = Request.Form["AllTestIDs"];
            string UserLoginIP = "'" + prg.GetLoginIP() + "'";
            

            // Setting IsReplyEnd to TRUE closes the attempt, so IsExamUser rejects any later
            // submission.
            sql = "UPDATE RandExamReplyLog  SET RandExamLogID={0},UserLoginIP={1},ReplyEndTime={2},TestNum={3},Score={4},UserScore={5},ReplyDate={6},IsReplyEnd={7} WHERE RandExamReplyLogID={8}";
            sql = string.Format(sql, RandExamLogID, UserLoginIP, ReplyEndTime, TestCount1, TestScoreC,
                TestRightScoreC, ReplyDate, "'TRUE'", RandExamReplyLogID);
            Userdb.ExecuteSQL(sql);
        }

        protected override void OnInit(EventArgs e)
        {
            //
            // CODEGEN: This call is required by the ASP.NET Web Form Designer.
            //
            InitializeComponent();
            base.OnInit(e);
        }

        /// <summary>
        ///		Required method for Designer support - do not modify
        ///		the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {

        }
        protected void btnReTest_Click(object sender, EventArgs e)
        {
            // Sends the user to Logout.aspx.
            Response.Redirect("Logout.aspx");
            }

        /// <summary>
        /// Because PostData is a struct, reading it from the ArrayList yields a copy, and every
        /// change is written back to the list.
        /// </summary>
        private struct PostData
        {
            public int AllTestID;
            /// <summary>
            /// The upper-cased question type from the field key, such as ATEST or XTEST.
            /// </summary>
            public string TableName; 
            public int TableID;
            /// <summary>
            /// The item id used for the BTEST and A3TEST answer lookups.
            /// </summary>
            public int ChildTableID;
            public string Answer;
            /// <summary>
            /// The normalized reply, or "?" when only a SCORE field was posted.
            /// </summary>
            public string Reply;
            /// <summary>
            /// The question's points, taken from RandExamRange by Style in SetAnswer.
            /// </summary>
            public double Score;
            public int StyleID;
            public string Style;
            public int TKID;
            /// <summary>
            /// Set once the entry has been counted in a summary row.
            /// </summary>
            public bool isUse;
        }
    }
}
