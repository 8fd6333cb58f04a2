/*
 * Changes the signed-in administrator's password. Page_Load only runs the IP and session gates.
 * Once the validators pass, login_Click looks up the userdata row for Session username, compares
 * MD5 hashes of the old password, counts failures in errorcount and writes the new hash on
 * success. Whatever the outcome, the session is cleared at the end and a script sends the browser
 * to default.aspx, so the user must sign in again.
 */
namespace gardavo.down_admin {
    using System.Data.OleDb;
    using System.Web.Security;
    using System;
    using System.Web;
    using System.Web.SessionState;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;
    public class updatepwd : System.Web.UI.Page {
        protected System.Web.UI.WebControls.Button login;
        protected System.Web.UI.WebControls.RequiredFieldValidator Requiredfieldvalidator2;
        protected System.Web.UI.WebControls.RequiredFieldValidator Requiredfieldvalidator1;
        protected System.Web.UI.WebControls.TextBox oldpwd;
        protected System.Web.UI.WebControls.TextBox pwd1;
        protected System.Web.UI.WebControls.TextBox pwd2;
        protected System.Web.UI.WebControls.ValidationSummary ValidationSummary1;


        protected OleDbCommand cmd;
        protected OleDbDataReader dr;
        protected string sql;
        protected int id;
protected System.Web.UI.WebControls.CompareValidator CompareValidator1;
        private void Page_Load(object sender, EventArgs e) {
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
            this.login.Click += new System.EventHandler(this.login_Click);
            this.Load += new System.EventHandler(this.Page_Load);

        }
        #endregion

        private void login_Click(object sender, System.EventArgs e) {
            if (!Page.IsValid) return;
            string pwd=this.oldpwd.Text;
            string newpwd=this.pwd1.Text;
            string outstring,backpwd;
            int errorcount=0,errormax=5;
            // HashPasswordForStoringInConfigFile gives an uppercase hex string, so admin_pwd must
            // be stored in that form for the comparison below to match.
            pwd=FormsAuthentication.HashPasswordForStoringInConfigFile(pwd,"MD5");
            sql="select id,errorcount,admin_pwd from userdata where admin_name=?";
            cmd=new OleDbCommand(sql,Con);
            cmd.Parameters.Add(new OleDbParameter("@admin_name",Session["username"].ToString()));
            Con.Open();
            dr=cmd.ExecuteReader();
            bool readok=true;
            // Only an exception from Read takes the failure path, which closes Con before anything
            // is read from dr.
            try{dr.Read();}
            catch{Con.Close();Response.Write("<script>alert(\"发生错误,密码修改失败\")</script>");readok=false;}
            if(readok)
            {
                id=(int)dr[0];
                errorcount=(int)dr[1];
                backpwd=dr[2].ToString();
                Con.Close();
                // With errormax at 5, five wrong old passwords raise errorcount from 0 to 5, and
                // from then on even the right one is refused without being compared.
                if(errorcount>=errormax)
                {
                    Response.Write("<script>alert(\"发生错误,密码修改失败\")</script>");
                }
                else if(backpwd!=pwd)
                {
                    // A wrong old password adds one to errorcount and shows the same alert as the
                    // other failures, so the causes look alike to the user.
                    sql="update userdata set errorcount=errorcount+1 where id="+id;
                    cmd=new OleDbCommand(sql,Con);
                    Con.Open();
                    cmd.ExecuteNonQuery();
                    Con.Close();
                    Response.Write("<script>alert(\"发生错误,密码修改失败\")</script>");
                }
                else
                {
                    newpwd=FormsAuthentication.HashPasswordForStoringInConfigFile(newpwd,"MD5");
                    // The new value is an MD5 hex string, so only hex digits are placed inside the
                    // quoted statement.
                    sql="update userdata set admin_pwd='"+newpwd+"' where id="+id;
                    cmd=new OleDbCommand(sql,Con);
                    Con.Open();
                    cmd.ExecuteNonQuery();
                    Con.Close();
                    outstring="<script language=javascript> alert(\"密码修改成功,请用新密码登陆\");window.location.href='default.aspx';</script>";
                    // This registers first under Setfirstfocus, so the later call with the same
                    // key is ignored, and on success this alert-and-redirect script is the one
                    // sent.
                    this.Page.RegisterStartupScript( "Setfirstfocus", outstring );
                }
            }
            // Both session values are cleared on every path, so the user is signed out whether or
            // not the change worked.
            Session["username"]=null;
            Session["ispass"]=null;
            outstring="<script language=javascript>window.location.href='default.aspx';</script>";
            this.Page.RegisterStartupScript("Setfirstfocus",outstring);
        }
        
        protected OleDbConnection Con=new OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;Data Source="+System.Web.HttpContext.Current.Server.MapPath("../"+System.Configuration.ConfigurationSettings.AppSettings["SqlConn"]));
        protected other ubbid=new other();
    }
}
