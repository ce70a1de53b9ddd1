/*
 * Backs up and restores the exam site's data from an admin page. The backup handler copies
 * Userdb.db and the top-level files of ExamMaindb and ExamLog into a DbBackup folder under the
 * page's mapped path. It zips that folder to DbBackup.zip, removes the folder and passes the zip
 * to prg.FileDownloadAndDelete. The restore handler unzips an uploaded archive into the same path,
 * merges its user database into the configured one through ImportOldData, and replaces the ExamLog
 * and ExamMaindb folders with the archived copies. ImportOldData then calls RandExamRange to
 * refill range fields, and deletefile is the shared recursive remover used for cleanup and
 * replacement.
 */
using System;
using System.Data;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.IO;
using System.Data.SQLite;
using EvviTro;

public partial class Admin_DbBackup : System.Web.UI.Page
{
    /// <summary>
    /// Event handlers run after this method, so the login check happens before any backup or
    /// restore click is handled.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        Admin_CheckLogin.CheckLogin(this);
        if (!IsPostBack)
        {
            // The restore button's click returns the result of showConfirm(), so a false result
            // from that client script cancels the postback.
            btnReAll.Attributes.Add("onclick", "return showConfirm()");
        }
    }
    //数据备份
    protected void btnAll_Click(object sender, EventArgs e)
    {
        // MapPath("") gives the physical folder of the current page, and every path below is built
        // from it, so backup and restore must run from the same page folder.
        string ServerPath = Server.MapPath("");
        //备用和主数据库目录
        string BakPath = ServerPath + "/DbBackup";
        //判断是否存TempData中的文件。
        if (Directory.Exists(BakPath))
        {
            // A DbBackup folder left by an earlier run is removed first, so stale files are not
            // zipped and the File.Copy calls below, which do not overwrite, do not meet existing
            // targets.
            deletefile(BakPath);
        }
        //创建备份目录
        Directory.CreateDirectory(BakPath);
        //创建备份用户目录
        Directory.CreateDirectory(BakPath + "/Userdb");
        // The target folder was just recreated empty, so this copy never meets an existing file,
        // but it throws if the source Userdb.db is absent.
        File.Copy(ServerPath + "/Userdb.db", BakPath + "/Userdb/Userdb.db");
        //备份考试主题库
        string[] files = Directory.GetFiles(ServerPath + "/ExamMaindb");
        // Only files directly inside ExamMaindb are copied; subfolders are not walked, and the
        // restore side reads back the same flat layout.
        foreach (string MainPath in files)
        {
            string str = Path.GetFileName(MainPath);
            string desfile = ServerPath + "/DbBackup/ExamMaindb/" + str;
            if (!File.Exists(desfile))
            {
                // Resets attributes such as read-only on the source to Normal before it is copied.
                File.SetAttributes(MainPath, FileAttributes.Normal);
                //创建备份用户目录
                Directory.CreateDirectory(BakPath + "/ExamMaindb");
                //复制文件
                File.Copy(MainPath, desfile);
            }
        }

        //备份考试记录(ExamLog)数据
        files = Directory.GetFiles(ServerPath + "/ExamLog");
        foreach (string LogPath in files)
        {
            string str = Path.GetFileName(LogPath);
            string desfile = ServerPath + "/DbBackup/ExamLog/" + str;
            if (!File.Exists(desfile))
            {
                File.SetAttributes(LogPath, FileAttributes.Normal);
                //创建备份用户目录
                Directory.CreateDirectory(BakPath + "/ExamLog");
                //复制文件
                File.Copy(LogPath, desfile);
            }
        }
        //文件压缩
        if (!ZipClass.Zip(BakPath, ServerPath + "/DbBackup.zip", ""))
        {
            // On failure the DbBackup folder is left in place; the next backup removes it at its
            // start.
            prg.ShowMSG(this, "压缩文件失败");
            return;
        }
        //清理临时文件夹
        deletefile(BakPath);
        //返回文件下载信息
        prg.FileDownloadAndDelete(ServerPath + "/DbBackup.zip");
    }
    //删除备份目录里的文件
    private void deletefile(string DirectorPath)
    {
        // Deletes a folder tree depth-first: subfolders, then files, then the folder itself,
        // because Directory.Delete without recursion needs an empty folder. Any exception ends the
        // walk at that level and only its message is written to the response, so callers carry on
        // as if the folder were gone.
        try
        {
            //清空文件夹。
            foreach (string directs in Directory.GetDirectories(DirectorPath))
            {
                deletefile(directs);     //递归
            }
            foreach (string files in Directory.GetFiles(DirectorPath))
            {
                File.Delete(files);      //删除
            }
            Directory.Delete(DirectorPath);    //删除空文件夹
        }
        catch (Exception ex)
        {
            Response.Write(ex.Message);
        }
    }
    //数据还原
    protected void btnReAll_Click(object sender, EventArgs e)
    {
        string ServerPath = Server.MapPath("");
        // FileName is the empty string when no file was chosen, which the check below turns into a
        // prompt.
        string saveFile = fileAll.FileName;
        //还原说明
        //第1步：备份文件到网站目录下
        //第2步：删除网站目录下的ExamMaindb、ExamLog目录下的文件
        //第3步：执行数据库还原操作
        //第4步：把导入的文件中的文件考贝到ExamLog、ExamMaindb目录下

        //判断需要导入数据库文件是否存在
        if (saveFile == "")
        {
            prg.ShowMSG(this, "请选择要还原的文件。");
            return;
        }
        //拷贝文件到临时目录下。
        saveFile = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".zip");
        fileAll.SaveAs(saveFile);
        try
        {
            //解压缩文件
            UnZipClass.UnZip(saveFile, ServerPath, "");
            //导入旧用户库
            if (File.Exists(ServerPath + "/DbBackup/Userdb/Userdb.db"))
            {
                // The nested Userdb folder is the layout btnAll_Click writes. A Userdb.db lying
                // directly in DbBackup is accepted as a second layout, and if neither exists the
                // user database is left unchanged.
                ImportOldData(ServerPath + "/DbBackup/Userdb/Userdb.db");
            }
            else if (File.Exists(ServerPath + "/DbBackup/Userdb.db"))
            {
                ImportOldData(ServerPath + "/DbBackup/Userdb.db");
            }
            //数据还原，先删除目录中源文件。
            //1.删除ExamLog
            //2.删除ExamMaindb
            if (Directory.Exists(ServerPath + "/ExamLog"))
            {
                // Existing exam files are dropped before the archived ones are copied in;
                // deletefile removes the folder itself, so it is recreated right after.
                deletefile(ServerPath + "/ExamLog");
            }
            Directory.CreateDirectory(ServerPath + "/ExamLog");

            if (Directory.Exists(ServerPath + "/ExamMaindb"))
            {
                deletefile(ServerPath + "/ExamMaindb");
            }
            Directory.CreateDirectory(ServerPath + "/ExamMaindb");

            if (!Directory.Exists(ServerPath + "/ExamLog"))
            {
                Directory.CreateDirectory(ServerPath + "/ExamLog");
            }
            //从新导入数据库数据
            if (Directory.Exists(ServerPath + "/DbBackup/ExamLog"))
            {
                // The destination folder was just emptied, so each archived log file is copied
                // once.
                string[] files = Directory.GetFiles(ServerPath + "/DbBackup/ExamLog");
                foreach (string PathLog in files)
                {
                    string str = Path.GetFileName(PathLog);
                    string desfile = ServerPath + "/ExamLog/" + str;
                    if (!File.Exists(desfile))
                    {
                        File.Copy(PathLog, desfile);
                    }
                }
            }
            //在服务器网站目录中导入数据库数据
            try
            {
                if (!Directory.Exists(ServerPath + "/ExamMaindb"))
                {
                    Directory.CreateDirectory(ServerPath + "/ExamMaindb");
                }
                if (Directory.Exists(ServerPath + "/DbBackup/ExamMaindb"))
                {
                    string[] files = Directory.GetFiles(ServerPath + "/DbBackup/ExamMaindb");
                    foreach (string PathMain in files)
                    {
                        string str = Path.GetFileName(PathMain);
                        string desfile = ServerPath + "/ExamMaindb/" + str;
                        if (!File.Exists(desfile))
                        {
                            File.Copy(PathMain, desfile);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Response.Write("<script language=javascript>alert('更新失败,原因:'" + ex.Message + ")</script>");
                return;
            }
            //清理临时文件。
            deletefile(ServerPath + "/DbBackup");
            //删除上传文件
            File.Delete(saveFile);
            //弹出成功提示
            Response.Write("<script language=javascript>alert('还原成功')</script>");
        }
        catch (Exception ex)
        {
            //清理临时文件。
            deletefile(ServerPath + "/DbBackup");
            //删除上传文件
            File.Delete(saveFile);
            // Also reached when ImportOldData rolls back and rethrows, so a failed table import
            // still triggers the cleanup above and this message.
            prg.ShowMSG(this, "更新失败,原因:" + ex.Message);
        }
    }
    /// <summary>
    /// Runs in two phases: first it adds columns an older backup file may lack, on the file's own
    /// connection. Then it attaches the file to the configured user database and, inside one
    /// transaction, replaces the main tables with the file's rows.
    /// </summary>
    private void ImportOldData(string saveFile)
    {
        #region 补齐旧库缺少的字段

        // A missing file is skipped without any message.
        if (!File.Exists(saveFile)) return;
        string connDoc = "UseUTF16Encoding=True;Data Source=" + saveFile;
        SQLiteConnection conn = new SQLiteConnection(connDoc);
        conn.Open();

        SQLiteCommand Sqlcmd = new SQLiteCommand(conn);
        SQLiteCommand Sqlexe = new SQLiteCommand(conn);
        Sqlcmd.CommandText = string.Format(@"select UserIdCard from TestUser");
        try
        {
            // Probing a column: if UserIdCard is absent the statement fails to prepare with
            // SQLiteException, and only then is the column added with an empty default.
            Sqlcmd.ExecuteReader().Close();
        }
        catch (SQLiteException)
        {
            try
            {
                Sqlcmd.CommandText = string.Format("ALTER TABLE TestUser ADD UserIdCard VARCHAR(50) DEFAULT ''");
                Sqlcmd.ExecuteNonQuery();
            }
            catch (SQLiteException ex)
            {
                Response.Write("<script language=javascript>alert('更新失败,原因:'" + ex.Message + ")</script>");
            }
        }
        try
        {
            Sqlcmd.CommandText = @"select TKOpenPercent from UserSetting";
            // Same probe for UserSetting.TKOpenPercent; preparing the select is enough to fail on
            // an unknown column.
            Sqlcmd.ExecuteNonQuery();
        }
        catch (Exception)
        {
            try
            {
                Sqlexe.CommandText = string.Format("ALTER TABLE UserSetting ADD TKOpenPercent VARCHAR(50) DEFAULT ''");
                Sqlexe.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                Response.Write("<script language=javascript>alert('更新失败,原因:'" + ex.Message + ")</script>");
            }
        }
        // The upgrade connection is closed before the same file is attached to the main database
        // below.
        conn.Close();
        Sqlcmd.Dispose();
        Sqlexe.Dispose();

        #endregion
 
        #region 主程序
        //连接主库
        string ConnDestDoc = System.Configuration.ConfigurationSettings.AppSettings["UserdbConnStr"];
        // The app setting holds a virtual path, which is mapped to a physical file for the Data
        // Source.
        ConnDestDoc = "UseUTF16Encoding=True;Data Source=" + HttpContext.Current.Server.MapPath(ConnDestDoc);
        conn = new SQLiteConnection(ConnDestDoc);
        conn.Open();
        Sqlcmd = new SQLiteCommand(conn);
        Sqlexe = new SQLiteCommand(conn);
        //附加数据库
        string sqlAttach = "ATTACH @saveFile AS userdb";
        Sqlcmd.CommandText = sqlAttach;
        Sqlcmd.Parameters.AddWithValue("@saveFile", saveFile);
        // SQLite accepts an expression for the ATTACH file name, so the path is bound as a
        // parameter. ATTACH cannot run inside a transaction, so it precedes BeginTransaction.
        Sqlcmd.ExecuteNonQuery();
        Sqlcmd.Parameters.Clear();
        SQLiteTransaction trans = conn.BeginTransaction();
        try
        {
            #region 导入基础表

            // All fifteen tables are emptied before the inserts, so the import replaces rather
            // than merges. Because this happens inside the transaction, a rollback restores the
            // old rows.
            Sqlcmd.CommandText = "DELETE FROM AdminLogin"; Sqlcmd.ExecuteNonQuery();
            Sqlcmd.CommandText = "DELETE FROM AdminOperateLog"; Sqlcmd.ExecuteNonQuery();
            Sqlcmd.CommandText = "DELETE FROM Duty"; Sqlcmd.ExecuteNonQuery();
            Sqlcmd.CommandText = "DELETE FROM ExamLog"; Sqlcmd.ExecuteNonQuery();
            Sqlcmd.CommandText = "DELETE FROM ExamReplyLog"; Sqlcmd.ExecuteNonQuery();
            Sqlcmd.CommandText = "DELETE FROM MyTemp"; Sqlcmd.ExecuteNonQuery();
            Sqlcmd.CommandText = "DELETE FROM Office"; Sqlcmd.ExecuteNonQuery();
            Sqlcmd.CommandText = "DELETE FROM RandExamLog"; Sqlcmd.ExecuteNonQuery();
            Sqlcmd.CommandText = "DELETE FROM RandExamRange"; Sqlcmd.ExecuteNonQuery();
            Sqlcmd.CommandText = "DELETE FROM RandExamReplyLog"; Sqlcmd.ExecuteNonQuery();
            Sqlcmd.CommandText = "DELETE FROM ReplyDetailLog"; Sqlcmd.ExecuteNonQuery();
            Sqlcmd.CommandText = "DELETE FROM ReplyLog"; Sqlcmd.ExecuteNonQuery();
            Sqlcmd.CommandText = "DELETE FROM TestUser"; Sqlcmd.ExecuteNonQuery();
            Sqlcmd.CommandText = "DELETE FROM UserKind"; Sqlcmd.ExecuteNonQuery();
            Sqlcmd.CommandText = "DELETE FROM UserSetting"; Sqlcmd.ExecuteNonQuery();

            try
            {
                Sqlexe.CommandText = @"select TKOpenPercent from [userdb].AdminLogin";
                Sqlexe.ExecuteNonQuery();
            }
            catch (Exception)
            {
                try
                {
                    Sqlexe.CommandText = string.Format("ALTER TABLE [userdb].AdminLogin ADD OnTime VARCHAR(50) DEFAULT ''");
                    Sqlexe.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    Response.Write("<script language=javascript>alert('更新失败,原因:'" + ex.Message + ")</script>");
                }
            }

            // SELECT * inserts by position, so each attached table must have the same column count
            // and order as its main-database counterpart or the insert fails and the whole import
            // rolls back.
            Sqlcmd.CommandText = "INSERT INTO AdminLogin SELECT * FROM [userdb].AdminLogin"; Sqlcmd.ExecuteNonQuery();
            Sqlcmd.CommandText = "INSERT INTO AdminOperateLog SELECT * FROM [userdb].AdminOperateLog"; Sqlcmd.ExecuteNonQuery();
            Sqlcmd.CommandText = "INSERT INTO Duty SELECT * FROM [userdb].Duty"; Sqlcmd.ExecuteNonQuery();
            Sqlcmd.CommandText = "INSERT INTO ExamLog SELECT * FROM [userdb].ExamLog"; Sqlcmd.ExecuteNonQuery();
            Sqlcmd.CommandText = "INSERT INTO ExamReplyLog SELECT * FROM [userdb].ExamReplyLog"; Sqlcmd.ExecuteNonQuery();
            Sqlcmd.CommandText = "INSERT INTO MyTemp SELECT * FROM [userdb].MyTemp"; Sqlcmd.ExecuteNonQuery();
            Sqlcmd.CommandText = "INSERT INTO Office SELECT * FROM [userdb].Office"; Sqlcmd.ExecuteNonQuery();
            Sqlcmd.CommandText = "INSERT INTO RandExamLog SELECT * FROM [userdb].RandExamLog"; Sqlcmd.ExecuteNonQuery();
            // Only seven columns come from the backup. Style, Explain, Type, Sortid and Score get
            // the placeholders 'A', 'ATEST', 'ATEST', 1 and 0, which RandExamRange later
            // overwrites where a matching Style row is found.
            Sqlcmd.CommandText = "INSERT INTO RandExamRange(RandExamRangeID,RandExamLogID,Sbjid,Styleid,TestNum,Cptid,TKID,Style,[Explain],Type,Sortid,Score) SELECT RandExamRangeID,RandExamLogID,Sbjid,Styleid,TestNum,Cptid,TKID,'A','ATEST','ATEST',1,0 FROM [userdb].RandExamRange"; Sqlcmd.ExecuteNonQuery();
            Sqlcmd.CommandText = "INSERT INTO RandExamReplyLog SELECT * FROM [userdb].RandExamReplyLog"; Sqlcmd.ExecuteNonQuery();
            Sqlcmd.CommandText = "INSERT INTO ReplyDetailLog SELECT * FROM [userdb].ReplyDetailLog"; Sqlcmd.ExecuteNonQuery();
            Sqlcmd.CommandText = "INSERT INTO ReplyLog SELECT * FROM [userdb].ReplyLog"; Sqlcmd.ExecuteNonQuery();
            Sqlcmd.CommandText = "INSERT INTO TestUser SELECT * FROM [userdb].TestUser"; Sqlcmd.ExecuteNonQuery();
            Sqlcmd.CommandText = "INSERT INTO UserKind SELECT * FROM [userdb].UserKind"; Sqlcmd.ExecuteNonQuery();

            string Version="4.1.1", VersionContent = "1、RandExamRange表新增字段：Style,Explain,Type,Sortid,Score；" +
                            "2、UserSetting表新增字段：Version,VersionContent；3、新增表AdminLogin和AdminOperateLog";

            // Version and VersionContent take the literals above for every row. TKOpenPercent
            // comes from the backup, where the first phase guaranteed the column exists.
            Sqlcmd.CommandText = string.Format("INSERT INTO UserSetting (UserSettingID,IsTrainTestNeedLogin,Version,VersionContent,TKOpenPercent) " +
                                                "SELECT UserSettingID,IsTrainTestNeedLogin,'{0}','{1}',TKOpenPercent FROM [userdb].UserSetting", Version, VersionContent);
            Sqlcmd.ExecuteNonQuery();

            #endregion

            trans.Commit(); //提交事务
        }
        catch (Exception ex)
        {
            trans.Rollback();   //事务回滚
            prg.ShowMSG(this.Page, "操作失败! 原因：" + ex);
            // Rethrown after rollback so btnReAll_Click's outer catch removes the temporary files
            // and reports the failure.
            throw;
        }
        finally
        {
            // Runs on success and after rollback alike: detach, close, delete the imported file,
            // then refill range fields and write the operate log.
            Sqlcmd.CommandText = "DETACH userdb"; Sqlcmd.ExecuteNonQuery();
            conn.Close();
            if (File.Exists(saveFile)) File.Delete(saveFile);
            //更新RandExamRange
            RandExamRange();
            //记录日志
            prg.AddOperateLog(this.Page, "导入数据库，文件：" + saveFile, "");
        }
        #endregion
    }
    /// <summary>
    /// For each RandExamRange row, the Style row matching Styleid is fetched with
    /// EvviTro.db.CreateDataTable using the row's TKID. Its Style, Explain, Type, Score and Sortid
    /// are then written back into that range row.
    /// </summary>
    private void RandExamRange()
    {
        //查询出所有的随机试卷范围记录
        string strSql = "select * from RandExamRange";
        DataTable dt = EvviTro.Userdb.CreateDataTable(strSql);
        foreach (DataRow dr in dt.Rows)
        {
            try
            {
                string RandExamRangeID = dr["RandExamRangeID"].ToString();
                // A TKID that is not an integer throws here; the empty catch skips that row and
                // the loop goes on.
                int TKID = int.Parse(dr["TKID"].ToString());
                string Styleid = dr["Styleid"].ToString();
                //处理节点数据表
                strSql = "select * from Style where Styleid=" + Styleid;
                DataTable tb = EvviTro.db.CreateDataTable(strSql, TKID);
                // Rows with no matching Style keep the placeholder values from the import.
                if (tb.Rows.Count == 0)
                    continue;
                // Single quotes are doubled so text fits inside a quoted SQL literal, e.g. a'b
                // becomes a''b. Score and Sortid are inserted unquoted as numbers.
                string Style = tb.Rows[0]["Style"].ToString().Replace("'", "''");
                string Explain = tb.Rows[0]["Explain"].ToString().Replace("'", "''");
                string Type = tb.Rows[0]["Type"].ToString().Replace("'", "''");
                string Score = tb.Rows[0]["Score"].ToString();
                string Sortid = tb.Rows[0]["Sortid"].ToString();
                strSql = string.Format("update RandExamRange set Style='{0}', [Explain]='{1}', Type='{2}', Score={3}, Sortid={4} where RandExamRangeID={5}",
                                        Style, Explain, Type, Score, Sortid, RandExamRangeID);
                EvviTro.Userdb.ExecuteSQL(strSql);
            }
            catch (Exception)
            {
            }
        }
    }
}
