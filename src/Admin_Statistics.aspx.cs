/*
 * Builds an admin report of exam attempts, one table row per attempt, for either fixed exams
 * (examid 1) or random exams (examid 2) inside a date range, with optional filters on office, user
 * kind, user number, user name and exam creator name. Page_Load checks login and fills the two
 * dropdowns, and when the query string carries OfficeID it restores those filters into the form
 * and builds the report at once. Otherwise btnSearch_Click validates the form and calls
 * CreatePage. CreatePage rewrites tblUser below its two header rows, grouping attempts by user
 * with rowspanned number and name cells and a one-cell average row after each user. Both export
 * handlers first rerun the search and then read tblUser back, so they depend on that exact layout:
 * data rows have 9 or 7 cells and average rows have 1.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using EvviTro;
using Genersoft.Platform.Application.SmartExcel;
using System.IO;

public partial class Admin_Statistics : System.Web.UI.Page
{
    /// <summary>
    /// Runs on every request, and the login check is made before any dropdown, session value or
    /// query string is read.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        // 检查登录
        Admin_CheckLogin.CheckLogin(this);

        // Dropdowns are filled only on the first request, and btnSearch_Click refills them itself
        // on postback.
        if (!IsPostBack)
        {
            AddOffice();
            AddUserKind();

            //set默认查询
            if (Request.QueryString["OfficeID"] != null)
            {
                // get data
                string UserNo = "";
                string UserName = "";
                string AddUserName = "";
                string startTime = "";
                string endTime = "";
                int iofficeid = 0;
                int iexamid = 0;
                int iUserKindID = 0;
                if (Request.QueryString["UserNo"] != null)
                {
                    UserNo = Request.QueryString["UserNo"].ToString();
                }
                if (Request.QueryString["UserNm"] != null)
                {
                    UserName = Request.QueryString["UserNm"].ToString();
                }
                if (Request.QueryString["AddUserName"] != null)
                {
                    AddUserName = Request.QueryString["AddUserName"].ToString();
                }
                if (Request.QueryString["startTime"] != null)
                {
                    startTime = Request.QueryString["startTime"].ToString();
                }
                if (Request.QueryString["endTime"] != null)
                {
                    endTime = Request.QueryString["endTime"].ToString();
                }
                // int.Parse throws FormatException on a non-numeric OfficeID, examid or
                // UserKindID, and nothing here catches it.
                if (Request.QueryString["OfficeID"] != null)
                {
                    iofficeid = int.Parse(Request.QueryString["OfficeID"].ToString());
                }
                if (Request.QueryString["examid"] != null)
                {
                    iexamid = int.Parse(Request.QueryString["examid"].ToString());
                }
                if (Request.QueryString["UserKindID"] != null)
                {
                    iUserKindID = int.Parse(Request.QueryString["UserKindID"].ToString());
                }
                // get return
                tbxUserNo.Text = UserNo;
                tbxUserName.Text = UserName;
                tbxAddUser.Text = AddUserName;
                tbxStartTime.Text = startTime;
                tbxEndTime.Text = endTime;
                // SelectedValue must name an item already in the list, and for a user whose
                // UserPower is "4" the office and user-kind lists contain no "0" item.
                ddlOffice.SelectedValue = iofficeid.ToString();
                ddlUserKind.SelectedValue = iUserKindID.ToString();
                // Only "1" and "2" select a query in CreatePage.
                rdBtnlExam.SelectedValue = iexamid.ToString();

                // Create Table
                CreatePage(UserNo, UserName, AddUserName, iofficeid, startTime, endTime, iexamid, iUserKindID);
                // The tabbtn element is shown only after a report has been built.
                tabbtn.Visible = true;
            }
        }
    }

    /// <summary>
    /// A user whose UserPower is "4" gets only the office joined to their own TestUser row; any
    /// other user gets a "0" all-offices item followed by every office in SortID order.
    /// </summary>
    private void AddOffice()
    {
        //注意Add的位置
        ddlOffice.Items.Clear();

        string sql;
        // Both session keys must be set; calling ToString on a missing session value throws
        // NullReferenceException.
        string UserPower = Session["UserPower"].ToString().Trim();
        string UserID = Session["UserID"].ToString().Trim();
        //科室管理员只能统计本科室
        if (UserPower == "4")
        {
            sql = @"select * from Office A inner join TestUser B on A.OfficeID=B.OfficeID where UserID=" + UserID
                + " order by SortID";
        }
        else
        {
            // The "0" item is added before the query rows so it appears first, and CreatePage
            // reads OfficeID 0 as no office filter.
            ddlOffice.Items.Add(new ListItem("全部科室", "0"));
            sql = " SELECT * FROM Office order by SortID";
        }
        DataTable dt = Userdb.CreateDataTable(sql);
        // If the query returns no rows, the list holds only the all-offices item, or nothing at
        // all for a UserPower "4" user.
        if (dt.Rows.Count > 0)
        {
            string value, text;
            foreach (DataRow drow in dt.Rows)
            {
                text = drow["Office"].ToString();
                value = drow["OfficeID"].ToString();
                ddlOffice.Items.Add(new ListItem(text, value));
            }
        }
    }

    /// <summary>
    /// Mirrors AddOffice for ddlUserKind: a UserPower "4" user gets only their own user kind, and
    /// everyone else gets a leading "0" all-kinds item and then every kind by SortID.
    /// </summary>
    private void AddUserKind()
    {
        //注意Add的位置
        ddlUserKind.Items.Clear();

        string sql;
        string UserPower = Session["UserPower"].ToString().Trim();
        string UserID = Session["UserID"].ToString().Trim();
        //用户类别管理员只能统计本用户类别
        if (UserPower == "4")
        {
            sql = @"select * from UserKind A inner join TestUser B on A.UserKindID=B.UserKindID where UserID=" + UserID
                + " order by SortID";
        }
        else
        {
            // Value "0" makes CreatePage skip the A.UserKindID condition.
            ddlUserKind.Items.Add(new ListItem("全部用户类别或单位", "0"));
            sql = " SELECT * FROM UserKind order by SortID";
        }
        DataTable dt = Userdb.CreateDataTable(sql);
        if (dt.Rows.Count > 0)
        {
            string value, text;
            foreach (DataRow drow in dt.Rows)
            {
                text = drow["UserKind"].ToString();
                value = drow["UserKindID"].ToString();
                ddlUserKind.Items.Add(new ListItem(text, value));
            }
        }
    }

    /// <summary>
    /// Returns false to stop the search; only the blank-date case passes a message to prg.ShowMSG,
    /// and the other failures return silently.
    /// </summary>
    private bool CheckData()
    {
        // checkSpecialword
        if (ddlOffice.SelectedValue == "-1")
        {
            return false;
        }

        // checktimenotNULL
        if (tbxStartTime.Text.Trim() == "" || tbxEndTime.Text.Trim() == "")
        {
            prg.ShowMSG(this, "请设置日期");
            return false;
        }

        // checktimeisDataTime
        try
        {
            // The parsed values are thrown away, since this only proves both strings parse;
            // CreatePage parses them again. A start date later than the end date is not rejected
            // and simply yields no rows.
            DateTime dtStartTime = DateTime.Parse(tbxStartTime.Text.Trim());
            DateTime dtEndTime = DateTime.Parse(tbxEndTime.Text.Trim());
         }
        catch
        {
            // An unparsable date returns false with no message.
            return false;
        }

        return true;
    }

    /// <summary>
    /// Rows 0 and 1 are the fixed header rows and are kept. Removal runs from the last index down
    /// so that earlier indexes don't shift; with 6 rows, indexes 5, 4, 3 and 2 are removed.
    /// </summary>
    private void ClearTable()
    {
        // if have data , clear table
        if (tblUser.Rows.Count > 2)
        {
            HtmlTableRow TR;
            int i = tblUser.Rows.Count - 1;
            for (int i_row = i; i_row > 1; i_row--)
            {
                TR = tblUser.Rows[i_row];
                tblUser.Rows.Remove(TR);
            }
        }
    }

    private void CreatePage(string UserNo, string UserNm, string AddUserName, int OfficeID, string startTime, string endTime, int examid, int UserKindID)
    {
        ClearTable();

        // The dates come from the text boxes, so callers must set those first.
        DateTime dtStartTime = DateTime.Parse(tbxStartTime.Text.Trim());
        // One day is added so the exclusive upper bound covers the whole end date: an end date D
        // gives "ReplyStartTime < D+1 at midnight".
        DateTime dtEndTime = DateTime.Parse(tbxEndTime.Text.Trim()).AddDays(1);

        string strsql = "";
        // Fixed exams read their total score from ExamLog.Score. Random exams have no such column
        // in this query, so the loop computes their total with GetRandTestInfo.
        if (examid == 1)
        {
            // Num counts every reply log row for the attempt's exam and RealNum counts only those
            // with a non-empty ReplyStartTime, while the join itself keeps only started replies.
            strsql = @"select (select count(ExamReplyLogID) from ExamReplyLog where ExamLogID=B.ExamLogID) as Num,(select count(ExamReplyLogID) from ExamReplyLog where ExamLogID=B.ExamLogID and ReplyStartTime <> '') as RealNum, A.UserID as UserID,A.UserName as UserName,C.ExamName as ExamName, "
                + "C.ExamLogID as ExamLogID,C.ExamStartTime as ExamStartTime, C.ExamEndTime as ExamEndTime,C.Score as Score,B.UserScore as UserScore,B.ReplyStartTime as ReplyStartTime,B.ReplyEndTime as ReplyEndTime "
                + "from Testuser A inner join ExamReplyLog B on A.UserID=B.UserID and B.ReplyStartTime <> '' inner join ExamLog C on B.ExamLogID=C.ExamLogID ";
        }
        else if (examid == 2)
        {
            strsql = @"select (select count(RandExamReplyLogID) from RandExamReplyLog where RandExamLogID=B.RandExamLogID) as Num,(select count(RandExamReplyLogID) from RandExamReplyLog where RandExamLogID=B.RandExamLogID and ReplyStartTime <> '') as RealNum, A.UserID as UserID,A.UserName as UserName,C.ExamName as ExamName, "
                + "C.RandExamLogID as RandExamLogID,C.ExamStartTime as ExamStartTime,C.ExamEndTime as ExamEndTime,B.UserScore as UserScore,B.ReplyStartTime as ReplyStartTime,B.ReplyEndTime as ReplyEndTime "
                + "from Testuser A inner join RandExamReplyLog B on A.UserID=B.UserID and B.ReplyStartTime <> '' inner join RandExamLog C on B.RandExamLogID=C.RandExamLogID ";
        }
        // The bounds are compared as strings produced by prg.DateTimeToStr.
        strsql = strsql + " where B.ReplyStartTime >= '" + prg.DateTimeToStr(dtStartTime) + "' and B.ReplyStartTime < '" + prg.DateTimeToStr(dtEndTime) + "'";
        //SearchClause
        if (OfficeID != 0 || UserNo != "" || UserNm != "" || AddUserName != "" || UserKindID != 0)
        {
            // Each filter given adds an AND condition, so all of them must hold together.
            if (OfficeID != 0)
            {
                strsql += string.Format(" and A.OfficeID={0}", OfficeID);
            }
            if (UserKindID != 0)
            {
                strsql += string.Format(" and A.UserKindID={0}", UserKindID);
            }
            if (UserNo != "")
            {
                // Single quotes are doubled and the text is wrapped in % so the LIKE matches
                // anywhere in the user number; the name filters below do the same.
                strsql += string.Format(" and A.UserNo like '%{0}%'", UserNo.Replace("'", "''"));
            }
            if (UserNm != "")
            {
                strsql += string.Format(" and A.UserName like '%{0}%'", UserNm.Replace("'", "''"));
            }
            if (AddUserName != "")
            {
                // This filter matches the exam's creator (C.AddUserID) by name through a subquery,
                // not the user who took the exam.
                strsql += string.Format(" and C.AddUserID in (select UserID from TestUser where UserName like '%{0}%')", AddUserName.Replace("'", "''"));
            }
        }


        // SetCondition order
        strsql += " order by A.UserID";

        // Sorting by A.UserID is required because the loop below starts a new user group only when
        // UserID differs from the previous row.
        DataTable dt = Userdb.CreateDataTable(strsql);
        // With no rows, the table keeps only its header rows and no average row is written.
        if (dt.Rows.Count > 0)
        {
            // 0 marks that no user has been seen yet, which assumes no real UserID is 0.
            int currUserID = 0;
            int Order = 1;      //记录编号
            int exnum = 1;  //当前用户的考试次数
            double averscore = 0;   //当前用户的成绩合计
            HtmlTableCell tdNo = null;
            HtmlTableCell tdUser = null;
            HtmlTableRow TRs = null;
            HtmlTableCell tdAvgScore = null;

            foreach (DataRow dr in dt.Rows)
            {
                DateTime tmExtime = DateTime.Parse(dr["ExamStartTime"].ToString());
                DateTime tmrtime = DateTime.Parse(dr["ReplyStartTime"].ToString());
                string rtime = "";
                // An attempt with an empty ReplyEndTime shows the not-submitted text instead of a
                // time.
                if (dr["ReplyEndTime"].ToString() == "")
                {
                    rtime = "未交卷";
                }
                else
                {
                    rtime = DateTime.Parse(dr["ReplyEndTime"].ToString()).ToString();
                }
                int userID = int.Parse(dr["UserID"].ToString());
                string userName = dr["UserName"].ToString();
                string ExamName = dr["ExamName"].ToString();
                // double.Parse throws on an empty or non-numeric UserScore.
                double userscore = double.Parse(dr["UserScore"].ToString());
                double exscore = 0;
                if (examid == 1)
                {
                    //注意静态考试
                    exscore = double.Parse(dr["Score"].ToString());
                }
                else if (examid == 2)
                {
                    int RandExamLogID = int.Parse(dr["RandExamLogID"].ToString());
                    int AllTestNum;
                    // Only the total score is used; the question count is discarded.
                    GetRandTestInfo(RandExamLogID, out AllTestNum, out exscore);
                }

                // AddData
                HtmlTableRow TR = new HtmlTableRow();
                for (int i = 0; i < TR.Cells.Count; i++)
                {
                    TR.Cells.RemoveAt(i);
                }
                // The seven per-attempt cells, in order: exam name, exam start time, reply end
                // time, Num, RealNum, total score and user score.
                HtmlTableCell td1 = new HtmlTableCell();
                HtmlTableCell td2 = new HtmlTableCell();
                HtmlTableCell td3 = new HtmlTableCell();
                HtmlTableCell td4 = new HtmlTableCell();
                HtmlTableCell td5 = new HtmlTableCell();
                HtmlTableCell td6 = new HtmlTableCell();
                HtmlTableCell td7 = new HtmlTableCell();

                // SetStyle
                td1.Attributes.Add("class", "forumrow");
                td2.Attributes.Add("class", "forumrow");
                td3.Attributes.Add("class", "forumrow");
                td4.Attributes.Add("class", "forumrow");
                td5.Attributes.Add("class", "forumrow");
                td6.Attributes.Add("class", "forumrow");
                td7.Attributes.Add("class", "forumrow");
                td1.Align = "center";
                td2.Align = "center";
                td3.Align = "center";
                td4.Align = "center";
                td5.Align = "center";
                td6.Align = "center";
                td7.Align = "center";

                // SetValue
                td1.InnerHtml = HttpUtility.HtmlEncode(ExamName);
                td2.InnerHtml = tmExtime.ToString();
                td3.InnerHtml = rtime;
                td4.InnerHtml = dr["Num"].ToString();
                td5.InnerHtml = dr["RealNum"].ToString();
                td6.InnerHtml = exscore.ToString();
                td7.InnerHtml = userscore.ToString();

                // 改变用户列
                if (currUserID != userID)
                {
                    //add avSCORE
                    if (currUserID != 0)
                    {
                        HtmlTableRow aNewRow = new HtmlTableRow();
                        HtmlTableCell aNewCell = new HtmlTableCell();
                        aNewCell.Align = "right";
                        aNewCell.ColSpan = 7;
                        aNewCell.Attributes.Add("class", "forumrow");
                        // The previous user's average row is appended before the current attempt
                        // row, so it sits directly under that user's last attempt.
                        aNewCell.InnerHtml = "平均成绩：" + ((double)(averscore / exnum)).ToString("0.0") + "&nbsp;&nbsp;&nbsp;&nbsp;";
                        aNewRow.Cells.Add(aNewCell);
                        tblUser.Rows.Add(aNewRow);
                        averscore = userscore;
                    }
                    else
                    {
                        // Reached only for the very first row, when averscore is still 0.
                        averscore += userscore;
                    }

                    currUserID = userID;    //记录上一次的UserID
                    exnum = 1;  //考试次数
                    // 添加用户列
                    tdNo = new HtmlTableCell();
                    TR.Cells.Add(tdNo);
                    tdNo.Attributes.Add("class", "forumrow");
                    tdNo.Align = "center";
                    // A span of 2 covers this attempt row plus the user's average row; each
                    // further attempt raises it to exnum + 1, so 3 attempts give a span of 4.
                    tdNo.RowSpan = 2;
                    tdNo.InnerHtml = Order.ToString();
                    tdUser = new HtmlTableCell();
                    TR.Cells.Add(tdUser);
                    tdUser.Attributes.Add("class", "forumrow");
                    tdUser.Align = "center";
                    tdUser.RowSpan = 2;
                    tdUser.InnerHtml = HttpUtility.HtmlEncode(userName);
                    Order++;
                }
                else
                {
                    // Later attempts by the same user add no number or name cells, so their rows
                    // carry only the seven attempt cells.
                    exnum += 1;
                    // 改变用户列的跨行数
                    if (exnum > 1)
                    {
                        tdNo.RowSpan = exnum + 1;
                        tdUser.RowSpan = exnum + 1;
                    }
                    averscore += userscore;
                }
                // 添加此次考试
                TR.Cells.Insert(TR.Cells.Count, td1);
                TR.Cells.Insert(TR.Cells.Count, td2);
                TR.Cells.Insert(TR.Cells.Count, td3);
                TR.Cells.Insert(TR.Cells.Count, td4);
                TR.Cells.Insert(TR.Cells.Count, td5);
                TR.Cells.Insert(TR.Cells.Count, td6);
                TR.Cells.Insert(TR.Cells.Count, td7);
                // 添加一行
                tblUser.Rows.Add(TR);

            }
            // 最后的平均值行
            //add avSCORE
            TRs = new HtmlTableRow();
            tdAvgScore = new HtmlTableCell();
            tdAvgScore.Align = "right";
            tdAvgScore.ColSpan = 7;
            tdAvgScore.Attributes.Add("class", "forumrow");
            tdAvgScore.InnerHtml = "平均成绩：" + ((double)(averscore / exnum)).ToString("0.0") + "&nbsp;&nbsp;&nbsp;&nbsp;";
            TRs.Cells.Add(tdAvgScore);
            tblUser.Rows.Add(TRs);
        }
    }

    /// <summary>
    /// 得到乱序考试题数及总分
    /// </summary>
    /// <param name="RandExamLogID"></param>
    /// <param name="AllTestNum"></param>
    /// <param name="AllScore"></param>
    private void GetRandTestInfo(int RandExamLogID, out int AllTestNum, out double AllScore)
    {
        // Both outputs start at zero, so a random exam with no RandExamRange rows reports 0
        // questions and a total of 0.
        AllScore = 0;
        AllTestNum = 0;
        string sql = "SELECT StyleID, TestNum, TKID, Score FROM RandExamRange WHERE RandExamLogID={0}";
        sql = string.Format(sql, RandExamLogID);
        DataTable dt = Userdb.CreateDataTable(sql);
        if (dt.Rows.Count > 0)
        {
            foreach (DataRow dr in dt.Rows)
            {
                int StyleID = Convert.ToInt32(dr[0].ToString());
                int TestNum = Convert.ToInt32(dr[1].ToString());
                double Score = Convert.ToDouble(dr["Score"].ToString());
                // The total is the sum of TestNum × Score over all ranges: 10 questions at 2 plus
                // 5 questions at 4 give 40 points and 15 questions.
                AllScore += TestNum * Score;
                AllTestNum += TestNum;
            }
        }
    }


    // enterButton
    protected void btnSearch_Click(object sender, EventArgs e)
    {
        // If validation fails, nothing is rebuilt.
        if (CheckData())
        {
            // getValue
            string UserNo = tbxUserNo.Text.Trim();
            string UserName = tbxUserName.Text.Trim();
            string AddUserName = tbxAddUser.Text.Trim();
            // The selections are read before AddOffice and AddUserKind clear and refill the lists,
            // which would lose them, and are then restored at 443.
            int OfficeID = int.Parse(ddlOffice.SelectedValue);
            int UserKindID = int.Parse(ddlUserKind.SelectedValue);
            string startTime = tbxStartTime.Text.Trim();
            string endTime = tbxEndTime.Text.Trim();
            // rdBtnlExam is not refilled, so it keeps its posted selection.
            int bExam = int.Parse(rdBtnlExam.SelectedValue);
            AddOffice();
            AddUserKind();
            ddlOffice.SelectedValue = OfficeID.ToString();
            ddlUserKind.SelectedValue = UserKindID.ToString();
            // Create Table
            CreatePage(UserNo, UserName, AddUserName, OfficeID, startTime, endTime, bExam, UserKindID);
            tabbtn.Visible = true;
        }
    }


    // expressData
    protected void btnexpr_Click(object sender, EventArgs e)
    {
        // Rebuilds tblUser from the posted form, and the export reads whatever rows the table
        // holds after that.
        btnSearch_Click(this, EventArgs.Empty);
        string conHead = "编号\t考生\t试卷名\t考试时间\t交卷时间\t考生人数\t交卷人数\t总分\t成绩\r\n";
        //outPutText
        string cont = conHead;
        HtmlTableCellCollection TDs;

        // Starts at index 2 to skip the two header rows.
        for (int i_tr = 2; i_tr < tblUser.Rows.Count; i_tr++)
        {
            TDs = tblUser.Rows[i_tr].Cells;
            // Pads on the left to the 9 header columns: 7-cell rows get 2 leading tabs for the
            // blank number and name, and 1-cell average rows get 8, which puts the average text
            // under the last column.
            for (int i_pad = TDs.Count; i_pad < 9; i_pad++)
            {
                cont = cont + "\t";
            }
            for (int i_td = 0; i_td < tblUser.Rows[i_tr].Cells.Count; i_td++)
            {
                //Set内容
                cont = cont + string.Format("{0}\t", TDs[i_td].InnerText);
            }
            cont = cont + "\r\n";
        }
        // Clear drops any page output buffered so far, so the download holds only the text, and
        // Response.End stops the rest of the page from running.
        Response.Clear();
        Response.Buffer = true;
        Response.Charset = "utf-8";
        Response.AppendHeader("Content-Disposition", "attachment;filename=Statistics_user.txt");
        //设置输出流编码
        Response.ContentEncoding = System.Text.Encoding.UTF8;
        //输出文本格式
        Response.ContentType = "application/text";
        //输出字符流   
        Response.Output.Write(cont);
        //输出缓冲区内容   
        Response.Flush();
        //结束流的读取   
        Response.End();
    }

    protected void btnExcel_Click(object sender, EventArgs e)
    {
        //输出结果
        btnSearch_Click(this, EventArgs.Empty);

        //输出Excel表
        Genersoft.Platform.Application.SmartExcel.SmartExcel excel = new Genersoft.Platform.Application.SmartExcel.SmartExcel();
        //生成Excel文件存在的地址
        string aFileName = "Statistics_user.xls";
        // The workbook is written to the web server's disk next to the page, under a fixed name.
        aFileName = Server.MapPath(aFileName);
        //CreateExcel
        excel.CreateFile(aFileName);

        //FilePrintscope
        excel.PrintGridLines = false;

        //打印范围
        //MarginTypes
        MarginTypes top = MarginTypes.xlsTopMargin;
        MarginTypes left = MarginTypes.xlsLeftMargin;
        MarginTypes right = MarginTypes.xlsRightMargin;
        MarginTypes bottom = MarginTypes.xlsBottomMargin;
        // The same value is passed to SetMargin for all four margins.
        double aa = 1.5;
        excel.SetMargin(top, aa);
        excel.SetMargin(left, aa);
        excel.SetMargin(right, aa);
        excel.SetMargin(bottom, aa);


        //ValueTypes writeto单元格中数据类型
        ValueTypes Valuestring = ValueTypes.xlsText;
        //CellFont fof单元格中字体
        CellFont CellFont_title = CellFont.xlsFont1;
        //CellAlignment单元格对齐方式
        CellAlignment alignLeft = CellAlignment.xlsLeftAlign;
        //Is hidden or unlock
        CellHiddenLocked CellHiddenLocked = CellHiddenLocked.xlsNormal;

        //writeExcel表表头
        int iRow = 1;
        int iCol = 0;
        excel.WriteValue(Valuestring, CellFont_title, alignLeft, CellHiddenLocked, iRow, 1, (object)"编号", iCol);
        excel.WriteValue(Valuestring, CellFont_title, alignLeft, CellHiddenLocked, iRow, 2, (object)"考生", iCol);
        excel.WriteValue(Valuestring, CellFont_title, alignLeft, CellHiddenLocked, iRow, 3, (object)"试卷名", iCol);
        excel.WriteValue(Valuestring, CellFont_title, alignLeft, CellHiddenLocked, iRow, 4, (object)"考试时间", iCol);
        excel.WriteValue(Valuestring, CellFont_title, alignLeft, CellHiddenLocked, iRow, 5, (object)"交卷时间", iCol);
        excel.WriteValue(Valuestring, CellFont_title, alignLeft, CellHiddenLocked, iRow, 6, (object)"考生人数", iCol);
        excel.WriteValue(Valuestring, CellFont_title, alignLeft, CellHiddenLocked, iRow, 7, (object)"交卷人数", iCol);
        excel.WriteValue(Valuestring, CellFont_title, alignLeft, CellHiddenLocked, iRow, 8, (object)"总分", iCol);
        excel.WriteValue(Valuestring, CellFont_title, alignLeft, CellHiddenLocked, iRow, 9, (object)"成绩", iCol);


        //SetExcel表
        HtmlTableCellCollection TDs;
        for (int i_tr = 2; i_tr < tblUser.Rows.Count; i_tr++)
        {
            //平均成绩行不导出
            if (tblUser.Rows[i_tr].Cells.Count == 1)
            {
                continue;
            }
            //writeData
            iRow++;
            TDs = tblUser.Rows[i_tr].Cells;
            // The offset aligns rows to the right: a 9-cell row has offset 0, and a 7-cell row has
            // offset 2, so its first cell goes to column 3 and the number and name columns stay
            // blank.
            int iOffset = 9 - TDs.Count;
            for (int i_td = 0; i_td < tblUser.Rows[i_tr].Cells.Count; i_td++)
            {
                excel.WriteValue(Valuestring, CellFont_title, alignLeft, CellHiddenLocked, iRow, i_td + 1 + iOffset, (object)TDs[i_td].InnerText, iCol);
            }
        }
        //CloseFile
        excel.CloseFile();
        //downloadFile
        if (File.Exists(aFileName))
        {
            prg.FileDownloadAndDelete(aFileName);
            File.SetAttributes(aFileName, FileAttributes.Normal);
            File.Delete(aFileName);
        }

    }
}
