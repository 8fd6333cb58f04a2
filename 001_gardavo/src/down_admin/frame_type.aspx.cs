/*
 * Manages the type_sort sub-categories under one sorts row whose id comes from the query string.
 * Page_Load runs the IP and admin-session gates, checks id, turns away parents with typeid 2 or
 * with no row, puts the parent's name in out_text, and binds the grid on first load. Load runs
 * before postback events, so every handler sees id already set. Adding must pass
 * Cv_id_ServerValidate and a cap of 20 rows, and the grid handlers edit, rename and delete rows.
 * Each change ends in typelistbind, and all of them share the one Con connection, opened and
 * closed around each query.
 */
using System;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.OleDb;


namespace gardavo.down_admin
{
	public class frame_type : System.Web.UI.Page
	{
		protected OleDbCommand mycmd;
		protected OleDbDataReader dr;
		protected string sql;
		public string out_text;
		protected int id;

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
			if (idcheck.check_ip(idcheck.getip()))//检查ip地址
			{
				// A blocked address gets an alert script that moves to the error page, and
				// Response.End stops the request so nothing below runs.
				Response.Write("<script>alert(\"对不起,你的IP已被锁定\");window.location.href='../error.htm';</script>");
				Response.End();
			}
			else if(!idcheck.checkadmin(Session["username"],Session["ispass"])) //检查登陆安全性
			{
				Response.Write("<script>alert(\"请先登陆\");window.location.href='default.aspx';</script>");
				Response.End();
			}
			//以下是真正的代码
			// 在此处放置用户代码以初始化页面
			if(idcheck.checkid(Request.Params["id"]))//判断Id是否是合法的字符
				id=int.Parse(Request.Params["id"]);
			else
			{
				Response.Redirect("../error.htm");
			}
			//判断是否是文章栏目
			sql="select id from sorts where typeid=2 and id="+id;
			Con.Open();
			mycmd=new OleDbCommand(sql,Con);
			dr=mycmd.ExecuteReader();
			if(dr.Read())
			{
				Con.Close();
				Response.Write("<script>alert(\"对不起,文章类栏目暂不开放分类\");history.back();</script>");
			}
			else
			{
				Con.Close();
				sql="select sort from sorts where id="+id;
				Con.Open();
				mycmd=new OleDbCommand(sql,Con);
				dr=mycmd.ExecuteReader();
				// An id with no sorts row goes to the error page, and Redirect ends the request
				// there.
				if(!dr.Read())
				{
					Con.Close();
					Response.Redirect("../error.htm");
				}
				out_text=dr[0].ToString();
				Con.Close();
				if(!this.IsPostBack)
				{
					typelistbind();
				}
			}
		}

		/// <summary>
		/// The open reader goes straight to DataBind, which reads every row before Con closes; the
		/// columns come in the order type_name, id, soft_count.
		/// </summary>
		private void typelistbind()
		{
			sql="select type_name,id,soft_count from type_sort where from_sortid="+id;
			Con.Open();
			mycmd=new OleDbCommand(sql,Con);
			dr=mycmd.ExecuteReader();
			this.typelist.DataSource=dr;
			this.typelist.DataBind();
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
		public void type_delete(Object sender,DataGridCommandEventArgs e)
		{
			// The type's soft rows are deleted first and the type_sort row second, both keyed by
			// the clicked row's DataKeys value.
			sql="delete from soft where typeid="+(int)typelist.DataKeys[e.Item.ItemIndex];
			Con.Open();
			mycmd=new OleDbCommand(sql,Con);
			mycmd.ExecuteNonQuery();
			Con.Close();
			sql="delete from type_sort where id="+(int)typelist.DataKeys[e.Item.ItemIndex];
			Con.Open();
			mycmd=new OleDbCommand(sql,Con);
			mycmd.ExecuteNonQuery();
			Con.Close();
			typelistbind();
		}
		public void type_edit(Object sender,DataGridCommandEventArgs e)
		{
			// While a row is in edit mode, the add button and its required-name check stay off
			// until type_cancel or a successful type_update turns them back on.
			typelist.EditItemIndex=e.Item.ItemIndex;
			typelistbind();
			this.add_type.Enabled=false;
			this.checkname.Enabled=false;
		}
		public void type_cancel(Object sender,DataGridCommandEventArgs e)
		{
			typelist.EditItemIndex=-1;
			typelistbind();
			this.add_type.Enabled=true;
			this.checkname.Enabled=true;
		}
		public void type_update(Object sender,DataGridCommandEventArgs e)
		{
			TextBox text1 = (TextBox) (e.Item.Cells[0]).Controls [0]; 
			string text=text1.Text.Trim();
			// After Trim no space can sit at index 0, so the > 0 test catches any inner space. An
			// empty name or a semicolon is refused too, and the row stays in edit mode.
			if((text.Length<1)||(text.IndexOf(" ")>0)||(text.IndexOf(";")>=0))
			{
				Response.Write("<script>alert(\"请不要输入非法字符\")</script>");
				this.add_type.Enabled=false;
				this.checkname.Enabled=false;
				return;
			}
			// The id <> test leaves out the row being edited, so a row can be saved under its
			// current name, while a clash with a sibling under the same parent is refused.
			sql="select id from type_sort where type_name=? and from_sortid="+id+" and id<>"+(int)typelist.DataKeys[e.Item.ItemIndex];
			Con.Open();
			mycmd=new OleDbCommand(sql,Con);
			mycmd.Parameters.Add(new OleDbParameter("@type_name",text));
			dr=mycmd.ExecuteReader();
			if(dr.Read())
			{
				Con.Close();
				Response.Write("<script>alert(\"此分类已经存在,请另行选择一个分类名\")</script>");
				this.add_type.Enabled=false;
				this.checkname.Enabled=false;
			}
			else
			{
				Con.Close();
				sql="update type_sort set type_name=? where id="+(int)typelist.DataKeys[e.Item.ItemIndex];
				Con.Open();
				mycmd=new OleDbCommand(sql,Con);
				mycmd.Parameters.Add(new OleDbParameter("@type_name",text));
				mycmd.ExecuteNonQuery();
				Con.Close();
				typelist.EditItemIndex=-1;
				typelistbind();
				this.add_type.Enabled=true;
				this.checkname.Enabled=true;
			}
		}
		private void typelist_ItemCreated(object sender, System.Web.UI.WebControls.DataGridItemEventArgs e)
		{
			if( (e.Item.ItemType == System.Web.UI.WebControls.ListItemType.Item) || (e.Item.ItemType == System.Web.UI.WebControls.ListItemType.AlternatingItem) || (e.Item.ItemType == System.Web.UI.WebControls.ListItemType.EditItem) )
			{
				// Cell 3 of each normal, alternating and edit row must hold a LinkButton as its
				// first control, or this cast throws; a false from confirm stops the postback.
				System.Web.UI.WebControls.LinkButton ord = (System.Web.UI.WebControls.LinkButton) e.Item.Cells[3].Controls[0];
				// LinkButton上添加一个属性 : 点击该连接时会调用带有提示语句的javascript函数
				ord.Attributes.Add("onclick", "return confirm('该分类的删除将导至其所属的软件也会被删除,你确认删除吗?');");
			}
		}

		private void Cv_id_ServerValidate(object source, System.Web.UI.WebControls.ServerValidateEventArgs args)
		{
			string text=typename.Text.Trim();
			// A space or semicolon fails at once; otherwise the name fails only when this parent
			// already has it, with ErrorMessage set to match the cause.
			if((text.IndexOf(" ")>=0)||(text.IndexOf(";")>=0))
			{
				Cv_id.ErrorMessage="有非法字符";
				args.IsValid=false;
				return;
			}
			sql="select id from type_sort where type_name=? and from_sortid="+id;
			Con.Open();
			mycmd=new OleDbCommand(sql,Con);
			mycmd.Parameters.Add(new OleDbParameter("@type_name",text));
			dr=mycmd.ExecuteReader();
			if(dr.Read())
			{
				Con.Close();
				this.Cv_id.ErrorMessage="此分类已存在";
				args.IsValid=false;
			}
			else
			{
				Con.Close();
				args.IsValid=true;
			}
		}

		private void add_type_Click(object sender, System.EventArgs e)
		{
			// 在此处添加事件处理程序
			if(Page.IsValid)
			{
				sql="select count(*) from type_sort where from_sortid="+id;
				Con.Open();
				mycmd=new OleDbCommand(sql,Con);
				dr=mycmd.ExecuteReader();
				dr.Read();
				int tmp=(int)dr[0];
				Con.Close();
				// tmp is this parent's current row count: at 19 the insert still runs and makes
				// 20, and at 20 or more it is refused.
				if(tmp>19)
				{
					Response.Write("<script>alert(\"对不起!测试版最多只能开设20个分类\")</script>");
				}
				else
				{
					sql="insert into type_sort(type_name,from_sortid) values(?,"+id+")";
					Con.Open();
					mycmd=new OleDbCommand(sql,Con);
					mycmd.Parameters.Add(new OleDbParameter("@type_name",typename.Text.Trim()));
					mycmd.ExecuteNonQuery();
					Con.Close();
					typelistbind();
				}
			}
		}

/// <summary>
/// A new connection is built for each page instance from the SqlConn setting, mapped from the
/// parent folder, for the Jet OLE DB provider.
/// </summary>
protected OleDbConnection Con=new OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;Data Source="+System.Web.HttpContext.Current.Server.MapPath("../"+System.Configuration.ConfigurationSettings.AppSettings["SqlConn"]));
protected other idcheck=new other();
	}
}
