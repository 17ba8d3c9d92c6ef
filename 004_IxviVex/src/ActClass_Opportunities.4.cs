/*
 * Converts loosely typed input (text, numbers, dates, booleans) into the value an opportunity
 * product's custom field expects, and reads opportunity user fields and typed fields back with
 * fixed defaults. setField first handles null or empty input and the staff field found by display
 * name "AssignStaff". For any other field it picks a conversion from the descriptor's ACT field
 * type. Several branches hand a converted value to the descriptor-first setField overload rather
 * than writing it directly. The getters take a value from the opportunity and return it only when
 * its runtime type matches exactly; otherwise they return zero, MinValue, an empty string or null.
 */
using System;
using System.Data;
using Act.Framework;
using Act.Framework.Opportunities;
using Act.Framework.CustomEntities;
using System.Windows.Forms;

namespace IxviVex
{
    public partial class ActClass_Opportunities
    {
        #region Set Field Methods
        /// <summary>
        /// Writes _FieldValue into one custom field of _Product, converting it by field type; a
        /// null descriptor is a no-op and null or empty input clears the field.
        /// </summary>
        public void setField(OpportunityProduct _Product, CustomEntityFieldDescriptor _FieldDescriptor, object _FieldValue)
        {
            string s;
            Act.Framework.Users.User user;
            Act.Framework.Phones.PhoneNumberFieldDescriptor phoneDescriptor;

            if (_FieldDescriptor == null)
                return;

            if (_FieldValue == null || _FieldValue.ToString() == string.Empty)
            {
                setField(_FieldDescriptor, _Product, "");
                return;
            }
            s = _FieldValue.ToString();


            // The field with display name "AssignStaff" holds a user rather than a stored value,
            // so it is set through the user lookup; if no user matches s, nothing is written.
            if (_FieldDescriptor.DisplayName == "AssignStaff")
            {
                user = ac.Users.getUser_FromDisplayName(s);
                if (user == null)
                    return;

                OpportunityProductUser_SetUser(_Product, user);
            }
            else
            {
                switch (_FieldDescriptor.ACTFieldType)
                {
                    case Act.Framework.Database.FieldDataType.Character:
                    case Act.Framework.Database.FieldDataType.InitialCaps:
                    case Act.Framework.Database.FieldDataType.LowerCase:
                    case Act.Framework.Database.FieldDataType.UpperCase:
                        {
                            // Text is cut to the StringSizeAttribute size, e.g. Size 10 with a
                            // 15-character s stores only its first 10 characters.
                            var attributes = _FieldDescriptor.Attributes;
                            var sizeAttribute = attributes[typeof(Act.Framework.MutableEntities.StringSizeAttribute)] as Act.Framework.MutableEntities.StringSizeAttribute;
                            var tooLong = sizeAttribute.Size < s.Length;
                            if (tooLong)
                                _FieldDescriptor.SetValue(_Product, s.Substring(0, (int)sizeAttribute.Size));
                            else
                            {
                                _FieldDescriptor.SetValue(_Product, s);
                            }
                            break;
                        }

                    case Act.Framework.Database.FieldDataType.Date:
                    case Act.Framework.Database.FieldDataType.DateTime:
                    case Act.Framework.Database.FieldDataType.Time:
                        {
                            DateTime parsedDate;
                            bool isDate;
                            try
                            {
                                // A DateTime equal to MinValue is not written as is; it falls
                                // through to parsing its string form, which may clear the field.
                                if (_FieldValue.GetType() == typeof(DateTime) && (DateTime)_FieldValue != DateTime.MinValue)
                                {
                                    setField(_FieldDescriptor, _Product, _FieldValue);
                                }
                                else if (_FieldValue is double)
                                {
                                    // Numeric input is read as an OLE Automation date serial,
                                    // where the whole part counts days and the fraction is the
                                    // time of day.
                                    _FieldDescriptor.SetValue(_Product, DateTime.FromOADate((double)_FieldValue));
                                }
                                else if (_FieldValue is decimal)
                                {
                                    _FieldDescriptor.SetValue(_Product, DateTime.FromOADate(Convert.ToDouble((decimal)_FieldValue)));
                                }
                                else
                                {
                                    // Text that ac.parseDate returns as DateTime.MinValue is taken
                                    // as not a date, and the field is cleared instead.
                                    parsedDate = ac.parseDate(s);
                                    isDate = parsedDate != DateTime.MinValue;

                                    if (isDate)
                                    {
                                        _FieldDescriptor.SetValue(_Product, parsedDate);
                                    }
                                    else
                                    {
                                        setField(_FieldDescriptor, _Product, "");
                                    }
                                }
                            }
                            catch
                            {
                                //ignore whatever error happens
                            }
                            // Because of the catch above, a failed conversion or write in this
                            // branch leaves the method normally and the exception is not seen by
                            // the caller.
                            break;
                        }

                    case Act.Framework.Database.FieldDataType.Currency:
                    case Act.Framework.Database.FieldDataType.Decimal:
                        {
                            // The literal text "Alert" clears the field instead of being parsed as
                            // a number.
                            if (s == "Alert")
                            {
                                _FieldDescriptor.SetValue(_Product, "");
                            }
                            else if (_FieldValue.GetType() == typeof(decimal))
                            {
                                _FieldDescriptor.SetValue(_Product, _FieldValue);
                            }
                            else if (_FieldValue.GetType() == typeof(double))
                            {
                                // A double is converted to decimal first and written through the
                                // other overload, so the stored value is always a decimal.
                                setField(_FieldDescriptor, _Product, Convert.ToDecimal(_FieldValue));
                            }
                            else
                            {
                                // Removes "$", the current culture's group separator and any
                                // trailing '%', e.g. "$1,234.50" becomes "1234.50" with a ","
                                // separator. Text that still is not numeric makes
                                // Convert.ToDecimal throw, and this branch has no catch.
                                s = s.Replace("$", "").Replace(System.Globalization.NumberFormatInfo.CurrentInfo.NumberGroupSeparator, "");
                                s = s.TrimEnd(new char[] { '%' });
                                _FieldDescriptor.SetValue(_Product, Convert.ToDecimal(s));
                            }
                            break;
                        }

                    case Act.Framework.Database.FieldDataType.Boolean:
                        {
                            bool boolValue;
                            boolValue = false;
                            // bool.TryParse accepts "true" and "false" in any case; "yes" in any
                            // case also maps to true, and anything else, such as "1" or "no",
                            // stores false.
                            if (bool.TryParse(s, out boolValue))
                                _FieldDescriptor.SetValue(_Product, boolValue);
                            else if (s.ToLower() == "yes")
                                setField(_FieldDescriptor, _Product, true);
                            else
                                _FieldDescriptor.SetValue(_Product, false);

                            break;
                        }

                    case Act.Framework.Database.FieldDataType.Number:
                        {
                            // A single space clears the field, and an int equal to int.MinValue or
                            // int.MaxValue is also written as empty.
                            if (s == " ")
                                _FieldDescriptor.SetValue(_Product, "");
                            else if (_FieldValue.GetType() == typeof(int))
                            {
                                if ((int)_FieldValue == int.MinValue || (int)_FieldValue == int.MaxValue)
                                {
                                    setField(_FieldDescriptor, _Product, "");
                                }
                                else
                                {
                                    setField(_FieldDescriptor, _Product, _FieldValue);
                                }
                            }
                            else
                            {
                                // Text goes through decimal so that fractions parse, then
                                // Convert.ToInt32 rounds half to even, e.g. "42.5%" gives 42 and
                                // "42.6" gives 43.
                                setField(_FieldDescriptor, _Product, Convert.ToInt32(Convert.ToDecimal(s.TrimEnd(new char[] { '%' }))));
                            }
                            break;
                        }

                    case Act.Framework.Database.FieldDataType.Phone:
                        {
                            // The phone descriptor is looked up by a "TableName:ColumnName" key,
                            // and s is formatted with the product's phone type before it is
                            // stored.
                            phoneDescriptor = actfwk.Phones.GetPhoneNumberFieldDescriptor(_FieldDescriptor.TableName + ":" + _FieldDescriptor.ColumnName);
                            setField(phoneDescriptor, _Product, ac.formatPhone(s, (string)(actfwk.Phones.GetOpportunityProductPhoneType(_Product)), false));
                            break;
                        }
                    default:
                        // Any field type not listed above receives the plain string form of the
                        // input.
                        _FieldDescriptor.SetValue(_Product, s);
                        break; //set it as a string...
                }
            }
        }
        #endregion
        #region Get Field Methods

        /// <summary>
        /// Returns the value of the specified fields value as an object.
        /// </summary>
        private object getUserFieldValue(Opportunity _Opportunity, int _UserFieldNumber)
        {
            // Numbers outside 1 to 8 match no case, so v stays null and callers fall back to their
            // defaults.
            object v;
            v = null;
            switch (_UserFieldNumber)
            {
                case 1: { v = _Opportunity.User1; break; }
                case 2: { v = _Opportunity.User2; break; }
                case 3: { v = _Opportunity.User3; break; }
                case 4: { v = _Opportunity.User4; break; }
                case 5: { v = _Opportunity.User5; break; }
                case 6: { v = _Opportunity.User6; break; }
                case 7: { v = _Opportunity.User7; break; }
                case 8: { v = _Opportunity.User8; break; }
                default: break;
            }

            return v;
        }
    #endregion

        #region Get User Fields
        public decimal getUserField_Decimal(Opportunity _Opportunity, int _UserFieldNumber)
        {
            object v;
            decimal result;

            v = getUserFieldValue(_Opportunity, _UserFieldNumber);

            // The type check is exact: a user field holding an int or a string gives zero here,
            // not its numeric value.
            if (v != null && v.GetType() == typeof(decimal))
                result = (decimal)v;
            else
                result = decimal.Zero;

            return result;
        }
        
        public DateTime getUserField_DateTime(Opportunity _Opportunity, int _UserFieldNumber)
        {
            object v;
            DateTime parsedDate, result;

            v = getUserFieldValue(_Opportunity, _UserFieldNumber);

            // A DateTime is returned as is; a string is parsed with DateTime.TryParse under the
            // current culture; anything else, or text that does not parse, gives
            // DateTime.MinValue.
            if (v != null && v.GetType() == typeof(DateTime))
                result = (DateTime)v;
            else if (v != null && v.GetType() == typeof(string) && DateTime.TryParse(v.ToString(), out parsedDate))
                result = parsedDate;
            else
                result = DateTime.MinValue;

            return result;
        }
        #endregion

        #region Get Fields
        public decimal getField_Decimal(Opportunity _Opportunity, string _FieldName)
        {
            Act.Framework.MutableEntities.MutableEntityFieldDescriptor fieldDescriptor;
            // A name that yields no descriptor passes null on, and the overload then returns zero.
            fieldDescriptor = getFieldDescriptor(_FieldName, true);
            return getField_Decimal(_Opportunity, fieldDescriptor);
        }

        public decimal getField_Decimal(Opportunity _Opportunity, Act.Framework.MutableEntities.MutableEntityFieldDescriptor _FieldDescriptor)
        {
            object v;
            decimal result;

            if (_FieldDescriptor == null || _Opportunity == null)
                return decimal.Zero;

            v = _FieldDescriptor.GetValue(_Opportunity);

            // Only Currency and Decimal fields holding a decimal give a value; any other field
            // type returns zero even if its value is numeric.
            if ((_FieldDescriptor.ACTFieldType == Act.Framework.Database.FieldDataType.Currency
                || _FieldDescriptor.ACTFieldType == Act.Framework.Database.FieldDataType.Decimal)
                && v != null && v.GetType() == typeof(decimal))
                result = (decimal)v;
            else
                result = decimal.Zero;

            return result;
        }

        public int getField_Int(Opportunity _Opportunity, string _FieldName)
        {
            Act.Framework.MutableEntities.MutableEntityFieldDescriptor fieldDescriptor;
            fieldDescriptor = getFieldDescriptor(_FieldName, true);
            return getField_Int(_Opportunity, fieldDescriptor);
        }

        /// <summary>
        /// Returns 0 for a null opportunity or descriptor and for values that are neither int nor
        /// decimal, so a stored 0 and a missing value look the same.
        /// </summary>
        public int getField_Int(Opportunity _Opportunity, Act.Framework.MutableEntities.MutableEntityFieldDescriptor _FieldDescriptor)
        {
            object v;
            int result;
            result = 0;

            if (_FieldDescriptor == null || _Opportunity == null)
                return result;

            v = _FieldDescriptor.GetValue(_Opportunity);

            if (v != null && v.GetType() == typeof(int))
                result = (int)v;
            else if (v != null && v.GetType() == typeof(decimal))
                result = Convert.ToInt32((decimal)v);

            return result;
        }

        public int? getField_IntN(Opportunity _Opportunity, string _FieldName)
        {
            Act.Framework.MutableEntities.MutableEntityFieldDescriptor fieldDescriptor;
            fieldDescriptor = getFieldDescriptor(_FieldName, true);
            return getField_IntN(_Opportunity, fieldDescriptor);
        }

        /// <summary>
        /// Unlike getField_Int, this returns null when no value can be read, so callers can tell an
        /// empty field from zero.
        /// </summary>
        public int? getField_IntN(Opportunity _Opportunity, Act.Framework.MutableEntities.MutableEntityFieldDescriptor _FieldDescriptor)
        {
            int? result = null;

            if (_Opportunity == null || _FieldDescriptor == null)
                return result;

            object v = _FieldDescriptor.GetValue(_Opportunity);
            if (v != null && v.GetType() == typeof(int))
            {
                result = (int?)v;
                return result;
            }
            if (v != null && v.GetType() == typeof(decimal))
            {
                result = Convert.ToInt32((decimal)v);
                return result;
            }
            // A string value is also accepted when int.TryParse succeeds, e.g. "7" gives 7, while
            // "7.5" or "abc" leaves the result null.
            if (v != null && v.GetType() == typeof(string))
            {
                int _tempInt = 0;
                if (int.TryParse((string)v, out _tempInt))
                {
                    result = _tempInt;
                    return result;
                }
            }

            return result;
        }

        #endregion

        #region Get User Str
        public string getUserField_String(Opportunity _Opportunity, int _UserFieldNumber)
        {
            object o;
            string result;

            o = getUserFieldValue(_Opportunity, _UserFieldNumber);

            // Any non-null user field value is turned into text with ToString, whatever its type;
            // a null value or a number outside 1 to 8 gives an empty string.
            if (o != null)
                result = o.ToString();
            else
                result = string.Empty;

            return result;
        }
        #endregion
    }
}
