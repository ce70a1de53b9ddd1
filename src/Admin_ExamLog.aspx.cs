/*
 * Adds or edits one exam paper. On first load, Page_Load stores Action and ExamLogID in ViewState
 * and then either fills the form from the ExamLog row or seeds defaults. btnOK_Click reads those
 * ViewState values back, validates the form and rejects a name that another exam already uses. It
 * then either updates the row, or creates the per-exam database file and inserts a new row, before
 * returning to the manage page. The save path depends on Page_Load having run its first-load
 * branch.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

/// <summary>
/// 统一命题：添加、修改试卷（Admin_ExamLog_Manage 中 Action=add / Action=modi&amp;ExamLogID= 链接的页面）
/// 添加时按 ExamLogdb.CreateExamLogTest 建立试卷数据库 ExamMaindb\ExamLogTest_{ExamLogID}.db
/// </summary>
public partial class Admin_ExamLog : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        // This must come first: with no logged-in user it ends the response before any
        // query-string handling.
        Admin_CheckLogin.CheckLogin(this);
        if (!IsPostBack)
        {
            string Action = "add";
            if (Request.QueryString["Action"] != null)
            {
                // The value is lower-cased and trimmed so that "Modi" or " MODI " also selects
                // edit mode; any other value falls through to the add branch.
                Action = Request.QueryString["Action"].ToLower().Trim();
            }
            ViewState["Action"] = Action;
            if (Request.QueryString["GoUrl"] != null)
            {
                ViewState["GoUrl"] = Request.QueryString["GoUrl"].ToString().Trim();
            }

            if (Action == "modi")
            {
                int ExamLogID;
                if (Request.QueryString["ExamLogID"] == null || !int.TryParse(Request.QueryString["ExamLogID"].ToString(), out ExamLogID))
                {
                    EvviTro.prg.WriteMSG(this.Page, "必须要有ExamLogID参数！");
                    Response.End();
                    return;
                }
                ViewState["ExamLogID"] = ExamLogID;
                lblCaption.Text = "修改试卷";
                ShowExamLog(ExamLogID);
            }
            else
            {
                lblCaption.Text = "添加试卷";
                DateTime StartTime = DateTime.Now;
                txbExamStartTime.Text = StartTime.ToString("yyyy-MM-dd HH:mm:ss");
                // New exams default to a window that opens now and closes seven days later, with a
                // 60-minute duration.
                txbExamEndTime.Text = StartTime.AddDays(7).ToString("yyyy-MM-dd HH:mm:ss");
                txbExamMinutes.Text = "60";
            }
        }
    }

    private void ShowExamLog(int ExamLogID)
    {
        string sql = "SELECT ExamName,ExamStartTime,ExamEndTime,ExamMinutes,IsOpenScore,IsConfuse,IsViewDetailTest,IsExamLimitIP,ExamLimitIP,ReadMe FROM ExamLog WHERE ExamLogID={0}";
        sql = string.Format(sql, ExamLogID);
        DataTable dt = EvviTro.Userdb.CreateDataTable(sql);
        if (dt.Rows.Count == 0)
        {
            EvviTro.prg.WriteMSG(this.Page, string.Format("没有找到试题编号为{0}的试卷，可能已经被删除，请检查！", ExamLogID));
            Response.End();
            return;
        }
        DataRow dr = dt.Rows[0];
        txbExamName.Text = dr["ExamName"].ToString();
        txbExamStartTime.Text = dr["ExamStartTime"].ToString();
        txbExamEndTime.Text = dr["ExamEndTime"].ToString();
        txbExamMinutes.Text = dr["ExamMinutes"].ToString();
        // Flags are stored as text and compared case-insensitively to TRUE, and GetBool writes the
        // same upper-case form back.
        cbIsOpenScore.Checked = dr["IsOpenScore"].ToString().ToUpper() == "TRUE";
        cbIsConfuse.Checked = dr["IsConfuse"].ToString().ToUpper() == "TRUE";
        cbIsViewDetailTest.Checked = dr["IsViewDetailTest"].ToString().ToUpper() == "TRUE";
        cbIsExamLimitIP.Checked = dr["IsExamLimitIP"].ToString().ToUpper() == "TRUE";
        txbExamLimitIP.Text = dr["ExamLimitIP"].ToString();
        txbReadMe.Text = dr["ReadMe"].ToString();
    }

    private static string GetBool(bool b)
    {
        return b ? "TRUE" : "FALSE";
    }

    protected void btnOK_Click(object sender, EventArgs e)
    {
        string ExamName = txbExamName.Text.Trim();
        if (EvviTro.prg.IsEmptyValue(this.Page, ExamName, "请输入试卷名称！"))
        {
            return;
        }
        DateTime StartTime, EndTime;
        if (!DateTime.TryParse(txbExamStartTime.Text.Trim(), out StartTime))
        {
            EvviTro.prg.ShowMSG(this.Page, "请正确填写考试开始时间！");
            return;
        }
        if (!DateTime.TryParse(txbExamEndTime.Text.Trim(), out EndTime))
        {
            EvviTro.prg.ShowMSG(this.Page, "请正确填写考试结束时间！");
            return;
        }
        // Equal times are rejected too, so the exam window must have a positive length.
        if (EndTime <= StartTime)
        {
            EvviTro.prg.ShowMSG(this.Page, "考试结束时间必须晚于开始时间！");
            return;
        }
        int ExamMinutes;
        // Non-numeric text, zero and negative values are all refused.
        if (!int.TryParse(txbExamMinutes.Text.Trim(), out ExamMinutes) || ExamMinutes <= 0)
        {
            EvviTro.prg.ShowMSG(this.Page, "请正确填写考试时长（分钟）！");
            return;
        }
        string ExamLimitIP = txbExamLimitIP.Text.Trim();

        // In add mode ExamLogID is -1 so the duplicate-name query can share its ExamLogID<>{1}
        // clause. In edit mode that clause keeps the exam from matching its own row.
        bool IsModi = ViewState["Action"].ToString() == "modi";
        int ExamLogID = IsModi ? int.Parse(ViewState["ExamLogID"].ToString()) : -1;

        //试卷名称不能重复（复制试卷时亦按此生成新名称）
        string sql = string.Format("SELECT ExamLogID FROM ExamLog WHERE ExamName='{0}' AND ExamLogID<>{1}", ExamName.Replace("'", "''"), ExamLogID);
        if (EvviTro.Userdb.CreateDataTable(sql).Rows.Count > 0)
        {
            EvviTro.prg.ShowMSG(this.Page, "试卷名称已存在，请换一个名称！");
            return;
        }

        // Whatever format TryParse accepted from the user, times are saved in one fixed text form.
        string sStartTime = StartTime.ToString("yyyy-MM-dd HH:mm:ss");
        string sEndTime = EndTime.ToString("yyyy-MM-dd HH:mm:ss");
        if (IsModi)
        {
            sql = "UPDATE ExamLog SET ExamName='{0}',ExamStartTime='{1}',ExamEndTime='{2}',ExamMinutes={3},IsOpenScore='{4}',IsConfuse='{5}',IsViewDetailTest='{6}',IsExamLimitIP='{7}',ExamLimitIP='{8}',ReadMe='{9}' WHERE ExamLogID={10}";
            // Each free-text value has its single quotes doubled, so a name like Tom's Quiz stays
            // inside its SQL string literal.
            sql = string.Format(sql, ExamName.Replace("'", "''"), sStartTime, sEndTime, ExamMinutes,
                GetBool(cbIsOpenScore.Checked), GetBool(cbIsConfuse.Checked), GetBool(cbIsViewDetailTest.Checked),
                GetBool(cbIsExamLimitIP.Checked), ExamLimitIP.Replace("'", "''"), txbReadMe.Text.Replace("'", "''"), ExamLogID);
            EvviTro.Userdb.ExecuteSQL(sql);
            EvviTro.prg.AddOperateLog(this.Page, "修改试卷，试卷ID：" + ExamLogID.ToString(), sql);
        }
        else
        {
            // The new ID is the current maximum plus one; for example, a maximum of 41 gives 42
            // and the file ExamLogTest_42.db. It is computed first so that the file name and the
            // row agree.
            ExamLogID = EvviTro.Userdb.GetMaxID("ExamLog", "ExamLogID") + 1;
            string TKFileName = string.Format("ExamLogTest_{0}.db", ExamLogID);
            //建立试卷数据库
            ExamLogdb.CreateExamLogTest(Server.MapPath("ExamMaindb\\" + TKFileName));

            // A new exam starts with TestNum and Score at 0 and IsExamEnd set to FALSE. AddUserID
            // comes from the session UserID that CheckLogin required.
            sql = "INSERT INTO ExamLog (ExamLogID,TKFileName,ExamName,TestNum,Score,ExamStartTime,ExamEndTime,ExamMinutes,IsExamEnd,AddUserID,AddTime,ReadMe,IsOpenScore,IsConfuse,IsViewDetailTest,IsExamLimitIP,ExamLimitIP) "
                + "VALUES ({0},'{1}','{2}',0,0,'{3}','{4}',{5},'FALSE',{6},'{7}','{8}','{9}','{10}','{11}','{12}','{13}')";
            sql = string.Format(sql, ExamLogID, TKFileName, ExamName.Replace("'", "''"), sStartTime, sEndTime, ExamMinutes,
                int.Parse(Session["UserID"].ToString()), DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), txbReadMe.Text.Replace("'", "''"),
                GetBool(cbIsOpenScore.Checked), GetBool(cbIsConfuse.Checked), GetBool(cbIsViewDetailTest.Checked),
                GetBool(cbIsExamLimitIP.Checked), ExamLimitIP.Replace("'", "''"));
            EvviTro.Userdb.ExecuteSQL(sql);
            EvviTro.prg.AddOperateLog(this.Page, "添加试卷，试卷ID：" + ExamLogID.ToString(), sql);
        }
        Response.Redirect("Admin_ExamLog_Manage.aspx");
    }

    protected void btnBack_Click(object sender, EventArgs e)
    {
        Response.Redirect("Admin_ExamLog_Manage.aspx");
    }
}
