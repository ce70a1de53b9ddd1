/*
 * Builds the HTML for practice and exam question pages, and the strings for single-question answer
 * views, from question rows. Rows come through DbHelper, or, for a randomized exam, from a
 * per-exam SQLite file through GetTable. The Train* methods compose a SELECT for one chapter and
 * question type and hand it to the matching Create* method. That method fills bracketed
 * placeholders in a fixed HTML template by String.Replace and returns a WebControls Table with one
 * row and one cell per question or question group, while the GetOne* methods return one question,
 * its answer and its explanation as text. Text fields pass through ExamHelper.Text2Html and, when
 * an Imgid is positive, through SetImage, which swaps [name.gif] or [name.jpg] markers for img
 * tags under the folder GetImgDir builds. The constructor reads ShowTestAnswer once, and callers
 * set the public *_Score fields before a Create* call because each rendered question copies one of
 * them into a hidden Score_ input.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Text.RegularExpressions;
using System.Data.SQLite;

namespace EvviTro
{
    /// <summary>
    /// An instance carries state between calls: the ShowTestAnswer flag read at construction and
    /// seven score fields that the Create* methods read at render time. One instance therefore
    /// renders every question type with the same flag and whatever scores were last assigned.
    /// </summary>
    public class CreateTest
    {
        /// <summary>
        /// Only the constructor assigns this. When it is false, the Create* templates never get the
        /// show-answer and explanation spans, so the later Replace calls for [显示答案URL], [显示答案],
        /// [显示解题思路URL] and [显示解题思路] find nothing and change nothing. The hidden Answer_ input is
        /// added either way.
        /// </summary>
        private bool _showAnswer;
//下面保存试题处理后的成绩
        public double ATEST_Score = 0;
        /// <summary>
        /// Each Create* method reads exactly one of these fields, so its value must be set before
        /// that call. With the default 0, double.ToString gives "0", which lands in every hidden
        /// Score_ input. CreateBTEST and CreateA3TEST write the same value onto every sub-question
        /// of a group.
        /// </summary>
        public double BTEST_Score = 0;
        public double A3TEST_Score = 0;
        public double XTEST_Score = 0;
        public double TKTEST_Score = 0;
        public double JDTEST_Score = 0;
        public double PDTEST_Score = 0;

        /// <summary>
        /// Construction depends on the UserSetting table. With no rows, Rows[0] throws. A
        /// ShowTestAnswer text that bool.Parse rejects (anything other than true or false in any
        /// letter case, surrounding blanks allowed) throws FormatException; a NULL column becomes
        /// "" and fails the same way. There is no default value to fall back on.
        /// </summary>
        public CreateTest()
        {
            string refSQL = "SELECT ShowTestAnswer FROM UserSetting";
            DataTable dt = Userdb.CreateDataTable(refSQL);
            string strValue = dt.Rows[0]["ShowTestAnswer"].ToString();
            // The parsed flag is fixed for the life of this instance; a changed setting takes
            // effect only for instances created afterwards.
            _showAnswer = bool.Parse(dt.Rows[0]["ShowTestAnswer"].ToString());
        }


        /// <summary>
        /// Runs the Style query through DbHelper with TKID and returns the Explain text of the
        /// first row. A Styleid with no row throws instead of returning "", so callers must pass an
        /// existing id or catch the exception.
        /// </summary>
        public string GetStyleExplain(int Styleid,int TKID)
        {
            string refSQL = "SELECT Explain FROM Style WHERE Styleid={0}";
            refSQL = string.Format(refSQL,Styleid);
            DataTable dt = DbHelper.CreateDataTable(refSQL,TKID);
            if(dt.Rows.Count > 0)
            {
                string sReturnExplain = dt.Rows[0]["Explain"].ToString();
                return sReturnExplain;
            }
            else
            {
                // The message carries the Styleid that was looked up, which is the only clue a
                // caller gets about which lookup failed.
                throw new Exception(string.Format("表Style中没有Styleid={0}的数据", Styleid));
            }
        }
        /// <summary>
        /// 从字符串中取得第一个图片名（例如：如果Source的内容为:如下图[1.gif]关于功能是指[2.gif]，
        /// 返回值为 1.gif）
        /// </summary>
        /// <param name="Source">待处理的字符串</param>
        /// <returns>图片名（例如：如果Source的内容为:如下图[1.gif]关于功能是指[2.gif]，
        /// 返回值为 1.gif）</returns>
        public string GetLastImageName(string Source)
        {
            string img = "";
            // A marker is one pair of square brackets around one or more characters that are
            // neither brackets nor spaces, then a dot and gif or jpg in any letter case. "[x.JPG]"
            // yields "x.JPG" and "[1.2.gif]" yields "1.2.gif", while "[a b.gif]", "[pic.png]" and
            // "[x.gifs]" do not match.
            Regex r = new Regex(@"\[(?<img>([^\[\] ]+\.)(gif|jpg))\]", RegexOptions.IgnoreCase);
            // Match scans from the left, so the earliest marker wins. Later markers surface only
            // after this one is removed or rewritten, which is what SetImage's loop relies on. A
            // null Source makes Regex.Match throw ArgumentNullException.
            Match m = r.Match(Source);
            if (m.Success)
            {
                // Only the named group is taken, so the brackets themselves are not part of the
                // result.
                img = m.Result("${img}");
            }
            // An empty result means no marker is left, and SetImage uses "" as its stop signal.
            return img;
        }
        /// <summary>
        /// 根据Num返回对应的中文数字字符串（例如Num=1，返回'一'）
        /// </summary>
        /// <param name="Num"></param>
        /// <returns></returns>
        public string GetChineseNum(int Num)
        {
            // Only 1 through 20 have a mapping. Zero, negatives and 21 or more do not throw: they
            // fall through to the message string below, which becomes the return value. A caller
            // that numbers more than twenty items gets that text instead of a numeral.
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

                case 11:
                    return "十一";

                case 12:
                    return "十二";

                case 13:
                    return "十三";

                case 14:
                    return "十四";

                case 15:
                    return "十五";

                case 16:
                    return "十六";

                case 17:
                    return "十七";

                case 18:
                    return "十八";

                case 19:
                    return "十九";

                case 20:
                    return "二十";
            }
            // The fallback embeds the number in the message, e.g. 25 gives a string containing
            // "[25]".
            return string.Format("尚未有此数字[{0}]的中文数字", Num);
        }
//替换串[2.gif]<img src="ImgDir/2.gif"/>
        public void SetImage(ref string FieldValue,int Imgid,int TKID,string ImgDir)
        {
            // The img tag joins ImgDir and the bare file name with a slash and has no square
            // brackets. A rewritten marker can therefore never match the regex again, which is
            // what lets the loop below end.
            string imgTag = "<img src=\"{0}/{1}\"/>";
            // Each pass takes the first marker left and String.Replace rewrites every copy of it
            // at once, so duplicates cost one pass. For "[a.gif]和[a.gif]及[b.jpg]", pass one
            // rewrites both a.gif markers, pass two rewrites b.jpg, and the third GetLastImageName
            // call returns "" and ends the loop.
            for (string lastImage = GetLastImageName(FieldValue); lastImage != ""; lastImage = GetLastImageName(FieldValue))
            {
                string img = string.Format(imgTag,ImgDir,lastImage);
                // Because FieldValue is a ref parameter, the caller's own variable ends up holding
                // the rewritten text. Text with no marker comes back unchanged.
                FieldValue = FieldValue.Replace("[" + lastImage + "]",img);
            }
        }

        /// <summary>
        /// Does the same marker rewriting as SetImage, except when "[TKID]" occurs in the bracketed
        /// list below. In that case it reads the Images table and writes img tags that carry width
        /// and height from the database.
        /// </summary>
        public void SetImage_OLD_NOTUSED(ref string FieldValue,int Imgid,int TKID,string ImgDir)
        {
            // Empty text, or text with no '[' at all, cannot hold a marker, so both checks return
            // before any regex work or database query.
            if (FieldValue == "")
            {
                return;
            }
            if (FieldValue.IndexOf("[") == -1)
            {
                return;
            }
            // The list is compared as plain text, and only whole bracketed entries matter because
            // the search key includes both brackets.
            string notAny = "[1][4][5][6][8][9][10][11][12][13][14][15][16][17][18][21][23][25][26][28][29][30][31][32][33][34][35][36][37]";
            // With TKID 1 the key is "[1]", which occurs in the list. With TKID 2 the key is
            // "[2]", which does not occur, even though "[21]" and "[23]" are present: the closing
            // bracket keeps partial numbers apart.
            string imgString = "[" + TKID.ToString().Trim() + "]";
            if (notAny.IndexOf(imgString) == -1)
            {
                //如果不在特殊库名中
                string imgTag = "<img src=\"{0}/{1}\"/>";
                // Outside the list the loop is the same as in SetImage, using the plain img tag
                // without size attributes.
                for (string lastImage = GetLastImageName(FieldValue); lastImage != ""; lastImage = GetLastImageName(FieldValue))
                {
                    string img = string.Format(imgTag,ImgDir,lastImage);
                    FieldValue = FieldValue.Replace("[" + lastImage + "]",img);
                }
            }
            else
            {
                //处理特殊库的图片处理
                //也就是处理Images表中的多项记录，对应一个FieldValue字段的多个图片
                string refSQL = "SELECT TableName,TableID FROM Images WHERE Imgid={0}";
                // The first query yields the TableName/TableID pairs recorded for this Imgid. Each
                // pair is then expanded to every Images row sharing it, so one Imgid can rewrite
                // several different markers in FieldValue.
                refSQL = string.Format(refSQL, Imgid);
                DataTable dt = DbHelper.CreateDataTable(refSQL, TKID);
                // An Imgid with no Images row leaves FieldValue unchanged, markers included.
                foreach (DataRow drData in dt.Rows)
                {
                    string TableName = drData["TableName"].ToString();
                    string TableID = drData["TableID"].ToString();

                    refSQL = "SELECT ImgFN,Picwgoal,Pichgoal FROM Images WHERE TableName='{0}' AND TableID={1}";
                    // TableName goes inside a quoted SQL literal, so its single quotes are
                    // doubled. TableID is inserted unquoted and so must be numeric text for the
                    // statement to parse.
                    refSQL = string.Format(refSQL, TableName.Replace("'", "''"), TableID);
                    DataTable dt2 = DbHelper.CreateDataTable(refSQL, TKID);
                    foreach (DataRow dr2 in dt2.Rows)
                    {
                        string ImgFN = dr2["ImgFN"].ToString();//GBtest19920305-25-2100294.gif
                        // Picwgoal and Pichgoal must be integer text. Convert.ToInt32 throws
                        // FormatException otherwise, including on the "" that a NULL column turns
                        // into through ToString.
                        int Picwgoal = System.Convert.ToInt32(dr2["Picwgoal"].ToString());
                        int Pichgoal = System.Convert.ToInt32(dr2["Pichgoal"].ToString());

                        string ss = "[{0}]";
                        // The search text is the stored ImgFN wrapped in brackets, so only markers
                        // spelled exactly like ImgFN, letter case included, are rewritten.
                        ss = string.Format(ss,ImgFN);
                        string imgTag = "<img src='{0}/{1}' width='{2}' height='{3}' />";
                        // Width and height are written as plain integers in single-quoted
                        // attributes, after ImgDir and the file name.
                        imgTag = string.Format(imgTag,ImgDir,ImgFN,Picwgoal,Pichgoal);

                        //替换数据[GBtest19920305-25-2100294.gif]-->
                        //<img src="image/GBtest19920305-25-2100294.gif" width="20" height="14" />
                        FieldValue = FieldValue.Replace(ss,imgTag);
                    }
                }
            }
        }
        /// <summary>
        /// Turns a TKID into the image folder prefix used by SetImage: the AppEName column of the
        /// matching TK row, prefixed with "ImgDir_". For example, AppEName "abc" gives
        /// "ImgDir_abc". With no TK row for TKID, Rows[0] throws.
        /// </summary>
        private string GetImgDir(int TKID)
        {
            string refSQL = "SELECT AppEName,Version FROM TK WHERE TKID={0}";
            refSQL = string.Format(refSQL,TKID);
            DataTable dt = Userdb.CreateDataTable(refSQL);
            // The query is read through Userdb rather than DbHelper; only AppEName is used to
            // build the result.
            string app_ename=dt.Rows[0]["AppEName"].ToString();
            string sReturn = "ImgDir_" + app_ename;
            return sReturn;
        }

        /// <summary>
        /// 生成机动题（训练用）
        /// </summary>
        /// <param name="Cptid"></param>
        /// <param name="Styleid"></param>
        /// <param name="Style"></param>
        /// <param name="TKID"></param>
        /// <returns></returns>
        public System.Web.UI.WebControls.Table CreateTrainJDTEST(int Cptid,int Styleid,string Style,int TKID)
        {
            // sLS comes from AppInfo.GetMyLS. When AppInfo.IsMyErr(sLS) is true, a fixed query
            // capped at five rows by LIMIT 5 is used. Otherwise sLS is placed in front of the
            // column list, so it forms the beginning of the statement up to the columns.
            string sLS = AppInfo.GetMyLS();
            string refSQL = "";
            if (AppInfo.IsMyErr(sLS))
            {
                // Both variants keep only AllTest rows for the chapter and style whose IsFav,
                // lowercased, is 'false', and pair each with its JDTest row through TableID =
                // JDTestid.
                refSQL = "SELECT A.[AllTestid],A.[TableName],A.[TableID],A.[Imgid],A.[Eplid],B.[JDTestid],B.[MainTitle],B.[Answer] FROM AllTest A,JDTest B WHERE  A.Cptid={0} AND A.Styleid={1} AND A.TableID=B.JDTestid AND lower(A.IsFav)='false'  LIMIT 5";
            }
            else
            {
                // There is no LIMIT in this branch, so the row count depends on what sLS
                // contributes.
                refSQL = sLS + " A.[AllTestid],A.[TableName],A.[TableID],A.[Imgid],A.[Eplid],B.[JDTestid],B.[MainTitle],B.[Answer] FROM AllTest A,JDTest B WHERE  A.Cptid={0} AND A.Styleid={1} AND A.TableID=B.JDTestid AND lower(A.IsFav)='false' ";
            }
            // Cptid fills {0} and Styleid fills {1}. Any '{' or '}' inside sLS would be read as a
            // format item, and string.Format would throw FormatException.
            refSQL = string.Format(refSQL,Cptid,Styleid);
            // Practice use: non-exam mode, numbering from 1, and an empty RandExamLogID, so
            // CreateJDTEST reads through DbHelper.
            return CreateJDTEST(refSQL,Styleid,Style,TKID,false,0, "");
        }

        /// <summary>
        /// Renders each row of sSQL's result as one question answered in an 80-column, five-row
        /// textarea. The result must supply AllTestid, TableName, TableID, Imgid, Eplid, MainTitle
        /// and Answer. An empty RandExamLogID reads through DbHelper with TKID; any other value
        /// reads the exam's SQLite file via GetTable. bExam keeps the answer and explanation out of
        /// the page, and a positive nowNum sets the first question number.
        /// </summary>
        public Table CreateJDTEST(string sSQL, int Styleid, string Style, int TKID, bool bExam, int nowNum, string RandExamLogID)
        {   
            // Style is passed through ExamHelper.ReplaceMarkChar before it becomes part of the
            // composite key built per row, so the key uses the processed text rather than the
            // caller's.
            Style = ExamHelper.ReplaceMarkChar(Style);
            string ImgDir = GetImgDir(TKID);
            Table testTable = new Table();
            //模板
            string sFormat = "<table width='100%' border='0' cellspacing='0' cellpadding='0'><tr ><td class='hangju'></td></tr><tr valign='top'><td class='neirong1'>第&nbsp;<span>[题号]</span>&nbsp;题&nbsp;<span id=color_[AllTestid] name=color_[AllTestid] style='color: #000000'>[题干]</span>&nbsp;&nbsp;&nbsp;<img id=img_[AllTestid] align='absmiddle' src='image/AddIcon.gif' style='cursor:hand' title='稍后再做' onclick='SetTestIcon(color_[AllTestid],wait_[AllTestid], img_[AllTestid])' /><span id=wait_[AllTestid] style='color: #00CC66; VISIBILITY: hidden; cursor:hand' title='取消标记' onclick='SetTestIcon(color_[AllTestid],wait_[AllTestid], img_[AllTestid])'>[稍候再做URL]</span><hr  class='xian2'/>[选项部分]<div class='daan'>";
            // Placeholders in square brackets are filled per row by String.Replace. [AllTestid]
            // occurs many times, in element ids, onclick handlers and input names, and every copy
            // is replaced at once. The show-answer and explanation spans are appended only when
            // _showAnswer is true.
            if (_showAnswer)
            {
                // The Key[AllTestid]_Answer and Key[AllTestid]_Explain spans start hidden; ShowKey
                // in the page script is wired to the two link spans to reveal them.
                sFormat = sFormat + "<span style='color: #1085d0;cursor:hand' onclick='ShowKey(Key[AllTestid]_Answer)'>[显示答案URL]</span><span style='color: #3333CC;cursor:hand' onclick='ShowKey(Key[AllTestid]_Explain)'>[显示解题思路URL]</span><span id=Key[AllTestid]_Answer style='VISIBILITY: hidden;display:none'>[显示答案]</span><span id=Key[AllTestid]_Explain style='color: #00CC66;VISIBILITY: hidden;display:none'>[显示解题思路]</span>";
            }
            // The hidden Answer_ and Score_ inputs are added whatever _showAnswer is. In exam mode
            // the Answer_ value is blanked later, but Score_ still gets the score.
            sFormat = sFormat + "<input name='Answer_[AllTestid]' type='hidden' id='Answer' value='[答案]'/><input name='Score_[AllTestid]' type='hidden' id='Score_[AllTestid]' value='[分数]'/></div></td></tr><tr ><td class='hangju' style='height: 5px'></td></tr></table>";
            // Runs after all appends, so every "<td" in the finished template gains an inline 18px
            // font size, including the cells added above.
            sFormat = sFormat.Replace("<td", "<td style='font-size: 18px'");
            

            //测试题SQL命令
            string refSQL = "";

            DataTable resultDt = null;
            // An empty RandExamLogID selects the normal store through DbHelper. Any other value
            // selects GetTable, whose rows already have AllTestid and TableID swapped back to the
            // original bank ids.
            if (RandExamLogID == "")
            {
                resultDt = DbHelper.CreateDataTable(sSQL, TKID);
            }
            else
            {
                resultDt = GetTable(sSQL, RandExamLogID);
            }
            // Numbering starts at 1 unless nowNum is positive, which lets a caller continue across
            // several calls. nowNum 11 numbers three rows 11, 12 and 13; 0 or a negative value
            // falls back to 1.
            int i = 1;
            if (nowNum > 0)
            {
                i = nowNum;
            }
            foreach (DataRow drData in resultDt.Rows)
            {
                string strName;
                // All row fields are read by column name, so sSQL must alias its columns to
                // exactly these names or the indexer throws.
                string strAllTestid = drData["AllTestid"].ToString();
                string TableName = drData["TableName"].ToString();
                string TableID = drData["TableID"].ToString();
                string Id = "0";
                // Composite key for every element id and posted name of this question. AllTestid
                // 12, TableName JDTEST, TableID 7, Styleid 3, Style "s" and TKID 2 give
                // "12_JDTEST_7_0_3_s_2". The fourth part is always "0" here; CreateBTEST and
                // CreateA3TEST put a sub-item id there.
                string strStyle = string.Format(@"{0}_{1}_{2}_{3}_{4}_{5}_{6}", strAllTestid,TableName,TableID,Id,Styleid,Style,TKID);
                string MainTitle = ExamHelper.Text2Html(drData["MainTitle"].ToString());
                // The answer goes through Text2Html before use, so the hidden Answer_ value and
                // the visible answer span get the converted text.
                string Answer = ExamHelper.Text2Html(drData["Answer"].ToString());
                // The score text reflects JDTEST_Score at the moment of this call, formatted by
                // double.ToString.
                string strScore = JDTEST_Score.ToString();
                string Eplid = drData["Eplid"].ToString();
                // Imgid must be integer text: a NULL column becomes "", and Convert.ToInt32 throws
                // FormatException on it. Only a positive value triggers image rewriting of the
                // stem and the answer.
                int Imgid = System.Convert.ToInt32(drData["Imgid"].ToString());
                if (Imgid > 0)
                {
                    this.SetImage(ref MainTitle, Imgid, TKID, ImgDir);
                    this.SetImage(ref Answer, Imgid, TKID, ImgDir);
                }
                // The textarea's onclick carries its own [AllTestid] tokens. They are filled by
                // the template-wide replace further down, which is why [选项部分] must be inserted
                // before that pass.
                strName = "<label>答案：<textarea name='Reply_{0}' cols='80' rows='5' onclick='SetTestIcon1(color_[AllTestid],wait_[AllTestid], img_[AllTestid])'></textarea></label>";
                // {0} becomes the composite key, so the posted field name is Reply_ followed by
                // the key.
                strName = string.Format(strName, strStyle);

                // Every row starts from a fresh copy of the template, so placeholders consumed for
                // one question are still present for the next.
                string strFormat = sFormat.Replace("[题号]", i.ToString());
                strFormat = strFormat.Replace("[题干]", MainTitle);
                strFormat = strFormat.Replace("[稍候再做URL]", "&nbsp;&nbsp;&nbsp;&nbsp;" + "稍候再做");
                // The reply markup goes into the slot above the answer area, still holding raw
                // [AllTestid] tokens at this point.
                strFormat = strFormat.Replace("[选项部分]", strName);

                // Exam mode blanks the link text, the visible answer and the hidden Answer_ value,
                // so the correct answer never reaches the page. Practice mode fills all three.
                if(bExam)
                {
                    strFormat = strFormat.Replace("[显示答案URL]", "");
                    strFormat = strFormat.Replace("[显示答案]", "");
                    strFormat = strFormat.Replace("[答案]", "");
                }
                else
                {
                    // The link text is only visible when _showAnswer added its span; otherwise
                    // this replace has no target.
                    strFormat = strFormat.Replace("[显示答案URL]", "显示答案");
                    strFormat = strFormat.Replace("[显示答案]", "&nbsp;&nbsp;&nbsp;&nbsp;" + "正确答案:"  + Answer);
                    strFormat = strFormat.Replace("[答案]", Answer);
                }
                // Score is written in both modes, so the score input is posted back with every
                // answer.
                strFormat = strFormat.Replace("[分数]", strScore);
                // Runs after the reply markup and the answer spans are in place, so the tokens
                // inside them, and the Key[AllTestid]_ span ids, all get the same key.
                strFormat = strFormat.Replace("[AllTestid]",strStyle);
               
                // The explanation placeholders are resolved on every path, to "" in exam mode, so
                // no raw placeholder text survives when _showAnswer added the spans.
                if (bExam)
                {
                    strFormat = strFormat.Replace("[显示解题思路URL]", "");
                    strFormat = strFormat.Replace("[显示解题思路]", "");
                }
                else
                {
                    // The flag records whether any explanation row was written, so the cleanup
                    // below runs only when nothing filled the placeholders.
                    bool BeHaveExplain = false;
                    // Eplid must be integer text; Convert.ToInt32 throws on empty or non-numeric
                    // values. Zero or less skips the query entirely.
                    if (System.Convert.ToInt32(Eplid) > 0)
                    {
                        //数字，说明可能有解题思路，则检查
                        refSQL = "select Imgid,Explain from Explain WHERE Eplid={0}";
                        refSQL = string.Format(refSQL, Eplid);
                        // The explanation lookup always goes through DbHelper with TKID, even when
                        // the question rows came from an exam file.
                        DataTable dtExp = DbHelper.CreateDataTable(refSQL, TKID);
                        foreach (DataRow drExp in dtExp.Rows)
                        {
                            string Explain = ExamHelper.Text2Html(drExp["Explain"].ToString());
                            // Imgid is reused for the explanation row's own image id. The stem and
                            // answer were rewritten earlier, so overwriting the variable does not
                            // affect them.
                            Imgid = System.Convert.ToInt32(drExp["Imgid"].ToString());
                            if (Imgid > 0)
                            {
                                this.SetImage(ref Explain, Imgid, TKID, ImgDir);
                            }
                            // The link text and the explanation body are written together, so the
                            // link never points at an empty span.
                            strFormat = strFormat.Replace("[显示解题思路URL]", "&nbsp;&nbsp;&nbsp;&nbsp;" + "解题思路");
                            strFormat = strFormat.Replace("[显示解题思路]", "<br>&nbsp;&nbsp;&nbsp;&nbsp;" + Explain);
                            BeHaveExplain = true;
                        }
                    }
                    // With Eplid at 0 or no matching Explain row, both placeholders are cleared so
                    // no empty explanation link appears.
                    if (!BeHaveExplain)
                    {
                        strFormat = strFormat.Replace("[显示解题思路URL]", "");
                        strFormat = strFormat.Replace("[显示解题思路]", "");
                    }
                }

                // Each question becomes one table row holding a single 800-pixel-wide cell.
                TableRow tableRow = new TableRow();
                TableCell tableCell = new TableCell();
                // TableCell.Text is rendered as given, without HTML encoding, which is what lets
                // the template markup come out as markup.
                tableCell.Text = strFormat;
                tableCell.VerticalAlign = VerticalAlign.Middle;
                tableCell.Width = 800;
                tableRow.Cells.Add(tableCell);
                testTable.Rows.Add(tableRow);

                // The counter moves once per question row, so a caller passing nowNum can continue
                // numbering from the returned count.
                i++;
            }
            return testTable;
        }


        /// <summary>
        /// 生成填空题（训练用）
        /// </summary>
        /// <param name="Cptid"></param>
        /// <param name="Styleid"></param>
        /// <param name="Style"></param>
        /// <param name="TKID"></param>
        /// <returns></returns>
        public System.Web.UI.WebControls.Table CreateTrainTKTEST(int Cptid, int Styleid, string Style, int TKID)
        {
            // The query is built as in CreateTrainJDTEST, joined to TKTest on TKTestid. It uses
            // the same LIMIT 5 fallback when IsMyErr(sLS) is true and the same sLS prefix
            // otherwise.
            string sLS = AppInfo.GetMyLS();
            string refSQL = "";
            if (AppInfo.IsMyErr(sLS))
            {
                refSQL = "SELECT A.[AllTestid],A.[TableName],A.[TableID],A.[Imgid],A.[Eplid],B.[TKTestid],B.[MainTitle],B.[Answer] FROM AllTest A,TKTest B WHERE  A.Cptid={0} AND A.Styleid={1} AND A.TableID=B.TKTestid AND lower(A.IsFav)='false'  LIMIT 5";
            }
            else
            {
                refSQL = sLS + " A.[AllTestid],A.[TableName],A.[TableID],A.[Imgid],A.[Eplid],B.[TKTestid],B.[MainTitle],B.[Answer] FROM AllTest A,TKTest B WHERE  A.Cptid={0} AND A.Styleid={1} AND A.TableID=B.TKTestid AND lower(A.IsFav)='false' ";
            }
            // As with the other Train* methods, braces inside sLS would break string.Format.
            refSQL = string.Format(refSQL, Cptid, Styleid);
            // Practice mode, numbering from 1, reading through DbHelper.
            return CreateTKTEST(refSQL, Styleid, Style, TKID, false, 0, "");        
        }

        /// <summary>
        /// Follows CreateJDTEST placeholder for placeholder. The only rendered difference is the
        /// reply control, a single-line text input of size 80 capped at 200 characters, and the
        /// score comes from TKTEST_Score.
        /// </summary>
        public Table CreateTKTEST(string sSQL, int Styleid, string Style, int TKID, bool bExam, int nowNum, string RandExamLogID)
        {
            // Style is passed through ReplaceMarkChar first, so the key segment matches what the
            // other Create* methods produce for the same style text.
            Style = ExamHelper.ReplaceMarkChar(Style);
            string ImgDir = GetImgDir(TKID);
            Table testTable = new Table();
            //模板
            string sFormat = "<table width='100%' border='0' cellspacing='0' cellpadding='0'><tr ><td class='hangju'></td></tr><tr valign='top'><td class='neirong1'>第&nbsp;<span>[题号]</span>&nbsp;题&nbsp;<span id=color_[AllTestid] name=color_[AllTestid] style='color: #000000'>[题干]</span>&nbsp;&nbsp;&nbsp;<img id=img_[AllTestid] align='absmiddle' src='image/AddIcon.gif' style='cursor:hand' title='稍后再做' onclick='SetTestIcon(color_[AllTestid],wait_[AllTestid], img_[AllTestid])' /><span id=wait_[AllTestid] style='color: #00CC66; VISIBILITY: hidden; cursor:hand' title='取消标记' onclick='SetTestIcon(color_[AllTestid],wait_[AllTestid], img_[AllTestid])'>[稍候再做URL]</span><hr  class='xian2'/>[选项部分]<div class='daan'>";
            // Without _showAnswer, only the hidden Answer_ and Score_ inputs remain in the answer
            // area.
            if (_showAnswer)
            {
                sFormat = sFormat + "<span style='color: #1085d0;cursor:hand' onclick='ShowKey(Key[AllTestid]_Answer)'>[显示答案URL]</span><span style='color: #3333CC;cursor:hand' onclick='ShowKey(Key[AllTestid]_Explain)'>[显示解题思路URL]</span><span id=Key[AllTestid]_Answer style='VISIBILITY: hidden;display:none'>[显示答案]</span><span id=Key[AllTestid]_Explain style='color: #00CC66;VISIBILITY: hidden;display:none'>[显示解题思路]</span>";
            }
            sFormat = sFormat + "<input name='Answer_[AllTestid]' type='hidden' id='Answer' value='[答案]'/><input name='Score_[AllTestid]' type='hidden' id='Score_[AllTestid]' value='[分数]'/></div></td></tr><tr ><td class='hangju' style='height: 5px'></td></tr></table>";
            // Applied after every append, so all cells get the 18px font size.
            sFormat = sFormat.Replace("<td", "<td style='font-size: 18px'");

            //测试题SQL命令
            string refSQL = "";




            DataTable resultDt = null;
            // An empty RandExamLogID selects DbHelper; anything else selects GetTable's per-exam
            // file.
            if (RandExamLogID == "")
            {
                resultDt = DbHelper.CreateDataTable(sSQL, TKID);
            }
            else
            {
                resultDt = GetTable(sSQL, RandExamLogID);
            }



            // A positive nowNum continues numbering from an earlier block; otherwise the first row
            // is number 1.
            int i = 1;
            if (nowNum > 0)
            {
                i = nowNum;
            }
            foreach (DataRow drData in resultDt.Rows)
            {
                string strName;

                string strAllTestid = drData["AllTestid"].ToString();
                string TableName = drData["TableName"].ToString();
                string TableID = drData["TableID"].ToString();
                string Id = "0";
                // The key format matches the other Create* methods, so the Reply_, Answer_ and
                // Score_ fields of one question share a single suffix.
                string strStyle = string.Format(@"{0}_{1}_{2}_{3}_{4}_{5}_{6}", strAllTestid, TableName, TableID, Id, Styleid, Style, TKID);
                string MainTitle = ExamHelper.Text2Html(drData["MainTitle"].ToString());
                string Answer = ExamHelper.Text2Html(drData["Answer"].ToString());
                // TKTEST_Score is read here for every row, so all questions of this call carry the
                // same score.
                string strScore = TKTEST_Score.ToString();
                string Eplid = drData["Eplid"].ToString();
                // A NULL Imgid turns into "" and makes Convert.ToInt32 throw. A positive value
                // applies images to both the stem and the answer.
                int Imgid = System.Convert.ToInt32(drData["Imgid"].ToString());
                if (Imgid > 0)
                {
                    this.SetImage(ref MainTitle, Imgid, TKID, ImgDir);
                    this.SetImage(ref Answer, Imgid, TKID, ImgDir);
                }
                // maxlength limits entry in the browser to 200 characters. The onclick tokens are
                // filled by the later [AllTestid] pass.
                strName = "<label>答案：<input name='Reply_{0}' type='text' size='80' maxlength='200' style='border-style:Solid;' onclick='SetTestIcon1(color_[AllTestid],wait_[AllTestid], img_[AllTestid])'/></label>";
                strName = string.Format(strName, strStyle);

                string strFormat = sFormat.Replace("[题号]", i.ToString());
                strFormat = strFormat.Replace("[题干]", MainTitle);
                strFormat = strFormat.Replace("[稍候再做URL]", "&nbsp;&nbsp;&nbsp;&nbsp;" + "稍候再做");
                // The reply input is inserted before the key replace below, which it depends on.
                strFormat = strFormat.Replace("[选项部分]", strName);

                // Exam mode keeps the answer out of the hidden Answer_ value as well as the
                // visible span.
                if (bExam)
                {
                    strFormat = strFormat.Replace("[显示答案URL]", "");
                    strFormat = strFormat.Replace("[显示答案]", "");
                    strFormat = strFormat.Replace("[答案]", "");
                }
                else
                {
                    strFormat = strFormat.Replace("[显示答案URL]", "显示答案");
                    strFormat = strFormat.Replace("[显示答案]", "&nbsp;&nbsp;&nbsp;&nbsp;" + "正确答案:" + Answer);
                    strFormat = strFormat.Replace("[答案]", Answer);
                }
                strFormat = strFormat.Replace("[分数]", strScore);
                // This key replace comes after all content is inserted, so it reaches the tokens
                // inside the reply input too.
                strFormat = strFormat.Replace("[AllTestid]", strStyle);

                // Exam mode resolves the explanation placeholders to "" without querying the
                // Explain table.
                if (bExam)
                {
                    strFormat = strFormat.Replace("[显示解题思路URL]", "");
                    strFormat = strFormat.Replace("[显示解题思路]", "");
                }
                else
                {
                    bool BeHaveExplain = false;
                    // Eplid text must parse as an integer, or ToInt32 throws; zero or less skips
                    // the lookup.
                    if (System.Convert.ToInt32(Eplid) > 0)
                    {
                        //数字，说明可能有解题思路，则检查
                        refSQL = "select Imgid,Explain from Explain WHERE Eplid={0}";
                        refSQL = string.Format(refSQL, Eplid);
                        DataTable dtExp = DbHelper.CreateDataTable(refSQL, TKID);
                        foreach (DataRow drExp in dtExp.Rows)
                        {
                            string Explain = ExamHelper.Text2Html(drExp["Explain"].ToString());
                            // The explanation's own Imgid decides whether its markers are
                            // rewritten, independently of the question's Imgid.
                            Imgid = System.Convert.ToInt32(drExp["Imgid"].ToString());
                            if (Imgid > 0)
                            {
                                this.SetImage(ref Explain, Imgid, TKID, ImgDir);
                            }
                            strFormat = strFormat.Replace("[显示解题思路URL]", "&nbsp;&nbsp;&nbsp;&nbsp;" + "解题思路");
                            strFormat = strFormat.Replace("[显示解题思路]", "<br>&nbsp;&nbsp;&nbsp;&nbsp;" + Explain);
                            BeHaveExplain = true;
                        }
                    }
                    // Clears the leftover explanation placeholders when no explanation row was
                    // found.
                    if (!BeHaveExplain)
                    {
                        strFormat = strFormat.Replace("[显示解题思路URL]", "");
                        strFormat = strFormat.Replace("[显示解题思路]", "");
                    }
                }

                // One row with a single 800-pixel cell per question, as in CreateJDTEST.
                TableRow tableRow = new TableRow();
                TableCell tableCell = new TableCell();
                tableCell.Text = strFormat;
                tableCell.VerticalAlign = VerticalAlign.Middle;
                tableCell.Width = 800;
                tableRow.Cells.Add(tableCell);
                testTable.Rows.Add(tableRow);

                // Incremented per row, so numbers follow the row order of the result set.
                i++;
            }


            return testTable;
        }

        /// <summary>
        /// 生成判断题（训练用）
        /// </summary>
        /// <param name="Cptid"></param>
        /// <param name="Styleid"></param>
        /// <param name="Style"></param>
        /// <param name="TKID"></param>
        /// <returns></returns>
        public System.Web.UI.WebControls.Table CreateTrainPDTEST(int Cptid, int Styleid, string Style, int TKID)
        {
            // The query is built like the other Train* methods but selects * over AllTest and
            // PDTest. CreatePDTEST then reads A, B, MainTitle, Answer and the AllTest columns from
            // it by name.
            string sLS = AppInfo.GetMyLS();
            string refSQL = "";
            if (AppInfo.IsMyErr(sLS))
            {
                refSQL = "SELECT * FROM AllTest A,PDTest B WHERE  A.Cptid={0} AND A.Styleid={1} AND A.TableID=B.PDTestid AND lower(A.IsFav)='false'  LIMIT 5";
            }
            else
            {
                refSQL = sLS + " * FROM AllTest A,PDTest B WHERE  A.Cptid={0} AND A.Styleid={1} AND A.TableID=B.PDTestid AND lower(A.IsFav)='false' ";
            }
            // Cptid and Styleid are the only format arguments.
            refSQL = string.Format(refSQL, Cptid, Styleid);
            // Practice mode, numbering from 1, reading through DbHelper.
            return CreatePDTEST(refSQL, Styleid, Style, TKID, false, 0, "");                        
        }

        /// <summary>
        /// Renders two-option questions whose choices A and B become radio buttons through
        /// GetATEST_Selects. Otherwise it follows CreateJDTEST's steps, with PDTEST_Score as the
        /// score. The result set must also carry columns A and B.
        /// </summary>
        public Table CreatePDTEST(string sSQL, int Styleid, string Style, int TKID, bool bExam, int nowNum, string RandExamLogID)
        {
            Style = ExamHelper.ReplaceMarkChar(Style);
            string ImgDir = GetImgDir(TKID);
            Table testTable = new Table();
            //模板
            string sFormat = "<table width='100%' border='0' cellspacing='0' cellpadding='0'><tr ><td class='hangju'></td></tr><tr valign='top'><td class='neirong1'>第&nbsp;<span>[题号]</span>&nbsp;题&nbsp;<span id=color_[AllTestid] name=color_[AllTestid] style='color: #000000'>[题干]</span>&nbsp;&nbsp;&nbsp;<img id=img_[AllTestid] align='absmiddle' src='image/AddIcon.gif' style='cursor:hand' title='稍后再做' onclick='SetTestIcon(color_[AllTestid],wait_[AllTestid], img_[AllTestid])' /><span id=wait_[AllTestid] style='color: #00CC66; VISIBILITY: hidden; cursor:hand' title='取消标记' onclick='SetTestIcon(color_[AllTestid],wait_[AllTestid], img_[AllTestid])'>[稍候再做URL]</span><hr  class='xian2'/>[选项部分]<div class='daan'>";
            if (_showAnswer)
            {
                sFormat = sFormat + "<span style='color: #1085d0;cursor:hand' onclick='ShowKey(Key[AllTestid]_Answer)'>[显示答案URL]</span><span style='color: #3333CC;cursor:hand' onclick='ShowKey(Key[AllTestid]_Explain)'>[显示解题思路URL]</span><span id=Key[AllTestid]_Answer style='VISIBILITY: hidden;display:none'>[显示答案]</span><span id=Key[AllTestid]_Explain style='color: #00CC66;VISIBILITY: hidden;display:none'>[显示解题思路]</span>";
            }
            sFormat = sFormat + "<input name='Answer_[AllTestid]' type='hidden' id='Answer' value='[答案]'/><input name='Score_[AllTestid]' type='hidden' id='Score_[AllTestid]' value='[分数]'/></div></td></tr><tr ><td class='hangju' style='height: 5px'></td></tr></table>";
            // Applied to the finished template, after the optional spans are appended.
            sFormat = sFormat.Replace("<td", "<td style='font-size: 18px'");

            //测试题SQL命令
            string refSQL = "";


            DataTable resultDt = null;
            // An empty RandExamLogID means DbHelper; any other value means the exam's SQLite file
            // through GetTable.
            if (RandExamLogID == "")
            {
                resultDt = DbHelper.CreateDataTable(sSQL, TKID);
            }
            else
            {
                resultDt = GetTable(sSQL, RandExamLogID);
            }

            // A positive nowNum sets the first number; otherwise numbering starts at 1.
            int i = 1;
            if (nowNum > 0)
            {
                i = nowNum;
            }
            // Declared once outside the loop and reset to "" at the start of each row, so options
            // never carry over between questions.
            string strName;
            foreach (DataRow drData in resultDt.Rows)
            {
                string strAllTestid = drData["AllTestid"].ToString();
                string TableName = drData["TableName"].ToString();
                string TableID = drData["TableID"].ToString();
                string Id = "0";
                // Same key layout as the other Create* methods, with "0" in the sub-item slot.
                string strStyle = string.Format(@"{0}_{1}_{2}_{3}_{4}_{5}_{6}", strAllTestid, TableName, TableID, Id, Styleid, Style, TKID);
                string MainTitle = ExamHelper.Text2Html(drData["MainTitle"].ToString());
                string A = ExamHelper.Text2Html(drData["A"].ToString());
                string B = ExamHelper.Text2Html(drData["B"].ToString());
                // The answer is converted by Text2Html before it is used.
                string Answer = ExamHelper.Text2Html(drData["Answer"].ToString());
                string strScore = PDTEST_Score.ToString();
                string Eplid = drData["Eplid"].ToString();
                int Imgid = System.Convert.ToInt32(drData["Imgid"].ToString());
                // Images are applied to the stem and both options; the answer text is not
                // rewritten here.
                if (Imgid > 0)
                {
                    this.SetImage(ref MainTitle, Imgid, TKID, ImgDir);
                    this.SetImage(ref A, Imgid, TKID, ImgDir);
                    this.SetImage(ref B, Imgid, TKID, ImgDir);
                }
                // Options are added only when their text is non-empty, and B is prefixed with
                // <br>. A row with an empty A and a non-empty B therefore starts its option list
                // with a line break.
                strName = "";
                if (A != "")
                {
                    // The separator passed is the full-width "．", so labels read like "A．text".
                    // Both radios share one name, so only one can be chosen.
                    strName = strName + GetATEST_Selects(strStyle, "．", "A", A);
                }
                if (B != "")
                {
                    strName = strName + "<br>" + this.GetATEST_Selects(strStyle,"．","B", B);
                }

                string strFormat = sFormat.Replace("[题号]", i.ToString());
                strFormat = strFormat.Replace("[题干]", MainTitle);
                strFormat = strFormat.Replace("[稍候再做URL]", "&nbsp;&nbsp;&nbsp;&nbsp;" + "稍候再做");
                // The radios arrive with their key already filled by GetATEST_Selects; only the
                // template's own [AllTestid] tokens remain for the later pass.
                strFormat = strFormat.Replace("[选项部分]", strName);
                
                // Exam mode removes the answer from both the visible span and the hidden Answer_
                // input.
                if (bExam)
                {
                    strFormat = strFormat.Replace("[显示答案URL]", "");
                    strFormat = strFormat.Replace("[显示答案]", "");
                    strFormat = strFormat.Replace("[答案]", "");
                }
                else
                {
                    strFormat = strFormat.Replace("[显示答案URL]", "显示答案");
                    strFormat = strFormat.Replace("[显示答案]", "&nbsp;&nbsp;&nbsp;&nbsp;" + "正确答案:" + Answer);
                    // In practice mode the hidden value holds the converted answer text.
                    strFormat = strFormat.Replace("[答案]", Answer);
                }
                strFormat = strFormat.Replace("[分数]", strScore);
                // Fills the template's remaining tokens, including the Key span ids.
                strFormat = strFormat.Replace("[AllTestid]", strStyle);

                if (bExam)
                {
                    strFormat = strFormat.Replace("[显示解题思路URL]", "");
                    strFormat = strFormat.Replace("[显示解题思路]", "");
                }
                else
                {
                    bool BeHaveExplain = false;
                    // The Explain query runs only for a positive Eplid, and only in practice mode.
                    if (System.Convert.ToInt32(Eplid) > 0)
                    {
                        //数字，说明可能有解题思路，则检查
                        refSQL = "select Imgid,Explain from Explain WHERE Eplid={0}";
                        refSQL = string.Format(refSQL, Eplid);
                        DataTable dtExp = DbHelper.CreateDataTable(refSQL, TKID);
                        foreach (DataRow drExp in dtExp.Rows)
                        {
                            string Explain = ExamHelper.Text2Html(drExp["Explain"].ToString());
                            Imgid = System.Convert.ToInt32(drExp["Imgid"].ToString());
                            if (Imgid > 0)
                            {
                                this.SetImage(ref Explain, Imgid, TKID, ImgDir);
                            }
                            strFormat = strFormat.Replace("[显示解题思路URL]", "&nbsp;&nbsp;&nbsp;&nbsp;" + "解题思路");
                            strFormat = strFormat.Replace("[显示解题思路]", "<br>&nbsp;&nbsp;&nbsp;&nbsp;" + Explain);
                            BeHaveExplain = true;
                        }
                    }
                    // Blanks the explanation slots when no row supplied text.
                    if (!BeHaveExplain)
                    {
                        strFormat = strFormat.Replace("[显示解题思路URL]", "");
                        strFormat = strFormat.Replace("[显示解题思路]", "");
                    }
                }

                // Each question yields one row with a single 800-pixel cell.
                TableRow tableRow = new TableRow();
                TableCell tableCell = new TableCell();
                tableCell.Text = strFormat;
                tableCell.VerticalAlign = VerticalAlign.Middle;
                tableCell.Width = 800;
                tableRow.Cells.Add(tableCell);
                testTable.Rows.Add(tableRow);

                i++;
            }

            return testTable;           
        }

        /// <summary>
        /// 得到A1题型的选项
        /// </summary>
        /// <param name="AllTestid"></param>
        /// <param name="sFG">分隔符</param>
        /// <param name="sReply"></param>
        /// <param name="sSelectContent"></param>
        /// <returns></returns>
        public string GetATEST_Selects(string AllTestid,string sFG,string sReply, string sSelectContent)
        {
            // Builds one radio input with its label. All options of a question share the name
            // Reply_ plus the key, so the browser allows one choice and posts its letter. Example:
            // key "k", sFG "．", sReply "B" and content "x" give id Reply_k_B, value B and label
            // text "B．x".
            string refSelect = "<input type='radio' name='Reply_[AllTestid]' id='Reply_[AllTestid]_[答案]' value='[答案]' onclick='SetTestIcon1(color_[AllTestid],wait_[AllTestid], img_[AllTestid])'/><label for='Reply_[AllTestid]_[答案]'>[前导符号][选项内容]</label>";
            refSelect = refSelect.Replace("[AllTestid]", AllTestid);
            // sReply is used for both the id suffix and the posted value, so it must be unique
            // among a question's options.
            refSelect = refSelect.Replace("[答案]", sReply);
            refSelect = refSelect.Replace("[前导符号]", sReply + sFG);
            // The option text is inserted last, so bracketed tokens inside it are not touched by
            // the replaces in this method.
            refSelect = refSelect.Replace("[选项内容]", sSelectContent);
            return refSelect;
        }

        /// <summary>
        /// 生成A1型题目（训练用）
        /// </summary>
        /// <param name="Cptid"></param>
        /// <param name="Styleid"></param>
        /// <param name="Style"></param>
        /// <param name="TKID"></param>
        /// <returns></returns>
        public System.Web.UI.WebControls.Table CreateTrainATEST(int Cptid, int Styleid, string Style, int TKID)
        {
            // Builds the query as CreateTrainJDTEST does, joining ATest on ATestid and selecting
            // every column so that A to F are available.
            string sLS = AppInfo.GetMyLS();
            string refSQL = "";
            if (AppInfo.IsMyErr(sLS))
            {
                refSQL = "SELECT * FROM AllTest A,ATest B WHERE  A.Cptid={0} AND A.Styleid={1} AND A.TableID=B.ATestid AND lower(A.IsFav)='false'  LIMIT 5";
            }
            else
            {
                refSQL = sLS + " * FROM AllTest A,ATest B WHERE  A.Cptid={0} AND A.Styleid={1} AND A.TableID=B.ATestid AND lower(A.IsFav)='false' ";
            }
            // Braces inside sLS would break this string.Format call.
            refSQL = string.Format(refSQL, Cptid, Styleid);            
            // Practice mode, numbering from 1, with no exam file.
            return CreateATEST(refSQL, Styleid, Style, TKID, false, 0, "");  
        }

        /// <summary>
        /// Static and tied to the web request: the file path comes from
        /// HttpContext.Current.Server.MapPath, so it needs an active request context. Returns the
        /// rows of que run against one exam's own SQLite database.
        /// </summary>
        public static DataTable  GetTable(string que,string RandExamLogID)
        {
            // RandExamLogID 42 maps to ExamMaindb\RandExamLogTest_42.db, resolved by MapPath
            // against the current request.
            RandExamLogID = "RandExamLogTest_" + RandExamLogID + ".db";
            SQLiteConnection conn = new SQLiteConnection("UseUTF16Encoding=True;Data Source=" + HttpContext.Current.Server.MapPath("ExamMaindb\\" + RandExamLogID));
            SQLiteDataAdapter da = new SQLiteDataAdapter();
            // DataAdapter.Fill opens a closed connection itself and closes it again afterwards, so
            // no explicit Open is needed.
            da.SelectCommand = new SQLiteCommand(que, conn);
            DataSet ds = new DataSet();
            try
            {
                // Results land in a DataTable named "thc" inside a new DataSet.
                da.Fill(ds, "thc");
                conn.Close();
                //必选题按题库中的原编号出题，交卷时才能在题库中取到它的标准答案
                foreach (DataRow dr in ds.Tables["thc"].Rows) { dr["AllTestid"] = dr["OldAllTestid"]; dr["TableID"] = dr["OldTableID"]; }
                // The query must return OldAllTestid and OldTableID columns, because the loop
                // above copies them into AllTestid and TableID. If they are absent, the column
                // lookup throws ArgumentException, which the catch below wraps.
                return ds.Tables["thc"];
            }
            catch (Exception ex)
            {
                // Any failure in Fill or in the copy loop is rethrown with the SQL text and the
                // original message; the caught exception is not attached as InnerException.
                throw new Exception(string.Format("SQL语句：[{0}],错误信息：[{1}]", que, ex.Message));
            }
            finally
            {
                // Close runs on both the success and the failure path.
                conn.Close();
            }
        }


        /// <summary>
        /// Renders single-answer questions with up to six radio options A to F, following
        /// CreateJDTEST's flow. bExam, nowNum and RandExamLogID behave the same, and ATEST_Score
        /// supplies the score. The result set must also carry columns A to F.
        /// </summary>
        public Table CreateATEST(string sSQL, int Styleid, string Style, int TKID, bool bExam,int nowNum,string RandExamLogID)
        {
            Style = ExamHelper.ReplaceMarkChar(Style);
            string ImgDir = GetImgDir(TKID);
            Table testTable = new Table();
            //模板
            string sFormat = "<table width='100%' border='0' cellspacing='0' cellpadding='0'><tr ><td class='hangju'></td></tr><tr valign='top'><td class='neirong1'>第&nbsp;<span>[题号]</span>&nbsp;题&nbsp;<span id=color_[AllTestid] name=color_[AllTestid] style='color: #000000'>[题干]</span>&nbsp;&nbsp;&nbsp;<img id=img_[AllTestid] align='absmiddle' src='image/AddIcon.gif' style='cursor:hand' title='稍后再做' onclick='SetTestIcon(color_[AllTestid],wait_[AllTestid], img_[AllTestid])' /><span id=wait_[AllTestid] style='color: #00CC66; VISIBILITY: hidden; cursor:hand' title='取消标记' onclick='SetTestIcon(color_[AllTestid],wait_[AllTestid], img_[AllTestid])'>[稍候再做URL]</span><hr  class='xian2'/>[选项部分]<div class='daan'>";
            if (_showAnswer)
            {
                sFormat = sFormat + "<span style='color: #1085d0;cursor:hand' onclick='ShowKey(Key[AllTestid]_Answer)'>[显示答案URL]</span><span style='color: #3333CC;cursor:hand' onclick='ShowKey(Key[AllTestid]_Explain)'>[显示解题思路URL]</span><span id=Key[AllTestid]_Answer style='VISIBILITY: hidden;display:none'>[显示答案]</span><span id=Key[AllTestid]_Explain style='color: #00CC66;VISIBILITY: hidden;display:none'>[显示解题思路]</span>";
            }
            sFormat = sFormat + "<input name='Answer_[AllTestid]' type='hidden' id='Answer' value='[答案]'/><input name='Score_[AllTestid]' type='hidden' id='Score_[AllTestid]' value='[分数]'/></div></td></tr><tr ><td class='hangju' style='height: 5px'></td></tr></table>";
            // Runs after the optional spans are appended, so every cell gets the font size.
            sFormat = sFormat.Replace("<td", "<td style='font-size: 18px'");

            //测试题SQL命令
            string refSQL = "";

            DataTable resultDt = null;
            // An empty RandExamLogID reads through DbHelper; any other value reads the exam file
            // through GetTable.
            if (RandExamLogID == "")
            {
                resultDt = DbHelper.CreateDataTable(sSQL, TKID);
            }
            else
            {
                resultDt = GetTable(sSQL, RandExamLogID);
            }





            // Numbering starts at nowNum when it is positive, else at 1; the counter then rises by
            // one per row.
            int i = 1;
            if (nowNum > 0)
            {
                i = nowNum;
            }

            string strName;


            foreach (DataRow drData in resultDt.Rows)
            {
                string strAllTestid = drData["AllTestid"].ToString();
                string TableName = drData["TableName"].ToString();
                string TableID = drData["TableID"].ToString();
                string Id = "0";
                // Same key layout as the other Create* methods; every option radio of this
                // question is named Reply_ plus this key.
                string strStyle = string.Format(@"{0}_{1}_{2}_{3}_{4}_{5}_{6}", strAllTestid, TableName, TableID, Id, Styleid, Style,TKID);
                string MainTitle = ExamHelper.Text2Html(drData["MainTitle"].ToString());
                string A = ExamHelper.Text2Html(drData["A"].ToString());
                string B = ExamHelper.Text2Html(drData["B"].ToString());
                string C = ExamHelper.Text2Html(drData["C"].ToString());
                string D = ExamHelper.Text2Html(drData["D"].ToString());
                string E = ExamHelper.Text2Html(drData["E"].ToString());
                string F = ExamHelper.Text2Html(drData["F"].ToString());
                // The answer is used as stored, without Text2Html, unlike the stem and options. It
                // feeds both the hidden Answer_ value and the visible answer span.
                string Answer = drData["Answer"].ToString();
                string strScore = ATEST_Score.ToString();
                string Eplid = drData["Eplid"].ToString();
                int Imgid = System.Convert.ToInt32(drData["Imgid"].ToString());
                // The stem and all six options take images from the same Imgid; the answer is left
                // as is.
                if (Imgid > 0)
                {
                    this.SetImage(ref MainTitle, Imgid, TKID, ImgDir);
                    this.SetImage(ref A, Imgid, TKID, ImgDir);
                    this.SetImage(ref B, Imgid, TKID, ImgDir);
                    this.SetImage(ref C, Imgid, TKID, ImgDir);
                    this.SetImage(ref D, Imgid, TKID, ImgDir);
                    this.SetImage(ref E, Imgid, TKID, ImgDir);
                    this.SetImage(ref F, Imgid, TKID, ImgDir);
                }
                // Only non-empty options are emitted, in letter order, and every option after A is
                // preceded by <br>. An empty A makes the list start with a break, and a row with
                // no options gets an empty option area.
                strName = "";
                if (A != "")
                {
                    // Each call fills the key into the radio's name, id and onclick, so the
                    // options need no later key replace.
                    strName = strName + GetATEST_Selects(strStyle, "．", "A", A);
                }
                if (B != "")
                {
                    strName = strName + "<br>" + this.GetATEST_Selects(strStyle, "．", "B", B);
                }
                if (C != "")
                {
                    strName = strName + "<br>" + this.GetATEST_Selects(strStyle, "．", "C", C);
                }
                if (D != "")
                {
                    strName = strName + "<br>" + this.GetATEST_Selects(strStyle, "．", "D", D);
                }
                if (E != "")
                {
                    strName = strName + "<br>" + this.GetATEST_Selects(strStyle, "．", "E", E);
                }
                if (F != "")
                {
                    strName = strName + "<br>" + this.GetATEST_Selects(strStyle, "．", "F", F);
                }


                string strFormat = sFormat.Replace("[题号]", i.ToString());
                strFormat = strFormat.Replace("[题干]", MainTitle);
                strFormat = strFormat.Replace("[稍候再做URL]", "&nbsp;&nbsp;&nbsp;&nbsp;" + "稍候再做");
                // The option block is placed before the key replace, and any bracketed text in it
                // is exposed to the replaces that follow.
                strFormat = strFormat.Replace("[选项部分]", strName);
                // Exam mode strips the answer from both the hidden input and the span.
                if (bExam)
                {
                    strFormat = strFormat.Replace("[显示答案URL]", "");
                    strFormat = strFormat.Replace("[显示答案]", "");
                    strFormat = strFormat.Replace("[答案]", "");
                }
                else
                {
                    strFormat = strFormat.Replace("[显示答案URL]", "显示答案");
                    strFormat = strFormat.Replace("[显示答案]", "&nbsp;&nbsp;&nbsp;&nbsp;" + "正确答案:" + Answer);
                    strFormat = strFormat.Replace("[答案]", Answer);
                }
                // Score text comes from ATEST_Score as it stands during this call.
                strFormat = strFormat.Replace("[分数]", strScore);
                // Fills the template's own key tokens, including the Key span ids used by ShowKey.
                strFormat = strFormat.Replace("[AllTestid]", strStyle);
                
               
                if (bExam)
                {
                    strFormat = strFormat.Replace("[显示解题思路URL]", "");
                    strFormat = strFormat.Replace("[显示解题思路]", "");
                }
                else
                {
                    bool BeHaveExplain = false;
                    // Eplid must be integer text, or ToInt32 throws; zero or less skips the
                    // lookup.
                    if (System.Convert.ToInt32(Eplid) > 0)
                    {
                        //数字，说明可能有解题思路，则检查
                        refSQL = "select Imgid,Explain from Explain WHERE Eplid={0}";
                        refSQL = string.Format(refSQL, Eplid);
                        DataTable dtExp = DbHelper.CreateDataTable(refSQL, TKID);
                        foreach (DataRow drExp in dtExp.Rows)
                        {
                            string Explain = ExamHelper.Text2Html(drExp["Explain"].ToString());
                            // The explanation row's own Imgid decides whether its markers are
                            // rewritten.
                            Imgid = System.Convert.ToInt32(drExp["Imgid"].ToString());
                            if (Imgid > 0)
                            {
                                this.SetImage(ref Explain, Imgid, TKID, ImgDir);
                            }
                            strFormat = strFormat.Replace("[显示解题思路URL]", "&nbsp;&nbsp;&nbsp;&nbsp;" + "解题思路");
                            strFormat = strFormat.Replace("[显示解题思路]", "<br>&nbsp;&nbsp;&nbsp;&nbsp;" + Explain);
                            BeHaveExplain = true;
                        }
                    }
                    // Clears the explanation slots when nothing was found.
                    if (!BeHaveExplain)
                    {
                        strFormat = strFormat.Replace("[显示解题思路URL]", "");
                        strFormat = strFormat.Replace("[显示解题思路]", "");
                    }
                }

                // One row and one 800-pixel cell per question.
                TableRow tableRow = new TableRow();
                TableCell tableCell = new TableCell();
                tableCell.Text = strFormat;
                tableCell.VerticalAlign = VerticalAlign.Middle;
                tableCell.Width = 800;
                tableRow.Cells.Add(tableCell);
                testTable.Rows.Add(tableRow);

                i++;
            }

            return testTable;
        }

        /// <summary>
        /// Same markup as GetATEST_Selects but with checkboxes, so several options of one question
        /// can be ticked. Each ticked letter is posted under the shared name Reply_ plus the key.
        /// </summary>
        public string GetXTEST_Selects(string AllTestid, string sFG, string sReply, string sSelectContent)
        {
            string refSelect = "<input type='checkbox' name='Reply_[AllTestid]' id='Reply_[AllTestid]_[答案]' value='[答案]'  onclick='SetTestIcon1(color_[AllTestid],wait_[AllTestid], img_[AllTestid])'/><label for='Reply_[AllTestid]_[答案]'>[前导符号][选项内容]</label>";
            refSelect = refSelect.Replace("[AllTestid]", AllTestid);
            // The letter is the id suffix and the posted value; duplicate letters would produce
            // duplicate element ids.
            refSelect = refSelect.Replace("[答案]", sReply);
            refSelect = refSelect.Replace("[前导符号]", sReply + sFG);
            refSelect = refSelect.Replace("[选项内容]", sSelectContent);
            return refSelect;
        }

        /// <summary>
        /// 生成X型题目（训练用）
        /// </summary>
        /// <param name="Cptid"></param>
        /// <param name="Styleid"></param>
        /// <param name="Style"></param>
        /// <param name="TKID"></param>
        /// <returns></returns>
        public System.Web.UI.WebControls.Table CreateTrainXTEST(int Cptid, int Styleid, string Style, int TKID)
        {
            // Builds the query as the other Train* methods do, joining XTEST on XTESTid and
            // selecting every column for options A to F.
            string sLS = AppInfo.GetMyLS();
            string refSQL = "";
            if (AppInfo.IsMyErr(sLS))
            {
                refSQL = "SELECT * FROM AllTest A,XTEST B WHERE  A.Cptid={0} AND A.Styleid={1} AND A.TableID=B.XTESTid AND lower(A.IsFav)='false'  LIMIT 5";
            }
            else
            {
                refSQL = sLS + " * FROM AllTest A,XTEST B WHERE  A.Cptid={0} AND A.Styleid={1} AND A.TableID=B.XTESTid AND lower(A.IsFav)='false' ";
            }
            // Only Cptid and Styleid are formatted in, so braces in sLS would throw.
            refSQL = string.Format(refSQL, Cptid, Styleid);
            // Practice mode, numbering from 1, reading through DbHelper.
            return CreateXTEST(refSQL, Styleid, Style, TKID, false, 0, "");             
        }

        /// <summary>
        /// Checkbox counterpart of CreateATEST, with the same flow and columns. Options come from
        /// GetXTEST_Selects, the answer text goes through Text2Html, and the score is XTEST_Score.
        /// </summary>
        public Table CreateXTEST(string sSQL, int Styleid, string Style, int TKID, bool bExam, int nowNum, string RandExamLogID)
        {
            Style = ExamHelper.ReplaceMarkChar(Style);
            string ImgDir = GetImgDir(TKID);
            Table testTable = new Table();
            //模板
            string sFormat = "<table width='100%' border='0' cellspacing='0' cellpadding='0'><tr ><td class='hangju'></td></tr><tr valign='top'><td class='neirong1'>第&nbsp;<span>[题号]</span>&nbsp;题&nbsp;<span id=color_[AllTestid] name=color_[AllTestid] style='color: #000000'>[题干]</span>&nbsp;&nbsp;&nbsp;<img id=img_[AllTestid] align='absmiddle' src='image/AddIcon.gif' style='cursor:hand' title='稍后再做' onclick='SetTestIcon(color_[AllTestid],wait_[AllTestid], img_[AllTestid])' /><span id=wait_[AllTestid] style='color: #00CC66; VISIBILITY: hidden; cursor:hand' title='取消标记' onclick='SetTestIcon(color_[AllTestid],wait_[AllTestid], img_[AllTestid])'>[稍候再做URL]</span><hr  class='xian2'/>[选项部分]<div class='daan'>";
            if (_showAnswer)
            {
                sFormat = sFormat + "<span style='color: #1085d0;cursor:hand' onclick='ShowKey(Key[AllTestid]_Answer)'>[显示答案URL]</span><span style='color: #3333CC;cursor:hand' onclick='ShowKey(Key[AllTestid]_Explain)'>[显示解题思路URL]</span><span id=Key[AllTestid]_Answer style='VISIBILITY: hidden;display:none'>[显示答案]</span><span id=Key[AllTestid]_Explain style='color: #00CC66;VISIBILITY: hidden;display:none'>[显示解题思路]</span>";
            }
            sFormat = sFormat + "<input name='Answer_[AllTestid]' type='hidden' id='Answer' value='[答案]'/><input name='Score_[AllTestid]' type='hidden' id='Score_[AllTestid]' value='[分数]'/></div></td></tr><tr ><td class='hangju' style='height: 5px'></td></tr></table>";
            // The font-size rewrite runs after the template is complete.
            sFormat = sFormat.Replace("<td", "<td style='font-size: 18px'");

            //测试题SQL命令
            string refSQL = "";

            DataTable resultDt = null;
            // An empty RandExamLogID reads through DbHelper; otherwise GetTable reads the exam's
            // file.
            if (RandExamLogID == "")
            {
                resultDt = DbHelper.CreateDataTable(sSQL, TKID);
            }
            else
            {
                resultDt = GetTable(sSQL, RandExamLogID);
            }




            // A positive nowNum continues numbering; otherwise it starts at 1.
            int i = 1;
            if (nowNum > 0)
            {
                i = nowNum;
            }
            string strName;
 
            foreach (DataRow drData in resultDt.Rows)
            {
                string strAllTestid = drData["AllTestid"].ToString();
                string TableName = drData["TableName"].ToString();
                string TableID = drData["TableID"].ToString();
                string Id = "0";
                // The key carries "0" in the sub-item slot, as with the other single-question
                // types.
                string strStyle = string.Format(@"{0}_{1}_{2}_{3}_{4}_{5}_{6}", strAllTestid, TableName, TableID, Id, Styleid, Style,TKID);
                string MainTitle = ExamHelper.Text2Html(drData["MainTitle"].ToString());
                string A = ExamHelper.Text2Html(drData["A"].ToString());
                string B = ExamHelper.Text2Html(drData["B"].ToString());
                string C = ExamHelper.Text2Html(drData["C"].ToString());
                string D = ExamHelper.Text2Html(drData["D"].ToString());
                string E = ExamHelper.Text2Html(drData["E"].ToString());
                string F = ExamHelper.Text2Html(drData["F"].ToString());
                // Unlike CreateATEST, the answer here is converted by Text2Html before it reaches
                // the hidden input and the span.
                string Answer = ExamHelper.Text2Html(drData["Answer"].ToString());
                string strScore = XTEST_Score.ToString();
                string Eplid = drData["Eplid"].ToString();
                int Imgid = System.Convert.ToInt32(drData["Imgid"].ToString());
                // A positive Imgid rewrites markers in the stem and all six options.
                if (Imgid > 0)
                {
                    this.SetImage(ref MainTitle, Imgid, TKID, ImgDir);
                    this.SetImage(ref A, Imgid, TKID, ImgDir);
                    this.SetImage(ref B, Imgid, TKID, ImgDir);
                    this.SetImage(ref C, Imgid, TKID, ImgDir);
                    this.SetImage(ref D, Imgid, TKID, ImgDir);
                    this.SetImage(ref E, Imgid, TKID, ImgDir);
                    this.SetImage(ref F, Imgid, TKID, ImgDir);
                }
                // Options are appended in letter order; empty ones are skipped, and each one after
                // A gets a leading <br>.
                strName = "";
                if (A != "")
                {
                    // The checkboxes already carry the filled key from GetXTEST_Selects.
                    strName = strName + GetXTEST_Selects(strStyle, "．", "A", A);
                }
                if (B != "")
                {
                    strName = strName + "<br>" + this.GetXTEST_Selects(strStyle, "．", "B", B);
                }
                if (C != "")
                {
                    strName = strName + "<br>" + this.GetXTEST_Selects(strStyle, "．", "C", C);
                }
                if (D != "")
                {
                    strName = strName + "<br>" + this.GetXTEST_Selects(strStyle, "．", "D", D);
                }
                if (E != "")
                {
                    strName = strName + "<br>" + this.GetXTEST_Selects(strStyle, "．", "E", E);
                }
                if (F != "")
                {
                    strName = strName + "<br>" + this.GetXTEST_Selects(strStyle, "．", "F", F);
                }

                string strFormat = sFormat.Replace("[题号]", i.ToString());
                strFormat = strFormat.Replace("[题干]", MainTitle);
                strFormat = strFormat.Replace("[稍候再做URL]", "&nbsp;&nbsp;&nbsp;&nbsp;" + "稍候再做");
                strFormat = strFormat.Replace("[选项部分]", strName);

                // Exam mode blanks the answer in both places.
                if (bExam)
                {
                    strFormat = strFormat.Replace("[显示答案URL]", "");
                    strFormat = strFormat.Replace("[显示答案]", "");
                    strFormat = strFormat.Replace("[答案]", "");
                }
                else
                {
                    strFormat = strFormat.Replace("[显示答案URL]", "显示答案");
                    strFormat = strFormat.Replace("[显示答案]", "&nbsp;&nbsp;&nbsp;&nbsp;" + "正确答案:" + Answer);
                    strFormat = strFormat.Replace("[答案]", Answer);
                }
                strFormat = strFormat.Replace("[分数]", strScore);
                // This key replace covers the template's ids and the Key span ids.
                strFormat = strFormat.Replace("[AllTestid]", strStyle);
               
                if (bExam)
                {
                    strFormat = strFormat.Replace("[显示解题思路URL]", "");
                    strFormat = strFormat.Replace("[显示解题思路]", "");
                }
                else
                {
                    bool BeHaveExplain = false;
                    // Explanation lookup, only for a positive numeric Eplid.
                    if (System.Convert.ToInt32(Eplid) > 0)
                    {
                        //数字，说明可能有解题思路，则检查
                        refSQL = "select Imgid,Explain from Explain WHERE Eplid={0}";
                        refSQL = string.Format(refSQL, Eplid);
                        DataTable dtExp = DbHelper.CreateDataTable(refSQL, TKID);
                        foreach (DataRow drExp in dtExp.Rows)
                        {
                            string Explain = ExamHelper.Text2Html(drExp["Explain"].ToString());
                            Imgid = System.Convert.ToInt32(drExp["Imgid"].ToString());
                            if (Imgid > 0)
                            {
                                this.SetImage(ref Explain, Imgid, TKID, ImgDir);
                            }
                            strFormat = strFormat.Replace("[显示解题思路URL]", "&nbsp;&nbsp;&nbsp;&nbsp;" + "解题思路");
                            strFormat = strFormat.Replace("[显示解题思路]", "<br>&nbsp;&nbsp;&nbsp;&nbsp;" + Explain);
                            BeHaveExplain = true;
                        }
                    }
                    // Removes the explanation placeholders when no row filled them.
                    if (!BeHaveExplain)
                    {
                        strFormat = strFormat.Replace("[显示解题思路URL]", "");
                        strFormat = strFormat.Replace("[显示解题思路]", "");
                    }
                }

                // One row and one 800-pixel cell per question.
                TableRow tableRow = new TableRow();
                TableCell tableCell = new TableCell();
                tableCell.Text = strFormat;
                tableCell.VerticalAlign = VerticalAlign.Middle;
                tableCell.Width = 800;
                tableRow.Cells.Add(tableCell);
                testTable.Rows.Add(tableRow);


                // Advances the question number for the next row.
                i++;            
            }

            return testTable;
        }

        /// <summary>
        /// 生成B题目（训练用）
        /// </summary>
        /// <param name="Cptid"></param>
        /// <param name="Styleid"></param>
        /// <param name="Style"></param>
        /// <param name="TKID"></param>
        /// <returns></returns>
        public System.Web.UI.WebControls.Table CreateTrainBTEST(int Cptid, int Styleid, string Style, int TKID)
        {
            // Builds the BTest query like the other Train* methods, selecting every column so that
            // the shared options A to F and the stem are available.
            string sLS = AppInfo.GetMyLS();
            string refSQL = "";
            if (AppInfo.IsMyErr(sLS))
            {
                refSQL = "SELECT * FROM AllTest A,BTest B WHERE  A.Cptid={0} AND A.Styleid={1} AND A.TableID=B.BTestid AND lower(A.IsFav)='false'  LIMIT 5";
            }
            else
            {
                refSQL = sLS + " * FROM AllTest A,BTest B WHERE  A.Cptid={0} AND A.Styleid={1} AND A.TableID=B.BTestid AND lower(A.IsFav)='false' ";
            }
            // Braces inside sLS would make this string.Format throw.
            refSQL = string.Format(refSQL, Cptid, Styleid);
            // CreateBTEST takes no nowNum, so practice numbering always starts at 1.
            return CreateBTEST(refSQL, Styleid, Style, TKID, false, "");            
        }

        /// <summary>
        /// Renders groups of sub-questions that share one option list. Each row of sSQL is a group;
        /// its BTestItem rows, ordered by ItemOrder, become numbered sub-questions answered through
        /// a drop-down. Numbering starts at 1 and keeps rising across groups, so a second group
        /// continues from the first. Each sub-question carries its own hidden Answer_ and Score_
        /// inputs under a key built from its BTestItemID.
        /// </summary>
        public Table CreateBTEST(string sSQL, int Styleid, string Style, int TKID, bool bExam,string RandExamLogID)
        {
            // Style goes through ReplaceMarkChar before it enters any key.
            Style = ExamHelper.ReplaceMarkChar(Style);
            string ImgDir = GetImgDir(TKID);
            Table testTable = new Table();
            //模板
            string sFormat1 = "<tr><td>第&nbsp;<span>[题号]</span>&nbsp;题&nbsp;<span id=color_[AllTestid] name=color_[AllTestid] style='color: #000000'>[题干]</span>&nbsp;&nbsp;&nbsp;<img id=img_[AllTestid] align='absmiddle' src='image/AddIcon.gif' style='cursor:hand' title='稍后再做' onclick='SetTestIcon(color_[AllTestid],wait_[AllTestid], img_[AllTestid])' /><span id=wait_[AllTestid] style='color: #00CC66; VISIBILITY: hidden; cursor:hand' title='取消标记' onclick='SetTestIcon(color_[AllTestid],wait_[AllTestid], img_[AllTestid])'>[稍候再做URL]</span></td><td align='right'><select name='Reply_[AllTestid]'  onchange='SetTestIcon1(color_[AllTestid],wait_[AllTestid], img_[AllTestid])'><option value='?'>答案</option><option value='A'>A</option><option value='B'>B</option><option value='C'>C</option><option value='D'>D</option><option value='E'>E</option></select><input name='Answer_[AllTestid]' type='hidden' id='Answer' value='[答案]'/><input name='Score_[AllTestid]' type='hidden' id='Score_[AllTestid]' value='[分数]'/></td></tr>";
            // sFormat1 is the line for one sub-question. Its select starts on the "?" entry,
            // offers the letters A to E, and every cell gets the 18px font size.
            sFormat1 = sFormat1.Replace("<td", "<td style='font-size: 18px'");
            // sFormatOther is the group frame. [总题号] takes the number range, [总题干] the shared
            // stem, [选项部分] the shared options as plain text, and [题干] the joined sub-question
            // lines; the answer spans sit below.
            string sFormatOther = "<table class='neirong1' width='100%' border='0' cellspacing='0' cellpadding='0'><tr ><td class='hangju'></td></tr><tr valign='top'><td ><strong>[总题号]</strong>[总题干]</td></tr><tr valign='top'><td>[选项部分]<hr  class='xian2'/></td></tr><tr valign='top'><td>[题干]</td></tr><tr><td colspan='2'><div class='daan'>";
            if (_showAnswer)
            {
                sFormatOther = sFormatOther + "<span style='color: #1085d0;cursor:hand' onclick='ShowKey(Key[AllTestid]_Answer)'>[显示答案URL]</span><span style='color: #3333CC;cursor:hand' onclick='ShowKey(Key[AllTestid]_Explain)'>[显示解题思路URL]</span><span id=Key[AllTestid]_Answer style='VISIBILITY: hidden;display:none'>[显示答案]</span><span id=Key[AllTestid]_Explain style='color: #00CC66;VISIBILITY: hidden;display:none'>[显示解题思路]</span>";
            }
            // The frame itself has no hidden inputs; those live in each sub-question line.
            sFormatOther = sFormatOther + "</div></td></tr></table>";
            sFormatOther = sFormatOther.Replace("<td", "<td style='font-size: 18px'");

            //测试题SQL命令
            string refSQL = "";




            DataTable resultDt = null;
            // An empty RandExamLogID reads groups through DbHelper; otherwise GetTable reads the
            // exam file.
            if (RandExamLogID == "")
            {
                resultDt = DbHelper.CreateDataTable(sSQL, TKID);
            }
            else
            {
                resultDt = GetTable(sSQL, RandExamLogID);
            }



            // There is no nowNum here: the counter starts at 1 on every call and advances once per
            // sub-question, not once per group.
            int i = 1;

            string strName;


            foreach (DataRow drData in resultDt.Rows)
            {
                #region 构造备选选项--开始
                string strAllTestid = drData["AllTestid"].ToString();
                string TableName = drData["TableName"].ToString();
                string TableID = drData["TableID"].ToString();
                string Id = "0";
                // Group-level key with "0" in the sub-item slot. The item loop below overwrites
                // it, so after the loop it holds the last item's key.
                string strStyle = string.Format(@"{0}_{1}_{2}_{3}_{4}_{5}_{6}", strAllTestid, TableName, TableID, Id, Styleid, Style, TKID);
                string MainTitle = ExamHelper.Text2Html(drData["MainTitle"].ToString());
                string A = ExamHelper.Text2Html(drData["A"].ToString());
                string B = ExamHelper.Text2Html(drData["B"].ToString());
                string C = ExamHelper.Text2Html(drData["C"].ToString());
                string D = ExamHelper.Text2Html(drData["D"].ToString());
                string E = ExamHelper.Text2Html(drData["E"].ToString());
                string F = ExamHelper.Text2Html(drData["F"].ToString());
                // Every sub-question of every group gets this one score value.
                string strScore = BTEST_Score.ToString();
                string Eplid = drData["Eplid"].ToString();
                // The group's Imgid also applies to each item title inside the loop below.
                int Imgid = System.Convert.ToInt32(drData["Imgid"].ToString());
                if (Imgid > 0)
                {
                    this.SetImage(ref MainTitle, Imgid, TKID, ImgDir);
                    this.SetImage(ref A, Imgid, TKID, ImgDir);
                    this.SetImage(ref B, Imgid, TKID, ImgDir);
                    this.SetImage(ref C, Imgid, TKID, ImgDir);
                    this.SetImage(ref D, Imgid, TKID, ImgDir);
                    this.SetImage(ref E, Imgid, TKID, ImgDir);
                    this.SetImage(ref F, Imgid, TKID, ImgDir);
                }
                string AnswerList = "";
                string strFormat1 = "";
                strName = "";
                // ItemNum records the group's first number for the range header, e.g. 4 when the
                // previous group ended at 3.
                int ItemNum = i;
                // Items are always read through DbHelper, even for exam rows, and looked up by the
                // group's TableID. After GetTable, that TableID is already the original bank id.
                string SqlB = "SELECT * FROM BTestItem WHERE BTestID={0} ORDER BY ItemOrder";
                SqlB = string.Format(SqlB, TableID);
                DataTable dt = DbHelper.CreateDataTable(SqlB, TKID);
                foreach (DataRow dr2 in dt.Rows)
                {
                    string strAnswer = dr2["Answer"].ToString();
                    string strMainTitle = ExamHelper.Text2Html(dr2["Btitle"].ToString());

                    string TableID2 = dr2["BTestItemID"].ToString();
                    // Sub-question key, with BTestItemID in the fourth slot, e.g.
                    // "12_BTEST_7_55_3_s_2", so each drop-down posts as its own Reply_ field.
                    strStyle = string.Format(@"{0}_{1}_{2}_{3}_{4}_{5}_{6}", strAllTestid, TableName, TableID, TableID2, Styleid, Style, TKID);

                    // Markers in the item title are rewritten with the group's Imgid first and
                    // then with the item's own Imgid, so pictures from either source are resolved.
                    if (Imgid > 0)
                    {
                        this.SetImage(ref strMainTitle, Imgid, TKID, ImgDir);
                    }
                    // A NULL item Imgid becomes "" and makes ToInt32 throw FormatException.
                    int ItemImgid = System.Convert.ToInt32(dr2["Imgid"].ToString());
                    if (ItemImgid > 0)
                    {
                        this.SetImage(ref strMainTitle, ItemImgid, TKID, ImgDir);
                    }
                    // Builds answer text such as "1．A；2．C；" from the running number;
                    // Convert.ToString on a string returns it unchanged.
                    AnswerList = Convert.ToString(AnswerList) + i.ToString() + "．" + strAnswer + "；";
                    strFormat1 = sFormat1.Replace("[题号]", i.ToString());
                    strFormat1 = strFormat1.Replace("[题干]", strMainTitle);
                    strFormat1 = strFormat1.Replace("[稍候再做URL]", "&nbsp;&nbsp;&nbsp;&nbsp;" + "稍候再做");
                    // The item's key is filled here, before the line is joined into the group, so
                    // the frame's later key replace finds no tokens left in the item lines.
                    strFormat1 = strFormat1.Replace("[AllTestid]", strStyle);

                    // Exam mode empties each item's hidden Answer_ value; the score is still
                    // written.
                    if (bExam)
                    {
                        strFormat1 = strFormat1.Replace("[答案]", "");
                    }
                    else
                    {
                        strFormat1 = strFormat1.Replace("[答案]", strAnswer);
                    }
                    strFormat1 = strFormat1.Replace("[分数]", strScore);

                    // Item lines are concatenated in ItemOrder order into the text that fills the
                    // frame's [题干] slot.
                    strName = strName + strFormat1;
                    i++;
                }

                if (AnswerList.Length > 0)
                {
                    // Drops the trailing full-width semicolon, so "1．A；2．C；" becomes "1．A；2．C". An
                    // empty list is skipped, so Remove is never given a negative index.
                    AnswerList = AnswerList.Remove(AnswerList.Length - "；".Length, "；".Length);
                }

                // Range from the group's first number to its last: three items starting at 4 give
                // a 4～6 header, and a group with no items gives 4～3.
                string strNumberOther = string.Format("（{0}～{1}题共用备选答案）<br>", ItemNum, i - 1);
                string XuanXiang = "";
                // The shared options are listed as plain "A．text" lines, not inputs; answers are
                // chosen in each item's drop-down instead. Empty options are skipped, and each
                // listed one after the first starts with <br>.
                if (A != "")
                {
                    XuanXiang = XuanXiang + "A．" + A;
                }
                if (B != "")
                {
                    XuanXiang = XuanXiang + "<br>B．" + B;
                }
                if (C != "")
                {
                    XuanXiang = XuanXiang + "<br>C．" + C;
                }
                if (D != "")
                {
                    XuanXiang = XuanXiang + "<br>D．" + D;
                }
                if (E != "")
                {
                    XuanXiang = XuanXiang + "<br>E．" + E;
                }
                if (F != "")
                {
                    XuanXiang = XuanXiang + "<br>F．" + F;
                }
                #endregion
                #region 其它内容

                #region 构造-答案部分
                // The frame is filled from a fresh copy of sFormatOther for each group.
                string strFormatOther = sFormatOther.Replace("[总题号]", strNumberOther);
                strFormatOther = strFormatOther.Replace("[总题干]", MainTitle);
                strFormatOther = strFormatOther.Replace("[选项部分]", XuanXiang);
                strFormatOther = strFormatOther.Replace("[题干]", strName);
                if (bExam)
                {
                    strFormatOther = strFormatOther.Replace("[显示答案URL]", "");
                    strFormatOther = strFormatOther.Replace("[显示答案]", "");
                }
                else
                {
                    strFormatOther = strFormatOther.Replace("[显示答案URL]", "显示答案");
                    // Practice mode shows the joined AnswerList once for the whole group rather
                    // than per item.
                    strFormatOther = strFormatOther.Replace("[显示答案]", "&nbsp;&nbsp;&nbsp;&nbsp;" + "正确答案:" + AnswerList);
                }
                // strStyle holds the last sub-question's key here, or the group key when there
                // were no items, so the group's answer and explanation spans use that id.
                strFormatOther = strFormatOther.Replace("[AllTestid]", strStyle);
                #endregion
                #region 构造-解题思路部分
                // Exam mode drops the explanation without querying the Explain table.
                if (bExam)
                {
                    strFormatOther = strFormatOther.Replace("[显示解题思路URL]", "");
                    strFormatOther = strFormatOther.Replace("[显示解题思路]", "");
                }
                else
                {
                    bool BeHaveExplain = false;
                    // Eplid comes from the group row and must be integer text; zero or less skips
                    // the lookup.
                    if (System.Convert.ToInt32(Eplid) > 0)
                    {
                        //数字，说明可能有解题思路，则检查
                        refSQL = "select Imgid,Explain from Explain WHERE Eplid={0}";
                        refSQL = string.Format(refSQL, Eplid);
                        DataTable dtExp = DbHelper.CreateDataTable(refSQL, TKID);
                        foreach (DataRow drExp in dtExp.Rows)
                        {
                            string Explain = ExamHelper.Text2Html(drExp["Explain"].ToString());
                            // The explanation row's own Imgid decides whether its markers are
                            // rewritten.
                            Imgid = System.Convert.ToInt32(drExp["Imgid"].ToString());
                            if (Imgid > 0)
                            {
                                this.SetImage(ref Explain, Imgid, TKID, ImgDir);
                            }
                            strFormatOther = strFormatOther.Replace("[显示解题思路URL]", "&nbsp;&nbsp;&nbsp;&nbsp;" + "解题思路");
                            strFormatOther = strFormatOther.Replace("[显示解题思路]", "<br>&nbsp;&nbsp;&nbsp;&nbsp;" + Explain);
                            BeHaveExplain = true;
                        }
                    }
                    // Blanks the explanation slots when no row supplied text.
                    if (!BeHaveExplain)
                    {
                        strFormatOther = strFormatOther.Replace("[显示解题思路URL]", "");
                        strFormatOther = strFormatOther.Replace("[显示解题思路]", "");
                    }
                }
                #endregion
                #endregion
                // One table row and one 800-pixel cell per group, not per sub-question.
                TableRow tableRow = new TableRow();
                TableCell tableCell = new TableCell();
                tableCell.Text = strFormatOther;
                tableCell.VerticalAlign = VerticalAlign.Middle;
                tableCell.Width = 800;
                tableRow.Cells.Add(tableCell);
                testTable.Rows.Add(tableRow);

            }


            return testTable;
        }

        #region 组册A3题型选项
        /// <summary>
        /// Checkbox markup identical to GetXTEST_Selects. CreateA3TEST uses it for every option of
        /// every sub-question, including G to O, so several letters can be ticked and posted under
        /// one Reply_ name.
        /// </summary>
        public string GetA3TEST_Selects(string AllTestid, string sFG, string sReply, string sSelectContent)
        {
            string refSelect = "<input type='checkbox' name='Reply_[AllTestid]' id='Reply_[AllTestid]_[答案]' value='[答案]'  onclick='SetTestIcon1(color_[AllTestid],wait_[AllTestid], img_[AllTestid])'/><label for='Reply_[AllTestid]_[答案]'>[前导符号][选项内容]</label>";
            refSelect = refSelect.Replace("[AllTestid]", AllTestid);
            refSelect = refSelect.Replace("[答案]", sReply);
            refSelect = refSelect.Replace("[前导符号]", sReply + sFG);
            refSelect = refSelect.Replace("[选项内容]", sSelectContent);
            return refSelect;
        }
        #endregion

        #region 生成A3型题目（训练用）
        /// <summary>
        /// Builds the A3Test query the same way as the other Train* methods. It always calls
        /// CreateA3TEST with bExam false and an empty RandExamLogID, whatever value arrives in
        /// bExam.
        /// </summary>
        public Table CreateTrainA3TEST(int Cptid, int Styleid, string Style,int TKID, bool bExam)
        {
            string sLS = AppInfo.GetMyLS();
            string refSQL = "";
            if (AppInfo.IsMyErr(sLS))
            {
                refSQL = "SELECT * FROM AllTest A,A3Test B WHERE  A.Cptid={0} AND A.Styleid={1} AND A.TableID=B.A3Testid AND lower(A.IsFav)='false'  LIMIT 5";
            }
            else
            {
                refSQL = sLS + " * FROM AllTest A,A3Test B WHERE  A.Cptid={0} AND A.Styleid={1} AND A.TableID=B.A3Testid AND lower(A.IsFav)='false' ";
            }
            // Braces inside sLS would make this format call throw.
            refSQL = string.Format(refSQL, Cptid, Styleid);
            return CreateA3TEST(refSQL, Styleid, Style, TKID, false, "");            
        }
        #endregion 生成A3型题目（训练用）

        #region 作成A3试题集（sSQL为有效的SELECT语句）
        /// <summary>
        /// Renders groups of sub-questions that share one stem, FrontTitle. Each sSQL row is a
        /// group, and its A3TestItem rows, ordered by ItemOrder, become numbered sub-questions with
        /// checkbox options. As in CreateBTEST, numbering runs on from 1 across groups, and each
        /// sub-question gets its own key with A3TestItemID plus hidden Answer_ and Score_ inputs.
        /// </summary>
        public Table CreateA3TEST(string sSQL, int Styleid, string Style,int TKID, bool bExam,string RandExamLogID)
        {
            Style = ExamHelper.ReplaceMarkChar(Style);
            string ImgDir = GetImgDir(TKID);
            Table testTable = new Table();
            //模板
            string sFormat = "<table width='100%' border='0' cellspacing='0' cellpadding='0'><tr ><td class='hangju'></td></tr><tr valign='top'><td class='neirong1'><strong>[总题号]<br></strong>[总题干]<hr  class='xian2'/>[试题]<div class='daan'>";
            // The frame holds the range header, the shared stem and [试题], the joined sub-question
            // blocks. Its answer spans show the whole group's answer list.
            if (_showAnswer)
            {
                sFormat = sFormat + "<span style='color: #1085d0;cursor:hand' onclick='ShowKey(Key[AllTestid]_Answer)'>[显示答案URL]</span><span style='color: #3333CC;cursor:hand' onclick='ShowKey(Key[AllTestid]_Explain)'>[显示解题思路URL]</span><span id=Key[AllTestid]_Answer style='VISIBILITY: hidden;display:none'>[显示答案]</span><span id=Key[AllTestid]_Explain style='color: #00CC66;VISIBILITY: hidden;display:none'>[显示解题思路]</span>";
            }
            sFormat = sFormat + "</div></td></tr><tr ><td class='hangju' style='height: 5px'></td></tr></table>";
            // The font-size rewrite touches only the frame's cells; the item blocks built below
            // contain no td.
            sFormat = sFormat.Replace("<td", "<td style='font-size: 18px'");

            //测试题SQL命令
            string refSQL = "";

            DataTable resultDt = null;
            // An empty RandExamLogID reads groups through DbHelper; otherwise GetTable reads the
            // exam file.
            if (RandExamLogID == "")
            {
                resultDt = DbHelper.CreateDataTable(sSQL, TKID);
            }
            else
            {
                resultDt = GetTable(sSQL, RandExamLogID);
            }

            // Counter across all groups of this call. There is no nowNum, so it starts at 1.
            int i = 1;
            string strNumberOther;
            string strName;
            string strNamea;
            string AnswerList = "";
            // strName1 to strName9 hold options G to O. They live outside the loops and are
            // refreshed only for items with ItemNum above 6, which is also the only case in which
            // they are read. An item with six or fewer options therefore never shows another
            // item's G to O.
            string strName1 = "";
            string strName2 = "";
            string strName3 = "";
            string strName4 = "";
            string strName5 = "";
            string strName6 = "";
            string strName7 = "";
            string strName8 = "";
            string strName9 = "";

            foreach (DataRow drData in resultDt.Rows)
            {
                string strAllTestid = drData["AllTestid"].ToString();
                string TableName = drData["TableName"].ToString();
                string TableID = drData["TableID"].ToString();
                string Id = "0";
                // Group key with "0" in the sub-item slot; it is replaced per item inside the
                // loop.
                string strStyle = string.Format(@"{0}_{1}_{2}_{3}_{4}_{5}_{6}", strAllTestid, TableName, TableID, Id, Styleid, Style, TKID);
                string FrontTitle = ExamHelper.Text2Html(drData["FrontTitle"].ToString());
                // Every sub-question in every group gets this same score.
                string strScore = A3TEST_Score.ToString();
                string Eplid = drData["Eplid"].ToString();
                // The group's Imgid rewrites markers in the shared stem here, and in each item's
                // title and options below.
                int Imgid = System.Convert.ToInt32(drData["Imgid"].ToString());
                if (Imgid > 0)
                {
                    this.SetImage(ref FrontTitle, Imgid, TKID, ImgDir);
                }

                string strAnswer;
                string strMainTitle;
                string A;
                string B;
                string C;
                string D;
                string E;
                string F;

                string strFormat1;

                AnswerList = "";
                strNamea = "";

                int ItemNum;
                // ItemOrder keeps the group's first number for the range header. It is a copy of
                // the counter, not the ItemOrder column.
                int ItemOrder = i;
                // Items are read through DbHelper by the group's TableID. For exam rows, GetTable
                // has already mapped TableID back to the bank id.
                string SqlA3 = "SELECT * FROM A3TestItem WHERE A3TestID={0} ORDER BY ItemOrder";
                SqlA3 = string.Format(SqlA3, TableID);
                DataTable dt = DbHelper.CreateDataTable(SqlA3, TKID);
                foreach (DataRow dr2 in dt.Rows)
                {
                    A = ExamHelper.Text2Html(dr2["A"].ToString());
                    B = ExamHelper.Text2Html(dr2["B"].ToString());
                    C = ExamHelper.Text2Html(dr2["C"].ToString());
                    D = ExamHelper.Text2Html(dr2["D"].ToString());
                    E = ExamHelper.Text2Html(dr2["E"].ToString());
                    F = ExamHelper.Text2Html(dr2["F"].ToString());
                    // ItemNum must be integer text; int.Parse throws on empty or non-numeric
                    // values. Above 6 it brings in columns G to O, so A3TestItem must have those
                    // columns for such rows.
                    ItemNum = int.Parse(dr2["ItemNum"].ToString());

                    if (ItemNum > 6)
                    {
                        strName1 = ExamHelper.Text2Html(dr2["G"].ToString());
                        strName2 = ExamHelper.Text2Html(dr2["H"].ToString());
                        strName3 = ExamHelper.Text2Html(dr2["I"].ToString());
                        strName4 = ExamHelper.Text2Html(dr2["J"].ToString());
                        strName5 = ExamHelper.Text2Html(dr2["K"].ToString());
                        strName6 = ExamHelper.Text2Html(dr2["L"].ToString());
                        strName7 = ExamHelper.Text2Html(dr2["M"].ToString());
                        strName8 = ExamHelper.Text2Html(dr2["N"].ToString());
                        strName9 = ExamHelper.Text2Html(dr2["O"].ToString());
                    }

                    strAnswer = dr2["Answer"].ToString();
                    strMainTitle = ExamHelper.Text2Html(dr2["MainTitle"].ToString());
                    string TableID2 = dr2["A3TestItemID"].ToString();
                    // Sub-question key with A3TestItemID in the fourth slot, so each item's
                    // checkboxes post under their own Reply_ name.
                    strStyle = string.Format(@"{0}_{1}_{2}_{3}_{4}_{5}_{6}", strAllTestid, TableName, TableID, TableID2, Styleid, Style, TKID);
                    // Only the group's Imgid is applied to the item fields here.
                    if (Imgid > 0)
                    {
                        SetImage(ref strMainTitle, Imgid, TKID, ImgDir);
                        SetImage(ref A, Imgid, TKID, ImgDir);
                        SetImage(ref B, Imgid, TKID, ImgDir);
                        SetImage(ref C, Imgid, TKID, ImgDir);
                        SetImage(ref D, Imgid, TKID, ImgDir);
                        SetImage(ref E, Imgid, TKID, ImgDir);
                        SetImage(ref F, Imgid, TKID, ImgDir);
                        if (ItemNum > 6)
                        {
                            SetImage(ref strName1, Imgid, TKID, ImgDir);
                            SetImage(ref strName2, Imgid, TKID, ImgDir);
                            SetImage(ref strName3, Imgid, TKID, ImgDir);
                            SetImage(ref strName4, Imgid, TKID, ImgDir);
                            SetImage(ref strName5, Imgid, TKID, ImgDir);
                            SetImage(ref strName6, Imgid, TKID, ImgDir);
                            SetImage(ref strName7, Imgid, TKID, ImgDir);
                            SetImage(ref strName8, Imgid, TKID, ImgDir);
                            SetImage(ref strName9, Imgid, TKID, ImgDir);
                        }
                    }
                    // Options are collected in letter order, A to F and then G to O when ItemNum
                    // exceeds 6. Empty ones are skipped, and each after the first is preceded by
                    // <br>.
                    strName = "";
                    if (A != "")
                    {
                        strName = strName + GetA3TEST_Selects(strStyle, "．", "A", A);
                    }
                    if (B != "")
                    {
                        strName = strName + "<br>" + this.GetA3TEST_Selects(strStyle, "．", "B", B);
                    }
                    if (C != "")
                    {
                        strName = strName + "<br>" + this.GetA3TEST_Selects(strStyle, "．", "C", C);
                    }
                    if (D != "")
                    {
                        strName = strName + "<br>" + this.GetA3TEST_Selects(strStyle, "．", "D", D);
                    }
                    if (E != "")
                    {
                        strName = strName + "<br>" + this.GetA3TEST_Selects(strStyle, "．", "E", E);
                    }
                    if (F != "")
                    {
                        strName = strName + "<br>" + this.GetA3TEST_Selects(strStyle, "．", "F", F);
                    }

                    if (ItemNum > 6)
                    {
                        if (strName1 != "")
                        {
                            strName = strName + "<br>" + this.GetA3TEST_Selects(strStyle, "．", "G", strName1);
                        }
                        if (strName2 != "")
                        {
                            strName = strName + "<br>" + this.GetA3TEST_Selects(strStyle, "．", "H", strName2);
                        }
                        if (strName3 != "")
                        {
                            strName = strName + "<br>" + this.GetA3TEST_Selects(strStyle, "．", "I", strName3);
                        }
                        if (strName4 != "")
                        {
                            strName = strName + "<br>" + this.GetA3TEST_Selects(strStyle, "．", "J", strName4);
                        }
                        if (strName5 != "")
                        {
                            strName = strName + "<br>" + this.GetA3TEST_Selects(strStyle, "．", "K", strName5);
                        }
                        if (strName6 != "")
                        {
                            strName = strName + "<br>" + this.GetA3TEST_Selects(strStyle, "．", "L", strName6);
                        }
                        if (strName7 != "")
                        {
                            strName = strName + "<br>" + this.GetA3TEST_Selects(strStyle, "．", "M", strName7);
                        }
                        if (strName8 != "")
                        {
                            strName = strName + "<br>" + this.GetA3TEST_Selects(strStyle, "．", "N", strName8);
                        }
                        if (strName9 != "")
                        {
                            strName = strName + "<br>" + this.GetA3TEST_Selects(strStyle, "．", "O", strName9);
                        }
                    }


                    // Per-item block: number, title, the 'do later' marker, hidden Answer_ and
                    // Score_ inputs, then the options.
                    strFormat1 = "第&nbsp;<span>[题号]</span>&nbsp;题&nbsp;<span id=color_[AllTestid] name=color_[AllTestid] style='color: #000000'>[题干]</span>&nbsp;&nbsp;&nbsp;<img id=img_[AllTestid] align='absmiddle' src='image/AddIcon.gif' style='cursor:hand' title='稍后再做' onclick='SetTestIcon(color_[AllTestid],wait_[AllTestid], img_[AllTestid])' /><span id=wait_[AllTestid] style='color: #00CC66; VISIBILITY: hidden; cursor:hand' title='取消标记' onclick='SetTestIcon(color_[AllTestid],wait_[AllTestid], img_[AllTestid])'>[稍候再做URL]</span><input name='Answer_[AllTestid]' type='hidden' id='Answer' value='[答案]'/><input name='Score_[AllTestid]' type='hidden' id='Score_[AllTestid]' value='[分数]'/><br>[选项]";
                    strFormat1 = strFormat1.Replace("[题号]", i.ToString());
                    strFormat1 = strFormat1.Replace("[题干]", strMainTitle);
                    strFormat1 = strFormat1.Replace("[稍候再做URL]", "&nbsp;&nbsp;&nbsp;&nbsp;" + "稍候再做");
                    // The key is filled before [选项] is inserted, which works because the options
                    // already carry their key from GetA3TEST_Selects.
                    strFormat1 = strFormat1.Replace("[AllTestid]", strStyle);
                    // Exam mode empties the item's hidden Answer_ value; the score is still
                    // written.
                    if (bExam)
                    {
                        strFormat1 = strFormat1.Replace("[答案]", "");
                    }
                    else
                    {
                        strFormat1 = strFormat1.Replace("[答案]", strAnswer);
                    }
                    strFormat1 = strFormat1.Replace("[分数]", strScore);
                    strFormat1 = strFormat1.Replace("[选项]", strName);
                    // Each item block ends with <br> and is appended to strNamea, which is reset
                    // for every group.
                    strNamea = strNamea + strFormat1 + "<br>";
                    
                    // The answer list entry uses the running number, e.g. "4．AB；" for item 4 with
                    // answer AB.
                    AnswerList = Convert.ToString(AnswerList) + i.ToString() + "．" + strAnswer + "；";
                    i++;
                }
                if (AnswerList.Length > 0)
                {
                    // Removes only the final full-width semicolon; an empty list is skipped.
                    AnswerList = AnswerList.Remove(AnswerList.Length - "；".Length, "；".Length); 
                }
                // Range from the group's first number to its last, e.g. items 4 to 6 give a 4～6
                // header; a group with no items gives an end one less than its start.
                strNumberOther = string.Format("（{0}～{1}题共用题干）", ItemOrder, i - 1);

                // A fresh copy of the frame is filled for each group.
                string strFormats = sFormat.Replace("[总题号]", strNumberOther);
                strFormats = strFormats.Replace("[总题干]", FrontTitle);
                strFormats = strFormats.Replace("[试题]", strNamea);
                if (bExam)
                {
                    strFormats = strFormats.Replace("[显示答案URL]", "");
                    strFormats = strFormats.Replace("[显示答案]", "");
                }
                else
                {
                    strFormats = strFormats.Replace("[显示答案URL]", "显示答案");
                    // Practice mode shows the group's whole answer list in one span.
                    strFormats = strFormats.Replace("[显示答案]", "&nbsp;&nbsp;&nbsp;&nbsp;" + "正确答案:" + AnswerList);
                }
                // strStyle is the last item's key at this point, or the group key if no items were
                // read, so the frame's Key spans use that id.
                strFormats = strFormats.Replace("[AllTestid]", strStyle);
                
                if (bExam)
                {
                    strFormats = strFormats.Replace("[显示解题思路URL]", "");
                    strFormats = strFormats.Replace("[显示解题思路]", "");
                }
                else
                {
                    bool BeHaveExplain = false;
                    // The explanation comes from the group row's Eplid, which must be integer
                    // text.
                    if (System.Convert.ToInt32(Eplid) > 0)
                    {
                        //数字，说明可能有解题思路，则检查
                        refSQL = "select Imgid,Explain from Explain WHERE Eplid={0}";
                        refSQL = string.Format(refSQL, Eplid);
                        DataTable dtExp = DbHelper.CreateDataTable(refSQL, TKID);
                        foreach (DataRow drExp in dtExp.Rows)
                        {
                            string Explain = ExamHelper.Text2Html(drExp["Explain"].ToString());
                            // The explanation row's Imgid replaces the group's Imgid, which the
                            // next group row reads again.
                            Imgid = System.Convert.ToInt32(drExp["Imgid"].ToString());
                            if (Imgid > 0)
                            {
                                this.SetImage(ref Explain, Imgid, TKID, ImgDir);
                            }
                            strFormats = strFormats.Replace("[显示解题思路URL]", "&nbsp;&nbsp;&nbsp;&nbsp;" + "解题思路");
                            strFormats = strFormats.Replace("[显示解题思路]", "<br>&nbsp;&nbsp;&nbsp;&nbsp;" + Explain);
                            BeHaveExplain = true;
                        }
                    }
                    // Clears the explanation slots when no row filled them.
                    if (!BeHaveExplain)
                    {
                        strFormats = strFormats.Replace("[显示解题思路URL]", "");
                        strFormats = strFormats.Replace("[显示解题思路]", "");
                    }
                }


                // One row and one 800-pixel cell per group.
                TableRow tableRow = new TableRow();
                TableCell tableCell = new TableCell();
                tableCell.Text = strFormats;
                tableCell.VerticalAlign = VerticalAlign.Middle;
                tableCell.Width = 800;
                tableRow.Cells.Add(tableCell);
                testTable.Rows.Add(tableRow);
            }


            return testTable;
        }
        #endregion 作成A3试题集（sSQL为有效的SELECT语句）

        #region 获得单个题解
        #region 解题过程
        /// <summary>
        /// Joins every Explain row for Eplid with "&lt;br /&gt;", rewriting each row's markers
        /// under ImgDir with that row's own Imgid. Rows "x" and "y" give "x&lt;br /&gt;y". An Eplid
        /// of 0 or less, or no rows, gives "". The GetOne* string methods use the result for their
        /// explanation line.
        /// </summary>
        public string GetOneExplain(int Eplid, int TKID, string ImgDir)
        {
            string sExplain = "";
            if (Eplid > 0)
            {
                //数字，说明可能有解题思路，则检查
                string refSQL = "select Imgid,Explain from Explain WHERE Eplid={0}";
                refSQL = string.Format(refSQL, Eplid);
                // The lookup goes through DbHelper with TKID, so the caller must pass the same
                // TKID used for the question.
                DataTable dtExp = DbHelper.CreateDataTable(refSQL, TKID);
                foreach (DataRow drExp in dtExp.Rows)
                {
                    string Explain = ExamHelper.Text2Html(drExp["Explain"].ToString());
                    // A NULL Imgid becomes "" and makes ToInt32 throw.
                    int Imgid = System.Convert.ToInt32(drExp["Imgid"].ToString());
                    if (Imgid > 0)
                    {
                        this.SetImage(ref Explain, Imgid, TKID, ImgDir);
                    }
                    if (sExplain == "")
                    {
                        sExplain = Explain;
                    }
                    else
                    {
                        sExplain = sExplain + "<br />" + Explain;
                    }
                }
            }
            return sExplain;
        }
        #endregion 解题过程
        #region 获得JD题
        /// <summary>
        /// Fills refTest with the JDTEST stem in bold and refAnswer with the answer, both converted
        /// by Text2Html and image-rewritten. It throws when AllTestid has no JDTEST row linked in
        /// AllTest.
        /// </summary>
        public void GetOneJDTest(int AllTestid, int TKID,ref string refTest, ref string refAnswer)
        {
            //检查有没有此ID
            string refSQL = "SELECT A.Maintitle,A.Answer,B.Imgid,B.Eplid "
                + "FROM JDTEST A,AllTest B WHERE A.JDTestID=B.TableID "
                + "AND B.TableName='JDTEST' AND AllTestid={0}";
            // AllTestid is formatted in as an integer, so the statement gets a plain number.
            refSQL = string.Format(refSQL, AllTestid);
            // The query selects Maintitle while the code reads MainTitle. DataRow's column lookup
            // falls back to a case-insensitive match, so the read still finds the column.
            DataTable dt = DbHelper.CreateDataTable(refSQL,TKID);            
            if(dt.Rows.Count>0)
            {
                //有此ID                
                string MainTitle,Answer;
                // Only the first row is used if several match.
                DataRow dr = dt.Rows[0];
                MainTitle = ExamHelper.Text2Html(dr["MainTitle"].ToString());
                Answer = ExamHelper.Text2Html(dr["Answer"].ToString());
                // The image folder is looked up only after the row is found, so an unknown
                // AllTestid fails without touching TK.
                string ImgDir = GetImgDir(TKID);
                int Imgid = System.Convert.ToInt32(dr["Imgid"].ToString());
                if (Imgid > 0)
                {
                    this.SetImage(ref MainTitle, Imgid, TKID, ImgDir);
                    this.SetImage(ref Answer, Imgid, TKID, ImgDir);
                }
                // Only the stem is wrapped in bold; the answer is passed back without markup.
                refTest = "<b>" + MainTitle + "</b>";
                refAnswer = Answer;
            }
            else
            {
                //没有此ID，异常
                throw new Exception(string.Format("表AllTest中AllTestid={0}的试题无法找到，请检查表：AllTest、JDTEST！", AllTestid));
            }            
        }

        /// <summary>
        /// String form: "&lt;b&gt;stem&lt;/b&gt;&lt;br /&gt;" when the stem is non-empty, then a
        /// blank line, then "答案：" with the answer. A "解题思路：" line with GetOneExplain's text is
        /// added only when that text is non-empty.
        /// </summary>
        public string GetOneJDTest(int AllTestid,int TKID)
        {
            //检查有没有此ID
            string refSQL = "SELECT A.Maintitle,A.Answer,B.Imgid,B.Eplid "
                + "FROM JDTEST A,AllTest B WHERE A.JDTestID=B.TableID "
                + "AND B.TableName='JDTEST' AND AllTestid={0}";
            refSQL = string.Format(refSQL,AllTestid);
            // Goes through DbHelper with TKID, like the ref overload.
            DataTable dt = DbHelper.CreateDataTable(refSQL,TKID);
            if(dt.Rows.Count > 0)
            {
                //有此ID
                DataRow dr = dt.Rows[0];
                string MainTitle,Answer;
                MainTitle = ExamHelper.Text2Html(dr["MainTitle"].ToString());
                Answer = ExamHelper.Text2Html(dr["Answer"].ToString());
                string ImgDir = GetImgDir(TKID);
                int Imgid = System.Convert.ToInt32(dr["Imgid"].ToString());
                if(Imgid > 0)
                {
                    this.SetImage(ref MainTitle,Imgid,TKID,ImgDir);
                    this.SetImage(ref Answer,Imgid,TKID,ImgDir);
                }
                // Eplid is parsed with int.Parse, so a NULL or non-numeric column throws here
                // before any text is built.
                int Eplid = int.Parse(dr["Eplid"].ToString());
                string Explain = GetOneExplain(Eplid,TKID,ImgDir);
                string sExplain = "";
                if(MainTitle != "")
                    sExplain = sExplain + "<b>" + MainTitle + "</b><br />";
                // This line break is added even when the stem is empty, so the result always
                // starts the answer after a blank line.
                sExplain = sExplain + "<br />";
                sExplain = sExplain + "答案：" + Answer + "<br />";
                if(Explain != "")
                    sExplain = sExplain + "解题思路：" + Explain;
                return sExplain;
            }
            else
            {
                //没有此ID，异常
                throw new Exception(string.Format("表AllTest中AllTestid={0}的试题无法找到，请检查表：AllTest、JDTEST！",AllTestid));
            }            
        }
        #endregion 获得JD题

        #region 获得TK题
        /// <summary>
        /// TKTEST version of the ref overload: bold stem into refTest, converted answer into
        /// refAnswer. It throws when no TKTEST row is linked to AllTestid.
        /// </summary>
        public void GetOneTKTest(int AllTestid, int TKID, ref string refTest, ref string refAnswer)
        {
            //检查有没有此ID
            string refSQL = "SELECT A.Maintitle,A.Answer,B.Imgid,B.Eplid "
                + "FROM TKTEST A,AllTest B WHERE A.TKTestID=B.TableID "
                + "AND B.TableName='TKTEST' AND AllTestid={0}";
            // The join requires AllTest.TableName to equal 'TKTEST' exactly.
            refSQL = string.Format(refSQL,AllTestid);
            DataTable dt = DbHelper.CreateDataTable(refSQL,TKID);
            if(dt.Rows.Count > 0)
            {
                //有此ID
                string MainTitle,Answer;
                DataRow dr = dt.Rows[0];
                MainTitle = ExamHelper.Text2Html(dr["MainTitle"].ToString());
                Answer = ExamHelper.Text2Html(dr["Answer"].ToString());
                string ImgDir = GetImgDir(TKID);
                // A NULL Imgid becomes "" and makes ToInt32 throw.
                int Imgid = System.Convert.ToInt32(dr["Imgid"].ToString());
                if(Imgid > 0)
                {
                    this.SetImage(ref MainTitle,Imgid,TKID,ImgDir);
                    this.SetImage(ref Answer,Imgid,TKID,ImgDir);
                }
                // refAnswer holds Text2Html output, not the raw stored text.
                refTest = "<b>"+MainTitle+"</b>";
                refAnswer = Answer;
            }
            else
            {
                //没有此ID
                throw new Exception(string.Format("表AllTest中AllTestid={0}的试题无法找到，请检查表：AllTest、TKTEST！",AllTestid));
            }
        }

        /// <summary>
        /// String form for TKTEST, laid out like GetOneJDTest's: optional bold stem, blank line,
        /// answer line, then the explanation line only when there is text.
        /// </summary>
        public string GetOneTKTest(int AllTestid,int TKID)
        {
            //检查有没有此ID
            string refSQL = "SELECT A.Maintitle,A.Answer,B.Imgid,B.Eplid "
                + "FROM TKTEST A,AllTest B WHERE A.TKTestID=B.TableID "
                + "AND B.TableName='TKTEST' AND AllTestid={0}";
            refSQL = string.Format(refSQL,AllTestid);
            // Uses DbHelper with TKID for both the question and, through GetOneExplain, its
            // explanation.
            DataTable dt = DbHelper.CreateDataTable(refSQL,TKID);
            if(dt.Rows.Count > 0)
            {
                //有此ID
                DataRow dr = dt.Rows[0];
                string MainTitle,Answer;
                MainTitle = ExamHelper.Text2Html(dr["MainTitle"].ToString());
                Answer = ExamHelper.Text2Html(dr["Answer"].ToString());
                string ImgDir = GetImgDir(TKID);
                int Imgid = System.Convert.ToInt32(dr["Imgid"].ToString());
                if(Imgid > 0)
                {
                    this.SetImage(ref MainTitle,Imgid,TKID,ImgDir);
                    this.SetImage(ref Answer,Imgid,TKID,ImgDir);
                }
                // int.Parse throws on a NULL or non-numeric Eplid.
                int Eplid = int.Parse(dr["Eplid"].ToString());
                string Explain = GetOneExplain(Eplid,TKID,ImgDir);
                string sExplain = "";
                if(MainTitle != "")
                    sExplain = sExplain + "<b>" + MainTitle + "</b><br />";
                sExplain = sExplain + "<br />";
                sExplain = sExplain + "答案：" + Answer + "<br />";
                if(Explain != "")
                    sExplain = sExplain + "解题思路：" + Explain;
                return sExplain;
            }
            else
            {
                //没有此ID
                throw new Exception(string.Format("表AllTest中AllTestid={0}的试题无法找到，请检查表：AllTest、TKTEST！",AllTestid));
            }
        }
        #endregion 获得TK题

        #region 获得PD题
        /// <summary>
        /// refTest gets the bold stem followed by "A．" and "B．" lines for the non-empty options;
        /// refAnswer gets the answer text as stored. It throws when no PDTEST row is linked.
        /// </summary>
        public void GetOnePDTest(int AllTestid, int TKID, ref string refTest, ref string refAnswer)
        {
            //检查有没有此ID
            string refSQL = "SELECT A.Maintitle,A.A,A.B,A.Answer,B.Imgid,B.Eplid "
                + "FROM PDTEST A,AllTest B WHERE A.PDTestID=B.TableID "
                + "AND B.TableName='PDTEST' AND AllTestid={0}";
            // Columns A and B are selected explicitly and read by name below.
            refSQL = string.Format(refSQL,AllTestid);
            DataTable dt = DbHelper.CreateDataTable(refSQL,TKID);
            if(dt.Rows.Count > 0)
            {
                //有此ID
                string MainTitle,A,B,Answer;
                DataRow dr = dt.Rows[0];
                MainTitle = ExamHelper.Text2Html(dr["MainTitle"].ToString());
                A = ExamHelper.Text2Html(dr["A"].ToString());
                B = ExamHelper.Text2Html(dr["B"].ToString());
                Answer = dr["Answer"].ToString();//不要转换

                string ImgDir = GetImgDir(TKID);
                // A positive Imgid rewrites markers in the stem and both options, not in the
                // answer.
                int Imgid = System.Convert.ToInt32(dr["Imgid"].ToString());
                if(Imgid > 0)
                {
                    this.SetImage(ref MainTitle,Imgid,TKID,ImgDir);
                    this.SetImage(ref A,Imgid,TKID,ImgDir);
                    this.SetImage(ref B,Imgid,TKID,ImgDir);
                }
                // Each part is added only when non-empty, so a question with no stem starts
                // directly with its options.
                string sBody="";
                if(MainTitle != "")
                    sBody = sBody + "<b>" + MainTitle + "</b><br />";
                if(A != "")
                    sBody = sBody + "A．" + A + "<br />";
                if(B != "")
                    sBody = sBody + "B．" + B + "<br />";
                refTest = sBody;
                refAnswer = Answer;
            }
            else
            {
                //没有此ID
                throw new Exception(string.Format("表AllTest中AllTestid={0}的试题无法找到，请检查表：AllTest、PDTEST！",AllTestid));
            }
        }

        /// <summary>
        /// String form for PDTEST: stem, options, a blank line, the unconverted answer, then the
        /// explanation line only when there is text.
        /// </summary>
        public string GetOnePDTest(int AllTestid,int TKID)
        {
            //检查有没有此ID
            string refSQL = "SELECT A.Maintitle,A.A,A.B,A.Answer,B.Imgid,B.Eplid "
                + "FROM PDTEST A,AllTest B WHERE A.PDTestID=B.TableID "
                + "AND B.TableName='PDTEST' AND AllTestid={0}";
            refSQL = string.Format(refSQL,AllTestid);
            DataTable dt = DbHelper.CreateDataTable(refSQL,TKID);
            if(dt.Rows.Count > 0)
            {
                //有此ID
                string MainTitle,A,B,Answer;
                DataRow dr = dt.Rows[0];
                MainTitle = ExamHelper.Text2Html(dr["MainTitle"].ToString());
                A = ExamHelper.Text2Html(dr["A"].ToString());
                B = ExamHelper.Text2Html(dr["B"].ToString());
                Answer = dr["Answer"].ToString();//不要转换

                string ImgDir = GetImgDir(TKID);
                // A NULL Imgid becomes "" and ToInt32 throws on it.
                int Imgid = System.Convert.ToInt32(dr["Imgid"].ToString());
                if(Imgid > 0)
                {
                    this.SetImage(ref MainTitle,Imgid,TKID,ImgDir);
                    this.SetImage(ref A,Imgid,TKID,ImgDir);
                    this.SetImage(ref B,Imgid,TKID,ImgDir);
                }
                // int.Parse throws on a NULL or non-numeric Eplid.
                int Eplid = int.Parse(dr["Eplid"].ToString());
                string Explain = GetOneExplain(Eplid,TKID,ImgDir);
                string sBody="";
                if(MainTitle != "")
                    sBody = sBody + "<b>" + MainTitle + "</b><br />";
                if(A != "")
                    sBody = sBody + "A．" + A + "<br />";
                if(B != "")
                    sBody = sBody + "B．" + B + "<br />";
                // The blank line separates the options from the answer line.
                sBody = sBody + "<br />";
                sBody = sBody + "答案：" + Answer + "<br />";
                if(Explain!="")
                    sBody = sBody + "解题思路：" + Explain;
                return sBody;
            }
            else
            {
                //没有此ID
                throw new Exception(string.Format("表AllTest中AllTestid={0}的试题无法找到，请检查表：AllTest、PDTEST！",AllTestid));
            }          
        }
        #endregion 获得PD题

        #region 获得AX系列题
        /// <summary>
        /// Shared reader for ATEST and XTEST. StyleType chooses the query and must be exactly
        /// "ATEST" or "XTEST", matched case-sensitively; anything else throws before any database
        /// access.
        /// </summary>
        public void GetOneAXTest(int AllTestid, int TKID, string StyleType, ref string refTest, ref string refAnswer)
        {
            //检查有没有此ID
            string refSQL = "";
            // The switch only picks the table and join column; both queries return the same
            // columns.
            switch(StyleType)
            {
                case "ATEST":
                    refSQL = "SELECT A.Maintitle, A.A, A.B, A.C, A.D, A.E, A.F, A.Answer,B.Imgid,B.Eplid "
                        + "FROM ATEST A,AllTest B WHERE A.ATestID=B.TableID "
                        + "AND B.TableName='ATEST' AND AllTestid={0}";
                    break;
                case "XTEST":
                    refSQL = "SELECT A.Maintitle, A.A, A.B, A.C, A.D, A.E, A.F, A.Answer,B.Imgid,B.Eplid "
                        + "FROM XTEST A,AllTest B WHERE A.XTestID=B.TableID "
                        + "AND B.TableName='XTEST' AND AllTestid={0}";
                    break;
                default:
                    throw new Exception(string.Format("没有题型类型={0}的处理方法", StyleType));
            }            
            // AllTestid is the only value formatted into the chosen query.
            refSQL = string.Format(refSQL,AllTestid);
            DataTable dt = DbHelper.CreateDataTable(refSQL,TKID);
            if(dt.Rows.Count>0)
            {
                //有此ID
                DataRow dr = dt.Rows[0];
                string MainTitle,Answer,A,B,C,D,E,F;
                MainTitle = ExamHelper.Text2Html(dr["MainTitle"].ToString());
                A = ExamHelper.Text2Html(dr["A"].ToString());
                B = ExamHelper.Text2Html(dr["B"].ToString());
                C = ExamHelper.Text2Html(dr["C"].ToString());
                D = ExamHelper.Text2Html(dr["D"].ToString());
                E = ExamHelper.Text2Html(dr["E"].ToString());
                F = ExamHelper.Text2Html(dr["F"].ToString());
                // The answer goes through Text2Html here for both types, including ATEST, whose
                // rendered questions use it unconverted.
                Answer = ExamHelper.Text2Html(dr["Answer"].ToString());
                string ImgDir = GetImgDir(TKID);
                // A NULL Imgid becomes "" and ToInt32 throws on it.
                int Imgid = System.Convert.ToInt32(dr["Imgid"].ToString());
                if(Imgid > 0)
                {
                    this.SetImage(ref MainTitle,Imgid,TKID,ImgDir);
                    this.SetImage(ref A,Imgid,TKID,ImgDir);
                    this.SetImage(ref B,Imgid,TKID,ImgDir);
                    this.SetImage(ref C,Imgid,TKID,ImgDir);
                    this.SetImage(ref D,Imgid,TKID,ImgDir);
                    this.SetImage(ref E,Imgid,TKID,ImgDir);
                    this.SetImage(ref F,Imgid,TKID,ImgDir);
                }
                // The stem is bold and each non-empty option becomes a "letter．text<br />" line,
                // in order A to F.
                string sBody = "";
                if(MainTitle != "")
                    sBody = sBody + "<b>" + MainTitle + "</b><br />";
                if(A != "")
                    sBody = sBody + "A．" + A + "<br />";
                if(B != "")
                    sBody = sBody + "B．" + B + "<br />";
                if(C != "")
                    sBody = sBody + "C．" + C + "<br />";
                if(D != "")
                    sBody = sBody + "D．" + D + "<br />";
                if(E != "")
                    sBody = sBody + "E．" + E + "<br />";
                if(F!="")
                    sBody = sBody + "F．" + F + "<br />";
                refTest = sBody;
                refAnswer = Answer;
            }
            else
            {
                //没有此ID
                throw new Exception(string.Format("表AllTest中AllTestid={0}，题型={1}的试题无法找到，请检查表：AllTest、ATEST或XTEST！",AllTestid, StyleType));
            }
        }
        /// <summary>
        /// String form of the A/X reader. It throws for an unknown StyleType or a missing row, and
        /// otherwise returns the stem, the options, a blank line, the answer and, when present, the
        /// explanation.
        /// </summary>
        public string GetOneAXTest(int AllTestid,int TKID, string StyleType)
        {
            //检查有没有此ID
            string refSQL = "";
            switch(StyleType)
            {
                case "ATEST":
                    refSQL = "SELECT A.Maintitle, A.A, A.B, A.C, A.D, A.E, A.F, A.Answer,B.Imgid,B.Eplid "
                        + "FROM ATEST A,AllTest B WHERE A.ATestID=B.TableID "
                        + "AND B.TableName='ATEST' AND AllTestid={0}";
                    break;
                case "XTEST":
                    refSQL = "SELECT A.Maintitle, A.A, A.B, A.C, A.D, A.E, A.F, A.Answer,B.Imgid,B.Eplid "
                        + "FROM XTEST A,AllTest B WHERE A.XTestID=B.TableID "
                        + "AND B.TableName='XTEST' AND AllTestid={0}";
                    break;
                default:
                    throw new Exception(string.Format("没有题型类型={0}的处理方法", StyleType));
            }            
            refSQL = string.Format(refSQL,AllTestid);
            // The question is read through DbHelper with TKID.
            DataTable dt = DbHelper.CreateDataTable(refSQL,TKID);
            if(dt.Rows.Count>0)
            {
                //有此ID
                DataRow dr = dt.Rows[0];
                string MainTitle,Answer,A,B,C,D,E,F;
                MainTitle = ExamHelper.Text2Html(dr["MainTitle"].ToString());
                A = ExamHelper.Text2Html(dr["A"].ToString());
                B = ExamHelper.Text2Html(dr["B"].ToString());
                C = ExamHelper.Text2Html(dr["C"].ToString());
                D = ExamHelper.Text2Html(dr["D"].ToString());
                E = ExamHelper.Text2Html(dr["E"].ToString());
                F = ExamHelper.Text2Html(dr["F"].ToString());
                Answer = ExamHelper.Text2Html(dr["Answer"].ToString());
                string ImgDir = GetImgDir(TKID);
                int Imgid = System.Convert.ToInt32(dr["Imgid"].ToString());
                if(Imgid>0)
                {
                    this.SetImage(ref MainTitle,Imgid,TKID,ImgDir);
                    this.SetImage(ref A,Imgid,TKID,ImgDir);
                    this.SetImage(ref B,Imgid,TKID,ImgDir);
                    this.SetImage(ref C,Imgid,TKID,ImgDir);
                    this.SetImage(ref D,Imgid,TKID,ImgDir);
                    this.SetImage(ref E,Imgid,TKID,ImgDir);
                    this.SetImage(ref F,Imgid,TKID,ImgDir);
                }
                // int.Parse throws on a NULL or non-numeric Eplid.
                int Eplid = int.Parse(dr["Eplid"].ToString());
                string Explain = GetOneExplain(Eplid,TKID,ImgDir);
                string sBody = "";
                if(MainTitle != "")
                    sBody = sBody + "<b>" + MainTitle + "</b><br />";
                if(A != "")
                    sBody = sBody + "A．" + A + "<br />";
                if(B != "")
                    sBody = sBody + "B．" + B + "<br />";
                if(C != "")
                    sBody = sBody + "C．" + C + "<br />";
                if(D != "")
                    sBody = sBody + "D．" + D + "<br />";
                if(E != "")
                    sBody = sBody + "E．" + E + "<br />";
                if(F!="")
                    sBody = sBody + "F．" + F + "<br />";
                // The blank line separates the option lines from the answer line.
                sBody = sBody + "<br />";
                sBody = sBody + "答案：" + Answer + "<br />";
                // The explanation line is added only when GetOneExplain returned text.
                if(Explain!="")
                sBody = sBody + "解题思路：" + Explain;
                return sBody;
            }
            else
            {
                //没有此ID
                throw new Exception(string.Format("表AllTest中AllTestid={0}，题型={1}的试题无法找到，请检查表：AllTest、ATEST或XTEST！",AllTestid, StyleType));
            }
        }

        /// <summary>
        /// Fixes StyleType to "ATEST" for the ref overload.
        /// </summary>
        public void GetOneATest(int AllTestid, int TKID, ref string refTest, ref string refAnswer)
        {
            GetOneAXTest(AllTestid, TKID, "ATEST", ref refTest, ref refAnswer);
        }
        /// <summary>
        /// Fixes StyleType to "ATEST" for the string overload.
        /// </summary>
        public string GetOneATest(int AllTestid,int TKID)
        {
            return GetOneAXTest(AllTestid, TKID, "ATEST");
        }

        /// <summary>
        /// Fixes StyleType to "XTEST" for the ref overload.
        /// </summary>
        public void GetOneXTest(int AllTestid, int TKID, ref string refTest, ref string refAnswer)
        {
            GetOneAXTest(AllTestid, TKID, "XTEST", ref refTest, ref refAnswer);
        }
        /// <summary>
        /// Fixes StyleType to "XTEST" for the string overload.
        /// </summary>
        public string GetOneXTest(int AllTestid,int TKID)
        {
            return GetOneAXTest(AllTestid, TKID, "XTEST");
        }
        #endregion 获得AX系列题


        #region 获得B题
        /// <summary>
        /// refTest gets the range header, the bold stem, the shared options A to F and the numbered
        /// item titles. refAnswer gets the item answers run together with no separator, e.g. "ACB"
        /// for three items. It throws when no BTEST row is linked.
        /// </summary>
        public void GetOneBTest(int AllTestid, int TKID, ref string refTest, ref string refAnswer)
        {
            //检查有没有此ID
            string refSQL = "SELECT A.BTestid,A.Maintitle, A.A, A.B, A.C, A.D, A.E, A.F, B.Imgid,B.Eplid "
                + "FROM BTEST A,AllTest B WHERE A.BTestID=B.TableID "
                + "AND B.TableName='BTEST' AND AllTestid={0}";
            refSQL = string.Format(refSQL,AllTestid);
            // The group row is read through DbHelper with TKID.
            DataTable dt = DbHelper.CreateDataTable(refSQL,TKID);
            if(dt.Rows.Count > 0)
            {
                //有此ID
                string MainTitle,A,B,C,D,E,F;
                DataRow dr = dt.Rows[0];
                MainTitle = ExamHelper.Text2Html(dr["MainTitle"].ToString());
                A = ExamHelper.Text2Html(dr["A"].ToString());
                B = ExamHelper.Text2Html(dr["B"].ToString());
                C = ExamHelper.Text2Html(dr["C"].ToString());
                D = ExamHelper.Text2Html(dr["D"].ToString());
                E = ExamHelper.Text2Html(dr["E"].ToString());
                F = ExamHelper.Text2Html(dr["F"].ToString());

                string ImgDir = GetImgDir(TKID);
                // The group's Imgid applies to the stem, the options and, in the loop below, each
                // item title.
                int Imgid = System.Convert.ToInt32(dr["Imgid"].ToString());
                if(Imgid > 0)
                {
                    this.SetImage(ref MainTitle,Imgid,TKID,ImgDir);
                    this.SetImage(ref A,Imgid,TKID,ImgDir);
                    this.SetImage(ref B,Imgid,TKID,ImgDir);
                    this.SetImage(ref C,Imgid,TKID,ImgDir);
                    this.SetImage(ref D,Imgid,TKID,ImgDir);
                    this.SetImage(ref E,Imgid,TKID,ImgDir);
                    this.SetImage(ref F,Imgid,TKID,ImgDir);
                }

                // Items are looked up by the BTestid column, which equals AllTest.TableID through
                // the join.
                int TableID = int.Parse(dr["BTestid"].ToString());

                refSQL = "SELECT BTitle, ItemOrder, Answer, Imgid FROM BTestItem WHERE BTestID={0} ORDER BY ItemOrder";
                refSQL = string.Format(refSQL,TableID);
                
                string refAnswerList = "";
                string AnswerList = "";
                // i stays 1, so the header always starts at 1; k counts items and ends one past
                // the last.
                int i = 1;
                int k = 1;
                DataTable dt2 = DbHelper.CreateDataTable(refSQL,TKID);
                foreach(DataRow dr2 in dt2.Rows)
                {
                    string strAnswer = dr2["Answer"].ToString();
                    string strMainTitle = ExamHelper.Text2Html(dr2["Btitle"].ToString());
                    if(Imgid > 0)
                    {
                        this.SetImage(ref strMainTitle,Imgid,TKID,ImgDir);
                    }
                    // The item's own Imgid is applied after the group's, so both sets of markers
                    // are resolved.
                    int ItemImgid = System.Convert.ToInt32(dr2["Imgid"].ToString());
                    if(ItemImgid > 0)
                    {
                        this.SetImage(ref strMainTitle,ItemImgid,TKID,ImgDir);
                    }
                    // Answers are run together unnumbered here; the string overload numbers and
                    // separates them.
                    AnswerList = AnswerList + strAnswer;
                    strMainTitle = k.ToString() + "．" + strMainTitle;
                    if(refAnswerList == "")
                    {
                        refAnswerList = strMainTitle;
                    }
                    else
                    {
                        refAnswerList = refAnswerList + "<br />" + strMainTitle;
                    }
                    k++;
                }
                // Three items give a 1～3 range; with no items the range reads 1～0.
                string strNumberOther = string.Format("（{0}～{1}题共用备选答案）",i,k-1);
                
                string refBody = "";
                refBody = strNumberOther + "<br />";
                if(MainTitle != "")
                    refBody = refBody + "<b>" + MainTitle + "</b><br />";
                if(A != "")
                    refBody = refBody + "A．" + A + "<br />";
                if(B != "")
                    refBody = refBody + "B．" + B + "<br />";
                if(C != "")
                    refBody = refBody + "C．" + C + "<br />";
                if(D != "")
                    refBody = refBody + "D．" + D + "<br />";
                if(E != "")
                    refBody = refBody + "E．" + E + "<br />";
                if(F != "")
                    refBody = refBody + "F．" + F + "<br />";
                // The item titles come after the options, each on its own line.
                if(refAnswerList!="")
                    refBody = refBody + refAnswerList + "<br />";

                refTest = refBody;
                refAnswer = AnswerList;
            }
            else
            {
                //没有此ID
                throw new Exception(string.Format("表AllTest中AllTestid={0}的试题无法找到，请检查表：AllTest、BTEST！",AllTestid));
            }
        }
        /// <summary>
        /// String form for BTEST: the same body as the ref overload, then a blank line, a numbered
        /// answer list and, when present, the explanation.
        /// </summary>
        public string GetOneBTest(int AllTestid,int TKID)
        {
            //检查有没有此ID
            string refSQL = "SELECT A.BTestid,A.Maintitle, A.A, A.B, A.C, A.D, A.E, A.F, B.Imgid,B.Eplid "
                + "FROM BTEST A,AllTest B WHERE A.BTestID=B.TableID "
                + "AND B.TableName='BTEST' AND AllTestid={0}";
            refSQL = string.Format(refSQL,AllTestid);
            // DbHelper with TKID serves the group, its items and the explanation.
            DataTable dt = DbHelper.CreateDataTable(refSQL,TKID);
            if(dt.Rows.Count>0)
            {
                //有此ID
                string MainTitle,A,B,C,D,E,F;
                DataRow dr = dt.Rows[0];
                MainTitle = ExamHelper.Text2Html(dr["MainTitle"].ToString());
                A = ExamHelper.Text2Html(dr["A"].ToString());
                B = ExamHelper.Text2Html(dr["B"].ToString());
                C = ExamHelper.Text2Html(dr["C"].ToString());
                D = ExamHelper.Text2Html(dr["D"].ToString());
                E = ExamHelper.Text2Html(dr["E"].ToString());
                F = ExamHelper.Text2Html(dr["F"].ToString());

                string ImgDir = GetImgDir(TKID);
                int Imgid = System.Convert.ToInt32(dr["Imgid"].ToString());
                if(Imgid > 0)
                {
                    this.SetImage(ref MainTitle,Imgid,TKID,ImgDir);
                    this.SetImage(ref A,Imgid,TKID,ImgDir);
                    this.SetImage(ref B,Imgid,TKID,ImgDir);
                    this.SetImage(ref C,Imgid,TKID,ImgDir);
                    this.SetImage(ref D,Imgid,TKID,ImgDir);
                    this.SetImage(ref E,Imgid,TKID,ImgDir);
                    this.SetImage(ref F,Imgid,TKID,ImgDir);
                }
                // int.Parse throws on a NULL or non-numeric Eplid.
                int Eplid = int.Parse(dr["Eplid"].ToString());
                string Explain = GetOneExplain(Eplid,TKID,ImgDir);

                int TableID = int.Parse(dr["BTestid"].ToString());

                refSQL = "SELECT BTitle, ItemOrder, Answer, Imgid FROM BTestItem WHERE BTestID={0} ORDER BY ItemOrder";
                refSQL = string.Format(refSQL,TableID);
                
                string refAnswerList = "";
                string AnswerList = "";
                int i = 1;
                int k = 1;
                DataTable dt2 = DbHelper.CreateDataTable(refSQL,TKID);
                foreach(DataRow dr2 in dt2.Rows)
                {
                    string strAnswer = dr2["Answer"].ToString();
                    string strMainTitle = ExamHelper.Text2Html(dr2["Btitle"].ToString());
                    if(Imgid > 0)
                    {
                        this.SetImage(ref strMainTitle,Imgid,TKID,ImgDir);
                    }
                    // A NULL item Imgid becomes "" and makes ToInt32 throw.
                    int ItemImgid = System.Convert.ToInt32(dr2["Imgid"].ToString());
                    if(ItemImgid > 0)
                    {
                        this.SetImage(ref strMainTitle,ItemImgid,TKID,ImgDir);
                    }
                    // Answers here are numbered and separated, e.g. "1．A；2．C；".
                    AnswerList = AnswerList + k.ToString() + "．" + strAnswer + "；";
                    strMainTitle = k.ToString() + "．" + strMainTitle;
                    if(refAnswerList == "")
                    {
                        refAnswerList = strMainTitle;
                    }
                    else
                    {
                        refAnswerList = refAnswerList + "<br />" + strMainTitle;
                    }
                    k++;
                }
                if(AnswerList.Length>0)
                {
                    // Trims the final "；"; an empty list is left alone.
                    AnswerList = AnswerList.Remove(AnswerList.Length - "；".Length,"；".Length);
                }
                // The range always starts at 1, because i is never advanced.
                string strNumberOther = string.Format("（{0}～{1}题共用备选答案）",i,k-1);
                
                string refBody = "";
                refBody = strNumberOther + "<br />";
                if(MainTitle != "")
                    refBody = refBody + "<b>" + MainTitle + "</b><br />";
                if(A != "")
                    refBody = refBody + "A．" + A + "<br />";
                if(B != "")
                    refBody = refBody + "B．" + B + "<br />";
                if(C != "")
                    refBody = refBody + "C．" + C + "<br />";
                if(D != "")
                    refBody = refBody + "D．" + D + "<br />";
                if(E != "")
                    refBody = refBody + "E．" + E + "<br />";
                if(F != "")
                    refBody = refBody + "F．" + F + "<br />";
                if(refAnswerList!="")
                    refBody = refBody + refAnswerList + "<br />";
                // The blank line separates the item titles from the answer line.
                refBody = refBody + "<br />";
                refBody = refBody + "答案：" + AnswerList + "<br />";
                if(Explain!="")
                    refBody = refBody + "解题思路：" + Explain;
                return refBody;
            }
            else
            {
                //没有此ID
                throw new Exception(string.Format("表AllTest中AllTestid={0}的试题无法找到，请检查表：AllTest、BTEST！",AllTestid));
            }
        }
        #endregion 获得B题

        #region 获得A3题
        /// <summary>
        /// refTest gets the range header, the bold shared stem and, for each item, its numbered
        /// title followed by its options. refAnswer gets the raw item answers run together, e.g.
        /// "AB" then "C" give "ABC". It throws when no A3TEST row is linked.
        /// </summary>
        public void GetOneA3Test(int AllTestid, int TKID, ref string refTest, ref string refAnswer)
        {
            //检查有没有此ID
            string refSQL = "SELECT A.A3Testid,A.FrontTitle, B.Imgid,B.Eplid "
                + "FROM A3TEST A,AllTest B WHERE A.A3TestID=B.TableID "
                + "AND B.TableName='A3TEST' AND AllTestid={0}";
            refSQL = string.Format(refSQL,AllTestid);
            // The group row is read through DbHelper with TKID.
            DataTable dt = DbHelper.CreateDataTable(refSQL,TKID);
            if(dt.Rows.Count>0)
            {
                //有此ID
                string FrontTitle,A,B,C,D,E,F;
                DataRow dr = dt.Rows[0];
                // FrontTitle goes through Text2Html only; image rewriting is applied to the item
                // fields below.
                FrontTitle = ExamHelper.Text2Html(dr["FrontTitle"].ToString());
                string ImgDir = GetImgDir(TKID);

                // Items are looked up by A3Testid, which equals AllTest.TableID through the join.
                int TableID = int.Parse(dr["A3Testid"].ToString());

                refSQL = "SELECT MainTitle, ItemOrder, A, B, C, D, E, F, Answer, Imgid, EplID FROM A3TestItem WHERE A3TestID={0} ORDER BY ItemOrder";
                refSQL = string.Format(refSQL,TableID);
                
                string refAnswerList = "";
                string AnswerList = "";
                // i stays 1 for the header's start; k numbers the items and ends one past the
                // last.
                int i = 1;
                int k = 1;
                DataTable dt2 = DbHelper.CreateDataTable(refSQL,TKID);
                foreach(DataRow dr2 in dt2.Rows)
                {
                    A = ExamHelper.Text2Html(dr2["A"].ToString());
                    B = ExamHelper.Text2Html(dr2["B"].ToString());
                    C = ExamHelper.Text2Html(dr2["C"].ToString());
                    D = ExamHelper.Text2Html(dr2["D"].ToString());
                    E = ExamHelper.Text2Html(dr2["E"].ToString());
                    F = ExamHelper.Text2Html(dr2["F"].ToString());
                    string strAnswer = dr2["Answer"].ToString();
                    string strMainTitle = ExamHelper.Text2Html(dr2["MainTitle"].ToString());
                    // The group's Imgid is read from the parent row dr on every pass; the item's
                    // own Imgid is applied after it.
                    int Imgid = System.Convert.ToInt32(dr["Imgid"].ToString());
                    
                    if(Imgid > 0)
                    {
                        this.SetImage(ref strMainTitle, Imgid, TKID, ImgDir);
                        this.SetImage(ref A, Imgid, TKID, ImgDir);
                        this.SetImage(ref B, Imgid, TKID, ImgDir);
                        this.SetImage(ref C, Imgid, TKID, ImgDir);
                        this.SetImage(ref D, Imgid, TKID, ImgDir);
                        this.SetImage(ref E, Imgid, TKID, ImgDir);
                        this.SetImage(ref F, Imgid, TKID, ImgDir);
                    }
                    // A NULL item Imgid becomes "" and ToInt32 throws on it.
                    int ItemImgid = System.Convert.ToInt32(dr2["Imgid"].ToString());
                    if(ItemImgid > 0)
                    {
                        this.SetImage(ref strMainTitle, ItemImgid, TKID, ImgDir);
                        this.SetImage(ref A, ItemImgid, TKID, ImgDir);
                        this.SetImage(ref B, ItemImgid, TKID, ImgDir);
                        this.SetImage(ref C, ItemImgid, TKID, ImgDir);
                        this.SetImage(ref D, ItemImgid, TKID, ImgDir);
                        this.SetImage(ref E, ItemImgid, TKID, ImgDir);
                        this.SetImage(ref F, ItemImgid, TKID, ImgDir);
                    }
                    // Item answers are concatenated without numbers or separators.
                    AnswerList = AnswerList + strAnswer;
                    // An empty item title is skipped, together with its number, but the item's
                    // options are still listed.
                    if(strMainTitle != "")
                    {
                        refAnswerList = refAnswerList + k.ToString().Trim() + "．" + strMainTitle + "<br />";
                    }
                    if(A!="")
                    {
                        refAnswerList = refAnswerList + "A．" + A + "<br />";
                    }
                    if(B!="")
                    {
                        refAnswerList = refAnswerList + "B．" + B + "<br />";
                    }
                    if(C!="")
                    {
                        refAnswerList = refAnswerList + "C．" + C + "<br />";
                    }
                    if(D!="")
                    {
                        refAnswerList = refAnswerList + "D．" + D + "<br />";
                    }
                    if(E!="")
                    {
                        refAnswerList = refAnswerList + "E．" + E + "<br />";
                    }
                    if(F!="")
                    {
                        refAnswerList = refAnswerList + "F．" + F + "<br />";
                    }
                    k++;
                }
                {
                    // The inner block only scopes these locals. k-1 is the last item number, so
                    // two items give a 1～2 range.
                    string strNumberOther = string.Format("（{0}～{1}题共用题干）",i,k-1);
                    
                    string refBody = "";
                    refBody = strNumberOther + "<br />";
                    if(FrontTitle != "")
                        refBody = refBody + "<b>" + FrontTitle + "</b><br />";
                    // The item text is added only when at least one item produced output.
                    if(refAnswerList!="")
                        refBody = refBody + refAnswerList + "<br />";
                    refTest = refBody;
                    refAnswer = AnswerList;
                }
            }
            else
            {
                //没有此ID
                throw new Exception(string.Format("表AllTest中AllTestid={0}的试题无法找到，请检查表：AllTest、A3TEST！",AllTestid));
            }
        }
        /// <summary>
        /// String form for A3TEST: the same body as the ref overload, then the numbered answer list
        /// and, when present, the explanation.
        /// </summary>
        public string GetOneA3Test(int AllTestid,int TKID)
        {
            //检查有没有此ID
            string refSQL = "SELECT A.A3Testid,A.FrontTitle, B.Imgid,B.Eplid "
                + "FROM A3TEST A,AllTest B WHERE A.A3TestID=B.TableID "
                + "AND B.TableName='A3TEST' AND AllTestid={0}";
            refSQL = string.Format(refSQL,AllTestid);
            // DbHelper with TKID serves the group, its items and the explanation.
            DataTable dt = DbHelper.CreateDataTable(refSQL,TKID);
            if(dt.Rows.Count>0)
            {
                //有此ID
                DataRow dr = dt.Rows[0];
                string FrontTitle,A,B,C,D,E,F;
                FrontTitle = ExamHelper.Text2Html(dr["FrontTitle"].ToString());
                string ImgDir = GetImgDir(TKID);
                // The explanation comes from the group row's Eplid; int.Parse throws on a NULL or
                // non-numeric value.
                int Eplid = int.Parse(dr["Eplid"].ToString());
                string Explain = GetOneExplain(Eplid,TKID,ImgDir);

                int TableID = int.Parse(dr["A3Testid"].ToString());

                refSQL = "SELECT MainTitle, ItemOrder, A, B, C, D, E, F, Answer, Imgid, EplID FROM A3TestItem WHERE A3TestID={0} ORDER BY ItemOrder";
                refSQL = string.Format(refSQL,TableID);
                
                string refAnswerList = "";
                string AnswerList = "";
                int i = 1;
                int k = 1;
                DataTable dt2 = DbHelper.CreateDataTable(refSQL,TKID);
                foreach(DataRow dr2 in dt2.Rows)
                {
                    A = ExamHelper.Text2Html(dr2["A"].ToString());
                    B = ExamHelper.Text2Html(dr2["B"].ToString());
                    C = ExamHelper.Text2Html(dr2["C"].ToString());
                    D = ExamHelper.Text2Html(dr2["D"].ToString());
                    E = ExamHelper.Text2Html(dr2["E"].ToString());
                    F = ExamHelper.Text2Html(dr2["F"].ToString());
                    string strAnswer = dr2["Answer"].ToString();
                    string strMainTitle = ExamHelper.Text2Html(dr2["MainTitle"].ToString());
                    // The group's Imgid is re-read from the parent row for each item.
                    int Imgid = System.Convert.ToInt32(dr["Imgid"].ToString());
                    
                    if(Imgid > 0)
                    {
                        this.SetImage(ref strMainTitle, Imgid, TKID, ImgDir);
                        this.SetImage(ref A, Imgid, TKID, ImgDir);
                        this.SetImage(ref B, Imgid, TKID, ImgDir);
                        this.SetImage(ref C, Imgid, TKID, ImgDir);
                        this.SetImage(ref D, Imgid, TKID, ImgDir);
                        this.SetImage(ref E, Imgid, TKID, ImgDir);
                        this.SetImage(ref F, Imgid, TKID, ImgDir);
                    }
                    // The item's own Imgid is applied after the group's, covering the title and
                    // all six options.
                    int ItemImgid = System.Convert.ToInt32(dr2["Imgid"].ToString());
                    if(ItemImgid > 0)
                    {
                        this.SetImage(ref strMainTitle, ItemImgid, TKID, ImgDir);
                        this.SetImage(ref A, ItemImgid, TKID, ImgDir);
                        this.SetImage(ref B, ItemImgid, TKID, ImgDir);
                        this.SetImage(ref C, ItemImgid, TKID, ImgDir);
                        this.SetImage(ref D, ItemImgid, TKID, ImgDir);
                        this.SetImage(ref E, ItemImgid, TKID, ImgDir);
                        this.SetImage(ref F, ItemImgid, TKID, ImgDir);
                    }
                    // Answers are numbered and separated here, e.g. "1．A；2．BC；", unlike the ref
                    // overload.
                    AnswerList = AnswerList + k.ToString() + "．" + strAnswer + "；";
                    if(strMainTitle != "")
                    {
                        refAnswerList = refAnswerList + k.ToString().Trim() + "．" + strMainTitle + "<br />";
                    }
                    if(A!="")
                    {
                        refAnswerList = refAnswerList + "A．" + A + "<br />";
                    }
                    if(B!="")
                    {
                        refAnswerList = refAnswerList + "B．" + B + "<br />";
                    }
                    if(C!="")
                    {
                        refAnswerList = refAnswerList + "C．" + C + "<br />";
                    }
                    if(D!="")
                    {
                        refAnswerList = refAnswerList + "D．" + D + "<br />";
                    }
                    if(E!="")
                    {
                        refAnswerList = refAnswerList + "E．" + E + "<br />";
                    }
                    if(F!="")
                    {
                        refAnswerList = refAnswerList + "F．" + F + "<br />";
                    }
                    k++;
                }
                if(AnswerList.Length>0)
                {
                    // Trims the final "；"; an empty list is skipped.
                    AnswerList = AnswerList.Remove(AnswerList.Length - "；".Length,"；".Length);
                }
                {
                    // The range always starts at 1 and ends at the last item number.
                    string strNumberOther = string.Format("（{0}～{1}题共用题干）",i,k-1);
                    
                    string refBody = "";
                    refBody = strNumberOther + "<br />";
                    if(FrontTitle != "")
                        refBody = refBody + "<b>" + FrontTitle + "</b><br />";
                    if(refAnswerList!="")
                        refBody = refBody + refAnswerList + "<br />";
                    // Unlike the other string forms, no blank line is inserted before the answer
                    // line here.
                    refBody = refBody + "答案：" + AnswerList + "<br />";
                    if(Explain!="")
                        refBody = refBody + "解题思路：" + Explain;
                    return refBody;
                }
            }
            else
            {
                //没有此ID
                throw new Exception(string.Format("表AllTest中AllTestid={0}的试题无法找到，请检查表：AllTest、A3TEST！",AllTestid));
            }
        }
        #endregion 获得A3题
        #endregion
    }
}
