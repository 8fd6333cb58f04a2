/*
 * A search form whose button, once the page validates, redirects to search.aspx with the
 * URL-encoded keyword and the chosen search type. Page_Load does nothing, so all behaviour sits in
 * the click and validator handlers.
 */
namespace lorravio{
	using System;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;

	/// <summary>
	///		UserControl1 的摘要说明。
	/// </summary>
	public class search : System.Web.UI.UserControl
	{
		protected System.Web.UI.WebControls.CustomValidator Cv_id;
		protected System.Web.UI.WebControls.TextBox Textbox1;
		protected System.Web.UI.WebControls.TextBox key_word;
		protected System.Web.UI.WebControls.RequiredFieldValidator checkwd;
		protected System.Web.UI.WebControls.ValidationSummary show_error;
		protected System.Web.UI.WebControls.ImageButton search1;
		protected System.Web.UI.WebControls.DropDownList search_type;
	
		protected string a="111";

		private void Page_Load(object sender, System.EventArgs e)
		{
			// 在此处放置使用者代码以初始化页面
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
			this.search1.Click += new System.Web.UI.ImageClickEventHandler(this.search1_Click);
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion

		private void search1_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{
			if(Page.IsValid==true){
				// No sortid is sent, so the receiving page gets only keyword and search_type.
				Response.Redirect("search.aspx?keyword="+Server.UrlEncode(key_word.Text.Trim())+"&search_type="+search_type.SelectedItem.Value);
			}
		}

		/// <summary>
		/// Rejects a trimmed keyword that contains % or a comma. Spaces are accepted here, unlike
		/// in the gardavo search control.
		/// </summary>
		private void Cv_id_ServerValidate(object source, System.Web.UI.WebControls.ServerValidateEventArgs args)
		{
			string textv=key_word.Text.Trim();
			if(textv.IndexOf("%")>=0 || textv.IndexOf(",")>=0)
			{
				args.IsValid=false;
			}
			else
			{
				args.IsValid=true;	
			}
		}




}
}
