/*
 * Renders one examinee's answered paper for an administrator, showing each question with the
 * examinee's reply and the standard answer. The first request stores the exam kind (fixed or
 * random) and its log IDs in ViewState from the query string. The layout button then resolves the
 * two SQLite database paths into fields and calls CreatePage. CreatePage writes the examinee
 * header and walks every question type, and GetStyleTest renders each question through GetOneTest
 * and GetUserAnswer. The database-name fields live for one request only, so btnLine_Click must set
 * them before any query method runs; m_IsExist carries a missing-answer flag from GetUserAnswer
 * back to CreatePage.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SQLite;
using EvviTro;

/// <summary>
/// 考试记录里用户的答题卷直接显示
/// </summary>
public partial class Admin_ExamLog_ShowTest : System.Web.UI.Page
{
    
    #region 变量区
    /// <summary>
    /// Path of the answer-log database, read by GetUserAnswer and GetAllUserScore; it is assigned
    /// only in btnLine_Click, and page fields are rebuilt for each request, so it is empty on any
    /// other postback.
    /// </summary>
    private string m_ExamLogDbName;
    /// <summary>
    /// Physical path of the SQLite file holding this paper's questions and question types, built by
    /// GetExamTestDbName.
    /// </summary>
    private string m_ExamTestDbName;
    /// <summary>
    /// Cleared by GetUserAnswer when an answer lookup fails; CreatePage checks it after each
    /// question type and stops rendering.
    /// </summary>
    private bool m_IsExist = true;

    //选项是否让它在同一行显示
    private bool IsOneLine = false;
    #endregion

    #region 事件区


    /// <summary>
    /// Does its work only on the first request; later postbacks rely on the values it stored in
    /// ViewState.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {


        if (!IsPostBack)
        {
            m_IsExist = true;
            //先检查URL数据是否存在
            //由于Exam与RandExam的DB不相同，这个页面需要注册表示（随时存取）
            if (Request.QueryString["ExamReplyLogID"] != null && Request.QueryString["ExamLogID"] != null)
            {
                // Style selects the table set for every later query: "Exam" uses the ExamReply*
                // tables and "RandExam" uses the RandExamReply* tables.
                ViewState["Style"] = "Exam";
                ViewState["ExamReplyLogID"] = Request.QueryString["ExamReplyLogID"].ToString().Trim();
                ViewState["ExamLogID"] = Request.QueryString["ExamLogID"].ToString().Trim();
                // int.Parse throws on a non-numeric ID, so the back link can only ever carry an
                // integer.
                int iLogID = int.Parse(ViewState["ExamLogID"].ToString());
                ltlBack.Text = string.Format("<input onclick=\"window.location.href='Admin_ExamLog_User.aspx?ExamLogID={0}'\" type='button' value='返回到用户列表' />", iLogID);
            }
            else if (Request.QueryString["RandExamReplyLogID"] != null && Request.QueryString["RandExamLogID"] != null)
            {
                ViewState["Style"] = "RandExam";
                ViewState["RandExamReplyLogID"] = Request.QueryString["RandExamReplyLogID"].ToString().Trim();
                ViewState["RandExamLogID"] = Request.QueryString["RandExamLogID"].ToString().Trim();
                int iLogID = int.Parse(ViewState["RandExamLogID"].ToString());
                ltlBack.Text = string.Format("<input onclick=\"window.location.href='Admin_RandExamLog_User.aspx?RandExamLogID={0}'\" type='button' value='返回到用户列表' />", iLogID);
            }
            else
            {
                // Without a complete ID pair for either exam kind, a message is shown and the
                // response ends, so the rest of Page_Load does not run.
                prg.WriteMSG(this.Page, "必须要有参数传入！");
                Response.End();
            }

            //预览一行
            rdBtnLines.Items[0].Attributes.Add("onclick", "ShowTest(0)");
            //预览维度
            rdBtnLines.Items[1].Attributes.Add("onclick", "ShowTest(1)");
        }

    }

    #endregion

    #region 内部处理函数

    //得到SQLite的数据源
    private string GetExamTestDbName(string Name, int LogID,int ReplyLogID)
    {
        string sDbname;
        // Random exams keep one question file per reply, so the reply ID goes into the name; any
        // other name ignores ReplyLogID. For example ("ExamLogTest", 5, 9) gives
        // ExamMaindb\ExamLogTest_5.db, and ("RandExamLogTest", 5, 9) gives
        // ExamMaindb\RandExamLogTest_5_9.db.
        if (Name == "RandExamLogTest")
        {
            sDbname = string.Format("ExamMaindb\\{0}_{1}_{2}.db", Name, LogID,ReplyLogID);
        }
        else
        {
            sDbname = string.Format("ExamMaindb\\{0}_{1}.db", Name, LogID);
        }
        // MapPath resolves the relative path against the current request and turns it into a
        // physical file path for SQLite.
        sDbname = System.Web.HttpContext.Current.Server.MapPath(sDbname);
        return sDbname;
    }
    private string GetUserAnswer(int AllTestid)
    {
        string strReturn = "";
        string sSelect = "";
        // The reply table depends on the exam kind; rows are matched on the question ID alone.
        if (ViewState["Style"].ToString() == "Exam")
        {
            int iExamLogID = int.Parse(ViewState["ExamLogID"].ToString());
            int iExamReplyLogID = int.Parse(ViewState["ExamReplyLogID"].ToString());
            sSelect = string.Format("SELECT [Reply] FROM [ExamReplyDetailLog] WHERE AllTestid={0}",
                AllTestid);
        }
        else if (ViewState["Style"].ToString() == "RandExam")
        {
            int iRandExamLogID = int.Parse(ViewState["RandExamLogID"].ToString());
            int iRandExamReplyLogID = int.Parse(ViewState["RandExamReplyLogID"].ToString());
            sSelect = string.Format("SELECT [Reply] FROM [RandExamReplyDetailLog] WHERE AllTestid={0}",
                AllTestid);
        }
        try
        {
            DataTable oDataTable = ExamLogdb.CreateDataTable(sSelect, m_ExamLogDbName);
            // Every matching Reply is concatenated, so no rows yield an empty string and several
            // rows are joined without a separator.
            foreach (DataRow oDr in oDataTable.Rows)
            {
                strReturn += oDr[0].ToString();
            }
        }
        catch (Exception)
        {
            // A failed query marks the paper as inconsistent; CreatePage reads m_IsExist once the
            // current question type is finished and discards the output.
            m_IsExist = false;
            return "本试题在答题卷中不存在";
        }
        
        // The reply is HTML-encoded because it is inserted straight into page markup; the failure
        // message above is returned as is.
        return HttpUtility.HtmlEncode(strReturn);
    }
    //计算全部考生的得分合计
    private double GetAllUserScore()
    {
        string sSelect = "";
        if (ViewState["Style"].ToString() == "Exam")
        {
            int iExamLogID = int.Parse(ViewState["ExamLogID"].ToString());
            int iExamReplyLogID = int.Parse(ViewState["ExamReplyLogID"].ToString());
            sSelect = "SELECT IFNULL(SUM(UserScore),0) FROM ExamReplyDetailLog WHERE ExamReplyLogID={0}";
            sSelect = string.Format(sSelect, iExamReplyLogID);
        }
        else if (ViewState["Style"].ToString() == "RandExam")
        {
            int iRandExamLogID = int.Parse(ViewState["RandExamLogID"].ToString());
            int iRandExamReplyLogID = int.Parse(ViewState["RandExamReplyLogID"].ToString());
            sSelect = "SELECT IFNULL(SUM(UserScore),0) FROM RandExamReplyDetailLog WHERE RandExamReplyLogID={0}";
            sSelect = string.Format(sSelect, iRandExamReplyLogID);
        }

        DataTable oDataTable = ExamLogdb.CreateDataTable(sSelect, m_ExamLogDbName);
        return Convert.ToDouble(oDataTable.Rows[0][0].ToString()); 
    }

    //显示考试写在所用库里的用户信息
    private void ShowExaminee()
    {
        string sNO="",sName = "", sOffice = "";
        string sSelect="";

        if (ViewState["Style"].ToString() == "Exam")
        {
            int iExamReplyLogID = int.Parse(ViewState["ExamReplyLogID"].ToString());
            // An inner join across reply log, user and office, so a user whose office row is
            // missing also produces no row.
            sSelect =string.Format("SELECT B.UserNO,B.UserName,C.Office FROM ExamReplyLog A,TestUser B,Office C WHERE A.UserID=B.UserID AND B.OfficeID=C.OfficeID AND A.ExamReplyLogID={0}",iExamReplyLogID);
        }
        else if (ViewState["Style"].ToString() == "RandExam")
        {
            int iRandExamReplyLogID = int.Parse(ViewState["RandExamReplyLogID"].ToString());
            sSelect = string.Format("SELECT B.UserNO,B.UserName,C.Office FROM RandExamReplyLog A,TestUser B,Office C WHERE A.UserID=B.UserID AND B.OfficeID=C.OfficeID AND A.RandExamReplyLogID={0}", iRandExamReplyLogID);
        }

        DataTable oDr_TestUser = Userdb.CreateDataTable(sSelect);
        if (oDr_TestUser.Rows.Count > 0)
        {
            sNO = oDr_TestUser.Rows[0]["UserNO"].ToString();
            sName = oDr_TestUser.Rows[0]["UserName"].ToString();
            sOffice = oDr_TestUser.Rows[0]["Office"].ToString();
        }
        else
        {
            // No row means the reply, user or office record is gone; throwing here stops
            // CreatePage before any question is rendered.
            throw new Exception("表中数据不存在，可能已被删除，还要检查表：UserName");
        }

        // Text is appended, not replaced, so the block follows whatever ltName already holds; the
        // user values are HTML-encoded and the numeric score is not.
        ltName.Text += string.Format("<br><br><b>编号：<U>&nbsp;{0}&nbsp;</U><b><br>", HttpUtility.HtmlEncode(sNO));
        ltName.Text += string.Format("<br><br><b>姓名：<U>&nbsp;{0}&nbsp;</U><b><br>", HttpUtility.HtmlEncode(sName));
        ltName.Text += string.Format("<br><br><b>科室：<U>&nbsp;{0}&nbsp;</U><b><br>", HttpUtility.HtmlEncode(sOffice));
        // The score query needs m_ExamLogDbName, which btnLine_Click sets before CreatePage calls
        // this method.
        ltName.Text += string.Format("<br><br><b>得分：<U>&nbsp;{0}&nbsp;</U><b><br>", GetAllUserScore());
        
    }

    //生成题
    private void GetOneTest(int TKID,string StyleType,int AllTestid,ref string refTest,ref string refAnswer)
    {
        // Each call opens its own question builder and connection on the question database, with
        // the current option layout.
        CreateExamLogTest oCreateExamLogTest = new CreateExamLogTest(m_ExamTestDbName);
        oCreateExamLogTest.IsOneLine = IsOneLine;//选项是否在同一行？
        ExamLogTestdb oExamLogTestdb = new ExamLogTestdb(m_ExamTestDbName);
        //找到TKID
        string sSelect = "SELECT TKID FROM AllTest WHERE AllTestid = {0}";
        sSelect = string.Format(sSelect, AllTestid);
        DataTable TableTemp = oExamLogTestdb.CreateDataTable(sSelect);
        // The TKID argument is replaced by the value stored for this question; a question ID
        // missing from AllTest makes Rows[0] throw.
        TKID = int.Parse(TableTemp.Rows[0]["TKID"].ToString());
        oExamLogTestdb.CloseConnection();

        // The Type code from the Style table picks the builder method. Each method fills refTest
        // with the question HTML and refAnswer with its standard answer, and an unknown code
        // throws.
        switch (StyleType)
        {
            case "ATEST"://A1
                oCreateExamLogTest.GetOneATest(AllTestid, TKID,ref refTest,ref refAnswer);
                break;
            case "XTEST"://X
                oCreateExamLogTest.GetOneXTest(AllTestid, TKID, ref refTest, ref refAnswer);
                break;
            case "BTEST"://B1
                oCreateExamLogTest.GetOneBTest(AllTestid, TKID,ref refTest, ref refAnswer);
                break;
            case "A3TEST"://A3/A4
                oCreateExamLogTest.GetOneA3Test(AllTestid, TKID,ref refTest, ref refAnswer);
                break;
            case "JDTEST"://简答题
                oCreateExamLogTest.GetOneJDTest(AllTestid, TKID, ref refTest, ref refAnswer);
                break;
            case "TKTEST"://填空题
                oCreateExamLogTest.GetOneTKTest(AllTestid, TKID, ref refTest, ref refAnswer);
                break;
            case "PDTEST"://判断题
                oCreateExamLogTest.GetOnePDTest(AllTestid, TKID, ref refTest, ref refAnswer);
                break;
            default:
                throw new Exception(string.Format("题型[{0}]暂无处理方式，请与作者联系！", StyleType));
        }
    }

    //生成该题型下的所有试题序列
    private void GetStyleTest(string AllTestIDs,int Styleid,int TKID,ref string refTests,ref string refAnswers)
    {
        // Keeps only questions from the ID list that belong to one StyleID, ordered by the type's
        // Sortid.
        string sSelect = "SELECT A.[AllTestID],B.[Type] FROM [AllTest] A INNER JOIN [Style] B ON A.[Styleid]=B.[Styleid] WHERE A.[AllTestID] IN ({0}) AND B.[StyleID]={1} ORDER BY B.[Sortid],B.[StyleID]";
        sSelect = string.Format(sSelect, AllTestIDs, Styleid);

        //数据库
        ExamLogTestdb oExamLogTestdb = new ExamLogTestdb(m_ExamTestDbName);
        DataTable TableTemp = oExamLogTestdb.CreateDataTable(sSelect);
        // iNum restarts at 1 on each call, so questions are numbered within their section.
        int iNum = 1;
        string sReturnTest = "", sReturnAnswer = "";
        if (TableTemp.Rows.Count > 0)
        {
            // The type code from the first row is applied to every row; all rows share the StyleID
            // in the filter.
            string sStyleType = TableTemp.Rows[0]["Type"].ToString().Trim();
            // Fill-in and short-answer items put the standard answer on its own line under the
            // user's answer; every other type puts it on the same line after two spaces.
            if (sStyleType == "TKTEST" || sStyleType == "JDTEST")
            {
                //不用stylescore
                foreach (DataRow oDr in TableTemp.Rows)
                {
                    int oAllTestid = int.Parse(oDr["AllTestID"].ToString());
                    //简答题与填空题是要求在同一行显示的，所以传数据也需要在同一行显示
                    string sTest = "";
                    string sAnswer = "";
                    GetOneTest(TKID,sStyleType, oAllTestid, ref sTest, ref sAnswer);
                    string sUserReply = GetUserAnswer(oAllTestid);
                    
                    // Both branches emit identical markup for these two types.
                    if (iNum == 1)
                    {
                        sReturnTest += string.Format("{0}．{1}", iNum, sTest); //text
                        sReturnTest += string.Format("<br><font color='#33CC00'><B>用户答案：</B>{0}</font>", sUserReply);
                        sReturnTest += string.Format("<br><font color='gray'><B>标准答案：</B>{0}</font><br />", sAnswer);  //answer
                    }
                    else
                    {
                        sReturnTest += string.Format("{0}．{1}", iNum, sTest);
                        sReturnTest += string.Format("<br><font color='#33CC00'><B>用户答案：</B>{0}</font>", sUserReply);
                        sReturnTest += string.Format("<br><font color='gray'><B>标准答案：</B>{0}</font><br />", sAnswer); 
                    }

                    iNum++;
                    
                }
            }
            else
            {
                foreach (DataRow oDr in TableTemp.Rows)
                {
                    int oAllTestid = int.Parse(oDr["AllTestID"].ToString());
                    string sTest = "";
                    string sAnswer = "";
                    GetOneTest(TKID,sStyleType, oAllTestid, ref sTest, ref sAnswer);
                    //考生的答题片断 
                    string sUserReply = GetUserAnswer(oAllTestid);
                    if (iNum == 1)
                    {
                        sReturnTest += string.Format("{0}．{1}", iNum, sTest);
                        sReturnTest += string.Format("<br><font color='#33CC00'><B>用户答案：</B>{0}</font>", sUserReply);
                        sReturnTest += string.Format("<font color='gray'>&nbsp;&nbsp;<B>标准答案：</B>{0}</font><br />", sAnswer);  
                    }
                    else
                    {
                        // From the second question on, an extra <br> comes before the number and
                        // separates consecutive items.
                        sReturnTest += "<br>" + string.Format("{0}．{1}", iNum, sTest);
                        sReturnTest += string.Format("<br><font color='#33CC00'><B>用户答案：</B>{0}</font>", sUserReply);
                        sReturnTest += string.Format("<font color='gray'>&nbsp;&nbsp;<B>标准答案：</B>{0}</font><br />", sAnswer); 
                    }

                    iNum++;
                   
                }
            }
           
        }
        // The connection closes only after every question of the section is built, and the whole
        // section's HTML goes to refTests.
        oExamLogTestdb.CloseConnection();
        refTests = sReturnTest;
        refAnswers = sReturnAnswer;
    }

    //生成页面
    private void CreatePage(int ExamLogID)
    {
        // ShowExaminee runs first; if it throws, nothing else on the page is rendered.
        ShowExaminee();//显示用户

        string sSelect = "";
        if (ViewState["Style"].ToString() == "Exam")
        {
            sSelect = "SELECT ExamName FROM ExamLog WHERE ExamLogID={0}";
        }
        else if(ViewState["Style"].ToString() == "RandExam")
        {
            sSelect = "SELECT ExamName FROM RandExamLog WHERE RandExamLogID={0}";
        }
        // Both templates take the same single log ID, so one Format call serves either exam kind.
        sSelect = string.Format(sSelect, ExamLogID);
        DataTable TableTemp = Userdb.CreateDataTable(sSelect);
        if (TableTemp.Rows.Count > 0)
        {
            DataRow oDr = TableTemp.Rows[0];
            lblCaption.Text = oDr["ExamName"].ToString();
        }
        else
        {
            throw new Exception(string.Format("表中ID为{0}的数据不存在", ExamLogID));
        }

        //创建一个在指定考试中的试题序列
        string sAllTestIDs = "";//试题查询的IN
        ExamLogTestdb oExamLogTestdb = new ExamLogTestdb(m_ExamTestDbName);
        DataTable oTable = oExamLogTestdb.CreateDataTable("SELECT AllTestid FROM AllTest");
        if (oTable.Rows.Count > 0)
        {
            foreach (DataRow oDr in oTable.Rows)
            {
                sAllTestIDs += oDr["AllTestid"].ToString() + ",";
            }
            // The list is appended to itself, and -1 closes the trailing comma. IDs 3 and 4 give
            // "3,4,3,4,-1"; repeated values in an IN list still match each row only once.
            sAllTestIDs += sAllTestIDs + "-1";
        }

        //得到题型序列
        sSelect = "SELECT * FROM Style ORDER BY [Sortid],[Type]";
        // Every question type in the paper's Style table is visited in Sortid, then Type order.
        // Each gets a numbered heading even when it has no questions.
        TableTemp = oExamLogTestdb.CreateDataTable(sSelect);
        string sReturn = "";
        int iPageFootNum2 = 1;//即1.2.3..
        foreach (DataRow oDr in TableTemp.Rows)
        {
            int iStyleTKID = int.Parse(oDr["TKID"].ToString());
            int iStyleID = int.Parse(oDr["StyleID"].ToString());
            string strStyle = oDr["Style"].ToString();
            if (strStyle.IndexOf("型题") == -1) { strStyle = strStyle + "型题"; }
            // The heading pairs the type's total score from GetStyleScore with the per-question
            // score from the row, e.g. the explanation followed by "（共20分，每题2分）".
            string strExplain = oDr["Explain"].ToString() + "（共" + oExamLogTestdb.GetStyleScore(iStyleID, oDr["Type"].ToString())
                + "分，每题" + oDr["Score"].ToString() + "分）";
            string sTRow = "";
            string sTRowAnswer = "";
            GetStyleTest(sAllTestIDs, iStyleID, iStyleTKID, ref sTRow, ref sTRowAnswer);
            // Checked after each type, so a missing answer aborts the page partway through: both
            // literals are emptied and ltTest is never assigned, leaving only the message.
            if (!m_IsExist)
            {
                prg.ShowMSG(this.Page, "试卷中包含考生答题卷中不存在的试题。是否在考生交卷后又添加了试题！");
                ltName.Text = "";
                ltTest.Text = "";
                return;
            }

            //转成中文序列
            CreateExamLogTest obj = new CreateExamLogTest();
            // Section headings use Chinese numerals; iPageFootNum2 counts sections from 1.
            string iNum = obj.GetChineseNum(iPageFootNum2);

            // Only sections after the first get a leading line break.
            if (sReturn == "")
            {
                sReturn += string.Format("<b>{0}、{1}</b><br>{2}", iNum, strExplain, sTRow);
            }
            else
            {
                sReturn += string.Format("<br><b>{0}、{1}</b><br>{2}", iNum, strExplain, sTRow);
            }
            iPageFootNum2++;

        }
        oExamLogTestdb.CloseConnection();
        // The page body is assigned once, after all sections are built.
        ltTest.Text = sReturn;
    }

    /// <summary>
    /// 把试卷输出为Word文档
    /// </summary>
    /// <param name="ExamLogID">考试记录ID</param>
    private void Export2Word(int ExamLogID)
    {
        // Exports the tblTest control as it stands on this postback, named after the exam caption;
        // nothing is rebuilt first.
        prg.Export2Word(tblTest, lblCaption.Text + ".doc");
    }

    /// <summary>
    /// 输出Word
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void btnExport2Word_Click(object sender, EventArgs e)
    {
        int iExamLogID;
        if (ViewState["Style"].ToString() == "Exam")
        {
            // Reads the log ID from the query string again rather than from ViewState.
            iExamLogID = int.Parse(Request.QueryString["ExamLogID"].ToString());
        }
        else
        {
            iExamLogID = int.Parse(Request.QueryString["RandExamLogID"].ToString());
        }
        
        Export2Word(iExamLogID);
    }

    #endregion

    /// <summary>
    /// Applies the chosen option layout, reveals the paper, resolves both database paths and builds
    /// the page; this is the only place the database-path fields are set.
    /// </summary>
    protected void btnLine_Click(object sender, EventArgs e)
    {
        //选项
        int iSelectIndex = rdBtnLines.SelectedIndex;
        // Index 0 puts options on one line and index 1 stacks them; with no selection, IsOneLine
        // keeps its default of false.
        if (iSelectIndex == 0)
        {
            IsOneLine = true;
        }
        else if (iSelectIndex == 1)
        {
            IsOneLine = false;
        }

        //关闭设置界面
        tbSelect.Style.Add("display", "none");
        // Hides the settings block and shows the paper table and its buttons.
        tblTest.Style.Add("display", "");
        divButton.Style.Add("display", "");
        //打开
        int iExamLogID;
        if (ViewState["Style"].ToString() == "Exam")
        {
            iExamLogID = int.Parse(Request.QueryString["ExamLogID"].ToString());
            int iExamReplyLogID = int.Parse(ViewState["ExamReplyLogID"].ToString());
            // Fixed exams take the log database from ExamLogdb.GetExamDbName and use a question
            // file shared by the exam; random exams use a question file per reply.
            m_ExamLogDbName = ExamLogdb.GetExamDbName(iExamLogID, iExamReplyLogID);
            m_ExamTestDbName = GetExamTestDbName("ExamLogTest", iExamLogID, iExamReplyLogID);//SQLiteDB Name
        }
        else
        {
            iExamLogID = int.Parse(Request.QueryString["RandExamLogID"].ToString());
            int iRandExamReplyLogID = int.Parse(ViewState["RandExamReplyLogID"].ToString());
            m_ExamLogDbName = ExamLogdb.GetRandExamDbName(iExamLogID, iRandExamReplyLogID);
            m_ExamTestDbName = GetExamTestDbName("RandExamLogTest", iExamLogID, iRandExamReplyLogID);//SQLiteDB Name
        }
       

        //生成表
        CreatePage(iExamLogID);
    }
}
