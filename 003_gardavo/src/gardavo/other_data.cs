/*
 * Each method opens its own connection from the SqlConn setting, runs one parameterized command
 * and closes the connection again. check_ip is true when any lockip row matches the address, and
 * online keeps one row per visiting address in the online table.
 */
using System;
using System.Configuration;
using System.Data.SqlClient;

namespace gardavo
{
	/// <summary>
	/// other 的数据库部分(SQL Server 版):IP 锁定检查与在线人数记录。
	/// </summary>
	public partial class other
	{
		/// IP 是否已被锁定(lockip 表)
		public bool check_ip(string ip)
		{
			SqlConnection Con=new SqlConnection(ConfigurationSettings.AppSettings["SqlConn"]);
			SqlCommand cmd=new SqlCommand("select id from lockip where ip=@ip",Con);
			cmd.Parameters.Add(new SqlParameter("@ip",ip));
			Con.Open();
			bool locked=cmd.ExecuteReader().Read();
			Con.Close();
			return locked;
		}

		/// 记录在线访客:更新此 IP 的最后访问时间,删除 20 分钟未访问的记录(select_stat 的 @online)
		public void online(DateTime now,string ip)
		{
			SqlConnection Con=new SqlConnection(ConfigurationSettings.AppSettings["SqlConn"]);
			// Deleting this address's row before the insert keeps one row per address, and the
			// same statement prunes stale rows: with now at 10:30, rows with lasttime before 10:10
			// are removed.
			SqlCommand cmd=new SqlCommand("delete from online where ip=@ip or lasttime<@old; insert into online(ip,lasttime) values(@ip,@now)",Con);
			cmd.Parameters.Add("@ip",System.Data.SqlDbType.VarChar).Value=ip;
			cmd.Parameters.Add("@now",System.Data.SqlDbType.DateTime).Value=now;
			cmd.Parameters.Add("@old",System.Data.SqlDbType.DateTime).Value=now.AddMinutes(-20);
			Con.Open();
			cmd.ExecuteNonQuery();
			Con.Close();
		}
	}
}
