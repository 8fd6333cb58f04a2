/*
 * After the IP and admin-session gates, builds one HTML table of server facts from the request's
 * server variables and from Server and Session settings. The table goes into the ouput label on
 * every request, postbacks included.
 */
namespace gardavo.down_admin {
    using System;
    using System.Web.SessionState;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;

    /// <summary>
    /// server_check 的摘要说明。
    /// </summary>
    public class server_check : System.Web.UI.Page {
        
        protected System.Web.UI.WebControls.Label ouput;
        protected other ubbid = new other();
        
        private void Page_Load(object sender, EventArgs e) {
            // A blocked address is sent to the error page, and Response.End stops the request
            // before any server detail is written; a missing login goes to default.aspx the same
            // way.
            if (ubbid.check_ip(ubbid.getip())) {
                Response.Write("<script>alert(\"对不起,你的IP已被锁定\");window.location.href='../error.htm';</script>");
                Response.End();
            }
            else if (!ubbid.checkadmin(Session["username"], Session["ispass"])) {
                Response.Write("<script>alert(\"请先登陆\");window.location.href='default.aspx';</script>");
                Response.End();
            }
            // 在此处放置用户代码以初始化页面
            string output;
            output ="<table width='100%' border=0 align=center cellpadding=0 cellspacing=1 class='Tablebody'><tr align=center><td height=20 colspan=2 bgcolor=#ffffff>服务器环境检测</td></tr>";
            // Each value is concatenated into the markup as it comes, and a server variable that
            // is not set joins as an empty cell.
            output =output+"<tr bgcolor=#ffffff><td width=\"50%\" align=right>服务器名:</td><td>"+Request.ServerVariables["SERVER_NAME"]+"</td></tr>";
            output =output+"<tr bgcolor=#ffffff><td align=right>服务器IP:</td><td>"+Request.ServerVariables["LOCAL_ADDR"]+"</td></tr>";
            output =output+"<tr bgcolor=#ffffff><td align=right>服务器端口:</td><td>"+Request.ServerVariables["SERVER_PORT"]+"</td></tr>";
            output =output+"<tr bgcolor=#ffffff><td align=right>程序运行环境:</td><td>"+Request.ServerVariables["SERVER_SOFTWARE"]+"</td></tr>";
            // ScriptTimeout counts seconds and Session.Timeout counts minutes, which is why the
            // two rows carry different unit suffixes.
            output =output+"<tr bgcolor=#ffffff><td align=right>脚本超时时间:</td><td>"+Server.ScriptTimeout+"秒</td></tr>";
            output =output+"<tr bgcolor=#ffffff><td align=right>Session过期时间:</td><td>"+Session.Timeout+"分钟</td></tr>";
            // The physical path is found by mapping this script's own virtual path from
            // SCRIPT_NAME.
            output =output+"<tr bgcolor=#ffffff><td align=right>当前文件物理路径:</td><td>"+Server.MapPath(Request.ServerVariables["SCRIPT_NAME"])+"</td></tr>";
            output =output+"<tr bgcolor=#ffffff><td align=right>服务器CPU数量:</td><td>"+Request.ServerVariables["NUMBER_OF_PROCESSORS"]+"个</td></tr>";
            output =output+"<tr bgcolor=#ffffff><td align=right>服务器操作系统:</td><td>"+Request.ServerVariables["OS"]+"</td></tr></table>";
            ouput.Text=output;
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
    }
}
