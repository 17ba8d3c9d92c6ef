/*
 * Wraps the Act framework's pick list service to find, create and fill pick lists and to translate
 * between item values and their descriptions. Name lookups go through the getPickList overloads,
 * which can create a missing list. The adding paths skip an item the list already contains and
 * save changes with UpdatePickList. The value-reading helpers return empty strings or lists when a
 * list is missing or has no items. sortByDescription orders a copy of the items with the nested
 * DescriptionComparer.
 */
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using Act.Framework;
using Act.Framework.ComponentModel;
using Act.Framework.Histories;
using Act.Framework.PickLists;
using Act.UI;
using Newtonsoft.Json;

namespace IxviVex {
	public class ActClass_PickLists {
		private ActClass2 ActClass2;
		/// <summary>
		/// Lookups, creation and saves below go through this instance, so it must be set before
		/// those methods are called.
		/// </summary>
		private ActFramework ActFramework;
		private ActApplication ActApplication;


		/// <summary>
		/// Creates a Basic list with no description; items are added and UpdatePickList called only
		/// when a non-empty item list is given.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public PickList new_PickList(string _Name, List<PickListItem> _NewPickListItems = null) {
			PickList returnValue = ActFramework.PickLists.CreatePickList(PickListType.Basic, _Name);

			// Check for new pick list items
			if (returnValue != null && _NewPickListItems != null && _NewPickListItems.Count > 0) {
				foreach (PickListItem item in _NewPickListItems) {
					returnValue.Items.Add(item);
				}

				// Update pick list
				ActFramework.PickLists.UpdatePickList(returnValue);
			}

			return returnValue;
		}

		// Gets a pick list for the specified history type
		[MethodImpl(MethodImplOptions.NoInlining)]
		public PickList getPickList(HistoryType _HistoryType) {
			PickList returnValue = this.ActFramework.Histories.GetPicklistForHistoryType(_HistoryType);

			return returnValue;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public PickList getPickList(string _PickListName, bool _Create) {
			return this.getPickList(_PickListName, _Create, string.Empty);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public PickList getPickList(string _PickListName, bool _Create, string _PickListDescription, List<PickListItem> _NewPickListItems) {
			return this.getPickList(_PickListName, _Create, _PickListDescription, _NewPickListItems, PickListType.Basic);
		}

		/// <summary>
		/// An existing list is returned as it is; _NewPickListItems only fills a list this call
		/// creates.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public PickList getPickList(string _PickListName, bool _Create, string _PickListDescription, List<PickListItem> _NewPickListItems, PickListType _PickListType) {
			// Get pick list
			PickList returnValue = this.ActFramework.PickLists.GetPickList(_PickListName);

			// Check if we need to create a new one
			if (returnValue == null && _Create) {
				// Create pick list
				returnValue = this.ActFramework.PickLists.CreatePickList(_PickListType, _PickListName, _PickListDescription);

				// Check for new pick list items
				if (returnValue != null && _NewPickListItems != null && _NewPickListItems.Count > 0) {
					// UpdatePickList follows creation whether or not items were added.
					foreach (PickListItem item in _NewPickListItems) {
						returnValue.Items.Add(item);
					}
				}

				// Update pick list
				this.ActFramework.PickLists.UpdatePickList(returnValue);
			}

			return returnValue;
		}

		/// <summary>
		/// Unlike the overload above, a list created here is returned without an UpdatePickList
		/// call.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public PickList getPickList(string _PickListName, bool _Create, string _PickListDescription) {
			PickList returnValue = null;

			// Get pick list
			returnValue = this.ActFramework.PickLists.GetPickList(_PickListName);

			// Check if we need to create a new one
			if (returnValue == null && _Create) {
				// Create pick list
				returnValue = this.ActFramework.PickLists.CreatePickList(PickListType.Basic, _PickListName, _PickListDescription);
			}

			return returnValue;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void addItem(string _PickListName, object _Value, string _Description) {
			// Looks up without creating; a missing list, or any exception, makes the call do
			// nothing.
			try {
				// Create
				PickList _PickList = this.getPickList(_PickListName, false);

				// Check
				if (_PickList != null) {
					this.addItem(ref _PickList, _Value, _Description);
				}
			}
			catch {
			}
		}

		/// <summary>
		/// The add and the save are skipped when Items.Contains reports an equal item, so
		/// duplicates depend on how PickListItem defines equality.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void addItem(ref PickList _PickList, object _Value, string _Description) {
			// Check
			if (_PickList != null) {
				// Create
				PickListItem _PickListItem = new PickListItem(_Value, _Description);

				// Check
				if (!(_PickList.Items.Contains(_PickListItem))) {
					_PickList.Items.Add(_PickListItem);
					// Each added item saves the whole list, so adding three items this way makes
					// three UpdatePickList calls.
					this.ActFramework.PickLists.UpdatePickList(_PickList);
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string findValue(PickList _PickList, string _Description) {
			string returnValue = string.Empty;

			// Matching ignores case through ToLower and the first hit wins, so "Open" finds an
			// item described "OPEN"; no match gives string.Empty, and a null _Description throws
			// once items exist.
			if (_PickList != null && _PickList.Items.Count > 0) {
				foreach (PickListItem _Item in _PickList.Items) {
					if (_Item.Description.ToLower() == _Description.ToLower()) {
						returnValue = _Item.Value.ToString();
						break;
					}
				}
			}

			return returnValue;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string findDescription(PickList _PickList, string _Value) {
			string returnValue = null;
			// Null or empty _Value returns null, while a value not found returns string.Empty, so
			// callers can tell the two apart.
			bool blnValue = string.IsNullOrEmpty(_Value);

			if (blnValue == true) {
				return null;
			}

			returnValue = string.Empty;

			if (_PickList != null && _PickList.Items.Count > 0) {
				PickListItem _PickListItem = _PickList.Items.FindByStringValue(_Value, true);

				if (_PickListItem != null) {
					returnValue = _PickListItem.Description;
				}
			}

			return returnValue;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public List<string> getPickListNames(PickListType _FilterType) {
			List<string> returnValue = new List<string>();

			// Get pick lists
			PickListCollection _Lists = this.ActFramework.PickLists.GetPickLists();

			// Only lists whose Type equals _FilterType are named; with no match the result is an
			// empty list.
			foreach (PickList _List in _Lists) {
				// Check
				bool blnFilterType = (_List.Type == _FilterType);

				// Check if the list type matches the filter type
				if (blnFilterType == true) {
					// Add pick list name
					returnValue.Add(_List.Name);
				}
			}

			return returnValue;
		}

		/// <summary>
		/// Sorts a copy, leaving the pick list's own order untouched; a null _PickList throws, and
		/// List.Sort is unstable, so equal items may swap.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public List<PickListItem> sortByDescription(PickList _PickList) {
			// Create
			List<PickListItem> returnValue = new List<PickListItem>();

			// Go through all and add to list
			foreach (PickListItem _PickListItem in _PickList.Items) {
				returnValue.Add(_PickListItem);
			}

			returnValue.Sort(new DescriptionComparer());

			return returnValue;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public PickListFieldBindingInfo getBindingInfo(DBFieldDescriptor _FieldDescriptor) {
			// The cast throws InvalidCastException if the pick list service does not implement
			// IPickListControlSupport.
			PickListFieldBindingInfo returnValue = ((IPickListControlSupport)this.ActFramework.PickLists).GetPickListBindingInfo(_FieldDescriptor);

			return returnValue;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool IsMultiSelect(DBFieldDescriptor _FieldDescriptor) {
			PickListFieldBindingInfo _FieldBindingInfo = this.getBindingInfo(_FieldDescriptor);

			bool returnValue = _FieldBindingInfo.IsMultiSelect;

			return returnValue;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public List<string> getPickListValues(string PICKLISTNAME, bool ADD_BLANK) {
			List<string> returnValue = new List<string>();

			// A missing list comes back as null, which the overload below turns into an empty
			// result.
			var PickList = getPickList(PICKLISTNAME, false);
			returnValue = getPickListValues(PickList, ADD_BLANK);

			return returnValue;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public List<string> getPickListValues(PickList PICKLIST, bool ADD_BLANK) {
			List<string> returnValue = new List<string>();

			if (PICKLIST != null && PICKLIST.Items.Count > 0) {
				// The blank goes first and only when the list has items, so a missing or empty
				// list never yields a lone blank.
				if (ADD_BLANK == true) {
					returnValue.Add("");
				}

				foreach (PickListItem ITEM in PICKLIST.Items) {
					// An item whose ToString throws is left out and the remaining items are still
					// added.
					try {
						returnValue.Add(ITEM.ToString());
					}
					catch {
					}
				}
			}

			return returnValue;
		}

		private class DescriptionComparer : IComparer<PickListItem> {

			[MethodImpl(MethodImplOptions.NoInlining)]
			public int Compare(PickListItem x, PickListItem y) {
				int returnValue = 0;

				try {
					// Descriptions are compared as whole numbers, so "2" sorts before "10".
					// Convert.ToInt16 throws for text, empty strings or values beyond
					// -32768..32767, and then numbers sort before text and two texts compare as
					// strings, so lists with non-numeric descriptions are ordered by their text.
					int sngX = Convert.ToInt16(x.Description);
					// Convert.ToInt16 turns a null description into 0 instead of throwing.
					int sngY = Convert.ToInt16(y.Description);

					returnValue = sngX.CompareTo(sngY);
				}
				catch {
					short n;
					// Both sides are parsed again because the exception does not say which one
					// failed; n only receives the discarded result.
					bool xNum = short.TryParse(x.Description, out n);
					bool yNum = short.TryParse(y.Description, out n);
					// For example "apple" against "7" gives xNum false and yNum true, so 1 and "7"
					// comes first; "pear" against "apple" gives a positive culture-aware string
					// comparison.
					returnValue = xNum == yNum ? string.Compare(x.Description, y.Description, StringComparison.CurrentCulture) : (xNum ? -1 : 1);
				}

				return returnValue;
			}
		}
	}
}
