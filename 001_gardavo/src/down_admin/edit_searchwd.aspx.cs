/*
 * Edits the search page's title, keywords, description and hidden words, stored as columns 0 to 3
 * of the first row of foot_data.xml's second table. The first request copies them into the text
 * boxes. Saving writes the trimmed values back to the XML file and rewrites the head of
 * ../search_word.htm from them.
 */
using System;
using System.Data;
using System.Web;
using System.IO;
using System.Text;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace gardavo.down_admin
{
	public class edit_searchwd : System.Web.UI.Page
	{
		protected System.Data.DataSet ds=new DataSet();
		protected other ubbid=new other();
		protected System.Web.UI.WebControls.TextBox keywords;
		protected System.Web.UI.WebControls.TextBox description;
		protected System.Web.UI.WebControls.TextBox hidewords;
		protected System.Web.UI.WebControls.Button updata;
		protected System.Web.UI.WebControls.TextBox title_words;

		private void Page_Load(object sender, System.EventArgs e)
		{
			if(ubbid.check_ip(ubbid.getip()))
			{
				Response.Write("<script>alert(\"对不起,你的IP已被锁定\");window.location.href='../error.htm';</script>");
				Response.End();
			}
			else if(!ubbid.checkadmin(Session["username"],Session["ispass"]))
			{
				Response.Write("<script>alert(\"请先登陆\");window.location.href='default.aspx';</script>");
				Response.End();
			}

			if(!Page.IsPostBack)
			{
				// The table index and the column order must match the ones updata_Click writes
				// back.
				ds.ReadXml(Server.MapPath("foot_data.xml"));
				keywords.Text=ds.Tables[1].Rows[0][0].ToString();
				description.Text=ds.Tables[1].Rows[0][1].ToString();
				hidewords.Text=ds.Tables[1].Rows[0][2].ToString();
				title_words.Text=ds.Tables[1].Rows[0][3].ToString();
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
			this.updata.Click += new System.EventHandler(this.updata_Click);
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion

		private void updata_Click(object sender, System.EventArgs e)
		{
			ds.ReadXml(Server.MapPath("foot_data.xml"));
			ds.Tables[1].Rows[0][0]=keywords.Text.Trim();
			ds.Tables[1].Rows[0][1]=description.Text.Trim();
			ds.Tables[1].Rows[0][2]=hidewords.Text.Trim();
			ds.Tables[1].Rows[0][3]=title_words.Text.Trim();
			ds.AcceptChanges();

			// The XML file is written before the page, so if writing search_word.htm fails, the
			// XML still holds the new values.
			try
			{
				ds.WriteXml(Server.MapPath("foot_data.xml"));
				ds.Dispose();
				
				StreamWriter SW=new StreamWriter(Server.MapPath("../search_word.htm"),false,Encoding.Default);
				// Every value is HTML-encoded before it goes into the page, and a semicolon is
				// appended to the keywords and description contents.
				SW.WriteLine("<!DOCTYPE HTML PUBLIC \"-//W3C//DTD HTML 4.0 Transitional//EN\" ><HTML><HEAD><title>"+Server.HtmlEncode(title_words.Text.Trim())+"</title>");
				SW.WriteLine("<meta name=\"GENERATOR\" Content=\"Microsoft Visual Studio .NET 7.1\"><meta name=\"CODE_LANGUAGE\" Content=\"C#\"><meta name=\"keywords\" content=\""+Server.HtmlEncode(keywords.Text.Trim())+";\">");
				SW.WriteLine("<meta name=\"description\" content=\""+Server.HtmlEncode(description.Text.Trim())+";\"><meta name=\"vs_defaultClientScript\" content=\"JavaScript\"><meta name=\"vs_targetSchema\" content=\"http://schemas.microsoft.com/intellisense/ie5\">");
				SW.WriteLine("<LINK href=\"style.css\" type=\"text/css\" rel=\"stylesheet\"></HEAD><body>");
				// Encoding turns > into &gt;, so the hidden words cannot close this HTML comment
				// early.
				SW.WriteLine("<!--"+Server.HtmlEncode(hidewords.Text.Trim())+"-->");
				SW.Close();
	
				Response.Write("<script>alert(\"编辑成功!\");window.location.href='default.aspx';</script>");
			}
			catch
			{
				// On any failure the user stays on the form with an alert and no redirect.
				ds.Dispose();
				Response.Write("<script>alert(\"未能正常保存,请检查你所输入的关键字\")</script>");
			}
		}
	}
}
