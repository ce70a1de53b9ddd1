/*
 * After Admin_CheckLogin.CheckLogin, lets the user choose a question bank (TK) from a list that
 * can be narrowed by TKClass, then redirects to the caller's GoUrl with the chosen TKID, plus
 * ExamLogID when one was passed in. The first request checks GoUrl with EvviTro.prg.IsLocalUrl and
 * keeps it and ExamLogID in ViewState; if the check fails, it writes a message and ends the
 * response. Each postback compares the filter with OldTKClassID. A change rebinds rblTK; otherwise
 * a selected bank triggers the redirect.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public partial class Admin_SelectTK : System.Web.UI.Page
{
    /// <summary>
    /// Class filter last used to fill rblTK, kept in ViewState across postbacks; reads -1, the
    /// "all" entry, before anything is stored.
    /// </summary>
    int OldTKClassID
    {
        get { return ViewState["OldTKClassID"] == null ? -1 : (int)ViewState["OldTKClassID"]; }
        set { ViewState["OldTKClassID"] = value; }
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        Admin_CheckLogin.CheckLogin(this);

        string sql;
        DataTable dt;
        if (!IsPostBack)
        {
            if (Request.QueryString["GoUrl"] != null && EvviTro.prg.IsLocalUrl(Request.QueryString["GoUrl"].ToString().Trim()))
            {
                this.ViewState["GoUrl"] = Request.QueryString["GoUrl"].ToString().Trim();
            }
            else
            {
                EvviTro.prg.WriteMSG(this.Page, "必须要有GoUrl参数！");
                this.Response.End();
            }
            if (Request.QueryString["ExamLogID"] != null)
            {
                this.ViewState["ExamLogID"] = Request.QueryString["ExamLogID"].ToString().Trim();
            }
            //显示病种过滤
            sql = "SELECT TKClassID,Class FROM TKClass ORDER BY Sortid";
            dt = EvviTro.Userdb.CreateDataTable(sql);
            rblFilter.DataSource = dt;
            rblFilter.DataBind();
            // The -1 entry shows every bank, matching the unfiltered branch in ShowTK.
            rblFilter.Items.Insert(0, new ListItem("全部", "-1"));
            rblFilter.SelectedIndex = 0;
            int i = Convert.ToInt32(rblFilter.SelectedValue);
            OldTKClassID = i;
            ShowTK(i);
        }
        else
        {
            int i = Convert.ToInt32(rblFilter.SelectedValue);
            // A postback that changes the filter only rebinds the banks, so that request never
            // redirects, even if a bank was also picked.
            if (i != OldTKClassID)
            {
                OldTKClassID = i;
                ShowTK(i);
            }
            else
            {
                if (this.rblTK.SelectedIndex >= 0)
                {
                    int TKID = Convert.ToInt32(rblTK.SelectedValue);
                    if (Request.QueryString["ExamLogID"] != null)
                    {
                        // For example GoUrl "Exam.aspx", TKID 7 and ExamLogID 12 give
                        // "Exam.aspx?TKID=7&ExamLogID=12".
                        this.Page.Response.Redirect(string.Format("{0}?TKID={1}&ExamLogID={2}", ViewState["GoUrl"], TKID, this.ViewState["ExamLogID"].ToString()));
                    }
                    else
                    {
                        this.Page.Response.Redirect(string.Format("{0}?TKID={1}", ViewState["GoUrl"], TKID));
                    }
                }
            }
        }
    }

    private void ShowTK(int TKClassID)
    {
        string sql;
        if (TKClassID == -1)
        {
            sql = "SELECT TKID,TKName,Sortid FROM TK ORDER BY Sortid";
        }
        else
        {
            sql = "SELECT TKID,TKName,Sortid FROM TK WHERE TKClassID={0} ORDER BY Sortid";
            sql = string.Format(sql, TKClassID);
        }
        DataTable dt = EvviTro.Userdb.CreateDataTable(sql);
        this.rblTK.DataSource = dt;
        this.rblTK.DataBind();
    }
}
