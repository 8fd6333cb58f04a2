/*
 * Lets a logged-in admin edit the download statement text and regenerates the static page
 * ../announce.htm. The text is stored in column 1 of the first row of foot_data.xml. Page_Load
 * rejects locked IPs and sessions that fail the admin check, then loads the text into the body
 * textbox on the first view. updates_Click builds the category toolbar from the sorts table, saves
 * the encoded text into the XML, and writes the page with header and footer values from
 * ../basic.xml. Con, ds, cmd and dr come from the base class Basic_class.
 */
namespace gardavo.down_admin 
{
	using System;

	public class edit_annou : Basic_class
	{
		protected System.Web.UI.WebControls.TextBox body;
		protected System.Web.UI.WebControls.Button updates;
		protected other ubb = new other();
		protected string sql;
		//变量声明
		private void Page_Load(object sender, System.EventArgs e)
		{
			// If the IP is locked, the alert redirects to the error page and Response.End stops
			// processing, so the admin check is skipped.
			if(ubb.check_ip(ubb.getip()))
			{
				Response.Write("<script>alert(\"对不起,你的IP已被锁定\");window.location.href='../error.htm';</script>");
				Response.End();
				//提示锁定,跳转
			}
			else if(ubb.checkadmin(Session["username"],Session["ispass"])==false)  
			{
				Response.Write("<script>alert(\"请先登陆\");window.location.href='default.aspx';</script>");
				Response.End();
				//验证身分
			}					
			// Loading only when not posting back keeps the admin's typed text intact for the save
			// handler.
			if(!IsPostBack)
			{
				ds=new System.Data.DataSet();
				ds.ReadXml(Server.MapPath("foot_data.xml"));
				// Column 1 holds the statement in stored form, and Unhtmlcode converts it back for
				// editing.
				body.Text = ubb.Unhtmlcode(ds.Tables[0].Rows[0][1].ToString());
				ds.Dispose();				
			}//第一次访问页面
		}

		#region Web 窗体设计器生成的代码
		protected override void OnInit(EventArgs e)
		{
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		/// 设计器支持所需的方法 - 不要使用代码编辑器修改
		/// 此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{    
			this.updates.Click += new System.EventHandler(this.updates_Click);
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion

		private void updates_Click(object sender, System.EventArgs e)
		{
			string data1="";
			// Only categories with state greater than 0 are listed, ordered by typeid and then
			// listid.
			sql="select id,sort,typeid from sorts where state>0 order by typeid,listid";
			Con.Open();
			cmd=new System.Data.SqlClient.SqlCommand(sql, Con);
			dr=cmd.ExecuteReader();
			data1="<TR><TD bgcolor=\"#F5F5F5\">&nbsp;&nbsp;&nbsp;<A class='ToolBarLink' href='index.aspx'>首 页</A>";
			//读取板块信息,并生成板块链接
			int i=1;
			// Links wrap after the counter reaches 12. For example, rows 1 to 11 join the
			// home-link line; row 12 starts a new line, resets i to 1 and then increments it to 2,
			// so rows 12 to 22 form the second line and row 23 starts the third.
			while(dr.Read())
			{

				// typeid 2 sends the link to article.aspx; any other value sends it to
				// softlist.aspx.
				if(Convert.ToInt32(dr[2])!=2)
				{
					if(i%12==0)
					{
						i=1;
						data1+="</td></tr><TR><TD background=\"skin/default/toolbar_bg.gif\">&nbsp;&nbsp;&nbsp;<A class=ToolBarLink href='softlist.aspx?sortid="+dr[0]+"'>"+Server.HtmlEncode(dr[1].ToString())+"</A>";
					}
					else
					{
						data1+="&nbsp;<IMG height=20 src='images/toobar.gif' width=11 align='absMiddle'><A class=ToolBarLink href='softlist.aspx?sortid="+dr[0]+"'>"+Server.HtmlEncode(dr[1].ToString())+"</A>";
					}
				}
				else
				{
					if(i%12==0)
					{
						i=1;
						data1+="</td></tr><TR><TD background=\"skin/default/toolbar_bg.gif\">&nbsp;&nbsp;&nbsp;<A class=ToolBarLink href='article.aspx?typeid="+dr[0]+"'>"+Server.HtmlEncode(dr[1].ToString())+"</A>";
					}
					else
					{
						data1+="&nbsp;<IMG height=20 src='images/toobar.gif' width=11 align='absMiddle'><A class=ToolBarLink href='article.aspx?typeid="+dr[0]+"'>"+Server.HtmlEncode(dr[1].ToString())+"</A>";
					}
				}
				i++;
			}
			Con.Close();

			// A new DataSet is created so that the read below yields foot_data.xml as table 0.
			ds=new System.Data.DataSet();
			//执行修改数据库
			string content = ubb.HTMLEncode(body.Text);
			// Reading and writing the whole file preserves the columns that the other editor pages
			// maintain.
			ds.ReadXml(Server.MapPath("foot_data.xml"));
			ds.Tables[0].Rows[0][1]=content;
			// AcceptChanges commits the change ahead of serialisation.
			ds.AcceptChanges();
			ds.WriteXml(Server.MapPath("foot_data.xml"));
			ds.Dispose();
			//保存数据至xml,修改静态文件

			ds=new System.Data.DataSet();
			ds.ReadXml(Server.MapPath("../basic.xml"));
			// basicencode is applied to the settings row before any of its columns are written
			// into the page.
			ubb.basicencode(ds.Tables[0].Rows[0]);

			System.IO.StreamWriter myFile;
			// The page is written from scratch each time in the server's default ANSI encoding,
			// which needs to match the gb2312 charset in the head.
			myFile=new System.IO.StreamWriter(Server.MapPath("../announce.htm"),false,System.Text.Encoding.Default);
			myFile.WriteLine("<!DOCTYPE HTML PUBLIC \"-//W3C//DTD HTML 4.0 Transitional//EN\">");
			myFile.WriteLine("<html><head><meta http-equiv=\"Content-Type\" content=\"text/html; charset=gb2312\">");
			myFile.WriteLine("<meta name=\"keywords\" content=\"源码\"><meta name=\"description\" content=\"源码下载\">");
			myFile.WriteLine("<LINK href=\"style.css\" type=\"text/css\" rel=\"stylesheet\"><title>关于本站</title></head><body>");
			myFile.WriteLine("<TABLE class='TableBorder' cellSpacing=0 cellPadding=0 width=760 align=center border=0><TR bgColor=#ffffff><TD align=left width=210 height=70 rowSpan=3> <IMG src='upimg/"+ds.Tables[0].Rows[0][4].ToString()+"' width=210 height=64 border=0>");
			myFile.WriteLine("</TD><TD align=center width=463 rowSpan=3><img src='upimg/"+ds.Tables[0].Rows[0][8]+"' border=0 height=70 width=463 align='middle'></TD><TD align=left><A onclick=\"this.style.behavior='url(#default#homepage)';this.sethomepage('"+ds.Tables[0].Rows[0][1].ToString()+"');return false;\" href=\"#\"><IMG src='images/top1.gif' border=0></A>");
			myFile.WriteLine("</TD></TR><TR bgColor=#ffffff><TD align=left><A href=\"javascript:window.external.AddFavorite('"+ds.Tables[0].Rows[0][1].ToString()+"',%20'"+ds.Tables[0].Rows[0][3].ToString()+"')\"><IMG src='images/top2.gif' border=0></A>");
			myFile.WriteLine("</TD></TR><TR bgColor=#ffffff><TD align=left><A href=\"mailto:"+ds.Tables[0].Rows[0][2].ToString()+"\"><IMG src=images/top3.gif border=0></A></TD></TR></TABLE><BR style=\"OVERFLOW: hidden; LINE-HEIGHT: 1px\">");
			// The closing tags on this line finish the row and cell that data1 leaves open.
			myFile.WriteLine("<TABLE width=760 border=0 align=center cellPadding=0 cellSpacing=1 class=\"search\">"+data1+"</TD></TR></TABLE>");
			myFile.WriteLine("<table width=760 border=0 align=center cellpadding=0 cellspacing=1 class='search'><tr> <td align=center bgcolor=#FFFFFF>下载声明</td>");
			// The body shows the saved content after Ubbcode renders it.
			myFile.WriteLine("</tr><tr><td bgcolor=#FFFFFF>"+ubb.Ubbcode(content)+"</td></tr></table><table width=760 border=0 align=center cellpadding=0 cellspacing=0><tr><td height=2 background='images/toolbar_bghead.gif'></td>");
			myFile.WriteLine("</tr><tr><td align=center><a href='about.htm'>关于本站</a> - <a href='announce.htm'>下载声明</a>  - <a href='upload.htm'>发布软件</a> - <a href='AD_about.htm'>广告业务</a><br> Copyright (c) 2005-2008 示例下载站. All Rights Reserved！<br>电话："+ds.Tables[0].Rows[0][7].ToString()+" E-mail："+ds.Tables[0].Rows[0][2].ToString()+" QQ:"+ds.Tables[0].Rows[0][5].ToString()+"<br> "+ds.Tables[0].Rows[0][6].ToString()+"</td></tr></table></body></html>");
			myFile.Close();
			ds.Dispose();
			// An alert confirms the edit and then redirects to default.aspx.
			Response.Write("<script>alert(\"编辑成功!\");window.location.href='default.aspx';</script>");
		}
	}
}
