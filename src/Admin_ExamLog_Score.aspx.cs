/*
 * Builds a score report for one exam, identified by ExamLogID. Page_Load checks the login and
 * requires ExamLogID in the query string. The analyse and export buttons then call CreatePage,
 * which clears old data rows from tblTest, shows a record count, sets the caption from the exam's
 * name and total score, and adds one row per ExamReplyLog reply. Each reply row is joined to its
 * user, user kind and office, and is marked pass or fail against the threshold typed into txbJGX.
 * Export2Word rebuilds the same table and passes it to EvviTro.prg.Export2Word, using the caption
 * as the file name.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Xml.Linq;

using System.Text;

public partial class Admin_ExamLog_Score : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        // The login check runs on every request, postbacks included, before the ID is read.
        Admin_CheckLogin.CheckLogin(this);

        if (Request.QueryString["ExamLogID"] != null)
        {
            // SetCaption reads the ID from ViewState, while the button handlers parse it again
            // from the query string.
            ViewState["ExamLogID"]=Request.QueryString["ExamLogID"].ToString();
        }
        else
        {
            EvviTro.prg.WriteMSG(this.Page, "必须要有ExamLogID参数！");
            // Response.End stops the request after the message, so no button handler runs without
            // an ID.
            Response.End();
        }
    }

    /// <summary>
    /// 清空显示表格
    /// </summary>
    private void ClearTable()
    {
        // Rows at index 0 and 1 are kept as headers, and only rows from index 2 on are removed.
        // For example, with 5 rows, indexes 4, 3 and 2 are removed and 2 rows remain.
        if (tblTest.Rows.Count > 2)
        {
            int immax = tblTest.Rows.Count - 1;
            // Removing from the end backwards keeps the indexes of the rows still to be removed
            // unchanged.
            for (int im = immax; im > 1; im--)
            {
                HtmlTableRow tr = tblTest.Rows[im];
                tblTest.Rows.Remove(tr);
            }
        }
    }

    /// <summary>
    /// 向行tr中添加单元格。
    /// </summary>
    /// <param name="bSFJG">是否及格</param>
    /// <param name="Office">科室</param>
    /// <param name="UserKind">用户类别</param>
    private void AddCellToRow(ref HtmlTableRow tr, string UserNO, string UserName, string UserScore,bool bSFJG,
        string Office, string UserKind,string UserIdCard)
    {
        HtmlTableCell td1 = new HtmlTableCell();
        HtmlTableCell td2 = new HtmlTableCell();
        HtmlTableCell td3 = new HtmlTableCell();
        HtmlTableCell td4 = new HtmlTableCell();

        HtmlTableCell td5 = new HtmlTableCell();
        HtmlTableCell td6 = new HtmlTableCell();
        HtmlTableCell td7 = new HtmlTableCell();


        td1.Attributes.Add("class", "forumrow");
        td2.Attributes.Add("class", "forumrow");
        td3.Attributes.Add("class", "forumrow");
        td4.Attributes.Add("class", "forumrow");

        td5.Attributes.Add("class", "forumrow");
        td6.Attributes.Add("class", "forumrow");
        td7.Attributes.Add("class", "forumrow");

        td1.InnerText = UserNO;
        td1.Align = "center";

        td2.InnerText = UserName;
        td2.Align = "center";
        td3.InnerText = UserScore;
        td3.Align = "center";

        // A passing row gets plain text, while a failing row gets InnerHtml so that the red span
        // is rendered as markup.
        if (bSFJG)
        {
            td4.InnerText = "及格";
        }
        else
        {
            td4.InnerHtml = "<span style='color: #FF0000;'>不及格</span>";
        }
        td4.Align = "center";

        td5.InnerText = Office;
        td6.InnerText = UserKind;
        td7.InnerText = UserIdCard;

        // The cell order here must match the header columns: number, name, score, pass mark,
        // office, user kind, ID card.
        tr.Cells.Add(td1);
        tr.Cells.Add(td2);
        tr.Cells.Add(td3);
        tr.Cells.Add(td4);
        tr.Cells.Add(td5);
        tr.Cells.Add(td6);
        tr.Cells.Add(td7);
    }

    private void SetCaption()
    {
        // int.Parse throws if the stored ID is not an integer, before any SQL is built.
        int ExamLogID = int.Parse(ViewState["ExamLogID"].ToString());
        string sql = "SELECT ExamName,Score FROM ExamLog WHERE ExamLogID={0}";
        sql = string.Format(sql, ExamLogID);
        DataTable dt = EvviTro.Userdb.CreateDataTable(sql);
        // A missing ExamLog row throws here instead of leaving the caption blank.
        if (dt.Rows.Count==0)
        {
            throw new Exception(string.Format("错误：表ExamLog不存在ExamLogID={0}的记录，请检查。", ExamLogID));
        }

        string strExamName = dt.Rows[0][0].ToString();
        // The total is parsed as a double, so 100 displays as "100" and 99.5 as "99.5".
        double iTotalScore = double.Parse(dt.Rows[0][1].ToString());

        lblCption.Text = string.Format("{0}　(总分：{1}分)", strExamName, iTotalScore);
    }

    //创建页面
    private void CreatePage(int ExamLogID)
    {
        ClearTable();

        int iCount = 0;

        //获取总记录数
        if (Request.QueryString["TestCount"] != null)
        {
            // A TestCount query value takes precedence over counting rows, and it is not checked
            // against the number of rows actually listed.
            iCount = Convert.ToInt32(Request.QueryString["TestCount"].ToString());
        }
        else
        {
            string strSql = "SELECT COUNT(*) FROM ExamReplyLog WHERE ExamLogID={0}";
            strSql = string.Format(strSql, ExamLogID);
            DataTable dt = EvviTro.Userdb.CreateDataTable(strSql);
            DataRow dr = dt.Rows[0];
            iCount = Convert.ToInt32(dr[0].ToString());
        }
        
        lt_MultiPage.Text = string.Format("共{0}条记录", iCount);
        // SetCaption runs after the count is shown, so a missing ExamLog row throws only after
        // lt_MultiPage has been set.
        SetCaption();

        StringBuilder sTemp = new StringBuilder();
        sTemp.Append("SELECT A.UserName,A.UserScore,A.UserNO,B.UserIdCard,IFNULL(C.UserKind,'') AS UserKind,");
        sTemp.Append("IFNULL(D.Office,'') AS Office ");
        sTemp.Append("FROM ExamReplyLog A LEFT JOIN TestUser B ON A.UserID=B.UserID ");
        sTemp.Append("LEFT JOIN UserKind C ON B.UserKindID=C.UserKindID ");
        sTemp.Append("LEFT JOIN Office D ON B.OfficeID=D.OfficeID ");
        // The {0} placeholder is filled by string.Format below. The LEFT JOINs keep replies whose
        // user, kind or office is missing, and IFNULL turns an absent kind or office into an empty
        // string.
        sTemp.Append("WHERE A.ExamLogID={0}");


        string sql1 = sTemp.ToString();

        string sql = sql1;
        sql = string.Format(sql, ExamLogID);

        //如果选择了排序项目
        if (ddlOrderBy.SelectedIndex >= 0)
        {
            string strTemp = "";
            switch (ddlOrderBy.SelectedValue)
            {
                case "成绩":
                    strTemp = " A.UserScore";
                    break;
                case "编号":
                    strTemp = " A.UserNO";
                    break;
                case "姓名":
                    strTemp = " A.UserName";
                    break;
                case "科室":
                    strTemp = " D.Office";
                    break;
                case "用户类别":
                    strTemp = " C.UserKind";
                    break;
                default:
                    throw new Exception(string.Format("错误：不能对'{0}'进行排序，请检查。", ddlOrderBy.SelectedValue));
            }

            // The sort is ascending only when rdAsc is checked, otherwise descending.
            if (rdAsc.Checked)
            {
                sql = sql + " ORDER BY " + strTemp + " " + "ASC";
            }
            else
            {
                sql = sql + " ORDER BY " + strTemp + " " + "DESC";
            }
        }

        DataTable dt1 = EvviTro.Userdb.CreateDataTable(sql);

        int iTotalRows = dt1.Rows.Count;
        // The threshold is parsed once, so a non-numeric entry throws before any row is added.
        double iGGX = double.Parse(txbJGX.Text);
        for (int iRow = 0; iRow < iTotalRows; iRow++)
        {
            HtmlTableRow tr = new HtmlTableRow();
            DataRow dr = dt1.Rows[iRow];
            string sUserNO = dr["UserNO"].ToString();
            string sUserName = dr["UserName"].ToString();
            string sUserScore = dr["UserScore"].ToString();
            // Each score is parsed as a double for the comparison, while the original text is what
            // gets displayed.
            double dblUserScore = double.Parse(sUserScore);
            string sUserKind = dr["UserKind"].ToString();
            string sOfficeName = dr["Office"].ToString();
            string sUserIdCard = dr["UserIdCard"].ToString();
            // The comparison is inclusive. With a threshold of 60, a score of 60 passes and 59.5
            // fails.
            bool bSFJG = (dblUserScore >= iGGX)?true:false;

            AddCellToRow(ref tr, sUserNO, sUserName, sUserScore, bSFJG,sOfficeName,sUserKind,sUserIdCard);
            tblTest.Rows.Add(tr);
        }


    }

    private void Export2Word(int ExamLogID)
    {
        // The table is rebuilt within this request, so the export reflects the current sort order
        // and threshold.
        CreatePage(ExamLogID);
        EvviTro.prg.Export2Word(tblTest,lblCption.Text+".doc");
    }

    protected void btnExportToWord_Click(object sender, EventArgs e)
    {
        int ExamLogID = int.Parse(Request.QueryString["ExamLogID"].ToString());
        Export2Word(ExamLogID);
    }

    protected void btnAnalyse_Click(object sender, EventArgs e)
    {
        int ExamLogID = int.Parse(Request.QueryString["ExamLogID"].ToString());
        CreatePage(ExamLogID);
    }
}
