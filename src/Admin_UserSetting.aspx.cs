/*
 * Edits the site-wide UserSetting values, replaces the login background image, and sets how many
 * questions in each question bank are marked. On first load, ShowData adds the TKOpenPercent
 * column if selecting it fails, then reads the first UserSetting row into the two radio lists and
 * the percentage box. Each save button writes one column in every UserSetting row and logs the
 * SQL. The percentage button processes every bank listed in TK, changing a random share of
 * questions per StyleID, and then stores the percentage.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using EvviTro;

using System.IO;

public partial class Admin_UserSetting : System.Web.UI.Page
{
    #region  页面加载
    protected void Page_Load(object sender, EventArgs e)
    {
        Admin_CheckLogin.CheckLogin(this);
        //获取数据
        if (IsPostBack != true)
        {
            ShowData();
        }
    }
    private void ShowData()
    {
        //数据库版本更新代码
        string strSQL;
        // This probe detects an older table layout: any failure of the SELECT leads to adding
        // TKOpenPercent with an empty default.
        try
        {
            strSQL = "select TKOpenPercent FROM UserSetting";
            Userdb.CreateDataTable(strSQL);
        }
        catch (Exception)
        {
            Userdb.ExecuteSQL("ALTER TABLE UserSetting ADD TKOpenPercent VARCHAR(50) DEFAULT ''");
        }
        //从数据库读取数据显示到控件
        string sqlstr = "SELECT IsTrainTestNeedLogin,ShowTestAnswer,TKOpenPercent FROM UserSetting";
        DataTable dt = Userdb.CreateDataTable(sqlstr);
        // bool.Parse accepts only "True" or "False", ignoring case and surrounding spaces; any
        // other stored text throws. In both radio lists, index 0 stands for true and index 1 for
        // false.
        bool IsTrainTestNeedLogin = bool.Parse(dt.Rows[0]["IsTrainTestNeedLogin"].ToString());
        bool ShowTestAnswer = bool.Parse(dt.Rows[0]["ShowTestAnswer"].ToString());
        rblIsTrainTestNeedLogin.SelectedIndex = (IsTrainTestNeedLogin == true) ? 0 : 1;
        rblShowTestAnser.SelectedIndex = (ShowTestAnswer == true) ? 0 : 1;          //外链答案显示方式
        tbxEP.Text = dt.Rows[0]["TKOpenPercent"].ToString();//公开选题百分比
    }
    #endregion
    #region  保存按钮事件
    private bool SaveData()
    {
        string sqlstr = "UPDATE UserSetting SET IsTrainTestNeedLogin='{0}'";
        // Doubling single quotes lets the selected value sit inside the quoted SQL literal.
        string flag = rblIsTrainTestNeedLogin.SelectedValue.Replace("'", "''");
        sqlstr = string.Format(sqlstr, flag);
        // No WHERE clause, so every UserSetting row gets the value.
        Userdb.ExecuteSQL(sqlstr);
        prg.AddOperateLog(this.Page, "", sqlstr);
        return true;
    }
    private bool SaveAnswerData()
    {
        string sqlstr = "UPDATE UserSetting SET ShowTestAnswer='{0}'";
        string flag1 = rblShowTestAnser.SelectedValue.Replace("'", "''");
        sqlstr = string.Format(sqlstr, flag1);
        Userdb.ExecuteSQL(sqlstr);
        prg.AddOperateLog(this.Page, "", sqlstr);
        return true;
    }
    protected void btnOK_Click(object sender, EventArgs e)
    {
        if (SaveData())
        {
            lblMsg.Text = "数据保存成功";
            prg.ShowMSG(this.Page, "数据保存成功");
        }
    }
    protected void btnAnserOK_Click(object sender, EventArgs e)
    {
        if (SaveAnswerData())
        {
            lblAnserMsg.Text = "数据保存成功";
            prg.ShowMSG(this.Page, "数据保存成功");
        }
    }
    #endregion

    #region  LOGo设置事件
    protected void btnBrowse_Click(object sender, EventArgs e)
    {
        //是否选择图片
        if (FileUpload1.FileName == "")
        {
            prg.ShowMSG(this.Page, "请选择图片!");
            return;
        }
        //是否为图片格式
        string sExtension = System.IO.Path.GetExtension(FileUpload1.FileName);
        // Only these six spellings pass. Any accepted format is saved under the same fixed .gif
        // name.
        if (sExtension != ".jpg" && sExtension != ".JPG" && sExtension != ".GIF" && sExtension != ".gif" && sExtension != ".png" && sExtension != ".PNG")
        {
            prg.ShowMSG(this.Page, "文件类型有误,请选择扩展名为.jpg、.gif或.png的图片!");
            return;
        }
        //图片路径
        string visPhysicalPath = "image/userlogin-background-image.gif";
        visPhysicalPath = System.Web.HttpContext.Current.Server.MapPath(visPhysicalPath);
        //删除原有图片文件

        if (File.Exists(visPhysicalPath))
        {
            // Deletes the current image before saving the new one, so the new upload replaces it.
            File.Delete(visPhysicalPath);
        }
        //保存新文件
        FileUpload1.SaveAs(visPhysicalPath);
        prg.ShowMSG(this.Page, "设置成功!");
    }

    protected void btnBackOld_Click(object sender, EventArgs e)
    {
        //原始图片
        string visPhysicalPathold = "image/oldUserlogin-background-image.gif";
        //新图片
        string visPhysicalPath = "image/userlogin-background-image.gif";
        visPhysicalPath = System.Web.HttpContext.Current.Server.MapPath(visPhysicalPath);
        visPhysicalPathold = System.Web.HttpContext.Current.Server.MapPath(visPhysicalPathold);
        if (File.Exists(visPhysicalPath))
        {
            File.Delete(visPhysicalPath);
        }
        // File.Copy without the overwrite flag throws when the target exists, which is why the
        // delete comes first. The default image file must exist, or Copy throws.
        System.IO.File.Copy(visPhysicalPathold, visPhysicalPath); 
        prg.ShowMSG(this.Page, "设置成功!"); 
    }
    #endregion

    #region  公开选题百分比设置
    protected void btnEP_Click(object sender, EventArgs e)
    {
        DataTable dt = Userdb.CreateDataTable("select TKID from TK");
        for (int i = 0; i < dt.Rows.Count; i++)
        {
            try
            {
                // The box text is parsed again for each bank, and a non-integer throws. Only
                // errors whose message contains the missing-bank-file text are swallowed, so those
                // banks are skipped; all other errors are rethrown.
                SetTKOpen(Convert.ToInt32(dt.Rows[i][0]), Convert.ToInt32(tbxEP.Text.Trim()));
            }
            catch (Exception ex)
            {
                if (ex.Message.IndexOf("题库文件不存在") == -1)
                {
                    throw ex;
                }
            }
        }
      // The percentage is stored unquoted, as the parsed integer.
      string sql= string.Format("Update UserSetting set TKOpenPercent={0} ", Convert.ToInt32(tbxEP.Text.Trim()));
        Userdb.ExecuteSQL(sql);
        prg.ShowMSG(this.Page, "题库练习开放百分比设置完成！");
    }

    private void SetTKOpen(int TKID, int Percent)
    {
        // Every question in the bank is first set to TRUE, so earlier runs leave no FALSE marks
        // before the random pass below.
        string sql = "Update AllTest set IsFav='TRUE'";
        db.ExecuteSQL(sql, TKID);
        //开放百分比
        sql = "Select count(StyleID) as Scount,StyleID  From AllTest Group by StyleID";
        DataTable dt = db.CreateDataTable(sql, TKID);
        string CurSQL = string.Empty;
        int Scount = 0;
        for (int i = 0; i < dt.Rows.Count; i++)
        {
            Scount = Convert.ToInt32(dt.Rows[i]["Scount"]);
            sql = "Update AllTest set IsFav='FALSE' where AllTestID in({0})";
            // For each StyleID, Scount*Percent/100 random questions are set to FALSE, using
            // integer division. For example, 45 questions at 30 give 1350/100 = 13 set FALSE and
            // 32 left TRUE. A value of 0 gives LIMIT 0, which changes nothing, and 100 sets all of
            // them to FALSE.
            CurSQL = string.Format("Select AllTestID From AllTest where StyleID={0} order by Random() limit {1} ", dt.Rows[i]["StyleID"], Scount * Percent / 100);

            sql = string.Format(sql, CurSQL);
            db.ExecuteSQL(sql, TKID);
        }
    }
    #endregion
}
