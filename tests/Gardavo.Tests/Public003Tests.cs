/*
 * Covers pages that only the 003 edition serves: section-filtered search, sections exported as
 * XML, a form that writes and reads a stock XML file, and WebForm1's digit list. The class shares
 * the "003" collection's site, so each test creates its own sections and reads their ids back.
 */
using System.Text.RegularExpressions;

namespace Gardavo.Tests;

[Collection("003")]
public class Public003Tests(Site003 site)
{
	[Fact]
	public void SearchFindsSoftwareAndArticlesNarrowedBySection()
	{
		int s = site.Section("搜索甲区", 1), s2 = site.Section("搜索乙区", 1), t = site.Type("搜索类", s), t2 = site.Type("搜索类乙", s2);
		int p = site.Program("甲区目标软件", s, t), q = site.Program("乙区目标软件", s2, t2);
		int sa = site.Section("搜索文章区", 2), a = site.Article("目标文章", sa);
		var b = site.Browser();
		string kw = Uri.EscapeDataString("目标");
		b.Get($"search.aspx?keyword={kw}&search_type=1");
		Assert.Contains($"<a href='show.aspx?id={p}'>甲区<font color='#FF0000'>目标</font>软件</a>", b.Page);
		Assert.Contains($"show.aspx?id={q}", b.Page);
		// Adding sortid narrows the results to that section, so only the program in the second
		// section remains.
		b.Get($"search.aspx?keyword={kw}&search_type=1&sortid={s2}");
		Assert.Contains($"show.aspx?id={q}", b.Page);
		Assert.DoesNotContain($"show.aspx?id={p}'", b.Page);
		b.Get($"search.aspx?keyword={kw}&search_type=2");
		// Article titles are matched with the keyword highlighted at the start of the link text.
		Assert.Contains($"<a href='article_show.aspx?id={a}'><font color='#FF0000'>目标</font>文章</a>", b.Page);

		b.Get("search.aspx");
		b.Click("search", new() { ["key_word"] = "目 标", ["search_type"] = "1", ["sortvalue"] = "0" });
		Assert.Contains("关键字不能含有空格", b.Page);
		b.Click("search", new() { ["key_word"] = "", ["search_type"] = "1", ["sortvalue"] = "0" });
		Assert.Contains("请输入关键字", b.Page);
		b.Click("search", new() { ["key_word"] = "目标", ["search_type"] = "0", ["sortvalue"] = "0" });
		Assert.Contains("请选择搜索类型", b.Page);
		Assert.Null(b.Location);
		// d_sort and sortvalue both carry the section. The '#' must be escaped as %23 in the
		// redirect so it is not taken as a fragment.
		b.Click("search", new() { ["key_word"] = "C#", ["search_type"] = "1", ["d_sort"] = s2.ToString(), ["sortvalue"] = s2.ToString() });
		Assert.Equal($"/search.aspx?keyword=C%23&search_type=1&sortid={s2}", new Uri(new Uri(site.Url), b.Location).PathAndQuery);
	}

	[Fact]
	public void SectionsAreServedAsXml()
	{
		int s = site.Section("XML软件区", 1), a = site.Section("XML文章区", 2);
		// The id selects the section kind, and 1 lists software sections only. The article export
		// writes the columns in the order sort, then id.
		string soft = site.Browser().Get("writexml.aspx?id=1");
		Assert.Matches($"<row>\\s*<id>{s}</id>\\s*<sort>XML软件区</sort>\\s*</row>", soft);
		Assert.DoesNotContain("XML文章区", soft);
		Assert.Matches($"<row>\\s*<sort>XML文章区</sort>\\s*<id>{a}</id>\\s*</row>", site.Browser().Get("writexml.aspx?id=2"));
	}

	[Fact]
	public void StockXmlIsWrittenAndRead()
	{
		var b = site.Browser();
		b.Get("write_xml.aspx");
		b.Post(new() { ["xml_name"] = "stock.xml", ["T_price"] = "12.5", ["T_change"] = "-0.3", ["T_volume"] = "1000", ["Button1"] = "添加" });
		Assert.Contains("添加成功", b.Page);
		// The file is written to the site root under the posted name, with the three values in
		// order.
		Assert.Matches("<price>12.5</price>\\s*<change>-0.3</change>\\s*<volume>1000</volume>", File.ReadAllText(Path.Combine(site.Root, "stock.xml")));
		b.Post(new() { ["xml_name"] = "stock.xml", ["look"] = "查看" });
		Assert.Contains("以下是读到的信息<br>12.5<br>-0.3<br>1000<br>", b.Page);
		b.Get("write_xml.aspx");
		// A name pointing into down_admin is not read back.
		b.Post(new() { ["xml_name"] = "down_admin/foot_data.xml", ["look"] = "查看" });
		Assert.DoesNotContain("以下是读到的信息", b.Page);
		// An empty price is refused before any file is written.
		b.Post(new() { ["xml_name"] = "empty.xml", ["T_price"] = "", ["T_change"] = "1", ["T_volume"] = "1", ["Button1"] = "添加" });
		Assert.Contains("价格不能为空", b.Page);
		Assert.False(File.Exists(Path.Combine(site.Root, "empty.xml")));
	}

	[Fact]
	public void WebForm1ListsItsDigitCombinations()
	{
		string page = site.Browser().Get("WebForm1.aspx");
		// Each seven-digit line must have a digit sum from 29 to 34. The page also prints the
		// number of lines after a <br>.
		var lines = Regex.Matches(page, "([0-9]{7})<br>");
		Assert.NotEmpty(lines);
		Assert.Contains($"<br>{lines.Count}", page);
		foreach (Match m in lines)
		{
			int sum = m.Groups[1].Value.Sum(c => c - '0');
			Assert.InRange(sum, 29, 34);
		}
	}
}
