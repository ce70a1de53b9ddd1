/*
 * Adds user kinds to the UserKind table of the SQLite user database, one at a time from the form
 * or in bulk from an uploaded Excel sheet. Both paths detect duplicates by matching SQLite's
 * UNIQUE constraint message for UserKind.UserKind. The Excel path saves the upload as UserKind.xls
 * in the page folder and reads the first listed sheet through Jet OLE DB. It then inserts the rows
 * on one connection and transaction, commits only when every row succeeded, collects a reason for
 * each failed row, and deletes the saved file afterwards.
 */
using EvviTro;
using System;
using System.Data;
using System.Data.OleDb;
using System.Data.SQLite;
using System.IO;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

public partial class Admin_UserKind : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        // The login check runs on every request, including the postbacks that fire the button
        // handlers.
        Admin_CheckLogin.CheckLogin(this.Page);
    }

    protected void btnOK_Click(object sender, EventArgs e)
    {
        string UserKind = tbxUserKind.Text.Trim();
        // int.Parse throws on an empty or non-numeric sort order before the try block, so that
        // error is not turned into a message.
        int SortID = int.Parse(tbxSortID.Text);
        string sql = "INSERT INTO UserKind (UserKind,SortID) VALUES ('{0}',{1})";
        sql = string.Format(sql, UserKind.Replace("'", "''"), SortID);
        try
        {
            Userdb.ExecuteSQL(sql);
            EvviTro.prg.AddOperateLog(this.Page, "添加用户类别", sql);
            tbxUserKind.Text = "";
            tbxSortID.Text = "0";
            EvviTro.prg.ShowMSG(this.Page, "添加成功！");
        }
        catch (Exception ex)
        {
            // Only a duplicate name is reported to the user; any other database error is rethrown.
            if (ex.Message.IndexOf("UNIQUE constraint failed: UserKind.UserKind") != -1)
            {
                EvviTro.prg.ShowMSG(this.Page,
                  string.Format("用户类别中已经存在：{0}，请不要重复添加！", UserKind));
            }
            else
            {
                throw ex;
            }
        }
    }

    protected void btnExcel_In_Click(object sender, EventArgs e)
    {
        #region 把Excel数据存入数据库，DataSet.Tables[0].Columns[i].ColumnName不能取得列名问题
        string xlsPath = fileup.PostedFile.FileName;
        // An empty client file name means no file was chosen; this check comes before the try, so
        // nothing is saved or deleted on this path.
        if (xlsPath == "")
        {
            prg.ShowMSG(this.Page, "请选择文件或输入文件名！");
            return;
        }
        try
        {
            //上传到服务器当前地址
            xlsPath = Server.MapPath("") + "/UserKind.xls";
            fileup.PostedFile.SaveAs(xlsPath);
            if (!File.Exists(xlsPath))
            {
                prg.ShowMSG(this.Page, "文件不存在！");
                return;
            }
            string strCon = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + xlsPath + ";Extended Properties=Excel 8.0;";
            OleDbConnection myConn = new OleDbConnection(strCon);
            myConn.Open();
            DataTable sheetNames = myConn.GetOleDbSchemaTable(OleDbSchemaGuid.Tables, null);
            // Column 2 of the OLE DB tables schema is TABLE_NAME, and only the first schema row is
            // read; the sheet's first row becomes the column names.
            string firstSheetName = sheetNames.Rows[0][2].ToString().Trim();
            OleDbDataAdapter sqlCmd = new OleDbDataAdapter("select * from [" + firstSheetName + "]", myConn);
            // Closing here does no harm, because Fill opens a closed connection itself and closes
            // it again afterwards.
            myConn.Close();
            DataSet ds = new DataSet();
            //数据填充
            sqlCmd.Fill(ds);

            if (ds.Tables[0].Rows.Count > 0)
            {
                string UserKind = "";
                bool Excel_DelSucced = true;
                string str = "";
                SQLiteConnection con = Userdb.CreateConnection();
                con.Open();
                SQLiteTransaction tran = con.BeginTransaction();
                try
                {
                    bool Succed = true;
                    for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                    {
                        DataRow dr = ds.Tables[0].Rows[i];
                        bool ChkHeadOk = CheckExcelHeaderName(dr, out UserKind);
                        // A missing column ends the whole import at once without committing, after
                        // the helper has shown its message; the finally blocks still close the
                        // connection and delete the file.
                        if (ChkHeadOk == false) return;

                        // i + 2 is the sheet row number: the header is row 1, so the first data
                        // row (i = 0) is reported as row 2.
                        Succed = InsertUserKind(con, UserKind, ref str, (i + 2));
                        if (Succed == false)
                        {
                            // A failed row does not stop the loop, so every bad row adds its
                            // reason to str; for example, the same kind listed twice fails on its
                            // second row.
                            Excel_DelSucced = Succed;
                        }
                    }
                    if (Excel_DelSucced)
                    {
                        tran.Commit();
                        EvviTro.prg.AddOperateLog(this.Page, "从Excel导入用户类别，文件：" + xlsPath, "");
                    }
                }
                catch (Exception ex)
                {
                    tran.Rollback();
                    throw ex;
                }
                finally
                {
                    con.Close();
                }
                if (Excel_DelSucced)
                {
                    prg.ShowMSG(this.Page, "导入成功！共 " + ds.Tables[0].Rows.Count + " 条数据。");
                }
                else
                {
                    prg.ShowMSG(this.Page, "导入失败！\\n" + str);
                }
            }
        }
        catch (Exception ex)
        {
            prg.ShowMSG(this.Page, "Excel文件格式不正确或Excel文件占用，并且文件不能在桌面，请检查！");
            throw ex;
        }
        finally
        {
            // Deletes the saved upload on every path inside the try, early returns included.
            File.Delete(xlsPath);
        }
        #endregion
    }

    /// <summary>
    /// 检查Excel表头是否有对应的列名
    /// </summary>
    /// <returns>没问题返回true</returns>
    private bool CheckExcelHeaderName(DataRow dr, out string UserKind)
    {
        bool Returnbool = true;
        string str = "";
        UserKind = "";
        //当应有的字段不存在时
        try
        {
            // A missing column makes the indexer throw, which is caught below; single quotes are
            // removed rather than doubled, and InsertUserKind puts the value into its SQL as is.
            UserKind = dr["用户类别"].ToString().Replace("'", "");
        }
        catch
        {
            str += "Excel文件设置不正确，没有“用户类别”列。请查证！\\n";
            Returnbool = false;
        }

        if (!Returnbool)
        {
            prg.ShowMSG(this.Page, str);
        }
        return Returnbool;
    }

    /// <summary>
    /// 用户类别 添加到数据库中
    /// </summary>
    /// <param name="UserKind">用户类别</param>
    /// <param name="promat">返回错误提示</param>
    /// <param name="rowIndex">插入行号</param>
    private bool InsertUserKind(SQLiteConnection con, string UserKind, ref string promat, int rowIndex)
    {
        if (UserKind == "")
        {
            promat += "第 " + rowIndex + " 行数据  原因：用户类别为空，请检查是否有值，若本列有文本和数字混合，请把整列设为文本格式";
            return false;
        }
        string sql = string.Format("INSERT INTO [UserKind](UserKind, SortID) VALUES('{0}',{1})", UserKind, 0);

        SQLiteCommand mycmd = new SQLiteCommand(sql, con);
        try
        {
            mycmd.ExecuteNonQuery();
        }
        catch (Exception ex)
        {
            // Errors become text and a false result instead of exceptions, so the caller's loop
            // keeps going and the transaction stays uncommitted.
            if (ex.Message.IndexOf("UNIQUE constraint failed: UserKind.UserKind") >= 0)
            {
                promat += "  第 " + rowIndex + " 行数据  原因：用户类别不能重复，数据库中已经有相同的用户类别\\n";
                return false;
            }

            promat += "  第 " + rowIndex + " 行数据  原因：" + ex.Message + "\\n";
            return false;
        }
        return true;
    }
}
