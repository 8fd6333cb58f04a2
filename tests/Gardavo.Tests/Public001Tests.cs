/*
 * Runs the public page tests for both site editions. PublicPages holds the facts that pass on
 * either edition and takes its Site through the constructor. Each derived class binds it to one
 * edition's fixture and collection, so xUnit runs every inherited fact once per edition.
 * Public001Tests adds facts that hold only for 001: host checks of download links,
 * referrer-guarded downloads, the search form, article lists and article replies. Each test builds
 * its own sections, types and programs through the fixture helpers and reads the ids back, since
 * the site and its data are shared across a collection.
 */
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;

namespace Gardavo.Tests;

/// Pages that both editions serve alike.
public abstract class PublicPages(Site site)
{
	/// The stored introduction "[b]介绍[/b]" as the program page shows it.
	protected virtual string Introduction => "<b>介绍</b>";

	[Fact]
	public void SectionPageListsTypesHotListAndPagesPrograms()
	{
		int s = site.Section("分页区", 1), t = site.Type("分页类", s), t2 = site.Type("兄弟类", s);
		// Program i gets i downloads and is dated i days ago, so 01 is the newest and 11 the
		// oldest with the most downloads. Eleven rows spread the list over two pages.
		for (int i = 1; i <= 11; i++) site.Program("分页程序" + i.ToString("00"), s, t, i, $"date('now','localtime','-{i} day')");
		var b = site.Browser();
		string page = b.Get($"softlist.aspx?sortid={s}");
		Assert.Contains("<h3>分页区</h3>", page);
		Assert.Contains($"href='sort_list.aspx?sortid={t}'>分页类</a>", page);
		Assert.Contains($"href='sort_list.aspx?sortid={t2}'>兄弟类</a>", page);
		// The hot list shows the 11-download program even though that program's table row is not
		// on page one.
		Assert.Contains("下载次数:11' href=", page);
		Assert.Contains("分页程序01", page);
		// The closing-cell form picks out the paged table row, telling it apart from the hot-list
		// entry that also names program 11.
		Assert.DoesNotContain("分页程序11</a></td><td>", page);
		Assert.Contains("共2页", page);
		// Moves to page two by posting back through the pager link labelled [2].
		b.Post(new(), b.Link("[2]"));
		Assert.Contains("分页程序11</a></td><td>", b.Page);
		Assert.Contains("第2页", b.Page);
	}

	[Fact]
	public void TypePageShowsNamesSiblingsAndPrograms()
	{
		// The R&D type name checks that type links are HTML-encoded. The apostrophe program with
		// 999999 downloads checks encoding of the tooltip title.
		int s = site.Section("类型页区", 1), t = site.Type("类型页类", s), t2 = site.Type("类型页兄弟", s), other = site.Type("R&D类", s);
		int p = site.Program("类型页程序", s, t), q = site.Program("兄弟程序", s, t2), r = site.Program("Tom''s 程序", s, t, 999999);
		string page = site.Browser().Get($"sort_list.aspx?sortid={t}");
		Assert.Contains($"<a href='softlist.aspx?sortid={s}'>类型页区</a> &gt; 类型页类", page);
		Assert.Contains($"sort_list.aspx?sortid={t2}", page);
		Assert.Contains($"sort_list.aspx?sortid={other}'>R&amp;D类</a>", page);
		Assert.Contains("title='软件名称:Tom&#39;s 程序<br>", page);
		Assert.Contains($"href='show.aspx?id={p}'>类型页程序</a></td>", page);
		// A program of a sibling type must not be listed as a row on this type's page.
		Assert.DoesNotContain($"href='show.aspx?id={q}'>兄弟程序</a></td><td>", page);
	}

	[Fact]
	public void ProgramPageShowsFieldsIntroductionAndDownloadLinks()
	{
		int s = site.Section("程序页区", 1), t = site.Type("程序页类", s), p = site.Program("程序页程序", s, t);
		// Insert returns the new row's id, which is the down.aspx id expected in the link.
		int a = site.Insert($"insert into down_addr(down_text,dwon_addr,from_softid) values('镜像一','http://127.0.0.1/a.zip',{p})");
		string page = site.Browser().Get($"show.aspx?id={p}");
		Assert.Contains("<th colspan=2>程序页程序</th>", page);
		Assert.Contains("2MB", page);
		Assert.Contains(Introduction, page);
		Assert.Contains($"<a href='down.aspx?id={a}'>镜像一</a>", page);
		// The host-check button is rendered because the program has a download address.
		Assert.Contains("show_address", page);
	}

	[Fact]
	public void ReportingABrokenDownloadAppendsTheReasonOnce()
	{
		int s = site.Section("报错区", 1), t = site.Type("报错类", s), p = site.Program("报错程序", s, t);
		var b = site.Browser();
		b.Get($"show.aspx?id={p}");
		// Reason 0 is rejected with the "no error, no need to report" message, and errormsg stays
		// empty.
		b.Post(new() { ["RadioButtonList1"] = "0", ["senderror"] = "报告错误" });
		Assert.Contains("没错误就不用报错了", b.Page);
		Assert.Equal("", site.Sql($"select errormsg from soft where id={p}"));
		// Sending 1, 2 and then 1 again stores each reason once, joined by '/'. The repeated 1
		// only draws the already-known message.
		foreach (var v in new[] { "1", "2", "1" }) b.Post(new() { ["RadioButtonList1"] = v, ["senderror"] = "报告错误" });
		Assert.Contains("此错误我们已经知道", b.Page);
		Assert.Equal("下载地址无效/文件无法解压", site.Sql($"select errormsg from soft where id={p}"));
	}

	[Fact]
	public void BadIdsGoToTheErrorPage()
	{
		var b = site.Browser();
		// Covers a non-numeric section id, a missing id, an id with trailing characters and an id
		// with no row.
		foreach (var u in new[] { "softlist.aspx?sortid=x", "sort_list.aspx", "show.aspx?id=1x", "show.aspx?id=999999" })
		{
			b.Get(u);
			Assert.EndsWith("error.htm", b.Location);
		}
	}
}

[Collection("003")]
public class Public003Pages(Site003 site) : PublicPages(site)
{
	// 003 stores the editor's HTML and shows it as it is.
	protected override string Introduction => "<div>[b]介绍[/b]</div>";
}

[Collection("001")]
public class Public001Tests(Site001 site) : PublicPages(site)
{
	[Fact]
	public void HostCheckTellsOpenFromClosedHosts()
	{
		var open = new TcpListener(IPAddress.Loopback, 0); open.Start();
		// The closed port comes from binding a listener and stopping it at once, which leaves a
		// local port that refuses connections. The open listener stays up until the finally block.
		var closed = new TcpListener(IPAddress.Loopback, 0); closed.Start(); int closedPort = ((IPEndPoint)closed.LocalEndpoint).Port; closed.Stop();
		try
		{
			int s = site.Section("检测区", 1), t = site.Type("检测类", s), p = site.Program("检测程序", s, t);
			// The https entry also targets the closed port, so every entry except the first must
			// fail the check.
			site.Sql($"insert into down_addr(down_text,dwon_addr,from_softid) values('开着','http://127.0.0.1:{((IPEndPoint)open.LocalEndpoint).Port}/a.zip',{p}),('关着','http://127.0.0.1:{closedPort}/b.zip',{p}),('加密','https://127.0.0.1:{closedPort}/c.zip',{p})");
			var b = site.Browser();
			b.Get($"show.aspx?id={p}");
			// Posts back with show_address as the clicked control, which runs the host check and
			// writes a status after each link.
			b.Post(new(), "show_address");
			Assert.Matches("开着</a></strong>(&nbsp;)+\\[主机正常\\]", b.Page);
			Assert.Matches("关着</a></strong>(&nbsp;)+<font color=\"#FF0000\">\\[主机无法检测\\]", b.Page);
			Assert.Matches("加密</a></strong>(&nbsp;)+<font color=\"#FF0000\">\\[主机无法检测\\]", b.Page);
			int none = site.Program("无地址程序", s, t);
			// A program without download addresses renders no host-check button.
			Assert.DoesNotContain("id=\"show_address\"", site.Browser().Get($"show.aspx?id={none}"));
		}
		finally { open.Stop(); }
	}

	[Fact]
	public void DownloadFromTheProgramPageCountsAndRedirects()
	{
		int s = site.Section("下载区", 1), t = site.Type("下载类", s), p = site.Program("下载程序", s, t);
		int a = site.Insert($"insert into down_addr(down_text,dwon_addr,from_softid) values('主站','http://127.0.0.1/get.zip',{p})");
		var b = site.Browser();
		// Without a Referer from the program page the request is refused, and the download count
		// stays at 0.
		Assert.Contains("对不起,您无权限下载", b.Get($"down.aspx?id={a}"));
		Assert.Equal("0", site.Sql($"select downcount from soft where id={p}"));
		var req = new HttpRequestMessage(HttpMethod.Get, site.Url + $"down.aspx?id={a}");
		req.Headers.Referrer = new Uri(site.Url + $"show.aspx?id={p}");
		// Sent with HttpClient so the Referer header can be set to the program page. That request
		// is counted and answered with a script redirect.
		string page = new HttpClient().SendAsync(req).Result.Content.ReadAsStringAsync().Result;
		Assert.Contains("window.location.href='http:\\u002f\\u002f127.0.0.1\\u002fget.zip'", page.Replace("/", "\\u002f"));
		Assert.Equal("1", site.Sql($"select downcount from soft where id={p}"));
	}

	[Fact]
	public void SearchFindsSoftwareAndArticlesAndChecksItsForm()
	{
		int s = site.Section("搜索区", 1), t = site.Type("搜索类", s), p = site.Program("搜索目标程序", s, t);
		int sa = site.Section("搜索文章区", 2), a = site.Article("搜索目标文章", sa);
		var b = site.Browser();
		b.Get("search.aspx?keyword=" + Uri.EscapeDataString("目标") + "&search_type=1");
		Assert.Contains($"<a href='show.aspx?id={p}'>搜索<font color='#FF0000'>目标</font>程序</a>", b.Page);
		b.Get("search.aspx?keyword=" + Uri.EscapeDataString("目标") + "&search_type=2");
		Assert.Contains($"<a href='article_show.aspx?id={a}'>搜索<font color='#FF0000'>目标</font>文章</a>", b.Page);

		// Posting a changed search_type refills d_sort with sections of the chosen kind. Type 2
		// lists the article section and leaves out the software one.
		b.Post(new() { ["search_type"] = "2" }, "search_type");
		Assert.Matches($"<option value=\"{sa}\">搜索文章区</option>", b.Page);
		Assert.DoesNotContain($"<option value=\"{s}\">搜索区</option>", b.Page);

		// A keyword containing a space is refused before any redirect.
		b.Click("search", new() { ["key_word"] = "目 标", ["search_type"] = "2", ["d_sort"] = sa.ToString() });
		Assert.Contains("关键字不能含有空格", b.Page);
		b.Click("search", new() { ["key_word"] = "", ["search_type"] = "2", ["d_sort"] = sa.ToString() });
		Assert.Contains("请输入关键字", b.Page);
		Assert.Null(b.Location);
		b.Click("search", new() { ["key_word"] = "目标", ["search_type"] = "2", ["d_sort"] = sa.ToString() });
		// The redirect carries the chosen section as sortid. ignoreCase lets the percent escapes
		// match in either hex case.
		Assert.Equal($"/search.aspx?keyword=%e7%9b%ae%e6%a0%87&search_type=2&sortid={sa}", new Uri(new Uri(site.Url), b.Location).PathAndQuery, ignoreCase: true);

		b.Get("search.aspx");
		// Search type 0 means none was chosen, so the form is refused and no redirect follows.
		b.Click("search", new() { ["key_word"] = "目标", ["search_type"] = "0", ["d_sort"] = "0" });
		Assert.Contains("请选择搜索类型", b.Page);
		Assert.Null(b.Location);
	}

	[Fact]
	public void ArticleListPagesArticlesWithHotAndRecommendedLists()
	{
		int s = site.Section("文章列表区", 2);
		for (int i = 1; i <= 11; i++) site.Article("列表文章" + i.ToString("00"), s);
		// Article 05 is made recommended and given far more views than the rest. It must therefore
		// appear under both the hot and the recommended headings, in that order.
		site.Sql($"update article set iscmd=1, look_count=100000 where article_name='列表文章05'");
		var b = site.Browser();
		string page = b.Get($"article.aspx?typeid={s}");
		Assert.Contains("<h3>文章列表区</h3>", page);
		Assert.Contains("共2页", page);
		Assert.Matches("<b>热门文章</b><br>.*列表文章05.*<b>推荐文章</b><br>.*列表文章05", page);
		b.Post(new(), b.Link("[2]"));
		Assert.Contains("第2页", b.Page);
	}

	[Fact]
	public void ArticlePageCountsViewsTakesRepliesAndHidesTheSidebar()
	{
		int s = site.Section("文章页区", 2), a = site.Article("文章页文章", s);
		var b = site.Browser();
		string page = b.Get($"article_show.aspx?id={a}");
		Assert.Contains("<h3>文章页文章</h3>", page);
		Assert.Contains("正文<i>斜体</i>", page);
		Assert.Contains("热门文章", page);
		// Two visits from one browser raise look_count by one only.
		b.Get($"article_show.aspx?id={a}");
		Assert.Equal("1", site.Sql($"select look_count from article where id={a}"));

		b.Post(new() { ["body"] = "  ", ["Button1"] = "回复" });
		Assert.Contains("对不起,回复不能全为空格", b.Page);
		// Replies are stored and shown HTML-encoded: & becomes &amp; and double quotes become
		// &quot;.
		b.Post(new() { ["body"] = "好文&\"评论\"", ["Button1"] = "回复" });
		Assert.Equal("好文&amp;&quot;评论&quot;", site.Sql($"select rebody from revert where fromid={a}"));
		Assert.Contains("好文&amp;&quot;评论&quot;", b.Page);
		// A second reply straight after the first is turned away as flooding.
		b.Post(new() { ["body"] = "再来", ["Button1"] = "回复" });
		Assert.Contains("系统怀疑你灌水", b.Page);
		int old = site.Article("去年回复文章", s);
		// A previous reply from this IP, dated at the last minute of last year, must not block a
		// new reply.
		site.Sql($"insert into revert(fromid,retime,ip,rebody) values({old},strftime('%Y','now','localtime','-1 year')||'-12-31 23:59:00','127.0.0.1','去年')");
		b.Get($"article_show.aspx?id={old}");
		b.Post(new() { ["body"] = "今年", ["Button1"] = "回复" });
		Assert.Equal("1", site.Sql($"select count(*) from revert where fromid={old} and rebody='今年'"));

		int a2 = site.Article("锁定文章", s);
		// Locking the loopback IP blocks replies. The finally block removes the lock so that later
		// tests sharing the site can reply again.
		site.Sql("insert into lockip(ip) values('127.0.0.1')");
		try
		{
			b.Get($"article_show.aspx?id={a2}");
			b.Post(new() { ["body"] = "锁定", ["Button1"] = "回复" });
			Assert.Contains("你的IP已被锁定不能回复", b.Page);
		}
		finally { site.Sql("delete from lockip where ip='127.0.0.1'"); }
		Assert.Equal("0", site.Sql($"select count(*) from revert where fromid={a2}"));

		// Posting close2 hides the sidebar, and its hot-article list disappears from the page.
		b.Post(new(), "close2");
		Assert.DoesNotContain("热门文章", b.Page);
	}

	[Fact]
	public void BadArticleIdsGoToTheErrorPage()
	{
		var b = site.Browser();
		// Covers a negative type id and an empty article id.
		foreach (var u in new[] { "article.aspx?typeid=-1", "article_show.aspx?id=" })
		{
			b.Get(u);
			Assert.EndsWith("error.htm", b.Location);
		}
	}

	[Fact]
	public void WebForm1Opens()
	{
		var b = site.Browser();
		b.Get("WebForm1.aspx");
		Assert.Equal(HttpStatusCode.OK, b.Response.StatusCode);
		Assert.Contains("<title>WebForm1</title>", b.Page);
	}
}
