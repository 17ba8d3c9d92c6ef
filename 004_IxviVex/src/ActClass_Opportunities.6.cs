/*
 * Copies a value onto an ACT opportunity field, converting it by field kind, and finds the
 * opportunity accessors and lookups that go with it. setField turns the incoming object into text,
 * handles the Owner and Account display names on their own, and otherwise converts the text to
 * suit the descriptor's ACTFieldType before writing it. The accessor lookups all scan
 * actfwk.Opportunities.GetAccessors() for a "Type:Name" string and fall back to Accessor.Empty.
 * The two search methods resolve a field descriptor with getFieldDescriptor and build a
 * one-criterion lookup on it, giving null when the field is not found.
 */
using System;
using System.Globalization;
using System.Runtime.CompilerServices;
using Act.Framework;
using Act.Framework.Lookups;
using Act.Framework.MutableEntities;
using Act.Framework.Opportunities;
using Act.Framework.Database;
using Act.Framework.Phones;
using Act.Framework.Teams;
using Act.Framework.Users;
using Act.Shared;
using System.ComponentModel;

namespace IxviVex
{
    public partial class ActClass_Opportunities
    {
        /// <summary>
        /// Set the value of a field in a opportunity to given value
        /// </summary>
        /// <param name="_Opportunity">Opportuity to look at</param>
        /// <param name="_FieldDescriptor">Field Descriptor</param>
        /// <param name="_FieldValue">Field value to give</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void setField(Opportunity _Opportunity,
           MutableEntityFieldDescriptor _FieldDescriptor, object _FieldValue)
        {
            string str;
            User user;
            string str2;

            // A null descriptor means there is nothing to write, so the opportunity is left
            // untouched.
            if (_FieldDescriptor == null)
                return;

            // A null value or one whose text is empty clears the field to "" before any type
            // handling, so even number and date fields receive an empty string here.
            if (_FieldValue == null || _FieldValue.ToString() == String.Empty)
            {
                _FieldDescriptor.SetValue(_Opportunity, "");
                return;
            }

            // Every later branch works from this text form; only some branches also check the
            // original object's runtime type.
            str = _FieldValue.ToString();

            // Owner is matched by display name rather than by field type. The name is resolved to
            // a user and the opportunity's accessor is assigned to that user. An unknown name
            // changes nothing, and the descriptor itself is never written.
            if (_FieldDescriptor.DisplayName == "Owner")
            {
                user = ac.Users.getUser_FromDisplayName(str);

                if (user != null)
                    OpportunityData.AssignAccessorToUser(_Opportunity, user);

                return;
            }

            // A field shown as Account does not write its own value. The normalised text from
            // ChgSMSLstStr selects the opportunity Status instead.
            if ((_FieldDescriptor.DisplayName == "Account"))
            {
                str2 = OpportunityData.ChgSMSLstStr(str);

                // Several spellings share each closed status, and any text not listed becomes
                // Open. For example "Pending" gives Open, while "Dead" gives ClosedLost.
                switch (str2)
                {
                    case "Completed":
                    case "Closed-Won":
                    case "Won":
                        _Opportunity.Status = OpportunityStatus.ClosedWon;
                        break;
                    case "Cancelled":
                    case "Dead":
                    case "Closed-Lost":
                        _Opportunity.Status = OpportunityStatus.ClosedLost;
                        break;
                    case "Inactive":
                        _Opportunity.Status = OpportunityStatus.Inactive;
                        break;
                    default:
                        _Opportunity.Status = OpportunityStatus.Open;
                        break;
                }

                return;
            }

            // All remaining fields are converted according to their ACT data type.
            switch (_FieldDescriptor.ACTFieldType)
            {
                case FieldDataType.YesNo:
                    bool _OutBoolVal = false;
                    // bool.TryParse accepts "true" or "false" in any case. Failing that, "y" or
                    // "Y" gives true, and any other text, such as "yes" or "1", gives false.
                    if (bool.TryParse(str, out _OutBoolVal) == true)
                        _FieldDescriptor.SetValue(_Opportunity, _OutBoolVal);
                    else if (str.ToLower() == "y")
                        _FieldDescriptor.SetValue(_Opportunity, true);
                    else
                        _FieldDescriptor.SetValue(_Opportunity, false);
                    break;
                case FieldDataType.Character:
                case FieldDataType.InitialCaps:
                case FieldDataType.Lowercase:
                case FieldDataType.Uppercase:
                   // Text fields are cut to the size in the descriptor's StringSizeAttribute. For
                   // example, with a size of 5, "Hello world" is stored as "Hello".
                   StringSizeAttribute _StringSizeAttribute = (StringSizeAttribute)_FieldDescriptor.Attributes[typeof(StringSizeAttribute)];
                    if (_StringSizeAttribute.Size < str.Length)
                        this.setFieldValueAsString(_FieldDescriptor, _Opportunity, str.Substring(0, _StringSizeAttribute.Size));
                    else
                        this.setFieldValueAsString(_FieldDescriptor, _Opportunity, str);
                    break;
                case FieldDataType.Number:
                    // "N/A" is stored as an empty value rather than a number.
                    if (str == "N/A")
                    {
                        this.setFieldValueAsString(_FieldDescriptor, _Opportunity, "");
                    }
                    else if (_FieldValue is int)
                    {
                        // Boxed ints at either extreme, int.MinValue or int.MaxValue, are stored
                        // as empty instead of as numbers.
                        if ((int)_FieldValue == int.MinValue || (int)_FieldValue == int.MaxValue)
                            _FieldDescriptor.SetValue(_Opportunity, "");
                        else
                            this.setFieldValueAsString(_FieldDescriptor, _Opportunity, _FieldValue);
                    }
                    else
                    {
                        // Any other text has a trailing % removed and is parsed as a decimal in
                        // the current culture. Convert.ToInt32 then rounds half to even, so
                        // "42.5%" stores 42 and "43.5" stores 44. Text that is not numeric throws
                        // out of this method.
                        this.setFieldValueAsString(_FieldDescriptor, _Opportunity, Convert.ToInt32(Convert.ToDecimal(str.TrimEnd(new char[] { '%' }))));
                    }
                    break;
                case FieldDataType.Currency:
                case FieldDataType.Decimal:
                    // "N/A" clears currency and decimal fields in the same way as number fields.
                    if (str == "N/A")
                    {
                        this.setFieldValueAsString(_FieldDescriptor, _Opportunity, "");
                    }
                    else if (_FieldValue is decimal)
                    {
                        // A boxed decimal already has the target type and is written unchanged.
                        _FieldDescriptor.SetValue(_Opportunity, _FieldValue);
                    }
                    else if (_FieldValue is double)
                    {
                        // A boxed double is converted to decimal before it is written.
                        _FieldDescriptor.SetValue(_Opportunity, Convert.ToDecimal(_FieldValue));
                    }
                    else
                    {
                        // Text loses "$", the current culture's group separator and a trailing %.
                        // With "," as the separator, "$1,234.50" becomes "1234.50" and is stored
                        // as 1234.50.
                        str = str.Replace("$", "").Replace(System.Globalization.NumberFormatInfo.CurrentInfo.NumberGroupSeparator, "").TrimEnd(new char[] { '%' });
                        this.setFieldValueAsString(_FieldDescriptor, _Opportunity, Convert.ToDecimal(str));
                    }
                    break;

                case FieldDataType.Date:
                case FieldDataType.Time:
                case FieldDataType.DateTime:
                    System.Globalization.CultureInfo culture_info = new System.Globalization.CultureInfo("en-US", true);

                    try
                    {
                        // DateTime.MinValue is written straight through rather than being cleared,
                        // and the break leaves the switch from inside the try.
                        if ((typeof(DateTime) == _FieldValue.GetType() && ((DateTime)_FieldValue).CompareTo(DateTime.MinValue) == 0)
                           )
                        {
                            _FieldDescriptor.SetValue(_Opportunity, _FieldValue);
                            break;
                        }

                        // A double is read as a date number and converted with dblToDateTime. A
                        // decimal is first turned into a double by DecToDbl and then takes the
                        // same conversion path.
                        bool _isDouble = _FieldValue is double;
                        if (_isDouble)
                        {
                            _FieldDescriptor.SetValue(_Opportunity, OpportunityData.dblToDateTime((double)_FieldValue));
                            break;
                        }
                        else if (_FieldValue is decimal)
                        {
                            this.setFieldValueAsString(_FieldDescriptor, _Opportunity, OpportunityData.dblToDateTime((double)OpportunityData.DecToDbl((decimal)_FieldValue)));
                            break;
                        }

                        // Any other value is parsed from its text by ac.parseDate. A result of
                        // DateTime.MinValue means the parse failed, and the field is then cleared.
                        DateTime _datetime = ac.parseDate(str);

                        if (_datetime != DateTime.MinValue)
                            _FieldDescriptor.SetValue(_Opportunity, _datetime);
                        else
                            this.setFieldValueAsString(_FieldDescriptor, _Opportunity, "");
                    }
                    catch
                    {
                    }
                    // Any exception in the date branch is swallowed, so a failed conversion leaves
                    // the field as it was, unless a SetValue had already completed.
                    break;
                case FieldDataType.Phone:
                    // The phone descriptor is looked up by the key "TableName.DisplayName" built
                    // from the incoming descriptor, not taken from the descriptor itself.
                    PhoneNumberFieldDescriptor _MobilePhoneNumberFieldDescriptor =
                        actfwk.PhoneManager.GetPhoneNumberFieldDescriptor(
                            String.Format("{0}.{1}", _FieldDescriptor.TableName, _FieldDescriptor.DisplayName));

                    // The opportunity's current phone number is read first and passed to
                    // ac.formatPhoneNumber together with the new text, so that the formatting can
                    // take the existing number into account.
                    string _SMSPhoneNumber = actfwk.PhoneManager.GetPhoneNumber(_Opportunity);

                    _MobilePhoneNumberFieldDescriptor.SetValue(_Opportunity, ac.formatPhoneNumber(str, _SMSPhoneNumber, false));
                    break;
                default:
                    // Field types with no special handling receive the raw text unchanged.
                    _FieldDescriptor.SetValue(_Opportunity, str);
                    break;
            }

            return;
        }


        /// <summary>
        /// Get accessor for a given user
        /// </summary>
        /// <param name="_User">User</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Accessor getAccessorForUser(User _User)
        {
            string _AccessorString;
            Accessor _RetAccessor;
            Accessor[] _CurAccessors;
            int _Idx;
            string _CurAccessorString;
            bool _found;

            // The accessor list is fetched again on every call, so no list is cached between
            // calls.
            _CurAccessors = actfwk.Opportunities.GetAccessors();

            // AccessorType.User prints as its enum name, so the target string has the form "User:"
            // plus the display name. _User must not be null, because its DisplayName is read here.
            _AccessorString = AccessorType.User + ":" + _User.DisplayName;


            // The scan stops at the first accessor whose "Type:Name" string matches exactly,
            // including case. The loop index then marks the match, or equals Length when nothing
            // matched.
            for (_Idx = 0; _Idx < _CurAccessors.Length; _Idx++)
            {
                AccessorType _at;

                _at = _CurAccessors[_Idx].AccessorType;

                _CurAccessorString = _at.ToString()
                    + ":" + _CurAccessors[_Idx].Name;

                if (_CurAccessorString == _AccessorString)
                    break;

            }

            // An index below Length can only come from the break, which is how a match is
            // detected.
            if (_Idx < _CurAccessors.Length)
                _found = true;
            else
                _found = false;


            if (_found == true)
                _RetAccessor = _CurAccessors[_Idx];
            else
                _RetAccessor = Accessor.Empty;


            return _RetAccessor;
        }


        /// <summary>
        /// Get accessor for a given team name
        /// </summary>
        /// <param name="_TeamName">Team name</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Accessor getAccessorForTeam(string _TeamName)
        {
            string _AccessorString;
            Accessor _RetAccessor;
            Accessor[] _CurAccessors;
            int _Idx;
            string _CurAccessorString;
            bool _found;


            // A null or empty team name returns Accessor.Empty without reading the accessor list.
            if (string.IsNullOrEmpty(_TeamName))
            {
                _RetAccessor = Accessor.Empty;
            }
            else
            {
                _CurAccessors = actfwk.Opportunities.GetAccessors();

                // The literal "Team" must equal the printed name of the accessor's type for any
                // accessor to match.
                _AccessorString = "Team" + ":" + _TeamName;

                for (_Idx = 0; _Idx < _CurAccessors.Length; _Idx++)
                {
                    AccessorType _at;

                    _at = _CurAccessors[_Idx].AccessorType;

                    _CurAccessorString = _at.ToString()
                        + ":" + _CurAccessors[_Idx].Name;

                    if (_CurAccessorString == _AccessorString)
                        break;
                }

                // As in the user lookup, a match is shown by the loop ending before Length.
                if (_Idx < _CurAccessors.Length)
                    _found = true;
                else
                    _found = false;

                if (_found == true)
                    _RetAccessor = _CurAccessors[_Idx];
                else
                    _RetAccessor = Accessor.Empty;
            }

            return _RetAccessor;
        }


        /// <summary>
        ///  Get accessor for a given team 
        /// </summary>
        /// <param name="_Team">Team</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Accessor getAccessorForTeam(Team _Team)
        {
            string _AccessorString;
            Accessor _RetAccessor;
            Accessor[] _CurAccessors;
            int _Idx;
            string _CurAccessorString;
            bool _found;

            // A null team gives Accessor.Empty. Otherwise the lookup works like the name-based
            // overload, using the team's DisplayName.
            if (_Team != null)
            {

                _AccessorString = "Team" + ":" + _Team.DisplayName;

                _CurAccessors = actfwk.Opportunities.GetAccessors();

                for (_Idx = 0; _Idx < _CurAccessors.Length; _Idx++)
                {
                    AccessorType _at;

                    _at = _CurAccessors[_Idx].AccessorType;

                    _CurAccessorString = _at.ToString()
                        + ":" + _CurAccessors[_Idx].Name;

                    if (_CurAccessorString == _AccessorString)
                        break;
                }

                if (_Idx < _CurAccessors.Length)
                    _found = true;
                else
                    _found = false;

                if (_found == true)
                    _RetAccessor = _CurAccessors[_Idx];
                else
                    _RetAccessor = Accessor.Empty;

            }
            else
                _RetAccessor = Accessor.Empty;

            return _RetAccessor;
        }


        /// <summary>
        /// Get all the opportunities edited after a certain date
        /// </summary>
        /// <param name="_EditDate">Date criteria to select opportunities edited after it</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public OpportunityList getOpportunitiesEditedAfter(DateTime _EditDate)
        {
            OpportunityList ret;

            MutableEntityFieldDescriptor fld;

            // The edit-date field is resolved by its full table and field name, and null is
            // returned when it cannot be found.
            fld = getFieldDescriptor("OPPORTUNITIESADTL.EDITDATE", true);

            if(fld != null)
            {
                Criteria [] crit = new Criteria[1];

                // One "greater than" criterion is built on the edit-date column. The date is
                // passed as text formatted by DateTime.ToString in the current culture.
                crit[0] = new Criteria(
                        LogicalOperator.and,
                        0, 0, 
                        actfwk.Lookups.getLookupCriteriaColumn(fld),
                        OperatorEnum.greaterThan,
                        _EditDate.ToString());

                // The lookup is materialised into an OpportunityList at once, whereas
                // getOpportunitiesByField hands back the lookup itself.
                ret = actfwk.Lookups.LookupOpportunitiesReplace(crit).GetOpportunities(null);
            }
            else
            {
                ret = null;
            }

            return ret;
        }


        /// <summary>
        /// Get a list of opportunities for a given search field name and value
        /// </summary>
        /// <param name="_SearchFieldName">Field name to search for</param>
        /// <param name="_SearchValue">Value of the field to search</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public OpportunityLookup getOpportunitiesByField(string _SearchFieldName, object _SearchValue)
        {
            OpportunityLookup ret;

            MutableEntityFieldDescriptor fld;

            // When the field name cannot be resolved, the method returns null rather than an empty
            // lookup.
            fld = getFieldDescriptor(_SearchFieldName, true);

            if(fld != null)
            {
                Criteria[] crit = new Criteria[1];

                // The search value is passed as-is for an equality match, so its type must suit
                // the column.
                crit[0] = new Criteria(
                        LogicalOperator.and, 0, 0,
                        actfwk.Lookups.getLookupCriteriaColumn(fld), 
                        OperatorEnum.equals, 
                        _SearchValue);

                ret = actfwk.Lookups.LookupOpportunitiesReplace(crit);
            }
            else
            {
                ret = null;
            }


            return ret;
        }

    }
}
