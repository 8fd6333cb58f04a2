// Stand-in for the Jet engine (Microsoft.Jet.OLEDB.4.0), which does not exist here: the System.Data.OleDb
// types and members the 001 site calls, compiled into it (they take the place of Mono's, which throw).
// The .mdb file that "Data Source=" names is a SQLite database; Jet SQL is translated by Stubs.Lite,
// and ? and @name placeholders are bound by position, as Jet binds them.
using System;
using System.Collections.Generic;
using System.Data;
using Mono.Data.Sqlite;
using Stubs;

namespace System.Data.OleDb
{
	public enum OleDbType { Integer = 3, Date = 7, VarChar = 129, VarWChar = 202 }

	public class OleDbConnection : LiteConnection
	{
		/// <summary>
		/// Only Data Source is read; Provider and the other keys are ignored, unlike
		/// OleDbConnection, which loads the named provider.
		/// </summary>
		public OleDbConnection(string connectionString)
		{
			foreach (string part in connectionString.Split(';'))
				if (part.Trim().StartsWith("Data Source=", StringComparison.OrdinalIgnoreCase))
					File = part.Substring(part.IndexOf('=') + 1).Trim();
		}
	}

	public class OleDbParameter
	{
		public string ParameterName;
		public OleDbType OleDbType = OleDbType.VarWChar;
		public object Value;
		public OleDbParameter(string name, OleDbType type) { ParameterName = name; OleDbType = type; }
		public OleDbParameter(string name, object value) { ParameterName = name; Value = value; }
	}

	public class OleDbParameterCollection
	{
		readonly List<OleDbParameter> list = new List<OleDbParameter>();
		public OleDbParameter Add(OleDbParameter p) { list.Add(p); return p; }
		public OleDbParameter Add(string name, OleDbType type) { return Add(new OleDbParameter(name, type)); }
		public OleDbParameter AddWithValue(string name, object value) { return Add(new OleDbParameter(name, value)); }
		public OleDbParameter this[string name] { get { return list.Find(p => p.ParameterName == name); } }
		public OleDbParameter this[int i] { get { return list[i]; } }
		public int Count { get { return list.Count; } }
		internal void Bind(SqliteCommand cmd)
		{
			foreach (var p in list)
				if (p.Value == null) throw new InvalidOperationException("No value given for one or more required parameters.");
				else cmd.Parameters.Add(new SqliteParameter { Value = Stubs.Lite.Store(p.Value, p.OleDbType == OleDbType.Date) });
		}
	}

	public class OleDbCommand
	{
		public string CommandText;
		public OleDbConnection Connection;
		public readonly OleDbParameterCollection Parameters = new OleDbParameterCollection();
		public OleDbCommand(string sql, OleDbConnection con) { CommandText = sql; Connection = con; }

		SqliteCommand Make()
		{
			if (Connection == null || Connection.Lite == null) throw new InvalidOperationException("ExecuteReader requires an open and available Connection.");
			var cmd = Connection.Lite.CreateCommand();
			cmd.CommandText = Stubs.Lite.Translate(CommandText, true);
			Parameters.Bind(cmd);
			return cmd;
		}
		public int ExecuteNonQuery() { using (var cmd = Make()) return cmd.ExecuteNonQuery(); }
		/// <summary>
		/// Reads every row before returning, so the reader still works after the connection closes;
		/// the real OleDbDataReader reads from the open connection and fails once it is closed.
		/// </summary>
		public OleDbDataReader ExecuteReader() { return new OleDbDataReader(Load(0, 0, null)); }
		internal DataTable Load(int start, int max, DataTable t)
		{
			using (var cmd = Make())
			using (var r = cmd.ExecuteReader())
				return Stubs.Lite.Load(r, start, max, t);
		}
	}

	public class OleDbDataReader : RowReader
	{
		public OleDbDataReader(DataTable t) : base(new List<DataTable> { t }) { }
	}

	public class OleDbDataAdapter
	{
		public OleDbCommand SelectCommand;
		public OleDbDataAdapter(string sql, OleDbConnection con) { SelectCommand = new OleDbCommand(sql, con); }
		public int Fill(DataSet ds, string table) { return Fill(ds, 0, 0, table); }
		public int Fill(DataSet ds, int start, int max, string table)
		{
			return SelectCommand.Connection.Opened(() =>
			{
				DataTable t = ds.Tables[table];
				int before = t == null ? 0 : t.Rows.Count;
				t = SelectCommand.Load(start, max, t);
				if (t.TableName != table) { t.TableName = table; ds.Tables.Add(t); }
				return t.Rows.Count - before;
			});
		}
	}
}
