/*
 * Reads and writes Act! company records by field name. A name is resolved to a
 * CompanyFieldDescriptor, and the value is then read from a Company and converted to a string,
 * date, number, boolean or phone number, or converted to the field's Act type and written. Each
 * name-based overload resolves the descriptor first and then calls the descriptor-based overload,
 * so an unknown name usually shows up as the resolver's "not found" exception. Lookup methods
 * build IsLike, StartsWith or GreaterThan criteria and return CompanyLists, most of them sorted by
 * company name. The remaining methods create a company, follow a contact's company ID, compute the
 * next padded ID and find accessors. All of this goes through the actfwk framework reference;
 * phone, date, decimal and ID code also calls members of ac.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Data.SqlClient;
using System.Data;
using System.Text;
using System.ComponentModel;
using System.Windows.Forms;
using Microsoft.VisualBasic;
using Act.Framework;
using Act.Framework.MutableEntities;
using Act.Framework.Users;
using Act.Framework.Contacts;
using Act.Framework.Companies;
using Act.Framework.ComponentModel;
using Act.Framework.Database;
using Act.Framework.Lookups;
using Act.Framework.PickLists;
using Act.Framework.Phones;
using Act.Framework.Teams;
using Act.Shared;
using Act.Shared.Collections;

namespace IxviVex
{
    public class ActClass_Companies
    {
        public static string MenuURN = "urn:companies:companies";

        ActClass2 ac;
        /// <summary>
        /// Most framework calls in this class go through this reference, so it must be set before
        /// any method here is used.
        /// </summary>
        ActFramework actfwk;



        #region FieldDescriptor
        /// <summary>
        /// Resolves a company field in three steps: a name containing a colon goes straight to the
        /// framework; any other name is tried as a display name and then matched case-insensitively
        /// against every descriptor's DisplayName. Errors in the first two steps are swallowed, so
        /// a miss ends in the "not found" exception.
        /// </summary>
        public CompanyFieldDescriptor getFieldDescriptor(string _FieldName)
        {
            CompanyFieldDescriptor result=null;
            try
            {
                // Names with a colon skip the display-name steps. The case of the character after
                // the first one decides whether the name is treated as a database name or an
                // alias.
                if (_FieldName.IndexOf(":") > -1)
                {
                    if (char.IsUpper(_FieldName[1]))
                        result = actfwk.Companies.GetCompanyFieldDescriptor(_FieldName, FieldNameType.Database);
                    else
                        result = actfwk.Companies.GetCompanyFieldDescriptor(_FieldName, FieldNameType.Alias);
                    // This return is inside the try, so a null from the framework reaches the
                    // caller as null and does not become the "not found" exception. A
                    // one-character name before the colon, such as ":", makes the index above
                    // throw; the outer catch turns that into the "not found" exception.
                    return result;
                }

                //GET ORIGIONAL NAME, IF THATS NOT WORKING, CONTINUE; WE DONT NEED TO WASTE TIME ON THE REST
                try
                {
                    // A display-name lookup that throws is ignored, so the slower scan below still
                    // gets a chance.
                    CompanyFieldDescriptor CFD = actfwk.Companies.GetCompanyFieldDescriptor(_FieldName, FieldNameType.Display);
                    if (CFD != null)
                        return CFD;
                }
                catch { }

                // The scan compares lowercased names, so "create date" matches a field displayed
                // as "Create Date". The first match in array order wins.
                CompanyFieldDescriptor[] CFDs = actfwk.Companies.GetCompanyFieldDescriptors();
                foreach (CompanyFieldDescriptor CFD in CFDs)
                    if (_FieldName.ToLower() == CFD.DisplayName.ToLower())
                    {
                        result = CFD;
                        break;
                    }
            }
            catch
            {
            }
            // A null name also ends here: IndexOf throws, the catch swallows it, and the message
            // shows an empty name.
            if (result == null)
                throw (new Exception(String.Format("The Field '{0}' was not found in Act!", _FieldName)));
            return result;
        }
        /// <summary>
        /// Returns the first descriptor, in the framework's array order, whose ColumnName starts
        /// with the given text, ignoring case. With "cust", a column "CUST_ID" matches if no
        /// earlier column also starts with "cust". No match throws the "not found" exception.
        /// </summary>
        public CompanyFieldDescriptor getFieldDescriptor_ColumnName_StartsWith(string _FieldName)
        {
            CompanyFieldDescriptor[] CM;
            CompanyFieldDescriptor result=null;
            try
            {
                CM = actfwk.Companies.GetCompanyFieldDescriptors();
                for(int i=0;i<CM.Length;i++)
                {
                    CompanyFieldDescriptor CFD = CM[i];
                    if(CFD.ColumnName.ToLower().StartsWith(_FieldName.ToLower()))
                    {
                        result = CFD;
                        break;
                    }
                }
            }
            catch
            {
            }
            if(result==null)
                throw (new Exception(String.Format("The Field '{0}' was not found in Act!", _FieldName)));
            return result;
        }
        /// <summary>
        /// Same resolution as getFieldDescriptor, but the case-insensitive scan runs before the
        /// framework's display-name lookup. When both could match, the scan's descriptor is
        /// returned.
        /// </summary>
        public CompanyFieldDescriptor getFieldDescriptor_ByDisplayName(string _FieldName)
        {
            CompanyFieldDescriptor result=null;
            try
            {
                if (_FieldName.IndexOf(":") > -1)
                {
                    if (char.IsUpper(_FieldName[1]))
                        result = actfwk.Companies.GetCompanyFieldDescriptor(_FieldName, FieldNameType.Database);
                    else
                        result = actfwk.Companies.GetCompanyFieldDescriptor(_FieldName, FieldNameType.Alias);
                    // As in getFieldDescriptor, a null from the framework is returned without
                    // throwing.
                    return result;
                }
                CompanyFieldDescriptor[] CFDs = actfwk.Companies.GetCompanyFieldDescriptors();
                foreach (CompanyFieldDescriptor CFD in CFDs)
                    if (_FieldName.ToLower() == CFD.DisplayName.ToLower())
                        return CFD;
                try
                {
                    CompanyFieldDescriptor CFD = actfwk.Companies.GetCompanyFieldDescriptor(_FieldName, FieldNameType.Display);
                    if (CFD != null)
                        return CFD;
                }
                catch { }
            }
            catch
            {
            }
            // Reached whenever no step returned a descriptor, including when an exception was
            // swallowed.
            throw (new Exception(String.Format("The Field '{0}' was not found in Act!", _FieldName)));
        }
        #endregion



        #region Get Values
        /// <summary>
        /// Returns the raw value as stored. An empty string comes back only when a colon-style name
        /// resolves to null; other unknown names throw from getFieldDescriptor.
        /// </summary>
        public object getField(Company _Company, string _FieldName)
        {
            CompanyFieldDescriptor FIELD;
            bool foundfield=false;
            object result=null;
            FIELD = getFieldDescriptor(_FieldName);
            if (FIELD != null)
                foundfield = true;
            if (foundfield == true)
                result = (FIELD.GetValue(_Company));
            else
                result = string.Empty;
            return result;
        }
        /// <summary>
        /// Raw value for a descriptor that is already resolved. A null descriptor gives null
        /// instead of an exception.
        /// </summary>
        public object getField(Company _Company, CompanyFieldDescriptor _CompanyFieldDescriptor)
        {
            if (_CompanyFieldDescriptor != null)
            {
                var v = _CompanyFieldDescriptor.GetValue(_Company);
                return v;
            }
            else
                return null;
        }
        public bool getField_Bool(Company _Company, string _FieldName)
        {
            CompanyFieldDescriptor FieldDescriptor = getFieldDescriptor(_FieldName);
            return getField_Bool(_Company, FieldDescriptor);
        }
        /// <summary>
        /// Only a YesNo field is cast to bool. A string value is parsed with Boolean.TryParse,
        /// which ignores case, so "True" or "false" work and "yes" gives false. Null, DBNull and
        /// every other type give false.
        /// </summary>
        public bool getField_Bool(Company _Company, CompanyFieldDescriptor _FieldDescriptor)
        {
            bool result;
            object ofield;
            if (_FieldDescriptor == null || _Company == null)
                return false;
            ofield = _FieldDescriptor.GetValue(_Company);
            if (ofield == null || ofield == DBNull.Value)
                result = false;
            else if (_FieldDescriptor.ACTFieldType == FieldDataType.YesNo)
                result = (bool)ofield;
            else if (ofield.GetType() == typeof(string))
                Boolean.TryParse(ofield.ToString(), out result);
            else
                result = false;
            return result;
        }
        /// <summary>
        /// When _ReturnListDescription is set and the field has a pick list, the text value is
        /// looked up in that list and the matching item's description is returned if it is not
        /// blank. Otherwise the plain string is returned. Errors in the pick-list lookup are
        /// swallowed, so they only cost the description.
        /// </summary>
        public string getField_String(Company _Company, string _FieldName, bool _ReturnListDescription)
        {
            CompanyFieldDescriptor FIELD;
            string result;
            FIELD = getFieldDescriptor(_FieldName);
            result = getField_String(_Company, FIELD, null);
            try
            {
                PickList PickList = actfwk.PickLists.GetPickList(FIELD);
                // The pattern match binds picklistitem only when FindByStringValue returns a
                // PickListItem. A miss falls through to the plain value.
                if (_ReturnListDescription && PickList != null && PickList.Items.FindByStringValue(result, true) is PickListItem picklistitem && !string.IsNullOrWhiteSpace(picklistitem.Description))
                    return picklistitem.Description;
            }
            catch { }
            return result;
        }
        public string getField_String(Company _Company, string _FieldName, string _StringFormat = null)
        {
            CompanyFieldDescriptor FieldDescriptor = getFieldDescriptor(_FieldName);
            return getField_String(_Company, FieldDescriptor, _StringFormat);
        }
        /// <summary>
        /// Formats the value for HTML. The two replacements are exclusive: text with a line break
        /// only has each break turned into two BR tags, and other text has "&lt;" escaped, so
        /// "a&lt;b" becomes "a&amp;lt;b".
        /// </summary>
        public string getField_StringHTML(Company _Company, CompanyFieldDescriptor _FieldDescriptor, string _StringFormat = null)
        {
            string result = this.getField_String(_Company, _FieldDescriptor, _StringFormat);
            if (!(string.IsNullOrEmpty(result)))
            {
                if (result.Contains(Environment.NewLine))
                    result = result.Replace(Environment.NewLine, "<BR><BR>");
                else if (result.Contains("<"))
                    result = result.Replace("<", "&lt;");
            }
            return result;
        }
        /// <summary>
        /// Converts a field value to display text according to the field's Act type. Null inputs
        /// and empty values give string.Empty, never null. Each branch checks the value's runtime
        /// type as well, so a mismatched value falls through to the generic ToString branch.
        /// </summary>
        public string getField_String(Company _Company, CompanyFieldDescriptor _FieldDescriptor, string _StringFormat = null)
        {
            object ofield;
            string result;
            if (_FieldDescriptor == null || _Company == null)
                return string.Empty;
            ofield = _FieldDescriptor.GetValue(_Company);
            if ((_FieldDescriptor.ACTFieldType == FieldDataType.Date || _FieldDescriptor.ACTFieldType == FieldDataType.AnnualEvent)
                && ofield != null && ofield.GetType() == typeof(DateTime))
            {
                DateTime dtonly = (DateTime)ofield;
                // Date and annual-event fields use a fixed day-month-year pattern with two-digit
                // day and month, whatever the current culture.
                result = dtonly.ToString("dd-MM-yyyy");
            }
            else if (_FieldDescriptor.ACTFieldType == FieldDataType.Time && ofield is DateTime)
            {
                DateTime timevalue = (DateTime)ofield;
                // Time and DateTime fields use the current culture's formatting, so the output
                // changes with the machine's regional settings.
                result = timevalue.ToShortTimeString();
            }
            else if (_FieldDescriptor.ACTFieldType == FieldDataType.DateTime && ofield is DateTime)
            {
                DateTime dt = (DateTime)ofield;
                result = dt.ToString();
            }
            else if (_FieldDescriptor.ACTFieldType == FieldDataType.Decimal && ofield is decimal)
            {
                decimal value_d = (decimal)ofield;
                result = value_d.ToString(":,#.##");
            }
            else if (_FieldDescriptor.ACTFieldType == FieldDataType.Phone && _StringFormat == "dateonly" && ofield is string)
            {
                StringBuilder digits = new StringBuilder();
                foreach (char c in (string)ofield)
                    if (char.IsDigit(c))
                        digits.Append(c);
                result = digits.ToString();
            }
            else
            {
                string value;
                if (ofield == DBNull.Value || ofield == null)
                    value = "";
                else
                    value = ofield.ToString();
                // Non-empty text is passed through ActClass2.remove_RichTextFormating before it is
                // returned.
                if (!string.IsNullOrEmpty(value))
                    result = ActClass2.remove_RichTextFormating(value);
                else
                    result = string.Empty;
            }
            return result;
        }
        public string getField_StringN(Company _Company, string _FieldName)
        {
            CompanyFieldDescriptor FieldDescriptor = getFieldDescriptor(_FieldName);
            return getField_StringN(_Company, FieldDescriptor);
        }
        /// <summary>
        /// Same conversion as getField_String, but it returns null for a null descriptor, a null
        /// company or an empty value, so callers can tell "no value" from text. Dates use the
        /// culture's short date, and there is no phone-digits branch.
        /// </summary>
        public string getField_StringN(Company _Company, CompanyFieldDescriptor _FieldDescriptor)
        {
            object ofield;
            string result;
            if (_FieldDescriptor == null || _Company == null)
                return null;
            ofield = _FieldDescriptor.GetValue(_Company);
            if ((_FieldDescriptor.ACTFieldType == FieldDataType.Date || _FieldDescriptor.ACTFieldType == FieldDataType.AnnualEvent)
                && ofield != null && ofield.GetType() == typeof(DateTime))
            {
                DateTime dtonly = (DateTime)ofield;
                result = dtonly.ToShortDateString();
            }
            else if (_FieldDescriptor.ACTFieldType == FieldDataType.Time && ofield is DateTime)
            {
                DateTime timevalue = (DateTime)ofield;
                result = timevalue.ToShortTimeString();
            }
            else if (_FieldDescriptor.ACTFieldType == FieldDataType.DateTime && ofield is DateTime)
            {
                DateTime dt = (DateTime)ofield;
                result = dt.ToString();
            }
            else if (_FieldDescriptor.ACTFieldType == FieldDataType.Decimal && ofield is decimal)
            {
                decimal value_d = (decimal)ofield;
                result = value_d.ToString(":,#.##");
            }
            else
            {
                string value;
                if (ofield == DBNull.Value || ofield == null)
                    value = "";
                else
                    value = ofield.ToString();
                if (value == null || value.Length == 0)
                    result = null;
                else
                    result = ActClass2.remove_RichTextFormating(value);
            }
            return result;
        }
        public DateTime getField_DateTime(Company _Company, string _FieldName)
        {
            CompanyFieldDescriptor FieldDescriptor = getFieldDescriptor(_FieldName);
            return getField_DateTime(_Company, FieldDescriptor);
        }
        /// <summary>
        /// Unlike the other readers, this one neither checks the descriptor nor catches anything. A
        /// non-null value that is not a DateTime makes the cast throw InvalidCastException.
        /// </summary>
        public DateTime? getField_DateTimeN(Company _Company, string _FieldName)
        {
            CompanyFieldDescriptor fd = this.getFieldDescriptor(_FieldName);
            object val = fd.GetValue(_Company);
            if (val == null || val == DBNull.Value) return null;
            return (DateTime)val;
        }
        /// <summary>
        /// DateTime.MinValue stands for "no value", and also for a string that DateTime.TryParse
        /// (current culture) cannot parse.
        /// </summary>
        public DateTime getField_DateTime(Company _Company, CompanyFieldDescriptor _FieldDescriptor)
        {
            object ofield;
            DateTime result;
            if (_FieldDescriptor == null || _Company == null)
                return DateTime.MinValue;
            ofield = _FieldDescriptor.GetValue(_Company);
            if (ofield == DBNull.Value || ofield == null)
                result = DateTime.MinValue;
            else if (ofield.GetType() == typeof(DateTime))
                result = (DateTime)ofield;
            else if (ofield.GetType() == typeof(string) && DateTime.TryParse(ofield.ToString(), out var parsedDate))
                result = parsedDate;
            else
                result = DateTime.MinValue;
            return result;
        }
        public decimal getField_Decimal(Company _Company, string _FieldName)
        {
            CompanyFieldDescriptor FieldDescriptor = getFieldDescriptor(_FieldName);
            return getField_Decimal(_Company, FieldDescriptor);
        }
        /// <summary>
        /// Returns the value only for Decimal or Currency fields that hold a decimal; every other
        /// case gives 0. A stored zero therefore looks the same as a missing value;
        /// getField_DecimalN returns null instead.
        /// </summary>
        public decimal getField_Decimal(Company _Company, CompanyFieldDescriptor _FieldDescriptor)
        {
            object ofield;
            decimal result = 0;
            if (_FieldDescriptor != null && _Company != null)
            {
                ofield = _FieldDescriptor.GetValue(_Company);
                if ((_FieldDescriptor.ACTFieldType == FieldDataType.Decimal
                    || _FieldDescriptor.ACTFieldType == FieldDataType.Currency)
                    && ofield != null && ofield.GetType() == typeof(decimal))
                    result = (decimal)ofield;
            }
            return result;
        }
        /// <summary>
        /// The phone descriptor is found by a URN built from the company field's table and column
        /// names, prefixed with "urn:companies:". Any failure there, or a missing descriptor,
        /// returns null.
        /// </summary>
        public PhoneNumber getField_Phone(Company _Company, CompanyFieldDescriptor _FieldDescriptor)
        {
            if (_FieldDescriptor == null || _Company == null)
                return null;
            try
            {
                PhoneNumberFieldDescriptor FIELD = ac.actfwk.PhoneManager.GetPhoneNumberFieldDescriptor("urn:companies:" + _FieldDescriptor.TableName + ":" + _FieldDescriptor.ColumnName);
                if (FIELD != null)
                    return (PhoneNumber)(FIELD.GetValue(_Company));
            }
            catch { }
            return null;
        }
        public PhoneNumber getField_Phone(Company _Company, string _FieldName)
        {
            CompanyFieldDescriptor FieldDescriptor = getFieldDescriptor(_FieldName);
            return getField_Phone(_Company, FieldDescriptor);
        }
        public decimal? getField_DecimalN(Company _Company, string _FieldName)
        {
            CompanyFieldDescriptor FieldDescriptor = getFieldDescriptor(_FieldName);
            return getField_DecimalN(_Company, FieldDescriptor);
        }
        public decimal? getField_DecimalN(Company _Company, CompanyFieldDescriptor _FieldDescriptor)
        {
            if (_FieldDescriptor != null && _Company != null)
            {
                object ofield = _FieldDescriptor.GetValue(_Company);
                if ((_FieldDescriptor.ACTFieldType == FieldDataType.Decimal
                    || _FieldDescriptor.ACTFieldType == FieldDataType.Currency)
                    && ofield != null && ofield.GetType() == typeof(decimal))
                    return (decimal)ofield;
            }
            return null;
        }
        public int? getField_IntN(Company _Company, string _FieldName)
        {
            CompanyFieldDescriptor FieldDescriptor = getFieldDescriptor(_FieldName);
            return getField_IntN(_Company, FieldDescriptor);
        }
        /// <summary>
        /// A decimal or currency value is converted with Convert.ToInt32, which rounds half to
        /// even: 2.5 gives 2 and 3.5 gives 4. Values outside the Int32 range throw
        /// OverflowException. An int value is returned as is; anything else gives null.
        /// </summary>
        public int? getField_IntN(Company _Company, CompanyFieldDescriptor _FieldDescriptor)
        {
            if (_FieldDescriptor != null && _Company != null)
            {
                object ofield = _FieldDescriptor.GetValue(_Company);
                if ((_FieldDescriptor.ACTFieldType == FieldDataType.Decimal
                    || _FieldDescriptor.ACTFieldType == FieldDataType.Currency)
                    && ofield != null && ofield.GetType() == typeof(decimal))
                    return Convert.ToInt32(ofield);
                if (ofield != null && ofield.GetType() == typeof(int))
                    return (int)ofield;
            }
            return null;
        }
        public int getField_Int(Company _Company, string _FieldName)
        {
            CompanyFieldDescriptor FieldDescriptor = getFieldDescriptor(_FieldName);
            return getField_Int(_Company, FieldDescriptor);
        }
        /// <summary>
        /// Same conversion as getField_IntN, but 0 stands in for every non-convertible or missing
        /// value.
        /// </summary>
        public int getField_Int(Company _Company, CompanyFieldDescriptor _FieldDescriptor)
        {
            object ofield;
            int result = 0;
            if (_FieldDescriptor != null && _Company != null)
            {
                ofield = _FieldDescriptor.GetValue(_Company);
                if ((_FieldDescriptor.ACTFieldType == FieldDataType.Decimal
                    || _FieldDescriptor.ACTFieldType == FieldDataType.Currency)
                    && ofield != null && ofield.GetType() == typeof(decimal))
                    result = Convert.ToInt32(ofield);
                else if (ofield != null && ofield.GetType() == typeof(int))
                    result = (int)ofield;
            }
            return result;
        }
        #endregion
        #region Set Values
        /// <summary>
        /// A PhoneNumber object given for a phone field is written through the phone descriptor
        /// (same URN form as getField_Phone). Every other value goes to the descriptor overload,
        /// which converts it by field type. Exceptions are rethrown to the caller.
        /// </summary>
        public void setField(Company _Company, string _FieldName, object _FieldValue)
        {
            try
            {
                CompanyFieldDescriptor FIELD = getFieldDescriptor(_FieldName);
                if (FIELD == null)
                    return;
                if (FIELD.ACTFieldType == FieldDataType.Phone && _FieldValue is PhoneNumber)
                {
                    PhoneNumberFieldDescriptor phonefield = actfwk.PhoneManager.GetPhoneNumberFieldDescriptor("urn:companies:" + FIELD.TableName + ":" + FIELD.ColumnName);
                    phonefield.SetValue(_Company, _FieldValue);
                }
                else
                    setField(_Company, FIELD, _FieldValue);
            }
            catch (Exception e)
            {
                throw e;
            }
        }
        /// <summary>
        /// Writes only when the stored value is null. A null value to write is turned into "",
        /// which the descriptor overload then stores as null. Every exception, including an unknown
        /// field, is swallowed.
        /// </summary>
        public void setField_IfBlank(Company _Company, string _FieldName, object _FieldValue)
        {
            object field;
            try
            {
                CompanyFieldDescriptor FIELD = getFieldDescriptor(_FieldName );
                if (FIELD == null)
                    return;
                field = FIELD.GetValue(_Company);
                if (field != null)
                    return;
                if (_FieldValue != null)
                    setField(_Company, FIELD, _FieldValue);
                else
                    setField(_Company, FIELD, "");
            }
            catch
            {
            }
        }
        /// <summary>
        /// Converts the value to the field's Act type and writes it. Null, or anything whose
        /// ToString is empty, clears the field. Every other value is trimmed first. Parse errors
        /// propagate, except in the date branch, which swallows them.
        /// </summary>
        public void setField(Company _Company, CompanyFieldDescriptor _FieldDescriptor, object _FieldValue)
        {
            string value;
            PhoneNumberFieldDescriptor PhoneField;
            string cc;
            DateTime dt;
            bool goodDate;
            if (_FieldDescriptor == null)
                return;
            if (_FieldValue == null || _FieldValue.ToString() == string.Empty)
            {
                _FieldDescriptor.SetValue(_Company, null);
                return;
            }
            value = _FieldValue.ToString().Trim();
            switch (_FieldDescriptor.ACTFieldType)
            {
                case FieldDataType.YesNo:
                    // bool.Parse accepts only "true"/"false" in any case. "yes" or "1" throws
                    // FormatException.
                    _FieldDescriptor.SetValue(_Company, bool.Parse(value));
                    break;
                case FieldDataType.Character:
                case FieldDataType.InitialCaps:
                case FieldDataType.Lowercase:
                case FieldDataType.Uppercase:
                    // Text longer than the field's StringSizeAttribute is cut to that size: with
                    // size 10, "ABCDEFGHIJKL" is stored as "ABCDEFGHIJ". Without the attribute the
                    // full text is stored.
                    StringSizeAttribute fieldsize = (StringSizeAttribute)(_FieldDescriptor.Attributes[typeof(StringSizeAttribute)]);
                    if (fieldsize != null && fieldsize.Size < value.Length)
                        _FieldDescriptor.SetValue(_Company, value.Substring(0, fieldsize.Size));
                    else
                        _FieldDescriptor.SetValue(_Company, (object)value);
                    break;
                case FieldDataType.Number:
                    // An int is stored unchanged, and a decimal is rounded half to even. Any other
                    // value is parsed from its trimmed text after trailing '%' signs are removed,
                    // so "15%" stores 15 and "1.5" throws FormatException.
                    if (typeof(Int32) == _FieldValue.GetType())
                        _FieldDescriptor.SetValue(_Company, _FieldValue);
                    else if (typeof(Decimal) == _FieldValue.GetType())
                        _FieldDescriptor.SetValue(_Company, Convert.ToInt32(_FieldValue));
                    else
                        _FieldDescriptor.SetValue(_Company, Convert.ToInt32(value.TrimEnd(new char[] { '%' })));
                    break;
                case FieldDataType.Decimal:
                case FieldDataType.Currency:
                    // Non-decimal input has every occurrence of the text returned by
                    // ac.getDecimalSeperator() removed, along with "$" and trailing '%', and is
                    // then converted with Convert.ToDecimal in the current culture.
                    if (typeof(Decimal) != _FieldValue.GetType())
                        _FieldDescriptor.SetValue(_Company, (object)Convert.ToDecimal(value.Replace(ac.getDecimalSeperator(), "").Replace("$", "").TrimEnd(new char[] { '%' })));
                    else
                        _FieldDescriptor.SetValue(_Company, _FieldValue);
                    break;
                case FieldDataType.Date:
                case FieldDataType.DateTime:
                case FieldDataType.AnnualEvent:
                    try
                    {
                        // A DateTime other than MinValue is stored directly. Anything else is
                        // parsed from text, and a MinValue result from parseDate counts as
                        // unparsable: the field is given an empty string.
                        if (typeof(DateTime) == _FieldValue.GetType() && (DateTime)_FieldValue != DateTime.MinValue)
                            _FieldDescriptor.SetValue(_Company, _FieldValue);
                        else
                        {
                            dt = ac.parseDate(value);
                            goodDate = dt != DateTime.MinValue;
                            if (goodDate)
                                _FieldDescriptor.SetValue(_Company, dt);
                            else
                                _FieldDescriptor.SetValue(_Company, "");
                        }
                    }
                    catch { }
                    break;
                case FieldDataType.Phone:
                    // The phone descriptor is looked up by table and column joined with a colon.
                    // The company's country name is passed to ac.formatPhone along with the text
                    // to format.
                    PhoneField = actfwk.PhoneManager.GetPhoneNumberFieldDescriptor(_FieldDescriptor.TableName + ":" + _FieldDescriptor.ColumnName);
                    cc = actfwk.PhoneManager.CountryNameFromEntity(_Company);
                    PhoneField.SetValue(_Company, ac.formatPhone(value, cc, false));
                    break;
                default:
                    _FieldDescriptor.SetValue(_Company, (object)value);
                    break;
            }
        }
        #endregion


        #region "func_nextID"
        /// <summary>
        /// Reads the field from companies sorted descending on it and takes the highest value that
        /// parses as an int (a text sort puts "9" above "10", so every value is checked), then
        /// adds one and left-pads. With 41 highest, padding 5 and '0', the result is "00042". No
        /// companies or no parsable value gives _Default + 1. PadLeft never truncates, so longer
        /// numbers come out longer than the padding.
        /// </summary>
        public string nextID(string _FieldName,int _Default,int _PaddingCount, char _PaddingCharacter)
        {
            CompanyList l;
            int id;
            bool parsed;
            bool found = false;
            string result;
            int newId;
            // The sort only decides the order in which companies are read. The loop below still
            // reads every company.
            l = actfwk.Companies.GetCompanies(new SortCriteria[]{
                new SortCriteria(ac.Companies.getFieldDescriptor(_FieldName),ListSortDirection.Descending)});
            id = _Default;
            if (l != null && l.Count > 0)
            {
                foreach (Company company in l)
                {
                    try
                    {
                        string num = ac.Companies.getField_String(company, _FieldName, null);
                        parsed = int.TryParse(num, out int parsedId);
                        // The first parsable value replaces _Default even when it is smaller: with
                        // _Default 100 and a highest stored value of 7, the result is "8" before
                        // padding.
                        if (parsed == true && (!found || parsedId > id))
                        {
                            id = parsedId;
                            found = true;
                        }
                    }
                    catch { }
                }
            }
            newId = id + 1;
            result = newId.ToString().PadLeft(_PaddingCount, _PaddingCharacter);
            return result;
        }
        #endregion
        #region "Look Up"
        /// <summary>
        /// Builds a new array, and resolves the "Name" descriptor again, on every get. The list
        /// lookups below use it to sort their results.
        /// </summary>
        public SortCriteria[] SortBy_CompanyName
        {
            get
            {
                CompanyFieldDescriptor FIELD = this.getFieldDescriptor("Name");
                return new SortCriteria[] { new SortCriteria(FIELD, ListSortDirection.Ascending) };
            }
        }
        public SortCriteria[] SortByCreateDate
        {
            get
            {
                CompanyFieldDescriptor FIELD = this.getFieldDescriptor("Create Date");
                return new SortCriteria[] { new SortCriteria(FIELD, ListSortDirection.Ascending) };
            }
        }
        /// <summary>
        /// Looks up companies whose Name is like the given text and returns the first one in the
        /// lookup's order, or null when none match.
        /// </summary>
        public Company getCompany(string _CompanyName)
        {
            CompanyFieldDescriptor FIELD;
            CompanyList l;
            Company result;
            FIELD = this.getFieldDescriptor("Name");
            l = (CompanyList)actfwk.Lookups.LookupCompaniesReplace(_CompanyName, OperatorEnum.IsLike, FIELD).GetCompanies(null);
            if (l != null && l.Count > 0)
                result = l[0];
            else
                result = null;
            return result;
        }
        public Company getCompany(CompanyFieldDescriptor FIELD, string _CompanyName)
        {
            CompanyList l;
            Company result;
            l = ((CompanyLookup)actfwk.Lookups.LookupCompaniesReplace(_CompanyName, OperatorEnum.IsLike, FIELD)).GetCompanies(null);
            if (l != null && l.Count > 0)
                result = l[0];
            else
                result = null;
            return result;
        }
        /// <summary>
        /// No sort order is passed, so the order of the returned companies is left to the
        /// framework.
        /// </summary>
        public CompanyList getCompanies(CompanyFieldDescriptor FIELD, string _CompanyName)
        {
            return (CompanyList)actfwk.Lookups.LookupCompaniesReplace(_CompanyName, OperatorEnum.IsLike, FIELD).GetCompanies(null);
        }
        /// <summary>
        /// A string that is not a valid GUID throws FormatException in the Guid constructor, and an
        /// empty result throws on l[0]. Both are caught and give null.
        /// </summary>
        public Company getCompanyBy_ID(string _CompanyIDStr)
        {
            try
            {
                Guid _CompanyID = new Guid(_CompanyIDStr);
                CompanyList l = actfwk.Companies.GetCompaniesByID(null, new Guid[] { _CompanyID });
                return l[0];
            }
            catch { }
            return null;
        }
        public Company getCompanyBy_ID(Guid _CompanyID)
        {
            try
            {
                CompanyList l = actfwk.Companies.GetCompaniesByID(null, new Guid[] { _CompanyID });
                return l[0];
            }
            catch { }
            return null;
        }
        /// <summary>
        /// Builds one IsLike criterion per value on the same column, joined by Or, so ["A","B"]
        /// finds companies whose field is like A or like B. An empty array gives null. A null array
        /// throws on values.Length, because this method catches nothing.
        /// </summary>
        public CompanyList getCompanies(string _FieldName, string[] _FieldValues)
        {
            CriteriaColumn col=null;
            List<Criteria> criteria=null;
            string[] values = {};
            int i;
            IComparable comparevalue;
            CompanyList result = null;
            CompanyFieldDescriptor CFD = this.getFieldDescriptor(_FieldName);
            if (CFD == null)
                return null;
            col = actfwk.Lookups.GetCriteriaColumn(CFD);
            if (col == null)
                return null;
            criteria = new List<Criteria>();
            values = _FieldValues;
            for (i = 0; i < values.Length; i++)
            {
                comparevalue = values[i];
                criteria.Add(new Criteria(
                    LogicalOperator.Or, 0, 0,
                    col, OperatorEnum.IsLike,
                    comparevalue
                ));
            }
            if (criteria.Count > 0)
            {
                // The last criterion has nothing after it, so its logical operator is cleared to
                // NotApplicable.
                criteria[criteria.Count - 1].LogicalOperator = LogicalOperator.NotApplicable;
                result = actfwk.Lookups.LookupCompaniesReplace(criteria.ToArray()).GetCompanies(SortBy_CompanyName);
            }
            return result;
        }
        /// <summary>
        /// The date is turned into text with DateTime.ToString, so how the framework reads it
        /// depends on the current culture. Only companies whose Edit Date is strictly greater are
        /// returned.
        /// </summary>
        public CompanyList getCompaniesEditedAfter(DateTime _EditDate)
        {
            CompanyFieldDescriptor FIELD = this.getFieldDescriptor("Edit Date");
            if (FIELD == null)
                return null;
            Criteria[] criteria = new Criteria[] {
                new Criteria(
                    LogicalOperator.NotApplicable, 0, 0,
                    actfwk.Lookups.GetCriteriaColumn(FIELD), OperatorEnum.GreaterThan,
                    _EditDate.ToString()
                )
            };
            return actfwk.Lookups.LookupCompaniesReplace(criteria).GetCompanies(SortBy_CompanyName);
        }
        #endregion "Look Up" 
        /// <summary>
        /// Any failure, including an unknown field name, is caught and gives null, so null does not
        /// tell a lookup error apart from a missing list.
        /// </summary>
        public CompanyList getCompanies(string _FieldName, string _FieldValue)
        {
            try
            {
                CompanyList l=((CompanyLookup)actfwk.Lookups.LookupCompaniesReplace(_FieldValue, OperatorEnum.IsLike, this.getFieldDescriptor(_FieldName))).GetCompanies(SortBy_CompanyName);
                return l;
            }
            catch { }
            return null;
        }
        public CompanyList getCompanies_StartsWith(string _FieldName, string _FieldValue)
        {
            try
            {
                CompanyList l = actfwk.Lookups.LookupCompaniesReplace(_FieldValue, OperatorEnum.StartsWith, this.getFieldDescriptor(_FieldName)).GetCompanies(SortBy_CompanyName);
                return l;
            }
            catch { }
            return null;
        }


        /// <summary>
        /// Update is called before returning, so the caller gets the company after its name has
        /// been saved through that call.
        /// </summary>
        public Company new_Company(string _CompanyName)
        {
            Company c = actfwk.Companies.CreateCompany();
            c.Name = _CompanyName;
            c.Update();
            return c;
        }
        #region "Linked Company"
        /// <summary>
        /// Guid.Empty in CompanyID means the contact has no linked company. A null contact throws
        /// here.
        /// </summary>
        public Company getLinkedCompany(Contact _C)
        {
            if (_C.CompanyID == Guid.Empty)
                return null;
            CompanyList l = actfwk.Companies.GetCompaniesByID(SortBy_CompanyName, new Guid[] { _C.CompanyID });
            if (l != null && l.Count > 0)
                return l[0];
            return null;
        }
        #endregion

        #region "Access Rights"
        /// <summary>
        /// Each accessor is turned into its AccessorType's ToString text, a colon and its Name, and
        /// compared exactly and case-sensitively with "u:" plus the user's display name. No match
        /// gives Accessor.Empty. A null user throws on DisplayName.
        /// </summary>
        public Accessor getAccessorForUser(User _User)
        {
            Accessor[] l;
            string CompareAccessor;
            int i;
            bool found;
            l = ((MutableEntityManager)actfwk.Companies).GetAccessors();
            CompareAccessor = "u:" + _User.DisplayName;
            for (i = 0; i < l.Length; i++)
            {
                string accessor = l[i].AccessorType.ToString() + @":" + l[i].Name;
                found = accessor == CompareAccessor;
                if (found)
                    return l[i];
            }
            return Accessor.Empty;
        }
        /// <summary>
        /// Same matching as getAccessorForUser, but with a "t:" prefix and the team name. A null or
        /// empty name returns Accessor.Empty before the accessors are read.
        /// </summary>
        public Accessor getAccessorForTeam(string _TeamName)
        {
            Accessor[] l;
            string CompareAccessor;
            int i;
            AccessorType accesstype;
            bool found;
            if (string.IsNullOrEmpty(_TeamName))
                return Accessor.Empty;
            l = ((MutableEntityManager)actfwk.Companies).GetAccessors();
            CompareAccessor = @"t:" + _TeamName;
            for (i = 0; i < l.Length; i++)
            {
                accesstype = l[i].AccessorType;
                string accessor = accesstype.ToString()+@":" + l[i].Name;
                found = accessor == CompareAccessor;
                if (found)
                    return l[i];
            }
            return Accessor.Empty;
        }
        /// <summary>
        /// Uses the Team's Name with the same "t:" matching as the string overload. A null team
        /// gives Accessor.Empty.
        /// </summary>
        public Accessor getAccessorForTeam(Team _Team)
        {
            Accessor[] l;
            string CompareAccessor;
            AccessorType accesstype;
            int i;
            bool found;
            if (_Team == null)
                return Accessor.Empty;
            l = ((MutableEntityManager)actfwk.Companies).GetAccessors();
            CompareAccessor = @"t:"+ _Team.Name;
            for (i = 0; i < l.Length; i++)
            {
                accesstype = l[i].AccessorType;
                string st = accesstype.ToString() + @":" + l[i].Name;
                found = st == CompareAccessor;
                if (found)
                    return l[i];
            }
            return Accessor.Empty;
        }
        #endregion "Access Rights"
    }
}
