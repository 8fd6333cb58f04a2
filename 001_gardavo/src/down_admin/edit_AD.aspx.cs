/*
 * Lets a logged-in administrator edit the advertising text and republish it as the static page
 * AD_about.htm one folder up. Page_Load turns away blocked addresses and sessions that fail
 * ubb.checkadmin. On the first request it fills the text box from column 3 of the first row of
 * foot_data.xml. A click on updates runs updates_Click, which builds the category toolbar from the
 * sorts table, saves the encoded text back to foot_data.xml, and writes the full HTML page from
 * the settings in ../basic.xml plus the toolbar and the text. The shared ds field is read,
 * disposed and replaced along this path.
 */
#region Using directives

using System;
using System.IO;
using System.Text;
using System.Data;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.OleDb;

#endregion

namespace gardavo.down_admin
{
	public class Edit_AD : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.TextBox body;
		protected System.Web.UI.WebControls.Button updates;
		/// <summary>
		/// Opens a Jet database file named by the SqlConn app setting, resolved from the parent
		/// folder of this page; it is built when the page object is constructed, so a current
		/// HttpContext must exist.
		/// </summary>
		protected OleDbConnection Con = new OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + System.Web.HttpContext.Current.Server.MapPath("../" + ConfigurationSettings.AppSettings["SqlConn"]));
		protected OleDbCommand cmd;
		protected OleDbDataReader dr;
		protected string sql;
		/// <summary>
		/// Shared by Page_Load and updates_Click; on a postback Page_Load leaves it empty, so
		/// updates_Click can read foot_data.xml into it without duplicating tables.
		/// </summary>
		protected DataSet ds = new DataSet();
		protected other ubb = new other();

		private void Page_Load(object sender, System.EventArgs e)
		{
			// A true result from check_ip for the caller's address blocks the request with an
			// alert and a redirect to ../error.htm.
			if(ubb.check_ip(ubb.getip()))
			{
				Response.Write("<script>alert(\"对不起,你的IP已被锁定\");window.location.href='../error.htm';</script>"); 
				// Response.End stops the request here, so neither the login check nor the text
				// loading runs for a blocked address.
				Response.End();
			}
			else
			{
				// The session's username and ispass values decide whether the admin may go on;
				// otherwise the browser is sent to the login page default.aspx.
				if(!ubb.checkadmin(Session["username"],Session["ispass"]))
				{
					Response.Write("<script>alert(\"请先登陆\");window.location.href='default.aspx';</script>");
					Response.End();
				}
			}
			// Fill the editor only on the first request; on a postback the text box keeps what the
			// admin typed, which updates_Click then saves.
			if(!IsPostBack)
			{
				ds.ReadXml(Server.MapPath("foot_data.xml"));
				// Column 3 of the first row holds the advertising text; it is passed through
				// Unhtmlcode before being shown for editing.
				this.body.Text = ubb.Unhtmlcode(ds.Tables[0].Rows[0][3].ToString());
				ds.Dispose(); 
			}
		}

		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.updates.Click += new System.EventHandler(this.updates_Click);
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion

		private void updates_Click(object sender, System.EventArgs e)
		{
			string temp="";
			// Only categories with state above 0 are listed, grouped by typeid then listid; the
			// column order id, sort, typeid matches the dr[0], dr[1], dr[2] reads below.
			sql="select id,sort,typeid from sorts where state>0 order by typeid,listid";
			Con.Open();
			cmd = new OleDbCommand(sql, Con);
			dr = cmd.ExecuteReader();
			temp = "<TR><TD bgcolor=\"#F5F5F5\">&nbsp;&nbsp;&nbsp;<A class='ToolBarLink' href='index.aspx'>首 页</A>";
			// i counts links on the current toolbar row. Rows 1 to 11 join the first line after
			// the home link. At row 12, i reaches 12, so a new table row starts and i is reset to
			// 1. The loop's i++ then makes it 2, so the next break again comes 11 links later.
			int i=1;
			for(;dr.Read();i++)
			{
				// Rows with typeid 2 link to article.aspx by typeid, all others to softlist.aspx
				// by sortid; dr[0] is unboxed straight to int, so the id column must come back as
				// a 32-bit integer.
				if(Convert.ToInt32(dr[2])!=2)
				{
					if(i%12 == 0)
					{
						i=1;
						temp = temp + "</td></tr><TR><TD background=\"skin/default/toolbar_bg.gif\">&nbsp;&nbsp;&nbsp;<A class=ToolBarLink href='softlist.aspx?sortid="+(int)dr[0]+"'>"+Server.HtmlEncode(dr[1].ToString())+"</A>"; 
					}
					else
					{
						temp = temp + "&nbsp;<IMG height=20 src='images/toobar.gif' width=11 align='absMiddle'><A class=ToolBarLink href='softlist.aspx?sortid="+(int)dr[0]+"'>"+Server.HtmlEncode(dr[1].ToString())+"</A>";
					} 
				}
				else
				{
					if(i%12 == 0)
					{
						i=1;
						temp = temp + "</td></tr><TR><TD background=\"skin/default/toolbar_bg.gif\">&nbsp;&nbsp;&nbsp;<A class=ToolBarLink href='article.aspx?typeid="+(int)dr[0]+"'>"+Server.HtmlEncode(dr[1].ToString())+"</A>"; 
					}
					else
					{
						temp = temp + "&nbsp;<IMG height=20 src='images/toobar.gif' width=11 align='absMiddle'><A class=ToolBarLink href='article.aspx?typeid="+(int)dr[0]+"'>"+Server.HtmlEncode(dr[1].ToString())+"</A>";
					} 
				} 
			}
			// The connection is closed once the toolbar string is built; the remaining steps only
			// touch XML and HTML files.
			Con.Close();
			string body ;
			System.IO.StreamWriter file;

			body = this.body.Text;
			// This encoded text is both what foot_data.xml stores and what Ubbcode turns into the
			// published HTML.
			body = ubb.HTMLEncode(body);

			ds.ReadXml(Server.MapPath("foot_data.xml"));
			// Writes into the same cell Page_Load reads, column 3 of the first row, then rewrites
			// the whole file.
			ds.Tables[0].Rows[0][3]=body;
			ds.AcceptChanges();
			ds.WriteXml(Server.MapPath("foot_data.xml"));
			ds.Dispose(); 

			// A fresh DataSet is needed because the old one already holds foot_data.xml's table;
			// reading basic.xml into it would leave Tables[0] pointing at the footer data.
			ds = new DataSet();
			ds.ReadXml(Server.MapPath("../basic.xml"));
			// The settings row goes through basicencode before its columns are pasted into the
			// page.
			ubb.basicencode(ds.Tables[0].Rows[0]);
			// false overwrites any existing file; bytes use the server's default ANSI code page
			// while the page declares gb2312, so the two must agree for the Chinese text to
			// display.
			file = new System.IO.StreamWriter(Server.MapPath("../AD_about.htm"),false,System.Text.Encoding.Default);
			file.WriteLine("<!DOCTYPE HTML PUBLIC \"-//W3C//DTD HTML 4.0 Transitional//EN\">");
			file.WriteLine("<html><head><meta http-equiv=\"Content-Type\" content=\"text/html; charset=gb2312\">"); 
			file.WriteLine("<meta name=\"keywords\" content=\"源码\"><meta name=\"description\" content=\"源码下载\">");
			file.WriteLine("<LINK href=\"style.css\" type=\"text/css\" rel=\"stylesheet\"><title>关于本站</title></head><body>");
			// Columns 4 and 8 name the two header images under upimg, column 1 feeds the
			// set-home-page and add-to-favorites scripts, column 3 the favorite's title and column
			// 2 the mailto link.
			file.WriteLine("<TABLE class='TableBorder' cellSpacing=0 cellPadding=0 width=760 align=center border=0><TR bgColor=#ffffff>"+
				"<TD align=left width=210 height=70 rowSpan=3> <IMG src='upimg/"+ds.Tables[0].Rows[0][4].ToString()+"' width=210 height=64 border=0>"+
				"</TD><TD align=center width=463 rowSpan=3><img src='upimg/"+ds.Tables[0].Rows[0][8]+"' border=0 height=70 width=463 align='middle'></TD>"+
				"<TD align=left><A onclick=\"this.style.behavior='url(#default#homepage)';this.sethomepage('"+ds.Tables[0].Rows[0][1].ToString()+"');return false;\" href=\"#\"><IMG src='images/top1.gif' border=0></A>"+
				"</TD></TR><TR bgColor=#ffffff><TD align=left><A href=\"javascript:window.external.AddFavorite('"+ds.Tables[0].Rows[0][1].ToString()+"',%20'"+ds.Tables[0].Rows[0][3].ToString()+"')\"><IMG src='images/top2.gif' border=0></A>"+
				"</TD></TR><TR bgColor=#ffffff><TD align=left><A href=\"mailto:"+ds.Tables[0].Rows[0][2].ToString()+"\"><IMG src=images/top3.gif border=0></A></TD></TR></TABLE><BR style=\"OVERFLOW: hidden; LINE-HEIGHT: 1px\">");
			
			// The toolbar string opens with <TR><TD> and its last cell and row are closed here.
			file.WriteLine("<TABLE width=760 border=0 align=center cellPadding=0 cellSpacing=1 class=\"search\">" + temp + "</TD></TR></TABLE>");	
			file.WriteLine("<table width=760 border=0 align=center cellpadding=0 cellspacing=1 class='search'><tr> <td align=center bgcolor=#FFFFFF>广告业务</td>");
			file.WriteLine("</tr><tr><td bgcolor=#FFFFFF>"+ubb.Ubbcode(body)+"</td></tr></table><table width=760 border=0 align=center cellpadding=0 cellspacing=0><tr><td height=2 background='images/toolbar_bghead.gif'></td>");
			// Footer: column 7 follows the phone label, column 2 the E-mail label, column 5 the QQ
			// label, and column 6 fills the last line.
			file.WriteLine("</tr><tr><td align=center>"+
				"<a href='about.htm'>关于本站</a> - <a href='announce.htm'>下载声明</a>"+
				"  - <a href='upload.htm'>发布软件</a> - <a href='AD_about.htm'>广告业务</a><br> "+
				"Copyright (c) 2005-2008 示例软件站. All Rights Reserved！<br>电话："+ds.Tables[0].Rows[0][7].ToString()+
				" "+
				"E-mail："+ds.Tables[0].Rows[0][2].ToString()+
				" QQ:"+ds.Tables[0].Rows[0][5].ToString()+"<br> "+ds.Tables[0].Rows[0][6].ToString()+
				"</td></tr></table></body></html>");	
			file.Close();
			ds.Dispose(); 
			// Confirms and returns to default.aspx after foot_data.xml and AD_about.htm are both
			// written.
			Response.Write("<script>alert(\"编辑成功!\");window.location.href='default.aspx';</script>");
		}
	}
}
