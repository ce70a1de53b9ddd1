    /*
     * Lists, searches, locks, unlocks, deletes and exports exam-system users on an admin page that
     * first checks the login. On a first GET, Page_Load runs any Action from the query string,
     * fills the filter lists and draws either a 20-per-page list (CreatePage) or a filtered list
     * (CreatePageByKey). Both list paths clear the generated rows and then call FillTableRows,
     * whose links send the page back to itself with Action, page and the search query string. The
     * search criteria are kept in ViewState under Key, so postback handlers such as btnOK_Click
     * can redraw the same list after changing data.
     */
    using System;
    using System.Data;
    using System.Linq;
    using System.Web;
    using System.Web.Caching;
    using System.Web.Profile;
    using System.Web.Security;
    using System.Web.SessionState;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;
    using System.Web.UI.WebControls.WebParts;
    using System.Xml.Linq;
    using EvviTro;
    using Genersoft.Platform.Application.SmartExcel;
    using System.Data.SQLite;
    using System.IO;

    public partial class Admin_User_Manage : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState {
        
        protected System.Web.UI.HtmlControls.HtmlTable tableUser;
        
        protected System.Web.UI.WebControls.Literal lt_MultiPage;
        
        protected System.Web.UI.WebControls.RadioButtonList rblOprate;
        
        protected System.Web.UI.WebControls.Button btnOK;
        
        protected System.Web.UI.WebControls.Button btnAddUser;
        
        protected System.Web.UI.WebControls.Button btnExcel;

        protected System.Web.UI.WebControls.DropDownList ddlOfficeDel;
        
        protected System.Web.UI.WebControls.Button btnBatchDel;
        
        protected System.Web.UI.WebControls.TextBox txbUserNO;
        
        protected System.Web.UI.WebControls.TextBox txbUserName;
        
        protected System.Web.UI.WebControls.DropDownList ddlDuty;
        
        protected System.Web.UI.WebControls.DropDownList ddlOffice;
        
        protected System.Web.UI.WebControls.DropDownList ddlUserKind;
        
        protected System.Web.UI.WebControls.Button btnFind;
        
        protected System.Web.UI.WebControls.Button btnShowAll;
        
        protected System.Web.UI.HtmlControls.HtmlForm form1;
        
        /// <summary>
        /// Hides the base Profile with one typed as DefaultProfile by casting Context.Profile.
        /// </summary>
        protected new DefaultProfile Profile {
            get {
                return ((DefaultProfile)(this.Context.Profile));
            }
        }
        
        /// <summary>
        /// Hides the base ApplicationInstance with one typed as the site's global_asax class by
        /// casting the context's instance.
        /// </summary>
        protected new ASP.global_asax ApplicationInstance {
            get {
                return ((ASP.global_asax)(this.Context.ApplicationInstance));
            }
        }
        
        protected void Page_Load(object sender, System.EventArgs e) {
            // Runs before anything else, so no action or query below happens until the login check
            // has passed.
            Admin_CheckLogin.CheckLogin(this);
            if (!this.IsPostBack) {
                // Actions arrive only on the first GET, through the delete, lock and unlock links
                // built in FillTableRows. Those links always send UserID along with Action.
                if ((Request.QueryString["Action"] != null)) {
                    string action = Request.QueryString["Action"].ToLower().Trim();
                    string UserIDs = Request.QueryString["UserID"].ToLower().Trim();
                    switch (action) {
                        case "del":
                            string SessionUserID = Session["UserID"].ToString();
                            // The check against the logged-in user only matches when the whole
                            // UserID value equals the session ID, so it applies to single-ID
                            // links.
                            if ((UserIDs == SessionUserID)) {
                                EvviTro.prg.ShowMSG(this.Page, "不能删除自己。");
                            }
                            else {
                                DelUsers(UserIDs);
                            }
                            break;
                        case "lock":
                            LockUsers(UserIDs);
                            break;
                        case "unlock":
                            UnLockUsers(UserIDs);
                            break;
                    }
                }
                // The lists must be filled before a search is restored below, because the restore
                // code reads and changes their SelectedItem.
                this.AddDutyItems();
                this.AddOfficeItems();
                this.AddUserKindItems();
                // A non-empty Key in the request means the link came from a search result
                // (GetKeyUrl always appends Key=true), so the filtered list is rebuilt from the
                // other query values. Otherwise the paged list is shown.
                if (((Request["Key"] == null) 
                            || (Request["Key"].ToString() == ""))) {
                    CreatePage();
                }
                else {
                    string strUserNO = Request["UserNO"].ToString();
                    string strUserName = Request["UserName"].ToString();
                    string strDuty = Request["Duty"].ToString();
                    string strOffice = Request["Office"].ToString();
                    string strUserKind = Request["UserKind"].ToString();
                    this.txbUserNO.Text = strUserNO;
                    this.txbUserName.Text = strUserName;
                    this.ddlDuty.SelectedItem.Text = strDuty;
                    this.ddlOffice.SelectedItem.Text = strOffice;
                    this.ddlUserKind.SelectedItem.Text = strUserKind;
                    // Saving the criteria in ViewState lets btnOK_Click redraw this same filtered
                    // list after a postback.
                    this.ViewState["UserNO"] = strUserNO;
                    this.ViewState["UserName"] = strUserName;
                    this.ViewState["Duty"] = strDuty;
                    this.ViewState["Office"] = strOffice;
                    this.ViewState["UserKind"] = strUserKind;
                    this.ViewState["Key"] = "true";
                    CreatePageByKey(strUserNO, strUserName, strDuty, strOffice, 
                            strUserKind);
                }
            }
        }
        
        /// <summary>
        /// Fills the duty filter. The first entry, "全部" ("all"), has value -1, and GetWhere and
        /// btnFind_Click treat that text as no filter. Each Duty row follows, with its text and ID.
        /// </summary>
        private void AddDutyItems() {
            this.ddlDuty.Items.Clear();
            this.ddlDuty.Items.Add(new System.Web.UI.WebControls.ListItem("全部", "-1"));
            string sqlDutytable = " SELECT * FROM Duty";
            DataTable dtDuty = EvviTro.Userdb.CreateDataTable(sqlDutytable);
            if ((dtDuty.Rows.Count > 0)) {
                foreach (DataRow drDuty in dtDuty.Rows) {
                    string DutyID = drDuty["DutyID"].ToString();
                    string Duty = drDuty["Duty"].ToString();
                    this.ddlDuty.Items.Add(new System.Web.UI.WebControls.ListItem(Duty, DutyID));
                }
            }
        }
        
        /// <summary>
        /// Fills the office search filter and the office list used for batch delete from the same
        /// Office query. Both start with "全部" / -1, which btnBatchDel_Click reads as "every
        /// office".
        /// </summary>
        private void AddOfficeItems() {
            this.ddlOffice.Items.Clear();
            this.ddlOffice.Items.Add(new System.Web.UI.WebControls.ListItem("全部", "-1"));

            this.ddlOfficeDel.Items.Clear();
            this.ddlOfficeDel.Items.Add(new System.Web.UI.WebControls.ListItem("全部", "-1"));

            string sqlOfficetable = " SELECT * FROM Office";
            DataTable dtOffice = EvviTro.Userdb.CreateDataTable(sqlOfficetable);
            if ((dtOffice.Rows.Count > 0)) {
                foreach (DataRow drOffice in dtOffice.Rows) {
                    string OfficeID = drOffice["OfficeID"].ToString();
                    string Office = drOffice["Office"].ToString();
                    this.ddlOffice.Items.Add(new System.Web.UI.WebControls.ListItem(Office, OfficeID));
                    this.ddlOfficeDel.Items.Add(new System.Web.UI.WebControls.ListItem(Office, OfficeID));
                }
            }
        }
        
        /// <summary>
        /// Fills the user-kind filter with "全部" / -1 first and then one entry per UserKind row.
        /// </summary>
        private void AddUserKindItems() {
            this.ddlUserKind.Items.Clear();
            this.ddlUserKind.Items.Add(new System.Web.UI.WebControls.ListItem("全部", "-1"));
            string sqlUserKindtable = " SELECT * FROM UserKind";
            DataTable dtUserKind = EvviTro.Userdb.CreateDataTable(sqlUserKindtable);
            if ((dtUserKind.Rows.Count > 0)) {
                foreach (DataRow drUserKind in dtUserKind.Rows) {
                    String UserKindKindID = drUserKind["UserKindID"].ToString();
                    String UserKindKind = drUserKind["UserKind"].ToString();
                    this.ddlUserKind.Items.Add(new System.Web.UI.WebControls.ListItem(UserKindKind, UserKindKindID));
                }
            }
        }

        /// <summary>
        /// 删除用户
        /// </summary>
        private void DelUsers(string UserIDs) 
        {
       
            string sqlRead = "";
            string logFilename = "";
            string MainLogFileName = "";
            string sqlDelLog, sqlDelMainLog;
            int n = 0;
            string[] aryUserID = UserIDs.Split(new char[] { ',' });
            foreach (string UserID in aryUserID)
            {
                // userValidate returns 0 only when the user has added no exam and no random exam,
                // so only those users are deleted.
                if (userValidate(int.Parse(UserID)) == 0)
                {
                    // The per-reply log files are named from the log and reply IDs, so they are
                    // removed before the reply rows that hold those IDs are deleted. Only the
                    // first matching row is used. Example: LogID 7 and ReplyLogID 12 map to
                    // ExamLog\RandExamLog_7_12.db and ExamMaindb\RandExamLogTest_7_12.db.
                    sqlRead = "SELECT RandExamReplyLogID, RandExamLogID FROM RandExamReplyLog WHERE UserID = {0}";
                    sqlRead = string.Format(sqlRead, UserID);
                    DataTable dt = EvviTro.Userdb.CreateDataTable(sqlRead);
                    if (dt.Rows.Count > 0)
                    {
                        logFilename = "ExamLog\\RandExamLog_{0}_{1}.db";
                        string ReplyLogID = dt.Rows[0]["RandExamReplyLogID"].ToString();
                        string LogID = dt.Rows[0]["RandExamLogID"].ToString();
                        logFilename = String.Format(logFilename, LogID, ReplyLogID);
                        // MapPath resolves the relative path against the current request's folder.
                        // Files are deleted only if they exist, so a missing file is not an error.
                        logFilename = HttpContext.Current.Server.MapPath(logFilename);
                        if (File.Exists(logFilename)) File.Delete(logFilename);
                        MainLogFileName = "ExamMaindb\\RandExamLogTest_{0}_{1}.db";
                        MainLogFileName = String.Format(MainLogFileName, LogID, ReplyLogID);
                        MainLogFileName = HttpContext.Current.Server.MapPath(MainLogFileName);
                        if (File.Exists(MainLogFileName)) File.Delete(MainLogFileName);

                    }
                    // Same file cleanup for ordinary exams, giving
                    // ExamLog\ExamLog_{LogID}_{ReplyLogID}.db. There is no ExamMaindb copy here.
                    sqlRead = "SELECT ExamReplyLogID, ExamLogID FROM ExamReplyLog WHERE UserID = {0}";
                    sqlRead = string.Format(sqlRead, UserID);
                    dt = EvviTro.Userdb.CreateDataTable(sqlRead);
                    if (dt.Rows.Count > 0)
                    {
                        string ReplyLogID = dt.Rows[0]["ExamReplyLogID"].ToString();
                        string LogID = dt.Rows[0]["ExamLogID"].ToString();
                        logFilename = "ExamLog\\ExamLog_{0}_{1}.db";
                        logFilename = String.Format(logFilename, LogID, ReplyLogID);
                        logFilename = HttpContext.Current.Server.MapPath(logFilename);
                        if (File.Exists(logFilename)) File.Delete(logFilename);
                       
                    }
                    // delete log recode from system
                    sqlDelLog = "DELETE FROM ExamReplyLog WHERE UserID = ({0})";
                    sqlDelLog = string.Format(sqlDelLog, UserID);
                    EvviTro.Userdb.ExecuteSQL(sqlDelLog);

                    // delete log recode from system
                    sqlDelLog = "DELETE FROM RandExamReplyLog WHERE UserID = ({0})";
                    sqlDelLog = string.Format(sqlDelLog, UserID);
                    EvviTro.Userdb.ExecuteSQL(sqlDelLog);

                    // delete user from system
                    sqlDelMainLog = "DELETE FROM TestUser WHERE UserID = ({0})";
                    sqlDelMainLog = string.Format(sqlDelMainLog, UserID);
                    EvviTro.Userdb.ExecuteSQL(sqlDelMainLog);

                    EvviTro.prg.AddOperateLog(this.Page, "删除用户及所对应的答题记录", sqlDelMainLog);
                }
                else
                {
                    n++;
                }

            }
            // n counts the users skipped because userValidate returned nonzero. The alert is a
            // script block written straight into the response.
            if (n > 0)//出题人不能删除
            {
                Response.Write("<script>alert('出题人的有试卷未删除不可以删除出题人，必须删除他们的试卷才能删除出题人');</script>");
            }
        }
        
        /// <summary>
        /// Sets IsLock to the text 'TRUE' for every listed ID. FillTableRows later reads that text
        /// back with Convert.ToBoolean.
        /// </summary>
        private void LockUsers(string UserIDs) {
            string sqlUpdate = "UPDATE TestUser SET IsLock='TRUE' WHERE UserID IN ({0})";
            sqlUpdate = string.Format(sqlUpdate, GetSafeIDs(UserIDs));
            EvviTro.Userdb.ExecuteSQL(sqlUpdate);
            EvviTro.prg.AddOperateLog(this.Page, "锁定用户", sqlUpdate);
        }
        
        /// <summary>
        /// The counterpart of LockUsers. It writes 'FALSE' for the same kind of comma-separated ID
        /// list.
        /// </summary>
        private void UnLockUsers(string UserIDs) {
            string sqlUpdate = "UPDATE TestUser SET IsLock='FALSE' WHERE UserID IN ({0})";
            sqlUpdate = string.Format(sqlUpdate, GetSafeIDs(UserIDs));
            EvviTro.Userdb.ExecuteSQL(sqlUpdate);
            EvviTro.prg.AddOperateLog(this.Page, "解锁用户", sqlUpdate);
        }

        /// <summary>
        /// Rebuilds the ID list from only the pieces that parse as integers after trimming. Other
        /// pieces are dropped and a null input counts as empty. Example: " 3, x,5" gives "3,5". If
        /// nothing parses, the result is empty and the IN () list has no IDs.
        /// </summary>
        private static string GetSafeIDs(string UserIDs) {
            System.Collections.Generic.List<string> ids = new System.Collections.Generic.List<string>();
            foreach (string id in (UserIDs ?? "").Split(',')) {
                int value;
                if (int.TryParse(id.Trim(), out value)) {
                    ids.Add(value.ToString());
                }
            }
            return string.Join(",", ids.ToArray());
        }
        
        /// <summary>
        /// Removes every row after the first four, working from the end so the indexes still to be
        /// visited stay valid. The first four rows are the fixed header rows. Example: with 10
        /// rows, indexes 9 down to 4 go and rows 0–3 remain.
        /// </summary>
        private void ClearTable() {
            if ((this.tableUser.Rows.Count > 4)) {
                int Count = (this.tableUser.Rows.Count - 1);
                for (int i = Count; (i > 3); i--) {
                    HtmlTableRow tr = this.tableUser.Rows[i];
                    this.tableUser.Rows.Remove(tr);
                }
            }
        }
        
        private void CreatePage() {
            ClearTable();
            // A UserCount in the query string skips the COUNT query. strLink puts the count into
            // every pager link, so the COUNT runs only when a page is reached without it.
            int UserCount = -1;
            if ((Request.QueryString["UserCount"] != null)) {
                UserCount = System.Convert.ToInt32(Request.QueryString["UserCount"].ToString());
            }
            if ((UserCount == -1)) {
                string sqlCount = "SELECT COUNT(*) FROM TestUser";
                DataTable dtCount = EvviTro.Userdb.CreateDataTable(sqlCount);
                DataRow drCount = dtCount.Rows[0];
                UserCount = System.Convert.ToInt32(drCount[0].ToString());
            }
            int Curpage = 1;
            if ((Request.QueryString["page"] != null)) {
                Curpage = System.Convert.ToInt32(Request.QueryString["page"].ToString());
            }
            // Fixed page size of 20. prg.MultiPage gets the total, the page size, the current page
            // and the link base, and returns the pager markup that fills lt_MultiPage.
            int Numpage = 20;
            string strLink = "Admin_User_Manage.aspx?UserCount={0}&";
            strLink = string.Format(strLink, UserCount);
            int TotalCount = UserCount;
            string Param = "";
            string firstchar = "";
            string listchar = "";
            int Countpage;
            lt_MultiPage.Text = prg.MultiPage(TotalCount, Numpage, Curpage, 
                    strLink, Param, firstchar, listchar, out Countpage);
            string sqlUserList;
            // Page 1 needs no OFFSET. For later pages the offset is Numpage*(Curpage-1). Example:
            // page 3 gives LIMIT 20 OFFSET 40, which is users 41–60 in UserID order.
            if ((Curpage == 1)) {
                // LEFT JOINs keep users whose kind, office or duty has no match, and IFNULL turns
                // those missing names into empty strings so the table cells show blank.
                sqlUserList = @"SELECT A.[UserID], A.[UserNO], A.[UserName],A.[UserPower], IFNULL(C.[Office],'') AS Office, A.[IsLock], IFNULL(B.[UserKind],'') AS UserKind,IFNULL(D.[Duty],'') AS Duty" +
                    " FROM [TestUser] A" +
                        " LEFT JOIN [UserKind] B" +
                        "  ON A.[UserKindID]=B.[UserKindID]" +
                        " LEFT JOIN [Office] C" +
                        " ON A.[OfficeID]=C.[OfficeID]" +
                        " LEFT JOIN [Duty] D" +
                        "  ON A.[DutyID]=D.[DutyID]" +
                        " ORDER BY A.[UserID] ASC LIMIT {0}";
                sqlUserList = string.Format(sqlUserList, Numpage);
            }
            else {
                sqlUserList = @"SELECT A.[UserID], A.[UserNO], A.[UserName],A.[UserPower], IFNULL(C.[Office],'') AS Office, A.[IsLock], IFNULL(B.[UserKind],'') AS UserKind,IFNULL(D.[Duty],'') AS Duty" +
                    " FROM [TestUser] A" +
                        " LEFT JOIN [UserKind] B" +
                        "  ON A.[UserKindID]=B.[UserKindID]" +
                        " LEFT JOIN [Office] C" +
                        " ON A.[OfficeID]=C.[OfficeID]" +
                        " LEFT JOIN [Duty] D" +
                        "  ON A.[DutyID]=D.[DutyID]" +
                        " ORDER BY A.[UserID] ASC LIMIT {0} OFFSET {1}";
                sqlUserList = string.Format(sqlUserList, Numpage, Numpage*(Curpage-1));
            }
            DataTable dtUser = EvviTro.Userdb.CreateDataTable(sqlUserList);
            // An empty key URL means the row links carry only Action, UserID and page, so after an
            // action Page_Load returns to the paged list.
            this.FillTableRows(dtUser, Curpage, "");
        }

        /// <summary>
        /// GetWhere puts values inside double quotes, so each quote inside a value is doubled to
        /// stay part of the text. Example: a"b becomes a""b. A null value is returned as null.
        /// </summary>
        private static string EscapeText(string value) {
            return (value == null) ? value : value.Replace("\"", "\"\"");
        }
        
        /// <summary>
        /// Builds one LIKE "%value%" clause for each non-empty text box and for each list not set
        /// to "全部", joined with AND. Duty, office and kind are matched by their names, not their
        /// IDs.
        /// </summary>
        private string GetWhere(string UserNO, string UserName, string Duty, string Office, string UserKind) {
            string strWhere = "";
            if ((UserNO != "")) {
                strWhere = (strWhere 
                            + string.Format(" UserNO LIKE \"%{0}%\" AND ", EscapeText(UserNO)));
            }
            if ((UserName != "")) {
                strWhere = (strWhere 
                            + string.Format(" UserName LIKE \"%{0}%\" AND ", 
                                EscapeText(UserName)));
            }
            if ((Duty != "全部")) {
                strWhere = (strWhere 
                            + string.Format(" Duty LIKE \"%{0}%\" AND ", EscapeText(Duty)));
            }
            if ((Office != "全部")) {
                strWhere = (strWhere 
                            + string.Format(" Office LIKE \"%{0}%\" AND ", EscapeText(Office)));
            }
            if ((UserKind != "全部")) {
                strWhere = (strWhere 
                            + string.Format(" UserKind LIKE \"%{0}%\" AND ", 
                                EscapeText(UserKind)));
            }
            // Every clause ends in " AND ", so the last five characters are cut before " WHERE "
            // is added. Example: only UserNO "12" gives " WHERE  UserNO LIKE "%12%" ". With no
            // criteria the result is "", and the queries have no filter.
            if ((strWhere != "")) {
                strWhere = (" WHERE " + strWhere.Remove((strWhere.Length - 5)));
            }
            return strWhere;
        }
        
        /// <summary>
        /// Builds the query string that row links carry in search mode, always in the order UserNO,
        /// UserName, Duty, Office, UserKind, then Key=true. Page_Load reads these same names back
        /// to restore the search.
        /// </summary>
        private string GetKeyUrl(string UserNO, string UserName, string Duty, string Office, string UserKind) {
            string sKeyUrl = "";
            sKeyUrl = (sKeyUrl + string.Format("UserNO={0}&", UserNO));
            sKeyUrl = (sKeyUrl + string.Format("UserName={0}&", UserName));
            sKeyUrl = (sKeyUrl + string.Format("Duty={0}&", Duty));
            sKeyUrl = (sKeyUrl + string.Format("Office={0}&", Office));
            sKeyUrl = (sKeyUrl + string.Format("UserKind={0}&", UserKind));
            sKeyUrl = (sKeyUrl + "Key=true");
            return sKeyUrl;
        }
        
        /// <summary>
        /// Runs the same filter twice: once as COUNT(*) for the result message and once for the
        /// rows. The filtered list is not paged and shows every match ordered by UserID.
        /// </summary>
        private void CreatePageByKey(string UserNO, string UserName, string Duty, string Office, string UserKind) {
            this.ClearTable();
            string sKeyUrl = GetKeyUrl(UserNO, UserName, Duty, Office, UserKind);
            string strWhere = GetWhere(UserNO, UserName, Duty, Office, UserKind);
            string sqlCount = "SELECT COUNT(*)" +
            " FROM TestUser A LEFT JOIN UserKind B" +
            " ON A.[UserKindID]=B.[UserKindID]" +
            " LEFT JOIN [Office] C ON A.[OfficeID]=C.[OfficeID]" +
            " LEFT JOIN [Duty] D ON A.[DutyID]=D.[DutyID]" +
            " {0}";
            sqlCount = string.Format(sqlCount, strWhere);
            DataTable dtCount = EvviTro.Userdb.CreateDataTable(sqlCount);
            DataRow drCount = dtCount.Rows[0];
            int UserCount = System.Convert.ToInt32(drCount[0].ToString());
            string strPageParam = "查询到{0}条符合条件的数据";
            strPageParam = string.Format(strPageParam, UserCount);
            this.lt_MultiPage.Text = strPageParam;
            string sqlUserList = @"SELECT A.[UserID], A.[UserNO], A.[UserName],A.[UserPower], IFNULL(C.[Office],'') AS Office,A.[IsLock],IFNULL(B.[UserKind],'') AS UserKind,IFNULL(D.[Duty],'') AS Duty" +
                " FROM [TestUser] A" +
                " LEFT JOIN [UserKind] B ON A.[UserKindID]=B.[UserKindID]" +
                " LEFT JOIN [Office] C ON A.[OfficeID]=C.[OfficeID]" +
                " LEFT JOIN [Duty] D ON A.[DutyID]=D.[DutyID]" +
                " {0} ORDER BY A.[UserID]";
            sqlUserList = string.Format(sqlUserList, strWhere);
            DataTable dtUser = EvviTro.Userdb.CreateDataTable(sqlUserList);
            // Curpage -1 goes into the links' page value. Page_Load ignores it, because Key=true
            // in the same link selects the search branch.
            this.FillTableRows(dtUser, -1, sKeyUrl);
        }
        
        /// <summary>
        /// Adds one row per user to tableUser after the fixed header rows. The cells are added in
        /// this order: checkbox, ID, number, name, permission caption, duty, kind, office, locked
        /// flag, actions. The order comes from the Add calls, not from the variable numbers, so tc9
        /// (duty) sits before tc5.
        /// </summary>
        private void FillTableRows(DataTable tblUser, int Curpage, string sKeyUrl) {
            foreach (DataRow dr in tblUser.Rows) {
                HtmlTableRow tr = new HtmlTableRow();
                tr.EnableViewState = true;
                HtmlTableCell tc0 = new HtmlTableCell();
                HtmlTableCell tc1 = new HtmlTableCell();
                HtmlTableCell tc2 = new HtmlTableCell();
                HtmlTableCell tc3 = new HtmlTableCell();
                HtmlTableCell tc4 = new HtmlTableCell();
                HtmlTableCell tc5 = new HtmlTableCell();
                HtmlTableCell tc6 = new HtmlTableCell();
                HtmlTableCell tc7 = new HtmlTableCell();
                HtmlTableCell tc8 = new HtmlTableCell();
                HtmlTableCell tc9 = new HtmlTableCell();
                tc0.Attributes.Add("class", "forumrow");
                tc1.Attributes.Add("class", "forumrow");
                tc2.Attributes.Add("class", "forumrow");
                tc3.Attributes.Add("class", "forumrow");
                tc4.Attributes.Add("class", "forumrow");
                tc5.Attributes.Add("class", "forumrow");
                tc6.Attributes.Add("class", "forumrow");
                tc7.Attributes.Add("class", "forumrow");
                tc8.Attributes.Add("class", "forumrow");
                tc9.Attributes.Add("class", "forumrow");
                string sessionid = Session["UserID"].ToString();
                string userid = dr["UserID"].ToString().Trim();
                // The logged-in user gets no checkbox, so GetUserIDs can never pick that user for
                // a batch delete, lock or unlock.
                if ((sessionid != userid)) {
                    HtmlInputCheckBox rtrAssayCheck = new HtmlInputCheckBox();
                    rtrAssayCheck.Value = userid;
                    // The ID contains "UserID", which is the text GetUserIDs looks for in posted
                    // form keys. The value is the user's ID.
                    rtrAssayCheck.ID = ("cbbUserID_" + dr["UserID"].ToString().Trim());
                    rtrAssayCheck.EnableViewState = true;
                    tc0.Controls.Add(rtrAssayCheck);
                }
                tr.Cells.Add(tc0);
                tc1.InnerText = dr["UserID"].ToString().Trim();
                tc1.Align = "center";
                tr.Cells.Add(tc1);
                tc2.InnerText = dr["UserNO"].ToString().Trim();
                tc2.Align = "center";
                tr.Cells.Add(tc2);
                tc3.InnerText = dr["UserName"].ToString().Trim();
                tr.Cells.Add(tc3);
                // UserPower is stored as a number and converted to a caption by
                // prg.GetUserPowerCaption. A non-numeric value makes Convert.ToInt32 throw.
                tc4.InnerText = prg.GetUserPowerCaption(Convert.ToInt32(dr["UserPower"].ToString()));
                tr.Cells.Add(tc4);

                tc9.InnerText = dr["Duty"].ToString().Trim();
                tr.Cells.Add(tc9);
                tc5.InnerText = dr["UserKind"].ToString().Trim();
                tr.Cells.Add(tc5);
                tc6.InnerText = dr["Office"].ToString().Trim();
                tr.Cells.Add(tc6);
                // IsLock must hold text that Convert.ToBoolean accepts, such as the 'TRUE'/'FALSE'
                // values written by LockUsers and UnLockUsers. Locked users show 是 ("yes") in red,
                // others 否 ("no").
                if (Convert.ToBoolean(dr["IsLock"].ToString())) {
                    tc7.InnerHtml = "<font color=#FF0000>是<font>";
                }
                else {
                    tc7.InnerText = "否";
                }
                tc7.Align = "center";

                tr.Cells.Add(tc7);
                // The logged-in user's own row has only the edit link, with no delete, lock or
                // unlock.
                if (userid == sessionid)
                {
                    tc8.InnerHtml = string.Format("<a href='Admin_User.aspx?Action=modi&UserID={0}'>修改</a>", userid);
                }
                else
                {
                    // Each action link carries the page and the search query string, so Page_Load
                    // can redraw the same view after the action. The query string is
                    // attribute-encoded, and any ">" left over is also replaced.
                    tc8.InnerHtml = string.Format("<a href='Admin_User.aspx?Action=modi&UserID={0}'>修改</a>&nbsp;<a href='Admin_User_Manage.aspx?Action=del&UserID={0}&page={1}&{2}' onClick=\"return confirm('确定要删除此用户吗？');\">删除</a>&nbsp;<a href='Admin_User_Manage.aspx?Action=lock&UserID={0}&page={1}&{2}'onClick=\"return confirm('确定要锁定此用户吗？');\">锁定</a>&nbsp;<a href='Admin_User_Manage.aspx?Action=unlock&UserID={0}&page={1}&{2}'onClick=\"return confirm('确定要解锁此用户吗？');\">解锁</a>", userid, Curpage, HttpUtility.HtmlAttributeEncode(sKeyUrl).Replace(">", "&gt;"));
                }
                tr.Cells.Add(tc8);
                this.tableUser.Rows.Add(tr);
            }
        }
        
        /// <summary>
        /// Collects the value of every posted form field whose key contains "UserID" (the checked
        /// row boxes) into a comma-separated list. Unchecked boxes are not posted. The trailing
        /// comma is cut, and "" means nothing was selected.
        /// </summary>
        private string GetUserIDs() {
            int count = Request.Form.Keys.Count;
            string strUserIDs = "";
            for (int i = 0; (i < count); i++) {
                string objName = Request.Form.Keys[i].ToString().Trim();
                if ((objName.IndexOf("UserID") != -1)) {
                    string UserID = Request.Form[i].ToString().Trim();
                    strUserIDs = (strUserIDs + (UserID + ","));
                }
            }
            if ((strUserIDs != "")) {
                strUserIDs = strUserIDs.Substring(0, (strUserIDs.Length - 1));
            }
            return strUserIDs;
        }
        
        protected void btnAddUser_Click(object sender, System.EventArgs e) {
            // Sends the browser to the user editor with no Action, which is its add mode.
            Response.Redirect("Admin_User.aspx");
        }
        
        /// <summary>
        /// Applies the operation chosen in rblOprate to the checked users, then redraws the list.
        /// The list is redrawn even when nothing was checked.
        /// </summary>
        protected void btnOK_Click(object sender, System.EventArgs e) {
            string strUserIDs = GetUserIDs();
            if ((strUserIDs != "")) {
                // Reads the raw posted value: 删除 deletes, 锁定 locks and 解锁 unlocks. Any other value
                // leaves the data unchanged.
                string rblOprate = Request.Form.GetValues("rblOprate")[0];
                switch (rblOprate) {
                    case "删除":
                        this.DelUsers(strUserIDs);
                        break;
                    case "锁定":
                        this.LockUsers(strUserIDs);
                        break;
                    case "解锁":
                        this.UnLockUsers(strUserIDs);
                        break;
                }
            }
            // ViewState Key is set only by a restored or new search. Without it the paged list is
            // drawn. With it, the stored criteria repeat the search.
            if (((this.ViewState["Key"] == null) 
                        || (this.ViewState["Key"].ToString() == ""))) {
                this.CreatePage();
            }
            else {
                string strUserNO = this.ViewState["UserNO"].ToString();
                string strUserName = this.ViewState["UserName"].ToString();
                string strDuty = this.ViewState["Duty"].ToString();
                string strOffice = this.ViewState["Office"].ToString();
                string strUserKind = this.ViewState["UserKind"].ToString();
                this.CreatePageByKey(strUserNO, strUserName, strDuty, strOffice, 
                        strUserKind);
            }
        }
        
        /// <summary>
        /// The list entries are matched by their text, not their value, because GetWhere compares
        /// names and the text "全部".
        /// </summary>
        protected void btnFind_Click(object sender, System.EventArgs e) {
            string UserNO = this.txbUserNO.Text.Trim();
            string UserName = this.txbUserName.Text.Trim();
            string Duty = this.ddlDuty.SelectedItem.Text;
            string Office = this.ddlOffice.SelectedItem.Text;
            string UserKind = this.ddlUserKind.SelectedItem.Text;
            // Joins all criteria, with "全部" counted as empty, only to test whether anything was
            // entered. If the result is empty, a message asks for search conditions and the search
            // does not run.
            string strFind = (UserNO + (UserName + ((Duty == "全部" ? "" : Duty) + ((Office == "全部" ? "" : Office) + (UserKind == "全部" ? "" : UserKind)))));
            if ((strFind == "")) {
                prg.ShowMSG(this.Page, "请填写查询条件");
                return;
            }
            this.ViewState["UserNO"] = UserNO;
            this.ViewState["UserName"] = UserName;
            this.ViewState["Duty"] = Duty;
            this.ViewState["Office"] = Office;
            this.ViewState["UserKind"] = UserKind;
            this.ViewState["Key"] = "true";
            this.CreatePageByKey(UserNO, UserName, Duty, Office, UserKind);
        }
        
        protected void btnShowAll_Click(object sender, System.EventArgs e) {
            // Redirecting with no query string clears Key and UserCount, so Page_Load shows page 1
            // of the full list with a fresh count.
            Response.Redirect("Admin_User_Manage.aspx");
        }
        
        /// <summary>
        /// Exports every user, joined with kind, office and duty names, to User.xls beside the
        /// page, sends it to the browser and removes it.
        /// </summary>
        protected void btnExcel_Click(object sender, System.EventArgs e) {
            string sqlExcel = @"SELECT A.*, IFNULL(C.[Office],'') AS Office, A.[IsLock],IFNULL(B.[UserKind],'') AS UserKind,IFNULL(D.[Duty],'') AS Duty" +
                " FROM [TestUser] A" +
                " LEFT JOIN [UserKind] B ON A.[UserKindID]=B.[UserKindID]" +
                " LEFT JOIN [Office] C ON A.[OfficeID]=C.[OfficeID]" +
                " LEFT JOIN [Duty] D ON A.[DutyID]=D.[DutyID]" +
                " ORDER BY A.[UserID] ASC";
            EvviTro.Userdb.CreateDataTable(sqlExcel);
            
            SQLiteConnection sqlConn = Userdb.CreateConnection();
            SQLiteDataAdapter sqlA = new SQLiteDataAdapter(sqlExcel, sqlConn);
            sqlConn.Close();
            DataSet ds = new DataSet();
            // The connection is closed before Fill, and DbDataAdapter.Fill opens a closed
            // connection itself and closes it again afterwards.
            sqlA.Fill(ds, "Bulletin");
            DataTable TableBulletin = ds.Tables["Bulletin"];
            SmartExcel smartx = new SmartExcel();
            string fileexcel = "User.xls";
            fileexcel = Server.MapPath(fileexcel);
            smartx.CreateFile(fileexcel);
            //不打印网格线
            smartx.PrintGridLines = false;
            MarginTypes top = MarginTypes.xlsTopMargin;
            MarginTypes left = MarginTypes.xlsLeftMargin;
            MarginTypes right = MarginTypes.xlsRightMargin;
            MarginTypes bottom = MarginTypes.xlsBottomMargin;
            double num = 1.5;
            smartx.SetMargin(top, num);
            smartx.SetMargin(left, num);
            smartx.SetMargin(right, num);
            smartx.SetMargin(bottom, num);
            
            ValueTypes valuetype = ValueTypes.xlsText;
            CellFont font = CellFont.xlsFont1;
            CellAlignment alignment = CellAlignment.xlsLeftAlign;
            CellHiddenLocked cellhidden = CellHiddenLocked.xlsNormal;
            // Row 1 holds the 13 column headings. Each user then takes the next row, starting at
            // 2, with columns 1–13 in the same order as the headings.
            int delRow = 1;
            int delCol = 0;
            smartx.WriteValue(valuetype, font, alignment, cellhidden, delRow, 
                    1, "编号", delCol);
            smartx.WriteValue(valuetype, font, alignment, cellhidden, delRow, 
                    2, "用户名", delCol);
            smartx.WriteValue(valuetype, font, alignment, cellhidden, delRow, 
                    3, "密码", delCol);
            smartx.WriteValue(valuetype, font, alignment, cellhidden, delRow, 
                    4, "权限", delCol);
            smartx.WriteValue(valuetype, font, alignment, cellhidden, delRow, 
                    5, "性别", delCol);
            smartx.WriteValue(valuetype, font, alignment, cellhidden, delRow, 
                    6, "出生日期", delCol);
            smartx.WriteValue(valuetype, font, alignment, cellhidden, delRow, 
                    7, "锁定", delCol);
            smartx.WriteValue(valuetype, font, alignment, cellhidden, delRow, 
                    8, "电话", delCol);
            smartx.WriteValue(valuetype, font, alignment, cellhidden, delRow, 
                    9, "住址", delCol);
            smartx.WriteValue(valuetype, font, alignment, cellhidden, delRow, 
                    10, "用户类别", delCol);
            smartx.WriteValue(valuetype, font, alignment, cellhidden, delRow, 
                    11, "科室", delCol);
            smartx.WriteValue(valuetype, font, alignment, cellhidden, delRow, 
                    12, "职称", delCol);
            smartx.WriteValue(valuetype, font, alignment, cellhidden, delRow, 
                    13, "身份证号", delCol);
            if ((TableBulletin.Rows.Count > 0)) {
                foreach (DataRow dr in TableBulletin.Rows) {
                    delRow = (delRow + 1);
                    smartx.WriteValue(valuetype, font, alignment, cellhidden, delRow, 
                            1, dr["UserNO"].ToString(), delCol);
                    smartx.WriteValue(valuetype, font, alignment, cellhidden, delRow, 
                            2, dr["UserName"].ToString(), delCol);
                    smartx.WriteValue(valuetype, font, alignment, cellhidden, delRow, 
                            3, dr["UserPSW"].ToString(), delCol);
                    smartx.WriteValue(valuetype, font, alignment, cellhidden, delRow, 
                            4, dr["UserPower"].ToString(), delCol);
                    smartx.WriteValue(valuetype, font, alignment, cellhidden, delRow, 
                            5, dr["UserSex"].ToString(), delCol);
                    smartx.WriteValue(valuetype, font, alignment, cellhidden, delRow, 
                            6, dr["Birthday"].ToString(), delCol);
                    smartx.WriteValue(valuetype, font, alignment, cellhidden, delRow, 
                            7, dr["IsLock"].ToString(), delCol);
                    smartx.WriteValue(valuetype, font, alignment, cellhidden, delRow, 
                            8, dr["UserTel"].ToString(), delCol);
                    smartx.WriteValue(valuetype, font, alignment, cellhidden, delRow, 
                            9, dr["UserAddress"].ToString(), delCol);
                    smartx.WriteValue(valuetype, font, alignment, cellhidden, delRow, 
                            10, dr["UserKind"].ToString(), delCol);
                    smartx.WriteValue(valuetype, font, alignment, cellhidden, delRow, 
                            11, dr["Office"].ToString(), delCol);
                    smartx.WriteValue(valuetype, font, alignment, cellhidden, delRow, 
                            12, dr["Duty"].ToString(), delCol);
                    smartx.WriteValue(valuetype, font, alignment, cellhidden, delRow, 
                            13, dr["UserIdCard"].ToString(), delCol);
                }
            }
            smartx.CloseFile();
            // Runs only if CloseFile produced the file. The Normal attribute is set before
            // File.Delete removes the file from disk.
            if ((File.Exists(fileexcel) == true)) {
                prg.FileDownloadAndDelete(fileexcel);
                File.SetAttributes(fileexcel, System.IO.FileAttributes.Normal);
                File.Delete(fileexcel);
            }
        }
        /// <summary>
        /// Deletes all users except the logged-in one, or only those in the office chosen in
        /// ddlOfficeDel. The rules in DelUsers still apply, so users who have added exams stay.
        /// Then it redraws the paged list.
        /// </summary>
        protected void btnBatchDel_Click(object sender, EventArgs e)
        {

           string SessionUserID = Session["UserID"].ToString();

           int OfficeID = int.Parse(ddlOfficeDel.SelectedValue);

           string sqlGetUserByOffice = string.Format("select UserID from TestUser where UserID<>{0} ", SessionUserID);
           // The "全部" entry has value -1, so only a real office ID adds the OfficeID filter.
           if (OfficeID > -1)//not equal to all
           {
               sqlGetUserByOffice += string.Format(" and OfficeID={0}", OfficeID);
           }
            System.Data.DataTable dtUser=EvviTro.Userdb.CreateDataTable(sqlGetUserByOffice);
           if (dtUser.Rows.Count > 0)
           {
               string userIDs = "";
               foreach (DataRow dr in dtUser.Rows)
               {
                   userIDs += dr[0].ToString()+",";
               }
               // Removes the trailing comma so DelUsers gets a plain list such as "4,9,15".
               userIDs=userIDs.Substring(0, userIDs.Length-1);
               //delete user
               DelUsers(userIDs);
               //reload main interface
               CreatePage();
           }
           else {
               prg.ShowMSG(this.Page, "该科室没有用户！");
               //reload main interface
               CreatePage();
           }
            
        }

        /// <summary>
        /// Returns 1 if the user is the adding user of at least one exam log or random exam log,
        /// otherwise 0. Example: counts 0 and 2 add up to 2, so the result is 1.
        /// </summary>
        protected int userValidate(int userid) {
            int i;
            string strSql = string.Format("select  count(examlogid) from examlog where  adduserid={0} ", userid);
            string strSql2 = string.Format("select count(Randexamlogid) from randexamlog where  adduserid={0}", userid);
            DataTable _dtTeacherId = EvviTro.Userdb.CreateDataTable(strSql);
            DataTable _dtTeacherId2 = EvviTro.Userdb.CreateDataTable(strSql2);
            if ((Int32.Parse(_dtTeacherId.Rows[0][0].ToString()) + Int32.Parse(_dtTeacherId2.Rows[0][0].ToString()) > 0))
            {
                i = 1;
                return i;
            }
            else
            {
                i = 0;
                return i;
            }
        }
    }
