/*
 * Builds a per-type summary of the questions stored for one random exam paper. Page_Load reads
 * RandExamLogID from the query string, shows the exam name from RandExamLog, then calls
 * CreatePage. CreatePage reads the AllTest rows joined to Style, ordered by style name, and asks
 * GetOneTestInfo for each row's sub-question count and score; GetOneTestInfo uses GetStyleScore
 * and, for B and A3 types, the item-count queries. Consecutive rows of one style are summed into a
 * single table row written by WriteTable, and a total row follows when there is more than one
 * style. The helpers open their own RandExamLogTestdb from the TKID and RandExamLogID kept in
 * ViewState, so both must be set before CreatePage runs.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using EvviTro;

/// <summary>
/// 随机试卷必选题信息统计（仿 Admin_ExamLog_TestInfo，读 ExamMaindb/RandExamLogTest_n.db；由 Admin_RandExamLog_Test1 链接）
/// </summary>
public partial class Admin_RandExamLog_TestInfo : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        Admin_CheckLogin.CheckLogin(this);
        if (!IsPostBack)
        {
            //由于所有的试题都在一个表中，所以题库编号设为“-1”，方便管理
            ViewState["TKID"] = "-1";
            // Without the parameter the page shows a message and Response.End stops it, so the
            // code below can rely on ViewState holding the id.
            if (Request.QueryString["RandExamLogID"] != null)
                ViewState["RandExamLogID"] = Request.QueryString["RandExamLogID"].ToString().Trim();
            else
            {
                prg.WriteMSG(Page, "必须要有RandExamLogID参数！");
                Response.End();
            }
            // int.Parse turns the id into a number before it goes into the query text; a
            // non-numeric value throws here.
            string strSql = string.Format("SELECT ExamName FROM RandExamLog WHERE RandExamLogID={0}"
                , int.Parse(ViewState["RandExamLogID"].ToString()));
            DataTable dt = Userdb.CreateDataTable(strSql);
            if (dt.Rows.Count > 0)
            {
                lblExamName.Text = dt.Rows[0]["ExamName"].ToString() + "　　试题信息统计";
            }
            else
            {
                // A missing exam shows a message and ends the response, so no table is built.
                prg.WriteMSG(Page, string.Format("没有找到试题编号为{0}的试卷，可能已经被删除，请检查！", ViewState["RandExamLogID"].ToString()));
                Response.End();
            }
            //调用生成小卷的函数
            int RandExamLogID = int.Parse(ViewState["RandExamLogID"].ToString());
            int TKID = int.Parse(ViewState["TKID"].ToString());
            // Runs only on the first load; later rebuilds come from btnRefresh_Click.
            CreatePage(RandExamLogID, TKID);
        }
    }
    //返回该类试题的分值
    private double GetStyleScore(int Styleid)
    {
        // Score is the value of one sub-question of this style; B and A3 totals multiply it.
        string strSql = "SELECT Score FROM Style WHERE Styleid={0}";
        strSql = string.Format(strSql, Styleid);
        RandExamLogTestdb db = new RandExamLogTestdb(int.Parse(ViewState["TKID"].ToString()), int.Parse(ViewState["RandExamLogID"].ToString()));
        DataTable dt = db.CreateDataTable(strSql);
        db.CloseConnection();

        if (dt.Rows.Count > 0)
        {
            return Convert.ToDouble(dt.Rows[0]["Score"].ToString());
        }
        else
        {
            // A missing Style row throws rather than returning 0, so a bad Styleid stops the
            // build.
            throw new Exception(string.Format("表Style中没有Style={0}的数据，请检查！", Styleid));
        }
    }
    //返回A3题小题的个数
    private int GetA3TestItemCount(int AllTestid, int TKID)
    {
        // Counts the A3TestItem rows whose A3Testid equals this AllTest row's Tableid; COUNT
        // always returns one row, so Rows[0] exists.
        string strSql = "SELECT COUNT(*) FROM AllTest A,A3TestItem B WHERE A.Tableid=B.A3Testid AND A.AllTestid={0}";
        strSql = string.Format(strSql, AllTestid);
        RandExamLogTestdb db = new RandExamLogTestdb(int.Parse(ViewState["TKID"].ToString()), int.Parse(ViewState["RandExamLogID"].ToString()));
        DataTable dt = db.CreateDataTable(strSql);
        db.CloseConnection();

        return int.Parse(dt.Rows[0][0].ToString());
    }
    //返回B题小题的个数
    private int GetBTestItemCount(int AllTestid, int TKID)
    {
        // Same count as the A3 query, but over BTestItem joined on BTestid.
        string strSql = "SELECT COUNT(*) FROM AllTest A,BTestItem B WHERE A.Tableid=B.BTestid AND A.AllTestid={0}";
        strSql = string.Format(strSql, AllTestid);
        RandExamLogTestdb db = new RandExamLogTestdb(int.Parse(ViewState["TKID"].ToString()), int.Parse(ViewState["RandExamLogID"].ToString()));
        DataTable dt = db.CreateDataTable(strSql);
        db.CloseConnection();

        return int.Parse(dt.Rows[0][0].ToString());
    }
    //返回该试题的题的个数与分值
    private void GetOneTestInfo(string StyleType, int AllTestid, int TKID, int Styleid, ref int TestLittleCount, ref double Score, ref double StyleScore)
    {
        // Example: StyleScore 2 and a BTEST with 5 items gives TestLittleCount 5 and Score 10; an
        // ATEST gives 1 and 2.
        StyleScore = GetStyleScore(Styleid);
        switch (StyleType)
        {
            case "ATEST":
                TestLittleCount = 1;
                Score = StyleScore;
                break;
            case "XTEST":
                TestLittleCount = 1;
                Score = StyleScore;
                break;
            case "BTEST":
                TestLittleCount = GetBTestItemCount(AllTestid, TKID);
                Score = StyleScore * TestLittleCount;
                break;
            case "A3TEST":
                TestLittleCount = GetA3TestItemCount(AllTestid, TKID);
                Score = StyleScore * TestLittleCount;
                break;
            case "JDTEST":
                TestLittleCount = 1;
                Score = StyleScore;
                break;
            case "TKTEST":
                TestLittleCount = 1;
                Score = StyleScore;
                break;
            case "PDTEST":
                TestLittleCount = 1;
                Score = StyleScore;
                break;
            default:
                // An unknown type ends the response, leaving the ref values at the zeros the
                // caller set.
                prg.WriteMSG(Page, string.Format("题型[{0}]暂无处理方式，请与作者联系！", StyleType));
                Response.End();
                break;
        }
    }
    /// <summary>
    /// Appends one row of five cells: style name, question count, sub-question count, score of one
    /// sub-question, and total score.
    /// </summary>
    private void WriteTable(string TestStyle, int TestCount, int TestLittleCount, double TestScore, double StyleScore)
    {
        HtmlTableRow tr = new HtmlTableRow();
        HtmlTableCell td1 = new HtmlTableCell();
        HtmlTableCell td2 = new HtmlTableCell();
        HtmlTableCell td3 = new HtmlTableCell();
        HtmlTableCell td4 = new HtmlTableCell();
        HtmlTableCell td5 = new HtmlTableCell();

        td1.Attributes.Add("class", "forumrow");
        td2.Attributes.Add("class", "forumrow");
        td3.Attributes.Add("class", "forumrow");
        td4.Attributes.Add("class", "forumrow");
        td5.Attributes.Add("class", "forumrow");

        td1.InnerText = TestStyle;
        td1.Align = "center";
        tr.Cells.Add(td1);

        td2.InnerText = TestCount.ToString();
        td2.Align = "center";
        tr.Cells.Add(td2);

        td3.InnerText = TestLittleCount.ToString();
        td3.Align = "center";
        tr.Cells.Add(td3);

        //合计行处理
        if (TestStyle != "合计")
            td4.InnerText = StyleScore.ToString();
        // The 合计 row leaves this cell empty, because the StyleScore passed for it is only the last
        // group's value.
        td4.Align = "center";
        tr.Cells.Add(td4);

        td5.InnerText = TestScore.ToString();
        tr.Cells.Add(td5);

        tblTest.Rows.Add(tr);
    }
    //清空其中已有的行
    private void ClearTable()
    {
        //如果多于四行则删除后面的行
        if (tblTest.Rows.Count > 4)
        {
            // Removes from the last index down to 4 so removals don't shift the rows still to be
            // visited; rows 0 to 3 stay. Example: 7 rows removes indexes 6, 5 and 4.
            int MaxRow = tblTest.Rows.Count - 1;
            for (int i = MaxRow; i > 3; i--)
            {
                HtmlTableRow hr = tblTest.Rows[i];
                tblTest.Rows.Remove(hr);
            }
        }
    }
    private void CreatePage(int RandExamLogID, int TKID)
    {
        // Cleared first so that a refresh does not add new rows after the old ones.
        ClearTable();
        //由于试题表合并，所以试题库编号都为-1
        RandExamLogTestdb db = new RandExamLogTestdb(TKID, RandExamLogID);

        //由于试卷在一起，所以要枚举其中的
        string strSql = "SELECT AllTestid FROM AllTest";
        DataTable dt = db.CreateDataTable(strSql);
        string strAllid = "";
        if (dt.Rows.Count > 0)
        {
            foreach (DataRow dr in dt.Rows)
            {
                strAllid += dr["AllTestid"].ToString() + ",";
            }
            // Every id already ends with a comma, so the list is doubled and "-1" closes it.
            // Example: ids 5 and 9 give "5,9,5,9,-1"; repeated ids do not change the IN result.
            strAllid = strAllid + strAllid + "-1";
        }
        strAllid=strAllid.Trim();//进行下格式化

        // ORDER BY Style keeps rows of one style next to each other, which the grouping loop
        // needs.
        strSql = "SELECT A.AllTestid,B.Styleid,B.Style,B.Type FROM AllTest A,Style B WHERE A.Styleid=B.Styleid  AND A.AllTestid IN ({0}) ORDER BY B.Style";
        strSql = string.Format(strSql, strAllid);
        DataTable testdt = db.CreateDataTable(strSql);
        // "开始" marks that no group has started yet, so the first row does not write a row.
        string TitleStyle = "开始";//记录题目的题的类型
        int TitleCount = 0;//记录当前类型题的条数		
        int TitleTestCount = 0;//记录当前类题下的小题数目
        double TitleScore = 0;//记录当前类型题的得分		

        int Count = 0;//记录所有的试题量
        int LittleCount = 0;//记录所有的小题量
        double Score = 0;//记录所有的得分

        //显示关于题目信息的变量
        string TestStyle;
        string TestStyleName;//题目类型
        int AllTestid;
        int Styleid;
        double Score2;//实际的题总分，如B题5道，实际得分为5的10倍
        int TestLittleCount;//实际的子项目数
        double StyleScore;//一个小题的分数
        double TitleStyleScore = 0;//记录当前类型题一个小题的分数

        //在此逐条枚举里面的数据
        int ItemCount = 0;
        foreach (DataRow dr in testdt.Rows)
        {
            TestStyle = dr["Type"].ToString().Trim();
            TestStyleName = dr["Style"].ToString().Trim();
            AllTestid = Int32.Parse(dr["AllTestid"].ToString());
            Styleid = Int32.Parse(dr["Styleid"].ToString());

            Score2 = 0;
            TestLittleCount = 0;
            StyleScore = 0;
            GetOneTestInfo(TestStyle, AllTestid, TKID, Styleid, ref TestLittleCount, ref Score2, ref StyleScore);

            Count++;

            //累计总数					
            LittleCount = LittleCount + TestLittleCount;
            Score = Score + Score2;

            // A new style name writes out the previous group and starts a new one. Example: styles
            // X, X, Y write the X row with count 2 when Y arrives, and the Y row is written after
            // the loop.
            if (TitleStyle != TestStyleName)
            {
                ItemCount = ItemCount + 1;
                if (TitleStyle != "开始")
                {
                    WriteTable(TitleStyle, TitleCount, TitleTestCount, TitleScore, TitleStyleScore);
                }
                TitleStyle = TestStyleName;
                TitleCount = 1;
                TitleTestCount = TestLittleCount;
                TitleScore = Score2;
                // The per-sub-question score of a group is taken from its first row.
                TitleStyleScore = StyleScore;
            }
            else
            {
                TitleCount = TitleCount + 1;
                TitleTestCount = TitleTestCount + TestLittleCount;
                TitleScore = TitleScore + Score2;
            }
        }

        //行加入tblTest中
        if (TitleStyle != "开始")
            WriteTable(TitleStyle, TitleCount, TitleTestCount, TitleScore, TitleStyleScore);

        //如果多于一类通题，则计算总数
        if (ItemCount > 1)
        {
            // The total row appears only when two or more style groups were written.
            WriteTable("合计", Count, LittleCount, Score, TitleStyleScore);
        }
        db.CloseConnection();
    }
    /// <summary>
    /// Rebuilds the table from the ids kept in ViewState.
    /// </summary>
    protected void btnRefresh_Click(object sender, EventArgs e)
    {
        int RandExamLogID = int.Parse(ViewState["RandExamLogID"].ToString());
        int TKID = int.Parse(ViewState["TKID"].ToString());
        CreatePage(RandExamLogID, TKID);
    }
    protected void btnBack_Click(object sender, EventArgs e)
    {
        // Returns to the list page for the same exam.
        Response.Redirect(string.Format("Admin_RandExamLog_Test1.aspx?RandExamLogID={0}", ViewState["RandExamLogID"].ToString()));
    }
}
