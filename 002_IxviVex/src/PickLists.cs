using System;
using System.Collections.Generic;
using Act.Framework;
using Act.Framework.PickLists;
using System.Collections;
using Act.Framework.ComponentModel;
using Act.Framework.Histories;
using Act.Framework.Activities;

using Act.Framework;


using Act.Shared.Collections;
using Act.Shared;


namespace IxviVex
{
    public class PickLists
    {
        /// <summary>
        /// Every method dereferences actfwk, so it must be set to an open framework before any
        /// member of this class is called.
        /// </summary>
        ActLibrary  act = null;
        ActFramework actfwk = null;
        public PickList new_PickList(string _Name)
        {
            PickList rv = actfwk.PickLists.CreatePickList(PickListType.PickList, _Name);
            return rv;
        }
        /// <summary>
        /// Gets the PickList object of the history type
        /// </summary>
        /// <param name="historyType"></param>
        /// <returns></returns>
        public PickList getPickList(HistoryType historyType)
        {
            PickList rv = (PickList)actfwk.Histories.GetPicklistForHistoryType(historyType);
            return rv;
        }
        /// <summary>
        /// Gets the PickList object for the regarding picklist of the activity type parameter.
        /// </summary>
        /// <param name="activityType"></param>
        /// <returns></returns>
        public PickList getPickList(ActivityType activityType)
        {
            PickList rv = (PickList)actfwk.Activities.GetRegardingPicklist(activityType);
            return rv;
        }
        /// <summary>
        /// Gets the picklist object with the picklist name.
        /// </summary>
        /// <param name="_PickListName"></param>
        /// <returns></returns>
        public PickList getPickList(string _PickListName, bool _Create)
        {
            // Delegates with an empty description, so a list created through this overload has no
            // description.
            PickList rv = getPickList(_PickListName, _Create, string.Empty);
            return rv;
        }
        /// <summary>
        /// Gets the picklist object with the picklist name.
        /// </summary>
        /// <param name="_PickListName"></param>
        /// <returns></returns>
        public PickList getPickList(string _PickListName, bool _Create, string _PickListDescription, List<PickListItem> _NewPickListItems)
        {
            // Lists created through this overload are always of the plain PickList type.
            PickList rv = getPickList(_PickListName, _Create, _PickListDescription, _NewPickListItems, PickListType.PickList);
            return rv;
        }
        /// <summary>
        /// Gets the picklist object with the picklist name.
        /// </summary>
        /// <param name="_PickListName"></param>
        /// <returns></returns>
        public PickList getPickList(string _PickListName, bool _Create, string _PickListDescription, List<PickListItem> _NewPickListItems, PickListType _PickListType)
        {
            PickList rv = actfwk.PickLists.GetPickList(_PickListName);
            if (rv == null && _Create == true)
            {
                // A new list is created only when none exists by that name. An existing list is
                // returned as it is, without the new description, type or items.
                rv = actfwk.PickLists.CreatePickList(_PickListType, _PickListName, _PickListDescription);

                if (rv != null && _NewPickListItems != null && _NewPickListItems.Count > 0)
                {
                    // All items are added before the single update below, so the new list is saved
                    // with its items in one write.
                    foreach (PickListItem pli in _NewPickListItems)
                        rv.Items.Add(pli);
                }

                actfwk.PickLists.UpdatePickList(rv);
            }

            return rv;
        }
        /// <summary>
        /// Gets the picklist object with the picklist name.
        /// </summary>
        /// <param name="_PickListName"></param>
        /// <returns></returns>
        public PickList getPickList(string _PickListName, bool _Create, string _PickListDescription)
        {
            PickList rv = null;
            rv = (PickList)actfwk.PickLists.GetPickList(_PickListName);
            if (rv == null && _Create == true)
            {
                rv = (PickList)actfwk.PickLists.CreatePickList(PickListType.PickList, _PickListName, _PickListDescription);
            }
            return rv;
        }


        /// <summary>
        /// Add an item to the pick list, where the pick list name provided is supplied as a parameter.
        /// </summary>
        /// <param name="_PickListName"></param>
        /// <param name="_Value"></param>
        /// <param name="_Description"></param>
        public void addItem(string _PickListName, object _Value, string _Description)
        {
            try
            {
                // The list must already exist, because it is never created here. A missing list,
                // or any exception from the lookup or update, is silently ignored and leaves the
                // list unchanged.
                PickList piclist = (PickList)getPickList(_PickListName, false);
                if (piclist != null)
                    addItem(ref piclist, _Value, _Description);
            }
            catch { }
        }
        /// <summary>
        /// Add an item to the pick list, where the pick list is supplied as a parameter.
        /// </summary>
        /// <param name="_PickList"></param>
        /// <param name="_Value"></param>
        /// <param name="_Description"></param>
        public void addItem(ref PickList _PickList, object _Value, string _Description)
        {
            if (_PickList != null)
            {
                PickListItem pli = new PickListItem(_Value, _Description);
                // Duplicates are detected by the Contains check on a freshly built item. The
                // update is issued only when an item was actually added, so re-adding an existing
                // item causes no write.
                if (_PickList.Items.Contains(pli) == false)
                {
                    _PickList.Items.Add(pli);
                    actfwk.PickLists.UpdatePickList(_PickList);
                }
            }
        }

        /// <summary>
        /// Finds the value of the Description supplied, in the pick list supplied as a parameter.
        /// </summary>
        /// <param name="_PickList"></param>
        /// <param name="_Description"></param>
        /// <returns></returns>
        public string findValue(PickList _PickList, string _Description)
        {
            string rv = string.Empty;
            if (_PickList != null && _PickList.Items.Count > 0)
            {
                foreach (PickListItem pli in _PickList.Items)
                {
                    // The match ignores case by lowering both sides, and the first matching item
                    // wins. If nothing matches, the result is an empty string, not null.
                    if (pli.Description.ToLower() == _Description.ToLower())
                    {
                        rv = pli.Value.ToString();
                        break;
                    }
                }
            }
            return rv;
        }
        /// <summary>
        /// Finds the Description of the Value supplied, in the pick list supplied as a parameter.
        /// </summary>
        /// <param name="_PickList"></param>
        /// <param name="_Value"></param>
        /// <returns></returns>
        public string findDescription(PickList _PickList, string _Value)
        {
            string rv = null;
            // A null or empty value returns null. A value that is not found, or a list that is
            // missing or empty, returns an empty string, so callers can tell the two cases apart.
            if (string.IsNullOrEmpty(_Value) == false)
            {
                rv = string.Empty;
                if (_PickList != null && _PickList.Items.Count > 0)
                {
                    PickListItem pli = _PickList.Items.FindByStringValue(_Value, true);
                    bool piNotNull = pli != null;
                    if (piNotNull)
                        rv = pli.Description;
                }
            }
            return rv;
        }

        /// <summary>
        /// Returns the pick list item with the description supplied
        /// </summary>
        /// <param name="pickList"></param>
        /// <param name="description"></param>
        /// <returns></returns>
        public PickListItem getItem_ByDescription(PickList pickList, string description)
        {
            PickListItem rv = null;

            if (pickList != null && pickList.Items.Count > 0)
            {
                foreach (PickListItem pli in pickList.Items)
                {
                    // The match ignores case, and the first item with a matching description is
                    // returned. If none matches, the result is null.
                    if (pli.Description.ToLower() == description.ToLower())
                    {
                        rv = pli;
                        break;
                    }
                }
            }
            return rv;
        }
        /// <summary>
        /// Returns the pick list item with the value supplied
        /// </summary>
        /// <param name="pickList"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public PickListItem getItem_ByValue(PickList pickList, string value)
        {
            PickListItem rv = null;

            // A null or empty value never reaches the lookup and always yields null.
            if (string.IsNullOrEmpty(value))
                rv = null;
            else
                if (pickList != null && pickList.Items.Count > 0)
                    rv = pickList.Items.FindByStringValue(value, true);

            return rv;
        }

        /// <summary>
        /// Gets the names of all pick lists filtered by the pick list type.
        /// </summary>
        /// <param name="_FilterType"></param>
        /// <returns></returns>
        public List<string> getPickListNames(PickListType _FilterType)
        {
            List<string> rv = new List<string>();

            PickListCollection plc = actfwk.PickLists.GetPickLists();
            foreach (PickList pl in plc)
            {
                // Only lists whose type equals the filter exactly are included. If none match, the
                // result is an empty list, never null.
                if (pl.Type == _FilterType)
                    rv.Add(pl.Name);
            }

            return rv;
        }

        /// <summary>
        /// Sorts a pick list, where the descriptions are numeric strings.
        /// </summary>
        /// <param name="_PickList"></param>
        /// <returns></returns>
        public List<PickListItem> sortByDescription(PickList _PickList)
        {
            List<PickListItem> rv = new List<PickListItem>();
            // The items are copied into a new list, so sorting leaves the order of the pick list
            // itself unchanged.
            foreach (PickListItem pli in _PickList.Items)
            {
                rv.Add(pli);
            }
            // List.Sort is not stable, so items that compare equal, including non-numeric ones,
            // may come out in any order relative to each other.
            rv.Sort(new PickListSort());
            return rv;
        }

        class PickListSort : System.Collections.Generic.IComparer<PickListItem>
        {
            public int Compare(PickListItem x, PickListItem y)
            {
                int rv = 0;
                try
                {
                    // Descriptions are compared as 16-bit integers, so "9" sorts before "10",
                    // unlike string order. A description that is not numeric or lies outside
                    // -32768..32767 (e.g. "40000") makes the comparison throw, and the pair is
                    // then compared by the rules below.
                    Int16 ix = Convert.ToInt16(x.Description);
                    Int16 iy = Convert.ToInt16(y.Description);
                    rv = ix.CompareTo(iy);
                }
                catch
                {
                    // Numbers sort before text, and two texts compare as strings.
                    Int16 n;
                    bool xNum = Int16.TryParse(x.Description, out n);
                    bool yNum = Int16.TryParse(y.Description, out n);
                    rv = xNum == yNum ? string.Compare(x.Description, y.Description) : (xNum ? -1 : 1);
                }
                return rv;
            }
        }

        /// <summary>
        /// Returns binding info for picklist.
        /// </summary>
        /// <param name="_FieldDescriptor"></param>
        /// <returns></returns>
        public PickListFieldBindingInfo getBindingInfo(DBFieldDescriptor _FieldDescriptor)
        {
            PickListFieldBindingInfo rv = ((IPickListControlSupport)actfwk.PickLists).GetPickListBindingInfo(_FieldDescriptor);
            return rv;
        }
        /// <summary>
        /// Returns true if the pick list field descriptor is for multiple values.
        /// </summary>
        /// <param name="_FieldDescriptor"></param>
        /// <returns></returns>
        public bool IsMultiSelect(DBFieldDescriptor _FieldDescriptor)
        {
            // The binding info comes from the framework's pick list control support for this field
            // descriptor.
            PickListFieldBindingInfo pi = getBindingInfo(_FieldDescriptor);
            bool rv = pi.IsMultiSelect;
            return rv;
        }



        #region Pick list values


        /// <summary>
        /// Get a combobox friendly list of values from a pick list
        /// </summary>
        /// <param name="PICKLISTNAME">The name of the pick list</param>
        /// <param name="ADD_BLANK">Option to add a blank</param>
        /// <returns></returns>
        public List<string> getPickListValues(string PICKLISTNAME, bool ADD_BLANK)
        {
            List<string> rv = new List<string>();
            // The list is looked up without creating it, so an unknown name yields an empty
            // result.
            PickList pickList = getPickList(PICKLISTNAME, false);
            rv = getPickListValues(pickList, ADD_BLANK);
            return rv;
        }
        /// <summary>
        /// Get a combobox friendly list of values from a pick list
        /// </summary>
        /// <param name="PICKLIST">The pick list object</param>
        /// <param name="ADD_BLANK">Option to add a blank</param>
        /// <returns></returns>
        public List<string> getPickListValues(PickList PICKLIST, bool ADD_BLANK)
        {
            List<string> rv = new List<string>();
            if (PICKLIST != null && PICKLIST.Items.Count > 0)
            {
                // The blank entry is added only when the list has items. A missing or empty pick
                // list gives an empty list with no blank.
                if (ADD_BLANK == true)
                    rv.Add("");
                foreach (PickListItem pli in PICKLIST.Items)
                {
                    try
                    {
                        // Each entry is the item's ToString text. An item whose conversion throws
                        // is left out rather than failing the whole list.
                        rv.Add(pli.ToString());
                    }
                    catch { }
                }
            }
            return rv;
        }

      
        #endregion
    }
}
