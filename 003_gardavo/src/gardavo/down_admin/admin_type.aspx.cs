/*
 * Admin page for the type_sort rows that belong to one sorts row, chosen by the id query
 * parameter. Page_Load checks the IP and admin session, parses id, refuses sorts with typeid 2,
 * and loads the sort name into out_text. Adding, renaming and deleting all work within that parent
 * id and rebind through typelistbind, and they rely on Page_Load having set id first.
 */
namespace gardavo.down_admin
{
	using System;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	using System.Data.SqlClient;
	using System.Data.OleDb;

	/// <summary>
	///		admin_type 的摘要说明。
	/// </summary>
	public class admin_type : Basic_class
	{
		protected string sql;
		/// <summary>
		/// Holds the parent sort's name, set by Page_Load on every request.
		/// </summary>
		public string out_text;
		/// <summary>
		/// The parent sorts id parsed from the query string.
		/// </summary>
		protected int id;
		protected System.Web.UI.WebControls.Button add_type;
		protected System.Web.UI.WebControls.TextBox typename;
		protected System.Web.UI.WebControls.DataGrid typelist;
		protected System.Web.UI.WebControls.TextBox Textbox1;
		protected System.Web.UI.WebControls.CustomValidator Cv_id;
		protected System.Web.UI.WebControls.RequiredFieldValidator checkname;
		protected System.Web.UI.WebControls.ValidationSummary show_error;
		protected other idcheck=new other();

		private void Page_Load(object sender, System.EventArgs e)
		{
			if(idcheck.check_ip(idcheck.getip()))
			{
				Response.Write("<script>alert(\"对不起,你的IP已被锁定\");window.location.href='../error.htm';</script>");
				Response.End();
			}
			else
			{
				if(!idcheck.checkadmin(Session["username"],Session["ispass"]))
					{
						Response.Write("<script>alert(\"请先登陆\");window.location.href='default.aspx';</script>");
						Response.End();
					}
				}

			// Response.Redirect ends the request, so id is never used unset. int.Parse still
			// throws if accepted text is not an integer.
			if(idcheck.checkid(Request.Params["id"]))
			{
				id=int.Parse(Request.Params["id"]);
			}
			else
			{
				Response.Redirect("../error.htm");
			}
			// Sorts with typeid 2, which topupdate links to article.aspx, are refused here. The
			// return skips the binding, but the rest of the page still renders.
			sql="select id from sorts where typeid=2 and id="+id;
			Con.Open();
			mycmd=new SqlCommand(sql,Con);
			dr=mycmd.ExecuteReader();
			if(dr.Read())
			{
				Con.Close();
				Response.Write("<script>alert(\"对不起,文章类栏目暂不开放分类\");history.back();</script>");
				return;
			}

			Con.Close();
			sql="select sort from sorts where id="+id;
			Con.Open();
			mycmd=new SqlCommand(sql,Con);
			dr=mycmd.ExecuteReader();
			// An id with no matching sorts row is sent to the error page before dr[0] is read.
			if(!dr.Read())
			{
				Con.Close();
				Response.Redirect("../error.htm");
			}
			out_text=dr[0].ToString();
			Con.Close();
			
			if(!IsPostBack)
			{
				typelistbind();
			}
		}
		/// <summary>
		/// Binds the grid straight to an open SqlDataReader, so the connection is closed only after
		/// DataBind has read every row.
		/// </summary>
		private void typelistbind()

		{
			sql="select type_name,id,soft_count from type_sort where from_sortid="+id;
			Con.Open();
			mycmd=new SqlCommand(sql,Con);
			dr=mycmd.ExecuteReader();
			typelist.DataSource=dr;
			typelist.DataBind();
			Con.Close();
	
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
			this.add_type.Click += new System.EventHandler(this.add_type_Click);
			this.Cv_id.ServerValidate += new System.Web.UI.WebControls.ServerValidateEventHandler(this.Cv_id_ServerValidate);
			this.typelist.ItemCreated += new System.Web.UI.WebControls.DataGridItemEventHandler(this.typelist_ItemCreated);
			this.Load += new System.EventHandler(this.Page_Load);
			}
		#endregion


		/// <summary>
		/// Deletes only the type_sort row. The confirm added in typelist_ItemCreated warns before
		/// the postback.
		/// </summary>
		public void type_delete(object sender, DataGridCommandEventArgs e)
		{
			sql="delete from type_sort where id="+(int)(typelist.DataKeys[e.Item.ItemIndex]);
			Con.Open();
			mycmd=new SqlCommand(sql,Con);
			mycmd.ExecuteNonQuery();
			Con.Close();
			typelistbind();
		}

		public void type_edit(object sender, DataGridCommandEventArgs e)
		{
			// Setting the index and then rebinding creates the edit controls for that row.
			// Disabling add_type and checkname keeps the add form out of the way during the edit.
			typelist.EditItemIndex=e.Item.ItemIndex;
			typelistbind();
			add_type.Enabled=false;
			checkname.Enabled=false;
		}

		public void type_cancel(object sender, DataGridCommandEventArgs e)
		{
			typelist.EditItemIndex=-1;
			typelistbind();	
			add_type.Enabled=true;
			checkname.Enabled=true;
		}
		public void type_update(object sender, DataGridCommandEventArgs e)
		{
			// Expects the edit TextBox as the first control of cell 0, or the cast throws.
			TextBox TypeName=(TextBox)e.Item.Cells[0].Controls[0];
			
			string TypeName2=TypeName.Text.Trim();
			if(TypeName2.Length<1)
			{
				Response.Write("<script>alert(\"请不要输入非法字符\")</script>");
				add_type.Enabled=false;
				checkname.Enabled=false;
				
			}
			else if((TypeName2.IndexOf(" ")>0)||(TypeName2.IndexOf(";")>=0))
			{
				Response.Write("<script>alert(\"请不要输入非法字符\")</script>");
				add_type.Enabled=false;
				checkname.Enabled=false;
			}
			else
			{

				// Names must be unique among types of the same parent, and excluding the row's own
				// id allows saving it unchanged.
				sql="select id from type_sort where type_name=@type_name and from_sortid="+id+" and id<>"+(int)(typelist.DataKeys[e.Item.ItemIndex]);
				Con.Open();
				mycmd=new SqlCommand(sql,Con);
				mycmd.Parameters.Add(new SqlParameter("@type_name",TypeName2));
				dr=mycmd.ExecuteReader();
				if (dr.Read())
				{
					Con.Close();
					Response.Write("<script>alert(\"此分类已经存在,请另行选择一个分类名\")</script>");
					add_type.Enabled=false;
					checkname.Enabled=false;
				}
				else
				{
					Con.Close();
					sql="update type_sort set type_name=@type_name where id="+(int)(typelist.DataKeys[e.Item.ItemIndex]);
					Con.Open();
					mycmd=new SqlCommand(sql,Con);
					mycmd.Parameters.Add(new SqlParameter("@type_name",TypeName2));
					mycmd.ExecuteNonQuery();
					Con.Close();
					typelist.EditItemIndex=-1;
					typelistbind();	
					add_type.Enabled=true;
					checkname.Enabled=true;			
				}
		}
		}

		private void typelist_ItemCreated(object sender, DataGridItemEventArgs e)
		{
			// Adds the confirm to the link in cell 3 of data and edit rows, and the cast throws if
			// that control is not a LinkButton.
			if(e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem|| e.Item.ItemType == ListItemType.EditItem)
			{
				LinkButton del = (LinkButton)e.Item.Cells[3].Controls[0];
				del.Attributes.Add("onclick","return confirm('该分类的删除将导至其所属的软件也会被删除,你确认删除吗?');");
			}
				
			}

	

		/// <summary>
		/// Rejects names with a space or semicolon before querying, then rejects a name that
		/// already exists under the same parent id.
		/// </summary>
		private void Cv_id_ServerValidate(object source, System.Web.UI.WebControls.ServerValidateEventArgs args)
		{
			string TypeName=typename.Text.Trim();
			if((TypeName.IndexOf(" ")>=0)||(TypeName.IndexOf(";")>=0))
			{
				Cv_id.ErrorMessage="有非法字符";
				args.IsValid=false;
			}
			else
			{
				sql="select id from type_sort where type_name=@type_name and from_sortid="+id;
				Con.Open();
				mycmd=new SqlCommand(sql,Con);
				mycmd.Parameters.Add(new SqlParameter("@type_name",TypeName));
				dr=mycmd.ExecuteReader();
				if(dr.Read())
				{
					Con.Close();
					Cv_id.ErrorMessage="此分类已存在";
					args.IsValid=false;
				}
				else
				{
					Con.Close();
					args.IsValid=true;
				}
			}
			
		}

		private void add_type_Click(object sender, System.EventArgs e)
		{
			if(this.Page.IsValid)
			{
			// The new row is tied to the parent through from_sortid, and soft_count is not set by
			// this insert.
			sql="insert into type_sort(type_name,from_sortid) values(@type_name,"+id+")";
			Con.Open();
			mycmd=new SqlCommand(sql,Con);
			mycmd.Parameters.Add(new SqlParameter("@type_name",typename.Text.Trim()));
			mycmd.ExecuteNonQuery();
			Con.Close();
			typelistbind();
			}
		}
	}
}
