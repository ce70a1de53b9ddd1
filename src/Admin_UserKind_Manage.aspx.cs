/*
 * Backs the user-kind admin page, where a SqlDataSource over the user database drives a grid and
 * an insert form, plus an Excel export. Page_Load points the data source at the SQLite connection
 * on every request, before any grid operation runs. Update failures are shown in lblErr, and an
 * insert failure raises an alert. The export writes an .xls file under the site root and hands its
 * path to FileDownloadAndDelete.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Genersoft.Platform.Application.SmartExcel;
using System.IO;
using System.Data.SQLite;

public partial class Admin_UserKind_Manage : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        Admin_CheckLogin.CheckLogin(this);
        this.dsUserKind.ConnectionString = EvviTro.Userdb.GetConnectionString();
        this.dsUserKind.ProviderName = "System.Data.SQLite";
        this.dsUserKind.DataBind();
    }
    protected void dsUserKind_Inserted(object sender, SqlDataSourceStatusEventArgs e)
    {
        if (e.Exception != null)
        {
            // Any insert exception is shown as a missing kind name, whatever its actual cause.
            this.Page.RegisterStartupScript("", "<SCRIPT>alert('请填写用户类别！')</SCRIPT>");
        }
    }
    protected void btnRefresh_Click(object sender, EventArgs e)
    {
        this.Response.Redirect("Admin_UserKind_Manage.aspx");
    }
    protected void btnAdd_Click(object sender, EventArgs e)
    {
        this.Response.Redirect("Admin_UserKind.aspx");
    }
    protected void grvUserKind_RowUpdated(object sender, GridViewUpdatedEventArgs e)
    {
        if (e.Exception != null)
        {
            // SQLite reports unique violations as "UNIQUE constraint failed: table.column", so a
            // match here means another row already has this UserKind.
            if (e.Exception.Message.IndexOf("UNIQUE constraint failed: UserKind.UserKind") != -1)
            {
                this.lblErr.Text = "此用户类别已经存在，请修改为别的名称！";
            }
            else
            {
                this.lblErr.Text = e.Exception.Message;
            }
            // Marking the exception handled suppresses the error page, and keeping edit mode
            // leaves the user's input in place for correction.
            e.ExceptionHandled = true;
            e.KeepInEditMode = true;
        }
        else
        {
            this.lblErr.Text = "";
        }
    }

    /// <summary>
    /// 导出用户类别到Excel
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void btnExcel_Out_Click(object sender, EventArgs e)
    {
        string strSQL = "SELECT * FROM UserKind";
        EvviTro.Userdb.CreateDataTable(strSQL);
        SQLiteConnection myCn = EvviTro.Userdb.CreateConnection();
        // The adapter opens the closed connection itself during Fill and closes it again
        // afterwards.
        SQLiteDataAdapter myCommand = new SQLiteDataAdapter(strSQL, myCn);
        myCn.Close();
        DataSet myDataSet = new DataSet();
        myCommand.Fill(myDataSet, "Bulletin");
        DataTable dt = myDataSet.Tables["Bulletin"];

        SmartExcel x = new SmartExcel();
        string xlPath = "UserKind.xls";
        xlPath = Server.MapPath(xlPath);
        x.CreateFile(xlPath);
        x.PrintGridLines = false;
        x.SetMargin(MarginTypes.xlsTopMargin, 1.5);
        x.SetMargin(MarginTypes.xlsLeftMargin, 1.5);
        x.SetMargin(MarginTypes.xlsRightMargin, 1.5);
        x.SetMargin(MarginTypes.xlsBottomMargin, 1.5);

        ValueTypes Styles = ValueTypes.xlsText;
        CellFont mFont = CellFont.xlsFont1;
        CellAlignment mAlignment = CellAlignment.xlsLeftAlign;
        CellHiddenLocked mHiddenLocked = 0;
        int row = 1;
        int col = 1;
        int initialrow = 0;
		object tmpText = "用户类别";
        // Row 1 holds the header, and each user kind follows on its own row in column 1; for
        // example, three kinds fill rows 2 to 4.
        x.WriteValue(Styles, mFont, mAlignment, mHiddenLocked, row, col, tmpText, initialrow);

        if (dt.Rows.Count > 0)
        {
            foreach (DataRow dr in dt.Rows)
            {
                row++;
                tmpText = dr["UserKind"].ToString();
                x.WriteValue(Styles, mFont, mAlignment, mHiddenLocked, row, col, tmpText, initialrow);
            }
        }

        x.CloseFile();

        //向客户端提供Excel文件，用户提出下载请求
        if (File.Exists(xlPath))
        {
            // The file is sent only when it was actually created.
            EvviTro.prg.FileDownloadAndDelete(xlPath);
        }
    }
}
