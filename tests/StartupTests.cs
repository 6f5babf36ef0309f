using System; using System.Diagnostics; using System.IO; using System.Linq; using System.Windows.Forms; using Xunit;

namespace LandDeedDesktop.Tests {
public class StartupTests : Isolated {
 /// Runs the built program with these shipped settings and an empty per-user folder.
 int VerifyConfig(string shipped) {
  File.Copy(typeof(Settings).Assembly.Location, Path.Combine(Dir, "app.exe"), true); File.WriteAllText(Path.Combine(Dir, "desktop-settings.json"), shipped);
  var start = new ProcessStartInfo("mono", "\"" + Path.Combine(Dir, "app.exe") + "\" --verify-config") { UseShellExecute = false }; start.EnvironmentVariables["XDG_DATA_HOME"] = Path.Combine(Dir, "data");
  using (var p = Process.Start(start)) { Assert.True(p.WaitForExit(60000)); return p.ExitCode; }
 }
 [Fact] public void VerifyConfigExitsZeroOnlyWhenBothUrlsAreValid() {
  Assert.Equal(0, VerifyConfig("{\"AppUrl\":\"https://office.example/\",\"ControllerUrl\":\"http://localhost:8080/admin\"}"));
  Assert.Equal(2, VerifyConfig("{\"AppUrl\":\"https://office.example/\",\"ControllerUrl\":\"http://admin.example/\"}"));
 }
 [Theory, InlineData("https://office.example/x", true), InlineData("http://localhost:5000/", true), InlineData("http://127.0.0.1/", true),
  InlineData("http://office.example/", false), InlineData("https://user:secret@office.example/", false), InlineData("/office", false), InlineData(null, false)]
 public void ValidUrlAcceptsHttpsAndLoopbackHttpWithoutUserInfo(string url, bool valid) => Assert.Equal(valid, Settings.ValidUrl(url));

 [Fact] public void LoadPrefersTheUserFileOverTheShippedFile() {
  File.WriteAllText(Path.Combine(Dir, "desktop-settings.json"), "{\"AppUrl\":\"https://shipped.example/\"}"); Assert.Equal("https://shipped.example/", Program.Load().AppUrl);
  Program.Save(new Settings { AppUrl = "https://user.example/" }); Assert.Equal("https://user.example/", Program.Load().AppUrl);
 }
 [Fact] public void LoadGivesDefaultsForNullAndThrowsForAMalformedFile() {
  Directory.CreateDirectory(Program.ProfileRoot); File.WriteAllText(Program.UserConfig, "null\n"); Assert.Equal(new Settings().WindowTitle, Program.Load().WindowTitle);
  File.WriteAllText(Program.UserConfig, "{bad"); Assert.ThrowsAny<Exception>(() => Program.Load());
 }

 static Setup Filled(string app, string controller, string title) { var setup = new Setup(new Settings()); setup.Show(); Fill(setup, app, controller, title); return setup; }
 [Fact] public void SetupSaveTrimsTheUrlsAndRestoresTheDefaultTitle() {
  var setup = Filled(" https://office.example/ ", "http://localhost:8080/admin\t", "  "); Click(setup, "Save and Open");
  Assert.Equal(DialogResult.OK, setup.DialogResult); Assert.Equal("https://office.example/", setup.Value.AppUrl); Assert.Equal("http://localhost:8080/admin", setup.Value.ControllerUrl); Assert.Equal(new Settings().WindowTitle, setup.Value.WindowTitle);
 }
 [Fact] public void SetupRejectsAnInvalidUrlWithAMessageAndStaysOpen() {
  var setup = Filled("https://office.example/", "http://admin.example/", "Title"); var told = false;
  OnDialog(box => { told = true; box.Close(); }); Click(setup, "Save and Open"); Assert.True(told); Assert.Null(setup.Value); Assert.True(setup.Visible);
 }
}
}
