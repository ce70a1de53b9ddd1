/*
 * Handles the admin page's OK and cancel buttons for ATEST and XTEST questions, and the add
 * buttons for XTEST and TKTEST. Each OK handler reads the form, doubles single quotes and counts
 * the filled options. It then either inserts new rows or updates existing ones in two stores:
 * EvviTro.db, which is always called with a TKID, and EvviTro.UserTestdb, which is not. The add
 * buttons clear a form and show its panel, and the OK and cancel buttons hide it again. The
 * handlers expect ViewState keys TKID, Srcid, Sbjid and Cptid, or RowIndex and AllTestid, plus
 * Session["UserID"], to be set beforehand, because each is parsed with int.Parse and would throw
 * if absent.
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
    /// Saves the ATEST form. The Operation value picks between inserting a new question and
    /// updating the one being edited, and both paths write the same content to EvviTro.db and
    /// EvviTro.UserTestdb.
    /// </summary>
    protected void btnOK_ATEST_Click(object sender, EventArgs e)
    {

        // Nothing is read or written unless CheckDatas accepts the ATEST form, so a rejected form
        // also stays visible.
        if (CheckDatas("ATEST"))
        {
            int StyleID;
            int AllTestid = -1; //主键
            int TableID = -1;   //主键
            int EplID = -1;
            // Options A to C always count, and each non-empty D, E or F adds one. For example, D
            // and F filled with E blank gives 3+1+1 = 5, while E is still stored as an empty
            // string.
            int ItemNum = 3;//选项数量
            string sql, Maintitle, A, B, C;
            string D1 = "";
            string E1 = "";
            string F1 = "";
            string Answer;
            string Explain = "";

            StyleID = int.Parse(ddlStyle_ATEST.SelectedValue);
            // Every text value is trimmed and has its single quotes doubled, because it is placed
            // inside single-quoted literals in the SQL built below.
            Maintitle = tbxTitle_ATEST.Text.Trim().Replace("'", "''");
            A = tbxA_ATEST.Text.Trim().Replace("'", "''");
            B = tbxB_ATEST.Text.Trim().Replace("'", "''");
            C = tbxC_ATEST.Text.Trim().Replace("'", "''");
            if (tbxD_ATEST.Text.Trim() != "")
            {
                ItemNum = ItemNum + 1;
                D1 = tbxD_ATEST.Text.Trim().Replace("'", "''");
            }
            if (tbxE_ATEST.Text.Trim() != "")
            {
                ItemNum = ItemNum + 1;
                E1 = tbxE_ATEST.Text.Trim().Replace("'", "''");
            }
            if (tbxF_ATEST.Text.Trim() != "")
            {
                ItemNum = ItemNum + 1;
                F1 = tbxF_ATEST.Text.Trim().Replace("'", "''");
            }
            // The answer is the visible text of the dropdown's selected item, not its value.
            Answer = ddlAnswer_ATEST.SelectedItem.Text;


            #region   添加记录
            // The add path takes new ids as the current maximum plus one in each table, then
            // inserts the explanation, question and AllTest rows in EvviTro.db, followed by
            // matching rows in UserTestdb.
            if (Operation == "add")  //添加记录
            {
                // These ids come from ViewState and are set before the add form is opened, so they
                // describe the tree position the new question is filed under.
                int TKID, Srcid, Sbjid, Cptid;
                //取出TKID
                TKID = int.Parse(this.ViewState["TKID"].ToString());
                Srcid = int.Parse(this.ViewState["Srcid"].ToString());
                Sbjid = int.Parse(this.ViewState["Sbjid"].ToString());
                Cptid = int.Parse(this.ViewState["Cptid"].ToString());

                // AllTestid has a floor of 100000000. If the current maximum is 42, then 43 is
                // raised to 100000000, while a maximum of 100000005 gives 100000006.
                AllTestid = EvviTro.db.GetMaxID("AllTestid", "AllTest", TKID) + 1;
                if (AllTestid < 100000000)
                {
                    AllTestid = 100000000;
                }
                // The ATest row id is counted separately from AllTestid, and the AllTest row links
                // the two through TableName and TableID.
                TableID = EvviTro.db.GetMaxID("ATestid", "ATest", TKID) + 1;

                int nEplid = -1;
                // The UserTestdb ATest id is taken before any explanation is written, because the
                // user Explain row stores it as its TableID.
                int nUserAllTestid = EvviTro.UserTestdb.GetMaxID("ATestid", "ATest") + 1;
                //母库
                if (tbxExplain_ATEST.Text.Trim() != "")
                {
                    // EplID stays -1 when the explanation box is empty, and that -1 is what the
                    // AllTest row records as having no explanation.
                    EplID = EvviTro.db.GetMaxID("Eplid", "Explain", TKID) + 1;
                    Explain = tbxExplain_ATEST.Text.Trim().Replace("'", "''");
                    sql = "INSERT INTO [Explain](Eplid,Explain,Imgid,TableName,TableID) VALUES({0},'{1}',{2},'{3}',{4})";
                    sql = string.Format(sql, EplID, Explain, -1, "ATest", TableID);
                    EvviTro.db.ExecuteSQL(sql, TKID);

                    //用户母库 暂时插入一条数据
                    nEplid = EvviTro.UserTestdb.GetMaxID("Eplid", "Explain") + 1;
                    sql = "INSERT INTO [Explain](Eplid,Explain,Imgid,TableName,TableID) VALUES({0},'{1}',{2},'{3}',{4})";
                    sql = string.Format(sql, nEplid, Explain, -1, "ATest", nUserAllTestid);
                    EvviTro.UserTestdb.ExecuteSQL(sql);
                }

                // The question row reuses TableID, which the explanation row above already
                // references.
                sql = "INSERT INTO [ATest](ATestid,Maintitle,A,B,C,D,E,F,Answer,ItemNum) VALUES({0},'{1}','{2}','{3}','{4}','{5}','{6}','{7}','{8}',{9})";
                sql = string.Format(sql, TableID, Maintitle, A, B, C, D1, E1, F1, Answer, ItemNum);
                EvviTro.db.ExecuteSQL(sql, TKID);

                //母库
                sql = "INSERT INTO [AllTest](AllTestid,TableName,TableID,StyleID,Cptid,EplID,Imgid,New,OrderID,TestedNum,IsFav,Star,UserNoteID,IsRight,Sbjid,SrcID,BookInfoID,OldTestNum,BeginPageNum,Difficulty,BaseCptID) VALUES({0},'{1}',{2},{3},{4},{5},{6},{7},{8},{9},'{10}',{11},{12},'{13}',{14},{15},{16},{17},{18},'{19}',{20})";
                // Apart from the ids, StyleID, Sbjid, Srcid and Cptid, every column is filled with
                // fixed defaults such as -1, 0, 1, "False" and an empty Difficulty. Cptid also
                // fills BaseCptID.
                sql = string.Format(sql, AllTestid, "ATEST", TableID, StyleID, Cptid, EplID, -1, -1, 1, 0, "False", 0, -1, "False", Sbjid, Srcid, -1, -1, -1, "", Cptid);
                EvviTro.db.ExecuteSQL(sql, TKID);


                //添加后自动刷新Chapter表的TestCount
                sql = "UPDATE Chapter SET TestCount=TestCount+1 where CptID=" + Cptid;
                // Only the add path changes TestCount, and only in EvviTro.db. Editing a question
                // leaves the count as it is.
                EvviTro.db.ExecuteSQL(sql, TKID);

                //用户库

                sql = "INSERT INTO [ATest](ATestid,Maintitle,A,B,C,D,E,F,Answer,ItemNum) VALUES({0},'{1}','{2}','{3}','{4}','{5}','{6}','{7}','{8}',{9})";
                sql = string.Format(sql, nUserAllTestid, Maintitle, A, B, C, D1, E1, F1, Answer, ItemNum);
                EvviTro.UserTestdb.ExecuteSQL(sql);

                //添加用户属于的题目
                int UserAllTestid = EvviTro.UserTestdb.GetMaxID("AllTestid", "AllTest") + 1;  //主键
                // Session["UserID"] must already hold an integer, or the user rows are never
                // written, even though the EvviTro.db rows above are already committed.
                int AddUserID = int.Parse(Session["UserID"].ToString());

                // OldAllTestid records the EvviTro.db AllTestid. The change path later finds this
                // row by TKID and OldAllTestid, so the two must stay equal.
                sql = "INSERT INTO [AllTest](AllTestid,TableName,TableID,StyleID,Cptid,EplID,Imgid,New,OrderID,TestedNum,IsFav,Star,UserNoteID,IsRight,Sbjid,SrcID,BookInfoID,OldTestNum,BeginPageNum,Difficulty,BaseCptID,TKID,AddUserID,AddTime,OldAllTestid) VALUES({0},'{1}',{2},{3},{4},{5},{6},{7},{8},{9},'{10}',{11},{12},'{13}',{14},{15},{16},{17},{18},'{19}',{20},{21},{22},'{23}',{24})";
                sql = string.Format(sql, UserAllTestid, "ATEST", nUserAllTestid, StyleID, Cptid, nEplid, -1, -1, 1, 0, "False", 0, -1, "False", Sbjid, Srcid, -1, -1, -1, "", Cptid, TKID, AddUserID, DateTime.Now.ToString(), AllTestid);
                EvviTro.UserTestdb.ExecuteSQL(sql);


                //目录类型，暂时设为顺序
                EvviTro.UserTestdb.InsertStyle(TKID, StyleID);

                // The grid is rebound with the same four ids, so the new question appears in the
                // list.
                GridView1DataBind(TKID, Srcid, Sbjid, Cptid, "");
            }
            #endregion   添加记录
            else if (Operation == "change")
            {
                #region 修改记录
                // The change path finds the edited question through the grid row index and
                // AllTestid that were saved in ViewState when editing began.
                int RowIndex = int.Parse(this.ViewState["RowIndex"].ToString());
                // TKID is read from the text of grid column 7 rather than from ViewState, so that
                // column must keep holding the question's TKID.
                int TKID = int.Parse(GridView1.Rows[RowIndex].Cells[7].Text);
                DataTable dt;

                AllTestid = int.Parse(this.ViewState["AllTestid"].ToString());
                //母库
                sql = string.Format("SELECT [EplID],[TableID] FROM [AllTest] WHERE [AllTestid]={0}", AllTestid);
                // Looks up the question's current explanation id and its ATest row id from AllTest
                // before deciding how to treat the explanation box.
                dt = EvviTro.db.CreateDataTable(sql, TKID);
                if (dt.Rows.Count > 0)
                {
                    TableID = int.Parse(dt.Rows[0]["TableID"].ToString());
                }
                EplID = int.Parse(dt.Rows[0]["EplID"].ToString());

                int nEplid = -1; //修改用户库内的AllTest.Eplid
                // The UserTestdb ATest id is resolved from TKID and the EvviTro.db AllTestid, and
                // it is used for both the explanation insert and the question update below.
                int nUserTableID = EvviTro.UserTestdb.GetTableid(TKID, AllTestid);//修改用户库内的Test.TableID


                // There are four cases. An existing explanation with an empty box is deleted, no
                // explanation with text is inserted, and an existing one with text is updated.
                // With no explanation and an empty box, nothing is done and EplID stays -1.
                if (EplID > -1 && tbxExplain_ATEST.Text.Trim() == "")
                {
                    sql = string.Format("DELETE FROM [Explain] WHERE [Eplid]={0}", EplID);
                    EvviTro.db.ExecuteSQL(sql, TKID);
                    EplID = -1;

                    // The UserTestdb explanation is removed by TKID and AllTestid, and nEplid
                    // keeps its -1, so the user AllTest row is later cleared to -1 as well.
                    EvviTro.UserTestdb.DeleteExplain(TKID, AllTestid);
                }
                else if (EplID == -1 && tbxExplain_ATEST.Text.Trim() != "")
                {
                    // A new explanation gets the maximum id plus one, as in the add path, and its
                    // TableID points at the existing ATest row.
                    EplID = EvviTro.db.GetMaxID("Eplid", "Explain", TKID) + 1;
                    Explain = tbxExplain_ATEST.Text.Trim().Replace("'", "''");
                    sql = "INSERT INTO [Explain](Eplid,Explain,Imgid,TableName,TableID) VALUES({0},'{1}',{2},'{3}',{4})";
                    sql = string.Format(sql, EplID, Explain, -1, "ATest", TableID);
                    EvviTro.db.ExecuteSQL(sql, TKID);

                    //修改用户库
                    nEplid = EvviTro.UserTestdb.GetMaxID("Eplid", "Explain") + 1;
                    sql = "INSERT INTO [Explain](Eplid,Explain,Imgid,TableName,TableID) VALUES({0},'{1}',{2},'{3}',{4})";
                    sql = string.Format(sql, nEplid, Explain, -1, "ATest", nUserTableID);
                    EvviTro.UserTestdb.ExecuteSQL(sql);

                }
                else if (EplID > -1 && tbxExplain_ATEST.Text.Trim() != "")
                {
                    // The explanation id does not change here, only its text, so the AllTest
                    // update below writes the same EplID again.
                    Explain = tbxExplain_ATEST.Text.Trim().Replace("'", "''");
                    sql = "UPDATE [Explain] SET Explain='{0}' WHERE [Eplid]={1}";
                    sql = string.Format(sql, Explain, EplID);
                    EvviTro.db.ExecuteSQL(sql, TKID);

                    //修改用户库
                    nEplid = EvviTro.UserTestdb.GetEplid(TKID, AllTestid);
                    sql = "UPDATE [Explain] SET Explain='{0}' WHERE [Eplid]={1}";
                    sql = string.Format(sql, Explain, nEplid);
                    EvviTro.UserTestdb.ExecuteSQL(sql);
                }

                // Every content column is overwritten, so a cleared D, E or F becomes an empty
                // string and ItemNum drops to match.
                sql = "UPDATE [ATest] SET Maintitle='{0}',A='{1}',B='{2}',C='{3}',D='{4}',E='{5}',F='{6}',Answer='{7}',ItemNum={8} WHERE ATestid={9}";
                sql = string.Format(sql, Maintitle, A, B, C, D1, E1, F1, Answer, ItemNum, TableID);
                EvviTro.db.ExecuteSQL(sql, TKID);

                // EplID here is the value after the explanation step: -1 after a delete, the new
                // id after an insert, or unchanged after an update.
                sql = string.Format("UPDATE [AllTest] SET StyleID={0},EplID={1} WHERE AllTestid={2}", StyleID, EplID, AllTestid);
                EvviTro.db.ExecuteSQL(sql, TKID);

                //修改用户库
                //修改ATest
                sql = "UPDATE [ATest] SET Maintitle='{0}',A='{1}',B='{2}',C='{3}',D='{4}',E='{5}',F='{6}',Answer='{7}',ItemNum={8} WHERE ATestid={9}";
                sql = string.Format(sql, Maintitle, A, B, C, D1, E1, F1, Answer, ItemNum, nUserTableID);
                EvviTro.UserTestdb.ExecuteSQL(sql);

                //修改AllTest
                int UpdateUserID = int.Parse(Session["UserID"].ToString());
                // The user AllTest row is matched by TKID and OldAllTestid, the link written by
                // the add path, and it also records who edited it and when.
                sql = "UPDATE [AllTest] SET StyleID={0},EplID={1},UpdateUserID={2},UpdateTime='{3}' WHERE TKID={4} and OldAllTestid={5}";
                sql = string.Format(sql, StyleID, nEplid, UpdateUserID, DateTime.Now.ToString(), TKID, AllTestid);
                EvviTro.UserTestdb.ExecuteSQL(sql);

                //修改GridView1
                GridView1.Rows[RowIndex].Cells[3].Text = Maintitle;
                // Only the title and style cells of the edited row are rewritten in place, and the
                // grid is not rebound.
                GridView1.Rows[RowIndex].Cells[4].Text = ddlStyle_ATEST.SelectedItem.Text;

                #endregion 修改记录
            }

            // The form is hidden and ViewState["Operation"] cleared after either path, and also
            // when Operation is neither "add" nor "change".
            tableAdd_ATEST.Style.Add("display", "none");
            this.ViewState["Operation"] = "";
        }
    }

    /// <summary>
    /// Closes the ATEST form without writing anything.
    /// </summary>
    protected void btnCancel_ATEST_Click(object sender, EventArgs e)
    {
        this.ViewState["Operation"] = "";
        tableAdd_ATEST.Style.Add("display", "none");
    }


    /// <summary>
    /// Opens an empty XTEST form, but only when CheckDatas accepts the empty type argument.
    /// </summary>
    protected void btnAdd_XTEST_Click(object sender, EventArgs e)
    {
        if (CheckDatas(""))
        {
            // Operation is set to "add", so the next XTEST OK click takes the insert path.
            this.ViewState["Operation"] = "添加XTEST试题";
            Operation = "add";//新建记录
            tbxTitle_XTEST.Text = "";
            tbxA_XTEST.Text = "";
            tbxB_XTEST.Text = "";
            tbxC_XTEST.Text = "";
            tbxD_XTEST.Text = "";
            tbxE_XTEST.Text = "";
            tbxF_XTEST.Text = "";
            tbxExplain_XTEST.Text = "";
            lblCaption_XTEST.Text = "添加多选题";
            btnOK_XTEST.Text = "确定";
            tbxAnswer_XTEST.Text = "";

            // An empty display value removes any earlier "none", which shows the form again.
            tableAdd_XTEST.Style.Add("display", "");
        }
    }

    /// <summary>
    /// Saves the XTEST form. It follows the same add and change paths as the ATEST handler, but
    /// uses the XTest table and its XTestid key and takes the answer as free text.
    /// </summary>
    protected void btnOK_XTEST_Click(object sender, EventArgs e)
    {
        if (CheckDatas("XTEST"))
        {
            int StyleID;
            int AllTestid = -1; //主键
            int TableID = -1;   //主键
            int EplID = -1;
            // Counting works as in the ATEST handler: 3 plus one for each non-empty D, E or F.
            int ItemNum = 3;
            string sql, Maintitle, A, B, C;
            string D1 = "";
            string E1 = "";
            string F1 = "";
            string Answer;
            string Explain = "";

            StyleID = int.Parse(ddlStyle_XTEST.SelectedValue);
            Maintitle = tbxTitle_XTEST.Text.Trim().Replace("'", "''");
            A = tbxA_XTEST.Text.Trim().Replace("'", "''");
            B = tbxB_XTEST.Text.Trim().Replace("'", "''");
            C = tbxC_XTEST.Text.Trim().Replace("'", "''");
            // Unlike ATEST, the answer is typed into a text box, so it is trimmed and has its
            // quotes doubled like the other fields.
            Answer = tbxAnswer_XTEST.Text.Trim().Replace("'", "''");
            if (tbxD_XTEST.Text.Trim() != "")
            {
                ItemNum = ItemNum + 1;
                D1 = tbxD_XTEST.Text.Trim().Replace("'", "''");
            }
            if (tbxE_XTEST.Text.Trim() != "")
            {
                ItemNum = ItemNum + 1;
                E1 = tbxE_XTEST.Text.Trim().Replace("'", "''");
            }
            if (tbxF_XTEST.Text.Trim() != "")
            {
                ItemNum = ItemNum + 1;
                F1 = tbxF_XTEST.Text.Trim().Replace("'", "''");
            }


            #region   添加记录
            if (Operation == "add")  //添加记录
            {
                int TKID, Srcid, Sbjid, Cptid;
                //取出TKID
                TKID = int.Parse(this.ViewState["TKID"].ToString());
                Srcid = int.Parse(this.ViewState["Srcid"].ToString());
                Sbjid = int.Parse(this.ViewState["Sbjid"].ToString());
                Cptid = int.Parse(this.ViewState["Cptid"].ToString());

                //母库
                AllTestid = EvviTro.db.GetMaxID("AllTestid", "AllTest", TKID) + 1;
                // The same 100000000 floor applies, because ATEST and XTEST draw on the same
                // AllTest id sequence.
                if (AllTestid < 100000000)
                {
                    AllTestid = 100000000;
                }
                TableID = EvviTro.db.GetMaxID("XTestid", "XTest", TKID) + 1;

                int nEplid = -1;
                // The UserTestdb XTest id is taken before the explanation insert, which stores it
                // as TableID.
                int nUserAllTestid = EvviTro.UserTestdb.GetMaxID("XTestid", "XTest") + 1;
                if (tbxExplain_XTEST.Text.Trim() != "")
                {
                    EplID = EvviTro.db.GetMaxID("Eplid", "Explain", TKID) + 1;
                    Explain = tbxExplain_XTEST.Text.Trim().Replace("'", "''");
                    sql = "INSERT INTO [Explain](Eplid,Explain,Imgid,TableName,TableID) VALUES({0},'{1}',{2},'{3}',{4})";
                    sql = string.Format(sql, EplID, Explain, -1, "XTest", TableID);
                    EvviTro.db.ExecuteSQL(sql, TKID);
                    //用户库
                    nEplid = EvviTro.UserTestdb.GetMaxID("Eplid", "Explain") + 1;
                    sql = "INSERT INTO [Explain](Eplid,Explain,Imgid,TableName,TableID) VALUES({0},'{1}',{2},'{3}',{4})";
                    sql = string.Format(sql, nEplid, Explain, -1, "XTest", nUserAllTestid);
                    EvviTro.UserTestdb.ExecuteSQL(sql);
                }

                sql = "INSERT INTO [XTest](XTestid,Maintitle,A,B,C,D,E,F,Answer,ItemNum) VALUES({0},'{1}','{2}','{3}','{4}','{5}','{6}','{7}','{8}',{9})";
                sql = string.Format(sql, TableID, Maintitle, A, B, C, D1, E1, F1, Answer, ItemNum);
                EvviTro.db.ExecuteSQL(sql, TKID);

                sql = "INSERT INTO [AllTest](AllTestid,TableName,TableID,StyleID,Cptid,EplID,Imgid,New,OrderID,TestedNum,IsFav,Star,UserNoteID,IsRight,Sbjid,SrcID,BookInfoID,OldTestNum,BeginPageNum,Difficulty,BaseCptID) VALUES({0},'{1}',{2},{3},{4},{5},{6},{7},{8},{9},'{10}',{11},{12},'{13}',{14},{15},{16},{17},{18},'{19}',{20})";
                sql = string.Format(sql, AllTestid, "XTEST", TableID, StyleID, Cptid, EplID, -1, -1, 1, 0, "False", 0, -1, "False", Sbjid, Srcid, -1, -1, -1, "", Cptid);
                EvviTro.db.ExecuteSQL(sql, TKID);


                //添加后自动刷新Chapter表的TestCount
                sql = "UPDATE Chapter SET TestCount=TestCount+1 where CptID=" + Cptid;
                EvviTro.db.ExecuteSQL(sql, TKID);

                //用户库
                sql = "INSERT INTO [XTest](XTestid,Maintitle,A,B,C,D,E,F,Answer,ItemNum) VALUES({0},'{1}','{2}','{3}','{4}','{5}','{6}','{7}','{8}',{9})";
                sql = string.Format(sql, nUserAllTestid, Maintitle, A, B, C, D1, E1, F1, Answer, ItemNum);
                EvviTro.UserTestdb.ExecuteSQL(sql);
                //添加用户属于的题目
                int UserAllTestid = EvviTro.UserTestdb.GetMaxID("AllTestid", "AllTest") + 1;  //主键
                int AddUserID = int.Parse(Session["UserID"].ToString());
                // OldAllTestid again stores the EvviTro.db AllTestid, which the XTEST change path
                // matches on later.
                sql = "INSERT INTO [AllTest](AllTestid,TableName,TableID,StyleID,Cptid,EplID,Imgid,New,OrderID,TestedNum,IsFav,Star,UserNoteID,IsRight,Sbjid,SrcID,BookInfoID,OldTestNum,BeginPageNum,Difficulty,BaseCptID,TKID,AddUserID,AddTime,OldAllTestid) VALUES({0},'{1}',{2},{3},{4},{5},{6},{7},{8},{9},'{10}',{11},{12},'{13}',{14},{15},{16},{17},{18},'{19}',{20},{21},{22},'{23}',{24})";
                sql = string.Format(sql, UserAllTestid, "XTEST", nUserAllTestid, StyleID, Cptid, nEplid, -1, -1, 1, 0, "False", 0, -1, "False", Sbjid, Srcid, -1, -1, -1, "", Cptid, TKID, AddUserID, DateTime.Now.ToString(), AllTestid);
                EvviTro.UserTestdb.ExecuteSQL(sql);

                //目录类型，暂时设为顺序
                EvviTro.UserTestdb.InsertStyle(TKID, StyleID);

                GridView1DataBind(TKID, Srcid, Sbjid, Cptid, "");

            }
            #endregion   添加记录
            else if (Operation == "change")
            {
                #region 修改记录
                int RowIndex = int.Parse(this.ViewState["RowIndex"].ToString());
                // TKID comes from grid column 7, as in the ATEST change path.
                int TKID = int.Parse(GridView1.Rows[RowIndex].Cells[7].Text);
                DataTable dt;

                AllTestid = int.Parse(this.ViewState["AllTestid"].ToString());
                //母库
                sql = string.Format("SELECT [EplID],[TableID] FROM [AllTest] WHERE [AllTestid]={0}", AllTestid);
                dt = EvviTro.db.CreateDataTable(sql, TKID);
                if (dt.Rows.Count > 0)
                {
                    TableID = int.Parse(dt.Rows[0]["TableID"].ToString());
                }
                EplID = int.Parse(dt.Rows[0]["EplID"].ToString());

                int nEplid = -1; //修改用户库内的AllTest.Eplid
                int nUserTableID = EvviTro.UserTestdb.GetTableid(TKID, AllTestid);//修改用户库内的Test.TableID

                // This uses the same four explanation cases as ATEST. nEplid keeps -1 after a
                // delete, or when there was no explanation and the box is still empty.
                if (EplID > -1 && tbxExplain_XTEST.Text.Trim() == "")
                {
                    sql = string.Format("DELETE FROM [Explain] WHERE [Eplid]={0}", EplID);
                    EvviTro.db.ExecuteSQL(sql, TKID);
                    EplID = -1;

                    EvviTro.UserTestdb.DeleteExplain(TKID, AllTestid);
                }
                else if (EplID == -1 && tbxExplain_XTEST.Text.Trim() != "")
                {
                    EplID = EvviTro.db.GetMaxID("Eplid", "Explain", TKID) + 1;
                    Explain = tbxExplain_XTEST.Text.Trim().Replace("'", "''");
                    sql = "INSERT INTO [Explain](Eplid,Explain,Imgid,TableName,TableID) VALUES({0},'{1}',{2},'{3}',{4})";
                    sql = string.Format(sql, EplID, Explain, -1, "XTest", TableID);
                    EvviTro.db.ExecuteSQL(sql, TKID);

                    //修改用户库
                    nEplid = EvviTro.UserTestdb.GetMaxID("Eplid", "Explain") + 1;
                    sql = "INSERT INTO [Explain](Eplid,Explain,Imgid,TableName,TableID) VALUES({0},'{1}',{2},'{3}',{4})";
                    sql = string.Format(sql, nEplid, Explain, -1, "XTest", nUserTableID);
                    EvviTro.UserTestdb.ExecuteSQL(sql);

                }
                else if (EplID > -1 && tbxExplain_XTEST.Text.Trim() != "")
                {
                    Explain = tbxExplain_XTEST.Text.Trim().Replace("'", "''");
                    sql = string.Format("UPDATE [Explain] SET Explain='{0}' WHERE [Eplid]={1}", Explain, EplID);
                    EvviTro.db.ExecuteSQL(sql, TKID);

                    //修改用户库
                    nEplid = EvviTro.UserTestdb.GetEplid(TKID, AllTestid);
                    sql = "UPDATE [Explain] SET Explain='{0}' WHERE [Eplid]={1}";
                    sql = string.Format(sql, Explain, nEplid);
                    EvviTro.UserTestdb.ExecuteSQL(sql);
                }
                sql = "UPDATE [XTest] SET Maintitle='{0}',A='{1}',B='{2}',C='{3}',D='{4}',E='{5}',F='{6}',Answer='{7}',ItemNum={8} WHERE XTestid={9}";
                sql = string.Format(sql, Maintitle, A, B, C, D1, E1, F1, Answer, ItemNum, TableID);
                EvviTro.db.ExecuteSQL(sql, TKID);

                sql = string.Format("UPDATE [AllTest] SET StyleID={0},EplID={1} WHERE AllTestid={2}", StyleID, EplID, AllTestid);
                EvviTro.db.ExecuteSQL(sql, TKID);

                //修改用户库
                //修改XTest
                sql = "UPDATE [XTest] SET Maintitle='{0}',A='{1}',B='{2}',C='{3}',D='{4}',E='{5}',F='{6}',Answer='{7}',ItemNum={8} WHERE XTestid={9}";
                sql = string.Format(sql, Maintitle, A, B, C, D1, E1, F1, Answer, ItemNum, nUserTableID);
                EvviTro.UserTestdb.ExecuteSQL(sql);

                //修改AllTest
                int UpdateUserID = int.Parse(Session["UserID"].ToString());
                // Rows are matched by TKID and OldAllTestid, and nEplid stays -1 unless an
                // explanation was inserted or updated above.
                sql = "UPDATE [AllTest] SET StyleID={0},EplID={1},UpdateUserID={2},UpdateTime='{3}' WHERE TKID={4} and OldAllTestid={5}";
                sql = string.Format(sql, StyleID, nEplid, UpdateUserID, DateTime.Now.ToString(), TKID, AllTestid);
                EvviTro.UserTestdb.ExecuteSQL(sql);

                //修改GridView1
                GridView1.Rows[RowIndex].Cells[3].Text = Maintitle;
                GridView1.Rows[RowIndex].Cells[4].Text = ddlStyle_XTEST.SelectedItem.Text;

                #endregion 修改记录
            }

            // Hides the form and clears the operation marker whatever path ran.
            tableAdd_XTEST.Style.Add("display", "none");
            this.ViewState["Operation"] = "";
        }
    }

    /// <summary>
    /// Closes the XTEST form without writing anything.
    /// </summary>
    protected void btnCancel_XTEST_Click(object sender, EventArgs e)
    {
        this.ViewState["Operation"] = "";
        tableAdd_XTEST.Style.Add("display", "none");
    }

    /// <summary>
    /// Opens an empty TKTEST form with only the title, answer and explanation boxes cleared, once
    /// CheckDatas accepts the empty argument.
    /// </summary>
    protected void btnAdd_TKTEST_Click(object sender, EventArgs e)
    {
        if (CheckDatas(""))
        {
            this.ViewState["Operation"] = "添加TKTEST试题";
            Operation = "add";//新建记录
            tbxTitle_TKTEST.Text = "";

            tbxAnswer_TKTEST.Text = "";
            tbxExplain_TKTEST.Text = "";
            lblCaption_TKTEST.Text = "添加填空题";
            btnOK_TKTEST.Text = "确定";

            // Shows the TKTEST form by clearing its display style, as the other add buttons do.
            tableAdd_TKTEST.Style.Add("display", "");
        }

    }
}
