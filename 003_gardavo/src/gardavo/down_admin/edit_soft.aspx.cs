/*
 * Loads one row of the soft table, chosen by the id query value, into an edit form on the first
 * request, and writes the edited values back with a parameterized update when the submit button is
 * clicked. Page_Load first gates the request on check_ip and checkadmin, then needs checkid to
 * accept the id, and stores it in the id field. On postback Page_Load runs before the event
 * handlers, so they read the same id. The sort drop-down is bound from the sorts table, and
 * softtypebind fills the type drop-down for one sort id, both on the first load and whenever the
 * sort selection changes. Cv_id must pass before addsoft_Click writes anything.
 */
namespace gardavo.down_admin
{
	using System;
	using System.Data;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;

	/// <summary>
	///		edit_soft 的摘要说明。
	/// </summary>
	public class edit_soft : Basic_class
	{
		protected System.Web.UI.WebControls.TextBox softname;
		protected System.Web.UI.WebControls.CustomValidator Cv_id;
		protected System.Web.UI.WebControls.DropDownList softtype;
		protected System.Web.UI.WebControls.TextBox softsize;
		protected System.Web.UI.WebControls.CheckBoxList system_set;
		protected System.Web.UI.WebControls.TextBox show_addr;
		protected System.Web.UI.WebControls.TextBox language;
		protected System.Web.UI.WebControls.TextBox frame;
		protected System.Web.UI.WebControls.DropDownList soft_mode;
		protected System.Web.UI.WebControls.TextBox add_time;
		protected System.Web.UI.WebControls.DropDownList soft_garde;
		protected System.Web.UI.WebControls.TextBox password;
		protected System.Web.UI.WebControls.DropDownList test_out;
		protected System.Web.UI.WebControls.Button addsoft;
		protected System.Web.UI.WebControls.RequiredFieldValidator checkname;
		protected System.Web.UI.WebControls.RequiredFieldValidator rgtime;
		protected System.Web.UI.WebControls.RequiredFieldValidator softsizes;
		protected System.Web.UI.WebControls.RequiredFieldValidator addtime3;
		protected System.Web.UI.WebControls.RequiredFieldValidator rebody;
		protected System.Web.UI.WebControls.RegularExpressionValidator size1;
		protected System.Web.UI.WebControls.RegularExpressionValidator rgemail;
		protected System.Web.UI.WebControls.RegularExpressionValidator regaddtime;
		protected System.Web.UI.WebControls.ValidationSummary show_error;
		protected string sql;
		/// <summary>
		/// Raw column text from the loaded row, kept so Page_Load can match each value against list
		/// items by Text or Value.
		/// </summary>
		protected string softtype1,system_set1,soft_mode1,soft_garde1,test_out1,soft_sorts;
		protected other ubbid=new other();
		/// <summary>
		/// id is set again on every request from the query value; i is a loop counter shared by
		/// several loops; type_id holds the row's sort id.
		/// </summary>
		protected int id,i,type_id;
		protected System.Web.UI.WebControls.DropDownList soft_sort1;
		protected FreeTextBoxControls.FreeTextBox Body1;

		private void Page_Load(object sender, System.EventArgs e)
		{
			// When check_ip returns true for the value from getip, or checkadmin rejects the two
			// session values, an alert-and-redirect script is written and Response.End stops the
			// rest of the page from running.
			if (ubbid.check_ip(ubbid.getip()))
			{
				Response.Write("<script>alert(\"对不起,你的IP已被锁定\");window.location.href=\'../error.htm\';</script>");
				Response.End();
			}
			else
			{
				if (!ubbid.checkadmin(Session["username"],Session["ispass"]))
				{
					Response.Write("<script>alert(\"请先登陆\");window.location.href=\'default.aspx\';</script>");
					Response.End();
				}
			}
			// Int32.Parse runs only after checkid accepts the value; otherwise Response.Redirect
			// ends the response, so the parse is not reached.
			if (ubbid.checkid(Request.Params["id"]))
			{
				id=Int32.Parse(Request.Params["id"]);
			}
			else
			{
				Response.Redirect("../error.htm");
			}
			//先判断是否继续做第一次绑定,第一次绑定大类
			if (!IsPostBack)
			{
				// Binding happens only on the first request, because rebinding on postback would
				// replace the lists and lose the selections that addsoft_Click reads.
				sql="select id,sort from sorts order by id";
				Con.Open();
				cmd=new System.Data.SqlClient.SqlCommand(sql,Con);
				dr=cmd.ExecuteReader();
					soft_sort1.DataTextField="sort";
					soft_sort1.DataValueField="id";
					soft_sort1.DataSource=dr;
					soft_sort1.DataBind();
				Con.Close();	
				// The first query fetches only the row's sort id, so the type list can be bound
				// for that sort before the full row is read. No row means the id does not exist.
				sql="select from_sortid from soft where id="+id;
				Con.Open();
				cmd=new System.Data.SqlClient.SqlCommand(sql,Con);
				dr=cmd.ExecuteReader();
				if (dr.Read())
				{
					// The connection is closed before softtypebind, because that method opens the
					// same Con itself.
					type_id=Convert.ToInt16(dr[0]);
					Con.Close();
					softtypebind(type_id);
					// The dr indexes below follow this select list's order, so adding or moving a
					// column shifts every index after it.
					sql="select id,soft_names,from_sortid,from_type,typeid,addtime,downcount,softsize,soft_garde,system_set,show_addr,languages,framer,soft_mode,pwd_word,outcome,soft_introduce from soft where id="+id;
					Con.Open();
					cmd=new System.Data.SqlClient.SqlCommand(sql,Con);
					dr=cmd.ExecuteReader();
					dr.Read();

					softname.Text=dr[1].ToString();
					soft_sorts=dr[2].ToString();
					softsize.Text=dr[7].ToString();
					show_addr.Text=dr[10].ToString();
					language.Text=dr[11].ToString();
					frame.Text=dr[12].ToString();
					// "d" gives the current culture's short date pattern; this text is sent back
					// as @addtime on save.
					add_time.Text=Convert.ToDateTime(dr[5]).ToString("d");
					password.Text=dr[14].ToString();
					Body1.Text=dr[16].ToString();
					softtype1=dr[3].ToString();
					system_set1=dr[9].ToString();
					soft_mode1=dr[13].ToString();
					soft_garde1=dr[8].ToString();
					test_out1=dr[15].ToString();
					Con.Close();
					// The stored grade carries the "star.gif" suffix that addsoft_Click appends;
					// stripping it leaves the bare item value, e.g. "3star.gif" becomes "3".
					soft_garde1=soft_garde1.Replace("star.gif","");
					// Each single-select loop clears the current selection before it selects the
					// match, because a DropDownList with two selected items raises an error when
					// it renders. The sort list matches by Value (its id).
					for (i=0;i<soft_sort1.Items.Count;i++)
					{
						if (soft_sort1.Items[i].Value==soft_sorts)
						{
							soft_sort1.SelectedItem.Selected=false;
							soft_sort1.Items[i].Selected=true;
						}
					}
					// The type list matches by Text, because addsoft_Click stores the selected
					// type's Text in from_type.
					for (i=0;i<softtype.Items.Count;i++)
					{
						if (softtype.Items[i].Text==softtype1)
						{
							softtype.SelectedItem.Selected=false;
							softtype.Items[i].Selected=true;
						}
					}
					// A substring test against the stored "/"-joined string, e.g. "A/C" checks
					// items A and C. Nothing is deselected, since the list allows several checked
					// items.
					for (i=0;i<system_set.Items.Count;i++)
					{
						if ((system_set1.IndexOf(system_set.Items[i].Text))>=0)
						{
							system_set.Items[i].Selected=true;
						}
					}
					for (i=0;i<soft_mode.Items.Count;i++)
					{
						if (soft_mode.Items[i].Text==soft_mode1)
						{
							soft_mode.SelectedItem.Selected=false;
							soft_mode.Items[i].Selected=true;
						}
					}
					// The grade matches by Value against the stripped string from above.
					for (i=0;i<soft_garde.Items.Count;i++)
					{
						if (soft_garde1==soft_garde.Items[i].Value)
						{
							soft_garde.SelectedItem.Selected=false;
							soft_garde.Items[i].Selected=true;
						}
					}
					for (i=0;i<test_out.Items.Count;i++)
					{
						if (test_out1==test_out.Items[i].Text)
						{
							test_out.SelectedItem.Selected=false;
							test_out.Items[i].Selected=true;
						}
					}
				}
				else
				{
					// With no matching row, only the sort list is bound, and the browser is sent
					// back with an alert.
					Con.Close();
					Response.Write("<script>alert(\"对不起您所要编辑的软件不存在\");history.back();</script>");
				}
			}
		}
		//根据父分类绑定软件类型
		private void softtypebind(int typeid1)
		{
			// Replaces the type list with the type_sort rows for typeid1, ordered by id, showing
			// type_name with id as the value. It opens and closes Con itself, so callers must have
			// closed it first.
			sql="select id,type_name from type_sort where from_sortid="+typeid1+" order by id";
			Con.Open();
			cmd=new System.Data.SqlClient.SqlCommand(sql,Con);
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
			this.soft_sort1.SelectedIndexChanged += new System.EventHandler(this.soft_sort1_SelectedIndexChanged);
			this.addsoft.Click += new System.EventHandler(this.addsoft_Click);
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
		//检测软件是否存在
		private void Cv_id_ServerValidate(object source, System.Web.UI.WebControls.ServerValidateEventArgs args)
		{
			// The trimmed name is rejected when it is empty or contains "%" or ";". ErrorMessage
			// is set for each failure, so the summary shows the reason.
			string strname=softname.Text.Trim();
			if((strname.IndexOf("%")>=0)||(strname.Length<1))
			{
				Cv_id.ErrorMessage="软件名非法字符";
				args.IsValid=false;
				return;
			}
			if ((strname.IndexOf(";")>=0))
			{
				Cv_id.ErrorMessage="软件名非法字符";
				args.IsValid=false;
				return;
			}
			// The duplicate check leaves out the row being edited, so keeping the same name passes
			// and only another row with this exact name fails.
			sql="select id from soft where soft_names=@soft_names and id<>"+id;
			Con.Open();
			cmd=new System.Data.SqlClient.SqlCommand(sql,Con);
			cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@soft_names",System.Data.SqlDbType.VarChar));
			cmd.Parameters["@soft_names"].Value=strname;
			dr=cmd.ExecuteReader();
			if (dr.Read()==true)
			{
				Con.Close();
				Cv_id.ErrorMessage="此软件已存在";
				args.IsValid=false;
				return;
			}
			else
			{
				Con.Close();
				args.IsValid=true;
			}
		}
		private void addsoft_Click(object sender, System.EventArgs e)
		{
			// Server validators, Cv_id included, have already run before this click handler; any
			// failure returns without writing.
			if(!this.Page.IsValid) return;
			sql="update soft set soft_names=@soft_names,from_sortid=@from_sortid,from_type=@from_type,typeid=@typeid,addtime=@addtime,softsize=@softsize,soft_garde=@soft_garde,system_set=@system_set,show_addr=@show_addr,languages=@languages,framer=@framer,soft_mode=@soft_mode,pwd_word=@pwd_word,outcome=@outcome,soft_introduce=@soft_introduce where id="+id;
			cmd=new System.Data.SqlClient.SqlCommand(sql,Con);
			cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@soft_names",System.Data.SqlDbType.VarChar));
			cmd.Parameters["@soft_names"].Value=softname.Text.Trim();
			cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@from_sortid",System.Data.SqlDbType.Int));
			// from_sortid and typeid come from the items' Values, while from_type stores the
			// type's display Text, which Page_Load later matches by Text.
			cmd.Parameters["@from_sortid"].Value=Int32.Parse(soft_sort1.SelectedItem.Value);
			cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@from_type",System.Data.SqlDbType.VarChar));
			cmd.Parameters["@from_type"].Value=softtype.SelectedItem.Text;
			cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@typeid",System.Data.SqlDbType.Int));
			cmd.Parameters["@typeid"].Value=Int32.Parse(softtype.SelectedItem.Value);
			cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@addtime",System.Data.SqlDbType.DateTime));
			// The textbox string is converted to DateTime only when the command runs.
			cmd.Parameters["@addtime"].Value=add_time.Text;
			cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@softsize",System.Data.SqlDbType.VarChar));
			cmd.Parameters["@softsize"].Value=softsize.Text;
			// The grade is stored with "star.gif" appended, the reverse of the strip in Page_Load,
			// e.g. "3" becomes "3star.gif".
			string sel_soft_garde=soft_garde.SelectedItem.Value.ToString() +"star.gif";
			cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@soft_garde",System.Data.SqlDbType.VarChar));
			cmd.Parameters["@soft_garde"].Value=sel_soft_garde;
			// Checked platforms are joined by "/" in list order, e.g. the first and third checked
			// give "A/C". With none checked the value stays null and NULL is stored.
			string sel_system_set=null;
			for (i=0;i<system_set.Items.Count;i++)
			{
				if (system_set.Items[i].Selected==true)
				{
					if (sel_system_set!=null)
					{	
						sel_system_set=sel_system_set+"/"+system_set.Items[i].Text.ToString();
					}
					else
					{
						sel_system_set= system_set.Items[i].Text;
					}
				}
			}
			cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@system_set",System.Data.SqlDbType.VarChar));
			cmd.Parameters["@system_set"].Value=(object)sel_system_set??DBNull.Value;
			cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@show_addr",System.Data.SqlDbType.VarChar));
			cmd.Parameters["@show_addr"].Value=show_addr.Text.Trim();
			cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@languages",System.Data.SqlDbType.VarChar));
			cmd.Parameters["@languages"].Value=language.Text.Trim();
			cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@framer",System.Data.SqlDbType.VarChar));
			cmd.Parameters["@framer"].Value=frame.Text.Trim();
			cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@soft_mode",System.Data.SqlDbType.VarChar));
			cmd.Parameters["@soft_mode"].Value=soft_mode.SelectedItem.Value;
			cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@pwd_word",System.Data.SqlDbType.VarChar));
			cmd.Parameters["@pwd_word"].Value=password.Text.Trim();
			cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@outcome",System.Data.SqlDbType.VarChar));
			cmd.Parameters["@outcome"].Value=test_out.SelectedItem.Value;
			cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@soft_introduce",System.Data.SqlDbType.VarChar));
			cmd.Parameters["@soft_introduce"].Value=Body1.Text;
			// Con is opened only after every parameter is set. A failed update shows an alert but
			// still closes the connection and reaches the script below.
			Con.Open();
			try
			{
				cmd.ExecuteNonQuery();
			   }
			catch
			{
			   Response.Write("<script>alert(\"发生未知错误,请退出\")</script>");
			   }
			Con.Close();
			// Opens the show page for this id in a new window and moves the current one to
			// admin_soft.aspx. The block is registered under a fixed key, so a second block with
			// that key is ignored.
			string ShowJs="<script language=javascript>window.open('../show.aspx?id="+ id +"','','width=760,height=600,top=0,left=0,maxnimize=1,scrollbars=auto,resizeable=1');window.location.href=\"admin_soft.aspx\";</script>";
			this.Page.RegisterClientScriptBlock("Setfirstfocus",ShowJs);
		}

		private void soft_sort1_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			//根据父分类的刷新绑定软件类型
			int type_id1=Int32.Parse(soft_sort1.SelectedItem.Value);
			// Runs on postback after Page_Load has set id, so only the type list is rebound to the
			// new sort and the other fields keep their posted values.
			softtypebind(type_id1);
		}
	}
}
