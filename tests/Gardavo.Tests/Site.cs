using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;

namespace Gardavo.Tests;

/// Starts one edition with the README's run.sh on a free loopback port, over a throwaway copy of its web root.
public abstract class Site : IDisposable
{
	public static readonly string Repo = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../.."));
	public readonly string Root;
	public readonly string Url;
	readonly Process proc;

	protected Site(string part, string webRoot, string db)
	{
		Root = Path.Combine(Path.GetTempPath(), "gardavo-test-" + Guid.NewGuid().ToString("N"));
		Copy(Path.Combine(Repo, webRoot), Root);
		if (File.Exists(Path.Combine(Root, db))) File.Delete(Path.Combine(Root, db));
		Db = Path.Combine(Root, db);
		var l = new TcpListener(IPAddress.Loopback, 0); l.Start(); int port = ((IPEndPoint)l.LocalEndpoint).Port; l.Stop();
		Url = $"http://127.0.0.1:{port}/";
		proc = Process.Start(new ProcessStartInfo("bash", $"{Repo}/run.sh {part} {port} {Root}") { RedirectStandardOutput = true, RedirectStandardError = true });
		using var http = new HttpClient();
		for (int i = 0; i < 120; i++)
		{
			try { if (http.GetAsync(Url + "index.aspx").Result.IsSuccessStatusCode) return; } catch { }
			Thread.Sleep(500);
		}
		Dispose();
		throw new Exception("site did not start");
	}

	public readonly string Db;

	/// Runs SQL on the site's database file; returns what sqlite3 prints.
	public string Sql(string sql)
	{
		var p = Process.Start(new ProcessStartInfo("sqlite3", new[] { Db, sql }) { RedirectStandardOutput = true, RedirectStandardError = true });
		string o = p.StandardOutput.ReadToEnd(); string e = p.StandardError.ReadToEnd(); p.WaitForExit();
		if (p.ExitCode != 0) throw new Exception(e);
		return o.Trim();
	}

	public Browser Browser() => new Browser(Url);

	/// A browser signed in on down_admin/default.aspx.
	public Browser Admin(string name = "admin", string password = "admin")
	{
		var b = Browser();
		b.Get("down_admin/default.aspx");
		b.Post(new() { ["name"] = name, ["pwd"] = password, ["login"] = "登录" });
		return b;
	}

	public int Insert(string sql) => int.Parse(Sql(sql + "; select last_insert_rowid();"));
	public int Section(string name, int typeid) => Insert($"insert into sorts(sort,typeid,typename,listid,state) values('{name}',{typeid},'x',9,3)");
	public int Type(string name, int sort) => Insert($"insert into type_sort(type_name,from_sortid) values('{name}',{sort})");
	public int Program(string name, int sort, int type, int downs = 0, string day = "date('now','localtime','-1 day')") =>
		Insert($"insert into soft(soft_names,from_sortid,from_type,typeid,addtime,downcount,softsize,soft_garde,soft_introduce) values('{name}',{sort},'t',{type},{day}||' 00:00:00',{downs},'2MB','3star.gif','[b]介绍[/b]')");
	public int Article(string name, int sort) => Insert($"insert into article(article_name,article_body,from_sortid,addtime,difficulty) values('{name}','正文[i]斜体[/i]',{sort},datetime('now','localtime','-1 day'),'2star.gif')");

	static void Copy(string from, string to)
	{
		Directory.CreateDirectory(to);
		foreach (var f in Directory.GetFiles(from)) File.Copy(f, Path.Combine(to, Path.GetFileName(f)));
		foreach (var d in Directory.GetDirectories(from)) if (Path.GetFileName(d) != "obj") Copy(d, Path.Combine(to, Path.GetFileName(d)));
	}

	public void Dispose()
	{
		Process.Start("kill", "-TERM " + proc.Id).WaitForExit();
		proc.WaitForExit(10000);
		try { Directory.Delete(Root, true); } catch { }
	}
}

public class Site001 : Site { public Site001() : base("001", "001_gardavo/src", "data/gardavo.mdb") { } }

[CollectionDefinition("001")] public class Collection001 : ICollectionFixture<Site001> { }

public class Site003 : Site { public Site003() : base("003", "003_gardavo/src/gardavo", "App_Data/gardavo.mdf") { } }

[CollectionDefinition("003")] public class Collection003 : ICollectionFixture<Site003> { }

/// A browser of one visitor: keeps the session cookie and posts forms back with their hidden fields.
public class Browser
{
	readonly HttpClient http;
	public string Page = "";
	public HttpResponseMessage Response;
	string current;

	public Browser(string url)
	{
		http = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false, CookieContainer = new CookieContainer() }) { BaseAddress = new Uri(url) };
	}

	public string Location => Response.Headers.Location?.ToString();

	public string Get(string path)
	{
		current = path;
		Response = http.GetAsync(path).Result;
		return Page = Response.Content.ReadAsStringAsync().Result;
	}

	/// The form fields that tick each row's "selects" box in a grid; only the boxes already ticked when checkedOnly.
	public Dictionary<string, string> Ticks(string grid, bool checkedOnly = false) =>
		Regex.Matches(Page, "name=\"(" + grid + "\\$[^\"]+\\$selects)\"" + (checkedOnly ? "[^>]*checked" : "")).ToDictionary(m => m.Groups[1].Value, m => "on");

	/// Gets the page until it contains the text (a control rewritten on disk is recompiled a moment later).
	public string GetUntil(string path, string text)
	{
		for (int i = 0; i < 40 && !Get(path).Contains(text); i++) Thread.Sleep(250);
		return Page;
	}

	/// Posts the current page's form back: its hidden fields, the given fields, and __EVENTTARGET if given.
	public string Post(Dictionary<string, string> fields, string eventTarget = null, string path = null)
	{
		var form = new Dictionary<string, string>();
		foreach (Match m in Regex.Matches(Page, "<input type=\"hidden\" name=\"([^\"]+)\" id=\"[^\"]*\" value=\"([^\"]*)\""))
			form[m.Groups[1].Value] = WebUtility.HtmlDecode(m.Groups[2].Value);
		if (eventTarget != null) { form["__EVENTTARGET"] = eventTarget; form["__EVENTARGUMENT"] = ""; }
		foreach (var kv in fields) form[kv.Key] = kv.Value;
		Response = http.PostAsync(path ?? current, new FormUrlEncodedContent(form)).Result;
		return Page = Response.Content.ReadAsStringAsync().Result;
	}

	/// The postback target of the link or grid button showing `text`, in the first table row that contains `row`.
	public string Link(string text, string row = "")
	{
		foreach (var tr in Page.Split("<tr"))
		{
			if (!tr.Contains(row)) continue;
			var m = Regex.Match(tr, @"__doPostBack\((?:&#39;|')([^&']+)(?:&#39;|'),(?:&#39;|')(?:&#39;|')\)""[^>]*>" + Regex.Escape(text) + "</a>");
			if (m.Success) return m.Groups[1].Value;
		}
		throw new Exception($"no link {text} in a row with {row}: {Page}");
	}

	/// Posts the form back as multipart/form-data with one file.
	public string Upload(Dictionary<string, string> fields, string fileField, string fileName, string contentType, byte[] data)
	{
		var form = new MultipartFormDataContent();
		foreach (Match m in Regex.Matches(Page, "<input type=\"hidden\" name=\"([^\"]+)\" id=\"[^\"]*\" value=\"([^\"]*)\""))
			if (!fields.ContainsKey(m.Groups[1].Value)) fields[m.Groups[1].Value] = WebUtility.HtmlDecode(m.Groups[2].Value);
		foreach (var kv in fields) form.Add(new StringContent(kv.Value), kv.Key);
		var file = new ByteArrayContent(data);
		file.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue(contentType);
		form.Add(file, fileField, fileName);
		Response = http.PostAsync(current, form).Result;
		return Page = Response.Content.ReadAsStringAsync().Result;
	}

	/// An ImageButton's click: name.x and name.y.
	public string Click(string image, Dictionary<string, string> fields)
	{
		fields[image + ".x"] = "1"; fields[image + ".y"] = "1";
		return Post(fields);
	}
}
