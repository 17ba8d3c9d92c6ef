using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.Collections.Generic;
using System.ComponentModel;
using Act.Framework.MutableEntities;
using Act.UI;
using Act.UI.Core;
using Act.UI.LayoutDesigner;

namespace IxviVex
{
	public class ActUI
    : ActLibrary
  {

    /// <summary>
    /// This URN uses '|' as its separator where the others use '/', so GetParentURN and other
    /// slash-based lookups treat it as a single segment.
    /// </summary>
    public static string URN_Menu = "";

    // THIS IS THE URN OF THE MENU CLICK ITEM WHICH IS USED TO READ GROUP COMPANY RECORDS FROM THE GROUP RECORD
    public static string URN_GroupMenu = "";
    // THIS IS THE URN OF THE MENU CLICK ITEM WHICH IS USED TO READ GROUP COMPANY RECORDS FROM THE GROUP RECORD
    public static string URN_GroupLookupMenu = "";

    // THIS IS THE URN OF THE MENU CLICK ITEM WHICH IS RETURNED TO USER FROM LOOKUP IO FOR BY EXAMPLE GROUP COMPANY RECORD
    public static string URN_Lookup_ByExample_Groups = "";


    // THIS IS THE URN OF THE MENU CLICK ITEM WHICH IS USED TO CREATE A COPY OF A COMPANY RECORD
    public static string URN_DuplicateGroup = "";

    // THIS IS THE URN OF THE MENU CLICK ITEM WHICH IS USED TO READ METHOD OF CONTACT RECORDS FROM THE CONTACT RECORD
    public static string URN_CompanyMenu = "";

    // THIS IS THE URN OF THE MENU CLICK ITEM WHICH IS USED TO SELECT COMPANIES FROM THE IO
    public static string URN_ContactFromCompany = "";

    // THIS IS THE URN OF THE MENU CLICK ITEM WHICH IS USED TO CREATE A NEW CONTACT RECORD
    public static string URN_NewCompany = "";

    // THIS IS THE URN OF THE MENU CLICK ITEM WHICH IS USED TO CREATE A NEW CONTACT RECORD
    public static string URN_NewDivision = "";

    // THIS IS THE URN OF THE MENU CLICK ITEM WHICH IS USED TO CREATE A COPY OF A COMPANY RECORD
    public static string URN_DuplicateCompany = "";

    // THIS IS THE URN OF THE MENU CLICK ITEM WHICH IS USED TO CREATE A NEW CONTACT RECORD
    public static string URN_NewContact = "";

    // THIS IS THE URN OF THE MENU CLICK ITEM WHICH IS USED TO CREATE A COPY OF A METHOD OF CONTACT RECORD
    public static string URN_DuplicateContact = "";

    // THIS IS THE URN OF THE MENU CLICK ITEM WHICH IS USED TO READ METHOD OF CONTACT RECORDS FROM THE CONTACT RECORD
    public static string URN_OpportunityMenu = "";

    // THIS IS THE URN OF THE MENU CLICK ITEM WHICH IS USED TO CREATE A NEW CONTACT RECORD
    public static string URN_NewOpportunity = "";

    // THIS IS THE URN OF THE MENU CLICK ITEM WHICH IS USED TO SELECT OPPORTUNITIES FROM THE IO
    public static string URN_OpportunityLookupMenu = "";


    // THIS IS THE URN OF THE MENU CLICK ITEM WHICH IS USED TO SELECT OPPORTUNITIES FROM THE IO 
    public static string URN_OpportunityAddProduct = "";

    // THIS IS THE URN OF THE MENU CLICK ITEM WHICH IS USED TO SELECT OPPORTUNITIES FROM THE IO
    public static string URN_OpportunityProductList = "";

    // THIS IS THE URN OF THE MENU CLICK ITEM WHICH IS USED TO CREATE A COPY OF A CONTACT RECORD
    public static string URN_DuplicateOpportunity = "";
    public static string URN_ReportsMenu = "";
    public static string URN_ScheduleMenu = "";
    public static string URN_ToolsMenu = "";

    // THIS IS THE URN OF THE MENU CLICK ITEM THAT ALLOWS YOU TO REPLACE THE VALUE IN A FIELD
    public static string URN_EditReplace = "";

    // THIS IS THE URN OF THE MENU CLICK ITEM THAT ALLOWS YOU TO SWAP THE VALUE IN 2 FIELDS
    public static string URN_EditSwap = "";

    // THIS IS THE URN OF THE MENU CLICK ITEM THAT ALLOWS YOU TO COPY THE VALUE IN A FIELD
    public static string URN_EditCopy = "";

    // THIS IS THE URN OF THE MENU CLICK ITEM THAT ALLOWS YOU TO SEND AN EMAIL
    public static string URN_WriteMenu = "";
    public static string URN_WriteEmail = "";



    // THIS IS THE URN OF THE MENU CLICK ITEM WHICH IS USED TO READ METHOD OF CONTACT RECORDS FROM THE CONTACT RECORD
    public static string URN_LookupMenu = "";


    // THIS IS THE URN OF THE MENU CLICK ITEM WHICH IS RETURNED TO USER FROM LOOKUP IO FOR BY EXAMPLE METHOD OF CONTACT RECORD
    public static string URN_Lookup_ByExample_Contact = "";

    // THIS IS THE URN OF THE Company Detail Toolbar
    public static string CompanyDetailToolbar = "";

    // THIS IS THE URN OF THE Contact Detail Toolbar
    public static string ContactDetailToolbar = "";

    // THIS IS THE URN OF THE Group Detail Toolbar
    public static string GroupDetailToolbar = "";

    // THIS IS THE URN OF THE Opportunity Detail Toolbar
    public static string OpportunityDetailToolbar = "";

    // THIS IS THE URN OF THE Company List Toolbar
    public static string CompanyListToolbar = "";

    // THIS IS THE URN OF THE Contact List Toolbar
    public static string ContactListToolbar = "";

    // THIS IS THE URN OF THE Group List Toolbar
    public static string GroupListToolbar = "";

    // THIS IS THE URN OF THE Opportunity List Toolbar
    public static string OpportunityListToolbar = "";





    public ActApplication actapp;

    public ActUI(ActApplication actapp) : base(actapp.ActFramework) { this.actapp = actapp; }

    // simplified access to the underlying actfw
    public new static ActUI CurrentApplication
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get;
      [MethodImpl(MethodImplOptions.NoInlining)]
      set;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    static ActUI()
    {
      // URN which is attached to a menu click item which is used to read group information and add it to a contact record
      URN_Menu = "Contact|Add Group Affiliations";

      // URN which is attached to a menu click item which is used to read group information and add it to a contact record 
      URN_GroupMenu = "Company/Copy Group Data to Company";

      // URN which is attached to a menu click item which is used to read group information and add it to a contact record 
      URN_GroupLookupMenu = "Company/Copy Selected Group Data to Company";

      // URN which is attached to a menu click item which is returned to user from lookup io for by example group record 
      URN_Lookup_ByExample_Groups = "Company/Retrieve Company Using Group Lookup By Example";

      // URN which is attached to a menu click item which is used to copy a company record
      URN_DuplicateGroup = "Company/Duplicate Company";

      // URN which is attached to a menu click item which is used to select a company from the company menu
      URN_CompanyMenu = "General Contact /Retrieve Description of Contact Company";

      // URN which is attached to a menu click item which is used to select group records from the io
      URN_ContactFromCompany = "General Contact/Retrieve List of Associated Contacts From Company";

      // URN which is attached to a menu click item which is used to create new company 
      URN_NewCompany = "General Contact/Create A New Company And Associate With This Contact";

      // URN which is attached to a menu click item which is used to create new subsidiary
      URN_NewDivision = "General Contact/Create A New Subsidiary And Associate With This Contact";

      // URN which is attached to a menu click item which is used to create a copy of a company
      URN_DuplicateCompany = "Group/Duplicate Company";

      // URN which is attached to a menu click item which is used to create a new contact record
      URN_NewContact = "General Contact/New Contact From Company";

      // URN which is attached to a menu click item which is used to create a copy of a contact
      URN_DuplicateContact = "Group/Duplicate Contact";

      // URN which is attached to a menu click item which is used to select a company from the company menu
      URN_OpportunityMenu = "Contact/Retrieve Description of Contact Company";

      // URN which is attached to a menu click item which is used to create a new opportunity record
      URN_NewOpportunity = "Contact/New Opportunity From Company";

      // URN which is attached to a menu click item which is used to select company records from the io
      URN_OpportunityLookupMenu = "Group/Retrieve List of Associated Contacts From Company";

      // URN which is attached to a menu click item which is used to add a catalogue product to an opportunity
      URN_OpportunityAddProduct = "Opportunity/Add Catalogue Product To Opportunity";

      // THIS IS THE URN OF THE MENU CLICK ITEM WHICH opens the product list
      URN_OpportunityProductList = "Opportunity/Import Catalogue Products From List";

      // URN which is attached to a menu click item which is used to create a copy of an opportunity
      URN_DuplicateOpportunity = "Group/Duplicate Contact";

      URN_ReportsMenu = "Utilities/Get Current Exchange Rate/Get Current Exchange Rate";

      URN_ScheduleMenu = "GroupScheduler/Start GroupScheduler";

      URN_ToolsMenu = "Tools/Get Company List Copays";

      //URN which is attached to a menu click item which is used to open the email client on the selected contact email address
      URN_WriteEmail = "Utilities/Write Email";

      // THIS IS THE URN OF THE MENU CLICK ITEM THAT ALLOWS YOU TO REPLACE THE VALUE IN A FIELD
      URN_EditReplace = "*/Replace";

      // THIS IS THE URN OF THE MENU CLICK ITEM THAT ALLOWS YOU TO SWAP THE VALUE IN 2 FIELDS
      URN_EditSwap = "*/Swap";

      // THIS IS THE URN OF THE MENU CLICK ITEM THAT ALLOWS YOU TO COPY THE VALUE IN A FIELD
      URN_EditCopy = "*/Copy";



      // THIS URN is associated with the Write option on the menu
      URN_WriteMenu = "Utilities/XXXWrite";

      // URN which is attached to a menu click item which is used to read primary contact record information and add it to a contact record
      URN_LookupMenu = "Company/Copy Primary Contact To Contact";

      // URN which is attached to a menu click item which is returned to user from lookup io for by example group record 
      URN_Lookup_ByExample_Contact = "Company/Retrieve Contact Using Group Lookup By Example";

      // **************************************************************
      // The URNs for the toolbars that will have a toolbar item removed
      // *************************************************************

      // TOOLBAR REMOVE FROM ALL COMPANY DETAIL MENUS
      CompanyDetailToolbar = "Company Sales Detail";


      // TOOLBAR REMOVE FROM ALL Contact DETAIL MENUS
      ContactDetailToolbar = "Contact Main Detail";

      // TOOLBAR REMOVE FROM ALL GROUP DETAIL MENUS
      GroupDetailToolbar = "Company Sales Detail";

      // TOOLBAR REMOVE FROM ALL Opportunity DETAIL MENUS
      OpportunityDetailToolbar = "Group Detail";

      //LIST VIEWS - COMPANY AND CONTACT

      // TOOLBAR REMOVE FROM ALL COMPANY LIST MENUS
      CompanyListToolbar = "Company Sales List";


      // TOOLBAR REMOVE FROM ALL Contact LIST MENUS
      ContactListToolbar = "Group List";

      // TOOLBAR REMOVE FROM ALL GROUP LIST MENUS
      GroupListToolbar = "Group List";

      // TOOLBAR REMOVE FROM ALL OPPORTUNITY LIST MENUS
      OpportunityListToolbar = "Group List";


    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool IsEmailConfigured()
    {
      // This only reports the e-mail setup state.
      return actapp.UIEmailManager.IsSystemsSetup();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool EnsureEmailConfigured()
    {
      // This asks the e-mail manager to verify the configuration and returns its result.
      return actapp.UIEmailManager.ConfigurationVerification();
    }
    // **************************MENU CLICK ROUTINES*********************

    // This routine enables or disables a Menu items by URN
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void EnableMenuItem(string urn, bool enabled = true)
    {
      // Unknown URNs are ignored silently.
      if (actapp.Explorer.CommandBarCollection["Menu"].ControlCollection[urn] != null)
        actapp.Explorer.CommandBarCollection["Menu"].
          ControlCollection[urn].Enabled = enabled;
    }

    // This routine hides or shows a Menu items by URN
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void HideMenuItem(string urn, bool visible = false)
    {
      if (actapp.Explorer.CommandBarCollection["Menu"].ControlCollection[urn] != null)
        actapp.Explorer.CommandBarCollection["Menu"].
          ControlCollection[urn].IsVisible = visible;
    }

    // This routine ticks or unticks a Menu items by URN
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void TickMenuItem(string urn, bool isChecked = true)
    {
      // The cast throws InvalidCastException if the control at this URN is not a CommandBarButton.
      if (
        (actapp.Explorer.CommandBarCollection["Menu"].ControlCollection[urn]) != null)
        ((CommandBarButton)
            ((actapp.Explorer.CommandBarCollection["Menu"].ControlCollection[urn])))
         .Checked = isChecked;
    }




    // This routine gets the URN of the Parent
    [MethodImpl(MethodImplOptions.NoInlining)]
    public string GetParentURN(string urn)
    {
      // The parent is everything before the last separator. For a URN with two separators, only
      // the final segment is dropped. A URN without the separator makes LastIndexOf return -1, and
      // Substring then throws ArgumentOutOfRangeException.
      string pu =
        urn.Substring(0, urn.LastIndexOf(hTVh21uz5PlPpS.pHb7FggC7ib("R7:&­")));

      return pu;
    }

    // This routine Check if menu item exist using URN and returns true/false
    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool ExistsMenuItem(string urn)
    {
      // Any exception during the lookup, for example a missing command bar, is reported as "does
      // not exist".
      try
      {
        return
          (
            actapp.Explorer.CommandBarCollection[hTVh21uz5PlPpS.pHb7FggC7ib("R7>,")]
              .ControlCollection[urn]) !=
          null;
      }
      catch
      {
        return false;
      }
    }


    [MethodImpl(MethodImplOptions.NoInlining)]
    public void CreateMenu(
      string urn, string menuText, CommandHandler onClick = null,
      bool includeSeparator = false,
      Image icon = null, string menuCategory = "Contact")
    {
      // An existing item is removed first, which also revokes its command, so calling this twice
      // replaces the item instead of adding a duplicate.
      if (ExistsMenuItem(urn))
        RemoveMenuItem(urn);

      // The button is added to this named command bar rather than to the "Menu" bar that the other
      // menu routines use.
      CommandBar cb = actapp.Explorer.CommandBarCollection[hTVh21uz5PlPpS.pHb7FggC7ib("R7.4»áë´ùñ¡ÌÙä÷Ýê")];


      CommandBarButton newCommandBarButton =
        new CommandBarButton(menuText, menuText, null, urn, icon, icon,
          menuCategory)
        {
          DisplayStyle = CommandBarControl.ItemDisplayStyle.ImageAndText,
          ControlType = CommandBarControl.CommandType.Button,
          Checked = false
        };

      if (onClick != null)
      {
        // The handler is registered before the button is added. If the add fails below, the
        // command stays registered.
        actapp.RegisterCommand(urn, onClick.Invoke);
      }

      try
      {
        cb.ControlCollection.Add(newCommandBarButton);
      }
      catch (Exception ex)
      {
        // A failure is shown to the user and not rethrown, so callers cannot tell it happened.
        MessageBox.Show("Unable to create the menu " + urn + Environment.NewLine + Environment.NewLine + ex.Message,
          "Create Menu", MessageBoxButtons.OK, MessageBoxIcon.Hand);
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool CreateMenuItem(string urn, string text, string tooltipText = "", CommandHandler onClick = null, bool hasSeparatorAbove = false, Image icon = null, bool isEnabled = true, int position = -1)
    {
      bool itemExists = ExistsMenuItem(urn);
      // Any position of -1 or lower means append after the existing sub-items.
      bool hasPosition = position > -1;

      if (itemExists)
        RemoveMenuItem(urn);

      // The parent is looked up from the URN text, so the parent menu must already exist under the
      // "Menu" bar.
      CommandBarControl parentControl =
          actapp.Explorer.CommandBarCollection["Menu"].ControlCollection[
              GetParentURN(urn)];

      CommandBarControl.ItemDisplayStyle displayStyle = CommandBarControl.ItemDisplayStyle.Text;

      if (icon != null)
        displayStyle = CommandBarControl.ItemDisplayStyle.ImageAndText;

      try
      {
        CommandBarButton newCommandBarButton =
          new CommandBarButton(text, tooltipText, null, urn, icon, icon,
            displayStyle,
            hasSeparatorAbove);

        if (onClick != null)
          actapp.RegisterCommand(urn, onClick.Invoke);

        if (hasPosition)
          parentControl.AddSubItem(newCommandBarButton, position);
        else
          parentControl.AddSubItem(newCommandBarButton);

        // New buttons start enabled, so the extra call is made only to disable one.
        if (!isEnabled) // default is true anyway
          EnableMenuItem(urn, isEnabled);

        return true;
      }
      catch (Exception ex)
      {
        // Any failure while building, registering or inserting is shown in a message box, and the
        // method then returns false.
        MessageBox.Show(ex.Message, ex.GetType().ToString());
      }

      return false;
    }

    // This routine removes a Menu Item using URN
    // URN for the main menu action is e.g. "Contact / New Contact From Company"
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void RemoveMenuItem(string urn, string toolbarName = null)
    {
      if (ExistsMenuItem(urn))
      {
        // The command is revoked before the control is removed, so a click can no longer reach a
        // handler once removal starts.
        actapp.RevokeCommand(urn);

        // Get control to be removed
        CommandBarControl control =
          (CommandBarControl) actapp
            .Explorer.CommandBarCollection["Menu"].ControlCollection[urn];

        // try to get parent
        try
        {
          // If the parent lookup or RemoveSubItem throws, the control is removed from
          // "MetaPanelContextMenu" instead.
          actapp
            .Explorer.CommandBarCollection["Menu"].ControlCollection[
                GetParentURN(urn)]
            .RemoveSubItem(control);
        }
        catch
        {
          // it gets here assuming we are in ghost metapanel mode with menus off
          actapp
            .Explorer.CommandBarCollection["MetaPanelContextMenu"].
            ControlCollection.Remove(control);
        }

        // The toolbar copy is removed only when a toolbar name is given, and its command is not
        // revoked a second time.
        if (!string.IsNullOrWhiteSpace(toolbarName))
          RemoveToolbarItem(urn, toolbarName);
      }
    }

    // simple GUI Control Access
    [MethodImpl(MethodImplOptions.NoInlining)]
    public CommandBarControl GetMenuItemObject(string urn)
    {
      CommandBarControls cc =
        (CommandBarControls) actapp.Explorer.CommandBarCollection["Menu"]
          .ControlCollection;

      foreach (CommandBarControl control in cc)
      {
        // At the top level the URN is compared as given. Nested levels trim trailing '/' first, so
        // "Contact/New/" matches only below the top level.
        if (control.Command == urn)
          return control;

        if (control.SubItems != null && control.SubItems.Length > 0)
        {
          CommandBarControl item = GetMenuItemObject(urn, control.SubItems);
          if (item != null)
            return item;
        }
      }

      return null;
    }

    // simple GUI Control Access
    [MethodImpl(MethodImplOptions.NoInlining)]
    private CommandBarControl GetMenuItemObject(string urn, CommandBarControl[] items)
    {
      if (items == null)
        return null;

      for (int i = 0; i < items.Length; i++)
      {
        CommandBarControl item = items[i];
        // For example, "Contact/New Contact//" is compared as "Contact/New Contact".
        if (item.Command == urn.TrimEnd('/'))
        {
          return item;
        }

        if (item.SubItems != null && item.SubItems.Length > 0)
        {
          CommandBarControl found = GetMenuItemObject(urn, item.SubItems);
          if (found != null)
            return found;
        }
      }
      return null;
    }


    // This routine returns the actual object of the menu.
    // The URN format is e.g "Menu/Contact/:~:/New Contact From Company"
    [MethodImpl(MethodImplOptions.NoInlining)]
    public virtual CommandBarControl GetMenuItem(string urn)
    {
      // This looks the URN up through the collection indexer, not by a recursive search on Command
      // like the overloads that walk SubItems.
      if (actapp.Explorer.CommandBarCollection["Menu"].ControlCollection[urn] != null)
        return
          (CommandBarControl)
          (actapp.Explorer.CommandBarCollection["Menu"].ControlCollection[urn]);
      return null;
    }


    // simple GUI Control Access
    [MethodImpl(MethodImplOptions.NoInlining)]
    public CommandBarControl GetMenuItem(string URN,
      CommandBarControl[] items)
    {
      if (items != null)
      {
        CommandBarControl[] controls = items;

        for (int i = 0; i < controls.Length; i++)
        {
          CommandBarControl c = controls[i];

          if (c.Command == URN.TrimEnd('/'))
          {
            return c;
          }

          if (c.SubItems != null && c.SubItems.Length > 0)
          {
            CommandBarControl found = GetMenuItem(URN, c.SubItems);
            if (found != null)
              return found;
          }
        }
      }

      return null;
    }

    // simple GUI Control Access
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void RenameMenuItem(string urn, string newText)
    {
      // Only the text changes here; the tooltip is left as it was, unlike RenameToolbarItem.
      if (actapp.Explorer.CommandBarCollection["Menu"].ControlCollection[urn] != null)
        actapp.Explorer.CommandBarCollection["Menu"].ControlCollection[urn].Text =
          newText;
    }

    // simple GUI Control Access
    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool ExistsToolbarItem(string urn, string toolbarName)
    {
      try
      {
        // A missing toolbar or any other lookup error gives false instead of an exception.
        return actapp.Explorer.CommandBarCollection[toolbarName].ControlCollection[
          urn] != null;
      }
      catch
      {
        return false;
      }
    }

    // simple GUI Control Access
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void EnableToolBarButton(string urn, string toolbarName, bool isEnabled = true)
    {
      // There is no try/catch here, so an exception from the toolbar lookup, for example a missing
      // toolbar, reaches the caller, unlike RenameToolBarButton.
      if (actapp.Explorer.CommandBarCollection[toolbarName]
        .ControlCollection[urn] != null)
        actapp.Explorer.CommandBarCollection[toolbarName].ControlCollection[urn]
          .Enabled = isEnabled;
    }

    // simple GUI Control Access
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void RenameToolBarButton(string urn, string toolbarName, string newText)
    {
      // Every exception is swallowed, so a bad toolbar name or URN leaves the text unchanged
      // without notice.
      try
      {
        if (actapp.Explorer.CommandBarCollection[toolbarName].ControlCollection[urn] !=
            null)
          actapp.Explorer.CommandBarCollection[toolbarName].ControlCollection[urn].Text =
            newText;
      }
      catch
      { }
    }

    // simple GUI Control Access
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void HideToolBarButton(string urn, string toolbarName, bool isVisible = false)
    {
      if (actapp.Explorer.CommandBarCollection[toolbarName].
            ControlCollection[urn] != null)
        actapp.Explorer.CommandBarCollection[toolbarName].ControlCollection[urn]
          .IsVisible = isVisible;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    // Renames a toolbar item and sets its tooltip to the same text.
    public virtual void RenameToolbarItem(string urn, string toolbarName, string newText)
    {
      // used for things on and off the tool bar
      if (actapp.Explorer.CommandBarCollection[toolbarName]
            .ControlCollection[urn] == null)
        return;

      // Layout is suspended so that the text and tooltip changes cause a single re-layout instead
      // of two.
      actapp.Explorer.CommandBarCollection[toolbarName].SuspendLayout();
      actapp.Explorer.CommandBarCollection[toolbarName]
        .ControlCollection[urn].Text = newText;
      actapp.Explorer.CommandBarCollection[toolbarName].
        ControlCollection[urn].ToolTip = newText;
      actapp.Explorer.CommandBarCollection[toolbarName].ResumeLayout();
    }

    // simple GUI Control Access
    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool CreateToolBarButton(string urn, string toolbarName, string text, string tooltipText, bool hasSeparatorOnLeft,
      string iconFilename,
      CommandBarControl.ItemDisplayStyle displayStyle)
    {
      // When the icon file is missing, the button is created text-only and the requested display
      // style is ignored.
      if (File.Exists(iconFilename))
      {
        return CreateToolBarButton(urn, toolbarName, text, tooltipText, hasSeparatorOnLeft,
          Image.FromFile(iconFilename), displayStyle);
      }
      else
        return CreateToolBarButton(urn, toolbarName, text, tooltipText, hasSeparatorOnLeft,
          (Image) null, CommandBarControl.ItemDisplayStyle.Text);
    }

    // simple GUI Control Access
    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool CreateToolBarButton(
      string urn, string toolbarName, string text, string tooltipText, bool hasSeparatorOnLeft = false,
      Image icon = null, CommandBarControl.ItemDisplayStyle displayStyle = CommandBarControl.ItemDisplayStyle.Text)
    {
      CommandBar toolbar = actapp.Explorer.CommandBarCollection[toolbarName];

      // An unknown toolbar gives false. No command is registered in either case, so the caller
      // must register one for clicks to do anything.
      if (toolbar == null)
        return false;

      CommandBarButton newItem =
        new CommandBarButton(text, tooltipText, null, urn, icon, icon, displayStyle, hasSeparatorOnLeft);
      toolbar.ControlCollection.Add(newItem);

      return true;
    }

    // simple GUI Control Access
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void RemoveToolbarItem(string urn, string toolbarName, bool revokeCommand = false)
    {
      try
      {
        if (ExistsToolbarItem(urn, toolbarName))
        {
          // The default leaves the command registered, so a button created again with the same URN
          // still reaches the old handler.
          if (revokeCommand)
            actapp.RevokeCommand(urn);

          CommandBarControl control =
            actapp
              .Explorer.CommandBarCollection[toolbarName].ControlCollection[urn];
          actapp.Explorer.CommandBarCollection[toolbarName].ControlCollection.Remove(
            control);
        }
      }
      catch
      {
        // ignored
      }
    }

    // layout manager

    // check method to see that current view is named.

    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool IsCurrentView(string ViewName)
    {
      // A missing current view counts as "not this view".
      if (actapp.CurrentView == null)
        return false;

      return actapp.CurrentView.InterfaceDisplayName() == ViewName;
    }

    // simple GUI Control Access
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void AddTabTo_CurrentView(TabPage _TabPage, int position = -1, bool setPageActive = false)
    {
      // The page is never placed after a named tab on this path; only position decides where it
      // goes.
      AddTabTo_View(actapp.CurrentView, _TabPage, position, null, setPageActive);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void AddTabTo_View(IView view, TabPage newTabPage, int position = -1, string afterTabNamed = null, bool setPageActive = false)
    {
      // A null view is a no-op rather than an error.
      if (view == null)
        return;

      TabControl t = GetTabControl(view);

      if (t != null)
      {
        bool hasAfterByName = !string.IsNullOrWhiteSpace(afterTabNamed);

        if (hasAfterByName)
        {
          // When a tab with this exact text exists, the new page goes just after the first such
          // tab and the method returns at once, so position and setPageActive are ignored in that
          // case. With no match, it falls through to the position or Add path.
          for (int i = 0; (i < t.TabPages.Count); i = (i + 1))
          {
            bool targetFound = t.TabPages[i].Text == afterTabNamed;
            if (targetFound)
            {
              t.TabPages.Insert(i + 1, newTabPage);

              return;
            }
          }
        }

        // A position of -1 or any negative value means append at the end.
        bool hasPosition = position > -1;

        if (hasPosition)
          t.TabPages.Insert(position, newTabPage);
        else
          t.TabPages.Add(newTabPage);

        if (setPageActive)
          t.SelectedTab = newTabPage;
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void RemoveTabFrom_View(IView view, TabPage tabPage)
    {
      if (view == null)
        return;

      TabControl t = GetTabControl(view);

      // This loop body runs at most once because it always ends in a break.
      while (t != null)
      {
        t.TabPages.Remove(tabPage);

        break;
      }
    }

    // Sets the active tab of the view by tab name
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SetActiveTab(string tabName, IView view)
    {
      // The first tab whose text matches is selected. If no tab matches, the current selection is
      // left unchanged.
      TabControl t = GetTabControl(view);

      if (t != null)
        foreach (TabPage tp in t.TabPages)
          if (tp.Text == tabName)
          {
            t.SelectedTab = tp;
            return;
          }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public string GetActiveTabName(IView view)
    {
      TabControl t = GetTabControl(view);

      // The result stays null when the view has no tab control.
      string tabName = null;

      if (t != null)
        tabName = t.SelectedTab.Text;

      return tabName;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public TabControl GetTabControl(IView view)
    {
      Type viewtype = view.GetType();
      // A non-public instance field is read by name through reflection. If the field holds
      // something other than a TabControl, the result is null. If the view type has no field of
      // that name, InvokeMember throws rather than returning null.
      TabControl t =
        viewtype.InvokeMember(
            hTVh21uz5PlPpS.pHb7FggC7ib("R7+<ÈáýÔùÿ×"),
            BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.GetField, null,
            view,
            new object[] { }) as TabControl;
      return t;
    }

    // ReSharper disable once UnusedMember.Global

    // simple GUI Control Access
    [MethodImpl(MethodImplOptions.NoInlining)]
    public TabPage GetTabPage(IView view, string tabName)
    {
      TabControl t = GetTabControl(view);

      if (t != null)
        foreach (TabPage tp in t.TabPages)
          if (tp.Text == tabName)
            return tp;

      return null;
    }

    // simple GUI Control Access
    [MethodImpl(MethodImplOptions.NoInlining)]
    public TabPage GetTabPageAndIndex(IView view, string tabName, out int pageIndex)
    {
      // The index is -1 whenever null is returned.
      pageIndex = -1;

      Type viewtype = view.GetType();

      // The field is read directly here instead of through GetTabControl, with its own field-name
      // string, so a change to one lookup does not carry over to the other.
      TabControl t =
        viewtype.InvokeMember(
            hTVh21uz5PlPpS.pHb7FggC7ib("R7-,ëØæéñðÆñî"),
            BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.GetField, null,
            view,
            new object[] { }) as TabControl;

      if (t == null)
        return null;

      for (int i = 0; i < t.TabPages.Count; i++)
      {
        bool targetTab = t.TabPages[i].Text == tabName;
        if (targetTab)
        {
          // so, we found the right tab..
          pageIndex = i;
          return
            t.TabPages[
              i]; // the pageIndex will be valuable, if we want to insert related tabs nearby...
        }
      }

      return null;
    }


    // Layout Designer Routines
    [MethodImpl(MethodImplOptions.NoInlining)]
    public LayoutFileInfo GetLayoutInfo(LayoutType layoutType, string layoutName)
    {
      LayoutFileInfo[] lfa = actapp.UILayoutDesignerManager.GetAvailableLayouts(layoutType);

      for (int i = 0; i < lfa.Length; i++)
      {
        if (lfa[i].layoutName == layoutName)
          return lfa[i];
      }

      // When no layout has this name, an empty LayoutFileInfo is returned instead of null, so
      // callers must check layoutName rather than test for null.
      return new LayoutFileInfo();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void ChangeLayout(string newLayoutName)
    {
      // The value 0 is only a starting point; the switch below always overwrites it.
      LayoutType selLayout = 0;
      string CurrentViewName = actapp.CurrentView.InterfaceDisplayName(); // get current view

      // These are matched against the view's display name, so any other or renamed view maps to
      // Undefined and the method does nothing.
      switch (CurrentViewName)
      {
        case ("Concept"):
          selLayout = LayoutType.ConceptLayout;
          break;
        case ("Contact"):
          selLayout = LayoutType.ContactLayout;
          break;
        case ("Association"):
          selLayout = LayoutType.AssociationLayout;
          break;
        case ("Organisation"):
          selLayout = LayoutType.OrganisationLayout;
          break;
        default:
          selLayout = LayoutType.Undefined;
          break;
      }
      // Check if the current view name is blank
      if (!string.IsNullOrEmpty(CurrentViewName))
      {
        if (selLayout != LayoutType.Undefined)
        {
          LayoutFileInfo[] lfa = actapp.UILayoutDesignerManager.GetAvailableLayouts(selLayout);

          for (int i = 0; i < lfa.Length; i++)
          {
            LayoutFileInfo lv = lfa[i];

            // Look for new layout
            bool foundNewLayout = lv.layoutName == newLayoutName;

            // This loop runs at most once because it always ends in a return. The first layout
            // whose name matches ends the method, whether or not a switch was needed.
            while (foundNewLayout)
            {
              LayoutFileInfo lfi =
                actapp.UILayoutDesignerManager.GetCurrentLayout(selLayout);

              // The layout is switched only when the current layout's name differs from the
              // requested one, so asking for the layout that is already active makes no
              // SetCurrentLayout call.
              bool isOtherLayout = lfi.layoutName != lv.layoutName;

              // This loop also runs at most once because of the break.
              while (isOtherLayout)
              {
                actapp.UILayoutDesignerManager.SetCurrentLayout(lv);
                break;
              }
              return;
            }
          }
        }
      }
    } 


    [MethodImpl(MethodImplOptions.NoInlining)]
    public string GetActiveFieldName()
    {
      // CurrentView is used only when it is a Form; any other view type gives null.
      Form form = actapp.CurrentView as Form;

      if (form != null)
      {
        Control control = form.ActiveControl;

        if (control != null)
        {
          MutableEntityFieldDescriptor fd = GetFieldDescriptorFromControl(control);

          if (fd != null)
            return fd.DisplayName;
        }
      }

      return null;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public MutableEntityFieldDescriptor GetFieldDescriptorFromControl(Control control)
    {
      if (control == null)
        return null;

      // This compares the control's full runtime type name as a string. A control whose type name
      // does not match is not treated as a field, and the search moves on to its parent.
      bool isFieldControl = control.GetType().ToString() == hTVh21uz5PlPpS.pHb7FggC7ib("R7/ .јас1ен▓ма▒лд▐дзи┬µн┼Й╫атсЯ/слщд░зинд╢н├еи░лр╠от┬╢нЎТБЛцбСезтудЧИгГсИиБч»щёусМр║тЙБЋ║­╝цЯюИюс´а╚э");

      // found the actfw control which these contextual ui elements on a view represent
      if (isFieldControl)
        return
          Reflection.getProperty(control, "Tag") as MutableEntityFieldDescriptor;


      // The search climbs the Parent chain until a field control is found. It ends with null once
      // it passes the top control, whose Parent is null.
      MutableEntityFieldDescriptor mefd = GetFieldDescriptorFromControl(control.Parent);

      return mefd;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public ListSortDirection SortOrder_to_ListSortDirection(SortOrder _SortOrder)
    {
      SortOrder bSortField = _SortOrder;

      ListSortDirection ap = 0;

      // The Windows Forms SortOrder values are None = 0, Ascending = 1 and Descending = 2. So None
      // and Ascending both give Ascending, and only Descending (2) gives Descending.
      if ((int) bSortField > 1)
      {
        if (bSortField == SortOrder.Descending)
          ap = ListSortDirection.Descending;
      }
      else
        ap = ListSortDirection.Ascending;

      return ap;
    }
  }
}
