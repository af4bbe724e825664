/*
 * Emits client-side alert, close, popup and redirect scripts into a Web Forms page through
 * RegisterStartupScript. Each message or URL is encoded with JavaScriptStringEncode before it is
 * placed inside a single-quoted script literal.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Pelberia.Common
{
	public class Popwin
	{
		public Popwin()
		{
		}
		#region 弹出对话框
		public static void ShowMessage(string str_Message,Page page)
		{
			// A fresh GUID key on each call means several messages on one page are all registered,
			// instead of the later ones being ignored.
			page.RegisterStartupScript(Guid.NewGuid().ToString(),"<script>alert('"+HttpUtility.JavaScriptStringEncode(str_Message)+"');</script>");
		}
		#endregion

		#region 弹出对话框并关闭窗体
		public static void ShowMessageClose(string str_Message,Page page)
		{
			page.RegisterStartupScript(Guid.NewGuid().ToString(),"<script>alert('"+HttpUtility.JavaScriptStringEncode(str_Message)+"');window.close();</script>");
		}
		#endregion

		#region 打开窗体
		public static void open(string url,Page page){
			// Because the key "windowopen" is fixed, only the first popup registered on a page is
			// emitted.
			page.RegisterStartupScript("windowopen","<script>var kk = window.open('"+HttpUtility.JavaScriptStringEncode(url)+"','','height=500, width=800, top=100, left=300, toolbar=no, menubar=no, scrollbars=yes, resizable=yes,location=no, status=no');kk.focus();</script>");	
		}
		#endregion 打开窗体

		#region 弹出对话框 并重定向
		public static void Redirect(string str_Message,string url, Page page)
		{
			page.RegisterStartupScript("","<script>alert('"+HttpUtility.JavaScriptStringEncode(str_Message)+"');window.location.href='"+HttpUtility.JavaScriptStringEncode(url)+"';</script>");
			
		}
		#endregion
	}
}
