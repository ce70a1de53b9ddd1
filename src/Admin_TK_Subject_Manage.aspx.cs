/*
 * Lists, adds, edits and deletes the subjects of one question bank, identified by the TKID query
 * string. Every change is written twice: once through db with TKID, and once through UserTestdb,
 * whose Subject rows carry TKID and OldSbjid pointing back to the bank's Sbjid. Add and edit share
 * one form. The Operation value in ViewState tells btnOK_Click which branch to run. Deleting a
 * subject first removes its questions, explanations and chapters from both stores. The grid is
 * paged 20 rows at a time through the page query value.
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

public partial class Admin_TK_Subject_Manage : System.Web.UI.Page 
{
    /// <summary>
    /// Kept in ViewState so it survives the postback between opening the form and saving. If
    /// neither btnAdd_Click nor RowEditing has set it, it stays null and btnOK_Click only rebinds
    /// the grid.
    /// </summary>
    private string Operation { get { return (string)this.ViewState["Operation"]; } set { this.ViewState["Operation"] = value; } }

    protected void Page_Load(object sender, EventArgs e)
    {
        #region 验证权限
        Admin_CheckLogin.CheckLogin(this);
        #endregion
        // Without a TKID on the first load, the data table and grid are never shown.
        if (!IsPostBack)
        {
            if(Request.QueryString["TKID"]!=null)
            {
                if (Request.QueryString["Name"] != null)
                {
                    // The name is only displayed, and it is HTML-encoded before going into the
                    // label.
                    lbName.Text = HttpUtility.HtmlEncode(Request.QueryString["Name"].ToString());
                }
                // TKID is stored in ViewState as a string, and each later handler parses it back.
                int TKID = int.Parse(Request.QueryString["TKID"].ToString().Trim());
                GridView1DataBind(TKID);
                //抓取TKID，保存ViewState中，便于引用
                this.ViewState["TKID"] = TKID.ToString();

                tablePrompt.Style.Add("display", "none");
                tableDatas.Style.Add("display", "");
            }
        }
    }
    /// <summary>
    /// 根据TKID绑定数据
    /// </summary>
    /// <param name="TKID"></param>
    private void GridView1DataBind(int TKID)
    {
        // The page number comes from the query string and defaults to 1.
        int nPage = 1;
        if (Request.QueryString["page"] != null)
        {
            nPage = System.Convert.ToInt32(Request.QueryString["page"].ToString());
        }
        int nRows = 20;
        // The pager links carry TKID, so moving to another page reloads the same question bank.
        String UrlPage = "Admin_TK_Subject_Manage.aspx?TKID=" + TKID + "&";
        int num = 0;
        // For a page value of 0 or less, the total stays 0.
        if (nPage > 0)
        {
            string sql1 = "SELECT COUNT(Sbjid) FROM [Subject]";
            DataTable dt1 = db.CreateDataTable(sql1, TKID);
            num = int.Parse(dt1.Rows[0][0].ToString());

        }
        string sMultiPage = "";
        string sOutPage = "";
        string sInPage = "";
        int maxpage;


        // The pager HTML is built from the total and the page size. maxpage is returned but not
        // used here.
        lt_MultiPage.Text = prg.MultiPage(num, nRows, nPage, UrlPage, sMultiPage, sOutPage, sInPage, out maxpage);
        string sqlget;
        if (nPage == 1)
        {
            sqlget = "SELECT * FROM [Subject] ORDER BY [Sortid],[Sbjid] DESC LIMIT {0}";
            sqlget = string.Format(sqlget, nRows);
        }
        else
        {
            // Page n skips 20×(n−1) rows. For example, page 3 uses OFFSET 40 and shows rows 41 to
            // 60. Rows are ordered by Sortid ascending, then Sbjid descending.
            sqlget = "SELECT * FROM [Subject] ORDER BY [Sortid],[Sbjid] DESC LIMIT {0} OFFSET {1}";
            sqlget = string.Format(sqlget, nRows, nRows * (nPage - 1));
        }
        DataTable dt = db.CreateDataTable(sqlget, TKID);
        GridView1.DataSource = dt;
        GridView1.DataBind();
    }

    protected void btnOK_Click(object sender, EventArgs e)
    {
        //添加取到当前页面的编号，然后添加数据库的时候带入



        string sql = "";
        string tbxSubjectValue;
        string tbxSortValue = "1";
        int TKID = int.Parse(this.ViewState["TKID"].ToString());
        // Doubling single quotes keeps a name such as O'Neil inside the quoted SQL literal.
        tbxSubjectValue = tbxSubject.Text.Replace("'", "''");

        // An empty or non-numeric sort value falls back to "1".
        if (tbxSort.Text.Trim() != "")
        {
            int SortNumber;
            if (int.TryParse(tbxSort.Text.Trim(), out SortNumber))
                tbxSortValue = SortNumber.ToString();
        }

        if (Operation == "add")
        {

            // An exact name match in this bank stops the add and shows a message.
            sql = string.Format("SELECT * FROM [Subject] WHERE [Subject]='{0}'", tbxSubjectValue);
            DataTable dt1 = db.CreateDataTable(sql, TKID);

            if (dt1.Rows.Count > 0)
            {
                prg.ShowMSG(this.Page, "本科目名已存在！");
                return;
            }
            
            //查找题库库里的最大值
            int SbjidMax = db.GetMaxID("Sbjid", "Subject", TKID) + 1;
            // New ids are at least 1000. For example, a maximum of 12 gives 13, which is raised to
            // 1000. A maximum of 1005 gives 1006.
            if (SbjidMax < 1000) SbjidMax = 1000;
            //*****加入数据库*************

            sql = "INSERT INTO [Subject](Sbjid,Subject,Sortid,Enabled) VALUES({0},'{1}',{2},'{3}')";
            sql = string.Format(sql, SbjidMax, tbxSubjectValue, tbxSortValue, true);
            db.ExecuteSQL(sql, TKID);

            //新增题库后，插入个人题库
            int UserTestid = UserTestdb.GetMaxID("Sbjid", "Subject")+1;
            // The mirrored row gets its own id from UserTestdb and stores TKID and OldSbjid =
            // SbjidMax, which the update and delete branches use to find it again.
            sql = "INSERT INTO [Subject](Sbjid,Subject,Sortid,Enabled,TKID,OldSbjid) VALUES({0},'{1}',{2},'{3}',{4},{5})";
            sql = string.Format(sql, UserTestid, tbxSubjectValue, tbxSortValue, true, TKID, SbjidMax);
            UserTestdb.ExecuteSQL(sql);
            prg.AddOperateLog(this.Page, "添加科目", sql);
        }

        else if (Operation == "change")
        {
            // The Sbjid was saved into ViewState by GridView1_RowEditing.
            int 科目编号 = int.Parse(this.ViewState["Sbjid"].ToString());
            //*****执行数据库更新************
            sql = "UPDATE [Subject] SET [Subject]='{0}',[Sortid]={1}, [Enabled]='{2}' WHERE [Sbjid]='{3}'";
            sql = string.Format(sql, tbxSubjectValue, tbxSortValue, true, 科目编号);
            db.ExecuteSQL(sql, TKID);
            
            
            // The mirrored row is matched by bank and original subject id, not by its own id.
            sql = "UPDATE [Subject] SET [Subject]='{0}',[Sortid]={1}, [Enabled]='{2}' WHERE [TKID]={3} AND [OldSbjid]={4}";
            sql = string.Format(sql, tbxSubjectValue, tbxSortValue, true, TKID, 科目编号);
            UserTestdb.ExecuteSQL(sql);
            prg.AddOperateLog(this.Page, "更新科目", sql);
        }
        //***************插入GRIDVIEW数据        
        GridView1DataBind(TKID);
        // The form is hidden after saving. The grid is rebound first so it shows the change.
        tableAdd.Style.Add("display", "none");    
        
    }


    /// <summary>
    /// Only hides the form. ViewState and the text boxes are left unchanged.
    /// </summary>
    protected void btnCancel_Click(object sender, EventArgs e)
    {
        tableAdd.Style.Add("display", "none");
    }

    protected void btnAdd_Click(object sender, EventArgs e)
    {
        // The text boxes are cleared so values from an earlier edit do not carry over into a new
        // subject.
        Operation = "add";
        lblCaption.Text = "添加科目";
        tbxSubject.Text = "";
        tbxSort.Text = "";

        tableAdd.Style.Add("display", "");
    }
    protected void GridView1_RowEditing(object sender, GridViewEditEventArgs e)
    {
        Operation = "change";
        lblCaption.Text = "修改科目";
        // Cell 1 holds Sbjid, cell 2 the subject name and cell 3 the sort value. The name is
        // HTML-decoded because the grid shows it encoded.
        this.ViewState["Sbjid"] = GridView1.Rows[e.NewEditIndex].Cells[1].Text.Trim();

        tbxSubject.Text = HttpUtility.HtmlDecode(GridView1.Rows[e.NewEditIndex].Cells[2].Text).Trim();
        tbxSort.Text = GridView1.Rows[e.NewEditIndex].Cells[3].Text.Trim();

        tableAdd.Style.Add("display", "");

    }
    protected void GridView1_RowDeleting(object sender, GridViewDeleteEventArgs e)
    {
        // Sbjid is read from the hidden cell 1 of the row being deleted.
        int Sbjid = int.Parse(GridView1.Rows[e.RowIndex].Cells[1].Text.Trim());

        int TKID = int.Parse(this.ViewState["TKID"].ToString());

        //更新alltest表,索引出相应记录，并删除
        string sql = "SELECT AllTestid,TableName,TableID,EplID FROM AllTest WHERE Sbjid=" + Sbjid;
        DataTable dt = db.CreateDataTable(sql,TKID);
        if (dt.Rows.Count > 0)
        {
            foreach (DataRow dr in dt.Rows)
            {
                string AllTestid = dr["AllTestid"].ToString();
                string TableName = dr["TableName"].ToString();
                string TableID=dr["TableID"].ToString();
                int EplID = int.Parse(dr["EplID"].ToString());
                // These calls look up the mirrored record id and explanation id for this AllTest
                // row, so both stores are deleted in step.
                int UserTestid = UserTestdb.GetTableid(TKID, int.Parse(AllTestid));
                int UserEplid = UserTestdb.GetEplid(TKID, int.Parse(AllTestid));


                string userTestSql = "";
                // Each plain type needs one delete per store. BTEST and A3TEST delete their child
                // item rows right away and leave the parent delete for after the switch.
                switch (TableName)
                {
                    case "ATEST":
                        sql = string.Format("DELETE FROM [ATest] WHERE ATestid={0}",TableID);
                        userTestSql= string.Format("DELETE FROM [ATest] WHERE ATestid={0}", UserTestid);
                        break;
                    case "XTEST":
                        sql = string.Format("DELETE FROM [XTest] WHERE XTestid={0}", TableID);
                        userTestSql = string.Format("DELETE FROM [XTest] WHERE XTestid={0}", UserTestid);
                        break;
                    case "TKTEST":
                        sql = string.Format("DELETE FROM [TKTest] WHERE TKTestid={0}", TableID);
                        userTestSql = string.Format("DELETE FROM [TKTest] WHERE TKTestid={0}", UserTestid);
                        break;
                    case "JDTEST":
                        sql = string.Format("DELETE FROM [JDTest] WHERE JDTESTid={0}", TableID);
                        userTestSql = string.Format("DELETE FROM [JDTest] WHERE JDTestid={0}", UserTestid);
                        break;
                    case "PDTEST":
                        sql = string.Format("DELETE FROM [PDTest] WHERE PDTestid={0}", TableID);
                        userTestSql = string.Format("DELETE FROM [PDTest] WHERE PDTestid={0}", UserTestid);
                        break;
                    case "BTEST":
                        sql = string.Format("DELETE FROM [BTestItem] WHERE BTestID={0}", TableID);
                        db.ExecuteSQL(sql,TKID);
                        sql = string.Format("DELETE FROM [BTest] WHERE BTestID={0}", TableID);
                        userTestSql = string.Format("DELETE FROM [BTestItem] WHERE BTestid={0}", UserTestid);
                        UserTestdb.ExecuteSQL(userTestSql);
                        userTestSql = string.Format("DELETE FROM [BTest] WHERE BTestID={0}",UserTestid);
                        break;
                    case "A3TEST":
                        sql = string.Format("DELETE FROM [A3TestItem] WHERE A3TestID={0}", TableID);
                        db.ExecuteSQL(sql, TKID);
                        sql = string.Format("DELETE FROM [A3Test] WHERE A3TestID={0}", TableID);
                        userTestSql = string.Format("DELETE FROM [A3TestItem] WHERE A3TestID={0}", UserTestid);
                        UserTestdb.ExecuteSQL(userTestSql);
                        userTestSql = string.Format("DELETE FROM [A3Test] WHERE A3TestID={0}", UserTestid);
                        break;
                }
                // This runs the bank-side delete prepared in the switch, which for BTEST and
                // A3TEST is the parent row.
                db.ExecuteSQL(sql,TKID);
                // The mirror delete is skipped when the switch set no statement.
                if (userTestSql != "")
                    UserTestdb.ExecuteSQL(userTestSql);
                //将相应的解释部分抓出，并删除Explain对应记录
                if (EplID > -1)
                {
                    // An EplID of -1 or less means no explanation is deleted for this question.
                    sql = "DELETE FROM [Explain] WHERE EplID=" + EplID;
                    db.ExecuteSQL(sql, TKID);
                    userTestSql = "DELETE FROM [Explain] WHERE EplID=" + UserEplid;
                    UserTestdb.ExecuteSQL(userTestSql);
                }


                //最终删除这条alltest记录
                sql = "DELETE FROM [AllTest] WHERE AllTestid=" + AllTestid;
                // The AllTest row goes last. The mirrored row is matched by OldAllTestid and TKID.
                db.ExecuteSQL(sql, TKID);
                //根据当前记录所在题库，从个人题库中找到对应的记录并删除
                userTestSql = "DELETE FROM [AllTest] WHERE OldAllTestid=" + AllTestid.ToString()+" and TKID="+TKID.ToString();
                UserTestdb.ExecuteSQL(userTestSql);
            }
        }
        //删除完这个科目下的试题后，删除这个科目下的章节
        sql = string.Format("DELETE FROM [Chapter] WHERE [Sbjid]='{0}'", Sbjid);
        // Once the questions are gone, the subject's chapters are deleted from both stores, and
        // then the subject itself.
        db.ExecuteSQL(sql, TKID);

        sql = string.Format("DELETE FROM [Chapter] WHERE [Sbjid]='{0}' and TKID={1}", Sbjid, TKID);
        UserTestdb.ExecuteSQL(sql);

        sql = string.Format("DELETE FROM [Subject] WHERE [Sbjid]='{0}'", Sbjid);
        db.ExecuteSQL(sql, TKID);

        sql = string.Format("DELETE FROM [Subject] WHERE [OldSbjid]='{0}' and TKID={1}", Sbjid, TKID);
        UserTestdb.ExecuteSQL(sql);
        // Only the last statement, the mirrored subject delete, is written to the operation log.
        prg.AddOperateLog(this.Page, "删除科目", sql);

        GridView1DataBind(TKID);

    }
    protected void GridView1_RowDataBound(object sender, GridViewRowEventArgs e)
    {
        int nPage = 1;
        if (Request.QueryString["page"] != null)
        {
            nPage = System.Convert.ToInt32(Request.QueryString["page"].ToString());
        }

        if (e.Row.RowType == DataControlRowType.DataRow)
        {
            Label lblNo;
            lblNo = (Label)e.Row.Cells[0].FindControl("lblNo");
            // Numbering continues across pages. For example, page 2 with row index 0 shows 21. The
            // factor 20 matches nRows in GridView1DataBind.
            lblNo.Text = Convert.ToString((nPage - 1) * 20 + e.Row.RowIndex + 1);
        }
        #region 改变颜色 ******
        if (e.Row.RowType == DataControlRowType.DataRow)
        {
            // The original background is saved in a page-wide script variable on hover and
            // restored on mouse-out.
            e.Row.Attributes.Add("onmouseover", "currentcolor=this.style.backgroundColor;this.style.backgroundColor='#99ffff'");
            e.Row.Attributes.Add("onmouseout", "this.style.backgroundColor=currentcolor;");
        }
        #endregion
    }
    protected void GridView1_RowCreated(object sender, GridViewRowEventArgs e)
    {
        // Hides the Sbjid column for every row, header included. The handlers still read its text
        // from cell 1.
        e.Row.Cells[1].Visible = false;
    }
}
