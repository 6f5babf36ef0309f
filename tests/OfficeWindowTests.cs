using System; using System.IO; using System.Linq; using System.Net; using System.Net.Sockets; using System.Text; using System.Threading; using System.Windows.Forms; using Microsoft.Web.WebView2.WinForms; using Xunit;

namespace LandDeedDesktop.Tests {
public class OfficeWindowTests : Isolated {
 const string Ready = "Ready — records in this desktop profile";
 readonly HttpListener server = new HttpListener(); readonly string root; int served;
 /// Serves every path on a free loopback port as the text "<path> <request number>".
 public OfficeWindowTests() {
  var probe = new TcpListener(IPAddress.Loopback, 0); probe.Start(); root = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/"; probe.Stop(); server.Prefixes.Add(root); server.Start();
  new Thread(() => { try { while (true) { var c = server.GetContext(); var body = Encoding.UTF8.GetBytes(c.Request.Url.AbsolutePath + " " + Interlocked.Increment(ref served)); c.Response.OutputStream.Write(body, 0, body.Length); c.Response.Close(); } } catch (Exception) { } }) { IsBackground = true }.Start();
 }
 OfficeWindow Open(bool ready = true) { var w = new OfficeWindow(new Settings { AppUrl = root + "office", ControllerUrl = root + "admin", WindowTitle = "Office" }); w.Show(); if (ready) Until(() => Status(w) == Ready); return w; }
 static ToolStrip Bar(Form w) => w.Controls.OfType<ToolStrip>().Single();
 static string Status(Form w) => Bar(w).Items.OfType<ToolStripLabel>().Single().Text;
 static WebView2 Web(Form w) => w.Controls.OfType<WebView2>().Single();
 static void Press(Form w, string text) => Bar(w).Items.Cast<ToolStripItem>().Single(i => i.Text == text).PerformClick();

 [Fact] public void OpensTheOfficeUrlInTheProfileFolder() { var w = Open(); Assert.StartsWith("/office ", Web(w).Text); Assert.True(Directory.Exists(Path.Combine(Program.ProfileRoot, "WebView2"))); }
 [Fact] public void AClosedPortEndsInCouldNotLoad() { server.Close(); var w = Open(false); Until(() => Status(w) == "Could not load: CannotConnect"); }
 [Fact] public void ToolbarLoadsTheAdminPanelAndReloads() {
  var w = Open(); Press(w, "Admin Panel"); Until(() => Web(w).Text.StartsWith("/admin ")); var first = Web(w).Text;
  Press(w, "Reload"); Until(() => Web(w).Text != first); Assert.StartsWith("/admin ", Web(w).Text); Press(w, "Office"); Until(() => Web(w).Text.StartsWith("/office "));
 }
 [Fact] public void OrganisationSetupSavesRetitlesAndLoadsTheNewOffice() {
  var w = Open(); OnDialog(d => Click(d, "Cancel")); Press(w, "Organisation Setup"); Assert.Equal("Office", w.Text); Assert.False(File.Exists(Program.UserConfig));
  OnDialog(d => { Fill(d, root + "new", root + "admin", "New office"); Click(d, "Save and Open"); }); Press(w, "Organisation Setup");
  Assert.Equal("New office", w.Text); Assert.Equal(root + "new", Program.Load().AppUrl); Until(() => Web(w).Text.StartsWith("/new "));
 }
 [Fact] public void TheGuardBlocksUnsupportedUrlsButNotAbout() {
  var w = Open(); var page = Web(w).Text; Web(w).CoreWebView2.Navigate("http://office.invalid/"); Assert.Equal("Blocked unsupported URL", Status(w));
  Press(w, "Reload"); Until(() => Web(w).Text != page && Status(w) == Ready); Web(w).CoreWebView2.Navigate("about:blank"); Assert.NotEqual("Blocked unsupported URL", Status(w));
 }
 [Fact] public void ANewWindowRequestOpensAnOfficeWindowWithThePage() {
  var w = Open(); var request = Web(w).CoreWebView2.OpenWindow(root + "popup"); Until(() => request.IsCompleted);
  var child = Application.OpenForms.OfType<OfficeWindow>().Single(f => f != w); Until(() => Web(child).Text == "/popup 2"); Assert.Equal(Ready, Status(child));
 }
 [Fact] public void WithoutARuntimeTheStatusSaysSoAndAMessageShows() {
  File.WriteAllText(Program.ProfileRoot = Path.Combine(Dir, "not-a-folder"), ""); var told = false;
  OnDialog(box => { told = true; box.Close(); }); var w = Open(false); Until(() => told); Assert.Equal("Desktop runtime unavailable", Status(w));
 }
}
}
