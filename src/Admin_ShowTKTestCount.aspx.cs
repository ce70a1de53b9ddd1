/*
 * Builds, on each click of btnOK, a table of every TKClass with its banks and their question
 * counts, and puts a grand total in lblAllTestCount. CreatePage first calls ClearTable, then walks
 * classes and banks. It asks GetTKTestCount for a bank's count only when
 * EvviTro.prg.IsExist_TKFile reports the bank present; otherwise the count is 0. Each class gets
 * one cell spanning all its bank rows.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public partial class Admin_ShowTKTestCount : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        Admin_CheckLogin.CheckLogin(this);
    }
    /// <summary>
    /// Sums the per-TableName counts from AllTest, but a BTEST or A3TEST group is replaced by the
    /// total row count of BTestItem or A3TestItem. For example, a BTEST group of 10 and another
    /// group of 5, with 40 BTestItem rows, give 45. TKID is passed along with every
    /// EvviTro.db.CreateDataTable call.
    /// </summary>
    private int GetTKTestCount(int TKID)
    {
        int iAll = 0;

        string sql = "SELECT TableName,COUNT(*) AS JS FROM AllTest GROUP BY TableName";
        DataTable dt = EvviTro.db.CreateDataTable(sql, TKID);
        foreach (DataRow r in dt.Rows)
        {
            string s = r["TableName"].ToString().Trim();
            int n = int.Parse(r["JS"].ToString());
            if (s == "BTEST")
            {
                sql = "SELECT COUNT(*) AS JS FROM [BTestItem]";
                System.Data.DataTable dt1 = EvviTro.db.CreateDataTable(sql, TKID);
                n = int.Parse(dt1.Rows[0][0].ToString());
            }
            else if (s == "A3TEST")
            {
                sql = "SELECT COUNT(*) AS JS FROM [A3TestItem]";
                System.Data.DataTable dt1 = EvviTro.db.CreateDataTable(sql, TKID);
                n = int.Parse(dt1.Rows[0][0].ToString());
            }
            iAll += n;
        }

        return iAll;
    }

    private void ClearTable()
    {
        if (tableTestCount.Rows.Count > 2)
        {
            int iCount = tableTestCount.Rows.Count - 1;
            // Walks from the last row down to index 2 so removals don't shift rows not yet
            // visited; rows 0 and 1 stay. With 5 rows, indexes 4, 3 and 2 are removed.
            for (int i = iCount; i > 1; i--)
            {
                HtmlTableRow v = ((HtmlTableRow)(tableTestCount.Rows[i]));
                tableTestCount.Rows.Remove(v);
            }
        }
    }

    private void CreatePage()
    {
        this.ClearTable();

        string sql = "SELECT TKClassID, Class FROM TKClass ORDER BY Sortid";
        DataTable dtTKClass = EvviTro.Userdb.CreateDataTable(sql);
        int iCount = 1; //表格的第一级序列号
        int iAll = 0;
        foreach (DataRow r in dtTKClass.Rows)
        {
            string sTKClassID, sTKClass;
            sTKClassID = r["TKClassID"].ToString();
            sTKClass = r["Class"].ToString();

            //创建该题库的所有题
            sql = "SELECT TKID,TKName FROM TK WHERE TKClassID={0} ORDER BY SortID";
            sql = string.Format(sql, sTKClassID);
            DataTable dt = EvviTro.Userdb.CreateDataTable(sql);
            var iRowCount = 0;  //题库下的题数
            int i = 0;
            int iTKAll = 0;
            // hr is the class's first row and hc its class cell. The first bank fills the rest of
            // hr, so a class with 3 banks yields one row of class, name and count cells, then two
            // rows of name and count only.
            HtmlTableRow hr = new HtmlTableRow();
            HtmlTableCell hc = new HtmlTableCell();
            hc.Attributes.Add("class", "forumrow");
            hc.Align = "center";
            hr.Cells.Add(hc);
            foreach (DataRow row in dt.Rows)
            {
                HtmlTableRow hTKRow;
                //第一行由 hr 填写
                if ((++i) == 1)
                {
                    hTKRow = hr;
                }
                else
                {
                    hTKRow = new HtmlTableRow();
                }
                //线获得TKID及TK名称
                int iTKID = int.Parse(row["TKID"].ToString());
                string sTKName = row["TKName"].ToString();
                int n;
                //判断该题库存在
                if (EvviTro.prg.IsExist_TKFile(iTKID))
                {
                    n = GetTKTestCount(iTKID);
                }
                else
                {
                    n = 0;
                }
                HtmlTableCell hcTKName = new HtmlTableCell();
                HtmlTableCell hcCount = new HtmlTableCell();
                hcTKName.Attributes.Add("class", "forumrow");
                hcCount.Attributes.Add("class", "forumrow");
                hcTKName.InnerText = i.ToString() + "." + sTKName;
                hTKRow.Cells.Add(hcTKName);
                hcCount.InnerText = n.ToString().Trim() + "题";
                hTKRow.Cells.Add(hcCount);

                this.tableTestCount.Rows.Add(hTKRow);
                iRowCount++;
                iTKAll += n;
                iAll += n;
            }
            // Set after the loop, once iTKAll and iRowCount are final. A class with no banks adds
            // no row at all, yet still uses up a number in iCount.
            hc.InnerText = string.Format("{0}.{1} ({2}题)", iCount, sTKClass, iTKAll);
            hc.RowSpan = iRowCount;
            iCount += 1;
        }
        this.lblAllTestCount.Text = string.Format("所有题库的试题总量为：{0}题", iAll);
    }

    #region 事件
    protected void btnOK_Click(object sender, EventArgs e)
    {
        this.CreatePage();
    }
    #endregion

}
