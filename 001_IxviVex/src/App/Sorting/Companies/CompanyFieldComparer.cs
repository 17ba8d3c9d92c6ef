/*
 * Sorts company field descriptors by display name, comparing the names under the current culture's
 * string rules.
 */
namespace App.Sorting.Companies
{
    using Act.Framework.Companies;
    using System;
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;

    internal class CompanyFieldComparer : IComparer<CompanyFieldDescriptor>
    {
        /// <summary>
        /// Culture ordering puts "apple" before "Banana", because letters are compared before case.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int Compare(CompanyFieldDescriptor c, CompanyFieldDescriptor e) => 
            c.DisplayName.CompareTo(e.DisplayName);
    }
}
