/*
 * Shows one program chosen by the id query value. Page_Load reads its category, binds its full row
 * to the soft_show repeater, copies its address fields and introduction into public strings, and
 * builds the category's top-15 download list into hotdown. On first load it records the visitor,
 * and addrshow writes the program's download links into writes. The senderror button adds the
 * chosen error type to the program's errormsg column unless it is already listed, then rebuilds
 * the link list. Each reader step opens the shared connection Con and closes it before the next
 * step opens it again.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data;
using System.Data.SqlClient;
using System.Data.OleDb;

namespace gardavo
{
	public class show:Basic_class
	{
		protected other idcheck=new other();
		protected checkpass.can_down checkhost=new checkpass.can_down();
		protected int id=0,id1=0,i=0,removeindex=0,port=0;
		protected System.Web.UI.WebControls.Repeater soft_show;
		protected string sql;
		protected string soft_name;
		protected string check_addr;
		public string show_addr;
		public string framer;
		public string soft_introduce,writes,hotdown;
		protected System.Web.UI.WebControls.RadioButtonList RadioButtonList1;
		protected System.Web.UI.WebControls.Button senderror;
		protected System.Web.UI.WebControls.LinkButton show_address;

		private void Page_Load(object sender, System.EventArgs e)
		{           
			Server.ScriptTimeout=90;
			//判断ID的值是否合法
			if(idcheck.checkid(Request.Params["id"]))
				id=int.Parse(Request.Params["id"]);
			else
				Response.Redirect("error.htm");

			//取出栏目ID
			sql="select from_sortid from soft where id="+id;
			Con.Open();
			cmd=new SqlCommand(sql,Con);
			dr=cmd.ExecuteReader();
			// id1 holds the program's category id and is reused by the top-downloads query below;
			// an id with no program goes to the error page.
			if(!dr.Read())
			{
				Con.Close();
				Response.Redirect("error.htm");
			}
			// Convert.ToInt16 holds category ids only up to 32767; a larger value throws
			// OverflowException.
			id1=Convert.ToInt16(dr[0]);
			Con.Close();

			//显示软件的基本信息
			sql="select * from soft where id="+id;
			Con.Open();
			cmd=new SqlCommand(sql,Con);
			dr=cmd.ExecuteReader();		
			// The repeater binds straight from the open reader, so DataBind must finish before Con
			// is closed.
			soft_show.DataSource=dr;
			soft_show.DataBind();
			Con.Close();

			//取下载地址
			sql="select show_addr,framer,soft_introduce from soft where id="+id;
			Con.Open();
			cmd=new SqlCommand(sql,Con);
			dr=cmd.ExecuteReader();
			// If no row is read, show_addr, framer and soft_introduce stay null.
			if(dr.Read())
			{
				show_addr=dr[0].ToString();
				framer=dr[1].ToString();
				soft_introduce=dr[2].ToString();
			}
			Con.Close();

			//显示本栏目下热门下载
			ds=new DataSet();
			// This is the same top-15 query as the category page, but it filters by the category
			// id id1 read above instead of by the program id.
			sql="select top 15 a.id,a.soft_names,a.downcount,a.from_type,b.sort from soft a,sorts b where from_sortid="+id1+" and a.from_sortid=b.id and a.addtime<=getdate() order by a.downcount desc";
			Adp=new SqlDataAdapter(sql,Con);
			Adp.Fill(ds);
			i=15;
			for(i=0;i<ds.Tables[0].Rows.Count;i++) 
			{
				soft_name=ds.Tables[0].Rows[i][1].ToString();
				// Names longer than 18 characters keep their first 18 plus "...", so a
				// 25-character name becomes 18 characters and the ellipsis.
				if(soft_name.Length>18)
				{
					//只保留前18个字符
					soft_name=soft_name.Substring(0,18)+"...";
				}
				hotdown+="<tr><td>&nbsp;&nbsp;<a title='软件名称:"+HtmlText(HtmlText(ds.Tables[0].Rows[i][1]))+"<br>所属栏目:"+HtmlText(HtmlText(ds.Tables[0].Rows[i][4]))+"<br>分类:"+HtmlText(HtmlText(ds.Tables[0].Rows[i][3]))+"<br>下载次数:"+HtmlText(HtmlText(ds.Tables[0].Rows[i][2]))+"' href='show.aspx?id="+HtmlText(ds.Tables[0].Rows[i][0])+"'>"+HtmlText(soft_name)+"</a></td></tr>";
			}
			ds.Dispose();

			
			if(!IsPostBack)
			{
				//记录在线人数
				idcheck.online(System.DateTime.Now,idcheck.getip());
				//加载下载地址列表

				addrshow();
				}
		}

		private void addrshow()
		{
			ds=new DataSet();
			sql="select id,down_text,dwon_addr from down_addr where from_softid="+id;
			Adp=new SqlDataAdapter(sql,Con);
			Adp.Fill(ds);
			for(i=0;i<ds.Tables[0].Rows.Count;i++)
			{
				// Each link goes to down.aspx with the address row's id and shows its down_text
				// label; writes is only appended to, so every call adds links after any already
				// present in this request.
				writes+="&nbsp;<img src='images/download.gif' width=14 height=14 border=0 align='middle'><strong>&nbsp;&nbsp;<a href='down.aspx?id="+HtmlText(ds.Tables[0].Rows[i][0])+"'>"+HtmlText(ds.Tables[0].Rows[i][1])+"</a></strong><br>";
			}
		}

		private static string HtmlText(object value)
		{
			return HttpUtility.HtmlEncode(Convert.ToString(value)).Replace("'","&#39;");
		}
		#region Web 窗体设计器生成的代码
		protected override void OnInit(EventArgs e)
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
			this.senderror.Click+=new EventHandler(senderror_Click);
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion

		private void senderror_Click(object sender, System.EventArgs e)
		{//错误报告提交程序
			//确定是否选中
			if(RadioButtonList1.SelectedItem.Value=="0")
			{
				Response.Write("<script>alert(\"*-_-*~~~没错误就不用报错了!谢谢\")</script>");
			}
			else
			{
                //检测是否已经存在此错误信息
				sql="select errormsg from soft where id="+id;
				cmd=new SqlCommand(sql,Con);
				Con.Open();
				dr=cmd.ExecuteReader();
				// Read is not checked here because Page_Load has already redirected when no row
				// exists for this id.
				dr.Read();
				string message=dr[0].ToString();
				Con.Close();
				// A null or empty errormsg is replaced by the chosen text; otherwise "/" and the
				// text are appended unless the text already occurs in it. With "A" stored,
				// choosing "B" stores "A/B", and choosing "A" again only shows the already-known
				// alert.
				if(message!="")
				{
					if(message.IndexOf(RadioButtonList1.SelectedItem.Text)<0)
					{
						//设置SQL,写入数据库
						sql="update soft set errormsg=errormsg+'/'+@errormsg where id="+id;
				        cmd=new SqlCommand(sql,Con);
				        // The chosen text is passed as a parameter, while id is the int parsed in
				        // Page_Load.
				        cmd.Parameters.Add(new SqlParameter("@errormsg",RadioButtonList1.SelectedItem.Text));
				        Con.Open();
				        cmd.ExecuteNonQuery();
				        Con.Close();
				        Response.Write("<script>alert(\"信息提交成功!谢谢\")</script>");
					}
					else
					{
						Response.Write("<script>alert(\"此错误我们已经知道,正在处理中...谢谢\")</script>");
					}
				}
				else
				{
                    //设置SQL,写入数据库
				    sql="update soft set errormsg=@errormsg where id="+id;
				    cmd=new SqlCommand(sql,Con);
				    cmd.Parameters.Add(new SqlParameter("@errormsg",RadioButtonList1.SelectedItem.Text));
				    Con.Open();
				    cmd.ExecuteNonQuery();
				    Con.Close();
				    Response.Write("<script>alert(\"信息提交成功!谢谢\")</script>");
				}
			}
			// This runs on every click, because Page_Load calls addrshow only on first load and
			// writes starts empty on each request.
			addrshow();
		}
	}
}
