/*
 * Shows and resets a text log whose path comes from the logfile app setting, behind the usual IP
 * and admin-session gates. On first load, log_show reads the whole file into the logshow label as
 * HTML and adds a download link. clear_log_Click overwrites the file with a single start line and
 * then shows it again.
 */
namespace gardavo.down_admin {
    using System.Configuration;
    using System;
    using System.IO;
    using System.Text;
    using System.Web;
    using System.Web.SessionState;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;

    /// <summary>
    /// log_look 的摘要说明。
    /// </summary>
    public class log_look : System.Web.UI.Page {
        protected System.Web.UI.WebControls.Button clear_log;
        protected StreamWriter fs;
        protected string logfile=ConfigurationSettings.AppSettings["logfile"];
        protected System.Web.UI.WebControls.Label logshow;
        protected StreamReader rs;

        private void Page_Load(object sender, EventArgs e) {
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
                log_show();
            }
			
			
        }
        
        private void log_show() {
            // The file is read in the system's default ANSI code page, and each line is joined
            // with a <br>; Peek returns -1 at end of file, which ends the loop.
            rs=new StreamReader(Server.MapPath(logfile),System.Text.Encoding.Default);
            string linestr="<strong>登陆日志</strong><br>";
            while(rs.Peek()>-1)
            {
                linestr=linestr+rs.ReadLine()+"<br>";
            }
            rs.Close();
            // The link uses the raw logfile setting, not the mapped path, so it resolves relative
            // to this page's URL.
            linestr=linestr+"<br>*注若日志太多了,可能会影响到日志写入的速度,建议将日志下载到自己电脑上,再清除服务器上的日志.<br><a href=\""+logfile+"\">下载日志</a>(<FONT color=#ff6633>不能直接下载请点鼠标右键,选择目标另存为</FONT>)";
            logshow.Text=linestr;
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
            this.clear_log.Click += new System.EventHandler(this.clear_log_Click);
            this.Load += new System.EventHandler(this.Page_Load);

        }
        #endregion

        private void clear_log_Click(object sender, System.EventArgs e) {
            // 在此处添加事件处理程序
            fs=new StreamWriter(Server.MapPath(logfile),false,System.Text.Encoding.Default);
            fs.WriteLine(DateTime.Now+"开始统计:");
            fs.Close();
            log_show();
        }
            protected other ubbid=new other();
	}
}
