/*
 * Drives the 001 edition's home page and update page through the shared Site001 fixture. Rows are
 * seeded with raw SQL, and the tests check the rendered HTML, where the search box redirects, and
 * the database file that the update page writes. Both classes join the "001" collection, so they
 * share one site and its data with the other 001 tests. Each test therefore uses names no other
 * test uses, and reads counts back from the database instead of expecting fixed totals.
 */
namespace Gardavo.Tests;

[Collection("001")]
public class Home001Tests(Site001 site)
{
	[Fact]
	public void HomeListsSectionsProgramsArticlesAndCounts()
	{
		// Seeds one software section and one article section, a type under the software section, a
		// program dated midnight today with 7 downloads, and an article, so both home-page areas
		// have something to list.
		site.Sql("insert into sorts(sort,typeid,typename,listid,state) values('首页软件区',1,'软件',1,3),('首页文章区',2,'文章',2,3);"
			+ "insert into type_sort(type_name,from_sortid) select '首页类型',id from sorts where sort='首页软件区';"
			+ "insert into soft(soft_names,from_sortid,from_type,typeid,addtime,downcount) select '首页程序',s.id,'首页类型',t.id,date('now','localtime')||' 00:00:00',7 from sorts s,type_sort t where s.sort='首页软件区' and t.from_sortid=s.id;"
			+ "insert into article(article_name,article_body,from_sortid,addtime,difficulty) select '首页文章',' ',id,datetime('now','localtime'),'1star.gif' from sorts where sort='首页文章区';");
		string softId = site.Sql("select id from soft where soft_names='首页程序'");
		string page = site.Browser().Get("index.aspx");
		Assert.Contains("首页软件区", page);
		Assert.Contains($"href='show.aspx?id={softId}' target=_blank>首页程序</A>", page);
		Assert.Contains("首页文章区", page);
		Assert.Contains("首页文章</A>", page);
		// Uses type id 0 and 999999 downloads. The name reaches the page with a single apostrophe,
		// encoded as &#39; in both the title attribute and the link text.
		int hot = site.Program("Tom''s 热门", int.Parse(site.Sql("select id from sorts where sort='首页软件区'")), 0, 999999);
		page = site.Browser().Get("index.aspx");
		Assert.Contains($"title='程序名:Tom&#39;s 热门<br>所属类别:[t]<br>下载次数:999999' href='show.aspx?id={hot}'>Tom&#39;s 热门</a>", page);
		// The total is read back at run time because other tests in the collection add programs
		// too.
		string softs = site.Sql("select count(*) from soft");
		Assert.Contains($"共有软件：<FONT color=#ff0000><STRONG>{softs}</STRONG>", page);
		// Accepts any positive number rather than a fixed count.
		Assert.Matches("当前在线人数：<FONT color=#ff0000><STRONG>[1-9][0-9]*</STRONG>", page);
	}

	[Fact]
	public void HomeSearchRedirectsAndRefusesEmptyPercentOrComma()
	{
		var b = site.Browser();
		b.Get("index.aspx");
		b.Click("search", new() { ["key_word"] = "abc", ["search_type"] = "1" });
		// Location is resolved against the site URL so that relative and absolute redirects
		// compare alike. An '&' in the keyword must arrive escaped as %26 so that it doesn't split
		// the query.
		Assert.Equal("/search.aspx?keyword=abc&search_type=1", new Uri(new Uri(site.Url), b.Location).PathAndQuery);
		b.Get("index.aspx");
		b.Click("search", new() { ["key_word"] = "a&b", ["search_type"] = "1" });
		Assert.Equal("/search.aspx?keyword=a%26b&search_type=1", new Uri(new Uri(site.Url), b.Location).PathAndQuery);

		b.Get("index.aspx");
		b.Click("search", new() { ["key_word"] = "a,b", ["search_type"] = "1" });
		// A refused keyword re-renders the page with status 200 and the message instead of
		// redirecting.
		Assert.Equal(200, (int)b.Response.StatusCode);
		Assert.Contains("关键字不能含有%或,", b.Page);
		b.Click("search", new() { ["key_word"] = "", ["search_type"] = "1" });
		// A null Location means no redirect happened.
		Assert.Null(b.Location);
		Assert.Contains("请输入关键字", b.Page);
	}
}

[Collection("001")]
public class Update001Tests(Site001 site)
{
	[Fact]
	public void UpdateCreatesTheMoneyTableOnceThroughTheDsnDatabase()
	{
		var b = site.Browser();
		b.Get("update.aspx");
		b.Post(new() { ["Button1"] = "建表" });
		Assert.DoesNotContain("Exception", b.Page);
		string money = Path.Combine(site.Root, "App_Data/money.mdf");
		// Runs the sqlite3 tool on the database file the update page wrote. The row inserts 100
		// total, 30 paid and 20 derated, and owe_money must read 100-30-20=50, so the created
		// table derives that column itself.
		var p = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("sqlite3", new[] { money, "insert into money(student_id,all_money,pay_money,derate_money) values(1,100,30,20); select owe_money from money;" }) { RedirectStandardOutput = true });
		Assert.Equal("50", p.StandardOutput.ReadToEnd().Trim());
		// Creating the table a second time fails, and the engine's "already exists" error is shown
		// on the page.
		b.Post(new() { ["Button1"] = "建表" });
		Assert.Contains("table money already exists", b.Page);
	}
}
