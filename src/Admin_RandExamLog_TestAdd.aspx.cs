/*
 * Lets an administrator set, for one random exam, which question pools, subjects, chapters and
 * question styles it draws from, and how many questions of each. Page_Load checks the login, then
 * reads the exam and the action from the query string into ViewState. In add mode, fifteen control
 * groups are wired so that each dropdown change sends a client callback. The callback returns the
 * next dropdown's options as text@value pairs, and a final "button" callback writes every group
 * through Add. In modi mode only group 1 is used: the Add*Items methods and ShowData fill it on
 * the server, and btnOK posts back to SaveModi, which also ends in Add. Add caps an exam at 500
 * questions and keeps all-subject or all-chapter ranges from overlapping specific ones, then
 * merges into or inserts a RandExamRange row.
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

/// <summary>
/// Implements ICallbackEventHandler so client script can fetch dropdown contents and submit groups
/// without a full postback. ASP.NET calls RaiseCallbackEvent and then GetCallbackResult on the same
/// page instance.
/// </summary>
public class Admin_RandExamLog_TestAdd : System.Web.UI.Page, System.Web.UI.ICallbackEventHandler
{
    /// <summary>
    /// Its text is written into the page as a script statement that declares the client-side action
    /// variable, 'add' or 'modi', as set at the end of Page_Load.
    /// </summary>
    protected Literal ltrAction;
    protected Label lblCption;
    /// <summary>
    /// Each numbered set of eight controls (class, pool, subject, style, chapter, count box,
    /// available-count label, validator) forms one range row. Sets 1 to 15 exist, and
    /// GetControlsGroup maps a number to six of them.
    /// </summary>
    protected DropDownList ddlTKClass1;
    protected DropDownList ddlSubject1;
    protected DropDownList ddlStyle1;
    protected DropDownList ddlTK1;
    protected DropDownList ddlChapter1;
    protected TextBox tbxTestNum1;
    protected Label lblTestCount1;
    protected RangeValidator rangeValidator1;
    protected DropDownList ddlTKClass2;
    protected DropDownList ddlSubject2;
    protected DropDownList ddlStyle2;
    protected DropDownList ddlTK2;
    protected DropDownList ddlChapter2;
    protected TextBox tbxTestNum2;
    protected Label lblTestCount2;
    protected RangeValidator rangeValidator2;
    protected DropDownList ddlTKClass3;
    protected DropDownList ddlSubject3;
    protected DropDownList ddlStyle3;
    protected DropDownList ddlTK3;
    protected DropDownList ddlChapter3;
    protected TextBox tbxTestNum3;
    protected Label lblTestCount3;
    protected RangeValidator rangeValidator3;
    protected DropDownList ddlTKClass4;
    protected DropDownList ddlSubject4;
    protected DropDownList ddlStyle4;
    protected DropDownList ddlTK4;
    protected DropDownList ddlChapter4;
    protected TextBox tbxTestNum4;
    protected Label lblTestCount4;
    protected RangeValidator rangeValidator4;
    protected DropDownList ddlTKClass5;
    protected DropDownList ddlSubject5;
    protected DropDownList ddlStyle5;
    protected DropDownList ddlTK5;
    protected DropDownList ddlChapter5;
    protected TextBox tbxTestNum5;
    protected Label lblTestCount5;
    protected RangeValidator rangeValidator5;
    protected DropDownList ddlTKClass6;
    protected DropDownList ddlSubject6;
    protected DropDownList ddlStyle6;
    protected DropDownList ddlTK6;
    protected DropDownList ddlChapter6;
    protected TextBox tbxTestNum6;
    protected Label lblTestCount6;
    protected RangeValidator rangeValidator6;
    protected DropDownList ddlTKClass7;
    protected DropDownList ddlSubject7;
    protected DropDownList ddlStyle7;
    protected DropDownList ddlTK7;
    protected DropDownList ddlChapter7;
    protected TextBox tbxTestNum7;
    protected Label lblTestCount7;
    protected RangeValidator rangeValidator7;
    protected DropDownList ddlTKClass8;
    protected DropDownList ddlSubject8;
    protected DropDownList ddlStyle8;
    protected DropDownList ddlTK8;
    protected DropDownList ddlChapter8;
    protected TextBox tbxTestNum8;
    protected Label lblTestCount8;
    protected RangeValidator rangeValidator8;
    protected DropDownList ddlTKClass9;
    protected DropDownList ddlSubject9;
    protected DropDownList ddlStyle9;
    protected DropDownList ddlTK9;
    protected DropDownList ddlChapter9;
    protected TextBox tbxTestNum9;
    protected Label lblTestCount9;
    protected RangeValidator rangeValidator9;
    protected DropDownList ddlTKClass10;
    protected DropDownList ddlSubject10;
    protected DropDownList ddlStyle10;
    protected DropDownList ddlTK10;
    protected DropDownList ddlChapter10;
    protected TextBox tbxTestNum10;
    protected Label lblTestCount10;
    protected RangeValidator rangeValidator10;
    protected DropDownList ddlTKClass11;
    protected DropDownList ddlSubject11;
    protected DropDownList ddlStyle11;
    protected DropDownList ddlTK11;
    protected DropDownList ddlChapter11;
    protected TextBox tbxTestNum11;
    protected Label lblTestCount11;
    protected RangeValidator rangeValidator11;
    protected DropDownList ddlTKClass12;
    protected DropDownList ddlSubject12;
    protected DropDownList ddlStyle12;
    protected DropDownList ddlTK12;
    protected DropDownList ddlChapter12;
    protected TextBox tbxTestNum12;
    protected Label lblTestCount12;
    protected RangeValidator rangeValidator12;
    protected DropDownList ddlTKClass13;
    protected DropDownList ddlSubject13;
    protected DropDownList ddlStyle13;
    protected DropDownList ddlTK13;
    protected DropDownList ddlChapter13;
    protected TextBox tbxTestNum13;
    protected Label lblTestCount13;
    protected RangeValidator rangeValidator13;
    protected DropDownList ddlTKClass14;
    protected DropDownList ddlSubject14;
    protected DropDownList ddlStyle14;
    protected DropDownList ddlTK14;
    protected DropDownList ddlChapter14;
    protected TextBox tbxTestNum14;
    protected Label lblTestCount14;
    protected RangeValidator rangeValidator14;
    protected DropDownList ddlTKClass15;
    protected DropDownList ddlSubject15;
    protected DropDownList ddlStyle15;
    protected DropDownList ddlTK15;
    protected DropDownList ddlChapter15;
    protected TextBox tbxTestNum15;
    protected Label lblTestCount15;
    protected RangeValidator rangeValidator15;
    /// <summary>
    /// btnOK is hidden in add mode and Button1 in modi mode, so each mode shows only one of the two
    /// submit controls.
    /// </summary>
    protected Button btnOK;
    protected HtmlInputButton Button1;
    protected Button btnBack;
    protected HtmlForm form1;

    /// <summary>
    /// Holds the reply built in RaiseCallbackEvent until GetCallbackResult hands it back; every
    /// branch of RaiseCallbackEvent assigns it.
    /// </summary>
    private String result;

    /// <summary>
    /// Script expression for a client callback that sends the client variables arg and context and
    /// routes the reply to the client function ReceiveServerData.
    /// </summary>
    public String callback
    {
        get
        {
            return this.Page.ClientScript.GetCallbackEventReference(this, "arg", "ReceiveServerData", "context");
        }
    }

    /// <summary>
    /// Same as callback, but the reply goes to btnReceiveServerData and null is passed as the
    /// context.
    /// </summary>
    public String btnCallback
    {
        get
        {
            return this.Page.ClientScript.GetCallbackEventReference(this, "arg", "btnReceiveServerData", "null");
        }
    }

    /// <summary>
    /// Setup runs only on the first request. Later postbacks and callbacks rely on ViewState for
    /// RandExamLogID, Action, RandExamRangeID and OldTestNum.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        // Called on every request, including postbacks and callbacks, before any of the setup
        // below.
        Admin_CheckLogin.CheckLogin(this);
        if (!IsPostBack)
        {

            #region 获取随机试卷ID，得出试卷名
            // The query key is ExamLogID, but the value is stored as RandExamLogID and every later
            // method reads it from ViewState. A missing key shows a message, and Response.End
            // stops the page here.
            if (Request.QueryString["ExamLogID"] != null)
                this.ViewState["RandExamLogID"] = Request.QueryString["ExamLogID"].ToString().Trim();
            else
            {
                prg.WriteMSG(this.Page, "必须要有RandExamLogID参数！");
                Response.End();
            }

            //得出试卷名
            int examLogID;
            // TryParse turns a non-numeric value into 0 instead of throwing, so the exam is then
            // looked up with ID 0.
            Int32.TryParse(this.ViewState["RandExamLogID"].ToString(), out examLogID);
            String sql = String.Format("SELECT ExamName FROM RandExamLog WHERE RandExamLogID={0}", examLogID);
            DataTable dt = Userdb.CreateDataTable(sql);
            // Only the exam name is taken. A missing exam ends the response, because every row
            // this page writes is keyed by this ID.
            if (dt.Rows.Count > 0)
            {
                lblCption.Text = dt.Rows[0]["ExamName"].ToString();
            }
            else
            {
                prg.WriteMSG(this.Page, String.Format("表RandExamLog中没有RandExamLogID={0}的数据，可能已经被删除，请检查！", this.ViewState["RandExamLogID"].ToString()));
                Response.End();
            }
            #endregion

            // Defaults to add. Only the exact text modi, after lowercasing, switches to edit mode;
            // any other Action value behaves as add.
            this.ViewState["Action"] = "add";
            //若存在动作命令，确定是添加还是修改
            if (Request.QueryString["Action"] != null)
            {
                this.ViewState["Action"] = Request.QueryString["Action"].ToLower();

            }

            if (this.ViewState["Action"].ToString().Trim() == "modi")
            {//修改
                //获取ID
                if (Request.QueryString["RandExamRangeID"] != null)
                {
                    // Editing works on one existing RandExamRange row. Add deletes the row with
                    // this ID before writing the edited values.
                    this.ViewState["RandExamRangeID"] = Request.QueryString["RandExamRangeID"].ToString().Trim();
                }
                else
                {
                    prg.WriteMSG(this.Page, "修改试卷必须要有RandExamRangeID参数！");
                    Response.End();
                }
                //注册回调事件
                DropDownList ddlTKClass = null;
                DropDownList ddlSubject = null;
                DropDownList ddlChapter = null;
                DropDownList ddlTK = null;
                DropDownList ddlStyle = null;
                TextBox tbxTestNum = null;
                // Edit mode uses group 1 only, so only its handler chain is registered. Each
                // handler asks the server for the list one step further down: class, then pool,
                // subject, chapter, style, and finally the available count.
                GetControlsGroup(1, ref tbxTestNum, ref ddlTKClass, ref ddlTK,
                    ref ddlSubject, ref ddlChapter, ref ddlStyle);
                ddlTKClass.Attributes.Add("onchange", "CallServer('TK', '1' , ddlTK1)");
                ddlTK.Attributes.Add("onchange", "CallServer('Subject', '1' , ddlSubject1)");
                ddlSubject.Attributes.Add("onchange", "CallServer('Chapter', '1' , ddlChapter1)");
                ddlChapter.Attributes.Add("onchange", "CallServer('Style', '1' , ddlStyle1)");
                ddlStyle.Attributes.Add("onchange", "CallServer('TestNum', '1' , lblTestCount1)");

                //添加下拉列表框的值
                String Action;			//值为"add" 或 "modi"
                // With modi, the Add*Items methods fill the group-1 dropdowns directly instead of
                // returning text. Each call reads the value now selected in the list filled just
                // before it, which is the first item because nothing has been chosen yet.
                Action = "modi";
                //添加测试类型信息
                AddTKClassItems(Action);
                //添加测试题库列表
                int TKClassID = int.Parse(ddlTKClass1.SelectedValue);
                // ddlTKClass1 starts with its -1 entry, so AddTKItems(-1, ...) lists every pool
                // regardless of class.
                AddTKItems(TKClassID, Action);
                //添加测试科目的下拉列表
                int TKID = int.Parse(ddlTK1.SelectedValue);
                AddSubjectItems(TKID, Action);
                int Sbjid = int.Parse(ddlSubject1.SelectedValue);
                AddChapterItems(Sbjid, TKID, Action);
                //绑定以章节ID为参数的题型列表
                int CptID = int.Parse(ddlChapter1.SelectedValue);
                AddStyleItems(CptID, Sbjid, TKID, Action);
                // The validator's maximum is computed from these default first-item selections,
                // before ShowData replaces them with the stored row. In modi mode GetTestCount
                // returns the full count without subtracting what the exam already uses.
                int Styleid = int.Parse(ddlStyle1.SelectedValue);
                //显示该题型的总题量
                rangeValidator1.MaximumValue = GetTestCount(TKID, Sbjid, CptID, Styleid);

                //在标题栏加上修改二字
                lblCption.Text += "  试题修改";
                //显示数据
                ShowData(int.Parse(this.ViewState["RandExamRangeID"].ToString()));

                // Hidden in edit mode, where btnOK posts back to SaveModi. The batch 'button'
                // callback also returns at once in modi mode.
                Button1.Style.Add("display", "none");
                this.ltrAction.Text = "var action = 'modi'";
            }
            else
            {//添加
                //注册回调事件
                DropDownList ddlTKClass = null;
                DropDownList ddlSubject = null;
                DropDownList ddlChapter = null;
                DropDownList ddlTK = null;
                DropDownList ddlStyle = null;
                TextBox tbxTestNum = null;
                // Wires all fifteen groups with the same handlers; only the group number and the
                // target control's name differ. For i = 3, the class list gets CallServer('TK',
                // '3' , ddlTK3).
                for (Int32 i = 1; i <= 15; i++)
                {
                    //获得控件组
                    GetControlsGroup(i, ref tbxTestNum, ref ddlTKClass, ref ddlTK,
                        ref ddlSubject, ref ddlChapter, ref ddlStyle);
                    ddlTKClass.Attributes.Add("onchange", "CallServer('TK', '" + i.ToString() + "' , ddlTK" + i.ToString() + ")");
                    ddlTK.Attributes.Add("onchange", "CallServer('Subject', '" + i.ToString() + "' , ddlSubject" + i.ToString() + ")");
                    ddlSubject.Attributes.Add("onchange", "CallServer('Chapter', '" + i.ToString() + "' , ddlChapter" + i.ToString() + ")");
                    ddlChapter.Attributes.Add("onchange", "CallServer('Style', '" + i.ToString() + "' , ddlStyle" + i.ToString() + ")");
                    ddlStyle.Attributes.Add("onchange", "CallServer('TestNum', '" + i.ToString() + "' , lblTestCount" + i.ToString() + ")");

                    // Typing in a count box calls ShowNextGroup with that box's ID and its group
                    // number.
                    tbxTestNum.Attributes.Add("onkeyup", "ShowNextGroup('tbxTestNum" + i.ToString() + "' , " + i.ToString() + ")");
                }

                lblCption.Text += "试题添加";
                // Add mode submits through callbacks, so the postback button is hidden.
                btnOK.Style.Add("display", "none");
                this.ltrAction.Text = "var action = 'add'";
            }

        }

    }


    #region 回调事件函数 添加科目列表使用
    void ICallbackEventHandler.RaiseCallbackEvent(String eventArguent)
    {
        // The argument is '#'-separated and its first field names the event. For dropdown events
        // the second field is the group number, echoed back so the client knows which group to
        // update. The remaining fields are IDs in the order TKID, Sbjid, Cptid, Styleid; for TK
        // the third field holds the class ID instead. Replies take the form event#group#items.
        String[] array = eventArguent.Split('#');
        string eventName = array[0];

        // For 'button', each field after the first is one group, written as
        // TKID@Sbjid@Cptid@Styleid@TestNum@label. int.Parse throws on a malformed number.
        if (eventName == "button")
        {
            //添加多组试题
            result = "OK";
            string allMSG = "";
            int RandExamLogID = int.Parse(this.ViewState["RandExamLogID"].ToString());
            string Action = this.ViewState["Action"].ToString().Trim();
            // Batch add is refused in edit mode, and the reply stays OK.
            if (Action == "modi")
            {//只有添加才可以批量添加
                return;
            }

            // Collects groups for which Add returned an empty string. Add returns empty both when
            // it skips a count of 0 or less and when it writes the row, so both kinds land here
            // and are reported together with the success wording.
            string 空试题列表 = "";
            for (int i = 1; i < array.Length; i++)
            {
                String[] strs = array[i].Split('@');
                int TKID = int.Parse(strs[0]);
                int Sbjid = int.Parse(strs[1]);
                int Cptid = int.Parse(strs[2]);
                int Styleid = int.Parse(strs[3]);
                int TestNum = int.Parse(strs[4]);
                String msg = strs[5];

                // Each Add call re-reads the exam total, so rows written by earlier groups in this
                // loop count toward the 500 cap for later ones.
                String Result = Add(RandExamLogID, TKID, Sbjid, Cptid, Styleid, TestNum);
                if (Result == "")
                {
                    空试题列表 += "第 " + msg + " 组，";
                }
                else
                {
                    allMSG += "第 " + msg + " 组，" + Result;
                }
            }
            // The reply always starts with add#, followed by the message. Example: if groups 1 and
            // 2 return empty and group 3 fails, the text lists 1 and 2 with the success wording,
            // then a newline, then group 3 with its failure reason.
            result = "add";
            // Every group goes into one of the two lists, so both are empty only when no group
            // follows 'button'. The reply then asks for a count.
            if (allMSG == "" && 空试题列表 == "")
            {
                result += "#请输入题量！";
                return;
            }
            if (空试题列表 != "")
            {
                result = result + "#" + 空试题列表 + "添加成功。\n" + allMSG;
                return;
            }
            result = result + "#" + allMSG;
            return;
        }

        //添加某科目列表
        int i1 = Int32.Parse(array[1]);
        // The group number is parsed before the switch, so every non-button event needs a numeric
        // second field, even an event with an unknown name.
        switch (eventName)
        {
            case "TKClass":
                result = "TKClass#" + i1 + "#" + AddTKClassItems("");
                break;
            case "TK":
                // TK: the third field is the class ID, where -1 means no class filter.
                result = "TK#" + i1 + "#" + AddTKItems(Int32.Parse(array[2]), "");
                break;
            case "Subject":
                // Subject: the third field is the pool ID.
                result = "Subject#" + i1 + "#" + AddSubjectItems(Int32.Parse(array[2]), "");
                break;
            case "Chapter":
                // Chapter: the fields arrive as TKID then Sbjid, but AddChapterItems takes Sbjid
                // first, hence the swapped indexes.
                result = "Chapter#" + i1 + "#" + AddChapterItems(Int32.Parse(array[3]), Int32.Parse(array[2]), "");
                break;
            case "Style":
                // Style: 'Style#3#5#-1#-1' calls AddStyleItems(-1, -1, 5, "") and replies
                // 'Style#3#' followed by the style list for all subjects and chapters of pool 5.
                result = "Style#" + i1 + "#" + AddStyleItems(Int32.Parse(array[4]), Int32.Parse(array[3]), Int32.Parse(array[2]), "");
                break;
            case "TestNum":
                // TestNum: the fields TKID, Sbjid, Cptid, Styleid match GetTestCount's parameter
                // order, and the reply carries the available count as text.
                string tm = GetTestCount(Int32.Parse(array[2]), Int32.Parse(array[3]), Int32.Parse(array[4]), Int32.Parse(array[5]));
                result = "TestNum#" + i1 + "#" + tm;
                break;
            default:
                // An unknown event gets an empty reply.
                result = "";
                break;
        }
    }

    String ICallbackEventHandler.GetCallbackResult()
    {
        // Returns whatever RaiseCallbackEvent stored during the same request.
        return result;
    }

    /// <summary>
    /// 获取控件组
    /// </summary>
    private void GetControlsGroup(Int32 tabIndex, ref TextBox tbxTestNum,
        ref DropDownList ddlTKClass, ref DropDownList ddlTK,
        ref DropDownList ddlSubject, ref DropDownList ddlChapter,
        ref DropDownList ddlStyle)
    {
        // Fills the ref parameters with the count box and five dropdowns of group 1 to 15; the
        // label and validator of the group are not returned.
        if (tabIndex == 1)
        {
            tbxTestNum = tbxTestNum1;
            ddlTKClass = ddlTKClass1;
            ddlTK = ddlTK1;
            ddlSubject = ddlSubject1;
            ddlChapter = ddlChapter1;
            ddlStyle = ddlStyle1;
        }
        else if (tabIndex == 2)
        {
            tbxTestNum = tbxTestNum2;
            ddlTKClass = ddlTKClass2;
            ddlTK = ddlTK2;
            ddlSubject = ddlSubject2;
            ddlChapter = ddlChapter2;
            ddlStyle = ddlStyle2;
        }
        else if (tabIndex == 3)
        {
            tbxTestNum = tbxTestNum3;
            ddlTKClass = ddlTKClass3;
            ddlTK = ddlTK3;
            ddlSubject = ddlSubject3;
            ddlChapter = ddlChapter3;
            ddlStyle = ddlStyle3;
        }
        else if (tabIndex == 4)
        {
            tbxTestNum = tbxTestNum4;
            ddlTKClass = ddlTKClass4;
            ddlTK = ddlTK4;
            ddlSubject = ddlSubject4;
            ddlChapter = ddlChapter4;
            ddlStyle = ddlStyle4;
        }
        else if (tabIndex == 5)
        {
            tbxTestNum = tbxTestNum5;
            ddlTKClass = ddlTKClass5;
            ddlTK = ddlTK5;
            ddlSubject = ddlSubject5;
            ddlChapter = ddlChapter5;
            ddlStyle = ddlStyle5;
        }
        else if (tabIndex == 6)
        {
            tbxTestNum = tbxTestNum6;
            ddlTKClass = ddlTKClass6;
            ddlTK = ddlTK6;
            ddlSubject = ddlSubject6;
            ddlChapter = ddlChapter6;
            ddlStyle = ddlStyle6;
        }
        else if (tabIndex == 7)
        {
            tbxTestNum = tbxTestNum7;
            ddlTKClass = ddlTKClass7;
            ddlTK = ddlTK7;
            ddlSubject = ddlSubject7;
            ddlChapter = ddlChapter7;
            ddlStyle = ddlStyle7;
        }
        else if (tabIndex == 8)
        {
            tbxTestNum = tbxTestNum8;
            ddlTKClass = ddlTKClass8;
            ddlTK = ddlTK8;
            ddlSubject = ddlSubject8;
            ddlChapter = ddlChapter8;
            ddlStyle = ddlStyle8;
        }
        else if (tabIndex == 9)
        {
            tbxTestNum = tbxTestNum9;
            ddlTKClass = ddlTKClass9;
            ddlTK = ddlTK9;
            ddlSubject = ddlSubject9;
            ddlChapter = ddlChapter9;
            ddlStyle = ddlStyle9;
        }
        else if (tabIndex == 10)
        {
            tbxTestNum = tbxTestNum10;
            ddlTKClass = ddlTKClass10;
            ddlTK = ddlTK10;
            ddlSubject = ddlSubject10;
            ddlChapter = ddlChapter10;
            ddlStyle = ddlStyle10;
        }
        else if (tabIndex == 11)
        {
            tbxTestNum = tbxTestNum11;
            ddlTKClass = ddlTKClass11;
            ddlTK = ddlTK11;
            ddlSubject = ddlSubject11;
            ddlChapter = ddlChapter11;
            ddlStyle = ddlStyle11;
        }
        else if (tabIndex == 12)
        {
            tbxTestNum = tbxTestNum12;
            ddlTKClass = ddlTKClass12;
            ddlTK = ddlTK12;
            ddlSubject = ddlSubject12;
            ddlChapter = ddlChapter12;
            ddlStyle = ddlStyle12;
        }
        else if (tabIndex == 13)
        {
            tbxTestNum = tbxTestNum13;
            ddlTKClass = ddlTKClass13;
            ddlTK = ddlTK13;
            ddlSubject = ddlSubject13;
            ddlChapter = ddlChapter13;
            ddlStyle = ddlStyle13;
        }
        else if (tabIndex == 14)
        {
            tbxTestNum = tbxTestNum14;
            ddlTKClass = ddlTKClass14;
            ddlTK = ddlTK14;
            ddlSubject = ddlSubject14;
            ddlChapter = ddlChapter14;
            ddlStyle = ddlStyle14;
        }
        else if (tabIndex == 15)
        {
            tbxTestNum = tbxTestNum15;
            ddlTKClass = ddlTKClass15;
            ddlTK = ddlTK15;
            ddlSubject = ddlSubject15;
            ddlChapter = ddlChapter15;
            ddlStyle = ddlStyle15;
        }
        else
        {
            // Any other number shows a message and ends the response, so the ref variables are
            // never assigned.
            prg.ShowMSG(this.Page, "只支持15组");
            Response.End();
            return;
        }
    }

    /// <summary>
    /// 添加测试类型选项
    /// </summary>
    /// <param name="Action">页面动作</param>
    private string AddTKClassItems(string Action)
    {

        // Pattern shared by the Add*Items methods: with Action 'modi' each row becomes a ListItem
        // in the group-1 dropdown, otherwise it is appended as text@value. Pairs are joined with
        // ';' and the last ';' is cut off. Here the string is still built in modi mode, but
        // Page_Load ignores it.
        String items = "";
        if (Action == "modi")
        {
            // -1 stands for all classes; AddTKItems drops the class filter when it receives -1.
            ddlTKClass1.Items.Add(new ListItem("全部题库", "-1"));
        }
        //获取选项条目
        String sql = "SELECT TKClassID,Class FROM TKClass ORDER BY Sortid";
        DataTable dt = Userdb.CreateDataTable(sql);
        // This all entry always comes first, so the class list is never empty and needs no -2
        // fallback.
        items = "全部题库@-1;";
        foreach (DataRow dr in dt.Rows)
        {
            string TKClassID = dr["TKClassID"].ToString();
            string Class = dr["Class"].ToString();
            if (Action == "modi")
            {//添加到列表中
                ddlTKClass1.Items.Add(new ListItem(Class, TKClassID));
            }
            else
            {//添加到Items字符串中
                items += Class + "@" + TKClassID + ";";
            }
        }
        if (items != "")
        {//去除最后一个分号
            items = items.Substring(0, items.Length - 1);
        }
        return items;
    }

    /// <summary>
    /// Lists the pools of one class, or every pool when TKClassID is -1. Unlike the other lists it
    /// has no all entry. When no pool matches, a single entry with value -2 is used, which
    /// GetTestCount treats as nothing available.
    /// </summary>
    private string AddTKItems(Int32 TKClassID, String Action)
    {

        String items = "";
        string sql;
        if (TKClassID == -1)
        {
            sql = "SELECT TKID,TKName,Sortid FROM TK ORDER BY Sortid";
        }
        else
        {
            sql = "SELECT TKID,TKName,Sortid FROM TK WHERE TKClassID={0} ORDER BY Sortid";
            sql = String.Format(sql, TKClassID);
        }
        DataTable dt = Userdb.CreateDataTable(sql);
        if (dt.Rows.Count > 0)
        {
            //获取选项条目
            foreach (DataRow dr in dt.Rows)
            {
                string TKID = dr["TKID"].ToString();
                string TKName = dr["TKName"].ToString();
                if (Action == "modi")
                {//添加到列表中
                    ddlTK1.Items.Add(new ListItem(TKName, TKID));
                }
                else//添加到Items字符串中
                {
                    items += TKName + "@" + TKID + ";";
                }
            }
            if (items != "") items = items.Substring(0, items.Length - 1);
        }
        else
        {
            if (Action == "modi")
            {
                ddlTK1.Items.Add(new ListItem("无题库", "-2"));
            }
            else
            {//添加到Items字符串中
                items = "无题库@-2";
            }
        }
        return items;
    }


    /// <summary>
    /// 添加科目的下拉列表
    /// </summary>
    /// <param name="TKID">题库号</param>
    /// <param name="Action">页面动作</param>
    private string AddSubjectItems(Int32 TKID, String Action)
    {
        // TKID does not appear in the query text; it is passed to db.CreateDataTable alongside the
        // query, as in every lookup here against pool data. In modi mode the -1 entry is added
        // before the query, so an empty result leaves both -1 and -2 in the list. In text mode -1
        // is included only when rows exist.
        String items = "";

        if (Action == "modi")
        {
            ddlSubject1.Items.Add(new ListItem("全部科目", "-1"));
        }

        //获取选项条目
        String sql = "SELECT Sbjid, Subject FROM Subject ORDER BY Sortid";
        DataTable dt = db.CreateDataTable(sql, TKID);
        if (dt.Rows.Count > 0)
        {
            items = "全部科目@-1;";
            foreach (DataRow dr in dt.Rows)
            {
                string Subject = dr["Subject"].ToString();
                string Sbjid = dr["Sbjid"].ToString();
                if (Action == "modi")
                {//添加到列表中
                    ddlSubject1.Items.Add(new ListItem(Subject, Sbjid));
                }
                else
                {//添加到Items字符串中
                    items += Subject + "@" + Sbjid + ";";
                }
            }
            if (items != "")
            {//去除最后一个分号
                items = items.Substring(0, items.Length - 1);
            }
        }
        else
        {
            if (Action == "modi")
            {
                ddlSubject1.Items.Add(new ListItem("无科目", "-2"));
            }
            else
            {//添加到Items字符串中
                items = "无科目@-2";
            }
        }
        return items;

    }

    /// <summary>
    /// 添加章节的下拉列表
    /// </summary>
    /// <param name="Sbjid">科目号</param>
    /// <param name="TKID">题库号</param>
    /// <param name="Action">页面动作</param>
    private string AddChapterItems(Int32 Sbjid, Int32 TKID, String Action)
    {
        // Sbjid -1 lists the chapters of every subject; any other value lists only that subject's
        // chapters. The -1 and -2 entries follow the same rules as in AddSubjectItems.
        String items = "";

        if (Action == "modi")
        {
            ddlChapter1.Items.Add(new ListItem("全部章节", "-1"));
        }

        //获取选项条目
        String sql;
        if (Sbjid == -1)
        {
            sql = "SELECT CptID, Chapter FROM Chapter ORDER BY Sortid";
        }
        else
        {
            sql = "SELECT CptID, Chapter FROM Chapter WHERE SbjID={0} ORDER BY Sortid";
            sql = String.Format(sql, Sbjid);
        }

        DataTable dt = db.CreateDataTable(sql, TKID);
        if (dt.Rows.Count > 0)
        {
            items = "全部章节@-1;";
            foreach (DataRow dr in dt.Rows)
            {
                string chapter = dr["Chapter"].ToString();
                string Cptid = dr["CptID"].ToString();
                if (Action == "modi")
                {//添加到列表中
                    ddlChapter1.Items.Add(new ListItem(chapter, Cptid));
                }
                else
                {//添加到Items字符串中
                    items += chapter + "@" + Cptid + ";";
                }
            }
            if (items != "")
            {//去除最后一个分号
                items = items.Substring(0, items.Length - 1);
            }
        }
        else
        {
            if (Action == "modi")
            {
                ddlChapter1.Items.Add(new ListItem("无章节", "-2"));
            }
            else
            {//添加到Items字符串中
                items = "无章节@-2";
            }
        }
        return items;
    }

    /// <summary>
    /// 添加题型的下拉列表
    /// </summary>
    /// <param name="Cptid">章节号</param>
    /// <param name="Sbjid">科目号</param>
    /// <param name="TKID">题库号</param>
    /// <param name="Action">页面动作</param>
    private string AddStyleItems(Int32 Cptid, Int32 Sbjid, Int32 TKID, String Action)
    {

        // Styles are taken from questions present in AllTest, so a style without questions is not
        // offered, and types A3TEST and BTEST are always excluded. There is no all entry, and Add
        // rejects any negative Styleid.
        String items = "";

        string sql;
        // Three filter shapes: with both IDs -1 every chapter is searched; with only Cptid -1 the
        // search is limited to chapters of Sbjid; any concrete Cptid filters by that chapter alone
        // and ignores Sbjid.
        if (Sbjid == -1 && Cptid == -1)
        {
            sql = "SELECT DISTINCT B.StyleID,B.Style FROM AllTest A,Style B,Chapter C " +
                      "WHERE A.StyleID=B.StyleID AND A.CptID=C.CptID AND B.Type NOT IN ('A3TEST','BTEST') ORDER BY B.SortID,B.StyleID";
        }
        else if (Cptid == -1)
        {
            sql = "SELECT DISTINCT B.StyleID,B.Style FROM AllTest A,Style B,Chapter C " +
                      "WHERE A.StyleID=B.StyleID AND A.CptID=C.CptID AND C.Sbjid={0} AND B.Type NOT IN ('A3TEST','BTEST') ORDER BY B.SortID,B.StyleID";
            sql = String.Format(sql, Sbjid);
        }
        else
        {
            sql = "SELECT DISTINCT B.StyleID,B.Style FROM AllTest A,Style B " +
                        "WHERE A.StyleID=B.StyleID AND A.CptID={0} AND B.Type NOT IN ('A3TEST','BTEST') ORDER BY B.SortID,B.StyleID";
            sql = String.Format(sql, Cptid);
        }
        DataTable dt = db.CreateDataTable(sql, TKID);
        if (dt.Rows.Count > 0)
        {
            foreach (DataRow dr in dt.Rows)
            {
                string style = dr["Style"].ToString();
                string StyleID = dr["StyleID"].ToString();
                if (Action == "modi")
                {//添加到列表中
                    ddlStyle1.Items.Add(new ListItem(style, StyleID));
                }
                else
                {//添加到Items字符串中
                    items += style + "@" + StyleID + ";";
                }
            }
            if (items != "")
            {//去除最后一个分号
                items = items.Substring(0, items.Length - 1);
            }
        }
        else
        {
            // An empty result gives a single -2 entry in either mode. Add rejects it as no style,
            // and GetTestCount counts it as 0.
            if (Action == "modi")
            {
                ddlStyle1.Items.Add(new ListItem("无章节", "-2"));
            }
            else
            {//添加到Items字符串中
                items = "无@-2";
            }
        }
        return items;
    }

    /// <summary>
    /// Reads a style's per-question score from the pool's Style table, or 0 when the style is not
    /// found. Double.Parse throws if the stored value is empty or not numeric.
    /// </summary>
    private Double GetStyleScore(Int32 TKID, Int32 Styleid)
    {
        double Score = 0;
        string sql = "SELECT Score FROM Style WHERE Styleid=" + Styleid.ToString();
        DataTable dt = db.CreateDataTable(sql, TKID);
        if (dt.Rows.Count > 0)
        {
            Score = Double.Parse(dt.Rows[0][0].ToString());
        }
        return Score;
    }

    #endregion


    /// <summary>
    /// Puts one stored range row back into group 1. Each dependent list is cleared and refilled for
    /// the stored parent before its value is selected, because Page_Load already filled it from the
    /// default selections and adding again would duplicate entries. Setting SelectedValue to a
    /// value that is not in the list throws, so this order matters. ddlTK1 was already filled with
    /// every pool, so it is selected directly, and the class list stays on its first entry.
    /// </summary>
    private void ShowData(int RandExamRangeID)
    {
        String sql = "SELECT Sbjid,Styleid,TestNum,Cptid,TKID,Score FROM RandExamRange WHERE RandExamRangeID={0}";
        sql = String.Format(sql, RandExamRangeID);
        DataTable dt = Userdb.CreateDataTable(sql);
        if (dt.Rows.Count > 0)
        {
            int TKID = int.Parse(dt.Rows[0]["TKID"].ToString().Trim());
            ddlTK1.SelectedValue = TKID.ToString();
            ddlSubject1.Items.Clear();
            AddSubjectItems(TKID, "modi");
            int Sbjid = int.Parse(dt.Rows[0]["Sbjid"].ToString().Trim());
            ddlSubject1.SelectedValue = Sbjid.ToString();
            ddlChapter1.Items.Clear();
            AddChapterItems(Sbjid, TKID, "modi");
            int CptID = int.Parse(dt.Rows[0]["Cptid"].ToString().Trim());
            ddlChapter1.SelectedValue = CptID.ToString();
            ddlStyle1.Items.Clear();
            AddStyleItems(CptID, Sbjid, TKID, "modi");
            int StyleID = int.Parse(dt.Rows[0]["Styleid"].ToString().Trim());
            ddlStyle1.SelectedValue = StyleID.ToString();

            // OldTestNum, saved just below, is the count this row held before editing. SaveModi
            // and Add subtract it from the exam total so the row is not counted twice.
            tbxTestNum1.Text = dt.Rows[0]["TestNum"].ToString().Trim();
            // The label shows the full matching count in brackets, for example (40); nothing is
            // subtracted in modi mode.
            lblTestCount1.Text = "(" + GetTestCount(TKID, Sbjid, CptID, StyleID) + ")";

            //设置状态
            this.ViewState["OldTestNum"] = tbxTestNum1.Text;
        }
        else
        {
            // If the row no longer exists, the page throws instead of showing a message.
            throw new Exception(String.Format("RandExamRange表中没有RandExamRangeID={0}的数据，可能已经被其他管理员删除，请检查！", RandExamRangeID));
        }
    }

    /// <summary>
    /// 获取题量
    /// </summary>
    private string GetTestCount(Int32 TKID, Int32 Sbjid, Int32 Cptid, Int32 Styleid)
    {
        // Returns, as text, how many questions of a style are still free for this exam; any -2
        // placeholder means there is nothing to count. Example in add mode: with 40 matching
        // questions and an identical range row already using 15, the result is '25'; if 50 are
        // already used, the result is '0'.
        if (TKID == -2 || Sbjid == -2 || Cptid == -2 || Styleid == -2)
        {
            return "0";
        }

        string sql;
        // Same three filter shapes as AddStyleItems: the whole pool, one subject's chapters, or
        // one chapter.
        if (Sbjid == -1 && Cptid == -1)
        {
            sql = "SELECT DISTINCT COUNT(*) FROM AllTest A,Chapter B WHERE A.CptID=B.CptID AND A.Styleid={0}";
            sql = String.Format(sql, Styleid);
        }
        else if (Cptid == -1)
        {
            sql = "SELECT DISTINCT COUNT(*) FROM AllTest A,Chapter B WHERE A.CptID=B.CptID AND A.Styleid={0} AND B.Sbjid={1} ";
            sql = String.Format(sql, Styleid, Sbjid);
        }
        else
        {
            sql = "SELECT DISTINCT COUNT(*) FROM AllTest WHERE Styleid={0} AND Cptid={1} ";
            sql = String.Format(sql, Styleid, Cptid);
        }
        DataTable dt = db.CreateDataTable(sql, TKID);
        // COUNT(*) always yields one row, so row 0 is read without a check.
        int Count = Int32.Parse(dt.Rows[0][0].ToString());
        if (Count > 0)
        {
            // In edit mode the raw count is returned, and nothing is subtracted.
            if (this.ViewState["Action"].ToString().Trim() == "modi")
            { //修改添加时不减去已有的
                return Count.ToString();
            }
            // Only a range row with exactly the same five keys is subtracted; rows that use -1 for
            // subject or chapter are not.
            int RandExamLogID = Int32.Parse(this.ViewState["RandExamLogID"].ToString());
            int iTestNum = GeTestNum(RandExamLogID, Sbjid, Styleid, Cptid, TKID);
            Count -= iTestNum;
            if (Count <= 0)
            {
                return "0";
            }
            return Count.ToString();
        }
        return "0";
    }

    /// <summary>
    /// 得到测试题量, 没有返回0
    /// </summary>
    protected Int32 GeTestNum(Int32 RandExamLogID, Int32 Sbjid, Int32 Styleid, Int32 Cptid, Int32 TKID)
    {
        // Returns the TestNum of the first range row that matches all five keys exactly, or 0 when
        // no row matches or the value is empty.
        Int32 num = 0;
        String sql = "SELECT TestNum FROM RandExamRange WHERE RandExamLogID={0} AND Sbjid={1} AND Styleid={2} AND Cptid={3} AND TKID={4}";
        sql = String.Format(sql, RandExamLogID, Sbjid, Styleid, Cptid, TKID);
        DataTable dt = Userdb.CreateDataTable(sql);
        if (dt.Rows.Count > 0)
        {
            string strNum = dt.Rows[0][0].ToString().Trim();
            if (strNum != "")
            {
                num = Int32.Parse(strNum);
            }
        }
        return num;
    }

    /// <summary>
    /// 保存修改
    /// </summary>
    private void SaveModi(int RandExamRangeID, int RandExamLogID)
    {
        //试题总量是否超过500题
        int AllNum = GetAllTestNum(RandExamLogID);
        // Cap check example: with an exam total of 480 and an old count of 20 for this row, a new
        // count of 35 gives 495 and passes, while 45 gives 505 and is refused with a message.
        // int.Parse throws if the text box does not hold a whole number.
        int OldNum = int.Parse(this.ViewState["OldTestNum"].ToString());
        AllNum = AllNum + int.Parse(tbxTestNum1.Text) - OldNum;
        if (AllNum > 500)
        {
            prg.ShowMSG(this.Page, "添加试题失败，试卷的最大试题量不能超过500题！");
            return;
        }

        // These values come from group 1's current selections, which may have changed since
        // ShowData filled them.
        int TKClassID = int.Parse(ddlTKClass1.SelectedValue);
        int TKID = int.Parse(ddlTK1.SelectedValue);
        int Sbjid = int.Parse(ddlSubject1.SelectedValue);
        int Cptid = int.Parse(ddlChapter1.SelectedValue);
        int Styleid = int.Parse(ddlStyle1.SelectedValue);
        int TestNum = int.Parse(tbxTestNum1.Text);

        // Add repeats the cap check, again subtracting OldTestNum from ViewState, then deletes the
        // edited row and writes the new values.
        string Result = Add(RandExamLogID, TKID, Sbjid, Cptid, Styleid, TestNum);
        if (Result == "")
        {
            prg.ShowMSG(this.Page, "修改成功！");
            Response.Redirect(String.Format("Admin_RandExamLog_Test.aspx?RandExamLogID={0}", this.ViewState["RandExamLogID"].ToString()));
        }
        else
        {
            // Add's failure messages end with a punctuation mark followed by '\n'; cutting two
            // characters removes both before the message is shown.
            Result = Result.Substring(0, Result.Length - 2);
            prg.ShowMSG(this.Page, Result);
        }
    }

    /// <summary>
    /// Validates and writes one range row. Returns an empty string on success or when the group is
    /// skipped; otherwise returns a message that starts with the failure-reason prefix and ends in
    /// '\n'. The order is: skip non-positive counts, reject negative style IDs, check the 500 cap,
    /// check for all-versus-specific conflicts, then merge into or insert the row.
    /// </summary>
    private string Add(Int32 RandExamLogID, Int32 TKID, Int32 Sbjid, Int32 Cptid, Int32 Styleid, Int32 TestNum)
    {

        String msg = "";
        // A count of 0 or less marks an unfilled group, which yields no message in the batch
        // reply.
        if (TestNum <= 0)
        {
            return "";
        }
        // Covers the -2 placeholder that comes from an empty style list.
        if (Styleid < 0)
        {
            msg = "失败原因：无题型。\n";
            return msg;
        }

        //试题总量是否超过500题
        int AllNum = GetAllTestNum(RandExamLogID);
        AllNum += TestNum;
        // OldTestNum is set only in edit mode by ShowData; subtracting it keeps the row being
        // replaced from being counted twice.
        if (this.ViewState["OldTestNum"] != null)
        {
            AllNum -= int.Parse(this.ViewState["OldTestNum"].ToString());
        }
        if (AllNum > 500)
        {
            msg = "失败原因：试卷的最大试题量不能超过500题！后面的组也不再操作。\n";
            return msg;
        }

        String sql;
        // Conflict rules, all within the same exam, style and pool: an all-subjects row cannot
        // coexist with any single-subject row, and within one subject scope an all-chapters row
        // cannot coexist with any single-chapter row. Only the first conflicting row is named in
        // the message.
        if (Sbjid == -1)
        {//全部科目

            // TKID is appended before String.Format runs. As an integer it contains no braces, so
            // the format string still holds only {0} and {1}.
            sql = "SELECT Sbjid,TestNum FROM RandExamRange WHERE RandExamLogID={0} AND Styleid={1} AND Sbjid<>-1 AND TKID=";
            sql += TKID;
            sql = String.Format(sql, RandExamLogID, Styleid);
            DataTable dt = Userdb.CreateDataTable(sql);
            if (dt.Rows.Count > 0)
            {
                string Subject = "某一科目";
                Subject = GetSubject(TKID, (int.Parse(dt.Rows[0]["Sbjid"].ToString())));
                string Message = String.Format("已经添加了科目“{0}”的试题，不能再添加此科目的全部科目的试题，请检查！", Subject);
                msg = "失败原因：" + Message + "\n";
                return msg;
            }

            if (Cptid == -1)
            {//全部章节
                // All chapters under all subjects conflicts with any all-subjects row that names a
                // specific chapter.
                sql = "SELECT Cptid,TestNum FROM RandExamRange WHERE RandExamLogID={0} AND Styleid={1} AND Sbjid=-1 AND Cptid<>-1 AND TKID=";
                sql += TKID;
                sql = String.Format(sql, RandExamLogID, Styleid);
                DataTable dt2 = Userdb.CreateDataTable(sql);
                if (dt2.Rows.Count > 0)
                {
                    string chapter = "某一章节";
                    chapter = GetChapter(TKID, (int.Parse(dt2.Rows[0]["Cptid"].ToString())));
                    string Message = String.Format("已经添加了全部科目的“{0}”章节试题，不能再添加全部科目的全部章节的试题，请检查！", chapter);
                    msg = "失败原因：" + Message + "\n";
                    return msg;
                }
            }
            else
            {
                // A specific chapter under all subjects conflicts with an existing row for all
                // subjects and all chapters.
                sql = "SELECT TestNum FROM RandExamRange WHERE RandExamLogID={0} AND Styleid={1} AND Sbjid=-1 AND Cptid=-1 AND TKID=";
                sql += TKID;
                sql = String.Format(sql, RandExamLogID, Styleid);
                DataTable dt3 = Userdb.CreateDataTable(sql);
                if (dt3.Rows.Count > 0)
                {
                    string chapter = "";
                    chapter = GetChapter(TKID, Cptid);
                    string Message = String.Format("已经添加了全部科目下全部章节的试题，不能再添加全部科目的章节“{0}”的试题，请检查！", chapter);
                    msg = "失败原因：" + Message + "\n";
                    return msg;
                }
            }
        }
        else
        {//非全部科目
            // A specific subject conflicts with any all-subjects row, whatever its chapter.
            sql = "SELECT TestNum FROM RandExamRange WHERE RandExamLogID={0} AND Styleid={1} AND Sbjid=-1 AND TKID=";
            sql += TKID;
            sql = String.Format(sql, RandExamLogID, Styleid);
            DataTable dt = Userdb.CreateDataTable(sql);
            if (dt.Rows.Count > 0)
            {
                string Subject = GetSubject(TKID, Sbjid);
                string Message = String.Format("已经添加了全部科目的试题，不能再添加科目“{0}”的试题，请检查！", Subject);
                msg = "失败原因：" + Message + "\n";
                return msg;
            }

            if (Cptid == -1)
            {//全部章节
                // All chapters of this subject conflicts with any single-chapter row of the same
                // subject.
                sql = "SELECT Cptid,TestNum FROM RandExamRange WHERE RandExamLogID={0} AND Sbjid={1} AND Styleid={2} AND Cptid<>-1 AND TKID=";
                sql += TKID;
                sql = String.Format(sql, RandExamLogID, Sbjid, Styleid);
                DataTable dt2 = Userdb.CreateDataTable(sql);
                if (dt2.Rows.Count > 0)
                {
                    string Subject = GetSubject(TKID, Sbjid);
                    string chapter = "某一章节";
                    chapter = GetChapter(TKID, (int.Parse(dt2.Rows[0]["Cptid"].ToString())));

                    string Message = String.Format("已经添加了科目“{0}”的“{1}”章节试题，不能再添加此科目的全部章节的试题，请检查！", Subject, chapter);
                    msg = "失败原因：" + Message + "\n";
                    return msg;
                }
            }
            else
            {
                // One chapter of this subject conflicts with that subject's all-chapters row.
                sql = "SELECT TestNum FROM RandExamRange WHERE RandExamLogID={0} AND Sbjid={1} AND Styleid={2} AND Cptid=-1 AND TKID=";
                sql += TKID;
                sql = String.Format(sql, RandExamLogID, Sbjid, Styleid);
                DataTable dt3 = Userdb.CreateDataTable(sql);
                if (dt3.Rows.Count > 0)
                {
                    string Subject = "";
                    Subject = GetSubject(TKID, Sbjid);
                    string chapter = "";
                    chapter = GetChapter(TKID, Cptid);
                    string Message = String.Format("已经添加了科目“{0}”的试题，不能再添加此科目的章节“{1}”的试题，请检查！", Subject, chapter);
                    msg = "失败原因：" + Message + "\n";
                    return msg;
                }
            }
        }

        //判断选题表中是否已经有该所选定的内容，若有则更新试题量
        int RandExamRangeID;
        //删除旧数据
        if (this.ViewState["RandExamRangeID"] != null)
        {
            // In edit mode the old row is removed before the lookup below. Otherwise, when the
            // keys are unchanged, the lookup would find the row itself and add the new count onto
            // the old one.
            RandExamRangeID = int.Parse(this.ViewState["RandExamRangeID"].ToString());
            sql = "DELETE FROM RandExamRange WHERE RandExamRangeID={0}";
            sql = String.Format(sql, RandExamRangeID);
            Userdb.ExecuteSQL(sql);
        }

        // A row with the same five keys is merged rather than duplicated: an existing 10 plus a
        // new 5 becomes a single row holding 15.
        sql = "SELECT TestNum FROM RandExamRange WHERE RandExamLogID={0} AND Sbjid={1} AND Styleid={2} AND Cptid={3} AND TKID={4}";
        sql = String.Format(sql, RandExamLogID, Sbjid, Styleid, Cptid, TKID);
        // The score is read before the branch but is used only on the insert path.
        double Score = GetStyleScore(TKID, Styleid);
        //得出试题所需信息
        DataTable dt4 = Userdb.CreateDataTable(sql);
        if (dt4.Rows.Count > 0)
        {
            TestNum += int.Parse(dt4.Rows[0]["TestNum"].ToString());
            sql = "UPDATE RandExamRange SET TestNum={0} WHERE RandExamLogID={1} AND Sbjid={2} AND Styleid={3} AND Cptid={4} AND TKID={5}";
            sql = String.Format(sql, TestNum, RandExamLogID, Sbjid, Styleid, Cptid, TKID);
            Userdb.ExecuteSQL(sql);
        }
        else
        {
            //没有则插入新行
            //获取数据信息
            sql = "SELECT Style,Explain,Type,Sortid FROM Style WHERE Styleid=" + Styleid.ToString();
            // Style metadata for the new row is copied from the pool's Style table. Without a
            // matching style nothing is written and a failure message is returned.
            DataTable dt3 = db.CreateDataTable(sql, TKID);
            if (dt3.Rows.Count > 0)
            {

                string Style = dt3.Rows[0]["Style"].ToString();
                string Explain = dt3.Rows[0]["Explain"].ToString();
                string Type = dt3.Rows[0]["Type"].ToString();
                string Sortid = dt3.Rows[0]["Sortid"].ToString();
                //文本值写入SQL前进行单引号替换
                Style = Style.Replace("'", "''");
                Explain = Explain.Replace("'", "''");
                Type = Type.Replace("'", "''");
                //防止出现重复的Style与Type情况,若存在则进行自动更正
                sql = String.Format("SELECT * FROM RandExamRange WHERE Style='{0}' AND Type='{1}'", Style, Type);
                // Range rows are matched on Style and Type across all exams, not just this one.
                // When a match exists, its Explain and Sortid replace the values read from the
                // pool.
                DataTable dtOld = Userdb.CreateDataTable(sql);
                if (dtOld.Rows.Count > 0)
                {
                    //强制更新Explain及Sortid字段一致
                    Explain = dtOld.Rows[0]["Explain"].ToString().Replace("'", "''");
                    Sortid = dtOld.Rows[0]["Sortid"].ToString();
                    string strScore = dtOld.Rows[0]["Score"].ToString();
                    // The score is compared as text with the stored Score column. When they
                    // differ, the Sortid read from the existing row is written to every row with
                    // that Style and Type, and the statement is logged.
                    if (Score.ToString() != strScore)
                    {
                        sql = String.Format("UPDATE RandExamRange SET Sortid={0} WHERE Style='{1}' AND Type='{2}'", Sortid,
                            Style, Type);
                        Userdb.ExecuteSQL(sql);
                        prg.AddOperateLog(this.Page, "更新随机试卷出题范围", sql);
                    }
                }
                // The new row carries this exam's keys, the score from GetStyleScore, and the
                // Explain and Sortid chosen above; the statement is then logged.
                sql = "INSERT INTO RandExamRange (TestNum,RandExamLogID,Sbjid,Styleid,Cptid,TKID,Style,Explain,Type,Sortid,Score) VALUES ({0},{1},{2},{3},{4},{5}, '{6}','{7}','{8}',{9},{10})";
                sql = String.Format(sql, TestNum, RandExamLogID, Sbjid, Styleid, Cptid, TKID, Style, Explain, Type, Sortid, Score);
                Userdb.ExecuteSQL(sql);
                prg.AddOperateLog(this.Page, "插入随机试卷出题范围", sql);
            }
            else
            {
                msg = "失败原因：数据库中没有此题型！\n";
                return msg;
            }
        }
        return msg;
    }


    /// <summary>
    /// 获取科目
    /// </summary>
    /// <param name="TKID"></param>
    /// <param name="Sbjid"></param>
    /// <returns></returns>
    private string GetSubject(int TKID, int Sbjid)
    {
        // Returns the all-subjects label when the ID has no row, for example -1.
        String sql = "select Subject from Subject where Sbjid=" + Sbjid.ToString();
        DataTable dt = db.CreateDataTable(sql, TKID);
        if (dt.Rows.Count > 0)
        {
            return dt.Rows[0][0].ToString();
        }
        return "全部科目";
    }

    /// <summary>
    /// 获取章节
    /// </summary>
    /// <param name="TKID"></param>
    /// <param name="Cptid"></param>
    /// <returns></returns>
    private string GetChapter(int TKID, int Cptid)
    {
        // Returns the all-chapters label when the ID has no row, for example -1.
        String sql = "select Chapter from Chapter where Cptid=" + Cptid.ToString();
        DataTable dt = db.CreateDataTable(sql, TKID);
        if (dt.Rows.Count > 0)
        {
            return dt.Rows[0][0].ToString();
        }
        return "全部章节";
    }

    /// <summary>
    /// 获取所有的题量
    /// </summary>
    /// <param name="RandExamLogID"></param>
    /// <returns></returns>
    protected Int32 GetAllTestNum(Int32 RandExamLogID)
    {
        Int32 num = 0;
        //统计该试卷的题量总数
        String sql = "SELECT SUM(TestNum) FROM RandExamRange WHERE RandExamLogID=" + RandExamLogID.ToString();
        DataTable dt = Userdb.CreateDataTable(sql);
        if (dt.Rows.Count > 0)
        {
            // SUM over no rows gives a null value, which reads here as an empty string, so an exam
            // with no ranges totals 0.
            string strNum = dt.Rows[0][0].ToString().Trim();
            if (strNum != "")
            {
                num = Int32.Parse(strNum);
            }
        }
        return num;
    }

    protected void btnOK_Click(object sender, EventArgs e)
    {
        // Only edit mode saves through this postback; add mode submits through the batch callback,
        // so 'add' does nothing here.
        string Action = this.ViewState["Action"].ToString().Trim();
        int RandExamLogID = Int32.Parse(this.ViewState["RandExamLogID"].ToString());
        switch (Action)
        {
            case "add": break;
            case "modi":
                int RandExamRangeID = Int32.Parse(this.ViewState["RandExamRangeID"].ToString());
                SaveModi(RandExamRangeID, RandExamLogID);
                break;
            default:
                break;
        }
    }

    protected void btnBack_Click(object sender, EventArgs e)
    {
        // Returns to the exam's range list and passes the exam ID under the key RandExamLogID.
        Response.Redirect(String.Format("Admin_RandExamLog_Test.aspx?RandExamLogID={0}", this.ViewState["RandExamLogID"].ToString()));
    }

}
