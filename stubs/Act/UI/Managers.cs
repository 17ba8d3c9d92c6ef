// Stand-in for the Act! SDK: the application's UI managers (e-mail, layouts, correspondence, opportunities,
// maintenance) as the plug-ins reach them through ActApplication. Called members only.
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Act.Framework.Contacts;
using Act.UI.Correspondence;
using Act.UI.LayoutDesigner;

namespace Act.UI
{
    /// <summary>The e-mail system: here the stand-in connector, which writes each mail as a file
    /// (see Act.UI.Email.OutlookMailMessage.OutFolder), so it is always set up.</summary>
    public partial class UIEmailManager
    {
        internal UIEmailManager() { }

        public bool IsSystemsSetup() { return true; }

        /// <summary>Checks the e-mail set-up: the out folder can be made.</summary>
        public bool ConfigurationVerification()
        {
            return System.IO.Directory.CreateDirectory(Email.OutlookMailMessage.OutFolder).Exists;
        }

        public bool CanEmail() { return true; }
    }

    /// <summary>The layouts of the record views: the current layout of each kind of view, and those offered.</summary>
    public partial class UILayoutDesignerManager
    {
        private readonly Dictionary<LayoutType, LayoutFileInfo> current = new Dictionary<LayoutType, LayoutFileInfo>();
        private readonly List<TabPage> addedTabs = new List<TabPage>();

        internal UILayoutDesignerManager() { }

        /// <summary>The layouts of a kind of view: its current one, when it has one.</summary>
        public LayoutFileInfo[] GetAvailableLayouts(LayoutType layoutType)
        {
            LayoutFileInfo info;
            return current.TryGetValue(layoutType, out info) ? new[] { info } : new LayoutFileInfo[0];
        }

        public LayoutFileInfo GetCurrentLayout(LayoutType layoutType)
        {
            LayoutFileInfo info;
            return current.TryGetValue(layoutType, out info) ? info : new LayoutFileInfo { layoutType = layoutType };
        }

        public void SetCurrentLayout(LayoutFileInfo layout) { current[layout.layoutType] = layout; }

        /// <summary>Adds a tab to the current layout (the host's views have no tabs: the page is kept).</summary>
        public void AddTabToCurrentLayout(TabPage page) { addedTabs.Add(page); }
    }

    /// <summary>Correspondence (letters and mail merges through the word processor). The host has no word processor.</summary>
    public partial class UICorrespondenceManager
    {
        // Read by name (reflection) by the plug-ins.
        private bool UseWordProcessingIntegration = false;

        internal UICorrespondenceManager() { }

        /// <summary>The word processor's merge manager: none here.</summary>
        private IWordProcessorManager WordProcessorManager { get { return null; } }
    }

    /// <summary>Details of one product of a generated quote.</summary>
    public partial class OpportunityProductInfo { }

    /// <summary>Lets a plug-in take over the "create quote" button of an opportunity; true cancels the built-in action.</summary>
    public delegate bool AdjunctQuoteClickHandler();

    public delegate void QuoteGenerationCompleteHandler(string path, OpportunityProductInfo[] products, Contact contact);

    /// <summary>Opportunity screens: the quote button.</summary>
    public partial class UIOpportunityManager
    {
        internal UIOpportunityManager() { }

        public event AdjunctQuoteClickHandler OnAdjunctQuoteClick;
        public event QuoteGenerationCompleteHandler OnQuoteGenerationComplete;
    }

    /// <summary>Database maintenance from the user interface.</summary>
    public partial class UIMaintenanceManager
    {
        internal UIMaintenanceManager() { }

        /// <summary>Asks the other users to leave so the database can be locked. The stand-in database has no other
        /// users, so there is no one to ask.</summary>
        public void LockDatabase() { }
    }
}
