/*
 * Turns text and request data into page output and back for the site's pages, on the part of class
 * other that also inherits checkpass.sessionpass. It gives the client address and a digits-only id
 * test. It also does HTML encoding with line breaks kept as <br>, undoes that encoding for
 * editing, encodes a basic.xml row before it is written into a page, and rewrites UBB tags as HTML
 * by regex.
 */
using System;
using System.Text.RegularExpressions;
using System.Web;

namespace gardavo
{
	/// <summary>
	/// other 的摘要说明：页面共用的 IP、编号检查与 UBB 代码转换(两个版本共用,数据库部分各在 other_data.cs)。
	/// </summary>
	public partial class other : checkpass.sessionpass
	{
		public string getip()
		{
			return HttpContext.Current.Request.UserHostAddress;
		}

		/// 编号只能是数字,且可以转换为 int
		public bool checkid(string s)
		{
			int id;
			// The regex rejects an empty string, signs and spaces, and TryParse then rejects digit
			// strings beyond int.MaxValue, so "2147483648" gives false.
			return s!=null && Regex.IsMatch(s,"^[0-9]+$") && int.TryParse(s,out id);
		}

		public string HTMLEncode(string s)
		{
			// Encoding runs before the <br> replacements so the inserted tags are not escaped, and
			// "\r\n" is replaced before "\n" so a CRLF pair becomes one <br> with no stray \r.
			return HttpUtility.HtmlEncode(s).Replace("'","&#39;").Replace("\r\n","<br>").Replace("\n","<br>");
		}

		/// basic.xml 的网站资料写进页面前先编码;1 网址和 3 网站名称写在脚本字符串里
		public void basicencode(System.Data.DataRow row)
		{
			foreach(System.Data.DataColumn c in row.Table.Columns)
				row[c]=HttpUtility.HtmlEncode(c.Ordinal==1||c.Ordinal==3?HttpUtility.JavaScriptStringEncode(row[c].ToString()):row[c].ToString());
		}

		public string Unhtmlcode(string s)
		{
			return HttpUtility.HtmlDecode(s.Replace("<br>","\r\n"));
		}

		/// UBB 标签转换为 HTML
		public string Ubbcode(string s)
		{
			// The lazy .*? pairs each opening tag with the nearest closing one, and \1 makes the
			// closing letter match the opening one: "[b]x[/b]" gives "<b>x</b>", but "[b]x[/i]" is
			// left as it is.
			s=Regex.Replace(s,@"\[(b|i|u)\](.*?)\[/\1\]","<$1>$2</$1>",RegexOptions.IgnoreCase|RegexOptions.Singleline);
			s=Regex.Replace(s,@"\[url\](.*?)\[/url\]","<a href=\"$1\" target=_blank>$1</a>",RegexOptions.IgnoreCase);
			s=Regex.Replace(s,@"\[url=([^\]]+)\](.*?)\[/url\]","<a href=\"$1\" target=_blank>$2</a>",RegexOptions.IgnoreCase);
			s=Regex.Replace(s,@"\[img\](.*?)\[/img\]","<img src=\"$1\" border=0>",RegexOptions.IgnoreCase);
			s=Regex.Replace(s,@"\[color=([#\w]+)\](.*?)\[/color\]","<font color=\"$1\">$2</font>",RegexOptions.IgnoreCase|RegexOptions.Singleline);
			s=Regex.Replace(s,@"\[email\](.*?)\[/email\]","<a href=\"mailto:$1\">$1</a>",RegexOptions.IgnoreCase);
			return s;
		}
	}
}
