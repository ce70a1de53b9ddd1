/*
 * Manages the sub-items of an A3 question on the test management page and drives the cascading
 * filters (class, bank, subject, chapter, question type) that feed the search. Adding or editing a
 * sub-item fills the editor text boxes and sets ViewState["A3TestItemid"]: "-1" marks an add, and
 * any other value is the id read from hidden grid column 1. Deleting removes the row from the
 * bank's database and from the user-test index, then rebinds the grid. In every dropdown, "-1"
 * means "all" or "none", and each fill routine inserts its "-1" entry first, so after a refill the
 * selection defaults to it.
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
    /// Clears every editor box and stores "-1" as the item id, which marks the next confirm as an
    /// add rather than an update of an existing row.
    /// </summary>
    protected void LinkBtnAddA3TestItem_Click(object sender, EventArgs e)
    {
        tbxA3Title_A3TEST.Text = "";
        tbxOldOrder_A3TEST.Text = "";
        tbxOldNum_A3TEST.Text = "";
        tbxA_A3TEST.Text = "";
        tbxB_A3TEST.Text = "";
        tbxC_A3TEST.Text = "";
        tbxD_A3TEST.Text = "";
        tbxE_A3TEST.Text = "";
        tbxF_A3TEST.Text = "";

        lbA3TestItem.Text = "添加小题";
        btnOK_A3TestItem.Text = "添加小题";
        ViewState["A3TestItemid"] = "-1";
        ShowTableList_A3TEST("A3TestItem");
    }

    protected void gvA3TestItem_RowEditing(object sender, GridViewEditEventArgs e)
    {
        // Grid layout used here and when deleting: cell 1 id, 2 OldOrder, 3 OldNum, 4 title, 5 to
        // 10 options A to F, 11 answer. HtmlDecode undoes the encoding the grid applied when it
        // rendered the text.
        tbxOldOrder_A3TEST.Text = HttpUtility.HtmlDecode(gvA3TestItem.Rows[e.NewEditIndex].Cells[2].Text.Trim()); //OldOrder
        tbxOldNum_A3TEST.Text = HttpUtility.HtmlDecode(gvA3TestItem.Rows[e.NewEditIndex].Cells[3].Text.Trim()); //OldNum
        tbxA3Title_A3TEST.Text = HttpUtility.HtmlDecode(gvA3TestItem.Rows[e.NewEditIndex].Cells[4].Text.Trim()); //A3Title
        tbxA_A3TEST.Text = HttpUtility.HtmlDecode(gvA3TestItem.Rows[e.NewEditIndex].Cells[5].Text.Trim()); // A
        tbxB_A3TEST.Text = HttpUtility.HtmlDecode(gvA3TestItem.Rows[e.NewEditIndex].Cells[6].Text.Trim()); //B
        tbxC_A3TEST.Text = HttpUtility.HtmlDecode(gvA3TestItem.Rows[e.NewEditIndex].Cells[7].Text.Trim()); //C

        // Options D to F may be empty, and the grid renders an empty cell as "&nbsp;", so that
        // marker is turned back into an empty box instead of being decoded.
        if (gvA3TestItem.Rows[e.NewEditIndex].Cells[8].Text.Trim() != "&nbsp;")
        {
            tbxD_A3TEST.Text = HttpUtility.HtmlDecode(gvA3TestItem.Rows[e.NewEditIndex].Cells[8].Text.Trim()); //D
        }
        else
        {
            tbxD_A3TEST.Text = "";
        }

        if (gvA3TestItem.Rows[e.NewEditIndex].Cells[9].Text.Trim() != "&nbsp;")
        {
            tbxE_A3TEST.Text = HttpUtility.HtmlDecode(gvA3TestItem.Rows[e.NewEditIndex].Cells[9].Text.Trim()); //E
        }
        else
        {
            tbxE_A3TEST.Text = "";
        }

        if (gvA3TestItem.Rows[e.NewEditIndex].Cells[10].Text.Trim() != "&nbsp;")
        {
            tbxF_A3TEST.Text = HttpUtility.HtmlDecode(gvA3TestItem.Rows[e.NewEditIndex].Cells[10].Text.Trim()); //F
        }
        else
        {
            tbxF_A3TEST.Text = "";
        }

        // The stored answer must match an item of ddlAnswer_A3TEST; assigning a value absent from
        // its list throws.
        ddlAnswer_A3TEST.SelectedValue = gvA3TestItem.Rows[e.NewEditIndex].Cells[11].Text.Trim(); //OldAnswer

        lbA3TestItem.Text = "修改小题";
        btnOK_A3TestItem.Text = "修改小题";
        // Saves the real row id so the confirm handler updates this sub-item instead of adding a
        // new one.
        ViewState["A3TestItemid"] = gvA3TestItem.Rows[e.NewEditIndex].Cells[1].Text.Trim(); //A3TestItemid
        ShowTableList_A3TEST("A3TestItem");
    }

    protected void gvA3TestItem_RowDataBound(object sender, GridViewRowEventArgs e)
    {
        if (e.Row.RowType == DataControlRowType.DataRow) // 如果是数据行 
        {
            // The number comes from RowIndex plus one, so the first data row shows 1.
            Label l = (Label)e.Row.Cells[0].FindControl("lblNo"); // 查找本行的Label 
            l.Text = Convert.ToString(e.Row.RowIndex + 1); // 并在Label上显示行号 
        }   
    }

    protected void gvA3TestItem_RowCreated(object sender, GridViewRowEventArgs e)
    {
        //隐藏表头和表行的某些列
        e.Row.Cells[1].Visible = false;
        // Runs for the header and every row, so the id, OldOrder and OldNum columns stay hidden in
        // the output. Their cell text is still read by RowEditing and RowDeleting.
        e.Row.Cells[2].Visible = false;
        e.Row.Cells[3].Visible = false;
    }

    protected void gvA3TestItem_RowDeleting(object sender, GridViewDeleteEventArgs e)
    {
        // TKID chooses which bank database ExecuteSQL targets.
        int TKID = int.Parse(ViewState["TKID"].ToString());
        // The id is read before the rebind below, because rebinding replaces the rows that
        // e.RowIndex refers to.
        string A3TestItemid = gvA3TestItem.Rows[e.RowIndex].Cells[1].Text.Trim();

        string strSQL = "DELETE FROM [A3TestItem] WHERE A3TestItemid=" + int.Parse(A3TestItemid); //A3TestItemid
        EvviTro.db.ExecuteSQL(strSQL, TKID);
        //-----同步更新UserTest.idx------
        EvviTro.UserTestdb.DeleteA3TestItem(TKID,int.Parse(A3TestItemid));
        // When the last sub-item is gone, the confirm table is hidden. Otherwise it could confirm
        // a question that has no sub-items.
        GridViewDataBind_A3TestItem();
        if (gvA3TestItem.Rows.Count <= 0)
        {
            tableOK_A3TEST.Style.Add("display", "none");
        }
    }

    protected void btnOK_A3TEST_a_Click(object sender, EventArgs e)
    {
        // A question with no sub-items is rejected before any counter or grid is touched.
        if (gvA3TestItem.Rows.Count <= 0)
        {
            EvviTro.prg.ShowMSG(this.Page, "请添加小题！");
            return;
        }

        int TKID = int.Parse(ViewState["TKID"].ToString());

        // For "add", the chapter's TestCount goes up by one and the main list is rebound. For
        // "change", the main grid row saved in ViewState["RowIndex"] gets the new sub-item count
        // in its cell 5 without a rebind.
        if (Operation == "add") //For Statistics
        {
            int Srcid = int.Parse(ViewState["Srcid"].ToString());
            int Sbjid = int.Parse(ViewState["Sbjid"].ToString());
            int Cptid = int.Parse(ViewState["Cptid"].ToString());

            //---------统计某章节题目数-----------
            string strSQL = "UPDATE Chapter SET TestCount=TestCount+1 where CptID=" + Cptid.ToString();
            EvviTro.db.ExecuteSQL(strSQL, TKID);

            GridView1DataBind(TKID, Srcid, Sbjid, Cptid, "");
        }
        else if (Operation == "change")
        {
            int RowIndex = int.Parse(ViewState["RowIndex"].ToString());
            GridView1.Rows[RowIndex].Cells[5].Text = gvA3TestItem.Rows.Count.ToString();
        }

        // Clearing the operation means a second click cannot raise TestCount again for the same
        // question.
        ViewState["Operation"] = ""; //重置添加题操作符

        ShowTableList_A3TEST("none");
    }

    private void AddTKClassItems()
    {
        // Items are appended without clearing first, so a second call would duplicate the list.
        ddlTKClass.Items.Add(new ListItem("显示全部", "-1"));
        string strSQL = "SELECT TKClassID,Class FROM TKClass ORDER BY Sortid";
        DataTable dt = EvviTro.Userdb.CreateDataTable(strSQL);

        foreach (DataRow dr in dt.Rows)
        {
            string val = dr["TKClassID"].ToString();
            string txt = dr["Class"].ToString();
            ddlTKClass.Items.Add(new ListItem(txt, val));
        }
    }

    private void AddTKItems(int TKClassID)
    {
        ddlTK.Items.Clear();

        string strSQL;
        // Both branches add the same "-1" entry first. Because the selection then defaults to it,
        // the class handler always goes on with TKID = -1.
        if (TKClassID == -1)
        {
            ddlTK.Items.Add(new ListItem("全部题库", "-1"));
            strSQL = "SELECT TKID,TKName,Sortid FROM TK ORDER BY Sortid";
        }
        else
        {
            ddlTK.Items.Add(new ListItem("全部题库", "-1"));
            strSQL = "SELECT TKID,TKName,Sortid FROM TK WHERE TKClassID={0} ORDER BY Sortid";
            strSQL = string.Format(strSQL, TKClassID);
        }

        // Banks come from the user database, while subjects and chapters come from each bank's own
        // database, selected by TKID.
        DataTable dt = EvviTro.Userdb.CreateDataTable(strSQL);

        if (dt.Rows.Count > 0)
        {
            foreach (DataRow dr in dt.Rows)
            {
                string val = dr["TKID"].ToString();
                string txt = dr["TKName"].ToString();
                ddlTK.Items.Add(new ListItem(txt, val));
            }
        }
    }

    private void AddSubjectItems(int TKID)
    {
        ddlSubject.Items.Clear();

        // With no single bank selected, only the "all" entry is offered, because there is no bank
        // database to query.
        if (TKID == -1)
        {
            ddlSubject.Items.Add(new ListItem("全部科目", "-1")); //无题库
            return;
        }
        else
        {
            ddlSubject.Items.Add(new ListItem("全部科目", "-1"));
        }

        string strSQL = "SELECT Sbjid, Subject FROM Subject ORDER BY Sortid";

        DataTable dt = EvviTro.db.CreateDataTable(strSQL, TKID);

        if (dt.Rows.Count > 0)
        {
            foreach (DataRow dr in dt.Rows)
            {
                string txt = dr["Subject"].ToString();
                string val = dr["Sbjid"].ToString();
                ddlSubject.Items.Add(new ListItem(txt, val));
            }
        }
        else
        {
            // With an empty result, a second "-1" entry is added after the "all" entry, and both
            // map to -1.
            ddlSubject.Items.Add(new ListItem("无科目", "-1"));
        }
    }

    private void AddChapterItems(int Sbjid, int TKID)
    {
        ddlChapter.Items.Clear();

        if (TKID == -1)
        {
            ddlChapter.Items.Add(new ListItem("全部章节", "-1")); //无题库
            return;
        }
        else
        {
            ddlChapter.Items.Add(new ListItem("全部章节", "-1"));
        }

        string strSQL;

        // With Sbjid = -1, every chapter of the bank is listed; otherwise only those of that
        // subject.
        if (Sbjid == -1)
        {
            strSQL = "SELECT CptID, Chapter FROM Chapter ORDER BY Sortid";
        }
        else
        {
            strSQL = "SELECT CptID, Chapter FROM Chapter WHERE SbjID={0} ORDER BY Sortid";
            strSQL = string.Format(strSQL, Sbjid);
        }

        DataTable dt = EvviTro.db.CreateDataTable(strSQL, TKID);

        if (dt.Rows.Count > 0)
        {
            foreach (DataRow dr in dt.Rows)
            {
                string txt = dr["Chapter"].ToString();
                string val = dr["CptID"].ToString();
                ddlChapter.Items.Add(new ListItem(txt, val));
            }
        }
        else
        {
            ddlChapter.Items.Add(new ListItem("无章节", "-1"));
        }
    }

    private void AddStyleItems(int Sbjid, int Cptid, int TKID)
    {
        ddlStyle.Items.Clear();

        // With no bank selected, the seven type codes are fixed, because there is no database to
        // read which types exist.
        if (TKID == -1)
        {
            ddlStyle.Items.Add(new ListItem("ATEST", "ATEST"));
            ddlStyle.Items.Add(new ListItem("A3TEST", "A3TEST"));
            ddlStyle.Items.Add(new ListItem("BTEST", "BTEST"));
            ddlStyle.Items.Add(new ListItem("XTEST", "XTEST"));
            ddlStyle.Items.Add(new ListItem("PDTEST", "PDTEST"));
            ddlStyle.Items.Add(new ListItem("TKTEST", "TKTEST"));
            ddlStyle.Items.Add(new ListItem("JDTEST", "JDTEST"));

            return;
        }

        string strSQL;

        // Example: Sbjid=3, Cptid=-1 uses the subject query. Any Cptid other than -1 uses the
        // chapter query, whatever Sbjid is.
        if (Sbjid == -1 && Cptid == -1)
        {
            strSQL = "SELECT DISTINCT B.StyleID,B.Style,B.Type FROM AllTest A,Style B,Chapter C WHERE A.StyleID=B.StyleID AND A.CptID=C.CptID GROUP BY B.Type ORDER BY B.SortID,B.StyleID";
        }
        else if (Cptid == -1)
        {
            strSQL = "SELECT DISTINCT B.StyleID,B.Style,B.Type FROM AllTest A,Style B,Chapter C WHERE A.StyleID=B.StyleID AND A.CptID=C.CptID AND C.Sbjid={0} GROUP BY B.Type ORDER BY B.SortID,B.StyleID";
            strSQL = string.Format(strSQL, Sbjid);
        }
        else
        {
            strSQL = "SELECT DISTINCT B.StyleID,B.Style,B.Type FROM AllTest A,Style B WHERE A.StyleID=B.StyleID AND A.Cptid={0} GROUP BY B.Type ORDER BY B.SortID,B.StyleID";
            strSQL = string.Format(strSQL, Cptid);
        }

        DataTable dt = EvviTro.db.CreateDataTable(strSQL, TKID);

        if (dt.Rows.Count > 0)
        {
            foreach (DataRow dr in dt.Rows)
            {
                // Text and value are both Type, because the search reads SelectedItem.Text as the
                // style code.
                string txt = dr["Type"].ToString();
                string val = dr["Type"].ToString();
                ListItem li = new ListItem(txt, val);
                ddlStyle.Items.Add(li);
            }
        }
        else
        {
            ddlStyle.Items.Add(new ListItem("无", "-1"));
        }
    }

    protected void ddlTKClass_SelectedIndexChanged(object sender, EventArgs e)
    {
        // Refilling the banks leaves "-1" selected, so TKID below is -1 and the refill takes the
        // first branch: subjects with only "all", chapters with only "all", and the fixed type
        // list.
        int TKClassID = int.Parse(ddlTKClass.SelectedValue.ToString());
        AddTKItems(TKClassID);
        int TKID = int.Parse(ddlTK.SelectedValue.ToString());

        // When a bank is chosen but IsExist_TKFile reports no file, the three lower lists are
        // reset to their "none" entries with value -1, without querying.
        if (EvviTro.prg.IsExist_TKFile(TKID) || TKID == -1) //Check Is Exist TKFile
        {
            AddSubjectItems(TKID);
            int Sbjid = int.Parse(ddlSubject.SelectedValue.ToString());
            AddChapterItems(Sbjid, TKID);
            int Cptid = int.Parse(ddlChapter.SelectedValue.ToString());
            AddStyleItems(Sbjid, Cptid, TKID);
        }
        else
        {
            ddlSubject.Items.Clear();
            ddlChapter.Items.Clear();
            ddlStyle.Items.Clear();
            ddlSubject.Items.Add(new ListItem("无科目", "-1"));
            ddlChapter.Items.Add(new ListItem("无章节", "-1"));
            ddlStyle.Items.Add(new ListItem("无", "-1"));
        }
    }

    protected void ddlTK_SelectedIndexChanged(object sender, EventArgs e)
    {
        int TKID = int.Parse(ddlTK.SelectedValue.ToString());

        if (EvviTro.prg.IsExist_TKFile(TKID) || TKID == -1) //Check Is Exist TKFile
        {
            // Each refill resets the next list to "-1", so here chapters are read for Sbjid -1 and
            // types for both -1. That lists every chapter and every type in the bank.
            AddSubjectItems(TKID);
            int Sbjid = int.Parse(ddlSubject.SelectedValue.ToString());
            AddChapterItems(Sbjid, TKID);
            int Cptid = int.Parse(ddlChapter.SelectedValue.ToString());
            AddStyleItems(Sbjid, Cptid, TKID);
        }
        else
        {
            ddlSubject.Items.Clear();
            ddlChapter.Items.Clear();
            ddlStyle.Items.Clear();
            ddlSubject.Items.Add(new ListItem("无科目", "-1"));
            ddlChapter.Items.Add(new ListItem("无章节", "-1"));
            ddlStyle.Items.Add(new ListItem("无", "-1"));
        }
    }

    protected void ddlSubject_SelectedIndexChanged(object sender, EventArgs e)
    {
        int Sbjid = int.Parse(ddlSubject.SelectedValue.ToString());
        int TKID = int.Parse(ddlTK.SelectedValue.ToString());
        // The chapter list is rebuilt first, because the type query depends on the chapter now
        // selected, which is -1 after the refill.
        AddChapterItems(Sbjid, TKID);
        int Cptid = int.Parse(ddlChapter.SelectedValue.ToString());
        AddStyleItems(Sbjid, Cptid, TKID);
    }

    protected void ddlChapter_SelectedIndexChanged(object sender, EventArgs e)
    {
        int TKID = int.Parse(ddlTK.SelectedValue.ToString());
        int Sbjid = int.Parse(ddlSubject.SelectedValue.ToString());
        int Cptid = int.Parse(ddlChapter.SelectedValue.ToString());
        AddStyleItems(Sbjid, Cptid, TKID);
    }

    protected void btnSearch_Click(object sender, EventArgs e)
    {
        //清除数据绑定
        DataTable dt1 = new DataTable();
        // The results grid and pager are cleared before the empty-word check, so a rejected search
        // leaves no earlier results on screen.
        GridView1.DataSource = dt1;
        GridView1.DataBind();
        lt_MultiPage.Visible = false;

        if (tbxSearchWord.Text.Trim() == "")
        {
            EvviTro.prg.ShowMSG(this.Page, "请输入搜索内容！");
            return;
        }

        // Each new search starts from page 1.
        ViewState["page"] = "1";

        int TKClassID = int.Parse(ddlTKClass.SelectedValue);
        int TKID = int.Parse(ddlTK.SelectedValue);
        int Sbjid = int.Parse(ddlSubject.SelectedValue);
        int Cptid = int.Parse(ddlChapter.SelectedValue);
        string styleCode = ddlStyle.SelectedItem.Text;
        string searchWord = tbxSearchWord.Text.Trim();

        // All five filter values are passed as selected, and "-1" still means all. The type is
        // passed by its text.
        SearchDataBind(TKClassID, TKID, Sbjid, Cptid, styleCode, searchWord, 20, 0);
    }
}
