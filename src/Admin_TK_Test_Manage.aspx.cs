/*
 * Drives the admin page for managing test items. On the first request it checks the login and then
 * follows the query string into one of two modes. Add mode lists the existing rows, fills a style
 * dropdown for each question type found in the Style table, and shows that type's add button.
 * Search mode fills the cascading class, TK, subject, chapter and style dropdowns and runs a paged
 * search. IDs read from the query string are kept in ViewState so later postbacks can reuse them.
 * CheckDatas validates the input fields for one type, and AddStyleItems and AddAnswerItems fill
 * the per-type dropdowns that those checks read.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public partial class Admin_TK_Test_Manage : System.Web.UI.Page
{
    /// <summary>
    /// Backed by the ViewState key "OperationMode", so the value survives postbacks; Page_Load and
    /// CheckDatas use the separate key "Operation", which this property neither reads nor writes.
    /// </summary>
    private String Operation { get { return ViewState["OperationMode"] as String; } set { ViewState["OperationMode"] = value; } }
    protected void Page_Load(object sender, EventArgs e)
    {
        Admin_CheckLogin.CheckLogin(this);//检测是否已经登陆，没有登陆的话，直接返回到登陆界面
        // All setup below runs only on the first request, not on postbacks.
        if (!IsPostBack)
        {
            //题库名称
            if (Request.QueryString["Name"] != null)
            {
                // The name is HTML-encoded before display, so any markup in the query value shows
                // as text; Name=Math gives "[Math]_".
                lbName.Text = "[" + HttpUtility.HtmlEncode(Request.QueryString["Name"].ToString()) + "]_";
            }
            // This must be set before any postback calls CheckDatas, which calls ToString on this
            // entry and would throw on null.
            ViewState["Operation"] = ""; //记录当前操作，放在autoevent里
            
            AddAnswerItems();//添加答案设置
            // Client-side filter for the multi-answer box: the pattern accepts A to F in that
            // order, each at most once. So "ACE" stays, while "CA" or "AA" is rolled back to
            // t_value, the last value that passed. The same script is attached to onBlur and
            // onKeyPress so typed and pasted input are both caught.
            tbxAnswer_XTEST.Attributes.Add("onKeyUp", "javascript:if(!this.value.match(/^A{0,1}B{0,1}C{0,1}D{0,1}E{0,1}F{0,1}$/))this.value=this.t_value;else this.t_value=this.value");
            tbxAnswer_XTEST.Attributes.Add("onBlur", "javascript:if(!this.value.match(/^A{0,1}B{0,1}C{0,1}D{0,1}E{0,1}F{0,1}$/))this.value=this.t_value;else this.t_value=this.value");
            tbxAnswer_XTEST.Attributes.Add("onKeyPress", "javascript:if(!this.value.match(/^A{0,1}B{0,1}C{0,1}D{0,1}E{0,1}F{0,1}$/))this.value=this.t_value;else this.t_value=this.value");
            //响应管理题目事件
            //1.添加
            if (Request.QueryString["Search"] == null && Request.QueryString["TKID"] != null)
            {
                #region 点击添加
                // Add mode needs TKID, Srcid, Sbjid and Cptid as integers; a missing key throws on
                // ToString and a non-numeric value throws in int.Parse.
                ViewState["SearchOrAdd"] = "Add";
                int tkid = int.Parse(Request.QueryString["TKID"].ToString().Trim());
                int srcid = int.Parse(Request.QueryString["Srcid"].ToString().Trim());
                int sbjid = int.Parse(Request.QueryString["Sbjid"].ToString().Trim());
                int cptid = int.Parse(Request.QueryString["Cptid"].ToString().Trim());
                GridView1DataBind(tkid, srcid, sbjid, cptid, "");//装载列表数据
                //初始化各个添加按钮
                string strSql = "SELECT Type,StyleID FROM Style GROUP BY Type";
                // GROUP BY Type yields one row per question type present in Style; tkid is passed
                // to CreateDataTable along with the query.
                DataTable dtStyleType = EvviTro.db.CreateDataTable(strSql, tkid);
                if (dtStyleType.Rows.Count > 0)
                {
                    // Each type row refills that type's style dropdown and reveals its add button;
                    // a type not named below still runs AddStyleItems but changes nothing visible.
                    foreach (DataRow drStyle in dtStyleType.Rows)
                    {
                        string typeString = drStyle["Type"].ToString();
                        string styleidString = drStyle["StyleID"].ToString();
                        AddStyleItems(tkid, typeString);
                        if (typeString == "ATEST") btnAdd_ATEST.Visible = true;
                        else if (typeString == "XTEST") btnAdd_XTEST.Visible = true;
                        else if (typeString == "TKTEST") btnAdd_TKTEST.Visible = true;
                        else if (typeString == "JDTEST") btnAdd_JDTEST.Visible = true;
                        else if (typeString == "PDTEST") btnAdd_PDTEST.Visible = true;
                        else if (typeString == "BTEST") btnAdd_BTEST.Visible = true;
                        else if (typeString == "A3TEST") btnAdd_A3TEST.Visible = true;
                    }
                }

                //记录下当前tkid，srcid，sbjid，cptid
                ViewState["TKID"] = tkid.ToString();
                // Kept as strings in ViewState so the current context outlives this request on
                // postbacks.
                ViewState["Srcid"] = srcid.ToString();
                ViewState["Sbjid"] = sbjid.ToString();
                ViewState["Cptid"] = cptid.ToString();
                //隐藏提示信息            
                tablePrompt.Style.Add("display", "none");//隐藏banner,banner是printe之前的必需标志，不能更改类型或者ID
                // An empty display value removes the inline style, so the table falls back to its
                // normal visible layout.
                tableDatas.Style.Add("display", "");//显示列表，table不能更改类型或者ID
                #endregion
            }
            //2.搜索
            else if (Request.QueryString["Search"] != null)
            {
                ViewState["SearchOrAdd"] = "Search";
                //隐藏提示，显示查询
                tablePrompt.Style.Add("display", "none");//隐藏banner
                tbSearch.Style.Add("display", "");//显示查询条件  
                AddTKClassItems();//添加题库分类    
                //设置搜索栏和分页栏
                if (Request.QueryString["ClassID"] != null)
                {
                    // This branch expects TKID, Sbjid, Cptid, Type and sWord alongside ClassID;
                    // any missing key throws on ToString.
                    int TKClassID = int.Parse(Request.QueryString["ClassID"].ToString().Trim());
                    int TKID = int.Parse(Request.QueryString["TKID"].ToString().Trim());
                    int SubjectID = int.Parse(Request.QueryString["Sbjid"].ToString().Trim());
                    int ChapterID = int.Parse(Request.QueryString["Cptid"].ToString().Trim());
                    string StyleID = Request.QueryString["Type"].ToString().Trim();
                    string sWord = Request.QueryString["sWord"].ToString().Trim();
                    // The lists are filled top-down before their SelectedValue is set below,
                    // because a value can only be selected once it exists among the items.
                    AddTKItems(TKClassID);
                    AddSubjectItems(TKID);
                    AddChapterItems(SubjectID, TKID);
                    AddStyleItems(SubjectID, ChapterID, TKID);
                    //初始化下拉菜单
                    ddlTKClass.SelectedValue = TKClassID.ToString();
                    ddlTK.SelectedValue = TKID.ToString();
                    ddlSubject.SelectedValue = SubjectID.ToString();
                    ddlStyle.SelectedValue = StyleID;
                    tbxSearchWord.Text = sWord;
                    //列表显示
                    int pagesize = 20;//每页显示20个
                    // The page query value is 1-based and the index is 0-based: page=3 gives index
                    // 2; without page, the first page at index 0 is shown.
                    int currentpageindex = 0;
                    if (Request.QueryString["page"] != null)
                        currentpageindex = Convert.ToInt32(Request.QueryString["page"].ToString()) - 1;
                    SearchDataBind(TKClassID, TKID, SubjectID, ChapterID, StyleID, sWord, pagesize, currentpageindex);
                }
                else
                {
                    // Without ClassID the dropdowns cascade from their first entries. Each list is
                    // filled, and its SelectedValue, which is the first item on a fresh list,
                    // feeds the next fill. Every list must end up with an item holding an integer
                    // value, or int.Parse throws.
                    int TKID = int.Parse(ddlTKClass.SelectedValue.ToString());
                    AddTKItems(TKID);
                    int SubjectID = int.Parse(ddlTK.SelectedValue.ToString());
                    // A value of -1 also takes this path alongside values for which IsExist_TKFile
                    // is true, so the dependent lists are still filled from it.
                    if (EvviTro.prg.IsExist_TKFile(SubjectID) || SubjectID == -1)
                    {
                        AddSubjectItems(SubjectID);
                        int ChapterID = int.Parse(ddlSubject.SelectedValue.ToString());
                        AddChapterItems(ChapterID, SubjectID);
                        int StyleID = int.Parse(ddlChapter.SelectedValue.ToString());
                        AddStyleItems(ChapterID, StyleID, SubjectID);
                    }
                    else
                    {
                        // Otherwise each of the three dependent lists gets a single -1
                        // placeholder, keeping them non-empty with an integer value.
                        ddlSubject.Items.Clear(); ddlChapter.Items.Clear(); ddlStyle.Items.Clear();
                        ddlSubject.Items.Add(new ListItem("无科目", "-1"));
                        ddlChapter.Items.Add(new ListItem("无章节", "-1"));
                        ddlStyle.Items.Add(new ListItem("无", "-1"));

                    }
                }
            }
        }
    }
    /// <summary>
    /// 检测操作情况
    /// </summary>
    /// <param name="Type">操作方式</param>
    /// <returns></returns>
    bool CheckDatas(string Type)
    {
        // Starts as valid; the else-if chain sets false and reports only the first failed rule
        // through ShowMSG, so one call shows at most one message. A Type matching no branch
        // returns true with nothing checked.
        bool isRight = true;

        //所有题目类型
        if (ViewState["Operation"].ToString() != "" && Type == "")
        {
            // Reached for an empty Type while ViewState "Operation" holds a non-empty value; the
            // message names that pending operation.
            isRight = false;
            EvviTro.prg.ShowMSG(this.Page, "您当前操作为：" + ViewState["Operation"].ToString() + "。请先完成此操作！");
        }
        else if (Type == "ATEST")//选择题检测
        {
            // ATEST rules: the stem and options A to C are required, and D to F must be filled
            // without gaps. For example, A, B, C and E filled with D empty fails at the D/E check,
            // while A to D filled with E and F empty passes.
            if (tbxTitle_ATEST.Text.Trim() == "")
            {
                isRight = false;
                EvviTro.prg.ShowMSG(this.Page, "题干不能为空，请输入题干！");
            }
            else if (tbxA_ATEST.Text.Trim() == "")
            {
                isRight = false;
                EvviTro.prg.ShowMSG(this.Page, "选项A不能为空。至少要三个选项！");

            }
            else if (tbxB_ATEST.Text.Trim() == "")
            {
                isRight = false;
                EvviTro.prg.ShowMSG(this.Page, "选项B不能为空。至少要三个选项！");

            }
            else if (tbxC_ATEST.Text.Trim() == "")
            {
                isRight = false;
                EvviTro.prg.ShowMSG(this.Page, "选项C不能为空。至少要三个选项！");

            }
            else if (tbxD_ATEST.Text.Trim() == "" && tbxE_ATEST.Text.Trim() != "")
            {
                isRight = false;
                EvviTro.prg.ShowMSG(this.Page, "选项D为空，而选项E不为空。请按顺序输入选项！");
            }
            else if (tbxD_ATEST.Text.Trim() == "" && tbxF_ATEST.Text.Trim() != "")
            {
                isRight = false;
                EvviTro.prg.ShowMSG(this.Page, "选项D为空，而选项F不为空。请按顺序输入选项！");

            }
            else if (tbxE_ATEST.Text.Trim() == "" && tbxF_ATEST.Text.Trim() != "")
            {
                isRight = false;
                EvviTro.prg.ShowMSG(this.Page, "选项E为空，而选项F不为空。请按顺序输入选项！");

            }
            else if (ddlAnswer_ATEST.SelectedItem.Text == "C" && tbxC_ATEST.Text.Trim() == "")
            {
                // Reached only when every earlier rule passed; the selected letter must name a
                // non-empty option. For example, answer E with both E and F empty passes the gap
                // checks and fails at the E check below.
                isRight = false;
                EvviTro.prg.ShowMSG(this.Page, "选项C为空，不能设置答案为C！");
            }
            else if (ddlAnswer_ATEST.SelectedItem.Text == "D" && tbxD_ATEST.Text.Trim() == "")
            {
                isRight = false;
                EvviTro.prg.ShowMSG(this.Page, "选项D为空，不能设置答案为D！");
            }
            else if (ddlAnswer_ATEST.SelectedItem.Text == "E" && tbxE_ATEST.Text.Trim() == "")
            {
                isRight = false;
                EvviTro.prg.ShowMSG(this.Page, "选项E为空，不能设置答案为E！");
            }
            else if (ddlAnswer_ATEST.SelectedItem.Text == "F" && tbxF_ATEST.Text.Trim() == "")
            {
                isRight = false;
                EvviTro.prg.ShowMSG(this.Page, "选项F为空，不能设置答案为F！");
            }
        }
        else if (Type == "XTEST")//选择题检测
        {
            // XTEST uses the same option rules as ATEST, but its answer is the free-text box that
            // the client script limits to ordered letters; only its emptiness is checked here.
            if (tbxTitle_XTEST.Text.Trim() == "")
            {
                isRight = false;
                EvviTro.prg.ShowMSG(this.Page, "题干不能为空，请输入题干！");
            }
            else if (tbxA_XTEST.Text.Trim() == "")
            {
                isRight = false;
                EvviTro.prg.ShowMSG(this.Page, "选项A不能为空。至少要三个选项！");

            }
            else if (tbxB_XTEST.Text.Trim() == "")
            {
                isRight = false;
                EvviTro.prg.ShowMSG(this.Page, "选项B不能为空。至少要三个选项！");

            }
            else if (tbxC_XTEST.Text.Trim() == "")
            {
                isRight = false;
                EvviTro.prg.ShowMSG(this.Page, "选项C不能为空。至少要三个选项！");

            }
            else if (tbxD_XTEST.Text.Trim() == "" && tbxE_XTEST.Text.Trim() != "")
            {
                isRight = false;
                EvviTro.prg.ShowMSG(this.Page, "选项D为空，而选项E不为空。请按顺序输入选项！");
            }
            else if (tbxD_XTEST.Text.Trim() == "" && tbxF_XTEST.Text.Trim() != "")
            {
                isRight = false;
                EvviTro.prg.ShowMSG(this.Page, "选项D为空，而选项F不为空。请按顺序输入选项！");

            }
            else if (tbxE_XTEST.Text.Trim() == "" && tbxF_XTEST.Text.Trim() != "")
            {
                isRight = false;
                EvviTro.prg.ShowMSG(this.Page, "选项E为空，而选项F不为空。请按顺序输入选项！");
            }
            else if (tbxAnswer_XTEST.Text.Trim() == "")
            {
                isRight = false;
                EvviTro.prg.ShowMSG(this.Page, "请按输入答案！");
            }
        }
        else if (Type == "JDTEST")//简答题
        {
            // Both the stem and the free-text answer must be non-blank after trimming.
            if (tbxTitle_JDTEST.Text.Trim() == "")
            {
                isRight = false;
                EvviTro.prg.ShowMSG(this.Page, "题干不能为空，请输入题干！");
            }
            else if (tbxAnswer_JDTEST.Text.Trim() == "")
            {
                isRight = false;
                EvviTro.prg.ShowMSG(this.Page, "答案不能为空，请输入答案！");

            }
        }
        else if (Type == "PDTEST")//判断题
        {
            // Only the stem is required for PDTEST.
            if (tbxTitle_PDTEST.Text.Trim() == "")
            {
                isRight = false;
                EvviTro.prg.ShowMSG(this.Page, "题干不能为空，请输入题干！");
            }
        }
        else if (Type == "TKTEST")//填空题
        {
            if (tbxTitle_TKTEST.Text.Trim() == "")
            {
                isRight = false;
                EvviTro.prg.ShowMSG(this.Page, "题干不能为空，请输入题干！");
            }
            else if (tbxAnswer_TKTEST.Text.Trim() == "")
            {
                isRight = false;
                EvviTro.prg.ShowMSG(this.Page, "答案不能为空，请输入答案！");

            }
        }
        else if (Type == "BTest")//B型选择题
        {
            // The string comparisons are exact, so this branch runs only for Type "BTest". It
            // checks the shared options, while each sub-item's stem is checked under "BTestItem".
            if (tbxA_BTEST.Text.Trim() == "")
            {
                isRight = false;
                EvviTro.prg.ShowMSG(this.Page, "选项A不能为空。至少要三个选项！");

            }
            else if (tbxB_BTEST.Text.Trim() == "")
            {
                isRight = false;
                EvviTro.prg.ShowMSG(this.Page, "选项B不能为空。至少要三个选项！");

            }
            else if (tbxC_BTEST.Text.Trim() == "")
            {
                isRight = false;
                EvviTro.prg.ShowMSG(this.Page, "选项C不能为空。至少要三个选项！");

            }
            else if (tbxD_BTEST.Text.Trim() == "" && tbxE_BTEST.Text.Trim() != "")
            {
                isRight = false;
                EvviTro.prg.ShowMSG(this.Page, "选项D为空，而选项E不为空。请按顺序输入选项！");
            }
            else if (tbxD_BTEST.Text.Trim() == "" && tbxF_BTEST.Text.Trim() != "")
            {
                isRight = false;
                EvviTro.prg.ShowMSG(this.Page, "选项D为空，而选项F不为空。请按顺序输入选项！");

            }
            else if (tbxE_BTEST.Text.Trim() == "" && tbxF_BTEST.Text.Trim() != "")
            {
                isRight = false;
                EvviTro.prg.ShowMSG(this.Page, "选项E为空，而选项F不为空。请按顺序输入选项！");

            }
        }
        else if (Type == "BTestItem")
        {
            if (tbxBTitle_BTEST.Text.Trim() == "")
            {
                isRight = false;
                EvviTro.prg.ShowMSG(this.Page, "小题题干不能为空。请输入题干！");
            }
        }
        else if (Type == "A3Test")//A3型选择题
        {
            // Only the shared stem is checked here; each sub-item's stem, options and answer are
            // checked under "A3TestItem".
            if (tbxMainTitle_A3TEST.Text.Trim() == "")
            {
                isRight = false;
                EvviTro.prg.ShowMSG(this.Page, "请输入总题干！");
            }
        }
        else if (Type == "A3TestItem")
        {
            // Same option-order rules as ATEST, then the selected answer letter is compared
            // against options D to F. For example, answer F with F empty fails at the last rule.
            if (tbxA3Title_A3TEST.Text.Trim() == "")
            {
                isRight = false;
                EvviTro.prg.ShowMSG(this.Page, "请输入小题题干！");
            }
            else if (tbxA_A3TEST.Text.Trim() == "")
            {
                isRight = false;
                EvviTro.prg.ShowMSG(this.Page, "选项A不能为空。请输入选项！");

            }
            else if (tbxB_A3TEST.Text.Trim() == "")
            {
                isRight = false;
                EvviTro.prg.ShowMSG(this.Page, "选项B不能为空。请输入选项！");

            }
            else if (tbxC_A3TEST.Text.Trim() == "")
            {
                isRight = false;
                EvviTro.prg.ShowMSG(this.Page, "选项C不能为空。请输入选项！");

            }
            else if (tbxD_A3TEST.Text.Trim() == "" && tbxE_A3TEST.Text.Trim() != "")
            {
                isRight = false;
                EvviTro.prg.ShowMSG(this.Page, "选项D为空，而选项E不为空。请按顺序输入选项！");
            }
            else if (tbxD_A3TEST.Text.Trim() == "" && tbxF_A3TEST.Text.Trim() != "")
            {
                isRight = false;
                EvviTro.prg.ShowMSG(this.Page, "选项D为空，而选项F不为空。请按顺序输入选项！");

            }
            else if (tbxE_A3TEST.Text.Trim() == "" && tbxF_A3TEST.Text.Trim() != "")
            {
                isRight = false;
                EvviTro.prg.ShowMSG(this.Page, "选项E为空，而选项F不为空。请按顺序输入选项！");

            }
            else if (tbxD_A3TEST.Text.Trim() == "" && ddlAnswer_A3TEST.SelectedItem.Text == "D")
            {
                isRight = false;
                EvviTro.prg.ShowMSG(this.Page, "选项D为空。答案不能设置为D！");
            }
            else if (tbxE_A3TEST.Text.Trim() == "" && ddlAnswer_A3TEST.SelectedItem.Text == "E")
            {
                isRight = false;
                EvviTro.prg.ShowMSG(this.Page, "选项E为空。答案不能设置为E！");
            }
            else if (tbxF_A3TEST.Text.Trim() == "" && ddlAnswer_A3TEST.SelectedItem.Text == "F")
            {
                isRight = false;
                EvviTro.prg.ShowMSG(this.Page, "选项F为空。答案不能设置为F！");
            }
        }
        // True when no rule failed or when Type matched no branch.
        return isRight;
    }
    /// <summary>
    /// 添加Style项
    /// </summary>
    /// <param name="TKID"></param>
    /// <param name="Type"></param>
    void AddStyleItems(int TKID, string Type)
    {
        // Only the dropdown for the given Type is cleared before refilling, so repeated calls
        // don't duplicate items; any other Type clears nothing, and its rows below are read but
        // added nowhere.
        if (Type == "ATEST") ddlStyle_ATEST.Items.Clear();
        else if (Type == "XTEST") ddlStyle_XTEST.Items.Clear();
        else if (Type == "TKTEST") ddlStyle_TKTEST.Items.Clear();
        else if (Type == "JDTEST") ddlStyle_JDTEST.Items.Clear();
        else if (Type == "PDTEST") ddlStyle_PDTEST.Items.Clear();
        else if (Type == "BTEST") ddlStyle_BTEST.Items.Clear();
        else if (Type == "A3TEST") ddlStyle_A3TEST.Items.Clear();
        // Single quotes in Type are doubled so the value stays within the SQL string literal, e.g.
        // O'X becomes O''X; a null Type becomes an empty string.
        string strSql = string.Format("SELECT StyleID, Style FROM [Style] WHERE [Type]='{0}'", (Type ?? "").Replace("'", "''"));
        // TKID is passed to CreateDataTable along with the query.
        DataTable dtStyle = EvviTro.db.CreateDataTable(strSql, TKID);
        if (dtStyle.Rows.Count > 0)
        {
            foreach (DataRow dr in dtStyle.Rows)
            {
                // Each row becomes one item that shows the Style text and carries the StyleID as
                // its value.
                string styleString = dr["Style"].ToString();
                string styleidString = dr["StyleID"].ToString();
                if (Type == "ATEST") ddlStyle_ATEST.Items.Add(new ListItem(styleString, styleidString));
                else if (Type == "XTEST") ddlStyle_XTEST.Items.Add(new ListItem(styleString, styleidString));
                else if (Type == "TKTEST") ddlStyle_TKTEST.Items.Add(new ListItem(styleString, styleidString));
                else if (Type == "JDTEST") ddlStyle_JDTEST.Items.Add(new ListItem(styleString, styleidString));
                else if (Type == "PDTEST") ddlStyle_PDTEST.Items.Add(new ListItem(styleString, styleidString));
                else if (Type == "BTEST") ddlStyle_BTEST.Items.Add(new ListItem(styleString, styleidString));
                else if (Type == "A3TEST") ddlStyle_A3TEST.Items.Add(new ListItem(styleString, styleidString));
            }
        }
        else
        {
            // With no matching rows, a known type's list gets a single "无题型" item of value -1, so
            // it is never left empty.
            if (Type == "ATEST") ddlStyle_ATEST.Items.Add(new ListItem("无题型", "-1"));
            else if (Type == "XTEST") ddlStyle_XTEST.Items.Add(new ListItem("无题型", "-1"));
            else if (Type == "TKTEST") ddlStyle_TKTEST.Items.Add(new ListItem("无题型", "-1"));
            else if (Type == "JDTEST") ddlStyle_JDTEST.Items.Add(new ListItem("无题型", "-1"));
            else if (Type == "PDTEST") ddlStyle_PDTEST.Items.Add(new ListItem("无题型", "-1"));
            else if (Type == "BTEST") ddlStyle_BTEST.Items.Add(new ListItem("无题型", "-1"));
            else if (Type == "A3TEST") ddlStyle_A3TEST.Items.Add(new ListItem("无题型", "-1"));
        }
    }
    /// <summary>
    /// 添加答案设置
    /// </summary>
    void AddAnswerItems()
    {
        // Each list is cleared first, so a second call rebuilds it instead of appending. ATEST and
        // A3TEST use the letters A to F with text equal to value, which are the letters CheckDatas
        // compares through SelectedItem.Text.
        ddlAnswer_ATEST.Items.Clear();
        ddlAnswer_ATEST.Items.Add(new ListItem("A"));
        ddlAnswer_ATEST.Items.Add(new ListItem("B"));
        ddlAnswer_ATEST.Items.Add(new ListItem("C"));
        ddlAnswer_ATEST.Items.Add(new ListItem("D"));
        ddlAnswer_ATEST.Items.Add(new ListItem("E"));
        ddlAnswer_ATEST.Items.Add(new ListItem("F"));

        ddlAnswer_A3TEST.Items.Clear();
        ddlAnswer_A3TEST.Items.Add(new ListItem("A"));
        ddlAnswer_A3TEST.Items.Add(new ListItem("B"));
        ddlAnswer_A3TEST.Items.Add(new ListItem("C"));
        ddlAnswer_A3TEST.Items.Add(new ListItem("D"));
        ddlAnswer_A3TEST.Items.Add(new ListItem("E"));
        ddlAnswer_A3TEST.Items.Add(new ListItem("F"));

        ddlAnswer_PDTEST.Items.Clear();
        // The PDTEST items show 对 and 错 but carry the values A and B, so its values use letters
        // like the other answer lists.
        ddlAnswer_PDTEST.Items.Add(new ListItem("对", "A"));
        ddlAnswer_PDTEST.Items.Add(new ListItem("错", "B"));
    }

}
