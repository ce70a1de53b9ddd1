/*
 * Handles the Lock row command, which flips the IsFav flag of the clicked AllTest row and then
 * rebinds the grid the same way it was first filled. In search mode the saved criteria come from
 * ViewState and SearchDataBind reruns the search. Otherwise the query string supplies the bank,
 * source, subject and chapter for GridView1DataBind.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Security.Cryptography;
public partial class Admin_TK_Test_Manage : System.Web.UI.Page
{

      protected void GridView1_RowCommand(object sender, GridViewCommandEventArgs e)
    {
        if (e.CommandName == "Lock")
        {
            if (ViewState["SearchOrAdd"].ToString() == "Search")
            {
                int ClassID = Int32.Parse(ViewState["ClassID"].ToString());
                // CommandArgument holds the row index. The TKID used for the update comes from the
                // row's eighth cell, while the search itself uses SearchTKID from ViewState.
                int TKID = Convert.ToInt32(GridView1.Rows[Convert.ToInt32(e.CommandArgument)].Cells[7].Text.Trim());
                int SearchTKID = Convert.ToInt32(ViewState["SearchTKID"]);
                int SBJID = Int32.Parse(ViewState["Sbjid"].ToString());
                int SRCID = Int32.Parse(ViewState["Cptid"].ToString());
                string Type = ViewState["Type"].ToString();
                string SWord = ViewState["sWord"].ToString();

                // The row's current IsFav key value is inverted and written as text: a row with
                // IsFav true gets 'FALSE', and a false row gets 'TRUE'.
                string strSQl = String.Format("update AllTest set IsFav='{0}' where AllTestid={1}", (Convert.ToBoolean(GridView1.DataKeys[Convert.ToInt32(e.CommandArgument)].Values["IsFav"]) ? "FALSE" : "TRUE"), GridView1.DataKeys[Convert.ToInt32(e.CommandArgument)].Values["AllTestid"]);
                EvviTro.db.ExecuteSQL(strSQl, TKID);
                Response.Write("<script language=\"javascript\">alert('更新成功') </script> ");
                this.SearchDataBind(ClassID, SearchTKID, SBJID, SRCID, Type, SWord, 20, GridView1.PageIndex);
            }
            else
            {
                // All four values must be present and numeric in the query string, or Parse throws
                // before the update runs.
                int TKID = Int32.Parse(Request.QueryString["TKID"].ToString().Trim());
                int Srcid = Int32.Parse(Request.QueryString["Srcid"].ToString().Trim());
                int Sbjid = Int32.Parse(Request.QueryString["Sbjid"].ToString().Trim());
                int Cptid = Int32.Parse(Request.QueryString["Cptid"].ToString().Trim());

                string strSQl = String.Format("update AllTest set IsFav='{0}' where AllTestid={1}", (Convert.ToBoolean(GridView1.DataKeys[Convert.ToInt32(e.CommandArgument)].Values["IsFav"]) ? "FALSE" : "TRUE"), GridView1.DataKeys[Convert.ToInt32(e.CommandArgument)].Values["AllTestid"]);
                EvviTro.db.ExecuteSQL(strSQl, TKID);
                Response.Write("<script language=\"javascript\">alert('更新成功') </script> ");
                this.GridView1DataBind(TKID, Srcid, Sbjid, Cptid, "");

            }
        }
    }
}
