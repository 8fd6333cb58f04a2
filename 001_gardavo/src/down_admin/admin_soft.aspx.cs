/*
 * Admin page that lists software records from an Access database in a paged grid, filters them,
 * and deletes or edits them. Page_Load first checks the caller's IP and admin session, then on
 * first load fills the category list and binds the unfiltered list. Search, page change and
 * deletes all set startIndex from the grid's page index and then call either allsoftbind or
 * searchsoftbind. Which one runs depends on whether any of the keyword, category or type filters
 * is set. Every method shares the one Con connection and opens and closes it around its own
 * queries.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;


namespace gardavo.down_admin
{
	/// <summary>
	/// admin_soft 的摘要说明。
	/// </summary>
	public class admin_soft : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.Button soft_list;
		protected System.Web.UI.WebControls.TextBox keyword;
		protected System.Web.UI.WebControls.DropDownList sort_list;
		protected System.Web.UI.WebControls.DropDownList type_list;
		protected System.Web.UI.WebControls.DataGrid allsoft;
		/// <summary>
		/// Jet provider over a database file whose name comes from the SqlConn app setting, mapped
		/// one folder above this page.
		/// </summary>
		protected OleDbConnection Con=new OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;Data Source="+HttpContext.Current.Server.MapPath("../"+System.Configuration.ConfigurationSettings.AppSettings["SqlConn"]));
		protected OleDbCommand cmd;
		protected OleDbDataReader dr;
		protected OleDbDataAdapter adcmd;
		protected DataSet ds=new DataSet();
		protected string sql;
		protected DataTable dt=new DataTable();
		protected int i;
		protected DataRow drw;
		protected System.Web.UI.WebControls.TextBox Textbox1;
		protected System.Web.UI.WebControls.RegularExpressionValidator regaddtime;
		protected System.Web.UI.WebControls.ValidationSummary show_error;
		protected System.Web.UI.WebControls.Button select_all;
		protected System.Web.UI.WebControls.Button delall;
		/// <summary>
		/// Zero-based row offset of the first record on the current grid page, equal to PageSize
		/// times CurrentPageIndex; each bind method reads it.
		/// </summary>
		protected int startIndex=0;
		protected other ubbid=new other();

		private void Page_Load(object sender, System.EventArgs e)
		{
			// A true result from check_ip ends the response with an alert and a redirect to the
			// error page; otherwise a false checkadmin result for the session values sends the
			// caller to the login page.
			if (ubbid.check_ip(ubbid.getip()))
			{
				Response.Write("<script>alert(\"对不起,你的IP已被锁定\");window.location.href='../error.htm';</script>");
				Response.End();
			}
			else
			{
				if (!ubbid.checkadmin(Session["username"],Session["ispass"]))
				{
					Response.Write("<script>alert(\"请先登陆\");window.location.href='default.aspx';</script>");
					Response.End();
				}
			}

			if(!IsPostBack)
			{
				sql="select id,sort from sorts where typeid=1 order by id";
				Con.Open();
				cmd=new OleDbCommand(sql,Con);
				dr=cmd.ExecuteReader();
				sort_list.DataTextField="sort";
				sort_list.DataValueField="id";
				sort_list.DataSource=dr;
				sort_list.DataBind();
				Con.Close();
				// Appended after DataBind so the "any" option with value "0" follows the database
				// rows; value "0" is what the filters treat as unset.
				sort_list.Items.Add(new ListItem("不限条件","0"));
				sort_list.Items[sort_list.Items.Count-1].Selected=true;
				allsoftbind();
			}
		}

		private void allsoftbind()
		{
			sql="select a.id as id,a.soft_names as soft_name,a.addtime as addtime,a.from_type as typename,a.iscmd as cmd1,b.sort as sort from soft a,sorts b where a.from_sortid=b.id " ;
			sql+=" order by a.addtime desc";

			Con.Open();

			adcmd=new OleDbDataAdapter(sql,Con);
			// Custom paging: the first Fill loads only PageSize rows from startIndex, and the
			// second loads every row just to count them for VirtualItemCount.
			adcmd.Fill(ds,startIndex,allsoft.PageSize,"curdata");
			adcmd.Fill(ds,"tb1");
			allsoft.VirtualItemCount=ds.Tables["tb1"].Rows.Count;
			// When startIndex points past the last row, the page steps back one and the page data
			// is loaded again. Example: with PageSize 10 and 20 rows, a startIndex of 20 becomes
			// 10 and page 2 becomes page 1.
			if(startIndex>0 && startIndex>=allsoft.VirtualItemCount) {allsoft.CurrentPageIndex--;startIndex-=allsoft.PageSize;adcmd.Fill(ds,startIndex,allsoft.PageSize,"curdata");}
			allsoft.DataSource=ds.Tables["curdata"];

			dt=ds.Tables["curdata"];
			// The boolean cmd1 becomes a label column: "取消" for recommended rows and "推荐" for the
			// others. cmd1 is then dropped, so the grid only sees iscmd.
			dt.Columns.Add("iscmd",typeof(string));
			for (i=0;i<dt.Rows.Count;i++)
			{
				drw=dt.Rows[i];
				if((bool)drw["cmd1"])
					drw["iscmd"]="取消";
				else
					drw["iscmd"]="推荐";

				// Names longer than 17 characters are cut to their first 17; for example, a
				// 20-character name loses its last 3.
				if(drw["soft_name"].ToString().Length >17)
					drw["soft_name"]=drw["soft_name"].ToString().Remove(17,drw["soft_name"].ToString().Length-17);
			}
			dt.Columns.Remove("cmd1");
			// If binding fails, the page index steps back by one and the grid is bound again.
			// startIndex is recomputed, but the data is not refilled. A page emptied by a delete
			// is stepped back above, before binding, with its data refilled.
			while(true)
			{
				try
				{
					allsoft.DataBind();
				}
				catch
				{
					allsoft.CurrentPageIndex=allsoft.CurrentPageIndex-1;
					startIndex=allsoft.PageSize*allsoft.CurrentPageIndex;
					continue;
				}break;
			}
			Con.Close();
			ds.Dispose();
		}


		private void searchsoftbind()
		{
			sql="select a.id as id,a.soft_names as soft_name,a.addtime as addtime,a.from_type as typename,a.iscmd as cmd1,b.sort as sort from soft a,sorts b where a.from_sortid=b.id" ;
			// The keyword goes in as an OLE DB positional parameter with % on both sides, for a
			// contains-match. Category and type ids are run through int.Parse before being joined
			// into the SQL, so non-numeric values throw.
			if(keyword.Text.Trim()!="")
				sql+=" and a.soft_names like ?";
			if(sort_list.SelectedItem.Value!="0")
				sql+=" and a.from_sortid="+int.Parse(sort_list.SelectedItem.Value);
			if(type_list.SelectedItem.Value!="0")
				sql+=" and a.typeid="+int.Parse(type_list.SelectedItem.Value);

			sql+=" order by a.addtime desc";

			Con.Open();

			adcmd=new OleDbDataAdapter(sql,Con);
			if(keyword.Text.Trim()!="")
				adcmd.SelectCommand.Parameters.Add("@keyword",OleDbType.VarWChar).Value="%"+keyword.Text.Trim()+"%";
			adcmd.Fill(ds,startIndex,allsoft.PageSize,"curdata");
			adcmd.Fill(ds,"tb1");
			allsoft.VirtualItemCount=ds.Tables["tb1"].Rows.Count;
			if(startIndex>0 && startIndex>=allsoft.VirtualItemCount) {allsoft.CurrentPageIndex--;startIndex-=allsoft.PageSize;adcmd.Fill(ds,startIndex,allsoft.PageSize,"curdata");}
			allsoft.DataSource=ds.Tables["curdata"];

			dt=ds.Tables["curdata"];
			dt.Columns.Add("iscmd",typeof(string));
			for (i=0;i<dt.Rows.Count;i++)
			{
				drw=dt.Rows[i];
				if((bool)drw["cmd1"])
					drw["iscmd"]="取消";
				else
					drw["iscmd"]="推荐";

				// Truncation here keeps 16 characters instead of 17, leaving room for the
				// highlight markup added below.
				if(drw["soft_name"].ToString().Length >16)
					drw["soft_name"]=drw["soft_name"].ToString().Remove(16,drw["soft_name"].ToString().Length-16);
			}
			dt.Columns.Remove("cmd1");

			// Each occurrence of the keyword is wrapped in a red font tag. This runs after
			// truncation, so a match cut off by the 16-character limit is not highlighted.
			if(keyword.Text.Trim()!="")
			{
				for (i=0;i<dt.Rows.Count;i++)
				{
					drw=dt.Rows[i];
					drw["soft_name"]=drw["soft_name"].ToString().Replace(keyword.Text.Trim(),"<font color='#FF0000'>"+keyword.Text.Trim()+"</font>");
				}
			}

			while(true)
			{
				try
				{
					allsoft.DataBind();
				}
				catch
				{
					allsoft.CurrentPageIndex=allsoft.CurrentPageIndex-1;
					startIndex=allsoft.PageSize*allsoft.CurrentPageIndex;
					continue;
				}break;
			}
			Con.Close();
			ds.Dispose();
		}

		public void soft_delete(object  sender,DataGridCommandEventArgs  e)
		{
			// The record is taken from the grid's DataKeys at the clicked row. Its download
			// address rows in down_addr are deleted next, with the same key.
			sql="delete from soft where id="+(int)allsoft.DataKeys[e.Item.ItemIndex];
			cmd=new OleDbCommand(sql,Con);
			Con.Open();
			cmd.ExecuteNonQuery();

			sql="delete from down_addr where from_softid="+(int)allsoft.DataKeys[e.Item.ItemIndex];
			cmd=new OleDbCommand(sql,Con);
			cmd.ExecuteNonQuery();
			Con.Close();


			// Rebinds the same page (the one before when it is left empty) with the same filter
			// that built it. A filter counts as active when any of the keyword, category or type
			// is set.
			startIndex=allsoft.PageSize*allsoft.CurrentPageIndex;
			if(keyword.Text.Trim()!="" || sort_list.SelectedItem.Value!="0" || type_list.SelectedItem.Value!="0")
				searchsoftbind();
			else
				allsoftbind();
		}


		/// <summary>
		/// Reworks the grid's pager row: it adds a total-page label, wraps page links as [n] and
		/// shows the current page (a Label) as 第n页.
		/// </summary>
		public void pageset(object sender,DataGridItemEventArgs e) 
		{
			if(e.Item.ItemType==ListItemType.Pager) 
			{
				TableCell pgr= (TableCell)e.Item.Controls[0];
				Label label=new Label();
				label.EnableViewState=false;
				pgr.Controls.Add(label);
				label.Text="&nbsp;&nbsp;&nbsp;&nbsp;共有" +allsoft.PageCount+"页";   
				//格式化数字分页控件（如：[1]）
				for(int i=0;i<pgr.Controls.Count;i+=2){
					object o=pgr.Controls[i];
					if(o is LinkButton){
						LinkButton h=(LinkButton)o;
						h.Text= "[" + h.Text + "]";
					}
					else{
						Label p=(Label)o;
						p.Text= "第" + p.Text + "页";
					}
				}
			}
		}
		public void soft_edit(object  sender,DataGridCommandEventArgs  e)
		{
			// Passes the row's data key to the edit page as the id query value.
			Response.Redirect("edit_soft.aspx?id="+allsoft.DataKeys[e.Item.ItemIndex]);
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
			this.sort_list.SelectedIndexChanged += new System.EventHandler(this.sort_list_SelectedIndexChanged);
			this.soft_list.Click += new System.EventHandler(this.soft_list_Click);
			this.select_all.Click += new System.EventHandler(this.select_all_Click);
			this.delall.Click += new System.EventHandler(this.delall_Click);
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion

		private void sort_list_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Reloads the type list with the types of the chosen category. Choosing "any" queries
			// from_sortid=0; the list then gets its own "0" option, which is selected.
			sql="select id,type_name from type_sort where from_sortid="+int.Parse(sort_list.SelectedItem.Value);
			Con.Open();
			cmd=new OleDbCommand(sql,Con);
			dr=cmd.ExecuteReader();
			type_list.DataTextField="type_name";
			type_list.DataValueField="id";
			type_list.DataSource=dr;
			type_list.DataBind();
			Con.Close();
			type_list.Items.Add(new ListItem("不限条件","0"));
			type_list.Items[type_list.Items.Count-1].Selected=true;

		}

		private void soft_list_Click(object sender, System.EventArgs e)
		{
			// A new search always starts at the first page; startIndex is still 0 on this request.
			allsoft.CurrentPageIndex=0;
			searchsoftbind();
		}
		/// <summary>
		/// Moves to the requested page and rebinds with whichever query matches the current filter
		/// state.
		/// </summary>
		public void change_page(object sender,System.Web.UI.WebControls.DataGridPageChangedEventArgs e)
		{
			allsoft.CurrentPageIndex=e.NewPageIndex;
			startIndex=allsoft.PageSize*allsoft.CurrentPageIndex;
			if(keyword.Text.Trim()!="" || sort_list.SelectedItem.Value!="0" || type_list.SelectedItem.Value!="0")
				searchsoftbind();
			else
				allsoftbind();
		}
		
		private void select_all_Click(object sender, System.EventArgs e)
		{
			// Ticks the "selects" checkbox in every row of the current page only.
			foreach(DataGridItem dgi in allsoft.Items) 
			{
				CheckBox cb = (CheckBox)dgi.FindControl("selects");
				cb.Checked=true;
			}
		}
		
		private void delall_Click(object sender, System.EventArgs e)
		{
			// Builds a comma-separated id list from the checked rows' "seleid" labels, for example
			// "3,7". Each label is parsed as an int first, so non-numeric text throws.
			string s="";
			foreach(DataGridItem dgi in allsoft.Items) 
			{
				CheckBox cb = (CheckBox)dgi.FindControl("selects");
				if(cb.Checked)
					if(s!="")
						s=s+","+int.Parse(((Label)dgi.FindControl("seleid")).Text).ToString();
					else
						s=int.Parse(((Label)dgi.FindControl("seleid")).Text).ToString();
			}
			// With nothing checked, the handler does nothing, not even a rebind. Otherwise the
			// records and their addresses are deleted, and the current page is rebound under the
			// active filter.
			if(s!="")
			{
				sql="delete from soft where id in ("+s+")";
				Con.Open();
				cmd=new OleDbCommand(sql,Con);
				cmd.ExecuteNonQuery();

				sql="delete from down_addr where from_softid in ("+s+")";
				cmd=new OleDbCommand(sql,Con);
				cmd.ExecuteNonQuery();
				Con.Close();


				startIndex=allsoft.PageSize*allsoft.CurrentPageIndex;
				if(keyword.Text.Trim()!="" || sort_list.SelectedItem.Value!="0" || type_list.SelectedItem.Value!="0")
					searchsoftbind();
				else
					allsoftbind();
			}
		}

	}
}
