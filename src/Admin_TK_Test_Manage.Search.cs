/*
 * Searches question records by keyword and binds the matches to GridView1, either across every
 * question bank or within one bank narrowed by subject and chapter. SearchDataBind escapes the
 * word and picks SQL templates by question Type. It fills them with string.Format and copies each
 * result row into a string-typed DataTable that also carries Type and TKID for the grid. Across
 * all banks, every bank's rows are gathered in memory and GridView1 pages them itself; within one
 * bank, paging is done in SQL with LIMIT and OFFSET, a matching count query supplies the total,
 * and page links are rendered into lt_MultiPage. On success the criteria are kept in ViewState;
 * otherwise an empty grid is bound and a message is shown.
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

public partial class Admin_TK_Test_Manage : System.Web.UI.Page
{
    /// <summary>
    /// ClassID, TKID, Sbjid and Cptid use -1 to mean no filter at that level. pageIndex is
    /// zero-based: pageIndex 2 with pageSize 20 gives OFFSET 40 in the page query and page number 3
    /// passed to MultiPage. pageSize and pageIndex are only used when TKID is not -1.
    /// </summary>
    private void SearchDataBind(int ClassID, int TKID, int Sbjid, int Cptid, string Type, string sWord, int pageSize, int pageIndex)
    {
        string SQLExp = "";
        string SQLExp1 = "";
        // The unescaped word is kept so that ViewState and the paging URL hold what was typed, not
        // the quote-doubled form used inside SQL.
        string rawWord = sWord;
        // Doubling single quotes keeps the word inside its '%...%' literal, e.g. O'Neil becomes
        // O''Neil. A null word is left as is, and string.Format renders null as an empty string,
        // giving LIKE '%%', which matches any non-null column value.
        if (sWord != null)
            sWord = sWord.Replace("'", "''");
        // TKID of -1 selects a search over every bank; any other value searches that single bank.
        if (TKID == -1)
        {
            #region 全题库搜索
            // Paging here is done by the grid over the in-memory result table, 20 rows per page,
            // so the SQL pager literal is hidden.
            GridView1.AllowPaging = true;
            GridView1.PageSize = 20;
            GridView1.PagerStyle.HorizontalAlign = HorizontalAlign.Center;
            GridView1.PagerSettings.Visible = true;
            lt_MultiPage.Visible = false;
            // Lists the banks to search, limited to one class unless ClassID is -1.
            SQLExp = "SELECT TKID FROM TK";
            if (ClassID != -1)
                SQLExp += " WHERE TKClassID=" + ClassID;
            DataTable tkDt = Userdb.CreateDataTable(SQLExp);
            // When no bank is found, nothing is bound and no message is shown, so the grid keeps
            // whatever it showed before.
            if (tkDt.Rows.Count > 0)
            {
                DataRow dr;
                // All columns are strings; Type and TKID are filled from this method rather than
                // from the query, so the grid knows which table and bank each row came from.
                DataTable dt = new DataTable();
                dt.Columns.Add(new DataColumn("AllTestid", System.Type.GetType("System.String")));
                dt.Columns.Add(new DataColumn("Type", System.Type.GetType("System.String")));
                dt.Columns.Add(new DataColumn("MainTitle", System.Type.GetType("System.String")));
                dt.Columns.Add(new DataColumn("Style", System.Type.GetType("System.String")));
                dt.Columns.Add(new DataColumn("TestNum", System.Type.GetType("System.String")));
                dt.Columns.Add(new DataColumn("TKID", System.Type.GetType("System.String")));
                dt.Columns.Add(new DataColumn("Sbjid", System.Type.GetType("System.String")));
                dt.Columns.Add(new DataColumn("Cptid", System.Type.GetType("System.String")));
                dt.Columns.Add(new DataColumn("IsFav", System.Type.GetType("System.String")));
                foreach (DataRow ddr in tkDt.Rows)
                {
                    // The TKID parameter is overwritten with each bank in turn and is then used
                    // both for the query call and for tagging rows.
                    TKID = int.Parse(ddr["TKID"].ToString());
                    if (Type == "ATEST" || Type == "XTEST")
                    {
                        // Placeholders 0 to 2 take Type as table name, id column prefix and
                        // TableName value. For Type XTEST this yields INNER JOIN XTEST B ON
                        // A.TableID=B.XTESTid AND A.TableName='XTEST'. A row matches on the title
                        // or any option column A to F, and TestNum is the literal '1' because each
                        // row is one question.
                        SQLExp = "SELECT A.AllTestid,A.IsFav,A.Sbjid,A.Cptid,B.MainTitle,C.Style,'1' AS TestNum FROM AllTest A INNER JOIN {0} B ON A.TableID=B.{1}id AND A.TableName='{2}' INNER JOIN Style C ON A.Styleid=C.Styleid WHERE B.MainTitle LIKE '%{3}%' OR B.A LIKE '%{4}%' OR B.B LIKE '%{5}%' OR B.C LIKE '%{6}%' OR B.D LIKE '%{7}%' OR B.E LIKE '%{8}%' OR B.F LIKE '%{9}%'";
                        SQLExp = string.Format(SQLExp, Type, Type, Type, sWord, sWord, sWord, sWord, sWord, sWord, sWord);
                    }
                    else if (Type == "TKTEST" || Type == "JDTEST")
                    {
                        // For these types a row matches on the title or the Answer column instead
                        // of option columns.
                        SQLExp = "SELECT A.AllTestid,A.IsFav,A.Sbjid,A.Cptid,B.MainTitle,C.Style,'1' AS TestNum FROM AllTest A INNER JOIN {0} B ON A.TableID=B.{1}id AND A.TableName='{2}' INNER JOIN Style C ON A.Styleid=C.Styleid WHERE B.MainTitle LIKE '%{3}%' OR B.Answer LIKE '%{4}%'";
                        SQLExp = string.Format(SQLExp, Type, Type, Type, sWord, sWord);
                    }
                    else if (Type == "PDTEST")
                    {
                        // For PDTEST only the title is searched.
                        SQLExp = "SELECT A.AllTestid,A.IsFav,A.Sbjid,A.Cptid,B.MainTitle,C.Style,'1' AS TestNum FROM AllTest A INNER JOIN {0} B ON A.TableID=B.{1}id AND A.TableName='{2}' INNER JOIN Style C ON A.Styleid=C.Styleid WHERE B.MainTitle LIKE '%{3}%'";
                        SQLExp = string.Format(SQLExp, Type, Type, Type, sWord);
                    }
                    else if (Type == "A3TEST")
                    {
                        // The subquery finds the A3TestIDs whose front title or any item text
                        // matches. The outer query then joins all items of those tests and groups
                        // by A3TestID, so each test appears once with TestNum equal to its joined
                        // item count, including items that did not match. FrontTitle is exposed as
                        // MainTitle so every type fills the same column.
                        SQLExp = "SELECT AllTestid,A.IsFav,Sbjid,Cptid,B.FrontTitle AS MainTitle,Style,COUNT(*) AS TestNum FROM AllTest A INNER JOIN A3Test B ON A.TableID=B.A3Testid AND A.TableName='A3TEST' INNER JOIN Style E on A.Styleid=E.Styleid INNER JOIN A3TestItem C ON B.A3TestID=C.A3TestID WHERE B.A3TestID IN (SELECT B.A3TestID FROM A3Test B INNER JOIN A3TestItem C ON B.A3TestID=C.A3TestID WHERE B.FrontTitle LIKE '%{0}%' OR C.MainTitle LIKE '%{1}%' OR C.A LIKE '%{2}%' OR C.D LIKE '%{3}%' OR C.E LIKE '%{4}%' OR C.F LIKE '%{5}%' OR C.G LIKE '%{6}%' OR C.H LIKE '%{7}%' OR C.I LIKE '%{8}%' OR C.J LIKE '%{9}%' OR C.K LIKE '%{10}%' OR C.L LIKE '%{11}%' OR C.M LIKE '%{12}%' OR C.N LIKE '%{13}%' OR C.O LIKE '%{14}%') GROUP BY B.A3TestID";
                        SQLExp = string.Format(SQLExp, sWord,sWord,sWord,sWord,sWord,sWord,sWord,sWord,sWord,sWord,sWord,sWord,sWord,sWord,sWord);
                    }
                    else if (Type == "BTEST")
                    {
                        //共用备选项搜索
                        SQLExp = "SELECT AllTestid,A.IsFav,Sbjid,Cptid,'B型题' AS Maintitle,Style,COUNT(*) AS TestNum FROM AllTest A INNER JOIN BTest B ON A.TableID=B.BTestID AND A.TableName='BTEST' INNER JOIN Style C ON A.Styleid=C.Styleid INNER JOIN BTestItem D ON B.BTestID=D.BTestID WHERE B.BTestID IN (SELECT E.BTestID FROM BTest E INNER JOIN BTestItem F ON E.BTestID=F.BTestID WHERE E.A LIKE '%{0}%' OR E.B LIKE '%{1}%' OR E.C LIKE '%{2}%' OR E.D LIKE '%{3}%' OR E.E LIKE '%{4}%' OR E.F LIKE '%{5}%' OR F.BTitle LIKE '%{6}%') GROUP BY B.BTestID";
                        // BTEST works like A3TEST. A group matches when any shared option A to F
                        // or any item's BTitle contains the word. Each BTestID yields one row with
                        // TestNum counting its items and a fixed label as MainTitle.
                        SQLExp = string.Format(SQLExp, sWord, sWord, sWord, sWord, sWord, sWord, sWord);
                    }

                    // The same SQL text is run for every bank; only the TKID passed with it
                    // changes between iterations.
                    DataTable dt1 = db.CreateDataTable(SQLExp, TKID);
                    if (dt1.Rows.Count > 0)
                    {
                        // Rows from each bank are appended, so the final table holds hits from all
                        // banks in bank order, each tagged with its bank's TKID.
                        foreach (DataRow ddr1 in dt1.Rows)
                        {
                            dr = dt.NewRow();
                            dr["AllTestid"] = ddr1["AllTestid"].ToString();
                            dr["Type"] = Type;
                            dr["MainTitle"] = ddr1["MainTitle"].ToString();
                            dr["Style"] = ddr1["Style"].ToString();
                            dr["TestNum"] = ddr1["TestNum"].ToString();
                            dr["TKID"] = TKID.ToString();
                            dr["Sbjid"] = ddr1["Sbjid"].ToString();
                            dr["Cptid"] = ddr1["Cptid"].ToString();
                            dr["IsFav"] = ddr1["IsFav"].ToString();
                            dt.Rows.Add(dr);
                        }
                    }
                }
                // The grid is bound only if at least one bank produced a hit.
                if (dt.Rows.Count > 0)
                {
                    GridView1.DataSource = dt;
                    GridView1.DataBind();
                    // SearchTKID of -1 records that this was an all-bank search. Sbjid and Cptid
                    // are stored as -1 because this branch never filters by them, whatever was
                    // passed in.
                    ViewState["ClassID"] = ClassID.ToString();
                    ViewState["SearchTKID"] = "-1";
                    ViewState["Sbjid"] = "-1";
                    ViewState["Cptid"] = "-1";
                    ViewState["Type"] = Type;
                    ViewState["sWord"] = rawWord;
                    string SearchTKID = ViewState["SearchTKID"].ToString();
                    // An empty display value removes any inline hiding, so the results container
                    // renders with its default display.
                    this.tableDatas.Style.Add("display", "");
                }
                else
                {
                    // Binding a null source clears rows left from an earlier search before the
                    // message is shown.
                    GridView1.DataSource = null;
                    GridView1.DataBind();
                    prg.ShowMSG(this.Page, "没有搜索到试题，请重新设置！");
                }
            }
            #endregion
        }
        else
        {
            #region 固定题库搜索

            // Within one bank the SQL returns only the requested page, so grid paging is turned
            // off to keep it from re-paging that single page.
            GridView1.AllowPaging = false;
            // Three filter levels follow: no subject filter when Sbjid is -1, subject only when
            // Cptid is -1, otherwise subject and chapter. Each level builds a page query in SQLExp
            // and a count query in SQLExp1 with the same matching rules.
            if (Sbjid == -1)
            {
                if (Type == "ATEST" || Type == "XTEST")
                {
                    // Same matching as the all-bank ATEST/XTEST query, with LIMIT pageSize and
                    // OFFSET pageIndex*pageSize added, e.g. pageSize 20 and pageIndex 1 give LIMIT
                    // 20 OFFSET 20.
                    SQLExp = "SELECT A.AllTestid,A.IsFav,A.Sbjid,A.Cptid,B.MainTitle,C.Style,'1' AS TestNum FROM AllTest A INNER JOIN {0} B ON A.TableID=B.{1}id AND A.TableName='{2}' INNER JOIN Style C ON A.Styleid=C.Styleid WHERE B.MainTitle LIKE '%{3}%' OR B.A LIKE '%{4}%' OR B.B LIKE '%{5}%' OR B.C LIKE '%{6}%' OR B.D LIKE '%{7}%' OR B.E LIKE '%{8}%' OR B.F LIKE '%{9}%' LIMIT {10} OFFSET {11}";
                    SQLExp = string.Format(SQLExp, Type, Type, Type, sWord, sWord, sWord, sWord, sWord, sWord, sWord, pageSize, pageIndex * pageSize);

                    // The count query repeats the page query's joins and WHERE without LIMIT, so
                    // the total matches the set being paged.
                    SQLExp1 = "SELECT COUNT(AllTestid) AS Num FROM AllTest A INNER JOIN {0} B ON A.TableID=B.{1}id AND A.TableName='{2}' INNER JOIN Style C ON A.Styleid=C.Styleid WHERE B.MainTitle LIKE '%{3}%' OR B.A LIKE '%{4}%' OR B.B LIKE '%{5}%' OR B.C LIKE '%{6}%' OR B.D LIKE '%{7}%' OR B.E LIKE '%{8}%' OR B.F LIKE '%{9}%'";
                    SQLExp1 = string.Format(SQLExp1, Type, Type, Type, sWord, sWord, sWord, sWord, sWord, sWord, sWord);
                }
                else if (Type == "TKTEST" || Type == "JDTEST")
                {
                    SQLExp = "SELECT A.AllTestid,A.IsFav,A.Sbjid,A.Cptid,B.MainTitle,C.Style,'1' AS TestNum FROM AllTest A INNER JOIN {0} B ON A.TableID=B.{1}id AND A.TableName='{2}' INNER JOIN Style C ON A.Styleid=C.Styleid WHERE B.MainTitle LIKE '%{3}%' OR B.Answer LIKE '%{4}%' LIMIT {5} OFFSET {6}";
                    SQLExp = string.Format(SQLExp, Type, Type, Type, sWord, sWord, pageSize, pageIndex * pageSize);

                    SQLExp1 = "SELECT COUNT(AllTestid) AS Num FROM AllTest A INNER JOIN {0} B ON A.TableID=B.{1}id AND A.TableName='{2}' INNER JOIN Style C ON A.Styleid=C.Styleid WHERE B.MainTitle LIKE '%{3}%' OR B.Answer LIKE '%{4}%'";
                    SQLExp1 = string.Format(SQLExp1, Type, Type, Type, sWord, sWord);
                }
                else if (Type == "PDTEST")
                {
                    SQLExp = "SELECT A.AllTestid,A.IsFav,A.Sbjid,A.Cptid,B.MainTitle,C.Style,'1' AS TestNum FROM AllTest A INNER JOIN {0} B ON A.TableID=B.{1}id AND A.TableName='{2}' INNER JOIN Style C ON A.Styleid=C.Styleid WHERE B.MainTitle LIKE '%{3}%' LIMIT {4} OFFSET {5}";
                    SQLExp = string.Format(SQLExp, Type, Type, Type, sWord, pageSize, pageIndex * pageSize);

                    SQLExp1 = "SELECT COUNT(AllTestid) AS Num FROM AllTest A INNER JOIN {0} B ON A.TableID=B.{1}id AND A.TableName='{2}' INNER JOIN Style C ON A.Styleid=C.Styleid WHERE B.MainTitle LIKE '%{3}%'";
                    SQLExp1 = string.Format(SQLExp1, Type, Type, Type, sWord);
                }
                else if (Type == "A3TEST")
                {
                    // The grouped A3 page query is limited after GROUP BY, so LIMIT counts tests,
                    // not item rows.
                    SQLExp = "SELECT AllTestid,A.IsFav,Sbjid,Cptid,B.FrontTitle AS MainTitle,Style,COUNT(*) AS TestNum FROM AllTest A INNER JOIN A3Test B ON A.TableID=B.A3Testid AND A.TableName='A3TEST' INNER JOIN Style E on A.Styleid=E.Styleid INNER JOIN A3TestItem C ON B.A3TestID=C.A3TestID WHERE B.A3TestID IN (SELECT B.A3TestID FROM A3Test B INNER JOIN A3TestItem C ON B.A3TestID=C.A3TestID WHERE B.FrontTitle LIKE '%{0}%' OR C.MainTitle LIKE '%{1}%' OR C.A LIKE '%{2}%' OR C.D LIKE '%{3}%' OR C.E LIKE '%{4}%' OR C.F LIKE '%{5}%' OR C.G LIKE '%{6}%' OR C.H LIKE '%{7}%' OR C.I LIKE '%{8}%' OR C.J LIKE '%{9}%' OR C.K LIKE '%{10}%' OR C.L LIKE '%{11}%' OR C.M LIKE '%{12}%' OR C.N LIKE '%{13}%' OR C.O LIKE '%{14}%') GROUP BY B.A3TestID LIMIT {15} OFFSET {16}";
                    SQLExp = string.Format(SQLExp, sWord, sWord, sWord, sWord, sWord, sWord, sWord, sWord, sWord, sWord, sWord, sWord, sWord, sWord, sWord, pageSize, pageIndex * pageSize);

                    // COUNT(DISTINCT B.A3TestID) counts each matching test once, matching the
                    // one-row-per-test page query even though the join yields one row per item.
                    SQLExp1 = "SELECT COUNT(DISTINCT B.A3TestID) FROM A3Test B INNER JOIN A3TestItem C ON B.A3TestID=C.A3TestID WHERE B.FrontTitle LIKE '%{0}%' OR C.MainTitle LIKE '%{1}%' OR C.A LIKE '%{2}%' OR C.D LIKE '%{3}%' OR C.E LIKE '%{4}%' OR C.F LIKE '%{5}%' OR C.G LIKE '%{6}%' OR C.H LIKE '%{7}%' OR C.I LIKE '%{8}%' OR C.J LIKE '%{9}%' OR C.K LIKE '%{10}%' OR C.L LIKE '%{11}%' OR C.M LIKE '%{12}%' OR C.N LIKE '%{13}%' OR C.O LIKE '%{14}%'";
                    SQLExp1 = string.Format(SQLExp1, sWord, sWord, sWord, sWord, sWord, sWord, sWord, sWord, sWord, sWord, sWord, sWord, sWord, sWord, sWord);
                }
                else if (Type == "BTEST")
                {
                    //共用备选项搜索
                    SQLExp = "SELECT AllTestid,A.IsFav,Sbjid,Cptid,'B型题' AS Maintitle,Style,COUNT(*) AS TestNum FROM AllTest A INNER JOIN BTest B ON A.TableID=B.BTestID AND A.TableName='BTEST' INNER JOIN Style C ON A.Styleid=C.Styleid INNER JOIN BTestItem D ON B.BTestID=D.BTestID WHERE B.BTestID IN (SELECT E.BTestID FROM BTest E INNER JOIN BTestItem F ON E.BTestID=F.BTestID WHERE E.A LIKE '%{0}%' OR E.B LIKE '%{1}%' OR E.C LIKE '%{2}%' OR E.D LIKE '%{3}%' OR E.E LIKE '%{4}%' OR E.F LIKE '%{5}%' OR F.BTitle LIKE '%{6}%') GROUP BY B.BTestID LIMIT {7} OFFSET {8}";
                    SQLExp = string.Format(SQLExp, sWord, sWord, sWord, sWord, sWord, sWord, sWord, pageSize, pageIndex * pageSize);

                    // Counts distinct BTestIDs so the total matches the grouped BTEST page rows
                    // rather than the number of item rows.
                    SQLExp1 = " SELECT COUNT(DISTINCT E.BTestID) FROM BTest E INNER JOIN BTestItem F ON E.BTestID=F.BTestID WHERE E.A LIKE '%{0}%' OR E.B LIKE '%{1}%' OR E.C LIKE '%{2}%' OR E.D LIKE '%{3}%' OR E.E LIKE '%{4}%' OR E.F LIKE '%{5}%' OR F.BTitle LIKE '%{6}%'";
                    SQLExp1 = string.Format(SQLExp1, sWord, sWord, sWord, sWord, sWord, sWord, sWord);
                }
            }
            else
            {
                // Sbjid is set: every query below adds A.Sbjid, and the chapter filter is added
                // only when Cptid is also set.
                if (Cptid == -1)
                {
                    if (Type == "ATEST" || Type == "XTEST")
                    {
                        // The parentheses around the LIKE clauses matter. Without them, AND binds
                        // tighter than OR, and a match on any option column would pass even for
                        // questions from other subjects.
                        SQLExp = "SELECT A.AllTestid,A.IsFav,A.Sbjid,A.Cptid,B.MainTitle,C.Style,'1' AS TestNum FROM AllTest A INNER JOIN {0} B ON A.TableID=B.{1}id AND A.TableName='{2}' INNER JOIN Style C ON A.Styleid=C.Styleid WHERE A.Sbjid={3} AND (B.MainTitle LIKE '%{4}%' OR B.A LIKE '%{5}%' OR B.B LIKE '%{6}%' OR B.C LIKE '%{7}%' OR B.D LIKE '%{8}%' OR B.E LIKE '%{9}%' OR B.F LIKE '%{10}%') LIMIT {11} OFFSET {12}";
                        SQLExp = string.Format(SQLExp, Type, Type, Type, Sbjid, sWord, sWord, sWord, sWord, sWord, sWord, sWord, pageSize, pageIndex * pageSize);

                        SQLExp1 = "SELECT COUNT(AllTestid) AS Num FROM AllTest A INNER JOIN {0} B ON A.TableID=B.{1}id AND A.TableName='{2}' INNER JOIN Style C ON A.Styleid=C.Styleid WHERE A.Sbjid={3} AND (B.MainTitle LIKE '%{4}%' OR B.A LIKE '%{5}%' OR B.B LIKE '%{6}%' OR B.C LIKE '%{7}%' OR B.D LIKE '%{8}%' OR B.E LIKE '%{9}%' OR B.F LIKE '%{10}%')";
                        SQLExp1 = string.Format(SQLExp1, Type, Type, Type, Sbjid, sWord, sWord, sWord, sWord, sWord, sWord, sWord);
                    }
                    else if (Type == "TKTEST" || Type == "JDTEST")
                    {
                        // Sbjid is ANDed with the grouped title-or-Answer match, as in the other
                        // subject-filtered queries.
                        SQLExp = "SELECT A.AllTestid,A.IsFav,A.Sbjid,A.Cptid,B.MainTitle,C.Style,'1' AS TestNum FROM AllTest A INNER JOIN {0} B ON A.TableID=B.{1}id AND A.TableName='{2}' INNER JOIN Style C ON A.Styleid=C.Styleid WHERE A.Sbjid={3} AND (B.MainTitle LIKE '%{4}%' OR B.Answer LIKE '%{5}%') LIMIT {6} OFFSET {7}";
                        SQLExp = string.Format(SQLExp, Type, Type, Type, Sbjid, sWord, sWord, pageSize, pageIndex * pageSize);

                        SQLExp1 = "SELECT COUNT(AllTestid) AS Num FROM AllTest A INNER JOIN {0} B ON A.TableID=B.{1}id AND A.TableName='{2}' INNER JOIN Style C ON A.Styleid=C.Styleid WHERE A.Sbjid={3} AND (B.MainTitle LIKE '%{4}%' OR B.Answer LIKE '%{5}%')";
                        SQLExp1 = string.Format(SQLExp1, Type, Type, Type, Sbjid, sWord, sWord);
                    }
                    else if (Type == "PDTEST")
                    {
                        SQLExp = "SELECT A.AllTestid,A.IsFav,A.Sbjid,A.Cptid,B.MainTitle,C.Style,'1' AS TestNum FROM AllTest A INNER JOIN {0} B ON A.TableID=B.{1}id AND A.TableName='{2}' INNER JOIN Style C ON A.Styleid=C.Styleid WHERE A.Sbjid={3} AND (B.MainTitle LIKE '%{4}%') LIMIT {5} OFFSET {6}";
                        SQLExp = string.Format(SQLExp, Type, Type, Type, Sbjid, sWord, pageSize, pageIndex * pageSize);

                        SQLExp1 = "SELECT COUNT(AllTestid) AS Num FROM AllTest A INNER JOIN {0} B ON A.TableID=B.{1}id AND A.TableName='{2}' INNER JOIN Style C ON A.Styleid=C.Styleid WHERE A.Sbjid={3} AND (B.MainTitle LIKE '%{4}%')";
                        SQLExp1 = string.Format(SQLExp1, Type, Type, Type, Sbjid, sWord);
                    }
                    else if (Type == "A3TEST")
                    {
                        // The subject filter sits on the outer query while the subquery only picks
                        // matching A3TestIDs, so a test is returned when it matches the word and
                        // its AllTest row has this subject.
                        SQLExp = "SELECT AllTestid,A.IsFav,Sbjid,Cptid,B.FrontTitle AS MainTitle,Style,COUNT(*) AS TestNum FROM AllTest A INNER JOIN A3Test B ON A.TableID=B.A3Testid AND A.TableName='A3TEST' INNER JOIN Style E ON A.Styleid=E.Styleid INNER JOIN A3TestItem C ON B.A3TestID=C.A3TestID WHERE A.Sbjid={0} AND B.A3TestID IN (SELECT B.A3TestID FROM A3Test B INNER JOIN A3TestItem C ON B.A3TestID=C.A3TestID WHERE B.FrontTitle LIKE '%{1}%' OR C.MainTitle LIKE '%{2}%' OR C.A LIKE '%{3}%' OR C.D LIKE '%{4}%' OR C.E LIKE '%{5}%' OR C.F LIKE '%{6}%' OR C.G LIKE '%{7}%' OR C.H LIKE '%{8}%' OR C.I LIKE '%{9}%' OR C.J LIKE '%{10}%' OR C.K LIKE '%{11}%' OR C.L LIKE '%{12}%' OR C.M LIKE '%{13}%' OR C.N LIKE '%{14}%' OR C.O LIKE '%{15}%') GROUP BY B.A3TestID LIMIT {16} OFFSET {17}";
                        SQLExp = string.Format(SQLExp, Sbjid, sWord, sWord, sWord, sWord, sWord, sWord, sWord, sWord, sWord, sWord, sWord, sWord, sWord, sWord, sWord, pageSize, pageIndex * pageSize);

                        // Here Sbjid is placed in the join condition of AllTest, which has the
                        // same effect as filtering it, and the distinct AllTestID count gives one
                        // per test.
                        SQLExp1 = "SELECT COUNT(DISTINCT AllTestID) AS Num FROM AllTest A INNER JOIN A3Test B ON A.TableID=B.A3Testid AND A.TableName='A3TEST' AND A.Sbjid={0} INNER JOIN A3TestItem C ON B.A3TestID=C.A3TestID WHERE B.FrontTitle LIKE '%{1}%' OR C.MainTitle LIKE '%{2}%' OR C.A LIKE '%{3}%' OR C.D LIKE '%{4}%' OR C.E LIKE '%{5}%' OR C.F LIKE '%{6}%' OR C.G LIKE '%{7}%' OR C.H LIKE '%{8}%' OR C.I LIKE '%{9}%' OR C.J LIKE '%{10}%' OR C.K LIKE '%{11}%' OR C.L LIKE '%{12}%' OR C.M LIKE '%{13}%' OR C.N LIKE '%{14}%' OR C.O LIKE '%{15}%'";
                        SQLExp1 = string.Format(SQLExp1, Sbjid, sWord, sWord, sWord, sWord, sWord, sWord, sWord, sWord, sWord, sWord, sWord, sWord, sWord, sWord, sWord);

                    }
                    else if (Type == "BTEST")
                    {
                        //共用备选项搜索
                        SQLExp = "SELECT AllTestid,A.IsFav,Sbjid,Cptid,'B型题' AS Maintitle,Style,COUNT(*) AS TestNum FROM AllTest A INNER JOIN BTest B ON A.TableID=B.BTestID AND A.TableName='BTEST' INNER JOIN Style C ON A.Styleid=C.Styleid INNER JOIN BTestItem D ON B.BTestID=D.BTestID WHERE A.Sbjid={0} AND B.BTestID IN (SELECT B.BTestID FROM BTest B INNER JOIN BTestItem D ON B.BTestID=D.BTestID WHERE B.A LIKE '%{1}%' OR B.B LIKE '%{2}%' OR B.C LIKE '%{3}%' OR B.D LIKE '%{4}%' OR B.E LIKE '%{5}%' OR B.F LIKE '%{6}%' OR D.BTitle LIKE '%{7}%') GROUP BY B.BTestID LIMIT {8} OFFSET {9}";
                        // The subject filter sits on the outer BTEST query; the subquery only
                        // selects BTestIDs whose shared options or item titles match.
                        SQLExp = string.Format(SQLExp, Sbjid, sWord, sWord, sWord, sWord, sWord, sWord, sWord, pageSize, pageIndex * pageSize);

                        // As with A3TEST, the subject condition is in the AllTest join and the
                        // distinct AllTestID count matches the grouped page rows.
                        SQLExp1 = "SELECT COUNT(DISTINCT AllTestID) AS Num FROM AllTest A INNER JOIN BTest B  ON A.TableID=B.BTestID AND A.TableName='BTEST' AND A.Sbjid={0} INNER JOIN BTestItem D ON B.BTestID=D.BTestID WHERE B.A LIKE '%{1}%' OR B.B LIKE '%{2}%' OR B.C LIKE '%{3}%' OR B.D LIKE '%{4}%' OR B.E LIKE '%{5}%' OR B.F LIKE '%{6}%' OR D.BTitle LIKE '%{7}%'";
                        SQLExp1 = string.Format(SQLExp1, Sbjid, sWord, sWord, sWord, sWord, sWord, sWord, sWord);
                    }
                }
                else
                {
                    // Both subject and chapter are set, so every query below requires A.Sbjid and
                    // A.Cptid to match as well as the word.
                    if (Type == "ATEST" || Type == "XTEST")
                    {
                        // Same layout as the subject-only query, with A.Cptid added before the
                        // grouped LIKE clauses; placeholder numbers shift by one.
                        SQLExp = "SELECT A.AllTestid,A.IsFav,A.Sbjid,A.Cptid,B.MainTitle,C.Style,'1' AS TestNum FROM AllTest A INNER JOIN {0} B ON A.TableID=B.{1}id AND A.TableName='{2}' INNER JOIN Style C ON A.Styleid=C.Styleid WHERE A.Sbjid={3} AND A.Cptid={4} AND (B.MainTitle LIKE '%{5}%' OR B.A LIKE '%{6}%' OR B.B LIKE '%{7}%' OR B.C LIKE '%{8}%' OR B.D LIKE '%{9}%' OR B.E LIKE '%{10}%' OR B.F LIKE '%{11}%') LIMIT {12} OFFSET {13}";
                        SQLExp = string.Format(SQLExp, Type, Type, Type, Sbjid, Cptid, sWord, sWord, sWord, sWord, sWord, sWord, sWord, pageSize, pageIndex * pageSize);

                        SQLExp1 = "SELECT COUNT(AllTestid) AS Num FROM AllTest A INNER JOIN {0} B ON A.TableID=B.{1}id AND A.TableName='{2}' INNER JOIN Style C ON A.Styleid=C.Styleid WHERE A.Sbjid={3} AND A.Cptid={4} AND (B.MainTitle LIKE '%{5}%' OR B.A LIKE '%{6}%' OR B.B LIKE '%{7}%' OR B.C LIKE '%{8}%' OR B.D LIKE '%{9}%' OR B.E LIKE '%{10}%' OR B.F LIKE '%{11}%')";
                        SQLExp1 = string.Format(SQLExp1, Type, Type, Type, Sbjid, Cptid, sWord, sWord, sWord, sWord, sWord, sWord, sWord);
                    }
                    else if (Type == "TKTEST" || Type == "JDTEST")
                    {
                        SQLExp = "SELECT A.AllTestid,A.IsFav,A.Sbjid,A.Cptid,B.MainTitle,C.Style,'1' AS TestNum FROM AllTest A INNER JOIN {0} B ON A.TableID=B.{1}id AND A.TableName='{2}' INNER JOIN Style C ON A.Styleid=C.Styleid WHERE A.Sbjid={3} AND A.Cptid={4} AND (B.MainTitle LIKE '%{5}%' OR B.Answer LIKE '%{6}%') LIMIT {7} OFFSET {8}";
                        SQLExp = string.Format(SQLExp, Type, Type, Type, Sbjid, Cptid, sWord, sWord, pageSize, pageIndex * pageSize);

                        SQLExp1 = "SELECT COUNT(AllTestid) AS Num FROM AllTest A INNER JOIN {0} B ON A.TableID=B.{1}id AND A.TableName='{2}' INNER JOIN Style C ON A.Styleid=C.Styleid WHERE A.Sbjid={3} AND A.Cptid={4} AND (B.MainTitle LIKE '%{5}%' OR B.Answer LIKE '%{6}%')";
                        SQLExp1 = string.Format(SQLExp1, Type, Type, Type, Sbjid, Cptid, sWord, sWord);
                    }
                    else if (Type == "PDTEST")
                    {
                        SQLExp = "SELECT A.AllTestid,A.IsFav,A.Sbjid,A.Cptid,B.MainTitle,C.Style,'1' AS TestNum FROM AllTest A INNER JOIN {0} B ON A.TableID=B.{1}id AND A.TableName='{2}' INNER JOIN Style C ON A.Styleid=C.Styleid WHERE A.Sbjid={3} AND A.Cptid={4} AND (B.MainTitle LIKE '%{5}%') LIMIT {6} OFFSET {7}";
                        SQLExp = string.Format(SQLExp, Type, Type, Type, Sbjid, Cptid, sWord, pageSize, pageIndex * pageSize);

                        SQLExp1 = "SELECT COUNT(AllTestid) AS Num FROM AllTest A INNER JOIN {0} B ON A.TableID=B.{1}id AND A.TableName='{2}' INNER JOIN Style C ON A.Styleid=C.Styleid WHERE A.Sbjid={3} AND A.Cptid={4} AND (B.MainTitle LIKE '%{5}%')";
                        SQLExp1 = string.Format(SQLExp1, Type, Type, Type, Sbjid, Cptid, sWord);
                    }
                    else if (Type == "A3TEST")
                    {
                        // Both filters apply to the outer query only; the subquery still picks
                        // matching A3TestIDs without them.
                        SQLExp = "SELECT AllTestid,A.IsFav,Sbjid,Cptid,B.FrontTitle AS MainTitle,Style,COUNT(*) AS TestNum FROM AllTest A INNER JOIN A3Test B ON A.TableID=B.A3Testid AND A.TableName='A3TEST' INNER JOIN Style E on A.Styleid=E.Styleid INNER JOIN A3TestItem C ON B.A3TestID=C.A3TestID WHERE A.Sbjid={0} AND A.Cptid={1} AND B.A3TestID IN (SELECT B.A3TestID FROM A3Test B INNER JOIN A3TestItem C ON B.A3TestID=C.A3TestID WHERE B.FrontTitle LIKE '%{2}%' OR C.MainTitle LIKE '%{3}%' OR C.A LIKE '%{4}%' OR C.D LIKE '%{5}%' OR C.E LIKE '%{6}%' OR C.F LIKE '%{7}%' OR C.G LIKE '%{8}%' OR C.H LIKE '%{9}%' OR C.I LIKE '%{10}%' OR C.J LIKE '%{11}%' OR C.K LIKE '%{12}%' OR C.L LIKE '%{13}%' OR C.M LIKE '%{14}%' OR C.N LIKE '%{15}%' OR C.O LIKE '%{16}%') GROUP BY B.A3TestID LIMIT {17} OFFSET {18}";
                        SQLExp = string.Format(SQLExp, Sbjid, Cptid, sWord, sWord, sWord, sWord, sWord, sWord, sWord, sWord, sWord, sWord, sWord, sWord, sWord, sWord, sWord, pageSize, pageIndex * pageSize);

                        // Both filters are in the AllTest join condition, keeping this count
                        // consistent with the filtered, grouped page query.
                        SQLExp1 = "SELECT COUNT(DISTINCT AllTestID) AS Num FROM AllTest A INNER JOIN A3Test B ON A.TableID=B.A3Testid AND A.TableName='A3TEST' AND A.Sbjid={0} AND A.Cptid={1} INNER JOIN A3TestItem C ON B.A3TestID=C.A3TestID WHERE B.FrontTitle LIKE '%{2}%' OR C.MainTitle LIKE '%{3}%' OR C.A LIKE '%{4}%' OR C.D LIKE '%{5}%' OR C.E LIKE '%{6}%' OR C.F LIKE '%{7}%' OR C.G LIKE '%{8}%' OR C.H LIKE '%{9}%' OR C.I LIKE '%{10}%' OR C.J LIKE '%{11}%' OR C.K LIKE '%{12}%' OR C.L LIKE '%{13}%' OR C.M LIKE '%{14}%' OR C.N LIKE '%{15}%' OR C.O LIKE '%{16}%'";
                        SQLExp1 = string.Format(SQLExp1, Sbjid, Cptid, sWord, sWord, sWord, sWord, sWord, sWord, sWord, sWord, sWord, sWord, sWord, sWord, sWord, sWord, sWord);

                    }
                    else if (Type == "BTEST")
                    {
                        //共用备选项搜索
                        SQLExp = "SELECT AllTestid,A.IsFav,Sbjid,Cptid,'B型题' AS Maintitle,Style,COUNT(*) AS TestNum FROM AllTest A INNER JOIN BTest B ON A.TableID=B.BTestID AND A.TableName='BTEST' INNER JOIN Style C ON A.Styleid=C.Styleid INNER JOIN BTestItem D ON B.BTestID=D.BTestID WHERE A.Sbjid={0} AND A.Cptid={1} AND B.BTestID IN (SELECT E.BTestID FROM BTest E INNER JOIN BTestItem F ON E.BTestID=F.BTestID WHERE E.A LIKE '%{2}%' OR E.B LIKE '%{3}%' OR E.C LIKE '%{4}%' OR E.D LIKE '%{5}%' OR E.E LIKE '%{6}%' OR E.F LIKE '%{7}%' OR F.BTitle LIKE '%{8}%') GROUP BY B.BTestID LIMIT {9} OFFSET {10}";
                        // Sbjid and Cptid filter the outer BTEST query, while the subquery selects
                        // BTestIDs by their option and item text.
                        SQLExp = string.Format(SQLExp, Sbjid, Cptid, sWord, sWord, sWord, sWord, sWord, sWord, sWord, pageSize, pageIndex * pageSize);

                        SQLExp1 = "SELECT COUNT(DISTINCT AllTestID) AS Num FROM AllTest A INNER JOIN BTest B  ON A.TableID=B.BTestID AND A.TableName='BTEST' AND A.Sbjid={0} AND A.Cptid={1} INNER JOIN BTestItem D ON B.BTestID=D.BTestID WHERE B.A LIKE '%{2}%' OR B.B LIKE '%{3}%' OR B.C LIKE '%{4}%' OR B.D LIKE '%{5}%' OR B.E LIKE '%{6}%' OR B.F LIKE '%{7}%' OR D.BTitle LIKE '%{8}%'";
                        SQLExp1 = string.Format(SQLExp1, Sbjid, Cptid, sWord, sWord, sWord, sWord, sWord, sWord, sWord);
                    }
                }
            }

            // The total is queried only when the URL carries no AllCount. Page links built below
            // include AllCount, so moving between pages reuses the first total instead of counting
            // again.
            int AllCount = 0;
            if (Request.QueryString["AllCount"] == null)
            {
                DataTable t1 = db.CreateDataTable(SQLExp1, TKID);
                // An aggregate query without GROUP BY returns exactly one row, so row 0, column 0
                // holds the count.
                AllCount = int.Parse(t1.Rows[0][0].ToString());
            }
            else
                AllCount = int.Parse(Request.QueryString["AllCount"].ToString());
            // The link repeats every search criterion, with the raw word URL-encoded, plus the
            // total. It ends with '&' so more parameters can follow.
            string pageURL = "Admin_TK_Test_Manage.aspx?Search=on&ClassID=" + ClassID + "&TKID=" + TKID + "&Sbjid=" + Sbjid + "&Cptid=" + Cptid + "&Type=" + Type + "&sWord=" + Server.UrlEncode(rawWord) + "&AllCount=" + AllCount + "&";
            string pagestyle = "";
            string pageaction = "";
            string pageinput = "";
            // The page number passed is one-based, hence pageIndex + 1. The out argument reassigns
            // pageSize, but SQLExp already holds its LIMIT and OFFSET, so the new value does not
            // change the rows fetched below.
            lt_MultiPage.Text = prg.MultiPage(AllCount, pageSize, pageIndex + 1, pageURL, pagestyle, pageaction, pageinput, out pageSize);
            lt_MultiPage.Visible = true;
            // The page query runs after the pager is built; a total from the URL can differ from
            // the rows now stored if data changed since the first page.
            DataTable dt = db.CreateDataTable(SQLExp, TKID);
            if (dt.Rows.Count > 0)
            {
                DataRow dr;
                // Same column layout as the all-bank result so the grid binds identically in both
                // modes.
                DataTable dt1 = new DataTable();
                dt1.Columns.Add(new DataColumn("AllTestid", System.Type.GetType("System.String")));
                dt1.Columns.Add(new DataColumn("Type", System.Type.GetType("System.String")));
                dt1.Columns.Add(new DataColumn("MainTitle", System.Type.GetType("System.String")));
                dt1.Columns.Add(new DataColumn("Style", System.Type.GetType("System.String")));
                dt1.Columns.Add(new DataColumn("TestNum", System.Type.GetType("System.String")));
                dt1.Columns.Add(new DataColumn("TKID", System.Type.GetType("System.String")));
                dt1.Columns.Add(new DataColumn("Sbjid", System.Type.GetType("System.String")));
                dt1.Columns.Add(new DataColumn("Cptid", System.Type.GetType("System.String")));
                dt1.Columns.Add(new DataColumn("IsFav", System.Type.GetType("System.String")));
                foreach (DataRow ddr in dt.Rows)
                {
                    dr = dt1.NewRow();
                    dr["AllTestid"] = ddr["AllTestid"].ToString();
                    dr["Type"] = Type;
                    dr["MainTitle"] = ddr["MainTitle"].ToString();
                    dr["Style"] = ddr["Style"].ToString();
                    dr["TestNum"] = ddr["TestNum"].ToString();
                    // Every row gets the searched bank's TKID, since the single-bank queries do
                    // not return it.
                    dr["TKID"] = TKID.ToString();
                    dr["Sbjid"] = ddr["Sbjid"].ToString();
                    dr["Cptid"] = ddr["Cptid"].ToString();
                    dr["IsFav"] = ddr["IsFav"].ToString();
                    dt1.Rows.Add(dr);
                }
                GridView1.DataSource = dt1;
                GridView1.DataBind();
                ViewState["ClassID"] = ClassID.ToString();
                // Here SearchTKID records the specific bank, unlike the -1 stored by the all-bank
                // search.
                ViewState["SearchTKID"] = TKID.ToString();
                ViewState["Sbjid"] = Sbjid.ToString();
                ViewState["Cptid"] = Cptid.ToString();
                ViewState["Type"] = Type;
                ViewState["sWord"] = rawWord;
                this.tableDatas.Style.Add("display", "");
            }
            else
            {
                // The pager literal stays visible even when this page is empty, because it was set
                // before the page query ran.
                GridView1.DataSource = null;
                GridView1.DataBind();
                prg.ShowMSG(this.Page, "没有搜索到试题，请重新设置！");
            }
            #endregion
        }            
    }
}
