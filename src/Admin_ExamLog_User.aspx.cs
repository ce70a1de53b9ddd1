/*
 * Lists the answer records (ExamReplyLog rows) of one exam for an administrator. Page_Load reads
 * the exam id from the ExamLogID query parameter and keeps it in ViewState, and every later
 * handler reads it back from there. On the first request it fills the three filter drop-downs and
 * runs any single-record del or retest action named in the query string. It then calls CreatePage,
 * which renders either a 20-row page of all records or the filtered search results into tblTest.
 * Button handlers delete or reset the selected records, or all of them, and then render the table
 * again. Export builds one paper per submitted candidate through CreateTest, GetStyleTest and
 * GetOneTest, which share m_ExamTestDbName and the ExamReplyLogID stored in ViewState, then zips
 * the files for download.
 */
using System;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Xml.Linq;
using EvviTro;  // access EvviTro.prg和EvviTro.Userdb

public class Admin_ExamLog_User : System.Web.UI.Page
{
    /// <summary>
    /// Controls bound to the page markup. tblTest's first four rows are not created by this code,
    /// and ClearTable keeps them when it removes data rows.
    /// </summary>
    protected Label lblExamName;
    protected HtmlTable tblTest;
    protected Literal lt_MultiPage;
    protected RadioButtonList rblAction;
    protected Button btnDelUser;
    protected Button btnExportAll;
    protected Button btnDelAllUser;
    protected Button btnReTestAll;
    protected Button btnAdd;
    protected TextBox txbUserNO;
    protected TextBox txbUserName;
    protected DropDownList ddlDuty;
    protected DropDownList ddlOffice;
    protected DropDownList ddlUserKind;
    protected Button btnFind;
    protected Button btnShowAll;
    protected HtmlForm form1;

    // 物理路径到试卷虚拟试卷显示Db数据库
    private string m_ExamTestDbName;

    /// <summary>
    /// All setup runs only on the first request; postbacks skip it, so handlers must call
    /// CreatePage themselves. The order matters: the exam id is checked and the exam is confirmed
    /// to exist before any action runs, and CreatePage runs last so the table shows the effect of a
    /// deletion or reset made in this same request.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        // Called before any query parameter is read or any query is run.
        Admin_CheckLogin.CheckLogin(this);
        if (!IsPostBack)
        {

            // 获取传递过来的ExamLogID参数
            if (Request.QueryString["ExamLogID"] != null)
            {
                // Stored as text. Every later use parses it again with int.Parse, so a non-numeric
                // value throws at the first parse, in the SELECT just below.
                this.ViewState["ExamLogID"] = Request.QueryString["ExamLogID"].ToString().Trim();
            }
            else
            {
                prg.WriteMSG(this.Page, "必须要有ExamLogID参数！");
                // Response.End ends the request here, so no code below runs without an exam id.
                Response.End();
            }

            // 查找试卷信息
            string selSql = String.Format("SELECT ExamName FROM ExamLog WHERE ExamLogID={0}", int.Parse(this.ViewState["ExamLogID"].ToString()));
            DataTable dt1 = Userdb.CreateDataTable(selSql);
            // No matching row means the exam does not exist; the request ends with a message
            // instead of rendering an empty list.
            if (dt1.Rows.Count > 0)
                this.lblExamName.Text = dt1.Rows[0]["ExamName"].ToString() + "　　用户列表";
            else
            {
                prg.WriteMSG(this.Page, String.Format("表ExamLog没有ExamLogID={0}的数据，可能已经被删除，请检查！",
                     this.ViewState["ExamLogID"].ToString()));
                Response.End();
            }

            // 载入下拉菜单数据
            this.AddDutyItems();
            this.AddOfficeItems();
            this.AddUserKindItems();

            int examloginfo = int.Parse(this.ViewState["ExamLogID"].ToString());

            // 获取传递过来的 action 参数
            if (Request.QueryString["Action"] != null)
            {
                // The value is lowercased and trimmed, so Action=Del and Action=DEL both match.
                // Any other value reaches the default case and throws.
                string action = Request.QueryString["Action"].ToLower().Trim();

                // -1 remains only when the ExamReplyLogID parameter is missing, and in that case
                // Response.End stops the request before the switch.
                int ExamReplyLogID = -1;
                if (action == "del" || action == "retest")
                {
                    // Both changing actions require the Token parameter to equal
                    // prg.GetActionToken(this), the same value CreatePage writes into each row's
                    // links. A stale or missing token ends the request before anything is changed.
                    if (Request.QueryString["Token"] != prg.GetActionToken(this))
                    {
                        prg.WriteMSG(this.Page, "操作链接已失效，请刷新页面后重试！");
                        Response.End();
                    }
                    if (Request.QueryString["ExamReplyLogID"] != null)
                    {
                        // int.Parse throws on a non-numeric id, before any record is touched.
                        ExamReplyLogID = int.Parse(Request.QueryString["ExamReplyLogID"].ToString());
                    }
                    else
                    {
                        prg.WriteMSG(this.Page, "进行删除考生、重新考试操作必须要有ExamReplyLogID参数！");
                        Response.End();
                    }
                }

                switch (action)
                {
                    case "del":
                        // 删除指定未交卷的考生
                        this.DelOneUser(ExamReplyLogID);
                        break;
                    case "retest":
                        // 让指定考生重新考试
                        this.ReTestOneUser(ExamReplyLogID);
                        break;
                    default:
                        // Reached by any action other than del or retest; those values skip the
                        // token and id checks above.
                        throw new Exception(String.Format("没有对{0}参数的操作方法", action));
                }
            }

            int mExamLogID = int.Parse(this.ViewState["ExamLogID"].ToString());
            this.CreatePage(mExamLogID);
        }
    }

    //清空Table的数据
    private void ClearTable()
    {
        // 当Table中行多于4行时，就是有数据时才清除
        if (this.tblTest.Rows.Count > 4)
        {
            // Removes rows from the last one down to index 4, so the remaining indexes stay valid
            // while rows are removed. Example: with 10 rows it removes indexes 9 down to 4 and
            // leaves rows 0–3.
            for (int i = tblTest.Rows.Count - 1; i > 3; i--)
            {
                HtmlTableRow htr = this.tblTest.Rows[i];
                this.tblTest.Rows.Remove(htr);
            }
        }
    }

    //创建试题的显示.
    private void CreatePage(int ExamLogID)
    {
        // Clearing first lets CreatePage be called again in the same request without adding a
        // second set of rows.
        this.ClearTable();

        string sqlstr;
        // Page is the 1-based page number. It also goes into each row's del and retest links, so
        // after the action Page_Load shows the same page again. The search branch leaves it at 1.
        int Page = 1;

        // ViewState["search"] is set only by btnFind_Click. btnShowAll_Click redirects to a new
        // GET, which starts with empty view state and so returns to paging mode.
        if (this.ViewState["search"] == null)
        {
            sqlstr = "SELECT count(*) FROM ExamReplyLog WHERE ExamLogID={0}";
            sqlstr = String.Format(sqlstr, ExamLogID);
            DataTable dt0 = Userdb.CreateDataTable(sqlstr);
            DataRow dr0 = dt0.Rows[0];
            // The total record count for this exam; MultiPage uses it to build the pager.
            int RecorCount = int.Parse(dr0[0].ToString());

            if (Request.QueryString["page"] != null)
            {
                // Convert.ToInt32 throws on a non-numeric page value. No range check is made here.
                Page = Convert.ToInt32(Request.QueryString["page"].ToString());
            }

            int PageSize = 20;
            // The URL ends with '&', so another query parameter can be appended to it directly.
            string Url = "Admin_ExamLog_User.aspx?ExamLogID={0}&";
            Url = String.Format(Url, ExamLogID);

            string pOfSqlWhere = "", pOfOrderBy = "", pDescription = "";
            int ZJPageCount;
            // The pager markup goes into lt_MultiPage. ZJPageCount is received from the call but
            // is not used in this method.
            lt_MultiPage.Text = prg.MultiPage(RecorCount, PageSize, Page,
                    Url,
                    pOfSqlWhere, pOfOrderBy, pDescription,
                out ZJPageCount);


            // SQlite cann't use TOP Clause !!  SQlite不支持TOP，但可以使用Limit进行限制记录数
            if (Page == 1)
            {
                sqlstr = "SELECT ExamReplyLogID, UserNo,UserName, LoginIP, UserLoginIP, ReplyStartTime, ReplyEndTime, UserScore, NOExamReason, IsReplyEnd FROM ExamReplyLog WHERE ExamLogID={0} Limit {1}";
                sqlstr = String.Format(sqlstr, ExamLogID, PageSize);
            }
            else
            {
                sqlstr = "SELECT ExamReplyLogID,UserNo,UserName, LoginIP, UserLoginIP, ReplyStartTime, ReplyEndTime, UserScore,  NOExamReason, IsReplyEnd FROM ExamReplyLog WHERE ExamLogID={0} LIMIT {1} OFFSET {2}";
                int SkipEndIndex = PageSize * (Page - 1);
                sqlstr = String.Format(sqlstr, ExamLogID, PageSize, SkipEndIndex);
            }


        }
        else    // 查询后的数据
        {
            // The filters use the drop-downs' display text, not their values, because GetWhere
            // matches names with LIKE and recognises the all item by its text.
            string sUserNO = this.txbUserNO.Text.Trim();
            string sUserName = this.txbUserName.Text.Trim();
            string sDuty = this.ddlDuty.SelectedItem.Text;
            string sOffice = this.ddlOffice.SelectedItem.Text;
            string sUserKind = this.ddlUserKind.SelectedItem.Text;

            // 获取Where条件
            string sWhere = GetWhere(sUserNO, sUserName, sDuty, sOffice, sUserKind);

            // 查询符合条件的记录数目
            string selectSql = "SELECT count(*) FROM TestUser A INNER JOIN UserKind B ON A.[UserKindID]=B.[UserKindID] INNER JOIN [Office] C ON A.[OfficeID]=C.[OfficeID] INNER JOIN [Duty] D ON A.[DutyID]=D.[DutyID] {0} AND UserID IN (SELECT UserID FROM ExamReplyLog WHERE ExamLogID={1})";
            // Counts TestUser rows that match the filters and have an answer record in this exam.
            // The joins make the Duty, Office and UserKind names available to the conditions
            // GetWhere builds.
            selectSql = String.Format(selectSql, sWhere, ExamLogID);
            DataTable dt1 = Userdb.CreateDataTable(selectSql);
            DataRow dr1 = dt1.Rows[0];
            int iRecordCount = Convert.ToInt32(dr1[0].ToString());

            // 创建查询记录数说明
            string sMsg = "查询到{0}条符合条件的数据";
            sMsg = String.Format(sMsg, iRecordCount);
            // In search mode the pager is replaced by this count message, and all matches appear
            // on one page because this query has no LIMIT.
            this.lt_MultiPage.Text = sMsg;

            // 创建查询记录的Sql语句
            sqlstr = "SELECT F.[ExamReplyLogID], F.[UserNO], F.[UserName],F.[LoginIP], F.[UserLoginIP], F.[ReplyStartTime], F.[ReplyEndTime], F.[UserScore],  F.[NOExamReason], F.[IsReplyEnd] FROM [ExamReplyLog] F INNER JOIN [TestUser] A ON F.[UserID]=A.[UserID] INNER JOIN [UserKind] B ON A.[UserKindID]=B.[UserKindID] INNER JOIN [Office] C ON A.[OfficeID]=C.[OfficeID] INNER JOIN [Duty] D ON A.[DutyID]=D.[DutyID] {0} AND F.ExamLogID={1} ORDER BY A.[UserID]";
            // Starts from ExamReplyLog and joins the user tables. It selects the same columns as
            // the paging queries, so the loop below renders either result the same way. Rows are
            // ordered by user id.
            sqlstr = String.Format(sqlstr, sWhere, ExamLogID);
        }

        DataTable dt;
        dt = Userdb.CreateDataTable(sqlstr);

        // Each record becomes one row of ten cells, in this order: checkbox, number, name, user
        // IP, start time, end time, score, submitted flag, reason, action links.
        foreach (DataRow dr in dt.Rows)
        {
            HtmlTableRow trOne = new HtmlTableRow();
            HtmlTableCell td1 = new HtmlTableCell();
            HtmlTableCell td2 = new HtmlTableCell();
            HtmlTableCell td3 = new HtmlTableCell();
            HtmlTableCell td4 = new HtmlTableCell();
            HtmlTableCell td5 = new HtmlTableCell();
            HtmlTableCell td6 = new HtmlTableCell();
            HtmlTableCell td7 = new HtmlTableCell();
            HtmlTableCell td8 = new HtmlTableCell();
            HtmlTableCell td9 = new HtmlTableCell();
            HtmlTableCell td10 = new HtmlTableCell();
            td1.Attributes.Add("class", "forumrow");
            td2.Attributes.Add("class", "forumrow");
            td3.Attributes.Add("class", "forumrow");
            td4.Attributes.Add("class", "forumrow");
            td5.Attributes.Add("class", "forumrow");
            td6.Attributes.Add("class", "forumrow");
            td7.Attributes.Add("class", "forumrow");
            td8.Attributes.Add("class", "forumrow");
            td9.Attributes.Add("class", "forumrow");
            td10.Attributes.Add("class", "forumrow");

            // Checkbox 
            int AllTestid = int.Parse(dr["ExamReplyLogID"].ToString());
            HtmlInputCheckBox cb0 =
                new HtmlInputCheckBox();
            cb0.Value = AllTestid.ToString().Trim();
            // The id contains the text ExamReplyLogID, which is how GetSelectExamReplyLogIDs finds
            // these boxes among the posted form keys; the Value is the id it collects. The browser
            // posts only checked boxes.
            cb0.ID = "cbbExamReplyLogID_" + AllTestid.ToString().Trim();
            cb0.EnableViewState = true;
            td1.Controls.Add(cb0);
            trOne.Cells.Add(td1);

            // 编号
            td2.InnerText = dr["UserNo"].ToString().Trim();
            td2.Align = "center";
            trOne.Cells.Add(td2);

            // 姓名
            td3.InnerText = dr["UserName"].ToString().Trim();
            trOne.Cells.Add(td3);

            // 用户End的 IP
            td4.InnerText = dr["UserLoginIP"].ToString().Trim();
            td4.Align = "center";
            trOne.Cells.Add(td4);

            // ReplyStartTime
            td5.InnerText = dr["ReplyStartTime"].ToString().Trim();
            trOne.Cells.Add(td5);

            // ReplyEndTime
            td6.InnerText = dr["ReplyEndTime"].ToString().Trim();
            trOne.Cells.Add(td6);

            // 得分
            td7.InnerText = dr["UserScore"].ToString().Trim();
            td7.Align = "center";
            trOne.Cells.Add(td7);

            // IsReplyEnd
            if (Convert.ToBoolean(dr["IsReplyEnd"].ToString()) == true)
            {
                // A submitted record shows 是 in red; an unsubmitted one shows plain 否.
                td8.InnerHtml = "<font color=#FF0000>是<font>";
            }
            else
            {
                td8.InnerText = "否";
            }
            td8.Align = "center";
            trOne.Cells.Add(td8);

            // 原因
            td9.InnerText = dr["NOExamReason"].ToString().Trim();
            trOne.Cells.Add(td9);

            // 指定ExamReplyLogID
            string strOperate = String.Format("<a href='Admin_ExamLog_User.aspx?Action=del&ExamReplyLogID={0}&page={1}&ExamLogID={2}&Token={3}' onClick=\"return confirm('确定要删除此考生吗？');\">删除</a>",
             AllTestid, Page, ExamLogID, prg.GetActionToken(this));
            strOperate += String.Format("&nbsp;<a href='Admin_ExamLog_User.aspx?Action=retest&ExamReplyLogID={0}&page={1}&ExamLogID={2}&Token={3}' onClick=\"return confirm('确定要让此考生重新考试吗？');\">重新考试</a>", AllTestid, Page, ExamLogID, prg.GetActionToken(this));

            // The answer-view, manual grading and export links point to their pages only after
            // submission. Before that each link only shows an alert.
            if (Convert.ToBoolean(dr["IsReplyEnd"].ToString()) == true)
            {
                strOperate += String.Format("&nbsp;<a href='Admin_ExamLog_UserReply.aspx?ExamReplyLogID={0}&ExamLogID={1}'>答题情况</a><br />",
                  AllTestid, this.ViewState["ExamLogID"].ToString());
            }
            else
            {
                strOperate += "&nbsp;<a href='#' onClick=\"alert('考生交卷后才能察看其答题情况！');\">答题情况</a><br />";
            }


            if (Convert.ToBoolean(dr["IsReplyEnd"].ToString()) == true)
            {
                strOperate += String.Format("<a href='Admin_ExamLog_UserGrade.aspx?ExamReplyLogID={0}&ExamLogID={1}'>手工阅卷</a>",
                  AllTestid, this.ViewState["ExamLogID"].ToString());
            }
            else
            {
                strOperate += "<a href='#' onClick=\"alert('考生交卷后才能进行手工阅卷！');\">手工阅卷</a>";
            }

            if (Convert.ToBoolean(dr["IsReplyEnd"].ToString()) == true)
            {
                strOperate += String.Format("&nbsp;<a href='Admin_ExamLog_ShowTest.aspx?ExamReplyLogID={0}&ExamLogID={1}'>导出试卷</a>",
                  AllTestid, this.ViewState["ExamLogID"].ToString());
            }
            else
            {
                strOperate += "&nbsp;<a href='#' onClick=\"alert('考生交卷后才能进行导出试卷！');\">导出试卷</a>";
            }

            td10.InnerHtml = strOperate;
            td10.Align = "left";
            trOne.Cells.Add(td10);



            this.tblTest.Rows.Add(trOne);
        }
    }

    //刷新用户
    private void ReTestSeletUser(string ExamReplyLogIDs)
    {

        // Resets the listed records to the not-submitted state. For each record,
        // DelExamReplyDetailLog runs first, then the record's IPs, times, score and reason are
        // blanked and IsReplyEnd is set to 'FALSE'. The input is the comma list from
        // GetSelectExamReplyLogIDs; for example, "12,15" resets records 12 and 15.
        int iExamLogID = int.Parse(this.ViewState["ExamLogID"].ToString());
        string str1 = ExamReplyLogIDs;
        string[] arrIDs = str1.Split(',');

        SQLiteConnection myConn = Userdb.CreateConnection();
        myConn.Open();
        SQLiteTransaction MyTran = myConn.BeginTransaction();
        SQLiteCommand cmd = new SQLiteCommand();
        cmd.Connection = myConn;
        try
        {
            foreach (string strTemp in arrIDs)
            {
                // An empty or non-numeric entry makes int.Parse throw, which rolls back the UPDATE
                // statements already run on this connection.
                int iTemp = int.Parse(strTemp);

                // 先取得ExamReplyLogID，并删除ExamReplylogDetail表的对应ExamReplyLogID记录
                ExamLogdb.DelExamReplyDetailLog(iExamLogID, iTemp);

                // 再更新ExamReplyLog表的对应的记录
                string sqlstr = "UPDATE ExamReplyLog SET LoginIP='', UserLoginIP='', ReplyStartTime='', ReplyEndTime='', UserScore=0, ReplyDate=='', NOExamReason='', IsReplyEnd='FALSE' WHERE ExamReplyLogID={0}";
                sqlstr = String.Format(sqlstr, iTemp);

                cmd.CommandText = sqlstr;
                cmd.ExecuteNonQuery();
            }
            // The commit runs only after every id has been processed. The catch block rolls back
            // and rethrows, and finally closes the connection in every case.
            MyTran.Commit();
            // The log entry is written only after a successful commit and records the exam id and
            // the raw id list.
            prg.AddOperateLog(this.Page, "试卷重新考试，试卷ID：" + iExamLogID.ToString() + "更新了答题记录ID：" + ExamReplyLogIDs, "删除了对应的答题详细记录");
        }
        catch (Exception ex)
        {
            MyTran.Rollback();
            throw ex;
        }
        finally
        {
            myConn.Close();
        }
    }

    // 重新考试全部考生
    private void ReTestAllUser(int ExamLogID)
    {

        // Reads all of the exam's record ids with a separate query, then resets each record in the
        // same way as ReTestSeletUser. An exam with no records commits an empty transaction and
        // still writes the log entry.
        string sqlstr = "SELECT ExamReplyLogID FROM ExamReplyLog WHERE ExamLogID={0}";
        sqlstr = String.Format(sqlstr, ExamLogID);
        DataTable dt = Userdb.CreateDataTable(sqlstr);

        SQLiteConnection myConn = Userdb.CreateConnection();
        myConn.Open();
        SQLiteTransaction MyTran = myConn.BeginTransaction();
        SQLiteCommand cmd = new SQLiteCommand();
        cmd.Connection = myConn;
        try
        {
            foreach (DataRow dr in dt.Rows)
            {
                int iTemp = int.Parse(dr["ExamReplyLogID"].ToString());

                ExamLogdb.DelExamReplyDetailLog(ExamLogID, iTemp);
                sqlstr = "UPDATE ExamReplyLog SET LoginIP='', UserLoginIP='', ReplyStartTime='', ReplyEndTime='', UserScore=0, ReplyDate=='', NOExamReason='', IsReplyEnd='FALSE' WHERE ExamReplyLogID={0}";
                sqlstr = String.Format(sqlstr, iTemp);

                cmd.CommandText = sqlstr;
                cmd.ExecuteNonQuery();
            }
            MyTran.Commit();
            prg.AddOperateLog(this.Page, "试卷重新考试，试卷ID：" + ExamLogID.ToString(), "");
        }
        catch (Exception ex)
        {
            MyTran.Rollback();
            throw ex;
        }
        finally
        {
            myConn.Close();
        }


    }

    //重置一个用户，指删除一个在线用户的考试记录
    private void ReTestOneUser(int ExamReplyLogID)
    {
        // Resets a single record, for the retest link in Page_Load. It uses no transaction and
        // writes no operation log entry.
        SQLiteConnection myConn = Userdb.CreateConnection();
        myConn.Open();
        SQLiteCommand cmd = new SQLiteCommand();

        cmd.Connection = myConn;
        try
        {
            int ExamLogID = int.Parse(this.ViewState["ExamLogID"].ToString());
            // The detail rows are removed before the main record is reset, in the same order the
            // batch methods use.
            ExamLogdb.DelExamReplyDetailLog(ExamLogID, ExamReplyLogID);

            string sqlStr = String.Format("UPDATE ExamReplyLog SET LoginIP='', UserLoginIP='', ReplyStartTime='', ReplyEndTime='', UserScore=0, ReplyDate=='', NOExamReason='', IsReplyEnd='FALSE' WHERE ExamReplyLogID={0}", ExamReplyLogID);
            cmd.CommandText = sqlStr;
            cmd.ExecuteNonQuery();
        }
        catch (Exception ex)
        {
            throw ex;
        }
        finally
        {
            myConn.Close();
        }
    }

    //删除一个用户
    private void DelOneUser(int ExamReplyLogID)
    {
        // Deletes a single record, for the del link in Page_Load: first its detail rows, then the
        // ExamReplyLog row. It uses no transaction and writes no log entry.
        SQLiteConnection myConn = Userdb.CreateConnection();
        myConn.Open();
        SQLiteCommand cmd = new SQLiteCommand();

        cmd.Connection = myConn;
        try
        {
            int ExamLogID = int.Parse(this.ViewState["ExamLogID"].ToString());
            ExamLogdb.DelExamReplyDetailLog(ExamLogID, ExamReplyLogID);

            string sqlStr = String.Format("DELETE FROM ExamReplyLog WHERE ExamReplyLogID={0}", ExamReplyLogID);
            cmd.CommandText = sqlStr;
            cmd.ExecuteNonQuery();
        }
        catch (Exception ex)
        {
            throw ex;
        }
        finally
        {
            myConn.Close();
        }
    }

    //删除选择的用户
    private void DelSeletUser(string ExamReplyLogIDs)
    {

        // Deletes each listed record from the comma-separated id list: detail rows first, then the
        // ExamReplyLog row. It uses the same transaction, rollback and close pattern as
        // ReTestSeletUser.
        int iExamLogID = int.Parse(this.ViewState["ExamLogID"].ToString());
        string str1 = ExamReplyLogIDs;
        string[] arrIDs = str1.Split(',');
        string delstr = "";

        SQLiteConnection myConn = Userdb.CreateConnection();
        myConn.Open();
        SQLiteTransaction MyTran = myConn.BeginTransaction();
        SQLiteCommand cmd = new SQLiteCommand();
        cmd.Connection = myConn;
        try
        {
            foreach (string strTemp in arrIDs)
            {
                delstr = delstr + strTemp.ToString() + ",";

                int iTemp = int.Parse(strTemp);

                // 先取得ExamReplyLogID，并删除ExamReplylogDetail表的对应ExamReplyLogID记录
                ExamLogdb.DelExamReplyDetailLog(iExamLogID, iTemp);

                // 再删除ExamReplyLog表的对应的记录
                string sqlstr = "DELETE FROM ExamReplyLog WHERE ExamReplyLogID={0}";
                sqlstr = String.Format(sqlstr, iTemp);

                cmd.CommandText = sqlstr;
                cmd.ExecuteNonQuery();
            }
            MyTran.Commit();
            // The log entry is written only after the commit succeeds.
            prg.AddOperateLog(this.Page, "删除试卷的考生，试卷ID：" + iExamLogID.ToString() + "删除了答题记录ID：" + ExamReplyLogIDs, "删除了对应的答题详细记录");
        }
        catch (Exception ex)
        {
            MyTran.Rollback();
            throw ex;
        }
        finally
        {
            myConn.Close();
        }

    }

    // 删除全部考生
    private void DelAllUser(int ExamLogID)
    {

        // Collects the exam's record ids first, then deletes each record's detail rows and its
        // ExamReplyLog row in one transaction. With no records it commits nothing and still logs.
        string sqlstr = "SELECT ExamReplyLogID FROM ExamReplyLog WHERE ExamLogID={0}";
        sqlstr = String.Format(sqlstr, ExamLogID);
        DataTable dt = Userdb.CreateDataTable(sqlstr);

        SQLiteConnection myConn = Userdb.CreateConnection();
        myConn.Open();
        SQLiteTransaction MyTran = myConn.BeginTransaction();
        SQLiteCommand cmd = new SQLiteCommand();
        cmd.Connection = myConn;
        try
        {
            foreach (DataRow dr in dt.Rows)
            {
                int iTemp = int.Parse(dr["ExamReplyLogID"].ToString());

                ExamLogdb.DelExamReplyDetailLog(ExamLogID, iTemp);
                sqlstr = "DELETE FROM ExamReplyLog WHERE ExamReplyLogID={0}";
                sqlstr = String.Format(sqlstr, iTemp);

                cmd.CommandText = sqlstr;
                cmd.ExecuteNonQuery();
            }
            MyTran.Commit();
            prg.AddOperateLog(this.Page, "清空了试卷的参考人员，试卷ID：" + ExamLogID.ToString(), "");
        }
        catch (Exception ex)
        {
            MyTran.Rollback();
            throw ex;
        }
        finally
        {
            myConn.Close();
        }


    }

    //获取选中的考生号
    private string GetSelectExamReplyLogIDs()
    {
        int i;
        int j;
        // Scans every posted form key and keeps the value of each key that contains
        // ExamReplyLogID; these are the checkbox ids set in CreatePage. Example: checked boxes for
        // records 7 and 9 give "7,9," and the trailing comma is removed, leaving "7,9". Returns ""
        // when no box is checked.
        j = Request.Form.Keys.Count;
        string sLogIDs = "";
        for (i = 0; i < j; i++)
        {
            string str = Request.Form.Keys[i].ToString().Trim();
            if (str.IndexOf("ExamReplyLogID") != -1)
            {
                string str2 = Request.Form[i].ToString().Trim();
                sLogIDs = sLogIDs + str2 + ",";
            }
        }
        if (sLogIDs != "")
        {
            if (sLogIDs[sLogIDs.Length - 1] == ',')
                sLogIDs = sLogIDs.Substring(0, sLogIDs.Length - 1);
        }
        return sLogIDs;
    }

    protected void btnDelAllUser_Click(object sender, EventArgs e)
    {
        // Each of these handlers calls CreatePage itself after its change, because postbacks skip
        // the CreatePage call in Page_Load.
        int ExamLogID = int.Parse(this.ViewState["ExamLogID"].ToString());
        this.DelAllUser(ExamLogID);

        this.CreatePage(ExamLogID);
    }

    protected void btnReTestAll_Click(object sender, EventArgs e)
    {
        int ExamLogID = int.Parse(this.ViewState["ExamLogID"].ToString());
        this.ReTestAllUser(ExamLogID);

        this.CreatePage(ExamLogID);
    }

    protected void btnDelUser_Click(object sender, EventArgs e)
    {
        string ExamReplyLogIDs = this.GetSelectExamReplyLogIDs();
        // With no boxes checked nothing is changed, but the table is still drawn again below.
        if (ExamReplyLogIDs != "")
        {
            // Index 0 deletes. Any other index, including -1 when no option is selected, resets
            // the records for a new attempt.
            if (this.rblAction.SelectedIndex == 0)
            {
                this.DelSeletUser(ExamReplyLogIDs);
            }
            else
            {
                this.ReTestSeletUser(ExamReplyLogIDs);
            }
        }

        int ExamLogID = int.Parse(this.ViewState["ExamLogID"].ToString());
        this.CreatePage(ExamLogID);
    }

    protected void btnAdd_Click(object sender, EventArgs e)
    {
        int ExamLogID = int.Parse(this.ViewState["ExamLogID"].ToString());
        // The add page receives the same exam id through its query string.
        Response.Redirect(String.Format("Admin_ExamLog_UserAdd.aspx?ExamLogID={0}", ExamLogID));
    }
    protected void btnExportAll_Click(object sender, EventArgs e)
    {
        int ExamLogID = int.Parse(this.ViewState["ExamLogID"].ToString());
        // Selects only submitted records (IsReplyEnd='TRUE'), joined to their user and office,
        // with the score and the record id needed to rebuild each paper.
        string sql = "SELECT A.ExamReplyLogID,A.UserScore,B.UserNO,B.UserName,C.Office FROM ExamReplyLog A,TestUser B,Office C WHERE A.UserID=B.UserID AND B.OfficeID=C.OfficeID AND A.IsReplyEnd='TRUE' AND ExamLogID=" + ExamLogID; ;
        DataTable dt = Userdb.CreateDataTable(sql);
        if (dt.Rows.Count > 0)
        {
            string ExamName = "";
            string sSql_2 = "SELECT ExamName FROM ExamLog WHERE ExamLogID={0}";
            sSql_2 = String.Format(sSql_2, ExamLogID);
            DataTable dtExamName = Userdb.CreateDataTable(sSql_2);
            if (dtExamName.Rows.Count > 0)
            {
                DataRow drExamName = dtExamName.Rows[0];
                ExamName = Server.HtmlEncode(drExamName["ExamName"].ToString());
            }
            //存放每个考生试卷的数据库文件名
            string filename = String.Format("ExamMaindb\\ExamLogTest_{0}.db", ExamLogID);
            filename = System.Web.HttpContext.Current.Server.MapPath(filename);
            m_ExamTestDbName = filename;
            string succssname = "";
            string errorname = "";
            string ExportName = ToFileNamePart(ExamName);
            string sPath = Server.MapPath("");
            prg.DeleteFolder(sPath + "/Export");	//清空Export下文件夹
            foreach (DataRow dr in dt.Rows)
            {
                int ExamReplyLogID = int.Parse(dr["ExamReplyLogID"].ToString());
                // GetUserAnswer reads the record id from ViewState while CreateTest runs, so it
                // must be set here for each record before that record's paper is built.
                this.ViewState["ExamReplyLogID"] = ExamReplyLogID;
                string UserNo = dr["UserNo"].ToString();
                string UserName = dr["UserName"].ToString();
                string sTemp1 = string.Format("<br><br><b>编号：<U>&nbsp;{0}&nbsp;</U><b><br>", UserNo);
                sTemp1 += string.Format("<br><br><b>姓名：<U>&nbsp;{0}&nbsp;</U><b><br>", UserName);
                sTemp1 += string.Format("<br><br><b>科室：<U>&nbsp;{0}&nbsp;</U><b><br>", dr["Office"].ToString());
                sTemp1 += string.Format("<br><br><b>得分：<U>&nbsp;{0}&nbsp;</U><b><br>", dr["UserScore"].ToString());
                // Example: exam Test, number A01 and name Name give Test_A01_Name.doc. Characters
                // not allowed in file names become underscores. The file contains HTML text.
                string FileName1 = ToFileNamePart(ExamName + "_" + UserNo + "_" + UserName) + ".doc";
                string Text = "<table cellpadding='0' cellspacing='0' border='0' width='100%' align=center runat=server><tr>"
                                + "<td colspan=2 align='center'><h2>" + ExamName + "</h2><br /></td></tr><tr>"
                                + "<td align=left style='width: 15%; vertical-align: top;'><br /><br /><br />" + sTemp1
                                + "</td><td style='border-left: 1px dashed #000000; padding:20px;'>" + CreateTest() + "</td>"
                                + "</tr></table>";

                // Setting the current directory makes the relative Export check and creation below
                // resolve under the page folder. It changes the current directory for the whole
                // process.
                System.IO.Directory.SetCurrentDirectory(sPath);
                if (System.IO.Directory.Exists("Export") == false) System.IO.Directory.CreateDirectory("Export");
                // A failure to write one file is recorded in errorname, and the loop continues
                // with the next candidate.
                try
                {
                    System.IO.StreamWriter sr = System.IO.File.CreateText(sPath + "/Export/" + FileName1);
                    sr.WriteLine(Text);
                    sr.Close();
                    succssname = succssname + FileName1 + "  ";
                }
                catch (Exception)
                {
                    errorname = errorname + FileName1 + "  ";
                }

            }
            // If every file was written, a message is shown and the archive is downloaded. If none
            // was written, only a message is shown. If some were written, the message lists
            // successes and failures and the archive is still downloaded.
            if (errorname == "")
            {
                prg.ShowMSG(this.Page, "所有考生试卷导出成功!");
                ZipClass.Zip(sPath + "/Export", sPath + "/" + ExportName + ".rar", "");
                prg.FileDownloadAndDelete(sPath + "/" + ExportName + ".rar");
            }
            else
                if (succssname == "")
                {
                    prg.ShowMSG(this.Page, "全部导出失败!");
                }
                else
                {
                    prg.ShowMSG(this.Page, succssname + "导出成功!\n" + errorname + "导出失败!");
                    ZipClass.Zip(sPath + "/Export", sPath + "/" + ExportName + ".rar", "");
                    prg.FileDownloadAndDelete(sPath + "/" + ExportName + ".rar");
                }
        }
        else
        {
            prg.ShowMSG(this.Page, "没有考生交卷,导出失败!");
        }
        // The table is drawn again whichever export branch ran.
        this.CreatePage(ExamLogID);
    }
    // 把文件名中不允许的字符替换为下划线
    private static string ToFileNamePart(string s)
    {
        // Example: on Windows, a/b:c becomes a_b_c.
        foreach (char c in System.IO.Path.GetInvalidFileNameChars())
            s = s.Replace(c, '_');
        return s;
    }

    //生成试卷
    private string CreateTest()
    {
        // Builds the HTML body of one paper from the database named by m_ExamTestDbName, so it
        // needs that field set and ViewState["ExamReplyLogID"] set for the candidate.
        int ExamLogID = int.Parse(this.ViewState["ExamLogID"].ToString());
        string AllTestIDs = "";

        ExamLogTestdb examlogtest = new ExamLogTestdb(m_ExamTestDbName);
        DataTable dt9 = examlogtest.CreateDataTable("SELECT AllTestid FROM AllTest");
        if (dt9.Rows.Count > 0)
        {
            foreach (DataRow dr9 in dt9.Rows)
            {
                AllTestIDs = AllTestIDs + dr9["AllTestid"].ToString() + ",";
            }
            // AllTestIDs becomes the comma list that GetStyleTest places inside IN (...). The -1
            // closes the list after the last comma.
            AllTestIDs = AllTestIDs + AllTestIDs + "-1";
        }

        string sqlstr_1 = "SELECT * FROM Style ORDER BY [Sortid],[Type]";
        DataTable dt = examlogtest.CreateDataTable(sqlstr_1);

        string strTest = "";


        // 组成试卷
        int XuHao = 1;
        // Each Style row, sorted by Sortid and then Type, becomes one section. The section shows a
        // Chinese numeral from GetChineseNum, the explanation with the total and per-question
        // score, and then its questions with the candidate's and the standard answers.
        foreach (DataRow dr in dt.Rows)
        {
            string strStyleTest, strOneAnswer, strExplain;
            int iTKID = int.Parse(dr["TKID"].ToString());
            int iStyleID = int.Parse(dr["StyleID"].ToString());
            string strStyle = dr["Style"].ToString();
            strStyle = (strStyle.IndexOf("型题") == -1) ? strStyle + "型题" : strStyle;

            // Explain and Score of Test
            strExplain = dr["Explain"].ToString() + "（共" + examlogtest.GetStyleScore(iStyleID, dr["Type"].ToString()) + "分，每题" + dr["Score"].ToString() + "分）";

            strOneAnswer = "";
            strStyleTest = "";
            GetStyleTest(AllTestIDs, iStyleID, iTKID, ref strStyleTest, ref strOneAnswer);

            CreateExamLogTest one_examtest = new CreateExamLogTest();
            string ChineseNum = one_examtest.GetChineseNum(XuHao);

            // Only the first section has no leading line break.
            if (strTest == "")
                strTest = strTest + string.Format(@"<b>{0}、{1}</b><br>{2}", ChineseNum, strExplain, strStyleTest);
            else
                strTest = strTest + string.Format(@"<br><b>{0}、{1}</b><br>{2}", ChineseNum, strExplain, strStyleTest);

            XuHao += 1;
        }
        // Closes the connection that was opened for the AllTest and Style queries.
        examlogtest.CloseConnection();

        return strTest;
    }
    // 取用户答案
    private string GetUserAnswer(int AllTestid)
    {
        // Reads the candidate's reply to one question from the answer database that
        // ExamLogdb.GetExamDbName picks for the exam and the record id in ViewState. If no reply
        // row exists, Rows[0] throws and the exception is passed on.
        string sRetValue = "";

        int ExamLogID = int.Parse(this.ViewState["ExamLogID"].ToString());
        int ExamReplyLogID = int.Parse(this.ViewState["ExamReplyLogID"].ToString());
        // answer db name
        string dbName = ExamLogdb.GetExamDbName(ExamLogID, ExamReplyLogID);

        sRetValue = String.Format(@"SELECT [Reply] FROM [ExamReplyDetailLog] WHERE AllTestid={0}", AllTestid);
        try
        {
            DataTable dt = ExamLogdb.CreateDataTable(sRetValue, dbName);
            return dt.Rows[0][0].ToString();
        }
        catch (Exception ex)
        {
            throw ex;
        }
    }


    // 取多个题目
    private void GetStyleTest(string AllTestIDs, int Styleid, int TKID, ref string refTests, ref string refAnswers)
    {
        // Builds the question list for one style: the AllTest rows whose ids are in the given list
        // and whose style matches. The question type comes from the first row, and every row is
        // rendered with that type.
        string sql_all = "SELECT A.[AllTestID],B.[Type] FROM [AllTest] A INNER JOIN [Style] B ON A.[Styleid]=B.[Styleid] WHERE A.[AllTestID] IN ({0}) AND B.[StyleID]={1} ORDER BY B.[Sortid],B.[StyleID]";
        sql_all = String.Format(sql_all, AllTestIDs, Styleid);
        ExamLogTestdb examlogtest = new ExamLogTestdb(m_ExamTestDbName);
        System.Data.DataTable dt = examlogtest.CreateDataTable(sql_all);
        int i = 1;

        string Test = "";
        string Answer = "";
        if (dt.Rows.Count > 0)
        {
            string StyleType = dt.Rows[0]["Type"].ToString().Trim();
            // TKTEST and JDTEST show the standard answer on its own line. All other types place it
            // on the same line as the user's answer, after two spaces.
            if (StyleType == "TKTEST" || StyleType == "JDTEST")
            {
                foreach (DataRow dr in dt.Rows)
                {
                    int OneAllTestid = int.Parse(dr["AllTestID"].ToString());
                    string strTest = "";
                    string strAnswer = "";
                    GetOneTest(TKID, StyleType, OneAllTestid, ref strTest, ref strAnswer);
                    // Questions are numbered from 1, and only the first question has no leading
                    // line break.
                    if (i == 1)
                    {
                        Test = Test + string.Format("{0}．{1}", i, strTest);
                        Test = Test + string.Format(@"<br><font color='#33CC00'><B>用户答案：</B>{0}</font>", GetUserAnswer(OneAllTestid));
                        Test = Test + string.Format(@"<br><font color='gray'><B>标准答案：</B>{0}</font><br />", strAnswer);
                    }
                    else
                    {
                        Test = Test + "<br>" + string.Format("{0}．{1}", i, strTest);
                        Test = Test + string.Format(@"<br><font color='#33CC00'><B>用户答案：</B>{0}</font>", GetUserAnswer(OneAllTestid));
                        Test = Test + string.Format(@"<br><font color='gray'><B>标准答案：</B>{0}</font><br />", strAnswer);
                    }
                    i++;
                }
            }
            else
            {
                foreach (DataRow dr in dt.Rows)
                {
                    int OneAllTestid = int.Parse(dr["AllTestID"].ToString());
                    string strTest = "";
                    string strAnswer = "";
                    GetOneTest(TKID, StyleType, OneAllTestid, ref strTest, ref strAnswer);
                    if (i == 1)
                    {
                        Test = Test + string.Format("{0}．{1}", i, strTest);
                        Test = Test + string.Format(@"<br><font color='#33CC00'><B>用户答案：</B>{0}</font>", GetUserAnswer(OneAllTestid));
                        Test = Test + string.Format(@"<font color='gray'>&nbsp;&nbsp;<B>标准答案：</B>{0}</font><br />", strAnswer);
                    }
                    else
                    {
                        Test = Test + "<br>" + string.Format("{0}．{1}", i, strTest);
                        Test = Test + string.Format(@"<br><font color='#33CC00'><B>用户答案：</B>{0}</font>", GetUserAnswer(OneAllTestid));
                        Test = Test + string.Format(@"<font color='gray'>&nbsp;&nbsp;<B>标准答案：</B>{0}</font><br />", strAnswer);
                    }
                    i++;
                }
            }
        }
        examlogtest.CloseConnection();
        refTests = Test;
        refAnswers = Answer;
    }

    //获取一道题目的内容和答案
    private void GetOneTest(int TKID, string StyleType, int AllTestid, ref string strTest, ref string strAnswer)
    {

        // Each call opens its own connections to the paper database. The switch on StyleType picks
        // which builder fills strTest and strAnswer, and a type not listed throws.
        CreateExamLogTest createexamlogtest = new CreateExamLogTest(m_ExamTestDbName);
        ExamLogTestdb examlogtest = new ExamLogTestdb(m_ExamTestDbName);

        string sSqlStr = "SELECT TKID FROM AllTest WHERE AllTestid = {0}";
        sSqlStr = string.Format(sSqlStr, AllTestid);
        DataTable dt = examlogtest.CreateDataTable(sSqlStr);
        // The question's TKID is read from AllTest and overwrites the value passed in. Rows[0]
        // throws if AllTestid has no AllTest row.
        TKID = int.Parse(dt.Rows[0]["TKID"].ToString());
        examlogtest.CloseConnection();

        switch (StyleType)
        {
            case "ATEST":
                createexamlogtest.GetOneATest(AllTestid, TKID, ref strTest, ref strAnswer);
                break;
            case "XTEST":
                createexamlogtest.GetOneXTest(AllTestid, TKID, ref strTest, ref strAnswer);
                break;
            case "BTEST":
                createexamlogtest.GetOneBTest(AllTestid, TKID, ref strTest, ref strAnswer);
                break;
            case "A3TEST":
                createexamlogtest.GetOneA3Test(AllTestid, TKID, ref strTest, ref strAnswer);
                break;
            case "JDTEST":
                createexamlogtest.GetOneJDTest(AllTestid, TKID, ref strTest, ref strAnswer);
                break;
            case "TKTEST":
                createexamlogtest.GetOneTKTest(AllTestid, TKID, ref strTest, ref strAnswer);
                break;
            case "PDTEST":
                createexamlogtest.GetOnePDTest(AllTestid, TKID, ref strTest, ref strAnswer);
                break;
            default:
                throw new Exception(String.Format("题型[{0}]暂无处理方式，请与作者联系！", StyleType));
        }
        return;
    }

    protected void btnFind_Click(object sender, EventArgs e)
    {
        // The flag stays in view state, so it applies to later postbacks in search mode until Show
        // All redirects.
        this.ViewState["search"] = "true";
        int ExamLogID = int.Parse(this.ViewState["ExamLogID"].ToString());
        this.CreatePage(ExamLogID);
    }

    protected void btnShowAll_Click(object sender, EventArgs e)
    {
        int ExamLogID = int.Parse(this.ViewState["ExamLogID"].ToString());
        string url = String.Format("Admin_ExamLog_User.aspx?ExamLogID={0}", ExamLogID);
        // The redirect starts a new GET, which clears the search flag and the filters and shows
        // page 1.
        Response.Redirect(url);
    }

    /// <summary>
    /// 取Where子句
    /// </summary>
    private string GetWhere(string UserNO, string UserName, string Duty, string Office, string UserKind)
    {
        // Each filter that is filled in adds ' condition AND '. The final Remove drops the last
        // five characters, which are ' AND '. Example: only UserNO 01 gives ' WHERE  A.UserNO LIKE
        // "%01%"'. Double quotes in the input are doubled before they are placed between double
        // quotes.
        string sWhere = "";
        if (UserNO != "")
        {
            sWhere += String.Format(" A.UserNO LIKE \"%{0}%\" AND ", UserNO.Replace("\"", "\"\""));
        }
        if (UserName != "")
        {
            sWhere += String.Format(" A.UserName LIKE \"%{0}%\" AND ", UserName.Replace("\"", "\"\""));
        }
        // 全部 is the first item of each drop-down, added by the Add*Items methods. Choosing it
        // leaves that field out of the clause.
        if (Duty != "全部")
        {
            sWhere += String.Format(" Duty LIKE \"%{0}%\" AND ", Duty.Replace("\"", "\"\""));
        }
        if (Office != "全部")
        {
            sWhere += String.Format(" Office LIKE \"%{0}%\" AND ", Office.Replace("\"", "\"\""));
        }
        if (UserKind != "全部")
        {
            sWhere += String.Format(" UserKind LIKE \"%{0}%\" AND ", UserKind.Replace("\"", "\"\""));
        }

        if (sWhere != "") sWhere = " WHERE " + sWhere.Remove(sWhere.Length - 5);
        return sWhere;
    }

    /// <summary>
    /// 增加部门下拉菜单数值
    /// </summary>
    private void AddDutyItems()
    {
        // Clears the list and adds 全部 with value -1 first, then one item per Duty row, with the
        // Duty name as the text and DutyID as the value. Clearing first means calling this again
        // does not create duplicate items.
        this.ddlDuty.Items.Clear();
        this.ddlDuty.Items.Add(new ListItem("全部", "-1"));

        string strSql = " SELECT * FROM Duty";
        DataTable dt = Userdb.CreateDataTable(strSql);
        if (dt.Rows.Count > 0)
        {
            foreach (DataRow dr in dt.Rows)
            {
                string tempID = dr["DutyID"].ToString();
                string tempUnit = dr["Duty"].ToString();
                this.ddlDuty.Items.Add(new ListItem(tempUnit, tempID));
            }
        }
    }

    /// <summary>
    /// 增加科室下拉菜单数值
    /// </summary>
    private void AddOfficeItems()
    {
        // Same pattern as AddDutyItems, for the Office table.
        this.ddlOffice.Items.Clear();
        this.ddlOffice.Items.Add(new ListItem("全部", "-1"));

        string strSql = " SELECT * FROM Office";
        DataTable dt = Userdb.CreateDataTable(strSql);
        if (dt.Rows.Count > 0)
        {
            foreach (DataRow dr in dt.Rows)
            {
                string tempID = dr["OfficeID"].ToString();
                string tempUnit = dr["Office"].ToString();
                this.ddlOffice.Items.Add(new ListItem(tempUnit,
                   tempID));
            }
        }
    }

    /// <summary>
    /// 增加用户类型下拉菜单数值
    /// </summary>
    private void AddUserKindItems()
    {
        // Same pattern as AddDutyItems, for the UserKind table.
        this.ddlUserKind.Items.Clear();
        this.ddlUserKind.Items.Add(new ListItem("全部", "-1"));

        string strSql = " SELECT * FROM UserKind";
        DataTable dt = Userdb.CreateDataTable(strSql);
        if (dt.Rows.Count > 0)
        {
            foreach (DataRow dr in dt.Rows)
            {
                string tempID = dr["UserKindID"].ToString();
                string tempUnit = dr["UserKind"].ToString();
                this.ddlUserKind.Items.Add(new ListItem(tempUnit,
                   tempID));
            }
        }
    }
}
