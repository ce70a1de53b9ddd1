/*
 * Lists the chapters of one subject as a grid of links into Train_Test.aspx and sets the page's
 * breadcrumb bar. Page_Load reads the source, subject and TKID context from the query string and
 * passes it to Bind_tblChapter. Bind_tblChapter queries the Chapter table and carries the same
 * context into every link. Page_Load then points the Top control's entries at the home page, the
 * main menu, the source menu and the subject page.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

namespace EvviTro
{
    public partial class Train_ChapterMenu : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                // Every one of these query values is required: a missing one throws at ToString,
                // and a non-numeric TKID throws in Convert.ToInt32.
                string Srcid = Request.QueryString["Srcid"].ToString();
                string Source = Request.QueryString["Source"].ToString();
                string Sbjid = Request.QueryString["Sbjid"].ToString();
                string Subject = Request.QueryString["Subject"].ToString();
                int TKID = Convert.ToInt32(Request.QueryString["TKID"].ToString());
                string TKName = Request.QueryString["TKName"].ToString();
                Bind_tblChapter(Srcid, Source, Sbjid, Subject, TKID, TKName);

                Top Top1 = (Top)this.FindControl("Top");
                Top1.SetTK("返回首页", "index.aspx");
                Top1.SetTrain("主菜单", "Menu.aspx?TKID=" + TKID + "&TKName=" + TKName);
                // Display texts are HTML-encoded, while the link URLs carry the raw values.
                Top1.SetSubject(HttpUtility.HtmlEncode(Source), "SourceMenu.aspx?TKID=" + TKID + "&TKName=" + TKName);
                Top1.SetChapter(HttpUtility.HtmlEncode(Subject), "Train_Subject.aspx?Srcid=" + Srcid + "&Source=" + Source + "&TKID=" + TKID + "&TKNAME=" + TKName);
            }
        }

        protected override void OnInit(EventArgs e)
        {
            InitializeComponent();
            base.OnInit(e);
        }

        private void InitializeComponent()
        {
        }

        /// <summary>
        /// Places three chapters per table row. Each chapter gets an icon cell 50 wide and a text
        /// cell 210 wide, so a full row has six cells.
        /// </summary>
        private void Bind_tblChapter(string Srcid, string Source, string Sbjid, string Subject, int TKID, string TKName)
        {
            string SQL = "SELECT Cptid,Chapter FROM Chapter WHERE Sbjid={0} AND Srcid={1}";
            // Sbjid and Srcid are converted to integers before they go into the SQL, so
            // non-numeric values throw here.
            SQL = string.Format(SQL, Convert.ToInt32(Sbjid), Convert.ToInt32(Srcid));
            DataTable dt = db.CreateDataTable(SQL, TKID);
            // These values are URL-encoded for the query string and then attribute-encoded,
            // because the URL sits inside a single-quoted href.
            Source = HttpUtility.HtmlAttributeEncode(HttpUtility.UrlEncode(Source));
            Subject = HttpUtility.HtmlAttributeEncode(HttpUtility.UrlEncode(Subject));
            TKName = HttpUtility.HtmlAttributeEncode(HttpUtility.UrlEncode(TKName));
            // p1 links the chapter icon and p2 links the label. Both build the same
            // Train_Test.aspx URL, and p2 adds the visible text as {8}.
            string p1 = "<a href='Train_Test.aspx?Srcid={0}&Source={1}&Sbjid={2}&Subject={3}&Cptid={4}&Chapter={5}&TKID={6}&TKName={7}'><img src='image/Chapter.jpg' width='42' height='39' border='0' /></a>";
            string p2 = "<a href='Train_Test.aspx?Srcid={0}&Source={1}&Sbjid={2}&Subject={3}&Cptid={4}&Chapter={5}&TKID={6}&TKName={7}'>{8}</a>";
            int I = dt.Rows.Count;
            // Each pass uses up to three rows: the loop's own i++ plus the two inside the body.
            // With 7 chapters, passes start at i=0, 3 and 6, giving rows of 3, 3 and 1 chapters.
            for (int i = 0; i < I; i++)
            {
                DataRow dr = dt.Rows[i];
                int Cptid = int.Parse(dr[0].ToString());
                string Chapter = dr[1].ToString();
                TableRow tr = new TableRow();
                
                TableCell tc = new TableCell();
                tc.Text = string.Format(p1, Srcid, Source, Sbjid, Subject, Cptid, Chapter, TKID, TKName);
                tc.VerticalAlign = VerticalAlign.Middle;
                tc.Width = 50;
                tr.Cells.Add(tc);
                tc = new TableCell();
                // The label reads like '3．Chapter', with a full-width point between number and
                // name.
                tc.Text = string.Format(p2, Srcid, Source, Sbjid, Subject, Cptid, Chapter, TKID, TKName, Cptid + "．" + Chapter);
                tc.Width = 210;
                tc.HorizontalAlign = HorizontalAlign.Left;
                tr.Cells.Add(tc);

                // The bounds checks let the last row stop short when the chapter count is not a
                // multiple of three.
                i++;
                if (i<I)
                {
                    dr = dt.Rows[i];
                    Cptid = int.Parse(dr[0].ToString());
                    Chapter = dr[1].ToString();
                    tc = new TableCell();
                    tc.Text = Cptid.ToString();
                    tc.Text = string.Format(p1, Srcid, Source, Sbjid, Subject, Cptid, Chapter, TKID, TKName);
                    tc.Width = 50;
                    tr.Cells.Add(tc);
                    tc = new TableCell();
                    tc.Text = string.Format(p2, Srcid, Source, Sbjid, Subject, Cptid, Chapter, TKID, TKName, Cptid + "．" + Chapter);
                    tc.Width = 210;
                    tc.HorizontalAlign = HorizontalAlign.Left;
                    tr.Cells.Add(tc);
                }

                i++;
                if (i<I)
                {
                    dr = dt.Rows[i];
                    Cptid = int.Parse(dr[0].ToString());
                    Chapter = dr[1].ToString();
                    tc = new TableCell();
                    tc.Text = Cptid.ToString();
                    tc.Text = string.Format(p1, Srcid, Source, Sbjid, Subject, Cptid, Chapter, TKID, TKName);
                    tc.Width = 50;
                    tr.Cells.Add(tc);
                    tc = new TableCell();
                    tc.Text = string.Format(p2, Srcid, Source, Sbjid, Subject, Cptid, Chapter, TKID, TKName, Cptid + "．" + Chapter);
                    tc.Width = 210;
                    tc.HorizontalAlign = HorizontalAlign.Left;
                    tr.Cells.Add(tc);
                }
                tblChapter.Rows.Add(tr);
            }
        }
    }
}
