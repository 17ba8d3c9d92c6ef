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
        public Session(string settings = null, string user = null)
        {
            Folder = Path.Combine(Path.GetTempPath(), "003-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Folder);
            string db = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "sample.xml"));
            if (user != null) db = db.Replace("logon=\"chris\"", "logon=\"" + user + "\"");
            File.WriteAllText(Path.Combine(Folder, "sample.xml"), db);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Folder, "appdata"));
            Environment.SetEnvironmentVariable("TASKSCHEDULER_DIR", Path.Combine(Folder, "tasks"));
            // The reply address file is named by a hidden text: under the markers it is "S43432" in the working folder.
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
            gateway.Start("http://127.0.0.1:18191/", Sms);
            licence.Start("http://127.0.0.1:18192/", Path.Combine(Folder, "licence"));
            timer.Tick += (s, e) => Answer();
            timer.Start();
            App = ActHost.Host.Start(Path.Combine(Folder, "sample.xml"), typeof(SMSActPlugin.PluginMain).Assembly, typeof(IxviVex.PrinoLio).Assembly);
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

        /// <summary>Answers the next message box with the button <paramref name="button"/> ("OK", "Yes"...).</summary>
        public void Answer(string button)
        {
            On(f =>
            {
                if (!f.GetType().FullName.Contains("MessageBox")) return false;
                Messages.Add(f.Text + ": " + MessageText(f) + " -> " + button);
                Control b = All(f).FirstOrDefault(c => c is Button && c.Text.Replace("&", "") == button);
                if (b == null) return false;
                ((Button)b).PerformClick();
                return true;
            });
        }

        private static string MessageText(Form f)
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
                // A job that still shows a form after 40 s is stuck: its forms are closed and named.
                foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.Visible).ToList())
                {
                    Messages.Add("stuck: " + form.GetType().Name + " " + form.Text + " " + MessageText(form));
                    form.Close();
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
            gateway.Stop();
            licence.Stop();
            try { Directory.Delete(Folder, true); } catch { }
        }

        /// <summary>Runs the test body on a single-threaded-apartment thread, as Windows Forms wants.</summary>
        public static void Run(Action<Session> body, string settings = null, string user = null)
        {
            Exception error = null;
            var thread = new Thread(() =>
            {
                try { using (var s = new Session(settings, user)) body(s); }
                catch (Exception ex) { error = ex; }
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            thread.Join();
            if (error != null) throw new Exception(error.Message, error);
        }
    }
}
