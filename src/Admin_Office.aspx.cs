/*
 * Adds departments (科室) to the Office table of the SQLite database. They come either one at a time
 * from a typed name and sort number, or in bulk from an uploaded .xls workbook. The bulk path
 * saves the upload beside the page and reads the first listed sheet through Jet OLE DB into a
 * DataSet. It then walks the rows: CheckExcelHeaderName pulls each department value, and
 * InsertOffice inserts it on one shared SQLite connection, appending any failure to a message
 * string. The transaction is committed only when every row succeeded, and the saved workbook is
 * deleted afterward.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Web;
using System.Web.Profile;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SQLite;
using EvviTro;

public class Admin_Office : System.Web.UI.Page
{
    protected System.Web.UI.HtmlControls.HtmlHead Head1;
    protected System.Web.UI.WebControls.TextBox tbxOffice;
    protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator1;
    protected System.Web.UI.WebControls.TextBox tbxSortID;
    protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator2;
    protected System.Web.UI.WebControls.RangeValidator RangeValidator1;
    protected System.Web.UI.WebControls.Button btnOK;
    protected System.Web.UI.HtmlControls.HtmlInputFile fileup;
    protected System.Web.UI.WebControls.Button btnExcel_In;
    protected System.Web.UI.HtmlControls.HtmlForm form1;

    protected DefaultProfile Profile
    {
        get
        {
            return (DefaultProfile)Context.Profile;
        }
    }

    protected ASP.global_asax ApplicationInstance
    {
        get
        {
            return (ASP.global_asax)Context.ApplicationInstance;
        }
    }

    /// <summary>
    /// Runs on every request, postbacks included, and Load precedes the button click handlers in
    /// the page lifecycle, so the login check comes before any insert.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        Admin_CheckLogin.CheckLogin(this);

    }

    /// <summary>
    /// Builds the INSERT by string formatting. Doubling each apostrophe keeps a name like O'Neil
    /// one SQL literal ('O''Neil'). On success the form resets to an empty name and sort number 0.
    /// A unique-constraint failure on Office.Office becomes a duplicate message, and any other
    /// error propagates.
    /// </summary>
    protected void btnOK_Click(object sender, EventArgs e)
    {
        string Office = tbxOffice.Text.Trim();
        // int.Parse throws on non-numeric text, and because this line sits outside the try, that
        // exception leaves the handler unhandled.
        int SortID = int.Parse(tbxSortID.Text);

        string sql = "INSERT INTO Office (Office,SortID) VALUES ('{0}',{1})";
        sql = string.Format(sql, Office.Replace("'", "''"), SortID);

        try
        {
            Userdb.ExecuteSQL(sql);
            //写日志
            prg.AddOperateLog(this.Page, "添加科室", sql);
            tbxOffice.Text = "";
            tbxSortID.Text = "0";
            prg.ShowMSG(this.Page, "添加成功！");
        }
        catch (Exception ex)
        {
            if (ex.Message.IndexOf("UNIQUE constraint failed: Office.Office") != -1)
            {
                prg.ShowMSG(this.Page, string.Format("科室表中已经存在：{0}，请不要重复添加！", Office));
                return;
            }
            else
                throw ex;
        }
    }

    protected void btnExcel_In_Click(object sender, EventArgs e)
    {
        //定义文件的路径；
        string viewfilepath = fileup.PostedFile.FileName;
        // An empty client file name means no file was chosen; returning here skips the finally, so
        // there is no saved file to delete.
        if (viewfilepath == "")
        {
            prg.ShowMSG(this.Page, "请选择文件或输入文件名！");
            return;
        }
        try
        {
            //定义文件的完全限制名
            viewfilepath = Server.MapPath("") + "/Office.xls";
            //将指定的文件保存到服务器指定的文件里；          
            fileup.PostedFile.SaveAs(viewfilepath);
            //判断文件是否存在；
            if (!System.IO.File.Exists(viewfilepath))
            {
                prg.ShowMSG(this.Page, "文件不存在！");
                return;
            }
            //文件存在则以 OleDb方式 连接；
            //连接Excel本身的文档类型，扩展名用xls还有有的改用 Excel 8.0 还有试成 Excel 5.0 等等多种；　
            string mdbstr = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + viewfilepath + ";" + "Extended Properties=Excel 8.0;";
            OleDbConnection conn = new OleDbConnection(mdbstr);
            conn.Open();

            // Each row of the Tables schema describes one sheet or named range, and column index 2
            // is TABLE_NAME; only the first row listed is used.
            DataTable sheetNames = conn.GetOleDbSchemaTable(OleDbSchemaGuid.Tables, null);

            ////获取到sheet1的名称；
            string sheetName = sheetNames.Rows[0][2].ToString().Trim();

            //获取第一个sheet的名称后用查询语句查询.然后通过OleDbDataAdapter调用fill方法填充到一个dataset(数据集)中。   
            OleDbDataAdapter da = new OleDbDataAdapter("select * from [" + sheetName + "]", conn);

            // Fill opens the closed connection itself for the query and closes it again afterward.
            conn.Close();

            DataSet ds = new DataSet();
            //用da的填充方法将）Excle中的数据填充到内存表Table[0]中；
            da.Fill(ds);

            // A sheet with no data rows ends the import with no message, though the outer finally
            // still deletes the file.
            if (ds.Tables[0].Rows.Count > 0)
            {
                string Office;

                bool succeed = true;

                string promat = "";

                SQLiteConnection con = Userdb.CreateConnection();
                con.Open();
                // All rows share this transaction, so one failing row keeps every other row from
                // being committed.
                SQLiteTransaction tran = con.BeginTransaction();
                try
                {
                    bool Exec = true;
                    // Every row is attempted even after a failure, so promat collects all bad rows
                    // in one report.
                    for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                    {
                        DataRow dr = ds.Tables[0].Rows[i];
                        bool checkHeader = CheckExcelHeaderName(dr, out Office);
                        if (!checkHeader)
                        {
                            // A missing department column has already shown its message; leaving
                            // here commits nothing, while the finally blocks still close the
                            // connection and delete the file.
                            return;
                        }

                        // i + 2 turns the zero-based data index into the spreadsheet row number,
                        // with row 1 being the header: i = 0 is reported as row 2.
                        Exec = InsertOffice(con, Office, ref promat, i + 2);
                        if (!Exec)
                        {
                            // succeed only ever goes from true to false, so a single failed row
                            // fails the whole import.
                            succeed = Exec;
                        }
                    }
                    if (succeed)
                    {
                        tran.Commit();
                        prg.AddOperateLog(this.Page, "Excel导入科室，文件：" + viewfilepath, "");
                    }
                }
                catch (Exception exx)
                {
                    // An unexpected exception rolls back the rows inserted so far and passes on to
                    // the outer catch.
                    tran.Rollback();
                    throw exx;
                }
                finally
                {
                    con.Close();
                }
                if (succeed)
                {
                    prg.ShowMSG(this.Page, "导入成功！共 " + ds.Tables[0].Rows.Count + " 条数据。");
                }
                else
                {
                    prg.ShowMSG(this.Page, "导入失败！\\n" + promat);
                }
            }
        }
        catch (Exception ex)
        {
            // The message is shown and the exception rethrown, so the request still ends in an
            // error after the finally removes the file.
            prg.ShowMSG(this.Page, "Excel文件格式不正确或Excel文件占用，并且文件不能在桌面，请检查！");
            throw ex;
        }
        finally
        {
            // Runs after success, failure or an early return inside the try, so the fixed-name
            // Office.xls is removed each time.
            System.IO.File.Delete(viewfilepath);
        }
    }

    /// <summary>
    /// Reads the column headed 科室 from one row. Indexing a DataRow by a missing column name throws,
    /// and that is turned into a shown message and a false result. Apostrophes are stripped rather
    /// than doubled, so the value InsertOffice embeds in its SQL contains none.
    /// </summary>
    private bool CheckExcelHeaderName(DataRow dr, out string Office)
    {
        bool succeed = true;
        string promat = "";
        Office = "";

        try
        {
            Office = dr["科室"].ToString().Replace("'", "");
        }
        catch
        { promat += "Excel文件设置不正确，没有“科室”列。请查证！\\n"; succeed = false; }


        if (!succeed)
        {
            prg.ShowMSG(this.Page, promat);
        }
        return succeed;

    }

    /// <summary>
    /// Inserts one department with SortID fixed at 0 and reports the outcome as a bool. On failure
    /// it appends a reason tagged with the spreadsheet row to promat instead of throwing. An empty
    /// name is rejected before any SQL runs, a unique-constraint violation gets a duplicate
    /// message, and any other database error contributes its own text.
    /// </summary>
    private bool InsertOffice(SQLiteConnection con, string Office, ref string promat, int rowIndex)
    {
        if (Office == "")
        {
            promat += "第 " + rowIndex + " 行数据  原因：科室为空，请检查是否有值，若本列有文本和数字混合，请把整列设为文本格式";
            return false;
        }

        string sql = string.Format("INSERT INTO [Office](Office, SortID) VALUES('{0}',{1})", Office, 0);

        SQLiteCommand cmd = new SQLiteCommand(sql, con);
        try
        {
            cmd.ExecuteNonQuery();
        }
        catch (Exception exx)
        {
            if (exx.Message.IndexOf("UNIQUE constraint failed: Office.Office") >= 0)
            {
                promat += "  第 " + rowIndex + " 行数据  原因：科室不能重复，数据库中已经有相同的科室\\n";
                return false;
            }
            promat += "  第 " + rowIndex + " 行数据  原因：" + exx.Message + "\\n";
            return false;
        }
        return true;
    }
}
