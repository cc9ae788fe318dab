// Stand-in server, part 2: the parts catalogue (part-count, search, part, prices, catalogue saves) and My Parts
// (custom parts, and the generic library, which is the catalogue offered as custom items).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace MelriRexServer
{
    /// <summary>One catalogue part: its library (Footprint/SymbolSet elements + PartType) and what search and prices read.</summary>
    sealed class CatPart
    {
        public int Id, FamilyId, VendorId;
        public string Pn, Mpn, Vendor, Desc, Category, Family;
        public bool FullInfo;
        public int Stock, Moq;
        public List<(int qty, decimal price)> Breaks = new List<(int qty, decimal price)>();
        public List<KeyValuePair<string, string>> Attrs = new List<KeyValuePair<string, string>>();
        public XElement Lib;
    }

    sealed class CustomItem
    {
        public int Id;
        public string Owner, Name, Labels, Xml;
    }

    static partial class Server
    {
        const int GenericBase = 900000;
        static readonly string[] ServerProps = { "CATEGORY", "FAMILY", "FULL_INFO", "STOCK", "MOQ", "PRICE_BREAKS" };
        static List<CatPart> Catalog = new List<CatPart>();
        static readonly Dictionary<int, CustomItem> Custom = new Dictionary<int, CustomItem>();

        // ---------------------------------------------------------------- loading

        static void LoadCatalog()
        {
            var parts = new List<CatPart>();
            foreach (var file in Directory.GetFiles(Path.Combine(Data, "parts"), "*.xml").OrderBy(f => f))
                parts.AddRange(SplitLibrary(XElement.Load(file)));
            // Parts saved to the catalogue (PUT /api/part/) replace their data version.
            for (int i = 0; i < parts.Count; i++)
            {
                var over = Path.Combine(Store, "catalog", Slug(parts[i].Pn) + ".xml");
                if (File.Exists(over)) parts[i] = SplitLibrary(XElement.Load(over)).First();
            }
            for (int i = 0; i < parts.Count; i++) parts[i].Id = i + 1;
            var fams = parts.Select(p => (p.Category, p.Family)).Distinct().OrderBy(f => f.Category).ThenBy(f => f.Family).ToList();
            var vendors = parts.Select(p => p.Vendor).Distinct().OrderBy(v => v).ToList();
            foreach (var p in parts)
            {
                p.FamilyId = fams.IndexOf((p.Category, p.Family)) + 1;
                p.VendorId = vendors.IndexOf(p.Vendor) + 1;
            }
            Catalog = parts;
        }

        /// <summary>Each PartType of a library file with the footprints and symbols it names.</summary>
        static IEnumerable<CatPart> SplitLibrary(XElement root)
        {
            var objs = root.Elements().Where(e => e.Name != "PartType").ToDictionary(e => Guid.Parse((string)e.Attribute("LibGuid")));
            foreach (var pt in root.Elements("PartType"))
            {
                var refs = pt.Elements().Where(e => e.Name.LocalName is "DefaultFootprint" or "Footprint" or "DefaultSymbol" or "Symbol")
                    .Select(e => Guid.Parse((string)e.Attribute("Guid"))).Distinct();
                var lib = new XElement("Library", refs.Where(objs.ContainsKey).Select(g => new XElement(objs[g])), new XElement(pt));
                var props = pt.Elements("Prop").ToDictionary(e => (string)e.Attribute("Nm"), e => (string)e.Attribute("Val"));
                var dk = pt.Element("DigiKeyProps");
                string P(string k) => props.TryGetValue(k, out var v) ? v : "";
                yield return new CatPart
                {
                    Lib = lib, Pn = (string)dk?.Element("DigiKeyPN") ?? (string)pt.Attribute("Name"), Mpn = (string)dk?.Element("ManufacturerPN") ?? (string)pt.Attribute("Name"),
                    Vendor = (string)dk?.Element("Vendor") ?? "", Desc = (string)dk?.Element("Description") ?? "", Category = P("CATEGORY"), Family = P("FAMILY"),
                    FullInfo = P("FULL_INFO").Equals("True", StringComparison.OrdinalIgnoreCase), Stock = int.TryParse(P("STOCK"), out var s) ? s : 0,
                    Moq = int.TryParse(P("MOQ"), out var q) ? q : 1,
                    Breaks = P("PRICE_BREAKS").Split(';', StringSplitOptions.RemoveEmptyEntries).Select(b => b.Split(':'))
                        .Select(b => (int.Parse(b[0]), decimal.Parse(b[1], CultureInfo.InvariantCulture))).OrderBy(b => b.Item1).ToList(),
                    Attrs = props.Where(kv => !ServerProps.Contains(kv.Key) && !kv.Key.StartsWith("%%")).ToList()
                };
            }
        }

        /// <summary>The part's library as the client gets it: the server's own props left out.</summary>
        static IEnumerable<XElement> ClientLib(CatPart p)
        {
            var copy = new XElement(p.Lib);
            copy.Element("PartType").Elements("Prop").Where(e => ServerProps.Contains((string)e.Attribute("Nm"))).Remove();
            return copy.Elements();
        }

        static CatPart FindPart(string pnOrId) => Catalog.FirstOrDefault(p => string.Equals(p.Pn, pnOrId, StringComparison.OrdinalIgnoreCase)
            || string.Equals(p.Mpn, pnOrId, StringComparison.OrdinalIgnoreCase)) ?? Catalog.FirstOrDefault(p => p.Id.ToString() == pnOrId);

        static decimal UnitPrice(CatPart p, int qty) => p.Breaks.Where(b => b.qty <= qty).Select(b => b.price).DefaultIfEmpty(p.Breaks.Select(b => b.price).FirstOrDefault()).Last();

        // ---------------------------------------------------------------- taxonomy and search

        static void PartCount(Ctx c) => Http.Xml(c, 200,
            new XElement("vendors", Catalog.GroupBy(p => p.VendorId).OrderBy(g => g.Key).Select(g =>
                new XElement("vendor", new XElement("id", g.Key), new XElement("vendor_name", g.First().Vendor)))),
            new XElement("categories", Catalog.GroupBy(p => p.FamilyId).OrderBy(g => g.Key).Select(g =>
                new XElement("category", new XElement("id", g.Key), new XElement("cat_name", g.First().Category), new XElement("family_name", g.First().Family),
                    new XElement("dk_parts", g.Count()), new XElement("full_info_parts", g.Count(p => p.FullInfo))))));

        static int Score(CatPart p, string[] tokens)
        {
            int score = 0;
            var texts = new[] { p.Desc, p.Vendor, p.Category, p.Family }.Concat(p.Attrs.Select(a => a.Value)).ToList();
            foreach (var t in tokens)
            {
                if (t.Equals(p.Pn, StringComparison.OrdinalIgnoreCase) || t.Equals(p.Mpn, StringComparison.OrdinalIgnoreCase)) score += 3;
                else if (p.Pn.Contains(t, StringComparison.OrdinalIgnoreCase) || p.Mpn.Contains(t, StringComparison.OrdinalIgnoreCase)) score += 2;
                else if (texts.Any(x => x.Contains(t, StringComparison.OrdinalIgnoreCase))) score += 1;
                else return 0;   // every keyword must match somewhere
            }
            return score;
        }

        /// <summary>Search result props; "Package / Case" right after description (the client inserts it there).</summary>
        static XElement PropsElem(CatPart p)
        {
            var list = new List<(string, string)> { ("manufacturer_part_number", p.Mpn), ("dk_part_number", p.Pn), ("description", p.Desc) };
            list.AddRange(p.Attrs.Where(a => a.Key == "Package / Case").Concat(p.Attrs.Where(a => a.Key != "Package / Case")).Select(a => (a.Key, a.Value)));
            list.Add(("Manufacturer", p.Vendor));
            list.Add(("Quantity Available", p.Stock.ToString()));
            return new XElement("props", list.Select(kv => new XElement("prop", new XElement("key", kv.Item1), new XElement("val", kv.Item2))));
        }

        static string ValueId(string name, string value)
        {
            uint h = 2166136261;
            foreach (char ch in name + "\u0001" + value) h = (h ^ ch) * 16777619;
            return (h & 0x7fffffff).ToString();
        }

        static void Search(Ctx c)
        {
            var kw = (c.F("keywords") ?? "").Split(new[] { ' ', ',', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            bool fullInfo = c.F("fullinfo") == "1";
            string vendor = c.F("vendor"), category = c.F("category");
            // vendor is a comma list of vendor ids (every vendor checked in the filter).
            var hits = Catalog.Where(p => (!fullInfo || p.FullInfo) && (string.IsNullOrEmpty(vendor) || vendor.Split(',').Contains(p.VendorId.ToString())))
                .Select(p => (p, score: kw.Length == 0 ? 1 : Score(p, kw))).Where(x => x.score > 0).ToList();
            if (string.IsNullOrEmpty(category))
            {
                // Keyword search: matches grouped by family, best match = highest score. Without keywords only a vendor
                // filter selects (the client then searches by vendor alone).
                if (kw.Length == 0 && string.IsNullOrEmpty(vendor)) hits.Clear();
                Http.Xml(c, 200, new XElement("categories", hits.GroupBy(x => x.p.FamilyId).OrderBy(g => g.Key).Select(g =>
                {
                    var best = g.OrderByDescending(x => x.score).ThenBy(x => x.p.Id).First().p;
                    return new XElement("category", new XElement("cat_id", g.Key), new XElement("cat_name", best.Category), new XElement("family", best.Family),
                        new XElement("matches", g.Count()), new XElement("best_match", new XElement("part_number", best.Pn),
                            new XElement("full_info_available", best.FullInfo ? "True" : "False"), PropsElem(best)));
                })));
                return;
            }
            // Family search: the family's attribute values (ids are stable hashes), then its parts filtered by the chosen values
            // (any chosen value of an attribute, every attribute that has a choice).
            var fam = hits.Where(x => x.p.FamilyId.ToString() == category).Select(x => x.p).ToList();
            // The client puts a raw space between repeated properties[] entries, so values are trimmed.
            var chosen = Http.All(c.Form, "properties[]").Select(v => v.Trim()).ToHashSet();
            var attrs = fam.SelectMany(p => p.Attrs).GroupBy(a => a.Key).Select(g => (name: g.Key, values: g.Select(a => a.Value).Distinct().ToList())).ToList();
            var parts = fam.Where(p => attrs.All(a =>
            {
                var ids = a.values.Select(v => ValueId(a.name, v)).Where(chosen.Contains).ToList();
                var mine = p.Attrs.Where(x => x.Key == a.name).Select(x => ValueId(a.name, x.Value));
                return ids.Count == 0 || mine.Any(ids.Contains);
            }));
            Http.Xml(c, 200,
                new XElement("props", attrs.Select(a => new XElement("prop", new XElement("name", a.name), new XElement("values",
                    a.values.Select(v => new XElement("value", new XElement("id", ValueId(a.name, v)), new XElement("value", v))))))),
                new XElement("parts", parts.Select(p => new XElement("part", new XElement("part_number", p.Pn),
                    new XElement("full_info_available", p.FullInfo ? "True" : "False"), new XElement("part_id", p.Id), PropsElem(p)))));
        }

        static void GetPart(Ctx c)
        {
            var p = FindPart(c.Q("part") ?? "") ?? FindPart(c.Q("id") ?? "") ?? throw new HttpError(404, $"No catalogue part {c.Q("part")}.");
            Http.Xml(c, 200, ClientLib(p));
        }

        static void Prices(Ctx c)
        {
            var found = Http.All(c.Query, "parts[]").Select(FindPart).Where(p => p != null).Distinct();
            Http.Xml(c, 200, new XElement("parts", found.Select(p => new XElement("part", new XElement("part_number", p.Pn),
                new XElement("QuantityOnHand", p.Stock), new XElement("MinimumOrderQuantity", p.Moq),
                new XElement("pricebreaks", p.Breaks.Select(b => new XElement("pricebreak", new XElement("BreakQuantity", b.qty),
                    new XElement("UnitPrice", b.price.ToString("0.00####", CultureInfo.InvariantCulture)))))))));
        }

        /// <summary>PUT /api/part/ (admins): a footprint and/or symbol (XML, or the LibGuid of one already in the catalogue)
        /// becomes the default of the named parts; the changed parts are kept in store/catalog/.</summary>
        static void SaveCatalogPart(Ctx c)
        {
            var u = NeedUser(c);
            if (u.Access > 5) throw new HttpError(403, "Saving to the catalogue needs access level 5 or lower (admin).");
            var names = (c.F("name") ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries).Select(n => n.Trim()).ToList();
            var targets = names.Select(FindPart).Where(p => p != null).Distinct().ToList();
            if (targets.Count == 0) throw new HttpError(404, "None of the named parts is in the catalogue.");
            XElement Pick(string xmlField, string guidField, string elem)
            {
                var x = c.F(xmlField);
                if (!string.IsNullOrEmpty(x))
                {
                    var root = XElement.Parse(x);
                    var e = root.Name == elem ? root : root.Descendants(elem).FirstOrDefault() ?? throw new HttpError(400, $"{xmlField} holds no {elem}.");
                    // The client writes an all-zero LibGuid for an object never saved: that id is not yet assigned.
                    if (!Guid.TryParse((string)e.Attribute("LibGuid"), out var id) || id == Guid.Empty) e.SetAttributeValue("LibGuid", Guid.NewGuid());
                    return new XElement(e);
                }
                var g = c.F(guidField);
                if (string.IsNullOrEmpty(g)) return null;
                return Catalog.SelectMany(p => p.Lib.Elements(elem)).FirstOrDefault(e => string.Equals((string)e.Attribute("LibGuid"), g, StringComparison.OrdinalIgnoreCase))
                       ?? throw new HttpError(404, $"No {elem} with LibGuid {g} in the catalogue.");
            }
            var fp = Pick("footprint", "footprintguid", "Footprint");
            var sym = Pick("symbol", "symbolguid", "SymbolSet");
            foreach (var p in targets)
            {
                var pt = p.Lib.Element("PartType");
                if (fp != null)
                {
                    p.Lib.Elements("Footprint").Remove();
                    pt.Elements().Where(e => e.Name == "DefaultFootprint" || e.Name == "Footprint").Remove();
                    p.Lib.AddFirst(new XElement(fp));
                    pt.Add(new XElement("DefaultFootprint", new XAttribute("Name", (string)fp.Attribute("Name") ?? ""), new XAttribute("Guid", (string)fp.Attribute("LibGuid"))));
                }
                if (sym != null)
                {
                    p.Lib.Elements().Where(e => e.Name == "SymbolSet" || e.Name == "Symbol").Remove();
                    pt.Elements().Where(e => e.Name == "DefaultSymbol" || e.Name == "Symbol").Remove();
                    pt.AddBeforeSelf(new XElement(sym));
                    pt.Add(new XElement("DefaultSymbol", new XAttribute("Name", (string)sym.Attribute("SetName") ?? ""), new XAttribute("Guid", (string)sym.Attribute("LibGuid"))));
                }
                if (!string.IsNullOrEmpty(c.F("refdes")))
                {
                    pt.Elements("Prop").Where(e => (string)e.Attribute("Nm") == "%%SCHREFDESPREFIX").Remove();
                    pt.AddFirst(new XElement("Prop", new XAttribute("Nm", "%%SCHREFDESPREFIX"), new XAttribute("Val", c.F("refdes"))));
                }
                Directory.CreateDirectory(Path.Combine(Store, "catalog"));
                p.Lib.Save(Path.Combine(Store, "catalog", Slug(p.Pn) + ".xml"));
            }
            Http.Xml(c, 200, new XElement("status", "ok"), new XElement("updated", targets.Count),
                sym == null ? null : new XElement("symbolGuid", (string)sym.Attribute("LibGuid")),
                fp == null ? null : new XElement("footprintGuid", (string)fp.Attribute("LibGuid")),
                names.Where(n => FindPart(n) == null).Select(n => new XElement("unknown", n)));
        }

        // ---------------------------------------------------------------- My Parts

        static void LoadCustomParts()
        {
            var dir = Path.Combine(Store, "custom");
            if (!Directory.Exists(dir)) return;
            foreach (var f in Directory.GetFiles(dir, "*.xml"))
            {
                var e = XElement.Load(f);
                var it = new CustomItem { Id = (int)e.Attribute("id"), Owner = (string)e.Attribute("owner"), Name = (string)e.Attribute("name"), Labels = (string)e.Attribute("labels"), Xml = e.Value };
                Custom[it.Id] = it;
            }
        }

        static void SaveCustom(CustomItem it) =>
            new XElement("customPart", new XAttribute("id", it.Id), new XAttribute("owner", it.Owner), new XAttribute("name", it.Name),
                new XAttribute("labels", it.Labels ?? ""), it.Xml).Save(Path.Combine(Store, "custom", it.Id + ".xml"));

        static XElement ListElem(int id, string name, string labels) => new XElement("part", new XElement("id", id), new XElement("name", name),
            new XElement("partlabels", (labels ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries).Select(l => new XElement("l", l.Trim()))));

        static string CheckName(string name) => name != null && (name.StartsWith("PT_") || name.StartsWith("SS_") || name.StartsWith("FP_")) && name.Length > 3
            ? name : throw new HttpError(400, "name must start with PT_, SS_ or FP_.");

        static CustomItem OwnItem(Ctx c, string id)
        {
            var u = NeedUser(c);
            return int.TryParse(id, out var n) && Custom.TryGetValue(n, out var it) && it.Owner == u.Email ? it : throw new HttpError(404, $"No custom part {id} of yours.");
        }

        static void CustomPart(Ctx c, string id)
        {
            switch (c.Method)
            {
                case "GET" when id == null && string.Equals(c.Q("source"), "GENERIC", StringComparison.OrdinalIgnoreCase):
                    Http.Xml(c, 200, new XElement("parts", Catalog.Select(p => ListElem(GenericBase + p.Id, "PT_" + p.Mpn, p.Category + "/" + p.Family))));
                    return;
                case "GET" when id == null:
                    var u = NeedUser(c);
                    Http.Xml(c, 200, new XElement("parts", Custom.Values.Where(i => i.Owner == u.Email).OrderBy(i => i.Id).Select(i => ListElem(i.Id, i.Name, i.Labels))));
                    return;
                case "GET":
                    if (int.TryParse(id, out var gid) && gid > GenericBase && Catalog.FirstOrDefault(p => p.Id == gid - GenericBase) is CatPart cp)
                        Http.XmlDoc(c, new XElement("ElectronicDesign", ClientLib(cp)));
                    else
                        Http.Send(c, 200, "text/xml; charset=utf-8", System.Text.Encoding.UTF8.GetBytes(OwnItem(c, id).Xml));
                    return;
                case "POST" when id == null:
                    var owner = NeedUser(c).Email;
                    var xml = c.F("xml");
                    if (string.IsNullOrEmpty(xml)) throw new HttpError(400, "xml is missing.");
                    XElement.Parse(xml);
                    Directory.CreateDirectory(Path.Combine(Store, "custom"));
                    var it = new CustomItem { Id = NextId(Path.Combine(Store, "custom")), Owner = owner, Name = CheckName(c.F("name")), Labels = c.F("partlabels"), Xml = xml };
                    Custom[it.Id] = it;
                    SaveCustom(it);
                    Http.Xml(c, 200, new XElement("part", new XElement("id", it.Id)));
                    return;
                case "PUT" when id != null:
                    var item = OwnItem(c, id);
                    if (c.F("name") != null) item.Name = CheckName(c.F("name"));
                    if (c.F("partlabels") != null) item.Labels = c.F("partlabels");
                    if (!string.IsNullOrEmpty(c.F("xml"))) { XElement.Parse(c.F("xml")); item.Xml = c.F("xml"); }
                    SaveCustom(item);
                    Http.Xml(c, 200, new XElement("status", "ok"), ListElem(item.Id, item.Name, item.Labels));
                    return;
                case "DELETE" when id != null:
                    var del = OwnItem(c, id);
                    Custom.Remove(del.Id);
                    File.Delete(Path.Combine(Store, "custom", del.Id + ".xml"));
                    Http.Xml(c, 200, new XElement("status", "ok"), new XElement("deleted", del.Id));
                    return;
            }
            throw new HttpError(405, $"{c.Method} is not served on {c.Path}.");
        }

        /// <summary>Parts cart page behind the BOM's Order button: part1=pn&amp;qty1=n...</summary>
        static void OrderPartsPage(Ctx c)
        {
            var rows = new System.Text.StringBuilder();
            decimal total = 0;
            for (int i = 1; c.Q("part" + i) != null; i++)
            {
                var pn = c.Q("part" + i);
                int qty = int.TryParse(c.Q("qty" + i), out var q) ? q : 1;
                var p = FindPart(pn);
                if (p == null) { rows.Append($"<tr><td>{H(pn)}</td><td>{qty}</td><td colspan=\"3\">not in the catalogue</td></tr>"); continue; }
                int buy = Math.Max(qty, p.Moq);
                var unit = UnitPrice(p, buy);
                total += unit * buy;
                rows.Append($"<tr><td>{H(p.Pn)} ({H(p.Mpn)})</td><td>{buy}</td><td>{unit.ToString("0.00##", CultureInfo.InvariantCulture)}</td>"
                    + $"<td>{(unit * buy).ToString("0.00", CultureInfo.InvariantCulture)}</td><td>{(p.Stock >= buy ? "in stock" : $"only {p.Stock} in stock")}</td></tr>");
            }
            Http.Html(c, 200, "Parts cart", "<table border=\"1\" cellpadding=\"4\"><tr><th>Part</th><th>Qty</th><th>Unit</th><th>Line</th><th>Stock</th></tr>"
                + rows + $"</table><p>Total: {total.ToString("0.00", CultureInfo.InvariantCulture)}</p>");
        }
    }
}
