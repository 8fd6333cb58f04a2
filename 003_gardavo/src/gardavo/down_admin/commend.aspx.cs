/*
 * Admin popup that toggles the iscmd flag of one article row picked by the id query value. Locked
 * IPs and missing admin sessions get a window-closing alert. On first load the radio list is set
 * from the stored flag, and a selection change writes 1 or 0 back and closes the window.
 */
namespace gardavo.down_admin
{
	using System;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;


	/// <summary>
	///		commend 的摘要说明。
	/// </summary>
	public class commend : Basic_class
	{
		protected System.Web.UI.WebControls.RadioButtonList RadioButtonList1;
		protected string sql;
		protected int id;
		protected other ubbid=new other ();
		private void Page_Load(object sender, System.EventArgs e)
		{
			if(ubbid.check_ip(ubbid.getip()))
			{
				Response.Write("<script>alert(\"对不起,你的IP已被锁定\");window.close();</script>");
				Response.End();
			}
			else if(!ubbid.checkadmin(Session["username"],Session["ispass"]))
			{
				Response.Write("<script>alert(\"请先登陆\");window.close();</script>");
				Response.End();
			}
			// Only an id accepted by checkid is parsed; anything else is redirected to the error
			// page.
			if ( ubbid.checkid(Request.Params["id"]))
			{
				id=Int32.Parse(Request.Params["id"].ToString());
			}
			else
			{
				Response.Redirect("../error.htm");
			}

			// Item 0 means recommended and item 1 not; skipping this on postback keeps the user's
			// new selection.
			if (!Page.IsPostBack)
			{
				sql="select iscmd from article where id="+id;
				cmd=new System.Data.SqlClient.SqlCommand (sql,Con);
				Con.Open ();
				dr=cmd.ExecuteReader ();
				if (dr.Read ())
				{
					if ((Boolean)dr[0])
					{
						RadioButtonList1.Items[0].Selected =true ;
					}
					else
					{
						RadioButtonList1.Items[1].Selected =true ;
					}
				}
				Con.Close();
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
			this.RadioButtonList1.SelectedIndexChanged += new System.EventHandler(this.RadioButtonList1_SelectedIndexChanged);
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion

		/// <summary>
		/// id is set by Page_Load earlier in the same postback.
		/// </summary>
		private void RadioButtonList1_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			int trecommend;
			if (RadioButtonList1.SelectedItem.Value=="1")
				trecommend=1;
			else
				trecommend=0;
			sql="update article set iscmd="+trecommend+" where id="+id;

			cmd=new System.Data.SqlClient.SqlCommand (sql,Con);
			Con.Open ();
			cmd.ExecuteNonQuery ();
			Con.Close();
			string scriptString;
			scriptString = "<script language=javascript> window.close();</script>";
			// Written straight into the response stream, so the close script arrives ahead of the
			// rendered page markup.
			Response.Write(scriptString);
		}

	}
}
