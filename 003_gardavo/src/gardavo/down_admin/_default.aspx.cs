/*
 * Admin login page. Every load first turns away a locked client IP. It then shows the admin panels
 * when the session already carries a login, and the login panel otherwise. The login button reads
 * the account's failure counter from userdata and refuses accounts at five or more failures.
 * Otherwise it compares the MD5 hash of the typed password with the stored one. A match stores the
 * session keys, resets the counter and reveals the panels, while a wrong password for a known name
 * raises the counter. Every outcome except a lockout appends a line to the logfile path from app
 * settings.
 */
namespace gardavo.down_admin
{
    using System;
    using System.Data;
    using System.Web;
    using System.Web.UI.WebControls;
    using System.Web.UI.HtmlControls;
    using System.IO;


    /// <summary>
    ///		_default 的摘要说明。
    /// </summary>
    public class _default : Basic_class
    {
        protected System.Web.UI.WebControls.TextBox name;
        protected System.Web.UI.WebControls.TextBox pwd;
        protected System.Web.UI.WebControls.RequiredFieldValidator Requiredfieldvalidator2;
        protected System.Web.UI.WebControls.Button login;
        protected System.Web.UI.WebControls.ValidationSummary ValidationSummary1;

        protected string sql;
        protected System.Web.UI.WebControls.Panel showlogin;
        protected System.Web.UI.WebControls.Panel Panel1;
        protected int id;
        protected System.Web.UI.WebControls.RequiredFieldValidator Requiredfieldvalidator1;
        protected System.Web.UI.WebControls.Panel leftshow;
        /// <summary>
        /// Relative path from app settings; every write maps it with Server.MapPath and appends in
        /// the system default encoding.
        /// </summary>
        protected string log = System.Configuration.ConfigurationSettings.AppSettings["logfile"];
        protected other isadmin = new other();

        private void Page_Load(object sender, System.EventArgs e)
        {
            // Response.End stops the request here, so a locked IP never reaches the session check
            // or the button handler.
            if (isadmin.check_ip(isadmin.getip()))
            {
                Response.Write("<script>alert(\"对不起,你的IP已被锁定\");window.location.href='../error.htm';</script>");
                Response.End();
            }
            // These are the two session keys that login_Click sets after a password match.
            if (isadmin.checkadmin(Session["username"], Session["ispass"]))
            {

                Panel1.Visible = true;
                leftshow.Visible = true;
            }
            else
            {
                showlogin.Visible = true;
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
            this.login.Click += new System.EventHandler(this.login_Click);
            this.Load += new System.EventHandler(this.Page_Load);

        }
        #endregion

        /// <summary>
        /// Runs after Page_Load on the same postback. It makes two checks in order: the failure
        /// counter for the typed name, then the name and password hash together, each
        /// parameterised.
        /// </summary>
        private void login_Click(object sender, System.EventArgs e)
        {
            string admin_name, admin_pwd;
            admin_name = name.Text;
            admin_pwd = pwd.Text;
            string scriptString;
            Boolean isfind = false;
            int errorcount = 0;
            // Five failures lock the account: with errorcount at 4, one more wrong password leaves
            // 5-4-1 = 0 chances, and the next attempt stops at the lock check.
            int errormax = 5;
            sql = "select errorcount from userdata where admin_name=@admin_name";
            cmd = new System.Data.SqlClient.SqlCommand(sql, Con);
            cmd.Parameters.Add("@admin_name", System.Data.SqlDbType.NVarChar, 100);
            cmd.Parameters["@admin_name"].Value = admin_name;
            Con.Open();
            dr = cmd.ExecuteReader();
            // No row means the name is unknown; the attempt is logged here and isfind stays false,
            // so a later wrong password updates no counter.
            if (dr.Read())
            {
                errorcount = (int)dr[0];
                isfind = true;
            }
            else
            {
                StreamWriter sw = new StreamWriter(Server.MapPath(log), true, System.Text.Encoding.Default);
                sw.WriteLine("ip:" + isadmin.getip() + "在时间:" + System.DateTime.Now.ToString() + "使用非法用户名:" + admin_name + "登陆失败");
                sw.Close();
            }
            // Con is closed so the same connection object can be reopened for the password query.
            Con.Close();
            // A locked account is refused before the password is hashed, and no log line is
            // written for it.
            if (errorcount >= errormax)
            {
                scriptString = "<script language=javascript> alert(\"该管理员账号已被锁定\")</script>";
                this.Page.RegisterStartupScript("Setfirstfocus", scriptString);
                return;
            }
            // FormsAuthentication returns the MD5 digest as an uppercase hex string, so admin_pwd
            // in userdata must hold hashes in that form.
            admin_pwd = System.Web.Security.FormsAuthentication.HashPasswordForStoringInConfigFile(admin_pwd, "MD5");
            sql = "select admin_name from userdata where admin_name=@admin_name and  admin_pwd=@admin_pwd";
            cmd = new System.Data.SqlClient.SqlCommand(sql, Con);
            cmd.Parameters.Add("@admin_name", System.Data.SqlDbType.NVarChar, 100);
            cmd.Parameters["@admin_name"].Value = admin_name;
            cmd.Parameters.Add("@admin_pwd", System.Data.SqlDbType.NVarChar);
            cmd.Parameters["@admin_pwd"].Value = admin_pwd;
            Con.Open();
            dr = cmd.ExecuteReader();
            if (dr.Read())
            {
                // The stored name, not the typed text, goes into session, together with the ispass
                // flag that checkadmin receives on later loads.
                Session["username"] = dr[0].ToString();
                Session["ispass"] = "true";
                Con.Close();
                // A successful login clears the counter, so only consecutive failures lead to a
                // lock.
                sql = "update userdata set errorcount=0 where admin_name=@admin_name";
                cmd = new System.Data.SqlClient.SqlCommand(sql, Con);
                cmd.Parameters.Add("@admin_name", System.Data.SqlDbType.NVarChar);
                cmd.Parameters["@admin_name"].Value = admin_name;
                Con.Open();
                cmd.ExecuteNonQuery();
                Con.Close();
                // Page_Load already ran for this postback with the login panel showing, so the
                // panels are switched here directly.
                Panel1.Visible = true;
                leftshow.Visible = true;
                showlogin.Visible = false;
                StreamWriter sw = new StreamWriter(Server.MapPath(log), true, System.Text.Encoding.Default);
                sw.WriteLine("ip:" + isadmin.getip() + "在时间:" + System.DateTime.Now.ToString() + "使用合法用户名:" + admin_name + "登陆成功");
                sw.Close();
            }
            else
            {
                Con.Close();
                // Unknown names were already logged during the counter query and get no alert.
                if (isfind)
                {
                    sql = "update userdata set errorcount=errorcount+1 where admin_name=@admin_name";
                    cmd = new System.Data.SqlClient.SqlCommand(sql, Con);
                    cmd.Parameters.Add("@admin_name", System.Data.SqlDbType.NVarChar);
                    cmd.Parameters["@admin_name"].Value = admin_name;
                    Con.Open();
                    cmd.ExecuteNonQuery();
                    Con.Close();
                    // Remaining chances come from the counter read before the increment:
                    // errorcount 2 gives 5-2-1 = 2.
                    int ct = errormax - errorcount - 1;
                    scriptString = "<script language=javascript> alert(\"密码错误,你还有" + ct + "次机会\")</script>";
                    this.Page.RegisterStartupScript("Setfirstfocus", scriptString);
                    StreamWriter sw = new StreamWriter(Server.MapPath(log), true, System.Text.Encoding.Default);
                    sw.WriteLine("ip:" + isadmin.getip() + "在时间:" + System.DateTime.Now.ToString() + "使用合法用户名:" + admin_name + "和错误密码登陆失败");
                    sw.Close();
                }
            }
        }

    }
}
