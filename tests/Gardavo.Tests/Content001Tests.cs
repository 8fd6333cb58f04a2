/*
 * Shared admin-page tests run against two site variants: each subclass binds a site to an xUnit
 * collection and overrides three virtual properties for the places where the variants differ. Each
 * test loads an admin page, posts its form, then checks the returned HTML, the rows through
 * site.Sql, or files written under site.Root. Sql results come back as columns joined by "|". The
 * site is shared within a collection, so tests name their own sections and rows, and the IP-lock
 * test clears or unlocks what it added, even on failure for the local address.
 */
namespace Gardavo.Tests;

/// The admin pages of articles, replies, IP locks, settings, static pages, the log and the database.
public abstract class ContentPages(Site site)
{
	/// The article body box: a TextBox in 001, the FreeTextBox in 003.
	protected virtual string BodyField => "body";
	/// How the edit page shows the stored body "一&amp;二<br>三": 001 decodes it, 003 shows it as stored.
	protected virtual string StoredBodyInTheEditBox => "一&amp;二\r\n三</textarea>";
	/// <summary>
	/// When false, the delete-selected test skips the 全选 post and passes false to Ticks.
	/// </summary>
	protected virtual bool ArticleListHasSelectAll => true;

	/// <summary>
	/// Resolves paths against the site root, so tests can check the files the admin pages write.
	/// </summary>
	string Read(string path) => File.ReadAllText(Path.Combine(site.Root, path));

	[Fact]
	public void AddingAnArticleStoresItEncodedAndRefusesBadTitles()
	{
		int s = site.Section("新文章区", 2);
		var b = site.Admin();
		b.Get("down_admin/add_article.aspx");
		// The input "甲&乙\r\n丙" must be stored as "甲&amp;乙<br>丙": the ampersand is HTML-encoded and
		// CRLF becomes <br>. Grade 3 is stored as difficulty "3star.gif", and look_count starts at
		// 0.
		b.Post(new() { ["article_sort"] = s.ToString(), ["article_name"] = "新文章", ["article_garde"] = "3", [BodyField] = "甲&乙\r\n丙", ["add_arti"] = "保存" });
		Assert.Equal($"{s}|3star.gif|甲&amp;乙<br>丙|0", site.Sql("select from_sortid,difficulty,article_body,look_count from article where article_name='新文章'"));
		// Reuses the saved title to reach the duplicate-name check.
		b.Post(new() { ["article_sort"] = s.ToString(), ["article_name"] = "新文章", ["article_garde"] = "3", [BodyField] = "x", ["add_arti"] = "保存" });
		Assert.Contains("此文章名已存在", b.Page);
		b.Post(new() { ["article_sort"] = s.ToString(), ["article_name"] = "百分之%", ["article_garde"] = "3", [BodyField] = "x", ["add_arti"] = "保存" });
		Assert.Contains("标题中含有非法字符", b.Page);
		// A count of 1 shows that neither refused post inserted a row.
		Assert.Equal("1", site.Sql("select count(*) from article where article_name in ('新文章','百分之%')"));
	}

	[Fact]
	public void ArticleListSearchesPagesAndDeletesWithReplies()
	{
		int s = site.Section("文章管理区", 2);
		// Eleven articles make a second page, because a page holds ten rows (the count asserted at
		// the end).
		for (int i = 0; i < 11; i++) site.Article("管理文章" + i.ToString("00"), s);
		// Gives every article in the section one reply, so deleting articles can be checked for
		// leftover replies.
		site.Sql($"insert into revert(fromid,retime,ip,rebody) select id,datetime('now'),'1.1.1.1','r' from article where from_sortid={s}");
		var b = site.Admin();
		b.Get("down_admin/admin_article.aspx");
		b.Post(new(), b.Link("2"));
		Assert.Contains("<span>2</span>", b.Page);
		b.Get("down_admin/admin_article.aspx");
		b.Post(new() { ["article_sort"] = s.ToString(), ["keyword"] = "管理文章", ["add_article"] = "搜索" });
		// Search results show the keyword wrapped in a red font tag, followed by the rest of the
		// title.
		Assert.Contains("<font color='#FF0000'>管理文章</font>00", b.Page);
		b.Post(new(), b.Link("删除", "</font>00"));
		// "0|0" means article 00 is gone and no reply points at a missing article.
		Assert.Equal("0|0", site.Sql($"select (select count(*) from article where article_name='管理文章00'),(select count(*) from revert where fromid not in (select id from article))"));

		b.Post(new() { ["article_sort"] = s.ToString(), ["keyword"] = "管理文章", ["add_article"] = "搜索" });
		if (ArticleListHasSelectAll) b.Post(new() { ["selectall"] = "全选" });
		var del = b.Ticks("allsoft", ArticleListHasSelectAll);
		// At least ten remain after 00 was deleted: 01 through 10.
		Assert.True(del.Count >= 10);
		del["deleteall"] = "删除所选";
		b.Post(del);
		// The titles 01 to 10 all sort below '管理文章11', because "10" < "11", so a first count of 0
		// proves every ticked article was deleted.
		Assert.Equal("0|0", site.Sql($"select (select count(*) from article where from_sortid={s} and article_name<'管理文章11'),(select count(*) from revert where fromid not in (select id from article))"));

		for (int i = 0; i < 11; i++) site.Article("翻页文章" + i, s);
		var search = new Dictionary<string, string> { ["article_sort"] = "0", ["keyword"] = "翻页文章", ["add_article"] = "搜索" };
		b.Post(search);
		b.Post(new(), b.Link("2"));
		// Searching again after moving to page 2 must reset the list to page 1.
		b.Post(search);
		Assert.Contains("<span>1</span>", b.Page);
		b.Post(new(), b.Link("2"));
		// Page 2 holds only the eleventh row. Deleting it leaves 10 rows, which fit on one page,
		// so the list falls back to page 1 showing 10 matches.
		b.Post(new(), b.Link("删除", "翻页文章"));
		Assert.Contains("<span>1</span>", b.Page);
		Assert.Equal(10, System.Text.RegularExpressions.Regex.Matches(b.Page, "翻页文章</font>").Count);
	}

	[Fact]
	public void EditingAndRecommendingAnArticle()
	{
		int s = site.Section("编辑文章区", 2), a = site.Article("待编辑文章", s);
		// Stores an already-encoded body directly, to check how each variant renders it in the
		// edit box.
		site.Sql($"update article set article_body='一&amp;二<br>三' where id={a}");
		var b = site.Admin();
		b.Get($"down_admin/edit_article.aspx?id={a}");
		Assert.Contains("value=\"待编辑文章\"", b.Page);
		Assert.Contains(StoredBodyInTheEditBox, b.Page);
		b.Post(new() { ["article_sort"] = s.ToString(), ["article_name"] = "已编辑文章", ["article_garde"] = "5", [BodyField] = "新正文", ["add_arti"] = "保存" });
		Assert.Contains("文章编辑成功", b.Page);
		// Grade 5 maps to "5star.gif". The plain new body is stored unchanged.
		Assert.Equal("已编辑文章|新正文|5star.gif", site.Sql($"select article_name,article_body,difficulty from article where id={a}"));

		b.Get($"down_admin/commend.aspx?id={a}");
		// The second argument names the radio item as the postback target. Item 0 sets iscmd to 1,
		// and item 1 sets it back to 0.
		b.Post(new() { ["RadioButtonList1"] = "1" }, "RadioButtonList1$0");
		Assert.Equal("1", site.Sql($"select iscmd from article where id={a}"));
		b.Post(new() { ["RadioButtonList1"] = "0" }, "RadioButtonList1$1");
		Assert.Equal("0", site.Sql($"select iscmd from article where id={a}"));
	}

	[Fact]
	public void RepliesAreSearchedAndDeleted()
	{
		int s = site.Section("回复区", 2), a = site.Article("回复文章", s);
		site.Sql($"insert into revert(fromid,retime,ip,rebody) values({a},datetime('now'),'1.1.1.1','回复甲'),({a},datetime('now'),'1.1.1.1','回复乙'),({a},datetime('now'),'1.1.1.1','回复丙')");
		var b = site.Admin();
		b.Get("down_admin/admin_refer.aspx");
		b.Post(new() { ["keyword"] = "回复", ["add_article"] = "搜索" });
		Assert.Contains("回复甲", b.Page);
		b.Post(new(), b.Link("删除", "回复甲"));
		Assert.Equal("0", site.Sql("select count(*) from revert where rebody='回复甲'"));
		b.Post(new() { ["keyword"] = "回复", ["add_article"] = "搜索" });
		b.Post(new() { ["selectall"] = "全选" });
		// Collects the ticked allrevert boxes after select-all and adds the delete-selected
		// button.
		var del = b.Ticks("allrevert"); del["deleteall"] = "删除所选";
		b.Post(del);
		Assert.Equal("0", site.Sql($"select count(*) from revert where fromid={a}"));

		// Repeats the article pager case for replies. With 11 rows, deleting the only row on page
		// 2 must leave page 1 with 10 matches.
		for (int i = 0; i < 11; i++) site.Sql($"insert into revert(fromid,retime,ip,rebody) values({a},datetime('now'),'1.1.1.1','翻页回复{i}')");
		b.Post(new() { ["keyword"] = "翻页回复", ["add_article"] = "搜索" });
		b.Post(new(), b.Link("2"));
		b.Post(new() { ["keyword"] = "翻页回复", ["add_article"] = "搜索" });
		Assert.Contains("<span>1</span>", b.Page);
		b.Post(new(), b.Link("2"));
		b.Post(new(), b.Link("删除", "翻页回复"));
		Assert.Contains("<span>1</span>", b.Page);
		Assert.Equal(10, System.Text.RegularExpressions.Regex.Matches(b.Page, ">翻页回复").Count);
	}

	[Fact]
	public void IpLocksAreAddedListedAndDeleted()
	{
		var b = site.Admin();
		b.Get("down_admin/lockip.aspx");
		b.Post(new() { ["ipaddress"] = "10.9.8.7", ["add_ip"] = "锁定" });
		Assert.Equal("1", site.Sql("select count(*) from lockip where ip='10.9.8.7'"));
		Assert.Contains("10.9.8.7", b.Page);
		b.Post(new() { ["ipaddress"] = "10.9.8.7", ["add_ip"] = "锁定" });
		Assert.Contains("此 IP 已被锁定", b.Page);
		// An address with three parts is refused. The count of 1 below shows that neither the
		// duplicate nor this value was added.
		b.Post(new() { ["ipaddress"] = "10.9.8", ["add_ip"] = "锁定" });
		Assert.Contains("IP 格式不正确", b.Page);
		Assert.Equal("1", site.Sql("select count(*) from lockip where ip like '10.9.8%'"));
		b.Post(new(), b.Link("删除", "10.9.8.7"));
		Assert.Equal("0", site.Sql("select count(*) from lockip where ip='10.9.8.7'"));

		// Locking the address the tests connect from makes the next admin page redirect to
		// error.htm. The finally block removes that lock so later tests in the collection can
		// still reach the site.
		try
		{
			b.Post(new() { ["ipaddress"] = "127.0.0.1", ["add_ip"] = "锁定" });
			b.Get("down_admin/admin_sort.aspx");
			Assert.Contains("window.location.href='../error.htm'", b.Page);
		}
		finally { site.Sql("delete from lockip where ip='127.0.0.1'"); }

		site.Sql("delete from lockip; insert into lockip(ip) values('10.0.0.1'),('10.0.0.2'),('10.0.0.3'),('10.0.0.4'),('10.0.0.5'),('10.0.0.6'),('10.0.0.7'),('10.0.0.8'),('10.0.0.9'),('10.0.0.10'),('10.0.0.11')");
		b.Get("down_admin/lockip.aspx");
		b.Post(new(), b.Link("[2]"));
		b.Post(new() { ["ipaddress"] = "10.0.1.1", ["add_ip"] = "锁定" });
		Assert.Contains("10.0.0.11<", b.Page);
		Assert.Contains("10.0.1.1<", b.Page);
		Assert.DoesNotContain("10.0.0.1<", b.Page);
		b.Post(new(), b.Link("删除", "10.0.1.1<"));
		// Emptying page 2 makes the list fall back to page 1, which shows 10.0.0.1.
		b.Post(new(), b.Link("删除", "10.0.0.11<"));
		Assert.Contains("10.0.0.1<", b.Page);
		Assert.Contains("第1页", b.Page);
		site.Sql("delete from lockip");
	}

	[Fact]
	public void SiteSettingsAreSavedAndWritten()
	{
		var b = site.Admin();
		b.Get("down_admin/admin_basic.aspx");
		Assert.Contains("value=\"软件下载站\"", b.Page);
		// Posts with up_logo as the event target before the upload form is sent.
		b.Post(new(), "up_logo");
		b.Upload(new() { ["upload"] = "上传LOGO" }, "upfile", "logo2.png", "image/png", new byte[] { 137, 80, 78, 71 });
		Assert.True(File.Exists(Path.Combine(site.Root, "upimg/logo2.png")));
		Assert.Contains("value=\"logo2.png\"", b.Page);
		b.Post(new(), "up_logo");
		// A text/plain file is refused and never written to upimg.
		b.Upload(new() { ["upload"] = "上传LOGO" }, "upfile", "notes.txt", "text/plain", new byte[] { 65 });
		Assert.Contains("上传的并非图片", b.Page);
		Assert.False(File.Exists(Path.Combine(site.Root, "upimg/notes.txt")));

		b.Get("down_admin/admin_basic.aspx");
		var form = new Dictionary<string, string> { ["webname"] = "http://site.local/", ["email"] = "me@site.local", ["thisname"] = "Tom's 新站名", ["LOGO"] = "logo2.png", ["BANNER"] = "b.gif",
			["affiche"] = "新的公告", ["QQ"] = "123", ["tel"] = "456", ["wel_word"] = "你好 <新朋友> & 老朋友", ["up_basic"] = "保存" };
		b.Post(form);
		Assert.Contains("编辑成功", b.Page);
		Assert.Contains("<thisname>Tom's 新站名</thisname>", Read("basic.xml"));
		Assert.Contains("电话：456 E-mail：me@site.local QQ:123<br> 你好 &lt;新朋友&gt; &amp; 老朋友", Read("foot.ascx"));
		Assert.Contains("upimg/logo2.png", Read("top.ascx"));
		Assert.Contains("../upimg/logo2.png", Read("down_admin/top.ascx"));
		// GetUntil is given the new site name, so the home page is read only after it reflects the
		// saved settings.
		string home = site.Browser().GetUntil("index.aspx", "新站名");
		Assert.Contains("新的公告", home);
		Assert.Contains("AddFavorite('http://site.local/',%20'Tom\\u0027s 新站名')", home);
	}

	[Fact]
	public void StaticPagesAreStoredAndWritten()
	{
		var b = site.Admin();
		foreach (var (page, file, row) in new[] { ("edit_about", "about.htm", 0), ("edit_annou", "announce.htm", 1), ("edit_upload", "upload.htm", 2), ("edit_AD", "AD_about.htm", 3), ("edit_error", "error.htm", 4) })
		{
			b.Get($"down_admin/{page}.aspx");
			// The [b] markup is written to the static file as <b>, while the edit box below still
			// shows the source text.
			b.Post(new() { ["body"] = $"{page}的[b]内容[/b]", ["updates"] = "保存" });
			Assert.Contains($"{page}的<b>内容</b>", Read(file));
			b.Get($"down_admin/{page}.aspx");
			Assert.Contains($"{page}的[b]内容[/b]</textarea>", b.Page);
		}
		// The about text is also kept as source in foot_data.xml.
		Assert.Contains("edit_about的[b]内容[/b]", Read("down_admin/foot_data.xml"));

		b.Get("down_admin/edit_searchwd.aspx");
		b.Post(new() { ["keywords"] = "下载,软件", ["description"] = "描述", ["hidewords"] = "隐藏", ["title_words"] = "标题词", ["updata"] = "保存" });
		Assert.Contains("<title>标题词</title>", Read("search_word.htm"));
		Assert.Contains("<!--隐藏-->", Read("search_word.htm"));
		Assert.Contains("<keywords>下载,软件</keywords>", Read("down_admin/foot_data.xml"));
	}

	[Fact]
	public void SignInLogIsShownAndCleared()
	{
		var b = site.Admin();
		b.Get("down_admin/log_look.aspx");
		// The entry comes from the admin sign-in this test made.
		Assert.Contains("使用合法用户名:admin登陆成功", b.Page);
		b.Post(new() { ["clear_log"] = "清空日志" });
		Assert.DoesNotContain("登陆成功", b.Page);
		// Clearing rewrites log.txt so it ends with the statistics header and no entries.
		Assert.EndsWith("开始统计:", Read("down_admin/log.txt").Trim());
	}

	[Fact]
	public void ServerCheckAndAdRotatorOpen()
	{
		var b = site.Admin();
		b.Get("down_admin/server_check.aspx");
		Assert.Matches("服务器端口:</td><td>[0-9]+</td>", b.Page);
		b.Get("down_admin/admin_adrotator.aspx");
		Assert.Equal(System.Net.HttpStatusCode.OK, b.Response.StatusCode);
	}
}

[Collection("001")]
public class Content001Tests(Site001 site) : ContentPages(site)
{
	[Fact]
	public void DatabaseIsBackedUpOfferedAndDeleted()
	{
		var b = site.Admin();
		b.Get("down_admin/database.aspx");
		Assert.Contains("当前数据库名称:gardavo.mdb", b.Page);
		b.Post(new() { ["backto"] = "备份数据库" });
		Assert.Contains("备份成功", b.Page);
		string backup = Path.Combine(site.Root, "data/backdata/backdata.mdb");
		// The backup must be a full copy, shown by its byte length matching the database file.
		Assert.Equal(new FileInfo(site.Db).Length, new FileInfo(backup).Length);
		b.Get("down_admin/database.aspx");
		Assert.Contains("<a href=../data/backdata/backdata.mdb>数据库下载</a>", b.Page);
		// Once a backup exists, the backup button is rendered disabled. The pattern accepts the
		// attribute on either side of the name.
		Assert.Matches("disabled=\"disabled\"[^>]*backto|backto[^>]*disabled=\"disabled\"", b.Page);
		// The backup file can be downloaded over plain HTTP without the admin session.
		Assert.Equal(System.Net.HttpStatusCode.OK, new HttpClient().GetAsync(site.Url + "data/backdata/backdata.mdb").Result.StatusCode);
		b.Post(new() { ["deldata"] = "删除备份" });
		Assert.Contains("删除成功", b.Page);
		Assert.False(File.Exists(backup));
	}
}

[Collection("003")]
public class Content003Tests(Site003 site) : ContentPages(site)
{
	protected override string BodyField => "Body1";
	/// <summary>
	/// Variant 003 shows the stored body encoded once more, so "&amp;amp;" becomes "&amp;amp;amp;"
	/// and "&lt;br&gt;" becomes "&amp;lt;br&amp;gt;".
	/// </summary>
	protected override string StoredBodyInTheEditBox => "一&amp;amp;二&lt;br&gt;三</textarea>";
	protected override bool ArticleListHasSelectAll => false;

	[Fact]
	public void AnArticleBodyWithServerTagsIsRefused()
	{
		int s = site.Section("标签文章区", 2);
		var b = site.Admin();
		b.Get("down_admin/add_article.aspx");
		// A body containing "<% %>" server tags is refused, and no row is written.
		b.Post(new() { ["article_sort"] = s.ToString(), ["article_name"] = "带标签文章", ["article_garde"] = "1", ["Body1"] = "<% x %>", ["add_arti"] = "保存" });
		Assert.Contains("正文中含有非法字符", b.Page);
		Assert.Equal("0", site.Sql("select count(*) from article where article_name='带标签文章'"));
	}

	[Fact]
	public void DatabaseIsBackedUpRestoredAndDeleted()
	{
		string backup = Path.Combine(site.Root, "down_admin/backdata/backdata.bak");
		var b = site.Admin();
		b.Get("down_admin/database.aspx");
		b.Post(new() { ["backto"] = "备份数据库" });
		Assert.Contains("备份成功", b.Page);
		Assert.True(File.Exists(backup));
		b.Get("down_admin/database.aspx");
		// After a backup, variant 003 reports the backup file as the current database name.
		Assert.Contains("当前数据库名称:backdata.bak", b.Page);
		Assert.Contains("<a href='backdata/backdata.bak'>数据库下载</a>", b.Page);
		Assert.Equal(System.Net.HttpStatusCode.OK, new HttpClient().GetAsync(site.Url + "down_admin/backdata/backdata.bak").Result.StatusCode);

		// These rows are created after the backup, so restoring it must remove the program row.
		int s = site.Section("还原后消失区", 1), t = site.Type("还原后消失类", s), p = site.Program("还原后消失", s, t);
		b.Post(new() { ["Button1"] = "还原数据库" });
		Assert.Contains("还原成功", b.Page);
		Assert.Equal("0", site.Sql($"select count(*) from soft where id={p}"));

		b.Get("down_admin/database.aspx");
		b.Post(new() { ["deldata"] = "删除备份" });
		Assert.Contains("删除成功", b.Page);
		Assert.False(File.Exists(backup));
	}
}
