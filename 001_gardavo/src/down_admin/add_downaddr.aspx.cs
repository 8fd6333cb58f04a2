/*
 * Admin page that lists, adds, edits and deletes the download addresses of one software item. The
 * item's id arrives in the id query parameter and must pass checkid. After the IP and admin
 * checks, addrlistbind loads that item's down_addr rows into the addrlist grid, newest first, on
 * the first visit and after every change. The grid's edit, update, cancel and delete handlers act
 * on the row whose key comes from DataKeys. add_address_Click inserts a new row tied to the same
 * id. While a row is being edited, the add form's validators and button are disabled so the grid
 * can post back without the add fields filled.
 */
using System;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.OleDb;
using System.Configuration;

namespace gardavo.down_admin
{
	/// <summary>
	/// add_downaddr 的摘要说明。
	/// </summary>
	public class add_downaddr : System.Web.UI.Page
	{
	protected OleDbConnection Con=new OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;Data Source="+HttpContext.Current.Server.MapPath("../"+System.Configuration.ConfigurationSettings.AppSettings["SqlConn"]));
		protected System.Web.UI.WebControls.Button add_address;
		protected System.Web.UI.WebControls.TextBox text1;
		protected System.Web.UI.WebControls.TextBox web_address;
		protected System.Web.UI.WebControls.DataGrid addrlist;
		protected System.Data.OleDb.OleDbCommand cmd;
		protected System.Data.OleDb.OleDbDataReader dr;
		protected System.Data.OleDb.OleDbDataAdapter adcmd;
		protected DataSet ds=new DataSet();
		protected string sql;
		protected int id;
        protected other ubbid =new other();
		protected System.Web.UI.WebControls.DropDownList down_head;
		protected System.Web.UI.WebControls.RequiredFieldValidator checkname;
		protected System.Web.UI.WebControls.RequiredFieldValidator rgaddr;
		protected System.Web.UI.WebControls.ValidationSummary show_error;

		private void Page_Load(object sender, System.EventArgs e)
		{
			// 在此处放置用户代码以初始化页面
			//以下代码用于权限检测
			if(ubbid.checkid(Request.Params["id"]))
			{
				// Parsed only after checkid accepts the value; otherwise Response.Redirect ends
				// the request before id is read.
				id=int.Parse(Request.Params["id"]);
			}
			else
			{
				Response.Redirect("../error.htm");
			}
			if(ubbid.check_ip(ubbid.getip()))
			{
				Response.Write("<script>alert(\"对不起,你的IP已被锁定\");window.location.href='../error.htm';</script>");
				Response.End();
			}
			else  if(!(ubbid.checkadmin(Session["username"],Session["ispass"])))
			{
			
				Response.Write("<script>alert(\"请先登陆\");window.location.href='default.aspx';</script>");
				Response.End();

			}
			if(!this.IsPostBack)
			{
				addrlistbind();
			}


		}
		void addrlistbind()
		{
			// Filters on the int id parsed in Page_Load and returns rows highest id first; the
			// grid binds to the default view of table tb1.
			sql="select id,down_text,dwon_addr from down_addr where from_softid="+id+" order by id desc";
			Con.Open();
			adcmd=new OleDbDataAdapter(sql,Con);
			adcmd.Fill(ds,"tb1");
			addrlist.DataSource=ds.Tables["tb1"].DefaultView;
			addrlist.DataBind();
			Con.Close();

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
			this.add_address.Click += new System.EventHandler(this.add_address_Click);
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion
		

		public void addr_edit(Object sender, DataGridCommandEventArgs e)
		{
			// Setting EditItemIndex and rebinding makes the clicked row render in edit mode. The
			// add form is switched off so its required-field validators do not block the save or
			// cancel postback.
			addrlist.EditItemIndex=e.Item.ItemIndex;
			addrlistbind();
			checkname.Enabled = false;
			rgaddr.Enabled = false;
			add_address.Enabled = false;
		 }
		public void addr_update(Object sender,DataGridCommandEventArgs e)
		{
			// The edited label and address boxes are the second control in each of the first two
			// cells of the row.
			TextBox text1=(TextBox)e.Item.Cells[0].Controls[1];
			TextBox text2=(TextBox)e.Item.Cells[1].Controls[1];
			if(text1.Text.Trim().Length<1||text2.Text.Trim().Length<1)
			{
				Response.Write("<script>alert(\"请填写完整再做修改\")</script>");
				checkname.Enabled = false;
				rgaddr.Enabled = false;
				// The row stays in edit mode after this alert, so the add form stays disabled as
				// well.
				add_address.Enabled = false;
			}
			else
			{
				
				// The row key is the grid's DataKeys entry for the edited item, cast to int. The
				// two text values go in as positional OleDb parameters in placeholder order.
				sql="update down_addr set down_text=@down_text,dwon_addr=@dwon_addr where id="+(int)addrlist.DataKeys[e.Item.ItemIndex];
				Con.Open();
				cmd=new OleDbCommand(sql,Con);
				cmd.Parameters.Add(new OleDbParameter("@down_text",OleDbType.VarChar));
				cmd.Parameters["@down_text"].Value=text1.Text.Trim();
				cmd.Parameters.Add(new OleDbParameter("@dwon_addr",OleDbType.VarChar));
				cmd.Parameters["@dwon_addr"].Value=text2.Text.Trim();
				cmd.ExecuteNonQuery();
				Con.Close();
				// Leaving edit mode and rebinding shows the saved values, after which the add form
				// is enabled again.
				addrlist.EditItemIndex=-1;
				addrlistbind();
				checkname.Enabled = true;
				rgaddr.Enabled = true;
				add_address.Enabled = true;
			}
			
		}
		public void addr_cancel(Object sender,DataGridCommandEventArgs e)
		{
			addrlist.EditItemIndex=-1;
			addrlistbind();
		}
		public void addr_delete(Object sender,DataGridCommandEventArgs e)
		{
			sql="delete from down_addr where id="+(int)addrlist.DataKeys[e.Item.ItemIndex];
			Response.Write(addrlist.DataKeys[e.Item.ItemIndex]);
			Con.Open();
			cmd=new OleDbCommand(sql,Con);
			cmd.ExecuteNonQuery();
			Con.Close();
			addrlistbind();
		}

		private void add_address_Click(object sender, System.EventArgs e)
		{
			//添加下载地址

			if(this.Page.IsValid)
			{
				string webaddr=down_head.SelectedItem.Text+web_address.Text.Trim();
				sql="insert into down_addr(down_text,dwon_addr,from_softid) values(@down_text,@dwon_addr,"+id+")";
				cmd=new OleDbCommand(sql,Con);
				cmd.Parameters.Add(new OleDbParameter("@down_text",OleDbType.VarChar));
				cmd.Parameters["@down_text"].Value=text1.Text.Trim();
				cmd.Parameters.Add(new OleDbParameter("@dwon_addr",OleDbType.VarChar));
				cmd.Parameters["@dwon_addr"].Value=webaddr;
				Con.Open();
				try
				{
					cmd.ExecuteNonQuery();
				}
				catch
				{
					// On failure only an alert is written; the fields are still cleared and the
					// list is rebound below.
					Response.Write("<script>alert(\"添加失败\")</script>");
				}

				Con.Close();
				text1.Text ="";
				web_address.Text ="";
				addrlistbind();

			}

		}

		public void pageset(Object sender, DataGridItemEventArgs e)
		{
			// 设置显示列表的验证
			if(e.Item.ItemType==ListItemType.EditItem)
			{
				// For the edit row only, required-field validators are added for Textbox2 in the
				// first cell and Textbox1 in the second. Display None means their messages appear
				// only through a validation summary such as show_error.
				RequiredFieldValidator fd1=new RequiredFieldValidator();
				fd1.ControlToValidate="Textbox2";
				fd1.Display=ValidatorDisplay.None ;
				fd1.ErrorMessage="下载标记不能为空";
				e.Item.Cells[0].Controls.Add(fd1);
				RequiredFieldValidator fd2=new RequiredFieldValidator();
				fd2.ControlToValidate="Textbox1";
				fd2.Display=ValidatorDisplay.None;
				fd2.ErrorMessage="下载地址不能为空";
				e.Item.Cells[1].Controls.Add(fd2);
			}



		}
	}
}
