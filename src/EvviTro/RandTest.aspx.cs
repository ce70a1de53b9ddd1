/*
 * On the first request, takes TKID from the query string, stores it in the session and, if
 * EChapter.IsReged rejects it, writes a script that alerts and sends the browser to index.aspx. It
 * then fills the page: the TK name, one checked checkbox per Subject row, and one score box per
 * Style row. TestType "3" picks the RandTest_Start2.aspx target and limits the styles to four
 * types; any other value picks RandTest_Start.aspx with every style. The form tags come from
 * ltrFromBegin and ltrFromEnd, so the generated inputs sit inside that form.
 */
using System;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;


namespace EvviTro
{
    /// <summary>
    ///RandTest 的摘要说明。
    /// </summary>
    public class RandTest : System.Web.UI.Page
    {
        protected System.Web.UI.WebControls.Literal ltrFromBegin;
        protected Top Top;
        protected System.Web.UI.WebControls.Label lbTKName;
        protected System.Web.UI.WebControls.Literal ltlSubject;
        protected System.Web.UI.WebControls.Literal ltlStyle;
        protected Bottom Bottom;
        protected System.Web.UI.WebControls.Literal ltrFromEnd;

        protected void Page_Load(object sender, System.EventArgs e)
        {
            // The literals below are built with +=, so running this only on the first request
            // keeps them from being appended to again.
            if (!IsPostBack)
            {
                //页面变化后，修改TKID
                int TKID = Convert.ToInt32(Request.QueryString["TKID"].ToString());
                // Test_Deal reads this key back with Convert.ToInt32, so it has to stay a numeric
                // string.
                Session["TKID"]=TKID.ToString();
                string Script;
                // The script only acts in the browser; the server-side code below still runs and
                // renders the page.
                if (!EChapter.IsReged(TKID))
                {
                    Script = @"<script language=javascript>alert('未注册用户不能使用此功能！');location.href='index.aspx';</script>";
                    Script = string.Format(Script, TKID);
                    Response.Write(Script);
                }
                string SQL = "SELECT TKName FROM TK WHERE TKID={0}";
                SQL = string.Format(SQL, TKID);
                DataTable dt = Userdb.CreateDataTable(SQL);
                // When no TK row matches, the label keeps its markup text.
                if(dt.Rows.Count>0)
                { 
                    lbTKName.Text = dt.Rows[0]["TKName"].ToString();
                }

                SQL = "SELECT Sbjid,Subject FROM Subject ORDER BY SortID,Sbjid";
                DataTable dtTmp = db.CreateDataTable(SQL, TKID);
                // Every box shares the name Sbjid, so the browser posts each checked subject id
                // under one form key.
                foreach (DataRow dr in dtTmp.Rows)
                {
                    ltlSubject.Text += string.Format(@"<li><input type='checkbox' name='Sbjid' value='{0}' checked='checked' />{1}</li>",
                        dr["Sbjid"].ToString(),
                        dr["Subject"].ToString()
                        );
                }
                // The null check comes first because ToString on a missing key would throw.
                if((Request.QueryString["TestType"] != null) && (Request.QueryString["TestType"].ToString() == "3"))
                {
                    ltrFromBegin.Text = "<form id='form1' name='form1' method='post' action='RandTest_Start2.aspx'>";
                    SQL = "SELECT StyleID,Style FROM Style WHERE Type IN('ATEST','BTEST','A3TEST','XTEST') ORDER BY SortID,Styleid";
                }
                else
                {
                    ltrFromBegin.Text = "<form id='form1' name='form1' method='post' action='RandTest_Start.aspx'>";
                    SQL = "SELECT StyleID,Style FROM Style ORDER BY SortID,Styleid";
                }
                // Closing tag for whichever opening form tag was chosen above.
                ltrFromEnd.Text = "</form>";
                
                dtTmp = db.CreateDataTable(SQL, TKID);
                foreach (DataRow dr in dtTmp.Rows)
                {
                    // The Styleid lookup matches the selected StyleID column because DataTable
                    // column lookup falls back to a case-insensitive match; for Styleid 4 this
                    // yields name Style4, value 10 and onchange CheckInput(Style4).
                    ltlStyle.Text += string.Format("<tr><td align='center'>{0}</td><td><input name='Style{1}' onchange='CheckInput(Style{2})' type='text' value='10' size='5' style='border: #7F9DB9 1px solid;'/></td></tr>",
                        dr["Style"].ToString(),
                        dr["Styleid"].ToString(),
                        dr["Styleid"].ToString()
                        );
                }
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
    }
}
