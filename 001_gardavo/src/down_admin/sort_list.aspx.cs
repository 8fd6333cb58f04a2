/*
 * After the IP and admin-session gates, lists every sorts row with typeid 1, in id order, as HTML
 * table rows in out_sort on each request. Each name links to add_soft.aspx with its id. Each row's
 * icon calls displaythis, which loads frame_type.aspx for that id into frame1.
 */
namespace gardavo.down_admin {
    using System.Data.OleDb;
    using System;
	using System.Configuration;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;

    /// <summary>
    /// sort_list 的摘要说明。
    /// </summary>
    public class sort_list : System.Web.UI.Page {
		protected OleDbCommand cmd;
		protected OleDbDataReader dr;
		protected string sql;
		public string out_sort;
        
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
			string liscript="<script language=javascript> function displaythis(frame_id){ frame1.location=\"frame_type.aspx?id=\"+frame_id;} </script>";
			// The script is registered as a startup script under the key Setfirstfocus, so
			// registering it again in the same request adds it only once.
			this.Page.RegisterStartupScript( "Setfirstfocus", liscript );
            sql="select id,sort from sorts where typeid=1 order by id";
            Con.Open();
			cmd=new OleDbCommand(sql,Con);
			dr=cmd.ExecuteReader();
			while(dr.Read())
			{
				// out_sort starts as null, which string concatenation treats as empty, so the
				// first row needs no setup; column 0 must be an int id.
				out_sort=out_sort+"<tr><td bgcolor='#FFFFFF' align='center' height=20>&nbsp;<a title='请选择您要添加的对象后方可进入软件添加界面' href='add_soft.aspx?id="+(int)dr[0]+"'>"+dr[1].ToString()+"</a></td><td><a href='javascript:void(null)'><img alt='单击可以看到该栏目的相关分类' onclick=\"displaythis("+(int)dr[0]+")\" src='gif/filebox.gif' width=21 height=16 border=0></a></td></tr>";
			}
            Con.Close();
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
        private void InitializeComponent() {
            this.Load += new System.EventHandler(this.Page_Load);

        }
        #endregion
/// <summary>
/// The Jet OLE DB connection is opened and closed once around the reading loop.
/// </summary>
protected OleDbConnection Con=new OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;Data Source="+System.Web.HttpContext.Current.Server.MapPath("../"+ConfigurationSettings.AppSettings["SqlConn"]));
        protected other ubbid=new other();
    }
}
