/*
 * Maintains the list of sources for one question bank chosen by TKID, kept in two stores. One is
 * the bank's own database, reached through EvviTro.db with TKID; the other is a shared user
 * database, reached through EvviTro.UserTestdb, where each copy carries TKID and an OldSrcid
 * pointing back to the bank's Srcid. Page_Load binds the grid when TKID is in the URL and keeps it
 * in ViewState for postbacks. Adding and editing share one dialog: btnAdd_Click or
 * GridView1_RowEditing set Operation, and btnOK_Click writes both stores. Deleting a source
 * removes its questions, explanations, chapters and the source row from both stores.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public class Admin_TK_Source_Manage : System.Web.UI.Page
{
    protected HtmlTable tablePrompt;
    protected System.Web.UI.WebControls.Label lbName;
    protected GridView GridView1;
    protected Literal lt_MultiPage;
    protected Button btnAdd;
    protected HtmlTable tableDatas;
    protected System.Web.UI.WebControls.Label lblCaption;
    protected TextBox tbxSource;
    protected RequiredFieldValidator RequiredFieldValidator3;
    protected HtmlTableRow Tr1;
    protected TextBox tbxSort;
    protected RangeValidator RangeValidator1;
    protected Button btnOK;
    protected Button btnCancel;
    protected HtmlTable tableAdd;
    protected HtmlForm form1;

    /// <summary>
    /// Holds "add" or "change" and decides what btnOK_Click does. It lives in ViewState because
    /// opening the dialog and pressing OK are separate postbacks. It is null until one of those two
    /// handlers runs, and then btnOK_Click only rebinds.
    /// </summary>
    private string Operation { get { return (string)ViewState["Operation"]; } set { ViewState["Operation"] = value; } } //操作类型

    protected void Page_Load(object sender, EventArgs e)
    {
        Admin_CheckLogin.CheckLogin(this);

        if (!IsPostBack)
        {
            // Without TKID the prompt table stays visible and nothing is bound. With it, the
            // prompt is hidden and the data table is shown.
            if ((Request.QueryString["TKID"]) != null)
            {
                if ((Request.QueryString["Name"]) != null)
                {
                    lbName.Text = HttpUtility.HtmlEncode(Request.QueryString["Name"].ToString());
                }
                // The value is trimmed and then parsed with int.Parse, so a non-numeric TKID
                // throws.
                int TKID = int.Parse(Request.QueryString["TKID"].ToString().Trim());
                GridView1DataBind(TKID);
                ViewState["TKID"] = TKID.ToString();

                tablePrompt.Style.Add("display", "none");
                tableDatas.Style.Add("display", "");
            }
        }
    }

    #region //GridView数据绑定事件

    /// <summary>
    /// Uses the same paging scheme as the other lists: a count, the pager, LIMIT for page 1 and
    /// LIMIT with OFFSET after that (page 2 gives OFFSET 20). Rows are sorted by Sortid ascending,
    /// then Srcid descending.
    /// </summary>
    private void GridView1DataBind(int TKID)
    {
        //--当前翻页----------开始
        int intPage = 1;
        if ((Request.QueryString["page"]) != null)
        {
            intPage = Convert.ToInt32(Request.QueryString["page"].ToString());
        }
        //--当前翻页----------结束

        //--生成翻页导航条----开始
        int mpagesize = 20;                                 //每页记录数默认为20,可自行更改
        string url = "Admin_TK_Source_Manage.aspx?TKID=" + TKID + "&"; //导航条URL地址
        int counts = 0;                                     //结果集记录数
        // counts stays 0 for page numbers of 0 or below, so the count query runs only for positive
        // pages.
        if (intPage > 0)
        {
            //////计算记录个数
            DataTable dt = EvviTro.db.CreateDataTable("SELECT COUNT(Srcid) FROM [Source]", TKID);
            counts = int.Parse(dt.Rows[0][0].ToString());
        }
        string pagename = "";//翻页按钮名
        string s_prv = "";   //上页按钮图片
        string s_next = "";  //下页按钮图片
        int pagecounts;
        lt_MultiPage.Text = EvviTro.prg.MultiPage(counts, mpagesize, intPage, url, pagename, s_prv, s_next, out pagecounts);
        //--生成翻页导航条----结束

        string sql;
        if (intPage == 1)
        {
            sql = "SELECT * FROM [Source] ORDER BY [Sortid],[Srcid] DESC LIMIT {0}";
            sql = string.Format(sql, mpagesize);
        }
        else
        {
            sql = "SELECT * FROM [Source] ORDER BY [Sortid],[Srcid] DESC LIMIT {0} OFFSET {1}";
            sql = string.Format(sql, mpagesize, mpagesize * (intPage - 1));
        }

        DataTable dt2 = EvviTro.db.CreateDataTable(sql, TKID);

        GridView1.DataSource = dt2;
        GridView1.DataBind();
    }

    #endregion
    #region //增加或修改来源

    /// <summary>
    /// The sort defaults to "1" when the box is not a whole number. A parsed value is written back
    /// from the int, so only its digits reach the SQL. Quotes in the name are doubled.
    /// </summary>
    protected void btnOK_Click(object sender, EventArgs e)
    {
        string sql = "";
        string strSource;
        string strSort = "1"; //默认值为1
        int TKID = int.Parse(ViewState["TKID"].ToString());

        strSource = tbxSource.Text.Replace("'", "''");
        int iSort;
        if (int.TryParse(tbxSort.Text.Trim(), out iSort))
        {
            strSort = iSort.ToString();
        }

        // A name that already exists in this bank is rejected before anything is written.
        if (Operation == "add")                                                    //增加来源
        {
            sql = string.Format("SELECT * FROM [Source] WHERE [Source]='{0}'", strSource);
            DataTable dt1 = EvviTro.db.CreateDataTable(sql, TKID);
            if (dt1.Rows.Count > 0)
            {
                EvviTro.prg.ShowMSG(Page, "本来源名称已存在！");
                return;
            }

            ///增加试卷库一级中的Source表
            int Srcid = EvviTro.db.GetMaxID("Srcid", "Source", TKID) + 1;
            if (Srcid < 1000) Srcid = 1000;
            sql = "INSERT INTO [Source](Srcid, Source, Sortid, Enabled) VALUES({0},'{1}',{2},'{3}')";
            sql = string.Format(sql, Srcid, strSource, strSort, true);
            EvviTro.db.ExecuteSQL(sql, TKID);

            ///增加用户库一级中的Source表
            int iOldSrcid = EvviTro.UserTestdb.GetMaxID("Srcid", "Source") + 1;  //值为SrcID，转到用户库的OldSrcid
            sql = "INSERT INTO [Source](Srcid, Source, Sortid, Enabled,TKID,OldSrcid) VALUES({0},'{1}',{2},'{3}',{4},{5})";
            sql = string.Format(sql, iOldSrcid, strSource, strSort, true, TKID, Srcid);
            EvviTro.UserTestdb.ExecuteSQL(sql);

            ///写Log记录
            EvviTro.prg.AddOperateLog(this.Page, "添加来源", sql);
        }
        else if (Operation == "change")                                      //修改来源
        {
            // Srcid was stored by GridView1_RowEditing from hidden cell 1 of the row.
            int Srcid = int.Parse(ViewState["Srcid"].ToString());            //如修改Source表

            sql = "UPDATE [Source] SET [Source]='{0}', [Sortid]={1}, [Enabled]='{2}' WHERE [Srcid]={3}";
            sql = string.Format(sql, strSource, strSort, true, Srcid);
            EvviTro.db.ExecuteSQL(sql, TKID);

            // The user copy is found by TKID and OldSrcid, not by its own Srcid.
            string OldSrcid = Srcid.ToString();
            sql = "UPDATE [Source] SET [Source]='{0}', [Sortid]={1}, [Enabled]='{2}' WHERE TKID={3} AND [OldSrcid]={4}";
            sql = string.Format(sql, strSource, strSort, true, TKID,OldSrcid);
            EvviTro.UserTestdb.ExecuteSQL(sql);
            EvviTro.prg.AddOperateLog(this.Page, "更新来源", sql);
        }
        // Rebinds using the page number from the current URL, then hides the dialog.
        GridView1DataBind(TKID);

        //取消对话框
        tableAdd.Style.Add("display", "none");
    }

    #endregion
    #region //取消设置

    //取消
    protected void btnCancel_Click(object sender, EventArgs e)
    {
        //取消对话框
        tableAdd.Style.Add("display", "none");
    }

    #endregion
    #region //设置

    //新增按钮
    protected void btnAdd_Click(object sender, EventArgs e)
    {
        // Clears the dialog for a new entry and opens it.
        Operation = "add";
        lblCaption.Text = "添加来源";
        tbxSource.Text = "";
        tbxSort.Text = "";

        //弹出添加设置对话框
        tableAdd.Style.Add("display", "");
    }
    //设置按钮
    protected void GridView1_RowEditing(object sender, GridViewEditEventArgs e)
    {
        // Fills the dialog from the clicked row instead of switching the grid into edit mode. Cell
        // 1 holds the hidden Srcid. The grid HTML-encodes the text in cell 2, so it is decoded
        // before editing.
        Operation = "change";
        lblCaption.Text = "修改来源";

        ViewState["Srcid"] = GridView1.Rows[e.NewEditIndex].Cells[1].Text.Trim();

        tbxSource.Text = HttpUtility.HtmlDecode(GridView1.Rows[e.NewEditIndex].Cells[2].Text).Trim();
        tbxSort.Text = GridView1.Rows[e.NewEditIndex].Cells[3].Text.Trim();

        //弹出添加设置对话框
        tableAdd.Style.Add("display", "");
    }

    #endregion
    #region //删除

    protected void GridView1_RowDeleting(object sender, GridViewDeleteEventArgs e)
    {
        // Srcid comes from hidden cell 1. Each AllTest row with this Srcid is one question and is
        // deleted from both stores in turn: its detail row, its explanation, then its AllTest row.
        int Srcid = int.Parse(GridView1.Rows[e.RowIndex].Cells[1].Text.Trim());
        int TKID = int.Parse(ViewState["TKID"].ToString());
        string sql = "SELECT AllTestid,TableName,TableID,EplID FROM AllTest WHERE Srcid="+Srcid;
        DataTable dt = EvviTro.db.CreateDataTable(sql,TKID);
        if (dt.Rows.Count > 0)
        { 
            foreach (DataRow dr in dt.Rows)
            {
                string AllTestid = dr["AllTestid"].ToString();
                string TableName = dr["TableName"].ToString();
                string TableID = dr["TableID"].ToString();
                int EplID = int.Parse(dr["EplID"].ToString());

                // The user-store ids of the question's detail row and explanation, looked up by
                // bank and AllTestid.
                int UserTableID = EvviTro.UserTestdb.GetTableid(TKID, int.Parse(AllTestid));
                int UserEplID = EvviTro.UserTestdb.GetEplid(TKID, int.Parse(AllTestid));
                string sqlUSE = "";

                //1、删除三级表的试题
                if (TableName == "ATEST")
                {
                    sql = string.Format("DELETE FROM [ATest] WHERE ATestid={0}", TableID);
                    sqlUSE = string.Format("DELETE FROM [ATest] WHERE ATestid={0}", UserTableID);
                }
                else if (TableName == "XTEST")
                {
                    sql = string.Format("DELETE FROM [XTest] WHERE XTestid={0}", TableID);
                    sqlUSE = string.Format("DELETE FROM [XTest] WHERE XTestid={0}", UserTableID);
                }
                else if (TableName == "TKTEST")
                {
                    sql = string.Format("DELETE FROM [TKTest] WHERE TKTestid={0}", TableID);
                    sqlUSE = string.Format("DELETE FROM [TKTest] WHERE TKTestid={0}", UserTableID);
                }
                else if (TableName == "JDTEST")
                {
                    sql = string.Format("DELETE FROM [JDTest] WHERE JDTESTid={0}", TableID);
                    sqlUSE = string.Format("DELETE FROM [JDTest] WHERE JDTestid={0}", UserTableID);
                }
                else if (TableName == "PDTEST")
                {
                    sql = string.Format("DELETE FROM [PDTest] WHERE PDTestid={0}", TableID);
                    sqlUSE = string.Format("DELETE FROM [PDTest] WHERE PDTestid={0}", UserTableID);
                }
                else if (TableName == "BTEST")
                {
                    // Question types that have sub-items delete their item rows first, then the
                    // header row through the shared execute calls below.
                    sql = string.Format("DELETE FROM [BTestItem] WHERE BTestID={0}", TableID);                    
                    EvviTro.db.ExecuteSQL(sql, TKID);
                    sql = string.Format("DELETE FROM [BTest] WHERE BTestID={0}", TableID);

                    sqlUSE = string.Format("DELETE FROM [BTestItem] WHERE BTestid={0}", UserTableID);
                    EvviTro.UserTestdb.ExecuteSQL(sqlUSE);
                    sqlUSE = string.Format("DELETE FROM [BTest] WHERE BTestID={0}", UserTableID);                        
                }
                else if (TableName == "A3TEST")
                {
                    sql = string.Format("DELETE FROM [A3TestItem] WHERE A3TestID={0}", TableID);                   
                    EvviTro.db.ExecuteSQL(sql, TKID);
                    sql = string.Format("DELETE FROM [A3Test] WHERE A3TestID={0}", TableID);

                    sqlUSE = string.Format("DELETE FROM [A3TestItem] WHERE A3TestID={0}", UserTableID);
                    EvviTro.UserTestdb.ExecuteSQL(sqlUSE);
                    sqlUSE = string.Format("DELETE FROM [A3Test] WHERE A3TestID={0}", UserTableID);
                }
                EvviTro.db.ExecuteSQL(sql, TKID);
                // sqlUSE stays "" for types not listed above, which skips the user-store delete.
                if (sqlUSE != "") EvviTro.UserTestdb.ExecuteSQL(sqlUSE);

                //2、删除解析表（如果有）
                if (EplID > -1)
                {
                    // An EplID of -1 or below means there is no explanation row.
                    sql = "DELETE FROM [Explain] WHERE EplID=" + EplID;
                    EvviTro.db.ExecuteSQL(sql, TKID);

                    sqlUSE = "DELETE FROM [Explain] WHERE EplID=" + UserEplID;
                    EvviTro.UserTestdb.ExecuteSQL(sqlUSE);
                }

                //3、删除AllTest表中的试题记录
                sql = "DELETE FROM [AllTest] WHERE AllTestid=" + AllTestid;
                EvviTro.db.ExecuteSQL(sql, TKID);

                //4、删除用户库对应的AllTest表中的试题记录
                sqlUSE = "DELETE FROM [AllTest] WHERE OldAllTestid=" + AllTestid.ToString() + " and TKID=" + TKID.ToString();
                // The user-store copy is matched by OldAllTestid and TKID.
                EvviTro.UserTestdb.ExecuteSQL(sqlUSE);
            }
        }

        //5、删除Chapter中的章节记录
        sql = string.Format("DELETE FROM [Chapter] WHERE [Srcid]='{0}'", Srcid);
        // After the questions, the chapter rows tied to the source are removed, then the source
        // itself, each from both stores.
        EvviTro.db.ExecuteSQL(sql, TKID);

        sql = string.Format("DELETE FROM [Chapter] WHERE [Srcid]='{0}' and TKID={1}", Srcid, TKID);
        EvviTro.UserTestdb.ExecuteSQL(sql);

        //6、删除Source记录
        sql = string.Format("DELETE FROM [Source] WHERE [Srcid]={0}", Srcid);
        EvviTro.db.ExecuteSQL(sql, TKID);

        sql = string.Format("DELETE FROM [Source] WHERE [OldSrcid]={0} and TKID={1}", Srcid,TKID);
        EvviTro.UserTestdb.ExecuteSQL(sql);

        // Only the last statement, the user-store Source delete, is logged.
        EvviTro.prg.AddOperateLog(this.Page, "删除来源", sql);

        GridView1DataBind(TKID);
    }

    #endregion
    #region //为GridView的每行加上鼠标指针经过和离开时的处理

    /// <summary>
    /// Sets the "lblNo" label in cell 0 to (page-1)*20 + index + 1, and adds hover highlighting
    /// that saves the previous background in the client variable currentcolor. The 20 has to match
    /// mpagesize in GridView1DataBind.
    /// </summary>
    protected void GridView1_RowDataBound(object sender, GridViewRowEventArgs e)
    {

        //--当前翻页----------开始
        int intPage = 1;
        if ((Request.QueryString["page"]) != null)
        {
            intPage = Convert.ToInt32(Request.QueryString["page"].ToString());
        }
        //--当前翻页----------结束

        if (e.Row.RowType == DataControlRowType.DataRow)
        {
            System.Web.UI.WebControls.Label lb = (System.Web.UI.WebControls.Label)(e.Row.Cells[0].FindControl("lblNo"));
            lb.Text = Convert.ToString((intPage - 1) * 20 + e.Row.RowIndex + 1);
            e.Row.Attributes.Add("onmouseover", "currentcolor=this.style.backgroundColor;this.style.backgroundColor='#99ffff'");
            e.Row.Attributes.Add("onmouseout", "this.style.backgroundColor=currentcolor;");
        }

    }

    /// <summary>
    /// 隐藏列的显示控制
    /// </summary>
    protected void GridView1_RowCreated(object sender, GridViewRowEventArgs e)
    {
        // Hides cell 1, which holds Srcid, for every row type including the header.
        // GridView1_RowEditing and GridView1_RowDeleting read that cell.
        e.Row.Cells[1].Visible = false;
    }

    #endregion
}
