/*
 * Adds or edits one TestUser record. On first load it fills the office, user kind and duty lists
 * and attaches client-side input filters. It reads Action (default "add") and UserID from the
 * query string into ViewState, then either loads the record through ShowUser or proposes a number
 * through GetNewUserNO. btnOK_Click later dispatches on the stored pAction to AddUser or
 * SaveModiUser. These read and validate the form, build SQL with single quotes doubled in text
 * values, and hand it to TrySave to run and log.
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
    public partial class Admin_User : System.Web.UI.Page
    {
        /// <summary>
        /// Stays null until the first Page_Load sets it. btnOK_Click acts only on "add" and "modi",
        /// so an Action such as "del" shows the add form but saves nothing.
        /// </summary>
        string pAction { get { return (string)ViewState["pAction"]; } set { ViewState["pAction"] = value; } }
        /// <summary>
        /// Reads 0 until a UserID from the query string is stored.
        /// </summary>
        int pUserID { get { return ViewState["pUserID"] == null ? 0 : (int)ViewState["pUserID"]; } set { ViewState["pUserID"] = value; } }
        
        protected void Page_Load(object sender, EventArgs e)
        {
            Admin_CheckLogin.CheckLogin(this);
            if (!IsPostBack)
            {
                //添加控件事件
                BindUserKind();
                BindOffice();
                BindDuty();
                // Keyup strips everything but letters, digits, hyphen and underscore, while the
                // paste handler keeps digits only.
                txbUserNO.Attributes.Add("onkeyup", "value=value.replace(/[^A-Za-z0-9-_]/g,'')");
                txbUserNO.Attributes.Add("onbeforepaste", "clipboardData.setData('text',clipboardData.getData('text').replace(/[^\\d]/g,''))");
                // The range 一-龥 covers the common CJK ideographs. The alert fires when the last
                // character typed falls outside it and outside letters and digits; such characters
                // are then stripped.
                txbUserName.Attributes.Add("onkeyup", "var reg = new RegExp('[^一-龥A-Za-z0-9]$');if(reg.test(value.substring(value.length-1,value.length)))alert('不能输入全角数字和标点符号。');value=value.replace(/[^一-龥A-Za-z0-9]/g,'')");
                txbUserName.Attributes.Add("onbeforepaste", "clipboardData.setData('text',clipboardData.getData('text').replace(/[^一-龥A-Za-z0-9]/g,''))");

                //操作前初始化数据
                pAction = "add";
                if (Request.QueryString["Action"] != null)
                {
                    // Lowercased, so "Modi" and "MODI" both select the edit branch.
                    pAction = Request.QueryString["Action"].ToLower();
                }
                if (pAction != "add")
                {
                    // Any non-add action needs a numeric UserID: a missing one throws on ToString
                    // and a non-numeric one throws FormatException.
                    int n = Convert.ToInt32(Request.QueryString["UserID"].ToString());
                    pUserID = n;
                }

                //根据操作不同显示不同的页
                switch (pAction)
                {
                    case "modi":
                        lblCption.Text = "修改用户";
                        ShowUser(pUserID);
                        SetFocus(txbUserNO);
                        break;

                    case "add":
                    default:
                        lblCption.Text = "添加用户";
                        txbUserNO.Text = GetNewUserNO();
                        // An empty proposal means no next number could be derived, so focus goes
                        // to the number box for manual entry.
                        if (txbUserNO.Text == "")
                        {
                            SetFocus(txbUserNO);
                        }
                        else
                        {
                            SetFocus(txbUserName);
                        }
                        break;
                }
            }
        }

        #region 自定义方法
        /// <summary>
        /// Binds UserKind names as text and ids as values in SortID order; BindOffice and BindDuty
        /// follow the same pattern.
        /// </summary>
        private void BindUserKind()
        {
            string sql = "SELECT [UserKindID],[UserKind] FROM [UserKind] ORDER BY [SortID]";
            DataTable sb = Userdb.CreateDataTable(sql);
            this.ddlUserKind.DataSource = sb;
            this.ddlUserKind.DataTextField = "UserKind";
            this.ddlUserKind.DataValueField = "UserKindID";
            this.ddlUserKind.DataBind();
        }
        private void BindOffice()
        {
            string sql = "SELECT [OfficeID],[Office] FROM [Office] ORDER BY [SortID]";
            DataTable sb = Userdb.CreateDataTable(sql);
            this.ddlOffice.DataSource = sb;
            this.ddlOffice.DataTextField = "Office";
            this.ddlOffice.DataValueField = "OfficeID";
            this.ddlOffice.DataBind();
        }
        private void BindDuty()
        {
            string sql = "SELECT [DutyID],[Duty] FROM [Duty] ORDER BY [SortID]";
            DataTable sb = Userdb.CreateDataTable(sql);
            this.ddlDuty.DataSource = sb;
            this.ddlDuty.DataTextField = "Duty";
            this.ddlDuty.DataValueField = "DutyID";
            this.ddlDuty.DataBind();
        }
        /// <summary>
        /// Proposes the next UserNO from the one on the highest UserID. An empty table gives
        /// "0000". An all-digit value is incremented and left-padded with zeros to its old length,
        /// so "0099" gives "0100" and "999" gives "1000". Otherwise the text after the last
        /// non-digit is incremented the same way, so "A-017" gives "A-018". A value ending in a
        /// non-digit, or a number too big for int, gives "".
        /// </summary>
        private string GetNewUserNO()
        {   // 取得最大id的UserNO，然后计算出下一个id的UserNO值
            string sql = "SELECT [UserNO] FROM [TestUser] ORDER BY [UserID] DESC LIMIT 1";
            DataTable dt = Userdb.CreateDataTable(sql);
            if (dt.Rows.Count > 0)
            {
                string s = dt.Rows[0][0].ToString().Trim();
                int id;
                if (int.TryParse(s, out id))
                {
                    id++;
                    string newID = id.ToString().Trim();
                    if (newID.Length < s.Length)
                    {
                        // Twenty zeros are prepended and the right-hand part is cut to the old
                        // length, which pads by up to twenty digits.
                        newID = "00000000000000000000" + newID;
                        newID = newID.Substring(newID.Length - s.Length);
                    }
                    return newID;
                }
                else
                {   //查找出非数字部分
                    int index = 0, i = 0;
                    foreach (char c in s)
                    {
                        if (!char.IsNumber(c))
                        {
                            // index ends at the last non-digit position and stays 0 when there is
                            // none. An all-digit value too large for TryParse therefore splits
                            // after its first digit and then fails in int.Parse.
                            index = i;
                        }
                        i++;
                    }
                    // True only when at least one character follows the last non-digit; "AB" gives
                    // index 1, fails the test and yields "".
                    if (index < s.Length - 1)
                    {
                        string sPrefix = s.Substring(0, index + 1);
                        string sNumber = s.Substring(index + 1);
                        try
                        {
                            int n = int.Parse(sNumber);
                            n++;
                            string newNumber = n.ToString().Trim();
                            if (newNumber.Length < sNumber.Length)
                            {
                                newNumber = "00000000000000000000" + newNumber;
                                newNumber = newNumber.Substring(newNumber.Length - sNumber.Length);
                            }
                            return sPrefix + newNumber;
                        }
                        catch
                        {
                            return "";
                        }
                    }
                    else
                    {
                        return "";
                    }
                }
            }
            else
            {
                return "0000";
            }
        }
        /// <summary>
        /// Joins the year text with the month and day list values as year-month-day, e.g. 1980, 3
        /// and 7 give "1980-3-7". An empty year gives "" whatever the lists show, and callers then
        /// write '' as the birthday.
        /// </summary>
        private string GetBirthday()
        {
            string sYear = tbxYear.Text.Trim();
            if (sYear != "")
            {
                string sBirthday = string.Format("{0}-{1}-{2}", sYear, this.ddlMonth.SelectedValue, this.ddlDay.SelectedValue);
                return sBirthday;
            }
            else
            {
                return "";
            }
        }
        /// <summary>
        /// Parses the stored value and selects month and day by their numbers without leading
        /// zeros, so list values must be written that way. A value absent from a list makes
        /// FindByValue return null and the assignment throw.
        /// </summary>
        private void SetBirthday(string sBirthday)
        {
            if (sBirthday != "")
            {
                DateTime d = DateTime.Parse(sBirthday);
                this.tbxYear.Text = d.Year.ToString();
                this.ddlMonth.Items.FindByValue(d.Month.ToString()).Selected = true;
                this.ddlDay.Items.FindByValue(d.Day.ToString()).Selected = true;
            }
        }
        /// <summary>
        /// Checks run in order: duplicate UserNO, birthday, then duplicate ID card. Any failure
        /// shows a message and returns before the INSERT.
        /// </summary>
        private void AddUser()
        {
            string sUserNO = this.txbUserNO.Text.Trim().Replace("'", "''");
            //查看添加的数据是否已经存在
            string sql = "SELECT UserNO FROM TestUser WHERE UserNO='{0}'";
            sql = string.Format(sql, sUserNO);
            System.Data.DataTable dt = Userdb.CreateDataTable(sql);
            if (dt.Rows.Count > 0)
            {
                lblMsg.ForeColor = System.Drawing.Color.Red;
                lblMsg.Text = string.Format("数据库中已经存在编号='{0}'的数据，不能重复添加。", sUserNO);
                return;
            }

            string sUserName, sUserPower, sUserPSW, sUserSex, sBirthday, sTel, sAddress, isLock, sUserIdCard;
            sUserPower = this.rblUserPower.SelectedValue;
            sUserSex = this.rblUserSex.SelectedValue;
            isLock = this.rblIsLock.SelectedValue;
            // The password is stored only as the prg.md5 result, the same form SaveModiUser
            // writes.
            sUserPSW = prg.md5(this.tbxUserPSW.Text.Trim());
            sUserName = this.txbUserName.Text.Trim().Replace("'", "''");
            sBirthday = this.GetBirthday();
            if (sBirthday != "")
            {
                DateTime d;
                // Catches dates the lists allow but the calendar doesn't, such as "1980-2-30";
                // future dates are caught below.
                if (!DateTime.TryParse(sBirthday, out d))
                {
                    prg.ShowMSG(this.Page, "出生日期无效");
                    tbxYear.Focus();
                    return;
                }
                if (d > DateTime.Now)
                {
                    prg.ShowMSG(this.Page, "出生日期不能大于当前日期");
                    tbxYear.Focus();
                    return;
                }
            }
            sTel = this.txbUserTel.Text.Trim().Replace("'", "''");
            sAddress = this.txbUserAddress.Text.Trim().Replace("'", "''");
            sUserIdCard = this.txbUserIdCard.Text.Trim().Replace("'", "''");
            //查看添加的身份证号是否已经存在
            sql = "SELECT UserIdCard FROM TestUser WHERE UserIdCard='{0}' and UserIdCard<>''";
            sql = string.Format(sql, sUserIdCard);
            dt = Userdb.CreateDataTable(sql);
            if (dt.Rows.Count > 0)
            {
                lblMsg.ForeColor = System.Drawing.Color.Red;
                // Appends to lblMsg, which btnOK_Click clears before each save.
                lblMsg.Text += string.Format("数据库中已经存在身份证号='{0}'的数据，不能重复添加。", sUserIdCard);
                return;
            }

            // The list values are numeric ids and go into the SQL unquoted.
            int iOfficeID = int.Parse(this.ddlOffice.SelectedValue);
            int iUserKindID = int.Parse(this.ddlUserKind.SelectedValue);
            int iDutyID = int.Parse(this.ddlDuty.SelectedValue);

            // PowerDetail is written as an empty string for each new user.
            sql = "INSERT INTO TestUser (UserNO, UserName, UserPower, UserPSW, UserSex, Birthday, UserTel, UserAddress, IsLock,PowerDetail,UserKindID,OfficeID,DutyID,UserIdCard) " +
                "VALUES ('{0}','{1}','{2}','{3}','{4}','{5}','{6}','{7}','{8}','',{9},{10},{11},'{12}')";
            sql = string.Format(sql, sUserNO, sUserName, sUserPower, sUserPSW, sUserSex, sBirthday, sTel, sAddress, isLock, iUserKindID, iOfficeID, iDutyID, sUserIdCard);
            TrySave(sql, sUserName, sUserNO);
        }
        /// <summary>
        /// Saves the edit for UserID. A power-1 user editing their own record can't pick another
        /// power level. The check needs Session["UserID"] and Session["UserPower"] set, and a
        /// missing one throws. Unlike AddUser, no lookup for an existing UserNO or ID card runs
        /// first.
        /// </summary>
        private void SaveModiUser(int UserID)
        {   //修改保存
            //如果发现权限降级，且操作的是当前用户，并且当前用户权限是1级则提示
            string sUserPower = this.rblUserPower.SelectedValue;
            if (int.Parse(Session["UserID"].ToString()) == UserID)
            {
                if (Session["UserPower"].ToString().Trim() == "1" && sUserPower != "1")
                {
                    prg.ShowMSG(this.Page, "您当前的权限是超级用户，不能将降低权限。");
                    return;
                }
            }
            string sUserNO, sUserName, sUserPSW, sUserSex, sBirthday, sTel, sAddress, isLock, sUserIdCard;
            sUserSex = this.rblUserSex.SelectedValue;
            isLock = this.rblIsLock.SelectedValue;
            sUserPSW = this.tbxUserPSW.Text.Trim();
            sUserNO = this.txbUserNO.Text.Trim().Replace("'", "''");
            sUserName = this.txbUserName.Text.Trim().Replace("'", "''");
            sBirthday = this.GetBirthday();
            if (sBirthday != "")
            {
                DateTime d;
                if (!DateTime.TryParse(sBirthday, out d))
                {
                    prg.ShowMSG(this.Page, "出生日期无效");
                    tbxYear.Focus();
                    return;
                }
                if (d > DateTime.Now)
                {
                    prg.ShowMSG(this.Page, "出生日期不能大于当前日期");
                    tbxYear.Focus();
                    return;
                }
            }
            sTel = this.txbUserTel.Text.Trim().Replace("'", "''");
            sAddress = this.txbUserAddress.Text.Trim().Replace("'", "''");
            sUserIdCard = this.txbUserIdCard.Text.Trim().Replace("'", "''");
            string sql;

            int iOfficeID = int.Parse(this.ddlOffice.SelectedValue);
            int iUserKindID = int.Parse(this.ddlUserKind.SelectedValue);
            int iDutyID = int.Parse(this.ddlDuty.SelectedValue);
            // An empty password box leaves UserPSW untouched, matching the hint ShowUser puts in
            // lblPswMsg; any other text is hashed with prg.md5 and replaces it.
            if (sUserPSW == "")
            {
                sql = "UPDATE TestUser SET UserNO='{0}', UserName='{1}', UserPower='{2}', UserSex='{3}', Birthday='{4}', UserTel='{5}', UserAddress='{6}', IsLock='{7}',UserKindID={8},OfficeID={9},DutyID={10},UserIdCard='{11}' WHERE UserID={12}";
                sql = string.Format(sql, sUserNO, sUserName, sUserPower, sUserSex, sBirthday, sTel, sAddress, isLock, iUserKindID, iOfficeID, iDutyID, sUserIdCard, UserID);
            }
            else
            {
                sUserPSW = prg.md5(sUserPSW);
                sql = "UPDATE TestUser SET UserNO='{0}', UserName='{1}', UserPower='{2}', UserPSW='{3}', UserSex='{4}', Birthday='{5}', UserTel='{6}', UserAddress='{7}', IsLock='{8}',UserKindID={9},OfficeID={10},DutyID={11},UserIdCard='{12}' WHERE UserID={13}";
                sql = string.Format(sql, sUserNO, sUserName, sUserPower, sUserPSW, sUserSex, sBirthday, sTel, sAddress, isLock, iUserKindID, iOfficeID, iDutyID, sUserIdCard, UserID);

            }
            TrySave(sql, sUserName, sUserNO);
        }
        /// <summary>
        /// Runs the statement, then shows the success message and records the full SQL through
        /// prg.AddOperateLog. If ExecuteSQL throws, neither the message nor the log entry happens.
        /// </summary>
        private void TrySave(string sSQL, string UserName, string UserNO)
        {
            Userdb.ExecuteSQL(sSQL);
            prg.ShowMSG(this.Page, "操作成功完成！");
            prg.AddOperateLog(this.Page, "", sSQL);
        }
        /// <summary>
        /// Fills the form from one TestUser row for editing; when no row matches, the form keeps
        /// its defaults.
        /// </summary>
        private void ShowUser(int UserID)
        {
            // Probes for UserIdCard: if the select throws, the column is added with default '' so
            // the SELECT below, which reads it, can run.
            try
            {
                string sCheck = " select UserIdCard from TestUser ";
                Userdb.ExecuteSQL(sCheck);
            }
            catch (Exception)
            {
                Userdb.ExecuteSQL("ALTER TABLE TestUser ADD UserIdCard VARCHAR(50) DEFAULT ''");
            }
            // Turns off the password-required validator so an edit can leave the password blank.
            this.rqUserPSW.Enabled = false;
            this.lblPswMsg.Text = "如果不修改请留空";

            string sql;
            sql = "SELECT UserNO, UserName, UserPower, UserPSW, UserSex, Birthday, UserTel, UserAddress, OfficeID, IsLock,UserKindID,DutyID,UserIdCard FROM TestUser WHERE UserID=" + UserID.ToString();
            System.Data.DataTable dt = Userdb.CreateDataTable(sql);
            if (dt.Rows.Count > 0)
            {
                DataRow r = dt.Rows[0];
                string sTemp;
                ListItem li;

                sTemp = r["UserPower"].ToString().Trim();
                li = this.rblUserPower.Items.FindByValue(sTemp);
                if (li != null)
                    li.Selected = true;
                else
                    new Exception(string.Format("错误：用户权限[{0}]不能设置选项，请与作者联系！", sTemp));

                // Any value other than "男" selects the second option.
                if (r["UserSex"].ToString().Trim() == "男")
                {
                    this.rblUserSex.SelectedIndex = 0;
                }
                else
                {
                    this.rblUserSex.SelectedIndex = 1;
                }

                // Convert.ToBoolean accepts "True" or "False" in any case; other text such as "1"
                // throws FormatException.
                if (Convert.ToBoolean(r["IsLock"].ToString()))
                {
                    this.rblIsLock.SelectedIndex = 0;
                }
                else
                {
                    this.rblIsLock.SelectedIndex = 1;
                }

                this.txbUserNO.Text = r["UserNO"].ToString().Trim();
                if (Session["UserNO"] != null)
                {
                    // The match is on UserNO from Session, not on UserID.
                    if (Session["UserNO"].ToString() == r["UserNO"].ToString().Trim())
                    {
                        this.rblIsLock.Enabled = false; //当前用户不能锁定自己
                    }
                }
                this.txbUserName.Text = r["UserName"].ToString().Trim();

                this.SetBirthday(r["Birthday"].ToString().Trim());
                this.txbUserTel.Text = r["UserTel"].ToString().Trim();
                this.txbUserAddress.Text = r["UserAddress"].ToString().Trim();
                this.txbUserIdCard.Text = r["UserIdCard"].ToString().Trim();

                sTemp = r["OfficeID"].ToString().Trim();
                li = this.ddlOffice.Items.FindByValue(sTemp);
                if (li != null)
                    li.Selected = true;
                else
                    new Exception(string.Format("错误：OfficeID=[{0}]不能设置选项，请与作者联系！", sTemp));

                sTemp = r["UserKindID"].ToString().Trim();
                li = this.ddlUserKind.Items.FindByValue(sTemp);
                if (li != null)
                    li.Selected = true;
                else
                    new Exception(string.Format("错误：UserKindID[{0}]不能设置选项，请与作者联系！", sTemp));

                sTemp = r["DutyID"].ToString().Trim();
                li = this.ddlDuty.Items.FindByValue(sTemp);
                if (li != null)
                    li.Selected = true;
                else
                    new Exception(string.Format("错误：DutyID=[{0}]不能设置选项，请与作者联系！", sTemp));
            }
        }
        #endregion

        #region 控件事件
        protected void btnOK_Click(object sender, EventArgs e)
        {
            // Cleared first so a message from an earlier click doesn't linger or get appended to
            // by AddUser.
            this.lblMsg.Text = "";
            switch (pAction)
            {
                case "add":
                    this.AddUser();
                    break;

                case "modi":
                    this.SaveModiUser(pUserID);
                    break;
            }
        }
        #endregion
    }
}
