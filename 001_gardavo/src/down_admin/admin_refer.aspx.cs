/*
 * Admin page for the replies in the revert table, joined to their articles. Page_Load stops the
 * response when the IP check flags the caller or the session is not an admin, and binds the grid
 * only on a first request. allrevertbind queries the replies, optionally filtered by a keyword,
 * fills one page plus a full copy used for the count, shortens the texts and binds them. When the
 * requested page lies past the end, it steps back a page. Search, paging, single delete and
 * checkbox delete all end by rebinding at the current row offset. All handlers share Con, opening
 * and closing it around each use.
 */
namespace gardavo.down_admin
{
	using System;
	using System.Data;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	using System.Data.OleDb;
	using System.Configuration;

	public class admin_refer : System.Web.UI.Page
	{
		protected OleDbConnection Con=new OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;Data Source="
			+HttpContext.Current.Server.MapPath("../"+ConfigurationSettings.AppSettings["SqlConn"]));
		protected other ubbid=new other();
		protected OleDbCommand cmd;
		protected OleDbDataReader dr;
		protected DataSet ds;
		protected OleDbDataAdapter adcmd;
		protected TextBox Textbox1;
		protected TextBox keyword;
		protected string sql;
		protected int pageIndex=0;
		protected string js;
		protected Button add_article;
		protected int i;
		protected CustomValidator Cv_id;
		protected Button selectall;
		protected Button deleteall;
		protected DataGrid allrevert;
		protected ValidationSummary show_error;
		protected DataRow drw;
		protected DataTable dt;
		
		private void Page_Load(object sender, System.EventArgs e)
		{
			// When check_ip returns true, the alert script sends the browser to the error page and
			// Response.End stops the request. The admin session check only runs otherwise.
			if(ubbid.check_ip(ubbid.getip()))
			{
				Response.Write("<script>alert(\"对不起,你的IP已被锁定\");window.location.href='../error.htm';</script>");
				Response.End();
			}
			else if(ubbid.checkadmin(Session["username"],Session["ispass"])==false)
			{
				Response.Write("<script>alert(\"请先登陆\");window.location.href='default.aspx';</script>");
				Response.End();
			}
			
			if(!IsPostBack)
				allrevertbind();
		}
		
		private void allrevertbind()
		{
			sql="select r.id as id,r.rebody as allbody,r.retime as retime,r.ip as ip,a.article_name as article_name from article a,revert r where r.fromid=a.id";
			if(keyword.Text.Trim().Length>0)
			{
				// The ? is a positional placeholder. OleDbCommand binds parameters by order, so
				// the name "@keyword" below has no effect on the match.
				sql=sql+" and r.rebody like ?";
			}
			sql=sql+" order by a.id";
			adcmd=new OleDbDataAdapter(sql,Con);
			if(keyword.Text.Trim().Length>0)
			{
				// The keyword is wrapped in % on both sides for a contains match, so "abc" becomes
				// "%abc%".
				adcmd.SelectCommand.Parameters.Add("@keyword",OleDbType.VarWChar).Value="%"+keyword.Text.Trim()+"%";
			}
			// The connection is opened once here so that both Fill calls in every pass of the loop
			// reuse it. It is closed after the loop.
			Con.Open();
			while(true)
			{
				ds=new DataSet();
				dt=new DataTable();
				adcmd.Fill(ds,pageIndex,allrevert.PageSize,"thispage");
				adcmd.Fill(ds,"tb1");
				allrevert.VirtualItemCount=ds.Tables["tb1"].Rows.Count;
				// If the offset has reached the total row count, for example after deleting the
				// only row on the last page, the code steps back one page and refetches. Example:
				// 20 rows, PageSize 10, offset 20 gives page index 1 and offset 10. The
				// pageIndex>0 guard stops an empty table at page 0 from looping forever.
				if(pageIndex>0 && pageIndex>=allrevert.VirtualItemCount) {allrevert.CurrentPageIndex--;pageIndex-=allrevert.PageSize;continue;}
				allrevert.DataSource=ds.Tables["thispage"];
				dt=ds.Tables["thispage"];
				// The added rebody column holds the first 18 characters of allbody. article_name
				// is shortened to 18 characters in place.
				dt.Columns.Add("rebody",typeof(string));
				for(i=0;i<dt.Rows.Count;i++)
				{
					drw=dt.Rows[i];
					if(drw["allbody"].ToString().Length>18)
					{
						drw["rebody"]=drw["allbody"].ToString().Remove(18,drw["allbody"].ToString().Length-18);
					}
					else
					{
						drw["rebody"]=drw["allbody"].ToString();
					}
					if(drw["article_name"].ToString().Length>18)
					{
						drw["article_name"]=drw["article_name"].ToString().Remove(18,drw["article_name"].ToString().Length-18);
					}
				}
				// If DataBind throws, the catch block moves one page back and retries. On page 0
				// it instead writes a script that reloads this page, and then falls through to
				// break.
				try
				{
					allrevert.DataBind();
				}
				catch
				{
					if(allrevert.CurrentPageIndex>0)
					{
						allrevert.CurrentPageIndex=allrevert.CurrentPageIndex-1;
						pageIndex=(allrevert.PageSize)*(allrevert.CurrentPageIndex);
						continue;
					}
					else
					{
						Response.Write("<script>alert(\"发生错误,页面将重新导向\");window.location.href='admin_refer.aspx';</script>");
					}
				}
				break;
			}
			ds.Dispose();
			Con.Close();
		}

		public void change_page(object sender, DataGridPageChangedEventArgs e)
		{
			allrevert.CurrentPageIndex=e.NewPageIndex;	
			pageIndex=(allrevert.PageSize)*(allrevert.CurrentPageIndex);
			allrevertbind();
		}

		public void re_delete(object sender, DataGridCommandEventArgs e)
		{
			// DataKeys, indexed by the clicked row's ItemIndex, gives that row's stored key.
			sql="delete from revert where id="+allrevert.DataKeys[e.Item.ItemIndex];
			cmd=new OleDbCommand(sql,Con);
			Con.Open();
			cmd.ExecuteNonQuery();
			Con.Close();
			// Recomputing the offset from the current page keeps the grid on the same page.
			// allrevertbind steps back if that page is now empty.
			pageIndex=(allrevert.PageSize)*(allrevert.CurrentPageIndex);
			allrevertbind();
		}

		#region Web 窗体设计器生成的代码
		override protected void OnInit(EventArgs e)
		{
			// CODEGEN: 该调用是 ASP.NET Web 窗体设计器所必需的。
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		/// 设计器支持所需的方法 - 不要使用代码编辑器修改
		/// 此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{    
			this.add_article.Click += new System.EventHandler(this.add_article_Click);
			this.Cv_id.ServerValidate += new System.Web.UI.WebControls.ServerValidateEventHandler(this.Cv_id_ServerValidate);
			this.selectall.Click += new System.EventHandler(this.selectall_Click);
			this.deleteall.Click += new System.EventHandler(this.deleteall_Click);
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion

		private void Cv_id_ServerValidate(object source, System.Web.UI.WebControls.ServerValidateEventArgs args)
		{
			// Rejects keywords that contain "and" or "or" as whole words, or any "%". Since the
			// Regex is case-sensitive, "AND" passes, and "order" passes because \b needs a word
			// boundary after "or".
			if(System.Text.RegularExpressions.Regex.IsMatch(keyword.Text,@"\b(and|or)\b") || keyword.Text.IndexOf("%")>=0)
				args.IsValid=false;
			else
				args.IsValid=true;
		}

		private void add_article_Click(object sender, System.EventArgs e)
		{
			if(this.Page.IsValid)
			{
				// Resets the page to 0 so it matches the offset of 0 that pageIndex holds on this
				// request.
				allrevert.CurrentPageIndex=0;
				allrevertbind();
			}
		}

		private void selectall_Click(object sender, System.EventArgs e)
		{
			foreach(DataGridItem DGI in allrevert.Items)
			{
				CheckBox checkall=(CheckBox)DGI.FindControl("selects");
				checkall.Checked=true;
			}
		}

		private void deleteall_Click(object sender, System.EventArgs e)
		{
			// Collects the seleid label texts of the checked rows into a comma-separated list such
			// as "3,7,12". An empty list means nothing was checked, and no delete runs.
			string alldelete="";
			foreach(DataGridItem DGI in allrevert.Items)
			{
				CheckBox checkall=(CheckBox)DGI.FindControl("selects");
				if(checkall.Checked)
				{
					if(alldelete!="")
						alldelete=alldelete+","+((Label)DGI.FindControl("seleid")).Text;
					else
						alldelete=((Label)DGI.FindControl("seleid")).Text;
				}
			}
			if(alldelete!="")
			{
				sql="delete from revert where id in ("+alldelete+")";
				cmd=new OleDbCommand(sql,Con);
				Con.Open();
				cmd.ExecuteNonQuery();
				Con.Close();
				pageIndex=(allrevert.PageSize)*(allrevert.CurrentPageIndex);
				allrevertbind();
			}
		}
	}
}
