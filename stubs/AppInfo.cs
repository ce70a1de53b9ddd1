// 替身（stand-in）：厂商的授权、注册与加密狗模块 AppInfo / EChapter 的替代品，不是原产品代码。
// 它永远回答“未授权”：IsReg() 为 false，GetMyLS()/GetMyDS() 返回的值 IsMyErr() 判为错误，
// InstallDDrive 报告失败，EChapter.IsReged 为 false，于是试用限制保持有效。
// 其余普通成员做真实的工作：用户数、应用名与版本（web.config）、导出题库图片。
using System;
using System.Configuration;
using System.Data;
using System.IO;
using System.Text;
using System.Web;

namespace EvviTro
{
    public class AppInfo
    {
        private const string NotReg = "NOTREG";

        public static bool IsReg()
        {
            return false;
        }

        //授权后返回 "SELECT" 前缀；替身总是返回错误标记
        public static string GetMyLS()
        {
            return NotReg;
        }

        public static string GetMyDS()
        {
            return NotReg;
        }

        public static bool IsMyErr(string Value)
        {
            return Value == NotReg;
        }

        //安装加密狗驱动：0 为成功，替身总是失败
        public static long InstallDDrive(long DriveKind)
        {
            return -1;
        }

        public static void InitTheSelect()
        {
        }

        public static void InitTheLocalSelect()
        {
        }

        public static int GetUserNum()
        {
            DataTable dt = Userdb.CreateDataTable("SELECT COUNT(*) FROM TestUser");
            return Convert.ToInt32(dt.Rows[0][0].ToString());
        }

        public static string GetAppEName()
        {
            return ConfigurationManager.AppSettings["AppEName"];
        }

        public static string GetVersion()
        {
            return ConfigurationManager.AppSettings["Version"];
        }

        //把各题库 Images 表中的图片写到 <ConDir>/ImgDir_<AppEName>/，进度追加到 <ConDir>/<LogFile>（GB2312）
        public static void MySaveAllTKImages(string ConDir, string LogFile)
        {
            Encoding gb = Encoding.GetEncoding("gb2312");
            string sLog = Path.Combine(ConDir, LogFile);
            File.WriteAllText(sLog, "", gb);
            foreach (DataRow drTK in Userdb.CreateDataTable("SELECT TKID,TKName,AppEName FROM TK").Rows)
            {
                int TKID = int.Parse(drTK["TKID"].ToString());
                if (!ExamHelper.IsExist_TKFile(TKID))
                {
                    File.AppendAllText(sLog, drTK["TKName"] + "：题库文件不存在" + Environment.NewLine, gb);
                    continue;
                }
                string sDir = Path.Combine(ConDir, "ImgDir_" + drTK["AppEName"]);
                Directory.CreateDirectory(sDir);
                int iCount = 0;
                foreach (DataRow dr in db.CreateDataTable("SELECT ImgFN,ImgData FROM Images WHERE ImgData IS NOT NULL", TKID).Rows)
                {
                    File.WriteAllBytes(Path.Combine(sDir, Path.GetFileName(dr["ImgFN"].ToString())), (byte[])dr["ImgData"]);
                    iCount++;
                }
                File.AppendAllText(sLog, drTK["TKName"] + "：导出图片 " + iCount + " 张" + Environment.NewLine, gb);
            }
        }
    }

    public class EChapter
    {
        //题库是否已注册：替身总是 false
        public static bool IsReged(int TKID)
        {
            return false;
        }
    }
}
