/*
 * Renders one article category page. Page_Load validates typeid, reads the category name into
 * text1, and builds two HTML link lists: the most viewed articles into text2 and the recommended
 * ones into text3. articlebind fills the grid with one page of the category's articles, and
 * change_page moves the record offset in pageindex before binding again. pageset restyles the
 * pager row as it is created.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Configuration; 
namespace gardavo
{
	/// <summary>
	/// article 的摘要说明。
	/// </summary>
	public class article : System.Web.UI.Page
	{
		protected System.Data.DataSet ds=new DataSet();
		protected System.Web.UI.WebControls.DataGrid articlelist;
		protected System.Data.OleDb.OleDbCommand mycmd;
		protected System.Data.OleDb.OleDbDataReader dr;
		protected string sql;
		protected System.Data.OleDb.OleDbDataAdapter Cmd;
		protected int id;
		protected int i;
		protected int pageindex=0;
		protected System.Data.DataTable dt=new DataTable();
		protected System.Data.DataRow drw;
		public string text1;
		public string text2;
		public string text3;



		protected other idcheck=new other();
		private void Page_Load(object sender, System.EventArgs e)
		{
		
			System.Data.OleDb.OleDbConnection Con=new OleDbConnection(@"Provider=Microsoft.Jet.OLEDB.4.0;Data Source="+Server.MapPath(ConfigurationSettings.AppSettings["SqlConn"]));
			// A value rejected by idcheck.checkid sends the visitor to error.htm.
			// Response.Redirect ends the request there, so the queries below only run with a
			// parsed id.
			if(idcheck.checkid(Request.Params["typeid"]))
				id=int.Parse(Request.Params["typeid"]);
			else
				Response.Redirect("error.htm");
			sql="select sort from sorts where id="+id;
			Con.Open();
			mycmd=new OleDbCommand(sql,Con);
			dr=mycmd.ExecuteReader();
			if(dr.Read())
				text1=dr[0].ToString();
			Con.Close();
			sql=@"select top 10 a.id,a.article_name,a.look_count,b.sort from article a,sorts b where a.from_sortid=b.id order by look_count desc";
			Con.Open();
			mycmd=new OleDbCommand(sql,Con);
			dr=mycmd.ExecuteReader();
			// Jet's TOP 10 also returns rows tied with the tenth, so the counter i caps the list
			// at ten links.
			i=10;
			string name;
			while (dr.Read()&&i>0)
			{
				i--;
				name=dr[1].ToString();
				// Long titles are cut for display. For example, a 20-character title keeps its
				// first 15 characters plus "...", while the tooltip keeps the full encoded title.
				if(name.Length>15)
					name=name.Remove(15,name.Length-15)+"...";
				text2+="&nbsp;&nbsp;<a title='文章标题:"+Server.HtmlEncode(dr[1].ToString())+"<br>所属栏目:"+Server.HtmlEncode(dr[3].ToString())+"<br>查看次数:"+dr[2].ToString()+"' href='article_show.aspx?id="+dr[0].ToString()+"'>"+Server.HtmlEncode(name)+"</a><br>";
		
			}
			Con.Close();
			sql=@"select top 10 a.id,a.article_name,a.look_count,b.sort  from article a,sorts b where iscmd=true and a.from_sortid=b.id order by look_count desc";
			Con.Open();
			mycmd=new OleDbCommand(sql,Con);
			dr=mycmd.ExecuteReader();
			i=10;
			while (dr.Read()&&i>0)
			{
				i--;
				name=dr[1].ToString();
				if(name.Length>15)
					name=name.Remove(15,name.Length-15)+"...";
				text3+="&nbsp;&nbsp;<a title='文章标题:"+Server.HtmlEncode(dr[1].ToString())+"<br>所属栏目:"+Server.HtmlEncode(dr[3].ToString())+"<br>查看次数:"+dr[2].ToString()+"' href='article_show.aspx?id="+dr[0].ToString()+"'>"+Server.HtmlEncode(name)+"</a><br>";
		
			}
			Con.Close();

			// Only the first request binds here; on postbacks the binding is left to change_page.
			if(!IsPostBack)
				articlebind();
		}
		   

	


		private void articlebind()
		{
			System.Data.OleDb.OleDbConnection Con=new OleDbConnection(@"Provider=Microsoft.Jet.OLEDB.4.0;Data Source="+Server.MapPath(ConfigurationSettings.AppSettings["SqlConn"]));
			sql=@"select id,article_name,addtime,look_count,difficulty from article where from_sortid="+id+" order by addtime desc";
			Cmd=new OleDbDataAdapter(sql,Con);
			// This Fill overload copies only PageSize rows, starting at record pageindex, into the
			// table "thispage". For example, PageSize 10 and pageindex 20 load rows 21 to 30.
			Cmd.Fill(ds,pageindex,articlelist.PageSize,"thispage");
		
			// A second, full Fill gives the total row count, which tells the grid through
			// VirtualItemCount how many pages exist.
			Cmd.Fill(ds,"tb1");
			articlelist.VirtualItemCount=ds.Tables["tb1"].Rows.Count;
			articlelist.DataSource=ds.Tables["thispage"];

            dt=ds.Tables["thispage"];
			
		
			for(i=0;i<dt.Rows.Count;i++)
			{
				drw=dt.Rows[i];
				// Names are shortened in the bound table itself, to 18 characters plus "...",
				// before DataBind renders them.
				if(drw["article_name"].ToString().Length>18)
					drw["article_name"]=drw["article_name"].ToString().Remove(18,drw["article_name"].ToString().Length-18)+"...";
			}
		
		
			articlelist.DataBind();

		}
		public void change_page(object sender,DataGridPageChangedEventArgs e)
		{
		

			articlelist.CurrentPageIndex=e.NewPageIndex;
			// Turns the page number into a record offset: with PageSize 10, page index 2 gives
			// offset 20.
			pageindex=articlelist.PageSize*articlelist.CurrentPageIndex;

			articlebind();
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
		public void pageset(object sender,DataGridItemEventArgs e)
		{    
			
			ListItemType  item=e.Item.ItemType;
			if (item==ListItemType.Pager)
			{
				TableCell pagetable=(TableCell)e.Item.Controls[0];

				Label pageall =new Label();
				pageall.EnableViewState=false;	
				pagetable.Controls.Add(pageall);
				pageall.Text="&nbsp;&nbsp;&nbsp;&nbsp;共"+articlelist.PageCount+"页";
				// Visits only the controls at even positions. Links are wrapped in brackets, and
				// any other entry is cast to Label and shown in red page text.
				for (int i=0;i<pagetable.Controls.Count;i+=2)
				{
					Object o=pagetable.Controls[i];
					if (o is System.Web.UI.WebControls.LinkButton)
					{
						
						LinkButton g=(LinkButton)o;
						g.Text="["+g.Text+"]";
					}
					else
					{
						
						Label m=(Label)o;
						m.Text="<font color=\"#FF0000\">第"+m.Text+"页</font>";

					}
					
				}
			
			
			}

		
		}
		
	}
}
