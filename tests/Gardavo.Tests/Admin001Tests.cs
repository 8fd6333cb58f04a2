/*
 * Drives the admin pages of both editions like a browser user. Each test seeds its own rows with
 * site.Section, Type, Program, Article or raw site.Sql. It then acts through sessions from
 * site.Admin with Get, Post, Link and Ticks, and checks the page text, the database through
 * site.Sql (several columns come back joined by "|"), or files written under site.Root. AdminPages
 * holds the shared tests, and Admin001Tests and Admin003Tests run them against their own Site
 * through xUnit collections while adding tests for what differs. Tests in a collection share one
 * site, so every test seeds uniquely named rows and filters its counts by those names or ids.
 */
namespace Gardavo.Tests;

/// The admin pages of sign-in, sections, types and software, alike in both editions.
public abstract class AdminPages(Site site)
{
	/// 001 deletes a type's programs with it; 003 deletes the type alone.
	protected virtual bool TypeDeleteTakesItsPrograms => true;

	/// <summary>
	/// Read afresh on every use, so each assert sees every line the site has logged so far.
	/// </summary>
	string Log => File.ReadAllText(Path.Combine(site.Root, "down_admin/log.txt"));

	[Fact]
	public void SignInOpensTheFrameCountsWrongTriesAndLocks()
	{
		// The stored admin_pwd value is what the site accepts for the password "admin", as the
		// sign-in just below shows; errorcount starts at 0 so the wrong-try count is exact.
		site.Sql("insert into userdata(admin_name,admin_pwd,errorcount) values('locker','21232F297A57A5A743894A0E4A801FC3',0)");
		var b = site.Admin("locker", "admin");
		Assert.Contains("name=\"main\"", b.Page);
		Assert.Contains("ip:127.0.0.1在时间:", Log);
		Assert.Contains("使用合法用户名:locker登陆成功", Log);

		b = site.Admin("locker", "wrong");
		// One wrong try raises errorcount to 1 and leaves 4 chances.
		Assert.Contains("密码错误,你还有4次机会", b.Page);
		Assert.DoesNotContain("name=\"main\"", b.Page);
		Assert.Equal("1", site.Sql("select errorcount from userdata where admin_name='locker'"));
		Assert.Contains("使用合法用户名:locker和错误密码登陆失败", Log);
		// Four more wrong tries make five in all, after which even the right password is refused.
		for (int i = 0; i < 4; i++) site.Admin("locker", "wrong");
		b = site.Admin("locker", "admin");
		Assert.Contains("该管理员账号已被锁定", b.Page);
		Assert.DoesNotContain("name=\"main\"", b.Page);

		// An unknown name is logged with its own wording, apart from wrong passwords of real
		// accounts.
		site.Admin("nobody", "x");
		Assert.Contains("使用非法用户名:nobody登陆失败", Log);
	}

	[Fact]
	public void AdminMenuShowsInTheFrame()
	{
		// site.Admin with no arguments gives a signed-in session whose page is the frame set. Menu
		// links must open in the main frame and exit must replace the whole window.
		string page = site.Admin().Page;
		Assert.Contains("<a href=\"admin_sort.aspx\" target=\"main\">", page);
		Assert.Contains("<a href=\"exit.aspx\" target=\"_top\">", page);
	}

	[Fact]
	public void TheGateSendsStrangersToSignInAndLockedIpsAway()
	{
		// Real ids are seeded so the guarded pages below get valid query strings, and a refusal
		// can't come from a missing record.
		int s = site.Section("门禁区", 1), t = site.Type("门禁类", s), p = site.Program("门禁软件", s, t), a = site.Article("门禁文章", site.Section("门禁文章区", 2));
		var b = site.Browser();
		b.Get("down_admin/admin_soft.aspx");
		// A browser with no session gets a script redirect to the sign-in page and none of the
		// list.
		Assert.Contains("alert(\"请先登陆\");window.location.href='default.aspx'", b.Page);
		Assert.DoesNotContain("allsoft", b.Page);
		foreach (var page in new[] { "server_check.aspx", "database.aspx", $"commend.aspx?id={a}" })
		{
			b.Get("down_admin/" + page);
			Assert.Contains("请先登陆", b.Page);
			Assert.DoesNotContain("<form", b.Page);
		}
		// The stranger posts a form copied from a signed-in page, so it carries valid form fields
		// but no session; no address row may be stored.
		var admin = site.Admin();
		admin.Get($"down_admin/add_downaddr.aspx?id={p}");
		b.Page = admin.Page;
		b.Post(new() { ["text1"] = "门外", ["down_head"] = "http://", ["web_address"] = "x.local/a.zip", ["add_address"] = "添加地址" }, path: $"down_admin/add_downaddr.aspx?id={p}");
		Assert.Equal("0", site.Sql($"select count(*) from down_addr where from_softid={p}"));

		// This browser loads the sign-in page before the lock, so it still has a form to post
		// while its IP is locked.
		var signIn = site.Browser();
		signIn.Get("down_admin/default.aspx");
		site.Sql("insert into lockip(ip) values('127.0.0.1')");
		try
		{
			// A session that signed in before the lock is sent to the error page once the IP is
			// locked.
			admin.Get("down_admin/admin_sort.aspx");
			Assert.Contains("window.location.href='../error.htm'", admin.Page);
			Assert.DoesNotContain("sortlist", admin.Page);
			foreach (var page in new[] { $"add_soft.aspx?id={s}", $"admin_type.aspx?id={s}", "admin_soft.aspx", "add_article.aspx", $"cmdsoft.aspx?id={p}", $"commend.aspx?id={a}", "database.aspx", "server_check.aspx", "updatepwd.aspx", "default.aspx" })
			{
				b.Get("down_admin/" + page);
				Assert.Contains("你的IP已被锁定", b.Page);
				Assert.DoesNotContain("<form", b.Page);
			}
			// Signing in while locked must not create a session; the assert after the finally
			// checks that it stayed signed out.
			signIn.Post(new() { ["name"] = "admin", ["pwd"] = "admin", ["login"] = "登录" });
		}
		finally { site.Sql("delete from lockip where ip='127.0.0.1'"); }
		Assert.Contains("请先登陆", signIn.Get("down_admin/admin_soft.aspx"));
	}

	[Fact]
	public void SignOutAndChangePassword()
	{
		site.Sql("insert into userdata(admin_name,admin_pwd,errorcount) values('changer','21232F297A57A5A743894A0E4A801FC3',0)");
		var b = site.Admin("changer", "admin");
		b.Get("down_admin/updatepwd.aspx");
		// A wrong old password is refused.
		b.Post(new() { ["oldpwd"] = "bad", ["pwd1"] = "newpass", ["pwd2"] = "newpass", ["login"] = "修改" });
		Assert.Contains("发生错误,密码修改失败", b.Page);
		// A fresh sign-in gives a clean session for the next attempt.
		b = site.Admin("changer", "admin");
		b.Get("down_admin/updatepwd.aspx");
		b.Post(new() { ["oldpwd"] = "admin", ["pwd1"] = "newpass", ["pwd2"] = "newpasss", ["login"] = "修改" });
		Assert.Contains("两次输入的新密码不一致", b.Page);
		// After the mismatch the old password still works; b is still on the form and posts
		// matching new passwords next.
		Assert.Contains("name=\"main\"", site.Admin("changer", "admin").Page);
		b.Post(new() { ["oldpwd"] = "admin", ["pwd1"] = "newpass", ["pwd2"] = "newpass", ["login"] = "修改" });
		Assert.Contains("密码修改成功,请用新密码登陆", b.Page);
		Assert.Contains("name=\"main\"", site.Admin("changer", "newpass").Page);

		b = site.Admin("changer", "newpass");
		// Signing out redirects to the sign-in page and ends the session, so the next admin page
		// asks to sign in.
		b.Get("down_admin/exit.aspx");
		Assert.EndsWith("default.aspx", b.Location);
		b.Get("down_admin/admin_soft.aspx");
		Assert.Contains("请先登陆", b.Page);
	}

	[Fact]
	public void SectionsAreAddedEditedDeletedAndFillTheNavigation()
	{
		var b = site.Admin();
		b.Get("down_admin/admin_sort.aspx");
		// A new section of kind 1 is stored with typeid 1 and state 3.
		b.Post(new() { ["sort_name"] = "管理栏目", ["type1"] = "1", ["add_sort"] = "添加栏目" });
		Assert.Equal("1|3", site.Sql("select typeid,state from sorts where sort='管理栏目'"));
		b.Post(new() { ["sort_name"] = "管理栏目", ["type1"] = "1", ["add_sort"] = "添加栏目" });
		Assert.Contains("此栏目已存在", b.Page);
		// A space counts as an illegal character, and nothing is stored.
		b.Post(new() { ["sort_name"] = "管理 栏目", ["type1"] = "1", ["add_sort"] = "添加栏目" });
		Assert.Contains("有非法字符", b.Page);
		Assert.Equal("0", site.Sql("select count(*) from sorts where sort='管理 栏目'"));

		// The confirm that static_class.Set_del adds is rendered with its quotes encoded as &#39;
		// inside the attribute.
		Assert.Contains("onclick=\"return confirm(&#39;您确认要删除此栏目?&#39;);\"", b.Page);
		b.Post(new(), b.Link("编辑", "管理栏目"));
		Assert.Contains("name=\"sortlist$", b.Page);
		b.Post(new(), b.Link("取消"));
		Assert.DoesNotContain("sortname", b.Page);
		b.Post(new(), b.Link("编辑", "管理栏目"));
		// The edit row's boxes share the sortlist$<row>$ prefix, so the other boxes' names are
		// made by replacing sortname.
		string box = System.Text.RegularExpressions.Regex.Match(b.Page, "name=\"(sortlist\\$[^\"]+\\$sortname)\"").Groups[1].Value;
		b.Post(new() { [box] = "改名&栏目", [box.Replace("sortname", "Textbox2")] = "5", [box.Replace("sortname", "type2")] = "1", [box.Replace("sortname", "Dropdownlist1")] = "1" }, b.Link("更新"));
		// The renamed section keeps its & unescaped in the database, with listid 5 and state 1
		// from the edit row.
		Assert.Equal("5|1", site.Sql("select listid,state from sorts where sort='改名&栏目'"));

		// Rebuilding the navigation rewrites top.ascx at the root and in down_admin, with ../
		// links in the latter, and encodes & as &amp; in the text.
		b.Post(new() { ["updatop"] = "更新导航条" });
		int id = int.Parse(site.Sql("select id from sorts where sort='改名&栏目'"));
		Assert.Contains($"href='softlist.aspx?sortid={id}'>改名&amp;栏目</A>", File.ReadAllText(Path.Combine(site.Root, "top.ascx")));
		Assert.Contains($"href='../softlist.aspx?sortid={id}'>改名&amp;栏目</A>", File.ReadAllText(Path.Combine(site.Root, "down_admin/top.ascx")));
		Assert.Contains("改名&amp;栏目</A>", site.Browser().GetUntil("index.aspx", "改名&amp;栏目</A>"));

		// A program section that still has a type is not deleted; the page sends the admin to that
		// section's types instead, and the row stays.
		site.Type("留下的类", id);
		b.Get("down_admin/admin_sort.aspx");
		b.Post(new(), b.Link("删除", "改名&"));
		Assert.Contains($"window.location.href=\"admin_type.aspx?id={id}\"", b.Page);
		Assert.Equal("1", site.Sql($"select count(*) from sorts where id={id}"));

		// An article section (kind 2) is deleted together with its articles.
		int art = site.Section("删除文章区", 2);
		site.Article("随栏目删除", art);
		b.Get("down_admin/admin_sort.aspx");
		b.Post(new(), b.Link("删除", "删除文章区"));
		Assert.DoesNotContain("删除文章区", b.Page);
		Assert.Equal("0|0", site.Sql($"select (select count(*) from sorts where id={art}),(select count(*) from article where from_sortid={art})"));
	}

	[Fact]
	public void ChoosingASectionLinksAddSoftAndTheTypeFrame()
	{
		// Each kind-1 section links to add_soft, and displaythis loads the section's types into
		// frame1.
		int s = site.Section("选择栏目", 1);
		var b = site.Admin();
		b.Get("down_admin/sort_list.aspx");
		Assert.Contains($"href='add_soft.aspx?id={s}'>选择栏目</a>", b.Page);
		Assert.Contains($"displaythis({s})", b.Page);
		Assert.Contains("frame1.location=\"frame_type.aspx?id=\"+frame_id", b.Page);
		Assert.Contains("name=\"frame1\"", b.Page);
	}

	[Fact]
	public void TypesAreAddedRenamedDeletedAndCapped()
	{
		int s = site.Section("分类管理区", 1);
		var b = site.Admin();
		b.Get($"down_admin/admin_type.aspx?id={s}");
		Assert.Contains("分类管理区", b.Page);
		b.Post(new() { ["typename"] = "新分类", ["add_type"] = "添加分类" });
		Assert.Equal("1", site.Sql($"select count(*) from type_sort where from_sortid={s} and type_name='新分类'"));
		// A second type with the same name in the same section is refused.
		b.Post(new() { ["typename"] = "新分类", ["add_type"] = "添加分类" });
		Assert.Contains("此分类已存在", b.Page);

		b.Post(new(), b.Link("改名", "新分类"));
		// The only text input in the grid's edit row is the rename box.
		string box = System.Text.RegularExpressions.Regex.Match(b.Page, "<input type=\"text\"[^>]*name=\"(typelist\\$[^\"]+)\"").Groups[1].Value;
		b.Post(new() { [box] = "改名分类" }, b.Link("更新"));
		int t = int.Parse(site.Sql($"select id from type_sort where from_sortid={s} and type_name='改名分类'"));
		// A program is put under the type so the delete shows whether programs go with it, which
		// differs by edition.
		site.Program("随分类删除", s, t);
		b.Post(new(), b.Link("删除", "改名分类"));
		Assert.Equal(TypeDeleteTakesItsPrograms ? "0|0" : "0|1", site.Sql($"select (select count(*) from type_sort where id={t}),(select count(*) from soft where typeid={t})"));

		// The earlier type was deleted, so these 20 reach the cap exactly; the 21st is refused and
		// the count stays 20.
		for (int i = 0; i < 20; i++) site.Type("满" + i, s);
		b.Get($"down_admin/frame_type.aspx?id={s}");
		b.Post(new() { ["typename"] = "第二十一", ["add_type"] = "添加分类" });
		Assert.Contains("测试版最多只能开设20个分类", b.Page);
		Assert.Equal("20", site.Sql($"select count(*) from type_sort where from_sortid={s}"));

		// Article sections take no types.
		int a = site.Section("文章不分类", 2);
		Assert.Contains("文章类栏目暂不开放分类", b.Get($"down_admin/admin_type.aspx?id={a}"));
	}

	[Fact]
	public void DownloadAddressesAreAddedEditedAndDeleted()
	{
		int s = site.Section("地址区", 1), t = site.Type("地址类", s), p = site.Program("地址软件", s, t);
		var b = site.Admin();
		b.Get($"down_admin/add_downaddr.aspx?id={p}");
		b.Post(new() { ["text1"] = "电信下载", ["down_head"] = "ftp://", ["web_address"] = "files.local/a.zip", ["add_address"] = "添加地址" });
		Assert.Equal("电信下载|ftp://files.local/a.zip", site.Sql($"select down_text,dwon_addr from down_addr where from_softid={p}"));

		b.Post(new(), b.Link("编辑", "电信下载"));
		b.Post(new(), b.Link("取消"));
		Assert.DoesNotContain("Textbox2", b.Page);
		b.Post(new(), b.Link("编辑", "电信下载"));
		// Both edit boxes share this prefix, which ends in $, so appending each box's own name
		// gives the fields to post.
		string box = System.Text.RegularExpressions.Regex.Match(b.Page, "name=\"(addrlist\\$[^\"]+\\$)Textbox2\"").Groups[1].Value;
		b.Post(new() { [box + "Textbox2"] = "网通下载", [box + "Textbox1"] = "http://files.local/b.zip" }, b.Link("更新"));
		Assert.Equal("网通下载|http://files.local/b.zip", site.Sql($"select down_text,dwon_addr from down_addr where from_softid={p}"));
		b.Post(new(), b.Link("删除", "网通下载"));
		Assert.Equal("0", site.Sql($"select count(*) from down_addr where from_softid={p}"));
	}

	[Fact]
	public void RecommendingAProgramSetsAndClearsIt()
	{
		int s = site.Section("推荐区", 1), t = site.Type("推荐类", s), p = site.Program("推荐软件", s, t);
		var b = site.Admin();
		b.Get($"down_admin/cmdsoft.aspx?id={p}");
		// The postback target RadioButtonList1$0 sets iscmd to 1, and the home page lists the
		// program after its 推荐下载 heading.
		b.Post(new() { ["RadioButtonList1"] = "1" }, "RadioButtonList1$0");
		Assert.Equal("1", site.Sql($"select iscmd from soft where id={p}"));
		Assert.Contains("推荐软件</a>", site.Browser().Get("index.aspx").Split("推荐下载")[1]);
		b.Post(new() { ["RadioButtonList1"] = "0" }, "RadioButtonList1$1");
		Assert.Equal("0", site.Sql($"select iscmd from soft where id={p}"));
	}

	[Fact]
	public void BrokenDownloadReportsAreFixedOrDeleted()
	{
		int s = site.Section("报错管理区", 1), t = site.Type("报错管理类", s);
		int fixd = site.Program("待修复软件", s, t), gone = site.Program("待删除软件", s, t), ok = site.Program("正常软件", s, t);
		// Both programs are reported broken, and the one to be deleted gets an address so the
		// delete is shown to remove it too.
		site.Sql($"update soft set errormsg='下载地址无效' where id in ({fixd},{gone}); insert into down_addr(down_text,dwon_addr,from_softid) values('a','b',{gone})");
		var b = site.Admin();
		b.Get("down_admin/error_soft.aspx");
		Assert.Contains("待修复软件", b.Page);
		Assert.DoesNotContain("正常软件", b.Page);
		b.Post(new(), b.Link("已修复", "待修复软件"));
		// Marking a report fixed clears errormsg to an empty string and drops the program from the
		// list.
		Assert.Equal("", site.Sql($"select errormsg from soft where id={fixd}"));
		Assert.DoesNotContain("待修复软件", b.Page);
		b.Post(new(), b.Link("删除", "待删除软件"));
		Assert.Equal("0|0", site.Sql($"select (select count(*) from soft where id={gone}),(select count(*) from down_addr where from_softid={gone})"));

		// Clearing every report first leaves only the 11 new ones, which fill page 1 with 10 and
		// page 2 with 1.
		site.Sql("update soft set errormsg=''");
		for (int i = 0; i < 11; i++) site.Program("报错翻页" + i, s, t);
		site.Sql("update soft set errormsg='文件无法解压' where soft_names like '报错翻页%'");
		b.Get("down_admin/error_soft.aspx");
		// The pager link reads [2] or 2 depending on whether the edition brackets its page links.
		b.Post(new(), b.Page.Contains(">[2]</a>") ? b.Link("[2]") : b.Link("2"));
		b.Post(new(), b.Link("已修复", "报错翻页"));
		// Fixing the only row on page 2 leaves 10 reports, and the grid must fall back to the page
		// that shows all of them.
		Assert.Equal(10, System.Text.RegularExpressions.Regex.Matches(b.Page, ">报错翻页").Count);
	}
}

/// <summary>
/// Runs in the 001 collection, which supplies this edition's Site.
/// </summary>
[Collection("001")]
public class Admin001Tests(Site001 site) : AdminPages(site)
{
	[Fact]
	public void AddingAProgramStoresItsFields()
	{
		int s = site.Section("添加软件区", 1), t = site.Type("添加软件类", s);
		var b = site.Admin();
		b.Get($"down_admin/add_soft.aspx?id={s}");
		var form = new Dictionary<string, string>
		{
			["softname"] = "新软件", ["softtype"] = t.ToString(), ["softsize"] = "3MB", ["add_time"] = "12/01/2026", ["soft_garde"] = "4",
			["system_set$1"] = "WinXP", ["system_set$3"] = "Linux", ["show_addr"] = "demo.example", ["language"] = "简体中文", ["frame"] = "作者甲",
			["soft_mode"] = "共享", ["password"] = "pw", ["test_out"] = "国外软件", ["body"] = "第一行\r\n[b]第二行[/b]", ["addsoft"] = "保存",
		};
		// With the size left empty the form is refused and no program is stored.
		b.Post(new(form) { ["softsize"] = "" });
		Assert.Contains("软件大小不能为空", b.Page);
		Assert.Equal("0", site.Sql("select count(*) from soft where soft_names='新软件'"));
		b.Post(form);
		int id = int.Parse(site.Sql("select id from soft where soft_names='新软件'"));
		Assert.Contains($"window.location.href='add_downaddr.aspx?id={id}'", b.Page);
		Assert.Equal($"{s}|添加软件类|{t}|2026-12-01 00:00:00|3MB|4star.gif|WinXP/Linux|http://demo.example|简体中文|作者甲|共享|pw|国外软件|第一行<br>[b]第二行[/b]|0|0",
			site.Sql("select from_sortid,from_type,typeid,addtime,softsize,soft_garde,system_set,show_addr,languages,framer,soft_mode,pwd_word,outcome,soft_introduce,iscmd,downcount from soft where id=" + id));
		// Adding a program raises its type's soft_count from 0 to 1.
		Assert.Equal("1", site.Sql($"select soft_count from type_sort where id={t}"));
		// Posting the same name again adds no second row.
		b.Post(form);
		Assert.Equal("1", site.Sql("select count(*) from soft where soft_names='新软件'"));

		int empty = site.Section("无分类区", 1);
		// A section with no types sends the admin to create one first.
		Assert.Contains($"window.location.href='admin_type.aspx?id={empty}'", b.Get($"down_admin/add_soft.aspx?id={empty}"));
	}

	[Fact]
	public void ProgramListFiltersPagesAndDeletes()
	{
		int s = site.Section("列表区", 1), t = site.Type("列表类", s), t2 = site.Type("列表类二", s);
		for (int i = 0; i < 11; i++) site.Program("列表软件" + i, s, t);
		int other = site.Program("另类软件", s, t2);
		// Each 列表软件 gets an address 'y', so the bulk delete is shown to remove addresses too.
		site.Sql($"insert into down_addr(down_text,dwon_addr,from_softid) select 'x','y',id from soft where soft_names like '列表软件%'");
		var b = site.Admin();
		b.Get("down_admin/admin_soft.aspx");
		// 11 programs over 10 per page give a second page.
		b.Post(new(), b.Link("[2]"));
		Assert.Contains("第2页", b.Page);
		// Changing the section posts back and refills the type list with that section's types.
		b.Post(new() { ["sort_list"] = s.ToString() }, "sort_list");
		Assert.Contains($"<option value=\"{t2}\">列表类二</option>", b.Page);
		b.Post(new() { ["sort_list"] = s.ToString(), ["type_list"] = t.ToString(), ["keyword"] = "列表", ["soft_list"] = "搜索" });
		// The search keyword is highlighted in red inside each listed name.
		Assert.Contains("<font color='#FF0000'>列表</font>软件0", b.Page);
		Assert.DoesNotContain("另类软件", b.Page);

		b.Post(new(), b.Link("编辑", "</font>软件0"));
		Assert.Matches("edit_soft.aspx\\?id=[0-9]+$", b.Location);

		b.Get("down_admin/admin_soft.aspx");
		b.Post(new() { ["keyword"] = "列表软件", ["soft_list"] = "搜索" });
		// With the keyword 列表软件 highlighted, only the digit follows </font>, so "</font>0" picks
		// 列表软件0.
		b.Post(new(), b.Link("删除", "</font>0"));
		Assert.Equal("0", site.Sql("select count(*) from soft where soft_names='列表软件0'"));

		// Type 0 means every type in the section, so all remaining 列表软件 are listed while 另类软件 is
		// left out by the keyword.
		b.Post(new() { ["keyword"] = "列表软件", ["sort_list"] = s.ToString(), ["type_list"] = "0", ["soft_list"] = "搜索" });
		b.Post(new() { ["select_all"] = "全选" });
		var del = b.Ticks("allsoft");
		Assert.True(del.Count >= 2);
		del["delall"] = "删除所选";
		b.Post(del);
		// Every 列表软件 and all their addresses are gone, while the program in the other type
		// survives.
		Assert.Equal("0|0|1", site.Sql($"select (select count(*) from soft where soft_names like '列表软件%'),(select count(*) from down_addr where dwon_addr='y'),(select count(*) from soft where id={other})"));

		for (int i = 0; i < 11; i++) site.Program("翻页软件" + i, s, t);
		b.Post(new() { ["keyword"] = "翻页软件", ["sort_list"] = "0", ["type_list"] = "0", ["soft_list"] = "搜索" });
		b.Post(new(), b.Link("[2]"));
		// A new search starts again on page 1 even after paging.
		b.Post(new() { ["keyword"] = "翻页软件", ["sort_list"] = "0", ["type_list"] = "0", ["soft_list"] = "搜索" });
		Assert.Contains("第1页", b.Page);
		b.Post(new(), b.Link("[2]"));
		// Deleting the only row on page 2 leaves 10, so the grid returns to page 1 and shows all
		// of them.
		b.Post(new(), b.Link("删除", "翻页软件"));
		Assert.Contains("第1页", b.Page);
		Assert.Equal(10, System.Text.RegularExpressions.Regex.Matches(b.Page, "翻页软件</font>").Count);
	}

	[Fact]
	public void EditingAProgramShowsAndSavesItsValues()
	{
		int s = site.Section("编辑区", 1), t = site.Type("编辑类", s), s2 = site.Section("编辑区二", 1), t2 = site.Type("编辑类二", s2);
		int p = site.Program("待编辑软件", s, t);
		// The introduction is stored encoded, with <br> as its line break, and system_set holds
		// Linux.
		site.Sql($"update soft set soft_mode='商业',outcome='汉化补丁',system_set='Linux',soft_introduce='甲&lt;乙<br>丙' where id={p}");
		var b = site.Admin();
		b.Get($"down_admin/edit_soft.aspx?id={p}");
		Assert.Contains("value=\"待编辑软件\"", b.Page);
		Assert.Contains("<option selected=\"selected\" value=\"商业\">", b.Page);
		Assert.Contains("<option selected=\"selected\" value=\"汉化补丁\">", b.Page);
		// Linux is the selected option with value 3.
		Assert.Contains("<option selected=\"selected\" value=\"3\">", b.Page);
		// On the way to the textarea, <br> turns back into CRLF and &lt; is decoded to <, which
		// the textarea renders encoded again as &lt;.
		Assert.Contains("甲&lt;乙\r\n丙</textarea>", b.Page);

		// Changing the section posts back and lists that section's types.
		b.Post(new() { ["soft_sort1"] = s2.ToString() }, "soft_sort1");
		Assert.Contains($"<option value=\"{t2}\">编辑类二</option>", b.Page);
		site.Program("已有软件", s, t);
		// Renaming onto an existing program's name is refused, and the name stays unchanged.
		b.Post(new() { ["softname"] = "已有软件", ["addsoft"] = "保存" });
		Assert.Contains("此软件已存在", b.Page);
		Assert.Equal("待编辑软件", site.Sql($"select soft_names from soft where id={p}"));
		// The save moves the program to the second section and type, with 11/30/2026 stored as
		// 2026-11-30 00:00:00.
		b.Post(new() { ["softname"] = "已编辑软件", ["soft_sort1"] = s2.ToString(), ["softtype"] = t2.ToString(), ["softsize"] = "9MB", ["add_time"] = "11/30/2026", ["addsoft"] = "保存" });
		Assert.Contains("window.location.href=\"admin_soft.aspx\"", b.Page);
		Assert.Equal($"已编辑软件|{s2}|编辑类二|{t2}|9MB|2026-11-30 00:00:00", site.Sql($"select soft_names,from_sortid,from_type,typeid,softsize,addtime from soft where id={p}"));
		int empty = site.Section("无分类编辑区", 1);
		b.Get($"down_admin/edit_soft.aspx?id={p}");
		// Choosing a section that has no types blocks the save, so from_sortid stays at the second
		// section.
		b.Post(new() { ["soft_sort1"] = empty.ToString() }, "soft_sort1");
		b.Post(new() { ["addsoft"] = "保存" });
		Assert.Contains("该栏目下还没有分类", b.Page);
		Assert.Equal(s2.ToString(), site.Sql($"select from_sortid from soft where id={p}"));
	}
}

[Collection("003")]
public class Admin003Tests(Site003 site) : AdminPages(site)
{
	/// <summary>
	/// 003 deletes a type alone and leaves its programs.
	/// </summary>
	protected override bool TypeDeleteTakesItsPrograms => false;

	[Fact]
	public void TheFirstSectionOfAKindCanBeAdded()
	{
		// Removing every kind-2 section means this add runs with no section of its kind, and it
		// must still get listid 1.
		site.Sql("delete from sorts where typeid=2");
		var b = site.Admin();
		b.Get("down_admin/admin_sort.aspx");
		b.Post(new() { ["sort_name"] = "首个文章栏目", ["type1"] = "2", ["add_sort"] = "添加栏目" });
		Assert.Equal("2|1", site.Sql("select typeid,listid from sorts where sort='首个文章栏目'"));
	}

	[Fact]
	public void TypesAreServedAsXml()
	{
		int s = site.Section("XML类型区", 1), t = site.Type("XML类型", s);
		string xml = site.Admin().Get($"down_admin/write_xml.aspx?id={s}");
		// The section's type comes back as a row element holding its id and type_name.
		Assert.Matches($"<row>\\s*<id>{t}</id>\\s*<type_name>XML类型</type_name>\\s*</row>", xml);
	}

	[Fact]
	public void AddingAProgramStoresItsFieldsAndUpload()
	{
		int s = site.Section("三号添加区", 1), t = site.Type("三号添加类", s);
		var b = site.Admin();
		b.Get("down_admin/add_soft.aspx");
		// 003 takes the section from soft_sort and the type from the sortvalue and sorttext
		// fields, and the body in Body1 as HTML.
		var form = new Dictionary<string, string>
		{
			["soft_sort"] = s.ToString(), ["sortvalue"] = t.ToString(), ["sorttext"] = "三号添加类", ["softname"] = "三号软件", ["softsize"] = "5MB", ["add_time"] = "12/02/2026",
			["soft_garde"] = "2", ["system_set$0"] = "Win9x", ["show_addr"] = "demo.local", ["language"] = "英文", ["frame"] = "乙", ["soft_mode"] = "免费", ["password"] = "",
			["test_out"] = "国产软件", ["Body1"] = "<p>简介</p>", ["addsoft"] = "保存",
		};
		// An empty size is refused even when a file comes with the form, and nothing is stored.
		b.Upload(new(form) { ["softsize"] = "" }, "upload", "setup.zip", "application/zip", new byte[] { 80, 75, 3, 4 });
		Assert.Contains("软件大小不能为空", b.Page);
		Assert.Equal("0", site.Sql("select count(*) from soft where soft_names='三号软件'"));
		// The page is loaded again so the next upload posts from a fresh form.
		b.Get("down_admin/add_soft.aspx");
		b.Upload(new(form), "upload", "setup.zip", "application/zip", new byte[] { 80, 75, 3, 4 });
		int id = int.Parse(site.Sql("select id from soft where soft_names='三号软件'"));
		Assert.Contains($"window.location.href='add_downaddr.aspx?id={id}'", b.Page);
		// Unlike 001, the HTML body is stored as typed, and grade 2 becomes 2star.gif.
		Assert.Equal($"{s}|三号添加类|{t}|2026-12-02 00:00:00|5MB|2star.gif|Win9x|http://demo.local|<p>简介</p>",
			site.Sql($"select from_sortid,from_type,typeid,addtime,softsize,soft_garde,system_set,show_addr,soft_introduce from soft where id={id}"));
		Assert.Equal("1", site.Sql($"select soft_count from type_sort where id={t}"));
		// The uploaded file is saved under down/, and a 本地下载 address pointing to it is added.
		Assert.Equal("本地下载|down/setup.zip", site.Sql($"select down_text,dwon_addr from down_addr where from_softid={id}"));
		Assert.True(File.Exists(Path.Combine(site.Root, "down/setup.zip")));

		b.Get("down_admin/add_soft.aspx");
		// The same program name is refused with this edition's own message, even with a different
		// file.
		b.Upload(new(form), "upload", "again.zip", "application/zip", new byte[] { 1 });
		Assert.Contains("此程序名已经存在", b.Page);
		Assert.Equal("1", site.Sql("select count(*) from soft where soft_names='三号软件'"));
	}

	[Fact]
	public void ProgramListSearchesPagesAndDeletes()
	{
		int s = site.Section("三号列表区", 1), t = site.Type("三号列表类", s), t2 = site.Type("三号列表类二", s);
		// Two-digit numbering lets the [0-9]{2} patterns below match each name whole.
		for (int i = 0; i < 11; i++) site.Program("三号列表" + i.ToString("00"), s, t);
		int other = site.Program("三号另类", s, t2);
		var b = site.Admin();
		b.Get("down_admin/admin_soft.aspx");
		b.Post(new(), b.Link("[2]"));
		Assert.Contains("第2页", b.Page);
		b.Get("down_admin/admin_soft.aspx");
		// 003 filters by type through sortvalue; first is the first listed name, with the keyword
		// highlighted.
		b.Post(new() { ["keyword"] = "三号", ["sort_list"] = s.ToString(), ["type_list"] = "0", ["sortvalue"] = t.ToString(), ["soft_list"] = "搜索" });
		string first = System.Text.RegularExpressions.Regex.Match(b.Page, "三号</font>列表[0-9]{2}").Value;
		Assert.NotEqual("", first);
		Assert.DoesNotContain("另类", b.Page);
		b.Post(new(), b.Link("编辑", first));
		Assert.Matches("edit_soft.aspx\\?id=[0-9]+$", b.Location);

		b.Get("down_admin/admin_soft.aspx");
		b.Post(new() { ["keyword"] = "三号列表", ["sort_list"] = "0", ["type_list"] = "0", ["sortvalue"] = "0", ["soft_list"] = "搜索" });
		first = System.Text.RegularExpressions.Regex.Match(b.Page, "三号列表</font>[0-9]{2}").Value;
		b.Post(new(), b.Link("删除", first));
		// Stripping </font> from the match gives the stored name.
		Assert.Equal("0", site.Sql($"select count(*) from soft where soft_names='{first.Replace("</font>", "")}'"));
		var del = b.Ticks("allsoft"); del["delall"] = "删除所选";
		b.Post(del);
		// Every 三号列表 is gone, and the program in the other type survives.
		Assert.Equal("0|1", site.Sql($"select (select count(*) from soft where soft_names like '三号列表%'),(select count(*) from soft where id={other})"));

		for (int i = 0; i < 11; i++) site.Program("三号翻页" + i, s, t);
		// 三号最新 is in type t2 and dated a day ahead.
		site.Program("三号最新", s, t2, 0, "date('now','localtime','+1 day')");
		b.Post(new() { ["keyword"] = "三号翻页", ["sort_list"] = "0", ["type_list"] = "0", ["sortvalue"] = "0", ["soft_list"] = "搜索" });
		b.Post(new(), b.Link("[2]"));
		// Deleting the only row on page 2 returns the grid to page 1 with the other 10.
		b.Post(new(), b.Link("删除", "三号翻页"));
		Assert.Contains("第1页", b.Page);
		Assert.Equal(10, System.Text.RegularExpressions.Regex.Matches(b.Page, "三号翻页</font>").Count);
		// An empty keyword with type t lists that type only, so 三号最新 in t2 must stay out even
		// after a delete postback.
		b.Post(new() { ["keyword"] = "", ["sort_list"] = "0", ["type_list"] = "0", ["sortvalue"] = t.ToString(), ["soft_list"] = "搜索" });
		b.Post(new(), b.Link("删除", "三号翻页"));
		Assert.DoesNotContain("三号最新", b.Page);
	}

	[Fact]
	public void EditingAProgramShowsAndSavesItsValues()
	{
		int s = site.Section("三号编辑区", 1), t = site.Type("三号编辑类", s), p = site.Program("三号待编辑", s, t);
		site.Sql($"update soft set soft_introduce='<p>旧简介</p>' where id={p}");
		var b = site.Admin();
		b.Get($"down_admin/edit_soft.aspx?id={p}");
		Assert.Contains("value=\"三号待编辑\"", b.Page);
		// 003 shows the stored HTML encoded in the textarea, with no <br> conversion.
		Assert.Contains("&lt;p&gt;旧简介&lt;/p&gt;</textarea>", b.Page);
		site.Program("三号已有", s, t);
		b.Post(new() { ["softname"] = "三号已有", ["addsoft"] = "保存" });
		Assert.Contains("此软件已存在", b.Page);
		Assert.Equal("三号待编辑", site.Sql($"select soft_names from soft where id={p}"));
		b.Post(new() { ["softname"] = "三号已编辑", ["soft_sort1"] = s.ToString(), ["softtype"] = t.ToString(), ["softsize"] = "7MB", ["add_time"] = "11/29/2026", ["Body1"] = "<p>新简介</p>", ["addsoft"] = "保存" });
		// The HTML body from Body1 is saved as typed.
		Assert.Equal("三号已编辑|7MB|2026-11-29 00:00:00|<p>新简介</p>", site.Sql($"select soft_names,softsize,addtime,soft_introduce from soft where id={p}"));
		int empty = site.Section("三号无分类区", 1);
		b.Get($"down_admin/edit_soft.aspx?id={p}");
		// Choosing a section with no types blocks the save, so from_sortid stays s.
		b.Post(new() { ["soft_sort1"] = empty.ToString() }, "soft_sort1");
		b.Post(new() { ["addsoft"] = "保存" });
		Assert.Contains("该栏目下还没有分类", b.Page);
		Assert.Equal(s.ToString(), site.Sql($"select from_sortid from soft where id={p}"));
	}

	[Fact]
	public void BuildingTheHomePageListsNewestProgramsAndArticles()
	{
		int s = site.Section("首页构建区", 1), t = site.Type("首页构建类", s), p = site.Program("构建&软件", s, t);
		int a = site.Section("首页文章构建区", 2), art = site.Article("构建文章", a);
		// A very high look_count and iscmd 1 put the article in both the hot and the recommended
		// lists.
		site.Sql($"update article set look_count=999999, iscmd=1 where id={art}");
		var b = site.Admin();
		// b.Page is still the signed-in frame set, whose menu must link Buildindex.aspx.
		Assert.Contains("<a href=\"Buildindex.aspx\" target=\"main\">", b.Page);
		b.Get("down_admin/Buildindex.aspx");
		Assert.Contains("更新成功", b.Page);
		string home = site.Browser().GetUntil("index.aspx", "首页构建区</Th>");
		Assert.Contains("首页构建区</Th>", home);
		// The & in the program name is written as &amp; in the built home page.
		Assert.Contains($"show.aspx?id={p}' target=_blank>构建&amp;软件</A>", home);
		Assert.Contains($"article.aspx?typeid={a}", home);
		string side = File.ReadAllText(Path.Combine(site.Root, "leftarticle.ascx"));
		// leftarticle.ascx is rewritten with the hot list before the recommended list, and both
		// link the article.
		Assert.Matches($"热门文章.*article_show.aspx\\?id={art}.*推荐文章.*article_show.aspx\\?id={art}", side);
	}
}
