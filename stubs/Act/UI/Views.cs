// Stand-in for the Act! SDK: the application's views (the record lists the user switches between), the view
// events, and the application state (the current record and list of each kind). The host switches views and sets
// the current records. Called members only.
using System;
using Act.Framework.Companies;
using Act.Framework.Contacts;
using Act.Framework.Groups;
using Act.Framework.Opportunities;
using Act.UI.Core;

namespace Act.UI
{
    /// <summary>A view of the main window.</summary>
    public interface IView
    {
        /// <summary>The view's name, e.g. "Contacts".</summary>
        string InterfaceDisplayName();

        /// <summary>The view's own command bars.</summary>
        CommandBarCollection GetCommandBarCollection();

        /// <summary>Reloads the view's records.</summary>
        void RefreshView();
    }

    /// <summary>A contact detail view, whose edits can be saved.</summary>
    public interface IContactDetailView : IView
    {
        bool Save();
    }

    /// <summary>The object that drives a view (the host's own; plug-ins only name the type).</summary>
    public abstract partial class ViewAgent { }

    /// <summary>The host's list of views (plug-ins only name the type).</summary>
    public abstract partial class ViewManager { }

    public delegate void ViewEventHandler(object sender, ViewEventArgs e);

    public partial class ViewEventArgs : EventArgs
    {
        public ViewEventArgs(IView view) { View = view; }

        public IView View { get; private set; }
    }

    /// <summary>A view of the host: a named list of records of one kind.</summary>
    public partial class ActView : IView
    {
        private readonly string name;
        private readonly CommandBarCollection commandBars = new CommandBarCollection();

        public ActView(string name) { this.name = name; }

        public string InterfaceDisplayName() { return name; }

        public CommandBarCollection GetCommandBarCollection() { return commandBars; }

        /// <summary>Raised when the view is asked to reload its records (the host reloads its list).</summary>
        public event EventHandler Refreshed;

        public void RefreshView()
        {
            EventHandler h = Refreshed;
            if (h != null) h(this, EventArgs.Empty);
        }
    }

    public partial class ActApplication
    {
        public IView CurrentView { get; private set; }

        /// <summary>The view that has the focus (the current view: the host shows one at a time).</summary>
        public IView ActiveView { get { return CurrentView; } }

        public event EventHandler CurrentViewChanged;
        public event ViewEventHandler ViewLoaded;
        public event ViewEventHandler ViewAppeared;

        /// <summary>Host side: makes <paramref name="view"/> the current view, raising CurrentViewChanged,
        /// ViewLoaded and ViewAppeared.</summary>
        public void ShowView(IView view)
        {
            CurrentView = view;
            Raise(CurrentViewChanged, EventArgs.Empty);
            Raise(ViewLoaded, new ViewEventArgs(view));
            Raise(ViewAppeared, new ViewEventArgs(view));
        }

        /// <summary>Host side: makes <paramref name="record"/> (a contact, company, group or opportunity) the current
        /// record of its kind; a new current contact raises CurrentContactChanged.</summary>
        public void SelectRecord(object record)
        {
            if (record is Contact)
            {
                bool changed = !Equals(ApplicationState.CurrentContact, record);
                ApplicationState.CurrentContact = (Contact)record;
                if (changed) OnCurrentContactChanged();
            }
            else if (record is Company) ApplicationState.CurrentCompany = (Company)record;
            else if (record is Group) ApplicationState.CurrentGroup = (Group)record;
            else if (record is Opportunity) ApplicationState.CurrentOpportunity = (Opportunity)record;
        }
    }

    /// <summary>The records the user is on: the current record of each kind, and the current lookup of each kind (the
    /// list the host shows: every record of that kind until a lookup replaces it).</summary>
    public partial class ApplicationState
    {
        private readonly ActApplication application;
        private ContactList contacts;
        private CompanyList companies;
        private GroupList groups;
        private OpportunityList opportunities;

        internal ApplicationState(ActApplication application) { this.application = application; }

        /// <summary>Raised when a current lookup is replaced (the host shows the new list).</summary>
        internal event EventHandler LookupChanged;

        public Contact CurrentContact { get; internal set; }
        public Company CurrentCompany { get; internal set; }
        public Group CurrentGroup { get; internal set; }
        public Opportunity CurrentOpportunity { get; internal set; }

        public ContactList CurrentContactList
        {
            get { return contacts ?? application.ActFramework.Contacts.GetContacts(null); }
            set { contacts = value; OnLookupChanged(); }
        }

        public CompanyList CurrentCompanyList
        {
            get { return companies ?? application.ActFramework.Companies.GetCompanies(null); }
            set { companies = value; OnLookupChanged(); }
        }

        public GroupList CurrentGroupList
        {
            get { return groups ?? application.ActFramework.Groups.GetGroups(null); }
            set { groups = value; OnLookupChanged(); }
        }

        public OpportunityList CurrentOpportunityList
        {
            get { return opportunities ?? application.ActFramework.Opportunities.GetOpportunities(null); }
            set { opportunities = value; OnLookupChanged(); }
        }

        private void OnLookupChanged()
        {
            EventHandler h = LookupChanged;
            if (h != null) h(this, EventArgs.Empty);
        }
    }
}
