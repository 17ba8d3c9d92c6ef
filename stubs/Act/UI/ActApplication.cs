// Stand-in for the Act! SDK: the desktop application object that plug-ins are handed, its events and state.
// The stand-in host (stubs/ActHost) creates it, raises its events and shows its command bars. Called members only.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Act.Framework;
using Act.UI.Core;
using DevComponents.DotNetBar;

[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("ActHost")]

namespace Act.UI
{
    /// <summary>A desktop plug-in: the host creates it and calls OnLoad with the application.</summary>
    public interface IPlugin
    {
        void OnLoad(ActApplication application);
        void OnUnLoad();
    }

    /// <summary>Runs a registered command; the argument is the command's URN.</summary>
    public delegate void CommandHandler(string urn);

    /// <summary>When a registered command is available.</summary>
    public enum RegisterType { Always = 0 }

    /// <summary>The Act! desktop program, as a plug-in sees it.</summary>
    public partial class ActApplication : IWin32Window
    {
        /// <summary>The names of the host's two command bars: the menu bar and the tool bar.</summary>
        public const string MenuBarName = "Menu Bar";
        public const string ToolBarName = "ShortcutBar";

        private static ActApplication instance;

        // The window's parts, reached by name (reflection) by the plug-ins: the content table that holds the bars
        // and the view, and the dock site whose first bar is the tool bar.
        private TableLayoutPanel HTlpContent;
        private DockSite m_DibBarBase;

        private readonly Dictionary<string, CommandHandler> commands = new Dictionary<string, CommandHandler>(StringComparer.Ordinal);
        private FormWindowState windowState = FormWindowState.Normal;

        /// <summary>An application object with no window and no command bars (it is not the running application).</summary>
        public ActApplication() : this(new ActFramework(), false) { }

        /// <summary>The running application over <paramref name="framework"/>: its window parts and command bars.</summary>
        public ActApplication(ActFramework framework) : this(framework, true) { }

        private ActApplication(ActFramework framework, bool running)
        {
            ActFramework = framework;
            Explorer = new Explorer();
            ApplicationState = new ApplicationState(this);
            UIEmailManager = new UIEmailManager();
            UILayoutDesignerManager = new UILayoutDesignerManager();
            UICorrespondenceManager = new UICorrespondenceManager();
            UIOpportunityManager = new UIOpportunityManager();
            UIMaintenanceManager = new UIMaintenanceManager();
            if (!running) return;

            CommandBar menuBar = new CommandBar(this, MenuBarName);
            CommandBar toolBar = new CommandBar(this, ToolBarName);
            Explorer.CommandBarCollection.Add(menuBar);
            Explorer.CommandBarCollection.Add(toolBar);
            m_DibBarBase = new DockSite { Dock = DockStyle.Top };
            m_DibBarBase.Controls.Add(toolBar);
            HTlpContent = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 1, RowCount = 3 };
            HTlpContent.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            HTlpContent.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            HTlpContent.RowStyles.Add(new RowStyle(SizeType.Percent, 100));
            HTlpContent.Controls.Add(menuBar, 0, 0);
            HTlpContent.Controls.Add(m_DibBarBase, 0, 1);
            instance = this;
        }

        /// <summary>The running application (the last one the host created).</summary>
        public static ActApplication Instance { get { return instance; } }

        public ActFramework ActFramework { get; private set; }

        /// <summary>The main window's command bars.</summary>
        public Explorer Explorer { get; private set; }

        /// <summary>The records the user is on.</summary>
        public ApplicationState ApplicationState { get; private set; }

        public UIEmailManager UIEmailManager { get; private set; }
        public UILayoutDesignerManager UILayoutDesignerManager { get; private set; }
        public UICorrespondenceManager UICorrespondenceManager { get; private set; }
        public UIOpportunityManager UIOpportunityManager { get; private set; }
        public UIMaintenanceManager UIMaintenanceManager { get; private set; }

        public event EventHandler AfterLogon;
        public event EventHandler BeforeLogoff;
        public event EventHandler UIClosing;
        public event EventHandler CurrentContactChanged;

        /// <summary>Host side: the table that holds the command bars (rows 0 and 1) and the view (row 2).</summary>
        public TableLayoutPanel Content { get { return HTlpContent; } }

        /// <summary>The main window's state (minimised, ...).</summary>
        public FormWindowState WindowState
        {
            get
            {
                Form form = HTlpContent == null ? null : HTlpContent.FindForm();
                return form == null ? windowState : form.WindowState;
            }
            set
            {
                windowState = value;
                Form form = HTlpContent == null ? null : HTlpContent.FindForm();
                if (form != null) form.WindowState = value;
            }
        }

        /// <summary>The main window's handle, so that dialogs can be owned by the application.</summary>
        public IntPtr Handle
        {
            get
            {
                Form form = HTlpContent == null ? null : HTlpContent.FindForm();
                return form == null ? IntPtr.Zero : form.Handle;
            }
        }

        /// <summary>Registers the handler that a command bar item with this URN runs when it is clicked.</summary>
        public void RegisterCommand(string urn, CommandHandler handler)
        {
            RegisterCommand(urn, handler, RegisterType.Always);
        }

        public void RegisterCommand(string urn, CommandHandler handler, RegisterType registerType)
        {
            if (urn == null) throw new ArgumentNullException("urn");
            commands[urn] = handler;
        }

        public void RevokeCommand(string urn)
        {
            if (urn != null) commands.Remove(urn);
        }

        /// <summary>Host side: runs the command registered for <paramref name="urn"/>; false when none is.</summary>
        public bool ExecuteCommand(string urn)
        {
            CommandHandler handler;
            if (urn == null || !commands.TryGetValue(urn, out handler) || handler == null) return false;
            handler(urn);
            return true;
        }

        /// <summary>Host side: logs on to the database file and raises AfterLogon.</summary>
        public void LogOn(string databaseFile, string userName, string password)
        {
            ActFramework.LogOn(databaseFile, userName, password);
            Raise(AfterLogon, EventArgs.Empty);
        }

        /// <summary>Host side: logs on to the database file as the user that its root's "logon" attribute names,
        /// and raises AfterLogon.</summary>
        public void LogOn(string databaseFile)
        {
            string file = ActFramework.ResolveDatabaseFile(databaseFile);
            Framework.Database.ActStore store = Framework.Database.ActStore.Load(file);
            if (string.IsNullOrEmpty(store.Logon)) throw new InvalidOperationException("The database " + file + " names no user to log on as (attribute logon).");
            Framework.Database.Record user = store.RecordsOf("User").FirstOrDefault(u => string.Equals(u.GetString("LOGON"), store.Logon, StringComparison.OrdinalIgnoreCase));
            LogOn(file, store.Logon, user == null ? "" : user.GetString("PASSWORD"));
        }

        /// <summary>Host side: raises BeforeLogoff, then logs off.</summary>
        public void LogOff()
        {
            Raise(BeforeLogoff, EventArgs.Empty);
            ActFramework.LogOff();
        }

        /// <summary>Host side: raises UIClosing.</summary>
        public void Close() { Raise(UIClosing, EventArgs.Empty); }

        /// <summary>Host side: raises CurrentContactChanged.</summary>
        protected internal void OnCurrentContactChanged() { Raise(CurrentContactChanged, EventArgs.Empty); }

        /// <summary>Errors that plug-ins' event handlers threw; the host goes on with the next handler.</summary>
        public List<Exception> HandlerErrors { get { return handlerErrors; } }
        private readonly List<Exception> handlerErrors = new List<Exception>();

        /// <summary>Calls each handler in turn; one that throws is recorded and does not stop the others.</summary>
        internal void Raise(Delegate handlers, params object[] args)
        {
            if (handlers == null) return;
            object[] call = new object[args.Length + 1];
            call[0] = this;
            Array.Copy(args, 0, call, 1, args.Length);
            foreach (Delegate d in handlers.GetInvocationList())
            {
                try
                {
                    d.DynamicInvoke(call);
                }
                catch (System.Reflection.TargetInvocationException ex)
                {
                    handlerErrors.Add(ex.InnerException ?? ex);
                    Console.Error.WriteLine("Act! host: a plug-in's handler failed: " + (ex.InnerException ?? ex));
                }
            }
        }
    }

    /// <summary>The main window's explorer: its command bars.</summary>
    public partial class Explorer
    {
        internal Explorer() { CommandBarCollection = new CommandBarCollection(); }

        public CommandBarCollection CommandBarCollection { get; private set; }
    }
}
