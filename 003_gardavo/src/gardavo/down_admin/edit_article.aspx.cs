/*
 * Lets a logged-in admin edit one article row chosen by the numeric id query parameter. Page_Load
 * first rejects locked IPs and missing admin sessions, then parses the id. On first load it fills
 * the category list from sorts and pre-selects the stored category and difficulty. On postback the
 * validators run before add_arti_Click, which updates the row through parameters and then
 * registers a script that alerts and returns to admin_article.aspx. Con, cmd and dr are inherited
 * from Basic_class, and each query opens and closes the one connection.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
namespace gardavo.down_admin
{
	public class edit_article : Basic_class
	{
		protected System.Web.UI.WebControls.TextBox Textbox1;
		protected System.Web.UI.WebControls.TextBox article_name;
		protected System.Web.UI.WebControls.CustomValidator Cv_id;
		protected System.Web.UI.WebControls.DropDownList article_sort;
		protected System.Web.UI.WebControls.DropDownList article_garde;
		protected System.Web.UI.WebControls.Button add_arti;
		protected System.Web.UI.WebControls.RequiredFieldValidator checkname;
		protected System.Web.UI.WebControls.RequiredFieldValidator checkbody;
		protected System.Web.UI.WebControls.ValidationSummary show_error;
		protected other ubbid=new other();
		protected string sql;
		protected int id;
		protected int i;


		protected FreeTextBoxControls.FreeTextBox Body1;
		protected System.Web.UI.WebControls.CustomValidator Customvalidator1;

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
			// checkid must accept the raw value before int.Parse runs; otherwise the request goes
			// to the error page. Every later handler, including both validators and the update,
			// relies on id being set here.
			if (ubbid.checkid(Request.Params["id"]))
			{
				id=int.Parse(Request.Params["id"]);
			}
			else
			{
				Response.Redirect("../error.htm");
			}
			if (!IsPostBack)
			{
				// Only sorts rows with typeid 2 are offered. That is the same typeid that the menu
				// builder in edit_error links to article.aspx.
				sql="select id,sort from sorts where typeid=2 order by id";
				cmd = new SqlCommand(sql,Con);
				Con.Open();
				dr=cmd.ExecuteReader();
				article_sort.DataTextField="sort";
				article_sort.DataValueField="id";
				article_sort.DataSource=dr;
				article_sort.DataBind();
				Con.Close();
				// id is an int parsed above, so concatenating it can only add a number to the
				// statement.
				sql="select article_name,article_body,from_sortid,difficulty from article where id="+id;
				cmd = new SqlCommand(sql,Con);
				Con.Open();
				dr=cmd.ExecuteReader();
				if (dr.Read())
				{
					article_name.Text=dr[0].ToString();
					Body1.Text=dr[1].ToString();

					// Selects the item whose value equals the stored from_sortid as text. For
					// example, a stored 5 selects the item with value "5".
					for (i=0;i<article_sort.Items.Count;i++)
					{
						if (dr[2].ToString()==article_sort.Items[i].Value)
						{
							article_sort.Items[i].Selected=true;
						}
					}
					// Difficulty is stored as the chosen value plus "star.gif", so a substring
					// test recovers it: a stored "3star.gif" contains "3". Clearing the current
					// selection first keeps a single item selected, and the last matching item
					// wins.
					string sel=dr[3].ToString();
					for (i=0;i<article_garde.Items.Count;i++)
					{
						if (sel.IndexOf(article_garde.Items[i].Value)>=0)
						{
							article_garde.SelectedItem.Selected=false;
							article_garde.Items[i].Selected=true;
						}
					}
					Con.Close();
				}
				else
				{
					// When the row is missing, the connection is still closed and a script sends
					// the browser to the error page.
					Con.Close();
					Response.Write("<script>alert(\"您要编辑的文章不存在\");window.location.href='../error.htm';</script>");
				}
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
			this.Cv_id.ServerValidate += new System.Web.UI.WebControls.ServerValidateEventHandler(this.Cv_id_ServerValidate);
			this.add_arti.Click += new System.EventHandler(this.add_arti_Click);
			this.Customvalidator1.ServerValidate += new System.Web.UI.WebControls.ServerValidateEventHandler(this.Customvalidator1_ServerValidate);
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion



		/// <summary>
		/// Fails when a different article (id not equal to this one) already has the trimmed name,
		/// and then when the name contains % or a comma. The duplicate check runs first, so its
		/// message wins when both apply.
		/// </summary>
		private void Cv_id_ServerValidate(object source, System.Web.UI.WebControls.ServerValidateEventArgs args)
		{
			sql="select id from article where article_name=@article_name and id<>"+id;
			cmd = new SqlCommand(sql,Con);
			cmd.Parameters.Add(new SqlParameter("@article_name",SqlDbType.VarChar));
			cmd.Parameters["@article_name"].Value=article_name.Text.Trim();
			Con.Open();
			dr=cmd.ExecuteReader();
			if(dr.Read())
			{
				Con.Close();
				Cv_id.ErrorMessage="此文章名已存在";
				args.IsValid=false;
				return;
			}
			Con.Close();
			string l_strTitle=article_name.Text.Trim();
			if (l_strTitle.IndexOf("%")>=0 || l_strTitle.IndexOf(",")>=0)
			{
				Cv_id.ErrorMessage="标题中含有非法字符";
				args.IsValid=false;
				return;
			}
			
			args.IsValid=true;
		}

		private void add_arti_Click(object sender, System.EventArgs e)
		{
			// IsValid combines every validator on the page, so the update runs only after both
			// custom checks pass.
			if (!this.Page.IsValid)
			{
				return;
			}
			
			sql="update article set article_name=@article_name,article_body=@article_body,from_sortid=@from_sortid,difficulty=@difficulty where id="+id;
			cmd = new SqlCommand(sql,Con);
			cmd.Parameters.Add(new SqlParameter("@article_name",SqlDbType.VarChar));
			cmd.Parameters["@article_name"].Value=article_name.Text.Trim();
			cmd.Parameters.Add(new SqlParameter("@article_body",SqlDbType.VarChar));
			cmd.Parameters["@article_body"].Value=Body1.Text;
			cmd.Parameters.Add(new SqlParameter("@from_sortid",SqlDbType.Int));
			// The selected value is a sorts id bound in Page_Load, so it parses as an int.
			cmd.Parameters["@from_sortid"].Value=int.Parse(article_sort.SelectedItem.Value);
			cmd.Parameters.Add(new SqlParameter("@difficulty",SqlDbType.VarChar));
			// Appends "star.gif" to the difficulty value; Page_Load reverses this with a substring
			// match.
			cmd.Parameters["@difficulty"].Value=article_garde.SelectedItem.Value+"star.gif";
			Con.Open();
			try
			{
				cmd.ExecuteNonQuery();
			}
			catch
			{
				// Any database error is reported by an alert and the connection is closed, leaving
				// the form for another attempt.
				Response.Write("<script>alert(\"文章编辑失败\")</script>");
				Con.Close();
				return;
			}
			Con.Close();
			// The script is registered as a startup script, so it is emitted with the page and
			// then navigates back to the list.
			string l_strMsg="<script language=javascript>alert(\"文章编辑成功\");window.location.href='admin_article.aspx';</script>";
			this.Page.RegisterStartupScript("Setfirstfocus",l_strMsg);
		}

		/// <summary>
		/// Rejects a trimmed body that contains either &lt;% or %&gt; anywhere.
		/// </summary>
		private void Customvalidator1_ServerValidate(object source, System.Web.UI.WebControls.ServerValidateEventArgs args)
		{
			string l_strBody=Body1.Text.Trim();
			if (l_strBody.IndexOf("<%")>=0 || l_strBody.IndexOf("%>")>=0)
			{
				args.IsValid=false;
				return;
			}
			args.IsValid=true;
		}
	}
}
