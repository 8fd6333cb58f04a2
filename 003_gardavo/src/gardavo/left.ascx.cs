/*
 * Builds the HTML for a side panel on each load. It first passes the current time and ubb.getip()
 * to ubb.online. It then formats the seven output counts of the select_stat procedure into
 * totaldata, turns the two result sets of left_index into link rows in hotdown and cmddown, and
 * reads the first value of basic.xml into affiche. The steps run in sequence over one shared
 * connection, with a fresh DataSet for each step.
 */
namespace gardavo{
	using System;
	using System.Data;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	using System.Configuration;
	using System.Data.SqlClient;
	using System.Data.OleDb;
	using ADODB;
	
	/// <summary>
	///		UserControl1 的摘要说明。
	/// </summary>
	public class left : System.Web.UI.UserControl{
		public int soft_count ;
		public int new_soft ;
		public int down_count ;
		public int article_count ;
		public int new_article ;
		public int all_lookcount ;
		public int online_count ;
		public int i=0;
		public string totaldata ;
		protected System.Data.SqlClient.SqlCommand cmd;
		protected System.Data.SqlClient.SqlDataAdapter Adp;
		protected System.Data.SqlClient.SqlDataReader dr;
		protected string sql ;
		public string hotdown;
		public string cmddown;
		public string affiche;
		protected string  short_name ;
		protected int onlinecount ;
		protected DateTime nowtime = new DateTime();
		protected System.Data.DataSet ds;


		/// <summary>
		/// Shared by both stored-procedure calls. SqlDataAdapter.Fill opens a closed connection
		/// itself and closes it again afterwards, so no explicit Open or Close is needed.
		/// </summary>
		protected System.Data.SqlClient.SqlConnection Con = new System.Data.SqlClient.SqlConnection(ConfigurationSettings.AppSettings["SqlConn"]);
		protected other ubb=new other();

		private void Page_Load(object sender, System.EventArgs e){
			ubb.online(System.DateTime.Now,ubb.getip());
			// 在此处放置使用者代码以初始化页面
			ds =new System.Data.DataSet();
			//1：统计信息的读取
			sql="select_stat";
			cmd=new System.Data.SqlClient.SqlCommand(sql,Con);
			cmd.CommandType=System.Data.CommandType.StoredProcedure;
			// Every statistic comes back through an output parameter rather than a result set, so
			// each one must be declared with Direction Output before the call.
			cmd.Parameters.Add("@allsoft",System.Data.SqlDbType.Int);
			cmd.Parameters["@allsoft"].Direction=System.Data.ParameterDirection.Output;
			cmd.Parameters.Add("@alldown",System.Data.SqlDbType.Int);
			cmd.Parameters["@alldown"].Direction=System.Data.ParameterDirection.Output;
			cmd.Parameters.Add("@new_soft",System.Data.SqlDbType.Int);
			cmd.Parameters["@new_soft"].Direction=System.Data.ParameterDirection.Output;
			cmd.Parameters.Add("@all_article",System.Data.SqlDbType.Int);
			cmd.Parameters["@all_article"].Direction=System.Data.ParameterDirection.Output;
			cmd.Parameters.Add("@all_seecount",System.Data.SqlDbType.Int);
			cmd.Parameters["@all_seecount"].Direction=System.Data.ParameterDirection.Output;
			cmd.Parameters.Add("@new_article",System.Data.SqlDbType.Int);
			cmd.Parameters["@new_article"].Direction=System.Data.ParameterDirection.Output;
			cmd.Parameters.Add("@online",System.Data.SqlDbType.Int);
			cmd.Parameters["@online"].Direction=System.Data.ParameterDirection.Output;
			Adp=new System.Data.SqlClient.SqlDataAdapter(cmd);
			// Fill executes the procedure. Output values are only filled in once its results have
			// been read, which is why the HTML below is built after this call.
			Adp.Fill(ds,"tb1");
         		
				// Output values are inserted as they are; a parameter left NULL holds DBNull,
				// which prints as an empty string.
				totaldata ="<TABLE cellSpacing=0 cellPadding=2 width='173' align=center border=0><TBODY><TR><TD height=25 valign='bottom'>·共有软件：<FONT color=#ff0000><STRONG>"+ cmd.Parameters["@allsoft"].Value + "</STRONG></FONT>个</TD></TR><TR><TD>·今日更新软件：<FONT color=#ff0000><STRONG>"+ cmd.Parameters["@new_soft"].Value +"</STRONG></FONT> 个</TD></TR>" ;
				totaldata =totaldata + "<TR><TD>·软件总下载次数：<FONT color=#ff0000><STRONG>" + cmd.Parameters["@alldown"].Value + "</STRONG></FONT>次</TD></TR><TR><TD>·共有文章：<FONT color=#ff0000><STRONG>" + cmd.Parameters["@all_article"].Value + "</STRONG></FONT> 篇</TD></TR><TR><TD>·今日更新文章：<FONT color=#ff0000><STRONG>" + cmd.Parameters["@new_article"].Value + "</STRONG></FONT>篇</TD></TR>" ;
				totaldata =totaldata + "<TR><TD>·文章总浏览次数：<FONT color=#ff0000><STRONG>"+ cmd.Parameters["@all_seecount"].Value + "</STRONG></FONT>个</TD></TR> <TR><TD>·当前在线人数：<FONT color=#ff0000><STRONG>"+ cmd.Parameters["@online"].Value + "</STRONG></FONT>人</TD></TR><TR><TD height=12></TD></TR></TBODY></TABLE>" ;
			ds.Dispose();
				//2--1：左边软件类别的列表
			ds =new System.Data.DataSet();
			sql="left_index";
			cmd=new System.Data.SqlClient.SqlCommand(sql,Con);
			cmd.CommandType=System.Data.CommandType.StoredProcedure;
			Adp=new System.Data.SqlClient.SqlDataAdapter(cmd);
			// left_index returns two result sets: Tables[0] feeds hotdown and Tables[1] feeds
			// cmddown. Each row is read by position as id, name, download count and category.
			Adp.Fill(ds);
				for(i=0;i<ds.Tables[0].Rows.Count; i++)
				{
					short_name=ds.Tables[0].Rows[i][1].ToString();
					// Names longer than 13 characters are cut to their first 12 plus "..", so a
					// 20-character name shows as 14 characters, while a 13-character name stays
					// whole; the title tooltip keeps the full name.
					if(short_name.Length >13)
					{
						short_name=short_name.Substring(0,12)+"..";
						}
					// hotdown starts as null, which string concatenation treats as empty, so the
					// first row needs no special case.
					hotdown=hotdown +"<tr><td height=20>&nbsp;&nbsp;<a title='程序名:"+Server.HtmlEncode(ds.Tables[0].Rows[i][1].ToString())+"<br>所属类别:["+Server.HtmlEncode(ds.Tables[0].Rows[i][3].ToString())+"]<br>下载次数:"+ds.Tables[0].Rows[i][2]+"' href='show.aspx?id="+ds.Tables[0].Rows[i][0]+"'>"+Server.HtmlEncode(short_name)+"</a></td></tr>" ;
				}
				//2--2：左边软件推荐

			if(ds.Tables[1].Rows.Count<1)
			{
				cmddown ="暂无推荐";
			}
			else
			{
				for(i=0;i<ds.Tables[1].Rows.Count; i++)
				{
					short_name=ds.Tables[1].Rows[i][1].ToString();
					if(short_name.Length >13)
					{
						short_name=short_name.Substring(0,12)+"..";
						}
					cmddown=cmddown +"<tr><td height=20>&nbsp;&nbsp;<a title='"+Server.HtmlEncode(ds.Tables[1].Rows[i][1].ToString())+"<br>所属类别:["+Server.HtmlEncode(ds.Tables[1].Rows[i][3].ToString())+"]<br>下载次数:"+ds.Tables[1].Rows[i][2]+"' href='show.aspx?id="+ds.Tables[1].Rows[i][0]+"'>"+Server.HtmlEncode(short_name)+"</a></td></tr>" ;
				}
			}
				ds.Dispose();

				//3:读取公告信息
				ds =new System.Data.DataSet();
				// The path is resolved relative to the current request. A missing file or an empty
				// first table raises an exception rather than leaving affiche empty.
				ds.ReadXml(Server.MapPath("basic.xml"));
				affiche =ds.Tables[0].Rows[0][0].ToString();
				ds.Dispose();

		}

		#region Web 窗体设计器生成的代码
		/// <summary>
		/// Page_Load is hooked to Load before the base OnInit runs, so the handler is in place
		/// before Load fires.
		/// </summary>
		override protected void OnInit(EventArgs e){
			//
			// CODEGEN: 该调用是 ASP.NET Web 窗体设计器所必需的。
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		///		设计器支持所需的方法 - 不要使用代码编辑器
		///		修改此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{    
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
	}
}
