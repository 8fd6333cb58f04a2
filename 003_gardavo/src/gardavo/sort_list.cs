/*
 * Builds a category page from the sortid query value. Page_Load checks the value, then calls the
 * stored procedure sortlist, which returns the sibling categories as rows and the parent ids and
 * texts as output parameters. It turns the rows into link cells in output, and the 15
 * most-downloaded items of category id into the hotdown rows. On the first request it records the
 * visit and fills the softlist grid through softlistbind. That binding reads id and sortid, so
 * Page_Load must run before it, including when change_page triggers it on a postback.
 */
namespace gardavo {
	using System;
	using System.Data;
	using System.Data.SqlClient;
	using System.Web;
	using System.Web.SessionState;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using lorravio.class_data;

	public class sort_list : Basic_class {	
		
		protected DataGrid softlist;
		protected string sql;
		public string output;
		public string hotdown;
		protected int id;
		protected int i=0,sortid;		
		public int pageindex = 0;
		public int id1;
		public string text1;
		public string text2;		
		protected other idcheck=new other();
		protected System.DateTime nowtime=System.DateTime.Now;
                protected System.Web.UI.WebControls.HyperLink Hyperlink2;

		private void Page_Load(object sender, System.EventArgs e)
		{
			// 在此处放置用户代码以初始化页面
            if(idcheck.checkid(Request.Params["sortid"]))
			{ 
				  // checkid has already accepted the raw value, and int.Parse relies on that.
				  sortid = int.Parse(Request.Params["sortid"]);
			}
			else
			{
				// Response.Redirect with one argument ends the response, so the code below runs
				// only with a valid sortid.
				Response.Redirect("error.htm");
			}
			ds=new DataSet();
        sql = "sortlist"; 
           mycmd=new SqlCommand(sql,Con);
				   mycmd.Parameters.Add("@sortid",SqlDbType.Int,4); 
			   mycmd.Parameters["@sortid"].Value=sortid;
				   mycmd.Parameters.Add("@text1",SqlDbType.NVarChar,1024); 
			   mycmd.Parameters["@text1"].Direction=ParameterDirection.Output;
				   mycmd.Parameters.Add("@text2",SqlDbType.NVarChar,1024); 
			   mycmd.Parameters["@text2"].Direction=ParameterDirection.Output;
               mycmd.Parameters.Add("@id",SqlDbType.Int); 
			   mycmd.Parameters["@id"].Direction=ParameterDirection.Output;
				   mycmd.Parameters.Add("@id1",SqlDbType.Int); 
			   mycmd.Parameters["@id1"].Direction=ParameterDirection.Output;

					 mycmd.CommandType=CommandType.StoredProcedure;

				  Cmd=new SqlDataAdapter(mycmd);
				  Cmd.Fill(ds,"tb1");
				  
				  		// Output parameters are read only after Fill has run the procedure. An
				  		// empty text1 is taken to mean no category data was found.
				  		if(mycmd.Parameters["@text1"].Value.ToString()!="")
			        {  									   
									    // id is set only in this branch. Otherwise it stays 0, and
									    // the later query and the grid use 0.
									    id=(Convert.ToInt32(mycmd.Parameters["@id"].Value));
										id1=Convert.ToInt32(mycmd.Parameters["@id1"].Value);
						   				text1=mycmd.Parameters["@text1"].Value.ToString();
										text2=mycmd.Parameters["@text2"].Value.ToString();
			                            for(i=0;i< ds.Tables["tb1"].Rows.Count;i++)
											{ 
												output=output+"<td HEIGHT=20 ALIGN=CENTER><a href='sort_list.aspx?sortid="+ds.Tables["tb1"].Rows[i][0]+"'>"+Server.HtmlEncode(ds.Tables["tb1"].Rows[i][1].ToString())+"</a></td>";
                                            // Two cells share a table row. After odd indexes the
                                            // row is closed, a divider row is added and a new row
                                            // is opened. With four rows, the breaks come after
                                            // cells 1 and 3.
                                            if (i%2==1)
									        {
                                              output=output+"</tr><tr><td height=1 background='images/line.gif' colspan=2></td></tr><tr>";
									        }
									        
                                            }
                                       }else{
												output="暂无分类";
										 }
                 ds.Dispose();
                 // id is an int, so only a number goes into this text. Only rows with addtime no
                 // later than the database clock are counted, sorted by download count.
                 sql="select TOP 15 a.id,a.soft_names,a.downcount,a.from_type,b.sort from soft a,sorts b where from_sortid="+id+" and a.from_sortid=b.id and a.addtime<=getdate() order by downcount desc";

				  ds=new DataSet();

				  Cmd=new SqlDataAdapter(sql,Con);

				  Cmd.Fill(ds);
	      string sqlcondition;
				  for(i=0;i< ds.Tables[0].Rows.Count;i++)
			      {
					     if(i>15)
					     {
						     break;
					     }
						 sqlcondition=ds.Tables[0].Rows[i][1].ToString();
						 // The link text is cut to 13 characters. For example, a 20-character name
						 // shows only its first 13. The full name still appears in the title
						 // tooltip.
						 if(sqlcondition.Length>13)
						 {
						   sqlcondition=sqlcondition.Substring(0,13);
						   
						 }

					   hotdown=hotdown+"<tr><td height=20>&nbsp;&nbsp;<a title='软件名称:"+Server.HtmlEncode(ds.Tables[0].Rows[i][1].ToString())+"<br>所属栏目:"+Server.HtmlEncode(ds.Tables[0].Rows[i][4].ToString())+"<br>分类:"+Server.HtmlEncode(ds.Tables[0].Rows[i][3].ToString())+"<br>下载次数:"+ds.Tables[0].Rows[i][2].ToString()+"' href='show.aspx?id="+ds.Tables[0].Rows[i][0].ToString()+"'>"+Server.HtmlEncode(sqlcondition)+"</a></td></tr>";
					   
					   	   }
				  ds.Dispose();

				// Paging postbacks rebind from change_page instead, so the visit is recorded only
				// once per page view.
				if(!IsPostBack)
				{	
					     idcheck.online(System.DateTime.Now,idcheck.getip());//插入IP
                         softlistbind();
				}
		}
     private void softlistbind() //绑定datagrid
    {
       ds=new DataSet();
	       sql = "set_softpage";
 	      mycmd=new SqlCommand(sql,Con);
				  mycmd.Parameters.Add("@pageindex",SqlDbType.Int); 
			  mycmd.Parameters["@pageindex"].Value= softlist.CurrentPageIndex;
				   mycmd.Parameters.Add("@pagecount",SqlDbType.Int); 
			  mycmd.Parameters["@pagecount"].Value=softlist.PageSize;
				   mycmd.Parameters.Add("@fromid",SqlDbType.Int); 
			  mycmd.Parameters["@fromid"].Value=id;
                   mycmd.Parameters.Add("@typeid",SqlDbType.Int); 
			  mycmd.Parameters["@typeid"].Value=sortid;
				   mycmd.Parameters.Add("@allcount",SqlDbType.Int); 
			  mycmd.Parameters["@allcount"].Direction=ParameterDirection.Output;

					 mycmd.CommandType=CommandType.StoredProcedure;

				  Cmd=new SqlDataAdapter(mycmd);
				  Cmd.Fill(ds,"tb1");
		   softlist.VirtualItemCount=Convert.ToInt32(mycmd.Parameters["@allcount"].Value);
				   softlist.DataSource=ds.Tables["tb1"];
				   softlist.DataBind();
		  }

        public void change_page(Object sender, DataGridPageChangedEventArgs e) // 翻页处理
	     {
		      // The new index must be set before rebinding, because softlistbind reads
		      // CurrentPageIndex.
		      softlist.CurrentPageIndex=e.NewPageIndex;
					       softlistbind();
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
		/// 设计器支持所需的方法 - 不要使用代码编辑器
		/// 修改此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{    
			this.Load += new System.EventHandler(this.Page_Load);

		}
        public void pageset(Object sender, DataGridItemEventArgs e) // header设置
        {
            // Hands the grid item event and the grid to the shared helper.
            lorravio.class_data.static_class.Set_Page(e,softlist);
        }

		#endregion
	}
}
