/*
 * Checks the 003 edition's home page: the statistics sidebar against aggregates queried straight
 * from the database, the hot and recommended program lists, and the search box. The search box's
 * postback fields carry the search$ prefix of the control that contains them. Runs in the "003"
 * collection, sharing one site with the other 003 tests.
 */
namespace Gardavo.Tests;

[Collection("003")]
public class Home003Tests(Site003 site)
{
	[Fact]
	public void HomeSidebarShowsStatisticsAndLists()
	{
		// Asserted before any program here is marked recommended, while the recommended list still
		// shows its empty text.
		Assert.Contains("暂无推荐", site.Browser().Get("index.aspx"));
		int s = site.Section("统计区", 1), t = site.Type("统计类", s);
		site.Program("今日软件", s, t, 40, "date('now','localtime')");
		int old = site.Program("推荐旧软件", s, t, 7);
		// iscmd=1 marks this program as recommended, which is what puts it in the recommended list
		// below.
		site.Sql($"update soft set iscmd=1 where id={old}");
		site.Sql($"insert into article(article_name,article_body,from_sortid,addtime,difficulty,look_count) values('统计文章','x',{s},datetime('now','localtime'),'1star.gif',5)");
		// The five sidebar figures come back as one row split on '|': program count, download
		// total, programs added today, article count and article view total.
		string[] counts = site.Sql("select count(*),sum(downcount),(select count(*) from soft where date(addtime)=date('now','localtime')),(select count(*) from article),(select sum(look_count) from article) from soft").Split('|');
		string page = site.Browser().Get("index.aspx");
		Assert.Contains($"共有软件：<FONT color=#ff0000><STRONG>{counts[0]}</STRONG>", page);
		Assert.Contains($"软件总下载次数：<FONT color=#ff0000><STRONG>{counts[1]}</STRONG>", page);
		Assert.Contains($"今日更新软件：<FONT color=#ff0000><STRONG>{counts[2]}</STRONG>", page);
		Assert.Contains($"共有文章：<FONT color=#ff0000><STRONG>{counts[3]}</STRONG>", page);
		Assert.Contains($"文章总浏览次数：<FONT color=#ff0000><STRONG>{counts[4]}</STRONG>", page);
		Assert.Contains("今日更新文章：<FONT color=#ff0000><STRONG>1</STRONG>", page);
		Assert.Matches("当前在线人数：<FONT color=#ff0000><STRONG>[1-9][0-9]*</STRONG>", page);
		// The program added today with 40 downloads appears in the hot list, tagged with its
		// section name.
		Assert.Contains("所属类别:[统计区]<br>下载次数:40' href='show.aspx?id=", page);
		// The page is split on the recommended heading so the link is looked for in the text after
		// it, not in the hot list.
		Assert.Contains($"href='show.aspx?id={old}'>推荐旧软件</a>", page.Split("推荐下载")[1]);
		Assert.DoesNotContain("暂无推荐", page);
		int hot = site.Program("Tom''s 热门", s, t, 999999);
		Assert.Contains($"title='程序名:Tom&#39;s 热门<br>所属类别:[统计区]<br>下载次数:999999' href='show.aspx?id={hot}'>Tom&#39;s 热门</a>", site.Browser().Get("index.aspx"));
	}

	[Fact]
	public void SearchBoxRedirectsAndRefusesEmptyPercentOrComma()
	{
		var b = site.Browser();
		b.Get("index.aspx");
		b.Click("search$search1", new() { ["search$key_word"] = "abc", ["search$search_type"] = "2" });
		Assert.Equal("/search.aspx?keyword=abc&search_type=2", new Uri(new Uri(site.Url), b.Location).PathAndQuery);
		b.Get("index.aspx");
		b.Click("search$search1", new() { ["search$key_word"] = "a&b", ["search$search_type"] = "2" });
		Assert.Equal("/search.aspx?keyword=a%26b&search_type=2", new Uri(new Uri(site.Url), b.Location).PathAndQuery);
		b.Get("index.aspx");
		b.Click("search$search1", new() { ["search$key_word"] = "a%b", ["search$search_type"] = "1" });
		// A '%' is refused the same way as ','. The page stays put with no redirect and shows the
		// message.
		Assert.Null(b.Location);
		Assert.Contains("关键字不能含有%或,", b.Page);
		b.Click("search$search1", new() { ["search$key_word"] = "", ["search$search_type"] = "1" });
		Assert.Null(b.Location);
		Assert.Contains("请输入关键字", b.Page);
	}
}
