/*
 * Wraps the Act! framework's company manager so that callers can read, write and search company
 * fields by name rather than by descriptor. Almost every string-named method first resolves a
 * CompanyFieldDescriptor through getFieldDescriptor, which throws when nothing matches, and then
 * delegates to the descriptor overload. The typed readers turn null or mismatched values into
 * fixed defaults (false, "", DateTime.MinValue, zero or null), and setField converts incoming
 * values to the column's data type before writing. The search methods build Lookups criteria and
 * mostly sort by company name, and the accessor methods match "Type:Name" strings against the
 * manager's accessors. Every call goes through the framework reference captured from the parent
 * ActClass2 in the constructor.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;

using Act.UI;
using Act.Framework;
using Act.Framework.Lookups;
using Act.Framework.Companies;
using Act.Framework.Phones;
using Act.Framework.PickLists;
using Act.Framework.Contacts;
using Act.Framework.Activities;
using Act.Shared.Collections;

namespace IxviVex 
{
    public class ActClass_Companies
    {
        public static string MenuURN = "urn:oid/8h2-7w37-dq50-jdm8";

        /// <summary>
        /// Parent helper that supplies the framework, the application, date parsing, phone
        /// formatting and the Companies instance that nextID reads through.
        /// </summary>
        ActClass2 ParentClass;
        ActFramework fwk;
        ActApplication app;

        /// <summary>
        /// Framework and application references are read from the parent once, here; except
        /// getField_Phone, which reads ParentClass.Framework directly, later calls use these stored
        /// references.
        /// </summary>
        public ActClass_Companies(ActClass2 _ActClass2)
        {
            ParentClass = _ActClass2;
            fwk = ParentClass.Framework;
            app = ParentClass.actapp;
        }

        /// <summary>
        /// Resolves a field name in three ways: a name containing a backslash goes straight to the
        /// framework lookup; any other name tries the user description and then a case-insensitive
        /// display-name scan. Every failure ends in the exception at the bottom, never a null
        /// return, except when the backslash lookup itself comes back null.
        /// </summary>
        public CompanyFieldDescriptor getFieldDescriptor(string _FieldName)
        {
            try
            {
                if (_FieldName.IndexOf(@"\") > -1)  // then it's a fully qualified name: table\columnname
                {
                    // Only the case of the second character decides the lookup type: "ABC\DEF" is
                    // treated as a display name and "Abc\def" as a column name. A name that is
                    // just "\" makes the index throw, and the outer catch turns that into the
                    // not-found exception.
                    if (Char.IsUpper(_FieldName[1]))  // from display
                        return fwk.Companies.GetCompanyFieldDescriptor(_FieldName, Act.Framework.MutableEntities.FieldNameType.Display);
                    else  // from column
                        return fwk.Companies.GetCompanyFieldDescriptor(_FieldName, Act.Framework.MutableEntities.FieldNameType.Column);
                }
                else // maybe from existing error reporting field
                {
                    // Failures here are swallowed on purpose, so that the display-name scan below
                    // still runs.
                    try  //  first an explicit check of special field error reporting indexes
                    {
                        CompanyFieldDescriptor CNF = fwk.Companies.GetCompanyFieldDescriptor(_FieldName, Act.Framework.MutableEntities.FieldNameType.UserDescription);
                        if (CNF != null)
                            return CNF;
                    }
                    catch { }

                    // Linear, case-insensitive scan, where the first match in the framework's
                    // order wins. A null name throws at ToLower, and the outer catch converts that
                    // into the not-found exception.
                    CompanyFieldDescriptor[] f = fwk.Companies.GetCompanyFieldDescriptors();  // then look in the fields themselves
                    foreach (CompanyFieldDescriptor p in f)
                        if (_FieldName.ToLower() == p.DisplayName.ToLower())
                            return p; 
                }
            }
            catch { }
            // Reached after any swallowed failure or when no field matched, so callers that test
            // the result for null still have to handle this exception.
            throw new Exception(string.Format(@"Can't find any field named {0}", _FieldName));
        }

        /// <summary>
        /// Column name begins with...  beware!  "Name" will find many!
        /// </summary>
        public CompanyFieldDescriptor getFieldDescriptor_ColumnName_StartsWith(string _FieldName)
        {
            // Returns the first descriptor, in framework order, whose column name begins with the
            // text, ignoring case. An empty string matches the very first descriptor, and no match
            // throws.
            try
            {
                CompanyFieldDescriptor[] f = fwk.Companies.GetCompanyFieldDescriptors();
                foreach (CompanyFieldDescriptor p in f)
                    if (p.ColumnName.ToLower().StartsWith(_FieldName.ToLower()))
                        return p;
            }
            catch { }
            throw new Exception(string.Format(@"Can't find any field named {0}", _FieldName));
        }
        
        /// <summary>
        /// Display name is like "Organization: Name" with a colon:
        /// </summary>
        public CompanyFieldDescriptor getFieldDescriptor_ByDisplayName(string _FieldName)
        {
            try
            {
                // The same second-character rule as getFieldDescriptor picks a display or column
                // lookup. The order differs from getFieldDescriptor in the other branch: the
                // display-name scan runs before the user-description lookup.
                if (_FieldName.IndexOf(@":") > -1)  // then it's a fully qualified name: Organizaiton: Name
                {
                    if (Char.IsUpper(_FieldName[1]))  // from display
                        return fwk.Companies.GetCompanyFieldDescriptor(_FieldName, Act.Framework.MutableEntities.FieldNameType.Display);
                    else  // from column
                        return fwk.Companies.GetCompanyFieldDescriptor(_FieldName, Act.Framework.MutableEntities.FieldNameType.Column);
                }
                else // look in the fields themselves
                {
                    CompanyFieldDescriptor[] f = fwk.Companies.GetCompanyFieldDescriptors();  
                    foreach (CompanyFieldDescriptor p in f)
                        if (_FieldName.ToLower() == p.DisplayName.ToLower())
                            return p;

                    // Reached only when no display name matched; an exception or a null result
                    // here falls through to the not-found exception.
                    try //  then an explicit check of special field error reporting indexes
                    {
                        CompanyFieldDescriptor CNF = fwk.Companies.GetCompanyFieldDescriptor(_FieldName, Act.Framework.MutableEntities.FieldNameType.UserDescription);
                        if (CNF != null)
                            return CNF;
                    }
                    catch { }
                }
            }
            catch { }
            throw new Exception(string.Format(@"Can't find any field named {0}", _FieldName));
        }

        /// <summary>
        /// Returns an empty string rather than null when the descriptor is null. Because
        /// getFieldDescriptor throws on a miss, that happens only when the backslash lookup yields
        /// null. The descriptor overload below returns null instead.
        /// </summary>
        public object getField(Company _Company, string _FieldName)
        {
            CompanyFieldDescriptor f = getFieldDescriptor(_FieldName);
            if (f != null)
                return f.GetValue(_Company);
            else
                return string.Empty;
        }
        public object getField(Company _Company, CompanyFieldDescriptor _CompanyFieldDescriptor)
        {
            if (_CompanyFieldDescriptor != null)
                return _CompanyFieldDescriptor.GetValue(_Company);
            else
                return null;
        }

        /// <summary>
        /// returns false for null field value! not an exception
        /// </summary>
        public bool getField_Bool(Company _Company, string _FieldName)
        {
            CompanyFieldDescriptor FIELD = getFieldDescriptor(_FieldName);
            bool R = getField_Bool(_Company, FIELD);
            return R;
        }
        /// <summary>
        /// Null or DBNull values, a null company or descriptor, and non-string values in
        /// non-Boolean fields all return false, so false cannot tell an empty field from a stored
        /// false.
        /// </summary>
        public bool getField_Bool(Company _Company, CompanyFieldDescriptor _FieldDescriptor)
        {
            if (_FieldDescriptor != null && _Company != null)
            {
                object o = _FieldDescriptor.GetValue(_Company);
                if (o != DBNull.Value && o != null)
                {
                    // Boolean columns are unboxed directly. Any other column type falls through to
                    // the string check below.
                    if (_FieldDescriptor.ACTFieldType == Act.Framework.Database.FieldDataType.Boolean)
                        return (bool)o;

                    // Text values are parsed with bool.TryParse, so "True" or "false" in any case
                    // converts, while "1" or "yes" returns false.
                    if (o.GetType() == typeof(string))
                    {
                        bool x;
                        if (bool.TryParse(o.ToString(), out x))
                            return x;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// returns string or empty if null
        /// </summary>
        public string getField_String(Company _Company, string _FieldName, bool _ReturnListDescription)
        {
            // The plain text value is read first, and the pick list is consulted only to swap it
            // for the matching item's description. Any pick-list error is swallowed, and the plain
            // value is returned.
            CompanyFieldDescriptor FIELD = getFieldDescriptor(_FieldName);
            string StringValue = getField_String(_Company, FIELD);

            try
            {
                PickList PL = fwk.PickLists.GetPickList(FIELD);
                if (_ReturnListDescription && PL != null)
                {
                    PickListItem PLI = PL.Items.FindByStringValue(StringValue, true);
                    // A blank description keeps the stored value, so the caller never gets an
                    // empty string for a value that was present.
                    if (PLI != null && !string.IsNullOrWhiteSpace(PLI.Description))
                        return PLI.Description;
                }
            }
            catch { }
            return StringValue;
        }

        /// <summary>
        /// returns "" not null
        /// for numerics, remove format code from _StringFormat
        /// for datetimes, see help on MSDN for DateTime.ToString()
        /// for phones, formatcode=I  returns only the digits
        /// </summary>
        /// <param name="_StringFormat">See DateTime.ToString() for examples, like "MM/dd/yyyy"</param>
        public string getField_String(Company _Company, string _FieldName, string _StringFormat = null)
        {
            CompanyFieldDescriptor FIELD = getFieldDescriptor(_FieldName);
            string R = getField_String(_Company, FIELD, _StringFormat);
            return R;
        }

        /// <summary>
        /// returns "" if null
        /// </summary>
        /// <param name="_StringFormat">See DateTime.ToString() for examples, like "MM/dd/yyyy"</param>
        public string getField_StringHTML(Company _Company, CompanyFieldDescriptor _FieldDescriptor, string _StringFormat = null)
        {
            // Reuses getField_String, so null values are already "" and never reach the
            // replacement.
            var R = getField_String(_Company, _FieldDescriptor, _StringFormat);

            if (!string.IsNullOrEmpty(R))
            {
                // Full newline sequences become HTML line breaks.
                if (R.Contains(System.Environment.NewLine))
                    R = R.Replace(System.Environment.NewLine, @"<br/>");
                else if (R.Contains(System.Environment.NewLine.Substring(1, 1)))
                    R = R.Replace(@"\n", "<br/>");
            }
            return R;
        }

        /// <summary>
        /// returns "" if null
        /// </summary>
        /// <param name="_StringFormat">See DateTime.ToString() for examples, like "MM/dd/yyyy"</param>
        public string getField_String(Company _Company, CompanyFieldDescriptor _FieldDescriptor, string _StringFormat = null)
        {
            // Dispatches on the field's data type. The first matching branch returns, and only
            // Date and DateTime fields honour _StringFormat.
            if (_FieldDescriptor != null && _Company != null)
            {
                object o = _FieldDescriptor.GetValue(_Company);

                if ((_FieldDescriptor.ACTFieldType == Act.Framework.Database.FieldDataType.Date 
                  || _FieldDescriptor.ACTFieldType == Act.Framework.Database.FieldDataType.DateTime
                    ) && o != null
                    && o.GetType() == typeof(DateTime)
                    )
                {
                    // With no format, "d" gives the current culture's short date pattern; a format
                    // such as "yyyy-MM-dd" turns 5 March 2021 into "2021-03-05".
                    if (string.IsNullOrEmpty(_StringFormat))
                        return ((DateTime)o).ToString("d");
                    else
                        return ((DateTime)o).ToString(_StringFormat);
                }
                
                if (_FieldDescriptor.ACTFieldType == Act.Framework.Database.FieldDataType.Time && o is DateTime)
                    return ((DateTime)o).ToShortTimeString();

                if (_FieldDescriptor.ACTFieldType == Act.Framework.Database.FieldDataType.DateTimeOffset && o is DateTime)
                    return ((DateTime)o).ToString();

                // Decimals always use two fixed decimal places, ignoring _StringFormat: 1234.5
                // becomes "1234.50", with no group separators.
                if (_FieldDescriptor.ACTFieldType == Act.Framework.Database.FieldDataType.Decimal && o is decimal)
                    return ((decimal)o).ToString("f2");

                // Format "I" keeps only the digits of a phone value: "+1 (212) 555-0100" becomes
                // "12125550100". Any other format falls through to the plain text branch.
                if (_FieldDescriptor.ACTFieldType == Act.Framework.Database.FieldDataType.Phone
                    && _StringFormat == @"I"
                    && o != null && o is string)
                {
                    StringBuilder SB = new StringBuilder();
                    string s = (string)o;
                    foreach (char c in s)
                        if (char.IsDigit(c))
                            SB.Append(c);
                    return SB.ToString();
                }
                else
                {
                    // Every other value, including phone fields without "I", goes through
                    // ActClass2.remove_RichTextFormating. Null and DBNull end at the empty-string
                    // return.
                    string s = o != DBNull.Value && o != null 
                        ? o.ToString() : "";
                    
                    if (!string.IsNullOrEmpty(s))
                        return ActClass2.remove_RichTextFormating(s);
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// returns NULL if field is NULL (not "")
        /// </summary>
        public string getField_StringN(Company _Company, string _FieldName)
        {
            CompanyFieldDescriptor FIELD = getFieldDescriptor(_FieldName);
            string R = getField_StringN(_Company, FIELD);
            return R;
        }

        /// <summary>
        /// returns NULL if field is NULL (not "")
        /// </summary>
        public string getField_StringN(Company _Company, CompanyFieldDescriptor _FieldDescriptor)
        {
            // Mirrors getField_String but signals absence with null: a null or DBNull value, or
            // text that is empty, returns null. Dates always use the short date form, and there is
            // no format or phone-digits option.
            if (_FieldDescriptor != null && _Company != null)
            {
                object o = _FieldDescriptor.GetValue(_Company);

                if ((_FieldDescriptor.ACTFieldType == Act.Framework.Database.FieldDataType.DateTime
                    || _FieldDescriptor.ACTFieldType == Act.Framework.Database.FieldDataType.Date)
                    && o != null
                    && o.GetType() == typeof(DateTime)
                    )
                {
                    return ((DateTime)o).ToShortDateString();
                }

                if (_FieldDescriptor.ACTFieldType == Act.Framework.Database.FieldDataType.Time 
                    && o is DateTime)
                    return ((DateTime)o).ToShortTimeString();

                if (_FieldDescriptor.ACTFieldType == Act.Framework.Database.FieldDataType.DateTimeOffset && o is DateTime)
                    return ((DateTime)o).ToString();

                // The else below belongs to this Decimal test, but because each earlier branch
                // returns, every value that reaches it is converted to text.
                if (_FieldDescriptor.ACTFieldType == Act.Framework.Database.FieldDataType.Decimal && o is decimal)
                    return ((decimal)o).ToString("f2");

                else
                {
                    string s = o != DBNull.Value && o != null
                        ? o.ToString() : "";

                    if (!string.IsNullOrEmpty(s))
                        return ActClass2.remove_RichTextFormating(s);
                }
            }
            return null;
        }

        public DateTime getField_DateTime(Company _Company, string _FieldName)
        {
            CompanyFieldDescriptor FIELD = getFieldDescriptor(_FieldName);
            DateTime R = getField_DateTime(_Company, FIELD);
            return R;
        }

        public DateTime? getField_DateTimeN(Company _Company, string _FieldName)
        {
            CompanyFieldDescriptor FIELD = getFieldDescriptor(_FieldName);
            // Unlike the other readers this does not check for a null company, and a
            // non-DateTime value makes the cast throw.
            var value = FIELD.GetValue(_Company);
            if (value == null || value == DBNull.Value)
                return null;
            return (DateTime)value;
        }

        /// <summary>
        /// DateTime values pass through. Text is parsed with DateTime.TryParse under the current
        /// culture, and everything else, including null, becomes DateTime.MinValue.
        /// </summary>
        public DateTime getField_DateTime(Company _Company, CompanyFieldDescriptor _FieldDescriptor)
        {
            if (_FieldDescriptor != null && _Company != null)
            {
                object o = _FieldDescriptor.GetValue(_Company);
                if (o != DBNull.Value && o != null)
                {
                    if (o.GetType() == typeof(DateTime))
                        return (DateTime)o;

                    if (o.GetType() == typeof(string))
                    {
                        DateTime dt;
                        if (DateTime.TryParse(o.ToString(), out dt))
                            return dt;
                    }
                }
            }
            // MinValue is the "no date" sentinel. setField treats a MinValue DateTime the same
            // way, re-parsing its text instead of writing it.
            return DateTime.MinValue;
        }

        public decimal getField_Decimal(Company _Company, string _FieldName)
        {
            CompanyFieldDescriptor FIELD = getFieldDescriptor(_FieldName);
            decimal R = getField_Decimal(_Company, FIELD);
            return R;
        }

        /// <summary>
        /// Only Decimal or Real fields that hold a boxed decimal return a value; anything else
        /// returns zero, so zero cannot tell an empty field from a stored 0.
        /// </summary>
        public decimal getField_Decimal(Company _Company, CompanyFieldDescriptor _FieldDescriptor)
        {
            if (_FieldDescriptor != null && _Company != null)
            {
                object o = _FieldDescriptor.GetValue(_Company);
                if ((_FieldDescriptor.ACTFieldType == Act.Framework.Database.FieldDataType.Decimal
                    || _FieldDescriptor.ACTFieldType == Act.Framework.Database.FieldDataType.Real
                    ) && o != null && o.GetType() == typeof(decimal))
                    return (decimal)o;
            }
            return decimal.Zero;
        }

        /// <summary>
        /// For phone fields, returns .CountryCode, .AreaCode, .DisplayString, etc of PhoneNumber instead of millions of digits.
        /// </summary>
        public PhoneNumber getField_Phone(Company _Company, CompanyFieldDescriptor _FieldDescriptor)
        {
            if (_FieldDescriptor != null && _Company != null)
            {
                try
                {
                    // Phone values are fetched through the PhoneManager descriptor keyed by
                    // "table\column", so the caller gets a PhoneNumber object instead of the raw
                    // text. Any failure, including a cast failure, returns null.
                    PhoneNumberFieldDescriptor PhoneFieldDescriptor = ParentClass.Framework.PhoneManager.GetPhoneNumberFieldDescriptor(string.Format(@"{0}\{1}", _FieldDescriptor.TableName, _FieldDescriptor.ColumnName));
                    if (PhoneFieldDescriptor != null)
                    {
                        PhoneNumber p1 = (PhoneNumber)PhoneFieldDescriptor.GetValue(_Company);
                        return p1;
                    }
                }
                catch
                {
                }
            }
            return null;      
        }


        /// <summary>
        /// For phone fields, returns .CountryCode, .AreaCode, .DisplayString, etc of PhoneNumber instead of millions of digits.
        /// </summary>
        public PhoneNumber getField_Phone(Company _Company, string _FieldName)
        {
            CompanyFieldDescriptor FIELD = getFieldDescriptor(_FieldName);
            PhoneNumber R = getField_Phone(_Company, FIELD);
            return R;
        }

        public decimal? getField_DecimalN(Company _Company, string _FieldName)
        {
            CompanyFieldDescriptor FIELD = getFieldDescriptor(_FieldName);
            decimal? R = getField_DecimalN(_Company, FIELD);
            return R;
        }

        /// <summary>
        /// Same rules as getField_Decimal, but with null in place of zero, so an empty field and a
        /// stored 0 stay distinguishable.
        /// </summary>
        public decimal? getField_DecimalN(Company _Company, CompanyFieldDescriptor _FieldDescriptor)
        {
            if (_FieldDescriptor != null && _Company != null)
            {
                object o = _FieldDescriptor.GetValue(_Company);
                if ((_FieldDescriptor.ACTFieldType == Act.Framework.Database.FieldDataType.Decimal
                    || _FieldDescriptor.ACTFieldType == Act.Framework.Database.FieldDataType.Real)
                    && o != null && o.GetType() == typeof(decimal))
                    return (decimal)o;
            }
            return null; 
        }

        public int? getField_IntN(Company _Company, string _FieldName)
        {
            CompanyFieldDescriptor FIELD = getFieldDescriptor(_FieldName);
            int? R = getField_IntN(_Company, FIELD);
            return R;
        }

        public int? getField_IntN(Company _Company, CompanyFieldDescriptor _FieldDescriptor)
        {
            if (_FieldDescriptor != null && _Company != null)
            {
                object o = _FieldDescriptor.GetValue(_Company);
                // Convert.ToInt32 rounds half to even: 2.5 becomes 2 and 3.5 becomes 4. A decimal
                // outside the int range throws OverflowException, which is not caught here.
                if ((_FieldDescriptor.ACTFieldType == Act.Framework.Database.FieldDataType.Decimal
                    || _FieldDescriptor.ACTFieldType == Act.Framework.Database.FieldDataType.Real )
                    && o != null && o.GetType() == typeof(decimal))
                    return Convert.ToInt32(o);

                // A boxed int is returned whatever the field's declared type.
                if (o != null && o.GetType() == typeof(int))
                    return (int)o;
            }
            return null;
        }

        public int getField_Int(Company _Company, string _FieldName)
        {
            CompanyFieldDescriptor FIELD = getFieldDescriptor(_FieldName);
            int R = getField_Int(_Company, FIELD);
            return R;
        }

        /// <summary>
        /// Same conversion rules as getField_IntN, with 0 in place of null.
        /// </summary>
        public int getField_Int(Company _Company, CompanyFieldDescriptor _FieldDescriptor)
        {
            if (_FieldDescriptor != null && _Company != null)
            {
                object o = _FieldDescriptor.GetValue(_Company);
                if ((_FieldDescriptor.ACTFieldType == Act.Framework.Database.FieldDataType.Decimal
                    || _FieldDescriptor.ACTFieldType == Act.Framework.Database.FieldDataType.Real)
                    && o != null && o.GetType() == typeof(decimal))
                    return Convert.ToInt32(o);

                if (o != null && o.GetType() == typeof(int))
                    return (int)o;
            }
            return 0;
        }

        /// <summary>
        /// Errors, including the not-found exception from getFieldDescriptor, are rethrown to the
        /// caller.
        /// </summary>
        public void setField(Company _Company, string _FieldName, object _FieldValue)
        {
            try
            {
                CompanyFieldDescriptor FIELD = getFieldDescriptor(_FieldName);
                if (FIELD != null)
                {
                    // A ready-made PhoneNumber is written through the phone descriptor as is. Any
                    // other value for a phone field is formatted by the descriptor overload.
                    if (FIELD.ACTFieldType == Act.Framework.Database.FieldDataType.Phone 
                        && _FieldValue is PhoneNumber)
                    {
                        PhoneNumberFieldDescriptor PhoneFieldDescriptor = this.fwk.PhoneManager.GetPhoneNumberFieldDescriptor(string.Format(@"{0}\{1}", FIELD.TableName, FIELD.ColumnName));
                        PhoneFieldDescriptor.SetValue(_Company, _FieldValue);
                    }
                    else
                        setField(_Company, FIELD, _FieldValue);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }            
        }

        /// <summary>
        /// This one doesn't throw exceptions, just returns.
        /// </summary>
        public void setField_IfBlank(Company _Company, string _FieldName, object _FieldValue)
        {
            // Writes only when the stored value is a null reference; DBNull or an empty string
            // counts as filled. Every exception, including an unknown field, is swallowed.
            try
            {
                CompanyFieldDescriptor FIELD = getFieldDescriptor(_FieldName);
                if (FIELD != null)
                {
                    object o = FIELD.GetValue(_Company);
                    if (o == null)
                    {
                        // A null value is passed on as string.Empty, which setField turns back
                        // into a null write.
                        if (_FieldValue != null)
                            setField(_Company, FIELD, _FieldValue);
                        else
                            setField(_Company, FIELD, string.Empty);
                    }
                }
            }
            catch (Exception e) { string test = e.Message; }
        }



        /// <summary>
        /// Converts the value to the column's data type before writing. A null value, or one whose
        /// text is empty, clears the field. setField never calls Company.Update.
        /// </summary>
        public void setField(Company _Company, CompanyFieldDescriptor _FieldDescriptor, object _FieldValue)
        {
            if (_FieldDescriptor == null)
                return;

            if (_FieldValue == null || _FieldValue.ToString() == string.Empty)
            {
                _FieldDescriptor.SetValue(_Company, null);
            }
            else
            {
                // Surrounding whitespace is trimmed before any conversion or truncation, so "
                // Acme " is stored as "Acme".
                string StringValue = _FieldValue.ToString().Trim();
                switch (_FieldDescriptor.ACTFieldType)
                {
                    case Act.Framework.Database.FieldDataType.Boolean:
                        // Boolean.Parse accepts only "True" or "False" in any case; "1" or "yes"
                        // throws FormatException, which is not caught.
                        _FieldDescriptor.SetValue(_Company, Boolean.Parse(StringValue));
                        break;
                    case Act.Framework.Database.FieldDataType.String:
                    case Act.Framework.Database.FieldDataType.Char:
                    case Act.Framework.Database.FieldDataType.VariableChar:
                    case Act.Framework.Database.FieldDataType.LongVariableChar:
                        {
                            // Text longer than the column's StringSizeAttribute is cut to fit:
                            // with a size of 10, "Acme Industries" is stored as "Acme Indus".
                            Act.Framework.MutableEntities.StringSizeAttribute SSA = (Act.Framework.MutableEntities.StringSizeAttribute)_FieldDescriptor.Attributes[typeof(Act.Framework.MutableEntities.StringSizeAttribute)];
                            if (SSA != null && SSA.Size < StringValue.Length)
                                _FieldDescriptor.SetValue(_Company, StringValue.Substring(0, (int)SSA.Size));
                            else
                                _FieldDescriptor.SetValue(_Company, StringValue);

                            break;
                        }
                    case Act.Framework.Database.FieldDataType.Integer:
                        {
                            // An int is written unchanged, and a decimal is rounded half to even.
                            // Other input loses a trailing "%" before Convert.ToInt32, so "45%"
                            // becomes 45, while "4.5" throws FormatException.
                            if (typeof(int) == _FieldValue.GetType())
                                _FieldDescriptor.SetValue(_Company, _FieldValue);
                            else if (typeof(decimal) == _FieldValue.GetType())
                                _FieldDescriptor.SetValue(_Company, Convert.ToInt32(_FieldValue));
                            else
                                _FieldDescriptor.SetValue(_Company, Convert.ToInt32(StringValue.TrimEnd('%')));

                            break;
                        }
                    case Act.Framework.Database.FieldDataType.Real:
                    case Act.Framework.Database.FieldDataType.Decimal:
                        {
                            // A decimal is written unchanged. Text has "$", the current culture's
                            // group separator and a trailing "%" removed, so in en-US "$1,234.50"
                            // becomes 1234.50.
                            if (typeof(decimal) == _FieldValue.GetType())
                                _FieldDescriptor.SetValue(_Company, _FieldValue);
                            else
                                _FieldDescriptor.SetValue(_Company, Convert.ToDecimal(StringValue.Replace("$", "").Replace(System.Globalization.NumberFormatInfo.CurrentInfo.NumberGroupSeparator, "").TrimEnd('%')));

                            break;
                        }
                    case Act.Framework.Database.FieldDataType.Date:
                    case Act.Framework.Database.FieldDataType.DateTime:
                    case Act.Framework.Database.FieldDataType.DateTimeOffset:
                        {
                            IFormatProvider Format = new System.Globalization.CultureInfo("en-US", true);
                            try
                            {
                                // A real DateTime is written directly. A MinValue DateTime, and
                                // any other input, goes through ParentClass.parseDate; exceptions
                                // in this date branch are swallowed, so a bad date leaves the
                                // field unchanged.
                                if (typeof(DateTime) == _FieldValue.GetType() && (DateTime)_FieldValue != DateTime.MinValue)
                                    _FieldDescriptor.SetValue(_Company, _FieldValue);
                                else
                                {
                                    DateTime d = ParentClass.parseDate(StringValue);
                                    if (d != DateTime.MinValue)
                                        _FieldDescriptor.SetValue(_Company, d);
                                    else
                                        _FieldDescriptor.SetValue(_Company, "");  // ''unset'' parameter
                                }

                            }
                            catch { }
                            break;
                        }
                    case Act.Framework.Database.FieldDataType.Phone:
                        // Phone text is formatted by ParentClass.formatPhone, using the country
                        // the PhoneManager reports for this company, before it is written.
                        PhoneNumberFieldDescriptor F = this.fwk.PhoneManager.GetPhoneNumberFieldDescriptor(_FieldDescriptor.TableName + @"\" + _FieldDescriptor.ColumnName);
                        string CountryName = this.fwk.PhoneManager.CountryNameFromEntity(_Company);
                        F.SetValue(_Company, ParentClass.formatPhone(StringValue, CountryName, false));
                        break;
                    // Any other type stores the trimmed text.
                    default:
                        _FieldDescriptor.SetValue(_Company, StringValue);
                        break;
                }
            }
        }

        /// <summary>
        /// Handy for generating an ID number/string.
        /// </summary>
        public string nextID(string _FieldName, int _Default, int _PaddingCount, char _PaddingCharacter )
        {
            // Companies are sorted on the ID field in descending order. Because the sort is on the
            // stored value, text sorts "9" above "10", so every value is checked and the highest
            // int is kept.
            CompanyList C = fwk.Companies.GetCompanies(
                new SortCriteria[] { new SortCriteria(ParentClass.Companies.getFieldDescriptor(_FieldName), ListSortDirection.Descending) }
                );

            // The default is used only when no company has a numeric ID. The first parsed value
            // replaces it even if lower: with _Default 1000 and a single ID "5", the result is
            // "6".
            int newInt = _Default;
            bool found = false;
            if (C != null && C.Count > 0)
            {
                // Blank or non-numeric IDs are skipped.
                foreach (Company p in C)
                {
                    try
                    {
                        string s = ParentClass.Companies.getField_String(p, _FieldName);
                        int parsed;
                        if (int.TryParse(s, out parsed) && (!found || parsed > newInt))
                        {
                            newInt = parsed;
                            found = true;
                        }
                    }
                    catch { }
                }
            }
            
            // Example: if the highest ID is "00042" and the padding is 5 with '0', then 43 becomes
            // "00043". PadLeft never truncates, so longer numbers keep all their digits.
            newInt++;
            string newIDString = newInt.ToString().PadLeft(_PaddingCount, _PaddingCharacter);
            return newIDString;
        }

        /// <summary>
        /// You need exact full name.
        /// </summary>
        public Company getCompany(string _CompanyName)
        {
            // An exact Equals lookup on the "Name" field; with no sort criteria the framework's
            // order decides which match is returned first. Returns null when nothing matches.
            CompanyFieldDescriptor CFD = getFieldDescriptor(@"Name");

            CompanyList L = fwk.Lookups.LookupCompaniesReplace(_CompanyName
                    , OperatorEnum.Equals, CFD).GetCompanies(null);

            if (L != null && L.Count > 0)
                return L[0]; 
            
            return null;
        }

        public Company getCompany(CompanyFieldDescriptor FIELD, string _CompanyName)
        {
            // Same as the name lookup, but on any field the caller supplies.
            CompanyList L = fwk.Lookups.LookupCompaniesReplace(_CompanyName
                    , OperatorEnum.Equals, FIELD).GetCompanies(null);

            if (L != null && L.Count > 0)
                return L[0];

            return null;
        }

        public CompanyList getCompanies(CompanyFieldDescriptor FIELD, string _CompanyName)
        {
            // Returns the whole match list, which may be empty, unsorted by this method.
            CompanyList L = fwk.Lookups.LookupCompaniesReplace(_CompanyName
                    , OperatorEnum.Equals, FIELD).GetCompanies(null);

            return L;
        }

        /// <summary>
        /// No error.  Use Guid.ToString().
        /// </summary>
        public Company getCompanyBy_ID(string _CompanyIDStr)
        {
            // Any exception, such as a malformed Guid string or a lookup that finds nothing,
            // yields null instead of propagating.
            try
            {
                Guid CompanyID = new Guid(_CompanyIDStr);
                CompanyList Rs = fwk.Companies.GetCompaniesByID(null, new Guid[] { CompanyID });
                return Rs[0];
            }
            catch {  return null; }
        }

        /// <summary>
        /// No error.
        /// </summary>
        public Company getCompanyBy_ID(Guid _CompanyID)
        {
            try
            {
                CompanyList Rs = fwk.Companies.GetCompaniesByID(null, new Guid[] { _CompanyID });
                return Rs[0];
            }
            catch { return null; }
        }

        /// <summary>
        /// Builds one Equals criterion per value. Unlike getCompanies with a single value, this
        /// method lets the not-found exception from getFieldDescriptor propagate. An empty array
        /// returns null.
        /// </summary>
        public CompanyList getCompanies(string _FieldName, string[] _FieldValues)
        {
            CompanyFieldDescriptor CFD = getFieldDescriptor(_FieldName);

            if (CFD != null)
            {
                CriteriaColumn t = fwk.Lookups.GetCriteriaColumn(CFD);
                if (t != null)
                {
                    List<Criteria> cl = new List<Criteria>();
                    foreach (string s in _FieldValues)
                        cl.Add(new Criteria(LogicalOperator.Or, 0, 0, t, OperatorEnum.Equals, s));

                    if (cl.Count > 0)
                    {
                        // Every criterion but the last carries Or; the last one is switched to And
                        // before the lookup runs.
                        cl[cl.Count - 1].LogicalOperator = LogicalOperator.And;
                        return fwk.Lookups.LookupCompaniesReplace(cl.ToArray()).GetCompanies(SortBy_CompanyName);
                    }
                }
            }
            return null;
        }

        public CompanyList getCompaniesEditedAfter(DateTime _EditDate)
        {
            // The lookup is built on the "Edit Date" field and compares it against the date's
            // string form.
            CompanyFieldDescriptor LastUpdateField = getFieldDescriptor(@"Edit Date");

            if (LastUpdateField != null)
            {
                // GreaterThanOrEqual includes companies edited exactly at _EditDate. The date is
                // compared as its current-culture ToString text.
                Criteria[] c = new Criteria[]
                {
                    new Criteria(LogicalOperator.And, 0, 0,
                        fwk.Lookups.GetCriteriaColumn(LastUpdateField),
                        OperatorEnum.GreaterThanOrEqual, _EditDate.ToString())
                };
                return fwk.Lookups.LookupCompaniesReplace(c).GetCompanies(SortBy_CompanyName);
            }
            return null;
        }

        public CompanyList getCompanies(string _FieldName, string _FieldValue)
        {
            // Every failure, including an unknown field name, returns null instead of throwing.
            try
            {
                return fwk.Lookups.LookupCompaniesReplace(
                    _FieldValue
                    , OperatorEnum.Equals, getFieldDescriptor(_FieldName)
                    ).GetCompanies(SortBy_CompanyName);
            }
            catch { }
            return null;
        }

        public CompanyList getCompanies_StartsWith(string _FieldName, string _FieldValue)
        {
            try
            {
                // Same as getCompanies, but it matches values that begin with _FieldValue.
                return fwk.Lookups.LookupCompaniesReplace(
                    _FieldValue
                    , OperatorEnum.StartsWith, getFieldDescriptor(_FieldName)
                    ).GetCompanies(SortBy_CompanyName);
            }
            catch { }
            return null;
        }

        public Company new_Company(string _CompanyName)
        {
            Company C = fwk.Companies.CreateCompany();
            C.Name = _CompanyName;
            // Update is called once, after Name is set; fields written later through setField are
            // not followed by an Update here.
            C.Update();
            return C;
        }

        public SortCriteria[] SortBy_CompanyName
        {
            get
            {
                // Resolves the "Name" descriptor and builds a new array on every read, so each use
                // repeats the field lookup and throws if no field matches.
                CompanyFieldDescriptor SortByField = getFieldDescriptor("Name");
                SortCriteria[] s = new SortCriteria[] { new SortCriteria(SortByField, ListSortDirection.Ascending) };
                return s;
            }
        }
        public SortCriteria[] SortByCreateDate
        {
            get
            {
                // Same pattern as SortBy_CompanyName, for the "Create Date" field.
                SortCriteria[] s = new SortCriteria[] { 
                    new SortCriteria(
                        getFieldDescriptor(@"Create Date")
                        , ListSortDirection.Ascending) };
                return s;
            }
        }

        /// <summary>
        /// Convenient method for returning the only company for any contact.
        /// Note, returns separate object instance each time.
        /// </summary>
        public Company getLinkedCompany(Contact _C)
        {
            Company cmp = null;
            // A contact with no company link (Guid.Empty) returns null without a lookup. A null
            // contact throws here.
            if (_C.CompanyID != Guid.Empty)
            {
                CompanyList L = this.fwk.Companies.GetCompaniesByID(this.SortBy_CompanyName, new Guid[] { _C.CompanyID });
                if (L != null && L.Count > 0)
                    return L[0];
            }
            return cmp;
        }

        public Act.Framework.MutableEntities.Accessor getAccessorForUser(Act.Framework.Users.User _User)
        {
            Act.Framework.MutableEntities.Accessor[] acc = ((Act.Framework.MutableEntities.MutableEntityManager)this.fwk.Companies).GetAccessors();

            // Accessors are matched by the exact, case-sensitive text "AccessorType:Name", so a
            // user shown as "Sales Rep" must appear as "User:Sales Rep". Accessor.Empty is
            // returned when none matches.
            string UserAccessKey = @"User:" + _User.DisplayName;
            for (int i = 0; i < acc.Length; i++)
            {
                if (acc[i].AccessorType.ToString() + @":" + acc[i].Name == UserAccessKey)
                    return acc[i];
            }
            return Act.Framework.MutableEntities.Accessor.Empty;
        }

        public Act.Framework.MutableEntities.Accessor getAccessorForTeam(string _TeamName)
        {
            // An empty or null team name returns Accessor.Empty without reading any accessors.
            if (!string.IsNullOrEmpty(_TeamName))
            {
                Act.Framework.MutableEntities.Accessor[] acc = ((Act.Framework.MutableEntities.MutableEntityManager)this.fwk.Companies).GetAccessors();

                string UserAccessKey = @"Team:" + _TeamName;
                for (int i = 0; i < acc.Length; i++)
                {
                    if (acc[i].AccessorType.ToString() + @":" + acc[i].Name == UserAccessKey)
                        return acc[i];
                }
            }
            return Act.Framework.MutableEntities.Accessor.Empty;
        }

        public Act.Framework.MutableEntities.Accessor getAccessorForTeam(Act.Framework.Teams.Team _Team)
        {
            // A null team returns Accessor.Empty. Otherwise the team's Name is matched exactly as
            // in the string overload.
            if (_Team != null)
            {
                Act.Framework.MutableEntities.Accessor[] acc = ((Act.Framework.MutableEntities.MutableEntityManager)this.fwk.Companies).GetAccessors();

                string UserAccessKey = @"Team:" + _Team.Name;
                for (int i = 0; i < acc.Length; i++)
                {
                    if (acc[i].AccessorType.ToString() + @":" + acc[i].Name == UserAccessKey)
                        return acc[i];
                }
            }
            return Act.Framework.MutableEntities.Accessor.Empty;
        }
    }
}
