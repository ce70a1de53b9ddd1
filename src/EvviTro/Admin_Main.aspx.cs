/*
 * Admin landing page whose only logic is an optional redirect: on the first GET it sends the
 * browser to the GoUrl query value, provided prg.IsLocalUrl accepts it.
 */
using System;
using System.Data.OleDb;
using System.Web;
using System.Web.Profile;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

namespace EvviTro
{
   public  class Admin_Main:System.Web.UI.Page
    {
       protected System.Web.UI.HtmlControls.HtmlTable tableExamLog;
       protected System.Web.UI.HtmlControls.HtmlForm form1;

       protected DefaultProfile Profile
       {
           get
           {
               return (DefaultProfile)Context.Profile;
           }
       }

       protected ASP.global_asax ApplicationInstance
       {
           get
           {
               return (ASP.global_asax)Context.ApplicationInstance;
           }
       }

       protected void Page_Load(object sender, EventArgs e)
       {
           if (!IsPostBack)
           {
               if (Request.QueryString["GoUrl"] != null)
               {
                   string Url = Request.QueryString["GoUrl"].ToString();
                   // Values this check rejects, like postbacks and requests without GoUrl, fall
                   // through, and the page renders normally.
                   if (prg.IsLocalUrl(Url))
                   {
                       Response.Redirect(Url);
                       return;
                   }
               }
           }
       }
    }
}
