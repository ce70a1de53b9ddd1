/*
 * Shows a per-user summary of admin login records, filtered by user fields and a login time
 * window, with paging, text export and bulk deletion. A search runs btnSearch_Click, which checks
 * the input, turns the filters into a SQL WHERE clause with GetWhere and a query string with
 * GetKeyUrl, then calls InitGridView to count matches, draw the pager and bind one page of rows.
 * Pager links come back to this page carrying those filters and the total count in the URL, and
 * Page_Load rebuilds the same query from them. The time window is also kept in ViewState so that
 * LinkButton1_Command can pass it to the per-person page.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public class Admin_LoginLog : System.Web.UI.Page
{
    protected GridView gvList;
    protected HtmlTable tableUser;
    protected Literal lt_MultiPage;
    protected TextBox txbUserNO;
    protected TextBox txbUserName;
    protected DropDownList ddlDuty;
    protected DropDownList ddlOffice;
    protected DropDownList ddlUserKind;
    protected TextBox tbxBeginTime;
    protected TextBox tbxEndTime;
    protected Button btnSearch;
    protected TextBox tbxTimeDel;
    protected Button btnBatchDel;
    protected Button btnexpr;
    protected HtmlForm form1;

    /// <summary>
    /// Runs the login check before anything else. On first load the three filter lists are filled.
    /// When the URL carries Key, which GetKeyUrl adds to every pager link, the request is a page
    /// change: the filters are read back from the query string and the grid is rebound without a
    /// button click.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        Admin_CheckLogin.CheckLogin(this);

        if (!this.IsPostBack)
        {
            AddDutyItems();
            AddOfficeItems();
            AddUserKindItems();

            if (Request["Key"] != null)  //翻页中
            {
                // Each of these parameters is expected in the URL, and a missing one leaves
                // Request[...] null so ToString throws. Duty, Office and UserKind come back as the
                // display texts chosen in the lists, which is what GetWhere compares against. Only
                // the text boxes are refilled here; the drop-downs stay at their first item.
                string sUserNO = Request["UserNO"].ToString();
                string sUserName = Request["UserName"].ToString();
                string sDuty = Request["Duty"].ToString();
                string sOffice = Request["Office"].ToString();
                string sUserKind = Request["UserKind"].ToString();
                string sBeginTime = Request["BeginTime"].ToString();
                string sEndTime = Request["EndTime"].ToString();

                // Restores the window so that LinkButton1_Command still finds it after a page
                // change. EndTime here is the value btnSearch_Click already moved one day forward,
                // so the end box shows that later day.
                this.ViewState["BeginTime"] = sBeginTime;
                this.ViewState["EndTime"] = sEndTime;

                this.txbUserNO.Text = sUserNO;
                this.txbUserName.Text = sUserName;
                this.tbxBeginTime.Text = sBeginTime;
                this.tbxEndTime.Text = sEndTime;

                string sKeyUrl = GetKeyUrl(sUserNO, sUserName, sDuty, sOffice, sUserKind);
                string sWhere = GetWhere(sUserNO, sUserName, sDuty, sOffice, sUserKind);
                InitGridView(sWhere, sKeyUrl, sBeginTime, sEndTime);
            }
        }
    }

    /// <summary>
    /// Rebuilds the duty list with a first "全部" item (value -1), then one item per Duty row.
    /// Searches use the item text, so "全部" is the marker for no duty filter. The office and
    /// user-kind lists below follow the same pattern.
    /// </summary>
    private void AddDutyItems()
    {
        ddlDuty.Items.Clear();
        ddlDuty.Items.Add(new ListItem("全部", "-1"));

        string sql = " SELECT * FROM Duty";
        DataTable dt = EvviTro.Userdb.CreateDataTable(sql);
        if (dt.Rows.Count > 0)
        {
            foreach (DataRow dr in dt.Rows)
            {
                string sDutyID = dr["DutyID"].ToString();
                string sDuty = dr["Duty"].ToString();
                ddlDuty.Items.Add(new ListItem(sDuty, sDutyID));
            }
        }
    }

    private void AddOfficeItems()
    {
        ddlOffice.Items.Clear();
        ddlOffice.Items.Add(new ListItem("全部", "-1"));

        string sql = " SELECT * FROM Office";
        DataTable dt = EvviTro.Userdb.CreateDataTable(sql);
        if (dt.Rows.Count > 0)
        {
            foreach (DataRow dr in dt.Rows)
            {
                string sOfficeID = dr["OfficeID"].ToString();
                string sOffice = dr["Office"].ToString();
                ddlOffice.Items.Add(new ListItem(sOffice, sOfficeID));
            }
        }
    }

    private void AddUserKindItems()
    {
        ddlUserKind.Items.Clear();
        ddlUserKind.Items.Add(new ListItem("全部", "-1"));

        string sql = " SELECT * FROM UserKind";
        DataTable dt = EvviTro.Userdb.CreateDataTable(sql);
        if (dt.Rows.Count > 0)
        {
            foreach (DataRow dr in dt.Rows)
            {
                string sUserKindID = dr["UserKindID"].ToString();
                string sUserKind = dr["UserKind"].ToString();
                ddlUserKind.Items.Add(new ListItem(sUserKind, sUserKindID));
            }
        }
    }

    /// <summary>
    /// Binds one page of the summary grid. sWhere is either empty or starts with " WHERE ", and
    /// that decides whether the time condition is joined with WHERE or AND. The total comes from
    /// the UserCount parameter when it is present, so only the first search runs the count query;
    /// the pager URL then carries that total forward.
    /// </summary>
    private void InitGridView(string sWhere, string sKeyUrl,string BeginTime,string EndTime)
    {

        //当因为翻页而调用此函数时，不需要查询总记录数，直接利用GET传回来的值。
        int iCount = -1;
        if (Request.QueryString["UserCount"] != null) //翻页中
        {
            iCount = Convert.ToInt32(Request.QueryString["UserCount"].ToString());
        }

        if (iCount == -1)
        {
            // Counts distinct users, which matches the one-row-per-user grouping of the data
            // query, so the pager's page count fits the grid. The inner join to AdminLogin leaves
            // out users who have no login rows.
            string sql1 = "SELECT count(distinct A.UserID) FROM [TestUser] A " +
                " LEFT JOIN [UserKind] B ON A.[UserKindID]=B.[UserKindID] " +
                " LEFT JOIN [Office] C ON A.[OfficeID]=C.[OfficeID] " +
                " LEFT JOIN [Duty] D  ON A.[DutyID]=D.[DutyID] inner join AdminLogin E on A.UserID=E.UserID "+
                sWhere;
            
            // The window applies only when both bounds are set; if either is empty there is no
            // time filter. Both comparisons are strict.
            if (BeginTime != "" && EndTime != "" ) sql1 += (sWhere == "" ? " WHERE " : " and ") + "E.LoginTime>'" + BeginTime.Replace("'", "''") + "' and E.LoginTime<'" + EndTime.Replace("'", "''") + "'";

                DataTable dt1 = EvviTro.Userdb.CreateDataTable(sql1);
            DataRow dr1 = dt1.Rows[0];
            iCount = Convert.ToInt32(dr1[0].ToString());
        }

        //--当前翻页----------开始
        int intPage = 1;
        // Page number taken from the pager link, or 1 when absent.
        if ((Request.QueryString["page"]) != null)
        {
            intPage = Convert.ToInt32(Request.QueryString["page"].ToString());
        }
        //--当前翻页----------结束

        //--生成翻页导航条----开始
        int mpagesize = 20;                              //每页记录数默认为20,可自行更改
        // Filters, window and total all travel in the pager links, and {0} becomes the total. The
        // result is attribute-encoded because MultiPage writes it into HTML.
        string url = "Admin_LoginLog.aspx?UserCount={0}&" + sKeyUrl + "&BeginTime=" + BeginTime + "&EndTime=" +EndTime+ "&"; //导航条URL地址
        url = HttpUtility.HtmlAttributeEncode(string.Format(url, iCount));

        int counts = iCount; //结果集记录数
        string pagename = "";//翻页按钮名
        string s_prv = "";   //上页按钮图片
        string s_next = "";  //下页按钮图片
        int pagecounts;
        lt_MultiPage.Text = EvviTro.prg.MultiPage(counts, mpagesize, intPage, url, pagename, s_prv, s_next, out pagecounts);
        //--生成翻页导航条----结束


        if (BeginTime != "" && EndTime != "") sWhere = sWhere + (sWhere == "" ? " WHERE " : " and ") + "E.LoginTime>'" + BeginTime.Replace("'", "''") + "' and E.LoginTime<'" + EndTime.Replace("'", "''") + "'";

        string sql; 
        // Page 1 needs only LIMIT. Later pages skip mpagesize*(page-1) rows: page 3 gives LIMIT 20
        // OFFSET 40, which is rows 41 to 60.
        if (intPage == 1)
        {
            // Groups by user, so each row is one user with the number of matching logins (nums)
            // and the sum of OnTime (Minutes). IFNULL turns a missing office, kind or duty from
            // the left joins into an empty string.
            sql = "SELECT count(E.AdminLoginID) as nums,sum(E.OnTime) as Minutes,"+ 
            "A.[UserID] as UserID, " +
            "A.[UserNO] as UserNO, " +
            "A.[UserName] as UserName," +
            "A.[UserPower] as UserPower, " +
            "IFNULL(C.[Office],'') AS Office, " +
            "IFNULL(B.[UserKind],'') AS UserKind," +
            "IFNULL(D.[Duty],'') AS Duty " +
            "FROM [TestUser] A " +
            "LEFT JOIN [UserKind] B ON A.[UserKindID]=B.[UserKindID] " +
            "LEFT JOIN [Office] C ON A.[OfficeID]=C.[OfficeID] " +
            "LEFT JOIN [Duty] D  ON A.[DutyID]=D.[DutyID] "+
            "inner join AdminLogin E on A.UserID=E.UserID {1} "+
            "group BY A.[UserID]  LIMIT {0}";

            sql = string.Format(sql, mpagesize,sWhere);
        }
        else
        {
            sql = "SELECT count(E.AdminLoginID) as nums,sum(E.OnTime) as Minutes,"+
            "A.[UserID] as UserID, " +
            "A.[UserNO] as UserNO, " +
            "A.[UserName] as UserName," +
            "A.[UserPower] as UserPower, " +
            "IFNULL(C.[Office],'') AS Office, " +
            "IFNULL(B.[UserKind],'') AS UserKind," +
            "IFNULL(D.[Duty],'') AS Duty " +
            "FROM [TestUser] A " +
            "LEFT JOIN [UserKind] B ON A.[UserKindID]=B.[UserKindID] " +
            "LEFT JOIN [Office] C ON A.[OfficeID]=C.[OfficeID] " +
            "LEFT JOIN [Duty] D  ON A.[DutyID]=D.[DutyID] "+
            "inner join AdminLogin E on A.UserID=E.UserID {2} "+
            "group BY A.[UserID] LIMIT {0} OFFSET {1}";           

            // {0} is the page size, {1} the offset and {2} the WHERE clause, which already
            // includes the time window.
            sql = string.Format(sql, mpagesize, mpagesize * (intPage - 1),sWhere);
        }
        DataTable dt = EvviTro.Userdb.CreateDataTable(sql);

        gvList.DataSource = dt;
        gvList.DataBind();        
    }

    /// <summary>
    /// Joins substring matches with AND. Each part ends with " AND ", and the last five characters
    /// are cut off afterwards. With only UserNO "12", the result is " WHERE  A.UserNO LIKE '%12%'".
    /// With no filters it returns "", which callers read as no WHERE clause. Duty, Office and
    /// UserKind match the joined name columns by text and are skipped when their value is "全部".
    /// Single quotes are doubled.
    /// </summary>
    private string GetWhere(string UserNO, string UserName, string Duty, string Office, string UserKind)
    {
        string sWhere = "";
        if (UserNO != "")
        {
            sWhere += string.Format(" A.UserNO LIKE '%{0}%' AND ", UserNO.Replace("'", "''"));
        }
        if (UserName != "")
        {
            sWhere += string.Format(" A.UserName LIKE '%{0}%' AND ", UserName.Replace("'", "''"));
        }
        if (Duty != "全部")
        {
            sWhere += string.Format(" Duty LIKE '%{0}%' AND ", Duty.Replace("'", "''"));
        }
        if (Office != "全部")
        {
            sWhere += string.Format(" Office LIKE '%{0}%' AND ", Office.Replace("'", "''"));
        }
        if (UserKind != "全部")
        {
            sWhere += string.Format(" UserKind LIKE '%{0}%' AND ", UserKind.Replace("'", "''"));
        }

        if (sWhere != "")
        {
            sWhere = " WHERE " + sWhere.Remove(sWhere.Length - 5);
        }

        return sWhere;
    }

    /// <summary>
    /// Always writes all five filters plus Key=true, even when a value is empty, so that Page_Load
    /// finds every parameter when paging. Values are inserted as given.
    /// </summary>
    private string GetKeyUrl(string UserNO, string UserName, string Duty, string Office, string UserKind)
    {
        string sKeyUrl = "";
        sKeyUrl += string.Format("UserNO={0}&", UserNO);
        sKeyUrl += string.Format("UserName={0}&", UserName);
        sKeyUrl += string.Format("Duty={0}&", Duty);
        sKeyUrl += string.Format("Office={0}&", Office);
        sKeyUrl += string.Format("UserKind={0}&", UserKind);
        sKeyUrl += "Key=true";
        return sKeyUrl;
    }

    /// <summary>
    /// The lists are read by display text, not by value.
    /// </summary>
    protected void btnSearch_Click(object sender, EventArgs e)
    {
        string UserNO = this.txbUserNO.Text.Trim();
        string UserName = this.txbUserName.Text.Trim();
        string Duty = this.ddlDuty.SelectedItem.Text;
        string Office = this.ddlOffice.SelectedItem.Text;
        string UserKind = this.ddlUserKind.SelectedItem.Text;

        string BeginTime = this.tbxBeginTime.Text.Trim();
        string EndTime = this.tbxEndTime.Text.Trim();

        // When no user filter is set, both time bounds are required; a search with neither kind of
        // filter is refused.
        if (UserNO == "" && UserName == "" && Duty == "全部" && Office == "全部" && UserKind == "全部")
        {
            if (BeginTime == "" || EndTime == "")
            {
                EvviTro.prg.ShowMSG(this, "请至少设置一个查询条件");
                return;
            }
        }

        //校验日期参数的正确性
        try
        {
            // BeginTime is only checked for parsing and is kept as typed. EndTime is replaced by
            // the next day in short-date form, so that with the strict < in the queries, logins
            // during the whole chosen end day still match. Any parse failure goes to the catch.
            if (BeginTime != "") DateTime.Parse(BeginTime);
            if (EndTime != "") EndTime = EvviTro.prg.DateTimeToShortDateString(DateTime.Parse(EndTime).AddDays(1));
        }
        catch
        {
            EvviTro.prg.ShowMSG(this, "日期设置有误，请查正。");
            return;
        }

        // Stored for LinkButton1_Command, which runs on a later postback.
        this.ViewState["BeginTime"] = BeginTime;
        this.ViewState["EndTime"] = EndTime;

        string sKeyUrl = GetKeyUrl(UserNO, UserName, Duty, Office, UserKind);
        string sWhere = GetWhere(UserNO, UserName, Duty, Office, UserKind);
        InitGridView(sWhere, sKeyUrl, BeginTime, EndTime);

    }
    /// <summary>
    /// Opens the per-person log for the row's user through Server.Transfer, passing the stored
    /// window. ViewState holds these values only after a search or a paged load; otherwise ToString
    /// on null throws.
    /// </summary>
    protected void LinkButton1_Command(object sender, CommandEventArgs e)
    {
        int UserID = int.Parse(e.CommandArgument.ToString());

        string BeginTime = this.ViewState["BeginTime"].ToString();
        string EndTime = this.ViewState["EndTime"].ToString();

        string url = string.Format("Admin_LoginLog_Person.aspx?UserID={0}&BeginTime={1}&EndTime={2}", UserID, BeginTime, EndTime);


        Server.Transfer(url);

    }
    /// <summary>
    /// Puts a running row number into the first cell, continuing across pages: on page 2, row index
    /// 0 shows 21. The size 20 here has to equal mpagesize in InitGridView.
    /// </summary>
    protected void gvList_RowCreated(object sender, GridViewRowEventArgs e)
    {
        if (e.Row.RowType == DataControlRowType.DataRow)
        {
            //--当前翻页----------开始
            int intPage = 1;
            int mpagesize = 20;
            if ((Request.QueryString["page"]) != null)
            {
                intPage = Convert.ToInt32(Request.QueryString["page"].ToString());
            }
            //--当前翻页----------结束
            Label lb = new Label();
            lb.Text = Convert.ToString((intPage - 1) * mpagesize + e.Row.RowIndex + 1);
            e.Row.Cells[0].Controls.Add(lb);
        }
    }
    /// <summary>
    /// Deletes login records older than the entered date for all users. The one exception is the
    /// newest record (highest AdminLoginID) of the user in the current session, so that user's
    /// latest login stays. The date is only checked for parsing and is inserted as typed.
    /// </summary>
    protected void btnBatchDel_Click(object sender, EventArgs e)
    {
        if(tbxTimeDel.Text.Trim()=="")
        {
            EvviTro.prg.ShowMSG(this,"请设置删除日期");
            return;
        }
        string sTimeDel = tbxTimeDel.Text.Trim();
        try
        {
            DateTime.Parse(sTimeDel);
        }
        catch
        {
            EvviTro.prg.ShowMSG(this, "日期设置有误，请查正。");
            return;
        }

        string sql = "delete from [AdminLogin] WHERE AdminLoginID NOT IN(SELECT AdminLoginID FROM AdminLogin WHERE [UserID]={0} "+
            " ORDER BY AdminLoginID DESC LIMIT 1) and LoginTime<'{1}'";

        sql =  string.Format(sql,Session["UserID"].ToString(),sTimeDel);
        
        EvviTro.Userdb.ExecuteSQL(sql);

        EvviTro.prg.ShowMSG(this, "删除成功。");

    }
    /// <summary>
    /// Exports the grid as a tab-separated text download. It writes a header line with eight
    /// titles, then cells 1 to 8 of each grid row; cell 0 holds the row number. Only the rows
    /// currently in gvList are written. Response.End stops the rest of the page from rendering into
    /// the file.
    /// </summary>
    protected void btnexpr_Click(object sender, EventArgs e)
    {
        string s1="编号\t\t用户名\t\t权限\t\t职称\t\t用户类型\t\t科室\t\t在线时间(分钟)\t登录次数\r\n";
         string s2 = s1;


         for (int i = 0; i < gvList.Rows.Count; i++)
         {
             TableCellCollection tcol = gvList.Rows[i].Cells;
             for (int j = 1; j < 9; j++)
             { 
                s2+=string.Format("{0}\t\t",tcol[j].Text);
             }
             s2 += "\r\n";
         }



        Response.Clear();
        Response.Buffer = true;
        Response.Charset = "utf-8";
        Response.AppendHeader("Content-Disposition", "attachment;filename=login_log.txt");
        Response.ContentEncoding = System.Text.Encoding.UTF8;
        Response.ContentType = "application/text";
        Response.Output.Write(s2);
        Response.Flush();
        Response.End();




    }
 
}
