/*
 * Tracks who is online through columns of TestUser and records sessions in AdminLogin, using
 * Userdb with one connection per statement. Add marks a login and opens a new AdminLogin row with
 * OnTime 0. RefreshOutTime and HtmlRefresh keep RefreshTime current, while Del and DelBetch write
 * the final minutes and mark users offline. SetOnTime updates only the newest AdminLogin row of a
 * user.
 */
using System;
using System.Data;
using System.Web;

namespace EvviTro
{
    /// <summary>
    /// Online 在线用户（TestUser 的 IsOnline、LoginTime、RefreshTime、LoginIP、LastUrl）与登录日志（AdminLogin）
    /// </summary>
    public class Online
    {
        //超过该分钟数未刷新视为离线
        private const int OutTimeMinutes = 3;

        private static string Now()
        {
            // Fixed-width, zero-padded text, so string comparison in SQL orders these values by
            // time.
            return DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
        }

        public static void Add(int UserID, string UserName, int UserPower, string LastUrl)
        {
            string sNow = Now();
            // Single quotes in LastUrl are doubled so the URL stays inside its SQL string literal.
            Userdb.ExecuteSQL(string.Format("UPDATE TestUser SET IsOnline='TRUE',LoginTime='{0}',RefreshTime='{0}',LoginIP='{1}',LastUrl='{2}' WHERE UserID={3}",
                sNow, ExamHelper.GetLoginIP(), LastUrl.Replace("'", "''"), UserID));
            Userdb.ExecuteSQL(string.Format("INSERT INTO AdminLogin(UserID,LoginTime,OnTime) VALUES({0},'{1}',0)", UserID, sNow));
        }

        public static void Del(int UserID)
        {
            DelBetch(UserID.ToString());
        }

        public static void DelBetch(string UserIDs)
        {
            // Input such as ",3,5," is trimmed to "3,5"; an empty string or one of only commas
            // returns without any update.
            if (UserIDs.Trim(',') == "")
            {
                return;
            }
            foreach (string sID in UserIDs.Split(','))
            {
                if (sID.Trim() != "")
                {
                    // int.Parse throws on a non-numeric entry, leaving users handled so far with
                    // OnTime written but still marked online.
                    SetOnTime(int.Parse(sID));
                }
            }
            Userdb.ExecuteSQL(string.Format("UPDATE TestUser SET IsOnline='FALSE' WHERE UserID IN ({0})", UserIDs.Trim(',')));
        }

        public static void RefreshOutTime(int UserID)
        {
            Userdb.ExecuteSQL(string.Format("UPDATE TestUser SET IsOnline='TRUE',RefreshTime='{0}' WHERE UserID={1}", Now(), UserID));
            SetOnTime(UserID);
        }

        public static void HtmlRefresh()
        {
            // Any failure, including a missing HttpContext or session, is swallowed and nothing is
            // reported to the caller.
            try
            {
                // At 10:05:00 the cutoff is 10:02:00, so a user last refreshed at 10:01:59 is
                // marked offline.
                string sOut = DateTime.Now.AddMinutes(-OutTimeMinutes).ToString("yyyy-MM-dd HH:mm:ss");
                Userdb.ExecuteSQL(string.Format("UPDATE TestUser SET IsOnline='FALSE' WHERE IsOnline='TRUE' AND RefreshTime<'{0}'", sOut));
                if (HttpContext.Current.Session != null && HttpContext.Current.Session["UserID"] != null)
                {
                    RefreshOutTime(int.Parse(HttpContext.Current.Session["UserID"].ToString()));
                }
            }
            catch
            {
            }
        }

        public static void SetUserCount()
        {
            DataTable dt = Userdb.CreateDataTable("SELECT COUNT(*) FROM TestUser WHERE IsOnline='TRUE'");
            // Stored as text in application state, shared by all sessions.
            HttpContext.Current.Application["UserCount"] = dt.Rows[0][0].ToString();
        }

        //最近一次登录记录的在线分钟数
        private static void SetOnTime(int UserID)
        {
            DataTable dt = Userdb.CreateDataTable("SELECT AdminLoginID,LoginTime FROM AdminLogin WHERE UserID=" + UserID + " ORDER BY AdminLoginID DESC LIMIT 1");
            if (dt.Rows.Count > 0)
            {
                // Minutes are truncated: a login at 10:00:00 with the current time 10:07:50 gives
                // 7.
                int iMinutes = (int)(DateTime.Now - DateTime.Parse(dt.Rows[0]["LoginTime"].ToString())).TotalMinutes;
                Userdb.ExecuteSQL(string.Format("UPDATE AdminLogin SET OnTime={0} WHERE AdminLoginID={1}", iMinutes, dt.Rows[0]["AdminLoginID"]));
            }
        }
    }
}
