/*
 * Reads and writes contact fields through the contact field descriptors of the framework handle
 * taken from ActClass2. Field names are turned into descriptors by getFieldDescriptor. Most
 * name-based methods do that first and then hand off to their descriptor-based overload, so the
 * public ignoreMissingFields flag decides whether an unknown name throws or ends in a default
 * value. Reads return typed values or formatted text. Writes coerce the incoming object to the
 * field's data type before storing it. Lookup methods build criteria arrays, run them as replacing
 * lookups and sort the result, mostly by full name, while other helpers find accessors, compute
 * the next numeric ID, split names and copy a contact.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text;
using System.Web;
using Act.Framework;
using Act.Framework.Activities;
using Act.Framework.ComponentModel;
using Act.Framework.Contacts;
using Act.Framework.Database;
using Act.Framework.MutableEntities;
using Act.Framework.Lookups;
using Act.Framework.PickLists;
using Act.Framework.Phones;
using Act.Framework.Users;
using Act.Shared;
using Act.Shared.Collections;
using Act.UI.Email;
using Act.Framework.Teams;
using Act.UI;
using Newtonsoft.Json;

namespace IxviVex
   {
   /// <summary>
   /// One instance is bound to one ActClass2. Apart from the mutable ignoreMissingFields flag, it
   /// holds only the handles read in the constructor, so every call works against the same database
   /// connection.
   /// </summary>
   public class ActClass_Contacts
      {

      /// <summary>
      /// Public, static and not readonly, so a change by any caller is seen by every instance.
      /// </summary>
      public static String MenuURN = "MENU_URN_CONTACTS";

      /// <summary>
      /// Supplies the framework handles and the helpers used below: parseDate, parseTime,
      /// formatPhone, Users.getUser and its own Contacts instance. nextID and one date-range lookup
      /// call that instance instead of this one.
      /// </summary>
      private ActClass2 General;
      /// <summary>
      /// Holds the reference General.actfwk had when the constructor ran; a later reassignment
      /// there is not seen here, although getField_Phone reads General.actfwk directly.
      /// </summary>
      private ActFramework actfwk;
      private ActApplication actapp;

      /// <summary>
      /// False by default. When true, getFieldDescriptor(string) returns null for an unknown name
      /// instead of throwing, and callers then fall back to their defaults: false,
      /// DateTime.MinValue, 0, null, an empty string or Accessor.Empty. The display-name and
      /// secondary-field resolvers ignore this flag and always throw.
      /// </summary>
      public bool ignoreMissingFields;

      /// <summary>
      /// The ActClass2 must already have its framework and application handles set, because they
      /// are read once here and never refreshed.
      /// </summary>
      public ActClass_Contacts(ActClass2 _ActClass2)
         {
         General = _ActClass2;
         actfwk = General.actfwk;
         actapp = General.actapp;
         }

      /// <summary>
      /// Returns the full name without as many trailing characters as the last name has, then
      /// trimmed. For FullName "Mary Ann Smith" and LastName "Smith", five characters are cut,
      /// giving "Mary Ann ", then "Mary Ann". Only the length of LastName is used; its text is not
      /// compared except for the exact-equality case. A blank full name gives "", a blank last name
      /// gives the whole full name, and a full name equal to the last name gives "".
      /// </summary>
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      public string Get_GivenNames(Contact c)
         {
         string retVal;
         if (string.IsNullOrWhiteSpace(c.FullName))
            retVal = "";
         else if (string.IsNullOrWhiteSpace(c.LastName))
            retVal = c.FullName.ToString();
         else if (c.FullName.ToString() == c.LastName)
            retVal = "";
         else
            retVal = c.FullName.Substring(0, c.FullName.Length - c.LastName.Length).Trim();

         return retVal;
         }


      /// <summary>
      /// Tries in order: for a dotted name, a direct lookup; then a case-insensitive scan of every
      /// descriptor's display name, which wins over the direct result when both match; then the
      /// direct result; then a designer-name lookup. When all of these fail it throws, whatever
      /// ignoreMissingFields says.
      /// </summary>
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      public ContactFieldDescriptor getFieldDescriptor_ByDisplayName(string _FieldName)
         {
         const string _This = "public ContactFieldDescriptor getFieldDescriptor_ByDisplayName(string _FieldName)";
         ContactFieldDescriptor fd = null;

         // A null _FieldName throws here, outside any try block.
         bool contains_Period = _FieldName.IndexOf(".") > -1;
         if (contains_Period)
            {
            // The character at index 1 (the second character) picks the name type: uppercase
            // selects DatabaseIndependent, anything else DisplayName. A name that is only "." is
            // one character long, so this call throws ArgumentOutOfRangeException. Errors from the
            // lookup below are not caught either.
            bool isFirst_UpperCase = char.IsUpper(_FieldName, 1);

            fd = isFirst_UpperCase
            ? actfwk.Contacts.GetContactFieldDescriptor(_FieldName, FieldNameType.DatabaseIndependent)
            : actfwk.Contacts.GetContactFieldDescriptor(_FieldName, FieldNameType.DisplayName);
            }

         // Any exception while listing or comparing, such as a descriptor whose DisplayName is
         // null, ends the scan silently and moves on to the next strategy.
         try
            {
            var fds = actfwk.Contacts.GetContactFieldDescriptors();
            foreach (var _fd in fds)
               if (_FieldName.ToLower() == _fd.DisplayName.ToLower())
                  {
                  fd = _fd;
                  return fd;
                  }
            }
         catch
            {
            }

         if (fd != null)
            return fd;

         // Designer names are tried last, and only when neither the direct lookup nor the
         // display-name scan produced a descriptor.
         try
            {
            fd = actfwk.Contacts.GetContactFieldDescriptor(_FieldName, FieldNameType.DesignerName);
            if (fd != null)
               return fd;
            }
         catch
            {
            }

         throw new Exception(string.Format("Invalid Contact Field Name '{0}'.", _FieldName));
         }

      /// <summary>
      /// Tries _RealName through getFieldDescriptor(string), and only an exception sends it to the
      /// display-name path. When ignoreMissingFields is true a miss returns null instead of
      /// throwing, so the display-name fallback never runs and null is returned.
      /// </summary>
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      public ContactFieldDescriptor getFieldDescriptor(string _RealName, string _DisplayName)
         {
         ContactFieldDescriptor d;

         try
            {
            d = getFieldDescriptor(_RealName);
            }
         catch
            {
            // Keeps only the text after the first period, so "Contact.City" becomes "City" before
            // the display-name search.
            if (_DisplayName.Contains("."))
               _DisplayName = _DisplayName.Substring(_DisplayName.IndexOf('.') + 1);

            d = getFieldDescriptor_ByDisplayName(_DisplayName);
            }

         return d;
         }

      /// <summary>
      /// The resolver behind nearly every name-based method in this class. A dotted name is looked
      /// up directly first, with the second character choosing database-independent or display
      /// name; otherwise, or on a miss, display names are compared case-insensitively. Any
      /// exception, including the one a null or one-character dotted name causes, is swallowed and
      /// counts as no match.
      /// </summary>
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      public ContactFieldDescriptor getFieldDescriptor(string _FieldName)
         {
         const string _This = "public ContactFieldDescriptor getFieldDescriptor (string _FieldName)";

         try
            {
            ContactFieldDescriptor fd = null;
            // Same rule as the display-name resolver: an uppercase character at index 1 selects
            // the database-independent name, anything else the display name.
            if (_FieldName.IndexOf(".") > -1)
               {
               if (char.IsUpper(_FieldName, 1))
                  fd = this.actfwk.Contacts.GetContactFieldDescriptor(_FieldName, FieldNameType.DatabaseIndependent);
               else
                  fd = this.actfwk.Contacts.GetContactFieldDescriptor(_FieldName, FieldNameType.DisplayName);
               }
            if (fd != null)
               return fd;

            var fds = this.actfwk.Contacts.GetContactFieldDescriptors();
            foreach (var _fd in fds)
               if (_FieldName.ToLower() == _fd.DisplayName.ToLower())
                  {
                  return _fd;
                  }
            }
         catch
            {
            }

         // Reached on a miss or after a swallowed exception; only here does ignoreMissingFields
         // change the outcome.
         if (!ignoreMissingFields)
            throw new Exception(string.Format("Invalid Contact Field Name '{0}'.", _FieldName));

         return null;
         }

      /// <summary>
      /// Matches only secondary-contact display names, compared case-insensitively, and always
      /// throws when nothing matches.
      /// </summary>
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      public ContactFieldDescriptor getSecondaryContactFieldDescriptor(string _FieldName)
         {
         const string _This = "ContactFieldDescriptor getSecondaryContactFieldDescriptor (string _FieldName)";

         try
            {
            var columns = this.actfwk.Contacts.GetSecondaryContactFieldDescriptors();
            foreach (var _column in columns)
               if (_FieldName.ToLower() == _column.DisplayName.ToLower())
                  {
                  return _column;
                  }
            }
         catch
            {
            }

         throw new Exception(string.Format("Invalid Contact Field Name '{0}'.", _FieldName));
         }

      /// <summary>
      /// Returns the raw stored value, which may be null or DBNull. An unknown name yields
      /// string.Empty only when ignoreMissingFields is true; otherwise the resolver throws first.
      /// </summary>
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      public object getField(Contact _Contact, string _FieldName)
         {
         ContactFieldDescriptor descriptor = null;
         object val;
         descriptor = this.getFieldDescriptor(_FieldName);
         if (descriptor != null)
            val = descriptor.GetValue(_Contact);
         else
            val = string.Empty;
         return val;
         }

      /// <summary>
      /// A null descriptor yields null here, while the name-based overload yields string.Empty, so
      /// callers that compare the result must allow for both.
      /// </summary>
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      public object getField(Contact _Contact, ContactFieldDescriptor _FieldDescriptor)
         {
         object val;
         if (_FieldDescriptor != null)
            val = _FieldDescriptor.GetValue(_Contact);
         else
            val = null;
         return val;
         }

      /// <summary>
      /// Resolves the name and then uses the descriptor overload; an unresolved name gives false.
      /// </summary>
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      public bool getField_Bool(Contact _Contact, string _FieldName)
         {
         Boolean Result = false;
         ContactFieldDescriptor column = this.getFieldDescriptor(_FieldName);
         if (column != null)
            Result = getField_Bool (_Contact, column);
         return Result;
         }

      /// <summary>
      /// Gives true only when a Boolean field holds true, or when a stored string parses with
      /// Boolean.TryParse, which accepts "true" and "false" in any case but not "yes" or "1". A
      /// null contact, null descriptor, null or DBNull value gives false. setField accepts more
      /// words for true than this method reads back.
      /// </summary>
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      public bool getField_Bool(Contact _Contact, ContactFieldDescriptor _FieldDescriptor)
         {
         const string _This = "ActClass_Contacts.getField_Bool";

         bool result = false;
         object _Value;

         if ((_Contact != null) && (_FieldDescriptor != null))
            {
            _Value = _FieldDescriptor.GetValue(_Contact);
            if (_Value != DBNull.Value && _Value != null)
               {
               // The value of a Boolean field is cast directly, so a boxed value of any other type
               // throws InvalidCastException.
               if (_FieldDescriptor.ACTFieldType == FieldDataType.Boolean)
                  result = (bool)_Value;
               else if (_Value.GetType() == typeof(String))
                  {
                  Boolean val;
                  if (Boolean.TryParse(_Value.ToString(), out val))
                     result = val;
                  }
               }
			}
         return result;
         }

      /// <summary>
      /// Same parsing as the bool overload, but maps the result to one of the two caller strings. A
      /// failed parse, a missing value or a null argument selects _FalseValue.
      /// </summary>
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      public string getField_Bool(Contact _Contact, ContactFieldDescriptor _FieldDescriptor, string _TrueValue, string _FalseValue)
         {
         const string _This = "ActClass_Contacts.getField_Bool";
         String NewVal;
         bool _B = false;
         object _Value;

         if ((_Contact != null) && (_FieldDescriptor != null))
            {
            _Value = _FieldDescriptor.GetValue(_Contact);
            if (_Value != DBNull.Value && _Value != null)
               {
               if (_FieldDescriptor.ACTFieldType == FieldDataType.Boolean)
                  _B = (bool)_Value;
               else if (_Value.GetType() == typeof(String))
                  Boolean.TryParse(_Value.ToString(), out _B);
               }
            }
         if (_B == true)
            NewVal = _TrueValue;
         else
            NewVal = _FalseValue;
         return NewVal;
         }

      /// <summary>
      /// DateTime.MinValue stands for "no value", both for an unresolved name and for an empty
      /// field.
      /// </summary>
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      public DateTime getField_DateTime(Contact _Contact, string _FieldName)
         {
         const string _This = "ActClass_Contacts.getField_DateTime";
         DateTime result = DateTime.MinValue;
         ContactFieldDescriptor column = this.getFieldDescriptor(_FieldName);
         if (column != null)
            result = this.getField_DateTime(_Contact, column);
         return result;
         }

      /// <summary>
      /// A stored DateTime is returned as is. A stored string is parsed with DateTime.TryParse
      /// under the current culture, and a failure gives MinValue. Null, DBNull and any other type
      /// also give MinValue.
      /// </summary>
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      public DateTime getField_DateTime(Contact _Contact, ContactFieldDescriptor _FieldDescriptor)
         {
         const string _This = "ActClass_Contacts.getField_DateTime";
         DateTime result = DateTime.MinValue;

         if ((_Contact != null) && (_FieldDescriptor != null))
            {
            object dtobj = _FieldDescriptor.GetValue(_Contact);
            if (dtobj != DBNull.Value && dtobj != null)
               {
               if (dtobj.GetType() == typeof(DateTime))
                  result = (DateTime)dtobj;
               else if (dtobj.GetType() == typeof(String))
                  {
                  DateTime dt;
                  if (DateTime.TryParse(dtobj.ToString(), out dt))
                     result = dt;
                  else
                     result = DateTime.MinValue;
                  }
               }
            }
         return result;
         }

      /// <summary>
      /// Returns the first descriptor, in the framework's order, whose column name starts with the
      /// text, compared case-insensitively. "cust" would match the first column beginning with
      /// "cust". With no match, or if listing fails, it falls back to getFieldDescriptor, which may
      /// throw or return null.
      /// </summary>
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      public ContactFieldDescriptor getFieldDescriptor_ColumnName_StartsWith(string _FieldName)
         {
         try
            {
            var columns = (ContactFieldDescriptor[])this.actfwk.Contacts.GetContactFieldDescriptors();
            foreach (var _column in columns)
               if ((_column.ColumnName.ToLower()).StartsWith(_FieldName.ToLower()))
                  {
                  return _column;
                  }
            }
         catch
            {
            }

         return this.getFieldDescriptor(_FieldName);
         }

      /// <summary>
      /// Same as getField_DateTime but returns null instead of MinValue when the name, the value or
      /// the parse is missing.
      /// </summary>
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      public DateTime? getField_DateTimeN(Contact _Contact, string _FieldName)
         {
         const string _This = "ActClass_Contacts.getField_DateTime";
         DateTime? result = null;
         ContactFieldDescriptor column = this.getFieldDescriptor(_FieldName);
         if (column != null)
            result = this.getField_DateTimeN(_Contact, column);
         return result;
         }

      /// <summary>
      /// A stored MinValue is returned as a value, not as null; only null, DBNull, unparsable
      /// strings and other types give null.
      /// </summary>
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      public DateTime? getField_DateTimeN(Contact _Contact, ContactFieldDescriptor _FieldDescriptor)
         {
         const string _This = "ActClass_Contacts.getField_DateTimeN";
         DateTime? result = null;
         if ((_Contact != null) && (_FieldDescriptor != null))
            {
            object dtobj = _FieldDescriptor.GetValue(_Contact);
            if (dtobj != DBNull.Value && dtobj != null)
               {
               if (dtobj.GetType() == typeof(DateTime))
                  result = (DateTime)dtobj;
               else if (dtobj.GetType() == typeof(String))
                  {
                  DateTime dt;
                  if (DateTime.TryParse(dtobj.ToString(), out dt))
                     result = dt;
                  else
                     result = null;
                  }
               }
            }
         return result;
         }

      /// <summary>
      /// Zero is returned both for a real zero and for an unresolved name or a missing value; use
      /// getField_DecimalN to tell them apart.
      /// </summary>
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      public decimal getField_Decimal(Contact _Contact, string _FieldName)
         {
         const string _This = "ActClass_Contacts.getField_Decimal";
         decimal result = 0;
         ContactFieldDescriptor column = this.getFieldDescriptor(_FieldName);
         if (column != null)
            result = this.getField_Decimal(_Contact, column);
         return result;
         }

      /// <summary>
      /// Only two combinations produce a value: a Decimal or Rate field holding a decimal, or a
      /// Numeric field holding an int, which is widened. Anything else, such as a string or a
      /// decimal in a Numeric field, gives 0.
      /// </summary>
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      public decimal getField_Decimal(Contact _Contact, ContactFieldDescriptor _FieldDescriptor)
         {
         const string _This = "ActClass_Contacts.getField_Decimal";
         decimal result = 0;
         object _Value;

         if ((_Contact != null) && (_FieldDescriptor != null))
            {
            _Value = _FieldDescriptor.GetValue(_Contact);
            if ((_FieldDescriptor.ACTFieldType == FieldDataType.Decimal || _FieldDescriptor.ACTFieldType == FieldDataType.Rate) && _Value != null && _Value.GetType() == typeof(decimal))
               {
               result = (decimal)_Value;
               }
            else if (_FieldDescriptor.ACTFieldType == FieldDataType.Numeric && _Value != null && _Value is int)
				{
                result = Convert.ToDecimal(_Value);
                }
			}

         return result;
         }

      /// <summary>
      /// Nullable form of getField_Decimal: an unresolved name or a missing value gives null.
      /// </summary>
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      public decimal? getField_DecimalN(Contact _Contact, string _FieldName)
         {
         const string _This = "ActClass_Contacts.getField_Decimal";
         decimal? result = null;
         ContactFieldDescriptor column = this.getFieldDescriptor(_FieldName);
         if (column != null)
            result = this.getField_DecimalN(_Contact, column);
         return result;
         }

      /// <summary>
      /// Follows the same type rules as getField_Decimal, with null in place of 0 for every case
      /// that does not match.
      /// </summary>
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      public decimal? getField_DecimalN(Contact _Contact, ContactFieldDescriptor _FieldDescriptor)
         {
         const string _This = "ActClass_Contacts.getField_Decimal";
         decimal? result = null;
         object _Value;

         if ((_Contact != null) && (_FieldDescriptor != null))
            {
            _Value = _FieldDescriptor.GetValue(_Contact);
            if ((_FieldDescriptor.ACTFieldType == FieldDataType.Decimal || _FieldDescriptor.ACTFieldType == FieldDataType.Rate) && _Value != null && _Value.GetType() == typeof(decimal))
               {
               result = (decimal)_Value;
               }
            else if (_FieldDescriptor.ACTFieldType == FieldDataType.Numeric && _Value != null && _Value is int)
               {
               result = Convert.ToDecimal(_Value);
               }
            }
         return result;
         }

      /// <summary>
      /// Zero is returned for an unresolved name, a missing value and any unsupported type alike.
      /// </summary>
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      public Int32 getField_Int(Contact _Contact, string _FieldName)
         {
         const string _This = "ActClass_Contacts.getField_Int";
         Int32 result = 0;
         ContactFieldDescriptor column = this.getFieldDescriptor(_FieldName);
         if (column != null)
            result = this.getField_Int(_Contact, column);
         return result;
         }

      /// <summary>
      /// Chooses by the runtime type of the value, not by the field type. An int is returned as is,
      /// and a decimal goes through Convert.ToInt32, which rounds half to even: 2.5 gives 2 and 3.5
      /// gives 4. A decimal outside the Int32 range throws OverflowException. Strings give 0.
      /// </summary>
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      public Int32 getField_Int(Contact _Contact, ContactFieldDescriptor _FieldDescriptor)
         {
         const string _This = "ActClass_Contacts.getField_Int";
         Int32 result = 0;
         object _Value;

         if ((_Contact != null) && (_FieldDescriptor != null))
            {
            _Value = _FieldDescriptor.GetValue(_Contact);
            if ((_Value != null) && (_Value.GetType() == typeof(int)))
               result = (Int32)_Value;
            else if ((_Value != null) && (_Value.GetType() == typeof(decimal)))
               result = Convert.ToInt32((decimal)_Value);
            }
         else
            result = 0;

         return result;
         }

      /// <summary>
      /// Nullable form of getField_Int; an unresolved name gives null.
      /// </summary>
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      public Int32? getField_IntN(Contact _Contact, string _FieldName)
         {
         const string _This = "ActClass_Contacts.getField_Int";
         Int32? result = null;
         ContactFieldDescriptor column = this.getFieldDescriptor(_FieldName);
         if (column != null)
            result = this.getField_IntN(_Contact, column);
         return result;
         }

      /// <summary>
      /// Same conversion rules as getField_Int, with null instead of 0 when the value is missing or
      /// of another type.
      /// </summary>
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      public Int32? getField_IntN(Contact _Contact, ContactFieldDescriptor _FieldDescriptor)
         {
         const string _This = "ActClass_Contacts.getField_Int";
         Int32? result = null;
         object _Value;

         if ((_Contact != null) && (_FieldDescriptor != null))
            {
            _Value = _FieldDescriptor.GetValue(_Contact);
            if ((_Value != null) && (_Value.GetType() == typeof(int)))
               result = (Int32)_Value;
            else if ((_Value != null) && (_Value.GetType() == typeof(decimal)))
               result = Convert.ToInt32((decimal)_Value);
            }
         return result;
         }

      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      public string getField_String(Contact _Contact, string _FieldName, bool _ReturnListDescription)
         {
         const string _This = "ActClass_Contacts.getField_String";
         string RtnVal = string.Empty;
         String ColumnName;
         ColumnName = _FieldName;
         ContactFieldDescriptor desc = this.getFieldDescriptor(ColumnName);
         // The raw string is fetched first. If the description is asked for and the field has a
         // pick list, an item matching the string case-insensitively with a non-blank description
         // replaces it. Pick-list errors leave the raw string.
         RtnVal = this.getField_String(_Contact, desc, null);
         // No string format is passed on the way in, so the digits-only phone mode is not
         // available through this overload.
         if (!_ReturnListDescription)
            return RtnVal;
         try
            {
            PickList List = this.actfwk.PickLists.GetPickList(desc);

            if (List != null)
               {
               PickListItem item = List.Items.FindByStringValue(RtnVal, true);
               if ((item != null) && !string.IsNullOrWhiteSpace(item.Description))
                  RtnVal = item.Description;
               }
            }
         catch
            {
            }
         return RtnVal;
         }

      /// <summary>
      /// _StringFormat has an effect only when it equals "Numbers" and the field is a phone field;
      /// any other value is ignored.
      /// </summary>
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      public string getField_String(Contact _Contact, string _FieldName, string _StringFormat = null)
         {
         const string _This = "ActClass_Contacts.getField_String";
         string result;
         ContactFieldDescriptor column = this.getFieldDescriptor(_FieldName);
         result = this.getField_String(_Contact, column, _StringFormat);
         return result;
         }

      /// <summary>
      /// Every Environment.NewLine becomes "&lt;br /&gt;". Other characters, such as "&lt;" or
      /// "&amp;", pass through unchanged.
      /// </summary>
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      public string getField_StringHTML(Contact _Contact, ContactFieldDescriptor _FieldDescriptor, string _StringFormat = null)
         {
         const string _This = "ActClass_Contacts.getField_StringHTML";
         string s = this.getField_String(_Contact, _FieldDescriptor, _StringFormat);
         if (!string.IsNullOrEmpty(s))
            {
            if (s.Contains(Environment.NewLine))
               s = s.Replace(Environment.NewLine, @"<br />");
            else if (s.Contains("\r\n"))
               s = s.Replace(@"\r\n", @"<br />");
            }
         return s;
         }

      /// <summary>
      /// Formats by field type. A phone field with the format "Numbers" keeps only its digits.
      /// Dates use the current culture's short date, and MinValue gives "". A Decimal uses "N2", so
      /// 1234.5 gives "1,234.50" under en-US. Time-only fields use the short time, time-zone fields
      /// the full ToString. Null and DBNull give "", as does a null contact or descriptor.
      /// </summary>
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      public string getField_String(Contact _Contact, ContactFieldDescriptor _FieldDescriptor, string _StringFormat = null)
         {
         const string _This = "ActClass_Contacts.getField_String";
         string result;
         object _Value;

         if ((_Contact != null) && (_FieldDescriptor != null))
            {
            _Value = _FieldDescriptor.GetValue(_Contact);
            if (_Value == DBNull.Value || _Value == null)
               result = "";
            else
               {
               // Digits only: "+1 (555) 010-2000" becomes "15550102000", dropping the plus sign,
               // the spaces and the punctuation.
               if (_FieldDescriptor.ACTFieldType == FieldDataType.LookupPhoneNumber && _StringFormat == "Numbers" && _Value is string)
                  {
                  StringBuilder stringBuilder = new StringBuilder();
                  foreach (char c in (string)_Value)
                     {
                     if (char.IsDigit(c))
                        stringBuilder.Append(c);
                     }
                  result = stringBuilder.ToString();
                  }
               else if ((_FieldDescriptor.ACTFieldType == FieldDataType.DateOnly || _FieldDescriptor.ACTFieldType == FieldDataType.DateAndTime) && _Value is DateTime)
                  {
                  // A date field holding DateTime.MinValue is shown as blank rather than as the
                  // first day of year one.
                  if (((DateTime)_Value) == DateTime.MinValue)
                     result = string.Empty;
                  else
                     result = ((DateTime)_Value).ToShortDateString();
                  }
               else if (_FieldDescriptor.ACTFieldType == FieldDataType.Decimal && _Value is decimal)
                  {
                  var d = (decimal)_Value;
                  result = d.ToString("N2");
                  }
               else if (_FieldDescriptor.ACTFieldType == FieldDataType.TimeOnly && _Value is DateTime)
                  {
                  var dt = (DateTime)_Value;
                  result = dt.ToShortTimeString();
                  }
               else if (_FieldDescriptor.ACTFieldType == FieldDataType.DateTimeTimeZone && _Value is DateTime)
                  {
                  var dt = (DateTime)_Value;
                  result = dt.ToString();
                  }
               else
                  result = _Value.ToString();
               }
            }
         else
            result = string.Empty;

         return result;
         }

      /// <summary>
      /// Uppercases with the current culture. An empty or missing value gives null rather than "".
      /// </summary>
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      public string getField_StringN_ToUpper(Contact _Contact, string _FieldName)
         {
         const string _This = "ActClass_Contacts.getField_String";
         string result = null;
         ContactFieldDescriptor column = this.getFieldDescriptor(_FieldName);
         var s = this.getField_StringN(_Contact, column);
         if (!string.IsNullOrEmpty(s))
            result = s.ToUpper();
         else
            result = null;
         return result;
         }

      /// <summary>
      /// Turns "" into null, which the descriptor overload does not do for a stored empty string.
      /// </summary>
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      public string getField_StringN(Contact _Contact, string _FieldName)
         {
         const string _This = "ActClass_Contacts.getField_String";
         string result = null;
         ContactFieldDescriptor column = this.getFieldDescriptor(_FieldName);
         var s = this.getField_StringN(_Contact, column);
         if (string.IsNullOrEmpty(s) || s.Length == 0)
            s = null;
         result = s;

         return result;
         }

      /// <summary>
      /// Formats like getField_String but uses null for a missing value, a MinValue date and a null
      /// contact or descriptor. A DBNull value matches none of the type branches and reaches the
      /// final null. A stored empty string is returned as "", not null.
      /// </summary>
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      public string getField_StringN(Contact _Contact, ContactFieldDescriptor _FieldDescriptor)
         {
         const string _This = "ActClass_Contacts.getField_String";
         string result;
         object _Value;

         if ((_Contact != null) && (_FieldDescriptor != null))
            {
            _Value = _FieldDescriptor.GetValue(_Contact);
            if ((_Value != null) && (_FieldDescriptor.ACTFieldType == FieldDataType.DateOnly || _FieldDescriptor.ACTFieldType == FieldDataType.DateAndTime) && (_Value.GetType() == typeof(DateTime)))
               {
               if (((DateTime)_Value) == DateTime.MinValue)
                  result = null;
               else
                  result = ((DateTime)_Value).ToShortDateString();
               }
            else if ((_FieldDescriptor.ACTFieldType == FieldDataType.TimeOnly) && (_Value is DateTime))
               {
               var dt = (DateTime)_Value;
               result = dt.ToShortTimeString();
               }
            else if ((_FieldDescriptor.ACTFieldType == FieldDataType.DateTimeTimeZone) && (_Value is DateTime))
               {
               var dt = (DateTime)_Value;
               result = dt.ToString();
               }
            else if ((_FieldDescriptor.ACTFieldType == FieldDataType.Decimal) && (_Value is decimal))
               {
               decimal d = (decimal)_Value;
               result = d.ToString("N2");
               }
            else if ((_Value != DBNull.Value) && (_Value != null))
               {
               result = _Value.ToString();
               }
            else
               {
               result = null;
               }
            }
         else
            {
            result = null;
            }
         return result;
         }

      /// <summary>
      /// Builds the key "Table.Column" from the descriptor, asks the phone manager for the matching
      /// phone descriptor and casts its value to PhoneNumber. Any exception, including a failed
      /// cast, gives null, as does a null contact or descriptor.
      /// </summary>
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      public PhoneNumber getField_Phone(Contact _Contact, ContactFieldDescriptor _FieldDescriptor)
         {
         const string _This = "public PhoneNumber getField_Phone(Contact _Contact, ContactFieldDescriptor _FieldDescriptor)";
         PhoneNumber result = null;
         if ((_Contact != null) && (_FieldDescriptor != null))
            {
            try
               {
               var selected_descriptor = General.actfwk.PhoneManager.GetPhoneNumberFieldDescriptor(String.Format("{0}.{1}", _FieldDescriptor.TableName, _FieldDescriptor.ColumnName));
               if (selected_descriptor != null)
                  {
                  result = (PhoneNumber)selected_descriptor.GetValue(_Contact);
                  }
               }
            catch
               {
               result = null;
               }
            }
         return result;
         }

      /// <summary>
      /// An unknown name throws unless ignoreMissingFields is true, in which case the null
      /// descriptor leads to a null result.
      /// </summary>
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      public PhoneNumber getField_Phone(Contact _Contact, string _FieldName)
         {
         PhoneNumber result;
         var descriptor = this.getFieldDescriptor(_FieldName);
         result = getField_Phone(_Contact, descriptor);
         return result;
         }

      /// <summary>
      /// A PhoneNumber object written to a phone field goes straight to the phone descriptor,
      /// skipping the truncation and formatting the descriptor overload applies to phone text. A
      /// null value is turned into "", which the descriptor overload then treats as empty. An
      /// unresolved name with ignoreMissingFields set writes nothing. Exceptions are rethrown with
      /// their original stack trace.
      /// </summary>
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      public void setField(Contact _Contact, string _FieldName, object _FieldValue)
         {
         const string _This = "ActClass_Contacts.setField";
         try
            {
            ContactFieldDescriptor descriptor = this.getFieldDescriptor(_FieldName);
            if (descriptor != null)
               {
               if ((descriptor.ACTFieldType == FieldDataType.LookupPhoneNumber) && (_FieldValue is PhoneNumber))
                  {
                  PhoneNumberFieldDescriptor phoneDescriptor = this.actfwk.PhoneManager.GetPhoneNumberFieldDescriptor(String.Format("{0}.{1}", descriptor.TableName, descriptor.ColumnName));
                  phoneDescriptor.SetValue(_Contact, _FieldValue);
                  }
               else if (_FieldValue != null)
                  setField(_Contact, descriptor, _FieldValue);
               else
                  setField(_Contact, descriptor, "");
               }
            }
		 catch (Exception ex)
            {
            var msg = ex.Message;
            throw;
            }
         }

      /// <summary>
      /// A field counts as blank only when GetValue returns null; DBNull or "" count as filled. The
      /// result is true once a write has been attempted without an exception, even when setField
      /// skipped the write because the field disallows empties. Any exception is swallowed and
      /// gives false.
      /// </summary>
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      public bool setField_IfBlank(Contact _Contact, string _FieldName, object _FieldValue)
         {
         const string _This = "ActClass_Contacts.setField_IfBlank";
         try
            {
            ContactFieldDescriptor descriptor = this.getFieldDescriptor(_FieldName);
            if (descriptor != null)
               {
               var current_value = descriptor.GetValue(_Contact);
               bool is_blank = current_value == null;
               if (is_blank)
                  {
                  if (_FieldValue != null)
                     setField(_Contact, descriptor, _FieldValue);
                  else
                     setField(_Contact, descriptor, "");
                  return true;
                  }
               }
			}
         catch (Exception ex)
            {
            var msg = ex.Message;
            }
		return false;
		}

		/// <summary>
		/// Resolves the name and returns the parsed list; with ignoreMissingFields set, an unknown
		/// name gives an empty list.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      public List<string> getField_MultiSelect(Contact CONTACT, string FIELDNAME)
         {
         return getField_MultiSelect(CONTACT, getFieldDescriptor(FIELDNAME));
         }

      /// <summary>
      /// Splits the formatted text on ';', drops empty entries and trims each item. "Red;
      /// Blue;;Green " gives "Red", "Blue" and "Green". An entry of only spaces, as in "a; ;b",
      /// survives the split and is kept as "".
      /// </summary>
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      public List<string> getField_MultiSelect(Contact CONTACT, ContactFieldDescriptor FIELD)
         {
         var value = getField_String(CONTACT, FIELD);
         List<string> list = !string.IsNullOrEmpty(value) ? new List<string>(value.Split(new char[1] { ';' }, StringSplitOptions.RemoveEmptyEntries)) : new List<string>();
         if (list.Count > 0)
            {
            int i = 0;
            while (i < list.Count)
               {
               list[i] = list[i].Trim();
               i = i + 1;
               }
            }
         return list;
         }

      /// <summary>
      /// The central writer for every setField path. It reads the AllowEmpty attribute, decides
      /// whether the value is empty, lets an empty Boolean take the field's default value, skips
      /// the write for a disallowed empty and writes "" for an allowed one. Any other value is
      /// trimmed to text and converted by data type. A null descriptor does nothing.
      /// </summary>
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      public void setField(Contact _Contact, ContactFieldDescriptor _FieldDescriptor, object _FieldValue)
         {
         const string _This = "ActClass_Contacts.setField";
         bool allowEmpty;
         bool isEmpty;
         string val;
         StringSizeAttribute stringSizeAttribute;
         FieldDataType aCTFieldType;

         if (_FieldDescriptor == null)
            return;

         allowEmpty = true;
         try
            {
            // When the attribute is absent the indexer result cannot be read, the exception is
            // swallowed and allowEmpty stays true.
            allowEmpty = ((AllowEmptyFieldAttribute)_FieldDescriptor.Attributes[typeof(AllowEmptyFieldAttribute)]).AllowEmpty;
            }
         catch
            {
            }

         // Only null and a value whose ToString() is "" count as empty. Whitespace such as " "
         // does not: it becomes "" after the trim below and reaches the type branch. A Numeric
         // field, for example, then finds no digits and throws FormatException out of this method.
         isEmpty = (_FieldValue == null) || (_FieldValue.ToString() == string.Empty);
         if ((_FieldDescriptor.ACTFieldType == FieldDataType.Boolean) && isEmpty)
            {
            try
               {
               // Uses the field's default only if the attribute exists; otherwise the exception is
               // swallowed and the empty Boolean is written as "" or skipped, as allowEmpty
               // decides.
               _FieldValue = ((DefaultFieldValueAttribute)_FieldDescriptor.Attributes[typeof(DefaultFieldValueAttribute)]).DefaultValue;
               isEmpty = false;
               }
            catch
               {
               }
            }

         if (!allowEmpty && isEmpty)
            return;

         // An empty value is written as "", not null, so a later setField_IfBlank sees the field
         // as filled if GetValue returns that empty string.
         if (isEmpty)
            {
            _FieldDescriptor.SetValue(_Contact, "");
            return;
            }

         val = _FieldValue.ToString().Trim();
         aCTFieldType = _FieldDescriptor.ACTFieldType;
         switch (aCTFieldType)
            {
            // A real bool is stored unchanged. Text counts as true only for "yes", "true", "on" or
            // "checked" in any case; anything else, such as "no", "1" or "y", stores false.
            case FieldDataType.Boolean:
               if (_FieldValue.GetType() == typeof(bool))
                  _FieldDescriptor.SetValue(_Contact, _FieldValue);
               else
                  {
                  bool flag4 = false;
                  try
                     {
                     switch (val.ToLower())
                        {
                        case "yes":
                        case "true":
                        case "on":
                        case "checked":
                           flag4 = true;
                           break;
                        }
                     }
                  catch
                     {
                     }
                  _FieldDescriptor.SetValue(_Contact, flag4);
                  }
               break;
            case FieldDataType.TextBox_Small:
            case FieldDataType.TextBox_Large:
            case FieldDataType.Text_MultiLine:
            case FieldDataType.Text_Transactional:
               // Text longer than the field's StringSizeAttribute size is cut. With size 10,
               // "Hello World!" is stored as "Hello Worl". A field without that attribute makes
               // the Size read throw.
               stringSizeAttribute = (StringSizeAttribute)_FieldDescriptor.Attributes[typeof(StringSizeAttribute)];
               if (stringSizeAttribute.Size < val.Length)
                  _FieldDescriptor.SetValue(_Contact, val.Substring(0, stringSizeAttribute.Size));
               else
                  _FieldDescriptor.SetValue(_Contact, val);
               break;
            // An Int32 is stored as is. Other values first lose trailing '%' signs and go through
            // Convert.ToInt32, so "45%" gives 45. When that fails, the fallback collects digits up
            // to the first '.', skipping everything else: "1,234.56" gives 1234, "$12.9" gives 12
            // without rounding, and "-5x" gives 5 without its sign. Text with no digits makes the
            // final conversion throw.
            case FieldDataType.Numeric:
               if (typeof(Int32) == _FieldValue.GetType())
                  _FieldDescriptor.SetValue(_Contact, _FieldValue);
               else
                  {
                  try
                     {
                     _FieldDescriptor.SetValue(_Contact, Convert.ToInt32(val.TrimEnd(new char[1] { '%' })));
                     }
                  catch
                     {
                     string num = "";
                     foreach (char c in val)
                        {
                        if (char.IsDigit(c))
                           {
                           num = num + c.ToString();
                           }
                        else
                           {
                           if (c == '.')
                              break;
                           }
                        }
                     _FieldDescriptor.SetValue(_Contact, Convert.ToInt32(num));
                     }
                  }
               break;
            // A decimal is stored as is. Text loses "$", the current culture's group separator and
            // trailing '%' before Convert.ToDecimal, so "$1,234.50" gives 1234.50 under en-US and
            // "12.5%" gives 12.5, not 0.125. A conversion failure is not caught here.
            case FieldDataType.Decimal:
            case FieldDataType.Rate:
               if (typeof(Decimal) == _FieldValue.GetType())
                  _FieldDescriptor.SetValue(_Contact, _FieldValue);
               else
                  _FieldDescriptor.SetValue(_Contact, Convert.ToDecimal(val.Replace("$", "").Replace(System.Globalization.NumberFormatInfo.CurrentInfo.NumberGroupSeparator, "").TrimEnd(new char[1] { '%' })));
               break;
            // A DateTime other than MinValue is stored directly. A double is read as an OLE
            // Automation date, whose fraction is the time of day, so .5 is noon. Anything else
            // goes through General.parseDate, and a MinValue result clears the field with "".
            // Every exception in this branch is swallowed, so a failed write leaves the field as
            // it was, with no error.
            case FieldDataType.DateOnly:
            case FieldDataType.DateAndTime:
            case FieldDataType.DateTimeTimeZone:
               try
                  {
                  if ((typeof(DateTime) == _FieldValue.GetType()) && (((DateTime)_FieldValue) != DateTime.MinValue))
                     _FieldDescriptor.SetValue(_Contact, _FieldValue);
                  else if (typeof(Double) == _FieldValue.GetType())
                     _FieldDescriptor.SetValue(_Contact, DateTime.FromOADate((Double)_FieldValue));
                  else
                     {
                     DateTime dt = General.parseDate(val);
                     if (dt != DateTime.MinValue)
                        _FieldDescriptor.SetValue(_Contact, dt);
                     else
                        _FieldDescriptor.SetValue(_Contact, "");
                     }
                  }
               catch
                  {
                  }
               break;
            // Same order as the date branch, but text goes through General.parseTime; failures are
            // likewise swallowed.
            case FieldDataType.TimeOnly:
               try
                  {
                  if ((typeof(DateTime) == _FieldValue.GetType()) && (((DateTime)_FieldValue) != DateTime.MinValue))
                     _FieldDescriptor.SetValue(_Contact, _FieldValue);
                  else if (typeof(Double) == _FieldValue.GetType())
                     _FieldDescriptor.SetValue(_Contact, DateTime.FromOADate((Double)_FieldValue));
                  else
                     {
                     DateTime tm = General.parseTime(val);
                     if (tm != DateTime.MinValue)
                        _FieldDescriptor.SetValue(_Contact, tm);
                     else
                        _FieldDescriptor.SetValue(_Contact, "");
                     }
                  }
               catch
                  {
                  }
               break;
            // Text is cut to 32 characters and formatted by General.formatPhone with the country
            // the phone manager reports for this contact. It is written through the phone
            // descriptor found by "Table.Column". This branch has no try, so errors reach the
            // caller.
            case FieldDataType.LookupPhoneNumber:
               {
               var selected_descriptor = actfwk.PhoneManager.GetPhoneNumberFieldDescriptor(_FieldDescriptor.TableName + "." + _FieldDescriptor.ColumnName);
               var lkpCountry = actfwk.PhoneManager.CountryNameFromEntity(_Contact);
               if (val.Length > 32)
                  val = val.Substring(0, 32);
               selected_descriptor.SetValue(_Contact, this.General.formatPhone(val, lkpCountry, false));
               }
               break;
            // Any other field type receives the trimmed text.
            default:
               _FieldDescriptor.SetValue(_Contact, val);
               break;
            }
         }

      /// <summary>
      /// Returns one more than the highest numeric ID found, left-padded to _PaddingCount with
      /// _PaddingCharacter. Only the returned text is produced; no contact is written, so a caller
      /// must save it before the next call can see it. The field is read through General.Contacts,
      /// whose ignoreMissingFields may differ from this instance's.
      /// </summary>
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      public string nextID(string _FieldName, int _Default, int _PaddingCount, char _PaddingCharacter)
         {
         const string _This = "ActClass_Contacts.nextID";
         ContactList tmpContacts;
         int tmpIDInt;
         int parsedID;
         string Temp;
         // Contacts are sorted descending on the ID field. Every value that parses as an int is
         // checked and the highest is kept, and non-numeric values are skipped. The sort follows
         // the field's stored type, so on a text field "9" sorts above "10".
         tmpContacts = this.actfwk.Contacts.GetContacts(new SortCriteria[] { new SortCriteria(General.Contacts.getFieldDescriptor(_FieldName), ListSortDirection.Descending) });
         // Kept only when no contact has an ID that parses as an int: with _Default 0, padding 5
         // and '0', the result is "00001".
         tmpIDInt = _Default;
         bool found = false;
         if ((tmpContacts != null) && (tmpContacts.Count > 0))
            foreach (Contact c in tmpContacts)
               try
                  {
                  var s = General.Contacts.getField_String(c, _FieldName);
                  // The !found test lets the first parsed ID replace _Default even when it is
                  // lower, so _Default 100 with IDs up to 5 gives "6", not "101". IDs "7", "12"
                  // and "abc" with padding 5 give "00013".
                  if (int.TryParse(s, out parsedID) && (!found || parsedID > tmpIDInt))
                     {
                     tmpIDInt = parsedID;
                     found = true;
                     }
                  }
               catch
                  {
                  }
         // PadLeft never shortens, so an ID longer than _PaddingCount is returned in full.
         Temp = (tmpIDInt + 1).ToString().PadLeft(_PaddingCount, _PaddingCharacter);
         return Temp;
         }

      /// <summary>
      /// Returns the first contact linked to the activity when they are sorted by full name, or
      /// null when there are none.
      /// </summary>
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      public Contact getContact(Act.Framework.Activities.Activity _Activity)
         {
         const string _This = "ActClass_Contacts.getContact (_Activity)";
         Contact result;
         ContactList TmpRecords;
         result = null;
         TmpRecords = this.actfwk.Activities.ActivityContactsAsContactList(_Activity, this.SortBy_ContactName);
         if ((TmpRecords != null))
            {
            if ((TmpRecords.Count > 0))
               {
               result = TmpRecords[0];
               }
            else
               result = null;
            }
         return result;
         }

      /// <summary>
      /// Removes as many leading characters as FirstName has and as many trailing ones as LastName
      /// has, then trims. "John Paul Smith" with first name "John" and last name "Smith" leaves "
      /// Paul ", which gives "Paul". Only lengths are used. If the cuts run past the string,
      /// Substring throws and the catch returns "". A name with no middle part, such as "John
      /// Smith", leaves " ", which trims to "".
      /// </summary>
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      public string GetMiddleName(Act.Framework.Contacts.Contact CONTACT)
         {
         const string _This = "ActClass_Contacts.GetMiddleName";
         string TmpA;

         if (!string.IsNullOrEmpty(CONTACT.FullName))
            {
            try
               {
               String TmpName = CONTACT.FullName;

               if (!string.IsNullOrEmpty(CONTACT.FirstName))
                  {
                  TmpName = TmpName.Substring(CONTACT.FirstName.Length);
                  }
               if (!string.IsNullOrEmpty(CONTACT.LastName))
                  {
                  TmpName = TmpName.Substring(0, TmpName.Length - CONTACT.LastName.Length);
                  }

               if (!string.IsNullOrEmpty(TmpName))
                  {
                  TmpA = TmpName.Trim();
                  return TmpA;
                  }
               }
            catch
               {
               }
            }

         return String.Empty;
         }

      /// <summary>
      /// Same split as GetMiddleName, with an empty result turned into null.
      /// </summary>
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      public string GetMiddleNameN(Act.Framework.Contacts.Contact CONTACT)
         {
         const string _This = "ActClass_Contacts.GetMiddleName";
         String TmpA;

         TmpA = GetMiddleName(CONTACT);
         if (!String.IsNullOrEmpty(TmpA))
            return TmpA;
         else
            return null;
         }

      /// <summary>
      /// Looks the contact up by ID and returns the first record, or null when the list is null or
      /// empty.
      /// </summary>
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      public Act.Framework.Contacts.Contact getContact(Guid _ContactID)
         {
         const string _This = "ActClass_Contacts.getContact (GUID)";
         Act.Framework.Contacts.ContactList TmpRecords;
         Act.Framework.Contacts.Contact result;
         TmpRecords = (Act.Framework.Contacts.ContactList)this.actfwk.Contacts.GetContactsByID(null, new Guid[] { _ContactID });
         if ((TmpRecords != null) && (TmpRecords.Count > 0))
            result = TmpRecords[0];
         else
            result = null;
         return result;
         }

      /// <summary>
      /// Runs a single Equals criterion on the field as a replacing lookup and sorts the hits by
      /// full name. Null is returned only when the descriptor is null, which requires
      /// ignoreMissingFields.
      /// </summary>
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      public Act.Framework.Contacts.ContactList getContacts(string _FieldName, object _FieldValue)
         {
         const string _This = "public ContactList getContacts(string _FieldName, object _FieldValue)";
         ContactFieldDescriptor field;
         Act.Framework.Contacts.ContactList result;
         field = this.getFieldDescriptor(_FieldName);

         if (field != null)
            {
            var _Criteria = new Act.Framework.Lookups.Criteria[]{
				new Act.Framework.Lookups.Criteria(Act.Framework.Lookups.LogicalOperator.And, 0, 0, actfwk.Lookups.GetCriteriaColumn(field), Act.Framework.Lookups.OperatorEnum.Equals, _FieldValue)
				};
            result = this.actfwk.Lookups.LookupContactsReplace(_Criteria, true, true).GetContacts(this.SortBy_ContactName);
            }
         else
            result = null;
         return result;
         }

      /// <summary>
      /// Like the object overload, but sorted ascending by a second field. The sort field is also
      /// resolved through getFieldDescriptor, so an unknown sort name throws, or with
      /// ignoreMissingFields passes a null descriptor to SortCriteria.
      /// </summary>
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      public ContactList getContacts(string _FieldName, string _FieldValue, string _SortByFieldName)
         {
         const string _This = "ActClass_Contacts.getContacts (FieldName, FieldValue, SortByFieldName)";
         ContactFieldDescriptor field;
         Act.Framework.Contacts.ContactList result;
         field = this.getFieldDescriptor(_FieldName);
         if (field != null)
            {
            var _Criteria = new Act.Framework.Lookups.Criteria[]{
				new Act.Framework.Lookups.Criteria(Act.Framework.Lookups.LogicalOperator.And, 0, 0, this.actfwk.Lookups.GetCriteriaColumn(field), Act.Framework.Lookups.OperatorEnum.Equals, _FieldValue)
				};
            result = this.actfwk.Lookups.LookupContactsReplace(_Criteria, true, true).GetContacts(new SortCriteria[] { new SortCriteria(this.getFieldDescriptor(_SortByFieldName), ListSortDirection.Ascending) });
            }
         else
            result = null;
         return result;
         }

      /// <summary>
      /// Same as getContacts but with the Contains operator, so "son" matches any value containing
      /// that text. A missing descriptor leaves the result null.
      /// </summary>
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      public ContactList getContacts_Contains(string _FieldName, string _FieldValue)
         {
         const string _This = "public ContactList getContacts_Contains(string _FieldName, string _FieldValue)";
         ContactFieldDescriptor field;
         Act.Framework.Contacts.ContactList result = null;
         field = this.getFieldDescriptor(_FieldName);
         if (field != null)
            {
            var _Criteria = new Criteria[]{
				new Criteria(Act.Framework.Lookups.LogicalOperator.And, 0, 0, this.actfwk.Lookups.GetCriteriaColumn(field), Act.Framework.Lookups.OperatorEnum.Contains, _FieldValue)
				};
            result = this.actfwk.Lookups.LookupContactsReplace(_Criteria, true, true).GetContacts(SortBy_ContactName);
            }
         return result;
         }

      /// <summary>
      /// _FieldValue.ToString() is called before the check, so a null value throws
      /// NullReferenceException. A value whose text is empty returns null instead of running a
      /// search.
      /// </summary>
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      public ContactList getContacts(ContactFieldDescriptor _FD, object _FieldValue)
         {
         const string _This = "public ContactList getContacts(ContactFieldDescriptor _FD, object _FieldValue)";
         ContactList result;
         if (_FD != null && !string.IsNullOrEmpty(_FieldValue.ToString()))
            {
            var _Criteria = new[]{
				new Act.Framework.Lookups.Criteria(LogicalOperator.And, 0, 0, actfwk.Lookups.GetCriteriaColumn(_FD), OperatorEnum.Equals, _FieldValue)
				};
            result = this.actfwk.Lookups.LookupContactsReplace(_Criteria, true, true).GetContacts(this.SortBy_ContactName);
            }
         else
            result = null;
         return result;
         }

      /// <summary>
      /// Resolves the name and passes it to the descriptor overload; an unresolved name gives null
      /// when ignoreMissingFields is set.
      /// </summary>
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      public ContactList getContactsBy_DateRange(string _FieldName, DateTime _FromDate, DateTime _ToDate)
         {
         ContactFieldDescriptor field;
         ContactList result;
         field = this.getFieldDescriptor(_FieldName);
         if (field != null)
            result = getContactsBy_DateRange(field, _FromDate, _ToDate);
         else
            result = null;
         return result;
         }

      /// <summary>
      /// When both dates fall on the same day, one Equals criterion is used. Otherwise a
      /// GreaterThanOrEqual criterion on the from date and a LessThanOrEqual criterion on the to
      /// date are used. Dates are passed as short-date strings in the current culture, so their
      /// time parts play no role. The results are sorted with General.Contacts.SortBy_ContactName.
      /// </summary>
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      public ContactList getContactsBy_DateRange(ContactFieldDescriptor _Field, DateTime _FromDate, DateTime _ToDate)
         {
         const string _This = "getContactsBy_DateRange(FieldName, FromDate, ToDate)";
         ContactList result;
         if ((_Field != null))
            {
            var _Field_ = this.actfwk.Lookups.GetCriteriaColumn(_Field);
            Act.Framework.Lookups.Criteria[] _Criteria;
            if (_FromDate.Date == _ToDate.Date)
               {
               _Criteria = new Criteria[]
				   {
					new Criteria(LogicalOperator.And, 0, 0, _Field_, OperatorEnum.Equals, _FromDate.ToShortDateString())
					};
               }
            else
               {
               _Criteria = new Criteria[]
						{
						new Criteria(LogicalOperator.Or, 0, 0, _Field_, OperatorEnum.GreaterThanOrEqual, _FromDate.ToShortDateString()),
						new Criteria(LogicalOperator.And, 0, 0, _Field_, OperatorEnum.LessThanOrEqual, _ToDate.ToShortDateString())
						};
               }

            result = this.actfwk.Lookups.LookupContactsReplace(_Criteria, true, true).GetContacts(this.General.Contacts.SortBy_ContactName);
            }
         else
            result = null;

         return result;
         }

      /// <summary>
      /// Uses the "Company Name" and "Contact Name" descriptors in two Equals criteria and returns
      /// the matching contacts sorted by full name. Null is returned when either descriptor is
      /// missing, which is possible only with ignoreMissingFields set.
      /// </summary>
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      public ContactList getContactsBy_CompanyContact(string _CompanyName, string _ContactName)
         {
         const string _This = "getContactsByCompanyContact(CompanyName, ContactName)";
         ContactFieldDescriptor fieldCompanyName;
         ContactFieldDescriptor fieldContactName;
         fieldCompanyName = this.getFieldDescriptor("Company Name");
         fieldContactName = this.getFieldDescriptor("Contact Name");

         if ((fieldCompanyName != null) && (fieldContactName != null))
            {
            var _Criteria = new Act.Framework.Lookups.Criteria[]{
				new Act.Framework.Lookups.Criteria(Act.Framework.Lookups.LogicalOperator.Or, 0, 0, this.actfwk.Lookups.GetCriteriaColumn(fieldContactName), Act.Framework.Lookups.OperatorEnum.Equals, _CompanyName),
				new Act.Framework.Lookups.Criteria(Act.Framework.Lookups.LogicalOperator.And, 0, 0, this.actfwk.Lookups.GetCriteriaColumn(fieldCompanyName), Act.Framework.Lookups.OperatorEnum.Equals, _ContactName)
				};
            var result = (Act.Framework.Contacts.ContactList)this.actfwk.Lookups.LookupContactsReplace(_Criteria, true, true).GetContacts(this.SortBy_ContactName);

            int Count = result.Count;
            return result;
            }
         else
            return null;
         }

      /// <summary>
      /// Returns the first contact with the given ID. Text that is not a valid Guid, an empty
      /// result that makes the index throw, or any other error gives null.
      /// </summary>
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      public Contact getContactsBy_ID(string _ContactIDStr)
         {
         const string _This = "getContactsByID(Int32)";
         Guid TmpID;
         Act.Framework.Contacts.ContactList TmpRecords;
         Act.Framework.Contacts.Contact result;
         try
            {
            TmpID = new Guid(_ContactIDStr);
            TmpRecords = (Act.Framework.Contacts.ContactList)this.actfwk.Contacts.GetContactsByID(null, new Guid[] { TmpID });
            result = TmpRecords[0];
            }
         catch
            {
            result = null;
            }
         return result;
         }

      /// <summary>
      /// Finds contacts whose DateCreatedUTC is on or after the given day, sorted by that field
      /// ascending. The format writes literal zeros for the time, so 15:30 on a day becomes
      /// midnight of that day and the whole day is included. In a .NET custom format "/" is the
      /// culture's date separator, so the text depends on the current culture.
      /// </summary>
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      public Act.Framework.Contacts.ContactList getContactsCreatedAfter(DateTime _EditDate)
         {
         const string _This = "getContactsCreatedAfter";
         Act.Framework.Contacts.ContactFieldDescriptor field;
         Act.Framework.Lookups.Criteria[] _Criteria;
         Act.Framework.Contacts.ContactList result;
         field = this.getFieldDescriptor("DateCreatedUTC");
         if (field != null)
            {
            _Criteria = new Act.Framework.Lookups.Criteria[]{
				new Act.Framework.Lookups.Criteria(Act.Framework.Lookups.LogicalOperator.And, 0, 0, this.actfwk.Lookups.GetCriteriaColumn(field), Act.Framework.Lookups.OperatorEnum.GreaterThanOrEqual, _EditDate.ToString("dd/MM/yyyy 00:00:00.000"))
				};
            result = (Act.Framework.Contacts.ContactList)this.actfwk.Lookups.LookupContactsReplace(_Criteria, true, true).GetContacts(new SortCriteria[]{new SortCriteria(field, ListSortDirection.Ascending)});
            }
         else
            result = null;
         return result;
         }

      /// <summary>
      /// Finds contacts whose DateEditedUTC is on or after the given moment, sorted by full name.
      /// Unlike getContactsCreatedAfter, the plain ToString() keeps the time of day and uses the
      /// current culture's default format.
      /// </summary>
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      public Act.Framework.Contacts.ContactList getContactsEditedAfter(DateTime _EditDate)
         {
         const string _This = "getContactsEditedAfter";
         Act.Framework.Contacts.ContactFieldDescriptor field;
         Act.Framework.Lookups.Criteria[] _Criteria;
         Act.Framework.Contacts.ContactList result;
         field = this.getFieldDescriptor("DateEditedUTC");
         if (field != null)
            {
            _Criteria = new Act.Framework.Lookups.Criteria[]{
				new Act.Framework.Lookups.Criteria(LogicalOperator.And, 0, 0, actfwk.Lookups.GetCriteriaColumn(field), OperatorEnum.GreaterThanOrEqual, _EditDate.ToString())
				};
            result = (Act.Framework.Contacts.ContactList)this.actfwk.Lookups.LookupContactsReplace(_Criteria, true, true).GetContacts(this.SortBy_ContactName);
            }
         else
            result = null;
         return result;
         }

      /// <summary>
      /// Builds "AccessorType - Name" for each contact accessor and returns the first that exactly
      /// equals "Team - " + _TeamName, compared with case. A blank team name, or no match, gives
      /// Accessor.Empty.
      /// </summary>
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      public Accessor getAccessorForTeam(string _TeamName)
         {
         const string _This = "ActClass_Contacts.getAccessorForTeam";
         Act.Framework.MutableEntities.Accessor[] Accessors;
         String TmpA;
         int I;
         Boolean TmpComplete;
         if (!string.IsNullOrEmpty(_TeamName))
            {
            Accessors = this.actfwk.Contacts.GetAccessors();
            TmpA = "Team - " + _TeamName;
            for (I = 0; I <= Accessors.Length - 1; I++)
               {
               string tmp = Accessors[I].AccessorType.ToString() + " - " + Accessors[I].Name;
               TmpComplete = tmp == TmpA;
               if (TmpComplete)
                  {
                  return Accessors[I];
                  }
               }
            }
         return Accessor.Empty;
         }

      /// <summary>
      /// Same exact, case-sensitive match as the string overload, built from _Team.Name; a null
      /// team gives Accessor.Empty.
      /// </summary>
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      public Accessor getAccessorForTeam(Team _Team)
         {
         const string _This = "getAccessorForTeam(Act.Framework.Teams.Team)";
         Act.Framework.MutableEntities.Accessor[] Accessors;
         String TmpA;
         int I;
         Boolean TmpComplete;
         if (_Team != null)
            {
            Accessors = (Accessor[])this.actfwk.Contacts.GetAccessors();
            TmpA = "Team - " + _Team.Name;
            for (I = 0; I <= Accessors.Length - 1; I++)
               {
               var t = Accessors[I].AccessorType;
               // Type and name are joined with " - ", as in the key and the string overload above.
               var s = t + " - " + Accessors[I].Name;
               TmpComplete = s == TmpA;
               if (TmpComplete)
                  {
                  return Accessors[I];
                  }
               }
            }
         return Accessor.Empty;
         }

      /// <summary>
      /// Matches "User - " + DisplayName exactly against "AccessorType - Name" and returns the
      /// first hit or Accessor.Empty. A null _User throws NullReferenceException.
      /// </summary>
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      public Accessor getAccessorForUser(Act.Framework.Users.User _User)
         {
         const string _This = "ActClass_Contacts.getAccessorForUser";
         Act.Framework.MutableEntities.Accessor[] Accessors;
         string TmpA;
         int I;
         Boolean TmpComplete;
         Act.Framework.MutableEntities.Accessor result;
         Accessors = this.actfwk.Contacts.GetAccessors();

         TmpA = "User - " + _User.DisplayName;
         I = 0;
         while (I < Accessors.Length)
            {
            AccessorType accessorType = Accessors[I].AccessorType;
            string tmp = accessorType.ToString() + " - " + Accessors[I].Name;
            TmpComplete = tmp == TmpA;
            if (TmpComplete)
               {
               result = Accessors[I];
               return result;
               }
            I = I + 1;
            }
         result = Accessor.Empty;
         return result;
         }

      /// <summary>
      /// An unknown field name throws unless ignoreMissingFields is set, which then leads to
      /// Accessor.Empty.
      /// </summary>
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      public Act.Framework.MutableEntities.Accessor getAccessorForUser_FromField(Contact _C, string _FieldName)
         {
         return getAccessorForUser_FromField(_C, getFieldDescriptor(_FieldName));
         }

      /// <summary>
      /// Reads the field's text as a user name, looks the user up through
      /// General.Users.getUser(name, false) and matches that user's accessor. A null field, empty
      /// text, a null contact (which makes the text empty), a missing user or any lookup exception
      /// gives Accessor.Empty.
      /// </summary>
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      public Act.Framework.MutableEntities.Accessor getAccessorForUser_FromField(Contact _C, ContactFieldDescriptor _Field)
         {
         const string _This = "{getAccessorForUser_FromField(Act.Framework.Contacts.Contact, Act.Framework.Contacts.ContactFieldDescriptor)}";
         string user_name;
         Act.Framework.MutableEntities.Accessor result;

         if (_Field != null)
            {
            user_name = getField_String(_C, _Field);
            if (user_name != string.Empty)
               {
               try
                  {
                  Act.Framework.Users.User _User = General.Users.getUser(user_name, false);
                  if (_User != null)
                     {
                     result = getAccessorForUser(_User);
                     return result;
                     }
                  }
               catch
                  {
                  }
               }
            }
         result = Act.Framework.MutableEntities.Accessor.Empty;
         return result;
         }

      /// <summary>
      /// Appends the display name of every primary field whose value is null, each followed by
      /// Environment.NewLine, and returns true when none was added. A DBNull value or "" counts as
      /// having a value.
      /// </summary>
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      public bool check_AllPrimaryFieldsHaveValues(Contact _C, out string _EmptyFields)
         {
         const string _This = "public bool check_AllPrimaryFieldsHaveValues(Contact _C, out string _EmptyFields)";
         object val;
         MutableEntityFieldDescriptor[] _PrimaryFDs;
         int i;
         MutableEntityFieldDescriptor fd;

         _EmptyFields = string.Empty;
         val = null;
         _PrimaryFDs = this.actfwk.Contacts.GetPrimaryFieldDescriptors();
         for (i = 0; i <= _PrimaryFDs.Length - 1; i++)
            {
            fd = _PrimaryFDs[i];
            val = fd.GetValue(_C);
            if (val == null)
               {
               _EmptyFields = _EmptyFields + fd.DisplayName + System.Environment.NewLine;
               }
            }
         return _EmptyFields == string.Empty;
         }

      /// <summary>
      /// Builds a new one-element array on each read, sorting ascending by the FullName descriptor,
      /// so changing a returned array does not affect later reads.
      /// </summary>
      public SortCriteria[] SortBy_ContactName
         {
         [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
         get
            {
            SortCriteria[] Result = new SortCriteria[]{
					new SortCriteria(this.actfwk.Contacts.GetContactFieldDescriptor("FullName", true), ListSortDirection.Ascending)};
            return Result;
            }
         }

      /// <summary>
      /// Sorts by first name, then by last name for ties, both ascending; a new array is built on
      /// each read.
      /// </summary>
      public SortCriteria[] SortBy_FirstNameSurname
         {
         [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
         get
            {
            SortCriteria[] Result = new SortCriteria[]{
					new SortCriteria(this.actfwk.Contacts.GetContactFieldDescriptor("FirstName", true), ListSortDirection.Ascending),
					new SortCriteria(this.actfwk.Contacts.GetContactFieldDescriptor("LastName", true), ListSortDirection.Ascending)
					};
            return Result;
            }
         }

      /// <summary>
      /// Ascending by first name only; a new array is built on each read.
      /// </summary>
      public SortCriteria[] SortBy_FirstName
         {
         [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
         get
            {
            SortCriteria[] Result = new SortCriteria[]{
					new SortCriteria(this.actfwk.Contacts.GetContactFieldDescriptor("FirstName", true), ListSortDirection.Ascending)
					};
            return Result;
            }
         }

      /// <summary>
      /// Ascending by the "Company" descriptor; a new array is built on each read.
      /// </summary>
      public SortCriteria[] SortBy_Company
         {
         [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
         get
            {
            SortCriteria[] Result = new SortCriteria[]{
					new SortCriteria(this.actfwk.Contacts.GetContactFieldDescriptor("Company", true), ListSortDirection.Ascending)
					};
            return Result;
            }
         }

      /// <summary>
      /// Unlike the other sort properties, this resolves its field through getFieldDescriptor, so
      /// an unknown name throws, or with ignoreMissingFields set passes a null descriptor to
      /// SortCriteria.
      /// </summary>
      public SortCriteria[] SortByCreateDate
         {
         [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
         get
            {
            SortCriteria[] Result = new SortCriteria[]{
					new SortCriteria(this.getFieldDescriptor("DateCreatedUTC"), ListSortDirection.Ascending)
					};
            return Result;
            }
         }
      #region MISC

      /// <summary>
      /// Creates a contact and copies every writable field from the source. The column named
      /// "AccessType" is handled by assigning the source FullName instead of copying that column.
      /// Phone columns are copied through their phone descriptor and then again through the plain
      /// descriptor. A company link is copied when the source has one. For a limited-access copy,
      /// the current user's accessors are read, the access type is set to Normal, the contact is
      /// saved, and then the accessors are applied. It is saved once more at the end and returned.
      /// </summary>
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      public Act.Framework.Contacts.Contact duplicateContact(Act.Framework.Contacts.Contact _Source)
         {
         Act.Framework.Contacts.Contact NewContact = this.actfwk.Contacts.CreateContact();
         const string _This = "ActClass_Contacts.duplicateContact";

         Act.Framework.Contacts.ContactFieldDescriptor[] columns = this.actfwk.Contacts.GetContactFieldDescriptors();
         foreach (Act.Framework.Contacts.ContactFieldDescriptor column in columns)
            {
            if (!column.IsReadOnly) //only check the writeable column
               {
               if (column.Name == "AccessType")
                  {
                  NewContact.FullName = _Source.FullName;
                  }
               else
                  {
                  if (column.ACTFieldType == FieldDataType.LookupPhoneNumber)
                     {
                     var phoneColumn = (PhoneNumberFieldDescriptor)actfwk.PhoneManager.GetPhoneNumberFieldDescriptor(column.Name);
                     phoneColumn.SetValue(NewContact, phoneColumn.GetValue(_Source));
                     }
                  column.SetValue(NewContact, column.GetValue(_Source));
                  }
               }
            }
         if (_Source.CompanyID != Guid.Empty)
            {
            NewContact.SetCompanyLink(actfwk.Contacts.GetLinkedCompany(_Source));
            }
         if (NewContact.IsLimitedAccess())
            {
            Guid[] userIDs = { actfwk.CurrentUser.ID };
            var accessors = ((MutableEntityManager)actfwk.Contacts).GetAccessors(userIDs);
            NewContact.AccessType = AccessType.Normal;
            NewContact.Update();

            ((MutableEntityManager)actfwk.Contacts).SetAccessors(NewContact, accessors);
            }

         NewContact.Update();
         return NewContact;
         }

      /// <summary>
      /// True when the collection GetContactsUsers returns for a null argument contains this
      /// contact, by that collection's own equality rules.
      /// </summary>
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      public bool IsUserMyRecord(Contact CONTACT)
         {
         return General.actfwk.Contacts.GetContactsUsers(null).Contains(CONTACT);
         }

      #endregion

      }
   }
