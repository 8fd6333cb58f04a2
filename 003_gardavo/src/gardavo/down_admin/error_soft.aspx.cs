/*
 * Lists soft rows with a non-empty errormsg in a paged DataGrid, joined to their sort name, newest
 * first. An admin can delete a row together with its down_addr entries, or clear its errormsg.
 * Each of these actions, and each page change, sets startIndex from the grid's page size and
 * current page and then calls allsoftbind to reload.
 */
using System;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace gardavo.down_admin
{
	/// <summary>
	/// error_soft 的摘要说明。
	/// </summary>
	public class error_soft : Basic_class
	{
		protected System.Web.UI.WebControls.DataGrid allsoft;

		protected other ubbid=new other();
		protected string sql;
		/// <summary>
		/// The offset of the first row on the shown page. It starts at 0 on every request and is
		/// set by the handlers before they rebind.
		/// </summary>
		protected int startIndex=0;
		protected int i;

		private void Page_Load(object sender, System.EventArgs e)
		{
			if (ubbid.check_ip(ubbid.getip()))
			{
				Response.Write("<script>alert(\"对不起,你的IP已被锁定\");window.location.href=\'../error.htm\';</script>");
				Response.End();
			}
			else
			{
				if (!ubbid.checkadmin(Session["username"],Session["ispass"]))
				{
					Response.Write("<script>alert(\"请先登陆\");window.location.href=\'default.aspx\';</script>");
					Response.End();
				}
			}
			if (!IsPostBack)
			{
				//下载管理
				allsoftbind();
			}
		}
		//分页显示程序MYPAGER	
		private void allsoftbind()
		{
			sql="select a.id as id,a.soft_names as soft_name,a.addtime as addtime,a.from_type as typename,a.errormsg as errormsg,b.sort as sort from soft a,sorts b where a.from_sortid=b.id and errormsg<>'' order by a.addtime desc";
			ds=new DataSet();
			this.Cmd=new System.Data.SqlClient.SqlDataAdapter(sql,Con);
			// This Fill puts only the current page's rows into curdata. The second Fill loads
			// every matching row into tb1 just to count them for VirtualItemCount.
			this.Cmd.Fill(ds,this.startIndex,this.allsoft.PageSize,"curdata");	
			this.Cmd.Fill(ds,"tb1");
			this.allsoft.VirtualItemCount=ds.Tables["tb1"].Rows.Count;
			// When a delete empties the last page, the grid steps back one page and refills
			// curdata. E.g. with page size 10 and 21 rows, deleting the only row on page 3 leaves
			// startIndex 20 and a count of 20, so rows 10–19 are loaded.
			if(this.startIndex>0 && this.startIndex>=this.allsoft.VirtualItemCount) {this.allsoft.CurrentPageIndex--;this.startIndex-=this.allsoft.PageSize;this.Cmd.Fill(ds,this.startIndex,this.allsoft.PageSize,"curdata");}
			this.allsoft.DataSource=ds.Tables["curdata"];
			this.allsoft.DataBind();
			ds.Dispose();

		}
		//删除软件的过程
		public void soft_delete(object sender,System.Web.UI.WebControls.DataGridCommandEventArgs e)
		{
			// The key comes from DataKeys for the clicked item. The soft row is deleted first and
			// then its down_addr rows, on the same open connection.
			sql="delete from soft where id="+Convert.ToInt32(allsoft.DataKeys[e.Item.ItemIndex]);
			cmd=new System.Data.SqlClient.SqlCommand(sql,Con);
			Con.Open();
			cmd.ExecuteNonQuery();

			//删除下载地址
			sql="delete from down_addr where from_softid="+Convert.ToInt32(allsoft.DataKeys[e.Item.ItemIndex]);
			cmd=new System.Data.SqlClient.SqlCommand(sql,Con);
			cmd.ExecuteNonQuery();
			Con.Close();
			// Reload stays on the current page, e.g. page index 2 with size 10 gives offset 20.
			startIndex= allsoft.PageSize * allsoft.CurrentPageIndex;
			allsoftbind();
		}

		public void soft_edit(object sender,System.Web.UI.WebControls.DataGridCommandEventArgs e)
		{
			// An empty errormsg removes the row from this list, because allsoftbind selects only
			// errormsg<>''.
			sql="update soft set errormsg='' where id="+Convert.ToInt32(allsoft.DataKeys[e.Item.ItemIndex]);
			cmd=new System.Data.SqlClient.SqlCommand(sql,Con);
			Con.Open();
			cmd.ExecuteNonQuery();
			Con.Close();
			startIndex= allsoft.PageSize * allsoft.CurrentPageIndex;
			allsoftbind();
		}
				//分页设置
		public void pageset(object sender,System.Web.UI.WebControls.DataGridItemEventArgs e)
		{
			int j;		
			System.Web.UI.WebControls.ListItemType itemType=e.Item.ItemType;
			if(itemType == System.Web.UI.WebControls.ListItemType.Footer)
			{
				// In the footer cell, page numbers that are LinkButtons get brackets and a Label
				// gets the page wording; j steps by 2 to skip the controls in between.
				System.Web.UI.WebControls.TableCell pager=(System.Web.UI.WebControls.TableCell)e.Item.Controls[0];

				Label pageStat=new Label();
				pageStat.EnableViewState=false;
				pager.Controls.Add(pageStat);

				pageStat.Text="&nbsp;&nbsp;&nbsp;&nbsp;共有"+this.allsoft.PageCount+"页";

				for(j=0;j<pager.Controls.Count;j+=2)
				{
					if(pager.Controls[j] is LinkButton)
					{
						LinkButton l=(LinkButton)pager.Controls[j];                          
						
						l.Text="["+l.Text+"]";

					}
					else
					{
						Label l=(Label)pager.Controls[j];
						l.Text="第"+l.Text+"页";
					}
				}
			}
		}
		//改换页数
		public void change_page(object sender,System.Web.UI.WebControls.DataGridPageChangedEventArgs e)
		{
			// NewPageIndex is stored first so the offset matches it, e.g. index 1 with size 20
			// starts at row 20.
			this.allsoft.CurrentPageIndex=e.NewPageIndex;
			startIndex= allsoft.PageSize * allsoft.CurrentPageIndex;
			allsoftbind();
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
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
	}
}
