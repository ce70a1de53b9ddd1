/*
 * Lets a logged-in administrator add users in bulk to the TestUser table in two ways: by pasting
 * comma-separated lines into tbxData, or by uploading an Excel sheet. Pasted lines go through
 * btnOK_Click, which cleans each line and hands it to BatchAdd; each line is validated and
 * inserted on its own. An upload goes through btnAdd_Click, which reads the first sheet over Jet
 * OLE DB and checks each row's columns with CheckExcelHeaderName. It then passes each row to
 * AddRowData on one SQLite connection and commits only if every row succeeded. Both paths report
 * per-row outcomes by appending to the shared text boxes tbxOK, tbxBad and tbxData, and store the
 * password through prg.md5.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SQLite;
using System.Data.OleDb;
using System.IO;

using EvviTro;

public partial class Admin_UserBatchAdd : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        // Runs on every request, postbacks included, so neither button handler can be reached
        // without passing the admin login check.
        Admin_CheckLogin.CheckLogin(this);
    }
    /// <summary>
    /// 数组转换为字符串
    /// </summary>
    /// <param name="arrData"></param>
    /// <returns></returns>
    private string Arr2String(string[] arrData)
    {
        // Joins with a trailing comma and then cuts the last character, so ["a","b"] gives "a,b"
        // and an empty array gives "".
        string str = "";
        foreach (string x in arrData)
        {
            str += x + ",";
        }
        if (str != "") str = str.Substring(0, str.Length - 1);
        return str;
    }
    private string EscapeSql(string value)
    {
        // Doubling each single quote lets the value sit inside a '...' SQL literal: O'Neil becomes
        // O''Neil.
        return value.Replace("'", "''");
    }
    private void BatchAdd(string[] arrData, ref int OK, ref int Bad)
    {
        // Number, user name, password and permission are positional and required; every later
        // field is optional and defaults to "".
        if (arrData.Length < 4)
        {
            tbxBad.Text += Arr2String(arrData) + "，原因：字段太少，必须填写：编号,用户名,密码,权限\r\n";
            Bad++;
            return;
        }
        string userNO = "";
        string userName = "";
        string userPSW = "";
        string userPower = "";
        string userSex = "";
        string birthDay = "";
        string isLock = "";
        string userTel = "";
        string userAddress = "";
        string userKind = "";
        string duty = "";
        string office = "";
        userNO = arrData[0];
        userName = arrData[1];
        userPSW = arrData[2];
        // The hash replaces the plain text right away, so only the hashed value reaches the
        // INSERT.
        userPSW = prg.md5(userPSW); //密码加密
        userPower = arrData[3];
        if (arrData.Length > 4) userSex = arrData[4];
        if (arrData.Length > 5) birthDay = arrData[5];
        if (arrData.Length > 6) isLock = arrData[6];
        if (arrData.Length > 7) userTel = arrData[7];
        if (arrData.Length > 8) userAddress = arrData[8];
        if (arrData.Length > 9) userKind = arrData[9];
        if (arrData.Length > 10) office = arrData[10];
        if (arrData.Length > 11) duty = arrData[11];

        //以下检查数据的合法性
        if (userPower != "1" && userPower != "2" && userPower != "3"
            && userPower != "4" && userPower != "5" && userPower != "6")
        {
            tbxBad.Text += Arr2String(arrData) + "，原因：权限只能填写1,2,3,4,5,6\r\n";
            Bad++;
            return;
        }
        if (userSex != "" && userSex != "男" && userSex != "女")
        {
            tbxBad.Text += Arr2String(arrData) + "，原因：性别只能填写男或女\r\n";
            Bad++;
            return;
        }
        if (isLock != "")
        {
            // Upper-casing makes "true", "True" and "TRUE" all pass; an empty field is stored as
            // "FALSE".
            isLock = isLock.ToUpper();
            if (isLock != "TRUE" && isLock != "FALSE")
            {
                tbxBad.Text += Arr2String(arrData) + "，原因：锁定只能填写TRUE,FALSE\r\n";
                Bad++;
                return;
            }
        }
        else
        {
            isLock = "FALSE";
        }
        DateTime dt;
        // TryParse only validates the value, and the original text is what gets stored. A value
        // like "1980-1-1" parses under the usual cultures.
        if (birthDay != "" && !DateTime.TryParse(birthDay, out dt))
        {
            tbxBad.Text += Arr2String(arrData) + "，原因：出生日期格式不对：请填写以下格式：1980-1-1\r\n";
            Bad++;
            return;
        }
        string strSQL;
        DataTable dt2;
        // An empty user kind, office or duty falls back to ID 1. A non-empty one must already
        // exist in its lookup table, or the whole line is rejected.
        int userKindID=1;
        if (userKind != "")
        {
            strSQL = "SELECT [UserKindID] FROM [UserKind] WHERE UserKind='"
                + EscapeSql(userKind) + "'";
            dt2 = Userdb.CreateDataTable(strSQL);
            if (dt2.Rows.Count <= 0)
            {
                tbxBad.Text += Arr2String(arrData) + "，原因：没有该用户类别的数据\r\n";
                Bad++;
                return;
            }
            // If several rows share the same name, the first row returned supplies the ID.
            userKindID = int.Parse(dt2.Rows[0]["UserKindID"].ToString());
        }
        int officeID=1;
        if (office != "")
        {
            strSQL = "SELECT OfficeID FROM [Office] WHERE Office='"
                + EscapeSql(office) + "'";
            dt2 = Userdb.CreateDataTable(strSQL);
            if (dt2.Rows.Count <= 0)
            {
                tbxBad.Text += Arr2String(arrData) + "，原因：没有该科室的数据\r\n";
                Bad++;
                return;
            }
            officeID = int.Parse(dt2.Rows[0]["OfficeID"].ToString());
        }
        int dutyID=1;
        if (duty != "")
        {
            strSQL = "SELECT DutyID FROM [Duty] WHERE Duty='"
                + EscapeSql(duty) + "'";
            dt2 = Userdb.CreateDataTable(strSQL);
            if (dt2.Rows.Count <= 0)
            {
                tbxBad.Text += Arr2String(arrData) + "，原因：没有该职称的数据\r\n";
                Bad++;
                return;
            }
            dutyID = int.Parse(dt2.Rows[0]["DutyID"].ToString());
        }
        string SQL = "INSERT INTO TestUser (UserNO, UserName, UserPSW, UserPower, UserSex, Birthday, IsLock, UserTel, UserAddress,PowerDetail,UserKindID,OfficeID,DutyID) VALUES ('{0}','{1}','{2}',{3},'{4}','{5}','{6}','{7}','{8}','',{9},{10},{11})";
        // userPower, userSex and isLock are limited by the checks above to a few fixed values,
        // which is why they go in without EscapeSql. The free-text fields are escaped.
        SQL = string.Format(SQL, EscapeSql(userNO), EscapeSql(userName), userPSW, userPower, userSex,
            EscapeSql(birthDay), isLock, EscapeSql(userTel), EscapeSql(userAddress),userKindID,officeID,dutyID);
        //修改数据库
        try
        {
            Userdb.ExecuteSQL(SQL);
            tbxOK.Text += Arr2String(arrData)+"\r\n";
            OK++;
        }
        catch (Exception e)
        {
            // Duplicate keys are recognised by matching text in SQLite's error message. A line
            // that fails here is also written back into tbxData so it can be corrected and
            // resubmitted.
            if (e.Message.IndexOf("UserName is not unique")>=0)
            {
                tbxBad.Text += Arr2String(arrData) + "，原因：用户名不能重复，数据库中已经有相同的用户名\r\n";
                tbxData.Text += Arr2String(arrData) + "\r\n";
                Bad++;
                return;
            }
            if (e.Message.IndexOf("UNIQUE constraint failed: TestUser.UserNO") >= 0)
            {
                tbxBad.Text += Arr2String(arrData) + "，原因：编号不能重复，数据库中已经有相同的编号\r\n";
                tbxData.Text += Arr2String(arrData) + "\r\n";
                Bad++;
                return;
            }
            // Any other database error is shown with its raw message. The line is still counted as
            // bad, and the remaining lines keep processing.
            tbxBad.Text += Arr2String(arrData) + "，原因："+e.Message+"\r\n";
            tbxData.Text += Arr2String(arrData)+"\r\n";
            Bad++;
        }

    }
    protected void btnOK_Click(object sender, EventArgs e)
    {
        // Only CRLF separates lines, so a bare LF line break stays inside one entry.
        string[] arrLine = tbxData.Text.Split(new string[] { "\r\n" }, StringSplitOptions.None);
        string s = "";
        string[] arrData;
        tbxOK.Text = "";
        tbxBad.Text = "";
        // tbxData is emptied before processing because BatchAdd writes back only the lines that
        // fail at the insert step. Lines rejected by the earlier checks appear only in tbxBad.
        tbxData.Text = "";
        int OK = 0;
        int Bad = 0;
        foreach (string sLine in arrLine)
        {
            s = sLine.Trim();
            if (s != "")
            {
                // Full-width commas count as separators, and all ASCII and full-width spaces are
                // removed, including spaces inside values. For example "001，张三, 123,2" becomes
                // "001,张三,123,2", which splits into four fields.
                s = s.Replace("，", ",");
                s = s.Replace(" ", "");
                s = s.Replace("　", "");
                arrData = s.Split(',');
                BatchAdd(arrData, ref OK, ref Bad);
            }
        }
        string msg = string.Format("{0}条数据录入成功,{1}条数据录入失败", OK, Bad);
        // Only the totals are logged and shown, for example "3条数据录入成功,1条数据录入失败"; the per-line
        // detail stays in the text boxes.
        prg.AddOperateLog(this.Page, "批量添加用户", msg);
        prg.ShowMSG(this.Page, msg);
    }
    /// <summary>
    /// 批量导入用户
    /// </summary>        
    protected void btnAdd_Click(object sender, EventArgs e)
    {
        // Only tbxBad is cleared; the Excel path never writes to tbxOK or tbxData.
        tbxBad.Text = "";
        string strFileName = fileup.PostedFile.FileName;//选择的文件名
        // This return comes before the try block, so the finally that deletes the file does not
        // run when no file was chosen.
        if (strFileName == "")
        {
            prg.ShowMSG(this.Page, "请选择文件或输入文件名！");
            return;
        }
        try
        {
            // Every upload is saved to the same fixed path, User.xls in the page's folder, and
            // that path is what the finally block deletes.
            strFileName = Server.MapPath("")
                + "/User.xls";//另存为的位置及文件名
            fileup.PostedFile.SaveAs(strFileName);
            if (!File.Exists(strFileName))
            {
                prg.ShowMSG(this.Page, "文件不存在！");
                return;
            }

            // Jet 4.0 with "Excel 8.0" reads .xls workbooks. Without an HDR setting, Jet treats
            // the first sheet row as column names, which CheckExcelHeaderName relies on.
            string connectionString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + strFileName + ";Extended Properties=Excel 8.0;";//构造连接字符串

            OleDbConnection conn = new OleDbConnection(connectionString);
            conn.Open();
            DataTable dtbl = conn.GetOleDbSchemaTable(OleDbSchemaGuid.Tables, null);//获取当前Excel中的表的名称
            // Column 2 of the tables schema is TABLE_NAME; the first entry of the schema table is
            // the sheet that gets read.
            string firstWorksheetName = dtbl.Rows[0][2].ToString().Trim();//取出第一个表名
            string strCommand = "select * from [" + firstWorksheetName + "]";//选择要导入的EXcel表
            OleDbDataAdapter objDataAdapter = new OleDbDataAdapter(strCommand, conn);//指定要导入的Excel表

            // Closing here is harmless, because OleDbDataAdapter.Fill opens a closed connection
            // itself and closes it again afterwards.
            conn.Close();//关闭临时连接
            DataSet ds = new DataSet();
            objDataAdapter.Fill(ds);//导入数据
            // An empty sheet does nothing and shows no message; the saved file is still deleted in
            // finally.
            if (ds.Tables[0].Rows.Count > 0)
            {
                string userNO, userName, userPSW, userPower, userSex, birthDay,
                    isLock, userTel, userAddress, userKind;
                string office, duty;
                bool isOK = true;
                SQLiteConnection con = Userdb.CreateConnection();
                con.Open();
                // The transaction covers the lookup-table inserts and the user inserts that
                // AddRowData runs on con.
                SQLiteTransaction trans = con.BeginTransaction();
                try
                {
                    bool isRowOK = true;
                    for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                    {
                        DataRow dr = ds.Tables[0].Rows[i];
                        // Every row is checked, but a missing column fails on the first one. The
                        // return then leaves the handler before any Commit runs; con is closed and
                        // the file deleted by the finally blocks.
                        bool isSucc = CheckExcelHeaderName(dr, out userNO, out userName,
                            out userPSW, out userPower, out userSex, out birthDay,
                            out isLock, out userTel, out userAddress, out userKind,
                            out duty, out office);
                        if (!isSucc)
                        {
                            return;
                        }
                        // The order must match the indices AddRowData reads: user kind at 9,
                        // office at 10, duty at 11.
                        string[] arrData = { userNO, userName, userPSW, userPower, 
                                               userSex, birthDay, isLock, 
                                                   userTel, userAddress, userKind,
                                               office, duty };
                        // The sheet has a header row and i starts at 0, so data row i is sheet row
                        // i + 2; the first data row is reported as row 2.
                        isRowOK = AddRowData(con, arrData, i + 2);
                        if (!isRowOK)
                        {
                            // The loop keeps going after a bad row so every failure is listed in
                            // tbxBad. Once any row fails, isOK stays false.
                            isOK = isRowOK;
                        }
                    }
                    if (isOK)
                    {
                        // Commits only when all rows succeeded. Otherwise no Commit runs, and the
                        // connection is closed in finally.
                        trans.Commit();
                        //记录系统日志
                        prg.AddOperateLog(this.Page, "从Excel导入用户，文件：" + strFileName,
                            "");
                    }
                }
                catch (Exception e2)
                {
                    trans.Rollback();
                    // Rethrowing sends the error to the outer catch, which shows the generic Excel
                    // message and throws again.
                    throw e2;
                }
                finally
                {
                    con.Close();
                }
                if (isOK)
                {
                    prg.ShowMSG(this.Page, "导入成功！共 " + ds.Tables[0].Rows.Count + " 条数据。");
                }
                else
                {
                    prg.ShowMSG(this.Page, "导入失败！在“导入失败”栏中列出了失败原因，请修正后再导入。");
                }

            }
        }
        catch (Exception err)
        {
            // This message appears for any exception in the import, including database errors.
            prg.ShowMSG(this.Page, "Excel文件格式不正确或Excel文件占用，并且文件不能在桌面，请检查！");
            throw err;
        }
        finally
        {
            // Runs after success, failure, exceptions and the early returns inside try, so the
            // saved copy of the upload never stays on disk.
            File.Delete(strFileName);
        }
    }
    /// <summary>
    /// 检查是否有必要的字段
    /// </summary>
    /// <param name="userNO"></param>
    /// <param name="userName"></param>
    /// <param name="userPSW"></param>
    /// <param name="userPower"></param>
    /// <param name="userSex"></param>
    /// <param name="birthDay"></param>
    /// <param name="isLock"></param>
    /// <param name="userTel"></param>
    /// <param name="userAddress"></param>
    /// <param name="userKind"></param>
    /// <param name="duty"></param>
    /// <param name="office"></param>
    /// <returns></returns>
    private bool CheckExcelHeaderName(DataRow dr, out string userNO, out string userName,
        out string userPSW,
        out string userPower, out string userSex, out string birthDay, out string isLock,
        out string userTel, out string userAddress, out string userKind,
        out string duty, out string office)
    {
        // Each column is read in its own try, so a missing column sets isTrue to false without
        // stopping the checks for the others. The message then lists every missing header at once.
        bool isTrue = true;
        string sMsg = "";

        userNO = "";
        userName = "";
        userPSW = "";
        userPower = "";
        userSex = "";
        birthDay = "";
        isLock = "";
        userTel = "";
        userAddress = "";
        userKind = "";
        duty = "";
        office = "";
        try
        {
            // Reading a column name the DataRow does not have throws, which the catch turns into a
            // message. A DBNull cell becomes "", and single quotes are removed from every value.
            userNO = dr["编号"].ToString().Replace("'", "");
        }
        catch
        {
            // "\\n" places a literal backslash-n in the text, not a newline.
            sMsg += "Excel文件设置不正确，没有“编号”列。请查证！\\n";
            isTrue = false;
        }
        try
        {
            userName = dr["用户名"].ToString().Replace("'", "");
        }
        catch
        {
            sMsg += "Excel文件设置不正确，没有“用户名”列。请查证！\\n";
            isTrue = false;
        }
        try
        {
            userPSW = dr["密码"].ToString().Replace("'", "");
        }
        catch
        {
            sMsg += "Excel文件设置不正确，没有“密码”列。请查证！\\n";
            isTrue = false;
        }
        try
        {
            userPower = dr["权限"].ToString().Replace("'", "");
        }
        catch
        {
            sMsg += "Excel文件设置不正确，没有“权限”列。请查证！\\n";
            isTrue = false;
        }
        try
        {
            userSex = dr["性别"].ToString().Replace("'", "");
        }
        catch
        {
            sMsg += "Excel文件设置不正确，没有“性别”列。请查证！\\n";
            isTrue = false;
        }
        try
        {
            birthDay = dr["出生日期"].ToString().Replace("'", "");
        }
        catch
        {
            sMsg += "Excel文件设置不正确，没有“出生日期”列。请查证！\\n";
            isTrue = false;
        }
        try
        {
            isLock = dr["锁定"].ToString().Replace("'", "");
        }
        catch
        {
            sMsg += "Excel文件设置不正确，没有“锁定”列。请查证！\\n";
            isTrue = false;
        }
        try
        {
            userTel = dr["电话"].ToString().Replace("'", "");
        }
        catch
        {
            sMsg += "Excel文件设置不正确，没有“电话”列。请查证！\\n";
            isTrue = false;
        }
        try
        {
            userAddress = dr["住址"].ToString().Replace("'", "");
        }
        catch
        {
            sMsg += "Excel文件设置不正确，没有“住址”列。请查证！\\n";
            isTrue = false;
        }
        try
        {
            userKind = dr["用户类别"].ToString().Replace("'", "");
        }
        catch
        {
            sMsg += "Excel文件设置不正确，没有“用户类别”列。请查证！\\n";
            isTrue = false;
        }
        try
        {
            office = dr["科室"].ToString().Replace("'", "");
        }
        catch
        {
            sMsg += "Excel文件设置不正确，没有“科室”列。请查证！\\n";
            isTrue = false;
        }
        try
        {
            duty = dr["职称"].ToString().Replace("'", "");
        }
        catch
        {
            sMsg += "Excel文件设置不正确，没有“职称”列。请查证！\\n";
            isTrue = false;
        }

        // The message is shown once per call, so a missing column is reported when the first row
        // is checked.
        if (isTrue == false)
        {
            prg.ShowMSG(this.Page, sMsg);
            return false;
        }
        else
            return true;
    }
    /// <summary>
    /// 直接从Excel导入数据
    /// </summary>
    /// <param name="con"></param>
    /// <param name="arrData"></param>
    /// <param name="rowIndex"></param>
    private bool AddRowData(SQLiteConnection con, string[] arrData, int rowIndex)
    {
        // AddRowData mirrors BatchAdd but also requires non-empty number, name and password. It
        // reports sheet row numbers and runs every write on the caller's connection.
        if (arrData.Length < 4)
        {
            tbxBad.Text += Arr2String(arrData) + "，原因：字段太少，必须填写：编号,用户名,密码,权限\r\n";
            return false;
        }
        string userNO = "";
        string userName = "";
        string userPSW = "";
        string userPower = "";
        string userSex = "";
        string birthDay = "";
        string isLock = "";
        string userTel = "";
        string userAddress = "";
        string userKind = "";
        string duty = "";
        string office = "";
        userNO = arrData[0];
        userName = arrData[1];
        userPSW = arrData[2];

        userPower = arrData[3];
        if (arrData.Length > 4) userSex = arrData[4];
        if (arrData.Length > 5) birthDay = arrData[5];
        if (arrData.Length > 6) isLock = arrData[6];
        if (arrData.Length > 7) userTel = arrData[7];
        if (arrData.Length > 8) userAddress = arrData[8];
        if (arrData.Length > 9) userKind = arrData[9];
        if (arrData.Length > 10) office = arrData[10];
        if (arrData.Length > 11) duty = arrData[11];

        #region 以下检查数据的合法性

        if (userNO == "")
        {
            tbxBad.Text += Arr2String(arrData) + "  第 " + rowIndex
                + " 行数据  原因：编号为空，请检查是否有值，若本列有文本和数字混合，请把整列设为文本格式\r\n";
            return false;
        }
        if (userName == "")
        {
            tbxBad.Text += Arr2String(arrData) + "  第 " + rowIndex
                + " 行数据  原因：用户名为空，请检查是否有值，若本列有文本和数字混合，请把整列设为文本格式\r\n";
            return false;
        }
        if (userPSW == "")
        {
            tbxBad.Text += Arr2String(arrData) + "  第 " + rowIndex
                + " 行数据  原因：密码为空，请检查是否有值，若本列有文本和数字混合，请把整列设为文本格式\r\n";
            return false;
        }

        // Accepts permissions 1 through 6 as text.
        if (userPower != "1" && userPower != "2" && userPower != "3"
            && userPower != "4" && userPower != "5" && userPower != "6")
        {
            tbxBad.Text += Arr2String(arrData) + "  第 " + rowIndex
                + " 行数据  原因：权限只能填写1,2,3,4,5\r\n";
            return false;
        }
        if (userSex != "" && userSex != "男" && userSex != "女")
        {
            tbxBad.Text += Arr2String(arrData) + "  第 " + rowIndex
                + " 行数据  原因：性别只能填写男或女\r\n";
            return false;
        }
        // An empty lock value is stored as "FALSE", and any other value must be TRUE or FALSE in
        // any letter case.
        if (isLock != "")
        {
            isLock = isLock.ToUpper();
            if (isLock != "TRUE" && isLock != "FALSE")
            {
                tbxBad.Text += Arr2String(arrData) + "  第 " + rowIndex
                    + " 行数据  原因：锁定只能填写TRUE,FALSE\r\n";
                return false;
            }
        }
        else
        {
            isLock = "FALSE";
        }
        DateTime dt;
        if (birthDay != "" && !DateTime.TryParse(birthDay, out dt))
        {
            tbxBad.Text += Arr2String(arrData) + "  第 " + rowIndex
                + " 行数据  原因：出生日期格式不对：请填写以下格式：1980-1-1\r\n";
            return false;
        }
        string strSQL;
        DataTable dt2;
        int userKindID = 1;
        // Unlike BatchAdd, an unknown user kind, office or duty is created in its lookup table
        // with SortID 0 instead of rejecting the row.
        if (userKind != "")
        {
            strSQL = "SELECT [UserKindID] FROM [UserKind] WHERE UserKind='"
                + userKind + "'";
            dt2 = Userdb.CreateDataTable(strSQL);
            if (dt2.Rows.Count <= 0)
            {
                // The ID used for this user is the value from Userdb.GetMaxID plus one, read
                // before the new row is inserted on con.
                userKindID = Userdb.GetMaxID("UserKind", "UserKindID") + 1;
                strSQL = "insert into [UserKind](UserKind, SortID) values('{0}',0)";
                strSQL = string.Format(strSQL, userKind);
                SQLiteCommand dbcmd = new SQLiteCommand(strSQL, con);
                dbcmd.ExecuteNonQuery();
            }
            else
            {
                userKindID = int.Parse(dt2.Rows[0]["UserKindID"].ToString());
            }
        }
        int officeID = 1;
        if (office != "")
        {
            strSQL = "SELECT OfficeID FROM [Office] WHERE Office='"
                + office + "'";
            dt2 = Userdb.CreateDataTable(strSQL);
            if (dt2.Rows.Count <= 0)
            {
                officeID = Userdb.GetMaxID("Office", "OfficeID") + 1;
                strSQL = "insert into [Office](Office, SortID) values('{0}',0)";
                strSQL = string.Format(strSQL, office);
                SQLiteCommand dbcmd = new SQLiteCommand(strSQL, con);
                dbcmd.ExecuteNonQuery();
            }
            else
            {
                officeID = int.Parse(dt2.Rows[0]["OfficeID"].ToString());
            }
        }
        int dutyID = 1;
        if (duty != "")
        {
            strSQL = "SELECT DutyID FROM [Duty] WHERE Duty='"
                + duty + "'";
            dt2 = Userdb.CreateDataTable(strSQL);
            if (dt2.Rows.Count <= 0)
            {
                dutyID = Userdb.GetMaxID("Duty", "DutyID") + 1;
                strSQL = "insert into [Duty](Duty, SortID) values('{0}',0)";
                strSQL = string.Format(strSQL, duty);
                SQLiteCommand dbcmd = new SQLiteCommand(strSQL, con);
                dbcmd.ExecuteNonQuery();
            }
            else
            {
                dutyID = int.Parse(dt2.Rows[0]["DutyID"].ToString());
            }
        }
        #endregion
        string SQL = "INSERT INTO TestUser (UserNO, UserName, UserPSW, UserPower, UserSex, Birthday, IsLock, UserTel, UserAddress,PowerDetail,UserKindID,OfficeID,DutyID) VALUES ('{0}','{1}','{2}',{3},'{4}','{5}','{6}','{7}','{8}','',{9},{10},{11})";
        // The password is trimmed before hashing, so surrounding spaces in the cell do not change
        // the stored hash.
        SQL = string.Format(SQL, userNO, userName, prg.md5(userPSW.Trim()), userPower, userSex,
            birthDay, isLock, userTel, userAddress, userKindID,officeID,dutyID);
        SQLiteCommand dbcmd2 = new SQLiteCommand(SQL, con);
        //修改数据库
        try
        {
            dbcmd2.ExecuteNonQuery();
            return true;
        }
        catch (Exception e)
        {
            // Duplicate keys are recognised by matching text in SQLite's error message. The
            // failure is reported with its sheet row and returns false, and the caller then skips
            // the commit.
            if (e.Message.IndexOf("UserName is not unique") >= 0)
            {
                tbxBad.Text += Arr2String(arrData) + "  第 " + rowIndex
                    + " 行数据  原因：用户名不能重复，数据库中已经有相同的用户名\r\n";
                return false;
            }
            if (e.Message.IndexOf("UNIQUE constraint failed: TestUser.UserNO") >= 0)
            {
                tbxBad.Text += Arr2String(arrData) + "  第 " + rowIndex
                    + " 行数据  原因：编号不能重复，数据库中已经有相同的编号\r\n";

                return false;
            }
            tbxBad.Text += Arr2String(arrData) + "  第 " + rowIndex
                + " 行数据  原因：" + e.Message + "\r\n";
            return false;
        }
    }
}
