/*
 * Handles ASP.NET application and session events. The only handler with lasting effect is
 * Application_Error, which appends the time, request path and full text of each unhandled
 * exception to wrongtext.txt in the folder that Server.MapPath("") resolves to. A separate factory
 * class creates instances of the application class.
 */
using System;
using System.Web;
using System.Web.SessionState;
using System.IO;
namespace ASP
{
	[System.Runtime.CompilerServices.CompilerGlobalScope()]
	public class global_asax : System.Web.HttpApplication
	{
		[System.Diagnostics.DebuggerNonUserCode()]
		public global_asax()
		{
			// The static flag becomes true when the first instance is built and stays true for
			// every later one.
			if (!__initialized)
			{
				__initialized = true;
			}
		}
		private static bool __initialized = false;
		private void Application_Start(Object sender, EventArgs e)
		{
			//在应用程序启动时运行的代码
		}

		private void Application_End(Object sender, EventArgs e)
		{
			//在应用程序关闭时运行的代码
			
		}

		private void Application_Error(Object sender, EventArgs e)
		{
			//在出现未处理的错误时运行的代码
			// 读取前一个错误          　　
			System.Exception LDException = Server.GetLastError();

			if (LDException != null)
			{
				string strErrorlogPath= Server.MapPath("");
				StreamWriter sw;
				
				// The file is created on the first logged error and appended to afterwards, so
				// earlier entries are kept.
				if (!File.Exists(strErrorlogPath+"/wrongtext.txt")) 
					sw=File.CreateText(strErrorlogPath+"/wrongtext.txt");				  
				else 					
					sw=File.AppendText(strErrorlogPath+"/wrongtext.txt");

				//日志记录
				sw.WriteLine("异常发生时间:"+DateTime.Now);		
				sw.WriteLine("异常发生页面:"+Request.Path);
				sw.WriteLine("异常具体原因:"+LDException.ToString());		
				// Two blank lines separate one error entry from the next.
				sw.WriteLine("");
				sw.WriteLine("");
				sw.Flush();
				sw.Close();
				
			}
		}

		private void Session_Start(Object sender, EventArgs e)
		{
			//在新会话启动时运行的代码
			string id = Session.SessionID;
		}

		private void Session_End(Object sender, EventArgs e)
		{
			//在会话结束时运行的代码。
			// 注意: 只有在 Web.config 文件中的 sessionstate 模式设置为
			// InProc 时，才会引发 Session_End 事件。如果会话模式
			// 设置为 StateServer 或 SQLServer，则不会引发该事件。
			
		}

		/// <summary>
		/// The cast throws InvalidCastException if the context's profile is not a DefaultProfile.
		/// </summary>
		protected System.Web.Profile.DefaultProfile Profile{
			get{
				return ((System.Web.Profile.DefaultProfile)(this.Context.Profile));
			}
		}

	}
}
namespace __ASP
{
	internal class FastObjectFactory_app_global_asax
	{

		/// <summary>
		/// The private constructor means this class is used only through its static creation
		/// method.
		/// </summary>
		private FastObjectFactory_app_global_asax()
		{
		}

		static private object Create_ASP_global_asax()
		{
			return new ASP.global_asax();
		}

	}
}
