/*
 * Keeps the lockip table of blocked IP addresses, behind the same IP and admin-session gates as
 * the other admin pages. allipbind loads one grid page into the curdata table and every row into
 * tb1 of the shared DataSet ds; tb1 is used only to give the grid its VirtualItemCount. New
 * addresses must pass Cv_id_ServerValidate, which refuses one already listed, before add_ip_Click
 * inserts them. Adding and deleting both end in allipbind, and pageset rewrites the pager row's
 * labels.
 */
namespace gardavo.down_admin {
    using System.Data;
    using System.Data.OleDb;
    using System;
    using System.Web;
    using System.Web.SessionState;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;

    /// <summary>
    /// lockip 的摘要说明。
    /// </summary>
    public class lockip : System.Web.UI.Page {
        protected System.Web.UI.WebControls.RequiredFieldValidator checkname;
        protected System.Web.UI.WebControls.ValidationSummary show_error;
        protected System.Web.UI.WebControls.CustomValidator Cv_id;
        protected System.Web.UI.WebControls.DataGrid allip;
        protected System.Web.UI.WebControls.TextBox ipaddress;
        protected System.Web.UI.WebControls.Button add_ip;


        protected OleDbCommand cmd;
        protected OleDbDataReader dr;
        protected OleDbDataAdapter adcmd;
        protected string sql;
        protected System.Web.UI.WebControls.RegularExpressionValidator RegularExpressionValidator1;
        protected System.Web.UI.WebControls.TextBox Textbox1;

        private void Page_Load(object sender, System.EventArgs e) {
            // 在此处放置用户代码以初始化页面
            if (ubbid.check_ip(ubbid.getip()))//检查ip地址
            {
                Response.Write("<script>alert(\"对不起,你的IP已被锁定\");window.location.href='../error.htm';</script>");
                Response.End();
            }
            else if(!ubbid.checkadmin(Session["username"],Session["ispass"])) //检查登陆安全性
            {
                Response.Write("<script>alert(\"请先登陆\");window.location.href='default.aspx';</script>");
                Response.End();
            }
            //以下是真正的代码
            // 在此处放置用户代码以初始化页面
            if(!this.IsPostBack)
            {
                allipbind();
            }
        }
        
        private void allipbind()
        {
            // startIndex is the first row of the current page: for example, PageSize 10 at
            // CurrentPageIndex 2 gives 20, so rows 20 to 29 land in curdata.
            startIndex=this.allip.PageSize*this.allip.CurrentPageIndex;
            sql = "select id,ip from lockip order by id";
            adcmd =new OleDbDataAdapter(sql,Con);
            adcmd.Fill(ds,startIndex,this.allip.PageSize,"curdata");
            adcmd.Fill(ds,"tb1");
            this.allip.VirtualItemCount=ds.Tables["tb1"].Rows.Count;
            // If the page now starts past the end, the grid steps back one page. For example,
            // deleting the only row of the last page takes 21 rows down to 20 with a start of 20,
            // so the start moves to 10. The first fill added no rows, so refilling curdata holds
            // just that earlier page.
            if(startIndex>0 && startIndex>=this.allip.VirtualItemCount) {this.allip.CurrentPageIndex--;startIndex-=this.allip.PageSize;adcmd.Fill(ds,startIndex,this.allip.PageSize,"curdata");}
            this.allip.DataSource=ds.Tables["curdata"];
            // Any exception from DataBind moves the grid back one page and tries again, so an
            // out-of-range page index settles on a lower page.
            while (true) 
		    {
				try {	
					this.allip.DataBind();
					break;
				} 
				catch {   
					this.allip.CurrentPageIndex-=1;
					continue;
				}
			}
        }
        public void change_page(Object sender,DataGridPageChangedEventArgs e)
        {
            this.allip.CurrentPageIndex=e.NewPageIndex;
            // allipbind works startIndex out again from the new page index, so the value set here
            // is overwritten.
            startIndex=this.allip.PageSize*this.allip.CurrentPageIndex;
            allipbind();
        }
        public void allip_delete(Object sender,DataGridCommandEventArgs e)
        {
            // The row's DataKeys value is the lockip id. Rebinding after the delete lets allipbind
            // step back a page if this one has emptied.
            sql="delete from lockip where id="+(int)allip.DataKeys[e.Item.ItemIndex];
            cmd =new OleDbCommand(sql,Con);
            Con.Open();
            cmd.ExecuteNonQuery();
            Con.Close();
            allipbind();
        }
        #region Web 窗体设计器生成的代码
        override protected void OnInit(EventArgs e) {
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
        private void InitializeComponent(){
            this.add_ip.Click += new System.EventHandler(this.add_ip_Click);
            this.Cv_id.ServerValidate += new System.Web.UI.WebControls.ServerValidateEventHandler(this.Cv_id_ServerValidate);
            this.Load += new System.EventHandler(this.Page_Load);

        }
        #endregion

        private void Cv_id_ServerValidate(object source, System.Web.UI.WebControls.ServerValidateEventArgs args) {
            // The address is trimmed both here and in add_ip_Click, so the check and the insert
            // use the same value; any existing row makes the page invalid.
            this.sql="select id from lockip where ip=?";
            cmd=new OleDbCommand(sql,Con);
            cmd.Parameters.Add(new OleDbParameter("@ip",this.ipaddress.Text.Trim()));
            Con.Open();
            dr=cmd.ExecuteReader();
            if(dr.Read())
            {
                args.IsValid=false;
            }
            else
            {
                args.IsValid=true;
            }
            Con.Close();
        }

        private void add_ip_Click(object sender, System.EventArgs e) {
            // 在此处添加事件处理程序
            if(Page.IsValid)
            {
                sql="insert into lockip(ip) values(?)";
                cmd=new OleDbCommand(sql,Con);
                cmd.Parameters.Add(new OleDbParameter("@ip",this.ipaddress.Text.Trim()));
                Con.Open();
                cmd.ExecuteNonQuery();
                Con.Close();
                allipbind();
            }
        }

        public void pageset(Object sender,DataGridItemEventArgs e) 
		{
			ListItemType ItemType=e.Item.ItemType;    
			if(ItemType==ListItemType.Pager)   
			{     
                // Controls[0] of the pager item is its single cell, and the added label shows the
                // total page count after the page entries.
                TableCell pager=(TableCell)e.Item.Controls[0];    
				Label totalItems=new Label();    
                totalItems.EnableViewState=false;   
				pager.Controls.Add(totalItems);    
				totalItems.Text="&nbsp;&nbsp;&nbsp;&nbsp;共有"+allip.PageCount+"页";   
				// Stepping by 2 skips the separators between entries. Link buttons get square
				// brackets, and any other control is taken as a Label and gets wording around its
				// number.
				for(int i=0;i<pager.Controls.Count;i+=2)  
				{      
					object o=pager.Controls[i];     
					if(o is LinkButton)      
					{       
						LinkButton p=(LinkButton)o;       
						p.Text="["+p.Text+"]";      
					}      
					else     
					{       
						Label myl=(Label)o;       
						myl.Text="第"+myl.Text+"页";      
					}     
				}
            }
        }
		protected OleDbConnection Con=new OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;Data Source="+System.Web.HttpContext.Current.Server.MapPath("../"+System.Configuration.ConfigurationSettings.AppSettings["SqlConn"]));
		protected DataSet ds=new DataSet();
		protected int startIndex=0;
        protected other ubbid=new other();
	}
}
