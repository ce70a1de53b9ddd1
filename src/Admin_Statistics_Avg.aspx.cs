/*
 * Reports average exam scores for each office and user category over a date range, as an HTML
 * table that can also be downloaded as tab-separated text or an Excel file. Page_Load checks the
 * login on every request and fills the office and category lists on the first one. btnSearch_Click
 * expands the "all" choices into every office and category and calls CreatePage once for each
 * pair. CreatePage runs one AVG query and adds a row only when data exists. Both export handlers
 * rerun the search first, because rows added in code are not kept across postbacks, and then read
 * the cells back out of tblUser.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.IO;
using System.Text;
using EvviTro;

using Genersoft.Platform.Application.SmartExcel;

public partial class Admin_Statistics_Avg : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        Admin_CheckLogin.CheckLogin(this);
        if (!IsPostBack)
        {
            AddOffice();
            AddUserKind();
        }
    }
    //加载科室
    private void AddOffice()
    {
        ddlOffice.Items.Clear();

        string sSelect = "";
        // Power "4" sees only the office on its own TestUser row and gets no "all" item; every
        // other user gets "all" with value 0, followed by every office in SortID order.
        string sUserPower = Session["UserPower"].ToString().Trim();
        string sUserID = Session["UserID"].ToString().Trim();
        if (sUserPower == "4")//机构管理员
        {
            sSelect = "select * from Office A inner join TestUser B on A.OfficeID=B.OfficeID where UserID=" + sUserID + " order by SortID";
        }
        else
        {
            ddlOffice.Items.Add(new ListItem("全部科室", "0"));
            sSelect = " SELECT * FROM Office order by SortID";
        }

        DataTable TableTemp = Userdb.CreateDataTable(sSelect);
        if (TableTemp.Rows.Count > 0)
        {
            string sCaption = "", svValue = "";
            foreach (DataRow oDr in TableTemp.Rows)
            {
                sCaption = oDr["Office"].ToString();
                svValue = oDr["OfficeID"].ToString();
                ddlOffice.Items.Add(new ListItem(sCaption, svValue));
            }
        }
    }
    //加载用户类别及单位
    private void AddUserKind()
    {
        ddlUserKind.Items.Clear();

        string sSelect = "";
        string sUserPower = Session["UserPower"].ToString().Trim();
        string sUserID = Session["UserID"].ToString().Trim();
        if (sUserPower == "4")//机构管理员
        {
            // Same split as AddOffice, applied to the user category list.
            sSelect = "select * from UserKind A inner join TestUser B on A.UserKindID=B.UserKindID where UserID=" + sUserID + " order by SortID";
        }
        else
        {
            ddlUserKind.Items.Add(new ListItem("全部用户类别或单位", "0"));       
            sSelect = " SELECT * FROM UserKind order by SortID";
        }

        DataTable TableTemp = Userdb.CreateDataTable(sSelect);
        if (TableTemp.Rows.Count > 0)
        {
            string sCaption = "", svValue = "";
            foreach (DataRow oDr in TableTemp.Rows)
            {
                sCaption = oDr["UserKind"].ToString();
                svValue = oDr["UserKindID"].ToString();
                ddlUserKind.Items.Add(new ListItem(sCaption, svValue));
            }
        }
    }
    //检测数据是否完整
    private bool CheckData()
    {
        // A "-1" office fails without any message.
        if (ddlOffice.SelectedValue == "-1")
        {
            return false;
        }
        else if (tbxStartTime.Text.Trim() == "" || tbxEndTime.Text.Trim() == "")
        {
            prg.ShowMSG(this, "请设置日期");
            return false;
        }
        else//是否可以完了
        {
            // Both dates must parse; an invalid one returns false without a message, so the search
            // adds nothing.
            try
            {
                DateTime.Parse(tbxStartTime.Text.Trim());
                DateTime.Parse(tbxEndTime.Text.Trim());
                return true;
            }
            catch(Exception)
            {
                return false;
            }
        }
    }    
    private void CreatePage(int OfficeID, string sOffice,int UserKindID,string sUserKind,ref int iNum)
    {
        //如果是笔试来，则是计算科室的平均成绩
        int iExaminationStyle = int.Parse(rdBtnlExam.SelectedValue);
        DateTime dStartTime = DateTime.Parse(tbxStartTime.Text.Trim());
        DateTime dEndTime = DateTime.Parse(tbxEndTime.Text.Trim());
        // The start is cut to midnight and the end moved forward one day, so with date-only input
        // the whole end day falls inside the half-open range from start up to end.
        dStartTime = dStartTime.Date;
        dEndTime = dEndTime.AddDays(1);        
        string sSelect = "";
        //计算该科室开始考试到结束考试的平均分,笔试
        if (iExaminationStyle == 1)
        {
            // Only replies with a non-empty ReplyStartTime are averaged.
            sSelect = "select avg(B.UserScore) as avgScore from Testuser A inner join ExamReplyLog B on A.UserID=B.UserID and B.ReplyStartTime <> '' inner join ExamLog C on B.ExamLogID=C.ExamLogID ";
        }
        else if (iExaminationStyle == 2)
        {
            //机考
            sSelect = "select avg(B.UserScore) as avgScore from Testuser A inner join RandExamReplyLog B on A.UserID=B.UserID and B.ReplyStartTime <> '' inner join RandExamLog C on B.RandExamLogID=C.RandExamLogID ";
        }

        sSelect += " where B.ReplyStartTime >= '" + prg.DateTimeToStr(dStartTime) + "' and B.ReplyStartTime < '" + prg.DateTimeToStr(dEndTime) + "'";

        // The office and category filters apply together, and only for a positive office ID;
        // otherwise the average covers all users.
        if (OfficeID > 0)
        {
            sSelect += string.Format(" and A.OfficeID={0} and A.UserKindId={1}", OfficeID,UserKindID);
        }

        DataTable UserTable = Userdb.CreateDataTable(sSelect);
        // AVG over no matching rows still returns one row holding NULL, which ToString turns into
        // "". Empty combinations therefore add no table row and leave iNum unchanged.
        if (UserTable.Rows.Count <= 0) { return; }
        string avgScore = UserTable.Rows[0]["avgScore"].ToString();
        if (avgScore == "") { return; }
        
        HtmlTableRow oRow = new HtmlTableRow();
        HtmlTableCell oCell = new HtmlTableCell();
        HtmlTableCell oCell1 = new HtmlTableCell();
        HtmlTableCell oCell2 = new HtmlTableCell();
        HtmlTableCell oCell3 = new HtmlTableCell();
        HtmlTableCell oCell4 = new HtmlTableCell();
        oCell.Attributes.Add("class", "forumrow");
        oCell1.Attributes.Add("class", "forumrow"); 
        oCell2.Attributes.Add("class", "forumrow"); 
        oCell3.Attributes.Add("class", "forumrow");
        oCell4.Attributes.Add("class", "forumrow"); 

        oCell.Align = "center";
        oCell1.Align = "center";
        oCell2.Align = "center";
        oCell3.Align = "center";
        oCell4.Align = "center";

        oCell.InnerHtml = iNum.ToString(); 
        oCell1.InnerHtml = sOffice;
        oCell2.InnerHtml = sUserKind;
        // The period cell shows the exclusive upper bound, one day after the entered end date.
        oCell3.InnerHtml =prg.DateTimeToStr(dStartTime)+" 至 "+prg.DateTimeToStr(dEndTime);
        oCell4.InnerHtml = avgScore;

        oRow.Cells.Add(oCell);
        oRow.Cells.Add(oCell1);
        oRow.Cells.Add(oCell2);
        oRow.Cells.Add(oCell3);
        oRow.Cells.Add(oCell4);

        tblUser.Rows.Add(oRow);
        // iNum is passed by ref, so row numbers stay consecutive across every call made by
        // btnSearch_Click.
        iNum++;
    }
    protected void btnSearch_Click(object sender, EventArgs e)
    {
        if (CheckData())
        {
            int iOfficeID = int.Parse(ddlOffice.SelectedValue);
            string sOfficeName = ddlOffice.SelectedItem.Text.Trim();

            int iUserKindID = int.Parse(ddlUserKind.SelectedValue);
            string sUserKindName = ddlUserKind.SelectedItem.Text.Trim();
            
            //页面序号
            int iPageNum = 1;
            string sSelect = "";
            // Office 0 ("all") reports every office row; otherwise only the chosen office is
            // reported.
            if (iOfficeID > 0)
            {
                sSelect = string.Format("select * from Office where OfficeID={0}", iOfficeID);
            }
            else
            {
                sSelect = "select * from Office";
            }
            DataTable OfficeTable = Userdb.CreateDataTable(sSelect);
            for (int i = 0; i < OfficeTable.Rows.Count; i++)
            {
                iOfficeID = int.Parse(OfficeTable.Rows[i]["OfficeID"].ToString());
                sOfficeName = OfficeTable.Rows[i]["Office"].ToString();
                if (iUserKindID > 0)//启用指定的用户类别
                {
                    CreatePage(iOfficeID, sOfficeName, iUserKindID,sUserKindName, ref iPageNum);
                }
                else//如果全部
                {
                    DataTable UserKindTable = Userdb.CreateDataTable("select * from UserKind");
                    foreach (DataRow oDr in UserKindTable.Rows)
                    {
                        iUserKindID = int.Parse(oDr["UserKindID"].ToString());
                        sUserKindName = oDr["UserKind"].ToString();
                        CreatePage(iOfficeID, sOfficeName, iUserKindID, sUserKindName, ref iPageNum);
                        // iUserKindID also serves as the "all categories" flag tested above.
                        // Resetting it to 0 makes the next office loop over every category again
                        // instead of reusing the last one.
                        iUserKindID = 0;//恢复原值
                    }
                }
               
            }
            // The export buttons appear only after a search that passed CheckData.
            tabbtn.Visible = true;
        }
    }
    //输出Txt
    protected void btnexpr_Click(object sender, EventArgs e)
    {
        // Rows added in code are not kept across postbacks, so the search reruns to rebuild
        // tblUser before it is read; if CheckData fails, the file holds only the heading line.
        btnSearch_Click(this, EventArgs.Empty);
       
        //列头
        string sText = "编号\t\t科室\t\t用户类别或单位\t\t时间\t\t\t\t\t平均分\r\n";
        string sText1 = sText;
        // Starts at index 2, so the first two rows of tblUser are skipped; each cell is followed
        // by two tabs and each row by CRLF.
        for (int i = 2; i < tblUser.Rows.Count; i++)
        {
            HtmlTableCellCollection oTableCellCol = tblUser.Rows[i].Cells;
            for (int j = 0; j < tblUser.Rows[i].Cells.Count; j++)
            {
                sText1 += oTableCellCol[j].InnerText + "\t\t";
            }
            sText1 += "\r\n";
        }

        Response.Clear();
        Response.Buffer = true;
        Response.Charset = "utf-8";
        Response.AppendHeader("Content-Disposition", "attachment;filename=Statistics_Avg.txt");
        Response.ContentEncoding = Encoding.UTF8;
        Response.ContentType = "application/text";
        Response.Output.Write(sText1);
        Response.Flush();
        // Response.End stops the page, so no page markup is appended to the downloaded text.
        Response.End();
    }
    //输出Excel
    protected void btnExcel_Click(object sender, EventArgs e)
    {
        // Reruns the search for the same reason as the text export, so tblUser has rows to copy.
        btnSearch_Click(this, EventArgs.Empty);
        
        SmartExcel m = new SmartExcel();
        string FileName = "Statistics_Avg.xls";
        FileName = Server.MapPath(FileName);
        // The workbook is written to a fixed file name beside the page before it is downloaded.
        m.CreateFile(FileName);

        m.PrintGridLines = false;
        MarginTypes TopM = MarginTypes.TopMargin;
        MarginTypes LeftM = MarginTypes.LeftMargin;
        MarginTypes RightM = MarginTypes.RightMargin;
        MarginTypes BottomM = MarginTypes.BottomMargin;
        double dbMarge = 1.5;
        m.SetMargin(TopM, dbMarge);
        m.SetMargin(LeftM, dbMarge);
        m.SetMargin(RightM, dbMarge);
        m.SetMargin(BottomM, dbMarge);

        ValueTypes ValueType1 = ValueTypes.String;
        CellFont CellFont1 = CellFont.Font1;
        CellAlignment CellAlignment1 = CellAlignment.Left;
        CellHiddenLocked CellHiddenLocked1 = CellHiddenLocked.Normal;
        // Row 1 holds the headings in columns 1 to 5; data rows start at row 2, and table cell j
        // goes to column j+1.
        int iRow = 1, iCol = 0;
        m.WriteValue(ValueType1, CellFont1, CellAlignment1, CellHiddenLocked1, iRow, 1, "编号", iCol);
        m.WriteValue(ValueType1, CellFont1, CellAlignment1, CellHiddenLocked1, iRow, 2, "科室", iCol);
        m.WriteValue(ValueType1, CellFont1, CellAlignment1, CellHiddenLocked1, iRow, 3, "用户类别或单位", iCol);
        m.WriteValue(ValueType1, CellFont1, CellAlignment1, CellHiddenLocked1, iRow, 4, "时间", iCol);
        m.WriteValue(ValueType1, CellFont1, CellAlignment1, CellHiddenLocked1, iRow, 5, "平均分", iCol);

        // As in the text export, the first two table rows are skipped.
        for (int i = 2; i < tblUser.Rows.Count; i++)
        {
            iRow++;
            HtmlTableCellCollection oTableCellCol = tblUser.Rows[i].Cells;
            for (int j = 0; j < tblUser.Rows[i].Cells.Count; j++)
            {
                m.WriteValue(ValueType1, CellFont1, CellAlignment1, CellHiddenLocked1, iRow,j+1,
                    oTableCellCol[j].InnerText, iCol);
            }
        }
       
        m.CloseFile();

        //自动输出
        if (File.Exists(FileName))
        {
            prg.FileDownloadAndDelete(FileName);
            File.SetAttributes(FileName, FileAttributes.Normal);
            File.Delete(FileName);
        }
    }
}
