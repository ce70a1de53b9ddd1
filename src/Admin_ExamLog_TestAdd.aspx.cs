/*
 * Lets an administrator draw questions at random from the question banks into an existing exam
 * paper, or swap one question of that paper for another. Page_Load checks the ExamLogID query
 * value and wires up to fifteen groups of cascading lists (bank class, bank, subject, chapter,
 * style). It also keeps the drawn candidates in a DataTable held in Session under a GUID key
 * stored in ViewState. The lists' client handlers call RaiseCallbackEvent, which returns list
 * contents or, for the "button" action, refills the candidate table through GetTestsTable. The two
 * add buttons insert the chosen candidates in one transaction and recompute the paper's totals. In
 * replace mode they then delete the old question and redirect back to the paper's question page.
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
using System.Data.SQLite;


public partial class Admin_ExamLog_TestAdd : System.Web.UI.Page, ICallbackEventHandler
{
    /// <summary>
    /// Builds the client-side JavaScript call that starts an asynchronous callback to this page.
    /// The callback argument comes from a client variable named arg, and the reply goes to the
    /// client function ReceiveServerData together with the client value context. It is used for the
    /// list-filling actions handled in RaiseCallbackEvent.
    /// </summary>
    public string callback
    {
        get
        {
            return Page.ClientScript.GetCallbackEventReference(this, "arg",
                "ReceiveServerData", "context");
        }
    }

    /// <summary>
    /// Same callback reference as the callback property, but the reply goes to btnReceiveServerData
    /// and no context is passed. On the server side this matches the "button" action, which
    /// rebuilds the candidate list and replies with "button_OK".
    /// </summary>
    public string btnCallback
    {
        get
        {
            return Page.ClientScript.GetCallbackEventReference(this, "arg",
                "btnReceiveServerData", "");
        }
    }
    /// <summary>
    /// Reply text for the current callback. RaiseCallbackEvent sets it and GetCallbackResult
    /// returns it. ASP.NET calls these two methods in that order within one callback request, so
    /// the field only has to last for that request.
    /// </summary>
    string result;
    /// <summary>
    /// Candidate list shown in gvTest. It is created on the first load and put into Session under
    /// the key kept in ViewState["ListKey"]. Later postbacks and callbacks take it back out of
    /// Session. It stays null if ViewState has no key.
    /// </summary>
    DataTable dtList;

    /// <summary>
    /// On the first request this checks the paper, sets up replace mode when asked for, wires the
    /// client handlers and creates the candidate table. On every request, including postbacks, it
    /// then rebinds gvTest from the candidate table and sets the two add buttons and the count
    /// label to match.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        // 在此处放置用户代码以初始化页面
        Admin_CheckLogin.CheckLogin(this);
        Page.MaintainScrollPositionOnPostBack = true;

        if (!IsPostBack)
        {
            //------------------------
            if (Request.QueryString["ExamLogID"] != null)
            {
                // The trimmed ExamLogID is kept in ViewState so that postbacks, callbacks and the
                // click handlers can read it without the query string. Each of those reads runs
                // int.Parse, so a value that is not numeric throws a FormatException there.
                ViewState["ExamLogID"] = Request.QueryString["ExamLogID"].ToString().Trim();
            }
            else
            {
                EvviTro.prg.WriteMSG(Page, "必须要有ExamLogID参数！");
                // Response.End stops the request here, so none of the code below runs without an
                // ExamLogID.
                Response.End();
            }

            //检查试卷是否存在
            string sql = string.Format("SELECT ExamName FROM ExamLog WHERE ExamLogID={0}", int.Parse(ViewState["ExamLogID"].ToString()));
            // The ID was put through int.Parse before being placed into the query, so only an
            // integer reaches the SQL text. A non-numeric ID throws before any query runs.
            DataTable dt = EvviTro.Userdb.CreateDataTable(sql);
            // A paper with no matching ExamLog row shows a message and ends the request, the same
            // way as a missing parameter.
            if (dt.Rows.Count>0)
                lblExamName.Text = dt.Rows[0]["ExamName"].ToString();
            else
            {
                EvviTro.prg.WriteMSG(Page, string.Format("没有找到试题编号为{0}的试卷，可能已经被删除，请检查！", ViewState["ExamLogID"].ToString()));
                Response.End();
            }
            // The create button is hidden with an inline style only. It stays in the page and its
            // markup is still rendered.
            btnCreatTest.Style.Add("display", "none");

            //设置所有的脚本
            int count = 15;
            // Replace mode needs all three of TKID, StyleID and AllTestid, as in the sample query
            // in the comment below. It fills group 1 on the server, moving down the chain one
            // level at a time. Each list has to be filled before its value can be selected and
            // passed to the next level, so the order of these calls matters.
            if (Request.QueryString["TKID"] != null && Request.QueryString["StyleID"] != null && Request.QueryString["AllTestid"]!= null)
            {
                //替换——TKID=151694&AllTestid=491&ExamLogID=5&StyleID=261
                string Action = "replace";
                // AddTKClassItems puts the all-banks entry (-1) first. With that entry selected by
                // default, TKClassID below becomes -1 and AddTKItems lists every bank, so the TKID
                // from the query string can be selected whichever class it belongs to.
                AddTKClassItems(Action);

                int TKClassID = int.Parse(ddlTKClass1.SelectedValue);
                AddTKItems(TKClassID, Action);
                // The TKID from the query string must match one of the bank IDs loaded above.
                // ListControl.SelectedValue throws ArgumentOutOfRangeException for a value that is
                // not among the items.
                ddlTK1.SelectedValue = Request.QueryString["TKID"].ToString().Trim();
                int TKID = int.Parse(ddlTK1.SelectedValue);
                AddSubjectItems(TKID, Action);
                // In replace mode the count box of group 1 is disabled.
                tbxTestNum1.Enabled = false;
                // Writes the script text "isReplace = true;" into the ltrVar literal so that
                // client script can act in replace mode.
                ltrVar.Text = "isReplace = true;";

                //*******************
                int AllTestid = int.Parse(Request.QueryString["AllTestid"].ToString().Trim());
                int id_ExamLog = int.Parse(Request.QueryString["ExamLogID"].ToString());
                // Looks up the question being replaced in the paper's AllTest rows to find its
                // subject and chapter. Those two values are then selected in group 1, and the
                // chapter and style lists are filled in order.
                ExamLogTestdb db = new ExamLogTestdb(-1, id_ExamLog);
                string sql2 = "select * from AllTest where AllTestid=" + AllTestid;
                DataTable dt2 = db.CreateDataTable(sql2);
                // The chapter and style lists are filled only when the question row is found.
                // Otherwise they keep whatever items they already had.
                if (dt2.Rows.Count > 0)
                {
                    DataRow dr = dt2.Rows[0];
                    ddlSubject1.SelectedValue = dr["SbjID"].ToString();
                    int Sbjid = int.Parse(ddlSubject1.SelectedValue);
                    AddChapterItems(Sbjid, TKID, Action);
                    ddlChapter1.SelectedValue = dr["CptID"].ToString();
                    int Cptid = int.Parse(ddlChapter1.SelectedValue);
                    AddStyleItems(Cptid, Sbjid, TKID, Action);
                }
                // The style comes straight from the StyleID query value, not from the stored row.
                // This style choice must also be present in the list that AddStyleItems just
                // filled.
                ddlStyle1.SelectedValue = Request.QueryString["StyleID"].ToString().Trim();

                //********************
                lblTestCount1.Text = GetTestCount(int.Parse(ddlTK1.SelectedValue), int.Parse(ddlSubject1.SelectedValue), int.Parse(ddlChapter1.SelectedValue), int.Parse(ddlStyle1.SelectedValue));

                btnAddSelect.Text = "替换选定试题";
                btnAddAll.Text = "替换试题";
                // The presence of ViewState["AllTestid"] is what makes both click handlers run in
                // replace mode. In that mode they delete this question after the new ones are
                // committed, then redirect.
                ViewState["AllTestid"] = AllTestid.ToString();

                // Only one group is wired in replace mode; otherwise all fifteen groups are.
                count = 1;
            }

            DropDownList ddlTKClass = null, ddlTK = null, ddlSubject = null, ddlChapter = null, ddlStyle = null;
            TextBox tbxTestNum = null;
            // Each list's onchange asks the server to refill the next list in the chain. For
            // example, with tabIndex 3, ddlTK3 gets "CallServer('Subject', '3' , ddlSubject3)".
            // The group number is sent back in the reply so the client knows which group's list to
            // fill. GetControlsGroup supplies the controls of each group.
            for (int tabIndex = 1; tabIndex <= count; tabIndex++)
            {
                GetControlsGroup(tabIndex, ref tbxTestNum, ref ddlTKClass, ref ddlTK, ref ddlSubject, ref ddlChapter, ref ddlStyle);
                ddlTKClass.Attributes.Add("onchange", "CallServer('TK', '" + tabIndex.ToString() + "' , ddlTK" + tabIndex.ToString() + ")");
                ddlTK.Attributes.Add("onchange", "CallServer('Subject', '" + tabIndex.ToString() + "' , ddlSubject" + tabIndex.ToString() + ")");
                ddlSubject.Attributes.Add("onchange", "CallServer('Chapter', '" + tabIndex.ToString() + "' , ddlChapter" + tabIndex.ToString() + ")");
                ddlChapter.Attributes.Add("onchange", "CallServer('Style', '" + tabIndex.ToString() + "' , ddlStyle" + tabIndex.ToString() + ")");
                // Changing the style asks for the TestNum action, whose reply is the number of
                // available questions, shown in the lblTestCount label of the same group.
                ddlStyle.Attributes.Add("onchange", "CallServer('TestNum', '" + tabIndex.ToString() + "' , lblTestCount" + tabIndex.ToString() + ")");
                //设置回车自动跳到下一个科目
                tbxTestNum.Attributes.Add("onkeyup", "ShowNextGroup('tbxTestNum" + tabIndex.ToString() + "' , " + tabIndex.ToString() + ")");
            }

            //--------------------------
            dtList = new DataTable();
            // These column names are the fields that GetTestsTable fills for each drawn row. Cell
            // positions in gvTest are read by index in the click handlers and row events, so
            // changing this table needs a matching change in the grid's columns.
            dtList.Columns.Add(new DataColumn("AllTestid", typeof(string)));
            dtList.Columns.Add(new DataColumn("MainTitle", typeof(string)));
            dtList.Columns.Add(new DataColumn("TKID", typeof(string)));
            dtList.Columns.Add(new DataColumn("Styleid", typeof(string)));
            dtList.Columns.Add(new DataColumn("Style", typeof(string)));
            dtList.Columns.Add(new DataColumn("Score", typeof(string)));
            // A new GUID per first load gives each opened page its own Session slot. Two pages
            // open in the same session therefore do not share or overwrite each other's candidate
            // list.
            ViewState["ListKey"] = Guid.NewGuid().ToString();
            Session[ViewState["ListKey"].ToString()] = dtList;
        }
        else if (ViewState["ListKey"] != null)
            dtList = (DataTable)Session[ViewState["ListKey"].ToString()];

        // The grid is rebound on every request, postbacks included, so it always shows the current
        // Session list. A list refilled by a callback appears after the next postback.
        if (dtList != null)
        {
            gvTest.DataSource = dtList;
            gvTest.DataBind();
            // The add buttons are enabled only while there is at least one candidate. An empty
            // list disables them and clears the label.
            if (dtList.Rows.Count > 0)
            {
                btnAddSelect.Enabled = true;
                btnAddAll.Enabled = true;
                lblSelectTestCount.Text = string.Format("从题库中抽取了{0}道试题", dtList.Rows.Count);
            }
            else
            {
                btnAddSelect.Enabled = false;
                btnAddAll.Enabled = false;
                lblSelectTestCount.Text = "";
            }
        }
    }

    #region ICallbackEventHandler 成员
    /// <summary>
    /// The argument is split on '#'. The first part is the action. For list actions the second part
    /// is the group number and the rest are IDs. For "button" every later part is one group's
    /// drawing request.
    /// </summary>
    void ICallbackEventHandler.RaiseCallbackEvent(string eventArguent)
    {
        string arg = eventArguent;
        string[] args = arg.Split('#');
        string Action = args[0];
        if (Action == "button")
        {
            result = "button_OK";
            // The list is cleared first, so each "button" callback replaces the previous draw
            // instead of adding to it.
            dtList.Clear();
            // Each segment holds six '@'-separated fields: TKID, subject ID, chapter ID, style ID,
            // count and keyword. For example, "5@-1@-1@12@10@" asks bank 5 for 10 questions of
            // style 12 from all subjects and chapters, with no keyword. A segment with fewer than
            // six fields or a non-numeric ID throws.
            for (int i = 1; i < args.Length; i++)
            {
                //分析传回的数据
                string[] arr_Data = args[i].Split('@');
                int TKID = int.Parse(arr_Data[0]);
                int Sbjid = int.Parse(arr_Data[1]);
                int Cptid = int.Parse(arr_Data[2]);
                int Styleid = int.Parse(arr_Data[3]);
                int TestNum = int.Parse(arr_Data[4]);
                string KeyWord = arr_Data[5];
                // When the request is read as gb2312, the keyword is passed through GBKToUTF8
                // before it is used in the LIKE filters.
                if (Request.ContentEncoding == System.Text.Encoding.GetEncoding("gb2312"))
                    KeyWord = GBKToUTF8(KeyWord);

                //注意，这里传送进去一个DataList
                GetTestsTable(ref dtList, TKID, Sbjid, Cptid, Styleid, TestNum, KeyWord);
            }
            // Stops here so the "button" reply is not overwritten by the switch below, which
            // expects a group number at args[1].
            return;
        }

        // The group number is parsed before the switch, so every list action must send one. The
        // number is only echoed back and is never used to pick controls on the server.
        int tabIndex2 = int.Parse(args[1]);
        switch (Action)
        {
            // Each reply has the form "Action#group#text@value;text@value". The final part is the
            // string built by the Add*Items method called in callback mode. For example,
            // "TK#2#Bank A@7;Bank B@9" fills the bank list of group 2.
            case "TKClass": result = "TKClass#" + tabIndex2 + "#" + AddTKClassItems(""); break;
            case "TK": result = "TK#" + tabIndex2 + "#" + AddTKItems(int.Parse(args[2]), ""); break;
            case "Subject": result = "Subject#" + tabIndex2 + "#" + AddSubjectItems(int.Parse(args[2]), ""); break;
            // The IDs arrive in chain order after the group number: args[2] is TKID, args[3] is
            // the subject, args[4] the chapter and args[5] the style. This is why Chapter passes
            // args[3] before args[2], matching AddChapterItems(Sbjid, TKID).
            case "Chapter": result = "Chapter#" + tabIndex2 + "#" + AddChapterItems(int.Parse(args[3]), int.Parse(args[2]), ""); break;
            case "Style": result = "Style#" + tabIndex2 + "#" + AddStyleItems(int.Parse(args[4]), int.Parse(args[3]), int.Parse(args[2]), ""); break;
            case "TestNum": result = "TestNum#" + tabIndex2 + "#" + GetTestCount(int.Parse(args[2]), int.Parse(args[3]), int.Parse(args[4]), int.Parse(args[5])); break;
            // An unknown action gets an empty reply.
            default: result = ""; break;
        }
    }


    /// <summary>
    /// Returns the reply prepared by RaiseCallbackEvent for the same callback.
    /// </summary>
    string ICallbackEventHandler.GetCallbackResult()
    {
        return result;
    }
    #endregion

    /// <summary>
    /// Maps a group number from 1 to 15 to that group's count box and five lists, returned through
    /// the ref parameters. Any other number shows a message and ends the response, so callers get
    /// no controls back for it.
    /// </summary>
    private void GetControlsGroup(int tabIndex, ref TextBox tbxTestNum, ref DropDownList ddlTKClass, ref DropDownList ddlTK, ref DropDownList ddlSubject, ref DropDownList ddlChapter, ref DropDownList ddlStyle)
    {
        if (tabIndex == 1)
        {
            tbxTestNum = tbxTestNum1;
            ddlTKClass = ddlTKClass1;
            ddlTK = ddlTK1;
            ddlSubject = ddlSubject1;
            ddlChapter = ddlChapter1;
            ddlStyle = ddlStyle1;
            return;
        }

        if (tabIndex == 2)
        {
            tbxTestNum = tbxTestNum2;
            ddlTKClass = ddlTKClass2;
            ddlTK = ddlTK2;
            ddlSubject = ddlSubject2;
            ddlChapter = ddlChapter2;
            ddlStyle = ddlStyle2;
            return;
        }

        if (tabIndex == 3)
        {
            tbxTestNum = tbxTestNum3;
            ddlTKClass = ddlTKClass3;
            ddlTK = ddlTK3;
            ddlSubject = ddlSubject3;
            ddlChapter = ddlChapter3;
            ddlStyle = ddlStyle3;
            return;
        }

        if (tabIndex == 4)
        {
            tbxTestNum = tbxTestNum4;
            ddlTKClass = ddlTKClass4;
            ddlTK = ddlTK4;
            ddlSubject = ddlSubject4;
            ddlChapter = ddlChapter4;
            ddlStyle = ddlStyle4;
            return;
        }

        if (tabIndex == 5)
        {
            tbxTestNum = tbxTestNum5;
            ddlTKClass = ddlTKClass5;
            ddlTK = ddlTK5;
            ddlSubject = ddlSubject5;
            ddlChapter = ddlChapter5;
            ddlStyle = ddlStyle5;
            return;
        }

        if (tabIndex == 6)
        {
            tbxTestNum = tbxTestNum6;
            ddlTKClass = ddlTKClass6;
            ddlTK = ddlTK6;
            ddlSubject = ddlSubject6;
            ddlChapter = ddlChapter6;
            ddlStyle = ddlStyle6;
            return;
        }

        if (tabIndex == 7)
        {
            tbxTestNum = tbxTestNum7;
            ddlTKClass = ddlTKClass7;
            ddlTK = ddlTK7;
            ddlSubject = ddlSubject7;
            ddlChapter = ddlChapter7;
            ddlStyle = ddlStyle7;
            return;
        }

        if (tabIndex == 8)
        {
            tbxTestNum = tbxTestNum8;
            ddlTKClass = ddlTKClass8;
            ddlTK = ddlTK8;
            ddlSubject = ddlSubject8;
            ddlChapter = ddlChapter8;
            ddlStyle = ddlStyle8;
            return;
        }

        if (tabIndex == 9)
        {
            tbxTestNum = tbxTestNum9;
            ddlTKClass = ddlTKClass9;
            ddlTK = ddlTK9;
            ddlSubject = ddlSubject9;
            ddlChapter = ddlChapter9;
            ddlStyle = ddlStyle9;
            return;
        }

        if (tabIndex == 10)
        {
            tbxTestNum = tbxTestNum10;
            ddlTKClass = ddlTKClass10;
            ddlTK = ddlTK10;
            ddlSubject = ddlSubject10;
            ddlChapter = ddlChapter10;
            ddlStyle = ddlStyle10;
            return;
        }

        if (tabIndex == 11)
        {
            tbxTestNum = tbxTestNum11;
            ddlTKClass = ddlTKClass11;
            ddlTK = ddlTK11;
            ddlSubject = ddlSubject11;
            ddlChapter = ddlChapter11;
            ddlStyle = ddlStyle11;
            return;
        }

        if (tabIndex == 12)
        {
            tbxTestNum = tbxTestNum12;
            ddlTKClass = ddlTKClass12;
            ddlTK = ddlTK12;
            ddlSubject = ddlSubject12;
            ddlChapter = ddlChapter12;
            ddlStyle = ddlStyle12;
            return;
        }

        if (tabIndex == 13)
        {
            tbxTestNum = tbxTestNum13;
            ddlTKClass = ddlTKClass13;
            ddlTK = ddlTK13;
            ddlSubject = ddlSubject13;
            ddlChapter = ddlChapter13;
            ddlStyle = ddlStyle13;
            return;
        }

        if (tabIndex == 14)
        {
            tbxTestNum = tbxTestNum14;
            ddlTKClass = ddlTKClass14;
            ddlTK = ddlTK14;
            ddlSubject = ddlSubject14;
            ddlChapter = ddlChapter14;
            ddlStyle = ddlStyle14;
            return;
        }

        if (tabIndex == 15)
        {
            tbxTestNum = tbxTestNum15;
            ddlTKClass = ddlTKClass15;
            ddlTK = ddlTK15;
            ddlSubject = ddlSubject15;
            ddlChapter = ddlChapter15;
            ddlStyle = ddlStyle15;
            return;
        }

        //出现问题，马上返回
        EvviTro.prg.ShowMSG(Page, "只支持15组");
        // Response.End stops the request, so the callers never go on with null controls.
        Response.End();
    }

    /// <summary>
    /// 往扩展型下拉框中添加项
    /// </summary>
    private string AddTKClassItems(string Action)
    {
       
        // In "replace" mode the items go straight into ddlTKClass1 for the server-side setup of
        // group 1. In any other mode nothing is touched and a "text@value;…" string is built for
        // the callback reply.
        if (Action == "replace")
            ddlTKClass1.Items.Add(new ListItem("全部题库", "-1"));//全部题库

        string sRtn = "";
        string sql = "SELECT TKClassID,Class FROM TKClass ORDER BY Sortid";
        DataTable dt = EvviTro.Userdb.CreateDataTable(sql);
        // The all-classes entry with value -1 starts the callback string in both modes. In replace
        // mode the loop adds nothing to the string, so the value returned is just that entry, and
        // the caller ignores it.
        sRtn = "全部题库@-1;";
        foreach (DataRow dr in dt.Rows)
        {
            string value =dr["TKClassID"].ToString();
            string text = dr["Class"].ToString();
            if (Action == "replace")
                ddlTKClass1.Items.Add(new ListItem(text, value));
            else
                sRtn += text + "@" + value + ";";
        }
        // Drops the trailing ';'. For example, "All@-1;Class A@3;" becomes "All@-1;Class A@3".
        if (sRtn != "")
            sRtn = sRtn.Substring(0, sRtn.Length - 1);
        return sRtn;
    }

    /// <summary>
    /// Lists the banks of a class, or of all classes when TKClassID is -1. Unlike the other levels
    /// it adds no "all" entry, so a bank must always be chosen. An empty result gives the -2 entry.
    /// </summary>
    private string AddTKItems(int TKClassID, string Action)
    {
        string sRtn = "";
        string sql  ;
        // -1 is the "all" value sent by the class list, so no class filter is applied.
        if(TKClassID==-1)//全部
            sql = "SELECT TKID,TKName,Sortid FROM TK ORDER BY Sortid";
        else    
            sql = "SELECT TKID,TKName,Sortid FROM TK WHERE TKClassID={0} ORDER BY Sortid";
        // With the unfiltered query there is no {0} placeholder, so string.Format leaves the text
        // unchanged. Both branches can therefore share this line.
        sql = string.Format(sql, TKClassID);
        
        DataTable dt = EvviTro.Userdb.CreateDataTable(sql);
        if (dt.Rows.Count > 0)
        {
            foreach (DataRow dr in dt.Rows)
            {
                string value = dr["TKID"].ToString();
                string text = dr["TKName"].ToString();
                if(Action=="replace")
                    ddlTK1.Items.Add(new ListItem(text, value));
                else
                    sRtn += text + "@" + value + ";";
            }
            if (sRtn != "")
                sRtn = sRtn.Substring(0, sRtn.Length - 1);
        }
        else
        { 
            // -2 marks "nothing found" at every level. GetTestCount returns "0" for it and
            // GetTestsTable skips any negative style ID.
            if (Action== "replace")
                ddlTK1.Items.Add(new ListItem("无题库", "-2"));
            else
                sRtn = "无题库@-2";
        }
        return sRtn;
    }


    /// <summary>
    /// Lists the subjects for the chosen bank, with an "all subjects" entry (-1) first. If there
    /// are no subjects, a single -2 entry is given instead. In replace mode the -1 entry is added
    /// even when the result is empty.
    /// </summary>
    private string AddSubjectItems(int TKID, string Action)
    {
        if (Action == "replace")
            ddlSubject1.Items.Add(new ListItem("全部科目", "-1"));//全部科目
        
        string sRtn = "";
        string sql = "SELECT Sbjid, Subject FROM Subject ORDER BY Sortid";
        // The query itself has no bank filter. TKID is passed along to EvviTro.db.CreateDataTable,
        // as in every question-data query in this file.
        DataTable dt = EvviTro.db.CreateDataTable(sql, TKID);

        if (dt.Rows.Count > 0)
        {
            // The "all" entry is only in the callback string when at least one subject exists, so
            // the final Substring always has a trailing ';' to remove.
            sRtn = "全部科目@-1;";
            foreach (DataRow dr in dt.Rows)
            {
                string text = dr["Subject"].ToString();
                string value = dr["Sbjid"].ToString();
                if (Action== "replace")
                    ddlSubject1.Items.Add(new ListItem(text, value));
                else
                    sRtn += text + "@" + value + ";";
            }
            sRtn = sRtn.Substring(0, sRtn.Length - 1);
        }
        else
        {
            if (Action== "replace")
                ddlSubject1.Items.Add(new ListItem("无科目", "-2"));
            else
                sRtn = "无科目@-2"; 
        }
        return sRtn;
    }

    /// <summary>
    /// Lists the chapters of a subject, or every chapter when Sbjid is -1, with an "all chapters"
    /// entry (-1) first. An empty result gives a -2 entry, and in replace mode that comes after the
    /// -1 entry.
    /// </summary>
    private string AddChapterItems(int Sbjid, int TKID, string Action)
    {
        if (Action== "replace")
            ddlChapter1.Items.Add(new ListItem("全部章节", "-1"));

        string sRtn = "";
        string sql;
        // Choosing "all subjects" (-1) removes the subject filter, so the chapter list then spans
        // every subject of the bank.
        if (Sbjid == -1)
            sql = "SELECT CptID, Chapter FROM Chapter ORDER BY Sortid";
        else
        {
            sql = "SELECT CptID, Chapter FROM Chapter WHERE SbjID={0} ORDER BY Sortid";
            sql = string.Format(sql, Sbjid);
        }

        // The two-argument call passes TKID alongside the SQL, as for subjects.
        DataTable dt = EvviTro.db.CreateDataTable(sql, TKID);
        if (dt.Rows.Count > 0)
        {
            sRtn = "全部章节@-1;";
            foreach (DataRow dr in dt.Rows)
            {
                string text = dr["Chapter"].ToString();
                string value = dr["CptID"].ToString();
                if (Action == "replace")
                    ddlChapter1.Items.Add(new ListItem(text, value));
                else
                    sRtn += text + "@" + value + ";";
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

    // 功  能：得到stylename

    private string AddStyleItems(int Cptid, int Sbjid, int TKID, string Action)
    {
        // Lists only the styles that have at least one question in the chosen scope. AllTest is
        // joined to Style, and DISTINCT turns many questions into one entry per style, ordered by
        // SortID and then StyleID. There is no "all" entry, so a style must always be chosen.
        string sRtn = "";
        string sql;
        // Scope is picked from the two IDs. If both are -1 the scope is the whole bank. If only
        // the chapter is -1 it is filtered by Chapter.Sbjid. Any real chapter ID, even with
        // subject -1, filters by A.Cptid alone.
        if (Sbjid == -1 && Cptid == -1)//全部科目，全部的章节
        {
            sql = "SELECT DISTINCT B.StyleID,B.Style FROM AllTest A,Style B,Chapter C WHERE A.StyleID=B.StyleID AND A.CptID=C.CptID ORDER BY B.SortID,B.StyleID";//全部
        }
        else if (Cptid == -1)//一个科目，全部的章节
        {
            sql = "SELECT DISTINCT B.StyleID,B.Style FROM AllTest A,Style B,Chapter C WHERE A.StyleID=B.StyleID AND A.CptID=C.CptID AND C.Sbjid={0} ORDER BY B.SortID,B.StyleID";//相应科目的，任意章节的
            sql = string.Format(sql, Sbjid);
        }
        else//
        {
            sql = "SELECT DISTINCT B.StyleID,B.Style FROM AllTest A,Style B WHERE A.StyleID=B.StyleID AND A.Cptid={0} ORDER BY B.SortID,B.StyleID";//相应科目的，相应章节的
            sql = string.Format(sql, Cptid);
        }

        DataTable dt = EvviTro.db.CreateDataTable(sql, TKID);
        if (dt.Rows.Count > 0)
        {
            foreach (DataRow dr in dt.Rows)
            {
                string text = dr["Style"].ToString();
               string value = dr["StyleID"].ToString();
               if (Action== "replace")
               {
                   ddlStyle1.Items.Add(new ListItem(text, value));
               }
               else
                sRtn += text + "@" + value + ";";
            }
            if (sRtn != "")
                sRtn = sRtn.Substring(0, sRtn.Length - 1);
        }
        else
        {
            // With no matching styles, replace mode adds a -2 item and callback mode returns a -2
            // entry. Either way the style ID is negative, so GetTestsTable returns without
            // drawing.
            if(Action== "replace")
                ddlStyle1.Items.Add(new ListItem("无章节", "-2"));
            else
                sRtn ="无@-2";
        }

        return sRtn;
    }



    /// <summary>
    /// Draws up to TestNum random questions of one style in the given scope and appends them to
    /// dtList, which may already hold rows from earlier groups of the same callback. Filters are:
    /// optional keyword, answer not '?', and exclusion of IDs used before. Each appended row
    /// carries the style name and score from GetStyleScore.
    /// </summary>
    private void GetTestsTable(ref DataTable dtList, int TKID, int Sbjid, int Cptid, int Styleid, int TestNum, string KeyWord)
    {
        // A zero or negative count, or a negative style ID (-1 or the -2 sentinel), adds nothing
        // and is not reported.
        if (TestNum <= 0)
            return;
        if (Styleid < 0)
            return;
        DataRow dr;

        //------------------
        int ExamLogID = int.Parse(ViewState["ExamLogID"].ToString());

        string OldIDs = "";
        // With the box checked, questions used by any paper within the day range of
        // GetAllOldAllTestIDs are excluded. Otherwise only questions already in this paper are
        // excluded.
        if (ckbNotRepeat.Checked)//避免重复
            OldIDs = GetAllOldAllTestIDs(TKID);//单独出一个问题，题量巨大时，处理速度惊人的慢。
        else
            OldIDs = GetOldAllTestIDs(ExamLogID, TKID);
        //------------------
        //题型种类判断
        string sType = GetTestType(Styleid, TKID);

        //如果超过了试卷模版试题的最大数量则
        int Count = GetAllTestCount(ExamLogID);
        // GetAllTestCount counts B and A3 groups by their sub-items, while TestNum counts drawn
        // rows. For example, a paper holding 480 items with 30 more requested gives 510, so a
        // message is shown and nothing is drawn for this group.
        if (TestNum + Count > 500)
        {
            EvviTro.prg.ShowMSG(Page,string.Format ("抽取试题失败，试卷的最大试题量不能超过500题！试卷中已有{0}道试题。", Count));
            return;
        }

        //-----------------
        //得到试题关键字 
        string KeyWord2 = KeyWord.Replace("'", "''");

        //----------------
        //根据Styleid找到该题型对应的类别以及每类题型中题目的个数
        double dScore = 0;
        string Style = "";
        // Fills dScore and Style for the rows added below. If the style row is missing, they keep
        // 0 and an empty string.
        GetStyleScore(TKID, Styleid, ref dScore, ref Style);

        //------------------
        string sReadField = "";
        // The query is built as "SELECT" + sReadField (fields and FROM) + sQuery (WHERE) +
        // ordering and limit. Each branch below fills the two pieces for one scope and one
        // question type. For any other type both stay empty.
        string sQuery = "";

        // 得到刚刚生成的试卷中的试题的个数
        // 注意这里采用的条件查询sql语言含有内连接和递归查询sql语言的一个例子
        if (Sbjid == -1 && Cptid == -1)
        {
            // For single-table types, sType names both the detail table and its key prefix. For
            // example, "PDTEST" gives "INNER JOIN PDTEST B ON A.TableID=B.PDTESTid AND
            // A.TableName='PDTEST'". KeyWord2 is the keyword with each ' doubled, so "it's"
            // becomes "it''s" inside the LIKE literals.
            if (sType == "ATEST" || sType == "XTEST")
            {
                sReadField = " A.AllTestid,B.MainTitle FROM AllTest A INNER JOIN {0} B ON A.TableID=B.{1}id AND A.TableName='{2}'";
                sReadField = string.Format(sReadField, sType,sType,sType);
                if (KeyWord2 == "")
                {
                    // Questions whose answer is '?' are never drawn. Every branch for every type
                    // has this condition.
                    sQuery = " WHERE A.StyleID={0} AND B.Answer<>'?'";
                    sQuery = string.Format(sQuery, Styleid);
                }
                else
                {
                    // The keyword may match the stem or any of the option columns A to F.
                    sQuery = " WHERE A.StyleID={0} AND (B.MainTitle LIKE '%{1}%' OR B.A LIKE '%{2}%' OR B.B LIKE '%{3}%' OR B.C LIKE '%{4}%' OR B.D LIKE '%{5}%' OR B.E LIKE '%{6}%' OR B.F LIKE '%{7}%') AND B.Answer<>'?'";
                    sQuery = string.Format(sQuery,  Styleid, KeyWord2, KeyWord2, KeyWord2, KeyWord2, KeyWord2, KeyWord2, KeyWord2);
                }
            }
            else if (sType == "TKTEST" || sType == "JDTEST")
            {
                sReadField = " A.AllTestid,B.MainTitle FROM AllTest A INNER JOIN {0} B ON A.TableID=B.{1}id AND A.TableName='{2}'";
                sReadField = string.Format(sReadField, sType, sType, sType);
                if (KeyWord2 == "")
                {
                    sQuery = " WHERE A.StyleID={0} AND B.Answer<>'?'";
                    sQuery = string.Format(sQuery, Styleid);
                }
                else
                {
                    // For these two types the keyword is searched in the stem and the answer.
                    sQuery = " WHERE A.StyleID={0} AND (B.MainTitle LIKE '%{1}%' OR B.Answer LIKE '%{2}%') AND B.Answer<>'?'";
                    sQuery = string.Format(sQuery, Styleid, KeyWord2, KeyWord2);
                }
            }
            else if (sType == "PDTEST")
            {
                sReadField = " A.AllTestid,B.MainTitle FROM AllTest A INNER JOIN {0} B ON A.TableID=B.{1}id AND A.TableName='{2}'";
                sReadField = string.Format(sReadField, sType, sType, sType);
                if (KeyWord2 == "")
                {
                    sQuery = " WHERE A.StyleID={0} AND B.Answer<>'?'";
                    sQuery = string.Format(sQuery, Styleid);
                }
                else
                {
                    sQuery = " WHERE A.StyleID={0} AND B.MainTitle LIKE '%{1}%' AND B.Answer<>'?'";
                    sQuery = string.Format(sQuery, Styleid,  KeyWord2);
                }
            }
            else if (sType == "A3TEST")
            {
                if (KeyWord2 == "")//不带关键字
                {
                    // A3 groups have several items, so AllTest is joined to A3TestItem and
                    // DISTINCT keeps one row per group. A group qualifies if at least one item has
                    // an answer other than '?'. The title shown is the group's FrontTitle.
                    sReadField = "DISTINCT A.AllTestid,B.FrontTitle AS Maintitle FROM AllTest A,A3Test B,Chapter C,A3TestItem D";
                    sQuery = " WHERE A.TableName='A3TEST' AND A.Tableid=B.A3Testid AND A.Cptid=C.Cptid AND B.A3TestID=D.A3TestID AND A.StyleID={0} AND D.Answer<>'?'";
                    sQuery = string.Format(sQuery, Styleid);
                }
                else
                {
                    sReadField = "DISTINCT AllTestid,B.FrontTitle AS MainTitle FROM AllTest A INNER JOIN A3Test B ON A.TableID=B.A3Testid AND A.TableName='A3TEST' INNER JOIN A3TestItem C ON B.A3TestID=C.A3TestID";
                    // With a keyword, the subquery picks groups whose front title or any item's
                    // stem or option columns match. This WHERE has no StyleID condition; that
                    // condition is appended after the branches.
                    sQuery = " WHERE B.A3TestID IN (SELECT B.A3TestID FROM A3Test B INNER JOIN A3TestItem C ON B.A3TestID=C.A3TestID WHERE (B.FrontTitle LIKE '%{0}%' OR C.MainTitle LIKE '%{1}%' OR C.A LIKE '%{2}%' OR C.D LIKE '%{3}%' OR C.E LIKE '%{4}%' OR C.F LIKE '%{5}%' OR C.G LIKE '%{6}%' OR C.H LIKE '%{7}%' OR C.I LIKE '%{8}%' OR C.J LIKE '%{9}%' OR C.K LIKE '%{10}%' OR C.L LIKE '%{11}%' OR C.M LIKE '%{12}%' OR C.N LIKE '%{13}%' OR C.O LIKE '%{14}%') AND C.Answer<>'?')";

                    sQuery = string.Format(sQuery, KeyWord2, KeyWord2, KeyWord2, KeyWord2, KeyWord2, KeyWord2, KeyWord2, KeyWord2, KeyWord2, KeyWord2, KeyWord2, KeyWord2, KeyWord2, KeyWord2, KeyWord2);
                }
            }
            else if (sType == "BTEST")//这里和A3题目略有不同，因为可能出现题型的重复数据
            {
                if (KeyWord2 == "")//不带关键字
                {
                    // B groups have no single stem, so every row shows the fixed label 'B型题' as
                    // its title. As with A3, DISTINCT over the item join keeps one row per group.
                    sReadField = "DISTINCT A.AllTestid,'B型题' AS Maintitle FROM AllTest A,BTest B,Chapter C,BTestItem D";
                    sQuery = " WHERE A.TableName='BTEST' AND A.Tableid=B.BTestid AND A.Cptid=C.Cptid AND B.BTestID=D.BTestID AND A.StyleID={0} AND D.Answer<>'?'";
                    sQuery = string.Format(sQuery, Styleid);
                }
                else
                {
                    sReadField = "DISTINCT AllTestid,'B型题' AS Maintitle FROM AllTest A INNER JOIN BTest B ON A.TableID=B.BTestID AND A.TableName='BTEST' INNER JOIN BTestItem D ON B.BTestID=D.BTestID";
                    // The keyword may match the group's shared options A to F or any item's
                    // BTitle.
                    sQuery = " WHERE B.BTestID IN (SELECT E.BTestID FROM BTest E INNER JOIN BTestItem F ON E.BTestID=F.BTestID WHERE (E.A LIKE '%{0}%' OR E.B LIKE '%{1}%' OR E.C LIKE '%{2}%' OR E.D LIKE '%{3}%' OR E.E LIKE '%{4}%' OR E.F LIKE '%{5}%' OR F.BTitle LIKE '%{6}%') AND F.Answer<>'?')";
                    sQuery = string.Format(sQuery, KeyWord2, KeyWord2, KeyWord2, KeyWord2, KeyWord2, KeyWord2, KeyWord2);
                }
            }
        }
        else if (Cptid == -1)
        {
            if (sType == "ATEST" || sType == "XTEST")
            {
                sReadField = " A.AllTestid,B.MainTitle FROM AllTest A INNER JOIN {0} B ON A.TableID=B.{1}id AND A.TableName='{2}'";
                sReadField = string.Format(sReadField, sType, sType, sType);
                if (KeyWord2 == "")
                {
                    // With a subject but all chapters, the subject filter is on AllTest.Sbjid.
                    sQuery = " WHERE A.StyleID={0} AND A.Sbjid={1} AND B.Answer<>'?'";
                    sQuery = string.Format(sQuery, Styleid, Sbjid);
                }
                else
                {
                    sQuery = " WHERE A.StyleID={0} AND (B.MainTitle LIKE '%{1}%' OR B.A LIKE '%{2}%' OR B.B LIKE '%{3}%' OR B.C LIKE '%{4}%' OR B.D LIKE '%{5}%' OR B.E LIKE '%{6}%' OR B.F LIKE '%{7}%') AND A.Sbjid={8} AND B.Answer<>'?'";
                    sQuery = string.Format(sQuery, Styleid, KeyWord2, KeyWord2, KeyWord2, KeyWord2, KeyWord2, KeyWord2, KeyWord2, Sbjid);
                }
            }
            else if (sType == "TKTEST" || sType == "JDTEST")
            {
                sReadField = " A.AllTestid,B.MainTitle FROM AllTest A INNER JOIN {0} B ON A.TableID=B.{1}id AND A.TableName='{2}'";
                sReadField = string.Format(sReadField, sType, sType, sType);
                if (KeyWord2 == "")
                {
                    sQuery = " WHERE A.StyleID={0} AND A.Sbjid={1} AND B.Answer<>'?'";
                    sQuery = string.Format(sQuery, Styleid, Sbjid);
                }
                else
                {
                    sQuery = " WHERE A.StyleID={0} AND (B.MainTitle LIKE '%{1}%' OR B.Answer LIKE '%{2}%') AND A.Sbjid={3} AND B.Answer<>'?'";
                    sQuery = string.Format(sQuery, Styleid, KeyWord2, KeyWord2, Sbjid);
                }
            }
            else if (sType == "PDTEST")
            {
                sReadField = " A.AllTestid,B.MainTitle FROM AllTest A INNER JOIN {0} B ON A.TableID=B.{1}id AND A.TableName='{2}'";
                sReadField = string.Format(sReadField, sType, sType, sType);
                if (KeyWord2 == "")
                {
                    sQuery = " WHERE A.StyleID={0} AND A.Sbjid={1} AND B.Answer<>'?'";
                    sQuery = string.Format(sQuery, Styleid, Sbjid);
                }
                else
                {
                    sQuery = " WHERE A.StyleID={0} AND B.MainTitle LIKE '%{1}%' AND A.Sbjid={2} AND B.Answer<>'?'";
                    sQuery = string.Format(sQuery, Styleid, KeyWord2, Sbjid);
                }
            }
            else if (sType == "A3TEST")
            {
                if (KeyWord2 == "")//不带关键字
                {
                    sReadField = "DISTINCT A.AllTestid,B.FrontTitle AS Maintitle FROM AllTest A,A3Test B,Chapter C,A3TestItem D";
                    sQuery = " WHERE A.TableName='A3TEST' AND A.Tableid=B.A3Testid AND A.Cptid=C.Cptid AND B.A3TestID=D.A3TestID AND A.StyleID={0} AND A.Sbjid={1} AND D.Answer<>'?'";
                    sQuery = string.Format(sQuery, Styleid, Sbjid);
                }
                else
                {
                    sReadField = "DISTINCT AllTestid,B.FrontTitle AS MainTitle FROM AllTest A INNER JOIN A3Test B ON A.TableID=B.A3Testid AND A.TableName='A3TEST' INNER JOIN A3TestItem C ON B.A3TestID=C.A3TestID";
                    sQuery = " WHERE B.A3TestID IN (SELECT B.A3TestID FROM A3Test B INNER JOIN A3TestItem C ON B.A3TestID=C.A3TestID WHERE (B.FrontTitle LIKE '%{0}%' OR C.MainTitle LIKE '%{1}%' OR C.A LIKE '%{2}%' OR C.D LIKE '%{3}%' OR C.E LIKE '%{4}%' OR C.F LIKE '%{5}%' OR C.G LIKE '%{6}%' OR C.H LIKE '%{7}%' OR C.I LIKE '%{8}%' OR C.J LIKE '%{9}%' OR C.K LIKE '%{10}%' OR C.L LIKE '%{11}%' OR C.M LIKE '%{12}%' OR C.N LIKE '%{13}%' OR C.O LIKE '%{14}%') AND C.Answer<>'?') AND A.Sbjid={15}";

                    sQuery = string.Format(sQuery, KeyWord2, KeyWord2, KeyWord2, KeyWord2, KeyWord2, KeyWord2, KeyWord2, KeyWord2, KeyWord2, KeyWord2, KeyWord2, KeyWord2, KeyWord2, KeyWord2, KeyWord2, Sbjid);
                }
            }
            else if (sType == "BTEST")//这里和A3题目略有不同，因为可能出现题型的重复数据
            {
                if (KeyWord2 == "")//不带关键字
                {
                    sReadField = "DISTINCT A.AllTestid,'B型题' AS Maintitle FROM AllTest A,BTest B,Chapter C,BTestItem D";
                    sQuery = " WHERE A.TableName='BTEST' AND A.Tableid=B.BTestid AND A.Cptid=C.Cptid AND B.BTestID=D.BTestID AND A.StyleID={0} AND A.Sbjid={1} AND D.Answer<>'?'";
                    sQuery = string.Format(sQuery, Styleid, Sbjid);
                }
                else
                {
                    sReadField = "DISTINCT AllTestid,'B型题' AS Maintitle FROM AllTest A INNER JOIN BTest B ON A.TableID=B.BTestID AND A.TableName='BTEST' INNER JOIN BTestItem D ON B.BTestID=D.BTestID";
                    sQuery = " WHERE B.BTestID IN (SELECT E.BTestID FROM BTest E INNER JOIN BTestItem F ON E.BTestID=F.BTestID WHERE (E.A LIKE '%{0}%' OR E.B LIKE '%{1}%' OR E.C LIKE '%{2}%' OR E.D LIKE '%{3}%' OR E.E LIKE '%{4}%' OR E.F LIKE '%{5}%' OR F.BTitle LIKE '%{6}%') AND F.Answer<>'?') AND A.Sbjid={7}";
                    sQuery = string.Format(sQuery, KeyWord2, KeyWord2, KeyWord2, KeyWord2, KeyWord2, KeyWord2, KeyWord2, Sbjid);
                }
            }
        }
        else//科目中的章节都确定了
        {
            if (sType == "ATEST" || sType == "XTEST")
            {
                sReadField = " A.AllTestid,B.MainTitle FROM AllTest A INNER JOIN {0} B ON A.TableID=B.{1}id AND A.TableName='{2}'";
                sReadField = string.Format(sReadField, sType, sType, sType);
                if (KeyWord2 == "")
                {
                    // With a real chapter the filter is on AllTest.Cptid only; the subject ID
                    // plays no part.
                    sQuery = " WHERE A.StyleID={0} AND A.Cptid={1} AND B.Answer<>'?'";
                    sQuery = string.Format(sQuery, Styleid, Cptid);
                }
                else
                {
                    sQuery = " WHERE A.StyleID={0} AND (B.MainTitle LIKE '%{1}%' OR B.A LIKE '%{2}%' OR B.B LIKE '%{3}%' OR B.C LIKE '%{4}%' OR B.D LIKE '%{5}%' OR B.E LIKE '%{6}%' OR B.F LIKE '%{7}%') AND A.Cptid={8} AND B.Answer<>'?'";
                    sQuery = string.Format(sQuery, Styleid, KeyWord2, KeyWord2, KeyWord2, KeyWord2, KeyWord2, KeyWord2, KeyWord2, Cptid);
                }
            }
            else if (sType == "TKTEST" || sType == "JDTEST")
            {
                sReadField = " A.AllTestid,B.MainTitle FROM AllTest A INNER JOIN {0} B ON A.TableID=B.{1}id AND A.TableName='{2}'";
                sReadField = string.Format(sReadField, sType, sType, sType);
                if (KeyWord2 == "")
                {
                    sQuery = " WHERE A.StyleID={0} AND A.Cptid={1} AND B.Answer<>'?'";
                    sQuery = string.Format(sQuery, Styleid, Cptid);
                }
                else
                {
                    sQuery = " WHERE A.StyleID={0} AND (B.MainTitle LIKE '%{1}%' OR B.Answer LIKE '%{2}%') AND A.Cptid={3} AND B.Answer<>'?'";
                    sQuery = string.Format(sQuery, Styleid, KeyWord2, KeyWord2, Cptid);
                }
            }
            else if (sType == "PDTEST")
            {
                sReadField = " A.AllTestid,B.MainTitle FROM AllTest A INNER JOIN {0} B ON A.TableID=B.{1}id AND A.TableName='{2}'";
                sReadField = string.Format(sReadField, sType, sType, sType);
                if (KeyWord2 == "")
                {
                    sQuery = " WHERE A.StyleID={0} AND A.Cptid={1} AND B.Answer<>'?'";
                    sQuery = string.Format(sQuery, Styleid, Cptid);
                }
                else
                {
                    sQuery = " WHERE A.StyleID={0} AND B.MainTitle LIKE '%{1}%' AND A.Cptid={2} AND B.Answer<>'?'";
                    sQuery = string.Format(sQuery, Styleid, KeyWord2, Cptid);
                }
            }
            else if (sType == "A3TEST")
            {
                if (KeyWord2 == "")//不带关键字
                {
                    sReadField = "DISTINCT A.AllTestid,B.FrontTitle AS Maintitle FROM AllTest A,A3Test B,Chapter C,A3TestItem D";
                    sQuery = " WHERE A.TableName='A3TEST' AND A.Tableid=B.A3Testid AND A.Cptid=C.Cptid AND B.A3TestID=D.A3TestID AND A.StyleID={0} AND A.Cptid={1} AND D.Answer<>'?'";
                    sQuery = string.Format(sQuery, Styleid, Cptid);
                }
                else
                {
                    sReadField = "DISTINCT AllTestid,B.FrontTitle AS MainTitle FROM AllTest A INNER JOIN A3Test B ON A.TableID=B.A3Testid AND A.TableName='A3TEST' INNER JOIN A3TestItem C ON B.A3TestID=C.A3TestID";
                    sQuery = " WHERE B.A3TestID IN (SELECT B.A3TestID FROM A3Test B INNER JOIN A3TestItem C ON B.A3TestID=C.A3TestID WHERE (B.FrontTitle LIKE '%{0}%' OR C.MainTitle LIKE '%{1}%' OR C.A LIKE '%{2}%' OR C.D LIKE '%{3}%' OR C.E LIKE '%{4}%' OR C.F LIKE '%{5}%' OR C.G LIKE '%{6}%' OR C.H LIKE '%{7}%' OR C.I LIKE '%{8}%' OR C.J LIKE '%{9}%' OR C.K LIKE '%{10}%' OR C.L LIKE '%{11}%' OR C.M LIKE '%{12}%' OR C.N LIKE '%{13}%' OR C.O LIKE '%{14}%') AND C.Answer<>'?') AND A.Cptid={15}";

                    sQuery = string.Format(sQuery, KeyWord2, KeyWord2, KeyWord2, KeyWord2, KeyWord2, KeyWord2, KeyWord2, KeyWord2, KeyWord2, KeyWord2, KeyWord2, KeyWord2, KeyWord2, KeyWord2, KeyWord2, Cptid);
                }
            }
            else if (sType == "BTEST")//这里和A3题目略有不同，因为可能出现题型的重复数据
            {
                if (KeyWord2 == "")//不带关键字
                {
                    sReadField = "DISTINCT A.AllTestid,'B型题' AS Maintitle FROM AllTest A,BTest B,Chapter C,BTestItem D";
                    sQuery = " WHERE A.TableName='BTEST' AND A.Tableid=B.BTestid AND A.Cptid=C.Cptid AND B.BTestID=D.BTestID AND A.StyleID={0} AND A.Cptid={1} AND D.Answer<>'?'";
                    sQuery = string.Format(sQuery, Styleid, Cptid);
                }
                else
                {
                    sReadField = "DISTINCT AllTestid,'B型题' AS Maintitle FROM AllTest A INNER JOIN BTest B ON A.TableID=B.BTestID AND A.TableName='BTEST' INNER JOIN BTestItem D ON B.BTestID=D.BTestID";
                    sQuery = " WHERE B.BTestID IN (SELECT E.BTestID FROM BTest E INNER JOIN BTestItem F ON E.BTestID=F.BTestID WHERE (E.A LIKE '%{0}%' OR E.B LIKE '%{1}%' OR E.C LIKE '%{2}%' OR E.D LIKE '%{3}%' OR E.E LIKE '%{4}%' OR E.F LIKE '%{5}%' OR F.BTitle LIKE '%{6}%') AND F.Answer<>'?') AND A.Cptid={7}";
                    sQuery = string.Format(sQuery, KeyWord2, KeyWord2, KeyWord2, KeyWord2, KeyWord2, KeyWord2, KeyWord2, Cptid);
                }
            }
        }

        // Only the keyword branches of A3 and B lack the style condition, so it is added here for
        // those four cases.
        if (KeyWord2 != "" && (sType == "A3TEST" || sType == "BTEST"))
            sQuery += string.Format(" AND A.StyleID={0}", Styleid);

        // The exclusion clause is added only when there are IDs. For example, OldIDs "12,15,40"
        // adds " AND A.AllTestid not in (12,15,40)".
        if (OldIDs != "")
        {
            sQuery += string.Format(" AND A.AllTestid not in ({0})", OldIDs);
        }

        // RANDOM() with LIMIT TestNum takes a random sample of at most TestNum rows. A smaller
        // pool returns fewer rows, and no message says so.
        string sRandom = " ORDER BY RANDOM()";//设置真正的随机抽题ORDER BY RANDOM()
        string sLimit = string.Format(" LIMIT {0}", TestNum);
        string sSQL = "";
        // The string from EvviTro.AppInfo.GetMyDS is placed in front of the field list when
        // IsMyErr is false. When IsMyErr is true, a plain "SELECT" is used instead and the limit
        // is fixed at five rows whatever TestNum is.
        string iDSType = EvviTro.AppInfo.GetMyDS();

        if (EvviTro.AppInfo.IsMyErr(iDSType))
            sSQL = "SELECT " + sReadField + sQuery + sRandom + " LIMIT 5";
        else
            sSQL = iDSType + sReadField + sQuery + sRandom + sLimit;

        // Each drawn row is copied into dtList with the TKID, style ID, style name and score of
        // this group. The AllTestid and title come from the query.
        DataTable dt = EvviTro.db.CreateDataTable(sSQL, TKID);
        if (dt.Rows.Count > 0)
        {
            foreach (DataRow dr2 in dt.Rows)
            {
                dr = dtList.NewRow();
                dr["AllTestid"] = dr2["AllTestid"].ToString();
                dr["TKID"] = TKID.ToString ();
                dr["Maintitle"] = dr2["Maintitle"].ToString();
                dr["Styleid"] = Styleid.ToString();
                dr["Style"] = Style;
                dr["Score"] = dScore.ToString();
                dtList.Rows.Add(dr);
            }
        }
    }

    /// <summary>
    /// Reads the per-question score and the display name of a style from the bank given by TKID.
    /// The values come back through the ref parameters and are left as passed in when the style is
    /// not found.
    /// </summary>
    private void GetStyleScore(int TKID, int Styleid,ref double dScore,ref string sStyle)
    {
        string sql = "SELECT Score, Style FROM Style WHERE Styleid=" + Styleid.ToString();
        DataTable dt = EvviTro.db.CreateDataTable(sql, TKID);
        if (dt.Rows.Count > 0)
        {
            dScore = double.Parse(dt.Rows[0]["Score"].ToString());
            sStyle = dt.Rows[0]["Style"].ToString();
        }
    }

    /// <summary>
    /// Counts the questions still available for one group in the same three scopes as
    /// AddStyleItems, after the same exclusion rule as GetTestsTable. Keyword and answer filters
    /// are not applied, so the count can be higher than what a draw returns. Any -2 sentinel gives
    /// "0" without a query.
    /// </summary>
    private string GetTestCount(int TKID, int Sbjid, int Cptid, int Styleid)
    {
        if (TKID == -2 || Sbjid == -2 || Cptid == -2 || Styleid == -2)
            return "0";

        int ExamLogID = int.Parse(ViewState["ExamLogID"].ToString());

        string OldIDs = "";
        // The same exclusion choice as in GetTestsTable, so the shown count reflects the current
        // state of the checkbox when the style was chosen.
        if (ckbNotRepeat.Checked)//避免重复
            OldIDs = GetAllOldAllTestIDs(TKID);
        else
            OldIDs = GetOldAllTestIDs(ExamLogID, TKID);

        string sql;
        // Unlike GetTestsTable, this always adds "not in ({n})" with whatever OldIDs holds, even
        // when it is empty.
        if (Sbjid == -1 && Cptid == -1)
        {
            sql = "SELECT COUNT(*) FROM AllTest A,Chapter B WHERE A.CptID=B.CptID AND A.Styleid={0} AND A.AllTestid not in ({1})";
            sql = string.Format(sql, Styleid, OldIDs);
        }
        else if (Cptid == -1)
        {
            sql = "SELECT COUNT(*) FROM AllTest A,Chapter B WHERE A.CptID=B.CptID AND A.Styleid={0} AND B.Sbjid={1}  AND A.AllTestid not in ({2})";
            sql = string.Format(sql, Styleid, Sbjid, OldIDs);
        }
        else
        {
            sql = "SELECT COUNT(*) FROM AllTest  WHERE Cptid={0} AND Styleid={1}  AND AllTestid not in ({2})";
            sql = string.Format(sql, Cptid, Styleid, OldIDs);
        }
        DataTable dt = EvviTro.db.CreateDataTable(sql, TKID);
        // COUNT(*) always returns one row, so row 0, column 0 holds the number.
        int count = int.Parse(dt.Rows[0][0].ToString());
        if (count > 0)
            return count.ToString();
        else
            return "0";
    }

    /// <summary>
    /// 得到已经存在的试题ID串，用于查询新试题除去重复
    /// AllTestid in (1,2,5,6,7,8) 这样的格式
    /// </summary>
    private string GetOldAllTestIDs(int ExamLogID, int TKID)
    {
        // Collects the OldAllTestid values of this paper's questions from bank TKID as a comma
        // list. For example, rows 12, 15 and 40 give "12,15,40". A paper with no such rows gives
        // "".
        string OldIDs = "";
        string sql = "SELECT OldAllTestid FROM AllTest WHERE TKID = " + TKID + "";
        ExamLogTestdb db = new ExamLogTestdb(-1, ExamLogID);
        DataTable dt = db.CreateDataTable(sql);
        // The connection is closed once the DataTable is filled, which is before the rows are
        // read.
        db.CloseConnection();
        if (dt.Rows.Count > 0)
        {
            foreach (DataRow dr in dt.Rows)
            {
                OldIDs += dr["OldAllTestid"].ToString() + ",";
            }
            // Drops the trailing comma left by the loop.
            if (OldIDs[OldIDs.Length - 1] == ',')
                OldIDs = OldIDs.Substring(0, OldIDs.Length - 1);
        }
        return OldIDs;

    }
    /// <summary>
    /// 得到所有试卷所用的试题ID串，用于查询新试题除去重复使用
    /// AllTestid in (1,2,5,6,7,8) 这样的格式
    /// </summary>
    private string GetAllOldAllTestIDs(int TKID)
    {
        // Joins the used question IDs of every paper in the day range into one comma list, by
        // calling GetOldAllTestIDs for each paper. Papers with no IDs are skipped, so no empty
        // entries or ",," appear.
        string OldIDs = "";
        //处理排除天数
        int days = int.Parse("-" + tbxDays.Text);
        string sql2 = "";
        // A "-" is put before the box text, so "7" gives -7 days and the range starts at midnight
        // seven days before today. "0" gives 0, which takes every paper. Empty or non-numeric
        // text, or a leading minus, makes int.Parse throw.
        if (days == 0)
            sql2 = "SELECT ExamLogID FROM  ExamLog";
        else
        {
            DateTime dt = DateTime.Now.Date;
            dt = dt.AddDays(days);
            // Builds the cutoff as year-month-day followed by midnight, and the query compares it
            // with ExamStartTime as a quoted literal.
            string ss = string.Format("{0}-{1}-{2} 0:0:0", dt.Year, dt.Month, dt.Day);
            sql2 = "SELECT ExamLogID FROM ExamLog WHERE ExamStartTime>'{0}'";
            sql2 = string.Format(sql2, ss);
        }
        DataTable dt2 = EvviTro.Userdb.CreateDataTable(sql2);

        if (dt2.Rows.Count > 0)
        {
            foreach (DataRow dr2 in dt2.Rows)
            {
                int ExamLogID = int.Parse(dr2["ExamLogID"].ToString());
                // One query per paper in the range, so the time taken grows with the number of
                // papers.
                string ids = GetOldAllTestIDs(ExamLogID, TKID);
                if (ids != "")
                    OldIDs += ids + ",";
            }
            if (OldIDs != "" && OldIDs[OldIDs.Length - 1] == ',')
                OldIDs = OldIDs.Substring(0, OldIDs.Length - 1);
        }
        return OldIDs;
    }

    /// <summary>
    /// Reads the type code of a style, such as ATEST or A3TEST, which decides which query
    /// GetTestsTable builds. The code is also passed in the preview link in gvTest_RowDataBound.
    /// </summary>
    private string GetTestType(int Styleid, int TKID)
    {
        string sql = "SELECT Type FROM Style WHERE Styleid={0}";
        sql = string.Format(sql, Styleid);
        DataTable dt = EvviTro.db.CreateDataTable(sql, TKID);
        if (dt.Rows.Count > 0)
        {
            return dt.Rows[0]["Type"].ToString();
        }
        else
        {
            // A missing style throws instead of returning a default, which stops the callback or
            // the grid binding that asked for it.
            throw new Exception(string.Format("表Style中Styleid={0}的试题类型无法找到，可能已经被别的管理员删除！", Styleid));
        }
    }

    /// <summary>
    /// Scans every posted form field and keeps the values whose key contains "AllTestid", joined by
    /// commas. gvTest_RowDataBound gives each checkbox an ID of the form "cbbAllTestid_&lt;id&gt;",
    /// so checked boxes match.
    /// </summary>
    private string GetSelectedAllTestIDs() 
    {
        //理论上当每次进入详细页面的时候都可以将上次的数据清空
        int iCount = this.Request.Form.Keys.Count; // 返回取回的数据条数
        string list = "";
        for (int i = 0; i < iCount; i++)
        {
            string KeyID = this.Request.Form.Keys[i].ToString().Trim();
            // Browsers post only checked checkboxes, so unchecked rows never add a value.
            if (KeyID.IndexOf("AllTestid") != -1)
            {
                string strValue = this.Request.Form[i].ToString().Trim();
                list += strValue + ",";
            }
        }
        if ( list!="" && list[list.Length - 1]==',')
            list=list.Substring(0, list.Length - 1);
        return list;
    }

    /// <summary>
    /// Counts the comma-separated parts of a list. An empty string still splits into one part, so
    /// "" gives 1, and "3,8,9" gives 3.
    /// </summary>
    private int MyGetCount(string sValue)
    {
        string strIn= sValue;
        string[] strArry = strIn.Split(',');
        int iCount = strArry.Length;	// 取得传回记录的记录条数
        return iCount;
    }

    /// <summary>
    /// Recomputes the number of questions and the total score of the paper and writes both into its
    /// ExamLog row, then shows the success message. The click handlers call it after the insert and
    /// again after deleting the replaced question, so the stored totals match the final state.
    /// </summary>
    private void UpdateAllTestIDs(int ExamLogID)
    {
        //--处理试卷的试题数量
        // 得到刚刚生成的试卷中的试题数量
        int iTestNum = 0;
        double dScore = 0;
        // Both values come back through ref parameters filled by
        // EvviTro.prg.GetTestNumAndScoreForExamLogTestdb.
        EvviTro.prg.GetTestNumAndScoreForExamLogTestdb(ref iTestNum,ref dScore,ExamLogID);
        string sSQL3 = "UPDATE ExamLog SET TestNum={0},Score={1} WHERE ExamLogID={2}";
        sSQL3 = string.Format(sSQL3, iTestNum, dScore, ExamLogID);
        EvviTro.Userdb.ExecuteSQL(sSQL3);
        //提示操作成功
        EvviTro.prg.ShowMSG(Page, "试题添加成功！");
    }
    

    /// <summary>
    /// Counts the items of the A3 group behind one AllTest row of this paper, so an A3 group of
    /// four items counts as four questions toward the limit of 500.
    /// </summary>
    private int GetA3TestItemCount(int AllTestid)
    {
        string sql = "SELECT COUNT(*) FROM AllTest A,A3TestItem B WHERE A.Tableid=B.A3Testid AND A.AllTestid={0}";
        sql = string.Format(sql, AllTestid);
        ExamLogTestdb db = new ExamLogTestdb(-1, int.Parse(ViewState["ExamLogID"].ToString()));
        DataTable dt2 = db.CreateDataTable(sql);
        db.CloseConnection();
        return int.Parse(dt2.Rows[0][0].ToString());
    }

    /// <summary>
    /// Same as GetA3TestItemCount, but for the items of a B group.
    /// </summary>
    private int GetBTestItemCount(int AllTestid)
    {
        string sql = "SELECT COUNT(*) FROM AllTest A,BTestItem B WHERE A.Tableid=B.BTestid AND A.AllTestid={0}";
        sql = string.Format(sql, AllTestid);
        ExamLogTestdb db = new ExamLogTestdb(-1, int.Parse(ViewState["ExamLogID"].ToString()));
        DataTable dt2 = db.CreateDataTable(sql);
        db.CloseConnection();
        return int.Parse(dt2.Rows[0][0].ToString());
    }


    /// <summary>
    /// Counts the paper's questions by item. Each single-question type adds one, and each B or A3
    /// row adds its number of items. For example, three ATEST rows plus one A3 group of four items
    /// give 7. GetTestsTable compares this count with the limit of 500.
    /// </summary>
    private int GetAllTestCount(int ExamLogID)
    {
        int count = 0;

        string sql = "SELECT A.AllTestid,B.Styleid,B.Type FROM AllTest A,Style B WHERE A.Styleid=B.Styleid ";
        ExamLogTestdb db = new ExamLogTestdb(-1, ExamLogID);
        DataTable dt = db.CreateDataTable(sql);
        db.CloseConnection();
        foreach (DataRow dr in dt.Rows)
        {
            string Type = dr["Type"].ToString().Trim();
            int AllTestid= int.Parse(dr["AllTestid"].ToString());
            int Styleid= int.Parse(dr["Styleid"].ToString());

            switch (Type)
            {
                case "ATEST": count += 1; break;
                case "XTEST": count += 1; break;
                case "BTEST": count += GetBTestItemCount(AllTestid); break;
                case "A3TEST": count += GetA3TestItemCount(AllTestid); break;
                case "JDTEST": count += 1; break;
                case "TKTEST": count += 1; break;
                case "PDTEST": count += 1; break;
                // A type code this switch does not handle shows a message and ends the response,
                // so no count is returned.
                default:
                    EvviTro.prg.WriteMSG(Page, string.Format("题型[{0}]暂无处理方式，请与作者联系！", Type)); 
                    Response.End(); break;
            }
        }

        return count;

    }

    # region "设置数据库的所有操作"
    /// <summary>
    /// Inserts the checked candidates into the paper in one transaction. It commits only when at
    /// least one row was checked, then logs, recomputes totals and clears the list. In replace mode
    /// the finally block then deletes the old question and redirects back to the paper.
    /// </summary>
    protected void btnAddSelect_Click(object sender, EventArgs e)
    {
        int ExamLogID = int.Parse(ViewState["ExamLogID"].ToString());

        //更改
        ExamLogTestdb db = new ExamLogTestdb(-1, ExamLogID);
        // All inserts share this transaction, so a failure in any row rolls back the rows already
        // inserted by this click.
        db.BeginTransaction();
        int TestCount = 0;
        bool committed = false;
        
        try
        {
            //添加选定的试题, 用NetTable的方式来试下,为了性能
            foreach (GridViewRow gr in gvTest.Rows)
            {
                if (gr.Cells[0].HasControls())
                {
                    // The checkbox was added in gvTest_RowCreated. Page_Load rebinds the grid
                    // before this handler runs, which may lose the control's Checked state, so the
                    // posted form value under its UniqueID is also accepted as checked.
                    HtmlInputCheckBox chk = (HtmlInputCheckBox)gr.Cells[0].Controls[0];
                    //如果选定
                    if (chk != null && (chk.Checked || Request.Form[chk.UniqueID] != null))
                    {
                        // Cells are read by position: 1 is AllTestid, 2 is TKID, 4 is the score
                        // and 6 is the style name. Cells 2 to 4 are hidden but still hold their
                        // text for these reads.
                        int AllTestid = int.Parse(gr.Cells[1].Text);
                        int TKID = int.Parse(gr.Cells[2].Text);
                        double dScore = double.Parse(gr.Cells[4].Text);
                        string Style = gr.Cells[6].Text;//样式
                        // Candidate rows can come from different banks, so the bank is set again
                        // before each insert.
                        db.SetTKID(TKID);
                        db.TryInsertToExamLagTextdb(AllTestid.ToString(), Style, dScore,"");
                        TestCount++;
                    }
                }
            }

            // With nothing checked there is no commit, the list is kept, and in replace mode the
            // old question is not deleted.
            if (TestCount > 0)
            {
                db.Commit();
                committed = true;
                //日志处理
                EvviTro.prg.AddOperateLog(Page, "添加试题，试卷ID：" + ExamLogID.ToString(), "添加题量：" + TestCount.ToString());
               
                //处理试卷的总试题量,函数里提示试题成功的信息
                UpdateAllTestIDs(ExamLogID);

                // Binding an empty table clears the grid now. Clearing dtList empties the list
                // this page holds, and the buttons are disabled until a new draw.
                gvTest.DataSource = new DataTable();
                gvTest.DataBind();
                dtList.Clear();
                btnAddSelect.Enabled = false;
                btnAddAll.Enabled = false;
            }
           
        }
        catch (Exception err)
        {
            // Rolls back and rethrows, so the error still reaches the page. committed stays false,
            // so the finally block only closes the connection.
            db.Rollback();
            throw err;
        }
        finally
        {
            //如果是替换题目
            if (ViewState["AllTestid"] != null && committed)
            {
                // Runs only after a successful commit. The question being replaced is deleted and
                // the totals are recomputed again, so the counts exclude it. The redirect happens
                // only if at least one question was added.
                db.DeleteTest(ViewState["AllTestid"].ToString());
                UpdateAllTestIDs(ExamLogID);
                db.CloseConnection();
                if (TestCount > 0)
                    Response.Redirect(string.Format("Admin_ExamLog_Test.aspx?ExamLogID={0}", ExamLogID));
                    
            }
            else
                db.CloseConnection();
        }
    }

    /// <summary>
    /// Same flow as btnAddSelect_Click, but every grid row is inserted without checking any box.
    /// The commit happens even when the grid is empty, and in replace mode the redirect is
    /// unconditional.
    /// </summary>
    protected void btnAddAll_Click(object sender, EventArgs e)
    {
        int ExamLogID = int.Parse(ViewState["ExamLogID"].ToString());

        //更改
        ExamLogTestdb db = new ExamLogTestdb(-1, ExamLogID);
        db.BeginTransaction();
        bool committed = false;
        try
        {
            //添加所有的试题
            foreach (GridViewRow gr in gvTest.Rows)
            {
                int AllTestid = int.Parse(gr.Cells[1].Text);
                int TKID = int.Parse(gr.Cells[2].Text);
                double dScore = double.Parse(gr.Cells[4].Text);
                string Style = gr.Cells[6].Text;//样式
                db.SetTKID(TKID);
                db.TryInsertToExamLagTextdb(AllTestid.ToString(), Style, dScore, "");
            }

            // The commit is not tied to a row count, so in replace mode an empty grid still
            // deletes the old question.
            db.Commit();
            committed = true;
            //日志处理
            EvviTro.prg.AddOperateLog(Page, "添加试题，试卷ID：" + ExamLogID.ToString(), "添加题量：" + gvTest.Rows.Count.ToString()); 
            //处理试卷的总试题量
            UpdateAllTestIDs(ExamLogID);
            //重置 
            gvTest.DataSource = new DataTable();
            gvTest.DataBind();
            dtList.Clear();
            btnAddSelect.Enabled = false;
            btnAddAll.Enabled = false;
        }
        catch (Exception err)
        {
            db.Rollback();
            throw err;
        }
        finally
        {
            //如果是替换题目
            if (ViewState["AllTestid"] != null && committed)
            {
                // Deletes the replaced question after the commit, recomputes the totals, closes
                // the connection and returns to the paper's question list.
                db.DeleteTest(ViewState["AllTestid"].ToString());
                UpdateAllTestIDs(ExamLogID);
                db.CloseConnection();
                   Response.Redirect(string.Format("Admin_ExamLog_Test.aspx?ExamLogID={0}", ExamLogID));

            }
            else
                db.CloseConnection();
        }
    }
    
 #endregion
 
    /// <summary>
    /// Returns to the paper's question list without changing anything.
    /// </summary>
    protected void Button1_Click(object sender, EventArgs e)
    {
        Response.Redirect(string.Format("Admin_ExamLog_Test.aspx?ExamLogID={0}", ViewState["ExamLogID"].ToString()));
    }


    /// <summary>
    /// RowCreated fires both when the grid is bound and when its rows are rebuilt on postback, so
    /// the checkbox is added here to exist in both cases. Cells 2 to 4 (TKID, style ID, score) are
    /// hidden in the header and data rows but still carry values for the code.
    /// </summary>
    protected void gvTest_RowCreated(object sender, GridViewRowEventArgs e)
    {
        if (e.Row.RowType == DataControlRowType.DataRow || e.Row.RowType == DataControlRowType.Header)
        {
            e.Row.Cells[2].Visible = false;
            e.Row.Cells[3].Visible = false;
            e.Row.Cells[4].Visible = false;

            //除去页眉
            if (e.Row.RowType == DataControlRowType.DataRow)
            {

                // One checkbox per data row, always placed as Controls[0] of cell 0, which is
                // where the click handlers and RowDataBound look for it.
                HtmlInputCheckBox cb = new HtmlInputCheckBox();
                cb.EnableViewState = true;
                e.Row.Cells[0].Controls.Add(cb);
            }
        }   
    }

    /// <summary>
    /// For each bound row, builds a preview link from AllTestid, the type code and TKID, and gives
    /// the row's checkbox an ID and value based on AllTestid. The ID "cbbAllTestid_&lt;id&gt;"
    /// makes the posted key contain "AllTestid".
    /// </summary>
    protected void gvTest_RowDataBound(object sender, GridViewRowEventArgs e)
    {
        if (e.Row.RowType == DataControlRowType.DataRow)
        {
            //取得
            int AllTestid = int.Parse(e.Row.Cells[1].Text.Trim());
            int TKID = int.Parse(e.Row.Cells[2].Text.Trim());
            int Styleid = int.Parse(e.Row.Cells[3].Text.Trim());
            // One Style query per row, and a missing style makes GetTestType throw during binding.
            string TestType = GetTestType(Styleid, TKID);
            string strUrl = string.Format("Admin_ShowOneTest.aspx?AllTestid={0}&StyleType={1}&TKID={2}&dbName=fromdb",
                                            AllTestid, TestType, TKID);

            //设置显示模式
            LinkButton lkBtn;
            
            lkBtn = (LinkButton)e.Row.FindControl("lkbtnTestShow");
            if (lkBtn != null)
                lkBtn.Text = "<a href='#' onclick='MyOpenWindow(\"" + strUrl + "\")'>显示试题</a>";
            //设置问题
            if (e.Row.Cells[0].HasControls())
            {
                HtmlInputCheckBox chk = (HtmlInputCheckBox)e.Row.Cells[0].Controls[0];
                // The ID is set after the checkbox has already been added in RowCreated, and this
                // ID forms part of the UniqueID that btnAddSelect_Click looks up in Request.Form.
                chk.ID = "cbbAllTestid_" + AllTestid.ToString();
                chk.Value = AllTestid.ToString();
            }

        }
    }

    //---------------
    private string GBKToUTF8(string strGBK)
    {
        // The variable named utf8 holds the gb2312 encoding and the one named gb2312 holds UTF-8.
        // The string is turned into gb2312 bytes, and those bytes are read back as UTF-8.
        System.Text.Encoding utf8, gb2312;

        utf8 = System.Text.Encoding.GetEncoding("gb2312");    //源编码格式 
        gb2312 = System.Text.Encoding.UTF8;    //目标编码格式 

        // Characters that gb2312 cannot encode become fallback bytes here, and byte sequences that
        // are not valid UTF-8 become replacement characters when decoded below.
        byte[] bytes = utf8.GetBytes(strGBK);        //以源编码格式编码源字符串，返回源字符串字节数组 
        char[] chars = new char[gb2312.GetCharCount(bytes, 0, bytes.Length)];        //根据目标编码格式和所需解码的字节数组长度创建目标数组 

        gb2312.GetChars(bytes, 0, bytes.Length, chars, 0);    //使用解码器将源字节数组解码为目标编码字符数组 

        string strUTF8 = new string(chars);    //以目标编码格式编码和源编码格式编码一样的字符数组转换为未知编码的字符串 

        return strUTF8;    //返回目标字符串 

    }

}
