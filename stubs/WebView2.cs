// Stand-in for the Microsoft Edge WebView2 runtime and its WinForms control, which run only on Windows; compiled
// in place of the Microsoft.Web.WebView2 package elsewhere. It renders nothing: it downloads each page over http(s)
// and shows its text. Only the members that Program.cs calls, with the package's names, and OpenWindow for window.open.
using System; using System.IO; using System.Net; using System.Text; using System.Threading.Tasks; using System.Windows.Forms; using Microsoft.Web.WebView2.Core;

namespace Microsoft.Web.WebView2.Core {
public enum CoreWebView2WebErrorStatus { Unknown, CannotConnect, HostNameNotResolved }
public class CoreWebView2EnvironmentOptions { }
public class CoreWebView2Environment {
 // Creates the user data folder (the profile); throws when it cannot be created.
 public static Task<CoreWebView2Environment> CreateAsync(string browserExecutableFolder=null,string userDataFolder=null,CoreWebView2EnvironmentOptions options=null){Directory.CreateDirectory(userDataFolder);return Task.FromResult(new CoreWebView2Environment());}
}
public class CoreWebView2Settings { public bool AreHostObjectsAllowed { get; set; } = true; }
public class CoreWebView2Deferral { internal TaskCompletionSource<bool> Done=new TaskCompletionSource<bool>(); public void Complete(){Done.TrySetResult(true);} }
public class CoreWebView2NavigationStartingEventArgs : EventArgs { public string Uri { get; internal set; } public bool Cancel { get; set; } }
public class CoreWebView2NavigationCompletedEventArgs : EventArgs { public bool IsSuccess { get; internal set; } public CoreWebView2WebErrorStatus WebErrorStatus { get; internal set; } }
public class CoreWebView2NewWindowRequestedEventArgs : EventArgs { internal CoreWebView2Deferral Deferral; public string Uri { get; internal set; } public CoreWebView2 NewWindow { get; set; } public bool Handled { get; set; }
 public CoreWebView2Deferral GetDeferral(){return Deferral=Deferral??new CoreWebView2Deferral();} }
public class CoreWebView2 {
 readonly TextBox view; string current;
 internal CoreWebView2(TextBox view){this.view=view;}
 public CoreWebView2Settings Settings { get; } = new CoreWebView2Settings();
 public event EventHandler<CoreWebView2NavigationStartingEventArgs> NavigationStarting;
 public event EventHandler<CoreWebView2NavigationCompletedEventArgs> NavigationCompleted;
 public event EventHandler<CoreWebView2NewWindowRequestedEventArgs> NewWindowRequested;
 public async void Navigate(string uri){
  var start=new CoreWebView2NavigationStartingEventArgs{Uri=uri};NavigationStarting?.Invoke(this,start);if(start.Cancel)return;
  current=uri;var done=new CoreWebView2NavigationCompletedEventArgs{IsSuccess=true};
  try{using(var client=new WebClient{Encoding=Encoding.UTF8})view.Text=await client.DownloadStringTaskAsync(uri);}
  catch(Exception ex){var status=(ex as WebException)?.Status;done.IsSuccess=false;done.WebErrorStatus=status==WebExceptionStatus.ConnectFailure?CoreWebView2WebErrorStatus.CannotConnect:status==WebExceptionStatus.NameResolutionFailure?CoreWebView2WebErrorStatus.HostNameNotResolved:CoreWebView2WebErrorStatus.Unknown;}
  NavigationCompleted?.Invoke(this,done);}
 public void Reload(){if(current!=null)Navigate(current);}
 // A page asks for a new window; the handler may hold the request with a deferral, and the window it hands back loads the page.
 public async Task OpenWindow(string uri){var e=new CoreWebView2NewWindowRequestedEventArgs{Uri=uri};NewWindowRequested?.Invoke(this,e);if(e.Deferral!=null)await e.Deferral.Done.Task;if(e.NewWindow!=null)e.NewWindow.Navigate(uri);}
}
}

namespace Microsoft.Web.WebView2.WinForms {
public class WebView2 : TextBox {
 public WebView2(){Multiline=true;ReadOnly=true;ScrollBars=ScrollBars.Both;}
 public CoreWebView2 CoreWebView2 { get; private set; }
 public Task EnsureCoreWebView2Async(CoreWebView2Environment environment=null){if(CoreWebView2==null)CoreWebView2=new CoreWebView2(this);return Task.FromResult(0);}
}
}
