/*
 * Lets an administrator draw random questions from the question banks into an exam's store of
 * required questions, or replace one question already in it. A chain of dropdowns (bank class,
 * bank, subject, chapter, style) is filled in one of two ways: on the server during the first load
 * in replace mode, or through client callbacks that answer with "text@value" lists joined by ';'.
 * btnCreatTest_Click draws questions into a DataTable kept in Session, and BindList shows that
 * table on every request. AddTests copies all rows, or only the ticked ones, into the
 * RandExamLogTestdb store inside a transaction, then refreshes the exam's TestNum and Score.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using EvviTro;

/// <summary>
/// 随机试卷添加（替换）必选题：从题库抽取试题，存入 ExamMaindb/RandExamLogTest_n.db
/// （仿 Admin_ExamLog_TestAdd；由 Admin_RandExamLog_Test1 链接：RandExamLogID，替换时另有 TKID、StyleID、AllTestid）
/// </summary>
public partial class Admin_RandExamLog_TestAdd1 : System.Web.UI.Page, ICallbackEventHandler
{
    /// <summary>
    /// Script expression the page emits to start a client callback. The client's arg reaches
    /// RaiseCallbackEvent, and the reply is handed to ReceiveServerData together with context.
    /// </summary>
    public string callback
    {
        get
        {
            return Page.ClientScript.GetCallbackEventReference(this, "arg", "ReceiveServerData", "context");
        }
    }
    /// <summary>
    /// Written by RaiseCallbackEvent and returned by GetCallbackResult. ASP.NET calls the two in
    /// that order within one callback, so this field only carries data between them.
    /// </summary>
    string result;

    protected void Page_Load(object sender, EventArgs e)
    {
        Admin_CheckLogin.CheckLogin(this);
        if (!IsPostBack)
        {
            if (Request.QueryString["RandExamLogID"] != null)
            {
                // Stored as text. Every later use parses it with int.Parse, so a non-numeric id
                // throws at the existence check below.
                ViewState["RandExamLogID"] = Request.QueryString["RandExamLogID"].ToString().Trim();
            }
            else
            {
                prg.WriteMSG(Page, "必须要有RandExamLogID参数！");
                Response.End();
            }

            //检查试卷是否存在
            string sql = string.Format("SELECT ExamName FROM RandExamLog WHERE RandExamLogID={0}", int.Parse(ViewState["RandExamLogID"].ToString()));
            DataTable dt = Userdb.CreateDataTable(sql);
            // A valid id with no exam row also ends the response.
            if (dt.Rows.Count > 0)
                lblExamName.Text = dt.Rows[0]["ExamName"].ToString() + "　添加必选题";
            else
            {
                prg.WriteMSG(Page, string.Format("没有找到试题编号为{0}的试卷，可能已经被删除，请检查！", ViewState["RandExamLogID"].ToString()));
                Response.End();
            }
            // Drops any draw left over from an earlier visit, so the grid starts empty.
            Session["RandExamLog_TestAdd1"] = null;

            // Emits a script variable that tells the client whether the page is replacing a
            // question; it is switched to true below.
            ltrVar.Text = "var isReplace = false;";
            // Replace mode needs all three parameters. If any one is missing, the page works as a
            // plain add.
            if (Request.QueryString["TKID"] != null && Request.QueryString["StyleID"] != null && Request.QueryString["AllTestid"] != null)
            {
                //替换——预先选定原试题的题库、科目、章节、题型
                string Action = "replace";
                // With Action "replace", the Add* helpers fill the server dropdowns directly
                // instead of returning a list for the client.
                AddTKClassItems(Action);
                // Nothing is selected yet, so SelectedValue is the first item, "-1", and every
                // bank is listed.
                AddTKItems(int.Parse(ddlTKClass1.SelectedValue), Action);
                ddlTK1.SelectedValue = Request.QueryString["TKID"].ToString().Trim();
                int TKID = int.Parse(ddlTK1.SelectedValue);
                AddSubjectItems(TKID, Action);

                int AllTestid = int.Parse(Request.QueryString["AllTestid"].ToString().Trim());
                // The original question is looked up in the exam's own store to recover its
                // subject and chapter.
                RandExamLogTestdb db = new RandExamLogTestdb(-1, int.Parse(ViewState["RandExamLogID"].ToString()));
                DataTable dt2 = db.CreateDataTable("SELECT * FROM AllTest WHERE AllTestid=" + AllTestid);
                db.CloseConnection();
                // -1 means "all". If the question is not found, both values stay -1 and the
                // chapter and style lists cover the whole bank.
                int Sbjid = -1, Cptid = -1;
                if (dt2.Rows.Count > 0)
                {
                    ddlSubject1.SelectedValue = dt2.Rows[0]["SbjID"].ToString();
                    Sbjid = int.Parse(ddlSubject1.SelectedValue);
                    AddChapterItems(Sbjid, TKID, Action);
                    ddlChapter1.SelectedValue = dt2.Rows[0]["CptID"].ToString();
                    Cptid = int.Parse(ddlChapter1.SelectedValue);
                }
                else
                {
                    AddChapterItems(Sbjid, TKID, Action);
                }
                AddStyleItems(Cptid, Sbjid, TKID, Action);
                ddlStyle1.SelectedValue = Request.QueryString["StyleID"].ToString().Trim();
                // Shows how many questions of this style are still available, that is, not already
                // in the exam.
                lblTestCount1.Text = "(" + GetTestCount(TKID, Sbjid, Cptid, int.Parse(ddlStyle1.SelectedValue)) + ")";

                btnAddSelect.Text = "替换选定试题";
                ltrVar.Text = "var isReplace = true;";
                // The presence of this key is what makes AddTests delete the original question
                // after inserting its replacements.
                ViewState["AllTestid"] = AllTestid.ToString();
            }

            // Each change asks the server, by callback, for the next list down. A change in the
            // style list fetches the available count into lblTestCount1.
            ddlTKClass1.Attributes.Add("onchange", "CallServer('TK', '1' , ddlTK1)");
            ddlTK1.Attributes.Add("onchange", "CallServer('Subject', '1' , ddlSubject1)");
            ddlSubject1.Attributes.Add("onchange", "CallServer('Chapter', '1' , ddlChapter1)");
            ddlChapter1.Attributes.Add("onchange", "CallServer('Style', '1' , ddlStyle1)");
            ddlStyle1.Attributes.Add("onchange", "CallServer('TestNum', '1' , lblTestCount1)");
        }
        // Runs on every request, postbacks included, so the grid always reflects the Session
        // table.
        BindList();
    }

    #region ICallbackEventHandler 成员
    void ICallbackEventHandler.RaiseCallbackEvent(string eventArguent)
    {
        // Arguments are '#'-separated: the action, the tab index, then TKID, Sbjid, Cptid and
        // Styleid from position 2 on, as far as the action needs them. For example,
        // "Style#1#3#5#-1" calls AddStyleItems with Cptid -1, Sbjid 5 and TKID 3.
        string[] args = eventArguent.Split('#');
        string Action = args[0];
        int tabIndex = int.Parse(args[1]);
        switch (Action)
        {
            // The reply repeats the action and tab index so the receiving script knows which
            // control to refill.
            case "TKClass": result = "TKClass#" + tabIndex + "#" + AddTKClassItems(""); break;
            case "TK": result = "TK#" + tabIndex + "#" + AddTKItems(int.Parse(args[2]), ""); break;
            case "Subject": result = "Subject#" + tabIndex + "#" + AddSubjectItems(int.Parse(args[2]), ""); break;
            case "Chapter": result = "Chapter#" + tabIndex + "#" + AddChapterItems(int.Parse(args[3]), int.Parse(args[2]), ""); break;
            case "Style": result = "Style#" + tabIndex + "#" + AddStyleItems(int.Parse(args[4]), int.Parse(args[3]), int.Parse(args[2]), ""); break;
            case "TestNum": result = "TestNum#" + tabIndex + "#" + GetTestCount(int.Parse(args[2]), int.Parse(args[3]), int.Parse(args[4]), int.Parse(args[5])); break;
            // An unknown action gets an empty reply.
            default: result = ""; break;
        }
    }

    string ICallbackEventHandler.GetCallbackResult()
    {
        return result;
    }
    #endregion

    /// <summary>
    /// The "all classes" entry with value -1 always comes first, so the list is never empty and
    /// trimming the trailing ';' cannot fail. In replace mode the entries go into ddlTKClass1 and
    /// the returned text is ignored.
    /// </summary>
    private string AddTKClassItems(string Action)
    {
        if (Action == "replace")
            ddlTKClass1.Items.Add(new ListItem("全部题库", "-1"));
        string sRtn = "全部题库@-1;";
        DataTable dt = Userdb.CreateDataTable("SELECT TKClassID,Class FROM TKClass ORDER BY Sortid");
        foreach (DataRow dr in dt.Rows)
        {
            if (Action == "replace")
                ddlTKClass1.Items.Add(new ListItem(dr["Class"].ToString(), dr["TKClassID"].ToString()));
            else
                sRtn += dr["Class"].ToString() + "@" + dr["TKClassID"].ToString() + ";";
        }
        return sRtn.Substring(0, sRtn.Length - 1);
    }

    private string AddTKItems(int TKClassID, string Action)
    {
        string sRtn = "";
        string sql;
        // -1 means all classes, so every bank is listed.
        if (TKClassID == -1)
            sql = "SELECT TKID,TKName,Sortid FROM TK ORDER BY Sortid";
        else
            sql = string.Format("SELECT TKID,TKName,Sortid FROM TK WHERE TKClassID={0} ORDER BY Sortid", TKClassID);
        DataTable dt = Userdb.CreateDataTable(sql);
        if (dt.Rows.Count > 0)
        {
            foreach (DataRow dr in dt.Rows)
            {
                if (Action == "replace")
                    ddlTK1.Items.Add(new ListItem(dr["TKName"].ToString(), dr["TKID"].ToString()));
                else
                    sRtn += dr["TKName"].ToString() + "@" + dr["TKID"].ToString() + ";";
            }
            // In replace mode sRtn stays empty, hence the check before trimming.
            if (sRtn != "")
                sRtn = sRtn.Substring(0, sRtn.Length - 1);
        }
        else
        {
            // An empty result gives the placeholder value -2, which GetTestCount and
            // btnCreatTest_Click treat as nothing chosen.
            if (Action == "replace")
                ddlTK1.Items.Add(new ListItem("无题库", "-2"));
            else
                sRtn = "无题库@-2";
        }
        return sRtn;
    }

    /// <summary>
    /// The "all subjects" entry (-1) is offered only when the bank has subjects; otherwise only the
    /// -2 placeholder is offered.
    /// </summary>
    private string AddSubjectItems(int TKID, string Action)
    {
        if (Action == "replace")
            ddlSubject1.Items.Add(new ListItem("全部科目", "-1"));
        string sRtn = "";
        DataTable dt = db.CreateDataTable("SELECT Sbjid, Subject FROM Subject ORDER BY Sortid", TKID);
        if (dt.Rows.Count > 0)
        {
            sRtn = "全部科目@-1;";
            foreach (DataRow dr in dt.Rows)
            {
                if (Action == "replace")
                    ddlSubject1.Items.Add(new ListItem(dr["Subject"].ToString(), dr["Sbjid"].ToString()));
                else
                    sRtn += dr["Subject"].ToString() + "@" + dr["Sbjid"].ToString() + ";";
            }
            sRtn = sRtn.Substring(0, sRtn.Length - 1);
        }
        else
        {
            if (Action == "replace")
                ddlSubject1.Items.Add(new ListItem("无科目", "-2"));
            else
                sRtn = "无科目@-2";
        }
        return sRtn;
    }

    private string AddChapterItems(int Sbjid, int TKID, string Action)
    {
        if (Action == "replace")
            ddlChapter1.Items.Add(new ListItem("全部章节", "-1"));
        string sRtn = "";
        string sql;
        // Sbjid -1 lists the chapters of every subject in the bank.
        if (Sbjid == -1)
            sql = "SELECT CptID, Chapter FROM Chapter ORDER BY Sortid";
        else
            sql = string.Format("SELECT CptID, Chapter FROM Chapter WHERE SbjID={0} ORDER BY Sortid", Sbjid);
        DataTable dt = db.CreateDataTable(sql, TKID);
        if (dt.Rows.Count > 0)
        {
            sRtn = "全部章节@-1;";
            foreach (DataRow dr in dt.Rows)
            {
                if (Action == "replace")
                    ddlChapter1.Items.Add(new ListItem(dr["Chapter"].ToString(), dr["CptID"].ToString()));
                else
                    sRtn += dr["Chapter"].ToString() + "@" + dr["CptID"].ToString() + ";";
            }
            sRtn = sRtn.Substring(0, sRtn.Length - 1);
        }
        else
        {
            if (Action == "replace")
                ddlChapter1.Items.Add(new ListItem("无章节", "-2"));
            else
                sRtn = "无章节@-2";
        }
        return sRtn;
    }

    private string AddStyleItems(int Cptid, int Sbjid, int TKID, string Action)
    {
        string sRtn = "";
        string sql;
        //只列出试卷抽题规则（RandExamRange）中有的题型
        string RangeIDs = GetRangeStyleIDs(TKID);
        // There are three cases, and the narrowest filter wins: the whole bank, one subject, or
        // one chapter. Joining AllTest keeps only styles that have at least one question under the
        // filter. No "all styles" entry is added, so a style must always be picked.
        if (Sbjid == -1 && Cptid == -1)
            sql = string.Format("SELECT DISTINCT B.StyleID,B.Style FROM AllTest A,Style B,Chapter C WHERE A.StyleID=B.StyleID AND A.CptID=C.CptID AND B.StyleID IN ({0}) ORDER BY B.SortID,B.StyleID", RangeIDs);
        else if (Cptid == -1)
            sql = string.Format("SELECT DISTINCT B.StyleID,B.Style FROM AllTest A,Style B,Chapter C WHERE A.StyleID=B.StyleID AND A.CptID=C.CptID AND C.Sbjid={0} AND B.StyleID IN ({1}) ORDER BY B.SortID,B.StyleID", Sbjid, RangeIDs);
        else
            sql = string.Format("SELECT DISTINCT B.StyleID,B.Style FROM AllTest A,Style B WHERE A.StyleID=B.StyleID AND A.Cptid={0} AND B.StyleID IN ({1}) ORDER BY B.SortID,B.StyleID", Cptid, RangeIDs);
        DataTable dt = db.CreateDataTable(sql, TKID);
        if (dt.Rows.Count > 0)
        {
            foreach (DataRow dr in dt.Rows)
            {
                if (Action == "replace")
                    ddlStyle1.Items.Add(new ListItem(dr["Style"].ToString(), dr["StyleID"].ToString()));
                else
                    sRtn += dr["Style"].ToString() + "@" + dr["StyleID"].ToString() + ";";
            }
            if (sRtn != "")
                sRtn = sRtn.Substring(0, sRtn.Length - 1);
        }
        else
        {
            if (Action == "replace")
                ddlStyle1.Items.Add(new ListItem("无", "-2"));
            else
                sRtn = "无@-2";
        }
        return sRtn;
    }

    /// <summary>
    /// 试卷抽题规则（RandExamRange）中该题库的题型
    /// </summary>
    private string GetRangeStyleIDs(int TKID)
    {
        // Returns the distinct style ids in RandExamRange for this exam and bank, joined as for
        // example "3,7" for the IN list.
        DataTable dt = Userdb.CreateDataTable(string.Format("SELECT DISTINCT Styleid FROM RandExamRange WHERE RandExamLogID={0} AND TKID={1}", int.Parse(ViewState["RandExamLogID"].ToString()), TKID));
        return JoinIDs(dt, "Styleid");
    }

    private string GetTestCount(int TKID, int Sbjid, int Cptid, int Styleid)
    {
        // A -2 placeholder at any level means nothing was chosen there, so the count is 0 and no
        // query runs.
        if (TKID == -2 || Sbjid == -2 || Cptid == -2 || Styleid == -2)
            return "0";
        // Questions already copied into the exam are left out of the count, which matches what a
        // draw can still return.
        string OldIDs = GetOldAllTestIDs(TKID);
        string sql;
        if (Sbjid == -1 && Cptid == -1)
            sql = string.Format("SELECT COUNT(*) FROM AllTest A,Chapter B WHERE A.CptID=B.CptID AND A.Styleid={0} AND A.AllTestid not in ({1})", Styleid, OldIDs);
        else if (Cptid == -1)
            sql = string.Format("SELECT COUNT(*) FROM AllTest A,Chapter B WHERE A.CptID=B.CptID AND A.Styleid={0} AND B.Sbjid={1} AND A.AllTestid not in ({2})", Styleid, Sbjid, OldIDs);
        else
            sql = string.Format("SELECT COUNT(*) FROM AllTest WHERE Cptid={0} AND Styleid={1} AND AllTestid not in ({2})", Cptid, Styleid, OldIDs);
        DataTable dt = db.CreateDataTable(sql, TKID);
        // Parsing and re-formatting turns the scalar into plain digits.
        return int.Parse(dt.Rows[0][0].ToString()).ToString();
    }

    /// <summary>
    /// 必选题库中已有的试题（原题库中的编号），抽题时排除
    /// </summary>
    private string GetOldAllTestIDs(int TKID)
    {
        // The exam's store records each copied question's id in its source bank as OldAllTestid,
        // and filtering by TKID keeps out the ids of other banks. If questions 12 and 40 of this
        // bank were added, the result is "12,40".
        RandExamLogTestdb rdb = new RandExamLogTestdb(-1, int.Parse(ViewState["RandExamLogID"].ToString()));
        DataTable dt = rdb.CreateDataTable("SELECT OldAllTestid FROM AllTest WHERE TKID = " + TKID);
        rdb.CloseConnection();
        return JoinIDs(dt, "OldAllTestid");
    }

    /// <summary>
    /// 一列编号连成以逗号分隔的列表（用于 IN (...)）
    /// </summary>
    private static string JoinIDs(DataTable dt, string Column)
    {
        // An empty table gives ""; rows 3 and 7 give "3,7" once the trailing comma is cut.
        string IDs = "";
        foreach (DataRow dr in dt.Rows)
        {
            IDs += dr[Column].ToString() + ",";
        }
        if (IDs != "")
            IDs = IDs.Substring(0, IDs.Length - 1);
        return IDs;
    }

    private string GetTestType(int Styleid, int TKID)
    {
        // The Type text selects the question table that GetTestsTable reads. A missing style
        // throws instead of returning a default.
        DataTable dt = db.CreateDataTable(string.Format("SELECT Type FROM Style WHERE Styleid={0}", Styleid), TKID);
        if (dt.Rows.Count > 0)
            return dt.Rows[0]["Type"].ToString();
        throw new Exception(string.Format("表Style中Styleid={0}的试题类型无法找到，可能已经被别的管理员删除！", Styleid));
    }

    private int GetAllTestCount(int RandExamLogID)
    {
        int TestNum = 0;
        double Score = 0;
        // Only the question count is needed here; the score is discarded.
        prg.GetTestNumAndScoreForRandExamLogTestdb(ref TestNum, ref Score, RandExamLogID);
        return TestNum;
    }

    /// <summary>
    /// 按所选的题库、科目、章节、题型从题库随机抽取试题
    /// </summary>
    private DataTable GetTestsTable(int TKID, int Sbjid, int Cptid, int Styleid, int TestNum)
    {
        // All columns are strings. Each row carries its bank, style, score and type, so AddTests
        // needs no further lookups.
        DataTable dtList = new DataTable();
        dtList.Columns.Add(new DataColumn("AllTestid", typeof(string)));
        dtList.Columns.Add(new DataColumn("MainTitle", typeof(string)));
        dtList.Columns.Add(new DataColumn("TKID", typeof(string)));
        dtList.Columns.Add(new DataColumn("Styleid", typeof(string)));
        dtList.Columns.Add(new DataColumn("Style", typeof(string)));
        dtList.Columns.Add(new DataColumn("Score", typeof(string)));
        dtList.Columns.Add(new DataColumn("Type", typeof(string)));
        // A non-positive count or an unchosen style returns the empty table, which the caller
        // reports as nothing to draw.
        if (TestNum <= 0 || Styleid < 0)
            return dtList;

        string sType = GetTestType(Styleid, TKID);
        double dScore = 0;
        string Style = "";
        // Score and style name default to the bank's Style row. They are then replaced by the
        // exam's own rule row when one exists.
        DataTable dtStyle = db.CreateDataTable("SELECT Score, Style FROM Style WHERE Styleid=" + Styleid, TKID);
        if (dtStyle.Rows.Count > 0)
        {
            dScore = double.Parse(dtStyle.Rows[0]["Score"].ToString());
            Style = dtStyle.Rows[0]["Style"].ToString();
        }
        //试卷中该题型的分值与名称（Admin_RandExamStyle 设置，存在抽题规则 RandExamRange 中）
        DataTable dtRange = Userdb.CreateDataTable(string.Format("SELECT Score, Style FROM RandExamRange WHERE RandExamLogID={0} AND TKID={1} AND Styleid={2}", int.Parse(ViewState["RandExamLogID"].ToString()), TKID, Styleid));
        if (dtRange.Rows.Count > 0)
        {
            dScore = double.Parse(dtRange.Rows[0]["Score"].ToString());
            Style = dtRange.Rows[0]["Style"].ToString();
        }

        string sReadField, sQuery;
        // A3TEST and BTEST questions have item rows, and joining them repeats a question once per
        // item. DISTINCT keeps one row per question, and a question is kept when any of its items
        // has an answer other than '?'. B-type questions get a fixed title.
        if (sType == "A3TEST")
        {
            sReadField = "DISTINCT A.AllTestid,B.FrontTitle AS Maintitle FROM AllTest A,A3Test B,Chapter C,A3TestItem D";
            sQuery = string.Format(" WHERE A.TableName='A3TEST' AND A.Tableid=B.A3Testid AND A.Cptid=C.Cptid AND B.A3TestID=D.A3TestID AND A.StyleID={0} AND D.Answer<>'?'", Styleid);
        }
        else if (sType == "BTEST")
        {
            sReadField = "DISTINCT A.AllTestid,'B型题' AS Maintitle FROM AllTest A,BTest B,Chapter C,BTestItem D";
            sQuery = string.Format(" WHERE A.TableName='BTEST' AND A.Tableid=B.BTestid AND A.Cptid=C.Cptid AND B.BTestID=D.BTestID AND A.StyleID={0} AND D.Answer<>'?'", Styleid);
        }
        else
        {
            // Other types are read from the table named by Type, whose key column is that name
            // plus "id". Questions whose answer is '?' are left out.
            sReadField = string.Format(" A.AllTestid,B.MainTitle FROM AllTest A INNER JOIN {0} B ON A.TableID=B.{0}id AND A.TableName='{0}'", sType);
            sQuery = string.Format(" WHERE A.StyleID={0} AND B.Answer<>'?'", Styleid);
        }
        // A chosen chapter filters on its own; otherwise a chosen subject filters. With both at
        // -1, the whole bank is searched.
        if (Cptid != -1)
            sQuery += string.Format(" AND A.Cptid={0}", Cptid);
        else if (Sbjid != -1)
            sQuery += string.Format(" AND A.Sbjid={0}", Sbjid);

        string OldIDs = GetOldAllTestIDs(TKID);
        // Questions already in the exam are excluded, so a draw never repeats them.
        if (OldIDs != "")
            sQuery += string.Format(" AND A.AllTestid not in ({0})", OldIDs);

        // Random order with a row limit gives a random sample of at most TestNum questions.
        string sRandom = " ORDER BY RANDOM()";
        string sLimit = string.Format(" LIMIT {0}", TestNum);
        string sSQL;
        string iDSType = AppInfo.GetMyDS();
        // When AppInfo.IsMyErr accepts the value from AppInfo.GetMyDS, the statement starts with
        // SELECT and is capped at 5 rows. Otherwise that value opens the statement and the cap is
        // TestNum.
        if (AppInfo.IsMyErr(iDSType))
            sSQL = "SELECT " + sReadField + sQuery + sRandom + " LIMIT 5";
        else
            sSQL = iDSType + sReadField + sQuery + sRandom + sLimit;

        DataTable dt = db.CreateDataTable(sSQL, TKID);
        foreach (DataRow dr2 in dt.Rows)
        {
            // A second cap at TestNum in case the query returned more rows.
            if (dtList.Rows.Count >= TestNum)
                break;
            DataRow dr = dtList.NewRow();
            dr["AllTestid"] = dr2["AllTestid"].ToString();
            dr["TKID"] = TKID.ToString();
            dr["MainTitle"] = dr2["Maintitle"].ToString();
            dr["Styleid"] = Styleid.ToString();
            dr["Style"] = Style;
            dr["Score"] = dScore.ToString();
            dr["Type"] = sType;
            dtList.Rows.Add(dr);
        }
        return dtList;
    }

    private void BindList()
    {
        // The draw is kept in Session between postbacks. The add buttons are enabled only when it
        // holds rows.
        DataTable dtList = Session["RandExamLog_TestAdd1"] as DataTable;
        if (dtList != null && dtList.Rows.Count > 0)
        {
            gvTest.DataSource = dtList;
            gvTest.DataBind();
            btnAddSelect.Enabled = true;
            btnAddAll.Enabled = true;
            lblSelectTestCount.Text = string.Format("从题库中抽取了{0}道试题", dtList.Rows.Count);
        }
        else
        {
            gvTest.DataSource = null;
            gvTest.DataBind();
            btnAddSelect.Enabled = false;
            btnAddAll.Enabled = false;
            lblSelectTestCount.Text = "";
        }
    }

    private int FormInt(DropDownList ddl)
    {
        int value;
        // Reads the posted value rather than SelectedValue because in add mode the options are
        // filled on the client from callback results, so the server control does not hold them.
        // Missing or non-numeric values become -2, meaning nothing chosen.
        if (int.TryParse(Request.Form[ddl.UniqueID], out value))
            return value;
        return -2;
    }

    protected void btnCreatTest_Click(object sender, EventArgs e)
    {
        int TestNum;
        if (!int.TryParse(tbxTestNum1.Text.Trim(), out TestNum) || TestNum <= 0)
        {
            prg.ShowMSG(Page, "请输入要抽取的题量！");
            return;
        }
        int TKID = FormInt(ddlTK1), Sbjid = FormInt(ddlSubject1), Cptid = FormInt(ddlChapter1), Styleid = FormInt(ddlStyle1);
        // Bank and style must be real ids. Subject and chapter may be -1 (all) but not the -2
        // placeholder.
        if (TKID < 0 || Sbjid == -2 || Cptid == -2 || Styleid < 0)
        {
            prg.ShowMSG(Page, "请选择题库、科目、章节与题型！");
            return;
        }
        int RandExamLogID = int.Parse(ViewState["RandExamLogID"].ToString());
        int Count = GetAllTestCount(RandExamLogID);
        // An exam holds at most 500 questions. With 480 already present, a draw of 30 (total 510)
        // is refused, while a draw of 20 is allowed.
        if (TestNum + Count > 500)
        {
            prg.ShowMSG(Page, string.Format("抽取试题失败，试卷的最大试题量不能超过500题！试卷中已有{0}道试题。", Count));
            return;
        }
        DataTable dtList = GetTestsTable(TKID, Sbjid, Cptid, Styleid, TestNum);
        // Stored even when empty, so BindList clears any older draw.
        Session["RandExamLog_TestAdd1"] = dtList;
        if (dtList.Rows.Count == 0)
            prg.ShowMSG(Page, "没有可抽取的试题！");
        BindList();
    }

    private void AddTests(bool OnlySelected)
    {
        int RandExamLogID = int.Parse(ViewState["RandExamLogID"].ToString());
        DataTable dtList = Session["RandExamLog_TestAdd1"] as DataTable;
        if (dtList == null)
            return;
        // Ticked checkboxes that share the name cbbAllTestid post as a comma-joined list. Wrapping
        // it in commas lets ",12," match question 12 without matching 112. With nothing ticked the
        // string is ",," and no row matches.
        string Selected = "," + Request.Form["cbbAllTestid"] + ",";
        RandExamLogTestdb rdb = new RandExamLogTestdb(-1, RandExamLogID);
        // All inserts run in one transaction, so a failure on any row rolls back the whole batch.
        rdb.BeginTransaction();
        int TestCount = 0;
        try
        {
            foreach (DataRow dr in dtList.Rows)
            {
                string AllTestid = dr["AllTestid"].ToString();
                if (OnlySelected && Selected.IndexOf("," + AllTestid + ",") < 0)
                    continue;
                // Sets the row's bank on the store before each insert.
                rdb.SetTKID(int.Parse(dr["TKID"].ToString()));
                rdb.TryInsertToExamLagTextdb(AllTestid, dr["Style"].ToString(), double.Parse(dr["Score"].ToString()), "");
                TestCount++;
            }
            // In replace mode the inserts are committed first and the original question is deleted
            // afterwards. The deletion happens only when at least one replacement was inserted.
            if (TestCount > 0 && ViewState["AllTestid"] != null)
            {
                //替换：删除原来的试题
                rdb.Commit();
                rdb.DeleteTest(ViewState["AllTestid"].ToString());
            }
            else
            {
                rdb.Commit();
            }
        }
        catch (Exception err)
        {
            rdb.Rollback();
            // Rolls back, then rethrows so the error still reaches the page. The finally block
            // closes the connection in either case.
            throw err;
        }
        finally
        {
            rdb.CloseConnection();
        }
        // When nothing was inserted, the draw stays in Session so the user can tick questions and
        // try again.
        if (TestCount == 0)
        {
            prg.ShowMSG(Page, "请选择要添加的试题！");
            return;
        }
        prg.AddOperateLog(Page, "添加必选题，试卷ID：" + RandExamLogID.ToString(), "添加题量：" + TestCount.ToString());
        //处理试卷必选题的试题量与分数
        int iTestNum = 0;
        double dScore = 0;
        // Totals are recomputed from the store rather than added up, so a replacement's deletion
        // is reflected too.
        prg.GetTestNumAndScoreForRandExamLogTestdb(ref iTestNum, ref dScore, RandExamLogID);
        Userdb.ExecuteSQL(string.Format("UPDATE RandExamLog SET TestNum={0},Score={1} WHERE RandExamLogID={2}", iTestNum, dScore, RandExamLogID));
        // Cleared before leaving, so the next visit starts with an empty grid.
        Session["RandExamLog_TestAdd1"] = null;
        Response.Redirect(string.Format("Admin_RandExamLog_Test1.aspx?RandExamLogID={0}", RandExamLogID));
    }

    protected void btnAddSelect_Click(object sender, EventArgs e)
    {
        AddTests(true);
    }

    protected void btnAddAll_Click(object sender, EventArgs e)
    {
        AddTests(false);
    }

    protected void Button1_Click(object sender, EventArgs e)
    {
        // Discards the current draw and returns to the exam's question list.
        Session["RandExamLog_TestAdd1"] = null;
        Response.Redirect(string.Format("Admin_RandExamLog_Test1.aspx?RandExamLogID={0}", ViewState["RandExamLogID"].ToString()));
    }
}
