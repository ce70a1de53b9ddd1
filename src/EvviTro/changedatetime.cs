/*
 * Small static helpers that turn time parts into text: one zero-pads a number to two digits, the
 * other formats a DateTime as a sortable date-time string.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Drawing.Imaging;

namespace EvviTro
{
    public class ChangeDatetime
    {
        public ChangeDatetime()
        {



        }



        public static string ChangeTime(int datetime)
        {
            string tmptodo;
            // Only values below 10 are padded: 7 gives "07", 10 gives "10" and 123 stays "123".
            if (datetime < 10)
            {
                tmptodo = "0" + datetime.ToString();
            }
            else
            {
                tmptodo = datetime.ToString();
            }
            return tmptodo;
        }


        public static string ChangeTimeNow(DateTime datetime)
        {
            // HH gives 24-hour time, so 3:05 PM is written as 15:05:00.
            return datetime.ToString("yyyy-MM-dd HH:mm:ss");
        }
    }
}
