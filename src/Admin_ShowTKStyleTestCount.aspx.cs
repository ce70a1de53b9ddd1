/*
 * Builds an on-demand statistics table that counts questions per class, per question bank, per
 * subject and per question style, and shows the grand total. Clicking the button clears the old
 * rows and calls CreatePage, which walks four nested levels. Each outer level's cells share the
 * `<tr>` of its first child row, and their RowSpan values come from the rows the inner loops add.
 * For BTEST and A3TEST styles, GetStyleCount replaces the raw AllTest count with the number of
 * child items.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using EvviTro;

public partial class Admin_ShowTKStyleTestCount : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        #region 验证权限
        // Runs before anything else on every request, postbacks included.
        Admin_CheckLogin.CheckLogin(this);
        #endregion 
    
    }
    /// <summary>
    /// 根据题库编号，计算该题库的试题总数
    /// </summary>
    /// <param name="TKID"></param>
    /// <returns></returns>
    private int GetTKTestCount(int TKID)
    {
        int AllCount = 0;
        //计算所有类型的题
        string SQL = "SELECT TableName,COUNT(*) AS JS FROM AllTest GROUP BY TableName";
        DataTable dtT = db.CreateDataTable(SQL, TKID);
        foreach (DataRow dr in dtT.Rows)
        {
            string TableName=dr["TableName"].ToString().Trim();
            int JS = int.Parse(dr["JS"].ToString());
            //BTEST和A3TEST按其子题表计算题数
            if (TableName == "BTEST")
            {
                SQL = "SELECT COUNT(*) AS JS FROM [BTestItem]";
                DataTable dtB = db.CreateDataTable(SQL, TKID);
                JS = int.Parse(dtB.Rows[0][0].ToString());
            }
            else if (TableName == "A3TEST")
            {
                SQL = "SELECT COUNT(*) AS JS FROM [A3TestItem]";
                DataTable dtA3 = db.CreateDataTable(SQL, TKID);
                JS = int.Parse(dtA3.Rows[0][0].ToString());
            }
            AllCount = AllCount + JS;
        }
        return AllCount;
    }
    /// <summary>
    /// 获得当前题型的题目数量
    /// </summary>
    /// <param name="TKID"></param>
    /// <param name="sType"></param>
    /// <param name="Styleid"></param>
    /// <param name="Sbjid"></param>
    /// <returns></returns>
    private int GetStyleCount(int TKID, string sType,int Styleid,int Sbjid)
    {
        int AllCount = 0;
        if (sType == "BTEST")
        {
            // Joins each BTEST entry to its BTestItem rows and groups by parent, so each result
            // row is one parent's item count. Summing them gives all items. For example, parents
            // with 3 and 2 items give 5.
            string SQL = "SELECT count(B.BTestItemid) AS NUM FROM AllTest A INNER JOIN BTestItem B ON A.TableName='BTEST' AND A.TableID=B.BTestID WHERE A.Sbjid={0} AND A.Styleid={1} group by A.TableID";
            SQL = string.Format(SQL, Sbjid, Styleid);
            DataTable dtB = db.CreateDataTable(SQL, TKID);
            // An empty result leaves AllCount at 0. Any sType other than BTEST or A3TEST also
            // returns 0.
            if (dtB.Rows.Count > 0)
                foreach (DataRow dr in dtB.Rows)
                { AllCount = AllCount + int.Parse(dr["NUM"].ToString()); }
        }
        else if (sType == "A3TEST")
        {
            string SQL = "SELECT count(B.A3TestItemid) AS NUM FROM AllTest A INNER JOIN A3TestItem B ON A.TableName='A3TEST' AND A.TableID=B.A3TestID WHERE A.Sbjid={0} AND A.Styleid={1} group by A.TableID";
            SQL = string.Format(SQL, Sbjid, Styleid);
            DataTable dtA3 = db.CreateDataTable(SQL, TKID);
            if (dtA3.Rows.Count > 0)
                foreach (DataRow dr in dtA3.Rows)
                { AllCount = AllCount + int.Parse(dr["NUM"].ToString()); }
        }
        return AllCount;
    }

    /// <summary>
    /// 清除表格中前两行之后的所有行
    /// </summary>
    private void ClearTable()
    {
        // Only rows from index 2 onward are removed, so the first two rows stay. Removal runs from
        // the last index down, so earlier indexes never shift. For example, with 5 rows it removes
        // 4, then 3, then 2.
        if (tableTestCount.Rows.Count > 2)
        {
            int LastIndex = tableTestCount.Rows.Count - 1;
            for (int i = LastIndex; i > 1; i--)
            {
                HtmlTableRow tr = tableTestCount.Rows[i];
                tableTestCount.Rows.Remove(tr);
            }
        }
    }

    /// <summary>
    /// 生成页面统计表格
    /// </summary>
    private void CreatePage()
    {
        //清除二行之后的所有数据行
        ClearTable();

        // Classes and question banks are read through Userdb. Subjects and styles are read later
        // through db, with the bank's TKID passed in.
        string SQL = "SELECT TKClassID, Class FROM TKClass ORDER BY Sortid";
        DataTable dtTKClass = Userdb.CreateDataTable(SQL);
        // ClassSortid numbers the class labels from 1. AllTestCount collects the grand total
        // across every class.
        int ClassSortid = 1;
        int AllTestCount = 0;
        foreach (DataRow drClass in dtTKClass.Rows)
        {
            string TKClassID = drClass["TKClassID"].ToString();
            string Class = drClass["Class"].ToString();
            SQL = "SELECT TKID,TKName FROM TK WHERE TKClassID={0} ORDER BY SortID";
            SQL = string.Format(SQL, TKClassID);
            DataTable dtTK = Userdb.CreateDataTable(SQL);
            // RowSpanClass is set once per class and is not reset per bank, so it ends up as the
            // number of rows under the whole class.
            int RowSpanClass = 0;//Class分类的TR行数
            int ClassCount = 0;//该分类下的题目总数量
            int TKSortid = 1;
            int RowSpanSbj = 0;//科目的TR行数
            int RowSpanTK = 0;//TK行数
            // The class row enters the table only when its first style row is added, because that
            // row is this same object.
            HtmlTableRow trTKClass = new HtmlTableRow();
            HtmlTableCell tcTKClass = new HtmlTableCell();
            tcTKClass.Attributes.Add("class", "forumrow");
            tcTKClass.Align = "center";
            trTKClass.Cells.Add(tcTKClass);


            foreach (DataRow drTK in dtTK.Rows)
            {
                // The bank's span restarts for every bank, while the class span keeps growing.
                RowSpanTK = 0;
                HtmlTableRow trTK;
                // The first bank shares the class row, so the class cell and the bank cell render
                // side by side in one `<tr>`.
                if (TKSortid == 1)
                {   //如果是首行，则用trTKClass
                    trTK = trTKClass;
                }
                else
                {//如果是第2行，则另起创建新行
                    trTK = new HtmlTableRow();
                }
                int TKID = int.Parse(drTK["TKID"].ToString());
                string TKName = drTK["TKName"].ToString();
                int TKCount = 0;
                HtmlTableCell tcTK = new HtmlTableCell();
                tcTK.Attributes.Add("class", "forumrow");
                trTK.Cells.Add(tcTK);
                
                HtmlTableCell tcTKCount = new HtmlTableCell();
                tcTKCount.Attributes.Add("class", "forumrow");
                trTK.Cells.Add(tcTKCount);


                SQL = "SELECT Sbjid,Subject FROM Subject ORDER BY Sortid";
                DataTable dtSbj = db.CreateDataTable(SQL,TKID);
                int SbjSortid = 1;
                foreach (DataRow drSbj in dtSbj.Rows)
                {
                    RowSpanSbj = 0;
                    int SbjCount = 0;//该科目试题数量
                    HtmlTableRow tr;
                    // Uses the same chaining one level down: the first subject of a bank reuses
                    // the bank's row.
                    if (SbjSortid == 1)
                    {   //如果是首行，则用trTK
                        tr = trTK;
                    }
                    else
                    {//如果是第2行，则另起创建新行
                        tr = new HtmlTableRow();
                    }
                    HtmlTableCell td = new HtmlTableCell();
                    HtmlTableCell tdSbjCount = new HtmlTableCell();
                    td.Attributes.Add("class", "forumrow");
                    tr.Cells.Add(td);
                    tdSbjCount.Attributes.Add("class", "forumrow");
                    tr.Cells.Add(tdSbjCount);
                    int Sbjid = int.Parse(drSbj["Sbjid"].ToString());
                    string Subject = drSbj["Subject"].ToString();
                    int StyleSortid = 1;
                    // Counts AllTest rows per style for this subject only. A style with no
                    // questions in the subject produces no row.
                    SQL = "SELECT A.StyleID,Style,COUNT(B.AllTestid) AS Num,Type FROM Style A INNER JOIN AllTest B ON B.StyleID=A.StyleID WHERE B.Sbjid={0} GROUP BY B.StyleID";
                    SQL = string.Format(SQL, Sbjid);
                    DataTable dtStyle = db.CreateDataTable(SQL, TKID);
                    if (dtStyle.Rows.Count > 0)
                        foreach (DataRow drStyle in dtStyle.Rows)
                        {
                            HtmlTableRow trStyle;
                            // The first style reuses the subject row, which may in turn be the
                            // bank row and the class row, so every outer cell lands in that first
                            // row.
                            if (StyleSortid == 1)
                            {   //如果是首行，则用tr
                                trStyle = tr;
                            }
                            else
                            {//如果是第2行，则另起创建新行
                                trStyle = new HtmlTableRow();
                            }

                            HtmlTableCell tdStyle = new HtmlTableCell();
                            HtmlTableCell tdStyleNum = new HtmlTableCell();
                            tdStyle.Attributes.Add("class", "forumrow");
                            trStyle.Cells.Add(tdStyle);
                            tdStyleNum.Attributes.Add("class", "forumrow");
                            trStyle.Cells.Add(tdStyleNum);


                            int StyleNum = int.Parse(drStyle["Num"].ToString());
                            int StyleID = int.Parse(drStyle["StyleID"].ToString());
                            string StyleType = drStyle["Type"].ToString();
                            // For these two types, the number of parent records is replaced by the
                            // number of child items, through GetStyleCount.
                            if ((StyleType == "BTEST") || (StyleType == "A3TEST"))//如果题型是：‘阶段测试’或是‘A3/A4题’，则统计其包含的题数量。
                                StyleNum = GetStyleCount(TKID, StyleType, StyleID, Sbjid);
                            tdStyle.InnerText = StyleSortid + "." + drStyle["Style"].ToString() + " (" + StyleNum + "题)";
                            tdStyleNum.InnerText = StyleNum.ToString();


                            // Each style row is added as soon as it is built, so rows appear in
                            // class, bank, subject and style order.
                            tableTestCount.Rows.Add(trStyle);
                            // The same StyleNum feeds all four totals, so each total equals the
                            // sum of the style rows under it.
                            SbjCount = SbjCount + StyleNum;
                            TKCount = TKCount + StyleNum;
                            ClassCount = ClassCount + StyleNum;
                            AllTestCount = AllTestCount + StyleNum;
                            RowSpanSbj++;
                            RowSpanTK++;
                            RowSpanClass++;
                            StyleSortid++;
                        }
                    else
                    {
                        // A subject with no styles still gets two empty cells and counts as one
                        // row, which keeps the columns aligned and the spans at least 1.
                        HtmlTableCell tdStyle = new HtmlTableCell();
                        HtmlTableCell tdStyleNum = new HtmlTableCell();
                        tdStyle.Attributes.Add("class", "forumrow");
                        tr.Cells.Add(tdStyle);
                        tdStyleNum.Attributes.Add("class", "forumrow");
                        tr.Cells.Add(tdStyleNum);
                        tableTestCount.Rows.Add(tr);
                        RowSpanSbj++;
                        RowSpanTK++;
                        RowSpanClass++;
                    }
                    // Spans and totals are written after the style loop, once the counts are
                    // known. For example, 3 styles give this subject RowSpan 3. A following
                    // subject with no styles adds 1, so the bank spans 4.
                    td.InnerText = SbjSortid + "." + Subject + " (" + SbjCount + "题)";
                    td.RowSpan = RowSpanSbj;
                    tdSbjCount.InnerText = SbjCount.ToString();
                    tdSbjCount.RowSpan = RowSpanSbj;
                    SbjSortid++;
                }
                // The bank's number and total are filled in after all of its subjects have been
                // counted.
                tcTK.InnerText = TKSortid + "." + TKName;
                tcTK.RowSpan = RowSpanTK;
                tcTKCount.InnerText = TKCount.ToString().Trim();
                tcTKCount.RowSpan = RowSpanTK;
                TKSortid++;
            }
            // The class label shows its number, name and question total. Its RowSpan covers every
            // row produced by all of its banks.
            tcTKClass.InnerText = ClassSortid + "." + Class + " (" +ClassCount + "题)" ;
            tcTKClass.RowSpan = RowSpanClass;
            ClassSortid++;
        }
        lblAllTestCount.Text= "所有题库的试题总量为："+ AllTestCount.ToString() + "题";
    }

    /// <summary>
    /// The table is built only here. Page_Load does nothing beyond the login check.
    /// </summary>
    protected void btnOK_Click(object sender, EventArgs e)
    {
        CreatePage();
    }
}
