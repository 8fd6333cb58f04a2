/*
 * Builds the home page's category grid as one HTML string in the public field select. Page_Load
 * reads software categories (typeid 1) and then article categories (typeid 2), in listid order,
 * into list and list1: row 0 holds the id and row 1 the encoded name. Each category gets a cell
 * with a header link and up to ten of its newest entries. search_Click forwards a validated
 * keyword to search.aspx, after Cv_id has rejected keywords containing % or commas.
 */
using System;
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
	/// index 的摘要说明。
	/// </summary>
	public class index : System.Web.UI.Page
	{
		/// <summary>
		/// Captured once per request, so every date test and addtime filter on the page uses the
		/// same moment.
		/// </summary>
		protected System.DateTime nowtime=System.DateTime.Now;
		/// <summary>
		/// Each array holds at most 40 categories; a 41st row from sorts would throw
		/// IndexOutOfRangeException.
		/// </summary>
		protected string[,] list=new string[2,40];
		protected string[,] list1=new string[2,40];
		public string select;
		protected string sql;
        protected string color;
		protected int j;
		protected int i;
		protected int m;

		protected System.Data.OleDb.OleDbCommand mycmd;
		protected System.Data.OleDb.OleDbDataReader dr;
		protected System.Web.UI.WebControls.TextBox key_word;
		protected System.Web.UI.WebControls.DropDownList search_type;
		protected System.Web.UI.WebControls.RequiredFieldValidator checkwd;
		protected System.Web.UI.WebControls.ValidationSummary show_error;
		protected System.Web.UI.WebControls.ImageButton search;
		protected System.Web.UI.WebControls.TextBox Textbox1;
		protected System.Web.UI.WebControls.CustomValidator Cv_id;
		protected other myip=new other();


		private void Page_Load(object sender, System.EventArgs e)
		{

		
			System.Data.OleDb.OleDbConnection Con=new OleDbConnection(@"Provider=Microsoft.Jet.OLEDB.4.0;Data Source="+Server.MapPath(ConfigurationSettings.AppSettings["SqlConn"]));


			
			sql="select id,sort from sorts where typeid=1 and state>1 order by listid";
			Con.Open();
			mycmd=new OleDbCommand(sql,Con);
			dr=mycmd.ExecuteReader();
			j=0;
			while(dr.Read())
			{
				list[0,j]=dr[0].ToString();
				list[1,j]=Server.HtmlEncode(dr[1].ToString());
				j++;
			}
			Con.Close();
			
			for(i=0;i<j;i++)
			{
				// Cells are paired two to a table row. An even index closes the previous row and
				// opens a new one, and an odd index first adds a 1-pixel separator cell. For
				// example, categories 0 to 2 give the row {0, separator, 1} and then the row {2}.
				if(i%2==0)
					select+="</tr><tr>";
				else
					select+=@"<td width=1 background='images/xt1.jpg'></td>";
				select+=@"<td valign='top' width='50%' bgcolor=#ffffff><!--"+list1[1,i]+"--><TABLE width='100%' border=0 align=center cellPadding=0 cellSpacing=1 class='tablebody3'>";
				select+=@"<TBODY><TR><Th align=left width='75%'>&nbsp;&nbsp;&nbsp;"+list[1,i]+@"</Th><Th width='25%'><A ";
				select+=@" href=softlist.aspx?sortid="+list[0,i].ToString()+@"><IMG alt='更多"+list[1,i]+@"' src='images/new_more.gif' width=37 height=16 border=0></A></Th></TR></TBODY></TABLE>";


				select+=@"<TABLE cellSpacing=0 cellPadding=3 width='100%' align=center border=0><TBODY>";
				
				
				sql="select top 10 id,soft_names,from_type,typeid,addtime from soft where from_sortid="+int.Parse(list[0,i])+" order by addtime desc";
				Con.Open();
				
				mycmd=new OleDbCommand(sql,Con);
				dr=mycmd.ExecuteReader();

				// This first query only tests whether the category has any entries; an empty
				// category gets a notice instead of a list.
				if(!dr.Read())
				{
				
					select+="<tr><td>对不起,暂无程序提供下载!</td></tr>";
					select+="<tr><td height=5></td></tr>";
					Con.Close();
				}
				else
				{
					Con.Close();
	
					// The listing query also drops entries whose addtime lies after nowtime,
					// passed as a Jet #…# date literal.
					sql="select top 10 id,soft_names,from_type,typeid,addtime from soft where from_sortid="+int.Parse(list[0,i])
						+" and addtime<=#"+nowtime+"# order by addtime desc";

					Con.Open();
				
					mycmd=new OleDbCommand(sql,Con);
					dr=mycmd.ExecuteReader();
					// m caps the loop at ten rows, since Jet's TOP 10 can return more when addtime
					// values tie at the tenth.
					m=10;
					DateTime dr_addtime;
					string str;
					while (dr.Read()&&m>0)
					{
						m--;
						dr_addtime=(DateTime)dr[4];
						// Entries added on the same calendar day as nowtime get a red date; older
						// ones get grey.
						if(dr_addtime.ToString("d")==nowtime.ToString("d"))
							color="#FF0000";
						else
							color="#999999";
						str=dr[1].ToString();
						// Software names are cut to 15 characters with no ellipsis, and the full
						// name stays in the title tooltip.
						if(str.Length>15)
							str=str.Remove(15,str.Length-15);
							select+=@"<TR><TD style='FONT-SIZE: 9pt; LINE-HEIGHT: 100%'>&nbsp;[<A href=sort_list.aspx?sortid="+dr[3].ToString()+">"+Server.HtmlEncode(dr[2].ToString())+@"</A>] <A class=TableLink title='"+Server.HtmlEncode(dr[1].ToString())+@"' href='show.aspx?id="+dr[0]+@"' target=_blank>"+Server.HtmlEncode(str)+"</A>&nbsp;&nbsp;<FONT color="+color+">";
						
					                      		// The date is printed as month-day without zero
					                      		// padding; for example, month 3 and day 7 give
					                      		// [3-7].
					                      		select+="&nbsp;["+dr_addtime.Month+"-"+dr_addtime.Day+"]</FONT>";

						select+="<BR></TD></TR>";
				
					}
					select+="<tr><td height=5></td></tr>";			
					Con.Close();
		
				}
				select+=@"</TBODY></TABLE></td>";

			}

			sql="select id,sort from sorts where typeid=2 and state>1 order by listid";
			Con.Open();
			mycmd=new OleDbCommand(sql,Con);
			dr=mycmd.ExecuteReader();
			j=0;
			while(dr.Read())
			{
				list1[0,j]=dr[0].ToString();
				list1[1,j]=Server.HtmlEncode(dr[1].ToString());
				j++;
			}
			Con.Close();
			// Same two-per-row layout as the software section, but the header links to
			// article.aspx and entries link to article_show.aspx.
			for(i=0;i<j;i++)
			{
				if(i%2==0)
					select+="</tr><tr>";
				else
					select+="<td width=1 background='images/xt1.jpg'></td>";
				select+=@"<td valign='top' width='50%' bgcolor=#ffffff><!--"+list1[1,i]+"--><TABLE width='100%' border=0 align=center cellPadding=0 cellSpacing=1 class='tablebody3'>";
				select+=@"<TBODY><TR><Th align=left width='75%'>&nbsp;&nbsp;&nbsp;"+list1[1,i]+@"</Th><Th width='25%'><A title='更多"+list1[1,i]+@"' href="+@"article.aspx?typeid="+list1[0,i].ToString()+@"><IMG  src='images/new_more.gif' width=37 height=16 border=0></A></Th></TR></TBODY></TABLE>";

				select+=@"<TABLE cellSpacing=1 cellPadding=3 width='100%' align=center border=0 class='Tablebody'><TBODY>";
				
				
					
				sql="select id from article where from_sortid="+int.Parse(list1[0,i]);
				Con.Open();
					
				mycmd=new OleDbCommand(sql,Con);
				dr=mycmd.ExecuteReader();
				if(!dr.Read())	
				{
				
					select+="<tr><td bgcolor=#FFFFFF>暂无此类型技术文章!</td></tr>";
					select+="<tr><td height=5></td></tr>";
					Con.Close();
				}
				else
				{
					Con.Close();

					sql="select top 10 id,article_name,addtime from article where from_sortid="+int.Parse(list1[0,i])
						+" and addtime<=#"+nowtime+"# order by addtime desc";

					Con.Open();
				
					mycmd=new OleDbCommand(sql,Con);
					dr=mycmd.ExecuteReader();
					m=10;
					DateTime dr_addtime;
					string str;
					while (dr.Read()&&m>0)
					{
						m--;
						dr_addtime=(DateTime)dr[2];
						if(dr_addtime.ToString("d")==nowtime.ToString("d"))
							color="#FF0000";
						else
							color="#999999";

						str=dr[1].ToString();
						if(str.Length>15)
							str=str.Remove(15,str.Length-15)+@"...";
						select+=@"<TR><TD style='FONT-SIZE: 9pt; LINE-HEIGHT: 100%' bgcolor=#FFFFFF>&nbsp;<img src='images/arrow.gif' width=8 height=7 border=0>&nbsp;<A class=TableLink title='"+Server.HtmlEncode(dr[1].ToString())+@"' href='article_show.aspx?id="+dr[0]+@"' target=_blank>"+Server.HtmlEncode(str)+"</A>&nbsp;&nbsp;<FONT color="+color+">";
						
						select+="&nbsp;["+dr_addtime.Month+"-"+dr_addtime.Day+"]</FONT>";

						select+="<BR></TD></TR>";
				
					}
					select+="<tr><td height=5></td></tr>";			
					Con.Close();
		
				}
				select+=@"</TBODY></TABLE></td>";

			}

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
			this.Cv_id.ServerValidate += new System.Web.UI.WebControls.ServerValidateEventHandler(this.Cv_id_ServerValidate);
			this.search.Click += new System.Web.UI.ImageClickEventHandler(this.search_Click);
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion

		private void search_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{
			// IsValid is false if any validator on the page failed, including Cv_id.
			if(Page.IsValid)
				Response.Redirect("search.aspx?keyword="+Server.UrlEncode(key_word.Text.Trim())+"&search_type="+search_type.SelectedItem.Value);
			
		}

		private void Cv_id_ServerValidate(object source, System.Web.UI.WebControls.ServerValidateEventArgs args)
		{
			string kw=key_word.Text.Trim();

			// Any other text, including an empty one, passes this check.
			if(kw.IndexOf("%")>=0||kw.IndexOf(",")>=0)
				args.IsValid=false;
			else
				args.IsValid=true;
		}

		
	}
}
