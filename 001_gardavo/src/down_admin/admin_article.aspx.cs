/*
 * Runs an admin page that lists articles in a paged DataGrid, filters them by title keyword and
 * sort category, and deletes single or checked articles together with their revert rows. Page_Load
 * turns the request away when the IP check or the admin session check fails; on first load it
 * fills the category dropdown and calls articlebind. articlebind and searchbind share the page
 * fields Con, ds, dt and pageIndex. Each handler first sets allsoft.CurrentPageIndex and the row
 * offset pageIndex, then calls searchbind whenever a keyword or a non-zero category is set, and
 * articlebind otherwise.
 */
namespace gardavo.down_admin {
	using System;
	using System.Configuration;
	using System.Data;
	using System.Data.OleDb;

	using System.Web.UI.HtmlControls;
	using System.Web;
	using System.Web.UI;
	using System.Web.UI.WebControls;

	public class admin_article : System.Web.UI.Page {

		protected System.Web.UI.WebControls.DataGrid allsoft;
		/// <summary>
		/// Jet connection to the database file named by the SqlConn app setting, resolved one
		/// folder above this page; every method opens and closes this single connection.
		/// </summary>
		protected System.Data.OleDb.OleDbConnection Con = new OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;Data Source="+HttpContext.Current.Server.MapPath("../"+ConfigurationSettings.AppSettings["SqlConn"]));
		protected System.Data.OleDb.OleDbCommand cmd;
		protected System.Data.OleDb.OleDbDataReader dr;
		protected System.Data.DataSet ds;
		protected System.Data.OleDb.OleDbDataAdapter adcmd;
		protected string sql, js;
		/// <summary>
		/// pageIndex is a row offset, not a page number: handlers set it to PageSize *
		/// CurrentPageIndex, so page 2 with PageSize 20 gives 40.
		/// </summary>
		protected int pageIndex = 0, i;
		protected System.Data.DataRow drw;
		protected System.Web.UI.WebControls.TextBox keyword;
		protected System.Web.UI.WebControls.DropDownList article_sort;
		protected System.Data.DataTable dt = new DataTable();
		protected other ubbid = new other();
		protected System.Web.UI.WebControls.Button add_article;
		protected System.Web.UI.WebControls.TextBox Textbox1;
		protected System.Web.UI.WebControls.ValidationSummary show_error;
		protected System.Web.UI.WebControls.CustomValidator Cv_id;
		protected System.Web.UI.WebControls.Button selectall;
		protected System.Web.UI.WebControls.Button deleteall;

		#region Web 窗体设计器生成的代码
		override protected void OnInit(EventArgs e) {
			// CODEGEN: 该调用是 ASP.NET Web 窗体设计器所必需的。
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		/// 设计器支持所需的方法 - 不要使用代码编辑器修改
		/// 此方法的内容。
		/// </summary>
		private void InitializeComponent() {    
            this.add_article.Click += new System.EventHandler(this.add_article_Click);
            this.Cv_id.ServerValidate += new System.Web.UI.WebControls.ServerValidateEventHandler(this.Cv_id_ServerValidate);
            this.selectall.Click += new System.EventHandler(this.selectall_Click);
            this.deleteall.Click += new System.EventHandler(this.deleteall_Click);
            this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion

		private void Page_Load(object sender, System.EventArgs e) {
            // The IP check runs before the session check, and Response.End stops the request, so
            // nothing below runs for a rejected caller.
            if (ubbid.check_ip(ubbid.getip())) {
				Response.Write ("<script>alert(\"对不起,你的IP已被锁定\");window.location.href='../error.htm';</script>"); 
				Response.End ();
			}
			else {
				if(!ubbid.checkadmin(Session["username"],Session["ispass"])){
					Response.Write ("<script>alert(\"请先登陆\");window.location.href='default.aspx';</script>"); 
					Response.End ();
				}
			}
			//在此处放置用户代码以初始化页面
			if(!IsPostBack) {
				// Only sorts rows with typeid 2 feed the dropdown; the reader is bound directly,
				// so the connection stays open until DataBind has read it.
				sql="select id,sort from sorts where typeid=2 order by id";
				Con.Open();
				cmd=new OleDbCommand (sql,Con);
				dr=cmd.ExecuteReader();
				this.article_sort.DataSource=dr;
				this.article_sort.DataTextField ="sort";
				this.article_sort.DataValueField ="id";
				this.article_sort.DataBind ();
				Con.Close ();
                // The extra item with value "0" is appended after binding and selected; the
                // handlers read value "0" as no category filter.
                this.article_sort.Items.Add(new ListItem("不限条件","0"));
                this.article_sort.Items[this.article_sort.Items.Count-1].Selected =true ;
				articlebind ();
			}
		}

		private void articlebind () {
			ds =new DataSet();
			// The inner join leaves out articles whose from_sortid matches no sorts row; the flag
			// is read as iscmd1 so the name iscmd stays free for the text column added below.
			sql="select a.id as id, a.article_name as article_name,b.sort as sort,a.look_count as look_count,a.addtime as addtime,a.iscmd as iscmd1 from article a,sorts b where a.from_sortid=b.id order by addtime desc";
			Con.Open();
			adcmd=new OleDbDataAdapter(sql,Con);
			// The first Fill copies only PageSize rows starting at pageIndex into pagedata; the
			// second loads every row into tb1 just to count them for VirtualItemCount.
			adcmd.Fill(ds,pageIndex,allsoft.PageSize,"pagedata");
			adcmd.Fill(ds,"tb1");
			allsoft.VirtualItemCount= ds.Tables["tb1"].Rows.Count;
			// When the offset lies at or past the row count, for example offset 40 with 40 rows
			// left after a delete, the page index and offset step back one page before the page
			// rows are loaded again.
			if(pageIndex>0 && pageIndex>=allsoft.VirtualItemCount) {allsoft.CurrentPageIndex--;pageIndex-=allsoft.PageSize;adcmd.Fill(ds,pageIndex,allsoft.PageSize,"pagedata");}
			allsoft.DataSource=ds.Tables["pagedata"];
			dt=ds.Tables["pagedata"];
			dt.Columns.Add("iscmd",typeof(string));
			// Each row's boolean flag becomes one of two text labels, and titles longer than 21
			// characters keep their first 21 and gain "...", so a 30-character title shows as 24.
			for(i=0;i<dt.Rows.Count;i++) {
				drw=dt.Rows[i];
				if((bool)drw["iscmd1"]){
					drw["iscmd"]="取消";
				} else {
					drw["iscmd"]="推荐";
				}
				if(drw["article_name"].ToString().Length>21) {
					drw["article_name"]=drw["article_name"].ToString().Remove(21,drw["article_name"].ToString().Length-21)+"...";
				}
			}
			dt.Columns.Remove("iscmd1");
			// DataBind throws when CurrentPageIndex lies beyond the pages the data allows; the
			// loop steps back one page and recomputes pageIndex until binding succeeds.
			while(true) {
				try {
					allsoft.DataBind();
				}
				catch {
					allsoft.CurrentPageIndex =allsoft.CurrentPageIndex -1;
					pageIndex=allsoft.PageSize*allsoft.CurrentPageIndex;
					continue;
				}
				break;
			}
			ds.Dispose();
			Con.Close();
		}

		private void searchbind () {
			ds =new DataSet();
			sql="select a.id as id, a.article_name as article_name,b.sort as sort,a.look_count as look_count,a.addtime as addtime,a.iscmd as cmd1 from article a,sorts b where a.from_sortid=b.id";
			// The keyword goes in as a positional ? parameter, while the category value is
			// appended after int.Parse, which throws on a non-numeric value.
			if(keyword.Text.Trim()!="") sql=sql+" and a.article_name like ?";
			if(article_sort.SelectedItem.Value !="0") sql=sql+" and a.from_sortid="+int.Parse(this.article_sort.SelectedItem.Value );
			Con.Open();
			adcmd=new OleDbDataAdapter(sql,Con);
			// Wrapping the keyword in % makes LIKE match it anywhere in the title.
			if(keyword.Text.Trim()!="") adcmd.SelectCommand.Parameters.Add("@keyword",OleDbType.VarWChar).Value="%"+keyword.Text.Trim()+"%";
			adcmd.Fill(ds,pageIndex,allsoft.PageSize,"pagedata");
			adcmd.Fill(ds,"tb1");
			allsoft.VirtualItemCount= ds.Tables["tb1"].Rows.Count;
			if(pageIndex>0 && pageIndex>=allsoft.VirtualItemCount) {allsoft.CurrentPageIndex--;pageIndex-=allsoft.PageSize;adcmd.Fill(ds,pageIndex,allsoft.PageSize,"pagedata");}
			allsoft.DataSource=ds.Tables["pagedata"];
			dt=ds.Tables["pagedata"];
			dt.Columns.Add("iscmd",typeof(string));
			for(i=0;i<dt.Rows.Count;i++) {
				drw=dt.Rows[i];
				if((bool)drw["cmd1"]){
					drw["iscmd"]="取消";
				} else {
					drw["iscmd"]="推荐";
				}
				if(drw["article_name"].ToString().Length>21) {
					drw["article_name"]=drw["article_name"].ToString().Remove(21,drw["article_name"].ToString().Length-21)+"...";
				}
				// Highlighting runs after truncation, so a keyword that was cut off by the
				// 21-character limit is not marked.
				if(keyword.Text.Trim()!="") {
					drw["article_name"]=drw["article_name"].ToString().Replace(keyword.Text.Trim(),"<font color='#FF0000'>"+keyword.Text.Trim()+"</font>");
				}
			}
			dt.Columns.Remove("cmd1");
			while(true) {
				try {
					allsoft.DataBind();
				}
				catch {
					allsoft.CurrentPageIndex =allsoft.CurrentPageIndex -1;
					pageIndex=allsoft.PageSize*allsoft.CurrentPageIndex;
					continue;
				}
				break;
			}
			ds.Dispose();
			Con.Close();
		}

		public void soft_delete(object sender, DataGridCommandEventArgs e) {
			// The clicked row's DataKeys value selects both the article and its revert rows
			// (fromid); the two deletes run one after the other on the same open connection.
			sql="delete from article where id="+this.allsoft.DataKeys[e.Item.ItemIndex];
			Con.Open();
			cmd =new OleDbCommand (sql,Con);
			cmd.ExecuteNonQuery ();
			sql="delete from revert where fromid="+this.allsoft.DataKeys[e.Item.ItemIndex];
			cmd=new OleDbCommand (sql,Con);
			cmd.ExecuteNonQuery ();
			Con.Close();
			// The offset is recomputed from the current page so the same page is shown again; the
			// binders step back a page if it is now empty.
			pageIndex=allsoft.PageSize * allsoft.CurrentPageIndex ;
			if(keyword.Text.Trim()!="" || article_sort.SelectedItem.Value !="0") {
				searchbind ();
			} else {
				articlebind ();
			}
		}

		public void change_page(object sender, DataGridPageChangedEventArgs e) {
			allsoft.CurrentPageIndex =e.NewPageIndex ;
			pageIndex=allsoft.PageSize * allsoft.CurrentPageIndex ;
			if(keyword.Text.Trim()!="" || article_sort.SelectedItem.Value !="0") {
				searchbind ();
			} else {
				articlebind ();
			}		
		}

		private void add_article_Click(object sender, System.EventArgs e) {
			if(Page.IsValid) {
				// A new search always starts at page 0; searchbind adds no conditions when the
				// keyword is empty and the category is "0".
				allsoft.CurrentPageIndex=0;
				searchbind ();
			}
		}

		private void Cv_id_ServerValidate(object source, System.Web.UI.WebControls.ServerValidateEventArgs args) {
			string a=keyword.Text.Trim();
			// Keywords containing % or . fail validation, so add_article_Click does not search
			// while Page.IsValid is false.
			if(a.IndexOf("%")>=0 || a.IndexOf(".")>=0) {
				args.IsValid=false;
			} else {
				args.IsValid =true;
			}
		}

		private void selectall_Click(object sender, System.EventArgs e) {
			// Only rows currently rendered in the grid are ticked; no rebinding takes place.
			foreach (DataGridItem dgi in allsoft.Items) {
				CheckBox ck =(CheckBox)dgi.FindControl ("selects");
				ck.Checked =true;
			}
		}

		private void deleteall_Click(object sender, System.EventArgs e) {
			// Builds a comma-separated id list from the seleid label of each checked row, for
			// example "3,7,12"; when nothing is checked no delete or rebind happens.
			string toDel="";
			foreach (DataGridItem dgi in allsoft.Items) {
				CheckBox ck =(CheckBox)dgi.FindControl ("selects");
				if(ck.Checked) {
					if(toDel!="") toDel=toDel+","+((Label)dgi.FindControl ("seleid")).Text ;
					else toDel=((Label)dgi.FindControl ("seleid")).Text ;
				}
			}
			if(toDel!="") {
				// The same two deletes as soft_delete, applied to every listed id, followed by the
				// same rebinding of the current page.
				sql="delete from article where id in ("+toDel+")";
				Con.Open();
				cmd =new OleDbCommand (sql,Con);
				cmd.ExecuteNonQuery ();
				sql="delete from revert where fromid in ("+toDel+")";
				cmd=new OleDbCommand (sql,Con);
				cmd.ExecuteNonQuery ();
				Con.Close();
				pageIndex=allsoft.PageSize * allsoft.CurrentPageIndex ;
				if(keyword.Text.Trim()!="" || article_sort.SelectedItem.Value !="0") {
					searchbind ();
				} else {
					articlebind ();
				}
			}
		}
	}
}
