/*
 * Orders contact field descriptors alphabetically by display name under the current culture's
 * comparison rules.
 */
namespace App.Sorting.Contacts
{
    using Act.Framework.Contacts;
    using System;
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;

    internal class ContactFieldComparer : IComparer<ContactFieldDescriptor>
    {
        /// <summary>
        /// A negative result places c first, and zero means equal names, which leaves their
        /// relative order to the sorter.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int Compare(ContactFieldDescriptor c, ContactFieldDescriptor e) => 
            c.DisplayName.CompareTo(e.DisplayName);
    }
}
