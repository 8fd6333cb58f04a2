/*
 * Searches either the soft or the article table with a LIKE match on a keyword, an optional
 * category and a type taken from the request. On a first load it binds the matches to one of two
 * grids with the keyword highlighted. Page_Load sets the shared sql and keywd fields that softbind
 * and articlebind then read. Submitting the form does not search directly: once the validators
 * pass, search_Click redirects to search.aspx with the inputs in the query string, and that new
 * request performs the search.
 */
namespace gardavo{
	using System;
	using System.Data;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	using System.Data.SqlClient;

	/// <summary>
	///		UserControl1 的摘要说明。
	/// </summary>
	public class search1 : Basic_class{
		protected System.Web.UI.WebControls.TextBox Textbox1;
		protected System.Web.UI.WebControls.TextBox key_word;
		protected System.Web.UI.WebControls.RequiredFieldValidator checkwd;
		protected System.Web.UI.WebControls.ValidationSummary show_error;
		protected System.Web.UI.WebControls.ImageButton search;
		protected System.Web.UI.WebControls.DataGrid softlist;
		protected System.Web.UI.WebControls.DataGrid articles;
		protected System.Web.UI.WebControls.DropDownList search_type;
		protected System.Web.UI.WebControls.DropDownList d_sort;
		protected System.Data.DataTable dt=new DataTable();
		
		protected string sql;
		protected string keywd;
		protected string id;
		protected string sortid;
		protected System.Data.DataRow drw;
		protected	int i=0;
		protected System.Web.UI.WebControls.CustomValidator Customvalidator1;
		protected System.Web.UI.HtmlControls.HtmlInputHidden sortvalue;
		protected System.Web.UI.WebControls.CustomValidator Cv_id;



		private void Page_Load(object sender, System.EventArgs e){
			// 在此处放置使用者代码以初始化页面
			keywd=Request.Params["keyword"];
			id=Request.Params["search_type"];
			sortid=Request.Params["sortid"];
			int ty;
			int typesort;
			// Convert.ToInt16 returns 0 for a missing parameter. A non-numeric value such as "abc"
			// or an out-of-range one such as "40000" throws and is also mapped to 0.
			try
			{
				ty=Convert.ToInt16(id);
			}
			catch
			{
				ty=0;
			}
			try
			{
				typesort=Convert.ToInt16(sortid);
			}
			catch
			{
				typesort=0;
			}
			sql=sql_char(keywd,ty,typesort);
			if(!IsPostBack)
			{
				if(sql!=null)
				{
					// Only the exact string "1" selects software; any other value, including a
					// missing one, shows articles.
					if(id=="1")
					{
						softbind();
					}
					else
					{
						articlebind();
					}
				}
			}
		}

		private void softbind()
		{
			ds=new System.Data.DataSet();
			Cmd=new System.Data.SqlClient.SqlDataAdapter(sql,Con);
			// The keyword is wrapped in % for a contains match, so "abc" becomes "%abc%".
			Cmd.SelectCommand.Parameters.Add("@keywd",System.Data.SqlDbType.NVarChar).Value="%"+keywd+"%";
			Cmd.Fill(ds,"tb1");
			softlist.DataSource =ds.Tables["tb1"].DefaultView;
			dt = ds.Tables["tb1"];
			for(i = 0;i< dt.Rows.Count; i++){
				drw = dt.Rows[i];
				// The name is HTML-encoded first, and each occurrence of the encoded keyword is
				// then wrapped in a red font tag. Replace is case-sensitive, so a match found in
				// different case stays plain. The edit shows because the grid reads the
				// DefaultView only at DataBind.
				drw["soft_names"]=HttpUtility.HtmlEncode(drw["soft_names"].ToString()).Replace(HttpUtility.HtmlEncode(keywd),"<font color='#FF0000'>"+HttpUtility.HtmlEncode(keywd)+"</font>");
			}
			softlist.DataBind();
			softlist.Visible=true;
			articles.Visible=false;
			ds.Dispose();
		}

		private void articlebind()
		{
			ds=new System.Data.DataSet();
			Cmd=new System.Data.SqlClient.SqlDataAdapter(sql,Con);
			Cmd.SelectCommand.Parameters.Add("@keywd",System.Data.SqlDbType.NVarChar).Value="%"+keywd+"%";
			Cmd.Fill(ds,"tb1");
			articles.DataSource =ds.Tables["tb1"].DefaultView;
			dt = ds.Tables["tb1"];
			for(i = 0;i< dt.Rows.Count; i++){
				drw = dt.Rows[i];
				drw["article_name"]=HttpUtility.HtmlEncode(drw["article_name"].ToString()).Replace(HttpUtility.HtmlEncode(keywd),"<font color='#FF0000'>"+HttpUtility.HtmlEncode(keywd)+"</font>");
			}
			articles.DataBind();
			articles.Visible=true;
			softlist.Visible=false;
			ds.Dispose();
		}

		private string sql_char(string keywd,int id,int sortid)
		{
			string sql;
			if(id==1)
			{
			// Only null takes the null case; an empty keyword still produces a query.
			switch(keywd)
			{

				case null:
					sql=null;
					break;
				default:
					sql="select id,soft_names,addtime,softsize,soft_garde from soft where soft_names like @keywd";
					if(sortid!=0)
					{
						sql=sql+" and from_sortid="+sortid;
					}
					sql=sql + " order by addtime desc";
					break;
			}
			}
			else{
				switch(keywd)
					{

						case null:
							sql=null;
							break;
						default:
							sql="select id,article_name,addtime,look_count,difficulty from article where article_name like @keywd";
							if(sortid!=0)
							{
								sql=sql+" and from_sortid="+sortid;
							}
							sql=sql + " order by addtime desc";
							break;
					}
			}
			return sql;
		}
		#region Web 窗体设计器生成的代码
		override protected void OnInit(EventArgs e){
			//
			// CODEGEN: 该调用是 ASP.NET Web 窗体设计器所必需的。
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		///		设计器支持所需的方法 - 不要使用代码编辑器
		///		修改此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{    
			this.Cv_id.ServerValidate += new System.Web.UI.WebControls.ServerValidateEventHandler(this.Cv_id_ServerValidate);
			this.Customvalidator1.ServerValidate += new System.Web.UI.WebControls.ServerValidateEventHandler(this.Customvalidator1_ServerValidate);
			this.search.Click += new System.Web.UI.ImageClickEventHandler(this.search_Click);
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion

		private void Cv_id_ServerValidate(object source, System.Web.UI.WebControls.ServerValidateEventArgs args)
		{
			string textv=key_word.Text.Trim();
			// The text is trimmed first, so only inner spaces count. A % is rejected because the
			// keyword becomes part of a LIKE pattern, where it would act as a wildcard.
			if(textv.IndexOf(" ")>=0 || textv.IndexOf(",")>=0 || textv.IndexOf("%")>=0){
				args.IsValid=false;
				return;
			}
			args.IsValid=true;
		}

		private void Customvalidator1_ServerValidate(object source, System.Web.UI.WebControls.ServerValidateEventArgs args)
		{
			// The value "0" counts as no search type chosen.
			if(search_type.SelectedItem.Value=="0")
			{
				args.IsValid=false;
				return;
			}
			args.IsValid=true;

		}
		

		private void search_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{
			if(Page.IsValid==true){
				// sortid comes from the hidden sortvalue field and is parsed by Page_Load on the
				// redirected request.
				string url="search.aspx?keyword="+Server.UrlEncode(key_word.Text.ToString().Trim())+"&search_type="+search_type.SelectedItem.Value+"&sortid="+sortvalue.Value.ToString();
				Response.Redirect(url);
			}
		}







}
}
