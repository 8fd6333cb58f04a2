/*
 * Builds the HTML pieces a sidebar user control shows: a notice read from basic.xml, a table of
 * site statistics, and two lists of up to twenty software links. Page_Load does all the work in
 * one pass. It reuses a single Jet OleDb connection, opening and closing it around each query in
 * turn, and leaves the results in public fields for the markup to read. InitializeComponent
 * attaches Page_Load to the Load event, so OnInit must run before the control loads.
 */
using System;
using System.Data;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.OleDb;
using System.Configuration;
namespace gardavo
{
	/// <summary>
	/// left 的摘要说明。
	/// </summary>
	public class left : System.Web.UI.UserControl
	{
		protected DataSet ds=new DataSet();
		protected OleDbCommand cmd;
		protected OleDbDataReader dr1;
		protected string sql1;
		protected System.DateTime nowtime=new DateTime();
		public int soft_count;
		public int new_soft;
		public int down_count;
		public int article_count;
		public int new_article;
		public int all_lookcount;
		public int online_count;
		public int i;
		public string totaldata;
		public string hotdown;
		public string cmddown;
		public string affiche;
		protected string short_name;

		private void Page_Load(object sender, System.EventArgs e)
		{
			// The database path comes from the SqlConn app setting, mapped to a physical file.
			// This one connection object is shared by every query below.
			OleDbConnection Con=new OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;Data Source="+Server.MapPath(ConfigurationSettings.AppSettings["SqlConn"]));			
			ds.ReadXml(Server.MapPath("basic.xml"));
			// affiche takes the first cell of the first table that basic.xml produces.
			affiche = ds.Tables[0].Rows[0][0].ToString();
			ds.Clear();
			ds.Dispose();
			
			
			 //软件信息
			sql1="select count(*),sum(downcount) from soft where soft_names<>''";
			Con.Open();
			cmd=new OleDbCommand(sql1,Con);
			dr1=cmd.ExecuteReader();
			// If no rows match, sum returns DBNull and Convert.ToInt32 throws on it. The catch
			// then sets both counts to 0, including the count that had already succeeded.
			try
			{
				dr1.Read();
				soft_count=Convert.ToInt32(dr1[0]);
				down_count=Convert.ToInt32(dr1[1]);
			}
			catch
			{
				soft_count=0;
				down_count=0;
			}
			Con.Close();			

			nowtime=System.DateTime.Now;
			// The "d" format gives the current culture's short date, wrapped in # to form a Jet
			// date literal. A row counts only when its addtime equals that date exactly.
			sql1="select count(*) from soft where addtime=#"+nowtime.ToString("d")+"#";
			Con.Open();
			cmd=new OleDbCommand(sql1,Con);
			dr1=cmd.ExecuteReader();
			// count(*) always returns one row, so Read needs no guard here.
			dr1.Read();
			new_soft=Convert.ToInt32(dr1[0]);
			Con.Close();	
			//文章信息
			sql1="select count(*),sum(look_count) from article";
			Con.Open();
			cmd=new OleDbCommand(sql1,Con);
			dr1=cmd.ExecuteReader();
			try
			{
				dr1.Read();
				article_count=Convert.ToInt32(dr1[0]);
				all_lookcount=Convert.ToInt32(dr1[1]);
			}
			catch
			{
				article_count=0;
				all_lookcount=0;
			}
			Con.Close();

			sql1="select count(*) from article where addtime=#"+nowtime.ToString("d")+"#";
			Con.Open();
			cmd=new OleDbCommand(sql1,Con);
			dr1=cmd.ExecuteReader();
			dr1.Read();
			new_article=Convert.ToInt32(dr1[0]);
			Con.Close();
			
			//拼接
			totaldata="<TABLE cellSpacing=0 cellPadding=2 width='173' align=center border=0><TBODY><TR><TD height=25 valign='bottom'>·共有软件：<FONT color=#ff0000><STRONG>"+soft_count+"</STRONG></FONT>个</TD></TR><TR><TD>·今日更新软件：<FONT color=#ff0000><STRONG>"+new_soft+"</STRONG></FONT> 个</TD></TR>";
			totaldata=totaldata+"<TR><TD>·软件总下载次数：<FONT color=#ff0000><STRONG>"+down_count+"</STRONG></FONT>次</TD></TR><TR><TD>·共有文章：<FONT color=#ff0000><STRONG>"+article_count+"</STRONG></FONT> 篇</TD></TR><TR><TD>·今日更新文章：<FONT color=#ff0000><STRONG>"+new_article+"</STRONG></FONT>篇</TD></TR>";
			// The online figure is read straight from Application["user"]. A null value
			// concatenates as an empty string.
			totaldata=totaldata+"<TR><TD>·文章总浏览次数：<FONT color=#ff0000><STRONG>"+all_lookcount+"</STRONG></FONT>个</TD></TR> <TR><TD>·当前在线人数：<FONT color=#ff0000><STRONG>"+Application["user"]+"</STRONG></FONT>人</TD></TR><TR><TD height=12></TD></TR></TBODY></TABLE>";
			
			//热门下载软件
			sql1="select TOP 20 id,soft_names,downcount,from_type from soft  order by downcount desc";
			Con.Open();
			cmd=new OleDbCommand(sql1,Con);
			dr1=cmd.ExecuteReader();
			// i caps the loop at 20 rows, the same limit as TOP 20.
			i=20;
			while(dr1.Read() && i>0)
			{
				i--;
				short_name = dr1[1].ToString();
				// A 20-character name keeps its first 16 characters plus "...", 19 in all. The
				// tooltip still shows the full encoded name.
				if (short_name.Length > 16)
					short_name = short_name.Remove(16, short_name.Length - 16) + "...";
				// hotdown starts as null, and concatenating onto null yields just the new row.
				hotdown=hotdown+"<tr><td height=20>&nbsp;&nbsp;<a title='程序名:"+Server.HtmlEncode(dr1[1].ToString())+"<br>所属类别:["+Server.HtmlEncode(dr1[3].ToString())+"]<br>下载次数:"+dr1[2].ToString()+"' href='show.aspx?id="+dr1[0].ToString()+"'>"+Server.HtmlEncode(short_name)+"</a></td></tr>";
			}
			Con.Close();
			// Same ranking as above, but limited to rows whose iscmd is true, and appended to
			// cmddown instead.
			sql1="select TOP 20 id,soft_names,downcount,from_type from soft where iscmd=true order by downcount desc";
			Con.Open();
			cmd=new OleDbCommand(sql1,Con);
			dr1=cmd.ExecuteReader();
			i=20;
			while(dr1.Read() && i>0)
			{
				i--;
				short_name = dr1[1].ToString();
				if (short_name.Length > 16)
					short_name = short_name.Remove(16, short_name.Length - 16) + "...";
				cmddown=cmddown+"<tr><td height=20>&nbsp;&nbsp;<a title='"+Server.HtmlEncode(dr1[1].ToString())+"<br>所属类别:["+Server.HtmlEncode(dr1[3].ToString())+"]<br>下载次数:"+dr1[2].ToString()+"' href='show.aspx?id="+dr1[0].ToString()+"'>"+Server.HtmlEncode(short_name)+"</a></td></tr>";
			}
			Con.Close();
		}

		#region Web 窗体设计器生成的代码
		/// <summary>
		/// InitializeComponent runs before base.OnInit, so the Load handler is attached before Load
		/// fires.
		/// </summary>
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
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
	}
}
