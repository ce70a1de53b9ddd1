/*
 * Copies selected questions from a source question bank into a per-exam-log SQLite database, and
 * deletes them again. Source rows are read through DbHelper.CreateDataTable with FTKID; rows in
 * this instance's database are read and written through the base class's CreateDataTable and
 * ExecuteSQL. Copying one question means three steps: ensure its Style row exists, copy its
 * Explain row, then write a new AllTest row and the matching row (or header plus item rows) in the
 * per-type table, using fresh ids. Deletion runs the same path in reverse and then removes styles
 * no longer used by AllTest. The public insert and delete entry points each wrap the work in a
 * transaction and close the connection at the end.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SQLite;

/// <summary>
/// ExamLogTestdb 的摘要说明
/// 用于处理对ExamLogTestdb数据库的基本操作
/// </summary>
public class ExamLogTestdb : BaseDbClass
{
    /// <summary>
    /// Selects the source bank for every DbHelper read, and is written into the TKID column of new
    /// AllTest and Style rows, so it must be set before any copy.
    /// </summary>
    private int FTKID;
    /// <summary>
    /// Set only by the first constructor; the database file name is derived from the same
    /// ExamLogID.
    /// </summary>
    private int FExamLogID;

    /// <summary>
    /// Resolves the database file from ExamLogID before the base constructor runs. It therefore
    /// needs a live HttpContext, which means it must be built while a web request is being handled.
    /// </summary>
    public ExamLogTestdb(int TKID, int ExamLogID)
        : base(GetDbFileName(ExamLogID))
    {
        this.FTKID = TKID;
        this.FExamLogID = ExamLogID;
    }

    /// <summary>
    /// Opens an explicit database file and leaves FTKID at 0, so SetTKID must be called before any
    /// copy reads from the source bank.
    /// </summary>
    public ExamLogTestdb(string dbFileName)
        : base(dbFileName)
    {
    }

    /// <summary>
    /// The finalizer passes cleanup on to Dispose from the base class.
    /// </summary>
    ~ExamLogTestdb() 
    { 
        Dispose(); 
    }

    public void SetTKID(int TKID) 
    {
        this.FTKID = TKID;
    }

    /// <summary>
    /// For example, ExamLogID 12 gives "ExamMaindb\ExamLogTest_12.db", which MapPath resolves
    /// against the current request to a physical path.
    /// </summary>
    private static string GetDbFileName(int ExamLogID)
    {
        String dataBaseFileName = "ExamMaindb\\ExamLogTest_{0}.db";
        dataBaseFileName = string.Format(dataBaseFileName, ExamLogID);
        dataBaseFileName = HttpContext.Current.Server.MapPath(dataBaseFileName);
        return dataBaseFileName;
    }

    /// <summary>
    /// Doubles each single quote so the value can sit inside a '...' SQL literal, for example
    /// O'Neil becomes O''Neil. Null passes through unchanged.
    /// </summary>
    private static string EscapeSql(string value)
    {
        return value == null ? null : value.Replace("'", "''");
    }

    /// <summary>
    /// Rebuilds a comma-separated id list from the parts that parse as integers, so only digits and
    /// commas reach the IN (...) clauses. For example, "3, x ,5" becomes "3,5". Null or empty input
    /// is returned as it is.
    /// </summary>
    private static string ToSafeIdList(string ids)
    {
        if (string.IsNullOrEmpty(ids))
        {
            return ids;
        }
        List<string> list = new List<string>();
        foreach (string part in ids.Split(','))
        {
            int id;
            if (int.TryParse(part.Trim(), out id))
            {
                list.Add(id.ToString());
            }
        }
        return string.Join(",", list.ToArray());
    }

    #region 把单题加入至ExamLagTextdb数据库中
    /// <summary>
    /// Copies the listed questions in one transaction with score 0 and an empty explanation, so any
    /// new Style row takes its explanation from the source style. Any failure rolls back every
    /// insert made so far and is rethrown, and the connection is closed either way.
    /// </summary>
    public void InsertToExamLagTextdb(string AllTestIDs, string style)
    {
        this.BeginTransaction();
        try
        {
            TryInsertToExamLagTextdb(AllTestIDs, style,0,"");
            this.Commit();
        }
        catch (Exception ex)
        {
            this.Rollback();
            throw ex;
        }
        finally
        {
            CloseConnection();
        }
    }
    
    /// <summary>
    /// Gives the next id for a question table as its current maximum plus one. It is called once in
    /// TryInsertToExamLagTextdb and again inside InsertToAllTest, both before the per-type row is
    /// written, so both calls see the same maximum and return the same id. Any table name outside
    /// the seven listed throws.
    /// </summary>
    private int GetNewTestTableID(string sType)
    {
        switch (sType)
        {
            case "XTEST": return GetMaxID("XTestid", "XTest") + 1;
            case "ATEST": return GetMaxID("ATestid", "ATest") + 1;
            case "BTEST": return GetMaxID("BTestID", "BTest") + 1;
            case "A3TEST": return GetMaxID("A3Testid", "A3Test") + 1;
            case "JDTEST": return GetMaxID("JDTestid", "JDTest") + 1;
            case "TKTEST": return GetMaxID("TKTestid", "TKTest") + 1;
            case "PDTEST": return GetMaxID("PDTestid", "PDTest") + 1;
            default: throw new Exception(String.Format("获取表的最大ID时出现错误:题型[{0}]暂无处理方式，请与作者联系！", sType));
        }             
    }

    /// <summary>
    /// 获取题型ID。（题型名只能用于本系统，不可与系统外通用）
    /// 根据题的表名和题型名在Style表中查找，找到则返回其StyleID，没有则返回默认的1。
    /// </summary>
    /// <param name="style"></param>
    /// <param name="tableName"></param>
    /// <returns></returns>
    private int GetStyleID(string style, string tableName)
    {
        // A match on both the table name and the style text returns that row's StyleID. With no
        // match the result is the fixed value 1.
        string sSql = "SELECT StyleID FROM Style WHERE Type='{0}' AND Style='{1}'";
        sSql = String.Format(sSql, tableName, EscapeSql(style));
        DataTable data = this.CreateDataTable(sSql);
        if (data.Rows.Count > 0)
        {
            // A matching row must hold an integer StyleID, or int.Parse throws.
            return int.Parse(data.Rows[0]["StyleID"].ToString());
        }
        else 
        {
            return 1;
        }
    }

    /// <summary>
    /// 将一条数据新增至AllTest表，同时添加相应的题型和解析
    /// </summary>
    /// <param name="drAllTest"></param>
    private void InsertToAllTest(DataRow drAllTest,string style, double score, string Explain)
    {
        //题的名字以表名
        string TableName = drAllTest["TableName"].ToString().Replace("'", "''");

        //题的题型ID
        int StyleID = int.Parse(drAllTest["StyleID"].ToString());
        //判断是否要添加相应的题型，如果已存在则不添加。
        this.InsertToStyle(StyleID, style, TableName, score, Explain);

        //新ID
        int TableID = GetNewTestTableID(TableName);
        //根据表名查找题型表StyleID
        int NewStyleID = GetStyleID(style, TableName);
        //题的图片ID
        int Imgid = int.Parse(drAllTest["Imgid"].ToString());
        //题的解析编号
        int EplID = int.Parse(drAllTest["EplID"].ToString());
        //题的连接ID
        int CptID = int.Parse(drAllTest["Cptid"].ToString());
        // Every numeric column goes through ToString and int.Parse, so a null source value parses
        // as an empty string and throws. That aborts the whole copy through the caller's rollback.
        int New = int.Parse(drAllTest["New"].ToString());
        int TestedNum = int.Parse(drAllTest["TestedNum"].ToString());
        // bool.Parse accepts the "True"/"False" text that a boolean DataRow value gives. The flag
        // is then stored as the literal text TRUE or FALSE.
        bool IsFav = bool.Parse(drAllTest["IsFav"].ToString());
        string sIsFav = IsFav ? "TRUE" : "FALSE";
        int Star = int.Parse(drAllTest["Star"].ToString());
        int UserNoteID = int.Parse(drAllTest["UserNoteID"].ToString());
        bool IsRight = bool.Parse(drAllTest["IsRight"].ToString());
        string sIsRight = IsRight ? "TRUE" : "FALSE";
        int SbjID = int.Parse(drAllTest["SbjID"].ToString());
        int SrcID = int.Parse(drAllTest["SrcID"].ToString());
        int BookInfoID = int.Parse(drAllTest["BookInfoID"].ToString());
        int OldTestNum = int.Parse(drAllTest["OldTestNum"].ToString());
        int BeginPageNum = int.Parse(drAllTest["BeginPageNum"].ToString());
        // New rows always get BaseCptID -1 and an empty Difficulty, whatever the source holds.
        int BaseCptID = -1;
        string Difficulty = "";


        //题的旧的AllTestid
        int OldAllTestid = int.Parse(drAllTest["AllTestid"].ToString());
        //题的在基础库的OldTableID
        int OldTableID = int.Parse(drAllTest["TableID"].ToString());
        //题的在基础库的新ID
        int NewTestTableID = TableID;

        // An EplID of 0 or less means the question has no explanation, and the source value is
        // kept as it is. Otherwise the explanation is copied with a new id.
        if (EplID > 0)
        {
            //添加相应解析
            this.InsertToExplain(EplID, TableName, NewTestTableID);
            // Reads back the id just inserted: InsertToExplain wrote max+1, so if the maximum was
            // 7 the new Explain row is 8 and this returns 8.
            EplID = GetMaxID("Eplid", "Explain");
        }

        // OldAllTestid and OldTableID keep the source ids, so each copied row can be traced back
        // to the bank it came from.
        string sSql = "INSERT INTO AllTest (TableName, TableID, StyleID, CptID, EplID, Imgid, New, TestedNum, IsFav, Star, UserNoteID, IsRight, SbjID, SrcID, BookInfoID, OldTestNum, BeginPageNum, BaseCptID, Difficulty, TKID, OldAllTestid, OldTableID) VALUES ('{0}',{1},{2},{3},{4},{5},{6},{7},'{8}',{9},{10},'{11}',{12},{13},{14},{15},{16},{17},'{18}',{19},{20},{21})";
        sSql = String.Format(sSql, TableName, NewTestTableID, NewStyleID, CptID, EplID, Imgid, New, TestedNum, sIsFav, Star, UserNoteID, sIsRight, SbjID, SrcID, BookInfoID, OldTestNum, BeginPageNum, BaseCptID, Difficulty, FTKID, OldAllTestid, OldTableID);
        ExecuteSQL(sSql);
    }

    /// <summary>
    /// 将一条数据新增至Style表，如果相关数据已存在，则不创建新记录。存在的条件是：Type,Style一致
    /// </summary>
    /// <param name="iOldStyleid">所要添加Style表的原始Styleid</param>
    private void InsertToStyle(int iOldStyleid, string style, string sType, double score, string Explain)
    {
        // A style counts as existing when both Type (the question table name) and Style text
        // match, so the same style text under two tables gives two Style rows.
        string sSql = "SELECT * FROM [Style] WHERE [Type]='{0}' AND [Style]='{1}'";
        sSql = String.Format(sSql, sType, EscapeSql(style));
        DataTable dtStyle = CreateDataTable(sSql);
        if (dtStyle.Rows.Count == 0)
        {
            ////将Style表中相关数据找出。
            sSql = "SELECT * FROM Style WHERE StyleID = " + iOldStyleid + "";
            DataTable data = DbHelper.CreateDataTable(sSql, FTKID);

            if (data.Rows.Count > 0)
            {
                DataRow dr = data.Rows[0];
                string styleName = dr["Style"].ToString().Replace("'", "''");
                // An empty Explain argument means "use the source style's explanation". A
                // non-empty one replaces it.
                if (Explain == "") 
                {
                    Explain = dr["Explain"].ToString();
                }
                string remark = EscapeSql(Explain);

                // New StyleIDs are allocated as max+1 in this database. The source StyleID is kept
                // in OldStyleID.
                int StyleID = GetMaxID("StyleID", "Style") + 1;

                string Sortid = GetStyleSortid(style, sType);

                // Sortid is placed without quotes, so it is stored as a number such as 1.4.
                // Enabled is always 'TRUE'.
                sSql = "INSERT INTO Style (StyleID, Style, Explain, Score, Type, Sortid, Enabled, TKID, OldStyleID) VALUES ({0}, '{1}', '{2}', {3}, '{4}', {5}, 'TRUE', {6}, {7})";
                sSql = String.Format(sSql, StyleID, EscapeSql(style), remark, score, sType, Sortid, FTKID, iOldStyleid);
                //插入到数据库                   
                ExecuteSQL(sSql);
            }
        }
    }

    /// <summary>
    /// 根据题的类型获取默认的Sortid.
    /// </summary>
    /// <param name="style"></param>
    /// <param name="TableName"></param>
    /// <returns></returns>
    private string GetStyleSortid(string style, string TableName)
    {
        // Gives every table not named below the sort key "0".
        string sSortid = "0";
        // Order matters in each branch: the more specific marker is tested first. Since "A" is
        // also found inside "A2", checking "A" first would give 1.2 for every A2 style. For
        // example, a style containing "A2" gives 1.4, and one containing only "A" gives 1.2.
        if (TableName == "ATEST")
        {
            if(style.IndexOf("A2")>=0)
            {
                sSortid = "1.4";
            }
            else if(style.IndexOf("A1")>=0)
            {
                sSortid = "1.3";
            }
            else if (style.IndexOf("A") >= 0)
            {
                sSortid = "1.2";
            }
            else if (style.IndexOf("单") >= 0)
            {
                sSortid = "1.1";
            }
            else
            {
                sSortid = "1.5";
            }
        }
        else if (TableName == "A3TEST")
        {
            if (style.IndexOf("A4") >= 0)
            {
                sSortid = "2.2";
            }
            else if (style.IndexOf("A3") >= 0)
            {
                sSortid = "2.1";
            }
            else
            {
                sSortid = "2.3";
            }
        }
        else if (TableName == "BTEST")
        {
            // Here "C" is checked before the B markers, so a style text that contains both gets
            // 3.4.
            if (style.IndexOf("C") >= 0)
            {
                sSortid = "3.4";
            }
            else if (style.IndexOf("B2") >= 0)
            {
                sSortid = "3.3";
            }
            else if(style.IndexOf("B1")>=0)
            {
                sSortid = "3.2";
            }
            else if(  style.IndexOf("B")>=0)
            {
                sSortid = "3.1";
            }
            else
            {
                sSortid = "3.5";
            }
        }
        else if (TableName == "XTEST")
        {
            if (style.IndexOf("X") >= 0)
            {
                sSortid = "4.2";
            }
            else if (style.IndexOf("多") >= 0)
            {
                sSortid = "4.1";
            }
            else
            {
                sSortid = "4.3";
            }
        }
        else if (TableName == "PDTEST")
        {
            sSortid = "5.1";
        }
        else if (TableName == "TKTEST")
        {
            sSortid = "6.1";
        }
        else if (TableName == "JDTEST")
        {
            // Both "病" and "问" map to 7.3. "简" gives 7.2, "名" gives 7.1, and anything else gives
            // 7.4.
            if (style.IndexOf("病")>= 0)
            {
                sSortid = "7.3";
            }
            else if (style.IndexOf("问") >= 0)
            {
                sSortid = "7.3";
            }
            else if (style.IndexOf("简") >= 0)
            {
                sSortid = "7.2";
            }
            else if (style.IndexOf("名") >= 0)
            {
                sSortid = "7.1";
            }
            else
            {
                sSortid = "7.4";
            }
        }
        return sSortid;
    }

    private void InsertToExplain(int iOEplid, string TableName, int iNTableid)
    {
        // The id is taken before the insert, as max+1 of this database's Explain table.
        // InsertToAllTest relies on this row then being the new maximum.
        int NEplid = GetMaxID("Eplid", "Explain") + 1;
        string sSql = "SELECT * FROM Explain WHERE  Eplid = " + iOEplid + "";
        DataTable data = DbHelper.CreateDataTable(sSql, FTKID);
        // The source explanation must exist. With no row, Rows[0] throws and the surrounding
        // transaction is rolled back.
        string Explain = data.Rows[0]["Explain"].ToString().Replace("'", "''");
        int Imgid = int.Parse(data.Rows[0]["Imgid"].ToString());

        // Stores the table name and the new question id with the explanation, tying it to the
        // copied question rather than to the source one.
        sSql = "INSERT INTO Explain (Eplid, Explain, Imgid, TableName, TableID) VALUES ({0},'{1}',{2},'{3}',{4})";
        sSql = string.Format(sSql, NEplid, Explain, Imgid, TableName, iNTableid);
        ExecuteSQL(sSql);
    }

    /// <summary>
    /// Copies one ATest row to the new id. If the source row is missing, nothing is written, even
    /// though AllTest already points at the new id.
    /// </summary>
    private void InsertToATest(int iOTableid, int iNTableid)
    {
        string sSql = "SELECT * FROM ATest WHERE ATestid = {0}";
        sSql = String.Format(sSql, iOTableid);
        DataTable data = DbHelper.CreateDataTable(sSql, FTKID);

        if (data.Rows.Count > 0)
        {
            String Maintitle = "";
            String A = "";
            String B = "";
            String C = "";
            String D = "";
            String E = "";
            String F = "";
            String Answer = "";
            int ItemNum = 0;
            DataRow dr = data.Rows[0];
            Maintitle = dr["Maintitle"].ToString().Replace("'", "''");
            A = dr["A"].ToString().Replace("'", "''");
            B = dr["B"].ToString().Replace("'", "''");
            C = dr["C"].ToString().Replace("'", "''");
            D = dr["D"].ToString().Replace("'", "''");
            E = dr["E"].ToString().Replace("'", "''");
            F = dr["F"].ToString().Replace("'", "''");
            Answer = dr["Answer"].ToString().Replace("'", "''");
            ItemNum = int.Parse(dr["ItemNum"].ToString());

            sSql = "INSERT INTO ATest (ATestid, Maintitle, A, B, C, D, E, F, Answer, ItemNum) VALUES ({0}, '{1}', '{2}', '{3}', '{4}', '{5}', '{6}', '{7}', '{8}', {9})";
            sSql = string.Format(sSql, iNTableid, Maintitle, A, B, C, D, E, F, Answer, ItemNum);
            ExecuteSQL(sSql);
        }
    }

    /// <summary>
    /// Same copy as for ATest, except that single quotes are removed from Answer rather than
    /// doubled.
    /// </summary>
    private void InsertXTest(int iOTableid, int iNTableid)
    {
        string sSql = "SELECT * FROM XTest WHERE XTestid = {0}";
        sSql = String.Format(sSql, iOTableid);
        DataTable data = DbHelper.CreateDataTable(sSql, FTKID);

        if (data.Rows.Count > 0)
        {
            String Maintitle = "";
            String A = "";
            String B = "";
            String C = "";
            String D = "";
            String E = "";
            String F = "";
            String Answer = "";
            int ItemNum = 0;
            DataRow dr = data.Rows[0];
            Maintitle = dr["Maintitle"].ToString().Replace("'", "''");
            A = dr["A"].ToString().Replace("'", "''");
            B = dr["B"].ToString().Replace("'", "''");
            C = dr["C"].ToString().Replace("'", "''");
            D = dr["D"].ToString().Replace("'", "''");
            E = dr["E"].ToString().Replace("'", "''");
            F = dr["F"].ToString().Replace("'", "''");
            Answer = dr["Answer"].ToString().Replace("'", "");
            ItemNum = int.Parse(dr["ItemNum"].ToString());

            sSql = "INSERT INTO [XTest] ([XTestid], [Maintitle], [A], [B], [C], [D], [E], [F], [Answer], ItemNum) VALUES ({0}, '{1}', '{2}', '{3}', '{4}', '{5}', '{6}', '{7}', '{8}', {9})";
            sSql = string.Format(sSql, iNTableid, Maintitle, A, B, C, D, E, F, Answer, ItemNum);
            ExecuteSQL(sSql);
        }
    }

    private void InsertA3Test(int iOTableid, int iNTableid)
    {
        // The inner join returns one row per item, each repeating the group's header columns. A
        // group with no items therefore returns no rows and is not copied.
        string sSql = "SELECT * FROM [A3Test] A INNER JOIN [A3TestItem] B ON A.[A3Testid]=B.[A3TestID] WHERE A.A3Testid = {0}";
        sSql = String.Format(sSql, iOTableid);
        DataTable data = DbHelper.CreateDataTable(sSql, FTKID);

        if (data.Rows.Count > 0)
        {
            string FrontTitle = "";
            string Maintitle = "";
            String A = "";
            String B = "";
            String C = "";
            String D = "";
            String E = "";
            String F = "";
            String G = "";
            String H = "";
            String I = "";
            String J = "";
            String K = "";
            String L = "";
            String M = "";
            String N = "";
            String O = "";
            String Answer = "";
            int ItemOrder = 0;
            int ItemNum = 0;
            int Imgid = 1;
            int EplID = -1;
            int iA3TestItemID = -1;
            int OrderID = -1;
            int OldTestNum = 0;
            FrontTitle = data.Rows[0]["FrontTitle"].ToString().Replace("'", "''");
            // The header row is written once from the first joined row, before the loop writes one
            // A3TestItem per joined row under the same new id.
            sSql = "INSERT INTO A3Test (A3Testid, FrontTitle) VALUES ({0}, '{1}')";
            sSql = string.Format(sSql, iNTableid, FrontTitle);
            ExecuteSQL(sSql);

            foreach (DataRow dr in data.Rows)
            {
                ItemNum = int.Parse(dr["ItemNum"].ToString());
                Maintitle = dr["MainTitle"].ToString().Replace("'", "''");
                A = dr["A"].ToString().Replace("'", "''");
                B = dr["B"].ToString().Replace("'", "''");
                C = dr["C"].ToString().Replace("'", "''");
                D = dr["D"].ToString().Replace("'", "''");
                E = dr["E"].ToString().Replace("'", "''");
                F = dr["F"].ToString().Replace("'", "''");
                // Options G to O are reset on every pass and are only read when ItemNum is above
                // 6. For example, an item with ItemNum 5 is stored with G to O empty even if the
                // source has values there.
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
                // The source item id is kept in OldA3TestItemID. EplID stays -1 for every copied
                // item, and Imgid is copied per item.
                iA3TestItemID = int.Parse(dr["A3TestItemID"].ToString());

                sSql = "INSERT INTO A3TestItem (A3TestID, MainTitle, ItemOrder, A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, Answer, ItemNum, Imgid, EplID, OrderID, OldTestNum, OldA3TestItemID) VALUES ({0},'{1}',{2},'{3}','{4}','{5}','{6}','{7}','{8}','{9}','{10}','{11}','{12}','{13}','{14}','{15}','{16}','{17}', '{18}',{19},{20},{21},{22},{23},{24})";
                sSql = string.Format(sSql, iNTableid, Maintitle, ItemOrder, A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, Answer, ItemNum, Imgid, EplID, OrderID, OldTestNum, iA3TestItemID);
                ExecuteSQL(sSql);
            }
        }
    }

    private void InsertToBTest(int iOTableid, int iNTableid)
    {
        // This join also returns one row per BTestItem. The shared header fields are taken from
        // the first row only.
        string sSql = "SELECT * FROM [BTest] A INNER JOIN [BTestItem] B ON A.[BTestID]=B.[BTestID] WHERE A.BTestID = {0}";
        sSql = String.Format(sSql, iOTableid);
        DataTable data = DbHelper.CreateDataTable(sSql, FTKID);

        if (data.Rows.Count > 0)
        {
            String Maintitle = "";
            String A = "";
            String B = "";
            String C = "";
            String D = "";
            String E = "";
            String F = "";
            int ItemNum = 0;
            DataRow dr = data.Rows[0];
            Maintitle = dr["MainTitle"].ToString().Replace("'", "''");
            A = dr["A"].ToString().Replace("'", "''");
            B = dr["B"].ToString().Replace("'", "''");
            C = dr["C"].ToString().Replace("'", "''");
            D = dr["D"].ToString().Replace("'", "''");
            E = dr["E"].ToString().Replace("'", "''");
            F = dr["F"].ToString().Replace("'", "''");
            ItemNum = int.Parse(dr["ItemNum"].ToString());

            // One BTest header is written per group, then one BTestItem per joined row, all under
            // the new id.
            sSql = "INSERT INTO BTest (BTestid, MainTitle, A, B, C, D, E, F,ItemNum) VALUES ({0}, '{1}', '{2}', '{3}', '{4}', '{5}', '{6}', '{7}', {8})";
            sSql = string.Format(sSql, iNTableid, Maintitle, A, B, C, D, E, F, ItemNum);
            ExecuteSQL(sSql);

            foreach (DataRow dritem in data.Rows)
            {
                int ItemOrder = 0;
                int Imgid = -1;
                int iEPLID = -1;
                int OrderID = 0;
                int OldTestNum = -1;

                string BTitle = "";
                string sAnswer = "";
                BTitle = dritem["BTitle"].ToString().Replace("'", "''");
                sAnswer = dritem["Answer"].ToString().Replace("'", "''");
                ItemOrder = int.Parse(dritem["ItemOrder"].ToString());
                Imgid = int.Parse(dritem["Imgid"].ToString());
                // Unlike A3 items, B items keep their source EplID as it is.
                iEPLID = int.Parse(dritem["EplID"].ToString());
                OrderID = int.Parse(dritem["OrderID"].ToString());
                OldTestNum = int.Parse(dritem["OldTestNum"].ToString());
                // The source item id is kept in OldBTestItemID.
                int iBtestitemid = int.Parse(dritem["BTestItemID"].ToString());
                sSql = "INSERT INTO BTestItem (BTestID, BTitle, ItemOrder,Answer, Imgid,EplID, OrderID, OldTestNum,OldBTestItemID) VALUES ({0}, '{1}', {2}, '{3}', {4}, {5}, {6}, {7},{8})";
                sSql = string.Format(sSql, iNTableid, BTitle, ItemOrder, sAnswer, Imgid, iEPLID, OrderID, OldTestNum, iBtestitemid);
                ExecuteSQL(sSql);
            }
        }
    }

    /// <summary>
    /// Copies one PDTest row (title, options A and B, answer) to the new id, if the source row
    /// exists.
    /// </summary>
    private void InsertPDTest(int iOTableid, int iNTableid)
    {
        string sSql = "SELECT * FROM PDTest WHERE PDTestid = {0}";
        sSql = String.Format(sSql, iOTableid);
        DataTable data = DbHelper.CreateDataTable(sSql, FTKID);

        if (data.Rows.Count > 0)
        {
            String Maintitle = "";
            String A = "";
            String B = "";
            String Answer = "";

            DataRow dr = data.Rows[0];
            Maintitle = dr["MainTitle"].ToString().Replace("'", "''");
            A = dr["A"].ToString().Replace("'", "''");
            B = dr["B"].ToString().Replace("'", "''");
            Answer = dr["Answer"].ToString().Replace("'", "''");

            sSql = "INSERT INTO PDTest (PDTestid, MainTitle, A, B, Answer) VALUES ({0},'{1}','{2}','{3}','{4}')";
            sSql = string.Format(sSql, iNTableid, Maintitle, A, B, Answer);
            ExecuteSQL(sSql);
        }
    }

    /// <summary>
    /// Copies one TKTest row (title and answer) to the new id, if the source row exists.
    /// </summary>
    private void InsertTKTest(int iOTableid, int iNTableid)
    {
        string sSql = "SELECT * FROM TKTest WHERE TKTestid = {0}";
        sSql = String.Format(sSql, iOTableid);
        DataTable data = DbHelper.CreateDataTable(sSql, FTKID);

        if (data.Rows.Count > 0)
        {
            String Maintitle = "";
            String Answer = "";

            DataRow dr = data.Rows[0];
            Maintitle = dr["MainTitle"].ToString().Replace("'", "''");
            Answer = dr["Answer"].ToString().Replace("'", "''");

            sSql = "INSERT INTO TKTest (TKTestid, MainTitle, Answer) VALUES ({0},'{1}','{2}')";
            sSql = string.Format(sSql, iNTableid, Maintitle, Answer);
            ExecuteSQL(sSql);
        }
    }

    /// <summary>
    /// Copies one JDTest row (title and answer) to the new id, if the source row exists.
    /// </summary>
    private void InsertJDTest(int iOTableid, int iNTableid)
    {
        string sSql = "SELECT * FROM JDTest WHERE JDTestid = {0}";
        sSql = String.Format(sSql, iOTableid);
        DataTable data = DbHelper.CreateDataTable(sSql, FTKID);

        if (data.Rows.Count > 0)
        {
            String Maintitle = "";
            String Answer = "";

            DataRow dr = data.Rows[0];
            Maintitle = dr["MainTitle"].ToString().Replace("'", "''");
            Answer = dr["Answer"].ToString().Replace("'", "''");

            sSql = "INSERT INTO JDTest (JDTestid, MainTitle, Answer) VALUES ({0},'{1}','{2}')";
            sSql = string.Format(sSql, iNTableid, Maintitle, Answer);
            ExecuteSQL(sSql);
        }
    }

    /// <summary>
    /// 将已选中的题加入至ExamLagTextdb数据库中
    /// </summary>
    /// <param name="AllTestIDs"></param>
    /// <param name="style"></param>
    public void TryInsertToExamLagTextdb(string AllTestIDs,string style, double score, string Explain)
    {
        string sSql = "";
        string sTestName = "";
        int iOldTableid = 0, iNewTableid = 0;
        // The id list is filtered to integers before it goes into the IN clause. Rows come back in
        // whatever order the source query returns them, not in list order.
        sSql = "SELECT * FROM AllTest WHERE AllTestid IN ({0})";
        sSql = String.Format(sSql, ToSafeIdList(AllTestIDs));

        DataTable data = DbHelper.CreateDataTable(sSql, FTKID);

        if (data.Rows.Count > 0)
        {
            foreach (DataRow dr in data.Rows)
            {
                //根据AllTest得到该题的类型和ID
                sTestName = dr["TableName"].ToString();
                iOldTableid = int.Parse(dr["TableID"].ToString());

                // Taken before InsertToAllTest writes anything, and an unknown table name already
                // throws here. For example, with XTest holding ids up to 40, both this call and
                // the one in InsertToAllTest give 41, and the XTest copy below then uses 41.
                iNewTableid = GetNewTestTableID(sTestName);

                // StyleID, EplID and Imgid are parsed here but not used further in this method.
                // Each parse can still throw on a non-integer value.
                int StyleID = int.Parse(dr["StyleID"].ToString());
                int EplID = int.Parse(dr["EplID"].ToString());
                int Imgid = int.Parse(dr["Imgid"].ToString());

                //添加AllTest表信息，同时添加相应的Style题型和解析
                InsertToAllTest(dr, style,score,Explain);

                //添加具体考试表，如ATest表、XTest表...
                //注意根据不同表的结构来添加，比如ATest表和XTest表就有点区别，同时EplID和Imgid也要处理
                //但不处理Style和Order排序。
                switch (sTestName)
                {
                    case "ATEST":
                        //题型ATest和解析EplID的判断已添加完毕。
                        InsertToATest(iOldTableid, iNewTableid);                       
                        break;
                    case "XTEST":                       
                        InsertXTest(iOldTableid, iNewTableid); 
                        break;
                    case "BTEST":                 
                        InsertToBTest(iOldTableid, iNewTableid);
                        break;
                    case "A3TEST":
                        InsertA3Test(iOldTableid, iNewTableid);                      
                        break;
                    case "JDTEST":
                        InsertJDTest(iOldTableid, iNewTableid);                      
                        break;
                    case "TKTEST":
                        InsertTKTest(iOldTableid, iNewTableid);                      
                        break;
                    case "PDTEST":
                        InsertPDTest(iOldTableid, iNewTableid);                      
                        break;
                    // Only reached for names that GetNewTestTableID accepted. The throw aborts the
                    // whole batch through the caller's rollback.
                    default: throw new Exception(String.Format("题型[{0}]暂无处理方式，请与作者联系！", sTestName));
                }
            }
        }
    }
    #endregion

    #region 从ExamLogTest数据库中将相关数据删除，并将没有记录的相关数据从Explain、Style表中删除
    /// <summary>
    /// 删除AllTestid列表中的试题及其解析和具体考试表中的记录，并删除Style表中已没有试题的题型。
    /// </summary>
    /// <param name="AllTestids"></param>
    private void TryDeleteTest(string AllTestids)
    {
        string sTest = "";
        int iTableID = -1, iStyleID = -1, iEplID = -1;
        // The filtered list is computed once and used both for the lookup and for the final
        // AllTest delete, so both act on the same ids.
        string safeIds = ToSafeIdList(AllTestids);
        //在删除前找出Style和Explain的ID
        string sSql = "SELECT TableName, TableID, StyleID, EplID FROM AllTest WHERE AllTestid IN ({0})";
        sSql = String.Format(sSql, safeIds);
        // Reads this exam database, not the source bank, because it needs the new ids assigned
        // during the copy.
        DataTable data = this.CreateDataTable(sSql);
        if (data.Rows.Count > 0)
        {
            foreach (DataRow dr in data.Rows)
            {
                sTest = dr["TableName"].ToString().Replace("'", "''");
                iTableID = int.Parse(dr["TableID"].ToString());
                iStyleID = int.Parse(dr["StyleID"].ToString());
                iEplID = int.Parse(dr["EplID"].ToString());

                //不管怎样先删除解析Explain表中相关记录
                sSql = "DELETE FROM Explain WHERE Eplid = " + iEplID + "";
                this.ExecuteSQL(sSql);

                //不管怎样都应删除考试表相关记录
                switch (sTest)
                {
                    case "ATEST":
                        sSql = "DELETE FROM ATest WHERE ATestid = " + iTableID + "";
                        this.ExecuteSQL(sSql);
                        break;
                    case "XTEST":
                        sSql = "DELETE FROM XTest WHERE XTestid = " + iTableID + "";
                        this.ExecuteSQL(sSql);
                        break;
                    case "BTEST":
                        // For grouped types the item rows are deleted before their header row.
                        sSql = "DELETE FROM BTestItem WHERE BTestID = " + iTableID + "";
                        this.ExecuteSQL(sSql);
                        sSql = "DELETE FROM BTest WHERE BTestID = " + iTableID + "";
                        this.ExecuteSQL(sSql);
                        break;
                    case "A3TEST":
                        sSql = "DELETE FROM A3TestItem WHERE A3TestID = " + iTableID + "";
                        this.ExecuteSQL(sSql);
                        sSql = "DELETE FROM A3Test WHERE A3Testid = " + iTableID + "";
                        this.ExecuteSQL(sSql);
                        break;
                    case "JDTEST":
                        sSql = "DELETE FROM JDTest WHERE JDTestid = " + iTableID + "";
                        this.ExecuteSQL(sSql);
                        break;
                    case "TKTEST":
                        sSql = "DELETE FROM TKTest WHERE TKTestid = " + iTableID + "";
                        this.ExecuteSQL(sSql);
                        break;
                    case "PDTEST":
                        sSql = "DELETE FROM PDTest WHERE PDTestid = " + iTableID + "";
                        this.ExecuteSQL(sSql);
                        break;
                    // Unknown table names are skipped silently here, unlike the insert path, which
                    // throws.
                    default: break;
                }
            }
        }
        // The AllTest rows go last, after their Explain and per-type rows are gone.
        sSql = "DELETE FROM AllTest WHERE AllTestid IN (" + safeIds + ")";
        ExecuteSQL(sSql);
        //删除Style表的依据：如果删除了AllTest表中相应记录，则去Style表中遍例AllTest表是否还有数据，如果AllTest表没有了，则Style表也有此题型也没有了，那么就删除此题型。
        sSql = "delete from Style where StyleID not in (select StyleID from AllTest group by StyleID)";
        ExecuteSQL(sSql);
    }

    /// <summary>
    /// Deletes all the listed questions in one transaction, so either all are removed or none are.
    /// Errors are rethrown after rollback, and the connection is closed either way.
    /// </summary>
    public void DeleteTest(string AllTestids)
    {
        this.BeginTransaction();
        try
        {
            TryDeleteTest(AllTestids);
            this.Commit();
        }
        catch (Exception ex)
        {
            this.Rollback();
            throw ex;
        }
        finally
        {
            CloseConnection();
        }
    }

    /// <summary>
    /// Empties every question table, then Style, Explain and AllTest. There is no transaction here,
    /// so each DELETE stands on its own, and a failure part-way leaves the earlier tables already
    /// emptied.
    /// </summary>
    public void DeleteAllTest()
    {
        string sSql = "";
        //删除考试表
        sSql = "DELETE FROM ATest";
        ExecuteSQL(sSql);
        sSql = "DELETE FROM A3Test";
        ExecuteSQL(sSql);
        sSql = "DELETE FROM A3TestItem";
        ExecuteSQL(sSql);
        sSql = "DELETE FROM BTest";
        ExecuteSQL(sSql);
        sSql = "DELETE FROM BTestItem";
        ExecuteSQL(sSql);
        sSql = "DELETE FROM TKTest";
        ExecuteSQL(sSql);
        sSql = "DELETE FROM JDTest";
        ExecuteSQL(sSql);
        sSql = "DELETE FROM PDTest";
        ExecuteSQL(sSql);
        sSql = "DELETE FROM XTest";
        ExecuteSQL(sSql);
        sSql = "DELETE FROM Style";
        //删除Style表
        ExecuteSQL(sSql);
        sSql = "DELETE FROM Explain";
        //删除Explain表
        ExecuteSQL(sSql);

        sSql = "DELETE FROM AllTest";
        //删除AllTest表
        ExecuteSQL(sSql);
    }

    /// <summary>
    /// 获取某一题型的分值
    /// </summary>
    /// <param name="Styleid"></param>
    /// <param name="Type"></param>
    /// <returns></returns>
    public double GetStyleScore(int Styleid, string Type)
    {
        // The result is (count of joined rows) × Score of the style.
        string sql;
        if (Type == "BTEST")
        {
            // Joining BTestItem counts item rows, not AllTest rows. For example, one B group with
            // 3 items and Score 2 gives Num 3 and a result of 6.
            sql = "SELECT Count(A.AllTestid) AS Num,D.Score AS Score FROM AllTest A INNER JOIN BTest B ON A.TableID=B.BTestID AND A.TableName='BTEST' INNER JOIN BTestItem C ON B.BTestID=C.BTestID INNER JOIN Style D ON A.StyleID=D.StyleID WHERE D.StyleID={0}";
        }
        else if (Type == "A3TEST")
        {
            // The same item-level count applies to A3 groups through A3TestItem.
            sql = "SELECT Count(A.AllTestid) AS Num,D.Score AS Score FROM AllTest A INNER JOIN A3Test B ON A.TableID=B.A3TestID AND A.TableName='A3TEST' INNER JOIN A3TestItem C ON B.A3TestID=C.A3TestID INNER JOIN Style D ON A.StyleID=D.StyleID WHERE D.StyleID={0}";
        }
        else
        {
            // For other types each AllTest row with this style counts once. For example, 10
            // questions at Score 1.5 give 15.
            sql = "SELECT Count(A.AllTestid) AS Num,B.Score AS Score FROM AllTest A INNER JOIN  Style B ON A.StyleID=B.StyleID WHERE B.StyleID={0}";
        }
        sql = string.Format(sql, Styleid);
        DataTable dt = this.CreateDataTable(sql);
        if (dt.Rows.Count > 0)
        {
            // Both values go through ToString and double.Parse, so they are parsed with the
            // current culture's number format.
            return (double.Parse(dt.Rows[0]["Num"].ToString()) * double.Parse(dt.Rows[0]["Score"].ToString()));
        }
        else
        {
            return 0;
        }
    }
    #endregion
}
