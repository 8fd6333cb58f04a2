/*
 * Lets an admin edit one article chosen by the id query parameter. Page_Load first turns away
 * locked addresses and non-admin sessions. It then parses id on every request, so the validator
 * and the update both target the same row. On the first request it fills the category list from
 * sorts with typeid 2, loads the article and preselects its category and difficulty. On postback,
 * validation runs Cv_id_ServerValidate before add_arti_Click, which saves only when validation
 * passed.
 */
using System;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.OleDb;

namespace gardavo.down_admin
{
	public class edit_article : System.Web.UI.Page
	{
		/// <summary>
		/// Jet connection to the database file named by the SqlConn app setting, resolved one
		/// folder above this page; each handler opens and closes it around a single command.
		/// </summary>
		protected System.Data.OleDb.OleDbConnection Con=new OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;Data Source="+HttpContext.Current.Server.MapPath("../"+System.Configuration.ConfigurationSettings.AppSettings["SqlConn"]));
		protected System.Web.UI.WebControls.TextBox Textbox1;
		protected System.Web.UI.WebControls.TextBox article_name;
		protected System.Web.UI.WebControls.CustomValidator Cv_id;
		protected System.Web.UI.WebControls.DropDownList article_sort;
		protected System.Web.UI.WebControls.DropDownList article_garde;
		protected System.Web.UI.WebControls.TextBox body;
		protected System.Web.UI.WebControls.Button add_arti;
		protected System.Web.UI.WebControls.RequiredFieldValidator checkname;
		protected System.Web.UI.WebControls.RequiredFieldValidator checkbody;
		protected System.Web.UI.WebControls.ValidationSummary show_error;
		protected System.Data.OleDb.OleDbCommand cmd;
		protected System.Data.OleDb.OleDbDataReader dr;
		protected string sql;
		protected int id;
		protected int i;
		protected other ubbid=new other();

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

			// Response.Redirect ends the response, so int.Parse only runs after checkid has
			// accepted the value.
			if(ubbid.checkid(Request.Params["id"]))id=int.Parse(Request.Params["id"]);
			else Response.Redirect("../error.htm");

			// Skipped on postback so view state keeps the user's edits instead of reloading them
			// from the database.
			if(!Page.IsPostBack)
			{
				sql="select id,sort from sorts where typeid=2 order by id";
				cmd=new OleDbCommand(sql,Con);
				Con.Open();
				dr=cmd.ExecuteReader();
				article_sort.DataTextField="sort";
				article_sort.DataValueField="id";
				article_sort.DataSource=dr;
				article_sort.DataBind();
				Con.Close();

				sql="select article_name,article_body,from_sortid,difficulty from article where id="+id;
				cmd=new OleDbCommand(sql,Con);
				Con.Open();
				dr=cmd.ExecuteReader();
				if(dr.Read())
				{
					article_name.Text=dr[0].ToString();
					// Saving passes the body through HTMLEncode, and loading shows it here through
					// Unhtmlcode.
					body.Text=ubbid.Unhtmlcode(dr[1].ToString());

					for(i=0;i<article_sort.Items.Count;i++)
						if(dr[2].ToString()==article_sort.Items[i].Value)article_sort.Items[i].Selected=true;

					// Difficulty is stored as the item value plus "star.gif", so a substring test
					// finds the item; for example a stored "3star.gif" matches an item whose value
					// is "3". Clearing SelectedItem first keeps a single selection, because a
					// DropDownList cannot render with two selected items.
					string s=dr[3].ToString();
					for(i=0;i<article_garde.Items.Count;i++)
						if(s.IndexOf(article_garde.Items[i].Value)>=0)
						{
							article_garde.SelectedItem.Selected=false;
							article_garde.Items[i].Selected=true;
						}
					Con.Close();
				}
				else
				{
					Con.Close();
					Response.Write("<script>alert(\"您要编辑的文章不存在\");window.location.href='../error.htm';</script>");
				}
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
			this.Cv_id.ServerValidate += new System.Web.UI.WebControls.ServerValidateEventHandler(this.Cv_id_ServerValidate);
			this.add_arti.Click += new System.EventHandler(this.add_arti_Click);
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion

		private void Cv_id_ServerValidate(object source, System.Web.UI.WebControls.ServerValidateEventArgs args)
		{
			// Only rows with this title and a different id count as duplicates, so re-saving an
			// article under its unchanged title passes.
			sql="select id from article where article_name=@article_name and id<>"+id;
			cmd=new OleDbCommand(sql,Con);
			cmd.Parameters.Add(new OleDbParameter("@article_name",OleDbType.VarChar));
			cmd.Parameters["@article_name"].Value=article_name.Text.Trim();
			Con.Open();
			dr=cmd.ExecuteReader();
			if(dr.Read()){Con.Close();Cv_id.ErrorMessage="此文章名已存在";args.IsValid=false;}
			else
			{
				Con.Close();			
				string name=article_name.Text.Trim();
				// Checked only after the duplicate test passes; a title with % or a comma is
				// rejected.
				if(name.IndexOf("%")>=0 || name.IndexOf(",")>=0)
				{
					Cv_id.ErrorMessage="标题中含有非法字符";
					args.IsValid=false;
				}
				else args.IsValid=true;
			}
		}

		private void add_arti_Click(object sender, System.EventArgs e)
		{
			if(!Page.IsValid)return;

			string basecontent=ubbid.HTMLEncode(body.Text);
			sql="update article set article_name=@article_name,article_body=@article_body,from_sortid=@from_sortid,difficulty=@difficulty where id="+id;

			cmd=new OleDbCommand(sql,Con);
			// OLE DB binds parameters by position, not by name, so they must be added in the order
			// their placeholders appear in the SQL.
			cmd.Parameters.Add(new OleDbParameter("@article_name",OleDbType.VarChar));
			cmd.Parameters["@article_name"].Value=article_name.Text.Trim();
			cmd.Parameters.Add(new OleDbParameter("@article_body",OleDbType.VarChar));
			cmd.Parameters["@article_body"].Value=basecontent;
			cmd.Parameters.Add(new OleDbParameter("@from_sortid",OleDbType.Integer));
			cmd.Parameters["@from_sortid"].Value=int.Parse(article_sort.SelectedItem.Value);
			cmd.Parameters.Add(new OleDbParameter("@difficulty",OleDbType.VarChar));
			cmd.Parameters["@difficulty"].Value=article_garde.SelectedItem.Value+"star.gif";

			Con.Open();
			// On failure only an alert is written and the method returns, leaving the form filled
			// for another try.
			try{cmd.ExecuteNonQuery();}
			catch
			{
				Response.Write("<script>alert(\"文章编辑失败\")</script>");
				Con.Close();
				return;
			}
			Con.Close();
			
			string cstext2="<script language=javascript>alert(\"文章编辑成功\");window.location.href='admin_article.aspx';</script>";
			// The startup script runs once the page has rendered, showing the success alert and
			// then moving to admin_article.aspx.
			Page.RegisterStartupScript("Setfirstfocus",cstext2);			
		}
	}
}
