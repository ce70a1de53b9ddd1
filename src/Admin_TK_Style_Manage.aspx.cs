/*
 * Manages the question-type (Style) list for one TKID: paged listing, adding, editing and
 * cascading deletion. The TKID comes from the query string on first load and is kept in ViewState,
 * and it is passed along with every EvviTro.db call. Adding and editing share one form panel.
 * btnAdd_Click or GridView1_RowEditing sets the Operation flag and fills the form, and btnOK_Click
 * reads that flag to choose INSERT or UPDATE, then rebinds the grid through GridView1DataBind.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public partial class Admin_TK_Style_Manage : System.Web.UI.Page
{
    /// <summary>
    /// Kept in ViewState so the add or change choice made on one postback is still known when btnOK
    /// is clicked on a later one. It is null until either is chosen, and then btnOK only rebinds.
    /// </summary>
    private string Operation { get { return this.ViewState["Operation"] as string; } set { this.ViewState["Operation"] = value; } }

    protected void Page_Load(object sender, EventArgs e)
    {
        Admin_CheckLogin.CheckLogin(this);
        if (!this.IsPostBack && Request.QueryString["TKID"] != null)
        {
            if (Request.QueryString["Name"] != null)
            {
                this.lbName.Text = HttpUtility.HtmlEncode(Request.QueryString["Name"].ToString());
            }
            int intTKID = int.Parse(Request.QueryString["TKID"].ToString().Trim());
            GridView1DataBind(intTKID);

            // Dropdown items are added only on first load and are kept across postbacks by view
            // state; calling this again would add every code twice.
            AddTypeItems();

            this.ViewState["TKID"] = intTKID.ToString();
            this.tablePrompt.Style.Add("display", "none");
            this.tableDatas.Style.Add("display", "");
        }
    }
    private void AddTypeItems()
    {
        ListItem t;
		
        t = new ListItem("ATEST", "ATEST");
        this.ddlType.Items.Add(t);
        t = new ListItem("A3TEST", "A3TEST");
        this.ddlType.Items.Add(t);
        t = new ListItem("BTEST", "BTEST");
        this.ddlType.Items.Add(t);
        t = new ListItem("XTEST", "XTEST");
        this.ddlType.Items.Add(t);
        t = new ListItem("TKTEST", "TKTEST");
        this.ddlType.Items.Add(t);
        t = new ListItem("PDTEST", "PDTEST");
        this.ddlType.Items.Add(t);
        t = new ListItem("JDTEST", "JDTEST");
        this.ddlType.Items.Add(t);
    }
    private void GridView1DataBind(int TKID)
    {
        // The page comes from the page query value and defaults to 1, with 20 rows per page, the
        // same size GridView1_RowDataBound uses for numbering.
        int pagenum = 1;
        if (Request.QueryString["page"] != null)
        {
            pagenum = System.Convert.ToInt32(Request.QueryString["page"].ToString());
        }
        int PageSize = 20;
        string strurl = "Admin_TK_Style_Manage.aspx?TKID=" + TKID + "&";

        int number = 0;
        if (pagenum > 0)
        {
            DataTable Dt;
            // Counts all Style rows for the pager; MultiPage builds the pager markup from that
            // total, the page size, the current page and the base URL.
            Dt = EvviTro.db.CreateDataTable("SELECT COUNT(StyleID) FROM [Style]", TKID);
            number = int.Parse(Dt.Rows[0][0].ToString());
        }
        string strSort = "";
        string strMultiPage = "";
        string strOrderMethod = "";
        int lastpage;
        this.lt_MultiPage.Text = EvviTro.prg.MultiPage(number, PageSize, pagenum, strurl, strSort, strMultiPage, strOrderMethod, out lastpage);

        string strSQL;
        // Page 1 uses only LIMIT, and later pages skip 20 rows per earlier page; for example, page
        // 3 gives LIMIT 20 OFFSET 40.
        if (pagenum == 1)
        {
            strSQL = "SELECT * FROM [Style] ORDER BY [Sortid],[StyleID] DESC LIMIT {0}";
            strSQL = string.Format(strSQL, PageSize);
        }
        else
        {
            strSQL = "SELECT * FROM [Style] ORDER BY [Sortid],[StyleID] DESC LIMIT {0} OFFSET {1}";
            strSQL = string.Format(strSQL, PageSize, PageSize * (pagenum - 1));
        }
        DataTable MyTable = EvviTro.db.CreateDataTable(strSQL, TKID);
        this.GridView1.DataSource = MyTable;
        this.GridView1.DataBind();
    }
    protected void btnOK_Click(object sender, EventArgs e)
    {
        string sqlstr = "";

        string strStyle2, strExplain2, type;
        string strSortid = "1";
        int TKID = int.Parse(this.ViewState["TKID"].ToString());
        int StyleID;
        float Score = 0;

        strStyle2 = this.tbxStyle.Text.Replace("'", "''");
        strExplain2 = this.tbxExplain.Text.Replace("'", "''");
        type = this.ddlType.SelectedItem.Text;
        // A blank score is saved as 0, and non-numeric text makes float.Parse throw.
        if (this.tbxScore.Text.Trim() != "")
        {
            Score = float.Parse(this.tbxScore.Text.Trim());
        }
        if (this.tbxSort.Text.Trim() != "")
        {
            double sortValue;
            // The sort value is written with the invariant culture so a decimal point, not a
            // comma, reaches the SQL; blank or unparseable input keeps the default 1.
            if (double.TryParse(this.tbxSort.Text.Trim(), out sortValue))
            {
                strSortid = sortValue.ToString(System.Globalization.CultureInfo.InvariantCulture);
            }
        }
        if (Operation == "add")
        {
            // Style names must be unique, so a duplicate shows a message and nothing is inserted.
            sqlstr = string.Format("SELECT * FROM [Style] WHERE [Style]='{0}'", strStyle2);
            DataTable Dt = EvviTro.db.CreateDataTable(sqlstr, TKID);
            if (Dt.Rows.Count > 0)
            {
                EvviTro.prg.ShowMSG(this.Page, "本题型名称已存在！");
                return;
            }
            // The new ID is the current maximum plus one, for example 7 → 8. The row is always
            // enabled, with true formatted as the text True.
            StyleID = EvviTro.db.GetMaxID("StyleID", "Style", TKID) + 1;
            sqlstr = "INSERT INTO [Style](StyleID, Style, Explain, Score, Type, Sortid, Enabled) VALUES({0},'{1}','{2}',{3},'{4}',{5},'{6}')";
            sqlstr = string.Format(sqlstr, StyleID, strStyle2, strExplain2, Score, type, strSortid, true);
            EvviTro.db.ExecuteSQL(sqlstr, TKID);
            EvviTro.prg.AddOperateLog(Page, "添加题型", sqlstr);
        }
        else if (Operation == "change")
        {
            // Styleid was stored by GridView1_RowEditing from the hidden StyleID cell of the
            // chosen row.
            StyleID = int.Parse(this.ViewState["Styleid"].ToString());
            sqlstr = "UPDATE [Style] SET [Style]='{0}', [Explain]='{1}', [Type]='{2}', [Score]={3}, [Sortid]={4}, [Enabled]='{5}' WHERE [StyleID]={6}";
            sqlstr = string.Format(sqlstr, strStyle2, strExplain2, type, Score, strSortid, true, StyleID);
            EvviTro.db.ExecuteSQL(sqlstr, TKID);
            EvviTro.prg.AddOperateLog(Page, "更新题型", sqlstr);
        }
        GridView1DataBind(TKID);
        this.tableAdd.Style.Add("display", "none");
    }
    protected void btnCancel_Click(object sender, EventArgs e)
    {
        this.tableAdd.Style.Add("display", "none");
    }
    protected void btnAdd_Click(object sender, EventArgs e)
    {
        //显示添加的表格
        Operation = "add";
        this.lblCaption.Text = "添加题型";
        this.tbxStyle.Text = "";
        this.tbxExplain.Text = "";
        this.tbxScore.Text = "";
        this.tbxSort.Text = "";

        this.tableAdd.Style.Add("display", "");
    }
    protected void GridView1_RowEditing(object sender, GridViewEditEventArgs e)
    {
        Operation = "change";
        this.lblCaption.Text = "修改题型";
        // Editing does not switch the grid into edit mode; it copies the row into the shared form.
        // Cell 1 is the StyleID column hidden by RowCreated. The other cells are HTML-decoded and
        // trimmed because the grid renders encoded text, and it renders an empty cell as a
        // non-breaking space, which Trim removes.
        this.ViewState["Styleid"] = this.GridView1.Rows[e.NewEditIndex].Cells[1].Text.Trim();
        this.tbxStyle.Text = HttpUtility.HtmlDecode(this.GridView1.Rows[e.NewEditIndex].Cells[2].Text).Trim();
        this.tbxExplain.Text = HttpUtility.HtmlDecode(this.GridView1.Rows[e.NewEditIndex].Cells[3].Text).Trim();
        // SelectedValue throws if the cell's type is not one of the codes added by AddTypeItems.
        this.ddlType.SelectedValue = HttpUtility.HtmlDecode(this.GridView1.Rows[e.NewEditIndex].Cells[4].Text).Trim();
        this.tbxScore.Text = HttpUtility.HtmlDecode(this.GridView1.Rows[e.NewEditIndex].Cells[5].Text).Trim();
        this.tbxSort.Text = HttpUtility.HtmlDecode(this.GridView1.Rows[e.NewEditIndex].Cells[6].Text).Trim();

        this.tableAdd.Style.Add("display", "");
    }
    protected void GridView1_RowDeleting(object sender, GridViewDeleteEventArgs e)
    {
        int styleid = int.Parse(this.GridView1.Rows[e.RowIndex].Cells[1].Text.Trim());
        int tkid = int.Parse(this.ViewState["TKID"].ToString());
        // Deletion cascades: each AllTest row that uses this style names a question table and a
        // row ID, and those are removed before the style itself.
        string strSQL = "SELECT AllTestid,TableName,TableID,EplID FROM AllTest WHERE Styleid="+styleid;
        DataTable dt_alltest = EvviTro.db.CreateDataTable(strSQL, tkid);
        if (dt_alltest.Rows.Count > 0)
        {
            string alltestid,tablename,tableid;
            int eplid;
            foreach (DataRow dr in dt_alltest.Rows)
            {
                alltestid = dr["AllTestid"].ToString();
                tablename = dr["TableName"].ToString();
                tableid = dr["TableID"].ToString();
                // TableName picks the table to delete from. BTEST and A3TEST first remove their
                // item rows and then the parent row, while the other types have a single table.
                eplid = int.Parse(dr["EplID"].ToString());
                //根据不同的题库删除题库与解释
                if (tablename == "ATEST")
                {
                    strSQL = string.Format("DELETE FROM [ATest] WHERE ATestid={0}", tableid);
                }
                else if (tablename == "XTEST")
                {
                    strSQL = string.Format("DELETE FROM [XTest] WHERE XTestid={0}", tableid);
                }
                else if (tablename == "TKTEST")
                {
                    strSQL = string.Format("DELETE FROM [TKTest] WHERE TKTestid={0}", tableid);
                }
                else if (tablename == "JDTEST")
                {
                    strSQL = string.Format("DELETE FROM [JDTest] WHERE JDTESTid={0}", tableid);
                }
                else if (tablename == "PDTEST")
                {
                    strSQL = string.Format("DELETE FROM [PDTest] WHERE PDTestid={0}", tableid);
                }
                else if (tablename == "BTEST")
                {
                    strSQL = string.Format("DELETE FROM [BTestItem] WHERE BTestID={0}", tableid);
                    EvviTro.db.ExecuteSQL(strSQL, tkid);
                    strSQL = string.Format("DELETE FROM [BTest] WHERE BTestID={0}", tableid);
                }
                else if (tablename == "A3TEST")
                {
                    strSQL = string.Format("DELETE FROM [A3TestItem] WHERE A3TestID={0}", tableid);
                    EvviTro.db.ExecuteSQL(strSQL, tkid);
                    strSQL = string.Format("DELETE FROM [A3Test] WHERE A3TestID={0}", tableid);
                }
                EvviTro.db.ExecuteSQL(strSQL, tkid);
                // An EplID of -1 or less means no explanation row is linked, so none is deleted.
                if (eplid > (-1))
                {
                    strSQL = "DELETE FROM [Explain] WHERE EplID=" + eplid;
                    EvviTro.db.ExecuteSQL(strSQL, tkid);
                }

                //删除AllTest表中的记录
                strSQL = "DELETE FROM [AllTest] WHERE AllTestid=" + alltestid;
                EvviTro.db.ExecuteSQL(strSQL, tkid);
            }
        }

        // The style row goes last, after all the questions and AllTest links that referenced it.
        strSQL = string.Format("DELETE FROM [Style] WHERE [StyleID]={0}", styleid);
        EvviTro.db.ExecuteSQL(strSQL, tkid);
        EvviTro.prg.AddOperateLog(Page, "删除题型", strSQL);
        GridView1DataBind(tkid);
    }
    protected void GridView1_RowDataBound(object sender, GridViewRowEventArgs e)
    {
        int pagenum = 1;
        if (Request.QueryString["page"] != null)
        {
            pagenum = System.Convert.ToInt32(Request.QueryString["page"].ToString());
        }
        if (e.Row.RowType == DataControlRowType.DataRow)
        {
            Label lbl = (Label)e.Row.Cells[0].FindControl("lblNo");
            // Numbering continues across pages as (page − 1) × 20 + row index + 1; for example,
            // page 2, index 4 gives 25. The 20 must match PageSize in GridView1DataBind.
            lbl.Text = System.Convert.ToString((pagenum - 1) * 20 + e.Row.RowIndex + 1);

            // On mouse over, the old background is saved in the page-level script variable
            // currentcolor, and on mouse out it is restored.
            e.Row.Attributes.Add("onmouseover", "currentcolor=this.style.backgroundColor;this.style.backgroundColor='#99ffff'");
            e.Row.Attributes.Add("onmouseout", "this.style.backgroundColor=currentcolor;");
        }
    }
    protected void GridView1_RowCreated(object sender, GridViewRowEventArgs e)
    {
        // Runs for every row type and hides the StyleID cell in header, data and footer rows
        // alike; the edit and delete handlers still read its Text.
        e.Row.Cells[1].Visible = false;
    }
}
