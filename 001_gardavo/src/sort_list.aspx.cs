/*
 * Lists the items of one subtype, where sortid names a type_sort row. Page_Load reads that row's
 * parent category into id and id1 and the names into text1 and text2. It then renders all subtypes
 * of the parent category, two per row, into output, and a top-15 list for the category into
 * hotdown. softlistbind fills one page of items that match both the subtype and the category and
 * whose addtime is not after nowtime. change_page moves the row offset, and pageset restyles the
 * pager. When sortid matches no row, output gets placeholder text and id stays 0, so the later
 * queries search from_sortid=0.
 */
namespace gardavo
{
	using System;
	using System.Data;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	using System.Data.OleDb;
	using System.Configuration;

	public class sort_list : System.Web.UI.Page
{
		protected System.Web.UI.WebControls.DataGrid softlist;
		protected OleDbConnection Con=new OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + HttpContext.Current.Server.MapPath(ConfigurationSettings.AppSettings["SqlConn"]));
		protected OleDbCommand mycmd;
		protected OleDbDataReader dr;
		protected DataSet ds=new DataSet();
		protected other idcheck=new other();
		protected string sql;
		protected int i=0;
		public string output;
		public string hotdown;
		public int pageindex=0;
		protected DateTime nowtime=DateTime.Now;
		protected OleDbDataAdapter Cmd;
		protected int id;
		protected int sortid;
        public int id1;
		public string text1;
        public string text2;
		protected HyperLink Hyperlink2;

		private void Page_Load(object sender, System.EventArgs e)
		{
			
			
			if(idcheck.checkid(Request.Params["sortid"])) sortid=int.Parse(Request.Params["sortid"]);
			else Response.Redirect("error.htm");

			sql="select a.from_sortid,a.type_name,b.id,b.sort from type_sort a,sorts b where a.from_sortid=b.id and a.id="+sortid;
			Con.Open();
			mycmd=new OleDbCommand(sql,Con);
			dr=mycmd.ExecuteReader();
			if(dr.Read())
			{
				// The (int) unboxing needs the columns to come back as 32-bit integers, or it
				// throws InvalidCastException. The join makes from_sortid equal to b.id, so id and
				// id1 hold the same category id.
				id=(int)dr[0];
				id1=(int)dr[2];
				text1=dr[3].ToString();
				text2=dr[1].ToString();
				Con.Close();
				sql="select id,type_name from type_sort where from_sortid="+id;
				Con.Open();
				mycmd=new OleDbCommand(sql,Con);
				dr=mycmd.ExecuteReader();
				while(dr.Read())
				{
					output=output+"<td HEIGHT=20 ALIGN=CENTER><a href='sort_list.aspx?sortid="+dr[0]+"'>"+HtmlText(dr[1])+"</a></td>";
					i=i+1;
					// After each second cell the row is closed, a two-column separator row is
					// added and a new row is opened.
					if(i%2==0)
						output=output+"</tr><tr><td height=1 background='images/line.gif' colspan=2></td></tr><tr>";			
				}
				Con.Close();
			}
			else
			{
				output="暂无分类";
				Con.Close();
			}
		
			sql="select TOP 15 a.id,a.soft_names,a.downcount,a.from_type,b.sort from soft a,sorts b where from_sortid="+id+" and a.from_sortid=b.id order by downcount desc";
			Con.Open();
			mycmd=new OleDbCommand(sql,Con);
			dr=mycmd.ExecuteReader();
			i=15;
			while(dr.Read() && i>0)
			{
				i=i-1;
				string text=dr[1].ToString();
				// Names over 11 characters are cut to 11, with no "..." added. The title tooltip
				// still shows the full name.
				if(text.Length>11)text=text.Remove(11,text.Length-11);
				hotdown=hotdown+"<tr><td height=20>&nbsp;&nbsp;<a title='软件名称:"+HtmlText(dr[1])+"<br>所属栏目:"+HtmlText(dr[4])+"<br>分类:"+HtmlText(dr[3])+"<br>下载次数:"+HtmlText(dr[2])+"' href='show.aspx?id="+dr[0].ToString()+"'>"+HtmlText(text)+"</a>- - </td></tr>";
			}
			Con.Close();
			
			if(!IsPostBack)
				softlistbind();
		}
		private static string HtmlText(object value)
		{
			return HttpUtility.HtmlEncode(value.ToString()).Replace("'","&#39;");
		}

		private void softlistbind()
		{
			// Both filters are needed: typeid picks the subtype and from_sortid the parent
			// category. Items dated after nowtime are left out.
			sql="select id,soft_names,addtime,softsize,soft_garde from soft where typeid="+sortid+" and from_sortid="+id+" and addtime<=#"+nowtime+"# order by addtime desc";
			Cmd=new OleDbDataAdapter(sql,Con);
			// One page of rows starting at the offset goes into "thispage". The full result goes
			// into "tb1" only to count rows for VirtualItemCount.
			Cmd.Fill(ds,pageindex,softlist.PageSize,"thispage");
			Cmd.Fill(ds,"tb1");
			softlist.VirtualItemCount=ds.Tables["tb1"].Rows.Count;
			softlist.DataSource=ds.Tables["thispage"].DefaultView;
			softlist.DataBind();
		}
		public void change_page(object sender, DataGridPageChangedEventArgs e)
		{
			softlist.CurrentPageIndex=e.NewPageIndex;	
			// Offset equals page index times page size, so page 3 with PageSize 10 starts at row
			// 30.
			pageindex=(softlist.CurrentPageIndex)*(softlist.PageSize);
			softlistbind();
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
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion

		/// <summary>
		/// For the pager row, adds a total-page label, brackets the page links, and shows the
		/// current page in red. Stepping by 2 skips the controls between page entries.
		/// </summary>
		public void pageset(object sender, DataGridItemEventArgs e)
		{
			if(e.Item.ItemType==ListItemType.Pager)
			{
				TableCell pager;
				pager=((TableCell)(e.Item.Controls[0]));
				Label pp=new Label();
				pp.EnableViewState=false;
				pager.Controls.Add(pp);

				pp.Text="&nbsp;&nbsp;&nbsp;&nbsp;共"+softlist.PageCount+"页";
				for(int i=0;i<pager.Controls.Count;i+=2)
				{
					Object pc=pager.Controls[i];
					if(pc is LinkButton)
					{
						LinkButton link=(LinkButton)pc;
						link.Text="["+link.Text+"]";
					}
					else
					{
						Label label=(Label)pager.Controls[i];
						label.Text="<font color=\"#FF0000\">第"+label.Text+"页</font>";
					}
				}
			}
		}
	}
}
