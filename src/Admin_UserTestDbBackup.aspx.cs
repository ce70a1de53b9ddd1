/*
 * Backs up and restores a question-bank data folder from an admin page. Backup zips the UserTestdb
 * folder in the page's physical directory and sends the archive to the browser. Restore saves an
 * uploaded zip to a temp file, unpacks it over that directory, then copies rows read through
 * UserTestdb.CreateDataTable into the database chosen by each row's TKID via db.ExecuteSQL. The
 * lookup tables (Source, Subject, Chapter, Style) are copied under their old ids by
 * delete-then-insert. Each AllTest row then copies its question, and any explanation, under fresh
 * max+1 ids, and is re-inserted pointing at those new ids.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SQLite;
using EvviTro;

public partial class Admin_UserTestDbBackup : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        // Page_Load runs before any button click handler in the page lifecycle, so this admin
        // login check runs ahead of both backup and restore on every request, postbacks included.
        Admin_CheckLogin.CheckLogin(this);
    }
    /// <summary>
    /// Zips the UserTestdb folder in the page's physical directory into UserTestdb.zip in the same
    /// directory, then hands that file to prg.FileDownloadAndDelete. If ZipClass.Zip returns false,
    /// a failure message is shown and no download is attempted.
    /// </summary>
    protected void btnAll_Click1(object sender, EventArgs e)
    {
        // MapPath("") resolves to the physical folder of the current request, so both the data
        // folder and the zip are located next to this page.
        string _mapPath1 = Server.MapPath("");
        string _path = _mapPath1 + "/UserTestdb";
        if (!ZipClass.Zip(_path, _mapPath1 + "/UserTestdb.zip", ""))
        {
            prg.ShowMSG(this, "压缩文件失败");
            return;
        }
        prg.FileDownloadAndDelete(_mapPath1 + "/UserTestdb.zip");
    }
    /// <summary>
    /// Restores from an uploaded backup zip. It stops early with a message when no file was chosen
    /// or when the unpacked archive lacks UserTestdb/UserTestdb.db. Otherwise it replays the five
    /// Add steps in the order written.
    /// </summary>
    protected void btnReAll_Click(object sender, EventArgs e)
    {
        string _mapPath1 = Server.MapPath("");
        string _fileName = fileAll.FileName;
        // FileName is an empty string when the upload control was posted without a file. Only this
        // check uses the client's file name.
        if (_fileName == "")
        {
            prg.ShowMSG(this, "请选择要还原的文件。");
            return;
        }
        // The upload is stored under a random name in the system temp folder with a .zip
        // extension, so the name the client sent plays no part in the path.
        _fileName = System.IO.Path.Combine(System.IO.Path.GetTempPath(), System.IO.Path.GetRandomFileName() + ".zip");
        fileAll.SaveAs(_fileName);

        // An exception from unpacking or from any Add step lands in the catch below, and every
        // later step is skipped. Examples are a FormatException from int.Parse or bool.Parse on a
        // bad cell. Source, Subject, Chapter and Style go before AllTest because AllTest rows copy
        // their StyleID, Cptid, Sbjid and SrcID unchanged, and those match only once the lookup
        // rows are back under their old ids.
        try
        {
            // Unpacks into the page folder itself, so the archive's UserTestdb folder overwrites
            // the one that backup zips.
            UnZipClass.UnZip(_fileName, _mapPath1, "");

            // This file is the one required sign that the upload is a valid backup. If it is
            // missing, no table is touched.
            if (!System.IO.File.Exists(_mapPath1 + "/UserTestdb/UserTestdb.db"))
            {
                prg.ShowMSG(this, "数据库文件不存在，请确认还原文件是否正确。");
                return;
            }

            #region 清空原数据，循环还原

            ///导入数据源
            AddSource();
            ///导入科目
            AddSubject();
            ///大纲
            AddChapter();
            ///题型
            AddStyle();
            ///试题
            AddAllTest();

            #endregion

        }
        catch (Exception ex)
        {
            prg.ShowMSG(this, "还原失败。原因：" + ex.ToString());
            return;
        }

    }

    /// <summary>
    /// 转义SQL字符串中的单引号
    /// </summary>
    private static string SqlText(string value)
    {
        // Doubles each single quote so the value can sit inside a '...' SQL literal, for example
        // it's becomes it''s. Null becomes an empty string, so the formatted SQL never holds a
        // null reference.
        return value == null ? "" : value.Replace("'", "''");
    }

    /// <summary>
    /// Copies every Source row into the database named by that row's TKID. An empty table returns
    /// with nothing written.
    /// </summary>
    private void AddSource()
    {
        string sql = "select * from Source";
        DataTable dtSource = UserTestdb.CreateDataTable(sql);
        if (dtSource.Rows.Count <= 0) return;

        // Enabled is formatted inside quotes, and bool.ToString yields True or False, so the
        // column receives the text 'True' or 'False'.
        string sqlInsert = "insert into Source(Srcid,Source,Sortid,Enabled) values({0},'{1}',{2},'{3}')";

        string _Source;
        int _Sortid;
        bool _Enabled;
        int _TKID;
        int _OldSrcid;
        foreach (DataRow dr in dtSource.Rows)
        {
            int.Parse(dr["Srcid"].ToString());
            _Source = dr["Source"].ToString();
            _Sortid = int.Parse(dr["Sortid"].ToString());
            _Enabled = bool.Parse(dr["Enabled"].ToString());
            _TKID = int.Parse(dr["TKID"].ToString());
            // OldSrcid, not Srcid, keys both the delete and the insert. An existing target row
            // with that id is removed, then re-created with the backup's values under the same id.
            _OldSrcid = int.Parse(dr["OldSrcid"].ToString());

            //原数据
            db.ExecuteSQL("delete from Source where Srcid=" + _OldSrcid.ToString(), _TKID);

            //插入数据
            sql = string.Format(sqlInsert, _OldSrcid, SqlText(_Source), _Sortid, _Enabled);
            db.ExecuteSQL(sql, _TKID);

        }
    }
    /// <summary>
    /// Same delete-then-insert pattern as AddSource for Subject rows. OldSbjid becomes the Sbjid
    /// written, so chapters and questions that refer to it still match.
    /// </summary>
    private void AddSubject()
    {
        string sql = "select * from Subject";
        DataTable dtSubject = UserTestdb.CreateDataTable(sql);
        if (dtSubject.Rows.Count <= 0) return;

        string sqlInsert = "insert into Subject(Sbjid, Subject, Sortid, Enabled) values({0},'{1}',{2},'{3}')";

        string _Subject;
        int _Sortid;
        bool _Enabled;
        int _TKID;
        int _OldSbjid;
        foreach (DataRow dr in dtSubject.Rows)
        {
            int.Parse(dr["Sbjid"].ToString());
            _Subject = dr["Subject"].ToString();
            _Sortid = int.Parse(dr["Sortid"].ToString());
            _Enabled = bool.Parse(dr["Enabled"].ToString());
            _TKID = int.Parse(dr["TKID"].ToString());
            _OldSbjid = int.Parse(dr["OldSbjid"].ToString());

            //原数据
            db.ExecuteSQL("delete from Subject where Sbjid=" + _OldSbjid.ToString(), _TKID);

            //插入数据
            sql = string.Format(sqlInsert, _OldSbjid, SqlText(_Subject), _Sortid, _Enabled);
            db.ExecuteSQL(sql, _TKID);

        }
    }
    /// <summary>
    /// Restores Chapter rows under OldCptid. Sbjid and Srcid are copied as stored, and they line up
    /// with the Subject and Source rows already re-inserted under their old ids.
    /// </summary>
    private void AddChapter()
    {
        string sql = "select * from Chapter";
        DataTable dtSubject = UserTestdb.CreateDataTable(sql);
        if (dtSubject.Rows.Count <= 0) return;

        // S and E are text columns and go through SqlText. TestCount and TestedNum are written as
        // bare integers.
        string sqlInsert = "insert into Chapter(CptID,Chapter,Sbjid,Srcid,Sortid,Enabled,TestCount,S,E,TestedNum) values({0},'{1}',{2},{3},{4},'{5}',{6},'{7}','{8}',{9})";

        string _Chapter;
        int _Sbjid;
        int _Srcid; int _Sortid;
        bool _Enabled;
        int _TestCount;
        string _S;
        string _E;
        int _TestedNum;

        int _TKID;
        int _oldCptid;

        foreach (DataRow dr in dtSubject.Rows)
        {
            int.Parse(dr["CptID"].ToString());
            _Chapter = dr["Chapter"].ToString();
            _Sbjid = int.Parse(dr["Sbjid"].ToString());
            _Srcid = int.Parse(dr["Srcid"].ToString());
            _Sortid = int.Parse(dr["Sortid"].ToString());
            _Enabled = bool.Parse(dr["Enabled"].ToString());
            _TestCount = int.Parse(dr["TestCount"].ToString());
            _S = dr["S"].ToString();
            _E = dr["E"].ToString();
            _TestedNum = int.Parse(dr["TestedNum"].ToString());
            _TKID = int.Parse(dr["TKID"].ToString());
            _oldCptid = int.Parse(dr["OldCptid"].ToString());

            //原数据
            db.ExecuteSQL("delete from Chapter where CptID=" + _oldCptid.ToString(), _TKID);

            //插入数据
            sql = string.Format(sqlInsert, _oldCptid, SqlText(_Chapter), _Sbjid, _Srcid, _Sortid, _Enabled, _TestCount, SqlText(_S), SqlText(_E), _TestedNum);
            db.ExecuteSQL(sql, _TKID);

        }
    }

    /// <summary>
    /// Restores Style rows under OldStyleID with the same delete-then-insert pattern. Score is
    /// parsed as a double and written unquoted, while Style, Explain and Type are escaped text.
    /// </summary>
    private void AddStyle()
    {
        string sql = "select * from Style";
        DataTable dtStyle = UserTestdb.CreateDataTable(sql);
        if (dtStyle.Rows.Count <= 0) return;

        string sqlInsert = "insert into Style(StyleID,Style,Explain,Score,Type,Sortid,Enabled) values({0},'{1}','{2}',{3},'{4}',{5},'{6}')";

        string _Style;
        string _Explain;
        double _Score;
        string _Type;
        int _Sortid;
        bool _Enabled;
        int _TKID;
        int _OldStyleID;
        foreach (DataRow dr in dtStyle.Rows)
        {
            int.Parse(dr["StyleID"].ToString());
            _Style = dr["Style"].ToString();
            _Explain = dr["Explain"].ToString();
            _Score = double.Parse(dr["Score"].ToString());
            _Type = dr["Type"].ToString();
            _Sortid = int.Parse(dr["Sortid"].ToString());
            _Enabled = bool.Parse(dr["Enabled"].ToString());
            _TKID = int.Parse(dr["TKID"].ToString());
            _OldStyleID = int.Parse(dr["OldStyleID"].ToString());

            //原数据
            db.ExecuteSQL("delete from Style where StyleID=" + _OldStyleID.ToString(), _TKID);

            //插入数据
            sql = string.Format(sqlInsert, _OldStyleID, SqlText(_Style), SqlText(_Explain), _Score, SqlText(_Type), _Sortid, _Enabled);
            db.ExecuteSQL(sql, _TKID);

        }
    }

    /// <summary>
    /// Restores the question index. For each AllTest row, it deletes the target row with the old
    /// id, copies the referenced question into its per-type table, and inserts the index row again
    /// with the question's new TableID and EplID. An empty table shows a "no questions" message and
    /// returns, so the success message is not shown in that case.
    /// </summary>
    private void AddAllTest()
    {
        string sql = "select * from AllTest";
        DataTable dtAllTest = UserTestdb.CreateDataTable(sql);
        if (dtAllTest.Rows.Count <= 0)
        {
            prg.ShowMSG(this, "无试题！");
            return;
        }

        string _TableName;
        int _Tableid;
        int _Styleid;
        int _Cptid;
        int _EplID;
        int _Imgid;
        int _New;
        int _OrderID;
        int _TestedNum;
        bool _IsFav;
        int _Star;
        int _UserNoteID;
        bool _IsRight;
        int _Sbjid;
        int _SrcID;
        int _BookInfoID;
        int _OldTestNum;
        int _BeginPageNum;
        string _Difficulty;
        int _BaseCptID;
        int _AddUserID;
        string _AddTime;
        int _UpdateUserID;
        string _UpdateTime;
        int _TKID;
        int _oldAllTestid;
        foreach (DataRow dr in dtAllTest.Rows)
        {
            int.Parse(dr["AllTestid"].ToString());
            _TableName = dr["TableName"].ToString();
            _Tableid = int.Parse(dr["TableID"].ToString());
            _Styleid = int.Parse(dr["Styleid"].ToString());
            _Cptid = int.Parse(dr["Cptid"].ToString());
            _EplID = int.Parse(dr["Eplid"].ToString());
            _Imgid = int.Parse(dr["Imgid"].ToString());
            _New = int.Parse(dr["New"].ToString());
            _OrderID = int.Parse(dr["OrderID"].ToString());
            _TestedNum = int.Parse(dr["TestedNum"].ToString());
            _IsFav = bool.Parse(dr["IsFav"].ToString());
            _Star = int.Parse(dr["Star"].ToString());
            _UserNoteID = int.Parse(dr["UserNoteID"].ToString());
            _IsRight = bool.Parse(dr["IsRight"].ToString());
            _Sbjid = int.Parse(dr["SbjID"].ToString());
            _SrcID = int.Parse(dr["SrcID"].ToString());
            _BookInfoID = int.Parse(dr["BookInfoID"].ToString());
            _OldTestNum = int.Parse(dr["OldTestNum"].ToString());
            _BeginPageNum = int.Parse(dr["BeginPageNum"].ToString());
            _Difficulty = dr["Difficulty"].ToString();

            _BaseCptID = int.Parse(dr["BaseCptID"].ToString());

            _AddUserID = int.Parse(dr["AddUserID"].ToString());
            _AddTime = dr["AddTime"].ToString();
            _UpdateUserID = int.Parse(dr["UpdateUserID"].ToString());
            _UpdateTime = dr["UpdateTime"].ToString();

            _TKID = int.Parse(dr["TKID"].ToString());
            _oldAllTestid = int.Parse(dr["OldAllTestid"].ToString());

            // Done before the switch so the old index row is gone whether or not the TableName
            // matches a known type.
            db.ExecuteSQL("delete from AllTest where AllTestid=" + _oldAllTestid.ToString(), _TKID);

            // Each Add*Test method may overwrite _Tableid and _EplID through ref. Example: a row
            // with TableName XTEST, TableID 12 and Eplid 5 reads XTest 12. If the target's largest
            // XTestid is 57, the question is inserted as 58. Explanation 5 is copied, and if the
            // largest Eplid is 30 it becomes 31. The AllTest row is then written with TableID 58
            // and EplID 31.
            switch (_TableName)
            {
                #region
                case "XTEST"://选择题

                    AddXTest(_TKID, ref _Tableid, ref _EplID);
                    break;
                case "TKTEST"://填空题

                    AddTKTest(_TKID, ref _Tableid, ref _EplID);
                    break;
                case "PDTEST"://判断题

                    AddPDTest(_TKID, ref _Tableid, ref _EplID);
                    break;
                case "JDTEST"://简答题

                    AddJDTest(_TKID, ref _Tableid, ref _EplID);
                    break;
                case "A3TEST": //A3
                    AddA3Test(_TKID, ref _Tableid, ref _EplID);
                    break;
                case "BTEST"://B1

                    AddBTest(_TKID, ref _Tableid, ref _EplID);
                    break;
                case "ATEST"://MQ

                    AddATest(_TKID, ref _Tableid, ref _EplID);
                    break;
                #endregion
                // An unknown TableName copies no question, and the index row is inserted with its
                // TableID and EplID unchanged.
                default:
                    break;
            }


            // AllTestid keeps the old id. IsFav and IsRight are quoted, so they are stored as
            // 'True' or 'False'.
            sql = "INSERT INTO [AllTest](AllTestid,TableName,TableID,StyleID,Cptid,EplID,Imgid,New,OrderID,TestedNum,IsFav,Star,UserNoteID,IsRight,Sbjid,SrcID,BookInfoID,OldTestNum,BeginPageNum,Difficulty,BaseCptID) VALUES({0},'{1}',{2},{3},{4},{5},{6},{7},{8},{9},'{10}',{11},{12},'{13}',{14},{15},{16},{17},{18},'{19}',{20})";
            sql = string.Format(sql, _oldAllTestid, SqlText(_TableName), _Tableid, _Styleid, _Cptid, _EplID, _Imgid, _New, _OrderID, _TestedNum, _IsFav, _Star, _UserNoteID, _IsRight, _Sbjid, _SrcID, _BookInfoID, _OldTestNum, _BeginPageNum, SqlText(_Difficulty), _BaseCptID);
            db.ExecuteSQL(sql, _TKID);
        }
        // Reached only after every row has been processed without an exception.
        prg.ShowMSG(this, "还原成功！");
    }

    /// <summary>
    /// 插入 Explain 
    /// </summary>
    private int AddExplain(int TKID, int Tableid, int Eplid)
    {

        // Copies one explanation row from the backup to the target under a new id and returns that
        // id. If no row has the given Eplid, it returns -1 without writing, and the callers store
        // that -1 as the question's EplID.
        string sqlselect = "select * from Explain where Eplid=" + Eplid.ToString();
        DataTable dtExplain = UserTestdb.CreateDataTable(sqlselect); ;
        // Only Rows[0] is used, so if several rows share an Eplid, the rest are ignored.
        if (dtExplain == null || dtExplain.Rows.Count <= 0) return -1;// 不存在

        //插入步骤1：获取值
        DataRow dr = dtExplain.Rows[0];
        string _Explain = dr["Explain"].ToString();
        int _Imgid = int.Parse(dr["Imgid"].ToString());
        string _TableName = dr["TableName"].ToString();

        //插入步骤2：计算ID
        Eplid = db.GetMaxID("Eplid", "Explain", TKID) + 1;

        //插入步骤3：插入数据
        string sqlInsert = "insert into Explain(Eplid,Explain,Imgid,TableName,Tableid) values({0},'{1}',{2},'{3}',{4})";
        // The Tableid passed in is the question's new id, so the copied explanation points at the
        // re-inserted question rather than the backup's question.
        sqlInsert = string.Format(sqlInsert, Eplid, SqlText(_Explain), _Imgid, SqlText(_TableName), Tableid);
        db.ExecuteSQL(sqlInsert, TKID);

        return Eplid;
    }
    /// <summary>
    /// 添加A型题
    /// </summary>
    private void AddATest(int TKID, ref int Tableid, ref int Eplid)
    {
        // Copies one ATest question into the target under a new id. If the backup has no row with
        // this id, it returns at once, leaving Tableid and Eplid as passed, so the AllTest row
        // keeps the backup's ids.
        string sql = "select * from ATest where ATestid=" + Tableid.ToString();
        DataTable dtATest = UserTestdb.CreateDataTable(sql);
        if (dtATest.Rows.Count <= 0) return;

        DataRow dr = dtATest.Rows[0];

        string _MainTitle = dr["Maintitle"].ToString();
        string _A = dr["A"].ToString();
        string _B = dr["B"].ToString();
        string _C = dr["C"].ToString();
        string _D = dr["D"].ToString();
        string _E = dr["E"].ToString();
        string _F = dr["F"].ToString();
        string _Answer = dr["Answer"].ToString();
        int _ItemNum = int.Parse(dr["ItemNum"].ToString());

        // oldTableid holds the newly allocated id: the target's largest ATestid plus one, for
        // example 40 becomes 41.
        int oldTableid = db.GetMaxID("ATestid", "ATest", TKID) + 1;
        sql = "insert into ATest(ATestid,Maintitle,A,B,C,D,E,F,Answer,ItemNum) values({0},'{1}','{2}','{3}','{4}','{5}','{6}','{7}','{8}',{9})";
        sql = string.Format(sql, oldTableid, SqlText(_MainTitle), SqlText(_A), SqlText(_B), SqlText(_C), SqlText(_D), SqlText(_E), SqlText(_F), SqlText(_Answer), _ItemNum);
        db.ExecuteSQL(sql, TKID);

        // Only a positive Eplid is treated as a link to an explanation. Zero or a negative value
        // is left as it is.
        if (Eplid > 0)
        {
            Eplid = AddExplain(TKID, oldTableid, Eplid);
        }

        // Written back through ref so AddAllTest stores the new question id in the AllTest row.
        Tableid = oldTableid;
    }
    /// <summary>
    /// 添加X型题
    /// </summary>
    private void AddXTest(int TKID, ref int Tableid, ref int Eplid)
    {

        // Same steps as AddATest for the XTest table, with the same columns. The new id is the
        // largest XTestid plus one, and it is returned through Tableid after any explanation has
        // been copied.
        string sql = "select * from XTest where XTestid=" + Tableid.ToString();
        DataTable dtXTest = UserTestdb.CreateDataTable(sql);
        if (dtXTest.Rows.Count <= 0) return;

        DataRow dr = dtXTest.Rows[0];
        string _MainTitle = dr["Maintitle"].ToString();
        string _A = dr["A"].ToString();
        string _B = dr["B"].ToString();
        string _C = dr["C"].ToString();
        string _D = dr["D"].ToString();
        string _E = dr["E"].ToString();
        string _F = dr["F"].ToString();
        string _Answer = dr["Answer"].ToString();
        int _ItemNum = int.Parse(dr["ItemNum"].ToString());

        int oldTableid = db.GetMaxID("XTestid", "XTest", TKID) + 1;
        sql = "insert into XTest(XTestid,Maintitle,A,B,C,D,E,F,Answer,ItemNum) values({0},'{1}','{2}','{3}','{4}','{5}','{6}','{7}','{8}',{9})";
        sql = string.Format(sql, oldTableid, SqlText(_MainTitle), SqlText(_A), SqlText(_B), SqlText(_C), SqlText(_D), SqlText(_E), SqlText(_F), SqlText(_Answer), _ItemNum);
        db.ExecuteSQL(sql, TKID);

        if (Eplid > 0)
        {
            Eplid = AddExplain(TKID, oldTableid, Eplid);
        }

        Tableid = oldTableid;
    }
    /// <summary>
    /// 添加TK型题
    /// </summary>
    private void AddTKTest(int TKID, ref int Tableid, ref int Eplid)
    {
        // Copies a TKTest question, which has only Maintitle and Answer, under the largest
        // TKTestid plus one. A missing source row leaves both ref values untouched.
        string sql = "select * from TKTest where TKTestid=" + Tableid.ToString();
        DataTable dtTKTest = UserTestdb.CreateDataTable(sql);
        if (dtTKTest.Rows.Count <= 0) return;

        DataRow dr = dtTKTest.Rows[0];

        string _MainTitle = dr["Maintitle"].ToString();
        string _Answer = dr["Answer"].ToString();

        int oldTableid = db.GetMaxID("TKTestid", "TKTest", TKID) + 1;
        sql = "insert into TKTest(TKTestid,Maintitle,Answer) values({0},'{1}','{2}')";
        sql = string.Format(sql, oldTableid, SqlText(_MainTitle), SqlText(_Answer));
        db.ExecuteSQL(sql, TKID);

        if (Eplid > 0)
        {
            Eplid = AddExplain(TKID, oldTableid, Eplid);
        }

        Tableid = oldTableid;

    }
    /// <summary>
    /// 添加PD型题
    /// </summary>
    private void AddPDTest(int TKID, ref int Tableid, ref int Eplid)
    {
        // Copies a PDTest question with its two options A and B, plus Answer, under the largest
        // PDTestid plus one. Any linked explanation is copied the same way as in AddATest.
        string sql = "select * from PDTest where PDTestid=" + Tableid.ToString();
        DataTable dtPDTest = UserTestdb.CreateDataTable(sql);
        if (dtPDTest.Rows.Count <= 0) return;

        DataRow dr = dtPDTest.Rows[0];

        string _MainTitle = dr["Maintitle"].ToString();
        string _A = dr["A"].ToString();
        string _B = dr["B"].ToString();

        string _Answer = dr["Answer"].ToString();

        int oldTableid = db.GetMaxID("PDTestid", "PDTest", TKID) + 1;
        sql = "insert into PDTest(PDTestid,Maintitle,A,B,Answer) values({0},'{1}','{2}','{3}','{4}')";
        sql = string.Format(sql, oldTableid, SqlText(_MainTitle), SqlText(_A), SqlText(_B), SqlText(_Answer));
        db.ExecuteSQL(sql, TKID);

        if (Eplid > 0)
        {
            Eplid = AddExplain(TKID, oldTableid, Eplid);
        }

        Tableid = oldTableid;

    }
    /// <summary>
    /// 添加JD型题
    /// </summary>
    private void AddJDTest(int TKID, ref int Tableid, ref int Eplid)
    {
        // Copies a JDTest question, which has only Maintitle and Answer, under the largest
        // JDTestid plus one. It then updates Tableid and, when positive, Eplid through ref.
        string sql = "select * from JDTest where JDTestid=" + Tableid.ToString();
        DataTable dtJDTest = UserTestdb.CreateDataTable(sql);
        if (dtJDTest.Rows.Count <= 0) return;

        DataRow dr = dtJDTest.Rows[0];

        string _MainTitle = dr["Maintitle"].ToString();
        string _Answer = dr["Answer"].ToString();

        int oldTableid = db.GetMaxID("JDTestid", "JDTest", TKID) + 1;
        sql = "insert into JDTest(JDTestid,Maintitle,Answer) values({0},'{1}','{2}')";
        sql = string.Format(sql, oldTableid, SqlText(_MainTitle), SqlText(_Answer));
        db.ExecuteSQL(sql, TKID);

        if (Eplid > 0)
        {
            Eplid = AddExplain(TKID, oldTableid, Eplid);
        }

        Tableid = oldTableid;

    }
    /// <summary>
    /// 添加A3型题
    /// </summary>
    private void AddA3Test(int TKID, ref int Tableid, ref int Eplid)
    {
        // Copies an A3Test parent under a new id, then copies all of its A3TestItem rows and
        // re-points them at that new parent id.
        string sql = "select * from A3Test where A3Testid=" + Tableid.ToString();
        DataTable dtA3Test = UserTestdb.CreateDataTable(sql);
        if (dtA3Test.Rows.Count <= 0) return;

        DataRow dr = dtA3Test.Rows[0];

        // The backup's parent id is kept here because Tableid is overwritten below, and the items
        // must be looked up in the backup by this original value.
        int _A3Testid = int.Parse(dr["A3Testid"].ToString());
        string _FrontTitle = dr["FrontTitle"].ToString();

        //添加A3Test
        Tableid = db.GetMaxID("A3Testid", "A3Test", TKID) + 1;
        // Clears any target row already holding the new id before inserting. Unlike the
        // single-table types, Tableid is changed before the insert.
        db.ExecuteSQL("delete from A3Test where A3Testid=" + Tableid.ToString(), TKID);
        sql = "insert into A3Test(A3Testid,FrontTitle) values({0},'{1}')";
        sql = string.Format(sql, Tableid, SqlText(_FrontTitle));
        db.ExecuteSQL(sql, TKID);
        if (Eplid > 0)
        {
            Eplid = AddExplain(TKID, Tableid, Eplid);
        }

        //添加A3TestItem
        sql = "select * from A3TestItem where A3Testid=" + _A3Testid.ToString();
        dtA3Test = UserTestdb.CreateDataTable(sql);
        // With no items, the method returns after the parent and explanation are written, and
        // Tableid already holds the new id.
        if (dtA3Test.Rows.Count <= 0) return;

        string sqlInsert = "insert into A3TestItem(A3TestItemid,A3Testid,MainTitle,ItemOrder,A,B,C,D,E,F,G,H,I,J,K,L,M,N,O,Answer,ItemNum,Imgid,EplID,OrderID,OldTestNum) values({0},{1},'{2}',{3},'{4}','{5}','{6}','{7}','{8}','{9}','{10}','{11}','','','','','','','','{12}',{13},{14},{15},{16},{17})";
        foreach (DataRow drItem in dtA3Test.Rows)
        {
            string _MainTitle = drItem["MainTitle"].ToString();
            int _ItemOrder = int.Parse(drItem["ItemOrder"].ToString());
            string _A = drItem["A"].ToString();
            string _B = drItem["B"].ToString();
            string _C = drItem["C"].ToString();
            string _D = drItem["D"].ToString();
            string _E = drItem["E"].ToString();
            string _F = drItem["F"].ToString();
            string _G = drItem["G"].ToString();
            string _H = drItem["H"].ToString();
            string _Answer = drItem["Answer"].ToString();
            int _ItemNum = int.Parse(drItem["ItemNum"].ToString());
            int _Imgid = int.Parse(drItem["Imgid"].ToString());
            // An item's Eplid is copied as stored and is not run through AddExplain, so it is not
            // remapped to a new id.
            int _Eplid = int.Parse(drItem["Eplid"].ToString());
            int _OrderID = int.Parse(drItem["OrderID"].ToString());
            int _OldTestNum = int.Parse(drItem["OldTestNum"].ToString());

            // Items keep their old ids through OldA3TestItemid, delete-then-insert, while their
            // A3Testid is set to the parent's new id.
            int _A3TestItemid = int.Parse(drItem["OldA3TestItemid"].ToString());

            db.ExecuteSQL("delete from A3TestItem where A3TestItemid=" + _A3TestItemid.ToString(), TKID);
            sql = string.Format(sqlInsert, _A3TestItemid, Tableid, SqlText(_MainTitle), _ItemOrder, SqlText(_A), SqlText(_B), SqlText(_C), SqlText(_D), SqlText(_E), SqlText(_F), SqlText(_G), SqlText(_H), SqlText(_Answer), _ItemNum, _Imgid, _Eplid, _OrderID, _OldTestNum);
            db.ExecuteSQL(sql, TKID);
        }

    }

    /// <summary>
    /// 添加B1型题
    /// </summary>
    private void AddBTest(int TKID, ref int Tableid, ref int Eplid)
    {

        // Copies a BTest parent under the largest BTestid plus one, with options A to F and
        // ItemNum. It then copies each of its BTestItem rows, re-pointed at the new parent id.
        string sql = "select * from BTest where BTestid=" + Tableid.ToString();
        DataTable dtA3Test = UserTestdb.CreateDataTable(sql);
        if (dtA3Test.Rows.Count <= 0) return;

        DataRow dr = dtA3Test.Rows[0];

        // Saved before Tableid is overwritten so the backup's items can still be found by their
        // original parent id.
        int _BTestid = int.Parse(dr["BTestid"].ToString());
        string _MainTitle = dr["MainTitle"].ToString();
        string _A = dr["A"].ToString();
        string _B = dr["B"].ToString();
        string _C = dr["C"].ToString();
        string _D = dr["D"].ToString();
        string _E = dr["E"].ToString();
        string _F = dr["F"].ToString();

        int _ItemNum = int.Parse(dr["ItemNum"].ToString());


        //添加BTest
        Tableid = db.GetMaxID("BTestid", "BTest", TKID) + 1;

        // As in AddA3Test, any target row already at the new id is deleted before the insert.
        db.ExecuteSQL("delete from BTest where BTestid=" + Tableid.ToString(), TKID);

        sql = "insert into BTest(BTestid,MainTitle,A,B,C,D,E,F,ItemNum) values({0},'{1}','{2}','{3}','{4}','{5}','{6}','{7}',{8})";
        sql = string.Format(sql, Tableid, SqlText(_MainTitle), SqlText(_A), SqlText(_B), SqlText(_C), SqlText(_D), SqlText(_E), SqlText(_F), _ItemNum);
        db.ExecuteSQL(sql, TKID);
        if (Eplid > 0)
        {
            Eplid = AddExplain(TKID, Tableid, Eplid);
        }

        //添加BTestItem
        sql = "select * from BTestItem where BTestid=" + _BTestid.ToString();
        dtA3Test = UserTestdb.CreateDataTable(sql);
        // With no items, the parent, its explanation and the updated Tableid all remain in place.
        if (dtA3Test.Rows.Count <= 0) return;

        string sqlInsert = "insert into BTestItem(BTestItemID,BTestID,BTitle,ItemOrder,Answer,Imgid,EplID,OrderID,OldTestNum) values({0},{1},'{2}',{3},'{4}',{5},{6},{7},{8})";
        foreach (DataRow drItem in dtA3Test.Rows)
        {

            string _BTitle = drItem["BTitle"].ToString();
            int _ItemOrder = int.Parse(drItem["ItemOrder"].ToString());
            string _Answer = drItem["Answer"].ToString();
            int _Imgid = int.Parse(drItem["Imgid"].ToString());
            int _Eplid = int.Parse(drItem["Eplid"].ToString());
            int _OrderID = int.Parse(drItem["OrderID"].ToString());
            int _OldTestNum = int.Parse(drItem["OldTestNum"].ToString());

            // Holds OldBTestItemID, so each item is deleted and re-inserted under its old id. Its
            // Eplid is copied unchanged.
            int _A3TestItemid = int.Parse(drItem["OldBTestItemID"].ToString());

            db.ExecuteSQL("delete from BTestItem where BTestItemid=" + _A3TestItemid.ToString(), TKID);

            // Tableid here is the new BTest id, which links each restored item to the parent
            // inserted above.
            sql = string.Format(sqlInsert, _A3TestItemid, Tableid,
                SqlText(_BTitle), _ItemOrder, SqlText(_Answer), _Imgid, _Eplid, _OrderID, _OldTestNum);
            db.ExecuteSQL(sql, TKID);
        }
    }
}
