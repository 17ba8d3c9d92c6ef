// Stand-in for the Act! SDK's web side (Act! web): web plug-ins, the user's session with its menu and current
// contact, and the base class of plug-in pages. The smallest host part lives here too: the first page a session
// opens logs on to the database that web.config names (appSettings ActDatabase, ActUser, ActPassword), creates each
// IWebPlugin of the site's assemblies and calls Init with the session. The current contact is the one the page's
// query string names (contactid=...), else the session's last one, at first the user's own contact. The host page
// that shows the menu is HostPage.cs. Called members only.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Web;
using Act.Framework;

namespace Act.Web.Framework
{
    /// <summary>A web plug-in: Act! web calls Init when a user's session starts.</summary>
    public interface IWebPlugin
    {
        void Init(ACTSessionManager session);
    }

    /// <summary>What a web menu item does when it is clicked.</summary>
    public enum ActionType { JavascriptFunctionCall = 0 }

    /// <summary>A user's session of Act! web.</summary>
    public abstract partial class ACTSessionManager
    {
        protected ACTSessionManager() { Menu = new WebMenu(); }

        /// <summary>The session's menu, which plug-ins extend.</summary>
        public WebMenu Menu { get; private set; }

        /// <summary>The ID of the contact the user is on.</summary>
        public string CurrentContactID { get; set; }
    }

    /// <summary>The menu of Act! web and the scripts its items call.</summary>
    public partial class WebMenu
    {
        private readonly List<string> scripts = new List<string>();

        internal WebMenu() { Items = new WebMenuItemCollection(); }

        public WebMenuItemCollection Items { get; private set; }

        /// <summary>The scripts that the pages include, in order.</summary>
        public IList<string> JavascriptIncludes { get { return scripts.AsReadOnly(); } }

        public void AddJavascriptInclude(string path)
        {
            if (!scripts.Contains(path)) scripts.Add(path);
        }
    }

    /// <summary>Menu items by name, in order.</summary>
    public partial class WebMenuItemCollection : IEnumerable<WebMenuItem>
    {
        private readonly List<WebMenuItem> items = new List<WebMenuItem>();

        internal WebMenuItemCollection() { }

        public WebMenuItem this[string name] { get { return items.FirstOrDefault(i => i.Name == name); } }

        public WebMenuItem Add(string name, string text, ActionType action, string argument, bool enabled)
        {
            WebMenuItem item = new WebMenuItem(name, text, action, argument, enabled);
            items.Add(item);
            return item;
        }

        public IEnumerator<WebMenuItem> GetEnumerator() { return items.GetEnumerator(); }
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    /// <summary>A menu item: its action (a script call) and its own items.</summary>
    public partial class WebMenuItem
    {
        internal WebMenuItem(string name, string text, ActionType action, string argument, bool enabled)
        {
            Name = name;
            Text = text;
            Action = action;
            Argument = argument;
            Enabled = enabled;
            Items = new WebMenuItemCollection();
        }

        public string Name { get; private set; }
        public string Text { get; private set; }
        public ActionType Action { get; private set; }
        public string Argument { get; private set; }
        public bool Enabled { get; private set; }
        public WebMenuItemCollection Items { get; private set; }
    }

    /// <summary>Base of the pages of web plug-ins: reaches the user's session.</summary>
    public partial class Page : System.Web.UI.Page
    {
        public ACTSessionManager ACTSessionManager { get { return Core.SessionManager.ForContext(Context); } }
    }
}

namespace Act.Web.Framework.Core
{
    /// <summary>The session of one user, logged on to the database.</summary>
    public partial class SessionManager : ACTSessionManager
    {
        private const string SessionKey = "ACTSessionManager";

        public SessionManager(ActFramework framework) { Framework = framework; }

        public ActFramework Framework { get; private set; }

        /// <summary>The session of the request's user; the first request of a session logs on and starts the
        /// plug-ins.</summary>
        internal static SessionManager ForContext(HttpContext context)
        {
            SessionManager session = context.Session == null ? null : context.Session[SessionKey] as SessionManager;
            if (session == null)
            {
                session = Start(context);
                if (context.Session != null) context.Session[SessionKey] = session;
            }
            string contact = context.Request.QueryString["contactid"];
            if (!string.IsNullOrEmpty(contact)) session.CurrentContactID = contact;
            return session;
        }

        private static SessionManager Start(HttpContext context)
        {
            string database = ConfigurationManager.AppSettings["ActDatabase"];
            if (string.IsNullOrEmpty(database)) throw new ConfigurationErrorsException("web.config names no database (appSettings ActDatabase).");
            ActFramework framework = new ActFramework();
            framework.LogOn(context.Server.MapPath(database), ConfigurationManager.AppSettings["ActUser"], ConfigurationManager.AppSettings["ActPassword"]);
            SessionManager session = new SessionManager(framework);
            Act.Framework.Contacts.Contact me = framework.CurrentUser.Contact;
            if (me != null) session.CurrentContactID = me.ID.ToString();
            foreach (Type t in System.Web.Compilation.BuildManager.GetReferencedAssemblies().Cast<System.Reflection.Assembly>().Distinct().SelectMany(PluginTypes))
            {
                ((IWebPlugin)Activator.CreateInstance(t, true)).Init(session);
            }
            return session;
        }

        /// <summary>The plug-in classes of an assembly that is built against Act.</summary>
        private static IEnumerable<Type> PluginTypes(System.Reflection.Assembly assembly)
        {
            if (!assembly.GetReferencedAssemblies().Any(n => n.Name == typeof(IWebPlugin).Assembly.GetName().Name)) return new Type[0];
            Type[] types;
            try { types = assembly.GetTypes(); }
            catch (System.Reflection.ReflectionTypeLoadException ex) { types = ex.Types.Where(t => t != null).ToArray(); }
            return types.Where(t => typeof(IWebPlugin).IsAssignableFrom(t) && t.IsClass && !t.IsAbstract);
        }
    }
}
