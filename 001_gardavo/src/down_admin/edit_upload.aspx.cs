/*
 * Edits a text kept in foot_data.xml and regenerates the static ../upload.htm page from it.
 * Page_Load applies the other helper's IP and admin checks and, on first load, shows the third
 * column of the XML's first row, decoded with Unhtmlcode. updates_Click builds navigation-bar HTML
 * from the sorts table, saves the encoded text back into foot_data.xml, and reads site settings
 * from ../basic.xml. It then writes upload.htm from those settings, the navigation bar and the
 * text passed through Ubbcode.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.IO;
using System.Text;
namespace gardavo.down_admin {
    public class edit_upload : System.Web.UI.Page {
        protected OleDbConnection Con = new OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + System.Web.HttpContext.Current.Server.MapPath("../" + ConfigurationSettings.AppSettings["SqlConn"]));
        /// <summary>
        /// Shared between Page_Load and updates_Click; updates_Click replaces it with a new DataSet
        /// before reading the second XML file.
        /// </summary>
        protected System.Data.DataSet ds = new System.Data.DataSet();
        protected other ubb = new other();
        protected System.Web.UI.WebControls.TextBox body;
        protected System.Web.UI.WebControls.Button updates;
        protected System.Data.OleDb.OleDbCommand cmd;
        protected System.Data.OleDb.OleDbDataReader dr;
        protected string sql;

        private void Page_Load(object sender, System.EventArgs e) {
            if (ubb.check_ip(ubb.getip())) {
                Response.Write("<script>alert(\"对不起,你的IP已被锁定\");window.location.href='../error.htm';</script>");
                Response.End();
            }
            else if (ubb.checkadmin(Session["username"], Session["ispass"]) == false) {
                Response.Write("<script>alert(\"请先登陆\");window.location.href='default.aspx';</script>");

                Response.End();
            }
            if ( !this.IsPostBack) {
                // ReadXml infers the tables from the file; the edited text sits in column index 2
                // of the first row of the first table.
                ds.ReadXml(Server.MapPath("foot_data.xml"));
                this.body.Text = ubb.Unhtmlcode(ds.Tables[0].Rows[0][2].ToString());
                ds.Dispose();
            }
        }

        protected override void OnInit(EventArgs e) {
            // CODEGEN: 该调用是 ASP.NET Web 窗体设计器所必需的。
            InitializeComponent();
            base.OnInit(e);
        }

        private void InitializeComponent() {
            this.updates.Click += new System.EventHandler(this.updates_Click);
            this.Load += new System.EventHandler(this.Page_Load);

        }

        private void updates_Click(object sender, System.EventArgs e) {
            string First_navigator = "";
            // Only sorts with state>0 are listed, ordered by typeid and then listid. Rows whose
            // typeid is 2 link to article.aspx and all others link to softlist.aspx.
            sql = "select id,sort,typeid from sorts where state>0 order by typeid,listid";
            Con.Open();
            cmd = new OleDbCommand(sql, Con);
            dr = cmd.ExecuteReader();
            First_navigator = "<TR><TD bgcolor=\"#F5F5F5\">&nbsp;&nbsp;&nbsp;<A class='ToolBarLink' href='index.aspx'>首 页</A>";
            // k counts the links in the current toolbar row. When k reaches 12 a new row starts,
            // and k is reset to 1 and then incremented to 2. So the first row holds the home link
            // plus 11 sorts, and new rows start at the 12th, 23rd, 34th sort.
            int k = 1;
            while (dr.Read()) {
                // The (int) casts on dr[0] need the id column to come back as a 32-bit integer;
                // sort names are HTML-encoded before they go into the links.
                if (Convert.ToInt32(dr[2]) != 2) {
                    if (k % 12 == 0) {
                        k = 1;
                        // A new row starts without the separator image that precedes every other
                        // link.
                        First_navigator += "</td></tr><TR><TD background=\"skin/default/toolbar_bg.gif\">&nbsp;&nbsp;&nbsp;<A class=ToolBarLink href='softlist.aspx?sortid=" + (int) dr[0] + "'>" + Server.HtmlEncode(dr[1].ToString()) + "</A>";
                    }
                    else {
                        First_navigator += "&nbsp;<IMG height=20 src='images/toobar.gif' width=11 align='absMiddle'><A class=ToolBarLink href='softlist.aspx?sortid=" + (int) dr[0] + "'>" + Server.HtmlEncode(dr[1].ToString()) + "</A>";
                    }
                }
                else {
                    if (k % 12 == 0) {
                        k = 1;
                        First_navigator += "</td></tr><TR><TD background=\"skin/default/toolbar_bg.gif\">&nbsp;&nbsp;&nbsp;<A class=ToolBarLink href='article.aspx?typeid=" + (int) dr[0] + "'>" + Server.HtmlEncode(dr[1].ToString()) + "</A>";
                    }
                    else {
                        First_navigator += "&nbsp;<IMG height=20 src='images/toobar.gif' width=11 align='absMiddle'><A class=ToolBarLink href='article.aspx?typeid=" + (int) dr[0] + "'>" + Server.HtmlEncode(dr[1].ToString()) + "</A>";
                    }
                }
                k++;
            }
            Con.Close();
            // Encoded once and used twice: stored in the XML and passed to Ubbcode for the page
            // body.
            string upload_body = ubb.HTMLEncode(body.Text);
            ds.ReadXml(Server.MapPath("foot_data.xml"));
            ds.Tables[0].Rows[0][2] = upload_body;
            ds.AcceptChanges();
            // Rewrites foot_data.xml with the updated text before the HTML file is built.
            ds.WriteXml(Server.MapPath("foot_data.xml"));
            ds.Dispose();
            // A fresh DataSet is needed because ds still holds the foot_data tables, so Tables[0]
            // would otherwise not be the basic.xml table.
            ds = new System.Data.DataSet();
            ds.ReadXml(Server.MapPath("../basic.xml"));
            // The settings row is passed to basicencode before its columns are written into the
            // page.
            ubb.basicencode(ds.Tables[0].Rows[0]);
            // The false argument overwrites the file. Encoding.Default writes in the server's ANSI
            // code page, while the meta tag below declares gb2312.
            StreamWriter myfile2 = new StreamWriter(Server.MapPath("../upload.htm"), false, Encoding.Default);
            myfile2.WriteLine("<!DOCTYPE HTML PUBLIC \"-//W3C//DTD HTML 4.0 Transitional//EN\">");
            myfile2.WriteLine("<html><head><meta http-equiv=\"Content-Type\" content=\"text/html; charset=gb2312\">");
            myfile2.WriteLine("<meta name=\"keywords\" content=\"源码\"><meta name=\"description\" content=\"源码下载\">");
            myfile2.WriteLine("<LINK href=\"style.css\" type=\"text/css\" rel=\"stylesheet\"><title>关于本站</title></head><body>");
            // The settings row is read by column position: [4] and [8] are image file names under
            // upimg, [1] is the home-page and favourites URL, and [3] is the favourites title.
            myfile2.WriteLine("<TABLE class='TableBorder' cellSpacing=0 cellPadding=0 width=760 align=center border=0><TR bgColor=#ffffff><TD align=left width=210 height=70 rowSpan=3> <IMG src='upimg/" + ds.Tables[0].Rows[0][4].ToString() + "' width=210 height=64 border=0>");
            myfile2.WriteLine("</TD><TD align=center width=463 rowSpan=3><img src='upimg/" + ds.Tables[0].Rows[0][8] + "' border=0 height=70 width=463 align='middle'></TD><TD align=left><A onclick=\"this.style.behavior='url(#default#homepage)';this.sethomepage('" + ds.Tables[0].Rows[0][1].ToString() + "');return false;\" href=\"#\"><IMG src='images/top1.gif' border=0></A>");
            myfile2.WriteLine("</TD></TR><TR bgColor=#ffffff><TD align=left><A href=\"javascript:window.external.AddFavorite('" + ds.Tables[0].Rows[0][1].ToString() + "',%20'" + ds.Tables[0].Rows[0][3].ToString() + "')\"><IMG src='images/top2.gif' border=0></A>");
            // Column [2] of the settings row is the e-mail address; below it also fills the
            // footer, next to [7], [5] and [6].
            myfile2.WriteLine("</TD></TR><TR bgColor=#ffffff><TD align=left><A href=\"mailto:" + ds.Tables[0].Rows[0][2].ToString() + "\"><IMG src=images/top3.gif border=0></A></TD></TR></TABLE><BR style=\"OVERFLOW: hidden; LINE-HEIGHT: 1px\">");
            myfile2.WriteLine("<TABLE width=760 border=0 align=center cellPadding=0 cellSpacing=1 class=\"search\">" + First_navigator + "</TD></TR></TABLE>");
            myfile2.WriteLine("<table width=760 border=0 align=center cellpadding=0 cellspacing=1 class='search'><tr> <td align=center bgcolor=#FFFFFF>上传说明</td>");
            myfile2.WriteLine("</tr><tr><td bgcolor=#FFFFFF>" + ubb.Ubbcode(upload_body) + "</td></tr></table><table width=760 border=0 align=center cellpadding=0 cellspacing=0><tr><td height=2 background='images/toolbar_bghead.gif'></td>");
            myfile2.WriteLine("</tr><tr><td align=center><a href='about.htm'>关于本站</a> - <a href='announce.htm'>下载声明</a>  - <a href='upload.htm'>发布软件</a> - <a href='AD_about.htm'>广告业务</a><br> Copyright (c) 2005-2008 melvotra. All Rights Reserved！<br>电话：" + ds.Tables[0].Rows[0][7].ToString() + " E-mail：" + ds.Tables[0].Rows[0][2].ToString() + " QQ:" + ds.Tables[0].Rows[0][5].ToString() + "<br> " + ds.Tables[0].Rows[0][6].ToString() + "</td></tr></table></body></html>");
            myfile2.Close();
            ds.Dispose();
            Response.Write("<script>alert(\"编辑成功!\");window.location.href='default.aspx';</script>");
        }

    }
}
