/*
 * Lets an admin edit site settings kept in the first row of basic.xml, upload logo and banner
 * images, and regenerate the foot.ascx and two top.ascx user controls from those settings and the
 * sorts table. Page_Load applies the same IP and session gate as the other admin pages, then on
 * first load copies the row's columns into text boxes by index; up_basic_Click writes them back
 * using the same index map. up_logo_Click and loadbanner_Click set the upload button's text and
 * show the upload panel; upload_Click later reads that text to decide whether the saved file name
 * goes into LOGO or BANNER.
 */
namespace gardavo.down_admin {
	using System;
	using System.Configuration;
	using System.Data;
	using System.Data.OleDb;

	using System.Web;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;

	public class admin_basic : System.Web.UI.Page {
		protected System.Web.UI.WebControls.LinkButton up_logo;
		protected System.Web.UI.WebControls.TextBox webname;
		protected System.Web.UI.WebControls.RequiredFieldValidator checkname;
		protected System.Web.UI.WebControls.ValidationSummary show_error;
		protected System.Web.UI.WebControls.TextBox email;
		protected System.Web.UI.WebControls.TextBox thisname;
		protected System.Web.UI.WebControls.TextBox LOGO;
		protected System.Web.UI.WebControls.TextBox affiche;
		protected System.Web.UI.HtmlControls.HtmlInputFile upfile;
		protected System.Web.UI.WebControls.Button up_basic;
		protected System.Web.UI.WebControls.Button upload;
		protected System.Web.UI.WebControls.Panel up_file;
		protected System.Web.UI.WebControls.TextBox QQ;
		protected System.Web.UI.WebControls.TextBox tel;
		protected System.Web.UI.WebControls.TextBox wel_word;
		protected System.Data.OleDb.OleDbCommand addCommand;
		protected System.Data.OleDb.OleDbDataReader dr;
		/// <summary>
		/// Same Jet connection as the other admin pages; used only while rebuilding the navigation
		/// bar in up_basic_Click.
		/// </summary>
		protected System.Data.OleDb.OleDbConnection Con = new OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;Data Source="+HttpContext.Current.Server.MapPath("../"+ConfigurationSettings.AppSettings["SqlConn"]));
		protected System.Data.DataSet ds = new DataSet();
		/// <summary>
		/// ubb and ubbid are separate instances: ubbid serves the IP and session checks, ubb the
		/// basicencode call.
		/// </summary>
		protected other ubb =new other();
		protected other ubbid = new other();
		protected System.Web.UI.WebControls.LinkButton loadbanner;
		protected System.Web.UI.WebControls.TextBox BANNER;
		protected string sql;

		private void Page_Load(object sender, System.EventArgs e)
		{
            if (ubbid.check_ip(ubbid.getip())) {
				Response.Write ("<script>alert(\"对不起,你的IP已被锁定\");window.location.href='../error.htm';</script>"); 
				Response.End ();
			}
			else {
				if(!ubbid.checkadmin(Session["username"],Session["ispass"])){
					Response.Write ("<script>alert(\"请先登陆\");window.location.href='default.aspx';</script>"); 
					Response.End ();
				}
			}
			// 在此处放置用户代码以初始化页面
			if (!IsPostBack) {
				// Column map used everywhere in this class: 0 affiche, 1 webname, 2 email, 3
				// thisname, 4 LOGO, 5 QQ, 6 wel_word, 7 tel, 8 BANNER.
				ds.ReadXml (Server.MapPath("../basic.xml"));
				webname.Text=ds.Tables[0].Rows[0][1].ToString();
				email.Text=ds.Tables[0].Rows[0][2].ToString();
				thisname.Text=ds.Tables[0].Rows[0][3].ToString();
				LOGO.Text=ds.Tables[0].Rows[0][4].ToString();
				affiche.Text=ds.Tables[0].Rows[0][0].ToString();
				QQ.Text=ds.Tables[0].Rows[0][5].ToString();
				tel.Text=ds.Tables[0].Rows[0][7].ToString();
				wel_word.Text=ds.Tables[0].Rows[0][6].ToString();
				BANNER.Text=ds.Tables[0].Rows[0][8].ToString();
				ds.Dispose ();
			}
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
		private void InitializeComponent() {    
            this.up_logo.Click += new System.EventHandler(this.up_logo_Click);
            this.upload.Click += new System.EventHandler(this.upload_Click);
            this.loadbanner.Click += new System.EventHandler(this.loadbanner_Click);
            this.up_basic.Click += new System.EventHandler(this.up_basic_Click);
            this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion

		private void upload_Click(object sender, System.EventArgs e) {
			// A file is accepted only when its posted content type contains "image" and its
			// lowercased extension passes isImageExtension; it is saved under upimg with its own
			// name, replacing any file of that name.
			string fileContentType=upfile.PostedFile.ContentType.ToString().ToLower();
			string fileName=System.IO.Path.GetFileName(upfile.Value) ;
			if(fileContentType.IndexOf("image")>=0 && isImageExtension(System.IO.Path.GetExtension(fileName).ToLower())) {
				string fileSaveName=Server.MapPath("../upimg")+"\\"+fileName;
				upfile.PostedFile.SaveAs (fileSaveName);
				// Only the text box changes here; basic.xml is updated when up_basic_Click runs.
				if (upload.Text=="上传LOGO") {
					LOGO.Text=fileName;
				} else {
					BANNER.Text=fileName;
				}
				up_file.Visible =false;
			}else {
				// The panel stays visible after a rejected file so another can be chosen.
				up_file.Visible=true;
				Response.Write ("<script>alert(\"上传的并非图片\")</script>");
			}
		}

		/// <summary>
		/// Matching is exact, so callers must lowercase first; ".JPG" is accepted only because
		/// upload_Click calls ToLower.
		/// </summary>
		private static bool isImageExtension(string ext) {
			switch(ext) {
				case ".gif":
				case ".jpg":
				case ".jpeg":
				case ".png":
				case ".bmp":
					return true;
				default:
					return false;
			}
		}

		private void up_logo_Click(object sender, System.EventArgs e) {
			this.upload.Text ="上传LOGO";
			up_file.Visible =true;
		}

		private void up_basic_Click(object sender, System.EventArgs e) {
			if(Page.IsValid) {
				// The file is read again so row 0 keeps the schema from disk before its nine
				// columns are overwritten.
				ds.ReadXml (Server.MapPath("../basic.xml"));
				ds.Tables[0].Rows[0][0]=affiche.Text ;
				ds.Tables[0].Rows[0][1]=webname.Text.Trim();
				ds.Tables[0].Rows[0][2]=email.Text.Trim();
				ds.Tables[0].Rows[0][3]=thisname.Text.Trim();
				ds.Tables[0].Rows[0][4]=LOGO.Text;
				ds.Tables[0].Rows[0][5]=QQ.Text.Trim();
				ds.Tables[0].Rows[0][6]=wel_word.Text.Trim();
				ds.Tables[0].Rows[0][7]=tel.Text.Trim();
				ds.Tables[0].Rows[0][8]=BANNER.Text;
				ds.AcceptChanges();
				try {
					ds.WriteXml(Server.MapPath("../basic.xml"));
					System.Data.DataRow basic=ds.Tables[0].Rows[0];
					// Every generated control below reads from this same row object after
					// basicencode has been called on it.
					ubb.basicencode(basic);
					ds.Dispose();
					
					/********生成文件*********/
					int a;
					// The three writes together put the directive <%@ Control %> on the first line
					// of foot.ascx.
					string b="<";
					// false overwrites the file, and Encoding.Default writes it in the system ANSI
					// code page.
					System.IO.StreamWriter writer=new System.IO.StreamWriter(Server.MapPath("../foot.ascx"),false,System.Text.Encoding.Default);
					writer.Write(b+"%@ Control %");
					writer.WriteLine(">");
					writer.WriteLine("<table width=760 border=0 align=center cellpadding=0 cellspacing=0><tr><td height=2 background='images/toolbar_bghead.gif'></td></tr><tr><td align=center><a href='about.htm'>关于本站</a> - <a href='announce.htm'>下载声明</a>  - ");
					writer.WriteLine("<a href='upload.htm'>发布软件</a> - <a href='AD_about.htm'>广告业务</a><br> Copyright (c) 2005-2008 melvotra. All Rights Reserved！<br>电话："+basic[7]+" E-mail："+ basic[2]+" QQ:"+basic[5]+"<br> " + basic[6] +"</td></tr></table>");
					writer.Close();
					string bdat="<TR><TD bgcolor=\"#F5F5F5\">&nbsp;&nbsp;&nbsp;<A class='ToolBarLink' href='../index.aspx'>首 页</A>";
					// Only sorts with state above zero appear, ordered by typeid then listid;
					// typeid 2 entries link to article.aspx, all others to softlist.aspx.
					sql="select id,sort,typeid from sorts where state>0 order by typeid,listid";
					Con.Open ();
					addCommand=new System.Data.OleDb.OleDbCommand(sql,Con);
					dr=addCommand.ExecuteReader ();
					// a counts links in the current toolbar row: at a multiple of 12 it resets to
					// 1 and the loop then raises it to 2, so every row holds 11 category links,
					// the first also starting with the home link.
					for(a=1;dr.Read ();a++) {
						if(System.Convert.ToInt32(dr[2])!=2) {
							if(a%12==0 ) {
								a=1;
								// Names are HTML-encoded, and the id cast to int requires dr[0] to
								// hold an Int32.
								bdat=bdat+"</td></tr><TR><TD background=\"../skin/default/toolbar_bg.gif\">&nbsp;&nbsp;&nbsp;<A class=ToolBarLink href='../softlist.aspx?sortid="+((int)dr[0]).ToString ()+"'>"+Server.HtmlEncode(dr[1].ToString())+"</A>";
							} else {
								bdat=bdat+"&nbsp;<IMG height=20 src='../images/toobar.gif' width=11 align='absMiddle'><A class=ToolBarLink href='../softlist.aspx?sortid="+((int)dr[0]).ToString ()+"'>"+Server.HtmlEncode(dr[1].ToString())+"</A>";
							}
						} else {
							if(a%12==0 ) {
								a=1;
								bdat=bdat+"</td></tr><TR><TD background=\"../skin/default/toolbar_bg.gif\">&nbsp;&nbsp;&nbsp;<A class=ToolBarLink href='../article.aspx?typeid="+((int)dr[0]).ToString ()+"'>"+Server.HtmlEncode(dr[1].ToString())+"</A>";
							} else {
								bdat=bdat+"&nbsp;<IMG height=20 src='../images/toobar.gif' width=11 align='absMiddle'><A class=ToolBarLink href='../article.aspx?typeid="+((int)dr[0]).ToString ()+"'>"+Server.HtmlEncode(dr[1].ToString())+"</A>";
							}
						}
					}
					Con.Close ();

					// Without a ../ prefix this path resolves inside the admin folder, so this
					// copy keeps the ../ links that work from there.
					writer=new System.IO.StreamWriter(Server.MapPath("top.ascx"),false,System.Text.Encoding.Default);
					writer.WriteLine("<%@ Control %>");
					writer.WriteLine("<TABLE class='TableBorder' cellSpacing=0 cellPadding=0 width=760 align=center border=0><TR bgColor=#ffffff><TD align=left width=210 height=70 rowSpan=3> <IMG src='../upimg/"+basic[4]+"' width=210 height=64 border=0>");
					writer.WriteLine("</TD>"+
					"<TD align=center width=463 rowSpan=3><img src='../upimg/"+basic[8]+"' border=0 height=70 width=463 align='middle'></TD>"+
					"<TD align=left><A onclick=\"this.style.behavior='url(#default#homepage)';this.sethomepage('"+basic[1]+"');return false;\" href=\"#\"><IMG src='../images/top1.gif' border=0></A>");
					writer.WriteLine("</TD></TR>"+
					"<TR bgColor=#ffffff><TD align=left><A href=\"javascript:window.external.AddFavorite('"+basic[1]+"',%20'"+basic[3]+"')\"><IMG src='../images/top2.gif' border=0></A>");
					writer.WriteLine("</TD></TR>"+
					"<TR bgColor=#ffffff><TD align=left><A href=\"mailto:" + basic[2] +	"\"><IMG src=../images/top3.gif border=0></A></TD></TR></TABLE><BR style=\"OVERFLOW: hidden; LINE-HEIGHT: 1px\">");
					


					writer.WriteLine("<TABLE width=760 border=0 align=center cellPadding=0 cellSpacing=1 class=\"search\">"+bdat+"</TD></TR></TABLE>");

					writer.Close();

					// Dropping every "../" makes the links relative to the site root, for example
					// '../softlist.aspx?sortid=3' becomes 'softlist.aspx?sortid=3', for the
					// top.ascx written next.
					bdat=bdat.Replace("../","");

					writer=new System.IO.StreamWriter(Server.MapPath("../top.ascx"),false,System.Text.Encoding.Default);
					writer.WriteLine("<%@ Control %>");
					writer.WriteLine("<TABLE class='TableBorder' cellSpacing=0 cellPadding=0 width=760 align=center border=0><TR bgColor=#ffffff><TD align=left width=210 height=70 rowSpan=3> <IMG src='upimg/"+basic[4]+"' width=210 height=64 border=0>");
					writer.WriteLine("</TD>"+
					"<TD align=center width=463 rowSpan=3><img src='upimg/"+basic[8]+"' border=0 height=70 width=463 align='middle'></TD>"+
					"<TD align=left><A onclick=\"this.style.behavior='url(#default#homepage)';this.sethomepage('"+basic[1]+"');return false;\" href=\"#\"><IMG src='images/top1.gif' border=0></A>");
					writer.WriteLine("</TD></TR>"+
					"<TR bgColor=#ffffff><TD align=left><A href=\"javascript:window.external.AddFavorite('"+basic[1]+"',%20'"+basic[3]+"')\"><IMG src='images/top2.gif' border=0></A>");
					writer.WriteLine("</TD></TR>"+
					"<TR bgColor=#ffffff><TD align=left><A href=\"mailto:" + basic[2] +	"\"><IMG src=images/top3.gif border=0></A></TD></TR></TABLE><BR style=\"OVERFLOW: hidden; LINE-HEIGHT: 1px\">");
					

					writer.WriteLine("<TABLE width=760 border=0 align=center cellPadding=0 cellSpacing=1 class=\"search\">"+bdat+"</TD></TR></TABLE>");
					// Only the root copy pulls in AdRotator.htm through a server-side include.
					writer.WriteLine("<!--#include file=\"AdRotator.htm\"-->");
					writer.Close();
					Response.Write ("<script>alert(\"编辑成功\");window.location.href='default.aspx';</script>"); 
				}
				catch{
					Response.Write ("<script>alert(\"数据写入失败\")</script>");
				}
			}
		}

		private void loadbanner_Click(object sender, System.EventArgs e) {
			this.upload.Text ="上传BANNER";
			up_file.Visible =true;
		}
	}
}
