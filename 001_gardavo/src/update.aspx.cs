/*
 * A page whose button creates a money table in SQL Server, using the dsn connection string. Any
 * exception from the statement is written to the response.
 */
namespace gardavo
{
	using System;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	using System.Data.SqlClient;
	using System.Configuration;

	public class update : System.Web.UI.Page
	{
			protected SqlConnection Con=new SqlConnection(ConfigurationSettings.AppSettings["dsn"]);
			protected Button Button1;
			protected SqlCommand cmd;
			protected SqlDataReader dr;
			protected TextBox TextBox1;
			protected string sql;


		private void Page_Load(object sender, System.EventArgs e)
		{
			
			
		}


		#region Web 窗体设计器生成的代码
		override protected void OnInit(EventArgs e)
		{
			// CODEGEN: 该调用是 ASP.NET Web 窗体设计器所必需的。
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		/// 设计器支持所需的方法 - 不要使用代码编辑器修改
		/// 此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{    
			this.Button1.Click += new System.EventHandler(this.Button1_Click);
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion

		private void Button1_Click(object sender, System.EventArgs e)
		{
			// owe_money is a computed column, all_money minus pay_money minus derate_money, so
			// 100, 60 and 10 give 30. A second run fails because the table already exists, and the
			// catch block reports that.
			sql="create table money(student_id int primary key,study_id char(100),all_money money,pay_money money,last_ptime smalldatetime,work_id char(50),derate_money money,owe_money as (all_money-pay_money-derate_money))";
			cmd=new SqlCommand(sql,Con);
			try
			{
				Con.Open();
				cmd.ExecuteNonQuery();
				Con.Close();
			}
			catch(Exception ex)
			{
				// Closes the connection here too, because Open may have succeeded before
				// ExecuteNonQuery threw. Closing an already closed SqlConnection is allowed.
				Con.Close();
				Response.Write(ex);
			}
		}
	}
}
