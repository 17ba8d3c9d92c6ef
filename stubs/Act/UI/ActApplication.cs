// Stand-in for the Act! SDK: the desktop application object that plug-ins are handed, its events and state.
// The stand-in host (stubs/ActHost) creates it, raises its events and shows its command bars. Called members only.
using System;
using Act.Framework;

namespace Act.UI
{
    /// <summary>A desktop plug-in: the host creates it and calls OnLoad with the application.</summary>
    public interface IPlugin
    {
        void OnLoad(ActApplication application);
        void OnUnLoad();
    }

    /// <summary>The Act! desktop program, as a plug-in sees it.</summary>
    public partial class ActApplication
    {
        private static ActApplication instance;

        public ActApplication(ActFramework framework)
        {
            ActFramework = framework;
            instance = this;
        }

        /// <summary>The running application (the last one created).</summary>
        public static ActApplication Instance { get { return instance; } }

        public ActFramework ActFramework { get; private set; }

        public event EventHandler AfterLogon;
        public event EventHandler BeforeLogoff;
        public event EventHandler UIClosing;
        public event EventHandler CurrentContactChanged;

        /// <summary>Host side: logs on to the database file and raises AfterLogon.</summary>
        public void LogOn(string databaseFile, string userName, string password)
        {
            ActFramework.LogOn(databaseFile, userName, password);
            Raise(AfterLogon);
        }

        /// <summary>Host side: raises BeforeLogoff, then logs off.</summary>
        public void LogOff()
        {
            Raise(BeforeLogoff);
            ActFramework.LogOff();
        }

        /// <summary>Host side: raises UIClosing.</summary>
        public void Close() { Raise(UIClosing); }

        /// <summary>Host side: raises CurrentContactChanged.</summary>
        protected internal void OnCurrentContactChanged() { Raise(CurrentContactChanged); }

        private void Raise(EventHandler handler)
        {
            if (handler != null) handler(this, EventArgs.Empty);
        }
    }
}
