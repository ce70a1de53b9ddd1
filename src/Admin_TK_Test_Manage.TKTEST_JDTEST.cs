/*
 * Handles the edit panels for two question kinds on an admin grid page, plus the add button for a
 * third kind. An add button sets Operation to "add", clears the panel's boxes and shows the panel.
 * The OK handler then inserts a new question, or, when Operation is "change", updates the question
 * named by ViewState RowIndex and AllTestid. Every write goes to two stores. EvviTro.db is
 * addressed by TKID and holds the question, its optional Explain row, an AllTest row and the
 * Chapter count. EvviTro.UserTestdb gets a copy whose AllTest row points back to the first store
 * through OldAllTestid.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

public partial class Admin_TK_Test_Manage : System.Web.UI.Page
{
    protected void btnOK_TKTEST_Click(object sender, EventArgs e)
    {
        // Nothing is written unless CheckDatas accepts the TKTEST panel, and in that case the
        // panel also stays visible because the hide step is inside this block.
        if (CheckDatas("TKTEST"))
        {
            int Styleid, Bookid = -1, Newid = -1, Explainid = -1;
            string strsql, Title, strAnswer;
            string Explain = "";

            Styleid = int.Parse(ddlStyle_TKTEST.SelectedValue);
            // Doubling single quotes lets the text sit inside the quoted SQL literals built below,
            // so it's becomes it''s.
            Title = tbxTitle_TKTEST.Text.Trim().Replace("'", "''");
            strAnswer = tbxAnswer_TKTEST.Text.Trim().Replace("'", "''");

            // Add mode reads the TKID, Srcid, Sbjid and Cptid the page stored in ViewState, and a
            // missing key throws before anything is written.
            if (Operation == "add")//添加的会员需要同时添加到用户卷中
            {
                //本地库添加                
                int TKID = int.Parse(this.ViewState["TKID"].ToString());
                int Srcid = int.Parse(this.ViewState["Srcid"].ToString());
                int Sbjid = int.Parse(this.ViewState["Sbjid"].ToString());
                int Cptid = int.Parse(this.ViewState["Cptid"].ToString());

                // New AllTest ids start at 100000000: if GetMaxID returns 5, Bookid becomes
                // 100000000, and if it returns 100000004, Bookid is 100000005.
                Bookid = EvviTro.db.GetMaxID("AllTestid", "AllTest", TKID) + 1;
                if (Bookid < 100000000)
                    Bookid = 100000000;

                // Newid is taken before the explanation is written because the Explain row stores
                // it as its TableID.
                Newid = EvviTro.db.GetMaxID("TKTestid", "TKTest", TKID) + 1;

                int LocalExplainid = -1;
                // The user store keeps its own id sequence, so its TKTest copy gets UsernNewid,
                // not Newid.
                int UsernNewid = EvviTro.UserTestdb.GetMaxID("TKTestid", "TKTest") + 1;
                
                // An explanation is written only when the box has text. Otherwise Explainid and
                // LocalExplainid stay -1, and that -1 goes into the EplID of both AllTest rows.
                if (tbxExplain_TKTEST.Text.Trim() != "")
                {
                    Explainid = EvviTro.db.GetMaxID("Eplid", "Explain", TKID) + 1;
                    Explain = tbxExplain_TKTEST.Text.Trim().Replace("'", "''");
                    strsql = "INSERT INTO [Explain](Eplid,Explain,Imgid,TableName,TableID) VALUES({0},'{1}',{2},'{3}',{4})";
                    strsql = string.Format(strsql, Explainid, Explain, -1, "TKTest", Newid);
                    EvviTro.db.ExecuteSQL(strsql, TKID);

                    // The user-store Explain row gets its own id from that store and points at
                    // UsernNewid, the copy's TKTest id.
                    LocalExplainid = EvviTro.UserTestdb.GetMaxID("Eplid", "Explain") + 1;
                    strsql = "INSERT INTO [Explain](Eplid,Explain,Imgid,TableName,TableID) VALUES({0},'{1}',{2},'{3}',{4})";
                    strsql = string.Format(strsql, LocalExplainid, Explain, -1, "TKTest", UsernNewid);
                    EvviTro.UserTestdb.ExecuteSQL(strsql);
                }

                strsql = "INSERT INTO [TKTest](TKTestid,Maintitle,Answer) VALUES({0},'{1}','{2}')";
                strsql = string.Format(strsql, Newid, Title, strAnswer);
                EvviTro.db.ExecuteSQL(strsql, TKID);
                // TableName TKTEST with TableID Newid ties this row to the TKTest insert above,
                // and Cptid fills both Cptid and BaseCptID. The other fixed values are what every
                // row added here starts with.
                strsql = "INSERT INTO [AllTest](AllTestid,TableName,TableID,StyleID,Cptid,EplID,Imgid,New,OrderID,TestedNum,IsFav,Star,UserNoteID,IsRight,Sbjid,SrcID,BookInfoID,OldTestNum,BeginPageNum,Difficulty,BaseCptID) VALUES({0},'{1}',{2},{3},{4},{5},{6},{7},{8},{9},'{10}',{11},{12},'{13}',{14},{15},{16},{17},{18},'{19}',{20})";
                strsql = string.Format(strsql, Bookid, "TKTEST", Newid, Styleid, Cptid, Explainid, -1, -1, 1, 0, false, 0, -1, false, Sbjid, Srcid, -1, -1, -1, "", Cptid);
                EvviTro.db.ExecuteSQL(strsql, TKID);
                // Each add raises the chapter's TestCount by one, while change mode leaves the
                // count alone.
                strsql = "UPDATE Chapter SET TestCount=TestCount+1 where CptID=" + Cptid;
                EvviTro.db.ExecuteSQL(strsql, TKID);

                //用户库添加
                strsql = "INSERT INTO [TKTest](TKTestid,Maintitle,Answer) VALUES({0},'{1}','{2}')";
                strsql = string.Format(strsql, UsernNewid, Title, strAnswer);
                EvviTro.UserTestdb.ExecuteSQL(strsql);

                // OldAllTestid is set to Bookid so that change mode can later find this copy by
                // TKID and OldAllTestid. AddUserID comes from Session UserID, which must be
                // present or the parse throws, and AddTime is DateTime.Now as culture-formatted
                // text.
                int LocalAllTeststid = EvviTro.UserTestdb.GetMaxID("AllTestid", "AllTest") + 1;
                int UpdateUserID = int.Parse(Session["UserID"].ToString());
                strsql = "INSERT INTO [AllTest](AllTestid,TableName,TableID,StyleID,Cptid,EplID,Imgid,New,OrderID,TestedNum,IsFav,Star,UserNoteID,IsRight,Sbjid,SrcID,BookInfoID,OldTestNum,BeginPageNum,Difficulty,BaseCptID,TKID,AddUserID,AddTime,OldAllTestid) VALUES({0},'{1}',{2},{3},{4},{5},{6},{7},{8},{9},'{10}',{11},{12},'{13}',{14},{15},{16},{17},{18},'{19}',{20},{21},{22},'{23}',{24})";
                strsql = string.Format(strsql, LocalAllTeststid, "TKTEST", UsernNewid, Styleid, Cptid, LocalExplainid, -1, -1, 1, 0, false, 0, -1, false, Sbjid, Srcid, -1, -1, -1, "", Cptid,TKID, UpdateUserID, DateTime.Now.ToString(), Bookid);
                EvviTro.UserTestdb.ExecuteSQL(strsql);
                // After InsertStyle records the TKID and chosen Styleid, the grid is rebound for
                // the stored Srcid, Sbjid and Cptid so the new question shows.
                EvviTro.UserTestdb.InsertStyle(TKID, Styleid);
                GridView1DataBind(TKID, Srcid, Sbjid, Cptid, "");
            }
            else if (Operation == "change")
            {
                // Change mode relies on RowIndex and AllTestid having been stored when the row was
                // picked for editing. The TKID comes from cell 7 of that grid row rather than from
                // ViewState.
                int RowIndex = int.Parse(this.ViewState["RowIndex"].ToString());
                int TKID = int.Parse(GridView1.Rows[RowIndex].Cells[7].Text);
                Bookid = int.Parse(this.ViewState["AllTestid"].ToString());
                // The AllTest row supplies the question's TableID, its TKTest id, and its current
                // EplID, and the EplID decides which explanation branch runs.
                strsql = string.Format("SELECT [EplID],[TableID] FROM [AllTest] WHERE [AllTestid]={0}", Bookid);
                DataTable everyTable = EvviTro.db.CreateDataTable(strsql, TKID);
                if (everyTable.Rows.Count > 0)
                    Newid = int.Parse(everyTable.Rows[0]["TableID"].ToString());
                Explainid = int.Parse(everyTable.Rows[0]["EplID"].ToString());

                int LocalExplainid = -1;
                // The id GetTableid returns for this TKID and Bookid serves as the user-store key
                // for both the TKTest copy and any new Explain row.
                int LocalAllTeststid = EvviTro.UserTestdb.GetTableid(TKID, Bookid);
                // There are four cases. EplID 12 with an empty box deletes the explanation in both
                // stores and sets Explainid to -1. EplID -1 with text inserts new rows in both
                // stores. EplID 12 with text updates both. EplID -1 with an empty box writes no
                // explanation.
                if (Explainid > -1 && tbxExplain_TKTEST.Text.Trim() == "")
                {
                    strsql = string.Format("DELETE FROM [Explain] WHERE [Eplid]={0}", Explainid);
                    Explainid = -1;
                    EvviTro.db.ExecuteSQL(strsql, TKID);
                    // The user-store explanation is removed through DeleteExplain with TKID and
                    // Bookid rather than by an Eplid.
                    EvviTro.UserTestdb.DeleteExplain(TKID, Bookid);
                }
                else if (Explainid == -1 && tbxExplain_TKTEST.Text.Trim() != "")
                {
                    // A newly added explanation takes the next local Eplid and points at Newid,
                    // the TKTest id read from AllTest.
                    Explainid = EvviTro.db.GetMaxID("Eplid", "Explain", TKID) + 1;
                    Explain = tbxExplain_TKTEST.Text.Trim().Replace("'", "''");
                    strsql = "INSERT INTO [Explain](Eplid,Explain,Imgid,TableName,TableID) VALUES({0},'{1}',{2},'{3}',{4})";
                    strsql = string.Format(strsql, Explainid, Explain, -1, "TKTest", Newid);
                    EvviTro.db.ExecuteSQL(strsql, TKID);

                    LocalExplainid = EvviTro.UserTestdb.GetMaxID("Eplid", "Explain") + 1;
                    strsql = "INSERT INTO [Explain](Eplid,Explain,Imgid,TableName,TableID) VALUES({0},'{1}',{2},'{3}',{4})";
                    strsql = string.Format(strsql, LocalExplainid, Explain, -1, "TKTest", LocalAllTeststid);
                    EvviTro.UserTestdb.ExecuteSQL(strsql);
                }
                else if (Explainid > -1 && tbxExplain_TKTEST.Text.Trim() != "")
                {
                    Explain = tbxExplain_TKTEST.Text.Trim().Replace("'", "''");
                    strsql = string.Format("UPDATE [Explain] SET Explain='{0}' WHERE [Eplid]={1}", Explain, Explainid);
                    EvviTro.db.ExecuteSQL(strsql, TKID);

                    // Only the local Eplid is known here, so the user-store Eplid is fetched by
                    // TKID and Bookid before updating its text.
                    LocalExplainid = EvviTro.UserTestdb.GetEplid(TKID, Bookid);
                    strsql = "UPDATE [Explain] SET Explain='{0}' WHERE [Eplid]={1}";
                    strsql = string.Format(strsql, Explain, LocalExplainid);
                    EvviTro.UserTestdb.ExecuteSQL(strsql);
                }
                strsql = "UPDATE [TKTest] SET Maintitle='{0}',Answer='{1}' WHERE TKTestid={2}";
                strsql = string.Format(strsql, Title, strAnswer, Newid);
                EvviTro.db.ExecuteSQL(strsql, TKID);
                // EplID is written from Explainid, so it becomes -1 after a delete, holds the new
                // id after an insert, and is unchanged after an update.
                strsql = string.Format("UPDATE [AllTest] SET StyleID={0},EplID={1} WHERE AllTestid={2}", Styleid, Explainid, Bookid);
                EvviTro.db.ExecuteSQL(strsql, TKID);

                // The user-store TKTest row is keyed by the id GetTableid returned above.
                strsql = "UPDATE [TKTest] SET Maintitle='{0}',Answer='{1}' WHERE TKTestid={2}";
                strsql = string.Format(strsql, Title, strAnswer, LocalAllTeststid);
                EvviTro.UserTestdb.ExecuteSQL(strsql);

                int UpdateUserID = int.Parse(Session["UserID"].ToString());
                // The user-store AllTest row is located by TKID and OldAllTestid, the link written
                // in add mode, and is stamped with the editing user and the current time.
                strsql = "UPDATE [AllTest] SET StyleID={0},EplID={1},UpdateUserID={2},UpdateTime='{3}' WHERE TKID={4} and OldAllTestid={5}";
                strsql = string.Format(strsql, Styleid, LocalExplainid, UpdateUserID, DateTime.Now.ToString(), TKID, Bookid);
                EvviTro.UserTestdb.ExecuteSQL(strsql);

                // The edited grid row is patched in place instead of rebound: cell 3 takes the
                // title and cell 4 the selected style text.
                GridView1.Rows[RowIndex].Cells[3].Text = Title;
                GridView1.Rows[RowIndex].Cells[4].Text = ddlStyle_TKTEST.SelectedItem.Text;
            }

            // This step runs after either mode. It hides the panel and clears ViewState Operation,
            // which ends the edit.
            tableAdd_TKTEST.Style.Add("display", "none");
            this.ViewState["Operation"] = "";
        }
    }

    /// <summary>
    /// Closes the TKTEST panel without writing to either store.
    /// </summary>
    protected void btnCancel_TKTEST_Click(object sender, EventArgs e)
    {
        this.ViewState["Operation"] = "";
        tableAdd_TKTEST.Style.Add("display", "none");
    }

    /// <summary>
    /// Opening the panel is gated by CheckDatas with an empty argument. Setting Operation to add
    /// makes the next OK click insert a question rather than update one.
    /// </summary>
    protected void btnAdd_JDTEST_Click(object sender, EventArgs e)
    {
        if (CheckDatas(""))
        {
            this.ViewState["Operation"] = "添加JDTEST试题";
            Operation = "add";
            tbxTitle_JDTEST.Text = "";
            tbxAnswer_JDTEST.Text = "";
            tbxExplain_JDTEST.Text = "";

            lblCaption_JDTEST.Text = "添加JDTEST题";

            btnOK_JDTEST.Text = "确定";
            tableAdd_JDTEST.Style.Add("display", "");
        }
    }

    /// <summary>
    /// Follows the same steps as the TKTEST handler, but writes the JDTest table, stores JDTest as
    /// the Explain TableName and tags both AllTest rows with JDTEST.
    /// </summary>
    protected void btnOK_JDTEST_Click(object sender, EventArgs e)
    {
        if (CheckDatas("JDTEST"))
        {
            int Styleid, Bookid = -1, Newid = -1, Explainid = -1;
            string strsql, Title, strAnswer;
            string Explain = "";

            Styleid = int.Parse(ddlStyle_JDTEST.SelectedValue);
            Title = tbxTitle_JDTEST.Text.Trim().Replace("'", "''");
            strAnswer = tbxAnswer_JDTEST.Text.Trim().Replace("'", "''");

            if (Operation == "add")//添加的会员需要同时添加到用户卷中
            {
                //本地库添加                                
                int TKID = int.Parse(this.ViewState["TKID"].ToString());
                int Srcid = int.Parse(this.ViewState["Srcid"].ToString());
                int Sbjid = int.Parse(this.ViewState["Sbjid"].ToString());
                int Cptid = int.Parse(this.ViewState["Cptid"].ToString());

                // The new AllTest id has the same 100000000 floor, and both this id and Newid must
                // be known before the Explain row and AllTest row can reference them.
                Bookid = EvviTro.db.GetMaxID("AllTestid", "AllTest", TKID) + 1;
                if (Bookid < 100000000)
                    Bookid = 100000000;
                Newid = EvviTro.db.GetMaxID("JDTestid", "JDTest", TKID) + 1;

                int LocalExplainid = -1;
                // LocalNewid is the user-store JDTest id, drawn from that store's own sequence.
                int LocalNewid = EvviTro.UserTestdb.GetMaxID("JDTestid", "JDTest") + 1;

                if (tbxExplain_JDTEST.Text.Trim() != "")
                {
                    Explainid = EvviTro.db.GetMaxID("Eplid", "Explain", TKID) + 1;
                    Explain = tbxExplain_JDTEST.Text.Trim().Replace("'", "''");
                    strsql = "INSERT INTO [Explain](Eplid,Explain,Imgid,TableName,TableID) VALUES({0},'{1}',{2},'{3}',{4})";
                    strsql = string.Format(strsql, Explainid, Explain, -1, "JDTest", Newid);
                    EvviTro.db.ExecuteSQL(strsql, TKID);

                    LocalExplainid = EvviTro.UserTestdb.GetMaxID("Eplid", "Explain") + 1;
                    strsql = "INSERT INTO [Explain](Eplid,Explain,Imgid,TableName,TableID) VALUES({0},'{1}',{2},'{3}',{4})";
                    strsql = string.Format(strsql, LocalExplainid, Explain, -1, "JDTest", LocalNewid);
                    EvviTro.UserTestdb.ExecuteSQL(strsql);
                }

                strsql = "INSERT INTO [JDTest](JDTestid,Maintitle,Answer) VALUES({0},'{1}','{2}')";
                strsql = string.Format(strsql, Newid, Title, strAnswer);
                EvviTro.db.ExecuteSQL(strsql, TKID);
                strsql = "INSERT INTO [AllTest](AllTestid,TableName,TableID,StyleID,Cptid,EplID,Imgid,New,OrderID,TestedNum,IsFav,Star,UserNoteID,IsRight,Sbjid,SrcID,BookInfoID,OldTestNum,BeginPageNum,Difficulty,BaseCptID) VALUES({0},'{1}',{2},{3},{4},{5},{6},{7},{8},{9},'{10}',{11},{12},'{13}',{14},{15},{16},{17},{18},'{19}',{20})";
                strsql = string.Format(strsql, Bookid, "JDTEST", Newid, Styleid, Cptid, Explainid, -1, -1, 1, 0, false, 0, -1, false, Sbjid, Srcid, -1, -1, -1, "", Cptid);
                EvviTro.db.ExecuteSQL(strsql, TKID);
                strsql = "UPDATE Chapter SET TestCount=TestCount+1 where CptID=" + Cptid;
                EvviTro.db.ExecuteSQL(strsql, TKID);

                //用户库添加
                strsql = "INSERT INTO [JDTest](JDTestid,Maintitle,Answer) VALUES({0},'{1}','{2}')";
                strsql = string.Format(strsql, LocalNewid, Title, strAnswer);
                EvviTro.UserTestdb.ExecuteSQL(strsql);

                int LocalAllTeststid = EvviTro.UserTestdb.GetMaxID("AllTestid", "AllTest") + 1;
                int UpdateUserID = int.Parse(Session["UserID"].ToString());
                strsql = "INSERT INTO [AllTest](AllTestid,TableName,TableID,StyleID,Cptid,EplID,Imgid,New,OrderID,TestedNum,IsFav,Star,UserNoteID,IsRight,Sbjid,SrcID,BookInfoID,OldTestNum,BeginPageNum,Difficulty,BaseCptID,TKID,AddUserID,AddTime,OldAllTestid) VALUES({0},'{1}',{2},{3},{4},{5},{6},{7},{8},{9},'{10}',{11},{12},'{13}',{14},{15},{16},{17},{18},'{19}',{20},{21},{22},'{23}',{24})";
                // Bookid goes into OldAllTestid here too, and this is the link that the change
                // branch's final update matches on.
                strsql = string.Format(strsql, LocalAllTeststid, "JDTEST", LocalNewid, Styleid, Cptid, LocalExplainid, -1, -1, 1, 0, false, 0,-1, false, Sbjid, Srcid, -1, -1, -1, "", Cptid, TKID, UpdateUserID, DateTime.Now.ToString(), Bookid);
                EvviTro.UserTestdb.ExecuteSQL(strsql);
                EvviTro.UserTestdb.InsertStyle(TKID, Styleid);
                GridView1DataBind(TKID, Srcid, Sbjid, Cptid, "");
            }
            else if (Operation == "change")
            {
                int RowIndex = int.Parse(this.ViewState["RowIndex"].ToString());
                // As in the TKTEST handler, the TKID comes from cell 7 of the row being edited.
                int TKID = int.Parse(GridView1.Rows[RowIndex].Cells[7].Text);
                Bookid = int.Parse(this.ViewState["AllTestid"].ToString());

                strsql = string.Format("SELECT [EplID],[TableID] FROM [AllTest] WHERE [AllTestid]={0}", Bookid);
                DataTable everyTable = EvviTro.db.CreateDataTable(strsql, TKID);
                if (everyTable.Rows.Count > 0)
                    Newid = int.Parse(everyTable.Rows[0]["TableID"].ToString());
                // The EplID read here picks one of the four explanation cases below.
                Explainid = int.Parse(everyTable.Rows[0]["EplID"].ToString());
                int LocalExplainid = -1;
                int LocalAllTeststid = EvviTro.UserTestdb.GetTableid(TKID, Bookid);
                // An existing explanation with an emptied box is deleted in both stores, and EplID
                // is then written as -1.
                if (Explainid > -1 && tbxExplain_JDTEST.Text.Trim() == "")
                {
                    strsql = string.Format("DELETE FROM [Explain] WHERE [Eplid]={0}", Explainid);
                    Explainid = -1;
                    EvviTro.db.ExecuteSQL(strsql, TKID);
                    EvviTro.UserTestdb.DeleteExplain(TKID, Bookid);
                }
                else if (Explainid == -1 && tbxExplain_JDTEST.Text.Trim() != "")
                {
                    Explainid = EvviTro.db.GetMaxID("Eplid", "Explain", TKID) + 1;
                    Explain = tbxExplain_JDTEST.Text.Trim().Replace("'", "''");
                    strsql = "INSERT INTO [Explain](Eplid,Explain,Imgid,TableName,TableID) VALUES({0},'{1}',{2},'{3}',{4})";
                    strsql = string.Format(strsql, Explainid, Explain, -1, "JDTest", Newid);
                    EvviTro.db.ExecuteSQL(strsql, TKID);

                    LocalExplainid = EvviTro.UserTestdb.GetMaxID("Eplid", "Explain") + 1;
                    strsql = "INSERT INTO [Explain](Eplid,Explain,Imgid,TableName,TableID) VALUES({0},'{1}',{2},'{3}',{4})";
                    strsql = string.Format(strsql, LocalExplainid, Explain, -1, "JDTest", LocalAllTeststid);
                    EvviTro.UserTestdb.ExecuteSQL(strsql);
                }
                else if (Explainid > -1 && tbxExplain_JDTEST.Text.Trim() != "")
                {
                    Explain = tbxExplain_JDTEST.Text.Trim().Replace("'", "''");
                    strsql = string.Format("UPDATE [Explain] SET Explain='{0}' WHERE [Eplid]={1}", Explain, Explainid);
                    EvviTro.db.ExecuteSQL(strsql, TKID);

                    // The user-store Eplid is looked up by TKID and Bookid before its text is
                    // overwritten.
                    LocalExplainid = EvviTro.UserTestdb.GetEplid(TKID, Bookid);
                    strsql = "UPDATE [Explain] SET Explain='{0}' WHERE [Eplid]={1}";
                    strsql = string.Format(strsql, Explain, LocalExplainid);
                    EvviTro.UserTestdb.ExecuteSQL(strsql);
                }
                strsql = "UPDATE [JDTest] SET Maintitle='{0}',Answer='{1}' WHERE JDTestid={2}";
                strsql = string.Format(strsql, Title, strAnswer, Newid);
                EvviTro.db.ExecuteSQL(strsql, TKID);
                // The local AllTest row keeps its id and takes the new style and whatever
                // Explainid the branch above left.
                strsql = string.Format("UPDATE [AllTest] SET StyleID={0},EplID={1} WHERE AllTestid={2}", Styleid, Explainid, Bookid);
                EvviTro.db.ExecuteSQL(strsql, TKID);

                strsql = "UPDATE [JDTest] SET Maintitle='{0}',Answer='{1}' WHERE JDTestid={2}";
                strsql = string.Format(strsql, Title, strAnswer, LocalAllTeststid);
                EvviTro.UserTestdb.ExecuteSQL(strsql);

                int UpdateUserID = int.Parse(Session["UserID"].ToString());
                // The user-store row is matched by TKID and OldAllTestid, and the update also
                // records UpdateUserID and UpdateTime.
                strsql = "UPDATE [AllTest] SET StyleID={0},EplID={1},UpdateUserID={2},UpdateTime='{3}' WHERE TKID={4} and OldAllTestid={5}";
                strsql = string.Format(strsql, Styleid, LocalExplainid, UpdateUserID, DateTime.Now.ToString(), TKID, Bookid);
                EvviTro.UserTestdb.ExecuteSQL(strsql);

                // The grid row is updated in place, so no rebind happens for an edit.
                GridView1.Rows[RowIndex].Cells[3].Text = Title;
                GridView1.Rows[RowIndex].Cells[4].Text = ddlStyle_JDTEST.SelectedItem.Text;
            }

            // The JDTEST panel closes and Operation is cleared whether an add or a change just
            // ran.
            tableAdd_JDTEST.Style.Add("display", "none");
            this.ViewState["Operation"] = "";
        }
    }

    /// <summary>
    /// Discards the JDTEST panel's input without writing to either store.
    /// </summary>
    protected void btnCancel_JDTEST_Click(object sender, EventArgs e)
    {
        this.ViewState["Operation"] = "";
        tableAdd_JDTEST.Style.Add("display", "none");
    }

    /// <summary>
    /// Unlike the other add handlers, this one clears only the title and explanation boxes before
    /// showing the PDTEST panel.
    /// </summary>
    protected void btnAdd_PDTEST_Click(object sender, EventArgs e)
    {
        if (CheckDatas(""))
        {
            this.ViewState["Operation"] = "添加PDTEST试题";
            Operation = "add";
            tbxTitle_PDTEST.Text = "";
            tbxExplain_PDTEST.Text = "";

            lblCaption_PDTEST.Text = "添加判断题";

            btnOK_PDTEST.Text = "确定";
            tableAdd_PDTEST.Style.Add("display", "");
        }
    }
}
