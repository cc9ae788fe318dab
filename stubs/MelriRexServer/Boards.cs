// Stand-in server, part 3: board houses (rules decks, logos, quotes, orders) and published projects.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml.Linq;

namespace MelriRexServer
{
    sealed class PublishedProject
    {
        public int Id;
        public string Owner, Name;
        public List<string> Tags = new List<string>(), Files = new List<string>();
    }

    static partial class Server
    {
        static readonly Dictionary<string, XElement> Decks = new Dictionary<string, XElement>();
        static readonly Dictionary<int, PublishedProject> Published = new Dictionary<int, PublishedProject>();
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        // ---------------------------------------------------------------- rules decks

        static void LoadDecks()
        {
            foreach (var f in Directory.GetFiles(Path.Combine(Data, "decks"), "*.xml").OrderBy(f => f))
            {
                var d = XElement.Load(f);
                Decks[(string)d.Element("id")] = d;
            }
        }

        static string Abs(Ctx c, string url) => url.StartsWith("/") ? c.Host + url : url;

        /// <summary>GET /api/rules-decks: one list-item per deck, without the server's pricing data.</summary>
        static void RulesDecks(Ctx c) => Http.Xml(c, 200, Decks.Values.Select(d =>
        {
            var x = new XElement(d);
            x.Elements("Pricing").Remove();
            x.Descendants("PriceFactor").Remove();
            x.Element("ServiceUrl").Value = Abs(c, (string)x.Element("ServiceUrl"));
            x.Element("Logo").Value = Abs(c, (string)x.Element("Logo"));
            return x;
        }));

        static double Rule(XElement deck, string name) => double.Parse((string)deck.Element("Rules").Element(name), Inv);
        static double Pricing(XElement deck, string name) => double.Parse((string)deck.Element("Pricing").Element(name), Inv);

        static double Num(XElement p, string name) => double.TryParse((string)p?.Element(name), NumberStyles.Float, Inv, out var v) ? v : 0;

        static XElement Choice(XElement option, string value) => option.Element("Choice")?.Elements().FirstOrDefault(x => (string)x.Element("Value") == value);

        static double Factor(XElement e) => double.TryParse((string)e?.Element("PriceFactor"), NumberStyles.Float, Inv, out var f) ? f : 1;

        /// <summary>Checks the detailed parameters against the deck and prices them. Tiers: (minimum quantity, turn time days, unit price).</summary>
        static (List<string> errors, List<(int min, List<(int days, decimal price)> prices)> tiers) Price(XElement deck, XElement p)
        {
            var errors = new List<string>();
            int layers = Math.Max(1, (int)Num(p, "LayerCount"));
            double w = Num(p, "BoardWidth"), h = Num(p, "BoardHeight"), a = Math.Max(w, h), b = Math.Min(w, h), area = w * h;
            if (layers > Rule(deck, "MaxLayers")) errors.Add($"{layers} layers: this service makes at most {Rule(deck, "MaxLayers")}.");
            if (area <= 0) errors.Add("The board has no size (draw a board outline).");
            else if (a < Rule(deck, "MinBdSizeDimA") || b < Rule(deck, "MinBdSizeDimB"))
                errors.Add($"Board {w:0.###} x {h:0.###} in is smaller than {Rule(deck, "MinBdSizeDimA")} x {Rule(deck, "MinBdSizeDimB")} in.");
            else if (a > Rule(deck, "MaxBdSizeDimA") || b > Rule(deck, "MaxBdSizeDimB"))
                errors.Add($"Board {w:0.###} x {h:0.###} in is larger than {Rule(deck, "MaxBdSizeDimA")} x {Rule(deck, "MaxBdSizeDimB")} in.");
            var drill = Num(p, "SmallestDrill");
            if (drill > 0 && drill < Rule(deck, "MinDrillDiam")) errors.Add($"Smallest drill {drill:0.####} in is below {Rule(deck, "MinDrillDiam")} in.");
            foreach (var n in new[] { "SmallestWidthOuter", "SmallestWidthInner" })
                if (Num(p, n) > 0 && Num(p, n) < Rule(deck, "MinTrace")) errors.Add($"{n} {Num(p, n):0.####} in is below {Rule(deck, "MinTrace")} in.");
            foreach (var n in new[] { "SmallestSpaceOuter", "SmallestSpaceInner" })
                if (Num(p, n) > 0 && Num(p, n) < Rule(deck, "MinSpace")) errors.Add($"{n} {Num(p, n):0.####} in is below {Rule(deck, "MinSpace")} in.");
            if (area > 0 && Num(p, "BoardHoles") / area > Rule(deck, "MaxDrillsSqIn"))
                errors.Add($"{Num(p, "BoardHoles") / area:0.#} holes per square inch exceeds {Rule(deck, "MaxDrillsSqIn")}.");
            double factor = 1;
            foreach (var opt in deck.Element("Options").Elements())
            {
                var v = (string)p?.Element(opt.Name);
                if (v == null || opt.Name == "TurnTime") continue;
                switch (((string)opt.Element("OptionType")).ToLowerInvariant())
                {
                    case "choice":
                        var ch = Choice(opt, v);
                        if (ch == null) { errors.Add($"{opt.Element("Label")?.Value ?? opt.Name.LocalName}: '{v}' is not offered."); break; }
                        var lay = ((string)ch.Element("Layers"))?.Split('-');
                        if (lay?.Length == 2 && (layers < int.Parse(lay[0]) || layers > int.Parse(lay[1])))
                            errors.Add($"{ch.Element("Label").Value} is offered for {lay[0]}-{lay[1]} layers only.");
                        factor *= Factor(ch);
                        break;
                    case "int":
                    case "scalar":
                        if (!double.TryParse(v, NumberStyles.Float, Inv, out var x) || (opt.Element("Min") != null && x < (double)opt.Element("Min"))
                            || (opt.Element("Max") != null && x > (double)opt.Element("Max")))
                            errors.Add($"{opt.Element("Label")?.Value}: '{v}' is outside {opt.Element("Min")?.Value}-{opt.Element("Max")?.Value}.");
                        break;
                    case "bool":
                        if (bool.TryParse(v, out var on) && on) factor *= Factor(opt);
                        break;
                }
            }
            var tiers = new List<(int, List<(int, decimal)>)>();
            if (errors.Count > 0) return (errors, tiers);
            double perBoard = area * Pricing(deck, "PerSqIn") * (1 + Math.Max(0, layers - 2) * Pricing(deck, "PerExtraLayer"));
            var turn = deck.Element("Options").Element("TurnTime").Element("Choice").Elements().ToList();
            foreach (var t in ((string)deck.Element("Pricing").Element("Tiers")).Split(';').Select(s => s.Split(':')))
            {
                int min = int.Parse(t[0]);
                double discount = double.Parse(t[1], Inv), setup = Pricing(deck, "SetupFee") / min;
                tiers.Add((min, turn.Select(x => (int.Parse((string)x.Element("Value")),
                    Math.Round((decimal)((setup + perBoard) * factor * Factor(x) * (1 - discount)), 2))).ToList()));
            }
            return (errors, tiers);
        }

        static XElement Deck(string service) => service != null && Decks.TryGetValue(service, out var d) ? d : null;

        static void Quote(Ctx c)
        {
            XElement root;
            try { root = XElement.Parse(c.Text); } catch (Exception e) { throw new HttpError(400, "The quote request is not XML: " + e.Message); }
            var q = root.Element("quote") ?? root;
            var deck = Deck((string)q.Element("service"));
            var p = q.Element("detailed_parameters")?.Element("root");
            var (errors, tiers) = deck == null ? (new List<string> { $"Unknown service '{(string)q.Element("service")}'." }, null) : Price(deck, p);
            Http.Xml(c, 200, new XElement("quote", new XElement("errors", errors.Select(e => new XElement("e", e))),
                tiers == null || tiers.Count == 0 ? null : new XElement("price_matrix", tiers.Select(t => new XElement("quantity_tier",
                    new XElement("minimum", t.min), new XElement("price_tiers", t.prices.Select(x => new XElement("price_tier",
                        new XElement("turn_time", x.days), new XElement("unit_price", x.price.ToString("0.00", Inv))))))))));
        }

        /// <summary>POST /api/v1/order/: checks the manufacturing zip (Gerbers and a drill file), the parameters and the service.</summary>
        static void Order(Ctx c)
        {
            var parts = Http.ParseMultipart(c);
            var deck = Deck(parts.LastOrDefault(x => x.Name == "service")?.Text) ?? throw new HttpError(400, "Unknown or missing service.");
            XElement prm;
            try { prm = XElement.Parse(parts.Last(x => x.Name == "detailed_parameters").Text); }
            catch (Exception) { throw new HttpError(400, "detailed_parameters is missing or not XML."); }
            var zipPart = parts.LastOrDefault(x => x.Name == "project_file") ?? throw new HttpError(400, "project_file (the manufacturing zip) is missing.");
            var entries = new List<string>();
            bool gerber = false, drill = false;
            try
            {
                using var zip = new ZipArchive(new MemoryStream(zipPart.Data));
                foreach (var e in zip.Entries.Where(e => e.Length > 0))
                {
                    entries.Add(e.FullName);
                    using var r = new StreamReader(e.Open());
                    var head = ReadHead(r);
                    gerber |= head.Contains("%FS");
                    drill |= head.TrimStart().StartsWith("M48");
                }
            }
            catch (InvalidDataException) { throw new HttpError(400, "project_file is not a zip file."); }
            if (!gerber || !drill) throw new HttpError(400, $"The zip needs Gerber files and an Excellon drill file (found: {string.Join(", ", entries)}).");
            var (errors, _) = Price(deck, prm);
            if (errors.Count > 0) throw new HttpError(400, string.Join(" ", errors));
            var dir = Path.Combine(Store, "orders");
            int n = NextId(dir);
            Directory.CreateDirectory(Path.Combine(dir, n.ToString()));
            File.WriteAllBytes(Path.Combine(dir, n.ToString(), "project.zip"), zipPart.Data);
            new XElement("order", new XAttribute("service", (string)deck.Element("id")), new XAttribute("user", c.User?.Email ?? ""),
                new XAttribute("time", DateTime.UtcNow.ToString("o")), prm, new XElement("files", entries.Select(e => new XElement("f", e))))
                .Save(Path.Combine(dir, n.ToString(), "order.xml"));
            Http.Xml(c, 200, new XElement("status", "ok"), new XElement("url", $"{c.Host}/orders/{n}"));
        }

        static string ReadHead(StreamReader r)
        {
            var buf = new char[4096];
            return new string(buf, 0, r.ReadBlock(buf, 0, buf.Length));
        }

        static void OrderPage(Ctx c, string id)
        {
            var path = Path.Combine(Store, "orders", Slug(id), "order.xml");
            if (!File.Exists(path)) throw new HttpError(404, $"No order {id}.");
            var o = XElement.Load(path);
            var deck = Deck((string)o.Attribute("service"));
            var prm = o.Element("root");
            var (_, tiers) = Price(deck, prm);
            int qty = (int)Num(prm, "BoardQty"), days = (int)Num(prm, "TurnTime");
            var tier = tiers.Where(t => t.min <= Math.Max(qty, 1)).DefaultIfEmpty(tiers.First()).Last();
            var unit = tier.prices.Where(x => x.days == days).Select(x => x.price).DefaultIfEmpty(tier.prices.Last().price).First();
            Http.Html(c, 200, $"Order {id}", $"<p>{H(deck.Element("Manufacturer").Value)}: {H(deck.Element("ServiceName").Value)}, placed {H(o.Attribute("time").Value)}.</p>"
                + $"<p>{Math.Max(qty, tier.min)} boards at {unit.ToString("0.00", Inv)} each = {(unit * Math.Max(qty, tier.min)).ToString("0.00", Inv)}.</p>"
                + "<table border=\"1\" cellpadding=\"3\">" + string.Concat(prm.Elements().Select(e => $"<tr><td>{H(e.Name)}</td><td>{H(e.Value)}</td></tr>")) + "</table>"
                + "<p>Files:</p><ul>" + string.Concat(o.Element("files").Elements().Select(f => $"<li>{H(f.Value)}</li>")) + "</ul>");
        }

        static void ServicePage(Ctx c, string id)
        {
            var d = Deck(id) ?? throw new HttpError(404, $"No service {id}.");
            Http.Html(c, 200, $"{d.Element("Manufacturer").Value}: {d.Element("ServiceName").Value}", $"<img src=\"/logos/{H(id)}.png\"/><p>{H(d.Element("About").Value)}</p>"
                + $"<p>{H(d.Element("ProcessDescription").Value)}</p><table border=\"1\" cellpadding=\"3\">"
                + string.Concat(d.Element("Rules").Elements().Select(r => $"<tr><td>{H(r.Name)}</td><td>{H(r.Value)}</td></tr>")) + "</table><p>Options: "
                + H(string.Join(", ", d.Element("Options").Elements().Select(o => o.Element("Label")?.Value ?? o.Name.LocalName))) + "</p>");
        }

        // ---------------------------------------------------------------- published projects

        static string ProjDir(int id) => Path.Combine(Store, "publish", id.ToString());

        static void LoadPublished()
        {
            var dir = Path.Combine(Store, "publish");
            if (!Directory.Exists(dir)) return;
            foreach (var d in Directory.GetDirectories(dir).Where(d => File.Exists(Path.Combine(d, "project.xml"))))
            {
                var e = XElement.Load(Path.Combine(d, "project.xml"));
                var p = new PublishedProject { Id = (int)e.Attribute("id"), Owner = (string)e.Attribute("owner"), Name = (string)e.Attribute("name") };
                p.Tags.AddRange(e.Elements("t").Select(t => t.Value));
                p.Files.AddRange(e.Elements("f").Select(t => t.Value));
                Published[p.Id] = p;
            }
        }

        static XElement ProjectElem(Ctx c, PublishedProject p) => new XElement("project", new XElement("id", p.Id), new XElement("name", p.Name),
            new XElement("url", $"{c.Host}/p/{p.Id}"),
            new XElement("embed", WebUtility.HtmlEncode(Embed(c, p))),
            new XElement("files", p.Files.Select(f => new XElement("f", f))), new XElement("tags", p.Tags.Select(t => new XElement("t", t))));

        static string Embed(Ctx c, PublishedProject p) => $"<iframe src=\"{c.Host}/p/{p.Id}?embed=1\" width=\"800\" height=\"600\" frameborder=\"0\"></iframe>";

        static void Publish(Ctx c, string id)
        {
            var u = NeedUser(c);
            if (c.Method == "GET" && id == null)
            {
                Http.Xml(c, 200, new XElement("projects", Published.Values.Where(p => p.Owner == u.Email).OrderBy(p => p.Id).Select(p => ProjectElem(c, p))));
                return;
            }
            if (c.Method == "DELETE" && id != null)
            {
                var gone = OwnProject(u, id);
                Published.Remove(gone.Id);
                Directory.Delete(ProjDir(gone.Id), true);
                Http.Xml(c, 200, new XElement("status", "ok"), new XElement("deleted", gone.Id));
                return;
            }
            if ((c.Method != "POST" && c.Method != "PUT") || id != null) throw new HttpError(405, $"{c.Method} is not served on {c.Path}.");
            var parts = Http.ParseMultipart(c);
            string Field(string k) => parts.LastOrDefault(x => x.Name == k && x.FileName == null)?.Text;
            PublishedProject proj;
            if (c.Method == "PUT") proj = OwnProject(u, Field("id") ?? throw new HttpError(400, "id is missing."));
            else
            {
                Directory.CreateDirectory(Path.Combine(Store, "publish"));
                proj = new PublishedProject { Id = NextId(Path.Combine(Store, "publish")), Owner = u.Email };
            }
            var name = Field("name");
            if (c.Method == "POST" && string.IsNullOrWhiteSpace(name)) throw new HttpError(400, "name is missing.");
            if (!string.IsNullOrWhiteSpace(name)) proj.Name = name.Trim();
            if (Field("tags") is string tags) proj.Tags = tags.Split(',').Select(t => t.Trim()).Where(t => t.Length > 0).Distinct().ToList();
            var files = parts.Where(x => x.FileName != null).ToList();
            Directory.CreateDirectory(ProjDir(proj.Id));
            if (files.Count > 0)
            {
                // A republish with files replaces the whole file set.
                foreach (var f in proj.Files) File.Delete(Path.Combine(ProjDir(proj.Id), f));
                proj.Files.Clear();
                foreach (var f in files)
                {
                    var fn = Slug(f.FileName);
                    File.WriteAllBytes(Path.Combine(ProjDir(proj.Id), fn), f.Data);
                    if (!proj.Files.Contains(fn)) proj.Files.Add(fn);
                }
            }
            Published[proj.Id] = proj;
            new XElement("project", new XAttribute("id", proj.Id), new XAttribute("owner", proj.Owner), new XAttribute("name", proj.Name),
                proj.Tags.Select(t => new XElement("t", t)), proj.Files.Select(f => new XElement("f", f))).Save(Path.Combine(ProjDir(proj.Id), "project.xml"));
            Http.Xml(c, 200, new XElement("status", "ok"), ProjectElem(c, proj));
        }

        static PublishedProject OwnProject(User u, string id) =>
            int.TryParse(id, out var n) && Published.TryGetValue(n, out var p) && p.Owner == u.Email ? p : throw new HttpError(404, $"No published project {id} of yours.");

        /// <summary>/p/{id}: the viewer page (SVGs shown, other files linked); /p/{id}/{file}: one file.</summary>
        static void ProjectPage(Ctx c, string id, string file)
        {
            var p = int.TryParse(id, out var n) && Published.TryGetValue(n, out var x) ? x : throw new HttpError(404, $"No published project {id}.");
            if (file != null)
            {
                if (!p.Files.Contains(file)) throw new HttpError(404, $"No file {file} in project {id}.");
                Http.SendFile(c, Path.Combine(ProjDir(p.Id), file));
                return;
            }
            var sb = new StringBuilder();
            if (p.Tags.Count > 0) sb.Append("<p>Tags: " + H(string.Join(", ", p.Tags)) + "</p>");
            foreach (var f in p.Files)
                sb.Append(f.EndsWith(".svg", StringComparison.OrdinalIgnoreCase)
                    ? $"<h3>{H(f)}</h3><img style=\"max-width:100%\" src=\"/p/{p.Id}/{Uri.EscapeDataString(f)}\"/>"
                    : $"<p><a href=\"/p/{p.Id}/{Uri.EscapeDataString(f)}\">{H(f)}</a></p>");
            if (c.Q("embed") == null)
                sb.Append($"<p>Embed: <code>{H(Embed(c, p))}</code></p>");
            Http.Html(c, 200, p.Name, sb.ToString());
        }
    }
}
