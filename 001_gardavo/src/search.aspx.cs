/*
 * Searches software or articles by keyword, with an optional category filter. Page_Load reads
 * keyword, search_type and sortid from the request. sql_char turns them into query text, and on a
 * first, non-postback request softbind or articlebind fills one grid and highlights the keyword.
 * On postback the form only prepares a new search: changing the type reloads d_sort, validators
 * check the input, and search_Click redirects to a GET url. Results therefore always come from the
 * query string of a fresh request.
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
	/// search 的摘要说明。
	/// </summary>
	public class search1 : System.Web.UI.Page
	{
		protected DataSet ds=new DataSet();
		protected DataTable dt=new DataTable();
		protected System.Web.UI.WebControls.TextBox Textbox1;
		protected System.Web.UI.WebControls.TextBox key_word;
		protected System.Web.UI.WebControls.RequiredFieldValidator checkwd;
		protected System.Web.UI.WebControls.ValidationSummary show_error;
		protected System.Web.UI.WebControls.ImageButton search;
		protected System.Data.OleDb.OleDbConnection Con = new System.Data.OleDb.OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;Data Source="+System.Web.HttpContext.Current.Server.MapPath(ConfigurationSettings.AppSettings["SqlConn"]));
		protected System.Web.UI.WebControls.DataGrid softlist;
		protected System.Web.UI.WebControls.DataGrid articles;
		protected System.Web.UI.WebControls.DropDownList search_type;
		protected System.Data.OleDb.OleDbCommand mycmd;
		protected System.Data.OleDb.OleDbDataReader dr;
		protected System.Web.UI.WebControls.DropDownList d_sort;
		protected System.Data.OleDb.OleDbDataAdapter Cmd;
		protected string sql;
		protected string keywd;
		protected string id;
		protected string sortid;
		protected System.Data.DataRow drw;
		protected int i;
		protected System.Web.UI.WebControls.CustomValidator Customvalidator1;
		protected System.Web.UI.WebControls.CustomValidator Cv_id;


		private void Page_Load(object sender, System.EventArgs e)
		{		
			// Request.Params looks in the query string, form, cookies and server variables.
			keywd=Request.Params["keyword"];
			id=Request.Params["search_type"];
			sortid=Request.Params["sortid"];
			int id2,sortid2;
			// Convert.ToInt16 returns 0 for null. Text that is not a number or is out of range
			// throws, and the catch maps it to 0; for example "abc" and "70000" both become 0.
			try
			{
				id2=Convert.ToInt16(id);
			}
			catch
			{
				id2=0;
			}
			try
			{
				sortid2=Convert.ToInt16(sortid);
			}
			catch
			{
				sortid2=0;
			}
			sql=sql_char(keywd,id2,sortid2);
			// Results are bound only on a non-postback request with a keyword. Postbacks from the
			// form redirect instead.
			if((!IsPostBack) && (sql!=null))
			{
				// This compares the raw string, so any value other than "1", including a missing
				// one, binds articles.
				if(id=="1")
					softbind();
				else
					articlebind();
			}
		}
		
		private void softbind() 
		{
			Cmd=new OleDbDataAdapter(sql,Con);
			// OleDb parameters are positional, so this value fills the single ? in the query. The
			// % on each side makes it a contains match.
			Cmd.SelectCommand.Parameters.Add(new OleDbParameter("keyword","%"+keywd+"%"));
			Cmd.Fill(ds,"tb1");
			softlist.DataSource=ds.Tables["tb1"].DefaultView;
			dt=ds.Tables["tb1"];
			for(i=0;i<dt.Rows.Count;i++)
			{
				drw=dt.Rows[i];
				// Each exact, case-sensitive occurrence of the keyword in the name is wrapped in
				// red font markup, with the keyword HTML-encoded.
				drw["soft_names"]=drw["soft_names"].ToString().Replace(keywd,"<font color='#FF0000'>"+Server.HtmlEncode(keywd)+"</font>");
			}
			softlist.DataBind();
			softlist.Visible=true;
			articles.Visible=false;			
			ds.Dispose();
		}
		private void articlebind() 
		{
			Cmd=new OleDbDataAdapter(sql,Con);
			Cmd.SelectCommand.Parameters.Add(new OleDbParameter("keyword","%"+keywd+"%"));
			Cmd.Fill(ds,"tb1");
			articles.DataSource=ds.Tables["tb1"].DefaultView;
			dt=ds.Tables["tb1"];
			for(i=0;i<dt.Rows.Count;i++)
			{
				drw=dt.Rows[i];
				drw["article_name"]=drw["article_name"].ToString().Replace(keywd,"<font color='#FF0000'>"+Server.HtmlEncode(keywd)+"</font>");
			}
			articles.DataBind();
			articles.Visible=true;
			softlist.Visible=false;	
			ds.Dispose();
		}

		
		/// <summary>
		/// Returns null when there is no keyword, which stops any binding. id 1 selects the soft
		/// table and any other value the article table. For example, id=1 and sortid=5 give
		/// "...soft_names like ? and from_sortid=5 order by addtime desc". A sortid of 0 adds no
		/// filter.
		/// </summary>
		private string sql_char(string keywd,int id,int sortid) 
		{
			string sql;
			if(id==1)
			{
				if(keywd!=null)
				{
					sql="select id,soft_names,addtime,softsize,soft_garde from soft where soft_names like ?";
					if(sortid!=0)
						sql=sql+" and from_sortid="+sortid;
					sql=sql+" order by addtime desc";
				}
				else
					sql=null;				
			}
			else 
			{
				if(keywd!=null)
				{
					sql="select id,article_name,addtime,look_count,difficulty from article where article_name like ?";
					if(sortid!=0)
						sql=sql+" and from_sortid="+sortid;
					sql=sql+" order by addtime desc";
				}
				else
					sql=null;				
			}
			return sql;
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
			this.search_type.SelectedIndexChanged += new System.EventHandler(this.search_type_SelectedIndexChanged);
			this.Customvalidator1.ServerValidate += new System.Web.UI.WebControls.ServerValidateEventHandler(this.Customvalidator1_ServerValidate);
			this.search.Click += new System.Web.UI.ImageClickEventHandler(this.search_Click);
			this.ID = "search1";
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion

		private void search_type_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Any value other than "2" loads the typeid 1 categories. The two column orders
			// differ, but binding uses the field names, so order has no effect.
			if(search_type.SelectedItem.Value.ToString()!="2")
				sql="select id,sort from sorts where typeid=1 order by id";
			else
				sql="select sort,id from sorts where typeid=2 order by id";

			Con.Open();
			mycmd=new OleDbCommand(sql,Con);
			dr=mycmd.ExecuteReader();
			d_sort.DataSource=dr;
			d_sort.DataTextField="sort";
			d_sort.DataValueField="id";
			d_sort.DataBind();	
			// A placeholder with value "0" is appended after binding and selected. Submitting it
			// yields sortid 0, which sql_char treats as no filter.
			d_sort.Items.Add(new ListItem("-请选择-","0"));
			d_sort.Items[d_sort.Items.Count-1].Selected=true; 
			Con.Close();
		}

		private void Cv_id_ServerValidate(object source, System.Web.UI.WebControls.ServerValidateEventArgs args)
		{
			// The text is trimmed first, so leading and trailing spaces pass. A space, comma or %
			// anywhere inside fails validation.
			string strTemp=key_word.Text.Trim();
			if(strTemp.IndexOf(" ")>=0 || strTemp.IndexOf(",")>=0 || strTemp.IndexOf("%")>=0)
				 args.IsValid =false;
			else
				 args.IsValid =true;
		}

		private void Customvalidator1_ServerValidate(object source, System.Web.UI.WebControls.ServerValidateEventArgs args)
		{
			// The entry with value "0" is rejected, so a real search type must be chosen.
			if(search_type.SelectedItem.Value=="0") 
				args.IsValid =false;
			else
				args.IsValid =true;
		}

		private void search_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{
			// The redirect happens only when every validator on the page has passed.
			if(Page.IsValid)
			{
				// Only the keyword is URL-encoded. The other two values come from list item
				// values.
				string url="search.aspx?keyword="+Server.UrlEncode(key_word.Text.ToString().Trim())+"&search_type="+search_type.SelectedItem.Value+"&sortid="+d_sort.SelectedItem.Value;
				Response.Redirect(url);
			}
		}
	}
}
