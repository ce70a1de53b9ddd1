/*
 * Runs SQL against one SQLite file whose path is fixed at construction. Outside a transaction,
 * each call hands a new connection to DbHelper.Fill or DbHelper.Execute, which close it
 * afterwards. After BeginTransaction, every call goes through the shared FConn and FTrans until
 * Commit or Rollback. The connection stays open after Commit or Rollback and is reused by the next
 * BeginTransaction, so callers finish with CloseConnection or Dispose.
 */
using System;
using System.Data;
using System.Data.SQLite;

/// <summary>
/// BaseDbClass 一个 SQLite 数据库文件的基本操作（ExamLogTestdb、RandExamLogTestdb 的基类）
/// 事务中所有操作共用一个连接；事务外每次操作打开并关闭连接
/// </summary>
public class BaseDbClass : IDisposable
{
    private string FDbFileName;
    private SQLiteConnection FConn;
    /// <summary>
    /// Non-null only between BeginTransaction and Commit, Rollback or CloseConnection; whether it
    /// is set decides which path CreateDataTable and ExecuteSQL take.
    /// </summary>
    private SQLiteTransaction FTrans;

    public BaseDbClass(string dbFileName)
    {
        this.FDbFileName = dbFileName;
    }

    public SQLiteConnection CreateConnection()
    {
        return new SQLiteConnection("UseUTF16Encoding=True;Data Source=" + FDbFileName);
    }

    public DataTable CreateDataTable(string que)
    {
        if (FTrans == null)
        {
            return DbHelper.Fill(CreateConnection(), que);
        }
        SQLiteDataAdapter MyAdapter = new SQLiteDataAdapter(new SQLiteCommand(que, FConn, FTrans));
        DataTable dt = new DataTable("thc");
        try
        {
            MyAdapter.Fill(dt);
            return dt;
        }
        catch (Exception ex)
        {
            // The SQL text goes into the message so a failing statement can be traced; the
            // original exception is not kept as the inner exception.
            throw new Exception(string.Format("SQL语句：[{0}],错误信息：[{1}]", que, ex.Message));
        }
    }

    public void ExecuteSQL(string query)
    {
        if (FTrans == null)
        {
            DbHelper.Execute(CreateConnection(), query);
            return;
        }
        try
        {
            new SQLiteCommand(query, FConn, FTrans).ExecuteNonQuery();
        }
        catch (Exception e)
        {
            throw new Exception(string.Format("SQL语句：[{0}],错误信息：[{1}]", query, e.Message));
        }
    }

    public int GetMaxID(string IDFieldName, string TalbeName)
    {
        DataTable dt = CreateDataTable(string.Format("SELECT MAX({0}) FROM {1}", IDFieldName, TalbeName));
        string s = dt.Rows[0][0].ToString();
        // MAX over an empty table is NULL, which reads back as "" and gives 0; with IDs 3 and 17
        // the result is 17.
        return s != "" ? Convert.ToInt32(s) : 0;
    }

    public void BeginTransaction()
    {
        // A second BeginTransaction while one is open does nothing, so nested callers share the
        // outer transaction and the first Commit ends it.
        if (FTrans != null)
        {
            return;
        }
        if (FConn == null)
        {
            FConn = CreateConnection();
            FConn.Open();
        }
        FTrans = FConn.BeginTransaction();
    }

    public void Commit()
    {
        if (FTrans != null)
        {
            FTrans.Commit();
            FTrans = null;
        }
    }

    public void Rollback()
    {
        if (FTrans != null)
        {
            FTrans.Rollback();
            FTrans = null;
        }
    }

    public void CloseConnection()
    {
        if (FTrans != null)
        {
            FTrans.Dispose();
            FTrans = null;
        }
        if (FConn != null)
        {
            FConn.Close();
            FConn = null;
        }
    }

    public void Dispose()
    {
        try
        {
            // Errors while closing are swallowed; a transaction still open at this point is
            // dropped without Commit.
            CloseConnection();
        }
        catch
        {
        }
    }
}
