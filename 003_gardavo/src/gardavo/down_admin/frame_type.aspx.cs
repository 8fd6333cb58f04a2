/*
 * Admin page that lists, adds, renames and deletes the type_sort categories under one sort, chosen
 * by the "id" request parameter. Page_Load blocks locked IPs and non-admin sessions, parses id,
 * turns away sorts whose typeid is 2 and puts the sort's name in out_text. The grid command
 * handlers and the add button each run their own SQL, then call typelistbind to redraw the grid.
 * All queries share the sql, Con, mycmd and dr members, and each query opens and closes Con around
 * its own use.
 */
namespace gardavo.down_admin
{
	using System;
	using System.Web;
	using System.Web.SessionState;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;

	/// <summary>
	///	frame_type 的摘要说明。
	/// </summary>
	public class frame_type : Basic_class
	{
		protected string sql;
		/// <summary>
		/// Holds the sort's name, read in Page_Load; it is public so code outside the class can
		/// read it.
		/// </summary>
		public string out_text;
		/// <summary>
		/// Parsed sort id, put into every query as the from_sortid or sort id.
		/// </summary>
		protected int id;

		protected  other idcheck = new other();

		protected System.Web.UI.WebControls.Button add_type;
		protected System.Web.UI.WebControls.TextBox typename;
		protected System.Web.UI.WebControls.DataGrid typelist;
		protected System.Web.UI.WebControls.TextBox Textbox1;

		protected System.Web.UI.WebControls.CustomValidator Cv_id;
		protected System.Web.UI.WebControls.RequiredFieldValidator checkname;
		protected System.Web.UI.WebControls.ValidationSummary show_error;

		private void Page_Load(object sender, System.EventArgs e)
		{
			// 在此处放置用户代码以初始化页面
			if (idcheck.check_ip(idcheck.getip()))
			{
				// Response.End stops the request here, so nothing after this runs for a locked IP.
				Response.Write("<script>alert(\"对不起,你的IP已被锁定\");window.location.href='../error.htm';</script>");
				Response.End();
			}
			else if(!idcheck.checkadmin(Session["username"],Session["ispass"]))
			{
				Response.Write("<script>alert(\"请先登陆\");window.location.href='default.aspx';</script>");
				Response.End();
			}

			// The id is parsed only after checkid accepts the raw parameter; otherwise
			// Response.Redirect ends the response.
			if(idcheck.checkid(Request.Params["id"]))
			{
				id=int.Parse(Request.Params["id"]);
			}
			else
			{
				Response.Redirect("../error.htm");			
			}

			// A matching row means the sort has typeid 2; such sorts get an alert, and the return
			// skips the name lookup and the grid binding.
			sql="select id from sorts where typeid=2 and id="+id;
			Con.Open();
			mycmd=new System.Data.SqlClient.SqlCommand(sql,Con);
			dr=mycmd.ExecuteReader();
			if(dr.Read())
			{
				Con.Close();
				Response.Write("<script>alert(\"对不起,文章类栏目暂不开放分类\");history.back();</script>");
				return;
			}
			else
			{
				Con.Close();
			}

			sql="select sort from sorts where id="+id;
			Con.Open();
			mycmd=new System.Data.SqlClient.SqlCommand(sql,Con);
			dr=mycmd.ExecuteReader();
			// A missing sort redirects, which ends the response, so dr[0] below is read only when
			// a row exists.
			if(!dr.Read())
			{
				Con.Close();
				Response.Redirect("../error.htm");
			}
			out_text=dr[0].ToString();
			Con.Close();

			// The grid is bound only on the first request; on postbacks each handler rebinds after
			// its change.
			if(!IsPostBack)
			{
				typelistbind();
			}
		}

		/// <summary>
		/// Binds the grid straight to the open reader, so Con is closed only after DataBind has
		/// read every row. The handlers treat each row's data key as its type_sort id.
		/// </summary>
		void typelistbind()
		{
			sql="select type_name,id,soft_count from type_sort where from_sortid="+id;
			Con.Open();
			mycmd=new System.Data.SqlClient.SqlCommand(sql,Con);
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

		public void type_delete(object sender,System.Web.UI.WebControls.DataGridCommandEventArgs e)
		{		
			// The category's soft rows are deleted before the type_sort row itself.
			sql="delete from soft where typeid="+(int)typelist.DataKeys[e.Item.ItemIndex];
			Con.Open();
			mycmd=new System.Data.SqlClient.SqlCommand(sql,Con);
			mycmd.ExecuteNonQuery();
			Con.Close();

			sql="delete from type_sort where id="+(int)typelist.DataKeys[e.Item.ItemIndex];
			Con.Open();
			mycmd=new System.Data.SqlClient.SqlCommand(sql,Con);
			mycmd.ExecuteNonQuery();
			Con.Close();

			typelistbind();
		}

		public void type_edit(object sender,System.Web.UI.WebControls.DataGridCommandEventArgs e)
		{
			// The add button and its required validator stay off while a row is being edited, so
			// they don't run during the edit.
			typelist.EditItemIndex=e.Item.ItemIndex;
			typelistbind();
			add_type.Enabled=false;
			checkname.Enabled=false;
		}

		public void type_cancel(object sender,System.Web.UI.WebControls.DataGridCommandEventArgs e)
		{
			typelist.EditItemIndex=-1;
			typelistbind();
			add_type.Enabled=true;
			checkname.Enabled=true;
		}

		public void type_update(object sender,System.Web.UI.WebControls.DataGridCommandEventArgs e)
		{		
			System.Web.UI.WebControls.TextBox typename=(System.Web.UI.WebControls.TextBox)e.Item.Cells[0].Controls[0];
			string from_type_name=typename.Text.Trim();

			// After Trim a space can't be at index 0, so IndexOf(" ")>0 catches any inner space.
			// For example, "a b" gives 1 and is rejected.
			if(from_type_name.Length<1 || from_type_name.IndexOf(" ")>0 || from_type_name.IndexOf(";")>=0)
			{
				Response.Write("<script>alert(\"请不要输入非法字符\")</script>");
				add_type.Enabled=false;
				checkname.Enabled=false;
				return;
			}

			// Excluding the row's own id lets a row keep its current name without counting as a
			// duplicate.
			sql="select id from type_sort where type_name=@type_name and from_sortid="+id+" and id<>"+(int)typelist.DataKeys[e.Item.ItemIndex];
			Con.Open();
			mycmd=new System.Data.SqlClient.SqlCommand(sql,Con);
			mycmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@type_name",from_type_name));
			dr=mycmd.ExecuteReader();
			if(dr.Read())
			{
				Con.Close();
				Response.Write("<script>alert(\"此分类已经存在,请另行选择一个分类名\")</script>");
				add_type.Enabled=false;
				checkname.Enabled=false;
				return;
			}
			Con.Close();

			sql="update type_sort set type_name=@type_name where id="+(int)typelist.DataKeys[e.Item.ItemIndex];
			Con.Open();
			mycmd=new System.Data.SqlClient.SqlCommand(sql,Con);
			mycmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@type_name",from_type_name));
			mycmd.ExecuteNonQuery();
			Con.Close();

			typelist.EditItemIndex=-1;
			typelistbind();
			add_type.Enabled=true;
			checkname.Enabled=true;
		}

		private void typelist_ItemCreated(object sender, System.Web.UI.WebControls.DataGridItemEventArgs e)
		{
			if (e.Item.ItemType == System.Web.UI.WebControls.ListItemType.AlternatingItem || e.Item.ItemType == System.Web.UI.WebControls.ListItemType.Item || e.Item.ItemType ==ListItemType.EditItem)
			{
				// Only item, alternating and edit rows get the confirm prompt on the link in the
				// fourth cell. ItemCreated also runs when rows are rebuilt on postback, so the
				// prompt is added again each time.
				System.Web.UI.WebControls.LinkButton lb =  (System.Web.UI.WebControls.LinkButton) e.Item.Cells[3].Controls[0];
				lb.Attributes.Add("onclick", "return confirm('该分类的删除将导至其所属的软件也会被删除,你确认删除吗?');");
			}

		}

		private void Cv_id_ServerValidate(object source, System.Web.UI.WebControls.ServerValidateEventArgs args)
		{
			string type_name=typename.Text.Trim();
			// An empty name passes this check; the required validator deals with it.
			if(type_name.IndexOf(" ")>=0 || type_name.IndexOf(";")>=0)
			{				
				Cv_id.ErrorMessage="有非法字符";
				args.IsValid=false;
				return;
			}

			// Names must be unique within this sort only.
			sql="select id from type_sort where type_name=@type_name and from_sortid="+id;
			Con.Open();
			mycmd=new System.Data.SqlClient.SqlCommand(sql,Con);
			mycmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@type_name",type_name));
			dr=mycmd.ExecuteReader();
			if(dr.Read())
			{
				Con.Close();
				Cv_id.ErrorMessage="此分类已存在";
				args.IsValid=false;
				return;
			}
			Con.Close();
			args.IsValid=true;		
		}

		private void add_type_Click(object sender, System.EventArgs e)
		{		
			if (Page.IsValid == true)
			{				
				sql="select count(*) from type_sort where from_sortid="+id;
				Con.Open();
				mycmd=new System.Data.SqlClient.SqlCommand(sql,Con);
				dr=mycmd.ExecuteReader();
				dr.Read();
				int type_count=(int)dr[0];
				Con.Close();
				// This caps a sort at 20 categories: with 20 already present, 20>19 rejects the
				// 21st.
				if(type_count>19)
				{
					Response.Write("<script>alert(\"对不起!测试版最多只能开设20个分类\")</script>");
					return;
				}

				sql="insert into type_sort(type_name,from_sortid) values(@type_name,"+id+")";
				Con.Open();
				mycmd=new System.Data.SqlClient.SqlCommand(sql,Con);
				mycmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@type_name",typename.Text.Trim()));
				mycmd.ExecuteNonQuery();
				Con.Close();
				typelistbind();
			}
		}
	}
}
