/*
 * Serves category lists as XML through legacy COM objects. Page_Load opens an ADO connection with
 * settings from the configuration. It picks a query on sorts by the id query value, saves the
 * recordset into an MSXML document in ADO XML format, transforms that document with Cleanerrs.xsl,
 * and writes the result after a GB2312 declaration.
 */
namespace lorravio {
	using System;
	using System.Web;
	using System.Web.SessionState;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using System.Configuration;
	using MSXML;
	using ADODB;

	public class writexml : System.Web.UI.Page {
		private DOMDocument doc=new  DOMDocument();
		private DOMDocument rsdoc=new DOMDocument();
		private ADODB.Connection conn=new Connection();
		private ADODB._Recordset rs=new Recordset();
		private string sql;
		string sqlconn=System.Configuration.ConfigurationSettings.AppSettings["Sqlconn"];
		string userid=System.Configuration.ConfigurationSettings.AppSettings["uid"];
		string password=System.Configuration.ConfigurationSettings.AppSettings["pwd"];            
		private string xmlchar;
		private int id;
		private object sax;
		private void Page_Load(object sender, System.EventArgs e){
			try
			{
				conn.Provider="SQLOLEDB";
				conn.Open(sqlconn,userid,password,0);
				// Convert.ToInt32 returns 0 for a missing value, which falls to the default case.
				id=Convert.ToInt32(Request.QueryString["id"]);
			}
			catch (Exception a)
			{
				// The exception text is written, and the page then goes on to the query.
				Response.Write(a.ToString());
			}
			switch (id)
			{
				case 1:
					sql="select id,sort from sorts where typeid=1 order by id";
					break;
				// This case selects the columns in the opposite order to case 1, so the stylesheet
				// gets sort before id.
				case 2:
					sql="select sort,id from sorts where typeid=2 order by id";
					break;
				default:
					break;
			}
			rs.Open(sql,conn,CursorTypeEnum.adOpenDynamic,LockTypeEnum.adLockUnspecified,1);
			doc.load(Server.MapPath("Cleanerrs.xsl"));
			// adPersistXML writes the recordset, with its schema and rows, into rsdoc. The
			// stylesheet then works on that layout.
			rs.Save(rsdoc,PersistFormatEnum.adPersistXML);
			Response.Write("<?xml version='1.0' encoding='GB2312' ?>");
			xmlchar=rsdoc.transformNode(doc);
			Response.Write(xmlchar);       
			rs.Close();
			conn.Close();
			
		}
		
		#region Web 窗体设计器生成的代码
		override protected void OnInit(EventArgs e){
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
		private void InitializeComponent(){    
			this.Load += new System.EventHandler(this.Page_Load);
			
		}
		#endregion
	}
}
