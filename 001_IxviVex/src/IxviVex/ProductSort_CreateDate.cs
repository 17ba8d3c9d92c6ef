/*
 * Orders OpportunityProduct items by creation date, oldest first, for sorting routines that take
 * an IComparer<OpportunityProduct>.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Web;
using System.Net.Mail;
using System.Net.Security;
using System.Runtime.CompilerServices;
using Microsoft.VisualBasic;
using Microsoft.CSharp;
using Act.Framework.Opportunities;
using Act.Framework.Activities;
using Act.Framework.Contacts;
using Act.Framework.Companies;
using Act.Framework.DataAccess;
using Act.Framework.Groups;
using Act.Framework.Lookups;
using Act.Framework.MutableEntities;
using Act.Framework.Notes;
using Act.Framework.Persons;
using Act.Framework.Runtime;
using Act.Framework.Security;
using Act.Framework.Serialization;
using Act.Framework.Sync;
using Act.Framework.Links;
using Act.Framework.Notifications;

using Act.Shared;
using Act.Shared.Serialization;
using Act.Shared.Collections;
using Act.Framework;
using Act.Framework.Documents;
using Act.Framework.Credentials;
using Act.Framework.AuditTrail;


using Act.Shared.Logic;
using Act.Shared.Utilities;
using Act.Shared.Syncronization;
using Act.Shared.Licensing;

using Act.UI;
using Act.UI.Core;
using System.Diagnostics.CodeAnalysis;

namespace IxviVex
{
    using Act.Framework.Opportunities;

    public class ProductSort_CreateDate : IComparer<OpportunityProduct>
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int Compare(OpportunityProduct x, OpportunityProduct y)
        {
            // Items that are equal under ==, including two nulls, compare as 0 without reading
            // CreateDate.
            if (x == y)
            {
                return 0;
            }

            // A null sorts before any non-null item, and the next check mirrors this, so nulls
            // gather at the start of an ascending sort.
            if (x == null && y != null)
            {
                return -1;
            }

            if (x != null && y == null)
            {
                return 1;
            }

            // Both items are non-null here, and CreateDate's CompareTo gives the sign. Equal
            // creation dates return 0, so the relative order of those items is left to the sorting
            // algorithm.
            return x.CreateDate.CompareTo(y.CreateDate);
        }
    }

}
