/*
 * Replaces the personnel tables of the configured user database with those from an uploaded .db
 * file. The upload is saved under the image folder, attached as userdb, and Duty, Office,
 * TestUser, UserKind and UserSetting are cleared and refilled in one transaction. The uploaded
 * file is then deleted, and only a successful import is logged and reported.
 */
using System;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using EvviTro;
using System.Data.SQLite;
using System.IO;

public partial class Admin_InputOldDB : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        Admin_CheckLogin.CheckLogin(this);
    }
    protected void btnCover_Click(object sender, EventArgs e)
    {
        //是否选择数据文件
        if (FileUpload2.FileName == "")
        {
            prg.ShowMSG(this.Page, "请选择数据文件!");
            return;
        }
        //是否为数据库文件
        string sExtension = System.IO.Path.GetExtension(FileUpload2.FileName);
        // The extension compare is case-sensitive with two cases allowed: ".db" and ".DB" pass,
        // while ".Db" is rejected.
        if (sExtension != ".db" && sExtension != ".DB")
        {
            prg.ShowMSG(this.Page, "文件类型有误,请选择扩展名为.db的数据库文件!");
            return;
        }
        //上传文件路径
        string visPhysicalPath = "image/" + FileUpload2.FileName;
        // The path keeps the client's file name inside the image folder.
        visPhysicalPath = System.Web.HttpContext.Current.Server.MapPath(visPhysicalPath);

        //保存上传文件
        FileUpload2.SaveAs(visPhysicalPath);

        //执行导入数据库功能
        string ConnStr = System.Configuration.ConfigurationSettings.AppSettings["UserdbConnStr"];
        ConnStr = "UseUTF16Encoding=True;Data Source=" + System.Web.HttpContext.Current.Server.MapPath(ConnStr);
        SQLiteConnection Conn = new SQLiteConnection(ConnStr);
        Conn.Open();
        SQLiteCommand cmd = new SQLiteCommand(Conn);
        // The attach happens before BeginTransaction because SQLite does not allow ATTACH inside a
        // transaction.
        string strSQL = "ATTACH @DbFile AS userdb";
        cmd.CommandText = strSQL;
        cmd.Parameters.AddWithValue("@DbFile", visPhysicalPath);
        cmd.ExecuteNonQuery();
        cmd.Parameters.Clear();

        bool bSuccess = true;
        SQLiteTransaction tran = Conn.BeginTransaction();
        try
        {
            //数据库事务开始
            //采用先删除后插入的方式
            cmd.CommandText = "DELETE FROM Duty";
            cmd.ExecuteNonQuery();
            
            cmd.CommandText = "DELETE FROM Office";
            cmd.ExecuteNonQuery();
            
            cmd.CommandText = "DELETE FROM TestUser";
            cmd.ExecuteNonQuery();
            
            cmd.CommandText = "DELETE FROM UserKind";
            cmd.ExecuteNonQuery();
            
            cmd.CommandText = "DELETE FROM UserSetting";
            cmd.ExecuteNonQuery();
            
            cmd.CommandText = "INSERT INTO Duty SELECT * FROM [userdb].Duty";
            cmd.ExecuteNonQuery();
            
            cmd.CommandText = "INSERT INTO Office SELECT * FROM [userdb].Office";
            cmd.ExecuteNonQuery();
            
            cmd.CommandText = "INSERT INTO TestUser SELECT * FROM [userdb].TestUser";
            cmd.ExecuteNonQuery();
            
            cmd.CommandText = "INSERT INTO UserKind SELECT * FROM [userdb].UserKind";
            cmd.ExecuteNonQuery();
            /*导入时注意*/
            cmd.CommandText = "INSERT INTO UserSetting (UserSettingID,IsTrainTestNeedLogin) SELECT UserSettingID,IsTrainTestNeedLogin FROM [userdb].UserSetting";
            cmd.ExecuteNonQuery();
            //没有出错时执行
            tran.Commit();
        }
        catch (Exception)
        {
            //发生错误时回滚数据库
            tran.Rollback();
            prg.ShowMSG(this.Page, "操作失败!");
            bSuccess = false;
        }
        finally
        {
            // Detach runs after rollback as well, so the connection closes without the attached
            // file.
            string strDetach = "DETACH userdb";
            cmd.CommandText = strDetach;
            cmd.ExecuteNonQuery();
            Conn.Close();
        }
        //直接删除上传文件
        if (File.Exists(visPhysicalPath))
        {
            // The upload is removed whether the import succeeded or was rolled back.
            File.Delete(visPhysicalPath);
        }
        if (bSuccess)
        {
            ///记录日志
            prg.AddOperateLog(this.Page, "导入数据库，文件：" + visPhysicalPath, "");
            prg.ShowMSG(this.Page, "操作成功!");
        }
    }
}
