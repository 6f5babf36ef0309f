using System; using System.IO; using System.Linq; using System.Runtime.InteropServices; using System.Threading; using System.Windows.Forms; using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]
namespace LandDeedDesktop.Tests {
/// Points the install folder and the per-user folder at a new temporary folder for each test.
public abstract class Isolated : IDisposable {
 // Under Mono, Windows Forms' first X connection inside the test host now and then fails to open; one opened here first does not.
 [DllImport("libX11")] static extern IntPtr XOpenDisplay(IntPtr name);
 static Isolated() { XOpenDisplay(IntPtr.Zero); }
 protected readonly string Dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
 protected Isolated() { Directory.CreateDirectory(Program.Base = Dir); Program.UserConfig = Path.Combine(Program.ProfileRoot = Path.Combine(Dir, "profile"), "settings.json"); SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext()); }
 public void Dispose() { foreach (var f in Application.OpenForms.Cast<Form>().ToList()) f.Dispose(); Directory.Delete(Dir, true); }
 /// Pumps the windows until the condition holds or a time-out passes.
 protected static void Until(Func<bool> done) { var end = DateTime.Now.AddSeconds(20); while (!done() && DateTime.Now < end) { Application.DoEvents(); Thread.Sleep(5); } Assert.True(done()); }
 /// Acts on the next modal form (a dialog or a message box) from inside its own loop.
 protected static void OnDialog(Action<Form> act) { var t = new System.Windows.Forms.Timer { Interval = 50 }; t.Tick += (o, e) => { var f = Application.OpenForms.Cast<Form>().LastOrDefault(x => x.Modal && x.Visible); if (f != null) { t.Dispose(); act(f); } }; t.Start(); }
 protected static void Fill(Form f, string app, string controller, string title) { var boxes = f.Controls.OfType<TextBox>().ToArray(); boxes[0].Text = app; boxes[1].Text = controller; boxes[2].Text = title; }
 protected static void Click(Form f, string text) => f.Controls.OfType<Button>().Single(b => b.Text == text).PerformClick();
}
}
