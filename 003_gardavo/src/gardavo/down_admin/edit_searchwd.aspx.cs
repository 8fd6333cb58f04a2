/*
 * Lets an admin edit four search-related texts kept in the first row of the second table of
 * foot_data.xml. First load copies those columns into textboxes. On submit, updata_Click writes
 * the trimmed values back and regenerates the head of ../search_word.htm with them HTML-encoded.
 * Unlike the other admin pages it derives from Page directly and owns its DataSet.
 */
using System;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.IO;
using System.Text;
namespace gardavo.down_admin
{
	public class edit_searchwd : System.Web.UI.Page
	{
		/// <summary>
		/// On a postback Page_Load skips the read, so updata_Click fills this still-empty DataSet
		/// itself.
		/// </summary>
		protected DataSet  ds =new DataSet ();
		protected other ubbid=new other();
		protected System.Web.UI.WebControls.TextBox keywords;
		protected System.Web.UI.WebControls.TextBox description;
		protected System.Web.UI.WebControls.TextBox hidewords;
		protected System.Web.UI.WebControls.Button updata;
		protected System.Web.UI.WebControls.TextBox title_words;

		private void Page_Load(object sender, System.EventArgs e)
		{
			
			if (ubbid.check_ip(ubbid.getip()))
			{
				Response.Write("<script>alert(\"对不起,你的IP已被锁定\");window.location.href='../error.htm';</script>");
				Response.End();
			}
			else if(!ubbid.checkadmin(Session["username"],Session["ispass"]))
			{
				Response.Write("<script>alert(\"请先登陆\");window.location.href='default.aspx';</script>");
				Response.End();
			}
			if (!IsPostBack)
			{
				ds.ReadXml(Server.MapPath("foot_data.xml"));
				keywords.Text=ds.Tables[1].Rows[0][0].ToString();
				description.Text=ds.Tables[1].Rows[0][1].ToString();
				hidewords.Text=ds.Tables[1].Rows[0][2].ToString();
				title_words.Text=ds.Tables[1].Rows[0][3].ToString();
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
			this.updata.Click += new System.EventHandler(this.updata_Click);
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion

		private void updata_Click(object sender, System.EventArgs e)
		{
			ds.ReadXml(Server.MapPath("foot_data.xml"));
			// Columns 0 to 3 map to keywords, description, hidewords and title_words, in the same
			// order Page_Load reads them.
			ds.Tables[1].Rows[0][0]=keywords.Text.Trim();
			ds.Tables[1].Rows[0][1]=description.Text.Trim();
			ds.Tables[1].Rows[0][2]=hidewords.Text.Trim();
			ds.Tables[1].Rows[0][3]=title_words.Text.Trim();
			ds.AcceptChanges();
			// If WriteXml throws, search_word.htm is not rewritten and only the failure alert is
			// shown.
			try
			{
				ds.WriteXml(Server.MapPath("foot_data.xml"));
				ds.Dispose();
				// Passing false truncates the file, which is rewritten with the doctype, the head
				// with title, keywords and description, and the hidden words.
				StreamWriter sw_searchwd=new StreamWriter(Server.MapPath("../search_word.htm"),false,System.Text.Encoding.Default);
				sw_searchwd.WriteLine("<!DOCTYPE HTML PUBLIC \"-//W3C//DTD HTML 4.0 Transitional//EN\" ><HTML><HEAD><title>"+Server.HtmlEncode(title_words.Text.Trim())+"</title>");
				sw_searchwd.WriteLine("<meta name=\"GENERATOR\" Content=\"Microsoft Visual Studio .NET 7.1\"><meta name=\"CODE_LANGUAGE\" Content=\"C#\"><meta name=\"keywords\" content=\""+Server.HtmlEncode(keywords.Text.Trim())+";\">");
				sw_searchwd.WriteLine("<meta name=\"description\" content=\""+Server.HtmlEncode(description.Text.Trim())+";\"><meta name=\"vs_defaultClientScript\" content=\"JavaScript\"><meta name=\"vs_targetSchema\" content=\"http://schemas.microsoft.com/intellisense/ie5\">");
				sw_searchwd.WriteLine("<LINK href=\"style.css\" type=\"text/css\" rel=\"stylesheet\"></HEAD><body>");
				// HtmlEncode turns < and > into entities, so the hidden words cannot end the HTML
				// comment early with -->.
				sw_searchwd.WriteLine("<!--"+Server.HtmlEncode(hidewords.Text.Trim())+"-->");
				sw_searchwd.Close();
				Response.Write("<script>alert(\"编辑成功!\");window.location.href='default.aspx';</script>");
			}
			catch
			{
				ds.Dispose();
				Response.Write("<script>alert(\"未能正常保存,请检查你所输入的关键字\")</script>");
			}
		}

	}
}
