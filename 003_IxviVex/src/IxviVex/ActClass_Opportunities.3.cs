/*
 * Reads and writes field values on Act opportunities and opportunity products, converting between
 * stored values and strings, bools and ints. The getters fetch the raw value through a field
 * descriptor and choose a conversion from the field's Act type and the value's runtime type. The
 * setters resolve a descriptor, or take one, and funnel everything into setField, which cleans or
 * parses the incoming value by field type before storing it. Record manager changes bypass the
 * descriptor and go through a user lookup by display name. The code relies on the partial class's
 * context and framework members for user lookup, date parsing and phone formatting.
 */
using System;
using System.Linq;
using System.Text;
using Act.UI.Core;

namespace IxviVex
{
    public partial class ActClass_Opportunities
    {
        /// <summary>
        /// YesNo fields holding a real bool are returned directly; otherwise the value's text goes
        /// through bool.TryParse, which accepts only "true" or "false" in any case. A null product
        /// or descriptor gives false.
        /// </summary>
        public bool getProductField_Bool(Act.Framework.Opportunities.OpportunityProduct _OppProduct, Act.Framework.CustomEntities.CustomEntityFieldDescriptor _FieldDescriptor)
        {
            object objField;
            bool booResult;

            if (_OppProduct != null && _FieldDescriptor != null)
            {
                objField = _FieldDescriptor.GetValue(_OppProduct);
                if ((objField != null &&
                    _FieldDescriptor.ACTFieldType == Act.Framework.Database.FieldDataType.YesNo &&
                    objField is bool))
                {
                    booResult = (bool)objField;
                }
                else if (objField != null && bool.TryParse(objField.ToString(), out booResult) == true)
                {
                }
                else
                {
                    // Reached for a null value or text that bool.TryParse rejects, so "yes" or "1"
                    // both come back as false.
                    booResult = false;
                }
            }
            else
            {
                booResult = false;
            }
            return booResult;
        }

        /// <summary>
        /// Wraps the two-argument overload, which yields an int?; a missing value is replaced by
        /// the caller's default. With no stored value and a default of 0, the result is 0.
        /// </summary>
        public int getProductField_Int(Act.Framework.Opportunities.OpportunityProduct _OppProduct, Act.Framework.CustomEntities.CustomEntityFieldDescriptor _FieldDescriptor, int _DefaultValue)
        {
            int? intTemp;
            bool booHasValue;
            int intReturn;

            intTemp = this.getProductField_Int(_OppProduct, _FieldDescriptor);
            booHasValue = intTemp.HasValue;

            if (booHasValue)
            {
                intReturn = intTemp.Value;
            }
            else
            {
                intReturn = _DefaultValue;
            }
            return intReturn;
        }

        /// <summary>
        /// Resolves the descriptor from the field name and then delegates, so formatting is
        /// identical to the descriptor overload. A null descriptor makes that overload return an
        /// empty string.
        /// </summary>
        public string getField_String(Act.Framework.Opportunities.Opportunity _Opportunity, string _FieldName, string _StringFormat = null)
        {
            Act.Framework.MutableEntities.MutableEntityFieldDescriptor MutableFieldDescriptor;
            string strReturn;

            MutableFieldDescriptor = this.getFieldDescriptor(_FieldName, true);

            strReturn = this.getField_String(_Opportunity, MutableFieldDescriptor, _StringFormat);

            return strReturn;
        }

        /// <summary>
        /// Encoding happens before the newline replacement so the inserted &lt;br/&gt; tags are not
        /// escaped themselves. On Windows, "a&lt;b\r\nc" becomes "a&amp;lt;b&lt;br/&gt;c". Only
        /// System.Environment.NewLine is replaced, so a lone "\n" on Windows stays in the output
        /// unchanged.
        /// </summary>
        public string getField_StringHTML(Act.Framework.Opportunities.Opportunity _Opportunity, Act.Framework.MutableEntities.MutableEntityFieldDescriptor _FieldDescriptor, string _StringFormat = null)
        {
            string strReturn;
            bool booContains;
                      

            strReturn = this.getField_String(_Opportunity, _FieldDescriptor, _StringFormat);

            if (!String.IsNullOrEmpty(strReturn))
            {
                strReturn = System.Net.WebUtility.HtmlEncode(strReturn);

                booContains = strReturn.Contains(System.Environment.NewLine);

                if (booContains)                
                {
                    strReturn = strReturn.Replace(System.Environment.NewLine, @"<br/>");
                }
            }

            return strReturn;
        }

        /// <summary>
        /// Picks a text form from the field's Act type and the value's runtime type, with a generic
        /// ToString fallback. Null inputs give an empty string rather than null, so callers can use
        /// the result without a null check.
        /// </summary>
        public string getField_String(Act.Framework.Opportunities.Opportunity _Opportunity, Act.Framework.MutableEntities.MutableEntityFieldDescriptor _FieldDescriptor, string _StringFormat = null)
        {
            object objValue;
            string strValue;
            System.Text.StringBuilder digitsOnly;
            string strReturn;
            bool booStringHasValue;
            DateTime dateTemp;

            if (_Opportunity != null && _FieldDescriptor != null)
            {
                objValue = _FieldDescriptor.GetValue(_Opportunity);

                // Date and Time fields are both rendered with ToShortDateString in the current
                // culture, so a Time field shows only its date part.
                if ((_FieldDescriptor.ACTFieldType == Act.Framework.Database.FieldDataType.Date || _FieldDescriptor.ACTFieldType == Act.Framework.Database.FieldDataType.Time)
                    && (objValue != null && objValue.GetType() == typeof(System.DateTime)))
                {
                    dateTemp = (DateTime)(objValue);
                    strReturn = dateTemp.ToShortDateString();
                }
                else if (_FieldDescriptor.ACTFieldType == Act.Framework.Database.FieldDataType.Currency && objValue != null && objValue.GetType() == typeof(decimal))
                {
                    // "#0.00" keeps at least one integer digit and exactly two decimals, with no
                    // currency symbol or grouping. For example, 0.5m gives "0.50" and 1234.5m
                    // gives "1234.50", using the current culture's decimal separator.
                    strReturn = ((decimal)objValue).ToString("#0.00");
                }
                else if (_FieldDescriptor.ACTFieldType == Act.Framework.Database.FieldDataType.Phone && _StringFormat == "Numbers" && objValue != null && objValue is string)
                {
                    // Applies only when the caller passes "Numbers" as the format for a Phone
                    // field. Every non-digit is dropped, so "(555) 123-4567" becomes "5551234567".
                    digitsOnly = new System.Text.StringBuilder();
                    foreach (Char c in (string)objValue)
                    {
                        if (Char.IsDigit(c))
                            digitsOnly.Append(c);
                    }
                    strReturn = digitsOnly.ToString();
                }
                else
                {
                    // Fallback for every other case, including a Date field whose value is not a
                    // DateTime and a Currency field not stored as decimal. Both DBNull and null
                    // map to an empty string.
                    if (objValue == System.DBNull.Value || objValue == null)
                    {
                        strValue = string.Empty;
                    }
                    else
                    {
                        strValue = objValue.ToString();
                    }

                    booStringHasValue = !(String.IsNullOrEmpty(strValue));

                    if (booStringHasValue)
                    {
                        // Non-empty text passes through ActClass2.remove_RichTextFormating before
                        // it is returned.
                        strReturn = ActClass2.remove_RichTextFormating(strValue);
                    }
                    else
                    {
                        strReturn = string.Empty;
                    }
                }
            }
            else
            {
                strReturn = string.Empty;
            }

            return strReturn;
        }


        /// <summary>
        /// Any failure is rethrown as a new Exception that carries the destination field name and
        /// the original message. The original exception object is not attached as an inner
        /// exception.
        /// </summary>
        public void setProductField(Act.Framework.Opportunities.OpportunityProduct _Product, string _FieldName, object _FieldValue)
        {
            bool booFound;
            Act.Framework.Users.User userFound;
            Act.Framework.CustomEntities.CustomEntityFieldDescriptor fieldDescriptor;

            try
            {
                if (_Product != null)
                {
                    // The name "User1" with a non-empty value sets the record manager instead of a
                    // field. A user not found by that display name is ignored. A null or empty
                    // value for "User1" falls through to the normal descriptor path.
                    if (_FieldName == "User1" && _FieldValue != null && !(string.IsNullOrEmpty(_FieldValue.ToString())))
                    {
                        userFound = this.context.Users.getUser_FromDisplayName(_FieldValue.ToString());
                        booFound = userFound != null;
                        if (booFound)
                        {
                            _Product.SetRecordManager(userFound);
                        }
                    }
                    else

                    {
                        // An unknown name yields a null descriptor, and the value is then skipped
                        // without any error.
                        fieldDescriptor = this.getSuperProductFieldDescriptor(_FieldName);

                        if (fieldDescriptor != null)
                        {
                            // Null is turned into an empty string, which setField treats as a
                            // request to clear the field.
                            if (_FieldValue != null)
                            {
                                this.setField(_Product, fieldDescriptor, _FieldValue);
                            }
                            else
                            {
                                this.setField(_Product, fieldDescriptor, "");
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("Destination field name: '{0}'.  \n\nDetails: {1}", _FieldName, ex.Message));
            }
        }

        /// <summary>
        /// Same null-to-empty handling as the name overload, but the rethrown message carries no
        /// field name. A null descriptor is silently skipped.
        /// </summary>
        public void setProductField(Act.Framework.Opportunities.OpportunityProduct _Product, Act.Framework.CustomEntities.CustomEntityFieldDescriptor _FieldDescriptor, object _FieldValue)
        {
            try
            {
                if (_FieldDescriptor != null)
                {
                    if (_FieldValue != null)
                    {
                        this.setField(_Product, _FieldDescriptor, _FieldValue);
                    }
                    else
                    {
                        this.setField(_Product, _FieldDescriptor, "");
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("Details: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Null or empty input clears the field. Any other value is matched first on the "Record
        /// Manager" display name and then on the field's Act type, and each type parses or cleans
        /// the value before calling SetValue.
        /// </summary>
        public void setField(Act.Framework.Opportunities.OpportunityProduct _Product, Act.Framework.CustomEntities.CustomEntityFieldDescriptor _FieldDescriptor, object _FieldValue)
        {
            string strFieldValue;
            Act.Framework.Users.User userTest;
            bool booBoolean;
            Act.Framework.Phones.PhoneNumberFieldDescriptor PhoneFieldDescriptor;
            string strPhoneNumberFormat;
            bool booTrue;
            bool booValueNumberInt;
            bool booValueDecimal;
            bool booValueDouble;

            if (_FieldDescriptor != null)
            {
                if (_FieldValue != null && _FieldValue.ToString() != string.Empty)
                {

                    strFieldValue = _FieldValue.ToString();

                    // Matched by display name rather than by field type. An unknown user leaves
                    // the record manager unchanged.
                    if (_FieldDescriptor.DisplayName == @"Record Manager")
                    {
                        userTest = this.context.Users.getUser_FromDisplayName(strFieldValue);
                        if (userTest != null)
                        {
                            _Product.SetRecordManager(userTest);
                        }
                    }
                    else
                    {
                        switch (_FieldDescriptor.ACTFieldType)
                        {
                            case Act.Framework.Database.FieldDataType.Character:
                            case Act.Framework.Database.FieldDataType.InitialCaps:
                            case Act.Framework.Database.FieldDataType.Lowercase:
                            case Act.Framework.Database.FieldDataType.Uppercase:

                                // Assumes the descriptor carries a StringSizeAttribute. Longer
                                // text is cut to that size, so with a size of 10, "ABCDEFGHIJKL"
                                // is stored as "ABCDEFGHIJ".
                                Act.Framework.MutableEntities.StringSizeAttribute stringSizeAttribute = (Act.Framework.MutableEntities.StringSizeAttribute)_FieldDescriptor.Attributes[typeof(Act.Framework.MutableEntities.StringSizeAttribute)];
                                if (stringSizeAttribute.Size < strFieldValue.Length)
                                {
                                    _FieldDescriptor.SetValue(_Product, strFieldValue.Substring(0, stringSizeAttribute.Size));
                                }
                                else
                                {
                                    _FieldDescriptor.SetValue(_Product, strFieldValue);
                                }
                                break;


                            case Act.Framework.Database.FieldDataType.YesNo:

                                // Any text other than "true", "false" or "yes" (any case) stores
                                // false, so "Y" or "1" become false.
                                if (bool.TryParse(strFieldValue, out booBoolean))
                                {
                                    _FieldDescriptor.SetValue(_Product, booBoolean);
                                }
                                else
                                {
                                    booTrue = strFieldValue.ToLower() == @"yes";

                                    if (booTrue)
                                    {
                                        _FieldDescriptor.SetValue(_Product, true);
                                    }
                                    else
                                    {
                                        _FieldDescriptor.SetValue(_Product, false);
                                    }
                                }
                                break;

                            case Act.Framework.Database.FieldDataType.Number:
                                // This exact sentinel text clears the numeric field instead of
                                // being parsed.
                                if (strFieldValue == @"Not approved by credit")
                                {
                                    _FieldDescriptor.SetValue(_Product, @"");
                                }
                                else
                                {
                                    booValueNumberInt = typeof(Int32) == _FieldValue.GetType();

                                    if (booValueNumberInt)
                                    {
                                        // int.MinValue and int.MaxValue act as empty markers and
                                        // clear the field.
                                        if ((int)_FieldValue == int.MinValue || (int)_FieldValue == int.MaxValue)
                                        {
                                            _FieldDescriptor.SetValue(_Product, @"");
                                        }
                                        else
                                        {
                                            _FieldDescriptor.SetValue(_Product, _FieldValue);
                                        }
                                    }
                                    else
                                    {
                                        // Non-int values are parsed from text as a decimal and
                                        // truncated toward zero. "45%" stores 45 and "12.7" stores
                                        // 12. Text that is not a number, such as "$5", throws to
                                        // the caller.
                                        _FieldDescriptor.SetValue(_Product, (Int32)(Convert.ToDecimal(strFieldValue.TrimEnd('%'))));
                                    }
                                }
                                break;

                            case Act.Framework.Database.FieldDataType.Currency:
                            case Act.Framework.Database.FieldDataType.Decimal:
                                if (strFieldValue == @"Not approved by credit")
                                {
                                    _FieldDescriptor.SetValue(_Product, @"");
                                }
                                else
                                {
                                    // Decimal values are stored as they are and doubles are
                                    // converted. Any other value is parsed from text with "$" and
                                    // "," removed and a trailing "%" trimmed, so "$1,234.50"
                                    // stores 1234.50. Because commas are dropped, "12,5" becomes
                                    // 125.
                                    booValueDecimal = typeof(Decimal) == _FieldValue.GetType();
                                    booValueDouble = typeof(Double) == _FieldValue.GetType();

                                    if (booValueDecimal)
                                    {
                                        _FieldDescriptor.SetValue(_Product, _FieldValue);
                                    }
                                    else if (booValueDouble)
                                    {
                                        _FieldDescriptor.SetValue(_Product, Convert.ToDecimal(_FieldValue));
                                    }
                                    else
                                    {
                                        strFieldValue = strFieldValue.Replace(@"$", "").Replace(@",", "").TrimEnd('%');
                                        _FieldDescriptor.SetValue(_Product, Convert.ToDecimal(strFieldValue));
                                    }
                                }
                                break;

                            case Act.Framework.Database.FieldDataType.Date:
                            case Act.Framework.Database.FieldDataType.DateTime:
                            case Act.Framework.Database.FieldDataType.Time:

                                IFormatProvider provider = new System.Globalization.CultureInfo("en-GB", true);

                                try
                                {
                                    // A DateTime equal to DateTime.MinValue skips this branch and
                                    // is parsed from its text in the last branch. Numeric values
                                    // are read as OLE Automation dates, so 1.5 becomes 31 Dec 1899
                                    // 12:00.
                                    if (typeof(DateTime) == _FieldValue.GetType() && (DateTime)(_FieldValue) != DateTime.MinValue)
                                    {
                                        _FieldDescriptor.SetValue(_Product, _FieldValue);
                                    }
                                    else if (_FieldValue is double)
                                    {
                                        _FieldDescriptor.SetValue(_Product, DateTime.FromOADate((double)_FieldValue));
                                    }

                                    else if (_FieldValue is decimal)
                                    {
                                        _FieldDescriptor.SetValue(_Product, DateTime.FromOADate(Convert.ToDouble((decimal)_FieldValue)));
                                    }
                                    else
                                    {
                                        // An unparseable result (MinValue) clears the field. The
                                        // break inside the try exits the switch directly. Any
                                        // exception in this case is swallowed by the empty catch,
                                        // so the field keeps its old value and the caller sees no
                                        // error.
                                        DateTime dateResult = this.context.GetDate(strFieldValue);
                                        if (dateResult != DateTime.MinValue)
                                        {
                                            _FieldDescriptor.SetValue(_Product, dateResult);
                                            break;
                                        }
                                        else
                                        {
                                            _FieldDescriptor.SetValue(_Product, "");
                                        }
                                    }
                                }
                                catch
                                {
                                }
                                break;


                            case Act.Framework.Database.FieldDataType.Phone:

                                // The phone descriptor is looked up by "Table.ColumnName", and the
                                // value is formatted with the product's phone number format. It is
                                // then written through the phone descriptor rather than the
                                // generic one.
                                PhoneFieldDescriptor = this.framework.PhoneManager.GetPhoneNumberFieldDescriptor(_FieldDescriptor.Table + @"." + _FieldDescriptor.ColumnName);
                                strPhoneNumberFormat = this.framework.PhoneManager.GetPhoneNumberFormat(_Product);
                                PhoneFieldDescriptor.SetValue(_Product, this.context.formatPhone(strFieldValue, strPhoneNumberFormat, false));

                                break;

                            default:
                                // Types not listed above store the value's text unchanged.
                                _FieldDescriptor.SetValue(_Product, strFieldValue);
                                break;
                        }
                    }
                }
                else
                {
                    // Reached for null or empty input, which clears the field.
                    _FieldDescriptor.SetValue(_Product, @"");
                }
            }
        }

        /// <summary>
        /// Maps the numbers 1 through 8 to User1 through User8 on the opportunity. Any other number
        /// yields null.
        /// </summary>
        private object GetOpportunityUser(Act.Framework.Opportunities.Opportunity _Opportunity, int customFieldNumber)
        {
            object objValue;

            switch (customFieldNumber)
            {
                case 1:
                    objValue = _Opportunity.User1;
                    break;
                case 2:
                    objValue = _Opportunity.User2;
                    break;
                case 3:
                    objValue = _Opportunity.User3;
                    break;
                case 4:
                    objValue = _Opportunity.User4;
                    break;
                case 5:
                    objValue = _Opportunity.User5;
                    break;
                case 6:
                    objValue = _Opportunity.User6;
                    break;
                case 7:
                    objValue = _Opportunity.User7;
                    break;
                case 8:
                    objValue = _Opportunity.User8;
                    break;
                default:
                    objValue = null;
                    break;
            }
            return objValue;
        }
    }
}
