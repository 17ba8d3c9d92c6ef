using System;
using System.Collections.Generic;
using System.Linq;
using Act.Framework;
using Act.Framework.PickLists;
using Act.Framework.Histories;
using Act.UI;
using System.Collections;
using Act.Framework.Companies;
using Act.Framework.Contacts;
using Act.Framework.Users;
using Act.Framework.Groups;
using Act.Framework.Associations;
using Act.Framework.ComponentModel;

namespace IxviVex
{
	public class ActClass_PickLists
	{
		ActClass2 objAct;
		ActFramework act;
		ActApplication actact;

		// called on start
		public ActClass_PickLists(ActClass2 _ActClass2)
		{
			objAct = _ActClass2;
			act = objAct.Framework;
			actact = objAct.actapp;
		}

		// given the name of a pickist, create a basic
		// picklist of string values from an array
		public PickList new_PickList(string _Name,
			List<PickListItem> _NewPickListItems = null)
		{
			// create the picklist
			PickList _PPT = act.PickLists.CreatePickList(
				PickListType.Text, _Name);

			// Items are added and saved only when a non-empty list is given, so with no items the
			// new list is returned without an UpdatePickList call.
			if ((_PPT != null) &&
				(_NewPickListItems != null) &&
				(_NewPickListItems.Count > 0))
			{
				// loop thru list and add items to new pick list
				foreach (PickListItem _PLI in _NewPickListItems)
					_PPT.Items.Add(_PLI);

				// save the new picklist
				act.PickLists.UpdatePickList(_PPT);
			}
			return _PPT;
		}

		// find the desired picklist

                // pass the history enum 
		// HistoryType.Notes - Notes
		// HistoryType.Phone - Calls
		// HistoryType.Meeting - Meetings
		// HistoryType.Email - Emails
		// HistoryType.Fax - Fax
		// HistoryType.ToDo - ToDos
		// HistoryType.Letter - Tasks
		public PickList getPickList(HistoryType _HistoryType)
		{
			// The framework call returns a more general type, so the cast fails at run time if
			// that object is not a PickList.
			return (PickList) act.Histories.GetPicklistForHistoryType(_HistoryType);
		}

		// given the name, find and return the picklist
		// if it doesn't exist, create a blank picklist
		public PickList getPickList(string _PickListName, bool _Create)
		{
			// An empty description is passed, so a list created here has no description and no
			// items.
			return getPickList(_PickListName, _Create, "");
		}

		// given the name, find and return the picklist
		// if it doesn't exist, create a new picklist
		public PickList getPickList(string _PickListName, bool _Create,
			string _PickListDescription,
			List<PickListItem> _NewPickListItems)
		{
			return getPickList(_PickListName, _Create, _PickListDescription,
				_NewPickListItems, PickListType.Text);
		}

		// given the name, find and return the picklist
		// if it doesn't exist, create a new picklist
		public PickList getPickList(string _PickListName, bool _Create,
			string _PickListDescription,
			List<PickListItem> _NewPickListItems, PickListType _PickListType)
		{
			// The cast keeps a null result as null, which is the signal to create the list when
			// _Create is true.
			PickList _PPT = (PickList) act.PickLists.GetPickList(_PickListName);
			if ((_PPT == null) && _Create)
			{
				// optional create a new one
				// create the picklist
				_PPT = act.PickLists.CreatePickList(_PickListType,
					_PickListName, _PickListDescription);

				// Items are copied only when the list is non-empty, but UpdatePickList below runs
				// for every newly created list, even one with no items.
				if ((_PPT != null) &&
					(_NewPickListItems != null) &&
					(_NewPickListItems.Count > 0))
				{
					// loop thru list and add items to new pick list
					foreach (PickListItem _PLI in _NewPickListItems)
					{
						_PPT.Items.Add(_PLI);
					}
				}

				// save the new picklist
				act.PickLists.UpdatePickList(_PPT);
			}
			return _PPT;
		}

		// given the _Name, find and return the picklist
		// if it doesn't exist, create a new picklist
		public PickList getPickList(string _PickListName, bool _Create,
			string _PickListDescription)
		{
			// Unlike the overload that takes items, a list created here is returned without an
			// UpdatePickList call.
			PickList _PPL = (PickList) act.PickLists.GetPickList(_PickListName);
			if ((_PPL == null) && _Create)
			{
				// optional create a new one
				return act.PickLists.CreatePickList(
					PickListType.Text, _PickListName, _PickListDescription);
			}
			return _PPL;
		}

		// given the picklist _PickListName find the picklist and add the specified item
		// if that item does not already exist
		// value must be a string or int
		public void addItem(string _PickListName, object _Value, string _Description)
		{
			// Every exception is swallowed, so a missing list or a failed save leaves the caller
			// with no sign that nothing was added.
			try
			{
				// With _Create false, an unknown name never creates a list, and the call does
				// nothing.
				PickList _PL = getPickList(_PickListName, false);
				if (_PL != null)
					addItem(ref _PL, _Value, _Description);
			}
			catch
			{ }
		}

		// given the picklist _PickList find the picklist and add the specified item
		// if that item does not already exist
		// value must be a string or int
		public void addItem(ref PickList _PickList, object _Value, string _Description)
		{
			// get the picklist
			if (_PickList != null)
			{
				// create new picklist item from value and description
				PickListItem _PLI = new PickListItem(_Value, _Description);

				// if item doesn't already exist in either the value or description lists
				if (_PickList.Items.Contains(_PLI) == false)
				{
					// otherwise,
					// append a new item to the picklist
					_PickList.Items.Add(_PLI);
					// save the new picklist
					act.PickLists.UpdatePickList(_PickList);
				}
			}
		}

		// given the picklist _PickList and description, return the value
		public string findValue(PickList _PickList, string _Description)
		{
			string _Value = string.Empty;
			// A null or empty list returns string.Empty, and so does a description with no match,
			// so callers cannot tell the two apart.
			if ((_PickList != null) && (((CollectionBase)_PickList.Items).Count > 0))
			{
				// get the key from the desired value
				foreach (PickListItem _PLI in _PickList.Items)
				{
					// The match ignores case, and the first match wins when descriptions repeat.
					if (_PLI.Description.ToLower() == _Description.ToLower())
					{
						_Value = _PLI.Value.ToString();
						break;
					}
				}
			}
			return _Value;
		}

		// given the picklist _PickList and value, return the description
		public String findDescription(PickList _PickList, string _Value)
		{
			// A null or empty value returns null, while a value with no match returns
			// string.Empty.
			if (string.IsNullOrEmpty(_Value))
				return null;

			// get the value from the desired key
			string _Description = string.Empty;

			// if NOT null then
			if ((_PickList != null) && (((CollectionBase)_PickList.Items).Count > 0))
			{
				// The second argument is passed as true.
				PickListItem _PLI = _PickList.Items.FindByStringValue(_Value, true);
				if (_PLI != null)
					_Description = _PLI.Description;
			}
			return _Description;
		}

		// return a list of picklist names of a given type
		public List<string> getPickListNames(PickListType _FilterType)
		{
			List<string> _PickListNames = new List<string>();
			PickListCollection _PPC = act.PickLists.GetPickLists();
			foreach (PickList _PickList in _PPC)
			{
				// if the picklist is of the given type
				if (_PickList.Type == _FilterType)
				{
					_PickListNames.Add(_PickList.Name);
				}
			}
			return _PickListNames;
		}

		// sort pick list by description
		public List<PickListItem> sortByDescription(PickList _PickList)
		{
			// sort by description
			List<PickListItem> _SortedList = new List<PickListItem>();
			foreach (PickListItem _PLI in _PickList.Items)
			{
				_SortedList.Add(_PLI);
			}
			_SortedList.Sort(new PickListItemComparer());
			return _SortedList;
		}

		// sort by description numerically
		private class PickListItemComparer : IComparer<PickListItem>
		{
			/// <summary>
			/// Descriptions are parsed as Int16, so only whole numbers from -32768 to 32767 sort by
			/// number.
			/// </summary>
			public int Compare(PickListItem _A, PickListItem _B)
			{
				int _Result;
				// For example "2" and "10" compare as 2 < 10, not by text order.
				try
				{
					// first item
					int _X = Convert.ToInt16(_A.Description);
					int _Y = Convert.ToInt16(_B.Description);
					_Result = _X.CompareTo(_Y);
				}
				catch
				{
					// Numbers sort before text, and two texts compare as strings.
					short _N;
					bool _ANum = short.TryParse(_A.Description, out _N);
					bool _BNum = short.TryParse(_B.Description, out _N);
					_Result = _ANum == _BNum ? string.Compare(_A.Description, _B.Description) : (_ANum ? -1 : 1);
				}
				return _Result;
			}
		}

		// pass a field desriptor to get the picklist
		public PickListFieldBindingInfo getBindingInfo(
			DBFieldDescriptor _FieldDescriptor)
		{
			// The cast fails at run time if act.PickLists does not implement
			// IPickListControlSupport.
			return ((IPickListControlSupport) act.PickLists).GetPickListBindingInfo(
				_FieldDescriptor);
		}

		// pass a field descriptor to determine if the pick
		// list is multiselect
		public bool IsMultiSelect(DBFieldDescriptor _FieldDescriptor)
		{
			// Throws if getBindingInfo returns null.
			return getBindingInfo(_FieldDescriptor).IsMultiSelect;
		}

		// use this to return the list of a picklist item names
		// ADD_BLANK is added to front of list of names
		public List<string> getPickListValues(string PICKLISTNAME, bool ADD_BLANK)
		{
			// this extracts all the picklist item names and returns them
			// within a List.
			List<string> _LST = new List<string>();
			// With _Create false, a missing list comes back as null, and the overload below then
			// returns an empty list.
			PickList _APL = getPickList(PICKLISTNAME, false);
			return getPickListValues(_APL, ADD_BLANK);
		}

		// use this to return the list of a picklist item names
		// ADD_BLANK is added to front of list of names
		public List<string> getPickListValues(PickList PICKLIST, bool ADD_BLANK)
		{
			// this extracts all the picklist item names and returns them
			// within a List.
			List<string> _LST = new List<string>();

			// The blank entry is added only when the list has items, so a missing or empty list
			// never gets a leading blank.
			if ((PICKLIST != null) && (((CollectionBase)PICKLIST.Items).Count > 0))
			{
				// see if we need to add a blank at the top of the list
				if (ADD_BLANK)
					_LST.Add("");
				foreach (PickListItem _PPI in PICKLIST.Items)
				{
					// pick list items are a combination of description and
					// value; description is name
					try
					{
						// Items whose ToString throws are skipped, so the result can be shorter
						// than the item count.
						_LST.Add(_PPI.ToString());
					}
					catch
					{ }
				}
			}
			return _LST;
		}
	}
}
