/*
 * Manages the chapters of one subject in a question bank given by the TKID and Sbjid query
 * strings: a paged GridView, an add/edit panel and row deletion. Every write goes both through db
 * with TKID and to EvviTro.UserTestdb, where the copy is found by TKID together with OldCptid or
 * OldAllTestid. The Operation value in ViewState tells btnOK_Click whether to insert ("add", set
 * by btnAdd_Click) or update ("change", set by GridView1_RowEditing, which also stores Cptid).
 * Deleting a chapter first removes each of its questions, their item rows and explanations in both
 * stores.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.OleDb;
using System.Data.SqlClient;
using EvviTro;

public partial class Admin_TK_Chapter_Manage : System.Web.UI.Page
{
    /// <summary>
    /// Kept in ViewState so the choice survives the postback between opening the panel and pressing
    /// OK. When it is null, btnOK_Click writes nothing and only rebinds the grid.
    /// </summary>
    private string Operation { get { return ViewState["Operation"] as string; } set { ViewState["Operation"] = value; } }

    protected void Page_Load(object sender, EventArgs e)
    {
        Admin_CheckLogin.CheckLogin(this);
        // The page is set up only when TKID is given; Sbjid must then also be present and numeric,
        // or parsing throws.
        if (!Page.IsPostBack && Request.QueryString["TKID"] != null)
        {
            if (Request.QueryString["Name"] != null)
            {
                // The name is HTML-encoded before it is placed in the label.
                lbName.Text = HttpUtility.HtmlEncode(Request.QueryString["Name"].ToString());
            }
            int TKID = Int32.Parse(Request.QueryString["TKID"].ToString().Trim());
            int Sbjid = Int32.Parse(Request.QueryString["Sbjid"].ToString().Trim());
            GridView1DataBind(TKID, Sbjid);
            AddSourceItems(TKID);
            //显示章节的操作
            ViewState["TKID"] = TKID.ToString();
            // TKID and Sbjid are stored in ViewState because postback handlers read them from
            // there, not from the query string.
            ViewState["Sbjid"] = Sbjid.ToString();
            // Hides the prompt table and shows the data table.
            tablePrompt.Style.Add("display", "none");
            tableDatas.Style.Add("display", "");
        }
    }

    //添加来源
    private void AddSourceItems(int TKID)
    {
        // Clears the list first so repeated calls do not duplicate the items. An empty Source
        // table yields a single "无来源" item with value "-1".
        ddlSource.Items.Clear();
        string sql = "SELECT Srcid, Source FROM [Source] ORDER BY Sortid";
        DataTable dt = db.CreateDataTable(sql, TKID);
        if (dt.Rows.Count > 0)
        {
            string ItemText, ItemValue;
            foreach (DataRow dr in dt.Rows)
            {
                ItemText = dr["Source"].ToString(); ;
                ItemValue = dr["Srcid"].ToString();

                ddlSource.Items.Add(new ListItem(ItemText, ItemValue));
            }
        }
        else
        {
            ddlSource.Items.Add(new ListItem("无来源", "-1"));
        }
    }

    /// <summary>
    /// The page number comes from the "page" query string and defaults to 1.
    /// </summary>
    private void GridView1DataBind(int TKID, int Sbjid)
    {
        int AddPage = 1;
        if (Request.QueryString["page"] != null)
        {
            AddPage = Convert.ToInt32(Request.QueryString["page"].ToString());
        }

        int pageSize = 20;//每页记录
        string strPage = "Admin_TK_Chapter_Manage.aspx?TKID=" + TKID + "&Sbjid=" + Sbjid + "&";//页面的Url

        int iRecord = 0;//总记录
        //得到记录的总数
        if (AddPage > 0)
        {
            // The record count is fetched only for a positive page number; otherwise iRecord stays
            // 0.
            DataTable dt = db.CreateDataTable("SELECT COUNT(Cptid) FROM [Chapter] WHERE Sbjid=" + Sbjid, TKID);
            iRecord = Int32.Parse(dt.Rows[0][0].ToString());
        }

        string s1 = "";//用户用快捷键操纵时所跳转到的页面
        string s2 = "";
        string s3 = "";

        int p;//存储分页函数返回

        // Pager markup is built from the record count, page size, current page and base URL.
        lt_MultiPage.Text = prg.MultiPage(iRecord, pageSize, AddPage, strPage, s1, s2, s3, out p);

        //正常情况下列出数据
        string strSql;
        // Page 1 uses LIMIT only. A later page skips pageSize * (page - 1) rows: page 3 gives
        // LIMIT 20 OFFSET 40, which is rows 41 to 60.
        if (AddPage == 1)
        {
            // The inner join with Source means a chapter whose SrcID has no Source row is not
            // listed.
            strSql = "SELECT A.Cptid,A.Chapter,A.Sortid,A.TestCount,B.Srcid,B.Source FROM [Chapter] A, [Source] B WHERE A.SrcID=B.Srcid AND Sbjid="
            + Sbjid + " ORDER BY A.Sortid,[Cptid] DESC LIMIT {0}";

            strSql = string.Format(strSql, pageSize);
        }
        else
        {
            strSql = "SELECT A.Cptid,A.Chapter,A.Sortid,A.TestCount,B.Srcid,B.Source FROM [Chapter] A, [Source] B WHERE A.SrcID=B.Srcid AND Sbjid="
            + Sbjid + " ORDER BY A.Sortid,[Cptid] DESC LIMIT {0} OFFSET {1}";
            strSql = string.Format(strSql, pageSize, pageSize * (AddPage - 1));
        }

        DataTable dt2 = db.CreateDataTable(strSql, TKID);
        GridView1.DataSource = dt2;
        GridView1.DataBind();
    }

    protected void btnOK_Click(object sender, EventArgs e)
    {
        string strSql = "";


        string Chapter;
        string Sortid = "1";
        int TKID = Int32.Parse(ViewState["TKID"].ToString());
        int Sbjid = Int32.Parse(ViewState["Sbjid"].ToString());//所属学科

        // SelectedValue is "-1" when only the placeholder source is present.
        int Srcid = int.Parse(ddlSource.SelectedValue);
        // Single quotes are doubled so the name can sit inside the quoted SQL literals below.
        Chapter = tbxChapter.Text.Replace("'", "''");
        int SortNum;
        // Sortid stays "1" when the sort box is empty or not an integer.
        if (tbxSort.Text.Trim() != "" && int.TryParse(tbxSort.Text.Trim(), out SortNum))
            Sortid = SortNum.ToString();
        if (Operation == "add")
        {
            // The same name under the same subject and source is refused with a message, and
            // nothing is inserted.
            strSql = string.Format("SELECT * FROM [Chapter] WHERE [Chapter]='{0}' AND [Sbjid]={1} AND [Srcid]={2}", Chapter, Sbjid, Srcid);
            DataTable dt = db.CreateDataTable(strSql, TKID);
            if (dt.Rows.Count > 0)
            {
                prg.ShowMSG(Page, "本章节名已存在！");
                return;
            }

            //取章节的最大ID
            int Cptid = db.GetMaxID("Cptid", "Chapter", TKID) + 1;
            // The new id is the maximum plus one but at least 1000: a maximum of 250 gives 1000,
            // and a maximum of 1200 gives 1201.
            if (Cptid < 1000)
            {
                Cptid = 1000;
            }

            //插入章节
            strSql = "INSERT INTO [Chapter](Cptid, Chapter, Sbjid, Srcid, Sortid, Enabled, TestCount, TestedNum, S, E) VALUES({0},'{1}',{2},{3},{4},'{5}', 0, 0, '', '{6}')";
            // Enabled is written as the formatted true ('True') and E as 'False'; TestCount and
            // TestedNum start at 0.
            strSql = string.Format(strSql, Cptid, Chapter, Sbjid, Srcid, Sortid, true, false);
            db.ExecuteSQL(strSql, TKID);

            //作个同步添加到两个题库中

            int Cptid2 = EvviTro.UserTestdb.GetMaxID("Cptid", "Chapter") + 1;
            // The copy gets its own Cptid from the user store's maximum, plus TKID and OldCptid
            // equal to the bank's Cptid, which the update and delete use to find it.
            strSql = "INSERT INTO [Chapter](Cptid, Chapter, Sbjid, Srcid, Sortid, Enabled, TestCount, TestedNum, S, E,TKID,OldCptid) VALUES({0},'{1}',{2},{3},{4},'{5}', 0, 0, '', '{6}',{7},{8})";
            strSql = string.Format(strSql, Cptid2, Chapter, Sbjid, Srcid, Sortid, true, false, TKID, Cptid);
            EvviTro.UserTestdb.ExecuteSQL(strSql);

            // The logged statement is the user-store insert.
            prg.AddOperateLog(Page, "添加章节", strSql);
        }
        else if (Operation == "change")
        {
            // Cptid comes from ViewState, set by GridView1_RowEditing when the row was opened.
            int Cptid = int.Parse(ViewState["Cptid"].ToString());

            //更新章节
            strSql = "UPDATE [Chapter] SET [Chapter]='{0}',[Sortid]={1}, [Enabled]='{2}', [Sbjid]={3}, [Srcid]={4} WHERE [Cptid]={5}";
            strSql = string.Format(strSql, Chapter, Sortid, true, Sbjid, Srcid, Cptid);
            db.ExecuteSQL(strSql, TKID);
            //更新同步表
            strSql = "UPDATE [Chapter] SET [Chapter]='{0}',[Sortid]={1}, [Enabled]='{2}', [Sbjid]={3}, [Srcid]={4} WHERE TKID={5} AND [OldCptid]={6}";
            // The copy is matched by TKID and OldCptid rather than by its own Cptid.
            strSql = string.Format(strSql, Chapter, Sortid, true, Sbjid, Srcid, TKID, Cptid);
            EvviTro.UserTestdb.ExecuteSQL(strSql);

            prg.AddOperateLog(Page, "更新章节", strSql);
        }

        // The grid is rebound so the change shows, then the panel is hidden.
        GridView1DataBind(TKID, Sbjid);
        tableAdd.Style.Add("display", "none");
    }
    protected void btnCancel_Click(object sender, EventArgs e)
    {
        tableAdd.Style.Add("display", "none");
    }
    protected void btnAdd_Click(object sender, EventArgs e)
    {
        Operation = "add";
        lblCaption.Text = "添加章节";
        tbxChapter.Text = "";
        tbxSort.Text = "";
        tableAdd.Style.Add("display", "");
    }
    protected void GridView1_RowEditing(object sender, GridViewEditEventArgs e)
    {
        Operation = "change";
        lblCaption.Text = "修改章节";
        // Cells 1, 2, 3 and 6 are read as Cptid, Srcid, chapter name and sort order. The name is
        // HTML-decoded so encoded entities in the cell text turn back into the plain name.
        ViewState["Cptid"] = GridView1.Rows[e.NewEditIndex].Cells[1].Text.Trim();
        ddlSource.SelectedValue = GridView1.Rows[e.NewEditIndex].Cells[2].Text.Trim();
        tbxChapter.Text = HttpUtility.HtmlDecode(GridView1.Rows[e.NewEditIndex].Cells[3].Text).Trim();
        tbxSort.Text = GridView1.Rows[e.NewEditIndex].Cells[6].Text.Trim();
        tableAdd.Style.Add("display", "");
    }
    protected void GridView1_RowDeleting(object sender, GridViewDeleteEventArgs e)
    {
        // Cptid is read from cell 1, the column hidden in GridView1_RowCreated.
        int Cptid = int.Parse(GridView1.Rows[e.RowIndex].Cells[1].Text.Trim());
        int TKID = int.Parse(ViewState["TKID"].ToString());

        //加入一个过程，删除该章节的所有试题
        //TableName,TableID,EplID
        string strSql = "SELECT AllTestid,TableName,TableID,EplID FROM AllTest WHERE Cptid=" + Cptid;
        // Lists every question of the chapter so each can be removed from both stores before the
        // chapter row itself.
        DataTable dt = db.CreateDataTable(strSql, TKID);

        if (dt.Rows.Count > 0)
        {
            string AllTestid;
            string TableName;
            string TableID;
            int EplID;
            int TestTableID;//用户库中的表名
            int TestEplID;//用户库中的EplID
            string strTest;//用于删除用户表的语句
            foreach (DataRow dr in dt.Rows)
            {
                AllTestid = dr["AllTestid"].ToString();
                TableName = dr["TableName"].ToString();
                TableID = dr["TableID"].ToString();
                EplID = int.Parse(dr["EplID"].ToString());

                TestTableID = EvviTro.UserTestdb.GetTableid(TKID, int.Parse(AllTestid));
                TestEplID = EvviTro.UserTestdb.GetEplid(TKID, int.Parse(AllTestid));
                // The user-store table id and EplID are looked up by TKID and AllTestid before any
                // of this question's rows are deleted.
                strTest = "";
                //必须一个个判断，不能简单的加参数TableName,PRG_DeleteTable2，因为有B题，A3题的问题
                if (TableName == "ATEST")
                {
                    strSql = string.Format("DELETE FROM [ATest] WHERE ATestid={0}", TableID);
                    strTest = string.Format("DELETE FROM [ATest] WHERE ATestid={0}", TestTableID);
                }
                else if (TableName == "XTEST")
                {
                    strSql = string.Format("DELETE FROM [XTest] WHERE XTestid={0}", TableID);
                    strTest = string.Format("DELETE FROM [XTest] WHERE XTestid={0}", TestTableID);
                }
                else if (TableName == "TKTEST")
                {
                    strSql = string.Format("DELETE FROM [TKTest] WHERE TKTestid={0}", TableID);
                    strTest = string.Format("DELETE FROM [TKTest] WHERE TKTestid={0}", TestTableID);
                }
                else if (TableName == "JDTEST")
                {
                    strSql = string.Format("DELETE FROM [JDTest] WHERE JDTESTid={0}", TableID);
                    strTest = string.Format("DELETE FROM [JDTest] WHERE JDTestid={0}", TestTableID);
                }
                else if (TableName == "PDTEST")
                {
                    strSql = string.Format("DELETE FROM [PDTest] WHERE PDTestid={0}", TableID);
                    strTest = string.Format("DELETE FROM [PDTest] WHERE PDTestid={0}", TestTableID);
                }
                else if (TableName == "BTEST")
                {
                    // Item rows are deleted before their parent BTest row; the A3TEST branch
                    // follows the same order.
                    strSql = string.Format("DELETE FROM [BTestItem] WHERE BTestID={0}", TableID);
                    db.ExecuteSQL(strSql, TKID);
                    strSql = string.Format("DELETE FROM [BTest] WHERE BTestID={0}", TableID);

                    strTest = string.Format("DELETE FROM [BTestItem] WHERE BTestid={0}", TestTableID);
                    EvviTro.UserTestdb.ExecuteSQL(strTest);
                    strTest = string.Format("DELETE FROM [BTest] WHERE BTestID={0}", TestTableID);
                }
                else if (TableName == "A3TEST")
                {
                    strSql = string.Format("DELETE FROM [A3TestItem] WHERE A3TestID={0}", TableID);
                    db.ExecuteSQL(strSql, TKID);
                    strSql = string.Format("DELETE FROM [A3Test] WHERE A3TestID={0}", TableID);

                    strTest = string.Format("DELETE FROM [A3TestItem] WHERE A3TestID={0}", TestTableID);
                    EvviTro.UserTestdb.ExecuteSQL(strTest);
                    strTest = string.Format("DELETE FROM [A3Test] WHERE A3TestID={0}", TestTableID);
                }
                db.ExecuteSQL(strSql, TKID);
                // strTest is still empty when TableName matches none of the branches, so nothing
                // is sent to the user store in that case.
                if (strTest != "") EvviTro.UserTestdb.ExecuteSQL(strTest);
                //判断EplID=-1与distinct取结果数来完成
                if (EplID > -1)
                {
                    // Runs only when EplID is above -1; rows with EplID -1 have no explanation to
                    // delete.
                    strSql = "DELETE FROM [Explain] WHERE EplID=" + EplID;
                    db.ExecuteSQL(strSql, TKID);
                    //删除用户库中
                    strTest = "DELETE FROM [Explain] WHERE EplID=" + TestEplID;
                    EvviTro.UserTestdb.ExecuteSQL(strTest);
                }
                //以上为删表
                strSql = "DELETE FROM [AllTest] WHERE AllTestid=" + AllTestid;
                db.ExecuteSQL(strSql, TKID);

                //从用户库中删除
                strTest = "DELETE FROM [AllTest] WHERE OldAllTestid=" + AllTestid.ToString()+" and TKID="+TKID.ToString();
                // The user-store copy of the AllTest row is matched by OldAllTestid and TKID.
                EvviTro.UserTestdb.ExecuteSQL(strTest);
            }
        }

        // The chapter row is deleted only after all of its questions.
        strSql = string.Format("DELETE FROM [Chapter] WHERE [Cptid]={0}", Cptid);
        db.ExecuteSQL(strSql, TKID);
        //用户库中同时删除
        strSql = string.Format("DELETE FROM [Chapter] WHERE [OldCptid]={0} and TKID={1}", Cptid,TKID);
        EvviTro.UserTestdb.ExecuteSQL(strSql);

        // The logged statement is the user-store chapter delete.
        prg.AddOperateLog(Page, "删除章节", strSql);
        int Sbjid = int.Parse(ViewState["Sbjid"].ToString());
        GridView1DataBind(TKID, Sbjid);
    }
    protected void GridView1_RowDataBound(object sender, GridViewRowEventArgs e)
    {
        int AddPage = 1;
        if (Request.QueryString["page"] != null)
        {
            AddPage = Convert.ToInt32(Request.QueryString["page"].ToString());
        }
        if (e.Row.RowType == DataControlRowType.DataRow)
        {
            Label lblNo = (Label)e.Row.Cells[0].FindControl("lblNo");
            // Numbering continues across pages using the page size of 20: on page 2 the row at
            // index 0 is shown as 21.
            lblNo.Text = Convert.ToString((AddPage - 1) * 20 + e.Row.RowIndex + 1);
            // The previous background colour is saved in currentcolor on mouseover and restored on
            // mouseout.
            e.Row.Attributes.Add("onmouseover", "currentcolor=this.style.backgroundColor;this.style.backgroundColor='#99ffff'");
            e.Row.Attributes.Add("onmouseout", "this.style.backgroundColor=currentcolor;");
        }
    }
    /// <summary>
    /// Hides the Cptid and Srcid columns in every row, header included, while the edit and delete
    /// handlers still read them.
    /// </summary>
    protected void GridView1_RowCreated(object sender, GridViewRowEventArgs e)
    {
        //隐藏INT型列
        e.Row.Cells[1].Visible = false;
        e.Row.Cells[2].Visible = false;
    }
}
