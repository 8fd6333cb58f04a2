/*
 * Serves an XML listing of the type_sort rows whose from_sortid matches the id query parameter. An
 * ADO recordset is opened over a SQLOLEDB connection built from app settings and saved as XML into
 * one DOM document. That document is transformed by the Cleanerrs.xsl stylesheet loaded into
 * another, and the result is written after an XML declaration.
 */
using System;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using MSXML;
using ADODB;

namespace lorravio.down_admin
{
	/// <summary>
	/// write_xml 的摘要说明。
	/// </summary>
	public class write_xml : System.Web.UI.Page
	{
		//声明引用部分

		MSXML.DOMDocument doc=new MSXML.DOMDocumentClass();
		MSXML.DOMDocument rsdoc=new MSXML.DOMDocumentClass();
		ADODB.ConnectionClass conn=new ADODB.ConnectionClass();

		String sqlconn=System.Configuration.ConfigurationSettings.AppSettings["Sqlconn"];	//获取数据库连接
		String userid=System.Configuration.ConfigurationSettings.AppSettings["uid"];	//获取数据库用户
		String password=System.Configuration.ConfigurationSettings.AppSettings["pwd"];	//获取数据库密码
		ADODB.Recordset rs=new ADODB.RecordsetClass();	//声明记录集对象
		String sql;	//SQL语句
		String xmlchar;	//XML文本
		int id;	//栏目编号
		object sax;

		private void Page_Load(object sender, System.EventArgs e)
		{
			//这个部分主要是定义数据连接以及读出栏目编号
			try
			{
				conn.Provider="SQLOLEDB";
				conn.Open(sqlconn,userid,password,0);
				// A missing id converts to 0; a non-numeric one, or a failed connection, is
				// caught, its text is written out, and the page carries on with id 0.
				id=System.Convert.ToInt32(Request.QueryString["id"]);	//获取栏目编号
			}
			catch(System.Exception ee)
			{
				Response.Write(ee.ToString());
			}

			//这里定义读出的XML格式
			sql="select id as id,type_name from type_sort where from_sortid="+id;
			rs.Open(sql,conn,ADODB.CursorTypeEnum.adOpenDynamic,ADODB.LockTypeEnum.adLockUnspecified,(int)ADODB.CommandTypeEnum.adCmdText);
			doc.load(Server.MapPath("Cleanerrs.xsl"));
			// adPersistXML writes the recordset's schema and rows into rsdoc, which becomes the
			// source document for the transform.
			rs.Save(rsdoc,ADODB.PersistFormatEnum.adPersistXML);
			
			//下面的语句极其重要,否则出来的结果只会是一行文本
			Response.Write("<?xml version='1.0' encoding='GB2312' ?>");

			xmlchar=rsdoc.transformNode(doc);
			Response.Write(xmlchar);
			rs.Close();
			conn.Close();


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
