/*
 * Lists the subjects of one source as a two-column grid of links. Page_Load reads Srcid, Source,
 * TKID and TKName from the query string and calls Bind_tblSubject. Bind_tblSubject queries the
 * Subject rows whose Sbjid appears in a Chapter of that source and lays them out two per table
 * row, each link leading to Train_ChapterMenu.aspx with the same parameters plus the subject. The
 * Top control then gets links back to the home page, the main menu and the source menu.
 */
namespace EvviTro
{
    using System;
    using System.Data;
    using System.Web;
    using System.Web.SessionState;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.Web.UI.HtmlControls;
    using System.Data.SQLite;

    /// <summary>
    /// 题目总目录
    /// </summary>
    public class Train_Subject : System.Web.UI.Page
    {
        protected Top Top;
        protected System.Web.UI.WebControls.Table tblSubject;
        protected Bottom Bottom;

        protected void Page_Load(object sender, System.EventArgs e)
        {
            // 在此处放置用户代码以初始化页面
            if (!IsPostBack)
            {
                // All four query-string values are required: a missing one makes ToString throw,
                // and a non-numeric TKID fails in Convert.ToInt32.
                string Srcid = Request.QueryString["Srcid"].ToString();
                string Source = Request.QueryString["Source"].ToString();
                int TKID = System.Convert.ToInt32(Request.QueryString["TKID"].ToString());
                string TKName = Request.QueryString["TKName"].ToString();

                Bind_tblSubject(Srcid, Source, TKID, TKName);

                Top oTop = (Top)this.FindControl("Top");
                oTop.SetTK("返回首页", "index.aspx");
                oTop.SetTrain("主菜单", string.Format("Menu.aspx?TKID={0}&TKName={1}", TKID, TKName));
                oTop.SetSubject(HttpUtility.HtmlEncode(Source), string.Format("SourceMenu.aspx?TKID={0}&TKName={1}", TKID,TKName));
            }
        }

        #region Web 窗体设计器生成的代码

        override protected void OnInit(EventArgs e)
        {
            //
            // CODEGEN: 该调用是 ASP.NET Web 窗体设计器所必需的。
            //
            InitializeComponent();
            base.OnInit(e);
        }

        /// <summary>
        /// 设计器支持所需的方法 - 不要使用代码编辑器修改
        /// 此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {

        }
        #endregion

        #region 自定义函数
        private void Bind_tblSubject(string Srcid, string Source, int TKID,string TKName)
        {
            string sql = "SELECT Sbjid,Subject FROM Subject WHERE Sbjid in (SELECT DISTINCT Sbjid FROM Chapter WHERE Srcid={0})";
            long SrcidValue;
            // Srcid reaches the SQL only as a parsed long; anything else becomes NULL, and
            // Srcid=NULL matches no chapter, so the table stays empty.
            sql = string.Format(sql, long.TryParse(Srcid, out SrcidValue) ? SrcidValue.ToString() : "NULL");
            DataTable dtSbjid = db.CreateDataTable(sql, TKID);
            // Encoded after the query so that the raw Srcid is what gets parsed above;
            // URL-encoding keeps the values intact as query parameters, and attribute-encoding
            // keeps them inside the quoted href.
            Srcid = HttpUtility.HtmlAttributeEncode(HttpUtility.UrlEncode(Srcid));
            Source = HttpUtility.HtmlAttributeEncode(HttpUtility.UrlEncode(Source));
            TKName = HttpUtility.HtmlAttributeEncode(HttpUtility.UrlEncode(TKName));

            string sUrl1 = "<a href='Train_ChapterMenu.aspx?Srcid={0}&Source={1}&Sbjid={2}&Subject={3}&TKID={4}&TKName={5}'><img src='image/Subject.jpg' width='42' height='39' border='0' /></a>";
            string sUrl2 = "<a href='Train_ChapterMenu.aspx?Srcid={0}&Source={1}&Sbjid={2}&Subject={3}&TKID={4}&TKName={5}'>{6}</a>";
            int count = dtSbjid.Rows.Count;
            // Two subjects share a table row, because the loop body advances i itself to take the
            // second record. With three subjects, row one holds subjects 0 and 1 and row two holds
            // subject 2 alone.
            for (int i = 0; i < count; i++)
            {
                DataRow dr = dtSbjid.Rows[i];
                int Sbjid = int.Parse(dr[0].ToString());
                string Subject = dr[1].ToString().Trim();

                TableRow tr = new TableRow();     //书签（图片）					
                TableCell tc1 = new TableCell();
                tc1.Text = string.Format(sUrl1, Srcid, Source, Sbjid, Subject, TKID, TKName);
                tc1.VerticalAlign = VerticalAlign.Middle;
                tc1.Width = 50;
                tr.Cells.Add(tc1);

                TableCell tc2 = new TableCell();   //书签（文字，与tc1同行）
                tc2.Text = string.Format(sUrl2, Srcid, Source, Sbjid, Subject, TKID, TKName, Sbjid + "．" + Subject);
                tc2.Width = 250;
                tc2.HorizontalAlign = HorizontalAlign.Left;
                tr.Cells.Add(tc2);

                i++;
                if (i < count)  //如果有下一条记录
                {
                    dr = dtSbjid.Rows[i];
                    Sbjid = int.Parse(dr[0].ToString());
                    Subject = dr[1].ToString().Trim();

                    TableCell tc3 = new TableCell();  //书签（图片）
                    tc3.Text = Sbjid.ToString();
                    tc3.Text = string.Format(sUrl1, Srcid, Source, Sbjid, Subject, TKID, TKName);
                    tc3.Width = 50;
                    tr.Cells.Add(tc3);

                    TableCell tc4 = new TableCell();  //书签（文字，与tc3同行）
                    tc4.Text = string.Format(sUrl2, Srcid, Source, Sbjid, Subject, TKID, TKName, Sbjid + "．" + Subject);
                    tc4.Width = 600;
                    tc4.HorizontalAlign = HorizontalAlign.Left;
                    tr.Cells.Add(tc4);
                }
                else
                {
                    // A lone last subject's text cell is widened to 750 to fill the row.
                    tc2.Width = 750;
                }
                tblSubject.Rows.Add(tr);
            }
        }
        #endregion
    }
}
