/*
 * Admin page that edits the site's basic settings, which are kept as a single row in ../basic.xml,
 * and uploads logo or banner images. Saving writes the row back, passes it to ubbid.basicencode,
 * and regenerates three user-control files from its values: the footer, a header for the admin
 * folder and a header for the site root. Both headers include a navigation bar built from the
 * enabled categories in the sorts table. The LOGO and BANNER buttons set the upload button's
 * caption, and upload_Click reads that caption to decide which field receives the uploaded file
 * name.
 */
namespace gardavo.down_admin
{
    using lorravio.class_data;
    using System;
    using System.Data;
    using System.Data.SqlClient;
    using System.IO;
    using System.Text;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;

    public class admin_basic : Basic_class
    {
        protected LinkButton up_logo;
        protected TextBox webname;
        protected RequiredFieldValidator checkname;
        protected ValidationSummary show_error;
        protected TextBox email;
        protected TextBox thisname;
        protected TextBox LOGO;
        protected TextBox affiche;
        protected HtmlInputFile upfile;
        protected Button up_basic;
        protected Button upload;
        protected Panel up_file;
        protected TextBox QQ;
        protected TextBox tel;
        protected TextBox wel_word;
        protected LinkButton loadbanner;
        protected TextBox BANNER;
        protected string sql;
        protected other ubb = new other();
        /// <summary>
        /// Helper used for the locked-IP and admin session checks, and to process the settings row
        /// after saving. ubb is not used in the shown code.
        /// </summary>
        protected other ubbid = new other();

        /// <summary>
        /// After the access guard, the first load copies the XML row's columns into the text boxes.
        /// The columns are read by position: 0 notice, 1 site name, 2 email, 3 thisname, 4 logo
        /// file, 5 QQ, 6 welcome text, 7 phone, 8 banner file. basic.xml must hold at least one row
        /// with nine columns, or these lookups throw.
        /// </summary>
        private void Page_Load(object sender, EventArgs e)
        {
            if (this.ubbid.check_ip(this.ubbid.getip()))
            {
                base.Response.Write("<script>alert(\"对不起,你的IP已被锁定\");window.location.href='../error.htm';</script>");
                base.Response.End();
            }
            else if (!this.ubbid.checkadmin(base.Session["username"], base.Session["ispass"]))
            {
                base.Response.Write("<script>alert(\"请先登陆\");window.location.href='default.aspx';</script>");
                base.Response.End();
            }
            if (!base.IsPostBack)
            {
                this.ds = new DataSet();
                this.ds.ReadXml(base.Server.MapPath("../basic.xml"));
                this.webname.Text = this.ds.Tables[0].Rows[0][1].ToString();
                this.email.Text = this.ds.Tables[0].Rows[0][2].ToString();
                this.thisname.Text = this.ds.Tables[0].Rows[0][3].ToString();
                this.LOGO.Text = this.ds.Tables[0].Rows[0][4].ToString();
                this.affiche.Text = this.ds.Tables[0].Rows[0][0].ToString();
                this.QQ.Text = this.ds.Tables[0].Rows[0][5].ToString();
                this.tel.Text = this.ds.Tables[0].Rows[0][7].ToString();
                this.wel_word.Text = this.ds.Tables[0].Rows[0][6].ToString();
                this.BANNER.Text = this.ds.Tables[0].Rows[0][8].ToString();
                this.ds.Dispose();
            }
        }

        private void InitializeComponent()
        {
            this.up_logo.Click += new EventHandler(this.up_logo_Click);
            this.upload.Click += new EventHandler(this.upload_Click);
            this.loadbanner.Click += new EventHandler(this.loadbanner_Click);
            this.up_basic.Click += new EventHandler(this.up_basic_Click);
            base.Load += new EventHandler(this.Page_Load);
        }

        /// <summary>
        /// Opens the upload panel in banner mode. The caption set here is the flag upload_Click
        /// compares later, and view state keeps it across the postback.
        /// </summary>
        private void loadbanner_Click(object sender, EventArgs e)
        {
            this.upload.Text = "上传BANNER";
            this.up_file.Visible = true;
        }

        protected override void OnInit(EventArgs e)
        {
            this.InitializeComponent();
            base.OnInit(e);
        }

        /// <summary>
        /// Saves the form back into the same column positions that Page_Load reads. It then
        /// rebuilds foot.ascx and both top.ascx files from the saved row. If any step in the try
        /// block throws, a failure alert is shown, and files already written by that point keep
        /// their new content.
        /// </summary>
        private void up_basic_Click(object sender, EventArgs e)
        {
            if (base.Page.IsValid)
            {
                string str2;
                this.ds = new DataSet();
                this.ds.ReadXml(base.Server.MapPath("../basic.xml"));
                this.ds.Tables[0].Rows[0][0] = this.affiche.Text;
                this.ds.Tables[0].Rows[0][1] = this.webname.Text.Trim();
                this.ds.Tables[0].Rows[0][2] = this.email.Text.Trim();
                this.ds.Tables[0].Rows[0][3] = this.thisname.Text.Trim();
                this.ds.Tables[0].Rows[0][4] = this.LOGO.Text;
                this.ds.Tables[0].Rows[0][5] = this.QQ.Text.Trim();
                this.ds.Tables[0].Rows[0][6] = this.wel_word.Text.Trim();
                this.ds.Tables[0].Rows[0][7] = this.tel.Text.Trim();
                this.ds.Tables[0].Rows[0][8] = this.BANNER.Text;
                this.ds.AcceptChanges();
                try
                {
                    this.ds.WriteXml(base.Server.MapPath("../basic.xml"));
                    System.Data.DataRow basic=this.ds.Tables[0].Rows[0];
                    // basic holds the saved row, and later string building reads it by the same
                    // column positions: 1 site name, 2 email, 3 thisname, 4 logo, 5 QQ, 6 welcome
                    // text, 7 phone, 8 banner.
                    this.ubbid.basicencode(basic);
                    this.ds.Dispose();
                    // Encoding.Default writes the control files in the server's ANSI code page
                    // rather than UTF-8. The three writes that follow form the "<%@ Control %>"
                    // directive line.
                    StreamWriter writer = new StreamWriter(base.Server.MapPath("../foot.ascx"), false, Encoding.Default);
                    writer.Write("<");
                    writer.Write("%@ Control %");
                    writer.WriteLine(">");
                    writer.WriteLine("<table width=760 border=0 align=center cellpadding=0 cellspacing=0><tr><td height=2 background='images/toolbar_bghead.gif'></td></tr><tr><td align=center><a href='about.htm'>关于本站</a> - <a href='announce.htm'>下载声明</a>  - ");
                    writer.WriteLine("<a href='upload.htm'>发布软件</a> - <a href='AD_about.htm'>广告业务</a><br> Copyright (c) 2005-2008 Sample Studio. All Rights Reserved！<br>电话：" + basic[7] + " E-mail：" + basic[2] + " QQ:" + basic[5] + "<br> " + basic[6] + "</td></tr></table>");
                    writer.Close();
                    str2 = "<TR><TD bgcolor=\"#F5F5F5\">&nbsp;&nbsp;&nbsp;<A class='ToolBarLink' href='../index.aspx'>首 页</A>";
                    // Categories with state above 0 become toolbar links, ordered by typeid and
                    // then listid.
                    this.sql = "select id,sort,typeid from sorts where state>0 order by typeid,listid";
                    this.Con.Open();
                    this.cmd = new SqlCommand(this.sql, this.Con);
                    this.dr = this.cmd.ExecuteReader();
                    // num counts links in the current toolbar row. When it reaches 12, a new table
                    // row is started and num is reset to 1 before the increment. The first row
                    // therefore holds the home link plus 11 categories, and each later row holds
                    // 11.
                    int num = 1;
                    while (this.dr.Read())
                    {
                        // typeid 2 marks article categories, which link to article.aspx. Every
                        // other type links to softlist.aspx. Category names are HTML-encoded
                        // before they are inserted.
                        if (Convert.ToInt32(this.dr[2]) != 2)
                        {
                            if ((num % 12) == 0)
                            {
                                num = 1;
                                str2 = str2 + "</td></tr><TR><TD background=\"../skin/default/toolbar_bg.gif\">&nbsp;&nbsp;&nbsp;<A class=ToolBarLink href='../softlist.aspx?sortid=" + ((int) this.dr[0]) + "'>" + base.Server.HtmlEncode(this.dr[1].ToString()) + "</A>";
                            }
                            else
                            {
                                str2 = str2 + "&nbsp;<IMG height=20 src='../images/toobar.gif' width=11 align='absMiddle'><A class=ToolBarLink href='../softlist.aspx?sortid=" + ((int) this.dr[0]) + "'>" + base.Server.HtmlEncode(this.dr[1].ToString()) + "</A>";
                            }
                        }
                        else if ((num % 12) == 0)
                        {
                            num = 1;
                            str2 = str2 + "</td></tr><TR><TD background=\"../skin/default/toolbar_bg.gif\">&nbsp;&nbsp;&nbsp;<A class=ToolBarLink href='../article.aspx?typeid=" + ((int) this.dr[0]) + "'>" + base.Server.HtmlEncode(this.dr[1].ToString()) + "</A>";
                        }
                        else
                        {
                            str2 = str2 + "&nbsp;<IMG height=20 src='../images/toobar.gif' width=11 align='absMiddle'><A class=ToolBarLink href='../article.aspx?typeid=" + ((int) this.dr[0]) + "'>" + base.Server.HtmlEncode(this.dr[1].ToString()) + "</A>";
                        }
                        num++;
                    }
                    this.Con.Close();
                    // Header copy for the admin folder, where the "../" prefixes reach the site
                    // root.
                    writer = new StreamWriter(base.Server.MapPath("top.ascx"), false, Encoding.Default);
                    writer.WriteLine("<%@ Control %>");
                    writer.WriteLine("<TABLE class='TableBorder' cellSpacing=0 cellPadding=0 width=760 align=center border=0><TR bgColor=#ffffff><TD align=left width=210 height=70 rowSpan=3> <IMG src='../upimg/" + basic[4] + "' width=210 height=64 border=0>");
                    writer.WriteLine("</TD><TD align=center width=463 rowSpan=3><img src='../upimg/" + basic[8] + "' border=0 height=70 width=463 align='middle'></TD><TD align=left><A onclick=\"this.style.behavior='url(#default#homepage)';this.sethomepage('" + basic[1] + "');return false;\" href=\"#\"><IMG src='../images/top1.gif' border=0></A>");
                    writer.WriteLine("</TD></TR><TR bgColor=#ffffff><TD align=left><A href=\"javascript:window.external.AddFavorite('" + basic[1] + "',%20'" + basic[3] + "')\"><IMG src='../images/top2.gif' border=0></A>");
                    writer.WriteLine("</TD></TR><TR bgColor=#ffffff><TD align=left><A href=\"mailto:" + basic[2] + "\"><IMG src=../images/top3.gif border=0></A></TD></TR></TABLE><BR style=\"OVERFLOW: hidden; LINE-HEIGHT: 1px\">");
                    writer.WriteLine("<TABLE width=760 border=0 align=center cellPadding=0 cellSpacing=1 class=\"search\">" + str2 + "</TD></TR></TABLE>");
                    writer.Close();
                    // Removes every "../" from the toolbar, including the skin background paths,
                    // so the same links resolve from the root folder.
                    str2 = str2.Replace("../", "");
                    // Root-level header. It uses root-relative image paths and adds the
                    // AdRotator.htm include, which the admin copy does not have.
                    writer = new StreamWriter(base.Server.MapPath("../top.ascx"), false, Encoding.Default);
                    writer.WriteLine("<%@ Control %>");
                    writer.WriteLine("<TABLE class='TableBorder' cellSpacing=0 cellPadding=0 width=760 align=center border=0><TR bgColor=#ffffff><TD align=left width=210 height=70 rowSpan=3> <IMG src='upimg/" + basic[4] + "' width=210 height=64 border=0>");
                    writer.WriteLine("</TD><TD align=center width=463 rowSpan=3><img src='upimg/" + basic[8] + "' border=0 height=70 width=463 align='middle'></TD><TD align=left><A onclick=\"this.style.behavior='url(#default#homepage)';this.sethomepage('" + basic[1] + "');return false;\" href=\"#\"><IMG src='images/top1.gif' border=0></A>");
                    writer.WriteLine("</TD></TR><TR bgColor=#ffffff><TD align=left><A href=\"javascript:window.external.AddFavorite('" + basic[1] + "',%20'" + basic[3] + "')\"><IMG src='images/top2.gif' border=0></A>");
                    writer.WriteLine("</TD></TR><TR bgColor=#ffffff><TD align=left><A href=\"mailto:" + basic[2] + "\"><IMG src=images/top3.gif border=0></A></TD></TR></TABLE><BR style=\"OVERFLOW: hidden; LINE-HEIGHT: 1px\">");
                    writer.WriteLine("<TABLE width=760 border=0 align=center cellPadding=0 cellSpacing=1 class=\"search\">" + str2 + "</TD></TR></TABLE>");
                    writer.WriteLine("<!--#include file=\"AdRotator.htm\"-->");
                    writer.Close();
                    base.Response.Write("<script>alert(\"编辑成功\");window.location.href='default.aspx';</script>");
                }
                catch
                {
                    base.Response.Write("<script>alert(\"数据写入失败\")</script>");
                }
            }
        }

        private void up_logo_Click(object sender, EventArgs e)
        {
            this.upload.Text = "上传LOGO";
            this.up_file.Visible = true;
        }

        /// <summary>
        /// Accepts a file only when the browser-sent content type contains "image" and the
        /// extension maps to an "image/" MIME type. The file is saved under ../upimg with its
        /// client file name, so an existing file with the same name is overwritten. Only the
        /// matching text box changes; basic.xml is not updated until the settings are saved.
        /// </summary>
        private void upload_Click(object sender, EventArgs e)
        {
            string path;
            string contentType = this.upfile.PostedFile.ContentType.ToString().ToLower();
            // Path.GetFileName removes any client directory part from the posted name.
            string fileName = Path.GetFileName(this.upfile.Value);
            if ((contentType.IndexOf("image") >= 0) && MimeMapping.GetMimeMapping(fileName).ToLower().StartsWith("image/"))
            {
                path = base.Server.MapPath("../upimg") + "\\" + fileName;
                this.upfile.PostedFile.SaveAs(path);
                if (this.upload.Text == "上传LOGO")
                {
                    this.LOGO.Text = fileName;
                }
                else
                {
                    this.BANNER.Text = fileName;
                }
                this.up_file.Visible = false;
            }
            else
            {
                this.up_file.Visible = true;
                base.Response.Write("<script>alert(\"上传的并非图片\")</script>");
            }
        }
    }
}
