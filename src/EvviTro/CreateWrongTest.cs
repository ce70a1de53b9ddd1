/*
 * Builds ASP.NET Table controls that show answered practice questions, with each reply beside the
 * stored answer. There is one builder per question type: single choice, B1 shared-option groups,
 * A3/A4 shared-stem groups, multiple choice, fill-in, short answer and true/false. Each
 * CreateTrain method formats a SELECT for a chapter and style and passes it to the matching Create
 * method in non-exam mode. A Create method runs the query, walks the rows in order and consumes
 * the caller's reply list by position. It fills an HTML template by placeholder replacement, turns
 * bracketed image names into img tags through SetImage, and adds one table row per question or
 * group. The score fields should be set before building, since each builder writes its type's
 * score into hidden inputs and an unset field writes 0.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Collections;
using System.Collections.Generic;

namespace EvviTro
{
    public class CreateWrongTest
    {
        /// <summary>
        /// Each score field is read once per question (or per group item) by its builder and
        /// written with ToString into the hidden Score_ input. No builder reads another type's
        /// field, except PDTEST, which reads PDTEST_Score and borrows only the label helper of the
        /// single-choice code.
        /// </summary>
        public double ATEST_Score;    //单项选择题每题分数
        public double BTEST_Score;    //B1型题
        public double A3TEST_Score;    //案例分析题
        public double XTEST_Score;    //多项选择题
        public double TKTEST_Score;   //填空题
        public double JDTEST_Score;   //简答题
        public double PDTEST_Score;   //判断题

        public CreateWrongTest()
        {
        }
        /// <summary>
        /// Maps 1 through 10 to the matching single Chinese numeral character, for example 3 gives
        /// "三". It does not compose larger numbers.
        /// </summary>
        public string GetChineseNum(int Num)
        {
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
                    // Any value outside 1–10, including 0 and negatives, returns a message string
                    // with the number embedded instead of throwing. For example, 11 yields text
                    // ending in "[11]的中文数字", so callers get readable text rather than an
                    // exception.
                    return "尚未有此数字[" + Num + "]的中文数字";
            }
        }
        /// <summary>
        /// Turns a question bank id into the image folder prefix used by SetImage. It reads
        /// AppEName from the TK row through Userdb and prepends "ImgDir_". For example, AppEName
        /// "Demo" gives "ImgDir_Demo". Every Create method calls it once before looping, so all
        /// image tags in one table share this folder.
        /// </summary>
        private string GetImgDir(int TKID)
        {
            string SQLCommand = "SELECT AppEName,Version FROM TK WHERE TKID={0}";
            SQLCommand = String.Format(SQLCommand, TKID);
            DataTable dtTK = Userdb.CreateDataTable(SQLCommand);
            // A TK row must exist for TKID. With no rows, the Rows[0] indexer throws before any
            // question is built.
            string AppEName = dtTK.Rows[0]["AppEName"].ToString();
            string ImgDir = "ImgDir_" + AppEName;
            return ImgDir;
        }
        /// <summary>
        /// Finds the image name inside the last "[...]" tag of Source and returns it with its
        /// extension, or "" when no image tag ends the text. For example, "see [p1.gif] and
        /// [p2.jpg]" gives "p2.jpg".
        /// </summary>
        public string GetLastImageName(string Source)
        {
            string LImgTags1 = "[", LImgTags2 = ".gif]", LImgTags3 = ".jpg]";
            // Only the last opening bracket is examined. If that bracket does not start an image
            // tag, the method returns "" even when earlier brackets do.
            int ITag = Source.LastIndexOf(LImgTags1);
            if (ITag != -1)
            {
                // ".gif]" is searched before ".jpg]", and both searches start at the bracket and
                // may run to the end of the text. The first ".gif]" after the last "[" therefore
                // wins, even when a ".jpg]" comes sooner.
                int IENDTag = Source.IndexOf(LImgTags2, ITag);
                if (IENDTag != -1)
                {
                    // The name lies between the bracket and the end tag. For "[p1.gif]" at index 4
                    // with ".gif]" at index 7, Substring(5, 2) gives "p1", and ".gif" is appended
                    // back.
                    return Source.Substring(ITag + 1, IENDTag - ITag - 1) + ".gif";
                }
                else
                {
                    IENDTag = Source.IndexOf(LImgTags3, ITag);
                    if (IENDTag != -1)
                        return Source.Substring(ITag + 1, IENDTag - ITag - 1) + ".jpg";
                    else
                        return "";
                }
            }
            else
                return "";
        }
        /// <summary>
        /// Rewrites every trailing bracketed image name in FieldValue into an img tag pointing at
        /// ImgDir, working from the end backwards. For "A [p1.gif] B [p2.jpg]" with ImgDir
        /// "ImgDir_Demo", p2.jpg is replaced first, then p1.gif. Imgid and TKID take no part in the
        /// rewrite; every call site passes them.
        /// </summary>
        public void SetImage(ref string FieldValue, int Imgid, int TKID, string ImgDir)
        {
            string ImgTags = "<img src=\"{0}/{1}\"/>";
            string LImgName = GetLastImageName(FieldValue);
            // The loop ends because each pass removes the tag it found, so the next LastIndexOf
            // lands on an earlier bracket. It also ends on the first last bracket that is not an
            // image tag, leaving any image tags before that bracket as text.
            while (LImgName != "")
            {
                string SingleImg = String.Format(ImgTags, ImgDir, LImgName);
                // String.Replace swaps every copy of the bracketed name, so a picture named twice
                // in one field becomes two img tags in a single pass.
                FieldValue = FieldValue.Replace("[" + LImgName + "]", SingleImg);
                LImgName = GetLastImageName(FieldValue);
            }
        }
        /// <summary>
        /// Builds the label markup for one option. The answer letter fills both the id suffix and
        /// the value, and the leading symbol is the letter followed by sFG. For example, AllTestid
        /// "15_ATest_42_0_1_A1_3", sFG "．", sReply "B" and content "Fever" give ids ending "_B" and
        /// visible text "B．Fever".
        /// </summary>
        public string GetATEST_Selects(string AllTestid, string sFG, string sReply, string sSelectContent)
        {
            string Lable = "<label id='Reply_[AllTestid]_[答案]' value='[答案]'/><label for='Reply_[AllTestid]_[答案]'>[前导符号][选项内容]</label>".Replace("[AllTestid]", AllTestid);
            Lable = Lable.Replace("[答案]", sReply);
            Lable = Lable.Replace("[前导符号]", sReply + sFG);
            // Option content is substituted last. Bracketed text inside it that looks like [答案] or
            // [前导符号] is therefore left as written.
            Lable = Lable.Replace("[选项内容]", sSelectContent);
            return Lable;
        }
        /// <summary>
        /// Same markup as GetATEST_Selects. The A3 builder calls it with an empty separator, so the
        /// letter runs straight into the option text.
        /// </summary>
        public string GetA3TEST_Selects(string AllTestid, string sFG, string sReply, string sSelectContent)
        {
            string Lable = "<label id='Reply_[AllTestid]_[答案]' value='[答案]'/><label for='Reply_[AllTestid]_[答案]'>[前导符号][选项内容]</label>".Replace("[AllTestid]", AllTestid);
            Lable = Lable.Replace("[答案]", sReply);
            Lable = Lable.Replace("[前导符号]", sReply + sFG);
            Lable = Lable.Replace("[选项内容]", sSelectContent);
            return Lable;
        }
        /// <summary>
        /// Same markup as GetATEST_Selects, called by the multiple-choice builder with the "．"
        /// separator.
        /// </summary>
        public string GetXTEST_Selects(string AllTestid, string sFG, string sReply, string sSelectContent)
        {
            string Lable = "<label id='Reply_[AllTestid]_[答案]' value='[答案]'/><label for='Reply_[AllTestid]_[答案]'>[前导符号][选项内容]</label>".Replace("[AllTestid]", AllTestid);
            Lable = Lable.Replace("[答案]", sReply);
            Lable = Lable.Replace("[前导符号]", sReply + sFG);
            Lable = Lable.Replace("[选项内容]", sSelectContent);
            return Lable;
        }
        #region "单选题"
        /// <summary>
        /// Builds the single-choice question SQL for one chapter and style and renders it through
        /// CreateATEST with bExam false, so answers, replies and explanations are shown.
        /// </summary>
        public Table CreateTrainATEST(int Cptid, int Styleid, string Style, int TKID, ArrayList sReply)
        {
            string AllTestSQL=AppInfo.GetMyLS();
            string T_STest = "";
            // When AppInfo.IsMyErr accepts the value from GetMyLS, a fixed statement with LIMIT 5
            // is used, returning at most five questions. Only rows whose IsFav text lowercases to
            // "false" are kept.
            if (AppInfo.IsMyErr(AllTestSQL))
            {
                T_STest = "SELECT * FROM AllTest A,ATest B WHERE  A.Cptid={0} AND A.Styleid={1} AND A.TableID=B.ATestid and lower(A.IsFav)='false'  LIMIT 5";
            }
            else
            {
                // Otherwise the string from GetMyLS is placed in front of " * FROM ...", so it has
                // to supply the SELECT keyword and anything that goes between SELECT and the
                // column list.
                T_STest = AllTestSQL + " * FROM AllTest A,ATest B WHERE  A.Cptid={0} AND A.Styleid={1} AND A.TableID=B.ATestid and lower(A.IsFav)='false' ";
            }
            // {0} and {1} are filled with the chapter and style ids. For example, Cptid 7 and
            // Styleid 1 give "A.Cptid=7 AND A.Styleid=1".
            T_STest = String.Format(T_STest, Cptid, Styleid);
            return CreateATEST(T_STest, Styleid, Style, TKID, false, sReply);
        }
        /// <summary>
        /// Renders each single-choice row from sSQL as one table row. The stem and the options A–F
        /// become labels, and the stem turns red when the stored answer differs from the reply at
        /// the same position in sReply. With bExam true, the shown answer, the hidden answer value
        /// and the explanation are blanked.
        /// </summary>
        public Table CreateATEST(string sSQL, int Styleid, string Style, int TKID, bool bExam, ArrayList sReply)
        {
            // The folder is looked up once, so a missing TK row fails before any question is read.
            string ImgDir = GetImgDir(TKID);
            Table mytable = new Table();
            string strATEST = "<table width='100%' border='0' cellspacing='0' cellpadding='0'><tr ><td class='hangju'></td></tr>";
            string strANSWER = "<hr  class='xian2'/>[选项部分]<div class='daan'><span id=Key[AllTestid]_Reply>[答题答案]</span><span id=Key[AllTestid]_Answer>[显示答案]</span><span id=Key[AllTestid]_Explain style='color: #00CC66;'>[显示解题思路]</span><input name='Answer_[AllTestid]' type='hidden' id='Answer' value='[答案]'/><input name='Score_[AllTestid]' type='hidden' id='Score_[AllTestid]' value='[分数]'/></div></td></tr><tr ><td class='hangju' style='height: 5px'></td></tr></table>";
            // DbHelper.CreateDataTable runs the query against the bank selected by TKID. Row order
            // decides both the question numbers and which reply is paired with which question.
            DataTable dtTest = DbHelper.CreateDataTable(sSQL, TKID);
            // a walks sReply in step with the rows. sReply must hold at least one entry per row,
            // or the ArrayList indexer throws ArgumentOutOfRangeException.
            int a = 0;
            int myCount = 1;
            foreach (DataRow myRow in dtTest.Rows)
            {
                // The template is rebuilt for every row, because it is later rewritten in place by
                // the font-size replacement and the colour choice.
                strATEST = "<table width='100%' border='0' cellspacing='0' cellpadding='0'>";
                string AllTestid = myRow["AllTestid"].ToString();
                string TableName = myRow["TableName"].ToString();
                string TableID = myRow["TableID"].ToString();
                string ItemID = "0";
                // The composite key is AllTestid_TableName_TableID_ItemID_Styleid_Style_TKID. For
                // example, 15, "ATest", 42, 0, 1, "A1", 3 gives "15_ATest_42_0_1_A1_3". It names
                // the Reply_, Answer_ and Score_ fields and the Key…_Reply/Answer/Explain spans.
                // ItemID is 0 here because single-choice questions have no sub-items.
                string AllTestidTKI = "{0}_{1}_{2}_{3}_{4}_{5}_{6}";
                AllTestidTKI = String.Format(AllTestidTKI, AllTestid, TableName, TableID, ItemID, Styleid, Style, TKID);
                // The stem and options pass through ExamHelper.Text2Html before the image rewrite,
                // so the bracketed image names must survive that conversion for SetImage to find
                // them.
                string sTitle = ExamHelper.Text2Html(myRow["MainTitle"].ToString());
                string sA = ExamHelper.Text2Html(myRow["A"].ToString());
                string sB = ExamHelper.Text2Html(myRow["B"].ToString());
                string sC = ExamHelper.Text2Html(myRow["C"].ToString());
                string sD = ExamHelper.Text2Html(myRow["D"].ToString());
                string sE = ExamHelper.Text2Html(myRow["E"].ToString());
                string sF = ExamHelper.Text2Html(myRow["F"].ToString());
                string sAnswer = myRow["Answer"].ToString();
                
                // The comparison is exact and case-sensitive. "A" against "a" counts as a mismatch
                // and adds the red style to the stem span.
                if (sAnswer == (string)sReply[a])
                {
                    strATEST = strATEST + "<tr valign='top'><td class='neirong1'>第&nbsp;<span>[题号]</span>&nbsp;题&nbsp;<strong><span id=color_[AllTestid]>[题干]</span></strong>" + strANSWER;
                }
                else
                {
                    strATEST = strATEST + "<tr valign='top'><td class='neirong1'>第&nbsp;<span>[题号]</span>&nbsp;题&nbsp;<strong><span id=color_[AllTestid] style='color: #FF0000;'>[题干]</span></strong>" + strANSWER;
                }
                // a is advanced here, before the reply is read again further down, which is why
                // the display step uses sReply[a - 1].
                a += 1;
                // Adds an 18px font to every td in this question's template, including the spacer
                // cells from strANSWER. This runs before the content is inserted, so tds inside
                // stems or options are left untouched.
                strATEST = strATEST.Replace("<td", "<td style='font-size: 18px'");
                // The same score text goes to every single-choice question. For example,
                // ATEST_Score 1.5 writes "1.5".
                string sScore = ATEST_Score.ToString();
                string eplid = myRow["Eplid"].ToString();
                // Imgid is the row's value converted with Convert.ToInt32. An empty or non-numeric
                // value throws FormatException, and 0 or less means no image rewriting.
                int Imgid = Convert.ToInt32(myRow["Imgid"].ToString());
                if (Imgid > 0)
                {
                    SetImage(ref sTitle, Imgid, TKID, ImgDir);
                    SetImage(ref sA, Imgid, TKID, ImgDir);
                    SetImage(ref sB, Imgid, TKID, ImgDir);
                    SetImage(ref sC, Imgid, TKID, ImgDir);
                    SetImage(ref sD, Imgid, TKID, ImgDir);
                    SetImage(ref sE, Imgid, TKID, ImgDir);
                    SetImage(ref sF, Imgid, TKID, ImgDir);
                }
                // An empty option is skipped. Every shown option after the first is preceded by
                // <br>, so a question with only A and B produces two lines.
                string sSelect = "";
                if (sA != "")
                {
                    sSelect += GetATEST_Selects(AllTestidTKI, "．", "A", sA);
                }
                if (sB != "")
                {
                    sSelect = sSelect + "<br>" + GetATEST_Selects(AllTestidTKI, "．", "B", sB);
                }
                if (sC != "")
                {
                    sSelect = sSelect + "<br>" + GetATEST_Selects(AllTestidTKI, "．", "C", sC);
                }
                if (sD != "")
                {
                    sSelect = sSelect + "<br>" + GetATEST_Selects(AllTestidTKI, "．", "D", sD);
                }
                if (sE != "")
                {
                    sSelect = sSelect + "<br>" + GetATEST_Selects(AllTestidTKI, "．", "E", sE);
                }
                if (sF != "")
                {
                    sSelect = sSelect + "<br>" + GetATEST_Selects(AllTestidTKI, "．", "F", sF);
                }
                // Placeholders are filled after the template is complete, so the number, stem and
                // option list land inside the red or plain span chosen above.
                string STest = strATEST.Replace("[题号]", myCount.ToString());
                STest = STest.Replace("[题干]", sTitle);
                STest = STest.Replace("[选项部分]", sSelect);
                // In exam mode the correct answer is withheld both from the visible span and from
                // the hidden Answer_ input.
                if (bExam)
                {
                    STest = STest.Replace("[显示答案]", "");
                    STest = STest.Replace("[答案]", "");
                }
                else
                {
                    STest = STest.Replace("[显示答案]", "&nbsp;&nbsp;&nbsp;&nbsp;正确答案:" + sAnswer);
                    // The reply is HTML-encoded before display. Typed markup such as "<b>" shows
                    // as text, while the stored answer is inserted as it is.
                    STest = STest.Replace("[答题答案]", "&nbsp;&nbsp;&nbsp;&nbsp;答题答案:" + HttpUtility.HtmlEncode((string)sReply[a - 1]));
                    STest = STest.Replace("[答案]", sAnswer);
                }
                // [AllTestid] is filled after the options are inserted. The Reply_ ids inside the
                // labels already carry the key, and this pass fills the remaining ids in the
                // template.
                STest = STest.Replace("[分数]", sScore);
                STest = STest.Replace("[AllTestid]", AllTestidTKI);
                if (bExam)
                {
                    STest = STest.Replace("[显示解题思路]", "");
                }
                else
                {
                    // MyFlag records whether any Explain row was found. Without it, a question
                    // whose Eplid matches nothing would show the literal placeholder text.
                    bool MyFlag = false;
                    // Eplid is converted with Convert.ToInt32 as well. A value of 0 or less skips
                    // the Explain lookup entirely.
                    if (Convert.ToInt32(eplid) > 0)
                    {
                        string ExplainSQL = "select Imgid,Explain from Explain WHERE Eplid={0}";
                        ExplainSQL = String.Format(ExplainSQL, eplid);
                        DataTable dtExplain =  DbHelper.CreateDataTable(ExplainSQL,TKID);
                        foreach (DataRow myRowE in dtExplain.Rows)
                        {
                            string ShowSet = ExamHelper.Text2Html(myRowE["Explain"].ToString());
                            int tImgid = Convert.ToInt32(myRowE["Imgid"].ToString());
                            if (tImgid > 0)
                            {
                                SetImage(ref ShowSet, tImgid, TKID, ImgDir);
                            }
                            // Replace swaps every copy of the placeholder. After the first Explain
                            // row fills it, later rows find nothing to replace, so only the first
                            // row's text appears.
                            STest = STest.Replace("[显示解题思路]", "<br>&nbsp;&nbsp;&nbsp;&nbsp;解题思路：" + ShowSet);
                            MyFlag = true;
                        }
                    }
                    // Blanking the placeholder here covers both the zero-Eplid case and an Eplid
                    // with no Explain rows.
                    if (!MyFlag)
                    {
                        STest = STest.Replace("[显示解题思路]", "");
                    }
                }
                // Each question becomes one row with a single 800-pixel cell. tc.Text carries the
                // finished HTML as it is.
                TableRow tr = new TableRow();
                TableCell tc = new TableCell();
                tc.Text = STest;
                tc.VerticalAlign = VerticalAlign.Middle;
                tc.Width = 800;
                tr.Cells.Add(tc);
                mytable.Rows.Add(tr);
                // myCount numbers the questions from 1 in query order, independently of a. The two
                // stay equal because both rise once per row.
                myCount++;
            }
            return mytable;
        }
        #endregion
        #region "B1型选择题"
        /// <summary>
        /// Same query choice as CreateTrainATEST, joined to BTest instead. It renders B1 groups
        /// through CreateBTEST in non-exam mode.
        /// </summary>
        public Table CreateTrainBTEST(int Cptid, int Styleid, string Style, int TKID, ArrayList sReply)
        {
            string AllTestSQL = AppInfo.GetMyLS();
            string T_STest = "";
            if (AppInfo.IsMyErr(AllTestSQL))
            {
                T_STest = "SELECT * FROM AllTest A,BTest B WHERE  A.Cptid={0} AND A.Styleid={1} AND A.TableID=B.BTestid and lower(A.IsFav)='false'  LIMIT 5";
            }
            else
            {
                T_STest = AllTestSQL + " * FROM AllTest A,BTest B WHERE  A.Cptid={0} AND A.Styleid={1} AND A.TableID=B.BTestid and lower(A.IsFav)='false' ";
            }
            T_STest = String.Format(T_STest, Cptid, Styleid);
            return CreateBTEST(T_STest, Styleid, Style, TKID, false, sReply);
        }
        /// <summary>
        /// Renders each B1 row as one group: a stem, the shared options A–F as plain text, then the
        /// sub-questions from BTestItem, each numbered and coloured against its own reply. The
        /// answer and reply summaries and the explanation are shown once for the whole group.
        /// Numbering and reply consumption both continue across groups.
        /// </summary>
        public Table CreateBTEST(string sSQL, int Styleid, string Style, int TKID, bool bExam, ArrayList sReply)
        {
            string ImgDir = GetImgDir(TKID);
            Table mytable = new Table();
            string strBTEST = "<table width='100%' border='0' cellspacing='0' cellpadding='0'>";
            // The tail is shared by every sub-question and carries that item's hidden Answer_ and
            // Score_ inputs. Each item is therefore scored separately, although the group has one
            // visible answer summary.
            string strBTESTItem1 = "<input name='Answer_[AllTestid]' type='hidden' id='Answer' value='[答案]'/><input name='Score_[AllTestid]' type='hidden' id='Score_[AllTestid]' value='[分数]'/></td></tr></table>";
            // The group template. [题干] here receives the joined sub-question markup, while the
            // group stem goes into [总题干].
            string strTemp = "<table  class='neirong1' width='100%' border='0' cellspacing='0' cellpadding='0'><tr ><td class='hangju'></td></tr><tr valign='top'><td><strong>[总题号]</strong>[总题干]</td></tr><tr valign='top'><td>[选项部分]<hr  class='xian2'/></td></tr><tr valign='top'><td>[题干]</td></tr><tr><td colspan='2'><div class='daan'><span id=Key[AllTestid]_Reply>[答题答案]</span><span id=Key[AllTestid]_Answer>[显示答案]</span><span id=Key[AllTestid]_Explain style='color: #00CC66;'>[显示解题思路]</span></div></td></tr></table>";
            // The font size is applied to the group template once, before any content is inserted.
            // Sub-question markup gets its own replacement before it is joined, so no td is styled
            // twice.
            strTemp = strTemp.Replace("<td", "<td style='font-size: 18px'");
            DataTable dtTest = DbHelper.CreateDataTable(sSQL, TKID);
            // myCount is the running question number and i the position in sReply. Both advance
            // once per sub-question, not per group.
            int myCount = 1;
            int i = 0;
            foreach (DataRow myRow in dtTest.Rows)
            {
                string AllTestid = myRow["AllTestid"].ToString();
                string TableName = myRow["TableName"].ToString();
                string TableID = myRow["TableID"].ToString();
                string AllTestidTKI = "{0}_{1}_{2}_{3}_{4}_{5}_{6}";
                // This group-level key uses item id 0. It is overwritten for each sub-question
                // further down.
                AllTestidTKI = String.Format(AllTestidTKI, AllTestid, TableName, TableID, 0, Styleid, Style, TKID);
                string sTitle = ExamHelper.Text2Html(myRow["MainTitle"].ToString());
                string sA = ExamHelper.Text2Html(myRow["A"].ToString());
                string sB = ExamHelper.Text2Html(myRow["B"].ToString());
                string sC = ExamHelper.Text2Html(myRow["C"].ToString());
                string sD = ExamHelper.Text2Html(myRow["D"].ToString());
                string sE = ExamHelper.Text2Html(myRow["E"].ToString());
                string sF = ExamHelper.Text2Html(myRow["F"].ToString());

                // Every sub-question in every group carries the same BTEST_Score text.
                string sScore = BTEST_Score.ToString();
                string eplid = myRow["Eplid"].ToString();
                int Imgid = Convert.ToInt32(myRow["Imgid"].ToString());
                if (Imgid > 0)
                {
                    SetImage(ref sTitle, Imgid, TKID, ImgDir);
                    SetImage(ref sA, Imgid, TKID, ImgDir);
                    SetImage(ref sB, Imgid, TKID, ImgDir);
                    SetImage(ref sC, Imgid, TKID, ImgDir);
                    SetImage(ref sD, Imgid, TKID, ImgDir);
                    SetImage(ref sE, Imgid, TKID, ImgDir);
                    SetImage(ref sF, Imgid, TKID, ImgDir);
                }
                // These are reset per group. startNum holds the number of the group's first
                // sub-question for the range label.
                string sAnswer = "";
                string sReplys = "";
                string sQuestionList = "";
                int startNum = myCount;
                // Sub-questions are fetched in ItemOrder for the group's TableID, so ItemOrder
                // decides their numbering.
                string sSQL1 = "SELECT * FROM BTestItem WHERE BTestID={0} ORDER BY ItemOrder";
                sSQL1 = String.Format(sSQL1, TableID);

                DataTable dtTemp = DbHelper.CreateDataTable(sSQL1, TKID);
                foreach (DataRow myRow1 in dtTemp.Rows)
                {
                    string sAnswerTemp = myRow1["Answer"].ToString();
                    strBTEST = "<table width='100%' border='0' cellspacing='0' cellpadding='0'><tr>";
                    // Each sub-question answer is compared exactly with the next reply in sReply.
                    // sReply must hold one entry per sub-question across all groups.
                    if (sAnswerTemp == (string)sReply[i])
                    {
                        strBTEST = strBTEST + "<tr><td>第&nbsp;<span>[题号]</span>&nbsp;题&nbsp;<span id=color_[AllTestid]>[题干]</span></td><td align='right'>" + strBTESTItem1;
                    }
                    else
                    {
                        strBTEST = strBTEST + "<tr><td>第&nbsp;<span>[题号]</span>&nbsp;题&nbsp;<span id=color_[AllTestid] style='color: #FF0000;'>[题干]</span></td><td align='right'>" + strBTESTItem1;
                    }
                    // i advances before the reply is reused, hence sReply[i - 1] when building the
                    // reply summary.
                    i++;
                    strBTEST = strBTEST.Replace("<td", "<td style='font-size: 18px'");
                    string sTitleTemp = ExamHelper.Text2Html(myRow1["Btitle"].ToString());
                    string BTestItemID = myRow1["BTestItemID"].ToString();
                    AllTestidTKI = "{0}_{1}_{2}_{3}_{4}_{5}_{6}";
                    // The sub-question key carries BTestItemID in the item slot. For example, item
                    // 88 of group 15 gives "15_BTest_42_88_…" when TableName is "BTest".
                    AllTestidTKI = String.Format(AllTestidTKI, AllTestid, TableName, TableID, BTestItemID, Styleid, Style, TKID);
                    // A sub-question title is rewritten with the group's image id first and then
                    // with its own Imgid. Tags left unconverted by the first pass can still be
                    // picked up by the second.
                    if (Imgid > 0)
                        SetImage(ref sTitleTemp, Imgid, TKID, ImgDir);
                    int eImgid = Convert.ToInt32(myRow1["Imgid"].ToString());
                    if (eImgid > 0)
                    {
                        SetImage(ref sTitleTemp, eImgid, TKID, ImgDir);
                    }
                    // Builds "number．answer；" per item. For three items numbered 1–3 with answers
                    // A, C, B, the summary becomes "1．A；2．C；3．B；" before trimming.
                    sAnswer += myCount + "．" + sAnswerTemp + "；";
                    // Replies are HTML-encoded as they are collected, and the stored answers are
                    // not.
                    sReplys += myCount + "．" + HttpUtility.HtmlEncode((string)sReply[i - 1]) + "；";
                    string TestTemp = strBTEST.Replace("[题号]", myCount.ToString());
                    TestTemp = TestTemp.Replace("[题干]", sTitleTemp);
                    TestTemp = TestTemp.Replace("[AllTestid]", AllTestidTKI);
                    if (bExam)
                    {
                        TestTemp = TestTemp.Replace("[答案]", "");
                    }
                    else
                    {
                        TestTemp = TestTemp.Replace("[答案]", sAnswerTemp);
                    }
                    TestTemp = TestTemp.Replace("[分数]", sScore);
                    sQuestionList += TestTemp;
                    myCount++;
                }
                // Removes only the final "；" (one character). Example: "1．A；2．C；" becomes
                // "1．A；2．C".
                if (sAnswer.Length > 0)
                {
                    sAnswer = sAnswer.Remove(sAnswer.Length - ("；").Length);
                }
                if (sReplys.Length > 0)
                {
                    sReplys = sReplys.Remove(sReplys.Length - ("；").Length);
                }
                // myCount already points past the last sub-question, hence the -1. A group that
                // started at 4 with three items gives "（4～6题共用备选答案）".
                string bzString = string.Format("（{0}～{1}题共用备选答案）<br>", startNum, myCount - 1);
                // Shared options are plain text with letters, not labels. B1 replies are carried
                // per sub-question rather than per option.
                string sSelect = "";
                if (sA != "")
                {
                    sSelect = sSelect + "A．" + sA;
                }
                if (sB != "")
                {
                    sSelect = sSelect + "<br>B．" + sB;
                }
                if (sC != "")
                {
                    sSelect = sSelect + "<br>C．" + sC;
                }
                if (sD != "")
                {
                    sSelect = sSelect + "<br>D．" + sD;
                }
                if (sE != "")
                {
                    sSelect = sSelect + "<br>E．" + sE;
                }
                if (sF != "")
                {
                    sSelect = sSelect + "<br>F．" + sF;
                }
                // The range label and the group stem fill the bold header line. The option list
                // and the joined sub-questions fill the following rows.
                string BTest = strTemp.Replace("[总题号]", bzString);
                BTest = BTest.Replace("[总题干]", sTitle);
                BTest = BTest.Replace("[选项部分]", sSelect);
                BTest = BTest.Replace("[题干]", sQuestionList);
                if (bExam)
                {
                    BTest = BTest.Replace("[显示答案]", "");
                }
                else
                {
                    // The group shows a single combined answer line and a single combined reply
                    // line, rather than one per sub-question.
                    BTest = BTest.Replace("[显示答案]", "<br>&nbsp;&nbsp;&nbsp;&nbsp;正确答案:" + sAnswer);
                    BTest = BTest.Replace("[答题答案]", "&nbsp;&nbsp;&nbsp;&nbsp;答题答案:" + sReplys);
                }
                // At this point AllTestidTKI holds the last sub-question's key, because the item
                // loop overwrites it. The group's Key…_Reply/Answer/Explain spans therefore carry
                // that item's key.
                BTest = BTest.Replace("[AllTestid]", AllTestidTKI);
                if (bExam)
                {
                    BTest = BTest.Replace("[显示解题思路]", "");
                }
                else
                {
                    // The explanation lookup uses the group row's Eplid. As elsewhere, only the
                    // first Explain row's text is shown.
                    bool MyFlag = false;
                    if (Convert.ToInt32(eplid) > 0)
                    {
                        string ExplainSQL = "select Imgid,Explain from Explain WHERE Eplid={0}";
                        ExplainSQL = String.Format(ExplainSQL, eplid);
                        DataTable dtExplain =  DbHelper.CreateDataTable(ExplainSQL,TKID);
                        foreach (DataRow myRowE in dtExplain.Rows)
                        {
                            string ShowSet = ExamHelper.Text2Html(myRowE["Explain"].ToString());
                            int tImgid = Convert.ToInt32(myRowE["Imgid"].ToString());
                            if (tImgid > 0)
                            {
                                SetImage(ref ShowSet, tImgid, TKID, ImgDir);
                            }
                            BTest = BTest.Replace("[显示解题思路]", "<br>&nbsp;&nbsp;&nbsp;&nbsp;解题思路：" + ShowSet);
                            MyFlag = true;
                        }
                    }
                    if (!MyFlag)
                    {
                        BTest = BTest.Replace("[显示解题思路]", "");
                    }
                }
                // The whole group, header and all sub-questions, goes into a single cell.
                TableRow tr = new TableRow();
                TableCell tc = new TableCell();
                tc.Text = BTest;
                tc.VerticalAlign = VerticalAlign.Middle;
                tc.Width = 800;
                tr.Cells.Add(tc);
                mytable.Rows.Add(tr);
            }
            return mytable;
        }
        #endregion
        #region "A3、A4型题"
        /// <summary>
        /// Same query choice as the other CreateTrain methods, joined to A3Test. It calls
        /// CreateA3TEST with false for bExam whatever bExam value is received.
        /// </summary>
        public Table CreateTrainA3TEST(int Cptid, int Styleid, string Style, int TKID,bool bExam, ArrayList sReply)
        {
            string AllTestSQL = AppInfo.GetMyLS();
            string T_STest = "";
            if (AppInfo.IsMyErr(AllTestSQL))
            {
                T_STest = "SELECT * FROM AllTest A,A3Test B WHERE  A.Cptid={0} AND A.Styleid={1} AND A.TableID=B.A3Testid and lower(A.IsFav)='false'  LIMIT 5";
            }
            else
            {
                T_STest = AllTestSQL + " * FROM AllTest A,A3Test B WHERE  A.Cptid={0} AND A.Styleid={1} AND A.TableID=B.A3Testid and lower(A.IsFav)='false' ";
            }
            T_STest = String.Format(T_STest, Cptid, Styleid);
            return CreateA3TEST(T_STest, Styleid, Style, TKID, false, sReply);
        }
        /// <summary>
        /// Renders A3/A4 groups: a shared case stem (FrontTitle), then each A3TestItem sub-question
        /// with its own stem and up to 15 labelled options A–O. Each sub-question is coloured
        /// against its own reply. The answer and reply summaries and the explanation appear once
        /// per group, and numbering and reply consumption continue across groups.
        /// </summary>
        public Table CreateA3TEST(string sSQL, int Styleid, string Style, int TKID, bool bExam, ArrayList sReply)
        {
            string ImgDir = GetImgDir(TKID);
            Table mytable = new Table();
            string strAAST = "";
            // The group template is styled with the 18px font once. Sub-question markup is
            // inserted into [试题] afterwards and carries no td of its own.
            string strA3TEST = "<table width='100%' border='0' cellspacing='0' cellpadding='0'><tr ><td class='hangju'></td></tr><tr valign='top'><td class='neirong1'><strong>[总题号]<br></strong>[总题干]<hr  class='xian2'/>[试题]<div class='daan'><span id=Key[AllTestid]_Reply>[答题答案]</span><span id=Key[AllTestid]_Answer>[显示答案]</span><span id=Key[AllTestid]_Explain style='color: #00CC66;'>[显示解题思路]</span></div></td></tr></table>";
            strA3TEST = strA3TEST.Replace("<td", "<td style='font-size: 18px'");
            DataTable dtTest = DbHelper.CreateDataTable(sSQL, TKID);
            // Z_Num is the running question number across all groups, starting at 1.
            int Z_Num = 1;
            // The option strings live outside both loops. sG–sO are only refreshed when ItemNum is
            // above 6, but they are also only shown under that same condition, so values left from
            // an earlier item never appear.
            string sA = "";
            string sB = "";
            string sC = "";
            string sD = "";
            string sE = "";
            string sF = "";
            string sG = "";
            string sH = "";
            string sI = "";
            string sJ = "";
            string sK = "";
            string sL = "";
            string sM = "";
            string sN = "";
            string sO = "";
            string sW,sSubject, sTestText, sSelects, sAnswer;
            // count is the position in sReply. It advances once per sub-question over the whole
            // table.
            int count = 0;
            foreach (DataRow myRow in dtTest.Rows)
            {
                string AllTestid = myRow["AllTestid"].ToString();
                string TableName = myRow["TableName"].ToString();
                string TableID = myRow["TableID"].ToString();
                string AllTestidTKI = "{0}_{1}_{2}_{3}_{4}_{5}_{6}";
                // A group-level key with item id 0. It is replaced by each sub-question's key
                // inside the item loop.
                AllTestidTKI = String.Format(AllTestidTKI, AllTestid, TableName, TableID, 0, Styleid, Style, TKID);
                // The shared case text comes from FrontTitle. Each sub-question's own stem comes
                // from MainTitle of A3TestItem.
                string scTitle = ExamHelper.Text2Html(myRow["FrontTitle"].ToString());
                string sScore = A3TEST_Score.ToString();
                string eplid = myRow["Eplid"].ToString();
                int Imgid = Convert.ToInt32(myRow["Imgid"].ToString());
                // The group's Imgid rewrites the case text here and, further down, the stem and
                // options of every sub-question. No per-item image id is read in this method.
                if (Imgid > 0)
                {
                    SetImage(ref scTitle, Imgid, TKID, ImgDir);
                }
                string sQuestionList = "";
                sSubject = "";
                sAnswer = "";
                sTestText = "";
                // startNum captures the first number of this group, for the "（x～y题共用题干）" label.
                int startNum = Z_Num;
                DataTable dtTemp = new DataTable();
                string sSQL1 = "SELECT * FROM A3TestItem WHERE A3TestID={0} ORDER BY ItemOrder";
                sSQL1 = String.Format(sSQL1, TableID);
                dtTemp = DbHelper.CreateDataTable(sSQL1, TKID);
                // Sub-questions are processed in ItemOrder. Each one consumes exactly one sReply
                // entry.
                foreach (DataRow myRow1 in dtTemp.Rows)
                {
                    sA = ExamHelper.Text2Html(myRow1["A"].ToString());
                    sB = ExamHelper.Text2Html(myRow1["B"].ToString());
                    sC = ExamHelper.Text2Html(myRow1["C"].ToString());
                    sD = ExamHelper.Text2Html(myRow1["D"].ToString());
                    sE = ExamHelper.Text2Html(myRow1["E"].ToString());
                    sF = ExamHelper.Text2Html(myRow1["F"].ToString());
                    // ItemNum is parsed with int.Parse, so an empty value throws. Above 6 it
                    // enables options G through O.
                    int ItemNum = int.Parse(myRow1["ItemNum"].ToString());
                    if (ItemNum > 6)
                    {
                        sG = ExamHelper.Text2Html(myRow1["G"].ToString());
                        sH = ExamHelper.Text2Html(myRow1["H"].ToString());
                        sI = ExamHelper.Text2Html(myRow1["I"].ToString());
                        sJ = ExamHelper.Text2Html(myRow1["J"].ToString());
                        sK = ExamHelper.Text2Html(myRow1["K"].ToString());
                        sL = ExamHelper.Text2Html(myRow1["L"].ToString());
                        sM = ExamHelper.Text2Html(myRow1["M"].ToString());
                        sN = ExamHelper.Text2Html(myRow1["N"].ToString());
                        sO = ExamHelper.Text2Html(myRow1["O"].ToString());
                    }
                    sAnswer = myRow1["Answer"].ToString();
                    strAAST = "";
                    // Exact, case-sensitive comparison. A mismatch gives the sub-question stem
                    // span a red style.
                    if (sAnswer == (string)sReply[count])
                    {
                        strAAST = "第&nbsp;<span>[题号]</span>&nbsp;题&nbsp;<span id=color_[AllTestid]>[题干]</span> <input name='Answer_[AllTestid]' type='hidden' id='Answer' value='[答案]'/><input name='Score_[AllTestid]' type='hidden' id='Score_[AllTestid]' value='[分数]'/><br>[选项]";
                    }
                    else
                    {
                        strAAST = "第&nbsp;<span>[题号]</span>&nbsp;题&nbsp;<span id=color_[AllTestid] style='color: #FF0000;'>[题干]</span> <input name='Answer_[AllTestid]' type='hidden' id='Answer' value='[答案]'/><input name='Score_[AllTestid]' type='hidden' id='Score_[AllTestid]' value='[分数]'/><br>[选项]";
                    }
                    // count advances before the reply is read again, hence sReply[count - 1] in
                    // the summary.
                    count++;
                    strAAST = strAAST.Replace("<td", "<td style='font-size: 18px'");
                    string sTitle = ExamHelper.Text2Html(myRow1["MainTitle"].ToString());
                    string A3TestItemID = myRow1["A3TestItemID"].ToString();
                    AllTestidTKI = "{0}_{1}_{2}_{3}_{4}_{5}_{6}";
                    // The sub-question key carries A3TestItemID in the item slot. Its Reply_
                    // labels and hidden inputs are therefore distinct per sub-question.
                    AllTestidTKI = String.Format(AllTestidTKI, AllTestid, TableName, TableID, A3TestItemID, Styleid, Style, TKID);
                    if (Imgid > 0)
                    {
                        SetImage(ref sTitle, Imgid, TKID, ImgDir);
                        SetImage(ref sA, Imgid, TKID, ImgDir);
                        SetImage(ref sB, Imgid, TKID, ImgDir);
                        SetImage(ref sC, Imgid, TKID, ImgDir);
                        SetImage(ref sD, Imgid, TKID, ImgDir);
                        SetImage(ref sE, Imgid, TKID, ImgDir);
                        SetImage(ref sF, Imgid, TKID, ImgDir);
                        if (ItemNum > 6)
                        {
                            SetImage(ref sG, Imgid, TKID, ImgDir);
                            SetImage(ref sH, Imgid, TKID, ImgDir);
                            SetImage(ref sI, Imgid, TKID, ImgDir);
                            SetImage(ref sJ, Imgid, TKID, ImgDir);
                            SetImage(ref sK, Imgid, TKID, ImgDir);
                            SetImage(ref sL, Imgid, TKID, ImgDir);
                            SetImage(ref sM, Imgid, TKID, ImgDir);
                            SetImage(ref sN, Imgid, TKID, ImgDir);
                            SetImage(ref sO, Imgid, TKID, ImgDir);
                        }
                    }
                    // Option labels are rebuilt for each sub-question. Empty options are skipped,
                    // and every shown option after the first is preceded by <br>.
                    sSelects = "";
                    if (sA != "")
                    {
                        // The empty separator makes the leading symbol just the letter. For
                        // example, option A with text "Fever" displays as "AFever" inside the
                        // label.
                        sSelects += GetA3TEST_Selects(AllTestidTKI, "", "A", sA);
                    }
                    if (sB != "")
                    {
                        sSelects = sSelects + "<br>" + GetA3TEST_Selects(AllTestidTKI, "", "B", sB);
                    }
                    if (sC != "")
                    {
                        sSelects = sSelects + "<br>" + GetA3TEST_Selects(AllTestidTKI, "", "C", sC);
                    }
                    if (sD != "")
                    {
                        sSelects = sSelects + "<br>" + GetA3TEST_Selects(AllTestidTKI, "", "D", sD);
                    }
                    if (sE != "")
                    {
                        sSelects = sSelects + "<br>" + GetA3TEST_Selects(AllTestidTKI, "", "E", sE);
                    }
                    if (sF != "")
                    {
                        sSelects = sSelects + "<br>" + GetA3TEST_Selects(AllTestidTKI, "", "F", sF);
                    }
                    // G–O are appended only for items declaring more than six options, in letter
                    // order after F.
                    if (ItemNum > 6)
                    {
                        if (sG != "")
                        {
                            sSelects = sSelects + "<br>" + GetA3TEST_Selects(AllTestidTKI, "", "G", sG);
                        }
                        if (sH != "")
                        {
                            sSelects = sSelects + "<br>" + GetA3TEST_Selects(AllTestidTKI, "", "H", sH);
                        }
                        if (sI != "")
                        {
                            sSelects = sSelects + "<br>" + GetA3TEST_Selects(AllTestidTKI, "", "I", sI);
                        }
                        if (sJ != "")
                        {
                            sSelects = sSelects + "<br>" + GetA3TEST_Selects(AllTestidTKI, "", "J", sJ);
                        }
                        if (sK != "")
                        {
                            sSelects = sSelects + "<br>" + GetA3TEST_Selects(AllTestidTKI, "", "K", sK);
                        }
                        if (sL != "")
                        {
                            sSelects = sSelects + "<br>" + GetA3TEST_Selects(AllTestidTKI, "", "L", sL);
                        }
                        if (sM != "")
                        {
                            sSelects = sSelects + "<br>" + GetA3TEST_Selects(AllTestidTKI, "", "M", sM);
                        }
                        if (sN != "")
                        {
                            sSelects = sSelects + "<br>" + GetA3TEST_Selects(AllTestidTKI, "", "N", sN);
                        }
                        if (sO != "")
                        {
                            sSelects = sSelects + "<br>" + GetA3TEST_Selects(AllTestidTKI, "", "O", sO);
                        }
                    }
                    // Unlike B1, no "．" sits between number and answer. Items 3 and 4 with answers
                    // C and E give "3C；4E；" before trimming.
                    sSubject += Z_Num + "" + sAnswer + "；";
                    sTestText += Z_Num + "" + HttpUtility.HtmlEncode((string)sReply[count - 1]) + "；";
                    string sReReply = strAAST.Replace("[题号]", Z_Num.ToString());
                    sReReply = sReReply.Replace("[题干]", sTitle);
                    sReReply = sReReply.Replace("[AllTestid]", AllTestidTKI);
                    if (bExam)
                    {
                        sReReply = sReReply.Replace("[答案]", "");
                    }
                    else
                    {
                        sReReply = sReReply.Replace("[答案]", sAnswer);
                    }
                    sReReply = sReReply.Replace("[分数]", sScore);
                    sReReply = sReReply.Replace("[选项]", sSelects);
                    sQuestionList += sReReply + "<br>";
                    Z_Num++;
                }
                // Drops the final "；" from each summary. An empty group leaves both summaries
                // empty and skips the trim.
                if (sSubject.Length > 0)
                {
                    sSubject = sSubject.Remove(sSubject.Length - ("；").Length);
                }
                if (sTestText.Length > 0)
                {
                    sTestText = sTestText.Remove(sTestText.Length - ("；").Length);
                }
                // Z_Num already points past the group's last sub-question. A group covering
                // questions 3 and 4 gives "（3～4题共用题干）".
                string bzString = string.Format("（{0}～{1}题共用题干）", startNum, Z_Num - 1);
                sW = strA3TEST.Replace("[总题号]", bzString);
                sW = sW.Replace("[总题干]", scTitle);
                sW = sW.Replace("[试题]", sQuestionList);
                if (bExam)
                {
                    sW = sW.Replace("[显示答案]", "");
                }
                else
                {
                    sW = sW.Replace("[显示答案]", "<br>&nbsp;&nbsp;&nbsp;&nbsp;正确答案:" + sSubject);
                    sW = sW.Replace("[答题答案]", "&nbsp;&nbsp;&nbsp;&nbsp;答题答案:" + sTestText);
                }
                // The group spans take the last sub-question's key, since AllTestidTKI was
                // overwritten in the item loop.
                sW = sW.Replace("[AllTestid]", AllTestidTKI);
                if (bExam)
                {
                    sW = sW.Replace("[显示解题思路]", "");
                }
                else
                {
                    // The explanation is looked up once per group from the group row's Eplid. Only
                    // the first Explain row's text survives the placeholder replacement.
                    bool MyFlag = false;
                    if (Convert.ToInt32(eplid) > 0)
                    {
                        string ExplainSQL = "select Imgid,Explain from Explain WHERE Eplid={0}";
                        ExplainSQL = String.Format(ExplainSQL, eplid);
                        DataTable dtExplain =  DbHelper.CreateDataTable(ExplainSQL,TKID);
                        foreach (DataRow myRowE in dtExplain.Rows)
                        {
                            string ShowSet = ExamHelper.Text2Html(myRowE["Explain"].ToString());
                            int tImgid = Convert.ToInt32(myRowE["Imgid"].ToString());
                            if (tImgid > 0)
                            {
                                SetImage(ref ShowSet, tImgid, TKID, ImgDir);
                            }
                            sW = sW.Replace("[显示解题思路]", "<br>&nbsp;&nbsp;&nbsp;&nbsp;解题思路：" + ShowSet);
                            MyFlag = true;
                        }
                    }
                    if (!MyFlag)
                    {
                        sW = sW.Replace("[显示解题思路]", "");
                    }
                }
                TableRow tr = new TableRow();
                TableCell tc = new TableCell();
                tc.Text = sW;
                tc.VerticalAlign = VerticalAlign.Middle;
                tc.Width = 800;
                tr.Cells.Add(tc);
                mytable.Rows.Add(tr);
            }
            return mytable;
        }
        #endregion
        #region "多项选择题"
        /// <summary>
        /// Same query choice as the others, joined to XTEST. It renders through CreateXTEST in
        /// non-exam mode.
        /// </summary>
        public Table CreateTrainXTEST(int Cptid, int Styleid, string Style, int TKID, ArrayList sReply)
        {
            string AllTestSQL = AppInfo.GetMyLS();
            string T_STest = "";
            if (AppInfo.IsMyErr(AllTestSQL))
            {
                T_STest = "SELECT * FROM AllTest A,XTEST B WHERE  A.Cptid={0} AND A.Styleid={1} AND A.TableID=B.XTESTid and lower(A.IsFav)='false'  LIMIT 5";
            }
            else
            {
                T_STest = AllTestSQL + " * FROM AllTest A,XTEST B WHERE  A.Cptid={0} AND A.Styleid={1} AND A.TableID=B.XTESTid and lower(A.IsFav)='false' ";
            }

            T_STest = String.Format(T_STest, Cptid, Styleid);
            return CreateXTEST(T_STest, Styleid, Style, TKID, false, sReply);
        }
        /// <summary>
        /// Renders multiple-choice rows the same way CreateATEST renders single-choice rows:
        /// options A–F as labels, exact answer comparison, and per-question answer, reply and
        /// explanation display unless bExam is true.
        /// </summary>
        public Table CreateXTEST(string sSQL, int Styleid, string Style, int TKID, bool bExam, ArrayList sReply)
        {
            string ImgDir = GetImgDir(TKID);
            Table mytable = new Table();
            string strXTEST = "<table width='100%' border='0' cellspacing='0' cellpadding='0'><tr ><td class='hangju'></td></tr>";
            string strANSWER = "<hr  class='xian2'/>[选项部分]<div class='daan'><span id=Key[AllTestid]_Reply>[答题答案]</span><span id=Key[AllTestid]_Answer>[显示答案]</span><span id=Key[AllTestid]_Explain style='color: #00CC66;'>[显示解题思路]</span><input name='Answer_[AllTestid]' type='hidden' id='Answer' value='[答案]'/><input name='Score_[AllTestid]' type='hidden' id='Score_[AllTestid]' value='[分数]'/></div></td></tr></table>";
            DataTable dtTest = DbHelper.CreateDataTable(sSQL, TKID);
            int myCount = 1;
            int i = 0;
            foreach (DataRow myRow in dtTest.Rows)
            {
                string AllTestid = myRow["AllTestid"].ToString();
                string TableName = myRow["TableName"].ToString();
                string TableID = myRow["TableID"].ToString();
                string ItemID = "0";
                string AllTestidTKI = "{0}_{1}_{2}_{3}_{4}_{5}_{6}";
                AllTestidTKI = String.Format(AllTestidTKI, AllTestid, TableName, TableID, ItemID, Styleid, Style, TKID);
                string sTitle = ExamHelper.Text2Html(myRow["MainTitle"].ToString());
                string sA = ExamHelper.Text2Html(myRow["A"].ToString());
                string sB = ExamHelper.Text2Html(myRow["B"].ToString());
                string sC = ExamHelper.Text2Html(myRow["C"].ToString());
                string sD = ExamHelper.Text2Html(myRow["D"].ToString());
                string sE = ExamHelper.Text2Html(myRow["E"].ToString());
                string sF = ExamHelper.Text2Html(myRow["F"].ToString());
                string sAnswer = myRow["Answer"].ToString();
                strXTEST = "<table width='100%' border='0' cellspacing='0' cellpadding='0'>";
                // The reply is read once and reused for both the comparison and the display, so i
                // only needs to advance once per row.
                string sReply1 = (string)sReply[i];
                // The comparison is on the whole string, so letter order matters. Answer "ACD"
                // matches reply "ACD", but a reply of "CAD" is marked red.
                if (sAnswer == sReply1)
                {
                    strXTEST = strXTEST + "<tr valign='top'><td class='neirong1'>第&nbsp;<span>[题号]</span>&nbsp;题&nbsp;<strong><span id=color_[AllTestid]>[题干]</span></strong>" + strANSWER;
                }
                else
                {
                    strXTEST = strXTEST + "<tr valign='top'><td class='neirong1'>第&nbsp;<span>[题号]</span>&nbsp;题&nbsp;<strong><span id=color_[AllTestid] style='color: #FF0000;'>[题干]</span></strong>" + strANSWER;
                }
                i += 1;
                strXTEST = strXTEST.Replace("<td", "<td style='font-size: 18px'");
                // Every multiple-choice question carries the same XTEST_Score text in its hidden
                // Score_ input.
                string sScore = XTEST_Score.ToString();
                string eplid = myRow["Eplid"].ToString();
                int Imgid = Convert.ToInt32(myRow["Imgid"].ToString());
                if (Imgid > 0)
                {
                    SetImage(ref sTitle, Imgid, TKID, ImgDir);
                    SetImage(ref sA, Imgid, TKID, ImgDir);
                    SetImage(ref sB, Imgid, TKID, ImgDir);
                    SetImage(ref sC, Imgid, TKID, ImgDir);
                    SetImage(ref sD, Imgid, TKID, ImgDir);
                    SetImage(ref sE, Imgid, TKID, ImgDir);
                    SetImage(ref sF, Imgid, TKID, ImgDir);
                }
                string sSelect = "";
                if (sA != "")
                {
                    sSelect += GetXTEST_Selects(AllTestidTKI, "．", "A", sA);
                }
                if (sB != "")
                {
                    sSelect = sSelect + "<br>" + GetXTEST_Selects(AllTestidTKI, "．", "B", sB);
                }
                if (sC != "")
                {
                    sSelect = sSelect + "<br>" + GetXTEST_Selects(AllTestidTKI, "．", "C", sC);
                }
                if (sD != "")
                {
                    sSelect = sSelect + "<br>" + GetXTEST_Selects(AllTestidTKI, "．", "D", sD);
                }
                if (sE != "")
                {
                    sSelect = sSelect + "<br>" + GetXTEST_Selects(AllTestidTKI, "．", "E", sE);
                }
                if (sF != "")
                {
                    sSelect = sSelect + "<br>" + GetXTEST_Selects(AllTestidTKI, "．", "F", sF);
                }
                string STest = strXTEST.Replace("[题号]", myCount.ToString());
                STest = STest.Replace("[题干]", sTitle);
                STest = STest.Replace("[选项部分]", sSelect);
                if (bExam)
                {
                    STest = STest.Replace("[显示答案]", "");
                    STest = STest.Replace("[答案]", "");
                }
                else
                {
                    STest = STest.Replace("[显示答案]", "&nbsp;&nbsp;&nbsp;&nbsp;正确答案:" + sAnswer);
                    // The reply read at the top of the row is shown HTML-encoded. The stored
                    // answer goes in unencoded.
                    STest = STest.Replace("[答题答案]", "&nbsp;&nbsp;&nbsp;&nbsp;答题答案:" + HttpUtility.HtmlEncode(sReply1));
                    STest = STest.Replace("[答案]", sAnswer);
                }
                STest = STest.Replace("[分数]", sScore);
                STest = STest.Replace("[AllTestid]", AllTestidTKI);
                if (bExam)
                {
                    STest = STest.Replace("[显示解题思路]", "");
                }
                else
                {
                    bool MyFlag = false;
                    if (Convert.ToInt32(eplid) > 0)
                    {
                        string ExplainSQL = "select Imgid,Explain from Explain WHERE Eplid={0}";
                        ExplainSQL = String.Format(ExplainSQL, eplid);
                        DataTable dtExplain =  DbHelper.CreateDataTable(ExplainSQL, TKID);
                        foreach (DataRow myRowE in dtExplain.Rows)
                        {
                            string ShowSet = ExamHelper.Text2Html(myRowE["Explain"].ToString());
                            int tImgid = Convert.ToInt32(myRowE["Imgid"].ToString());
                            if (tImgid > 0)
                            {
                                SetImage(ref ShowSet, tImgid, TKID, ImgDir);
                            }
                            // As in the other builders, a second Explain row finds no placeholder
                            // left, so only the first row's text shows.
                            STest = STest.Replace("[显示解题思路]", "<br>&nbsp;&nbsp;&nbsp;&nbsp;解题思路：" + ShowSet);
                            MyFlag = true;
                        }
                    }
                    if (!MyFlag)
                    {
                        STest = STest.Replace("[显示解题思路]", "");
                    }
                }
                TableRow tr = new TableRow();
                TableCell tc = new TableCell();
                tc.Text = STest;
                tc.VerticalAlign = VerticalAlign.Middle;
                tc.Width = 800;
                tr.Cells.Add(tc);
                mytable.Rows.Add(tr);
                myCount++;
            }
            return mytable;
        }
        #endregion
        #region "填空题"
        /// <summary>
        /// Same query choice as the others, but it selects named columns from AllTest and TKTest,
        /// so Imgid and Eplid come from AllTest and MainTitle and Answer from TKTest.
        /// </summary>
        public Table CreateTrainTKTEST(int Cptid, int Styleid, string Style, int TKID, ArrayList sReply)
        {
            string AllTestSQL = AppInfo.GetMyLS();
            string T_STest = "";
            if (AppInfo.IsMyErr(AllTestSQL))
            {
                T_STest = "SELECT A.[AllTestid],A.[TableName],A.[TableID],A.[Imgid],A.[Eplid],B.[TKTestid],B.[MainTitle],B.[Answer] FROM AllTest A,TKTest B WHERE  A.Cptid={0} AND A.Styleid={1} AND A.TableID=B.TKTestid and lower(A.IsFav)='false'  LIMIT 5";
            }
            else
            {
                T_STest = AllTestSQL + " A.[AllTestid],A.[TableName],A.[TableID],A.[Imgid],A.[Eplid],B.[TKTestid],B.[MainTitle],B.[Answer] FROM AllTest A,TKTest B WHERE  A.Cptid={0} AND A.Styleid={1} AND A.TableID=B.TKTestid and lower(A.IsFav)='false' ";
            }
            T_STest = String.Format(T_STest, Cptid, Styleid);
            return CreateTKTEST(T_STest, Styleid, Style, TKID, false, sReply);
        }
        /// <summary>
        /// Renders fill-in questions. Each has a stem, the reply and correct answer lines, and an
        /// explanation, with no option list. The red mark comes from a comparison that ignores
        /// ASCII spaces.
        /// </summary>
        public Table CreateTKTEST(string sSQL, int Styleid, string Style, int TKID, bool bExam, ArrayList sReply)
        {
            string ImgDir = GetImgDir(TKID);
            Table mytable = new Table();
            string strSTEST = "<table width='100%' border='0' cellspacing='0' cellpadding='0'><tr ><td class='hangju'></td></tr>";
            string strANSWER = "<div class='daan'><span id=Key[AllTestid]_Reply>[答题答案]</span><span id=Key[AllTestid]_Answer>[显示答案]</span><span id=Key[AllTestid]_Explain style='color: #00CC66;'>[显示解题思路]</span><input name='Answer_[AllTestid]' type='hidden' id='Answer' value='[答案]'/><input name='Score_[AllTestid]' type='hidden' id='Score_[AllTestid]' value='[分数]'/></div></td></tr><tr ><td class='hangju' style='height: 5px'></td></tr></table>";
            // This font replacement applies to the initial template, which is replaced at the
            // start of every row. Only the per-row replacement further down affects the output.
            strSTEST = strSTEST.Replace("<td", "<td style='font-size: 18px'");
            DataTable dtTest = DbHelper.CreateDataTable(sSQL, TKID);
            int Z_Num = 1;
            int i = 0;
            foreach (DataRow myRow in dtTest.Rows)
            {
                string AllTestid = myRow["AllTestid"].ToString();
                string TableName = myRow["TableName"].ToString();
                string TableID = myRow["TableID"].ToString();
                string ItemID = "0";
                string AllTestidTKI = "{0}_{1}_{2}_{3}_{4}_{5}_{6}";
                AllTestidTKI = String.Format(AllTestidTKI, AllTestid, TableName, TableID, ItemID, Styleid, Style, TKID);
                string sTitle = ExamHelper.Text2Html(myRow["MainTitle"].ToString());
                // The stored answer is converted with Text2Html before both the comparison and its
                // display, and may later receive image tags.
                string sAnswer = ExamHelper.Text2Html(myRow["Answer"].ToString());
                strSTEST = "<table width='100%' border='0' cellspacing='0' cellpadding='0'>";
                // All ASCII spaces are removed from both sides before an exact compare. "心 脏"
                // matches "心脏", while tabs and full-width spaces still count.
                if (sAnswer.Replace(" ", "") == ((string)sReply[i]).Replace(" ", ""))
                {
                    strSTEST = strSTEST + "<tr valign='top'><td class='neirong1'>第&nbsp;<span>[题号]</span>&nbsp;题&nbsp;<span id=color_[AllTestid]>[题干]</span>" + strANSWER;
                }
                else
                {
                    strSTEST = strSTEST + "<tr valign='top'><td class='neirong1'>第&nbsp;<span>[题号]</span>&nbsp;题&nbsp;<span id=color_[AllTestid] style='color: #FF0000;'>[题干]</span>" + strANSWER;
                }
                i += 1;
                strSTEST = strSTEST.Replace("<td", "<td style='font-size: 18px'");
                string sScore = TKTEST_Score.ToString();
                string eplid = myRow["Eplid"].ToString();
                int Imgid = Convert.ToInt32(myRow["Imgid"].ToString());
                // With an image id, both the stem and the displayed answer get bracketed image
                // names rewritten.
                if (Imgid > 0)
                {
                    SetImage(ref sTitle, Imgid, TKID, ImgDir);
                    SetImage(ref sAnswer, Imgid, TKID, ImgDir);
                }
                string sSelect = "<label>答案：<input name='Reply_{0}' type='text' size='80' maxlength='200' style='border-style:Solid;' /></label>";
                sSelect = String.Format(sSelect, AllTestidTKI);
                string STest = strSTEST.Replace("[题号]", Z_Num.ToString());
                STest = STest.Replace("[题干]", sTitle);
                if (bExam)
                {
                    STest = STest.Replace("[显示答案]", "");
                    STest = STest.Replace("[答案]", "");
                }
                else
                {
                    // The correct answer is shown on its own line. The reply is HTML-encoded just
                    // below.
                    STest = STest.Replace("[显示答案]", "<br>&nbsp;&nbsp;&nbsp;&nbsp;正确答案:" + sAnswer);
                    STest = STest.Replace("[答题答案]", "&nbsp;&nbsp;&nbsp;&nbsp;答题答案:" + HttpUtility.HtmlEncode((string)sReply[i - 1]));
                    STest = STest.Replace("[答案]", sAnswer);
                }
                STest = STest.Replace("[分数]", sScore);
                STest = STest.Replace("[AllTestid]", AllTestidTKI);
                if (bExam)
                {
                    STest = STest.Replace("[显示解题思路URL]", "");
                    STest = STest.Replace("[显示解题思路]", "");
                }
                else
                {
                    // Explanation handling matches the other builders: the first Explain row fills
                    // the placeholder, and it is blanked when none is found.
                    bool MyFlag = false;
                    if (Convert.ToInt32(eplid) > 0)
                    {
                        string ExplainSQL = "select Imgid,Explain from Explain WHERE Eplid={0}";
                        ExplainSQL = String.Format(ExplainSQL, eplid);
                        DataTable dtExplain = DbHelper.CreateDataTable(ExplainSQL, TKID);
                        foreach (DataRow myRowE in dtExplain.Rows)
                        {
                            string ShowSet = ExamHelper.Text2Html(myRowE["Explain"].ToString());
                            int tImgid = Convert.ToInt32(myRowE["Imgid"].ToString());
                            if (tImgid > 0)
                            {
                                SetImage(ref ShowSet, tImgid, TKID, ImgDir);
                            }
                            STest = STest.Replace("[显示解题思路]", "<br>&nbsp;&nbsp;&nbsp;&nbsp;解题思路：" + ShowSet);
                            MyFlag = true;
                        }
                    }
                    if (!MyFlag)
                    {
                        STest = STest.Replace("[显示解题思路]", "");
                    }
                }
                TableRow tr = new TableRow();
                TableCell tc = new TableCell();
                tc.Text = STest;
                tc.VerticalAlign = VerticalAlign.Middle;
                tc.Width = 800;
                tr.Cells.Add(tc);
                mytable.Rows.Add(tr);
                // Z_Num numbers fill-in questions from 1 in query order. It rises with i, so the
                // numbers stay aligned with the replies.
                Z_Num++;
            }
            return mytable;
        }
        #endregion
        #region "简答题"
        /// <summary>
        /// Same query choice, with named columns from AllTest and JDTest. It renders through
        /// CreateJDTEST in non-exam mode.
        /// </summary>
        public Table CreateTrainJDTEST(int Cptid, int Styleid, string Style, int TKID, ArrayList sReply)
        {
            string AllTestSQL = AppInfo.GetMyLS();
            string T_STest = "";
            if (AppInfo.IsMyErr(AllTestSQL))
            {
                T_STest = "SELECT A.[AllTestid],A.[TableName],A.[TableID],A.[Imgid],A.[Eplid],B.[JDTestid],B.[MainTitle],B.[Answer] FROM AllTest A,JDTest B WHERE  A.Cptid={0} AND A.Styleid={1} AND A.TableID=B.JDTestid and lower(A.IsFav)='false'  LIMIT 5";
            }
            else
            {
                T_STest = AllTestSQL + " A.[AllTestid],A.[TableName],A.[TableID],A.[Imgid],A.[Eplid],B.[JDTestid],B.[MainTitle],B.[Answer] FROM AllTest A,JDTest B WHERE  A.Cptid={0} AND A.Styleid={1} AND A.TableID=B.JDTestid and lower(A.IsFav)='false' ";
            }
            T_STest = String.Format(T_STest, Cptid, Styleid);
            return CreateJDTEST(T_STest, Styleid, Style, TKID, false, sReply);
        }
        /// <summary>
        /// Renders short-answer questions with the same layout and flow as CreateTKTEST. The
        /// per-question template is built fresh in strJDTest, and strSTEST holds the shared closing
        /// markup.
        /// </summary>
        public Table CreateJDTEST(string sSQL, int Styleid, string Style, int TKID, bool bExam, ArrayList sReply)
        {
            string ImgDir = GetImgDir(TKID);
            Table mytable = new Table();
            string strANSWER = "<table width='100%' border='0' cellspacing='0' cellpadding='0'><tr ><td class='hangju'></td></tr>";
            string strSTEST = "<div class='daan'><span id=Key[AllTestid]_Reply>[答题答案]</span><span id=Key[AllTestid]_Answer>[显示答案]</span><span id=Key[AllTestid]_Explain style='color: #00CC66;'>[显示解题思路]</span><input name='Answer_[AllTestid]' type='hidden' id='Answer' value='[答案]'/><input name='Score_[AllTestid]' type='hidden' id='Score_[AllTestid]' value='[分数]'/></div></td></tr><tr ><td class='hangju' style='height: 5px'></td></tr></table>";
            DataTable dtTest = DbHelper.CreateDataTable(sSQL, TKID);
            int Z_Num = 1;
            int i = 0;
            foreach (DataRow myRow in dtTest.Rows)
            {
                string AllTestid = myRow["AllTestid"].ToString();
                string TableName = myRow["TableName"].ToString();
                string TableID = myRow["TableID"].ToString();
                string ItemID = "0";
                string AllTestidTKI = "{0}_{1}_{2}_{3}_{4}_{5}_{6}";
                AllTestidTKI = String.Format(AllTestidTKI, AllTestid, TableName, TableID, ItemID, Styleid, Style, TKID);
                string sTitle = ExamHelper.Text2Html(myRow["MainTitle"].ToString());
                string sAnswer = ExamHelper.Text2Html(myRow["Answer"].ToString());
                string strJDTest = "<table width='100%' border='0' cellspacing='0' cellpadding='0'>";
                // Unlike the fill-in builder, the comparison keeps spaces. Any difference in
                // whitespace or wording from the HTML-converted answer marks the stem red.
                if (sAnswer == (string)sReply[i])
                {
                    strJDTest = strJDTest + "<tr valign='top'><td class='neirong1'>第&nbsp;<span>[题号]</span>&nbsp;题&nbsp;<span id=color_[AllTestid]>[题干]</span>" + strSTEST;
                }
                else
                {
                    strJDTest = strJDTest + "<tr valign='top'><td class='neirong1'>第&nbsp;<span>[题号]</span>&nbsp;题&nbsp;<span id=color_[AllTestid] style='color: #FF0000;'>[题干]</span>" + strSTEST;
                }
                i += 1;
                strJDTest = strJDTest.Replace("<td", "<td style='font-size: 18px'");
                string sScore = JDTEST_Score.ToString();
                string eplid = myRow["Eplid"].ToString();
                int Imgid = Convert.ToInt32(myRow["Imgid"].ToString());
                if (Imgid > 0)
                {
                    SetImage(ref sTitle, Imgid, TKID, ImgDir);
                    SetImage(ref sAnswer, Imgid, TKID, ImgDir);
                }
                string sSelect = "<label>答案：<textarea name='Reply_{0}' cols='80' rows='5'></textarea></label>";
                sSelect = String.Format(sSelect, AllTestidTKI);
                string STest = strJDTest.Replace("[题号]", Z_Num.ToString());
                STest = STest.Replace("[题干]", sTitle);
                if (bExam)
                {
                    STest = STest.Replace("[显示答案]", "");
                    STest = STest.Replace("[答案]", "");
                }
                else
                {
                    STest = STest.Replace("[显示答案]", "<br>&nbsp;&nbsp;&nbsp;&nbsp;正确答案:" + sAnswer);
                    // The reply consumed above is shown HTML-encoded next to the stored answer.
                    STest = STest.Replace("[答题答案]", "&nbsp;&nbsp;&nbsp;&nbsp;答题答案:" + HttpUtility.HtmlEncode((string)sReply[i - 1]));
                    STest = STest.Replace("[答案]", sAnswer);
                }
                STest = STest.Replace("[分数]", sScore);
                STest = STest.Replace("[AllTestid]", AllTestidTKI);
                if (bExam)
                {
                    STest = STest.Replace("[显示解题思路]", "");
                }
                else
                {
                    // The explanation text also passes through Text2Html and, when its own Imgid
                    // is positive, through the image rewrite.
                    bool MyFlag = false;
                    if (Convert.ToInt32(eplid) > 0)
                    {
                        string ExplainSQL = "select Imgid,Explain from Explain WHERE Eplid={0}";
                        ExplainSQL = String.Format(ExplainSQL, eplid);
                        DataTable dtExplain = DbHelper.CreateDataTable(ExplainSQL, TKID);
                        foreach (DataRow myRowE in dtExplain.Rows)
                        {
                            string ShowSet = ExamHelper.Text2Html(myRowE["Explain"].ToString());
                            int tImgid = Convert.ToInt32(myRowE["Imgid"].ToString());
                            if (tImgid > 0)
                            {
                                SetImage(ref ShowSet, tImgid, TKID, ImgDir);
                            }
                            STest = STest.Replace("[显示解题思路]", "<br>&nbsp;&nbsp;&nbsp;&nbsp;解题思路：" + ShowSet);
                            MyFlag = true;
                        }
                    }
                    if (!MyFlag)
                    {
                        STest = STest.Replace("[显示解题思路]", "");
                    }
                }
                TableRow tr = new TableRow();
                TableCell tc = new TableCell();
                tc.Text = STest;
                tc.VerticalAlign = VerticalAlign.Middle;
                tc.Width = 800;
                tr.Cells.Add(tc);
                mytable.Rows.Add(tr);
                Z_Num++;
            }
            return mytable;
        }
        #endregion
        #region "判断题"
        /// <summary>
        /// Same query choice, joined to PDTest. It renders true/false questions through
        /// CreatePDTEST in non-exam mode.
        /// </summary>
        public Table CreateTrainPDTEST(int Cptid, int Styleid, string Style, int TKID, ArrayList sReply)
        {
            string AllTestSQL = AppInfo.GetMyLS();
            string T_STest = "";
            if (AppInfo.IsMyErr(AllTestSQL))
            {
                T_STest = "SELECT * FROM AllTest A,PDTest B WHERE  A.Cptid={0} AND A.Styleid={1} AND A.TableID=B.PDTestid and lower(A.IsFav)='false'  LIMIT 5";
            }
            else
            {
                T_STest = AllTestSQL + " * FROM AllTest A,PDTest B WHERE  A.Cptid={0} AND A.Styleid={1} AND A.TableID=B.PDTestid and lower(A.IsFav)='false' ";
            }
            T_STest = String.Format(T_STest, Cptid, Styleid);
            return CreatePDTEST(T_STest,Styleid, Style, TKID, false, sReply);
        }
        /// <summary>
        /// Renders true/false questions as two-option single-choice questions. It uses the
        /// single-choice label helper for options A and B and compares each answer exactly with the
        /// reply at the same position.
        /// </summary>
        public Table CreatePDTEST(string sSQL, int Styleid, string Style, int TKID, bool bExam, ArrayList sReply)
        {
            string ImgDir = GetImgDir(TKID);
            Table mytable = new Table();
            string strPDTEST = "<table width='100%' border='0' cellspacing='0' cellpadding='0'><tr ><td class='hangju'></td></tr>";
            string strANSWER = "<hr  class='xian2'/>[选项部分]<div class='daan'><span id=Key[AllTestid]_Reply>[答题答案]</span><span id=Key[AllTestid]_Answer>[显示答案]</span><span id=Key[AllTestid]_Explain style='color: #00CC66;'>[显示解题思路]</span><input name='Answer_[AllTestid]' type='hidden' id='Answer' value='[答案]'/><input name='Score_[AllTestid]' type='hidden' id='Score_[AllTestid]' value='[分数]'/></div></td></tr><tr ><td class='hangju' style='height: 5px'></td></tr></table>";
            DataTable dtTest = DbHelper.CreateDataTable(sSQL, TKID);
            int Z_Num = 1;
            int a = 0;
            foreach (DataRow myRow in dtTest.Rows)
            {
                string AllTestid = myRow["AllTestid"].ToString();
                string TableName = myRow["TableName"].ToString();
                string TableID = myRow["TableID"].ToString();
                string ItemID = "0";
                string AllTestidTKI = "{0}_{1}_{2}_{3}_{4}_{5}_{6}";
                AllTestidTKI = String.Format(AllTestidTKI, AllTestid, TableName, TableID, ItemID, Styleid, Style, TKID);
                string sTitle = ExamHelper.Text2Html(myRow["MainTitle"].ToString());
                string sA = ExamHelper.Text2Html(myRow["A"].ToString());
                string sB = ExamHelper.Text2Html(myRow["B"].ToString());
                // The stored answer is compared directly with the reply, so it has to use the same
                // letter form as the option labels ("A" or "B").
                string sAnswer = myRow["Answer"].ToString();
                strPDTEST = "<table width='100%' border='0' cellspacing='0' cellpadding='0'>";
                if (sAnswer == (string)sReply[a])
                {
                    strPDTEST = strPDTEST + "<tr valign='top'><td class='neirong1'>第&nbsp;<span>[题号]</span>&nbsp;题&nbsp;<strong><span id=color_[AllTestid]>[题干]</span></strong>" + strANSWER;
                }
                else
                {
                    strPDTEST = strPDTEST + "<tr valign='top'><td class='neirong1'>第&nbsp;<span>[题号]</span>&nbsp;题&nbsp;<strong><span id=color_[AllTestid] style='color: #FF0000;'>[题干]</span></strong>" + strANSWER;
                }
                a += 1;
                strPDTEST = strPDTEST.Replace("<td", "<td style='font-size: 18px'");
                string sScore = PDTEST_Score.ToString();
                string eplid = myRow["Eplid"].ToString();
                int Imgid = Convert.ToInt32(myRow["Imgid"].ToString());
                if (Imgid > 0)
                {
                    SetImage(ref sTitle, Imgid, TKID, ImgDir);
                    SetImage(ref sA, Imgid, TKID, ImgDir);
                    SetImage(ref sB, Imgid, TKID, ImgDir);
                }
                string sSelect = "";
                // Only options A and B are read. An empty option is left out, so a question with
                // an empty B shows one label.
                if (sA != "")
                {
                    sSelect += GetATEST_Selects(AllTestidTKI, "．", "A", sA);
                }
                if (sB != "")
                {
                    sSelect = sSelect + "<br>" + GetATEST_Selects(AllTestidTKI, "．", "B", sB);
                }
                string STest = strPDTEST.Replace("[题号]", Z_Num.ToString());
                STest = STest.Replace("[题干]", sTitle);
                STest = STest.Replace("[选项部分]", sSelect);
                if (bExam)
                {
                    STest = STest.Replace("[显示答案]", "");
                    STest = STest.Replace("[答案]", "");
                }
                else
                {
                    STest = STest.Replace("[显示答案]", "&nbsp;&nbsp;&nbsp;&nbsp;正确答案:" + sAnswer);
                    // a has already moved past this row, so a - 1 selects this question's reply
                    // for display.
                    STest = STest.Replace("[答题答案]", "&nbsp;&nbsp;&nbsp;&nbsp;答题答案:" + HttpUtility.HtmlEncode((string)sReply[a - 1]));
                    STest = STest.Replace("[答案]", sAnswer);
                }

                STest = STest.Replace("[分数]", sScore);
                STest = STest.Replace("[AllTestid]", AllTestidTKI);
                if (bExam)
                {
                    STest = STest.Replace("[显示解题思路]", "");
                }
                else
                {
                    bool MyFlag = false;
                    if (Convert.ToInt32(eplid) > 0)
                    {
                        string ExplainSQL = "select Imgid,Explain from Explain WHERE Eplid={0}";
                        ExplainSQL = String.Format(ExplainSQL, eplid);
                        DataTable dtExplain =  DbHelper.CreateDataTable(ExplainSQL,TKID);
                        foreach (DataRow myRowE in dtExplain.Rows)
                        {
                            string ShowSet = ExamHelper.Text2Html(myRowE["Explain"].ToString());
                            int tImgid = Convert.ToInt32(myRowE["Imgid"].ToString());
                            if (tImgid > 0)
                            {
                                SetImage(ref ShowSet, tImgid, TKID, ImgDir);
                            }
                            STest = STest.Replace("[显示解题思路]", "<br>&nbsp;&nbsp;&nbsp;&nbsp;解题思路：" + ShowSet);
                            MyFlag = true;
                        }
                    }
                    if (!MyFlag)
                    {
                        STest = STest.Replace("[显示解题思路]", "");
                    }
                }
                TableRow tr = new TableRow();
                TableCell tc = new TableCell();
                tc.Text = STest;
                tc.VerticalAlign = VerticalAlign.Middle;
                tc.Width = 800;
                tr.Cells.Add(tc);
                mytable.Rows.Add(tr);
                // Z_Num numbers true/false questions from 1 in query order, one per row.
                Z_Num++;
            }   
            return mytable;
        }
        #endregion
    }
}
