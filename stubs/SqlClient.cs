// Stand-in for SQL Server, which does not exist here: the System.Data.SqlClient types and members the
// sites call, compiled into them. The database named by "AttachDbFilename=|DataDirectory|file" (under
// the site's App_Data, as SQL Server Express attaches it) is a SQLite file. T-SQL is translated by
// Stubs.Lite; stored procedures are the SQL bodies the schema keeps in table sys_procedures, where
// "select @out=expr ..." sets output parameters; backup/restore database copy the file.
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;
using Stubs;

namespace System.Data.SqlClient
{
	public class SqlConnection : LiteConnection
	{
		public readonly string Database;
		/// <summary>
		/// Only Initial Catalog, Database and AttachDbFilename are read; server, credentials and
		/// the other keys are ignored.
		/// </summary>
		public SqlConnection(string connectionString)
		{
			foreach (string part in connectionString.Split(';'))
			{
				int eq = part.IndexOf('=');
				if (eq < 0) continue;
				string key = part.Substring(0, eq).Trim().ToLower(), value = part.Substring(eq + 1).Trim();
				if (key == "initial catalog" || key == "database") Database = value;
				if (key == "attachdbfilename")
				{
					string dir = AppDomain.CurrentDomain.GetData("DataDirectory") as string ?? Path.Combine(System.Web.HttpRuntime.AppDomainAppPath, "App_Data");
					File = value.Replace("|DataDirectory|", dir + "/");
				}
			}
		}
	}

	public class SqlParameter
	{
		public string ParameterName;
		public SqlDbType SqlDbType = SqlDbType.NVarChar;
		public int Size;
		public object Value;
		public ParameterDirection Direction = ParameterDirection.Input;
		public SqlParameter(string name, SqlDbType type) { ParameterName = name; SqlDbType = type; }
		public SqlParameter(string name, object value) { ParameterName = name; Value = value; }
	}

	public class SqlParameterCollection
	{
		readonly List<SqlParameter> list = new List<SqlParameter>();
		public SqlParameter Add(SqlParameter p) { list.Add(p); return p; }
		public SqlParameter Add(string name, SqlDbType type) { return Add(new SqlParameter(name, type)); }
		public SqlParameter Add(string name, SqlDbType type, int size) { var p = Add(name, type); p.Size = size; return p; }
		public SqlParameter AddWithValue(string name, object value) { return Add(new SqlParameter(name, value)); }
		public SqlParameter this[string name] { get { return list.Find(p => p.ParameterName == name); } }
		public int Count { get { return list.Count; } }
		internal List<SqlParameter> All { get { return list; } }
	}

	public class SqlCommand
	{
		static readonly Regex Backup = new Regex(@"^\s*(use\s+\w+\s*;)?\s*(backup|restore)\s+database\s+@\w+\s+(to|from)\s+disk\s*=\s*(@\w+)\s*;?\s*$", RegexOptions.IgnoreCase);
		static readonly Regex Name = new Regex(@"(?<!@)@\w+");
		public string CommandText;
		public SqlConnection Connection;
		public CommandType CommandType = CommandType.Text;
		public readonly SqlParameterCollection Parameters = new SqlParameterCollection();
		public SqlCommand(string sql, SqlConnection con) { CommandText = sql; Connection = con; }

		/// <summary>
		/// A batch of selects returns 0 here, where SqlClient's ExecuteNonQuery returns -1 for
		/// statements other than insert, update and delete.
		/// </summary>
		public int ExecuteNonQuery() { int n; Run(0, 0, out n); return n; }
		/// <summary>
		/// All result sets are read before the reader is returned, so it does not need the
		/// connection to stay open as SqlDataReader does.
		/// </summary>
		public SqlDataReader ExecuteReader() { int n; return new SqlDataReader(Run(0, 0, out n)); }
		public object ExecuteScalar()
		{
			int n;
			var sets = Run(0, 0, out n);
			return sets.Count > 0 && sets[0].Rows.Count > 0 ? sets[0].Rows[0][0] : null;
		}

		/// Runs the text or procedure; returns its result sets (the first paged as start/max asks).
		internal List<DataTable> Run(int start, int max, out int affected)
		{
			if (Connection == null || Connection.Lite == null) throw new InvalidOperationException("ExecuteReader requires an open and available Connection.");
			affected = 0;
			var sets = new List<DataTable>();
			Match b = Backup.Match(CommandText);
			if (b.Success)
			{
				string path = Convert.ToString(Parameters[b.Groups[4].Value].Value).Trim().Replace('\\', '/');
				if (b.Groups[2].Value.ToLower() == "restore" && Regex.IsMatch(b.Groups[1].Value, @"^use\s+" + Connection.Database + @"\s*;$", RegexOptions.IgnoreCase))
					throw new InvalidOperationException("Exclusive access could not be obtained because the database is in use.");
				if (b.Groups[2].Value.ToLower() == "backup") Statement("vacuum into @path", new Dictionary<string, object> { { "@path", path } }, sets, 0, 0, ref affected);
				else { Connection.Close(); System.IO.File.Copy(path, Connection.File, true); Connection.Open(); }
				return sets;
			}
			var values = new Dictionary<string, object>();
			foreach (var p in Parameters.All)
				if (p.Value == null && p.Direction == ParameterDirection.Input) throw new InvalidOperationException("The parameterized query expects the parameter '" + p.ParameterName + "', which was not supplied.");
				else values[p.ParameterName] = Stubs.Lite.Store(p.Value, p.SqlDbType == SqlDbType.DateTime);
			string sql = CommandText;
			if (CommandType == CommandType.StoredProcedure)
			{
				var body = new SqliteCommand("select body from sys_procedures where name=@n", Connection.Lite);
				body.Parameters.Add(new SqliteParameter("@n", CommandText));
				sql = body.ExecuteScalar() as string;
				if (sql == null) throw new InvalidOperationException("Could not find stored procedure '" + CommandText + "'.");
			}
			foreach (string statement in Split(sql, ';'))
				if (statement.Trim() != "") Statement(Stubs.Lite.Translate(statement, false), values, sets, sets.Count == 0 ? start : 0, sets.Count == 0 ? max : 0, ref affected);
			foreach (var p in Parameters.All)
				if (p.Direction != ParameterDirection.Input) p.Value = values[p.ParameterName];
			return sets;
		}

		/// One statement: "select @a=x,@b=y ..." assigns its first row to the variables; other
		/// statements add a result set when they return columns.
		void Statement(string sql, Dictionary<string, object> values, List<DataTable> sets, int start, int max, ref int affected)
		{
			var assigned = new List<string>();
			Match sel = Regex.Match(sql, @"^\s*select\s+", RegexOptions.IgnoreCase);
			if (sel.Success)
			{
				string rest = sql.Substring(sel.Length);
				int from = TopLevel(rest, " from ");
				var items = Split(from < 0 ? rest : rest.Substring(0, from), ',');
				if (items.TrueForAll(i => Regex.IsMatch(i, @"^\s*@\w+\s*=")))
				{
					var exprs = new List<string>();
					foreach (string i in items) { int eq = i.IndexOf('='); assigned.Add(i.Substring(0, eq).Trim()); exprs.Add(i.Substring(eq + 1)); }
					sql = "select " + string.Join(",", exprs) + (from < 0 ? "" : rest.Substring(from));
				}
			}
			using (var cmd = new SqliteCommand(sql, Connection.Lite))
			{
				// A @name with no matching parameter is bound as null here, where SQL Server
				// rejects a variable that was never declared.
				foreach (Match m in Name.Matches(sql))
					if (!cmd.Parameters.Contains(m.Value)) cmd.Parameters.Add(new SqliteParameter(m.Value, values.ContainsKey(m.Value) ? values[m.Value] : DBNull.Value));
				using (var r = cmd.ExecuteReader())
				{
					if (assigned.Count > 0)
					{
						// Variables take the first row's values, where T-SQL's select @v=... takes
						// the last row's; with no row they keep their values, as in T-SQL.
						if (r.Read()) for (int i = 0; i < assigned.Count; i++) values[assigned[i]] = Stubs.Lite.Read(r.IsDBNull(i) ? null : r.GetValue(i));
						return;
					}
					if (r.FieldCount > 0) sets.Add(Stubs.Lite.Load(r, start, max, null));
					else affected += r.RecordsAffected;
				}
			}
		}

		static int TopLevel(string s, string word)
		{
			int depth = 0; bool quoted = false;
			for (int i = 0; i < s.Length; i++)
			{
				char c = s[i];
				if (c == '\'') quoted = !quoted;
				else if (!quoted && c == '(') depth++;
				else if (!quoted && c == ')') depth--;
				else if (!quoted && depth == 0 && string.Compare(s, i, word, 0, word.Length, true) == 0) return i;
			}
			return -1;
		}

		static List<string> Split(string s, char sep)
		{
			var parts = new List<string>();
			int at;
			while ((at = TopLevel(s, sep.ToString())) >= 0) { parts.Add(s.Substring(0, at)); s = s.Substring(at + 1); }
			parts.Add(s);
			return parts;
		}
	}

	public class SqlDataReader : RowReader
	{
		public SqlDataReader(List<DataTable> sets) : base(sets) { }
	}

	public class SqlDataAdapter
	{
		public SqlCommand SelectCommand;
		public SqlDataAdapter(string sql, SqlConnection con) { SelectCommand = new SqlCommand(sql, con); }
		public SqlDataAdapter(SqlCommand cmd) { SelectCommand = cmd; }
		public int Fill(DataSet ds) { return Fill(ds, 0, 0, "Table"); }
		public int Fill(DataSet ds, string table) { return Fill(ds, 0, 0, table); }
		public int Fill(DataSet ds, int start, int max, string table)
		{
			return SelectCommand.Connection.Opened(() =>
			{
				int n, rows = 0;
				var sets = SelectCommand.Run(start, max, out n);
				for (int i = 0; i < sets.Count; i++)
				{
					string name = i == 0 ? table : table + i;
					DataTable t = ds.Tables[name];
					if (t == null) { sets[i].TableName = name; ds.Tables.Add(sets[i]); }
					else foreach (DataRow r in sets[i].Rows) t.ImportRow(r);
					rows += sets[i].Rows.Count;
				}
				return rows;
			});
		}
	}
}
