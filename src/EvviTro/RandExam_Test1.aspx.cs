/*
 * Renders a timed exam page. On first load it checks the session login, then the user's admission
 * and time window against the exam log tables through Userdb; on a first visit it records the
 * start time, and it emits the remaining seconds as a script variable. It then loads question rows
 * from a per-exam SQLite file and groups them by Style. For each group it takes stored question
 * ids or a random pick, and has CreateTest build one table per question type while summing
 * per-type and total scores. The chosen ids go into a hidden field inside a form posting to
 * TestExam.aspx. connStr must be set before any SQLite read, and dstable must be filled before
 * CreateAllTest runs.
 */
namespace EvviTro
{
    using System;
    using System.Data;
    using System.Drawing;
    using System.Web;
    using System.Web.SessionState;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.Web.UI.HtmlControls;
    using System.Data.SQLite;
	/// <summary>
	/// Page code-behind; every piece of work happens in Page_Load on the first request, so a
	/// postback rebuilds nothing.
	/// </summary>
	public class RandExam_Test1 : System.Web.UI.Page
	{
        /// <summary>
        /// Created only on the first request; CreateAllTest calls its builders and GetChineseNum,
        /// so it must be set before that call.
        /// </summary>
        private CreateTest MyCreateTest;

		/// <summary>
		/// Receives a script statement "var Seconds=N;" holding the countdown length in seconds.
		/// </summary>
		protected System.Web.UI.WebControls.Literal ltSeconds;
        protected System.Web.UI.WebControls.Literal ltForm;
		protected Top Top;
		protected System.Web.UI.WebControls.Literal ltlTestName;
		protected System.Web.UI.WebControls.Label lblTime;
		protected System.Web.UI.WebControls.Label lblScore;
		protected System.Web.UI.WebControls.Table tblAllTest;
		protected Bottom Bottom;
		/// <summary>
		/// Receives a hidden input named AllTestIDs listing every question id shown, comma
		/// separated.
		/// </summary>
		protected System.Web.UI.WebControls.Literal ltAllTestIDs;
        protected System.Web.UI.WebControls.Literal ltFormEnd;
		
        #region 页面加载
        protected void Page_Load(object sender, EventArgs e)
		{
			//在此处放置用户代码以初始化页面
			if (!IsPostBack)
			{
                // Must happen before CreateAllTest, which uses this instance for every question
                // table.
                MyCreateTest = new CreateTest();

				int RandExamLogID = 48;
                // Convert.ToInt32("48") is 48, so the SQLite file is RandExamLogTest_48.db under
                // ExamMaindb; this must be set before getDataset or getAllTestID open a
                // connection.
                this.connStr = "RandExamLogTest_" + Convert.ToInt32("48") + ".db";

                #region 校验登录
                // Both session values are required; if either is missing, a redirect script is
                // written and the page body is never built.
                if (Session["UserName"] == null || Session["UserID"] == null)
                {
                    string sMsg = "<script language=javascript>alert('请登录后再进行答题！');location.href='index.aspx?ComeUrl=index1.aspx?TestType=指定考试';</script>";
                    Response.Write(sMsg);
                    return;
                }
                // Throws a FormatException if the stored UserID text is not an integer.
                int UserID = System.Convert.ToInt32(Session["UserID"].ToString());
                #endregion
                // IsExamUser writes its own alert and redirect script when it refuses, so nothing
                // else is rendered here.
                if (!IsExamUser(RandExamLogID, UserID))
                    return;

                // Fills dstable from the SQLite file; CreateAllTest reads dstable.Tables[0], so
                // this has to run first.
                this.dstable = getDataset();

                int Cptid = -1;
                // Cptid is passed as CreateAllTest's TKID argument; CreateAllTest replaces TKID
                // from each data row before any use, so this value has no effect.
                CreateAllTest(RandExamLogID, Cptid);

				Top oTop = (Top)this.FindControl("Top");
				oTop.SetTK("返回首页","index.aspx");
				oTop.ShowLogin();
                
                // The {0} and {1} placeholders are filled on the next line, so the posted answers
                // reach TestExam.aspx tagged with this exam and user.
                ltForm.Text = "<form id='form1' name='form1' action='TestExam.aspx?RandExamLogID={0}&UserID={1}' method='post' onSubmit=\"ShowConfirmClose(false);return ShowConfirm();\">";
                ltForm.Text = string.Format(ltForm.Text, RandExamLogID, UserID);
                ltFormEnd.Text = "</form>";
			}
		}
        #endregion

        #region 判断是否是本次考试者
        /// <summary>
        /// 判断是否是本次考试者
        /// </summary>
        /// <param name="RandExamLogID"></param>
        /// <param name="UserID"></param>
        /// <returns></returns>
        private bool IsExamUser(int RandExamLogID, int UserID)
        {
            #region 校验时间
            // RandExamLogID is an int, so formatting it into the SQL text can only insert digits.
            string sql = "SELECT ExamStartTime,ExamEndTime,ExamMinutes FROM RandExamLog WHERE RandExamLogID={0}";
            sql = string.Format(sql, RandExamLogID);
            DataTable dtTime = Userdb.CreateDataTable(sql);

            // Expects the exam row to exist; Rows[0] on an empty result throws.
            DateTime sTime = Convert.ToDateTime(dtTime.Rows[0]["ExamStartTime"].ToString());
            if (DateTime.Now < sTime)
            {
                string sMsg = "<script language=javascript>alert('考试开始时间为{0}，还没到考试时间，不能进行考试');location.href='index.aspx?ComeUrl=index1.aspx?TestType=指定考试';</script>";
                sMsg = string.Format(sMsg, sTime);
                Response.Write(sMsg);
                return false;
            }

            //如果交卷时间超过5分钟，则认为超过考试时间，自动交卷
            DateTime eTime = Convert.ToDateTime(dtTime.Rows[0]["ExamEndTime"].ToString());
            // Five minutes of grace after ExamEndTime: with an end of 10:00, entry is refused only
            // after 10:05.
            DateTime eTimeAdd = eTime.AddMinutes(5);
            if (DateTime.Now > eTimeAdd)
            {
                string sMsg = "<script language=javascript>alert('考试结束时间为{0}，您已经超过了交卷时间，不能进行考试');location.href='index.aspx?ComeUrl=index1.aspx?TestType=指定考试';</script>";
                sMsg = string.Format(sMsg, eTime);
                Response.Write(sMsg);
                return false;
            }
            #endregion

            #region 校验身份和是否已成绩交卷
            sql = "SELECT LoginIP,IsReplyEnd,ReplyStartTime FROM RandExamReplyLog WHERE RandExamLogID={0} AND UserID={1}";
            sql = string.Format(sql, RandExamLogID, UserID);
            DataTable dtReply = Userdb.CreateDataTable(sql);
            // No reply-log row for this exam and user means the user is not on the exam's list.
            if (dtReply.Rows.Count == 0)
            {
                string sMsg = "<script language=javascript>alert('您不在此次考试的允许名单中，请与管理员联系！');location.href='index.aspx?ComeUrl=index1.aspx?TestType=指定考试';</script>";
                Response.Write(sMsg);
                return false;
            }

            DataRow dr = dtReply.Rows[0];
            // Convert.ToBoolean needs the text "True" or "False" (any case); other text throws a
            // FormatException.
            bool IsReplyEnd = Convert.ToBoolean(dr["IsReplyEnd"].ToString());
            if (IsReplyEnd)
            {
                string sMsg = "<script language=javascript>alert('你已经交卷，不能再进行考试！');location.href='index.aspx?ComeUrl=index1.aspx?TestType=指定考试';</script>";
                Response.Write(sMsg);
                return false;
            }

            //1.如果登录时间已超过考试时间，则自动交卷
            //2.如果登录时间加上考试时间已全部用光，则自动登录
            DateTime nowTime = DateTime.Now;
            TimeSpan ts = eTime - nowTime;
            // Convert.ToInt32 rounds to the nearest whole minute, ties to even: 40.5 minutes left
            // gives 40, 41.5 gives 42.
            int MaxTime = Convert.ToInt32(ts.TotalMinutes); //剩余时间，不能超过最小考试时间，如果超过，则强行交卷
            int ExamMinutes = int.Parse(dtTime.Rows[0]["ExamMinutes"].ToString());
            string ReplyStartTime = dtReply.Rows[0]["ReplyStartTime"].ToString().Trim();
            // An empty ReplyStartTime marks the first entry; the else branch handles a return
            // visit after the start time was recorded.
            if (ReplyStartTime == "")   //如果没有登录
            {
                // The allotted time is cut to what is left of the exam window: ExamMinutes 90 with
                // MaxTime 40 gives 40 minutes, so Seconds is 2400.
                if (ExamMinutes > MaxTime)   //如果考试时间大于交卷时间，则分钟数=剩余考试时间
                {
                    ExamMinutes = MaxTime;
                }
                int Seconds = ExamMinutes * 60;  //转换为秒
                ltSeconds.Text = string.Format(@"var Seconds={0};", Seconds);

                //往数据表加入登录时间，开始考试
                sql = "UPDATE RandExamReplyLog SET ReplyStartTime='{0}' WHERE RandExamLogID={1} AND UserID={2}";
                // Recording the start time sends later loads to the else branch, so refreshing the
                // page does not restart the clock.
                sql = string.Format(sql, prg.DateTimeToStr(nowTime), RandExamLogID, UserID);
                Userdb.ExecuteSQL(sql);

                return true;
            }
            else  //如果已经登录过
            {
                // DateTime.Parse must read back the text that was written at first entry.
                DateTime RepTime = DateTime.Parse(ReplyStartTime);  //登录时间
                // The personal deadline is start plus allotted minutes: a start at 09:00 with 60
                // minutes gives 10:00.
                DateTime ReplyEndTime = RepTime.AddMinutes(ExamMinutes); //登录后的考试结束时间

                // Once the personal deadline has passed, the attempt is refused even if the exam
                // window is still open.
                if (nowTime > ReplyEndTime)  //登录时间超过考试时间
                {
                    string sMsg = "<script language=javascript>alert('您{0}开始考试，此次考试用时{1}分钟，您已经超过了考试用时，此次考试无效');location.href='index.aspx?ComeUrl=index1.aspx?TestType=指定考试';</script>";
                    sMsg = string.Format(sMsg, RepTime, ExamMinutes);
                    Response.Write(sMsg);
                    return false;
                }
                else  //在考试时间内
                {
                    //如果登录时间加上考试时间和交卷时间小于交卷时间，则计算出剩余时间
                    ExamMinutes = Convert.ToInt32((ReplyEndTime - nowTime).TotalMinutes);
                    // The rounded time remaining on the personal clock is cut again by the exam
                    // window: started 10:00 with 60 minutes, now 10:25, gives 35 minutes (2100
                    // seconds), unless the window ends sooner.
                    if (ExamMinutes > MaxTime)   //如果考试时间大于剩余时间，则分钟数=剩余考试时间
                    {
                        ExamMinutes = MaxTime;
                    }

                    int Seconds = ExamMinutes * 60;  //转换为秒
                    ltSeconds.Text = string.Format(@"var Seconds={0};", Seconds);
                    return true;
                }
            }
            #endregion
        }
         #endregion

        #region 根据random_number文件生成题目的所有序列
        /// <summary>
        /// Returns up to TestNum question ids for one type, in random order, as "5,9,12", or an
        /// empty string when the query yields no rows.
        /// </summary>
        private string GetAllTestIDs(int RandExamLogID, int TKID, int Sbjid, int Styleid, int TestNum, int Cptid, string styleName, string typeName)
        {
            //1.改为从alltestid表中获取旧的答题内容alltestid
            string alltestids = getAllTestID(TKID, styleName, typeName);
            // getAllTestID supplies the ids already stored for this TKID, style name and type
            // name; they become a NOT IN exclusion.
            string id = "";
            string sql = "";
            string tjl1 = "";
            if (alltestids != "")
            {
                // The clause ends in AND so it can sit in front of the join condition; when the
                // list is empty, {0} is simply blank.
                tjl1 = " AllTestID NOT IN (" + alltestids + ") AND ";
            }
            // Chapter -1 with subject -1 draws from every chapter; chapter -1 alone limits to one
            // subject's chapters; otherwise one chapter is used.
            if (Sbjid == -1 && Cptid == -1)
            {
                // ORDER BY RANDOM() with LIMIT picks TestNum rows at random, so each call can
                // return a different set.
                sql = "SELECT AllTestID FROM AllTest A,Chapter B WHERE {0}  A.Cptid=B.Cptid AND A.StyleID={1} ORDER BY RANDOM() LIMIT {2}";
                sql = string.Format(sql, tjl1, Styleid, TestNum);
            }
            else if (Cptid == -1)
            {
                sql = "SELECT AllTestID FROM AllTest A,Chapter B WHERE {0} A.Cptid=B.Cptid AND B.Sbjid={1} AND A.StyleID={2} ORDER BY RANDOM() LIMIT {3}";
                sql = string.Format(sql, tjl1, Sbjid, Styleid, TestNum);
            }
            else
            {
                sql = "SELECT AllTestID FROM AllTest WHERE {0} Cptid={1} AND StyleID={2} ORDER BY RANDOM() LIMIT {3}";
                sql = string.Format(sql, tjl1, Cptid, Styleid, TestNum);
            }

            // The query runs through db.CreateDataTable with TKID, not through the SQLite file
            // named by connStr.
            DataTable dt = db.CreateDataTable(sql, TKID);

            foreach (DataRow dr in dt.Rows)
            {
                id = id + dr["AllTestID"].ToString() + ",";
            }
            if (id.Length > 0)
            {
                // Drops the trailing comma: "5,9,12," becomes "5,9,12".
                id = id.Substring(0, id.Length - 1);  //去掉右边的逗号
            }
            return id;
        }

        /// <summary>
        /// Returns the Score stored for a Style id, or throws with a message naming the id when no
        /// row matches.
        /// </summary>
        private double GetStyleScore(int Styleid, int TKID)
        {
            string sql = "SELECT Score FROM Style WHERE Styleid={0}";
            sql = string.Format(sql, Styleid);
            DataTable dtScore = db.CreateDataTable(sql, TKID);

            if (dtScore.Rows.Count > 0)
            {
                return Convert.ToDouble(dtScore.Rows[0]["Score"].ToString());
            }
            else
            {
                throw new Exception(string.Format("表Style中没有Style={0}的数据，请检查！", Styleid));
            }
        }
        #endregion

        #region 创建题目
        /// <summary>
        /// 根据题目随机产生的序列生成题目
        /// </summary>
        private void CreateAllTest(int RandExamLogID, int TKID)
        {
            // Fills the exam name and minutes labels, then appends one heading row and one
            // question row per Style group to tblAllTest, followed by the submit button. The total
            // score goes into lblScore.
            string examstr = "";
            string sql = "SELECT ExamName,ExamMinutes FROM RandExamLog WHERE RandExamLogID={0}";
            sql = string.Format(sql, RandExamLogID);
            DataTable dtExamInfo = Userdb.CreateDataTable(sql);
            this.ltlTestName.Text = dtExamInfo.Rows[0]["ExamName"].ToString();
            this.lblTime.Text = dtExamInfo.Rows[0]["ExamMinutes"].ToString();

            //①题型说明
            double allscore = 0;             //总分
            Table table = null;
            Table explaintable = null;
            TableRow explaintr = new TableRow();
            TableRow tr = new TableRow();

            TableCell tc = new TableCell();
            string TestIDField = "";
            string allTestIDs = "";
            string Style = "";
            int RidNum = 1;
            string ChsStyleNum = "", Explain = "", TypeName = "";
            string Type;
            double MyScore = 0;
            double stylescore = 0;
            string strTest;
            // In each template, {0} is the style id, {1} is the id column to match (A.oldalltestid
            // or A.AllTestid) and {2} is the comma-separated id list.
            const string Tsql1 = "SELECT * FROM AllTest A,ATest B WHERE A.TableID=B.ATestid AND A.StyleID={0} AND {1}  in ({2})";
            const string Tsql2 = "SELECT * FROM AllTest A,BTest B WHERE A.TableID=B.BTestid AND A.StyleID={0} AND {1} in ({2})";
            const string Tsql3 = "SELECT * FROM AllTest A,A3Test B WHERE A.TableID=B.A3Testid AND A.StyleID={0} AND  {1} in ({2})";
            const string Tsql4 = "SELECT * FROM AllTest A,XTest B WHERE A.TableID=B.XTestid AND A.StyleID={0} AND {1} in ({2})";
            const string Tsql6 = "SELECT * FROM AllTest A,JDTest B WHERE A.TableID=B.JDTestid AND A.StyleID={0} AND {1} in ({2})";
            const string Tsql7 = "SELECT * FROM AllTest A,TKTest B WHERE A.TableID=B.TKTestid AND A.StyleID={0} AND {1} in ({2})";
            const string Tsql8 = "SELECT * FROM AllTest A,PDTest B WHERE A.TableID=B.PDTestid AND A.StyleID={0} AND {1} in ({2})";

            #region 排序
            //考虑到同一题型的题目顺序问题，取出单个题型后先按照style排序，然后再循环出怎一的题型进行一次生成房子出题
            sql = "SELECT * FROM RandExamRange WHERE RandExamLogID={0} ORDER BY Sortid";
            // RandExamLogID is an int, so the formatted SQL only gains digits.
            sql = string.Format(sql, RandExamLogID);
            DataTable dt = Userdb.CreateDataTable(sql);
            #endregion

            #region 用datatable排序
            // bstyle holds the previous row's Style so that a change of group can be detected; j
            // counts the questions numbered so far within the current group.
            string bstyle = "";
            int j = 0;
            // The added column carries each row's stored question ids, copied from oldalltestid.
            System.Data.DataColumn col1 = new System.Data.DataColumn("alltestid", typeof(System.String));
            dt.Columns.Add(col1);
            dt.Columns["Style"].DataType = System.Type.GetType("System.String");
            dt.Columns["Explain"].DataType = System.Type.GetType("System.String");
            dt.Columns["Type"].DataType = System.Type.GetType("System.String");
            // Every row from the SQLite dataset is appended with TestNum "0"; all values are
            // copied as text.
            for (int d = 0; d < dstable.Tables[0].Rows.Count; d++)
            {
                DataRow newrd = dt.NewRow();
                newrd["Style"] = dstable.Tables[0].Rows[d]["Style"].ToString();
                newrd["TKID"] = dstable.Tables[0].Rows[d]["TKID"].ToString();
                newrd["Sbjid"] = dstable.Tables[0].Rows[d]["Sbjid"].ToString();
                newrd["Styleid"] = dstable.Tables[0].Rows[d]["Styleid"].ToString();
                newrd["TestNum"] = "0";
                newrd["Cptid"] = dstable.Tables[0].Rows[d]["Cptid"].ToString();
                newrd["Explain"] = dstable.Tables[0].Rows[d]["Explain"].ToString();
                newrd["Type"] = dstable.Tables[0].Rows[d]["Type"].ToString();
                newrd["Score"] = dstable.Tables[0].Rows[d]["Score"].ToString();
                newrd["alltestid"] = dstable.Tables[0].Rows[d]["oldalltestid"].ToString();

                dt.Rows.Add(newrd);
            }
            // An empty filter keeps every row, and the sort by Style puts rows of the same style
            // next to each other, which the grouping below relies on.
            DataRow[] rows = dt.Select("", "Style");
            #endregion

            foreach (DataRow dr in rows)
            {
                Style = dr["Style"].ToString();
                // Runs on the first row of each new group except the very first, and closes the
                // previous group before this row's fields are read.
                if ((bstyle != "") && (bstyle != Style))
                {
                    RidNum = RidNum + 1;
                    j = 0;

                    bstyle = Style;
                    tc = new TableCell();
                    tc.VerticalAlign = VerticalAlign.Middle;

                    // ChsStyleNum, Explain, stylescore and MyScore still hold the previous group's
                    // values here, which is why this heading describes the group that just ended.
                    tc.Text = ChsStyleNum + "、" + Explain + "（共" + stylescore + "分，每题" + MyScore + "分）";
                    tc.Attributes.Add("class", "tixing");
                    explaintr.Cells.Add(tc);
                    tblAllTest.Rows.Add(explaintr);

                    tblAllTest.Rows.Add(tr);
                    explaintr = new TableRow();
                    tr = new TableRow();
                    tc = new TableCell();
                    // The finished group's score joins the total and the counter restarts for the
                    // new group.
                    allscore += stylescore;
                    stylescore = 0;
                }
                // TKID is overwritten from each row before it is used, so the value passed into
                // the method does not matter.
                TKID = int.Parse(dr["TKID"].ToString());
                int Sbjid = Convert.ToInt32(dr["Sbjid"].ToString());
                int Styleid = Convert.ToInt32(dr["Styleid"].ToString());
                int TestNum = Convert.ToInt32(dr["TestNum"].ToString());
                int Cptid = Convert.ToInt32(dr["Cptid"].ToString());

                TypeName = dr["Type"].ToString();
                Explain = dr["Explain"].ToString();
                Type = dr["Type"].ToString();
                MyScore = Convert.ToDouble(dr["Score"].ToString());  //MyScore表示每个试题的分数
                string alltestid;
                // A row with stored ids reuses them, matched on A.oldalltestid; otherwise
                // GetAllTestIDs draws a random set, matched on A.AllTestid.
                if (dr["alltestid"].ToString() != "")
                {
                    TestIDField = " A.oldalltestid ";
                    // examstr is the RandExamLogID query value when stored ids are used, and an
                    // empty string otherwise; it goes to every CreateTest builder.
                    examstr = Request["RandExamLogID"].ToString();
                    alltestid = dr["alltestid"].ToString();
                }
                else
                {
                    TestIDField = " A.AllTestid ";
                    examstr = "";
                    alltestid = GetAllTestIDs(RandExamLogID, TKID, Sbjid, Styleid, TestNum, Cptid, Style, TypeName);
                }

                // Non-empty id lists are joined with commas: "1,2" followed by "7" gives "1,2,7".
                if (alltestid != "")
                    allTestIDs = allTestIDs == "" ? alltestid : allTestIDs + "," + alltestid;
                // Rewritten on every pass; only the last text, which holds all ids, is rendered.
                ltAllTestIDs.Text = string.Format(@"<input type='hidden' name='AllTestIDs' id='AllTestIDs' value='{0}' />", allTestIDs);


                // Computed after RidNum may have advanced, so the label matches the group being
                // built.
                ChsStyleNum = MyCreateTest.GetChineseNum(RidNum);
                // Each known type stores its per-question score on MyCreateTest before calling its
                // builder; some builders also receive j + 1 as a starting number.
                switch (Type)
                {
                    case "ATEST":
                        MyCreateTest.ATEST_Score = MyScore;
                        strTest = String.Format(Tsql1, Styleid, TestIDField, alltestid);
                        table = MyCreateTest.CreateATEST(strTest, Styleid, Style, TKID, true, j + 1, examstr);

                        break;
                    case "BTEST":
                        MyCreateTest.BTEST_Score = MyScore;
                        strTest = String.Format(Tsql2, Styleid, TestIDField, alltestid);
                        table = MyCreateTest.CreateBTEST(strTest, Styleid, Style, TKID, true, examstr);
                        break;
                    case "A3TEST":
                        MyCreateTest.A3TEST_Score = MyScore;
                        strTest = string.Format(Tsql3, Styleid, TestIDField, alltestid);
                        table = MyCreateTest.CreateA3TEST(strTest, Styleid, Style, TKID, true, examstr);

                        break;
                    case "XTEST":
                        MyCreateTest.XTEST_Score = MyScore;
                        strTest = string.Format(Tsql4, Styleid, TestIDField, alltestid);
                        table = MyCreateTest.CreateXTEST(strTest, Styleid, Style, TKID, true, j + 1, examstr);

                        break;
                    case "JDTEST":
                        MyCreateTest.JDTEST_Score = MyScore;
                        strTest = String.Format(Tsql6, Styleid, TestIDField, alltestid);
                        table = MyCreateTest.CreateJDTEST(strTest, Styleid, Style, TKID, true, j + 1, examstr);

                        break;
                    case "TKTEST":
                        MyCreateTest.TKTEST_Score = MyScore;
                        strTest = String.Format(Tsql7, Styleid, TestIDField, alltestid);
                        table = MyCreateTest.CreateTKTEST(strTest, Styleid, Style, TKID, true, j + 1, examstr);

                        break;
                    case "PDTEST":
                        MyCreateTest.PDTEST_Score = MyScore;
                        strTest = String.Format(Tsql8, Styleid, TestIDField, alltestid);
                        table = MyCreateTest.CreatePDTEST(strTest, Styleid, Style, TKID, true, j + 1, examstr);

                        break;
                    // An unknown type adds a heading row and a red notice row instead of
                    // questions, and advances RidNum once more.
                    default:
                        RidNum = RidNum + 1;
                        table = null;
                        tr = new TableRow();
                        tc = new TableCell();
                        tc.VerticalAlign = VerticalAlign.Middle;
                        tc.Text = ChsStyleNum + "、" + Explain;
                        tc.Attributes.Add("class", "tixing");
                        tc.Font.Bold = true;
                        tc.Font.Size = 14;
                        tr.Cells.Add(tc);
                        this.tblAllTest.Rows.Add(tr);

                        tr = new TableRow();
                        tc = new TableCell();
                        tc.VerticalAlign = VerticalAlign.Middle;
                        tc.Text = string.Format(@"<span style='color: #FF0000;'>尚未有{0}此种题型的处理办法，请与作者联系</span>", Type);
                        tc.Font.Bold = true;
                        tc.Font.Size = 18;
                        tr.Cells.Add(tc);
                        this.tblAllTest.Rows.Add(tr);
                        break;
                }

                // Only a table with at least one row adds to the score: MyScore 2 with 10 rows
                // adds 20 to stylescore, and j grows by 10.
                if (table != null && table.Rows.Count > 0)
                {
                    j = j + table.Rows.Count;
                    stylescore += MyScore * table.Rows.Count;  //每个类型试题的分数

                    tc.VerticalAlign = VerticalAlign.Middle;
                    tc.Controls.Add(table);

                    if (explaintable != null)
                        tc.Controls.Add(explaintable);

                    tr.Cells.Add(tc);
                }

                // Remembered so that the next row can tell whether it starts a new group.
                bstyle = Style;
            }

            // The loop closes a group only when the style changes, so the last group is closed
            // here. With no rows at all, the heading still renders with an empty label and zeros.
            tc = new TableCell();
            tc.VerticalAlign = VerticalAlign.Middle;

            tc.Text = ChsStyleNum + "、" + Explain + "（共" + stylescore + "分，每题" + MyScore + "分）";
            tc.Attributes.Add("class", "tixing");
            explaintr.Cells.Add(tc);
            this.tblAllTest.Rows.Add(explaintr);

            tblAllTest.Rows.Add(tr);

            allscore += stylescore;

            //显示总分数
            this.lblScore.Text = allscore.ToString();

            // The submit button goes in a final centered row; clicking it submits the form written
            // into ltForm.
            tr = new TableRow();
            tc = new TableCell();
            tc.VerticalAlign = VerticalAlign.Middle;
            tc.HorizontalAlign = HorizontalAlign.Center;
            tc.Width = 800;
            tc.Text = "<br><input type='submit' style='cursor:hand; background:none; border:none;background-image:url(image/button_bg.gif);width:112px;height:27px; color:#ffffff' name='Submit' value='交&nbsp;卷' />";
            tr.Cells.Add(tc);

            tblAllTest.Rows.Add(tr);
        }
        #endregion
        /// <summary>
        /// The SQLite database file name; GetConnectionString appends it to the ExamMaindb folder.
        /// </summary>
        string connStr = "";
        #region 根据条件取出所以的alltestid
        /// <summary>
        /// Returns the stored oldalltestid values of every question matching the bank id, style
        /// name and type name, joined with commas, or an empty string when nothing matches.
        /// </summary>
        private string getAllTestID(int tkid, string stylename, string typename)
        {
            string sql = "select  a.*,s.*  from alltest a, style s where a.styleid=s.styleid and s.type=@type and s.style=@style and  a.tkid=@tkid";
            // Values are bound as @type, @style and @tkid parameters, not formatted into the SQL
            // text.
            SQLiteConnection conn = new SQLiteConnection(this.GetConnectionString());
            SQLiteDataAdapter da = new SQLiteDataAdapter();
            da.SelectCommand = new SQLiteCommand(sql, conn);
            da.SelectCommand.Parameters.AddWithValue("@type", typename);
            da.SelectCommand.Parameters.AddWithValue("@style", stylename);
            da.SelectCommand.Parameters.AddWithValue("@tkid", tkid.ToString());
            DataSet ds1 = new DataSet();
            da.Fill(ds1);
            string id = "";
            // The inner check can only see a non-empty string, since each row adds at least a
            // comma.
            if (ds1.Tables[0].Rows.Count > 0)
            {
                foreach (DataRow dr in ds1.Tables[0].Rows)
                {
                    id = id + dr["oldalltestid"].ToString() + ",";
                }
                if (id !="")
                {
                    id = id.Substring(0, id.Length - 1);
                }
            }

            return id;
        }
        #endregion
        /// <summary>
        /// Filled by getDataset in Page_Load; CreateAllTest copies every row of its first table
        /// into the grouping table.
        /// </summary>
        DataSet dstable = new DataSet();
        #region 获取数据集
        /// <summary>
        /// Loads every question joined with its style from the SQLite file; da.Fill opens and
        /// closes the connection itself.
        /// </summary>
        private DataSet getDataset()
        {

            string sql = "select * from alltest,style where alltest.styleid=style.styleid";
            SQLiteConnection conn = new SQLiteConnection(this.GetConnectionString());
            SQLiteDataAdapter da = new SQLiteDataAdapter();
            da.SelectCommand = new SQLiteCommand(sql, conn);
            DataSet ds1 = new DataSet();
            da.Fill(ds1);
            return ds1;
        }
        DataSet newtable = new DataSet();
        #endregion
        #region 获取连接
        /// <summary>
        /// Maps the file relative to the current request, so it only works during a request and
        /// after connStr has been set.
        /// </summary>
        private string GetConnectionString()
        {
            return "UseUTF16Encoding=True;Data Source=" + System.Web.HttpContext.Current.Server.MapPath("ExamMaindb\\" +   this. connStr);
        }
        #endregion

        #region Web 窗体设计器生成的代码
		
		/// <summary>
		/// InitializeComponent runs before base.OnInit.
		/// </summary>
		protected override void OnInit(EventArgs e)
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
    }
}
