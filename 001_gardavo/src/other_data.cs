/*
 * Reports whether an address appears in the lockip table of the Jet database file whose path,
 * relative to the site root, comes from the SqlConn setting.
 */
using System.Configuration;
using System.Data.OleDb;
using System.Web;

namespace gardavo
{
	public partial class other
	{
		/// IP 是否已被锁定(lockip 表)
		public bool check_ip(string ip)
		{
			OleDbConnection Con=new OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;Data Source="+HttpContext.Current.Server.MapPath("~/"+ConfigurationSettings.AppSettings["SqlConn"]));
			OleDbCommand cmd=new OleDbCommand("select id from lockip where ip=?",Con);
			cmd.Parameters.Add(new OleDbParameter("ip",ip));
			Con.Open();
			bool locked=cmd.ExecuteReader().Read();
			Con.Close();
			return locked;
		}
	}
}
