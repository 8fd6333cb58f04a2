/*
 * Sends the visitor to a stored download address and counts the download. The request must carry a
 * referrer containing "show.aspx"; otherwise an alert closes the window. The download row supplies
 * the address and its software id, whose downcount is raised before a script redirects the
 * browser.
 */
using System;
using System.Data.OleDb;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Configuration;
namespace gardavo
{
	/// <summary>
	/// down1 的摘要说明。
	/// </summary>
	public class down1 : System.Web.UI.Page
	{
		protected string in_addr;
		protected string sql;

		protected OleDbCommand mycmd;
		protected OleDbDataReader dr;
		protected int id;

		private void Page_Load(object sender, System.EventArgs e)
		{
			
			// 在此处放置用户代码以初始化页面
			in_addr=Request.ServerVariables["HTTP_REFERER"];
			if((in_addr=="")||(in_addr==null))
				Response.Write("<script>alert(\"对不起,您无权限下载\");window.close();</script>");
			else
			{
				// This is a substring test, so any referring address containing "show.aspx"
				// passes.
				if(in_addr.IndexOf("show.aspx")<0)
					Response.Write("<script>alert(\"对不起,您无权限下载\");window.close();</script>");
				else
				{
					id=int.Parse(Request.Params["id"]);
					OleDbConnection Con=new OleDbConnection(@"Provider=Microsoft.Jet.OLEDB.4.0;Data Source="+Server.MapPath(ConfigurationSettings.AppSettings["SqlConn"]));
					sql="select dwon_addr,from_softid from down_addr where id="+id;
					Con.Open();
					mycmd=new OleDbCommand(sql,Con);
					dr=mycmd.ExecuteReader();
					if(dr.Read())
					{
						in_addr=dr[0].ToString();
						// The from_softid column must come back as a 32-bit integer for this cast.
						int softid=(int)dr[1];
						Con.Close();
						sql="update soft set downcount=downcount+1 where id="+softid;
						Con.Open();
						mycmd=new OleDbCommand(sql,Con);
						mycmd.ExecuteNonQuery();
						Con.Close();
						Response.Write("<script> window.location.href='"+JsString(in_addr)+"';</script>");
				
					}
					else
					{
						Con.Close();
						Response.Write("<script>alert(\"此下载地址不存在\");history.back();</script>");
					}
				}
			}
		}

		private static string JsString(string s)
		{
			System.Text.StringBuilder sb=new System.Text.StringBuilder(s.Length);
			foreach(char c in s)
			{
				if(c=='\\'||c=='\''||c=='"'||c=='<'||c=='>'||c=='&'||c<' '||c=='\u2028'||c=='\u2029')
					sb.Append("\\u"+((int)c).ToString("x4"));
				else
					sb.Append(c);
			}
			return sb.ToString();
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
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion
	}
}
