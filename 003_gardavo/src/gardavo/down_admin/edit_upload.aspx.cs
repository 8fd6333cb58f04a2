/*
 * Lets an admin edit the upload instructions text stored in foot_data.xml and regenerates the
 * static ../upload.htm page from it. Page_Load applies the same check_ip and checkadmin gate as
 * the other admin pages. On the first request only, it shows the stored text after passing it
 * through Unhtmlcode. updates_Click builds a navigation bar from the sorts table and saves the
 * text through HTMLEncode. It then reads site values from basic.xml and writes the whole HTML
 * page, with the text passed through Ubbcode.
 */
using System;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using System.Data.SqlClient;
using System.IO;

namespace gardavo.down_admin
{
	/// <summary>
	/// edit_upload 的摘要说明。
	/// </summary>
	public class edit_upload : Basic_class
	{
		protected System.Web.UI.WebControls.TextBox body;
		protected System.Web.UI.WebControls.Button updates;
		protected other ubb=new other();
		protected string sql;	

		private void Page_Load(object sender, System.EventArgs e)
		{
			if (ubb.check_ip(ubb.getip()))
			{
				Response.Write("<script>alert(\"对不起,你的IP已被锁定\");window.location.href=\'../error.htm\';</script>");
				Response.End();
			}
			else
			{
				if (!ubb.checkadmin(Session["username"],Session["ispass"]))
				{
					Response.Write("<script>alert(\"请先登陆\");window.location.href=\'default.aspx\';</script>");
					Response.End();
				}
			}
			if (!IsPostBack)
			{
				//读取上传说明内容
				ds=new DataSet();
				// MapPath resolves foot_data.xml against this page's folder. The text is column 2
				// of the first row of the first table, so the file must hold that row and column.
				ds.ReadXml(Server.MapPath("foot_data.xml"));
				
				body.Text=ubb.Unhtmlcode(ds.Tables[0].Rows[0][2].ToString());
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
		//定义上传说明页的更新
		private void updates_Click(object sender, System.EventArgs e)
		{
			//生成导航
			string banner="";
			// Only sorts with state above 0 appear, ordered by typeid and then listid; the bar
			// opens with a home link.
			sql="select id,sort,typeid from sorts where state>0 order by typeid,listid";
			Con.Open();
			cmd=new System.Data.SqlClient.SqlCommand(sql,Con);
			dr=cmd.ExecuteReader();
			banner="<TR><TD bgcolor=\"#F5F5F5\">&nbsp;&nbsp;&nbsp;<A class='ToolBarLink' href='index.aspx'>首 页</A>";
			// ii counts links on the current bar row. The first row holds the home link plus 11
			// sorts. When ii reaches 12, a new row starts, ii resets to 1 and then becomes 2, so
			// each later row holds 11 links.
			int ii=1;
			while (dr.Read())
			{
				// Rows with typeid 2 link to article.aspx?typeid=, the others to
				// softlist.aspx?sortid=; both use the row id and show the HTML-encoded name.
				if (Convert.ToInt32(dr[2])!=2)
				{
					if (ii%12==0)
					{
						ii=1;
						banner=banner + "</td></tr>" + "<TR><TD background=\"skin/default/toolbar_bg.gif\">&nbsp;&nbsp;&nbsp;<A class=ToolBarLink href='softlist.aspx?sortid="+ dr[0]+"'>"+Server.HtmlEncode(dr[1].ToString())+"</A>";
					}	
					else
					{
						banner= banner+"&nbsp;<IMG height=20 src='images/toobar.gif' width=11 align='absMiddle'><A class=ToolBarLink href='softlist.aspx?sortid="+ dr[0]+"'>"+Server.HtmlEncode(dr[1].ToString())+"</A>";
					}	
				}
				else
				{
					if (ii%12==0)
					{
						ii=1;
						banner=banner + "</td></tr>" + "<TR><TD background=\"skin/default/toolbar_bg.gif\">&nbsp;&nbsp;&nbsp;<A class=ToolBarLink href='article.aspx?typeid="+ dr[0]+"'>"+Server.HtmlEncode(dr[1].ToString())+"</A>";
					}	
					else
					{
						banner= banner+"&nbsp;<IMG height=20 src='images/toobar.gif' width=11 align='absMiddle'><A class=ToolBarLink href='article.aspx?typeid="+ dr[0]+"'>"+Server.HtmlEncode(dr[1].ToString())+"</A>";
					}	
				}				
				ii=ii+1;
			}		
			Con.Close();
			//保存上传说明内容
			ds=new DataSet();
			// The same encoded string is stored in the XML file and later passed to Ubbcode for
			// the generated page.
			string Body1=ubb.HTMLEncode(body.Text);
			ds.ReadXml(Server.MapPath("foot_data.xml"));
		    ds.Tables[0].Rows[0][2]=Body1;
			ds.AcceptChanges();
			ds.WriteXml(Server.MapPath("foot_data.xml"));
			ds.Dispose();
			//读取网站基本内容更新上传说明页
			ds=new DataSet();
			ds.ReadXml(Server.MapPath("../basic.xml"));
			// basicencode gets row 0 before its columns are written into the page.
			ubb.basicencode(ds.Tables[0].Rows[0]);
			
			// upload.htm is overwritten, not appended, in the system default encoding. Columns of
			// basic.xml's first row are used by index: 4 and 8 are image names under upimg, 1 is
			// the URL for the home-page and favorite links, 3 is the favorite title, 2 is the mail
			// address, and 7, 5 and 6 are footer values.
			StreamWriter sw = new StreamWriter(Server.MapPath("../upload.htm"), false, System.Text.Encoding.Default);
			sw.WriteLine("<!DOCTYPE HTML PUBLIC \"-//W3C//DTD HTML 4.0 Transitional//EN\">");
			sw.WriteLine("<html><head><meta http-equiv=\"Content-Type\" content=\"text/html; charset=gb2312\">");
			sw.WriteLine("<meta name=\"keywords\" content=\"源码\"><meta name=\"description\" content=\"源码下载\">");
			sw.WriteLine("<LINK href=\"style.css\" type=\"text/css\" rel=\"stylesheet\"><title>关于本站</title></head><body>");
			sw.WriteLine("<TABLE class='TableBorder' cellSpacing=0 cellPadding=0 width=760 align=center border=0><TR bgColor=#ffffff><TD align=left width=210 height=70 rowSpan=3> <IMG src='upimg/"+ds.Tables[0].Rows[0][4].ToString()+"' width=210 height=64 border=0>");
			sw.WriteLine("</TD><TD align=center width=463 rowSpan=3><img src='upimg/"+ds.Tables[0].Rows[0][8]+"' border=0 height=70 width=463 align='middle'></TD><TD align=left><A onclick=\"this.style.behavior='url(#default#homepage)';this.sethomepage('"+ds.Tables[0].Rows[0][1].ToString()+"');return false;\" href=\"#\"><IMG src='images/top1.gif' border=0></A>");
			sw.WriteLine("</TD></TR><TR bgColor=#ffffff><TD align=left><A href=\"javascript:window.external.AddFavorite('"+ds.Tables[0].Rows[0][1].ToString()+"',%20'"+ds.Tables[0].Rows[0][3].ToString()+"')\"><IMG src='images/top2.gif' border=0></A>");
			sw.WriteLine("</TD></TR><TR bgColor=#ffffff><TD align=left><A href=\"mailto:"+ds.Tables[0].Rows[0][2].ToString()+"\"><IMG src=images/top3.gif border=0></A></TD></TR></TABLE><BR style=\"OVERFLOW: hidden; LINE-HEIGHT: 1px\">");
			// banner always ends inside an open cell, so the </TD></TR> here closes it.
			sw.WriteLine("<TABLE width=760 border=0 align=center cellPadding=0 cellSpacing=1 class=\"search\">"+banner+"</TD></TR></TABLE>");
			sw.WriteLine("<table width=760 border=0 align=center cellpadding=0 cellspacing=1 class='search'><tr> <td align=center bgcolor=#FFFFFF>上传说明</td>");
			sw.WriteLine("</tr><tr><td bgcolor=#FFFFFF>"+ubb.Ubbcode(Body1)+"</td></tr></table><table width=760 border=0 align=center cellpadding=0 cellspacing=0><tr><td height=2 background='images/toolbar_bghead.gif'></td>");
			sw.WriteLine("</tr><tr><td align=center><a href='about.htm'>关于本站</a> - <a href='announce.htm'>下载声明</a>  - <a href='upload.htm'>发布软件</a> - <a href='AD_about.htm'>广告业务</a><br> Copyright (c) 2005-2008 示例站点. All Rights Reserved！<br>电话："+ds.Tables[0].Rows[0][7].ToString()+" E-mail："+ds.Tables[0].Rows[0][2].ToString()+" QQ:"+ds.Tables[0].Rows[0][5].ToString()+"<br> "+ds.Tables[0].Rows[0][6].ToString()+"</td></tr></table></body></html>");
			sw.Close();
			ds.Dispose();
			Response.Write("<script>alert(\"编辑成功!\");window.location.href='default.aspx';</script>");
		}
	}
}
