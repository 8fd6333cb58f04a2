// Stand-in for the ADODB and MSXML COM libraries (ADO 2.x over SQLOLEDB, MSXML 2.0), which need COM:
// the members lorravio's XML feeds call. A Connection opens through the SQL Server stand-in
// (SqlClient.cs); Recordset.Save writes ADO's persisted XML (adPersistXML) into a DOMDocument, and
// DOMDocument.transformNode runs an XSLT through System.Xml.
using System;
using System.Data;
using System.Data.SqlClient;
using System.Xml;
using System.Xml.Xsl;

namespace ADODB
{
	public enum CursorTypeEnum { adOpenDynamic = 2 }
	public enum LockTypeEnum { adLockUnspecified = -1 }
	public enum CommandTypeEnum { adCmdText = 1 }
	public enum PersistFormatEnum { adPersistXML = 1 }

	public class Connection
	{
		public string Provider;
		internal SqlConnection Sql;
		/// <summary>
		/// userId, password and options are ignored here; ADO's Open hands the user and password to
		/// the provider.
		/// </summary>
		public void Open(string connectionString, string userId, string password, int options)
		{
			Sql = new SqlConnection(connectionString);
			Sql.Open();
		}
		public void Close() { Sql.Close(); }
	}

	public class ConnectionClass : Connection { }

	public interface _Recordset
	{
		void Open(object source, object activeConnection, CursorTypeEnum cursorType, LockTypeEnum lockType, int options);
		void Save(object destination, PersistFormatEnum format);
		void Close();
	}

	public class Recordset : _Recordset
	{
		DataTable rows;
		public void Close() { rows = null; }
		/// <summary>
		/// The cursor type, lock type and options are ignored, and every row is read at once.
		/// </summary>
		public void Open(object source, object activeConnection, CursorTypeEnum cursorType, LockTypeEnum lockType, int options)
		{
			int affected;
			rows = new SqlCommand((string)source, ((Connection)activeConnection).Sql).Run(0, 0, out affected)[0];
		}

		public void Save(object destination, PersistFormatEnum format)
		{
			const string s = "uuid:BDC6E3F0-6DA3-11d1-A2A3-00AA00C14882", dt = "uuid:C2F41010-65B3-11d1-A29F-00AA00C14882", rs = "urn:schemas-microsoft-com:rowset", z = "#RowsetSchema";
			var doc = new XmlDocument();
			XmlElement root = doc.CreateElement("xml");
			root.SetAttribute("xmlns:s", s); root.SetAttribute("xmlns:dt", dt); root.SetAttribute("xmlns:rs", rs); root.SetAttribute("xmlns:z", z);
			doc.AppendChild(root);
			XmlElement schema = doc.CreateElement("s", "Schema", s);
			schema.SetAttribute("id", "RowsetSchema");
			XmlElement type = doc.CreateElement("s", "ElementType", s);
			type.SetAttribute("name", "row"); type.SetAttribute("content", "eltOnly");
			for (int i = 0; i < rows.Columns.Count; i++)
			{
				XmlElement attr = doc.CreateElement("s", "AttributeType", s);
				attr.SetAttribute("name", rows.Columns[i].ColumnName);
				attr.SetAttribute("number", rs, (i + 1).ToString());
				XmlElement datatype = doc.CreateElement("s", "datatype", s);
				Type t = rows.Columns[i].DataType;
				datatype.SetAttribute("type", dt, t == typeof(int) ? "int" : t == typeof(bool) ? "boolean" : t == typeof(DateTime) ? "dateTime" : "string");
				attr.AppendChild(datatype);
				type.AppendChild(attr);
			}
			schema.AppendChild(type);
			root.AppendChild(schema);
			XmlElement data = doc.CreateElement("rs", "data", rs);
			foreach (DataRow r in rows.Rows)
			{
				XmlElement row = doc.CreateElement("z", "row", z);
				foreach (DataColumn c in rows.Columns)
					if (r[c] != DBNull.Value) row.SetAttribute(c.ColumnName, r[c] is DateTime ? ((DateTime)r[c]).ToString("s") : Convert.ToString(r[c]));
				data.AppendChild(row);
			}
			root.AppendChild(data);
			((MSXML.DOMDocument)destination).Xml = doc;
		}
	}

	public class RecordsetClass : Recordset { }
}

namespace MSXML
{
	public class DOMDocument
	{
		internal XmlDocument Xml = new XmlDocument();
		/// <summary>
		/// Always returns true and throws on a file that fails to load, where MSXML's load returns
		/// false.
		/// </summary>
		public bool load(object source) { Xml.Load((string)source); return true; }
		public string transformNode(object stylesheet)
		{
			var xslt = new XslCompiledTransform();
			xslt.Load(((DOMDocument)stylesheet).Xml);
			var output = new System.IO.StringWriter();
			using (var w = XmlWriter.Create(output, xslt.OutputSettings)) xslt.Transform(Xml, w);
			return output.ToString();
		}
	}

	public class DOMDocumentClass : DOMDocument { }
}
