/*
 * Builds a pass/fail score report for one exam log and can export it to Word. Page_Load checks the
 * admin login and stores the RandExamLogID from the query string in ViewState. The Analyse and
 * Export buttons both call CreatePage. CreatePage clears old result rows, shows the record count
 * and caption, then queries every reply with its user's details joined in. It sorts by the chosen
 * column and direction, and adds one seven-cell row per reply, marked against the pass line typed
 * into txbJGX. SetCaption reads the ID from ViewState, while the button handlers parse it again
 * from the query string.
 */
using System;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls.WebParts;
using EvviTro;

public partial class Admin_RandExamLog_Score : System.Web.UI.Page
{
    protected void Page_Load(object sender, System.EventArgs e)
    {
        // The login check runs on every request, postbacks included, before the ID is read.
        Admin_CheckLogin.CheckLogin(this);

        // Without the ID the page writes a message and ends the response, so no handler runs. The
        // ViewState copy is what SetCaption later parses.
        if (Request.QueryString["RandExamLogID"] != null)
        {
            this.ViewState["RandExamLogID"] = Request.QueryString["RandExamLogID"].ToString();
        }
        else
        {
            prg.WriteMSG(this.Page, "必须要有RandExamLogID参数！");
            Response.End();
        }
    }


    private void ClearTable()
    {
        // Rows 0 and 1 hold the two header rows, so only rows from index 2 onward are removed.
        if (tblTest.Rows.Count > 2)//保留前两栏显示标题用
        {
            int iLen = tblTest.Rows.Count - 1;
            // The loop deletes from the last row downward so that each removal does not shift rows
            // still to be visited. With 5 rows it removes indexes 4, 3 and then 2.
            for (int i = iLen; i > 1; i--)
            {
                HtmlTableRow delRow = tblTest.Rows[i];
                tblTest.Rows.Remove(delRow);
            }
        }
    }

    /// <summary>
    /// Appends seven cells to tr in the header's column order: number, name, score, pass mark,
    /// office, user kind and ID card. Every cell gets the forumrow class, and only the first four
    /// are centered.
    /// </summary>
    private void AddCellToRow(
        ref System.Web.UI.HtmlControls.HtmlTableRow tr
        , string UserNO
        , string UserName
        , string UserScore
        , bool bSFJG //是否及格
        , string Office
        , string UserKind
        , string UserIdCard
        )
    {
        HtmlTableCell tc1 = new HtmlTableCell();
        HtmlTableCell tc2 = new HtmlTableCell();
        HtmlTableCell tc3 = new HtmlTableCell();
        HtmlTableCell tc4 = new HtmlTableCell();
        HtmlTableCell tc5 = new HtmlTableCell();
        HtmlTableCell tc6 = new HtmlTableCell();
        HtmlTableCell tc7 = new HtmlTableCell();
        tc1.Attributes.Add("class", "forumrow");
        tc2.Attributes.Add("class", "forumrow");
        tc3.Attributes.Add("class", "forumrow");
        tc4.Attributes.Add("class", "forumrow");
        tc5.Attributes.Add("class", "forumrow");
        tc6.Attributes.Add("class", "forumrow");
        tc7.Attributes.Add("class", "forumrow");

        tc1.InnerText = UserNO;
        tc1.Align = "center";

        tc2.InnerText = UserName;
        tc2.Align = "center";

        tc3.InnerText = UserScore;
        tc3.Align = "center";

        if (bSFJG)
        {
            tc4.InnerText = "及格";
        }
        else
        {
            // Only the failing mark is written as HTML so it can be red. The other cells use
            // InnerText, which HTML-encodes the values.
            tc4.InnerHtml = "<span style='color: #FF0000;'>不及格</span>";
        }
        tc4.Align = "center";

        tc5.InnerText = Office;
        tc6.InnerText = UserKind;
        tc7.InnerText = UserIdCard;

        tr.Cells.Add(tc1);
        tr.Cells.Add(tc2);
        tr.Cells.Add(tc3);
        tr.Cells.Add(tc4);
        tr.Cells.Add(tc5);
        tr.Cells.Add(tc6);
        tr.Cells.Add(tc7);
    }

    private void SetCaption()
    {
        // int.Parse throws a FormatException if the query value was not an integer, so a
        // non-numeric ID fails here.
        int iRandExamLogID = int.Parse(this.ViewState["RandExamLogID"].ToString());

        string strSQL = @"SELECT ExamName FROM RandExamLog WHERE RandExamLogID={0}";
        strSQL = string.Format(strSQL, iRandExamLogID);

        DataTable dt = Userdb.CreateDataTable(strSQL);

        // A missing exam-log record aborts the request with an exception instead of showing an
        // empty caption.
        if (dt.Rows.Count == 0)
        {
            throw new Exception(
                string.Format(
                "错误：表RandExamLog不存在RandExamLogID={0}的记录，请检查。"
                , iRandExamLogID)
                );
        }

        string sExamName = dt.Rows[0][0].ToString();

        // The exam total is taken from the first reply whose Score is above 0. If no such reply
        // exists, a message is shown and the caption still renders with a total of 0.
        double allScore = 0;// 试卷总分

        //从RandExamReplyLog中取一个成绩不为0的记录，此成绩为试卷总分

        strSQL = @"SELECT Score FROM RandExamReplyLog WHERE RandExamLogID={0} AND Score>0 LIMIT 1";
        strSQL = string.Format(strSQL, iRandExamLogID);

        DataTable dt1 = Userdb.CreateDataTable(strSQL);

        if (dt1.Rows.Count == 0)
        {
            string s = "无考生参加《{0}》'考试，不能获取试题总分，无法进行统计。";
            s = string.Format(s, sExamName);
            prg.ShowMSG(this.Page, s);
        }
        else
        {
            allScore = double.Parse(dt1.Rows[0][0].ToString());
        }

        lblCption.Text = string.Format("{0}　(总分：{1}分)", sExamName, allScore);
    }

    /************************绘制页面*******************************/
    private void CreatePage(int RandExamLogID)
    {
        ClearTable();

        int TestCount = 0;
        
        // When the count arrives in the query string, the COUNT query is skipped. The shown count
        // then comes from that value, not from the rows listed below.
        if (Request.QueryString["TestCount"] != null)   //排序时，由上次带过来
        {
            TestCount = Convert.ToInt32(Request.QueryString["TestCount"].ToString());
        }
        else
        {
            string strSQL1 = "SELECT COUNT(*) FROM RandExamReplyLog WHERE RandExamLogID={0}";
            strSQL1 = string.Format(strSQL1, RandExamLogID);
			
            DataTable dt1 =  Userdb.CreateDataTable(strSQL1);
            DataRow dr1 = dt1.Rows[0];
            TestCount= Convert.ToInt32(dr1[0].ToString());
        }

        lt_MultiPage.Text = string.Format("共{0}条记录", TestCount);

        //设置标题

        SetCaption();

        //二　考试内容

        string strSQL2 = "SELECT A.UserName,A.UserScore,A.UserNO,B.UserIdCard"
        + ",IFNULL(C.UserKind,'') AS UserKind"
        + ",IFNULL(D.Office,'') AS Office"
        + " FROM RandExamReplyLog A LEFT JOIN TestUser B ON A.UserID=B.UserID"
        + " LEFT JOIN UserKind C ON B.UserKindID=C.UserKindID"
        + " LEFT JOIN Office D ON B.OfficeID=D.OfficeID"
        + " WHERE A.RandExamLogID={0}";

        strSQL2 = string.Format(strSQL2, RandExamLogID);

        //排序
        if (ddlOrderBy.SelectedIndex >= 0)
        {
            // Only these five fixed column expressions can reach the ORDER BY clause. Any other
            // list value throws.
            string s = null;
            switch (ddlOrderBy.SelectedValue)
            {
                case "成绩":
                    s = " A.UserScore";
                    break;
                case "编号":
                    s = " A.UserNO";
                    break;
                case "姓名":
                    s = " A.UserName";
                    break;
                case "科室":
                    s = " D.Office";
                    break;
                case "用户类别":
                    s = " C.UserKind";
                    break;
                default:
                    throw new Exception(string.Format("错误：不能对'{0}'进行排序，请检查。"
                        , ddlOrderBy.SelectedValue));
            }

            // Descending order is used whenever rdAsc is not checked.
            if (rdAsc.Checked)
            {
                strSQL2 += " ORDER BY " + s + " ASC";
            }
            else
            {
                strSQL2 += " ORDER BY " + s + " DESC";
            }
        }

        DataTable dt2 = Userdb.CreateDataTable(strSQL2);

        int i = 0;

        int kscount = dt2.Rows.Count;
        HtmlTableRow tr;

        string UserNO;
        string UserName;
        string strScore;
        bool bSFJG;
        string Office;
        string UserKind;
        string UserIdCard;
        // The pass line is parsed once, before the loop. Non-numeric text throws before any row is
        // added.
        double jgx = double.Parse(this.txbJGX.Text); //及格线

        for (; i < kscount; i++)
        {
            tr = new HtmlTableRow();

            DataRow drKscy = dt2.Rows[i];
            UserNO = drKscy["UserNO"].ToString();
            UserName = drKscy["UserName"].ToString();
            strScore = drKscy["UserScore"].ToString();
            // A score equal to the line passes: with a line of 60, a score of 60 passes and 59.5
            // fails.
            bSFJG = double.Parse(strScore) >= jgx ? true : false;
            UserKind = drKscy["UserKind"].ToString();
            Office = drKscy["Office"].ToString();
            UserIdCard = drKscy["UserIdCard"].ToString();
			
            AddCellToRow(ref tr, UserNO, UserName, strScore, bSFJG, Office, UserKind, UserIdCard);

            tblTest.Rows.Add(tr);
        }
    }


    /**************************导出成绩单************************/

    private void Export2Word(int RandExamLogID)
    {
        // CreatePage runs first so that the table and caption are filled. The caption also becomes
        // the .doc file name.
        CreatePage(RandExamLogID);

        prg.Export2Word(
            this.tblTest
            , lblCption.Text + ".doc"
            );
    }

    protected void btnExportToWord_Click(object sender, System.EventArgs e)     //导出至word
    {
        // The ID is parsed again from the query string rather than taken from ViewState.
        int iRandExamLogID = int.Parse(Request.QueryString["RandExamLogID"].ToString());

        this.Export2Word(iRandExamLogID);
    }

    protected void btnAnalyse_Click(object sender, EventArgs e)
    {
        CreatePage(int.Parse(Request.QueryString["RandExamLogID"].ToString()));
    }
}
