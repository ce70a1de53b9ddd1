/*
 * Lists users flagged online in TestUser for an admin page, with paging, a field search, logging
 * users out singly or in bulk, and a tab-separated text export. Page_Load checks the login,
 * handles a single-user "del" action from the query string, fills three lookup dropdowns on first
 * load, then draws either users refreshed in the last three minutes or, when a Key parameter is
 * present, a filtered search. Search criteria are copied into ViewState so the logout handler can
 * redraw the same filtered list. Every view clears tableUser below its two header rows and refills
 * it through FillTableRows, and the export reads those rows back.
 */
namespace EvviTro
{
  
    using System;
    using System.Data;
    using System.Web;
    using System.Web.Security;
    using System.Web.SessionState;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;
    
	public partial class UserOnline : System.Web.UI.Page
	{
		protected void Page_Load(object sender, System.EventArgs e)
		{
            // Called before anything else, so the del action and every query below come after it.
            Admin_CheckLogin.CheckLogin(this);

            if (!this.IsPostBack)
            {
                if (Request.QueryString["Action"] != null)
                {
                    String sAction = Request.QueryString["Action"].ToLower().Trim();
                    // UserID is parsed whenever Action is present, even for actions other than
                    // del, so a missing or non-numeric UserID throws here.
                    int iUserID = int.Parse(Request.QueryString["UserID"]);
                    // Action is lowercased first, so the "Action=Del" links written by
                    // FillTableRows match the "del" case.
                    switch (sAction)
                    {
                        case "del":
                            {
                                Online.Del(iUserID);
                            }
                            break;
                    }
                }
                // Runs only on first load; on postbacks the items come back from view state. The
                // items must exist before SelectItemByText below looks them up.
                AddDutyItems();
                AddOfficeItems();
                AddUserKindItems();
            }

            // Request["Key"] searches the query string, form, cookies and server variables; links
            // built by GetKeyUrl carry Key=true and lead into the search branch.
            if ((Request["Key"] == null) || (Request["Key"].ToString() == ""))
            {
                this.CreatePage_3Minutes();
                return;
            }

            // With Key set, all six parameters are expected; a missing one makes Request[...] null
            // and ToString throws. GetKeyUrl always writes all six.
            string sUserNO = Request["UserNO"].ToString();
            string sUserName = Request["UserName"].ToString();
            string sDuty = Request["Duty"].ToString();
            string sOffice = Request["Office"].ToString();
            string sUserKind = Request["UserKind"].ToString();
            string sLoginIP = Request["LoginIP"].ToString();
            txbUserNO.Text = sUserNO;
            txbUserName.Text = sUserName;

            //按显示文本查找
            SelectItemByText(ddlDuty, sDuty);
            SelectItemByText(ddlOffice, sOffice);
            SelectItemByText(ddlUserKind, sUserKind);

            txbLoginIP.Text = sLoginIP;
            // The criteria go into ViewState so btnCancelOnline_Click can rerun the same search
            // after logging users out.
            this.ViewState["UserNO"] = sUserNO;
            this.ViewState["UserName"] = sUserName;
            this.ViewState["Duty"] = sDuty;
            this.ViewState["Office"] = sOffice;
            this.ViewState["UserKind"] = sUserKind;
            this.ViewState["LoginIP"] = sLoginIP;
            // This flag is what btnCancelOnline_Click tests to choose between the search and the
            // three-minute view.
            this.ViewState["Key"] = "true";
            CreatePageByKey(sUserNO, sUserName,sDuty, sOffice, sUserKind, sLoginIP);
        }

        /// <summary>
        /// Matches on display text, not value, because Duty, Office and UserKind travel through
        /// URLs as their texts; with no match the current selection is left as it is.
        /// </summary>
        private static void SelectItemByText(DropDownList ddlList, string sText)
        {
            ListItem oItem = ddlList.Items.FindByText(sText);
            if (oItem != null)
            {
                ddlList.SelectedIndex = ddlList.Items.IndexOf(oItem);
            }
        }

        /// <summary>
        /// Starts with the "全部" item (value -1) that GetWhere and btnFind_Click1 treat as no
        /// filter, then adds one item per Duty row with the Duty text and DutyID value; an empty
        /// table leaves only that first item.
        /// </summary>
        private void AddDutyItems()
        {
            //按Duty表填充下拉列表控件
            ddlDuty.Items.Clear();
            ddlDuty.Items.Add(new ListItem("全部", "-1"));
            String sCmd = " SELECT * FROM Duty";
            DataTable tblRet = Userdb.CreateDataTable(sCmd);
            if (tblRet.Rows.Count > 0)
            {
                String sValue;
                String sKey;
                foreach (DataRow row in tblRet.Rows)
                {
                    sValue = row["DutyID"].ToString();
                    sKey = row["Duty"].ToString();
                    ddlDuty.Items.Add(new ListItem(sKey, sValue));
                }
            }
        }

        /// <summary>
        /// Same pattern as AddDutyItems, using the Office table's Office text and OfficeID value.
        /// </summary>
        private void AddOfficeItems()
        {
            //按Office表填充下拉列表控件
            ddlOffice.Items.Clear();
            ddlOffice.Items.Add(new ListItem("全部", "-1"));
            String sCmd = " SELECT * FROM Office";
            DataTable tblRet = Userdb.CreateDataTable(sCmd);
            if (tblRet.Rows.Count > 0)
            {
                String sValue;
                String sKey;
                foreach (DataRow row in tblRet.Rows)
                {
                    sValue = row["OfficeID"].ToString();
                    sKey = row["Office"].ToString();
                    ddlOffice.Items.Add(new ListItem(sKey, sValue));
                }
            }
        }

        /// <summary>
        /// Same pattern as AddDutyItems, using the UserKind table's UserKind text and UserKindID
        /// value.
        /// </summary>
        private void AddUserKindItems()
        {
            //按UserKind表填充下拉列表控件
            ddlUserKind.Items.Clear();
            ddlUserKind.Items.Add(new ListItem("全部", "-1"));
            String sCmd = " SELECT * FROM UserKind";
            DataTable tblRet = Userdb.CreateDataTable(sCmd);
            if (tblRet.Rows.Count > 0)
            {
                String sValue;
                String sKey;
                foreach (DataRow row in tblRet.Rows)
                {
                    sValue = row["UserKindID"].ToString();
                    sKey = row["UserKind"].ToString();
                    ddlUserKind.Items.Add(new ListItem(sKey, sValue));
                }
            }
        }
        /// <summary>
        /// Scans every posted form field and keeps the value of each one whose name contains
        /// "UserID", which matches the cbbUserID_ checkboxes from FillTableRows; checkboxes post
        /// only when ticked, so ticking boxes with values 5 and 9 gives "5,9", and ticking none
        /// gives "".
        /// </summary>
        private string GetUserIDs()
        {
            //获得所选的UserID,可能为1个或者多个被选择.
            int i = Request.Form.Keys.Count;
            String sRet = "";
            for (int j = 0; j < i; j++)
            {
                String sKey = Request.Form.Keys[j].ToString().Trim();
                if (sKey.IndexOf("UserID") != -1)//先找到以"cbbUserID_"形式的CheckBox
                {
                    String sValue = Request.Form[j].ToString().Trim();
                    sRet += sValue + ",";
                }
            }
            if (sRet != "")//去掉最后一个逗号
            {
                // Drops the trailing comma, e.g. "5,9," becomes "5,9".
                sRet = sRet.Substring(0, sRet.Length - 1);
            }
            return sRet;
        }
        /// <summary>
        /// Hands the comma-separated ID string from GetUserIDs unchanged to Online.DelBetch.
        /// </summary>
        private void DelUsers(String UserIDs)
        {
            Online.DelBetch(UserIDs);
        }

        /// <summary>
        /// Keeps rows 0 and 1 as headers and removes the rest from the last one backwards so
        /// indexes stay valid; with 5 rows it removes 4, 3 and 2, and with 2 or fewer it does
        /// nothing.
        /// </summary>
        private void ClearTable()
        {
            if (this.tableUser.Rows.Count > 2)
            {
                int iRowCount = tableUser.Rows.Count - 1;
                for (int i = iRowCount; i > 1; i--)
                {                    
                    HtmlTableRow oRow = tableUser.Rows[i];                    
                    tableUser.Rows.Remove(oRow);
                }
            }
        }

        /// <summary>
        /// Shows every user with IsOnline='TRUE', with no refresh-time cutoff, 20 per page; a
        /// UserCount query value other than -1 skips the count query.
        /// </summary>
        private void CreatePage()
        {
            ClearTable();
            int iUserCount = -1;
            if (Request.QueryString["UserCount"] != null)
            {
                iUserCount = Convert.ToInt32(Request.QueryString["UserCount"].ToString());
            }

            if (iUserCount == -1)
            {
                //计算用户总数
                String sCmd = "SELECT COUNT(*) FROM TestUser WHERE [IsOnline]='TRUE'";
                DataTable tblUserCount = Userdb.CreateDataTable(sCmd);
                // COUNT(*) always returns exactly one row, so Rows[0] is present.
                DataRow rowUserCount = tblUserCount.Rows[0];
                iUserCount = Convert.ToInt32(rowUserCount[0].ToString());
            }

            int Curpage = 1;
            if (Request.QueryString["page"] != null)
            {
                Curpage = Convert.ToInt32(Request.QueryString["page"].ToString());
            }
            int PageSize = 20;//预设每页显示数量为20
            string PageUrl = "UserOnline.aspx?UserCount={0}&";
            // Gives "UserOnline.aspx?UserCount=-1&", so requests from these page links recount the
            // users instead of reusing a passed total.
            PageUrl = string.Format(PageUrl, -1);
            int UserCount = iUserCount;
            string sAppendBefore = "";
            string sAppendAfter = "";
            string sAppendTurnPage = "";
            int iPageCount;
            // prg.MultiPage gets the total, page size, current page and base URL, and its returned
            // text fills the pager literal.
            this.lt_MultiPage.Text = prg.MultiPage(UserCount, PageSize, Curpage, PageUrl, sAppendBefore, sAppendAfter, sAppendTurnPage, out iPageCount);
            String sCommandOnline;
            sCommandOnline = "SELECT [UserID],[UserNO],[UserName],[RefreshTime],[LoginTime],[LoginIP],[LastUrl],"
                            + "IFNULL(B.[Office],'') AS Office,IFNULL(C.[UserKind],'') AS UserKind,IFNULL(D.[Duty],'') AS Duty "
                            + "FROM [TestUser] A LEFT JOIN [Office] B ON A.[OfficeID]=B.[OfficeID] "
                            + "LEFT JOIN [UserKind] C ON A.[UserKindID]=C.[UserKindID] "
                            + "LEFT JOIN [Duty] D ON A.[DutyID]=D.[DutyID] "
                            + "WHERE [IsOnline]='TRUE' ORDER BY [RefreshTime] DESC";
            // Page 1 needs only LIMIT 20; page 3, for example, gives LIMIT 20 OFFSET 40, skipping
            // the first 40 rows in RefreshTime order.
            if (Curpage == 1)
            {
                sCommandOnline += " LIMIT {0}";
                sCommandOnline = string.Format(sCommandOnline, new Object[] { PageSize });
            }
            else
            {
                sCommandOnline += " LIMIT {0} OFFSET {1}";
                sCommandOnline = string.Format(sCommandOnline, new Object[] { PageSize, PageSize * (Curpage - 1) });//针对无ID字段采用查询头几条指令

            }

            DataTable tblUserOnline = Userdb.CreateDataTable(sCommandOnline);
            FillTableRows(tblUserOnline, Curpage,"");

        }

        /// <summary>
        /// Same as CreatePage but only counts and lists users whose RefreshTime is at or after the
        /// time three minutes ago; that cutoff is compared as the text DateTimeToStr produces, e.g.
        /// a request at 14:05:30 uses a cutoff ending in 14:02:30.
        /// </summary>
        private void CreatePage_3Minutes()
        {
            ClearTable();

            DateTime dt = DateTime.Now.AddMinutes(-3);
            string curDateTime = DateTimeToStr(dt);
            int iUserCount = -1;
            if (Request.QueryString["UserCount"] != null)
            {
                iUserCount = Convert.ToInt32(Request.QueryString["UserCount"].ToString());
            }

            if (iUserCount == -1)
            {
                //计算用户总数
                String sCmd = "SELECT COUNT(*) FROM TestUser WHERE [IsOnline]='TRUE' AND [RefreshTime]>='{0}'";
                // The count query and the row query below use the same cutoff string, so the pager
                // total matches the listed rows.
                sCmd = string.Format(sCmd, curDateTime);
                DataTable tblUserCount = Userdb.CreateDataTable(sCmd);
                DataRow rowUserCount = tblUserCount.Rows[0];
                iUserCount = Convert.ToInt32(rowUserCount[0].ToString());
            }

            int Curpage = 1;
            if (Request.QueryString["page"] != null)
            {
                Curpage = Convert.ToInt32(Request.QueryString["page"].ToString());
            }
            int PageSize = 20;//预设每页显示数量为20
            string PageUrl = "UserOnline.aspx?UserCount={0}&";
            PageUrl = string.Format(PageUrl, -1);
            int UserCount = iUserCount;
            string sAppendBefore = "";
            string sAppendAfter = "";
            string sAppendTurnPage = "";
            int iPageCount;
            this.lt_MultiPage.Text = prg.MultiPage(UserCount, PageSize, Curpage, PageUrl, sAppendBefore, sAppendAfter, sAppendTurnPage, out iPageCount);
            String sCommandOnline;
            sCommandOnline = "SELECT [UserID],[UserNO],[UserName],[RefreshTime],[LoginTime],[LoginIP],[LastUrl],"
                            + "IFNULL(B.[Office],'') AS Office,IFNULL(C.[UserKind],'') AS UserKind,IFNULL(D.[Duty],'') AS Duty "
                            + "FROM [TestUser] A LEFT JOIN [Office] B ON A.[OfficeID]=B.[OfficeID] "
                            + "LEFT JOIN [UserKind] C ON A.[UserKindID]=C.[UserKindID] "
                            + "LEFT JOIN [Duty] D ON A.[DutyID]=D.[DutyID] "
                            + "WHERE [IsOnline]='TRUE' AND [RefreshTime]>='{0}' ORDER BY [RefreshTime] DESC";
            if (Curpage == 1)
            {
                // Here {0} is already taken by the cutoff, so the limit is {1} and the offset {2};
                // page 2 gives LIMIT 20 OFFSET 20.
                sCommandOnline += " LIMIT {1}";
                sCommandOnline = string.Format(sCommandOnline, curDateTime, PageSize);
            }
            else
            {
                sCommandOnline += " LIMIT {1} OFFSET {2}";
                sCommandOnline = string.Format(sCommandOnline, curDateTime, PageSize, PageSize * (Curpage - 1));//针对无ID字段采用查询头几条指令

            }

            DataTable tblUserOnline = Userdb.CreateDataTable(sCommandOnline);
            FillTableRows(tblUserOnline, Curpage, "");

        }


        /// <summary>
        /// Builds the query-string tail that Page_Load reads back, ending in Key=true; UserNO "A1"
        /// with the rest empty and the "全部" texts gives
        /// "UserNO=A1&amp;UserName=&amp;Duty=全部&amp;Office=全部&amp;UserKind=全部&amp;LoginIP=&amp;Key=true".
        /// </summary>
        private string GetKeyUrl(string UserNO, string UserName, string Duty, string Office, string UserKind, string LoginIP)
        {
            string url = "";
            url += string.Format("UserNO={0}&", UserNO);
            url += string.Format("UserName={0}&", UserName);
            url += string.Format("Duty={0}&", Duty);
            url += string.Format("Office={0}&", Office);
            url += string.Format("UserKind={0}&", UserKind);
            url += string.Format("LoginIP={0}&", LoginIP);
            url += "Key=true";
            return url;
        }

        /// <summary>
        /// Doubles each double quote to match the double-quoted LIKE literals built in GetWhere:
        /// ab"c becomes ab""c.
        /// </summary>
        private static string EscapeSql(string Value)
        {
            return Value.Replace("\"", "\"\"");
        }

        /// <summary>
        /// Each non-empty text field, and each dropdown whose text is not "全部", adds ` X LIKE
        /// "%value%" AND `; the trailing 5-character " AND " is then removed and a leading " AND "
        /// added so the result follows [IsOnline]='TRUE'. UserNO "12" and LoginIP "10." give ` AND
        /// UserNO LIKE "%12%" AND  LoginIP LIKE "%10.%"`; no criteria give "".
        /// </summary>
        private string GetWhere(string UserNO, string UserName, string Duty, string Office, string UserKind, string LoginIP)
        {
            string Where = "";
            if (UserNO != "")
            {
                Where += string.Format(" UserNO LIKE \"%{0}%\" AND ", EscapeSql(UserNO));
            }
            if (UserName != "")
            {
                Where += string.Format(" UserName LIKE \"%{0}%\" AND ", EscapeSql(UserName));
            }
            if (Duty != "全部")
            {
                // Duty, Office and UserKind are unqualified column names, so they match the joined
                // tables' columns in both queries of CreatePageByKey even though the two queries
                // alias the tables differently.
                Where += string.Format(" Duty LIKE \"%{0}%\" AND ", EscapeSql(Duty));
            }
            if (Office != "全部")
            {
                Where += string.Format(" Office LIKE \"%{0}%\" AND ", EscapeSql(Office));
            }
            if (UserKind != "全部")
            {
                Where += string.Format(" UserKind LIKE \"%{0}%\" AND ", EscapeSql(UserKind));
            }
            if (LoginIP != "")
            {
                Where += string.Format(" LoginIP LIKE \"%{0}%\" AND ", EscapeSql(LoginIP));
            }
            if (Where != "")
            {
                Where = " AND " + Where.Remove(Where.Length - 5);
            }
            return Where;
        }

        /// <summary>
        /// Runs a search without paging: the count is shown as a label in place of the pager, every
        /// matching row is loaded, and FillTableRows gets page -1 plus the key URL so logout links
        /// return to this same search.
        /// </summary>
        private void CreatePageByKey(string UserNO, string UserName, string Duty, string Office, string UserKind, string LoginIP)
        {

            ClearTable();

            string sKeyUrl = GetKeyUrl(UserNO, UserName, Duty, Office, UserKind, LoginIP);

            string sWhere = GetWhere(UserNO, UserName, Duty, Office, UserKind, LoginIP);

            String sCommand;
            // The joins are aliased in a different order than in the row query below, which is why
            // GetWhere uses unqualified column names.
            sCommand = "SELECT COUNT(*) FROM TestUser A LEFT JOIN UserKind B ON A.[UserKindID]=B.[UserKindID] "
                + "LEFT JOIN [Office] C ON A.[OfficeID]=C.[OfficeID] "
                + "LEFT JOIN [Duty] D ON A.[DutyID]=D.[DutyID] "
                + "WHERE [IsOnline]='TRUE' {0}";
            sCommand = string.Format(sCommand, sWhere);
            DataTable tblUser = Userdb.CreateDataTable(sCommand);
            DataRow row = tblUser.Rows[0];
            int iCount = Convert.ToInt32(row[0].ToString());//取得符合条件的用户数量

            string sLabel = "查询到{0}条符合条件的数据";
            sLabel=string.Format(sLabel, iCount);
            // Replaces any pager text, since this view is not paged.
            this.lt_MultiPage.Text = sLabel;

            sCommand = "SELECT [UserID],[UserNO],[UserName],[RefreshTime],[LoginTime],[LoginIP],[LastUrl],"
                            + "IFNULL(B.[Office],'') AS Office,IFNULL(C.[UserKind],'') AS UserKind,IFNULL(D.[Duty],'') AS Duty "
                            + "FROM [TestUser] A LEFT JOIN [Office] B ON A.[OfficeID]=B.[OfficeID] "
                            + "LEFT JOIN [UserKind] C ON A.[UserKindID]=C.[UserKindID] "
                            + "LEFT JOIN [Duty] D ON A.[DutyID]=D.[DutyID] "
                            + "WHERE [IsOnline]='TRUE' {0} ORDER BY [RefreshTime] DESC";
            sCommand = string.Format(sCommand, sWhere);
            DataTable tblUserOnline = Userdb.CreateDataTable(sCommand);
            FillTableRows(tblUserOnline, -1, sKeyUrl);
        }


        /// <summary>
        /// Appends one row per DataRow, with 11 cells: a checkbox, UserID, UserNO, UserName,
        /// LoginIP, LoginTime, RefreshTime, UserKind, Office, Duty, and a logout link. It does not
        /// clear the table, so callers call ClearTable first; btnexpr_Click relies on this cell
        /// order.
        /// </summary>
        private void FillTableRows(DataTable tblUser, int Curpage, string sKeyUrl)
        {
            
            foreach (DataRow row in tblUser.Rows)
            {

                HtmlTableRow oRow = new HtmlTableRow();
                HtmlTableCell onecell = new HtmlTableCell();
                HtmlTableCell two = new HtmlTableCell();
                HtmlTableCell three = new HtmlTableCell();
                HtmlTableCell four = new HtmlTableCell();
                HtmlTableCell five = new HtmlTableCell();
                HtmlTableCell six = new HtmlTableCell();
                HtmlTableCell seven = new HtmlTableCell();
                HtmlTableCell eight = new HtmlTableCell();
                HtmlTableCell nine = new HtmlTableCell();
                HtmlTableCell ten = new HtmlTableCell();

                onecell.Attributes.Add("class", "forumrow");
                two.Attributes.Add("class", "forumrow");
                three.Attributes.Add("class", "forumrow");
                four.Attributes.Add("class", "forumrow");
                five.Attributes.Add("class", "forumrow");
                six.Attributes.Add("class", "forumrow");
                seven.Attributes.Add("class", "forumrow");
                eight.Attributes.Add("class", "forumrow");
                nine.Attributes.Add("class", "forumrow");
                ten.Attributes.Add("class", "forumrow");

                HtmlInputCheckBox oCheckBox = new HtmlInputCheckBox();
                string sUserID = row["UserID"].ToString().Trim();
                oCheckBox.Value = sUserID;
                // The ID contains "UserID", which is what GetUserIDs looks for on postback; the
                // checkbox value is the user ID it collects.
                oCheckBox.ID = "cbbUserID_" + row["UserID"].ToString().Trim();
                oCheckBox.EnableViewState = true;
                onecell.Controls.Add(oCheckBox);

                oRow.Cells.Add(onecell);

                two.InnerText = sUserID;
                two.Align = "center";
                oRow.Cells.Add(two);
                three.InnerText = row["UserNO"].ToString().Trim();
                three.Align = "center";
                oRow.Cells.Add(three);
                four.InnerText = row["UserName"].ToString().Trim();
                oRow.Cells.Add(four);
                five.InnerText = row["LoginIP"].ToString().Trim();
                oRow.Cells.Add(five);
                six.InnerText = row["LoginTime"].ToString().Trim();
                oRow.Cells.Add(six);
                seven.InnerText = row["RefreshTime"].ToString().Trim();
                oRow.Cells.Add(seven);
                eight.InnerText = row["UserKind"].ToString().Trim();
                oRow.Cells.Add(eight);
                nine.InnerText = row["Office"].ToString().Trim();
                oRow.Cells.Add(nine);
                ten.InnerText = row["Duty"].ToString().Trim();
                oRow.Cells.Add(ten);
                HtmlTableCell HtmlTableCell11 = new HtmlTableCell();
                HtmlTableCell11.Attributes.Add("class", "forumrow");
                
                // The link goes through Page_Load's del action, carrying the current page (-1 in
                // search views) and the key URL, HTML-encoded for the attribute, so Key=true
                // brings the user back to the same search; if the confirm dialog returns false,
                // the link is not followed.
                HtmlTableCell11.InnerHtml = string.Format("<a href='UserOnline.aspx?Action=Del&UserID={0}&page={1}&{2}' onClick=\"return confirm('确定要注销此用户的登录吗？');\">注销登录</a>",row["UserID"].ToString().Trim(),Curpage,HttpUtility.HtmlEncode(sKeyUrl));
                oRow.Cells.Add(HtmlTableCell11);
                this.tableUser.Rows.Add(oRow);
                
            }
        }

        /// <summary>
        /// Pads month, day, hour, minute and second to two digits, so a time of 9:05:03 becomes
        /// 09:05:03; the result is fixed-width year-month-day 24-hour text used as the cutoff
        /// compared in CreatePage_3Minutes.
        /// </summary>
        private static string DateTimeToStr(DateTime CurDateTime)
        {
            string sRet = "{0}-{1:D2}-{2:D2} {3:D2}:{4:D2}:{5:D2}";
            object[] objs = new object[6];
            objs[0] = CurDateTime.Year;
            objs[1] = CurDateTime.Month;
            objs[2] = CurDateTime.Day;
            objs[3] = CurDateTime.Hour;
            objs[4] = CurDateTime.Minute;
            objs[5] = CurDateTime.Second;
            sRet = string.Format(sRet, objs);
            return sRet;
        }

        #region Web 窗体设计器生成的代码
        protected override void OnInit(EventArgs e)
        {
            //
            // CODEGEN: 该调用是 ASP.NET Web 窗体设计器所必需的。
            //
            InitializeComponent();
            // InitializeComponent runs before base.OnInit, so anything it wires up is in place
            // before the page's Init processing.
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

        /// <summary>
        /// Reads the criteria, taking the dropdowns by display text to match GetWhere and
        /// SelectItemByText, and refuses to search when every field is empty or left at "全部".
        /// </summary>
        protected void btnFind_Click1(object sender, EventArgs e)
        {
            string UserNO = txbUserNO.Text.Trim();
            string UserName = txbUserName.Text.Trim();
            string Duty = ddlDuty.SelectedItem.Text;
            string Office = ddlOffice.SelectedItem.Text;
            string UserKind = ddlUserKind.SelectedItem.Text;
            string LoginIP = txbLoginIP.Text.Trim();

            // For example, UserNO "", UserName "", all dropdowns at "全部" and LoginIP "" give "",
            // so the message is shown; any single value makes the key non-empty.
            string sKey = UserNO + UserName + (Duty == "全部" ? "" : Duty) + (Office == "全部" ? "" : Office) + (UserKind == "全部" ? "" : UserKind) + LoginIP;
            if (sKey == "")
            {
                prg.ShowMSG(this.Page,"请填写查询条件");
                return;
            }

            //保持历史记录
            this.ViewState["UserNO"] = UserNO;
            this.ViewState["UserName"] = UserName;
            this.ViewState["Duty"] = Duty;
            this.ViewState["Office"] = Office;
            this.ViewState["UserKind"] = UserKind;
            this.ViewState["LoginIP"] = LoginIP;
            this.ViewState["Key"] = "true";
            // Page_Load has already drawn a list for this postback; CreatePageByKey clears those
            // rows before drawing the results.
            CreatePageByKey(UserNO,UserName,Duty,Office,UserKind,LoginIP);
        }

        /// <summary>
        /// Shows all online users, paged, with no time cutoff; it leaves any saved search in
        /// ViewState as it is.
        /// </summary>
        protected void btnShowAll_Click(object sender, EventArgs e)
        {
            CreatePage();
        }

        /// <summary>
        /// Logs out the ticked users, then redraws the same view: the three-minute list if no
        /// search is saved in ViewState, otherwise the saved search. The rows Page_Load drew
        /// earlier in this request are cleared first, so the redrawn list comes from queries run
        /// after the logout.
        /// </summary>
        protected void btnCancelOnline_Click(object sender, EventArgs e)
        {
            string UserIDs = this.GetUserIDs(); //取要操作的用户列表.
            if (UserIDs != "")
            {
                this.DelUsers(UserIDs);
            }
            // The Key flag is set only by Page_Load's search branch or btnFind_Click1, and both
            // also save all six criteria, so the reads below find them.
            if ((this.ViewState["Key"] == null) || (this.ViewState["Key"].ToString() == ""))
            {
                this.CreatePage_3Minutes();
                return;
            }
            string UserNO = this.ViewState["UserNO"].ToString();
            string UserName = this.ViewState["UserName"].ToString();
            string Duty = this.ViewState["Duty"].ToString();
            string Office = this.ViewState["Office"].ToString();
            string UserKind = this.ViewState["UserKind"].ToString();
            string LoginIP = this.ViewState["LoginIP"].ToString();
            CreatePageByKey(UserNO, UserName,Duty, Office, UserKind, LoginIP);
        }

        /// <summary>
        /// Exports the rows tableUser holds when this handler runs, which are those Page_Load built
        /// for this request, as tab-separated text. It starts at row 2 to skip the two header rows
        /// and reads cells 1 to 9 to skip the checkbox and the logout link.
        /// </summary>
        protected void btnexpr_Click(object sender, EventArgs e)
        {
            string sReturn = "序号\t编号\t用户名\t登录IP\t\t登录时间\t\t\t刷新时间\t\t\t用户类别\t科室\t职称\r\n";

            for (int i = 2; i < tableUser.Rows.Count; i++)
            {
                HtmlTableCellCollection row = tableUser.Rows[i].Cells;
                for (int j = 1; j < 10; j++)
                {
                    sReturn += string.Format("{0}\t", row[j].InnerText);
                    // Adds an extra tab after cell 4 (LoginIP), in line with the double tab after
                    // that heading in the header line.
                    sReturn += j == 4 ? "\t" : "";
                }

                sReturn += "\r\n";
            }
            // Clear drops any page output already buffered, and End after the flush stops the
            // request so no page markup follows the text.
            Response.Clear();
            Response.Buffer = true;
            Response.Charset = "utf-8";
            Response.AppendHeader("Content-Disposition", "attachment;filename=UserOnline.txt");
            Response.ContentEncoding = System.Text.Encoding.UTF8;
            Response.ContentType = "application/text";
            Response.Output.Write(sReturn);
            Response.Flush();
            Response.End();
        }
	}
}
