/*
 * Serves an admin page that lists exam papers from the ExamLog table in an HTML table and carries
 * out actions on them. On a first load, Page_Load runs any delete, open, end or copy action named
 * in the query string, then rebuilds the list: CreatePage shows it 10 rows at a time, and
 * CreatePageByKey shows every row that matches the search terms. Both clear the table and pass
 * rows to FillTableRows, which writes the cells and the action links that point back to this page.
 * Search terms are kept in ViewState so that the bulk-delete postback can redraw the same filtered
 * list. Each paper has a SQLite file ExamLogTest_{id}.db under ExamMaindb; copying duplicates it,
 * and rendering checks that it exists and is not empty. The session values UserID and UserPower
 * decide who owns a paper and whether every paper is listed (UserPower 1).
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.SessionState;
using System.Data.SQLite;
using System.Web.UI.HtmlControls;


public partial class Admin_ExamLog_Manage : System.Web.UI.Page, IRequiresSessionState
{
    #region "主程序"
    /// <summary>
    /// The login check comes first, so it runs before any action below can change data.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        Admin_CheckLogin.CheckLogin(this);
        if (!IsPostBack)
        {
            // Actions run only on a first load, not on postbacks, and the list is rebuilt
            // afterwards in the same request, so the result shows at once. ExamLogID must come
            // with Action, because calling ToLower on a missing value throws.
            if (Request.QueryString["Action"] != null)
            {
                string strAction = Request.QueryString["Action"].ToLower().Trim();
                string strID = Request.QueryString["ExamLogID"].ToLower().Trim();
                // Any other Action value is ignored, and the page renders normally.
                switch (strAction)
                {
                    case "del":
                        DelExamLog(strID);
                        break;
                    case "opentest":
                        OpenTest(strID);
                        break;
                    case "endtest":
                        EndTest(strID);
                        break;
                    case "copy":
                        // Copy converts the ID directly, so a non-numeric ID throws here, while
                        // the other actions parse it themselves and return quietly.
                        CopyExamLog(Convert.ToInt32(strID));
                        break;
                }

            }
            // Key is set by links built with GetKeyUrl, so an action taken from a filtered list
            // comes back to the same filter instead of the paged list.
            if (Request["Key"] == null || Request["Key"].ToString() == "")
            {

                CreatePage();

            }
            else
            {
                string ExamName = Request["ExamName"].ToString();
                string AddUser = Request["AddUser"].ToString();
                string sYear = Request["sYear"].ToString();
                string sMonth = Request["sMonth"].ToString();
                string sDay = Request["sDay"].ToString();

                txbExamName.Text = ExamName;
                txbAddUser.Text = AddUser;
                // FindByValue returns null for a value that is not in the list, so the year, month
                // and day must match dropdown values; -1 means no filter for that part.
                ddlYear.Items.FindByValue(sYear).Selected = true;
                ddlMonth.Items.FindByValue(sMonth).Selected = true;
                ddlDay.Items.FindByValue(sDay).Selected = true;

                // Stored so that btnOK_Click, which runs on a postback without these query values,
                // can redraw the same search results.
                this.ViewState["ExamName"] = ExamName;
                this.ViewState["AddUser"] = AddUser;
                this.ViewState["sYear"] = sYear;
                this.ViewState["sMonth"] = sMonth;
                this.ViewState["sDay"] = sDay;
                this.ViewState["Key"] = "true";
                CreatePageByKey(ExamName, AddUser, sYear, sMonth, sDay);

            }

        }        
    }

    /// <summary>
    /// Copies a paper only if the current session user added it. The copy gets a new ID one above
    /// the current maximum, a new name and its own copy of the database file.
    /// </summary>
    private void CopyExamLog(int examlogid)
    {
        string sql = string.Format("Select ExamLogID,ExamName,TKFileName from ExamLog where ExamLogID={0} and AddUserID='{1}' ", examlogid,Session["UserID"]);
        var dt = EvviTro.Userdb.CreateDataTable(sql);
        if (dt.Rows.Count <= 0)
        {
            EvviTro.prg.ShowMSG(this, "试卷不存在！");
            return;
        }
        // The physical folder that holds each paper's ExamLogTest_{id}.db file; the same path is
        // used when rendering and deleting.
        string mappingPath = Server.MapPath("ExamMaindb");
        if (!System.IO.File.Exists(mappingPath + string.Format("/ExamLogTest_{0}.db", examlogid)))
        {
            EvviTro.prg.ShowMSG(this, "试卷数据库不存在！");
            return;
        }
        // The same number names both the new row and the new database file.
        int examlogid_new = EvviTro.Userdb.GetMaxID("ExamLog", "ExamLogID") + 1;
        string distExamName_Format = dt.Rows[0]["ExamName"] + "拷贝{0}";
        string distExamName = "";
        int distIndex = 0;
        DataTable dtDist;
        // The suffix counter starts at 1 and goes up until no ExamLog row has that name. For
        // example, if name+"拷贝1" exists and name+"拷贝2" does not, the copy is named name+"拷贝2".
        do
        {
            distIndex += 1;
            distExamName = string.Format(distExamName_Format, distIndex);
            dtDist = EvviTro.Userdb.CreateDataTable(string.Format("Select ExamName from ExamLog where ExamName='{0}'", distExamName.Replace("'", "''")));
        } while (dtDist.Rows.Count > 0);
        // File.Copy with two arguments throws when the target exists, so any leftover file for the
        // new ID is removed first.
        if (System.IO.File.Exists(mappingPath+string.Format("/ExamLogTest_{0}.db",examlogid_new)))
        {
            System.IO.File.Delete(mappingPath + string.Format("/ExamLogTest_{0}.db", examlogid_new));
        }
        string newtkfilename = string.Format("ExamLogTest_{0}.db", examlogid_new);
        // INSERT ... SELECT copies every setting from the source row, including times and
        // IsExamEnd. Only the ID, file name, exam name and owner are replaced.
        string cmdsql = "Insert into ExamLog(ExamLogID,TKFileName,ExamName,TestNum,Score,ExamStartTime,ExamEndTime,ExamMinutes,IsExamEnd,AddUserID,AddTime,readMe,IsOpenScore,ISConfuse,ISViewDetailTest) "
            + "Select {0},'{1}','{2}',TestNum,Score,ExamStartTime,ExamEndTime,ExamMinutes,IsExamEnd,'{3}',AddTime,readMe,IsOpenScore,ISConfuse,ISViewDetailTest "
            + "From ExamLog where ExamLogID={4}";
        cmdsql = string.Format(cmdsql, examlogid_new, newtkfilename, distExamName.Replace("'", "''"), Session["UserID"], examlogid);
        EvviTro.Userdb.ExecuteSQL(cmdsql);
        // The file is copied after the row is inserted. If this copy fails, the new row has no
        // file, and FillTableRows shows it as a damaged data file.
        System.IO.File.Copy(
            mappingPath + string.Format("/ExamLogTest_{0}.db", examlogid),
            mappingPath + string.Format("/ExamLogTest_{0}.db", examlogid_new)
            );
    }

    /// <summary>
    /// Takes the comma-separated list from GetExamLogIDs and selects it again, so only IDs that
    /// still exist are passed on. Each paper then goes through DelExamLog's own ownership and
    /// in-exam checks.
    /// </summary>
    private void DelExamLogs(string ExamLogIDs)
    {
        string strsql = string.Format("SELECT ExamLogID FROM ExamLog WHERE ExamLogID IN ({0})", ExamLogIDs);
        DataTable dtbResult = EvviTro.Userdb.CreateDataTable(strsql);
        foreach (DataRow drResult in dtbResult.Rows)
        {
            string ExamLogID = drResult["ExamLogID"].ToString();
            DelExamLog(ExamLogID);
        }
    }

    /// <summary>
    /// Deletes one paper and its answer records, but only if the session user owns it and its exam
    /// is not running. Otherwise it shows a message or returns quietly.
    /// </summary>
    private void DelExamLog(string ExamLogID)
    {
        int parsedID;
        if (!int.TryParse(ExamLogID, out parsedID))
        {
            return;
        }
        // The parsed value is written back, so input such as "007" is used as "7" in every
        // statement below.
        ExamLogID = parsedID.ToString();
        SQLiteConnection conn = EvviTro.Userdb.CreateConnection();
        conn.Open();
        SQLiteCommand cmd = new SQLiteCommand();
        cmd.Connection = conn;
        // Filtering on AddUserID makes a paper owned by someone else look missing, so the method
        // returns without a message.
        string strsql = string.Format("SELECT ExamStartTime,ExamEndTime,IsExamEnd,ExamName FROM ExamLog WHERE ExamLogID={0} AND AddUserID={1}", ExamLogID, int.Parse(Session["UserID"].ToString()));
        DataTable dtbExamTime = EvviTro.Userdb.CreateDataTable(strsql);
        if (dtbExamTime.Rows.Count == 0)
        {
            conn.Close();
            return;
        }
        // Deletion is allowed only when the time is before the start, after the end, or IsExamEnd
        // is true. For example, with a window from 9:00 to 11:00 at 10:00 and IsExamEnd false, the
        // message is shown instead. bool.Parse ignores case, so the 'TRUE' and 'FALSE' written by
        // OpenTest and EndTest both parse.
        if (!(DateTime.Now < DateTime.Parse(dtbExamTime.Rows[0][0].ToString()) || DateTime.Now > DateTime.Parse(dtbExamTime.Rows[0][1].ToString()) || bool.Parse(dtbExamTime.Rows[0][2].ToString())))
        {
            conn.Close();
            EvviTro.prg.ShowMSG(this.Page, "试卷" + dtbExamTime.Rows[0][3].ToString() + "正在考试中,无法删除！");
            return;
        }
        // Order of deletion: answer details for each reply record, then the reply records, then
        // the paper's test data, and the ExamLog row last, so each step can still find the paper's
        // ID.
        try
        {
            strsql = string.Format("SELECT ExamReplyLogID FROM ExamReplyLog WHERE ExamLogID={0}", ExamLogID);
            DataTable dtbExamReplyLogID = EvviTro.Userdb.CreateDataTable(strsql);
            int examlogid = int.Parse(ExamLogID);
            foreach (DataRow dr in dtbExamReplyLogID.Rows)
            {
                int examreplylogid = int.Parse(dr["ExamReplyLogID"].ToString());
                ExamLogdb.DelExamReplyDetailLog(examlogid, examreplylogid);
            }

            string strDelReplyLog = string.Format("DELETE FROM ExamReplyLog WHERE ExamLogID={0}", ExamLogID);
            cmd.CommandText = strDelReplyLog;
            cmd.ExecuteNonQuery();

            //删除试卷统一回答答题主记录
            ExamLogdb.DelExamLogTest(ExamLogID);
            //删除试卷
            string strDelExamLog = string.Format("DELETE FROM ExamLog WHERE ExamLogID = {0}", ExamLogID);
            cmd.CommandText = strDelExamLog;
            cmd.ExecuteNonQuery();
            // The first logged statement is the SELECT that found the reply IDs, because strsql
            // still holds it at this point.
            EvviTro.prg.AddOperateLog(this.Page, "删除试卷", "删除统一命题答题详细记录："+strsql+"//删除统一命题答题记录："+strDelReplyLog+"删除试卷："+strDelExamLog);
        }
        catch (Exception ee)
        {
            throw ee;
        }
        finally
        {
            // The connection opened above is used only by cmd; it is closed here on both the
            // success path and the failure path.
            conn.Close();
        }
    }

    /// <summary>
    /// Opens a paper for testing again by setting IsExamEnd to 'FALSE'. The AddUserID condition
    /// makes the update change nothing for papers the user does not own, and a non-numeric ID is
    /// ignored.
    /// </summary>
    private void OpenTest(string ExamLogID)
    {
        int parsedID;
        if (!int.TryParse(ExamLogID, out parsedID))
        {
            return;
        }
        string strsql = "UPDATE ExamLog SET IsExamEnd='FALSE' WHERE ExamLogID = {0} AND AddUserID = {1}";
        strsql = string.Format(strsql, parsedID, int.Parse(Session["UserID"].ToString()));
        EvviTro.Userdb.ExecuteSQL(strsql);
    }

    /// <summary>
    /// Ends a paper's exam by setting IsExamEnd to 'TRUE', under the same ownership condition as
    /// OpenTest. FillTableRows then offers the open link instead of the end link.
    /// </summary>
    private void EndTest(string ExamLogID)
    {
        int parsedID;
        if (!int.TryParse(ExamLogID, out parsedID))
        {
            return;
        }
        string strsql = "UPDATE ExamLog SET IsExamEnd='TRUE' WHERE ExamLogID = {0} AND AddUserID = {1}";
        strsql = string.Format(strsql, parsedID, int.Parse(Session["UserID"].ToString()));
        EvviTro.Userdb.ExecuteSQL(strsql);
    }

    /// <summary>
    /// Collects the checked boxes from the posted form. FillTableRows names them cbbExamLogID_{id},
    /// so their keys contain "ExamLogID". Browsers post only checked boxes, and values that do not
    /// parse as integers are skipped. Three checked papers 12, 7 and 3 give "12,7,3"; none gives
    /// "".
    /// </summary>
    private string GetExamLogIDs()
    {
        int count = Request.Form.Keys.Count;
        string ids = "";
        for (int i = 0; i < count; i++)
        {
            string key = Request.Form.Keys[i].ToString().Trim();
            if (key.IndexOf("ExamLogID") != -1)
            {
                string checkname = Request.Form[i].ToString().Trim();
                int checkid;
                if (int.TryParse(checkname, out checkid))
                {
                    ids = ids + checkid + ",";
                }
            }
        }
        // Drops the trailing comma left by the loop.
        if (ids != "" && ids[ids.Length - 1] == ',') { ids = ids.Substring(0, ids.Length - 1); }
        return ids;
    }

    /// <summary>
    /// Keeps rows 0 to 2 and removes the rest. It works from the last row downwards, so removing a
    /// row never shifts a row that has not been visited yet.
    /// </summary>
    private void ClearTable()
    {
        if (tableExamLog.Rows.Count > 3)
        {
            int count = tableExamLog.Rows.Count - 1;
            for (int i = count; i > 2; i--)
            {
                HtmlTableRow objRow = tableExamLog.Rows[i];
                tableExamLog.Rows.Remove(objRow);
            }
        }
    }

    /// <summary>
    /// Builds the paged list. Administrators (UserPower 1) see all papers; other users see only
    /// their own.
    /// </summary>
    private void CreatePage()
    {
        //辅助
        ClearTable();
        int UserID = int.Parse(Session["UserID"].ToString());
        int UserPower = int.Parse(Session["UserPower"].ToString());

        string strsql;
        //总数量
        int PagesCount = -1;
        // Paging links carry ExamLogCount, so a total found on an earlier page is reused and the
        // COUNT query is skipped. -1 means no total was passed.
        if (Request.QueryString["ExamLogCount"] != null)
        {
            PagesCount = Convert.ToInt32(Request.QueryString["ExamLogCount"].ToString());
        }
        if (PagesCount == -1)
        {

            if (UserPower == 1)
            {
                strsql = "SELECT COUNT(*) FROM ExamLog";
            }
            else
            {
                strsql = "SELECT COUNT(*) FROM ExamLog WHERE AddUserID={0}";
                strsql = string.Format(strsql, UserID);
            }
            DataTable dtbCount = EvviTro.Userdb.CreateDataTable(strsql);
            DataRow rowCount = dtbCount.Rows[0];
            PagesCount = Convert.ToInt32(rowCount[0].ToString());
        }
        //当前为第几页，默认为第一页
        int CurentPage = 1;
        if (Request.QueryString["page"] != null)
        {
            CurentPage = Convert.ToInt32(Request.QueryString["page"].ToString());
        }
        //分页显示的数量
        int PageSize = 10;
        //分页生成器需要的关键URL
        string sKeyUrl = "Admin_ExamLog_Manage.aspx?ExamLogCount={0}&";
        sKeyUrl = string.Format(sKeyUrl, PagesCount);
        int PageCount;
        // The base URL already ends in "&", so MultiPage can add the page parameter after it.
        lt_MultiPage.Text = EvviTro.prg.MultiPage(PagesCount, PageSize, CurentPage, sKeyUrl, "", "", "", out PageCount);

        //构造记录集

        if (CurentPage == 1)
        {
            if (UserPower == 1)
            {
                strsql = "SELECT A.ExamLogID, A.ExamName, A.TestNum, A.Score, A.ExamStartTime,A.ExamEndTime,A.ExamMinutes, A.IsExamEnd,A.AddUserID,IFNULL(C.UserName,'') AS UserName FROM ExamLog A LEFT JOIN TestUser C ON A.AddUserID=C.UserID ORDER BY ExamLogID DESC LIMIT {0}";
                strsql = string.Format(strsql, PageSize);
            }
            else
            {
                strsql = "SELECT A.ExamLogID, A.ExamName, A.TestNum, A.Score, A.ExamStartTime,A.ExamEndTime,A.ExamMinutes, A.IsExamEnd,A.AddUserID,IFNULL(C.UserName,'') AS UserName FROM ExamLog A LEFT JOIN TestUser C ON A.AddUserID=C.UserID WHERE AddUserID={0} ORDER BY ExamLogID DESC LIMIT {1}";
                strsql = string.Format(strsql, UserID, PageSize);
            }

        }
        else
        {
            if (UserPower == 1)
            {
                strsql = "SELECT A.ExamLogID, A.ExamName, A.TestNum, A.Score, A.ExamStartTime, A.ExamEndTime,A.ExamMinutes, A.IsExamEnd,A.AddUserID,IFNULL(C.UserName,'') AS UserName FROM ExamLog A LEFT JOIN TestUser C ON A.AddUserID=C.UserID ORDER BY ExamLogID DESC LIMIT {0} OFFSET {1}";
                strsql = string.Format(strsql, PageSize, PageSize * (CurentPage - 1));
            }
            else
            {
                strsql = "SELECT A.ExamLogID, A.ExamName, A.TestNum, A.Score, A.ExamStartTime, A.ExamEndTime,A.ExamMinutes, A.IsExamEnd,A.AddUserID,IFNULL(C.UserName,'') AS UserName FROM ExamLog A LEFT JOIN TestUser C ON A.AddUserID=C.UserID WHERE AddUserID={0} ORDER BY ExamLogID DESC LIMIT {1} OFFSET {2}";
                strsql = string.Format(strsql, UserID, PageSize, PageSize * (CurentPage - 1));
            }
        }
        DataTable dtbExamLog = EvviTro.Userdb.CreateDataTable(strsql);
        //填充数据
        FillTableRows(dtbExamLog, CurentPage, "");
    }

    /// <summary>
    /// Adds one table row per paper. Curpage is -1 when called from a search. sKeyUrl is added to
    /// the action links, so after an action the same view comes back.
    /// </summary>
    private void FillTableRows(DataTable tblExamLog, int Curpage, string sKeyUrl)
    {
        int UserID = int.Parse(Session["UserID"].ToString());
        int UserPower = int.Parse(Session["UserPower"].ToString());

        foreach (DataRow dr in tblExamLog.Rows)
        {
            bool isExamEnd = Convert.ToBoolean(dr["IsExamEnd"].ToString());
            int AddUserID = int.Parse(dr["AddUserID"].ToString());
            //创建Row
            HtmlTableRow objRow = new HtmlTableRow();
            //创建Cell
            HtmlTableCell objCell1 = new HtmlTableCell();
            HtmlTableCell objCell2 = new HtmlTableCell();
            HtmlTableCell objCell3 = new HtmlTableCell();
            HtmlTableCell objCell4 = new HtmlTableCell();
            HtmlTableCell objCell5 = new HtmlTableCell();
            HtmlTableCell objCell6 = new HtmlTableCell();
            HtmlTableCell objCell7 = new HtmlTableCell();
            HtmlTableCell objCell8 = new HtmlTableCell();
            HtmlTableCell objCell9 = new HtmlTableCell();
            HtmlTableCell objCell10 = new HtmlTableCell();
            HtmlTableCell objCell11 = new HtmlTableCell();
            //样式
            objCell1.Attributes.Add("class", "forumrow");
            objCell2.Attributes.Add("class", "forumrow");
            objCell3.Attributes.Add("class", "forumrow");
            objCell4.Attributes.Add("class", "forumrow");
            objCell5.Attributes.Add("class", "forumrow");
            objCell6.Attributes.Add("class", "forumrow");
            objCell7.Attributes.Add("class", "forumrow");
            objCell8.Attributes.Add("class", "forumrow");
            objCell9.Attributes.Add("class", "forumrow");
            objCell10.Attributes.Add("class", "forumrow");
            objCell11.Attributes.Add("class", "forumrow");
            string strID = dr["ExamLogID"].ToString().Trim();
            // Only the owner gets a checkbox, so bulk delete can offer only the user's own papers.
            if (UserID == AddUserID)
            {
                HtmlInputCheckBox checkExamLog = new HtmlInputCheckBox();
                checkExamLog.Value = dr["ExamLogID"].ToString().Trim();
                checkExamLog.ID = "cbbExamLogID_" + strID;
                checkExamLog.EnableViewState = true;
                objCell1.Controls.Add(checkExamLog);
            }
            objRow.Cells.Add(objCell1);
            objCell2.InnerText = dr["ExamLogID"].ToString().Trim();
            objCell2.Align = "center";
            objRow.Cells.Add(objCell2);
            // InnerHtml is used so that the line break renders, which is why the name and the user
            // name are HTML-encoded here.
            objCell3.InnerHtml = HttpUtility.HtmlEncode(dr["ExamName"].ToString().Trim()) + "<br/>出题人：" + HttpUtility.HtmlEncode(dr["UserName"].ToString().Trim());
            objRow.Cells.Add(objCell3);
            objCell4.InnerText = dr["TestNum"].ToString().Trim();
            objCell4.Align = "center";
            objRow.Cells.Add(objCell4);
            objCell5.InnerText = dr["Score"].ToString().Trim();
            objCell5.Align = "center";
            objRow.Cells.Add(objCell5);
            objCell6.InnerText = dr["ExamStartTime"].ToString().Trim();
            objRow.Cells.Add(objCell6);
            objCell7.InnerText = dr["ExamEndTime"].ToString().Trim();
            objRow.Cells.Add(objCell7);
            objCell8.InnerText = dr["ExamMinutes"].ToString().Trim() + "分钟";
            objCell8.Align = "center";
            objRow.Cells.Add(objCell8);
            if (isExamEnd)
            {
                objCell9.InnerHtml = "<font color=#FF0000>是<font>";
            }
            else
            {
                objCell9.InnerText = "否";
            }
            objCell9.Align = "center";
            objRow.Cells.Add(objCell9);

            // The default text for users who do not own the paper. An administrator who is not the
            // owner gets view-only links, and only once the exam has ended.
            string strOperates = "出题人才能进行操作";
            if (UserID == AddUserID)
            {
                strOperates = string.Format("<a href='Admin_ExamLog.aspx?Action=modi&ExamLogID={0}'>修改试卷</a>", strID);
                strOperates += string.Format("&nbsp;<a href='Admin_ExamLog_Manage.aspx?Action=copy&ExamLogID={0}&page={1}&{2}' >复制试卷</a>", strID, Curpage, sKeyUrl);

                strOperates += string.Format("&nbsp;<a href='Admin_ExamLog_Manage.aspx?Action=del&ExamLogID={0}&page={1}&{2}' onClick=\"return confirm('确定要删除此试卷吗？');\">删除试卷</a>", strID, Curpage, sKeyUrl);
                strOperates += "<br />";
                // A toggle: an ended exam offers the open link, and a running one offers the end
                // link.
                if (Convert.ToBoolean(dr["IsExamEnd"].ToString()))
                {
                    strOperates += string.Format("<a href='Admin_ExamLog_Manage.aspx?Action=opentest&ExamLogID={0}&page={1}&{2}' onClick=\"return confirm('确定要开放考试吗？');\">开放考试</a>", strID, Curpage, sKeyUrl);
                }
                else
                {
                    strOperates += string.Format("<a href='Admin_ExamLog_Manage.aspx?Action=endtest&ExamLogID={0}&page={1}&{2}' onClick=\"return confirm('确定要结束考试吗？');\">结束考试</a>", strID, Curpage, sKeyUrl);
                }
                strOperates += string.Format("&nbsp;<a href='Admin_ExamLog_Test.aspx?ExamLogID={0}'>抽取试题</a>", strID);
                strOperates += string.Format("&nbsp;<a href='Admin_ExamLog_User.aspx?ExamLogID={0}'>参考人员</a>", strID);
                strOperates += "<br />";
                strOperates += string.Format("<a href='Admin_ExamLog_ShowAllTest.aspx?ExamLogID={0}'>试题打印</a>", strID);
                strOperates += string.Format("&nbsp;<a href='Admin_ExamStyle.aspx?ExamLogID={0}'>题型管理</a>", strID);
                strOperates += string.Format("&nbsp;<a href='Admin_ExamLog_Score.aspx?ExamLogID={0}'>成绩管理</a>", strID);
                strOperates += "<br />";
                strOperates += string.Format("<a href='Admin_ExamLog_Analyse.aspx?ExamLogID={0}'>成绩分析</a>", strID);
            }
            else
            {
                if (UserPower == 1)
                {
                    if (isExamEnd)
                    {
                        strOperates = string.Format("<a href='Admin_ExamLog_User.aspx?ExamLogID={0}'>参考人员</a>", strID);
                        strOperates += string.Format("&nbsp;<a href='Admin_ExamLog_ShowAllTest.aspx?ExamLogID={0}'>试题打印</a>", strID);
                        strOperates += "<br />";
                        strOperates += string.Format("<a href='Admin_ExamStyle.aspx?ExamLogID={0}'>题型管理</a>", strID);
                        strOperates += string.Format("&nbsp;<a href='Admin_ExamLog_Score.aspx?ExamLogID={0}'>成绩管理</a>", strID);
                        strOperates += string.Format("&nbsp;<a href='Admin_ExamLog_Analyse.aspx?ExamLogID={0}'>成绩分析</a>", strID);

                    }
                }
            }
            // The file check overrides all the links built above. A missing or zero-length
            // ExamLogTest file shows the damaged text, and only the owner also gets a delete link.
            string mappingPath = Server.MapPath("ExamMaindb");
            if (!System.IO.File.Exists(mappingPath + string.Format("/ExamLogTest_{0}.db", strID)))
            {
                strOperates = "数据文件已损坏";
                if (UserID == AddUserID)
                {
                    strOperates += string.Format("&nbsp;<a href='Admin_ExamLog_Manage.aspx?Action=del&ExamLogID={0}&page={1}&{2}' onClick=\"return confirm('确定要删除此试卷吗？');\">删除试卷</a>", strID, Curpage, sKeyUrl);
            
                }
            }
            else
            {
                System.IO.FileInfo xFile = new System.IO.FileInfo(mappingPath + string.Format("/ExamLogTest_{0}.db", strID));
                if (xFile.Length == 0)
                {
                    strOperates = "数据文件已损坏";
                    if (UserID == AddUserID)
                    {
                        strOperates += string.Format("&nbsp;<a href='Admin_ExamLog_Manage.aspx?Action=del&ExamLogID={0}&page={1}&{2}' onClick=\"return confirm('确定要删除此试卷吗？');\">删除试卷</a>", strID, Curpage, sKeyUrl);

                    }
                }
            }

            objCell11.InnerHtml = strOperates;
            objRow.Cells.Add(objCell11);
            tableExamLog.Rows.Add(objRow);
        }
    }

    /// <summary>
    /// Builds a WHERE fragment from the non-empty search terms. Each term ends in " AND ", and the
    /// trailing five characters are cut at the end. Double quotes are doubled because values sit
    /// inside double-quoted literals. Month and day are used only when a year is chosen. A year
    /// alone matches ExamStartTime text containing the year and a dash. btnFind_Click refuses a
    /// search with no name, user or year.
    /// </summary>
    private string GetWhere(string ExamName, string AddUser, string sYear, string sMonth, string sDay)
    {
        string sWhere = "";
        if (ExamName != "")
        {
            sWhere += string.Format(" ExamName LIKE \"%{0}%\" AND ", ExamName.Replace("\"", "\"\""));
        }
        if (AddUser != "")
        {
            sWhere += string.Format(" UserName LIKE \"%{0}%\" AND ", AddUser.Replace("\"", "\"\""));
        }
        if (sYear != "-1")
        {
            string regTime = "";
            if (sMonth == "-1")
            {
                regTime = sYear + "-";
            }
            else if (sDay == "-1")
            {
                regTime = sYear + "-" + EvviTro.ChangeDatetime.ChangeTime(int.Parse(sMonth));
            }
            else
            {
                regTime = sYear + "-" + EvviTro.ChangeDatetime.ChangeTime(int.Parse(sMonth)) + "-" + EvviTro.ChangeDatetime.ChangeTime(int.Parse(sDay));
            }
            sWhere += string.Format(" ExamStartTime LIKE \"%{0}%\" AND ", regTime);
        }
        if (sWhere != "")
        {
            sWhere = sWhere.Remove(sWhere.Length - 5);
        }
        return sWhere;
    }


    /// <summary>
    /// Encodes the search terms as query parameters for the action links. Apostrophes become %27 as
    /// well, because the links sit inside single-quoted href attributes. Key=true at the end is
    /// what Page_Load checks to take the search path.
    /// </summary>
    private string GetKeyUrl(string ExamName, string AddUser, string sYear, string sMonth, string sDay)
    {
        string key = "";
        key += string.Format("ExamName={0}&", HttpUtility.UrlEncode(ExamName).Replace("'", "%27"));
        key += string.Format("AddUser={0}&", HttpUtility.UrlEncode(AddUser).Replace("'", "%27"));
        key += string.Format("sYear={0}&", HttpUtility.UrlEncode(sYear).Replace("'", "%27"));
        key += string.Format("sMonth={0}&", HttpUtility.UrlEncode(sMonth).Replace("'", "%27"));
        key += string.Format("sDay={0}&", HttpUtility.UrlEncode(sDay).Replace("'", "%27"));
        key += "Key=true";
        return key;
    }

    /// <summary>
    /// Shows every matching paper without paging, with only the match count in the paging label.
    /// Users who are not administrators also get an AddUserID condition.
    /// </summary>
    private void CreatePageByKey(string ExamName, string AddUser, string sYear, string sMonth, string sDay)
    {
        ClearTable();
        string keyurl = GetKeyUrl(ExamName, AddUser, sYear, sMonth, sDay);
        string sWhere = GetWhere(ExamName, AddUser, sYear, sMonth, sDay);
        //辅助
        int UserID = int.Parse(Session["UserID"].ToString());
        int UserPower = int.Parse(Session["UserPower"].ToString());
        //总数量
        string strsql = "SELECT COUNT(*) FROM ExamLog A LEFT JOIN TestUser B ON A.[AddUserID]=B.[UserID] WHERE {0}";
        if (UserPower == 1)
        {
            strsql = string.Format(strsql, sWhere);
        }
        else
        {
            strsql = string.Format(strsql, sWhere + " AND AddUserID=" + UserID.ToString());
        }
        
        
        DataTable dtbCount = EvviTro.Userdb.CreateDataTable(strsql);
        DataRow rowCount = dtbCount.Rows[0];
        int PagesCount = Convert.ToInt32(rowCount[0].ToString());
        //当前为第几页，默认为第一页
        int CurentPage = 1;
        if (Request.QueryString["page"] != null)
        {
            CurentPage = Convert.ToInt32(Request.QueryString["page"].ToString());
        }
        string str = @"查询到{0}条符合条件的数据";
        str = string.Format(str, PagesCount);
        lt_MultiPage.Text = str;
        //构造记录集
        if (UserPower == 1)
        {
            strsql = "SELECT A.ExamLogID, A.ExamName, A.TestNum, A.Score, A.ExamStartTime,A.ExamEndTime,A.ExamMinutes, A.IsExamEnd,A.AddUserID,IFNULL(C.UserName,'') AS UserName FROM ExamLog A LEFT JOIN TestUser C ON A.AddUserID=C.UserID WHERE {0}";
            strsql = string.Format(strsql, sWhere);
        }
        else
        {
            strsql = "SELECT A.ExamLogID, A.ExamName, A.TestNum, A.Score, A.ExamStartTime,A.ExamEndTime,A.ExamMinutes, A.IsExamEnd,A.AddUserID,IFNULL(C.UserName,'') AS UserName FROM ExamLog A LEFT JOIN TestUser C ON A.AddUserID=C.UserID WHERE {0} AND AddUserID={1}";
            strsql = string.Format(strsql, sWhere, UserID);
        }
        DataTable dtbExamLog = EvviTro.Userdb.CreateDataTable(strsql);
        // -1 stands in for the page number in the action links, and keyurl keeps the filter.
        FillTableRows(dtbExamLog, -1, keyurl);
    }

    /// <summary>
    /// Deletes the checked papers, then redraws whichever view is active, using the Key saved in
    /// ViewState by Page_Load or btnFind_Click.
    /// </summary>
    protected void btnOK_Click(object sender, EventArgs e)
    {
        string ids = GetExamLogIDs();
        if (ids != "")
        {
            DelExamLogs(ids);
        }
        if (this.ViewState["Key"] == null || this.ViewState["Key"].ToString() == "")
        {

            CreatePage();

        }
        else
        {
            string SearchExamName = this.ViewState["ExamName"].ToString();
            string SearchAddUser = this.ViewState["AddUser"].ToString();
            string SearchsYear = this.ViewState["sYear"].ToString();
            string SearchsMonth = this.ViewState["sMonth"].ToString();
            string SearchsDay = this.ViewState["sDay"].ToString();
            CreatePageByKey(SearchExamName, SearchAddUser, SearchsYear, SearchsMonth, SearchsDay);
        }
    }

    protected void btnAdd_Click(object sender, EventArgs e)
    {
        Response.Redirect("Admin_ExamLog.aspx?GoUrl=Admin_ExamLog.aspx");
    }

    /// <summary>
    /// Runs a search from the form fields. Month and day alone are not accepted, because GetWhere
    /// uses them only under a year. The terms are saved to ViewState for later postbacks.
    /// </summary>
    protected void btnFind_Click(object sender, EventArgs e)
    {
        string SearchExamName = txbExamName.Text.Trim();
        string SearchAddUser = txbAddUser.Text.Trim();
        string SearchsYear = ddlYear.SelectedValue;
        string SearchsMonth = ddlMonth.SelectedValue;
        string SearchsDay = ddlDay.SelectedValue;

        if (SearchExamName == "" && SearchAddUser == "" && SearchsYear == "-1")
        {
            EvviTro.prg.ShowMSG(this.Page, "请填写查询条件");
            return;
        }
        this.ViewState["ExamName"] = SearchExamName;
        this.ViewState["AddUser"] = SearchAddUser;
        this.ViewState["sYear"] = SearchsYear;
        this.ViewState["sMonth"] = SearchsMonth;
        this.ViewState["sDay"] = SearchsDay;
        this.ViewState["Key"] = "true";
        CreatePageByKey(SearchExamName, SearchAddUser, SearchsYear, SearchsMonth, SearchsDay);
    }

    /// <summary>
    /// Loading the page with no query string drops any filter and shows the paged list.
    /// </summary>
    protected void btnShowAll_Click(object sender, EventArgs e)
    {
        Response.Redirect("Admin_ExamLog_Manage.aspx");
    }
    #endregion
}
