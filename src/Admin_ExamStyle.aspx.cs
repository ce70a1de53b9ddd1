/*
 * Lets a logged-in administrator edit the question-type (Style) rows of one exam in a GridView,
 * and keeps the exam's total score in step with them. The exam ID comes once from the query string
 * and is kept in ViewState, and every later postback handler reads it from there. A save writes
 * the Style row, recalculates the exam total into ExamLog.Score, logs the change and rebinds. The
 * edit, cancel and update handlers all end by setting EditIndex and then calling BindGrid, so the
 * grid always redraws in the new mode.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using EvviTro;

public partial class Admin_ExamStyle : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        //先检查管理员是否登录
        Admin_CheckLogin.CheckLogin(this.Page);

        if (!Page.IsPostBack)
        {
            // Without ExamLogID nothing is stored or bound, and the handlers below all read the ID
            // from ViewState, so they depend on this branch having run on the first request.
            if (Request.QueryString["ExamLogID"] != null)
            {
                string ExamLogID = Request.QueryString["ExamLogID"].ToLower().Trim();
                ViewState["ExamLogID"] = ExamLogID;
                BindGrid();
            }
        }
    }

    /// <summary>
    /// 更新表 ExamLog 的 Score 字段
    /// </summary>
    /// <param name="ExamLogID"></param>
    private void UpdateExamScore(int ExamLogID)
    {
        int TestNum = 0;
        double AllTestScore = 0;
        // Fills TestNum and AllTestScore for this exam through out parameters; the UPDATE below
        // stores AllTestScore as the exam's Score.
        prg.GetTestNumAndScoreForExamLogTestdb(out TestNum, out AllTestScore, ExamLogID);

        string sql;
        sql = "UPDATE ExamLog SET Score={0} WHERE ExamLogID={1}";
        sql = string.Format(sql, AllTestScore, ExamLogID);
        Userdb.ExecuteSQL(sql);
    }

    private void BindGrid()
    {
        // ViewState holds the ID as the trimmed, lower-cased query-string text, so it is parsed
        // back to an int here.
        int ExamLogID = int.Parse(ViewState["ExamLogID"].ToString());

        string sql;
        sql = "SELECT StyleID, Style, Explain, Score, Sortid FROM Style ORDER BY Sortid";
        // Style rows are read through an ExamLogTestdb built for this exam with -1 as the first
        // argument, and the connection is closed as soon as the table is filled.
        ExamLogTestdb db = new ExamLogTestdb(-1, ExamLogID);
        DataTable myTable = db.CreateDataTable(sql);
        db.CloseConnection();

        grvStyle.DataSource = myTable;
        // StyleID is the data key so RowUpdating can get the row's ID from the row index without a
        // visible ID column.
        grvStyle.DataKeyNames = new string[] { "StyleID" };
        grvStyle.DataBind();
    }

    protected void grvStyle_RowUpdating(object sender, GridViewUpdateEventArgs e)
    {
        int ExamLogID = int.Parse(ViewState["ExamLogID"].ToString());
        int StyleID = Convert.ToInt32(grvStyle.DataKeys[e.RowIndex].Values[0].ToString());

        double Score;                       //分数
        string Style;                       //名称
        string Explain;                     //解释
        double Sortid;                             //排序字段    

        try
        {
            GridViewRow gr = grvStyle.Rows[e.RowIndex];    //要修改的行对象
            // Cell indexes 1, 2, 3 and 5 must match the grid's column order; in edit mode each
            // bound cell's first control is its TextBox.
            TextBox txtStyle = (TextBox)gr.Cells[1].Controls[0]; //Style
            TextBox txtScore = (TextBox)gr.Cells[2].Controls[0]; //Score
            TextBox txtSortid = (TextBox)gr.Cells[3].Controls[0]; //Sortid
            TextBox txtExplain = (TextBox)gr.Cells[5].Controls[0]; //Explain

            string strID = txtScore.ID;
            Score = Convert.ToDouble(txtScore.Text.Trim());
            // Zero and negative scores are refused with a message and nothing is written.
            if (Score <= 0)
            {
                prg.ShowMSG(this.Page, "请输入大于0的值！");
                return;
            }
            Style = txtStyle.Text.ToString();
            Explain = txtExplain.Text.ToString();
            Sortid = Convert.ToDouble(txtSortid.Text.Trim());
        }
        catch (Exception)
        {
            // Any cast or number-parse failure in the block above ends here; the alert asks for a
            // correctly entered score and no update is made.
            this.Page.RegisterStartupScript("", "<SCRIPT>alert('请正确填写分数！')</SCRIPT>");
            return;
        }

        string sql;
        sql = "UPDATE Style SET Score={0},Style='{1}',Explain='{2}',Sortid={3} WHERE StyleID={4}";
        // Single quotes in the text fields are doubled so they stay inside the SQL string
        // literals, e.g. it's becomes it''s.
        sql = string.Format(sql, Score, Style.Replace("'", "''"), Explain.Replace("'", "''"), Sortid, StyleID);

        ExamLogTestdb db = new ExamLogTestdb(-1, ExamLogID);
        db.ExecuteSQL(sql);
        db.CloseConnection();

        // Runs only after the Style row is written, so the recalculated exam total takes in the
        // new score.
        UpdateExamScore(ExamLogID);

        prg.AddOperateLog(this.Page, "题型设置，试卷ID：" + ExamLogID.ToString(), sql);

        grvStyle.EditIndex = -1;
        BindGrid();
    }

    protected void grvStyle_RowEditing(object sender, GridViewEditEventArgs e)
    {
        grvStyle.EditIndex = e.NewEditIndex;
        BindGrid();
    }

    protected void grvStyle_RowCancelingEdit(object sender, GridViewCancelEditEventArgs e)
    {
        grvStyle.EditIndex = -1;
        BindGrid();
    }

    protected void grvStyle_RowDataBound(object sender, GridViewRowEventArgs e)
    {
        if (e.Row.RowType == DataControlRowType.DataRow)
        {
            // On alternating rows the state is the combined flag Alternate|Edit, which does not
            // equal Edit, so both values are tested; e.g. the second data row in edit mode has
            // Alternate|Edit.
            if ((e.Row.RowState == DataControlRowState.Edit) ||
                 (e.Row.RowState == (DataControlRowState.Alternate | DataControlRowState.Edit)))
            {
                foreach (Control ctrl in e.Row.Cells[5].Controls)
                {
                    if (ctrl is TextBox)
                    {
                        TextBox tb = (TextBox)ctrl;
                        // Widens the Explain editor in cell 5 to 800 pixels so long explanations
                        // fit on one line.
                        tb.Width = 800;
                    }
                }
            }
        }
    }
}
