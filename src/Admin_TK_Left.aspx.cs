/*
 * Builds the left menu HTML on first load and puts it into ltMenu. Each TK row from the user
 * database becomes an entry, and the GoUrl query value decides how deep the entries go. For the
 * chapter page the entries go down to subjects, for the test page down to chapters, and for any
 * other value each TK is a single link. Subject and chapter levels appear only when
 * prg.IsExist_TKFile reports the TK's file, and they are read from that TK's own database.
 */
using System;
using System.Data;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

//题库维护框架（Admin_TK_Index）的左侧菜单：列出各题库，点击后在右框打开 GoUrl 所指的管理页。
//章节管理要先选科目，试题管理要先选科目和章节。
public partial class Admin_TK_Left : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        Admin_CheckLogin.CheckLogin(this);
        if (!IsPostBack)
        {
            // A missing GoUrl gives "", which takes the plain-link branch with an empty page name.
            string sGoUrl = Request.QueryString["GoUrl"] == null ? "" : Request.QueryString["GoUrl"].ToString();
            StringBuilder sb = new StringBuilder();
            if (sGoUrl == "Admin_TK_Test_Manage.aspx")
            {
                sb.Append("<a href='Admin_TK_Test_Manage.aspx?Search=on' target='right'>搜索试题</a>");
            }
            sb.Append("<ul>");
            DataTable dtTK = EvviTro.Userdb.CreateDataTable("SELECT TKID,TKName FROM TK ORDER BY Sortid");
            foreach (DataRow drTK in dtTK.Rows)
            {
                int TKID = int.Parse(drTK["TKID"].ToString());
                string TKName = drTK["TKName"].ToString();
                // The TK name is URL-encoded for the Name query value and HTML-encoded where it
                // shows as text.
                string sName = HttpUtility.UrlEncode(TKName);
                if (sGoUrl == "Admin_TK_Chapter_Manage.aspx" || sGoUrl == "Admin_TK_Test_Manage.aspx")
                {
                    sb.Append("<li>" + HttpUtility.HtmlEncode(TKName));
                    // With no file for this TK, the entry stays as plain text with no links under
                    // it.
                    if (EvviTro.prg.IsExist_TKFile(TKID))
                    {
                        sb.Append("<ul>");
                        DataTable dtSbj = EvviTro.db.CreateDataTable("SELECT Sbjid,Subject FROM Subject ORDER BY Sortid", TKID);
                        foreach (DataRow drSbj in dtSbj.Rows)
                        {
                            string Sbjid = drSbj["Sbjid"].ToString();
                            string Subject = HttpUtility.HtmlEncode(drSbj["Subject"].ToString());
                            if (sGoUrl == "Admin_TK_Chapter_Manage.aspx")
                            {
                                sb.AppendFormat("<li><a href='{0}?TKID={1}&Sbjid={2}&Name={3}' target='right'>{4}</a></li>", sGoUrl, TKID, Sbjid, sName, Subject);
                                // continue skips the chapter level, so chapter-manage links stop
                                // at subjects.
                                continue;
                            }
                            sb.Append("<li>" + Subject + "<ul>");
                            // Sbjid comes from the subject row just read, so each subject lists
                            // only its own chapters.
                            DataTable dtCpt = EvviTro.db.CreateDataTable("SELECT Cptid,Chapter,Srcid FROM Chapter WHERE Sbjid=" + Sbjid + " ORDER BY Sortid", TKID);
                            foreach (DataRow drCpt in dtCpt.Rows)
                            {
                                sb.AppendFormat("<li><a href='{0}?TKID={1}&Srcid={2}&Sbjid={3}&Cptid={4}&Name={5}' target='right'>{6}</a></li>",
                                    sGoUrl, TKID, drCpt["Srcid"], Sbjid, drCpt["Cptid"], sName, HttpUtility.HtmlEncode(drCpt["Chapter"].ToString()));
                            }
                            sb.Append("</ul></li>");
                        }
                        sb.Append("</ul>");
                    }
                    sb.Append("</li>");
                }
                else
                {
                    sb.AppendFormat("<li><a href='{0}?TKID={1}&Name={2}' target='right'>{3}</a></li>", HttpUtility.HtmlEncode(sGoUrl), TKID, sName, HttpUtility.HtmlEncode(TKName));
                }
            }
            sb.Append("</ul>");
            ltMenu.Text = sb.ToString();
        }
    }
}
