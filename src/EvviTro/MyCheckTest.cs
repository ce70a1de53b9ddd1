/*
 * Builds HTML for practice and exam questions and fetches single questions for review, reading
 * everything through DbHelper for a question-bank id (TKID). Each CreateTrainX method builds a
 * query for the first rows of one question type for a strategy (Cptid) and type id (Styleid), then
 * passes it to the matching CreateX. CreateX fills an HTML template per row and returns a
 * WebControls Table with one single-cell row per question or question group. SetImage turns [file
 * name] tags into img elements under the folder from GetImgDir, and the Explain table supplies
 * hint text. The static per-type score fields are shared by every caller and are read while
 * rendering, so they must be set before any CreateX call. The GetOne* methods look up one
 * AllTestid and either split it into question and answer through ref strings or return one HTML
 * block with the answer and hint.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;


namespace EvviTro
{
    /// <summary>
    /// 用户在线考试或考核后进行评判的类=MyCheckTest
    /// </summary>
    public class MyCheckTest
    {
         /// <summary>
         /// ATEST单选题每题的分数
         /// </summary>
        static public double ATEST_Score;
        /// <summary>
        /// BTEST多选题每题的分数
        /// </summary>
        static public double BTEST_Score;
        /// <summary>
        /// A3TEST案例题每题的分数
        /// </summary>
        static public double A3TEST_Score;
        /// <summary>
        /// XTEST选择题每题的分数
        /// </summary>
        static public double XTEST_Score;
        /// <summary>
        /// TKTEST填空题每题的分数
        /// </summary>
        static public double TKTEST_Score;
        /// <summary>
        /// JDTEST简答题每题的分数
        /// </summary>
        static public double JDTEST_Score;
        /// <summary>
        /// PDTEST判断题每题的分数
        /// </summary>
        static public double PDTEST_Score;

       

        /// <summary>
        /// 构造函数
        /// </summary>
        public MyCheckTest()
        { }

        /// <summary>
        /// 取指定的题型的说明Explain
        /// </summary>
        /// <param name="Styleid">题型编号</param>
        /// <param name="TKID">题库编号</param>
        /// <returns>获取值</returns>
        static public string GetStyleExplain(int Styleid, int TKID)
        {
            // Styleid is an int, so only digits are formatted into the SQL. The query runs through
            // DbHelper with the TKID, as every question query in this class does.
            string mySQL = "SELECT Explain FROM Style WHERE Styleid={0}";
            mySQL = string.Format(mySQL, Styleid);
            DataTable dt = DbHelper.CreateDataTable(mySQL, TKID);
            // Only the first matching row is used. With no row the method throws rather than
            // returning an empty string, so a caller with an unknown Styleid gets an exception.
            if (dt.Rows.Count > 0)
            {
                string Explain = dt.Rows[0]["Explain"].ToString();
                return Explain;
            }
            else
            {
                throw (new Exception(string.Format("表Style中没有Styleid={0}的数据", Styleid)));
            }
        }
        /// <summary>
        /// 取中文数字
        /// </summary>
        /// <param name="Num"></param>
        /// <returns></returns>
        static public string GetChineseNum(int Num)
        {
            // Covers 1 to 10 only. Any other value, including 0, negatives and 11 or more, does
            // not throw; it returns a message string that contains the number, and that text ends
            // up wherever the caller puts the numeral.
            switch (Num)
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
                default:
                    return string.Format("尚未有此数字[{0}]的中文数字", Num);
            }
        }
        /// <summary>
        /// 设置试题中的图片
        /// </summary>
        /// <param name="FieldValue"></param>
        /// <param name="Imgid"></param>
        /// <param name="TKID"></param>
        /// <param name="ImgDir"></param>
        static public void SetImage(ref string FieldValue, int Imgid, int TKID, string ImgDir)
        {
            // Empty text returns at once without touching the database. A null FieldValue is not
            // caught here; it fails equality with "" and then throws a NullReferenceException in
            // the IndexOf call below.
            if (FieldValue == "") // 2008-08-19 增加，
            {
                return;
            }
            // Images are written into text as [file name]. Text with no '[' cannot contain such a
            // tag, so both database lookups are skipped for it.
            if (FieldValue.IndexOf("[") == -1) // 2008-08-19 增加，，增加这个判断是为了响应速度
            {
                return;
            }
            //表Images中的TableName和TableID和ImgFN是比对出来的
            //可能在TableName中有相同的TableID数据，比如多份Explain中对应的图片都相同
            //所以表Images中的数据在第一次确定后不需要修改
            string mySQL = "SELECT TableName,TableID FROM Images WHERE Imgid={0}";
            // The first query only finds which record owns this Imgid (TableName and TableID). The
            // second query then takes every image stored for that same owner, so one Imgid expands
            // all pictures of that record, not just the one row.
            mySQL = string.Format(mySQL, Imgid);
            DataTable dt = DbHelper.CreateDataTable(mySQL, TKID);
            foreach (DataRow dr in dt.Rows)
            {
                string TableName = dr["TableName"].ToString();
                string TableID = dr["TableID"].ToString();
                mySQL = "SELECT ImgFN,Picwgoal,Pichgoal FROM Images WHERE TableName='{0}' AND TableID={1}";
                // Single quotes in TableName are doubled so the string literal stays closed.
                // TableID is inserted as read from the first query.
                mySQL = string.Format(mySQL, TableName.Replace("'", "''"), TableID);
                DataTable dt2 = DbHelper.CreateDataTable(mySQL, TKID);
                foreach (DataRow dr2 in dt2.Rows)
                {
                    string ImgFN = dr2["ImgFN"].ToString();
                    // Picwgoal and Pichgoal must hold integer text. An empty or non-numeric value
                    // makes Convert.ToInt32 throw, and the whole render fails.
                    int Picwgoal = Convert.ToInt32(dr2["Picwgoal"].ToString());
                    int Pichgoal = Convert.ToInt32(dr2["Pichgoal"].ToString());

                    // The tag searched for is the stored file name wrapped in square brackets.
                    string strFGTag = "[{0}]";
                    strFGTag = string.Format(strFGTag, ImgFN);

                    string ImageURLFormatString = "<img src='{0}/{1}' width='{2}' height='{3}' />";
                    // Worked example: ImgFN 'p1.gif', ImgDir 'ImgDir_Demo', Picwgoal 120 and
                    // Pichgoal 80 give <img src='ImgDir_Demo/p1.gif' width='120' height='80' />.
                    // The ImgDir is used as a relative path prefix.
                    ImageURLFormatString = string.Format(ImageURLFormatString, ImgDir, ImgFN, Picwgoal, Pichgoal);
                    // Every occurrence of the tag in the text is replaced. Tags whose file name
                    // has no matching Images row are left in the text as plain bracketed words.
                    FieldValue = FieldValue.Replace(strFGTag, ImageURLFormatString);
                }
            }
        }
        /// <summary>
        /// 由TKID取分类应用的文件夹
        /// </summary>
        /// <param name="TKID"></param>
        /// <returns></returns>
        static private string GetImgDir(int TKID)
        {
            string mySQL = "SELECT AppEName,Version FROM TK WHERE TKID={0}";
            mySQL = string.Format(mySQL, TKID);
            // This lookup goes through Userdb and passes no TKID, unlike the question queries,
            // which all go through DbHelper with the TKID.
            DataTable dt = Userdb.CreateDataTable(mySQL);
            // Rows[0] is read without a count check, so a TKID with no TK row throws an
            // IndexOutOfRangeException here.
            string AppEName = dt.Rows[0]["AppEName"].ToString();
            string Version = dt.Rows[0]["Version"].ToString();
            // The folder is 'ImgDir_' followed by AppEName; for AppEName 'Demo' the result is
            // 'ImgDir_Demo', which SetImage puts in front of each file name.
            string ImgDir = "ImgDir_" + AppEName;
            return ImgDir;
        }
        /// <summary>
        /// 随检查创建原卷JDTEST试题
        /// 3--用于检查
        /// --为好对比，没有随机抽选，抽选前面5题
        /// </summary>
        /// <param name="Cptid"></param>
        /// <param name="Styleid"></param>
        /// <param name="TKID"></param>
        /// <returns></returns>
        static public System.Web.UI.WebControls.Table CreateTrainJDTEST(int Cptid, int Styleid, string Style, int TKID)
        {
            string mySQL = "";
            
            // The branch decides how the five-row limit is written. When IsMyErr returns true for
            // the text from GetMyLS, a complete SELECT ending in LIMIT 5 is used. Otherwise that
            // text is put in place of the word SELECT, so it must be a prefix that a column list
            // can follow.
            string sMyLS = AppInfo.GetMyLS();//数据库的检查 这个函数非常重要 避免出错
            if (AppInfo.IsMyErr(sMyLS)) //2010-07-11 写的没有错
            {//没有错
                mySQL = "SELECT A.[AllTestid],A.[TableName],A.[TableID],A.[Imgid],A.[Eplid],B.[JDTestid],B.[MainTitle],B.[Answer] " +
                        "FROM AllTest A,JDTest B WHERE  A.Cptid={0} AND A.Styleid={1} AND A.TableID=B.JDTestid LIMIT 5";
            }
            else
            {
                //有错 比如mysql数据库必须用Limit
                mySQL = sMyLS + " A.[AllTestid],A.[TableName],A.[TableID],A.[Imgid],A.[Eplid],B.[JDTestid],B.[MainTitle],B.[Answer] " +
                        "FROM AllTest A,JDTest B WHERE  A.Cptid={0} AND A.Styleid={1} AND A.TableID=B.JDTestid";
            }
            // Cptid fills {0} and Styleid fills {1}; both are ints. There is no ORDER BY, so which
            // rows come first is up to the database.
            mySQL = string.Format(mySQL, Cptid, Styleid);
            
            // bExam false gives practice mode, in which the answers and hints are written into the
            // page.
            return CreateJDTEST(mySQL, Styleid, Style, TKID, false);
        }

        /// <summary>
        /// Runs sSQL for TKID and turns each row into one short-answer question with a textarea.
        /// The result must have the columns AllTestid, TableName, TableID, Imgid, Eplid, MainTitle
        /// and Answer. When bExam is true the answer and hint tokens are emptied, so the correct
        /// answer never reaches the browser. The score is written in both modes.
        /// </summary>
        static public System.Web.UI.WebControls.Table CreateJDTEST(string sSQL, int Styleid, string Style, int TKID, bool bExam)
        {
            // Looked up once per call and reused for every row and every explanation image.
            string ImgDir = GetImgDir(TKID);//分类应用的文件夹
            System.Web.UI.WebControls.Table t = new System.Web.UI.WebControls.Table();
            // Bracketed tokens in the template are filled by string replacement below, and each
            // must be replaced or it shows as literal text. The ShowKey onclick handlers and the
            // Key..._Answer and Key..._Explain span ids are built from the same [AllTestid] token,
            // which is how a click finds its hidden span.
            string Format = "<table width='100%' border='0' cellspacing='0' cellpadding='0'><tr valign='top'><td><span id=color_[AllTestid]>[题干]</span></td></tr><tr valign='top'><td>[选项部分]</td></tr><tr valign='top'><td><span style='color: #3333CC;cursor:hand' onclick='ShowKey(Key[AllTestid]_Answer)'>[显示答案URL]</span><span style='color: #3333CC;cursor:hand' onclick='ShowKey(Key[AllTestid]_Explain)'>[显示解题思路URL]</span><span id=Key[AllTestid]_Answer style='VISIBILITY: hidden'>[显示答案]</span><span id=Key[AllTestid]_Explain style='color: #00CC66;VISIBILITY: hidden'>[显示解题思路]</span><input name='Answer_[AllTestid]' type='hidden' id='Answer' value='[答案]'/><input name='Score_[AllTestid]' type='hidden' id='Score_[AllTestid]' value='[分数]'/></td></tr></table>";
            // Adds the font style to every <td of the template in one pass, so any cell added to
            // the template later also gets it.
            Format=Format.Replace("<td","<td style='font-size: 18px'");//2010-09-02设置字体大小，1.5倍原大小，已同步

            DataTable dt = DbHelper.CreateDataTable(sSQL, TKID);
            int iRecordNo = 1;
            foreach (DataRow dr in dt.Rows)
            {
                string StrBuilder = "";
                string t3 = "";
                string t4 = "";
                string AllTestid = dr["AllTestid"].ToString();
                string TableName = dr["TableName"].ToString();
                string TableID = dr["TableID"].ToString();
                // The score part of the flag is always "0" for this type. The real per-question
                // score goes into the separate hidden Score_ input.
                string Score = "0";
                // The flag joins six parts with underscores and becomes the suffix of every field
                // name for this question. For AllTestid 15, TableName JDTEST, TableID 4, Styleid 6
                // and Style 简答 it reads 15_JDTEST_4_0_6_简答, so the reply field is
                // Reply_15_JDTEST_4_0_6_简答.
                string AllTestFlag = string.Format("{0}_{1}_{2}_{3}_{4}_{5}", AllTestid, TableName, TableID, Score, Styleid, Style);

                string MainTitle = ExamHelper.Text2Html(dr["MainTitle"].ToString());
                // The shown number is the AllTestid itself followed by a full-width dot, not a
                // running count of the rows on the page.
                MainTitle = AllTestid.ToString() + "．" + MainTitle;

                // Here the answer passes through Text2Html, while CreateTKTEST uses the raw Answer
                // column.
                string Answer = ExamHelper.Text2Html(dr["Answer"].ToString());
                // Read from the static field at render time. If nothing has assigned it, its
                // default 0 is written.
                string Score1 = JDTEST_Score.ToString();
                string Eplid = dr["Eplid"].ToString();

                // A null or empty Imgid column throws in Convert.ToInt32, so the column must
                // always hold a number, with 0 for no image.
                int Imgid = Convert.ToInt32(dr["Imgid"].ToString());
                // Both the question text and the answer get their image tags expanded with the
                // same Imgid.
                if (Imgid > 0)
                {
                    SetImage(ref MainTitle, Imgid, TKID, ImgDir);
                    SetImage(ref Answer, Imgid, TKID, ImgDir);
                }

                // The textarea name is Reply_ plus the flag, so a posted reply can be matched to
                // its question by field name alone.
                t3 = "<label>答案：<textarea name='Reply_{0}' cols='80' rows='5'></textarea></label>";
                t3 = string.Format(t3, AllTestFlag);

                // Replacement order is: content first, then answer and score, then [AllTestid],
                // then the hint tokens. The textarea already carries the full flag, so it is not
                // affected by the later [AllTestid] pass.
                StrBuilder = Format.Replace("[题干]", MainTitle);
                StrBuilder = StrBuilder.Replace("[选项部分]", t3);
                // Exam mode empties the link text, the hidden answer span and the hidden Answer_
                // value, so the page source holds no answer.
                if (bExam)
                {//2010-09-07修改：在考试状态下防止作弊 
                    StrBuilder = StrBuilder.Replace("[显示答案URL]", "");
                    StrBuilder = StrBuilder.Replace("[显示答案]", "");
                    StrBuilder = StrBuilder.Replace("[答案]", "");
                }
                else
                {
                    StrBuilder = StrBuilder.Replace("[显示答案URL]", "显示答案");
                    // Practice mode puts the answer both into the hidden span that ShowKey reveals
                    // and into the value of the hidden Answer_ input.
                    StrBuilder = StrBuilder.Replace("[显示答案]", "&nbsp;&nbsp;&nbsp;&nbsp;正确答案:" + Answer);
                    StrBuilder = StrBuilder.Replace("[答案]", Answer);
                }
                // The score is written in both modes.
                StrBuilder = StrBuilder.Replace("[分数]", Score1);
                // Replaces every [AllTestid] in one pass: the stem span id, the ShowKey targets,
                // the span ids and the hidden input names.
                StrBuilder = StrBuilder.Replace("[AllTestid]", AllTestFlag);
                if (bExam)
                {//2010-09-07修改：在考试状态下防止作弊 
                    StrBuilder = StrBuilder.Replace("[显示解题思路URL]", "");
                    StrBuilder = StrBuilder.Replace("[显示解题思路]", "");
                }
                else
                {
                    // Records whether any Explain row was found, so the leftover hint tokens can
                    // be removed afterwards.
                    bool bDispayExplain = false;
                    // Eplid 0 means no hint. Convert.ToInt32 throws if the column is empty or not
                    // a number.
                    if (Convert.ToInt32(Eplid) > 0)
                    {
                        t4 = "select Imgid,Explain from Explain WHERE Eplid={0}";
                        t4 = string.Format(t4, Eplid);
                        DataTable dt4 = DbHelper.CreateDataTable(t4, TKID);
                        // Each row replaces the two hint tokens. After the first row the tokens
                        // are gone, so later rows change nothing and only the first explanation
                        // appears; GetOneExplain, by contrast, joins all rows.
                        foreach (DataRow dr4 in dt4.Rows)
                        {
                            string strSnipExplain = ExamHelper.Text2Html(dr4["Explain"].ToString());
                            // Imgid now holds the explanation's own image id, overwriting the
                            // question's value for the rest of this row.
                            Imgid = Convert.ToInt32(dr4["Imgid"].ToString());
                            if (Imgid > 0)
                            {
                                SetImage(ref strSnipExplain, Imgid, TKID, ImgDir);
                            }
                            StrBuilder = StrBuilder.Replace("[显示解题思路URL]", "&nbsp;&nbsp;&nbsp;&nbsp;解题思路");
                            StrBuilder = StrBuilder.Replace("[显示解题思路]", "<br>&nbsp;&nbsp;&nbsp;&nbsp;" + strSnipExplain);
                            bDispayExplain = true;
                        }
                    }
                    // With Eplid 0 or no Explain rows, both hint tokens are removed so no bracket
                    // text reaches the page.
                    if (!bDispayExplain)
                    {//2010-09-03 修改 如果没有属于模版中本试题的解释,去除模版变量
                        StrBuilder = StrBuilder.Replace("[显示解题思路URL]", "");
                        StrBuilder = StrBuilder.Replace("[显示解题思路]", "");
                    }
                }

                TableRow bl = new TableRow();
                TableCell zl = new TableCell();
                // The cell Text is emitted as the HTML built above, and each question becomes one
                // row with a single cell 800 pixels wide.
                zl.Text = StrBuilder;
                zl.VerticalAlign = VerticalAlign.Middle;
                zl.Width = Unit.Pixel(800);
                bl.Cells.Add(zl);
                t.Rows.Add(bl);
                iRecordNo++;
            }
            return t;
        }
        /// <summary>
        /// 随检查创建原卷TKTEST试题
        /// 3--用于检查
        /// --为好对比，没有随机抽选，抽选前面5题
        /// </summary>
        /// <param name="Cptid"></param>
        /// <param name="Styleid"></param>
        /// <param name="TKID"></param>
        /// <returns></returns>
        static public System.Web.UI.WebControls.Table CreateTrainTKTEST(int Cptid, int Styleid, string Style, int TKID)
        {
            string mySQL = ""; 
            // Same limit rule as in CreateTrainJDTEST: a full SELECT ending in LIMIT 5, or the
            // GetMyLS prefix put in place of SELECT.
            string sMyLS = AppInfo.GetMyLS();//数据库的检查 这个函数非常重要 避免出错
            if (AppInfo.IsMyErr(sMyLS)) //2010-07-11 写的没有错
            {//没有错
                mySQL = "SELECT A.[AllTestid],A.[TableName],A.[TableID],A.[Imgid],A.[Eplid],B.[TKTestid],B.[MainTitle],B.[Answer] " +
                        "FROM AllTest A,TKTest B WHERE  A.Cptid={0} AND A.Styleid={1} AND A.TableID=B.TKTestid LIMIT 5";
            }
            else
            {
                //有错 比如mysql数据库必须用Limit
                mySQL = sMyLS + " A.[AllTestid],A.[TableName],A.[TableID],A.[Imgid],A.[Eplid],B.[TKTestid],B.[MainTitle],B.[Answer] " +
                        "FROM AllTest A,TKTest B WHERE  A.Cptid={0} AND A.Styleid={1} AND A.TableID=B.TKTestid";
            }
            // Cptid fills {0} and Styleid fills {1}; the join picks TKTest rows whose id equals
            // AllTest.TableID.
            mySQL = string.Format(mySQL, Cptid, Styleid);
            
            // Always renders in practice mode, so answers and hints are included.
            return CreateTKTEST(mySQL, Styleid, Style, TKID, false);
        }

        /// <summary>
        /// Renders fill-in questions the same way CreateJDTEST renders short-answer ones, but with
        /// a single-line text input. The SQL must return AllTestid, TableName, TableID, Imgid,
        /// Eplid, MainTitle and Answer.
        /// </summary>
        static public System.Web.UI.WebControls.Table CreateTKTEST(string sSQL, int Styleid, string Style, int TKID, bool bExam)
        {
            string ImgDir = GetImgDir(TKID); //分类应用的文件夹
            System.Web.UI.WebControls.Table t = new System.Web.UI.WebControls.Table();
            // Same template and tokens as the short-answer builder; every token is filled or
            // emptied below.
            string Format = "<table width='100%' border='0' cellspacing='0' cellpadding='0'><tr valign='top'><td><span id=color_[AllTestid]>[题干]</span></td></tr><tr valign='top'><td>[选项部分]</td></tr><tr valign='top'><td><span style='color: #3333CC;cursor:hand' onclick='ShowKey(Key[AllTestid]_Answer)'>[显示答案URL]</span><span style='color: #3333CC;cursor:hand' onclick='ShowKey(Key[AllTestid]_Explain)'>[显示解题思路URL]</span><span id=Key[AllTestid]_Answer style='VISIBILITY: hidden'>[显示答案]</span><span id=Key[AllTestid]_Explain style='color: #00CC66;VISIBILITY: hidden'>[显示解题思路]</span><input name='Answer_[AllTestid]' type='hidden' id='Answer' value='[答案]'/><input name='Score_[AllTestid]' type='hidden' id='Score_[AllTestid]' value='[分数]'/></td></tr></table>";
            Format=Format.Replace("<td", "<td style='font-size: 18px'");//2010-09-02设置字体大小，1.5倍原大小，已同步

            DataTable dt = DbHelper.CreateDataTable(sSQL, TKID);
            int iRecordNo = 1;
            foreach (DataRow dr in dt.Rows)
            {
                string StrBuilder = "";
                string t3 = "";
                string t4 = "";

                string AllTestid = dr["AllTestid"].ToString();
                string TableName = dr["TableName"].ToString();
                string TableID = dr["TableID"].ToString();
                string Score = "0";
                // Same six-part flag as the other builders, with 0 as the score part; it is the
                // suffix of the Reply_, Answer_ and Score_ field names.
                string AllTestFlag = string.Format("{0}_{1}_{2}_{3}_{4}_{5}", AllTestid, TableName, TableID, Score, Styleid, Style);
                
                string MainTitle = ExamHelper.Text2Html(dr["MainTitle"].ToString());
                // The shown number is the AllTestid with a full-width dot.
                MainTitle = AllTestid.ToString() + "．" + MainTitle;

                // The answer is taken raw here, without Text2Html, and is written as-is into both
                // the visible span and the hidden input.
                string Answer = dr["Answer"].ToString();
                // Read from the static TKTEST_Score at render time; it stays 0 unless assigned
                // first.
                string Score1 = TKTEST_Score.ToString();
                string Eplid = dr["Eplid"].ToString();

                int Imgid = Convert.ToInt32(dr["Imgid"].ToString());
                // Imgid 0 or less means no image; otherwise the stem and the answer get their tags
                // expanded.
                if (Imgid > 0)
                {
                    SetImage(ref MainTitle, Imgid, TKID, ImgDir);
                    SetImage(ref Answer, Imgid, TKID, ImgDir);
                }
                //用户回答的答案
                t3 = "<label>答案：<input name='Reply_{0}' type='text' size='80' maxlength='200' style='border-style:Solid;' /></label>";
                // The input is limited to 200 characters by maxlength and is named Reply_ plus the
                // flag.
                t3 = string.Format(t3, AllTestFlag);

                StrBuilder = Format.Replace("[题干]", MainTitle);
                StrBuilder = StrBuilder.Replace("[选项部分]", t3);
                // Exam mode strips the answer link, the answer span and the hidden answer value.
                if (bExam)
                {//2010-09-07修改：在考试状态下防止作弊 
                    StrBuilder = StrBuilder.Replace("[显示答案URL]", "");
                    StrBuilder = StrBuilder.Replace("[显示答案]", "");
                    StrBuilder = StrBuilder.Replace("[答案]", "");
                }
                else
                {
                    // Practice mode fills the link text, the hidden answer span and the hidden
                    // Answer_ input.
                    StrBuilder = StrBuilder.Replace("[显示答案URL]", "显示答案");
                    StrBuilder = StrBuilder.Replace("[显示答案]", "&nbsp;&nbsp;&nbsp;&nbsp;正确答案:" + Answer);
                    StrBuilder = StrBuilder.Replace("[答案]", Answer);//2010-10-21添加，传过去答案
                }
                // Score is written in both modes; then [AllTestid] is filled everywhere it
                // appears.
                StrBuilder = StrBuilder.Replace("[分数]", Score1);
                StrBuilder = StrBuilder.Replace("[AllTestid]", AllTestFlag);
                if (bExam)
                {//2010-09-07修改：在考试状态下防止作弊 
                    StrBuilder = StrBuilder.Replace("[显示解题思路URL]", "");
                    StrBuilder = StrBuilder.Replace("[显示解题思路]", "");
                }
                else
                {
                    bool bDispayExplain = false;
                    // Eplid 0 means no hint; a non-numeric Eplid throws in Convert.ToInt32.
                    if (Convert.ToInt32(Eplid) > 0)
                    {
                        t4 = "select Imgid,Explain from Explain WHERE Eplid={0}";
                        t4 = string.Format(t4, Eplid);
                        DataTable dt4 = DbHelper.CreateDataTable(t4, TKID);
                        // Only the first Explain row lands in the page, because the tokens no
                        // longer exist once it has replaced them.
                        foreach (DataRow dr4 in dt4.Rows)
                        {
                            string strSnipExplain = ExamHelper.Text2Html(dr4["Explain"].ToString());
                            Imgid = Convert.ToInt32(dr4["Imgid"].ToString());
                            if (Imgid > 0)
                            {
                                SetImage(ref strSnipExplain, Imgid, TKID, ImgDir);
                            }
                            StrBuilder = StrBuilder.Replace("[显示解题思路URL]", "&nbsp;&nbsp;&nbsp;&nbsp;解题思路");
                            StrBuilder = StrBuilder.Replace("[显示解题思路]", "<br>&nbsp;&nbsp;&nbsp;&nbsp;" + strSnipExplain);
                            bDispayExplain = true;
                        }
                    }
                    // Removes the hint tokens when no explanation was written.
                    if (!bDispayExplain)
                    {//2010-09-03 修改 如果没有属于模版中本试题的解释,去除模版变量
                        StrBuilder = StrBuilder.Replace("[显示解题思路URL]", "");
                        StrBuilder = StrBuilder.Replace("[显示解题思路]", "");
                    }
                }

                TableRow bl = new TableRow();
                TableCell zl = new TableCell();
                // One single-cell row 800 pixels wide per question; the HTML goes out as built.
                zl.Text = StrBuilder;
                zl.VerticalAlign = VerticalAlign.Middle;
                zl.Width = Unit.Pixel(800);
                bl.Cells.Add(zl);
                t.Rows.Add(bl);
                iRecordNo++;
            }
            return t;
        }

        /// <summary>
        /// 随检查创建原卷PDTEST试题
        /// 
        /// 3--用于检查
        /// --为好做对比参考，没有随机抽选，只抽取前面很少的5条题
        /// 要抽取随机题需要判断数据库类型，不是很好    
        /// </summary>
        /// <param name="Cptid"></param>
        /// <param name="Styleid"></param>
        /// <param name="TKID"></param>
        /// <returns></returns>
        static public System.Web.UI.WebControls.Table CreateTrainPDTEST(int Cptid, int Styleid,string Style, int TKID)
        {
            string mySQL = "";
            // Same limit rule as the other practice builders. The SELECT * returns every column of
            // AllTest and PDTest, and CreatePDTEST reads the columns it needs by name.
            string sMyLS = AppInfo.GetMyLS();//数据库的检查 这个函数非常重要 避免出错
            if (AppInfo.IsMyErr(sMyLS)) //2010-07-11 写的没有错
            {//没有错
                mySQL = "SELECT * FROM AllTest A,PDTest B WHERE  A.Cptid={0} AND A.Styleid={1} AND A.TableID=B.PDTestid LIMIT 5";
            }
            else
            {
                //有错 比如mysql数据库必须用Limit
                mySQL = sMyLS + " * FROM AllTest A,PDTest B WHERE  A.Cptid={0} AND A.Styleid={1} AND A.TableID=B.PDTestid";
            }
            // Cptid fills {0} and Styleid fills {1}.
            mySQL = string.Format(mySQL, Cptid, Styleid);
            
            // Practice mode, with answers and hints included.
            return CreatePDTEST(mySQL, Styleid, Style, TKID, false);
        }
        
        /// <summary>
        /// Renders true/false questions with two radio options, A and B. The SQL must return
        /// AllTestid, TableName, TableID, Imgid, Eplid, MainTitle, A, B and Answer.
        /// </summary>
        static public System.Web.UI.WebControls.Table CreatePDTEST(string sSQL, int Styleid, string Style, int TKID, bool bExam)
        {
            string ImgDir = GetImgDir(TKID);//分类应用的文件夹
            System.Web.UI.WebControls.Table t = new System.Web.UI.WebControls.Table();
            // Same tokens as the short-answer template, but the stem is wrapped in <strong>.
            string Format = "<table width='100%' border='0' cellspacing='0' cellpadding='0'><tr valign='top'><td><strong><span id=color_[AllTestid]>[题干]</span></strong></td></tr><tr valign='top'><td>[选项部分]</td></tr><tr valign='top'><td><span style='color: #3333CC;cursor:hand' onclick='ShowKey(Key[AllTestid]_Answer)'>[显示答案URL]</span><span style='color: #3333CC;cursor:hand' onclick='ShowKey(Key[AllTestid]_Explain)'>[显示解题思路URL]</span><span id=Key[AllTestid]_Answer style='VISIBILITY: hidden'>[显示答案]</span><span id=Key[AllTestid]_Explain style='color: #00CC66;VISIBILITY: hidden'>[显示解题思路]</span><input name='Answer_[AllTestid]' type='hidden' id='Answer' value='[答案]'/><input name='Score_[AllTestid]' type='hidden' id='Score_[AllTestid]' value='[分数]'/></td></tr></table>";
            // Adds the font style to every cell of the template.
            Format=Format.Replace("<td","<td style='font-size: 18px'");//2010-09-02设置字体大小，1.5倍原大小，已同步

            DataTable dt = DbHelper.CreateDataTable(sSQL, TKID);
            int iRecordNo = 1;
            foreach (DataRow dr in dt.Rows)
            {
                string StrBuilder = "";
                string t3 = "";
                string t4 = "";
                string AllTestid = dr["AllTestid"].ToString();
                string TableName = dr["TableName"].ToString();
                string TableID = dr["TableID"].ToString();
                string Score = "0";
                // Six-part flag with 0 as the score part, shared by both radio buttons and the
                // hidden inputs.
                string AllTestFlag = string.Format("{0}_{1}_{2}_{3}_{4}_{5}", AllTestid, TableName, TableID, Score, Styleid, Style);

                string MainTitle = ExamHelper.Text2Html(dr["MainTitle"].ToString());
                MainTitle = AllTestid.ToString() + "．" + MainTitle;
                // Option texts pass through Text2Html; the answer below stays raw.
                string A = ExamHelper.Text2Html(dr["A"].ToString());
                string B = ExamHelper.Text2Html(dr["B"].ToString());
                string Answer = dr["Answer"].ToString();
                // Score from the static PDTEST_Score, 0 unless set earlier.
                string Score1 = PDTEST_Score.ToString();
                string Eplid = dr["Eplid"].ToString();
                int Imgid = Convert.ToInt32(dr["Imgid"].ToString());
                // The stem and both option texts get image tags expanded with the same Imgid.
                if (Imgid > 0)
                {
                    SetImage(ref MainTitle, Imgid, TKID, ImgDir);
                    SetImage(ref A, Imgid, TKID, ImgDir);
                    SetImage(ref B, Imgid, TKID, ImgDir);
                }

                // Only non-empty options are written. With A '对' and B '错' the result is the A
                // radio, a <br>, then the B radio, both named Reply_ plus the flag, so the browser
                // allows only one choice.
                t3 = "";
                if (A != "")
                {
                    // Reuses the radio builder from the single-choice type.
                    t3 += GetATEST_Selects(AllTestFlag, "．", "A", A);
                }
                if (B != "")
                {
                    t3 = t3 + "<br>" + GetATEST_Selects(AllTestFlag, "．", "B", B);
                }

                StrBuilder = Format.Replace("[题干]", MainTitle);
                StrBuilder = StrBuilder.Replace("[选项部分]", t3);
                // Exam mode removes the answer text and the hidden answer value.
                if (bExam)
                {//2010-09-07修改：在考试状态下防止作弊 
                    StrBuilder = StrBuilder.Replace("[显示答案URL]", "");
                    StrBuilder = StrBuilder.Replace("[显示答案]", "");
                    StrBuilder = StrBuilder.Replace("[答案]", "");
                }
                else
                {
                    // Practice mode shows the raw stored answer, such as a letter, after 正确答案:.
                    StrBuilder = StrBuilder.Replace("[显示答案URL]", "显示答案");
                    StrBuilder = StrBuilder.Replace("[显示答案]", "&nbsp;&nbsp;&nbsp;&nbsp;正确答案:" + Answer);
                    StrBuilder = StrBuilder.Replace("[答案]", Answer);
                }
                // Score is filled in both modes; [AllTestid] is filled after all content is in
                // place.
                StrBuilder = StrBuilder.Replace("[分数]", Score1);
                StrBuilder = StrBuilder.Replace("[AllTestid]", AllTestFlag);
                if (bExam)
                {//2010-09-07修改：在考试状态下防止作弊 
                    StrBuilder = StrBuilder.Replace("[显示解题思路URL]", "");
                    StrBuilder = StrBuilder.Replace("[显示解题思路]", "");
                }
                else
                {
                    bool bDispayExplain = false;
                    // Explain lookup only for Eplid above 0; only the first row's text is used.
                    if (Convert.ToInt32(Eplid) > 0)
                    {
                        t4 = "select Imgid,Explain from Explain WHERE Eplid={0}";
                        t4 = string.Format(t4, Eplid);
                        DataTable dt4 = DbHelper.CreateDataTable(t4, TKID);
                        foreach (DataRow dr4 in dt4.Rows)
                        {
                            string strSnipExplain = ExamHelper.Text2Html(dr4["Explain"].ToString());
                            Imgid = Convert.ToInt32(dr4["Imgid"].ToString());
                            if (Imgid > 0)
                            {
                                SetImage(ref strSnipExplain, Imgid, TKID, ImgDir);
                            }
                            StrBuilder = StrBuilder.Replace("[显示解题思路URL]", "&nbsp;&nbsp;&nbsp;&nbsp;解题思路");
                            StrBuilder = StrBuilder.Replace("[显示解题思路]", "<br>&nbsp;&nbsp;&nbsp;&nbsp;" + strSnipExplain);
                            bDispayExplain = true;
                        }
                    }
                    // Empty hint tokens are removed when nothing was written.
                    if (!bDispayExplain)
                    {//2010-09-03 修改 如果没有属于模版中本试题的解释,去除模版变量
                        StrBuilder = StrBuilder.Replace("[显示解题思路URL]", "");
                        StrBuilder = StrBuilder.Replace("[显示解题思路]", "");
                    }
                }

                TableRow bl = new TableRow();
                TableCell zl = new TableCell();
                // The built HTML becomes the Text of one 800-pixel cell.
                zl.Text = StrBuilder;
                zl.VerticalAlign = VerticalAlign.Middle;
                zl.Width = Unit.Pixel(800);
                bl.Cells.Add(zl);
                t.Rows.Add(bl);
                iRecordNo++;
            }
            return t;
        }
        /// <summary>
        /// 做成单选题目的单项
        /// </summary>
        /// <param name="AllTestid">总表编号</param>
        /// <param name="sFG">前导符号</param>
        /// <param name="sReply">选项字母</param>
        /// <param name="sSelectContent">选项内容</param>
        /// <returns>返回单选项</returns>
        static public string GetATEST_Selects(string AllTestid,string sFG, string sReply, string sSelectContent)
        {
            // [AllTestid] is replaced first, then the value, the prefix and the content. For flag
            // 'F', sFG '．', sReply 'B' and content '是' it yields <label><input type='radio'
            // name='Reply_F' value='B'/>B．是</label>. All options of a question share the name, so
            // only one can be selected.
            string sFormat = "<label><input type='radio' name='Reply_[AllTestid]' value='[答案]'/>[前导符号][选项内容]</label>"
                .Replace("[AllTestid]", AllTestid);

            sFormat = sFormat.Replace("[答案]", sReply);
            sFormat = sFormat.Replace("[前导符号]", sReply + sFG);
            // The content is inserted last, so bracket tokens inside option text are never
            // rewritten by this method.
            sFormat = sFormat.Replace("[选项内容]", sSelectContent);
            return sFormat;
        }
        /// <summary>
        /// 随检查创建原卷ATEST试题
        /// 3--用于检查
        /// --为好对应测试
        /// --为好对比，没有随机抽选，抽选前面5题
        /// </summary>
        /// <param name="Cptid">出题策略编号</param>
        /// <param name="Styleid">题型编号</param>
        /// <param name="Style">题型中文名</param>
        /// <param name="TKID">题库编号</param>
        /// <returns></returns>
        static public System.Web.UI.WebControls.Table CreateTrainATEST(int Cptid, int Styleid, string Style, int TKID)
        {
            string mySQL = "";
            
            // Same limit rule: a full SELECT ending in LIMIT 5, or the GetMyLS prefix put in place
            // of SELECT. SELECT * brings the A to F option columns that CreateATEST reads.
            string sMyLS = AppInfo.GetMyLS();//数据库的检查 这个函数非常重要 避免出错
            if (AppInfo.IsMyErr(sMyLS)) //2010-07-11 写的没有错
            {//没有错
                mySQL = "SELECT * FROM AllTest A,ATest B WHERE  A.Cptid={0} AND A.Styleid={1} AND A.TableID=B.ATestid LIMIT 5";
            }
            else
            {
                //有错 比如mysql数据库必须用Limit
                mySQL = sMyLS + " * FROM AllTest A,ATest B WHERE  A.Cptid={0} AND A.Styleid={1} AND A.TableID=B.ATestid";
            }
            // Cptid fills {0} and Styleid fills {1}; the join takes ATest rows whose id equals
            // AllTest.TableID.
            mySQL = string.Format(mySQL, Cptid, Styleid);
            
            // Practice mode, with answers and hints included.
            return CreateATEST(mySQL, Styleid, Style, TKID, false);
        }
        
        /// <summary>
        /// Renders single-choice questions with up to six radio options, A to F. The SQL must
        /// return AllTestid, TableName, TableID, Imgid, Eplid, MainTitle, A to F and Answer.
        /// </summary>
        static public System.Web.UI.WebControls.Table CreateATEST(string sSQL, int Styleid, string Style, int TKID, bool bExam)
        {
            string ImgDir = GetImgDir(TKID);//分类应用的文件夹
            System.Web.UI.WebControls.Table t = new System.Web.UI.WebControls.Table();
            // The stem is wrapped in <strong>; the other tokens match the other single-question
            // templates.
            string Format = "<table width='100%' border='0' cellspacing='0' cellpadding='0'><tr valign='top'><td><strong><span id=color_[AllTestid]>[题干]</span></strong></td></tr><tr valign='top'><td>[选项部分]</td></tr><tr valign='top'><td><span style='color: #3333CC;cursor:hand' onclick='ShowKey(Key[AllTestid]_Answer)'>[显示答案URL]</span><span style='color: #3333CC;cursor:hand' onclick='ShowKey(Key[AllTestid]_Explain)'>[显示解题思路URL]</span><span id=Key[AllTestid]_Answer style='VISIBILITY: hidden'>[显示答案]</span><span id=Key[AllTestid]_Explain style='color: #00CC66;VISIBILITY: hidden'>[显示解题思路]</span><input name='Answer_[AllTestid]' type='hidden' id='Answer' value='[答案]'/><input name='Score_[AllTestid]' type='hidden' id='Score_[AllTestid]' value='[分数]'/></td></tr></table>";
            // Adds the font style to every cell.
            Format=Format.Replace("<td", "<td style='font-size: 18px'");//2010-09-02设置字体大小，1.5倍原大小，已同步

            DataTable dt = DbHelper.CreateDataTable(sSQL, TKID);
            int iRecordNo = 1;
            foreach (DataRow dr in dt.Rows)
            {
                string StrBuilder = "";
                string t3 = "";
                string t4 = "";

                string AllTestid = dr["AllTestid"].ToString();
                string TableName = dr["TableName"].ToString();
                string TableID = dr["TableID"].ToString();
                string Score = "0";

                // Six-part flag with 0 as the score part; the radio group and both hidden inputs
                // use it.
                string AllTestFlag = string.Format("{0}_{1}_{2}_{3}_{4}_{5}", AllTestid, TableName, TableID, Score, Styleid, Style);

                string MainTitle = ExamHelper.Text2Html(dr["MainTitle"].ToString());
                MainTitle = AllTestid.ToString() + "．" + MainTitle;
                string A = ExamHelper.Text2Html(dr["A"].ToString());
                string B = ExamHelper.Text2Html(dr["B"].ToString());
                string C = ExamHelper.Text2Html(dr["C"].ToString());
                string D = ExamHelper.Text2Html(dr["D"].ToString());
                string E = ExamHelper.Text2Html(dr["E"].ToString());
                string F = ExamHelper.Text2Html(dr["F"].ToString());
                // The answer stays raw; it is compared and shown as stored.
                string Answer = dr["Answer"].ToString();
                // The score comes from the static ATEST_Score, 0 unless set first.
                string Score1 = ATEST_Score.ToString();
                string Eplid = dr["Eplid"].ToString();
                int Imgid = Convert.ToInt32(dr["Imgid"].ToString());
                // The stem and all six option texts get image tags expanded with the same Imgid.
                if (Imgid > 0)
                {
                    SetImage(ref MainTitle, Imgid, TKID, ImgDir);
                    SetImage(ref A, Imgid, TKID, ImgDir);
                    SetImage(ref B, Imgid, TKID, ImgDir);
                    SetImage(ref C, Imgid, TKID, ImgDir);
                    SetImage(ref D, Imgid, TKID, ImgDir);
                    SetImage(ref E, Imgid, TKID, ImgDir);
                    SetImage(ref F, Imgid, TKID, ImgDir);
                }

                // Options are taken in order A to F and only non-empty ones are written. A blank
                // option in the middle leaves no button, so letters can skip, for example A, B, D,
                // each still posting its own letter as value.
                t3 = "";
                if (A != "")
                {
                    // The first written option gets no leading <br>; every later one does.
                    t3 += GetATEST_Selects(AllTestFlag, "．", "A", A);
                }
                if (B != "")
                {
                    t3 = t3 + "<br>" + GetATEST_Selects(AllTestFlag, "．", "B", B);
                }
                if (C != "")
                {
                    t3 = t3 + "<br>" + GetATEST_Selects(AllTestFlag, "．", "C", C);
                }
                if (D != "")
                {
                    t3 = t3 + "<br>" + GetATEST_Selects(AllTestFlag, "．", "D", D);
                }
                if (E != "")
                {
                    t3 = t3 + "<br>" + GetATEST_Selects(AllTestFlag, "．", "E", E);
                }
                if (F != "")
                {
                    t3 = t3 + "<br>" + GetATEST_Selects(AllTestFlag, "．", "F", F);
                }

                StrBuilder = Format.Replace("[题干]", MainTitle);
                StrBuilder = StrBuilder.Replace("[选项部分]", t3);
                // Exam mode removes the answer link, the answer span and the hidden answer value.
                if (bExam)
                {//2010-09-07修改：在考试状态下防止作弊 
                    StrBuilder = StrBuilder.Replace("[显示答案URL]", "");
                    StrBuilder = StrBuilder.Replace("[显示答案]", "");
                    StrBuilder = StrBuilder.Replace("[答案]", "");
                }
                else
                {
                    // Practice mode shows the stored answer and also puts it in the hidden Answer_
                    // input.
                    StrBuilder = StrBuilder.Replace("[显示答案URL]", "显示答案");
                    StrBuilder = StrBuilder.Replace("[显示答案]", "&nbsp;&nbsp;&nbsp;&nbsp;正确答案:" + Answer);
                    StrBuilder = StrBuilder.Replace("[答案]", Answer);
                }
                // The score is written in both modes, then [AllTestid] in one pass.
                StrBuilder = StrBuilder.Replace("[分数]", Score1);
                StrBuilder = StrBuilder.Replace("[AllTestid]", AllTestFlag);
                if (bExam)
                {//2010-09-07修改：在考试状态下防止作弊 
                    StrBuilder = StrBuilder.Replace("[显示解题思路URL]", "");
                    StrBuilder = StrBuilder.Replace("[显示解题思路]", "");
                }
                else
                {
                    bool bDispayExplain = false;
                    // Hint lookup for Eplid above 0; only the first Explain row's text reaches the
                    // page.
                    if (Convert.ToInt32(Eplid) > 0)
                    {
                        t4 = "select Imgid,Explain from Explain WHERE Eplid={0}";
                        t4 = string.Format(t4, Eplid);
                        DataTable dt4 = DbHelper.CreateDataTable(t4, TKID);
                        foreach (DataRow dr4 in dt4.Rows)
                        {
                            string strSnipExplain = ExamHelper.Text2Html(dr4["Explain"].ToString());
                            Imgid = Convert.ToInt32(dr4["Imgid"].ToString());
                            if (Imgid > 0)
                            {
                                SetImage(ref strSnipExplain, Imgid, TKID, ImgDir);
                            }
                            StrBuilder = StrBuilder.Replace("[显示解题思路URL]", "&nbsp;&nbsp;&nbsp;&nbsp;解题思路");
                            StrBuilder = StrBuilder.Replace("[显示解题思路]", "<br>&nbsp;&nbsp;&nbsp;&nbsp;" + strSnipExplain);
                            bDispayExplain = true;
                        }
                    }
                    // Strips both hint tokens when no explanation was written.
                    if (!bDispayExplain)
                    {//2010-09-03 修改 如果没有属于模版中本试题的解释,去除模版变量
                        StrBuilder = StrBuilder.Replace("[显示解题思路URL]", "");
                        StrBuilder = StrBuilder.Replace("[显示解题思路]", "");
                    }
                }

                TableRow bl = new TableRow();
                TableCell zl = new TableCell();
                // One single-cell row 800 pixels wide per question.
                zl.Text = StrBuilder;
                zl.VerticalAlign = VerticalAlign.Middle;
                zl.Width = Unit.Pixel(800);
                bl.Cells.Add(zl);
                t.Rows.Add(bl);
                iRecordNo++;
            }
            return t;
        }

        /// <summary>
        /// 做成X选题目
        /// </summary>
        /// <param name="AllTestid">总题目的编号</param>
        /// <param name="sFG">前导符号 如 "．"</param>
        /// <param name="sReply">选项字母</param>
        /// <param name="sSelectContent">选项内容</param>
        /// <returns>返回一个XTEST的单项</returns>
        static public string GetXTEST_Selects(string AllTestid, string sFG, string sReply, string sSelectContent)
        {
            // Same shape as GetATEST_Selects, but with checkboxes, so several letters can be
            // posted under the same Reply_ name.
            string sFormat = "<label><input type='checkbox' name='Reply_[AllTestid]' value='[答案]'/>[前导符号][选项内容]</label>"
                .Replace("[AllTestid]", AllTestid);

            // The option letter becomes the checkbox value and, with sFG, the visible prefix such
            // as 'C．'.
            sFormat = sFormat.Replace("[答案]", sReply);
            sFormat = sFormat.Replace("[前导符号]", sReply + sFG);
            sFormat = sFormat.Replace("[选项内容]", sSelectContent);
            return sFormat;
        }
        /// <summary>
        /// 随检查创建原卷XTEST试题
        /// 3--用于检查
        /// --为好对比，没有随机抽选，抽选前面5题
        /// </summary>
        /// <param name="Cptid"></param>
        /// <param name="Styleid"></param>
        /// <param name="TKID"></param>
        /// <returns></returns>
        static public System.Web.UI.WebControls.Table CreateTrainXTEST(int Cptid, int Styleid, string Style, int TKID)
        {
            string mySQL = "";
            
            // Same limit rule as the other practice builders; SELECT * brings the XTEST option
            // columns A to F.
            string sMyLS = AppInfo.GetMyLS();//数据库的检查 这个函数非常重要 避免出错
            if (AppInfo.IsMyErr(sMyLS)) //2010-07-11 写的没有错
            {//没有错
                mySQL = "SELECT * FROM AllTest A,XTEST B WHERE  A.Cptid={0} AND A.Styleid={1} AND A.TableID=B.XTESTid LIMIT 5";
            }
            else
            {
                //有错 比如mysql数据库必须用Limit
                mySQL = sMyLS + " * FROM AllTest A,XTEST B WHERE  A.Cptid={0} AND A.Styleid={1} AND A.TableID=B.XTESTid";
            }
            // Cptid fills {0} and Styleid fills {1}.
            mySQL = string.Format(mySQL, Cptid, Styleid);
            
            // Practice mode, with answers and hints included.
            return CreateXTEST(mySQL, Styleid, Style, TKID, false);
        }
        
        /// <summary>
        /// Renders multiple-choice questions with up to six checkboxes. It follows CreateATEST step
        /// for step, except that options come from GetXTEST_Selects and the score from XTEST_Score.
        /// </summary>
        static public System.Web.UI.WebControls.Table CreateXTEST(string sSQL, int Styleid, string Style, int TKID, bool bExam)
        {
            string ImgDir = GetImgDir(TKID);//分类应用的文件夹
            System.Web.UI.WebControls.Table t = new System.Web.UI.WebControls.Table();
            // Same template as the single-choice builder.
            string Format = "<table width='100%' border='0' cellspacing='0' cellpadding='0'><tr valign='top'><td><strong><span id=color_[AllTestid]>[题干]</span></strong></td></tr><tr valign='top'><td>[选项部分]</td></tr><tr valign='top'><td><span style='color: #3333CC;cursor:hand' onclick='ShowKey(Key[AllTestid]_Answer)'>[显示答案URL]</span><span style='color: #3333CC;cursor:hand' onclick='ShowKey(Key[AllTestid]_Explain)'>[显示解题思路URL]</span><span id=Key[AllTestid]_Answer style='VISIBILITY: hidden'>[显示答案]</span><span id=Key[AllTestid]_Explain style='color: #00CC66;VISIBILITY: hidden'>[显示解题思路]</span><input name='Answer_[AllTestid]' type='hidden' id='Answer' value='[答案]'/><input name='Score_[AllTestid]' type='hidden' id='Score_[AllTestid]' value='[分数]'/></td></tr></table>";
            Format=Format.Replace("<td", "<td style='font-size: 18px'");//2010-09-02设置字体大小，1.5倍原大小，已同步

            DataTable dt = DbHelper.CreateDataTable(sSQL, TKID);
            int iRecordNo = 1;
            foreach (DataRow dr in dt.Rows)
            {
                string StrBuilder = "";
                string t3 = "";
                string t4 = "";

                string AllTestid = dr["AllTestid"].ToString();
                string TableName = dr["TableName"].ToString();
                string TableID = dr["TableID"].ToString();
                string Score = "0";
                // Six-part flag with 0 as the score part; all checkboxes of one question share
                // Reply_ plus this flag.
                string AllTestFlag = string.Format("{0}_{1}_{2}_{3}_{4}_{5}", AllTestid, TableName, TableID, Score, Styleid, Style);

                string MainTitle = ExamHelper.Text2Html(dr["MainTitle"].ToString());
                MainTitle = AllTestid.ToString() + "．" + MainTitle;
                string A = ExamHelper.Text2Html(dr["A"].ToString());
                string B = ExamHelper.Text2Html(dr["B"].ToString());
                string C = ExamHelper.Text2Html(dr["C"].ToString());
                string D = ExamHelper.Text2Html(dr["D"].ToString());
                string E = ExamHelper.Text2Html(dr["E"].ToString());
                string F = ExamHelper.Text2Html(dr["F"].ToString());
                // The stored answer is taken raw and, in practice mode, written as-is into the
                // page.
                string Answer = dr["Answer"].ToString();
                // Read from the static XTEST_Score at render time.
                string Score1 = XTEST_Score.ToString();
                string Eplid = dr["Eplid"].ToString();
                int Imgid = Convert.ToInt32(dr["Imgid"].ToString());
                // The stem and all option texts get image tags expanded.
                if (Imgid > 0)
                {
                    SetImage(ref MainTitle, Imgid, TKID, ImgDir);
                    SetImage(ref A, Imgid, TKID, ImgDir);
                    SetImage(ref B, Imgid, TKID, ImgDir);
                    SetImage(ref C, Imgid, TKID, ImgDir);
                    SetImage(ref D, Imgid, TKID, ImgDir);
                    SetImage(ref E, Imgid, TKID, ImgDir);
                    SetImage(ref F, Imgid, TKID, ImgDir);
                }

                // Only non-empty options become checkboxes, in order A to F, joined with <br>.
                t3 = "";
                if (A != "")
                {
                    t3 += GetXTEST_Selects(AllTestFlag, "．", "A", A);
                }
                if (B != "")
                {
                    t3 = t3 + "<br>" + GetXTEST_Selects(AllTestFlag, "．", "B", B);
                }
                if (C != "")
                {
                    t3 = t3 + "<br>" + GetXTEST_Selects(AllTestFlag, "．", "C", C);
                }
                if (D != "")
                {
                    t3 = t3 + "<br>" + GetXTEST_Selects(AllTestFlag, "．", "D", D);
                }
                if (E != "")
                {
                    t3 = t3 + "<br>" + GetXTEST_Selects(AllTestFlag, "．", "E", E);
                }
                if (F != "")
                {
                    t3 = t3 + "<br>" + GetXTEST_Selects(AllTestFlag, "．", "F", F);
                }

                StrBuilder = Format.Replace("[题干]", MainTitle);
                StrBuilder = StrBuilder.Replace("[选项部分]", t3);
                // Exam mode keeps the answer out of the page source.
                if (bExam)
                {//2010-09-07修改：在考试状态下防止作弊 
                    StrBuilder = StrBuilder.Replace("[显示答案URL]", "");
                    StrBuilder = StrBuilder.Replace("[显示答案]", "");
                    StrBuilder = StrBuilder.Replace("[答案]", "");
                }
                else
                {
                    // Practice mode shows the answer and stores it in the hidden input.
                    StrBuilder = StrBuilder.Replace("[显示答案URL]", "显示答案");
                    StrBuilder = StrBuilder.Replace("[显示答案]", "&nbsp;&nbsp;&nbsp;&nbsp;正确答案:" + Answer);
                    StrBuilder = StrBuilder.Replace("[答案]", Answer);//2010-10-21添加，传过去答案
                }
                // Score in both modes, then the flag replaces [AllTestid] everywhere.
                StrBuilder = StrBuilder.Replace("[分数]", Score1);
                StrBuilder = StrBuilder.Replace("[AllTestid]", AllTestFlag);
                if (bExam)
                {//2010-09-07修改：在考试状态下防止作弊 
                    StrBuilder = StrBuilder.Replace("[显示解题思路URL]", "");
                    StrBuilder = StrBuilder.Replace("[显示解题思路]", "");
                }
                else
                {
                    bool bDispayExplain = false;
                    // Hint lookup for Eplid above 0; a non-numeric Eplid throws.
                    if (Convert.ToInt32(Eplid) > 0)
                    {
                        t4 = "select Imgid,Explain from Explain WHERE Eplid={0}";
                        t4 = string.Format(t4, Eplid);
                        DataTable dt4 = DbHelper.CreateDataTable(t4, TKID);
                        foreach (DataRow dr4 in dt4.Rows)
                        {
                            string strSnipExplain = ExamHelper.Text2Html(dr4["Explain"].ToString());
                            Imgid = Convert.ToInt32(dr4["Imgid"].ToString());
                            if (Imgid > 0)
                            {
                                SetImage(ref strSnipExplain, Imgid, TKID, ImgDir);
                            }
                            StrBuilder = StrBuilder.Replace("[显示解题思路URL]", "&nbsp;&nbsp;&nbsp;&nbsp;解题思路");
                            StrBuilder = StrBuilder.Replace("[显示解题思路]", "<br>&nbsp;&nbsp;&nbsp;&nbsp;" + strSnipExplain);
                            bDispayExplain = true;
                        }
                    }
                    // Removes the hint tokens if no explanation was found.
                    if (!bDispayExplain)
                    {//2010-09-03 修改 如果没有属于模版中本试题的解释,去除模版变量
                        StrBuilder = StrBuilder.Replace("[显示解题思路URL]", "");
                        StrBuilder = StrBuilder.Replace("[显示解题思路]", "");
                    }
                }

                TableRow bl = new TableRow();
                TableCell zl = new TableCell();
                // One 800-pixel cell per question.
                zl.Text = StrBuilder;
                zl.VerticalAlign = VerticalAlign.Middle;
                zl.Width = Unit.Pixel(800);
                bl.Cells.Add(zl);
                t.Rows.Add(bl);
                iRecordNo++;
            }
            return t;
        }
        /// <summary>
        /// 检查生成的BTEST试题
        /// </summary>
        /// <param name="Cptid">出题策略编号</param>
        /// <param name="Styleid">题型编号</param>
        /// <param name="TKID">分类编号</param>
        /// <returns>返回t</returns>
        static public System.Web.UI.WebControls.Table CreateTrainBTEST(int Cptid, int Styleid, string Style,int TKID)
        {
            string mySQL = "";
            
            // Same limit rule as the other practice builders, applied to BTest groups. The
            // five-row limit counts groups, and each group can hold several items.
            string sMyLS = AppInfo.GetMyLS();//数据库的检查 这个函数非常重要 避免出错
            if (AppInfo.IsMyErr(sMyLS)) //2010-07-11 写的没有错
            {//没有错
                mySQL = "SELECT * FROM AllTest A,BTest B WHERE  A.Cptid={0} AND A.Styleid={1} AND A.TableID=B.BTestid LIMIT 5";
            }
            else
            {
                //有错 比如mysql数据库必须用Limit
                mySQL = sMyLS + " * FROM AllTest A,BTest B WHERE  A.Cptid={0} AND A.Styleid={1} AND A.TableID=B.BTestid";
            }
            // Cptid fills {0} and Styleid fills {1}.
            mySQL = string.Format(mySQL, Cptid, Styleid);
            
            // Practice mode, with answers and hints included.
            return CreateBTEST(mySQL, Styleid, Style, TKID, false);
        }

        /// <summary>
        /// Renders shared-option groups: one table row per BTest record, with options A to F listed
        /// once as text and each BTestItem as a numbered line with its own drop-down. The SQL must
        /// return AllTestid, TableName, TableID, Imgid, Eplid, MainTitle and A to F.
        /// </summary>
        static public System.Web.UI.WebControls.Table CreateBTEST(string sSQL, int Styleid, string Style, int TKID, bool bExam)
        {
            string ImgDir = GetImgDir(TKID); //分类应用的文件夹
            System.Web.UI.WebControls.Table t = new System.Web.UI.WebControls.Table();
            // Item template: each item gets a select named Reply_ plus its flag, offering ?, A, B,
            // C, D and E, and its own hidden Answer_ and Score_ inputs.
            string FormatBTESTItem = "<table width='100%' border='0' cellspacing='0' cellpadding='0'><tr><td><span id=color_[AllTestid]>[题干]</span></td><td align='right'><select name='Reply_[AllTestid]'><option value='?'>答案</option><option value='A'>A</option><option value='B'>B</option><option value='C'>C</option><option value='D'>D</option><option value='E'>E</option></select><input name='Answer_[AllTestid]' type='hidden' id='Answer' value='[答案]'/><input name='Score_[AllTestid]' type='hidden' id='Score_[AllTestid]' value='[分数]'/></td></tr></table>";
            // The font style goes into both the item template and the group template.
            FormatBTESTItem=FormatBTESTItem.Replace("<td", "<td style='font-size: 18px'");//2010-09-02设置字体大小，1.5倍原大小，已同步
            // Group template: [总题号] gets the number range, [总题干] the shared stem, [选项部分] the
            // option list and [题干] the joined item lines.
            string Format = "<table width='100%' border='0' cellspacing='0' cellpadding='0'><tr valign='top'><td><strong>[总题号]</strong>[总题干]</td></tr><tr valign='top'><td>[选项部分]</td></tr><tr valign='top'><td>[题干]</td></tr><tr valign='top'><td><span style='color: #3333CC;cursor:hand' onclick='ShowKey(Key[AllTestid]_Answer)'>[显示答案URL]</span><span style='color: #3333CC;cursor:hand' onclick='ShowKey(Key[AllTestid]_Explain)'>[显示解题思路URL]</span><span id=Key[AllTestid]_Answer style='VISIBILITY: hidden'>[显示答案]</span><span id=Key[AllTestid]_Explain style='color: #00CC66;VISIBILITY: hidden'>[显示解题思路]</span></td></tr></table>";
            Format=Format.Replace("<td", "<td style='font-size: 18px'");//2010-09-02设置字体大小，1.5倍原大小，已同步
            
            DataTable dt = DbHelper.CreateDataTable(sSQL, TKID);
            // Here iRecordNo drives the shown ranges and is not reset between groups. With three
            // items in the first group and two in the second, the headings read 1～3 and then 4～5.
            int iRecordNo = 1;
            foreach (DataRow dr in dt.Rows)
            {
                string StrBuilder = "";
                string t3 = "";
                string t4 = "";
                string t5 = "";
                
                string AllTestid = dr["AllTestid"].ToString(); 
                string TableName = dr["TableName"].ToString();
                string TableID = dr["TableID"].ToString();
                // Group-level flag with 0 in the fourth part; it is replaced per item inside the
                // loop below.
                string AllTestFlag = string.Format("{0}_{1}_{2}_{3}_{4}_{5}", AllTestid, TableName, TableID, 0, Styleid, Style);

                // The shared stem gets no AllTestid prefix here, unlike the single-question types.
                string MainTitle = ExamHelper.Text2Html(dr["MainTitle"].ToString());

                //题目内容 备选答案
                string A = ExamHelper.Text2Html(dr["A"].ToString());
                string B = ExamHelper.Text2Html(dr["B"].ToString());
                string C = ExamHelper.Text2Html(dr["C"].ToString());
                string D = ExamHelper.Text2Html(dr["D"].ToString());
                string E = ExamHelper.Text2Html(dr["E"].ToString());
                string F = ExamHelper.Text2Html(dr["F"].ToString());
                // Every item of every group gets the same BTEST_Score.
                string Score = BTEST_Score.ToString();
                
                // Eplid belongs to the whole group, so there is one hint per group, not per item.
                string Eplid = dr["Eplid"].ToString();//题目解释编号，如果没有则Eplid=0
                // The group's image id is applied to the stem, the options and, below, to every
                // item line.
                int Imgid = Convert.ToInt32(dr["Imgid"].ToString()); //题目图片的编号
                if (Imgid > 0)
                {
                    SetImage(ref MainTitle, Imgid, TKID, ImgDir);
                    SetImage(ref A, Imgid, TKID, ImgDir);
                    SetImage(ref B, Imgid, TKID, ImgDir);
                    SetImage(ref C, Imgid, TKID, ImgDir);
                    SetImage(ref D, Imgid, TKID, ImgDir);
                    SetImage(ref E, Imgid, TKID, ImgDir);
                    SetImage(ref F, Imgid, TKID, ImgDir);
                }
                t3 = "";
                string strShow = "";

                // Remembers the first running number of this group for the range heading.
                int iStart = iRecordNo;//记录起始题号

                // Items come in ItemOrder order, which sets both their display order and the order
                // of answers in strShow.
                t4 = "SELECT * FROM BTestItem WHERE BTestID={0} ORDER BY ItemOrder";//将排序标志由字段Reply改为ItemOrder；
                t4 = string.Format(t4, TableID);
                DataTable dt4 = DbHelper.CreateDataTable(t4, TKID);

                foreach (DataRow dr4 in dt4.Rows)
                {
                    // Each item stores its own answer letter, which the item's hidden input
                    // receives in practice mode.
                    string Answer = dr4["Answer"].ToString(); //2010-08-26 新的存答案方式
                    string Btitle = ExamHelper.Text2Html(dr4["Btitle"].ToString());
                    string BTestItemID = dr4["BTestItemID"].ToString();

                    // Per-item flag: the fourth part is the BTestItemID, for example
                    // 20_BTEST_9_31_4_配伍 for item 31, so each item's Reply_, Answer_ and Score_
                    // fields are distinct within the group.
                    AllTestFlag = string.Format("{0}_{1}_{2}_{3}_{4}_{5}", AllTestid, TableName, TableID, BTestItemID, Styleid, Style); 
                    
                    //题目图片的编号
                    if (Imgid > 0)
                    {
                        // The group image id is expanded first and the item's own id second; tags
                        // already turned into img elements by the first call are not matched
                        // again.
                        SetImage(ref Btitle, Imgid, TKID, ImgDir);
                    }
                    int iMytest = Convert.ToInt32(dr4["Imgid"].ToString());
                    if (iMytest > 0)
                    {
                        SetImage(ref Btitle, iMytest, TKID, ImgDir);
                    }

                    // Collects 'AllTestid．Answer；' per item, for example 20．A；20．C； for two items
                    // with answers A and C.
                    strShow = strShow + AllTestid.ToString() + "．" + Answer + "；";

                    // Each item line is labelled with the group's AllTestid, so all items in a
                    // group show the same number.
                    string t6 = FormatBTESTItem.Replace("[题干]", AllTestid.ToString() + "．" + Btitle);
                    // The item's [AllTestid] tokens take the item flag, which makes its select and
                    // hidden inputs unique.
                    t6 = t6.Replace("[AllTestid]", AllTestFlag);

                    //2010-09-06修改：防止答案检查时被作弊 如下4行
                    if (bExam)
                    {
                        // Exam mode leaves the item's hidden answer empty.
                        t6 = t6.Replace("[答案]", "");
                    }
                    else
                    {
                        // Practice mode stores the item's answer in its hidden input.
                        t6 = t6.Replace("[答案]", Answer);
                    }
                    
                    // Score is written in both modes.
                    t6 = t6.Replace("[分数]", Score);//2010-07-16 每题设置的分值

                    t3 = t3 + t6;
                    // One running number per item, counted across all groups of this call.
                    iRecordNo++;
                }

                if (strShow.Length > 0)
                {
                    // Drops the trailing full-width semicolon, which has length 1, so 20．A；20．C；
                    // becomes 20．A；20．C. With no items strShow stays empty.
                    strShow = strShow.Remove(strShow.Length - "；".Length, "；".Length);
                }
                {//测试总题号变化
                    // The range runs from the group's first running number to its last. With no
                    // items iRecordNo has not moved, so the range reads, say, 4～3.
                    string t6 = string.Format("（{0}～{1}题共用备选答案）<br />", iStart, iRecordNo - 1);

                    // The options are listed as plain text, not inputs; answers go through the
                    // per-item selects.
                    t5 = "";
                    if (A != "")
                    {
                        t5 = t5 + "A．" + A;
                    }
                    if (B != "")
                    {
                        t5 = t5 + "<br>B．" + B;
                    }
                    if (C != "")
                    {
                        t5 = t5 + "<br>C．" + C;
                    }
                    if (D != "")
                    {
                        t5 = t5 + "<br>D．" + D;
                    }
                    if (E != "")
                    {
                        t5 = t5 + "<br>E．" + E;
                    }
                    if (F != "")
                    {
                        t5 = t5 + "<br>F．" + F;
                    }

                    // The heading, stem, options and joined items are inserted before the answer
                    // and [AllTestid] tokens are handled.
                    StrBuilder = Format.Replace("[总题号]", t6);
                    StrBuilder = StrBuilder.Replace("[总题干]", MainTitle);
                    StrBuilder = StrBuilder.Replace("[选项部分]", t5);
                    StrBuilder = StrBuilder.Replace("[题干]", t3);
                    if (bExam)
                    {//2010-09-07修改：在考试状态下防止作弊 
                        // Exam mode removes the group answer link and span; the item inputs were
                        // already emptied in the loop.
                        StrBuilder = StrBuilder.Replace("[显示答案URL]", "");
                        StrBuilder = StrBuilder.Replace("[显示答案]", "");
                    }
                    else
                    {
                        StrBuilder = StrBuilder.Replace("[显示答案URL]", "显示答案");
                        // Practice mode shows every item's answer in one line, for example
                        // 正确答案:20．A；20．C.
                        StrBuilder = StrBuilder.Replace("[显示答案]", "&nbsp;&nbsp;&nbsp;&nbsp;正确答案:" + strShow);
                    }
                    // By now AllTestFlag holds the last item's flag, or the group flag with 0 when
                    // there were no items, so the group's ShowKey span ids use that value.
                    StrBuilder = StrBuilder.Replace("[AllTestid]", AllTestFlag);
                    if (bExam)
                    {//2010-09-07修改：在考试状态下防止作弊 
                        StrBuilder = StrBuilder.Replace("[显示解题思路URL]", "");
                        StrBuilder = StrBuilder.Replace("[显示解题思路]", "");
                    }
                    else
                    {
                        bool bDispayExplain = false;
                        // The group hint is looked up only for Eplid above 0; only the first
                        // Explain row's text is written.
                        if (Convert.ToInt32(Eplid) > 0)
                        {
                            t4 = "select Imgid,Explain from Explain WHERE Eplid={0}";
                            t4 = string.Format(t4, Eplid);
                            // dt4 is reused for the Explain rows; the item rows have already been
                            // consumed.
                            dt4 = DbHelper.CreateDataTable(t4, TKID);
                            foreach (DataRow dr4 in dt4.Rows)
                            {
                                string strSnipExplain = ExamHelper.Text2Html(dr4["Explain"].ToString());
                                Imgid = Convert.ToInt32(dr4["Imgid"].ToString());
                                if (Imgid > 0)
                                {
                                    SetImage(ref strSnipExplain, Imgid, TKID, ImgDir);
                                }
                                StrBuilder = StrBuilder.Replace("[显示解题思路URL]", "&nbsp;&nbsp;&nbsp;&nbsp;解题思路");
                                StrBuilder = StrBuilder.Replace("[显示解题思路]", "<br>&nbsp;&nbsp;&nbsp;&nbsp;" + strSnipExplain);
                                bDispayExplain = true;
                            }
                        }
                        // Removes the hint tokens when no group explanation was written.
                        if (!bDispayExplain)
                        {//2010-09-03 修改 如果没有属于模版中本试题的解释,去除模版变量
                            StrBuilder = StrBuilder.Replace("[显示解题思路URL]", "");
                            StrBuilder = StrBuilder.Replace("[显示解题思路]", "");
                        }
                    }

                    TableRow bl = new TableRow();
                    TableCell zl = new TableCell();
                    zl.Text = StrBuilder;
                    zl.VerticalAlign = VerticalAlign.Middle;
                    // Group cells are set to 400 pixels, while the other builders use 800.
                    zl.Width = Unit.Pixel(400);
                    bl.Cells.Add(zl);
                    t.Rows.Add(bl);
                }

            }

            return t;
        }

        #region "A案例分析题"
        /// <summary>
        /// 做成A3案例题的单选项
        /// </summary>
        /// <param name="AllTestid">总题目的编号</param>
        /// <param name="sFG">前导符号</param>
        /// <param name="sReply">选项字母</param>
        /// <param name="sSelectContent">选项内容</param>
        /// <returns></returns>
        static public string GetA3TEST_Selects(string AllTestid, string sFG,string sReply, string sSelectContent)
        {
            // Produces the same radio markup as GetATEST_Selects; the case builder uses it for
            // each item's options.
            string sFormat = "<label><input type='radio' name='Reply_[AllTestid]' value='[答案]'/>[前导符号][选项内容]</label>"
                .Replace("[AllTestid]", AllTestid);

            sFormat = sFormat.Replace("[答案]", sReply);
            sFormat = sFormat.Replace("[前导符号]", sReply + sFG);
            sFormat = sFormat.Replace("[选项内容]", sSelectContent);
            return sFormat;
        }

        /// <summary>
        /// 检查生成的A3TEST试题
        /// </summary>
        /// <param name="Cptid"></param>
        /// <param name="Styleid"></param>
        /// <param name="TKID"></param>
        /// <returns></returns>
        static public System.Web.UI.WebControls.Table CreateTrainA3TEST(int Cptid, int Styleid, string Style, int TKID, bool bExam)
        { 
            string mySQL = "";
            
            // Same limit rule as the other practice builders: the limit applies to A3Test case
            // records, each of which can hold several items.
            string sMyLS = AppInfo.GetMyLS();//数据库的检查 这个函数非常重要 避免出错
            if (AppInfo.IsMyErr(sMyLS)) //2010-07-11 写的没有错
            {//没有错
                mySQL = "SELECT * FROM AllTest A,A3Test B WHERE  A.Cptid={0} AND A.Styleid={1} AND A.TableID=B.A3Testid LIMIT 5";
            }
            else
            {
                //有错 比如mysql数据库必须用Limit
                mySQL = sMyLS + " * FROM AllTest A,A3Test B WHERE  A.Cptid={0} AND A.Styleid={1} AND A.TableID=B.A3Testid";
            }
            // Cptid fills {0} and Styleid fills {1}.
            mySQL = string.Format(mySQL, Cptid, Styleid);
            
            // Rendered in practice mode.
            return CreateA3TEST(mySQL, Styleid, Style, TKID, false);
        }
        
        /// <summary>
        /// Renders case groups: one table row per A3Test record, with a shared stem (FrontTitle)
        /// followed by each A3TestItem as its own single-choice question with radio options. The
        /// SQL must return AllTestid, TableName, TableID, Imgid, Eplid and FrontTitle.
        /// </summary>
        static public System.Web.UI.WebControls.Table CreateA3TEST(string sSQL, int Styleid, string Style, int TKID, bool bExam)
        {
            string ImgDir = GetImgDir(TKID); //分类应用的文件夹
            System.Web.UI.WebControls.Table t = new System.Web.UI.WebControls.Table();
            // [总题号] takes the number range, [总题干] the shared stem and [试题] the joined items. The
            // answer and hint tokens are for the whole group.
            string Format = "<table width='100%' border='0' cellspacing='0' cellpadding='0'><tr valign='top'>"
                            + "<td><strong>[总题号]<br></strong>[总题干]</td>"
                            + "</tr>"
                            + "<tr valign='top'><td>[试题]</td></tr>"
                            + "<tr valign='top'><td>"
                            + "<span style='color: #3333CC;cursor:hand' onclick='ShowKey(Key[AllTestid]_Answer)'>[显示答案URL]</span>"
                            + "<span style='color: #3333CC;cursor:hand' onclick='ShowKey(Key[AllTestid]_Explain)'>[显示解题思路URL]</span>"
                            + "<span id=Key[AllTestid]_Answer style='VISIBILITY: hidden'>[显示答案]</span><span id=Key[AllTestid]_Explain style='color: #00CC66;VISIBILITY: hidden'>[显示解题思路]</span>"
                            + "</td></tr>"
                            + "</table>"; 
            // Adds the font style to every cell of the group template; the item fragments have no
            // cells.
            Format=Format.Replace("<td", "<td style='font-size: 18px'");//2010-09-02设置字体大小，1.5倍原大小，已同步

            DataTable dt = DbHelper.CreateDataTable(sSQL, TKID);
            // As in CreateBTEST, the running number continues across groups and feeds the range
            // headings.
            int iRecordNo = 1;
            foreach (DataRow dr in dt.Rows)
            {
                string StrBuilder = "";
                string t3 = "";
                string t4 = "";
                string t5 = "";

                string AllTestid = dr["AllTestid"].ToString();
                string TableName = dr["TableName"].ToString();
                string TableID = dr["TableID"].ToString();
                // Group-level flag with 0 in the fourth part; each item below builds its own.
                string AllTestFlag = string.Format("{0}_{1}_{2}_{3}_{4}_{5}", AllTestid, TableName, TableID, 0, Styleid, Style);

                //案例的共用题干
                string FrontTitle = ExamHelper.Text2Html(dr["FrontTitle"].ToString());
                string A3;
                string B3;
                string C3;
                string D3;
                string E3;
                string F3;
                
                // Every item in every case gets the same A3TEST_Score.
                string Score = A3TEST_Score.ToString();
                string Eplid = dr["Eplid"].ToString();

                // The case's image id is applied to the shared stem here and again to every item's
                // stem and options below.
                int Imgid = Convert.ToInt32(dr["Imgid"].ToString());
                if (Imgid > 0)
                {
                    SetImage(ref FrontTitle, Imgid, TKID, ImgDir);
                }

                t3 = "";
                string strShow = "";
                // Remembers the first running number of this case for the heading.
                int iStart = iRecordNo;//记录起始题号

                // Items in ItemOrder order; the order sets both the display order and the answer
                // summary.
                t4 = "SELECT * FROM A3TestItem WHERE A3TestID={0} ORDER BY ItemOrder";
                t4 = string.Format(t4, TableID);
                DataTable dt4 = DbHelper.CreateDataTable(t4, TKID);

                foreach (DataRow dr4 in dt4.Rows)
                {
                    A3 = ExamHelper.Text2Html(dr4["A"].ToString());
                    B3 = ExamHelper.Text2Html(dr4["B"].ToString());
                    C3 = ExamHelper.Text2Html(dr4["C"].ToString());
                    D3 = ExamHelper.Text2Html(dr4["D"].ToString());
                    E3 = ExamHelper.Text2Html(dr4["E"].ToString());
                    F3 = ExamHelper.Text2Html(dr4["F"].ToString());

                    string Answer = dr4["Answer"].ToString();
                    string MainTitle = ExamHelper.Text2Html(dr4["MainTitle"].ToString());
                    string A3TestItemID = dr4["A3TestItemID"].ToString();
                    // Per-item flag: the fourth part is the A3TestItemID, so each item's radio
                    // group and hidden inputs get distinct names.
                    AllTestFlag = string.Format("{0}_{1}_{2}_{3}_{4}_{5}", AllTestid, TableName, TableID, A3TestItemID, Styleid, Style);
                    //题目部分图片的编号
                    if (Imgid > 0)
                    {
                        SetImage(ref MainTitle, Imgid, TKID, ImgDir);
                        SetImage(ref A3, Imgid, TKID, ImgDir);
                        SetImage(ref B3, Imgid, TKID, ImgDir);
                        SetImage(ref C3, Imgid, TKID, ImgDir);
                        SetImage(ref D3, Imgid, TKID, ImgDir);
                        SetImage(ref E3, Imgid, TKID, ImgDir);
                        SetImage(ref F3, Imgid, TKID, ImgDir);
                    }
                    //题目图片的编号
                    int iMytest = Convert.ToInt32(dr4["Imgid"].ToString());
                    // The item's own image id is applied after the case's; tags already expanded
                    // are not matched again.
                    if (iMytest > 0)
                    {
                        SetImage(ref MainTitle, iMytest, TKID, ImgDir);
                        SetImage(ref A3, iMytest, TKID, ImgDir);
                        SetImage(ref B3, iMytest, TKID, ImgDir);
                        SetImage(ref C3, iMytest, TKID, ImgDir);
                        SetImage(ref D3, iMytest, TKID, ImgDir);
                        SetImage(ref E3, iMytest, TKID, ImgDir);
                        SetImage(ref F3, iMytest, TKID, ImgDir);
                    }
                    // Collects 'AllTestid．Answer；' per item for the group answer line.
                    strShow = strShow + AllTestid.ToString() + "．" + Answer + "；";
                    
                    //课程题目，可以是一道，也可以是多道
                    t5 = "";
                    //用来显示题目内容，含选项
                    if (A3 != "")
                    {
                        t5 += GetA3TEST_Selects(AllTestFlag, "．", "A", A3);
                    }
                    if (B3 != "")
                    {
                        t5 = t5 + "<br>" + GetA3TEST_Selects(AllTestFlag, "．", "B", B3);
                    }
                    if (C3 != "")
                    {
                        t5 = t5 + "<br>" + GetA3TEST_Selects(AllTestFlag, "．", "C", C3);
                    }
                    if (D3 != "")
                    {
                        t5 = t5 + "<br>" + GetA3TEST_Selects(AllTestFlag, "．", "D", D3);
                    }
                    if (E3 != "")
                    {
                        t5 = t5 + "<br>" + GetA3TEST_Selects(AllTestFlag, "．", "E", E3);
                    }
                    if (F3 != "")
                    {
                        t5 = t5 + "<br>" + GetA3TEST_Selects(AllTestFlag, "．", "F", F3);
                    }
                    //题目格式
                    string t6 = "<span id=color_[AllTestid]>[题干]</span><input name='Answer_[AllTestid]' type='hidden' id='Answer' value='[答案]'/><input name='Score_[AllTestid]' type='hidden' id='Score_[AllTestid]' value='[分数]'/><br>[选项]"
                        .Replace("[题干]", AllTestid.ToString() + "．" + MainTitle);

                    // The item's [AllTestid] tokens take the item flag; the options already carry
                    // it from GetA3TEST_Selects.
                    t6 = t6.Replace("[AllTestid]", AllTestFlag);
                    //2010-09-06修改：防止答案检查时被作弊 如下4行
                    if (bExam)
                    {
                        // Exam mode leaves the item's hidden answer empty.
                        t6 = t6.Replace("[答案]", "");
                    }
                    else
                    {
                        // Practice mode stores the item's answer in its hidden input.
                        t6 = t6.Replace("[答案]", Answer);
                    }
                    t6 = t6.Replace("[分数]", Score);//2010-07-16 每题设置的分值
                    // Options are inserted last, after [答案] and [分数] are gone, so option text is
                    // never touched by those replacements.
                    t6 = t6.Replace("[选项]", t5);

                    // Each item ends with <br>, and the items are joined in order.
                    t3 = t3 + t6 + "<br>";
                    // One running number per item, across all cases of this call.
                    iRecordNo++;
                }

                if (strShow.Length > 0)
                {
                    // Removes the trailing full-width semicolon, so 8．B；8．D； becomes 8．B；8．D.
                    strShow = strShow.Remove(strShow.Length - "；".Length, "；".Length);
                }
                {//测试总题号变化
                    // The range spans this case's items; for a case with three items starting at 1
                    // it reads （1～3题共用题干）.
                    string t6 = string.Format("（{0}～{1}题共用题干）", iStart, iRecordNo - 1);

                    StrBuilder = Format.Replace("[总题号]", t6);
                    StrBuilder = StrBuilder.Replace("[总题干]", FrontTitle);
                    // The stem and items go in before the answer and flag tokens are handled.
                    StrBuilder = StrBuilder.Replace("[试题]", t3);

                    if (bExam)
                    {//2010-09-07修改：在考试状态下防止作弊 
                        // Exam mode removes the group answer link and span.
                        StrBuilder = StrBuilder.Replace("[显示答案URL]", "");
                        StrBuilder = StrBuilder.Replace("[显示答案]", "");
                    }
                    else
                    {
                        StrBuilder = StrBuilder.Replace("[显示答案URL]", "显示答案");
                        // Practice mode shows all item answers of the case in one line.
                        StrBuilder = StrBuilder.Replace("[显示答案]", "&nbsp;&nbsp;&nbsp;&nbsp;正确答案:" + strShow);
                    }
                    // [AllTestid] here takes the last item's flag, or the group flag when the case
                    // has no items.
                    StrBuilder = StrBuilder.Replace("[AllTestid]", AllTestFlag);
                    if (bExam)
                    {//2010-09-07修改：在考试状态下防止作弊 
                        StrBuilder = StrBuilder.Replace("[显示解题思路URL]", "");
                        StrBuilder = StrBuilder.Replace("[显示解题思路]", "");
                    }
                    else
                    {
                        bool bDispayExplain = false;
                        // One hint per case, looked up only when Eplid is above 0; only the first
                        // Explain row's text is written.
                        if (Convert.ToInt32(Eplid) > 0)
                        {
                            t4 = "select Imgid,Explain from Explain WHERE Eplid={0}";
                            t4 = string.Format(t4, Eplid);
                            // dt4 is reused for the Explain rows.
                            dt4 = DbHelper.CreateDataTable(t4, TKID);
                            foreach (DataRow dr4 in dt4.Rows)
                            {
                                string strSnipExplain = ExamHelper.Text2Html(dr4["Explain"].ToString());
                                Imgid = Convert.ToInt32(dr4["Imgid"].ToString());
                                if (Imgid > 0)
                                {
                                    SetImage(ref strSnipExplain, Imgid, TKID, ImgDir);
                                }
                                StrBuilder = StrBuilder.Replace("[显示解题思路URL]", "&nbsp;&nbsp;&nbsp;&nbsp;解题思路");
                                StrBuilder = StrBuilder.Replace("[显示解题思路]", "<br>&nbsp;&nbsp;&nbsp;&nbsp;" + strSnipExplain);
                                bDispayExplain = true;
                            }
                        }
                        // Removes the hint tokens when no explanation was written.
                        if (!bDispayExplain)
                        {//2010-09-03 修改 如果没有属于模版中本试题的解释,去除模版变量
                            StrBuilder = StrBuilder.Replace("[显示解题思路URL]", "");
                            StrBuilder = StrBuilder.Replace("[显示解题思路]", "");
                        }
                    }

                    TableRow bl = new TableRow();
                    TableCell zl = new TableCell();
                    zl.Text = StrBuilder;
                    zl.VerticalAlign = VerticalAlign.Middle;
                    // Case cells are 800 pixels wide.
                    zl.Width = Unit.Pixel(800);//2010-09-03 修改 
                    bl.Cells.Add(zl);
                    t.Rows.Add(bl);
                }
            }

            return t;
         }


        /// <summary>
        /// Returns every Explain row for Eplid, each passed through Text2Html and image expansion,
        /// joined with &lt;br /&gt;. Eplid 0 or less, or no rows, gives an empty string, which
        /// callers test before adding the hint line.
        /// </summary>
        static public string GetOneExplain(int Eplid, int TKID, string ImgDir)
        {
            string strSnipExplain = "";
            if (Eplid > 0)
            {
                string t4 = "select Imgid,Explain from Explain WHERE Eplid={0}";
                t4 = string.Format(t4, Eplid);
                DataTable dt4 = DbHelper.CreateDataTable(t4, TKID);
                foreach (DataRow dr4 in dt4.Rows)
                {
                    string strExplain = ExamHelper.Text2Html(dr4["Explain"].ToString());
                    // A null or empty Imgid in the Explain row throws in Convert.ToInt32.
                    int Imgid = Convert.ToInt32(dr4["Imgid"].ToString());
                    if (Imgid > 0)
                    {
                        SetImage(ref strExplain, Imgid, TKID, ImgDir);
                    }
                    // The first row is taken as is and later rows are appended after a line break,
                    // so two rows 'x' and 'y' give x<br />y.
                    if (strSnipExplain == "")
                    {
                        strSnipExplain = strExplain;
                    }
                    else
                    {
                        strSnipExplain = strSnipExplain + "<br />" + strExplain;
                    }
                }
            }
            return strSnipExplain;
        }

        /// <summary>
        /// Splits one short-answer question into refTest, the bold stem, and refAnswer, and fetches
        /// no hint. Throws when the AllTestid has no JDTEST row.
        /// </summary>
        static public void GetOneJDTest(int AllTestid, int TKID, ref string refTest, ref string refAnswer)
        {
            // The query names the column Maintitle while the code reads MainTitle; DataRow lookup
            // falls back to a case-insensitive match, so both refer to the same column.
            string mySQL = "SELECT A.Maintitle,A.Answer,B.Imgid,B.Eplid FROM JDTEST A,AllTest B WHERE A.JDTestID=B.TableID AND B.TableName='JDTEST' AND AllTestid={0}";
            mySQL = string.Format(mySQL, AllTestid);
            DataTable dt = DbHelper.CreateDataTable(mySQL, TKID);
            // Only the first row is used; no row means an exception with the table names in the
            // message.
            if (dt.Rows.Count > 0)
            {
                string MainTitle, Answer;
                DataRow dr = dt.Rows[0];
                MainTitle = ExamHelper.Text2Html(dr["MainTitle"].ToString());
                Answer = ExamHelper.Text2Html(dr["Answer"].ToString());
                // GetImgDir is called only after the question was found, so a missing question
                // throws before the TK lookup.
                string ImgDir = GetImgDir(TKID);//分类应用的文件夹
                int Imgid = Convert.ToInt32(dr["Imgid"].ToString());
                // The stem and the answer share the question's Imgid.
                if (Imgid > 0)
                {
                    SetImage(ref MainTitle, Imgid, TKID, ImgDir); 
                    SetImage(ref Answer, Imgid, TKID, ImgDir);
                }

                // Only the stem is wrapped in <b>; the answer is returned after Text2Html and
                // image expansion.
                refTest = "<b>" + MainTitle + "</b>";
                refAnswer = Answer;
            }
            else
            {
                throw (new Exception(string.Format("表AllTest中AllTestid={0}的试题无法找到，请检查表：AllTest、JDTEST！", AllTestid)));
            }
        }
        /// <summary>
        /// Builds one review block: the bold stem, a blank line, the 答案 line and, when there is
        /// one, the hint. For stem 'Q', answer 'R' and no hint it returns
        /// &lt;b&gt;Q&lt;/b&gt;&lt;br /&gt;&lt;br /&gt;答案：R&lt;br /&gt;.
        /// </summary>
        static public string GetOneJDTest(int AllTestid, int TKID)
        {
            string mySQL = "SELECT A.Maintitle,A.Answer,B.Imgid,B.Eplid FROM JDTEST A,AllTest B WHERE A.JDTestID=B.TableID AND B.TableName='JDTEST' AND AllTestid={0}";
            mySQL = string.Format(mySQL, AllTestid);
            DataTable dt = DbHelper.CreateDataTable(mySQL, TKID);
            if (dt.Rows.Count > 0)
            {
                string MainTitle, Answer;
                DataRow dr = dt.Rows[0];
                MainTitle = ExamHelper.Text2Html(dr["MainTitle"].ToString());
                Answer = ExamHelper.Text2Html(dr["Answer"].ToString());

                string ImgDir = GetImgDir(TKID);//分类应用的文件夹
                int Imgid = Convert.ToInt32(dr["Imgid"].ToString());
                if (Imgid > 0)
                {
                    SetImage(ref MainTitle, Imgid, TKID, ImgDir); 
                    SetImage(ref Answer, Imgid, TKID, ImgDir);
                }
                // int.Parse throws if Eplid is empty; 0 is passed on and gives no hint.
                int Eplid = int.Parse(dr["Eplid"].ToString());
                string strSnipExplain = GetOneExplain(Eplid, TKID, ImgDir);

                string content = "";
                // An empty stem is left out, but the blank line and the answer line are always
                // written.
                if (MainTitle != "")
                {
                    content = content + "<b>" + MainTitle + "</b><br />";
                }

                content = content + "<br />";
                content = content + "答案：" + Answer + "<br />";
                if (strSnipExplain != "")
                {
                    content = content + "解题思路：" + strSnipExplain;
                }
                return content;
            }
            else
            {
                throw (new Exception(string.Format("表AllTest中AllTestid={0}的试题无法找到，请检查表：AllTest、JDTEST！", AllTestid)));
            }

        }
        /// <summary>
        /// Same split as the short-answer version, for fill-in questions; refAnswer gets the answer
        /// after Text2Html and image expansion.
        /// </summary>
        static public void GetOneTKTest(int AllTestid, int TKID, ref string refTest, ref string refAnswer)
        {

            string mySQL = "SELECT A.Maintitle,A.Answer,B.Imgid,B.Eplid FROM TKTEST A,AllTest B WHERE A.TKTestID=B.TableID AND B.TableName='TKTEST' AND AllTestid={0}";
            mySQL = string.Format(mySQL, AllTestid);
            DataTable dt = DbHelper.CreateDataTable(mySQL, TKID);
            // Throws when the AllTestid has no TKTEST row.
            if (dt.Rows.Count > 0)
            {
                string MainTitle, Answer;
                DataRow dr = dt.Rows[0];
                MainTitle = ExamHelper.Text2Html(dr["MainTitle"].ToString());
                Answer = ExamHelper.Text2Html(dr["Answer"].ToString());
                string ImgDir = GetImgDir(TKID);//分类应用的文件夹
                int Imgid = Convert.ToInt32(dr["Imgid"].ToString());
                if (Imgid > 0)
                {
                    SetImage(ref MainTitle, Imgid, TKID, ImgDir); 
                    SetImage(ref Answer, Imgid, TKID, ImgDir);
                }
                
                // The stem is returned in bold, with no number prefix.
                refTest = "<b>" + MainTitle + "</b>";
                refAnswer = Answer;
            }
            else
            {
                throw (new Exception(string.Format("表AllTest中AllTestid={0}的试题无法找到，请检查表：AllTest、TKTEST！", AllTestid)));
            }        
        }
        /// <summary>
        /// Review block for one fill-in question, in the same layout as GetOneJDTest.
        /// </summary>
        static public string GetOneTKTest(int AllTestid, int TKID)
        {
            string mySQL = "SELECT A.Maintitle,A.Answer,B.Imgid,B.Eplid FROM TKTEST A,AllTest B WHERE A.TKTestID=B.TableID AND B.TableName='TKTEST' AND AllTestid={0}";
            mySQL = string.Format(mySQL, AllTestid);
            DataTable dt = DbHelper.CreateDataTable(mySQL, TKID);
            if (dt.Rows.Count > 0)
            {
                string MainTitle, Answer;
                DataRow dr = dt.Rows[0];
                MainTitle = ExamHelper.Text2Html(dr["MainTitle"].ToString());
                Answer = ExamHelper.Text2Html(dr["Answer"].ToString());
                string ImgDir = GetImgDir(TKID);//分类应用的文件夹
                int Imgid = Convert.ToInt32(dr["Imgid"].ToString());
                if (Imgid > 0)
                {
                    SetImage(ref MainTitle, Imgid, TKID, ImgDir); 
                    SetImage(ref Answer, Imgid, TKID, ImgDir);
                }
                // int.Parse throws on an empty Eplid.
                int Eplid = int.Parse(dr["Eplid"].ToString());
                string strSnipExplain = GetOneExplain(Eplid, TKID, ImgDir);

                string content = "";
                if (MainTitle != "")
                {
                    content = content + "<b>" + MainTitle + "</b><br />";
                }

                content = content + "<br />";
                content = content + "答案：" + Answer + "<br />";
                if (strSnipExplain != "")
                {
                    content = content + "解题思路：" + strSnipExplain;
                }
                // The hint line is written only when GetOneExplain returned text.
                return content;
            }
            else
            {
                throw (new Exception(string.Format("表AllTest中AllTestid={0}的试题无法找到，请检查表：AllTest、TKTEST！", AllTestid)));
            }        
        }
        /// <summary>
        /// refTest gets the bold stem and both options, one per line; refAnswer gets the raw stored
        /// answer.
        /// </summary>
        static public void GetOnePDTest(int AllTestid, int TKID, ref string refTest, ref string refAnswer)
        {

            string mySQL = "SELECT A.Maintitle,"
                + "A.A,A.B,"
                + "A.Answer,B.Imgid,B.Eplid "
                + "FROM PDTEST A,AllTest B WHERE A.PDTestID=B.TableID AND B.TableName='PDTEST' AND AllTestid={0}";
            mySQL = string.Format(mySQL, AllTestid);
            DataTable dt = DbHelper.CreateDataTable(mySQL, TKID);
            // Throws when the AllTestid has no PDTEST row.
            if (dt.Rows.Count > 0)
            {
                string MainTitle, A, B, Answer;
                DataRow dr = dt.Rows[0];

                MainTitle = ExamHelper.Text2Html(dr["MainTitle"].ToString());
                A = ExamHelper.Text2Html(dr["A"].ToString());
                B = ExamHelper.Text2Html(dr["B"].ToString());
                // The answer is not passed through Text2Html here, unlike the stem and options.
                Answer = dr["Answer"].ToString();
                string ImgDir = GetImgDir(TKID);//分类应用的文件夹
                int Imgid = Convert.ToInt32(dr["Imgid"].ToString());
                // The stem and both options share the question's Imgid.
                if (Imgid > 0)
                {
                    SetImage(ref MainTitle, Imgid, TKID, ImgDir); 
                    SetImage(ref A, Imgid, TKID, ImgDir);
                    SetImage(ref B, Imgid, TKID, ImgDir);
                }

                string content = "";
                if (MainTitle != "")
                {
                    content = content + "<b>" + MainTitle + "</b><br />";
                }
                // Only non-empty options are listed, each as letter, full-width dot and text.
                if (A != "")
                {
                    content = content + "A．" + A + "<br />";
                }
                if (B != "")
                {
                    content = content + "B．" + B + "<br />";
                }
                refTest = content;
                refAnswer = Answer;
            }
            else
            {
                throw (new Exception(string.Format("表AllTest中AllTestid={0}的试题无法找到，请检查表：AllTest、PDTEST！", AllTestid)));
            }
        }
        /// <summary>
        /// Review block for one true/false question: stem, options, blank line, answer line and
        /// optional hint.
        /// </summary>
        static public string GetOnePDTest(int AllTestid, int TKID)
        {
            string mySQL = "SELECT A.Maintitle,"
                + "A.A,A.B,"
                + "A.Answer,B.Imgid,B.Eplid "
                + "FROM PDTEST A,AllTest B WHERE A.PDTestID=B.TableID AND B.TableName='PDTEST' AND AllTestid={0}";
            mySQL = string.Format(mySQL, AllTestid);
            DataTable dt = DbHelper.CreateDataTable(mySQL, TKID);
            if (dt.Rows.Count > 0)
            {
                string MainTitle, A, B, Answer;
                DataRow dr = dt.Rows[0];

                MainTitle = ExamHelper.Text2Html(dr["MainTitle"].ToString());
                A = ExamHelper.Text2Html(dr["A"].ToString());
                B = ExamHelper.Text2Html(dr["B"].ToString());
                Answer = dr["Answer"].ToString();

                string ImgDir = GetImgDir(TKID);//分类应用的文件夹
                int Imgid = Convert.ToInt32(dr["Imgid"].ToString());
                if (Imgid > 0)
                {
                    SetImage(ref MainTitle, Imgid, TKID, ImgDir); 
                    SetImage(ref A, Imgid, TKID, ImgDir);
                    SetImage(ref B, Imgid, TKID, ImgDir);
                }

                // int.Parse throws on an empty Eplid.
                int Eplid = int.Parse(dr["Eplid"].ToString());
                string strSnipExplain = GetOneExplain(Eplid, TKID, ImgDir);

                string content = "";
                if (MainTitle != "")
                {
                    content = content + "<b>" + MainTitle + "</b><br />";
                }
                if (A != "")
                {
                    content = content + "A．" + A + "<br />";
                }
                if (B != "")
                {
                    content = content + "B．" + B + "<br />";
                }
                // The blank line separates the options from the answer.
                content = content + "<br />";
                content = content + "答案：" + Answer + "<br />";
                if (strSnipExplain != "")
                {
                    content = content + "解题思路：" + strSnipExplain;
                }
                return content;
            }
            else
            {
                throw (new Exception(string.Format("表AllTest中AllTestid={0}的试题无法找到，请检查表：AllTest、PDTEST！", AllTestid)));
            }
        }
        /// <summary>
        /// StyleType must be exactly 'ATEST' or 'XTEST'; the switch is case-sensitive, and anything
        /// else throws before any query runs. refTest gets the stem and the non-empty options, and
        /// refAnswer the raw answer.
        /// </summary>
        static public void GetOneAXTest(int AllTestid, int TKID , string StyleType, ref string refTest, ref string refAnswer)
        {

            string mySQL;
            switch (StyleType)
            {
                case "ATEST":
                    mySQL = "SELECT A.Maintitle, A.A, A.B, A.C, A.D, A.E, A.F, A.Answer,B.Imgid,B.Eplid "
                        + "FROM ATEST A,AllTest B WHERE A.ATestID=B.TableID AND B.TableName='ATEST' AND AllTestid={0}";
                    break;
                case "XTEST":
                    mySQL = "SELECT A.Maintitle, A.A, A.B, A.C, A.D, A.E, A.F, A.Answer,B.Imgid,B.Eplid "
                        + "FROM XTEST A,AllTest B WHERE A.XTestID=B.TableID AND B.TableName='XTEST' AND AllTestid={0}";
                    break;
                default:
                    throw(new Exception(string.Format("没有题型类型={0}的处理方法", StyleType))); 
            }
            // AllTestid is an int, formatted into whichever query the switch chose.
            mySQL = string.Format(mySQL, AllTestid);

            DataTable dt = DbHelper.CreateDataTable(mySQL, TKID);
            // Throws with both the AllTestid and the StyleType in the message when no row matches.
            if (dt.Rows.Count > 0)
            {
                string MainTitle, A, B, C, D, E, F, Answer;
                DataRow dr = dt.Rows[0];
                MainTitle = ExamHelper.Text2Html(dr["MainTitle"].ToString());
                A = ExamHelper.Text2Html(dr["A"].ToString());
                B = ExamHelper.Text2Html(dr["B"].ToString());
                C = ExamHelper.Text2Html(dr["C"].ToString());
                D = ExamHelper.Text2Html(dr["D"].ToString());
                E = ExamHelper.Text2Html(dr["E"].ToString());
                F = ExamHelper.Text2Html(dr["F"].ToString());
                // The answer stays raw, for example a letter string as stored.
                Answer = dr["Answer"].ToString();

                string ImgDir = GetImgDir(TKID);//分类应用的文件夹
                int Imgid = Convert.ToInt32(dr["Imgid"].ToString());
                // The stem and all six options share the question's Imgid.
                if (Imgid > 0)
                {
                    SetImage(ref MainTitle, Imgid, TKID, ImgDir);
                    SetImage(ref A, Imgid, TKID, ImgDir);
                    SetImage(ref B, Imgid, TKID, ImgDir);
                    SetImage(ref C, Imgid, TKID, ImgDir);
                    SetImage(ref D, Imgid, TKID, ImgDir);
                    SetImage(ref E, Imgid, TKID, ImgDir);
                    SetImage(ref F, Imgid, TKID, ImgDir);
                }

                string content = "";
                if (MainTitle != "")
                {
                    content = content + "<b>" + MainTitle + "</b><br />";
                }
                // Options are listed in order A to F, skipping empty ones, each on its own line.
                if (A != "")
                {
                    content = content + "A．" + A + "<br />";
                }
                if (B != "")
                {
                    content = content + "B．" + B + "<br />";
                }
                if (C != "")
                {
                    content = content + "C．" + C + "<br />";
                }
                if (D != "")
                {
                    content = content + "D．" + D + "<br />";
                }
                if (E != "")
                {
                    content = content + "E．" + E + "<br />";
                }
                if (F != "")
                {
                    content = content + "F．" + F + "<br />";
                }
                refTest = content;
                refAnswer = Answer;
            }
            else
            {
                throw (new Exception(string.Format("表AllTest中AllTestid={0}，题型={1}的试题无法找到，请检查表：AllTest、ATEST或XTEST！", AllTestid, StyleType)));
            }
        }
        /// <summary>
        /// Review block for one single- or multiple-choice question: stem, options, blank line, 答案
        /// line and optional hint. The StyleType rule is the same as in the ref overload.
        /// </summary>
        static public string GetOneAXTest(int AllTestid, int TKID , string StyleType)
        {
            string mySQL;
            switch (StyleType)
            {
                case "ATEST":
                    mySQL = "SELECT A.Maintitle, A.A, A.B, A.C, A.D, A.E, A.F, A.Answer,B.Imgid,B.Eplid "
                        + "FROM ATEST A,AllTest B WHERE A.ATestID=B.TableID AND B.TableName='ATEST' AND AllTestid={0}";
                    break;
                case "XTEST":
                    mySQL = "SELECT A.Maintitle, A.A, A.B, A.C, A.D, A.E, A.F, A.Answer,B.Imgid,B.Eplid "
                        + "FROM XTEST A,AllTest B WHERE A.XTestID=B.TableID AND B.TableName='XTEST' AND AllTestid={0}";
                    break;
                default:
                    throw(new Exception(string.Format("没有题型类型={0}的处理方法", StyleType))); 
            }
            mySQL = string.Format(mySQL, AllTestid);

            DataTable dt = DbHelper.CreateDataTable(mySQL, TKID);
            if (dt.Rows.Count > 0)
            {
                string MainTitle, A, B, C, D, E, F, Answer;
                DataRow dr = dt.Rows[0];
                MainTitle = ExamHelper.Text2Html(dr["MainTitle"].ToString());
                A = ExamHelper.Text2Html(dr["A"].ToString());
                B = ExamHelper.Text2Html(dr["B"].ToString());
                C = ExamHelper.Text2Html(dr["C"].ToString());
                D = ExamHelper.Text2Html(dr["D"].ToString());
                E = ExamHelper.Text2Html(dr["E"].ToString());
                F = ExamHelper.Text2Html(dr["F"].ToString());
                Answer = dr["Answer"].ToString();
                string ImgDir = GetImgDir(TKID);//分类应用的文件夹
                int Imgid = Convert.ToInt32(dr["Imgid"].ToString());
                if (Imgid > 0)
                {
                    SetImage(ref MainTitle, Imgid, TKID, ImgDir);
                    SetImage(ref A, Imgid, TKID, ImgDir);
                    SetImage(ref B, Imgid, TKID, ImgDir);
                    SetImage(ref C, Imgid, TKID, ImgDir);
                    SetImage(ref D, Imgid, TKID, ImgDir);
                    SetImage(ref E, Imgid, TKID, ImgDir);
                    SetImage(ref F, Imgid, TKID, ImgDir);
                }
                // int.Parse throws on an empty Eplid; 0 gives no hint.
                int Eplid = int.Parse(dr["Eplid"].ToString());
                string strSnipExplain = GetOneExplain(Eplid, TKID, ImgDir);

                string content = "";
                if (MainTitle != "")
                {
                    content = content + "<b>" + MainTitle + "</b><br />";
                }
                if (A != "")
                {
                    content = content + "A．" + A + "<br />";
                }
                if (B != "")
                {
                    content = content + "B．" + B + "<br />";
                }
                if (C != "")
                {
                    content = content + "C．" + C + "<br />";
                }
                if (D != "")
                {
                    content = content + "D．" + D + "<br />";
                }
                if (E != "")
                {
                    content = content + "E．" + E + "<br />";
                }
                if (F != "")
                {
                    content = content + "F．" + F + "<br />";
                }
                // A blank line separates the options from the answer.
                content = content + "<br />";
                content = content + "答案：" + Answer + "<br />";
                if (strSnipExplain != "")
                {
                    content = content + "解题思路：" + strSnipExplain;
                }
                return content;
            }
            else
            {
                throw (new Exception(string.Format("表AllTest中AllTestid={0}，题型={1}的试题无法找到，请检查表：AllTest、ATEST或XTEST！", AllTestid, StyleType)));
            }
        }
        /// <summary>
        /// Fixes StyleType to 'ATEST' for the ref overload.
        /// </summary>
        static public void GetOneATest(int AllTestid, int TKID, ref string refTest, ref string refAnswer)
        {
            GetOneAXTest(AllTestid, TKID , "ATEST",ref refTest, ref refAnswer);
        }        
        /// <summary>
        /// Fixes StyleType to 'ATEST' for the review-block overload.
        /// </summary>
        static public string GetOneATest(int AllTestid, int TKID)
        {
            return GetOneAXTest(AllTestid, TKID , "ATEST");
        }
        /// <summary>
        /// Fixes StyleType to 'XTEST' for the ref overload.
        /// </summary>
        static public void GetOneXTest(int AllTestid, int TKID, ref string refTest, ref string refAnswer)
        {
            GetOneAXTest(AllTestid, TKID , "XTEST",ref refTest, ref refAnswer);
        }        
        /// <summary>
        /// Fixes StyleType to 'XTEST' for the review-block overload.
        /// </summary>
        static public string GetOneXTest(int AllTestid, int TKID)
        {
            return GetOneAXTest(AllTestid, TKID , "XTEST");
        }

        /// <summary>
        /// Builds one shared-option group as text. refTest gets the range heading, shared stem,
        /// options and item lines, and refAnswer the item answers joined with no separator, so
        /// answers A, C and B give ACB. Throws when the AllTestid has no BTEST row.
        /// </summary>
        static public void GetOneBTest(int AllTestid, int TKID, ref string refTest, ref string refAnswer)
        {
            string mySQL = "SELECT A.BTestid,A.Maintitle, A.A, A.B, A.C, A.D, A.E, A.F, B.Imgid,B.Eplid "
                + "FROM BTEST A,AllTest B WHERE A.BTestID=B.TableID AND B.TableName='BTEST' AND AllTestid={0}";
            mySQL = string.Format(mySQL, AllTestid);

            DataTable dt = DbHelper.CreateDataTable(mySQL, TKID);
            if (dt.Rows.Count > 0)
            {
                string MainTitle, A, B, C, D, E, F;
                DataRow dr = dt.Rows[0];
                MainTitle = ExamHelper.Text2Html(dr["MainTitle"].ToString());
                A = ExamHelper.Text2Html(dr["A"].ToString());
                B = ExamHelper.Text2Html(dr["B"].ToString());
                C = ExamHelper.Text2Html(dr["C"].ToString());
                D = ExamHelper.Text2Html(dr["D"].ToString());
                E = ExamHelper.Text2Html(dr["E"].ToString());
                F = ExamHelper.Text2Html(dr["F"].ToString());
                string ImgDir = GetImgDir(TKID);//分类应用的文件夹
                int Imgid = Convert.ToInt32(dr["Imgid"].ToString());
                // The group Imgid is applied to the stem and options here and to every item line
                // below.
                if (Imgid > 0)
                {
                    SetImage(ref MainTitle, Imgid, TKID, ImgDir);
                    SetImage(ref A, Imgid, TKID, ImgDir);
                    SetImage(ref B, Imgid, TKID, ImgDir);
                    SetImage(ref C, Imgid, TKID, ImgDir);
                    SetImage(ref D, Imgid, TKID, ImgDir);
                    SetImage(ref E, Imgid, TKID, ImgDir);
                    SetImage(ref F, Imgid, TKID, ImgDir);
                }
                // BTestid selects the group's items.
                int iMyBTestid = int.Parse(dr["BTestid"].ToString());
                // Items are read in ItemOrder order, so the answer string follows the same order
                // as the item lines.
                string sSubSQL = "SELECT BTitle, ItemOrder, Answer, Imgid FROM BTestItem WHERE BTestID={0} ORDER BY ItemOrder";
                sSubSQL = string.Format(sSubSQL, iMyBTestid);
                string strAnswers = "";
                string strTests = "";
                // iFirst stays 1 and num counts items, so the heading always starts at 1: three
                // items give （1～3题共用备选答案）, and no items give 1～0.
                int iFirst = 1;
                int num = 1;
                DataTable sub = DbHelper.CreateDataTable(sSubSQL, TKID);
                foreach (DataRow subdr in sub.Rows)
                {
                    string MyAnswer = subdr["Answer"].ToString();
                    string MyTest = ExamHelper.Text2Html(subdr["Btitle"].ToString());
                    

                    // Group image first, then the item's own; tags turned into img elements by the
                    // first call are not matched again.
                    if (Imgid > 0)
                    {
                        SetImage(ref MyTest, Imgid, TKID, ImgDir);
                    }
                    int iMytest = Convert.ToInt32(subdr["Imgid"].ToString());
                    if (iMytest > 0)
                    {
                        SetImage(ref MyTest, iMytest, TKID, ImgDir);
                    }
                    // Answers are joined directly, with no number or separator.
                    strAnswers = strAnswers + MyAnswer;

                    // Each item line is numbered with the group's AllTestid.
                    MyTest = AllTestid.ToString() + "．" + MyTest;

                    // Item lines are joined with <br />, the first without a leading break.
                    if (strTests == "")
                    {
                        strTests = MyTest;
                    }
                    else
                    {
                        strTests = strTests + "<br />" + MyTest;
                    }
                    num++;
                }

                string Number = string.Format("（{0}～{1}题共用备选答案）<br />", iFirst, num - 1);

                // The content starts with the heading and a blank line, then the bold stem, the
                // options and the items.
                string content = Number + "<br />";
                if (MainTitle != "")
                {
                    content = content + "<b>" + MainTitle + "</b><br />";
                }
                if (A != "")
                {
                    content = content + "A．" + A + "<br />";
                }
                if (B != "")
                {
                    content = content + "B．" + B + "<br />";
                }
                if (C != "")
                {
                    content = content + "C．" + C + "<br />";
                }
                if (D != "")
                {
                    content = content + "D．" + D + "<br />";
                }
                if (E != "")
                {
                    content = content + "E．" + E + "<br />";
                }
                if (F != "")
                {
                    content = content + "F．" + F + "<br />";
                }
                if (strTests != "")
                {
                    content = content + strTests + "<br />";
                }
                refTest = content;
                refAnswer = strAnswers;
            }
            else
            {
                throw (new Exception(string.Format("表AllTest中AllTestid={0}的试题无法找到，请检查表：AllTest、BTEST！", AllTestid)));
            }        
        }
        /// <summary>
        /// Review block for one shared-option group: heading, stem, options, items, blank line, 答案
        /// line and optional hint.
        /// </summary>
        static public string GetOneBTest(int AllTestid, int TKID)
        {
            string mySQL = "SELECT A.BTestid,A.Maintitle, A.A, A.B, A.C, A.D, A.E, A.F, B.Imgid,B.Eplid "
                + "FROM BTEST A,AllTest B WHERE A.BTestID=B.TableID AND B.TableName='BTEST' AND AllTestid={0}";
            mySQL = string.Format(mySQL, AllTestid);

            DataTable dt = DbHelper.CreateDataTable(mySQL, TKID);
            if (dt.Rows.Count > 0)
            {
                string MainTitle, A, B, C, D, E, F;
                DataRow dr = dt.Rows[0];
                MainTitle = ExamHelper.Text2Html(dr["MainTitle"].ToString());
                A = ExamHelper.Text2Html(dr["A"].ToString());
                B = ExamHelper.Text2Html(dr["B"].ToString());
                C = ExamHelper.Text2Html(dr["C"].ToString());
                D = ExamHelper.Text2Html(dr["D"].ToString());
                E = ExamHelper.Text2Html(dr["E"].ToString());
                F = ExamHelper.Text2Html(dr["F"].ToString());
                string ImgDir = GetImgDir(TKID);//分类应用的文件夹
                int Imgid = Convert.ToInt32(dr["Imgid"].ToString());
                if (Imgid > 0)
                {
                    SetImage(ref MainTitle, Imgid, TKID, ImgDir);
                    SetImage(ref A, Imgid, TKID, ImgDir);
                    SetImage(ref B, Imgid, TKID, ImgDir);
                    SetImage(ref C, Imgid, TKID, ImgDir);
                    SetImage(ref D, Imgid, TKID, ImgDir);
                    SetImage(ref E, Imgid, TKID, ImgDir);
                    SetImage(ref F, Imgid, TKID, ImgDir);
                }

                // One hint for the whole group; int.Parse throws on an empty Eplid.
                int Eplid = int.Parse(dr["Eplid"].ToString());
                string strSnipExplain = GetOneExplain(Eplid, TKID, ImgDir);
                int iMyBTestid = int.Parse(dr["BTestid"].ToString());
                string sSubSQL = "SELECT BTitle, ItemOrder, Answer, Imgid FROM BTestItem WHERE BTestID={0} ORDER BY ItemOrder";
                sSubSQL = string.Format(sSubSQL, iMyBTestid);
                string strAnswers = "";
                string strTests = "";
                int iFirst = 1;
                int num = 1;
                DataTable sub = DbHelper.CreateDataTable(sSubSQL, TKID);
                foreach (DataRow subdr in sub.Rows)
                {
                    string MyAnswer = subdr["Answer"].ToString();
                    string MyTest = ExamHelper.Text2Html(subdr["Btitle"].ToString());
                    
                    // The group image is applied to each item line, then the item's own image.
                    if (Imgid > 0)
                    {
                        SetImage(ref MyTest, Imgid, TKID, ImgDir);
                    }
                    int iMytest = Convert.ToInt32(subdr["Imgid"].ToString());
                    if (iMytest > 0)
                    {
                        SetImage(ref MyTest, iMytest, TKID, ImgDir);
                    }
                    // Here each answer is written as 'AllTestid．Answer；', for example 20．A；20．C；
                    // for two items.
                    strAnswers = strAnswers + AllTestid.ToString() + "．" + MyAnswer + "；";

                    MyTest = AllTestid.ToString() + "．" + MyTest;
                    
                    if (strTests == "")
                    {
                        strTests = MyTest;
                    }
                    else
                    {
                        strTests = strTests + "<br />" + MyTest;
                    }
                    num++;
                }

                if (strAnswers.Length > 0)
                {
                    // Drops the final full-width semicolon, leaving 20．A；20．C.
                    strAnswers = strAnswers.Remove(strAnswers.Length - "；".Length, "；".Length);
                }

                // The heading starts at 1 and counts this group's items only.
                string Number = string.Format("（{0}～{1}题共用备选答案）<br />", iFirst, num - 1);
                
                string content = Number + "<br />";
                if (MainTitle != "")
                {
                    content = content + "<b>" + MainTitle + "</b><br />";
                }
                if (A != "")
                {
                    content = content + "A．" + A + "<br />";
                }
                if (B != "")
                {
                    content = content + "B．" + B + "<br />";
                }
                if (C != "")
                {
                    content = content + "C．" + C + "<br />";
                }
                if (D != "")
                {
                    content = content + "D．" + D + "<br />";
                }
                if (E != "")
                {
                    content = content + "E．" + E + "<br />";
                }
                if (F != "")
                {
                    content = content + "F．" + F + "<br />";
                }
                if (strTests != "")
                {
                    content = content + strTests + "<br />";
                }

                content = content + "<br />";
                // The 答案 line lists the numbered answers built above.
                content = content + "答案：" + strAnswers + "<br />";
                if (strSnipExplain != "")
                {
                    content = content + "解题思路：" + strSnipExplain;
                }
                return content;
            }
            else
            {
                throw (new Exception(string.Format("表AllTest中AllTestid={0}的试题无法找到，请检查表：AllTest、BTEST！", AllTestid)));
            }        
        }
        /// <summary>
        /// Builds one case group as text. refTest gets the range heading, the bold shared stem and
        /// every item with its options, and refAnswer the item answers joined with no separator,
        /// for example BDA. Throws when the AllTestid has no A3TEST row.
        /// </summary>
        static public void GetOneA3Test(int AllTestid, int TKID, ref string refTest, ref string refAnswer)
        {
            string mySQL = "SELECT A.A3Testid,A.FrontTitle, B.Imgid,B.Eplid "
                + "FROM A3TEST A,AllTest B WHERE A.A3TestID=B.TableID AND B.TableName='A3TEST' AND AllTestid={0}";
            mySQL = string.Format(mySQL, AllTestid);

            DataTable dt = DbHelper.CreateDataTable(mySQL, TKID);
            if (dt.Rows.Count > 0)
            {
                DataRow dr = dt.Rows[0];
                string FrontTitle = ExamHelper.Text2Html(dr["FrontTitle"].ToString());

                string ImgDir = GetImgDir(TKID);//分类应用的文件夹

                string MainTitle, A, B, C, D, E, F;
                // A3Testid selects the case's items.
                int iMyBTestid = int.Parse(dr["A3Testid"].ToString());
                // Items are read in ItemOrder order.
                string sSubSQL = "SELECT MainTitle, ItemOrder, A, B, C, D, E, F, Answer, Imgid, EplID FROM A3TestItem WHERE A3TestID={0} ORDER BY ItemOrder";
                sSubSQL = string.Format(sSubSQL, iMyBTestid);
                string strAnswers = "";
                string strTests = "";
                int iFirst = 1;
                int num = 1;
                DataTable sub = DbHelper.CreateDataTable(sSubSQL, TKID);
                foreach (DataRow subdr in sub.Rows)
                {
                    A = ExamHelper.Text2Html(subdr["A"].ToString());
                    B = ExamHelper.Text2Html(subdr["B"].ToString());
                    C = ExamHelper.Text2Html(subdr["C"].ToString());
                    D = ExamHelper.Text2Html(subdr["D"].ToString());
                    E = ExamHelper.Text2Html(subdr["E"].ToString());
                    F = ExamHelper.Text2Html(subdr["F"].ToString());
                    string Answer = subdr["Answer"].ToString();
                    MainTitle  = ExamHelper.Text2Html(subdr["MainTitle"].ToString());

                    // The case's image id comes from the outer row dr and is applied to every
                    // item's stem and options.
                    int Imgid = Convert.ToInt32(dr["Imgid"].ToString());
                    if (Imgid > 0)
                    {
                        SetImage(ref MainTitle, Imgid, TKID, ImgDir);
                        SetImage(ref A, Imgid, TKID, ImgDir);
                        SetImage(ref B, Imgid, TKID, ImgDir);
                        SetImage(ref C, Imgid, TKID, ImgDir);
                        SetImage(ref D, Imgid, TKID, ImgDir);
                        SetImage(ref E, Imgid, TKID, ImgDir);
                        SetImage(ref F, Imgid, TKID, ImgDir);
                    }
                    // The item's own image id is applied after the case's.
                    int iOneImgid = Convert.ToInt32(subdr["Imgid"].ToString());
                    if (iOneImgid > 0)
                    {
                        SetImage(ref MainTitle, iOneImgid, TKID, ImgDir);
                        SetImage(ref A, iOneImgid, TKID, ImgDir);
                        SetImage(ref B, iOneImgid, TKID, ImgDir);
                        SetImage(ref C, iOneImgid, TKID, ImgDir);
                        SetImage(ref D, iOneImgid, TKID, ImgDir);
                        SetImage(ref E, iOneImgid, TKID, ImgDir);
                        SetImage(ref F, iOneImgid, TKID, ImgDir);
                    }
                    // Answers are joined directly, with no number or separator.
                    strAnswers = strAnswers + Answer;

                    // Each item stem is numbered with the case's AllTestid, and its non-empty
                    // options follow one per line.
                    if (MainTitle != "")
                    {
                        strTests = strTests + AllTestid.ToString().Trim() + "．" + MainTitle + "<br />";
                    }
                    if (A != "")
                    {
                        strTests = strTests + "A．" + A + "<br />";
                    }
                    if (B != "")
                    {
                        strTests = strTests + "B．" + B + "<br />";
                    }
                    if (C != "")
                    {
                        strTests = strTests + "C．" + C + "<br />";
                    }
                    if (D != "")
                    {
                        strTests = strTests + "D．" + D + "<br />";
                    }
                    if (E != "")
                    {
                        strTests = strTests + "E．" + E + "<br />";
                    }
                    if (F != "")
                    {
                        strTests = strTests + "F．" + F + "<br />";
                    }

                    num++;
                }

                // The heading starts at 1 and counts this case's items; no items give 1～0.
                string Number = string.Format("（{0}～{1}题共用题干）", iFirst, num - 1);
                
                string content = Number + "<br />";
                if (FrontTitle != "")
                {
                    content = content + "<b>" + FrontTitle + "</b><br />";
                }
                if (strTests != "")
                {
                    content = content + strTests + "<br />";
                }
                // refTest holds the heading, the optional bold case stem and the items.
                refTest = content;
                refAnswer = strAnswers;
            }
            else
            {
                throw (new Exception(string.Format("表AllTest中AllTestid={0}的试题无法找到，请检查表：AllTest、A3TEST！", AllTestid)));
            }
        }
        /// <summary>
        /// Review block for one case group: heading, bold shared stem, each item with its options,
        /// the 答案 line and the optional case-level hint.
        /// </summary>
        static public string GetOneA3Test(int AllTestid, int TKID)
        {
            string mySQL = "SELECT A.A3Testid,A.FrontTitle, B.Imgid,B.Eplid "
                + "FROM A3TEST A,AllTest B WHERE A.A3TestID=B.TableID AND B.TableName='A3TEST' AND AllTestid={0}";
            mySQL = string.Format(mySQL, AllTestid);

            DataTable dt = DbHelper.CreateDataTable(mySQL, TKID);
            if (dt.Rows.Count > 0)
            {
                DataRow dr = dt.Rows[0];
                string FrontTitle = ExamHelper.Text2Html(dr["FrontTitle"].ToString());

                string ImgDir = GetImgDir(TKID);//分类应用的文件夹

                // One hint for the whole case; int.Parse throws on an empty Eplid.
                int Eplid = int.Parse(dr["Eplid"].ToString());
                string strSnipExplain = GetOneExplain(Eplid, TKID, ImgDir);

                string MainTitle, A, B, C, D, E, F;
                int iMyBTestid = int.Parse(dr["A3Testid"].ToString());
                string sSubSQL = "SELECT MainTitle, ItemOrder, A, B, C, D, E, F, Answer, Imgid, EplID FROM A3TestItem WHERE A3TestID={0} ORDER BY ItemOrder";
                sSubSQL = string.Format(sSubSQL, iMyBTestid);
                string strAnswers = "";
                string strTests = "";
                int iFirst = 1;
                int num = 1;
                DataTable sub = DbHelper.CreateDataTable(sSubSQL, TKID);
                foreach (DataRow subdr in sub.Rows)
                {
                    A = ExamHelper.Text2Html(subdr["A"].ToString());
                    B = ExamHelper.Text2Html(subdr["B"].ToString());
                    C = ExamHelper.Text2Html(subdr["C"].ToString());
                    D = ExamHelper.Text2Html(subdr["D"].ToString());
                    E = ExamHelper.Text2Html(subdr["E"].ToString());
                    F = ExamHelper.Text2Html(subdr["F"].ToString());
                    string Answer = subdr["Answer"].ToString();
                    MainTitle  = ExamHelper.Text2Html(subdr["MainTitle"].ToString());

                    // The case image id is read from dr on every pass and applied to each item.
                    int Imgid = Convert.ToInt32(dr["Imgid"].ToString());
                    if (Imgid > 0)
                    {
                        SetImage(ref MainTitle, Imgid, TKID, ImgDir);
                        SetImage(ref A, Imgid, TKID, ImgDir);
                        SetImage(ref B, Imgid, TKID, ImgDir);
                        SetImage(ref C, Imgid, TKID, ImgDir);
                        SetImage(ref D, Imgid, TKID, ImgDir);
                        SetImage(ref E, Imgid, TKID, ImgDir);
                        SetImage(ref F, Imgid, TKID, ImgDir);
                    }
                    int iOneImgid = Convert.ToInt32(subdr["Imgid"].ToString());
                    if (iOneImgid > 0)
                    {
                        SetImage(ref MainTitle, iOneImgid, TKID, ImgDir);
                        SetImage(ref A, iOneImgid, TKID, ImgDir);
                        SetImage(ref B, iOneImgid, TKID, ImgDir);
                        SetImage(ref C, iOneImgid, TKID, ImgDir);
                        SetImage(ref D, iOneImgid, TKID, ImgDir);
                        SetImage(ref E, iOneImgid, TKID, ImgDir);
                        SetImage(ref F, iOneImgid, TKID, ImgDir);
                    }
                    // Each answer is written as 'AllTestid．Answer；', for example 8．B；8．D；.
                    strAnswers = strAnswers + AllTestid.ToString() + "．" + Answer + "；";

                    if (MainTitle != "")
                    {
                        strTests = strTests + AllTestid.ToString().Trim() + "．" + MainTitle + "<br />";
                    }
                    if (A != "")
                    {
                        strTests = strTests + "A．" + A + "<br />";
                    }
                    if (B != "")
                    {
                        strTests = strTests + "B．" + B + "<br />";
                    }
                    if (C != "")
                    {
                        strTests = strTests + "C．" + C + "<br />";
                    }
                    if (D != "")
                    {
                        strTests = strTests + "D．" + D + "<br />";
                    }
                    if (E != "")
                    {
                        strTests = strTests + "E．" + E + "<br />";
                    }
                    if (F != "")
                    {
                        strTests = strTests + "F．" + F + "<br />";
                    }

                    num++;
                }

                if (strAnswers.Length > 0)
                {
                    // Drops the final full-width semicolon, leaving 8．B；8．D.
                    strAnswers = strAnswers.Remove(strAnswers.Length - "；".Length, "；".Length);
                }

                string Number = string.Format("（{0}～{1}题共用题干）", iFirst, num - 1);
                
                string content = Number + "<br />";
                if (FrontTitle != "")
                {
                    content = content + "<b>" + FrontTitle + "</b><br />";
                }
                if (strTests != "")
                {
                    content = content + strTests + "<br />";
                }

                // Here the 答案 line follows the items directly, without the extra <br /> the other
                // review builders add first.
                content = content + "答案：" + strAnswers + "<br />";

                // The hint is added only when GetOneExplain returned text.
                if (strSnipExplain != "")
                {
                    content = content + "解题思路：" + strSnipExplain;
                }
                return content;
            }
            else
            {
                throw (new Exception(string.Format("表AllTest中AllTestid={0}的试题无法找到，请检查表：AllTest、A3TEST！", AllTestid)));
            }
        }
        #endregion "A案例分析题"
    }
}
