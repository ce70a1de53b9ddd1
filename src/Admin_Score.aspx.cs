/*
 * Lets an administrator edit the score, name and explanation of each question style for the
 * question bank picked by the TKID query value. The first load reads the bank name, stores TKID in
 * ViewState and binds the grid. Every later postback reads TKID back from ViewState, so BindGrid
 * and the row handlers rely on that first load. The edit, cancel and update handlers set EditIndex
 * and rebind by hand.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public partial class Admin_Score : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        Admin_CheckLogin.CheckLogin(this);
        if (!base.IsPostBack && (base.Request.QueryString["TKID"] != null))
        {
            int iTKID = Convert.ToInt32(base.Request.QueryString["TKID"].ToString());
            // Convert.ToInt32 throws on a non-numeric TKID, and Rows[0] throws when no TK row
            // matches.
            string query = "SELECT TKName FROM TK WHERE TKID=" + iTKID.ToString().Trim();
            DataTable dt = EvviTro.Userdb.CreateDataTable(query);
            this.lblTKName.Text = dt.Rows[0]["TKName"].ToString().Trim();
            base.ViewState["TKID"] = iTKID;
            this.BindGrid();
        }
    }

    private void BindGrid()
    {
        int TKID = int.Parse(base.ViewState["TKID"].ToString());
        string strSQL = "SELECT StyleID, Style, Explain, Score FROM Style ORDER BY Sortid";
        // TKID is passed along with the query, but the Style query itself has no WHERE filter.
        DataTable dt = EvviTro.db.CreateDataTable(strSQL, TKID);
        this.grvStyle.DataSource = dt;
        this.grvStyle.DataKeyNames = new string[] { "StyleID" };
        this.grvStyle.DataBind();
    }

    protected void grvStyle_RowUpdating(object sender, GridViewUpdateEventArgs e)
    {
        int TKID = int.Parse(base.ViewState["TKID"].ToString());
        int StyleID = Convert.ToInt32(this.grvStyle.DataKeys[e.RowIndex].Values[0].ToString());
        double Score;
        string FAK_FAQ;
        string FAK_Explain;
        try
        {
            GridViewRow dr = this.grvStyle.Rows[e.RowIndex];
            // Cells 1, 2 and 4 hold the edit boxes for style name, score and explanation; cell 3
            // is not read.
            TextBox txtInput1 = (TextBox)dr.Cells[1].Controls[0];
            TextBox txtInput2 = (TextBox)dr.Cells[2].Controls[0];
            TextBox txtInput3 = (TextBox)dr.Cells[4].Controls[0];
            // Text that is not a number throws here and falls into the catch below, which shows an
            // alert and skips the update.
            Score = Convert.ToDouble(txtInput2.Text.Trim());
            // Zero or a negative value such as "0" or "-1" is rejected with a message, while "2.5"
            // passes.
            if (Score <= 0.0)
            {
                EvviTro.prg.ShowMSG(this.Page, "请输入大于0的值！");
                return;
            }
            FAK_FAQ = txtInput1.Text.ToString();
            FAK_Explain = txtInput3.Text.ToString();
        }
        catch (Exception )
        {
            base.Page.RegisterStartupScript("", "<SCRIPT>alert('请正确填写分数！')</SCRIPT>");
            return;
        }

        string strSQL = "UPDATE Style SET Score={0},Style='{2}',Explain='{3}' WHERE StyleID={1}";
        // The placeholders are out of order, with {1} being StyleID in the WHERE clause. Single
        // quotes in the text are doubled, so it's becomes it''s inside the literal.
        strSQL = string.Format(strSQL, new object[] { Score, StyleID, FAK_FAQ.Replace("'", "''"), FAK_Explain.Replace("'", "''") });
        EvviTro.db.ExecuteSQL(strSQL, TKID);
        EvviTro.prg.AddOperateLog(this.Page, "修改题库的题型分数，题库名：" + this.lblTKName.Text + "；题型：" + FAK_FAQ, strSQL);

        // Leaving edit mode before rebinding shows the saved row as read-only again.
        this.grvStyle.EditIndex = -1;
        this.BindGrid();
    }

    protected void grvStyle_RowEditing(object sender, GridViewEditEventArgs e)
    {
        this.grvStyle.EditIndex = e.NewEditIndex;
        this.BindGrid();
    }

    protected void grvStyle_RowCancelingEdit(object sender, GridViewCancelEditEventArgs e)
    {
        this.grvStyle.EditIndex = -1;
        this.BindGrid();
    }
}
