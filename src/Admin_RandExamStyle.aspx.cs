/*
 * Lets a logged-in admin edit the question-type rows of one random exam in a grid. The exam ID
 * arrives in the query string on first load and is kept in ViewState, so BindGrid and the update
 * handler can reread it on every postback. The edit, cancel and update handlers each set the
 * grid's edit index and rebind. RowCreated hides the type column, and RowUpdating still reads that
 * column's text to build its update.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public partial class Admin_RandExamStyle : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        Admin_CheckLogin.CheckLogin(this);
        if (!IsPostBack)
        {
            if (Request.QueryString["RandExamLogID"] != null)
            {
                string RandExamLogID = Request.QueryString["RandExamLogID"].ToLower().Trim();
                this.ViewState["RandExamLogID"] = RandExamLogID;

                BindGrid();
            }
        }
    }
    /// <summary>
    /// Rebinds from the database each time, keyed on RandExamRangeID so RowUpdating can get the
    /// edited row's ID through DataKeys.
    /// </summary>
    private void BindGrid()
    {
        int RandExamLogID = int.Parse(this.ViewState["RandExamLogID"].ToString());
        string strSQL = string.Format("SELECT DISTINCT Style,Type, RandExamRangeID, Explain, Score,Sortid FROM RandExamRange WHERE RandExamLogID={0} ORDER BY Sortid",RandExamLogID);
        DataTable t1 = EvviTro.Userdb.CreateDataTable(strSQL);
        this.grvStyle.DataSource = t1;
        this.grvStyle.DataKeyNames = new string[] { "RandExamRangeID" };
        this.grvStyle.DataBind();
    }
    protected void grvStyle_RowUpdating(object sender, GridViewUpdateEventArgs e)
    {
        int RandExamLogID = int.Parse(this.ViewState["RandExamLogID"].ToString());
        int RandExamRangeID = System.Convert.ToInt32(grvStyle.DataKeys[e.RowIndex].Values[0].ToString());
        string strStyle, strIDs, type;
        double dobScore,dobSortid;

        GridViewRow row;
        TextBox txtStyle, txtScore, txtSortid, txtExplain;

        //读取选择项
        try
        {
            row = grvStyle.Rows[e.RowIndex];
            txtStyle = (TextBox)row.Cells[1].Controls[0];
            txtScore = (TextBox)row.Cells[2].Controls[0];
            txtSortid = (TextBox)row.Cells[3].Controls[0];
            txtExplain = (TextBox)row.Cells[5].Controls[0];

            // Cell 6 holds the row's type; it is the column hidden by RowCreated.
            type = row.Cells[6].Text;

            // A parse failure on score or sort order lands in the catch below, and a score of 0 or
            // less is rejected separately.
            dobScore = System.Convert.ToDouble(txtScore.Text.Trim());
            if (dobScore <= 0)
            {
                EvviTro.prg.ShowMSG(this.Page, "请输入大于0的值！");
                return;
            }
            strStyle = txtStyle.Text.ToString();
            strIDs = txtExplain.Text.ToString();
            dobSortid = System.Convert.ToDouble(txtSortid.Text.Trim());
        }
        catch (Exception)
        {
            this.Page.RegisterStartupScript("", "<SCRIPT>alert('请正确填写分数！')</SCRIPT>");
            return;
        }

        strStyle = strStyle.Replace("'", "''");
        strIDs = strIDs.Replace("'", "''");
        type = type.Replace("'", "''");

        //SQL更新
        string strSQL = "UPDATE RandExamRange SET Score={0},Style='{1}',Explain='{2}',Sortid={3} WHERE RandExamLogID={4} AND ((Style='{5}' AND Type='{6}') OR RandExamRangeID={7})";
        // Besides the edited row, found by RandExamRangeID, the OR clause also updates every row
        // of the same exam whose Style already equals the newly entered name and whose Type equals
        // this row's type. Those rows get the same score, explain text and sort order; the new
        // style name fills both {1} and {5}.
        strSQL = string.Format(strSQL, dobScore, strStyle, strIDs,dobSortid, RandExamLogID, strStyle, type, RandExamRangeID);
        EvviTro.Userdb.ExecuteSQL(strSQL);
        EvviTro.prg.AddOperateLog(Page, "修改随机试卷的题型，试卷ID：" + RandExamLogID.ToString(), strSQL);

        // Leaving edit mode before rebinding shows the saved values as a normal row.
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
    protected void grvStyle_RowCreated(object sender, GridViewRowEventArgs e)
    {
        if (e.Row.RowType == DataControlRowType.DataRow || e.Row.RowType == DataControlRowType.Header)
        {
            e.Row.Cells[6].Visible = false;
        }
    }
    protected void grvStyle_RowDataBound(object sender, GridViewRowEventArgs e)
    {
        if (e.Row.RowType == DataControlRowType.DataRow)
        {
            // Alternate rows in edit mode carry both the Edit and Alternate flags, so comparing
            // with Edit alone would skip every second row; only the editing row's explain box is
            // widened.
            if (e.Row.RowState == DataControlRowState.Edit || e.Row.RowState == (DataControlRowState.Edit | DataControlRowState.Alternate))
            {
                foreach (Control c in e.Row.Cells[5].Controls)
                {
                    if (c is TextBox)
                    {
                        ((TextBox)c).Width = 800;
                    }
                }
            }
        }
    }
}
