/*
 * Lets an admin edit the error-page text and regenerates the static ../error.htm from it. On first
 * load the text comes from the fifth column of the first row of foot_data.xml and is decoded for
 * the textbox. On submit, updates_Click builds a toolbar menu from the sorts table and stores the
 * re-encoded text back into foot_data.xml. It then reads site settings from ../basic.xml and
 * overwrites error.htm with header, menu, message and footer. Con, cmd, dr and ds are inherited
 * from Basic_class.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using System.IO;
using System.Text;
namespace gardavo.down_admin
{
	public class edit_error : Basic_class
	{
		protected other ubb=new other();
		protected System.Web.UI.WebControls.TextBox body;
		protected System.Web.UI.WebControls.Button updates;
		protected string sql;
		
		private void Page_Load(object sender, System.EventArgs e)
		{
			if (ubb.check_ip(ubb.getip()))
			{
				Response.Write("<script>alert(\"对不起,你的IP已被锁定\");window.location.href='../error.htm';</script>");
				Response.End();
			}
			else if(!ubb.checkadmin(Session["username"],Session["ispass"]))
			{
				Response.Write("<script>alert(\"请先登陆\");window.location.href='default.aspx';</script>");
				Response.End();
			}
			if (!IsPostBack)
			{
				ds = new DataSet();
				ds.ReadXml(Server.MapPath("foot_data.xml"));
				// The text is stored HTML-encoded, so it is decoded with Unhtmlcode for editing
				// and encoded again with HTMLEncode on save.
				body.Text=ubb.Unhtmlcode(ds.Tables[0].Rows[0][4].ToString());
				ds.Dispose();
			}
			
		}

		#region Web 窗体设计器生成的代码
		protected override void OnInit(EventArgs e)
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
			string menu="";
			StreamWriter sw_error;
			// Only rows with state above 0 become links, grouped by typeid and ordered by listid
			// within each group.
			sql="select id,sort,typeid from sorts where state>0 order by typeid,listid";
			Con.Open();
			cmd=new SqlCommand(sql,Con);
			dr=cmd.ExecuteReader();
			menu="<TR><TD bgcolor=\"#F5F5F5\">&nbsp;&nbsp;&nbsp;<A class='ToolBarLink' href='index.aspx'>首 页</A>";
			// i counts links in the current toolbar row. When i%12 is 0 a new row starts and i
			// resets to 1 before the increment. The first row therefore holds the home link plus
			// 11 categories: the 12th category opens row two at i=12, and each later row holds 11.
			int i=1;
			while (dr.Read())
			{
				// Categories with typeid 2 link to article.aspx?typeid=, all others to
				// softlist.aspx?sortid=. Both pass the sorts id, HTML-encode the name and use the
				// same row-break rule.
				if (Convert.ToInt32(dr[2])!=2)
				{
					if (i%12==0)
					{
						i=1;
						// A link that opens a new row gets indentation instead of the separator
						// image used between links.
						menu=menu+"</td></tr><TR><TD background=\"skin/default/toolbar_bg.gif\">&nbsp;&nbsp;&nbsp;<A class=ToolBarLink href='softlist.aspx?sortid="+(int)dr[0]+"'>"+Server.HtmlEncode(dr[1].ToString())+"</A>";
					}
					else
					{
						menu=menu+"&nbsp;<IMG height=20 src='images/toobar.gif' width=11 align='absMiddle'><A class=ToolBarLink href='softlist.aspx?sortid="+(int)dr[0]+"'>"+Server.HtmlEncode(dr[1].ToString())+"</A>";
					}

				}
				else
				{
					if (i%12==0)
					{
						i=1;
						menu=menu+"</td></tr><TR><TD background=\"skin/default/toolbar_bg.gif\">&nbsp;&nbsp;&nbsp;<A class=ToolBarLink href='article.aspx?typeid="+(int)dr[0]+"'>"+Server.HtmlEncode(dr[1].ToString())+"</A>";
					}
					else
					{
						menu=menu+"&nbsp;<IMG height=20 src='images/toobar.gif' width=11 align='absMiddle'><A class=ToolBarLink href='article.aspx?typeid="+(int)dr[0]+"'>"+Server.HtmlEncode(dr[1].ToString())+"</A>";
					}
				}
				i++;
			}
			Con.Close();
			ds = new DataSet();
			// The text is encoded once and used both for the stored XML and, through Ubbcode, for
			// the generated page body.
			string foot=ubb.HTMLEncode(body.Text);
			ds.ReadXml(Server.MapPath("foot_data.xml"));
			ds.Tables[0].Rows[0][4]=foot;
			ds.AcceptChanges();
			// Writes the DataSet back over the same foot_data.xml it was read from, keeping its
			// other rows and tables.
			ds.WriteXml(Server.MapPath("foot_data.xml"));
			ds.Dispose();
			
			ds = new DataSet();
			
			ds.ReadXml(Server.MapPath("../basic.xml"));
			// basicencode processes the settings row before its columns are embedded in the header
			// and footer below.
			ubb.basicencode(ds.Tables[0].Rows[0]);
			// Passing false truncates error.htm. Encoding.Default is the server's code page, while
			// the meta tag declares gb2312.
			sw_error=new StreamWriter(Server.MapPath("../error.htm"),false,System.Text.Encoding.Default);
			sw_error.WriteLine("<!DOCTYPE HTML PUBLIC \"-//W3C//DTD HTML 4.0 Transitional//EN\">");
			sw_error.WriteLine("<html><head><meta http-equiv=\"Content-Type\" content=\"text/html; charset=gb2312\">");
			sw_error.WriteLine("<meta name=\"keywords\" content=\"源码\"><meta name=\"description\" content=\"源码下载\">");
			sw_error.WriteLine("<LINK href=\"style.css\" type=\"text/css\" rel=\"stylesheet\"><title>关于本站</title></head><body>");
			sw_error.WriteLine("<TABLE class='TableBorder' cellSpacing=0 cellPadding=0 width=760 align=center border=0><TR bgColor=#ffffff><TD align=left width=210 height=70 rowSpan=3> <IMG src='upimg/"+ds.Tables[0].Rows[0][4].ToString()+"' width=210 height=64 border=0>");
			// basic.xml column 1 feeds both sethomepage and AddFavorite, and column 3 is the
			// favorites title. Columns 4 and 8 are image file names under upimg.
			sw_error.WriteLine("</TD><TD align=center width=463 rowSpan=3><img src='upimg/"+ds.Tables[0].Rows[0][8]+"' border=0 height=70 width=463 align='middle'></TD><TD align=left><A onclick=\"this.style.behavior='url(#default#homepage)';this.sethomepage('"+ds.Tables[0].Rows[0][1].ToString()+"');return false;\" href=\"#\"><IMG src='images/top1.gif' border=0></A>");
			sw_error.WriteLine("</TD></TR><TR bgColor=#ffffff><TD align=left><A href=\"javascript:window.external.AddFavorite('"+ds.Tables[0].Rows[0][1].ToString()+"',%20'"+ds.Tables[0].Rows[0][3].ToString()+"')\"><IMG src='images/top2.gif' border=0></A>");
			sw_error.WriteLine("</TD></TR><TR bgColor=#ffffff><TD align=left><A href=\"mailto:"+ds.Tables[0].Rows[0][2].ToString()+"\"><IMG src=images/top3.gif border=0></A></TD></TR></TABLE><BR style=\"OVERFLOW: hidden; LINE-HEIGHT: 1px\">");
			// The loop leaves the last menu row open, so the closing </TD></TR> here ends it.
			sw_error.WriteLine("<TABLE width=760 border=0 align=center cellPadding=0 cellSpacing=1 class=\"search\">"+menu+"</TD></TR></TABLE>");
			sw_error.WriteLine("<table width=760 border=0 align=center cellpadding=0 cellspacing=1 class='search'><tr> <td align=center bgcolor=#FFFFFF height=20>错误信息</td>");
			sw_error.WriteLine("</tr><tr><td bgcolor=#FFFFFF>"+ubb.Ubbcode(foot)+"</td></tr></table><table width=760 border=0 align=center cellpadding=0 cellspacing=0><tr><td height=2 background='images/toolbar_bghead.gif'></td>");
			// The footer takes columns 7, 2, 5 and 6 of the settings row; column 2 is the same
			// value used in the mailto link.
			sw_error.WriteLine("</tr><tr><td align=center><a href='about.htm'>关于本站</a> - <a href='announce.htm'>下载声明</a>  - <a href='upload.htm'>发布软件</a> - <a href='AD_about.htm'>广告业务</a><br> Copyright (c) 2005-2008 示例下载站. All Rights Reserved！<br>电话："+ds.Tables[0].Rows[0][7].ToString()+" E-mail："+ds.Tables[0].Rows[0][2].ToString()+" QQ:"+ds.Tables[0].Rows[0][5].ToString()+"<br> "+ds.Tables[0].Rows[0][6].ToString()+"</td></tr></table></body></html>");
			sw_error.Close();
			ds.Dispose();
			// The success alert is sent only after both files have been written.
			Response.Write("<script>alert(\"编辑成功!\");window.location.href='default.aspx';</script>");;
		}	
	}
}
