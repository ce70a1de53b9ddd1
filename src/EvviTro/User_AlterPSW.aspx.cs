/*
 * Lets a logged-in user view their profile, change their password and edit their contact details.
 * On the first load only, ShowUser fills the controls from the TestUser row for the Session's
 * UserID. btnOK_Click first checks that the two new entries match. It then compares the MD5 of the
 * typed old password with the stored value and writes the new hash only if the account is not
 * locked. btnModify_Click normalizes and checks the birthday, then writes sex, address, phone and
 * birthday. Both handlers repeat the login check and take the user ID from Session.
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
    public partial class User_AlterPSW : System.Web.UI.Page
    {
        protected void Page_Load(object sender, System.EventArgs e)
        {
            // Loading only on the first request keeps a postback from overwriting the user's edits
            // with database values.
            if (!IsPostBack)
            {
                prg.User_CheckLogin(this);

                int uid = int.Parse(Session["UserID"].ToString());
                ShowUser(uid);

                SetFocus(txbOldPSW); //设光标
            }
        }
        private void ShowUser(int UserID)
        {
            // The LEFT JOIN keeps users without an office, and IFNULL turns their office into an
            // empty string.
            string strSQL = "SELECT UserNO, UserName, UserPower, UserPSW, UserSex, Birthday, UserTel"
                + ", UserAddress, IFNULL(C.Office,'') AS Office, IsLock FROM TestUser A"
                + " LEFT JOIN [Office] C ON A.[OfficeID]=C.[OfficeID]"
                + " WHERE UserID=" + UserID.ToString();

            DataTable dt = Userdb.CreateDataTable(strSQL);

            // If no row is found, every control is left at its default.
            if (dt.Rows.Count > 0)
            {
                DataRow dr = dt.Rows[0];
                string sFromDB = dr["UserPower"].ToString().Trim(); //根据数据库设置单选

                // The radio item is chosen by matching the stored UserPower text against the list
                // values, after trimming.
                ListItem t = rblUserPower.Items.FindByValue(sFromDB);
                if (t != null)
                {
                    t.Selected = true;
                }
                else
                {
                 new Exception(string.Format("错误：用户权限[{0}]不能设置选项，请与作者联系！",sFromDB));
                }

                // Any value other than 男, including an empty one, selects the second item.
                if (dr["UserSex"].ToString().Trim()=="男")
                {
                    rblUserSex.SelectedIndex = 0;
                }
                else
                {
                    rblUserSex.SelectedIndex = 1;
                }

                // Convert.ToBoolean accepts only "True" or "False" text, in any case. A locked
                // account selects the first item.
                if (Convert.ToBoolean(dr["IsLock"].ToString()) == true)
                {
                    rblIsLock.SelectedIndex = 0;
                }
                else
                {
                    rblIsLock.SelectedIndex = 1;
                }

                this.txbUserNO.Text = dr["UserNO"].ToString().Trim();
                this.txbUserName.Text = dr["UserName"].ToString().Trim();

                this.txbBirthday.Text = dr["Birthday"].ToString().Trim();
                this.txbUserTel.Text = dr["UserTel"].ToString().Trim();

                this.txbUserAddress.Text = dr["UserAddress"].ToString().Trim();
                this.txbOffice.Text = dr["Office"].ToString().Trim();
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

        protected void btnOK_Click(object sender, System.EventArgs e)
        {
            prg.User_CheckLogin(this);

            string uid = Session["UserID"].ToString();

            string oldpsw = txbOldPSW.Text.Trim(),
                psw = txbPSW.Text.Trim(),
                psw2 = txbPSW2.Text.Trim();

            string strMsg = null;
            // The trimmed new entries are compared before any database access, so a mismatch
            // returns without a query.
            if (psw != psw2)
            {
                strMsg = "两次密码输入不一致，请重新输入！";
                prg.ShowMSG(this.Page, strMsg);
                return;
            }

            string strSQL = "SELECT * FROM TestUser WHERE UserID = {0}";
            strSQL = string.Format(strSQL, uid);
			
            DataTable dt = Userdb.CreateDataTable(strSQL);
            if (dt.Rows.Count > 0)
            {
                DataRow dr = dt.Rows[0];
                string DBpsw = dr["UserPSW"].ToString().Trim();
                // The stored column holds MD5 hashes, so the typed old password is hashed before
                // the comparison.
                oldpsw = prg.md5(oldpsw);
                if (DBpsw == oldpsw)
                {
                    // The lock check runs only after the old password matches. A locked user
                    // therefore sees the lock message only when the old password is right.
                    if (!Convert.ToBoolean(dr["IsLock"].ToString()))
                    {
                        psw = prg.md5(psw); //MD5加密
                        strSQL = "UPDATE TestUser SET UserPSW='{0}' WHERE UserID = {1}";
                        strSQL = string.Format(strSQL, psw, uid);
                        Userdb.ExecuteSQL(strSQL);
                        // This hides any error label left over from an earlier failed attempt.
                        this.lblErr.Visible = false;
                        prg.ShowMSG(this.Page, "密码修改成功！");
                    }
                    else
                    {
                        this.lblErr.Text = @"用户已被锁定，请与管理员联系";
                        this.lblErr.Visible = true;
                    }
                }
                else
                {
                    this.lblErr.Text = "原密码输入错误";
                    this.lblErr.Visible = true;
                }
            }
            else
            {
                lblErr.Text = string.Format("此用户不存在,ID号为{0},请与管理员联系。", uid);
                this.lblErr.Visible = true;
            }
        }

        protected void btnModify_Click(object sender, System.EventArgs e)
        {
            prg.User_CheckLogin(this);

            string uid = Session["UserID"].ToString();

            string temp, Birthday, Usertel, UserAddress;
            Birthday = this.txbBirthday.Text.Trim();

            // An empty birthday skips validation and is written as an empty string.
            if (Birthday != "")
            {
                // An eight-character value gets dashes inserted. For example, 19900315 becomes
                // 1990-0315 after the first insert and 1990-03-15 after the second, since the
                // first insert shifts the index.
                if (Birthday.Length == 8)
                {
                    Birthday = Birthday.Insert(4, "-");
                    Birthday = Birthday.Insert(7, "-");
                }

                try
                {
                    // The parse serves only as a check; the normalized text, not the DateTime, is
                    // what gets written.
                    DateTime d = DateTime.Parse(Birthday);
                }
                catch
                {
                    prg.ShowMSG(this, "出生日期设置有误，请查证。");
                    return;
                }
            }
            Usertel = this.txbUserTel.Text.Trim();
            UserAddress = this.txbUserAddress.Text.Trim();
            temp = "";

            // The mapping matches ShowUser: item 0 means 男 and anything else means 女.
            if (this.rblUserSex.SelectedIndex == 0)
            {
                temp = "男";
            }
            else
            {
                temp = "女";
            }

            string strSQL = "UPDATE TestUser SET UserSex='{0}',UserAddress='{1}',UserTel='{2}',Birthday='{3}' WHERE UserID = {4}";

            // Doubling single quotes keeps them inside the SQL string literals, so O'Neil is
            // written as O''Neil.
            strSQL = string.Format(strSQL, temp, UserAddress.Replace("'", "''"), Usertel.Replace("'", "''"), Birthday.Replace("'", "''"), uid);

            // No confirmation is shown after the update succeeds.
            Userdb.ExecuteSQL(strSQL);
        }
    }
}
