// Stand-in plumbing, not part of the site: shared by the Jet (OleDb.cs) and SQL Server (SqlClient.cs)
// replacements. It runs their SQL on a SQLite file through Mono.Data.Sqlite, translating the dialect,
// and hands rows back typed as those engines give them (whole numbers as Int32).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace Stubs
{
	public static class Lite
	{
		public const string DateFormat = "yyyy-MM-dd HH:mm:ss";
		static readonly Regex Top = new Regex(@"^\s*select\s+top\s+(\d+)\s+", RegexOptions.IgnoreCase);
		static readonly Regex DateText = new Regex(@"^\d{1,4}[/-]\d{1,2}[/-]\d{1,4}( \d{1,2}:\d{2}(:\d{2})?)?$");

		public static SqliteConnection Open(string file)
		{
			if (!System.IO.File.Exists(file)) throw new System.IO.FileNotFoundException("database not found", file);
			var con = new SqliteConnection("Data Source=" + file);
			con.Open();
			using (var cmd = con.CreateCommand()) { cmd.CommandText = "PRAGMA busy_timeout=10000"; cmd.ExecuteNonQuery(); }
			return con;
		}

		/// Jet or T-SQL to SQLite: TOP n, #date# and date-like string literals, true/false, `+` beside a
		/// string literal, getdate(), @@identity; with positional=true every ?/@name becomes a positional ?.
		public static string Translate(string sql, bool positional)
		{
			int limit = -1;
			Match m = Top.Match(sql);
			if (m.Success) { limit = int.Parse(m.Groups[1].Value); sql = "select " + sql.Substring(m.Length); }
			var sb = new StringBuilder();
			int i = 0;
			while (i < sql.Length)
			{
				char c = sql[i];
				if (c == '\'')
				{
					int j = i + 1;
					while (j < sql.Length && !(sql[j] == '\'' && (j + 1 >= sql.Length || sql[j + 1] != '\''))) j += sql[j] == '\'' ? 2 : 1;
					string body = sql.Substring(i + 1, Math.Min(j, sql.Length) - i - 1);
					DateTime d;
					if (DateText.IsMatch(body) && DateTime.TryParse(body, CultureInfo.InvariantCulture, DateTimeStyles.None, out d))
						body = d.ToString(DateFormat);
					sb.Append('\'').Append(body).Append('\'');
					i = j + 1;
				}
				else if (c == '#' && positional)
				{
					int j = sql.IndexOf('#', i + 1);
					sb.Append('\'').Append(DateTime.Parse(sql.Substring(i + 1, j - i - 1), CultureInfo.InvariantCulture).ToString(DateFormat)).Append('\'');
					i = j + 1;
				}
				else if (c == '+' && (LastNonSpace(sb) == '\'' || NextNonSpace(sql, i + 1) == '\''))
				{
					sb.Append("||"); i++;
				}
				else if (c == '@' && i + 1 < sql.Length && sql[i + 1] == '@')
				{
					int j = Word(sql, i + 2);
					sb.Append(sql.Substring(i + 2, j - i - 2).ToLower() == "identity" ? "last_insert_rowid()" : sql.Substring(i, j - i));
					i = j;
				}
				else if (c == '@' && positional)
				{
					sb.Append('?'); i = Word(sql, i + 1);
				}
				else if (char.IsLetter(c) || c == '_')
				{
					int j = Word(sql, i);
					string w = sql.Substring(i, j - i);
					string lw = w.ToLower();
					if (lw == "true") w = "1";
					else if (lw == "false") w = "0";
					else if (lw == "getdate" && sql.Substring(j).TrimStart().StartsWith("()"))
					{
						w = "datetime('now','localtime')"; j = sql.IndexOf(')', j) + 1;
					}
					sb.Append(w); i = j;
				}
				else { sb.Append(c); i++; }
			}
			if (limit >= 0) sb.Append(" limit ").Append(limit);
			return sb.ToString();
		}

		static int Word(string s, int i) { while (i < s.Length && (char.IsLetterOrDigit(s[i]) || s[i] == '_')) i++; return i; }
		static char LastNonSpace(StringBuilder sb) { for (int i = sb.Length - 1; i >= 0; i--) if (!char.IsWhiteSpace(sb[i])) return sb[i]; return '\0'; }
		static char NextNonSpace(string s, int i) { for (; i < s.Length; i++) if (!char.IsWhiteSpace(s[i])) return s[i]; return '\0'; }

		/// A value as it is stored: dates as text SQLite compares in order, yes/no as 1/0.
		public static object Store(object v, bool isDate)
		{
			if (v == null) return DBNull.Value;
			if (isDate && v is string) v = DateTime.Parse((string)v, CultureInfo.CurrentCulture);
			if (v is DateTime) return ((DateTime)v).ToString(DateFormat);
			if (v is bool) return (bool)v ? 1 : 0;
			return v;
		}

		public static object Read(object v)
		{
			if (v is long && (long)v >= int.MinValue && (long)v <= int.MaxValue) return (int)(long)v;
			return v ?? DBNull.Value;
		}

		/// Rows start..start+max-1 (max 0: all) of a result set into a table typed by its values.
		public static DataTable Load(IDataReader r, int start, int max, DataTable t)
		{
			var rows = new List<object[]>();
			for (int n = 0; r.Read(); n++)
			{
				if (n < start || (max > 0 && n >= start + max)) continue;
				var row = new object[r.FieldCount];
				for (int k = 0; k < row.Length; k++) row[k] = Read(r.IsDBNull(k) ? null : r.GetValue(k));
				rows.Add(row);
			}
			t = t ?? new DataTable();
			var names = new List<string>();
			for (int k = 0; k < r.FieldCount; k++)
			{
				string name = r.GetName(k);
				for (int n = 1; names.Contains(name); n++) name = r.GetName(k) + n;
				names.Add(name);
				if (t.Columns.Contains(name)) continue;
				Type type = null;
				foreach (var row in rows)
					if (row[k] != DBNull.Value) type = type == null || type == row[k].GetType() ? row[k].GetType() : typeof(object);
				if (type == null) { type = r.GetFieldType(k); if (type == typeof(long)) type = typeof(int); }
				t.Columns.Add(name, type);
			}
			foreach (var row in rows)
			{
				var dr = t.NewRow();
				for (int k = 0; k < row.Length; k++) dr[names[k]] = row[k];
				t.Rows.Add(dr);
			}
			return t;
		}
	}

	/// The connection both stand-ins share: SQLite on the database file, open between Open and Close.
	public class LiteConnection
	{
		internal string File;
		internal SqliteConnection Lite;
		public void Open() { Close(); Lite = Stubs.Lite.Open(File); }
		public void Close() { if (Lite != null) Lite.Dispose(); Lite = null; }

		/// Runs the work on this connection, opening and closing it around the work when it is closed, as Fill does.
		internal T Opened<T>(Func<T> work)
		{
			bool opened = Lite == null;
			if (opened) Open();
			try { return work(); }
			finally { if (opened) Close(); }
		}
	}

	/// A forward-only reader over result sets already read, so a page may leave it open.
	public class RowReader : DbDataReader
	{
		readonly List<DataTable> sets;
		int set, row = -1;
		bool closed;
		public RowReader(List<DataTable> sets) { this.sets = sets.Count > 0 ? sets : new List<DataTable> { new DataTable() }; }
		DataTable T { get { return sets[set]; } }
		public override bool Read() { return ++row < T.Rows.Count; }
		public override bool NextResult() { if (set + 1 >= sets.Count) return false; set++; row = -1; return true; }
		public override object GetValue(int i) { return T.Rows[row][i]; }
		public override int FieldCount { get { return T.Columns.Count; } }
		public override object this[int i] { get { return GetValue(i); } }
		public override object this[string name] { get { return GetValue(GetOrdinal(name)); } }
		public override string GetName(int i) { return T.Columns[i].ColumnName; }
		/// <summary>
		/// Returns -1 for an unknown name, where ADO.NET readers throw IndexOutOfRangeException.
		/// </summary>
		public override int GetOrdinal(string name) { return T.Columns.IndexOf(name); }
		public override int GetValues(object[] values) { int n = Math.Min(values.Length, FieldCount); for (int i = 0; i < n; i++) values[i] = GetValue(i); return n; }
		public override bool IsDBNull(int i) { return GetValue(i) == DBNull.Value; }
		public override Type GetFieldType(int i) { return T.Columns[i].DataType; }
		public override string GetDataTypeName(int i) { return GetFieldType(i).Name; }
		public override bool HasRows { get { return T.Rows.Count > 0; } }
		public override bool IsClosed { get { return closed; } }
		/// <summary>
		/// Only sets the flag, so Read and GetValue keep working after Close, where a closed
		/// ADO.NET reader throws InvalidOperationException.
		/// </summary>
		public override void Close() { closed = true; }
		/// <summary>
		/// Always -1, where the ADO.NET readers report the rows changed by an insert, update or
		/// delete in the batch.
		/// </summary>
		public override int RecordsAffected { get { return -1; } }
		public override int Depth { get { return 0; } }
		public override IEnumerator GetEnumerator() { return new DbEnumerator(this); }
		/// <summary>
		/// These getters convert with Convert, so GetBoolean of 1 gives true and GetString of a
		/// number gives its text; SqlDataReader and OleDbDataReader do no conversion and throw
		/// InvalidCastException.
		/// </summary>
		public override bool GetBoolean(int i) { return Convert.ToBoolean(GetValue(i)); }
		public override byte GetByte(int i) { return Convert.ToByte(GetValue(i)); }
		/// <summary>
		/// Byte and character streaming is not supported here, unlike the real readers.
		/// </summary>
		public override long GetBytes(int i, long o, byte[] b, int bo, int l) { throw new NotSupportedException(); }
		public override char GetChar(int i) { return Convert.ToChar(GetValue(i)); }
		public override long GetChars(int i, long o, char[] b, int bo, int l) { throw new NotSupportedException(); }
		public override DateTime GetDateTime(int i) { return Convert.ToDateTime(GetValue(i)); }
		public override decimal GetDecimal(int i) { return Convert.ToDecimal(GetValue(i)); }
		public override double GetDouble(int i) { return Convert.ToDouble(GetValue(i)); }
		public override float GetFloat(int i) { return Convert.ToSingle(GetValue(i)); }
		public override Guid GetGuid(int i) { return (Guid)GetValue(i); }
		public override short GetInt16(int i) { return Convert.ToInt16(GetValue(i)); }
		public override int GetInt32(int i) { return Convert.ToInt32(GetValue(i)); }
		public override long GetInt64(int i) { return Convert.ToInt64(GetValue(i)); }
		public override string GetString(int i) { return Convert.ToString(GetValue(i)); }
	}
}
