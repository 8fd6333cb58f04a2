/*
 * Shows one article with its replies and accepts new replies. Page_Load loads the article into
 * text1 and article_body and builds the reply rows in retext. On the first request only, it also
 * builds the side panel through Label1show and counts the view. Session["leftshow"] records
 * whether the panel is shown: close2_Click turns it off, and Button1_Click rebuilds the panel
 * after a reply only while it is on. All queries share the single connection Con.
 */
using System;
using System.Data.OleDb;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Configuration; 

namespace gardavo
{
	/// <summary>
	/// article_show 的摘要说明。
	/// </summary>
	public class article_show : System.Web.UI.Page
	{
		/// <summary>
		/// Built when the page object is created, so HttpContext.Current must already be set. Every
		/// method opens and closes this same connection.
		/// </summary>
		protected System.Data.OleDb.OleDbConnection Con=new OleDbConnection(@"Provider=Microsoft.Jet.OLEDB.4.0;Data Source="+HttpContext.Current.Server.MapPath(ConfigurationSettings.AppSettings["SqlConn"]));
		protected System.Data.OleDb.OleDbCommand mycmd;
		protected System.Data.OleDb.OleDbDataReader dr;
		protected string sql;
		protected string lastip;
		protected string checkip;
		protected string article_name;
		protected int id;
		protected int i;
		public string text1;
		public string text2;
		public string text3;
		public string articlenames;
		public string outgarde;
        public string retext="";

		protected System.Web.UI.WebControls.Label article_body;
		protected System.Web.UI.WebControls.Label Label1;
		protected System.Web.UI.WebControls.LinkButton close2;
		protected System.Web.UI.WebControls.Button Button1;
		protected System.Web.UI.WebControls.TextBox body;
		protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator1;
		protected System.Web.UI.WebControls.ValidationSummary ValidationSummary1;


		protected other idcheck=new other();
		private void Page_Load(object sender, System.EventArgs e)
		{
			
			if(idcheck.checkid(Request.Params["id"]))
				id=int.Parse(Request.Params["id"]);
			else
				Response.Redirect("error.htm");
			sql="select a.id,a.sort,b.article_name,b.article_body,b.lastip,b.difficulty from sorts a,article b where b.from_sortid=a.id and b.id="+id;
			Con.Open();
			mycmd=new OleDbCommand(sql,Con);
			dr=mycmd.ExecuteReader();
			if(dr.Read())
			{
				article_name=dr[2].ToString();
				articlenames=dr[2].ToString();
				// lastip is the address of the last counted viewer; it is compared with the
				// current visitor further down.
				lastip=dr[4].ToString();
				outgarde=dr[5].ToString();
				if(article_name.Length>25)
					article_name=article_name.Remove(25,article_name.Length-25)+"...";
				text1="&nbsp;<img src='images/ico1.gif' width=8 height=8 border=0>&nbsp;<a href='article.aspx?typeid="+dr[0].ToString()+"'>"+Server.HtmlEncode(dr[1].ToString())+"</a>&nbsp;<img src='images/ico1.gif' width=8 height=8 border=0>&nbsp;"+Server.HtmlEncode(article_name);
				article_body.Text="&nbsp;&nbsp;"+idcheck.Ubbcode(dr[3].ToString());
			}
			// Only the reader is closed; the connection stays open because the reply query next
			// reuses it.
			dr.Close();
			sql="select ip,retime,rebody from revert where fromid="+id;
			mycmd=new OleDbCommand(sql,Con);
			dr=mycmd.ExecuteReader();
			while(dr.Read())
			{
				retext+="<tr><td height=25 bgcolor=#dddddd align=center><strong>ip:"+dr[0].ToString()+"&nbsp;&nbsp;&nbsp;&nbsp;回复时间:"+dr[1].ToString()+"</strong></td></tr><tr><td bgcolor=#ffffff align=center>"+idcheck.Ubbcode(dr[2].ToString())+"</td></tr>";
			}
			dr.Close();
			Con.Close();
			if(!IsPostBack)
			{
				Label1show();
				// Marks the side panel as shown for this session; Button1_Click reads this flag.
				Session["leftshow"]=true;
				checkip=idcheck.getip();
				checkip=checkip.Trim();
				// A view is counted only when the visitor's address differs from the one stored
				// with the article, and that address then replaces it. Repeated loads from one
				// address therefore add one view until another address views the article.
				if(checkip!=lastip)
				{
					// The address goes in as a positional ? parameter; the id appended here is the
					// already parsed int.
					sql="update article set look_count=look_count+1,lastip=? where id="+id;
					mycmd=new OleDbCommand(sql,Con);
					mycmd.Parameters.Add(new OleDbParameter("lastip",checkip));
					Con.Open();
					mycmd.ExecuteNonQuery();
					Con.Close();
				}
			}
		}
		private void Label1show()
		{
			sql=@"select top 10 a.id,a.article_name,a.look_count,b.sort from article a,sorts b where a.from_sortid=b.id order by a.look_count desc";
			mycmd=new OleDbCommand(sql,Con);
			Con.Open();
			dr=mycmd.ExecuteReader();
			i=10;
			while (dr.Read())
			{
				i--;
				article_name=dr[1].ToString();
				if(article_name.Length>15)
					article_name=article_name.Remove(15,article_name.Length-15)+"...";
				text2+="&nbsp;&nbsp;<a title='文章名称:"+Server.HtmlEncode(dr[1].ToString())+"<br>所属类别:"+Server.HtmlEncode(dr[3].ToString())+"<br>查看次数:"+dr[2].ToString()+"' href='article_show.aspx?id="+dr[0].ToString()+"'>"+Server.HtmlEncode(article_name)+"</a><br>";
		
			}
			dr.Close();
			sql=@"select top 10 a.id,a.article_name,a.look_count,b.sort from article a,sorts b where a.iscmd=true and a.from_sortid=b.id order by a.look_count desc";
			mycmd=new OleDbCommand(sql,Con);
			dr=mycmd.ExecuteReader();
			while (dr.Read())
			{
				article_name=dr[1].ToString();
				if(article_name.Length>15)
					article_name=article_name.Remove(15,article_name.Length-15)+"...";
				text3+="&nbsp;&nbsp;<a title='文章名称:"+Server.HtmlEncode(dr[1].ToString())+"<br>所属栏目:"+Server.HtmlEncode(dr[3].ToString())+"<br>查看次数:"+dr[2].ToString()+"' href='article_show.aspx?id="+dr[0].ToString()+"'>"+Server.HtmlEncode(article_name)+"</a><br>";
		
			}
			dr.Close();
			Con.Close();
			// Wraps the two lists in a 200-pixel side column, which Label1 renders as markup.
			string label1text2="<td width=200 valign=top bgcolor=#ffffff>";
			label1text2+="<table width=200 border=0 align=center cellpadding=0 cellspacing=0 class='TableBorder'>";
			label1text2+="<tr>";
			label1text2+="<td height=25 align=center bgcolor=#6b696b><strong><font color='#ffffff'>热门文章</font></strong></td>";
			label1text2+="<td width=1 background='images/de1.gif'></td>";
			label1text2+="</tr>";
			label1text2+="<tr>";
			label1text2+="<td height='4' colspan='2' background='images/de1.gif'></td>";
			label1text2+="</tr>";
			label1text2+="<tr>";
			label1text2+="<td height='20' colspan='2'>"+text2+"<br></td>";
			label1text2+="</tr>";
			label1text2+="</table>";
			label1text2+="<table width=200 border=0 align=center cellpadding=0 cellspacing=0 class='TableBorder'>";
			label1text2+="<tr>";
			label1text2+="<td height=25 align=center bgcolor=#6b696b><strong><font color=#ffffff>推荐文章</font></strong></td>";
			label1text2+="<td width=1 background='images/de1.gif'></td>";
			label1text2+="</tr>";
			label1text2+="<tr>";
			label1text2+="<td height=4 colspan=2 background='images/de1.gif'></td>";
			label1text2+="</tr>";
			label1text2+="<tr>";
			label1text2+="<td height=20 colspan=2>"+text3+"<br></td>";
			label1text2+="</tr>";
			label1text2+="</table>";
			label1text2+="</td>";
			Label1.Text=label1text2;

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
			this.close2.Click += new System.EventHandler(this.close2_Click);
			this.Button1.Click += new System.EventHandler(this.Button1_Click);
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion

		

		private void close2_Click(object sender, System.EventArgs e)
		{
			// Clears and hides the panel and its close link, and records the choice in the session
			// so that a later reply does not rebuild the panel.
			Label1.Text="";
			Label1.Visible=false;
			close2.Visible=false;
			Session["leftshow"]=false;
		}

		private void Button1_Click(object sender, System.EventArgs e)
		{
			DateTime	thetime=DateTime.Now;
			// checks holds the reason for refusing the reply. It stays empty only if every test
			// passes, and a later test overwrites an earlier message.
			string checks="";
			if(body.Text.Trim().Length<1)
				checks="对不起,回复不能全为空格";
			// The connection opened here stays open through the flood check and the insert, and is
			// closed only after them.
			sql="select id from lockip where ip=?";
			mycmd=new OleDbCommand(sql,Con);
			mycmd.Parameters.Add(new OleDbParameter("ip",idcheck.getip()+""));
			Con.Open();
			dr=mycmd.ExecuteReader();
			if(dr.Read())
			{
				checks="对不起,你的IP已被锁定不能回复";
				dr.Close();
			}
			else
			{
				dr.Close();
				// Flood check on the newest reply to this article only. Both times become
				// fractional minutes from ticks. For example, a last reply 3.5 minutes ago from
				// the same address gives 3.5 < 5, so the reply is refused.
				sql="select top 1 ip,retime from revert where fromid="+id+" order by retime desc";
				mycmd=new OleDbCommand(sql,Con);
				dr=mycmd.ExecuteReader();
				if(dr.Read())
				{
					DateTime	retime=(DateTime)dr[1];
					double retimemin=(double)retime.Ticks/TimeSpan.TicksPerMinute;
					double nowmin	=(double)thetime.Ticks/TimeSpan.TicksPerMinute;
					if((dr[0].ToString().Trim()==idcheck.getip())&&((nowmin-retimemin)<5))
						checks="系统怀疑你灌水,请稍后再回复!";
				}
				dr.Close();
			}

			if(checks=="")
			{
				// OleDb parameters bind by position, so they must be added in the order of the ?
				// marks: address first, then the encoded body. The time is written into the SQL as
				// text.
				sql="insert into revert(fromid,retime,ip,rebody) values("+id+",'"+thetime+"',?,?)";
				mycmd=new OleDbCommand(sql,Con);
				mycmd.Parameters.Add(new OleDbParameter("ip",idcheck.getip()+""));
				mycmd.Parameters.Add(new OleDbParameter("rebody",idcheck.HTMLEncode(body.Text)+""));
				mycmd.ExecuteNonQuery();
				sql="select ip,retime,rebody from revert where fromid="+id;
				mycmd=new OleDbCommand(sql,Con);
				dr=mycmd.ExecuteReader();

				// Page_Load already filled retext on this postback, so it is cleared before the
				// list is rebuilt with the new reply.
				retext="";
				while(dr.Read())
				{
					retext+="<tr><td height=25 bgcolor=#dddddd align=center><strong>ip:"+dr[0].ToString()+"&nbsp;&nbsp;&nbsp;&nbsp;回复时间:"+dr[1].ToString()+"</strong></td></tr><tr><td bgcolor=#ffffff align=center>"+idcheck.Ubbcode(dr[2].ToString())+"</td></tr>";
				}
				dr.Close();
			}
			else
				Response.Write("<script>alert(\""+checks+"\")</script>");
			Con.Close();
			try
			{
				// If the session no longer holds the flag, unboxing null to bool throws, and the
				// catch reloads the article page instead.
				if((bool)Session["leftshow"])
					Label1show();
			}
			catch
			{
				Response.Redirect("article_show.aspx?id="+id);
			}

	
	
		}
		
	

	}
}
