/*
 * Admin page for the sorts table. It lists the rows in a DataGrid, adds, edits and deletes them,
 * and regenerates two top.ascx navigation controls from the enabled rows. Page_Load turns away
 * blocked IPs and sessions that fail checkadmin, and binds the grid only on first load. Every
 * handler that changes data calls sortlistbind afterwards to rebuild the grid. The shared Con
 * connection is opened and closed around each query, so each step expects it closed on entry.
 * While a row is being edited, sortlist.EditItemIndex marks that row and add_sort and checkname
 * are disabled.
 */
namespace gardavo.down_admin
{
	using System;
	using System.Data;
	using System.Text;
	using System.IO;
	using System.Web;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	using System.Data.SqlClient;
	using System.Data.OleDb;
	using lorravio.class_data;





	/// <summary>
	///		admin_sort 的摘要说明。
	/// </summary>
	public class admin_sort : Basic_class
	{
		protected DataGrid sortlist;
		protected DropDownList type1;
		protected TextBox sort_name;
		protected System.Web.UI.WebControls.Button add_sort;
		/// <summary>
		/// Holds the table from the latest sortlistbind; it is the same object as ds.Tables["tb1"].
		/// </summary>
		protected DataTable dt = new DataTable();
		
		/// <summary>
		/// Helper used for the IP and admin checks in Page_Load and for basicencode in topupdate.
		/// </summary>
		protected other ubbid=new other();
		/// <summary>
		/// sql, i and drw are scratch values reused by many methods, so none carries meaning from
		/// one method to the next.
		/// </summary>
		protected string sql;
		protected int i;
		protected DataRow drw;
		protected System.Web.UI.WebControls.CustomValidator Cv_id;
		protected System.Web.UI.WebControls.RequiredFieldValidator checkname;
		protected System.Web.UI.WebControls.ValidationSummary show_error;
		protected System.Web.UI.WebControls.TextBox Textbox1;
		protected System.Web.UI.WebControls.Button updatop;

		private void Page_Load(object sender, System.EventArgs e)
		{

			// These checks sit outside the postback branch, so postbacks are checked too.
			// Response.End stops the request, so nothing below runs for a rejected caller.
			if(ubbid.check_ip(ubbid.getip()))
			{
				Response.Write("<script>alert(\"对不起,你的IP已被锁定\");window.location.href='../error.htm';</script>");
				Response.End();
			}
			else
			{
					if(!ubbid.checkadmin(Session["username"],Session["ispass"]))
						{
							Response.Write("<script>alert(\"请先登陆\");window.location.href='default.aspx';</script>");
							Response.End();
						}
				}

			// Postbacks skip this bind so the grid keeps its state, and each handler rebinds
			// itself after changing data.
			if(!IsPostBack)
			{
				sortlistbind();
			
			}

			
		}
		/// <summary>
		/// Loads every sort ordered by typeid and then listid, and replaces the numeric state with
		/// a display label in statename before binding.
		/// </summary>
		private void sortlistbind() //绑定
		{
			ds=new DataSet();
			sql="select id,sort,typename,listid,state from sorts order by typeid,listid";
			Cmd=new SqlDataAdapter(sql,Con);
			Cmd.Fill(ds,"tb1");
			dt=ds.Tables["tb1"];
			// The label column is added after Fill so each row can be given its text in the loop
			// below.
			dt.Columns.Add("statename",typeof(string));
			for(i=0;i<dt.Rows.Count;i++)
			{
				drw=dt.Rows[i];
				// The casts need state to be an int column, and a null would throw. States 0 and 1
				// get their own labels, and every other value, such as the 3 that add_sort
				// inserts, gets the third label.
				if((int )drw["state"]==0)
				{
					drw["statename"]="不启用";
								}
				else if((int)drw["state"]==1)
				{
					drw["statename"]="仅显示在导航条";
				}
				else
				{
					drw["statename"]="完全启用";
				}
			}
			// Because dt and ds.Tables["tb1"] are one object, the bound view has statename but no
			// state column.
			dt.Columns.Remove("state");
			sortlist.DataSource=ds.Tables["tb1"].DefaultView;
			sortlist.DataBind();
			ds.Dispose();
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
			this.add_sort.Click += new System.EventHandler(this.add_sort_Click);
			this.sortlist.ItemCreated += new System.Web.UI.WebControls.DataGridItemEventHandler(this.sortlist_ItemCreated);
			this.updatop.Click += new System.EventHandler(this.updatop_Click);
			this.Load += new System.EventHandler(this.Page_Load);
			}
		#endregion

		/// <summary>
		/// Rejects the new name if a sorts row already has exactly that name, or if it contains a
		/// space or a semicolon. The name is trimmed first, so " news " is checked as "news".
		/// </summary>
		private void Cv_id_ServerValidate(object source, System.Web.UI.WebControls.ServerValidateEventArgs args)
		{
			string SortName=sort_name.Text.Trim();
			sql="select id from sorts where sort=@sort";
			Con.Open();
			cmd=new SqlCommand(sql,Con);
			cmd.Parameters.Add(new SqlParameter("@sort",SortName));
			dr=cmd.ExecuteReader();
			if(dr.Read())
			{
				// The connection is closed on both branches before the result is set.
				Con.Close();
				Cv_id.ErrorMessage="此栏目已存在";
				args.IsValid=false;
			}
			else
			{
				Con.Close();
				if((SortName.IndexOf(" ")>=0)||(SortName.IndexOf(";")>=0))
				{
					Cv_id.ErrorMessage="有非法字符";
					args.IsValid=false;
				}
				else
				{
					args.IsValid=true;}
			}
		
		}

					

		/// <summary>
		/// Puts the clicked row into edit mode, then preselects its current typeid in type2 and its
		/// current state in Dropdownlist1.
		/// </summary>
		public void sort_edit(object sender, DataGridCommandEventArgs e)
		{
			add_sort.Enabled=false;
			checkname.Enabled=false;
			sortlist.EditItemIndex=e.Item.ItemIndex;
			// Rebinding must come first, because the edit controls that FindControl looks up only
			// exist after DataBind.
			sortlistbind();
			sql="select typeid,state from sorts where id="+(int)(sortlist.DataKeys[e.Item.ItemIndex]);
			cmd=new SqlCommand(sql,Con);
			Con.Open();
			dr=cmd.ExecuteReader();
			if(dr.Read())
			{
				DropDownList cc=(DropDownList)sortlist.Items[sortlist.EditItemIndex].FindControl("type2");
				DropDownList cc1=(DropDownList)sortlist.Items[sortlist.EditItemIndex].FindControl("Dropdownlist1");
				for(i=0;i<cc.Items.Count;i++)
				{
					if (cc.Items[i].Value==dr[0].ToString())
					{
						// The current selection is cleared first, because a DropDownList fails to
						// render with two selected items. If no value matches, the default item
						// stays selected.
						cc.SelectedItem.Selected=false;
						cc.Items[i].Selected=true;
					}
				}
				for(i=0;i<cc1.Items.Count;i++)
				{
					if (cc1.Items[i].Value==dr[1].ToString())
					{
						cc1.SelectedItem.Selected=false;
						cc1.Items[i].Selected=true;
					}
				}
			}
			Con.Close();
		}

		public void sort_cancel(object sender, DataGridCommandEventArgs e)
		{
			// -1 means no row is in edit mode.
			sortlist.EditItemIndex=-1;
			sortlistbind();
		}

		/// <summary>
		/// Saves the edited row. It checks the name for emptiness, spaces and semicolons, then
		/// checks that no other row has that name, and then updates.
		/// </summary>
		public void sort_update(object sender, DataGridCommandEventArgs e)
		{
			// The controls are found by fixed position, Controls[1] of cells 0 to 3, so the edit
			// template must keep them there or the casts throw.
			TextBox SortOrder=(TextBox)e.Item.Cells[0].Controls[1];
			TextBox SortName=(TextBox)e.Item.Cells[1].Controls[1];
			DropDownList TypeName=(DropDownList)e.Item.Cells[2].Controls[1];
			DropDownList State=(DropDownList)e.Item.Cells[3].Controls[1];

			string SortName2=SortName.Text.Trim();
			if((SortName2.Length<1)||(SortName2.IndexOf(" ")>=0)||(SortName2.IndexOf(";")>=0))
			{
				Response.Write("<script>alert(\"对不起栏目名不能为空\")</script>");
				// Keeping the add controls disabled leaves the row in edit mode, so the admin can
				// correct the name.
				add_sort.Enabled=false;
				checkname.Enabled=false;
			}
			else 
			{
				// Excluding the row's own id lets a row be saved under its unchanged name.
				sql="select id from sorts where sort=@sort and id<>"+(int)(sortlist.DataKeys[e.Item.ItemIndex]);
				Con.Open();
				cmd=new SqlCommand(sql,Con);
				cmd.Parameters.Add(new SqlParameter("@sort",SortName2));
				dr=cmd.ExecuteReader();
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
					// typename takes the selected item's text and typeid its value, so both always
					// come from the same dropdown item.
					string TypeName2=TypeName.SelectedItem.Text;
					int typeid=System.Convert.ToInt32(TypeName.SelectedItem.Value);
				
					// int.Parse throws on empty or non-numeric order text.
					sql="update sorts set sort=@sort,typename=@typename,typeid="+typeid+",state="+System.Convert.ToInt32(State.SelectedItem.Value)+",listid="+int.Parse(SortOrder.Text)+" where id="+(int) (sortlist.DataKeys[e.Item.ItemIndex]);
					Con.Open();
					cmd=new SqlCommand(sql,Con);
					cmd.Parameters.Add(new SqlParameter("@sort",SortName2));
					cmd.Parameters.Add(new SqlParameter("@typename",TypeName2));
					cmd.ExecuteNonQuery();
					Con.Close();
					sortlist.EditItemIndex=-1;
					sortlistbind();
					checkname.Enabled=true;
					add_sort.Enabled=true;
				}
			}
		}
			

		/// <summary>
		/// Deletes a sort. A typeid 1 sort is only deleted when no type_sort row points to it. Any
		/// other sort has its article rows deleted first, then the sort itself.
		/// </summary>
		public void sort_delete(object sender, DataGridCommandEventArgs e)
		{
			sql="select typeid from sorts where id="+(int)(sortlist.DataKeys[e.Item.ItemIndex]);
			Con.Open();
			cmd=new SqlCommand(sql,Con);
			dr=cmd.ExecuteReader();
			// If the row is already gone, the grid is just rebuilt.
			if(!dr.Read())
			{
				Con.Close();
				sortlistbind();
				return;
			}
			// Convert.ToInt16 throws OverflowException for values outside the short range.
			int typeId=System.Convert.ToInt16(dr[0]);
			Con.Close();
			if(typeId==1)
			{
				sql="select id from type_sort where from_sortid="+(int)(sortlist.DataKeys[e.Item.ItemIndex]);
				Con.Open();
				cmd=new SqlCommand(sql,Con);
				dr=cmd.ExecuteReader();
				if(dr.Read())
				{
					// Offers to jump to admin_type.aspx for this sort so its type_sort rows can be
					// removed first. Nothing is deleted on this path.
					Response.Write("<script language=javascript>if(confirm(\"该栏目下属的分类还未删除,请先删除该栏目下属的分类\")){window.location.href=\"admin_type.aspx?id="+sortlist.DataKeys[e.Item.ItemIndex]+"\";}</script>");
					Con.Close();
				}
					else 
				{
					Con.Close();
					sql="delete from sorts where id="+(int)(sortlist.DataKeys[e.Item.ItemIndex]);
					Con.Open();
					cmd=new SqlCommand(sql,Con);
					cmd.ExecuteNonQuery();
					Con.Close();
					sortlistbind();
				}
			}
			else
			{
				sql="delete from article where from_sortid="+(int)(sortlist.DataKeys[e.Item.ItemIndex]);
				cmd=new SqlCommand(sql,Con);
				Con.Open();
				cmd.ExecuteNonQuery();
				Con.Close();
				
				sql="delete from sorts where id="+(int)(sortlist.DataKeys[e.Item.ItemIndex]);
				Con.Open();
				cmd=new SqlCommand(sql,Con);
				cmd.ExecuteNonQuery();
				Con.Close();
				sortlistbind();
			}
		}

		/// <summary>
		/// Inserts a sort at the end of its type's order. Page.IsValid includes the Cv_id check
		/// above.
		/// </summary>
		private void add_sort_Click(object sender, System.EventArgs e)
		{
			
				if(this.Page.IsValid)
				{
				int typeid=System.Convert.ToInt32(type1.SelectedItem.Value);

				sql="select max(listid) from sorts where typeid="+typeid;
				cmd=new SqlCommand(sql,Con);
				Con.Open();
				dr=cmd.ExecuteReader();
				dr.Read();
				// The next listid is the highest listid for that typeid plus one, or 1 when the
				// type has none. For example, listids 1, 2 and 5 give 6.
				int lis=(dr.IsDBNull(0)?0:System.Convert.ToInt32(dr[0]))+1;
				// The reader is closed before the insert runs on the same connection, which cannot
				// take a new command while a reader is open.
				dr.Close();
				// New sorts get state 3, which sortlistbind shows with the third label, and which
				// topupdate includes because it is greater than 0.
				sql="insert into sorts(sort,typeid,typename,listid,state) values(@sort,"+typeid+",@typename,"+lis+",3)";
				cmd=new SqlCommand(sql,Con);
				cmd.Parameters.Add(new SqlParameter("@sort",sort_name.Text.Trim()));
				cmd.Parameters.Add(new SqlParameter("@typename",type1.SelectedItem.Text));
				cmd.ExecuteNonQuery();
				Con.Close();
				sortlistbind();
		
				}		
		}

		/// <summary>
		/// Adds validators to the row in edit mode: a required check and a 1-to-3-digit check on
		/// Textbox2 in cell 0, and a required check on sortname in cell 1.
		/// </summary>
		public void pageset(object sender, DataGridItemEventArgs e)
		{

			if(e.Item.ItemType == ListItemType.EditItem)
			{
				RequiredFieldValidator RequiredFieldValidator1 = new RequiredFieldValidator();
				RequiredFieldValidator1.ControlToValidate = "Textbox2";
				// With Display None, the messages only reach a ValidationSummary.
				RequiredFieldValidator1.Display = ValidatorDisplay.None;
				RequiredFieldValidator1.ErrorMessage = "序号不能为空";
				e.Item.Cells[0].Controls.Add(RequiredFieldValidator1);
				
				RegularExpressionValidator RegularExpressionValidator1 = new RegularExpressionValidator();
				RegularExpressionValidator1.ControlToValidate = "Textbox2";
				RegularExpressionValidator1.Text="*";
				RegularExpressionValidator1.Display = ValidatorDisplay.None;
				// A RegularExpressionValidator must match the whole value, so "12" passes and
				// "1234" fails. An empty box passes this check, which is why the required
				// validator is also added.
				RegularExpressionValidator1.ValidationExpression="[0-9]{1,3}";			
				RegularExpressionValidator1.ErrorMessage = "序号只能是1到3位整数";
				e.Item.Cells[0].Controls.Add(RegularExpressionValidator1);
				
				RequiredFieldValidator RequiredFieldValidator2 = new RequiredFieldValidator();
				RequiredFieldValidator2.ControlToValidate = "sortname";
				RequiredFieldValidator2.Display = ValidatorDisplay.None;
				RequiredFieldValidator2.ErrorMessage = "栏目名称不能为空";
				e.Item.Cells[1].Controls.Add(RequiredFieldValidator2);	
		

		
			}
		}
		
		/// <summary>
		/// Builds navigation HTML from sorts with state greater than 0, in typeid and listid order,
		/// and writes it into top.ascx in this folder and into ../top.ascx.
		/// </summary>
		private void topupdate()
		{
			string tmp="";
			sql="select id,sort,typeid from sorts where state>0 order by typeid,listid";
			Con.Open();
			cmd=new SqlCommand(sql,Con);
			dr=cmd.ExecuteReader();
			tmp="<TR><TD bgcolor=\"#F5F5F5\">&nbsp;&nbsp;&nbsp;<A class='ToolBarLink' href='../index.aspx'>首 页</A>";
			// i counts the links in the current table row. When it reaches 12, a new row starts
			// and i resets.
			i=1;
			while(dr.Read())
			{
				// Rows with typeid 2 link to article.aspx, and all other rows link to
				// softlist.aspx by sort id.
				if(System.Convert.ToInt32(dr[2])==2)
				{
					// Tracing the counter: items 1 to 11 share the first row with the home link.
					// Item 12 starts a new row and i becomes 2 after the increment, so each later
					// row holds 11 links.
					if(i%12==0)
					{
						i=1;
						// Sort names are HTML-encoded before going into the link text.
						tmp=tmp+"</td></tr><TR><TD background=\"../skin/default/toolbar_bg.gif\">&nbsp;&nbsp;&nbsp;<A class=ToolBarLink href='../article.aspx?typeid="+(int)dr[0]+"'>"+Server.HtmlEncode(dr[1].ToString())+"</A>";
					}
					else
					{
						tmp=tmp+"&nbsp;<IMG height=20 src='../images/toobar.gif' width=11 align='absMiddle'><A class=ToolBarLink href='../article.aspx?typeid="+(int)dr[0]+"'>"+Server.HtmlEncode(dr[1].ToString())+"</A>";
					}
				}
				else
				{
					if(i%12==0)
					{
						i=1;
						tmp=tmp+"</td></tr><TR><TD background=\"../skin/default/toolbar_bg.gif\">&nbsp;&nbsp;&nbsp;<A class=ToolBarLink href='../softlist.aspx?sortid="+(int)dr[0]+"'>"+Server.HtmlEncode(dr[1].ToString())+"</A>";
					}
					else
					{
						tmp=tmp+"&nbsp;<IMG height=20 src='../images/toobar.gif' width=11 align='absMiddle'><A class=ToolBarLink href='../softlist.aspx?sortid="+(int)dr[0]+"'>"+Server.HtmlEncode(dr[1].ToString())+"</A>";
					}
				}
				i++;
			}
			Con.Close();
			ds=new DataSet();
			// Reads the first row of basic.xml. Column 1 feeds the homepage and favorite links,
			// column 2 the mailto link, column 3 the favorite title, and columns 4 and 8 the image
			// names under upimg.
			ds.ReadXml(Server.MapPath("../basic.xml"));
			ubbid.basicencode(ds.Tables[0].Rows[0]);
			// Encoding.Default writes the file in the system's ANSI code page, and false
			// overwrites any existing file.
			StreamWriter sw=new StreamWriter(Server.MapPath("top.ascx"),false,System.Text.Encoding.Default);
			sw.WriteLine("<%@ Control %>");
			sw.WriteLine("<TABLE class='TableBorder' cellSpacing=0 cellPadding=0 width=760 align=center border=0><TR bgColor=#ffffff><TD align=left width=210 height=70 rowSpan=3> <IMG src='../upimg/"+ds.Tables[0].Rows[0][4]+"' width=210 height=64 border=0>");
			sw.WriteLine("</TD><TD align=center width=463 rowSpan=3><img src='../upimg/"+ds.Tables[0].Rows[0][8]+"' border=0 height=70 width=463 align='middle'></TD><TD align=left><A onclick=\"this.style.behavior='url(#default#homepage)';this.sethomepage('"+ds.Tables[0].Rows[0][1]+"');return false;\" href=\"#\"><IMG src='../images/top1.gif' border=0></A>");
			sw.WriteLine("</TD></TR><TR bgColor=#ffffff><TD align=left><A href=\"javascript:window.external.AddFavorite('"+ds.Tables[0].Rows[0][1]+"',%20'"+ds.Tables[0].Rows[0][3]+"')\"><IMG src='../images/top2.gif' border=0></A>");
			sw.WriteLine("</TD></TR><TR bgColor=#ffffff><TD align=left><A href=\"mailto:"+ds.Tables[0].Rows[0][2]+"\"><IMG src=../images/top3.gif border=0></A></TD></TR></TABLE><BR style=\"OVERFLOW: hidden; LINE-HEIGHT: 1px\">");
			sw.WriteLine("<TABLE width=760 border=0 align=center cellPadding=0 cellSpacing=1 class=\"search\">"+tmp+"</TD></TR></TABLE>");
			sw.Close();
			// Every "../" is stripped, so the same links resolve from the site root for the second
			// copy.
			tmp=tmp.Replace("../","");
			sw=new StreamWriter(Server.MapPath("../top.ascx"),false,System.Text.Encoding.Default);
			sw.WriteLine("<%@ Control %>");
			sw.WriteLine("<TABLE class='TableBorder' cellSpacing=0 cellPadding=0 width=760 align=center border=0><TR bgColor=#ffffff><TD align=left width=210 height=70 rowSpan=3> <IMG src='upimg/"+ds.Tables[0].Rows[0][4]+"' width=210 height=64 border=0>");
			sw.WriteLine("</TD><TD align=center width=463 rowSpan=3><img src='upimg/"+ds.Tables[0].Rows[0][8]+"' border=0 height=70 width=463 align='middle'></TD><TD align=left><A onclick=\"this.style.behavior='url(#default#homepage)';this.sethomepage('"+ds.Tables[0].Rows[0][1]+"');return false;\" href=\"#\"><IMG src='images/top1.gif' border=0></A>");
			sw.WriteLine("</TD></TR><TR bgColor=#ffffff><TD align=left><A href=\"javascript:window.external.AddFavorite('"+ds.Tables[0].Rows[0][1]+"',%20'"+ds.Tables[0].Rows[0][3]+"')\"><IMG src='images/top2.gif' border=0></A>");
			sw.WriteLine("</TD></TR><TR bgColor=#ffffff><TD align=left><A href=\"mailto:"+ds.Tables[0].Rows[0][2]+"\"><IMG src=images/top3.gif border=0></A></TD></TR></TABLE><BR style=\"OVERFLOW: hidden; LINE-HEIGHT: 1px\">");
			sw.WriteLine("<TABLE width=760 border=0 align=center cellPadding=0 cellSpacing=1 class=\"search\">"+tmp+"</TD></TR></TABLE>");
			// Only the root copy includes AdRotator.htm.
			sw.WriteLine("<!--#include file=\"AdRotator.htm\"-->");
			sw.Close();
			ds.Dispose();
		}

		private void sortlist_ItemCreated(object sender, DataGridItemEventArgs e)
		{
			// Passes each created grid item and column index 5 to static_class.Set_del.
			static_class.Set_del(e,5);
		}

		private void updatop_Click(object sender, System.EventArgs e)
		{
			topupdate();
			// The page reloads after saving, so the grid is rebuilt from scratch.
			Response.Write("<script>alert(\"保存成功\");window.location.href='admin_sort.aspx';</script>");

		}

	}
}
