/*
 * Starts AppInfo.MySaveAllTKImages from one button and shows a text log from another. Both
 * handlers resolve ExportImg.txt against the page's own folder, so the progress view reads the
 * file whose name and folder the first handler passed to that call.
 */
using EvviTro;
using System;
using System.IO;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

public partial class Admin_ExportImg : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
    }

    protected void btnUnZip_Click(object sender, EventArgs e)
    {
        ltPrg.Text = "图片解压正在进行中，请稍等......";
        string ConDir = HttpContext.Current.Server.MapPath("");
        string ExportImgTxt = "ExportImg.txt";
        btnUnZip.Enabled = false;
        btnPrg.Enabled = true;
        AppInfo.MySaveAllTKImages(ConDir, ExportImgTxt);
        ltPrg.Text = "解压完毕！";
        prg.ShowMSG(this.Page, "解压完毕！");
    }

    protected void btnPrg_Click(object sender, EventArgs e)
    {
        string phyPath = HttpContext.Current.Server.MapPath("ExportImg.txt");
        if (File.Exists(phyPath))
        {
            // The log is decoded as GB2312 and each line becomes one HTML line; when the file is
            // absent, the literal is left unchanged.
            StreamReader sr = new StreamReader(phyPath, System.Text.Encoding.GetEncoding("gb2312"));
            try
            {
                StringBuilder sb = new StringBuilder();
                //读取一行，每次换行
                string s;
                while ((s = sr.ReadLine()) != null)
                {
                    sb.Append(s + "<br />");
                }
                ltPrg.Text = sb.ToString();
            }
            finally
            {
                sr.Close();
            }
        }
    }
}
