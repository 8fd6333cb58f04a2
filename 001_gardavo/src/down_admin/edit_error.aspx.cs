/*
 * Edits the message shown on the site's static error page. The first request loads the stored text
 * from column 4 of the first row of foot_data.xml's first table. Saving builds the toolbar menu
 * from the sorts table and writes the encoded text back into foot_data.xml. It then overwrites
 * ../error.htm with a header from basic.xml, the menu, the message and a footer. This page's own
 * access checks send locked addresses to that same error.htm.
 */
using System;
using System.Data;
using System.Web;
using System.IO;
using System.Text;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.OleDb;

namespace gardavo.down_admin
{
	public class edit_error : System.Web.UI.Page
	{
		protected System.Data.OleDb.OleDbConnection Con=new OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;Data Source="+HttpContext.Current.Server.MapPath("../"+System.Configuration.ConfigurationSettings.AppSettings["SqlConn"]));
		protected System.Data.DataSet ds=new DataSet();
		protected other ubb=new other();
		protected System.Web.UI.WebControls.TextBox body;
		protected System.Web.UI.WebControls.Button updates;
		protected System.Data.OleDb.OleDbCommand cmd;
		protected System.Data.OleDb.OleDbDataReader dr;
		protected string sql;

		private void Page_Load(object sender, System.EventArgs e)
		{
			if(ubb.check_ip(ubb.getip()))
			{
				Response.Write("<script>alert(\"对不起,你的IP已被锁定\");window.location.href='../error.htm';</script>");
				Response.End();
			}
			else if(!ubb.checkadmin(Session["username"],Session["ispass"]))
			{
				Response.Write("<script>alert(\"请先登陆\");window.location.href='default.aspx';</script>");
				Response.End();
			}

			if(!Page.IsPostBack)
			{
				ds.ReadXml(Server.MapPath("foot_data.xml"));
				body.Text=ubb.Unhtmlcode(ds.Tables[0].Rows[0][4].ToString());
				ds.Dispose();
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
			this.updates.Click += new System.EventHandler(this.updates_Click);
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion

		private void updates_Click(object sender, System.EventArgs e)
		{
			string strmenu="";
			// Only categories with state above zero appear, grouped by typeid and then ordered by
			// listid.
			sql="select id,sort,typeid from sorts where state>0 order by typeid,listid";
			Con.Open();
			cmd=new OleDbCommand(sql,Con);
			dr=cmd.ExecuteReader();

			strmenu="<TR><TD bgcolor=\"#F5F5F5\">&nbsp;&nbsp;&nbsp;<A class='ToolBarLink' href='index.aspx'>首 页</A>";
			// i counts links on the current toolbar line; when it reaches 12 a new table row
			// starts and i is reset to 1, then the loop increments it. Traced: rows 1 to 11 join
			// the first line after the home link, row 12 opens the second line, and rows 13 to 22
			// (i from 2 to 11) follow it, so each later line also holds 11 links.
			for(int i=1;dr.Read();i++)
				if(System.Convert.ToInt32(dr[2])!=2)
				   {if(i%12==0){i=1;strmenu=strmenu+"</td></tr><TR><TD background=\"skin/default/toolbar_bg.gif\">&nbsp;&nbsp;&nbsp;<A class=ToolBarLink href='softlist.aspx?sortid="+dr[0]+"'>"+Server.HtmlEncode(dr[1].ToString())+"</A>";}
						 else strmenu=strmenu+"&nbsp;<IMG height=20 src='images/toobar.gif' width=11 align='absMiddle'><A class=ToolBarLink href='softlist.aspx?sortid="+dr[0]+"'>"+Server.HtmlEncode(dr[1].ToString())+"</A>";
				}
				else
				{
				if(i%12==0){i=1;strmenu=strmenu+"</td></tr><TR><TD background=\"skin/default/toolbar_bg.gif\">&nbsp;&nbsp;&nbsp;<A class=ToolBarLink href='article.aspx?typeid="+dr[0]+"'>"+Server.HtmlEncode(dr[1].ToString())+"</A>";}
					else strmenu=strmenu+"&nbsp;<IMG height=20 src='images/toobar.gif' width=11 align='absMiddle'><A class=ToolBarLink href='article.aspx?typeid="+dr[0]+"'>"+Server.HtmlEncode(dr[1].ToString())+"</A>";}

			Con.Close();

			// The message is stored encoded, and this same encoded text goes through Ubbcode when
			// error.htm is written.
			string basecontent=ubb.HTMLEncode(body.Text);
			ds.ReadXml(Server.MapPath("foot_data.xml"));
			ds.Tables[0].Rows[0][4]=basecontent;
			ds.AcceptChanges();
			ds.WriteXml(Server.MapPath("foot_data.xml"));
			ds.Dispose();

			// Dispose does not empty a DataSet, so reading basic.xml into the old set would mix
			// its tables with foot_data.xml's; a new set makes Tables[0] the basic.xml table.
			ds=new DataSet();
			ds.ReadXml(Server.MapPath("../basic.xml"));
			ubb.basicencode(ds.Tables[0].Rows[0]);

			// false overwrites any existing file; the text is written in the server's default ANSI
			// code page.
			StreamWriter ER=new StreamWriter(Server.MapPath("../error.htm"),false,Encoding.Default);
			ER.WriteLine("<!DOCTYPE HTML PUBLIC \"-//W3C//DTD HTML 4.0 Transitional//EN\">");
			ER.WriteLine("<html><head><meta http-equiv=\"Content-Type\" content=\"text/html; charset=gb2312\">");				
			ER.WriteLine("<meta name=\"keywords\" content=\"源码\"><meta name=\"description\" content=\"源码下载\">");
			ER.WriteLine("<LINK href=\"style.css\" type=\"text/css\" rel=\"stylesheet\"><title>关于本站</title></head><body>");
			// basic.xml columns are used by position: 4 and 8 are image names under upimg, 1 is
			// the address for the home-page and favourites links, 3 is the favourites title, 2 is
			// the e-mail, and 7, 5 and 6 fill the footer.
			ER.WriteLine("<TABLE class='TableBorder' cellSpacing=0 cellPadding=0 width=760 align=center border=0><TR bgColor=#ffffff><TD align=left width=210 height=70 rowSpan=3> <IMG src='upimg/"+ds.Tables[0].Rows[0][4].ToString()+"' width=210 height=64 border=0>");
            ER.WriteLine("</TD><TD align=center width=463 rowSpan=3><img src='upimg/"+ds.Tables[0].Rows[0][8]+"' border=0 height=70 width=463 align='middle'></TD><TD align=left><A onclick=\"this.style.behavior='url(#default#homepage)';this.sethomepage('"+ds.Tables[0].Rows[0][1].ToString()+"');return false;\" href=\"#\"><IMG src='images/top1.gif' border=0></A>");
            ER.WriteLine("</TD></TR><TR bgColor=#ffffff><TD align=left><A href=\"javascript:window.external.AddFavorite('"+ds.Tables[0].Rows[0][1].ToString()+"',%20'"+ds.Tables[0].Rows[0][3].ToString()+"')\"><IMG src='images/top2.gif' border=0></A>");
			ER.WriteLine("</TD></TR><TR bgColor=#ffffff><TD align=left><A href=\"mailto:"+ds.Tables[0].Rows[0][2].ToString()+"\"><IMG src=images/top3.gif border=0></A></TD></TR></TABLE><BR style=\"OVERFLOW: hidden; LINE-HEIGHT: 1px\">");
			ER.WriteLine("<TABLE width=760 border=0 align=center cellPadding=0 cellSpacing=1 class=\"search\">"+strmenu+"</TD></TR></TABLE>");
			ER.WriteLine("<table width=760 border=0 align=center cellpadding=0 cellspacing=1 class='search'><tr> <td align=center bgcolor=#FFFFFF height=20>错误信息</td>");
			ER.WriteLine("</tr><tr><td bgcolor=#FFFFFF>"+ubb.Ubbcode(basecontent)+"</td></tr></table><table width=760 border=0 align=center cellpadding=0 cellspacing=0><tr><td height=2 background='images/toolbar_bghead.gif'></td>");
			ER.WriteLine("</tr><tr><td align=center><a href='about.htm'>关于本站</a> - <a href='announce.htm'>下载声明</a>  - <a href='upload.htm'>发布软件</a> - <a href='AD_about.htm'>广告业务</a><br> Copyright (c) 2005-2008 melvotra. All Rights Reserved！<br>电话："+ds.Tables[0].Rows[0][7].ToString()+" E-mail："+ds.Tables[0].Rows[0][2].ToString()+" QQ:"+ds.Tables[0].Rows[0][5].ToString()+"<br> "+ds.Tables[0].Rows[0][6].ToString()+"</td></tr></table></body></html>");            
			ER.Close();
			ds.Dispose();

			// Reached only if the database read, both XML steps and the file write succeed, since
			// none of them is wrapped in a try.
			Response.Write("<script>alert(\"编辑成功!\");window.location.href='default.aspx';</script>");
		}
	}
}
