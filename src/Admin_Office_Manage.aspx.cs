/*
 * Lists, edits and exports the Office table. On every request, Page_Load checks the admin login
 * and points the dsOffice data source at the user database with the SQLite provider. When a grid
 * update fails, the error text goes to lblErr and the row stays in edit mode. The export writes a
 * header cell and then one office name per row into Office.xls in the site root, and hands that
 * file to prg.FileDownloadAndDelete.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using EvviTro;
using System.Data.SQLite;
using System.IO;
/// <summary>
/// 科室管理
/// </summary>
public partial class Admin_Office_Manage : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        Admin_CheckLogin.CheckLogin(this);
        dsOffice.ConnectionString = Userdb.GetConnectionString();
        dsOffice.ProviderName = "System.Data.SQLite";
        dsOffice.DataBind();
    }
    //刷新
    protected void grvOffice_RowUpdated(object sender, GridViewUpdatedEventArgs e)
    {
        if (e.Exception != null)
        {
            // The duplicate-name case is recognised by SQLite's unique-constraint message for
            // column Office.Office. Any other wording falls through to the raw message.
            if (e.Exception.Message.IndexOf("UNIQUE constraint failed: Office.Office") != -1)
            {
                lblErr.Text = "此科室名称已经存在，请修改为别的名称！";
            }
            else
            {
                lblErr.Text = e.Exception.Message;
            }
            // Marking the exception handled stops the grid from rethrowing it, and keeping edit
            // mode lets the user correct the name without retyping the row.
            e.ExceptionHandled = true;
            e.KeepInEditMode = true;
        }
        else
        {
            // A successful update clears any message left by an earlier failure.
            lblErr.Text = "";
        }
    }
    protected void btnRefresh_Click(object sender, EventArgs e)
    {
        // The redirect reloads the page from scratch, so the grid binds again to current data.
        Response.Redirect("Admin_Office_Manage.aspx");
    }
    //添加
    protected void btnAdd_Click(object sender, EventArgs e)
    {
        Response.Redirect("Admin_Office.aspx");
    }
    //导出Excel
    protected void btnExcel_Out_Click(object sender, EventArgs e)
    {
        //执行数据查询
        string sqlstr = "SELECT * FROM Office";

        DataTable objTable = Userdb.CreateDataTable(sqlstr);

        // Fill opens a closed connection itself and closes it again, so closing it before Fill
        // does not stop the query.
        SQLiteConnection conn = Userdb.CreateConnection();
        SQLiteDataAdapter q = new SQLiteDataAdapter(sqlstr, conn);
        conn.Close();

        DataSet set = new DataSet();
        // "Bulletin" is only the DataSet's table name; the rows are Office rows.
        q.Fill(set, "Bulletin");
        DataTable Bulletin = set.Tables["Bulletin"];

        //创建Excel文件
        Genersoft.Platform.Application.SmartExcel.SmartExcel sexcel = new Genersoft.Platform.Application.SmartExcel.SmartExcel();

        //目标文件
        string copyFile = "Office.xls";
        // The file has a fixed name and is recreated on each export.
        copyFile = Server.MapPath(copyFile);
        //创建文件
        sexcel.CreateFile(copyFile);
        //不打印出网格线
        sexcel.PrintGridLines = false;
        //设置页边距
        Genersoft.Platform.Application.SmartExcel.MarginTypes marginTypes = Genersoft.Platform.Application.SmartExcel.MarginTypes.xlsTopMargin;
        Genersoft.Platform.Application.SmartExcel.MarginTypes marginTypes1 = Genersoft.Platform.Application.SmartExcel.MarginTypes.xlsLeftMargin;
        Genersoft.Platform.Application.SmartExcel.MarginTypes marginTypes2 = Genersoft.Platform.Application.SmartExcel.MarginTypes.xlsRightMargin;
        Genersoft.Platform.Application.SmartExcel.MarginTypes marginTypes3 = Genersoft.Platform.Application.SmartExcel.MarginTypes.xlsBottomMargin;
        // The same 1.5 margin is applied to all four sides.
        double m = 1.5;
        sexcel.SetMargin(marginTypes, m);
        sexcel.SetMargin(marginTypes1, m);
        sexcel.SetMargin(marginTypes2, m);
        sexcel.SetMargin(marginTypes3, m);

        //变量
        Genersoft.Platform.Application.SmartExcel.ValueTypes valueTypes = Genersoft.Platform.Application.SmartExcel.ValueTypes.xlsText;
        Genersoft.Platform.Application.SmartExcel.CellFont cellFont = Genersoft.Platform.Application.SmartExcel.CellFont.xlsFont1;
        Genersoft.Platform.Application.SmartExcel.CellAlignment cellAlignment = Genersoft.Platform.Application.SmartExcel.CellAlignment.xlsLeftAlign;
        Genersoft.Platform.Application.SmartExcel.CellHiddenLocked cellHiddenLocked = Genersoft.Platform.Application.SmartExcel.CellHiddenLocked.xlsNormal;
        //行列值
        int rowIndex = 1;
        int colIndex = 1;
        //只需要一个子表
        int sheetIndex = 0;
        object oValue;
        //字段定义
        oValue = "科室";
        sexcel.WriteValue(valueTypes, cellFont, cellAlignment, cellHiddenLocked, rowIndex, colIndex, oValue, sheetIndex);
        //循环读出每一个记录，写入Excel
        if (Bulletin.Rows.Count > 0)
        {
            foreach (DataRow row in Bulletin.Rows)
            {
                //下一行
                rowIndex++;
                oValue = row["Office"].ToString();
                sexcel.WriteValue(valueTypes, cellFont, cellAlignment, cellHiddenLocked, rowIndex, colIndex, oValue, sheetIndex);
            }
        }
        //关闭文件
        sexcel.CloseFile();

        if (System.IO.File.Exists(copyFile))
        {
            //下载该文件即可
            prg.FileDownloadAndDelete(copyFile);
        }
    }
}
