/*
 * Saves true/false questions and multi-item questions for a question bank page, writing each
 * change to the main database and mirroring it into the UserTestdb database. For true/false
 * questions, btnOK_PDTEST_Click either inserts a new question or updates the one picked in
 * GridView1, depending on Operation. Multi-item questions go in steps: btnAdd_BTEST_Click resets
 * the form, btnOK_BTEST_Click saves the question's main part, and btnBTestItem_BTEST_Click then
 * adds or edits its sub-items. These steps share state through ViewState keys such as TKID, Srcid,
 * Sbjid, Cptid, BTestid, AllTestid, BTestItemid and RowIndex, which must be set before the click
 * that reads them. Each mirrored row keeps the main database's ids in its TKID, OldAllTestid or
 * OldBTestItemID columns, which is how later updates find it.
 */
using System;
using System.Data;
using System.Web;

using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;


public partial class Admin_TK_Test_Manage : System.Web.UI.Page
{
    /// <summary>
    /// Does nothing unless CheckDatas("PDTEST") passes. The add branch writes new Explain, PDTest
    /// and AllTest rows to both databases. The change branch updates the rows behind the selected
    /// grid row. Both branches then hide the edit panel and clear ViewState["Operation"].
    /// </summary>
    protected void btnOK_PDTEST_Click(object sender, EventArgs e)
    {
        if (CheckDatas("PDTEST"))
        {
            int myStyleID;

            int AllTestid = -1;
            int PDTestid = -1;
            int Eplid = -1;

            string SQLString;
            string MainTitle, Explain, Answer;


            myStyleID = int.Parse(ddlStyle_PDTEST.SelectedValue);

            // Trimming, then doubling each single quote, lets the title sit inside the quoted SQL
            // literals built below; the same escaping is applied to every free-text box in this
            // file.
            MainTitle = tbxTitle_PDTEST.Text.Trim().Replace("'", "''");

            // The dropdown's display text becomes the stored answer letter: the first of the two
            // literal texts maps to "A" and the second to "B", matching the A and B columns
            // written below. Any other text is stored unchanged.
            Answer = ddlAnswer_PDTEST.SelectedItem.Text;
            if (Answer == "对")
            {
                Answer = "A";
            }
            else if (Answer == "错")
            {
                Answer = "B";
            }

            if (Operation == "add")
            {
                int TKID, Srcid, Sbjid, Cptid;
                // These four ViewState values must already be set by the page before an add; a
                // missing key throws when ToString is called on null.
                TKID = int.Parse(ViewState["TKID"].ToString());
                Srcid = int.Parse(ViewState["Srcid"].ToString());
                Sbjid = int.Parse(ViewState["Sbjid"].ToString());
                Cptid = int.Parse(ViewState["Cptid"].ToString());

                // New ids are the current maximum plus one, raised to at least 100000000. If the
                // largest AllTestid in this bank is 57, the new id is 100000000; if it is
                // 100000004, the new id is 100000005.
                AllTestid = EvviTro.db.GetMaxID("AllTestid", "AllTest", TKID) + 1;
                if (AllTestid < 100000000)
                {
                    AllTestid = 100000000;
                }
                PDTestid = EvviTro.db.GetMaxID("PDTestid", "PDTest", TKID) + 1;
                int uEplid = -1;
                // The mirrored PDTest id is allocated on its own from UserTestdb's maximum, with
                // no floor, so it generally differs from PDTestid.
                int uPDTestid = EvviTro.UserTestdb.GetMaxID("PDTestid", "PDTest") + 1;
                // An explanation row is written only when the box is non-blank; otherwise Eplid
                // and uEplid stay -1 and the AllTest rows record -1 as their EplID.
                if (tbxExplain_PDTEST.Text.Trim() != "")
                {
                    Eplid = EvviTro.db.GetMaxID("Eplid", "Explain", TKID) + 1;
                    Explain = tbxExplain_PDTEST.Text.Trim().Replace("'", "''");
                    SQLString = "INSERT INTO [Explain](Eplid,Explain,Imgid,TableName,TableID) VALUES({0},'{1}',{2},'{3}',{4})";
                    // The explanation points at PDTestid even though the PDTest row is inserted
                    // afterwards; the id was reserved above, so the order of the inserts does not
                    // matter for the link.
                    SQLString = string.Format(SQLString, Eplid, Explain, -1, "PDTest", PDTestid);
                    EvviTro.db.ExecuteSQL(SQLString, TKID);

                    //增加用户库同步
                    uEplid = EvviTro.UserTestdb.GetMaxID("Eplid", "Explain") + 1;
                    SQLString = "INSERT INTO [Explain](Eplid,Explain,Imgid,TableName,TableID) VALUES({0},'{1}',{2},'{3}',{4})";
                    SQLString = string.Format(SQLString, uEplid, Explain, -1, "PDTest", uPDTestid);
                    EvviTro.UserTestdb.ExecuteSQL(SQLString);
                }

                SQLString = "INSERT INTO [PDTest](PDTestid,Maintitle,A,B,Answer) VALUES({0},'{1}','{2}','{3}','{4}')";
                SQLString = string.Format(SQLString, PDTestid, MainTitle, "对", "错", Answer);
                EvviTro.db.ExecuteSQL(SQLString, TKID);

                SQLString = "INSERT INTO [AllTest](AllTestid,TableName,TableID,StyleID,Cptid,EplID,Imgid,New,OrderID,TestedNum,IsFav,Star,UserNoteID,IsRight,Sbjid,SrcID,BookInfoID,OldTestNum,BeginPageNum,Difficulty,BaseCptID) VALUES({0},'{1}',{2},{3},{4},{5},{6},{7},{8},{9},'{10}',{11},{12},'{13}',{14},{15},{16},{17},{18},'{19}',{20})";
                // Apart from the ids, style, chapter, subject and source, every column gets a
                // fixed default: -1 for the unused ids, 1 for OrderID, 0 for TestedNum and Star,
                // false for IsFav and IsRight, and an empty Difficulty. BaseCptID is set to the
                // same Cptid.
                SQLString = string.Format(SQLString, AllTestid, "PDTEST", PDTestid, myStyleID, Cptid, Eplid, -1, -1, 1, 0, false, 0, -1, false, Sbjid, Srcid, -1, -1, -1, "", Cptid);
                EvviTro.db.ExecuteSQL(SQLString, TKID);

                // Keeps the chapter's TestCount in step with the number of questions added to it;
                // the change branch leaves the count alone.
                SQLString = "UPDATE Chapter SET TestCount=TestCount+1 where CptID=" + Cptid;
                EvviTro.db.ExecuteSQL(SQLString, TKID);


                SQLString = "INSERT INTO [PDTest](PDTestid,Maintitle,A,B,Answer) VALUES({0},'{1}','{2}','{3}','{4}')";
                SQLString = string.Format(SQLString, uPDTestid, MainTitle, "对", "错", Answer);
                EvviTro.UserTestdb.ExecuteSQL(SQLString);

                //增加用户库同步
                int uAllTestid = EvviTro.UserTestdb.GetMaxID("AllTestid", "AllTest") + 1;
                // Session["UserID"] must be set; a missing value throws before the mirrored
                // AllTest row is written.
                int nUserID = int.Parse(Session["UserID"].ToString());
                // The mirrored AllTest row also stores the bank's TKID, the adding user and time,
                // and OldAllTestid set to the main database's AllTestid. Later updates and lookups
                // by GetTableid, GetEplid and DeleteExplain use that TKID plus old id pair.
                SQLString = "INSERT INTO [AllTest](AllTestid,TableName,TableID,StyleID,Cptid,EplID,Imgid,New,OrderID,TestedNum,IsFav,Star,UserNoteID,IsRight,Sbjid,SrcID,BookInfoID,OldTestNum,BeginPageNum,Difficulty,BaseCptID,TKID,AddUserID,AddTime,OldAllTestid) VALUES({0},'{1}',{2},{3},{4},{5},{6},{7},{8},{9},'{10}',{11},{12},'{13}',{14},{15},{16},{17},{18},'{19}',{20},{21},{22},'{23}',{24})";
                SQLString = string.Format(SQLString, uAllTestid, "PDTEST", uPDTestid, myStyleID, Cptid, uEplid, -1, -1, 1, 0, false, 0, -1, false, Sbjid, Srcid, -1, -1, -1, "", Cptid, TKID, nUserID, DateTime.Now.ToString(), AllTestid);
                EvviTro.UserTestdb.ExecuteSQL(SQLString);
                EvviTro.UserTestdb.InsertStyle(TKID, myStyleID);
                // Rebinds GridView1 for the current bank, source, subject and chapter, with an
                // empty final argument, so the new question shows in the list.
                GridView1DataBind(TKID, Srcid, Sbjid, Cptid, "");
            }
            else if (Operation == "change")
            {
                int RowIndex, nAllTestid, nCptID, nTableid;

                RowIndex = int.Parse(ViewState["RowIndex"].ToString());
                // The value read from the grid column indexed by eColumnIndex.TKID is what every
                // main database call in this branch receives as its database selector, in the
                // place where the add branch passes TKID.
                nCptID = int.Parse(GridView1.Rows[RowIndex].Cells[(int)eColumnIndex.TKID].Text);

                nAllTestid = int.Parse(ViewState["AllTestid"].ToString());

                // The stored AllTest row supplies the current explanation id and the PDTest row id
                // to update, so neither is taken from the form.
                SQLString = string.Format("SELECT [EplID],[TableID] FROM [AllTest] WHERE [AllTestid]={0}", nAllTestid);
                DataTable dt = EvviTro.db.CreateDataTable(SQLString, nCptID);
                if (dt.Rows.Count > 0)
                {
                    PDTestid = int.Parse(dt.Rows[0]["TableID"].ToString());
                }

                Eplid = int.Parse(dt.Rows[0]["EplID"].ToString());

                int uEplid = -1;
                // Looks up the UserTestdb PDTest id that mirrors this question, found through the
                // bank id and the main AllTestid.
                nTableid = EvviTro.UserTestdb.GetTableid(nCptID, nAllTestid);
                // Compares the stored explanation with the box. An existing explanation and a
                // blank box cause a delete. No explanation and a filled box cause an insert. Both
                // present cause a text update. Neither present changes nothing, and Eplid stays
                // -1.
                if ((Eplid > -1) && (tbxExplain_PDTEST.Text.Trim() == ""))
                {
                    SQLString = string.Format("DELETE FROM [Explain] WHERE [Eplid]={0}", Eplid);
                    EvviTro.db.ExecuteSQL(SQLString, nCptID);
                    // Resetting to -1 makes the AllTest update below clear the row's EplID, so it
                    // no longer points at the deleted explanation.
                    Eplid = -1;

                    //增加用户库同步
                    EvviTro.UserTestdb.DeleteExplain(nCptID, nAllTestid);
                }
                else if ((Eplid == -1) && (tbxExplain_PDTEST.Text.Trim() != ""))
                {
                    Eplid = EvviTro.db.GetMaxID("Eplid", "Explain", nCptID) + 1;
                    Explain = tbxExplain_PDTEST.Text.Trim().Replace("'", "''");
                    SQLString = "INSERT INTO [Explain](Eplid,Explain,Imgid,TableName,TableID) VALUES({0},'{1}',{2},'{3}',{4})";
                    SQLString = string.Format(SQLString, Eplid, Explain, -1, "PDTest", PDTestid);
                    EvviTro.db.ExecuteSQL(SQLString, nCptID);

                    //增加用户库同步
                    uEplid = EvviTro.UserTestdb.GetMaxID("Eplid", "Explain") + 1;
                    SQLString = "INSERT INTO [Explain](Eplid,Explain,Imgid,TableName,TableID) VALUES({0},'{1}',{2},'{3}',{4})";
                    SQLString = string.Format(SQLString, uEplid, Explain, -1, "ATest", nTableid);
                    EvviTro.UserTestdb.ExecuteSQL(SQLString);
                }
                else if ((Eplid > -1) && (tbxExplain_PDTEST.Text.Trim() != ""))
                {
                    Explain = tbxExplain_PDTEST.Text.Trim().Replace("'", "''");
                    SQLString = string.Format("UPDATE [Explain] SET Explain='{0}' WHERE [Eplid]={1}", Explain, Eplid);
                    EvviTro.db.ExecuteSQL(SQLString, nCptID);

                    //增加用户库同步
                    uEplid = EvviTro.UserTestdb.GetEplid(nCptID, nAllTestid);
                    SQLString = "UPDATE [Explain] SET Explain='{0}' WHERE [Eplid]={1}";
                    SQLString = string.Format(SQLString, Explain, uEplid);
                    EvviTro.UserTestdb.ExecuteSQL(SQLString);
                }

                SQLString = "UPDATE [PDTest] SET Maintitle='{0}',Answer='{1}' WHERE PDTestid={2}";
                SQLString = string.Format(SQLString, MainTitle, Answer, PDTestid);
                EvviTro.db.ExecuteSQL(SQLString, nCptID);

                // Only StyleID and EplID are changed in AllTest; chapter, subject and source stay
                // as they were when the question was added.
                SQLString = string.Format("UPDATE [AllTest] SET StyleID={0},EplID={1} WHERE AllTestid={2}", myStyleID, Eplid, nAllTestid);
                EvviTro.db.ExecuteSQL(SQLString, nCptID);

                //增加用户库同步
                SQLString = "UPDATE [PDTest] SET Maintitle='{0}',Answer='{1}' WHERE PDTestid={2}";
                SQLString = string.Format(SQLString, MainTitle, Answer, nTableid);
                EvviTro.UserTestdb.ExecuteSQL(SQLString);
                int nUserID = int.Parse(Session["UserID"].ToString());
                // The mirrored AllTest row is found by bank id plus OldAllTestid, not by its own
                // id. uEplid is -1 here unless an explanation was just inserted or updated, so
                // after a delete, or when neither side has one, EplID becomes -1.
                SQLString = "UPDATE [AllTest] SET StyleID={0},EplID={1},UpdateUserID={2},UpdateTime='{3}' WHERE TKID={4} and OldAllTestid={5}";
                SQLString = string.Format(SQLString, myStyleID, uEplid, nUserID, DateTime.Now.ToString(), nCptID, nAllTestid);
                EvviTro.UserTestdb.ExecuteSQL(SQLString);

                // The edited grid row is patched in place from the form instead of rebinding the
                // whole grid.
                GridView1.Rows[RowIndex].Cells[(int)eColumnIndex.Maintitle].Text = MainTitle;
                GridView1.Rows[RowIndex].Cells[(int)eColumnIndex.StyleName].Text = ddlStyle_PDTEST.SelectedItem.Text;
            }
            // Runs after either branch. When Operation is neither "add" nor "change", nothing is
            // saved, but the panel still closes.
            tableAdd_PDTEST.Style.Add("display", "none");
            ViewState["Operation"] = "";
        }
    }

    /// <summary>
    /// Throws away the form's contents: it only clears the pending operation and hides the panel,
    /// with no database call.
    /// </summary>
    protected void btnCancel_PDTEST_Click(object sender, EventArgs e)
    {
        ViewState["Operation"] = "";
        tableAdd_PDTEST.Style.Add("display", "none");
    }

    #region 修改BTEST
    /// <summary>
    /// Fills the answer dropdown with one letter per option. A, B and C are always added, and D, E
    /// and F follow when num is above 3, 4 and 5. For example, num 4 gives A to D, and any num of 3
    /// or less gives A to C.
    /// </summary>
    private void AddAnswerItems_BTEST(int num)
    {
        ddlAnswer_BTEST.Items.Clear();

        ddlAnswer_BTEST.Items.Add(new ListItem("A", "A"));
        ddlAnswer_BTEST.Items.Add(new ListItem("B", "B"));
        ddlAnswer_BTEST.Items.Add(new ListItem("C", "C"));
        if (num > 3)
        {
            ddlAnswer_BTEST.Items.Add(new ListItem("D", "D"));
        }

        if (num > 4)
        {
            ddlAnswer_BTEST.Items.Add(new ListItem("E", "E"));
        }

        if (num > 5)
        {
            ddlAnswer_BTEST.Items.Add(new ListItem("F", "F"));
        }
    }

    /// <summary>
    /// Shows the single BTest row whose id is in ViewState["BTestid"]. The value "-1" means no
    /// question has been saved yet, and an empty DataTable is bound so the grid is cleared.
    /// </summary>
    private void GridViewDataBind_BTest()
    {
        int TKID;
        int nBTestid;

        string SQLString;

        if (ViewState["BTestid"].ToString() != "-1")
        {
            TKID = int.Parse(ViewState["TKID"].ToString());
            nBTestid = int.Parse(ViewState["BTestid"].ToString());

            SQLString = string.Format("SELECT * FROM [BTest] WHERE BTestid={0}", nBTestid);
            DataTable MyDataTable = EvviTro.db.CreateDataTable(SQLString, TKID);
            gvBTest.DataSource = MyDataTable;
            gvBTest.DataBind();
        }
        else
        {
            DataTable MyDataTable = new DataTable();

            gvBTest.DataSource = MyDataTable;
            gvBTest.DataBind();
        }
    }

    /// <summary>
    /// Binds every BTestItem row of the current question in the same way, clearing the grid when
    /// ViewState["BTestid"] is "-1".
    /// </summary>
    private void GridViewDataBind_BTestItem()
    {
        int TKID;

        int nBTestid;

        string SQLString;

        if (ViewState["BTestid"].ToString() != "-1")
        {
            TKID = int.Parse(ViewState["TKID"].ToString());
            nBTestid = int.Parse(ViewState["BTestid"].ToString());

            SQLString = string.Format("SELECT * FROM [BTestItem] WHERE BTestid={0}", nBTestid);
            DataTable MyDataTable = EvviTro.db.CreateDataTable(SQLString, TKID);
            gvBTestItem.DataSource = MyDataTable;
            gvBTestItem.DataBind();
        }
        else
        {
            DataTable MyDataTable = new DataTable();

            gvBTestItem.DataSource = MyDataTable;
            gvBTestItem.DataBind();
        }
    }

    /// <summary>
    /// Switches which multi-item panels are visible. "BTestList" shows the question list and the
    /// finish table only when their grids have rows, and clears Operation when the question grid is
    /// empty. "BTest" opens the main-part editor, "BTestItem" opens the sub-item editor, and "none"
    /// hides everything. Any other string changes nothing.
    /// </summary>
    private void ShowTableList_BTEST(string n)
    {
        if (n == "BTestList")
        {
            tbBTest.Style.Add("display", "none");
            tbBTestItem.Style.Add("display", "none");
            if (gvBTest.Rows.Count > 0)
            {
                tableList_BTEST.Style.Add("display", "");
            }
            else
            {
                ViewState["Operation"] = "";
                tableList_BTEST.Style.Add("display", "none");
            }
            if (gvBTestItem.Rows.Count > 0)
            {
                tableOK_BTEST.Style.Add("display", "");
            }
            else
                tableOK_BTEST.Style.Add("display", "none");
        }
        else if (n == "BTest")
        {
            tbBTest.Style.Add("display", "");
            tbBTestItem.Style.Add("display", "none");

            tableList_BTEST.Style.Add("display", "none");
        }
        else if (n == "BTestItem")
        {
            tbBTest.Style.Add("display", "none");
            tbBTestItem.Style.Add("display", "");

            tableList_BTEST.Style.Add("display", "");
            tableOK_BTEST.Style.Add("display", "none");
        }
        else if (n == "none")
        {
            ViewState["Operation"] = "";
            tbBTest.Style.Add("display", "none");
            tbBTestItem.Style.Add("display", "none");
            tableList_BTEST.Style.Add("display", "none");
            tableOK_BTEST.Style.Add("display", "none");
        }
    }

    /// <summary>
    /// Starts a new multi-item question. Setting BTestid to "-1" makes the next btnOK_BTEST_Click
    /// insert rather than update, and makes both grid binds show empty tables.
    /// </summary>
    protected void btnAdd_BTEST_Click(object sender, EventArgs e)
    {
        if (CheckDatas(""))
        {
            Operation = "add";
            ViewState["Operation"] = "添加BTEST试题";

            ViewState["BTestid"] = "-1";
            //clear
            tbxMainTitle_BTEST.Text = "";
            tbxA_BTEST.Text = "";
            tbxB_BTEST.Text = "";
            tbxC_BTEST.Text = "";
            tbxD_BTEST.Text = "";
            tbxE_BTEST.Text = "";
            tbxF_BTEST.Text = "";
            tbxExplain_BTEST.Text = "";

            GridViewDataBind_BTest();
            GridViewDataBind_BTestItem();

            lblCaption_BTEST.Text = "添加试题";
            btnOK_BTEST.Text = "添加";
            btnOK_BTEST_a.Text = "完成试题添加";

            ShowTableList_BTEST("BTest");
        }
    }

    /// <summary>
    /// Saves the main part of a multi-item question. With BTestid still "-1" it inserts new rows
    /// and records their ids in ViewState; otherwise it updates the question picked from GridView1.
    /// Either way it rebinds gvBTest and returns to the list view.
    /// </summary>
    protected void btnOK_BTEST_Click(object sender, EventArgs e)
    {
        if (CheckDatas("BTest"))
        {
            int myStyleID;

            int nBTestid = -1;

            int AllTestid = -1;
            int Eplid = -1;

            string SQLString;

            string MainTitle, A, B, C, Explain;
            string Itemd = "";
            string ItemE = "";
            string ItemF = "";

            // k starts at 3 for the A, B and C options and gains one for each non-blank D, E or F
            // box. With D and E filled and F blank, k is 5, ItemNum is stored as 5 and the answer
            // dropdown offers A to E.
            int k = 3;

            myStyleID = int.Parse(ddlStyle_BTEST.SelectedValue);

            MainTitle = tbxMainTitle_BTEST.Text.Trim().Replace("'", "''");

            A = tbxA_BTEST.Text.Trim().Replace("'", "''");
            B = tbxB_BTEST.Text.Trim().Replace("'", "''");
            C = tbxC_BTEST.Text.Trim().Replace("'", "''");

            if (tbxD_BTEST.Text.Trim() != "")
            {
                k++;
                Itemd = tbxD_BTEST.Text.Trim().Replace("'", "''");
            }
            if (tbxE_BTEST.Text.Trim() != "")
            {
                k++;
                ItemE = tbxE_BTEST.Text.Trim().Replace("'", "''");
            }
            if (tbxF_BTEST.Text.Trim() != "")
            {
                k++;
                ItemF = tbxF_BTEST.Text.Trim().Replace("'", "''");
            }

            // The answer dropdown is rebuilt on every save, so it always matches the option count
            // just entered.
            AddAnswerItems_BTEST(k);


            if (ViewState["BTestid"].ToString() == "-1")
            {
                int TKID = int.Parse(ViewState["TKID"].ToString());
                int Srcid = int.Parse(ViewState["Srcid"].ToString());
                int Sbjid = int.Parse(ViewState["Sbjid"].ToString());
                int Cptid = int.Parse(ViewState["Cptid"].ToString());

                nBTestid = EvviTro.db.GetMaxID("BTestID", "BTest", TKID) + 1;
                // Storing the new id right away means a second click on the same form updates this
                // question instead of inserting a duplicate, and btnBTestItem_BTEST_Click can
                // attach sub-items to it.
                ViewState["BTestid"] = nBTestid.ToString();

                AllTestid = EvviTro.db.GetMaxID("AllTestid", "AllTest", TKID) + 1;
                if (AllTestid < 100000000)
                {
                    AllTestid = 100000000;
                }
                // btnBTestItem_BTEST_Click needs this AllTestid to find the mirrored question when
                // it writes sub-items to UserTestdb.
                ViewState["AllTestid"] = AllTestid.ToString();

                int uEplid = -1;
                int uBTestid = EvviTro.UserTestdb.GetMaxID("BTestid", "BTest") + 1;
                // The mirrored BTest id is allocated from UserTestdb's own maximum, with no
                // 100000000 floor.
                ViewState["uBTestid"] = uBTestid.ToString();
                if (tbxExplain_BTEST.Text.Trim() != "")
                {
                    Eplid = EvviTro.db.GetMaxID("Eplid", "Explain", TKID) + 1;
                    Explain = tbxExplain_BTEST.Text.Trim().Replace("'", "''");
                    SQLString = "INSERT INTO [Explain](Eplid,Explain,Imgid,TableName,TableID) VALUES({0},'{1}',{2},'{3}',{4})";
                    SQLString = string.Format(SQLString, Eplid, Explain, -1, "BTest", nBTestid);
                    EvviTro.db.ExecuteSQL(SQLString, TKID);

                    uEplid = EvviTro.UserTestdb.GetMaxID("Eplid", "Explain") + 1;
                    SQLString = "INSERT INTO [Explain](Eplid,Explain,Imgid,TableName,TableID) VALUES({0},'{1}',{2},'{3}',{4})";
                    SQLString = string.Format(SQLString, uEplid, Explain, -1, "BTest", uBTestid);
                    EvviTro.UserTestdb.ExecuteSQL(SQLString);
                }
                SQLString = "INSERT INTO [BTest](BTestid,Maintitle,A,B,C,D,E,F,ItemNum) VALUES({0},'{1}','{2}','{3}','{4}','{5}','{6}','{7}',{8})";
                SQLString = string.Format(SQLString, nBTestid, MainTitle, A, B, C, Itemd, ItemE, ItemF, k);
                EvviTro.db.ExecuteSQL(SQLString, TKID);

                SQLString = "INSERT INTO [AllTest](AllTestid,TableName,TableID,StyleID,Cptid,EplID,Imgid,New,OrderID,TestedNum,IsFav,Star,UserNoteID,IsRight,Sbjid,SrcID,BookInfoID,OldTestNum,BeginPageNum,Difficulty,BaseCptID) VALUES({0},'{1}',{2},{3},{4},{5},{6},{7},{8},{9},'{10}',{11},{12},'{13}',{14},{15},{16},{17},{18},'{19}',{20})";
                SQLString = string.Format(SQLString, AllTestid, "BTEST", nBTestid, myStyleID, Cptid, Eplid, -1, -1, 1, 0, false, 0, -1, false, Sbjid, Srcid, -1, -1, -1, "", Cptid);
                EvviTro.db.ExecuteSQL(SQLString, TKID);

                SQLString = "UPDATE Chapter SET TestCount=TestCount+1 where CptID=" + Cptid;
                EvviTro.db.ExecuteSQL(SQLString, TKID);

                SQLString = "INSERT INTO [BTest](BTestid,Maintitle,A,B,C,D,E,F,ItemNum) VALUES({0},'{1}','{2}','{3}','{4}','{5}','{6}','{7}',{8})";
                SQLString = string.Format(SQLString, uBTestid, MainTitle, A, B, C, Itemd, ItemE, ItemF, k);
                EvviTro.UserTestdb.ExecuteSQL(SQLString);

                int uAllTestid = EvviTro.UserTestdb.GetMaxID("AllTestid", "AllTest") + 1;
                int nUserID = int.Parse(Session["UserID"].ToString());
                SQLString = "INSERT INTO [AllTest](AllTestid,TableName,TableID,StyleID,Cptid,EplID,Imgid,New,OrderID,TestedNum,IsFav,Star,UserNoteID,IsRight,Sbjid,SrcID,BookInfoID,OldTestNum,BeginPageNum,Difficulty,BaseCptID,TKID,AddUserID,AddTime,OldAllTestid) VALUES({0},'{1}',{2},{3},{4},{5},{6},{7},{8},{9},'{10}',{11},{12},'{13}',{14},{15},{16},{17},{18},'{19}',{20},{21},{22},'{23}',{24})";
                SQLString = string.Format(SQLString, uAllTestid, "BTEST", uBTestid, myStyleID, Cptid, uEplid, -1, -1, 1, 0, false, 0, -1, false, Sbjid, Srcid, -1, -1, -1, "", Cptid, TKID, nUserID, DateTime.Now.ToString(), AllTestid);
                EvviTro.UserTestdb.ExecuteSQL(SQLString);
                // As in the true/false add, this call gets the bank id and the chosen style id.
                EvviTro.UserTestdb.InsertStyle(TKID, myStyleID);
            }
            else
            {

                int RowIndex, nCptID;

                RowIndex = int.Parse(ViewState["RowIndex"].ToString());
                // As in the true/false change, the value from the column indexed by
                // eColumnIndex.TKID is the database selector for this branch, so
                // ViewState["RowIndex"] must point at the row being edited.
                nCptID = int.Parse(GridView1.Rows[RowIndex].Cells[(int)eColumnIndex.TKID].Text);

                nBTestid = int.Parse(ViewState["BTestid"].ToString());
                AllTestid = int.Parse(ViewState["AllTestid"].ToString());

                SQLString = string.Format("SELECT [EplID],[TableID] FROM [AllTest] WHERE [AllTestid]={0}", AllTestid);
                DataTable dt = EvviTro.db.CreateDataTable(SQLString, nCptID);

                // The explanation id comes from the stored AllTest row. This branch does not read
                // TableID and takes the BTest id from ViewState instead.
                Eplid = int.Parse(dt.Rows[0]["EplID"].ToString());

                int uEplid = -1;
                int nTableid = EvviTro.UserTestdb.GetTableid(nCptID, AllTestid);
                // Follows the same three cases as the true/false change: a blank box deletes an
                // existing explanation, a filled box inserts one when none exists, and otherwise
                // the text is updated.
                if ((Eplid > -1) && (tbxExplain_BTEST.Text.Trim() == ""))
                {
                    SQLString = string.Format("DELETE FROM [Explain] WHERE [Eplid]={0}", Eplid);
                    EvviTro.db.ExecuteSQL(SQLString, nCptID);
                    Eplid = -1;

                    //增加用户库同步
                    EvviTro.UserTestdb.DeleteExplain(nCptID, AllTestid);
                }
                else if ((Eplid == -1) && (tbxExplain_BTEST.Text.Trim() != ""))
                {
                    Eplid = EvviTro.db.GetMaxID("Eplid", "Explain", nCptID) + 1;
                    Explain = tbxExplain_BTEST.Text.Trim().Replace("'", "''");
                    SQLString = "INSERT INTO [Explain](Eplid,Explain,Imgid,TableName,TableID) VALUES({0},'{1}',{2},'{3}',{4})";
                    SQLString = string.Format(SQLString, Eplid, Explain, -1, "BTest", nBTestid);
                    EvviTro.db.ExecuteSQL(SQLString, nCptID);

                    //增加用户库同步
                    uEplid = EvviTro.UserTestdb.GetMaxID("Eplid", "Explain") + 1;
                    SQLString = "INSERT INTO [Explain](Eplid,Explain,Imgid,TableName,TableID) VALUES({0},'{1}',{2},'{3}',{4})";
                    SQLString = string.Format(SQLString, uEplid, Explain, -1, "BTest", nTableid);
                    EvviTro.UserTestdb.ExecuteSQL(SQLString);
                }
                else if ((Eplid > -1) && (tbxExplain_BTEST.Text.Trim() != ""))
                {
                    Explain = tbxExplain_BTEST.Text.Trim().Replace("'", "''");

                    SQLString = string.Format("UPDATE [Explain] SET Explain='{0}' WHERE [Eplid]={1}", Explain, Eplid);
                    EvviTro.db.ExecuteSQL(SQLString, nCptID);

                    //增加用户库同步
                    uEplid = EvviTro.UserTestdb.GetEplid(nCptID, AllTestid);
                    SQLString = "UPDATE [Explain] SET Explain='{0}' WHERE [Eplid]={1}";
                    SQLString = string.Format(SQLString, Explain, uEplid);
                    EvviTro.UserTestdb.ExecuteSQL(SQLString);
                }

                SQLString = "UPDATE [BTest] SET Maintitle='{0}',A='{1}',B='{2}',C='{3}',D='{4}',E='{5}',F='{6}',ItemNum={7} WHERE BTestid={8}";
                SQLString = string.Format(SQLString, MainTitle, A, B, C, Itemd, ItemE, ItemF, k, nBTestid);
                EvviTro.db.ExecuteSQL(SQLString, nCptID);

                // Only StyleID and EplID change in AllTest, and only the style cell of GridView1
                // is refreshed afterwards.
                SQLString = string.Format("UPDATE [AllTest] SET StyleID={0},EplID={1} WHERE AllTestid={2}", myStyleID, Eplid, AllTestid);
                EvviTro.db.ExecuteSQL(SQLString, nCptID);

                //增加用户库同步
                SQLString = "UPDATE [BTest] SET Maintitle='{0}',A='{1}',B='{2}',C='{3}',D='{4}',E='{5}',F='{6}',ItemNum={7} WHERE BTestid={8}";
                SQLString = string.Format(SQLString, MainTitle, A, B, C, Itemd, ItemE, ItemF, k, nTableid);
                EvviTro.UserTestdb.ExecuteSQL(SQLString);
                int nUserID = int.Parse(Session["UserID"].ToString());
                // The mirrored AllTest row is matched by bank id and OldAllTestid. As in the
                // true/false change, uEplid stays -1 after a delete or when no explanation exists.
                SQLString = "UPDATE [AllTest] SET StyleID={0},EplID={1},UpdateUserID={2},UpdateTime='{3}' WHERE TKID={4} and OldAllTestid={5}";
                SQLString = string.Format(SQLString, myStyleID, uEplid, nUserID, DateTime.Now.ToString(), nCptID, AllTestid);
                EvviTro.UserTestdb.ExecuteSQL(SQLString);
                GridView1.Rows[RowIndex].Cells[(int)eColumnIndex.StyleName].Text = ddlStyle_BTEST.SelectedItem.Text;
            }

            // Rebinding gvBTest before the switch matters, because the "BTestList" mode decides
            // the list's visibility from that grid's row count.
            GridViewDataBind_BTest();
            ShowTableList_BTEST("BTestList");
        }
    }

    /// <summary>
    /// Adds or updates one sub-item of the current multi-item question. It needs ViewState BTestid,
    /// TKID, AllTestid and BTestItemid, and BTestItemid "-1" means insert. Each write goes to both
    /// databases.
    /// </summary>
    protected void btnBTestItem_BTEST_Click(object sender, EventArgs e)
    {
        if (CheckDatas("BTestItem"))
        {
            int BTestItemid;

            int nBTestid = int.Parse(ViewState["BTestid"].ToString());
            int TKID = int.Parse(ViewState["TKID"].ToString());

            string SQLString;
            string BTitle, Answer;
            string ItemOrder = "1";//这里不能设为空字符串,否则update后 orderby 会出错
            string OldTestNum = "1";

            BTitle = tbxBTitle_BTEST.Text.Trim().Replace("'", "''");
            Answer = ddlAnswer_BTEST.SelectedItem.Text;
            int nItemOrder;
            // Order and old-number boxes that do not parse as integers fall back to "1", because
            // both values are placed unquoted in the SQL. For example, " 7 " gives "7", while
            // "abc" or an empty box gives "1".
            if (int.TryParse(tbxOldOrder_BTEST.Text.Trim(), out nItemOrder))
            {
                ItemOrder = nItemOrder.ToString();
            }
            int nOldTestNum;
            if (int.TryParse(tbxOldNum_BTEST.Text.Trim(), out nOldTestNum))
            {
                OldTestNum = nOldTestNum.ToString();
            }

            // The mirrored question's BTest id is found through the bank id and AllTestid, so
            // sub-items in UserTestdb attach to the right parent.
            int nAllTestid = int.Parse(ViewState["AllTestid"].ToString());
            int nTableid = EvviTro.UserTestdb.GetTableid(TKID, nAllTestid);

            if (ViewState["BTestItemid"].ToString() == "-1")
            {
                // Sub-item ids use the same max-plus-one rule with a 100000000 floor as AllTestid;
                // ImgID and EplID are written as -1 and OrderID as 1.
                BTestItemid = EvviTro.db.GetMaxID("BTestItemID", "BTestItem", TKID) + 1;
                if (BTestItemid < 100000000)
                {
                    BTestItemid = 100000000;
                }
                SQLString = "INSERT INTO [BTestItem](BTestItemID,BTestID,BTitle,ItemOrder,Answer,Imgid,EplID,OrderID,OldTestNum) VALUES({0},{1},'{2}',{3},'{4}',{5},{6},{7},{8})";
                SQLString = string.Format(SQLString, BTestItemid, nBTestid, BTitle, ItemOrder, Answer, -1, -1, 1, OldTestNum);
                EvviTro.db.ExecuteSQL(SQLString, TKID);

                // The mirrored sub-item gets its own UserTestdb id, and OldBTestItemID keeps the
                // main database id so that GetBTestItemID can find it on later edits.
                int nBTestItemid = EvviTro.UserTestdb.GetMaxID("BTestItemID", "BTestItem") + 1;
                SQLString = "INSERT INTO [BTestItem](BTestItemID,BTestID,BTitle,ItemOrder,Answer,Imgid,EplID,OrderID,OldTestNum,OldBTestItemID) VALUES({0},{1},'{2}',{3},'{4}',{5},{6},{7},{8},{9})";
                SQLString = string.Format(SQLString, nBTestItemid, nTableid, BTitle, ItemOrder, Answer, -1, -1, 1, OldTestNum, BTestItemid);
                EvviTro.UserTestdb.ExecuteSQL(SQLString);
            }
            else
            {
                BTestItemid = int.Parse(ViewState["BTestItemid"].ToString());

                SQLString = "UPDATE [BTestItem] SET BTitle='{0}',ItemOrder={1},OldTestNum={2},Answer='{3}' WHERE BTestItemID={4}";
                SQLString = string.Format(SQLString, BTitle, ItemOrder, OldTestNum, Answer, BTestItemid);
                EvviTro.db.ExecuteSQL(SQLString, TKID);

                // Finds the mirrored sub-item through the bank id and the main database sub-item
                // id before updating the same four columns.
                int nBTestItemid = EvviTro.UserTestdb.GetBTestItemID(TKID, BTestItemid);
                SQLString = "UPDATE [BTestItem] SET BTitle='{0}',ItemOrder={1},OldTestNum={2},Answer='{3}' WHERE BTestItemID={4}";
                SQLString = string.Format(SQLString, BTitle, ItemOrder, OldTestNum, Answer, nBTestItemid);
                EvviTro.UserTestdb.ExecuteSQL(SQLString);
            }
            // Only the sub-item grid is rebound; the list view then shows the finish table once at
            // least one sub-item exists.
            GridViewDataBind_BTestItem();
            ShowTableList_BTEST("BTestList");
        }
    }

    /// <summary>
    /// Discards the main-part edit and goes back to the list view without saving.
    /// </summary>
    protected void btnCancel_BTEST_Click(object sender, EventArgs e)
    {
        ShowTableList_BTEST("BTestList");
    }

    /// <summary>
    /// Discards the sub-item edit and goes back to the list view, leaving ViewState ids as they
    /// are.
    /// </summary>
    protected void btnCancel_BTestItem_Click(object sender, EventArgs e)
    {
        ShowTableList_BTEST("BTestList");
    }

    #endregion
}
