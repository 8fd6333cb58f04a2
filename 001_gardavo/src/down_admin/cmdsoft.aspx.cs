/*
 * Popup for flipping the iscmd flag of one soft row, chosen by the "id" request parameter. On
 * first view it marks the first radio item when the flag is true and the second otherwise. When
 * the selection changes, the handler writes the chosen value back and registers a script that
 * closes the window. The IP and admin checks close the window instead of redirecting.
 */
using System;
using System.Data.OleDb; 
using System.Configuration;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Web;
namespace gardavo.down_admin
{
	/// <summary>
	/// cmdsoft 的摘要说明。
	/// </summary>
	public class cmdsoft : System.Web.UI.Page
	{

		protected System.Data.OleDb.OleDbConnection Con=new System.Data.OleDb.OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;Data Source="+HttpContext.Current.Server.MapPath("../"+ConfigurationSettings.AppSettings["SqlConn"]));
		protected System.Data.OleDb.OleDbCommand cmd;
		protected System.Data.OleDb.OleDbDataReader dr;
		protected other ubbid=new other();
		protected System.Web.UI.WebControls.RadioButtonList RadioButtonList1;
		protected string sql;
		protected int id;
	
		private void Page_Load(object sender, System.EventArgs e)
		{
			if (ubbid.check_ip(ubbid.getip()))
			{
				Response.Write("<script>alert(\"对不起,你的IP已被锁定\");window.close();</script>");
				Response.End();
			}
			else if(!ubbid.checkadmin(Session["username"],Session["ispass"]))
			{
				Response.Write("<script>alert(\"请先登陆\");window.close();</script>");
				Response.End();
			}		
			// Response.Redirect ends the response, so the rest of the page only runs with a valid
			// id.
			if(ubbid.checkid(Request.Params["id"]))
				id=int.Parse(Request.Params["id"]);
			else Response.Redirect("../error.htm");
			if(!IsPostBack)
			{
				sql="select iscmd from soft where id="+id;
				cmd=new System.Data.OleDb.OleDbCommand(sql,Con);
				Con.Open();
				dr=cmd.ExecuteReader();
				// When no soft row matches, neither radio item is selected.
				if(dr.Read())
				{
					if((bool)dr[0])
						RadioButtonList1.Items[0].Selected=true;
					else RadioButtonList1.Items[1].Selected=true;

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

		private void RadioButtonList1_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			bool isc;
			// Only the item whose Value is "1" means true; any other value stores false.
			if(RadioButtonList1.SelectedItem.Value=="1")
				isc=true;
			else isc=false;

			// The bool is concatenated as True or False, which Jet SQL reads as boolean literals.
			sql="update soft set iscmd="+isc+" where id="+id;
			cmd=new System.Data.OleDb.OleDbCommand(sql,Con);
			Con.Open();
			cmd.ExecuteNonQuery();
			Con.Close();
			// The close script is registered only after the update has run and Con is closed.
			string strCloseScript="<script language=javascript>window.close();</script>";
			Page.RegisterClientScriptBlock("Setfirstfocus",strCloseScript);
		}
	}
}
