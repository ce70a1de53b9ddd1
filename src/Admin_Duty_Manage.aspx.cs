/*
 * Lists, edits and exports the Duty table of job titles. Page_Load checks the admin login and
 * points the dsDuty data source at the SQLite user database on every request. Failed grid row
 * updates are caught in grvDuty_RowUpdated and shown in lblErr instead of surfacing as page
 * errors. The export reads every Duty row and writes the Duty column to a spreadsheet file mapped
 * next to the page. It then sends that file to the browser and deletes it.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using Genersoft.Platform.Application.SmartExcel;
using System.IO;
using System.Data.SQLite;


public partial class Admin_Duty_Manage : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        Admin_CheckLogin.CheckLogin(this);
        // Connection string and provider are set on every request, postbacks included, because
        // grid updates run through this same data source.
        dsDuty.ConnectionString = EvviTro.Userdb.GetConnectionString();
        dsDuty.ProviderName = "System.Data.SQLite";
        dsDuty.DataBind();
    }

    protected void grvDuty_RowUpdated(object sender, GridViewUpdatedEventArgs e)
    {
        if (e.Exception != null)
        {
            // A duplicate title is recognised by the SQLite UNIQUE constraint message for
            // Duty.Duty and replaced with a message saying the title already exists. Any other
            // error shows its raw message.
            if (e.Exception.Message.IndexOf("UNIQUE constraint failed: Duty.Duty") != -1)
            {
                this.lblErr.Text = "此职称名称已经存在，请修改为别的名称！";
            }
            else
            {
                this.lblErr.Text = e.Exception.Message;   
            }
            
            // Marking the exception handled stops it from becoming a page error. Keeping edit mode
            // leaves the typed values in the row so they can be corrected.
            e.ExceptionHandled = true;
            e.KeepInEditMode = true;
            return;
            
        }
        // A successful update clears any earlier error text.
        this.lblErr.Text = "";


    }
    protected void btnRefresh_Click(object sender, EventArgs e)
    {
        Response.Redirect("Admin_Duty_Manage.aspx");
    }
    protected void btnAdd_Click(object sender, EventArgs e)
    {
        Response.Redirect("Admin_Duty.aspx");
    }

    protected void btnExcel_Out_Click(object sender, EventArgs e)
    {
        String sQuery = "SELECT * FROM Duty";
        DataTable dtUser = EvviTro.Userdb.CreateDataTable(sQuery);

        // The connection is closed before Fill runs. A data adapter opens a closed connection
        // itself for the fill and closes it again afterwards.
        SQLiteConnection Conn = EvviTro.Userdb.CreateConnection();
        SQLiteDataAdapter ad = new SQLiteDataAdapter(sQuery, Conn);
        Conn.Close();
        DataSet ds = new DataSet();
        ad.Fill(ds, "Bulletin");
        DataTable dt = ds.Tables["Bulletin"];
        SmartExcel xls = new SmartExcel();

        String sFileName = "Duty.xls";
        sFileName = Server.MapPath(sFileName);
        xls.CreateFile(sFileName);

        xls.PrintGridLines = false;

        //设置打印边框
        MarginTypes t = MarginTypes.Top;
        MarginTypes l = MarginTypes.Left;
        MarginTypes r = MarginTypes.Right;
        MarginTypes b = MarginTypes.Bottom;
        double dMargin = 1.5;
        xls.SetMargin(t, dMargin);
        xls.SetMargin(l, dMargin);
        xls.SetMargin(r, dMargin);
        xls.SetMargin(b, dMargin);

        ValueTypes vtStyle = ValueTypes.Text;
        CellFont cFont = CellFont.TextFont25;
        CellAlignment cAlignment = CellAlignment.Centered;
        CellHiddenLocked chLocked = CellHiddenLocked.NotHidden;

        // Row 1 holds the job title header. Each Duty row then goes one row lower in column 1 of
        // the first sheet, so three titles fill rows 2 to 4.
        int iTempRow = 1;
        int iTempCol = 1;
        int iTempSheet = 0;
        Object oValue;
        oValue = "职称";
        xls.WriteValue(vtStyle, cFont, cAlignment, chLocked, iTempRow, iTempCol, oValue, iTempSheet);
        if (dt.Rows.Count > 0)
        {
            foreach (DataRow dr in dt.Rows)
            {

                iTempRow = iTempRow + 1;

                oValue = dr["Duty"].ToString();
                xls.WriteValue(vtStyle, cFont, cAlignment, chLocked, iTempRow, iTempCol, oValue, iTempSheet);

            }

        }
        xls.CloseFile();

        // The file is handed to the browser first and then removed. Resetting its attributes
        // before the delete lets it be removed even if it was marked read-only.
        if (File.Exists(sFileName))
        {
            EvviTro.prg.FileDownloadAndDelete(sFileName);
            File.SetAttributes(sFileName, FileAttributes.Normal);
            File.Delete(sFileName);
        }
    }
}
