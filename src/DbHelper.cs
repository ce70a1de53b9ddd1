/*
 * Runs SQL against a question-bank SQLite file chosen by TKID. Every call first looks up the bank
 * in the TK table of Userdb to build the file path. It then opens a fresh connection, which Fill
 * or Execute close when done. Fill and Execute are also the shared workers behind Userdb and
 * behind BaseDbClass when no transaction is open.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Web;
using EvviTro;

/// <summary>
/// DbHelper 题库数据库的基本操作（页面中亦称 EvviTro.db）
/// 题库文件由 TK 表的 AppEName 确定，目录由 web.config 的 TKDbDir 设定
/// </summary>
public class DbHelper
{
    public DbHelper()
    {
    }

    //题库文件的完整路径；DbKind 不为 1 或无此题库时返回 ""
    public static string GetTKFileName(int TKID)
    {
        DataTable dt = Userdb.CreateDataTable("SELECT AppEName,DbKind FROM TK WHERE TKID=" + TKID.ToString());
        // A missing TK row or any DbKind other than 1 yields "", which GetConnectionString turns
        // into an exception.
        if (dt.Rows.Count == 0 || Convert.ToInt32(dt.Rows[0]["DbKind"].ToString()) != 1)
        {
            return "";
        }
        string dir = HttpContext.Current.Server.MapPath(ConfigurationManager.AppSettings["TKDbDir"]);
        // For AppEName "Math" the result is the mapped TKDbDir folder joined with "Math.dll".
        return Path.Combine(dir, dt.Rows[0]["AppEName"].ToString() + ".dll");
    }

    public static string GetConnectionString(int TKID)
    {
        string fileName = GetTKFileName(TKID);
        if (fileName == "" || !File.Exists(fileName))
        {
            throw new Exception(string.Format("题库文件不存在（TKID={0}）", TKID));
        }
        return "UseUTF16Encoding=True;Data Source=" + fileName;
    }

    public static SQLiteConnection CreateConnection(int TKID)
    {
        //建立连接（由调用者打开）
        return new SQLiteConnection(GetConnectionString(TKID));
    }

    /// <summary>
    /// Unlike Userdb.GetMaxID, the field name comes first and the table name second.
    /// </summary>
    public static int GetMaxID(string IDFieldName, string TalbeName, int TKID)
    {
        string s = string.Format("SELECT MAX({0}) FROM {1}", IDFieldName, TalbeName);
        DataTable dt = CreateDataTable(s, TKID);
        DataRow dr = dt.Rows[0];
        if (dr[0].ToString() != "")
        {
            return Convert.ToInt32(dr[0].ToString());
        }
        else
        {
            // An empty value means MAX returned NULL, so the table has no rows.
            return 0;
        }
    }

    public static DataTable CreateDataTable(string que, int TKID)
    {
        return Fill(CreateConnection(TKID), que);
    }

    public static void ExecuteSQL(string query, int TKID)
    {
        Execute(CreateConnection(TKID), query);
    }

    //在给定连接上查询，用后关闭连接
    public static DataTable Fill(SQLiteConnection conn, string que)
    {
        SQLiteDataAdapter MyAdapter = new SQLiteDataAdapter();
        MyAdapter.SelectCommand = new SQLiteCommand(que, conn);
        DataSet MyDataSet = new DataSet();
        try
        {
            // The adapter opens the closed connection itself for the fill; the finally block still
            // closes it, also when the query fails.
            MyAdapter.Fill(MyDataSet, "thc");
            return MyDataSet.Tables["thc"];
        }
        catch (Exception ex)
        {
            throw new Exception(string.Format("SQL语句：[{0}],错误信息：[{1}]", que, ex.Message));
        }
        finally
        {
            conn.Close();
        }
    }

    //在给定连接上执行，用后关闭连接
    public static void Execute(SQLiteConnection conn, string query)
    {
        // Execute opens the connection itself because ExecuteNonQuery, unlike the adapter, needs
        // an open connection.
        conn.Open();
        SQLiteCommand cmd = new SQLiteCommand(query, conn);
        try
        {
            cmd.ExecuteNonQuery();
        }
        catch (Exception e)
        {
            throw new Exception(string.Format("SQL语句：[{0}],错误信息：[{1}]", query, e.Message));
        }
        finally
        {
            conn.Close();
        }
    }
}

namespace EvviTro
{
    /// <summary>
    /// Adds no members; calls made through this name reach the same static methods.
    /// </summary>
    public class db : DbHelper
    {
    }
}
