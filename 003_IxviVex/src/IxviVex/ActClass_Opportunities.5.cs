/*
 * Writes incoming values into Act framework opportunity fields, resolves opportunity accessors for
 * users and teams, and finds opportunities edited after a given time. The name-based setField
 * deals with two field names itself (a user as record manager, and the opportunity status). It
 * sends every other name through a descriptor lookup to the descriptor-based overload, which
 * converts the value by the field's Act data type before writing it. The accessor methods do a
 * linear search of the opportunity manager's accessors, comparing composite type-and-name strings.
 * All methods reach users, phones, lookups and date parsing through the class's shared framework
 * and context members.
 */
using System;
using System.Data;
using System.Globalization;

using Act.Framework.ComponentModel;
using Act.Framework.Database;
using Act.Framework.MutableEntities;
using Act.Framework.Lookups;
using Act.Framework.Opportunities;
using Act.Framework.Phones;
using Act.Framework.Teams;
using Act.Framework.Users;

using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

namespace IxviVex
{
    public partial class ActClass_Opportunities
    {
        #region Methods

        /// <summary>
        /// Sets a field's value in an opportunity.
        /// </summary>
        /// <param name="_Opportunity">A reference to the opportunity.</param>
        /// <param name="_FieldName">The name of the field in the global lookup.</param>
        /// <param name="_FieldValue">The value to be set in the field.</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void setField(Opportunity _Opportunity, string _FieldName, object _FieldValue)
        {
            User _User = default(User);
            bool _IsGlobalOpportunityStatus;

            try
            {
                // The null-coalescing makes a null field name compare as an empty string rather
                // than failing the comparison.
                bool _IsConvertToOldActField = (_FieldName ?? "") == StringTable.StringTable.GetString(25268);

                // For the record manager field, assign the matching user.
                if (_IsConvertToOldActField)
                {
                    // Only a non-null value with non-empty text takes this branch; an empty value
                    // here falls through to the status check and then the generic descriptor path.
                    if (_FieldValue is null == false && string.IsNullOrEmpty(_FieldValue.ToString()) == false)
                    {
                        // This overload matches the user by email address, unlike the descriptor
                        // overload, which matches by display name.
                        _User = context.Users.SearchForUser_ByEmailAddress(_FieldValue.ToString());

                        if (_User is null == false)
                        {
                            ((MutableEntity)_Opportunity).SetRecordManager(_User);
                        }

                        // The method returns whether or not a user was found, so an unknown
                        // address leaves the record manager unchanged and writes nothing else.
                        return;
                    }
                }

                // Here a null name just compares unequal, because string equality in C# tolerates
                // null on either side.
                _IsGlobalOpportunityStatus = _FieldName == StringTable.StringTable.GetString(25300);

                // Global opportunity status
                if (_IsGlobalOpportunityStatus == true && _FieldValue is null == false && string.IsNullOrEmpty(_FieldValue.ToString()) == false)
                {
                    string ss1;
                    // Lower-casing makes the match case-insensitive on the input side, so only
                    // table entries that are themselves lower-case can ever match.
                    ss1 = _FieldValue.ToString().ToLower();


                    // Case guards run in order and the first match wins; three table strings map
                    // to ClosedWon, three to ClosedLost and one to Inactive.
                    switch (ss1)
                    {
                        case var @case when @case == StringTable.StringTable.GetString(25316):
                        case var case1 when case1 == StringTable.StringTable.GetString(25340):
                        case var case2 when case2 == StringTable.StringTable.GetString(25364):
                            {
                                _Opportunity.Status = OpportunityStatus.ClosedWon;
                                break;
                            }

                        case var case3 when case3 == StringTable.StringTable.GetString(25374):
                        case var case4 when case4 == StringTable.StringTable.GetString(25400):
                        case var case5 when case5 == StringTable.StringTable.GetString(25426):
                            {
                                _Opportunity.Status = OpportunityStatus.ClosedLost;
                                break;
                            }

                        case var case6 when case6 == StringTable.StringTable.GetString(25438):
                            {
                                _Opportunity.Status = OpportunityStatus.Inactive;
                                break;
                            }

                        default:
                            {
                                // Any unrecognised status text, including misspellings, sets the
                                // opportunity to Open rather than raising an error.
                                _Opportunity.Status = OpportunityStatus.Open;
                                break;
                            }
                    }

                    // Returning here keeps status values out of the generic descriptor path below.
                    return;
                }

                else
                {
                    // A null descriptor means the name did not resolve, and the method then
                    // returns without writing anything or raising an error.
                    var _FieldDescriptor = getFieldDescriptor(_FieldName, true);

                    if (_FieldDescriptor is null == false)
                    {
                        // A null value is passed on as an empty string; the overload treats null
                        // and empty alike and clears the field in both cases.
                        if (_FieldValue is null == false)
                        {
                            setField(_Opportunity, _FieldDescriptor, _FieldValue);
                        }

                        else
                        {
                            setField(_Opportunity, _FieldDescriptor, "");
                        }
                    }
                }
            }

            catch (Exception ex) when (ex is null == false)
            {
                // Any failure is rethrown as a plain Exception whose message is the field name, a
                // table separator and the original message; the original exception is not attached
                // as an inner exception.
                throw new Exception(string.Concat(_FieldName, StringTable.StringTable.GetString(25458), ex.Message));
            }
        }

        /// <summary>
        /// Sets a field's value in an opportunity. Faster.
        /// </summary>
        /// <param name="_Opportunity">A reference to the opportunity.</param>
        /// <param name="_FieldDescriptor">A reference to the field's descriptor in the current opportunity's global lookup.</param>
        /// <param name="_FieldValue">The value to be set in the field.</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void setField(Opportunity _Opportunity, MutableEntityFieldDescriptor _FieldDescriptor, object _FieldValue)
        {
            string _FieldDescriptorDisplayName;
            bool _FieldDescriptor_Is_Null;
            string _FieldValue_As_String;
            DBFieldDescriptor _DBFieldDescriptor;
            PhoneNumberFieldDescriptor _PhoneNumberFieldDescriptor;
            string _OpportunityCountry;
            StringSizeAttribute _StringSizeAttibute;
            bool _ConvertedFieldValue_As_Bool;
            User _User;
            bool _IsDoubleDataType;
            IFormatProvider _DateCulture;
            DateTime _ConvertedFieldValue_As_Date;

            // A null descriptor is a silent no-op, which lets callers pass an unresolved lookup
            // result straight in.
            _FieldDescriptor_Is_Null = _FieldDescriptor is null;

            if (_FieldDescriptor_Is_Null == true)
            {
                return;
            }

            // Both null and a value whose text is empty clear the field by writing an empty
            // string, whatever its data type.
            if (_FieldValue is null == true || _FieldValue.ToString() == string.Empty)
            {
                _FieldDescriptor.SetValue(_Opportunity, "");
                return;
            }

            // The text form is computed once and reused by the type branches below, while the
            // original object is kept for checks on its runtime type.
            _FieldValue_As_String = _FieldValue.ToString();
            _FieldDescriptorDisplayName = _FieldDescriptor.DisplayName;

            // Record manager
            if (_FieldDescriptorDisplayName == StringTable.StringTable.GetString(25466))
            {
                // The record manager is matched here by display name; if no user matches, nothing
                // is written.
                _User = context.Users.getUser_FromDisplayName(_FieldValue_As_String);

                if (_User is null == false)
                {
                    ((MutableEntity)_Opportunity).SetRecordManager(_User);
                }

                return;
            }

            // Opportunity status
            if (_FieldDescriptorDisplayName == StringTable.StringTable.GetString(25498))
            {
                // The same status mapping as in the name-based overload, but checked against the
                // descriptor's display name; for example, text matching none of the seven entries
                // becomes Open.
                switch (_FieldValue_As_String.ToLower())
                {
                    case var case0 when case0 == StringTable.StringTable.GetString(25514):
                    case var case1 when case1 == StringTable.StringTable.GetString(25538):
                    case var case2 when case2 == StringTable.StringTable.GetString(25562):
                        {
                            _Opportunity.Status = OpportunityStatus.ClosedWon;
                            break;
                        }

                    case var case3 when case3 == StringTable.StringTable.GetString(25572):
                    case var case4 when case4 == StringTable.StringTable.GetString(25598):
                    case var case5 when case5 == StringTable.StringTable.GetString(25624):
                        {
                            _Opportunity.Status = OpportunityStatus.ClosedLost;
                            break;
                        }

                    case var case6 when case6 == StringTable.StringTable.GetString(25636):
                        {
                            _Opportunity.Status = OpportunityStatus.Inactive;
                            break;
                        }

                    default:
                        {
                            _Opportunity.Status = OpportunityStatus.Open;
                            break;
                        }
                }

                return;
            }

            // The special cases above are settled before this cast, and the cast exposes
            // ACTFieldType and the table and column names used below.
            _DBFieldDescriptor = (DBFieldDescriptor)_FieldDescriptor;

            switch (_DBFieldDescriptor.ACTFieldType)
            {
                case FieldDataType.YesNo:
                    {
                        // bool.TryParse accepts "true" or "false" in any letter case, so "TRUE"
                        // becomes true; any other text is lower-cased and compared with one table
                        // string, and every non-match writes false.
                        if (bool.TryParse(_FieldValue_As_String, out _ConvertedFieldValue_As_Bool))
                        {
                            _FieldDescriptor.SetValue(_Opportunity, _ConvertedFieldValue_As_Bool);
                        }

                        else if (_FieldValue_As_String.ToLower() == StringTable.StringTable.GetString(25708))
                        {
                            _FieldDescriptor.SetValue(_Opportunity, true);
                        }

                        else
                        {
                            _FieldDescriptor.SetValue(_Opportunity, false);
                        }

                        break;
                    }

                case FieldDataType.Character:
                case FieldDataType.InitialCaps:
                case FieldDataType.Lowercase:
                case FieldDataType.Uppercase:
                    {
                        // Character-style fields are clipped to the column size from the
                        // descriptor's StringSizeAttribute.
                        _StringSizeAttibute = (StringSizeAttribute)_FieldDescriptor.Attributes[typeof(StringSizeAttribute)];

                        // For example, with Size 10 and a 15-character value, Substring(0, 10)
                        // keeps the first 10 characters; values up to 10 characters are written
                        // unchanged.
                        if (_StringSizeAttibute.Size < _FieldValue_As_String.Length)
                        {
                            _FieldDescriptor.SetValue(_Opportunity, _FieldValue_As_String.Substring(0, (int)_StringSizeAttibute.Size));
                        }

                        else
                        {
                            _FieldDescriptor.SetValue(_Opportunity, _FieldValue_As_String);
                        }

                        break;
                    }

                case FieldDataType.Number:
                    {
                        // One table string is treated as an empty marker and clears the number
                        // field.
                        if (_FieldValue_As_String == StringTable.StringTable.GetString(25676))
                        {
                            _FieldDescriptor.SetValue(_Opportunity, "");
                            break;
                        }

                        // Only a boxed int takes this branch; longs, doubles and strings go
                        // through the text conversion below.
                        if (typeof(int) == _FieldValue.GetType())
                        {
                            // int.MinValue and int.MaxValue are treated as markers for no value
                            // and clear the field instead of storing an extreme number.
                            if ((int)_FieldValue == int.MinValue || (int)_FieldValue == int.MaxValue)
                            {
                                _FieldDescriptor.SetValue(_Opportunity, "");
                            }

                            else
                            {
                                _FieldDescriptor.SetValue(_Opportunity, _FieldValue);
                            }
                        }

                        else
                        {
                            // A trailing percent sign is trimmed first, so "42%" stores 42; text
                            // that Conversions.ToInteger cannot convert throws, which the
                            // name-based overload then wraps with the field name.
                            _FieldDescriptor.SetValue(_Opportunity, Conversions.ToInteger(_FieldValue_As_String.TrimEnd('%')));
                        }

                        break;
                    }

                case FieldDataType.Currency:
                case FieldDataType.Decimal:
                    {
                        // As with numbers, one table string clears the currency or decimal field.
                        if (_FieldValue_As_String == StringTable.StringTable.GetString(25686))
                        {
                            _FieldDescriptor.SetValue(_Opportunity, "");
                            break;
                        }

                        // A boxed decimal is stored as is, with no loss from string
                        // round-tripping.
                        if (typeof(decimal) == _FieldValue.GetType())
                        {
                            _FieldDescriptor.SetValue(_Opportunity, _FieldValue);
                            break;
                        }

                        // A double is converted numerically, not through its text form, so
                        // formatting characters never come into play.
                        _IsDoubleDataType = typeof(double) == _FieldValue.GetType();

                        if (_IsDoubleDataType == true)
                        {
                            _FieldDescriptor.SetValue(_Opportunity, Convert.ToDecimal(_FieldValue));
                        }

                        else
                        {
                            // Remove formatting characters and trailing percentages.
                            _FieldValue_As_String = _FieldValue_As_String.Replace(StringTable.StringTable.GetString(25696), "").Replace(StringTable.StringTable.GetString(25702), "").TrimEnd('%');
                            // Convert.ToDecimal parses with the current culture, so the decimal
                            // separator left after the removals must match that culture.
                            _FieldDescriptor.SetValue(_Opportunity, Convert.ToDecimal(_FieldValue_As_String));
                        }

                        break;
                    }

                case FieldDataType.Date:
                case FieldDataType.DateTime:
                case FieldDataType.Time:
                    {
                        _DateCulture = new CultureInfo(StringTable.StringTable.GetString(25656), true);

                        try
                        {
                            // A DateTime equal to DateTime.MinValue skips this branch; since it is
                            // neither double nor decimal, it ends up in the text-parsing path.
                            if (typeof(DateTime) == _FieldValue.GetType() && (DateTime)_FieldValue != DateTime.MinValue)
                            {
                                _FieldDescriptor.SetValue(_Opportunity, _FieldValue);
                            }

                            else if (_FieldValue is double)
                            {
                                // Doubles are read as OLE Automation dates, where the fractional
                                // part is the time of day; for example, a fraction of 0.5 adds
                                // twelve hours.
                                _FieldDescriptor.SetValue(_Opportunity, DateTime.FromOADate((double)_FieldValue));
                            }

                            else if (_FieldValue is decimal)
                            {
                                _FieldDescriptor.SetValue(_Opportunity, DateTime.FromOADate(Convert.ToDouble((decimal)_FieldValue)));
                            }

                            else
                            {
                                // Text is parsed by the context's parseDate, which signals failure
                                // by returning DateTime.MinValue.
                                _ConvertedFieldValue_As_Date = context.parseDate(_FieldValue_As_String);

                                // An unparseable date clears the field rather than keeping its old
                                // value.
                                if (_ConvertedFieldValue_As_Date != DateTime.MinValue)
                                {
                                    _FieldDescriptor.SetValue(_Opportunity, _ConvertedFieldValue_As_Date);
                                }

                                else
                                {
                                    _FieldDescriptor.SetValue(_Opportunity, "");
                                }
                            }
                        }

                        catch
                        {
                        }

                        // Any exception from the date conversions or writes is swallowed by the
                        // empty catch, so date fields never make setField throw.
                        break;
                    }

                case FieldDataType.Phone:
                    {
                        // The phone descriptor is looked up by a key built from the table name, a
                        // table separator and the column name of the database field.
                        _PhoneNumberFieldDescriptor = framework.PhoneManager.GetPhoneNumberFieldDescriptor(_DBFieldDescriptor.TableName + StringTable.StringTable.GetString(25670) + _DBFieldDescriptor.ColumnName);
                        // The opportunity's country is passed to normalisation so numbers are
                        // formatted for that country.
                        _OpportunityCountry = framework.PhoneManager.CountryNameFromEntity(_Opportunity);

                        // The phone-specific descriptor is written instead of the generic one,
                        // with the normalised number text.
                        _PhoneNumberFieldDescriptor.SetValue(_Opportunity, context.Phones_NormalizeNumber(_FieldValue_As_String, _OpportunityCountry, false));

                        break;
                    }

                default:
                    {
                        // Any other field type receives the value's text form unchanged.
                        _FieldDescriptor.SetValue(_Opportunity, _FieldValue_As_String);
                        break;
                    }
            }
        }

        /// <summary>
        /// Gets the corrent opportunity accessor (owner/assignee) from a user.
        /// </summary>
        /// <param name="_User">The user to search for.</param>
        /// <returns>An accessor which is the target user.</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Accessor getAccessorForUser(User _User)
        {
            int i = default(int);
            Accessor[] _Accessors = default(Accessor[]);
            string _Value;

            {
                // The accessor list is fetched on every call, so repeated lookups each go back to
                // the opportunity manager.
                _Accessors = ((OpportunityManager)framework.Opportunities).GetAccessors();
                // _User must not be null, because its DisplayName is read to build the target
                // string.
                _Value = StringTable.StringTable.GetString(25714) + _User.DisplayName;

                for (i = 0; i < _Accessors.Length; i++)
                {
                    // Each accessor is turned into its type name, a table separator and its name,
                    // and compared exactly, case included, with the target; the first match is
                    // returned.
                    if (_Accessors[i].AccessorType.ToString() + StringTable.StringTable.GetString(25728) + _Accessors[i].Name == _Value)
                    {
                        return _Accessors[i];
                    }
                }

                // Accessor.Empty signals that no accessor matched.
                return Accessor.Empty;
            }
        }

        /// <summary>
        /// Gets the corrent opportunity accessor (owner/assignee) from a team.
        /// </summary>
        /// <param name="_TeamName">The name of the team to search for.</param>
        /// <returns>An accessor which is the target team.</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Accessor getAccessorForTeam(string _TeamName)
        {
            bool _TeamNameIsNotEmpty;
            Accessor[] _Accessors = default(Accessor[]);
            string _Value;
            int i;
            string _AccessorToCompare;

            {
                // A null or empty team name returns Accessor.Empty at once, without fetching
                // accessors.
                _TeamNameIsNotEmpty = !string.IsNullOrEmpty(_TeamName);

                if (_TeamNameIsNotEmpty == true)
                {
                    _Accessors = ((OpportunityManager)framework.Opportunities).GetAccessors();
                }

                else
                {
                    return Accessor.Empty;
                }

                // The target string has the same prefix-plus-name shape as the comparison string
                // built in the loop.
                _Value = StringTable.StringTable.GetString(25734) + _TeamName;
                i = 0;

                while (i < _Accessors.Length)
                {
                    // Comparison is exact and ordinal, so a team whose name differs only in letter
                    // case will not match.
                    _AccessorToCompare = _Accessors[i].AccessorType.ToString() + StringTable.StringTable.GetString(25748) + _Accessors[i].Name;

                    if (_AccessorToCompare == _Value)
                    {
                        return _Accessors[i];
                    }

                    i += 1;
                }

                return Accessor.Empty;
            }
        }

        /// <summary>
        /// Gets the corrent opportunity accessor (owner/assignee) from a team.
        /// </summary>
        /// <param name="_Team">The team to search for.</param>
        /// <returns>An accessor which is the target team.</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Accessor getAccessorForTeam(Team _Team)
        {
            bool _TeamNameIsNotEmpty;
            Accessor[] _Accessors = default(Accessor[]);
            string _Value;
            int i;
            string _AccessorToCompare;

            {
                // A null team returns Accessor.Empty before _Team.Name is read below.
                _TeamNameIsNotEmpty = _Team is null == false;

                if (_TeamNameIsNotEmpty == true)
                    _Accessors = ((OpportunityManager)framework.Opportunities).GetAccessors();
                else
                    return Accessor.Empty;

                // Only the team's name is used, so this overload gives the same result as the
                // string overload called with _Team.Name.
                _Value = StringTable.StringTable.GetString(25754) + _Team.Name;
                i = 0;

                while (i < _Accessors.Length)
                {
                    _AccessorToCompare = _Accessors[i].AccessorType.ToString() + StringTable.StringTable.GetString(25768) + _Accessors[i].Name;

                    if (_AccessorToCompare == _Value)
                    {
                        return _Accessors[i];
                    }

                    i += 1;
                }

                return Accessor.Empty;
            }
        }

        /// <summary>
        /// Gets all opportunities edited after the given date.
        /// </summary>
        /// <param name="_EditDate">The edit date to query the opportunity by.</param>
        /// <returns>The matching opportunities, or null when the edit date field is not found.</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public OpportunityList getOpportunitiesEditedAfter(DateTime _EditDate)
        {
            OpportunityList _WebService_Lookup_Opps = default(OpportunityList);
            MutableEntityFieldDescriptor _EditDateFieldDescriptor;

            {
                // The edit-date descriptor is resolved by a table-string name; if it cannot be
                // found, the method returns null rather than an empty list.
                _EditDateFieldDescriptor = getFieldDescriptor(StringTable.StringTable.GetString(25774), true);

                if (_EditDateFieldDescriptor is null == false)
                {
                    // A single criterion with LogicalOperator.End asks for rows whose edit date is
                    // strictly greater than _EditDate; the date goes in as text formatted with the
                    // current culture.
                    Criteria[] _Criteria = new Criteria[] { new Criteria(LogicalOperator.End,
                                                                         0,
                                                                         0,
                                                                         framework.Lookups.GetCriteriaColumn(_EditDateFieldDescriptor),
                                                                         OperatorEnum.GreaterThan,
                                                                         _EditDate.ToString()) };

                    // LookupOpportunitiesReplace runs the criteria as a new lookup, and
                    // GetOpportunities(null) materialises the resulting list.
                    _WebService_Lookup_Opps = framework.Lookups.LookupOpportunitiesReplace(_Criteria).GetOpportunities(null);
                }
                else
                {
                    // Null here tells callers that the edit-date field was missing, as opposed to
                    // a lookup that simply matched nothing.
                    _WebService_Lookup_Opps = null;
                }
            }

            return _WebService_Lookup_Opps;
        }

        #endregion Methods
    }
}
