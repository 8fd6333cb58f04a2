/*
 * Shows an administrator the login log file named by the logfile app setting and lets them clear
 * it. After the same locked-IP and admin checks as the other admin pages, log_show reads the
 * mapped file line by line into the logshow label as HTML, followed by a download link built from
 * the configured path. Clearing overwrites the file with a single timestamped line and then shows
 * it again.
 */
using System;
using System.Web;
using System.Data.SqlClient;
using System.Configuration;
using System.IO;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Text;
namespace gardavo.down_admin
{
	/// <summary>
	/// log_look 的摘要说明。
	/// </summary>
	public class log_look : System.Web.UI.Page
	{
		//获取web.config上的appsetting的变量
		protected string logfile=System.Configuration.ConfigurationSettings.AppSettings["logfile"];

		protected System.Web.UI.WebControls.Button clear_log;
		
		protected System.IO.StreamWriter fs;
		protected System.Web.UI.WebControls.Label logshow;
		protected System.IO.StreamReader rs;
		protected other ubbid=new other();
	

		private void Page_Load(object sender, System.EventArgs e)
		{
			if (ubbid.check_ip(ubbid.getip())) 
			{
				Response.Write("<script>alert(\"对不起,你的IP已被锁定\");window.location.href='../error.htm';</script>");
				Response.End();
			}
			else if (ubbid.checkadmin(Session["username"],Session["ispass"])==false)
			{
				Response.Write("<script>alert(\"请先登陆\");window.location.href='default.aspx';</script>");
				Response.End();
			}
			if (IsPostBack!=true)		
			{
				//当页面第一次加载时显示
				log_show();
			}
		}
		
		private void log_show()
		{
			rs=new StreamReader(Server.MapPath(logfile),System.Text.Encoding.Default);//加入编码,否则会出现乱码
			String str="<strong>登陆日志</strong><br>";
			// Peek returns -1 at end of file, so an empty file shows only the heading and the
			// note.
			while(rs.Peek()>-1)
			{
				str=str+rs.ReadLine()+"<br>";
			}
			rs.Close();
			str=str+"<br>*注若日志太多了,可能会影响到日志写入的速度,建议将日志下载到自己电脑上,再清除服务器上的日志.<br>"+"<a href=\""+logfile+"\">下载日志</a>(<FONT color=#ff6633>不能直接下载请点鼠标右键,选择目标另存为</FONT>)";
			logshow.Text=str;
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
			this.clear_log.Click += new System.EventHandler(this.clear_log_Click);
			this.Load += new System.EventHandler(this.Page_Load);

		}

	
		#endregion

		/// <summary>
		/// Because the writer is opened with append set to false, every earlier entry is discarded
		/// and the file then holds only the current time and the start marker.
		/// </summary>
		private void clear_log_Click(object sender, System.EventArgs e)
		{
			//重新启用写日志文件
			fs=new StreamWriter(Server.MapPath(logfile),false,System.Text.Encoding.Default);//加入编码,否则会出现乱码
			fs.WriteLine(DateTime.Now+"开始统计:");
			fs.Close();
			log_show();
		}
	
	}
}
