/*
 * Copies test items, picked by AllTest ID, from a source read through DbHelper with key FTKID into
 * a per-exam-log database file, or removes them from that file. The exam-log constructor resolves
 * ExamMaindb\RandExamLogTest_{id}.db and has ExamLogdb build it when it is missing or empty. For
 * each source AllTest row, TryInsertToExamLagTextdb takes the next ID of the item's type table,
 * and InsertToAllTest copies the style, explanation and index row. A per-type method then copies
 * the body under that ID, with sub-items for BTEST and A3TEST. Public insert and delete run in a
 * base-class transaction that rolls back and rethrows on error, then close the connection.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.IO;
using System.Data.SQLite;
using System.Web;
using EvviTro;
public class RandExamLogTestdb : BaseDbClass
{

    /// <summary>
    /// Passed to every DbHelper read as the source key, and written into the TKID column of each
    /// new AllTest and Style row. The file-name constructor leaves it at 0 until SetTKID is called.
    /// </summary>
    private int FTKID;
    private int FRandExamLogID;

    /// <summary>
    /// GetDbFileName runs before the base constructor body, so the file is created or rebuilt
    /// before the base class receives its path.
    /// </summary>
    public RandExamLogTestdb(int TKID, int ExamLogID)
        : base(GetDbFileName(ExamLogID))
    {
        this.FTKID = TKID;
        this.FRandExamLogID = ExamLogID;
    }

    /// <summary>
    /// Takes the path as given, with no create-if-missing check, and leaves FTKID at 0; call
    /// SetTKID before copying when the source key matters.
    /// </summary>
    public RandExamLogTestdb(string dbFileName)
        : base(dbFileName)
    {
    }

    ~RandExamLogTestdb()
    {
        Dispose();
    }

    public void SetTKID(int TKID)
    {
        this.FTKID = TKID;
    }

    /// <summary>
    /// Doubles single quotes so the value can sit inside a quoted SQL literal. A null value stays
    /// null, and string.Format renders a null argument as an empty string.
    /// </summary>
    private static string EscapeSql(string value)
    {
        return value == null ? null : value.Replace("'", "''");
    }

    /// <summary>
    /// Rebuilds a comma-separated ID list from only the entries that parse as integers after
    /// trimming spaces and single quotes. For example " 3,'7',x," becomes "3,7". A null input gives
    /// "".
    /// </summary>
    private static string SafeIdList(string ids)
    {
        if (ids == null)
        {
            return "";
        }
        List<string> parts = new List<string>();
        foreach (string part in ids.Split(','))
        {
            int id;
            // Spaces are trimmed before quotes, so " '7'" still parses. Entries outside the int
            // range fail TryParse and are dropped like any other non-number.
            if (int.TryParse(part.Trim().Trim('\''), out id))
            {
                parts.Add(id.ToString());
            }
        }
        return string.Join(",", parts.ToArray());
    }

    /// <summary>
    /// Maps the relative name to a physical path through HttpContext.Current, so it needs a current
    /// web request. For example, ID 42 resolves to the mapped ExamMaindb\RandExamLogTest_42.db.
    /// </summary>
    private static string GetDbFileName(int ExamLogID)
    {
        string dbFileName = "ExamMaindb\\RandExamLogTest_{0}.db";
        dbFileName = string.Format(dbFileName, ExamLogID);
        dbFileName = HttpContext.Current.Server.MapPath(dbFileName);
        if (!File.Exists(dbFileName))
        {
            ExamLogdb.CreateExamLogTest(dbFileName);
        }
        else
        {
            FileInfo dbFileInfo = new FileInfo(dbFileName);
            // A zero-length file is handled like a missing one, so an empty file left on disk is
            // rebuilt by ExamLogdb instead of being handed to the base class as is.
            if (dbFileInfo.Length == 0)
            {
                ExamLogdb.CreateExamLogTest(dbFileName);
            }
        }
        return dbFileName;
    }

    /// <summary>
    /// Copies with score 0 and an empty Explain. Any new Style row therefore gets score 0 and
    /// inherits the explanation text of its source style (see InsertToStyle).
    /// </summary>
    public void InsertToExamLagTextdb(string AllTestIDs, string style)
    {
        base.BeginTransaction();
        try
        {
            TryInsertToExamLagTextdb(AllTestIDs, style, 0, "");
            base.Commit();
        }
        catch (Exception ex)
        {
            // The rollback undoes every row written for the whole ID list, so a failure on one
            // item leaves none of the batch in the file before the exception goes back to the
            // caller.
            base.Rollback();
            throw ex;
        }
        finally
        {
            // Runs after both commit and rollback, so the connection is closed whichever way the
            // batch ended.
            CloseConnection();
        }
    }

    /// <summary>
    /// Returns one more than GetMaxID gives for the type table's ID column; if GetMaxID returns 17
    /// for ATest, the new ATEST row gets 18. The value is only correct while nothing has been
    /// inserted into that table since, and any other type name throws.
    /// </summary>
    private int GetNewTestTableID(string sType)
    {
        switch (sType)
        {
            case "ATEST":
                return this.GetMaxID("ATestid", "ATest") + 1;
            case "XTEST":
                return this.GetMaxID("XTestid", "XTest") + 1;
            case "BTEST":
                return this.GetMaxID("BTestID", "BTest") + 1;
            case "A3TEST":
                return this.GetMaxID("A3Testid", "A3Test") + 1;
            case "JDTEST":
                return this.GetMaxID("JDTestid", "JDTest") + 1;
            case "TKTEST":
                return this.GetMaxID("TKTestid", "TKTest") + 1;
            case "PDTEST":
                return this.GetMaxID("PDTestid", "PDTest") + 1;
            default:
                throw new Exception(string.Format("获取表的最大ID时出现错误:题型[{0}]暂无处理方式，请与作者联系！", sType));
        }
    }

    /// <summary>
    /// Finds the target style that InsertToStyle has just ensured exists when the source style was
    /// found. With no match, the result falls back to StyleID 1.
    /// </summary>
    private int GetStyleID(string style, string tableName)
    {
        string selectSql = "SELECT StyleID FROM Style WHERE Type='{0}' AND Style='{1}'";
        // tableName is not escaped here; InsertToAllTest passes it already quote-doubled.
        selectSql = string.Format(selectSql, tableName, EscapeSql(style));
        DataTable dtStyle = base.CreateDataTable(selectSql);
        if (dtStyle.Rows.Count > 0)
        {
            return int.Parse(dtStyle.Rows[0]["StyleID"].ToString());
        }
        return 1;
    }

    /// <summary>
    /// Copies one source AllTest row into the target. It makes sure a matching Style row exists,
    /// then points TableID, StyleID and EplID at rows in the target and copies the other columns as
    /// they are. The source AllTestid and TableID are kept in OldAllTestid and OldTableID.
    /// </summary>
    private void InsertToAllTest(DataRow drAllTest, string style, double score, string Explain)
    {
        string TableName = drAllTest["TableName"].ToString().Replace("'", "''");
        int StyleID = int.Parse(drAllTest["StyleID"].ToString());
        InsertToStyle(StyleID, style, TableName, score, Explain);

        int TableID = GetNewTestTableID(TableName);
        int NewStyleID = GetStyleID(style, TableName);
        int CptID = int.Parse(drAllTest["Cptid"].ToString());
        int EplID = int.Parse(drAllTest["EplID"].ToString());
        int Imgid = int.Parse(drAllTest["Imgid"].ToString());
        int New = int.Parse(drAllTest["New"].ToString());
        int TestedNum = int.Parse(drAllTest["TestedNum"].ToString());
        // bool.Parse accepts only true/false text in any case, so IsFav and IsRight must read back
        // as booleans. They are then written as the quoted text TRUE or FALSE.
        bool IsFav = bool.Parse(drAllTest["IsFav"].ToString());
        string IsFavS = IsFav ? "TRUE" : "FALSE";
        int Star = int.Parse(drAllTest["Star"].ToString());
        int UserNoteID = int.Parse(drAllTest["UserNoteID"].ToString());
        bool IsRight = bool.Parse(drAllTest["IsRight"].ToString());
        string IsRightS = IsRight ? "TRUE" : "FALSE";
        int SbjID = int.Parse(drAllTest["SbjID"].ToString());
        int SrcID = int.Parse(drAllTest["SrcID"].ToString());
        int BookInfoID = int.Parse(drAllTest["BookInfoID"].ToString());
        int OldTestNum = int.Parse(drAllTest["OldTestNum"].ToString());
        int BeginPageNum = int.Parse(drAllTest["BeginPageNum"].ToString());
        // BaseCptID and Difficulty are not taken from the source, so each copied row gets -1 and
        // an empty string.
        int BaseCptID = -1;
        string Difficulty = "";

        int OldAllTestid = int.Parse(drAllTest["AllTestid"].ToString());
        int OldTableID = int.Parse(drAllTest["TableID"].ToString());

        // Only a positive EplID has an explanation to copy, while 0 or negative IDs are copied
        // unchanged. InsertToExplain writes at GetMaxID + 1, so reading GetMaxID again afterwards
        // gives the new Explain row's ID.
        if (EplID > 0)
        {
            this.InsertToExplain(EplID, TableName, TableID);
            EplID = GetMaxID("Eplid", "Explain");
        }

        string insertSql = @"INSERT INTO AllTest (TableName, TableID, StyleID, CptID, EplID, Imgid, New, TestedNum, IsFav, Star, UserNoteID, IsRight, SbjID, SrcID, BookInfoID, OldTestNum, BeginPageNum, BaseCptID, Difficulty, TKID, OldAllTestid, OldTableID) VALUES ('{0}',{1},{2},{3},{4},{5},{6},{7},'{8}',{9},{10},'{11}',{12},{13},{14},{15},{16},{17},'{18}',{19},{20},{21})";
        insertSql = string.Format(insertSql, TableName, TableID, NewStyleID, CptID, EplID, Imgid, New, TestedNum, IsFavS, Star, UserNoteID, IsRightS, SbjID, SrcID, BookInfoID, OldTestNum, BeginPageNum, BaseCptID, Difficulty, FTKID, OldAllTestid, OldTableID);
        ExecuteSQL(insertSql);
    }

    /// <summary>
    /// Ensures the target has a Style row for this type and style text. If none exists, the source
    /// style iOldStyleid is copied under the next StyleID with the caller's score and its ID kept
    /// in OldStyleID. Nothing is inserted when the target already matches or the source style is
    /// missing.
    /// </summary>
    private void InsertToStyle(int iOldStyleid, string style, string sType, double score, string Explain)
    {
        string selectSql = "SELECT * FROM [Style] WHERE [Type]='{0}' AND [Style]='{1}'";
        selectSql = string.Format(selectSql, sType, EscapeSql(style));
        DataTable oldStyle = base.CreateDataTable(selectSql);
        if (oldStyle.Rows.Count == 0)
        {
            selectSql = "SELECT * FROM Style WHERE StyleID = " + iOldStyleid + "";
            DataTable dtStyle = DbHelper.CreateDataTable(selectSql, FTKID);
            if (dtStyle.Rows.Count > 0)
            {
                DataRow drStyle = dtStyle.Rows[0];
                // An empty Explain means the source text is inherited, and a non-empty one
                // replaces it. Both branches double quotes, because sExplain goes into the quoted
                // literal below with no further escaping.
                if (Explain == "")
                {
                    Explain = drStyle["Explain"].ToString().Replace("'", "''");
                }
                else
                {
                    Explain = EscapeSql(Explain);
                }
                string sExplain = Explain;
                // Computed immediately before the insert, so within the transaction each new style
                // gets a distinct, increasing ID.
                int iStyleid = GetMaxID("StyleID", "Style") + 1;
                string sSortid = GetStyleSortid(style, sType);

                string insertSql = "INSERT INTO Style (StyleID, Style, Explain, Score, Type, Sortid, Enabled, TKID, OldStyleID) VALUES ({0}, '{1}', '{2}', {3}, '{4}', {5}, 'TRUE', {6}, {7})";
                insertSql = string.Format(insertSql, iStyleid, EscapeSql(style), sExplain, score, sType, sSortid, FTKID, iOldStyleid);
                ExecuteSQL(insertSql);
            }
        }
    }

    /// <summary>
    /// Derives a numeric sort key from the type and keywords in the style text. The major part is
    /// fixed per type: ATEST 1, A3TEST 2, BTEST 3, XTEST 4, PDTEST 5, TKTEST 6, JDTEST 7. The minor
    /// part comes from the first keyword that matches. An unknown type gives "0", and the result
    /// goes into the SQL unquoted.
    /// </summary>
    private string GetStyleSortid(string style, string sType)
    {
        string result = "0";
        if (sType == "ATEST")
        {
            // The checks run from most to least specific, because a style containing "A2" or "A1"
            // also contains "A". A2 gives 1.4 rather than 1.2, and the 单 check is reached only
            // when there is no A at all.
            if (style.IndexOf("A2") >= 0)
            {
                result = "1.4";
            }
            else if (style.IndexOf("A1") >= 0)
            {
                result = "1.3";
            }
            else if (style.IndexOf("A") >= 0)
            {
                result = "1.2";
            }
            else if (style.IndexOf("单") >= 0)
            {
                result = "1.1";
            }
            else
            {
                result = "1.5";
            }
        }
        else if (sType == "A3TEST")
        {
            if (style.IndexOf("A4") >= 0)
            {
                result = "2.2";
            }
            else if (style.IndexOf("A3") >= 0)
            {
                result = "2.1";
            }
            else
            {
                result = "2.3";
            }
        }
        else if (sType == "BTEST")
        {
            // C is tested first, so a style containing C gets 3.4 even when it also contains B1 or
            // B2.
            if (style.IndexOf("C") >= 0)
            {
                result = "3.4";
            }
            else if (style.IndexOf("B2") >= 0)
            {
                result = "3.3";
            }
            else if (style.IndexOf("B1") >= 0)
            {
                result = "3.2";
            }
            else if (style.IndexOf("B") >= 0)
            {
                result = "3.1";
            }
            else
            {
                result = "3.5";
            }
        }
        else if (sType == "XTEST")
        {
            // X wins when a style contains both X and 多, giving 4.2.
            if (style.IndexOf("X") >= 0)
            {
                result = "4.2";
            }
            else if (style.IndexOf("多") >= 0)
            {
                result = "4.1";
            }
            else
            {
                result = "4.3";
            }
        }
        else if (sType == "PDTEST")
        {
            result = "5.1";
        }
        else if (sType == "TKTEST")
        {
            result = "6.1";
        }
        else if (sType == "JDTEST")
        {
            // Both 病 and 问 give 7.3, so their relative order only matters against 简 and 名 further
            // down.
            if (style.IndexOf("病") >= 0)
            {
                result = "7.3";
            }
            else if (style.IndexOf("问") >= 0)
            {
                result = "7.3";
            }
            else if (style.IndexOf("简") >= 0)
            {
                result = "7.2";
            }
            else if (style.IndexOf("名") >= 0)
            {
                result = "7.1";
            }
            else
            {
                result = "7.4";
            }
        }
        return result;
    }

    /// <summary>
    /// Copies one source explanation to the next free Eplid and links it to the new type-table row
    /// through TableName and iNTableid. It assumes the source row exists, because Rows[0] is read
    /// with no count check.
    /// </summary>
    private void InsertToExplain(int iOEplid, string TableName, int iNTableid)
    {
        int iEplid = GetMaxID("Eplid", "Explain") + 1;

        string selectSql = "SELECT * FROM Explain WHERE  Eplid = " + iOEplid + "";
        DataTable dt = DbHelper.CreateDataTable(selectSql, FTKID);
        // Quotes are doubled because the text goes into a quoted literal. Imgid is copied as the
        // same number, not remapped.
        string sExplain = dt.Rows[0]["Explain"].ToString().Replace("'", "''");
        int iImgid = int.Parse(dt.Rows[0]["Imgid"].ToString());

        string insertSql = "INSERT INTO Explain (Eplid, Explain, Imgid, TableName, TableID) VALUES ({0},'{1}',{2},'{3}',{4})";
        insertSql = string.Format(insertSql, iEplid, sExplain, iImgid, TableName, iNTableid);
        base.ExecuteSQL(insertSql);
    }

    /// <summary>
    /// Copies the single ATest row iOTableid to the new ID iNTableid, doubling quotes in every text
    /// column. If the source has no such row, nothing is inserted.
    /// </summary>
    private void InsertToATest(int iOTableid, int iNTableid)
    {
        string selextSql = "SELECT * FROM ATest WHERE ATestid = {0}";
        selextSql = string.Format(selextSql, iOTableid);
        DataTable dt = DbHelper.CreateDataTable(selextSql, FTKID);
        if (dt.Rows.Count > 0)
        {
            string Maintitle = "", A = "", B = "", C = "", D = "", E = "", F = "", Answer = "";
            int ItemNum = 0;
            DataRow dr = dt.Rows[0];
            Maintitle = dr["Maintitle"].ToString().Replace("'", "''");
            A = dr["A"].ToString().Replace("'", "''");
            B = dr["B"].ToString().Replace("'", "''");
            C = dr["C"].ToString().Replace("'", "''");
            D = dr["D"].ToString().Replace("'", "''");
            E = dr["E"].ToString().Replace("'", "''");
            F = dr["F"].ToString().Replace("'", "''");
            Answer = dr["Answer"].ToString().Replace("'", "''");
            ItemNum = int.Parse(dr["ItemNum"].ToString());

            string insertSql = "INSERT INTO ATest (ATestid, Maintitle, A, B, C, D, E, F, Answer, ItemNum) VALUES ({0}, '{1}', '{2}', '{3}', '{4}', '{5}', '{6}', '{7}', '{8}', {9})";
            insertSql = string.Format(insertSql, iNTableid, Maintitle, A, B, C, D, E, F, Answer, ItemNum);
            ExecuteSQL(insertSql);
        }
    }

    /// <summary>
    /// Same shape as InsertToATest, for the XTest table.
    /// </summary>
    private void InsertXTest(int iOTableid, int iNTableid)
    {
        string selextSql = "SELECT * FROM XTest WHERE XTestid = {0}";
        selextSql = string.Format(selextSql, iOTableid);
        DataTable dt = DbHelper.CreateDataTable(selextSql, FTKID);
        if (dt.Rows.Count > 0)
        {
            string Maintitle = "", A = "", B = "", C = "", D = "", E = "", F = "", Answer = "";
            int ItemNum = 0;
            DataRow dr = dt.Rows[0];
            Maintitle = dr["Maintitle"].ToString().Replace("'", "''");
            A = dr["A"].ToString().Replace("'", "''");
            B = dr["B"].ToString().Replace("'", "''");
            C = dr["C"].ToString().Replace("'", "''");
            D = dr["D"].ToString().Replace("'", "''");
            E = dr["E"].ToString().Replace("'", "''");
            F = dr["F"].ToString().Replace("'", "''");
            // Unlike the other text columns, Answer has its single quotes removed rather than
            // doubled, so the stored answer loses any quote characters.
            Answer = dr["Answer"].ToString().Replace("'", "");
            ItemNum = int.Parse(dr["ItemNum"].ToString());

            string insertSql = "INSERT INTO [XTest] ([XTestid], [Maintitle], [A], [B], [C], [D], [E], [F], [Answer], ItemNum) VALUES ({0}, '{1}', '{2}', '{3}', '{4}', '{5}', '{6}', '{7}', '{8}', {9})";
            insertSql = string.Format(insertSql, iNTableid, Maintitle, A, B, C, D, E, F, Answer, ItemNum);
            ExecuteSQL(insertSql);
        }
    }

    /// <summary>
    /// The join yields one row per A3TestItem, each also carrying the parent's columns. The parent
    /// A3Test row is written once from the first joined row, and every joined row then becomes an
    /// item under the new A3TestID.
    /// </summary>
    private void InsertA3Test(int iOTableid, int iNTableid)
    {
        string selectSql = "SELECT * FROM [A3Test] A INNER JOIN [A3TestItem] B ON A.[A3Testid]=B.[A3TestID] WHERE A.A3Testid = {0}";
        selectSql = string.Format(selectSql, iOTableid);
        DataTable dt = DbHelper.CreateDataTable(selectSql, FTKID);
        if (dt.Rows.Count > 0)
        {
            string FrontTitle = "", Maintitle = "", A = "", B = "", C = "", D = "", E = "", F = "", G = "", H = "", I = "", J = "", K = "", L = "", M = "", N = "", O = "", Answer = "";
            int ItemNum = 0, ItemOrder = 0, OrderID = 1, OldTestNum = 0, Imgid = -1, EplID = -1, A3TestItemID = 0;
            // Only FrontTitle comes from the parent row; each item's MainTitle and options are
            // read per row in the loop.
            FrontTitle = dt.Rows[0]["FrontTitle"].ToString().Replace("'", "''");
            string insertSql = "INSERT INTO A3Test (A3Testid, FrontTitle) VALUES ({0}, '{1}')";
            insertSql = string.Format(insertSql, iNTableid, FrontTitle);
            ExecuteSQL(insertSql);

            foreach (DataRow dr in dt.Rows)
            {
                ItemNum = int.Parse(dr["ItemNum"].ToString());
                Maintitle = dr["MainTitle"].ToString().Replace("'", "''");
                A = dr["A"].ToString().Replace("'", "''");
                B = dr["B"].ToString().Replace("'", "''");
                C = dr["C"].ToString().Replace("'", "''");
                D = dr["D"].ToString().Replace("'", "''");
                E = dr["E"].ToString().Replace("'", "''");
                F = dr["F"].ToString().Replace("'", "''");
                // Reset for every item so that options G to O from an earlier item with more than
                // six options don't carry over. They are read from the source only when ItemNum is
                // above 6.
                G = H = I = J = K = L = M = N = O = "";
                if (ItemNum > 6)
                {
                    G = dr["G"].ToString().Replace("'", "''");
                    H = dr["H"].ToString().Replace("'", "''");
                    I = dr["I"].ToString().Replace("'", "''");
                    J = dr["J"].ToString().Replace("'", "''");
                    K = dr["K"].ToString().Replace("'", "''");
                    L = dr["L"].ToString().Replace("'", "''");
                    M = dr["M"].ToString().Replace("'", "''");
                    N = dr["N"].ToString().Replace("'", "''");
                    O = dr["O"].ToString().Replace("'", "''");
                }
                Answer = dr["Answer"].ToString().Replace("'", "''");
                ItemOrder = int.Parse(dr["ItemOrder"].ToString());
                OrderID = int.Parse(dr["OrderID"].ToString());
                OldTestNum = int.Parse(dr["OldTestNum"].ToString());
                Imgid = int.Parse(dr["Imgid"].ToString());
                A3TestItemID = int.Parse(dr["A3TestItemID"].ToString());

                insertSql = "INSERT INTO A3TestItem (A3TestID, MainTitle, ItemOrder, A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, Answer, ItemNum, Imgid, EplID, OrderID, OldTestNum, OldA3TestItemID) VALUES ({0},'{1}',{2},'{3}','{4}','{5}','{6}','{7}','{8}','{9}','{10}','{11}','{12}','{13}','{14}','{15}','{16}','{17}', '{18}',{19},{20},{21},{22},{23},{24})";
                // EplID is never read from the source in this loop, so every copied item gets -1.
                // OldA3TestItemID keeps the source item's ID.
                insertSql = string.Format(insertSql, iNTableid, Maintitle, ItemOrder, A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, Answer, ItemNum, Imgid, EplID, OrderID, OldTestNum, A3TestItemID);
                ExecuteSQL(insertSql);
            }
        }
    }

    /// <summary>
    /// Uses the same join shape as InsertA3Test. The stem and options A to F go into one BTest row
    /// from the first joined row, then each joined row becomes a BTestItem under the new BTestID.
    /// </summary>
    private void InsertToBTest(int iOTableid, int iNTableid)
    {
        string selectSql = "SELECT * FROM [BTest] A INNER JOIN [BTestItem] B ON A.[BTestID]=B.[BTestID] WHERE A.BTestID = {0}";
        selectSql = string.Format(selectSql, iOTableid);
        DataTable dt = DbHelper.CreateDataTable(selectSql, FTKID);
        if (dt.Rows.Count > 0)
        {
            string Maintitle = "", A = "", B = "", C = "", D = "", E = "", F = "";
            int ItemNum = 0, ItemOrder = 0, Imgid = -1, EplID = -1, OrderID = 0, OldTestNum = 0, BTestItemID = 0;
            string Btitle = "", Answer = "";
            DataRow dr = dt.Rows[0];
            Maintitle = dr["MainTitle"].ToString().Replace("'", "''");
            A = dr["A"].ToString().Replace("'", "''");
            B = dr["B"].ToString().Replace("'", "''");
            C = dr["C"].ToString().Replace("'", "''");
            D = dr["D"].ToString().Replace("'", "''");
            E = dr["E"].ToString().Replace("'", "''");
            F = dr["F"].ToString().Replace("'", "''");
            ItemNum = int.Parse(dr["ItemNum"].ToString());

            string insertSql = "INSERT INTO BTest (BTestid, MainTitle, A, B, C, D, E, F,ItemNum) VALUES ({0}, '{1}', '{2}', '{3}', '{4}', '{5}', '{6}', '{7}', {8})";
            insertSql = string.Format(insertSql, iNTableid, Maintitle, A, B, C, D, E, F, ItemNum);
            ExecuteSQL(insertSql);

            // Every joined row is one BTestItem. Its Imgid, EplID and OrderID are copied as they
            // are, and OldBTestItemID records the source item ID.
            foreach (DataRow item in dt.Rows)
            {
                ItemOrder = 0;
                Imgid = -1;
                EplID = -1;
                OrderID = 0;
                OldTestNum = -1;
                Btitle = "";
                Answer = "";
                Btitle = item["BTitle"].ToString().Replace("'", "''");
                Answer = item["Answer"].ToString().Replace("'", "''");
                ItemOrder = int.Parse(item["ItemOrder"].ToString());
                Imgid = int.Parse(item["Imgid"].ToString());
                EplID = int.Parse(item["EplID"].ToString());
                OrderID = int.Parse(item["OrderID"].ToString());
                OldTestNum = int.Parse(item["OldTestNum"].ToString());
                BTestItemID = int.Parse(item["BTestItemID"].ToString());

                insertSql = "INSERT INTO BTestItem (BTestID, BTitle, ItemOrder,Answer, Imgid,EplID, OrderID, OldTestNum,OldBTestItemID) VALUES ({0}, '{1}', {2}, '{3}', {4}, {5}, {6}, {7},{8})";
                insertSql = string.Format(insertSql, iNTableid, Btitle, ItemOrder, Answer, Imgid, EplID, OrderID, OldTestNum, BTestItemID);
                ExecuteSQL(insertSql);
            }
        }
    }

    /// <summary>
    /// Copies MainTitle, the two options and Answer of one PDTest row under the new ID; if there is
    /// no source row, nothing is written.
    /// </summary>
    private void InsertPDTest(int iOTableid, int iNTableid)
    {
        string selectSql = "SELECT * FROM PDTest WHERE PDTestid = {0}";
        selectSql = string.Format(selectSql, iOTableid);
        DataTable dt = DbHelper.CreateDataTable(selectSql, FTKID);
        if (dt.Rows.Count > 0)
        {
            string Maintitle = "", A = "", B = "", Answer = "";
            DataRow dr = dt.Rows[0];
            Maintitle = dr["MainTitle"].ToString().Replace("'", "''");
            A = dr["A"].ToString().Replace("'", "''");
            B = dr["B"].ToString().Replace("'", "''");
            Answer = dr["Answer"].ToString().Replace("'", "''");

            string insertSql = "INSERT INTO PDTest (PDTestid, MainTitle, A, B, Answer) VALUES ({0},'{1}','{2}','{3}','{4}')";
            insertSql = string.Format(insertSql, iNTableid, Maintitle, A, B, Answer);
            ExecuteSQL(insertSql);
        }
    }

    /// <summary>
    /// Copies only MainTitle and Answer of one TKTest row under the new ID.
    /// </summary>
    private void InsertTKTest(int iOTableid, int iNTableid)
    {
        string selectSql = "SELECT * FROM TKTest WHERE TKTestid = {0}";
        selectSql = string.Format(selectSql, iOTableid);
        DataTable dt = DbHelper.CreateDataTable(selectSql, FTKID);
        if (dt.Rows.Count > 0)
        {
            string Maintitle = "", Answer = "";
            DataRow dr = dt.Rows[0];
            Maintitle = dr["MainTitle"].ToString().Replace("'", "''");
            Answer = dr["Answer"].ToString().Replace("'", "''");

            string insertSql = "INSERT INTO TKTest (TKTestid, MainTitle, Answer) VALUES ({0},'{1}','{2}')";
            insertSql = string.Format(insertSql, iNTableid, Maintitle, Answer);
            ExecuteSQL(insertSql);
        }
    }

    /// <summary>
    /// Copies only MainTitle and Answer of one JDTest row under the new ID.
    /// </summary>
    private void InsertJDTest(int iOTableid, int iNTableid)
    {
        string selectSql = "SELECT * FROM JDTest WHERE JDTestid = {0}";
        selectSql = string.Format(selectSql, iOTableid);
        DataTable dt = DbHelper.CreateDataTable(selectSql, FTKID);
        if (dt.Rows.Count > 0)
        {
            string Maintitle = "", Answer = "";
            DataRow dr = dt.Rows[0];
            Maintitle = dr["MainTitle"].ToString().Replace("'", "''");
            Answer = dr["Answer"].ToString().Replace("'", "''");

            string insertSql = "INSERT INTO JDTest (JDTestid, MainTitle, Answer) VALUES ({0},'{1}','{2}')";
            insertSql = string.Format(insertSql, iNTableid, Maintitle, Answer);
            ExecuteSQL(insertSql);
        }
    }

    /// <summary>
    /// Neither begins nor commits a transaction; InsertToExamLagTextdb provides one around it.
    /// Repeated IDs in the list match each source row once through IN. Calling it again with the
    /// same IDs adds fresh copies with new IDs.
    /// </summary>
    public void TryInsertToExamLagTextdb(string AllTestIDs, string style, double score, string Explain)
    {
        string sType = "";
        int iOTableid = 0;
        int iNTableid = 0;
        string selectSql = "SELECT * FROM AllTest WHERE AllTestid IN ({0})";
        selectSql = string.Format(selectSql, SafeIdList(AllTestIDs));
        DataTable dtAllTest = DbHelper.CreateDataTable(selectSql, FTKID);
        if (dtAllTest.Rows.Count > 0)
        {
            foreach (DataRow drAllTest in dtAllTest.Rows)
            {
                sType = drAllTest["TableName"].ToString();
                iOTableid = int.Parse(drAllTest["TableID"].ToString());
                // This must equal the TableID that InsertToAllTest computes again. That holds
                // because the type-table insert runs only after InsertToAllTest, so GetMaxID sees
                // the same maximum both times.
                iNTableid = GetNewTestTableID(sType);

                // The AllTest row is written before the body. Moving the body insert ahead of it
                // would shift the second GetNewTestTableID by one and break the link.
                this.InsertToAllTest(drAllTest, style, score, Explain);

                switch (sType)
                {
                    case "ATEST":
                        this.InsertToATest(iOTableid, iNTableid);
                        break;
                    case "XTEST":
                        this.InsertXTest(iOTableid, iNTableid);
                        break;
                    case "BTEST":
                        this.InsertToBTest(iOTableid, iNTableid);
                        break;
                    case "A3TEST":
                        this.InsertA3Test(iOTableid, iNTableid);
                        break;
                    case "JDTEST":
                        this.InsertJDTest(iOTableid, iNTableid);
                        break;
                    case "TKTEST":
                        this.InsertTKTest(iOTableid, iNTableid);
                        break;
                    case "PDTEST":
                        this.InsertPDTest(iOTableid, iNTableid);
                        break;
                    default:
                        throw new Exception(string.Format("题型[{0}]暂无处理方式，请与作者联系！", sType));
                }
            }
        }
    }

    /// <summary>
    /// For each target AllTest row, deletes its explanation and its type-table rows, removing items
    /// before their parent for BTEST and A3TEST. It then deletes the AllTest rows themselves and
    /// finally every Style row no longer referenced. A row of an unknown type skips the type table
    /// but still loses its AllTest row.
    /// </summary>
    private void TryDeleteTest(string AllTestids)
    {
        string sType = "";
        int iTableid = -1;
        int iStyleid = -1;
        int iEplid = -1;
        string deleteSql = "";
        string safeIds = SafeIdList(AllTestids);
        string selectSql = "SELECT TableName, TableID, StyleID, EplID FROM AllTest WHERE AllTestid IN ({0})";
        selectSql = string.Format(selectSql, safeIds);
        DataTable dtAllTest = base.CreateDataTable(selectSql);
        if (dtAllTest.Rows.Count > 0)
        {
            foreach (DataRow drAllTest in dtAllTest.Rows)
            {
                sType = drAllTest["TableName"].ToString().Replace("'", "''");
                iTableid = int.Parse(drAllTest["TableID"].ToString());
                iStyleid = int.Parse(drAllTest["StyleID"].ToString());
                iEplid = int.Parse(drAllTest["EplID"].ToString());
                // Runs for every row whatever EplID holds, using the target-side Explain ID that
                // InsertToAllTest stored.
                deleteSql = "DELETE FROM Explain WHERE Eplid = " + iEplid + "";
                base.ExecuteSQL(deleteSql);
                switch (sType)
                {
                    case "ATEST":
                        deleteSql = "DELETE FROM ATest WHERE ATestid = " + iTableid + "";
                        base.ExecuteSQL(deleteSql);
                        break;
                    case "XTEST":
                        deleteSql = "DELETE FROM XTest WHERE XTestid = " + iTableid + "";
                        base.ExecuteSQL(deleteSql);
                        break;
                    case "BTEST":
                        deleteSql = "DELETE FROM BTestItem WHERE BTestID = " + iTableid + "";
                        base.ExecuteSQL(deleteSql);
                        deleteSql = "DELETE FROM BTest WHERE BTestID = " + iTableid + "";
                        base.ExecuteSQL(deleteSql);
                        break;
                    case "A3TEST":
                        deleteSql = "DELETE FROM A3TestItem WHERE A3TestID = " + iTableid + "";
                        base.ExecuteSQL(deleteSql);
                        deleteSql = "DELETE FROM A3Test WHERE A3Testid = " + iTableid + "";
                        base.ExecuteSQL(deleteSql);
                        break;
                    case "JDTEST":
                        deleteSql = "DELETE FROM JDTest WHERE JDTestid = " + iTableid + "";
                        base.ExecuteSQL(deleteSql);
                        break;
                    case "TKTEST":
                        deleteSql = "DELETE FROM TKTest WHERE TKTestid = " + iTableid + "";
                        base.ExecuteSQL(deleteSql);
                        break;
                    case "PDTEST":
                        deleteSql = "DELETE FROM PDTest WHERE PDTestid = " + iTableid + "";
                        base.ExecuteSQL(deleteSql);
                        break;
                }
            }
        }
        // Uses the same filtered ID list as the select, so the rows whose details were just
        // deleted are the ones removed here.
        deleteSql = "DELETE FROM AllTest WHERE AllTestid IN (" + safeIds + ")";
        base.ExecuteSQL(deleteSql);
        // Must run after the AllTest delete so the removed rows' StyleIDs no longer count. It
        // drops every unreferenced style, not only those of the deleted items.
        deleteSql = "delete from Style where StyleID not in (select StyleID from AllTest group by StyleID)";
        base.ExecuteSQL(deleteSql);
    }

    /// <summary>
    /// Runs TryDeleteTest in its own transaction, so either all listed items are removed or, after
    /// rollback, none are.
    /// </summary>
    public void DeleteTest(string AllTestids)
    {
        base.BeginTransaction();
        try
        {
            TryDeleteTest(AllTestids);
            base.Commit();
        }
        catch (Exception ex)
        {
            base.Rollback();
            throw ex;
        }
        finally
        {
            CloseConnection();
        }
    }

    /// <summary>
    /// Empties every table the copy writes to, Style and Explain included. Unlike DeleteTest, it
    /// neither starts a transaction nor closes the connection itself.
    /// </summary>
    public void DeleteAllTest()
    {
        string deleteSql = "";
        deleteSql = "DELETE FROM ATest";
        base.ExecuteSQL(deleteSql);
        deleteSql = "DELETE FROM A3Test";
        base.ExecuteSQL(deleteSql);
        deleteSql = "DELETE FROM A3TestItem";
        base.ExecuteSQL(deleteSql);
        deleteSql = "DELETE FROM BTest";
        base.ExecuteSQL(deleteSql);
        deleteSql = "DELETE FROM BTestItem";
        base.ExecuteSQL(deleteSql);
        deleteSql = "DELETE FROM TKTest";
        base.ExecuteSQL(deleteSql);
        deleteSql = "DELETE FROM JDTest";
        base.ExecuteSQL(deleteSql);
        deleteSql = "DELETE FROM PDTest";
        base.ExecuteSQL(deleteSql);
        deleteSql = "DELETE FROM XTest";
        base.ExecuteSQL(deleteSql);
        deleteSql = "DELETE FROM Style";
        base.ExecuteSQL(deleteSql);
        deleteSql = "DELETE FROM Explain";
        base.ExecuteSQL(deleteSql);
        deleteSql = "DELETE FROM AllTest";
        base.ExecuteSQL(deleteSql);
    }

    /// <summary>
    /// Returns the count of matching rows times the style's score; for example, 4 rows at score 2.5
    /// give 10. For BTEST and A3TEST the join to the item table gives one row per sub-item, so
    /// sub-items are counted rather than AllTest rows.
    /// </summary>
    public double GetStyleScore(int Styleid, string Type)
    {
        string sql;
        // The TableName conditions in the join's ON clauses stop AllTest rows of other types from
        // matching a BTest or A3Test row by TableID alone.
        if (Type == "BTEST")
        {
            sql = "SELECT Count(A.AllTestid) AS Num,D.Score AS Score FROM AllTest A INNER JOIN BTest B ON A.TableID=B.BTestID AND A.TableName='BTEST' INNER JOIN BTestItem C ON B.BTestID=C.BTestID INNER JOIN Style D ON A.StyleID=D.StyleID WHERE D.StyleID={0}";
        }
        else if (Type == "A3TEST")
        {
            sql = "SELECT Count(A.AllTestid) AS Num,D.Score AS Score FROM AllTest A INNER JOIN A3Test B ON A.TableID=B.A3TestID AND A.TableName='A3TEST' INNER JOIN A3TestItem C ON B.A3TestID=C.A3TestID INNER JOIN Style D ON A.StyleID=D.StyleID WHERE D.StyleID={0}";
        }
        else
        {
            sql = "SELECT Count(A.AllTestid) AS Num,B.Score AS Score FROM AllTest A INNER JOIN  Style B ON A.StyleID=B.StyleID WHERE B.StyleID={0}";
        }
        sql = string.Format(sql, Styleid);
        DataTable dt = base.CreateDataTable(sql);
        if (dt.Rows.Count > 0)
        {
            // Num and Score are read from the first row as text and parsed, and their product is
            // returned as a double.
            return double.Parse(dt.Rows[0]["Num"].ToString()) * double.Parse(dt.Rows[0]["Score"].ToString());
        }
        else
        {
            return 0;
        }
    }
}
