/*
 * Builds the question list for the admin question-bank page and handles its grid events.
 * GridView1DataBind counts the matching AllTest rows, renders pager markup, fetches one page of
 * AllTest joined with Style, then looks up each row's title in its type-specific table and binds a
 * flattened string DataTable. The row events read the question id, type and TKID back from grid
 * cells that RowCreated hides. RowEditing loads a question into its type's form, and RowDeleting
 * removes it through both EvviTro.db and EvviTro.UserTestdb before rebinding. Paging, numbering
 * and rebinding after a delete rely on ViewState keys such as Sbjid, Cptid, SearchOrAdd, page and
 * the search values, which must already be set before these handlers run.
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
    /// 绑定查看试题的DataGrid数据源，查询所有的试题
    /// </summary>
    /// <param name="TKID"></param>
    /// <param name="Srcid"></param>
    /// <param name="Sbjid"></param>
    /// <param name="Cptid"></param>
    /// <param name="Type"></param>
    private void GridView1DataBind(int TKID, int Srcid, int Sbjid, int Cptid, string Type)
    {
        // The page defaults to 1 with 20 rows per page. The same 20 is hard-coded in
        // RowDataBound's row numbering and in the SearchDataBind calls, so all of them must change
        // together.
        int curpage = 1;
        int everypage = 20;

        if (Request.QueryString["page"] != null)
        {
            // A non-numeric page value in the query string makes Convert.ToInt32 throw a
            // FormatException, and the bind never completes.
            curpage = Convert.ToInt32(Request.QueryString["page"].ToString());
        }

        string url = "Admin_TK_Test_Manage.aspx?TKID=" + TKID + "&Srcid=" + Srcid + "&Sbjid=" + Sbjid + "&Cptid=" + Cptid + "&";

        // Single quotes are doubled so Type can sit inside the quoted TableName literal below. A
        // null Type becomes "". Because null is not equal to "", a null Type still takes the
        // filtered branches, comparing TableName with an empty literal.
        string safeType = (Type ?? "").Replace("'", "''");

        //首先求出一共有多少记录！！
        string sql = string.Format("SELECT COUNT(AllTestid) FROM AllTest WHERE Srcid={0} AND Sbjid={1} AND Cptid={2}",
            Srcid, Sbjid, Cptid);
        if (Type != "")
            sql = sql + " AND TableName='" + safeType + "'";
        int count = 0;
        // The count query runs only for a positive page. For page 0 or below, count stays 0 and
        // the pager is built from an empty total.
        if (curpage > 0)
        {
            DataTable dt = EvviTro.db.CreateDataTable(sql, TKID);
            // COUNT returns a single row and column, and that first cell is parsed as the total.
            count = int.Parse(dt.Rows[0][0].ToString());
        }

        string txt1 = "";
        string txt2 = "";
        string txt3 = "";
        int pageCount;

        // The total, the page size, the current page and the base url feed the pager. Its markup
        // goes straight into the literal, and the page total comes back through the out parameter.
        lt_MultiPage.Text = EvviTro.prg.MultiPage(count, everypage, curpage, url, txt1, txt2, txt3, out pageCount);

        string selectsql;

        // Page 1 needs only LIMIT. Later pages skip the earlier rows with OFFSET 20*(curpage-1);
        // for example page 3 gives LIMIT 20 OFFSET 40, which is rows 41 to 60 in descending
        // AllTestid order.
        if (curpage == 1)
        {
            if (Type == "")
                selectsql = "SELECT A.AllTestid,A.IsFav, A.TableID, B.Styleid, B.Style, B.Type FROM AllTest A,Style B WHERE A.Styleid=B.Styleid AND A.Srcid={0} AND A.Sbjid={1} AND A.Cptid={2} ORDER BY A.AllTestid DESC LIMIT {3}";
            else
                selectsql = "SELECT A.AllTestid,A.IsFav, A.TableID, B.Styleid, B.Style, B.Type FROM AllTest A,Style B WHERE A.Styleid=B.Styleid AND A.Srcid={0} AND A.Sbjid={1} AND A.Cptid={2} AND A.TableName='" + safeType + "' ORDER BY A.AllTestid DESC LIMIT {3}";

            // Format fills {0} to {3} with the three ids and the page size. The TableName filter
            // was already concatenated in before formatting.
            selectsql = string.Format(selectsql,
                Srcid, Sbjid, Cptid, everypage);
        }
        else
        {
            if (Type == "")
                selectsql = "SELECT A.AllTestid,A.IsFav, A.TableID, B.Styleid, B.Style, B.Type FROM AllTest A,Style B WHERE A.Styleid=B.Styleid AND A.Srcid={0} AND A.Sbjid={1} AND A.Cptid={2} ORDER BY A.AllTestid DESC LIMIT {3} OFFSET {4}";
            else
                selectsql = "SELECT A.AllTestid,A.IsFav, A.TableID, B.Styleid, B.Style, B.Type FROM AllTest A,Style B WHERE A.Styleid=B.Styleid AND A.Srcid={0} AND A.Sbjid={1} AND A.Cptid={2} AND A.TableName='" + safeType + "' ORDER BY A.AllTestid DESC LIMIT {3} OFFSET {4}";

            selectsql = string.Format(selectsql,
                Srcid, Sbjid, Cptid, everypage, everypage * (curpage - 1));
        }

        DataTable All_dt = EvviTro.db.CreateDataTable(selectsql, TKID);

        if (All_dt.Rows.Count > 0)
        {
            // Every column is a string. The column names must match the grid's bound fields and
            // its DataKeys, because RowDataBound reads IsFav through DataKeys.
            DataTable mydt = new DataTable();
            mydt.Columns.Add(new DataColumn("AllTestid", typeof(string)));
            mydt.Columns.Add(new DataColumn("Type", typeof(string)));
            mydt.Columns.Add(new DataColumn("MainTitle", typeof(string)));
            mydt.Columns.Add(new DataColumn("Style", typeof(string)));
            mydt.Columns.Add(new DataColumn("TestNum", typeof(string)));
            mydt.Columns.Add(new DataColumn("TKID", typeof(string)));
            mydt.Columns.Add(new DataColumn("Sbjid", typeof(string)));
            mydt.Columns.Add(new DataColumn("Cptid", typeof(string)));
            mydt.Columns.Add(new DataColumn("IsFav", typeof(string)));

            // Each listed question costs one further query for its title, except BTEST, whose
            // title is fixed and whose item count comes from a helper. A page of 20 therefore
            // issues up to 20 extra lookups.
            foreach (DataRow row in All_dt.Rows)
            {
                int AllTestid = int.Parse(row["AllTestid"].ToString());
                string IsFav = row["IsFav"].ToString();
                int TableID = int.Parse(row["TableID"].ToString());
                int TestNum = 0;
                string Style = row["Style"].ToString();
                string MainTitle = "";
                // The type is trimmed because the switch compares it with exact literals. A type
                // matching no case leaves MainTitle as "" and TestNum as 0, and the row is still
                // added.
                string oType = row["Type"].ToString().Trim();
                string selectsql2;
                DataTable dt2;

                switch (oType)
                {
                    // Single-question types count as one question each. If the detail row is
                    // missing, an exception is thrown and the whole bind fails rather than
                    // skipping that row.
                    case "ATEST":
                        TestNum = 1;
                        selectsql2 = "SELECT MainTitle FROM ATEST WHERE ATestid={0}";
                        selectsql2 = string.Format(selectsql2, TableID);
                        dt2 = EvviTro.db.CreateDataTable(selectsql2, TKID);
                        if (dt2.Rows.Count > 0)
                        {
                            MainTitle = dt2.Rows[0]["MainTitle"].ToString().Trim();
                        }
                        else
                        {
                            throw new Exception(string.Format("表ATEST中没有ATestid={0}的数据，请检查！", TableID));
                        }
                        break;
                    case "XTEST":
                        TestNum = 1;
                        selectsql2 = "SELECT MainTitle FROM XTEST WHERE XTestid={0}";
                        selectsql2 = string.Format(selectsql2, TableID);
                        dt2 = EvviTro.db.CreateDataTable(selectsql2, TKID);
                        if (dt2.Rows.Count > 0)
                        {
                            MainTitle = dt2.Rows[0]["MainTitle"].ToString().Trim();
                        }
                        else
                        {
                            throw new Exception(string.Format("表XTEST中没有XTestid={0}的数据，请检查！", TableID));
                        }
                        break;
                    case "BTEST":
                        // For BTEST the item count is taken by AllTestid and TKID with a -1
                        // argument, not by TableID. The title is a fixed label instead of a stored
                        // one.
                        TestNum = EvviTro.prg.GetBTestItemCountOfMaindb(AllTestid, TKID, -1);
                        MainTitle = "B型题";
                        break;
                    case "A3TEST":
                        // A3TEST counts its sub-items through a helper and takes its displayed
                        // title from FrontTitle, not MainTitle.
                        TestNum = EvviTro.prg.GetA3TestItemCountOfMaindb(AllTestid, TKID, -1);
                        selectsql2 = "SELECT FrontTitle FROM A3TEST WHERE A3Testid={0}";
                        selectsql2 = string.Format(selectsql2, TableID);
                        dt2 = EvviTro.db.CreateDataTable(selectsql2, TKID);
                        if (dt2.Rows.Count > 0)
                        {
                            MainTitle = dt2.Rows[0]["FrontTitle"].ToString().Trim();
                        }
                        else
                        {
                            throw new Exception(string.Format("表A3TEST没有A3Testid={0}的数据，请检查！", TableID));
                        }
                        break;
                    case "JDTEST":
                        TestNum = 1;
                        selectsql2 = "SELECT MainTitle FROM JDTEST WHERE JDTestid={0}";
                        selectsql2 = string.Format(selectsql2, TableID);
                        dt2 = EvviTro.db.CreateDataTable(selectsql2, TKID);

                        if (dt2.Rows.Count > 0)
                        {
                            MainTitle = dt2.Rows[0]["MainTitle"].ToString().Trim();
                        }
                        else
                        {
                            throw new Exception(string.Format("表JDTEST中没有JDTestid={0}的数据，请检查！", TableID));
                        }
                        break;
                    case "TKTEST":
                        TestNum = 1;
                        selectsql2 = "SELECT MainTitle FROM TKTEST WHERE TKTestid={0}";
                        selectsql2 = string.Format(selectsql2, TableID);
                        dt2 = EvviTro.db.CreateDataTable(selectsql2, TKID);
                        if (dt2.Rows.Count > 0)
                        {
                            MainTitle = dt2.Rows[0]["MainTitle"].ToString().Trim();
                        }
                        else
                        {
                            throw new Exception(string.Format("表TKTEST中没有TKATestid={0}的数据，请检查！", TableID));
                        }
                        break;
                    case "PDTEST":
                        TestNum = 1;
                        selectsql2 = "SELECT MainTitle FROM PDTEST WHERE PDTestid={0}";
                        selectsql2 = string.Format(selectsql2, TableID);
                        dt2 = EvviTro.db.CreateDataTable(selectsql2, TKID);
                        if (dt2.Rows.Count > 0)
                        {
                            MainTitle = dt2.Rows[0]["MainTitle"].ToString().Trim();
                        }
                        else
                        {
                            throw new Exception(string.Format("表PDTEST中没有PDTestid={0}的数据，请检查！", TableID));
                        }
                        break;
                }
                // TKID, Sbjid and Cptid are copied from the arguments into every row. This lets
                // the row handlers read TKID from a cell instead of from ViewState.
                DataRow mytr = mydt.NewRow();
                mytr["AllTestid"] = AllTestid.ToString();
                mytr["Type"] = oType;
                mytr["MainTitle"] = MainTitle;
                mytr["Style"] = Style;
                mytr["TestNum"] = TestNum.ToString();
                mytr["TKID"] = TKID.ToString();
                mytr["Sbjid"] = Sbjid.ToString();
                mytr["Cptid"] = Cptid.ToString();
                mytr["IsFav"] = IsFav;
                mydt.Rows.Add(mytr);
            }
            GridView1.DataSource = mydt;
            GridView1.DataBind();
        }
        else
        {
            // Binding a null source clears the grid, so the rows of a previous page or filter do
            // not stay on screen.
            GridView1.DataSource = null;
            GridView1.DataBind();
        }
    }

    protected void GridView1_RowEditing(Object sender, GridViewEditEventArgs e)
    {
        // The handler stops before touching any state when CheckDatas("") returns false.
        if (!CheckDatas(""))
            return;

        // Operation, the row index, TKID and AllTestid are stored before the lookup. They stay set
        // even when the question is then found missing and the method returns.
        Operation = "change";
        ViewState["RowIndex"] = e.NewEditIndex.ToString();

        // The cell indexes (1 for AllTestid, 2 for type, 7 for TKID) must stay in step with the
        // grid's column layout and with the columns that RowCreated hides.
        int TKID = int.Parse(GridView1.Rows[e.NewEditIndex].Cells[7].Text.Trim());
        ViewState["TKID"] = TKID.ToString();

        int AllTestid = int.Parse(GridView1.Rows[e.NewEditIndex].Cells[1].Text.Trim());//得到全局表里记录的id
        ViewState["AllTestid"] = AllTestid.ToString();

        string oType = GridView1.Rows[e.NewEditIndex].Cells[2].Text.Trim();//得到要操作题型
        ViewState["Operation"] = "修改" + oType + "题型";
        // The style items are added before any SelectedValue assignment below. Assigning a
        // DropDownList a SelectedValue that is not among its items throws.
        AddStyleItems(TKID, oType);//依据试题类型添加风格
        string selectsql;

        string txtStyle;
        int EplID;
        string txtAnswer;

        // Each type branch follows the same steps. It joins AllTest to the type table on TableID,
        // copies the fields into that type's form, loads the explanation when EplID is above -1,
        // then shows the form.
        if (oType == "ATEST")//修改单选题
        {
            selectsql = string.Format("SELECT A.SbjID,A.Cptid,A.SrcID,A.StyleID,A.EplID,B.Maintitle,B.A,B.B,B.C,B.D,B.E,B.F,B.Answer FROM AllTest A, ATest B WHERE A.TableID=B.ATestid AND A.AllTestid={0}",
                AllTestid);
            DataTable dt = EvviTro.db.CreateDataTable(selectsql, TKID);
            if (dt.Rows.Count > 0)
            {
                DataRow mydr = dt.Rows[0];
                txtStyle = mydr["StyleID"].ToString();
                // If EplID is DBNull, ToString gives "" and int.Parse throws. The row must
                // therefore always hold a number, with -1 meaning no explanation.
                EplID = int.Parse(mydr["EplID"].ToString());
                txtAnswer = mydr["Answer"].ToString();

                tbxTitle_ATEST.Text = mydr["Maintitle"].ToString();
                tbxA_ATEST.Text = mydr["A"].ToString();
                tbxB_ATEST.Text = mydr["B"].ToString();
                tbxC_ATEST.Text = mydr["C"].ToString();
                tbxD_ATEST.Text = mydr["D"].ToString();
                tbxE_ATEST.Text = mydr["E"].ToString();
                tbxF_ATEST.Text = mydr["F"].ToString();
                ddlStyle_ATEST.SelectedValue = txtStyle.ToString();
                // The stored answer must be one of the answer drop-down's values, or the
                // assignment throws.
                ddlAnswer_ATEST.SelectedValue = txtAnswer;
                //得到试题的解析
                tbxExplain_ATEST.Text = "";
                // The explanation box is cleared first, so a question without an explanation does
                // not show text left over from the previous one.
                if (EplID > -1)
                {
                    selectsql = string.Format("SELECT [Explain] FROM [Explain] WHERE [Eplid]={0}",
                                                                EplID);
                    DataTable dt2 = EvviTro.db.CreateDataTable(selectsql, TKID);
                    if (dt2.Rows.Count > 0)
                        tbxExplain_ATEST.Text = dt2.Rows[0]["Explain"].ToString();
                }

                //显示添加/修改Panel面板
                lblCaption_ATEST.Text = "修改单选题";
                btnOK_ATEST.Text = "修改";
                // An empty display value removes any hiding style, so the add/edit table becomes
                // visible.
                tableAdd_ATEST.Style.Add("display", "");
            }
            else
            {
                // When the join finds no row, the user gets a message and the form stays hidden.
                EvviTro.prg.WriteMSG(this.Page, "本试题不存在！");
                return;
            }
        }
        else if (oType == "XTEST")//修改多选题
        {
            selectsql = string.Format("SELECT A.SbjID,A.Cptid,A.SrcID,A.StyleID,A.EplID,B.Maintitle,B.A,B.B,B.C,B.D,B.E,B.F,B.Answer FROM AllTest A, XTest B WHERE A.TableID=B.XTestid AND A.AllTestid={0}",
                AllTestid);
            DataTable dt = EvviTro.db.CreateDataTable(selectsql, TKID);
            if (dt.Rows.Count > 0)
            {
                DataRow mydr = dt.Rows[0];
                txtStyle = mydr["StyleID"].ToString();
                EplID = int.Parse(mydr["EplID"].ToString());
                txtAnswer = mydr["Answer"].ToString();

                tbxTitle_XTEST.Text = mydr["Maintitle"].ToString();
                tbxA_XTEST.Text = mydr["A"].ToString();
                tbxB_XTEST.Text = mydr["B"].ToString();
                tbxC_XTEST.Text = mydr["C"].ToString();
                tbxD_XTEST.Text = mydr["D"].ToString();
                tbxE_XTEST.Text = mydr["E"].ToString();
                tbxF_XTEST.Text = mydr["F"].ToString();
                ddlStyle_XTEST.SelectedValue = txtStyle.ToString();
                // Multiple-choice answers go into a free-text box instead of a drop-down, because
                // the answer can name several options.
                tbxAnswer_XTEST.Text = txtAnswer;

                //得到试题的解析
                tbxExplain_XTEST.Text = "";
                if (EplID > -1)
                {
                    selectsql = string.Format("SELECT [Explain] FROM [Explain] WHERE [Eplid]={0}",
                                                                EplID);
                    DataTable dt2 = EvviTro.db.CreateDataTable(selectsql, TKID);
                    if (dt2.Rows.Count > 0)
                        tbxExplain_XTEST.Text = dt2.Rows[0]["Explain"].ToString();
                }

                //显示添加/修改Panel面板
                lblCaption_XTEST.Text = "修改单选题";
                btnOK_XTEST.Text = "修改";
                tableAdd_XTEST.Style.Add("display", "");
            }
            else
            {
                EvviTro.prg.WriteMSG(this.Page, "本试题不存在！");
                return;
            }
        }
        else if (oType == "JDTEST")//修改JDTEST题
        {
            // The JDTEST form takes only the title, the answer and the explanation from the joined
            // row.
            selectsql = string.Format("SELECT A.SbjID,A.Cptid,A.SrcID,A.StyleID,A.EplID,B.Maintitle,B.Answer FROM AllTest A, JDTest B WHERE A.TableID=B.JDTestid AND A.AllTestid={0}",
                AllTestid);
            DataTable dt = EvviTro.db.CreateDataTable(selectsql, TKID);
            if (dt.Rows.Count > 0)
            {
                DataRow mydr = dt.Rows[0];
                txtStyle = mydr["StyleID"].ToString();
                EplID = int.Parse(mydr["EplID"].ToString());

                tbxTitle_JDTEST.Text = mydr["Maintitle"].ToString();
                tbxAnswer_JDTEST.Text = mydr["Answer"].ToString();

                //得到试题的解析
                tbxExplain_JDTEST.Text = "";
                if (EplID > -1)
                {
                    selectsql = string.Format("SELECT [Explain] FROM [Explain] WHERE [Eplid]={0}",
                                                                EplID);
                    DataTable dt2 = EvviTro.db.CreateDataTable(selectsql, TKID);
                    if (dt2.Rows.Count > 0)
                        tbxExplain_JDTEST.Text = dt2.Rows[0]["Explain"].ToString();
                }

                //显示添加/修改Panel面板
                lblCaption_JDTEST.Text = "修改JDTEST题";
                btnOK_JDTEST.Text = "修改";
                tableAdd_JDTEST.Style.Add("display", "");
            }
            else
            {
                EvviTro.prg.WriteMSG(this.Page, "本试题不存在！");
                return;
            }
        }
        else if (oType == "PDTEST")//修改判断题
        {
            selectsql = string.Format("SELECT A.SbjID,A.Cptid,A.SrcID,A.StyleID,A.EplID,B.Maintitle,B.A,B.B,B.Answer FROM AllTest A, PDTest B WHERE A.TableID=B.PDTestid AND A.AllTestid={0}",
                AllTestid);
            DataTable dt = EvviTro.db.CreateDataTable(selectsql, TKID);
            if (dt.Rows.Count > 0)
            {
                DataRow mydr = dt.Rows[0];
                txtStyle = mydr["StyleID"].ToString();
                EplID = int.Parse(mydr["EplID"].ToString());

                tbxTitle_PDTEST.Text = mydr["Maintitle"].ToString();

                txtAnswer = mydr["Answer"].ToString();
                // The true/false answer is chosen in a drop-down, so the stored value must match
                // one of its items.
                ddlAnswer_PDTEST.SelectedValue = txtAnswer;

                //得到试题的解析
                tbxExplain_PDTEST.Text = "";
                if (EplID > -1)
                {
                    selectsql = string.Format("SELECT [Explain] FROM [Explain] WHERE [Eplid]={0}",
                                                                EplID);
                    DataTable dt2 = EvviTro.db.CreateDataTable(selectsql, TKID);
                    if (dt2.Rows.Count > 0)
                        tbxExplain_PDTEST.Text = dt2.Rows[0]["Explain"].ToString();
                }

                //显示添加/修改Panel面板
                lblCaption_PDTEST.Text = "修改判断题";
                btnOK_PDTEST.Text = "修改";
                tableAdd_PDTEST.Style.Add("display", "");
            }
            else
            {
                EvviTro.prg.WriteMSG(this.Page, "本试题不存在！");
                return;
            }
        }
        else if (oType == "TKTEST")//修改填空题
        {
            selectsql = string.Format("SELECT A.SbjID,A.Cptid,A.SrcID,A.StyleID,A.EplID,B.Maintitle,B.Answer FROM AllTest A, TKTest B WHERE A.TableID=B.TKTestid AND A.AllTestid={0}",
                AllTestid);
            DataTable dt = EvviTro.db.CreateDataTable(selectsql, TKID);
            if (dt.Rows.Count > 0)
            {
                DataRow mydr = dt.Rows[0];
                txtStyle = mydr["StyleID"].ToString();
                EplID = int.Parse(mydr["EplID"].ToString());

                tbxTitle_TKTEST.Text = mydr["Maintitle"].ToString();
                tbxAnswer_TKTEST.Text = mydr["Answer"].ToString();

                //得到试题的解析
                tbxExplain_TKTEST.Text = "";
                if (EplID > -1)
                {
                    selectsql = string.Format("SELECT [Explain] FROM [Explain] WHERE [Eplid]={0}",
                                                                EplID);
                    DataTable dt2 = EvviTro.db.CreateDataTable(selectsql, TKID);
                    if (dt2.Rows.Count > 0)
                        tbxExplain_TKTEST.Text = dt2.Rows[0]["Explain"].ToString();
                }

                //显示添加/修改Panel面板
                lblCaption_TKTEST.Text = "修改填空题";
                btnOK_TKTEST.Text = "修改";
                tableAdd_TKTEST.Style.Add("display", "");
            }
            else
            {
                EvviTro.prg.WriteMSG(this.Page, "本试题不存在！");
                return;
            }
        }
        else if (oType == "BTEST")//修改BTEST题
        {
            // BTEST also needs TableID, to locate its items, and ItemNum, to size the answer
            // choices. It opens a list view instead of the simple form.
            selectsql = string.Format("SELECT A.SbjID,A.Cptid,A.SrcID,A.StyleID,A.EplID,A.TableID,B.Maintitle,B.A,B.B,B.C,B.D,B.E,B.F,B.ItemNum FROM AllTest A,BTest B WHERE A.TableID=B.BTestid AND A.AllTestid={0}",
                AllTestid);
            DataTable dt = EvviTro.db.CreateDataTable(selectsql, TKID);
            if (dt.Rows.Count > 0)
            {
                DataRow mydr = dt.Rows[0];
                txtStyle = mydr["StyleID"].ToString();
                EplID = int.Parse(mydr["EplID"].ToString());

                int BTestid = int.Parse(mydr["TableID"].ToString());
                ViewState["AllTestid"] = AllTestid.ToString();
                // The type-table id is saved in ViewState alongside AllTestid before the item
                // grids are bound below.
                ViewState["BTestid"] = BTestid.ToString();

                ddlStyle_BTEST.SelectedValue = txtStyle;
                tbxMainTitle_BTEST.Text = mydr["Maintitle"].ToString();
                tbxA_BTEST.Text = mydr["A"].ToString();
                tbxB_BTEST.Text = mydr["B"].ToString();
                tbxC_BTEST.Text = mydr["C"].ToString();
                tbxD_BTEST.Text = mydr["D"].ToString();
                tbxE_BTEST.Text = mydr["E"].ToString();
                tbxF_BTEST.Text = mydr["F"].ToString();
                //得到试题的解析
                tbxExplain_BTEST.Text = "";
                EplID = int.Parse(mydr["EplID"].ToString());
                if (EplID > -1)
                {
                    selectsql = string.Format("SELECT [Explain] FROM [Explain] WHERE [Eplid]={0}",
                                                                EplID);
                    DataTable dt2 = EvviTro.db.CreateDataTable(selectsql, TKID);
                    if (dt2.Rows.Count > 0)
                        tbxExplain_BTEST.Text = dt2.Rows[0]["Explain"].ToString();
                }
                // ItemNum comes from the BTest row and sets how many answer items
                // AddAnswerItems_BTEST prepares.
                int ItemNum = int.Parse(mydr["ItemNum"].ToString());

                //显示提交试题的面板（添加/修改BTEST共用）
                AddAnswerItems_BTEST(ItemNum);
                // The answer items are prepared first, then the question grid and the item grid
                // are bound. After that the button caption switches to edit wording and the list
                // table is shown.
                GridViewDataBind_BTest();
                GridViewDataBind_BTestItem();
                btnOK_BTEST_a.Text = "完成试题修改";
                ShowTableList_BTEST("BTestList");
            }
            else
            {
                EvviTro.prg.WriteMSG(this.Page, "本试题不存在！");
                return;
            }

        }
        else if (oType == "A3TEST")//修改A3TEST题
        {
            //查找要修改的试题的内容，首先根据AllTestid在表AllTest里找EplID,TableID等部分内容
            selectsql = string.Format("SELECT A.SbjID,A.Cptid,A.SrcID,A.StyleID,A.EplID,A.TableID,B.FrontTitle FROM AllTest A,A3Test B WHERE A.TableID=B.A3Testid AND A.AllTestid={0}",
                AllTestid);
            // For A3TEST only the shared stem, FrontTitle, is read here. Its sub-items are shown
            // by the two grid binds below.
            DataTable dt = EvviTro.db.CreateDataTable(selectsql, TKID);
            if (dt.Rows.Count > 0)
            {
                DataRow mydr = dt.Rows[0];
                txtStyle = mydr["StyleID"].ToString();
                EplID = int.Parse(mydr["EplID"].ToString());
                int A3TestID = int.Parse(mydr["TableID"].ToString());
                ViewState["AllTestid"] = AllTestid.ToString();
                // A3Testid is stored next to AllTestid before the A3 grids are bound.
                ViewState["A3Testid"] = A3TestID.ToString();

                ddlStyle_A3TEST.SelectedValue = txtStyle;
                tbxMainTitle_A3TEST.Text = mydr["FrontTitle"].ToString();
                //得到试题的解析
                tbxExplain_A3TEST.Text = "";
                EplID = int.Parse(mydr["EplID"].ToString());
                if (EplID > -1)
                {
                    selectsql = string.Format("SELECT [Explain] FROM [Explain] WHERE [Eplid]={0}",
                                                                EplID);
                    DataTable dt2 = EvviTro.db.CreateDataTable(selectsql, TKID);
                    if (dt2.Rows.Count > 0)
                        tbxExplain_A3TEST.Text = dt2.Rows[0]["Explain"].ToString();
                }
                
                //显示提交试题的面板（添加/修改A3TEST共用）
                GridViewDataBind_A3Test();
                GridViewDataBind_A3TestItem();
                btnOK_A3TEST_a.Text = "完成试题修改";
                ShowTableList_A3TEST("A3TestList");
            }
            else
            {
                EvviTro.prg.WriteMSG(this.Page, "本试题不存在！");
                return;
            }
        }
    }
    /// <summary>
    /// 删除 AllTest 中的记录,修改了1.删除候选题库，2减少章节的记录数量
    /// </summary>
    protected void GridView1_RowDeleting(Object sender, GridViewDeleteEventArgs e)
    {
        // The delete is refused before any SQL runs when CheckDatas("") returns false.
        if (!CheckDatas(""))
            return;

        int AllTestid = int.Parse(GridView1.Rows[e.RowIndex].Cells[1].Text.Trim());
        int TKID = int.Parse(GridView1.Rows[e.RowIndex].Cells[7].Text.Trim());

        // The type, type-table id and explanation id come from AllTest itself, not from the grid
        // cells, so the delete targets match the stored record.
        string selectstr = string.Format("SELECT TableName,TableID,EplID FROM AllTest WHERE AllTestid={0}",
                   AllTestid);
        DataTable dt = EvviTro.db.CreateDataTable(selectstr, TKID);
        if (dt.Rows.Count > 0)
        {
            string oType = dt.Rows[0]["TableName"].ToString();
            int TableID = int.Parse(dt.Rows[0]["TableID"].ToString());
            int EplID = int.Parse(dt.Rows[0]["EplID"].ToString());

            // The ids for the EvviTro.UserTestdb deletes come from GetTableid and GetEplid, keyed
            // by TKID and AllTestid. They are used as that store's type-table id and explanation
            // id.
            int AllTestid2 = EvviTro.UserTestdb.GetTableid(TKID, AllTestid);
            int EplID2 = EvviTro.UserTestdb.GetEplid(TKID, AllTestid);
            string deletesql2 = "";

            if (oType == "ATEST")
            {
                selectstr = string.Format("DELETE FROM [ATest] WHERE ATestid={0}", TableID);
                deletesql2 = string.Format("DELETE FROM [ATest] WHERE ATestid={0}", AllTestid2);
            }
            else if (oType == "XTEST")
            {
                selectstr = string.Format("DELETE FROM [XTest] WHERE XTestid={0}", TableID);
                deletesql2 = string.Format("DELETE FROM [XTest] WHERE XTestid={0}", AllTestid2);
            }
            else if (oType == "TKTEST")
            {
                selectstr = string.Format("DELETE FROM [TKTest] WHERE TKTestid={0}", TableID);
                deletesql2 = string.Format("DELETE FROM [TKTest] WHERE TKTestid={0}", AllTestid2);
            }
            else if (oType == "JDTEST")
            {
                selectstr = string.Format("DELETE FROM [JDTest] WHERE JDTESTid={0}", TableID);
                deletesql2 = string.Format("DELETE FROM [JDTest] WHERE JDTestid={0}", AllTestid2);
            }
            else if (oType == "PDTEST")
            {
                selectstr = string.Format("DELETE FROM [PDTest] WHERE PDTestid={0}", TableID);
                deletesql2 = string.Format("DELETE FROM [PDTest] WHERE PDTestid={0}", AllTestid2);
            }
            else if (oType == "BTEST")
            {
                // Compound types delete their item rows first and run that statement at once. The
                // parent-row delete is left in selectstr and deletesql2 for the shared execution
                // below.
                selectstr = string.Format("DELETE FROM [BTestItem] WHERE BTestID={0}", TableID);
                EvviTro.db.ExecuteSQL(selectstr, TKID);
                selectstr = string.Format("DELETE FROM [BTest] WHERE BTestID={0}", TableID);

                deletesql2 = string.Format("DELETE FROM [BTestItem] WHERE BTestid={0}", AllTestid2);
                EvviTro.UserTestdb.ExecuteSQL(deletesql2);
                deletesql2 = string.Format("DELETE FROM [BTest] WHERE BTestID={0}", AllTestid2);
            }
            else if (oType == "A3TEST")
            {
                selectstr = string.Format("DELETE FROM [A3TestItem] WHERE A3TestID={0}", TableID);
                EvviTro.db.ExecuteSQL(selectstr, TKID);
                selectstr = string.Format("DELETE FROM [A3Test] WHERE A3TestID={0}", TableID);

                deletesql2 = string.Format("DELETE FROM [A3TestItem] WHERE A3TestID={0}", AllTestid2);
                EvviTro.UserTestdb.ExecuteSQL(deletesql2);
                deletesql2 = string.Format("DELETE FROM [A3Test] WHERE A3TestID={0}", AllTestid2);
            }

            // The type-table deletes run against both stores, and the log entry records the
            // main-store statement. For BTEST and A3TEST that statement is the parent-row delete.
            EvviTro.db.ExecuteSQL(selectstr, TKID);
            EvviTro.UserTestdb.ExecuteSQL(deletesql2);
            EvviTro.prg.AddOperateLog(this.Page, "删除试题", selectstr);


            // The explanation rows are removed only when the question had one, that is when EplID
            // is above -1. The second store uses its own EplID2.
            if (EplID > -1)
            {
                selectstr = "DELETE FROM [Explain] WHERE EplID=" + EplID;
                EvviTro.db.ExecuteSQL(selectstr, TKID);
                deletesql2 = "DELETE FROM [Explain] WHERE EplID=" + EplID2;
                EvviTro.UserTestdb.ExecuteSQL(deletesql2);
            }
            selectstr = "DELETE FROM [AllTest] WHERE AllTestid=" + AllTestid;
            EvviTro.db.ExecuteSQL(selectstr, TKID);
            // In the second store the AllTest row is found by OldAllTestid together with TKID, not
            // by its own id.
            deletesql2 = "DELETE FROM [AllTest] WHERE OldAllTestid=" + AllTestid + " and TKID=" + TKID;
            EvviTro.UserTestdb.ExecuteSQL(deletesql2);

            //减少章节记录数量
            int Sbjid2 = int.Parse(ViewState["Sbjid"].ToString());
            int Cptid2 = int.Parse(ViewState["Cptid"].ToString());
            // The chapter's TestCount drops by exactly one, using Cptid from ViewState rather than
            // from the deleted row.
            selectstr = "UPDATE Chapter SET TestCount=TestCount-1 where CptID=" + Cptid2;

            EvviTro.db.ExecuteSQL(selectstr, TKID);
            // ViewState["SearchOrAdd"] must be set, because calling ToString on a missing entry
            // throws. "Add" rebinds the plain chapter list with no type filter, and "Search"
            // reruns the saved search.
            if (ViewState["SearchOrAdd"].ToString() == "Add")
            {
                int Srcid = int.Parse(ViewState["Srcid"].ToString());
                GridView1DataBind(TKID, Srcid, Sbjid2, Cptid2, "");
            }
            else if (ViewState["SearchOrAdd"].ToString() == "Search")
            {
                int ClassID = int.Parse(ViewState["ClassID"].ToString());
                // The search rebind uses the TKID saved for the search, which replaces the TKID
                // read from the deleted row.
                TKID = int.Parse(ViewState["SearchTKID"].ToString());
                string Type = ViewState["Type"].ToString();
                string sWord = ViewState["sWord"].ToString();
                // The page is taken from ViewState first, then the query string, then the grid's
                // PageIndex+1. It is passed on zero-based, so a saved page 3 becomes index 2.
                int curpage = 1;
                if (ViewState["page"] != null)
                    curpage = System.Convert.ToInt32(ViewState["page"].ToString());
                else if (Request.QueryString["page"] != null)
                    curpage = Convert.ToInt32(Request.QueryString["page"].ToString());
                else if(GridView1.AllowPaging)
                    curpage = GridView1.PageIndex+1;
                SearchDataBind(ClassID, TKID, Sbjid2, Cptid2, Type, sWord, 20, curpage-1);
            }
        }
    }
    protected void GridView1_RowDataBound(object sender, GridViewRowEventArgs e)
    {
        // The page is resolved in the same order as after a delete, so the row numbers agree with
        // the page that was bound.
        int curpage = 1;
        if (ViewState["page"] != null)
            curpage = System.Convert.ToInt32(ViewState["page"].ToString());
        else if (Request.QueryString["page"] != null)
            curpage = Convert.ToInt32(Request.QueryString["page"].ToString());
        else if (GridView1.AllowPaging)
            curpage = GridView1.PageIndex + 1;
        if (e.Row.RowType == DataControlRowType.DataRow)
        {
            Label lblNo = (Label)e.Row.Cells[0].FindControl("lblNo");
            // The row number continues across pages at 20 per page; for example page 2, row index
            // 4 gives (2-1)*20+4+1 = 25.
            lblNo.Text = Convert.ToString((curpage-1) * 20 + e.Row.RowIndex + 1);
            // The mouseover script saves the row's original background in a script variable, and
            // mouseout restores it from there.
            e.Row.Attributes.Add("onmouseover", "currentcolor=this.style.backgroundColor;this.style.backgroundColor='#99ffff'");
            e.Row.Attributes.Add("onmouseout", "this.style.backgroundColor=currentcolor;");

            int TKID = int.Parse(e.Row.Cells[7].Text.Trim());
            int AllTestid = int.Parse(e.Row.Cells[1].Text.Trim());
            string StyleType = e.Row.Cells[2].Text.Trim();

            // The preview url carries the question id, its type and TKID, plus dbName=fromdb.
            string url = string.Format("Admin_ShowOneTest.aspx?AllTestid={0}&StyleType={1}&TKID={2}&dbName=fromdb",
                AllTestid, StyleType, TKID);
            LinkButton btnTestShow = (LinkButton)e.Row.FindControl("lkbtnTestShow");
            if (btnTestShow != null)
            {
                // The LinkButton's text is replaced by an anchor whose href is '#', and its
                // onclick passes the url to the client function MyOpenWindow.
                btnTestShow.Text = "<a href='#' onclick='MyOpenWindow(\"" + url + "\")'>显示试题</a>";
            }

            LinkButton btnlock = (LinkButton)e.Row.FindControl("btnlock");
            if (btnlock != null)
            {
                // IsFav is read from DataKeys, so DataKeyNames must include it. Convert.ToBoolean
                // on a string accepts only "True" or "False" in any case; true shows the red label
                // and false the plain one. The row index is kept as CommandArgument.
                btnlock.Text = Convert.ToBoolean(GridView1.DataKeys[e.Row.RowIndex].Values["IsFav"]) ? "<span style=\"color:Red\">开放练习</span>" : "关闭练习";
                btnlock.CommandArgument = e.Row.RowIndex.ToString();
            }
        }
    }
    protected void GridView1_RowCreated(object sender, GridViewRowEventArgs e)
    {
        // The same cells are hidden in the header and in data rows, so the column headings stay
        // aligned with the row cells.
        if (e.Row.RowType == DataControlRowType.DataRow
    || e.Row.RowType == DataControlRowType.Header)
        {
            // The hidden cells are still read by index in the other handlers, so hiding a
            // different column or moving one changes what they parse.
            e.Row.Cells[1].Visible = false;
            e.Row.Cells[2].Visible = false;
            e.Row.Cells[7].Visible = false;

            e.Row.Cells[8].Visible = false;
            e.Row.Cells[9].Visible = false;
        }
    }
    protected void GridView1_PageIndexChanging(object sender, System.Web.UI.WebControls.GridViewPageEventArgs e)
    {
        // Only non-negative page indexes are handled, and any other value is ignored.
        if (e.NewPageIndex >= 0)
        {
            GridView1.PageIndex = e.NewPageIndex;

            // ViewState keeps the page one-based; for example NewPageIndex 2 is stored as 3.
            // RowDataBound and the post-delete rebind read it back.
            ViewState["page"] = GridView1.PageIndex+1;
            // Paging always reruns the saved search through SearchDataBind, which needs ClassID,
            // SearchTKID, Sbjid, Cptid, Type and sWord to be in ViewState.
            int ClassID = int.Parse(ViewState["ClassID"].ToString());
            int TKID = int.Parse(ViewState["SearchTKID"].ToString());
            int Sbjid2 = int.Parse(ViewState["Sbjid"].ToString());
            int Cptid = int.Parse(ViewState["Cptid"].ToString());
            string Type =ViewState["Type"].ToString();
            string sWord = ViewState["sWord"].ToString();

            SearchDataBind(ClassID, TKID, Sbjid2, Cptid, Type, sWord, 20, GridView1.PageIndex);
        }
    }
    #region 添加和删除ATEST
    protected void btnAdd_ATEST_Click(object sender, EventArgs e)
    {
        // The form is reset only when CheckDatas("") passes. Otherwise nothing changes.
        if (CheckDatas(""))
        {
            ViewState["Operation"] = "添加ATEST试题";
            // Operation set to "add" marks the form for adding, as opposed to the "change" set by
            // RowEditing.
            Operation = "add";
            // All text boxes are cleared, so nothing is left over from a question edited earlier.
            // The style and answer drop-downs keep their current selection.
            tbxTitle_ATEST.Text = "";
            tbxA_ATEST.Text = "";
            tbxB_ATEST.Text = "";
            tbxC_ATEST.Text = "";
            tbxD_ATEST.Text = "";
            tbxE_ATEST.Text = "";
            tbxF_ATEST.Text = "";
            tbxExplain_ATEST.Text = "";
            //显示添加/修改Panel面板
            lblCaption_ATEST.Text = "添加单选题";
            // The caption and button text switch to add wording, which tells the form apart from
            // edit mode and its "修改" caption.
            btnOK_ATEST.Text = "确定";
            tableAdd_ATEST.Style.Add("display", "");
        }
    }
    #endregion
}
