/*
 * Reads and writes field values on opportunities and opportunity products, converting each raw
 * value by the field's declared type. Getters first ask a field descriptor for the stored object,
 * then choose a conversion by comparing the descriptor's ACTFieldType with the constants below;
 * null inputs and unusable values yield a neutral result (0, false, empty string or a caller
 * default) instead of throwing. The string getter also shapes text for display, and the HTML
 * variant builds on it. Setters resolve a descriptor, turn a null value into an empty string, hand
 * both to setField, and rethrow failures as exceptions with a message of their own.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using ActProxyUtilities. IxviVex;
using Act.Framework;
using Act.Framework.Activities;
using Act.Framework.Contacts;
using Act.Framework.CustomEntities;
using Act.Framework.Database;
using Act.Framework.Groups;
using Act.Framework.MutableEntities;
using Act.Framework.Opportunities;
using Act.Framework.Users;
using ActProxyUtilities;

namespace IxviVex
{
    public partial class ActClass_Opportunities
    {
        /// <summary>
        /// Compared with a descriptor's ACTFieldType to choose a conversion in the getters below.
        /// </summary>
        private const FieldDataType YesNoFieldType = (FieldDataType)0;
        private const FieldDataType CurrencyFieldType = (FieldDataType)8;
        private const FieldDataType DecimalFieldType = (FieldDataType)9;
        private const FieldDataType DateFieldType = (FieldDataType)10;
        private const FieldDataType DateTimeFieldType = (FieldDataType)13;
        private const FieldDataType PhoneFieldType = (FieldDataType)17;

        #region "Generated Opportunity Getter Functions"

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Decimal getProductField_Decimal(OpportunityProduct _OppProduct, CustomEntityFieldDescriptor _FieldDescriptor)
        {
            Decimal result = default;
            // The non-short-circuit | evaluates both null checks; either one being null returns 0.
            if (_FieldDescriptor is null | _OppProduct is null)
            {
                result = 0m;
            }
            else
            {
                object oValue = _FieldDescriptor.GetValue(_OppProduct);
                // A decimal-typed field holding a decimal is cast directly.
                if (oValue is not null && _FieldDescriptor.ACTFieldType == DecimalFieldType && oValue is decimal)
                {
                    result = (decimal)oValue;
                }
                else if (oValue is not null && _FieldDescriptor.ACTFieldType == CurrencyFieldType && oValue is decimal)
                {
                    result = Convert.ToDecimal(oValue);
                }
                else if (!((object)RuntimeHelpers.GetObjectValue(oValue) == RuntimeHelpers.GetObjectValue(DBNull.Value)) && oValue is not null)
                {
                    result = Convert.ToDecimal(oValue);
                }
                else
                {
                    // Null or DBNull reads as zero.
                    result = Decimal.Zero;
                }
            }

            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool getProductField_Bool(OpportunityProduct _OppProduct, string _FieldName)
        {
            bool flag = false;
            bool flag2;
            if (!string.IsNullOrEmpty(_FieldName))
            {
                // A null descriptor or null product leaves flag at its initial false.
                CustomEntityFieldDescriptor customEntityFieldDescriptor = getProductFieldDescriptor(_FieldName);
                if (customEntityFieldDescriptor is not null & _OppProduct is not null)
                {
                    object objectValue = RuntimeHelpers.GetObjectValue(customEntityFieldDescriptor.GetValue(_OppProduct));
                    bool flag3;
                    if (objectValue is not null)
                    {
                        // flag3 is true unless the field is a yes/no field already holding a bool.
                        flag3 = !(customEntityFieldDescriptor.ACTFieldType == YesNoFieldType && objectValue is bool);
                        if (flag3)
                        {
                            bool canConvertToBoolean = false;
                            // Other values are read from their text: "True" or "false" in any
                            // letter case parse, while "1" or "yes" fail and give false.
                            flag3 = bool.TryParse(objectValue.ToString(), out canConvertToBoolean);
                            flag = flag3 ? canConvertToBoolean : false;
                        }
                        else
                        {
                            flag = (bool)objectValue;
                        }
                    }
                    else
                    {
                        flag = false;
                    }
                }
            }
            else
            {
                flag = false;
            }

            flag2 = flag;
            return flag2;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool getProductField_Bool(OpportunityProduct _OppProduct, CustomEntityFieldDescriptor _FieldDescriptor)
        {
            bool flag = false;
            bool flag2;
            // Same rules as the name-based overload, but the caller supplies the descriptor.
            if (_FieldDescriptor is not null & _OppProduct is not null)
            {
                object oValue = _FieldDescriptor.GetValue(_OppProduct);
                if (oValue is not null)
                {
                    bool flag3 = !(_FieldDescriptor.ACTFieldType == YesNoFieldType && oValue is bool);
                    if (flag3)
                    {
                        flag3 = bool.TryParse(oValue.ToString(), out bool result);
                        flag = flag3 && result;
                    }
                    else
                    {
                        flag = (bool)oValue;
                    }
                }
            }

            flag2 = flag;
            return flag2;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public int getProductField_Int(OpportunityProduct _OppProduct, CustomEntityFieldDescriptor _FieldDescriptor, int _DefaultValue)
        {
            int result;
            // Delegates to the two-argument overload, which yields a nullable int; a missing value
            // is replaced by _DefaultValue.
            int? oValue = getProductField_Int(_OppProduct, _FieldDescriptor);
            if (oValue.HasValue)
            {
                result = oValue.Value;
            }
            else
            {
                result = _DefaultValue;
            }

            return result;
        }

        #endregion

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string getField_String(Opportunity _Opportunity, string _FieldName, string _StringFormat = null)
        {
            // Resolves the descriptor by name, then reuses the descriptor-based overload for all
            // formatting.
            var f_Descriptor = getFieldDescriptor(_FieldName, true);
            return getField_String(_Opportunity, f_Descriptor, _StringFormat);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string getField_StringHTML(Opportunity _Opportunity, MutableEntityFieldDescriptor _FieldDescriptor, string _StringFormat = null)
        {
            // Only one of the two rewrites below is applied: text containing a line break keeps
            // any %3A sequences, because the http branch is skipped.
            var returnValue = getField_String(_Opportunity, _FieldDescriptor, _StringFormat);
            if (string.IsNullOrEmpty(returnValue))
            {
                return returnValue;
            }

            // Convert CRLF to <br>, if it contains one.
            if (returnValue.Contains(Environment.NewLine))
            {
                // Environment.NewLine depends on the platform, so "a\r\nb" becomes "a<br>b" only
                // where NewLine is CRLF.
                returnValue = returnValue.Replace(Environment.NewLine, "<br>");
            }
            else if (returnValue.Contains("http"))
            {
                // Convert %3A to :
                returnValue = returnValue.Replace("%3A", ":");
            }
            return returnValue;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string getField_String(Opportunity _Opportunity, MutableEntityFieldDescriptor _FieldDescriptor, string _StringFormat = null)
        {
            if (_FieldDescriptor != null && _Opportunity != null)
            {
                object oValue = RuntimeHelpers.GetObjectValue(_FieldDescriptor.GetValue(_Opportunity));
                FieldDataType fieldType = _FieldDescriptor.ACTFieldType;

                // The check is for the exact DateTime type; the time part is dropped and the date
                // is formatted in the current culture.
                if ((fieldType == DateFieldType || fieldType == DateTimeFieldType) && oValue != null && oValue.GetType() == typeof(DateTime))
                {
                    return ((DateTime)oValue).ToShortDateString();
                }

                if (fieldType == CurrencyFieldType && oValue != null && oValue.GetType() == typeof(decimal))
                {
                    // Currency values always get two decimals, e.g. 12.5m becomes "12.50".
                    return ((decimal)oValue).ToString("0.00");
                }

                // Only the exact, case-sensitive format "Digits" strips a phone value, e.g. "+1
                // (20) 30-40" becomes "1203040".
                if (fieldType == PhoneFieldType && _StringFormat == "Digits" && oValue is string)
                {
                    StringBuilder digits = new StringBuilder();
                    string phone_value = (string)oValue;
                    for (int i = 0; i < phone_value.Length; i++)
                    {
                        char c = phone_value[i];
                        if (char.IsDigit(c))
                            digits.Append(c);
                    }
                    return digits.ToString();
                }

                // All remaining non-empty values are passed through
                // ActClass2.remove_RichTextFormating.
                if (oValue is not null)
                {
                    string opp_value = oValue.ToString();
                    if (!string.IsNullOrEmpty(opp_value))
                    {
                        return ActClass2.remove_RichTextFormating(opp_value);
                    }
                }
            }

            // Null inputs, a null value or empty text all give string.Empty, never null.
            return string.Empty;
        }

        #region "Generated Opportunity Setter Functions"
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void setProductField(OpportunityProduct _Product, string _FieldName, object _FieldValue)
        {
            if ((object)_Product == null)
                return;
            try
            {
                // Any field name containing "Id" (case-sensitive) takes the record-manager path; a
                // null name throws here and comes back as the wrapped exception below.
                bool is_id_field = _FieldName.Contains("Id");

                if (is_id_field && _FieldValue != null && !string.IsNullOrEmpty(_FieldValue.ToString()))
                {
                    // The value's text is used as the user id passed to GetById.
                    User user = (User)ac.Users.GetById(_FieldValue.ToString());
                    bool has_user = user != null;
                    if (has_user)
                        _Product.SetRecordManager(user);
                    // The method returns here even when no user was found, so an Id field is never
                    // written through a descriptor.
                    return;
                }

                //Exit if the field doesn't exist (doesn't have a descriptor found)
                CustomEntityFieldDescriptor fld = getSuperProductFieldDescriptor(_FieldName);
                // An unknown field name has no descriptor and is skipped without error.
                if (fld != null)
                {
                    if (_FieldValue != null)
                    {
                        setField(_Product, fld, _FieldValue);
                    }
                    else
                    {
                        // A null value is passed to setField as an empty string.
                        setField(_Product, fld, "");
                    }
                }
            }
            catch (Exception ex)
            {
                // The field name and the text from ActClass2.getSI_EA_LatestError are added to the
                // message.
                throw new Exception(@"Field can't be set in activity (SI.EA Global): " + _FieldName + " - " + ActClass2.getSI_EA_LatestError(ex));
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void setProductField(OpportunityProduct _Product, CustomEntityFieldDescriptor _FieldDescriptor, object _FieldValue)
        {
            try
            {
                // Unlike the name-based overload, the product is not checked for null here;
                // whatever setField does with a null product is caught below.
                bool has_descriptor = _FieldDescriptor != null;
                if (has_descriptor)
                {
                    bool has_value = _FieldValue != null;
                    if (has_value)
                    {
                        setField(_Product, _FieldDescriptor, _FieldValue);
                    }
                    else
                    {
                        setField(_Product, _FieldDescriptor, "");
                    }
                }
            }
            catch (Exception ex)
            {
                // Only the inner exception's message is kept in the new exception.
                throw new Exception(string.Format(@"Error in setProductField: {0}", ex.Message));
            }
        }
        #endregion
    }
}
