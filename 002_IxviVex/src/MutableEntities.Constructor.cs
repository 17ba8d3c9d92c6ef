// The constructor of MutableEntities that Contacts, Companies, Groups, Opportunities and ActLibrary call, and the
// setField by field descriptor that its other setField methods call (both missing).
using System;
using System.Collections.Generic;
using System.Globalization;
using Act.Framework;
using Act.Framework.MutableEntities;

namespace IxviVex
{
    public partial class MutableEntities
    {
        public MutableEntities(ActLibrary actLibrary, RecordType recordType)
        {
            ac = actLibrary;
            actfwk = actLibrary.actfwk;
            this.recordType = recordType;
            TrueValues = new List<string> { "Yes", "Y", "1" };
        }

        /// <summary>Writes the value into the field (a blank value clears it); a date given as text is read with
        /// <paramref name="formatString"/> when one is given, as getField_String writes it.</summary>
        public void setField(MutableEntity entity, MutableEntityFieldDescriptor fd, object value, string formatString = null)
        {
            if (entity == null || fd == null) return;
            string text = value as string;
            if (text != null && !string.IsNullOrWhiteSpace(formatString) && (fd.ACTFieldType == Act.Framework.Database.FieldDataType.Date
                || fd.ACTFieldType == Act.Framework.Database.FieldDataType.DateTime))
                value = DateTime.ParseExact(text.Trim(), formatString, CultureInfo.CurrentCulture);
            fd.SetValue(entity, value ?? "");
        }
    }
}
