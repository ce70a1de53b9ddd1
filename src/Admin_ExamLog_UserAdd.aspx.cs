/*
 * Lets an administrator pick users to add to the exam whose ExamLogID comes in the query string.
 * On first load it checks that the exam exists, fills three filter drop-downs, and lists users not
 * yet in ExamReplyLog for that exam, 20 per page, through CreatePage; a search redraws the list
 * through CreatePageByKey instead. Both build SQL text and pass the result to FillTableRows, which
 * appends one row per user, each with a checkbox, to tableUser after ClearTable has removed
 * earlier data rows. The add buttons insert ExamReplyLog rows, and ViewState holds ExamLogID and
 * the last search criteria so a postback can redraw the same list. A session UserPower of "4"
 * limits the listing and add-all queries to the current user's office.
 */
using System;
using System.Data;
using System.Data.SQLite;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using EvviTro;

public partial class Admin_ExamLog_UserAdd : System.Web.UI.Page
{
    /// <summary>
    /// Shows the exam name followed by a user-list caption.
    /// </summary>
    protected Label lblExamName;
    /// <summary>
    /// Holds four fixed leading rows, which ClearTable keeps; user rows are appended after them.
    /// </summary>
    protected HtmlTable tableUser;
    /// <summary>
    /// Holds either the pager markup from CreatePage or the match-count text from CreatePageByKey.
    /// </summary>
    protected Literal lt_MultiPage;
    protected Button btnAddSelectUser;
    protected Button btnAddAllUser;
    protected Button btnGoBack;
    protected TextBox txbUserNO;
    protected TextBox txbUserName;
    protected DropDownList ddlDuty;
    protected DropDownList ddlOffice;
    protected DropDownList ddlUserKind;
    protected Button btnFind;
    protected Button btnShowAll;
    protected HtmlForm form1;

    protected void Page_Load(object sender, EventArgs e)
    {
        // Runs on every request, postbacks included, before any query.
        Admin_CheckLogin.CheckLogin(this);

        if (!IsPostBack)
        {
            //----------判断URL是否合法
            if (Request.QueryString["ExamLogID"] != null)
            {
                // The click handlers read the exam id from ViewState, so it must be stored here on
                // the first request.
                ViewState["ExamLogID"] = Request.QueryString["ExamLogID"].ToString().Trim();
            }
            else
            {
                prg.WriteMSG(this.Page, "必须要有ExamLogID参数！");
                // Ending the response stops the rest of Page_Load, so no query runs without an id.
                Response.End();
            }
            //----------根据URL传入的参数， 判断试卷是否存在，如果存在的话，显示标题并且显示用户-----------
            string sql;
            // int.Parse throws FormatException for a non-numeric id, so only an integer reaches
            // the SQL text.
            sql = string.Format("SELECT ExamName FROM ExamLog WHERE ExamLogID={0}", int.Parse(ViewState["ExamLogID"].ToString()));

            DataTable tblExamLog;
            tblExamLog = Userdb.CreateDataTable(sql);
            if (tblExamLog.Rows.Count > 0)
            {
                lblExamName.Text = tblExamLog.Rows[0]["ExamName"].ToString() + "　用户列表";
            }
            else
            {
                // An id with no ExamLog row gets a message and the response ends before the list
                // is built.
                prg.WriteMSG(this.Page, string.Format("表ExamLog中没有ExamLogID={0}的数据，可能已经被删除，请检查！",
                    ViewState["ExamLogID"].ToString()));
                Response.End();
            }

            // The drop-downs are filled only on the first request, before the first listing.
            AddDutyItems();
            AddOfficeItems();
            AddUserKindItems();

            int ExamLogID = int.Parse(ViewState["ExamLogID"].ToString());
            CreatePage(ExamLogID);
        }
    }
    /// <summary>
    /// Fills ddlDuty with a leading "全部" item (value -1), then one item per Duty row, using Duty as
    /// the text and DutyID as the value. btnFind reads the item text, not the value, so the text is
    /// what drives the filter.
    /// </summary>
    private void AddDutyItems()
    {
        ddlDuty.Items.Clear();
        ddlDuty.Items.Add(new ListItem("全部", "-1"));

        string sql = " SELECT * FROM Duty";

        DataTable tbl = Userdb.CreateDataTable(sql);
        // An empty Duty table leaves only the leading "全部" item.
        if (tbl.Rows.Count > 0)
        {
            String ID, Text;
            foreach (DataRow row in tbl.Rows)
            {
                ID = row["DutyID"].ToString();
                Text = row["Duty"].ToString();

                ddlDuty.Items.Add(new ListItem(Text, ID));
            }
        }//if (tbl.Rows.Count > 0)
    }
    /// <summary>
    /// Same pattern as AddDutyItems, using the Office table's OfficeID and Office columns.
    /// </summary>
    private void AddOfficeItems()
    {
        ddlOffice.Items.Clear();
        ddlOffice.Items.Add(new ListItem("全部", "-1"));

        string sql = " SELECT * FROM Office";

        DataTable tbl = Userdb.CreateDataTable(sql);
        if (tbl.Rows.Count > 0)
        {
            String ID, Text;
            foreach (DataRow row in tbl.Rows)
            {
                ID = row["OfficeID"].ToString();
                Text = row["Office"].ToString();

                ddlOffice.Items.Add(new ListItem(Text, ID));
            }
        }//if (tbl.Rows.Count > 0)
    }
    /// <summary>
    /// Same pattern as AddDutyItems, using the UserKind table's UserKindID and UserKind columns.
    /// </summary>
    private void AddUserKindItems()
    {
        ddlUserKind.Items.Clear();
        ddlUserKind.Items.Add(new ListItem("全部", "-1"));

        string sql = " SELECT * FROM UserKind";

        DataTable tbl = Userdb.CreateDataTable(sql);
        if (tbl.Rows.Count > 0)
        {
            String ID, Text;
            foreach (DataRow row in tbl.Rows)
            {
                ID = row["UserKindID"].ToString();
                Text =row["UserKind"].ToString();

                ddlUserKind.Items.Add(new ListItem(Text, ID));
            }
        }//if (tbl.Rows.Count > 0)
    }
    /// <summary>
    /// 清空table
    /// </summary>
    private void ClearTable()
    {
        //清除用户行
        if (tableUser.Rows.Count > 4)
        {
            // Removes rows from the last index down to index 4, so removal never shifts a row that
            // is still to be removed. For example, 10 rows lose indexes 9 through 4 and keep 0
            // through 3.
            int MaxRow = tableUser.Rows.Count - 1;
            for (int i = MaxRow; i > 3; i--)
            {
                HtmlTableRow tmpEntryRow = tableUser.Rows[i];
                tableUser.Rows.Remove(tmpEntryRow);
            }
        }
    }
    /// <summary>
    /// 根据UserNO,UserName,Duty,Office,UserKind,拼接sql的where条件，
    /// </summary>
    /// <param name="UserNO">UserNO</param>
    /// <param name="UserName">UserName</param>
    /// <param name="Duty">Duty</param>
    /// <param name="Office">Office</param>
    /// <param name="UserKind">UserKind</param>
    private string GetWhere(string UserNO, string UserName, string Duty, string Office, string UserKind)
    {
        // Each given criterion adds a `LIKE "%value%" AND` fragment. The drop-down arguments are
        // names, compared with the "全部" text to detect that no filter was chosen.
        string SqlWhere = "";

        if (UserNO != "")
        {
            // Embedded double quotes are doubled so the value stays inside the double-quoted
            // literal.
            SqlWhere += string.Format(" UserNO LIKE \"%{0}%\" AND ", UserNO.Replace("\"", "\"\""));
        }
        if (UserName != "")
        {
            SqlWhere += string.Format(" UserName LIKE \"%{0}%\" AND ", UserName.Replace("\"", "\"\""));
        }
        // The "全部" text means no filter was picked, so that column adds no fragment.
        if (Duty != "全部")//全部
        {
            SqlWhere += string.Format(" Duty LIKE \"%{0}%\" AND ", Duty.Replace("\"", "\"\""));
        }
        if (Office != "全部")//全部
        {
            SqlWhere += string.Format(" Office LIKE \"%{0}%\" AND ", Office.Replace("\"", "\"\""));
        }
        if (UserKind != "全部")//全部
        {
            SqlWhere += string.Format(" UserKind LIKE \"%{0}%\" AND ", UserKind.Replace("\"", "\"\""));
        }
        if (SqlWhere != "")
        {
            // Cuts the trailing " AND " (five characters). For example, UserNO "12" alone gives `
            // WHERE  UserNO LIKE "%12%"`. With no criteria the result stays empty.
            SqlWhere = " WHERE " + SqlWhere.Remove(SqlWhere.Length - 5);
        }
        return SqlWhere;
    }
    /// <summary>
    /// 根据查询条件生成本页内容
    /// </summary>
    /// <param name="ExamLogID">ExamLogID</param>
    /// <param name="UserNO">UserNO</param>
    /// <param name="UserName">UserName</param>
    /// <param name="Duty">Duty</param>
    /// <param name="Office">Office</param>
    /// <param name="UserKind">UserKind</param>
    private void CreatePageByKey(int ExamLogID, string UserNO, string UserName, string Duty, string Office, string UserKind )
    {
        // Assumes at least one criterion. btnFind guarantees this, and both queries below append "
        // AND ..." directly after the WHERE clause.
        ClearTable();
        string SqlWhere = GetWhere(UserNO, UserName, Duty, Office, UserKind);

        // Power-4 users see only rows whose OfficeID equals their own office, looked up through
        // the session UserID.
        if (Session["UserPower"].ToString() == "4")
        {
            SqlWhere += " AND A.[OfficeID]=(SELECT OfficeID FROM TestUser WHERE UserID=" + Session["UserID"].ToString() + ") ";
        }

        string sql;
        // Placeholder {0} takes the WHERE clause and {1} the exam id. Users who already have an
        // ExamReplyLog row for this exam are excluded.
        sql = "SELECT COUNT(*) FROM TestUser A " +
                "INNER JOIN UserKind B ON A.[UserKindID]=B.[UserKindID] " +
                "INNER JOIN [Office] C ON A.[OfficeID]=C.[OfficeID] " +
                "INNER JOIN [Duty] D ON A.[DutyID]=D.[DutyID] {0}" + 
                " AND UserID NOT IN (SELECT UserID FROM ExamReplyLog WHERE ExamLogID={1})";

        sql = string.Format(sql, SqlWhere, ExamLogID);

        DataTable tbl = Userdb.CreateDataTable(sql);
        DataRow row = tbl.Rows[0];

        // COUNT(*) always returns one row, so Rows[0] is present.
        int MatchCount = Convert.ToInt32(row[0].ToString());
        string sText = "查询到{0}条符合条件的数据";
        sText = string.Format(sText, MatchCount);
        // The count text replaces the pager, so search results are not paged; every matching row
        // is loaded below.
        lt_MultiPage.Text = sText;

        // Unlike CreatePage, these are inner joins, so a user with no matching UserKind, Office or
        // Duty row does not appear in search results.
        sql = "SELECT A.[UserID], A.[UserNO], A.[UserName],A.[Birthday], A.[IsLock],A.[Birthday],A.[UserIdCard]," +
            "  IFNULL(C.[Office],'') AS Office, IFNULL(B.[UserKind],'') AS UserKind, IFNULL(D.[Duty],'') AS Duty " +
            "FROM [TestUser] A " +
            "INNER JOIN [UserKind] B ON A.[UserKindID]=B.[UserKindID] " +
            "INNER JOIN [Office] C ON A.[OfficeID]=C.[OfficeID] " +
            "INNER JOIN [Duty] D ON A.[DutyID]=D.[DutyID] {0} AND UserID NOT IN (SELECT UserID FROM ExamReplyLog WHERE ExamLogID={1}) ORDER BY A.[UserID]" ;

        sql = string.Format(sql, SqlWhere, ExamLogID);
     
        DataTable tblSearchUser = Userdb.CreateDataTable(sql);
        FillTableRows(tblSearchUser);
    }
    /// <summary>
    /// 生成首页
    /// </summary>
    /// <param name="ExamLogID">ExamLogID</param>
    private void CreatePage(int ExamLogID)
    {
        // Lists the current page of users who are not yet in this exam, honoring the power-4
        // office limit.
        ClearTable();
        string sql;
        //-----------显示该试卷所有 （符合条件 和部门）的用户--------
        //权限是4级的只能看到本部门的用户
        string sUserPower = Session["UserPower"].ToString();

        //--------列出用户-----
        int UserCount = -1;
        // The pager links carry UserCount, so later pages reuse it instead of running the count
        // query again.
        if (Request.QueryString["UserCount"] != null)
        {
            UserCount = Convert.ToInt32(Request.QueryString["UserCount"].ToString());
        }

        if (UserCount == -1)
        {
            // The optional office condition ends in AND, and the NOT IN clause always follows, so
            // the WHERE clause is never left empty.
            sql = "SELECT COUNT(*) FROM TestUser WHERE";

            if (Session["UserPower"].ToString() == "4")
            {//所属部门的用户，都纳入到考试范围
                sql += " [OfficeID]=(SELECT OfficeID FROM TestUser WHERE UserID=" + Session["UserID"].ToString() + ") AND";
            }
            sql += " UserID NOT IN (SELECT UserID FROM ExamReplyLog WHERE ExamLogID={0})";
            sql = string.Format(sql, ExamLogID);

            DataTable tbl;
            tbl = Userdb.CreateDataTable(sql);

            DataRow row = tbl.Rows[0];
            UserCount = Convert.ToInt32(row[0].ToString());
        }//if (UserCount == -1)

        // Defaults to page 1 when no page parameter is given; a non-numeric value makes
        // Convert.ToInt32 throw.
        int CurPage = 1;
        if (Request.QueryString["page"] != null)
        {
            CurPage = Convert.ToInt32(Request.QueryString["page"].ToString());
        }

        int MyPageSize = 20;

        string MyUrl = "Admin_ExamLog_UserAdd.aspx?UserCount={0}&ExamLogID={1}&";
        // Puts the known count and exam id into the base URL, which ends with "&" so further
        // parameters can follow.
        MyUrl = string.Format(MyUrl, UserCount, ExamLogID);

        int MatchCount;

        string sText;
        sText = prg.MultiPage(UserCount, MyPageSize, CurPage, MyUrl, "", "", "", out MatchCount);

        lt_MultiPage.Text = sText;

        // Page 1 uses LIMIT only. Page n skips 20×(n−1) rows; for example, page 3 uses OFFSET 40
        // and shows rows 41–60.
        if (CurPage == 1)
        {
            // Left joins with IFNULL keep users who lack lookup rows and show empty text for those
            // columns.
            sql = "SELECT A.[UserID], A.[UserNO], A.[UserName],A.[UserPower], A.[IsLock],A.[Birthday],A.[UserIdCard], " + 
                " IFNULL(C.[Office],'') AS Office,IFNULL(B.[UserKind],'') AS UserKind, IFNULL(D.[Duty],'') AS Duty " + 
                " FROM [TestUser] A " +
                " LEFT JOIN [UserKind] B ON A.[UserKindID]=B.[UserKindID] " +
                " LEFT JOIN [Office] C ON A.[OfficeID]=C.[OfficeID] " +
                " LEFT JOIN [Duty] D ON A.[DutyID]=D.[DutyID] WHERE";

            if (sUserPower == "4")
            {
                sql += " A.[OfficeID]=(SELECT OfficeID FROM TestUser WHERE UserID=" + Session["UserID"].ToString() + ") AND";
            }
            sql += " A.[UserID] NOT IN (SELECT UserID FROM ExamReplyLog WHERE ExamLogID={0}) ORDER BY A.[UserID] ASC LIMIT {1}";
            sql = string.Format(sql, ExamLogID, MyPageSize);
        }
        else
        {
            sql = "SELECT A.[UserID], A.[UserNO], A.[UserName],A.[UserPower], A.[IsLock],A.[Birthday],A.[UserIdCard], " + 
                " IFNULL(C.[Office],'') AS Office,IFNULL(B.[UserKind],'') AS UserKind, IFNULL(D.[Duty],'') AS Duty " +
               " FROM [TestUser] A " +
                " LEFT JOIN [UserKind] B ON A.[UserKindID]=B.[UserKindID] " +
                " LEFT JOIN [Office] C ON A.[OfficeID]=C.[OfficeID] " +
                " LEFT JOIN [Duty] D ON A.[DutyID]=D.[DutyID] WHERE";

            if (sUserPower == "4")
            {
                sql += " A.[OfficeID]=(SELECT OfficeID FROM TestUser WHERE UserID=" + Session["UserID"].ToString() + ") AND";
            }
            sql += " A.[UserID] NOT IN (SELECT UserID FROM ExamReplyLog WHERE ExamLogID={0}) ORDER BY A.[UserID] ASC LIMIT {1} OFFSET {2}";
            sql = string.Format(sql, ExamLogID, MyPageSize, MyPageSize * (CurPage - 1));
        }
      
        DataTable tblSearchUser = Userdb.CreateDataTable(sql);
        FillTableRows(tblSearchUser);
    }
    /// <summary>
    /// Age is the difference in calendar years only. For example, someone born in year Y shows 30
    /// throughout year Y+30, whatever their birth month.
    /// </summary>
    private string ConvertBirthdayToAge(string sBirthday)
    {
        if (sBirthday == "")
        {
            return "";
        }
        else
        {
            DateTime bdTime;
            // Text that does not parse as a date gives an empty string, the same as an empty
            // input.
            if (DateTime.TryParse(sBirthday, out bdTime))
            {
                int nAge = DateTime.Now.Year - bdTime.Year;
                return nAge.ToString() + "岁";
            }
            else
                return "";
        }
    }

    /// <summary>
    /// 每一行添加一个用户信息
    /// </summary>
    /// <param name="tblUser">用户数据</param>
    void FillTableRows(DataTable tblUser)
    {
        //查询用户总数
        bool Beyond20 = false;
        // The user count and the value from GetMyLS decide, below, whether the list is cut short.
        int UserNum = AppInfo.GetUserNum();
        string MyLS = AppInfo.GetMyLS();

        // Beyond20 is set only when AppInfo.IsMyErr accepts MyLS.
        if (AppInfo.IsMyErr(MyLS))
        {
            Beyond20 = true;
        }

        int i = 0;

        foreach (DataRow row in tblUser.Rows)
        {
            i = i + 1;
            // The counter is incremented before the test, so rows 1 to 5 are drawn and the loop
            // stops at the sixth, but only when both Beyond20 is set and UserNum exceeds 20.
            if ((Beyond20 == true) && (UserNum > 20) && (i > 5))
            {
                break;
            }

            HtmlTableRow trUserInfo = new HtmlTableRow();

            HtmlTableCell tdcbbUserID = new HtmlTableCell();
            HtmlTableCell tdUserID = new HtmlTableCell();
            HtmlTableCell tdUserNo = new HtmlTableCell();
            HtmlTableCell tdUserName = new HtmlTableCell();
            HtmlTableCell tdUserBirthday = new HtmlTableCell();
            HtmlTableCell tdDuty = new HtmlTableCell();
            HtmlTableCell tdIdCard = new HtmlTableCell();
            HtmlTableCell tdUserKind = new HtmlTableCell();
            HtmlTableCell tdOffice = new HtmlTableCell();
            HtmlTableCell tdIsLock = new HtmlTableCell();

            tdcbbUserID.Attributes.Add("class", "forumrow");
            tdUserID.Attributes.Add("class", "forumrow");
            tdUserNo.Attributes.Add("class", "forumrow");
            tdUserName.Attributes.Add("class", "forumrow");
            tdUserBirthday.Attributes.Add("class", "forumrow");
            tdDuty.Attributes.Add("class", "forumrow");
            tdIdCard.Attributes.Add("class", "forumrow");
            tdUserKind.Attributes.Add("class", "forumrow");
            tdOffice.Attributes.Add("class", "forumrow");
            tdIsLock.Attributes.Add("class", "forumrow");

            // The checkbox value is the UserID, and its ID contains "UserID", which is the
            // substring GetSelectUserIDs looks for in posted form keys.
            HtmlInputCheckBox cbbUserID = new HtmlInputCheckBox();
            cbbUserID.Value = row["UserID"].ToString().Trim();
            cbbUserID.ID = "cbbUserID_" + row["UserID"].ToString().Trim();
            cbbUserID.EnableViewState = true;

            tdcbbUserID.Controls.Add(cbbUserID);
            trUserInfo.Cells.Add(tdcbbUserID);


            tdUserID.InnerText = row["UserID"].ToString().Trim();
            tdUserID.Align = "center";
            trUserInfo.Cells.Add(tdUserID);

            tdUserNo.InnerText = row["UserNO"].ToString().Trim();
            tdUserNo.Align = "center";
            trUserInfo.Cells.Add(tdUserNo);

            tdUserName.InnerText = row["UserName"].ToString().Trim();
            trUserInfo.Cells.Add(tdUserName);

            // Shows the raw Birthday text, not an age.
            tdUserBirthday.InnerText = row["Birthday"].ToString().Trim();
            tdUserBirthday.Align = "center";
            trUserInfo.Cells.Add(tdUserBirthday);

            tdDuty.InnerText = row["Duty"].ToString().Trim();
            trUserInfo.Cells.Add(tdDuty);

            tdIdCard.InnerText = row["UserIdCard"].ToString().Trim();
            trUserInfo.Cells.Add(tdIdCard);

            tdUserKind.InnerText = row["UserKind"].ToString().Trim();
            trUserInfo.Cells.Add(tdUserKind);

            tdOffice.InnerText = row["Office"].ToString().Trim();
            trUserInfo.Cells.Add(tdOffice);

            // Convert.ToBoolean accepts the text "True" or "False", in any case; any other text
            // throws FormatException.
            if (Convert.ToBoolean(row["IsLock"].ToString()))
            {
                // Locked users get red markup through InnerHtml; unlocked users get plain text.
                tdIsLock.InnerHtml = "<font color=#FF0000>是<font>";
            }
            else
            {
                tdIsLock.InnerText = "否";
            }
            tdIsLock.Align = "center";
            trUserInfo.Cells.Add(tdIsLock);

            // Rows are appended after the fixed header rows that ClearTable keeps.
            tableUser.Rows.Add(trUserInfo);
        }
    }
    /// <summary>
    /// 取得选中的UserID
    /// </summary>
    /// <returns>UserID,UserID,UserID</returns>
    private string GetSelectUserIDs()
    {
        // Scans every posted form field. Browsers post only checked boxes, so each matching key
        // corresponds to a selected user.
        int MaxReqCount = Request.Form.Keys.Count;
        string sSelectUserIDs = "";
        string sKey, sValue;
        for (int i = 0; i < MaxReqCount; i++)
        {
            sKey = Request.Form.Keys[i].ToString().Trim();
            // Any posted key containing "UserID" counts, not only the checkboxes built in
            // FillTableRows.
            if (sKey.IndexOf("UserID") != -1)
            {
                sValue = Request.Form[i].ToString().Trim();
                int nUserID;
                // Values that do not parse as integers are skipped, so only digits reach the IN
                // list.
                if (int.TryParse(sValue, out nUserID))
                {
                    sSelectUserIDs = sSelectUserIDs + nUserID.ToString() + ",";
                }
            }
        }

        if (sSelectUserIDs != "")
        {
            // Drops the trailing comma; for example, "12,15," becomes "12,15". The result is empty
            // when nothing was selected.
            sSelectUserIDs = sSelectUserIDs.Substring(0, sSelectUserIDs.Length - 1);
        }

        return sSelectUserIDs;
    }
    protected void btnAddSelectUser_Click(object sender, EventArgs e)
    {
        int ExamLogID = int.Parse(ViewState["ExamLogID"].ToString());

        string strUserIDs = GetSelectUserIDs();
        if (strUserIDs != "")
        {
            string sql;
            // Copies UserID, UserNo and UserName from TestUser for each selected id. Times and
            // dates are blank, the score is 0 and IsReplyEnd is 'FALSE'.
            sql = "Insert Into ExamReplyLog (ExamLogID, UserID, UserNo, UserName, LoginIP, UserLoginIP, ReplyStartTime, ReplyEndTime, UserScore, ReplyDate, NOExamReason, IsReplyEnd)" +
              " SELECT {0},UserID,UserNo,UserName,'','','','',0,'','','FALSE' FROM TestUser WHERE UserID IN ({1})";

            sql = string.Format(sql, ExamLogID, strUserIDs);
            Userdb.ExecuteSQL(sql);

            // The log entry records the exam id and the comma-separated user ids.
            prg.AddOperateLog(this.Page, "添加考生，试卷ID：" + ExamLogID.ToString(), "用户ID：" + strUserIDs);
            prg.ShowMSG(this.Page, "成功添加指定的考生！");
        }
        else
        {
            prg.ShowMSG(this.Page, "请先选择考生！");
        }

        //刷新当前页
        if ((ViewState["Key"] == null) || (ViewState["Key"].ToString() == ""))
        {
            // Redrawing drops the users just added, because every listing query excludes users
            // already in ExamReplyLog for this exam.
            CreatePage(ExamLogID);
        }
        else
        {
            string UserNO, UserName, Duty, Office, UserKind;
            // These keys are set together by btnFind whenever Key is "true".
            UserNO = ViewState["UserNO"].ToString();
            UserName = ViewState["UserName"].ToString();
            Duty = ViewState["Duty"].ToString();
            Office = ViewState["Office"].ToString();
            UserKind = ViewState["UserKind"].ToString();
            CreatePageByKey(ExamLogID, UserNO, UserName, Duty, Office, UserKind);
        }
    }
    protected void btnAddAllUser_Click(object sender, EventArgs e)
    {
        int ExamLogID = int.Parse(ViewState["ExamLogID"].ToString());

        string sql;
        // Inserts every user who is not yet in this exam; power-4 users add only users from their
        // own office.
        sql = "Insert Into ExamReplyLog (ExamLogID, UserID, UserNo, UserName, LoginIP, UserLoginIP, ReplyStartTime, ReplyEndTime, UserScore, ReplyDate, NOExamReason, IsReplyEnd)" +
              " SELECT {0},UserID,UserNo,UserName,'','','','',0,'','','FALSE' FROM TestUser WHERE";
        if (Session["UserPower"].ToString() == "4")
        {
            sql += " [OfficeID]=(SELECT OfficeID FROM TestUser WHERE UserID=" + Session["UserID"].ToString() + ") AND";
        }
        sql += " UserID NOT IN (SELECT UserID FROM ExamReplyLog WHERE ExamLogID={1})";

        // Both placeholders take the exam id: one for the inserted rows and one for the NOT IN
        // subquery.
        sql = string.Format(sql, ExamLogID, ExamLogID);

        Userdb.ExecuteSQL(sql);

        prg.AddOperateLog(this.Page, "添加所有考生到试卷， 试卷ID：" + ExamLogID.ToString(), "");
        // The list is not redrawn after this insert.
        prg.ShowMSG(this.Page, "成功添加所有考生！");
    }
    protected void btnGoBack_Click(object sender, EventArgs e)
    {
        int ExamLogID = int.Parse(ViewState["ExamLogID"].ToString());

       // Returns to the exam's user page, carrying the exam id.
       Response.Redirect(string.Format("Admin_ExamLog_User.aspx?ExamLogID={0}",ExamLogID));
    }
    protected void btnFind_Click(object sender, EventArgs e)
    {
        string UserNO = txbUserNO.Text.Trim();
        string UserName = txbUserName.Text.Trim();
        // Passes the selected item text, so GetWhere matches names with LIKE and recognizes "全部"
        // as no filter.
        string Duty = ddlDuty.SelectedItem.Text;
        string Office = ddlOffice.SelectedItem.Text;
        string UserKind = ddlUserKind.SelectedItem.Text;
        // Any "全部" selection contributes nothing, so an empty sValue means no criterion was given.
        string sValue = UserNO + UserName + (Duty == "全部" ? "" : Duty) + (Office == "全部" ? "" : Office) + (UserKind == "全部" ? "" : UserKind);

        if (sValue == "")
        {
            prg.ShowMSG(this.Page, "请填写查询条件");
            return;
        }
        // The criteria are saved so a later add can redraw the same search.
        ViewState["UserNO"] = UserNO;
        ViewState["UserName"] = UserName;
        ViewState["Duty"] = Duty;
        ViewState["Office"] = Office;
        ViewState["UserKind"] = UserKind;
        // Key marks that a search is active; btnAddSelectUser_Click checks it to choose between
        // the two listings.
        ViewState["Key"] = "true";

        int ExamLogID = int.Parse(ViewState["ExamLogID"].ToString());
        CreatePageByKey(ExamLogID, UserNO, UserName, Duty, Office, UserKind);
       
    }
    protected void btnShowAll_Click(object sender, EventArgs e)
    {
        int ExamLogID = int.Parse(ViewState["ExamLogID"].ToString());

        string sendTo;
        sendTo = string.Format("Admin_ExamLog_UserAdd.aspx?ExamLogID={0}", ExamLogID);

        // The redirect carries neither UserCount nor page, so the count is recomputed and the list
        // starts at page 1 with no search.
        Response.Redirect(sendTo);
    }
}
