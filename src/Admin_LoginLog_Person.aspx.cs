/*
 * Lists the AdminLogin rows of the user given by UserID in the request and binds them to gvList.
 * When both a begin time and an end time are non-empty, the list is limited to login times
 * strictly between them.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using EvviTro;

public partial class Admin_LoginLog_Person : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        Admin_CheckLogin.CheckLogin(this.Page);
        if (!IsPostBack)
        {
            // Request[...] also searches the form and cookies as well as the query string. Without
            // UserID, the grid is left unbound.
            if (Request["UserID"] != null)
            {
                int UserID = int.Parse(Request["UserID"].ToString());
                // Once UserID is present, BeginTime and EndTime must also be present, or ToString
                // on the null value throws.
                string BeginTime = Request["BeginTime"].ToString();
                string EndTime = Request["EndTime"].ToString();
                InitGridView(UserID,BeginTime,EndTime);
            }
        }
    }
    /// <summary>
    /// 初始化登录记录内容，在gvList中显示
    /// </summary>
    /// <param name="UserID">用户编号</param>
    /// <param name="BeginTime">开始时间</param>
    /// <param name="EndTime">结束时间</param>
    private void InitGridView(int UserID, string BeginTime, string EndTime)
    {
        string strSql = string.Format("select * from AdminLogin where UserID={0}",UserID);                
        // Both bounds must be non-empty for the filter to apply. The bounds are exclusive, and
        // single quotes are doubled before the text goes into the SQL.
        if (BeginTime != "" && EndTime != "")
        {
            strSql = strSql + " and LoginTime>'" + BeginTime.Replace("'", "''") + "' and LoginTime<'" + EndTime.Replace("'", "''") + "'";
        }
        DataTable dt = Userdb.CreateDataTable(strSql);
        gvList.DataSource = dt;
        gvList.DataBind();
    }
}
