/*
 * Grades a submitted exam paper and saves the result, and also builds chapter practice pages. On
 * first load, TestExam checks the session user and the exam window, then parses the posted form
 * into PostData entries; GetPostData merges them through SetArrPostData. SetAnswer fills in the
 * correct answers and the score for each style. ViewPostData then totals each style, writes the
 * per-reply SQLite logs and marks the reply finished; these steps share arrPostData, so they must
 * run in that order. Train_Test sets up previous and next chapter links, stores the practice
 * context in Session and lays out one section per question style.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.SQLite;
using System.Drawing;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace EvviTro
{
	public class TestExam : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
	{
		protected Top Top;
		protected System.Web.UI.WebControls.Label lblResultCaption;
		protected System.Web.UI.HtmlControls.HtmlTable Table1;
		protected System.Web.UI.WebControls.Button Button1;
		protected Bottom Bottom;
		protected System.Web.UI.HtmlControls.HtmlForm form1;
		/// <summary>
		/// Kept as a quoted string so ViewPostData can put it straight into the UPDATE statement as
		/// a literal. It is only set on the first load.
		/// </summary>
		private string ReplyEndTime;
		/// <summary>
		/// Holds boxed PostData values for one request. GetPostData builds it, and SetAnswer,
		/// GetValueFromArrPostData and ViewPostData read and rewrite it. New entries are appended,
		/// so the order follows the order of the form keys.
		/// </summary>
		private ArrayList arrPostData;

		/// <summary>
		/// One question's submission. The identity fields (AllTestID, TableName, TableID,
		/// ChildTableID, StyleID, TKID) come from the form key, and Reply and Score come from form
		/// values. SetAnswer later sets Answer and the final Score.
		/// </summary>
		private struct PostData
		{
			public int AllTestID;
			public string TableName;
			public int TableID;
			public int ChildTableID;
			public string Answer;
			/// <summary>
			/// Stays "?" until a REPLY field for this question is seen, so an unanswered question
			/// only matches an Answer that is itself "?".
			/// </summary>
			public string Reply;
			public double Score;
			public int StyleID;
			public string Style;
			public int TKID;
			/// <summary>
			/// GetValueFromArrPostData sets this once the entry is counted in a style total, so
			/// ViewPostData never counts the same style twice.
			/// </summary>
			public bool isUse;
		}

		protected void Page_Load(object sender, System.EventArgs e)
		{
            // Grading runs only on the first request; a postback does nothing here.
            if (!IsPostBack)
            {
                ReplyEndTime = "'" + "2011-09-09 00:00:00" + "'";

                int TKID = -1;
                // Stored in ViewState for the score lookup in SetAnswer. ViewPostData reads it
                // again from Request.
                ViewState["RandExamLogID"] = Request["RandExamLogID"].ToString();
                int RandExamLogID = Convert.ToInt32(ViewState["RandExamLogID"].ToString());
                // With no session user, client script sends the user to the login page and grading
                // stops before it starts.
                if (Session["UserID"] == null)
                {
                    Response.Write("<script language=javascript>alert('请登录后再进行答题！');location.href='index.aspx?ComeUrl=index1.aspx?TestType=指定考试';</script>");
                    return;
                }
                int UserID = Convert.ToInt32(Session["UserID"].ToString());
                // When IsExamUser returns false, it has already written its own alert script.
                if (!IsExamUser(RandExamLogID, UserID))
                {
                    return;
                }

                // The order matters: SetAnswer reads the list that GetPostData builds, and
                // ViewPostData needs the Answer and Score values that SetAnswer fills in.
                GetPostData();			//得到用户提交的数据
                // TKID is passed by value, so the per-question TKID that SetAnswer assigns does
                // not come back here. The -1 reaches ViewPostData unchanged.
                SetAnswer(TKID);		//设置arrPostList中的标准答案
                ViewPostData(TKID);

                Top Top = (Top)FindControl("Top");
                Top.SetTK("返回首页", "index.aspx");
            }
		}

		/// <summary>
		/// Returns true only if four checks pass: the submission is no later than five minutes
		/// after ExamEndTime, the user has a RandExamReplyLog row for this exam, the stored IP
		/// matches the current one, and IsReplyEnd is false. Each failure writes an alert that
		/// redirects to the index page. The method assumes a RandExamLog row exists for the ID.
		/// </summary>
		private bool IsExamUser(int RandExamLogID, int UserID)
		{
			string strSql;
			strSql = "SELECT ExamEndTime,ExamMinutes FROM RandExamLog WHERE RandExamLogID={0}";
			strSql = string.Format(strSql, RandExamLogID);
			DataTable dt =Userdb.CreateDataTable(strSql);
			DateTime ExamTime=Convert.ToDateTime(dt.Rows[0]["ExamEndTime"].ToString());
			// Example: an ExamEndTime of 10:00 gives a cutoff of 10:05. A submission at 10:04
			// passes, and one at 10:06 is rejected.
			DateTime NewTime=ExamTime.AddMinutes(5);		//允许交卷时间比考试结束时间晚5分钟
			string strScript;
			if (DateTime.Now>NewTime)
			{
				strScript="<script language=javascript>alert('考试结束时间为{0}，您已经超过了交卷时间，此次考试无效');location.href='index.aspx?ComeUrl=index1.aspx?TestType=指定考试';</script>";
				strScript=string.Format(strScript,ExamTime);
				Response.Write(strScript);
				return false;
			}
			strSql="SELECT LoginIP,IsReplyEnd FROM RandExamReplyLog WHERE RandExamLogID={0} AND UserID={1}";
			strSql=string.Format(strSql,RandExamLogID,UserID);
			DataTable dt1=Userdb.CreateDataTable(strSql);
			if (dt1.Rows.Count==0)
			{
				strScript="<script language=javascript>alert('您不在此次考试的允许名单中，请与管理员联系！');location.href='index.aspx?ComeUrl=index1.aspx?TestType=指定考试';</script>";
				Response.Write(strScript);
				return false;
			}

			string strLoginID=prg.GetLoginIP();
			DataRow dr=dt1.Rows[0];
			string strIP=dr["LoginIP"].ToString();
			bool IsReplyEnd=Convert.ToBoolean(dr["IsReplyEnd"].ToString());

			// An empty stored LoginIP accepts any machine.
			if (strIP!=strLoginID && strIP!="")
			{
				strScript="<script language=javascript>alert('您只能在IP地址为{0}的电脑上进行答题，您现在所用电脑的IP地址为{1}，请与管理员联系！');location.href='index.aspx?ComeUrl=index1.aspx?TestType=指定考试';</script>";
				strScript=string.Format(strScript,strIP,strLoginID);
				Response.Write(strScript);
				return false;
			}
			// The final UPDATE in ViewPostData sets IsReplyEnd to TRUE, so this check blocks a
			// second submission.
			if (IsReplyEnd)
			{
				strScript="<script language=javascript>alert('你已经交卷，不能再进行考试！');location.href='index.aspx?ComeUrl=index1.aspx?TestType=指定考试';</script>";
				Response.Write(strScript);
				return false;
			}
			return true;
		}

		#region SetAnswer
		/// <summary>
		/// For each entry, looks up the correct answer in the table that matches its TableName,
		/// using that entry's own TKID to choose the question bank. It then replaces Score with
		/// this exam's score for the style from RandExamRange, or 0 if the style has no range row.
		/// </summary>
		private void SetAnswer(int TKID)
		{
			string strSql="";
			PostData MyPostData=new PostData();
			int iCount=arrPostData.Count;
			for(int i=0;i<iCount;i++)
			{
				MyPostData=(PostData)arrPostData[i];
				TKID=MyPostData.TKID;
				switch (MyPostData.TableName) 
				{
					case "ATEST":
						strSql="SELECT Answer FROM ATEST WHERE ATestid={0}";
						strSql=string.Format(strSql,MyPostData.TableID);
						break;
					case "BTEST":
						strSql="SELECT Answer FROM BTestItem WHERE BTestItemid={0}";
						strSql=string.Format(strSql,MyPostData.ChildTableID);
						break;
					case "A3TEST":
						strSql="SELECT Answer FROM A3TestItem WHERE A3TestItemid={0}";
						strSql=string.Format(strSql,MyPostData.ChildTableID);
						break;
					case "XTEST":
						strSql="SELECT Answer FROM XTEST WHERE XTestid={0}";
						strSql=string.Format(strSql,MyPostData.TableID);
						break;
					case "JDTEST":
						strSql="SELECT Answer FROM JDTEST WHERE JDTestid={0}";
						strSql=string.Format(strSql,MyPostData.TableID);
						break;
					case "TKTEST":
						strSql="SELECT Answer FROM TKTEST WHERE TKTestid={0}";
						strSql=string.Format(strSql,MyPostData.TableID);
						break;
					case "PDTEST":
						strSql="SELECT Answer FROM PDTEST WHERE PDTestid={0}";
						strSql=string.Format(strSql,MyPostData.TableID);
						break;
					default:
                        prg.WriteMSG(this.Page, String.Format("题型[{0}]暂无处理方式，请与作者联系！", MyPostData.TableName));
						// Response.End stops the request, so the query below never runs with the
						// previous iteration's SQL.
						Response.End();
						break;
				}
				DataTable dt=db.CreateDataTable(strSql,TKID);
				MyPostData.Answer=dt.Rows[0]["Answer"].ToString();
				//每题分数取本次考试该题型的分数
				strSql=string.Format("SELECT Score FROM RandExamRange WHERE RandExamLogID={0} AND Style='{1}'",ViewState["RandExamLogID"],(MyPostData.Style ?? "").Replace("'","''"));
				dt=Userdb.CreateDataTable(strSql);
				MyPostData.Score=dt.Rows.Count>0 ? Convert.ToDouble(dt.Rows[0]["Score"].ToString()) : 0;
				// PostData is a struct, so the unboxed copy must be stored back or the Answer and
				// Score changes are lost.
				arrPostData[i]=MyPostData;
			}
		}
		#endregion

		#region GetPostData

		/// <summary>
		/// Scans every posted field and keeps only keys whose first underscore-separated part is
		/// REPLY or SCORE, in any case. The key layout is
		/// type_AllTestID_TableName_TableID_ChildTableID_StyleID_Style_TKID. For example,
		/// "Reply_12_atest_5_0_3_S_2" gives AllTestID 12, TableName "ATEST", TableID 5,
		/// ChildTableID 0, StyleID 3 and TKID 2, with Style taken from prg.ReturnMarkChar("S").
		/// </summary>
		private void GetPostData()
		{
			arrPostData=new ArrayList();
			//取出All_Test_ID，分数
			int iCount=Request.Form.Keys.Count;
			string strKey,strValue,strType;
			string[] FormID=null;
			// TempPostData is reused across fields. Each match resets the identity fields, Reply
			// and isUse, but Score keeps its last value until a SCORE field sets it.
			PostData TempPostData=new PostData();
			for(int i=0;i<iCount;i++)
			{
				strKey=Request.Form.Keys[i].ToString();
				strValue=Request.Form[i].ToString();
				FormID=strKey.Split('_');
				strType=FormID[0].ToUpper();
				if (strType.Equals("REPLY") || strType.Equals("SCORE"))
				{
					TempPostData.Reply="?";
					TempPostData.AllTestID=Convert.ToInt32(FormID[1]);
					TempPostData.TableName=FormID[2].ToUpper();
					TempPostData.TableID=Convert.ToInt32(FormID[3]);
					TempPostData.ChildTableID=Convert.ToInt32(FormID[4]);
					TempPostData.StyleID=Convert.ToInt32(FormID[5]);
					TempPostData.Style=prg.ReturnMarkChar(FormID[6]);
					TempPostData.TKID=Convert.ToInt32(FormID[7]);
					TempPostData.isUse=false;
					switch (strType)
					{
						case "REPLY":
							// ASP.NET joins several values of one form field with commas. For
							// XTEST the commas are removed, so "A,C" becomes "AC" before it is
							// compared with Answer.
							if (TempPostData.TableName=="XTEST")
							{
								TempPostData.Reply=strValue.Replace(",","");
								break;
							}
							// For TKTEST, both ASCII and full-width commas become the full-width
							// bar, so "x,y，z" becomes "x｜y｜z".
							if (TempPostData.TableName=="TKTEST")
							{
								TempPostData.Reply=strValue.Replace(",","｜");
								TempPostData.Reply=TempPostData.Reply.Replace("，","｜");
								break;
							}
							TempPostData.Reply=strValue;
							break;
						case "SCORE":
							TempPostData.Score=Convert.ToDouble(strValue);
							break;
					}
					SetArrPostData(TempPostData,strType);
				}
			}
		}
		#endregion

		#region SetArrPostData
		/// <summary>
		/// Looks for an entry with the same six identity fields and copies in only the field named
		/// by Type: Reply for REPLY, Score for SCORE. It stops at the first match; with no match,
		/// the whole aData is appended as is.
		/// </summary>
		private void SetArrPostData(PostData aData, string Type)
		{
			PostData MyPostData=new PostData();
			MyPostData.Reply="?";
			int iCount=arrPostData.Count;
			bool isFind=false;
			for(int i=0;i<iCount;i++)
			{
				MyPostData=(PostData)arrPostData[i];
				if (MyPostData.AllTestID==aData.AllTestID && MyPostData.TableName==aData.TableName &&
					MyPostData.TableID==aData.TableID && MyPostData.ChildTableID==aData.ChildTableID &&
					MyPostData.StyleID==aData.StyleID && MyPostData.TKID==aData.TKID)
				{
					isFind=true;
					switch (Type)
					{
						case "REPLY":
							MyPostData.Reply=aData.Reply;
							break;
						case "SCORE":
							MyPostData.Score=aData.Score;
							break;
					}
					// Needed because the list holds boxed struct copies; without it the update is
					// lost.
					arrPostData[i]=MyPostData;
					break;
				}
			}
			if (!isFind)
			{
				arrPostData.Add(aData);
			}
		}
		#endregion

		#region GetOneRow(//得到表Table1的一行
		/// <summary>
		/// Builds one result row of six centered cells: name, question count, correct count, total
		/// score, earned score, and earned over total in percent format. For example, 8 earned out
		/// of 10 gives 0.8, which the "p" format shows as eighty percent with two decimals.
		/// </summary>
		private HtmlTableRow GetOneRow(string TableName, int TestCount, int TestRightCount, double TestScore, double TestRightScore)
		{
			double ScorePre;
			HtmlTableRow myRow=new HtmlTableRow();
			HtmlTableCell myCell=new HtmlTableCell();
			myCell.InnerText=TableName;
			myCell.Align="center";
			myCell.BorderColor="#CCCCCC";
			myRow.Cells.Add(myCell);
			myCell=new HtmlTableCell();
			myCell.InnerText=TestCount.ToString();
			myCell.Align="center";
			myCell.BorderColor="#CCCCCC";
			myRow.Cells.Add(myCell);
			myCell=new HtmlTableCell();
			myCell.InnerText=TestRightCount.ToString();
			myCell.Align="center";
			myCell.BorderColor="#CCCCCC";
			myRow.Cells.Add(myCell);
			myCell=new HtmlTableCell();
			myCell.InnerText=TestScore.ToString();
			myCell.Align="center";
			myCell.BorderColor="#CCCCCC";
			myRow.Cells.Add(myCell);
			myCell=new HtmlTableCell();
			myCell.InnerText=TestRightScore.ToString();
			myCell.Align="center";
			myCell.BorderColor="#CCCCCC";
			myRow.Cells.Add(myCell);
			ScorePre=TestRightScore/TestScore;
			myCell=new HtmlTableCell();
			myCell.InnerText=ScorePre.ToString("p");
			myCell.Align="center";
			myCell.BorderColor="#CCCCCC";
			myRow.Cells.Add(myCell);
			return myRow;
		}
		#endregion

		#region GetValueFromArrPostData
		/// <summary>
		/// Resets the outputs to 0, then totals every unused entry anywhere in the list whose Style
		/// equals the given one, marking each counted entry as used. An entry counts as right only
		/// when Answer equals Reply exactly. Example: three entries of one style worth 2 points
		/// each, two of them right, give TestScore 6, TestRightScore 4, TestCount 3 and
		/// TestRightCount 2.
		/// </summary>
		private void GetValueFromArrPostData(int TKID,string Style, int StyleID, ref double TestScore, ref double TestRightScore, ref int TestCount, ref int TestRightCount)
		{
			
			int iCount=arrPostData.Count;
			TestScore=0;
			TestRightScore=0;
			TestCount=0;
			TestRightCount=0;
			for(int i=0;i<iCount;i++)
			{
				PostData MyPostData=(PostData)arrPostData[i];
				if (MyPostData.Style==Style)
				{
					if (MyPostData.isUse==false)
					{
						TestScore=TestScore+MyPostData.Score;
						TestCount=TestCount+1;
						if (MyPostData.Answer.Equals(MyPostData.Reply))
						{
							TestRightScore=TestRightScore+MyPostData.Score;
							TestRightCount=TestRightCount+1;
						}
						MyPostData.isUse=true;
						// RemoveAt followed by Insert at the same index stores the updated struct
						// back without shifting other entries.
						arrPostData.RemoveAt(i);
						arrPostData.Insert(i,MyPostData);
					}
				}
			}
		}
		#endregion

		#region InsertToRandExamLogTest
		/// <summary>
		/// Writes a per-reply SQLite file under ExamMaindb, named after both IDs and prepared by
		/// ExamLogdb.CreateExamLogTest. It inserts one record, with that row's Explain, for each
		/// entry whose style has a RandExamRange row; other entries are skipped. All inserts share
		/// one transaction: a failure rolls back and rethrows, and the connection is closed either
		/// way.
		/// </summary>
		private void InsertToRandExamLogTest(int RandExamLogID, int RandExamReplyLogID)
		{
			string strLocation="ExamMaindb\\RandExamLogTest_{0}_{1}.db";
			strLocation=string.Format(strLocation,RandExamLogID,RandExamReplyLogID);
			strLocation=HttpContext.Current.Server.MapPath(strLocation);
			ExamLogdb.CreateExamLogTest(strLocation);
			ExamLogTestdb myexamlogdb=new ExamLogTestdb(strLocation);
			myexamlogdb.BeginTransaction();
			try 
			{
				string strSql;
				foreach(PostData MyPostData in arrPostData)
				{
					strSql="SELECT Explain FROM RandExamRange WHERE RandExamLogID={0} AND Style='{1}'";
					strSql=string.Format(strSql,RandExamLogID,(MyPostData.Style ?? "").Replace("'","''"));
					DataTable dt=Userdb.CreateDataTable(strSql);
					if (dt.Rows.Count>0)
					{
						string Explain= dt.Rows[0][0].ToString();
						// Each entry carries its own TKID, so it is set before every insert.
						myexamlogdb.SetTKID(MyPostData.TKID);
						myexamlogdb.TryInsertToExamLagTextdb(MyPostData.AllTestID.ToString(),MyPostData.Style,MyPostData.Score,Explain);
					}
				}
				myexamlogdb.Commit();
			}
			catch (Exception MyE)
			{
				myexamlogdb.Rollback();
				throw MyE;
			}
			finally
			{
				myexamlogdb.CloseConnection();
			}
		}
		#endregion

		#region GetStyleID
		/// <summary>
		/// Reads StyleID from the Style table in the same per-reply SQLite file that
		/// InsertToRandExamLogTest prepares. It matches both the style text and Type, which
		/// ViewPostData passes as the TableName. It returns 1 when nothing matches, so it must run
		/// after InsertToRandExamLogTest.
		/// </summary>
		private int GetStyleID(string Style, string Type,int RandExamLogID,int RandExamReplyLogID)
		{
			string strLocation="ExamMaindb\\RandExamLogTest_{0}_{1}.db";
			strLocation=string.Format(strLocation,RandExamLogID,RandExamReplyLogID);
			strLocation=HttpContext.Current.Server.MapPath(strLocation);

			string strSql="SELECT StyleID FROM Style WHERE Style='{0}' AND Type='{1}'";
			strSql=string.Format(strSql,(Style ?? "").Replace("'","''"),(Type ?? "").Replace("'","''"));
			ExamLogTestdb MyExamLogTestdb=new ExamLogTestdb(strLocation);
			DataTable dt=MyExamLogTestdb.CreateDataTable(strSql);
            // Closing here is fine because the DataTable already holds the rows.
            MyExamLogTestdb.CloseConnection();
			if (dt.Rows.Count>0)
			{
				return int.Parse(dt.Rows[0]["StyleID"].ToString());
			}
			else
			{
				return 1;
			}
		}
		#endregion

		#region ViewPostData(
        //对每一个用户提交的数据进行评分，并把结果显示在界面上
        //[考试日志库]中的相关表RandExamLog、RandExamReplyLog、RandExamReplyDetailLog
        //用户考试日志库中的相应表 ExamLogTest
        private void ViewPostData(int TKID)
		{
			// First builds the result table: a row for each style with TestScore above 0, then a
			// total row. Then it saves the per-reply log file, the detail database, and finally
			// the RandExamReplyLog update that marks the reply finished.
			HtmlTableRow myRow;
			double TestScore, TestRightScore, AllTestScore, AllTestRightScore;
			int TestCount, TestRightCount, AllTestCount, AllTestRightCount;

			TestScore=0;
			TestRightScore=0;
			TestCount=0;
			TestRightCount=0;

			AllTestScore=0;
			AllTestRightScore=0;
			AllTestCount=0;
			AllTestRightCount=0;

			string Style="";
			int iCount=arrPostData.Count;
			int TempTKID=0; 
			// A style is totalled when the loop first meets an unused entry with a different
			// style. GetValueFromArrPostData marks all that style's entries as used, so if the
			// style appears again after another style, those entries are skipped.
			for(int i=0;i<iCount;i++)
			{
				PostData MyPostData=(PostData)arrPostData[i];
				if (Style!=MyPostData.Style)
				{
					if (!MyPostData.isUse)
					{
						TempTKID=MyPostData.TKID;
						Style=MyPostData.Style;
						TKID=TempTKID;
						string strStyle=MyPostData.Style;
						int StyleID=MyPostData.StyleID;
						GetValueFromArrPostData(TempTKID,strStyle,StyleID,ref TestScore,ref TestRightScore,ref TestCount,ref TestRightCount);
						// A style whose entries all carry score 0 gets no row and adds nothing to
						// the totals.
						if (TestScore>0)
						{
							myRow=GetOneRow(strStyle,TestCount,TestRightCount,TestScore,TestRightScore);
							Table1.Rows.Add(myRow);
							AllTestScore=AllTestScore+TestScore;
							AllTestRightScore=AllTestRightScore+TestRightScore;
							AllTestCount=AllTestCount+TestCount;
							AllTestRightCount=AllTestRightCount+TestRightCount;
						}
					}
				}
			}
			// The total row sums only the styles shown above.
			myRow=GetOneRow("合计",AllTestCount,AllTestRightCount,AllTestScore,AllTestRightScore);
			Table1.Rows.Add(myRow);
			
			//保存此次考试成绩到数据库
			int RandExamLogID=Convert.ToInt32(Request["RandExamLogID"].ToString());
			int UserID=Convert.ToInt32(Session["UserID"].ToString());
			string strSql;
			strSql="SELECT IsOpenScore FROM RandExamLog WHERE RandExamLogID={0}";
			strSql=string.Format(strSql,RandExamLogID);
			DataTable dt2=Userdb.CreateDataTable(strSql);
			bool IsOpenScore=bool.Parse(dt2.Rows[0]["IsOpenScore"].ToString());
			// IsOpenScore only decides whether the score table is visible; the grading and saving
			// below run either way.
			if (IsOpenScore)
			{
				lblResultCaption.Text="恭喜，您的考试成绩如下";
				Table1.Visible=true;
			}
			else
			{
				lblResultCaption.Text="考试结束，您的考试成绩提交成功。";
                lblResultCaption.Attributes.Add("style", "font-size:20pt;line-height:120%;");
				Table1.Visible=false;
			}

			strSql="SELECT RandExamReplyLogID FROM RandExamReplyLog WHERE RandExamLogID={0} AND UserID={1}";
			strSql=string.Format(strSql,RandExamLogID,UserID);			
			DataTable ReplyDetailDT=Userdb.CreateDataTable(strSql);
			int RandExamReplyLogID=Convert.ToInt32(ReplyDetailDT.Rows[0]["RandExamReplyLogID"].ToString());

			try
			{
				InsertToRandExamLogTest(RandExamLogID, RandExamReplyLogID);
			}
			catch (Exception MyE)
			{
				throw MyE;
			}

			// The detail rows go to a separate SQLite database whose name comes from both IDs.
			string RandExamDbName = ExamLogdb.GetRandExamDbName(RandExamLogID, RandExamReplyLogID);	//Logdb只与考试日志库有关
			try
			{
				ExamLogdb.CreateTempRandExamLogDataBase(RandExamDbName);
			}
			catch (Exception MyE)
			{
				throw MyE;
			}

			SQLiteConnection cn_log = ExamLogdb.CreateConnection(RandExamDbName); 
			cn_log.Open();
			SQLiteTransaction tran_log = cn_log.BeginTransaction();
			SQLiteCommand cmd_log = new SQLiteCommand();
			cmd_log.Connection=cn_log;
			try 
			{
				// iIndex numbers all entries 1, 2, 3 and so on, and is stored as AllTestid.
				// iChildIndex restarts at 1 whenever TableName differs from the previous entry,
				// and is stored as [TableID]. Example: ATEST, ATEST, XTEST give iIndex 1, 2, 3 and
				// iChildIndex 1, 2, 1.
				int iIndex=0;
				int iChildIndex=1;
				int iStyleID;
				string TempTableName="";
				foreach(PostData MyPostData in arrPostData)
				{
					iIndex++;
					if (TempTableName==MyPostData.TableName)
					{
						iChildIndex++;
					}
					else
					{
						TempTableName=MyPostData.TableName;
						iChildIndex=1;
					}
					iStyleID=GetStyleID(MyPostData.Style,MyPostData.TableName,RandExamLogID,RandExamReplyLogID);
					// Text values go in as parameters, and the rest are formatted in. {3} receives
					// the entry's ChildTableID and {4} the quoted literal 'ABCDEF' for
					// SelectOrder.
					strSql="INSERT INTO RandExamReplyDetailLog (RandExamReplyLogID,AllTestid,TableName,[TableID],ChildTableID,SelectOrder,Answer,Reply,Score,UserScore,StyleID,IsRight) VALUES ({0}, {1}, @TableName,{2},{3},{4}, @Answer, @Reply, {5}, {6}, {7}, '{8}')";
					double UserScore=0;
					string strRight="FALSE";
					// Full score is given only on an exact Answer and Reply match; otherwise
					// UserScore stays 0 and IsRight is 'FALSE'.
					if (MyPostData.Answer==MyPostData.Reply)
					{
						UserScore=MyPostData.Score;
						strRight="TRUE";
					}
					strSql=string.Format(strSql,RandExamReplyLogID, iIndex, iChildIndex, MyPostData.ChildTableID,
						"'ABCDEF'", MyPostData.Score, UserScore, iStyleID, strRight);
					cmd_log.CommandText=strSql;
					// The same command is reused for every entry, so the previous parameters are
					// cleared first.
					cmd_log.Parameters.Clear();
					cmd_log.Parameters.AddWithValue("@TableName", MyPostData.TableName);
					cmd_log.Parameters.AddWithValue("@Answer", MyPostData.Answer);
					cmd_log.Parameters.AddWithValue("@Reply", MyPostData.Reply);
					cmd_log.ExecuteNonQuery();
				}
				tran_log.Commit();
			}
			catch (Exception MyE)
			{
				tran_log.Rollback();
				throw MyE;
			}
			finally
			{
				cn_log.Close();
			}

			
			string TestNum=AllTestCount.ToString();
			string strScore=AllTestScore.ToString();
			string strUserScore=AllTestRightScore.ToString();
			string ReplyDate="'"+prg.DateTimeToStr(DateTime.Now.Date)+"'";
			string AllTestIDs=Request.Form["AllTestIDs"];
			string Form_LoginIP="'"+prg.GetLoginIP()+"'";
			strSql="UPDATE RandExamReplyLog  SET RandExamLogID={0},UserLoginIP={1},ReplyEndTime={2},TestNum={3},Score={4},UserScore={5},ReplyDate={6},IsReplyEnd={7} WHERE RandExamReplyLogID={8}";
			// IsExamUser checks the 'TRUE' written here to refuse another submission. TestNum,
			// Score and UserScore are the same totals as the total row.
			strSql=string.Format(strSql,RandExamLogID,Form_LoginIP,ReplyEndTime,TestNum,strScore,strUserScore,ReplyDate,"'TRUE'",RandExamReplyLogID);
			Userdb.ExecuteSQL(strSql);
		}
		#endregion

		#region Web 窗体设计器生成的代码
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: 该调用是 ASP.NET Web 窗体设计器所必需的。
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		/// 设计器支持所需的方法 - 不要使用代码编辑器修改
		/// 此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{    

		}
		#endregion

		protected void btnReTest_Click(object sender, System.EventArgs e)
		{
			Response.Redirect("Logout.aspx");
		}
	}
			
	/// <summary>
	/// Train_Test 的摘要说明。
	/// </summary>
	public class Train_Test : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
	{
		protected Top Top;
		protected System.Web.UI.WebControls.HyperLink HLPrev;
		protected System.Web.UI.WebControls.Label lbTKName;
		protected System.Web.UI.WebControls.HyperLink hlNext;
		protected System.Web.UI.WebControls.Table tblAllTest;
		protected Bottom Bottom;
		/// <summary>
		/// Created on each first load; CreateAllTest uses it to build each style's question table.
		/// </summary>
		private CreateTest MyCreateTest;

		protected void Page_Load(object sender, System.EventArgs e)
		{
			if (!IsPostBack)
			{
				string strError;
				// Practice is refused while prg.IsOnExam() reports that a formal exam is in
				// progress.
				if (prg.IsOnExam())
				{
					strError="<script language=javascript>alert('您正在进行正式考试，不能进行章节练习。');location.href='index.aspx';</script>";
					Response.Write(strError);
					return;
				}
				MyCreateTest=new CreateTest();
				string Srcid=Request.QueryString["Srcid"].ToString();
				string Sbjid=Request.QueryString["Sbjid"].ToString();
				string Cptid=Request.QueryString["Cptid"].ToString();
                int TKID = Convert.ToInt32(Request.QueryString["TKID"].ToString());
				// The previous and next links come from the chapters of the same subject and
				// source, in the order the query returns them.
				if (Srcid!="" & Sbjid!="" && Cptid!="")
				{
					string strSql;
					DataTable TempDT;
					strSql="SELECT Cptid,Chapter FROM Chapter WHERE Sbjid={0} AND Srcid={1}";
					strSql=string.Format(strSql,Convert.ToInt32(Sbjid),Convert.ToInt32(Srcid));
                    TempDT = db.CreateDataTable(strSql, TKID);
					string strURL="Train_Test.aspx?Srcid={0}&Sbjid={1}&Cptid={2}&TKID={3}";
					// With only one chapter, both links are disabled.
					if (TempDT.Rows.Count==1)
					{
						hlNext.Enabled=false;
						HLPrev.Enabled=false;
					}
					else
					{
						// Example: for chapters c1, c2, c3, current c2 points Prev to c1 and Next
						// to c3. Current c1 disables Prev and points Next to c2; current c3
						// disables Next and points Prev to c2.
						for(int i=0;i<TempDT.Rows.Count;i++)
						{
							if(Cptid==TempDT.Rows[i]["Cptid"].ToString())
							{
								if (i==TempDT.Rows.Count-1)
								{
									hlNext.Enabled=false;
									strURL=string.Format(strURL,Srcid,Sbjid,TempDT.Rows[i-1]["Cptid"].ToString(), TKID);
									HLPrev.NavigateUrl=strURL;
								}
								else if (i==0)
								{
									HLPrev.Enabled=false;
									strURL=string.Format(strURL,Srcid,Sbjid,TempDT.Rows[i+1]["Cptid"].ToString(), TKID);
									hlNext.NavigateUrl=strURL;
								}
								else
								{   //上一章
									HLPrev.NavigateUrl=string.Format(strURL,Srcid,Sbjid,TempDT.Rows[i-1]["Cptid"].ToString(), TKID);
                                    //下一章
									hlNext.NavigateUrl=string.Format(strURL,Srcid,Sbjid,TempDT.Rows[i+1]["Cptid"].ToString(), TKID);
									break;
								}
							}
						}
					}
				}
				Session["Srcid"]=Srcid;
				Session["Sbjid"]=Sbjid;
				Session["Cptid"]=Cptid;
                Session["TKID"] = TKID.ToString();
				Session["Cptid"]=Cptid;
				Session["TypeID"]="1";				//如果是1表示练习状态,如果是-1表示考试状态
				Session["TKID"]=TKID.ToString();	//设置题库为当前练习的题库
				DataTable dt=db.CreateDataTable("SELECT [Chapter] FROM [Chapter] WHERE CptID="+Convert.ToInt32(Cptid), TKID);
				if (dt.Rows.Count>0)
				{
					lbTKName.Text=dt.Rows[0][0].ToString();
				}
				CreateAllTest(Convert.ToInt32(Cptid), TKID);
				// Recorded after the questions are built.
				Session["ReplyStartTime"]=DateTime.Now.ToString();
			}
		}

		#region Web 窗体设计器生成的代码
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: 该调用是 ASP.NET Web 窗体设计器所必需的。
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		/// 设计器支持所需的方法 - 不要使用代码编辑器修改
		/// 此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{    

		}
		#endregion

		#region CreateAllTest
		//根据不同的类型，建立不同的题
		private void CreateAllTest(int Cptid, int TKID)
		{
			// Walks every Style row of bank TKID. For each known Type it gives the row's Score to
			// MyCreateTest and asks it for this chapter's question table, then adds a heading and
			// the table only when the table has rows. The section number i, rendered by
			// GetChineseNum, advances only for shown sections or unknown types, so empty styles
			// leave no gaps in the numbering.
			Table MyTable=null;
			TableRow MyRow;
			TableCell MyCell;
			string strSql="SELECT * FROM Style";
			DataTable dt = db.CreateDataTable(strSql, TKID);
			string Style,Explain,Type,strNum ;	
			int StyleID;
			double Score;
			int i=1;
			foreach(DataRow MyDataRow in dt.Rows)
			{
				Style=MyDataRow["Style"].ToString();
				Explain=MyDataRow["Explain"].ToString();
				Type=MyDataRow["Type"].ToString();
				StyleID=Convert.ToInt32(MyDataRow["StyleID"].ToString());
				Score=Convert.ToDouble(MyDataRow["Score"].ToString());
				strNum=MyCreateTest.GetChineseNum(i);
				switch(Type) 
				{
					case "ATEST":
						MyCreateTest.ATEST_Score=Score;
						MyTable=MyCreateTest.CreateTrainATEST(Cptid,StyleID, Style, TKID);
						break;
					case "BTEST":
						MyCreateTest.BTEST_Score=Score;
						MyTable=MyCreateTest.CreateTrainBTEST(Cptid,StyleID, Style, TKID);
						break;
					case "A3TEST":
						MyCreateTest.A3TEST_Score=Score;
						MyTable=MyCreateTest.CreateTrainA3TEST(Cptid,StyleID, Style, TKID, false);
						break;
					case "XTEST":
						MyCreateTest.XTEST_Score=Score;
						MyTable=MyCreateTest.CreateTrainXTEST(Cptid,StyleID, Style, TKID);
						break;
					case "TKTEST":
						MyCreateTest.TKTEST_Score=Score;
						MyTable=MyCreateTest.CreateTrainTKTEST(Cptid,StyleID, Style, TKID);
						break;
					case "JDTEST":
						MyCreateTest.JDTEST_Score=Score;
						MyTable=MyCreateTest.CreateTrainJDTEST(Cptid,StyleID, Style, TKID);
						break;
					case "PDTEST":
						MyCreateTest.PDTEST_Score=Score;
						MyTable=MyCreateTest.CreateTrainPDTEST(Cptid,StyleID, Style, TKID);
						break;
					default:
						// An unknown type gets a heading and a red notice. MyTable is set to null
						// so the shared block below adds nothing.
						MyTable=null;
						i++;
						MyRow=new TableRow();
						MyCell=new TableCell();
						MyCell.VerticalAlign=VerticalAlign.Middle;
						MyCell.Text=strNum+"、"+Explain;
						MyCell.Font.Bold=true;
						MyCell.Font.Size=18;
						MyRow.Cells.Add(MyCell);
						tblAllTest.Rows.Add(MyRow);

						MyRow=new TableRow();
						MyCell=new TableCell();
						MyCell.VerticalAlign=VerticalAlign.Middle;
						MyCell.Text=string.Format("<span style='color: #FF0000;'>尚未有{0}此种题型的处理办法，请与作者联系</span>",Type);
						MyCell.Font.Bold=true;
						MyCell.Font.Size=18;
						MyRow.Cells.Add(MyCell);
						tblAllTest.Rows.Add(MyRow);
						break;
				}
				if (MyTable!=null && MyTable.Rows.Count>0)
				{
					i++;
					MyRow=new TableRow();
					MyCell=new TableCell();
					MyCell.VerticalAlign=VerticalAlign.Middle;
					MyCell.Text=strNum+"、"+Explain;
					MyCell.Attributes.Add("class", "tixing");
					MyRow.Cells.Add(MyCell);
					tblAllTest.Rows.Add(MyRow);

					MyRow=new TableRow();
					MyCell=new TableCell();
					MyCell.VerticalAlign=VerticalAlign.Middle;
					MyCell.Controls.Add((System.Web.UI.Control)MyTable);
					MyRow.Cells.Add(MyCell);
					tblAllTest.Rows.Add(MyRow);
				}
			}
			MyRow=new TableRow();
			MyCell=new TableCell();
			MyCell.VerticalAlign=VerticalAlign.Middle;
			MyCell.HorizontalAlign=HorizontalAlign.Center;

			// The closing row holds the submit button for the whole form.
			string strTemp="<br><input type='submit' style='cursor:hand; background:none; border:none;background-image:url(image/piye.gif);width:112px;height:27px; ' name='Submit' value='&nbsp;' />";
			MyCell.Text=strTemp;
			MyRow.Cells.Add(MyCell);
			tblAllTest.Rows.Add(MyRow);
		}
		#endregion


	}
}
