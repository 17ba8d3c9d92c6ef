using System;
using System.Collections.Generic;
using Act.Framework.Activities;
using Act.Framework.Contacts;
using Act.Framework.Opportunities;

namespace IxviVex
{
    /// <summary>
    /// Orders products by CreateDate, oldest first. Unlike the other two comparers, null products
    /// sort to the front of the list, not the end.
    /// </summary>
    public class ProductSort_CreateDate : IComparer<Act.Framework.Opportunities.OpportunityProduct>
    {
        public int Compare(OpportunityProduct x, OpportunityProduct y)
        {
            int retval = 0;
            //
            // Cover a couple of special situations that
            // I don't want to worry about. Also, do not
            // like returning a null object reference.
            //
            if (x == null)
            {
                if (y == null)
                {
                    // both are null
                    retval = 0;
                }
                else
                {
                    // x is null and y isn't
                    retval = -1;
                }
            }
            else if (y == null)
            {
                // x is not null and y is
                retval = 1;
            }
            //
            // If it looks like they are the same object then force
            // an equals condition to exist.
            //
            else if (x == y)
            {
                // A reference-equal pair returns zero without reading CreateDate.
                retval = 0;
            }
            else
            {
                // DateTime.CompareTo compares ticks only and ignores Kind, so a local and a UTC
                // value at the same clock time count as equal.
                retval = x.CreateDate.CompareTo(y.CreateDate);
            }
            return retval;
        }
    }
    /// <summary>
    /// Orders field descriptors by DisplayName, with null descriptors at the end.
    /// </summary>
    public class ContactFieldDescriptor_Sort : IComparer<ContactFieldDescriptor>
    {
        public int Compare(ContactFieldDescriptor x, ContactFieldDescriptor y)
        {
            int retval = 0;
            //
            // Cover a couple of special situations that
            // I don't want to worry about. Also, do not
            // like returning a null object reference.
            //
            // Null entries are always put at the end of the list.
            //
            if (x == null)
            {
                if (y == null)
                {
                    // both are null
                    retval = 0;
                }
                else
                {
                    // x is null and y isn't
                    retval = 1;
                }
            }
            else if (y == null)
            {
                // x is not null and y is
                retval = -1;
            }
            else
            {
                // String.CompareTo uses culture-sensitive ordering under the current culture. A
                // null DisplayName on x throws, while a null DisplayName on y only sorts x after
                // it.
                retval = x.DisplayName.CompareTo(y.DisplayName);
            }
            return retval;
        }
    }
    /// <summary>
    /// Orders activities by CreateDate, oldest first, with null activities at the end.
    /// </summary>
    public class ActivityCreateDate_Sort : IComparer<Activity>
    {
        public int Compare(Activity x, Activity y)
        {
            int retval = 0;
            //
            // Cover a couple of special situations that
            // I don't want to worry about. Also, do not
            // like returning a null object reference.
            //
            // Null entries are always put at the end of the list.
            //
            if (x == null)
            {
                if (y == null)
                {
                    // both are null
                    retval = 0;
                }
                else
                {
                    // x is null and y isn't
                    retval = 1;
                }
            }
            else if (y == null)
            {
                // x is not null and y is
                retval = -1;
            }
            else
            {
                System.DateTime xActivityDate = x.CreateDate;
                // Equal creation times return zero, so their relative order depends on whether the
                // sort that calls this is stable.
                retval = xActivityDate.CompareTo(y.CreateDate);
            }
            return retval;
        }
    }
}
