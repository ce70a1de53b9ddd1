/*
 * Lists the exams stored in the RandExamLog table in an HTML table for an admin user, and handles
 * per-exam actions (delete, open, end, copy) that arrive as the Action and RandExamLogID query
 * parameters. Page_Load checks the login, runs any requested action, then rebuilds the list:
 * CreatePage shows one page of the full list with a pager, and CreatePageByKey shows every match
 * for the search criteria. Both feed FillTableRows, which builds one table row per exam. The
 * search criteria are kept in ViewState, so the delete-selected button can redraw the same
 * filtered view. Each exam also has a companion SQLite file ExamMaindb/RandExamLogTest_{id}.db,
 * which the copy, delete and list code all check.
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
using System.IO;

public partial class Admin_RandExamLog_Manage : System.Web.UI.Page
{
    /// <summary>
    /// The login check runs before anything else on every request, including postbacks.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {        
        Admin_CheckLogin.CheckLogin(this);
        // Query-string actions and list rendering only run on a plain request; on postback the
        // button handlers call CreatePage or CreatePageByKey themselves.
        if (!IsPostBack)
		{
			if(Request.QueryString["Action"]!=null)
			{
				string action=Request.QueryString["Action"].ToLower().Trim();
				// RandExamLogID is read whenever Action is present. DelRandExamLog, OpenTest and
				// EndTest each TryParse it and return quietly on non-numbers, while the copy
				// branch uses Convert.ToInt32, which throws FormatException on non-numeric text.
				string randexamlog_id=Request.QueryString["RandExamLogID"].ToLower().Trim();
				// After the action the code falls through to the rendering below, so the page
				// shows the list as it is after the change.
				switch(action)
				{
					case"del"://删除
						this.DelRandExamLog(randexamlog_id);
						break;
					case "opentest":
						this.OpenTest(randexamlog_id);
						break;
					case "endtest":
						this.EndTest(randexamlog_id);
						break;
                    case "copy":
                        this.CopyRandExamLog(Convert.ToInt32(randexamlog_id));
                        break;
				}
           
			}
            // Links built by GetKeyUrl end with Key=true, so a present Key means the request came
            // from a filtered view and must be redrawn with the same criteria.
            if (Request["Key"] == null || Request["Key"].ToString() == "")
            {
                CreatePage();
            }
			else
			{
				//取值
				string sExamName=Request["ExamName"].ToString();
				string sAddUser=Request["AddUser"].ToString();
				string sYear=Request["sYear"].ToString();
				string sMonth=Request["sMonth"].ToString();
				string sDay=Request["sDay"].ToString();
				//显示查询结果
				txbExamName.Text=sExamName;
				txbAddUser.Text=sAddUser;
				// FindByValue returns null when no item has that value, so sYear, sMonth and sDay
				// must be values that exist in the dropdowns; GetKeyUrl takes them from the
				// selected values.
				this.ddlYear.Items.FindByValue(sYear).Selected=true;
				this.ddlMonth.Items.FindByValue(sMonth).Selected=true;
				this.ddlDay.Items.FindByValue(sDay).Selected=true;
				//将查询条件放到ViewState[""]变量中，分页、删除等操作需要
				this.ViewState["ExamName"]=sExamName;
				this.ViewState["AddUser"]=sAddUser;
				this.ViewState["sYear"]=sYear;
				this.ViewState["sMonth"]=sMonth;
				this.ViewState["sDay"]=sDay;
				this.ViewState["Key"]="true";
				CreatePageByKey(sExamName,sAddUser,sYear,sMonth,sDay);
			}
		}
	}

    /// <summary>
    /// Copies an exam only if the current session user added it. It checks the row and its
    /// companion file, takes max ID + 1 as the new ID and finds an unused name. It then removes any
    /// stale file at the new ID, copies the exam row and its RandExamRange rows, and finally copies
    /// the companion file.
    /// </summary>
    private void CopyRandExamLog(int randexamlogid)
    {
        string strSQL = string.Format("Select RandExamLogID,ExamName from RandExamLog where RandExamLogID={0} and AddUserID='{1}' ", randexamlogid, Session["UserID"]);
        DataTable tblRandExamLog = Userdb.CreateDataTable(strSQL);
        if (tblRandExamLog.Rows.Count <= 0)
        {
            prg.ShowMSG(this, "试卷不存在！");
            return;
        }
        
        string strPath = Server.MapPath("ExamMaindb");
        if (!File.Exists(strPath + string.Format("/RandExamLogTest_{0}.db", randexamlogid)))
        {
            prg.ShowMSG(this, "试卷数据库不存在！");
            return;
        }
        
        // The new ID is derived from the table's current maximum, e.g. a maximum of 41 gives 42.
        int NewRandExamLogID = Userdb.GetMaxID("RandExamLog", "RandExamLogID") + 1;

        // The name keeps a {0} slot that the loop below fills with a counter.
        string copytesetname = tblRandExamLog.Rows[0]["ExamName"] + "拷贝{0}";
            
        string strNewRandExamLogName = "";
        int nCount = 0;
        // Tries counters 1, 2, 3, … until no exam (by any user) has that name, e.g. if "X拷贝1"
        // exists the copy is named "X拷贝2".
        do
        {
            nCount++;
            strNewRandExamLogName = string.Format(copytesetname, nCount);
            DataTable dtResult=Userdb.CreateDataTable(string.Format("Select ExamName from RandExamLog where ExamName='{0}'",strNewRandExamLogName.Replace("'", "''")));
            if (dtResult.Rows.Count <= 0)
            { 
                break;
            }
        } while (true);

        // File.Copy below does not overwrite, so a leftover file with the new ID would make it
        // throw; deleting it first lets the copy succeed.
        if (File.Exists(strPath + string.Format("/RandExamLogTest_{0}.db", NewRandExamLogID)))
        {
            File.Delete(strPath + string.Format("/RandExamLogTest_{0}.db", NewRandExamLogID));
        }

        // The copy keeps the source's times, state and settings, but takes the new ID, the new
        // name and the current user as owner.
        string strSQL2 = @"Insert into RandExamLog(RandExamLogID,ExamName,ExamStartTime,ExamEndTime,ExamMinutes,IsExamEnd,AddUserID,AddTime,readMe,IsOpenScore,ISViewDetailTest) Select {0},'{1}',ExamStartTime,ExamEndTime,ExamMinutes,IsExamEnd,'{2}',AddTime,readMe,IsOpenScore,ISViewDetailTest From RandExamLog where RandExamLogID={3}";
        
        strSQL2 = string.Format(strSQL2, NewRandExamLogID, strNewRandExamLogName.Replace("'", "''"), Session["UserID"], randexamlogid);
        
        Userdb.ExecuteSQL(strSQL2);

        // RandExamRange rows hold the per-style draw counts and scores (GetRandTestInfo sums
        // them), so the copy needs its own set under the new ID.
        strSQL2 = @"insert into RandExamRange(RandExamLogID,Sbjid,Styleid,TestNum,Cptid,TkID,Style,[Explain],Type,Sortid,score)select {0},Sbjid,Styleid,TestNum,Cptid,TkID,Style,[Explain],Type,Sortid,score from RandExamRange where RandExamLogID={1}";

        strSQL2 = string.Format(strSQL2, NewRandExamLogID, randexamlogid);
        
        Userdb.ExecuteSQL(strSQL2);


        // The file is copied last, after both inserts have run.
        File.Copy(strPath + string.Format("/RandExamLogTest_{0}.db", randexamlogid), strPath+ string.Format("/RandExamLogTest_{0}.db", NewRandExamLogID));
        

    }
    /// <summary>
    /// Takes the comma-separated list from GetRandExamLogIDs, keeps only IDs that exist in
    /// RandExamLog, and deletes each one through DelRandExamLog. The ownership and in-progress
    /// checks therefore apply to each exam separately.
    /// </summary>
    private void DelRandExamLogs(string RandExamLogIDs)
    {
        
        //查询所有RandExamLogID，循环删除
        string sql = string.Format("SELECT RandExamLogID FROM RandExamLog WHERE RandExamLogID IN ({0})",RandExamLogIDs);
        DataTable tblRandExamLog = Userdb.CreateDataTable(sql);
        foreach(DataRow row in tblRandExamLog.Rows)
        {
            string RandExamLogID = row["RandExamLogID"].ToString();
            this.DelRandExamLog(RandExamLogID);
        }
    }
    /// <summary>
    /// 删除RandExamLogID考试
    /// </summary>
    /// <param name="RandExamLogID"></param>
    private void DelRandExamLog(string RandExamLogID)
    {
        int nRandExamLogID;
        // A non-numeric ID ends the call without a message.
        if (!int.TryParse(RandExamLogID, out nRandExamLogID))
        {
            return;
        }
       // This connection runs the three DELETE statements below; every return path after this
       // point closes it.
       SQLiteConnection conn = Userdb.CreateConnection();
        conn.Open();
        SQLiteCommand cmdd = new SQLiteCommand();
        cmdd.Connection = conn;

        // The AddUserID filter means an exam owned by another user gives no row, and the method
        // returns without deleting anything.
        string SQL0 = string.Format("SELECT ExamStartTime,ExamEndTime,IsExamEnd,ExamName FROM RandExamLog WHERE RandExamLogID ={0} AND AddUserID={1}",RandExamLogID, int.Parse(Session["UserID"].ToString()));
        DataTable tblRandExamLog = Userdb.CreateDataTable(SQL0);
        if (tblRandExamLog.Rows.Count <= 0)
        {
            conn.Close();
            return;
        }
        DateTime stime = DateTime.Parse(tblRandExamLog.Rows[0][0].ToString());
        DateTime etime = DateTime.Parse(tblRandExamLog.Rows[0][1].ToString());
        bool ec = Boolean.Parse(tblRandExamLog.Rows[0][2].ToString());
        // An exam counts as running when now lies within [start, end] and it is not flagged ended.
        // For example, with start 09:00, end 11:00, now 10:00 and IsExamEnd false, deletion is
        // refused. Once EndTest has set the flag, it can be deleted inside the window.
        if (!(DateTime.Now < stime) && !(DateTime.Now > etime) && !ec)
        {
            conn.Close();
            prg.ShowMSG(this.Page, "试卷" + tblRandExamLog.Rows[0][3].ToString() + "正在考试中,无法删除！");
            return;
        }
        try
        {
            //获取试卷中的所有试卷回复编号
            string sql = string.Format("SELECT RandExamReplyLogID FROM RandExamReplyLog WHERE RandExamLogID={0}", RandExamLogID);
            // The table variable is reused to hold the reply IDs of this exam.
            tblRandExamLog = Userdb.CreateDataTable(sql);
            int erid = int.Parse(RandExamLogID);
            //删除RandExamReplyLog中对应的数据
            //先删除RandExamReplyDetailLog中的数据
            foreach (DataRow rowR in tblRandExamLog.Rows)
            {
                int ren = int.Parse(rowR["RandExamReplyLogID"].ToString());
                ExamLogdb.DelRandExamReplyDetailLog(erid, ren);
                ExamLogdb.DelRandExamLogTest(erid, ren);
            }
            // Rows go in dependent-first order: replies, then ranges, then the exam itself.
            sql = string.Format("DELETE FROM RandExamReplyLog WHERE RandExamLogID={0}",RandExamLogID);
            cmdd.CommandText = sql;
            cmdd.ExecuteNonQuery();

            // 删除RandExamRange中对应的数据
            sql = string.Format("DELETE FROM RandExamRange WHERE RandExamLogID = {0}",RandExamLogID);
            cmdd.CommandText = sql;
            cmdd.ExecuteNonQuery();

            //删除试卷RandExamLog
            sql = string.Format("DELETE FROM RandExamLog WHERE RandExamLogID = {0}",RandExamLogID);
            cmdd.CommandText = sql;
            cmdd.ExecuteNonQuery();

            // The companion file is removed only after the rows are gone. A failure here is only
            // reported, and the database rows stay deleted.
            string dbpath = Server.MapPath(string.Format("ExamMaindb\\RandExamLogTest_{0}.db", RandExamLogID));
            if (File.Exists(dbpath))
            {
                try
                {
                    File.Delete(dbpath);
                }
                catch (Exception)
                {
                    prg.ShowMSG(this, "试卷已删除，无法删除必选题数据库文件!");
                }
            }
            else
            {
                prg.ShowMSG(this, "试卷已删除，必选题数据库不存在！");
            }

            // The operation log entry is written only when no exception occurred above.
            prg.AddOperateLog(this.Page, "删除试卷，试卷ID：" + RandExamLogID, "删除试卷对应的答题记录和答题详细记录");
        }
        catch (Exception ex)
        {
            // The exception is passed on; the finally block still closes the connection.
            throw ex;
        }
        finally
        {
            conn.Close();
        }
    }

    /// <summary>
    /// Clears the ended flag so that the exam is listed as open again. The AddUserID condition
    /// means only the owner's row changes, and other IDs update nothing.
    /// </summary>
    private void OpenTest(string RandExamLogID)
    {
        int nRandExamLogID;
        if (!int.TryParse(RandExamLogID, out nRandExamLogID))
        {
            return;
        }
        // The flag is stored as the text 'FALSE'/'TRUE', which FillTableRows reads back with
        // Convert.ToBoolean.
        string sql = "UPDATE RandExamLog SET IsExamEnd='FALSE' WHERE RandExamLogID = {0} AND AddUserID = {1}";
        sql = string.Format(sql, RandExamLogID, int.Parse(Session["UserID"].ToString()));
        Userdb.ExecuteSQL(sql);
    }

    /// <summary>
    /// Sets the ended flag. After this, DelRandExamLog no longer treats the exam as running, and
    /// the list offers the "open" link instead of "end".
    /// </summary>
    private void EndTest(string RandExamLogID)
    { 
        int nRandExamLogID;
        if (!int.TryParse(RandExamLogID, out nRandExamLogID))
        {
            return;
        }
       string sql = "UPDATE RandExamLog SET IsExamEnd='TRUE' WHERE RandExamLogID = {0} AND AddUserID = {1}";
        sql = string.Format(sql, RandExamLogID, int.Parse(Session["UserID"].ToString()));
        Userdb.ExecuteSQL(sql);
    }

    /// <summary>
	/// 获取所有选定的试卷编号
	/// </summary>
	/// <returns>试卷编号，以逗号分隔</returns>
	private string GetRandExamLogIDs()
	{
		// Scans every posted form field whose name contains "RandExamLogID"; these are the
		// checkboxes that FillTableRows adds. A browser posts only checked boxes, so only selected
		// exams appear.
		int iCount = Request.Form.Keys.Count;
		string RandExamLogIDs="";
		for(int i=0;i<iCount;i++)
		{
			string sName = Request.Form.Keys[i].ToString().Trim();
			if(sName.IndexOf("RandExamLogID")!=-1)
			{
				// Request.Form[i] is read by the same position as Keys[i], so it is the value of
				// that field.
				string sTemp = Request.Form[i].ToString().Trim();
				int nTemp;
				// Values that are not integers are dropped, so only numbers reach the SQL IN list
				// in DelRandExamLogs.
				if (int.TryParse(sTemp, out nTemp))
				{
					RandExamLogIDs = RandExamLogIDs + sTemp + ",";
				}
			}
		}
		if(RandExamLogIDs!="")
		{
			// Strips the final comma, e.g. "5,9," becomes "5,9"; when nothing is checked, the
			// result stays empty.
			if(RandExamLogIDs[RandExamLogIDs.Length-1]==',')
			{
				RandExamLogIDs = RandExamLogIDs.Substring(0,RandExamLogIDs.Length-1);
			}
		}
		return RandExamLogIDs;
	}
    private void ClearTable()
    {
        // Keeps the first three rows of the markup table and removes only the data rows added by
        // FillTableRows. It walks from the last index down to 3, so removing a row does not shift
        // the ones still to visit; e.g. with 8 rows it removes indexes 7 to 3.
        if (this.tableRandExamLog.Rows.Count > 3)
        {
            int iRowCount = this.tableRandExamLog.Rows.Count - 1;
            for (int i = iRowCount; i > 2; i--)
            {
                HtmlTableRow TableRows = this.tableRandExamLog.Rows[i];
                this.tableRandExamLog.Rows.Remove(TableRows);
            }
        }
    }

    /// <summary>
    /// 建立并填充table
    /// </summary>
    private void CreatePage()
    {
        ClearTable();
		// Session values are set by the login; UserPower 1 sees every exam, any other power sees
		// only exams it added.
		int UserID=int.Parse(Session["UserID"].ToString());
        int nUserPower=int.Parse(Session["UserPower"].ToString());
        int nCount = -1;
        //试卷总数
        if (Request.QueryString["RandExamLogCount"] != null)
        {
            nCount = Convert.ToInt32(Request.QueryString["RandExamLogCount"].ToString());
        }
        if (nCount == -1)
        {
            string sql = "";
            if(nUserPower==1)
            {
               sql = "SELECT COUNT(*) FROM RandExamLog"; 
            }
            else
            {
               sql = "SELECT COUNT(*) FROM RandExamLog WHERE AddUserID={0}";
                sql = string.Format(sql, UserID); 
            }
            
            DataTable tblCount = Userdb.CreateDataTable(sql);
            DataRow row = tblCount.Rows[0];
            nCount = Convert.ToInt32(row[0].ToString());
        }

        //解析当前页码
        int Curpage = 1;
        if (Request.QueryString["page"] != null)
        {
            Curpage = Convert.ToInt32(Request.QueryString["page"].ToString());
        }

        int nPageSize = 10;
        // The pager links start from this base, so they keep passing RandExamLogCount.
        string skUrl = "Admin_RandExamLog_Manage.aspx?RandExamLogCount={0}&";
        skUrl = string.Format(skUrl, nCount);

        int iAllTestNum = nCount;
        string sxt = "";
        string scx = "";
        string szz = "";

        int TotalPage;
        
        lt_MultiPage.Text = prg.MultiPage(iAllTestNum, nPageSize, Curpage, skUrl, sxt, scx, szz, out TotalPage);
        string tempSQL="";
        // Rows are newest first by ID. Page 1 uses only LIMIT; page N skips nPageSize*(N-1) rows,
        // e.g. page 3 gives OFFSET 20 and shows rows 21 to 30.
        if (Curpage == 1)
        {
            //查看第一页
             
            if(nUserPower==1)
            {
                tempSQL= "SELECT A.RandExamLogID, A.ExamName, A.ExamStartTime, A.ExamEndTime,A.ExamMinutes, A.IsExamEnd,A.AddUserID,IFNULL(C.UserName,'') AS UserName FROM RandExamLog A LEFT JOIN TestUser C ON A.AddUserID=C.UserID ORDER BY RandExamLogID DESC LIMIT {0}";
              tempSQL = string.Format(tempSQL, nPageSize);

            }
            else
            {
                tempSQL= "SELECT A.RandExamLogID, A.ExamName, A.ExamStartTime, A.ExamEndTime,A.ExamMinutes, A.IsExamEnd,A.AddUserID,IFNULL(C.UserName,'') AS UserName FROM RandExamLog A LEFT JOIN TestUser C ON A.AddUserID=C.UserID WHERE AddUserID={0} ORDER BY RandExamLogID DESC LIMIT {1}";
                tempSQL = string.Format(tempSQL, UserID, nPageSize);
            }
        }
        else
        {
            //看看下N页
            if(nUserPower==1)
            {
                 tempSQL = @"SELECT A.RandExamLogID, A.ExamName, A.ExamStartTime, A.ExamEndTime,A.ExamMinutes, A.IsExamEnd,A.AddUserID,IFNULL(C.UserName,'') AS UserName FROM RandExamLog A LEFT JOIN TestUser C ON A.AddUserID=C.UserID ORDER BY RandExamLogID DESC LIMIT {0} OFFSET {1}";
                tempSQL = string.Format(tempSQL, nPageSize,nPageSize * (Curpage - 1));
            }
            else
            {
               tempSQL = "SELECT A.RandExamLogID, A.ExamName, A.ExamStartTime, A.ExamEndTime,A.ExamMinutes, A.IsExamEnd,A.AddUserID,IFNULL(C.UserName,'') AS UserName FROM RandExamLog A LEFT JOIN TestUser C ON A.AddUserID=C.UserID WHERE AddUserID={0} ORDER BY RandExamLogID DESC LIMIT {1} OFFSET {2}";
                tempSQL = string.Format(tempSQL, UserID,nPageSize, nPageSize * (Curpage - 1));
            }
        }
        DataTable tblRandExamLog = Userdb.CreateDataTable(tempSQL);
        // An empty key URL is passed because this view has no search criteria to carry into the
        // action links.
        FillTableRows(tblRandExamLog,Curpage,"");
    }
    /// <summary>
    /// Appends one table row per exam. Only the exam's creator gets a selection checkbox and the
    /// full set of action links. A UserPower 1 user who is not the creator gets read-only links,
    /// and only for ended exams; everyone else sees a text notice. A missing or zero-length
    /// companion file replaces all links with a damaged-file notice, plus a delete link for the
    /// creator.
    /// </summary>
    private void FillTableRows(DataTable tblRandExamLog,int Curpage, string sKeyUrl)
    {
        int UserID=int.Parse(Session["UserID"].ToString());
        int nUserPower=int.Parse(Session["UserPower"].ToString());
        foreach (DataRow row in tblRandExamLog.Rows)
        {
            // The stored text 'TRUE'/'FALSE' written by OpenTest and EndTest parses here; other
            // text would throw.
            bool bIsExamEnd = Convert.ToBoolean(row["IsExamEnd"].ToString());
            int iAddUserID=int.Parse(row["AddUserID"].ToString());
            HtmlTableRow Trow = new HtmlTableRow();
            HtmlTableCell Tc1 = new HtmlTableCell();
            HtmlTableCell Tc2 = new HtmlTableCell();
            HtmlTableCell Tc3 = new HtmlTableCell();
            HtmlTableCell Tc4 = new HtmlTableCell();
            HtmlTableCell Tc5 = new HtmlTableCell();
            HtmlTableCell Tc6 = new HtmlTableCell();
            HtmlTableCell Tc7 = new HtmlTableCell();
            HtmlTableCell Tc8 = new HtmlTableCell();
            HtmlTableCell Tc9 = new HtmlTableCell();
            HtmlTableCell Tc10 = new HtmlTableCell();
            HtmlTableCell Tc11 = new HtmlTableCell();

            Tc1.Attributes.Add("class", "forumrow"); //采用CSS样式
            Tc2.Attributes.Add("class", "forumrow"); //采用CSS样式
            Tc3.Attributes.Add("class", "forumrow"); //采用CSS样式
            Tc4.Attributes.Add("class", "forumrow"); //采用CSS样式
            Tc5.Attributes.Add("class", "forumrow"); //采用CSS样式
            Tc6.Attributes.Add("class", "forumrow"); //采用CSS样式
            Tc7.Attributes.Add("class", "forumrow"); //采用CSS样式
            Tc8.Attributes.Add("class", "forumrow"); //采用CSS样式
            Tc9.Attributes.Add("class", "forumrow"); //采用CSS样式
            Tc10.Attributes.Add("class", "forumrow"); //采用CSS样式
            Tc11.Attributes.Add("class", "forumrow"); //采用CSS样式

            string sRandExamLogID = row["RandExamLogID"].ToString().Trim();
            if(UserID==iAddUserID)
            {
            //动态添加入一个CheckBox控件
				HtmlInputCheckBox RandExamLogCheckBox = new HtmlInputCheckBox();
				RandExamLogCheckBox.Value = row["RandExamLogID"].ToString().Trim();
				// The ID contains "RandExamLogID" so GetRandExamLogIDs picks this box up on
				// postback; its value is the plain numeric ID.
				RandExamLogCheckBox.ID = "cbbRandExamLogID_"+sRandExamLogID;
				RandExamLogCheckBox.EnableViewState = true;
				Tc1.Controls.Add(RandExamLogCheckBox);
            }
            
			Trow.Cells.Add(Tc1);

            Tc2.InnerText = row["RandExamLogID"].ToString().Trim();
            Tc2.Align = "center";
            Trow.Cells.Add(Tc2);

            // Exam and user names are HTML-encoded because this cell is set through InnerHtml.
            Tc3.InnerHtml = HttpUtility.HtmlEncode(row["ExamName"].ToString().Trim())+"<br/>出题人："+HttpUtility.HtmlEncode(row["UserName"].ToString().Trim());
            Trow.Cells.Add(Tc3);


            int iReandExamLogID = Convert.ToInt32(row["RandExamLogID"].ToString());
            // -1 is only a starting value; GetRandTestInfo replaces it with the TKID from the
            // exam's range rows.
            int nTKID = -1;
            int nAllTestNum;
            double nAllScore;
            GetRandTestInfo(iReandExamLogID,nTKID,out nAllTestNum, out nAllScore);  

			Tc4.InnerText = nAllTestNum.ToString();
            Tc4.Align = "center";
			Trow.Cells.Add(Tc4);
            Tc5.InnerText = nAllScore.ToString();
            Tc5.Align = "center";
			Trow.Cells.Add(Tc5);

			Tc6.InnerText = row["ExamStartTime"].ToString().Trim();
			Trow.Cells.Add(Tc6);

			Tc7.InnerText = row["ExamEndTime"].ToString().Trim();
			Trow.Cells.Add(Tc7);

			Tc8.InnerText = row["ExamMinutes"].ToString().Trim()+"分钟";
			Tc8.Align = "center";
			Trow.Cells.Add(Tc8);

			if(bIsExamEnd)
			{
				Tc9.InnerHtml = "<font color=#FF0000>是<font>";
			}
			else
			{
				Tc9.InnerText = "否";
			}
			Tc9.Align = "center";
			Trow.Cells.Add(Tc9);

			Tc10.InnerText ="";	

            string hs = "出题人才能进行操作";
            if (UserID == iAddUserID)
            {
                hs = string.Format("<a href='Admin_RandExamLog.aspx?Action=modi&RandExamLogID={0}'>修改试卷</a>", sRandExamLogID);
                // In the filtered view Curpage is -1 and sKeyUrl carries the criteria plus
                // Key=true, so after the action Page_Load redraws the same filtered list; in the
                // full view sKeyUrl is empty and page returns to the same pager position.
                hs += string.Format("&nbsp;<a href='Admin_RandExamLog_Manage.aspx?Action=copy&RandExamLogID={0}&page={1}&{2}'\">复制试卷</a>",sRandExamLogID, Curpage, sKeyUrl);
                hs += string.Format("&nbsp;<a href='Admin_RandExamLog_Manage.aspx?Action=del&RandExamLogID={0}&page={1}&{2}' onClick=\"return confirm('确定要删除此试卷吗？');\">删除试卷</a>", sRandExamLogID, Curpage, sKeyUrl);
                hs += "<br />";
                // Offers the opposite of the current state: "open" for an ended exam and "end" for
                // an open one.
                if (Convert.ToBoolean(row["IsExamEnd"].ToString()))
                {
                    hs += string.Format("<a href='Admin_RandExamLog_Manage.aspx?Action=opentest&RandExamLogID={0}&page={1}&{2}' onClick=\"return confirm('确定要开放考试吗？');\">开放考试</a>", sRandExamLogID, Curpage, sKeyUrl);
                    
                }
                else
                {
                    hs += string.Format("<a href='Admin_RandExamLog_Manage.aspx?Action=endtest&RandExamLogID={0}&page={1}&{2}' onClick=\"return confirm('确定要结束考试吗？');\">结束考试</a>", sRandExamLogID, Curpage, sKeyUrl);
                    
                }
                hs += string.Format("&nbsp;<a href='Admin_RandExamLog_Test.aspx?RandExamLogID={0}'>抽取试题</a>", sRandExamLogID);
                hs += string.Format("&nbsp;<a href='Admin_RandExamLog_User.aspx?RandExamLogID={0}'>参考人员</a>", sRandExamLogID);
                hs += "<br />";
                hs += string.Format("<a href='Admin_RandExamStyle.aspx?RandExamLogID={0}'>题型管理</a>", sRandExamLogID);
                hs += string.Format("&nbsp;<a href='Admin_RandExamLog_Test1.aspx?RandExamLogID={0}'>必选题管理</a>",sRandExamLogID);
                hs += string.Format("&nbsp;<a href='Admin_RandExamLog_Score.aspx?RandExamLogID={0}'>成绩管理</a>", sRandExamLogID);
                hs += "<br />";
                hs += string.Format("<a href='Admin_RandExamLog_Analyse.aspx?RandExamLogID={0}'>成绩分析</a>", sRandExamLogID);
                
            }
            else
            {
                 // Non-creators: UserPower 1 gets read-only links only after the exam has ended;
                 // in every other case the default text stays.
                 if (nUserPower == 1)
                {
                    if(bIsExamEnd)
                    {
                        hs = string.Format("<a href='Admin_RandExamLog_User.aspx?RandExamLogID={0}'>参考人员</a>", sRandExamLogID);
                    hs += string.Format("&nbsp;<a href='Admin_RandExamStyle.aspx?RandExamLogID={0}'>题型管理</a>", sRandExamLogID);
                    hs += string.Format("&nbsp;<a href='Admin_RandExamLog_Score.aspx?RandExamLogID={0}'>成绩管理</a>", sRandExamLogID);
                    hs += "<br />";
                    hs += string.Format("<a href='Admin_RandExamLog_Analyse.aspx?RandExamLogID={0}'>成绩分析</a>", sRandExamLogID);
                    }
                }
            }

            // This check runs after the links are built, so a missing or empty companion file
            // overrides whatever was chosen above.
            string dbpath = Server.MapPath("ExamMaindb");
            if (!File.Exists(dbpath + string.Format("/RandExamLogTest_{0}.db", sRandExamLogID)))
            {
                hs = "数据文件已损坏";
                if (UserID == iAddUserID)
                {
                    hs += string.Format("&nbsp;<a href='Admin_RandExamLog_Manage.aspx?Action=del&RandExamLogID={0}&page={1}&{2}' onClick=\"return confirm('确定要删除此试卷吗？');\">删除试卷</a>", sRandExamLogID, Curpage, sKeyUrl);
                }
            }
            else
            {
                FileInfo myfileinfo = new FileInfo(dbpath + string.Format("/RandExamLogTest_{0}.db", sRandExamLogID));
                if (myfileinfo.Length == 0)
                {
                     hs = "数据文件已损坏";
                    if (UserID == iAddUserID)
                    {
                        hs += string.Format("&nbsp;<a href='Admin_RandExamLog_Manage.aspx?Action=del&RandExamLogID={0}&page={1}&{2}' onClick=\"return confirm('确定要删除此试卷吗？');\">删除试卷</a>", sRandExamLogID, Curpage, sKeyUrl);
                    }
                }
            }

            Tc11.InnerHtml = hs;
            Trow.Cells.Add(Tc11);

            
           
            tableRandExamLog.Rows.Add(Trow);
        }

    }
    /// <summary>
    /// 生成Where
    /// </summary>
    /// <param name="ExamName">试卷名称</param>
	/// <param name="AddUser">出题人</param>
    /// <param name="sYear">时间（年）</param>
    /// <param name="sMonth">时间（月）</param>
    /// <param name="sDay">时间（日）</param>
    /// <returns></returns>
    private string GetWhere(string ExamName, string AddUser ,string sYear, string sMonth, string sDay)
    {
        // Builds a WHERE body from the non-empty criteria, each fragment ending in " AND ". Month
        // is used only when a year is set, and day only when a month is also set. For example,
        // ExamName "abc" with only year 2023 gives ` ExamName LIKE "%abc%" AND  ExamStartTime LIKE
        // "%2023-%"`. The result is empty when no criterion is set.
        string sWhere = "";

        if (ExamName != "")
        {
            // Double quotes inside the value are doubled because it sits inside a double-quoted
            // SQL string.
            sWhere = sWhere + string.Format(" ExamName LIKE \"%{0}%\" AND ", ExamName.Replace("\"", "\"\""));
        }
		if (AddUser != "")
        {
            // UserName is a column of the joined TestUser table, so callers must join it.
            sWhere = sWhere + string.Format(" UserName LIKE \"%{0}%\" AND ", AddUser.Replace("\"", "\"\""));
        }		
        if (sYear != "-1")
        {
            string date = "";
            if (sMonth == "-1")
            {
                date = sYear + "-";
            }
            else
            {
                if (sDay == "-1")
                {
                    date = sYear + "-" + ChangeDatetime.ChangeTime(int.Parse(sMonth));
                }
                else
                {
                    date = sYear + "-" + ChangeDatetime.ChangeTime(int.Parse(sMonth)) + "-" + ChangeDatetime.ChangeTime(int.Parse(sDay));
                }
            }
            // ExamStartTime is matched as text, so a partial date prefix such as "2023-" matches
            // any start time that contains it.
            sWhere = sWhere + string.Format(" ExamStartTime LIKE \"%{0}%\" AND ", date.Replace("\"", "\"\""));
        }

        if (sWhere != "")
        {
            // Removes the trailing " AND " (5 characters) left by the last fragment.
            sWhere = sWhere.Remove(sWhere.Length - 5);
        }
        return sWhere;
    }

    /// <summary>
    /// 根据查询条件生成查询条件的字符串
    /// </summary>
    /// <param name="ExamName">试卷名称</param>
	/// <param name="AddUser">出题人</param>    /// <param name="sYear">时间（年）</param>
    /// <param name="sMonth">时间（月）</param>
    /// <param name="sDay">时间（日）</param>
    /// <returns></returns>
    private string GetKeyUrl(string ExamName, string AddUser, string sYear, string sMonth, string sDay)
    {
        // Each criterion is URL-encoded, and apostrophes are also turned into %27 because these
        // links are placed inside single-quoted href attributes. The trailing Key=true is what
        // Page_Load checks to choose the filtered view.
        string KeyUrl = "";            
        KeyUrl += string.Format("ExamName={0}&", HttpUtility.UrlEncode(ExamName).Replace("'", "%27"));
		KeyUrl += string.Format("AddUser={0}&", HttpUtility.UrlEncode(AddUser).Replace("'", "%27"));
        KeyUrl += string.Format("sYear={0}&", HttpUtility.UrlEncode(sYear).Replace("'", "%27"));
        KeyUrl += string.Format("sMonth={0}&", HttpUtility.UrlEncode(sMonth).Replace("'", "%27"));
        KeyUrl += string.Format("sDay={0}&", HttpUtility.UrlEncode(sDay).Replace("'", "%27"));
        KeyUrl += "Key=true";   
        return KeyUrl;
    }

    /// <summary>
    /// 生成页面
    /// </summary>
    private void CreatePageByKey(string ExamName, string AddUser, string sYear, string sMonth, string sDay)
    {
        // Shows the match count instead of a pager and lists every match without LIMIT;
        // FillTableRows gets page -1 and the key URL so the action links return to this view.
        ClearTable();
		
        string KeyUrl = GetKeyUrl(ExamName, AddUser, sYear, sMonth, sDay);

        string sWhere = GetWhere(ExamName, AddUser, sYear, sMonth, sDay);

        //查询符合条件的总数量
		 int UserID=int.Parse(Session["UserID"].ToString());
        int nUserPower=int.Parse(Session["UserPower"].ToString());
        // The count query joins TestUser as B and the list query joins it as C, so a UserName
        // condition from GetWhere resolves in both.
        string sql = "SELECT COUNT(*) FROM RandExamLog A LEFT JOIN TestUser B ON A.[AddUserID]=B.[UserID] WHERE {0}";

        if(nUserPower==1)
        {
             sql = string.Format(sql, sWhere);
        }
        else
        {
            // Users other than UserPower 1 also get an AddUserID condition, so they count and see
            // only their own exams.
            sql = string.Format(sql, sWhere+" AND AddUserID="+UserID.ToString());
        }

        DataTable tblRandExamLog = Userdb.CreateDataTable(sql);
        DataRow row = tblRandExamLog.Rows[0];
        int nCount = Convert.ToInt32(row[0].ToString());

        //解析当前页码
        int Curpage = 1;
        // The page number is parsed here, but this view does not use it to limit the rows.
        if (Request.QueryString["page"] != null)
        {
            Curpage = Convert.ToInt32(Request.QueryString["page"].ToString());
        }

        string info = "查询到{0}条符合条件的数据";
        info = string.Format(info, nCount);
        lt_MultiPage.Text = info;

        sql="";
        if(nUserPower==1)
        {
             sql= "SELECT A.RandExamLogID, A.ExamName, A.ExamStartTime, A.ExamEndTime,A.ExamMinutes, A.IsExamEnd,A.AddUserID,IFNULL(C.UserName,'') AS UserName FROM RandExamLog A LEFT JOIN TestUser C ON A.AddUserID=C.UserID WHERE {0}";
            sql = string.Format(sql,sWhere);
        }
        else
        {
             sql = "SELECT A.RandExamLogID, A.ExamName, A.ExamStartTime, A.ExamEndTime,A.ExamMinutes, A.IsExamEnd,A.AddUserID,IFNULL(C.UserName,'') AS UserName FROM RandExamLog A LEFT JOIN TestUser C ON A.AddUserID=C.UserID WHERE {0} AND AddUserID={1}";
            sql = string.Format(sql,sWhere,UserID);
        }

        
        tblRandExamLog = Userdb.CreateDataTable(sql);

        FillTableRows(tblRandExamLog, -1, KeyUrl);        
    }

    /// <summary>
    /// Totals an exam's question count and score in two parts. The drawn part sums TestNum and
    /// TestNum*Score over its RandExamRange rows. The companion file adds the required questions,
    /// counting each question in AllTest with its style's score. For example, ranges (10 questions
    /// × 2) and (5 × 4) give 15 questions and 40 points; a file holding 3 questions worth 9 in
    /// total brings this to 18 and 49.
    /// </summary>
    private void GetRandTestInfo(int RandExamLogID, int TKID, out int AllTestNum, out double AllScore)
    {
        AllScore=0;
        AllTestNum = 0;
        string SQL1 = "SELECT StyleID, TestNum, TKID, Score FROM RandExamRange WHERE RandExamLogID={0}";
        SQL1 = string.Format(SQL1, RandExamLogID);
        DataTable dt1 = Userdb.CreateDataTable(SQL1);
        if (dt1.Rows.Count > 0)
        {
            foreach (DataRow row in dt1.Rows)
            {
               int sid = Convert.ToInt32(row[0].ToString());
               int tnum = Convert.ToInt32(row[1].ToString());
               // TKID is overwritten on each row, so the last range row's value picks the
               // companion database below; with no range rows the caller's value (-1 from
               // FillTableRows) is used.
               TKID =Convert.ToInt32(row[2].ToString());
               double score = Convert.ToDouble(row["Score"].ToString());
               AllScore = AllScore + tnum * score;
               AllTestNum = AllTestNum + tnum;
            }
        }
       
        string sql = "Select count(s.score) as TestCount, sum(s.score) as Score from AllTest as a inner join  Style as s on a.StyleID=s.StyleID ";


        RandExamLogTestdb randexamlogdb = new RandExamLogTestdb(TKID, RandExamLogID);
        DataTable dt = randexamlogdb.CreateDataTable(sql);
        // The companion connection is closed as soon as the result table is filled.
        randexamlogdb.CloseConnection();
        if (dt.Rows.Count > 0)
        {
            // COUNT gives 0 but SUM gives NULL when AllTest is empty, so NULL results are treated
            // as 0.
            AllTestNum = AllTestNum + (dt.Rows[0]["TestCount"] == System.DBNull.Value ? 0 : Convert.ToInt32(dt.Rows[0]["TestCount"]));
            AllScore = AllScore + (dt.Rows[0]["Score"] == System.DBNull.Value ? 0 : Convert.ToDouble(dt.Rows[0]["Score"]));
        }
    }
    /// <summary>
    /// Reads one style's score through db with the given TKID, and throws when that style has no
    /// row.
    /// </summary>
    private double GetStyleScore(int Styleid, int TKID)
    {
        string sql = "SELECT Score FROM Style WHERE Styleid={0}";
        sql = string.Format(sql, Styleid);
        DataTable tblData = db.CreateDataTable(sql, TKID);
        if (tblData.Rows.Count > 0)
        {
            return Convert.ToDouble(tblData.Rows[0]["Score"].ToString());
        }
        throw new Exception(string.Format("表Style中没有Style={0}的数据，请检查！", Styleid));
    }

	#region 事件
	protected void btnDeleteSelect_Click(object sender, EventArgs e)
	{
		// When no box is checked, nothing is deleted and the table is not redrawn.
		string RandExamLogIDs = this.GetRandExamLogIDs();
		if(RandExamLogIDs != "")
		{
			this.DelRandExamLogs(RandExamLogIDs);

            // ViewState Key, set by btnFind_Click or by a filtered Page_Load, decides whether the
            // redraw uses the full list or the stored search.
            if (this.ViewState["Key"] == null || this.ViewState["Key"].ToString() == "")
            {
                this.CreatePage();
            }
            else
            {
                string sExamName = this.ViewState["ExamName"].ToString();
                string sAddUser = this.ViewState["AddUser"].ToString();
                string sYear = this.ViewState["sYear"].ToString();
                string sMonth = this.ViewState["sMonth"].ToString();
                string sDay = this.ViewState["sDay"].ToString();
                CreatePageByKey(sExamName, sAddUser, sYear, sMonth, sDay);
            }
		}
	}

	protected void btnAdd_Click(object sender, EventArgs e)
	{
		// Sends the user to the page that creates a new exam.
		Response.Redirect("Admin_RandExamLog.aspx?GoUrl=Admin_RandExamLog.aspx");
	}
	
	protected void btnFind_Click(object sender, EventArgs e)
    {
        //查询操作
        //获取文本框值
        string sExamName = txbExamName.Text.Trim();
		string sAddUser = txbAddUser.Text.Trim();
        string sYear = ddlYear.SelectedValue;
        string sMonth = ddlMonth.SelectedValue;
        string sDay = ddlDay.SelectedValue;
		
        //检查输入是否为空
        if (sExamName == "" && sAddUser == "" && sYear == "-1" )
        {
           prg.ShowMSG(this.Page, "请填写查询条件");
            return;
        }
        //将查询条件放到ViewState[""]变量中，分页、删除等操作需要
        this.ViewState["ExamName"] = sExamName;
		this.ViewState["AddUser"] = sAddUser;
        this.ViewState["sYear"] = sYear;
        this.ViewState["sMonth"] = sMonth;
        this.ViewState["sDay"] = sDay;
        // Stored so that a later delete-selected postback redraws this same search.
        this.ViewState["Key"] = "true";

        CreatePageByKey(sExamName,sAddUser, sYear, sMonth, sDay);
    }
    protected void btnShowAll_Click(object sender, EventArgs e)
    {
        // Redirecting without a query string drops Key, so Page_Load shows the full, unfiltered
        // list.
        Response.Redirect("Admin_RandExamLog_Manage.aspx");
    }
	#endregion
    
}
