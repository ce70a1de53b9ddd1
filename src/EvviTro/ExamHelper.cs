/*
 * Static helpers for an ASP.NET exam web application, most of which reach the request through
 * HttpContext.Current or a passed Page. They produce response output (document export, file
 * downloads, alert scripts), inspect the request (client IP, referer and session login check),
 * convert between HTML and text, build paging links and set cookie flags. One group keeps an exam
 * paper's question count and total score in step: it reads tests joined to their Style rows from a
 * question-bank database (DbHelper), a per-exam database (ExamLogTestdb) or a per-random-exam
 * database (RandExamLogTestdb), and weighs each test by its type through the score and item-count
 * lookups. Another group writes, reads and rewrites a hex-encoded date file through DESEncrypt,
 * StrToHex and ToHexString to decide whether a check passes. No instance state exists; shared
 * state lives in the session, cookies, Userdb tables and files on disk.
 */
using System;
using System.Text;
using System.Data;
using System.Configuration;
using System.IO;
using System.Security.Cryptography;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Text.RegularExpressions;

namespace EvviTro
{
    /// <summary>
    /// All members are static; the empty public constructor gives instances nothing to hold.
    /// </summary>
    public class ExamHelper
    {
        public ExamHelper()
        {
        }

        /// <summary>
        /// Replaces whatever the response held with the rendered HTML of MyControl, wrapped in a
        /// minimal gb2312 page and sent as an attachment typed application/vnd.ms-word.
        /// Response.End stops the rest of the page from running, so nothing after this call
        /// executes in the request. FileName goes into the Content-Disposition header as given,
        /// encoded with gb2312 through HeaderEncoding.
        /// </summary>
        public static void Export2Word(Control MyControl, string FileName)
        {
            HttpResponse Response = HttpContext.Current.Response;
            Response.Clear();
            Response.Buffer = true;
            Response.ContentType = "application/vnd.ms-word";
            Response.HeaderEncoding = System.Text.Encoding.GetEncoding("gb2312");
            Response.AddHeader("Content-Disposition", "attachment; filename=" + FileName);
            Response.ContentEncoding = System.Text.Encoding.GetEncoding("gb2312");
            Response.Charset = "gb2312";
            StringWriter oStringWriter = new StringWriter();
            HtmlTextWriter oHtmlTextWriter = new HtmlTextWriter(oStringWriter);
            // RenderControl writes the control's markup into the StringWriter instead of the
            // response, so it can be wrapped in the html/head/body shell with the charset meta tag
            // before being sent.
            MyControl.RenderControl(oHtmlTextWriter);
            Response.Write("<html><head><meta http-equiv='Content-Type' content='text/html; charset=gb2312' /></head><body>" + oStringWriter.ToString() + "</body></html>");
            Response.End();
        }

        /// <summary>
        /// Returns true only when a TK row with this TKID exists, its DbKind column is 1 and the
        /// path returned by DbHelper.GetTKFileName exists on disk; any other DbKind, a missing row
        /// or a missing file gives false. TKID is an int, so the concatenated query carries only
        /// digits.
        /// </summary>
        public static bool IsExist_TKFile(int TKID)
        {
            //返回题库是否存在
            string SQLCommand;

            SQLCommand = "SELECT * FROM TK WHERE TKID=" + TKID.ToString() + "";
            DataTable dt_QF = Userdb.CreateDataTable(SQLCommand);
            if (dt_QF.Rows.Count > 0)//如找到该题库
            {
                DataRow dr_QF = dt_QF.Rows[0];

                string AppEName = dr_QF["AppEName"].ToString();
                string AppName = AppEName;
                // DbKind is read as text and then parsed; a null or non-numeric value throws
                // FormatException instead of returning false.
                int DbKind = Convert.ToInt32(dr_QF["DbKind"].ToString());

                if (DbKind == 1)
                {
                    string SourceDir = Environment.SystemDirectory + "\\" + AppInfo.GetAppEName() + AppInfo.GetVersion() + "MainDb\\";
                    string SourceFullFileName = DbHelper.GetTKFileName(TKID);

                    if (File.Exists(SourceFullFileName))
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }

            }
            else
            {
                return false;

            }
        }

        /// <summary>
        /// Prefers the X-Forwarded-For header, which proxies fill with a list of addresses, and
        /// otherwise falls back to REMOTE_ADDR. The starting value is overwritten on every path.
        /// </summary>
        public static string GetLoginIP()
        {
            string userIP = "255.255.255.0";
            HttpRequest Request = HttpContext.Current.Request;

            // Uses the direct peer address when the header is absent or holds the text 'unknown'
            // at a position past index 0.
            if ((Request.ServerVariables["HTTP_X_FORWARDED_FOR"] == null) || (Request.ServerVariables["HTTP_X_FORWARDED_FOR"].IndexOf("unknown") > 0))
            {
                userIP = Request.ServerVariables["REMOTE_ADDR"];
            }
            else if (Request.ServerVariables["HTTP_X_FORWARDED_FOR"].IndexOf(",") > 0)
            {
                // For a header 'A, B' the part before the first comma, 'A', is returned.
                userIP = Request.ServerVariables["HTTP_X_FORWARDED_FOR"].Substring(0, Request.ServerVariables["HTTP_X_FORWARDED_FOR"].IndexOf(","));
            }
            else if (Request.ServerVariables["HTTP_X_FORWARDED_FOR"].IndexOf(";") > 0)
            {
                // Same cut at the first semicolon when the header has no comma past index 0.
                userIP = Request.ServerVariables["HTTP_X_FORWARDED_FOR"].Substring(0, Request.ServerVariables["HTTP_X_FORWARDED_FOR"].IndexOf(";"));
            }
            else
            {
                // A single entry is returned as it stands, with no trimming of surrounding spaces.
                userIP = Request.ServerVariables["HTTP_X_FORWARDED_FOR"];
            }

            return userIP;
        }

        /// <summary>
        /// Seeds a new Random with the current millisecond (0 to 999), so there are at most 1000
        /// possible sequences and two calls in the same millisecond return the same number. Next(1,
        /// 20000) excludes its upper bound, giving 1 to 19999.
        /// </summary>
        public static int GetRnd()
        {
            DateTime dt = default(DateTime);
            dt = System.DateTime.Now;
            Random rnd = new Random(dt.Millisecond);
            return rnd.Next(1, 20000);
        }

        /// <summary>
        /// Hashes str with MD5 through FormsAuthentication, which yields 32 uppercase hex digits;
        /// the result is lowercased. code 16 returns the 16 digits starting at zero-based index 8,
        /// the middle of the 32; any other code returns all 32.
        /// </summary>
        private static string md5(string str, int code)
        {
            if (code == 16) //16位MD5加密（取32位加密的9~25字符）
            {
                return System.Web.Security.FormsAuthentication.HashPasswordForStoringInConfigFile(str, "MD5").ToLower().Substring(8, 16);
            }

            //32位MD5加密
            return System.Web.Security.FormsAuthentication.HashPasswordForStoringInConfigFile(str, "MD5").ToLower();
        }

        public static string md5(string str)
        {
            // The public form always asks for the full 32-digit lowercase hash.
            return md5(str, 32);
        }

        /// <summary>
        /// Succeeds only when Password equals the 32-digit lowercase MD5 of str exactly, so a
        /// stored hash in uppercase or in the 16-digit form never matches.
        /// </summary>
        public static bool CheckPassword(string str, string Password)
        {
            md5(str);
            if (md5(str) == Password)
                return true;
            else
                return false;
        }

        /// <summary> /// 这是一个很重要的方法，同时适用于html和非html的替换操作 /// </summary> /// <param name="Expression"></param> /// <param name="Find"></param> /// <param name="Replacement"></param> /// <returns></returns> 
        private static string MyReplace(string Expression, string Find, string Replacement) { return Regex.Replace(Expression, Find, Replacement, RegexOptions.IgnoreCase); }

        /// <summary> /// 这是取代HTML格式的转换，主要是为了编写方便 /// </summary> /// <param name="sHtml"></param> 
        public static void Html2Text(ref string sHtml)
        {
            // Decodes a fixed set of entities and turns line tags into CRLF, rewriting the
            // caller's variable through ref; null or empty input is left untouched. Each step goes
            // through MyReplace, a case-insensitive Regex.Replace, so '<BR>' and '&NBSP;' match
            // too, and none of these patterns contain regex metacharacters.
            if (sHtml == "" || sHtml == null)
                return;
            sHtml = MyReplace(sHtml, "&lt;", "<");
            sHtml = MyReplace(sHtml, "&gt;", ">");
            sHtml = MyReplace(sHtml, "&quot;", "\"");
            sHtml = MyReplace(sHtml, "&nbsp;", " ");
            sHtml = MyReplace(sHtml, "&#39;", "\'");
            // &amp; is decoded after the other entities, so '&amp;lt;' becomes the literal '&lt;'
            // and not '<'; decoding it earlier would decode twice.
            sHtml = MyReplace(sHtml, "&amp;", "&");
            // Both '<br>' and '<br />' map to CRLF, which also covers the '<BR>' that Text2Html
            // emits for a lone CR or LF.
            sHtml = MyReplace(sHtml, "<br>", "\r\n");
            sHtml = MyReplace(sHtml, "<br />", "\r\n");
            // Paragraph starts become line breaks and closing tags vanish, so '<p>a</p><p>b</p>'
            // gives CRLF, 'a', CRLF, 'b'.
            sHtml = MyReplace(sHtml, "<p>", "\r\n");
            sHtml = MyReplace(sHtml, "</p>", "");
        }

        /// <summary>
        /// 文本转HTML格式的字符串
        /// </summary>
        /// <param name="fString"></param>
        /// <returns></returns>
        public static string Text2Html(string fString)
        {
            // Reverse of Html2Text for the characters it handles. An empty string returns early;
            // null passes this check and the first Replace then throws NullReferenceException.
            if (fString == "")
                return "";

            //替换 HTML 特殊字符
            fString = fString.Replace("&", "&amp;");
            // '&' was escaped first, so the ampersands of entities added from here on are never
            // escaped again: 'a<b' becomes 'a&lt;b', not 'a&amp;lt;b'.
            fString = fString.Replace("<", "&lt;");
            fString = fString.Replace(">", "&gt;");

            // For 'x' CRLF 'y' this yields 'x<br>y'; a lone CR or LF afterwards becomes '<BR>'.
            fString = fString.Replace("\r\n", "<br>");//先替换\r\n 否则替换\r或者\n时会重复

            fString = fString.Replace("\r", "<BR>");

            fString = fString.Replace("\n", "<BR>");

            fString = fString.Replace("\"", "&quot;");//替换双引号

            fString = fString.Replace("\t", "&nbsp;&nbsp;&nbsp;&nbsp;"); //替换Tab键

            // Spaces are handled after tabs, and no entity added earlier contains a space, so 'a
            // b' becomes 'a&nbsp;b' and a tab becomes four &nbsp;.
            fString = fString.Replace(" ", "&nbsp;");

            fString = fString.Replace("\'", "&#39;");//替换单引号

            return fString;
        }

        public static string GetImgDir()
        {
            // Reads the ImgDir app setting, maps it to a physical path with Server.MapPath and
            // appends a backslash so file names can be joined on directly.
            string ImgDir = ConfigurationSettings.AppSettings["ImgDir"];
            ImgDir = HttpContext.Current.Server.MapPath(ImgDir) + "\\";

            return ImgDir;
        }

        /// <summary>
        /// Builds the HTML pager: a record-count prefix, first and previous links, a window of at
        /// most nine page numbers around Curpage, next and last links, and a per-page suffix; the
        /// page count goes out through Pages. Every link is Url_Add followed by 'page=N', so
        /// Url_Add must already end in '?' or '&amp;'. Perpage must be nonzero or the modulo throws
        /// DivideByZeroException.
        /// </summary>
        public static string MultiPage(int Numbers, int Perpage, int Curpage, string Url_Add, string aname, string SelectStyle, string Style, out int Pages)
        {
            //声明变量
            string MultiPageStr = null;
            string Multi_Url = null;
            Multi_Url = Url_Add;//Url地址头
            int Show_Pages = 0;//循环显示页数
            int Next_Pages = 0;//循环控制页数

            // Show_Next is the window width (9 numbers) and Multi_Next the count shown before
            // Curpage (4), so the unclamped window runs from Curpage-4 to Curpage+4.
            int Show_Next = 9;//用于计算左右页数,前后页数
            int Multi_Next = 4;//用于计算左右页数,前后页数

            //////////////////////开始分页处理////////////////////////////

            //求总页数
            if (Numbers % Perpage == 0)//除尽
                Pages = Numbers / Perpage;
            else//除不尽
                Pages = (Numbers / Perpage) + 1;

            //处理越界页数
            if (Curpage >= Pages)
                Curpage = Pages;//如果页数大于总页数，页数等于总页数

            // Pages was rounded up above, e.g. 95 records at 10 per page give 9 full pages plus 1,
            // so 10. Curpage is capped to Pages first and then raised to at least 1; with Numbers
            // 0, Pages is 0 and Curpage still ends as 1.
            if (Curpage <= 1)
                Curpage = 1;//如果页数小于或等于1，页数等于1

            //显示条数
            Show_Pages = Curpage - Multi_Next;//起始条数
            // Window before clamping: for Curpage 5 this is pages 1 to 9.
            Next_Pages = Curpage + Show_Next - Multi_Next - 1;//终止条数

            //对终止条数进行处理
            if (Show_Next >= Pages)
            {
                // When every page fits in the nine-wide window, all pages from 1 to Pages are
                // listed.
                Show_Pages = 1;
                Next_Pages = Pages;
            }
            else
            {
                if (Show_Pages < 1)//如果起始数小于1
                {
                    // Near the start the window shifts right. With Pages 10 and Curpage 3:
                    // Show_Pages is -1 and Next_Pages 7, so Next_Pages becomes 4-(-1)=5 and
                    // Show_Pages 1, and since 5-1 is under 9 the end widens to 9, listing 1 to 9.
                    Next_Pages = (Curpage + 1) - Show_Pages;
                    Show_Pages = 1;

                    if (((Next_Pages - Show_Pages) < Show_Next) && ((Next_Pages - Show_Pages) < Pages))//结束条数减去起始条数小于显示常数且小于总页数
                        Next_Pages = Show_Next;//结束条数等于显示常数
                }
                else if (Next_Pages > Pages)//如果终止条数大于总页数
                {
                    // Near the end the window shifts left. With Pages 10 and Curpage 9: Show_Pages
                    // 5 and Next_Pages 13, so Show_Pages becomes (9-10)+13=12 and Next_Pages 10;
                    // 10-12 is under 9, so the start resets to 10-9+1=2, listing 2 to 10.
                    Show_Pages = (Curpage - Pages) + Next_Pages;
                    Next_Pages = Pages;

                    if (((Next_Pages - Show_Pages) < Show_Next) && ((Next_Pages - Show_Pages) < Pages))//结束条数减去起始条数小于显示常数且小于总页数
                        Show_Pages = (Pages - Show_Next) + 1;//起始条数到最大条数

                }
            }



            //显示分页信息
            if (Curpage != 1)//如果不是首页第1页
                MultiPageStr = MultiPageStr + "<a href=\"" + Multi_Url + "page=1\" title=\"首页\">首页</a> | ";//首页


            // First and previous links are left out on page 1.
            if (Curpage != 1)//如果不是第1页
                MultiPageStr = MultiPageStr + "<a href=\"" + Multi_Url + "page=" + (Curpage - 1) + "\" title=\"上一页\">上一页</a> | ";//上一页


            //循环显示
            for (int StartPage = Show_Pages; StartPage <= Next_Pages; StartPage++)
            {
                // Other pages are links with aname after the number; the current page is bold text
                // in SelectStyle, followed by a separator unless it is the last page, where no
                // next or last link follows.
                if (StartPage != Curpage)
                    MultiPageStr = MultiPageStr + "<a href=\"" + Multi_Url + "page=" + StartPage + aname + "\"  class=\"" + Style + "\">" + StartPage + "</a> | ";//页数不等于实际页数显示超级链接
                else
                {
                    MultiPageStr = MultiPageStr + "<span class=\"" + SelectStyle + "\"><strong>" + StartPage + "</strong></span>";//否则直接显示代表当前页

                    if (StartPage != Pages)//如果当前页显示条数不是最后一页，则显示分隔符
                        MultiPageStr = MultiPageStr + " | ";
                }
            }

            //显示最后页

            if (Curpage != Pages) //如果当前页不是最后一页，则显示下一页
                MultiPageStr = MultiPageStr + "<a href=\"" + Multi_Url + "page=" + (Curpage + 1) + "\" title=\"下一页\">下一页</a> | ";//下一页




            // Next and last links are left out on the last page.
            if (Curpage != Pages)//如果当前页不是最后一页
                MultiPageStr = MultiPageStr + "<a href=\"" + Multi_Url + "page=" + Pages + aname + "\" title=\"尾页\">尾页</a>";//显示尾页



            // The count and page-size texts wrap the links, e.g. 95 and 10 give
            // '共95条记录&nbsp;&nbsp;' before and '&nbsp;&nbsp;10条记录/页' after.
            MultiPageStr = string.Format("共{0}条记录&nbsp;&nbsp;", Numbers) + MultiPageStr + string.Format("&nbsp;&nbsp;{0}条记录/页", Perpage);

            return MultiPageStr;
        }


        /// <summary>
        /// Removes each listed token from Key as a plain, case-sensitive substring, in list order,
        /// and returns what remains; the list is one string split on the '兰' character. For example
        /// "a';b" loses the apostrophe and the semicolon and becomes 'ab'. A null Key throws on the
        /// first Replace.
        /// </summary>
        public static string ReplaceBadSQL(string Key)
        {
            string BadKey = "'兰;兰and兰exec兰insert兰select兰delete兰update兰count兰*兰%兰chr兰mid兰master兰truncate兰char兰declare";
            string[] arrBadKey = BadKey.Split('兰');
            foreach (string s in arrBadKey)
            {
                Key = Key.Replace(s, "");
            }
            return Key;
        }


        public static void ShowMSG(Page MyPage, string Msg)
        {
            // Registers an alert script that runs when the page loads. Every call uses the empty
            // key, and the page registers a key only once per request, so only the first message
            // of a request is shown.
            MyPage.RegisterStartupScript("", string.Format("<script language=javascript>alert('{0}');</script>", Msg));
        }

        public static void WriteMSG(Page MyPage, string Msg)
        {
            // Writes the alert script straight into the response stream at the current point,
            // without going through the page's script registration as ShowMSG does.
            MyPage.Response.Write(string.Format("<script language=javascript>alert('{0}');</script>", Msg));
        }

        public static bool IsEmptyValue(Page MyPage, string MyValue, string ErrMsg)
        {
            // Returns true and shows ErrMsg through ShowMSG when MyValue is empty or only
            // whitespace; otherwise returns false with no message. MyValue must not be null, since
            // Trim is called on it.
            if (MyValue.Trim() == "")
            {
                ShowMSG(MyPage, ErrMsg);
                return true;
            }
            return false;
        }

        //是否为本站的地址（不跳转到外部网站）
        public static bool IsLocalUrl(string url)
        {
            // Accepts only relative addresses. Null or empty is rejected, as is any control
            // character or backslash anywhere, and any value starting with '//' after leading
            // whitespace, which browsers read as another host.
            if (string.IsNullOrEmpty(url)) return false;
            foreach (char c in url)
            {
                if (char.IsControl(c) || c == '\\') return false;
            }
            if (url.TrimStart().StartsWith("//")) return false;
            int colon = url.IndexOf(':');
            int end = url.IndexOfAny(new char[] { '/', '?', '#' });
            return colon < 0 || (end >= 0 && colon > end);
        }

        //取当前会话的操作链接令牌（删除、重新考试等链接带上它）
        public static string GetActionToken(Page MyPage)
        {
            // Creates the token on first use in a session as a 32-digit hex Guid without hyphens,
            // then returns that same value for the rest of the session, so links built on
            // different pages in one session carry one token.
            if (MyPage.Session["ActionToken"] == null)
                MyPage.Session["ActionToken"] = Guid.NewGuid().ToString("N");
            return MyPage.Session["ActionToken"].ToString();
        }


        public static void User_CheckLogin(Page MyPage)
        {
            // Online.HtmlRefresh runs before any check, so it runs even for requests that are then
            // refused.
            Online.HtmlRefresh();

            string HTTP_REFERER = MyPage.Request.ServerVariables["HTTP_REFERER"];
            // A request without a Referer header gets an error message and the response ends here.
            if (HTTP_REFERER == null)
            {
                MyPage.Response.Write("<br><p align=center><font color='red'>对不起，为了系统安全，不允许直接输入地址访问本系统的后台管理页面。</font></p>");
                MyPage.Response.End();
                return;
            }

            HTTP_REFERER = HTTP_REFERER.Trim().ToLower();
            string SERVER_NAME = "http://" + MyPage.Request.ServerVariables["SERVER_NAME"];
            SERVER_NAME = SERVER_NAME.Trim();
            if (HTTP_REFERER.Substring(SERVER_NAME.Length, 1) == ":")
                SERVER_NAME = SERVER_NAME + ":" + MyPage.Request.ServerVariables["SERVER_PORT"];
            SERVER_NAME += MyPage.Request.ServerVariables["SCRIPT_NAME"];
            SERVER_NAME = SERVER_NAME.ToLower();

            // Both strings are compared up to their first '/'; on a mismatch an error is written
            // and the response ends.
            if (HTTP_REFERER.Substring(0, HTTP_REFERER.IndexOf('/')) != SERVER_NAME.Substring(0, SERVER_NAME.IndexOf('/')))
            {
                MyPage.Response.Write("<br><p align=center><font color='red'>对不起，为了系统安全，不允许从外部链接地址访问本系统的后台管理页面。</font></p>");
                MyPage.Response.End();
            }

            // A missing UserID in the session redirects to User_Index.aspx; Redirect with one
            // argument also ends the request, so the calling page does not continue.
            if (MyPage.Session["UserID"] == null)
            {
                MyPage.Response.Write("<br><p align=center><font color='red'>请登录后再进行操作。</font></p>");
                MyPage.Response.Redirect("User_Index.aspx");
            }

        }


        /// <summary>
        /// Produces one SQL condition fragment with a space on each side so fragments can be joined
        /// directly, e.g. ('Name', 'x', true) gives " Name='x' " and ('ID', '5', false) gives "
        /// ID=5 ". FieldValue is inserted as given.
        /// </summary>
        public static string GetParamterValue(string FieldName, string FieldValue, bool Quoted)
        {
            if (Quoted)
            {
                return string.Format(" {0}='{1}' ", FieldName, FieldValue);
            }
            else
            {
                return string.Format(" {0}={1} ", FieldName, FieldValue);
            }
        }


        public static void MyCheckErr(Page MyPage,Exception e)
        {
            // An exception whose message contains 'KSBAOTESTADMIN,' is turned into an alert saying
            // the trial period is over, and the response ends; any other exception is thrown on to
            // the caller.
            if (e.Message.IndexOf("KSBAOTESTADMIN,") >= 0)
            {
                string Msg = "<script language=javascript>alert('软件已经超过试用期，请与作者联系！');</script>";
                MyPage.Response.Write(Msg);
                MyPage.Response.End();
                return;
            }

            throw e;
        }


        /// <summary>
        /// Adds the question count and score of the tests listed in AllTestIDs to the totals
        /// already stored for the exam. TestNum and AllScore start from the exam's Examlog row in
        /// Userdb; when that row is missing, the values the caller passed in are kept. AllTestIDs
        /// is a comma-separated id list placed inside IN (...) as given, and the tests are read
        /// from the question bank selected by TKID.
        /// </summary>
        public static void GetAddTestNumAndScore(string AllTestIDs, int ExamLogID, int TKID, ref int TestNum, ref double AllScore)
        {
            string SQLCommand;

            //得到原先的题数、考卷的总分值
            SQLCommand = "SELECT TestNum, Score FROM Examlog WHERE ExamLogID = " + ExamLogID + "";
            DataTable dt1 = Userdb.CreateDataTable(SQLCommand);
            if (dt1.Rows.Count > 0)
            {
                TestNum = int.Parse(dt1.Rows[0]["TestNum"].ToString());
                AllScore = double.Parse(dt1.Rows[0]["Score"].ToString());
            }

            SQLCommand = "SELECT A.AllTestid,A.TableID,B.Styleid,B.Style,B.Type FROM AllTest A,Style B WHERE A.Styleid=B.Styleid AND A.AllTestid IN ({0})";
            SQLCommand = string.Format(SQLCommand, AllTestIDs);

            DataTable dt = DbHelper.CreateDataTable(SQLCommand,TKID);
            // Each test counts by its Style type: single-question types add 1 and the style's
            // score, while BTEST and A3TEST add their number of sub-items and the per-item score
            // times that number. Example: style score 2 and a BTEST with 5 items add 5 questions
            // and 10 points.
            foreach (DataRow dr in dt.Rows)
            {
                int ThisAllTestid = int.Parse(dr["AllTestid"].ToString());
                int ThisStyleid = int.Parse(dr["Styleid"].ToString());
                double ThisStyleScore = GetStyleScoreFromMaindb(ThisStyleid, TKID, ExamLogID);
                int ThisTableID = int.Parse(dr["TableID"].ToString());
                int ThisTestNum = 0;
                string OneTestType = dr["Type"].ToString().Trim();

                switch (OneTestType)
                {
                    case "ATEST":
                        ThisTestNum = 1;
                        break;
                    case "XTEST":
                        ThisTestNum = 1;
                        break;
                    case "BTEST":
                        ThisTestNum = GetBTestItemCountOfMaindb(ThisAllTestid, TKID, ExamLogID);
                        ThisStyleScore = ThisStyleScore * ThisTestNum;
                        break;
                    case "A3TEST":
                        ThisTestNum = GetA3TestItemCountOfMaindb(ThisAllTestid, TKID, ExamLogID);
                        ThisStyleScore = ThisStyleScore * ThisTestNum;
                        break;
                    case "JDTEST":
                        ThisTestNum = 1;
                        break;
                    case "TKTEST":
                        ThisTestNum = 1;
                        break;
                    case "PDTEST":
                        ThisTestNum = 1;
                        break;
                    default:
                        // An unknown type throws, but totals already changed for earlier rows stay
                        // changed in the caller's variables, since they are ref parameters.
                        throw new Exception(string.Format("题型[{0}]暂无处理方式，请与作者联系！", OneTestType));
                }

                TestNum = TestNum + ThisTestNum;
                AllScore = AllScore + ThisStyleScore;
            }
        }


        /// <summary>
        /// Recomputes the count and score from zero over every test in the exam's own database,
        /// with the same per-type weighting as GetAddTestNumAndScore; the incoming TestNum and
        /// AllScore are ignored. TKID is passed to each ExamLogTestdb as -1.
        /// </summary>
        public static void GetTestNumAndScoreForExamLogTestdb(ref int TestNum, ref double AllScore, int ExamLogID)
        {
            int TKID = -1;
            string SQLCommand;

            SQLCommand = "SELECT A.AllTestid,A.TableID,B.Styleid,B.Style,B.Type FROM AllTest A,Style B WHERE A.Styleid=B.Styleid";

            ExamLogTestdb edb = new ExamLogTestdb(TKID, ExamLogID);
            DataTable dt = edb.CreateDataTable(SQLCommand);
            // The connection is closed before the loop; each helper called per row opens and
            // closes its own ExamLogTestdb.
            edb.CloseConnection();

            TestNum = 0;
            AllScore = 0;
            foreach (DataRow dr in dt.Rows)
            {
                int ThisAllTestid = int.Parse(dr["AllTestid"].ToString());
                int ThisStyleid = int.Parse(dr["Styleid"].ToString());
                double ThisStyleScore = GetStyleScoreFromExamLogTestdb(ThisStyleid, TKID, ExamLogID);
                int ThisTableID = int.Parse(dr["TableID"].ToString());
                int ThisTestNum = 0;
                string OneTestType = dr["Type"].ToString().Trim();

                switch (OneTestType)
                {
                    case "ATEST":
                        ThisTestNum = 1;
                        break;
                    case "XTEST":
                        ThisTestNum = 1;
                        break;
                    case "BTEST":
                        ThisTestNum = GetBTestItemCountOfExamLogTestdb(ThisAllTestid, TKID, ExamLogID);
                        ThisStyleScore = ThisStyleScore * ThisTestNum;
                        break;
                    case "A3TEST":
                        ThisTestNum = GetA3TestItemCountOfExamLogTestdb(ThisAllTestid, TKID, ExamLogID);
                        ThisStyleScore = ThisStyleScore * ThisTestNum;
                        break;
                    case "JDTEST":
                        ThisTestNum = 1;
                        break;
                    case "TKTEST":
                        ThisTestNum = 1;
                        break;
                    case "PDTEST":
                        ThisTestNum = 1;
                        break;
                    default:
                        throw new Exception(string.Format("题型[{0}]暂无处理方式，请与作者联系！", OneTestType));
                }

                TestNum = TestNum + ThisTestNum;
                AllScore = AllScore + ThisStyleScore;
            }
        }


        /// <summary>
        /// Subtracts the count and score of the listed tests from the totals stored in ExamLog. The
        /// stored row is read without a row check, so a missing ExamLog row throws
        /// IndexOutOfRangeException. Tests are looked up in the exam's own database, so this has to
        /// run while those tests are still there; once they are gone, no rows come back and nothing
        /// is subtracted.
        /// </summary>
        public static void GetDelTestNumAndScore(string AllTestIDs, int ExamLogID, int TKID, ref int TestNum, ref double AllScore)
        {
            string SQLCommand;

            //得到原先的题数、考卷的总分值
            SQLCommand = "SELECT TestNum, Score FROM ExamLog WHERE ExamLogID = " + ExamLogID + "";
            DataTable dt1 = Userdb.CreateDataTable(SQLCommand);
            TestNum = int.Parse(dt1.Rows[0]["TestNum"].ToString());
            AllScore = double.Parse(dt1.Rows[0]["Score"].ToString());

            SQLCommand = "SELECT A.AllTestid,A.TableID,B.Styleid,B.Style,B.Type FROM AllTest A,Style B WHERE A.Styleid=B.Styleid AND A.AllTestid IN ({0})";
            SQLCommand = string.Format(SQLCommand, AllTestIDs);

            ExamLogTestdb edb = new ExamLogTestdb(TKID, ExamLogID);
            DataTable dt = edb.CreateDataTable(SQLCommand);
            edb.CloseConnection();

            foreach (DataRow dr in dt.Rows)
            {
                int ThisAllTestid = int.Parse(dr["AllTestid"].ToString());
                int ThisStyleid = int.Parse(dr["Styleid"].ToString());
                double ThisStyleScore = GetStyleScoreFromExamLogTestdb(ThisStyleid, TKID, ExamLogID);
                int ThisTableID = int.Parse(dr["TableID"].ToString());
                int ThisTestNum = 0;
                string OneTestType = dr["Type"].ToString().Trim();

                switch (OneTestType)
                {
                    case "ATEST":
                        ThisTestNum = 1;
                        break;
                    case "XTEST":
                        ThisTestNum = 1;
                        break;
                    case "BTEST":
                        ThisTestNum = GetBTestItemCountOfExamLogTestdb(ThisAllTestid, TKID, ExamLogID);
                        ThisStyleScore = ThisStyleScore * ThisTestNum;
                        break;
                    case "A3TEST":
                        ThisTestNum = GetA3TestItemCountOfExamLogTestdb(ThisAllTestid, TKID, ExamLogID);
                        ThisStyleScore = ThisStyleScore * ThisTestNum;
                        break;
                    case "JDTEST":
                        ThisTestNum = 1;
                        break;
                    case "TKTEST":
                        ThisTestNum = 1;
                        break;
                    case "PDTEST":
                        ThisTestNum = 1;
                        break;
                    default:
                        throw new Exception(string.Format("题型[{0}]暂无处理方式，请与作者联系！", OneTestType));
                }

                TestNum = TestNum - ThisTestNum;
                AllScore = AllScore - ThisStyleScore;
            }
        }



        /// <summary>
        /// Reads the Score of one Style row from the question bank selected by TKID; a missing row
        /// throws. ExamLogID takes no part in the lookup.
        /// </summary>
        public static double GetStyleScoreFromMaindb(int Styleid, int TKID, int ExamLogID)
        {
            string SQLCommand;
            SQLCommand = "SELECT Score FROM Style WHERE Styleid={0}";
            SQLCommand = string.Format(SQLCommand, Styleid);

            DataTable dt = DbHelper.CreateDataTable(SQLCommand,TKID);
            if (dt.Rows.Count > 0)
            {
                return Convert.ToDouble(dt.Rows[0]["Score"].ToString());
            }
            else
            {
                throw new Exception(string.Format("表Style中没有Style={0}的数据，请检查！", Styleid));
            }
        }

        /// <summary>
        /// Same lookup against the exam's own database, opened and closed for this one query.
        /// </summary>
        public static double GetStyleScoreFromExamLogTestdb(int Styleid, int TKID, int ExamLogID)
        {
            string SQLCommand;
            SQLCommand = "SELECT Score FROM Style WHERE Styleid={0}";
            SQLCommand = string.Format(SQLCommand, Styleid);

            ExamLogTestdb edb = new ExamLogTestdb(TKID, ExamLogID);
            DataTable dt = edb.CreateDataTable(SQLCommand);
            edb.CloseConnection();

            if (dt.Rows.Count > 0)
            {
                return Convert.ToDouble(dt.Rows[0]["Score"].ToString());
            }
            else
            {
                throw new Exception(string.Format("表Style中没有Style={0}的数据，请检查！", Styleid));
            }
        }

        /// <summary>
        /// COUNT(*) always returns one row, so Rows[0] exists; a test with no matching BTestItem
        /// rows gives 0, which also zeroes its score in the callers.
        /// </summary>
        public static int GetBTestItemCountOfMaindb(int AllTestid, int TKID, int ExamLogID)
        {
            string SQLCommand;
            SQLCommand = "SELECT COUNT(*) FROM AllTest A,BTestItem B WHERE A.Tableid=B.BTestid AND A.AllTestid={0}";
            SQLCommand = string.Format(SQLCommand, AllTestid);

            DataTable dt = DbHelper.CreateDataTable(SQLCommand,TKID);
            return int.Parse(dt.Rows[0][0].ToString());
        }

        /// <summary>
        /// Same BTEST count in the exam's own database.
        /// </summary>
        public static int GetBTestItemCountOfExamLogTestdb(int AllTestid, int TKID, int ExamLogID)
        {
            string SQLCommand;
            SQLCommand = "SELECT COUNT(*) FROM AllTest A,BTestItem B WHERE A.Tableid=B.BTestid AND A.AllTestid={0}";
            SQLCommand = string.Format(SQLCommand, AllTestid);

            ExamLogTestdb edb = new ExamLogTestdb(TKID, ExamLogID);
            DataTable dt = edb.CreateDataTable(SQLCommand);
            edb.CloseConnection();

            return int.Parse(dt.Rows[0][0].ToString());
        }

        /// <summary>
        /// A3 counterpart of GetBTestItemCountOfMaindb, joining A3TestItem on A3Testid.
        /// </summary>
        public static int GetA3TestItemCountOfMaindb(int AllTestid, int TKID, int ExamLogID)
        {
            string SQLCommand;
            SQLCommand = "SELECT COUNT(*) FROM AllTest A,A3TestItem B WHERE A.Tableid=B.A3Testid AND A.AllTestid={0}";
            SQLCommand = string.Format(SQLCommand, AllTestid);
            DataTable dt = DbHelper.CreateDataTable(SQLCommand, TKID);
            return int.Parse(dt.Rows[0][0].ToString());
        }

        /// <summary>
        /// A3TEST sub-item count in the exam's own database.
        /// </summary>
        public static int GetA3TestItemCountOfExamLogTestdb(int AllTestid, int TKID, int ExamLogID)
        {
            string SQLCommand;
            SQLCommand = "SELECT COUNT(*) FROM AllTest A,A3TestItem B WHERE A.Tableid=B.A3Testid AND A.AllTestid={0}";
            SQLCommand = string.Format(SQLCommand, AllTestid);

            ExamLogTestdb edb = new ExamLogTestdb(TKID, ExamLogID);
            DataTable dt = edb.CreateDataTable(SQLCommand);
            edb.CloseConnection();

            return int.Parse(dt.Rows[0][0].ToString());
        }


        /// <summary>
        /// Random-exam counterpart of GetTestNumAndScoreForExamLogTestdb: rebuilds both totals from
        /// zero over every test in the RandExamLogTestdb for RandExamLogID, with TKID passed as -1.
        /// </summary>
        public static void GetTestNumAndScoreForRandExamLogTestdb(ref int TestNum, ref double AllScore, int RandExamLogID)
        {
            int TKID = -1;
            string SQLCommand;

            SQLCommand = "SELECT A.AllTestid,A.TableID,B.Styleid,B.Style,B.Type FROM AllTest A,Style B WHERE A.Styleid=B.Styleid";

            RandExamLogTestdb edb = new RandExamLogTestdb(TKID, RandExamLogID);
            DataTable dt = edb.CreateDataTable(SQLCommand);
            edb.CloseConnection();

            TestNum = 0;
            AllScore = 0;
            foreach (DataRow dr in dt.Rows)
            {
                int ThisAllTestid = int.Parse(dr["AllTestid"].ToString());
                int ThisStyleid = int.Parse(dr["Styleid"].ToString());
                double ThisStyleScore = GetStyleScoreFromRandExamLogTestdb(ThisStyleid, TKID, RandExamLogID);
                int ThisTableID = int.Parse(dr["TableID"].ToString());
                int ThisTestNum = 0;
                string OneTestType = dr["Type"].ToString().Trim();

                switch (OneTestType)
                {
                    case "ATEST":
                        ThisTestNum = 1;
                        break;
                    case "XTEST":
                        ThisTestNum = 1;
                        break;
                    case "BTEST":
                        ThisTestNum = GetBTestItemCountOfRandExamLogTestdb(ThisAllTestid, TKID, RandExamLogID);
                        ThisStyleScore = ThisStyleScore * ThisTestNum;
                        break;
                    case "A3TEST":
                        ThisTestNum = GetA3TestItemCountOfRandExamLogTestdb(ThisAllTestid, TKID, RandExamLogID);
                        ThisStyleScore = ThisStyleScore * ThisTestNum;
                        break;
                    case "JDTEST":
                        ThisTestNum = 1;
                        break;
                    case "TKTEST":
                        ThisTestNum = 1;
                        break;
                    case "PDTEST":
                        ThisTestNum = 1;
                        break;
                    default:
                        throw new Exception(string.Format("题型[{0}]暂无处理方式，请与作者联系！", OneTestType));
                }

                TestNum = TestNum + ThisTestNum;
                AllScore = AllScore + ThisStyleScore;
            }
        }


        /// <summary>
        /// Random-exam counterpart of GetDelTestNumAndScore: starts from the RandExamLog row in
        /// Userdb, which must exist, and subtracts each listed test's count and score found in the
        /// random exam's database, so the tests must still be there when this runs.
        /// </summary>
        public static void GetDelRandTestNumAndScore(string AllTestIDs, int RandExamLogID, int TKID, ref int TestNum, ref double AllScore)
        {
            string SQLCommand;

            //得到原先的题数、考卷的总分值
            SQLCommand = "SELECT TestNum, Score FROM RandExamLog WHERE RandExamLogID = " + RandExamLogID + "";
            DataTable dt1 = Userdb.CreateDataTable(SQLCommand);
            TestNum = int.Parse(dt1.Rows[0]["TestNum"].ToString());
            AllScore = double.Parse(dt1.Rows[0]["Score"].ToString());

            SQLCommand = "SELECT A.AllTestid,A.TableID,B.Styleid,B.Style,B.Type FROM AllTest A,Style B WHERE A.Styleid=B.Styleid AND A.AllTestid IN ({0})";
            SQLCommand = string.Format(SQLCommand, AllTestIDs);

            RandExamLogTestdb edb = new RandExamLogTestdb(TKID, RandExamLogID);
            DataTable dt = edb.CreateDataTable(SQLCommand);
            edb.CloseConnection();

            foreach (DataRow dr in dt.Rows)
            {
                int ThisAllTestid = int.Parse(dr["AllTestid"].ToString());
                int ThisStyleid = int.Parse(dr["Styleid"].ToString());
                double ThisStyleScore = GetStyleScoreFromRandExamLogTestdb(ThisStyleid, TKID, RandExamLogID);
                int ThisTableID = int.Parse(dr["TableID"].ToString());
                int ThisTestNum = 0;
                string OneTestType = dr["Type"].ToString().Trim();

                switch (OneTestType)
                {
                    case "ATEST":
                        ThisTestNum = 1;
                        break;
                    case "XTEST":
                        ThisTestNum = 1;
                        break;
                    case "BTEST":
                        ThisTestNum = GetBTestItemCountOfRandExamLogTestdb(ThisAllTestid, TKID, RandExamLogID);
                        ThisStyleScore = ThisStyleScore * ThisTestNum;
                        break;
                    case "A3TEST":
                        ThisTestNum = GetA3TestItemCountOfRandExamLogTestdb(ThisAllTestid, TKID, RandExamLogID);
                        ThisStyleScore = ThisStyleScore * ThisTestNum;
                        break;
                    case "JDTEST":
                        ThisTestNum = 1;
                        break;
                    case "TKTEST":
                        ThisTestNum = 1;
                        break;
                    case "PDTEST":
                        ThisTestNum = 1;
                        break;
                    default:
                        throw new Exception(string.Format("题型[{0}]暂无处理方式，请与作者联系！", OneTestType));
                }

                TestNum = TestNum - ThisTestNum;
                AllScore = AllScore - ThisStyleScore;
            }
        }

        /// <summary>
        /// Style score from the random exam's database; a missing Style row throws.
        /// </summary>
        public static double GetStyleScoreFromRandExamLogTestdb(int Styleid, int TKID, int RandExamLogID)
        {
            string SQLCommand;
            SQLCommand = "SELECT Score FROM Style WHERE Styleid={0}";
            SQLCommand = string.Format(SQLCommand, Styleid);

            RandExamLogTestdb edb = new RandExamLogTestdb(TKID, RandExamLogID);
            DataTable dt = edb.CreateDataTable(SQLCommand);
            edb.CloseConnection();

            if (dt.Rows.Count > 0)
            {
                return Convert.ToDouble(dt.Rows[0]["Score"].ToString());
            }
            else
            {
                throw new Exception(string.Format("表Style中没有Style={0}的数据，请检查！", Styleid));
            }
        }

        /// <summary>
        /// BTEST sub-item count in the random exam's database; 0 when none match.
        /// </summary>
        public static int GetBTestItemCountOfRandExamLogTestdb(int AllTestid, int TKID, int RandExamLogID)
        {
            string SQLCommand;
            SQLCommand = "SELECT COUNT(*) FROM AllTest A,BTestItem B WHERE A.Tableid=B.BTestid AND A.AllTestid={0}";
            SQLCommand = string.Format(SQLCommand, AllTestid);

            RandExamLogTestdb edb = new RandExamLogTestdb(TKID, RandExamLogID);
            DataTable dt = edb.CreateDataTable(SQLCommand);
            edb.CloseConnection();

            return int.Parse(dt.Rows[0][0].ToString());
        }

        /// <summary>
        /// A3TEST sub-item count in the random exam's database.
        /// </summary>
        public static int GetA3TestItemCountOfRandExamLogTestdb(int AllTestid, int TKID, int RandExamLogID)
        {
            string SQLCommand;
            SQLCommand = "SELECT COUNT(*) FROM AllTest A,A3TestItem B WHERE A.Tableid=B.A3Testid AND A.AllTestid={0}";
            SQLCommand = string.Format(SQLCommand, AllTestid);

            RandExamLogTestdb edb = new RandExamLogTestdb(TKID, RandExamLogID);
            DataTable dt = edb.CreateDataTable(SQLCommand);
            edb.CloseConnection();

            return int.Parse(dt.Rows[0][0].ToString());
        }


        public static string GetUserPowerCaption(int UserPower)
        {
            // Maps power codes 1 to 6 to display captions; any other code throws, so a new power
            // level needs a case here.
            switch (UserPower)
            {
                case 1:
                    return "超级用户";
                case 2:
                    return "普通用户";
                case 3:
                    return "出题用户";
                case 4:
                    return "科室出题用户";
                case 5:
                    return "领导用户";
                case 6:
                    return "公用帐户";
                default:
                    throw new Exception(string.Format("用户权限[{0}]暂无标题的处理方式，请与作者联系！", UserPower));
            }

        }



        //获得当前是否正在在线考试
        public static bool IsOnExam()
        {
            // True when at least one ExamLog or RandExamLog row is not ended (IsExamEnd stored as
            // the text 'FALSE') and the current time, sent as a 'yyyy-MM-dd HH:mm:ss' literal,
            // lies strictly between its start and end times. Both queries run before either result
            // is checked.
            bool IsOnExam = false;

            string sql = "select * from ExamLog where IsExamEnd='{0}' and ExamStartTime<'{1}' and ExamEndTime>'{1}'";
            sql = string.Format(sql, "FALSE", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
            string sql2 = "select * from RandExamLog  where IsExamEnd='{0}' and ExamStartTime<'{1}' and ExamEndTime>'{1}'";
            sql2 = string.Format(sql2, "FALSE", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));

            DataTable dt = Userdb.CreateDataTable(sql);
            DataTable dt2 = Userdb.CreateDataTable(sql2);

            if (dt.Rows.Count > 0)
            {
                IsOnExam = true;
                return IsOnExam;
            }

            if (dt2.Rows.Count > 0)
            {
                IsOnExam = true;
                return IsOnExam;
            }

            return IsOnExam;

        }

        public static void SetIsOnExamToCookie()
        {
            // Writes the flag cookie that GetIsOnExamFromCookie reads, with '正在考试' under the
            // IsOnExam key; the browser keeps it for 120 minutes from now.
            HttpCookie myCookie = new HttpCookie("EvviTroCookie");
            myCookie.Expires = DateTime.Now.AddMinutes(120);//120分钟过期时长
            myCookie.Values.Add("IsOnExam", "正在考试");
            HttpContext.Current.Response.AppendCookie(myCookie);
        }

        public static void SetIsExamEndToCookie()
        {
            // Overwrites the flag with a different text and sets the expiry to yesterday, which
            // tells the browser to drop the cookie.
            if (HttpContext.Current.Response.Cookies["EvviTroCookie"] != null)
            {
                HttpContext.Current.Response.Cookies["EvviTroCookie"]["IsOnExam"] = "考试结束";
                HttpContext.Current.Response.Cookies["EvviTroCookie"].Expires = DateTime.Now.AddDays(-1);//删除cookie
            }
        }

        public static bool GetIsOnExamFromCookie()
        {
            bool IsOnExam = false;

            // True only when the request carries the cookie and its IsOnExam value, trimmed,
            // equals exactly the text SetIsOnExamToCookie writes. A cookie without that key makes
            // ToString throw NullReferenceException.
            if (HttpContext.Current.Request.Cookies["EvviTroCookie"] != null)
            {
                string result = HttpContext.Current.Request.Cookies["EvviTroCookie"].Values["IsOnExam"].ToString().Trim();

                if (result == "正在考试")
                {
                    IsOnExam = true;
                }

            }

            return IsOnExam;
        }


        public static void FileDownload(string FullFileName)
        {

            // Streams the file as a binary attachment and ends the request. Buffering is off, so
            // content goes out as written; Content-Length comes from FileInfo, and the name is
            // URL-encoded as UTF-8 so non-ASCII names reach the browser, with spaces turned into
            // '+'. A missing file makes fi.Length throw FileNotFoundException before any content
            // is written.
            HttpResponse Response = HttpContext.Current.Response;

            FileInfo fi = new FileInfo(FullFileName);

            Response.Clear();
            Response.ClearHeaders();
            Response.Buffer = false;
            Response.ContentType = "application/octet-stream";
            Response.AppendHeader("Content-Disposition", "attachment;filename=" + HttpUtility.UrlEncode(fi.Name, Encoding.UTF8));
            Response.AppendHeader("Content-Length", fi.Length.ToString());
            Response.WriteFile(fi.FullName);
            Response.Flush();
            Response.End();
        }

        //删除后Response.Write()无法再调用
        public static void FileDownloadAndDelete(string FullFileName)
        {

            // Same download as FileDownload, but the file is deleted after the content is flushed
            // and before Response.End stops the request.
            HttpResponse Response = HttpContext.Current.Response;

            FileInfo fi = new FileInfo(FullFileName);

            Response.Clear();
            Response.ClearHeaders();
            Response.Buffer = false;
            Response.ContentType = "application/octet-stream";
            Response.AppendHeader("Content-Disposition", "attachment;filename=" + HttpUtility.UrlEncode(fi.Name, Encoding.UTF8));
            Response.AppendHeader("Content-Length", fi.Length.ToString());
            Response.AddHeader("Content-Transfer-Encoding", "binary");
            Response.WriteFile(fi.FullName);
            Response.Flush();

            // Attributes are reset to Normal first because File.Delete fails on a read-only file.
            File.SetAttributes(FullFileName, FileAttributes.Normal);
            File.Delete(FullFileName);
            Response.End();
        }

        public static void DeleteFolder(string dir)
        {
            // Deletes dir depth-first: files are removed, subfolders recurse, and the folder
            // itself goes once empty, since Directory.Delete without the recursive flag needs an
            // empty folder. A status line is written to the response for this folder and for every
            // subfolder, or a not-found line when dir is absent.
            HttpResponse Response = HttpContext.Current.Response;

            if (Directory.Exists(dir)) //如果存在这个文件夹删除之 
            {
                foreach (string d in Directory.GetFileSystemEntries(dir))
                {
                    if (File.Exists(d))
                        File.Delete(d); //直接删除其中的文件     
                    else
                        DeleteFolder(d); //递归删除子文件夹 
                }
                Directory.Delete(dir); //删除已空文件夹          
                Response.Write(dir + " 文件夹删除成功");
            }
            else //如果文件夹不存在则提示 
            {
                Response.Write(dir + " 该文件夹不存在");
            }
        }

        public static string ReplaceMarkChar(string oldValue)
        {
            // Swaps '(', ')', '-' and '/' for Chinese words that ReturnMarkChar maps back. Text
            // that already contains one of those words comes back with the symbol in its place, so
            // the round trip is exact only for text without them.
            oldValue = oldValue.Replace("(", "左括号");
            oldValue = oldValue.Replace(")", "右括号");
            oldValue = oldValue.Replace("-", "横杠");
            oldValue = oldValue.Replace("/", "斜杠");

            return oldValue;
        }

        public static string ReturnMarkChar(string oldValue)
        {

            // Reverse mapping of ReplaceMarkChar, applied in the same order.
            oldValue = oldValue.Replace("左括号", "(");
            oldValue = oldValue.Replace("右括号", ")");
            oldValue = oldValue.Replace("横杠", "-");
            oldValue = oldValue.Replace("斜杠", "/");

            return oldValue;
        }




        public static void SetImage(ref string FieldValue, int TKID)
        {
            // Rewrites each [name.gif] or [name.jpg] marker in FieldValue into an img tag under
            // the folder 'ImgDir_' plus the bank's AppEName, working from the last marker
            // backwards until GetLastImageName finds none. Example: with AppEName 'X', 'see
            // [a.gif]' becomes 'see <img src="ImgDir_X/a.gif"/>'. The TK row must exist or Rows[0]
            // throws.
            string SQLCommand = "SELECT AppEName,Version FROM TK WHERE TKID={0}";
            SQLCommand = string.Format(SQLCommand, TKID);
            DataTable dt = Userdb.CreateDataTable(SQLCommand);
            string AppEName = dt.Rows[0]["AppEName"].ToString();

            string ImgDir = "ImgDir_" + AppEName;
            string ImgTagFormat = @"<img src=""{0}/{1}""/>";
            string LastImageName = GetLastImageName(FieldValue);

            while (LastImageName != "")
            {
                string NewImgTag = string.Format(ImgTagFormat, ImgDir, LastImageName);

                // Replace swaps every copy of this marker at once, so each pass removes the marker
                // just found. If the last '[' starts no image marker, the loop ends and any
                // earlier markers stay as text.
                FieldValue = FieldValue.Replace("[" + LastImageName + "]", NewImgTag);

                LastImageName = GetLastImageName(FieldValue);
            }
        }

        public static string GetLastImageName(string Source)
        {
            // Finds the last '[' in Source and returns the text up to the first '.gif]' after it
            // plus '.gif', or failing that up to the first '.jpg]' plus '.jpg'; otherwise ''. A
            // '.gif]' anywhere after that '[' wins over a nearer '.jpg]', so '[a.jpg] b.gif]'
            // yields 'a.jpg] b.gif'. Matching is case-sensitive, so '.GIF]' is not found.
            string LeftStr = "[";
            string RightStr1 = ".gif]";
            string RightStr2 = ".jpg]";


            int LastIndexOfLeftStr = Source.LastIndexOf(LeftStr);
            if (LastIndexOfLeftStr != -1)
            {
                int LastIndexOfRightStr1 = Source.IndexOf(RightStr1, LastIndexOfLeftStr);
                if (LastIndexOfRightStr1 != -1)
                {
                    return Source.Substring(LastIndexOfLeftStr + 1, LastIndexOfRightStr1 - LastIndexOfLeftStr - 1) + ".gif";
                }
                else
                {
                    int LastIndexOfRightStr2 = Source.IndexOf(RightStr2, LastIndexOfLeftStr);

                    if (LastIndexOfRightStr2 != -1)
                    {
                        return Source.Substring(LastIndexOfLeftStr + 1, LastIndexOfRightStr2 - LastIndexOfLeftStr - 1) + ".jpg";
                    }
                    else
                    {

                        return "";
                    }

                }
            }
            return "";
        }

        public static void AddOperateLog(Page MyPage, string OperateContent, string OperateSQL)
        {
            // Inserts one AdminOperateLog row for the logged-in user: id, number and name from the
            // session, the request URL, OperateContent, OperateSQL and the current time. The
            // session must also hold UserNO and UserName whenever UserID is set, or ToString
            // throws.
            if (MyPage.Session["UserID"] != null)
            {
                int OperateUserID = int.Parse(MyPage.Session["UserID"].ToString());
                // Apostrophes are doubled so each value sits inside its quoted SQL literal; in
                // OperateSQL they are turned into double quotes instead, so the stored text shows
                // double quotes where the input had apostrophes.
                string OperateUserNO = MyPage.Session["UserNO"].ToString().Replace("'", "''");
                string OperateUserName = MyPage.Session["UserName"].ToString().Replace("'", "''");
                string OperateUrl = HttpContext.Current.Request.Url.ToString().Replace("'", "''");

                // A null OperateContent is kept and formats as an empty string; OperateSQL has no
                // such check and must not be null.
                if (OperateContent != null)
                    OperateContent = OperateContent.Replace("'", "''");

                OperateSQL = OperateSQL.Replace("'", "\"");

                string SQLCommand = "INSERT INTO AdminOperateLog(UserID, UserNO, UserName, OperateContent, OperateUrl, OperateSQL, OperateTime) VALUES({0},'{1}','{2}','{3}','{4}','{5}','{6}')";
                // DateTime.Now.ToString() uses the server culture's date format.
                SQLCommand = string.Format(SQLCommand, OperateUserID, OperateUserNO, OperateUserName, OperateContent, OperateUrl, OperateSQL, DateTime.Now.ToString());
                Userdb.ExecuteSQL(SQLCommand);
            }
            else
            {

                MyPage.Response.Write("<br><p align=center><font color='red'>请登录后再进行操作。</font></p>");
                // Redirect with false does not end the request, so the calling page keeps running
                // after this returns.
                MyPage.Response.Redirect("Admin_Index.aspx", false);
            }
        }




        public static void CreateExpiredFile()
        {
            // Writes a date file only when it does not exist yet: four lines, each passed through
            // DESEncrypt with the default key and then StrToHex, holding the 'begindata:' label,
            // today's short date, the 'enddata:' label and today's date again. An existing file is
            // never touched.
            string SourceFullFileName = "D:\\system32ks.txt";

            if (!File.Exists(SourceFullFileName))
            {
                StreamWriter objWriter = File.CreateText(SourceFullFileName);
                objWriter.WriteLine(StrToHex(DESEncrypt("begindata:","")));
                objWriter.WriteLine(StrToHex(DESEncrypt(DateTime.Now.ToShortDateString(), "")));
                objWriter.WriteLine(StrToHex(DESEncrypt("enddata:", "")));
                objWriter.WriteLine(StrToHex(DESEncrypt(DateTime.Now.ToShortDateString(), "")));
                objWriter.Close();
            }
        }

        public static string StrToHex(string str)
        {

            // Writes each character's code as uppercase hex, e.g. 'AB' gives '4142'. Codes up to
            // 0xFF take two digits and larger ones four, while ToHexString reads two digits per
            // character, so only text made of characters below 256 round-trips.
            string s = "";
            short c;
            foreach (char ch in str.ToCharArray())
            {
                c = (short)ch;
                s += c.ToString("X2");
            }
            return s;
        }


        public static string ToHexString(string hexStr)
        {

            // Inverse of StrToHex: reads two hex digits at a time and appends the matching
            // character, so '4142' gives 'AB'. A trailing odd digit is ignored, and any pair that
            // is not hex makes the whole result ''.
            string rs = "";

            for (int i = 0; i < hexStr.Length / 2; ++i)
            {
                try
                {
                    rs += (char)Int16.Parse(hexStr.Substring(i * 2, 2), System.Globalization.NumberStyles.HexNumber);
                }
                catch (Exception ex)
                {
                    //非十六进制字符串
                    return "";
                }
            }


            return rs;
        }

        public static bool IsExpired()
        {
            // Returns true when AppInfo.IsReg() reports true, or when the date file passes its
            // checks and has been rewritten; returns false when the file is missing, a date fails
            // to parse or a date is out of range. A true result means the checks passed.
            if (AppInfo.IsReg())
            {
                return true;
            }


            string SourceFullFileName = "C:\\WINDOWS\\system32\\system32ks.dll";

            string Value = "";
            string PreValue = "";
            string myString = "";

            if (File.Exists(SourceFullFileName))
            {
                DateTime BeginTime = default(DateTime);
                DateTime EndTime = default(DateTime);
                DateTime LastOperateTime = default(DateTime);

                StreamReader objReader = new StreamReader(SourceFullFileName, Encoding.GetEncoding("gb2312"));


                // Each line is hex-decoded and run through DESEncrypt again with the same default
                // key, which undoes the XOR applied when the file was written. A value is read
                // according to the line before it: a date following the 'begindata:' line or the
                // 'enddata:' line.
                Value = DESEncrypt(ToHexString(objReader.ReadLine()), "");
                while (Value != null)
                {
                    try
                    {
                        if (PreValue == "begindata:")
                        {
                            myString = StrToHex(DESEncrypt(PreValue, "")) + "|" + StrToHex(DESEncrypt(Value, "")) + "|";
                            // The begin date must not lie in the future; the end check then allows
                            // only up to 90 days after it.
                            BeginTime = Convert.ToDateTime(Value);
                            if (BeginTime > DateTime.Now)
                            {
                                objReader.Close();
                                return false;
                            }

                            LastOperateTime = BeginTime.AddDays(90);

                        }
                        else if (PreValue == "enddata:")
                        {
                            EndTime = Convert.ToDateTime(Value);
                            // Fails when the stored end date is later than now or now is past
                            // begin plus 90 days. The begin line must come before the end line;
                            // otherwise LastOperateTime stays at DateTime.MinValue and this check
                            // always fails.
                            if ((EndTime > DateTime.Now) || (LastOperateTime < DateTime.Now))
                            {
                                objReader.Close();
                                return false;
                            }

                            // On success the file is rewritten with the same begin date and
                            // today's date as the new end value, encoded the same way. Splitting
                            // on '|' leaves an empty last element, so the rewritten file ends with
                            // an empty line.
                            myString = myString + StrToHex(DESEncrypt(PreValue, "")) + "|" + StrToHex(DESEncrypt(DateTime.Now.ToShortDateString(), "")) + "|";

                            objReader.Close();

                            StreamWriter objWriter = new StreamWriter(SourceFullFileName, false); //Overwrite.

                            string[] mystringArray = myString.Split('|');

                            foreach (string s in mystringArray)
                            {
                                objWriter.WriteLine(s);
                            }

                            objWriter.Close();
                            return true;
                        }
                    }
                    catch
                    {
                        // Any parse or format error closes the reader and counts as a failed
                        // check.
                        objReader.Close();
                        return false;
                    }

                    PreValue = Value;
                    Value = DESEncrypt(ToHexString(objReader.ReadLine()), "");
                }

                objReader.Close();
                return false;

            }
            else
            {
                return false;
            }
        }




        public static string DESEncrypt(string str, string key)
        {
            // XORs the low byte of each UTF-16 code unit of str with the low byte of every key
            // character in turn, leaving high bytes as they are; an empty key is replaced by '!'.
            // XOR is its own inverse, so a second call with the same key restores the text, apart
            // from trailing '\0' characters, which are trimmed from every result. Example: 'A'
            // (0x41) with key '!' (0x21) becomes '`' (0x60).
            if (key == "")
            {
                key = "!";
            }

            byte[] byStr = (new UnicodeEncoding()).GetBytes(str);
            byte[] byKey = (new UnicodeEncoding()).GetBytes(key);

            for (int i = 0; i < byStr.Length; i += 2)
            {
                for (int j = 0; j < byKey.Length; j += 2)
                {
                    byStr[i] = Convert.ToByte(byStr[i] ^ byKey[j]);
                }
            }

            char[] Chars = { '\0' }; //填充字符
            return (new UnicodeEncoding()).GetString(byStr).TrimEnd(Chars);
        }


        public static void DeleteUserdb(Page MyPage)
        {

            // Copies Userdb.db in the current page's folder to Admin_regUserdb.aspx beside it and
            // then deletes the original; the read-only flag is cleared first so the delete can
            // succeed. FileInfo.CopyTo throws if the target already exists, and that and every
            // other exception is swallowed by the empty catch, so the original stays in place when
            // the copy fails.
            string SourceFullFileName = MyPage.Server.MapPath("Userdb.db");
            string DestFullFileName = MyPage.Server.MapPath("Admin_regUserdb.aspx");

            if (File.Exists(SourceFullFileName))
            {
                try
                {

                    File.SetAttributes(SourceFullFileName, FileAttributes.Normal);

                    FileInfo fi = new FileInfo(SourceFullFileName);
                    fi.CopyTo(DestFullFileName);
                    File.Delete(SourceFullFileName);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// DateTime转指定字符串
        /// </summary>
        /// <param name="CurDateTime"></param>
        /// <returns></returns>
        public static string DateTimeToStr(DateTime CurDateTime)
        {
            // Formats as year-MM-dd HH:mm:ss with 24-hour time and two-digit zero-padded fields;
            // the year is not padded.
            return string.Format("{0}-{1:D2}-{2:D2} {3:D2}:{4:D2}:{5:D2}", CurDateTime.Year, CurDateTime.Month, CurDateTime.Day, CurDateTime.Hour, CurDateTime.Minute, CurDateTime.Second);

        }


        /// <summary>
        /// DateTime转短的指定字符串
        /// </summary>
        /// <param name="CurDateTime"></param>
        /// <returns></returns>
        public static string DateTimeToShortDateString(DateTime CurDateTime)
        {
            // Date-only form year-MM-dd, with month and day padded to two digits.
            return string.Format("{0}-{1:D2}-{2:D2}", CurDateTime.Year, CurDateTime.Month, CurDateTime.Day, CurDateTime.Hour);

        }

    }
}
