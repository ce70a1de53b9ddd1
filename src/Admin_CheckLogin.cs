/*
 * Guards the admin pages and ends admin sessions. CheckLogin is called at the top of each page's
 * Page_Load shown here, and it redirects the whole browser window to Admin_Login.aspx when the
 * session holds no UserID. Admin_LogOut removes the user from Online and clears the session before
 * redirecting the same way. The namespace blocks re-expose global types under EvviTro and dbBible
 * names and add a small IP-range check.
 */
using System;
using System.Web.UI;
using EvviTro;

/// <summary>
/// Admin_CheckLogin 后台页面的登录检查与退出
/// </summary>
public class Admin_CheckLogin
{
    public Admin_CheckLogin()
    {
    }

    public static void CheckLogin(Page MyPage)
    {
        Online.HtmlRefresh();
        if (MyPage.Session["UserID"] == null)
        {
            // window.top replaces the whole frameset rather than only the frame that made the
            // request, and Response.End stops the calling page's Page_Load from going any further.
            MyPage.Response.Write("<script>window.top.location='Admin_Login.aspx'</script>");
            MyPage.Response.End();
        }
    }

    public static void Admin_LogOut(Page MyPage)
    {
        if (MyPage.Session["UserID"] != null)
        {
            // This runs before Session.Clear because the ID can no longer be read once the session
            // is cleared.
            Online.Del(int.Parse(MyPage.Session["UserID"].ToString()));
        }
        MyPage.Session.Clear();
        MyPage.Session.Abandon();
        MyPage.Response.Write("<script>window.top.location='Admin_Login.aspx'</script>");
        MyPage.Response.End();
    }
}

namespace EvviTro
{
    public class Admin_CheckLogin : global::Admin_CheckLogin
    {
    }

    public class ExamLogdb : global::ExamLogdb
    {
    }

    public class ExamLogTestdb : global::ExamLogTestdb
    {
        public ExamLogTestdb(int TKID, int ExamLogID) : base(TKID, ExamLogID)
        {
        }

        public ExamLogTestdb(string dbFileName) : base(dbFileName)
        {
        }
    }

    /// <summary>
    /// prg 即 ExamHelper
    /// </summary>
    public class prg : ExamHelper
    {
        /// <summary>
        /// Turns the ref-based helper into an out method, and zeroes both values first because ref
        /// arguments must be assigned before the call.
        /// </summary>
        public static void GetTestNumAndScoreForExamLogTestdb(out int TestNum, out double AllScore, int ExamLogID)
        {
            TestNum = 0;
            AllScore = 0;
            ExamHelper.GetTestNumAndScoreForExamLogTestdb(ref TestNum, ref AllScore, ExamLogID);
        }
    }

    /// <summary>
    /// 考试类型：Other 为试卷（不属于任何题库）的 TKID
    /// </summary>
    public class UserExamType
    {
        public const int Other = -1;
    }

    /// <summary>
    /// ip 判断IP是否在允许的IP段内
    /// </summary>
    public class ip
    {
        //IPQD 为以逗号、分号或换行分隔的IP段，每段为 "起始IP-结束IP" 或单个IP；为空时不限制
        public static bool IsCurIPInIPQD(string CurIP, string IPQD)
        {
            if (IPQD == null || IPQD.Trim() == "")
            {
                return true;
            }
            long lCur = IPToLong(CurIP);
            foreach (string sRange in IPQD.Split(new char[] { ',', ';', '，', '；', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] sIPs = sRange.Split('-');
                long lStart = IPToLong(sIPs[0]);
                long lEnd = IPToLong(sIPs[sIPs.Length - 1]);
                // An unparsable start gives -1 and is skipped. An unparsable CurIP gives -1, which
                // is below every valid start, so it matches no range.
                if (lStart >= 0 && lCur >= lStart && lCur <= lEnd)
                {
                    return true;
                }
            }
            return false;
        }

        private static long IPToLong(string sIP)
        {
            string[] sParts = sIP.Trim().Split('.');
            long lIP = 0;
            int iPart;
            if (sParts.Length != 4)
            {
                return -1;
            }
            foreach (string sPart in sParts)
            {
                if (!int.TryParse(sPart, out iPart))
                {
                    return -1;
                }
                lIP = lIP * 256 + iPart;
            }
            return lIP;
        }
    }
}

namespace dbBible
{
    public class ExamLogTestdb : global::ExamLogTestdb
    {
        public ExamLogTestdb(string dbFileName) : base(dbFileName)
        {
        }
    }
}
