/*
 * Backs up the site's Access database by copying it to backdata\backdata.mdb in a folder beside
 * it, and deletes that copy on request. Page_Load shows the database file name and size. When a
 * backup already exists, it disables the backup button, shows the delete panel and builds a
 * download link. Only one backup can exist at a time, so a new backup needs the old one deleted
 * first.
 */
using System;
using System.Data.OleDb; 
using System.Web;
using System.Web.Security;
using System.Configuration;
using System.IO;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace gardavo.down_admin
{
	/// <summary>
	/// database 的摘要说明。
	/// </summary>
	public class database : System.Web.UI.Page
	{
		protected other ubbid=new other();
		protected System.Web.UI.WebControls.Button deldata;
		protected System.Web.UI.WebControls.Panel showdel;
		protected System.Web.UI.WebControls.Button backto;
		public string datasize;
		public string downchar;
		protected string path,xpath;
	
		private void Page_Load(object sender, System.EventArgs e)
		{
			if (ubbid.check_ip(ubbid.getip()))
			{
				Response.Write("<script>alert(\"对不起,你的IP已被锁定\");window.location.href='../error.htm';</script>");
				Response.End();
			}
			else if(!ubbid.checkadmin(Session["username"],Session["ispass"]))
			{
				Response.Write("<script>alert(\"请先登陆\");window.location.href='default.aspx';</script>");
				Response.End();
			}

			// xpath keeps the relative form of the SqlConn setting for the download link, while
			// path holds the mapped physical path for file operations.
			xpath=ConfigurationSettings.AppSettings["SqlConn"];
			path=Server.MapPath("../"+ConfigurationSettings.AppSettings["SqlConn"]);
			FileInfo finfo=new FileInfo(path);
			// The size is shown in whole KB using integer division: a 1,536,000-byte file shows as
			// 1500KB.
			datasize="当前数据库名称:"+finfo.Name+"<br>当前数据库大小:"+finfo.Length/1024+"KB";
			// Removing the file name leaves the containing folder with its trailing separator: for
			// a setting of data/site.mdb, xpath becomes data/ and the link points to
			// ../data/backdata/backdata.mdb.
			path=path.Replace(finfo.Name,"");  
			xpath=xpath.Replace(finfo.Name,"");

			if(File.Exists(path+"backdata\\backdata.mdb"))
			{
				backto.Enabled=false;
				showdel.Visible=true;
				downchar="<a href=../"+xpath+"backdata/backdata.mdb>数据库下载</a>";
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
			this.backto.Click += new System.EventHandler(this.backto_Click);
			this.deldata.Click += new System.EventHandler(this.deldata_Click);
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion

		private void backto_Click(object sender, System.EventArgs e)
		{
			// Existing backups are never overwritten; the admin must delete the old copy before a
			// new backup can be made.
			if(File.Exists(path+"backdata\\backdata.mdb"))
				Response.Write("<script>alert(\"原先备份的数据库未删除,所以无法备份\")</script>");
			else 
			{
				try
				{
					string tempname=Server.MapPath("../"+ConfigurationSettings.AppSettings["SqlConn"]);
					string topath=path+"backdata\\backdata.mdb";
					// Any exception from the copy, such as a missing backdata folder or no write
					// permission, lands in the catch and shows the failure alert.
					File.Copy(tempname,topath);
					Response.Write("<script>alert(\"备份成功\");window.location.href='database.aspx';</script>");
				}
				catch
				{
					Response.Write("<script>alert(\"备份数据库失败,\\n请检查你的服务器是否支持文件拷贝\")</script>");
				}
			}
		}

		/// <summary>
		/// Deletes the backup only if it exists; a successful delete reloads the page so the backup
		/// button is enabled again.
		/// </summary>
		private void deldata_Click(object sender, System.EventArgs e)
		{
			if(File.Exists(path+"backdata\\backdata.mdb"))
			{
				try
				{
					File.Delete(path+"backdata\\backdata.mdb");
					Response.Write("<script>alert(\"删除成功\");window.location.href='database.aspx';</script>");
				}
				catch
				{
					Response.Write("<script>alert(\"删除操作时出现错误,\\n请检查你的服务器是否支持文件删除操作\")</script>");
				}
			}
			else Response.Write("<script>alert(\"要删除的对象不存在\")</script>");
		}
	}
}
