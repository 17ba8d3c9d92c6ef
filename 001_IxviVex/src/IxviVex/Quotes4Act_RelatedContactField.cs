/*
 * Stores a related-contact field's display label, relationship text and Act field descriptor, with
 * display text, equality and hashing all based on the label alone.
 */
using System;
using System.Diagnostics;
using Act.Framework.MutableEntities;

namespace IxviVex
{
    public class Quotes4Act_RelatedContactField
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        string label;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        string relationship;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        MutableEntityFieldDescriptor fieldDescriptor;

        public string Label { get => label; set => label = value; }
        public string Relationship { get => relationship; set => relationship = value; }

        public MutableEntityFieldDescriptor FieldDescriptor { get => fieldDescriptor; set => fieldDescriptor = value; }

        public override string ToString()
        {
            return Label;
        }

        /// <summary>
        /// Instances with the same Label are equal even if Relationship or FieldDescriptor differ;
        /// the comparison is ordinal and case-sensitive, and two null labels match.
        /// </summary>
        public override bool Equals(object obj)
        {
            return (obj != null &&
                obj is Quotes4Act_RelatedContactField &&
                string.Equals(Label, ((Quotes4Act_RelatedContactField)obj).Label));
        }

        public override int GetHashCode()
        {
            // A null label hashes to 0, which keeps hashing consistent with Equals treating null
            // labels as equal.
            return Label == null ? 0 : Label.GetHashCode();
        }

    }
}
