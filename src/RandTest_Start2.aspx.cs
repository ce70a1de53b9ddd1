/*
 * Runs a timed mock test built from randomly drawn questions. On the first request it checks
 * prg.IsOnExam, reads the posted subject ids and per-style question counts, draws random questions
 * for each style into the session, and preloads the first question. Each click of the next button
 * then stores the reply for the question on screen and flips MultiView1 between indexes 1 and 2.
 * While the page shows one checkbox set, the other set is filled with the following question. The
 * question list, Index, CountIndex and BeginTime are kept in the session so they survive
 * postbacks, while arrStyleData exists only during the first request. After the last reply, a
 * per-type score table is built in Table1 and view 3 is shown.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Collections;
using EvviTro;

public class RandTest_Start2 : System.Web.UI.Page
{
    #region 页面控件
    /// <summary>
    /// Receives the script line "var nowTime = n;" on each next click, where n is the number of
    /// seconds since BeginTime, or 0 on the first click.
    /// </summary>
    protected Literal ltSeconds;
    /// <summary>
    /// Receives "var allTime = 3000" on the first load, giving the client script the total test
    /// length in seconds.
    /// </summary>
    protected Literal ltAllTime;
    protected RefreshOutTime RefreshOutTime1;
    /// <summary>
    /// Mirrors MultiView1.ActiveViewIndex as text across postbacks; when it holds "3",
    /// btnNext_View_ServerClick rebuilds the statistics table.
    /// </summary>
    protected HtmlInputHidden hdActiveViewIndex;
    protected HtmlGenericControl msg;
    protected HtmlGenericControl next;
    protected HtmlInputButton btnStart;
    protected View View0;
    protected Label lbMTitle_View1;
    protected Label lbPrompt_View1;
    protected Label lbTitle_View1;
    /// <summary>
    /// Each lettered set pairs a checkbox, a num marker and a label, in the order A to J. Labels
    /// A..I show Option1..Option9, label J shows Option0, and num0 goes with J. A checked box adds
    /// its letter to the reply.
    /// </summary>
    protected HtmlInputCheckBox cbA_View1;
    protected HtmlGenericControl num1_View1;
    protected Label lbA_View1;
    protected HtmlInputCheckBox cbB_View1;
    protected HtmlGenericControl num2_View1;
    protected Label lbB_View1;
    protected HtmlInputCheckBox cbC_View1;
    protected HtmlGenericControl num3_View1;
    protected Label lbC_View1;
    protected HtmlInputCheckBox cbD_View1;
    protected HtmlGenericControl num4_View1;
    protected Label lbD_View1;
    protected HtmlInputCheckBox cbE_View1;
    protected HtmlGenericControl num5_View1;
    protected Label lbE_View1;
    protected HtmlInputCheckBox cbF_View1;
    protected HtmlGenericControl num6_View1;
    protected Label lbF_View1;
    protected HtmlInputCheckBox cbG_View1;
    protected HtmlGenericControl num7_View1;
    protected Label lbG_View1;
    protected HtmlInputCheckBox cbH_View1;
    protected HtmlGenericControl num8_View1;
    protected Label lbH_View1;
    protected HtmlInputCheckBox cbI_View1;
    protected HtmlGenericControl num9_View1;
    protected Label lbI_View1;
    protected HtmlInputCheckBox cbJ_View1;
    protected HtmlGenericControl num0_View1;
    protected Label lbJ_View1;
    protected System.Web.UI.WebControls.Image lbProgressTest_View1;
    protected HtmlInputButton btnCalculator_View1;
    protected HtmlInputButton btnNext_View1;
    protected Label lbOneProgress_View1;
    protected Label lbAllProgress_View1;
    protected Label lbAllTime_View1;
    protected View View1;
    protected Label lbMTitle_View2;
    protected Label lbPrompt_View2;
    protected Label lbTitle_View2;
    protected HtmlInputCheckBox cbA_View2;
    protected HtmlGenericControl num1_View2;
    protected Label lbA_View2;
    protected HtmlTableRow trA_View2;
    protected HtmlInputCheckBox cbB_View2;
    protected HtmlGenericControl num2_View2;
    protected Label lbB_View2;
    protected HtmlTableRow trB_View2;
    protected HtmlInputCheckBox cbC_View2;
    protected HtmlGenericControl num3_View2;
    protected Label lbC_View2;
    protected HtmlTableRow trC_View2;
    protected HtmlInputCheckBox cbD_View2;
    protected HtmlGenericControl num4_View2;
    protected Label lbD_View2;
    protected HtmlTableRow trD_View2;
    protected HtmlInputCheckBox cbE_View2;
    protected HtmlGenericControl num5_View2;
    protected Label lbE_View2;
    protected HtmlTableRow trE_View2;
    protected HtmlInputCheckBox cbF_View2;
    protected HtmlGenericControl num6_View2;
    protected Label lbF_View2;
    protected HtmlTableRow trF_View2;
    protected HtmlInputCheckBox cbG_View2;
    protected HtmlGenericControl num7_View2;
    protected Label lbG_View2;
    protected HtmlTableRow trG_View2;
    protected HtmlInputCheckBox cbH_View2;
    protected HtmlGenericControl num8_View2;
    protected Label lbH_View2;
    protected HtmlTableRow trH_View2;
    protected HtmlInputCheckBox cbI_View2;
    protected HtmlGenericControl num9_View2;
    protected Label lbI_View2;
    protected HtmlTableRow trI_View2;
    protected HtmlInputCheckBox cbJ_View2;
    protected HtmlGenericControl num0_View2;
    protected Label lbJ_View2;
    protected HtmlTableRow trJ_View2;
    protected System.Web.UI.WebControls.Image lbProgressTest_View2;
    protected HtmlInputButton btnCalculator_View2;
    protected HtmlInputButton btnNext_View2;
    protected Label lbOneProgress_View2;
    protected Label lbAllProgress_View2;
    protected Label lbAllTime_View2;
    protected View View2;
    protected HtmlTable Table1;
    protected View View3;
    /// <summary>
    /// Index 0 is the starting state, indexes 1 and 2 alternate while questions are answered, and
    /// index 3 is the statistics view.
    /// </summary>
    protected MultiView MultiView1;
    protected Panel plView;
    protected HtmlForm form1;
    #endregion

    #region 数据结构

    /// <summary>
    /// 样式数据结构
    /// </summary>
    private struct StyleData
    {
        /// <summary>
        /// 样式ID
        /// </summary>
        public int StyleID;

        /// <summary>
        /// 样式名称
        /// </summary>
        public string Style;

        /// <summary>
        /// 样式说明
        /// </summary>
        public string Explain;

        /// <summary>
        /// 样式类型
        /// </summary>
        public string sType;

        /// <summary>
        /// 题目分值
        /// </summary>
        public double Score;

        /// <summary>
        /// 总共题目量
        /// </summary>
        public int StyleNum;
    }

    /// <summary>
    /// 测试试题数据结构
    /// </summary>
    private struct TestData
    {
        /// <summary>
        /// 同样的试题可能会被引用多次
        /// </summary>
        public int Testid;

        /// <summary>
        /// One of "ATEST", "BTEST", "A3TEST" or "XTEST", taken from a literal in the query. It
        /// picks the statistics bucket and, together with Testid, decides which consecutive entries
        /// form one group.
        /// </summary>
        public string Type;

        /// <summary>
        /// 主标题（BTEST和A3TEST独有）
        /// </summary>
        public string MTitle;

        /// <summary>
        /// 提示
        /// </summary>
        public string Prompt;

        /// <summary>
        /// 选择题题目/子标题
        /// </summary>
        public string Title;

        /// <summary>
        /// Option1..Option9 come from columns A..I and Option0 from column J. For ATEST, BTEST and
        /// XTEST, columns G..J are selected as '', so at most six options carry text.
        /// </summary>
        public string Option1;

        public string Option2;

        public string Option3;

        public string Option4;

        public string Option5;

        public string Option6;

        public string Option7;

        public string Option8;

        public string Option9;

        public string Option0;

        /// <summary>
        /// The letters of the checked boxes, always in A..J order (for example "AC"). It stays ""
        /// until SetTestReply stores a reply for this entry.
        /// </summary>
        public string Reply;

        /// <summary>
        /// Compared verbatim with Reply in ShowTestStatistics. An answer of "AC" scores only when
        /// exactly A and C are checked; a stored "CA" or "ac" never matches.
        /// </summary>
        public string Answer;

        /// <summary>
        /// Size of the group this entry belongs to, from TestNum. It is 1 for ATEST and XTEST and
        /// the item count of the parent test for BTEST and A3TEST; it is shown as the denominator
        /// of lbOneProgress.
        /// </summary>
        public int Count;

        /// <summary>
        /// Points for this entry, taken from the Style row's Score, parsed with float.Parse and
        /// widened to double.
        /// </summary>
        public double Score;
    }
    #endregion

    /// <summary>
    /// Filled in Page_Load and read by InitArrTestData within the same first request. Because it is
    /// an instance field and not stored in the session, it is null on every postback.
    /// </summary>
    private ArrayList arrStyleData;
    /// <summary>
    /// Session-backed start time, set on the first next click, when Index is 0. It reads as
    /// DateTime.MinValue before that, and later clicks measure elapsed seconds from it.
    /// </summary>
    private static DateTime BeginTime
    {
        get
        {
            object o = HttpContext.Current.Session["RandTest_Start2.BeginTime"];
            return o == null ? DateTime.MinValue : (DateTime)o;
        }
        set { HttpContext.Current.Session["RandTest_Start2.BeginTime"] = value; }
    }

    #region 页面加载事件
    /// <summary>
    /// All setup runs only on the first, non-postback request. Postbacks depend on the session
    /// values that this request leaves behind.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        if (this.IsPostBack == false)
        {
            // While prg.IsOnExam() is true, the page writes an alert-and-redirect script and
            // stops. No time, style or question data is prepared for this request.
            if (prg.IsOnExam() == true)
            {
                string setScript = "<script language=javascript>alert('您正在进行正式考试，不能进行模拟考试。');location.href='index.aspx';</script>";
                Response.Write(setScript);
                return;
            }

            //初始化考试总时间
            int lTestTime = 3000;//60*50=3000
            this.ltAllTime.Text = String.Format("var allTime = {0}", lTestTime.ToString());

            // Formats the seconds as hh:mm:ss with two-digit parts. For 3000: 3000/3600 = 0 gives
            // "00:", (3000%3600)/60 = 50 gives "50:", and 3000%60 = 0 gives "00", so the result is
            // "00:50:00".
            string sLTestTime;
            if ((lTestTime / 3600) < 10)
            {
                sLTestTime = "0" + (lTestTime / 3600) + ":";
            }
            else
            {
                sLTestTime = Convert.ToString(lTestTime / 3600) + ":";
            }
            if (((lTestTime % 3600) / 60) < 10)
            {
                sLTestTime = sLTestTime + "0" + Convert.ToString((lTestTime % 3600) / 60) + ":";
            }
            else
            {
                sLTestTime = sLTestTime + ((lTestTime % 3600) / 60) + ":";
            }
            if ((lTestTime % 3600 % 60) < 10)
            {
                sLTestTime = sLTestTime + "0" + Convert.ToString(lTestTime % 3600 % 60);
            }
            else
            {
                sLTestTime += Convert.ToString(lTestTime % 3600 % 60);
            }
            this.lbAllTime_View1.Text = sLTestTime;
            this.lbAllTime_View2.Text = sLTestTime;

            // Session["TKID"] must already be set. Its integer value is passed to every
            // db.CreateDataTable call and to prg.SetImage.
            int yhid = Convert.ToInt32(Session["TKID"].ToString());
            // ToIdList reduces the posted value to comma-joined integers, because the result is
            // spliced straight into the IN (...) clauses of the question queries.
            string sbjids = ToIdList(Request.Form["Sbjid"].ToString());//所考科目

            //获取选择的样式数据
            this.arrStyleData = new ArrayList();
            string sLsStyleID, sStyleName;
            // Only the four types that InitArrTestData's switch handles are read, ordered by
            // SortID and then Styleid. That order becomes the order of styles in the test.
            string sqlStyle = "SELECT * FROM Style WHERE Type IN('ATEST','BTEST','A3TEST','XTEST') ORDER BY SortID,Styleid";
            DataTable dtStyle = db.CreateDataTable(sqlStyle, yhid);
            foreach (DataRow thisRow in dtStyle.Rows)
            {
                sLsStyleID = thisRow["StyleID"].ToString();
                sStyleName = "Style" + sLsStyleID;
                // A style is chosen when the form posts a field named "Style" plus its id, such as
                // "Style7"; the field's value is the requested count.
                if (Request.Form[sStyleName] != null)
                {
                    StyleData sd = new StyleData();
                    sd.StyleID = Convert.ToInt32(sLsStyleID);
                    sd.Style = thisRow["Style"].ToString();
                    sd.Explain = thisRow["Explain"].ToString();
                    sd.sType = thisRow["Type"].ToString();
                    sd.Score = Convert.ToDouble(thisRow["Score"].ToString());
                    sd.StyleNum = 0;
                    // A count that cannot be converted leaves StyleNum at 0, so the style is
                    // dropped at the check below.
                    try
                    {
                        sd.StyleNum = Convert.ToInt32(Request.Form[sStyleName].ToString());
                    }
                    catch { }
                    // Caps the requested count. For BTEST and A3TEST, where the count limits
                    // groups, anything above 50 becomes 10, so 60 → 10 while 50 stays 50. For the
                    // other types, anything above 50 becomes 50, so 60 → 50.
                    switch (sd.sType)
                    {
                        case "BTEST":
                            if (sd.StyleNum > 50)
                            {
                                sd.StyleNum = 10;
                            }
                            break;
                        case "A3TEST":
                            if (sd.StyleNum > 50)
                            {
                                sd.StyleNum = 10;
                            }
                            break;
                        default:
                            if (sd.StyleNum > 50)
                            {
                                sd.StyleNum = 50;
                            }
                            break;
                    }
                    if (sd.StyleNum > 0)//累积总题数不为0
                    {
                        this.arrStyleData.Add(sd);
                    }
                }
            }

            // Must run after arrStyleData is filled above, because InitArrTestData draws one query
            // per entry in that list.
            InitArrTestData(sbjids, yhid);
        }
    }
    #endregion

    #region 阅读准备就绪
    /// <summary>
    /// 1-based position of the most recently loaded entry within its group, read as 1 when unset.
    /// InitView advances it and btnNext_View_ServerClick reads it to decide whether to show the
    /// "next" notice.
    /// </summary>
    private static int CountIndex//记录题目数
    {
        get
        {
            object o = HttpContext.Current.Session["RandTest_Start2.CountIndex"];
            return o == null ? 1 : (int)o;
        }
        set { HttpContext.Current.Session["RandTest_Start2.CountIndex"] = value; }
    }
    /// <summary>
    /// Session index of the entry most recently loaded into a checkbox set, read as 0 when unset.
    /// btnNext_View_ServerClick advances it by one per accepted click.
    /// </summary>
    private static int Index//记录开始题目数
    {
        get
        {
            object o = HttpContext.Current.Session["RandTest_Start2.Index"];
            return o == null ? 0 : (int)o;
        }
        set { HttpContext.Current.Session["RandTest_Start2.Index"] = value; }
    }
    /// <summary>
    /// Loads arrTestData[Index] into one of the two checkbox sets. When ActiveViewIndex is 0 or 2
    /// it fills the _View1 set; when it is 1 it fills the _View2 set. It updates CountIndex first,
    /// so the progress labels can use it. An empty list leaves every control untouched.
    /// </summary>
    private void InitView()
    {
        if (arrTestData.Count > 0)
        {
            TestData td = (TestData)arrTestData[Index];
            // CountIndex grows only while consecutive entries share Type and Testid. This assumes
            // InitView is called once per Index in ascending steps of one; skipping or repeating
            // an index would miscount.
            if (Index > 0 && td.Type == ((TestData)arrTestData[Index - 1]).Type && td.Testid == ((TestData)arrTestData[Index - 1]).Testid)
            {
                CountIndex++;//累积套次数
            }
            else
            {
                CountIndex = 1;
            }

            // Overall progress of the entry being loaded. For Index 4 of 20 entries, (4+1)/20 =
            // 0.25, which sets the bar width to 25%.
            double progress = Convert.ToDouble(Index + 1) / arrTestData.Count;

            if (this.MultiView1.ActiveViewIndex == 0 || this.MultiView1.ActiveViewIndex == 2)//计算机视图
            {
                // The checkbox set being refilled still holds the checks from the question it
                // showed two steps earlier, so it is cleared before new text goes in.
                ResetCheckBox(1);

                this.lbMTitle_View1.Text = td.MTitle;
                this.lbTitle_View1.Text = td.Title;
                this.lbA_View1.Text = td.Option1;
                this.lbB_View1.Text = td.Option2;
                this.lbC_View1.Text = td.Option3;
                this.lbD_View1.Text = td.Option4;
                this.lbE_View1.Text = td.Option5;
                this.lbF_View1.Text = td.Option6;
                this.lbG_View1.Text = td.Option7;
                this.lbH_View1.Text = td.Option8;
                this.lbI_View1.Text = td.Option9;
                this.lbJ_View1.Text = td.Option0;

                // Shows the position within the group, for example "2/5" for the second item of a
                // five-item group.
                this.lbOneProgress_View1.Text = CountIndex + "/" + td.Count;
                this.lbAllProgress_View1.Text = (Index + 1) + "/" + arrTestData.Count;

                // Must run after the labels are filled, because it decides visibility from the
                // label text.
                SetRowVisible(1);
                this.lbProgressTest_View1.Width = Unit.Percentage(progress * 100);
            }
            else if (this.MultiView1.ActiveViewIndex == 1)//手机视图
            {
                ResetCheckBox(2);

                this.lbMTitle_View2.Text = td.MTitle;
                this.lbTitle_View2.Text = td.Title;
                this.lbA_View2.Text = td.Option1;
                this.lbB_View2.Text = td.Option2;
                this.lbC_View2.Text = td.Option3;
                this.lbD_View2.Text = td.Option4;
                this.lbE_View2.Text = td.Option5;
                this.lbF_View2.Text = td.Option6;
                this.lbG_View2.Text = td.Option7;
                this.lbH_View2.Text = td.Option8;
                this.lbI_View2.Text = td.Option9;
                this.lbJ_View2.Text = td.Option0;

                this.lbOneProgress_View2.Text = CountIndex + "/" + td.Count;
                this.lbAllProgress_View2.Text = (Index + 1) + "/" + arrTestData.Count;

                SetRowVisible(2);
                this.lbProgressTest_View2.Width = Unit.Percentage(progress * 100);
            }
        }
    }

    /// <summary>
    /// 设置表格行隐藏
    /// </summary>
    /// <param name="ActiveViewIndex"></param>
    private void SetRowVisible(int ActiveViewIndex)
    {
        // For the given set, hides the checkbox and num marker of every option whose label text is
        // "". This is why ATEST, BTEST and XTEST questions show at most six choices.
        if (ActiveViewIndex == 1)
        {
            if (this.lbA_View1.Text == "")
            {
                this.cbA_View1.Visible = false;
                this.num1_View1.Visible = false;
            }
            if (this.lbB_View1.Text == "")
            {
                this.cbB_View1.Visible = false;
                this.num2_View1.Visible = false;
            }
            if (this.lbC_View1.Text == "")
            {
                this.cbC_View1.Visible = false;
                this.num3_View1.Visible = false;
            }
            if (this.lbD_View1.Text == "")
            {
                this.cbD_View1.Visible = false;
                this.num4_View1.Visible = false;
            }
            if (this.lbE_View1.Text == "")
            {
                this.cbE_View1.Visible = false;
                this.num5_View1.Visible = false;
            }
            if (this.lbF_View1.Text == "")
            {
                this.cbF_View1.Visible = false;
                this.num6_View1.Visible = false;
            }
            if (this.lbG_View1.Text == "")
            {
                this.cbG_View1.Visible = false;
                this.num7_View1.Visible = false;
            }
            if (this.lbH_View1.Text == "")
            {
                this.cbH_View1.Visible = false;
                this.num8_View1.Visible = false;
            }
            if (this.lbI_View1.Text == "")
            {
                this.cbI_View1.Visible = false;
                this.num9_View1.Visible = false;
            }
            if (this.lbJ_View1.Text == "")
            {
                this.cbJ_View1.Visible = false;
                this.num0_View1.Visible = false;
            }
        }
        else if (ActiveViewIndex == 2)
        {
            if (this.lbA_View2.Text == "")
            {
                this.cbA_View2.Visible = false;
                this.num1_View2.Visible = false;
            }
            if (this.lbB_View2.Text == "")
            {
                this.cbB_View2.Visible = false;
                this.num2_View2.Visible = false;
            }
            if (this.lbC_View2.Text == "")
            {
                this.cbC_View2.Visible = false;
                this.num3_View2.Visible = false;
            }
            if (this.lbD_View2.Text == "")
            {
                this.cbD_View2.Visible = false;
                this.num4_View2.Visible = false;
            }
            if (this.lbE_View2.Text == "")
            {
                this.cbE_View2.Visible = false;
                this.num5_View2.Visible = false;
            }
            if (this.lbF_View2.Text == "")
            {
                this.cbF_View2.Visible = false;
                this.num6_View2.Visible = false;
            }
            if (this.lbG_View2.Text == "")
            {
                this.cbG_View2.Visible = false;
                this.num7_View2.Visible = false;
            }
            if (this.lbH_View2.Text == "")
            {
                this.cbH_View2.Visible = false;
                this.num8_View2.Visible = false;
            }
            if (this.lbI_View2.Text == "")
            {
                this.cbI_View2.Visible = false;
                this.num9_View2.Visible = false;
            }
            if (this.lbJ_View2.Text == "")
            {
                this.cbJ_View2.Visible = false;
                this.num0_View2.Visible = false;
            }
        }
    }
    #endregion

    #region 初始化测试数据

    /// <summary>
    /// Session-backed question list, null until InitArrTestData runs. It holds boxed TestData
    /// values in the order they were drawn, and every handler that reads it relies on the first
    /// request having filled it.
    /// </summary>
    private static ArrayList arrTestData
    {
        get { return (ArrayList)HttpContext.Current.Session["RandTest_Start2.arrTestData"]; }
        set { HttpContext.Current.Session["RandTest_Start2.arrTestData"] = value; }
    }
    /// <summary>
    /// Builds the session question list one style at a time, in arrStyleData order. Each style's
    /// rows are drawn at random by the database, and every text field is converted before it is
    /// stored. It then resets Index and CountIndex and preloads entry 0.
    /// </summary>
    private void InitArrTestData(string Sbjids, int TKID)
    {
        string sTblName;
        string sSQL = "";
        int iStyleID;
        int iStyleNum;

        // ATEST and XTEST yield one row per question. Testid is AllTest.TableID and TestNum is the
        // literal '1', so LIMIT counts questions.
        string sqlATest = "SELECT A.TableID AS Testid,'ATEST' AS Type,'' AS MTitle,D.MainTitle AS Title,D.A,D.B,D.C,D.D,D.E,D.F, '' AS G,'' AS H,'' AS I,'' AS J,D.Answer,'1' AS TestNum,B.Score FROM ATest D INNER JOIN AllTest A ON A.TableName='ATEST' AND A.TableID=D.ATestid INNER JOIN Style B ON B.Styleid=A.Styleid WHERE A.Sbjid IN ({0}) AND A.StyleID={1} AND lower(A.IsFav)='false'";
        // BTEST and A3TEST leave the IN subquery open. ORDER BY RANDOM() LIMIT is appended inside
        // it and the closing parenthesis is added afterwards. The limit therefore picks parent
        // tests, and every item of each picked parent is returned.
        string sqlBTest = "SELECT C.BTestID AS Testid,'BTEST' AS Type,C.MainTitle AS MTitle,D.BTitle AS Title,C.A,C.B,C.C,C.D,C.E,C.F, '' AS G,'' AS H,'' AS I,'' AS J,D.Answer,(SELECT COUNT(*) FROM BTestItem E WHERE E.BTestID=C.BTestID) AS TestNum, (SELECT Score FROM Style WHERE StyleID={0}) AS Score FROM BTest C INNER JOIN BTestItem D ON C.BTestID=D.BTestID WHERE C.BTestID IN ( SELECT TableID FROM AllTest WHERE TableName='BTEST' AND Sbjid IN ({1}) AND StyleID={2} AND lower(IsFav)='false'";
        // Unlike BTEST, which repeats the parent's options A..F on every item, A3TEST takes
        // options A..J from each item row.
        string sqlA3Test = "SELECT C.A3TestID AS Testid,'A3TEST' AS Type,C.FrontTitle AS MTitle,D.A,D.B,D.C,D.D,D.E,D.F,D.G,D.H,D.I,D.J,D.MainTitle AS Title,D.Answer,(SELECT COUNT(*) FROM A3TestItem E WHERE E.A3TestID=C.A3TestID) AS TestNum, (SELECT Score FROM Style WHERE StyleID={0}) AS Score FROM A3Test C INNER JOIN A3TestItem D ON C.A3TestID=D.A3TestID WHERE C.A3TestID IN ( SELECT TableID FROM AllTest WHERE TableName='A3TEST' AND Sbjid IN ({1}) AND StyleID={2}  AND lower(IsFav)='false'";
        string sqlXTest = "SELECT A.TableID AS Testid,'XTEST' AS Type,'' AS MTitle,D.MainTitle AS Title,D.A,D.B,D.C,D.D,D.E,D.F, '' AS G,'' AS H,'' AS I,'' AS J,D.Answer,'1' AS TestNum,B.Score FROM XTest D INNER JOIN AllTest A ON A.TableName='XTEST' AND A.TableID=D.XTestid INNER JOIN Style B ON B.Styleid=A.Styleid WHERE A.Sbjid IN ({0}) AND A.StyleID={1}  AND lower(A.IsFav)='false'";

        arrTestData = new ArrayList();
        foreach (StyleData sd in this.arrStyleData)
        {
            sTblName = sd.sType;
            iStyleID = sd.StyleID;
            iStyleNum = sd.StyleNum;
            // No default branch is needed here, because the Style query only returns the four
            // types listed.
            switch (sTblName)
            {
                case "ATEST":
                    sSQL = string.Format(sqlATest, Sbjids, iStyleID);
                    break;
                case "BTEST":
                    sSQL = string.Format(sqlBTest, iStyleID, Sbjids, iStyleID);
                    break;
                case "A3TEST":
                    sSQL = string.Format(sqlA3Test, iStyleID, Sbjids, iStyleID);
                    break;
                case "XTEST":
                    sSQL = string.Format(sqlXTest, Sbjids, iStyleID);
                    break;
            }
            // When EvviTro.AppInfo.IsMyErr returns true for the value from GetMyLS, each style
            // draws 3 rows, or 3 parent tests for BTEST and A3TEST, whatever count was requested.
            string mykemu = EvviTro.AppInfo.GetMyLS();
            //随机出题3道
            if (EvviTro.AppInfo.IsMyErr(mykemu) == true)
            {
                sSQL += " ORDER BY RANDOM() LIMIT 3";
            }
            else
            {
                sSQL = sSQL + " ORDER BY RANDOM() LIMIT " + iStyleNum.ToString();
            }
            // Closes the subquery opened in the BTEST and A3TEST templates, after the ORDER BY and
            // LIMIT so that both apply inside it.
            if (sTblName == "A3TEST" || sTblName == "BTEST")
            {
                sSQL += ")";
            }

            DataTable dtTest = db.CreateDataTable(sSQL, TKID);
            if (dtTest.Rows.Count > 0)
            {
                foreach (DataRow dr in dtTest.Rows)
                {
                    TestData td = new TestData();

                    td.Testid = int.Parse(dr["Testid"].ToString());
                    td.Type = dr["Type"].ToString();
                    td.MTitle = dr["MTitle"].ToString();
                    // Every text field goes through prg.Html2Text and then prg.SetImage by ref, in
                    // that order, and the rewritten value is what the labels later display.
                    prg.Html2Text(ref td.MTitle);
                    prg.SetImage(ref td.MTitle, TKID);
                    td.Title = dr["Title"].ToString();
                    prg.Html2Text(ref td.Title);
                    prg.SetImage(ref td.Title, TKID);
                    td.Option1 = dr["A"].ToString();
                    prg.Html2Text(ref td.Option1);
                    prg.SetImage(ref td.Option1, TKID);
                    td.Option2 = dr["B"].ToString();
                    prg.Html2Text(ref td.Option2);
                    prg.SetImage(ref td.Option2, TKID);
                    td.Option3 = dr["C"].ToString();
                    prg.Html2Text(ref td.Option3);
                    prg.SetImage(ref td.Option3, TKID);
                    td.Option4 = dr["D"].ToString();
                    prg.Html2Text(ref td.Option4);
                    prg.SetImage(ref td.Option4, TKID);
                    td.Option5 = dr["E"].ToString();
                    prg.Html2Text(ref td.Option5);
                    prg.SetImage(ref td.Option5, TKID);
                    td.Option6 = dr["F"].ToString();
                    prg.Html2Text(ref td.Option6);
                    prg.SetImage(ref td.Option6, TKID);
                    td.Option7 = dr["G"].ToString();
                    prg.Html2Text(ref td.Option7);
                    prg.SetImage(ref td.Option7, TKID);
                    td.Option8 = dr["H"].ToString();
                    prg.Html2Text(ref td.Option8);
                    prg.SetImage(ref td.Option8, TKID);
                    td.Option9 = dr["I"].ToString();
                    prg.Html2Text(ref td.Option9);
                    prg.SetImage(ref td.Option9, TKID);
                    td.Option0 = dr["J"].ToString();
                    prg.Html2Text(ref td.Option0);
                    prg.SetImage(ref td.Option0, TKID);

                    // TestNum is the group size shown as the denominator in the progress label.
                    td.Count = int.Parse(dr["TestNum"].ToString());
                    td.Answer = dr["Answer"].ToString();
                    td.Score = float.Parse(dr["Score"].ToString());

                    td.Prompt = "";
                    td.Reply = "";
                    arrTestData.Add(td);
                }
            }
        }

        // Resetting both counters before InitView makes entry 0 start a new group with CountIndex
        // 1 and preloads it into the _View1 set.
        CountIndex = 1;
        Index = 0;
        InitView();
    }
    #endregion

    #region 功能按钮方法
    /// <summary>
    /// Advances the test by one page. It updates the client timer, refuses to move on while nothing
    /// is checked, stores the reply for the question on screen, flips between views 1 and 2, and
    /// preloads the next entry into the set that is now hidden. Once the list is exhausted, it
    /// shows statistics.
    /// </summary>
    protected void btnNext_View_ServerClick(object sender, EventArgs e)
    {
        //当活动视图为测试统计视图，显示测试统计
        if (this.hdActiveViewIndex.Value == "3")
        {
            ShowTestStatistics();
            this.MultiView1.ActiveViewIndex = 3;
        }

        // Index 0 marks the first click, so the start time is recorded and the client clock starts
        // from 0.
        if (Index == 0)
        {
            BeginTime = DateTime.Now;
            //client time (default is time to begin test)
            this.ltSeconds.Text = "var nowTime = 0;";
            Response.Write("<script language='javascript'>setTimeout('SetTime()', 0);</script>");
        }
        else
        {
            TimeSpan timeSpan = DateTime.Now - BeginTime;//取得时间差
            // Elapsed time rounded to whole seconds; 90.4 seconds becomes 91 only if it reaches
            // 90.5, and a value of exactly 90.5 rounds to the even 90.
            int iTimeSpan = Convert.ToInt32(timeSpan.TotalSeconds);
            //client time
            this.ltSeconds.Text = String.Format("var nowTime = {0};", iTimeSpan);
            Response.Write("<script language='javascript'>setTimeout('SetTime()', 0);</script>");
        }

        // Advanced before the branches. Both refusal paths below undo it, so an unanswered page
        // keeps its position.
        Index++;
        // The first click stores no reply. It shows view 1 and preloads entry 1 into the _View2
        // set, while entry 0 is already in the _View1 set from the first load.
        if (this.MultiView1.ActiveViewIndex == 0)
        {
            this.MultiView1.ActiveViewIndex = 1;
            this.hdActiveViewIndex.Value = "1";
            InitView();
            return;
        }
        else if (this.MultiView1.ActiveViewIndex == 1)
        {
            //需要做提示,未做选择时，不允许翻页
            if (IsReply(1) == false)
            {
                Response.Write("<script language='javascript'>setTimeout('var msg = document.getElementById(\"msg\");msg.style.left = (screen.width / 2 - 200) + \"px\";msg.style.top = (screen.height / 2 - 30) + \"px\";msg.style.display = \"\";', 0);</script>");
                Response.Write("<script language='javascript'>setTimeout('var msg = document.getElementById(\"msg\");msg.style.display = \"none\";',2000);</script>");
                // Undoes the increment, so the next attempt reaches the same page and stores the
                // same reply index.
                Index--;
                return;
            }
            // After the increment, Index - 2 is the entry that was loaded into the _View1 set,
            // which is the one just answered. Trace: on the first load, entry 0 goes into _View1;
            // click one gives Index 1; click two gives Index 2 and stores entry 0.
            SetTestReply(1, Index - 2);

            //题目轮回时做提示
            if (CountIndex == 1)
            {
                Response.Write("<script language='javascript'>setTimeout('var msg = document.getElementById(\"next\");msg.style.display = \"\";msg.style.left = (screen.width / 2 - 100) + \"px\";msg.style.top = (screen.height / 2 - 30) + \"px\";', 0);</script>");
                Response.Write("<script language='javascript'>setTimeout('var msg = document.getElementById(\"next\");msg.style.display = \"none\";',1000);</script>");
            }

            this.MultiView1.ActiveViewIndex = 2;
            this.hdActiveViewIndex.Value = "2";
        }
        else if (this.MultiView1.ActiveViewIndex == 2)
        {
            //需要做提示,未做选择时，不允许翻页
            if (IsReply(2) == false)
            {
                Response.Write("<script language='javascript'>setTimeout('var msg = document.getElementById(\"msg\");msg.style.display = \"\";msg.style.left = (screen.width / 2 - 200) + \"px\";msg.style.top = (screen.height / 2 - 30) + \"px\";', 0);</script>");
                Response.Write("<script language='javascript'>setTimeout('var msg = document.getElementById(\"msg\");msg.style.display = \"none\";',2000);</script>");
                Index--;
                return;
            }
            SetTestReply(2, Index - 2);

            //题目轮回时做提示
            if (CountIndex == 1)
            {
                Response.Write("<script language='javascript'>setTimeout('var msg = document.getElementById(\"next\");msg.style.display = \"\";msg.style.left = (screen.width / 2 - 100) + \"px\";msg.style.top = (screen.height / 2 - 30) + \"px\";', 0);</script>");
                Response.Write("<script language='javascript'>setTimeout('var msg = document.getElementById(\"next\");msg.style.display = \"none\";',1000);</script>");
            }

            this.MultiView1.ActiveViewIndex = 1;
            this.hdActiveViewIndex.Value = "1";
        }

        // Preloads while entries remain. Index equal to Count means the last entry is now on
        // screen with nothing left to load. One click later, Index exceeds Count, the last reply
        // is stored and statistics replace the view. For 2 entries: clicks give Index 1, 2 and
        // then 3, which shows statistics.
        if (Index <= arrTestData.Count - 1)
        {
            InitView();
        }
        else if (Index > arrTestData.Count)
        {
            ShowTestStatistics();
            this.MultiView1.ActiveViewIndex = 3;
            this.hdActiveViewIndex.Value = "3";
        }
    }

    /// <summary>
    /// 存储试题做题数据
    /// </summary>
    /// <param name="index">试题索引</param>
    private void SetTestReply(int ActiveViewIndex, int index)
    {
        // Indexes outside the list are ignored, so no reply is stored for them.
        if (index >= 0 && index < arrTestData.Count)
        {
            TestData td = (TestData)arrTestData[index];
            string sReply = "";
            if (ActiveViewIndex == 1)
            {//计算机视图
                if (this.cbA_View1.Checked) sReply += "A";
                if (this.cbB_View1.Checked) sReply += "B";
                if (this.cbC_View1.Checked) sReply += "C";
                if (this.cbD_View1.Checked) sReply += "D";
                if (this.cbE_View1.Checked) sReply += "E";
                if (this.cbF_View1.Checked) sReply += "F";
                if (this.cbG_View1.Checked) sReply += "G";
                if (this.cbH_View1.Checked) sReply += "H";
                if (this.cbI_View1.Checked) sReply += "I";
                if (this.cbJ_View1.Checked) sReply += "J";
            }
            else if (ActiveViewIndex == 2)
            {//手机视图
                if (this.cbA_View2.Checked) sReply += "A";
                if (this.cbB_View2.Checked) sReply += "B";
                if (this.cbC_View2.Checked) sReply += "C";
                if (this.cbD_View2.Checked) sReply += "D";
                if (this.cbE_View2.Checked) sReply += "E";
                if (this.cbF_View2.Checked) sReply += "F";
                if (this.cbG_View2.Checked) sReply += "G";
                if (this.cbH_View2.Checked) sReply += "H";
                if (this.cbI_View2.Checked) sReply += "I";
                if (this.cbJ_View2.Checked) sReply += "J";
            }
            td.Reply = sReply;
            // TestData is a struct, so td is a copy of the boxed entry. Replacing the element at
            // the same index is what puts the new Reply back into the list.
            arrTestData.RemoveAt(index);
            arrTestData.Insert(index, td);
        }
    }
    #endregion

    #region 显示测试统计视图
    /// <summary>
    /// 显示测试统计视图
    /// </summary>
    private void ShowTestStatistics()
    {
        // Counts every entry, so each item of a BTEST or A3TEST group counts as its own question.
        // Entries are tallied into per-type buckets and a grand total, and Table1 gets one row per
        // non-empty type plus a total row.
        double sumTestScore = 0;//总分
        double sumTestRightScore = 0;//总正确分
        int sumTestCount = 0;//总题数
        int sumTestRightCount = 0;//总正确题数

        double sumAScore = 0;//单元分
        double sumARightScore = 0;//单元正确分
        int sumACount = 0;//单元题数
        int sumARightCount = 0;//单元正确题数

        double sumA3Score = 0;//案例综合分
        double sumA3RightScore = 0;//案例综合正确分
        int sumA3Count = 0;//案例综合题数
        int sumA3RightCount = 0;//案例综合正确题数

        double sumBScore = 0;//组合选择分
        double sumBRightScore = 0;//组合选择正确分
        int sumBCount = 0;//组合选择题数
        int sumBRightCount = 0;//组合选择正确题数

        double sumXScore = 0;//组合分
        double sumXRightScore = 0;//组合正确分
        int sumXCount = 0;//组合题数
        int sumXRightCount = 0;//组合正确题数

        foreach (TestData td in arrTestData)
        {
            if (td.Type == "ATEST")
            {
                sumACount = sumACount + 1;
                sumAScore = sumAScore + td.Score;
                // Correctness is exact string equality between the stored answer and the
                // A..J-ordered reply. An entry with no stored reply has "" and only matches an
                // empty answer.
                if (td.Answer == td.Reply)
                {
                    sumARightCount = sumARightCount + 1;
                    sumARightScore = sumARightScore + td.Score;
                }
            }
            else if (td.Type == "A3TEST")
            {
                sumA3Count = sumA3Count + 1;
                sumA3Score = sumA3Score + td.Score;
                if (td.Answer == td.Reply)
                {
                    sumA3RightCount = sumA3RightCount + 1;
                    sumA3RightScore = sumA3RightScore + td.Score;
                }
            }
            else if (td.Type == "BTEST")
            {
                sumBCount = sumBCount + 1;
                sumBScore = sumBScore + td.Score;
                if (td.Answer == td.Reply)
                {
                    sumBRightCount = sumBRightCount + 1;
                    sumBRightScore = sumBRightScore + td.Score;
                }
            }
            else if (td.Type == "XTEST")
            {
                sumXCount = sumXCount + 1;
                sumXScore = sumXScore + td.Score;
                if (td.Answer == td.Reply)
                {
                    sumXRightCount = sumXRightCount + 1;
                    sumXRightScore = sumXRightScore + td.Score;
                }
            }
            //总分
            sumTestCount = sumTestCount + 1;
            sumTestScore = sumTestScore + td.Score;
        }

        // The total correct figures are summed from the four type buckets, while the total count
        // and score come from every entry in the loop.
        sumTestRightCount = sumARightCount + sumA3RightCount + sumBRightCount + sumXRightCount;
        sumTestRightScore = sumARightScore + sumA3RightScore + sumBRightScore + sumXRightScore;

        //单元
        if (sumACount > 0)
        {
            this.Table1.Rows.Add(ShowOneRow("ATEST", sumACount, sumARightCount, sumAScore, sumARightScore));
        }
        //案例综合
        if (sumA3Count > 0)
        {
            this.Table1.Rows.Add(ShowOneRow("A3TEST", sumA3Count, sumA3RightCount, sumA3Score, sumA3RightScore));
        }
        //组合选择
        if (sumBCount > 0)
        {
            this.Table1.Rows.Add(ShowOneRow("BTEST", sumBCount, sumBRightCount, sumBScore, sumBRightScore));
        }
        //组合
        if (sumXCount > 0)
        {
            this.Table1.Rows.Add(ShowOneRow("XTEST", sumXCount, sumXRightCount, sumXScore, sumXRightScore));
        }
        //总体
        if (sumTestCount > 0)
        {
            this.Table1.Rows.Add(ShowOneRow("合计", sumTestCount, sumTestRightCount, sumTestScore, sumTestRightScore));
        }
    }

    /// <summary>
    /// 显示一行
    /// </summary>
    /// <param name="TableName">单元、案例、组合表</param>
    /// <param name="TestCount">总题数</param>
    /// <param name="TestRightCount">正确题数</param>
    /// <param name="TestScore">总分</param>
    /// <param name="TestRightScore">正确分</param>
    /// <returns></returns>
    private HtmlTableRow ShowOneRow(string TableName, int TestCount, int TestRightCount, double TestScore, double TestRightScore)
    {
        // Builds one six-cell row: label, question count, correct count, total score, correct
        // score and correct-score ratio. All cells are centered with a #CCCCCC border.
        double dAlignScore;
        HtmlTableRow thisRow = new HtmlTableRow();

        HtmlTableCell thisCell = new HtmlTableCell();
        thisCell.InnerText = TableName;
        thisCell.Align = "center";
        thisCell.BorderColor = "#CCCCCC";
        thisRow.Cells.Add(thisCell);

        thisCell = new HtmlTableCell();
        thisCell.InnerText = TestCount.ToString();
        thisCell.Align = "center";
        thisCell.BorderColor = "#CCCCCC";
        thisRow.Cells.Add(thisCell);

        thisCell = new HtmlTableCell();
        thisCell.InnerText = TestRightCount.ToString();
        thisCell.Align = "center";
        thisCell.BorderColor = "#CCCCCC";
        thisRow.Cells.Add(thisCell);

        thisCell = new HtmlTableCell();
        thisCell.InnerText = TestScore.ToString();
        thisCell.Align = "center";
        thisCell.BorderColor = "#CCCCCC";
        thisRow.Cells.Add(thisCell);

        thisCell = new HtmlTableCell();
        thisCell.InnerText = TestRightScore.ToString();
        thisCell.Align = "center";
        thisCell.BorderColor = "#CCCCCC";
        thisRow.Cells.Add(thisCell);

        // The ratio is correct score over total score, formatted as a percentage in the current
        // culture. For 6 of 8 points it is 0.75, shown as about "75.00 %". A total of 0 gives NaN.
        dAlignScore = TestRightScore / TestScore;
        thisCell = new HtmlTableCell();
        thisCell.InnerText = dAlignScore.ToString("p");
        thisCell.Align = "center";
        thisCell.BorderColor = "#CCCCCC";
        thisRow.Cells.Add(thisCell);

        return thisRow;
    }
    #endregion

    #region 功能方添加
    /// <summary>
    /// 清除某页中可选项的选择
    /// </summary>
    /// <param name="ActiveViewIndex"></param>
    private void ResetCheckBox(int ActiveViewIndex)
    {
        // Unchecks all ten boxes of set 1 or set 2. Any other argument changes nothing.
        if (ActiveViewIndex == 1)//计算机视图
        {
            this.cbA_View1.Checked = false;
            this.cbB_View1.Checked = false;
            this.cbC_View1.Checked = false;
            this.cbD_View1.Checked = false;
            this.cbE_View1.Checked = false;
            this.cbF_View1.Checked = false;
            this.cbG_View1.Checked = false;
            this.cbH_View1.Checked = false;
            this.cbI_View1.Checked = false;
            this.cbJ_View1.Checked = false;
        }
        else if (ActiveViewIndex == 2)//手机视图
        {
            this.cbA_View2.Checked = false;
            this.cbB_View2.Checked = false;
            this.cbC_View2.Checked = false;
            this.cbD_View2.Checked = false;
            this.cbE_View2.Checked = false;
            this.cbF_View2.Checked = false;
            this.cbG_View2.Checked = false;
            this.cbH_View2.Checked = false;
            this.cbI_View2.Checked = false;
            this.cbJ_View2.Checked = false;
        }
    }

    /// <summary>
    /// 是否做题
    /// </summary>
    /// <param name="ActiveViewIndex"></param>
    /// <returns></returns>
    private bool IsReply(int ActiveViewIndex)
    {
        // Returns true at the first checked box of the chosen set. It returns false when none are
        // checked or when the argument is neither 1 nor 2.
        if (ActiveViewIndex == 1)//计算机视图
        {
            if (this.cbA_View1.Checked == true) return true;
            if (this.cbB_View1.Checked == true) return true;
            if (this.cbC_View1.Checked == true) return true;
            if (this.cbD_View1.Checked == true) return true;
            if (this.cbE_View1.Checked == true) return true;
            if (this.cbF_View1.Checked == true) return true;
            if (this.cbG_View1.Checked == true) return true;
            if (this.cbH_View1.Checked == true) return true;
            if (this.cbI_View1.Checked == true) return true;
            if (this.cbJ_View1.Checked == true) return true;
        }
        else if (ActiveViewIndex == 2)//手机视图
        {
            if (this.cbA_View2.Checked == true) return true;
            if (this.cbB_View2.Checked == true) return true;
            if (this.cbC_View2.Checked == true) return true;
            if (this.cbD_View2.Checked == true) return true;
            if (this.cbE_View2.Checked == true) return true;
            if (this.cbF_View2.Checked == true) return true;
            if (this.cbG_View2.Checked == true) return true;
            if (this.cbH_View2.Checked == true) return true;
            if (this.cbI_View2.Checked == true) return true;
            if (this.cbJ_View2.Checked == true) return true;
        }
        return false;
    }

    /// <summary>
    /// 只保留以逗号分隔的整数编号
    /// </summary>
    /// <param name="ids"></param>
    /// <returns></returns>
    private static string ToIdList(string ids)
    {
        // Splits on commas, trims each part and keeps only parts that parse as int, written back
        // in canonical form. For example " 3, x,05" gives "3,5", and input with no valid ids gives
        // "".
        ArrayList arrIds = new ArrayList();
        foreach (string sId in ids.Split(','))
        {
            int iId;
            if (int.TryParse(sId.Trim(), out iId))
            {
                arrIds.Add(iId.ToString());
            }
        }
        return string.Join(",", (string[])arrIds.ToArray(typeof(string)));
    }
    #endregion
}
