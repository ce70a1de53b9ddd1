/*
 * On load, calls EvviTro.prg.User_CheckLogin and then finds the user's latest submitted
 * ExamReplyLog whose ExamLog allows viewing details. The link row to that reply is shown only if
 * one exists. Logout passes the UserID to EvviTro.Online.Del, then clears and abandons the session
 * before sending script that opens index.aspx.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.OleDb;
using System.Data.SqlClient;
using ASP;

public partial class User_Left : System.Web.UI.Page
{
    protected System.Web.UI.HtmlControls.HtmlTableRow trReply;
    protected System.Web.UI.HtmlControls.HtmlAnchor aReply;

    protected void Page_Load(object sender, EventArgs e)
    {
        EvviTro.prg.User_CheckLogin(this);
        //查看答卷：最近一次已交卷、允许查看答卷的统一命题考试
        string sql = "SELECT A.ExamReplyLogID,A.ExamLogID FROM ExamReplyLog A,ExamLog B WHERE A.ExamLogID=B.ExamLogID AND A.UserID={0} AND A.IsReplyEnd='TRUE' AND B.IsViewDetailTest='TRUE' ORDER BY A.ReplyEndTime DESC LIMIT 1";
        System.Data.DataTable dt = EvviTro.Userdb.CreateDataTable(string.Format(sql, int.Parse(Session["UserID"].ToString())));
        trReply.Visible = dt.Rows.Count > 0;
        // The Visible check guards dt.Rows[0], which exists only when the query returned a row.
        if (trReply.Visible)
            aReply.HRef = string.Format("User_ExamLog_UserReply.aspx?ExamReplyLogID={0}&ExamLogID={1}", dt.Rows[0]["ExamReplyLogID"], dt.Rows[0]["ExamLogID"]);
    }

    protected void btnLogOut_Click(object sender, EventArgs e)
    {
        int UserID = int.Parse(Page.Session["UserID"].ToString());
        EvviTro.Online.Del(UserID);
        Page.Session["UserID"] = null;
        Page.Session["UserPower"] = null;
        Page.Session.Abandon();

        // Targeting _top loads index.aspx into the top-level window rather than the current frame.
        Response.Write("<script>window.open('index.aspx','_top')</script>");
    }
}
