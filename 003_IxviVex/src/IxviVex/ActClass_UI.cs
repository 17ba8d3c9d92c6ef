/*
 * Manages the host application's menus, toolbars, view tabs, combo boxes, custom views, mail merge
 * and layouts through one helper class. Menu and toolbar methods find controls by URN in command
 * bars whose names come from the string table. The menu creators first remove any control under
 * the same URN, which also revokes its command, then register the optional handler, then attach
 * the new button. The pick-list fillers choose a selection by exact value and fall back to a
 * prefix search or free text. Most tab methods and both custom-view methods reach non-public host
 * fields, properties, types and methods by reflection, so those members must exist at run time.
 * Menu, toolbar, custom-view, mail-merge and layout calls go through m_ActiveApplication, which
 * must be set first.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Act.Framework;
using Act.Framework.Companies;
using Act.Framework.Contacts;
using Act.Framework.Opportunities;
using Act.Framework.PickLists;
using Act.Framework.Users;
using Act.Shared.Collections;
using Act.Shared.Windows.Forms;
using Act.UI;
using Act.UI.Core;
using Act.UI.Correspondence;
using Act.UI.LayoutDesigner;
namespace IxviVex
{
	/// <summary>
	/// Holds no UI state beyond the three references below, so each call re-reads the live command
	/// bars, views and lists from the host.
	/// </summary>
	public class ActClass_UI
	{
		/// <summary>
		/// Gives the combo fillers actfwk (stage manager, users, companies) and the Opportunities
		/// and Companies helpers; it starts null and must be assigned before those methods run.
		/// </summary>
		private ActClass2 m_ActClass2 = null;
		/// <summary>
		/// Framework used for pick-list lookups and for turning one contact into a contact list; it
		/// starts null and must be assigned before those methods run.
		/// </summary>
		private ActFramework m__sActiveManager = null;
		/// <summary>
		/// Host application whose Explorer command bars, layout and correspondence managers, and
		/// non-public members are used by the menu, view, merge and layout methods.
		/// </summary>
		private ActApplication m_ActiveApplication;
		/// <summary>
		/// URN constants resolved from the string table when the type is first initialized; callers
		/// pass them to the menu methods below to address built-in menus and commands.
		/// </summary>
		public static string URN_Menu = StringTable.StringTable.Get(59946);
		public static string URN_GroupMenu = StringTable.StringTable.Get(60018);
		public static string URN_GroupLookupMenu = StringTable.StringTable.Get(60100);
		public static string URN_Lookup_ByExample_Groups = StringTable.StringTable.Get(60194);
		public static string URN_DuplicateGroup = StringTable.StringTable.Get(60310);
		public static string URN_CompanyMenu = StringTable.StringTable.Get(60412);
		public static string URN_ContactFromCompany = StringTable.StringTable.Get(60510);
		public static string URN_NewCompany = StringTable.StringTable.Get(60644);
		public static string URN_NewDivision = StringTable.StringTable.Get(60764);
		public static string URN_DuplicateCompany = StringTable.StringTable.Get(60890);
		public static string URN_NewContact = StringTable.StringTable.Get(61008);
		public static string URN_DuplicateContact = StringTable.StringTable.Get(61102);
		public static string URN_OpportunityMenu = StringTable.StringTable.Get(61208);
		public static string URN_NewOpportunity = StringTable.StringTable.Get(61318);
		public static string URN_OpportunityLookupMenu = StringTable.StringTable.Get(61458);
		public static string URN_OpportunityAddProduct = StringTable.StringTable.Get(61564);
		public static string URN_OpportunityProductList = StringTable.StringTable.Get(61680);
		public static string URN_DuplicateOpportunity = StringTable.StringTable.Get(61814);
		public static string URN_ReportsMenu = StringTable.StringTable.Get(61928);
		public static string URN_ToolsMenu = StringTable.StringTable.Get(62012);
		public static string URN_EditReplace = StringTable.StringTable.Get(62094);
		public static string URN_EditSwap = StringTable.StringTable.Get(62198);
		public static string URN_EditCopy = StringTable.StringTable.Get(62296);
		public static string URN_WriteMenu = StringTable.StringTable.Get(62394);
		public static string URN_WriteEmail = StringTable.StringTable.Get(62476);
		public static string URN_LookupMenu = StringTable.StringTable.Get(62570);
		public static string URN_Lookup_ByExample_Contact = StringTable.StringTable.Get(62654);
		/// <summary>
		/// Changes Enabled only when the URN is found in the command bar named by the string table,
		/// so an unknown URN is ignored. The check and the assignment each take the bar name from
		/// their own string-table entry.
		/// </summary>
		public virtual void enable_MenuItem(string _URN, bool _Enabled)
		{
			if(m_ActiveApplication.Explorer.CommandBarCollection[StringTable.StringTable.Get(58092)].ControlCollection[_URN] != null)
			{
				m_ActiveApplication.Explorer.CommandBarCollection[StringTable.StringTable.Get(58126)].ControlCollection[_URN].Enabled = _Enabled;
			}
		}
		/// <summary>
		/// Same pattern as enable_MenuItem but sets IsVisible; an unknown URN leaves everything
		/// unchanged.
		/// </summary>
		public virtual void hide_MenuItem(string _URN, bool _Visible)
		{
			if(m_ActiveApplication.Explorer.CommandBarCollection[StringTable.StringTable.Get(58160)].ControlCollection[_URN] != null)
			{
				m_ActiveApplication.Explorer.CommandBarCollection[StringTable.StringTable.Get(58194)].ControlCollection[_URN].IsVisible = _Visible;
			}
		}
		/// <summary>
		/// The found control is cast to CommandBarButton, so a URN that names any other control
		/// type throws InvalidCastException instead of being ignored.
		/// </summary>
		public virtual void check_MenuItem(string _URN, bool _Checked)
		{
			if(m_ActiveApplication.Explorer.CommandBarCollection[StringTable.StringTable.Get(58228)].ControlCollection[_URN] != null)
			{
				((CommandBarButton)(object)m_ActiveApplication.Explorer.CommandBarCollection[StringTable.StringTable.Get(58262)].ControlCollection[_URN]).Checked = _Checked;
			}
		}
		/// <summary>
		/// Returns everything before the last occurrence of the string-table separator; for parts
		/// P, Q and R joined by it, the result is P and Q joined by it. A URN without the separator
		/// makes LastIndexOf return -1 and Substring throw ArgumentOutOfRangeException, which
		/// remove_MenuItem catches to fall back to the top level.
		/// </summary>
		public string get_ParentURN(string _URN)
		{
			string _get_ParentURN = _URN.Substring(0, _URN.LastIndexOf(StringTable.StringTable.Get(58296)));
			return _get_ParentURN;
		}
		/// <summary>
		/// The menu creators use this test to decide whether an older control must be removed
		/// before a new one is added.
		/// </summary>
		public bool exists_MenuItem(string _URN)
		{
			bool _exists_MenuItem = m_ActiveApplication.Explorer.CommandBarCollection[StringTable.StringTable.Get(58302)].ControlCollection[_URN] != null;
			return _exists_MenuItem;
		}
		/// <summary>
		/// remove_ToolbarItem calls this inside its own try block, so any exception raised by the
		/// toolbar lookup is absorbed there.
		/// </summary>
		public bool exists_ToolbarItem(string _URN, string _ToolbarName)
		{
			bool _exists_ToolbarItem = m_ActiveApplication.Explorer.CommandBarCollection[_ToolbarName].ControlCollection[_URN] != null;
			return _exists_ToolbarItem;
		}
		/// <summary>
		/// Shortest overload: it uses the default category from the string table and an empty icon
		/// file name.
		/// </summary>
		public void new_Menu(string _URN, string _MenuText)
		{
			new_Menu(_URN, _MenuText, StringTable.StringTable.Get(58336), "");
		}
		/// <summary>
		/// Forwards an empty icon file name to the four-argument overload.
		/// </summary>
		public void new_Menu(string _URN, string _MenuText, string _Category)
		{
			new_Menu(_URN, _MenuText, _Category, "");
		}
		/// <summary>
		/// Builds a top-level button in the command bar named by the string table. Repeated calls
		/// with one URN replace the control rather than duplicating it, because the old one is
		/// removed first.
		/// </summary>
		public void new_Menu(string _URN, string _MenuText, string _Category, string _IconFilename)
		{
			bool _exists_Menu = exists_MenuItem(_URN);
			// remove_MenuItem also revokes any command registered under this URN, so a handler
			// registered earlier does not survive the replacement.
			if(_exists_Menu)
			{
				remove_MenuItem(_URN);
			}
			CommandBar _Bar = m_ActiveApplication.Explorer.CommandBarCollection[StringTable.StringTable.Get(58354)];
			// The text doubles as the tooltip; the button gets no EventHandler and no images, only
			// the URN and the category.
			CommandBarButton _MenuItem = new CommandBarButton(_MenuText, _MenuText, (EventHandler)null, _URN, (Image)null, (Image)null, _Category);
			((CommandBarControl)_MenuItem).DisplayStyle = ((CommandBarControl.ItemDisplayStyle)(2));
			((CommandBarControl)_MenuItem).ControlType = ((CommandBarControl.CommandType)(0));
			_MenuItem.Checked = false;
			// Only the Add is guarded; a failure is shown in a dialog when the process is
			// interactive and dropped otherwise, so the method does not throw from here.
			try
			{
				_Bar.ControlCollection.Add(_MenuItem);
			}
			catch(Exception _Exception)
			{
				// Environment.UserInteractive is false for services and similar sessions, where a
				// modal MessageBox could not be answered.
				if(Environment.UserInteractive)
				{
					MessageBox.Show(StringTable.StringTable.Get(58388) + _Exception.Message, _Exception.GetType().ToString());
				}
			}
		}
		/// <summary>
		/// Like the four-argument overload, but it also registers _Handler under the URN before
		/// adding the button; a null handler skips registration.
		/// </summary>
		public void new_Menu(string _URN, string _MenuText, string _Category, string _IconFilename, CommandHandler _Handler, bool _IncludeSeparatorAbove)
		{
			bool _exists_Menu = exists_MenuItem(_URN);
			if(_exists_Menu)
			{
				remove_MenuItem(_URN);
			}
			CommandBar _Bar = m_ActiveApplication.Explorer.CommandBarCollection[StringTable.StringTable.Get(58440)];
			CommandBarButton _MenuItem = new CommandBarButton(_MenuText, _MenuText, (EventHandler)null, _URN, (Image)null, (Image)null, _Category);
			((CommandBarControl)_MenuItem).DisplayStyle = ((CommandBarControl.ItemDisplayStyle)(2));
			((CommandBarControl)_MenuItem).ControlType = ((CommandBarControl.CommandType)(0));
			_MenuItem.Checked = false;
			if(_Handler != null)
			{
				// Wraps the handler's Invoke in a new CommandHandler delegate. Registration sits
				// outside the try, so a failure here propagates before any button is added.
				m_ActiveApplication.RegisterCommand(_URN, new CommandHandler(_Handler.Invoke), (RegisterType)0);
			}
			try
			{
				_Bar.ControlCollection.Add(_MenuItem);
			}
			catch(Exception _Exception)
			{
				if(Environment.UserInteractive)
				{
					MessageBox.Show(StringTable.StringTable.Get(58474) + _Exception.Message, _Exception.GetType().ToString());
				}
			}
		}
		/// <summary>
		/// Appends an enabled, icon-less item under the parent derived from the URN; the position
		/// -1 means append.
		/// </summary>
		public bool new_MenuItem(string _URN, string _MenuText, string _ToolTip, CommandHandler _Handler, bool _IncludeSeparatorAbove)
		{
			bool _new_MenuItem = new_MenuItem(_URN, _MenuText, _ToolTip, _Handler, _IncludeSeparatorAbove, (Icon)null, true, -1);
			return _new_MenuItem;
		}
		/// <summary>
		/// Loads an optional icon before delegating. An empty name, a null name (File.Exists
		/// returns false for null) or a missing file gives no icon.
		/// </summary>
		public bool new_MenuItem(string _URN, string _MenuText, string _ToolTip, CommandHandler _Handler, bool _IncludeSeparatorAbove, string iconfile)
		{
			Icon _Icon = null;
			bool _Exists = false;
			if(iconfile != "")
			{
				_Exists = File.Exists(iconfile);
			}
			else
			{
				_Exists = false;
			}
			if(_Exists)
			{
				// Any failure constructing the Icon is swallowed; _Icon stays null and the full
				// overload then uses the text-only style.
				try
				{
					_Icon = new Icon(iconfile);
				}
				catch
				{
				}
			}
			return new_MenuItem(_URN, _MenuText, _ToolTip, _Handler, _IncludeSeparatorAbove, _Icon, true, -1);
		}
		/// <summary>
		/// Creates a sub-item under the control found by get_ParentURN, so a URN split by its last
		/// separator into P and L goes under the control registered as P. It returns false when no
		/// parent exists or when construction, registration or insertion throws, and true once the
		/// item is attached.
		/// </summary>
		public bool new_MenuItem(string _URN, string _MenuText, string _ToolTip, CommandHandler _Handler, bool _IncludeSeparatorAbove, Icon _Icon, bool _Enabled = true, int? _Position = default(int?))
		{
			// Replacing an existing control keeps one item per URN and clears its old command
			// registration.
			if(exists_MenuItem(_URN))
			{
				remove_MenuItem(_URN);
			}
			// get_ParentURN runs outside the try, so a URN without the separator throws here
			// instead of returning false.
			CommandBarControl _Parent = m_ActiveApplication.Explorer.CommandBarCollection[StringTable.StringTable.Get(58526)].ControlCollection[get_ParentURN(_URN)];
			if(_Parent != null)
			{
				// Style 0 is used for text-only items and style 1 once an icon is supplied.
				CommandBarControl.ItemDisplayStyle _Type = ((CommandBarControl.ItemDisplayStyle)(0));
				if(_Icon != null)
				{
					_Type = ((CommandBarControl.ItemDisplayStyle)(1));
				}
				try
				{
					CommandBarButton _Control = new CommandBarButton(_MenuText, _ToolTip, (EventHandler)null, _URN, _Icon, _Type, _IncludeSeparatorAbove);
					// Registration precedes attachment; if AddSubItem then throws, the command
					// stays registered while the method returns false.
					if(_Handler != null)
					{
						m_ActiveApplication.RegisterCommand(_URN, new CommandHandler(_Handler.Invoke), (RegisterType)0);
					}
					// A null or negative position appends; 0 inserts the item as the first
					// sub-item.
					if(_Position.HasValue && _Position.Value > -1)
					{
						_Parent.AddSubItem(_Control, _Position.Value);
					}
					else
					{
						_Parent.AddSubItem(_Control);
					}
					// Disabling runs after AddSubItem because enable_MenuItem finds the control
					// only through the command bar's collection, which holds it only once
					// attached.
					if(!_Enabled)
					{
						enable_MenuItem(_URN, _Enabled);
					}
					return true;
				}
				catch(Exception _Exception)
				{
					// When interactive, the dialog shows the message, the exception type and a
					// caption with an error icon; the method then falls through to return false.
					if(Environment.UserInteractive)
					{
						MessageBox.Show(_Exception.Message + StringTable.StringTable.Get(58560) + _Exception.GetType().ToString() + StringTable.StringTable.Get(58566), StringTable.StringTable.Get(58572), MessageBoxButtons.OK, MessageBoxIcon.Hand);
					}
				}
			}
			return false;
		}
		/// <summary>
		/// Returns the control under the URN, or null when it is absent or the lookup throws.
		/// </summary>
		public virtual CommandBarControl get_MenuItem(string _URN)
		{
			try
			{
				if(m_ActiveApplication.Explorer.CommandBarCollection[StringTable.StringTable.Get(58620)].ControlCollection[_URN] != null)
				{
					return m_ActiveApplication.Explorer.CommandBarCollection[StringTable.StringTable.Get(58654)].ControlCollection[_URN];
				}
			}
			catch
			{
			}
			return null;
		}
		/// <summary>
		/// Any exception, including one from an unknown toolbar name, is ignored, so a failed call
		/// leaves the button unchanged.
		/// </summary>
		public virtual void enable_ToolBarButton(string _URN, string _Toolbar, bool _Enabled)
		{
			try
			{
				if(m_ActiveApplication.Explorer.CommandBarCollection[_Toolbar].ControlCollection[_URN] != null)
				{
					m_ActiveApplication.Explorer.CommandBarCollection[_Toolbar].ControlCollection[_URN].Enabled = _Enabled;
				}
			}
			catch
			{
			}
		}
		/// <summary>
		/// Toolbar counterpart of hide_MenuItem, with the same ignore-all error handling as
		/// enable_ToolBarButton.
		/// </summary>
		public virtual void hide_ToolBarButton(string _URN, string _Toolbar, bool _Visible)
		{
			try
			{
				if(m_ActiveApplication.Explorer.CommandBarCollection[_Toolbar].ControlCollection[_URN] != null)
				{
					m_ActiveApplication.Explorer.CommandBarCollection[_Toolbar].ControlCollection[_URN].IsVisible = _Visible;
				}
			}
			catch
			{
			}
		}
		/// <summary>
		/// Changes only the display text; the tooltip is left as it was, unlike rename_ToolbarItem.
		/// </summary>
		public virtual void rename_MenuItem(string _URN, string _NewName)
		{
			if(m_ActiveApplication.Explorer.CommandBarCollection[StringTable.StringTable.Get(58688)].ControlCollection[_URN] != null)
			{
				m_ActiveApplication.Explorer.CommandBarCollection[StringTable.StringTable.Get(58722)].ControlCollection[_URN].Text = _NewName;
			}
		}
		/// <summary>
		/// Text and tooltip both take the new name between SuspendLayout and ResumeLayout, so the
		/// toolbar lays out once for both changes.
		/// </summary>
		public virtual void rename_ToolbarItem(string _URN, string _ToolbarName, string _NewName)
		{
			if(m_ActiveApplication.Explorer.CommandBarCollection[_ToolbarName].ControlCollection[_URN] != null)
			{
				m_ActiveApplication.Explorer.CommandBarCollection[_ToolbarName].SuspendLayout();
				m_ActiveApplication.Explorer.CommandBarCollection[_ToolbarName].ControlCollection[_URN].Text = _NewName;
				m_ActiveApplication.Explorer.CommandBarCollection[_ToolbarName].ControlCollection[_URN].ToolTip = _NewName;
				m_ActiveApplication.Explorer.CommandBarCollection[_ToolbarName].ResumeLayout();
			}
		}
		/// <summary>
		/// Adds a button to the named toolbar and returns whether it was added. The icon is loaded
		/// only for a non-empty existing path; a load failure is reported when interactive and
		/// returns false before the toolbar is touched. Unlike the menu creators, no existing
		/// control is removed and no handler is registered.
		/// </summary>
		public virtual bool new_ToolBarButton(string _Urn, string _ToolbarName, string _Text, string _Tooltip, bool _IncludeSeparator, string _Iconfile, CommandBarControl.ItemDisplayStyle _DisplayStyle = (CommandBarControl.ItemDisplayStyle)0)
		{
			Icon _Icon = null;
			CommandBarControl.ItemDisplayStyle _Style = _DisplayStyle;
			if(_Iconfile != "" && File.Exists(_Iconfile))
			{
				try
				{
					_Icon = new Icon(_Iconfile);
				}
				catch(Exception ex)
				{
					if(Environment.UserInteractive)
					{
						MessageBox.Show(StringTable.StringTable.Get(58756) + _Iconfile + StringTable.StringTable.Get(58808) + _Text + StringTable.StringTable.Get(58842) + ex.Message, ex.GetType().ToString());
					}
					return false;
				}
			}
			// The button is built before the null check, so a missing toolbar just discards it and
			// returns false.
			CommandBar _Toolbar = m_ActiveApplication.Explorer.CommandBarCollection[_ToolbarName];
			CommandBarButton _ToolbarButton = new CommandBarButton(_Text, _Tooltip, (EventHandler)null, _Urn, _Icon, _Style, _IncludeSeparator);
			if(_Toolbar == null)
			{
				return false;
			}
			_Toolbar.ControlCollection.Add(_ToolbarButton);
			return true;
		}
		/// <summary>
		/// The button gets the display style passed in.
		/// </summary>
		public virtual bool new_ToolBarButton(string _Urn, string _ToolbarName, string _Text, string _Tooltip, bool _IncludeSeparator, Icon _Icon, CommandBarControl.ItemDisplayStyle _DisplayStyle)
		{
			// With a ready Icon there is no file access and no icon error path; a null toolbar
			// gives false, and otherwise the button is added and true returned.
			CommandBarControl.ItemDisplayStyle _Style = _DisplayStyle;
			CommandBar _Toolbar = m_ActiveApplication.Explorer.CommandBarCollection[_ToolbarName];
			CommandBarButton _Button = new CommandBarButton(_Text, _Tooltip, (EventHandler)null, _Urn, _Icon, _Style, _IncludeSeparator);
			if(_Toolbar == null)
			{
				return false;
			}
			_Toolbar.ControlCollection.Add(_Button);
			return true;
		}
		/// <summary>
		/// Removes a top-level control that Find returns for the URN; any exception during lookup
		/// or removal is ignored.
		/// </summary>
		public void remove_Menu(string _URN)
		{
			try
			{
				CommandBar _Bar = m_ActiveApplication.Explorer.CommandBarCollection[StringTable.StringTable.Get(58850)];
				CommandBarControl _Item = _Bar.ControlCollection.Find(_URN);
				_Bar.ControlCollection.Remove(_Item);
			}
			catch
			{
			}
		}
		/// <summary>
		/// Depth-first search by Command that returns the first match in preorder, or null. The top
		/// level compares the URN as given, while nested levels compare it with trailing '/'
		/// trimmed. So for "a/b/" a top-level Command must be "a/b/", but a nested one matches on
		/// "a/b".
		/// </summary>
		public CommandBarControl GetMenuItem(string URN)
		{
			CommandBarControls _Controls = m_ActiveApplication.Explorer.CommandBarCollection[StringTable.StringTable.Get(58884)].ControlCollection;
			foreach(CommandBarControl _Control in _Controls)
			{
				if(_Control.Command == URN)
				{
					return _Control;
				}
				if(_Control.SubItems != null && _Control.SubItems.Length != 0)
				{
					CommandBarControl _Found = GetMenuItem(URN, _Control.SubItems);
					if(_Found != null)
					{
						return _Found;
					}
				}
			}
			return null;
		}
		/// <summary>
		/// Recursive step for nested levels; a null array returns null, and callers skip empty
		/// sub-item arrays through their Length check.
		/// </summary>
		public CommandBarControl GetMenuItem(string URN, CommandBarControl[] items)
		{
			if(items == null)
			{
				return null;
			}
			for(int i = 0; i < items.Length; i++)
			{
				CommandBarControl commandBarControl = items[i];
				// TrimEnd('/') strips every trailing slash, so "x//" becomes "x"; it is recomputed
				// for each item compared.
				if(commandBarControl.Command == URN.TrimEnd('/'))
				{
					return commandBarControl;
				}
				if(commandBarControl.SubItems != null && commandBarControl.SubItems.Length != 0)
				{
					CommandBarControl result = GetMenuItem(URN, commandBarControl.SubItems);
					if(result != null)
					{
						return result;
					}
				}
			}
			return null;
		}
		/// <summary>
		/// Removes only the menu control; the empty toolbar name is never read because the toolbar
		/// flag is false.
		/// </summary>
		public void remove_MenuItem(string urn)
		{
			remove_MenuItem(urn, false, "");
		}
		/// <summary>
		/// Uses the toolbar name from the string table when the matching toolbar button should be
		/// removed too.
		/// </summary>
		public void remove_MenuItem(string urn, bool toolbar)
		{
			remove_MenuItem(urn, toolbar, StringTable.StringTable.Get(58918));
		}
		/// <summary>
		/// Detaches the control from its parent menu. If that throws because there is no separator,
		/// no parent or a failed removal, it removes the control from the bar's top-level
		/// collection instead. The outer catch swallows every failure, so the call does not throw
		/// for an absent URN.
		/// </summary>
		public void remove_MenuItem(string _URN, bool _hasToolbarButton, string _ToolbarName)
		{
			try
			{
				// Revoking first means the command is gone even if locating or removing the
				// control fails below.
				m_ActiveApplication.RevokeCommand(_URN);
				CommandBarControl _Item = m_ActiveApplication.Explorer.CommandBarCollection[StringTable.StringTable.Get(58966)].ControlCollection[_URN];
				try
				{
					m_ActiveApplication.Explorer.CommandBarCollection[StringTable.StringTable.Get(59000)].ControlCollection[get_ParentURN(_URN)].RemoveSubItem(_Item);
				}
				catch
				{
					m_ActiveApplication.Explorer.CommandBarCollection[StringTable.StringTable.Get(59034)].ControlCollection.Remove(_Item);
				}
				if(_hasToolbarButton)
				{
					// Passes false because the command was already revoked above.
					remove_ToolbarItem(_URN, _ToolbarName, false);
				}
			}
			catch
			{
			}
		}
		/// <summary>
		/// Removes a button from the named toolbar when present, optionally revoking its command;
		/// an absent button or any exception ends the call quietly.
		/// </summary>
		public void remove_ToolbarItem(string _URN, string _ToolbarName, bool _RevokeCommand)
		{
			try
			{
				bool _exists_ToolbarItem = exists_ToolbarItem(_URN, _ToolbarName);
				if(!_exists_ToolbarItem)
				{
					return;
				}
				if(_RevokeCommand)
				{
					m_ActiveApplication.RevokeCommand(_URN);
				}
				CommandBarControl _Control = m_ActiveApplication.Explorer.CommandBarCollection[_ToolbarName].ControlCollection[_URN];
				m_ActiveApplication.Explorer.CommandBarCollection[_ToolbarName].ControlCollection.Remove(_Control);
			}
			catch
			{
			}
		}
		/// <summary>
		/// Adds one ListItem per stage of every process, in process-then-stage order, with text
		/// formatted by a string-table pattern from the process and stage names. Two processes with
		/// three and two stages give five entries. DisplayMember and ValueMember are set after the
		/// items, to property names from the string table.
		/// </summary>
		public void fillComboBoxWith_OpportunityProcessAndStages(ref ComboBox _Cmb, bool _ClearCurrentValues, string _SelectedValue)
		{
			if(_ClearCurrentValues)
			{
				_Cmb.Items.Clear();
			}
			Process[] _Processes = m_ActClass2.actfwk.StageManager.Processes;
			for(int _i = 0; _i < _Processes.Length; _i++)
			{
				Process _Process = _Processes[_i];
				Stage[] _Stages = _Process.Stages;
				for(int _j = 0; _j < _Stages.Length; _j = _j + 1)
				{
					Stage _Stage = _Stages[_j];
					_Cmb.Items.Add(new ListItem(string.Format(StringTable.StringTable.Get(59068), _Process.Name, _Stage.Name), _Stage));
				}
			}
			_Cmb.DisplayMember = StringTable.StringTable.Get(59088);
			_Cmb.ValueMember = StringTable.StringTable.Get(59100);
		}
		public void fillComboBoxWith_OpportunityStages(string _ProcessName, ref ComboBox _Cmb, bool _ClearCurrentValues, string _SelectedValue)
		{
			// Resolves the process by name through the Opportunities helper; the overload below
			// reads Stages from it directly, so the name must resolve to a non-null process.
			Process process = m_ActClass2.Opportunities.getProcess(_ProcessName);
			fillComboBoxWith_OpportunityStages(process, ref _Cmb, _ClearCurrentValues, _SelectedValue);
		}
		/// <summary>
		/// Adds the Stage objects themselves, so the combo shows whichever Stage member
		/// DisplayMember names.
		/// </summary>
		public void fillComboBoxWith_OpportunityStages(Process _Process, ref ComboBox _Cmb, bool _ClearCurrentValues, string _SelectedValue)
		{
			if(_ClearCurrentValues)
			{
				_Cmb.Items.Clear();
			}
			_Cmb.DisplayMember = StringTable.StringTable.Get(59110);
			Stage[] stages = _Process.Stages;
			for(int i = 0; i < stages.Length; i = i + 1)
			{
				Stage item = stages[i];
				_Cmb.Items.Add(item);
			}
			// FindString picks the first item whose text starts with the value, ignoring case; no
			// match returns -1, which clears the selection.
			if(!string.IsNullOrEmpty(_SelectedValue))
			{
				_Cmb.SelectedIndex = _Cmb.FindString(_SelectedValue);
			}
		}
		/// <summary>
		/// Looks the pick list up by name; a null result makes the overload below return without
		/// touching the combo.
		/// </summary>
		public void fillComboBoxWith_PickListText(string _PickListName, ref ComboBox _Cmb, bool _ClearCurrentValues, bool _AddBlankEntry, string _SelectedValue)
		{
			PickList _PickList = m__sActiveManager.PickLists.GetPickList(_PickListName);
			fillComboBoxWith_PickListText(_PickList, ref _Cmb, _ClearCurrentValues, _AddBlankEntry, _SelectedValue);
		}
		/// <summary>
		/// Adds raw item values. An exact string match on _SelectedValue selects that index, and
		/// because the loop never breaks, the last of several equal values wins. Without a match, a
		/// DropDownList falls back to a prefix search and an editable combo shows _SelectedValue as
		/// its text.
		/// </summary>
		public void fillComboBoxWith_PickListText(PickList _PickList, ref ComboBox _Cmb, bool _ClearCurrentValues, bool _AddBlankEntry, string _SelectedValue)
		{
			if(_PickList == null)
			{
				return;
			}
			if(_ClearCurrentValues)
			{
				_Cmb.Items.Clear();
			}
			// The blank entry is not part of the matching loop, so an empty _SelectedValue reaches
			// it only through the fallback below.
			if(_AddBlankEntry)
			{
				_Cmb.Items.Add("");
			}
			foreach(PickListItem item in _PickList.Items)
			{
				int num = _Cmb.Items.Add(item.Value);
				if(item.Value.ToString() == _SelectedValue)
				{
					_Cmb.SelectedIndex = num;
				}
			}
			// A selection left over from items kept when _ClearCurrentValues is false also counts
			// here and stops the fallback.
			if(_Cmb.SelectedIndex != -1)
			{
				return;
			}
			// A DropDownList holds no free text, so only an existing item can be chosen; -1 from
			// FindString clears the selection.
			if(_Cmb.DropDownStyle == ComboBoxStyle.DropDownList)
			{
				_Cmb.SelectedIndex = _Cmb.FindString(_SelectedValue);
				return;
			}
			// Editable styles accept text outside the list, so the value shows even when no item
			// matches.
			_Cmb.Text = _SelectedValue;
		}
		/// <summary>
		/// Resolves the pick list by name and forwards all options unchanged.
		/// </summary>
		public void fillComboBoxWith_PickListTextAndDescription(string _PickListName, ref ComboBox _Cmb, bool _ClearCurrentValues, bool _AddBlankEntry, string _SelectedValue)
		{
			fillComboBoxWith_PickListTextAndDescription(m__sActiveManager.PickLists.GetPickList(_PickListName), ref _Cmb, _ClearCurrentValues, _AddBlankEntry, _SelectedValue);
		}
		/// <summary>
		/// Uses the same selection rules as the text-only filler, but each entry is a ListItem that
		/// pairs text formatted from value and description with the PickListItem. Matching still
		/// compares only the value: value "A" with description "Alpha" matches _SelectedValue "A",
		/// not the formatted text.
		/// </summary>
		public void fillComboBoxWith_PickListTextAndDescription(PickList _PickList, ref ComboBox _Cmb, bool _ClearCurrentValues, bool _AddBlankEntry, string _SelectedValue)
		{
			if(_PickList == null)
			{
				return;
			}
			if(_ClearCurrentValues)
			{
				_Cmb.Items.Clear();
			}
			if(_AddBlankEntry)
			{
				_Cmb.Items.Add("");
			}
			_Cmb.DisplayMember = StringTable.StringTable.Get(59122);
			_Cmb.ValueMember = StringTable.StringTable.Get(59134);
			foreach(PickListItem item in _PickList.Items)
			{
				int num = _Cmb.Items.Add(new ListItem(string.Format(StringTable.StringTable.Get(59148), item.Value, item.Description), item));
				if(item.Value.ToString() == _SelectedValue)
				{
					_Cmb.SelectedIndex = num;
				}
			}
			if(_Cmb.SelectedIndex != -1)
			{
				return;
			}
			if(_Cmb.DropDownStyle == ComboBoxStyle.DropDownList)
			{
				_Cmb.SelectedIndex = _Cmb.FindString(_SelectedValue);
				return;
			}
			_Cmb.Text = _SelectedValue;
		}
		/// <summary>
		/// Resolves the pick list by name and forwards all options unchanged.
		/// </summary>
		public void fillComboBoxWith_PickListItems(string _PickListName, ref ComboBox _Cmb, bool _ClearCurrentValues, bool _AddBlankEntry, string _SelectedValue)
		{
			fillComboBoxWith_PickListItems(m__sActiveManager.PickLists.GetPickList(_PickListName), ref _Cmb, _ClearCurrentValues, _AddBlankEntry, _SelectedValue);
		}
		/// <summary>
		/// Like the value-and-description filler, but the ListItem text is formatted from the value
		/// alone while the PickListItem stays attached.
		/// </summary>
		public void fillComboBoxWith_PickListItems(PickList _PickList, ref ComboBox _Cmb, bool _ClearCurrentValues, bool _AddBlankEntry, string _SelectedValue)
		{
			if(_PickList == null)
			{
				return;
			}
			if(_ClearCurrentValues)
			{
				_Cmb.Items.Clear();
			}
			if(_AddBlankEntry)
			{
				_Cmb.Items.Add("");
			}
			_Cmb.DisplayMember = StringTable.StringTable.Get(59170);
			_Cmb.ValueMember = StringTable.StringTable.Get(59182);
			foreach(PickListItem item in _PickList.Items)
			{
				int num = _Cmb.Items.Add(new ListItem(string.Format(StringTable.StringTable.Get(59196), item.Value), item));
				if(item.Value.ToString() == _SelectedValue)
				{
					_Cmb.SelectedIndex = num;
				}
			}
			if(_Cmb.SelectedIndex != -1)
			{
				return;
			}
			if(_Cmb.DropDownStyle == ComboBoxStyle.DropDownList)
			{
				_Cmb.SelectedIndex = _Cmb.FindString(_SelectedValue);
				return;
			}
			_Cmb.Text = _SelectedValue;
		}
		/// <summary>
		/// Binds the user array as DataSource, with the display member from the string table; the
		/// selection is set only when a user is passed.
		/// </summary>
		public void fillComboBoxWith_UserRecords(ref ComboBox _Cmb, User _SelectedUser)
		{
			User[] _Users = m_ActClass2.actfwk.Users.Users;
			_Cmb.DataSource = _Users;
			_Cmb.DisplayMember = StringTable.StringTable.Get(59206);
			if(_SelectedUser != null)
			{
				_Cmb.SelectedItem = _SelectedUser;
			}
		}
		/// <summary>
		/// Binds companies sorted by the helper's company-name sort. A null or empty list leaves
		/// the combo as it was, so no binding or selection is attempted.
		/// </summary>
		public void fillComboBoxWith_CompanyRecords(ref ComboBox CMB, Company SELECTEDCOMPANY)
		{
			CompanyList companies = m_ActClass2.actfwk.Companies.GetCompanies(m_ActClass2.Companies.SortBy_CompanyName);
			if(companies != null && ((DataList<IData>)companies).Count > 0)
			{
				CMB.DataSource = companies;
				CMB.DisplayMember = StringTable.StringTable.Get(59232);
				if(SELECTEDCOMPANY != null)
				{
					CMB.SelectedItem = SELECTEDCOMPANY;
				}
			}
		}
		/// <summary>
		/// Hands the page to the layout designer manager for the current layout, while the
		/// positional overload inserts into the view's tab control directly.
		/// </summary>
		public void addTabTo_CurrentView(TabPage _TabPage)
		{
			m_ActiveApplication.UILayoutDesignerManager.AddTabToCurrentLayout(_TabPage);
		}
		public void addTabTo_CurrentView(TabPage _TabPage, int _Position)
		{
			addTabTo_View(m_ActiveApplication.CurrentView, _TabPage, _Position);
		}
		/// <summary>
		/// Reads a non-public instance field, named by the string table, from the view's runtime
		/// type through InvokeMember. A missing field throws MissingFieldException, a value that is
		/// not a TabControl becomes null and ends the call, and a null view returns at once.
		/// </summary>
		public void addTabTo_View(IView _View, TabPage _TabPage, int _Position)
		{
			if(_View == null)
			{
				return;
			}
			Type viewType = _View.GetType();
			TabControl tabControl = viewType.InvokeMember(StringTable.StringTable.Get(59244), BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.GetField, null, _View, new object[0]) as TabControl;
			if(tabControl != null)
			{
				// The page lands at _Position, and the tabs from that index on move one place
				// right.
				tabControl.TabPages.Insert(_Position, _TabPage);
			}
		}
		/// <summary>
		/// Inserts the page right after the first tab whose Text equals _AfterTabNamed exactly:
		/// tabs A, B, C with "B" give A, B, new, C. With no match, or no tabs, the page is appended
		/// at the end.
		/// </summary>
		public void addTabTo_View(IView _View, TabPage _TabPage, string _AfterTabNamed)
		{
			if(_View == null)
			{
				return;
			}
			Type viewType = _View.GetType();
			TabControl tabControl = viewType.InvokeMember(StringTable.StringTable.Get(59256), BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.GetField, null, _View, new object[0]) as TabControl;
			if(tabControl == null)
			{
				return;
			}
			if(tabControl.TabPages.Count > 0)
			{
				for(int num = 0; num < tabControl.TabPages.Count; num++)
				{
					if(tabControl.TabPages[num].Text == _AfterTabNamed)
					{
						tabControl.TabPages.Insert(num + 1, _TabPage);
						return;
					}
				}
			}
			tabControl.TabPages.Add(_TabPage);
		}
		/// <summary>
		/// Removes the given page object from the view's tab control; a null view or a
		/// non-TabControl field ends the call.
		/// </summary>
		public void removeTabFrom_View(IView _View, TabPage _TabPage)
		{
			if(_View == null)
			{
				return;
			}
			Type viewType = _View.GetType();
			TabControl tabControl = viewType.InvokeMember(StringTable.StringTable.Get(59268), BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.GetField, null, _View, new object[0]) as TabControl;
			if(tabControl != null)
			{
				tabControl.TabPages.Remove(_TabPage);
			}
		}
		/// <summary>
		/// Selects the first tab whose Text equals _TabName, and no match leaves the current
		/// selection. There is no null check on _View, so it must be non-null.
		/// </summary>
		public void set_ActiveTAB(string _TabName, Form _View)
		{
			Type viewType = _View.GetType();
			TabControl tabControl = viewType.InvokeMember(StringTable.StringTable.Get(59280), BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.GetField, null, _View, new object[0]) as TabControl;
			if(tabControl == null)
			{
				return;
			}
			foreach(TabPage page in tabControl.TabPages)
			{
				if(page.Text == _TabName)
				{
					tabControl.SelectedTab = page;
					return;
				}
			}
		}
		/// <summary>
		/// Returns string.Empty when the field does not hold a TabControl; SelectedTab is read
		/// directly, so the control must have a selected tab.
		/// </summary>
		public string get_ActiveTAB(Form _View)
		{
			Type viewType = _View.GetType();
			TabControl tabControl = viewType.InvokeMember(StringTable.StringTable.Get(59292), BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.GetField, null, _View, new object[0]) as TabControl;
			string _get_ActiveTAB;
			if(tabControl != null)
			{
				_get_ActiveTAB = tabControl.SelectedTab.Text;
			}
			else
			{
				_get_ActiveTAB = string.Empty;
			}
			return _get_ActiveTAB;
		}
		/// <summary>
		/// Returns the form's tab control field, or null when the field holds something else.
		/// </summary>
		public TabControl get_TabControl(Form _View)
		{
			Type viewType = _View.GetType();
			TabControl _get_TabControl = viewType.InvokeMember(StringTable.StringTable.Get(59304), BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.GetField, null, _View, new object[0]) as TabControl;
			return _get_TabControl;
		}
		/// <summary>
		/// Returns the first tab whose Text matches exactly, or null.
		/// </summary>
		public TabPage get_TabPage(Form _View, string _TabText)
		{
			Type viewType = _View.GetType();
			TabControl tabControl = viewType.InvokeMember(StringTable.StringTable.Get(59316), BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.GetField, null, _View, new object[0]) as TabControl;
			if(tabControl != null)
			{
				foreach(TabPage page2 in tabControl.TabPages)
				{
					if(page2.Text == _TabText)
					{
						return page2;
					}
				}
			}
			return null;
		}
		/// <summary>
		/// Also reports the page's index through _PageIndex, which stays -1 when nothing matches or
		/// no TabControl is found; a match on the third tab gives index 2.
		/// </summary>
		public TabPage get_TabPage(Form _View, string _TabName, out int _PageIndex)
		{
			_PageIndex = -1;
			Type viewType = _View.GetType();
			TabControl tabControl = viewType.InvokeMember(StringTable.StringTable.Get(59328), BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.GetField, null, _View, new object[0]) as TabControl;
			if(tabControl != null)
			{
				for(int _i = 0; _i < tabControl.TabPages.Count; _i++)
				{
					if(tabControl.TabPages[_i].Text == _TabName)
					{
						_PageIndex = _i;
						return tabControl.TabPages[_i];
					}
				}
			}
			return null;
		}
		/// <summary>
		/// Opens a view inside the host by reflection. It creates an agent from a host-assembly
		/// type named in the string table, then builds a second host object from the view, its
		/// display name, the agent and its command bars. That object is registered in a non-public
		/// Hashtable of the host's view manager and then passed to a non-public host method.
		/// </summary>
		public void showCustomView(IView view)
		{
			object objValue = null;
			BindingFlags bindingFlags = BindingFlags.Instance | BindingFlags.NonPublic;
			CultureInfo currentCulture = CultureInfo.CurrentCulture;
			object[] args = new object[1]
			{
				m_ActiveApplication
			};
			// Assembly.CreateInstance ignores case, reaches non-public constructors through
			// bindingFlags and returns null for an unknown type, which ends the call. It runs
			// outside any try, so a constructor mismatch propagates to the caller.
			ViewAgent _ViewAgent = (ViewAgent)m_ActiveApplication.GetType().Assembly.CreateInstance(StringTable.StringTable.Get(59340), true, bindingFlags, (Binder)null, args, currentCulture, (object[])null);
			if(_ViewAgent == null)
			{
				return;
			}
			// Every failure in this block is swallowed. Hashtable.Add throws ArgumentException
			// when the string-table key is already present, as on a second call, but objValue is
			// already set by then, so the new object is still shown below.
			try
			{
				// The display name fills both the second and the fifth constructor slot.
				args = new object[5]
				{
					view,
					view.InterfaceDisplayName(),
					_ViewAgent,
					view.GetCommandBarCollection(),
					view.InterfaceDisplayName()
				};
				// GetObjectValue returns reference types unchanged and a boxed copy for value
				// types.
				objValue = RuntimeHelpers.GetObjectValue(m_ActiveApplication.GetType().Assembly.CreateInstance(StringTable.StringTable.Get(59376), true, bindingFlags, (Binder)null, args, currentCulture, (object[])null));
				// The view manager comes from a non-public instance property of the application,
				// and its Hashtable from a non-public field of the manager.
				ViewManager viewManager = (ViewManager)m_ActiveApplication.GetType().GetProperty(StringTable.StringTable.Get(59414), BindingFlags.Instance | BindingFlags.NonPublic).GetValue(m_ActiveApplication, new object[0]);
				((Hashtable)viewManager.GetType().GetField(StringTable.StringTable.Get(59440), BindingFlags.Instance | BindingFlags.NonPublic).GetValue(viewManager)).Add(StringTable.StringTable.Get(59454), RuntimeHelpers.GetObjectValue(objValue));
			}
			catch
			{
			}
			// Skipped when creation failed or threw, so the host method never receives null.
			if(objValue != null)
			{
				try
				{
					// Invoke wraps any exception from the target in TargetInvocationException,
					// whose own message is what the dialog shows.
					m_ActiveApplication.GetType().GetMethod(StringTable.StringTable.Get(59490), bindingFlags).Invoke(m_ActiveApplication, new object[1]
					{
						RuntimeHelpers.GetObjectValue(objValue)
					});
				}
				catch(Exception ex)
				{
					if(Environment.UserInteractive)
					{
						MessageBox.Show(ex.Message);
					}
				}
			}
		}
		/// <summary>
		/// Follows the same sequence as showCustomView with names from different string-table
		/// entries, but the final invoke is unguarded, so its exceptions reach the caller instead
		/// of a dialog.
		/// </summary>
		public void ShowCustomView(IView view)
		{
			object objValue = null;
			BindingFlags bindingFlags = BindingFlags.Instance | BindingFlags.NonPublic;
			CultureInfo currentCulture = CultureInfo.CurrentCulture;
			object[] args = new object[1]
			{
				m_ActiveApplication
			};
			ViewAgent viewAgent = (ViewAgent)m_ActiveApplication.GetType().Assembly.CreateInstance(StringTable.StringTable.Get(59510), true, bindingFlags, (Binder)null, args, currentCulture, (object[])null);
			if(viewAgent == null)
			{
				return;
			}
			try
			{
				args = new object[5]
				{
					view,
					view.InterfaceDisplayName(),
					viewAgent,
					view.GetCommandBarCollection(),
					view.InterfaceDisplayName()
				};
				objValue = RuntimeHelpers.GetObjectValue(m_ActiveApplication.GetType().Assembly.CreateInstance(StringTable.StringTable.Get(59546), true, bindingFlags, (Binder)null, args, currentCulture, (object[])null));
				ViewManager viewManager = (ViewManager)m_ActiveApplication.GetType().GetProperty(StringTable.StringTable.Get(59584), BindingFlags.Instance | BindingFlags.NonPublic).GetValue(m_ActiveApplication, new object[0]);
				((Hashtable)viewManager.GetType().GetField(StringTable.StringTable.Get(59610), BindingFlags.Instance | BindingFlags.NonPublic).GetValue(viewManager)).Add(StringTable.StringTable.Get(59624), RuntimeHelpers.GetObjectValue(objValue));
			}
			catch
			{
			}
			if(objValue != null)
			{
				m_ActiveApplication.GetType().GetMethod(StringTable.StringTable.Get(59668), bindingFlags).Invoke(m_ActiveApplication, new object[1]
				{
					RuntimeHelpers.GetObjectValue(objValue)
				});
			}
		}
		/// <summary>
		/// Wraps one contact in a contact list and runs the list merge with the same template.
		/// </summary>
		public void mailMerge(Contact _Contact, string _TemplateFilename)
		{
			ContactList _ContactList = m__sActiveManager.Contacts.GetContactAsContactList(_Contact);
			mailMerge(_ContactList, _TemplateFilename);
		}
		/// <summary>
		/// Merges contacts into a word-processor document built from a template. It returns without
		/// action when there is no word processor manager, the list is null or empty, the template
		/// file is missing, the merge flag is false, or the current contact detail view fails to
		/// save.
		/// </summary>
		public void mailMerge(ContactList _ContactList, string _TemplateFilename)
		{
			IWordProcessorManager _IWordProcessorManager = ActClass_Reflection.getProperty(m_ActiveApplication.UICorrespondenceManager, StringTable.StringTable.Get(59688)) as IWordProcessorManager;
			if(_IWordProcessorManager == null || _ContactList == null || ((DataList<IData>)_ContactList).Count <= 0)
			{
				return;
			}
			if(!File.Exists(_TemplateFilename))
			{
				return;
			}
			// The member value is unboxed to bool, so it must hold a bool.
			bool _MergeEnabled = (bool)ActClass_Reflection.getMember(m_ActiveApplication.UICorrespondenceManager, StringTable.StringTable.Get(59746));
			if(!_MergeEnabled)
			{
				return;
			}
			// When the current view is a contact detail view, it is saved first, and a false
			// result aborts the merge.
			if(m_ActiveApplication.CurrentView is IContactDetailView && !((IContactDetailView)m_ActiveApplication.CurrentView).Save())
			{
				return;
			}
			if(((DataList<IData>)_ContactList).Count > 0)
			{
				// Only FileNotFoundException is caught; other failures while filling the merge
				// info or creating the document propagate.
				try
				{
					MailMergeInfoBase _MergeInfo = new MailMergeInfoBase();
					// The output type member is written through the reflection helper rather than
					// a property setter.
					ActClass_Reflection.setMember(_MergeInfo, StringTable.StringTable.Get(59790), (OutputType)0);
					_MergeInfo.MergeContacts = _ContactList;
					_MergeInfo.TemplateType = ((PredefinedWordProcessorFilesTypes)(4));
					_MergeInfo.MergeTemplate = _TemplateFilename;
					_IWordProcessorManager.CreateMergeDocument(_MergeInfo);
				}
				catch(FileNotFoundException)
				{
				}
			}
		}
		/// <summary>
		/// Returns the first layout of the type whose layoutName equals the name exactly, or
		/// default(LayoutFileInfo) when none does.
		/// </summary>
		public LayoutFileInfo GetLayoutInfo(LayoutType LAYOUT_TYPE, string LAYOUT_NAME)
		{
			LayoutFileInfo[] _LayoutsAvailable = m_ActiveApplication.UILayoutDesignerManager.GetAvailableLayouts(LAYOUT_TYPE);
			for(int _i = 0; _i < _LayoutsAvailable.Length; _i++)
			{
				LayoutFileInfo item = _LayoutsAvailable[_i];
				if(item.layoutName == LAYOUT_NAME)
				{
					return item;
				}
			}
			return default(LayoutFileInfo);
		}
		/// <summary>
		/// Switches the current layout to the named one for the active view's kind. The view's
		/// display name is compared with four string-table entries to choose layout type 1, 3, 2 or
		/// 4. An empty name, or any other view, leaves type 0 and returns.
		/// </summary>
		public void ChangeLayout(string LAYOUT_NAME)
		{
			LayoutType _LayoutTYPE = (LayoutType)0;
			string visitor = m_ActiveApplication.CurrentView.InterfaceDisplayName();
			if(string.IsNullOrEmpty(visitor))
			{
				return;
			}
			if(visitor == StringTable.StringTable.Get(59814))
			{
				_LayoutTYPE = (LayoutType)1;
			}
			else if(visitor == StringTable.StringTable.Get(59846))
			{
				_LayoutTYPE = (LayoutType)3;
			}
			else if(visitor == StringTable.StringTable.Get(59878))
			{
				_LayoutTYPE = (LayoutType)2;
			}
			else if(visitor == StringTable.StringTable.Get(59906))
			{
				_LayoutTYPE = (LayoutType)4;
			}
			if(_LayoutTYPE == (LayoutType)0)
			{
				return;
			}
			// A name that matches none of the available layouts ends the loop with no change.
			LayoutFileInfo[] array = m_ActiveApplication.UILayoutDesignerManager.GetAvailableLayouts(_LayoutTYPE);
			for(int num2 = 0; num2 < array.Length; num2++)
			{
				LayoutFileInfo layout = array[num2];
				if(layout.layoutName == LAYOUT_NAME)
				{
					LayoutFileInfo layoutCurrent = m_ActiveApplication.UILayoutDesignerManager.GetCurrentLayout(_LayoutTYPE);
					// SetCurrentLayout runs only when the current layout's name differs, so asking
					// for the active layout does nothing.
					if(layoutCurrent.layoutName != layout.layoutName)
					{
						m_ActiveApplication.UILayoutDesignerManager.SetCurrentLayout(layout);
					}
					return;
				}
			}
		}
	}
}
