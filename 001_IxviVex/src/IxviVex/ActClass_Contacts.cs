/*
 * Wraps the Act framework's contact API in helpers that find contact field descriptors by name,
 * read a field into a typed value, write a value converted to the field's declared data type, and
 * run simple contact lookups. Name-based overloads resolve a descriptor through getFieldDescriptor
 * and then call the descriptor-based overload, so the same matching rules and the
 * ignoreMissingFields switch apply to all of them. The descriptor-based readers return an empty
 * string, zero, DateTime.MinValue or null when the descriptor or contact is null or the stored
 * value is empty or of a type they don't handle. The lookups build Criteria arrays against the
 * framework's lookup service and usually sort by the SortBy_ properties. The framework handles
 * come from the ActClass2 passed to the constructor.
 */
using System;
using System.Data;
using System.Text;
using System.Drawing;
using System.Windows.Forms;
using System.Globalization;
using System.ComponentModel;
using System.Xml.Serialization;
using System.Collections.Generic;
using IxviVex.Properties;
using Act.Shared.Collections;
using Act.Shared.Licensing;
using Act.Shared.Utilities;
using Act.Framework;
using Act.Framework.Activities;
using Act.Framework.Contacts;
using Act.Framework.Database;
using Act.Framework.Lookups;
using Act.Framework.MutableEntities;
using Act.Framework.PickLists;
using Act.Framework.Teams;
using Act.Framework.Users;
using Act.UI;
using Act.UI.Email;
using Act.UI.Core;
using IxviVex.Forms;
using IxviVex.API;
using IxviVex.License;
using Act.Framework.Phones;
using System.Runtime.CompilerServices;
namespace IxviVex
{
	/// <summary>
	/// Keeps no cache: every descriptor search, lookup and sort property queries the framework
	/// again on each call.
	/// </summary>
	public class ActClass_Contacts
	{
		/// <summary>
		/// Static value read from the string table when the class is first used; it is not tied to
		/// any instance.
		/// </summary>
		public static string MenuURN = StringDecoder.Strings.Get(4956);
		/// <summary>
		/// Owning object, used here for date, time and phone parsing, user lookup and, in nextID
		/// and some sort criteria, for reaching this same class again through actClass.Contacts.
		/// </summary>
		private ActClass2 actClass;
		/// <summary>
		/// Taken from actClass once at construction; all contact, lookup, pick list and phone
		/// manager calls in this class go through it.
		/// </summary>
		private ActFramework framework;
		private ActApplication application;

		/// <summary>
		/// When true, getFieldDescriptor(string) returns null for an unknown name instead of
		/// throwing. The name-based readers then fall back to their null-descriptor results,
		/// setField does nothing and the lookups return null. getFieldDescriptor_ByDisplayName and
		/// getSecondaryContactFieldDescriptor ignore this switch and still throw.
		/// </summary>
		public bool ignoreMissingFields;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public ActClass_Contacts(ActClass2 _ActClass2)
		{
			// Starts false, so an unknown field name throws until a caller turns the switch on.
			ignoreMissingFields = false;
			actClass = _ActClass2;
			framework = actClass.Framework;
			application = actClass.actapp;
		}

		/// <summary>
		/// Returns FullName with LastName cut off the end by length alone, then trimmed. For
		/// FullName "Mary Ann Smith" and LastName "Smith" it takes the first 14 - 5 = 9 characters,
		/// "Mary Ann ", and returns "Mary Ann". It returns an empty FullName as "", returns
		/// FullName whole when LastName is blank, and returns "" when the two are equal.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string Get_GivenNames(Contact c)
		{
			return (!string.IsNullOrWhiteSpace(c.FullName)) ? ((!string.IsNullOrWhiteSpace(c.LastName)) ? ((c.FullName == c.LastName) ? "" : c.FullName.Substring(0, c.FullName.Length - c.LastName.Length).Trim()) : c.FullName) : "";
		}

		/// <summary>
		/// Resolves a name to a descriptor in up to three passes. The marker pass sets a candidate.
		/// Then a case-insensitive display-name scan runs, and its first match wins. Then comes an
		/// untyped framework lookup. Exceptions from the scan and from the last lookup are
		/// swallowed. The method throws when all passes fail, whatever ignoreMissingFields says.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public ContactFieldDescriptor getFieldDescriptor_ByDisplayName(string _FieldName)
		{
			ContactFieldDescriptor result = null;
			// A name containing this marker is first looked up directly. An uppercase second
			// character means a physical name, otherwise a display name. A display-name match
			// below takes precedence over that lookup result, which is returned before the last
			// lookup runs. The name must be at least two characters long, or _FieldName[1] throws.
			if (_FieldName.IndexOf(StringDecoder.Strings.Get(4088)) > -1)
			{
				result = ((!char.IsUpper(_FieldName[1])) ? framework.Contacts.GetContactFieldDescriptor(_FieldName, FieldNameType.DisplayName) : framework.Contacts.GetContactFieldDescriptor(_FieldName, FieldNameType.PhysicalName));
			}
			try
			{
				ContactFieldDescriptor[] contactFieldDescriptors = framework.Contacts.GetContactFieldDescriptors();
				ContactFieldDescriptor[] array = contactFieldDescriptors;
				foreach (ContactFieldDescriptor contactFieldDescriptor in array)
				{
					// ToLower uses the current culture, so names that differ only in case match.
					// The first descriptor in framework order wins if two display names collide.
					if (_FieldName.ToLower() == contactFieldDescriptor.DisplayName.ToLower())
					{
						return contactFieldDescriptor;
					}
				}
			}
			catch
			{
			}
			// The marker-pass result is used only when the display-name scan found nothing, so a
			// display-name match overrides it.
			if (result != null)
			{
				return result;
			}
			try
			{
				// Last resort: the framework decides whether the name is a physical or a display
				// name.
				result = framework.Contacts.GetContactFieldDescriptor(_FieldName, FieldNameType.Unspecified);
				if (result != null)
				{
					return result;
				}
			}
			catch
			{
			}
			throw new Exception(string.Format(StringDecoder.Strings.Get(4094), _FieldName));
		}

		/// <summary>
		/// Tries _RealName first and falls back to the display name only when that lookup throws.
		/// With ignoreMissingFields set, getFieldDescriptor(_RealName) returns null without
		/// throwing, so the display-name fallback is skipped and null is returned.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public ContactFieldDescriptor getFieldDescriptor(string _RealName, string _DisplayName)
		{
			try
			{
				return getFieldDescriptor(_RealName);
			}
			catch
			{
				// When the display name contains the marker, everything up to and including the
				// first '.' is dropped: "Group.Phone" becomes "Phone". If there is no '.', IndexOf
				// gives -1, the start index becomes 0 and the whole name is kept.
				if (_DisplayName.Contains(StringDecoder.Strings.Get(4144)))
				{
					_DisplayName = _DisplayName.Substring(_DisplayName.IndexOf('.') + 1);
				}
				// This fallback throws on failure regardless of ignoreMissingFields.
				return getFieldDescriptor_ByDisplayName(_DisplayName);
			}
		}

		/// <summary>
		/// Main name resolver, used by every name-based overload in this class. It tries a
		/// marker-based direct lookup, physical or display by the case of the second character, and
		/// returns a hit at once. Otherwise it scans display names case-insensitively. Unlike
		/// getFieldDescriptor_ByDisplayName, it makes no untyped lookup.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public ContactFieldDescriptor getFieldDescriptor(string _FieldName)
		{
			try
			{
				// The marker string here comes from a different table entry than in
				// getFieldDescriptor_ByDisplayName. A one-character name that contains it makes
				// _FieldName[1] throw, and the catch below treats that as a missing field.
				ContactFieldDescriptor contactFieldDescriptor =
					(_FieldName.IndexOf(StringDecoder.Strings.Get(4150)) <= -1)
					? null
					: ((!char.IsUpper(_FieldName[1]))
						? framework.Contacts.GetContactFieldDescriptor(_FieldName, FieldNameType.DisplayName)
						: framework.Contacts.GetContactFieldDescriptor(_FieldName, FieldNameType.PhysicalName));
				if (contactFieldDescriptor != null)
				{
					return contactFieldDescriptor;
				}
				ContactFieldDescriptor[] contactFieldDescriptors = framework.Contacts.GetContactFieldDescriptors();
				ContactFieldDescriptor[] array = contactFieldDescriptors;
				foreach (ContactFieldDescriptor contactFieldDescriptor2 in array)
				{
					if (_FieldName.ToLower() == contactFieldDescriptor2.DisplayName.ToLower())
					{
						return contactFieldDescriptor2;
					}
				}
			}
			catch
			{
			}
			// Any exception above, from the framework or from indexing, ends here as "not found".
			// The switch then decides between throwing and returning null.
			if (!ignoreMissingFields)
			{
				throw new Exception(string.Format(StringDecoder.Strings.Get(4156), _FieldName));
			}
			return null;
		}

		/// <summary>
		/// Searches only the secondary contact descriptors, by case-insensitive display name. Any
		/// framework error is swallowed and becomes the same "not found" exception, which is thrown
		/// regardless of ignoreMissingFields.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public ContactFieldDescriptor getSecondaryContactFieldDescriptor(string _FieldName)
		{
			try
			{
				ContactFieldDescriptor[] secondaryContactFieldDescriptors = framework.Contacts.GetSecondaryContactFieldDescriptors();
				ContactFieldDescriptor[] array = secondaryContactFieldDescriptors;
				foreach (ContactFieldDescriptor contactFieldDescriptor in array)
				{
					if (_FieldName.ToLower() == contactFieldDescriptor.DisplayName.ToLower())
					{
						return contactFieldDescriptor;
					}
				}
			}
			catch
			{
			}
			throw new Exception(string.Format(StringDecoder.Strings.Get(4206), _FieldName));
		}

		/// <summary>
		/// A missing field, allowed through ignoreMissingFields, reads as string.Empty here, while
		/// the descriptor overload below returns null for a null descriptor.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public object getField(Contact _Contact, string _FieldName)
		{
			ContactFieldDescriptor contactFieldDescriptor = getFieldDescriptor(_FieldName);
			return ((object)contactFieldDescriptor == null) ? string.Empty : contactFieldDescriptor.GetValue(_Contact);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public object getField(Contact _Contact, ContactFieldDescriptor _FieldDescriptor)
		{
			return ((object)_FieldDescriptor == null) ? null : _FieldDescriptor.GetValue(_Contact);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool getField_Bool(Contact _Contact, string _FieldName)
		{
			ContactFieldDescriptor contactFieldDescriptor = getFieldDescriptor(_FieldName);
			return getField_Bool(_Contact, contactFieldDescriptor);
		}

		/// <summary>
		/// Returns true only for a BitField whose value is true, or for a string value that
		/// bool.TryParse accepts as true, such as "True" or "true". Strings like "1" or "yes" fail
		/// TryParse and give false, and so do other value types, null and DBNull.Value.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool getField_Bool(Contact _Contact, ContactFieldDescriptor _FieldDescriptor)
		{
			bool result;
			if ((object)_FieldDescriptor != null && _Contact != null)
			{
				object value = _FieldDescriptor.GetValue(_Contact);
				if (value != DBNull.Value && value != null)
				{
					if (_FieldDescriptor.ACTFieldType == FieldDataType.BitField)
					{
						// A BitField value is cast straight to bool, so it must hold a boxed bool.
						result = (bool)value;
					}
					else if (value.GetType() == typeof(string))
					{
						if (bool.TryParse(value.ToString(), out var result2))
						{
							result = result2;
						}
						else
						{
							result = false;
						}
					}
					else
					{
						result = false;
					}
				}
				else
				{
					result = false;
				}
			}
			else
			{
				result = false;
			}
			return result;
		}

		/// <summary>
		/// Applies the same rules as the bool overload, then maps the result to the caller's
		/// strings. The value "TRUE" with "Yes" and "No" gives "Yes". A failed TryParse leaves flag
		/// false, so unparsable text gives _FalseValue.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string getField_Bool(Contact _Contact, ContactFieldDescriptor _FieldDescriptor, string _TrueValue, string _FalseValue)
		{
			bool flag = false;
			if ((object)_FieldDescriptor != null && _Contact != null)
			{
				object value = _FieldDescriptor.GetValue(_Contact);
				if (value != DBNull.Value && value != null)
				{
					if (_FieldDescriptor.ACTFieldType == FieldDataType.BitField)
					{
						flag = (bool)value;
					}
					else if (value.GetType() == typeof(string))
					{
						bool.TryParse(value.ToString(), out flag);
					}
				}
			}
			return flag ? _TrueValue : _FalseValue;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public DateTime getField_DateTime(Contact _Contact, string _FieldName)
		{
			ContactFieldDescriptor contactFieldDescriptor = getFieldDescriptor(_FieldName);
			return getField_DateTime(_Contact, contactFieldDescriptor);
		}

		/// <summary>
		/// Returns a stored DateTime as is. A string value is parsed with DateTime.TryParse in the
		/// current culture. Anything else gives DateTime.MinValue, which callers can't tell apart
		/// from a stored MinValue.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public DateTime getField_DateTime(Contact _Contact, ContactFieldDescriptor _FieldDescriptor)
		{
			if ((object)_FieldDescriptor != null && _Contact != null)
			{
				object value = _FieldDescriptor.GetValue(_Contact);
				if (value != DBNull.Value && value != null)
				{
					if (value.GetType() == typeof(DateTime))
					{
						return (DateTime)value;
					}
					if (value.GetType() == typeof(string) && DateTime.TryParse(value.ToString(), out DateTime result))
					{
						return result;
					}
				}
			}
			return DateTime.MinValue;
		}

		/// <summary>
		/// Matches the start of the physical column name, ignoring case, and returns the first
		/// descriptor in framework order; the prefix "abc" matches a column "ABC_1". With no match
		/// it falls back to getFieldDescriptor, which compares display names and honours
		/// ignoreMissingFields.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public ContactFieldDescriptor getFieldDescriptor_ColumnName_StartsWith(string _FieldName)
		{
			try
			{
				ContactFieldDescriptor[] contactFieldDescriptors = framework.Contacts.GetContactFieldDescriptors();
				ContactFieldDescriptor[] array = contactFieldDescriptors;
				foreach (ContactFieldDescriptor contactFieldDescriptor2 in array)
				{
					if (contactFieldDescriptor2.ColumnName.ToLower().StartsWith(_FieldName.ToLower()))
					{
						return contactFieldDescriptor2;
					}
				}
			}
			catch
			{
			}
			return getFieldDescriptor(_FieldName);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public DateTime? getField_DateTimeN(Contact _Contact, string _FieldName)
		{
			ContactFieldDescriptor contactFieldDescriptor = getFieldDescriptor(_FieldName);
			return getField_DateTimeN(_Contact, contactFieldDescriptor);
		}

		/// <summary>
		/// Same conversion as getField_DateTime, but every failure gives null instead of
		/// DateTime.MinValue.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public DateTime? getField_DateTimeN(Contact _Contact, ContactFieldDescriptor _FieldDescriptor)
		{
			if ((object)_FieldDescriptor != null && _Contact != null)
			{
				object value = _FieldDescriptor.GetValue(_Contact);
				if (value != DBNull.Value && value != null)
				{
					if (value.GetType() == typeof(DateTime))
					{
						return (DateTime)value;
					}
					if (value.GetType() == typeof(string) && DateTime.TryParse(value.ToString(), out DateTime result))
					{
						return result;
					}
				}
			}
			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public decimal getField_Decimal(Contact _Contact, string _FieldName)
		{
			ContactFieldDescriptor contactFieldDescriptor = getFieldDescriptor(_FieldName);
			return getField_Decimal(_Contact, contactFieldDescriptor);
		}

		/// <summary>
		/// Gives a value only when the field's declared type and the runtime type agree. A Decimal
		/// or Currency field must hold a decimal, and an IntegerValue field must hold an int, which
		/// is widened: 42 becomes 42m. Any other pairing, such as a Decimal field holding a double,
		/// gives zero.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public decimal getField_Decimal(Contact _Contact, ContactFieldDescriptor _FieldDescriptor)
		{
			if ((object)_FieldDescriptor != null && _Contact != null)
			{
				object value = _FieldDescriptor.GetValue(_Contact);
				if (((_FieldDescriptor.ACTFieldType == FieldDataType.Decimal || _FieldDescriptor.ACTFieldType == FieldDataType.CurrencyValue) && value != null && value.GetType() == typeof(decimal)) ? true : false)
				{
					return (decimal)value;
				}
				if (((_FieldDescriptor.ACTFieldType == FieldDataType.IntegerValue && value != null && value is int) ? true : false))
				{
					return Convert.ToDecimal(value);
				}
			}
			return decimal.Zero;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public decimal? getField_DecimalN(Contact _Contact, string _FieldName)
		{
			ContactFieldDescriptor contactFieldDescriptor = getFieldDescriptor(_FieldName);
			return getField_DecimalN(_Contact, contactFieldDescriptor);
		}

		/// <summary>
		/// Nullable twin of getField_Decimal: the same type pairing rules, with null where that
		/// method returns zero.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public decimal? getField_DecimalN(Contact _Contact, ContactFieldDescriptor _FieldDescriptor)
		{
			if ((object)_FieldDescriptor != null && _Contact != null)
			{
				object value = _FieldDescriptor.GetValue(_Contact);
				if (((_FieldDescriptor.ACTFieldType == FieldDataType.Decimal || _FieldDescriptor.ACTFieldType == FieldDataType.CurrencyValue) && value != null && value.GetType() == typeof(decimal)) ? true : false)
				{
					return (decimal)value;
				}
				if (((_FieldDescriptor.ACTFieldType == FieldDataType.IntegerValue && value != null && value is int) ? true : false))
				{
					return Convert.ToDecimal(value);
				}
			}
			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public int getField_Int(Contact _Contact, string _FieldName)
		{
			ContactFieldDescriptor contactFieldDescriptor = getFieldDescriptor(_FieldName);
			return getField_Int(_Contact, contactFieldDescriptor);
		}

		/// <summary>
		/// Accepts an int or a decimal value whatever the field's declared type. A decimal goes
		/// through Convert.ToInt32, which rounds half to even, so 2.5 gives 2 and 3.5 gives 4, and
		/// which throws OverflowException beyond the int range. Other types give 0.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public int getField_Int(Contact _Contact, ContactFieldDescriptor _FieldDescriptor)
		{
			if ((object)_FieldDescriptor != null && _Contact != null)
			{
				object value = _FieldDescriptor.GetValue(_Contact);
				if (((value != null && value.GetType() == typeof(int)) ? true : false))
				{
					return (int)value;
				}
				if (((value != null && value.GetType() == typeof(decimal)) ? true : false))
				{
					return Convert.ToInt32((decimal)value);
				}
			}
			return 0;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public int? getField_IntN(Contact _Contact, string _FieldName)
		{
			ContactFieldDescriptor contactFieldDescriptor = getFieldDescriptor(_FieldName);
			return getField_IntN(_Contact, contactFieldDescriptor);
		}

		/// <summary>
		/// Nullable twin of getField_Int: the same rounding and overflow behaviour, with null for
		/// values it can't convert.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public int? getField_IntN(Contact _Contact, ContactFieldDescriptor _FieldDescriptor)
		{
			if ((object)_FieldDescriptor != null && _Contact != null)
			{
				object value = _FieldDescriptor.GetValue(_Contact);
				if (((value != null && value.GetType() == typeof(int)) ? true : false))
				{
					return (int)value;
				}
				if (((value != null && value.GetType() == typeof(decimal)) ? true : false))
				{
					return Convert.ToInt32((decimal)value);
				}
			}
			return null;
		}

		/// <summary>
		/// With _ReturnListDescription false this is the plain string read. Otherwise the field's
		/// pick list is searched for the stored text, and the item's description replaces the text
		/// only when it isn't blank.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string getField_String(Contact _Contact, string _FieldName, bool _ReturnListDescription)
		{
			ContactFieldDescriptor contactFieldDescriptor = getFieldDescriptor(_FieldName);
			string text = getField_String(_Contact, contactFieldDescriptor);
			if (!_ReturnListDescription)
			{
				return text;
			}
			try
			{
				// If a description is requested and the field has a pick list, the item's
				// description is shown in place of the stored value. Any failure keeps the raw text.
				PickList pickList = framework.PickLists.GetPickList(contactFieldDescriptor);
				if ((object)pickList != null)
				{
					PickListItem pickListItem = pickList.Items.FindByStringValue(text, true);
					if (pickListItem != null && !string.IsNullOrWhiteSpace(pickListItem.Description))
					{
						return pickListItem.Description;
					}
				}
			}
			catch
			{
			}
			return text;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string getField_String(Contact _Contact, string _FieldName, string _StringFormat = null)
		{
			ContactFieldDescriptor contactFieldDescriptor = getFieldDescriptor(_FieldName);
			return getField_String(_Contact, contactFieldDescriptor, _StringFormat);
		}

		/// <summary>
		/// Builds on getField_String and changes at most one kind of line break. If the text
		/// contains Environment.NewLine, every occurrence is replaced. Only when it doesn't is the
		/// other marker checked and replaced, so the two replacements never both run on one value.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string getField_StringHTML(Contact _Contact, ContactFieldDescriptor _FieldDescriptor, string _StringFormat = null)
		{
			string text = getField_String(_Contact, _FieldDescriptor, _StringFormat);
			if (!string.IsNullOrEmpty(text))
			{
				if (text.Contains(Environment.NewLine))
				{
					text = text.Replace(Environment.NewLine, StringDecoder.Strings.Get(4256));
				}
				else if (text.Contains(StringDecoder.Strings.Get(4268)))
				{
					text = text.Replace(StringDecoder.Strings.Get(4274), StringDecoder.Strings.Get(4280));
				}
			}
			return text;
		}

		/// <summary>
		/// Formats by the field's declared type. Date and annual-event values use _StringFormat or
		/// a default table format, and DateTime.MinValue gives "". Time values use the short time
		/// pattern and date-time values the culture's general pattern. Currency uses a fixed table
		/// format. Everything else uses ToString(), and null or DBNull gives "".
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string getField_String(Contact _Contact, ContactFieldDescriptor _FieldDescriptor, string _StringFormat = null)
		{
			string result;
			if ((object)_FieldDescriptor != null && _Contact != null)
			{
				object value = _FieldDescriptor.GetValue(_Contact);
				if (((_FieldDescriptor.ACTFieldType == FieldDataType.DateValue || _FieldDescriptor.ACTFieldType == FieldDataType.AnnualEventValue)
					&& value != null && value.GetType() == typeof(DateTime)) ? true : false)
				{
					result = (((DateTime)value == DateTime.MinValue)
						? string.Empty
						: ((!string.IsNullOrEmpty(_StringFormat))
							? ((DateTime)value).ToString(_StringFormat)
							: ((DateTime)value).ToString(StringDecoder.Strings.Get(4292))));
				}
				else if (((_FieldDescriptor.ACTFieldType == FieldDataType.TimeValue && value is DateTime) ? true : false))
				{
					result = ((DateTime)value).ToShortTimeString();
				}
				else if (((_FieldDescriptor.ACTFieldType == FieldDataType.DateTimeValue && value is DateTime) ? true : false))
				{
					result = ((DateTime)value).ToString();
				}
				else if (((_FieldDescriptor.ACTFieldType == FieldDataType.CurrencyValue && value is decimal) ? true : false))
				{
					result = ((decimal)value).ToString(StringDecoder.Strings.Get(4316));
				}
				else if (((_FieldDescriptor.ACTFieldType == FieldDataType.PhoneValue && _StringFormat == StringDecoder.Strings.Get(4322) && value != null && value is string) ? true : false))
				{
					StringBuilder stringBuilder = new StringBuilder();
					string text = (string)value;
					for (int i = 0; i < text.Length; i++)
					{
						char c = text[i];
						if (char.IsDigit(c))
						{
							stringBuilder.Append(c);
						}
					}
					result = stringBuilder.ToString();
				}
				else
				{
					result = ((value != DBNull.Value && value != null) ? value.ToString() : "");
				}
			}
			else
			{
				result = string.Empty;
			}
			return result;
		}

		/// <summary>
		/// Upper-cases with the current culture and returns null rather than "" for an empty read.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string getField_StringN_ToUpper(Contact _Contact, string _FieldName)
		{
			ContactFieldDescriptor contactFieldDescriptor = getFieldDescriptor(_FieldName);
			string text = getField_StringN(_Contact, contactFieldDescriptor);
			return (!string.IsNullOrEmpty(text)) ? text.ToUpper() : null;
		}

		/// <summary>
		/// Passes through the descriptor overload's null for a missing or empty value and turns an
		/// empty string from ToString() into null as well.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string getField_StringN(Contact _Contact, string _FieldName)
		{
			ContactFieldDescriptor contactFieldDescriptor = getFieldDescriptor(_FieldName);
			string text = getField_StringN(_Contact, contactFieldDescriptor);
			if ((string.IsNullOrEmpty(text) ? true : false) || text.Length == 0)
			{
				text = null;
			}
			return text;
		}

		/// <summary>
		/// Null-returning twin of getField_String. Dates always use the short date pattern and
		/// ignore any format, there is no phone-digit mode, and currency uses its own table format.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string getField_StringN(Contact _Contact, ContactFieldDescriptor _FieldDescriptor)
		{
			string result;
			if ((object)_FieldDescriptor != null && _Contact != null)
			{
				object value = _FieldDescriptor.GetValue(_Contact);
				if (((_FieldDescriptor.ACTFieldType == FieldDataType.DateValue || _FieldDescriptor.ACTFieldType == FieldDataType.AnnualEventValue)
					&& value != null && value.GetType() == typeof(DateTime)) ? true : false)
				{
					result = (((DateTime)value == DateTime.MinValue)
						? null
						: ((DateTime)value).ToShortDateString());
				}
				else if (((_FieldDescriptor.ACTFieldType == FieldDataType.TimeValue && value is DateTime) ? true : false))
				{
					result = ((DateTime)value).ToShortTimeString();
				}
				else if (((_FieldDescriptor.ACTFieldType == FieldDataType.DateTimeValue && value is DateTime) ? true : false))
				{
					result = ((DateTime)value).ToString();
				}
				else if (((_FieldDescriptor.ACTFieldType == FieldDataType.CurrencyValue && value is decimal) ? true : false))
				{
					result = ((decimal)value).ToString(StringDecoder.Strings.Get(4328));
				}
				else
				{
					result = ((value != DBNull.Value && value != null) ? value.ToString() : null);
				}
			}
			else
			{
				result = null;
			}
			return result;
		}

		/// <summary>
		/// Maps the contact field to the phone manager's descriptor, with a name built from table
		/// and column through a table format string, and casts its value to PhoneNumber. Any
		/// exception in that lookup or cast gives null.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public PhoneNumber getField_Phone(Contact _Contact, ContactFieldDescriptor _FieldDescriptor)
		{
			if ((object)_FieldDescriptor != null && _Contact != null)
			{
				try
				{
					PhoneNumberFieldDescriptor phoneNumberFieldDescriptor = actClass.Framework.PhoneManager.GetPhoneNumberFieldDescriptor(string.Format(StringDecoder.Strings.Get(4334), _FieldDescriptor.TableName, _FieldDescriptor.ColumnName));
					if ((object)phoneNumberFieldDescriptor != null)
					{
						return (PhoneNumber)phoneNumberFieldDescriptor.GetValue(_Contact);
					}
				}
				catch
				{
				}
			}
			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public PhoneNumber getField_Phone(Contact _Contact, string _FieldName)
		{
			ContactFieldDescriptor contactFieldDescriptor = getFieldDescriptor(_FieldName);
			return getField_Phone(_Contact, contactFieldDescriptor);
		}

		/// <summary>
		/// A PhoneNumber object for a phone field goes straight to the phone manager's descriptor.
		/// Any other value goes to the descriptor overload, with null passed on as "" so the
		/// empty-value rules there apply.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void setField(Contact _Contact, string _FieldName, object _FieldValue)
		{
			// A failure, such as a missing field, reaches the caller.
			try
			{
				ContactFieldDescriptor contactFieldDescriptor = getFieldDescriptor(_FieldName);
				if ((object)contactFieldDescriptor != null)
				{
					if (((contactFieldDescriptor.ACTFieldType == FieldDataType.PhoneValue && _FieldValue is PhoneNumber) ? true : false))
					{
						PhoneNumberFieldDescriptor phoneNumberFieldDescriptor = framework.PhoneManager.GetPhoneNumberFieldDescriptor(string.Format(StringDecoder.Strings.Get(4352), contactFieldDescriptor.TableName, contactFieldDescriptor.ColumnName));
						phoneNumberFieldDescriptor.SetValue(_Contact, _FieldValue);
					}
					else if (_FieldValue != null)
					{
						setField(_Contact, contactFieldDescriptor, _FieldValue);
					}
					else
					{
						setField(_Contact, contactFieldDescriptor, "");
					}
				}
			}
			catch
			{
				throw;
			}
		}

		/// <summary>
		/// Only a null current value counts as blank. A stored empty string or DBNull.Value is left
		/// alone and the method returns false. It returns true after a write attempt and false on
		/// any exception, including a missing field.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool setField_IfBlank(Contact _Contact, string _FieldName, object _FieldValue)
		{
			try
			{
				ContactFieldDescriptor contactFieldDescriptor = getFieldDescriptor(_FieldName);
				if ((object)contactFieldDescriptor != null)
				{
					object value = contactFieldDescriptor.GetValue(_Contact);
					if (value == null)
					{
						if (_FieldValue != null)
						{
							setField(_Contact, contactFieldDescriptor, _FieldValue);
						}
						else
						{
							setField(_Contact, contactFieldDescriptor, "");
						}
						return true;
					}
				}
			}
			catch
			{
			}
			return false;
		}

		/// <summary>
		/// Resolves the field by name, so an unknown name throws unless ignoreMissingFields is set.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public List<string> getField_MultiSelect(Contact CONTACT, string FIELDNAME)
		{
			List<string> result = getField_MultiSelect(CONTACT, getFieldDescriptor(FIELDNAME));
			return result;
		}

		/// <summary>
		/// Splits the field text on ';', dropping empty pieces before trimming, so "Red;
		/// Blue;;Green " gives "Red", "Blue", "Green". A piece of only spaces survives the split
		/// and becomes "": "A; ;B" gives "A", "", "B".
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public List<string> getField_MultiSelect(Contact CONTACT, ContactFieldDescriptor FIELD)
		{
			string text = getField_String(CONTACT, FIELD);
			List<string> list = (!string.IsNullOrEmpty(text)) ? new List<string>(text.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries)) : new List<string>();
			if (list.Count > 0)
			{
				for (int i = 0; i < list.Count; i++)
				{
					list[i] = list[i].Trim();
				}
			}
			return list;
		}

		/// <summary>
		/// Writes a value after converting it to the descriptor's declared data type. Empty input
		/// is handled first, then the type switch runs. Several branches let conversion exceptions
		/// reach the caller, while the date and time branches swallow theirs and leave the field
		/// unchanged.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void setField(Contact _Contact, ContactFieldDescriptor _FieldDescriptor, object _FieldValue)
		{
			// A null descriptor makes the call a no-op, which is how a missing field with
			// ignoreMissingFields set is skipped.
			if ((object)_FieldDescriptor == null)
			{
				return;
			}
			bool allowEmpty = true;
			try
			{
				// If the attribute can't be read, the catch leaves allowEmpty at true, so empty
				// values are written.
				allowEmpty = ((AllowEmptyFieldAttribute)_FieldDescriptor.Attributes[typeof(AllowEmptyFieldAttribute)]).AllowEmpty;
			}
			catch
			{
			}
			// Only null or an empty ToString() counts as empty here. Whitespace-only text isn't,
			// but it is trimmed to "" below and written that way by the string branch.
			bool flag = _FieldValue == null || _FieldValue.ToString() == string.Empty;
			if (_FieldDescriptor.ACTFieldType == FieldDataType.BitField && flag)
			{
				try
				{
					// An empty BitField value takes the field's default, and it stops counting as
					// empty only when that attribute was read.
					_FieldValue = ((DefaultFieldValueAttribute)_FieldDescriptor.Attributes[typeof(DefaultFieldValueAttribute)]).DefaultValue;
					flag = false;
				}
				catch
				{
				}
			}
			// Fields that disallow empty values keep whatever they already hold.
			if (!allowEmpty && flag)
			{
				return;
			}
			if (flag)
			{
				_FieldDescriptor.SetValue(_Contact, "");
				return;
			}
			IFormatProvider provider = new CultureInfo(StringDecoder.Strings.Get(4370), useUserOverride: true);
			// Every text-based conversion below works on this trimmed string.
			string text = _FieldValue.ToString().Trim();
			switch (_FieldDescriptor.ACTFieldType)
			{
				// A bool is stored as is. Lowercased text "1", "y" or one of two table strings
				// gives true, and "0", "n" or two others give false. Any other text, such as
				// "maybe", also stores false.
				case FieldDataType.BitField:
					{
						if (_FieldValue.GetType() == typeof(bool))
						{
							_FieldDescriptor.SetValue(_Contact, _FieldValue);
							break;
						}
						bool value = false;
						try
						{
							string text2 = text.ToLower();
							if (text2 == "1" || text2 == "y" || text2 == StringDecoder.Strings.Get(4414) || text2 == StringDecoder.Strings.Get(4402))
							{
								value = true;
							}
							else if (text2 == "0" || text2 == "n" || text2 == StringDecoder.Strings.Get(4438) || text2 == StringDecoder.Strings.Get(4424))
							{
								value = false;
							}
						}
						catch
						{
						}
						_FieldDescriptor.SetValue(_Contact, value);
						break;
					}
				case FieldDataType.BlobData:
				case FieldDataType.FixedString:
				case FieldDataType.MemoString:
				case FieldDataType.VariableString:
					{
						// Text longer than the field's StringSizeAttribute is cut to that size:
						// with size 10, "Hello World!" is stored as "Hello Worl".
						StringSizeAttribute stringSizeAttribute = (StringSizeAttribute)_FieldDescriptor.Attributes[typeof(StringSizeAttribute)];
						if ((int)stringSizeAttribute.Size < text.Length)
						{
							_FieldDescriptor.SetValue(_Contact, text.Substring(0, (int)stringSizeAttribute.Size));
						}
						else
						{
							_FieldDescriptor.SetValue(_Contact, text);
						}
						break;
					}
				// An int is stored as is. Otherwise a trailing '%' is dropped and Convert.ToInt32
				// tries the text: "15%" gives 15. If that fails, the digits up to the first '.'
				// are joined, so "1,234.56" gives 1234. Text with no digits gives "", and that
				// second conversion throws to the caller.
				case FieldDataType.IntegerValue:
					if (typeof(int) == _FieldValue.GetType())
					{
						_FieldDescriptor.SetValue(_Contact, _FieldValue);
						break;
					}
					try
					{
						_FieldDescriptor.SetValue(_Contact, Convert.ToInt32(text.TrimEnd('%')));
						break;
					}
					catch
					{
						string text4 = "";
						foreach (char c in text)
						{
							if (char.IsDigit(c))
							{
								text4 += c.ToString();
								continue;
							}
							if (c == '.')
							{
								break;
							}
						}
						_FieldDescriptor.SetValue(_Contact, Convert.ToInt32(text4));
						break;
					}
				// A decimal is stored as is. Otherwise two table strings are removed and a
				// trailing '%' is trimmed before Convert.ToDecimal parses in the current culture.
				// A failed parse throws to the caller.
				case FieldDataType.CurrencyValue:
				case FieldDataType.Decimal:
					if (typeof(decimal) == _FieldValue.GetType())
					{
						_FieldDescriptor.SetValue(_Contact, _FieldValue);
						break;
					}
					_FieldDescriptor.SetValue(_Contact, Convert.ToDecimal(text.Replace(StringDecoder.Strings.Get(4390), "").Replace(StringDecoder.Strings.Get(4396), "")
						.TrimEnd('%')));
					break;
				// A DateTime other than MinValue is stored directly. A double is read as an OLE
				// Automation date, where the fraction .5 means noon. Other input, including a
				// MinValue DateTime as text, goes through actClass.parseDate, and a MinValue
				// result clears the field with "".
				case FieldDataType.DateTimeValue:
				case FieldDataType.DateValue:
				case FieldDataType.AnnualEventValue:
					try
					{
						if ((typeof(DateTime) == _FieldValue.GetType() && (DateTime)_FieldValue != DateTime.MinValue) ? true : false)
						{
							_FieldDescriptor.SetValue(_Contact, _FieldValue);
							break;
						}
						if (((typeof(double) == _FieldValue.GetType()) ? true : false))
						{
							_FieldDescriptor.SetValue(_Contact, DateTime.FromOADate((double)_FieldValue));
							break;
						}
						DateTime dateTime = actClass.parseDate(text);
						if (dateTime != DateTime.MinValue)
						{
							_FieldDescriptor.SetValue(_Contact, dateTime);
						}
						else
						{
							_FieldDescriptor.SetValue(_Contact, "");
						}
					}
					catch
					{
					}
					break;
				// Same order as the date branch, but text goes through actClass.parseTime.
				case FieldDataType.TimeValue:
					try
					{
						if ((typeof(DateTime) == _FieldValue.GetType() && (DateTime)_FieldValue != DateTime.MinValue) ? true : false)
						{
							_FieldDescriptor.SetValue(_Contact, _FieldValue);
							break;
						}
						if (((typeof(double) == _FieldValue.GetType()) ? true : false))
						{
							_FieldDescriptor.SetValue(_Contact, DateTime.FromOADate((double)_FieldValue));
							break;
						}
						DateTime dateTime2 = actClass.parseTime(text);
						if (dateTime2 != DateTime.MinValue)
						{
							_FieldDescriptor.SetValue(_Contact, dateTime2);
						}
						else
						{
							_FieldDescriptor.SetValue(_Contact, "");
						}
					}
					catch
					{
					}
					break;
				// Phone text is cut to 32 characters, then formatted by actClass.formatPhone for
				// the contact's country, and stored through the phone manager's descriptor. That
				// descriptor's name is built by joining table name, a table string and column
				// name.
				case FieldDataType.PhoneValue:
					{
						PhoneNumberFieldDescriptor phoneNumberFieldDescriptor = framework.PhoneManager.GetPhoneNumberFieldDescriptor(_FieldDescriptor.TableName + StringDecoder.Strings.Get(4384) + _FieldDescriptor.ColumnName);
						string countryName = framework.PhoneManager.CountryNameFromEntity(_Contact);
						if (text.Length > 32)
						{
							text = text.Substring(0, 32);
						}
						phoneNumberFieldDescriptor.SetValue(_Contact, actClass.formatPhone(text, countryName, false));
						break;
					}
				// Any other declared type gets the trimmed text.
				default:
					_FieldDescriptor.SetValue(_Contact, text);
					break;
			}
		}

		/// <summary>
		/// Returns one more than the highest integer found in the field across all contacts, padded
		/// on the left. Each value is read through getField_String, so only text that int.TryParse
		/// accepts counts. Every contact in the result is read, so the cost grows with the
		/// database.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string nextID(string _FieldName, int _Default, int _PaddingCount, char _PaddingCharacter)
		{
			// The descending sort is requested, but the loop below finds the maximum itself and
			// does not rely on it.
			ContactList contacts = framework.Contacts.GetContacts(new SortCriteria[1]
			{
				new SortCriteria(actClass.Contacts.getFieldDescriptor(_FieldName), ListSortDirection.Descending)
			});
			int num = _Default;
			// When no contact has a numeric value, numbering starts from _Default + 1. For
			// example, _Default 1000 gives "1001". Every value is checked and the highest number
			// is kept, as text IDs sort "9" above "10". Two callers running at the same time can
			// read the same maximum and issue the same number.
			bool found = false;
			if ((contacts != null && contacts.Count > 0) ? true : false)
			{
				foreach (Contact contact in contacts)
				{
					try
					{
						string s = actClass.Contacts.getField_String(contact, _FieldName);
						// The first numeric value replaces _Default even when it is lower. With
						// _Default 1000 and stored values "5" and "12", the result is "13".
						if (int.TryParse(s, out int parsed) && (!found || parsed > num))
						{
							num = parsed;
							found = true;
						}
					}
					catch
					{
					}
				}
			}
			int num2 = num + 1;
			// PadLeft only widens: 43 with width 6 and '0' gives "000043", and a value already
			// longer than the width is returned whole.
			return num2.ToString().PadLeft(_PaddingCount, _PaddingCharacter);
		}

		/// <summary>
		/// Returns the first of the activity's contacts in contact-name order, or null when it has
		/// none.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public Contact getContact(Activity _Activity)
		{
			ContactList contactList = framework.Activities.ActivityContactsAsContactList(_Activity, SortBy_ContactName);
			return ((contactList != null && contactList.Count > 0) ? true : false) ? contactList[0] : null;
		}

		/// <summary>
		/// Removes FirstName's length from the front of FullName and LastName's length from the
		/// end, then trims. "John Paul Smith" with "John" and "Smith" leaves " Paul ", which gives
		/// "Paul". Lengths larger than the remaining text make Substring throw, which is caught and
		/// gives "". A null contact throws before the try.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetMiddleName(Contact CONTACT)
		{
			if (!string.IsNullOrEmpty(CONTACT.FullName))
			{
				try
				{
					string text = CONTACT.FullName;
					if (!string.IsNullOrEmpty(CONTACT.FirstName))
					{
						text = text.Substring(CONTACT.FirstName.Length);
					}
					if (!string.IsNullOrEmpty(CONTACT.LastName))
					{
						text = text.Substring(0, text.Length - CONTACT.LastName.Length);
					}
					if (!string.IsNullOrEmpty(text))
					{
						return text.Trim();
					}
				}
				catch
				{
				}
			}
			return string.Empty;
		}

		/// <summary>
		/// Turns the empty result of GetMiddleName into null.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetMiddleNameN(Contact CONTACT)
		{
			string middleName = GetMiddleName(CONTACT);
			return string.IsNullOrEmpty(middleName) ? null : middleName;
		}

		/// <summary>
		/// Returns the first contact with that ID, or null when none is found.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public Contact getContact(Guid _ContactID)
		{
			ContactList contactList = framework.Contacts.GetContactsByID(null, new Guid[1] { _ContactID });
			return ((contactList != null && contactList.Count > 0) ? true : false) ? contactList[0] : null;
		}

		/// <summary>
		/// Exact-match lookup on one field, sorted by contact name. It returns null when the
		/// descriptor is null, which happens only with ignoreMissingFields set.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public ContactList getContacts(string _FieldName, object _FieldValue)
		{
			ContactFieldDescriptor contactFieldDescriptor = getFieldDescriptor(_FieldName);
			return ((object)contactFieldDescriptor != null) ? framework.Lookups.LookupContactsReplace(new Criteria[1]
			{
				new Criteria(LogicalOperator.End, 0, 0, framework.Lookups.GetCriteriaColumn(contactFieldDescriptor), OperatorEnum.EqualTo, _FieldValue)
			}, true, true).GetContacts(SortBy_ContactName) : null;
		}

		/// <summary>
		/// Same exact-match lookup, but the result is sorted ascending by a second field that is
		/// resolved by name as well.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public ContactList getContacts(string _FieldName, string _FieldValue, string _SortByFieldName)
		{
			ContactFieldDescriptor contactFieldDescriptor = getFieldDescriptor(_FieldName);
			return ((object)contactFieldDescriptor != null) ? framework.Lookups.LookupContactsReplace(new Criteria[1]
			{
				new Criteria(LogicalOperator.End, 0, 0, framework.Lookups.GetCriteriaColumn(contactFieldDescriptor), OperatorEnum.EqualTo, _FieldValue)
			}, true, true).GetContacts(new SortCriteria[1]
			{
				new SortCriteria(getFieldDescriptor(_SortByFieldName), ListSortDirection.Ascending)
			}) : null;
		}

		/// <summary>
		/// Uses the Contains operator, so the field only has to include _FieldValue somewhere.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public ContactList getContacts_Contains(string _FieldName, string _FieldValue)
		{
			ContactFieldDescriptor contactFieldDescriptor = getFieldDescriptor(_FieldName);
			return ((object)contactFieldDescriptor != null) ? framework.Lookups.LookupContactsReplace(new Criteria[1]
			{
				new Criteria(LogicalOperator.End, 0, 0, framework.Lookups.GetCriteriaColumn(contactFieldDescriptor), OperatorEnum.Contains, _FieldValue)
			}, true, true).GetContacts(SortBy_ContactName) : null;
		}

		/// <summary>
		/// Skips the lookup and returns null when the descriptor is null or the value's text is
		/// empty. A null _FieldValue with a non-null descriptor throws on ToString().
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public ContactList getContacts(ContactFieldDescriptor _FD, object _FieldValue)
		{
			return ((object)_FD != null && !string.IsNullOrEmpty(_FieldValue.ToString())) ? framework.Lookups.LookupContactsReplace(new Criteria[1]
			{
				new Criteria(LogicalOperator.End, 0, 0, framework.Lookups.GetCriteriaColumn(_FD), OperatorEnum.EqualTo, _FieldValue)
			}, true, true).GetContacts(SortBy_ContactName) : null;
		}

		/// <summary>
		/// Resolves the name first, so an unknown field throws unless ignoreMissingFields is set.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public ContactList getContactsBy_DateRange(string _FieldName, DateTime _FromDate, DateTime _ToDate)
		{
			ContactList result = getContactsBy_DateRange(getFieldDescriptor(_FieldName), _FromDate, _ToDate);
			return result;
		}

		/// <summary>
		/// Dates are sent as short date strings in the current culture, so time parts are dropped.
		/// Two times on the same day give one EqualTo criterion. Otherwise an inclusive range is
		/// built: the first criterion joins to the second with And, and End closes the list.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public ContactList getContactsBy_DateRange(ContactFieldDescriptor _Field, DateTime _FromDate, DateTime _ToDate)
		{
			if ((object)_Field == null)
			{
				return null;
			}
			CriteriaColumn criteriaColumn = framework.Lookups.GetCriteriaColumn(_Field);
			Criteria[] criteria;
			if (_FromDate.Date == _ToDate.Date)
			{
				criteria = new Criteria[1]
				{
					new Criteria(LogicalOperator.End, 0, 0, criteriaColumn, OperatorEnum.EqualTo, _FromDate.ToShortDateString())
				};
			}
			else
			{
				criteria = new Criteria[2]
				{
					new Criteria(LogicalOperator.And,
						0,
						0,
						criteriaColumn,
						OperatorEnum.GreaterOrEqualTo,
						_FromDate.ToShortDateString()),
					new Criteria(LogicalOperator.End,
						0,
						0,
						criteriaColumn,
						OperatorEnum.LessOrEqualTo,
						_ToDate.ToShortDateString())
				};
			}
			return framework.Lookups.LookupContactsReplace(criteria, true, true).GetContacts(actClass.Contacts.SortBy_ContactName);
		}

		/// <summary>
		/// Both descriptors come from fixed table names and must resolve. The second is compared
		/// with _CompanyName and the first with _ContactName, joined by And, and the result is
		/// sorted by contact name.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public ContactList getContactsBy_CompanyContact(string _CompanyName, string _ContactName)
		{
			ContactFieldDescriptor contactFieldDescriptor = getFieldDescriptor(StringDecoder.Strings.Get(4446));
			ContactFieldDescriptor contactFieldDescriptor2 = getFieldDescriptor(StringDecoder.Strings.Get(4490));
			if (((object)contactFieldDescriptor != null && (object)contactFieldDescriptor2 != null) ? true : false)
			{
				ContactList contactList = framework.Lookups.LookupContactsReplace(new Criteria[2]
				{
					new Criteria(
						LogicalOperator.And,
						0,
						0,
						framework.Lookups.GetCriteriaColumn(contactFieldDescriptor2),
						OperatorEnum.EqualTo,
						_CompanyName),
					new Criteria(
						LogicalOperator.End,
						0,
						0,
						framework.Lookups.GetCriteriaColumn(contactFieldDescriptor),
						OperatorEnum.EqualTo,
						_ContactName)
				}, true, true).GetContacts(SortBy_ContactName);
				return contactList;
			}
			return null;
		}

		/// <summary>
		/// An unparsable ID string, an empty result or any framework error gives null.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public Contact getContactsBy_ID(string _ContactIDStr)
		{
			try
			{
				Guid id = new Guid(_ContactIDStr);
				ContactList contactList = framework.Contacts.GetContactsByID(null, id);
				return contactList[0];
			}
			catch
			{
				return null;
			}
		}

		/// <summary>
		/// Selects contacts whose field is on or after _EditDate, formatted with a table format
		/// string, and sorts them ascending by the same field.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public ContactList getContactsCreatedAfter(DateTime _EditDate)
		{
			ContactFieldDescriptor contactFieldDescriptor = getFieldDescriptor(StringDecoder.Strings.Get(4508));
			return ((object)contactFieldDescriptor != null) ? framework.Lookups.LookupContactsReplace(new Criteria[1]
			{
				new Criteria(LogicalOperator.End, 0, 0, framework.Lookups.GetCriteriaColumn(contactFieldDescriptor), OperatorEnum.GreaterOrEqualTo, _EditDate.ToString(StringDecoder.Strings.Get(4534)))
			}, true, true).GetContacts(new SortCriteria[1]
			{
				new SortCriteria(contactFieldDescriptor, ListSortDirection.Ascending)
			}) : null;
		}

		/// <summary>
		/// Passes the date as DateTime.ToString() in the current culture and sorts by contact name
		/// instead of by the date field.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public ContactList getContactsEditedAfter(DateTime _EditDate)
		{
			ContactFieldDescriptor contactFieldDescriptor = getFieldDescriptor(StringDecoder.Strings.Get(4574));
			return (((object)contactFieldDescriptor != null) ? true : false) ? framework.Lookups.LookupContactsReplace(new Criteria[1]
			{
				new Criteria(LogicalOperator.End, 0, 0, framework.Lookups.GetCriteriaColumn(contactFieldDescriptor), OperatorEnum.GreaterOrEqualTo, _EditDate.ToString())
			}, true, true).GetContacts(SortBy_ContactName) : null;
		}

		/// <summary>
		/// Builds a key from a table prefix and the team name, and compares it with each accessor's
		/// type text, a table separator and its name, using exact case-sensitive equality. A blank
		/// name or no match gives Accessor.Empty.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public Accessor getAccessorForTeam(string _TeamName)
		{
			if (!string.IsNullOrEmpty(_TeamName))
			{
				Accessor[] accessors = framework.Contacts.GetAccessors();
				string text = StringDecoder.Strings.Get(4596) + _TeamName;
				for (int i = 0; i < accessors.Length; i++)
				{
					AccessorType accessorType = accessors[i].AccessorType;
					string text2 = accessorType.ToString() + StringDecoder.Strings.Get(4610) + accessors[i].Name;
					if ((text2 == text) ? true : false)
					{
						return accessors[i];
					}
				}
			}
			return Accessor.Empty;
		}

		/// <summary>
		/// Same key match as the name overload, but the name comes from the Team object. A null
		/// team gives Accessor.Empty.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public Accessor getAccessorForTeam(Team _Team)
		{
			if ((object)_Team != null)
			{
				Accessor[] accessors = framework.Contacts.GetAccessors();
				string text = StringDecoder.Strings.Get(4616) + _Team.Name;
				for (int i = 0; i < accessors.Length; i++)
				{
					AccessorType accessorType = accessors[i].AccessorType;
					string text2 = accessorType.ToString() + StringDecoder.Strings.Get(4630) + accessors[i].Name;
					if ((text2 == text) ? true : false)
					{
						return accessors[i];
					}
				}
			}
			return Accessor.Empty;
		}

		/// <summary>
		/// Same key match using the user's display name. A null user throws, as there is no guard.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public Accessor getAccessorForUser(User _User)
		{
			Accessor[] accessors = framework.Contacts.GetAccessors();
			string text = StringDecoder.Strings.Get(4636) + _User.DisplayName;
			for (int i = 0; i < accessors.Length; i++)
			{
				AccessorType accessorType = accessors[i].AccessorType;
				string text2 = accessorType.ToString() + StringDecoder.Strings.Get(4650) + accessors[i].Name;
				if ((text2 == text) ? true : false)
				{
					return accessors[i];
				}
			}
			return Accessor.Empty;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public Accessor getAccessorForUser_FromField(Contact _C, string _FieldName)
		{
			Accessor result = getAccessorForUser_FromField(_C, getFieldDescriptor(_FieldName));
			return result;
		}

		/// <summary>
		/// Reads the field's text as a user name and returns that user's accessor. An empty field,
		/// a user that isn't found or any error in the user lookup gives Accessor.Empty.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public Accessor getAccessorForUser_FromField(Contact _C, ContactFieldDescriptor _Field)
		{
			if ((object)_Field != null)
			{
				string text = getField_String(_C, _Field);
				if (text != string.Empty)
				{
					try
					{
						User user = actClass.Users.getUser(text, false);
						if ((object)user != null)
						{
							return getAccessorForUser(user);
						}
					}
					catch
					{
					}
				}
			}
			return Accessor.Empty;
		}

		/// <summary>
		/// Only a null value counts as missing, so empty strings pass. Each missing field's display
		/// name is added with a trailing newline, and the method returns true when none were added.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool check_AllPrimaryFieldsHaveValues(Contact _C, out string _EmptyFields)
		{
			_EmptyFields = string.Empty;
			MutableEntityFieldDescriptor[] primaryFieldDescriptors = framework.Contacts.GetPrimaryFieldDescriptors();
			object value = null;
			MutableEntityFieldDescriptor[] array = primaryFieldDescriptors;
			foreach (MutableEntityFieldDescriptor mutableEntityFieldDescriptor in array)
			{
				value = mutableEntityFieldDescriptor.GetValue(_C);
				if (value == null)
				{
					_EmptyFields = _EmptyFields + mutableEntityFieldDescriptor.DisplayName + Environment.NewLine;
				}
			}
			return _EmptyFields == string.Empty;
		}

		/// <summary>
		/// Builds a new single-key ascending array on every read, resolved from a fixed table name.
		/// </summary>
		public SortCriteria[] SortBy_ContactName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				SortCriteria[] result = new SortCriteria[1]
				{
					new SortCriteria(framework.Contacts.GetContactFieldDescriptor(StringDecoder.Strings.Get(4656), true), ListSortDirection.Ascending)
				};
				return result;
			}
		}

		/// <summary>
		/// Sorts by the first field and then by the second within equal first values.
		/// </summary>
		public SortCriteria[] SortBy_FirstNameSurname
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				SortCriteria[] result = new SortCriteria[2]
				{
					new SortCriteria(framework.Contacts.GetContactFieldDescriptor(StringDecoder.Strings.Get(4700), true), ListSortDirection.Ascending),
					new SortCriteria(framework.Contacts.GetContactFieldDescriptor(StringDecoder.Strings.Get(4746), true), ListSortDirection.Ascending)
				};
				return result;
			}
		}

		public SortCriteria[] SortBy_FirstName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				SortCriteria[] result = new SortCriteria[1]
				{
					new SortCriteria(framework.Contacts.GetContactFieldDescriptor(StringDecoder.Strings.Get(4790), true), ListSortDirection.Ascending)
				};
				return result;
			}
		}

		public SortCriteria[] SortBy_Company
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				SortCriteria[] result = new SortCriteria[1]
				{
					new SortCriteria(framework.Contacts.GetContactFieldDescriptor(StringDecoder.Strings.Get(4836), true), ListSortDirection.Ascending)
				};
				return result;
			}
		}

		/// <summary>
		/// Unlike the other sort properties, it resolves through getFieldDescriptor, so a missing
		/// field throws unless ignoreMissingFields is set.
		/// </summary>
		public SortCriteria[] SortByCreateDate
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				SortCriteria[] result = new SortCriteria[1]
				{
					new SortCriteria(getFieldDescriptor(StringDecoder.Strings.Get(4886)), ListSortDirection.Ascending)
				};
				return result;
			}
		}

		/// <summary>
		/// Copies every writable field into a new contact. One field, matched by a table name, is
		/// copied through the FullName property instead. Phone fields are written through the phone
		/// manager's descriptor and then again through the plain descriptor. The company link is
		/// copied when the source has one, and the contact is saved at the end.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public Contact duplicateContact(Contact _Source)
		{
			Contact contact = framework.Contacts.CreateContact();
			ContactFieldDescriptor[] contactFieldDescriptors = framework.Contacts.GetContactFieldDescriptors();
			ContactFieldDescriptor[] array = contactFieldDescriptors;
			foreach (ContactFieldDescriptor contactFieldDescriptor in array)
			{
				if (!contactFieldDescriptor.IsReadOnly)
				{
					if (contactFieldDescriptor.Name == StringDecoder.Strings.Get(4912))
					{
						contact.FullName = _Source.FullName;
					}
					else
					{
						if (contactFieldDescriptor.ACTFieldType == FieldDataType.PhoneValue)
						{
							PhoneNumberFieldDescriptor phoneNumberFieldDescriptor = framework.PhoneManager.GetPhoneNumberFieldDescriptor(contactFieldDescriptor.Name);
							phoneNumberFieldDescriptor.SetValue(contact, phoneNumberFieldDescriptor.GetValue(_Source));
						}
						contactFieldDescriptor.SetValue(contact, contactFieldDescriptor.GetValue(_Source));
					}
				}
			}
			if (_Source.CompanyID != Guid.Empty)
			{
				contact.SetCompanyLink(framework.Contacts.GetLinkedCompany(_Source));
			}
			// The check is made on the new contact after copying. Its access type is set to
			// everyone and it is saved, then the accessors read for the current user's ID are
			// applied. The final Update saves it again.
			if (contact.IsLimitedAccess())
			{
				Guid[] iDs = new Guid[1]
				{
					framework.CurrentUser.ID
				};
				Accessor[] accessors = framework.Contacts.GetAccessors(iDs);
				contact.AccessType = AccessType.EveryoneCanAccess;
				contact.Update();
				framework.Contacts.SetAccessors(contact, accessors);
			}
			contact.Update();
			return contact;
		}

		/// <summary>
		/// Checks whether the contact appears in the list the framework returns from
		/// GetContactsUsers(null), using that list's Contains.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool IsUserMyRecord(Contact CONTACT)
		{
			bool result = actClass.Framework.Contacts.GetContactsUsers(null).Contains(CONTACT);
			return result;
		}
	}
}
