// Test support: a session of the Act! stand-in host with the Word merge plug-in loaded, on a copy of the sample
// database whose workgroup holds 001's templates; and a driver that answers the dialogs a job opens (on the UI
// thread, from a Windows Forms timer, as a user would).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Act.UI;
using Microsoft.Win32;

// One host session at a time: the host and Windows Forms keep state per process.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace IxviVex.Tests
{
    internal sealed class Session : IDisposable
    {
        public readonly string Folder;
        public readonly ActApplication App;
        public readonly List<string> Messages = new List<string>();
        private readonly System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 };
        private readonly List<Func<Form, bool>> handlers = new List<Func<Form, bool>>();
        private readonly string trialBefore;

        public Session(Func<string, string> database = null)
        {
            Folder = Path.Combine(Path.GetTempPath(), "001-tests-" + Guid.NewGuid().ToString("N"));
            string templates = Path.Combine(Folder, "sample-workgroup", "Plugins", "Templates");
            Directory.CreateDirectory(templates);
            string data = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data");
            File.WriteAllText(Path.Combine(Folder, "sample.xml"), (database ?? (x => x))(File.ReadAllText(Path.Combine(data, "sample.xml"))));
            foreach (string f in Directory.GetFiles(Path.Combine(data, "Templates"), "*", SearchOption.AllDirectories))
            {
                string target = Path.Combine(templates, f.Substring(Path.Combine(data, "Templates").Length + 1));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(f, target);
            }
            string plugins = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Plugins");
            Directory.CreateDirectory(plugins);
            foreach (string f in Directory.GetFiles(Path.Combine(data, "Plugins"))) File.Copy(f, Path.Combine(plugins, Path.GetFileName(f)), true);
            Environment.SetEnvironmentVariable("TEMP", Directory.CreateDirectory(Path.Combine(Folder, "temp")).FullName);
            Environment.SetEnvironmentVariable("USERPROFILE", Folder);
            Environment.SetEnvironmentVariable("OUTLOOK_OUTBOX", Path.Combine(Folder, "outbox"));
            Environment.SetEnvironmentVariable("OUTLOOK_DRAFTS", Path.Combine(Folder, "drafts"));
            // The plug-in's first start, as on a machine where it never ran (the machine's own value comes back after).
            trialBefore = TrialStart;
            TrialStart = null;
            timer.Tick += (s, e) => Answer();
            timer.Start();
            App = ActHost.Host.Start(Path.Combine(Folder, "sample.xml"), typeof(ActPlugin));
        }

        /// <summary>HKCU\SOFTWARE\TrialInformation FirstTimeOpen, the trial's first day (OADate) as the plug-in keeps it,
        /// or null. A new handle each time: Mono's registry drops a key with its last value.</summary>
        public static string TrialStart
        {
            get { using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"SOFTWARE\TrialInformation")) return key.GetValue("FirstTimeOpen") as string; }
            set
            {
                using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"SOFTWARE\TrialInformation"))
                    if (value == null) key.DeleteValue("FirstTimeOpen", false); else key.SetValue("FirstTimeOpen", value);
            }
        }

        public string Templates { get { return Path.Combine(Folder, "sample-workgroup", "Plugins", "Templates"); } }

        /// <summary>Answers the next open form that <paramref name="handler"/> takes (returns true for).</summary>
        public void On(Func<Form, bool> handler) { handlers.Add(handler); }

        public bool Click(string urn) { return ActHost.Host.Click(App, urn); }

        private void Answer()
        {
            foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
            {
                if (!form.Visible) continue;
                var handler = handlers.FirstOrDefault(h => h(form));
                if (handler != null) { handlers.Remove(handler); return; }
                if (form.GetType().FullName.Contains("MessageBox"))
                {
                    var text = form.GetType().GetField("msgbox_text", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
                    Messages.Add(form.Text + ": " + (text == null ? "" : text.GetValue(form)));
                    form.Close();
                }
            }
        }

        public static IEnumerable<Control> All(Control c)
        {
            foreach (Control child in c.Controls)
            {
                yield return child;
                foreach (Control grand in All(child)) yield return grand;
            }
        }

        public static T Find<T>(Control form, string name) where T : Control
        {
            return All(form).OfType<T>().First(c => c.Name == name || c.Text == name);
        }

        /// <summary>Calls the member of the plug-in that a job reaches (private ones included), chosen by its
        /// name and the arguments' types; out and ref values come back in <paramref name="args"/>.</summary>
        public static object Call(object target, string name, params object[] args)
        {
            Type type = target as Type ?? target.GetType();
            var method = type.GetMethods(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Static)
                .Single(m => m.Name == name && m.GetParameters().Length == args.Length && m.GetParameters().Select((p, i) => args[i] == null
                    || (p.ParameterType.IsByRef ? p.ParameterType.GetElementType() : p.ParameterType).IsInstanceOfType(args[i])).All(ok => ok));
            try { return method.Invoke(target is Type ? null : target, args); }
            catch (System.Reflection.TargetInvocationException ex) { throw ex.InnerException; }
        }

        public static object Field(object target, string name)
        {
            return target.GetType().GetField(name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(target);
        }

        public void Dispose()
        {
            timer.Stop();
            try { ActHost.Host.Close(App); } catch { }
            TrialStart = trialBefore;
            try { Directory.Delete(Folder, true); } catch { }
        }

        /// <summary>Runs the test body on a single-threaded-apartment thread, as Windows Forms wants;
        /// <paramref name="database"/> edits the text of the sample database before the host loads it.</summary>
        public static void Run(Action<Session> body, Func<string, string> database = null)
        {
            Exception error = null;
            var thread = new Thread(() =>
            {
                try { using (var s = new Session(database)) body(s); }
                catch (Exception ex) { error = ex; }
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            thread.Join();
            if (error != null) throw new Exception(error.Message, error);
        }
    }
}
