/*
 * Reads, writes and queries contact records through the Act.Framework contact API, keyed by field
 * names that callers pass as strings. Each string-named overload first resolves a
 * ContactFieldDescriptor through getFieldDescriptor, which returns a descriptor or throws, and
 * then hands off to the descriptor overload that does the work. Typed readers turn missing or
 * mismatched values into fixed defaults (false, 0, DateTime.MinValue, empty text), or into null
 * for the N variants. setField converts incoming objects and strings to the field's ACTFieldType
 * before storing them. Lookups build Criteria arrays sorted by the SortBy properties, and the
 * accessor helpers compare "Type:Name" strings. Calls go through the actfwk field and several also
 * through ac, so both must be set before the class is used.
 */
using Act.Framework;
using Act.Framework.Activities;
using Act.Framework.Companies;
using Act.Framework.ComponentModel;
using Act.Framework.Contacts;
using Act.Framework.Database;
using Act.Framework.Lookups;
using Act.Framework.MutableEntities;
using Act.Framework.PickLists;
using Act.Framework.Phones;
using Act.Framework.Teams;
using Act.Framework.Users;
using Act.Shared.Collections;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Text;

namespace IxviVex
{
    /// <summary>
    /// Holds no per-contact state: every method takes the Contact it works on, so one instance can
    /// serve any number of records.
    /// </summary>
    public class ActClass_Contacts
    {
        #region Get_GivenNames

        /// <summary>
        /// Treats the given names as whatever precedes the last name in FullName, removed by length
        /// rather than by matching text. FullName "Mary Ann Smith" with LastName "Smith" keeps the
        /// first 14 - 5 = 9 characters, "Mary Ann ", which Trim turns into "Mary Ann". A blank
        /// FullName yields "", a blank LastName returns the whole FullName, and a LastName longer
        /// than FullName makes Substring throw.
        /// </summary>
        public string Get_GivenNames(Contact c)
        {
            string r = "";
            bool gotFullName = !string.IsNullOrWhiteSpace(c.FullName);
            if (!gotFullName)
            {
                r = "";
            }
            else
            {
                bool gotLastName = !string.IsNullOrWhiteSpace(c.LastName);

                if (!gotLastName)
                {
                    r = c.FullName;
                }
                else
                {
                    if (c.FullName == c.LastName)
                    {
                        r = "";
                    }
                    else
                    {
                        r = c.FullName.Substring(0, c.FullName.Length - c.LastName.Length).Trim();
                    }
                }
            }         
            return r;
        }

        #endregion Get_GivenNames

        public static string MenuURN = "EMP.EMP_Salon.Menu";
        private ActClass2 ac;
        /// <summary>
        /// Framework handle behind the descriptor lookups, value reads, queries and accessor calls
        /// in this class; getField_Phone and IsUserMyRecord reach the framework through ac.actfwk
        /// instead.
        /// </summary>
        private ActFramework actfwk;

        /// <summary>
        /// Resolves a field in up to three passes and throws when all of them fail. A
        /// case-insensitive scan of every descriptor's DisplayName wins first, even when the dotted
        /// lookup has already found something. The dotted result is used only when the scan finds
        /// nothing, and a lookup by MemberName is the last resort. Unlike
        /// getFieldDescriptor(string), exceptions from the dotted lookups are not caught here.
        /// </summary>
        public ContactFieldDescriptor getFieldDescriptor_ByDisplayName(string _FieldName)
        {
            ContactFieldDescriptor cfd = null;
            if (_FieldName.IndexOf(".") > -1)
            {
                // Only names containing "." reach this test, and the character at index 1 picks
                // the overload: uppercase goes to the obsolete overload with 0, anything else is
                // looked up by display name.
                Boolean custom = char.IsUpper(_FieldName[1]); //Determines whether it is a custom field
                if (custom)
                {
#pragma warning disable CS0618 // Type or member is obsolete
                    cfd = (ContactFieldDescriptor)actfwk.Contacts.GetContactFieldDescriptor(_FieldName, 0);
#pragma warning restore CS0618 // Type or member is obsolete
                }
                else
                {
                    cfd = actfwk.Contacts.GetContactFieldDescriptor(_FieldName, FieldNameType.DisplayName);
                }
            }

            try
            {
                // ToLower uses the current culture, so "birth date" matches a descriptor displayed
                // as "Birth Date". Any exception during the scan is swallowed, and the later
                // passes still run.
                foreach (ContactFieldDescriptor f in actfwk.Contacts.GetContactFieldDescriptors())
                {
                    if (_FieldName.ToLower() == f.DisplayName.ToLower())
                    {
                        return f;
                    }
                }
            }
            catch { }

            if (cfd != null) return cfd;

            try
            {
                // Last pass before the exception below. A failure here is swallowed, so the caller
                // always sees the same "cannot be found" message.
                cfd = actfwk.Contacts.GetContactFieldDescriptor(_FieldName, FieldNameType.MemberName);
                if (cfd != null)
                    return cfd;
            }
            catch { }
            
            throw new Exception(String.Format("Field Descriptor Cannot Be Found For {0}", _FieldName));
        }

        /// <summary>
        /// Tries _RealName through getFieldDescriptor first. Any exception from that sends the
        /// search to the display name, with everything up to and including the first "." dropped,
        /// so "Contact.Birth Date" is searched as "Birth Date". If that search also fails, the
        /// exception from getFieldDescriptor_ByDisplayName reaches the caller.
        /// </summary>
        public ContactFieldDescriptor getFieldDescriptor(string _RealName, string _DisplayName)
        {
            try { return getFieldDescriptor(_RealName); } catch { }
            if (_DisplayName.Contains(".")) _DisplayName = _DisplayName.Substring(_DisplayName.IndexOf('.') + 1);
            return getFieldDescriptor_ByDisplayName(_DisplayName);
        }

        /// <summary>
        /// Returns a descriptor or throws, never null, so the string-named readers and writers turn
        /// an unknown name into an exception rather than a default value. A dotted name is tried
        /// with the direct lookups first and returned as soon as one succeeds. Otherwise the first
        /// descriptor whose DisplayName matches case-insensitively is used. Any exception,
        /// including one from the framework lookups, is swallowed and replaced by one exception
        /// whose message names only the field.
        /// </summary>
        public ContactFieldDescriptor getFieldDescriptor(string _FieldName)
        {            
            try
            {
                ContactFieldDescriptor cfd = null;
                if (_FieldName.IndexOf(".") > -1)
                {
                    if (char.IsUpper(_FieldName[1])) //Detects if it is a custom field
                    {
#pragma warning disable CS0618 // Type or member is obsolete
                        cfd = actfwk.Contacts.GetContactFieldDescriptor(_FieldName, 0);
#pragma warning restore CS0618 // Type or member is obsolete
                    }
                    else
                    {
                        cfd = actfwk.Contacts.GetContactFieldDescriptor(_FieldName, FieldNameType.DisplayName);
                    }
                }
                if (cfd != null) return cfd;

                foreach (ContactFieldDescriptor f in actfwk.Contacts.GetContactFieldDescriptors())
                {
                    if (_FieldName.ToLower() == f.DisplayName.ToLower())
                    {
                        return f;
                    }
                }
            }
            catch
            {
            }

            throw new Exception((String.Format("Field Descriptor Cannot Be Found For {0}", _FieldName)));
        }

        /// <summary>
        /// Searches only the secondary contact descriptors, by case-insensitive DisplayName, and
        /// returns the first match. A miss, or any exception while scanning, ends in the "not
        /// found" exception.
        /// </summary>
        public ContactFieldDescriptor getSecondaryContactFieldDescriptor(string _FieldName)
        {
            try
            {
                ContactFieldDescriptor[] cfds = actfwk.Contacts.GetSecondaryContactFieldDescriptors();

                for (int i = 0; i < cfds.Length; i++)
                {
                    ContactFieldDescriptor CFD = cfds[i];

                    bool pass = (_FieldName.ToLower() == CFD.DisplayName.ToLower());

                    if (pass)
                        return CFD;
                }
            }
            catch
            {}
            
            throw new Exception(String.Format("Secondary Contact Field Descriptor Not Found For {0}", _FieldName));

        }

        /// <summary>
        /// Returns the stored value as the framework gives it, with no conversion, so callers may
        /// see DBNull.Value, null or a typed object. An unknown name throws from
        /// getFieldDescriptor.
        /// </summary>
        public object getField
            (Contact _Contact, String _FieldName)
        {
            object r;
            ContactFieldDescriptor cfd = getFieldDescriptor(_FieldName);

            if (cfd != null)
            {
                r = cfd.GetValue(_Contact);
            }
            else
            {
                r = string.Empty;
            }

            return r;
        }

        /// <summary>
        /// Does the same raw read with a descriptor the caller already holds, which skips the name
        /// lookup; a null descriptor gives null.
        /// </summary>
        public object getField
            (Contact _Contact, ContactFieldDescriptor _FieldDescriptor)
        {
            object r;
            if (_FieldDescriptor != null)
            {
                r = _FieldDescriptor.GetValue(_Contact);
            }
            else
            {
                r = null;
            }

            return r;
        }

        /// <summary>
        /// Resolves the name first, so an unknown field throws instead of reading as false. The
        /// other string-named typed readers follow the same pattern.
        /// </summary>
        public Boolean getField_Bool(Contact _Contact, String _FieldName)
        {
            ContactFieldDescriptor c = getFieldDescriptor(_FieldName);
            return getField_Bool(_Contact, c);
        }

        /// <summary>
        /// Yields true only for a stored true. A Boolean field's value is cast directly, and a
        /// string value counts when Boolean.TryParse reads it ("True", " false " and the like, in
        /// any case). Anything else is false: null, DBNull.Value, a number, unparseable text such
        /// as "yes", a null contact or a null descriptor.
        /// </summary>
        public Boolean getField_Bool(Contact _Contact, ContactFieldDescriptor _FieldDescriptor)
        {
            object o;
            Boolean s;
            if (_FieldDescriptor != null && _Contact != null)
            {
                o = _FieldDescriptor.GetValue(_Contact);
                if (o != null && o != DBNull.Value)
                {
                    if (_FieldDescriptor.ACTFieldType == FieldDataType.Boolean)
                    {
                        s = (Boolean)o;
                    }
                    else if (o.GetType() == typeof(string))
                    {
                        if (Boolean.TryParse(o.ToString(), out bool b))
                            s = b;
                        else
                            s = false;
                    }
                    else
                    {
                        s = false;
                    }
                }
                else
                {
                    s = false;
                }
            }
            else
            {
                s = false;
            }
            return s;
        }

        /// <summary>
        /// Maps the same true/false decision to caller-supplied strings, such as "Yes" and "No" for
        /// display. A failed TryParse writes false to result, so unparseable text ends on
        /// _FalseValue, as do null and DBNull values.
        /// </summary>
        public string getField_Bool(Contact _Contact, ContactFieldDescriptor _FieldDescriptor, string _TrueValue, string _FalseValue)
        {
            Boolean result = false;
            object o;
            if (_FieldDescriptor != null && _Contact != null)
            {
                o = _FieldDescriptor.GetValue(_Contact);
                if (o != DBNull.Value && o != null)
                {
                    if ((_FieldDescriptor).ACTFieldType == FieldDataType.Boolean)
                    {
                        result = (Boolean)o;
                    }
                    else if (o.GetType() == typeof(String))
                        Boolean.TryParse(o.ToString(), out result);
                }
            }
            return result ? _TrueValue : _FalseValue;
        }

        public DateTime getField_DateTime(Contact _Contact, String _FieldName)
        {
            ContactFieldDescriptor c = getFieldDescriptor(_FieldName);
            return getField_DateTime(_Contact, c);
        }

        /// <summary>
        /// DateTime.MinValue is the "no date" answer for every failure: a null contact or
        /// descriptor, null or DBNull.Value, a non-date type, or text that DateTime.TryParse cannot
        /// read. Callers must compare against MinValue rather than test for null; getField_String
        /// shows the same MinValue as empty text for Date fields.
        /// </summary>
        public DateTime getField_DateTime(Contact _Contact, ContactFieldDescriptor _FieldDescriptor)
        {
            object o;
            DateTime t;
            bool validDate;
            if (_FieldDescriptor != null && _Contact != null)
            {
                o = _FieldDescriptor.GetValue(_Contact);
                if (o != DBNull.Value && o != null)
                {
                    if (o.GetType() == typeof(DateTime))
                    {
                        t = (DateTime)o;
                    }
                    else
                        if (o.GetType() == typeof(string))
                    {
                        // DateTime.TryParse uses the current culture, so the day-month order of
                        // text dates depends on the machine's regional settings.
                        validDate = DateTime.TryParse(o.ToString(), out DateTime d);
                        if (validDate)
                            t = d;
                        else
                            t = DateTime.MinValue;
                    }
                    else
                        t = DateTime.MinValue;
                }
                else
                {
                    t = DateTime.MinValue;
                }
            }
            else
                t = DateTime.MinValue;
            return t;
        }

        public DateTime? getField_DateTimeN(Contact _Contact, String _FieldName)
        {
            ContactFieldDescriptor c = getFieldDescriptor(_FieldName);
            return getField_DateTimeN(_Contact, c);
        }

        /// <summary>
        /// Nullable twin of getField_DateTime with the same conversions, returning null wherever
        /// that method returns MinValue. A stored MinValue still comes back as a value, not as
        /// null.
        /// </summary>
        public DateTime? getField_DateTimeN(Contact _Contact, ContactFieldDescriptor _FieldDescriptor)
        {
            DateTime? dr;
            object o;
            DateTime t;
            if (_FieldDescriptor != null && _Contact != null)
            {
                o = _FieldDescriptor.GetValue(_Contact);
                if (o != DBNull.Value && o != null)
                {
                    if (o.GetType() == typeof(DateTime))
                    {
                        dr = (DateTime)o;
                    }
                    else
                    if (o.GetType() == typeof(string))
                    {
                        if (DateTime.TryParse(o.ToString(), out t))
                            dr = t;
                        else
                            dr = null;
                    }
                    else
                        dr = null;
                }
                else
                {
                    dr = null;
                }
            }
            else
                dr = null;
            return dr;
        }

        public decimal getField_Decimal(Contact _Contact, String _FieldName)
        {
            ContactFieldDescriptor c = getFieldDescriptor(_FieldName);
            return getField_Decimal(_Contact, c);
        }

        /// <summary>
        /// Reads a decimal only when the field type and the value type agree. A decimal value from
        /// a Currency or Decimal field is returned as is, and an int value from an Integer field is
        /// converted exactly (7 gives 7m). Every other combination returns 0, for example a text
        /// field holding "12.50". A 0 result therefore cannot tell an empty field from a stored
        /// zero; getField_DecimalN can.
        /// </summary>
        public decimal getField_Decimal(Contact _Contact, ContactFieldDescriptor _FieldDescriptor)
        {
            object o;
            Decimal result;
            if (_FieldDescriptor != null && _Contact != null)
            {
                o = _FieldDescriptor.GetValue(_Contact);
                if (((((DBFieldDescriptor)_FieldDescriptor).ACTFieldType == FieldDataType.Currency) ||
                    (((DBFieldDescriptor)_FieldDescriptor).ACTFieldType == FieldDataType.Decimal)) &&
                    o != null && (o.GetType() == typeof(Decimal)))
                {
                    result = (Decimal)o;
                }
                else if (((DBFieldDescriptor)_FieldDescriptor).ACTFieldType == FieldDataType.Integer && o != null && o is int)
                {
                    result = Convert.ToDecimal(o);
                }
                else
                {
                    result = 0;
                }
            }
            else
            {
                result = 0;
            }
            return result;
        }

        public Decimal? getField_DecimalN(Contact _Contact, String _FieldName)
        {
            ContactFieldDescriptor c = getFieldDescriptor(_FieldName);
            return getField_DecimalN(_Contact, c);
        }

        /// <summary>
        /// Applies the same type rules as getField_Decimal, but a mismatch, null, DBNull.Value or a
        /// missing contact or descriptor gives null instead of 0.
        /// </summary>
        public Decimal? getField_DecimalN(Contact _Contact, ContactFieldDescriptor _FieldDescriptor)
        {
            Decimal? r;
            object o;
            if (_FieldDescriptor != null && _Contact != null)
            {
                o = _FieldDescriptor.GetValue(_Contact);
                if (((((DBFieldDescriptor)_FieldDescriptor).ACTFieldType == FieldDataType.Currency) ||
                    (((DBFieldDescriptor)_FieldDescriptor).ACTFieldType == FieldDataType.Decimal)) &&
                    o != null && (o.GetType() == typeof(Decimal)))
                {
                    r = (Decimal)o;
                }
                else if (((DBFieldDescriptor)_FieldDescriptor).ACTFieldType == FieldDataType.Integer && o != null && o is int)
                {
                    r = Convert.ToDecimal(o);
                }
                else
                {
                    r = null;
                }
            }
            else
                r = null;
            return r;
        }

        public int getField_Int(Contact _Contact, String _FieldName)
        {
            ContactFieldDescriptor c = getFieldDescriptor(_FieldName);
            return getField_Int(_Contact, c);
        }

        /// <summary>
        /// Accepts an int as stored, or a decimal passed through Convert.ToInt32, which rounds half
        /// to even: 2.5 gives 2, 3.5 gives 4 and 2.6 gives 3. A decimal outside the int range
        /// throws OverflowException. The field type is not consulted, so any field holding an int
        /// or a decimal works, and all other values give 0.
        /// </summary>
        public int getField_Int(Contact _Contact, ContactFieldDescriptor _FieldDescriptor)
        {
            object o;
            int result;
            if (_FieldDescriptor != null && _Contact != null)
            {
                o = _FieldDescriptor.GetValue(_Contact);
                if (o != null && o.GetType() == typeof(int))
                    result = (int)o;
                else if (o != null && o.GetType() == typeof(Decimal))
                {
                    result = Convert.ToInt32((Decimal)o);
                }
                else
                {
                    result = 0;
                }
            }
            else
            {
                result = 0;
            }
            return result;
        }

        public int? getField_IntN(Contact _Contact, String _FieldName)
        {
            ContactFieldDescriptor c = getFieldDescriptor(_FieldName);
            return getField_IntN(_Contact, c);
        }

        /// <summary>
        /// Nullable form of getField_Int with the same rounding and overflow behaviour; values that
        /// are neither int nor decimal give null.
        /// </summary>
        public int? getField_IntN(Contact _Contact, ContactFieldDescriptor _FieldDescriptor)
        {
            int? r;
            object o;
            if (_FieldDescriptor != null && _Contact != null)
            {
                o = _FieldDescriptor.GetValue(_Contact);
                if ((o != null && (o.GetType() == typeof(int))))
                {
                    r = (int)o;
                }
                else if ((o != null && (o.GetType() == typeof(Decimal))))
                {
                    r = Convert.ToInt32((Decimal)o);
                }
                else
                {
                    r = null;
                }
            }
            else
                r = null;
            return r;
        }

        /// <summary>
        /// With _ReturnListDescription false this is just the formatted value. With it true, the
        /// value is looked up in the field's pick list, and the matching item's Description is
        /// returned when it is not blank. The plain value comes back instead for a field without a
        /// pick list, no matching item, a blank description or any exception in the pick-list
        /// lookup. The descriptor lookup sits outside the try, so an unknown field name still
        /// throws.
        /// </summary>
        public string getField_String(Contact _Contact, string _FieldName, bool _ReturnListDescription)
        {
            ContactFieldDescriptor c;
            string s, r;
            c = getFieldDescriptor(_FieldName);
            s = getField_String(_Contact, c, null);
            if (!_ReturnListDescription) return s;
            PickList p;
            try
            {
                p = actfwk.PickLists.GetPickList((DBFieldDescriptor)c);
                if (p != null)
                {
                    PickListItem pli = p.Items.FindByStringValue(s, true);
                    if (pli == null || string.IsNullOrWhiteSpace(pli.Description))
                    {
                        r = s;
                    }
                    else
                    {
                        r = pli.Description;
                    }
                }
                else
                {
                    r = s;
                }
            }
            catch
            {
                r = s;
            }
            return r;
        }

        /// <summary>
        /// Plain formatted read. _StringFormat is passed through and only changes the result for
        /// phone fields given "numberonly".
        /// </summary>
        public string getField_String(Contact _Contact, string _FieldName, string _StringFormat = null)
        {
            ContactFieldDescriptor c = getFieldDescriptor(_FieldName);
            return getField_String(_Contact, c, _StringFormat);
        }

        /// <summary>
        /// Turns each Environment.NewLine sequence in the formatted value into "&lt;br /&gt;", so
        /// two consecutive line breaks become two tags. A lone "\n" is left as it is when NewLine
        /// is "\r\n".
        /// </summary>
        public string getField_StringHTML(Contact _Contact, ContactFieldDescriptor _FieldDescriptor, string _StringFormat = null)
        {
            string s;
            string r = getField_String(_Contact, _FieldDescriptor, _StringFormat);
            if (!string.IsNullOrEmpty(r))
            {
                if (r.Contains(Environment.NewLine))
                {
                    r = r.Replace(Environment.NewLine, "<br />");
                }
                else if (r.Contains(Environment.NewLine + Environment.NewLine))
                {
                    r = r.Replace(Environment.NewLine + Environment.NewLine, "<br />");
                }
            }
            s = r;
            return s;
        }

        /// <summary>
        /// Returns the first descriptor, in the order GetContactFieldDescriptors gives them, whose
        /// ColumnName starts with _FieldName ignoring case. A short prefix can therefore hit a
        /// different column than intended when several columns share it. Exceptions while scanning
        /// are swallowed. When nothing matches, the name goes to getFieldDescriptor, which throws
        /// if that lookup also fails.
        /// </summary>
        public ContactFieldDescriptor getFieldDescriptor_ColumnName_StartsWith(string _FieldName)
        {
            ContactFieldDescriptor cfd;

            try
            {
                ContactFieldDescriptor[] cfds = actfwk.Contacts.GetContactFieldDescriptors();

                for (int i = 0; i < cfds.Length; i++)
                {
                    ContactFieldDescriptor CFD = cfds[i];
                    bool pass = ((DBFieldDescriptor)CFD).ColumnName.ToLower().StartsWith(_FieldName.ToLower());

                    if (pass)
                    {
                        return CFD;
                    }
                }
            }
            catch
            { }
            cfd = getFieldDescriptor(_FieldName);
            return cfd;
        }

        /// <summary>
        /// Formats the value by ACTFieldType, checking the branches in a fixed order; the first
        /// whose type and value both fit wins. Date and AnnualEvent use the current culture's short
        /// date, with DateTime.MinValue shown as empty. Time uses the short time, DateTime the
        /// default full format, and Currency the "C" format with the current culture's symbol. Null
        /// and DBNull.Value become "", and anything else goes through ToString, so a Date field
        /// holding text returns that text.
        /// </summary>
        public string getField_String(Contact _Contact, ContactFieldDescriptor _FieldDescriptor, string _StringFormat = null)
        {
            object o;
            string r;
            if (_FieldDescriptor != null && _Contact != null)
            {
                o = _FieldDescriptor.GetValue(_Contact);
                if ((((DBFieldDescriptor)_FieldDescriptor).ACTFieldType == FieldDataType.Date ||
                     ((DBFieldDescriptor)_FieldDescriptor).ACTFieldType == FieldDataType.AnnualEvent) &&
                     o != null && o.GetType() == typeof(DateTime))
                {
                    DateTime d = (DateTime)o;
                    if (d == DateTime.MinValue)
                        r = string.Empty;
                    else
                        r = d.ToShortDateString();
                }
                else if (((DBFieldDescriptor)_FieldDescriptor).ACTFieldType == FieldDataType.Time && o is DateTime)
                {
                    // Unlike the Date branch, this branch and the DateTime one do not blank out
                    // MinValue.
                    DateTime d = (DateTime)o;
                    r = d.ToShortTimeString();
                }
                else if (((DBFieldDescriptor)_FieldDescriptor).ACTFieldType == FieldDataType.DateTime && o is DateTime)
                {
                    DateTime d = (DateTime)o;
                    r = d.ToString();
                }
                else if (((DBFieldDescriptor)_FieldDescriptor).ACTFieldType == FieldDataType.Currency && o is decimal)
                {
                    r = ((decimal)o).ToString(("C"));
                }
                else if (((DBFieldDescriptor)_FieldDescriptor).ACTFieldType == FieldDataType.PhoneNumber && _StringFormat == "numberonly" && o != null && o is string)
                {
                    // With "numberonly", every non-digit is dropped, so "+1 (555) 010-2030"
                    // becomes "15550102030". Without that format the phone text falls through to
                    // ToString.
                    StringBuilder cleanNumber = new StringBuilder();
                    string phoneNumber = (string)o;
                    foreach (char c in phoneNumber)
                    {
                        if (Char.IsDigit(c))
                            cleanNumber.Append(c);
                    }
                    r = cleanNumber.ToString();
                }
                else if (o == DBNull.Value || o == null)
                {
                    r = "";
                }
                else
                {
                    r = o.ToString();
                }
            }
            else
                r = string.Empty;
            return r;
        }

        /// <summary>
        /// Works like getField_StringN but upper-cases the text with the current culture; empty
        /// text and null both come back as null.
        /// </summary>
        public string getField_StringN_ToUpper(Act.Framework.Contacts.Contact _Contact, String _FieldName)
        {
            ContactFieldDescriptor cfd = getFieldDescriptor(_FieldName);
            string s = getField_StringN(_Contact, cfd);
            return (string.IsNullOrEmpty(s)) ? null : s.ToUpper();
        }

        /// <summary>
        /// Turns "" into null, so callers only ever need to test for null.
        /// </summary>
        public string getField_StringN(Act.Framework.Contacts.Contact _Contact, String _FieldName)
        {
            ContactFieldDescriptor c = getFieldDescriptor(_FieldName);
            string s = getField_StringN(_Contact, c);
            if (string.IsNullOrEmpty(s) || s.Length == 0)
                s = null;
            return s;
        }

        /// <summary>
        /// Follows getField_String branch for branch, with two differences. A missing contact or
        /// descriptor, null, DBNull.Value and a MinValue date all give null instead of "". There is
        /// no "numberonly" phone handling.
        /// </summary>
        public string getField_StringN(Contact _Contact, ContactFieldDescriptor _FieldDescriptor)
        {
            object o;
            string r;
            DateTime dt;
            if (_FieldDescriptor != null && _Contact != null)
            {
                o = _FieldDescriptor.GetValue(_Contact);
                if ((((DBFieldDescriptor)_FieldDescriptor).ACTFieldType == FieldDataType.Date ||
                     ((DBFieldDescriptor)_FieldDescriptor).ACTFieldType == FieldDataType.AnnualEvent)
                    && o != null && o.GetType() == typeof(DateTime))
                {
                    dt = (DateTime)o;
                    if (dt == DateTime.MinValue)
                        r = null;
                    else
                        r = dt.ToShortDateString();
                }
                else if (((DBFieldDescriptor)_FieldDescriptor).ACTFieldType == FieldDataType.Time && o is DateTime)
                {
                    dt = (DateTime)o;
                    r = dt.ToShortTimeString();
                }
                else if (((DBFieldDescriptor)_FieldDescriptor).ACTFieldType == FieldDataType.DateTime && o is DateTime)
                {
                    dt = (DateTime)o;
                    r = dt.ToString();
                }
                else if (((DBFieldDescriptor)_FieldDescriptor).ACTFieldType == FieldDataType.Currency && o is decimal)
                {
                    r = ((decimal)o).ToString(("C"));
                }
                else if (o == DBNull.Value || o == null)
                {
                    r = null;
                }
                else
                {
                    r = o.ToString();
                }
            }
            else
                r = null;
            return r;
        }

        /// <summary>
        /// Phone fields are read through a PhoneNumberFieldDescriptor found by the contact
        /// descriptor's "TableName.ColumnName", and the result is the framework's PhoneNumber
        /// object rather than text. The lookup goes through ac.actfwk instead of this class's
        /// actfwk field. A null contact or descriptor, a missing phone descriptor, or any exception
        /// in the lookup, cast or read returns null.
        /// </summary>
        public Act.Framework.Phones.PhoneNumber getField_Phone(Contact _Contact, ContactFieldDescriptor _FieldDescriptor)
        {
            PhoneNumberFieldDescriptor pnfd;
            bool result;
            if (_FieldDescriptor != null && _Contact != null)
            {
                try
                {
                    pnfd = (PhoneNumberFieldDescriptor)ac.actfwk.PhoneManager.GetPhoneNumberFieldDescriptor(string.Format("{0}.{1}", ((DBFieldDescriptor)_FieldDescriptor).TableName, ((DBFieldDescriptor)_FieldDescriptor).ColumnName));
                    result = (pnfd != null);
                    if (result)
                    {
                        return ((PhoneNumber)pnfd.GetValue(_Contact));
                    }
                }
                catch
                {
                }
            }
            return null;
        }

        public Act.Framework.Phones.PhoneNumber getField_Phone(Contact _Contact, string _FieldName)
        {
            ContactFieldDescriptor c = getFieldDescriptor(_FieldName);
            return getField_Phone(_Contact, c);
        }

        /// <summary>
        /// Entry point for writing by field name. A PhoneNumber object bound for a phone field is
        /// written straight through the phone descriptor and skips the conversions in the
        /// descriptor overload. Everything else goes through setField(Contact,
        /// ContactFieldDescriptor, Object), with null sent as "" so that overload's blank rules
        /// apply. Exceptions, including one for an unknown field name, are rethrown unchanged.
        /// </summary>
        public void setField
            (Contact _Contact, String _FieldName, object _FieldValue)
        {
            try
            {
                    ContactFieldDescriptor c = getFieldDescriptor(_FieldName);
                    if (c != null && ((DBFieldDescriptor)c).ACTFieldType == FieldDataType.PhoneNumber && _FieldValue is PhoneNumber)
                    {
                        PhoneNumberFieldDescriptor pfd = actfwk.PhoneManager.GetPhoneNumberFieldDescriptor(string.Format("{0}.{1}", ((DBFieldDescriptor)c).TableName, ((DBFieldDescriptor)c).ColumnName));
                        pfd.SetValue(_Contact, _FieldValue);
                        return;
                    }
                    if (_FieldValue != null)
                    {
                        setField(_Contact, c, _FieldValue);
                    }
                    else
                    {
                        setField(_Contact, c, String.Empty);
                    }
            }
            catch(Exception ex)
            {
                string s= ex.Message;
                throw;
            }
        }

        /// <summary>
        /// Calls setField only when the field currently reads as null, and then returns true even
        /// if setField ends up storing nothing. An empty string or DBNull.Value counts as filled,
        /// so the field is left alone and false is returned. False also covers an unknown field
        /// name or any failure while writing, because the exception is caught.
        /// </summary>
        public bool setField_IfBlank
            (Contact _Contact, string _FieldName, object _FieldValue)
        {
            try
            {
                ContactFieldDescriptor c = getFieldDescriptor(_FieldName);
                bool r;
                if (c != null)
                {
                    object o = c.GetValue(_Contact);
                    r = (o == null);
                    if (r)
                    {
                        if (_FieldValue != null)
                            setField(_Contact, c, _FieldValue);
                        else
                            setField(_Contact, c, String.Empty);
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                string msg = ex.Message;
            }
            return false;
        }

        /// <summary>
        /// Get a Multi-Select field from a Contact
        /// </summary>
        /// <param name="CONTACT">The Contact Containing the MultiSelect field</param>
        /// <param name="FIELDNAME">The Field in the Contact holding the Multilselect</param>
        /// <returns></returns>
        public List<string> getField_MultiSelect(Contact CONTACT, string FIELDNAME)
        {
            return getField_MultiSelect(CONTACT, getFieldDescriptor(FIELDNAME));
        }

        /// <summary>
        /// Get a Multi-Select field from a Contact
        /// </summary>
        /// <param name="CONTACT">The Contact Containing the MultiSelect field</param>
        /// <param name="FIELD">The Field in the Contact holding the Multilselect</param>
        /// <returns></returns>
        public List<string> getField_MultiSelect(Contact CONTACT, ContactFieldDescriptor FIELD)
        {
            List<string> objs;

            //get the data of the multi-select field
            string data = getField_String(CONTACT, FIELD, null);

            //if the field is not null and not empty, split the value and use it as Values in a List
            objs = string.IsNullOrEmpty(data) ? new List<string>() : data.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries).ToList();

            //loop through all the objects and trim all the leading and trailing space chracters.
            if (objs.Count > 0)
            {
                // Trimming happens after the split has already dropped empty entries. So "Red;
                // ;Blue" yields "Red", "" and "Blue", while "Red;;Blue" yields just "Red" and
                // "Blue".
                for (int i = 0; i < objs.Count; i++)
                {
                    objs[i] = objs[i].Trim();

                }
            }

            return objs;
        }

        /// <summary>
        /// Converts _FieldValue to what the field's ACTFieldType expects and stores it; a null
        /// descriptor does nothing. Blank input, meaning null or an empty ToString, takes the
        /// field's default when the field is Boolean. Otherwise it is dropped when the field
        /// disallows empty values, or clears the field by storing "". Non-blank input is trimmed
        /// before conversion, so "  abc " is stored as "abc", and for text types a value of only
        /// spaces ends up stored as "".
        /// </summary>
        public void setField(Contact _Contact, ContactFieldDescriptor _FieldDescriptor, Object _FieldValue)
        {
            bool blank2, itemisBlank, allowEmpty;
            StringSizeAttribute stringSize;
            String _FieldValueStr;
            FieldDataType t;

            if (_FieldDescriptor == null) return;

            // Empty values stay allowed unless AllowEmptyFieldAttribute can be read and says
            // otherwise; any exception while reading it keeps this default.
            allowEmpty = true;
            try
            {
                allowEmpty = ((AllowEmptyFieldAttribute)_FieldDescriptor.Attributes[typeof(AllowEmptyFieldAttribute)]).AllowEmpty;
            }
            catch { }
            blank2 = ((_FieldValue == null) || (_FieldValue.ToString() == string.Empty));
            // Only Boolean fields get the default-value substitution; a blank for any other type
            // goes straight to the empty-value rules below.
            itemisBlank = ((((DBFieldDescriptor)_FieldDescriptor).ACTFieldType == FieldDataType.Boolean) && blank2);

            if (itemisBlank)
            {
                try
                { 
                    // If DefaultFieldValueAttribute cannot be read, the catch leaves blank2 true,
                    // and the Boolean field is treated like any other blank.
                    DefaultFieldValueAttribute dfv = (DefaultFieldValueAttribute)_FieldDescriptor.Attributes[typeof(DefaultFieldValueAttribute)];
                    _FieldValue = dfv.DefaultValue;
                    blank2 = false;
                }
                catch { }
            }

            // With empty values disallowed, a blank keeps the existing value rather than raising
            // an error.
            if (!allowEmpty && blank2) return;

            if (blank2)
            {
                _FieldDescriptor.SetValue(_Contact, "");
                return;
            }

            System.IFormatProvider format = new System.Globalization.CultureInfo("en-GB", true);
            _FieldValueStr = _FieldValue.ToString().Trim();
            t = ((DBFieldDescriptor)_FieldDescriptor).ACTFieldType;
            switch (t)
            {
                case FieldDataType.Character:
                case FieldDataType.InitialCaps:
                case FieldDataType.Lowercase:
                case FieldDataType.Uppercase:
                    // Text is cut to the StringSizeAttribute size: with Size 10, "ABCDEFGHIJKL" is
                    // stored as "ABCDEFGHIJ".
                    stringSize = ((StringSizeAttribute)_FieldDescriptor.Attributes[typeof(StringSizeAttribute)]);
                    if (stringSize.Size < _FieldValueStr.Length)
                    { _FieldDescriptor.SetValue(_Contact, _FieldValueStr.Substring(0, stringSize.Size)); }
                    else
                    { _FieldDescriptor.SetValue(_Contact, _FieldValueStr); }
                    break;
                case FieldDataType.Currency:
                case FieldDataType.Decimal:
                    // A decimal is stored as is. From text, "£", the current culture's group
                    // separator and trailing '%' signs are removed before Convert.ToDecimal parses
                    // it with the current culture. Under en-GB settings "£1,234.50" becomes
                    // 1234.50, and "15%" becomes 15, not 0.15. Text that still does not parse
                    // throws FormatException to the caller.
                    if (_FieldValue.GetType() == typeof(decimal))
                    {
                        _FieldDescriptor.SetValue(_Contact, _FieldValue);
                    }
                    else
                    {
                        _FieldDescriptor.SetValue(_Contact, Convert.ToDecimal(_FieldValueStr.Replace("£", "").Replace(System.Globalization.NumberFormatInfo.CurrentInfo.NumberGroupSeparator, "").TrimEnd(new char[] { '%' })));
                    }
                    break;
                case FieldDataType.Boolean:
                    // A bool is stored as is. Text counts as true only when it reads "true" in any
                    // case, so "Yes", "1" or "on" all store false.
                    if (_FieldValue.GetType() == typeof(bool))
                    {
                        _FieldDescriptor.SetValue(_Contact, _FieldValue);
                    }
                    else
                    {
                        bool boolValue = false;
                        switch (_FieldValueStr.ToLower())
                        {
                            case "true":
                                boolValue = true;
                                break;
                            case "false":
                                boolValue = false;
                                break;
                        }
                        _FieldDescriptor.SetValue(_Contact, boolValue);
                    }
                    break;
                case FieldDataType.Date:
                case FieldDataType.DateTime:
                case FieldDataType.AnnualEvent:
                    try
                    {
                        // A DateTime other than MinValue is stored as given. A double is read with
                        // DateTime.FromOADate, so 1.5 means midday of the day after the OLE
                        // Automation base date. Anything else, including a MinValue DateTime, goes
                        // through ac.parseDate on its trimmed text, and "" is stored when that
                        // returns MinValue. Every exception in this branch is swallowed, and
                        // nothing is stored.
                        if (_FieldValue.GetType() == typeof(DateTime) && (DateTime)_FieldValue != DateTime.MinValue)
                        {
                            _FieldDescriptor.SetValue(_Contact, _FieldValue);
                        }
                        else if (_FieldValue.GetType() == typeof(double))
                        {
                            _FieldDescriptor.SetValue(_Contact, DateTime.FromOADate((double)_FieldValue));
                        }
                        else
                        {
                            DateTime parsedDate = ac.parseDate(_FieldValueStr);
                            if (parsedDate != DateTime.MinValue)
                                _FieldDescriptor.SetValue(_Contact, parsedDate);
                            else
                                _FieldDescriptor.SetValue(_Contact, "");
                        }
                    }
                    catch { }
                    break;
                case FieldDataType.Time:
                    try
                    {
                        // Time fields follow the same steps as the date branch, with ac.parseTime
                        // used for text.
                        if (_FieldValue.GetType() == typeof(DateTime) && (DateTime)_FieldValue != DateTime.MinValue)
                        {
                            _FieldDescriptor.SetValue(_Contact, _FieldValue);
                        }
                        else if (_FieldValue.GetType() == typeof(double))
                        {
                            _FieldDescriptor.SetValue(_Contact, DateTime.FromOADate((double)_FieldValue));
                        }
                        else
                        {
                            DateTime parsedTime = ac.parseTime(_FieldValueStr);
                            if (parsedTime != DateTime.MinValue)
                                _FieldDescriptor.SetValue(_Contact, parsedTime);
                            else
                                _FieldDescriptor.SetValue(_Contact, "");
                        }
                    }
                    catch { }
                    break;
                case FieldDataType.PhoneNumber:
                    PhoneNumberFieldDescriptor pnfd;
                    string countryCode;
                    // The phone descriptor is found by "TableName.ColumnName", and the country
                    // name is taken from the contact. Both go to ac.formatPhone together with the
                    // input cut to at most 32 characters. No catch surrounds this branch, so a
                    // failure here reaches the caller.
                    pnfd = actfwk.PhoneManager.GetPhoneNumberFieldDescriptor(string.Concat(((DBFieldDescriptor)_FieldDescriptor).TableName, ".", ((DBFieldDescriptor)_FieldDescriptor).ColumnName));
                    countryCode = actfwk.PhoneManager.CountryNameFromEntity(_Contact);
                    if (_FieldValueStr.Length > 32)
                        _FieldValueStr = _FieldValueStr.Substring(0, 32);
                    pnfd.SetValue(_Contact, ac.formatPhone(_FieldValueStr, countryCode, false));
                    break;
                case FieldDataType.Integer:
                    // An int is stored as is. Text first goes to Convert.ToInt32 with trailing '%'
                    // removed, so "25%" stores 25. If that throws, the digits before the first '.'
                    // are kept and every other character is dropped: "12.7 kg" stores 12
                    // (truncated, not rounded), "1,234" stores 1234, and "-5 units" stores 5
                    // because the sign is lost. Text with no digits before a '.' leaves "", and
                    // Convert.ToInt32 then throws FormatException to the caller.
                    if (_FieldValue.GetType() == typeof(int))
                    { _FieldDescriptor.SetValue(_Contact, _FieldValue); }
                    else
                    {
                        try
                        {
                            _FieldDescriptor.SetValue(_Contact, Convert.ToInt32(_FieldValueStr.TrimEnd(new char[] { '%' })));
                        }
                        catch
                        {
                            string numbers = "";
                            foreach (char c in _FieldValueStr)
                            {
                                if (char.IsDigit(c))
                                    numbers += c;
                                else if (c == '.')
                                    break;
                            }
                            _FieldDescriptor.SetValue(_Contact, Convert.ToInt32(numbers));
                        }
                    }
                    break;
                // Every other field type receives the trimmed text.
                default:
                    _FieldDescriptor.SetValue(_Contact, _FieldValueStr);
                    break;
            }
        }

        /// <summary>
        /// Returns one more than the highest numeric ID, left-padded to _PaddingCount with
        /// _PaddingCharacter. A highest ID of 41 with padding 5 and '0' gives "00042", and PadLeft
        /// never shortens, so 123456 with padding 5 gives "123457". The field is resolved through
        /// ac.Contacts and every contact is read. Repeated calls return the same ID until the
        /// stored IDs change.
        /// </summary>
        public string nextID(string _FieldName, int _Default, int _PaddingCount, char _PaddingCharacter)
        {
            ContactList dtCont;
            int contactID;
            int nextContactID;
            string sContactID;
            // Contacts are sorted descending on the ID field and every value is checked, so the
            // highest that parses as an int is used even though text IDs order as strings, with
            // "9" sorting above "10".
            dtCont = actfwk.Contacts.GetContacts(new SortCriteria[] { new SortCriteria(ac.Contacts.getFieldDescriptor(_FieldName), System.ComponentModel.ListSortDirection.Descending) });
            // With no contacts, or none whose ID parses, the result is _Default + 1, so a _Default
            // of 1000 gives "1001" before padding.
            contactID = _Default;
            if (dtCont != null)
            {
                if (dtCont.Count > 0)
                {
                    bool foundID = false;
                    foreach (Contact c in dtCont)
                    {
                        try
                        {
                            string id = ac.Contacts.getField_String(c, _FieldName, null);
                            // The highest ID that parses is kept, and _Default is used when no
                            // contact's ID parses.
                            if (int.TryParse(id, out int parsedID) && (!foundID || parsedID > contactID))
                            {
                                contactID = parsedID;
                                foundID = true;
                            }
                        }
                        catch { }
                    }
                }
            }
        
            nextContactID = (contactID + 1);
            sContactID = nextContactID.ToString().PadLeft(_PaddingCount, _PaddingCharacter);
            return sContactID;        
        }

        /// <summary>
        /// Returns the first of the activity's contacts in full-name order, or null when the
        /// activity has none.
        /// </summary>
        public Contact getContact(Activity _Activity)
        {
            ContactList l = actfwk.Activities.ActivityContactsAsContactList(_Activity, SortBy_ContactName);
            if (l != null && l.Count > 0)
                return l[0];
            else
                return null;
        }

        /// <summary>
        /// Strips the length of FirstName from the front of FullName and the length of LastName
        /// from the end, by position rather than by matching text. "John Paul Smith" with FirstName
        /// "John" and LastName "Smith" leaves " Paul ", which trims to "Paul". When the name parts
        /// are longer than what remains, Substring throws and the catch returns "", as happens for
        /// a blank FullName.
        /// </summary>
        public string GetMiddleName(Contact CONTACT)
        {
            string r;
            bool fullNameExists = !string.IsNullOrEmpty(CONTACT.FullName);
            if (!fullNameExists)
            {
                r = string.Empty;
            }
            else
            {
                try
                {
                    string content = CONTACT.FullName;

                    if (!string.IsNullOrEmpty(CONTACT.FirstName))
                        content = content.Substring(CONTACT.FirstName.Length);

                    if (!string.IsNullOrEmpty(CONTACT.LastName))
                        content = content.Substring(0, content.Length - CONTACT.LastName.Length);

                    if (!string.IsNullOrEmpty(content))
                        r = content.Trim();
                    else
                        r = string.Empty;
                }
                catch
                {
                    r = string.Empty;
                }
            }
            return r;
        }

        /// <summary>
        /// Gives the same result, with "" turned into null.
        /// </summary>
        public string GetMiddleNameN(Contact CONTACT)
        {
            string firstTry = GetMiddleName(CONTACT);
            bool valIsEmpty = string.IsNullOrEmpty(firstTry);
            return (!valIsEmpty) ? firstTry : null;
        }

        /// <summary>
        /// Returns the first contact found for the ID, or null when the ID matches nothing.
        /// </summary>
        public Contact getContact(Guid _ContactID)
        {
            ContactList l = actfwk.Contacts.GetContactsByID(null, new Guid[] { _ContactID });
            if (l != null && l.Count > 0) return l[0]; else return null;
        }

        /// <summary>
        /// Finds contacts whose field equals _FieldValue, sorted ascending by full name; an unknown
        /// field name throws from getFieldDescriptor.
        /// </summary>
        public ContactList getContacts(String _FieldName, Object _FieldValue)
        {
            ContactFieldDescriptor c;
            Criteria[] criteria;
            c = getFieldDescriptor(_FieldName);
            if (c != null)
            {
                criteria = new Criteria[]{
                    new Criteria(LogicalOperator.None, 0, 0, actfwk.Lookups.GetCriteriaColumn(c), OperatorEnum.Equals, _FieldValue)
                };
                ContactList contacts;

                contacts = actfwk.Lookups.LookupContactsReplace(criteria, true, true).GetContacts(SortBy_ContactName);
                
                return contacts;
            }
            else { return null; }
        }

        /// <summary>
        /// Runs the same equality lookup, sorted ascending by the field named in _SortByFieldName,
        /// which must also resolve or the call throws.
        /// </summary>
        public ContactList getContacts(String _FieldName, String _FieldValue, String _SortByFieldName)
        {
            ContactFieldDescriptor c;
            Criteria[] criteria;
            c = getFieldDescriptor(_FieldName);
            if (c != null)
            {
                criteria = new Criteria[]{
                    new Criteria(LogicalOperator.None, 0, 0, actfwk.Lookups.GetCriteriaColumn(c), OperatorEnum.Equals, _FieldValue)
                };
                
                Act.Framework.Contacts.ContactList contacts = actfwk.Lookups.LookupContactsReplace(criteria, true, true).GetContacts(new SortCriteria[] { new SortCriteria(getFieldDescriptor(_SortByFieldName), System.ComponentModel.ListSortDirection.Ascending) });
                return contacts;
            }
            else { return null; }
        }

        /// <summary>
        /// Matches with OperatorEnum.Contains instead of equality, sorted by full name.
        /// </summary>
        public ContactList getContacts_Contains(String _FieldName, String _FieldValue)
        {
            ContactFieldDescriptor c;
            Criteria[] criteria;
            c = getFieldDescriptor(_FieldName);
            if (c != null)
            {
                criteria = new Criteria[]{
                    new Criteria(LogicalOperator.None, 0, 0, actfwk.Lookups.GetCriteriaColumn(c), OperatorEnum.Contains, _FieldValue)
                };
                return actfwk.Lookups.LookupContactsReplace(criteria, true, true).GetContacts(SortBy_ContactName);
            }
            else { return null; }
        }

        /// <summary>
        /// Takes a descriptor directly. A null descriptor, or a value whose ToString is empty,
        /// returns null instead of searching, so this overload cannot find contacts whose field is
        /// empty.
        /// </summary>
        public ContactList getContacts(ContactFieldDescriptor _FD, Object _FieldValue)
        {
            Criteria[] criteria;
            ContactList contacts;
            if (_FD != null && !string.IsNullOrEmpty(_FieldValue.ToString()))
            {
                criteria = new Criteria[]{
                    new Criteria(LogicalOperator.None, 0, 0, actfwk.Lookups.GetCriteriaColumn(_FD), OperatorEnum.Equals, _FieldValue)
                };
                contacts = actfwk.Lookups.LookupContactsReplace(criteria, true, true).GetContacts(SortBy_ContactName);
            }
            else
                contacts = null;
            return contacts;
        }

        public ContactList getContactsBy_DateRange(String _FieldName, DateTime _FromDate, DateTime _ToDate)
        {
            return getContactsBy_DateRange(getFieldDescriptor(_FieldName), _FromDate, _ToDate);
        }

        /// <summary>
        /// Only the date part of each bound is sent, so a time of day on either argument has no
        /// effect; a null descriptor returns null without querying.
        /// </summary>
        public ContactList getContactsBy_DateRange(ContactFieldDescriptor _Field, DateTime _FromDate, DateTime _ToDate)
        {
            ContactList contacts;
            Criteria[] criteria;
            CriteriaColumn cricol;
            bool singleDay;
            if (_Field != null)
            {
                cricol = actfwk.Lookups.GetCriteriaColumn(_Field);
                // A same-day range is an exact match on the short date. Otherwise both dates are
                // included, so From 1 Mar to 5 Mar matches 1 to 5 Mar. Dates are passed as
                // current-culture short-date strings.
                singleDay = (_FromDate.Date == _ToDate.Date);
                if (singleDay)
                {
                    criteria = new Criteria[]{
                    new Criteria(LogicalOperator.None, 0, 0, cricol,
                             OperatorEnum.Equals, _FromDate.ToShortDateString()),
                };

                }
                else
                {
                    // The upper bound is the day after _ToDate compared with LessThan, which keeps
                    // the whole last day in range whatever times are stored on it.
                    criteria = new Criteria[]{
                    new Criteria(LogicalOperator.And, 0, 0, cricol,
                             OperatorEnum.GreaterThanOrEqual, _FromDate.ToShortDateString()),
                     new Criteria(LogicalOperator.None, 0, 0, cricol,
                             OperatorEnum.LessThan, _ToDate.AddDays(1).ToShortDateString())};
                }
                contacts = (ContactList)actfwk.Lookups.LookupContactsReplace(criteria, true, true).
                    GetContacts(ac.Contacts.SortBy_ContactName);
                return contacts;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Matches contacts whose CompanyName equals _CompanyName and whose FullName equals
        /// _ContactName, joins the two conditions with And and sorts by full name.
        /// </summary>
        public ContactList getContactsBy_CompanyContact(String _CompanyName, String _ContactName)
        {
            ContactFieldDescriptor fd_CompanyName, fd_ContactName;
            Criteria[] criteria;
            ContactList contacts;
            ContactList rVal;
            fd_ContactName = getFieldDescriptor("FullName");
            fd_CompanyName = getFieldDescriptor("CompanyName");
            if (fd_ContactName != null && fd_CompanyName != null)
            {
                criteria = new Criteria[]{
                new Criteria (LogicalOperator.And, 0, 0, 
                    actfwk.Lookups.GetCriteriaColumn(fd_CompanyName),
                    OperatorEnum.Equals, _CompanyName),
                new Criteria(LogicalOperator.None, 0, 0, 
                    actfwk.Lookups.GetCriteriaColumn(fd_ContactName),
                    OperatorEnum.Equals, _ContactName)                    
            };

                contacts = actfwk.Lookups.LookupContactsReplace(criteria, true, true).GetContacts(SortBy_ContactName);
                rVal = contacts;
            }
            else
            {
                rVal = null;
            }
            return rVal;
        }

        /// <summary>
        /// Parses the text as a Guid and returns the first matching contact. Text that is not a
        /// valid Guid, or an ID with no contact, throws inside the try and returns null.
        /// </summary>
        public Contact getContactsBy_ID(String _ContactIDStr)
        {
            try
            {
                Guid contactID = new Guid(_ContactIDStr);
                Act.Framework.Contacts.ContactList cnt;
                cnt = actfwk.Contacts.GetContactsByID(null, new Guid[] { contactID });
                return cnt[0];
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Finds contacts created strictly after _EditDate, oldest first, so a contact created at
        /// exactly _EditDate is left out. The date is sent as "dd/MM/yyyy HH:mm:ss", and in a
        /// custom format '/' and ':' are replaced by the current culture's separators, so the text
        /// varies with regional settings.
        /// </summary>
        public ContactList getContactsCreatedAfter(DateTime _EditDate)
        {
            ContactFieldDescriptor cfd_CreateDate;
            Criteria[] criteria;
            ContactList rVal;
            cfd_CreateDate = getFieldDescriptor("CreateDate");

            if (cfd_CreateDate != null)
            {
                criteria = new Criteria[]{
                    new Criteria (
                        LogicalOperator.None, 
                        0, 0, 
                        actfwk.Lookups.GetCriteriaColumn(cfd_CreateDate), 
                        OperatorEnum.GreaterThan, _EditDate.ToString("dd/MM/yyyy HH:mm:ss"))
                };
                rVal = actfwk.Lookups.LookupContactsReplace(criteria, true, true).
                    GetContacts(new Act.Shared.Collections.SortCriteria[] { new Act.Shared.Collections.SortCriteria(cfd_CreateDate, 
                        System.ComponentModel.ListSortDirection.Ascending) });
            }
            else
            {
                rVal = null;
            }
            return rVal;
        }

        /// <summary>
        /// Also a strictly-after lookup, on EditDate, but the date is sent as the current culture's
        /// default DateTime text and the result is sorted by full name rather than by date.
        /// </summary>
        public ContactList getContactsEditedAfter(DateTime _EditDate)
        {
            ContactFieldDescriptor cfd_EditDate;
            Criteria[] criteria;
            ContactList rVal;
            cfd_EditDate = getFieldDescriptor("EditDate");
            if (cfd_EditDate != null)
            {
                criteria = new Criteria[]{
                    new Criteria(LogicalOperator.None, 0, 0, actfwk.Lookups.GetCriteriaColumn(cfd_EditDate), OperatorEnum.GreaterThan, _EditDate.ToString())

                };
                rVal = (ContactList)actfwk.Lookups.LookupContactsReplace(criteria, true, true).GetContacts(SortBy_ContactName);
            }
            else
            {
                rVal = null;
            }
            return rVal;
        }

        /// <summary>
        /// Builds "Team:" plus the name and compares it with each accessor's "AccessorType:Name"
        /// string, so the type prefix keeps a user with the same name from matching. The comparison
        /// is case-sensitive, and the first match is returned. An empty name or no match gives
        /// Accessor.Empty rather than null.
        /// </summary>
        public Accessor getAccessorForTeam(String _TeamName)
        {
            bool flag;
            int ii;
            Act.Framework.MutableEntities.Accessor[] accessors;
            String testName, uniqueName;
            bool match;
            flag = (!string.IsNullOrEmpty(_TeamName));
            if (flag)
            {
                accessors = actfwk.Contacts.GetAccessors();
                uniqueName = string.Concat(AccessorType.Team.ToString(), ":", _TeamName);
                ii = 0;
                while (ii < accessors.Length)
                {
                    testName = string.Concat(accessors[ii].AccessorType.ToString(), ":", accessors[ii].Name);
                    match = (testName == uniqueName);
                    if (match)
                    {
                        return accessors[ii];
                    }
                    ii++;
                }
            }
            return Accessor.Empty;
        }

        /// <summary>
        /// Runs the same search keyed on the Team object's Name; a null team gives Accessor.Empty.
        /// </summary>
        public Accessor getAccessorForTeam(Team _Team)
        {
            string uniqueName;
            Accessor[] accessors;
            int ii;
            bool match;
            if (_Team != null)
            {
                accessors = actfwk.Contacts.GetAccessors();
                uniqueName = string.Concat(AccessorType.Team.ToString(), ":", _Team.Name);
                ii = 0;
                while (ii < accessors.Length)
                {
                    string accessorName = string.Concat(accessors[ii].AccessorType.ToString(), ":", accessors[ii].Name);
                    match = (accessorName == uniqueName);
                    if (match)
                    {
                        return accessors[ii];
                    }
                    ii++;
                }
            }
            return Accessor.Empty;
        }

        /// <summary>
        /// Matches "User:" plus the user's DisplayName against the accessor list, case-sensitive,
        /// and returns Accessor.Empty when none matches. _User must not be null, because
        /// DisplayName is read before any check.
        /// </summary>
        public Accessor getAccessorForUser(Act.Framework.Users.User _User)
        {
            Accessor[] accessors;
            string uniqueName;
            int ii;
            bool match;
            accessors = ((MutableEntityManager)actfwk.Contacts).GetAccessors();
            uniqueName = string.Concat(AccessorType.User.ToString(), ":", _User.DisplayName);
            ii = 0;
            while (ii < accessors.Length)
            {
                string accessorName = string.Concat(accessors[ii].AccessorType.ToString(), ":", accessors[ii].Name);
                match = (accessorName == uniqueName);
                if (match)
                {
                    return accessors[ii];
                }
                ii++;
            }
            return Accessor.Empty;
        }

        public Accessor getAccessorForUser_FromField(Contact _C,string _FieldName)
        {
            return getAccessorForUser_FromField(_C, getFieldDescriptor(_FieldName));
        }

        /// <summary>
        /// Reads the field's text as a user name, resolves it with ac.Users.getUser and then finds
        /// that user's accessor. A null descriptor, empty text, no user or any exception in the
        /// user lookup gives Accessor.Empty.
        /// </summary>
        public Accessor getAccessorForUser_FromField(Contact _C, ContactFieldDescriptor _Field)
        {
            Boolean hasVal;
            string username = "";
            hasVal = _Field != null;
            bool getUser = false;

            if (hasVal)
            {
                username = getField_String(_C, _Field, null);
                getUser = (username != string.Empty);
            }

            if (getUser)
            {
                try
                {
                    Act.Framework.Users.User user = ac.Users.getUser(username, false);

                    hasVal = (user != null);
                    if (hasVal)
                    {
                        return getAccessorForUser(user);
                    }
                }
                catch
                {
                }
            }
            return Accessor.Empty;
        }

        /// <summary>
        /// Puts the DisplayName of every primary field whose value is null into _EmptyFields, each
        /// followed by Environment.NewLine, and returns true only when that text stays empty. Empty
        /// strings and DBNull.Value count as having a value.
        /// </summary>
        public bool check_AllPrimaryFieldsHaveValues(Contact _C,out string _EmptyFields)
        {
            MutableEntityFieldDescriptor[] efds;
            _EmptyFields = String.Empty;
            efds = actfwk.Contacts.GetPrimaryFieldDescriptors();
            for(int i = 0; i< efds.Count();i++)
            {
                MutableEntityFieldDescriptor efd = efds[i];
                object o = efd.GetValue(_C);
                if(o==null) _EmptyFields += efd.DisplayName + Environment.NewLine;
            }
            bool rV = _EmptyFields == String.Empty;
            return rV;
        }

        /// <summary>
        /// Builds a new array on every read, like each sort property here, so callers can change
        /// the result without affecting others. Ascending FullName is the order used by most
        /// lookups in this class.
        /// </summary>
        public SortCriteria[] SortBy_ContactName
        {
            get
            {
                return new SortCriteria[] { new SortCriteria(actfwk.Contacts.GetContactFieldDescriptor("FullName", true), System.ComponentModel.ListSortDirection.Ascending) };
            }
        }

        /// <summary>
        /// Sorts by FirstName, then by LastName among equal first names.
        /// </summary>
        public SortCriteria[] SortBy_FirstNameSurname
        {
            get
            {
                return new SortCriteria[] { 
                    new SortCriteria(actfwk.Contacts.GetContactFieldDescriptor("FirstName", true), 
                        System.ComponentModel.ListSortDirection.Ascending), 
                    new SortCriteria(actfwk.Contacts.GetContactFieldDescriptor("LastName", true), 
                        System.ComponentModel.ListSortDirection.Ascending) 
                };
            }
        }

        public SortCriteria[] SortBy_FirstName
        {
            get
            {
                return new SortCriteria[] { 
                    new SortCriteria(actfwk.Contacts.GetContactFieldDescriptor("FirstName", true), 
                        System.ComponentModel.ListSortDirection.Ascending) 
                };
            }
        }

        public SortCriteria[] SortBy_Company
        {
            get
            {
                return new SortCriteria[] { 
                    new SortCriteria(actfwk.Contacts.GetContactFieldDescriptor("CompanyName", true), 
                        System.ComponentModel.ListSortDirection.Ascending) };
            }
        }

        /// <summary>
        /// Unlike the other sort properties, resolves CreateDate through getFieldDescriptor, so it
        /// throws when the field cannot be found.
        /// </summary>
        public SortCriteria[] SortByCreateDate
        {
            get
            {
                return new SortCriteria[] { new SortCriteria(getFieldDescriptor("CreateDate"), 
                    System.ComponentModel.ListSortDirection.Ascending) };
            }
        }

        /// <summary>
        /// Creates a new contact and copies every writable field from _Source, then the company
        /// link and, for limited-access records, the current user's access, and saves the copy
        /// before returning it. The source is only read.
        /// </summary>
        public Contact duplicateContact(Contact _Source)
        {
            Contact NewContact;
            ContactFieldDescriptor[] cfds;
            int ii;
            ContactFieldDescriptor cfd;
            bool writable;
            Act.Framework.Phones.PhoneNumberFieldDescriptor pnfd;

            NewContact = actfwk.Contacts.CreateContact();

            cfds = actfwk.Contacts.GetContactFieldDescriptors();
            ii = 0;
            while (ii < cfds.Length)
            {
                cfd = cfds[ii];
                writable = (!cfd.IsReadOnly);
                if (writable)
                {
                    bool nameFieldIsFirstName;
                    // When the loop reaches the descriptor named FirstName, FullName is assigned
                    // instead of the first name; every other writable field is copied value for
                    // value.
                    nameFieldIsFirstName = ((string)cfd.Name == "FirstName");
                    if (nameFieldIsFirstName)
                    {
                        NewContact.FullName = _Source.FullName;
                    }
                    else
                    {
                        if (((DBFieldDescriptor)cfd).ACTFieldType == FieldDataType.PhoneNumber)
                        {
                            // Phone fields are copied through the phone descriptor found by the
                            // descriptor's Name, and then again through the generic SetValue
                            // below.
                            pnfd = actfwk.PhoneManager.GetPhoneNumberFieldDescriptor(cfd.Name);
                            pnfd.SetValue(NewContact, pnfd.GetValue(_Source));
                        }
                        // Setting existing values to new contact
                        cfd.SetValue(NewContact, cfd.GetValue(_Source));
                    }
                }
                ii++;
            }
            // Link to Company if there is one
            if (_Source.CompanyID != System.Guid.Empty)
            {
                // The company link is copied only when the source has a non-empty CompanyID.
                NewContact.SetCompanyLink(actfwk.Contacts.GetLinkedCompany(_Source));
            }
            // For a limited-access copy, the current user's accessor is fetched, AccessType is set
            // to ReadAndWrite, and the record is saved before SetAccessors is called; the final
            // Update then saves it again.
            if (((MutableEntity)NewContact).IsLimitedAccess())
            {
                // Give the loggedin user access to the record                    
                Guid[] accessorIds = new Guid[] { actfwk.CurrentUser.ID };
                Accessor[] accessors = ((MutableEntityManager)actfwk.Contacts).GetAccessors(accessorIds);
                ((MutableEntity)NewContact).AccessType = AccessType.ReadAndWrite;

                NewContact.Update();

                ((MutableEntityManager)actfwk.Contacts).SetAccessors((MutableEntity)NewContact, accessors);
            }
            NewContact.Update();
            return NewContact;
        }

        /// <summary>
        /// Returns true when the contact appears in the list that GetContactsUsers(null) returns
        /// through ac.actfwk; the whole list is fetched on each call.
        /// </summary>
        public bool IsUserMyRecord(Contact CONTACT)
        {
            var userContacts = ac.actfwk.Contacts.GetContactsUsers(null);
            return userContacts.Contains(CONTACT);
        }
    }
}
