/*
 * Admin page that adds an article. Every request first rejects a locked client IP or a session
 * that fails the admin check. On the first visit it fills the category list from sorts rows with
 * typeid 2. On the add postback, the custom validator rejects duplicate titles and titles
 * containing % or a comma. The click handler inserts the row only if every validator passed, then
 * a confirm dialog offers to add another or go to admin_article.aspx. All methods share one
 * connection field and open and close it around each query.
 */
using System;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.OleDb;
using System.Configuration;
namespace gardavo.down_admin
{
	/// <summary>
	/// add_article 的摘要说明。
	/// </summary>
	public class add_article : System.Web.UI.Page
	{
	protected System.Web.UI.WebControls.TextBox body;
		/// <summary>
		/// Built when the page object is created, so it needs the current request context; the
		/// database path is the SqlConn app setting resolved one folder above this page. Each
		/// method must Close it before another method opens it, since opening an already open
		/// connection throws.
		/// </summary>
		protected OleDbConnection Con=new OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;Data Source="+HttpContext.Current.Server.MapPath("../"+System.Configuration.ConfigurationSettings.AppSettings["SqlConn"]));
		protected System.Web.UI.WebControls.TextBox article_name;
		protected System.Web.UI.WebControls.RequiredFieldValidator checkname;
		protected System.Web.UI.WebControls.ValidationSummary show_error;
		protected System.Web.UI.WebControls.DropDownList article_sort;
		protected System.Web.UI.WebControls.DropDownList article_garde;
		protected System.Web.UI.WebControls.Button add_arti;
		protected System.Web.UI.WebControls.CustomValidator Cv_id;
		protected System.Web.UI.WebControls.TextBox Textbox1;
		protected System.Data.OleDb.OleDbCommand cmd;
		protected System.Data.OleDb.OleDbDataReader dr;
		protected string sql;
		protected int id;
		protected System.Web.UI.WebControls.RequiredFieldValidator checkbody;
		protected other ubbid = new other();

		private void Page_Load(object sender, System.EventArgs e)
		{
			// 在此处放置用户代码以初始化页面
			//以下代码用于权限检测
			if(ubbid.check_ip(ubbid.getip()))
			{
				Response.Write("<script>alert(\"对不起,你的IP已被锁定\");window.location.href='../error.htm';</script>");
				// Response.End stops the request here, so neither the list binding nor any click
				// handler runs for a locked IP or a missing login.
				Response.End();
			}
			else  if(!(ubbid.checkadmin(Session["username"],Session["ispass"])))
			{
				
				Response.Write("<script>alert(\"请先登陆\");window.location.href='default.aspx';</script>");
				Response.End();

			}
			if(!IsPostBack)
			{

				// Runs only on the first visit; on postbacks the dropdown keeps its items through
				// view state, and rebinding would reset the chosen category.
				sql="select id,sort from sorts where typeid=2 order by id";
				cmd=new OleDbCommand(sql,Con);
				Con.Open();
				dr=cmd.ExecuteReader();
				article_sort.DataTextField="sort";
				article_sort.DataValueField="id";
				article_sort.DataSource=dr;
				article_sort.DataBind();
				Con.Close();
				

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
			//用来检测文章是否重名的
			sql="select id from article where article_name=@article_name";

			cmd=new OleDbCommand(sql,Con);
			cmd.Parameters.Add(new OleDbParameter("@article_name",OleDbType.VarChar));
			cmd.Parameters["@article_name"].Value=article_name.Text.Trim();
			Con.Open();
			// Any returned row means the trimmed title is already taken; the reader is read once
			// and the connection is closed in both branches.
			dr=cmd.ExecuteReader();
			if(dr.Read())
			{
				Con.Close();
				Cv_id.ErrorMessage="此文章名已存在";
				args.IsValid=false;
			}
			else
			{
				Con.Close();
				string name=article_name.Text.Trim();
				if(name.IndexOf("%")>=0||name.IndexOf(",")>=0)
				{
					Cv_id.ErrorMessage="标题中含有非法字符";
					args.IsValid=false;

				}
				else
				{

					args.IsValid=true;
				}

			}

		}

		private void add_arti_Click(object sender, System.EventArgs e)
		{
			//添加文章
			if(this.Page.IsValid)
			{
				// OleDb binds parameters by position, so the Add calls below must stay in the same
				// order as the placeholders here.
				sql="insert into article(article_name,article_body,from_sortid,addtime,difficulty) values(@article_name,@article_body,@from_sortid,@addtime,@difficulty)";
				cmd=new OleDbCommand(sql,Con);
				cmd.Parameters.Add(new OleDbParameter("@article_name",OleDbType.VarChar));
				cmd.Parameters["@article_name"].Value=article_name.Text.Trim();
				cmd.Parameters.Add(new OleDbParameter("@article_body",OleDbType.VarChar));
				cmd.Parameters["@article_body"].Value=ubbid.HTMLEncode(body.Text);
				
				cmd.Parameters.Add(new OleDbParameter("@from_sortid",OleDbType.Integer));
				cmd.Parameters["@from_sortid"].Value=int.Parse(article_sort.SelectedItem.Value);;
				
			
				cmd.Parameters.Add(new OleDbParameter("@addtime",OleDbType.Date ));
				cmd.Parameters["@addtime"].Value=System.DateTime.Now;
                
				cmd.Parameters.Add(new OleDbParameter("@difficulty",OleDbType.VarChar));
				// Stores an image file name built from the grade: a selected value of 3 becomes
				// 3star.gif.
				cmd.Parameters["@difficulty"].Value=article_garde.SelectedItem.Value+"star.gif";

				Con.Open();
				try
				{
					cmd.ExecuteNonQuery();
				}
				catch
				{
					Response.Write("<script>alert(\"添加失败\")</script>");
					Con.Close();
					// Returning here skips the success script, so a failed insert shows only the
					// alert.
					return;
				}
				Con.Close();
				string ss="<script language=javascript> if(confirm(\"添加成功,是否继续添加文章\")){window.location.href='add_article.aspx';} else {window.location.href='admin_article.aspx';}";
				ss+="</script>";
				this.RegisterStartupScript("Setfirstfocus",ss);


			}

		}
	}
}
