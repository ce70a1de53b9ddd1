/*
 * Builds a randomized exam paper for a logged-in user on the first load of the page. Page_Load
 * sets the per-exam SQLite file name and gates entry through IsExamUser. It then loads every
 * stored question of that file with getDataset, and CreateAllTest renders the paper into
 * tblAllTest. CreateAllTest merges the configured RandExamRange draw rules with one row per stored
 * question and groups the rows by Style. For each row it either reuses the stored id or draws
 * fresh random ids through GetAllTestIDs, which skips ids already in the per-exam file. The paper
 * posts to RandExam_Test_Deal.aspx with a hidden list of every shown question id and a countdown
 * in seconds.
 */
using System;
using System.Data;
using System.Data.SQLite;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;


namespace EvviTro
{
    public partial class RandExam_Test: System.Web.UI.Page
    {

        /// <summary>
        /// Created in Page_Load on the first load; CreateAllTest hands each question group to it
        /// for rendering, so it stays null on a postback.
        /// </summary>
        private CreateTest MyCreateTest;
        /// <summary>
        /// Name of the per-exam SQLite file under ExamMaindb; GetConnectionString reads it, so it
        /// must be set before getDataset or getAllTestID runs. Example: RandExamLogID 12 gives
        /// RandExamLogTest_12.db.
        /// </summary>
        string connStr = "";
        protected void Page_Load(object sender, EventArgs e)
        {
            // All rendering happens on the first request only; the form built below posts to
            // RandExam_Test_Deal.aspx, not back to this page.
            if (!IsPostBack)
            {
                MyCreateTest = new CreateTest();
                // A missing RandExamLogID makes ToString throw on null, and a non-numeric value
                // makes Convert.ToInt32 throw.
                int RandExamLogID = Convert.ToInt32(Request["RandExamLogID"].ToString());
                connStr = "RandExamLogTest_" + Convert.ToInt32(Request["RandExamLogID"].ToString()) + ".db";
                //需要检查该用户是否能参加指定范围类考试
                if (Session["UserName"] == null || Session["UserID"] == null)
                {
                    // Without a session login, a script alert sends the browser to index.aspx with
                    // a ComeUrl pointing at index1.aspx, and no paper is rendered.
                    string js = "<script language=javascript>alert('请登录后再进行答题！');location.href='index.aspx?ComeUrl=index1.aspx?TestType=指定考试';</script>";
                    Response.Write(js);
                }
                else
                {
                    int UserID = Convert.ToInt32(Session["UserID"].ToString());
                    // When IsExamUser returns false it has already written its own
                    // alert-and-redirect script, so the page just stops here.
                    if (!IsExamUser(RandExamLogID, UserID))
                    {
                      
                        return;
                    }
                    // Must run after connStr is set above; CreateAllTest reads dstable to add one
                    // row per stored question.
                    dstable = getDataset();
                    // TKID is passed by value, so the -1 here only seeds the call; CreateAllTest
                    // overwrites its own copy for each range row.
                    int TKID = -1;
                    CreateAllTest(RandExamLogID, TKID);
                    Top tk = (Top)this.FindControl("Top");
                    tk.SetTK("返回首页", "index.aspx");
                    tk.ShowLogin();
                    // The form tag is written as literal text around the paper so answers go to
                    // RandExam_Test_Deal.aspx with the exam and user ids in the query string;
                    // onSubmit calls ShowConfirmClose(false) and submits only if ShowConfirm
                    // returns true.
                    ltForm.Text = "<form id='form1' name='form1' action='RandExam_Test_Deal.aspx?RandExamLogID={0}&UserID={1}' method='post' onSubmit=\"ShowConfirmClose(false);return ShowConfirm();\">";
                    ltForm.Text = string.Format(ltForm.Text, RandExamLogID, UserID);
                    ltFormEnd.Text = "</form>";
                }
            }
        }

        /// <summary>
        /// Decides whether the user may sit the exam now and, on success, writes the JavaScript
        /// Seconds countdown into ltSeconds; every refusal writes an alert with a redirect and
        /// returns false. Checks run in order: window opened, still within the end plus grace, on
        /// the roster, not yet submitted, personal time left.
        /// </summary>
        private bool IsExamUser(int RandExamLogID, int UserID)
        {
            string sql = "SELECT ExamStartTime,ExamEndTime,ExamMinutes FROM RandExamLog WHERE RandExamLogID={0}";
            sql = string.Format(sql, RandExamLogID);
            DataTable dt = Userdb.CreateDataTable(sql);
            // Rows[0] assumes the RandExamLogID exists; an unknown id gives no row and this line
            // throws.
            DateTime startTime = Convert.ToDateTime(dt.Rows[0]["ExamStartTime"].ToString());
            if (DateTime.Now < startTime)
            {
                //还没到考试时间就不能进入考试
                string js = "<script language=javascript>alert('考试开始时间为{0}，还没到考试时间，不能进行考试');location.href='index.aspx?ComeUrl=index1.aspx?TestType=指定考试';</script>";
                js = string.Format(js, startTime);
                Response.Write(js);
                return false;
            }
            DateTime endTime = Convert.ToDateTime(dt.Rows[0]["ExamEndTime"].ToString());
            // Entry stays open for five minutes past ExamEndTime, while the countdown below still
            // uses the real end. Example: an end of 10:00 allows entry until 10:05.
            DateTime endTime1 = endTime.AddMinutes(5);
            if (DateTime.Now > endTime1)
            {
                //已经超过了交卷时间，不能进入考试
                string js = "<script language=javascript>alert('考试结束时间为{0}，您已经超过了交卷时间，不能进行考试');location.href='index.aspx?ComeUrl=index1.aspx?TestType=指定考试';</script>";
                js = string.Format(js, endTime);
                Response.Write(js);
                return false;
            }
            sql = "SELECT LoginIP,IsReplyEnd,ReplyStartTime FROM RandExamReplyLog WHERE RandExamLogID={0} AND UserID={1}";
            sql = string.Format(sql, RandExamLogID, UserID);
            DataTable dtUser = Userdb.CreateDataTable(sql);
            if (dtUser.Rows.Count == 0)
            {
                //不在名单上就不能进入考试
                string js = "<script language=javascript>alert('您不在此次考试的允许名单中，请与管理员联系！');location.href='index.aspx?ComeUrl=index1.aspx?TestType=指定考试';</script>";
                Response.Write(js);
                return false;
            }
            DataRow dr = dtUser.Rows[0];
            // Convert.ToBoolean parses the column's text form, which must read True or False.
            bool isEnd = Convert.ToBoolean(dr["IsReplyEnd"].ToString());
            if (isEnd)
            {
                //不可重复交卷
                string js = "<script language=javascript>alert('你已经交卷，不能再进行考试！');location.href='index.aspx?ComeUrl=index1.aspx?TestType=指定考试';</script>";
                Response.Write(js);
                return false;
            }
            DateTime dateNow = DateTime.Now;
            // The span uses the real end, not the grace end, so inside the grace window it is
            // negative. Example: end 10:00, now 9:42:40 gives 17.33 minutes, rounded to 17; now
            // 10:03 gives -3.
            TimeSpan ts = endTime - dateNow;
            int sysMinutes = Convert.ToInt32(ts.TotalMinutes);//根据当前时间算出考试还剩余多少分钟
            // ExamMinutes is the per-user time allowance, separate from the start and end window.
            int examMinutes = int.Parse(dt.Rows[0]["ExamMinutes"].ToString());

            string startReplyTime = dtUser.Rows[0]["ReplyStartTime"].ToString().Trim();
            int seconds;
            // ReplyStartTime is stamped below on the first entry, so later loads take the else
            // branch and reloading does not reset the clock.
            if (startReplyTime == "")//第一次进入设置开始时间
            {
                if (examMinutes > sysMinutes)
                {
                    //如果用时比现在到结束时间少则重新计算
                    examMinutes = sysMinutes;
                }
                // Example: a 90-minute allowance with 40 minutes left before ExamEndTime gives
                // examMinutes 40 and Seconds=2400.
                seconds = examMinutes * 60;
                ltSeconds.Text = string.Format("var Seconds={0};", seconds);
                //更新开始考试时间
                sql = "UPDATE RandExamReplyLog SET ReplyStartTime='{0}' WHERE RandExamLogID={1} AND UserID={2}";
                // The start time is written with prg.DateTimeToStr and read back with
                // DateTime.Parse below, so the two formats must agree.
                sql = string.Format(sql, prg.DateTimeToStr(dateNow), RandExamLogID, UserID);
                Userdb.ExecuteSQL(sql);
                return true;
            }
            else
            {
                DateTime ReplyStartTime = DateTime.Parse(startReplyTime);
                // The personal deadline is the recorded start plus the allowance, however many
                // times the page was loaded since.
                DateTime ReplyendTime = ReplyStartTime.AddMinutes(examMinutes);
                if(dateNow>ReplyendTime)
                {
                    //已经超过考试结束时间，考试记录不能再使用
                    string js = "<script language=javascript>alert('您{0}开始考试，此次考试用时{1}分钟，您已经超过了考试用时，此次考试无效');location.href='index.aspx?ComeUrl=index1.aspx?TestType=指定考试';</script>";
                    js = string.Format(js, ReplyStartTime, examMinutes);
                    Response.Write(js);
                    return false;
                }
                // Remaining time is rounded to whole minutes and again capped by the exam end.
                // Example: start 9:00, 90 minutes, now 9:50 gives 40 minutes and Seconds=2400,
                // unless ExamEndTime comes sooner.
                examMinutes = Convert.ToInt32((ReplyendTime - dateNow).TotalMinutes);
                if (examMinutes > sysMinutes)
                {
                    //如果用时比现在到结束时间少则重新计算
                    examMinutes = sysMinutes;
                }
                seconds = examMinutes * 60;
                ltSeconds.Text = string.Format("var Seconds={0};", seconds);
            }
            return true;
        }

        /// <summary>
        /// Draws up to TestNum random question ids for one range rule and returns them
        /// comma-joined, such as 12,7,30, or an empty string when nothing matches. Any AllTestID
        /// that already appears as oldalltestid in the per-exam file for the same tkid, style and
        /// type is excluded, so a stored question is not drawn a second time.
        /// </summary>
        private string GetAllTestIDs(int RandExamLogID, int TKID, int Sbjid, int Styleid, int TestNum, int Cptid, string styleName, string typeName)
        {
            string olddata = getAllTestID(TKID, styleName, typeName);
            string AllTestIDs = "";
            string sql = "";
            string str = "";
            if (olddata != "")
            {
                 // The clause ends in AND so it can be spliced in front of the other WHERE
                 // conditions; with no stored ids it is left out entirely.
                 str = " AllTestID NOT IN (" + olddata + ") AND ";
            }
            //安章节
            if (Sbjid == -1 && Cptid == -1)
            {
                //整套题库进行抽取
                sql = "SELECT AllTestID FROM AllTest A,Chapter B WHERE {0}  A.Cptid=B.Cptid AND A.StyleID={1} ORDER BY RANDOM() LIMIT {2}";
                // Both subject and chapter at -1 means drawing from every question of the StyleID;
                // the Chapter join keeps only questions whose chapter row exists.
                sql = string.Format(sql, str,Styleid, TestNum);
            }
            else if (Cptid == -1)
            {
                //只是学科章节等于-1
                sql = "SELECT AllTestID FROM AllTest A,Chapter B WHERE {0} A.Cptid=B.Cptid AND B.Sbjid={1} AND A.StyleID={2} ORDER BY RANDOM() LIMIT {3}";
                // Cptid -1 alone limits the draw to the chapters of subject Sbjid.
                sql = string.Format(sql, str,Sbjid, Styleid, TestNum);
            }
            else
            {
                //按照具体章节抽取
                sql = "SELECT AllTestID FROM AllTest WHERE {0} Cptid={1} AND StyleID={2} ORDER BY RANDOM() LIMIT {3}";
                // With a specific chapter the draw needs no Chapter join.
                sql = string.Format(sql, str,Cptid, Styleid, TestNum);
            }
            // ORDER BY RANDOM() LIMIT picks a random subset in SQLite; a TestNum of 0 returns no
            // rows and so an empty string.
            DataTable dtAllTestIDs = db.CreateDataTable(sql, TKID);
            foreach (DataRow dr in dtAllTestIDs.Rows)
            {
                AllTestIDs = AllTestIDs + dr["AllTestID"].ToString() + ",";
            }
            if (AllTestIDs.Length > 0)
            {
                // Drops the trailing comma; an empty result stays empty.
                AllTestIDs = AllTestIDs.Substring(0, AllTestIDs.Length - 1);
            }
            return AllTestIDs;
        }

        private double GetStyleScore(int Styleid, int TKID)
        {
            string sql = "SELECT Score FROM Style WHERE Styleid={0}";
            sql = string.Format(sql, Styleid);
            DataTable dt = db.CreateDataTable(sql, TKID);
            if (dt.Rows.Count > 0)
            {
                return Convert.ToDouble(dt.Rows[0]["Score"].ToString());
            }
            else
            {
                throw new Exception(string.Format("表Style中没有Style={0}的数据，请检查！", Styleid));
            }
        }

        //CreateAllTest
        private void CreateAllTest(int RandExamLogID, int TKID)
        {
            // Passed to each renderer: the request's RandExamLogID for stored questions, an empty
            // string for freshly drawn ones.
            string sRandExamLogID = "";
            string sql = "SELECT ExamName,ExamMinutes FROM RandExamLog WHERE RandExamLogID={0}";
            sql = string.Format(sql, RandExamLogID);
            DataTable dtRandExamInfo = Userdb.CreateDataTable(sql);
            //记录考试名称
            ltlTestName.Text = dtRandExamInfo.Rows[0]["ExamName"].ToString();
            // lblTime shows the configured allowance, not the capped countdown written to
            // ltSeconds.
            lblTime.Text = dtRandExamInfo.Rows[0]["ExamMinutes"].ToString();
            // Running exam total, added one group at a time as each group is flushed.
            double dStyleNameTotalNum = 0;//每种子类型的总数
            //建立表
            Table tab = null;
            Table tabex = null;
            // tr holds the question cell tc of the current group and tr8 its heading; both go into
            // tblAllTest only when the group is flushed, heading first.
            TableRow tr = new TableRow();
            TableRow tr8 = new TableRow();
            TableCell tc = new TableCell();
            TableCell tc8;

            string field = "";
            //记录总共的题目数
            int StyleTableCount = 1;
            int Sbjid;
            int Styleid;
            int TestNum;
            int Cptid;
            String Style = "";//题型总体描述 如单选 案例分析
            string Type = "";//标记来源类型 ATEST BTEST等
            String StyleName = "";//记录子题型 不同的子题型放到不同的表格中
            String Explain = "";//子类型的描述

            double StyleNameTotalScore = 0;    //每种子类型的总分数
            double dStyleNameTestScore = 0;    //每种子类型每题的分数

            String cStr;         //报存该子类型的SQL语句
            string ChineseNum = "";//装换后的数字
            string OldType = "";//上次的题型
            // Comma-joined ids of every question shown across all groups, written into the hidden
            // AllTestIDs field.
            string allTestIDsValue = "";//所有分组的题目编号

            // Each template joins AllTest with one question-type table; {0} is the StyleID, {1}
            // the id column to filter on and {2} the comma-joined ids.
            string SQLnowtest = "SELECT * FROM AllTest A,ATest B WHERE A.TableID=B.ATestid AND A.StyleID={0} AND {1}  in ({2})";
            string SQLnowtest1 = "SELECT * FROM AllTest A,BTest B WHERE A.TableID=B.BTestid AND A.StyleID={0} AND {1} in ({2})";
            string SQLnowtest2 = "SELECT * FROM AllTest A,A3Test B WHERE A.TableID=B.A3Testid AND A.StyleID={0} AND  {1} in ({2})";
            string SQLnowtest3 = "SELECT * FROM AllTest A,XTest B WHERE A.TableID=B.XTestid AND A.StyleID={0} AND {1} in ({2})";
            string SQLnowtest4 = "SELECT * FROM AllTest A,JDTest B WHERE A.TableID=B.JDTestid AND A.StyleID={0} AND {1} in ({2})";
            string SQLnowtest5 = "SELECT * FROM AllTest A,TKTest B WHERE A.TableID=B.TKTestid AND A.StyleID={0} AND {1} in ({2})";
            string SQLnowtest6 = "SELECT * FROM AllTest A,PDTest B WHERE A.TableID=B.PDTestid AND A.StyleID={0} AND {1} in ({2})";

            sql = "SELECT * FROM RandExamRange WHERE RandExamLogID={0} ORDER BY Sortid";
            sql = string.Format(sql, RandExamLogID);
            // Draw rules come ordered by Sortid; they are re-sorted by Style below.
            DataTable dtRandExamRange = Userdb.CreateDataTable(sql);
            int chooseNum = 0;
            // alltestid stays empty for every rule loaded from RandExamRange, which sends those
            // rules to a random draw; rows added from dstable carry a stored oldalltestid instead.
            DataColumn dc = new DataColumn("alltestid", typeof(string));
            dtRandExamRange.Columns.Add(dc);
            // Style, Explain and Type are typed as string so the text copied from dstable fits
            // them and the Select below sorts Style as text.
            dtRandExamRange.Columns["Style"].DataType = typeof(string);
            dtRandExamRange.Columns["Explain"].DataType = typeof(string);
            dtRandExamRange.Columns["Type"].DataType = typeof(string);
            // Adds one pseudo-rule per question in the per-exam file, with TestNum 0, so stored
            // questions are rendered by their own id next to the drawn ones.
            for(int i=0;i<dstable.Tables[0].Rows.Count;i++)
            {
                DataRow dr = dtRandExamRange.NewRow();
                dr["Style"] = dstable.Tables[0].Rows[i]["Style"].ToString();
                dr["TKID"] = dstable.Tables[0].Rows[i]["TKID"].ToString();
                dr["Sbjid"] = dstable.Tables[0].Rows[i]["Sbjid"].ToString();
                dr["Styleid"] = dstable.Tables[0].Rows[i]["Styleid"].ToString();
                dr["TestNum"] = "0"; 
                dr["Cptid"] = dstable.Tables[0].Rows[i]["Cptid"].ToString();
                dr["Explain"] = dstable.Tables[0].Rows[i]["Explain"].ToString(); 
                dr["Type"] = dstable.Tables[0].Rows[i]["Type"].ToString(); 
                dr["Score"] = dstable.Tables[0].Rows[i]["Score"].ToString(); 
                dr["alltestid"] = dstable.Tables[0].Rows[i]["oldalltestid"].ToString();
                dtRandExamRange.Rows.Add(dr);
            }
            // Sorting by Style keeps the rows of one style together, which the change check below
            // needs to give each style a single heading.
            DataRow[] drRandExamRanges = dtRandExamRange.Select("", "Style");
            foreach (DataRow drCurRandExamRange in drRandExamRanges)
            {
                Style = drCurRandExamRange["Style"].ToString();
                // A style change flushes the previous group before this row overwrites Explain,
                // dStyleNameTestScore and ChineseNum, so the heading describes the finished group.
                // Example: groups of 5 and 10 questions at 2 points get headings totalling 10 and
                // 20, and lblScore shows 30.
                if (OldType != "" && OldType != Style)
                {
                    //题型变化时输出上一题型的标题和题目
                    StyleTableCount++;
                    // Question numbering restarts at 1 in each group.
                    chooseNum = 0;
                    OldType = Style;
                    tc8 = new TableCell();
                    tc8.VerticalAlign = VerticalAlign.Middle;
                    tc8.Text = ChineseNum + "、" + Explain + "（共" + StyleNameTotalScore + "分，每题" + dStyleNameTestScore + "分）";
                    tc8.Attributes.Add("class", "tixing");
                    tr8.Cells.Add(tc8);
                    tblAllTest.Rows.Add(tr8);
                    tblAllTest.Rows.Add(tr);
                    tr8 = new TableRow();
                    tr = new TableRow();
                    tc = new TableCell();

                    //将考试总分加到这里(注意一种类型中的。)
                    dStyleNameTotalNum = dStyleNameTotalNum + StyleNameTotalScore;
                    StyleNameTotalScore = 0;
                }
                //被选中的TKID
                TKID = int.Parse(drCurRandExamRange["TKID"].ToString());
                //被选中的学科编号
                Sbjid = Convert.ToInt32(drCurRandExamRange["Sbjid"].ToString());
                //被选中的大类型编号
                Styleid = Convert.ToInt32(drCurRandExamRange["Styleid"].ToString());
                //被选中的需要抽取的数量
                TestNum = Convert.ToInt32(drCurRandExamRange["TestNum"].ToString());
                //被选中的章节编号
                Cptid = Convert.ToInt32(drCurRandExamRange["Cptid"].ToString());
                //分组标题
                Type = drCurRandExamRange["Type"].ToString();
                //题型描述
                Explain = drCurRandExamRange["Explain"].ToString();
                // StyleName reads the same Type column and picks the renderer in the switch below.
                StyleName = drCurRandExamRange["Type"].ToString();
                //每道题的分数
                dStyleNameTestScore = Convert.ToDouble(drCurRandExamRange["Score"].ToString());
                string sqlStr;
                // Stored pseudo-rules filter on A.oldalltestid and pass the exam id along;
                // configured rules filter on A.AllTestid with a fresh random draw.
                if (drCurRandExamRange["alltestid"].ToString() != "")
                {
                    //2015-7-22,添加传递字符串型到后台
                    field = " A.oldalltestid ";
                    sRandExamLogID = Request["RandExamLogID"].ToString();
                    sqlStr = drCurRandExamRange["alltestid"].ToString();
                }
                else
                {
                    field = " A.AllTestid ";
                    sRandExamLogID = "";
                    sqlStr = GetAllTestIDs(RandExamLogID, TKID, Sbjid, Styleid, TestNum, Cptid, Style, Type);
                }
                // Empty draws are skipped so the hidden list gets no stray commas.
                if (sqlStr != "")
                {
                    allTestIDsValue = allTestIDsValue == "" ? sqlStr : allTestIDsValue + "," + sqlStr;
                }
                // Rewritten on every row, so the last iteration leaves the complete list.
                ltAllTestIDs.Text = string.Format("<input type='hidden' name='AllTestIDs' id='AllTestIDs' value='{0}' />", allTestIDsValue);
                // The label follows StyleTableCount, which only grows on a style change or in the
                // default case.
                ChineseNum = MyCreateTest.GetChineseNum(StyleTableCount);
                // Each case sets the per-question score on MyCreateTest before calling the
                // renderer for its type. ATEST, XTEST, JDTEST, TKTEST and PDTEST also get
                // chooseNum + 1 as their first question number; BTEST and A3TEST do not.
                switch (StyleName)
                {
                    //单选
                    case "ATEST":
                        //2015-7-26,解决题目顺序的分数不一致问题
                        MyCreateTest.ATEST_Score = dStyleNameTestScore;
                        cStr = string.Format(SQLnowtest, Styleid,field,sqlStr);
                        tab = MyCreateTest.CreateATEST(cStr, Styleid, Style, TKID, true,chooseNum + 1, sRandExamLogID);
                        break;
                    case "BTEST":
                        //2015-7-26,解决题目顺序的分数不一致问题
                        MyCreateTest.BTEST_Score = dStyleNameTestScore;
                        cStr = string.Format(SQLnowtest1, Styleid, field, sqlStr);
                        tab = MyCreateTest.CreateBTEST(cStr, Styleid, Style, TKID, true, sRandExamLogID);
                        break;
                    case "A3TEST":
                        //2015-7-26,解决题目顺序的分数不一致问题
                        MyCreateTest.A3TEST_Score = dStyleNameTestScore;
                        cStr = string.Format(SQLnowtest2, Styleid, field, sqlStr);
                        tab = MyCreateTest.CreateA3TEST(cStr, Styleid, Style, TKID, true, sRandExamLogID);
                        break;
                    case "XTEST":
                        //2015-7-26,解决题目顺序的分数不一致问题
                        MyCreateTest.XTEST_Score = dStyleNameTestScore;
                        cStr = string.Format(SQLnowtest3, Styleid, field, sqlStr);
                        tab = MyCreateTest.CreateXTEST(cStr, Styleid, Style, TKID, true, chooseNum + 1, sRandExamLogID);
                        break;
                    //案例分析
                    case "JDTEST":
                        //2015-7-26,解决题目顺序的分数不一致问题
                        MyCreateTest.JDTEST_Score = dStyleNameTestScore;
                        cStr = string.Format(SQLnowtest4, Styleid, field, sqlStr);
                        tab = MyCreateTest.CreateJDTEST(cStr, Styleid, Style, TKID, true, chooseNum + 1, sRandExamLogID);
                        break;
                    case "TKTEST":
                        //2015-7-26,解决题目顺序的分数不一致问题
                        MyCreateTest.TKTEST_Score = dStyleNameTestScore;
                        cStr = string.Format(SQLnowtest5, Styleid, field, sqlStr);
                        tab = MyCreateTest.CreateTKTEST(cStr, Styleid, Style, TKID, true, chooseNum + 1, sRandExamLogID);
                        break;
                    //判断题
                    case "PDTEST":
                        //2015-7-26,解决题目顺序的分数不一致问题
                        MyCreateTest.PDTEST_Score = dStyleNameTestScore;
                        cStr = string.Format(SQLnowtest6, Styleid, field, sqlStr);
                        tab = MyCreateTest.CreatePDTEST(cStr, Styleid, Style, TKID, true, chooseNum + 1, sRandExamLogID);
                        break;
                    //没有找到相应的处理办法
                    default:
                        // Unknown types get their own numbered heading and a red notice, and add
                        // nothing to the score because tab is null.
                        StyleTableCount++;
                        tab = null;
                        tr = new TableRow();
                        tc = new TableCell();
                        tc.VerticalAlign = VerticalAlign.Middle;
                        tc.Text = ChineseNum + "、" + Explain;
                        tc.Attributes.Add("class", "tixing");
                        tc.Font.Bold = true;
                        tc.Font.Size = 14;
                        tr.Cells.Add(tc);
                        tblAllTest.Rows.Add(tr);
                        tr = new TableRow();
                        tc = new TableCell();
                        tc.VerticalAlign = VerticalAlign.Middle;
                        tc.Text = string.Format("<span style='color: #FF0000;'>尚未有{0}此种题型的处理办法，请与作者联系</span>", StyleName);
                        tc.Font.Bold = true;
                        tc.Font.Size = 18;
                        tr.Cells.Add(tc);
                        tblAllTest.Rows.Add(tr);
                        break;
                }
                //Table的行数大于0
                if (tab != null && tab.Rows.Count > 0)
                {
                    // Each row of the returned table counts as one question for numbering and
                    // score. Example: 5 rows at 2 points add 10 to the group total, and the next
                    // renderer in the same group starts at 6.
                    chooseNum = chooseNum + tab.Rows.Count;
                    StyleNameTotalScore = StyleNameTotalScore + (dStyleNameTestScore * tab.Rows.Count);
                    tc.VerticalAlign = VerticalAlign.Middle;
                    // All tables of one group share cell tc inside row tr.
                    tc.Controls.Add(tab);
                    if (tabex != null)
                    {
                        tc.Controls.Add(tabex);
                    }
                    tr.Cells.Add(tc);
                }
                // Remembered so the next row can detect a style change.
                OldType = Style;
            }


            // The loop only flushes on a change, so the last group is flushed here; with no rows
            // at all this still adds a heading built from empty values and a total of 0.
            tc8 = new TableCell();
            tc8.VerticalAlign = VerticalAlign.Middle;
            tc8.Text = ChineseNum + "、" + Explain + "（共" + StyleNameTotalScore + "分，每题" + dStyleNameTestScore + "分）";
            tc8.Attributes.Add("class", "tixing");
            tr8.Cells.Add(tc8);
            tblAllTest.Rows.Add(tr8);

            tblAllTest.Rows.Add(tr);

            //将考试总分加到这里(注意是最后一种题型中的。)
            dStyleNameTotalNum = dStyleNameTotalNum + StyleNameTotalScore;
            //记录考试总分
            lblScore.Text = dStyleNameTotalNum.ToString();
            // Closing row with the submit button, inside the form opened by ltForm in Page_Load.
            tr = new TableRow();
            tc = new TableCell();
            tc.VerticalAlign = VerticalAlign.Middle;
            tc.HorizontalAlign = HorizontalAlign.Center;
            tc.Width = 800;
            tc.Text = "<br><input type='submit' style='cursor:hand; background:none; border:none;background-image:url(image/button_bg.gif);width:112px;height:27px; color:#ffffff' name='Submit' value='交&nbsp;卷' />";
            tr.Cells.Add(tc);
            tblAllTest.Rows.Add(tr);
    }
        /// <summary>
        /// Returns the comma-joined oldalltestid values of every question in the per-exam file with
        /// the given tkid, style and type, or an empty string; GetAllTestIDs uses it as its
        /// exclusion list. The values are bound as parameters.
        /// </summary>
        private string getAllTestID(int tkid,string stylename,string typename)
        {
            string strsql = "select  a.*,s.*  from alltest a, style s where a.styleid=s.styleid and s.type=@type and s.style=@style and  a.tkid=@tkid";
            String strdb = GetConnectionString();
            SQLiteConnection conn = new SQLiteConnection(strdb);
            SQLiteDataAdapter adapter = new SQLiteDataAdapter();
            adapter.SelectCommand = new SQLiteCommand(strsql, conn);
            adapter.SelectCommand.Parameters.AddWithValue("@type", typename);
            adapter.SelectCommand.Parameters.AddWithValue("@style", stylename);
            adapter.SelectCommand.Parameters.AddWithValue("@tkid", tkid.ToString());
            DataSet dataset = new DataSet();

            // Fill opens and closes the connection itself, so no explicit Open is needed.
            adapter.Fill(dataset);
      string strAllTestID = "";
            if (dataset.Tables[0].Rows.Count > 0)
            {
                foreach (DataRow dr in dataset.Tables[0].Rows)
                {
                    //拼接获取题目的id编号
                    strAllTestID = strAllTestID + dr["oldalltestid"].ToString() + ",";
                }
                if (strAllTestID != "")
                {
                    //去掉尾巴逗号
                    strAllTestID = strAllTestID.Substring(0, strAllTestID.Length - 1);
                }
            }
            return strAllTestID;

        }
        /// <summary>
        /// Filled in Page_Load by getDataset before CreateAllTest reads its first table.
        /// </summary>
        private DataSet dstable = new DataSet();
        private DataSet newtable = new DataSet();
        /// <summary>
        /// Loads every question of the per-exam file joined with its style; CreateAllTest reads
        /// Style, TKID, Sbjid, Styleid, Cptid, Explain, Type, Score and oldalltestid from the
        /// result.
        /// </summary>
        private DataSet getDataset()
        {
            string str = "select * from alltest,style where alltest.styleid=style.styleid";

            String strdb = GetConnectionString();
            SQLiteConnection conn = new SQLiteConnection(strdb);
            SQLiteDataAdapter adapter = new SQLiteDataAdapter();
            adapter.SelectCommand = new SQLiteCommand(str, conn);
            DataSet dataset = new DataSet();

            adapter.Fill(dataset);
            return dataset;
        }
        private String GetConnectionString()
        {
         // Maps the per-exam file under ExamMaindb to a server path for the current request;
         // UseUTF16Encoding makes the SQLite provider store text as UTF-16.
         return "UseUTF16Encoding=True;Data Source=" + HttpContext.Current.Server.MapPath("ExamMaindb\\" + connStr);
        }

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
