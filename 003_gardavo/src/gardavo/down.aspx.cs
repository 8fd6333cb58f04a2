/*
 * Builds a category page from the sortid query value. The softlist stored procedure supplies links
 * to all main categories plus an output text, and a SQL query supplies up to 15 of the category's
 * most-downloaded programs. Both are appended as HTML to the public strings output and hotdown. On
 * first load it records the visitor and binds the softlist grid one page at a time through the
 * set_sortpage procedure, and change_page stores a new page index and binds again. Page_Load sets
 * id on every request, before softlistbind or change_page can use it.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data;
using System.Data.SqlClient;

namespace gardavo
{
	public class down:Basic_class
	{
		/// <summary>
		/// i counts the cells written to output so that a row break follows every second cell, and
		/// the top-downloads loop reuses it as its row index.
		/// </summary>
		protected int i=0,pageindex=0;
		protected other idcheck=new other();
		protected string sql;
		protected System.DateTime nowtime=System.DateTime.Now;
		public string output;
		public string hotdown,text1;
		protected int id,id1,j;
		protected System.Web.UI.WebControls.DataGrid softlist;
		protected System.Web.UI.WebControls.HyperLink Hyperlink2;
		
		private void Page_Load(object sender, System.EventArgs e)
		{
			// A sortid that checkid rejects redirects to error.htm, which ends the request before
			// id is used.
			if(idcheck.checkid(Request.Params["sortid"]))
				id=int.Parse(Request.Params["sortid"]);
			else
				Response.Redirect("error.htm");
			//得到所有主目录
			ds=new DataSet();
			sql="softlist";
			mycmd=new SqlCommand(sql,Con);
			mycmd.Parameters.Add("@id",SqlDbType.Int,4);
			mycmd.Parameters["@id"].Value=id;
			mycmd.Parameters.Add("@text",SqlDbType.NVarChar,100);
			// @text is an output parameter, so its value is read only after Fill has run the
			// procedure.
			mycmd.Parameters["@text"].Direction=ParameterDirection.Output;				
			mycmd.CommandType=CommandType.StoredProcedure;	
			Cmd=new SqlDataAdapter(mycmd);
			Cmd.Fill(ds,"tb1");
			text1=mycmd.Parameters["@text"].Value.ToString();
			for(j=0;j<ds.Tables["tb1"].Rows.Count;j++) 
			{
				// Column 0 of each row is the category id used in the link and column 1 is its
				// label; both are HTML-encoded so they cannot close the single-quoted attribute.
				output+="<td HEIGHT=20 ALIGN=CENTER><a href='sort_list.aspx?sortid="+HtmlText(ds.Tables["tb1"].Rows[j][0])+"'>"+HtmlText(ds.Tables["tb1"].Rows[j][1])+"</a></td>";
				i++;
				// After every second cell the row is closed, a one-pixel separator row is added
				// and a new row is opened: with 5 categories the breaks follow cells 2 and 4, and
				// the fifth cell is left in an open row.
				if(i%2==0)
				{
					output+="</tr><tr><td height=1 background='images/line.gif' colspan=2></td></tr><tr>";
				}
			}
			ds.Dispose();

			//读取热门软件排行
			ds=new DataSet();
			// id is an int parsed above, so the concatenated filter holds only a number;
			// addtime<=getdate() leaves out programs dated later than now.
			sql="select TOP 15 a.id,a.soft_names,a.downcount,a.from_type,b.sort from soft a,sorts b where from_sortid="+id+" and a.from_sortid=b.id and a.addtime<=getdate() order by a.downcount desc";
			Cmd=new SqlDataAdapter(sql,Con);
			Cmd.Fill(ds);
			String c;
			for(i=0;i<ds.Tables[0].Rows.Count;i++) 
			{
				if(i>15)
				{
					break;
				}
				c=ds.Tables[0].Rows[i][1].ToString();
				// Names longer than 16 characters are cut to their first 16 plus "...", so a
				// 20-character name shows 16 characters and the ellipsis, while the title keeps
				// the full name.
				if(c.Length>16)
				{
					//只保留前16个字符
					c=c.Remove(16,c.Length-16)+"...";
				}
				hotdown+="<tr><td height=20>&nbsp;&nbsp;<a title='软件名称:"+HtmlText(HtmlText(ds.Tables[0].Rows[i][1]))+"<br>所属栏目:"+HtmlText(HtmlText(ds.Tables[0].Rows[i][4]))+"<br>所属类别:"+HtmlText(HtmlText(ds.Tables[0].Rows[i][3]))+"<br>下载次数:"+HtmlText(HtmlText(ds.Tables[0].Rows[i][2]))+"' href='show.aspx?id="+HtmlText(ds.Tables[0].Rows[i][0])+"'>"+HtmlText(c)+"</a></td></tr>";
			}
			ds.Dispose();

			// The visitor is recorded and the grid is bound only on first load; on postbacks the
			// grid is bound again only when change_page runs.
			if(!IsPostBack)
			{
                //记录在线人数
				idcheck.online(System.DateTime.Now,idcheck.getip());
				//显示软件下载列表
				softlistbind();
			}
		}
		
		private void softlistbind()
		{
			ds=new DataSet();
			sql="set_sortpage";
			mycmd=new SqlCommand(sql,Con);
			mycmd.Parameters.Add("@pageindex",SqlDbType.Int);
			// The grid's page index and page size go to the procedure, and the @allcount output
			// gives the total row count, which VirtualItemCount uses to size the pager.
			mycmd.Parameters["@pageindex"].Value=softlist.CurrentPageIndex;
			mycmd.Parameters.Add("@pagecount",SqlDbType.Int);
			mycmd.Parameters["@pagecount"].Value=softlist.PageSize;
			mycmd.Parameters.Add("@fromid",SqlDbType.Int);
			mycmd.Parameters["@fromid"].Value=id;
			mycmd.Parameters.Add("@allcount",SqlDbType.Int);
			mycmd.Parameters["@allcount"].Direction=ParameterDirection.Output;				
			mycmd.CommandType=CommandType.StoredProcedure;	
			Cmd=new SqlDataAdapter(mycmd);
			Cmd.Fill(ds,"tb1");
			softlist.VirtualItemCount=System.Convert.ToInt32(mycmd.Parameters["@allcount"].Value);
			softlist.DataSource=ds.Tables["tb1"];
			softlist.DataBind();
			ds.Dispose();
		}

		private static string HtmlText(object value)
		{
			// Converts any value, with null becoming an empty string, to HTML-encoded text and
			// also turns single quotes into &#39;, because the markup built here puts values
			// inside single-quoted attributes.
			return HttpUtility.HtmlEncode(Convert.ToString(value)).Replace("'","&#39;");
		}

		public void change_page(object sender, System.Web.UI.WebControls.DataGridPageChangedEventArgs e)
		{
			// The new index must be stored before binding so that softlistbind asks the procedure
			// for that page.
			softlist.CurrentPageIndex=e.NewPageIndex;
			softlistbind();
		}
		#region Web 窗体设计器生成的代码
		protected override void OnInit(EventArgs e)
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
			lorravio.class_data.static_class.Set_Page(e,softlist);
		}
	}
}
