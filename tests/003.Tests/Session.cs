// Test support: a session of the Act! stand-in host with the SMS plug-in (003) and the shared window-hook plug-in
// loaded, on a copy of the sample database; the stand-in SMS gateway and licence server run in-process on the
// addresses of 003.Tests.dll.config; a driver answers the dialogs a job opens (on the UI thread, from a Windows Forms
// timer, as a user would) and records the message boxes it closes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Act.UI;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace IxviVex.Tests
{
    internal sealed class Session : IDisposable
    {
        public readonly string Folder;
        public readonly string Sms;
        public ActApplication App;
        public readonly List<string> Messages = new List<string>();
        private readonly System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 };
        private readonly List<Func<Form, bool>> handlers = new List<Func<Form, bool>>();
        private readonly Stubs.SmsGateway.GatewayServer gateway = new Stubs.SmsGateway.GatewayServer();
        private readonly Stubs.LicenceServer.LicenceServer licence = new Stubs.LicenceServer.LicenceServer();

        /// <summary>A session; <paramref name="settings"/> (the plug-in's settings file, XML) is written first when given.</summary>
        public Session(string settings = null, string user = null, Func<string, string> database = null)
        {
            current = this;
            Folder = Path.Combine(Path.GetTempPath(), "003-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Folder);
            string db = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "sample.xml"));
            if (user != null) db = db.Replace("logon=\"chris\"", "logon=\"" + user + "\"");
            if (database != null) db = database(db);
            File.WriteAllText(Path.Combine(Folder, "sample.xml"), db);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Folder, "appdata"));
            Environment.SetEnvironmentVariable("TASKSCHEDULER_DIR", Path.Combine(Folder, "tasks"));
            // The reply address file is named by a hidden text: under the markers it is "S43432" in the working folder
            // (the README's set-up writes it too; the settings file holds no reply address).
            Environment.CurrentDirectory = Folder;
            File.WriteAllText(Path.Combine(Folder, "S43432"), "chris.mallory@ardent.example");
            if (settings != null)
            {
                Directory.CreateDirectory(Path.Combine(Folder, "appdata", "ACT!"));
                File.WriteAllText(SettingsFile, settings);
            }
            Sms = Path.Combine(Folder, "sms");
            Directory.CreateDirectory(Sms);
            File.WriteAllText(Path.Combine(Sms, "accounts.xml"), "<accounts><account userId=\"demo\" password=\"pw\" type=\"prepaid\" creditLimit=\"100\" creditRemaining=\"100\"/></accounts>");
            // Under Mono a library's application settings come from the program's (the test host's) config file, not
            // from 003.Tests.dll.config; the servers' addresses are given to the settings here.
            var settingsType = typeof(IxviVex.PrinoLio).Assembly.GetType("IxviVex.Properties.Settings");
            var settingsDefault = (System.Configuration.ApplicationSettingsBase)settingsType.GetProperty("Default").GetValue(null, null);
            settingsDefault["IxviVex_PRINOLIO__MessageMedia_Soap_MessageMediaService"] = "http://127.0.0.1:18191/";
            settingsDefault["IxviVex_SMS_for_ACT__net_redirectme_perth_SMSforACT_Activation"] = "http://127.0.0.1:18192/SMSforACT/SMSforACT_Activation.asmx";
            gateway.Start("http://127.0.0.1:18191/", Sms);
            licence.Start("http://127.0.0.1:18192/", Path.Combine(Folder, "licence"));
            Application.ThreadException += (s, e) => Messages.Add("error: " + e.Exception);
            timer.Tick += (s, e) => Answer();
            timer.Start();
            App = ActHost.Host.Start(Path.Combine(Folder, "sample.xml"), typeof(SMSActPlugin.PluginMain).Assembly, typeof(IxviVex.PrinoLio).Assembly);
            // The host's main window, which owns the plug-in's windows (its menu and tool bars in it).
            window = new Form { Text = "Act!" };
            window.Controls.Add(App.Content);
            window.Show();
        }

        /// <summary>A settings file with the gateway account demo/pw (and the given extra elements).</summary>
        public static string Account(string extra = "")
        {
            return "<Settings DebugMode=\"False\" ReplyLogging=\"False\"><Username>demo</Username><Password>pw</Password>" + extra + "</Settings>";
        }

        /// <summary>The texts the gateway has sent (sent.xml: recipient and text).</summary>
        public List<string> Sent()
        {
            string file = Path.Combine(Sms, "sent.xml");
            if (!File.Exists(file)) return new List<string>();
            return System.Xml.Linq.XDocument.Load(file).Root.Elements().Select(m => (string)m.Attribute("recipient") + ": " + m.Value).ToList();
        }

        /// <summary>Waits (handling the window messages) until <paramref name="done"/> holds or 30 s have passed.</summary>
        public bool WaitFor(Func<bool> done)
        {
            DateTime end = DateTime.Now.AddSeconds(30);
            while (!done() && DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(50);
            }
            return done();
        }

        /// <summary>The histories of the contact named <paramref name="fullName"/>: "type: regarding | details".</summary>
        public List<string> Histories(string fullName)
        {
            var fwk = App.ActFramework;
            var contact = fwk.Contacts.GetContacts(null).Cast<Act.Framework.Contacts.Contact>().Single(c => c.FullName == fullName);
            return fwk.Histories.GetHistories(null, contact).Cast<Act.Framework.Histories.History>()
                .Select(h => (h.HistoryType == null ? "" : h.HistoryType.Name) + ": " + h.Regarding + " | " + h.Details).ToList();
        }

        /// <summary>Sends <paramref name="text"/> to the contact's mobile phone through the plug-in's sender, on the
        /// database set up for SMS; gives the gateway's id of the message (the id a reply names in replies.txt).</summary>
        public string SendSms(string fullName, string text, string replyTo, out uint id)
        {
            Sender.InitialiseDatabase(out _, out _, out _);
            id = Sender.generateMessageID();
            var mobile = App.ActFramework.PhoneManager.GetPhoneNumberFieldDescriptor("Mobile Phone");
            Xunit.Assert.True(Sender.SendSingleSMS(Contact(fullName), mobile, id, text, replyTo, RecordHistory.FullHistoryDetails), string.Join(";", Messages));
            return (string)System.Xml.Linq.XDocument.Load(Path.Combine(Sms, "sent.xml")).Root.Elements().Last().Attribute("uid");
        }

        public Act.Framework.Contacts.Contact Contact(string fullName)
        {
            return App.ActFramework.Contacts.GetContacts(null).Cast<Act.Framework.Contacts.Contact>().Single(c => c.FullName == fullName);
        }

        /// <summary>The plug-in's SMS sender (made at logon).</summary>
        public ActClass_SMS Sender { get { return Field<ActClass_SMS>(Plugin, "pluginCore"); } }

        /// <summary>Answers the next form of type <paramref name="typeName"/> with <paramref name="act"/> (run after the
        /// driver's tick).</summary>
        public void OnForm(string typeName, Action<Form> act)
        {
            On(f =>
            {
                // Only once the form is the top one: not while it still shows a message of its own while loading.
                if (f.GetType().Name != typeName || Application.OpenForms.Cast<Form>().Last(o => o.Visible) != f) return false;
                Later(f, () => act(f));
                return true;
            });
        }

        public string SettingsFile { get { return Path.Combine(Folder, "appdata", "ACT!", "PrinoLio_Settings.xml"); } }

        public string Database { get { return Path.Combine(Folder, "sample.xml"); } }

        /// <summary>Answers the next open form that <paramref name="handler"/> takes (returns true for).</summary>
        public void On(Func<Form, bool> handler) { handlers.Add(handler); }

        public bool Click(string name)
        {
            started = DateTime.Now;
            return ActHost.Host.Click(App, name);
        }

        private DateTime started = DateTime.MaxValue;
        private readonly HashSet<Form> stuck = new HashSet<Form>();
        private Form window;

        /// <summary>Answers the next message box with the button <paramref name="button"/> ("OK", "Yes"...).</summary>
        public void Answer(string button)
        {
            On(f =>
            {
                if (!f.GetType().FullName.Contains("MessageBox")) return false;
                Messages.Add(f.Text + ": " + MessageText(f) + " -> " + button);
                Control b = All(f).FirstOrDefault(c => c is Button && c.Text.Replace("&", "") == button);
                if (b == null) return false;
                Later(b, () => ((Button)b).PerformClick());
                return true;
            });
        }

        /// <summary>Runs <paramref name="action"/> after the driver's tick (a click that opens a dialog must not run
        /// inside the tick, or the driver could not answer that dialog).</summary>
        public static void Later(Control c, Action action)
        {
            // Mono keeps an invoked action's exception to itself: it is recorded here, and fails the test.
            Session s = current;
            c.BeginInvoke((Action)(() => { try { action(); } catch (Exception ex) { s.Messages.Add("error: " + ex); } }));
        }

        private static Session current;

        public static string MessageText(Form f)
        {
            var text = f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
            return text == null ? "" : Convert.ToString(text.GetValue(f));
        }

        public static IEnumerable<Control> All(Control c)
        {
            foreach (Control child in c.Controls)
            {
                yield return child;
                foreach (Control grand in All(child)) yield return grand;
            }
        }

        public SMSActPlugin.PluginMain Plugin { get { return ActHost.Host.Plugins(App).OfType<SMSActPlugin.PluginMain>().Single(); } }

        private void Answer()
        {
            if (DateTime.Now - started > TimeSpan.FromSeconds(40))
            {
                // A job that still shows a form after 40 s is stuck: its forms are closed and named (a form that
                // refuses to close is disposed).
                foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.Visible).ToList())
                {
                    Messages.Add("stuck: " + form.GetType().Name + " " + form.Text + " " + MessageText(form));
                    if (stuck.Add(form)) form.Close();
                    else form.Dispose();
                }
                return;
            }
            foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
            {
                if (!form.Visible) continue;
                var handler = handlers.FirstOrDefault(h => h(form));
                if (handler != null) { handlers.Remove(handler); return; }
                if (form.GetType().FullName.Contains("MessageBox"))
                {
                    Messages.Add(form.Text + ": " + MessageText(form));
                    form.Close();
                }
            }
        }

        /// <summary>A field of a form or control, by its name in the code.</summary>
        public static T Field<T>(object owner, string name)
        {
            for (Type t = owner.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
                if (f != null) return (T)f.GetValue(owner);
                PropertyInfo p = t.GetProperty(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
                if (p != null) return (T)p.GetValue(owner, null);
            }
            throw new MissingMemberException(owner.GetType().FullName, name);
        }

        public void Dispose()
        {
            timer.Stop();
            try { ActHost.Host.Close(App); } catch { }
            try { window.Close(); } catch { }
            gateway.Stop();
            licence.Stop();
            try { Directory.Delete(Folder, true); } catch { }
        }

        /// <summary>Runs the test body on the tests' one single-threaded-apartment thread, as Windows Forms wants (one
        /// thread for all: Mono's Windows Forms posts a BackgroundWorker's completion to the first UI thread it saw).</summary>
        public static void Run(Action<Session> body, string settings = null, string user = null, Func<string, string> database = null)
        {
            Exception error = null;
            var done = new ManualResetEvent(false);
            Work.Add(() =>
            {
                try
                {
                    using (var s = new Session(settings, user, database))
                    {
                        try
                        {
                            body(s);
                            string failure = s.Messages.FirstOrDefault(m => m.StartsWith("error: "));
                            if (failure != null) throw new Exception("A handler failed: " + failure);
                        }
                        catch (Exception ex) { throw new Exception(ex.Message + "\nDialogs: " + string.Join("\n", s.Messages) + "\nHandler errors: " + string.Join("\n", s.App.HandlerErrors), ex); }
                    }
                }
                catch (Exception ex) { error = ex; }
                done.Set();
            });
            done.WaitOne();
            if (error != null) throw new Exception(error.Message, error);
        }

        private static readonly System.Collections.Concurrent.BlockingCollection<Action> Work = StartUiThread();

        private static System.Collections.Concurrent.BlockingCollection<Action> StartUiThread()
        {
            var work = new System.Collections.Concurrent.BlockingCollection<Action>();
            var thread = new Thread(() => { foreach (Action a in work.GetConsumingEnumerable()) a(); }) { IsBackground = true };
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            return work;
        }
    }
}
