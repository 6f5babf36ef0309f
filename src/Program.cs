/*
 * Runs a Windows Forms shell that shows two configured web addresses in an embedded WebView2
 * browser. Main loads settings from a per-user JSON file or from one beside the program. When
 * either URL fails ValidUrl, Main asks for them through the Setup dialog and saves the answer
 * before opening OfficeWindow. The window creates its browser data under a profile folder tied to
 * the install directory, opens the office URL and cancels navigations that ValidUrl rejects.
 * Pop-up requests become child windows that share the parent's browser environment and settings.
 */
using System; using System.ComponentModel; using System.Drawing; using System.IO; using System.Security.Cryptography; using System.Text; using System.Web.Script.Serialization; using System.Windows.Forms; using Microsoft.Web.WebView2.Core; using Microsoft.Web.WebView2.WinForms;

namespace LandDeedDesktop {
public sealed class Settings { public string AppUrl { get; set; } public string ControllerUrl { get; set; } public string WindowTitle { get; set; }
 public Settings(){AppUrl="";ControllerUrl="";WindowTitle="Land & Deed Management — Desktop";}
 public static bool ValidUrl(string value){Uri u;return Uri.TryCreate(value,UriKind.Absolute,out u)&&string.IsNullOrEmpty(u.UserInfo)&&(u.Scheme=="https"||(u.Scheme=="http"&&u.IsLoopback));}
}
internal static class Program{
 /// <summary>
 /// Static initializers run in textual order, so Base exists before FolderId hashes it, and
 /// ProfileRoot exists before UserConfig is built. Each install directory gets its own settings and
 /// browser data.
 /// </summary>
 internal static string Base=AppDomain.CurrentDomain.BaseDirectory; internal static string ProfileRoot=Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),"LandDeedDesktop",FolderId(Base)); internal static string UserConfig=Path.Combine(ProfileRoot,"settings.json");
 /// <summary>
 /// The path is lowercased so paths that differ only by case share a folder; the name is the first
 /// 16 hex characters of the SHA-256 digest.
 /// </summary>
 static string FolderId(string s){using(var h=SHA256.Create())return BitConverter.ToString(h.ComputeHash(Encoding.UTF8.GetBytes(s.ToLowerInvariant()))).Replace("-","").Substring(0,16);}
 /// <summary>
 /// The per-user file wins over the desktop-settings.json shipped beside the program; a file
 /// holding only null yields defaults (Mono's JavaScriptSerializer rejects a bare null), and parse errors reach Main.
 /// </summary>
 internal static Settings Load(){var file=File.Exists(UserConfig)?UserConfig:Path.Combine(Base,"desktop-settings.json");if(!File.Exists(file))return new Settings();var text=File.ReadAllText(file);return text.Trim()=="null"?new Settings():new JavaScriptSerializer().Deserialize<Settings>(text)??new Settings();}
 /// <summary>
 /// Creates the profile folder if needed and overwrites any earlier per-user file, which Load then
 /// prefers over the shipped one.
 /// </summary>
 internal static void Save(Settings s){Directory.CreateDirectory(ProfileRoot);File.WriteAllText(UserConfig,new JavaScriptSerializer().Serialize(s));}
 /// <summary>
 /// Any error while loading shows a warning and falls back to defaults, whose empty URLs then force
 /// the Setup dialog.
 /// </summary>
 [STAThread] static void Main(string[] args){Application.EnableVisualStyles();Application.SetCompatibleTextRenderingDefault(false);Settings config;try{config=Load();}catch(Exception){MessageBox.Show("The desktop settings file is invalid. Enter your organisation's URLs again.","Land & Deed Management");config=new Settings();}
 // Exits with 0 when both URLs are valid and 2 otherwise, without opening any window.
 if(args.Length==1&&args[0]=="--verify-config"){Environment.Exit(Settings.ValidUrl(config.AppUrl)&&Settings.ValidUrl(config.ControllerUrl)?0:2);return;}
 // Cancelling setup ends the program without writing anything.
 if(!Settings.ValidUrl(config.AppUrl)||!Settings.ValidUrl(config.ControllerUrl)){using(var setup=new Setup(config)){if(setup.ShowDialog()!=DialogResult.OK)return;config=setup.Value;Save(config);}}Application.Run(new OfficeWindow(config));}
}
internal sealed class Setup:Form{
 /// <summary>
 /// Value stays null until Save and Open passes validation, so read it only after a DialogResult of
 /// OK.
 /// </summary>
 internal Settings Value; TextBox app=new TextBox(),controller=new TextBox(),title=new TextBox();
 internal Setup(Settings s){Text="Land & Deed Management — Organisation Setup";ClientSize=new Size(570,285);FormBorderStyle=FormBorderStyle.FixedDialog;MaximizeBox=MinimizeBox=false;StartPosition=FormStartPosition.CenterScreen;
  Controls.Add(new Label{Text="Enter the URLs of YOUR hosted office and access-control panel.",AutoSize=true,Location=new Point(20,18)});
  AddField("Office HTTPS URL",app,55,s.AppUrl);AddField("Admin Panel HTTPS URL",controller,110,s.ControllerUrl);AddField("Window title",title,165,s.WindowTitle);
  var save=new Button{Text="Save and Open",Location=new Point(330,235),Size=new Size(130,30)};var cancel=new Button{Text="Cancel",Location=new Point(470,235),Size=new Size(80,30),DialogResult=DialogResult.Cancel};
  // Both URLs are trimmed before they are checked and stored; a blank title falls back to the
  // default one.
  save.Click+=(o,e)=>{if(!Settings.ValidUrl(app.Text.Trim())||!Settings.ValidUrl(controller.Text.Trim())){MessageBox.Show("Use valid HTTPS URLs. HTTP is allowed only for localhost development. Do not include passwords in URLs.");return;}Value=new Settings{AppUrl=app.Text.Trim(),ControllerUrl=controller.Text.Trim(),WindowTitle=string.IsNullOrWhiteSpace(title.Text)?"Land & Deed Management — Desktop":title.Text.Trim()};DialogResult=DialogResult.OK;Close();};
  Controls.Add(save);Controls.Add(cancel);AcceptButton=save;CancelButton=cancel;}
 /// <summary>
 /// The label sits at y and its text box 20 pixels below it; a null value shows as an empty box.
 /// </summary>
 void AddField(string label,TextBox input,int y,string value){Controls.Add(new Label{Text=label,Location=new Point(20,y),AutoSize=true});input.SetBounds(20,y+20,530,25);input.Text=value??"";Controls.Add(input);}
}
internal sealed class OfficeWindow:Form{
 /// <summary>
 /// env is shared with pop-up windows; popup stops Shown from running Start, because New attaches
 /// the child's browser itself.
 /// </summary>
 Settings config;WebView2 web=new WebView2();ToolStrip bar=new ToolStrip();ToolStripLabel status=new ToolStripLabel("Starting…");CoreWebView2Environment env;bool popup;
 internal OfficeWindow(Settings s):this(s,null,false){}OfficeWindow(Settings s,CoreWebView2Environment environment,bool isPopup){config=s;env=environment;popup=isPopup;Text=s.WindowTitle;Width=1280;Height=850;MinimumSize=new Size(850,600);StartPosition=FormStartPosition.CenterScreen;
 // Organisation Setup saves the new settings, renames the window and reloads the office URL.
 // Navigate does nothing until the browser core exists.
 string icon=Path.Combine(Program.Base,"land-deed.ico");if(File.Exists(icon))Icon=new Icon(icon);AddButton("Office",()=>Navigate(config.AppUrl));AddButton("Admin Panel",()=>Navigate(config.ControllerUrl));AddButton("Reload",()=>{if(web.CoreWebView2!=null)web.CoreWebView2.Reload();});AddButton("Organisation Setup",()=>{using(var setup=new Setup(config))if(setup.ShowDialog(this)==DialogResult.OK){config=setup.Value;Program.Save(config);Text=config.WindowTitle;Navigate(config.AppUrl);}});bar.Items.Add(new ToolStripSeparator());bar.Items.Add(status);bar.Dock=DockStyle.Top;web.Dock=DockStyle.Fill;Controls.Add(web);Controls.Add(bar);Shown+=async(o,e)=>{if(!popup)await Start();};FormClosed+=(o,e)=>web.Dispose();}
 void AddButton(string text,Action action){var b=new ToolStripButton(text);b.Click+=(o,e)=>action();bar.Items.Add(b);}
 /// <summary>
 /// The environment is created only when none was passed in, with its user data under ProfileRoot.
 /// The handlers are attached after EnsureCoreWebView2Async, when CoreWebView2 is no longer null.
 /// </summary>
 async System.Threading.Tasks.Task Initialize(){if(env==null)env=await CoreWebView2Environment.CreateAsync(null,Path.Combine(Program.ProfileRoot,"WebView2"),null);await web.EnsureCoreWebView2Async(env);web.CoreWebView2.Settings.AreHostObjectsAllowed=false;web.CoreWebView2.NavigationStarting+=Guard;web.CoreWebView2.NavigationCompleted+=Done;web.CoreWebView2.NewWindowRequested+=New;}
 /// <summary>
 /// Invalid URLs are ignored silently rather than reported.
 /// </summary>
 async System.Threading.Tasks.Task Start(){try{await Initialize();Navigate(config.AppUrl);}catch(Exception ex){status.Text="Desktop runtime unavailable";MessageBox.Show(this,"Microsoft Edge WebView2 Evergreen Runtime is required. Install it from Microsoft's official WebView2 website.\n\n"+ex.Message,"Land & Deed Management Desktop");}}void Navigate(string url){if(web.CoreWebView2!=null&&Settings.ValidUrl(url))web.CoreWebView2.Navigate(url);}
 void Guard(object o,CoreWebView2NavigationStartingEventArgs e){Uri u;if(Uri.TryCreate(e.Uri,UriKind.Absolute,out u)&&u.Scheme!="about"&&u.Scheme!="blob"&&!Settings.ValidUrl(e.Uri)){e.Cancel=true;status.Text="Blocked unsupported URL";}}void Done(object o,CoreWebView2NavigationCompletedEventArgs e){status.Text=e.IsSuccess?"Ready — records in this desktop profile":"Could not load: "+e.WebErrorStatus;}
 /// <summary>
 /// The deferral holds the request open while the child initializes on the same environment.
 /// Handled is set even on failure, so no default window opens.
 /// </summary>
 async void New(object o,CoreWebView2NewWindowRequestedEventArgs e){var deferral=e.GetDeferral();try{var child=new OfficeWindow(config,env,true);child.Show(this);await child.Initialize();e.NewWindow=child.web.CoreWebView2;e.Handled=true;}catch(Exception ex){e.Handled=true;MessageBox.Show(this,ex.Message,"Unable to open window");}finally{deferral.Complete();}}
}
}
