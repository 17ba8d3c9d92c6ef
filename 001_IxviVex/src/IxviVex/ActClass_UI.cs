/*
 * Wraps the host desktop application's user interface for an add-in: it adds, finds, renames,
 * enables, hides and removes menu items and toolbar buttons by their command URN, fills combo
 * boxes from opportunity processes, pick lists, users and companies, and adds, finds or selects
 * tabs on views. Menu items form a hierarchy through slash-separated URNs, so a new sub-item is
 * attached to the control whose URN is everything before its last slash, and an existing item with
 * the same URN is removed first. Much of the view work reaches non-public members of the host (the
 * "AllTabs" field, the view manager and internal view types) through reflection. The class keeps
 * three references taken in the constructor and shares them across all methods, so nothing works
 * until it is built from a connected ActClass2.
 */
#pragma warning disable 1591

namespace IxviVex
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Data;
    using System.Drawing;
    using System.Globalization;
    using System.IO;
    using System.Reflection;
    using System.Windows.Forms;
    
    using Act.Framework;
    using Act.Framework.Contacts;
    using Act.Framework.Companies;
    using Act.Framework.Opportunities;
    using Act.Framework.PickLists;
    using Act.Framework.Users;
    using Act.Shared;
    using Act.Shared.Collections;
    using Act.UI;
    using Act.UI.Core;
    using Act.UI.Correspondence;
    using Act.UI.LayoutDesigner;
    
    using IWshRuntimeLibrary;

    /// <summary>
    /// Holds no state of its own beyond the three host references; every menu, toolbar and tab
    /// method looks its target up afresh in the host's command bar collections or the view each
    /// time it is called, so nothing is cached between calls.
    /// </summary>
    public class ActClass_UI
    {
        /// <summary>
        /// Command URNs used to name menu items and commands; a URN's slash-separated path places
        /// it in the menu tree, and get_ParentURN derives the parent from it, e.g. URN_NewContact's
        /// parent is "company.urn/show/new_company".
        /// </summary>
        public static string URN_Menu = "Quotes4act!.urn";
        public static string URN_GroupMenu = "group.urn";
        public static string URN_GroupLookupMenu = "group.urn/lookup";
        public static string URN_Lookup_ByExample_Groups = "group.urn/lookup/lookup_by_example";
        public static string URN_DuplicateGroup = "group.urn/show/duplicate_group";
        public static string URN_CompanyMenu = "company.urn";
        public static string URN_ContactFromCompany = "company.urn/show/contacts/contact";
        public static string URN_NewCompany = "company.urn/show/new_company";
        public static string URN_NewDivision = "company.urn/show/new_division";
        public static string URN_DuplicateCompany = "company.urn/show/duplicate_company";
        public static string URN_NewContact = "company.urn/show/new_company/new_contact";
        public static string URN_DuplicateContact = "company.urn/show/duplicate_contact";
        public static string URN_OpportunityMenu = "opportunity.urn";
        public static string URN_NewOpportunity = "company.urn/show/new_opportunity";
        public static string URN_OpportunityLookupMenu = "opportunity.urn/lookup";
        public static string URN_OpportunityAddProduct = "opportunity.urn/show/opportunity_products/add_product";
        public static string URN_OpportunityProductList = "opportunity.urn/show/opportunity_products/product_list_by";
        public static string URN_DuplicateOpportunity = "opportunity.urn/show/duplicate_opportunity";
        public static string URN_ReportsMenu = "reports.urn";
        public static string URN_ToolsMenu = "tools.urn";
        public static string URN_EditReplace = "tools.urn/replace";
        public static string URN_EditSwap = "tools.urn/swap";
        public static string URN_EditCopy = "tools.urn/copy";
        public static string URN_WriteMenu = "correspodence.urn";
        public static string URN_WriteEmail = "correspodence.urn/email";
        public static string URN_LookupMenu = "correspondence.urn/lookup";
        public static string URN_Lookup_ByExample_Contact = "contact.urn/lookup/lookup_by_example";

        /// <summary>
        /// The add-in's connection object; supplies the framework, the desktop application and
        /// helpers such as Opportunities and Companies.
        /// </summary>
        private ActClass2 actapp;
        /// <summary>
        /// Data framework taken from actapp.Framework; used here for pick list lookups and for
        /// turning one contact into a contact list.
        /// </summary>
        private ActFramework actfwk;
        /// <summary>
        /// Desktop application whose Explorer command bars, current view, layout and correspondence
        /// managers all the UI methods act on.
        /// </summary>
        private Act.UI.ActApplication actdsktp;

        /// <summary>
        /// The framework and desktop references are copied once here; if the connection object
        /// later exposes different instances, this wrapper keeps using the ones it captured.
        /// </summary>
        public ActClass_UI(ActClass2 _ActClass2)
        {
            // Cleared before the assignment below, which overwrites it with actapp.actapp.
            actdsktp = null;
            actapp = _ActClass2;
            actfwk = actapp.Framework;
            actdsktp = actapp.actapp;
        }

        /// <summary>
        /// Looks the item up by URN in the "Menu Bar" collection and does nothing when no control
        /// is found, so callers may pass URNs that were never created.
        /// </summary>
        public virtual void enable_MenuItem(string _URN, bool _Enabled)
        {
            if (actdsktp.Explorer.CommandBarCollection["Menu Bar"].ControlCollection[_URN] != null)
            {
                actdsktp.Explorer.CommandBarCollection["Menu Bar"].ControlCollection[_URN].Enabled = _Enabled;
            }
        }

        /// <summary>
        /// Sets IsVisible rather than removing the control, so a hidden item keeps its command
        /// registration and can be shown again by passing true.
        /// </summary>
        public virtual void hide_MenuItem(string _URN, bool _Visible)
        {
            if (actdsktp.Explorer.CommandBarCollection["Menu Bar"].ControlCollection[_URN] != null)
            {
                actdsktp.Explorer.CommandBarCollection["Menu Bar"].ControlCollection[_URN].IsVisible = _Visible;
            }
        }

        /// <summary>
        /// The found control is cast to CommandBarButton, so the URN must name a button; any other
        /// control type makes the cast throw InvalidCastException.
        /// </summary>
        public virtual void check_MenuItem(string _URN, bool _Checked)
        {
            if (actdsktp.Explorer.CommandBarCollection["Menu Bar"].ControlCollection[_URN] != null)
            {
                ((CommandBarButton) actdsktp.Explorer.CommandBarCollection["Menu Bar"].ControlCollection[_URN]).Checked =
                    _Checked;
            }
        }

        /// <summary>
        /// Also used by new_MenuItem and remove_MenuItem to find the control that owns a sub-item.
        /// A URN ending in a slash, such as "tools.urn/", yields "tools.urn".
        /// </summary>
        public string get_ParentURN(string _URN)
        {
            // Everything before the last slash, e.g. "company.urn/show/new_company" gives
            // "company.urn/show". A URN with no slash has no parent: "".
            return _URN.LastIndexOf("/") < 0 ? "" : _URN.Substring(0, _URN.LastIndexOf("/"));
        }

        /// <summary>
        /// Checks only the "Menu Bar" collection; toolbar buttons are checked with
        /// exists_ToolbarItem.
        /// </summary>
        public bool exists_MenuItem(string _URN)
        {
            return (this.actdsktp.Explorer.CommandBarCollection["Menu Bar"].ControlCollection[_URN] != null);
        }

        /// <summary>
        /// The toolbar is picked by its name in the Explorer command bar collection, then the
        /// button by its URN inside it.
        /// </summary>
        public bool exists_ToolbarItem(string _URN, string _ToolbarName)
        {
            return (this.actdsktp.Explorer.CommandBarCollection[_ToolbarName].ControlCollection[_URN] != null);
        }

        /// <summary>
        /// Shorthand for a top-level menu in the "Main Menu" category with no icon file.
        /// </summary>
        public void new_Menu(string _URN, string _MenuText)
        {
            new_Menu(_URN, _MenuText, "Main Menu", "");
        }

        public void new_Menu(string _URN, string _MenuText, string _Category)
        {
            new_Menu(_URN, _MenuText, _Category, "");
        }

        /// <summary>
        /// Creates a top-level entry on the Menu Bar; no command handler is registered here, so use
        /// the overload taking a CommandHandler when the entry must respond to clicks.
        /// </summary>
        public void new_Menu(string _URN, string _MenuText, string _Category, string _IconFilename)
        {
            /*
             * 
             * Add a sub-menu Item under the app menu bar
             * 
             */

            CommandBar cModuleMenu;
            CommandBarButton m = null;

            // Removing first means calling this again with the same URN replaces the entry instead
            // of adding a second one.
            if (exists_MenuItem(_URN))
            {
                // so remove it!
                remove_MenuItem(_URN);
            }

            // The new control goes straight into the Menu Bar's own collection, not under a
            // parent, which is what makes it top-level.
            cModuleMenu = actdsktp.Explorer.CommandBarCollection["Menu Bar"];

            // The display text doubles as the tooltip, and the control is typed as a menu so it
            // can hold sub-items added later by new_MenuItem.
            m = new CommandBarButton(_MenuText, _MenuText, null, _URN, null, null, _Category);
            m.DisplayStyle = CommandBarControl.ItemDisplayStyle.Image;
            m.ControlType = CommandBarControl.CommandType.Menu;
            m.Checked = false;

            // A failed add leaves no entry; the error is only shown as a dialog when the process
            // runs interactively, so a non-interactive run does not block on a message box.
            try
            {
                cModuleMenu.ControlCollection.Add(m);
            }
            catch (Exception ex)
            {
                if (Environment.UserInteractive == true)
                    MessageBox.Show("Could not create new menu/command bar button: " + ex.Message, ex.GetType().ToString());
            }
        }

        /// <summary>
        /// Same as the four-argument overload, but also registers the handler for this URN before
        /// the control is added.
        /// </summary>
        public void new_Menu(string _URN, string _MenuText, string _Category, string _IconFilename,
            CommandHandler _Handler, bool _IncludeSeparatorAbove)
        {
            CommandBar cModuleMenu;
            CommandBarButton m = null;

            if (exists_MenuItem(_URN))
            {
                // so remove it!
                remove_MenuItem(_URN);
            }

            cModuleMenu = actdsktp.Explorer.CommandBarCollection["Menu Bar"];
            m = new CommandBarButton(_MenuText, _MenuText, null, _URN, null, null, _Category);
            m.DisplayStyle = CommandBarControl.ItemDisplayStyle.Image;
            m.ControlType = CommandBarControl.CommandType.Menu;
            m.Checked = false;

            // With RegisterType.Always the command is registered regardless of the current view; a
            // null handler leaves the URN without a command.
            if (_Handler != null)
            {
                actdsktp.RegisterCommand(_URN, new CommandHandler(_Handler), RegisterType.Always);
            }

            try
            {
                cModuleMenu.ControlCollection.Add(m);
            }
            catch (Exception ex)
            {
                if (Environment.UserInteractive == true)
                    MessageBox.Show("Could not create new menu/command bar button: " + ex.Message,
                                    ex.GetType().ToString());
            }
        }

        /// <summary>
        /// Convenience form with no icon, enabled, and appended at the end of the parent's
        /// sub-items (-1 means no position).
        /// </summary>
        public bool new_MenuItem(string _URN, string _MenuText, string _ToolTip, CommandHandler _Handler,
            bool _IncludeSeparatorAbove)
        {
            return new_MenuItem(_URN, _MenuText, _ToolTip, _Handler, _IncludeSeparatorAbove, null, true, -1);
        }

        /// <summary>
        /// Loads the icon from a file and forwards to the main overload. A null or empty path, a
        /// missing file, or a file that cannot be read as an icon all leave the icon null, so the
        /// item is still created but shown as text only.
        /// </summary>
        public bool new_MenuItem(string _URN, string _MenuText, string _ToolTip, CommandHandler _Handler,
            bool _IncludeSeparatorAbove, string iconfile)
        {
            Icon i = null;

            // File.Exists returns false for a null path, so a null iconfile is handled here
            // without a separate null check.
            if ((iconfile != "") && (File.Exists(iconfile)))
            {
                try
                {
                    i = new Icon(iconfile);
                }
                catch
                {
                }
            }

            return new_MenuItem(_URN, _MenuText, _ToolTip, _Handler, _IncludeSeparatorAbove, i, true, -1);
        }

        /// <summary>
        /// Main sub-item builder: it replaces any item with the same URN, finds the parent by the
        /// URN's prefix, chooses text or image-and-text display, registers the handler, inserts the
        /// button and optionally disables it. It returns true only when the button was added; false
        /// means the parent was missing or an exception occurred.
        /// </summary>
        public bool new_MenuItem(string _URN, string _MenuText, string _ToolTip, CommandHandler _Handler,
            bool _IncludeSeparatorAbove, Icon _Icon, bool _Enabled = true, int? _Position = null)
        {
            CommandBarControl cParent;
            CommandBarButton m = null;

            // Replacing an existing item also revokes its old command through remove_MenuItem, so
            // the handler registered below is the only one for this URN.
            if (exists_MenuItem(_URN))
            {
                // so remove it!
                remove_MenuItem(_URN);
            }

            // Find collection for the submenu, which is the parent of the calling sub-menu button.
            cParent = actdsktp.Explorer.CommandBarCollection["Menu Bar"].ControlCollection[get_ParentURN(_URN)];

            // When no control answers to the parent URN nothing is created and no handler is
            // registered; for example "tools.urn/mytool" needs an existing "tools.urn" entry.
            if (cParent != null)
            {
                CommandBarControl.ItemDisplayStyle calculatedDisplayStyle =
                    CommandBarControl.ItemDisplayStyle.Text;

                // Without an icon the item shows its label only; passing an icon switches to label
                // plus icon.
                if (_Icon != null)
                {
                    // if icon is supplied then show both the label and the icon
                    calculatedDisplayStyle = CommandBarControl.ItemDisplayStyle.ImageAndText;
                }

                try
                {
                    // The separator flag is handed to the button constructor so the line is drawn
                    // above this item.
                    m = new CommandBarButton(_MenuText, _ToolTip, null, _URN, _Icon, calculatedDisplayStyle,
                                              _IncludeSeparatorAbove);

                    if (_Handler != null)
                    {
                        actdsktp.RegisterCommand(_URN, new CommandHandler(_Handler), RegisterType.Always);
                    }

                    // A non-negative position inserts at that index among the parent's sub-items,
                    // e.g. 0 makes it the first entry; null or -1 appends it.
                    if (_Position.HasValue && _Position.Value > -1)
                    {
                        cParent.AddSubItem(m, _Position.Value);
                    }
                    else
                    {
                        cParent.AddSubItem(m);
                    }

                    // Disabling happens after insertion because enable_MenuItem finds the item by
                    // its URN in the Menu Bar, which only succeeds once the button has been added.
                    if (!_Enabled)
                    {
                        enable_MenuItem(_URN, _Enabled);
                    }

                    return true;
                }
                catch (Exception ex)
                {
                    if (Environment.UserInteractive == true)
                        MessageBox.Show(ex.Message + ". Type: " + ex.GetType().ToString() + ".",
                                        "ERROR!", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                }
            }

            // Reached when the parent was not found or the creation above threw.
            return false;
        }

        /// <summary>
        /// Returns null both when the URN is not found and when the lookup throws, so callers
        /// cannot tell the two cases apart.
        /// </summary>
        public virtual CommandBarControl get_MenuItem(string _URN)
        {
            try
            {
                if (actdsktp.Explorer.CommandBarCollection["Menu Bar"].ControlCollection[_URN] != null)
                {
                    return actdsktp.Explorer.CommandBarCollection["Menu Bar"].ControlCollection[_URN];
                }
            }
            catch
            {
            }

            return null;
        }

        /// <summary>
        /// Errors, such as an unknown toolbar name, are swallowed and the call does nothing.
        /// </summary>
        public virtual void enable_ToolBarButton(string _URN, string _Toolbar, bool _Enabled)
        {
            try
            {
                if (actdsktp.Explorer.CommandBarCollection[_Toolbar].ControlCollection[_URN] != null)
                {
                    actdsktp.Explorer.CommandBarCollection[_Toolbar].ControlCollection[_URN].Enabled = _Enabled;
                }
            }
            catch
            {
            }
        }

        public virtual void hide_ToolBarButton(string _URN, string _Toolbar, bool _Visible)
        {
            try
            {
                if (actdsktp.Explorer.CommandBarCollection[_Toolbar].ControlCollection[_URN] != null)
                {
                    actdsktp.Explorer.CommandBarCollection[_Toolbar].ControlCollection[_URN].IsVisible = _Visible;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Changes only the displayed text; the URN and the registered command are unchanged.
        /// </summary>
        public virtual void rename_MenuItem(string _URN, string _NewName)
        {
            if (actdsktp.Explorer.CommandBarCollection["Menu Bar"].ControlCollection[_URN] != null)
            {
                actdsktp.Explorer.CommandBarCollection["Menu Bar"].ControlCollection[_URN].Text = _NewName;
            }
        }

        /// <summary>
        /// The text and tooltip are set together to the same new name.
        /// </summary>
        public virtual void rename_ToolbarItem(string _URN, string _ToolbarName, string _NewName)
        {
            if (actdsktp.Explorer.CommandBarCollection[_ToolbarName].ControlCollection[_URN] != null)
            {
                // Layout is suspended so the toolbar arranges its buttons once, after both the
                // text and the tooltip have changed, instead of after each change.
                actdsktp.Explorer.CommandBarCollection[_ToolbarName].SuspendLayout();
                actdsktp.Explorer.CommandBarCollection[_ToolbarName].ControlCollection[_URN].Text = _NewName;
                actdsktp.Explorer.CommandBarCollection[_ToolbarName].ControlCollection[_URN].ToolTip = _NewName;
                actdsktp.Explorer.CommandBarCollection[_ToolbarName].ResumeLayout();
            }
        }

        /// <summary>
        /// Builds a toolbar button from an icon file path and adds it to the named toolbar. Unlike
        /// new_MenuItem it neither registers a command nor removes an existing button with the same
        /// URN.
        /// </summary>
        public virtual bool new_ToolBarButton(string _Urn, string _ToolbarName, string _Text, string _Tooltip,
            bool _IncludeSeparator, string _Iconfile,
            CommandBarControl.ItemDisplayStyle _DisplayStyle = CommandBarControl.ItemDisplayStyle.Text)
        {
            CommandBar theToolbar;
            Icon icon = null;
            CommandBarControl.ItemDisplayStyle style = _DisplayStyle;
            // An empty path or a missing file means no icon and the button uses the given display
            // style; a file that exists but cannot be loaded stops the method with false.
            if ((_Iconfile != "") && (File.Exists(_Iconfile)))
            {
                try
                {
                    icon = new Icon(_Iconfile);
                }
                catch (Exception ex)
                {
                    if (Environment.UserInteractive == true)
                        MessageBox.Show("Cannot create new icon from file " + _Iconfile + " for toolbar item " + _Text +
                                        ": " + ex.Message, ex.GetType().ToString());
                    return false;
                }
            }

            theToolbar = actdsktp.Explorer.CommandBarCollection[_ToolbarName];
            CommandBarButton newMenuButton = new CommandBarButton(_Text, _Tooltip, null, _Urn, icon, style,
                                                                   _IncludeSeparator);

            // The button object is created before this check, but it is only added when the named
            // toolbar exists.
            if (theToolbar == null)
            {
                return false; // do not rely on Try because it takes too long to return execution.
            }

            theToolbar.ControlCollection.Add(newMenuButton);

            return true;
        }

        /// <summary>
        /// Takes an already loaded icon, so there is no file step; the display style is used
        /// exactly as passed.
        /// </summary>
        public virtual bool new_ToolBarButton(string _Urn, string _ToolbarName, string _Text, string _Tooltip,
            bool _IncludeSeparator, Icon _Icon, CommandBarControl.ItemDisplayStyle _DisplayStyle)
        {
            CommandBar theToolbar;
            CommandBarControl.ItemDisplayStyle style = CommandBarControl.ItemDisplayStyle.Text;
            style = _DisplayStyle;

            theToolbar = actdsktp.Explorer.CommandBarCollection[_ToolbarName];
            CommandBarButton newMenuButton = new CommandBarButton(_Text, _Tooltip, null, _Urn, _Icon, style,
                                                                   _IncludeSeparator);

            if (theToolbar == null)
            {
                return false; // do not rely on Try because it takes too long to return execution.
            }

            theToolbar.ControlCollection.Add(newMenuButton);

            return true;
        }

        /// <summary>
        /// Removes a top-level Menu Bar entry found with Find; any failure, including a URN that is
        /// not present, is swallowed. The command registered for the URN is not revoked here.
        /// </summary>
        public void remove_Menu(string _URN)
        {
            try
            {
                CommandBar cModuleMenu = actdsktp.Explorer.CommandBarCollection["Menu Bar"];
                // Find searches the Menu Bar collection by URN, unlike the indexer used by the
                // other methods.
                CommandBarControl cItem = cModuleMenu.ControlCollection.Find(_URN);
                cModuleMenu.ControlCollection.Remove(cItem);
            }
            catch
            {
            }
        }

        // Find and return a menu item from the Menu Bar collection,
        // given the Command URN.
        public Act.UI.Core.CommandBarControl GetMenuItem(string URN)
        {
            // Walks the Menu Bar's top-level controls and their sub-item trees depth-first and
            // returns the first control whose Command equals the URN, or null.
            CommandBarControls cCommands = actdsktp.Explorer.CommandBarCollection["Menu Bar"].ControlCollection;

            foreach (CommandBarControl item in cCommands)
            {
                // check to see if the top-level item is what we're looking for.
                if (item.Command == URN)
                {
                    return item;
                }
                else
                {
                    // check sub-items
                    if (item.SubItems != null && item.SubItems.Length > 0)
                    {
                        CommandBarControl found = GetMenuItem(URN, item.SubItems);
                        if (found != null)
                        {
                            return found;
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Recursive helper for the walk above. At this level the URN's trailing slashes are
        /// trimmed before comparing, so "tools.urn/copy/" matches a sub-item whose command is
        /// "tools.urn/copy", while the top-level check compares the URN as given.
        /// </summary>
        public Act.UI.Core.CommandBarControl GetMenuItem(string URN, CommandBarControl[] items)
        {
            if (items != null)
            {
                foreach (CommandBarControl item in items)
                {
                    // TrimEnd removes every trailing slash, so "a/b//" is compared as "a/b".
                    if (item.Command == URN.TrimEnd('/'))
                    {
                        return item;
                    }
                    else
                    {
                        // check sub-items
                        if (item.SubItems != null && item.SubItems.Length > 0)
                        {
                            CommandBarControl found = GetMenuItem(URN, item.SubItems);
                            if (found != null)
                            {
                                return found;
                            }
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Removes a menu item that has no toolbar twin.
        /// </summary>
        public void remove_MenuItem(string urn)
        {
            this.remove_MenuItem(urn, false, "");
        }

        public void remove_MenuItem(string urn, bool toolbar)
        {
            this.remove_MenuItem(urn, toolbar, "");
        }

        /// <summary>
        /// Revokes the URN's command, detaches the item from its parent menu and, when asked, also
        /// removes the toolbar button with the same URN from the named toolbar. Every failure is
        /// swallowed, so removing something that does not exist is a silent no-op.
        /// </summary>
        public void remove_MenuItem(string _URN, bool _hasToolbarButton, string _ToolbarName)
        {
            try
            {
                // The command is revoked first, so even if the control cannot be removed below,
                // the URN no longer runs a handler.
                actdsktp.RevokeCommand(_URN);
                CommandBarControl cItem = actdsktp.Explorer.CommandBarCollection["Menu Bar"].ControlCollection[_URN];

                // The parent is found by the URN's prefix; if that lookup gives no control,
                // calling RemoveSubItem on it throws and the catch below takes over.
                try
                {
                    actdsktp.Explorer.CommandBarCollection["Menu Bar"].ControlCollection[get_ParentURN(_URN)].
                             RemoveSubItem(cItem);
                }
                catch
                {
                    // Fallback for items that sit directly in the Menu Bar collection rather than
                    // under a parent.
                    actdsktp.Explorer.CommandBarCollection["Menu Bar"].ControlCollection.Remove(cItem);
                }

                if (_hasToolbarButton)
                {
                    // false is passed because the command for this URN was already revoked above.
                    this.remove_ToolbarItem(_URN, _ToolbarName, false);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Removes a button from the named toolbar when it exists; the command is revoked only when
        /// _RevokeCommand is true, so a menu item sharing the same URN keeps working otherwise.
        /// </summary>
        public void remove_ToolbarItem(string _URN, string _ToolbarName, bool _RevokeCommand)
        {
            try
            {
                if (exists_ToolbarItem(_URN, _ToolbarName))
                {
                    if (_RevokeCommand)
                    {
                        actdsktp.RevokeCommand(_URN);
                    }

                    CommandBarControl cItem = actdsktp.Explorer.CommandBarCollection[_ToolbarName].ControlCollection[_URN];
                    actdsktp.Explorer.CommandBarCollection[_ToolbarName].ControlCollection.Remove(cItem);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Lists every stage of every opportunity process as one entry, so a stage can be picked
        /// across processes. Items are appended after any existing ones unless clearing is
        /// requested.
        /// </summary>
        public void fillComboBoxWith_OpportunityProcessAndStages(ref ComboBox _Cmb, bool _ClearCurrentValues, string _SelectedValue)
        {
            if (_ClearCurrentValues)
            {
                _Cmb.Items.Clear();
            }

            // for all opportunity processes...

            foreach (Process p in actapp.Framework.StageManager.Processes)
            {
                // get the sales stages which match the opportunity process
                foreach (Stage s in p.Stages)
                {
                    // The text shown is "process: stage", e.g. a process "Sales" with a stage
                    // "Qualify" becomes "Sales: Qualify", and the Stage object is stored with it.
                    _Cmb.Items.Add(new ListItem(string.Format("{0}: {1}", p.Name, s.Name), s));
                }
            }

            // Display and value are bound to members named Value and ID of the added items; this
            // is set after the items are added.
            _Cmb.DisplayMember = "Value";
            _Cmb.ValueMember = "ID";
        }

        /// <summary>
        /// Looks the process up by name and forwards to the overload that takes the Process object.
        /// </summary>
        public void fillComboBoxWith_OpportunityStages(string _ProcessName, ref ComboBox _Cmb, bool _ClearCurrentValues, string _SelectedValue)
        {
            Process p = actapp.Opportunities.getProcess(_ProcessName);
            fillComboBoxWith_OpportunityStages(p, ref _Cmb, _ClearCurrentValues, _SelectedValue);
        }

        /// <summary>
        /// Adds the Stage objects themselves, shown by their Name, then selects the first stage
        /// whose text starts with _SelectedValue.
        /// </summary>
        public void fillComboBoxWith_OpportunityStages(Process _Process, ref ComboBox _Cmb, bool _ClearCurrentValues, string _SelectedValue)
        {
            // if process is matched, display the stages for that process for the existing opp process.
            if (_ClearCurrentValues)
            {
                _Cmb.Items.Clear();
            }

            _Cmb.DisplayMember = "Name";
            // get the sales stages which match the opportunity process

            foreach (Stage s in _Process.Stages)
            {
                _Cmb.Items.Add(s);
            }

            // With a null or empty selection the current selection is left as it was.
            if (!string.IsNullOrEmpty(_SelectedValue))
            {
                // FindString matches a prefix without regard to case and returns -1 when nothing
                // matches, which clears the selection; e.g. "qual" selects "Qualify".
                _Cmb.SelectedIndex = _Cmb.FindString(_SelectedValue);
            }
        }

        /// <summary>
        /// Resolves the pick list by name through the framework and forwards to the overload taking
        /// the PickList; an unknown name gives a null list, which that overload ignores.
        /// </summary>
        public void fillComboBoxWith_PickListText(string _PickListName, ref ComboBox _Cmb, bool _ClearCurrentValues, bool _AddBlankEntry, string _SelectedValue)
        {
            fillComboBoxWith_PickListText(actfwk.PickLists.GetPickList(_PickListName), ref _Cmb, _ClearCurrentValues, _AddBlankEntry, _SelectedValue);
        }

        /// <summary>
        /// Adds each pick list value as a plain object and selects the entry whose text equals
        /// _SelectedValue exactly. When no such entry is found, a drop-down list selects by prefix
        /// instead, while an editable combo box gets the value as its text, so values outside the
        /// list can still be shown.
        /// </summary>
        public void fillComboBoxWith_PickListText(PickList _PickList, ref ComboBox _Cmb, bool _ClearCurrentValues, bool _AddBlankEntry, string _SelectedValue)
        {
            if (_PickList != null)
            {
                if (_ClearCurrentValues)
                {
                    _Cmb.Items.Clear();
                }

                // The blank entry goes first, at index 0 when the box was cleared, so a user can
                // choose no value.
                if (_AddBlankEntry)
                {
                    _Cmb.Items.Add("");
                }

                if (_PickList != null)
                {
                    foreach (PickListItem pli in _PickList.Items)
                    {
                        int index = _Cmb.Items.Add(pli.Value);
                        // The comparison is exact and case-sensitive; if two values match, the
                        // later one stays selected because each match overwrites SelectedIndex.
                        if ((pli.Value).ToString() == _SelectedValue)
                        {
                            _Cmb.SelectedIndex = index;
                        }
                    }
                }

                // A selection that already existed (when items were not cleared) also counts, so
                // the fallback below is skipped in that case.
                if (_Cmb.SelectedIndex == -1)
                {
                    // A DropDownList cannot hold free text, so the closest prefix match is used,
                    // or no selection when FindString returns -1.
                    if (_Cmb.DropDownStyle == ComboBoxStyle.DropDownList)
                    {
                        _Cmb.SelectedIndex = _Cmb.FindString(_SelectedValue);
                    }
                    else
                    {
                        // Editable styles keep the requested value as text even when it is not one
                        // of the items.
                        _Cmb.Text = _SelectedValue;
                    }
                }
            }
        }

        /// <summary>
        /// Same as fillComboBoxWith_PickListText but each entry shows the pick list value together
        /// with its description.
        /// </summary>
        public void fillComboBoxWith_PickListTextAndDescription(string _PickListName, ref ComboBox _Cmb, bool _ClearCurrentValues,
            bool _AddBlankEntry, string _SelectedValue)
        {
            fillComboBoxWith_PickListTextAndDescription(actfwk.PickLists.GetPickList(_PickListName), ref _Cmb, _ClearCurrentValues, _AddBlankEntry, _SelectedValue);
        }

        /// <summary>
        /// Entries are ListItem objects wrapping the PickListItem; the selection and fallback rules
        /// are the same as in fillComboBoxWith_PickListText, matching on the value alone.
        /// </summary>
        public void fillComboBoxWith_PickListTextAndDescription(PickList _PickList, ref ComboBox _Cmb, bool _ClearCurrentValues,
            bool _AddBlankEntry, string _SelectedValue)
        {
            if (_PickList != null)
            {
                if (_ClearCurrentValues)
                {
                    _Cmb.Items.Clear();
                }

                if (_AddBlankEntry)
                {
                    _Cmb.Items.Add("");
                }

                _Cmb.DisplayMember = "Value";
                _Cmb.ValueMember = "ID";

                if (_PickList != null)
                {
                    foreach (PickListItem pli in _PickList.Items)
                    {
                        // The shown text is "value: description", e.g. "NY: New York", while the
                        // exact-match test below uses only "NY".
                        int index = _Cmb.Items.Add(new ListItem(string.Format("{0}: {1}", pli.Value, pli.Description), pli));
                        if ((pli.Value).ToString() == _SelectedValue)
                        {
                            _Cmb.SelectedIndex = index;
                        }
                    }
                }

                if (_Cmb.SelectedIndex == -1)
                {
                    if (_Cmb.DropDownStyle == ComboBoxStyle.DropDownList)
                    {
                        _Cmb.SelectedIndex = _Cmb.FindString(_SelectedValue);
                    }
                    else
                    {
                        _Cmb.Text = _SelectedValue;
                    }
                }
            }
        }

        public void fillComboBoxWith_PickListItems(string _PickListName, ref ComboBox _Cmb, bool _ClearCurrentValues,
            bool _AddBlankEntry, string _SelectedValue)
        {
            fillComboBoxWith_PickListItems(actfwk.PickLists.GetPickList(_PickListName), ref _Cmb, _ClearCurrentValues, _AddBlankEntry, _SelectedValue);
        }

        /// <summary>
        /// Like the text-and-description overload but shows only the value; the PickListItem is
        /// still stored with each entry so callers can reach its other fields.
        /// </summary>
        public void fillComboBoxWith_PickListItems(PickList _PickList, ref ComboBox _Cmb, bool _ClearCurrentValues, bool _AddBlankEntry, string _SelectedValue)
        {
            if (_PickList != null)
            {
                if (_ClearCurrentValues)
                {
                    _Cmb.Items.Clear();
                }

                if (_AddBlankEntry)
                {
                    _Cmb.Items.Add("");
                }

                _Cmb.DisplayMember = "Value";
                _Cmb.ValueMember = "ID";

                if (_PickList != null)
                {
                    foreach (PickListItem pli in _PickList.Items)
                    {
                        // Formatting with "{0}" turns the value into its string form for display.
                        int index = _Cmb.Items.Add(new ListItem(string.Format("{0}", pli.Value), pli));
                        if ((pli.Value).ToString() == _SelectedValue)
                        {
                            _Cmb.SelectedIndex = index;
                        }
                    }
                }

                if (_Cmb.SelectedIndex == -1)
                {
                    if (_Cmb.DropDownStyle == ComboBoxStyle.DropDownList)
                    {
                        _Cmb.SelectedIndex = _Cmb.FindString(_SelectedValue);
                    }
                    else
                    {
                        _Cmb.Text = _SelectedValue;
                    }
                }
            }
        }

        /// <summary>
        /// Binds the combo box directly to the framework's user array, shown by Fullname; binding
        /// through DataSource replaces any items already in the box.
        /// </summary>
        public void fillComboBoxWith_UserRecords(ref ComboBox _Cmb, User _SelectedUser)
        {
            User[] lUsers = actapp.Framework.Users.Users;
            _Cmb.DataSource = lUsers;
            _Cmb.DisplayMember = "Fullname";

            if (_SelectedUser != null)
            {
                // The selection is made by matching the passed object against the bound users; a
                // null user leaves the binding's default selection.
                _Cmb.SelectedItem = _SelectedUser;
            }
        }

        /// <summary>
        /// Binds all companies, sorted by name, to the combo box and shows their Name.
        /// </summary>
        public void fillComboBoxWith_CompanyRecords(ref ComboBox CMB, Company SELECTEDCOMPANY)
        {
            // The sort criterion comes from the connection object's company helper.
            CompanyList cl = actapp.Framework.Companies.GetCompanies(actapp.Companies.SortBy_CompanyName);
            // When no companies are returned the combo box is left untouched, including any data
            // source it already had.
            if (cl != null && cl.Count > 0)
            {
                CMB.DataSource = cl;
                CMB.DisplayMember = "Name";
                if (SELECTEDCOMPANY != null)
                {
                    CMB.SelectedItem = SELECTEDCOMPANY;
                }
            }
        }

        /// <summary>
        ///     Add a custom Tab Page to the Current View Tabs collection.
        /// </summary>
        /// <param name="_TabPage"></param>
        public void addTabTo_CurrentView(TabPage _TabPage)
        {
            // Lets the host's layout designer place the tab in the current layout, unlike the
            // overloads below that insert into the view's tab control themselves.
            actdsktp.UILayoutDesignerManager.AddTabToCurrentLayout(_TabPage);
        }

        /// <summary>
        ///     Add a custom Tab Page to the Current View Tabs collection.
        /// </summary>
        /// <param name="_TabPage"></param>
        /// <param name="_Position"></param>
        public void addTabTo_CurrentView(TabPage _TabPage, int _Position)
        {
            // Resolves the current view and delegates to the position-based addTabTo_View.
            addTabTo_View(actdsktp.CurrentView, _TabPage, _Position);
        }

        /// <summary>
        /// Reads the view's non-public "AllTabs" field by reflection and inserts the page at the
        /// given index; a null view, or a field value that is not a TabControl, does nothing.
        /// </summary>
        public void addTabTo_View(IView _View, TabPage _TabPage, int _Position)
        {
            if (_View != null)
            {
                // The field is looked up on the view's runtime type, so it has to be declared on
                // that type for the lookup to find it.
                Type t = (_View).GetType();
                TabControl tabControl = t.InvokeMember("AllTabs",
                                                        BindingFlags.Instance | BindingFlags.NonPublic |
                                                        BindingFlags.GetField, null, _View,
                                                        new object[] { }) as TabControl;

                // The "as" cast above yields null when the field does not hold a TabControl, which
                // is checked here.
                if (tabControl != null)
                {
                    // add the new tab to the current view!
                    tabControl.TabPages.Insert(_Position, _TabPage);
                }
            }
        }

        /// <summary>
        ///     Add a custom Tab Page to the given view, after the tab with the given name.
        /// </summary>
        /// <param name="_View"></param>
        /// <param name="_TabPage"></param>
        /// <param name="_AfterTabNamed"></param>
        public void addTabTo_View(IView _View, TabPage _TabPage, string _AfterTabNamed)
        {
            if (_View != null)
            {
                Type t = (_View).GetType();
                TabControl tabControl = t.InvokeMember("AllTabs",
                                                        BindingFlags.Instance | BindingFlags.NonPublic |
                                                        BindingFlags.GetField, null, _View,
                                                        new object[] { }) as TabControl;

                if (tabControl != null)
                {
                    // Walks the tabs in order and inserts after the first one whose text equals
                    // _AfterTabNamed exactly; e.g. with tabs "Notes", "History" and "Notes" as the
                    // name, the new page lands at index 1.
                    if (tabControl.TabPages.Count > 0)
                    {
                        for (int i = 0; i < tabControl.TabPages.Count; i++)
                        {
                            // The match is on the visible tab text and is case-sensitive.
                            if (tabControl.TabPages[i].Text == _AfterTabNamed)
                            {
                                tabControl.TabPages.Insert(i + 1, _TabPage);
                                return;
                            }
                        }
                    }

                    // add the new tab to the current view!
                    tabControl.TabPages.Add(_TabPage);
                }
            }
        }

        /// <summary>
        /// Uses the same "AllTabs" reflection lookup as the add methods; the page is removed from
        /// the tab control if present.
        /// </summary>
        public void removeTabFrom_View(IView _View, TabPage _TabPage)
        {
            if (_View != null)
            {
                Type t = (_View).GetType();
                TabControl tabControl = t.InvokeMember("AllTabs",
                                                        BindingFlags.Instance | BindingFlags.NonPublic |
                                                        BindingFlags.GetField, null, _View,
                                                        new object[] { }) as TabControl;

                if (tabControl != null)
                {
                    // remove the new tab from the current view!
                    tabControl.TabPages.Remove(_TabPage);
                }
            }
        }

        /// <summary>
        /// Selects the first tab whose text equals _TabName; if none matches the current tab stays
        /// selected. _View must be a form that declares the non-public "AllTabs" field.
        /// </summary>
        public void set_ActiveTAB(string _TabName, Form _View)
        {
            Type t = _View.GetType();
            TabControl tabControl = t.InvokeMember("AllTabs",
                                                    BindingFlags.Instance | BindingFlags.NonPublic |
                                                    BindingFlags.GetField, null, _View,
                                                    new object[] { }) as TabControl;
            if (tabControl != null)
            {
                // The loop stops at the first match, so when several tabs share a name the
                // earliest one is chosen.
                foreach (TabPage tp in tabControl.TabPages)
                {
                    if (tp.Text == _TabName)
                    {
                        tabControl.SelectedTab = tp;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the text of the selected tab, or an empty string when no tab control is found
        /// through "AllTabs".
        /// </summary>
        public string get_ActiveTAB(Form _View)
        {
            Type t = _View.GetType();
            TabControl tabControl = t.InvokeMember("AllTabs",
                                                    BindingFlags.Instance | BindingFlags.NonPublic |
                                                    BindingFlags.GetField, null, _View,
                                                    new object[] { }) as TabControl;
            if (tabControl != null)
            {
                // This text is what GetSelectedDocuments compares with "Document Viewer" and
                // "Broadcasting".
                return tabControl.SelectedTab.Text;
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Returns the view's tab control from the non-public "AllTabs" field, or null when the
        /// field value is not a TabControl.
        /// </summary>
        public TabControl get_TabControl(Form _View)
        {
            Type t = _View.GetType();
            TabControl tabControl = t.InvokeMember("AllTabs",
                                                    BindingFlags.Instance | BindingFlags.NonPublic |
                                                    BindingFlags.GetField, null, _View,
                                                    new object[] { }) as TabControl;
            return tabControl;
        }

        /// <summary>
        /// Returns the first tab page whose text equals _TabText exactly, or null.
        /// </summary>
        public TabPage get_TabPage(Form _View, string _TabText)
        {
            Type t = _View.GetType();
            TabControl tabControl = t.InvokeMember("AllTabs",
                                                    BindingFlags.Instance | BindingFlags.NonPublic |
                                                    BindingFlags.GetField, null, _View,
                                                    new object[] { }) as TabControl;
            if (tabControl != null)
            {
                foreach (TabPage tp in tabControl.TabPages)
                {
                    if (tp.Text == _TabText)
                    {
                        return tp;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Same search as get_TabPage but also reports the page's index, e.g. the third tab gives
        /// 2.
        /// </summary>
        public TabPage get_TabPage(Form _View, string _TabName, out int _PageIndex)
        {
            // Set before anything else so the out value is -1 whenever no page is found.
            _PageIndex = -1;
            Type t = _View.GetType();
            TabControl tabControl = t.InvokeMember("AllTabs",
                                                    BindingFlags.Instance | BindingFlags.NonPublic |
                                                    BindingFlags.GetField, null, _View,
                                                    new object[] { }) as TabControl;
            if (tabControl != null)
            {
                for (int j = 0; j < tabControl.TabPages.Count; j++)
                {
                    if (tabControl.TabPages[j].Text == _TabName)
                    {
                        _PageIndex = j;
                        return tabControl.TabPages[j];
                    }
                }
            }

            return null;
        }

        /// <summary>
        ///     Display a custom IView that is not part of the base application.
        /// </summary>
        /// <param name="view"></param>
        public void showCustomView(IView view)
        {
            // Institute a 'simple' ViewAgent which perform nothing when 
            // Feedback or Add-in line items are clicked (items which must be handled
            // with that special Feedback and Add-in view.
            object ret = null;
            // The steps below depend on each other: a view agent is created first, the wrapper
            // needs it, the wrapper is registered under the view's display name, and only a
            // created wrapper is shown.
            Type _type;
            ViewAgent viewAgent = null;

            // All internal types are created from the assembly that defines the desktop
            // application's runtime type.
            _type = actdsktp.GetType();

            // Assembly.CreateInstance returns null when the named type is not found, so the whole
            // method then does nothing.
            viewAgent = (ViewAgent) _type.Assembly.CreateInstance(
                "Act.Application.TodayHomePage.ViewAgentGeneral",
                true,
                BindingFlags.Instance | BindingFlags.NonPublic,
                null,
                new object[] { this.actdsktp },
                CultureInfo.CurrentCulture,
                null);


            // Any exception while building the wrapper or registering it is swallowed; if the
            // wrapper was already built, it is still shown below.
            if (viewAgent != null)
            {
                try
                {
                    /// Allocate an instance of ViewWrapper, which encapsulates the custom view.
                    ret = _type.Assembly.CreateInstance(
                        "Act.Application.TodayHomePage.ViewWrapper",
                        true,
                        BindingFlags.Instance | BindingFlags.NonPublic,
                        null,
                        new object[] { view, view.InterfaceDisplayName(), viewAgent, view.GetCommandBarCollection(), view.InterfaceDisplayName() },
                        CultureInfo.CurrentCulture,
                        null);

                    /// Add the custom view to the application's viewlist
                    ViewManager vman =
                        (ViewManager)
                        _type.GetProperty("ViewMgr", BindingFlags.Instance | BindingFlags.NonPublic).
                              GetValue(this.actdsktp, null);
                    ((Hashtable)vman.GetType().GetField("NameTypeXref", BindingFlags.Instance | BindingFlags.NonPublic).
                                    GetValue(vman)).
                        Add(view.InterfaceDisplayName(), ret);
                }
                catch
                {
                }

                // A view whose display name is already registered makes the Hashtable Add throw;
                // that is caught above, but since the wrapper already exists the view is still
                // shown here.
                if (ret != null)
                {
                    /// Show the controller.
                    try
                    {
                        // Errors from the host's method arrive wrapped in a
                        // TargetInvocationException; here they are reported in a message box when
                        // running interactively instead of being thrown to the caller.
                        _type.GetMethod("FillViewTabValues",
                                        BindingFlags.Instance | BindingFlags.NonPublic).
                              Invoke(this.actdsktp, new object[] { ret });
                    }
                    catch (Exception ex)
                    {
                        if (Environment.UserInteractive == true)
                            MessageBox.Show(ex.Message);
                    }
                }
            }
        }

        /// <summary>
        /// Same sequence as showCustomView; the only difference is that an exception while showing
        /// the wrapper is thrown to the caller rather than shown in a message box.
        /// </summary>
        public void ShowCustomView(IView view)
        {
            // Institute a 'simple' ViewAgent which perform nothing when 
            // Feedback or Add-in line items are clicked (items which must be handled
            // with that special Feedback and Add-in view.
            object ret = null;
            Type _type;
            ViewAgent viewAgent = null;

            _type = actdsktp.GetType();

            viewAgent = (ViewAgent) _type.Assembly.CreateInstance(
                "Act.Application.TodayHomePage.ViewAgentGeneral",
                true,
                BindingFlags.Instance | BindingFlags.NonPublic,
                null,
                new object[] { this.actdsktp },
                CultureInfo.CurrentCulture,
                null);


            if (viewAgent != null)
            {
                try
                {
                    /// Allocate an instance of ViewWrapper, which encapsulates the custom view.
                    ret = _type.Assembly.CreateInstance(
                        "Act.Application.TodayHomePage.ViewWrapper",
                        true,
                        BindingFlags.Instance | BindingFlags.NonPublic,
                        null,
                        new object[] { view, view.InterfaceDisplayName(), viewAgent, view.GetCommandBarCollection(), view.InterfaceDisplayName() },
                        CultureInfo.CurrentCulture,
                        null);

                    /// Add the custom view to the application's viewlist
                    ViewManager vman =
                        (ViewManager)
                        _type.GetProperty("ViewMgr", BindingFlags.Instance | BindingFlags.NonPublic).
                              GetValue(this.actdsktp, null);
                    ((Hashtable)vman.GetType().GetField("NameTypeXref", BindingFlags.Instance | BindingFlags.NonPublic).
                                    GetValue(vman)).
                        Add(view.InterfaceDisplayName(), ret);
                }
                catch
                {
                }

                // Not guarded, so a failure in the host's method reaches the caller as a
                // TargetInvocationException.
                if (ret != null)
                {
                    /// Show the controller.
                    _type.GetMethod("FillViewTabValues", BindingFlags.Instance | BindingFlags.NonPublic).
                          Invoke(this.actdsktp, new object[] { ret });
                }
            }
        }

        /// <summary>
        /// Wraps the single contact in a contact list and merges it with the same rules as the list
        /// overload.
        /// </summary>
        public void mailMerge(Contact _Contact, string _TemplateFilename)
        {
            mailMerge(actfwk.Contacts.GetContactAsContactList(_Contact), _TemplateFilename);
        }

        /// <summary>
        /// Runs a print-output mail merge of the contacts into a custom template, but only when the
        /// word processor manager can be reached, the list is not empty, the template file exists
        /// and word processor integration is on; otherwise it returns without doing anything.
        /// </summary>
        public void mailMerge(ContactList _ContactList, string _TemplateFilename)
        {
            // The manager is read through reflection; a null result stops the merge without any
            // message.
            IWordProcessorManager wormgr = ActClass_Reflection.getProperty(actdsktp.UICorrespondenceManager, "WordProcessorManager") as IWordProcessorManager;

            if (wormgr != null && _ContactList != null && _ContactList.Count > 0 && File.Exists(_TemplateFilename))
            {
                // The flag is read from a member of the correspondence manager and decides whether
                // the merge goes ahead at all.
                bool correspondence = (bool)ActClass_Reflection.getMember(actdsktp.UICorrespondenceManager, "UseWordProcessingIntegration");

                if (correspondence)
                {
                    // When the current view is a contact detail view its pending edits are saved
                    // first; if that save fails the merge is abandoned.
                    if ((actdsktp.CurrentView is IContactDetailView && !(((IContactDetailView) (actdsktp.CurrentView)).Save())))
                    {
                        return;
                    }

                    if (_ContactList.Count > 0)
                    {
                        try
                        {
                            // The merge settings are filled in before the document is created; the
                            // output type is set through reflection to print output.
                            MailMergeInfoBase mmb = new MailMergeInfoBase();
                            ActClass_Reflection.setMember(mmb, "Output", OutputType.PrintOutput);
                            mmb.MergeContacts = _ContactList;
                            mmb.TemplateType = PredefinedWordProcessorFilesTypes.Custom;
                            mmb.MergeTemplate = _TemplateFilename;
                            // Creates the merged document from the settings above.
                            wormgr.CreateMergeDocument(mmb);
                        }
                        catch (FileNotFoundException)
                        {
                            // A missing file during the merge ends the method silently; other
                            // exceptions are passed on to the caller.
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the first layout of the given type whose name matches exactly. When none
        /// matches, a freshly constructed LayoutFileInfo is returned instead of null, so callers
        /// have to check its name.
        /// </summary>
        public LayoutFileInfo GetLayoutInfo(LayoutType LAYOUT_TYPE, string LAYOUT_NAME)
        {
            LayoutFileInfo[] layouts = actdsktp.UILayoutDesignerManager.GetAvailableLayouts(LAYOUT_TYPE);

            foreach (LayoutFileInfo li in layouts)
            {
                if (li.layoutName == LAYOUT_NAME)
                {
                    return li;
                }
            }

            // This default result holds no layout name of its own, so it cannot be mistaken for a
            // match.
            return new LayoutFileInfo();
        }


        // void Method:  ChangeLayout
        // Purpose:      To switch the application layout based on the view type
        //
        public void ChangeLayout(string LAYOUT_NAME)
        {
            // Stays Unknown for any view other than the four detail and list views handled below,
            // and then nothing changes.
            LayoutType lt = LayoutType.Unknown;

            // establish the view type of the current view.  Only certain views
            // will be impacted by this method.
            string viewType = actdsktp.CurrentView.InterfaceDisplayName();

            // The view is identified by its display name; e.g. "Company Detail View" maps to
            // LayoutType.Company.
            if (!string.IsNullOrEmpty(viewType))
            {
                switch (viewType)
                {
                    case "Contact Detail View":
                        lt = LayoutType.Contact;
                        break;
                    case "Company Detail View":
                        lt = LayoutType.Company;
                        break;
                    case "Companies List View":
                        lt = LayoutType.Companies;
                        break;
                    case "Contacts List View":
                        lt = LayoutType.Contacts;
                        break;
                }

                // Only the layouts of the mapped type are searched, so a layout name that exists
                // for a different view type is not applied.
                if (lt != LayoutType.Unknown)
                {
                    // Loop through available layouts for this view (all of them) to find the one whose
                    // name matches the LAYOUT_NAME criteria.
                    LayoutFileInfo[] layouts = actdsktp.UILayoutDesignerManager.GetAvailableLayouts(lt);

                    foreach (LayoutFileInfo li in layouts)
                    {
                        if (li.layoutName == LAYOUT_NAME)
                        {
                            // we have a match
                            // Is the requested layout current for this view?
                            LayoutFileInfo liCurrent = actdsktp.UILayoutDesignerManager.GetCurrentLayout(lt);

                            // SetCurrentLayout is called only when the name differs, which avoids
                            // reloading a layout that is already showing.
                            if (liCurrent.layoutName != li.layoutName)
                            {
                                // No - it's not.  Load the  layout.
                                actdsktp.UILayoutDesignerManager.SetCurrentLayout(li);
                            }

                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns every document listed on the current view's Document Viewer tab, without any
        /// extension filtering, but only when that tab is the one selected; otherwise an empty
        /// list.
        /// </summary>
        public List<string> GetSelectedDocuments()
        {
            List<string> t;
            // The current view is cast to Form for the tab lookup, so it must be a form.
            if (get_ActiveTAB((Form)actapp.actapp.CurrentView) == "Document Viewer")
            {
                return this.GetSelectedDocuments(null, out t);
            }
            else
            {
                return new List<string>();
            }
        }

        /// <summary>
        /// Collects the files on the Document Viewer tab of an opportunity detail view, resolving
        /// shortcuts to their targets. Files whose extension appears in FilterExtensions go to
        /// FilterFiles; all others are returned. Only files that exist on disk are included.
        /// Example: with filter {".pdf"} and documents "a.PDF" and "b.docx", FilterFiles holds
        /// "a.PDF" and the result holds "b.docx".
        /// </summary>
        public List<string> GetSelectedDocuments(List<string> FilterExtensions, out List<string> FilterFiles)
        {
            FilterFiles = new List<string>();
            List<string> output = new List<string>();
            if ((actdsktp != null))
            {
                string vn = actdsktp.CurrentView.InterfaceDisplayName();
                // Any other view, or a view with a blank display name, returns an empty result.
                if (((!string.IsNullOrWhiteSpace(vn))) && (vn.Contains("Opportunity Detail View")))
                {
                    string activeTab = get_ActiveTAB((Form)actapp.actapp.CurrentView);
                    // The documents are read when either the Broadcasting or the Document Viewer
                    // tab is active; any other tab stops here.
                    if (activeTab != "Broadcasting" && activeTab != "Document Viewer")
                    {
                        // FilterFiles is still the new empty list at this point, so the caller
                        // receives an empty result.
                        return FilterFiles;
                    }

                    // check the Document Viewer tab for the documents

                    TabPage docTab = get_TabPage((actdsktp.CurrentView as Form), "Document Viewer");

                    // The list is taken from the first control on the Document Viewer tab, whose
                    // "DisplayItems" property is read through reflection on its base type.
                    if (docTab != null && docTab.Controls.Count > 0)
                    {
                        // get a StringCollection of documents
                        StringCollection documents = ActClass_Reflection.getBaseProperty(docTab.Controls[0], "DisplayItems") as StringCollection;
                        // Each listed path is checked in order; paths that no longer exist are
                        // skipped.
                        foreach (string fi in documents)
                        {
                            // A shortcut is only considered if the shortcut file itself exists.
                            if (File.Exists(fi))
                            {
                                // a shortcut is not recognised as a document,
                                // so supply its actual target.
                                if (fi.EndsWith(".lnk"))
                                {
                                    // The Windows Script Host shell opens the shortcut so its
                                    // TargetPath can be read; a shortcut whose target is missing
                                    // is dropped.
                                    WshShell shell = new WshShell();
                                    IWshShortcut sc = (IWshShortcut) shell.CreateShortcut(fi);

                                    // Only the resolved target path goes into either list, never
                                    // the shortcut's own path.
                                    if (File.Exists(sc.TargetPath))
                                    {
                                        // A null or empty filter sends every file to the returned
                                        // list.
                                        if (FilterExtensions != null && FilterExtensions.Count > 0)
                                        {
                                            string ext = Path.GetExtension(sc.TargetPath);
                                            // The extension is lowercased before the lookup, so
                                            // filter entries must be lowercase and include the
                                            // dot, e.g. ".pdf"; a file without an extension is
                                            // never filtered.
                                            if ((!string.IsNullOrWhiteSpace(ext)) && (FilterExtensions.Contains(ext.ToLower())))
                                            {
                                                FilterFiles.Add(sc.TargetPath);
                                            }
                                            else
                                            {
                                                output.Add(sc.TargetPath);
                                            }
                                        }
                                        else
                                        {
                                            output.Add(sc.TargetPath);
                                        }
                                    }
                                }
                                else
                                {
                                    // Ordinary files follow the same filter rule as shortcut
                                    // targets; a name ending in ".LNK" in capitals is treated as
                                    // an ordinary file here because EndsWith compares with case.
                                    if (FilterExtensions != null && FilterExtensions.Count > 0)
                                    {
                                        string ext = Path.GetExtension(fi);
                                        if ((!string.IsNullOrWhiteSpace(ext)) && (FilterExtensions.Contains(ext.ToLower())))
                                        {
                                            FilterFiles.Add(fi);
                                        }
                                        else
                                        {
                                            output.Add(fi);
                                        }
                                    }
                                    else
                                    {
                                        output.Add(fi);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Holds the unfiltered documents; it is empty when actdsktp is null or no documents
            // matched.
            return output;
        }
    }
}
