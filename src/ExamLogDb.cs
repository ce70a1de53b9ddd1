/*
 * Manages per-exam SQLite files kept under the web application: it builds their physical paths,
 * creates them with fixed table schemas, copies reply detail rows into a connection from
 * EvviTro.Userdb, and removes files after backing them up. Paths come from HttpContext.Current, so
 * the path and delete methods need a current HTTP request. Every delete method follows the same
 * steps: ensure a BackupExam folder and a per-day subfolder exist, copy the file in under a
 * timestamped name, then delete the source. The helpers at the end (connection string,
 * CreateDataBase, CreateDataTable, ExecuteSQL) are what the schema and read methods call, and each
 * of these opens and closes its own connection per call.
 */
using System;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

/// <summary>
/// All members are static, so the empty constructor is never needed to use them.
/// </summary>
public class ExamLogdb
{
    public ExamLogdb()
    {
    }

    /// <summary>
    /// Formats both ids into a relative name and maps it through Server.MapPath against the current
    /// request, e.g. ids 5 and 12 give the physical path of "ExamLog\RandExamLog_5_12.db".
    /// </summary>
    public static string GetRandExamDbName(int RandExamLogID, int RandExamReplyLogID)
    {
        string DbName = "ExamLog\\RandExamLog_{0}_{1}.db";

        DbName = string.Format(DbName, RandExamLogID, RandExamReplyLogID);
        DbName = HttpContext.Current.Server.MapPath(DbName);

        return DbName;
    }

    /// <summary>
    /// Same mapping as GetRandExamDbName but with the "ExamLog_" prefix, e.g. ids 3 and 9 map
    /// "ExamLog\ExamLog_3_9.db".
    /// </summary>
    public static string GetExamDbName(int ExamLogID, int ExamReplyLogID)
    {
        string DbName = "ExamLog\\ExamLog_{0}_{1}.db";

        DbName = string.Format(DbName, ExamLogID, ExamReplyLogID);
        DbName = HttpContext.Current.Server.MapPath(DbName);

        return DbName;
    }

    /// <summary>
    /// Takes the id as a string and looks in ExamMaindb; if no file exists nothing is created,
    /// copied or deleted.
    /// </summary>
    public static void DelExamLogTest(string ExamLogID)
    {
        string DbName = "ExamMaindb\\ExamLogTest_{0}.db";
        DbName = string.Format(DbName, ExamLogID);
        DbName = HttpContext.Current.Server.MapPath(DbName);
        if (File.Exists(DbName))
        {
            // MapPath("") yields the physical folder of the current request, so BackupExam is
            // created beside the mapped files.
            string BackDir = HttpContext.Current.Server.MapPath("");
            if (!Directory.Exists(BackDir + "/BackupExam"))
            {
                Directory.CreateDirectory(BackDir + "/BackupExam");
            }
            BackDir = BackDir + "/BackupExam";
            string dir;
            // The subfolder joins the short date in the current culture with the id, so all
            // deletions for one id on one day share a folder.
            dir = DateTime.Now.ToShortDateString() + "_ExamLogID_" + ExamLogID.ToString();
            if (!Directory.Exists(BackDir + "/" + dir))
            {
                Directory.CreateDirectory(BackDir + "/" + dir);
            }
            // The backup name adds a timestamp to the second (hh is the 12-hour clock), so
            // repeated deletions on one day get separate files unless they fall in the same
            // second.
            BackDir = BackDir + "/" + dir + string.Format("\\ExamLogTest_{0}_{1}.db", ExamLogID, DateTime.Now.ToString("yyyy-MM-dd-hhmmss"));

            // A backup with the same name is removed first because File.Copy without an overwrite
            // flag throws when the target exists.
            if (File.Exists(BackDir))
            {
                File.Delete(BackDir);
            }
            // Copying before deleting means the data survives in the backup; if the copy throws,
            // the delete below is never reached and the source stays.
            File.Copy(DbName, BackDir);

            File.Delete(DbName);
        }
    }

    /// <summary>
    /// Same backup-then-delete steps as DelExamLogTest, but the backup name carries both ids while
    /// the day folder is named by RandExamLogID only.
    /// </summary>
    public static void DelRandExamLogTest(int RandExamLogID, int RandExamReplyLogID)
    {
        string DbName = "ExamMaindb\\RandExamLogTest_{0}_{1}.db";
        DbName = string.Format(DbName, RandExamLogID, RandExamReplyLogID);
        DbName = HttpContext.Current.Server.MapPath(DbName);
        if (File.Exists(DbName))
        {
            string BackDir = HttpContext.Current.Server.MapPath("");
            if (!Directory.Exists(BackDir + "/BackupExam"))
            {
                Directory.CreateDirectory(BackDir + "/BackupExam");
            }
            BackDir = BackDir + "/BackupExam";
            string dir;
            dir = DateTime.Now.ToShortDateString() + "_RandExamLogID_" + RandExamLogID.ToString();
            if (!Directory.Exists(BackDir + "/" + dir))
            {
                Directory.CreateDirectory(BackDir + "/" + dir);
            }
            BackDir = BackDir + "/" + dir + string.Format("\\RandExamLogTest_{0}_{1}_{2}.db", RandExamLogID, RandExamReplyLogID, DateTime.Now.ToString("yyyy-MM-dd-hhmmss"));

            if (File.Exists(BackDir))
            {
                File.Delete(BackDir);
            }
            File.Copy(DbName, BackDir);

            File.Delete(DbName);
        }
    }

    /// <summary>
    /// Removes the per-reply file named by GetRandExamDbName, grouping its backup under a folder
    /// that also names the user who owns the reply.
    /// </summary>
    public static void DelRandExamReplyDetailLog(int RandExamLogID, int RandExamReplyLogID)
    {
        string DbName = GetRandExamDbName(RandExamLogID, RandExamReplyLogID);
        if (File.Exists(DbName))
        {
            string BackDir = HttpContext.Current.Server.MapPath("");
            if (!Directory.Exists(BackDir + "/BackupExam"))
            {
                Directory.CreateDirectory(BackDir + "/BackupExam");
            }
            BackDir = BackDir + "/BackupExam";
            // The UserID comes from RandExamReplyLog through EvviTro.Userdb; if no row matches,
            // Rows[0] throws after BackupExam exists but before any copy, so the source file is
            // kept.
            DataTable dt = EvviTro.Userdb.CreateDataTable("select UserID from RandExamReplyLog where RandExamReplyLogID=" + RandExamReplyLogID);
            string UserID = dt.Rows[0]["UserID"].ToString();
            string dir;
            dir = DateTime.Now.ToShortDateString() + "_UserID_" + UserID + "_RandExamLogID_" + RandExamLogID;
            if (!Directory.Exists(BackDir + "/" + dir))
            {
                Directory.CreateDirectory(BackDir + "/" + dir);
            }
            // Backup name example: ids 4 and 17 give "RandExamLog_4_17_" followed by the timestamp
            // and ".db".
            BackDir = BackDir + "/" + dir + string.Format("\\RandExamLog_{0}_{1}_{2}.db", RandExamLogID, RandExamReplyLogID, DateTime.Now.ToString("yyyy-MM-dd-hhmmss"));


            if (File.Exists(BackDir))
            {
                File.Delete(BackDir);
            }
            File.Copy(DbName, BackDir);

            File.Delete(DbName);
        }
    }

    /// <summary>
    /// Counterpart of DelRandExamReplyDetailLog for the ExamLog file, looking the user up in
    /// ExamReplyLog.
    /// </summary>
    public static void DelExamReplyDetailLog(int ExamLogID, int ExamReplyLogID)
    {
        string DbName = GetExamDbName(ExamLogID, ExamReplyLogID);
        if (File.Exists(DbName))
        {
            string BackDir = HttpContext.Current.Server.MapPath("");
            if (!Directory.Exists(BackDir + "/BackupExam"))
            {
                Directory.CreateDirectory(BackDir + "/BackupExam");
            }
            BackDir = BackDir + "/BackupExam";
            // As above, a missing ExamReplyLog row makes Rows[0] throw before the file is copied
            // or deleted.
            DataTable dt = EvviTro.Userdb.CreateDataTable("select UserID from ExamReplyLog where ExamReplyLogID=" + ExamReplyLogID);
            string UserID = dt.Rows[0]["UserID"].ToString();
            string dir;
            dir = DateTime.Now.ToShortDateString() + "_UserID_" + UserID + "_ExamLogID_" + ExamLogID;
            if (!Directory.Exists(BackDir + "/" + dir))
            {
                Directory.CreateDirectory(BackDir + "/" + dir);
            }
            BackDir = BackDir + "/" + dir + string.Format("\\ExamLog_{0}_{1}_{2}.db", ExamLogID, ExamReplyLogID, DateTime.Now.ToString("yyyy-MM-dd-hhmmss"));

            if (File.Exists(BackDir))
            {
                File.Delete(BackDir);
            }
            File.Copy(DbName, BackDir);

            File.Delete(DbName);
        }
    }

    /// <summary>
    /// Copies every ExamReplyDetailLog row from the per-reply file into ExamReplyDetailLog on the
    /// EvviTro.Userdb connection; ExamReplyLogID is taken from the parameter, not the file, and
    /// UserScore, IsRight and IsGrade are not copied.
    /// </summary>
    public static void InsertFromTempExamReplyDetailLog(int ExamLogID, int ExamReplyLogID)
    {
        string DbName = GetExamDbName(ExamLogID, ExamReplyLogID);
        string query = "SELECT [AllTestid],[TableName],[TableID],[ChildTableID],[SelectOrder],[Answer],[Reply],[Score],[StyleID] FROM [ExamReplyDetailLog]";
        // CreateDataTable opens and closes its own connection to the file, so the source is fully
        // read into memory before any insert starts.
        DataTable dTable = CreateDataTable(query, DbName);
        SQLiteConnection Conn = EvviTro.Userdb.CreateConnection();
        Conn.Open();
        // All inserts share one transaction, so either every row from the file lands or none do.
        SQLiteTransaction tran = Conn.BeginTransaction();
        SQLiteCommand cm = new SQLiteCommand();
        cm.Connection = Conn;
        try
        {
            foreach (DataRow dr in dTable.Rows)
            {
                // Each value goes through ToString and int.Parse, so a NULL column becomes "" and
                // throws FormatException, which leads to the rollback below.
                int AllTestid = int.Parse(dr["AllTestid"].ToString());
                string TableName = dr["TableName"].ToString().Trim();
                int TableID = int.Parse(dr["TableID"].ToString());
                int ChildTableID = int.Parse(dr["ChildTableID"].ToString());
                string SelectOrder = dr["SelectOrder"].ToString().Trim();
                string Answer = dr["Answer"].ToString().Trim();
                string Reply = dr["Reply"].ToString().Trim();
                double Score = Convert.ToDouble(dr["Score"].ToString());
                int StyleID = int.Parse(dr["StyleID"].ToString());
                query = "INSERT INTO ExamReplyDetailLog " +
                                              " (ExamReplyLogID,AllTestid,TableName,[TableID],ChildTableID,SelectOrder,Answer,Reply,Score,StyleID) " +
                                              " VALUES (@ExamReplyLogID, @AllTestid, @TableName,@TableID,@ChildTableID,@SelectOrder, @Answer, @Reply, @Score, @StyleID)";
                cm.CommandText = query;
                // The same command object is reused for every row, so its parameters are cleared
                // before the new values are added.
                cm.Parameters.Clear();
                cm.Parameters.AddWithValue("@ExamReplyLogID", ExamReplyLogID);
                cm.Parameters.AddWithValue("@AllTestid", AllTestid);
                cm.Parameters.AddWithValue("@TableName", TableName);
                cm.Parameters.AddWithValue("@TableID", TableID);
                cm.Parameters.AddWithValue("@ChildTableID", ChildTableID);
                cm.Parameters.AddWithValue("@SelectOrder", SelectOrder);
                cm.Parameters.AddWithValue("@Answer", Answer);
                cm.Parameters.AddWithValue("@Reply", Reply);
                cm.Parameters.AddWithValue("@Score", Score);
                cm.Parameters.AddWithValue("@StyleID", StyleID);
                cm.ExecuteNonQuery();
            }
            tran.Commit();
        }
        catch (Exception ex)
        {
            // On any failure the rows already inserted are undone before the exception is raised
            // again.
            tran.Rollback();
            throw ex;
        }
        finally
        {
            // The connection is closed whether the copy committed or failed.
            Conn.Close();
        }
    }

    /// <summary>
    /// Recreates the per-reply RandExamReplyDetailLog file from scratch; any existing file at
    /// DbName is lost.
    /// </summary>
    public static void CreateTempRandExamLogDataBase(string DbName)
    {
        if (File.Exists(DbName))
        {
            File.Delete(DbName);
        }
        CreateDataBase(DbName);


        // The unique index over reply id, AllTestid, TableName, TableID and ChildTableID makes a
        // second insert of the same question for one reply fail; UserScore is NOT NULL with no
        // default, so inserts must supply it.
        string query = @" CREATE TABLE RandExamReplyDetailLog ( RandExamReplyDetailLogID INTEGER PRIMARY KEY, RandExamReplyLogID INTEGER NOT NULL, AllTestid INTEGER NOT NULL, TableName VARCHAR(20) NOT NULL, [TableID] INTEGER NOT NULL, ChildTableID INTEGER NOT NULL, SelectOrder VARCHAR(6) NOT NULL, Answer MEMO NOT NULL, Reply MEMO, Score FLOAT NOT NULL, UserScore FLOAT NOT NULL, IsRight BOOLEAN DEFAULT FALSE NOT NULL, IsGrade BOOLEAN DEFAULT FALSE NOT NULL, StyleID INTEGER NOT NULL ); CREATE UNIQUE INDEX UI_RandExamReplyDetailLog ON RandExamReplyDetailLog (RandExamReplyLogID,AllTestid,TableName,TableID,ChildTableID);";
        ExecuteSQL(query, DbName);

        // Only the ReadOnly bit is cleared; other attributes are kept by masking the current
        // value.
        FileAttributes attributes = File.GetAttributes(DbName);
        attributes = attributes & (~FileAttributes.ReadOnly);
        File.SetAttributes(DbName, attributes);

    }


    /// <summary>
    /// Same as CreateTempRandExamLogDataBase, but builds the ExamReplyDetailLog table keyed by
    /// ExamReplyLogID.
    /// </summary>
    public static void CreateTempExamLogDataBase(string DbName)
    {
        if (File.Exists(DbName))
        {
            File.Delete(DbName);
        }

        CreateDataBase(DbName);

        string query = @" CREATE TABLE ExamReplyDetailLog ( ExamReplyDetailLogID INTEGER PRIMARY KEY, ExamReplyLogID INTEGER NOT NULL, AllTestid INTEGER NOT NULL, TableName VARCHAR(20) NOT NULL, [TableID] INTEGER NOT NULL, ChildTableID INTEGER NOT NULL, SelectOrder VARCHAR(6) NOT NULL, Answer MEMO NOT NULL, Reply MEMO, Score FLOAT NOT NULL, UserScore FLOAT NOT NULL, IsRight BOOLEAN DEFAULT FALSE NOT NULL, IsGrade BOOLEAN DEFAULT FALSE NOT NULL, StyleID INTEGER NOT NULL ); CREATE UNIQUE INDEX UI_ExamReplyDetailLog ON ExamReplyDetailLog (ExamReplyLogID,AllTestid,TableName,TableID,ChildTableID);";

        ExecuteSQL(query, DbName);

        FileAttributes attributes = File.GetAttributes(DbName);
        attributes = attributes & (~FileAttributes.ReadOnly);
        File.SetAttributes(DbName, attributes);
    }

    /// <summary>
    /// Builds an empty question-bank schema in a fresh file, one ExecuteSQL call per table; a
    /// failing statement stops the method and leaves the tables created so far.
    /// </summary>
    public static void CreateExamLogTest(string DbName)
    {
        if (File.Exists(DbName))
        {
            File.Delete(DbName);
        }

        CreateDataBase(DbName);

        string creatSql = "CREATE TABLE A3Test (A3Testid INTEGER NOT NULL PRIMARY KEY, FrontTitle TEXT);";

        ExamLogdb.ExecuteSQL(creatSql, DbName);

        // ItemNum must be 3 to 15, which matches the fifteen option columns A through O.
        creatSql = "CREATE TABLE A3TestItem (A3TestItemID INTEGER NOT NULL PRIMARY KEY,A3TestID INTEGER NOT NULL,MainTitle VARCHAR(400),ItemOrder INTEGER NOT NULL,A VARCHAR(400),B VARCHAR(400),C VARCHAR(400),D VARCHAR(400),E VARCHAR(400),F VARCHAR(400),G VARCHAR(400),H VARCHAR(400),I VARCHAR(400),J VARCHAR(400),K VARCHAR(400),L VARCHAR(400),M VARCHAR(400),N VARCHAR(400),O VARCHAR(400),Answer VARCHAR(15) NOT NULL,ItemNum INTEGER NOT NULL CHECK (ItemNum>2 and ItemNum<16),Imgid INTEGER DEFAULT -1 NOT NULL,EplID INTEGER  DEFAULT -1 NOT NULL,OrderID INTEGER DEFAULT 1 NOT NULL,OldTestNum INTEGER DEFAULT -1 NOT NULL,OldA3TestItemID INTEGER NOT NULL);";
        ExamLogdb.ExecuteSQL(creatSql, DbName);

        // AllTest carries TableName and TableID for each question, with an index on TableID for
        // lookups by that column.
        creatSql = "CREATE TABLE AllTest (AllTestid INTEGER NOT NULL PRIMARY KEY,TableName VARCHAR(20) NOT NULL,[TableID] INTEGER NOT NULL,StyleID INTEGER NOT NULL, CptID INTEGER NOT NULL,EplID INTEGER DEFAULT -1 NOT NULL,Imgid INTEGER DEFAULT -1 NOT NULL,New INTEGER DEFAULT -1 NOT NULL,OrderID INTEGER DEFAULT 1 NOT NULL,TestedNum INTEGER DEFAULT 0 NOT NULL,IsFav BOOLEAN DEFAULT FALSE NOT NULL, Star INTEGER DEFAULT 0 NOT NULL,UserNoteID INTEGER DEFAULT -1 NOT NULL,IsRight BOOLEAN DEFAULT FALSE NOT NULL,SbjID INTEGER DEFAULT -1 NOT NULL,SrcID INTEGER DEFAULT -1 NOT NULL,BookInfoID INTEGER DEFAULT -1 NOT NULL,OldTestNum INTEGER DEFAULT -1 NOT NULL,BeginPageNum INTEGER DEFAULT -1 NOT NULL,BaseCptID INTEGER DEFAULT -1 NOT NULL,Difficulty VARCHAR(20),TKID INTEGER NOT NULL,OldAllTestid INTEGER NOT NULL,[OldTableID] INTEGER NOT NULL);CREATE INDEX AllTest_TableID ON [AllTest] ([TableID]);";
        ExamLogdb.ExecuteSQL(creatSql, DbName);


        // ItemNum 3 to 6 fits the six option columns A to F; Answer is a single letter or '?'.
        creatSql = "CREATE TABLE ATest (ATestid INTEGER NOT NULL PRIMARY KEY,Maintitle TEXT,A VARCHAR(400),B VARCHAR(400),C VARCHAR(400),D VARCHAR(400),E VARCHAR(400),F VARCHAR(400),Answer VARCHAR(1) NOT NULL CHECK (Answer in ('A','B','C','D','E','F','?')),ItemNum INTEGER NOT NULL CHECK (ItemNum>2 and ItemNum<7));";

        ExamLogdb.ExecuteSQL(creatSql, DbName);

        creatSql = "CREATE TABLE BTest (BTestID INTEGER NOT NULL PRIMARY KEY,MainTitle VARCHAR(400),A VARCHAR(400),B VARCHAR(400),C VARCHAR(400),D VARCHAR(400),E VARCHAR(400),F VARCHAR(400),ItemNum INTEGER NOT NULL CHECK (ItemNum>2 and ItemNum<7));";
        ExamLogdb.ExecuteSQL(creatSql, DbName);

        // A BTestItem answer may be any letter from A to O or '?'.
        creatSql = "CREATE TABLE BTestItem (BTestItemID INTEGER NOT NULL PRIMARY KEY,BTestID INTEGER NOT NULL,BTitle VARCHAR(400) NOT NULL,ItemOrder INTEGER NOT NULL,Answer VARCHAR(1) NOT NULL CHECK (Answer in ('A','B','C','D','E','F','G','H','I','J','K','L','M','N','O','?')),Imgid INTEGER DEFAULT -1 NOT NULL,EplID INTEGER DEFAULT -1 NOT NULL,OrderID INTEGER DEFAULT 1 NOT NULL,OldTestNum INTEGER DEFAULT -1 NOT NULL,OldBTestItemID INTEGER NOT NULL);";
        ExamLogdb.ExecuteSQL(creatSql, DbName);

        creatSql = "CREATE TABLE Explain (Eplid INTEGER NOT NULL PRIMARY KEY,Explain TEXT,Imgid INTEGER DEFAULT -1 NOT NULL,TableName VARCHAR(20) NOT NULL,[TableID] INTEGER NOT NULL);";
        ExamLogdb.ExecuteSQL(creatSql, DbName);

        creatSql = "CREATE TABLE JDTest (JDTestid INTEGER NOT NULL PRIMARY KEY,MainTitle TEXT,Answer TEXT);";
        ExamLogdb.ExecuteSQL(creatSql, DbName);

        // Only two options, A and B, so the answer must be 'A', 'B' or '?'.
        creatSql = "CREATE TABLE PDTest (PDTestid INTEGER NOT NULL PRIMARY KEY,MainTitle VARCHAR(400),A VARCHAR(10),B VARCHAR(10),Answer VARCHAR(1) NOT NULL CHECK (Answer in ('A','B','?')));";
        ExamLogdb.ExecuteSQL(creatSql, DbName);


        // Type is limited to seven type codes, and the unique index allows each Style name once
        // per Type.
        creatSql = "CREATE TABLE Style (StyleID INTEGER NOT NULL PRIMARY KEY,Style VARCHAR(40) NOT NULL,Explain VARCHAR(400),Score FLOAT DEFAULT 1 NOT NULL,Type VARCHAR(20) NOT NULL CHECK (Type in ('ATEST','XTEST','A3TEST','BTEST','PDTEST','JDTEST','TKTEST')),Sortid INTEGER DEFAULT 1 NOT NULL,Enabled BOOLEAN DEFAULT TRUE NOT NULL,TKID INTEGER NOT NULL,OldStyleID INTEGER NOT NULL);CREATE UNIQUE INDEX UI_Style ON Style (Style, Type);";
        ExamLogdb.ExecuteSQL(creatSql, DbName);

        creatSql = "CREATE TABLE TKTest (TKTestid INTEGER NOT NULL PRIMARY KEY,MainTitle TEXT,Answer TEXT);";
        ExamLogdb.ExecuteSQL(creatSql, DbName);

        creatSql = "CREATE TABLE XTest (XTestid INTEGER NOT NULL PRIMARY KEY,Maintitle TEXT,A VARCHAR(400),B VARCHAR(400),C VARCHAR(400),D VARCHAR(400),E VARCHAR(400),F VARCHAR(400),Answer VARCHAR(6) NOT NULL CHECK (ItemNum>2 and ItemNum<7),ItemNum INTEGER NOT NULL);";
        ExamLogdb.ExecuteSQL(creatSql, DbName);

    }

    /// <summary>
    /// The path is appended unquoted after "Data Source="; the UTF-16 option only affects a
    /// database not yet initialized, such as the empty files CreateDataBase makes.
    /// </summary>
    public static string GetConnectionString(string DbName)
    {
        string ConnStr = "UseUTF16Encoding=True;Data Source=" + DbName;
        return ConnStr;
    }

    /// <summary>
    /// Replaces any existing file with a zero-byte file from SQLiteConnection.CreateFile; tables
    /// are added later through ExecuteSQL.
    /// </summary>
    public static void CreateDataBase(string DbName)
    {
        if (File.Exists(DbName))
        {
            File.Delete(DbName);
        }
        SQLiteConnection.CreateFile(DbName);
    }

    /// <summary>
    /// Returns an unopened connection; the caller opens and closes it.
    /// </summary>
    public static SQLiteConnection CreateConnection(string DbName)
    {
        string cs = GetConnectionString(DbName);
        SQLiteConnection cn = new SQLiteConnection(cs);
        return cn;
    }

    /// <summary>
    /// Table and column names are formatted straight into the SQL text. MAX over an empty table
    /// yields NULL, which reads as "" and returns 0; ids 3 and 8 return 8.
    /// </summary>
    public static int GetMaxID(string TalbeName, string IDFieldName, string DbName)
    {
        string query = "SELECT MAX({0}) FROM {1}";
        query = string.Format(query, IDFieldName, TalbeName);
        DataTable dt;
        dt = CreateDataTable(query, DbName);

        DataRow dr = dt.Rows[0];

        if (dr[0].ToString() != "")
        {
            return Convert.ToInt32(dr[0].ToString());
        }
        else
        {
            return 0;
        }
    }

    /// <summary>
    /// The adapter opens the closed connection for Fill itself; the result is the table named "thc"
    /// in a new DataSet, and failures are rethrown as a new Exception whose message holds the query
    /// text and the original message.
    /// </summary>
    public static DataTable CreateDataTable(string que, string DbName)
    {
        SQLiteConnection Conn = CreateConnection(DbName);

        SQLiteDataAdapter SQLPTR = new SQLiteDataAdapter();
        SQLPTR.SelectCommand = new SQLiteCommand(que, Conn);

        DataSet thds = new DataSet();

        try
        {
            SQLPTR.Fill(thds, "thc");
            return thds.Tables["thc"];
        }
        catch (Exception ex)
        {
            throw new Exception(string.Format("SQL语句：[{0}],错误信息：[{1}]", que, ex.Message));
        }
        finally
        {
            Conn.Close();
        }
    }

    /// <summary>
    /// The whole query runs in one ExecuteNonQuery call, so several statements separated by
    /// semicolons, like CREATE TABLE followed by CREATE INDEX, are executed together; errors are
    /// rethrown with the query text in the message.
    /// </summary>
    public static void ExecuteSQL(string query, string DbName)
    {
        SQLiteConnection Conn = CreateConnection(DbName);
        Conn.Open();
        SQLiteCommand cm = new SQLiteCommand(query, Conn);
        try
        {
            cm.ExecuteNonQuery();
        }
        catch (Exception ex)
        {
            throw new Exception(string.Format("SQL语句：[{0}],错误信息：[{1}]", query, ex.Message));
        }
        finally
        {
            Conn.Close();
        }
    }
}
