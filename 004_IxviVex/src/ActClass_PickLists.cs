using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using System.Windows.Forms;
using Act.Framework;
using Act.Framework.ComponentModel;
using Act.Framework.Histories;
using Act.Framework.PickLists;

namespace IxviVex
{
    /// <summary>
    /// Wraps the CRM's pick list API. Every member reads actfwk, which nothing shown here assigns,
    /// so each call relies on it being set elsewhere first.
    /// </summary>
    public class ActClass_PickLists
    {
        private ActClass2 ac;
        private ActFramework actfwk;

        //============================================================
        //============================================================
        //============================================================

        /// <summary>
        /// Creates a new picklist of the given name with the given items
        /// </summary>
        /// <param name="_Name"></param>
        /// <param name="_NewPickListItems"></param>
        /// <returns></returns>
        public PickList new_PickList(string _Name, List<PickListItem> _NewPickListItems = null )
        {
            PickList pl;

            // create the picklist
            pl = actfwk.PickLists.CreatePickList(PickListType.User, _Name);
            // Items are added only when creation returned a list and items were supplied; a null
            // or empty item list leaves the new list with no items and skips the update call.
            if (pl != null )
            {
                // if suppplied, create the items
                if (_NewPickListItems != null && _NewPickListItems.Count > 0 )
                {
                    foreach (PickListItem item in _NewPickListItems)
                    {
                        // Items are added in the order given, with no check for duplicates against
                        // each other.
                        pl.Items.Add(item);
                    }
                    // and update
                    actfwk.PickLists.UpdatePickList(pl);
                }

            }
            return pl;
        }


        //============================================================
        //============================================================
        //============================================================
        /// <summary>
        /// Returns the picklist used for the given history type.
        /// </summary>
        /// <param name="_HistoryType"></param>
        /// <returns></returns>
        public PickList getPickList(HistoryType _HistoryType)
        {
            return actfwk.Histories.GetPicklistForHistoryType(_HistoryType);
        }


        //============================================================
        //============================================================
        //============================================================
        /// <summary>
        /// Returns the named picklist (null if not found). If not found, and create == true, it is created with the description the same as the name.
        /// </summary>
        /// <param name="_PickListName"></param>
        /// <param name="_Create"></param>
        /// <returns></returns>
        public PickList getPickList(string _PickListName, bool _Create)
        {
            return getPickList(_PickListName, _Create, "");
        }

        //============================================================
        //============================================================
        //============================================================
        //============================================================
        //============================================================
        //============================================================

        /// <summary>
        /// Returns the named picklist (null if not found). If not found, and create == true, it is created with the description the same as the name. 
        /// If the list does not exist, then the items are added. If the list exists, these items are ignored entirely...
        /// </summary>
        /// <param name="_PickListName"></param>
        /// <param name="_Create"></param>
        /// <param name="_PickListDescription"></param>
        /// <returns></returns>
        public PickList getPickList(string _PickListName, bool _Create, string _PickListDescription, List<PickListItem> _NewPickListItems)
        {
            // Defaults the list type to User, matching the other creating overloads.
            return getPickList(_PickListName, _Create, _PickListDescription, _NewPickListItems, PickListType.User);
        }

        public PickList getPickList(string _PickListName, bool _Create, string _PickListDescription, List<PickListItem> _NewPickListItems, PickListType _PickListType)
        {
            PickList pl = actfwk.PickLists.GetPickList(_PickListName);
            // An existing list is returned untouched, so the supplied description, type and items
            // apply only when the list is being created here.
            if (pl == null && _Create)
            {
                pl = actfwk.PickLists.CreatePickList(_PickListType, _PickListName, _PickListDescription); 

                // at this point, we just created the pick list
                if (pl != null 
                    && _NewPickListItems != null 
                    && _NewPickListItems.Count > 0 )
                {
                    foreach (PickListItem item in _NewPickListItems)
                    {
                        pl.Items.Add(item);
                    }

                }

                // update with any items that are not yet in the picklist
                actfwk.PickLists.UpdatePickList(pl);

            }
            // Null when the list does not exist and creation was not requested, or when creation
            // itself returned null.
            return pl;
        }


        /// <summary>
        /// Returns the named picklist (null if not found). If not found, and create == true, it is created with the description the same as the name
        /// </summary>
        /// <param name="_PickListName"></param>
        /// <param name="_Create"></param>
        /// <param name="_PickListDescription"></param>
        /// <returns></returns>
        public PickList getPickList(string _PickListName, bool _Create, string _PickListDescription)
        {
            PickList result;
            // The non-short-circuit & is harmless here because both operands are plain booleans
            // with no side effects.
            Boolean doCreate;

            // get the named pick list
            result = actfwk.PickLists.GetPickList(_PickListName);
            // if not found, use the flag for creation
            doCreate = (result == null & _Create);
            // if create flag, then create the list...
            if (doCreate)
            {
                // Unlike the overload that takes items, this creates an empty list and makes no
                // update call.
                result = actfwk.PickLists.CreatePickList(PickListType.User, _PickListName, _PickListDescription);
            }
            // return the list (found, created or null)
            return result;
        }

        //============================================================
        //============================================================
        //============================================================

        /// <summary>
        /// Adds an item to the named picklist, if the list exists
        /// </summary>
        /// <param name="_PickListName"></param>
        /// <param name="_Value"></param>
        /// <param name="_Description"></param>
        public void addItem(string _PickListName, object _Value, string _Description)
        {
            PickList pickList;

            // Every failure, including a failed lookup or update, is swallowed, so the caller
            // cannot tell whether the item was added.
            try
            {
                // start with the pick list
                pickList = getPickList(_PickListName, false);
                // if there is a picklist, then add to the picklist
                if (pickList != null)
                {
                    // Only an existing list is used; this overload never creates the named list.
                    addItem(ref pickList, _Value, _Description);
                }
            } catch
            {
            }
        }


        /// <summary>
        /// Adds an item to the given picklist, creating the item if it doesn't exist using the value/description provided
        /// </summary>
        /// <param name="_PickList"></param>
        /// <param name="_Value"></param>
        /// <param name="_Description"></param>
        public void addItem(ref PickList _PickList, object _Value, string _Description)
        {
            Boolean flag;
            PickListItem item;

            // The nested while(true) loops each run once and act as breakable blocks; they never
            // repeat.
            while (true)
            {
                // control loop logic
                if (_PickList == null)
                {
                    break;
                }

                // create the item based on the values given
                item = new PickListItem(_Value, _Description);
                while (true)
                {
                    // control loop logic
                    flag = !_PickList.Items.Contains(item);
                    if (!flag)
                    {
                        break;
                    }

                    // if not found, create
                    _PickList.Items.Add(item);
                    // The update runs only when an item was actually added, so a duplicate costs
                    // no write.
                    actfwk.PickLists.UpdatePickList(_PickList);
                    break;
                }
                break;
            }
            return;

        }


        /// <summary>
        /// For the given picklist, find the FIRST matching item and return its Value 
        /// AND: we assume the values given ARE values (not descriptions), so we can use ".toString()".
        /// Returns as string because we assume .toString() and I've found we should assume that
        /// </summary>
        /// <param name="_PickList"></param>
        /// <param name="_Description"></param>
        /// <returns></returns>
        public string findValue(PickList _PickList, string _Description)
        {
            string result;
            Boolean flag;
            IEnumerator ie;
            PickListItem item;

            result = "";
            // Runs once; flag is false for a null list or a list with no items, and then an empty
            // string comes back.
            while (true)
            {
                // set flag to true if there are items to scan for ...
                flag = (_PickList != null && _PickList.Items.Count > 0);
                break;
            }
            // if there are items, step through them
            if (flag)
            {
                // start at the beginning
                ie = _PickList.Items.GetEnumerator();
                try
                {

                while (true)
                {
                    // control loop logic
                    if (!ie.MoveNext())
                    {
                        break;
                    }
                    item = ((PickListItem)(ie.Current));
                    while (true)
                    {
                        // control loop logic
                        flag = (item.Description.ToLower() == _Description.ToLower());
                        if (!flag)
                        {
                            break;
                        }

                        // return the value for the FIRST matching description
                        result = item.Value.ToString();
                        break;
                    }

                    // stop at the first match
                    if (flag)
                    {
                        // Stops at the first match, so a later item with the same description is
                        // never reached.
                        break;
                    }

                    // repeat while
                }
                } finally
                {
                    // The non-generic IEnumerator carries no Dispose, so the enumerator is tested
                    // and disposed when it supports it.
                    IDisposable x = ie as IDisposable;
                    if (x != null) x.Dispose();
                }
            }
            return result;
        }


        /// <summary>
        /// For the given picklist, find the FIRST matching item and return its Description
        /// AND: we assume the values given ARE values (not descriptions)
        /// </summary>
        /// <param name="_PickList"></param>
        /// <param name="_Value"></param>
        /// <returns></returns>

        public string findDescription(PickList _PickList, string _Value)
        {
            String result;
            bool flag;

            PickListItem item;
            bool foundItem;

            // An empty or null value returns null, while a value with no match returns an empty
            // string; callers can tell the two cases apart.
            flag = (string.IsNullOrEmpty(_Value));
            if (flag)
            {
                result = null;
            }
            else
            {
                // check there are items to search
                flag = (_PickList != null && _PickList.Items.Count > 0);
                if (flag)
                {
                    // The lookup is by the value's string form; the second argument is passed as
                    // true.
                    item = _PickList.Items.FindByStringValue(_Value, true);
                    foundItem = (item != (PickListItem)null);
                    if (foundItem)
                    {
                        result = ((string)(item.Description));
                    }
                    else
                    {
                        result = "";
                    }
                }
                else
                {
                    result = "";
                }
            }

            return result;
    }


        //============================================================
        //============================================================
        //============================================================




        public List<string> getPickListNames(PickListType _FilterType)
        {
            List<string> result = new List<string>();
            PickListCollection picklists = actfwk.PickLists.GetPickLists();

            foreach (PickList picklist in picklists)
            {
                // Only lists of exactly the given type are named, in the order the collection
                // returns them.
                if (picklist.Type == _FilterType) result.Add(picklist.Name);
            }
 
            return result;
        }


        /// <summary>
        /// Returns a List of PickListItem, sorted by the Description (NOT the value)
        /// of the original items. Presumes that the descriptions are strings..
        /// </summary>
        /// <param name="_PickList"></param>
        /// <returns></returns>
        public List<PickListItem> sortByDescription(PickList _PickList)
        {
            // Builds a copy so the pick list's own item order is never changed. A null list throws
            // here.
            List<PickListItem> result = new List<PickListItem>();

            // rather than try to reorder the original list, we will build a 
            // sortable list...
            foreach (PickListItem item in _PickList.Items)
            {
                result.Add(item);
            }
            // List.Sort is not stable, so items that compare equal may come back in any order.
            result.Sort(new PickListSort());

            return result;
        }

        /// <summary>
        /// a local class to implement IComparer so we can sort ...
        /// </summary>
        class PickListSort : System.Collections.Generic.IComparer< PickListItem >
        {
            /// <summary>
            /// Compares descriptions as 16-bit integers. "9" sorts before "10", which a string
            /// compare would reverse.
            /// </summary>
            public int Compare(PickListItem x, PickListItem y)
            {
                int result;

                while (true)
                {

                    try
                    {
                        // Any description that is not a whole number from -32768 to 32767, for
                        // example "abc" or "40000", makes the pair compare by the rules below.
                        short v1 = Convert.ToInt16(x.Description);
                        short v2 = Convert.ToInt16(y.Description);
                        result = v1.CompareTo(v2);
                    }
                    catch
                    {

                        // Numbers sort before text, and two texts compare as strings.
                        short n;
                        bool xNum = short.TryParse(x.Description, out n);
                        bool yNum = short.TryParse(y.Description, out n);
                        result = xNum == yNum ? string.Compare(x.Description, y.Description) : (xNum ? -1 : 1);
                    }
                    break;
                }
                ;
                return result;
            }

        }
        //============================================================
        //============================================================
        //============================================================

        /// <summary>
        /// Returns an information object that helps handle multi-select lists and more!
        /// </summary>
        /// <param name="_FieldDescriptor"></param>
        /// <returns></returns>

        public PickListFieldBindingInfo getBindingInfo(DBFieldDescriptor _FieldDescriptor)
        {
            // The cast throws if the framework's pick list manager does not implement
            // IPickListControlSupport.
            return ((IPickListControlSupport)actfwk.PickLists).GetPickListBindingInfo(_FieldDescriptor);
        }

        /// <summary>
        /// Return true if the descriptor is for a multi-select list
        /// </summary>
        /// <param name="_FieldDescriptor"></param>
        /// <returns></returns>

        public bool IsMultiSelect(DBFieldDescriptor _FieldDescriptor)
        {
            return getBindingInfo(_FieldDescriptor).IsMultiSelect;
        }

        /// <summary>
        /// Creates a list of strings.
        /// ADDS: the first (index 0) value as an empty string, if the flag is set
        /// EXPECTS: that the values in the picklist are .toString() in nature and NOT
        /// Act pick list items ...
        /// RETURNS: an empty list if the requested picklist is not available or is empty
        /// </summary>
        /// <param name="PICKLISTNAME"></param>
        /// <param name="ADD_BLANK"></param>
        /// <returns></returns>
        public List<string> getPickListValues(string PICKLISTNAME, Boolean ADD_BLANK)
        {
            // This list is never used; the overload below builds the result.
            List<string> result = new List<string>();

            // Looks up without creating, so a missing list gives an empty result, not a new list.
            PickList pickList = getPickList(PICKLISTNAME, false);

            return getPickListValues(pickList, ADD_BLANK); 

        }

        /// <summary>
        /// Create a list of strings.
        /// ADDS: the first (index 0) value as an empty string, if the flag is set
        /// EXPECTS: that the values in the picklist are .toString() in nature and NOT
        /// Act pick list items
        /// RETURNS: an empty list if the picklist is null or has no values
        /// </summary>
        /// <param name="PICKLIST"></param>
        /// <param name="ADD_BLANK"></param>
        /// <returns></returns>
        public List<string> getPickListValues(PickList PICKLIST, Boolean ADD_BLANK)
        {
            List<string> result = new List<string>();

            // The blank entry is added only when the list has items, so a missing or empty list
            // always returns an empty list even with ADD_BLANK set.
            if (PICKLIST != null && PICKLIST.Items.Count > 0 )
            {
                if (ADD_BLANK) result.Add("");
                foreach (PickListItem item in PICKLIST.Items)
                {
                    try
                    {
                        // this is a hack: we want to add the .toString() to the list. What should
                        // be enough is ".Value.toString()" - but some lists put values like
                        // "--Select One--" in the picklist Value field...
                        result.Add(item.ToString());

                    }
                    catch
                    {
                        // do nothing ...
                    }
                }
            }
            return result;
        }


    }
}
