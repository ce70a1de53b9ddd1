/*
 * Static helpers open a connection per call to an SQLite file whose path comes from the current
 * web request, run one SQL statement, and close it again. Query results come back as DataTables,
 * and failures are rethrown with the SQL text attached. On top of these helpers, rows are copied
 * into this database from DbHelper and tagged with a TKID and their old source id. Later lookups
 * and deletes find rows by that TKID and old id.
 */
using System;
using System.Data;
using System.Data.SQLite;
using System.Web;

namespace EvviTro
{
    public class UserTestdb
    {
        public UserTestdb()
        {
        }
        public static string GetConnectionString()
        {           
            //连接字符串
            string para1 = "UserTestdb/UserTestdb.db";
            // MapPath goes through HttpContext.Current, so this works only while a web request is
            // active; outside one, Current is null and this throws.
            return "UseUTF16Encoding=True;Data Source=" + (HttpContext.Current.Server.MapPath(para1));//连接字符串
        }
        public static SQLiteConnection CreateConnection()
        {
            //连接字符串
            string connstr = GetConnectionString();

            //建立连接
            SQLiteConnection conn = new SQLiteConnection(connstr);

            //返回连接
            return conn;
        }
        /// <summary>
        /// Returns 0 for an empty table, so MAX(...) + 1 starts ids at 1.
        /// </summary>
        public static int GetMaxID(string IDFieldName, string TalbeName)
        {
            string s;
            s = "SELECT MAX({0}) FROM {1}";
            s = string.Format(s, IDFieldName, TalbeName);
            DataTable dt = CreateDataTable(s);
            //是否是空值
            DataRow dr = dt.Rows[0];
            // MAX over no rows yields NULL, which arrives as DBNull and prints as an empty string;
            // a max of 7 returns 7.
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
        /// Each call builds its own connection, and nothing is shared between calls.
        /// </summary>
        public static DataTable CreateDataTable(string que)
        {
            //连接对象
            SQLiteConnection conn = CreateConnection();

            SQLiteDataAdapter MyAdapter = new SQLiteDataAdapter();
            MyAdapter.SelectCommand = new SQLiteCommand(que, conn);
            DataSet MyDataSet = new DataSet();
            try
            {
                // The connection is never opened here; Fill opens a closed connection itself for
                // the read, and the finally block closes it.
                MyAdapter.Fill(MyDataSet, "thc");
                return MyDataSet.Tables["thc"];
            }
            catch (Exception ex)
            {
                // The new exception carries only the SQL and the message, not the original
                // exception object.
                throw new Exception(string.Format("SQL语句：[{0}],错误信息：[{1}]", que, ex.Message));
            }
            finally
            {
                //关闭连接
                conn.Close();
            }
        }
        /// <summary>
        /// Open runs before the try, so a connection failure propagates without the SQL text added.
        /// </summary>
        public static void ExecuteSQL(string query)
        {
            //连接对象
            SQLiteConnection conn = CreateConnection();
            //打开连接
            conn.Open();

            //命令对象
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
        /// <summary>
        /// Values go through named parameters here, while the other queries format their values
        /// straight into the SQL string.
        /// </summary>
        private static void ExecuteSQL(string query, params SQLiteParameter[] parameters)
        {
            //连接对象
            SQLiteConnection conn = CreateConnection();
            //打开连接
            conn.Open();

            //命令对象
            SQLiteCommand cmd = new SQLiteCommand(query, conn);
            // Parameter names must match the @ placeholders in the query text.
            cmd.Parameters.AddRange(parameters);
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
        /// <summary>
        /// Copies one Style row from the source reached through DbHelper with TKID into the local
        /// Style table, at most once per TKID and source id pair.
        /// </summary>
        public static void InsertStyle(int TKID, int dbStyleid)
        {
            string que = "select * from Style where Styleid=" + dbStyleid.ToString();
            // If the source has no such style, nothing is inserted.
            DataTable dt = DbHelper.CreateDataTable(que, TKID);
            if (dt.Rows.Count == 0)
            {
                return;
            }


            // An existing row with this TKID and OldStyleid means it was already copied, so the
            // call returns without a second insert.
            que = string.Format("select * from Style where TKID={0} and OldStyleid={1}", TKID, dbStyleid);
            DataTable dtStyle = CreateDataTable(que);
            if (dtStyle.Rows.Count > 0)
            {
                return;
            }
            // New ids follow the current maximum; with StyleID values up to 7, the copy gets 8.
            int maxid = GetMaxID("StyleID", "Style") + 1;
            que = "insert into Style(StyleID,Style,[Explain],Score,Type,Sortid,Enabled,TKID,OldStyleID) values({0},@Style,@Explain,@Score,@Type,@Sortid,@Enabled,{1},{2})";
            DataRow dr = dt.Rows[0];
            // StyleID, TKID and OldStyleID are formatted into the text, while the copied column
            // values are bound as parameters from the source row.
            que = string.Format(que, maxid, TKID, dbStyleid);
            ExecuteSQL(que,
                new SQLiteParameter("@Style", dr["Style"].ToString()),
                new SQLiteParameter("@Explain", dr["Explain"].ToString()),
                new SQLiteParameter("@Score", dr["Score"].ToString()),
                new SQLiteParameter("@Type", dr["Type"].ToString()),
                new SQLiteParameter("@Sortid", dr["Sortid"].ToString()),
                new SQLiteParameter("@Enabled", dr["Enabled"].ToString()));

        }
        /// <summary>
        /// Deletes the Explain row that the first matching AllTest entry points to through EplID.
        /// </summary>
        public static void DeleteExplain(int TKID, int OldAllTestid)
        {
            string que = string.Format("select EplID from AllTest where TKID={0} and OldAllTestid={1}", TKID, OldAllTestid);
            DataTable dt = CreateDataTable(que);
            if (dt.Rows.Count <= 0)
            {
                return;
            }
            // int.Parse throws if EplID is NULL, because the value then prints as an empty string.
            int eplid = int.Parse(dt.Rows[0]["EplID"].ToString());
            que = string.Format("DELETE FROM [Explain] WHERE [Eplid]={0}", eplid);
            ExecuteSQL(que);
        }
        /// <summary>
        /// Returns -1 when no AllTest row matches, and otherwise the first row's TableID.
        /// </summary>
        public static int GetTableid(int TKID, int OldAllTestid)
        {
            string que = "select TableID from AllTest where TKID={0} and OldAllTestid={1}";
            que = string.Format(que, TKID, OldAllTestid);
            DataTable dt = CreateDataTable(que);
            if (dt.Rows.Count > 0)
            {
                return int.Parse(dt.Rows[0]["TableID"].ToString());
            }
            return -1;
        }
        public static int GetEplid(int TKID, int OldAllTestid)
        {
            string que = "select EplID from AllTest where TKID={0} and OldAllTestid={1}";
            que = string.Format(que, TKID, OldAllTestid);
            DataTable dt = CreateDataTable(que);
            if (dt.Rows.Count > 0)
            {
                return int.Parse(dt.Rows[0]["EplID"].ToString());
            }
            return -1;
        }
        /// <summary>
        /// Maps an old B item id to its local id by joining through AllTest rows whose TableName is
        /// 'BTEST' and whose TKID matches.
        /// </summary>
        public static int GetBTestItemID(int TKID, int OldBTestItemID)
        {
            string que = "select BTestItemID from AllTest A inner join BTestItem B on A.TableID=B.BTestID and A.TableName='BTEST'  where A.TKID={0} and B.OldBTestItemID={1}";
            que = string.Format(que, TKID, OldBTestItemID);
            DataTable dt = CreateDataTable(que);
            if (dt.Rows.Count > 0)
            {
                return int.Parse(dt.Rows[0]["BTestItemID"].ToString());
            }
            return -1;
        }
        public static void DeleteBTestItem(int TKID, int OldBTestItemID)
        {
            string que = "delete from BTestItem where BTestItemID={0}";
            // When no item matches, the id is -1, so the DELETE targets BTestItemID=-1 and removes
            // whatever row has that id.
            que = string.Format(que, GetBTestItemID(TKID, OldBTestItemID));
            ExecuteSQL(que);
        }
        /// <summary>
        /// Does the same mapping as the B lookup, but through AllTest rows with TableName 'A3TEST'
        /// and the A3TestItem table.
        /// </summary>
        public static int GetA3TestItemID(int TKID, int OldA3TestItemID)
        {
            string que = "select A3TestItemID from AllTest A inner join A3TestItem B on A.TableID=B.A3TestID and A.TableName='A3TEST'  where A.TKID={0} and B.OldA3TestItemID={1}";
            que = string.Format(que, TKID, OldA3TestItemID);
            DataTable dt = CreateDataTable(que);
            if (dt.Rows.Count > 0)
            {
                return int.Parse(dt.Rows[0]["A3TestItemID"].ToString());
            }
            return -1;
        }
        /// <summary>
        /// Like the B delete, this runs the DELETE with -1 when the lookup finds nothing.
        /// </summary>
        public static void DeleteA3TestItem(int TKID, int OldA3TestItemID)
        {
            string que = "delete from A3TestItem where A3TestItemID={0}";
            que = string.Format(que, GetA3TestItemID(TKID, OldA3TestItemID));
            ExecuteSQL(que);
        }
    }
}
