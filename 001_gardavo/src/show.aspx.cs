/*
 * Detail page for one item, selected by the id parameter. Page_Load validates id, finds the item's
 * category (redirecting to error.htm if the item is missing) and binds the full row to the
 * soft_show repeater. It also loads show_addr, framer and the introduction converted by
 * idcheck.Ubbcode, then builds a top-15 list for the category. addrshow lists the item's download
 * entries into writes, or hides show_address when there are none. senderror_Click records the
 * chosen error text in errormsg unless it is already there. show_address_Click lists the entries
 * again, each followed by a status chosen by checkhost.checkserver. All of this shares the one Con
 * connection.
 */
namespace gardavo
{
	using System;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	using checkpass;
	using System.Data.OleDb;
	using System.Configuration;

	public class show : System.Web.UI.Page
	{
		protected OleDbConnection Con=new OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" +HttpContext.Current.Server.MapPath(ConfigurationSettings.AppSettings["SqlConn"]));
		protected OleDbCommand cmd;
		protected OleDbDataReader dr;
		protected other idcheck=new other();
		protected int id;
		protected int id1;
		protected int i;
		protected int removeindex;
		protected int port;
		protected RadioButtonList RadioButtonList1;
		protected Repeater soft_show;
		protected Button senderror;
		protected string sql;
		protected string soft_name;
		protected string check_addr;
		protected LinkButton show_address;
		protected can_down checkhost=new can_down();
		public string show_addr;
		public string framer;
		public string soft_introduce;
		public string writes;
		public string hotdown;

		private void Page_Load(object sender, System.EventArgs e)
		{
			// Allows the request up to 90 seconds, which also bounds the per-host checks in
			// show_address_Click.
			Server.ScriptTimeout=90;
			if(idcheck.checkid(Request.Params["id"])) id=int.Parse(Request.Params["id"]);
			else Response.Redirect("error.htm");
			
			//栏目判断
			sql="select from_sortid from soft where id="+id;
			Con.Open();
			cmd=new OleDbCommand(sql,Con);
			dr=cmd.ExecuteReader();
			// The connection is closed before the redirect, because Response.Redirect ends the
			// response and the later Close would not run.
			if(!dr.Read())
			{
				Con.Close();
				Response.Redirect("error.htm");
			}
			// Convert.ToInt16 throws for a category id above 32767.
			id1=Convert.ToInt16(dr[0]);
			Con.Close();
			
			sql="select * from soft where id="+id;
			Con.Open();
			cmd=new OleDbCommand(sql,Con);
			dr=cmd.ExecuteReader();
			// The repeater reads straight from the open reader, so the connection may only be
			// closed after DataBind.
			soft_show.DataSource=dr;
			soft_show.DataBind();
			Con.Close();
			
			sql="select show_addr,framer,soft_introduce from soft where id="+id;
			Con.Open();
			cmd=new OleDbCommand(sql,Con);
			dr=cmd.ExecuteReader();
			if(dr.Read())
			{
				show_addr=dr[0].ToString();
				framer=dr[1].ToString();
				soft_introduce=idcheck.Ubbcode(dr[2].ToString());
			}
			Con.Close();
			sql="select top 15 a.id,a.soft_names,a.downcount,a.from_type,b.sort from soft a,sorts b where from_sortid="+id1+" and a.from_sortid=b.id order by a.downcount desc";
			cmd=new OleDbCommand(sql,Con);
			Con.Open();
			dr=cmd.ExecuteReader();
			i=15;
			while(dr.Read() && i>0)
			{
				i=i-1;
				soft_name=dr[1].ToString();
				// Same shortening as the category pages, but at 18 characters: a 25-character name
				// shows 18 characters plus "...".
				if(soft_name.Length>18)
				{
					soft_name=soft_name.Remove(18,soft_name.Length-18)+"...";
				}
				hotdown=hotdown+"<tr><td>&nbsp;&nbsp;<a title='软件名称:"+HtmlText(dr[1])+"<br>所属栏目:"+HtmlText(dr[4])+"<br>分类:"+HtmlText(dr[3])+"<br>下载次数:"+HtmlText(dr[2])+"' href='show.aspx?id="+dr[0].ToString()+"'>"+HtmlText(soft_name)+"</a></td></tr>";
			}
			Con.Close();
			
			if(!IsPostBack)
				addrshow();
		}

		private static string HtmlText(object value)
		{
			return HttpUtility.HtmlEncode(value.ToString()).Replace("'","&#39;");
		}

		private void addrshow()
		{
			sql="select id,down_text,dwon_addr from down_addr where from_softid="+id;
			Con.Open();
			cmd=new OleDbCommand(sql,Con);
			dr=cmd.ExecuteReader();
			// The first reader only tests whether any entry exists. It is closed before the next
			// ExecuteReader on the same connection, and the query runs again so the loop can read
			// from the first row, since a forward-only reader cannot rewind.
			if(dr.Read()==false)
			{
				show_address.Visible=false;
				dr.Close();
			}
			else
			{
				dr.Close();
				sql="select id,down_text,dwon_addr from down_addr where from_softid="+id;
				cmd=new OleDbCommand(sql,Con);
				dr=cmd.ExecuteReader();
				while(dr.Read())
				{
					writes=writes+"&nbsp;<img src='images/download.gif' width=14 height=14 border=0 align='middle'><strong>&nbsp;&nbsp;<a href='down.aspx?id="+dr[0]+"'>"+HtmlText(dr[1])+"</a></strong><br>";
				}
				dr.Close();
			}
			Con.Close();
		}

		#region Web 窗体设计器生成的代码
		override protected void OnInit(EventArgs e)
		{
			// CODEGEN: 该调用是 ASP.NET Web 窗体设计器所必需的。
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		/// 设计器支持所需的方法 - 不要使用代码编辑器修改
		/// 此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{    
			this.senderror.Click += new System.EventHandler(this.senderror_Click);
			this.show_address.Click += new System.EventHandler(this.show_address_Click);
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion

		private void senderror_Click(object sender, System.EventArgs e)
		{
			// The value "0" stands for the "no error" choice; only the other choices are recorded.
			if(RadioButtonList1.SelectedItem.Value=="0")
			{
				Response.Write("<script>alert(\"*-_-*~~~没错误就不用报错了!谢谢\")</script>");
			}
			else
			{
				sql="select errormsg from soft where id="+id;
				cmd=new OleDbCommand(sql,Con);
				Con.Open();
				dr=cmd.ExecuteReader();
				// The result of Read is not checked. Page_Load has already redirected for ids with
				// no soft row, so a row is expected here.
				dr.Read();
				string text=dr[0].ToString();
				Con.Close();
				// An empty errormsg is set to the chosen text. Otherwise "/" plus the text is
				// appended, but only when the text is not already a substring: with "A/B" stored,
				// choosing "B" changes nothing.
				if(text!="")
				{
					if(text.IndexOf(RadioButtonList1.SelectedItem.Text)<0)
					{
						// The chosen text is passed as the positional ? parameter. Only id is
						// joined into the SQL.
						sql="update soft set errormsg=errormsg+'/'+? where id="+id;
						cmd=new OleDbCommand(sql,Con);
						cmd.Parameters.Add("@errormsg",OleDbType.VarWChar).Value=RadioButtonList1.SelectedItem.Text;
						Con.Open();
						cmd.ExecuteNonQuery();
						Con.Close();
						Response.Write("<script>alert(\"信息提交成功!谢谢\")</script>");
					}
					else
					{
						Response.Write("<script>alert(\"此错误我们已经知道,正在处理中...谢谢\")</script>");
					}
				}
				else
				{
					sql="update soft set errormsg=? where id="+id;
					cmd=new OleDbCommand(sql,Con);
					cmd.Parameters.Add("@errormsg",OleDbType.VarWChar).Value=RadioButtonList1.SelectedItem.Text;
					Con.Open();
					cmd.ExecuteNonQuery();
					Con.Close();
					Response.Write("<script>alert(\"信息提交成功!谢谢\")</script>");
				}

			}
			// Page_Load skips addrshow on postbacks, so it is called here to rebuild the download
			// list in writes.
			addrshow();
		}

		private void show_address_Click(object sender, System.EventArgs e)
		{
			sql="select id,down_text,dwon_addr from down_addr where from_softid="+id;
			Con.Open();
			cmd=new OleDbCommand(sql,Con);
			dr=cmd.ExecuteReader();
			while(dr.Read())
			{
				port=80;
				check_addr=dr[2].ToString().ToLower().Replace("http://","");
				if(check_addr.IndexOf("ftp://")>=0)
				{
					check_addr=check_addr.Replace("ftp://","");
					port=21;
				}
				if(check_addr.IndexOf("https://")>=0)
				{
					check_addr=check_addr.Replace("https://","");
					port=443;
				}
				removeindex=check_addr.IndexOf("/");
				// A "/" at position 0 is left in place, because only positions above 0 are cut.
				if(removeindex>0)
					check_addr=check_addr.Remove(removeindex,check_addr.Length-removeindex);
				if(check_addr.IndexOf(":")>0)
				{
					int portlength=check_addr.Length-check_addr.IndexOf(":")-1;
					// If the text after ":" is not a number, TryParse sets port to 0.
					int.TryParse(check_addr.Substring(check_addr.IndexOf(":")+1,portlength),out port);
					check_addr=check_addr.Substring(0,check_addr.IndexOf(":"));
				}
				if(checkhost.checkserver(check_addr,port)==true)
					check_addr="[主机正常]";
				else
					check_addr="<font color=\"#FF0000\">[主机无法检测]</font>";
				
				// Because Page_Load skipped addrshow on this postback, writes holds only this list
				// with its status labels.
				writes=writes+"&nbsp;<img src='images/download.gif' width=14 height=14 border=0 align='middle'><strong>&nbsp;&nbsp;<a href='down.aspx?id="+dr[0]+"'>"+HtmlText(dr[1])+"</a></strong>&nbsp;&nbsp;&nbsp;&nbsp;"+check_addr+"<br>";
			}
			Con.Close();
		}
	}
}
