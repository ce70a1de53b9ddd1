/*
 * Handles adding and editing an A3TEST question, stored as a main stem with ordered sub-questions,
 * on the test management page, plus finishing a BTEST add. Every save writes twice: once into the
 * TK's own database through EvviTro.db with TKID, and once into a copy in EvviTro.UserTestdb,
 * whose rows point back through OldAllTestid and OldA3TestItemID. ViewState carries the flow:
 * btnAdd_A3TEST sets A3Testid to -1, btnOK_A3TEST inserts the stem and stores A3Testid and
 * AllTestid, and btnOK_A3TestItem adds sub-questions under that pair, so the stem must be saved
 * before any item. ShowTableList_A3TEST switches the visible panels, and the Operation value set
 * when adding decides how the BTEST finish step refreshes GridView1.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

//试题管理中各片段调用而没有片段持有的成员：GridView1 的列序号，A3TEST（病例组型题）的列表、添加与小题，
//以及 BTEST 添加小题与完成添加。照 BTEST 的同类成员与 A3TEST 的调用处写成。
public partial class Admin_TK_Test_Manage : System.Web.UI.Page
{
    /// <summary>
    /// GridView1 的列序号
    /// </summary>
    enum eColumnIndex
    {
        /// <summary>
        /// These values index GridView1 row cells, so they must follow the grid's column order.
        /// </summary>
        No = 0,
        AllTestid = 1,
        Type = 2,
        Maintitle = 3,
        StyleName = 4,
        TestNum = 5,
        TestShow = 6,
        /// <summary>
        /// The edit branch reads the TK id from this cell rather than from ViewState.
        /// </summary>
        TKID = 7,
        Sbjid = 8,
        Cptid = 9
    }

    #region 添加和修改A3TEST
    private void GridViewDataBind_A3Test()
    {
        // "-1" means no stem is saved yet; an empty DataTable is bound so the grid has zero rows,
        // which ShowTableList_A3TEST checks through Rows.Count.
        if (ViewState["A3Testid"].ToString() != "-1")
        {
            int TKID = int.Parse(ViewState["TKID"].ToString());
            int nA3Testid = int.Parse(ViewState["A3Testid"].ToString());

            string SQLString = string.Format("SELECT * FROM [A3Test] WHERE A3Testid={0}", nA3Testid);
            gvA3Test.DataSource = EvviTro.db.CreateDataTable(SQLString, TKID);
            gvA3Test.DataBind();
        }
        else
        {
            gvA3Test.DataSource = new DataTable();
            gvA3Test.DataBind();
        }
    }

    private void GridViewDataBind_A3TestItem()
    {
        // Same "-1" rule as the stem grid; items are listed by ItemOrder.
        if (ViewState["A3Testid"].ToString() != "-1")
        {
            int TKID = int.Parse(ViewState["TKID"].ToString());
            int nA3Testid = int.Parse(ViewState["A3Testid"].ToString());

            string SQLString = string.Format("SELECT * FROM [A3TestItem] WHERE A3Testid={0} ORDER BY ItemOrder", nA3Testid);
            gvA3TestItem.DataSource = EvviTro.db.CreateDataTable(SQLString, TKID);
            gvA3TestItem.DataBind();
        }
        else
        {
            gvA3TestItem.DataSource = new DataTable();
            gvA3TestItem.DataBind();
        }
    }

    private void ShowTableList_A3TEST(string n)
    {
        // List mode hides both editors, shows the list only if a stem exists, and shows the finish
        // buttons only once at least one item exists; with no stem, Operation is cleared.
        if (n == "A3TestList")
        {
            tbA3Test.Style.Add("display", "none");
            tbA3TestItem.Style.Add("display", "none");
            if (gvA3Test.Rows.Count > 0)
            {
                tableList_A3TEST.Style.Add("display", "");
            }
            else
            {
                ViewState["Operation"] = "";
                tableList_A3TEST.Style.Add("display", "none");
            }
            if (gvA3TestItem.Rows.Count > 0)
            {
                tableOK_A3TEST.Style.Add("display", "");
            }
            else
                tableOK_A3TEST.Style.Add("display", "none");
        }
        else if (n == "A3Test")
        {
            // Stem editor mode: only the stem form is shown.
            tbA3Test.Style.Add("display", "");
            tbA3TestItem.Style.Add("display", "none");

            tableList_A3TEST.Style.Add("display", "none");
        }
        else if (n == "A3TestItem")
        {
            // Item editor mode keeps the list visible but hides the finish buttons until the item
            // is saved.
            tbA3Test.Style.Add("display", "none");
            tbA3TestItem.Style.Add("display", "");

            tableList_A3TEST.Style.Add("display", "");
            tableOK_A3TEST.Style.Add("display", "none");
        }
        else if (n == "none")
        {
            // Hides every A3TEST panel and clears Operation.
            ViewState["Operation"] = "";
            tbA3Test.Style.Add("display", "none");
            tbA3TestItem.Style.Add("display", "none");
            tableList_A3TEST.Style.Add("display", "none");
            tableOK_A3TEST.Style.Add("display", "none");
        }
    }

    protected void btnAdd_A3TEST_Click(object sender, EventArgs e)
    {
        if (CheckDatas(""))
        {
            // Operation "add" later makes the finish step rebind GridView1 for the current
            // chapter.
            Operation = "add";
            ViewState["Operation"] = "添加A3TEST试题";

            // "-1" makes the next stem save insert instead of update.
            ViewState["A3Testid"] = "-1";
            tbxMainTitle_A3TEST.Text = "";
            tbxExplain_A3TEST.Text = "";

            GridViewDataBind_A3Test();
            GridViewDataBind_A3TestItem();

            lblCaption_A3TEST.Text = "添加试题";
            btnOK_A3TEST.Text = "添加";
            btnOK_A3TEST_a.Text = "完成试题添加";

            ShowTableList_A3TEST("A3Test");
        }
    }

    //保存总题干与解析（章节题数在完成添加时统计）
    protected void btnOK_A3TEST_Click(object sender, EventArgs e)
    {
        if (CheckDatas("A3Test"))
        {
            int myStyleID = int.Parse(ddlStyle_A3TEST.SelectedValue);
            int nA3Testid;
            int AllTestid;
            int Eplid = -1;
            string SQLString, Explain;
            string FrontTitle = tbxMainTitle_A3TEST.Text.Trim().Replace("'", "''");

            // A3Testid "-1" is the insert path; any other value updates the stem being edited.
            if (ViewState["A3Testid"].ToString() == "-1")
            {
                int TKID = int.Parse(ViewState["TKID"].ToString());
                int Srcid = int.Parse(ViewState["Srcid"].ToString());
                int Sbjid = int.Parse(ViewState["Sbjid"].ToString());
                int Cptid = int.Parse(ViewState["Cptid"].ToString());

                // New ids are the table's maximum plus one, taken separately in each database.
                nA3Testid = EvviTro.db.GetMaxID("A3Testid", "A3Test", TKID) + 1;
                // Stored so that sub-question saves attach to this stem.
                ViewState["A3Testid"] = nA3Testid.ToString();

                AllTestid = EvviTro.db.GetMaxID("AllTestid", "AllTest", TKID) + 1;
                // AllTestid never drops below 100000000. Example: a maximum of 57 gives 58, raised
                // to 100000000; a maximum of 100000004 gives 100000005.
                if (AllTestid < 100000000)
                {
                    AllTestid = 100000000;
                }
                // btnOK_A3TestItem_Click needs this id to find the copy's stem.
                ViewState["AllTestid"] = AllTestid.ToString();

                int uEplid = -1;
                // Computed before the copy's A3Test insert, so its explanation row can refer to
                // the id in advance.
                int uA3Testid = EvviTro.UserTestdb.GetMaxID("A3Testid", "A3Test") + 1;
                // An explanation row is written only when text was entered; otherwise Eplid stays
                // -1 and that goes into AllTest.EplID.
                if (tbxExplain_A3TEST.Text.Trim() != "")
                {
                    Eplid = EvviTro.db.GetMaxID("Eplid", "Explain", TKID) + 1;
                    Explain = tbxExplain_A3TEST.Text.Trim().Replace("'", "''");
                    SQLString = "INSERT INTO [Explain](Eplid,Explain,Imgid,TableName,TableID) VALUES({0},'{1}',{2},'{3}',{4})";
                    SQLString = string.Format(SQLString, Eplid, Explain, -1, "A3Test", nA3Testid);
                    EvviTro.db.ExecuteSQL(SQLString, TKID);

                    uEplid = EvviTro.UserTestdb.GetMaxID("Eplid", "Explain") + 1;
                    SQLString = "INSERT INTO [Explain](Eplid,Explain,Imgid,TableName,TableID) VALUES({0},'{1}',{2},'{3}',{4})";
                    SQLString = string.Format(SQLString, uEplid, Explain, -1, "A3Test", uA3Testid);
                    EvviTro.UserTestdb.ExecuteSQL(SQLString);
                }
                SQLString = string.Format("INSERT INTO [A3Test](A3Testid,FrontTitle) VALUES({0},'{1}')", nA3Testid, FrontTitle);
                EvviTro.db.ExecuteSQL(SQLString, TKID);

                SQLString = "INSERT INTO [AllTest](AllTestid,TableName,TableID,StyleID,Cptid,EplID,Imgid,New,OrderID,TestedNum,IsFav,Star,UserNoteID,IsRight,Sbjid,SrcID,BookInfoID,OldTestNum,BeginPageNum,Difficulty,BaseCptID) VALUES({0},'{1}',{2},{3},{4},{5},{6},{7},{8},{9},'{10}',{11},{12},'{13}',{14},{15},{16},{17},{18},'{19}',{20})";
                // The AllTest row links to the stem through TableName "A3TEST" and TableID, and
                // BaseCptID repeats Cptid.
                SQLString = string.Format(SQLString, AllTestid, "A3TEST", nA3Testid, myStyleID, Cptid, Eplid, -1, -1, 1, 0, false, 0, -1, false, Sbjid, Srcid, -1, -1, -1, "", Cptid);
                EvviTro.db.ExecuteSQL(SQLString, TKID);

                SQLString = string.Format("INSERT INTO [A3Test](A3Testid,FrontTitle) VALUES({0},'{1}')", uA3Testid, FrontTitle);
                EvviTro.UserTestdb.ExecuteSQL(SQLString);

                int uAllTestid = EvviTro.UserTestdb.GetMaxID("AllTestid", "AllTest") + 1;
                int nUserID = int.Parse(Session["UserID"].ToString());
                SQLString = "INSERT INTO [AllTest](AllTestid,TableName,TableID,StyleID,Cptid,EplID,Imgid,New,OrderID,TestedNum,IsFav,Star,UserNoteID,IsRight,Sbjid,SrcID,BookInfoID,OldTestNum,BeginPageNum,Difficulty,BaseCptID,TKID,AddUserID,AddTime,OldAllTestid) VALUES({0},'{1}',{2},{3},{4},{5},{6},{7},{8},{9},'{10}',{11},{12},'{13}',{14},{15},{16},{17},{18},'{19}',{20},{21},{22},'{23}',{24})";
                // The copy's AllTest row also records TKID, the adding user from Session["UserID"]
                // and, as OldAllTestid, the TK database's AllTestid.
                SQLString = string.Format(SQLString, uAllTestid, "A3TEST", uA3Testid, myStyleID, Cptid, uEplid, -1, -1, 1, 0, false, 0, -1, false, Sbjid, Srcid, -1, -1, -1, "", Cptid, TKID, nUserID, DateTime.Now.ToString(), AllTestid);
                EvviTro.UserTestdb.ExecuteSQL(SQLString);
                EvviTro.UserTestdb.InsertStyle(TKID, myStyleID);
            }
            else
            {
                // RowIndex is the GridView1 row being edited.
                int RowIndex = int.Parse(ViewState["RowIndex"].ToString());
                int TKID = int.Parse(GridView1.Rows[RowIndex].Cells[(int)eColumnIndex.TKID].Text);

                nA3Testid = int.Parse(ViewState["A3Testid"].ToString());
                AllTestid = int.Parse(ViewState["AllTestid"].ToString());

                SQLString = string.Format("SELECT [EplID],[TableID] FROM [AllTest] WHERE [AllTestid]={0}", AllTestid);
                DataTable dt = EvviTro.db.CreateDataTable(SQLString, TKID);
                Eplid = int.Parse(dt.Rows[0]["EplID"].ToString());

                int uEplid = -1;
                int nTableid = EvviTro.UserTestdb.GetTableid(TKID, AllTestid);
                // Four explanation cases: text cleared deletes the row and sets Eplid to -1, new
                // text inserts, changed text updates, and no old or new text changes nothing.
                if ((Eplid > -1) && (tbxExplain_A3TEST.Text.Trim() == ""))
                {
                    SQLString = string.Format("DELETE FROM [Explain] WHERE [Eplid]={0}", Eplid);
                    EvviTro.db.ExecuteSQL(SQLString, TKID);
                    Eplid = -1;

                    // On delete uEplid stays -1, so the copy's AllTest.EplID is cleared as well.
                    EvviTro.UserTestdb.DeleteExplain(TKID, AllTestid);
                }
                else if ((Eplid == -1) && (tbxExplain_A3TEST.Text.Trim() != ""))
                {
                    Eplid = EvviTro.db.GetMaxID("Eplid", "Explain", TKID) + 1;
                    Explain = tbxExplain_A3TEST.Text.Trim().Replace("'", "''");
                    SQLString = "INSERT INTO [Explain](Eplid,Explain,Imgid,TableName,TableID) VALUES({0},'{1}',{2},'{3}',{4})";
                    SQLString = string.Format(SQLString, Eplid, Explain, -1, "A3Test", nA3Testid);
                    EvviTro.db.ExecuteSQL(SQLString, TKID);

                    uEplid = EvviTro.UserTestdb.GetMaxID("Eplid", "Explain") + 1;
                    SQLString = "INSERT INTO [Explain](Eplid,Explain,Imgid,TableName,TableID) VALUES({0},'{1}',{2},'{3}',{4})";
                    SQLString = string.Format(SQLString, uEplid, Explain, -1, "A3Test", nTableid);
                    EvviTro.UserTestdb.ExecuteSQL(SQLString);
                }
                else if ((Eplid > -1) && (tbxExplain_A3TEST.Text.Trim() != ""))
                {
                    Explain = tbxExplain_A3TEST.Text.Trim().Replace("'", "''");
                    SQLString = string.Format("UPDATE [Explain] SET Explain='{0}' WHERE [Eplid]={1}", Explain, Eplid);
                    EvviTro.db.ExecuteSQL(SQLString, TKID);

                    // The copy's explanation id is looked up by TKID and AllTestid.
                    uEplid = EvviTro.UserTestdb.GetEplid(TKID, AllTestid);
                    SQLString = string.Format("UPDATE [Explain] SET Explain='{0}' WHERE [Eplid]={1}", Explain, uEplid);
                    EvviTro.UserTestdb.ExecuteSQL(SQLString);
                }

                SQLString = string.Format("UPDATE [A3Test] SET FrontTitle='{0}' WHERE A3Testid={1}", FrontTitle, nA3Testid);
                EvviTro.db.ExecuteSQL(SQLString, TKID);
                SQLString = string.Format("UPDATE [AllTest] SET StyleID={0},EplID={1} WHERE AllTestid={2}", myStyleID, Eplid, AllTestid);
                EvviTro.db.ExecuteSQL(SQLString, TKID);

                SQLString = string.Format("UPDATE [A3Test] SET FrontTitle='{0}' WHERE A3Testid={1}", FrontTitle, nTableid);
                EvviTro.UserTestdb.ExecuteSQL(SQLString);
                int nUserID = int.Parse(Session["UserID"].ToString());
                // The copy's row is found by TKID and OldAllTestid, not by its own id.
                SQLString = "UPDATE [AllTest] SET StyleID={0},EplID={1},UpdateUserID={2},UpdateTime='{3}' WHERE TKID={4} and OldAllTestid={5}";
                SQLString = string.Format(SQLString, myStyleID, uEplid, nUserID, DateTime.Now.ToString(), TKID, AllTestid);
                EvviTro.UserTestdb.ExecuteSQL(SQLString);

                // Updates the edited GridView1 row in place instead of rebinding the whole grid.
                GridView1.Rows[RowIndex].Cells[(int)eColumnIndex.Maintitle].Text = FrontTitle;
                GridView1.Rows[RowIndex].Cells[(int)eColumnIndex.StyleName].Text = ddlStyle_A3TEST.SelectedItem.Text;
            }

            GridViewDataBind_A3Test();
            ShowTableList_A3TEST("A3TestList");
        }
    }

    //保存小题
    protected void btnOK_A3TestItem_Click(object sender, EventArgs e)
    {
        if (CheckDatas("A3TestItem"))
        {
            int A3TestItemid;
            int nA3Testid = int.Parse(ViewState["A3Testid"].ToString());
            int TKID = int.Parse(ViewState["TKID"].ToString());

            string SQLString;
            string ItemOrder = "1";
            string OldTestNum = "1";
            // k counts the options: A, B and C are always counted, and each filled D, E or F adds
            // one. Example: D and E filled, F empty gives k = 5, stored as ItemNum.
            int k = 3;

            string MainTitle = tbxA3Title_A3TEST.Text.Trim().Replace("'", "''");
            string A = tbxA_A3TEST.Text.Trim().Replace("'", "''");
            string B = tbxB_A3TEST.Text.Trim().Replace("'", "''");
            string C = tbxC_A3TEST.Text.Trim().Replace("'", "''");
            string D = tbxD_A3TEST.Text.Trim().Replace("'", "''");
            string E = tbxE_A3TEST.Text.Trim().Replace("'", "''");
            string F = tbxF_A3TEST.Text.Trim().Replace("'", "''");
            if (D != "") k++;
            if (E != "") k++;
            if (F != "") k++;
            string Answer = ddlAnswer_A3TEST.SelectedItem.Text;
            int nItemOrder;
            // Order and original number default to "1" when the text is not an integer, and only
            // the parsed integer goes into the SQL.
            if (int.TryParse(tbxOldOrder_A3TEST.Text.Trim(), out nItemOrder))
            {
                ItemOrder = nItemOrder.ToString();
            }
            int nOldTestNum;
            if (int.TryParse(tbxOldNum_A3TEST.Text.Trim(), out nOldTestNum))
            {
                OldTestNum = nOldTestNum.ToString();
            }

            int nAllTestid = int.Parse(ViewState["AllTestid"].ToString());
            // The copy's A3Test id for this AllTestid becomes the copy item's A3TestID.
            int nTableid = EvviTro.UserTestdb.GetTableid(TKID, nAllTestid);

            // A3TestItemid "-1" means a new sub-question.
            if (ViewState["A3TestItemid"].ToString() == "-1")
            {
                A3TestItemid = EvviTro.db.GetMaxID("A3TestItemID", "A3TestItem", TKID) + 1;
                // Same floor as AllTestid: ids below 100000000 are raised to it.
                if (A3TestItemid < 100000000)
                {
                    A3TestItemid = 100000000;
                }
                SQLString = "INSERT INTO [A3TestItem](A3TestItemID,A3TestID,MainTitle,ItemOrder,A,B,C,D,E,F,Answer,ItemNum,Imgid,EplID,OrderID,OldTestNum) VALUES({0},{1},'{2}',{3},'{4}','{5}','{6}','{7}','{8}','{9}','{10}',{11},{12},{13},{14},{15})";
                SQLString = string.Format(SQLString, A3TestItemid, nA3Testid, MainTitle, ItemOrder, A, B, C, D, E, F, Answer, k, -1, -1, 1, OldTestNum);
                EvviTro.db.ExecuteSQL(SQLString, TKID);

                int nA3TestItemid = EvviTro.UserTestdb.GetMaxID("A3TestItemID", "A3TestItem") + 1;
                SQLString = "INSERT INTO [A3TestItem](A3TestItemID,A3TestID,MainTitle,ItemOrder,A,B,C,D,E,F,Answer,ItemNum,Imgid,EplID,OrderID,OldTestNum,OldA3TestItemID) VALUES({0},{1},'{2}',{3},'{4}','{5}','{6}','{7}','{8}','{9}','{10}',{11},{12},{13},{14},{15},{16})";
                // OldA3TestItemID ties the copy item to the TK database item.
                SQLString = string.Format(SQLString, nA3TestItemid, nTableid, MainTitle, ItemOrder, A, B, C, D, E, F, Answer, k, -1, -1, 1, OldTestNum, A3TestItemid);
                EvviTro.UserTestdb.ExecuteSQL(SQLString);
            }
            else
            {
                A3TestItemid = int.Parse(ViewState["A3TestItemid"].ToString());

                // One UPDATE text serves both databases; only the item id differs.
                SQLString = "UPDATE [A3TestItem] SET MainTitle='{0}',ItemOrder={1},OldTestNum={2},A='{3}',B='{4}',C='{5}',D='{6}',E='{7}',F='{8}',Answer='{9}',ItemNum={10} WHERE A3TestItemID={11}";
                EvviTro.db.ExecuteSQL(string.Format(SQLString, MainTitle, ItemOrder, OldTestNum, A, B, C, D, E, F, Answer, k, A3TestItemid), TKID);

                // Finds the copy's item through its link to the TK database item id.
                int nA3TestItemid = EvviTro.UserTestdb.GetA3TestItemID(TKID, A3TestItemid);
                EvviTro.UserTestdb.ExecuteSQL(string.Format(SQLString, MainTitle, ItemOrder, OldTestNum, A, B, C, D, E, F, Answer, k, nA3TestItemid));
            }
            GridViewDataBind_A3TestItem();
            ShowTableList_A3TEST("A3TestList");
        }
    }

    protected void btnCancel_A3TEST_Click(object sender, EventArgs e)
    {
        // Cancel returns to list mode without saving.
        ShowTableList_A3TEST("A3TestList");
    }

    protected void btnCancel_A3TestItem_Click(object sender, EventArgs e)
    {
        ShowTableList_A3TEST("A3TestList");
    }
    #endregion

    #region BTEST添加小题与完成
    protected void LinkBtnAddBTestItem_Click(object sender, EventArgs e)
    {
        // Clears the item form so the new item starts empty.
        tbxBTitle_BTEST.Text = "";
        tbxOldOrder_BTEST.Text = "";
        tbxOldNum_BTEST.Text = "";

        // "-1" makes the next item save insert.
        ViewState["BTestItemid"] = "-1";
        ShowTableList_BTEST("BTestItem");
    }

    protected void btnOK_BTEST_a_Click(object sender, EventArgs e)
    {
        // Finishing needs at least one sub-question in gvBTestItem.
        if (gvBTestItem.Rows.Count <= 0)
        {
            EvviTro.prg.ShowMSG(this.Page, "请添加小题！");
            return;
        }

        int TKID = int.Parse(ViewState["TKID"].ToString());

        if (Operation == "add")
        {
            int Srcid = int.Parse(ViewState["Srcid"].ToString());
            int Sbjid = int.Parse(ViewState["Sbjid"].ToString());
            int Cptid = int.Parse(ViewState["Cptid"].ToString());
            // After an add, GridView1 is rebound for the current chapter so the new question
            // appears.
            GridView1DataBind(TKID, Srcid, Sbjid, Cptid, "");
        }
        else if (Operation == "change")
        {
            int RowIndex = int.Parse(ViewState["RowIndex"].ToString());
            // After an edit, only the TestNum cell is updated, set to the current number of items.
            GridView1.Rows[RowIndex].Cells[(int)eColumnIndex.TestNum].Text = gvBTestItem.Rows.Count.ToString();
        }

        ShowTableList_BTEST("none");
    }
    #endregion
}
