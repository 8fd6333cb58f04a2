/*
 * Lets a logged-in administrator view, page through, add and delete entries in the lockip table of
 * blocked addresses. Page_Load first ends the response for a caller that ubbid.check_ip flags or
 * that ubbid.checkadmin rejects, then binds the grid only on the first request. Adding goes
 * through the validators, including Cv_id, which rejects an address already in the table, and both
 * adding and deleting rebind the grid. Paging is done by hand: allipbind loads just the current
 * page's rows and sets the grid's virtual item count from a full count of the table.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
//引入名空间
namespace gardavo.down_admin
{
	/// <summary>
	/// lockip 的摘要说明。
	/// </summary>
	public class lockip : Basic_class
	{
	

		//声明变量
		protected RequiredFieldValidator checkname;
		protected ValidationSummary show_error;
		protected CustomValidator Cv_id;
		protected System.Web.UI.WebControls.DataGrid allip;
		protected System.Web.UI.WebControls.TextBox ipaddress;
		protected System.Web.UI.WebControls.Button add_ip;
	
		protected String sql;
		/// <summary>
		/// Row offset of the first row on the current grid page, PageSize times CurrentPageIndex.
		/// </summary>
		protected int startIndex=0;
		protected other ubbid=new other();
		protected System.Web.UI.WebControls.RegularExpressionValidator RegularExpressionValidator1;
		protected System.Web.UI.WebControls.TextBox Textbox1;
	
		private void Page_Load(object sender, System.EventArgs e)
		{
			if (ubbid.check_ip(ubbid.getip())) 
			{
				Response.Write("<script>alert(\"对不起,你的IP已被锁定\");window.location.href='../error.htm';</script>");
				Response.End();
			}
			else if (ubbid.checkadmin(Session["username"],Session["ispass"])==false)
			{
				Response.Write("<script>alert(\"请先登陆\");window.location.href='default.aspx';</script>");
				Response.End();
			}
			if (IsPostBack!=true)		
			{
				//当页面第一次加载时显示
				allipbind();
			}
		}
		
	

		
		/// <summary>
		/// 列表显示所有锁定的IP
		/// </summary>
		private void allipbind()
		{
			ds=new DataSet();
			//锁定IP列表查询
			startIndex=allip.PageSize * allip.CurrentPageIndex;
			sql="select id,ip from lockip order by id";
			//产生数据集
			Cmd=new SqlDataAdapter(sql,Con);
			// The "curdata" table gets only one page of rows, starting at startIndex, while "tb1"
			// gets every row so its count can drive the pager.
			Cmd.Fill(ds,startIndex,allip.PageSize,"curdata");
			Cmd.Fill(ds,"tb1");
			allip.VirtualItemCount=ds.Tables["tb1"].Rows.Count;
			// When the current page has fallen past the end, for example PageSize 10 on page index
			// 2 gives offset 20 but only 20 rows remain after a delete, the page steps back to
			// index 1, offset 10, and that page is loaded.
			if(startIndex>0 && startIndex>=allip.VirtualItemCount) {allip.CurrentPageIndex--;startIndex-=allip.PageSize;Cmd.Fill(ds,startIndex,allip.PageSize,"curdata");}
			allip.DataSource=ds.Tables["curdata"];
			// Each time DataBind throws, the page index is lowered by one and binding is tried
			// again until it succeeds.
			bool done=false;
			while(!done)
            {
				try
				{
					allip.DataBind();
					done=true;
				}
				catch
				{
					allip.CurrentPageIndex=allip.CurrentPageIndex-1;
				}
			}
			ds.Dispose();
			
		}
	
		public void change_page(object sender, System.Web.UI.WebControls.DataGridPageChangedEventArgs e)
		{
			// The offset set here is computed again by allipbind from the new page index.
			allip.CurrentPageIndex = e.NewPageIndex;
			startIndex=allip.PageSize * allip.CurrentPageIndex;
			allipbind(); 	
		}	
	  
		/// <summary>
		/// 删除锁定的IP
		/// </summary>
		public void allip_delete(object sender, System.Web.UI.WebControls.DataGridCommandEventArgs e)
		{
			// The grid's DataKeys supply the lockip id of the clicked row; rebinding afterwards
			// lets a now-empty last page step back.
			sql="delete from lockip where id="+(int)allip.DataKeys[e.Item.ItemIndex];
		    //进行删除
			cmd=new SqlCommand(sql,Con);
			Con.Open();
			cmd.ExecuteNonQuery();
			Con.Close();

			allipbind();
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
			this.add_ip.Click += new System.EventHandler(this.add_ip_Click);
			this.Cv_id.ServerValidate += new System.Web.UI.WebControls.ServerValidateEventHandler(this.Cv_id_ServerValidate);
			this.Load += new System.EventHandler(this.Page_Load);

		}

		private void Cv_id_ServerValidate(object source, System.Web.UI.WebControls.ServerValidateEventArgs args)
		{
			// Sets args.IsValid false when the trimmed address already has a row, so add_ip_Click,
			// which checks Page.IsValid, inserts no duplicate.
			sql="select id from lockip where ip=@ip";
			//首先读出相同编号的记录
			cmd=new SqlCommand(sql,Con);
			cmd.Parameters.Add(new SqlParameter("@ip",ipaddress.Text.Trim()));
			Con.Open();
			dr=cmd.ExecuteReader();
			if(dr.Read())
	     	{
		 		//存在则允许不通过
		 		args.IsValid=false;		
			}
				else
			{
		 		//不存在则允许通过
		 		args.IsValid=true;		
			}
		
			Con.Close();
		}

		private void add_ip_Click(object sender, System.EventArgs e)
		{
			if (Page.IsValid==true)
			{
				// The same trimmed text that Cv_id checked is what gets stored.
				sql="insert into lockip(ip) values(@ip)";

				cmd=new SqlCommand(sql,Con);
				cmd.Parameters.Add(new SqlParameter("@ip",ipaddress.Text.Trim()));
				Con.Open();
				cmd.ExecuteNonQuery();
				Con.Close();

				allipbind();
			}
		}
		#endregion

		public void pageset(object sender, System.Web.UI.WebControls.DataGridItemEventArgs e)
		{
			// Each grid item event is handed, together with the grid, to static_class.Set_Page.
			lorravio.class_data.static_class.Set_Page(e,allip);
		}

	}
}
