/*
 * Serves an XML HTTP API from one page: on Load it merges query-string and form values, checks
 * fixed account credentials, and dispatches on the method parameter to handlers that query or
 * insert into the exam database through Userdb. Every reply is written as gb2312 XML to the shared
 * _output writer. Each handler finishes by calling OutputXml, which flushes and ends the response,
 * so nothing after that call runs in the request. Errors go through ResponseError, which writes an
 * Error element with a numeric id and then ends the response the same way.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Collections.Specialized;
using System.Text.RegularExpressions;
using System.IO;
using System.Data.OleDb;
using EvviTro;

using System.Text;

public class ApiProccess : Page
{
    /// <summary>
    /// Merged request values. A key sent in both the query string and the form reads back as both
    /// values joined by a comma: method=A in the URL and method=B in the body gives "A,B", which
    /// matches no dispatch case.
    /// </summary>
    NameValueCollection _params;

    /// <summary>
    /// Assigned in Proccess; ResponseError and every handler write through it, so they must run
    /// only after Proccess has set it.
    /// </summary>
    TextWriter _output;

	public ApiProccess()
	{
        // Hooking Load runs the dispatch as the page loads; the Error hook turns unhandled page
        // exceptions into the 400 XML reply.
        _params = new NameValueCollection();
        this.Load += new EventHandler(Proccess);
        this.Error += new EventHandler(ApiProccess_Error);
	}

    void ApiProccess_Error(object sender, EventArgs e)
    {
        ResponseError(400, "服务器处理请求时发生错误！");
    }

    /// <summary>
    /// 验证来源请求
    /// </summary>
    /// <returns></returns>
    public bool ValidateAccounts()
    {
        // Both name and password must match fixed values exactly; a missing parameter reads as
        // null and fails the check.
        return _params["name"] == "apiuser" && _params["password"] == "API_PASSWORD_PLACEHOLDER";
    }
    
    /// <summary>
    /// 返回错误信息
    /// </summary>
    /// <param name="errid"></param>
    /// <param name="errmsg"></param>
    public void ResponseError(int errid, string errmsg)
    {
        // The message goes inside CDATA so characters such as < or & need no escaping.
        _output.Write("<Error id=\"{0}\"><![CDATA[{1}]]></Error>", errid, errmsg);
        OutputXml();
    }

    /// <summary>
    /// 输出XML
    /// </summary>
    private void OutputXml()
    {
        Response.ContentType = "text/xml";
        Response.ContentEncoding = Encoding.GetEncoding("gb2312");
        // Response.End stops the request after flushing, so statements after a call here, such as
        // the return after ResponseError, are not reached.
        Response.Flush();
        Response.End();
    }

    #region 主调度

    public void Proccess(object sender, EventArgs e)
    {
        Response.ContentEncoding = Encoding.GetEncoding("gb2312");
        _output = Response.Output;
        // The query string is added before the form, so for a shared key the query value comes
        // first in the joined value.
        _params.Add(Request.QueryString);
        _params.Add(Request.Form);
        // Discards anything already buffered so that the XML declaration is the first output.
        Response.Clear();
        _output.Write("<?xml version=\"1.0\" encoding=\"gb2312\"?>");
        if (!ValidateAccounts())
        {
            ResponseError(100, "帐号或密码不正确！");
            return;
        }
        switch (_params["method"])
        {
            case "GetTestList":
                GetTestList();
                break;
            case "GetTestReport":
                GetTestReport();
                break;
            case "GetUserInfo":
                GetUserInfo();
                break;
            case "GetUserTestReport":
                GetUserTestReport();
                break;
            case "AddUser":
                AddUser();
                break;
            case "ImportUsers":
                ImportUsers();
                break;
            default:
                ResponseError(200, "不存在的指令！");
                break;
        }
        OutputXml();
    }

    /// <summary>
    /// 获取考试列表
    /// </summary>
    private void GetTestList()
    {
        string query = "select ExamLogID,ExamName,TestNum,Score,ExamStartTime,ExamEndTime,ExamMinutes,IsExamEnd from ExamLog order by ExamEndTime desc";
        DataTable dt = Userdb.CreateDataTable(query);
        dt.TableName = "TestList";
        // Each row becomes an element named TestList, with the latest end time first.
        dt.WriteXml(_output);
        OutputXml();
    }

    /// <summary>
    /// 获取考试成绩
    /// </summary>
    private void GetTestReport()
    {
        // TestID must be all digits because it is formatted into the SQL text without quotes.
        if (!IsInt32("TestID"))
        {
            ResponseError(201, "参数错误！");
            return;
        }
        string query = "select ExamReplyLogID,ExamLogID,UserID,UserNO,UserName,userScore,IsReplyEnd from ExamreplyLog where ExamLogID={0}";
        query = string.Format(query, _params["TestID"]);
        DataTable dt = Userdb.CreateDataTable(query);
        dt.TableName = "TestReport";
        dt.WriteXml(_output);
        OutputXml();
    }

    /// <summary>
    /// 获取用户信息
    /// </summary>
    private void GetUserInfo()
    {
        if (!IsInt32("UserID"))
        {
            ResponseError(201, "参数错误！");
            return;
        }
        // The subquery sums OnTime over the user's AdminLogin rows, giving 0 rather than null when
        // there are none; the inner join returns no row for a user whose OfficeID has no Office
        // entry.
        string query = "select UserID,UserNO,UserName,Office,IsLock,LoginTime,LoginIP,(select case when sum(OnTime)is null then 0 else sum(OnTime) end  from AdminLogin where UserID={0})as OnTime from TestUser inner join office on testUser.OfficeID=office.OfficeID where UserID={0}";
        query = string.Format(query, _params["UserID"]);
        DataTable dt = Userdb.CreateDataTable(query);
        dt.TableName = "UserInfo";
        dt.WriteXml(_output);
        OutputXml();
    }

    /// <summary>
    /// 获取用户考试统计
    /// </summary>
    private void GetUserTestReport()
    {
        if (!IsInt32("UserID"))
        {
            ResponseError(201, "参数错误！");
            return;
        }
        string query = "select ExamReplyLogID,ExamReplyLog.ExamLogID,UserID,UserNO,UserName,ExamLog.ExamName,userScore,IsReplyEnd from ExamreplyLog inner join ExamLog on ExamReplyLog.ExamLogID=ExamLog.ExamLogID where UserID={0}";
        query = string.Format(query, _params["UserID"]);
        DataTable dt = Userdb.CreateDataTable(query);
        dt.TableName = "UserTestReport";
        dt.WriteXml(_output);
        OutputXml();
    }

    /// <summary>
    /// 添加单用户
    /// </summary>
    private void AddUser()
    {
        // Sex is optional: SqlText passes null through and string.Format renders null as empty, so
        // the column gets ''.
        if(!HasPara("UserNO")||!HasPara("UserName")||!HasPara("UserPwd") || !HasPara("Office") || !HasPara("Duty"))
        {
            ResponseError(204, "缺少参数！");
            return;
        }
        string result = "";
        try
        {
            // UserPower is fixed at 2. Office and duty are looked up by name; max picks one id
            // when names repeat, or yields null when none match.
            string query = "insert into TestUser(UserNO, UserName, UserPSW, UserPower, UserSex, OfficeID,DutyID) "
                + " select '{0}','{1}','{2}',2,'{3}',(select max(OfficeID) from Office where Office='{4}'),(select max(DutyID) from Duty where Duty='{5}')";
            query = string.Format(query, SqlText(_params["UserNO"]), SqlText(_params["UserName"]), SqlText(ExamHelper.md5(_params["UserPwd"])), 
                SqlText(_params["Sex"]), SqlText(_params["Office"]), SqlText(_params["Duty"]));
            // Only when the request was decoded as gb2312 is the SQL text passed through GBKToUTF8
            // before it runs.
            if (Request.ContentEncoding == Encoding.GetEncoding("gb2312")) query = GBKToUTF8(query);
            Userdb.ExecuteSQL(query);
            result = "添加用户成功！";
        }
        catch (Exception ex)
        {
            // Any failure, such as a database error, is reported only as the generic failure text;
            // the exception details are not sent.
            result = "添加用户失败！";
        }
        _output.Write("<Result><![CDATA[{0}]]></Result>", result);
        OutputXml();
    }

    /// <summary>
    /// 批量导入用户
    /// </summary>
    private void ImportUsers()
    {
        if (Request.Files.Count < 1)
        {
            ResponseError(205, "没有上传文件！");
            return;
        }
        // Only the first uploaded file is read, decoded as gb2312.
        TextReader reader = new StreamReader(Request.Files[0].InputStream, Encoding.GetEncoding("gb2312"));
        string line = reader.ReadLine();
        if (line == null)
        {
            ResponseError(202, "文件中无内容！");
            return;
        }
        // The header is compared after removing ASCII and full-width spaces, so it must list the
        // six columns in this order, separated by commas.
        if (line.Replace(" ", "").Replace("　", "") != "工号,用户名,密码,性别,科室,职称")
        {
            ResponseError(203, "文件格式不正确！");
            return;
        }
        int num = 0;
        string query;
        string errors = "";
        int i = 0;
        while ((line = reader.ReadLine()) != null)
        {
            try
            {
                // i counts data lines from 1, excluding the header, and numbers the lines in the
                // error report.
                i++;
                string[] arr = line.Split(',');
                // Fields map by position: number, name, password (hashed here before quoting),
                // sex, office, duty. Fewer than three fields throws on arr[2], and fewer than six
                // throws in string.Format; both are caught and the line is listed as not imported.
                // Extra fields are ignored.
                arr[2] = ExamHelper.md5(arr[2]);
                for (int k = 0; k < arr.Length; k++) arr[k] = SqlText(arr[k]);
                query = "insert into TestUser(UserNO, UserName, UserPSW, UserPower, UserSex, OfficeID,DutyID) "
                    + " select '{0}','{1}','{2}',2,'{3}',(select max(OfficeID) from Office where Office='{4}'),(select max(DutyID) from Duty where Duty='{5}')";
                query = string.Format(query, arr);
                Userdb.ExecuteSQL(query);
                num++;
            }
            catch (Exception ex)
            {
                errors += string.Format("第{0}行：{1}  未导入。\n", i, line);
                continue;
            }
        }
        // The reply always gives the success count; the list of failed lines is added only when at
        // least one line failed.
        if (errors != "") errors = string.Format("\n其中有部份数据未导入：\n{0}", errors);
        _output.Write("<Result><![CDATA[成功导入{0}条数据。{1}]]></Result>", num, errors);
        OutputXml();
    }

    /// <summary>
    /// 验证参数是否为Int32
    /// </summary>
    /// <param name="paramName"></param>
    /// <returns></returns>
    private bool IsInt32(string paramName)
    {
        // For example, "42" passes, while "" and "  " fail early and "-1" and "4.2" fail the
        // pattern.
        if (_params[paramName] == null) return false;
        if (_params[paramName].Trim() == "") return false;
        string pattern = @"^\d+$";
        return Regex.IsMatch(_params[paramName], pattern);
    }

    /// <summary>
    /// 验证参数是否存在
    /// </summary>
    /// <param name="paramName"></param>
    /// <returns></returns>
    private bool HasPara(string paramName)
    {
        if (_params[paramName] == null) return false;
        return _params[paramName].Trim() != "";
    }

    private static string SqlText(string value)
    {
        // Doubles each single quote so the value can sit inside a quoted SQL literal; O'Neil
        // becomes O''Neil.
        return value == null ? null : value.Replace("'", "''");
    }

    private string GBKToUTF8(string strGBK)
    {
        Encoding gb = Encoding.GetEncoding("gb2312");
        Encoding utf8 = Encoding.UTF8;
        // Encodes to gb2312 bytes and decodes them with the same encoding. Text comes back
        // unchanged, except characters gb2312 cannot represent, which the default replacement
        // turns into '?'.
        byte[] gb_bytes = gb.GetBytes(strGBK);
        char[] utf8_chars = new char[gb.GetCharCount(gb_bytes, 0, gb_bytes.Length)];
        gb.GetChars(gb_bytes, 0, gb_bytes.Length, utf8_chars, 0);
        string utf8_str = new string(utf8_chars);
        return utf8_str;
    }
    #endregion
}
