/*
 * Admin action that rebuilds two user control files for the public site on every load. After the
 * IP lock and admin session checks, it walks the visible soft categories and then the visible
 * article categories. For each category it appends to select a grid cell listing that category's
 * ten newest entries, and the grid is written to ../index.ascx. It then builds the ten most-viewed
 * articles and the ten most-viewed recommended articles into text2 and text3 and writes them to
 * ../leftarticle.ascx. Each stage writes its exception text to the response; the first two stages
 * also stop the method.
 */
namespace lorravio.down_admin
{
	using System;
	using System.Data;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
    using gardavo;


	/// <summary>
	///		Buildindex 的摘要说明。
	/// </summary>
	public class Buildindex : Basic_class
	{
		/// <summary>
		/// select gathers the grid markup across both category loops; as a field it starts null,
		/// which string concatenation treats as empty.
		/// </summary>
		protected string sql;	
		protected string select,color;
		/// <summary>
		/// Set once when the page object is built; entries whose date matches it are drawn in red.
		/// </summary>
		protected DateTime nowtime=System.DateTime.Now;
		protected string article_name,text2,text3;
		private void Page_Load(object sender, System.EventArgs e)
		{
            // This branch returns without Response.End, so the rest of the page still renders
            // after the script.
            if (idcheck.check_ip(idcheck.getip()))
            {
                Response.Write("<script>alert(\"对不起,你的IP已被锁定\");window.location.href='../error.htm';</script>");
                return;
            }
			if (!idcheck.checkadmin(Session["username"],Session["ispass"]))
			{
				Response.Write("<script>alert(\"请先登陆\");window.location.href='default.aspx';</script>");
				this.Response.End();
				return;
			}		
			try
			{
				ds=new DataSet();
				// Soft categories are typeid 1 with state above 1, in listid order; their position
				// decides the column they fall in.
				sql="select id,sort from sorts where typeid=1 and state>1 order by listid";
				Adp=new System.Data.SqlClient.SqlDataAdapter(sql,Con);
				Adp.Fill(ds);
				int i;
				for(i=0;i<ds.Tables[0].Rows.Count;i++)
				{
					// Even indexes open a new row, except index 0 because the table text written
					// later opens the first row; odd indexes get a 1-pixel divider first. Three
					// categories give cell, divider, cell, then </tr><tr> and a third cell.
					if(i%2==0)		
					{
						if(i>0)
						{
							select +="</tr><tr>";				
						}
					}
					else
					{
						select += "<td width=1 background='images/xt1.jpg'></td>";
					}
	

					select = select+"<td valign='top' width='50%' bgcolor=#ffffff><!--"+Server.HtmlEncode(ds.Tables[0].Rows[i][1].ToString())+"--><TABLE width='100%' border=0 align=center cellPadding=0 cellSpacing=1 class='tablebody3'>";
					select = select+"<TBODY><TR><Th align=left width='75%'>&nbsp;&nbsp;&nbsp;"+Server.HtmlEncode(ds.Tables[0].Rows[i][1].ToString())+"</Th><Th width='25%'><A " +
					" href=softlist.aspx?sortid="+ds.Tables[0].Rows[i][0].ToString()+"><IMG alt='更多"+Server.HtmlEncode(ds.Tables[0].Rows[i][1].ToString())+"' src='images/new_more.gif' width=37 height=16 border=0></A></Th></TR></TBODY></TABLE>";

					select += "<TABLE cellSpacing=0 cellPadding=3 width='100%' align=center border=0><TBODY>";

					// addtime<=getdate() leaves out entries dated in the future, and only the ten
					// newest are read.
					sql="select top 10 id,soft_names,from_type,typeid,addtime,soft_garde,downcount from soft where from_sortid="+System.Int32.Parse (ds.Tables[0].Rows[i][0].ToString())+" and addtime<=getdate() order by addtime desc";
					cmd=new System.Data.SqlClient.SqlCommand(sql,Con);
					Con.Open();
					dr=cmd.ExecuteReader();
					// Each branch closes Con itself, since the connection is reopened for the next
					// category.
					if (!dr.HasRows)
					{
						select += "<tr><td>对不起,暂无程序提供下载!</td></tr>";
						select += "<tr><td height=5></td></tr>";
						Con.Close();
					}
					else 
					{
						// j caps the loop at ten rows, the same limit as the top 10 in the query.
						int j=10;
						while (dr.Read() && j>0)
						{
							j --;
							DateTime sorttime=(DateTime)dr[4];
							// Comparing short date strings marks only entries added on today's
							// calendar date.
							if(sorttime.ToString("d") == nowtime.ToString("d"))
							{
								color="#FF0000";
							}
							else
							{
								color="#999999";
							}
							string titlename;
							titlename=dr[1].ToString();
							// Titles over 15 characters keep only characters 0 to 14, with no
							// ellipsis in this list.
							if(titlename.Length>15)
							{
								titlename=titlename.Remove(15,titlename.Length-15);
							}
							select += "<TR><TD style='FONT-SIZE: 9pt; LINE-HEIGHT: 100%'>&nbsp;[<A href=sort_list.aspx?sortid="+dr[3].ToString()+">"+Server.HtmlEncode(dr[2].ToString())+"</A>] "+
							"<A class=TableLink title='程序名:"+Server.HtmlEncode(dr[1].ToString())+"<br>源码等级:<img src=images/"+dr[5].ToString()+" height=12 border=0><br>下载次数:"+dr[6].ToString()+"次' href='show.aspx?id="+dr[0].ToString()+"' target=_blank>"+Server.HtmlEncode(titlename)+"</A>&nbsp;&nbsp;<FONT color="+color+">&nbsp;"+
							"["+sorttime.Month+"-"+sorttime.Day+"]</FONT><BR></TD></TR>";
						}
						select += "<tr><td height=5></td></tr>";
						Con.Close();
					}
					select += "</TBODY></TABLE></td>";
					ds.Dispose();
				}
			}
			catch(System.Exception err)
			{
				// The method returns here, before either control file is written.
				Response.Write(err.ToString());
				return;
			}

			try
			{
				ds=new DataSet();
				sql="select id,sort from sorts where typeid=2 and state>1 order by listid";
				Adp=new System.Data.SqlClient.SqlDataAdapter(sql,Con);
				Adp.Fill(ds);
				int i;
				for(i=0;i<ds.Tables[0].Rows.Count;i++)
				{
					// Index 0 also emits </tr><tr> here, which closes the last soft row so the
					// article cells start on a fresh row.
					if(i%2==0)		
					{
						select +="</tr><tr>";				
					}
					else
					{
						select += "<td width=1 background='images/xt1.jpg'></td>";
					}
					
				

					select = select+"<td valign='top' width='50%' bgcolor=#ffffff><!--"+Server.HtmlEncode(ds.Tables[0].Rows[i][1].ToString())+"--><TABLE width='100%' border=0 align=center cellPadding=0 cellSpacing=1 class='tablebody3'>";
					select = select+"<TBODY><TR><Th align=left width='75%'>&nbsp;&nbsp;&nbsp;"+Server.HtmlEncode(ds.Tables[0].Rows[i][1].ToString())+"</Th><Th width='25%'><A" +
						" href=article.aspx?typeid="+ds.Tables[0].Rows[i][0].ToString()+"><IMG alt='更多"+Server.HtmlEncode(ds.Tables[0].Rows[i][1].ToString())+"' src='images/new_more.gif' width=37 height=16 border=0></A></Th></TR></TBODY></TABLE>";
					select += "<TABLE cellSpacing=1 cellPadding=3 width='100%' align=center border=0 class='Tablebody'><TBODY>";


					// Article lists have no date filter, unlike the soft lists.
					sql="select top 10 id,article_name,addtime,difficulty,look_count from article where from_sortid="+System.Int32.Parse (ds.Tables[0].Rows[i][0].ToString())+"  order by addtime desc";
					cmd=new System.Data.SqlClient.SqlCommand(sql,Con);
					Con.Open();
					dr=cmd.ExecuteReader();
					if (!dr.HasRows)
					{
						select += "<tr><td bgcolor=#FFFFFF>暂无此类型技术文章!</td></tr>";
						select += "<tr><td height=5></td></tr>";
						Con.Close();
					}
					else 
					{
						int j=10;
						while (dr.Read() && j>0)
						{
							j --;
							DateTime sorttime=(DateTime)dr[2];
							if(sorttime.ToString("d") == nowtime.ToString("d"))
							{
								color="#FF0000";
							}
							else
							{
								color="#999999";
							}
							string titlename;
							titlename=dr[1].ToString();
							if(titlename.Length>15)
							{
								// Article titles get "..." after the 15-character cut.
								titlename=titlename.Remove(15,titlename.Length-15)+"...";
							}
							select += "<TR><TD style='FONT-SIZE: 9pt; LINE-HEIGHT: 100%' bgcolor=#FFFFFF>&nbsp;<img src='images/arrow.gif' width=8 height=7 border=0>&nbsp;<A class=TableLink title='文章名称:&nbsp;"+Server.HtmlEncode(dr[1].ToString())+"<br>难度系数:<img src=images/"+dr[3].ToString()+" height=12 border=0><br>人气指数:"+dr[4].ToString()+"' href='article_show.aspx?id="+dr[0].ToString()+"' target=_blank>"+Server.HtmlEncode(titlename)+"</A>&nbsp;&nbsp;<FONT color="+color+">&nbsp;"+
								"["+sorttime.Month+"-"+sorttime.Day+"]</FONT><BR></TD></TR>";
						}
						select += "<tr><td height=5></td></tr>";
						Con.Close();
					}
					select += "</TBODY></TABLE></td>";
					ds.Dispose();
				}
			}
			catch(System.Exception err)
			{
				Response.Write(err.ToString());
				return;
			}
		

			try
			{
				// false overwrites the file on each run; the Control directive on the first line
				// makes the file a user control.
				fs=new System.IO.StreamWriter(Server.MapPath("../index.ascx"),false,System.Text.Encoding.Default);

				fs.WriteLine("<%@ Control %>");
				fs.WriteLine("<table cellSpacing=1 cellPadding=0 width='100%' align='center' border='0' class=\"tablebody3\"><tr>");
				// select supplies the cells; the lines around it open the first row and close the
				// last.
				fs.WriteLine(select);
				fs.WriteLine("</tr></table>");
				fs.Close();
			}
			catch(System.Exception err)
			{
				// A write failure is reported but does not stop the side-list build below.
				Response.Write(err.ToString());
			}
			try
			{
				// Joins each article to its category name to rank all articles by look_count.
				sql="select top 10 a.id,a.article_name,a.look_count,b.sort from article a,sorts b where a.from_sortid=b.id order by a.look_count desc";
				cmd=new System.Data.SqlClient.SqlCommand(sql,Con);
				Con.Open ();
				dr=cmd.ExecuteReader ();
				i=10;
				while (dr.Read ())
				{
					i--;
					article_name =dr[1].ToString();
					if(article_name.Length>15)
					{
						article_name=article_name.Remove(15,article_name.Length-15)+"...";
					}					
					text2=text2+"&nbsp;&nbsp;<a title='文章名称:"+Server.HtmlEncode(dr[1].ToString())+"<br>所属类别:"+Server.HtmlEncode(dr[3].ToString())+"<br>查看次数:"+dr[2].ToString()+"' href='article_show.aspx?id="+dr[0].ToString()+"'>"+Server.HtmlEncode(article_name)+"</a><br>";
				}
				// The first reader is closed before the second query runs on the same open
				// connection, which allows one open reader at a time.
				dr.Close();
				// The same ranking, limited to articles whose iscmd flag is 1, which the article
				// recommend toggle sets.
				sql="select top 10 a.id,a.article_name,a.look_count,b.sort from article a,sorts b where a.iscmd=1 and a.from_sortid=b.id order by a.look_count desc";
				cmd=new System.Data.SqlClient.SqlCommand(sql,Con);
				dr=cmd.ExecuteReader ();
				while (dr.Read ())
				{
					article_name =dr[1].ToString();
					if(article_name.Length>15)
					{
						article_name=article_name.Remove(15,article_name.Length-15)+"...";
					}
					text3=text3+"&nbsp;&nbsp;<a title='文章名称:"+Server.HtmlEncode(dr[1].ToString())+"<br>所属栏目:"+Server.HtmlEncode(dr[3].ToString())+"<br>查看次数:"+dr[2].ToString()+"' href='article_show.aspx?id="+dr[0].ToString()+"'>"+Server.HtmlEncode(article_name)+"</a><br>";
				}
				dr.Close();
				Con.Close ();
				string str;
				str="<table width=200 border=0 align=center cellpadding=0 cellspacing=0 class='TableBorder'><tr><td height=25 align=center bgcolor=#6b696b><strong><font color='#ffffff'>热门文章</font></strong></td>";
				str=str+"<td width=1 background='images/de1.gif'></td></tr><tr><td height='4' colspan='2' background='images/de1.gif'></td></tr><tr><td height='20' colspan='2'>"+text2+"<br></td></tr></table><table width=200 border=0 align=center cellpadding=0 cellspacing=0 class='TableBorder'>";
				str=str+"<tr><td height=25 align=center bgcolor=#6b696b><strong><font color=#ffffff>推荐文章</font></strong></td><td width=1 background='images/de1.gif'></td></tr><tr><td height=4 colspan=2 background='images/de1.gif'></td></tr><tr><td height=20 colspan=2>"+text3+"<br></td></tr></table>";
				// leftarticle.ascx is overwritten with both lists, and the success alert is sent
				// only if this write completes.
				fs=new System.IO.StreamWriter(Server.MapPath("../leftarticle.ascx"),false,System.Text.Encoding.Default);

				fs.WriteLine("<%@ Control %>");
				fs.WriteLine(str);
				fs.Close ();
				Response.Write("<script>alert(\"更新成功\");history.back();</script>");
			}
			catch(System.Exception err)
			{
				Response.Write(err.ToString());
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
            this.Load += new System.EventHandler(this.Page_Load);

        }
        #endregion
		private int j=0;		
		/// <summary>
		/// Field initialisers run when the page object is created, so idcheck exists by the time
		/// Load fires.
		/// </summary>
		protected gardavo.other idcheck=new gardavo.other();		
		/// <summary>
		/// Reused for both control files, each opened, written and closed in turn.
		/// </summary>
		protected System.IO.StreamWriter fs;		
		int i,m;

	}
}
