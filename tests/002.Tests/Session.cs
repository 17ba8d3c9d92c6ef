// Test support: the address look-up plug-in (002_IxviVex.dll with IxviVex.Common.dll, which holds IxviVex.Hooks.Events)
// loaded in the Act! stand-in host on a copy of the sample database. The first menu that AfterLogon makes throws (its
// parent is found by a hidden separator), so AfterLogon stops in its error box and makes nothing else: the session
// then builds what AfterLogon would (ActUI, the subscription, the Places client, Addresses4act, the timer, and, when
// the subscription is valid, the listeners and view handlers) and hands it to the plug-in, and the tests begin at the
// handlers behind the menus. A driver answers the dialogs a job opens (on the UI thread, from a Windows Forms timer).
// The Places stand-in and the licence server stand-in run on the addresses that App.config names.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Act.UI;
using IxviVex.Trial_Subsciption;
using Microsoft.Win32;
using static eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace IxviVex.Tests
{
    internal sealed class Session : IDisposable
    {
        public static readonly Stubs.PlacesServer.PlacesServer Places = StartPlaces();

        public readonly string Folder;
        public readonly ActApplication App;
        public readonly ActPlugin Plugin;
        public readonly List<string> Messages = new List<string>();
        public ActUI Ui;
        public ActClass_Subscriptions Sub;
        public Addresses4act Adr;
        public bool Valid;
        private readonly string trialBefore;
        private readonly System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 };
        private readonly List<Func<Form, bool>> handlers = new List<Func<Form, bool>>();

        /// <param name="trialStart">the trial's first day as the registry keeps it; null: the first run</param>
        public Session(DateTime? trialStart = null)
        {
            Folder = Path.Combine(Path.GetTempPath(), "002-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Folder);
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "sample.xml"), Path.Combine(Folder, "sample.xml"));
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Directory.CreateDirectory(Path.Combine(Folder, "appdata")).FullName);
            trialBefore = TrialStart;
            TrialStart = trialStart.HasValue ? trialStart.Value.ToOADate().ToString() : null;
            timer.Tick += (s, e) => Answer();
            timer.Start();
            App = ActHost.Host.Start(Path.Combine(Folder, "sample.xml"), typeof(ActPlugin).Assembly, typeof(IxviVex.Hooks.Events).Assembly);
            Plugin = ActHost.Host.Plugins(App).OfType<ActPlugin>().Single();
        }

        /// <summary>Builds the plug-in's objects as AfterLogon does after its menus, and hands them to the plug-in.</summary>
        public Session AsAfterLogon()
        {
            Ui = new ActUI(App);
            Sub = new ActClass_Subscriptions(Ui, e6ehhpDAp(20538));
            Adr = new Addresses4act(Ui, Sub);
            var refresh = new System.Windows.Forms.Timer { Interval = 1000 };
            Set("actclass", Ui);
            Set("sub", Sub);
            Set("google", new Google.APIs.Places_AutoComplete { API_Key = Properties.Resources.K });
            Set("adr4act", Adr);
            Set("Listener_Refresh_Timer", refresh);
            Valid = Sub.IsValid(true, 7);
            if (Valid)
            {
                refresh.Tick += Handler<EventHandler>("Listener_Refresh_Timer_Tick");
                Adr.Add_FieldChanged_Listeners();
                App.ViewLoaded += Handler<ViewEventHandler>("actapp_ViewLoaded");
            }
            return this;
        }

        /// <summary>HKCU\SOFTWARE\ElroNor\IxviVex RVSU1JWLL, the trial's first day (OADate), or null.</summary>
        public static string TrialStart
        {
            get { return new RegClass.clsRegistry().GetStringValue(Registry.CurrentUser, @"SOFTWARE\ElroNor\IxviVex", "RVSU1JWLL"); }
            set
            {
                if (value != null) { new RegClass.clsRegistry().SetStringValue(Registry.CurrentUser, @"SOFTWARE\ElroNor\IxviVex", "RVSU1JWLL", value); return; }
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\ElroNor\IxviVex", true))
                    if (key != null) key.DeleteValue("RVSU1JWLL", false);
            }
        }

        /// <summary>Runs the plug-in's handler (a menu's, a view's) as Act! would.</summary>
        public void Run(string handler, params object[] args)
        {
            try { typeof(ActPlugin).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Plugin, args); }
            catch (TargetInvocationException ex) { throw ex.InnerException; }
        }

        public T Handler<T>(string name) where T : class
        {
            return Delegate.CreateDelegate(typeof(T), Plugin, typeof(ActPlugin).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance)) as T;
        }

        public T Get<T>(string field) { return (T)typeof(ActPlugin).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Plugin); }

        private void Set(string field, object value) { typeof(ActPlugin).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(Plugin, value); }

        /// <summary>Answers the next open form of type T with <paramref name="answer"/>.</summary>
        public void On<T>(Action<T> answer) where T : Form
        {
            handlers.Add(f => { if (!(f is T)) return false; answer((T)f); return true; });
        }

        /// <summary>Lets Windows Forms run (timers, dialogs) until <paramref name="done"/> or 10 s.</summary>
        public static void Pump(Func<bool> done)
        {
            DateTime end = DateTime.Now.AddSeconds(10);
            while (!done() && DateTime.Now < end) { Application.DoEvents(); Thread.Sleep(20); }
        }

        private void Answer()
        {
            foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
            {
                if (!form.Visible) continue;
                var handler = handlers.FirstOrDefault(h => h(form));
                if (handler != null) { handlers.Remove(handler); return; }
                if (form.GetType().FullName.Contains("MessageBox"))
                {
                    var text = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                    Messages.Add(form.Text + ": " + (text == null ? "" : text.GetValue(form)));
                    form.Close();
                }
            }
        }

        public static T Find<T>(Control c, string name) where T : Control
        {
            foreach (Control child in c.Controls)
            {
                if (child is T && child.Name == name) return (T)child;
                T found = Find<T>(child, name);
                if (found != null) return found;
            }
            return null;
        }

        public void Dispose()
        {
            try { ActHost.Host.Close(App); } catch { }
            timer.Stop();
            TrialStart = trialBefore;
            try { Directory.Delete(Folder, true); } catch { }
        }

        private static Stubs.PlacesServer.PlacesServer StartPlaces()
        {
            var server = new Stubs.PlacesServer.PlacesServer();
            string data = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "places.json");
            server.Start(Prefix("Google_API_BaseUrl"), data);
            return server;
        }

        /// <summary>The http://host:port/ part of a server's address setting.</summary>
        public static string Prefix(string setting)
        {
            return new Uri(ConfigurationManager.AppSettings[setting]).GetLeftPart(UriPartial.Authority) + "/";
        }

        /// <summary>Runs the test body on a single-threaded-apartment thread, as Windows Forms wants.</summary>
        public static void Run(Func<Session> start, Action<Session> body)
        {
            Exception error = null;
            var thread = new Thread(() =>
            {
                try { using (var s = start()) body(s); }
                catch (Exception ex) { error = ex; }
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            thread.Join();
            if (error != null) throw new Exception(error.Message, error);
        }
    }
}
