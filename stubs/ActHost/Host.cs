// Stand-in for the Act! desktop program's plug-in host: opens a database, creates the plug-ins of the given
// assemblies (every public class that implements Act.UI.IPlugin), calls their OnLoad, logs on (AfterLogon), shows
// the "Contacts" view on the user's own contact; at the end raises BeforeLogoff and UIClosing and unloads them.
// Usable in-process (tests): Start opens without a window, Click clicks a bar item, Close ends the session.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Act.Framework;
using Act.Framework.Contacts;
using Act.UI;
using Act.UI.Core;

namespace ActHost
{
    public static class Host
    {
        private static readonly Dictionary<ActApplication, List<IPlugin>> plugins = new Dictionary<ActApplication, List<IPlugin>>();

        /// <summary>Opens <paramref name="databaseFile"/> with the given plug-ins, each a plug-in assembly's file
        /// name, an Assembly, a plug-in Type or an IPlugin object; returns the running application (no window).
        /// A plug-in whose OnLoad throws is left out; the error is in the application's HandlerErrors.</summary>
        public static ActApplication Start(string databaseFile, params object[] pluginsToLoad)
        {
            RegisterInstallFolder();
            ActApplication app = new ActApplication(new ActFramework());
            List<IPlugin> loaded = new List<IPlugin>();
            foreach (IPlugin plugin in (pluginsToLoad ?? new object[0]).SelectMany(Create))
            {
                try
                {
                    plugin.OnLoad(app);
                    loaded.Add(plugin);
                }
                catch (Exception ex)
                {
                    app.HandlerErrors.Add(ex);
                    Console.Error.WriteLine("Act! host: the plug-in " + plugin.GetType().FullName + " failed to load: " + ex);
                }
            }
            plugins[app] = loaded;
            app.LogOn(databaseFile);
            app.ShowView(new ActView("Contacts"));
            Contact me = app.ActFramework.CurrentUser == null ? null : app.ActFramework.CurrentUser.Contact;
            if (me == null) me = app.ActFramework.Contacts.GetContacts(null).FirstOrDefault();
            if (me != null) app.SelectRecord(me);
            return app;
        }

        /// <summary>As Act!'s installer does, records the program's folder (HKLM\SOFTWARE\ACT!\pro INSTALLDIR), where
        /// the plug-ins find their Plugins folder.</summary>
        public static void RegisterInstallFolder()
        {
            try
            {
                using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(@"SOFTWARE\ACT!\pro"))
                    key.SetValue("INSTALLDIR", AppDomain.CurrentDomain.BaseDirectory);
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("Act! host: the install folder cannot be recorded: " + ex.Message);
            }
        }

        /// <summary>The plug-ins loaded into <paramref name="app"/>.</summary>
        public static IList<IPlugin> Plugins(ActApplication app)
        {
            List<IPlugin> list;
            return plugins.TryGetValue(app, out list) ? list.AsReadOnly() : new List<IPlugin>().AsReadOnly();
        }

        /// <summary>Clicks the item of the menu bar or tool bar whose command URN, name or text is
        /// <paramref name="urnOrName"/> (its click handler and registered command run). False when there is no such
        /// item or it is disabled or hidden.</summary>
        public static bool Click(ActApplication app, string urnOrName)
        {
            foreach (string name in new[] { ActApplication.MenuBarName, ActApplication.ToolBarName })
            {
                CommandBar bar = app.Explorer.CommandBarCollection[name];
                if (bar == null) continue;
                CommandBarControl control = bar.ControlCollection[urnOrName];
                ToolStripItem item = control != null ? control.Item : FindItem(bar.Items, urnOrName);
                if (item != null) return Click(item);
            }
            return false;
        }

        /// <summary>Ends the session: BeforeLogoff (and log-off), UIClosing, then each plug-in's OnUnLoad.</summary>
        public static void Close(ActApplication app)
        {
            if (app.ActFramework.IsLoggedOn) app.LogOff();
            app.Close();
            foreach (IPlugin plugin in Plugins(app))
            {
                try { plugin.OnUnLoad(); }
                catch (Exception ex) { app.HandlerErrors.Add(ex); }
            }
            plugins.Remove(app);
        }

        private static bool Click(ToolStripItem item)
        {
            for (ToolStripItem i = item; i != null; i = i.OwnerItem)
            {
                if (!i.Enabled || !i.Available) return false;
            }
            item.PerformClick();
            return true;
        }

        private static ToolStripItem FindItem(ToolStripItemCollection items, string nameOrText)
        {
            foreach (ToolStripItem item in items)
            {
                if (item.Name == nameOrText || item.Text == nameOrText) return item;
                ToolStripDropDownItem dropDown = item as ToolStripDropDownItem;
                ToolStripItem found = dropDown == null ? null : FindItem(dropDown.DropDownItems, nameOrText);
                if (found != null) return found;
            }
            return null;
        }

        private static IEnumerable<IPlugin> Create(object plugin)
        {
            if (plugin is IPlugin) return new[] { (IPlugin)plugin };
            if (plugin is Type) return new[] { (IPlugin)Activator.CreateInstance((Type)plugin) };
            Assembly assembly = plugin as Assembly ?? Assembly.LoadFrom(Path.GetFullPath((string)plugin));
            return assembly.GetExportedTypes()
                .Where(t => t.IsClass && !t.IsAbstract && typeof(IPlugin).IsAssignableFrom(t))
                .OrderBy(t => t.FullName, StringComparer.Ordinal)
                .Select(t => (IPlugin)Activator.CreateInstance(t))
                .ToList();
        }
    }
}
