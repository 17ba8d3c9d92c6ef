/*
 * Gives group-level access to an ACT! framework connection. It turns group field names into
 * descriptors, reads and writes field values by ACT field type, and finds or creates groups by
 * field value. It also builds next sequence numbers from existing group values and finds user and
 * team accessors. Each overload that takes a field name resolves a descriptor through
 * getFieldDescriptor, which throws when nothing matches, and then hands off to the overload that
 * takes a descriptor. The readers return a default (false, "", DateTime.MinValue, 0) for a null
 * group or descriptor. The writers only call SetValue, so a change is saved only when a caller
 * later runs Update on the group, as the group-creating overloads do.
 */
using System;
using System.ComponentModel;
using Act.Framework;
using Act.Framework.ComponentModel;
using Act.Framework.Contacts;
using Act.Framework.Database;
using Act.Framework.Groups;
using Act.Framework.Lookups;
using Act.Framework.MutableEntities;
using Act.Shared.Collections;

namespace IxviVex
{
    /// <summary>
    /// --- Operations --------------------------------------------------------------
    /// </summary>
    public class ActClass_Groups
    {
        //disable the compile warning about never assigned and never used variables due to none used classes
#pragma warning disable 649
#pragma warning disable 168        

        private ActClass2 ixviVex;
        /// <summary>
        /// Framework connection behind every descriptor lookup, group lookup, group creation,
        /// accessor list and phone call in this class, so it must be set before any method runs.
        /// </summary>
        private Act.Framework.ActFramework act;
        private Act.UI.ActApplication ActApp;

        /// <summary>
        /// Gets the field descriptor.
        /// </summary>
        /// <param name="_FieldName">Name of the _ field.</param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public GroupFieldDescriptor getFieldDescriptor_ByDisplayName(string _FieldName)
        {
            // Stays null until a lookup succeeds; the check after the try block turns a miss into
            // the not-found exception.
            GroupFieldDescriptor fd = null;

            // Exceptions from the framework lookups are swallowed here, so a failed lookup ends in
            // this method's own not-found exception instead of the framework's error.
            try
            {
                //lookup based on programmer field name (starting with a capital letter) or an ACT! database field name
                if (_FieldName.IndexOf(".") > -1)
                {
                    // A dotted name goes only to the direct lookup, with no display-name search;
                    // the case of the character at index 1 picks programmer or database naming.
                    if (Char.IsUpper(_FieldName[1]))
                        fd = act.Groups.GetGroupFieldDescriptor(_FieldName, FieldNameType.Programmer);
                    else
                        fd = act.Groups.GetGroupFieldDescriptor(_FieldName, FieldNameType.Database);

                    // Returns straight from inside the try, so for a dotted name whatever the
                    // framework gives back, null included, reaches the caller without passing the
                    // not-found check below.
                    return fd;
                }
                else
                {
                    //search through the names of the group fields
                    foreach (GroupFieldDescriptor _field in (GroupFieldDescriptor[])act.Groups.GetGroupFieldDescriptors())
                    {
                        // Display names are tried before programmer names, the reverse of
                        // getFieldDescriptor. The match ignores case and the first hit ends the
                        // scan, so two fields whose display names differ only by case resolve to
                        // the one earlier in the descriptor array.
                        if (_FieldName.ToLower() == _field.DisplayName.ToLower())
                        {
                            fd = _field;
                            break;
                        }
                    }

                    if (fd == null)
                    {
                        // Fallback when no display name matched: the FailIfNotFound lookup throws
                        // on a miss, and the empty catch leaves fd null so the final check reports
                        // the name.
                        try
                        {
                            GroupFieldDescriptor gfd = (GroupFieldDescriptor)act.Groups.GetGroupFieldDescriptor(_FieldName, FieldNameType.ProgrammerFailIfNotFound);
                            if (gfd != null)
                                fd = gfd;
                        }
                        catch
                        { }
                    }
                }

            }
            catch { }

            //if we are still here with a null, thrown an exception because we absolutely can't find the field name by any means that we know about
            if (fd == null)
                throw new Exception(string.Format("No group field name of {0} found", _FieldName));

            return fd;


        }



        /// <summary>
        /// Gets the field descriptor.
        /// </summary>
        /// <param name="_FieldName">Name of the _ field.</param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public GroupFieldDescriptor getFieldDescriptor(string _FieldName)
        {
            GroupFieldDescriptor fd = null;

            // For a name without a dot the programmer name is tried first and the display-name
            // scan second; a dotted name gets only the direct lookup.
            try
            {
                //lookup based on programmer field name (starting with a capital letter) or an ACT! database field name
                if (_FieldName.IndexOf(".") > -1)
                {
                    if (Char.IsUpper(_FieldName[1]))
                        fd = act.Groups.GetGroupFieldDescriptor(_FieldName, FieldNameType.Programmer);
                    else
                        fd = (GroupFieldDescriptor)act.Groups.GetGroupFieldDescriptor(_FieldName, FieldNameType.Database);

                    // As in getFieldDescriptor_ByDisplayName, this early return skips the
                    // not-found exception, so a dotted name the framework cannot resolve can come
                    // back as null.
                    return fd;
                }
                else
                {
                    try
                    {
                        // FailIfNotFound makes a miss throw; the empty catch turns that into a
                        // null fd so the display-name scan runs next.
                        GroupFieldDescriptor gfd = (GroupFieldDescriptor)act.Groups.GetGroupFieldDescriptor(_FieldName, FieldNameType.ProgrammerFailIfNotFound);
                        if (gfd != null)
                            fd = gfd;
                    }
                    catch
                    { }

                    //if we are still null, try to find the name by looking at the friendly names
                    if (fd == null)
                    {
                        //search through the names of the group fields
                        foreach (GroupFieldDescriptor _field in act.Groups.GetGroupFieldDescriptors())
                        {
                            // Both sides are lower-cased, so "group name" and "GROUP NAME" find
                            // the same field; the first match stops the loop.
                            if (_FieldName.ToLower() == _field.DisplayName.ToLower())
                            {
                                fd = _field;
                                break;
                            }
                        }
                    }
                }
            }
            catch { }

            //if we are still here with a null, thrown an exception because we absolutely can't find the field name by any means that we know about
            if (fd == null)
                throw new Exception(string.Format("No group field name of {0} found", _FieldName));

            return fd;
        }


        /// <summary>
        /// Resolving the name throws for an unknown field, so unlike the descriptor overload this
        /// one does not quietly return false. The same holds for every other overload here that
        /// takes a field name.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool getField_Bool(Group _Group, string _FieldName)
        {
            //find the field
            GroupFieldDescriptor _FieldDescriptor = getFieldDescriptor(_FieldName);

            //return the value from the field
            bool ret_val = getField_Bool(_Group, _FieldDescriptor);

            return ret_val;
        }



        /// <summary>
        /// Returns false for a null group, null descriptor, null or DBNull value, and any value
        /// that is neither a YesNo field nor text bool.TryParse accepts. Parsing ignores case, so
        /// "True" and "false" convert, while "1" or "yes" give false.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool getField_Bool(Group _Group, GroupFieldDescriptor _FieldDescriptor)
        {
            bool ret_val = false;

            if (_Group != null)
            {
                if (_FieldDescriptor != null)
                {
                    object _Val = _FieldDescriptor.GetValue(_Group);
                    if (_Val != DBNull.Value & _Val != null)
                    {
                        // A YesNo field's value is unboxed straight to bool; the field type is
                        // read through the DBFieldDescriptor cast.
                        if (((DBFieldDescriptor)_FieldDescriptor).ACTFieldType == FieldDataType.YesNo)
                        {
                            ret_val = (bool)_Val;
                        }
                        else if (_Val.GetType() == typeof(string))
                        {
                            bool _boolVal;
                            if (bool.TryParse(_Val.ToString(), out _boolVal))
                                ret_val = _boolVal;
                        }
                    }

                }
            }
            return ret_val;
        }


        /// <summary>
        /// Resolves the descriptor by name, which throws for an unknown field, then formats through
        /// the descriptor overload with the same optional format argument.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string getField_String(Group _Group, string _FieldName, string _StringFormat = null)
        {
            //find the field
            GroupFieldDescriptor _FieldDescriptor = getFieldDescriptor(_FieldName);

            //return the value from the field
            string strVal = getField_String(_Group, _FieldDescriptor, _StringFormat);
            return strVal;
        }


        /// <summary>
        /// Turns line breaks into &lt;BR&gt; tags. When the text holds Environment.NewLine, which
        /// is "\r\n" on Windows, only those sequences are replaced, so "a\r\nb" becomes
        /// "a&lt;BR&gt;b". Otherwise bare "\n" characters are replaced, so "a\nb" also gives
        /// "a&lt;BR&gt;b". Other characters, markup included, are left as they are, and null or
        /// empty text is returned unchanged.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string getField_StringHTML(Group _Group, GroupFieldDescriptor _FieldDescriptor, string _StringFormat = null)
        {
            string strVal = getField_String(_Group, _FieldDescriptor, _StringFormat);

            if (!string.IsNullOrEmpty(strVal))
            {

                //look for the carriage returns and replace with an html line break
                if (strVal.Contains(Environment.NewLine))
                    strVal = strVal.Replace(Environment.NewLine, "<BR>");

                else if (strVal.Contains("\n"))
                {
                    strVal = strVal.Replace("\n", "<BR>");
                }

            }

            return strVal;

        }


        /// <summary>
        /// Formats by ACT field type under the current culture. Date and AnnualEvent become short
        /// dates, Time a short time, DateTime the full default form, and Currency the "C" format,
        /// so 1234.5 reads "$1,234.50" under en-US. Any other type, or a value whose runtime type
        /// does not match its field type, takes the text branch. A null group or descriptor gives
        /// "".
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string getField_String(Group _Group, GroupFieldDescriptor _FieldDescriptor, string _StringFormat = null)
        {
            string strVal = "";
            object _Val = null;

            if (_Group != null)
            {
                if (_FieldDescriptor != null)
                {
                    _Val = _FieldDescriptor.GetValue(_Group);
                    // Date and AnnualEvent values are formatted only when the stored object really
                    // is a DateTime; text stored in such a field drops to the final text branch.
                    if ((((DBFieldDescriptor)_FieldDescriptor).ACTFieldType == FieldDataType.Date | ((DBFieldDescriptor)_FieldDescriptor).ACTFieldType == FieldDataType.AnnualEvent) && _Val != null && _Val.GetType() == typeof(DateTime))
                    {
                        DateTime _dt = (DateTime)_Val;
                        strVal = _dt.ToShortDateString();
                    }
                    else if (((DBFieldDescriptor)_FieldDescriptor).ACTFieldType == FieldDataType.Time && _Val is DateTime)
                    {
                        strVal = ((DateTime)_Val).ToShortTimeString();
                    }
                    else if (((DBFieldDescriptor)_FieldDescriptor).ACTFieldType == FieldDataType.DateTime && _Val is DateTime)
                    {
                        strVal = ((DateTime)_Val).ToString();
                    }
                    else if (((DBFieldDescriptor)_FieldDescriptor).ACTFieldType == FieldDataType.Currency && _Val is decimal)
                    {
                        // A Currency field holding anything other than a boxed decimal, such as a
                        // double, is not currency-formatted and falls to the text branch.
                        strVal = ((decimal)_Val).ToString("C");
                    }
                    else
                    {
                        // Null and DBNull both become empty text before any further step.
                        string _temp = (_Val != null && _Val != DBNull.Value) ? _Val.ToString() : "";

                        if (!string.IsNullOrEmpty(_temp))
                        {
                            // Non-empty text of any type not handled above, numbers included, is
                            // passed through ActClass2.remove_RichTextFormating before being
                            // returned.
                            strVal = ActClass2.remove_RichTextFormating(_temp);
                        }
                        else
                        {
                            strVal = string.Empty;
                        }
                    }
                }
            }
            return strVal;
        }

        /// <summary>
        /// Get the Field value as a DateTime
        /// and will not use the formatstring
        /// </summary>
        /// <param name="_Group"></param>
        /// <param name="_FieldName"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public DateTime getField_DateTime(Group _Group, string _FieldName)
        {
            //find the field
            GroupFieldDescriptor _FieldDescriptor = getFieldDescriptor(_FieldName);

            //return the value from the field
            DateTime _dateValue = getField_DateTime(_Group, _FieldDescriptor);
            return _dateValue;
        }



        /// <summary>
        /// Returns DateTime.MinValue as the "no date" value for a null group, descriptor or value,
        /// and for text that does not parse, so callers must test against MinValue. Text is parsed
        /// by DateTime.TryParse under the current culture, so the same text can give different days
        /// on machines with different cultures.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public DateTime getField_DateTime(Group _Group, GroupFieldDescriptor _FieldDescriptor)
        {
            DateTime dateVal = DateTime.MinValue;
            object _Val = null;

            if (_Group != null)
            {
                if (_FieldDescriptor != null)
                {
                    _Val = _FieldDescriptor.GetValue(_Group);
                    if (_Val != DBNull.Value & _Val != null)
                    {
                        // A stored DateTime is returned exactly as held, Kind included; no time
                        // zone conversion is made.
                        if (_Val.GetType() == typeof(DateTime))
                        {
                            dateVal = (DateTime)_Val;
                        }
                        else if (_Val.GetType() == typeof(string))
                        {
                            DateTime outValue;
                            if (DateTime.TryParse(_Val.ToString(), out outValue))
                                dateVal = outValue;
                        }
                    }
                }
            }
            return dateVal;
        }


        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public decimal getField_Decimal(Group _Group, string _FieldName)
        {
            //find the field
            GroupFieldDescriptor _FieldDescriptor = getFieldDescriptor(_FieldName);

            //return the value from the field
            decimal decVal = getField_Decimal(_Group, _FieldDescriptor);
            return decVal;
        }


        /// <summary>
        /// Only Currency and Decimal fields holding a boxed decimal give a value. A Number field,
        /// text such as "12.50", DBNull or a null group all return 0, so a stored 0 cannot be told
        /// apart from an empty field.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public decimal getField_Decimal(Group _Group, GroupFieldDescriptor _FieldDescriptor)
        {
            object _Val = null;
            decimal ret_val = 0;

            if (_Group != null)
            {
                if (_FieldDescriptor != null)
                {
                    _Val = _FieldDescriptor.GetValue(_Group);

                    // DBNull passes this null test but then fails the decimal type check below,
                    // leaving 0.
                    if ((((DBFieldDescriptor)_FieldDescriptor).ACTFieldType == FieldDataType.Currency || _FieldDescriptor.ACTFieldType == FieldDataType.Decimal) & _Val != null)
                    {
                        if (_Val.GetType() == typeof(decimal))
                        {
                            ret_val = (decimal)_Val;
                        }
                    }
                }
            }

            return ret_val;
        }



        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public int getField_Int(Group _Group, string _FieldName)
        {
            //find the field
            GroupFieldDescriptor _FieldDescriptor = getFieldDescriptor(_FieldName);

            //return the value from the field
            int intVal = getField_Int(_Group, _FieldDescriptor);
            return intVal;
        }


        /// <summary>
        /// A Number field holding a boxed int is returned directly. Otherwise a decimal goes
        /// through Convert.ToInt32, which rounds half to even, so 2.5 gives 2 and 3.5 gives 4. A
        /// decimal beyond the int range throws OverflowException. Null, DBNull, a null group or a
        /// null descriptor give 0.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public int getField_Int(Group _Group, GroupFieldDescriptor _FieldDescriptor)
        {
            object _Val = null;
            int ret_val = 0;

            if (_Group != null && _FieldDescriptor != null)
            {
                _Val = _FieldDescriptor.GetValue(_Group);

                if (_FieldDescriptor.ACTFieldType == FieldDataType.Number && _Val != null && _Val.GetType() == typeof(int))
                {
                    ret_val = (int)_Val;
                }
                else
                {
                    if (_Val != null && _Val != DBNull.Value)
                    {
                        if (_Val is decimal)
                        {
                            ret_val = Convert.ToInt32((decimal)_Val);
                        }
                        else
                        {
                            // Any other non-null, non-DBNull value must parse as an int. Text
                            // such as "" or "12.5" makes int.Parse throw, and the exception
                            // reaches the caller.
                            ret_val = int.Parse(_Val.ToString());
                        }
                    }
                }
            }
            else
            {
                ret_val = 0;
            }

            return ret_val;
        }


        /// <summary>
        /// Resolving the name throws for an unknown field; the value comes back unconverted.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public object getField(Group _Group, string _FieldName)
        {
            //find the field
            GroupFieldDescriptor _FieldDescriptor = getFieldDescriptor(_FieldName);

            //return the value from the field
            return getField(_Group, _FieldDescriptor);
        }


        /// <summary>
        /// Returns the stored object as is, which may be null, DBNull.Value or a boxed value of the
        /// field's type; callers cast it and test for DBNull themselves.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public object getField(Group _Group, GroupFieldDescriptor _FieldDescriptor)
        {
            object oVal = null;

            if (_Group != null)
            {
                if (_FieldDescriptor != null)
                {
                    oVal = _FieldDescriptor.GetValue((object)_Group);
                }
            }
            else
            {
                oVal = null;
            }

            return oVal;
        }




        /// <summary>
        /// Every exception is swallowed, both the not-found exception from getFieldDescriptor and
        /// conversion errors from the descriptor overload. An unknown field or an unconvertible
        /// value therefore leaves the group unchanged, with no signal to the caller. A null value
        /// is passed on as "", which clears the field.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void setField(Group _Group, string _FieldName, object _FieldValue)
        {
            try
            {
                GroupFieldDescriptor _FieldDescriptor = getFieldDescriptor(_FieldName);
                if (_FieldDescriptor != null)
                {
                    if (_FieldValue != null)
                    {
                        setField(_Group, _FieldDescriptor, _FieldValue);
                    }
                    else
                    {
                        setField(_Group, _FieldDescriptor, "");
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Converts the value into the form its ACT field type expects and writes it with SetValue.
        /// Null and empty text both clear the field by writing "". Nothing here calls Update, so
        /// the change stays unsaved until the caller updates the group. Conversion errors reach the
        /// caller, except in the date branch.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void setField(Group _Group, GroupFieldDescriptor _FieldDescriptor, object _FieldValue)
        {
            if (_FieldDescriptor == null)
                return;

            bool _isNull = false;
            string strVal = "";
            if (_FieldValue != null)
            {
                // The test is on ToString, so any value whose text form is empty, not only "",
                // takes the clearing path.
                if (_FieldValue.ToString() != "")
                {

                    strVal = _FieldValue.ToString();

                    FieldDataType _FieldType = ((DBFieldDescriptor)_FieldDescriptor).ACTFieldType;

                    switch (_FieldType)
                    {
                        case FieldDataType.YesNo:
                            // Convert.ToBoolean on text accepts only "True" or "False" in any
                            // case, so "1" or "yes" throw FormatException.
                            _FieldDescriptor.SetValue(_Group, System.Convert.ToBoolean(strVal));
                            break;
                        case FieldDataType.Character:
                        case FieldDataType.InitialCaps:
                        case FieldDataType.Lowercase:
                        case FieldDataType.Uppercase:
                            //check the string size attribute and truncate if needed
                            StringSizeAttribute _FieldSizeAttribute = (StringSizeAttribute)_FieldDescriptor.Attributes[typeof(StringSizeAttribute)];
                            if (_FieldSizeAttribute != null && _FieldSizeAttribute.Size < strVal.Length)
                            {
                                _FieldDescriptor.SetValue(_Group, strVal.Substring(0, (int)_FieldSizeAttribute.Size));
                            }
                            else
                            {
                                _FieldDescriptor.SetValue(_Group, strVal);
                            }
                            break;
                        case FieldDataType.Number:
                        // A boxed int is stored as is. Anything else is converted from its text
                        // with trailing percent signs removed, so "45%" stores 45, while "12.5" or
                        // "1,000" throw FormatException.
                        bool val = typeof(Int32) == _FieldValue.GetType();
                        if (val)
                                _FieldDescriptor.SetValue(_Group, _FieldValue);
                            else
                                _FieldDescriptor.SetValue(_Group, Convert.ToInt32(strVal.TrimEnd(new Char[] { '%' })));
                            break;
                        case FieldDataType.Currency:
                        case FieldDataType.Decimal:
                        // A boxed decimal is stored unchanged; an int or double passed in falls to
                        // the text conversion below.
                        bool decVal = typeof(Decimal) == _FieldValue.GetType();
                        if (decVal)
                        {
                             _FieldDescriptor.SetValue(_Group, _FieldValue);
                        }
                        else
                        {
                            // Dollar signs, the current culture's group separators and trailing
                            // percent signs are removed before conversion, so "$1,234.50" stores
                            // 1234.50.
                            _FieldDescriptor.SetValue(_Group, Convert.ToDecimal(strVal.Replace("$","").Replace(System.Globalization.NumberFormatInfo.CurrentInfo.NumberGroupSeparator, "").TrimEnd(new Char[] { '%' })));
                        }

                        break;
                        case FieldDataType.Date:
                        case FieldDataType.DateTime:
                        case FieldDataType.AnnualEvent:
                            IFormatProvider _Culture = new System.Globalization.CultureInfo("en-US", true);
                            try
                            {
                                // A DateTime other than MinValue is stored directly. MinValue
                                // itself, and every other type, is re-read by ixviVex.parseDate
                                // from its ToString text.
                                if (typeof(DateTime) == _FieldValue.GetType() && (DateTime)_FieldValue != DateTime.MinValue)
                                {
                                    _FieldDescriptor.SetValue(_Group, _FieldValue);
                                }
                                else
                                {

                                    DateTime _dtVal = ixviVex.parseDate(strVal);
                                    if (_dtVal != DateTime.MinValue)
                                    {
                                        _FieldDescriptor.SetValue(_Group, _dtVal);
                                    }
                                    else
                                    {
                                        // A date string that ixviVex.parseDate cannot read clears
                                        // the field. Errors in this block are swallowed.
                                        _FieldDescriptor.SetValue(_Group, "");
                                    }
                                }

                            }
                            catch { }
                            break;
                        case FieldDataType.Phone:
                            // Phone fields are written through the phone descriptor named
                            // "Table.Column" of this field. The country is taken from the group
                            // itself, and the text is passed through ixviVex.formatPhone with that
                            // country before being stored.
                            Act.Framework.Phones.PhoneNumberFieldDescriptor phoneNumberFieldDescriptor1 = (Act.Framework.Phones.PhoneNumberFieldDescriptor)this.act.PhoneManager.GetPhoneNumberFieldDescriptor(_FieldDescriptor.TableName + "." + _FieldDescriptor.ColumnName);
                            string phoneCountry = this.act.PhoneManager.CountryNameFromEntity((MutableEntity)_Group);
                            phoneNumberFieldDescriptor1.SetValue(_Group, ixviVex.formatPhone(strVal, phoneCountry, false));
                            break;
                        default:
                            // Every other field type stores the ToString text unchanged, with no
                            // length check.
                            _FieldDescriptor.SetValue(_Group, strVal);
                            break;
                    }
                }
                else
                {
                    _isNull = true;
                }
            }
            else
            {
                _isNull = true;
            }
            if (_isNull)
            {
                // Clearing writes an empty string whatever the field type, number and date fields
                // included.
                _FieldDescriptor.SetValue(_Group, "");
            }
        }

        /// <summary>
        /// Builds the next value of a prefixed, padded number held in a group field. The default is
        /// _InitialNumber itself, not one more: with no matching groups, prefix "INV", initial
        /// 1000, length 6 and pad '0', the result is "INV001000". A null field throws, and an empty
        /// prefix searches groups with any value in the field. PadLeft never shortens, so a number
        /// wider than _ValueLength keeps all its digits.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string nextSequentialNumber(GroupFieldDescriptor _GroupField, string _Prefix, char _PadChar, int _ValueLength, int _InitialNumber)
        {
            string ret_val = _InitialNumber.ToString().PadLeft(_ValueLength, _PadChar);

            if (_GroupField != null)
            {
                // Descending sort on the field's value. The sort is on the stored value, so
                // numbers of unequal width do not order as numbers, and every group is checked.
                SortCriteria[] _SortCriteria = new SortCriteria[] { new SortCriteria(_GroupField, System.ComponentModel.ListSortDirection.Descending) };

                //lookup the groups and get the highest value field
                GroupList gl = null;
                // A non-empty prefix narrows the search to groups whose value begins with it.
                if (_Prefix != string.Empty)
                {
                    gl = ((GroupLookup)act.Lookups.LookupGroupsReplace(_Prefix, OperatorEnum.BeginsWith, _GroupField)).GetGroups(_SortCriteria);
                }
                else
                {
                    gl = act.Lookups.LookupGroupsReplace(ValueEnum.AnyValue, OperatorEnum.AnyValue, _GroupField).GetGroups(_SortCriteria);
                }

                if (gl.Count > 0)
                {

                    int sequenceNumber = _InitialNumber;
                    int highest = _InitialNumber;

                    // Values that do not parse once the prefix is cut off, such as "INV-A12"
                    // leaving "-A12", are skipped and do not change the result.
                    foreach (Group g in gl)
                    {
                        string strVal = ixviVex.Groups.getField_String(g, _GroupField);
                        if (_Prefix != string.Empty)
                        {
                            //remove the prefix part from the string value
                            strVal = strVal.Substring(_Prefix.Length);
                        }

                        // The highest numeric value counts. A value below _InitialNumber
                        // leaves the default in place. For example, with prefix "INV", top value
                        // "INV001005", initial 1000 and length 6, the result is "INV001006".
                        if (int.TryParse(strVal, out sequenceNumber))
                        {
                            //we found a real int value for the invoice number
                            if (sequenceNumber >= highest)
                            {
                                // Because of the >= test, a stored value equal to _InitialNumber
                                // still moves the result on: stored "INV001000" with initial 1000
                                // gives "INV001001".
                                highest = sequenceNumber;
                                //the _return number should be the 1001, 2001, 0001, 2501 ,whatever it is + the padding
                                int _return = sequenceNumber + 1;
                                ret_val = _return.ToString().PadLeft(_ValueLength, _PadChar);
                            }
                        }
                    }

                }

                // The prefix is added once, at the end, whether the number came from the default
                // or from an existing group.
                ret_val = _Prefix + ret_val;
            }
            else
            {
                throw new Exception("No group field passed in");
            }
            return ret_val;
        }


        /// <summary>
        /// Returns the next Available ID for the _FieldName
        /// </summary>
        /// <param name="_FieldName">
        /// The DataBase Field being Numbered
        /// </param>
        /// <param name="_Default">
        /// The Starting ID #
        /// </param>
        /// <param name="_PaddingCount">
        /// How many padding characters to use (including IDs)
        /// </param>
        /// <param name="_PaddingCharacter">
        /// What character to use to pad the IDs with
        /// </param>
        /// <returns>
        /// a string padded ID that represents the next availabe ID in a numbering sequence.
        /// </returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string nextID(string _FieldName, int _Default, int _PaddingCount, char _PaddingCharacter)
        {

            string _Value = string.Empty;

            int _ID = 0;
            bool _Found = false;
            // All groups are sorted descending by the field. A text field sorts "9" above "10", so
            // every value is checked and the highest int is kept.
            GroupList _Groups = act.Groups.GetGroups(new SortCriteria[] { new SortCriteria(ixviVex.Groups.getFieldDescriptor(_FieldName), ListSortDirection.Descending) });

            // The default holds only while no group yields an integer, because _Found lets the
            // first parsed value replace _Default even when that value is lower. With default 100
            // and stored values "7" and "12" the result is 13. With no numeric values at all the
            // result is 101.
            _ID = _Default;

            if (_Groups != null && _Groups.Count > 0)
            {
                foreach (Group _Group in _Groups)
                {
                    try
                    {
                        // Reads through ixviVex.Groups by field name rather than by descriptor. An
                        // exception for one group is swallowed and that group is skipped, so the
                        // search continues with the rest.
                        string _ExistantValue = ixviVex.Groups.getField_String(_Group, _FieldName);
                        int _ExistantID;
                        if (int.TryParse(_ExistantValue, out _ExistantID) && (!_Found || _ExistantID > _ID))
                        {
                            _ID = _ExistantID;
                            _Found = true;
                        }
                    }
                    catch
                    {
                    }
                }
            }

            _ID = _ID + 1;
            // PadLeft only lengthens: 1234 with padding count 6 and '0' gives "001234", while a
            // count of 3 leaves "1234".
            _Value = _ID.ToString().PadLeft(_PaddingCount, _PaddingCharacter);

            return _Value;
        }

        /// <summary>
        /// Gets all of the groups that have been edited on or after the given date.
        /// </summary>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public GroupList getGroupsEditedAfter(DateTime _EditDate)
        {
            // Runs one lookup for groups whose Group.EditDate is greater than or equal to the
            // given moment. The date goes into the criterion as DateTime.ToString text, so its
            // form follows the current culture and it carries the time of day as well as the date.
            GroupList gl = null;
            GroupFieldDescriptor _groupField = getFieldDescriptor("Group.EditDate");

            if (_groupField != null)
            {
                Criteria[] _Criteria = new Criteria[] {
            new Criteria(LogicalOperator.And,
                        0,
                        0,
                        act.Lookups.GetCriteriaColumn(_groupField),
                        OperatorEnum.GreaterThanOrEquals,
                        _EditDate.ToString()) };

                gl = act.Lookups.LookupGroupsReplace(_Criteria).GetGroups(null);

            }
            else
            {
                gl = null;
            }
            return gl;
        }


        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Group getGroup(string _GroupName)
        {
            // Returns the first group whose Group.Name equals _GroupName according to the lookup,
            // or null when none matches. No sort is given to GetGroups, so when names repeat,
            // which group comes first is left to the framework.
            GroupFieldDescriptor _groupField = null;
            GroupList _GroupList = null;
            Group _TheGroup = null;

            _groupField = getFieldDescriptor("Group.Name");

            //lookup the group by name
            _GroupList = (GroupList)((GroupLookup)act.Lookups.LookupGroupsReplace(_GroupName, OperatorEnum.Equals, _groupField)).GetGroups(null);
            if (_GroupList != null)
            {
                if (_GroupList.Count > 0)
                {
                    _TheGroup = _GroupList[0];
                }
            }

            return _TheGroup;
        }



        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Group getGroup(string _FieldName, string _FieldValue)
        {

            // Same lookup on any field: the field is resolved by getFieldDescriptor, so an unknown
            // name throws, and the value is matched with Equals as the given string.
            GroupFieldDescriptor _groupField = null;
            GroupList _GroupList = null;
            Group _TheGroup = null;

            _groupField = getFieldDescriptor(_FieldName);

            //lookup the group by the field value
            _GroupList = (GroupList)((GroupLookup)act.Lookups.LookupGroupsReplace(_FieldValue, OperatorEnum.Equals, _groupField)).GetGroups(null);
            if (_GroupList != null)
            {
                if (_GroupList.Count > 0)
                {
                    _TheGroup = _GroupList[0];
                }
            }

            return _TheGroup;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Group getGroup_NameStartsWith(string _GroupName)
        {

            // Returns the first group whose name begins with _GroupName, so "Sales" can match
            // "Sales East" or "Salesforce Leads". Which one comes first is not set here, since no
            // sort is given.
            GroupFieldDescriptor _groupField = null;

            GroupList _GroupList = null;

            Group _TheGroup = null;

            _groupField = getFieldDescriptor("Group.Name");

            _GroupList = ((Act.Framework.Lookups.GroupLookup)act.Lookups.LookupGroupsReplace(_GroupName, OperatorEnum.BeginsWith, _groupField)).GetGroups(null);

            if (_GroupList != null && _GroupList.Count > 0)
            {
                _TheGroup = _GroupList[0];
            }

            return _TheGroup;
        }



        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Group getGroup(string _GroupName, bool create)
        {
            Group _TheGroup = null;


            // Looks up the exact name first and creates a group only when none exists and create
            // is true. The new group is saved with Update, so a later lookup finds it. With create
            // false, a missing group gives null.
            _TheGroup = getGroup(_GroupName);


            if (_TheGroup == null && create)
            {
                _TheGroup = (Group)act.Groups.CreateGroup();  //return a new group, blank and ready for editing

                _TheGroup.Name = _GroupName;

                _TheGroup.Update();
            }


            return _TheGroup;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Group getGroup(string _GroupName, bool create, Group _ParentGroup)
        {
            Group _TheGroup = null;


            _TheGroup = getGroup(_GroupName);


            if (_TheGroup == null && create)
            {
                // The parent is set before Update, so the new group is saved already under it. An
                // existing group is returned as found, and its parent is left unchanged.
                _TheGroup = act.Groups.CreateGroup();  //return a new group, blank and ready for editing

                _TheGroup.Name = _GroupName;
                if (_ParentGroup != null)
                {
                    _TheGroup.SetParent(_ParentGroup);
                }
                _TheGroup.Update();
            }
            return _TheGroup;
        }


        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Group getGroup(string _Fieldname, string _FieldValue, bool create, Group _ParentGroup)
        {
            Group _TheGroup = null;

            // When creating, the value goes in through setField by name, which swallows errors, so
            // the group is still saved even if the value could not be written. The group's Name is
            // set only when _Fieldname is the name field itself.
            _TheGroup = getGroup(_Fieldname, _FieldValue);

            if (_TheGroup == null && create)
            {
                _TheGroup = act.Groups.CreateGroup();
                setField(_TheGroup, _Fieldname, (object)_FieldValue);

                if (_ParentGroup != null)
                {
                    _TheGroup.SetParent(_ParentGroup);
                }
                _TheGroup.Update();
            }

            return _TheGroup;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public GroupList getContactsGroups(Contact c)
        {
            // Returns the groups the contact is a static member of, sorted by name; each call
            // builds a fresh sort array through SortGroupsByName.
            GroupList gl = act.Groups.GetGroupsByStaticContact(c, SortGroupsByName);
            return gl;
        }


        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Group new_Group(string _GroupName)
        {
            // Creates and saves a group with no duplicate check, so two calls with one name give
            // two groups; getGroup(name, true) reuses an existing group instead.
            Group _TheGroup = act.Groups.CreateGroup();
            _TheGroup.Name = _GroupName;
            _TheGroup.Update();
            return _TheGroup;
        }


        /// <summary>
        /// Each read resolves Group.Name again and builds a new one-element array, so a caller can
        /// change the array without affecting later reads.
        /// </summary>
        public SortCriteria[] SortGroupsByName
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return new SortCriteria[] {
            new SortCriteria(getFieldDescriptor("Group.Name"), ListSortDirection.Ascending) };

            }
        }

        public SortCriteria[] SortGroupsByCreateDate
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return new SortCriteria[] {
            new SortCriteria(getFieldDescriptor("Group.CreateDate"), ListSortDirection.Ascending) };

            }
        }

        /// <summary>
        /// Gives the same ascending Group.CreateDate order as SortGroupsByCreateDate.
        /// </summary>
        public SortCriteria[] SortByCreateDate
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return new SortCriteria[] {
            new SortCriteria(getFieldDescriptor("Group.CreateDate"), ListSortDirection.Ascending)  };

            }
        }

        /// <summary>
        /// An unknown field name makes getFieldDescriptor throw here, before any sort is built.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public SortCriteria[] SortGroupsByField(string _FieldName)
        {
            return new SortCriteria[] {
            new SortCriteria(getFieldDescriptor(_FieldName), ListSortDirection.Ascending) };
        }


        /// <summary>
        /// get the Accessor record for the user
        /// returns either and Accessor record  or an empty accessor
        /// </summary>
        /// <param name="_User"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Act.Framework.MutableEntities.Accessor getAccessorForUser(Act.Framework.Users.User _User)
        {
            // Matches each accessor's "Type.Name" text, built from the accessor type's ToString,
            // against "User." plus the user's display name. A user shown as "Sales Lead" matches
            // only a User accessor named exactly "Sales Lead". The comparison is case-sensitive
            // and the first match wins. No match returns Accessor.Empty rather than null.
            Act.Framework.MutableEntities.Accessor _RetVal = null;
            string username = string.Concat("User.", _User.DisplayName);

            //get the accessors
            Act.Framework.MutableEntities.Accessor[] _Accessors = this.act.Groups.GetAccessors();
            for (int i = 0; i < _Accessors.Length; i++)
            {
                //Make sure we have a user named account
                AccessorType type = _Accessors[i].AccessorType;
                string usr_user_name = string.Concat(type.ToString(), ".", _Accessors[i].Name);
                if (usr_user_name == username)
                {
                    _RetVal = _Accessors[i];
                    break;
                }
            }


            if (_RetVal == null)
            {
                _RetVal = Act.Framework.MutableEntities.Accessor.Empty;
            }

            return _RetVal;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Act.Framework.MutableEntities.Accessor getAccessorForTeam(string _TeamName)
        {
            // A null or empty team name skips the search and returns Accessor.Empty. Otherwise
            // "Team." plus the name is compared, with case, against each accessor's "Type.Name",
            // so team "Sales" matches a Team accessor named "Sales"; the first match wins.
            Act.Framework.MutableEntities.Accessor _RetVal = null;

            //get the accessors
            bool hasTeams = !string.IsNullOrEmpty(_TeamName);
            if (hasTeams)
            {
                Act.Framework.MutableEntities.Accessor[] _Accessors = this.act.Groups.GetAccessors();

                var username = string.Concat("Team.", _TeamName);

                for (int i = 0; i < _Accessors.Length; i++)
                {
                    //Make sure we have a user named account

                    var _name = string.Concat(_Accessors[i].AccessorType.ToString(), ".", (string)_Accessors[i].Name);

                    bool hasValue = _name == username;
                    if (hasValue)
                    {
                        _RetVal = _Accessors[i];
                        break;
                    }
                }
            }


            if (_RetVal == null)
            {
                _RetVal = Act.Framework.MutableEntities.Accessor.Empty;
            }

            return _RetVal;
        }



        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Act.Framework.MutableEntities.Accessor getAccessorForTeam(Act.Framework.Teams.Team _Team)
        {
            // Same match as the name overload, using the team's Name. A null team returns
            // Accessor.Empty without reading the accessor list.
            Act.Framework.MutableEntities.Accessor _RetVal = null;
            bool hasTeams = _Team != null;
            if (hasTeams)
            {
                //get the accessors
                Act.Framework.MutableEntities.Accessor[] _Accessors = this.act.Groups.GetAccessors();


                string username = string.Concat("Team.", (string)_Team.Name);

                for (int i = 0; i < _Accessors.Length; i++)
                {
                    //Make sure we have a user named account
                    AccessorType type = _Accessors[i].AccessorType;
                    bool hasValue = string.Concat(type.ToString(), ".", (string)_Accessors[i].Name) == username;
                    if (hasValue)
                    {
                        _RetVal = _Accessors[i];
                        break;
                    }
                }
            }

            //if we are still here, return an empty accessor
            if (_RetVal == null)
            {
                _RetVal = Act.Framework.MutableEntities.Accessor.Empty;
            }

            return _RetVal; ;
        }
    }
}
