/*
 * Runs SQL against the main SQLite database, whose path comes from the UserdbConnStr setting
 * mapped through the current HttpContext, so it works only during a web request. Each query or
 * statement uses its own connection, opened and closed by DbHelper.Fill or DbHelper.Execute.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.SQLite;
using System.Web;

namespace EvviTro
{
    /// <summary>
    /// Userdb 主数据库（站点根目录 Userdb.db）的基本操作
    /// </summary>
    public class Userdb
    {
        public Userdb()
        {
        }
        public static string GetConnectionString()
        {
            //连接字符串
            string para1 = ConfigurationManager.AppSettings["UserdbConnStr"];
            return "UseUTF16Encoding=True;Data Source=" + (HttpContext.Current.Server.MapPath(para1));
        }
        public static SQLiteConnection CreateConnection()
        {
            //建立连接（由调用者打开）
            return new SQLiteConnection(GetConnectionString());
        }
        /// <summary>
        /// Takes the table name first and the field second, the reverse of DbHelper.GetMaxID; a
        /// table with no rows returns 0.
        /// </summary>
        public static int GetMaxID(string TalbeName, string IDFieldName)
        {
            string s = string.Format("SELECT MAX({0}) FROM {1}", IDFieldName, TalbeName);
            DataTable dt = CreateDataTable(s);
            //是否是空值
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
        public static DataTable CreateDataTable(string que)
        {
            return DbHelper.Fill(CreateConnection(), que);
        }
        public static void ExecuteSQL(string query)
        {
            DbHelper.Execute(CreateConnection(), query);
        }
    }
}
