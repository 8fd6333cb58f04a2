/*
 * Lets an administrator list, add, edit and delete rows of the sorts table through a DataGrid, and
 * rebuilds the site header controls from the enabled rows. Page_Load runs the IP lock and admin
 * session checks on every request, and binds the grid only on the first load. Each grid command
 * handler changes the database and then rebinds through sortlistbind. All handlers share the
 * single Con connection and the page-level sql, cmd, dr and i fields, so each query opens and
 * closes Con around itself.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Configuration;
using System.Web;
using System.Security.Cryptography;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
namespace gardavo.down_admin
{
	public class admin_sort : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.DataGrid sortlist;
		protected System.Web.UI.WebControls.DropDownList type1;
		protected System.Web.UI.WebControls.TextBox sort_name;
		/// <summary>
		/// Supplies the check_ip, getip, checkadmin and basicencode calls this page uses for access
		/// checks and for header settings.
		/// </summary>
		protected other ubbid = new other();
		protected System.Web.UI.WebControls.Button add_sort;
		protected System.Data.OleDb.OleDbCommand cmd;
		protected System.Data.OleDb.OleDbDataReader dr;
		/// <summary>
		/// The database path comes from the SqlConn app setting, mapped relative to the parent
		/// folder; MapPath runs while the page instance is created, so a current HttpContext must
		/// exist.
		/// </summary>
		protected OleDbConnection Con = new OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;Data Source="+System.Web.HttpContext.Current.Server.MapPath("../"+ConfigurationSettings.AppSettings["SqlConn"])+"");
		protected System.Data.OleDb.OleDbDataAdapter adcmd;
		protected string sql;
		/// <summary>
		/// Shared loop counter, reused by sortlistbind, sort_edit and topupdate; none of them may
		/// rely on its value after calling another.
		/// </summary>
		protected int i;
		protected System.Data.DataSet ds=new DataSet();
		protected System.Data.DataRow drw;
		protected System.Data.DataTable dt=new DataTable();
		protected System.Web.UI.WebControls.CustomValidator Cv_id;
		protected System.Web.UI.WebControls.RequiredFieldValidator checkname;
		protected System.Web.UI.WebControls.ValidationSummary show_error;
		protected System.Web.UI.WebControls.TextBox Textbox1;
		protected System.Web.UI.WebControls.Button updatop;
		private void Page_Load(object sender, System.EventArgs e)
		{
			// The admin check only runs when the IP is not locked; Response.End stops the request
			// so no handler runs after a failed check.
			if(ubbid.check_ip(ubbid.getip()))
			{
				Response.Write("<script>alert(\"对不起,你的IP已被锁定\");window.location.href='../error.htm';</script>");
				Response.End();
			}
			else if(!ubbid.checkadmin(Session["username"],Session["ispass"]))
			{
				Response.Write("<script>alert(\"请先登陆\");window.location.href='default.aspx';</script>");
				Response.End();
			}
			// Postbacks keep the grid from view state; every handler that changes data rebinds it
			// itself.
			if(!IsPostBack)
			{
				sortlistbind();
			}
		}

		private void sortlistbind()
		{
			// Ordering by typeid and then listid groups the grid by type and, within a type, by
			// position number.
			sql="select id,sort,typename,listid,state from sorts order by typeid,listid";
			Con.Open();
			adcmd=new OleDbDataAdapter(sql,Con);
			adcmd.Fill(ds,"tb1");
			dt=ds.Tables["tb1"];
			// statename replaces the numeric state for display: 0 shows 不启用, 1 shows 仅显示在导航条, and
			// any other value, such as the 3 that add_sort_Click inserts, shows 完全启用. The (int)
			// casts need state to come back as a 32-bit integer.
			dt.Columns.Add("statename",typeof(System.String));
			i=0;
			while(i<dt.Rows.Count)
			{
				drw=dt.Rows[i];
				if((int)drw["state"]==0)
					drw["statename"]="不启用";
				else if((int)drw["state"]==1)
					drw["statename"]="仅显示在导航条";
				else
				drw["statename"]="完全启用";
				i++;
			}
			// The state column is dropped so the grid binds only the text label.
			dt.Columns.Remove("state");
			sortlist.DataSource=ds.Tables["tb1"].DefaultView;
			sortlist.DataBind();
			Con.Close();
			ds.Dispose();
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
			this.Cv_id.ServerValidate += new System.Web.UI.WebControls.ServerValidateEventHandler(this.Cv_id_ServerValidate);
			this.add_sort.Click += new System.EventHandler(this.add_sort_Click);
			this.sortlist.ItemCreated += new System.Web.UI.WebControls.DataGridItemEventHandler(this.sortlist_ItemCreated);
			this.updatop.Click += new System.EventHandler(this.updatop_Click);
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion

		/// <summary>
		/// Server validation for the add form. A trimmed name that already exists exactly in sorts
		/// fails first; otherwise a name containing a space or a semicolon fails. Con is closed on
		/// both paths before the result is set.
		/// </summary>
		private void Cv_id_ServerValidate(object source, System.Web.UI.WebControls.ServerValidateEventArgs args)
		{
			string trim=sort_name.Text.Trim();
			sql="select id from sorts where sort=?";
			Con.Open();cmd=new OleDbCommand(sql,Con);cmd.Parameters.AddWithValue("?",trim);dr=cmd.ExecuteReader();
			if(dr.Read())
			{
				Con.Close();
				Cv_id.ErrorMessage="此栏目已存在";
				args.IsValid=false;
			}
			else
			{
				Con.Close();
				if (trim.IndexOf(" ")>=0||trim.IndexOf(";")>=0)
				{
					Cv_id.ErrorMessage="有非法字符";
					args.IsValid=false;
				}
				else
					args.IsValid=true;
			}
		}

		/// <summary>
		/// Disables the add button and its required validator so the empty add form does not block
		/// later postbacks from the edit row. Setting EditItemIndex before rebinding creates the
		/// edit template, so type2 and Dropdownlist1 can be found and preselected from the row's
		/// stored typeid and state.
		/// </summary>
		public void sort_edit(object sender, System.Web.UI.WebControls.DataGridCommandEventArgs e)
		{		
			add_sort.Enabled=false;
			checkname.Enabled=false;
			sortlist.EditItemIndex = e.Item.ItemIndex;
			sortlistbind();
			sql="select typeid,state from sorts where id="+(int)sortlist.DataKeys[e.Item.ItemIndex];
			cmd=new OleDbCommand(sql,Con);Con.Open();dr=cmd.ExecuteReader();
			if(dr.Read())
			{
				DropDownList dpl1=(DropDownList)sortlist.Items[sortlist.EditItemIndex].FindControl("type2");
				DropDownList dpl2=(DropDownList)sortlist.Items[sortlist.EditItemIndex].FindControl("Dropdownlist1");
				for(i=0;i<dpl1.Items.Count;i++)
					if(dpl1.Items[i].Value==dr[0].ToString())
					{
						// A DropDownList allows one selected item, so the current selection is
						// cleared before the matching value is selected.
						dpl1.SelectedItem.Selected=false;
						dpl1.Items[i].Selected=true;
					}
				for(i=0;i<dpl2.Items.Count;i++)
					if(dpl2.Items[i].Value==dr[1].ToString())
					{
						dpl2.SelectedItem.Selected=false;
						dpl2.Items[i].Selected=true;
					}
			}
			Con.Close();
		}

		public void sort_cancel(object sender, System.Web.UI.WebControls.DataGridCommandEventArgs e)
		{
			// -1 means no row is in edit mode.
			sortlist.EditItemIndex = -1;
			sortlistbind();
		}

		public void sort_update(object sender, System.Web.UI.WebControls.DataGridCommandEventArgs e)
		{
			TextBox sortname;
			// Cells 0 to 3 hold the listid box, name box, type list and state list; each control
			// is the second child of its cell.
			TextBox txtNum1=(TextBox)e.Item.Cells[0].Controls[1];
			sortname=(TextBox)e.Item.Cells[1].Controls[1];
			DropDownList dpl1,dpl2;
			dpl1=(DropDownList)e.Item.Cells[2].Controls[1];
			dpl2=(DropDownList)e.Item.Cells[3].Controls[1];
			string trim=sortname.Text.Trim();
			// An empty name, or one containing a space or a semicolon, leaves the row in edit
			// mode. The add controls stay disabled so the next postback is not blocked.
			if(trim.Length<1 || trim.IndexOf(" ")>=0 ||trim.IndexOf(";")>=0)
			{
				Response.Write("<script>alert(\"对不起栏目名不能为空\")</script>");
				add_sort.Enabled=false;
				checkname.Enabled=false;
			}
				
			else
			{
				// Excluding the row's own id lets an unchanged name be saved without matching
				// itself as a duplicate.
				sql="select id from sorts where sort=? and id<>"+(int)sortlist.DataKeys[e.Item.ItemIndex]+"";
				Con.Open();cmd=new OleDbCommand(sql,Con);cmd.Parameters.AddWithValue("?",trim);dr=cmd.ExecuteReader();
				if(dr.Read())
				{
					Response.Write("<script>alert(\"对不起!栏目名已存在\")</script>");
					Con.Close();
					add_sort.Enabled=false;
					checkname.Enabled=false;
				}
				else
				{
					Con.Close();
					string typename=dpl1.SelectedItem.Text;
					int typeid=System.Convert.ToInt32(dpl1.SelectedItem.Value);
					// int.Parse throws if the listid box is not an integer. OleDb parameters are
					// positional, so the two AddWithValue calls must follow the order of the ?
					// marks: sort first, then typename.
					sql="update sorts set sort=?,typename=?,typeid="+typeid+",state="+System.Convert.ToInt32(dpl2.SelectedItem.Value)+",listid="+int.Parse(txtNum1.Text)+" where id="+(int)sortlist.DataKeys[e.Item.ItemIndex]+"";
					Con.Open();cmd=new OleDbCommand(sql,Con);
					cmd.Parameters.AddWithValue("?",trim);
					cmd.Parameters.AddWithValue("?",typename);
					cmd.ExecuteNonQuery();Con.Close();
					// Leaving edit mode, rebinding and re-enabling the add controls reverses what
					// sort_edit set up.
					sortlist.EditItemIndex = -1;
					sortlistbind();
					checkname.Enabled=true;
					add_sort.Enabled=true;
				}
			}
			
		}

		public void sort_delete(object sender, System.Web.UI.WebControls.DataGridCommandEventArgs e)
		{
			sql="select typeid from sorts where id="+(int)sortlist.DataKeys[e.Item.ItemIndex];
			Con.Open();cmd=new OleDbCommand(sql,Con);dr=cmd.ExecuteReader();
			// If the row no longer exists, the grid is simply refreshed.
			if(!dr.Read()){Con.Close();sortlistbind();return;}
			int id=System.Convert.ToInt16(dr[0]);
			Con.Close();
			// Rows with typeid 1 cannot be deleted while type_sort rows point to them through
			// from_sortid. The admin is instead offered a jump to admin_type.aspx for that id.
			if(id==1)
			{
				sql="select id from type_sort where from_sortid="+(int)sortlist.DataKeys[e.Item.ItemIndex];
				Con.Open();cmd=new OleDbCommand(sql,Con);dr=cmd.ExecuteReader();
				if(dr.Read())
				{
					Response.Write("<script language=javascript>if(confirm(\"该栏目下属的分类还未删除,请先删除该栏目下属的分类\")){window.location.href=\"admin_type.aspx?id="+sortlist.DataKeys[e.Item.ItemIndex]+"\";}</script>");
					Con.Close();
				}
				else
				{
					Con.Close();
					sql="delete from sorts where id="+(int)sortlist.DataKeys[e.Item.ItemIndex];
					Con.Open();
					cmd=new OleDbCommand(sql,Con);
					cmd.ExecuteNonQuery();
					Con.Close();
					sortlistbind();
				}
			}
			else
			{
				// For any other typeid, the article rows with this from_sortid are removed before
				// the sorts row itself.
				sql="delete from article where from_sortid="+(int)sortlist.DataKeys[e.Item.ItemIndex];
				cmd=new OleDbCommand(sql,Con);
				Con.Open();cmd.ExecuteNonQuery();Con.Close();
				sql="delete from sorts where id="+(int)sortlist.DataKeys[e.Item.ItemIndex];
				Con.Open();cmd=new OleDbCommand(sql,Con);cmd.ExecuteNonQuery();Con.Close();
				sortlistbind();
			}
		}

		private void add_sort_Click(object sender, System.EventArgs e)
		{
			// IsValid reflects Cv_id and checkname, so a duplicate, blank or space/semicolon name
			// never reaches the insert.
			if(this.Page.IsValid)
			{
				int typeid=System.Convert.ToInt32(type1.SelectedItem.Value);
				sql="select max(listid),count(*) from sorts where typeid=1";
				cmd=new OleDbCommand(sql,Con);Con.Open();dr=cmd.ExecuteReader();
				// The next listid is max(listid)+1 over rows with typeid 1; with no such rows max
				// is null, giving 0+1 = 1, and with a max of 7 it gives 8.
				dr.Read();int listid=(dr.IsDBNull(0)?0:System.Convert.ToInt32(dr[0]))+1;int number=System.Convert.ToInt32(dr[1]);
				// The reader is closed first because a connection with an open DataReader cannot
				// run another command.
				dr.Close();
				// At 40 or more counted rows, nothing is inserted and only an alert is written.
				if(number>=40)
					Response.Write("<script>alert(\"栏目开设太多,ACCESS数据承受能力有限\")</script>");
				else
				{
					sql="insert into sorts(sort,typeid,typename,listid,state) values(?,"+typeid+",?,"+listid+",3)";
					cmd=new OleDbCommand(sql,Con);
					cmd.Parameters.AddWithValue("?",sort_name.Text.Trim());
					cmd.Parameters.AddWithValue("?",type1.SelectedItem.Text);
					cmd.ExecuteNonQuery();
				}
				Con.Close();
				sortlistbind();
			}
		}

		/// <summary>
		/// Adds validators to the footer cells. They check that Textbox2 is filled and has
		/// MinimumValue 0 and MaximumValue 100, and that sortname is filled. Display None means
		/// their messages appear only in a validation summary.
		/// </summary>
		public void pageset(object sender, System.Web.UI.WebControls.DataGridItemEventArgs e)
		{
			if ((e.Item.ItemType == ListItemType.Footer))
			{
				RequiredFieldValidator rfv=new RequiredFieldValidator();
				rfv.ControlToValidate="Textbox2";
				rfv.Display=System.Web.UI.WebControls.ValidatorDisplay.None;
				rfv.ErrorMessage="序号不能为空";
				e.Item.Cells[0].Controls.Add(rfv);

				RangeValidator rf=new RangeValidator();
				rf.ControlToValidate="Textbox2";
				rf.Text="*";
				rf.Display=System.Web.UI.WebControls.ValidatorDisplay.None;
				rf.MaximumValue="100";
				rf.MinimumValue="0";
				rf.ErrorMessage="序号只能是0到100的整数";
				e.Item.Cells[0].Controls.Add(rf);

				RequiredFieldValidator rfv2=new RequiredFieldValidator();
				rfv2.ControlToValidate="sortname";
				rfv2.Display=System.Web.UI.WebControls.ValidatorDisplay.None;
				rfv2.ErrorMessage="栏目名称不能为空";
				e.Item.Cells[1].Controls.Add(rfv2);
			}
		}

		private void topupdate()
		{
			string sql1="";
			// Only rows with state above 0 (navigation-only or fully enabled) go into the
			// navigation bar.
			sql="select id,sort,typeid from sorts where state>0 order by typeid,listid";
			Con.Open();cmd=new OleDbCommand(sql,Con);dr=cmd.ExecuteReader();
			sql1="<TR><TD bgcolor=\"#F5F5F5\">&nbsp;&nbsp;&nbsp;<A class='ToolBarLink' href='../index.aspx'>首 页</A>";
			// Rows with typeid 2 link to softlist.aspx by sortid, and the others to article.aspx
			// by typeid. When i reaches 12, a new table row starts and i resets to 1, and the loop
			// then makes it 2. So the first line holds the home link plus 11 entries, and each
			// later line holds 11 entries.
			for(i=1;dr.Read();i++)
				if(System.Convert.ToInt32(dr[2])!=2)
					if(i%12==0)
					{
						i=1;
						sql1=sql1+"</td></tr><TR><TD background=\"../skin/default/toolbar_bg.gif\">&nbsp;&nbsp;&nbsp;<A class=ToolBarLink href='../softlist.aspx?sortid="+(int)dr[0]+"'>"+Server.HtmlEncode(dr[1].ToString())+"</A>";
					}
					else
						sql1=sql1+"&nbsp;<IMG height=20 src='../images/toobar.gif' width=11 align='absMiddle'><A class=ToolBarLink href='../softlist.aspx?sortid="+(int)dr[0]+"'>"+Server.HtmlEncode(dr[1].ToString())+"</A>";
				else
					if(i%12==0)
					{
						i=1;
						sql1=sql1+"</td></tr><TR><TD background=\"../skin/default/toolbar_bg.gif\">&nbsp;&nbsp;&nbsp;<A class=ToolBarLink href='../article.aspx?typeid="+(int)dr[0]+"'>"+Server.HtmlEncode(dr[1].ToString())+"</A>";
					}
					else
						sql1=sql1+"&nbsp;<IMG height=20 src='../images/toobar.gif' width=11 align='absMiddle'><A class=ToolBarLink href='../article.aspx?typeid="+(int)dr[0]+"'>"+Server.HtmlEncode(dr[1].ToString())+"</A>";
			Con.Close();
			ds=new System.Data.DataSet();
			// The first row of basic.xml is passed through basicencode before its columns 1, 2, 3,
			// 4 and 8 are written into the header as a homepage/favorite URL, a mail address, a
			// favorite title and two upimg file names.
			ds.ReadXml(Server.MapPath("../basic.xml"));
			ubbid.basicencode(ds.Tables[0].Rows[0]);
			
			// Overwrites top.ascx in this folder using ../ paths and the system default encoding.
			System.IO.StreamWriter sw=new System.IO.StreamWriter(Server.MapPath("top.ascx"),false,System.Text.Encoding.Default);
			sw.WriteLine("<%@ Control %>");
			sw.WriteLine("<TABLE class='TableBorder' cellSpacing=0 cellPadding=0 width=760 align=center border=0><TR bgColor=#ffffff><TD align=left width=210 height=70 rowSpan=3> <IMG src='../upimg/"+ds.Tables[0].Rows[0][4]+"' width=210 height=64 border=0>");
			sw.WriteLine("</TD><TD align=center width=463 rowSpan=3><img src='../upimg/"+ds.Tables[0].Rows[0][8]+"' border=0 height=70 width=463 align='middle'></TD><TD align=left><A onclick=\"this.style.behavior='url(#default#homepage)';this.sethomepage('"+ds.Tables[0].Rows[0][1]+"');return false;\" href=\"#\"><IMG src='../images/top1.gif' border=0></A>");
			sw.WriteLine("</TD></TR><TR bgColor=#ffffff><TD align=left><A href=\"javascript:window.external.AddFavorite('"+ds.Tables[0].Rows[0][1]+"',%20'"+ds.Tables[0].Rows[0][3]+"')\"><IMG src='../images/top2.gif' border=0></A>");
			sw.WriteLine("</TD></TR><TR bgColor=#ffffff><TD align=left><A href=\"mailto:"+ds.Tables[0].Rows[0][2]+"\"><IMG src=../images/top3.gif border=0></A></TD></TR></TABLE><BR style=\"OVERFLOW: hidden; LINE-HEIGHT: 1px\">");
			sw.WriteLine("<TABLE width=760 border=0 align=center cellPadding=0 cellSpacing=1 class=\"search\">"+sql1+"</TD></TR></TABLE>");
			sw.Close();
			
			// The root copy needs paths without ../, so sql1 is rewritten only after the first
			// file is written. The root copy also adds the AdRotator.htm include.
			sql1=sql1.Replace("../","");
			sw=new System.IO.StreamWriter(Server.MapPath("../top.ascx"),false,System.Text.Encoding.Default);
			sw.WriteLine("<%@ Control %>");
			sw.WriteLine("<TABLE class='TableBorder' cellSpacing=0 cellPadding=0 width=760 align=center border=0><TR bgColor=#ffffff><TD align=left width=210 height=70 rowSpan=3> <IMG src='upimg/"+ds.Tables[0].Rows[0][4]+"' width=210 height=64 border=0>");
			sw.WriteLine("</TD><TD align=center width=463 rowSpan=3><img src='upimg/"+ds.Tables[0].Rows[0][8]+"' border=0 height=70 width=463 align='middle'></TD><TD align=left><A onclick=\"this.style.behavior='url(#default#homepage)';this.sethomepage('"+ds.Tables[0].Rows[0][1]+"');return false;\" href=\"#\"><IMG src='images/top1.gif' border=0></A>");
			sw.WriteLine("</TD></TR><TR bgColor=#ffffff><TD align=left><A href=\"javascript:window.external.AddFavorite('"+ds.Tables[0].Rows[0][1]+"',%20'"+ds.Tables[0].Rows[0][3]+"')\"><IMG src='images/top2.gif' border=0></A>");
			sw.WriteLine("</TD></TR><TR bgColor=#ffffff><TD align=left><A href=\"mailto:"+ds.Tables[0].Rows[0][2]+"\"><IMG src=images/top3.gif border=0></A></TD></TR></TABLE><BR style=\"OVERFLOW: hidden; LINE-HEIGHT: 1px\">");
			sw.WriteLine("<TABLE width=760 border=0 align=center cellPadding=0 cellSpacing=1 class=\"search\">"+sql1+"</TD></TR></TABLE>");
			sw.WriteLine("<!--#include file=\"AdRotator.htm\"-->");
			sw.Close();
			ds.Dispose();
		}

		private void sortlist_ItemCreated(object sender, System.Web.UI.WebControls.DataGridItemEventArgs e)
		{
			// Item, alternating and edit rows get a confirm on the delete link in the sixth cell;
			// cancelling the dialog stops the postback.
			if((e.Item.ItemType ==ListItemType.AlternatingItem) || (e.Item.ItemType ==ListItemType.Item) || (e.Item.ItemType == ListItemType.EditItem))
			{
				LinkButton lb1=(LinkButton)e.Item.Cells[5].Controls[0];
				lb1.Attributes.Add("onclick","return confirm('您确认要删除此栏目?');");
			}
		}

		private void updatop_Click(object sender, System.EventArgs e)
		{
			topupdate();
			// After the alert, the page reloads from scratch, which binds the grid again.
			Response.Write("<script>alert(\"保存成功\");window.location.href='admin_sort.aspx';</script>");
		}

	}
}
