using System;
using System.Collections.Generic;
using System.Globalization;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Web;
using System.Xml.Linq;
using CadCore;
using Framework;
using Framework.CadObject;
using Framework.CadObject.Sch;
using MelriRex.Helpers;
using MelriRex.Models.PartManagerModels;
using MelriRex.Models.UnitsAndGridPresetsModels;
using MelriRex.REST;
using Xunit;

// Jobs of the program (002_MelriRex) that run without WPF, against the stand-in server: log in (A1), My Parts
// (L8, L9), catalogue taxonomy and family filters (L6), keyword search and part download (L7), part prices and kit
// cost (L10, L11), bug report (E1) and grid presets (B17). The endpoints are the program's; their consumers in
// dialogs and panes are WPF classes, so each test takes the reply where the program's consumer would and goes on
// with the program's WPF-free code. A reply that is not 2xx, or no server, takes EndpointBase into
// handleWebException, which names LoginDlg and Application and so cannot run here: the consumer is never called and
// the test fails on its 10 s wait. So every request here is one the server answers with 200 (My Parts after a login).
[Collection("CadFramework")]
public class AppTests : IClassFixture<AppTests.StandInServer>
{
    private const string Demo = "demo@example.com";
    private const string OddUser = "a+b@example.com", OddPassword = "p&q=r+s t%";
    private readonly StandInServer _server;

    public AppTests(StandInServer server) { _server = server; }

    /// <summary>
    /// Runs stubs/MelriRexServer as a child process on a free loopback port over a copy of its data/ (so store/ starts
    /// empty and the repo stays clean) plus one account whose id and password need form encoding, and points the
    /// appSettings that BrandUtils reads at it. Stopped and removed at the end.
    /// </summary>
    public sealed class StandInServer : IDisposable
    {
        private readonly Process _process;
        public readonly string Root = Directory.CreateTempSubdirectory("melrirex-server-").FullName;

        public StandInServer()
        {
            string dll = Path.Combine(AppContext.BaseDirectory, "MelriRexServer.dll");
            string source = Assembly.LoadFrom(dll).GetCustomAttributes<AssemblyMetadataAttribute>().Single(a => a.Key == "ServerRoot").Value;
            foreach (string file in Directory.GetFiles(Path.Combine(source, "data"), "*", SearchOption.AllDirectories))
            {
                string copy = Path.Combine(Root, Path.GetRelativePath(source, file));
                Directory.CreateDirectory(Path.GetDirectoryName(copy));
                File.Copy(file, copy);
            }
            string hash = Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes("5a1t" + OddPassword))).ToLowerInvariant();
            File.AppendAllText(Path.Combine(Root, "data", "users.txt"), $"\n{OddUser}|5a1t|{hash}|10|false|Odd|User\n");

            int port;
            using (var probe = new TcpListener(System.Net.IPAddress.Loopback, 0)) { probe.Start(); port = ((System.Net.IPEndPoint)probe.LocalEndpoint).Port; }
            var start = new ProcessStartInfo(Environment.GetEnvironmentVariable("DOTNET_HOST_PATH") ?? "dotnet")
            { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
            foreach (string arg in new[] { dll, "--port", port.ToString(), "--root", Root }) start.ArgumentList.Add(arg);
            _process = Process.Start(start);
            _process.OutputDataReceived += (s, e) => { };
            _process.ErrorDataReceived += (s, e) => { };
            _process.BeginOutputReadLine();
            _process.BeginErrorReadLine();

            string url = "http://127.0.0.1:" + port;
            var config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            foreach (string key in new[] { "APIDomain", "PartSearchHost", "OrderPCBsHost", "InternetConnectionTestUrl" })
            {
                config.AppSettings.Settings.Remove(key);
                config.AppSettings.Settings.Add(key, key == "InternetConnectionTestUrl" ? url + "/ping" : url);
            }
            config.Save(ConfigurationSaveMode.Modified);
            ConfigurationManager.RefreshSection("appSettings");

            using (var http = new HttpClient())
                for (var until = DateTime.Now.AddSeconds(30); ; Thread.Sleep(100))
                {
                    try { http.GetAsync(url + "/ping").Result.EnsureSuccessStatusCode(); break; }
                    catch (Exception) when (DateTime.Now < until && !_process.HasExited) { }
                }
        }

        public void Dispose()
        {
            try { _process.Kill(); _process.WaitForExit(5000); } catch (InvalidOperationException) { }
            Directory.Delete(Root, true);
        }
    }

    /// <summary>
    /// Stands for the UI thread's context that EndpointBase captures: runs the consumer at once. Program consumers end
    /// by sending a message (CadFramework.Mapper), which cannot be dispatched here: that throw is dropped, and the
    /// tests check what the consumer did before it.
    /// </summary>
    private sealed class UiContext : SynchronizationContext
    {
        public readonly ManualResetEventSlim Done = new ManualResetEventSlim();
        public CultureInfo Culture = CultureInfo.CurrentCulture;

        public override void Send(SendOrPostCallback d, object state)
        {
            var old = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = Culture;
            try { d(state); }
            catch (Exception) { }
            finally { CultureInfo.CurrentCulture = old; Done.Set(); }
        }
    }

    // The reply is handled in the given culture, as on a user's machine.
    private static void Run(Action start, string culture = null)
    {
        var ui = new UiContext();
        if (culture != null) ui.Culture = new CultureInfo(culture);
        var old = SynchronizationContext.Current;
        SynchronizationContext.SetSynchronizationContext(ui);
        try { start(); }
        finally { SynchronizationContext.SetSynchronizationContext(old); }
        Assert.True(ui.Done.Wait(TimeSpan.FromSeconds(10)), "no reply within 10 s");
    }

    private static XElement Call(Action<SendOrPostCallback> start)
    {
        EndpointResponse reply = null;
        Run(() => start(o => reply = (EndpointResponse)o));
        Assert.Null(reply.Exception);
        return reply.Xml;
    }

    private static XElement LogIn(string id, string password) => Call(cb => new LoginEndpoint(id, password, cb, null));

    private static XElement LogInAsDemo()
    {
        XElement reply = LogIn(Demo, "demo1234");
        Assert.Equal("ok", (string)reply.Element("status"));
        // Requests that need a login would get a 401 without the session cookie (see above).
        Assert.NotNull(CadFramework.Cookies["session"]);
        return reply;
    }

    [Fact]
    public void TheProgramCarriesAStampedVersionThatTheServersInstallerIsAbove()
    {
        // -v, About, the "Config" analytics and the update check (NewVersion > Version) read this version.
        Version version = AssemblyName.GetAssemblyName(typeof(PartManagerModel).Assembly.Location).Version;
        using var http = new HttpClient();
        string offered = http.GetStringAsync(BrandUtils.APIDomain + "/updates.txt").Result.Split("\r\n").Single(l => l.StartsWith("Version="));
        Assert.NotEqual(new Version(0, 0, 0, 0), version);
        Assert.True(new Version(offered.Substring("Version=".Length)) > version);
    }

    [Fact]
    public void LoginKeepsTheSessionCookieAndSendsIdAndPasswordFormEncoded()
    {
        Assert.Equal("fail", (string)LogIn(Demo, "demo1235").Element("status"));
        Assert.Equal("ok", (string)LogIn(OddUser, OddPassword).Element("status"));

        Assert.Equal("2", (string)LogInAsDemo().Element("user").Element("access"));
        // The session goes with later requests.
        Assert.Equal(Demo, (string)Call(cb => new GetCurrentUserFromServer(cb, null)).Element("user").Element("email"));
    }

    [Fact]
    public void MyPartIsSavedListedFetchedRelabelledAndDeleted()
    {
        LogInAsDemo();
        const string name = "PT_R&D 10K+";
        string design = new XElement("ElectronicDesign", new XElement("PartType", new XAttribute("Name", name),
            new XElement("Prop", new XAttribute("Nm", "VALUE"), new XAttribute("Val", "10k & 5%")))).ToString();
        string id = (string)Call(cb => new NewCustomPartEndpoint(name, "Lib/Res,Mine", design, cb)).Element("part").Element("id");
        XElement Listed() => Call(cb => new GetCustomListFromServer(cb)).Element("parts").Elements("part").SingleOrDefault(p => (string)p.Element("id") == id);

        Assert.Equal(name, (string)Listed().Element("name"));
        Assert.Equal(new[] { "Lib/Res", "Mine" }, Listed().Element("partlabels").Elements("l").Select(l => l.Value));
        Assert.Equal(design, Call(cb => new GetCustomObjectFromServer(cb, id, null)).ToString());

        // A label rename sends no xml, and the stored part stays as it was.
        Call(cb => new SaveCustomPartEndpoint(name, "Other", null, int.Parse(id), cb, null));
        Assert.Equal(new[] { "Other" }, Listed().Element("partlabels").Elements("l").Select(l => l.Value));
        Assert.Equal(design, Call(cb => new GetCustomObjectFromServer(cb, id, null)).ToString());

        Call(cb => new DeletePartEndpoint(id, cb, null));
        Assert.Null(Listed());
    }

    [Fact]
    public void CatalogueTaxonomyLoadsFamiliesCountsAndValueNames()
    {
        Run(() => new GetPartTaxonomy(o => Taxonomy.LoadTaxonomy(((EndpointResponse)o).Xml)));

        Assert.True(Taxonomy.TaxonomyLoaded);
        Category resistors = Taxonomy.Categories.Single(c => c.CatName == "Resistors");
        Assert.Equal("RESISTANCE (OHMS)", resistors.ValuePropName);
        Family chips = resistors.Families.Single();
        Assert.Equal((2, 2), (chips.TotalCount, chips.FullInfoCount));
        Assert.Same(chips, Taxonomy.IdToFamily(chips.Id));
        Category capacitors = Taxonomy.Categories.Single(c => c.CatName == "Capacitors");
        Assert.Equal((2, 1, 1), (capacitors.AllPartTotal, capacitors.FullInfoPartTotal, capacitors.FullInfoFamilyCount));
        Assert.Contains(Taxonomy.Vendors, v => v.VendorName == "Acme Passives");

        // Any other root is no catalogue reply: it throws and leaves the loaded taxonomy alone.
        Assert.Throws<Exception>(() => Taxonomy.LoadTaxonomy(new XElement("parts")));
        Assert.Same(resistors, Taxonomy.Categories.Single(c => c.CatName == "Resistors"));
    }

    [Fact]
    public void FamilyFilterValuesSortByMagnitudeNotByText()
    {
        Run(() => new GetPartTaxonomy(o => Taxonomy.LoadTaxonomy(((EndpointResponse)o).Xml)));
        int family = Taxonomy.Categories.Single(c => c.CatName == "Resistors").Families.Single().Id;
        XElement reply = Call(cb => new PartSearchEndpoint("category=" + family + "&fullinfo=0&" + BrandUtils.PartCatalogAPIParameter(), cb, null));
        var values = reply.Element("props").Elements("prop").Single(p => (string)p.Element("name") == "Resistance (Ohms)")
            .Element("values").Elements("value").Select(v => (string)v.Element("value"));

        // As TaxonomyCtrl orders a family's filter values.
        Func<IEnumerable<string>, IEnumerable<string>> order = vs => vs.OrderBy(FilterDataConversionHelper.Convert, new FilterValueComparer());
        Assert.Equal(new[] { "1k", "10k" }, order(values));
        Assert.Equal(new[] { "-", "*", "10µ", "100", "1K", "2.2k", "4.7M", "n/a" }, order(new[] { "4.7M", "n/a", "100", "*", "2.2k", "10µ", "-", "1K" }));
    }

    [Fact]
    public void KeywordSearchHitDownloadsAsAPartTypeWithItsFootprintAndSymbol()
    {
        XElement found = Call(cb => new PartSearchEndpoint("keywords=" + HttpUtility.UrlEncode("10k 0603") + "&fullinfo=0&"
            + BrandUtils.PartCatalogAPIParameter(), cb, null));
        string pn = (string)found.Element("categories").Elements("category").Single().Element("best_match").Element("part_number");

        PartType pt = DbDesign.LoadPartType(Call(cb => new GetPartFromServer(pn, "1", cb, null)));

        Assert.Equal("AP0603-10K", pt.Name);
        Assert.Equal(pn, pt.DistributorPartName);
        Assert.Equal("10k", pt["RESISTANCE (OHMS)"]);
        Assert.Equal(new[] { "1", "2" }, pt.Footprint.ChildList.OfType<Pad>().Select(p => p.Name));
        Assert.Equal(pt.Name, pt.SymbolSet.Name);
        Assert.Equal(2, pt.SymbolSet.ChildList.OfType<SchSection>().Single().ChildList.OfType<SchPin>().Count());

        // Anything but library children rejects the reply and restores uid mapping.
        bool skip = DbBase.SkipUidMapping;
        Assert.Throws<DbGeneralException>(() => DbDesign.LoadPartType(new XElement("response", new XElement("Board"))));
        Assert.Equal(skip, DbBase.SkipUidMapping);
    }

    [Theory]
    [InlineData("en-US")]
    [InlineData("de-DE")]
    public void PricesArriveForALoadedPartTypeAndTheKitIsPricedAtItsWholeQuantity(string culture)
    {
        var pt = new PartType { Name = "AP0603-10K" };
        pt[SysPropId.SchDigikeyNum] = "LB-AP0603-10K";
        var models = new PartPriceModels();   // as PartManagerModel.PriceModels, without its cache from other runs
        // As the Dispatcher hands "PartTypeLoaded" to this listener (CadMsg's constructors name WPF's Control).
        var loaded = (CadMsg)RuntimeHelpers.GetUninitializedObject(typeof(CadMsg));
        loaded.Message = "PartTypeLoaded";
        loaded.Extra = pt;
        Run(() => models.ReceiveMessage(loaded), culture);

        PartPriceModel price = models.PriceModel("LB-AP0603-10K");
        Assert.True(price.Loaded);
        Assert.Equal((48200, 1), (price.QuantityOnHand, price.MinimumOrderQuantity));
        Assert.Equal(new[] { 0.10m, 0.10m, 0.044m, 0.044m, 0.012m, 0.004m },
            new[] { 0, 9, 10, 99, 100, 5000 }.Select(price.GetUnitPrice));

        // Three placed parts in a kit of 10: 30 of them at the 10-99 break; unplaced parts and other types do not count.
        var parts = Enumerable.Range(0, 4).Select(i => new SchPart { PartType = pt, IsPlaced = i < 3 }).ToList();
        parts.Add(new SchPart { PartType = new PartType(), IsPlaced = true });
        Assert.Equal(3 * 0.044m, models.KitPrice(parts, 10));
        Assert.Equal(0m, models.KitPrice(parts, 0));
    }

    [Fact]
    public void BugReportReachesTheServerWithItsFieldsIntact()
    {
        Dispatcher.RecordToJournal("SchAddText");
        const string title = "Wires & ports", text = "a+b = 100%\nsecond line";
        XElement reply = Call(cb => new FeedbackEndpoint(FeedbackReason.Bug, title, text, null, cb, null));

        var stored = XElement.Load(Path.Combine(_server.Root, "store", "feedback", (string)reply.Element("id") + ".xml"));
        Assert.Equal("Bug", (string)stored.Attribute("reason"));
        Assert.Equal(("No design supplied", title, text), ((string)stored.Element("name"), (string)stored.Element("title"), (string)stored.Element("description")));
        Assert.EndsWith("SchAddText", (string)stored.Element("journal"));
    }

    [Fact]
    public void GridPresetRowsLineTheUnitListsUpSideBySide()
    {
        var model = new UnitsAndGridPresetsModel { UnitsId = 2 };
        model.RevertPresets(model.InGrids, new List<string> { "0.1in", "0.05in" });
        model.RevertPresets(model.MilGrids, new List<string> { "5mil", "10mil", "25mil", "50mil" });
        model.RevertPresets(model.MmGrids, null);

        Assert.Equal(new[] { "0.1in", "0.05in", null, null }, model.Presets.Select(p => p.InValue));
        Assert.Equal(new[] { "5mil", "10mil", "25mil", "50mil" }, model.Presets.Select(p => p.MilValue));
        Assert.All(model.Presets, p => Assert.Null(p.MmValue));
        // Four presets is the most per unit.
        Assert.False(model.CanAddPreset);
        model.UnitsId = 0;
        Assert.True(model.CanAddPreset);
    }
}
