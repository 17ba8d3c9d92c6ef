namespace IxviVex
{
    using System;
    using System.Collections.Generic;
    using Act.Framework.Contacts;

    /// <summary>   Contact field descriptor sort.  </summary>
    public class ContactFieldDescriptor_Sort : IComparer<ContactFieldDescriptor>
    {
        /// <summary>   Compares.  </summary>
        ///
        /// <param name="x">    A ContactFieldDescriptor to process.    </param>
        /// <param name="y">    A ContactFieldDescriptor to process.    </param>
        ///
        /// <returns>   An int. </returns>
        public int Compare(ContactFieldDescriptor x, ContactFieldDescriptor y)
        {
            int res;
            if((x == null) && (y == null))
            {
                res = 0;
            }
            else if((x != null) && (y == null))
            {
                res = (-1);
            }
            else if((x == null) && (y != null))
            {
                res = 1;
            }
            else
            {
                res = ((x.DisplayName)).CompareTo(((y.DisplayName)));
            }
            return res;
        }
    }
}
