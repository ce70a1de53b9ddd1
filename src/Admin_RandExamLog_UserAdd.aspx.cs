/*
 * Lets an administrator pick test users to enroll in one random exam. The exam is named by the
 * RandExamLogID query value, which is kept in view state. The first load checks that ID, fills the
 * three filter lists and shows a 20-row page of users with no RandExamReplyLog row for that exam
 * yet. btnFind switches to a filtered list without paging and saves the filter in view state so
 * later adds can redraw the same list. Both lists are built as checkbox rows after the table's
 * first four rows; GetSelectUserIDs reads the ticked boxes back from the posted form. Callers
 * whose session UserPower is 4 see only users of their own office.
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

public partial class Admin_RandExamLog_UserAdd : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        Admin_CheckLogin.CheckLogin(this);
        if (!IsPostBack)
        {
            if (Request.QueryString["RandExamLogID"] != null)
            {
                // Every handler reads the exam ID from view state, so it has to be stored here on
                // the first load.
                this.ViewState["RandExamLogID"] = Request.QueryString["RandExamLogID"].ToString().Trim();
            }
            else
            {                  
                // Without the ID the page writes a message and Response.End stops the request, so
                // nothing after this runs.
                prg.WriteMSG(this.Page, "必须要有RandExamLogID参数！");
                Response.End();
            }

            //判断考场ID
            int iCheckID;
            // TryParse turns a non-numeric value into 0, so only an integer ever reaches the SQL
            // text. A missing exam row leads to the message below and ends the response.
            Int32.TryParse(this.ViewState["RandExamLogID"].ToString(), out iCheckID);
            String sQuery = String.Format("SELECT ExamName FROM RandExamLog WHERE RandExamLogID={0}",iCheckID);
            DataTable dt = Userdb.CreateDataTable(sQuery);
            if (dt.Rows.Count > 0 )
            {
                lblExamName.Text = dt.Rows[0]["ExamName"].ToString() + "　用户列表";
            }
            else
            {
                prg.WriteMSG(this.Page, String.Format("表RandExamLog中没有RandExamLogID={0}的数据，可能已经被删除，请检查！",this.ViewState["RandExamLogID"].ToString()));
                Response.End();
            }

            // The lists are filled only on the first load. Their items are kept in view state
            // across postbacks.
            AddDutyItems();
            AddOfficeItems();
            AddUserKindItems();

            int iRandExamLogID = Int32.Parse(this.ViewState["RandExamLogID"].ToString());
            CreatePage(iRandExamLogID);
            
        }
       
    }

    /// <summary>
    /// Puts an all entry with value -1 first, then one item per Duty row, with the title as text
    /// and DutyID as value. btnFind compares the selected text, not the value, against the all
    /// label.
    /// </summary>
    private void AddDutyItems()
    {
        // duty
        this.ddlDuty.Items.Clear();
        this.ddlDuty.Items.Add(new ListItem("全部", "-1"));
        
        String sQuery = " SELECT * FROM Duty";
        DataTable dt = Userdb.CreateDataTable(sQuery);
        if (dt.Rows.Count > 0)
        {
            String  DutyID;
            String  Duty;
            foreach (DataRow dr in dt.Rows)
            {
                DutyID = dr["DutyID"].ToString();
                Duty = dr["Duty"].ToString();
                this.ddlDuty.Items.Add(new ListItem(Duty, DutyID));
            }
        }
    }

    /// <summary>
    /// Same pattern as the duty list, for Office rows keyed by OfficeID.
    /// </summary>
    private void AddOfficeItems()
    {
        //office
        this.ddlOffice.Items.Clear();
        this.ddlOffice.Items.Add(new ListItem("全部", "-1"));

        String sQuery = " SELECT * FROM Office";
        DataTable dt = Userdb.CreateDataTable(sQuery);
        if (dt.Rows.Count > 0)
        {
            String  OfficeID;
            String  Office;
            foreach (DataRow dr in dt.Rows)
            {
                OfficeID = dr["OfficeID"].ToString();
                Office = dr["Office"].ToString();
                this.ddlOffice.Items.Add(new ListItem(Office, OfficeID));
            }
        }
    }

    /// <summary>
    /// Same pattern as the duty list, for UserKind rows keyed by UserKindID.
    /// </summary>
    private void AddUserKindItems()
    {
        // user kind
        this.ddlUserKind.Items.Clear();
        this.ddlUserKind.Items.Add(new ListItem("全部", "-1"));
        
        String sQuery = " SELECT * FROM UserKind";
        DataTable dt = Userdb.CreateDataTable(sQuery);
        if (dt.Rows.Count > 0)
        {
            String  UserKindID;
            String  UserKind;
            foreach (DataRow dr in dt.Rows)
            {
                UserKindID = dr["UserKindID"].ToString();
                UserKind = dr["UserKind"].ToString();
                this.ddlUserKind.Items.Add(new ListItem(UserKind, UserKindID));
            }
        }
    }

    /// <summary>
    /// Removes every row after the first four and keeps rows 0 to 3. It works from the last index
    /// down so each removal leaves the lower indexes unchanged; a table of 7 rows loses indexes 6,
    /// 5 and 4. A table of four rows or fewer is left as it is.
    /// </summary>
    private void ClearTable()
    {
        if (this.tableUser.Rows.Count > 4)
        {
            int iCount = this.tableUser.Rows.Count - 1;
            for (int i=iCount; i>3; i--)
            {
                HtmlTableRow row = (HtmlTableRow)(this.tableUser.Rows[i]);
                this.tableUser.Rows.Remove(row);
            }
        }
    }

    /// <summary>
    /// Builds a WHERE clause of LIKE tests joined by AND. It skips empty text boxes and lists still
    /// on the all label, and doubles any double quotes so the input stays inside the quoted
    /// pattern.
    /// </summary>
    private String GetWhere(String UserNO, String UserName, String Duty, String Office, String UserKind)
    {
        String sWhere = "";
        if (UserNO != "")
        {
            sWhere += String.Format(" UserNO LIKE \"%{0}%\" AND ", UserNO.Replace("\"", "\"\""));
        }
        if (UserName != "")
        {
            sWhere += String.Format(" UserName LIKE \"%{0}%\" AND ", UserName.Replace("\"", "\"\""));
        }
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
        if (sWhere != "")
        {
            // Each test ends in " AND ", and removing the last five characters drops the final
            // one. UserNO 12 alone gives WHERE UserNO LIKE "%12%". With no criteria the method
            // returns empty text.
            sWhere = " WHERE " + sWhere.Remove(sWhere.Length - 5);
        }

        return sWhere;
    }

    /// <summary>
    /// Shows every matching user not yet enrolled in the exam, without paging. A COUNT query fills
    /// the info text and a second query with the same joins and filters fills the rows. The inner
    /// joins leave out users that have no matching kind, office or duty row, unlike the left joins
    /// in CreatePage. This runs only from btnFind, or from a later add after btnFind stored its
    /// criteria. btnFind requires at least one criterion, so the WHERE clause here is never empty,
    /// and the AND appended directly after it depends on that.
    /// </summary>
    private void CreatePageByKey(int RandExamLogID, String UserNO, String UserName, String Duty, String Office, String UserKind)
    {
        
        this.ClearTable();

        String sWhere = this.GetWhere(UserNO,UserName,Duty,Office,UserKind);
        if (Session["UserPower"].ToString() == "4")
        {
            // Power 4 adds a condition to the office of the signed-in user, found through the
            // Session UserID.
            sWhere = sWhere + " AND A.[OfficeID]=(SELECT OfficeID FROM TestUser WHERE UserID=" + Session["UserID"].ToString() + ") ";
        }
        

        String sQuery = 
            "SELECT COUNT(*) FROM [TestUser] A "
            + "INNER JOIN [UserKind] B ON A.[UserKindID]=B.[UserKindID] "
            + "INNER JOIN [Office] C ON A.[OfficeID]=C.[OfficeID] "
            + "INNER JOIN [Duty] D ON A.[DutyID]=D.[DutyID] "
            +  "{0} AND UserID NOT IN (SELECT UserID FROM RandExamReplyLog WHERE RandExamLogID={1})";
        sQuery = String.Format(sQuery, sWhere, RandExamLogID);
        DataTable dtCount = Userdb.CreateDataTable(sQuery);
        DataRow drCount = dtCount.Rows[0];
        // The found count replaces the pager text with a plain message, since this view has no
        // pages.
        int iUserCount = Convert.ToInt32(drCount[0].ToString());
        String sInfo = "查询到{0}条符合条件的数据";
        sInfo = String.Format(sInfo, iUserCount);
        this.lt_MultiPage.Text = sInfo;

        String sQuery2 = "SELECT A.[UserID], A.[UserNO], A.[UserName],A.[UserPower],A.[IsLock],A.[Birthday],A.[UserIdCard],IFNULL(C.[Office],'') AS Office,IFNULL(B.[UserKind],'') AS UserKind, IFNULL(D.[Duty],'') AS Duty FROM [TestUser] A "
            + "INNER JOIN [UserKind] B ON A.[UserKindID]=B.[UserKindID] "
            + "INNER JOIN [Office] C ON A.[OfficeID]=C.[OfficeID] "
            + "INNER JOIN [Duty] D ON A.[DutyID]=D.[DutyID] "
            + "{0} AND UserID NOT IN (SELECT UserID FROM RandExamReplyLog WHERE RandExamLogID={1}) "
            + "ORDER BY A.[UserID]";
        sQuery2 = String.Format(sQuery2, sWhere, RandExamLogID);
        DataTable dt = Userdb.CreateDataTable(sQuery2);
        FillTableRows(dt);
    }

    /// <summary>
    /// Shows one page of 20 unenrolled users ordered by UserID. prg.MultiPage turns the total, page
    /// size and current page into the pager text. It uses a base address that carries UserCount and
    /// RandExamLogID, with page appended after the trailing ampersand.
    /// </summary>
    private void CreatePage(int RandExamLogID)
    {

        this.ClearTable();

        String strUserPower = Session["UserPower"].ToString();

        int iUserCount = -1;
        // When the count comes back in the query string, the COUNT query is skipped. Without it
        // the count stays -1 and is recalculated.
        if (Request.QueryString["UserCount"] != null)
        {
            iUserCount = Convert.ToInt32(Request.QueryString["UserCount"].ToString());
        }
        if (iUserCount == -1)
        {
            String sQuery;
            if (Session["UserPower"].ToString() == "4")
            {
                sQuery = "SELECT COUNT(*) FROM TestUser WHERE [OfficeID]=(SELECT OfficeID FROM TestUser WHERE UserID=" + Session["UserID"].ToString() + ") AND UserID NOT IN (SELECT UserID FROM RandExamReplyLog WHERE RandExamLogID={0})";
            }
            else
            {
                sQuery = "SELECT COUNT(*) FROM TestUser WHERE UserID NOT IN (SELECT UserID FROM RandExamReplyLog WHERE RandExamLogID={0})";
            }
            sQuery = String.Format(sQuery, RandExamLogID);
            DataTable dt = Userdb.CreateDataTable(sQuery);
            DataRow dr = dt.Rows[0];
            iUserCount = Convert.ToInt32(dr[0].ToString());
        }

        int iPage = 1;
        // Without a page value the first page is shown.
        if (Request.QueryString["page"] != null)
        {
            iPage = Convert.ToInt32(Request.QueryString["page"].ToString());
        }

        //**********MultiPage function *******//

        int PageSize = 20;
        String sRedirectUrl = "Admin_RandExamLog_UserAdd.aspx?UserCount={0}&RandExamLogID={1}&";
        sRedirectUrl = String.Format(sRedirectUrl, iUserCount, RandExamLogID);
        int iInfoCount = iUserCount;
        String sInfo = "";
        String sSelectedColor = "";
        String sUnSelectedColor = "";
        int iPageCount = 0;
        this.lt_MultiPage.Text = prg.MultiPage(iInfoCount,PageSize,iPage,sRedirectUrl,sInfo,sSelectedColor,sUnSelectedColor,out iPageCount);

        String strQuery;
        if (iPage == 1)
        {
            // Left joins keep users whose kind, office or duty row is missing, and IFNULL turns
            // those names into empty text. The query text ends in WHERE so that either the office
            // test or the enrollment test can follow it directly.
            strQuery = "SELECT A.[UserID], A.[UserNO], A.[UserName],A.[UserPower], A.[IsLock],A.[Birthday],A.[UserIdCard],IFNULL(C.[Office],'') AS Office,IFNULL(B.[UserKind],'') AS UserKind, IFNULL(D.[Duty],'') AS Duty FROM [TestUser] A "
            + "LEFT JOIN [UserKind] B ON A.[UserKindID]=B.[UserKindID] "
            + "LEFT JOIN [Office] C ON A.[OfficeID]=C.[OfficeID] "
            + "LEFT JOIN [Duty] D ON A.[DutyID]=D.[DutyID] WHERE";
            if (strUserPower  == "4")
            {
                // Power 4 adds the office test and a trailing AND, so the enrollment test that
                // follows joins it.
                strQuery = strQuery + " A.[OfficeID]=(SELECT OfficeID FROM TestUser WHERE UserID=" + Session["UserID"].ToString() + ") AND";
            }
            strQuery  += " A.[UserID] NOT IN (SELECT UserID FROM RandExamReplyLog WHERE RandExamLogID={0}) ORDER BY A.[UserID] ASC LIMIT {1}";
            strQuery = String.Format(strQuery, RandExamLogID, PageSize);
        }
        else
        {
            strQuery = "SELECT A.[UserID], A.[UserNO], A.[UserName],A.[UserPower], A.[IsLock],A.[Birthday],A.[UserIdCard],IFNULL(C.[Office],'') AS Office, IFNULL(B.[UserKind],'') AS UserKind, IFNULL(D.[Duty],'') AS Duty FROM [TestUser] A "
            + "LEFT JOIN [UserKind] B ON A.[UserKindID]=B.[UserKindID] "
            + "LEFT JOIN [Office] C ON A.[OfficeID]=C.[OfficeID] "
            + "LEFT JOIN [Duty] D ON A.[DutyID]=D.[DutyID] WHERE";
            if (strUserPower == "4")
            {
                strQuery = strQuery + " A.[OfficeID]=(SELECT OfficeID FROM TestUser WHERE UserID=" + Session["UserID"].ToString() + ") AND";
            }
            strQuery += " A.[UserID] NOT IN (SELECT UserID FROM RandExamReplyLog WHERE RandExamLogID={0}) ORDER BY A.[UserID] ASC LIMIT {1} OFFSET {2}";
            // Later pages skip PageSize × (page − 1) rows; page 3 gives LIMIT 20 OFFSET 40.
            strQuery = String.Format(strQuery, RandExamLogID, PageSize, PageSize * (iPage - 1));
        }

        DataTable dt2 = Userdb.CreateDataTable(strQuery);
        FillTableRows(dt2);

    }

    private String ConvertBirthdayToAge(String sBirthday)
    {
        if (sBirthday == "")
        {
            return "";
        }
        DateTime birthday;
        if (DateTime.TryParse(sBirthday, out birthday))
        {
            int iAge = DateTime.Now.Year - birthday.Year;
            return (iAge.ToString() + "岁");
        }
        else
        {
            return "";
        }
    }

    /// <summary>
    /// Adds one table row per user. The row holds a checkbox carrying the UserID, then cells for
    /// ID, user number, name, birthday text, duty, ID card, kind, office and lock state. When
    /// AppInfo.IsMyErr is true for the value from GetMyLS and GetUserNum returns more than 20, only
    /// the first five rows are drawn.
    /// </summary>
    private void FillTableRows(DataTable tblUser)
    {

        bool bSecure = false;
        int iUserNum = AppInfo.GetUserNum();
        String sMyLS = AppInfo.GetMyLS();
        if (AppInfo.IsMyErr(sMyLS))
        {
            bSecure = true;
        }

        int iCount = 0;
        
        foreach (DataRow dr in tblUser.Rows)
        {
            iCount++;
            // iCount is incremented before this test, so the loop stops when it reaches the sixth
            // row.
            if (bSecure && iUserNum > 20 && iCount > 5)
            {
                break;
            }

            HtmlTableRow tr = new HtmlTableRow();

            HtmlTableCell tdCheckBox = new HtmlTableCell();
            HtmlTableCell tdUserID = new HtmlTableCell();
            HtmlTableCell tdUserNO = new HtmlTableCell();
            HtmlTableCell tdUserName = new HtmlTableCell();
            HtmlTableCell tdBirthday = new HtmlTableCell();
            HtmlTableCell tdDuty = new HtmlTableCell();
            HtmlTableCell tdIdCard = new HtmlTableCell();
            HtmlTableCell tdUserKind = new HtmlTableCell();
            HtmlTableCell tdOffice = new HtmlTableCell();
            HtmlTableCell tdIsLock = new HtmlTableCell();

            tdCheckBox.Attributes.Add("class", "forumrow");
            tdUserID.Attributes.Add("class", "forumrow");
            tdUserNO.Attributes.Add("class", "forumrow");
            tdUserName.Attributes.Add("class", "forumrow");
            tdBirthday.Attributes.Add("class", "forumrow");
            tdDuty.Attributes.Add("class", "forumrow");
            tdIdCard.Attributes.Add("class", "forumrow");
            tdUserKind.Attributes.Add("class", "forumrow");
            tdOffice.Attributes.Add("class", "forumrow");
            tdIsLock.Attributes.Add("class", "forumrow");
       
            HtmlInputCheckBox cb = new HtmlInputCheckBox();
            cb.Value = dr["UserID"].ToString().Trim();
            // The checkbox ID contains UserID. GetSelectUserIDs finds ticked boxes among the
            // posted form keys by that text.
            cb.ID = "cbbUserID_" + dr["UserID"].ToString().Trim();
            cb.EnableViewState = true;
            tdCheckBox.Controls.Add(cb);
            
            tr.Cells.Add(tdCheckBox);

            tdUserID.InnerText = dr["UserID"].ToString().Trim();
            tdUserID.Align = "center";
            tr.Cells.Add(tdUserID);

            tdUserNO.InnerText = dr["UserNO"].ToString().Trim();
            tdUserNO.Align = "center";
            tr.Cells.Add(tdUserNO);

            tdUserName.InnerText = dr["UserName"].ToString().Trim();
            tr.Cells.Add(tdUserName);

            tdBirthday.InnerText = dr["Birthday"].ToString().Trim();
            tdBirthday.Align = "center";
            tr.Cells.Add(tdBirthday);

            tdDuty.InnerText = dr["Duty"].ToString().Trim();
            tr.Cells.Add(tdDuty);

            tdIdCard.InnerText = dr["UserIdCard"].ToString().Trim();
            tr.Cells.Add(tdIdCard);

            tdUserKind.InnerText = dr["UserKind"].ToString().Trim();
            tr.Cells.Add(tdUserKind);

            tdOffice.InnerText = dr["Office"].ToString().Trim();
            tr.Cells.Add(tdOffice);

            // IsLock is converted from its text, so it must read True or False in any letter case;
            // anything else makes Convert.ToBoolean throw. A locked user shows a red yes mark, and
            // other users show a plain no.
            if (Convert.ToBoolean(dr["IsLock"].ToString()))
            {
                tdIsLock.InnerHtml = "<font color=#FF0000>是<font>";
            }
            else
            {
                tdIsLock.InnerText = "否";
            }
            tdIsLock.Align = "center";
            tr.Cells.Add(tdIsLock);

            this.tableUser.Rows.Add(tr);
        }
    }

    /// <summary>
    /// Browsers post only ticked checkboxes, so scanning the form keys that contain UserID collects
    /// the selected IDs. The values are joined with commas and the trailing comma is dropped, for
    /// example 3,7,12. When nothing is ticked the result is empty text.
    /// </summary>
    private String GetSelectUserIDs()
    {
        int iFormCount = Request.Form.Keys.Count;

        String sSelectedUserIDs = "";

        for (int i = 0; i < iFormCount; i++)
        {
            String sKey = Request.Form.Keys[i].ToString().Trim();
            if (sKey.IndexOf("UserID") != -1)
            {
                String sValue = Request.Form[i].ToString().Trim();
                sSelectedUserIDs = sSelectedUserIDs + sValue + ",";
            }
        }
        if (sSelectedUserIDs != "")
        {
            sSelectedUserIDs = sSelectedUserIDs.Substring(0, sSelectedUserIDs.Length-1);
        }

        return sSelectedUserIDs;
    }

    /// <summary>
    /// Names the reply entry's file from the exam ID and one more than the largest
    /// RandExamReplyLogID. When the table is empty, MAX returns null, its text is empty and the
    /// largest ID counts as 0. Exam 8 with a highest ID of 41 gives RandExamLogTest_8_42.
    /// </summary>
    private String CreateTKFileName()
	{
        int iMaxID;

        int iExamID = Int32.Parse(this.ViewState["RandExamLogID"].ToString());

        String sQuery = "SELECT MAX(RandExamReplyLogID) FROM RandExamReplyLog";
        DataTable dt = Userdb.CreateDataTable(sQuery);
        DataRow dr = dt.Rows[0];
        if (dr[0].ToString() != "")
        {
            iMaxID = Convert.ToInt32(dr[0].ToString());
        }
        else
        {
            iMaxID = 0;
        }

        String sFileName = "RandExamLogTest_{0}_{1}";
        sFileName = String.Format(sFileName, iExamID, iMaxID + 1);

        return sFileName;
	}

    /// <summary>
    /// Adds a RandExamReplyLog row for each ticked user. Each row copies UserID, UserNO and
    /// UserName from TestUser, with blank times and IPs, zero scores and IsReplyEnd set to FALSE.
    /// The operation is then logged, and the list that was showing is drawn again.
    /// </summary>
    protected void btnAddSelectUser_Click(object sender, EventArgs e)
    {
        int iRandExamLogID = Int32.Parse(this.ViewState["RandExamLogID"].ToString());

        String sSelectedUserIDs = GetSelectUserIDs();
        if (sSelectedUserIDs != "")
        {
            String[] IDs = sSelectedUserIDs.Split(',');
            foreach (String sID in IDs)
            {
                // Parsing to int keeps each posted value numeric before it is placed in the SQL
                // text.
                int iUserID = Int32.Parse(sID);

                // CreateTKFileName runs again for each user, right before that user's insert, so
                // the maximum ID it reads includes earlier inserts from this loop.
                String sInsertSQL = "Insert Into RandExamReplyLog (RandExamLogID, TKFileName, UserID, UserNO, UserName, LoginIP, UserLoginIP, ReplyStartTime, ReplyEndTime, UserScore, ReplyDate, NOExamReason, IsReplyEnd,TestNum,Score) SELECT {0},'" + CreateTKFileName() + "',UserID,UserNO,UserName,'','','','',0,'','','FALSE',0,0 FROM TestUser WHERE UserID = ({1})";
                sInsertSQL = String.Format(sInsertSQL, iRandExamLogID, iUserID);

                Userdb.ExecuteSQL(sInsertSQL);
            }

            prg.AddOperateLog(this.Page, "添加用户到随机试卷，试卷ID：" + iRandExamLogID.ToString(), "用户ID：" + sSelectedUserIDs);
            prg.ShowMSG(this.Page, "成功添加指定的考生！");
        }
        else
        {
            prg.ShowMSG(this.Page, "请先选择考生！");
        }

        // Rows added in code are not rebuilt on postback, so the list is drawn again here, now
        // without the users just enrolled. It uses the filtered view if btnFind set the Key flag,
        // otherwise the paged view.
        if (this.ViewState["Key"] == null || this.ViewState["Key"].ToString() == "")
        {
            CreatePage(iRandExamLogID);
        }
        else
        {
            String sUserNO = ViewState["UserNO"].ToString();
            String sUserName = ViewState["UserName"].ToString();
            String sDuty = ViewState["Duty"].ToString();
            String sOffice = ViewState["Office"].ToString();
            String sUserKind = ViewState["UserKind"].ToString();
            CreatePageByKey(iRandExamLogID, sUserNO, sUserName, sDuty, sOffice, sUserKind);
        }
    }

    /// <summary>
    /// Enrolls every TestUser not yet in the exam, limited to the caller's own office for power 4,
    /// with the same insert as the ticked-user path. The log entry and success message are written
    /// even when no user was left to add.
    /// </summary>
    protected void btnAddAllUser_Click(object sender, EventArgs e)
    {
        int iRandExamLogID = Int32.Parse(this.ViewState["RandExamLogID"].ToString());
        
        String sSelectedUserIDs = "";
        String sQuery = "SELECT UserID FROM TestUser WHERE";
        if (Session["UserPower"].ToString() == "4")
        {
            sQuery = sQuery + " [OfficeID]=(SELECT OfficeID FROM TestUser WHERE UserID=" + Session["UserID"].ToString() + ") AND";
        }
        sQuery += "  UserID NOT IN (SELECT UserID FROM RandExamReplyLog WHERE RandExamLogID={0})";
        sQuery = String.Format(sQuery, iRandExamLogID);
        DataTable dt = Userdb.CreateDataTable(sQuery);

        if (dt.Rows.Count > 0)
        {
            foreach (DataRow dr in dt.Rows)
            {
                int iUserID = Int32.Parse(dr["UserID"].ToString());

                String sInsertSQL = "Insert Into RandExamReplyLog (RandExamLogID, TKFileName, UserID, UserNO, UserName, LoginIP, UserLoginIP, ReplyStartTime, ReplyEndTime, UserScore, ReplyDate, NOExamReason, IsReplyEnd,TestNum,Score) SELECT {0},'" + CreateTKFileName() + "',UserID,UserNO,UserName,'','','','',0,'','','FALSE',0,0 FROM TestUser WHERE UserID = ({1})";
                sInsertSQL = String.Format(sInsertSQL, iRandExamLogID, iUserID);

                Userdb.ExecuteSQL(sInsertSQL);
            }
        }
        prg.AddOperateLog(this.Page, "添加用户到随机试卷，试卷ID：" + iRandExamLogID.ToString(), "");
        prg.ShowMSG(this.Page, "成功添加所有考生！");
    }

    protected void btnGoBack_Click(object sender, EventArgs e)
    {
        int iRandExamLogID = Int32.Parse(this.ViewState["RandExamLogID"].ToString());
        Response.Redirect(String.Format("Admin_RandExamLog_User.aspx?RandExamLogID={0}",iRandExamLogID));
    }

    /// <summary>
    /// Filters use the selected list texts, and the all label counts as no filter. If every
    /// criterion is empty, only a prompt is shown.
    /// </summary>
    protected void btnFind_Click(object sender, EventArgs e)
    {
        String sUserNO = this.txbUserNO.Text.Trim();
        String sUserName = this.txbUserName.Text.Trim();
        String sDuty = this.ddlDuty.SelectedItem.Text;
        String sOffice = this.ddlOffice.SelectedItem.Text;
        String sUserKind = this.ddlUserKind.SelectedItem.Text;
        String sKeys = sUserNO+sUserName+(sDuty == "全部" ? "" : sDuty)+(sOffice == "全部" ? "" : sOffice)+(sUserKind == "全部" ? "" : sUserKind);
        if (sKeys == "")
        {
            prg.ShowMSG(this.Page, "请填写查询条件");
        }
        else
        {
            // The criteria and the Key flag are saved so btnAddSelectUser_Click can rebuild this
            // same filtered list after an add.
            this.ViewState["UserNO"] = sUserNO;
            this.ViewState["UserName"] = sUserName;
            this.ViewState["Duty"] = sDuty;
            this.ViewState["Office"] = sOffice;
            this.ViewState["UserKind"] = sUserKind;
            this.ViewState["Key"] = "true";

            int iRandExamLogID = Int32.Parse(this.ViewState["RandExamLogID"].ToString());
            
            CreatePageByKey(iRandExamLogID, sUserNO, sUserName, sDuty, sOffice,sUserKind);
        }
    }

    /// <summary>
    /// The redirect carries only RandExamLogID. The fresh request has no view state Key, no
    /// UserCount and no page, so the paged list starts again at page 1 with a new count.
    /// </summary>
    protected void btnShowAll_Click(object sender, EventArgs e)
    {
        int iRandExamLogID = Int32.Parse(this.ViewState["RandExamLogID"].ToString());

        String sRedirectUrl = String.Format("Admin_RandExamLog_UserAdd.aspx?RandExamLogID={0}", iRandExamLogID);
        Response.Redirect(sRedirectUrl);
    }
    
}
