/*
 * Wraps the Act framework's group API so callers can work with group fields by name instead of by
 * descriptor. It resolves descriptors from '!'-prefixed, internal or display names, reads and
 * writes values with conversions chosen by field type, finds or creates groups, works out next
 * sequential IDs and matches accessors for users and teams. Name-based overloads resolve a
 * descriptor first, and an unknown name throws there. They then hand off to the descriptor
 * overloads, which return neutral defaults such as false, empty text, DateTime.MinValue, zero or
 * null when the group or descriptor is null. The framework handle copied in the constructor is the
 * only shared state. Nothing is cached, so each lookup queries the framework again.
 */
using System;
using System.Linq;

using Act.Shared.Collections;
using Act.Framework;
using Act.Framework.ComponentModel;
using System.ComponentModel;
using Act.Framework.Groups;
using Act.Framework.Lookups;
using Act.Shared;
using Act.Framework.MutableEntities;
using Act.Framework.Database;
using Act.Framework.Contacts;
using Act.Framework.Phones;
using Act.Framework.Users;
using Act.Framework.Teams;

namespace IxviVex
{
    public class ActClass_Groups
    {

        //access to external objects
        ActClass2 ACT = null;
        /// <summary>
        /// Copied once from ACT in the constructor. Every lookup, group creation and phone call in
        /// this class goes through it.
        /// </summary>
        ActFramework actFrmwk = null;
        Act.UI.ActApplication actApp = null;

        /// <summary>
        /// _ActClass2 supplies the framework handle and also the parseDate, formatPhone and Groups
        /// helpers used later. Its Framework must already be set, because it is read only here and
        /// never refreshed.
        /// </summary>
        public ActClass_Groups(ActClass2 _ActClass2)
        {
            ACT = _ActClass2;
            actFrmwk = ACT.Framework;
            actApp = ACT.actapp;
        }

        /// <summary>
        /// Find the descriptor for a groupe field based upon case insensitive dispay naming.
        /// </summary>
        public GroupFieldDescriptor getFieldDescriptor_ByDisplayName(string _FieldName)
        {
            // Lookups run in this order: '!' syntax, then a case-insensitive display-name scan,
            // then the internal name. Every exception, including one from a null _FieldName or a
            // lone "!", is caught and ends in the not-found exception below.
            try
            {
                //check to see if prefaced with exclamation point
                if (_FieldName.IndexOf('!') > -1)
                {
                    // Index 1 is tested, which is the first character after the '!' when the name
                    // starts with it. Uppercase picks entity-plus-internal-name syntax; anything
                    // else picks table-column syntax. Whatever the framework returns here, null
                    // included, is returned directly without falling through to the display-name
                    // scan.
                    if (Char.IsUpper(_FieldName[1]))
                    {
                        return actFrmwk.Groups.GetGroupFieldDescriptor(_FieldName, FieldNameType.EntityNameWithInternalName);
                    }
                    else
                    {
                        return actFrmwk.Groups.GetGroupFieldDescriptor(_FieldName, FieldNameType.EntityNameWithTableColumnSyntax);
                    }
                }

                GroupFieldDescriptor[] groupFieldDescriptors = actFrmwk.Groups.GetGroupFieldDescriptors();

                foreach (GroupFieldDescriptor groupFieldDescriptor in groupFieldDescriptors)
                {
                    // ToLower uses the current culture on both sides. The first match in
                    // GetGroupFieldDescriptors order wins, so duplicate display names resolve to
                    // the earliest one.
                    if (_FieldName.ToLower() == groupFieldDescriptor.DisplayName.ToLower())
                    {
                        return groupFieldDescriptor;
                    }
                }

                //if not found attempt to find by internal name
                try
                {
                    // A null result or an exception from this internal-name lookup both lead to
                    // the throw below.
                    var gfd = actFrmwk.Groups.GetGroupFieldDescriptor(_FieldName, FieldNameType.InternalField);

                    if (gfd != null)
                        return gfd;
                }
                catch { }
            }
            catch { }

            throw new Exception($"Group Descriptor for Display Name \"{ _FieldName }\" is not Found.");
        }
        /// <summary>
        /// Uses the same lookups as getFieldDescriptor_ByDisplayName, but tries the internal name
        /// before the display name. A string that is one field's internal name and another field's
        /// display name therefore resolves differently in the two methods. The name-based overloads
        /// in this class resolve through this method.
        /// </summary>
        public GroupFieldDescriptor getFieldDescriptor(string _FieldName)
        {

            try
            {
                //check to see if prefaced with exclamation point
                if (_FieldName.IndexOf('!') > -1)
                {
                    if (Char.IsUpper(_FieldName[1]))
                    {
                        return actFrmwk.Groups.GetGroupFieldDescriptor(_FieldName, FieldNameType.EntityNameWithInternalName);
                    }
                    else
                    {
                        return actFrmwk.Groups.GetGroupFieldDescriptor(_FieldName, FieldNameType.EntityNameWithTableColumnSyntax);
                    }
                }
                else
                {
                    // This inner try lets a framework exception from the internal-name lookup fall
                    // through to the display-name scan instead of ending the search.
                    try
                    {
                        //attempt name search
                        var gfd = actFrmwk.Groups.GetGroupFieldDescriptor(_FieldName, FieldNameType.InternalField);

                        if (gfd != null)
                        {
                            return gfd;
                        }
                    }
                    catch { }

                    GroupFieldDescriptor[] groupFieldDescriptors = actFrmwk.Groups.GetGroupFieldDescriptors();

                    foreach(GroupFieldDescriptor groupFieldDescriptor in groupFieldDescriptors)
                    {
                        if(_FieldName.ToLower() == groupFieldDescriptor.DisplayName.ToLower())
                        {
                            return groupFieldDescriptor;
                        }
                    }

                }
            }
            catch { }

            // Reached when nothing matched or any step threw. The original exception is not passed
            // on.
            throw new Exception(String.Format("Group Descriptor for \"{0}\" is not Found.", _FieldName));
        }



        //boolean
        public bool getField_Bool(Group _Group, string _FieldName)
        {
            // Unlike the descriptor overload, an unknown name throws from getFieldDescriptor
            // instead of yielding false. The other name-based getters below behave the same way.
            GroupFieldDescriptor _FieldDescriptor = getFieldDescriptor(_FieldName);

            var r = getField_Bool(_Group, _FieldDescriptor);
            return r;
        }

        public bool getField_Bool(Group _Group, GroupFieldDescriptor _FieldDescriptor)
        {
            // A null group or descriptor gives false, the same as an empty or unreadable value, so
            // callers cannot tell a missing field from No.
            if (_FieldDescriptor == null || _Group == null) return false;

            if (_FieldDescriptor != null && _Group != null)
            {
                object _result = _FieldDescriptor.GetValue(_Group);

                if (_result != DBNull.Value && _result != null)
                {
                    // YesNo values are cast directly. Any other field type yields a result only
                    // when the stored value is a string that bool.TryParse accepts, such as "True"
                    // or "false", in any case. A bool stored in a field that is not YesNo returns
                    // false.
                    if (_FieldDescriptor.ACTFieldType == Act.Framework.Database.FieldDataType.YesNo)
                        return (bool)_result;                       


                    if(_result.GetType() == typeof(string))
                    {
                        bool _val;
                        if (bool.TryParse(_result.ToString(), out _val))
                            return _val;
                    }

                }
            }

            return false;
        }


        //string
        public string getField_String(Group _Group, string _FieldName, string _StringFormat = null)
        {
            GroupFieldDescriptor _FieldDescriptor = getFieldDescriptor(_FieldName);

            var r = getField_String(_Group, _FieldDescriptor, _StringFormat);
            return r;
        }



        /// <summary>
        /// Builds on getField_String, so dates, currency and rich-text handling are already applied
        /// before line breaks are converted.
        /// </summary>
        public string getField_StringHTML(Group _Group, GroupFieldDescriptor _FieldDescriptor, string _StringFormat = null)
        {
            string text = getField_String(_Group, _FieldDescriptor, _StringFormat);

            //controle carage returns to be proper html
            if (!String.IsNullOrEmpty(text))
            {
                // The Environment.NewLine replacement wins. Lone "\r" is replaced only when no
                // full newline is present, so with "\r\n" as the newline, "a\rb" gives "a<BR>b",
                // but "a\r\nb\rc" becomes "a<BR>b\rc".
                if (text.Contains(Environment.NewLine))
                    text = text.Replace(Environment.NewLine, "<BR>");
                else
                {
                    if (text.Contains("\r"))
                        text = text.Replace("\r", "<BR>");
                }
            }

            return text;
        }


        /// <summary>
        /// Formatting is chosen by ACTFieldType together with the runtime type of the value. A
        /// field whose value has an unexpected type falls to the plain-text branch at the end.
        /// </summary>
        public string getField_String(Group _Group, GroupFieldDescriptor _FieldDescriptor, string _StringFormat = null)
        {
            if(_FieldDescriptor !=null && _Group != null)
            {
                object _result = _FieldDescriptor.GetValue(_Group);

                // DateTime and DateTimeMtp fields use the "G" pattern (general date with long
                // time, current culture) unless _StringFormat is given. Only this branch uses
                // _StringFormat.
                if((_FieldDescriptor.ACTFieldType == FieldDataType.DateTime || _FieldDescriptor.ACTFieldType == FieldDataType.DateTimeMtp) && _result != null && _result.GetType() == typeof(DateTime))
                {
                    if (String.IsNullOrEmpty(_StringFormat))
                        return ((DateTime)_result).ToString("G");
                    else
                        return ((DateTime)_result).ToString(_StringFormat);
                }
                else if (_FieldDescriptor.ACTFieldType == FieldDataType.ShortTime && _result is DateTime)
                {
                    // ShortTime gives only the culture's short time pattern, and the date part is
                    // dropped.
                    return ((DateTime)_result).ToShortTimeString();
                }
                else if (_FieldDescriptor.ACTFieldType == FieldDataType.ShortDate && _result is DateTime)
                {
                    // ShortDate uses DateTime.ToString(), which includes the time part, and
                    // _StringFormat is ignored.
                    return ((DateTime)_result).ToString();
                }
                else if (_FieldDescriptor.ACTFieldType == FieldDataType.Currency && _result is decimal)
                {
                    // The "c" format takes its symbol and decimal places from the current culture.
                    return ((decimal)_result).ToString("c");
                }
                else
                {
                    // Everything else, including a date-typed field whose value is not a DateTime,
                    // goes through ToString. Null and DBNull give an empty string, and rich-text
                    // handling is applied only to non-empty text.
                    string _rValue =  (_result != System.DBNull.Value && _result != null) ? _result.ToString() : "";

                    if (!String.IsNullOrEmpty(_rValue))
                        return ActClass2.remove_RichTextFormating(_rValue);
                }
            }

            return string.Empty;
        }

        public DateTime getField_DateTime(Group _Group, string _FieldName)
        {
            GroupFieldDescriptor _FieldDescriptor = getFieldDescriptor(_FieldName);

            var r = getField_DateTime(_Group, _FieldDescriptor);
            return r;
        }

        /// <summary>
        /// DateTime.MinValue is the not-set result. It is the same value the date branch of
        /// setField treats as empty.
        /// </summary>
        public DateTime getField_DateTime(Group _Group, GroupFieldDescriptor _FieldDescriptor)
        {
            if (_FieldDescriptor != null && _Group != null)
            {
                object _result = _FieldDescriptor.GetValue(_Group);

                if (_result != DBNull.Value && _result != null)
                {
                    if (_result.GetType() == typeof(DateTime))
                        return (DateTime)_result;



                    if (_result.GetType() == typeof(string))
                    {
                        DateTime _val;
                        // TryParse uses the current culture. A string that fails to parse gives
                        // MinValue.
                        if (DateTime.TryParse(_result.ToString(), out _val))
                            return _val;
                    }
                }
            }

            return DateTime.MinValue;
        }

        public decimal getField_Decimal(Group _Group, string _FieldName)
        {
            GroupFieldDescriptor _FieldDescriptor = getFieldDescriptor(_FieldName);

            var r = getField_Decimal(_Group, _FieldDescriptor);
            return r;
        }

        /// <summary>
        /// Only Currency or Number fields holding a decimal produce a value. Text such as "12.5",
        /// even in a number field, returns zero, unlike getField_Int, which parses text.
        /// </summary>
        public decimal getField_Decimal(Group _Group, GroupFieldDescriptor _FieldDescriptor)
        {
            if (_FieldDescriptor != null && _Group != null)
            {
                object _result = _FieldDescriptor.GetValue(_Group);

                if ((_FieldDescriptor.ACTFieldType == FieldDataType.Currency || _FieldDescriptor.ACTFieldType == FieldDataType.Number)
                     && _result != null && _result.GetType() == typeof(decimal))
                        return (decimal)_result;
            }

            return decimal.Zero;
        }

        public int getField_Int(Group _Group, string _FieldName)
        {
            GroupFieldDescriptor _FieldDescriptor = getFieldDescriptor(_FieldName);

            var r = getField_Int(_Group, _FieldDescriptor);
            return r;
        }

        public int getField_Int(Group _Group, GroupFieldDescriptor _FieldDescriptor)
        {
            if (_FieldDescriptor != null && _Group != null)
            {
                object _result = _FieldDescriptor.GetValue(_Group);

                if ((_FieldDescriptor.ACTFieldType == FieldDataType.Integer) && _result != null && _result.GetType() == typeof(int))
                        return (int)_result;

                // Decimals from any field type go through Convert.ToInt32, which rounds halves to
                // even: 2.5 gives 2 and 3.5 gives 4. A decimal outside the int range throws
                // OverflowException.
                if (_result != null && _result is decimal)
                    return Convert.ToInt32((decimal)_result);

                // Any other non-null, non-DBNull value is parsed as text. Non-numeric text throws
                // here, and nothing in this method catches it.
                if (_result != null && _result != DBNull.Value)
                    return int.Parse(_result.ToString());
                
            }

            return 0;
        }

        public object getField(Group _Group, string _FieldName)
        {
            GroupFieldDescriptor _FieldDescriptor = getFieldDescriptor(_FieldName);

            var r = getField(_Group, _FieldDescriptor);
            return r;
        }

        /// <summary>
        /// Returns whatever GetValue gives, with no conversion. As the typed getters show, that can
        /// be DBNull.
        /// </summary>
        public object getField(Group _Group, GroupFieldDescriptor _FieldDescriptor)
        {
            if(_FieldDescriptor != null && _Group != null)
                return _FieldDescriptor.GetValue(_Group);

            return null;
        }

        /// <summary>
        /// Every failure, whether an unknown field name or a parse error from the typed overload,
        /// is swallowed, and the caller gets no signal. A null value is passed on as String.Empty.
        /// Writes only set the value on the group object; the creating getGroup overloads call
        /// Update afterwards.
        /// </summary>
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
                        setField(_Group, _FieldDescriptor, String.Empty);
                    }
                }
            }
            catch { }
        }


        /// <summary>
        /// Dispatches on ACTFieldType, using the value's ToString() as the common input. Unlike the
        /// name overload it does not catch, so YesNo, Integer and Number parse errors reach the
        /// caller. Only the date branch swallows its own errors.
        /// </summary>
        public void setField(Group _Group, GroupFieldDescriptor _FieldDescriptor, object _FieldValue)
        {

            if(_FieldDescriptor==null)
            {
                return;
            }
            
            // Any value whose text is empty is written as String.Empty, whatever its type or the
            // field type, and never reaches the type switch.
            if (_FieldValue == null || _FieldValue.ToString() == String.Empty)
            {
                _FieldDescriptor.SetValue(_Group, String.Empty);
            }
            else
            {

                string _FieldValueString = _FieldValue.ToString();

                switch (_FieldDescriptor.ACTFieldType)
                {
                    case Act.Framework.Database.FieldDataType.YesNo:

                        // bool.Parse accepts only "true" or "false" in any case, so "yes" or "1"
                        // throws FormatException.
                        _FieldDescriptor.SetValue(_Group, bool.Parse(_FieldValueString));

                        break;
                    case Act.Framework.Database.FieldDataType.Text:
                    case Act.Framework.Database.FieldDataType.TextMtp:
                    case Act.Framework.Database.FieldDataType.CharString:
                    case Act.Framework.Database.FieldDataType.CharStringMtp:
                        {
                            //resize fields to their limit.
                            StringSizeAttribute _stringSizeAttribute = (StringSizeAttribute)_FieldDescriptor.Attributes[typeof(StringSizeAttribute)];

                            // Text longer than the field's StringSizeAttribute.Size is cut to fit.
                            // With size 10, "abcdefghijkl" stores "abcdefghij". With no attribute,
                            // the full text is written.
                            if (_stringSizeAttribute != null && _stringSizeAttribute.Size < _FieldValueString.Length)
                            {
                                _FieldDescriptor.SetValue(_Group, _FieldValueString.Substring(0, (int)_stringSizeAttribute.Size));
                            }
                            else
                            {
                                _FieldDescriptor.SetValue(_Group, _FieldValueString);
                            }
                        }
                        break;
                    case Act.Framework.Database.FieldDataType.Integer:

                        // An int is written as it is. Anything else is parsed from its text after
                        // trailing '%' characters are trimmed, so "45%" stores 45, while "12.5" or
                        // "1,000" throws FormatException.
                        if (typeof(int) == _FieldValue.GetType())
                        {
                            _FieldDescriptor.SetValue(_Group, _FieldValue);
                        }
                        else
                        {
                            _FieldDescriptor.SetValue(_Group, Convert.ToInt32(_FieldValueString.TrimEnd('%')));
                        }

                        break;
                    case Act.Framework.Database.FieldDataType.Currency:
                    case Act.Framework.Database.FieldDataType.Number:

                        // A decimal is written unchanged. Any other type, an int included, is
                        // converted from its text.
                        if (typeof(decimal) == _FieldValue.GetType())
                        {
                            _FieldDescriptor.SetValue(_Group, _FieldValue);
                        }
                        else
                        {
                            // Dollar signs, the current culture's group separators and a trailing
                            // percent are stripped, so "$1,234.50" stores 1234.50. Parsing uses
                            // the current culture, so its decimal mark is kept.
                            _FieldDescriptor.SetValue(_Group, Convert.ToDecimal(_FieldValueString.Replace("$", "").Replace(System.Globalization.NumberFormatInfo.CurrentInfo.NumberGroupSeparator, "").TrimEnd('%')));
                        }


                        break;
                    case Act.Framework.Database.FieldDataType.ShortDate:
                    case Act.Framework.Database.FieldDataType.DateTimeMtp:
                    case Act.Framework.Database.FieldDataType.DateTime:
                        System.IFormatProvider _FormatProvider = new System.Globalization.CultureInfo("en-CA", true);


                        try
                        {
                            // A DateTime other than MinValue is written directly. MinValue and
                            // every other type go through ACT.parseDate on the text, and a
                            // MinValue result from it stores an empty string. Exceptions anywhere
                            // in this branch are swallowed, so a bad date is neither written nor
                            // reported.
                            if (typeof(DateTime) == _FieldValue.GetType() && (DateTime)_FieldValue != DateTime.MinValue)
                            {
                                _FieldDescriptor.SetValue(_Group,_FieldValue);
                            }
                            else
                            {
                                DateTime _dt = ACT.parseDate(_FieldValueString);

                                if (_dt != DateTime.MinValue)
                                {
                                    _FieldDescriptor.SetValue(_Group, _dt);
                                }
                                else
                                {
                                    _FieldDescriptor.SetValue(_Group, "");
                                }
                            }
                        }
                        catch { }

                        break; ;
                    case Act.Framework.Database.FieldDataType.Phone:
                        {

                            // The phone descriptor is found by joining table and column names with
                            // '_'. The group's country from CountryNameFromEntity is passed to
                            // ACT.formatPhone, and the write goes through the phone descriptor,
                            // not _FieldDescriptor.
                            PhoneNumberFieldDescriptor phoneNumberFieldDescriptor = actFrmwk.PhoneManager.GetPhoneNumberFieldDescriptor(_FieldDescriptor.TableName + "_" + _FieldDescriptor.ColumnName);
                            string _CountryName = actFrmwk.PhoneManager.CountryNameFromEntity(_Group);
                            phoneNumberFieldDescriptor.SetValue(_Group, ACT.formatPhone(_FieldValueString, _CountryName, false));
                        }
                        break;;
                    default:
                        // Any other field type stores the text form of the value.
                        _FieldDescriptor.SetValue(_Group, _FieldValueString);
                        break;;
                }
            }
        }


        /// <summary>
        /// Returns the next incremental number as a string. The property _ValueLength specifies the size of the number (with leading zeros)
        /// _PadChar is used to specify the padding character.
        /// </summary>
        public string nextSequentialNumber(GroupFieldDescriptor _GroupField, string _Prefix, char _PadChar, int _ValueLength, int _InitialNumber)
        {
            // The fallback result is the padded initial number: 7 with length 4 and '0' gives
            // "0007". PadLeft never shortens, so a number wider than _ValueLength keeps all its
            // digits.
            string r = _InitialNumber.ToString().PadLeft(_ValueLength, _PadChar);

            if (_GroupField == null)
            {
                throw new Exception("nextSequentialNumber() Group Parameter Exception. the GroupField must not be null");
            }

            //Find the next Sequential Number
            SortCriteria[] sortOrder = new SortCriteria[] { new SortCriteria(_GroupField, ListSortDirection.Descending),};

            // With an empty prefix, every value of the field is fetched. Otherwise only values
            // starting with _Prefix are fetched, sorted descending in both cases.
            GroupList results = 
                (_Prefix == string.Empty)
                ?actFrmwk.Lookups.LookupGroupsReplace(ValueEnum.AnyValue, OperatorEnum.AnyValue, _GroupField).GetGroups(sortOrder)
                :actFrmwk.Lookups.LookupGroupsReplace(_Prefix, OperatorEnum.StartsWith, _GroupField).GetGroups(sortOrder);


            // Every value that parses is checked, as the text sort puts "Q9" above "Q10". Values
            // that are not numbers are skipped. If the highest is at least the initial number, it
            // is incremented. Otherwise the padded initial number is kept. For example, prefix
            // "Q", pad '0', length 5 and highest "Q00041" give "Q00042".
            if(results.Count > 0)
            {

                int _CurrentNumber = _InitialNumber;
                int _Highest = _InitialNumber;
                foreach(Group g in results)
                {

                    // Values are read through ACT.Groups. The prefix is cut off by length before
                    // parsing, so the remaining text must be digits alone for the value to count.
                    string sNumber = ACT.Groups.getField_String(g, _GroupField);

                    //chop off the prefix
                    if (_Prefix != string.Empty)
                        sNumber = sNumber.Substring(_Prefix.Length);

                    // A tie with _Highest also increments. If the highest stored number equals
                    // _InitialNumber, the result is _InitialNumber + 1, not the initial number.
                    if(int.TryParse(sNumber, out _CurrentNumber))
                    {
                        if(_CurrentNumber >= _Highest)
                        {
                            _Highest = _CurrentNumber;
                            //increment the number.
                            _CurrentNumber += 1;
                            r = _CurrentNumber.ToString().PadLeft(_ValueLength, _PadChar);
                        }
                    }
                }
            }

            // The prefix is added after padding, so _ValueLength counts only the digits.
            r = _Prefix + r;

            return r;

        }

        /// <summary>
        /// Every value is checked and the highest that parses is incremented, as a text sort puts
        /// "9" above "10". For example, "0041" with padding 4 and '0' gives "0042".
        /// </summary>
        public string nextID(string _FieldName, int _Default, int _PaddingCount, char _PaddingCharacter)
        {

            // The descending sort does not limit the scan, because every group is loaded and read.
            // The descriptor comes from ACT.Groups.getFieldDescriptor, so an unknown _FieldName
            // throws before any group is read.
            GroupList groups = actFrmwk.Groups.GetGroups(new SortCriteria[] { new SortCriteria(ACT.Groups.getFieldDescriptor(_FieldName), ListSortDirection.Descending) });

            // With no groups, the result is _Default + 1. When groups exist but none parses, the
            // result is also _Default + 1.
            int __val = _Default;
            bool __found = false;

            if (groups != null && groups.Count > 0)
            {

                foreach (Group _Group in groups)
                {

                    // A failed read on one group skips that group without ending the scan.
                    try
                    {
                        var valString = ACT.Groups.getField_String(_Group, _FieldName);

                        int __parsed;
                        // The first parsed value replaces _Default even when it is smaller. With
                        // default 100 and values "5" and "3", the result is 6, padded.
                        if (int.TryParse(valString, out __parsed) && (!__found || __parsed > __val))
                        {
                            __val = __parsed;
                            __found = true;
                        }

                    }
                    catch { }
                }
            }


            __val += 1;

            return __val.ToString().PadLeft(_PaddingCount, _PaddingCharacter);

        }

        /// <summary>
        /// The date reaches the criterion as text from DateTime.ToString in the current culture,
        /// with GreaterThan. Groups edited exactly at _EditDate are therefore left out.
        /// </summary>
        public GroupList getGroupsEditedAfter(DateTime _EditDate)
        {
            GroupFieldDescriptor groupDescriptor = getFieldDescriptor("_EditDate");
            if (groupDescriptor != null)
            {
                var _val = _EditDate.ToString();
                Criteria[] criterias = new Criteria[] { new Criteria(LogicalOperator.Or, 0, 0, actFrmwk.Lookups.GetCriteriaColumn(groupDescriptor), OperatorEnum.GreaterThan, _val) };

                return actFrmwk.Lookups.LookupGroupsReplace(criterias).GetGroups(null);
            }
            else
            {
                return null;

            }
        }

        /// <summary>
        /// Looks for an exact match on the "_Name" field. With several matches, only the first in
        /// result order is returned, and null when there are none.
        /// </summary>
        public Group getGroup(string _GroupName)
        {
            GroupFieldDescriptor nameDescriptor = getFieldDescriptor("_Name");
            GroupList groups = actFrmwk.Lookups.LookupGroupsReplace(_GroupName, OperatorEnum.Equals, nameDescriptor).GetGroups(null);

            if (groups != null && groups.Count > 0)
            {
                return groups[0];
            }
            else
            {
                return null;

            }
        }

        /// <summary>
        /// The field is resolved by getFieldDescriptor, so a display or internal name both work. An
        /// unknown name throws rather than returning null.
        /// </summary>
        public Group getGroup(string _FieldName, string _FieldValue)
        {
            GroupFieldDescriptor nameDescriptor = getFieldDescriptor(_FieldName);
            GroupList groups = actFrmwk.Lookups.LookupGroupsReplace(_FieldValue, OperatorEnum.Equals, nameDescriptor).GetGroups(null);

            if (groups != null && groups.Count > 0)
            {
                return groups[0];
            }
            else
            {
                return null;

            }
        }

        /// <summary>
        /// Returns the first group whose name begins with the given text.
        /// </summary>
        public Group getGroup_NameStartsWith(string _GroupName)
        {
            // A StartsWith lookup can match several groups, and only the first in result order is
            // returned.
            GroupFieldDescriptor nameDescriptor = getFieldDescriptor("_Name");
            GroupList groups = actFrmwk.Lookups.LookupGroupsReplace(_GroupName, OperatorEnum.StartsWith, nameDescriptor).GetGroups(null);

            if (groups != null && groups.Count > 0)
            {
                return groups[0];
            }
            else
            {
                return null;

            }
        }

        /// <summary>
        /// Looks up by name. When the group is missing and create is true, a top-level group with
        /// that name is made and saved with Update. Otherwise the found group, or null, is
        /// returned.
        /// </summary>
        public Group getGroup(string _GroupName, bool create)
        {

            Group _contact = getGroup(_GroupName);

            if (_contact == null && create)
            {
                _contact = actFrmwk.Groups.CreateGroup();
                _contact.Name = _GroupName;
                _contact.Update();
            }

            return _contact;
        }

        /// <summary>
        /// The parent is applied only to a newly created group. An existing group with this name is
        /// returned wherever it sits, whatever its parent.
        /// </summary>
        public Group getGroup(string _GroupName, bool create, Group _ParentGroup)
        {
            Group _contact = getGroup(_GroupName);

            if (_contact == null && create)
            {
                _contact = actFrmwk.Groups.CreateGroup();
                _contact.Name = _GroupName;

                if (_ParentGroup != null)
                {
                    _contact.SetParent(_ParentGroup);
                }

                _contact.Update();
            }

            return _contact;
        }

        /// <summary>
        /// The new group gets only _FieldValue in _Fieldname, through setField, which swallows
        /// errors. It can therefore be saved without that value, and Name is never set.
        /// </summary>
        public Group getGroup(string _Fieldname, string _FieldValue, bool create, Group _ParentGroup)
        {
            Group _contact = getGroup(_Fieldname, _FieldValue);

            if (_contact == null && create)
            {
                _contact = actFrmwk.Groups.CreateGroup();
                setField(_contact, _Fieldname, _FieldValue);


                if (_ParentGroup != null)
                {
                    _contact.SetParent(_ParentGroup);
                }

                _contact.Update();
            }

            return _contact;
        }


        /// <summary>
        /// Returns all contacts groups
        /// </summary>
        public GroupList getContactsGroups(Contact c)
        {
            // Returns only groups the contact is a static member of, sorted by name through
            // SortGroupsByName.
            GroupList groups = actFrmwk.Groups.GetGroupsByStaticContact(c, this.SortGroupsByName);

            return groups;
        }

        /// <summary>
        /// Creates and saves without checking for an existing group of the same name, so repeated
        /// calls make duplicates.
        /// </summary>
        public Group new_Group(string _GroupName)
        {
            Group _Group = actFrmwk.Groups.CreateGroup();
            _Group.Name = _GroupName;
            _Group.Update();

            return _Group;
        }

        /// <summary>
        /// Each access builds a new array and resolves "_Name" again. An unknown field throws from
        /// getFieldDescriptor.
        /// </summary>
        public SortCriteria[] SortGroupsByName
        {
            get
            {
                SortCriteria[] result = new SortCriteria[]{new SortCriteria(getFieldDescriptor("_Name"), ListSortDirection.Ascending)
                                                           };

                return result;
            }
        }

        public SortCriteria[] SortGroupsByCreateDate
        {
            get
            {
                SortCriteria[] result = new SortCriteria[]{new SortCriteria(getFieldDescriptor("_CreateDate"), ListSortDirection.Ascending)
                                                           };

                return result;
            }
        }

        /// <summary>
        /// Builds the same ascending "_CreateDate" criteria as SortGroupsByCreateDate.
        /// </summary>
        public SortCriteria[] SortByCreateDate
        {
            get
            {
                SortCriteria[] result = new SortCriteria[]{new SortCriteria(getFieldDescriptor("_CreateDate"), ListSortDirection.Ascending)
                                                           };

                return result;
            }
        }

        /// <summary>
        /// Sorts ascending only. The name is resolved by getFieldDescriptor, so display and
        /// internal names both work.
        /// </summary>
        public SortCriteria[] SortGroupsByField(string _FieldName)
        {
            SortCriteria[] result = new SortCriteria[]{new SortCriteria(getFieldDescriptor(_FieldName), ListSortDirection.Ascending)
                                                       };

            return result;
        }

        #region ACCESOR and TEAM Functions

        /// <summary>
        /// Returns the Accessor for a specific user. Accessor.Empty is returned if no Accessor by the User's Name is found.
        /// </summary>
        public Accessor getAccessorForUser(User _User)
        {
            // For each accessor, the text AccessorType + " " + Name is built and compared exactly,
            // with case counted, against "User " plus the user's DisplayName. The first accessor
            // that matches is returned.
            Accessor[] accessors = actFrmwk.Groups.GetAccessors();

            string _Accessor_User_DisplayName = "User " + _User.DisplayName;

            for (int i = 0; i < accessors.Length; i++)
            {
                string strng = accessors[i].AccessorType + " " + accessors[i].Name;

                if (strng == _Accessor_User_DisplayName)
                {
                    return accessors[i];
                }
            }

            return Accessor.Empty;
        }

        /// <summary>
        /// Returns the Accessor for a specific team. Accessor.Empty is returned if no Accessor by the team name is found.
        /// </summary>
        public Accessor getAccessorForTeam(string _TeamName)
        {
            // A null or empty team name returns Accessor.Empty without fetching accessors.
            // Otherwise the match uses the same exact text comparison, against "Team " plus the
            // name.
            if (!string.IsNullOrEmpty(_TeamName))
            {
                Accessor[] accessors = actFrmwk.Groups.GetAccessors();

                string _Accessor_Team_DisplayName = "Team " + _TeamName;

                for (int i = 0; i < accessors.Length; i++)
                {
                    string strng = accessors[i].AccessorType + " " + accessors[i].Name;

                    if (strng == _Accessor_Team_DisplayName)
                    {
                        return accessors[i];
                    }
                }
            }

            return Accessor.Empty;
        }

        public Accessor getAccessorForTeam(Team _Team)
        {

            // Works like the string overload, using _Team.Name. A null team gives Accessor.Empty.
            if (_Team != null)
            {
                Accessor[] accessors = actFrmwk.Groups.GetAccessors();

                string _Accessor_Team_DisplayName = "Team " + _Team.Name;

                for (int i = 0; i < accessors.Length; i++)
                {
                    string strng = accessors[i].AccessorType + " " + accessors[i].Name;

                    if (strng == _Accessor_Team_DisplayName)
                    {
                        return accessors[i];
                    }
                }
            }

            return Accessor.Empty;
        }

        #endregion
    }
}
