// Stand-in for the program's web server (the real one cannot be had): one loopback host that serves every endpoint the
// client calls (account, telemetry, My Parts, parts catalogue and prices, rules decks, quotes and orders, publishing,
// updates, help lists), as README.md ("The stand-in server") describes. Replies are computed from the request and from
// the files in data/; what users store goes to store/. Start: dotnet run --project stubs/MelriRexServer -- --port 8765 [--root DIR]
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Web;
using System.Xml.Linq;

namespace MelriRexServer
{
    /// <summary>One request: parsed path, body, query/form fields and the session's user.</summary>
    sealed class Ctx
    {
        public HttpListenerRequest Req;
        public HttpListenerResponse Res;
        public string Method, Path, Host;
        public string[] Seg;
        public byte[] Body;
        public User User;
        List<KeyValuePair<string, string>> _query, _form;

        public List<KeyValuePair<string, string>> Query => _query ??= Http.ParseForm(Req.Url.Query.TrimStart('?'));
        public List<KeyValuePair<string, string>> Form => _form ??= Http.ParseForm(Encoding.UTF8.GetString(Body));
        public string Text => Encoding.UTF8.GetString(Body);
        public string Q(string key) => Http.Last(Query, key);
        public string F(string key) => Http.Last(Form, key);
    }

    sealed class User
    {
        public string Email, Salt, Hash, Company, First, Last;
        public int Access;
    }

    /// <summary>Thrown by handlers to answer with an error status and an XML message.</summary>
    sealed class HttpError : Exception
    {
        public int Status;
        public HttpError(int status, string message) : base(message) { Status = status; }
    }

    static partial class Server
    {
        static string Root, Data, Store;
        static readonly object Gate = new object();
        static readonly Dictionary<string, User> Users = new Dictionary<string, User>(StringComparer.OrdinalIgnoreCase);
        static readonly Dictionary<string, string> Sessions = new Dictionary<string, string>();

        static void Main(string[] args)
        {
            int port = 8765;
            System.Globalization.CultureInfo.DefaultThreadCurrentCulture = System.Globalization.CultureInfo.InvariantCulture;
            Root = typeof(Server).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>().FirstOrDefault(a => a.Key == "ServerRoot")?.Value
                   ?? Directory.GetCurrentDirectory();
            for (int i = 0; i + 1 < args.Length; i++)
            {
                if (args[i] == "--port") port = int.Parse(args[i + 1]);
                if (args[i] == "--root") Root = Path.GetFullPath(args[i + 1]);
            }
            Data = Path.Combine(Root, "data");
            Store = Path.Combine(Root, "store");
            Directory.CreateDirectory(Store);
            LoadUsers();
            LoadSessions();
            LoadCatalog();
            LoadDecks();
            LoadCustomParts();
            LoadPublished();

            var listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            Console.WriteLine($"Stand-in server on http://127.0.0.1:{port}/ (data {Data}, store {Store}); Ctrl+C stops it.");
            while (true)
            {
                var hc = listener.GetContext();
                Task.Run(() => Handle(hc));
            }
        }

        static void Handle(HttpListenerContext hc)
        {
            var c = new Ctx { Req = hc.Request, Res = hc.Response, Method = hc.Request.HttpMethod.ToUpperInvariant() };
            try
            {
                c.Path = Uri.UnescapeDataString(hc.Request.Url.AbsolutePath);
                c.Seg = c.Path.Split('/', StringSplitOptions.RemoveEmptyEntries);
                c.Host = hc.Request.Url.GetLeftPart(UriPartial.Authority);
                using (var ms = new MemoryStream()) { hc.Request.InputStream.CopyTo(ms); c.Body = ms.ToArray(); }
                lock (Gate)
                {
                    var tok = hc.Request.Cookies["session"]?.Value;
                    if (tok != null && Sessions.TryGetValue(tok, out var email)) Users.TryGetValue(email, out c.User);
                    Route(c);
                }
            }
            catch (HttpError e) { Http.Xml(c, e.Status, new XElement("status", "error"), new XElement("error", e.Message)); }
            catch (Exception e)
            {
                Console.Error.WriteLine(e);
                try { Http.Xml(c, 500, new XElement("status", "error"), new XElement("error", e.Message)); } catch { }
            }
            Console.WriteLine($"{c.Method} {hc.Request.Url.PathAndQuery} -> {c.Res.StatusCode}");
            try { c.Res.Close(); } catch { }
        }

        static void Route(Ctx c)
        {
            string s0 = c.Seg.Length > 0 ? c.Seg[0] : "", s1 = c.Seg.Length > 1 ? c.Seg[1] : "", m = c.Method;
            string s2 = c.Seg.Length > 2 ? c.Seg[2] : null;
            if (s0 == "api")
            {
                switch (s1)
                {
                    case "login" when m == "POST": Login(c); return;
                    case "logout" when m == "POST": Logout(c); return;
                    case "user" when m == "GET": CurrentUser(c); return;
                    case "analytics" when m == "POST": Analytics(c); return;
                    case "feedback" when m == "POST": Feedback(c); return;
                    case "crash-recovery" when m == "PUT" && s2 != null: CrashRecovery(c, s2); return;
                    case "custom-part": CustomPart(c, s2); return;
                    case "part-count" when m == "GET": PartCount(c); return;
                    case "search" when m == "POST": Search(c); return;
                    case "part" when m == "GET": GetPart(c); return;
                    case "part" when m == "PUT": SaveCatalogPart(c); return;
                    case "prices" when m == "GET": Prices(c); return;
                    case "rules-decks" when m == "GET": RulesDecks(c); return;
                    case "v2" when s2 == "quote" && m == "POST": Quote(c); return;
                    case "v1" when s2 == "order" && m == "POST": Order(c); return;
                    case "publish-projects": Publish(c, s2); return;
                }
            }
            else if (m == "GET" || m == "HEAD")
            {
                switch (s0)
                {
                    case "": Http.Html(c, 200, "Stand-in server", "<p>Loopback stand-in for the program's server. Endpoints: /api/..., "
                        + "<a href=\"/updates.txt\">/updates.txt</a>, <a href=\"/files/HelpVideosXML.xml\">help videos</a>, "
                        + "<a href=\"/files/UpdateInfoXML.xml\">release notes</a>, <a href=\"/signup\">sign up</a>.</p>"); return;
                    case "ping": Http.Xml(c, 200, new XElement("status", "ok"), new XElement("time", DateTime.UtcNow.ToString("o"))); return;
                    case "updates.txt": UpdatesTxt(c); return;
                    case "updates" when c.Seg.Length == 2: Http.SendFile(c, SafePath(Path.Combine(Data, "updates"), s1)); return;
                    case "files" when s1 == "UpdateInfoXML.xml": UpdateInfoXml(c); return;
                    case "files" when s1 == "HelpVideosXML.xml": HelpVideosXml(c); return;
                    case "videos" when c.Seg.Length == 2: VideoPage(c, s1); return;
                    case "logos" when c.Seg.Length == 2: Http.SendFile(c, SafePath(Path.Combine(Data, "logos"), s1)); return;
                    case "services" when c.Seg.Length == 2: ServicePage(c, s1); return;
                    case "orders" when c.Seg.Length == 2: OrderPage(c, s1); return;
                    case "orderparts": OrderPartsPage(c); return;
                    case "p" when c.Seg.Length >= 2: ProjectPage(c, s1, c.Seg.Length > 2 ? s2 : null); return;
                    case "account": AccountPage(c); return;
                    case "signup": SignupPage(c); return;
                    case "forgot-password": ForgotPasswordPage(c); return;
                }
            }
            throw new HttpError(404, $"No endpoint {c.Method} {c.Path}");
        }

        // ---------------------------------------------------------------- helpers shared by the handlers

        static User NeedUser(Ctx c) => c.User ?? throw new HttpError(401, "Log in first.");

        /// <summary>A file of a folder by a plain name (no path parts).</summary>
        static string SafePath(string dir, string name)
        {
            if (string.IsNullOrEmpty(name) || name.IndexOfAny(new[] { '/', '\\' }) >= 0 || name.StartsWith(".")) throw new HttpError(404, "No such file.");
            var p = Path.Combine(dir, name);
            return File.Exists(p) ? p : throw new HttpError(404, $"No file {name}.");
        }

        static string Slug(string s) => Regex.Replace(s ?? "", "[^A-Za-z0-9._-]", "_");

        static int NextId(string dir)
        {
            Directory.CreateDirectory(dir);
            return Directory.EnumerateFileSystemEntries(dir).Select(f => int.TryParse(System.IO.Path.GetFileNameWithoutExtension(f), out var n) ? n : 0)
                .DefaultIfEmpty(0).Max() + 1;
        }

        static string H(object s) => WebUtility.HtmlEncode(s?.ToString() ?? "");

        // ---------------------------------------------------------------- account

        static void LoadUsers()
        {
            foreach (var line in File.ReadAllLines(Path.Combine(Data, "users.txt")))
            {
                var f = line.Split('|');
                if (line.StartsWith("#") || f.Length < 7) continue;
                Users[f[0]] = new User { Email = f[0], Salt = f[1], Hash = f[2], Access = int.Parse(f[3]), Company = f[4], First = f[5], Last = f[6] };
            }
        }

        // Sessions outlive a restart of this server (kept in store/sessions.txt): the client keeps its cookie and, while it
        // thinks it is logged in, answers a 401 only by resending the request.
        static string SessionsFile => Path.Combine(Store, "sessions.txt");

        static void LoadSessions()
        {
            foreach (var f in File.Exists(SessionsFile) ? File.ReadAllLines(SessionsFile).Select(l => l.Split('|')) : new string[0][])
                if (f.Length == 2 && Users.ContainsKey(f[1])) Sessions[f[0]] = f[1];
        }

        static void SaveSessions() => File.WriteAllLines(SessionsFile, Sessions.Select(kv => kv.Key + "|" + kv.Value));

        static string HashPassword(string salt, string pw) => Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(salt + pw))).ToLowerInvariant();

        static XElement UserElem(User u) => new XElement("user", new XElement("access", u.Access), new XElement("company", u.Company),
            new XElement("first", u.First), new XElement("last", u.Last), new XElement("email", u.Email));

        static void Login(Ctx c)
        {
            string email = c.F("email") ?? "", pw = c.F("password") ?? "";
            if (!Users.TryGetValue(email.Trim(), out var u) || HashPassword(u.Salt, pw) != u.Hash)
            {
                Http.Xml(c, 200, new XElement("status", "fail"), new XElement("message", "Wrong e-mail or password."));
                return;
            }
            var tok = Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant();
            Sessions[tok] = u.Email;
            SaveSessions();
            c.Res.AppendHeader("Set-Cookie", $"session={tok}; Path=/");
            Http.Xml(c, 200, new XElement("status", "ok"), UserElem(u));
        }

        static void Logout(Ctx c)
        {
            var tok = c.Req.Cookies["session"]?.Value;
            bool had = tok != null && Sessions.Remove(tok);
            if (had) SaveSessions();
            c.Res.AppendHeader("Set-Cookie", "session=; Path=/; Expires=Thu, 01 Jan 1970 00:00:00 GMT");
            Http.Xml(c, 200, new XElement("status", "ok"), new XElement("loggedOut", had));
        }

        static void CurrentUser(Ctx c) => Http.Xml(c, 200, UserElem(NeedUser(c)));

        static User SessionUser(Ctx c)
        {
            var tok = c.Q("session") ?? c.Req.Cookies["session"]?.Value;
            return tok != null && Sessions.TryGetValue(tok, out var e) ? Users[e] : null;
        }

        static void AccountPage(Ctx c)
        {
            var u = SessionUser(c);
            if (u == null) { Http.Html(c, 200, "My account", "<p>Not logged in (no valid session). Log in from the program first.</p>"); return; }
            var parts = Custom.Values.Count(p => p.Owner == u.Email);
            var pubs = Published.Values.Where(p => p.Owner == u.Email).Select(p => $"<li><a href=\"/p/{p.Id}\">{H(p.Name)}</a></li>");
            Http.Html(c, 200, "My account", $"<p>{H(u.First)} {H(u.Last)} &lt;{H(u.Email)}&gt;, company: {H(u.Company == "false" ? "-" : u.Company)}, "
                + $"access level {u.Access}.</p><p>My Parts: {parts} item(s).</p><p>Published projects:</p><ul>{string.Concat(pubs)}</ul>");
        }

        static void SignupPage(Ctx c) => Http.Html(c, 200, "Sign up",
            "<p>Accounts of this stand-in server are the lines of <code>data/users.txt</code> "
            + "(email|salt|sha256(salt+password)|access|company|first|last); add a line and restart the server.</p>");

        static void ForgotPasswordPage(Ctx c)
        {
            var email = c.Q("email");
            var msg = email == null ? "" : Users.ContainsKey(email) ? $"<p>{H(email)} has an account; its password is set in data/users.txt.</p>"
                : $"<p>No account for {H(email)}.</p>";
            Http.Html(c, 200, "Forgot password", msg + "<form method=\"get\"><input name=\"email\" placeholder=\"e-mail\"/> <button>Look up</button></form>");
        }

        // ---------------------------------------------------------------- telemetry and reports

        static void Analytics(Ctx c)
        {
            // Values are not URL-encoded by the client: split raw on '&' and the first '=', last value of a key wins.
            var kv = new Dictionary<string, string>();
            foreach (var pair in c.Text.Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                int i = pair.IndexOf('=');
                if (i > 0) kv[pair.Substring(0, i)] = pair.Substring(i + 1); else kv[pair] = "";
            }
            kv.TryGetValue("analytic", out var type);
            type = string.IsNullOrEmpty(type) ? "Unknown" : Slug(type);
            var dir = Path.Combine(Store, "analytics");
            Directory.CreateDirectory(dir);
            File.AppendAllText(Path.Combine(dir, type + ".log"), DateTime.UtcNow.ToString("o") + "\t" + (c.User?.Email ?? "-") + "\t"
                + string.Join("\t", kv.Where(p => p.Key != "analytic").Select(p => p.Key + "=" + p.Value)) + "\n");
            Http.Xml(c, 200, new XElement("status", "ok"), new XElement("analytic", type));
        }

        static void Feedback(Ctx c)
        {
            string reason = c.F("reason"), xml = c.F("xml"), sha1 = c.F("sha1");
            if (reason != "Bug" && reason != "Feature" && reason != "Crash") throw new HttpError(400, "reason must be Bug, Feature or Crash.");
            if (xml != null || sha1 != null)
            {
                var sum = Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(xml ?? ""))).ToLowerInvariant();
                if (!string.Equals(sum, sha1, StringComparison.OrdinalIgnoreCase)) throw new HttpError(400, "sha1 does not match the attached design.");
            }
            var dir = Path.Combine(Store, "feedback");
            int id = NextId(dir);
            new XElement("feedback", new XAttribute("id", id), new XAttribute("reason", reason), new XAttribute("time", DateTime.UtcNow.ToString("o")),
                new XAttribute("user", c.User?.Email ?? ""), new XElement("name", c.F("name")), new XElement("title", c.F("title")),
                new XElement("description", c.F("description")), new XElement("journal", c.F("journal")),
                xml == null ? null : new XElement("design", new XAttribute("sha1", sha1), xml)).Save(Path.Combine(dir, id + ".xml"));
            Http.Xml(c, 200, new XElement("status", "ok"), new XElement("id", id));
        }

        static void CrashRecovery(Ctx c, string projectId)
        {
            // Body is the form "xml=" + the form-encoded design.
            var body = c.F("xml") ?? "";
            var dir = Path.Combine(Store, "crash", Slug(c.User?.Email ?? "anonymous"));
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, Slug(projectId) + ".cad"), body);
            Http.Xml(c, 200, new XElement("status", "ok"), new XElement("project", projectId), new XElement("bytes", Encoding.UTF8.GetByteCount(body)));
        }

        // ---------------------------------------------------------------- updates and help lists

        static (Version v, string file) NewestInstaller()
        {
            var dir = Path.Combine(Data, "updates");
            return Directory.Exists(dir) ? Directory.GetFiles(dir).Select(f => System.IO.Path.GetFileName(f))
                .Select(f => (m: Regex.Match(f, @"(\d+(\.\d+){1,3})\.[A-Za-z]+$"), f))
                .Where(x => x.m.Success).Select(x => (new Version(x.m.Groups[1].Value), x.f)).OrderBy(x => x.Item1).LastOrDefault() : default;
        }

        static void UpdatesTxt(Ctx c)
        {
            var (v, file) = NewestInstaller();
            var note = ReleaseNotes().SelectMany(k => k.items).FirstOrDefault();
            var text = v == null ? "UpdateMessage=No installer is available.\r\nVersion=0.0.0.0\r\n"
                : $"UpdateMessage=Version {v} is available.{(note == null ? "" : " " + note)}\r\nVersion={v}\r\nURL={c.Host}/updates/{Uri.EscapeDataString(file)}\r\n";
            Http.Send(c, 200, "text/plain; charset=utf-8", Encoding.UTF8.GetBytes(text));
        }

        static List<(string name, List<string> items)> ReleaseNotes()
        {
            var cats = new List<(string name, List<string> items)>();
            var path = Path.Combine(Data, "release-notes.txt");
            foreach (var line in File.Exists(path) ? File.ReadAllLines(path) : new string[0])
            {
                var t = line.Trim();
                if (t.Length == 0 || t.StartsWith("#")) continue;
                if (t.StartsWith("[") && t.EndsWith("]")) cats.Add((t.Trim('[', ']'), new List<string>()));
                else { if (cats.Count == 0) cats.Add(("", new List<string>())); cats[^1].items.Add(t); }
            }
            return cats;
        }

        static void UpdateInfoXml(Ctx c) => Http.XmlDoc(c,
            new XElement("UpdateInfoList", new XElement("Categories", ReleaseNotes().Select(k => new XElement("Category", new XAttribute("Name", k.name),
                new XElement("Items", k.items.Select(i => new XElement("Item", new XElement("Description", i)))))))));

        static List<string[]> Videos() => File.ReadAllLines(Path.Combine(Data, "help-videos.txt"))
            .Where(l => l.Trim().Length > 0 && !l.StartsWith("#")).Select(l => l.Split('|')).Where(f => f.Length >= 4).ToList();

        static void HelpVideosXml(Ctx c) => Http.XmlDoc(c,
            new XElement("HelpVideosList", new XAttribute("Name", "Help Videos"), new XAttribute("Action", "Watch"),
                new XElement("Categories", Videos().GroupBy(f => f[0]).Select(g => new XElement("Category", new XAttribute("Name", g.Key),
                    new XElement("HelpVideosItems", g.Select(f => new XElement("HelpVideosItem", new XAttribute("Name", f[1]),
                        new XAttribute("Link", $"{c.Host}/videos/{f[3]}"), new XAttribute("Duration", f[2])))))))));

        static void VideoPage(Ctx c, string slug)
        {
            var v = Videos().FirstOrDefault(f => f[3] == slug) ?? throw new HttpError(404, $"No video {slug}.");
            Http.Html(c, 200, v[1], $"<p>Help video \"{H(v[1])}\" ({H(v[2])}), category {H(v[0])}. This stand-in server holds no video files.</p>");
        }
    }

    /// <summary>HTTP plumbing: form/multipart parsing and replies.</summary>
    static class Http
    {
        public static List<KeyValuePair<string, string>> ParseForm(string s)
        {
            var list = new List<KeyValuePair<string, string>>();
            foreach (var pair in (s ?? "").Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                int i = pair.IndexOf('=');
                list.Add(new KeyValuePair<string, string>(HttpUtility.UrlDecode(i < 0 ? pair : pair.Substring(0, i)),
                    i < 0 ? "" : HttpUtility.UrlDecode(pair.Substring(i + 1))));
            }
            return list;
        }

        public static string Last(List<KeyValuePair<string, string>> list, string key) => list.LastOrDefault(p => p.Key == key).Value;
        public static IEnumerable<string> All(List<KeyValuePair<string, string>> list, string key) => list.Where(p => p.Key == key).Select(p => p.Value);

        public sealed class Part
        {
            public string Name, FileName;
            public byte[] Data;
            public string Text => Encoding.UTF8.GetString(Data);
        }

        /// <summary>multipart/form-data; file names are cut to their base name (the client sends local Windows paths),
        /// parts with Content-Encoding: gzip are inflated.</summary>
        public static List<Part> ParseMultipart(Ctx c)
        {
            var m = Regex.Match(c.Req.ContentType ?? "", "boundary=\"?([^\";]+)\"?");
            if (!m.Success) throw new HttpError(400, "Expecting multipart/form-data with a boundary.");
            byte[] body = new byte[] { 13, 10 }.Concat(c.Body).ToArray(), delim = Encoding.ASCII.GetBytes("\r\n--" + m.Groups[1].Value);
            var parts = new List<Part>();
            int pos = IndexOf(body, delim, 0);
            while (pos >= 0)
            {
                int start = pos + delim.Length;
                if (start + 1 < body.Length && body[start] == '-' && body[start + 1] == '-') break;
                int next = IndexOf(body, delim, start);
                if (next < 0) break;
                int hdrEnd = IndexOf(body, Encoding.ASCII.GetBytes("\r\n\r\n"), start);
                if (hdrEnd < 0 || hdrEnd > next) throw new HttpError(400, "Bad multipart part.");
                var headers = Encoding.UTF8.GetString(body, start, hdrEnd - start);
                var data = body.Skip(hdrEnd + 4).Take(next - hdrEnd - 4).ToArray();
                if (Regex.IsMatch(headers, @"Content-Encoding:\s*gzip", RegexOptions.IgnoreCase))
                    using (var gz = new GZipStream(new MemoryStream(data), CompressionMode.Decompress)) using (var o = new MemoryStream()) { gz.CopyTo(o); data = o.ToArray(); }
                var fn = Regex.Match(headers, "filename=\"([^\"]*)\"");
                parts.Add(new Part
                {
                    Name = Regex.Match(headers, "name=\"([^\"]*)\"").Groups[1].Value,
                    FileName = fn.Success ? fn.Groups[1].Value.Split('\\', '/').Last() : null,
                    Data = data
                });
                pos = next;
            }
            return parts;
        }

        static int IndexOf(byte[] hay, byte[] needle, int from)
        {
            for (int i = from; i <= hay.Length - needle.Length; i++)
            {
                int j = 0;
                while (j < needle.Length && hay[i + j] == needle[j]) j++;
                if (j == needle.Length) return i;
            }
            return -1;
        }

        public static void Send(Ctx c, int status, string type, byte[] data)
        {
            c.Res.StatusCode = status;
            c.Res.ContentType = type;
            c.Res.ContentLength64 = data.Length;
            if (c.Method != "HEAD") c.Res.OutputStream.Write(data, 0, data.Length);
        }

        public static void Xml(Ctx c, int status, params object[] content) =>
            Send(c, status, "text/xml; charset=utf-8", Encoding.UTF8.GetBytes(new XElement("response", content).ToString(SaveOptions.DisableFormatting)));

        public static void XmlDoc(Ctx c, XElement root) => Send(c, 200, "text/xml; charset=utf-8", Encoding.UTF8.GetBytes(root.ToString(SaveOptions.DisableFormatting)));

        public static void Html(Ctx c, int status, string title, string body) => Send(c, status, "text/html; charset=utf-8", Encoding.UTF8.GetBytes(
            $"<!DOCTYPE html><html><head><meta charset=\"utf-8\"><title>{WebUtility.HtmlEncode(title)}</title></head>"
            + $"<body style=\"font-family:sans-serif\"><h1>{WebUtility.HtmlEncode(title)}</h1>{body}</body></html>"));

        static readonly Dictionary<string, string> Types = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            [".png"] = "image/png", [".svg"] = "image/svg+xml", [".xml"] = "text/xml", [".cad"] = "text/xml", [".csv"] = "text/csv",
            [".txt"] = "text/plain", [".zip"] = "application/zip", [".pdf"] = "application/pdf", [".html"] = "text/html"
        };

        /// <summary>A file, honouring one "Range: bytes=a-b" (206 with exactly that slice) and HEAD (Content-Length only).</summary>
        public static void SendFile(Ctx c, string path)
        {
            var data = File.ReadAllBytes(path);
            Types.TryGetValue(System.IO.Path.GetExtension(path), out var type);
            type ??= "application/octet-stream";
            c.Res.AddHeader("Accept-Ranges", "bytes");
            var range = c.Req.Headers["Range"];
            if (range == null) { Send(c, 200, type, data); return; }
            var m = Regex.Match(range, @"^bytes=(\d*)-(\d*)$");
            long len = data.Length, a = -1, b = len - 1;
            if (m.Success && m.Groups[1].Value != "") { a = long.Parse(m.Groups[1].Value); if (m.Groups[2].Value != "") b = Math.Min(b, long.Parse(m.Groups[2].Value)); }
            else if (m.Success && m.Groups[2].Value != "") { a = Math.Max(0, len - long.Parse(m.Groups[2].Value)); }
            if (a < 0 || a > b || a >= len)
            {
                c.Res.AddHeader("Content-Range", $"bytes */{len}");
                Send(c, 416, "text/plain", Encoding.ASCII.GetBytes($"Range {range} is outside 0-{len - 1}."));
                return;
            }
            c.Res.AddHeader("Content-Range", $"bytes {a}-{b}/{len}");
            Send(c, 206, type, data.Skip((int)a).Take((int)(b - a + 1)).ToArray());
        }
    }
}
