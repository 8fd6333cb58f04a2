/*
 * Changes the logged-in administrator's password after checking the old one. login_Click hashes
 * the old password with MD5 and reads the account row named by the session username. It then
 * refuses the change once errorcount reaches the limit, counts a wrong old password against that
 * limit, or else stores the MD5 of the new password. Whatever the outcome, the session is cleared
 * and the browser is sent back to default.aspx to log in again.
 */
using System;
using System.Data.SqlClient;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
//加入名空间
namespace gardavo.down_admin
{
	/// <summary>
	/// updatepwd 的摘要说明。
	/// </summary>
	public class updatepwd : Basic_class
	{
	

		//声明变量
		protected System.Web.UI.WebControls.Button login;
		protected RequiredFieldValidator Requiredfieldvalidator2;
		protected RequiredFieldValidator Requiredfieldvalidator1;
		protected TextBox oldpwd;
		protected TextBox pwd1;
		protected TextBox pwd2;
		protected ValidationSummary ValidationSummary1;
		protected string sql;
		protected int id;
		protected other ubbid=new other();
		protected CompareValidator CompareValidator1;
		

		private void Page_Load(object sender, System.EventArgs e)
		{
			if (ubbid.check_ip(ubbid.getip())) 
			{
				Response.Write("<script>alert(\"对不起,你的IP已被锁定\");window.location.href='../error.htm';</script>");
				Response.End();
			}
			if (ubbid.checkadmin(Session["username"],Session["ispass"])==false)
			{
				Response.Write("<script>alert(\"请先登陆\");window.location.href='default.aspx';</script>");
				Response.End();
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

		private void login_Click(object sender, System.EventArgs e)
		{
			if(!Page.IsValid) return;
			//变量声明
			String      pwd;//旧密码
			String      newpwd;//新密码1
			String		JS;
			int         Loginerrorcount;//错误次数
			// Limit of five: with errorcount already at 4, one more wrong old password makes it 5,
			// and from then on even the correct password is refused.
			int			ok_count;//可以登陆的次数
			string		oldpass_true;//旧密码判断读出出来的数据
			bool		found;//是否读到账号记录
			
			//旧密码判断
			pwd=oldpwd.Text;
			//新密码判断
			newpwd = pwd1.Text;
			
			//允许登陆的最大次数
			ok_count=5;
		
			//MD5加密,用于比较
			pwd=FormsAuthentication.HashPasswordForStoringInConfigFile(pwd,"MD5"); 
			
			// The stored admin_pwd is compared by exact, case-sensitive string equality with the
			// uppercase hex hash that HashPasswordForStoringInConfigFile returns.
			sql="select id,errorcount,admin_pwd from userdata where admin_name=@name";
			//读出数据中的账号和错误次数进行比较
			cmd=new SqlCommand(sql,Con);
			cmd.Parameters.Add(new SqlParameter("@name",Session["username"].ToString()));
			Con.Open();
			dr=cmd.ExecuteReader();
			try
			{
				// A failing read is treated like a missing account and ends in the same error
				// alert.
				found=dr.Read();
			}
			catch
			{
				found=false;
			}
			if (!found)
			{
				Con.Close();
				Response.Write("<script>alert(\"发生错误,密码修改失败\")</script>");
			}
			else
			{
				// Column order follows the select, id, errorcount, admin_pwd; the connection is
				// closed before any update reuses it.
				id=(int)dr[0];//用于修改用
				//这是错误的字数
				Loginerrorcount=(int)dr[1];	
				//读出密码
				oldpass_true=dr[2].ToString();
				Con.Close();
				//错误此时大于等于可接受的次数
				if (Loginerrorcount>=ok_count)
				{
					Response.Write("<script>alert(\"发生错误,密码修改失败\")</script>");
				}//要判断错误次数
				else if (oldpass_true!=pwd)		
				{
			
					//账号错误则错误次数加1
					sql="update userdata set errorcount=errorcount+1 where id="+id;

					cmd=new SqlCommand(sql,Con);
					Con.Open();
					cmd.ExecuteNonQuery();
					Con.Close();

				
					Response.Write("<script>alert(\"发生错误,密码修改失败\")</script>");
				}
				else 			
				{
					//如果旧密码正确则修改
					//新密码改为加密形式
					newpwd=FormsAuthentication.HashPasswordForStoringInConfigFile(newpwd,"MD5"); 
		
					//修改密码
					sql="update userdata set admin_pwd=@pwd where id="+id;

					cmd=new SqlCommand(sql,Con);
					cmd.Parameters.Add(new SqlParameter("@pwd",newpwd));
					Con.Open();
					cmd.ExecuteNonQuery();
					Con.Close();
			
					JS="<script language=javascript> alert(\"密码修改成功,请用新密码登陆\");window.location.href='default.aspx';</script>";
					// Registered under the same key as the redirect at the end; since a key
					// already registered is not added again, on success this alert-and-redirect
					// script is the one sent.
					this.Page.RegisterStartupScript("Setfirstfocus", JS);        
			
				}
			}

			//不管怎么样都得注销掉,因为程序已经执行了登陆动作
			Session["username"]=null;
			Session["ispass"]=null;
			JS="<script language=javascript>window.location.href='default.aspx';</script>";
			// On the failure paths this redirect is the only script under the key, and the alert
			// written with Response.Write appears ahead of the page markup.
			this.Page.RegisterStartupScript("Setfirstfocus", JS);        
		}
	}
}
