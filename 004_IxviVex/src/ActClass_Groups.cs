/*
 * Wraps the Act! framework's group API so callers can work with group fields by name, read and
 * write typed values, find or create groups, build sort criteria, produce next sequential IDs and
 * find user or team accessors. Field names are resolved by getFieldDescriptor: dotted names go to
 * a database or alias lookup, and plain names go to a display-name lookup plus a case-insensitive
 * scan of all descriptors. Each string-named getter and setter resolves the descriptor first and
 * then hands off to its descriptor overload, which does the type conversion. Getters turn missing
 * data into fixed defaults (false, empty string, DateTime(1,1,1), zero), while the setter converts
 * text to the field's Act type before calling SetValue. Both fields are set once in the
 * constructor and shared by every method.
 */
using Act.Framework;
using Act.Framework.Companies;
using Act.Framework.ComponentModel;
using Act.Framework.Contacts;
using Act.Framework.Database;
using Act.Framework.Groups;
using Act.Framework.Lookups;
using Act.Framework.MutableEntities;
using Act.Framework.Phones;
using Act.Framework.Teams;
using Act.Framework.Users;
using Act.Shared.Collections;
using System;
using System.Text.RegularExpressions;

namespace IxviVex
{
    /// <summary>
    /// Holds no state beyond the two references below, so an instance can be reused for any number
    /// of groups.
    /// </summary>
    public class ActClass_Groups
    {
        /// <summary>
        /// The owning ActClass2, used for date parsing, phone formatting and its own Groups
        /// instance, which the ID generators call back into.
        /// </summary>
        ActClass2 ac;
        /// <summary>
        /// The framework handle every lookup, create and accessor query goes through.
        /// </summary>
        ActFramework actfwk;

        /// <summary>
        /// actfwk is copied from ac once here, so ac.actfwk must already be set when this object is
        /// built, and a later change to ac.actfwk is not seen here.
        /// </summary>
        public ActClass_Groups(ActClass2 _ActClass2)
        {
            ac = _ActClass2;
            actfwk = ac.actfwk;
        }

        /// <summary>
        /// Given a name, this will return a group field. A name with dots is looked up directly: if the second char
        /// is uppercase it is a database name, otherwise an alias. Otherwise we iterate through the list of descriptors
        /// and compare our lcase _FieldName against their lcase displayname. When we find a match, we return it.
        /// </summary>
        public GroupFieldDescriptor getFieldDescriptor_ByDisplayName(string _FieldName)
        {
            // The dotted branch returns whatever the framework gives, including null. A plain name
            // that matches nothing ends at the final throw. Any exception along the way, such as a
            // null name or a one-character dotted name like "." failing on the second-char check,
            // is swallowed and also ends in the Unknown Field exception.
            GroupFieldDescriptor result;
            try
            {
                if (_FieldName.IndexOf(".") > -1)
                {
                    // this has dots in it so it's a database or alias name
                    if (Char.IsUpper(_FieldName[1]))
                        result = (GroupFieldDescriptor)this.actfwk.Groups.GetGroupFieldDescriptor(_FieldName, FieldNameType.Database);
                    else
                        result = this.actfwk.Groups.GetGroupFieldDescriptor(_FieldName, FieldNameType.Alias);

                    return result;
                }
                else
                {
                    // this has no dots so it's a displayname
                    GroupFieldDescriptor[] descriptors = this.actfwk.Groups.GetGroupFieldDescriptors();
                    foreach (GroupFieldDescriptor descriptor in descriptors)
                    {
                        if (_FieldName.ToLower() == descriptor.DisplayName.ToLower())
                        {
                            return descriptor;
                        }
                    }

                    // if we found nothing in the list, lets look it up by DisplayName
                    try
                    {
                        GroupFieldDescriptor gfieldDescriptor = this.actfwk.Groups.GetGroupFieldDescriptor(_FieldName, FieldNameType.Display);
                        if (gfieldDescriptor != null)
                        {
                            result = gfieldDescriptor; return result;
                        }
                    }
                    catch { /* EMPTY */ }
                }
            }
            catch { }
            throw new Exception(string.Format("Unknown Field: {0}", _FieldName));
        }

        /// <summary>
        /// Same resolution as getFieldDescriptor_ByDisplayName, but it tries the framework's
        /// Display lookup before scanning. Every string-named method in this class depends on it.
        /// </summary>
        public GroupFieldDescriptor getFieldDescriptor(string _FieldName)
        {
            GroupFieldDescriptor result;
            try
            {
                // A dotted name whose second character is uppercase (for example "XY.NAME") is
                // looked up as a database name, and one like "xy.name" as an alias. A null result
                // from either lookup is returned as null, not thrown.
                if (_FieldName.IndexOf(".") > -1)
                {
                    // this has dots in it so it's a database or alias name
                    if (Char.IsUpper(_FieldName[1]))
                        result = this.actfwk.Groups.GetGroupFieldDescriptor(_FieldName, FieldNameType.Database);
                    else
                        result = this.actfwk.Groups.GetGroupFieldDescriptor(_FieldName, FieldNameType.Alias);

                    return result;
                }
                else
                {
                    // If the Display lookup throws or returns null, the case-insensitive scan
                    // below is the fallback. For example, "name" still matches a descriptor whose
                    // DisplayName is "Name".
                    try
                    {
                        GroupFieldDescriptor gfieldDescriptor = this.actfwk.Groups.GetGroupFieldDescriptor(_FieldName, FieldNameType.Display);
                        if (gfieldDescriptor != null)
                        {
                            result = gfieldDescriptor; return result;
                        }
                    }
                    catch { /* EMPTY */ }


                    // this has no dots so it's a displayname
                    GroupFieldDescriptor[] descriptors = this.actfwk.Groups.GetGroupFieldDescriptors();
                    foreach (GroupFieldDescriptor descriptor in descriptors)
                    {
                        if (_FieldName.ToLower() == descriptor.DisplayName.ToLower())
                        {
                            return descriptor;
                        }
                    }
                }
            }
            catch { /* EMPTY */ }
            // Reached when neither lookup matched or when anything above threw. Callers of the
            // string overloads get this exception, except setField(string), which catches it.
            throw new Exception(string.Format("Unknown Field: {0}", _FieldName));
        }

        public bool getField_Bool(Group _Group, string _FieldName)
        {
            GroupFieldDescriptor fieldDescriptor = getFieldDescriptor(_FieldName);
            return getField_Bool(_Group, fieldDescriptor);
        }

        /// <summary>
        /// A YesNo field is cast straight to bool. Any other field gives true only when its value
        /// is a string that Boolean.TryParse reads as true (case-insensitive, so "True" and "true"
        /// both work). Non-string values such as the int 1 give false, as do null group, null
        /// descriptor, null and DBNull.
        /// </summary>
        public bool getField_Bool(Group _Group, GroupFieldDescriptor _FieldDescriptor)
        {
            object value;
            bool result;
            if (_Group == null || _FieldDescriptor == null)
            {
                result = false;
            }
            else
            {
                value = _FieldDescriptor.GetValue(_Group);
                if (value == System.DBNull.Value || value == null)
                {
                    result = false;
                }
                else
                {
                    bool isBoolField = _FieldDescriptor.ACTFieldType == FieldDataType.YesNo;

                    if (isBoolField)
                        result = (bool)value;
                    else
                    {
                        if (value.GetType() == typeof(System.String))
                        {
                            bool valuebool;
                            bool boolvalue = false;

                            bool canConvertToBool = Boolean.TryParse(value.ToString(), out valuebool);
                            if (canConvertToBool)
                                boolvalue = valuebool;

                            result = boolvalue;
                        }
                        else
                            result = false;
                    }


                }
            }
            return result;
        }

        public string getField_String(Group _Group, string _FieldName, string _StringFormat = null)
        {
            GroupFieldDescriptor fieldDescriptor = getFieldDescriptor(_FieldName);
            return getField_String(_Group, fieldDescriptor, _StringFormat);
        }

        /// <summary>
        /// Converts line breaks in the plain-text value to "&lt;br /&gt;" for HTML display. If the
        /// text contains Environment.NewLine, only that sequence is replaced. Only when it doesn't
        /// are bare "\n" characters replaced.
        /// </summary>
        public string getField_StringHTML(Group _Group, GroupFieldDescriptor _FieldDescriptor, string _StringFormat = null)
        {
            string result = getField_String(_Group, _FieldDescriptor, _StringFormat);

            if (!String.IsNullOrEmpty(result))
            {
                if (result.Contains(System.Environment.NewLine))
                    result = result.Replace(System.Environment.NewLine, "<br />");
                else if (result.Contains("\n"))
                {
                    result = result.Replace("\n", "<br />");
                }
            }

            return result;
        }

        /// <summary>
        /// Formats by Act field type using the current culture. Dates and annual events give the
        /// short date, Time gives the short time, DateTime gives the full default text, and
        /// Currency applies _StringFormat. A null format there gives the decimal's general form, so
        /// 12.50m becomes "12.50". Everything else is turned into text and passed through
        /// ActClass2.remove_RichTextFormating, with null or DBNull giving an empty string.
        /// </summary>
        public string getField_String(Group _Group, GroupFieldDescriptor _FieldDescriptor, string _StringFormat = null)
        {
            object value;
            string result;

            if (_Group != null && _FieldDescriptor != null)
            {
                value = _FieldDescriptor.GetValue(_Group);
            }
            else
            {
                return String.Empty;
            }

            FieldDataType fieldType = _FieldDescriptor.ACTFieldType;

            // The Date and AnnualEvent case checks the exact runtime type rather than using `is`.
            // If the value is not a DateTime, it falls through to the generic text branch below.
            if ((fieldType == FieldDataType.Date || fieldType == FieldDataType.AnnualEvent) && value != null &&
                value.GetType() == typeof(System.DateTime))
            {
                result = ((DateTime)value).ToShortDateString();
            }
            else if (fieldType == FieldDataType.Time && value is DateTime)
            {
                result = ((DateTime)value).ToShortTimeString();
            }
            else if (fieldType == FieldDataType.DateTime && value is DateTime)
            {
                result = ((DateTime)value).ToString();
            }
            else if (fieldType == FieldDataType.Currency && value is decimal)
            {
                result = ((decimal)value).ToString(_StringFormat);
            }
            else
            {
                string valueString = (value != System.DBNull.Value && value != null) ? value.ToString() : "";

                if (String.IsNullOrEmpty(valueString))
                    result = String.Empty;
                else
                    result = ActClass2.remove_RichTextFormating(valueString);
            }

            return result;
        }

        public DateTime getField_DateTime(Group _Group, string _FieldName)
        {
            GroupFieldDescriptor fieldDescriptor = getFieldDescriptor(_FieldName);
            return getField_DateTime(_Group, fieldDescriptor);
        }

        /// <summary>
        /// Returns new DateTime(1,1,1), which equals DateTime.MinValue, as the "no value" sentinel
        /// for a null group or descriptor, null or DBNull values, unparseable text and any non-date
        /// type. Text values are parsed with the current culture, so "03/04/2020" may come back as
        /// March 4 or April 3.
        /// </summary>
        public DateTime getField_DateTime(Group _Group, GroupFieldDescriptor _FieldDescriptor)
        {
            object value;
            bool tryParseResult;
            DateTime result;

            if (_Group == null || _FieldDescriptor == null)
            {
                return new DateTime(1, 1, 1);
            }

            value = _FieldDescriptor.GetValue(_Group);

            if (value == System.DBNull.Value || value == null)
            {
                return new DateTime(1, 1, 1);
            }

            if (value.GetType() == typeof(DateTime))
            {
                result = (DateTime)value;
            }
            else
            {
                bool isStringType = value.GetType() == typeof(System.String);
                if (isStringType)
                {
                    DateTime parsedValue;
                    tryParseResult = DateTime.TryParse(value.ToString(), out parsedValue);
                    if (tryParseResult)
                    {
                        result = parsedValue;
                    }
                    else
                    {
                        result = new DateTime(1, 1, 1);
                    }
                }
                else
                {
                    result = new DateTime(1, 1, 1);
                }
            }

            return result;

        }

        public Decimal getField_Decimal(Group _Group, string _FieldName)
        {
            GroupFieldDescriptor fieldDescriptor = getFieldDescriptor(_FieldName);
            return getField_Decimal(_Group, fieldDescriptor);
        }

        /// <summary>
        /// Only Currency or Decimal fields holding a boxed decimal give their value. Every other
        /// case gives zero, including numeric text, ints in Number fields and null inputs, so zero
        /// can't be told apart from a missing value.
        /// </summary>
        public Decimal getField_Decimal(Group _Group, GroupFieldDescriptor _FieldDescriptor)
        {
            object value;
            decimal result;

            bool typeValid;
            if (_Group != null && _FieldDescriptor != null)
            {
                value = _FieldDescriptor.GetValue(_Group);
            }
            else
            {
                return Decimal.Zero;
            }

            if (_FieldDescriptor.ACTFieldType == FieldDataType.Currency || _FieldDescriptor.ACTFieldType == FieldDataType.Decimal)
            {
                typeValid = value != null && value.GetType() == typeof(System.Decimal);
            }
            else
            {
                typeValid = false;
            }

            if (typeValid)
            {
                result = (decimal)value;
            }
            else
            {
                result = Decimal.Zero;
            }

            return result;
        }

        public int getField_Int(Group _Group, string _FieldName)
        {
            GroupFieldDescriptor fieldDescriptor = getFieldDescriptor(_FieldName);
            return getField_Int(_Group, fieldDescriptor);
        }


        /// <summary>
        /// Null group or descriptor gives 0 without reading the field.
        /// </summary>
        public int getField_Int(Group _Group, GroupFieldDescriptor _FieldDescriptor)
        {
            object value;
            int result;

            if (_Group != null && _FieldDescriptor != null)
            {
                value = _FieldDescriptor.GetValue(_Group);
            }
            else
            {
                return 0;
            }

            // Decimals go through Convert.ToInt32, which rounds to even, so 2.5 becomes 2. Other
            // non-null values go through Int32.Parse, which throws on text such as "" or "abc".
            // DBNull gives 0.
            if (_FieldDescriptor.ACTFieldType == FieldDataType.Number && value != null &&
                value.GetType() == typeof(System.Int32))
            {
                result = (int)value;
            }
            else if (value != null && value is decimal)
            {
                // Convert.ToInt32 throws OverflowException for decimals outside the int range, for
                // example 3000000000m.
                result = Convert.ToInt32((decimal)value);
            }
            else if (value != null && value != System.DBNull.Value)
            {
                result = Int32.Parse(value.ToString());
            }
            else
            {
                result = 0;
            }

            return result;
        }


        public object getField(Group _Group, string _FieldName)
        {
            GroupFieldDescriptor fieldDescriptor = getFieldDescriptor(_FieldName);
            return getField(_Group, fieldDescriptor);
        }

        /// <summary>
        /// Returns the raw stored value, which may be null, DBNull or a boxed framework type, with
        /// no conversion. Null is also returned for a null group or descriptor.
        /// </summary>
        public object getField(Group _Group, GroupFieldDescriptor _FieldDescriptor)
        {
            object value;

            if (_Group != null && _FieldDescriptor != null)
            {
                value = _FieldDescriptor.GetValue(_Group);
            }
            else
            {
                value = null;
            }

            return value;
        }

        /// <summary>
        /// Given a fieldname and a value, sets the field to the value.
        /// </summary>
        public void setField(Group _Group, string _FieldName, object _FieldValue)
        {
            // Every failure is swallowed here, including an unknown field name from
            // getFieldDescriptor and conversion errors from the descriptor overload. A failed set
            // is therefore silent, and callers can't tell it from a successful one.
            try
            {

                GroupFieldDescriptor fieldDescriptor = getFieldDescriptor(_FieldName);
                if (fieldDescriptor != null)
                {
                    if (_FieldValue != null)
                    {
                        setField(_Group, fieldDescriptor, _FieldValue);
                    }
                    else
                    {
                        // A null value is passed on as an empty string, which the descriptor
                        // overload writes as "" and so clears the field.
                        setField(_Group, fieldDescriptor, "");
                    }
                }

            }
            catch
            {
            }
        }

        /// <summary>
        /// Only writes to the in-memory group. Nothing here calls Update, so the caller must save
        /// the group to persist the change. A null descriptor is ignored. A null value, or one
        /// whose text is empty, writes "" whatever the field type.
        /// </summary>
        public void setField(Group _Group, GroupFieldDescriptor _FieldDescriptor, object _FieldValue)
        {
            String sFieldValue;

            if (_FieldDescriptor == null)
                return;
            if (_FieldValue == null || (_FieldValue.ToString() == String.Empty))
            {
                _FieldDescriptor.SetValue(_Group, "");
                return;
            }

            sFieldValue = _FieldValue.ToString();

            // Text is converted to the type the descriptor's Act field type expects. Values that
            // already have that CLR type are passed through unchanged for Currency, Decimal,
            // Number and dates. Outside the date case, conversion exceptions reach the caller.
            switch (_FieldDescriptor.ACTFieldType)
            {
                case FieldDataType.Character:
                case FieldDataType.InitialCaps:
                case FieldDataType.Lowercase:
                case FieldDataType.Uppercase:
                    // Text longer than the field's StringSizeAttribute is cut to fit. For example,
                    // with Size 10, "ABCDEFGHIJKL" is stored as "ABCDEFGHIJ". Without the
                    // attribute, the full text is written.
                    StringSizeAttribute sizeAtt = (StringSizeAttribute)_FieldDescriptor.Attributes[typeof(StringSizeAttribute)];
                    if (sizeAtt != null)
                    {
                        if (sizeAtt.Size < sFieldValue.Length)
                            _FieldDescriptor.SetValue(_Group, sFieldValue.Substring(0, (int)sizeAtt.Size));
                        else
                            _FieldDescriptor.SetValue(_Group, sFieldValue);
                    }
                    else
                        _FieldDescriptor.SetValue(_Group, sFieldValue);
                    break;
                case FieldDataType.Currency:
                case FieldDataType.Decimal:
                    if (typeof(Decimal) == _FieldValue.GetType())
                    {
                        _FieldDescriptor.SetValue(_Group, _FieldValue);
                    }
                    else
                    {
                        // The current culture's group separator and currency symbol are stripped,
                        // along with any trailing '%'. Convert.ToDecimal parses with the current
                        // culture, so its decimal mark is kept.
                        _FieldDescriptor.SetValue(_Group, Convert.ToDecimal(sFieldValue.Replace(System.Globalization.NumberFormatInfo.CurrentInfo.NumberGroupSeparator, "")
                            .Replace(System.Globalization.NumberFormatInfo.CurrentInfo.CurrencySymbol, "")
                            .TrimEnd(new char[] { '%' })));
                    }
                    break;
                case FieldDataType.Number:
                    if (typeof(System.Int32) == _FieldValue.GetType())
                        _FieldDescriptor.SetValue(_Group, _FieldValue);
                    else
                        _FieldDescriptor.SetValue(_Group, Convert.ToInt32(sFieldValue.TrimEnd(new char[] { '%' })));
                    break;
                case FieldDataType.YesNo:
                    // Boolean.Parse accepts only "true" or "false" in any case. Text such as "yes"
                    // or "1" throws FormatException.
                    _FieldDescriptor.SetValue(_Group, Boolean.Parse(sFieldValue));
                    break;
                case FieldDataType.Date:
                case FieldDataType.DateTime:
                case FieldDataType.AnnualEvent:
                    // Exceptions in this case are swallowed, so a date that can't be stored leaves
                    // the field unchanged.
                    try
                    {
                        // A DateTime equal to MinValue is not written as-is. Its text goes through
                        // ac.parseDate like any string, and a MinValue result from parseDate
                        // clears the field with "".
                        if (typeof(DateTime) == _FieldValue.GetType() && (DateTime)_FieldValue != DateTime.MinValue)
                        {
                            _FieldDescriptor.SetValue(_Group, _FieldValue);
                        }
                        else
                        {
                            DateTime parsedDate = ac.parseDate(sFieldValue);
                            if (parsedDate != DateTime.MinValue)
                                _FieldDescriptor.SetValue(_Group, parsedDate);
                            else
                                _FieldDescriptor.SetValue(_Group, "");
                        }
                    }
                    catch { }
                    break;
                case FieldDataType.Phone:
                    // Phone fields are written through the PhoneManager's descriptor for the same
                    // "Table.Column", not the group descriptor. The value is run through
                    // ac.formatPhone using the country name the framework reports for this group.
                    var _FieldDescriptor_phone =
                       (PhoneNumberFieldDescriptor)actfwk.PhoneManager.GetPhoneNumberFieldDescriptor(
                           _FieldDescriptor.TableName + "." + _FieldDescriptor.ColumnName);
                    var countryname = this.actfwk.PhoneManager.CountryNameFromEntity(_Group);
                    _FieldDescriptor_phone.SetValue(_Group, ac.formatPhone(sFieldValue, countryname, false));
                    break;
                default:
                    _FieldDescriptor.SetValue(_Group, sFieldValue);
                    break;

            }
            return;


        }

        /// <summary>
        /// Produces _Prefix followed by a number padded to _ValueLength. The number is one more
        /// than the highest numeric suffix found among groups whose field starts with the prefix,
        /// or among groups with any data in the field when the prefix is empty. Throws if the field
        /// descriptor is null.
        /// </summary>
        public string nextSequentialNumber(GroupFieldDescriptor _GroupField, string _Prefix, char _PadChar,
 int _ValueLength, int _InitialNumber)
        {
            string value;
            SortCriteria[] sortCriteria;
            GroupList groups;
            int num;

            // Default result when no group qualifies. For example, initial 5, length 4 and pad '0'
            // give "0005". The initial number itself is returned here, not initial + 1. PadLeft
            // never shortens, so 12345 with length 4 stays "12345".
            value = _InitialNumber.ToString().PadLeft(_ValueLength, _PadChar);

            if (_GroupField == null)
                throw new Exception(string.Format(
                    "ClassAct_Group.nextSequentialNumber: _TaskField_Company is [{0}], unable to proceed",
                    _GroupField));
            sortCriteria = new SortCriteria[]
            {
                new SortCriteria(_GroupField, System.ComponentModel.ListSortDirection.Descending)
            };
            if (_Prefix == string.Empty)
            {
                // An empty prefix means any group with a value in the field counts, so every such
                // value's suffix is the whole value.
                groups = actfwk.Lookups.LookupGroupsReplace(ValueEnum.ContainsData, OperatorEnum.ContainsData, _GroupField).GetGroups(sortCriteria);
            }
            else
            {
                groups = actfwk.Lookups.LookupGroupsReplace(_Prefix, OperatorEnum.StartsWith, _GroupField)
                    .GetGroups(sortCriteria);
            }

            if (groups.Count > 0)
            {
                num = _InitialNumber;
                int highest = _InitialNumber;
                // Every group whose remainder parses as an int is checked, and the highest at or
                // above _InitialNumber is used. Example: prefix
                // "INV", values sorted descending "INV0042", "INV0041"; "0042" parses to 42, so
                // with pad '0', length 4 and initial 1 the result is "INV0043".
                foreach (Group group in groups)
                {
                    string s = ac.Groups.getField_String(group, _GroupField);
                    // Strips the prefix by length only. The StartsWith lookup above is what
                    // ensures each value actually begins with it.
                    if (_Prefix != String.Empty) s = s.Substring(_Prefix.Length);
                    if (int.TryParse(s, out num))
                    {
                        // Values below _InitialNumber never replace the default. If the highest
                        // value found equals _InitialNumber, for example initial 1 and "INV0001",
                        // the result becomes "INV0002".
                        if (num >= highest)
                        {
                            highest = num;
                            int nextnum = num + 1;
                            value = nextnum.ToString().PadLeft(_ValueLength, _PadChar);
                        }
                    }
                }
            }

            // The prefix is added last, so padding applies to the number only. "INV" + "0043"
            // gives "INV0043".
            value = _Prefix + value;

            return value;
        }


        /// <summary>
        /// Returns the highest integer value of the field across all groups plus one, padded on the
        /// left. The field name must resolve, or getFieldDescriptor throws before any group is
        /// read.
        /// </summary>
        public string nextID(string _FieldName, int _Default, int _PaddingCount, char _PaddingCharacter)
        {
            GroupList groups;
            int intMax;
            bool isint;
            bool found = false;
            string result;

            // _Default only matters when nothing parses. Once any value parses, it replaces
            // _Default even if it is smaller. With default 1000 and values "12" and "9", the
            // result is "13" (padded to _PaddingCount), not "1001".
            intMax = _Default;
            // Groups are sorted descending on the field. A text field sorts "9" above "10", so
            // every value is checked and the highest that parses is kept.
            groups = actfwk.Groups.GetGroups(new SortCriteria[] { new SortCriteria(ac.Groups.getFieldDescriptor(_FieldName),
            System.ComponentModel.ListSortDirection.Descending) });
            if (groups != null && groups.Count > 0)
            {
                foreach (Group group in groups)
                {
                    try
                    {
                        // Resolves the field by name again for each group. A failure for one group
                        // is caught so the scan goes on with the next.
                        string sField = ac.Groups.getField_String(group, _FieldName);
                        // A failed TryParse leaves intMax unchanged, so if no group parses, the
                        // result is _Default + 1.
                        int parsed;
                        if ((isint = int.TryParse(sField, out parsed)) && (!found || parsed > intMax))
                        {
                            intMax = parsed;
                            found = true;
                        }
                    }
                    catch { /* EMPTY */ }
                }
            }
            int n = intMax + 1;
            result = n.ToString().PadLeft(_PaddingCount, _PaddingCharacter);

            return result;
        }

        /// <summary>
        /// Finds groups whose "Edit Date" is greater than _EditDate. The date is sent to the lookup
        /// as text in the current culture's default format.
        /// </summary>
        public GroupList getGroupsEditedAfter(DateTime _EditDate)
        {
            GroupFieldDescriptor _FieldDescriptor;
            bool havingdescriptor;
            Criteria[] criteria;
            GroupList results;

            if (havingdescriptor = (((_FieldDescriptor = getFieldDescriptor("Edit Date")) != null)))
            {
                criteria = new Criteria[]
                {
                  new Criteria(LogicalOperator.And, 0, 0, actfwk.Lookups.GetCriteriaColumn(_FieldDescriptor),
                   OperatorEnum.GreaterThan, _EditDate.ToString())
                };
                // GetGroups(null) applies no sort criteria, so callers should not rely on the
                // order of the list.
                results = actfwk.Lookups.LookupGroupsReplace(criteria).GetGroups(null);
            }
            else
            {
                results = null;
            }

            return results;
        }

        /// <summary>
        /// Looks up groups whose Name equals _GroupName and returns the first one in the list the
        /// lookup gives back, or null when none match. No sort is applied, so with duplicate names
        /// which group is returned is not fixed here. A failure to resolve "Name" throws from
        /// getFieldDescriptor.
        /// </summary>
        public Group getGroup(string _GroupName)
        {
            GroupFieldDescriptor fieldDescriptor;
            GroupList groups;
            Group thegroup;

            if ((fieldDescriptor = getFieldDescriptor("Name")) != null)
            {
                groups = (GroupList)this.actfwk.Lookups.LookupGroupsReplace(_GroupName, OperatorEnum.Equal,
                    fieldDescriptor).GetGroups(null);
                if (groups != null && groups.Count > 0)
                {
                    thegroup = groups[0];
                }
                else
                {
                    thegroup = null;
                }
            }
            else
            {
                thegroup = null;
            }

            return thegroup;
        }

        /// <summary>
        /// Same pattern as the name lookup, for any field. An unknown field name throws from
        /// getFieldDescriptor rather than returning null.
        /// </summary>
        public Group getGroup(string _FieldName, string _FieldValue)
        {
            GroupFieldDescriptor fieldDescriptor;
            GroupList groups;
            Group thegroup;

            if ((fieldDescriptor = getFieldDescriptor(_FieldName)) != null)
            {
                groups = this.actfwk.Lookups.LookupGroupsReplace(_FieldValue, OperatorEnum.Equal, fieldDescriptor).GetGroups(null);
                if (groups != null && groups.Count > 0)
                {
                    thegroup = groups[0];
                }
                else
                {
                    thegroup = null;
                }
            }
            else
            {
                thegroup = null;
            }

            return thegroup;
        }

        /// <summary>
        /// Returns the first group whose Name starts with _GroupName, in unsorted lookup order, or
        /// null. With groups "Sales East" and "Sales West", "Sales" may return either one.
        /// </summary>
        public Group getGroup_NameStartsWith(string _GroupName)
        {
            GroupFieldDescriptor fieldDescriptor;
            GroupList groups;
            Group thegroup;

            if (((fieldDescriptor = getFieldDescriptor("Name")) != null) &&
                (groups = (GroupList)this.actfwk.Lookups.LookupGroupsReplace(_GroupName, OperatorEnum.StartsWith, fieldDescriptor).GetGroups(null)) != null &&
                groups.Count > 0
            )
            {
                thegroup = (Group)groups[0];
            }
            else
            {
                thegroup = null;
            }

            return thegroup;

        }

        /// <summary>
        /// Find-or-create by exact name. A new group is saved immediately through Update. An
        /// existing group is returned unchanged.
        /// </summary>
        public Group getGroup(string _GroupName, bool create)
        {
            Group result;
            result = getGroup(_GroupName);
            if (result == null && create)
            {
                result = actfwk.Groups.CreateGroup();
                result.Name = _GroupName;
                result.Update();
            }

            return result;
        }

        /// <summary>
        /// Like the two-argument form, but a newly created group is attached to _ParentGroup before
        /// the single Update. An existing group's parent is never changed.
        /// </summary>
        public Group getGroup(string _GroupName, bool create, Group _ParentGroup)
        {
            Group result;
            result = getGroup(_GroupName);

            if (result == null && create)
            {
                result = actfwk.Groups.CreateGroup();
                result.Name = _GroupName;

                if (_ParentGroup != null)
                {
                    result.SetParent(_ParentGroup);
                }

                result.Update();
            }

            return result;
        }
        /// <summary>
        /// The new group's field is set through setField(string), which swallows conversion
        /// failures. If _FieldValue can't be stored, the group is still saved without it, and a
        /// later lookup by that value won't find it.
        /// </summary>
        public Group getGroup(string _Fieldname, string _FieldValue, bool create, Group _ParentGroup)
        {
            Group theGroup = getGroup(_Fieldname, _FieldValue);

            if (theGroup == null && create)
            {
                theGroup = (Group)actfwk.Groups.CreateGroup();
                setField(theGroup, _Fieldname, _FieldValue);
                if (_ParentGroup != null)
                    theGroup.SetParent(_ParentGroup);
                theGroup.Update();
            }
            return theGroup;
        }

        /// <summary>
        /// Asks the framework's GetGroupsByStaticContact for the contact's groups, sorted by Name
        /// ascending through SortGroupsByName.
        /// </summary>
        public GroupList getContactsGroups(Contact c)
        {
            return (GroupList)actfwk.Groups.GetGroupsByStaticContact(c, this.SortGroupsByName);
        }

        /// <summary>
        /// Always creates and saves a new group, even if one with this name exists. Use
        /// getGroup(name, true) to avoid duplicates.
        /// </summary>
        public Group new_Group(string _GroupName)
        {
            Group result = actfwk.Groups.CreateGroup();
            result.Name = _GroupName;
            result.Update();

            return result;
        }

        /// <summary>
        /// A new array is built and "Name" resolved on each read, so an unresolvable name throws
        /// when the property is read.
        /// </summary>
        public SortCriteria[] SortGroupsByName
        {
            get { return new SortCriteria[]{ new SortCriteria(getFieldDescriptor("Name"), System.ComponentModel.ListSortDirection.Ascending) }; }
        }

        /// <summary>
        /// Ascending by "Create Date", oldest first. Gives the same criteria as SortByCreateDate.
        /// </summary>
        public SortCriteria[] SortGroupsByCreateDate
        {
            get
            {
                return new SortCriteria[]{ new SortCriteria(getFieldDescriptor("Create Date"),
                    System.ComponentModel.ListSortDirection.Ascending) };
            }
        }

        public SortCriteria[] SortByCreateDate
        {
            get
            {
                return new SortCriteria[]{ new SortCriteria(getFieldDescriptor("Create Date"),
            System.ComponentModel.ListSortDirection.Ascending) };
            }
        }

        /// <summary>
        /// Ascending on any resolvable field. An unknown name throws from getFieldDescriptor.
        /// </summary>
        public SortCriteria[] SortGroupsByField(string _FieldName)
        {
            return new SortCriteria[]{
                new SortCriteria(getFieldDescriptor(_FieldName), System.ComponentModel.ListSortDirection.Ascending) };
        }

        /// <summary>
        /// Finds an accessor by comparing "AccessorType:Name" with "User:" plus the user's display
        /// name. The match is exact and case-sensitive, and the first match in the framework's list
        /// wins. Accessor.Empty is returned when nothing matches. A null _User throws on
        /// DisplayName.
        /// </summary>
        public Accessor getAccessorForUser(User _User)
        {
            Accessor[] accessors;
            string match;
            int outvalue = 0;
            Accessor result;
            accessors = actfwk.Groups.GetAccessors();
            match = "User:" + _User.DisplayName;
            while (outvalue < accessors.Length)
            {
                string s = accessors[outvalue].AccessorType.ToString() + ":" + accessors[outvalue].Name;
                if (s == match)
                {
                    return accessors[outvalue];
                }

                outvalue++;
            }

            result = Accessor.Empty;
            return result;
        }

        /// <summary>
        /// Same scan with "Team:" and the given name, so the team "Sales" matches the text
        /// "Team:Sales". A null or empty name returns Accessor.Empty without querying the
        /// framework.
        /// </summary>
        public Accessor getAccessorForTeam(string _TeamName)
        {
            Accessor[] accessors;
            string match;
            int outvalue = 0;
            Accessor result;

            if (!String.IsNullOrEmpty(_TeamName))
            {
                accessors = actfwk.Groups.GetAccessors();
                match = "Team:" + _TeamName;
                while (outvalue < accessors.Length)
                {
                    string s = accessors[outvalue].AccessorType.ToString() + ":" + accessors[outvalue].Name;
                    if (s == match)
                    {
                        return accessors[outvalue];
                    }

                    outvalue++;
                }
            }

            result = Accessor.Empty;
            return result;
        }

        /// <summary>
        /// Uses the team's Name for the same "Team:" comparison. A null team returns Accessor.Empty
        /// without querying.
        /// </summary>
        public Accessor getAccessorForTeam(Team _Team)
        {
            Accessor[] accessors;
            string match;
            int outvalue = 0;
            Accessor result1;
            if (_Team != null)
            {
                accessors = (Accessor[])actfwk.Groups.GetAccessors();
                match = "Team:" + _Team.Name;
                while (outvalue < accessors.Length)
                {
                    string s =
                    accessors[outvalue].AccessorType.ToString() + ":" + accessors[outvalue].Name;
                    bool isequal;
                    if (isequal = (s == match))
                    {
                        return accessors[outvalue];
                    }

                    outvalue++;
                }
            }

            result1 = Accessor.Empty;
            return result1;
        }
    }

    

    
}
