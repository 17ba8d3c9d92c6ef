// Stand-in for the Act! desktop program's main window: the application's menu bar and tool bar (which the
// plug-ins fill), buttons that switch the view (Contacts, Companies, Groups, Opportunities) and the current lookup
// of the view's kind (every record until a plug-in sets another); selecting a record makes it the current one.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Act.Framework.Contacts;
using Act.UI;

namespace ActHost
{
    internal sealed class MainWindow : Form
    {
        private static readonly string[] Views = { "Contacts", "Companies", "Groups", "Opportunities" };

        private readonly ActApplication app;
        private readonly ToolStrip viewBar = new ToolStrip { Dock = DockStyle.Top, GripStyle = ToolStripGripStyle.Hidden };
        private readonly ListView list = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true, MultiSelect = false, HideSelection = false };
        private bool filling;

        public MainWindow(ActApplication app)
        {
            this.app = app;
            Text = "Act! (stand-in) - " + app.ActFramework.CurrentDatabase + " - " + app.ActFramework.CurrentUser;
            Width = 900;
            Height = 600;
            foreach (string view in Views)
            {
                string name = view;
                viewBar.Items.Add(new ToolStripButton(name, null, (s, e) => app.ShowView(new ActView(name))) { Name = name });
            }
            Panel viewPanel = new Panel { Dock = DockStyle.Fill };
            viewPanel.Controls.Add(list);
            viewPanel.Controls.Add(viewBar);
            app.Content.Controls.Add(viewPanel, 0, 2);
            Controls.Add(app.Content);
            MainMenuStrip = app.Explorer.CommandBarCollection[ActApplication.MenuBarName];
            list.SelectedIndexChanged += (s, e) =>
            {
                if (!filling && list.SelectedItems.Count == 1) app.SelectRecord(list.SelectedItems[0].Tag);
            };
            app.CurrentViewChanged += (s, e) => Fill();
            app.ApplicationState.LookupChanged += (s, e) => Fill();
            Fill();
        }

        /// <summary>Lists the current lookup of the current view's kind, the current record selected.</summary>
        private void Fill()
        {
            ActView view = app.CurrentView as ActView;
            if (view != null)
            {
                view.Refreshed -= OnRefreshed;
                view.Refreshed += OnRefreshed;
            }
            string name = app.CurrentView == null ? "Contacts" : app.CurrentView.InterfaceDisplayName();
            foreach (ToolStripButton b in viewBar.Items) b.Checked = b.Name == name;
            filling = true;
            list.BeginUpdate();
            list.Items.Clear();
            list.Columns.Clear();
            object current = null;
            IEnumerable<object> records;
            switch (name)
            {
                case "Companies":
                    records = app.ApplicationState.CurrentCompanyList.Cast<object>();
                    current = app.ApplicationState.CurrentCompany;
                    break;
                case "Groups":
                    records = app.ApplicationState.CurrentGroupList.Cast<object>();
                    current = app.ApplicationState.CurrentGroup;
                    break;
                case "Opportunities":
                    records = app.ApplicationState.CurrentOpportunityList.Cast<object>();
                    current = app.ApplicationState.CurrentOpportunity;
                    break;
                default:
                    records = app.ApplicationState.CurrentContactList.Cast<object>();
                    current = app.ApplicationState.CurrentContact;
                    break;
            }
            if (name == "Contacts" || !Views.Contains(name))
            {
                list.Columns.Add("Contact", 220);
                list.Columns.Add("Company", 220);
                list.Columns.Add("E-mail", 260);
                foreach (Contact c in records)
                {
                    list.Items.Add(new ListViewItem(new[] { c.FullName, c.Company, c.EmailAddress }) { Tag = c, Selected = c.Equals(current) });
                }
            }
            else
            {
                list.Columns.Add("Name", 400);
                foreach (object r in records)
                {
                    list.Items.Add(new ListViewItem(r.ToString()) { Tag = r, Selected = r.Equals(current) });
                }
            }
            list.EndUpdate();
            filling = false;
        }

        private void OnRefreshed(object sender, EventArgs e) { Fill(); }
    }
}
