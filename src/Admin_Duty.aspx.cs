/*
 * Code-behind for an admin page that adds rows to the SQLite Duty table, either one at a time from
 * two text boxes or in bulk from an uploaded Excel sheet. The bulk path saves the upload as
 * Duty.xls beside the page and reads its first sheet through the Jet OLE DB provider. It then
 * inserts each row through InsertDuty inside one transaction, which is committed only when every
 * row succeeded. Row failures are gathered into one message and shown together. Both paths
 * recognise a UNIQUE violation on Duty.Duty and report it as a duplicate instead of throwing.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using EvviTro;
using System.Data.OleDb;
using System.Data.SQLite;
using System.Data.Common;


public partial class Admin_Duty : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        Admin_CheckLogin.CheckLogin(this);
    }
    protected void btnOK_Click(object sender, EventArgs e)
    {
        string Duty = tbxDuty.Text.Trim();
        int SortID = int.Parse(tbxSortID.Text);

        // Parameters keep the typed text out of the SQL; only the log entry below formats the
        // values into a string.
        string sql = "INSERT INTO Duty (Duty,SortID) VALUES (@Duty,@SortID)";
        try
        {
            SQLiteConnection cn = Userdb.CreateConnection();
            cn.Open();
            try
            {
                SQLiteCommand com = new SQLiteCommand(sql, cn);
                com.Parameters.AddWithValue("@Duty", Duty);
                com.Parameters.AddWithValue("@SortID", SortID);
                com.ExecuteNonQuery();
            }
            finally
            {
                // Closing in finally releases the connection even when the insert throws, before
                // the outer catch inspects the error.
                cn.Close();
            }
            prg.AddOperateLog(this.Page, "添加职称", string.Format("INSERT INTO Duty (Duty,SortID) VALUES ('{0}',{1})", Duty, SortID));
            tbxDuty.Text = "";
            tbxSortID.Text = "0";
            EvviTro.prg.ShowMSG(this.Page, "添加成功！");
        }
        catch (Exception ee)
        {
            // A duplicate is recognised by the SQLite error text, so it gets a message; any other
            // error is rethrown.
            if (ee.Message.IndexOf("UNIQUE constraint failed: Duty.Duty") != -1)
            {
                EvviTro.prg.ShowMSG(this.Page, string.Format("职称表中已经存在：{0}，请不要重复添加！", Duty));
            }
            else
                throw ee;
        }
    }
    protected void btnAdd_Click(object sender, EventArgs e)
    {
        //判断文件名是否为空
        string sfile = fileup.PostedFile.FileName;
        // This check sits before the try, so the finally that deletes the saved file does not run
        // for this return.
        if (sfile == "")
        {
            EvviTro.prg.ShowMSG(this.Page, "请选择文件或输入文件名！");
            return;
        }

        try
        {
            //判断上传的文件是否存在    
            sfile = Server.MapPath("") + "/Duty.xls";
            //保存上传的文件
            fileup.PostedFile.SaveAs(sfile);
            if (!File.Exists(sfile))
            {
                EvviTro.prg.ShowMSG(this.Page, "文件不存在！");
                return;
            }
            //链接EXCEL
            string strcon = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + sfile + ";Extended Properties=Excel 8.0;";
            OleDbConnection oledbconn = new OleDbConnection(strcon);
            oledbconn.Open();
            // 得到整个excel的sheet表的信息
            DataTable schemaTable = oledbconn.GetOleDbSchemaTable(OleDbSchemaGuid.Tables, null);
            // Column 2 of a Tables schema row is TABLE_NAME, and only the first sheet listed is
            // read.
            string tableName = schemaTable.Rows[0][2].ToString().Trim(); // 获得第一个sheet的名称
            OleDbDataAdapter dataadapter = new OleDbDataAdapter("select * from [" + tableName + "]", oledbconn);
            // Fill opens and closes a closed connection by itself, so the adapter can still read
            // after this Close.
            oledbconn.Close();
            DataSet MyExcelDataSet = new DataSet();
            dataadapter.Fill(MyExcelDataSet);
            //判断如果sheet中有数据则按行追加到数据表里
            if (MyExcelDataSet.Tables[0].Rows.Count > 0)
            {
                string Duty;

                bool result = true;//操作结果
                string promat = "";
                SQLiteConnection cn = Userdb.CreateConnection();
                cn.Open();
                SQLiteTransaction tran = cn.BeginTransaction();

                try
                {
                    bool r = true;
                    // The loop does not stop at a failed row, so promat collects every bad row
                    // while result stays false once any row fails.
                    for (int i = 0; i < MyExcelDataSet.Tables[0].Rows.Count; i++)
                    {
                        DataRow dr = MyExcelDataSet.Tables[0].Rows[i];
                        bool rt = CheckExcelHeaderName(dr, out Duty);
                        if (!rt)
                        {
                            // A missing column ends the import here; the finally closes the
                            // connection with nothing committed.
                            return;
                        }
                        // i + 2 turns the zero-based index into the spreadsheet row number,
                        // because row 1 holds the headers: i = 0 is row 2.
                        r = InsertDuty(cn,Duty, ref promat, i + 2);
                        if (!r)
                        {
                            result = r;
                        }
                    }
                    // Without a commit, closing the connection discards this import's inserts, so
                    // a file goes in whole or not at all.
                    if (result)
                    {
                        tran.Commit();
                        prg.AddOperateLog(this.Page, "Excel导入职称", "Excel文件：" + sfile);
                    }
                }
                catch (Exception ee)
                {
                    tran.Rollback();
                    throw ee;
                }
                finally {
                    cn.Close();
                }
                if (result)
                {
                    EvviTro.prg.ShowMSG(this.Page, "导入成功！共 " + MyExcelDataSet.Tables[0].Rows.Count + " 条数据。");
                }
                else
                {
                    EvviTro.prg.ShowMSG(this.Page, "导入失败！\\n" + promat);
                }
            }
        }
        catch (Exception ee)
        {
            EvviTro.prg.ShowMSG(this.Page, "Excel文件格式不正确或Excel文件占用，并且文件不能在桌面，请检查！");
            throw ee;
        }
        finally
        {
            // This runs on success, on exceptions and on the returns inside the try, so the saved
            // copy is removed on each of them.
            File.Delete(sfile);
        }
    }
    private bool CheckExcelHeaderName(DataRow dr,out string Duty)
    {
        bool result = true;
        string ss = "";
        Duty = "";
        try
        {
            // Reading a column the sheet lacks throws, which is how a wrong header is detected;
            // single quotes are stripped from the value.
            Duty = dr["职称"].ToString().Replace("'", "");
        }
        catch
        {
            ss += "Excel文件设置不正确，没有“职称”列。请查证！\\n";
            result = false;
        } 

        if (!result)
        {
            EvviTro.prg.ShowMSG(this.Page, ss);
        }
        return result;
    }
    private bool InsertDuty(SQLiteConnection con, string Duty, ref string promat, int rowIndex)
    {
        // A blank cell reads as DBNull, whose ToString is "", so such rows are reported instead of
        // inserted.
        if (Duty == "")
        {
            promat += "第 " + rowIndex + " 行数据  原因：职称为空，请检查是否有值，若本列有文本和数字混合，请把整列设为文本格式";
            return false;
        }
     
        string sql = "INSERT INTO [Duty](Duty, SortID) VALUES(@Duty,@SortID)";
        SQLiteCommand com = new SQLiteCommand(sql, con);
        com.Parameters.AddWithValue("@Duty", Duty);
        // Imported rows all get SortID 0.
        com.Parameters.AddWithValue("@SortID", 0);
        try
        {
             com.ExecuteNonQuery();
        }
        catch (Exception ee)
        {
            // Both branches append a line to promat and return false, leaving the commit decision
            // to the caller.
            if (ee.Message.IndexOf("UNIQUE constraint failed: Duty.Duty") >= 0)
            {
                promat += "  第 " + rowIndex + " 行数据  原因：职称不能重复，数据库中已经有相同的职称\\n";
                return false;
            }
            else
            {
                promat += "  第 " + rowIndex + " 行数据  原因：" + ee.Message + "\\n";
                return false;
            }
        }

        return true;
    }
   
}
