/*
 * Builds the admin page that lists every examinee record for one randomly generated exam paper and
 * lets an administrator delete those records, reset them for a retest, filter them, or export the
 * finished papers. Page_Load checks the login, reads the exam id from the query string into
 * ViewState, fills the three filter lists, and runs any single-row delete or retest requested by
 * link. It then renders the table through CreatePage. The button handlers run the batch operations
 * inside SQLite transactions and call CreatePage again. The export path sets m_ExamTestDbName and
 * ViewState["RandExamReplyLogID"] for each reply before CreateTest, GetStyleTest, GetOneTest and
 * GetUserAnswer read them.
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
using System.Data.SQLite;
using System.IO;
public partial class Admin_RandExamLog_User : System.Web.UI.Page
{
    /// <summary>
    /// Full path of the per-reply SQLite file that the export helpers open. btnExportAll_Click sets
    /// it before each CreateTest call, so it always points at the reply currently being exported.
    /// </summary>
    private string m_ExamTestDbName;

    /// <summary>
    /// Does real work only on the first GET. Postbacks skip this block, and each button handler
    /// rebuilds the table itself by calling CreatePage.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        //登录页面验证-----------------------------------
        Admin_CheckLogin.CheckLogin(this);

        // Everything below reads parameters from the query string, so it runs only when the page
        // is not posting back to itself.
        if (!IsPostBack)
        {
            //传入参数RandExamLogID------------------------
            if (Request.QueryString["RandExamLogID"] != null)
            {
                // Later handlers and helpers read the exam id from ViewState, so the value
                // survives postbacks.
                ViewState["RandExamLogID"] = Request.QueryString["RandExamLogID"].ToString().Trim();
            }

            else
            {
                EvviTro.prg.WriteMSG(Page, "必须要有RandExamLogID参数！");
                // Response.End stops the request here, so the code below never runs without an
                // exam id.
                Response.End();
            }

            //顯示試卷名稱----------------------------------
            string strSQL = String.Format("SELECT ExamName FROM RandExamLog WHERE RandExamLogID={0}",
                int.Parse(ViewState["RandExamLogID"].ToString()));
            // The id passed through int.Parse before it was formatted into the SQL, so only an
            // integer reaches the query. A non-numeric id throws instead.
            DataTable dtTest = EvviTro.Userdb.CreateDataTable(strSQL);

            if (dtTest.Rows.Count > 0)
            {
                // The full-width spaces and the suffix are appended to the exam name to form the
                // page title.
                lblExamName.Text = dtTest.Rows[0]["ExamName"].ToString() + "　　用户列表";
            }
            else
            {
                EvviTro.prg.WriteMSG(Page, String.Format("表RandExamLog中没有RandExamLogID={0}的数据，可能已经被删除，请检查！",
                ViewState["RandExamLogID"].ToString()));
                // An id whose RandExamLog row is gone ends the request here rather than showing an
                // empty list.
                Response.End();
            }

            //判断操作-------------------------------------
            AddDutyItems();
            // The lists are filled on the first request only, and view state carries them through
            // later postbacks.
            AddOfficeItems();
            AddUserKindItems();
            int nRandExamLogID = int.Parse(ViewState["RandExamLogID"].ToString());
            
            if (Request.QueryString["Action"] != null)
            {
                //执行单条记录的删除/重新考试操作
                string strAction = Request.QueryString["Action"].ToLower().Trim();
                // -1 is only a placeholder. Every path that reaches DelOneUser or ReTestOneUser
                // either replaces it or has already ended the response.
                int nRandExamReplyLogID = -1;
                // Both destructive actions must carry the token that CreatePage put into their
                // links. A stale or missing token ends the request before anything is changed.
                if (strAction == "del" || strAction == "retest")
                {
                    if (Request.QueryString["Token"] != EvviTro.prg.GetActionToken(this))
                    {
                        EvviTro.prg.WriteMSG(Page, "操作链接已失效，请刷新页面后重试！");
                        Response.End();
                    }
                    // The reply id is required for both actions. A non-numeric value makes
                    // int.Parse throw.
                    if (Request.QueryString["RandExamReplyLogID"] != null)
                    {
                        nRandExamReplyLogID = int.Parse(Request.QueryString["RandExamReplyLogID"].ToString());
                    }

                    else
                    {
                        EvviTro.prg.WriteMSG(Page, "进行删除考生、重新考试操作必须要有RandExamReplyLogID参数！");
                        Response.End();
                    }

                }
                // Any Action value other than del or retest falls into the default branch and
                // throws, so the page does not render.
                switch (strAction)
                {
                    case "del":
                        DelOneUser(nRandExamReplyLogID);
                        break;
                    case "retest":
                        ReTestOneUser(nRandExamReplyLogID);
                        break;
                    default:
                        throw new Exception(String.Format("没有对{0}参数的操作方法", strAction));
                }
            }

            //分页显示数据
            int nRandExamLogID1 = int.Parse(ViewState["RandExamLogID"].ToString());
            // The table is drawn after the action has run, so a deleted or reset row already shows
            // its new state.
            CreatePage(nRandExamLogID1);
        }
    }

    /// <summary>
    /// Removes rows that an earlier CreatePage call added, so repeated calls in one request do not
    /// stack duplicate rows.
    /// </summary>
    private void ClearTable()
    {
        //清空表格数据-------------------------
        if (tblTest.Rows.Count > 4)
        {
            // Rows 0 to 3 are kept. The loop walks backward so that each removal does not shift
            // the indexes it has yet to visit. Example: with 10 rows it removes indexes 9 down to
            // 4.
            int nCount = tblTest.Rows.Count - 1;
            for (int i = nCount; i > 3; i--)
            {
                HtmlTableRow xRow = tblTest.Rows[i];
                tblTest.Rows.Remove(xRow);
            }
        }
    }
    /// <summary>
    /// Fills tblTest with reply rows for the exam. It has two modes: paged listing of every reply,
    /// or an unpaged filtered listing when ViewState["search"] is set by btnFind_Click.
    /// </summary>
    private void CreatePage(int RandExamLogID)
    {
        ClearTable();

        //创建分页--------------------------------------------
        string strSQL;
        // Stays 1 in search mode. That value is also what the row links carry as page.
        int nCurrentPage = 1;

        if (ViewState["search"] == null)
        {
            // Paged mode counts every reply for this exam so the pager can size itself.
            strSQL = "SELECT COUNT(*) FROM RandExamReplyLog WHERE RandExamLogID={0}";
            strSQL = String.Format(strSQL, RandExamLogID);

            DataTable dtCount = EvviTro.Userdb.CreateDataTable(strSQL);
            DataRow drCount = dtCount.Rows[0];
            int recordCount = int.Parse(drCount[0].ToString());

            if (Request.QueryString["page"] != null)
            {
                // Convert.ToInt32 throws on a non-numeric page value.
                nCurrentPage = Convert.ToInt32(Request.QueryString["page"].ToString());
            }

            int pageSize = 20;
            string pageUrl = "Admin_RandExamLog_User.aspx?RandExamLogID={0}&";
            pageUrl = String.Format(pageUrl, RandExamLogID);
            // The total record count is what is passed to MultiPage in its first argument.
            int pageCount = recordCount;
            string tablename = "";
            string orderField = "";
            string strWhere = "";
            int pageNum;

            // MultiPage returns the pager HTML, which goes into the literal above the table.
            lt_MultiPage.Text = EvviTro.prg.MultiPage(pageCount, pageSize, nCurrentPage, pageUrl, tablename, orderField, strWhere, out pageNum);

            if (nCurrentPage == 1)
            {
                // Page 1 needs no OFFSET. Only the LIMIT of pageSize rows is applied.
                strSQL = "SELECT RandExamReplyLogID, UserNo,UserName, LoginIP, UserLoginIP, ReplyStartTime, ReplyEndTime, UserScore, TestNum,Score,NOExamReason, IsReplyEnd FROM RandExamReplyLog WHERE RandExamLogID={0} LIMIT {1}";
                strSQL = String.Format(strSQL, RandExamLogID, pageSize);
            }
            else
            {
                strSQL = "SELECT RandExamReplyLogID,UserNo,UserName, LoginIP, UserLoginIP, ReplyStartTime, ReplyEndTime, UserScore,  TestNum,Score,NOExamReason, IsReplyEnd FROM RandExamReplyLog WHERE RandExamLogID={0} LIMIT {1} OFFSET {2}";
                // The offset skips the rows of all earlier pages. Example: page 3 with pageSize 20
                // gives LIMIT 20 OFFSET 40, which is rows 41 to 60.
                strSQL = String.Format(strSQL, RandExamLogID, pageSize, (pageSize * (nCurrentPage - 1)));
            }
        }
        else
        {
            // Search mode takes its criteria from the filter controls. The lists are read by their
            // display text, and GetWhere compares that text with the word for "all".
            string Number = txbUserNO.Text.Trim();
            string Name = txbUserName.Text.Trim();
            string Duty = ddlDuty.SelectedItem.Text;
            string Office = ddlOffice.SelectedItem.Text;
            string UserKind = ddlUserKind.SelectedItem.Text;

            string strWhere = GetWhere(Number, Name, Duty, Office, UserKind);
            // Counts users who match the filters and have at least one reply row for this exam.
            // The joins bring in the Duty, Office and UserKind names that the filter conditions
            // compare against.
            string strCountSQL = "SELECT COUNT(*) FROM TestUser A INNER JOIN UserKind B ON A.[UserKindID]=B.[UserKindID] INNER JOIN [Office] C ON A.[OfficeID]=C.[OfficeID] INNER JOIN [Duty] D ON A.[DutyID]=D.[DutyID] {0} AND UserID IN (SELECT UserID FROM RandExamReplyLog WHERE RandExamLogID={1})";
            strCountSQL = String.Format(strCountSQL, strWhere, RandExamLogID);
            DataTable dt = EvviTro.Userdb.CreateDataTable(strCountSQL);
            DataRow dr0 = dt.Rows[0];
            int intResultCount = Convert.ToInt32(dr0[0].ToString());

            string strResult = "查询到{0}条符合条件的数据"; strResult = String.Format(strResult, intResultCount);
            // In search mode the pager area shows only the match count. All matching rows are
            // listed on one page.
            lt_MultiPage.Text = strResult;

            // Joins replies back to users so the same filter conditions apply. Rows are ordered by
            // user id.
            strSQL = "SELECT F.RandExamReplyLogID, F.UserNo, F.UserName, F.LoginIP, F.UserLoginIP,  F.ReplyStartTime, F.ReplyEndTime, F.UserScore, F.TestNum, F.Score, F.NOExamReason, F.IsReplyEnd FROM [RandExamReplyLog] F INNER JOIN [TestUser] A ON F.[UserID]=A.[UserID] INNER JOIN [UserKind] B ON A.[UserKindID]=B.[UserKindID] INNER JOIN [Office] C ON A.[OfficeID]=C.[OfficeID] INNER JOIN [Duty] D ON A.[DutyID]=D.[DutyID] {0} AND RandExamLogID={1} ORDER BY A.[UserID]";
            strSQL = String.Format(strSQL, strWhere, RandExamLogID);
        }
        DataTable dtReply = EvviTro.Userdb.CreateDataTable(strSQL);
        //填充数据

        foreach (DataRow dr in dtReply.Rows)
        {
            // Builds one table row per reply. Cell order must match the header rows kept by
            // ClearTable: checkbox, number, name, login IP, start, end, user score, score, test
            // number, finished flag, reason, links.
            HtmlTableRow xRow = new HtmlTableRow();
            HtmlTableCell xCell0 = new HtmlTableCell();
            HtmlTableCell xCell1 = new HtmlTableCell();
            HtmlTableCell xCell2 = new HtmlTableCell();
            HtmlTableCell xCell3 = new HtmlTableCell();
            HtmlTableCell xCell4 = new HtmlTableCell();
            HtmlTableCell xCell5 = new HtmlTableCell();
            HtmlTableCell xCell6 = new HtmlTableCell();
            HtmlTableCell xCell7 = new HtmlTableCell();
            HtmlTableCell xCell8 = new HtmlTableCell();
            HtmlTableCell xCell9 = new HtmlTableCell();
            HtmlTableCell xCell10 = new HtmlTableCell();
            HtmlTableCell xCell11 = new HtmlTableCell();
            xCell0.Attributes.Add("class", "forumrow");
            xCell1.Attributes.Add("class", "forumrow");
            xCell2.Attributes.Add("class", "forumrow");
            xCell3.Attributes.Add("class", "forumrow");
            xCell4.Attributes.Add("class", "forumrow");
            xCell5.Attributes.Add("class", "forumrow");
            xCell6.Attributes.Add("class", "forumrow");
            xCell7.Attributes.Add("class", "forumrow");
            xCell8.Attributes.Add("class", "forumrow");
            xCell9.Attributes.Add("class", "forumrow");
            xCell10.Attributes.Add("class", "forumrow");
            xCell11.Attributes.Add("class", "forumrow");

            //标识字段，非显示字段
            int nRandExamReplyLogID = int.Parse(dr["RandExamReplyLogID"].ToString());
            // The checkbox ID contains "RandExamReplyLogID". GetSelectRandExamReplyLogIDs finds
            // checked boxes by that text in the posted form keys and reads the reply id from the
            // checkbox value.
            HtmlInputCheckBox xCheck = new HtmlInputCheckBox();
            xCheck.Value = nRandExamReplyLogID.ToString().Trim();
            xCheck.ID = "cbbRandExamReplyLogID_" + nRandExamReplyLogID.ToString().Trim();
            xCheck.EnableViewState = true;
            xCell0.Controls.Add(xCheck);
            xRow.Cells.Add(xCell0);

            xCell1.InnerText = dr["UserNo"].ToString().Trim();
            xCell1.Align = "center";
            xRow.Cells.Add(xCell1);
            xCell2.InnerText = dr["UserName"].ToString().Trim();
            xRow.Cells.Add(xCell2);
            xCell3.InnerText = dr["UserLoginIP"].ToString().Trim();
            xCell3.Align = "center";
            xRow.Cells.Add(xCell3);
            xCell4.InnerText = dr["ReplyStartTime"].ToString().Trim();
            xRow.Cells.Add(xCell4);
            xCell5.InnerText = dr["ReplyEndTime"].ToString().Trim();
            xRow.Cells.Add(xCell5);
            xCell6.InnerText = dr["UserScore"].ToString().Trim();
            xCell6.Align = "center";
            xRow.Cells.Add(xCell6);
            xCell7.InnerText = dr["Score"].ToString().Trim();
            xCell7.Align = "center";
            xRow.Cells.Add(xCell7);
            xCell8.InnerText = dr["TestNum"].ToString().Trim();
            xCell8.Align = "center";
            xRow.Cells.Add(xCell8);
            // Convert.ToBoolean accepts "True" or "False" in any letter case. The retest code
            // writes 'FALSE', and the export query filters on 'TRUE', so both spellings parse.
            if (Convert.ToBoolean(dr["IsReplyEnd"].ToString()))
            {
                xCell9.InnerHtml = "<font color=#FF0000>是<font>";
            }
            else
            {
                xCell9.InnerText = "否";
            }
            xCell9.Align = "center";
            xRow.Cells.Add(xCell9);
            xCell10.InnerText = dr["NOExamReason"].ToString().Trim();
            xRow.Cells.Add(xCell10);

            // Both action links carry the current page, so after the action Page_Load redraws the
            // same page. They also carry the token that Page_Load checks before acting.
            string strLinks = String.Format("<a href='Admin_RandExamLog_User.aspx?Action=del&RandExamReplyLogID={0}&page={1}&RandExamLogID={2}&Token={3}' onClick=\"return confirm('确定要删除此考生吗？');\">删除</a>", nRandExamReplyLogID, nCurrentPage, RandExamLogID, EvviTro.prg.GetActionToken(this));
            strLinks += String.Format("&nbsp;<a href='Admin_RandExamLog_User.aspx?Action=retest&RandExamReplyLogID={0}&page={1}&RandExamLogID={2}&Token={3}' onClick=\"return confirm('确定要让此考生重新考试吗？');\">重新考试</a>", nRandExamReplyLogID, nCurrentPage, RandExamLogID, EvviTro.prg.GetActionToken(this));
            if (Convert.ToBoolean(dr["IsReplyEnd"].ToString()))
            {
                // The answer-view, manual-grading and export links work only for finished replies.
                // For unfinished ones they are inert anchors that show an alert.
                strLinks += String.Format("&nbsp;<a href='Admin_RandExamLog_UserReply.aspx?RandExamReplyLogID={0}&RandExamLogID={1}'>答题情况</a><br />", nRandExamReplyLogID, ViewState["RandExamLogID"].ToString());
            }
            else
            {
                strLinks += "&nbsp;<a href='#' onClick=\"alert('考生交卷后才能察看其答题情况！');\">答题情况</a><br />";
            }

            if (Convert.ToBoolean(dr["IsReplyEnd"].ToString()))
            {
                strLinks += String.Format("<a href='Admin_RandExamLog_UserGrade.aspx?RandExamReplyLogID={0}&RandExamLogID={1}'>手工阅卷</a>", nRandExamReplyLogID, ViewState["RandExamLogID"].ToString());
            }
            else
            {
                strLinks += "<a href='#' onClick=\"alert('考生交卷后才能进行手工阅卷！');\">手工阅卷</a>";
            }

            if (Convert.ToBoolean(dr["IsReplyEnd"].ToString()))
            {
                strLinks += String.Format("&nbsp;<a href='Admin_ExamLog_ShowTest.aspx?RandExamReplyLogID={0}&RandExamLogID={1}'>导出试卷</a>", nRandExamReplyLogID, ViewState["RandExamLogID"].ToString());
            }
            else
            {
                strLinks += "&nbsp;<a href='#' onClick=\"alert('考生交卷后才能进行导出试卷！');\">导出试卷</a>";
            }

            xCell11.InnerHtml = strLinks;
            xCell11.Align = "left";
            xRow.Cells.Add(xCell11);
            tblTest.Rows.Add(xRow);
        }
    }

    /// <summary>
    /// Resets the comma-separated replies chosen for a retest. In one transaction it clears each
    /// reply's stored answers through ExamLogdb and blanks the row's times, IPs and scores. It then
    /// sets IsReplyEnd back to 'FALSE' so the examinee can sit the exam again.
    /// </summary>
    private void ReTestSeletUser(string RandExamReplyLogIDs)
    {
        //执行重新考试操作

        int nRandExamLogID = int.Parse(ViewState["RandExamLogID"].ToString());
        string strRandExamReplyLogIDs = RandExamReplyLogIDs;
        // The ids come from GetSelectRandExamReplyLogIDs, for example "5,9". Each piece goes
        // through int.Parse before it reaches SQL.
        string[] strResultUserID = strRandExamReplyLogIDs.Split(',');

        #region 事务
        SQLiteConnection conn = EvviTro.Userdb.CreateConnection();
        conn.Open();
        // The command is tied to this connection, and its UPDATE statements run inside this
        // transaction.
        SQLiteTransaction trans = conn.BeginTransaction();
        SQLiteCommand command = new SQLiteCommand();
        command.Connection = conn;
        try
        {
            foreach (string strRandExamReplyLogID in strResultUserID)
            {
                int nRandExamReplyLogID = int.Parse(strRandExamReplyLogID);
                
                //删除答题记录
                ExamLogdb.DelRandExamReplyDetailLog(nRandExamLogID, nRandExamReplyLogID);
                ExamLogdb.DelRandExamLogTest(nRandExamLogID, nRandExamReplyLogID);

                string strDeleteSQL = String.Format("UPDATE RandExamReplyLog SET LoginIP='', UserLoginIP='', ReplyStartTime='', ReplyEndTime='', UserScore=0,TestNum=0,Score=0, ReplyDate=='', NOExamReason='', IsReplyEnd='FALSE' WHERE RandExamReplyLogID={0}", nRandExamReplyLogID);

                command.CommandText = strDeleteSQL;
                command.ExecuteNonQuery();
            }
            // The operation log is written only after a successful commit. A failure on any id
            // rolls back every UPDATE and rethrows.
            trans.Commit();
            //记录操作日志
            EvviTro.prg.AddOperateLog(this.Page, "重新考试，试卷ID："+nRandExamLogID.ToString()+"；答题记录ID："+RandExamReplyLogIDs, "删除对应的答题记录和答题详细记录");
        }
        catch (Exception ex)
        {
            trans.Rollback();
            throw ex;
        }
        finally
        {
            conn.Close();
        }
        #endregion
    }

    /// <summary>
    /// Same reset as ReTestSeletUser, but the ids come from every reply row of the given exam. They
    /// are read before the transaction opens.
    /// </summary>
    private void ReTestAllUser(int RandExamLogID)
    {
        //重新考试该随机试卷下的所有用户
        string strSQL = "SELECT RandExamReplyLogID FROM RandExamReplyLog WHERE RandExamLogID={0}";
        strSQL = String.Format(strSQL, RandExamLogID);

        DataTable dt = EvviTro.Userdb.CreateDataTable(strSQL);

        #region 事务
        SQLiteConnection conn = EvviTro.Userdb.CreateConnection();
        conn.Open();
        SQLiteTransaction trans = conn.BeginTransaction();
        SQLiteCommand command = new SQLiteCommand();
        command.Connection = conn;
        try
        {
            int nRandExamReplyLogID;
            foreach (DataRow dr in dt.Rows)
            {
                nRandExamReplyLogID= int.Parse(dr["RandExamReplyLogID"].ToString());
                
                //删除答题记录
                ExamLogdb.DelRandExamReplyDetailLog(RandExamLogID, nRandExamReplyLogID);
                ExamLogdb.DelRandExamLogTest(RandExamLogID, nRandExamReplyLogID);

                string strDeleteSQL = String.Format("UPDATE RandExamReplyLog SET LoginIP='', UserLoginIP='', ReplyStartTime='', ReplyEndTime='', UserScore=0,TestNum=0,Score=0, ReplyDate=='', NOExamReason='', IsReplyEnd='FALSE' WHERE RandExamReplyLogID={0}", nRandExamReplyLogID);

                command.CommandText = strDeleteSQL;
                command.ExecuteNonQuery();
            }
            // Commit covers the UPDATE of every reply. An exception at any row rolls them all
            // back.
            trans.Commit();
            //记录操作日志
            EvviTro.prg.AddOperateLog(this.Page, "重新考试，试卷ID："+RandExamLogID.ToString(), "删除对应的答题记录和答题详细记录");
        }
        catch (Exception ex)
        {
            trans.Rollback();
            throw ex;
        }
        finally
        {
            conn.Close();
        }
        #endregion
    }

    /// <summary>
    /// Single-row retest used by the "retest" link. Unlike the batch versions it opens no
    /// transaction, so the one UPDATE commits on its own.
    /// </summary>
    private void ReTestOneUser(int RandExamReplyLogID)
    {
        #region 事务
        SQLiteConnection conn = EvviTro.Userdb.CreateConnection();
        conn.Open();
        SQLiteCommand command = new SQLiteCommand();
        command.Connection = conn;
        try
        {
            int nRandExamLogID = int.Parse(ViewState["RandExamLogID"].ToString());
            //删除答题记录
                ExamLogdb.DelRandExamReplyDetailLog(nRandExamLogID, RandExamReplyLogID);
                ExamLogdb.DelRandExamLogTest(nRandExamLogID, RandExamReplyLogID);

                // Clears timing, IPs and scores and marks the reply unfinished. The row stays in
                // place, so the examinee remains on the list.
                string strDeleteSQL = String.Format("UPDATE RandExamReplyLog SET LoginIP='', UserLoginIP='', ReplyStartTime='', ReplyEndTime='', UserScore=0,TestNum=0,Score=0, ReplyDate=='', NOExamReason='', IsReplyEnd='FALSE' WHERE RandExamReplyLogID={0}", RandExamReplyLogID);

                command.CommandText = strDeleteSQL;
                command.ExecuteNonQuery();
            
            //记录操作日志
            EvviTro.prg.AddOperateLog(this.Page, "重新考试，试卷ID："+nRandExamLogID.ToString()+"；答题记录ID："+RandExamReplyLogID.ToString(), "删除对应的答题记录和答题详细记录");
        }
        catch (Exception ex)
        {
            throw ex;
        }
        finally
        {
            conn.Close();
        }
        #endregion
    }
    /// <summary>
    /// Single-row delete used by the "del" link. It removes the reply's answer data through
    /// ExamLogdb and then deletes the RandExamReplyLog row itself, without a transaction.
    /// </summary>
    private void DelOneUser(int RandExamReplyLogID)
    {
        #region 事务
        SQLiteConnection conn = EvviTro.Userdb.CreateConnection();
        conn.Open();
        SQLiteCommand command = new SQLiteCommand();
        command.Connection = conn;
        try
        {
            int nRandExamLogID = int.Parse(ViewState["RandExamLogID"].ToString());
            //删除答题记录
                ExamLogdb.DelRandExamReplyDetailLog(nRandExamLogID, RandExamReplyLogID);
                ExamLogdb.DelRandExamLogTest(nRandExamLogID, RandExamReplyLogID);

                string strDeleteSQL = String.Format("DELETE FROM RandExamReplyLog WHERE RandExamReplyLogID={0}", RandExamReplyLogID);

                command.CommandText = strDeleteSQL;
                command.ExecuteNonQuery();

            //记录操作日志
            EvviTro.prg.AddOperateLog(this.Page, "删除随机试卷的所有考生，试卷ID：" + nRandExamLogID.ToString() + "；答题记录ID：" + RandExamReplyLogID.ToString(), "删除对应的答题记录和答题详细记录");
        }
        catch (Exception ex)
        {
            throw ex;
        }
        finally
        {
            conn.Close();
        }
        #endregion
    }
    /// <summary>
    /// Deletes the selected replies and their answer data. The row DELETEs share one transaction
    /// that commits only if every id succeeds.
    /// </summary>
    private void DelSeletUser(string RandExamReplyLogIDs)
    {
        //删除客户端选择的用户
        int nRandExamLogID=int.Parse(ViewState["RandExamLogID"].ToString());
        string strRandExamReplyLogIDs=RandExamReplyLogIDs;
        string[] strResultUserID =strRandExamReplyLogIDs.Split(',');

        #region 事务
        SQLiteConnection conn = EvviTro.Userdb.CreateConnection();
        conn.Open();
        SQLiteTransaction trans = conn.BeginTransaction();
        SQLiteCommand command = new SQLiteCommand();
        command.Connection = conn;
        try
        {
            foreach (string strRandExamReplyLogID in strResultUserID)
            {
                // A blank or non-numeric piece throws here. The catch then rolls back deletes
                // already issued in this call.
                int nRandExamReplyLogID = int.Parse(strRandExamReplyLogID);
                //删除答题记录
                
                    ExamLogdb.DelRandExamReplyDetailLog(nRandExamLogID, nRandExamReplyLogID);
                    ExamLogdb.DelRandExamLogTest(nRandExamLogID, nRandExamReplyLogID);

                    string strDeleteSQL = String.Format("DELETE FROM RandExamReplyLog WHERE RandExamReplyLogID={0}", nRandExamReplyLogID);

                    command.CommandText = strDeleteSQL;
                    command.ExecuteNonQuery();
            }
            trans.Commit();
            //记录操作日志
            EvviTro.prg.AddOperateLog(this.Page, "删除随机试卷的考生，试卷ID：" + nRandExamLogID.ToString() + "；答题记录ID：" + RandExamReplyLogIDs, "删除对应的答题记录和答题详细记录");
        }
        catch (Exception ex)
        {
            trans.Rollback();
            throw ex;
        }
        finally
        {
            conn.Close();
        }
        #endregion
    }

    /// <summary>
    /// Removes every reply for the exam, then redraws the now-empty table.
    /// </summary>
    protected void btnDelAllUser_Click(object sender, EventArgs e)
    {
        //删除该随机试卷下的所有用户
        int nRandExamLogID = int.Parse(ViewState["RandExamLogID"].ToString());

        DelAllUser(nRandExamLogID);
        CreatePage(nRandExamLogID);
    }

    /// <summary>
    /// Resets every reply for the exam for a retest, then redraws the table so each row shows as
    /// unfinished.
    /// </summary>
    protected void btnReTestAll_Click(object sender, EventArgs e)
    {
        //重新考试该随机试卷下的所有用户
        int nRandExamLogID = int.Parse(ViewState["RandExamLogID"].ToString());

        ReTestAllUser(nRandExamLogID);
        CreatePage(nRandExamLogID);
    }

    /// <summary>
    /// Collects all reply ids for the exam first. It then deletes each one's answer data and row in
    /// one transaction.
    /// </summary>
    private void DelAllUser(int RandExamLogID)
    {
        //删除该随机试卷下的所有用户
        string strSQL = "SELECT RandExamReplyLogID FROM RandExamReplyLog WHERE RandExamLogID={0}";
        strSQL = String.Format(strSQL, RandExamLogID);

        DataTable dt = EvviTro.Userdb.CreateDataTable(strSQL);

        #region 事务
        SQLiteConnection conn = EvviTro.Userdb.CreateConnection();
        conn.Open();
        SQLiteTransaction trans = conn.BeginTransaction();
        SQLiteCommand command = new SQLiteCommand();
        command.Connection = conn;
        try
        {
            int nRandExamReplyLogID;
            foreach (DataRow dr in dt.Rows)
            {
                nRandExamReplyLogID= int.Parse(dr["RandExamReplyLogID"].ToString());
                //删除答题记录
                ExamLogdb.DelRandExamReplyDetailLog(RandExamLogID,nRandExamReplyLogID);
                ExamLogdb.DelRandExamLogTest(RandExamLogID, nRandExamReplyLogID); 

                string strDeleteSQL = String.Format("DELETE FROM RandExamReplyLog WHERE RandExamReplyLogID={0}", nRandExamReplyLogID);

                command.CommandText = strDeleteSQL;
                command.ExecuteNonQuery();
            }
            trans.Commit();
            //记录操作日志
            EvviTro.prg.AddOperateLog(this.Page, "删除随机试卷的所有考生，试卷ID："+RandExamLogID.ToString(), "删除对应的答题记录和答题详细记录");
        }
        catch (Exception ex)
        {
            trans.Rollback();
            throw ex;
        }
        finally
        {
            conn.Close();
        }
        #endregion
    }

    /// <summary>
    /// Returns the reply ids of the checked boxes as a comma-separated string. Only checked
    /// checkboxes are posted, so unchecked rows never appear. The result is empty when nothing is
    /// checked.
    /// </summary>
    private string GetSelectRandExamReplyLogIDs()
    {
        //获取用户所选择的RandExamReplyLogID
        int KeyCount = Request.Form.Keys.Count;
        string strKeys = "";
        string strResult = "";

        for (int i = 0; i < KeyCount; i++)
        {
            strKeys = Request.Form.Keys[i].ToString().Trim();
            // Matches on a substring, so the key still matches when ASP.NET adds a
            // naming-container prefix to the checkbox name.
            if (strKeys.IndexOf("RandExamReplyLogID") != -1)
            {
                string strID = Request.Form[i].ToString().Trim();
                strResult = strResult + strID + ",";
            }
        }

        if (strResult != "")
        {
            // Drops the trailing comma left by the loop. Example: "5,9," becomes "5,9".
            if (strResult[strResult.Length - 1] == ',')
            {
                strResult = strResult.Substring(0, strResult.Length - 1);
            }
        }

        return strResult;
    }

    /// <summary>
    /// 批量删除/重新考试
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void btnDelUser_Click(object sender, EventArgs e)
    {
        // An empty selection skips both operations, and the table is simply redrawn.
        string RandExamReplyLogIDs = GetSelectRandExamReplyLogIDs();

        if (RandExamReplyLogIDs != "")
        {
            // Index 0 of the radio list means delete. Any other selection means retest.
            if (rblAction.SelectedIndex == 0)
            {
                DelSeletUser(RandExamReplyLogIDs);
            }
            else
            {
                ReTestSeletUser(RandExamReplyLogIDs);
            }
        }

        int nRandExamLogID = int.Parse(ViewState["RandExamLogID"].ToString());
        CreatePage(nRandExamLogID);
    }

    protected void btnAdd_Click(object sender, EventArgs e)
    {
        //增加学员进行补考
        int nRandExamLogID = int.Parse(ViewState["RandExamLogID"].ToString());
        // Sends the admin to the page for adding examinees to this exam, passing the exam id
        // along.
        Response.Redirect(String.Format("Admin_RandExamLog_UserAdd.aspx?RandExamLogID={0}",nRandExamLogID));
    }

    #region 导出试卷
    /// <summary>
    /// Exports one HTML-content .doc per finished reply into an Export folder beside the page. It
    /// zips that folder into a file named after the exam, then sends the zip for download.
    /// Unfinished replies are excluded by the IsReplyEnd='TRUE' filter.
    /// </summary>
    protected void btnExportAll_Click(object sender, EventArgs e)
    {
        //导出全部考生试卷到文件夹Test中，文件名为Test_考生编号_考生姓名
        int nRandExamLogID = int.Parse(ViewState["RandExamLogID"].ToString());

        //得到Test表试卷名字
        string strResultTestSQL = "SELECT A.RandExamReplyLogID,A.UserScore,B.UserNO,B.UserName,C.Office FROM RandExamReplyLog A,TestUser B,Office C WHERE A.UserID=B.UserID AND B.OfficeID=C.OfficeID AND A.IsReplyEnd='TRUE' AND RandExamLogID="+nRandExamLogID;
        DataTable dtResultTest = EvviTro.Userdb.CreateDataTable(strResultTestSQL);
        
        if (dtResultTest.Rows.Count > 0)
        {
            string strTestName = "";
            string strTestSetSQL = "SELECT ExamName FROM RandExamLog WHERE RandExamLogID={0}";
            strTestSetSQL = String.Format(strTestSetSQL, nRandExamLogID);

            DataTable dtTestSet = EvviTro.Userdb.CreateDataTable(strTestSetSQL);
            if (dtTestSet.Rows.Count > 0)
            {
                DataRow drTest = dtTestSet.Rows[0];
                strTestName = drTest["ExamName"].ToString();
            }

            string strCreateTest = "";
            string strNOCreateTest = "";

            //清空Export文件夹
            string strExportPath = Server.MapPath("");

            // Clearing the folder first keeps files from an earlier export out of this archive.
            EvviTro.prg.DeleteFolder(strExportPath + "/Export");

            foreach (DataRow drResultTest in dtResultTest.Rows)
            {
                int intResultLogID = int.Parse(drResultTest["RandExamReplyLogID"].ToString());
                // CreateTest and GetUserAnswer take the current reply from this ViewState entry
                // and from m_ExamTestDbName. Both must be set before CreateTest runs for this
                // reply.
                ViewState["RandExamReplyLogID"] = intResultLogID;

                // Each reply has its own SQLite file named by exam and reply id. Example: exam 7,
                // reply 42 maps ExamMaindb\RandExamLogTest_7_42.db under the site.
                string strTestDBPath = String.Format("ExamMaindb\\RandExamLogTest_{0}_{1}.db", nRandExamLogID, intResultLogID);
                strTestDBPath = System.Web.HttpContext.Current.Server.MapPath(strTestDBPath);
                m_ExamTestDbName = strTestDBPath;

                //创建文件				
                string strUserNO = drResultTest["UserNO"].ToString();
                string strUserName = drResultTest["UserName"].ToString();

                string strTop = String.Format("<br><br><b>编号：<U>&nbsp;{0}&nbsp;</U></b><br>", strUserNO);
                strTop += String.Format("<br><br><b>姓名：<U>&nbsp;{0}&nbsp;</U></b><br>", strUserName);
                strTop += String.Format("<br><br><b>科室：<U>&nbsp;{0}&nbsp;</U></b><br>", drResultTest["Office"].ToString());
                strTop += String.Format("<br><br><b>得分：<U>&nbsp;{0}&nbsp;</U></b><br>", drResultTest["UserScore"].ToString());

                    // File names follow the pattern examName_number_name.doc. Two examinees with
                    // the same number and name would write to the same file.
                    string strFileName = strTestName + "_" + strUserNO + "_" + strUserName + ".doc";

                    // The left column holds the examinee header and the right column the paper
                    // from CreateTest. CreateTest runs before the try below, so an exception while
                    // building a paper leaves the loop instead of being counted as a failed file.
                    string strContentTest = "<table cellpadding='0' cellspacing='0' border='0' width='100%' align=center runat=server><tr><td colspan=2 align='center'><h2>" + strTestName + "</h2><br /></td></tr><tr><td align=left style='width: 15%; vertical-align: top;'><br /><br /><br />" + strTop + "</td><td style='border-left: 1px dashed #000000; padding:20px;'>" + CreateTest() + "</td></tr></table>";
                    Directory.SetCurrentDirectory(strExportPath);
                    if (!Directory.Exists("Export"))
                    {
                        Directory.CreateDirectory("Export");
                    }
                    // Only file creation and writing are guarded. A failure adds the name to the
                    // failure list, and the loop continues with the next reply.
                    try
                    {
                        StreamWriter myFile = File.CreateText(strExportPath + "/Export/" + strFileName);
                        myFile.WriteLine(strContentTest);
                        myFile.Close();
                        strCreateTest += strFileName + "  ";
                    }
                    catch
                    {
                        strNOCreateTest += strFileName + "  ";
                    }
            }

            // No failures: report success and ship the archive. Everything failed: show a message
            // and build no archive. Mixed: list both groups, then still ship the files that were
            // written.
            if (strNOCreateTest == "")
            {
                EvviTro.prg.ShowMSG(this.Page, "所有考生试卷导出成功!");
                ZipClass.Zip(strExportPath + "/Export", strExportPath + "/" + strTestName + ".rar", "");
                EvviTro.prg.FileDownloadAndDelete(strExportPath + "/" + strTestName + ".rar");
            }
            else if (strCreateTest == "")
            {
                EvviTro.prg.ShowMSG(this.Page, "全部导出失败!");
            }
            else
            {
                EvviTro.prg.ShowMSG(this.Page, strCreateTest + "导出成功!\n" + strNOCreateTest + "导出失败!");
                ZipClass.Zip(strExportPath + "/Export", strExportPath + "/" + strTestName + ".rar", "");
                EvviTro.prg.FileDownloadAndDelete(strExportPath + "/" + strTestName + ".rar");
            }
        }
        else
        {
            EvviTro.prg.ShowMSG(this.Page, "没有考生交卷,导出失败!");
        }

        // Redraws the table after the export, whatever the outcome.
        CreatePage(nRandExamLogID);
    }

    /// <summary>
    /// Builds the HTML body of one paper from the per-reply database at m_ExamTestDbName. It walks
    /// the Style rows in Sortid, then Type, order and appends one numbered section per question
    /// type, each holding the questions, the user's answers and the standard answers.
    /// </summary>
    private string CreateTest()
    {
        //创建试卷
        int nRandExamLogID = int.Parse(ViewState["RandExamLogID"].ToString());

        string AllTestIDs = "";

        ExamLogTestdb Examdb = new ExamLogTestdb(m_ExamTestDbName);

        DataTable dt = Examdb.CreateDataTable("SELECT AllTestid FROM AllTest");
        if (dt.Rows.Count > 0)
        {
            foreach (DataRow dr in dt.Rows)
            {
                AllTestIDs = AllTestIDs + dr["AllTestid"].ToString() + ",";
            }
            // The list ends in -1, so it never finishes with a comma when placed in the IN clause
            // of GetStyleTest.
            AllTestIDs = AllTestIDs + AllTestIDs + "-1";
        }

        string strSQL = "SELECT * FROM Style ORDER BY [Sortid],[Type]";
        DataTable dtStyle = Examdb.CreateDataTable(strSQL);
        string Result = "";

        //开始创建综合型试卷
        int sortid = 1;
        foreach (DataRow dr in dtStyle.Rows)
        {
            int TKID = int.Parse(dr["TKID"].ToString());
            
            int Styleid = int.Parse(dr["StyleID"].ToString());
            string ExamTest = dr["Style"].ToString();
            // Appends the question-type suffix only when the style name lacks it.
            if (ExamTest.IndexOf("型题") == -1)
            {
                ExamTest += "型题";
            }

            string ExamExplain = dr["Explain"].ToString();
            string TestCollect = "";
            string Answers = "";

            GetStyleTest(AllTestIDs, Styleid, TKID, ref TestCollect, ref Answers);//取得这种题型的试题题目
            //包括题目编号、试题、答案、解析

            CreateExamLogTest eMainTest = new CreateExamLogTest();

            // Sections are numbered from 1 in display order, converted by GetChineseNum.
            string TestNumber = eMainTest.GetChineseNum(sortid);

            // The first section has no leading line break, so the paper does not start with a
            // blank line.
            if (Result == "")
            {
                Result += String.Format("<b>{0}、{1}</b><br>{2}", TestNumber, ExamExplain, TestCollect);
            }
            else
            {
                Result += String.Format("<br><b>{0}、{1}</b><br>{2}", TestNumber, ExamExplain, TestCollect);
            }
            sortid++;
        }

        Examdb.CloseConnection();

        return Result;
    }

    /// <summary>
    /// Reads the stored reply text for one question from the answer database of the reply named in
    /// ViewState. It depends on btnExportAll_Click having set ViewState["RandExamReplyLogID"].
    /// </summary>
    private string GetUserAnswer(int AllTestid)
    {
        //取得用户此题答案
        string strResult = "";
        string strTestDB = "";
        int nRandExamLogID = int.Parse(ViewState["RandExamLogID"].ToString());
        int nRandExamReplyLogID = int.Parse(ViewState["RandExamReplyLogID"].ToString());
        strTestDB = ExamLogdb.GetRandExamDbName(nRandExamLogID,nRandExamReplyLogID);
        strResult = String.Format("SELECT [Reply] FROM [RandExamReplyDetailLog] WHERE AllTestid={0}", AllTestid);

        try
        {
            DataTable dtAnswers = ExamLogdb.CreateDataTable(strResult,strTestDB);
            // A question with no reply row makes Rows[0] throw. That exception propagates and ends
            // the export.
            return dtAnswers.Rows[0][0].ToString();
        }
        catch (Exception e)
        {
            throw e;
        }
    }

    /// <summary>
    /// Returns, through refTests, the numbered HTML for every question of one style that appears in
    /// AllTestIDs. The Type of the first row decides the layout for the whole group.
    /// </summary>
    private void GetStyleTest(string AllTestIDs, int Styleid, int TKID, ref string refTests, ref string refAnswers)
    {
        //取得这种题型的试题题目
        string Result="";
        string Answers="";

        string strSQL = "SELECT A.[AllTestID],B.[Type] FROM [AllTest] A INNER JOIN [Style] B ON A.[Styleid]=B.[Styleid] WHERE A.[AllTestID] IN ({0}) AND B.[StyleID]={1} ORDER BY B.[Sortid],B.[StyleID]";
        strSQL = String.Format(strSQL, AllTestIDs, Styleid);

        ExamLogTestdb Examdb = new ExamLogTestdb(m_ExamTestDbName);

        DataTable dt = Examdb.CreateDataTable(strSQL);

        int testSort = 1;
        if (dt.Rows.Count > 0)
        {
            string Stype = dt.Rows[0]["Type"].ToString().Trim();
            // For these two types the standard answer goes on its own line. For the others it
            // follows the user's answer on the same line after two spaces.
            if (Stype == "TKTEST" || Stype == "JDTEST")
            {
                foreach (DataRow dr in dt.Rows)
                {
                    int AllTestid = int.Parse(dr["AllTestID"].ToString());
                    string Test = "";
                    string Answer = "";

                    GetOneTest(TKID, Stype, AllTestid, ref Test, ref Answer);//按题取题目
                    //包括题目编号、试题、答案、解析

                    if (testSort == 1)
                    {
                        // Only the first question skips the leading line break, which avoids a
                        // blank line at the top of each section.
                        Result += String.Format("{0}．{1}", testSort, Test);
                        Result += String.Format("<br><font color='#33CC00'><B>用户答案：</B>{0}</font>", GetUserAnswer(AllTestid));
                        Result += String.Format("<br><font color='gray'><B>标准答案：</B>{0}</font><br />", Answer);
                    }
                    else
                    {
                        Result += "<br>" + String.Format("{0}．{1}", testSort, Test);
                        Result += String.Format("<br><font color='#33CC00'><B>用户答案：</B>{0}</font>", GetUserAnswer(AllTestid));
                        Result += String.Format("<br><font color='gray'><B>标准答案：</B>{0}</font><br />", Answer);
                    }
                    testSort++;
                }
            }
            else
            {
                foreach (DataRow dr in dt.Rows)
                {
                    int AllTestid = int.Parse(dr["AllTestID"].ToString());
                    string Test = "";
                    string Answer = "";

                    GetOneTest(TKID, Stype, AllTestid, ref Test, ref Answer);//按题取题目
                    //包括题目编号、试题、解析

                    if (testSort == 1)
                    {
                        Result += String.Format("{0}．{1}", testSort, Test);
                        Result += String.Format("<br><font color='#33CC00'><B>用户答案：</B>{0}</font>", GetUserAnswer(AllTestid));
                        Result += String.Format("<font color='gray'>&nbsp;&nbsp;<B>标准答案：</B>{0}</font><br />", Answer);
                    }
                    else
                    {
                        Result += "<br>" + String.Format("{0}．{1}", testSort, Test);
                        Result += String.Format("<br><font color='#33CC00'><B>用户答案：</B>{0}</font>", GetUserAnswer(AllTestid));
                        Result += String.Format("<font color='gray'>&nbsp;&nbsp;<B>标准答案：</B>{0}</font><br />", Answer);
                    }
                    testSort++;
                }
            }
        }

        // Each helper opens its own ExamLogTestdb on the same file and closes it before returning.
        Examdb.CloseConnection();

        //返回
        refTests = Result;
        refAnswers = Answers;
    }

    /// <summary>
    /// Fetches the question text and standard answer for one item. It dispatches on the style type
    /// to the matching CreateExamLogTest method, which fills both ref strings.
    /// </summary>
    private void GetOneTest(int TKID, string StyleType, int AllTestid, ref string refTest, ref string refAnswer)
    {
        //按题取题目
        CreateExamLogTest ct = new CreateExamLogTest(m_ExamTestDbName);
        ExamLogTestdb Examdb = new ExamLogTestdb(m_ExamTestDbName);
        //传入的TKID不起作用，这里必须重新取TKID
        string strALLTest = "SELECT TKID FROM AllTest WHERE AllTestid = {0}";
        strALLTest = String.Format(strALLTest, AllTestid);
        DataTable dtATKID = Examdb.CreateDataTable(strALLTest);
        // Rows[0] throws if the item id is not in AllTest.
        TKID = int.Parse(dtATKID.Rows[0]["TKID"].ToString());
        Examdb.CloseConnection();
        switch (StyleType)
        {
            case "ATEST":
                //处理A型题
                ct.GetOneATest(AllTestid, TKID, ref refTest, ref refAnswer);
                break;
            case "XTEST":
                //处理X型题
                ct.GetOneXTest(AllTestid, TKID, ref refTest, ref refAnswer);
                break;
            case "BTEST":
                //处理B型题
                ct.GetOneBTest(AllTestid, TKID, ref refTest, ref refAnswer);
                break;
            case "A3TEST":
                //处理A3/A4题
                ct.GetOneA3Test(AllTestid, TKID, ref refTest, ref refAnswer);
                break;
            case "JDTEST":
                ct.GetOneJDTest(AllTestid, TKID, ref refTest, ref refAnswer);
                break;
            case "TKTEST":
                ct.GetOneTKTest(AllTestid, TKID, ref refTest, ref refAnswer);
                break;
            case "PDTEST":
                ct.GetOnePDTest(AllTestid, TKID, ref refTest, ref refAnswer);
                break;
            default:
                // Any style type outside the seven handled ones throws, which stops the whole
                // export.
                throw new Exception(String.Format("题型[{0}]暂无处理方式，请与作者联系！", StyleType));
        }
    }
    #endregion

    #region 查找
    /// <summary>
    /// Setting the flag switches CreatePage into filtered mode. It stays in ViewState, so later
    /// postbacks such as a batch delete redraw the filtered list.
    /// </summary>
    protected void btnFind_Click(object sender, EventArgs e)
    {
        ViewState["search"] = "true";
        int nRandExamLogID = int.Parse(ViewState["RandExamLogID"].ToString());
        CreatePage(nRandExamLogID);
    }

    /// <summary>
    /// Redirecting starts a fresh GET with empty ViewState. That clears the search flag and returns
    /// to the paged list.
    /// </summary>
    protected void btnShowAll_Click(object sender, EventArgs e)
    {
        //显示全部数据
        int nRandExamLogID = int.Parse(ViewState["RandExamLogID"].ToString());
            string strURL = String.Format("Admin_RandExamLog_User.aspx?RandExamLogID={0}", nRandExamLogID);
            Response.Redirect(strURL);
    }

    /// <summary>
    /// Builds a WHERE clause from the filter values, each matched with LIKE %value%. Empty text
    /// boxes and list items reading "全部" are left out. Double quotes inside a value are doubled
    /// because the pattern sits in a double-quoted literal.
    /// </summary>
    private string GetWhere(string UserNO, string UserName, string Duty, string Office, string UserKind)
    {
        string Result = "";
        if (UserNO != "")
        {
            Result += String.Format(" A.UserNO LIKE \"%{0}%\" AND ", UserNO.Replace("\"", "\"\""));
        }
        if (UserName != "")
        {
            Result += String.Format(" A.UserName LIKE \"%{0}%\" AND ", UserName.Replace("\"", "\"\""));
        }
        if (Duty != "全部")
        {
            Result += String.Format(" Duty LIKE \"%{0}%\" AND ", Duty.Replace("\"", "\"\""));
        }
        if (Office != "全部")
        {
            Result += String.Format(" Office LIKE \"%{0}%\" AND ", Office.Replace("\"", "\"\""));
        }
        if (UserKind != "全部")
        {
            Result += String.Format(" UserKind LIKE \"%{0}%\" AND ", UserKind.Replace("\"", "\"\""));
        }
        if (Result != "")
        {
            // Each condition ends in " AND ", and Remove strips those last five characters.
            // Example: only UserNO "12" yields " WHERE  A.UserNO LIKE "%12%"".
            Result = " WHERE " + Result.Remove(Result.Length - 5);
        }
        return Result;
    }

    /// <summary>
    /// Fills the duty filter. The first item is the "all" entry with value -1, and GetWhere
    /// recognises it by its text.
    /// </summary>
    private void AddDutyItems()
    {
        //显示职务
        ddlDuty.Items.Clear();
        ddlDuty.Items.Add(new ListItem("全部", "-1"));

        string strSQL = " SELECT * FROM Duty";
        DataTable dt = EvviTro.Userdb.CreateDataTable(strSQL);

        if (dt.Rows.Count > 0)
        {
            string DutyID;
            string Duty;

            foreach (DataRow dr in dt.Rows)
            {
                DutyID = dr["DutyID"].ToString();
                Duty = dr["Duty"].ToString();
                ddlDuty.Items.Add(new ListItem(Duty, DutyID));
            }
        }
    }

    /// <summary>
    /// Fills the office filter the same way: the "all" entry with value -1 first, then one item per
    /// Office row with its id as the value.
    /// </summary>
    private void AddOfficeItems()
    {
        //显示科室
        ddlOffice.Items.Clear();
        ddlOffice.Items.Add(new ListItem("全部", "-1"));

        string strSQL = " SELECT * FROM Office";
        DataTable dt = EvviTro.Userdb.CreateDataTable(strSQL);

        if (dt.Rows.Count > 0)
        {
            string OfficeID;
            string Office;

            foreach (DataRow dr in dt.Rows)
            {
                OfficeID = dr["OfficeID"].ToString();
                Office = dr["Office"].ToString();
                ddlOffice.Items.Add(new ListItem(Office, OfficeID));
            }
        }
    }

    /// <summary>
    /// Fills the user-kind filter the same way: the "all" entry with value -1 first, then one item
    /// per UserKind row.
    /// </summary>
    private void AddUserKindItems()
    {
        //显示职区分
        ddlUserKind.Items.Clear();
        ddlUserKind.Items.Add(new ListItem("全部", "-1"));

        string strSQL = " SELECT * FROM UserKind";
        DataTable dt = EvviTro.Userdb.CreateDataTable(strSQL);

        if (dt.Rows.Count > 0)
        {
            string UserKindID;
            string UserKind;

            foreach (DataRow dr in dt.Rows)
            {
                UserKindID = dr["UserKindID"].ToString();
                UserKind = dr["UserKind"].ToString();
                ddlUserKind.Items.Add(new ListItem(UserKind, UserKindID));
            }
        }
    }


    #endregion
}
