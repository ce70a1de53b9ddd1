using System;
using System.Data;
using System.Data.SQLite;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using EvviTro;

/// <summary>
/// Keeps per-page rendering state (database path, shared database wrapper, image host, layout flag
/// and per-kind scores) that every render method reads, so one instance should be configured before
/// any question is rendered.
/// </summary>
public class CreateExamLogTest
{
	/// <summary>
	/// Set only by the int constructor; the Create methods pass it with the TKID to ExamLogTestdb,
	/// so on instances built any other way they pass 0.
	/// </summary>
	int m_ExamLogID;
	/// <summary>
	/// Full path of the exam log database file; the ref-style print methods create a fresh
	/// ExamLogTestdb on it for each call.
	/// </summary>
	string m_dbName;
	/// <summary>
	/// Created only by the string constructor; GetOneExplain and the string-returning Get methods
	/// query through it, so on instances built with the other constructors it is null and those
	/// calls throw a NullReferenceException.
	/// </summary>
	ExamLogTestdb m_exdb;
	//用于记录考试时各个题型的分值，便于交卷时阅卷
	public double ATEST_Score = 0;
	/// <summary>
	/// Each score field is converted with ToString when the Create method for its kind runs and is
	/// written into the hidden Score_ input of every question or item it renders; B and A3 groups
	/// give each item the full value, so BTEST_Score 1.5 puts "1.5" on each of three items.
	/// </summary>
	public double BTEST_Score = 0;
	public double A3TEST_Score = 0;
	public double XTEST_Score = 0;
	public double TKTEST_Score = 0;
	public double JDTEST_Score = 0;
	public double PDTEST_Score = 0;

	public string serverIP;

	/// <summary>
	/// Chooses the option layout in the ref-style print methods for A, X, B and A3 questions: true
	/// puts all options on one line separated by four spaces, false puts each on its own line
	/// indented by two. Only the int constructor sets it to true; otherwise it stays false until a
	/// caller assigns it.
	/// </summary>
	public bool IsOneLine;

	/// <summary>
	/// Leaves every field at its default: no database path, no m_exdb, a null serverIP, exam log id
	/// 0 and IsOneLine false.
	/// </summary>
	public CreateExamLogTest()
	{
	}

	/// <summary>
	/// Maps the exam log id to a database file under the application: 42 gives
	/// ExamMaindb\ExamLogTest_42.db passed through Server.MapPath. The id is kept for the Create
	/// methods. It needs a live HttpContext, because both the path and serverIP come from the
	/// current request. m_exdb is not created here, so the string-returning print methods cannot be
	/// used on an instance built this way.
	/// </summary>
	public CreateExamLogTest(int ExamLogID)
	{
		IsOneLine=true;
		m_ExamLogID = ExamLogID;
		string dbName = @"ExamMaindb\ExamLogTest_{0}.db";
		dbName = string.Format(dbName, ExamLogID);
		m_dbName = HttpContext.Current.Server.MapPath(dbName);
		serverIP = System.Web.HttpContext.Current.Request.ServerVariables["server_name"] + ":" + ConfigurationSettings.AppSettings["WebPort"] + ConfigurationSettings.AppSettings["Website"];
	}

	/// <summary>
	/// Takes an already resolved database path and creates the shared m_exdb on it, which the
	/// string-returning print methods and GetOneExplain require. IsOneLine stays false and
	/// m_ExamLogID stays 0, so the ref-style print methods lay options out one per line unless the
	/// caller sets IsOneLine.
	/// </summary>
	public CreateExamLogTest(string dbName)
	{
		m_dbName = dbName;
		m_exdb = new ExamLogTestdb(dbName);
		serverIP = System.Web.HttpContext.Current.Request.ServerVariables["server_name"] + ":" + ConfigurationSettings.AppSettings["WebPort"] + ConfigurationSettings.AppSettings["Website"];
	}

	//把数字转换成中文(主要是选项内容)
	public string GetChineseNum(int Num)
	{
		// Maps 1 through 20 to Chinese numerals, so 14 gives 十四. Any other value, including 0,
		// negatives and 21 or more, does not throw; it returns a message string containing the
		// number, and a caller that prints the result shows that text instead of a numeral.
		int MyInt = Num;
		switch (MyInt)
		{
			case 1:
				return "一";
			case 2:
				return "二";
			case 3:
				return "三";
			case 4:
				return "四";
			case 5:
				return "五";
			case 6:
				return "六";
			case 7:
				return "七";
			case 8:
				return "八";
			case 9:
				return "九";
			case 10:
				return "十";
			case 11:
				return "十一";
			case 12:
				return "十二";
			case 13:
				return "十三";
			case 14:
				return "十四";
			case 15:
				return "十五";
			case 16:
				return "十六";
			case 17:
				return "十七";
			case 18:
				return "十八";
			case 19:
				return "十九";
			case 20:
				return "二十";
			default:
				return string.Format("尚未有此数字[{0}]的中文数字", Num);
		}
	}

	/// <summary>
	/// 得到最后一个[XXXXXXX.gif]或[XXXXXXXX.jpg]字样的单词
	/// </summary>
	public string GetLastImageName(string Source)
	{
		// Finds the last "[" in the text and reads an image name from there up to the first
		// ".gif]" after it, or failing that the first ".jpg]"; the name is returned without
		// brackets, so "see [abc.gif]" gives "abc.gif". An empty result means nothing was found,
		// and it ends the SetImage loop.
		string BStr = "[";
		string EStr1 = ".gif]";
		string EStr2 = ".jpg]";
		// The lowercased copy is searched only for ".gif]", so ".GIF]" also matches and the
		// returned name keeps its original case; ".jpg]" is searched in Source itself and matches
		// only in lower case.
		string NewStr = Source.ToLower();

		// The last "[" decides everything: in "[a.gif] then [x" no ".gif]" or ".jpg]" follows the
		// final bracket, so the method returns "" even though an earlier token exists.
		int BP = Source.LastIndexOf(BStr);
		if (BP != -1)
		{
			int EP = NewStr.IndexOf(EStr1, BP);
			if (EP != -1)
			{
				// The length EP - BP + 3 runs from just after "[" through "gif": for "[abc.gif]"
				// at index 0, EP is 4 and Substring(1, 7) yields "abc.gif".
				return Source.Substring(BP + 1, EP - BP + 3);
			}
			else
			{
				EP = Source.IndexOf(EStr2, BP);
				if (EP != -1)
				{
					// This length stops before ".jpg]" and the extension is appended again: for
					// "[abc.jpg]" at index 0, EP is 4, Substring(1, 3) gives "abc" and the result
					// is "abc.jpg".
					return Source.Substring(BP + 1, EP - BP - 1) + ".jpg";
				}
				else
				{
					return "";
				}
			}
		}
		else
		{
			return "";
		}
	}

	/// <summary>
	/// 重载试题中的图片
	/// </summary>
	public void SetImage(ref string FieldValue, int Imgid, int TKID, string ImgDir)
	{
		string url = @"{0}/{1}";
		url = "http://" + serverIP + url;
		string img = "<img src='" + url + "'/>";

		string lastName = GetLastImageName(FieldValue);
		// Each pass removes the token it found, and the tag adds no "[" of its own, so the next
		// GetLastImageName call reaches an earlier token; the loop ends when the last "[" no
		// longer opens a .gif or .jpg name.
		while (lastName != "")
		{
			string curImg = string.Format(img, ImgDir, lastName);
			FieldValue = FieldValue.Replace("[" + lastName + "]", curImg);
			lastName = GetLastImageName(FieldValue);
		}
	}

	/// <summary>
	/// Reads the AppEName column of the TK row for TKID through Userdb, not through the exam log
	/// database, and returns it prefixed with "ImgDir_"; that string becomes the directory segment
	/// of every image URL SetImage writes. If no row matches, Rows[0] throws.
	/// </summary>
	private string GetImgDir(int TKID)
	{
		string SQL = "SELECT AppEName,Version FROM TK WHERE TKID={0}";
		SQL = string.Format(SQL, TKID);
		DataTable tk = EvviTro.Userdb.CreateDataTable(SQL);
		string ImgDir = tk.Rows[0]["AppEName"].ToString();
		string img = "ImgDir_" + ImgDir;
		return img;
	}

	#region 打印试卷时使用

	//A、X型题
	public void GetOneAXTest(int AllTestid, int TKID, string StyleType, ref string refTest, ref string refAnswer)
	{
		// Print form of an A or X question. It picks the query by StyleType, loads the question
		// joined to its AllTest row from a fresh ExamLogTestdb on m_dbName, and returns the markup
		// and the stored answer through the ref parameters. Any StyleType other than "ATEST" or
		// "XTEST" throws before a query runs, and a missing row throws with the id and type in the
		// message.
		string SQL;
		switch (StyleType)
		{
			case "ATEST":
				SQL = "SELECT A.Maintitle, A.A, A.B, A.C, A.D, A.E, A.F, A.Answer,B.Imgid,B.Eplid FROM ATEST A,AllTest B WHERE A.ATestID=B.TableID AND B.TableName='ATEST' AND AllTestid={0}";
				break;
			case "XTEST":
				SQL = "SELECT A.Maintitle, A.A, A.B, A.C, A.D, A.E, A.F, A.Answer,B.Imgid,B.Eplid FROM XTEST A,AllTest B WHERE A.XTestID=B.TableID AND B.TableName='XTEST' AND AllTestid={0}";
				break;
			default:
				throw new Exception(string.Format("没有题型类型={0}的处理方法", StyleType));
		}
		// Only AllTestid is substituted; the join keeps only AllTest rows whose TableName names
		// the matching question table.
		SQL = string.Format(SQL, AllTestid);
		ExamLogTestdb exdb = new ExamLogTestdb(m_dbName);
		DataTable tk = exdb.CreateDataTable(SQL);
		if (tk.Rows.Count > 0)
		{
			DataRow dr = tk.Rows[0];
			// Every field goes through Text2Html first and images are expanded afterwards, so the
			// <img> tags SetImage inserts never pass through Text2Html.
			string MainTitle = ExamHelper.Text2Html(dr["MainTitle"].ToString());
			string A = ExamHelper.Text2Html(dr["A"].ToString());
			string B = ExamHelper.Text2Html(dr["B"].ToString());
			string C = ExamHelper.Text2Html(dr["C"].ToString());
			string D = ExamHelper.Text2Html(dr["D"].ToString());
			string E = ExamHelper.Text2Html(dr["E"].ToString());
			string F = ExamHelper.Text2Html(dr["F"].ToString());
			string Answer = dr["Answer"].ToString();
			string ImgDir = GetImgDir(TKID);
			// Image tokens are expanded only when the AllTest row's Imgid is above 0; at 0, a
			// "[x.gif]" stays as plain text. An empty or DBNull Imgid becomes "", and
			// Convert.ToInt32 throws a FormatException on it.
			int ImgID = Convert.ToInt32(dr["Imgid"].ToString());
			if (ImgID > 0)
			{
				SetImage(ref MainTitle, ImgID, TKID, ImgDir);
				SetImage(ref A, ImgID, TKID, ImgDir);
				SetImage(ref B, ImgID, TKID, ImgDir);
				SetImage(ref C, ImgID, TKID, ImgDir);
				SetImage(ref D, ImgID, TKID, ImgDir);
				SetImage(ref E, ImgID, TKID, ImgDir);
				SetImage(ref F, ImgID, TKID, ImgDir);
			}

			// Empty fields are skipped, so a question with four options prints only A to D, and
			// the bold title line is left out when MainTitle is empty.
			string Test = "";
			if (MainTitle != "")
			{
				Test += "<b>" + MainTitle + "</b><br />";
			}
			// The one-line layout separates options with four non-breaking spaces and closes with
			// a single <br />; the other layout indents each option by two and ends each with its
			// own <br />.
			if (IsOneLine)
			{
				if (A != "")
				{
					Test += "A．" + A;
				}
				if (B != "")
				{
					Test += "&nbsp;&nbsp;&nbsp;&nbsp;B．" + B;
				}
				if (C != "")
				{
					Test += "&nbsp;&nbsp;&nbsp;&nbsp;C．" + C;
				}
				if (D != "")
				{
					Test += "&nbsp;&nbsp;&nbsp;&nbsp;D．" + D;
				}
				if (E != "")
				{
					Test += "&nbsp;&nbsp;&nbsp;&nbsp;E．" + E;
				}
				if (F != "")
				{
					Test += "&nbsp;&nbsp;&nbsp;&nbsp;F．" + F;
				}
				Test += "<br />";
			}
			else
			{
				if (A != "")
				{
					Test += "&nbsp;&nbsp;A．" + A + "<br />";
				}
				if (B != "")
				{
					Test += "&nbsp;&nbsp;B．" + B + "<br />";
				}
				if (C != "")
				{
					Test += "&nbsp;&nbsp;C．" + C + "<br />";
				}
				if (D != "")
				{
					Test += "&nbsp;&nbsp;D．" + D + "<br />";
				}
				if (E != "")
				{
					Test += "&nbsp;&nbsp;E．" + E + "<br />";
				}
				if (F != "")
				{
					Test += "&nbsp;&nbsp;F．" + F + "<br />";
				}
			}
			refTest = Test;
			refAnswer = Answer;
			exdb.CloseConnection();
		}
		else
		{
			throw new Exception(string.Format("表AllTest中AllTestid={0}，题型={1}的试题无法找到，请检查表：AllTest、ATEST或XTEST！", AllTestid, StyleType));
		}
	}

	/// <summary>
	/// Fixes StyleType to ATEST; the ref-style GetOneXTest does the same for XTEST.
	/// </summary>
	public void GetOneATest(int AllTestid, int TKID, ref string refTest, ref string refAnswer)
	{
		GetOneAXTest(AllTestid, TKID, "ATEST", ref refTest, ref refAnswer);
	}

	/// <summary>
	/// Answer-sheet form of an A or X question, returned as one string: title, options one per
	/// line, a blank line, "答案：" with the stored answer, then the explanation from GetOneExplain
	/// when there is one. It queries through the shared m_exdb, so the instance must come from the
	/// string constructor, and unlike the ref version it ignores IsOneLine.
	/// </summary>
	public string GetOneAXTest(int AllTestid, int TKID, string StyleType)
	{
		string SQL;
		switch (StyleType)
		{
			case "ATEST":
				SQL = "SELECT A.Maintitle, A.A, A.B, A.C, A.D, A.E, A.F, A.Answer,B.Imgid,B.Eplid FROM ATEST A,AllTest B WHERE A.ATestID=B.TableID AND B.TableName='ATEST' AND AllTestid={0}";
				break;
			case "XTEST":
				SQL = "SELECT A.Maintitle, A.A, A.B, A.C, A.D, A.E, A.F, A.Answer,B.Imgid,B.Eplid FROM XTEST A,AllTest B WHERE A.XTestID=B.TableID AND B.TableName='XTEST' AND AllTestid={0}";
				break;
			default:
				throw new Exception(string.Format("没有题型类型={0}的处理方法", StyleType));
		}
		SQL = string.Format(SQL, AllTestid);

		DataTable tk = m_exdb.CreateDataTable(SQL);
		m_exdb.CloseConnection();
		if (tk.Rows.Count > 0)
		{
			DataRow dr = tk.Rows[0];
			string MainTitle = ExamHelper.Text2Html(dr["MainTitle"].ToString());
			string A = ExamHelper.Text2Html(dr["A"].ToString());
			string B = ExamHelper.Text2Html(dr["B"].ToString());
			string C = ExamHelper.Text2Html(dr["C"].ToString());
			string D = ExamHelper.Text2Html(dr["D"].ToString());
			string E = ExamHelper.Text2Html(dr["E"].ToString());
			string F = ExamHelper.Text2Html(dr["F"].ToString());
			string Answer = dr["Answer"].ToString();
			string ImgDir = GetImgDir(TKID);
			int ImgID = Convert.ToInt32(dr["Imgid"].ToString());
			if (ImgID > 0)
			{
				SetImage(ref MainTitle, ImgID, TKID, ImgDir);
				SetImage(ref A, ImgID, TKID, ImgDir);
				SetImage(ref B, ImgID, TKID, ImgDir);
				SetImage(ref C, ImgID, TKID, ImgDir);
				SetImage(ref D, ImgID, TKID, ImgDir);
				SetImage(ref E, ImgID, TKID, ImgDir);
				SetImage(ref F, ImgID, TKID, ImgDir);
			}
			// Eplid comes from the AllTest row; 0 or less makes GetOneExplain return "" and the
			// 解题思路 line is omitted. An empty value makes int.Parse throw.
			int Eplid = int.Parse(dr["Eplid"].ToString());
			string Explain = GetOneExplain(Eplid, TKID, ImgDir);

			string Test = "";
			if (MainTitle != "")
			{
				Test += "<b>" + MainTitle + "</b><br />";
			}
			if (A != "")
			{
				Test += "A．" + A + "<br />";
			}
			if (B != "")
			{
				Test += "B．" + B + "<br />";
			}
			if (C != "")
			{
				Test += "C．" + C + "<br />";
			}
			if (D != "")
			{
				Test += "D．" + D + "<br />";
			}
			if (E != "")
			{
				Test += "E．" + E + "<br />";
			}
			if (F != "")
			{
				Test += "F．" + F + "<br />";
			}
			// This extra break leaves a blank line between the last option and the answer line.
			Test += "<br />";
			Test += "答案：" + Answer + "<br />";
			if (Explain != "")
			{
				Test += "解题思路：" + Explain;
			}
			return Test;
		}
		else
		{
			throw new Exception(string.Format("表AllTest中AllTestid={0}，题型={1}的试题无法找到，请检查表：AllTest、ATEST或XTEST！", AllTestid, StyleType));
		}
	}

	/// <summary>
	/// Collects every Explain row for Eplid through m_exdb and joins them with "&lt;br /&gt;" in
	/// the order the query returns them, so rows "x" and "y" give "x&lt;br /&gt;y". Each row's text
	/// goes through Text2Html and, when that row's own Imgid is above 0, through SetImage with the
	/// ImgDir the caller passed. An Eplid of 0 or less skips the query and returns "".
	/// </summary>
	public string GetOneExplain(int Eplid, int TKID, string ImgDir)
	{
		string Explain = "";
		if (Eplid > 0)
		{
			string SQL = "select Imgid,Explain from Explain WHERE Eplid={0}";
			SQL = string.Format(SQL, Eplid);
			DataTable exp = m_exdb.CreateDataTable(SQL);
			foreach (DataRow drx in exp.Rows)
			{
				string ExplainStr = ExamHelper.Text2Html(drx["Explain"].ToString());
				int ImgID = Convert.ToInt32(drx["Imgid"].ToString());
				if (ImgID > 0)
				{
					SetImage(ref ExplainStr, ImgID, TKID, ImgDir);
				}
				if (Explain == "")
				{
					Explain = ExplainStr;
				}
				else
				{
					Explain = Explain + "<br />" + ExplainStr;
				}
			}

		}
		return Explain;
	}

	//B型题
	public string GetOneBTest(int AllTestid, int TKID)
	{
		// Answer-sheet form of a B group: the shared options A to F from BTEST, then the items
		// from BTestItem in ItemOrder, then the combined answer and the group's explanation. Items
		// are numbered from 1 within the group. It queries through m_exdb, so the string
		// constructor is required, and a missing AllTest row throws.
		string SQL = "SELECT A.BTestid,A.Maintitle, A.A, A.B, A.C, A.D, A.E, A.F, B.Imgid,B.Eplid FROM BTEST A,AllTest B WHERE A.BTestID=B.TableID AND B.TableName='BTEST' AND AllTestid={0}";
		SQL = string.Format(SQL, AllTestid);
		DataTable tk = m_exdb.CreateDataTable(SQL);
		m_exdb.CloseConnection();
		if (tk.Rows.Count > 0)
		{
			DataRow dr = tk.Rows[0];
			string MainTitle = ExamHelper.Text2Html(dr["MainTitle"].ToString());
			string A = ExamHelper.Text2Html(dr["A"].ToString());
			string B = ExamHelper.Text2Html(dr["B"].ToString());
			string C = ExamHelper.Text2Html(dr["C"].ToString());
			string D = ExamHelper.Text2Html(dr["D"].ToString());
			string E = ExamHelper.Text2Html(dr["E"].ToString());
			string F = ExamHelper.Text2Html(dr["F"].ToString());
			string ImgDir = GetImgDir(TKID);
			int ImgID = Convert.ToInt32(dr["Imgid"].ToString());
			if (ImgID > 0)
			{
				SetImage(ref MainTitle, ImgID, TKID, ImgDir);
				SetImage(ref A, ImgID, TKID, ImgDir);
				SetImage(ref B, ImgID, TKID, ImgDir);
				SetImage(ref C, ImgID, TKID, ImgDir);
				SetImage(ref D, ImgID, TKID, ImgDir);
				SetImage(ref E, ImgID, TKID, ImgDir);
				SetImage(ref F, ImgID, TKID, ImgDir);
			}
			int Eplid = int.Parse(dr["Eplid"].ToString());
			string Explain = GetOneExplain(Eplid, TKID, ImgDir);

			// Items are looked up by the BTestid read from the group row, not by the AllTest id.
			int BTestid = int.Parse(dr["BTestid"].ToString());
			string SQL1 = "SELECT BTitle, ItemOrder, Answer, Imgid FROM BTestItem WHERE BTestID={0} ORDER BY ItemOrder";
			SQL1 = string.Format(SQL1, BTestid);
			//供答题时使用
			string Reply = "";
			//供显示时使用
			string Test = "";
			// nBIndex numbers the items and ends one past the last, so the heading range below
			// runs from temp1, which stays 1, to nBIndex - 1: three items give 1～3, none gives
			// 1～0.
			int nBIndex = 1;
			int temp1 = 1;
			DataTable ItemTable = m_exdb.CreateDataTable(SQL1);
			foreach (DataRow row in ItemTable.Rows)
			{
				string ItemAnswer = row["Answer"].ToString();
				string ItemTitle = ExamHelper.Text2Html(row["Btitle"].ToString());
				// The group's Imgid expands tokens in each item title first, then the item's own
				// Imgid makes a second pass, so a title is expanded when either id is above 0.
				if (ImgID > 0)
				{
					SetImage(ref ItemTitle, ImgID, TKID, ImgDir);
				}
				int BItemID = Convert.ToInt32(row["Imgid"].ToString());
				if (BItemID > 0)
				{
					SetImage(ref ItemTitle, BItemID, TKID, ImgDir);
				}
				// Each item adds its number, "．", its answer and a full-width "；", so answers A
				// then C give "1．A；2．C；".
				Reply += nBIndex.ToString() + "．" + ItemAnswer + "；";
				ItemTitle = nBIndex.ToString() + "．" + ItemTitle;
				if (Test == "")
				{
					Test = ItemTitle;
				}
				else
				{
					Test = Test + "<br />" + ItemTitle;
				}
				nBIndex++;
			}
			if (Reply.Length > 0)
			{
				// Removing one "；" from the end turns "1．A；2．C；" into "1．A；2．C"; the length check
				// keeps Remove from being called with index -1 when the group has no items.
				Reply = Reply.Remove(Reply.Length - "；".Length, "；".Length);
			}
			// The heading comes first, then the title and shared options, then the item list, a
			// blank line and the combined answer.
			string subjectin = string.Format("（{0}～{1}题共用备选答案）", temp1, nBIndex - 1);
			subjectin += "<br />";
			if (MainTitle != "")
			{
				subjectin += "<b>" + MainTitle + "</b><br />";
			}
			if (A != "")
			{
				subjectin += "A．" + A + "<br />";
			}
			if (B != "")
			{
				subjectin += "B．" + B + "<br />";
			}
			if (C != "")
			{
				subjectin += "C．" + C + "<br />";
			}
			if (D != "")
			{
				subjectin += "D．" + D + "<br />";
			}
			if (E != "")
			{
				subjectin += "E．" + E + "<br />";
			}
			if (F != "")
			{
				subjectin += "F．" + F + "<br />";
			}

			if (Test != "")
			{
				subjectin += Test + "<br />";
			}
			subjectin += "<br />";
			subjectin += "答案：" + Reply + "<br />";
			if (Explain != "")
			{
				subjectin += "解题思路：" + Explain;
			}
			return subjectin;
		}
		else
		{
			throw new Exception(string.Format("表AllTest中AllTestid={0}的试题无法找到，请检查表：AllTest、BTEST！", AllTestid));
		}
	}

	//A3型题
	public string GetOneA3Test(int AllTestid, int TKID)
	{
		// Answer-sheet form of an A3 group: the shared stem FrontTitle from A3TEST, then each
		// A3TestItem in ItemOrder with its own title and options A to F, then the combined answer
		// and the group's explanation. Like the other string forms it queries through m_exdb and
		// needs the string constructor.
		string SQL = "SELECT A.A3Testid,A.FrontTitle, B.Imgid,B.Eplid FROM A3TEST A,AllTest B WHERE A.A3TestID=B.TableID AND B.TableName='A3TEST' AND AllTestid={0}";
		SQL = string.Format(SQL, AllTestid);
		DataTable tk = m_exdb.CreateDataTable(SQL);
		m_exdb.CloseConnection();
		if (tk.Rows.Count > 0)
		{
			DataRow dr = tk.Rows[0];
			// FrontTitle goes only through Text2Html; SetImage is never applied to it, so image
			// tokens in the shared stem stay as text.
			string FrontTitle = ExamHelper.Text2Html(dr["FrontTitle"].ToString());
			//MainTitle 中有可能有图片
			string ImgDir = GetImgDir(TKID);
			int Eplid = int.Parse(dr["Eplid"].ToString());
			string Explain = GetOneExplain(Eplid, TKID, ImgDir);

			int A3Testid = int.Parse(dr["A3Testid"].ToString());
			string SQL1 = "SELECT MainTitle, ItemOrder, A, B, C, D, E, F, Answer, Imgid, EplID FROM A3TestItem WHERE A3TestID={0} ORDER BY ItemOrder";
			SQL1 = string.Format(SQL1, A3Testid);
			//供答题时使用
			string Reply = "";
			//供显示时使用
			string Test = "";
			int nBIndex = 1;
			int temp1 = 1;
			string A, B, C, D, E, F;
			DataTable ItemTable = m_exdb.CreateDataTable(SQL1);
			foreach (DataRow row in ItemTable.Rows)
			{
				A = ExamHelper.Text2Html(row["A"].ToString());
				B = ExamHelper.Text2Html(row["B"].ToString());
				C = ExamHelper.Text2Html(row["C"].ToString());
				D = ExamHelper.Text2Html(row["D"].ToString());
				E = ExamHelper.Text2Html(row["E"].ToString());
				F = ExamHelper.Text2Html(row["F"].ToString());
				string ItemAnswer = row["Answer"].ToString();
				string MainTitle = ExamHelper.Text2Html(row["MainTitle"].ToString());

				// Imgid is read from the group row dr on every pass, so the group's image id
				// expands tokens in each item, and the item's own Imgid below runs a second pass
				// over the same fields.
				int ImgID = Convert.ToInt32(dr["Imgid"].ToString());
				if (ImgID > 0)
				{
					SetImage(ref MainTitle, ImgID, TKID, ImgDir);
					SetImage(ref A, ImgID, TKID, ImgDir);
					SetImage(ref B, ImgID, TKID, ImgDir);
					SetImage(ref C, ImgID, TKID, ImgDir);
					SetImage(ref D, ImgID, TKID, ImgDir);
					SetImage(ref E, ImgID, TKID, ImgDir);
					SetImage(ref F, ImgID, TKID, ImgDir);
				}
				int BItemID = Convert.ToInt32(row["Imgid"].ToString());
				if (BItemID > 0)
				{
					SetImage(ref MainTitle, BItemID, TKID, ImgDir);
					SetImage(ref A, BItemID, TKID, ImgDir);
					SetImage(ref B, BItemID, TKID, ImgDir);
					SetImage(ref C, BItemID, TKID, ImgDir);
					SetImage(ref D, BItemID, TKID, ImgDir);
					SetImage(ref E, BItemID, TKID, ImgDir);
					SetImage(ref F, BItemID, TKID, ImgDir);
				}

				// Answers build up as "n．answer；" exactly as in the B form, and the trailing "；"
				// is removed after the loop.
				Reply += nBIndex.ToString() + "．" + ItemAnswer + "；";
				if (MainTitle != "")
				{
					// Only a non-empty item title carries the item number, so an item without a
					// title shows its options with no number in front.
					Test += nBIndex.ToString().Trim() + "．" + MainTitle + "<br />";
				}
				if (A != "")
				{
					Test += "A．" + A + "<br />";
				}
				if (B != "")
				{
					Test += "B．" + B + "<br />";
				}
				if (C != "")
				{
					Test += "C．" + C + "<br />";
				}
				if (D != "")
				{
					Test += "D．" + D + "<br />";
				}
				if (E != "")
				{
					Test += "E．" + E + "<br />";
				}
				if (F != "")
				{
					Test += "F．" + F + "<br />";
				}

				nBIndex++;
			}
			if (Reply.Length > 0)
			{
				Reply = Reply.Remove(Reply.Length - "；".Length, "；".Length);
			}
			// The heading says 共用题干 where the B form says 共用备选答案; the range again runs from 1 to
			// the number of items.
			string subjectin = string.Format("（{0}～{1}题共用题干）", temp1, nBIndex - 1);
			subjectin += "<br />";
			if (FrontTitle != "")
			{
				subjectin += "<b>" + FrontTitle + "</b><br />";
			}
			if (Test != "")
			{
				subjectin += Test + "<br />";
			}
			subjectin += "答案：" + Reply + "<br />";
			if (Explain != "")
			{
				subjectin += "解题思路：" + Explain;
			}
			return subjectin;
		}
		else
		{
			throw new Exception(string.Format("表AllTest中AllTestid={0}的试题无法找到，请检查表：AllTest、A3TEST！", AllTestid));
		}
	}

	//填空题
	public string GetOneTKTest(int AllTestid, int TKID)
	{
		// Answer-sheet form of a fill-in question: bold title, a blank line, the answer and the
		// explanation. The answer also goes through Text2Html and SetImage, so image tokens in it
		// are expanded too. It requires m_exdb from the string constructor.
		string SQL = "SELECT A.Maintitle,A.Answer,B.Imgid,B.Eplid FROM TKTEST A,AllTest B WHERE A.TKTestID=B.TableID AND B.TableName='TKTEST' AND AllTestid={0}";
		SQL = string.Format(SQL, AllTestid);
		DataTable tk = m_exdb.CreateDataTable(SQL);
		m_exdb.CloseConnection();
		if (tk.Rows.Count > 0)
		{
			DataRow dr = tk.Rows[0];
			string MainTitle = ExamHelper.Text2Html(dr["MainTitle"].ToString());
			string Answer = ExamHelper.Text2Html(dr["Answer"].ToString());
			string ImgDir = GetImgDir(TKID);
			int ImgID = Convert.ToInt32(dr["Imgid"].ToString());
			if (ImgID > 0)
			{
				SetImage(ref MainTitle, ImgID, TKID, ImgDir);
				SetImage(ref Answer, ImgID, TKID, ImgDir);
			}
			int Eplid = int.Parse(dr["Eplid"].ToString());
			string Explain = GetOneExplain(Eplid, TKID, ImgDir);

			string Test = "";
			if (MainTitle != "")
			{
				Test += "<b>" + MainTitle + "</b><br />";
			}
			Test += "<br />";
			Test += "答案：" + Answer + "<br />";
			if (Explain != "")
			{
				Test += "解题思路：" + Explain;
			}
			return Test;
		}
		else
		{
			throw new Exception(string.Format("表AllTest中AllTestid={0}的试题无法找到，请检查表：AllTest、TKTEST！", AllTestid));
		}
	}

	//判断题
	public string GetOnePDTest(int AllTestid, int TKID)
	{
		// Answer-sheet form of a true/false question: title, the two statements A and B one per
		// line, a blank line, the stored answer without Text2Html, and the explanation.
		string SQL = "SELECT A.Maintitle,A.A,A.B,A.Answer,B.Imgid,B.Eplid FROM PDTEST A,AllTest B WHERE A.PDTestID=B.TableID AND B.TableName='PDTEST' AND AllTestid={0}";
		SQL = string.Format(SQL, AllTestid);
		DataTable tk = m_exdb.CreateDataTable(SQL);
		m_exdb.CloseConnection();
		if (tk.Rows.Count > 0)
		{
			DataRow dr = tk.Rows[0];
			string MainTitle = ExamHelper.Text2Html(dr["MainTitle"].ToString());
			string A = ExamHelper.Text2Html(dr["A"].ToString());
			string B = ExamHelper.Text2Html(dr["B"].ToString());
			string Answer = dr["Answer"].ToString();
			string ImgDir = GetImgDir(TKID);
			int ImgID = Convert.ToInt32(dr["Imgid"].ToString());
			if (ImgID > 0)
			{
				SetImage(ref MainTitle, ImgID, TKID, ImgDir);
				SetImage(ref A, ImgID, TKID, ImgDir);
				SetImage(ref B, ImgID, TKID, ImgDir);
			}
			int Eplid = int.Parse(dr["Eplid"].ToString());
			string Explain = GetOneExplain(Eplid, TKID, ImgDir);

			string Test = "";
			if (MainTitle != "")
			{
				Test += "<b>" + MainTitle + "</b><br />";
			}
			if (A != "")
			{
				Test += "A．" + A + "<br />";
			}
			if (B != "")
			{
				Test += "B．" + B + "<br />";
			}
			Test += "<br />";
			Test += "答案：" + Answer + "<br />";
			if (Explain != "")
			{
				Test += "解题思路：" + Explain;
			}
			return Test;
		}
		else
		{
			throw new Exception(string.Format("表AllTest中AllTestid={0}的试题无法找到，请检查表：AllTest、PDTEST！", AllTestid));
		}
	}

	//简答题
	public string GetOneJDTest(int AllTestid, int TKID)
	{
		// Same layout as the fill-in form but reading JDTEST; the answer is converted with
		// Text2Html and expanded with SetImage before it is printed.
		string SQL = "SELECT A.Maintitle,A.Answer,B.Imgid,B.Eplid FROM JDTEST A,AllTest B WHERE A.JDTestID=B.TableID AND B.TableName='JDTEST' AND AllTestid={0}";
		SQL = string.Format(SQL, AllTestid);
		DataTable tk = m_exdb.CreateDataTable(SQL);
		m_exdb.CloseConnection();
		if (tk.Rows.Count > 0)
		{
			DataRow dr = tk.Rows[0];
			string MainTitle = ExamHelper.Text2Html(dr["MainTitle"].ToString());
			string Answer = ExamHelper.Text2Html(dr["Answer"].ToString());
			string ImgDir = GetImgDir(TKID);
			int ImgID = Convert.ToInt32(dr["Imgid"].ToString());
			if (ImgID > 0)
			{
				SetImage(ref MainTitle, ImgID, TKID, ImgDir);
				SetImage(ref Answer, ImgID, TKID, ImgDir);
			}
			int Eplid = int.Parse(dr["Eplid"].ToString());
			string Explain = GetOneExplain(Eplid, TKID, ImgDir);

			string Test = "";
			if (MainTitle != "")
			{
				Test += "<b>" + MainTitle + "</b><br />";
			}
			Test += "<br />";
			Test += "答案：" + Answer + "<br />";
			if (Explain != "")
			{
				Test += "解题思路：" + Explain;
			}
			return Test;
		}
		else
		{
			throw new Exception(string.Format("表AllTest中AllTestid={0}的试题无法找到，请检查表：AllTest、JDTEST！", AllTestid));
		}
	}

	//A、X型题
	public string GetOneATest(int AllTestid, int TKID)
	{
		// Fixes the type to ATEST, so the unknown-type exception in GetOneAXTest cannot be raised
		// through this call.
		return GetOneAXTest(AllTestid, TKID, "ATEST");
	}

	/// <summary>
	/// X questions share the A query shape and layout; only the table read differs.
	/// </summary>
	public void GetOneXTest(int AllTestid, int TKID, ref string refTest, ref string refAnswer)
	{
		GetOneAXTest(AllTestid, TKID, "XTEST", ref refTest, ref refAnswer);
	}

	public string GetOneXTest(int AllTestid, int TKID)
	{
		return GetOneAXTest(AllTestid, TKID, "XTEST");
	}

	//B型题
	public void GetOneBTest(int AllTestid, int TKID, ref string refTest, ref string refAnswer)
	{
		// Print form of a B group returned through the refs: the heading, title and shared options
		// laid out per IsOneLine, then items numbered "1)．", "2)．" and so on. refAnswer holds the
		// item answers joined with nothing between them. It creates its own ExamLogTestdb on
		// m_dbName, so either parameterized constructor works, and unlike the string form it
		// builds no explanation.
		string SQL = "SELECT A.BTestid,A.Maintitle, A.A, A.B, A.C, A.D, A.E, A.F, B.Imgid,B.Eplid FROM BTEST A,AllTest B WHERE A.BTestID=B.TableID AND B.TableName='BTEST' AND AllTestid={0}";
		SQL = string.Format(SQL, AllTestid);
		ExamLogTestdb exdb = new ExamLogTestdb(m_dbName);
		DataTable tk = exdb.CreateDataTable(SQL);
		if (tk.Rows.Count > 0)
		{
			DataRow dr = tk.Rows[0];
			string MainTitle = ExamHelper.Text2Html(dr["MainTitle"].ToString());
			string A = ExamHelper.Text2Html(dr["A"].ToString());
			string B = ExamHelper.Text2Html(dr["B"].ToString());
			string C = ExamHelper.Text2Html(dr["C"].ToString());
			string D = ExamHelper.Text2Html(dr["D"].ToString());
			string E = ExamHelper.Text2Html(dr["E"].ToString());
			string F = ExamHelper.Text2Html(dr["F"].ToString());
			string ImgDir = GetImgDir(TKID);
			int ImgID = Convert.ToInt32(dr["Imgid"].ToString());
			if (ImgID > 0)
			{
				SetImage(ref MainTitle, ImgID, TKID, ImgDir);
				SetImage(ref A, ImgID, TKID, ImgDir);
				SetImage(ref B, ImgID, TKID, ImgDir);
				SetImage(ref C, ImgID, TKID, ImgDir);
				SetImage(ref D, ImgID, TKID, ImgDir);
				SetImage(ref E, ImgID, TKID, ImgDir);
				SetImage(ref F, ImgID, TKID, ImgDir);
			}

			int BTestid = int.Parse(dr["BTestid"].ToString());
			string SQL1 = "SELECT BTitle, ItemOrder, Answer, Imgid FROM BTestItem WHERE BTestID={0} ORDER BY ItemOrder";
			SQL1 = string.Format(SQL1, BTestid);
			//供答题时使用
			string Reply = "";
			//供显示时使用
			string Test = "";
			int nBIndex = 1;
			int temp1 = 1;
			DataTable ItemTable = exdb.CreateDataTable(SQL1);
			foreach (DataRow row in ItemTable.Rows)
			{
				string ItemAnswer = row["Answer"].ToString();
				string ItemTitle = ExamHelper.Text2Html(row["Btitle"].ToString());
				if (ImgID > 0)
				{
					SetImage(ref ItemTitle, ImgID, TKID, ImgDir);
				}
				int BItemID = Convert.ToInt32(row["Imgid"].ToString());
				if (BItemID > 0)
				{
					SetImage(ref ItemTitle, BItemID, TKID, ImgDir);
				}
				// Answers are appended bare, so items answered A, C, B give refAnswer "ACB".
				Reply += ItemAnswer;
				ItemTitle = nBIndex.ToString() + ")．" + ItemTitle;
				if (Test == "")
				{
					Test = ItemTitle;
				}
				else
				{
					Test = Test + "<br />" + ItemTitle;
				}
				nBIndex++;
			}
			string subjectin = string.Format("（{0}～{1}题共用备选答案）", temp1, nBIndex - 1);
			subjectin += "<br />";
			if (MainTitle != "")
			{
				subjectin += "<b>" + MainTitle + "</b><br />";
			}
			// The shared options follow the same two layouts as the A and X print form.
			if (IsOneLine)
			{
				if (A != "")
				{
					subjectin += "A．" + A;
				}
				if (B != "")
				{
					subjectin += "&nbsp;&nbsp;&nbsp;&nbsp;B．" + B;
				}
				if (C != "")
				{
					subjectin += "&nbsp;&nbsp;&nbsp;&nbsp;C．" + C;
				}
				if (D != "")
				{
					subjectin += "&nbsp;&nbsp;&nbsp;&nbsp;D．" + D;
				}
				if (E != "")
				{
					subjectin += "&nbsp;&nbsp;&nbsp;&nbsp;E．" + E;
				}
				if (F != "")
				{
					subjectin += "&nbsp;&nbsp;&nbsp;&nbsp;F．" + F;
				}
				subjectin += "<br />";
			}
			else
			{
				if (A != "")
				{
					subjectin += "&nbsp;&nbsp;A．" + A + "<br />";
				}
				if (B != "")
				{
					subjectin += "&nbsp;&nbsp;B．" + B + "<br />";
				}
				if (C != "")
				{
					subjectin += "&nbsp;&nbsp;C．" + C + "<br />";
				}
				if (D != "")
				{
					subjectin += "&nbsp;&nbsp;D．" + D + "<br />";
				}
				if (E != "")
				{
					subjectin += "&nbsp;&nbsp;E．" + E + "<br />";
				}
				if (F != "")
				{
					subjectin += "&nbsp;&nbsp;F．" + F + "<br />";
				}
			}
			// The item list follows the options with a trailing <br />; nothing is added when the
			// group has no items.
			if (Test != "")
			{
				subjectin += Test + "<br />";
			}
			refTest = subjectin;
			refAnswer = Reply;
			exdb.CloseConnection();
		}
		else
		{
			throw new Exception(string.Format("表AllTest中AllTestid={0}的试题无法找到，请检查表：AllTest、BTEST！", AllTestid));
		}
	}

	//A3型题
	public void GetOneA3Test(int AllTestid, int TKID, ref string refTest, ref string refAnswer)
	{
		// Print form of an A3 group: the range heading and the bold FrontTitle, then each item as
		// "n)．" with its title followed by its options in the IsOneLine layout. refAnswer is every
		// item answer appended with no separator, as in the B print form. It creates its own
		// ExamLogTestdb on m_dbName.
		string SQL = "SELECT A.A3Testid,A.FrontTitle, B.Imgid,B.Eplid FROM A3TEST A,AllTest B WHERE A.A3TestID=B.TableID AND B.TableName='A3TEST' AND AllTestid={0}";
		SQL = string.Format(SQL, AllTestid);
		ExamLogTestdb exdb = new ExamLogTestdb(m_dbName);
		DataTable tk = exdb.CreateDataTable(SQL);
		if (tk.Rows.Count > 0)
		{
			DataRow dr = tk.Rows[0];
			string FrontTitle = ExamHelper.Text2Html(dr["FrontTitle"].ToString());
			//MainTitle 中有可能有图片
			string ImgDir = GetImgDir(TKID);

			int A3Testid = int.Parse(dr["A3Testid"].ToString());
			string SQL1 = "SELECT MainTitle, ItemOrder, A, B, C, D, E, F, Answer, Imgid, EplID FROM A3TestItem WHERE A3TestID={0} ORDER BY ItemOrder";
			SQL1 = string.Format(SQL1, A3Testid);
			//供答题时使用
			string Reply = "";
			//供显示时使用
			string Test = "";
			int nBIndex = 1;
			int temp1 = 1;
			string A, B, C, D, E, F;
			DataTable ItemTable = exdb.CreateDataTable(SQL1);
			foreach (DataRow row in ItemTable.Rows)
			{
				A = ExamHelper.Text2Html(row["A"].ToString());
				B = ExamHelper.Text2Html(row["B"].ToString());
				C = ExamHelper.Text2Html(row["C"].ToString());
				D = ExamHelper.Text2Html(row["D"].ToString());
				E = ExamHelper.Text2Html(row["E"].ToString());
				F = ExamHelper.Text2Html(row["F"].ToString());
				string ItemAnswer = row["Answer"].ToString();
				string MainTitle = ExamHelper.Text2Html(row["MainTitle"].ToString());

				// As in the string form, the group row's Imgid expands every item's fields before
				// the item's own Imgid does.
				int ImgID = Convert.ToInt32(dr["Imgid"].ToString());
				if (ImgID > 0)
				{
					SetImage(ref MainTitle, ImgID, TKID, ImgDir);
					SetImage(ref A, ImgID, TKID, ImgDir);
					SetImage(ref B, ImgID, TKID, ImgDir);
					SetImage(ref C, ImgID, TKID, ImgDir);
					SetImage(ref D, ImgID, TKID, ImgDir);
					SetImage(ref E, ImgID, TKID, ImgDir);
					SetImage(ref F, ImgID, TKID, ImgDir);
				}
				int BItemID = Convert.ToInt32(row["Imgid"].ToString());
				if (BItemID > 0)
				{
					SetImage(ref MainTitle, BItemID, TKID, ImgDir);
					SetImage(ref A, BItemID, TKID, ImgDir);
					SetImage(ref B, BItemID, TKID, ImgDir);
					SetImage(ref C, BItemID, TKID, ImgDir);
					SetImage(ref D, BItemID, TKID, ImgDir);
					SetImage(ref E, BItemID, TKID, ImgDir);
					SetImage(ref F, BItemID, TKID, ImgDir);
				}

				Reply += ItemAnswer;

				if (MainTitle != "")
				{
					// An item with an empty MainTitle gets no "n)．" line, and its options follow
					// the previous item directly.
					Test += nBIndex.ToString().Trim() + ")．" + MainTitle + "<br />";
				}
				if (IsOneLine)
				{
					if (A != "")
					{
						Test += "A．" + A;
					}
					if (B != "")
					{
						Test += "&nbsp;&nbsp;&nbsp;&nbsp;B．" + B;
					}
					if (C != "")
					{
						Test += "&nbsp;&nbsp;&nbsp;&nbsp;C．" + C;
					}
					if (D != "")
					{
						Test += "&nbsp;&nbsp;&nbsp;&nbsp;D．" + D;
					}
					if (E != "")
					{
						Test += "&nbsp;&nbsp;&nbsp;&nbsp;E．" + E;
					}
					if (F != "")
					{
						Test += "&nbsp;&nbsp;&nbsp;&nbsp;F．" + F;
					}
					Test += "<br />";
				}
				else
				{
					if (A != "")
					{
						Test += "&nbsp;&nbsp;A．" + A + "<br />";
					}
					if (B != "")
					{
						Test += "&nbsp;&nbsp;B．" + B + "<br />";
					}
					if (C != "")
					{
						Test += "&nbsp;&nbsp;C．" + C + "<br />";
					}
					if (D != "")
					{
						Test += "&nbsp;&nbsp;D．" + D + "<br />";
					}
					if (E != "")
					{
						Test += "&nbsp;&nbsp;E．" + E + "<br />";
					}
					if (F != "")
					{
						Test += "&nbsp;&nbsp;F．" + F + "<br />";
					}
				}

				nBIndex++;
			}
			string subjectin = string.Format("（{0}～{1}题共用题干）", temp1, nBIndex - 1);
			subjectin += "<br />";
			if (FrontTitle != "")
			{
				subjectin += "<b>" + FrontTitle + "</b><br />";
			}
			if (Test != "")
			{
				subjectin += Test;
			}
			refTest = subjectin;
			refAnswer = Reply;
			exdb.CloseConnection();
		}
		else
		{
			throw new Exception(string.Format("表AllTest中AllTestid={0}的试题无法找到，请检查表：AllTest、A3TEST！", AllTestid));
		}
	}

	//简答题
	public void GetOneJDTest(int AllTestid, int TKID, ref string refTest, ref string refAnswer)
	{
		// Print form of a short-answer question: refTest is only the bold title with no trailing
		// break, and refAnswer is the answer after Text2Html and image expansion.
		string SQL = "SELECT A.Maintitle,A.Answer,B.Imgid,B.Eplid FROM JDTEST A,AllTest B WHERE A.JDTestID=B.TableID AND B.TableName='JDTEST' AND AllTestid={0}";
		SQL = string.Format(SQL, AllTestid);
		ExamLogTestdb exdb = new ExamLogTestdb(m_dbName);
		DataTable tk = exdb.CreateDataTable(SQL);
		if (tk.Rows.Count > 0)
		{
			DataRow dr = tk.Rows[0];
			string MainTitle = ExamHelper.Text2Html(dr["MainTitle"].ToString());
			string Answer = ExamHelper.Text2Html(dr["Answer"].ToString());
			string ImgDir = GetImgDir(TKID);
			int ImgID = Convert.ToInt32(dr["Imgid"].ToString());
			if (ImgID > 0)
			{
				SetImage(ref MainTitle, ImgID, TKID, ImgDir);
				SetImage(ref Answer, ImgID, TKID, ImgDir);
			}

			refTest = "<b>" + MainTitle + "</b>";
			refAnswer = Answer;
			exdb.CloseConnection();
		}
		else
		{
			throw new Exception(string.Format("表AllTest中AllTestid={0}的试题无法找到，请检查表：AllTest、JDTEST！", AllTestid));
		}
	}

	//填空题
	public void GetOneTKTest(int AllTestid, int TKID, ref string refTest, ref string refAnswer)
	{
		// Same as the short-answer print form but reading TKTEST: bold title in refTest, converted
		// and image-expanded answer in refAnswer.
		string SQL = "SELECT A.Maintitle,A.Answer,B.Imgid,B.Eplid FROM TKTEST A,AllTest B WHERE A.TKTestID=B.TableID AND B.TableName='TKTEST' AND AllTestid={0}";
		SQL = string.Format(SQL, AllTestid);
		ExamLogTestdb exdb = new ExamLogTestdb(m_dbName);
		DataTable tk = exdb.CreateDataTable(SQL);
		if (tk.Rows.Count > 0)
		{
			DataRow dr = tk.Rows[0];
			string MainTitle = ExamHelper.Text2Html(dr["MainTitle"].ToString());
			string Answer = ExamHelper.Text2Html(dr["Answer"].ToString());
			string ImgDir = GetImgDir(TKID);
			int ImgID = Convert.ToInt32(dr["Imgid"].ToString());
			if (ImgID > 0)
			{
				SetImage(ref MainTitle, ImgID, TKID, ImgDir);
				SetImage(ref Answer, ImgID, TKID, ImgDir);
			}

			refTest = "<b>" + MainTitle + "</b>";
			refAnswer = Answer;
			exdb.CloseConnection();
		}
		else
		{
			throw new Exception(string.Format("表AllTest中AllTestid={0}的试题无法找到，请检查表：AllTest、TKTEST！", AllTestid));
		}
	}

	//判断题
	public void GetOnePDTest(int AllTestid, int TKID, ref string refTest, ref string refAnswer)
	{
		// Print form of a true/false question: the bold title on its own line, then A followed by
		// a span of four spaces and B on the same line ending in <br />. refAnswer is the stored
		// answer without Text2Html.
		string SQL = "SELECT A.Maintitle,A.A,A.B,A.Answer,B.Imgid,B.Eplid FROM PDTEST A,AllTest B WHERE A.PDTestID=B.TableID AND B.TableName='PDTEST' AND AllTestid={0}";
		SQL = string.Format(SQL, AllTestid);
		ExamLogTestdb exdb = new ExamLogTestdb(m_dbName);
		DataTable tk = exdb.CreateDataTable(SQL);
		if (tk.Rows.Count > 0)
		{
			DataRow dr = tk.Rows[0];
			string MainTitle = ExamHelper.Text2Html(dr["MainTitle"].ToString());
			string A = ExamHelper.Text2Html(dr["A"].ToString());
			string B = ExamHelper.Text2Html(dr["B"].ToString());
			string Answer = dr["Answer"].ToString();
			string ImgDir = GetImgDir(TKID);
			int ImgID = Convert.ToInt32(dr["Imgid"].ToString());
			if (ImgID > 0)
			{
				SetImage(ref MainTitle, ImgID, TKID, ImgDir);
				SetImage(ref A, ImgID, TKID, ImgDir);
				SetImage(ref B, ImgID, TKID, ImgDir);
			}
			string Test = "";
			if (MainTitle != "")
			{
				Test += "<b>" + MainTitle + "</b><br />";
			}
			if (A != "")
			{
				Test += "A．" + A + "<span>&nbsp;&nbsp;&nbsp;&nbsp;</span>";
			}
			if (B != "")
			{
				Test += "B．" + B + "<br />";
			}
			refTest = Test;
			refAnswer = Answer;
			exdb.CloseConnection();
		}
		else
		{
			throw new Exception(string.Format("表AllTest中AllTestid={0}的试题无法找到，请检查表：AllTest、PDTEST！", AllTestid));
		}
	}
	#endregion

	/// <summary>
	/// 产生A1、A2、A3、A4型试题
	/// </summary>
	public string GetATEST_Selects(string AllTestid, string sFG, string sReply, string sSelectContent)
	{
		// Fills a radio input and its label for one option. With AllTestid
		// "15_ATEST_302_0_1_ATEST_7", sFG "．", sReply "B" and content "text", it gives name
		// Reply_15_ATEST_302_0_1_ATEST_7, id Reply_15_ATEST_302_0_1_ATEST_7_B, value B and label
		// "B．text". All options of one question share the name, so a browser lets only one be
		// chosen, and the label's for attribute ties a click on the text to its radio.
		string sATEST = "<input type='radio' name='Reply_[AllTestid]' id='Reply_[AllTestid]_[答案]' value='[答案]' onclick='SetTestIcon1(color_[AllTestid],wait_[AllTestid], img_[AllTestid])'/><label for='Reply_[AllTestid]_[答案]'>[前导符号][选项内容]</label>";
		// The option content is inserted last, so placeholder-like text inside it is not touched
		// by the earlier replacements.
		sATEST = sATEST.Replace("[AllTestid]", AllTestid);
		sATEST = sATEST.Replace("[答案]", sReply);
		sATEST = sATEST.Replace("[前导符号]", (sReply + sFG));
		sATEST = sATEST.Replace("[选项内容]", sSelectContent);
		return sATEST;
	}

	/// <summary>
	/// Renders every A question row returned by sSQL as one row of an ASP.NET Table, each cell
	/// holding a filled copy of the template below. sSQL must return AllTestid, TableName, TableID,
	/// MainTitle, A to F, Answer, Imgid and Eplid. iTH is the number of the first question and
	/// comes back one past the last, so consecutive Create calls share one numbering. With bExam
	/// true the answer, its link, the hidden answer value and the explanation are left out.
	/// </summary>
	public Table CreateATEST(string sSQL, int Styleid, int TKID, bool bExam, ref int iTH)
	{
		string sStyle = "ATEST";
		string ImgDir = GetImgDir(TKID);

		Table objTab = new Table();

		// Placeholders are filled per question with String.Replace: [题号] the number, [题干] the
		// stem, [选项部分] the options, [答案] the answer, [分数] the score, [AllTestid] the compound id,
		// plus the show-answer and explanation slots. Element ids such as color_, wait_, img_ and
		// Key..._Answer all end in the compound id, so the ids passed in each onclick name only
		// this question's elements.
		string sTest = "<table width='100%' border='0' cellspacing='0' cellpadding='0'><tr valign='top'><td class='neirong1'>第&nbsp;<span>[题号]</span>&nbsp;题&nbsp;<span id=color_[AllTestid] name=color_[AllTestid] style='color: #000000'>[题干]</span>&nbsp;&nbsp;&nbsp;<img id=img_[AllTestid] align='absmiddle' src='image/AddIcon.gif' style='cursor:hand' title='稍后再做' onclick='SetTestIcon(color_[AllTestid],wait_[AllTestid], img_[AllTestid])' /><span id=wait_[AllTestid] style='color: #00CC66; VISIBILITY: hidden; cursor:hand' title='取消标记' onclick='SetTestIcon(color_[AllTestid],wait_[AllTestid], img_[AllTestid])'>[稍候再做URL]</span><hr  class='xian2'/>[选项部分]</td></tr><tr class='daan' valign='top'><td><span style='color: #3333CC;cursor:hand' onclick='ShowKey(Key[AllTestid]_Answer)'>[显示答案URL]</span><span style='color: #3333CC;cursor:hand' onclick='ShowKey(Key[AllTestid]_Explain)'>[显示解题思路URL]</span><span id=Key[AllTestid]_Answer style='VISIBILITY: hidden;display:none'>[显示答案]</span><span id=Key[AllTestid]_Explain style='color: #00CC66;VISIBILITY: hidden;display:none'>[显示解题思路]</span><input name='Answer_[AllTestid]' type='hidden' id='Answer' value='[答案]'/><input name='Score_[AllTestid]' type='hidden' id='Score_[AllTestid]' value='[分数]'/></td></tr></table>";
		// Applied to the template before any question text goes in, so only the template's own
		// cells get the 18px font and any <td inside stored text is left alone.
		sTest = sTest.Replace("<td", "<td style='font-size: 18px'");

		// The database is chosen by TKID and m_ExamLogID, not by m_dbName; on instances not built
		// with the int constructor the id passed is 0.
		ExamLogTestdb exdb = new ExamLogTestdb(TKID, m_ExamLogID);
		DataTable tk = exdb.CreateDataTable(sSQL);
		foreach (DataRow dr in tk.Rows)
		{
			string sSelect;
			string sAllTestID = dr["AllTestid"].ToString();
			string sTableName = dr["TableName"].ToString();
			string sTableID = dr["TableID"].ToString();
			string sAId = "0";
			// Compound id "AllTestid_TableName_TableID_0_Styleid_ATEST_TKID", for example
			// 15_ATEST_302_0_1_ATEST_7; the 0 sits where B and A3 items put their item id. It
			// names the Reply_, Answer_ and Score_ form fields of this question.
			string OneAllTestID = string.Format(@"{0}_{1}_{2}_{3}_{4}_{5}_{6}", sAllTestID, sTableName, sTableID, sAId, Styleid, sStyle, TKID);
			string sTitle = ExamHelper.Text2Html(dr["MainTitle"].ToString());
			string sA = ExamHelper.Text2Html(dr["A"].ToString());
			string sB = ExamHelper.Text2Html(dr["B"].ToString());
			string sC = ExamHelper.Text2Html(dr["C"].ToString());
			string sD = ExamHelper.Text2Html(dr["D"].ToString());
			string sE = ExamHelper.Text2Html(dr["E"].ToString());
			string sF = ExamHelper.Text2Html(dr["F"].ToString());
			string sAnswer = dr["Answer"].ToString();
			string sScore = ATEST_Score.ToString();
			string sEplid = dr["Eplid"].ToString();

			int Imgid = Convert.ToInt32(dr["Imgid"].ToString());
			if (Imgid > 0)
			{
				SetImage(ref sTitle, Imgid, TKID, ImgDir);
				SetImage(ref sA, Imgid, TKID, ImgDir);
				SetImage(ref sB, Imgid, TKID, ImgDir);
				SetImage(ref sC, Imgid, TKID, ImgDir);
				SetImage(ref sD, Imgid, TKID, ImgDir);
				SetImage(ref sE, Imgid, TKID, ImgDir);
				SetImage(ref sF, Imgid, TKID, ImgDir);
			}

			sSelect = "";
			if (sA != "")
			{
				// The first option has no leading <br> and each later non-empty option gets one,
				// so blank options leave no empty lines.
				sSelect += GetATEST_Selects(OneAllTestID, "．", "A", sA);
			}
			if (sB != "")
			{
				sSelect += "<br>" + GetATEST_Selects(OneAllTestID, "．", "B", sB);
			}
			if (sC != "")
			{
				sSelect += "<br>" + GetATEST_Selects(OneAllTestID, "．", "C", sC);
			}
			if (sD != "")
			{
				sSelect += "<br>" + GetATEST_Selects(OneAllTestID, "．", "D", sD);
			}
			if (sE != "")
			{
				sSelect += "<br>" + GetATEST_Selects(OneAllTestID, "．", "E", sE);
			}
			if (sF != "")
			{
				sSelect += "<br>" + GetATEST_Selects(OneAllTestID, "．", "F", sF);
			}

			// [选项部分] is filled before [AllTestid], but the option markup already carries the
			// finished id from GetATEST_Selects, so the later replacement only reaches the
			// template's own markers.
			string oneTest = sTest.Replace("[题号]", iTH.ToString());
			oneTest = oneTest.Replace("[题干]", sTitle);
			oneTest = oneTest.Replace("[稍候再做URL]", "&nbsp;&nbsp;&nbsp;&nbsp;稍候再做");
			oneTest = oneTest.Replace("[选项部分]", sSelect);
			// In exam mode the answer is removed from the markup entirely, including the hidden
			// Answer_ value; practice mode shows a 显示答案 link, the answer text and fills the hidden
			// value.
			if (bExam)
			{
				oneTest = oneTest.Replace("[显示答案URL]", "");
				oneTest = oneTest.Replace("[显示答案]", "");
				oneTest = oneTest.Replace("[答案]", "");
			}
			else
			{
				oneTest = oneTest.Replace("[显示答案URL]", "显示答案");
				oneTest = oneTest.Replace("[显示答案]", "&nbsp;&nbsp;&nbsp;&nbsp;正确答案:" + sAnswer);
				oneTest = oneTest.Replace("[答案]", sAnswer);
			}
			// The score is written in both modes.
			oneTest = oneTest.Replace("[分数]", sScore);
			oneTest = oneTest.Replace("[AllTestid]", OneAllTestID);

			if (bExam)
			{
				oneTest = oneTest.Replace("[显示解题思路URL]", "");
				oneTest = oneTest.Replace("[显示解题思路]", "");
			}
			else
			{
				bool bB = false;
				// An Eplid of 0 or less, or no Explain rows, leaves bB false and the explanation
				// slots are cleared below. Because each Replace consumes its placeholder, only the
				// first Explain row's text reaches the page, unlike GetOneExplain, which joins
				// every row.
				if (Convert.ToInt32(sEplid) > 0)
				{
					// sSQL is reused as scratch here; the question rows are already loaded into
					// tk, so overwriting it does not change the loop.
					sSQL = "select Imgid,Explain from Explain WHERE Eplid={0}";
					sSQL = string.Format(sSQL, sEplid);
					DataTable exp = exdb.CreateDataTable(sSQL);
					foreach (DataRow drx in exp.Rows)
					{
						string ExplainStr = ExamHelper.Text2Html(drx["Explain"].ToString());
						// Imgid is overwritten with the explanation row's id, but it is reassigned
						// from the next question row at the top of the loop, so later questions
						// are unaffected.
						Imgid = Convert.ToInt32(drx["Imgid"].ToString());
						if (Imgid > 0)
						{
							SetImage(ref ExplainStr, Imgid, TKID, ImgDir);
						}
						oneTest = oneTest.Replace("[显示解题思路URL]", "&nbsp;&nbsp;&nbsp;&nbsp;解题思路");
						oneTest = oneTest.Replace("[显示解题思路]", "<br>&nbsp;&nbsp;&nbsp;&nbsp;" + ExplainStr);
						bB = true;
					}

				}
				if (!bB)
				{
					oneTest = oneTest.Replace("[显示解题思路URL]", "");
					oneTest = oneTest.Replace("[显示解题思路]", "");
				}
			}

			// Each question becomes one table row with a single 800-pixel cell whose Text is the
			// raw HTML.
			TableRow objTr = new TableRow();
			TableCell objTc = new TableCell();
			objTc.Text = oneTest;
			objTc.VerticalAlign = VerticalAlign.Middle;
			objTc.Width = 800;
			objTr.Cells.Add(objTc);

			objTab.Rows.Add(objTr);
			// The counter advances once per question, so the next Create call continues the
			// numbering.
			iTH++;
		}
		return objTab;
	}

	/// <summary>
	/// Renders each B group row from sSQL as one Table row: a heading with the group's number
	/// range, the title, the shared options A to F, then one line per BTestItem with a dropdown for
	/// the reply. iTH numbers items, not groups, and comes back one past the last item. Each item
	/// gets its own compound id and its own Reply_, Answer_ and Score_ fields.
	/// </summary>
	public Table CreateBTEST(string sSQL, int Styleid, int TKID, bool bExam, ref int iTH)
	{
		string sStyle = "BTEST";
		string ImgDir = GetImgDir(TKID);

		Table objTab = new Table();

		//每道小题的格式
		string sOneTest = "<tr><td>第&nbsp;<span>[题号]</span>&nbsp;题&nbsp;<span id=color_[AllTestid] name=color_[AllTestid] style='color: #000000'>[题干]</span>&nbsp;&nbsp;&nbsp;<img id=img_[AllTestid] align='absmiddle' src='image/AddIcon.gif' style='cursor:hand' title='稍后再做' onclick='SetTestIcon(color_[AllTestid],wait_[AllTestid], img_[AllTestid])' /><span id=wait_[AllTestid] style='color: #00CC66; VISIBILITY: hidden; cursor:hand' title='取消标记' onclick='SetTestIcon(color_[AllTestid],wait_[AllTestid], img_[AllTestid])'>[稍候再做URL]</span></td><td align='right'><select name='Reply_[AllTestid]'  onchange='SetTestIcon1(color_[AllTestid],wait_[AllTestid], img_[AllTestid])'><option value='?'>答案</option><option value='A'>A</option><option value='B'>B</option><option value='C'>C</option><option value='D'>D</option><option value='E'>E</option></select><input name='Answer_[AllTestid]' type='hidden' id='Answer' value='[答案]'/><input name='Score_[AllTestid]' type='hidden' id='Score_[AllTestid]' value='[分数]'/></td></tr>";
		sOneTest = sOneTest.Replace("<td", "<td style='font-size: 18px'");

		//每个组合的格式
		string sTest = "<table class='neirong1' width='100%' border='0' cellspacing='0' cellpadding='0'><tr valign='top'><td><strong>[总题号]</strong>[总题干]</td></tr><tr valign='top'><td>[选项部分]<hr  class='xian2'/></td></tr><tr valign='top'><td>[题干]</td></tr><tr valign='top'><td><span style='color: #3333CC;cursor:hand' onclick='ShowKey(Key[AllTestid]_Answer)'>[显示答案URL]</span><span style='color: #3333CC;cursor:hand' onclick='ShowKey(Key[AllTestid]_Explain)'>[显示解题思路URL]</span><span id=Key[AllTestid]_Answer style='VISIBILITY: hidden;display:none'>[显示答案]</span><span id=Key[AllTestid]_Explain style='color: #00CC66;VISIBILITY: hidden;display:none'>[显示解题思路]</span></td></tr></table>";
		sTest = sTest.Replace("<td", "<td style='font-size: 18px'");

		ExamLogTestdb exdb = new ExamLogTestdb(TKID, m_ExamLogID);
		DataTable tk = exdb.CreateDataTable(sSQL);
		foreach (DataRow dr in tk.Rows)
		{
			string sAllTestID = dr["AllTestid"].ToString();
			string sTableName = dr["TableName"].ToString();
			string sTableID = dr["TableID"].ToString();
			// The group's own compound id has 0 in the item place; it is replaced per item in the
			// loop below.
			string OneAllTestID = string.Format(@"{0}_{1}_{2}_{3}_{4}_{5}_{6}", sAllTestID, sTableName, sTableID, 0, Styleid, sStyle, TKID);
			string sTitle = ExamHelper.Text2Html(dr["MainTitle"].ToString());
			string sA = ExamHelper.Text2Html(dr["A"].ToString());
			string sB = ExamHelper.Text2Html(dr["B"].ToString());
			string sC = ExamHelper.Text2Html(dr["C"].ToString());
			string sD = ExamHelper.Text2Html(dr["D"].ToString());
			string sE = ExamHelper.Text2Html(dr["E"].ToString());
			string sF = ExamHelper.Text2Html(dr["F"].ToString());
			string sScore = BTEST_Score.ToString();
			string sEplid = dr["Eplid"].ToString();

			int Imgid = Convert.ToInt32(dr["Imgid"].ToString());
			if (Imgid > 0)
			{
				SetImage(ref sTitle, Imgid, TKID, ImgDir);
				SetImage(ref sA, Imgid, TKID, ImgDir);
				SetImage(ref sB, Imgid, TKID, ImgDir);
				SetImage(ref sC, Imgid, TKID, ImgDir);
				SetImage(ref sD, Imgid, TKID, ImgDir);
				SetImage(ref sE, Imgid, TKID, ImgDir);
				SetImage(ref sF, Imgid, TKID, ImgDir);
			}

			//Replay中保存正确答案(供答题时使用)
			string Reply = "";
			//SubTest为输出到网页上的中间的选项部分
			string SubTest = "";
			// iNowTH keeps the first item's number for the heading: iTH 5 on entry with three
			// items gives items 5, 6 and 7, the heading 5～7, and iTH 8 on return.
			int iNowTH = iTH;

			// sSQL is reused for the item query after the group rows are already in tk; items come
			// from a second ExamLogTestdb on the same TKID and exam log id, keyed by TableID.
			sSQL = "SELECT * FROM BTestItem WHERE BTestID={0} ORDER BY ItemOrder";
			sSQL = string.Format(sSQL, sTableID);
			ExamLogTestdb exdb1 = new ExamLogTestdb(TKID, m_ExamLogID);
			DataTable tk1 = exdb1.CreateDataTable(sSQL);
			foreach (DataRow dr1 in tk1.Rows)
			{
				string sAnswer = dr1["Answer"].ToString();
				string sOneTitle = ExamHelper.Text2Html(dr1["Btitle"].ToString());
				string sItemid = dr1["BTestItemID"].ToString();
				// Each item's compound id carries its BTestItemID in the fourth place, for example
				// 15_BTEST_40_118_2_BTEST_7, so items get distinct form field names. After the
				// loop the variable holds the last item's id, which then names the group's
				// Key..._Answer and Key..._Explain spans; with no items it keeps the group id with
				// 0 in that place.
				OneAllTestID = string.Format(@"{0}_{1}_{2}_{3}_{4}_{5}_{6}", sAllTestID, sTableName, sTableID, sItemid, Styleid, sStyle, TKID);
				if (Imgid > 0)
				{
					SetImage(ref sOneTitle, Imgid, TKID, ImgDir);
				}
				int BItemID = Convert.ToInt32(dr1["Imgid"].ToString());
				if (BItemID > 0)
				{
					SetImage(ref sOneTitle, BItemID, TKID, ImgDir);
				}

				// Unlike the print forms, the answer list uses the running number, giving for
				// example "5．A；6．C；".
				Reply += iTH.ToString() + "．" + sAnswer + "；";

				string sOneItem = sOneTest.Replace("[题号]", iTH.ToString());
				sOneItem = sOneItem.Replace("[稍候再做URL]", "&nbsp;&nbsp;&nbsp;&nbsp;稍候再做");
				sOneItem = sOneItem.Replace("[AllTestid]", OneAllTestID);
				// At item level only the hidden Answer_ value depends on bExam; the score is
				// always filled.
				if (bExam)
				{
					sOneItem = sOneItem.Replace("[答案]", "");
				}
				else
				{
					sOneItem = sOneItem.Replace("[答案]", sAnswer);
				}
				sOneItem = sOneItem.Replace("[分数]", sScore);
				sOneItem = sOneItem.Replace("[题干]", sOneTitle);
				SubTest += sOneItem;
				iTH = iTH + 1;
			}
			// Same trailing "；" removal as the print form; the length check keeps Remove from
			// running on an empty list.
			if (Reply.Length > 0)
			{
				Reply = Reply.Remove(Reply.Length - "；".Length, "；".Length);
			}

			string sTiMu = string.Format(@"（{0}～{1}题共用备选答案）<br>", iNowTH, (iTH - 1));

			// Shared options are joined with <br> and no leading break, and empty ones are
			// skipped.
			string sChoice = "";
			if (sA != "")
			{
				sChoice += "A．" + sA;
			}
			if (sB != "")
			{
				sChoice += "<br>B．" + sB;
			}
			if (sC != "")
			{
				sChoice += "<br>C．" + sC;
			}
			if (sD != "")
			{
				sChoice += "<br>D．" + sD;
			}
			if (sE != "")
			{
				sChoice += "<br>E．" + sE;
			}
			if (sF != "")
			{
				sChoice += "<br>F．" + sF;
			}
			string oneTest = sTest.Replace("[总题号]", sTiMu);
			oneTest = oneTest.Replace("[总题干]", sTitle);
			oneTest = oneTest.Replace("[选项部分]", sChoice);
			oneTest = oneTest.Replace("[题干]", SubTest);

			if (bExam)
			{
				oneTest = oneTest.Replace("[显示答案URL]", "");
				oneTest = oneTest.Replace("[显示答案]", "");
			}
			else
			{
				oneTest = oneTest.Replace("[显示答案URL]", "显示答案");
				oneTest = oneTest.Replace("[显示答案]", "&nbsp;&nbsp;&nbsp;&nbsp;正确答案:" + Reply);
			}
			// This replaces the markers in the group template with the id left over from the item
			// loop, so the show-answer and explanation spans follow the last item's id.
			oneTest = oneTest.Replace("[AllTestid]", OneAllTestID);

			if (bExam)
			{
				oneTest = oneTest.Replace("[显示解题思路URL]", "");
				oneTest = oneTest.Replace("[显示解题思路]", "");
			}
			else
			{
				bool bB = false;
				if (Convert.ToInt32(sEplid) > 0)
				{
					sSQL = "select Imgid,Explain from Explain WHERE Eplid={0}";
					sSQL = string.Format(sSQL, sEplid);
					DataTable exp = exdb.CreateDataTable(sSQL);
					foreach (DataRow drx in exp.Rows)
					{
						string ExplainStr = ExamHelper.Text2Html(drx["Explain"].ToString());
						Imgid = Convert.ToInt32(drx["Imgid"].ToString());
						if (Imgid > 0)
						{
							SetImage(ref ExplainStr, Imgid, TKID, ImgDir);
						}

						oneTest = oneTest.Replace("[显示解题思路URL]", "&nbsp;&nbsp;&nbsp;&nbsp;解题思路");
						oneTest = oneTest.Replace("[显示解题思路]", "<br>&nbsp;&nbsp;&nbsp;&nbsp;" + ExplainStr);
						bB = true;
					}
				}
				if (!bB)
				{
					oneTest = oneTest.Replace("[显示解题思路URL]", "");
					oneTest = oneTest.Replace("[显示解题思路]", "");
				}
			}

			TableRow objTr = new TableRow();
			TableCell objTc = new TableCell();
			objTc.Text = oneTest;
			objTc.VerticalAlign = VerticalAlign.Middle;
			objTc.Width = 800;
			objTr.Cells.Add(objTc);

			objTab.Rows.Add(objTr);
		}
		return objTab;
	}

	/// <summary>
	/// Same as GetATEST_Selects but with a checkbox, so several options of one A3 item can be
	/// ticked; all share the Reply_ name, and the value and id suffix are the option letter.
	/// </summary>
	public string GetA3TEST_Selects(string AllTestid, string sFG, string sReply, string sSelectContent)
	{
		string sA3TEST = "<input type='CheckBox' name='Reply_[AllTestid]' id='Reply_[AllTestid]_[答案]'  onclick='SetTestIcon1(color_[AllTestid],wait_[AllTestid], img_[AllTestid])' value='[答案]'/><label for='Reply_[AllTestid]_[答案]'>[前导符号][选项内容]</label>";
		sA3TEST = sA3TEST.Replace("[AllTestid]", AllTestid);
		sA3TEST = sA3TEST.Replace("[答案]", sReply);
		sA3TEST = sA3TEST.Replace("[前导符号]", (sReply + sFG));
		sA3TEST = sA3TEST.Replace("[选项内容]", sSelectContent);
		return sA3TEST;
	}

	/// <summary>
	/// Renders each A3 group row from sSQL as one Table row: a heading with the group's number
	/// range, the shared FrontTitle, then every A3TestItem with its own stem, checkbox options and
	/// hidden answer and score inputs. An item may carry options A to O; G to O are read only when
	/// its ItemNum exceeds 6. iTH numbers items and comes back one past the last.
	/// </summary>
	public Table CreateA3TEST(string sSQL, int Styleid, int TKID, bool bExam, ref int iTH)
	{
		string sStyle = "A3TEST";
		string ImgDir = GetImgDir(TKID);

		Table objTab = new Table();

		string sTest = "<table width='100%' border='0' cellspacing='0' cellpadding='0'><tr valign='top'><td class='neirong1'><strong>[总题号]<br></strong>[总题干]<hr  class='xian2'/>[试题]</td></tr><tr valign='top'><td><span style='color: #3333CC;cursor:hand' onclick='ShowKey(Key[AllTestid]_Answer)'>[显示答案URL]</span><span style='color: #3333CC;cursor:hand' onclick='ShowKey(Key[AllTestid]_Explain)'>[显示解题思路URL]</span><span id=Key[AllTestid]_Answer style='VISIBILITY: hidden;display:none'>[显示答案]</span><span id=Key[AllTestid]_Explain style='color: #00CC66;VISIBILITY: hidden;display:none'>[显示解题思路]</span></td></tr></table>";
		sTest = sTest.Replace("<td", "<td style='font-size: 18px'");

		ExamLogTestdb exdb = new ExamLogTestdb(TKID, m_ExamLogID);
		DataTable tk = exdb.CreateDataTable(sSQL);
		foreach (DataRow dr in tk.Rows)
		{
			// G to O are declared once per group but read only when the current item's ItemNum is
			// over 6, and in that case they were just reloaded from that item, so no option text
			// carries over between items.
			string GSelect = "";
			string HSelect = "";
			string ISelect = "";
			string JSelect = "";
			string KSelect = "";
			string LSelect = "";
			string MSelect = "";
			string NSelect = "";
			string OSelect = "";

			string sAllTestID = dr["AllTestid"].ToString();
			string sTableName = dr["TableName"].ToString();
			string sTableID = dr["TableID"].ToString();
			string OneAllTestID = string.Format(@"{0}_{1}_{2}_{3}_{4}_{5}_{6}", sAllTestID, sTableName, sTableID, 0, Styleid, sStyle, TKID);
			// sTitle holds the group's FrontTitle; its image tokens are expanded only with the
			// group's Imgid.
			string sTitle = ExamHelper.Text2Html(dr["FrontTitle"].ToString());
			string sScore = A3TEST_Score.ToString();
			string sEplid = dr["Eplid"].ToString();

			int Imgid = Convert.ToInt32(dr["Imgid"].ToString());
			if (Imgid > 0)
			{
				SetImage(ref sTitle, Imgid, TKID, ImgDir);
			}

			string Answer = "";
			string Test = "";
			int iNowTH = iTH;

			// Unlike CreateBTEST, items are read through the same exdb as the groups; SELECT *
			// must include ItemNum and A3TestItemID, and for items over 6 also the columns G to O.
			sSQL = "SELECT * FROM A3TestItem WHERE A3TestID={0} ORDER BY ItemOrder";
			sSQL = string.Format(sSQL, sTableID);
			DataTable tk1 = exdb.CreateDataTable(sSQL);
			foreach (DataRow dr1 in tk1.Rows)
			{
				string A = ExamHelper.Text2Html(dr1["A"].ToString());
				string B = ExamHelper.Text2Html(dr1["B"].ToString());
				string C = ExamHelper.Text2Html(dr1["C"].ToString());
				string D = ExamHelper.Text2Html(dr1["D"].ToString());
				string E = ExamHelper.Text2Html(dr1["E"].ToString());
				string F = ExamHelper.Text2Html(dr1["F"].ToString());
				// int.Parse throws if ItemNum is empty or not a number. With ItemNum 8, G to O are
				// all read, and the empty ones are skipped below, so an item with eight filled
				// options shows A to H.
				int ItemNum = int.Parse(dr1["ItemNum"].ToString());
				if (ItemNum > 6)
				{
					GSelect = ExamHelper.Text2Html(dr1["G"].ToString());
					HSelect = ExamHelper.Text2Html(dr1["H"].ToString());
					ISelect = ExamHelper.Text2Html(dr1["I"].ToString());
					JSelect = ExamHelper.Text2Html(dr1["J"].ToString());
					KSelect = ExamHelper.Text2Html(dr1["K"].ToString());
					LSelect = ExamHelper.Text2Html(dr1["L"].ToString());
					MSelect = ExamHelper.Text2Html(dr1["M"].ToString());
					NSelect = ExamHelper.Text2Html(dr1["N"].ToString());
					OSelect = ExamHelper.Text2Html(dr1["O"].ToString());
				}
				string sAnswer = dr1["Answer"].ToString();
				string sOneTitle = ExamHelper.Text2Html(dr1["MainTitle"].ToString());
				string sItemid = dr1["A3TestItemID"].ToString();
				OneAllTestID = string.Format(@"{0}_{1}_{2}_{3}_{4}_{5}_{6}", sAllTestID, sTableName, sTableID, sItemid, Styleid, sStyle, TKID);

				// Only the group's Imgid expands tokens in item fields here; the item row's own
				// Imgid is not read, unlike in the print forms.
				if (Imgid > 0)
				{
					SetImage(ref sOneTitle, Imgid, TKID, ImgDir);
					SetImage(ref A, Imgid, TKID, ImgDir);
					SetImage(ref B, Imgid, TKID, ImgDir);
					SetImage(ref C, Imgid, TKID, ImgDir);
					SetImage(ref D, Imgid, TKID, ImgDir);
					SetImage(ref E, Imgid, TKID, ImgDir);
					SetImage(ref F, Imgid, TKID, ImgDir);

					if (ItemNum > 6)
					{
						SetImage(ref GSelect, Imgid, TKID, ImgDir);
						SetImage(ref HSelect, Imgid, TKID, ImgDir);
						SetImage(ref ISelect, Imgid, TKID, ImgDir);
						SetImage(ref JSelect, Imgid, TKID, ImgDir);
						SetImage(ref KSelect, Imgid, TKID, ImgDir);
						SetImage(ref LSelect, Imgid, TKID, ImgDir);
						SetImage(ref MSelect, Imgid, TKID, ImgDir);
						SetImage(ref NSelect, Imgid, TKID, ImgDir);
						SetImage(ref OSelect, Imgid, TKID, ImgDir);
					}
				}

				string sSelect = "";
				if (A != "")
				{
					sSelect += GetA3TEST_Selects(OneAllTestID, "．", "A", A);
				}
				if (B != "")
				{
					sSelect += "<br>" + GetA3TEST_Selects(OneAllTestID, "．", "B", B);
				}
				if (C != "")
				{
					sSelect += "<br>" + GetA3TEST_Selects(OneAllTestID, "．", "C", C);
				}
				if (D != "")
				{
					sSelect += "<br>" + GetA3TEST_Selects(OneAllTestID, "．", "D", D);
				}
				if (E != "")
				{
					sSelect += "<br>" + GetA3TEST_Selects(OneAllTestID, "．", "E", E);
				}
				if (F != "")
				{
					sSelect += "<br>" + GetA3TEST_Selects(OneAllTestID, "．", "F", F);
				}
				if (ItemNum > 6)
				{
					if (GSelect != "")
					{
						sSelect += "<br>" + GetA3TEST_Selects(OneAllTestID, "．", "G", GSelect);
					}
					if (HSelect != "")
					{
						sSelect += "<br>" + GetA3TEST_Selects(OneAllTestID, "．", "H", HSelect);
					}
					if (ISelect != "")
					{
						sSelect += "<br>" + GetA3TEST_Selects(OneAllTestID, "．", "I", ISelect);
					}
					if (JSelect != "")
					{
						sSelect += "<br>" + GetA3TEST_Selects(OneAllTestID, "．", "J", JSelect);
					}
					if (KSelect != "")
					{
						sSelect += "<br>" + GetA3TEST_Selects(OneAllTestID, "．", "K", KSelect);
					}
					if (LSelect != "")
					{
						sSelect += "<br>" + GetA3TEST_Selects(OneAllTestID, "．", "L", LSelect);
					}
					if (MSelect != "")
					{
						sSelect += "<br>" + GetA3TEST_Selects(OneAllTestID, "．", "M", MSelect);
					}
					if (NSelect != "")
					{
						sSelect += "<br>" + GetA3TEST_Selects(OneAllTestID, "．", "N", NSelect);
					}
					if (OSelect != "")
					{
						sSelect += "<br>" + GetA3TEST_Selects(OneAllTestID, "．", "O", OSelect);
					}
				}

				// Answers build up as "n．answer；" with the running number, and the last "；" is
				// removed after the loop.
				Answer += iTH.ToString() + "．" + sAnswer + "；";

				// Per-item block: number, stem, do-later marker, hidden Answer_ and Score_ inputs,
				// a <br> and the options; each block is appended to Test followed by <br>.
				string chTitle = "第&nbsp;<span>[题号]</span>&nbsp;题&nbsp;<span id=color_[AllTestid] name=color_[AllTestid] style='color: #000000'>[题干]</span>&nbsp;&nbsp;&nbsp;<img id=img_[AllTestid] align='absmiddle' src='image/AddIcon.gif' style='cursor:hand' title='稍后再做' onclick='SetTestIcon(color_[AllTestid],wait_[AllTestid], img_[AllTestid])' /><span id=wait_[AllTestid] style='color: #00CC66; VISIBILITY: hidden; cursor:hand' title='取消标记' onclick='SetTestIcon(color_[AllTestid],wait_[AllTestid], img_[AllTestid])'>[稍候再做URL]</span><input name='Answer_[AllTestid]' type='hidden' id='Answer' value='[答案]'/><input name='Score_[AllTestid]' type='hidden' id='Score_[AllTestid]' value='[分数]'/><br>[选项]";
				chTitle = chTitle.Replace("[题号]", iTH.ToString());
				chTitle = chTitle.Replace("[题干]", sOneTitle);
				chTitle = chTitle.Replace("[稍候再做URL]", "&nbsp;&nbsp;&nbsp;&nbsp;稍候再做");
				// [AllTestid] is replaced before [选项] is filled, so the options, already finished
				// by GetA3TEST_Selects, are not scanned again.
				chTitle = chTitle.Replace("[AllTestid]", OneAllTestID);

				if (bExam)
				{
					chTitle = chTitle.Replace("[答案]", "");
				}
				else
				{
					chTitle = chTitle.Replace("[答案]", sAnswer);
				}
				chTitle = chTitle.Replace("[分数]", sScore);

				chTitle = chTitle.Replace("[选项]", sSelect);
				Test = Test + chTitle + "<br>";
				iTH = iTH + 1;
			}
			if (Answer.Length > 0)
			{
				Answer = Answer.Remove(Answer.Length - "；".Length, "；".Length);
			}
			// iNowTH and iTH - 1 bound the items just rendered, matching the numbers shown on
			// them.
			string strLimit = string.Format("（{0}～{1}题共用题干）", iNowTH, (iTH - 1));

			string oneTest = sTest.Replace("[总题号]", strLimit);
			oneTest = oneTest.Replace("[总题干]", sTitle);
			oneTest = oneTest.Replace("[试题]", Test);
			if (bExam)
			{
				oneTest = oneTest.Replace("[显示答案URL]", "");
				oneTest = oneTest.Replace("[显示答案]", "");
			}
			else
			{
				oneTest = oneTest.Replace("[显示答案URL]", "显示答案");
				oneTest = oneTest.Replace("[显示答案]", "&nbsp;&nbsp;&nbsp;&nbsp;正确答案:" + Answer);
			}
			// As in CreateBTEST, OneAllTestID is now the last item's id, so the group's answer and
			// explanation spans take that id.
			oneTest = oneTest.Replace("[AllTestid]", OneAllTestID);

			if (bExam)
			{
				oneTest = oneTest.Replace("[显示解题思路URL]", "");
				oneTest = oneTest.Replace("[显示解题思路]", "");
			}
			else
			{
				bool bB = false;
				if (Convert.ToInt32(sEplid) > 0)
				{
					sSQL = "select Imgid,Explain from Explain WHERE Eplid={0}";
					sSQL = string.Format(sSQL, sEplid);
					DataTable exp = exdb.CreateDataTable(sSQL);
					foreach (DataRow drx in exp.Rows)
					{
						string ExplainStr = ExamHelper.Text2Html(drx["Explain"].ToString());
						Imgid = Convert.ToInt32(drx["Imgid"].ToString());
						if (Imgid > 0)
						{
							SetImage(ref ExplainStr, Imgid, TKID, ImgDir);
						}

						oneTest = oneTest.Replace("[显示解题思路URL]", "&nbsp;&nbsp;&nbsp;&nbsp;解题思路");
						oneTest = oneTest.Replace("[显示解题思路]", "<br>&nbsp;&nbsp;&nbsp;&nbsp;" + ExplainStr);
						bB = true;
					}
				}
				if (!bB)
				{
					oneTest = oneTest.Replace("[显示解题思路URL]", "");
					oneTest = oneTest.Replace("[显示解题思路]", "");
				}
			}

			TableRow objTr = new TableRow();
			TableCell objTc = new TableCell();
			objTc.Text = oneTest;
			objTc.VerticalAlign = VerticalAlign.Middle;
			objTc.Width = 800;
			objTr.Cells.Add(objTc);

			objTab.Rows.Add(objTr);
		}
		return objTab;
	}

	/// <summary>
	/// Checkbox version for X questions, differing from GetA3TEST_Selects only in attribute order
	/// and the lower-case type; several options may be ticked and all submit under one Reply_ name.
	/// </summary>
	public string GetXTEST_Selects(string AllTestid, string sFG, string sReply, string sSelectContent)
	{
		string sXTEST = "<input type='checkbox' name='Reply_[AllTestid]' id='Reply_[AllTestid]_[答案]' value='[答案]'  onclick='SetTestIcon1(color_[AllTestid],wait_[AllTestid], img_[AllTestid])'/><label for='Reply_[AllTestid]_[答案]'>[前导符号][选项内容]</label>";
		sXTEST = sXTEST.Replace("[AllTestid]", AllTestid);
		sXTEST = sXTEST.Replace("[答案]", sReply);
		sXTEST = sXTEST.Replace("[前导符号]", (sReply + sFG));
		sXTEST = sXTEST.Replace("[选项内容]", sSelectContent);
		return sXTEST;
	}

	/// <summary>
	/// Same flow as CreateATEST, but options are built with GetXTEST_Selects so the reply may hold
	/// several letters, and each question carries XTEST_Score.
	/// </summary>
	public Table CreateXTEST(string sSQL, int Styleid, int TKID, bool bExam, ref int iTH)
	{
		string sStyle = "XTEST";
		string ImgDir = GetImgDir(TKID);

		Table objTab = new Table();

		string sTest = "<table width='100%' border='0' cellspacing='0' cellpadding='0'><tr valign='top'><td class='neirong1'>第&nbsp;<span>[题号]</span>&nbsp;题&nbsp;<span id=color_[AllTestid] name=color_[AllTestid] style='color: #000000'>[题干]</span>&nbsp;&nbsp;&nbsp;<img id=img_[AllTestid] align='absmiddle' src='image/AddIcon.gif' style='cursor:hand' title='稍后再做' onclick='SetTestIcon(color_[AllTestid],wait_[AllTestid], img_[AllTestid])' /><span id=wait_[AllTestid] style='color: #00CC66; VISIBILITY: hidden; cursor:hand' title='取消标记' onclick='SetTestIcon(color_[AllTestid],wait_[AllTestid], img_[AllTestid])'>[稍候再做URL]</span><hr  class='xian2'/>[选项部分]</td></tr><tr class='daan' valign='top'><td><span style='color: #3333CC;cursor:hand' onclick='ShowKey(Key[AllTestid]_Answer)'>[显示答案URL]</span><span style='color: #3333CC;cursor:hand' onclick='ShowKey(Key[AllTestid]_Explain)'>[显示解题思路URL]</span><span id=Key[AllTestid]_Answer style='VISIBILITY: hidden;display:none'>[显示答案]</span><span id=Key[AllTestid]_Explain style='color: #00CC66;VISIBILITY: hidden;display:none'>[显示解题思路]</span><input name='Answer_[AllTestid]' type='hidden' id='Answer' value='[答案]'/><input name='Score_[AllTestid]' type='hidden' id='Score_[AllTestid]' value='[分数]'/></td></tr></table>";
		sTest = sTest.Replace("<td", "<td style='font-size: 18px'");

		ExamLogTestdb exdb = new ExamLogTestdb(TKID, m_ExamLogID);
		DataTable tk = exdb.CreateDataTable(sSQL);
		foreach (DataRow dr in tk.Rows)
		{
			string sSelect;
			string sAllTestID = dr["AllTestid"].ToString();
			string sTableName = dr["TableName"].ToString();
			string sTableID = dr["TableID"].ToString();
			string sAId = "0";
			string OneAllTestID = string.Format(@"{0}_{1}_{2}_{3}_{4}_{5}_{6}", sAllTestID, sTableName, sTableID, sAId, Styleid, sStyle, TKID);
			string sTitle = ExamHelper.Text2Html(dr["MainTitle"].ToString());
			string sA = ExamHelper.Text2Html(dr["A"].ToString());
			string sB = ExamHelper.Text2Html(dr["B"].ToString());
			string sC = ExamHelper.Text2Html(dr["C"].ToString());
			string sD = ExamHelper.Text2Html(dr["D"].ToString());
			string sE = ExamHelper.Text2Html(dr["E"].ToString());
			string sF = ExamHelper.Text2Html(dr["F"].ToString());
			string sAnswer = dr["Answer"].ToString();
			string sScore = XTEST_Score.ToString();
			string sEplid = dr["Eplid"].ToString();

			int Imgid = Convert.ToInt32(dr["Imgid"].ToString());
			if (Imgid > 0)
			{
				SetImage(ref sTitle, Imgid, TKID, ImgDir);
				SetImage(ref sA, Imgid, TKID, ImgDir);
				SetImage(ref sB, Imgid, TKID, ImgDir);
				SetImage(ref sC, Imgid, TKID, ImgDir);
				SetImage(ref sD, Imgid, TKID, ImgDir);
				SetImage(ref sE, Imgid, TKID, ImgDir);
				SetImage(ref sF, Imgid, TKID, ImgDir);
			}

			sSelect = "";
			if (sA != "")
			{
				sSelect += GetXTEST_Selects(OneAllTestID, "．", "A", sA);
			}
			if (sB != "")
			{
				sSelect += "<br>" + GetXTEST_Selects(OneAllTestID, "．", "B", sB);
			}
			if (sC != "")
			{
				sSelect += "<br>" + GetXTEST_Selects(OneAllTestID, "．", "C", sC);
			}
			if (sD != "")
			{
				sSelect += "<br>" + GetXTEST_Selects(OneAllTestID, "．", "D", sD);
			}
			if (sE != "")
			{
				sSelect += "<br>" + GetXTEST_Selects(OneAllTestID, "．", "E", sE);
			}
			if (sF != "")
			{
				sSelect += "<br>" + GetXTEST_Selects(OneAllTestID, "．", "F", sF);
			}

			string oneTest = sTest.Replace("[题号]", iTH.ToString());
			oneTest = oneTest.Replace("[题干]", sTitle);
			oneTest = oneTest.Replace("[稍候再做URL]", "&nbsp;&nbsp;&nbsp;&nbsp;稍候再做");
			oneTest = oneTest.Replace("[选项部分]", sSelect);
			// Exam and practice modes blank or fill the same three slots as in CreateATEST.
			if (bExam)
			{
				oneTest = oneTest.Replace("[显示答案URL]", "");
				oneTest = oneTest.Replace("[显示答案]", "");
				oneTest = oneTest.Replace("[答案]", "");
			}
			else
			{
				oneTest = oneTest.Replace("[显示答案URL]", "显示答案");
				oneTest = oneTest.Replace("[显示答案]", "&nbsp;&nbsp;&nbsp;&nbsp;正确答案:" + sAnswer);
				oneTest = oneTest.Replace("[答案]", sAnswer);
			}
			oneTest = oneTest.Replace("[分数]", sScore);
			oneTest = oneTest.Replace("[AllTestid]", OneAllTestID);

			if (bExam)
			{
				oneTest = oneTest.Replace("[显示解题思路URL]", "");
				oneTest = oneTest.Replace("[显示解题思路]", "");
			}
			else
			{
				bool bB = false;
				if (Convert.ToInt32(sEplid) > 0)
				{
					sSQL = "select Imgid,Explain from Explain WHERE Eplid={0}";
					sSQL = string.Format(sSQL, sEplid);
					DataTable exp = exdb.CreateDataTable(sSQL);
					foreach (DataRow drx in exp.Rows)
					{
						string ExplainStr = ExamHelper.Text2Html(drx["Explain"].ToString());
						Imgid = Convert.ToInt32(drx["Imgid"].ToString());
						if (Imgid > 0)
						{
							SetImage(ref ExplainStr, Imgid, TKID, ImgDir);
						}

						oneTest = oneTest.Replace("[显示解题思路URL]", "&nbsp;&nbsp;&nbsp;&nbsp;解题思路");
						oneTest = oneTest.Replace("[显示解题思路]", "<br>&nbsp;&nbsp;&nbsp;&nbsp;" + ExplainStr);
						bB = true;
					}

				}
				if (!bB)
				{
					oneTest = oneTest.Replace("[显示解题思路URL]", "");
					oneTest = oneTest.Replace("[显示解题思路]", "");
				}
			}

			TableRow objTr = new TableRow();
			TableCell objTc = new TableCell();
			objTc.Text = oneTest;
			objTc.VerticalAlign = VerticalAlign.Middle;
			objTc.Width = 800;
			objTr.Cells.Add(objTc);

			objTab.Rows.Add(objTr);
			iTH++;
		}
		return objTab;
	}

	/// <summary>
	/// Renders short-answer questions with the same template as CreateATEST, but the options slot
	/// holds a five-row, 80-column textarea named Reply_ plus the compound id. The answer passes
	/// through Text2Html and image expansion, and in practice mode it is shown and also written
	/// into the hidden Answer_ value.
	/// </summary>
	public Table CreateJDTEST(string sSQL, int Styleid, int TKID, bool bExam, ref int iTH)
	{
		string sStyle = "JDTEST";
		string ImgDir = GetImgDir(TKID);

		Table objTab = new Table();

		string sTest = "<table width='100%' border='0' cellspacing='0' cellpadding='0'><tr valign='top'><td class='neirong1'>第&nbsp;<span>[题号]</span>&nbsp;题&nbsp;<span id=color_[AllTestid] name=color_[AllTestid] style='color: #000000'>[题干]</span>&nbsp;&nbsp;&nbsp;<img id=img_[AllTestid] align='absmiddle' src='image/AddIcon.gif' style='cursor:hand' title='稍后再做' onclick='SetTestIcon(color_[AllTestid],wait_[AllTestid], img_[AllTestid])' /><span id=wait_[AllTestid] style='color: #00CC66;cursor:hand; VISIBILITY: hidden' title='取消标记' onclick='SetTestIcon(color_[AllTestid],wait_[AllTestid], img_[AllTestid])'>[稍候再做URL]</span><hr  class='xian2'/>[选项部分]</td></tr><tr class='daan' valign='top'><td><span style='color: #3333CC;cursor:hand' onclick='ShowKey(Key[AllTestid]_Answer)'>[显示答案URL]</span><span style='color: #3333CC;cursor:hand' onclick='ShowKey(Key[AllTestid]_Explain)'>[显示解题思路URL]</span><span id=Key[AllTestid]_Answer style='VISIBILITY: hidden;display:none'>[显示答案]</span><span id=Key[AllTestid]_Explain style='color: #00CC66;VISIBILITY: hidden;display:none'>[显示解题思路]</span><input name='Answer_[AllTestid]' type='hidden' id='Answer' value='[答案]'/><input name='Score_[AllTestid]' type='hidden' id='Score_[AllTestid]' value='[分数]'/></td></tr></table>";
		sTest = sTest.Replace("<td", "<td style='font-size: 18px'");

		ExamLogTestdb exdb = new ExamLogTestdb(TKID, m_ExamLogID);
		DataTable tk = exdb.CreateDataTable(sSQL);
		foreach (DataRow dr in tk.Rows)
		{
			string sSelect;
			string sAllTestID = dr["AllTestid"].ToString();
			string sTableName = dr["TableName"].ToString();
			string sTableID = dr["TableID"].ToString();
			string sAId = "0";
			string OneAllTestID = string.Format(@"{0}_{1}_{2}_{3}_{4}_{5}_{6}", sAllTestID, sTableName, sTableID, sAId, Styleid, sStyle, TKID);
			string sTitle = ExamHelper.Text2Html(dr["MainTitle"].ToString());
			string sAnswer = ExamHelper.Text2Html(dr["Answer"].ToString());
			string sScore = JDTEST_Score.ToString();
			string sEplid = dr["Eplid"].ToString();

			int Imgid = Convert.ToInt32(dr["Imgid"].ToString());
			if (Imgid > 0)
			{
				SetImage(ref sTitle, Imgid, TKID, ImgDir);
				SetImage(ref sAnswer, Imgid, TKID, ImgDir);
			}

			//20060306 加入学员答案输入框
			sSelect = "<label>答案：<textarea name='Reply_{0}' cols='80' rows='5' onclick='SetTestIcon1(color_[AllTestid],wait_[AllTestid], img_[AllTestid])'></textarea></label>";
			// string.Format fills only {0}, the textarea name; the [AllTestid] markers in its
			// onclick survive and are replaced later together with the template's own.
			sSelect = string.Format(sSelect, OneAllTestID);

			string oneTest = sTest.Replace("[题号]", iTH.ToString());
			oneTest = oneTest.Replace("[题干]", sTitle);
			oneTest = oneTest.Replace("[稍候再做URL]", "&nbsp;&nbsp;&nbsp;&nbsp;稍候再做");
			oneTest = oneTest.Replace("[选项部分]", sSelect);
			// The practice-mode answer may contain HTML from Text2Html and image tags, and it goes
			// both into the visible span and into the hidden input's value attribute.
			if (bExam)
			{
				oneTest = oneTest.Replace("[显示答案URL]", "");
				oneTest = oneTest.Replace("[显示答案]", "");
				oneTest = oneTest.Replace("[答案]", "");
			}
			else
			{
				oneTest = oneTest.Replace("[显示答案URL]", "显示答案");
				oneTest = oneTest.Replace("[显示答案]", "&nbsp;&nbsp;&nbsp;&nbsp;正确答案:" + sAnswer);
				oneTest = oneTest.Replace("[答案]", sAnswer);
			}
			oneTest = oneTest.Replace("[分数]", sScore);
			oneTest = oneTest.Replace("[AllTestid]", OneAllTestID);

			if (bExam)
			{
				oneTest = oneTest.Replace("[显示解题思路URL]", "");
				oneTest = oneTest.Replace("[显示解题思路]", "");
			}
			else
			{
				bool bB = false;
				if (Convert.ToInt32(sEplid) > 0)
				{
					sSQL = "select Imgid,Explain from Explain WHERE Eplid={0}";
					sSQL = string.Format(sSQL, sEplid);
					DataTable exp = exdb.CreateDataTable(sSQL);
					foreach (DataRow drx in exp.Rows)
					{
						string ExplainStr = ExamHelper.Text2Html(drx["Explain"].ToString());
						Imgid = Convert.ToInt32(drx["Imgid"].ToString());
						if (Imgid > 0)
						{
							SetImage(ref ExplainStr, Imgid, TKID, ImgDir);
						}

						oneTest = oneTest.Replace("[显示解题思路URL]", "&nbsp;&nbsp;&nbsp;&nbsp;解题思路");
						oneTest = oneTest.Replace("[显示解题思路]", "<br>&nbsp;&nbsp;&nbsp;&nbsp;" + ExplainStr);
						bB = true;
					}

				}
				if (!bB)
				{
					oneTest = oneTest.Replace("[显示解题思路URL]", "");
					oneTest = oneTest.Replace("[显示解题思路]", "");
				}
			}

			TableRow objTr = new TableRow();
			TableCell objTc = new TableCell();
			objTc.Text = oneTest;
			objTc.VerticalAlign = VerticalAlign.Middle;
			objTc.Width = 800;
			objTr.Cells.Add(objTc);

			objTab.Rows.Add(objTr);
			iTH++;
		}
		return objTab;
	}

	/// <summary>
	/// Same as CreateJDTEST but with a single-line text input, 80 wide and at most 200 characters,
	/// and with the answer taken as stored, without Text2Html, before image expansion.
	/// </summary>
	public Table CreateTKTEST(string sSQL, int Styleid, int TKID, bool bExam, ref int iTH)
	{
		string sStyle = "TKTEST";
		string ImgDir = GetImgDir(TKID);

		Table objTab = new Table();

		string sTest = "<table width='100%' border='0' cellspacing='0' cellpadding='0'><tr valign='top'><td class='neirong1'>第&nbsp;<span>[题号]</span>&nbsp;题&nbsp;<span id=color_[AllTestid] name=color_[AllTestid] style='color: #000000'>[题干]</span>&nbsp;&nbsp;&nbsp;<img id=img_[AllTestid] align='absmiddle' src='image/AddIcon.gif' style='cursor:hand' title='稍后再做' onclick='SetTestIcon(color_[AllTestid],wait_[AllTestid], img_[AllTestid])' /><span id=wait_[AllTestid] style='color: #00CC66;cursor:hand; VISIBILITY: hidden' title='取消标记' onclick='SetTestIcon(color_[AllTestid],wait_[AllTestid], img_[AllTestid])'>[稍候再做URL]</span><hr  class='xian2'/>[选项部分]</td></tr><tr class='daan' valign='top'><td><span style='color: #3333CC;cursor:hand' onclick='ShowKey(Key[AllTestid]_Answer)'>[显示答案URL]</span><span style='color: #3333CC;cursor:hand' onclick='ShowKey(Key[AllTestid]_Explain)'>[显示解题思路URL]</span><span id=Key[AllTestid]_Answer style='VISIBILITY: hidden;display:none'>[显示答案]</span><span id=Key[AllTestid]_Explain style='color: #00CC66;VISIBILITY: hidden;display:none'>[显示解题思路]</span><input name='Answer_[AllTestid]' type='hidden' id='Answer' value='[答案]'/><input name='Score_[AllTestid]' type='hidden' id='Score_[AllTestid]' value='[分数]'/></td></tr></table>";
		sTest = sTest.Replace("<td", "<td style='font-size: 18px'");

		ExamLogTestdb exdb = new ExamLogTestdb(TKID, m_ExamLogID);
		DataTable tk = exdb.CreateDataTable(sSQL);
		foreach (DataRow dr in tk.Rows)
		{
			string sSelect;
			string sAllTestID = dr["AllTestid"].ToString();
			string sTableName = dr["TableName"].ToString();
			string sTableID = dr["TableID"].ToString();
			string sAId = "0";
			string OneAllTestID = string.Format(@"{0}_{1}_{2}_{3}_{4}_{5}_{6}", sAllTestID, sTableName, sTableID, sAId, Styleid, sStyle, TKID);
			string sTitle = ExamHelper.Text2Html(dr["MainTitle"].ToString());
			string sAnswer = dr["Answer"].ToString();
			string sScore = TKTEST_Score.ToString();
			string sEplid = dr["Eplid"].ToString();

			int Imgid = Convert.ToInt32(dr["Imgid"].ToString());
			if (Imgid > 0)
			{
				SetImage(ref sTitle, Imgid, TKID, ImgDir);
				SetImage(ref sAnswer, Imgid, TKID, ImgDir);
			}

			//20060306 加入学员答案输入框
			sSelect = "<label>答案：<input name='Reply_{0}' type='text' size='80' maxlength='200' style='border-style:Solid;' onclick='SetTestIcon1(color_[AllTestid],wait_[AllTestid], img_[AllTestid])'/></label>";
			// As in CreateJDTEST, only the input's name is filled here; its onclick markers are
			// filled with the template's.
			sSelect = string.Format(sSelect, OneAllTestID);

			string oneTest = sTest.Replace("[题号]", iTH.ToString());
			oneTest = oneTest.Replace("[题干]", sTitle);
			oneTest = oneTest.Replace("[稍候再做URL]", "&nbsp;&nbsp;&nbsp;&nbsp;稍候再做");
			oneTest = oneTest.Replace("[选项部分]", sSelect);
			if (bExam)
			{
				oneTest = oneTest.Replace("[显示答案URL]", "");
				oneTest = oneTest.Replace("[显示答案]", "");
				oneTest = oneTest.Replace("[答案]", "");
			}
			else
			{
				oneTest = oneTest.Replace("[显示答案URL]", "显示答案");
				oneTest = oneTest.Replace("[显示答案]", "&nbsp;&nbsp;&nbsp;&nbsp;正确答案:" + sAnswer);
				oneTest = oneTest.Replace("[答案]", sAnswer);
			}
			oneTest = oneTest.Replace("[分数]", sScore);
			oneTest = oneTest.Replace("[AllTestid]", OneAllTestID);
			if (bExam)
			{
				oneTest = oneTest.Replace("[显示解题思路URL]", "");
				oneTest = oneTest.Replace("[显示解题思路]", "");
			}
			else
			{
				bool bB = false;
				if (Convert.ToInt32(sEplid) > 0)
				{
					sSQL = "select Imgid,Explain from Explain WHERE Eplid={0}";
					sSQL = string.Format(sSQL, sEplid);
					DataTable exp = exdb.CreateDataTable(sSQL);
					foreach (DataRow drx in exp.Rows)
					{
						string ExplainStr = ExamHelper.Text2Html(drx["Explain"].ToString());
						Imgid = Convert.ToInt32(drx["Imgid"].ToString());
						if (Imgid > 0)
						{
							SetImage(ref ExplainStr, Imgid, TKID, ImgDir);
						}

						oneTest = oneTest.Replace("[显示解题思路URL]", "&nbsp;&nbsp;&nbsp;&nbsp;解题思路");
						oneTest = oneTest.Replace("[显示解题思路]", "<br>&nbsp;&nbsp;&nbsp;&nbsp;" + ExplainStr);
						bB = true;
					}

				}
				if (!bB)
				{
					oneTest = oneTest.Replace("[显示解题思路URL]", "");
					oneTest = oneTest.Replace("[显示解题思路]", "");
				}
			}

			TableRow objTr = new TableRow();
			TableCell objTc = new TableCell();
			objTc.Text = oneTest;
			objTc.VerticalAlign = VerticalAlign.Middle;
			objTc.Width = 800;
			objTr.Cells.Add(objTc);

			objTab.Rows.Add(objTr);
			iTH++;
		}
		return objTab;
	}

	/// <summary>
	/// Renders true/false questions with the A question template and GetATEST_Selects radio buttons
	/// for the two statements A and B, so only one can be chosen. Its compound id has six parts and
	/// no TKID, for example 15_PDTEST_40_0_3_PDTEST, unlike the seven-part ids of the other Create
	/// methods, so its Reply_, Answer_ and Score_ names end with the type instead of the TKID.
	/// </summary>
	public Table CreatePDTEST(string sSQL, int Styleid, int TKID, bool bExam, ref int iTH)
	{
		string sStyle = "PDTEST";
		string ImgDir = GetImgDir(TKID);

		Table objTab = new Table();

		string sTest = "<table width='100%' border='0' cellspacing='0' cellpadding='0'><tr valign='top'><td class='neirong1'>第&nbsp;<span>[题号]</span>&nbsp;题&nbsp;<span id=color_[AllTestid] name=color_[AllTestid] style='color: #000000'>[题干]</span>&nbsp;&nbsp;&nbsp;<img id=img_[AllTestid] align='absmiddle' src='image/AddIcon.gif' style='cursor:hand' title='稍后再做' onclick='SetTestIcon(color_[AllTestid],wait_[AllTestid], img_[AllTestid])' /><span id=wait_[AllTestid] style='color: #00CC66; VISIBILITY: hidden; cursor:hand' title='取消标记' onclick='SetTestIcon(color_[AllTestid],wait_[AllTestid], img_[AllTestid])'>[稍候再做URL]</span><hr  class='xian2'/>[选项部分]</td></tr><tr class='daan' valign='top'><td><span style='color: #3333CC;cursor:hand' onclick='ShowKey(Key[AllTestid]_Answer)'>[显示答案URL]</span><span style='color: #3333CC;cursor:hand' onclick='ShowKey(Key[AllTestid]_Explain)'>[显示解题思路URL]</span><span id=Key[AllTestid]_Answer style='VISIBILITY: hidden;display:none'>[显示答案]</span><span id=Key[AllTestid]_Explain style='color: #00CC66;VISIBILITY: hidden;display:none'>[显示解题思路]</span><input name='Answer_[AllTestid]' type='hidden' id='Answer' value='[答案]'/><input name='Score_[AllTestid]' type='hidden' id='Score_[AllTestid]' value='[分数]'/></td></tr></table>";
		sTest = sTest.Replace("<td", "<td style='font-size: 18px'");

		ExamLogTestdb exdb = new ExamLogTestdb(TKID, m_ExamLogID);
		DataTable tk = exdb.CreateDataTable(sSQL);
		foreach (DataRow dr in tk.Rows)
		{
			string sSelect;
			string sAllTestID = dr["AllTestid"].ToString();
			string sTableName = dr["TableName"].ToString();
			string sTableID = dr["TableID"].ToString();
			string sAId = "0";
			string OneAllTestID = string.Format(@"{0}_{1}_{2}_{3}_{4}_{5}", sAllTestID, sTableName, sTableID, sAId, Styleid, sStyle);
			string sTitle = ExamHelper.Text2Html(dr["MainTitle"].ToString());
			string sA = ExamHelper.Text2Html(dr["A"].ToString());
			string sB = ExamHelper.Text2Html(dr["B"].ToString());
			string sAnswer = dr["Answer"].ToString();
			string sScore = PDTEST_Score.ToString();
			string sEplid = dr["Eplid"].ToString();

			int Imgid = Convert.ToInt32(dr["Imgid"].ToString());
			if (Imgid > 0)
			{
				SetImage(ref sTitle, Imgid, TKID, ImgDir);
				SetImage(ref sA, Imgid, TKID, ImgDir);
				SetImage(ref sB, Imgid, TKID, ImgDir);
			}

			// Only two statements exist, so at most one <br> separates them and an empty B leaves
			// just the A radio.
			sSelect = "";
			if (sA != "")
			{
				sSelect += GetATEST_Selects(OneAllTestID, "．", "A", sA);
			}
			if (sB != "")
			{
				sSelect += "<br>" + GetATEST_Selects(OneAllTestID, "．", "B", sB);
			}

			string oneTest = sTest.Replace("[题号]", iTH.ToString());
			oneTest = oneTest.Replace("[题干]", sTitle);
			oneTest = oneTest.Replace("[稍候再做URL]", "&nbsp;&nbsp;&nbsp;&nbsp;稍候再做");
			oneTest = oneTest.Replace("[选项部分]", sSelect);
			if (bExam)
			{
				oneTest = oneTest.Replace("[显示答案URL]", "");
				oneTest = oneTest.Replace("[显示答案]", "");
				oneTest = oneTest.Replace("[答案]", "");
			}
			else
			{
				oneTest = oneTest.Replace("[显示答案URL]", "显示答案");
				oneTest = oneTest.Replace("[显示答案]", "&nbsp;&nbsp;&nbsp;&nbsp;正确答案:" + sAnswer);
				oneTest = oneTest.Replace("[答案]", sAnswer);
			}
			oneTest = oneTest.Replace("[分数]", sScore);
			oneTest = oneTest.Replace("[AllTestid]", OneAllTestID);

			if (bExam)
			{
				oneTest = oneTest.Replace("[显示解题思路URL]", "");
				oneTest = oneTest.Replace("[显示解题思路]", "");
			}
			else
			{
				bool bB = false;
				if (Convert.ToInt32(sEplid) > 0)
				{
					sSQL = "select Imgid,Explain from Explain WHERE Eplid={0}";
					sSQL = string.Format(sSQL, sEplid);
					DataTable exp = exdb.CreateDataTable(sSQL);
					foreach (DataRow drx in exp.Rows)
					{
						string ExplainStr = ExamHelper.Text2Html(drx["Explain"].ToString());
						Imgid = Convert.ToInt32(drx["Imgid"].ToString());
						if (Imgid > 0)
						{
							SetImage(ref ExplainStr, Imgid, TKID, ImgDir);
						}

						oneTest = oneTest.Replace("[显示解题思路URL]", "&nbsp;&nbsp;&nbsp;&nbsp;解题思路");
						oneTest = oneTest.Replace("[显示解题思路]", "<br>&nbsp;&nbsp;&nbsp;&nbsp;" + ExplainStr);
						bB = true;
					}

				}
				if (!bB)
				{
					oneTest = oneTest.Replace("[显示解题思路URL]", "");
					oneTest = oneTest.Replace("[显示解题思路]", "");
				}
			}

			TableRow objTr = new TableRow();
			TableCell objTc = new TableCell();
			objTc.Text = oneTest;
			objTc.VerticalAlign = VerticalAlign.Middle;
			objTc.Width = 800;
			objTr.Cells.Add(objTc);

			objTab.Rows.Add(objTr);
			// One number per true/false question, as in the other single-question Create methods.
			iTH++;
		}
		return objTab;
	}
}
