/*
 * Admin page that backs up, deletes and restores the site database through one fixed file,
 * backdata/backdata.bak in this folder. Page_Load checks the IP lock and admin session. When the
 * file exists, it shows the file's name and size, a download link and the delete panel, and
 * disables the backup button. Backup refuses to run when the file exists, and restore refuses when
 * it is missing; each issues a parameterised BACKUP or RESTORE against Con's database and reports
 * the result by alert. Delete removes the file so a new backup can be taken.
 */
using System;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.IO;

namespace gardavo.down_admin
{
	/// <summary>
	/// database 的摘要说明。
	/// </summary>
	public class database : Basic_class
	{
		protected System.Web.UI.WebControls.Button deldata;
		protected System.Web.UI.WebControls.Panel showdel;		
		protected System.Web.UI.WebControls.Button backto;
		public string datasize;
		public string downchar;
		protected string path,xpath;
		protected other ubbid=new other ();
		protected string sql;
		protected System.Web.UI.WebControls.Button Button1;

		private void Page_Load(object sender, System.EventArgs e)
		{
			if(ubbid.check_ip(ubbid.getip()))
			{
				Response.Write("<script>alert(\"对不起,你的IP已被锁定\");window.location.href='../error.htm';</script>");
				Response.End();
			}
			else if(!ubbid.checkadmin(Session["username"],Session["ispass"]))
			{
				Response.Write("<script>alert(\"请先登陆\");window.location.href='default.aspx';</script>");
				Response.End();
			}
			// The fixed path makes this a single-slot backup; every handler checks the same file.
			path=Server.MapPath("backdata/backdata.bak");
            FileInfo fl = new FileInfo(path);
			if(File.Exists(path))
			{
				// Size is shown in whole kilobytes by integer division: a 5,000-byte file shows
				// 4KB.
				datasize="当前数据库名称:"+fl.Name+"<br>当前数据库大小:"+fl.Length/1024+"KB";
				// While a backup file exists the backup button stays disabled until the file is
				// deleted.
				backto.Enabled=false;
				showdel.Visible =true;
				downchar="<a href='backdata/backdata.bak'>数据库下载</a>";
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
			this.Button1.Click += new System.EventHandler(this.Button1_Click);
			this.deldata.Click += new System.EventHandler(this.deldata_Click);
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion

		/// <summary>
		/// Checking the file first means a backup never overwrites the previous one.
		/// </summary>
		private void backto_Click(object sender, System.EventArgs e)
		{
			// 执行备份数据库操作
			
            if(File.Exists (Server.MapPath ("backdata/backdata.bak")))
			{
				Response.Write("<script>alert(\"原先备份的数据库未删除,所以无法备份\")</script>");
				return;
			}
			try
			{
				// The USE target comes from Con.Database, while BACKUP receives both the name and
				// the target path as parameters.
				sql="use "+Con.Database+";";
				sql += " backup database @dbname to disk=@path";
				cmd=new System.Data.SqlClient.SqlCommand (sql,Con);
				cmd.Parameters.Add (new System.Data.SqlClient.SqlParameter("@dbname",SqlDbType.Char ));
				cmd.Parameters.Add (new System.Data.SqlClient.SqlParameter("@path",SqlDbType.Char ));
				cmd.Parameters["@dbname"].Value=Con.Database;
				// The path is a physical server path, so the database server must be able to write
				// to that folder.
				cmd.Parameters["@path"].Value=Server.MapPath("backdata")+"\\backdata.bak";
				Con.Open ();
				cmd.ExecuteNonQuery ();
				Con.Close();
				// Reloading database.aspx lets Page_Load find the new file and show the download
				// link.
				Response.Write("<script>alert('备份成功！');window.location.href='database.aspx';</script>");
			}
			catch
			{
				// Every exception collapses into this one generic alert; the detail is not shown.
				Response.Write("<script>alert(\"备份数据库失败,可能是管理员禁用了此功能\\n请联系服务器管理员\")</script>");
			}
		}

		/// <summary>
		/// Deleting the file re-enables backup on the next load.
		/// </summary>
		private void deldata_Click(object sender, System.EventArgs e)
		{
			//执行删除数据库操作
			if(File.Exists (Server.MapPath ("backdata/backdata.bak")))
			{
				try 
				{
					File.Delete (Server.MapPath("backdata/backdata.bak"));
					Response.Write("<script>alert(\"删除成功\");window.location.href='database.aspx';</script>");
				}
				catch
				{				
					Response.Write("<script>alert(\"删除操作时出现错误,\\n请检查你的服务器是否支持文件删除操作\")</script>");
				}			
			}
			else
			{
				Response.Write("<script>alert(\"要删除的对象不存在\")</script>");
			}
		}

		private void Button1_Click(object sender, System.EventArgs e)
		{
			// 执行还原数据库操作
			if(!File.Exists (Server.MapPath ("backdata/backdata.bak")))
			{
				Response.Write ("<script>alert(\"数据库备份文件不存在\\n无法还原！\")</script>");
				return;
			}
			try
			{
				// The batch switches to master first, since a database cannot be restored while
				// this connection is using it.
				sql="use master;";
				sql += " restore database @dbname from disk=@path";
				cmd=new System.Data.SqlClient.SqlCommand (sql,Con);
				cmd.Parameters.Add (new System.Data.SqlClient.SqlParameter("@dbname",SqlDbType.Char ));
				cmd.Parameters.Add (new System.Data.SqlClient.SqlParameter("@path",SqlDbType.Char ));
				cmd.Parameters["@dbname"].Value=Con.Database;
				cmd.Parameters["@path"].Value=Server.MapPath("backdata")+"\\backdata.bak";
				cmd.Connection.Open ();
				cmd.ExecuteNonQuery ();
				cmd.Connection.Close();
				Response.Write("<script>alert('还原成功！');window.location.href='database.aspx';</script>");
			}
			catch
			{
				Response.Write("<script>alert(\"数据还原失败,可能是服务器管理员禁止了此功能\\n请自行联系管理员\")</script>");
			}		}
	}
}
