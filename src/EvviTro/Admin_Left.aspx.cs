/*
 * Admin left-hand panel that shows either a menu or, when the query string asks for it, a form for
 * running SQL against a chosen SQLite database. On first load it checks the login. In SQL mode it
 * also fills the database list, fills the second list from that first choice, and swaps the menu
 * table for the SQL table. Changing the first list refills the second. The execute button runs the
 * typed text as a non-query, either on the Userdb connection or on the database of the selected
 * bank id.
 */
using System;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.SQLite;
using System.Data.OleDb;
using System.Data.SqlClient;
namespace EvviTro
{
	/// <summary>
	/// Left 的摘要说明。
	/// </summary>
	public class Admin_Left : System.Web.UI.Page, IRequiresSessionState
	{
        protected LinkButton btnLogOut;
        protected HtmlTable tbMenu;
        protected DropDownList ddlName;
        protected DropDownList ddlTK;
        protected TextBox tbxSQL;
        protected Button btnExecution;
        protected HtmlTable tbSqlInput;
        protected HtmlForm form1;
        protected global::RefreshOutTime RefreshOutTime1;
    		
		protected void Page_Load(object sender, System.EventArgs e)
		{
			if (!IsPostBack)
			{
                Admin_CheckLogin.CheckLogin(this);
                
                // The query string must be exactly ControlDatabase=ControlDatabaseSqlInput; any
                // other value, or none, leaves the menu shown and the SQL table untouched.
                if (Request.QueryString["ControlDatabase"] != null && Request.QueryString["ControlDatabase"].ToString() == "ControlDatabaseSqlInput")
                {
                    AddNameItems();
                    // AddNameItems has just refilled the list, so the selection is its first item,
                    // Userdb, and the second list gets the single Userdb entry.
                    string name = ddlName.SelectedItem.Text;
                    AddTKItems(name);
                    tbSqlInput.Style.Add("display", "");
                    tbMenu.Style.Add("display", "none");
                }
            }
		}

        protected void btnLogOut_Click(object sender, EventArgs e)
        {
            Admin_CheckLogin.Admin_LogOut(this);
        }
        protected void btnInstallDrive_Click(object sender, EventArgs e)
        {
            // A return of 0 counts as success; any other value is reported as failure.
            long flag = AppInfo.InstallDDrive(0x1);
            if (flag == 0) prg.ShowMSG(this, "驱动安装成功");
            else prg.ShowMSG(this, "驱动安装失败");
        }

        


        private void AddNameItems()
        {
            ddlName.Items.Clear();
            ddlName.Items.Add(new ListItem("Userdb", "Userdb"));
            ddlName.Items.Add(new ListItem("题库", "题库"));
        }

        /// <summary>
        /// The name must match one of the two item texts from AddNameItems; any other name leaves
        /// the list empty. For 题库, each TK row becomes an item showing TKName with TKID as its
        /// value, in TKClassID order. btnExecution later parses that value as the bank id.
        /// </summary>
        private void AddTKItems(string name)
        {
            ddlTK.Items.Clear();
            if (name == "Userdb")
            {
                ddlTK.Items.Add(new ListItem("Userdb", "Userdb"));
            }
            else
                if (name == "题库")
                {
                    DataTable dt = Userdb.CreateDataTable("SELECT TKID,TKName FROM TK ORDER BY TKClassID");
                    if (dt.Rows.Count > 0)
                    {
                        string id, value;
                        foreach (DataRow dr in dt.Rows)
                        {
                            id = dr["TKID"].ToString();
                            value = dr["TKName"].ToString();
                            ddlTK.Items.Add(new ListItem(value, id));
                        }
                    }
                    else
                    {
                        // Adds a placeholder item so the list is not left empty when the TK table
                        // has no rows.
                        ddlTK.Items.Add(new ListItem("无题库"));
                    }
                }
        }


        protected void ddlName_SelectedIndexChanged(object sender, EventArgs e)
        {
            string name = ddlName.SelectedItem.Text;
            AddTKItems(name);
        }

        protected void btnExecution_Click(object sender, EventArgs e)
        {
            // Page_Load checks the login only on first load, so this click repeats the check
            // before running anything.
            Admin_CheckLogin.CheckLogin(this);
            string s = tbxSQL.Text.Trim();
            if (s == "")
            {
                prg.ShowMSG(this, "请输入SQL语句！");
                return;
            }
            string name = ddlName.SelectedItem.Text;
            if (name == "Userdb")
            {
                SQLiteConnection conn = Userdb.CreateConnection();
                conn.Open();
                SQLiteCommand cmd = new SQLiteCommand(s, conn);
                try
                {
                    cmd.ExecuteNonQuery();
                    prg.ShowMSG(this, "执行成功！");
                }
                catch (Exception e1)
                {
                    string msg = e1.Message;
                    // Line breaks become the same two-character escape used after the prefix, so
                    // the whole message reaches ShowMSG as one line of text.
                    msg = msg.Replace("\r", "\\r");
                    msg = msg.Replace("\n", "\\n");
                    prg.ShowMSG(this, "错误信息：\\n" + msg);
                }
                finally
                {
                    conn.Close();
                }
            }
            else
                if (name == "题库")
                {
                    // The selected value is the TKID set by AddTKItems, and it decides which
                    // bank's database the statement runs on.
                    int tkid = int.Parse(ddlTK.SelectedValue);
                    SQLiteConnection conn = db.CreateConnection(tkid);
                    conn.Open();
                    SQLiteCommand cmd = new SQLiteCommand(s, conn);
                    try
                    {
                        // The statement runs as a non-query, so any rows a SELECT would return are
                        // discarded and only success or the error text is shown.
                        cmd.ExecuteNonQuery();
                        prg.ShowMSG(this, "执行成功！");
                    }
                    catch (Exception e1)
                    {
                        string msg = e1.Message;
                        msg = msg.Replace("\r", "\\r");
                        msg = msg.Replace("\n", "\\n");
                        prg.ShowMSG(this, "错误信息：\\n" + msg);
                    }
                    finally
                    {
                        // Closing in finally releases the connection whether the statement
                        // succeeded or threw.
                        conn.Close();
                    }
                }
        }
	}
}
