/*
 * Admin page that adds a software entry under the column whose id arrives in the id query
 * parameter. On the first visit it prefills the current date and checks that type_sort holds at
 * least one type for that column. If so, the type dropdown is bound; otherwise a confirm dialog
 * offers admin_type.aspx for this id or goes back. On the add postback, the custom validator
 * rejects empty names, names with % or ;, and names already in soft. addsoft_Click then inserts
 * the row, adds one to the chosen type's soft_count, and looks up the new row's id by name to
 * offer add_downaddr.aspx for it.
 */
using System;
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
	/// add_soft 的摘要说明。
	/// </summary>
	public class add_soft : System.Web.UI.Page
	{
	protected OleDbConnection Con=new OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;Data Source="+HttpContext.Current.Server.MapPath("../"+System.Configuration.ConfigurationSettings.AppSettings["SqlConn"]));
		protected System.Web.UI.WebControls.Button addsoft;
		protected System.Web.UI.WebControls.CheckBoxList system_set;
		protected System.Web.UI.WebControls.TextBox softname;
		protected System.Web.UI.WebControls.TextBox softsize;
		protected System.Web.UI.WebControls.TextBox show_addr;
		protected System.Web.UI.WebControls.TextBox frame;
		protected System.Web.UI.WebControls.TextBox password;
		protected System.Web.UI.WebControls.TextBox add_time;
		protected System.Web.UI.WebControls.DropDownList soft_garde;
		protected System.Web.UI.WebControls.DropDownList test_out;
		protected System.Web.UI.WebControls.DropDownList soft_mode;
		protected System.Web.UI.WebControls.TextBox language;
		protected System.Web.UI.WebControls.RequiredFieldValidator checkname;
		protected System.Web.UI.WebControls.ValidationSummary show_error;
		protected System.Web.UI.WebControls.CustomValidator Cv_id;
		protected System.Web.UI.WebControls.RequiredFieldValidator softsizes;
		protected System.Web.UI.WebControls.RequiredFieldValidator addtime3;
		protected System.Web.UI.WebControls.RequiredFieldValidator rebody;

		protected System.Web.UI.WebControls.DropDownList softtype;
		protected System.Web.UI.WebControls.TextBox body;
		protected System.Data.OleDb.OleDbCommand cmd;
		protected System.Data.OleDb.OleDbDataReader dr;
		protected string sql;
		protected int id;
		protected other ubbid=new other();
      	
		protected System.Web.UI.WebControls.RegularExpressionValidator size1;
		protected System.Web.UI.WebControls.RegularExpressionValidator rgemail;
		protected System.Web.UI.WebControls.RegularExpressionValidator regaddtime;
		protected System.Web.UI.WebControls.RequiredFieldValidator rgtime;
		private void Page_Load(object sender, System.EventArgs e)
		{
			// 在此处放置用户代码以初始化页面

			//以下代码用于权限检测
			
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

			// Runs after the IP and admin checks; checkid must accept the value before int.Parse,
			// and a failed check redirects, which ends the request.
			if(ubbid.checkid(Request.Params["id"]))
			{
				id=int.Parse(Request.Params["id"]);
			}
			else
			{
				Response.Redirect("../error.htm");
			}
			if(!IsPostBack)
			{
				// Prefills the add date with the current culture's short date pattern; this text
				// is later sent as the addtime parameter.
				add_time.Text= System.DateTime.Now.ToString("d");			
				sql="select id from type_sort where from_sortid="+id;
				Con.Open();
				cmd=new OleDbCommand(sql,Con);
				dr=cmd.ExecuteReader();
				// Only existence matters here, so the reader is discarded with the connection and
				// typebind runs its own query for the list.
				if(dr.Read())
				{
					Con.Close();
					typebind();
					
				}
				else
				{
					Con.Close();
					// With no types the dropdown stays empty; the script lets the user jump to the
					// type admin page for this column or go back.
					string ss="<script language=javascript> if(confirm(\"该栏目还没有分类,暂不能添加软件.是否马上为该栏目添加分类\")){window.location.href='admin_type.aspx?id="+id+"';}";
					ss+="else{history.back();}</script>";
					this.RegisterStartupScript("Setfirstfocus",ss);
					
				}

			}					


		}
		void typebind()
		{
			sql="select id,type_name from type_sort where from_sortid="+id+" order by id";
			Con.Open();
			cmd=new OleDbCommand(sql,Con);
			dr=cmd.ExecuteReader();
			softtype.DataTextField="type_name";
			softtype.DataValueField="id";
			softtype.DataSource=dr;
			softtype.DataBind();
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
			this.Cv_id.ServerValidate += new System.Web.UI.WebControls.ServerValidateEventHandler(this.Cv_id_ServerValidate);
			this.addsoft.Click += new System.EventHandler(this.addsoft_Click);
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion

		private void Cv_id_ServerValidate(object source, System.Web.UI.WebControls.ServerValidateEventArgs args)
		{
			//检测软件名是否存在
			string name=softname.Text.Trim();
			
			// The text tests come first, so the database is queried only for names that pass them.
			if(name.IndexOf("%")>=0 ||(name.Length<1)||name.IndexOf(";")>=0)
			{
				Cv_id.ErrorMessage="软件名非法字符";
				args.IsValid=false;
			}
			else
			{
				sql="select id from soft where soft_names=@soft_names";
				Con.Open();
				cmd=new OleDbCommand(sql,Con);
				cmd.Parameters.Add(new OleDbParameter("@soft_names",OleDbType.VarChar));
				cmd.Parameters["@soft_names"].Value=name;
				dr=cmd.ExecuteReader();
				// A matching row means the name is already used; the click handler later relies on
				// names being unique to find the new id.
				if(dr.Read())
				{
					Con.Close();
					Cv_id.ErrorMessage="此软件已存在";
					args.IsValid=false;
				}
				else
				{
					Con.Close();
					args.IsValid=true;
				}
			}
		}

		private void addsoft_Click(object sender, System.EventArgs e)
		{
			//添加软件
			if(this.Page.IsValid)
			{
				//add to soft
				sql="insert into soft(soft_names,from_sortid,from_type,typeid,addtime,softsize,soft_garde,system_set,show_addr,languages,framer,soft_mode,pwd_word,outcome,soft_introduce) values(@soft_names,@from_sortid,@from_type,@typeid,@addtime,@softsize,@soft_garde,@system_set,@show_addr,@languages,@framer,@soft_mode,@pwd_word,@outcome,@soft_introduce)";
				cmd=new OleDbCommand(sql,Con);
				cmd.Parameters.Add(new OleDbParameter("@soft_names",OleDbType.VarChar));
				cmd.Parameters["@soft_names"].Value=softname.Text.Trim();
				
				cmd.Parameters.Add(new OleDbParameter("@from_sortid",OleDbType.Integer));
				// from_sortid is the column id from the query string, while from_type and typeid
				// come from the chosen type's text and value.
				cmd.Parameters["@from_sortid"].Value=id;
				cmd.Parameters.Add(new OleDbParameter("@from_type",OleDbType.VarChar));
				cmd.Parameters["@from_type"].Value=softtype.SelectedItem.Text;
				cmd.Parameters.Add(new OleDbParameter("@typeid",OleDbType.Integer));
				cmd.Parameters["@typeid"].Value=int.Parse(softtype.SelectedItem.Value);
				cmd.Parameters.Add(new OleDbParameter("@addtime",OleDbType.Date ));
				// The add date is passed as the text box's string rather than as a DateTime value.
				cmd.Parameters["@addtime"].Value=add_time.Text;
				
				cmd.Parameters.Add(new OleDbParameter("@softsize",OleDbType.VarChar));
				cmd.Parameters["@softsize"].Value=softsize.Text;
			
				
				// A grade value of 4 becomes the file name 4star.gif.
				string  soft_g=soft_garde.SelectedItem.Value.ToString()+"star.gif"; ;
				cmd.Parameters.Add(new OleDbParameter("@soft_garde",OleDbType.VarChar));
				cmd.Parameters["@soft_garde"].Value=soft_g;
				int i;
				string system_sets=null;
				// Joins the texts of checked boxes with a slash. With A, B and C listed and A and
				// C checked, the result is A/C; with none checked it stays null, and DBNull is
				// stored.
				for(i=0;i<system_set.Items.Count;i++)
				{
					if(system_set.Items[i].Selected)
					{
						if(system_sets!=null)
						{
							system_sets=system_sets+"/"+system_set.Items[i].Text.ToString();
							
						}
						else
						{
							
							system_sets=system_set.Items[i].Text;
						}
					}
				}
				cmd.Parameters.Add(new OleDbParameter("@system_set",OleDbType.VarChar));
				cmd.Parameters["@system_set"].Value=(object)system_sets??DBNull.Value;
				
				cmd.Parameters.Add(new OleDbParameter("@show_addr",OleDbType.VarChar));
				cmd.Parameters["@show_addr"].Value="http://"+show_addr.Text.Trim();
				cmd.Parameters.Add(new OleDbParameter("@languages",OleDbType.VarChar));
				cmd.Parameters["@languages"].Value=language.Text.Trim();
				cmd.Parameters.Add(new OleDbParameter("@framer",OleDbType.VarChar));
				cmd.Parameters["@framer"].Value=frame.Text.Trim();
				cmd.Parameters.Add(new OleDbParameter("@soft_mode",OleDbType.VarChar));
				cmd.Parameters["@soft_mode"].Value=soft_mode.SelectedItem.Value;
				cmd.Parameters.Add(new OleDbParameter("@pwd_word",OleDbType.VarChar));
				cmd.Parameters["@pwd_word"].Value=password.Text.Trim();
				cmd.Parameters.Add(new OleDbParameter("@outcome",OleDbType.VarChar));
				cmd.Parameters["@outcome"].Value=test_out.SelectedItem.Value;

				cmd.Parameters.Add(new OleDbParameter("@soft_introduce",OleDbType.VarChar));
				cmd.Parameters["@soft_introduce"].Value=ubbid.HTMLEncode(body.Text);
				// Records whether the insert succeeded, so the count update and id lookup run only
				// after a row was stored.
				bool t_soft;
				Con.Open();
				try
				{
					cmd.ExecuteNonQuery();
					t_soft=true;
				}
				catch
				{
					Response.Write("<script>alert(\"出现错误，软件未能正常添加\")</script>");
					t_soft=false;
				}
				Con.Close();
				//add soft over

				//modify soft count

				if(t_soft)
				{
					// Keeps type_sort's per-type count in step with the inserted row, using the
					// same type id that was stored in typeid.
					sql="update type_sort set soft_count=soft_count+1 where id="+int.Parse(softtype.SelectedItem.Value);
					Con.Open();
					cmd=new OleDbCommand(sql,Con);
					cmd.ExecuteNonQuery();
					Con.Close();
					//check to get soft id and return
					sql="select id from soft where soft_names=@soft_names";
					Con.Open();
					cmd=new OleDbCommand(sql,Con);
					cmd.Parameters.Add(new OleDbParameter("@soft_names",OleDbType.VarChar));
					cmd.Parameters["@soft_names"].Value=softname.Text.Trim();
					dr=cmd.ExecuteReader();
					if(dr.Read())
					{
						string softid=dr[0].ToString();
						Con.Close();
						// The id found here is what add_downaddr.aspx reads from its query string
						// to tie download addresses to this software.
						string ss="<script language=javascript> if(confirm(\"是否现在就为该软件添加下载地址？\")){window.location.href='add_downaddr.aspx?id="+softid+"';}";
						ss+="</script>";
						this.RegisterStartupScript("Setfirstfocus",ss);

					}
					else
					{
						Con.Close();
					}
				}

			}

		}
		
	}
}
