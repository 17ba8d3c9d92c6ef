/*
 * Reads, writes and creates fields on company, contact, group and opportunity records through the
 * framework's field descriptors. The lookups find a descriptor in one of three ways: by record
 * type, by the first segment of a dotted field name, or by an entity's runtime type. Each way
 * hands the name to the parent's per-record-type helper. Typed getters read a value through that
 * descriptor and coerce it, falling back to false, zero, null or an empty string. setField
 * converts an incoming object or string to the descriptor's data type before storing it. The
 * addField family builds field definitions, attaches attributes and saves them through
 * actfwk.Fields, showing save errors in a message box only in interactive sessions.
 */
using Act.Framework;
using Act.Framework.Companies;
using Act.Framework.ComponentModel;
using Act.Framework.Contacts;
using Act.Framework.CustomEntities;
using Act.Framework.Database;
using Act.Framework.Groups;
using Act.Framework.MutableEntities;
using Act.Framework.Opportunities;
using Act.Framework.Phones;
using Act.Framework.PickLists;
using Act.UI;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace IxviVex
{
	/// <summary>
	/// Holds no record state of its own; every read and write goes through a descriptor passed in
	/// or resolved via parent, so one instance can serve any number of records.
	/// </summary>
	public class ActClass_MutableEntities
	{
		/// <summary>
		/// Supplies the per-record-type descriptor lookups (Companies, Contacts, Groups,
		/// Opportunities), the pick list lookup and the date and phone helpers that the methods
		/// below call.
		/// </summary>
		private ActClass2 parent;

		/// <summary>
		/// Framework handle used for the field manager, pick list support and phone manager.
		/// </summary>
		private ActFramework actfwk;

		private ActApplication ActApp;

		/// <summary>
		/// Public and writable, so any code can change it for all instances after the static
		/// constructor assigns it.
		/// </summary>
		public static int MaximumCharacterFieldLength;

		static ActClass_MutableEntities()
		{
			ActClass_MutableEntities.MaximumCharacterFieldLength = 450;
		}

		/// <summary>
		/// Dispatches on record type alone. Only Company, Contact, Group and Opportunity are
		/// handled; any other record type throws, whatever the field name.
		/// </summary>
		public MutableEntityFieldDescriptor getFieldDescriptor(Act.Framework.RecordType _RecordType, string _FieldName)
		{
			MutableEntityFieldDescriptor mutableEntityFieldDescriptor;
			if (_RecordType == Act.Framework.RecordType.Company)
			{
				mutableEntityFieldDescriptor = this.parent.Companies.getFieldDescriptor(_FieldName);
			}
			else if (_RecordType == Act.Framework.RecordType.Contact)
			{
				mutableEntityFieldDescriptor = this.parent.Contacts.getFieldDescriptor(_FieldName);
			}
			else if (_RecordType == Act.Framework.RecordType.Group)
			{
				mutableEntityFieldDescriptor = this.parent.Groups.getFieldDescriptor(_FieldName);
			}
			else if (_RecordType == Act.Framework.RecordType.Opportunity)
			{
				mutableEntityFieldDescriptor = this.parent.Opportunities.getFieldDescriptor(_FieldName, true);
			}
			else
			{
				throw new Exception(string.Format("<C>_FieldName is not a Contact, Company, or Opportunity field.", _FieldName));
			}
			return mutableEntityFieldDescriptor;
		}

		/// <summary>
		/// Picks the record type from the text before the first dot, lowercased. For example,
		/// "Contact.Phone" yields "contact" and goes to Contacts. The full name, prefix included,
		/// is then passed to the helper. The tests run in order, so a segment containing both
		/// "company" and "contact" resolves to Companies.
		/// </summary>
		public MutableEntityFieldDescriptor getFieldDescriptor(string _FieldName)
		{
			MutableEntityFieldDescriptor Groups;
			string[] strArrays = _FieldName.Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
			string recordPart = strArrays[0].ToLower();
			if (recordPart.Contains("company"))
			{
				Groups = this.parent.Companies.getFieldDescriptor(_FieldName);
			}
			else if (recordPart.Contains("contact"))
			{
				Groups = this.parent.Contacts.getFieldDescriptor(_FieldName);
			}
			else if (recordPart.Contains("group"))
			{
				Groups = this.parent.Groups.getFieldDescriptor(_FieldName);
			}
			else if (recordPart.Contains("opportunity"))
			{
				Groups = this.parent.Opportunities.getFieldDescriptor(_FieldName, true);
			}
			else
			{
				throw new Exception(string.Format("<C>", _FieldName));
			}
			return Groups;
		}

		/// <summary>
		/// Compares the exact runtime type with ==, so a class derived from Company, Contact, Group
		/// or Opportunity does not match and falls through to the throw.
		/// </summary>
		public MutableEntityFieldDescriptor getFieldDescriptor(MutableEntity _Entity, string _FieldName)
		{
			MutableEntityFieldDescriptor Groups;
			Type entityType = _Entity.GetType();
			if (entityType == typeof(Company))
			{
				Groups = this.parent.Companies.getFieldDescriptor(_FieldName);
			}
			else if (entityType == typeof(Contact))
			{
				Groups = this.parent.Contacts.getFieldDescriptor(_FieldName);
			}
			else if (entityType == typeof(Group))
			{
				Groups = this.parent.Groups.getFieldDescriptor(_FieldName);
			}
			else if (entityType == typeof(Opportunity))
			{
				Groups = this.parent.Opportunities.getFieldDescriptor(_FieldName, true);
			}
			else
			{
				throw new Exception(string.Format("<C>", _FieldName));
			}
			return Groups;
		}

		public object getField(MutableEntity _Entity, MutableEntityFieldDescriptor _Field)
		{
			return _Field.GetValue(_Entity);
		}

		/// <summary>
		/// Resolves the descriptor from the entity's type on every call, so it can throw for an
		/// unsupported entity type. Use the descriptor overload when reading many records.
		/// </summary>
		public object getField(MutableEntity _Entity, string _FieldName)
		{
			MutableEntityFieldDescriptor fieldDescriptor = this.getFieldDescriptor(_Entity, _FieldName);
			return fieldDescriptor.GetValue(_Entity);
		}

		public bool getField_Bool(MutableEntity _Entity, string _FieldName)
		{
			MutableEntityFieldDescriptor fieldDescriptor = this.getFieldDescriptor(_Entity, _FieldName);
			return this.getField_Bool(_Entity, fieldDescriptor);
		}

		/// <summary>
		/// A null descriptor or entity, a null or DBNull value, or a string that does not parse as
		/// a boolean all give false. Callers therefore cannot tell a stored false from a missing
		/// value.
		/// </summary>
		public bool getField_Bool(MutableEntity _Entity, MutableEntityFieldDescriptor _FieldDescriptor)
		{
			if (_FieldDescriptor == null || _Entity == null)
			{
				return false;
			}
			object field = this.getField(_Entity, _FieldDescriptor);
			if (field == DBNull.Value || field == null)
			{
				return false;
			}
			// Boolean fields are cast directly. A text value such as "True" is parsed only when
			// the stored object is actually a string.
			if (_FieldDescriptor.ACTFieldType == FieldDataType.Boolean)
			{
				return (bool)field;
			}
			if (field.GetType() == typeof(string))
			{
				bool flag3;
				if (Boolean.TryParse(field.ToString(), out flag3))
				{
					return flag3;
				}
			}
			return false;
		}

		public decimal getField_Decimal(MutableEntity _Entity, string _FieldName)
		{
			MutableEntityFieldDescriptor fieldDescriptor = this.getFieldDescriptor(_Entity, _FieldName);
			return this.getField_Decimal(_Entity, fieldDescriptor);
		}

		/// <summary>
		/// Only a decimal stored in a currency or non-currency decimal field is returned, or an int
		/// stored in an Integer field. For example, an Integer field holding 7 returns 7m. Every
		/// other case returns zero.
		/// </summary>
		public decimal getField_Decimal(MutableEntity _Entity, MutableEntityFieldDescriptor _FieldDescriptor)
		{
			if (_FieldDescriptor == null || _Entity == null)
			{
				return decimal.Zero;
			}
			object field = this.getField(_Entity, _FieldDescriptor);
			bool flag = _FieldDescriptor.ACTFieldType == FieldDataType.DecimalCurrency || _FieldDescriptor.ACTFieldType == FieldDataType.DecimalNonCurrency;
			if (flag && field != null && field.GetType() == typeof(decimal))
			{
				return (decimal)field;
			}
			if (_FieldDescriptor.ACTFieldType == FieldDataType.Integer && field != null && field.GetType() == typeof(int))
			{
				return (decimal)((int)field);
			}
			return decimal.Zero;
		}

		public decimal? getField_DecimalN(MutableEntity _Entity, string _FieldName)
		{
			MutableEntityFieldDescriptor fieldDescriptor = this.getFieldDescriptor(_Entity, _FieldName);
			return this.getField_DecimalN(_Entity, fieldDescriptor);
		}

		/// <summary>
		/// Follows the same rules as getField_Decimal, but returns null instead of zero. Callers
		/// can then tell a missing or non-numeric value apart from a stored 0.
		/// </summary>
		public decimal? getField_DecimalN(MutableEntity _Entity, MutableEntityFieldDescriptor _FieldDescriptor)
		{
			if (_FieldDescriptor != null && _Entity != null)
			{
				object field = this.getField(_Entity, _FieldDescriptor);
				bool flag = _FieldDescriptor.ACTFieldType == FieldDataType.DecimalCurrency || _FieldDescriptor.ACTFieldType == FieldDataType.DecimalNonCurrency;
				if (flag && field != null && field.GetType() == typeof(decimal))
				{
					return new decimal?((decimal)field);
				}
				if (_FieldDescriptor.ACTFieldType == FieldDataType.Integer && field != null && field.GetType() == typeof(int))
				{
					return new decimal?((decimal)((int)field));
				}
			}
			return null;
		}

		public string getField_String(MutableEntity _Entity, string _FieldName)
		{
			MutableEntityFieldDescriptor fieldDescriptor = this.getFieldDescriptor(_Entity, _FieldName);
			return this.getField_String(_Entity, fieldDescriptor);
		}

		/// <summary>
		/// Null inputs, null values and DBNull all render as an empty string, which is what
		/// setField_IfFieldBlank relies on to detect a blank field.
		/// </summary>
		public string getField_String(MutableEntity _Entity, MutableEntityFieldDescriptor _FieldDescriptor)
		{
			if (_FieldDescriptor == null || _Entity == null)
			{
				return string.Empty;
			}
			object field = this.getField(_Entity, _FieldDescriptor);
			// Date fields are shortened with ToShortDateString, so the time of day is dropped and
			// the format follows the current culture.
			bool flag2 = _FieldDescriptor.ACTFieldType == FieldDataType.DateTime || _FieldDescriptor.ACTFieldType == FieldDataType.DateTimeAlternative;
			if (flag2 && field != null && field.GetType() == typeof(DateTime))
			{
				DateTime dateTime = (DateTime)field;
				return dateTime.ToShortDateString();
			}
			if (field == DBNull.Value || field == null)
			{
				return "";
			}
			return field.ToString();
		}

		/// <summary>
		/// Chooses which of the four supplied records to read from the descriptor's subclass. Any
		/// other non-null descriptor is treated as an opportunity field. _RecordId is Guid.Empty
		/// whenever an empty string is returned because nothing could be chosen. Otherwise it is
		/// the chosen record's ID.
		/// </summary>
		public string getField_String(Contact _Contact, Company _Company, Group _Group, Opportunity _Opportunity, MutableEntityFieldDescriptor _FieldDescriptor, out Guid _RecordId)
		{
			_RecordId = Guid.Empty;
			MutableEntity mutableEntity = null;
			if (_FieldDescriptor is ContactFieldDescriptor)
			{
				mutableEntity = _Contact;
			}
			else if (_FieldDescriptor is CompanyFieldDescriptor)
			{
				mutableEntity = _Company;
			}
			else if (_FieldDescriptor is GroupFieldDescriptor)
			{
				mutableEntity = _Group;
			}
			else if (_FieldDescriptor != null)
			{
				mutableEntity = _Opportunity;
			}
			// Reached with a null entity when the matching record argument was null, for example a
			// contact field passed with no contact.
			if (_FieldDescriptor == null || mutableEntity == null)
			{
				return string.Empty;
			}
			_RecordId = mutableEntity.ID;
			object field = _FieldDescriptor.GetValue(mutableEntity);
			bool flag2 = _FieldDescriptor.ACTFieldType == FieldDataType.DateTime || _FieldDescriptor.ACTFieldType == FieldDataType.DateTimeAlternative;
			if (flag2 && field != null && field.GetType() == typeof(DateTime))
			{
				DateTime dateTime = (DateTime)field;
				return dateTime.ToShortDateString();
			}
			if (field == DBNull.Value || field == null)
			{
				return "";
			}
			return field.ToString();
		}

		public void setField_IfFieldBlank(MutableEntity _Entity, string _FieldName, object _FieldValue)
		{
			MutableEntityFieldDescriptor fieldDescriptor = this.getFieldDescriptor(_Entity, _FieldName);
			this.setField_IfFieldBlank(_Entity, fieldDescriptor, _FieldValue);
		}

		/// <summary>
		/// Blankness is judged by the string rendering. A Yes/No field holding false renders
		/// "False" and a number holding 0 renders "0", so neither counts as blank and neither is
		/// overwritten.
		/// </summary>
		public void setField_IfFieldBlank(MutableEntity _Entity, MutableEntityFieldDescriptor _FieldDescriptor, object _FieldValue)
		{
			string field_String = this.getField_String(_Entity, _FieldDescriptor);
			if (string.IsNullOrEmpty(field_String))
			{
				this.setField(_Entity, _FieldDescriptor, _FieldValue);
			}
		}

		/// <summary>
		/// Every exception is swallowed, including an unsupported entity type or a value that fails
		/// conversion, so a failed write is silent to the caller.
		/// </summary>
		public void setField(MutableEntity _Entity, string _FieldName, object _FieldValue)
		{
			try
			{
				MutableEntityFieldDescriptor fieldDescriptor = this.getFieldDescriptor(_Entity, _FieldName);
				if (fieldDescriptor != null)
				{
					if (_FieldValue != null)
					{
						this.setField(_Entity, fieldDescriptor, _FieldValue);
					}
					else
					{
						this.setField(_Entity, fieldDescriptor, "");
					}
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Converts the value to suit the descriptor's data type before calling SetValue. Strings
		/// are trimmed of symbols and parsed. Values that already have the right CLR type are
		/// stored as they are.
		/// </summary>
		public void setField(MutableEntity _Entity, MutableEntityFieldDescriptor _FieldDescriptor, object _FieldValue)
		{
			if (_FieldDescriptor == null)
			{
				return;
			}
			// A null value, or one whose text is empty, is written as an empty string regardless
			// of the field's data type.
			if (_FieldValue == null || _FieldValue.ToString() == string.Empty)
			{
				_FieldDescriptor.SetValue(_Entity, "");
				return;
			}
			string _FieldValue1 = _FieldValue.ToString();
			FieldDataType aCTFieldType = _FieldDescriptor.ACTFieldType;
			if (aCTFieldType == FieldDataType.Boolean)
			{
				bool flag1;
				// Boolean.TryParse leaves flag1 false when it fails. "yes" and "no" in any case
				// are then accepted. Any other text, such as "maybe", stores false.
				if (!Boolean.TryParse(_FieldValue1, out flag1))
				{
					if (_FieldValue1.ToLower() == "no")
					{
						flag1 = false;
					}
					else if (_FieldValue1.ToLower() == "yes")
					{
						flag1 = true;
					}
				}
				_FieldDescriptor.SetValue(_Entity, flag1);
			}
			else if ((uint)(aCTFieldType - FieldDataType.String) <= 3)
			{
				// Text longer than the field's declared size is cut to fit. For example, with Size
				// 10, a 15-character value keeps its first 10 characters.
				StringSizeAttribute stringSizeAttribute = (StringSizeAttribute)_FieldDescriptor.Attributes[typeof(StringSizeAttribute)];
				if (stringSizeAttribute.Size < _FieldValue1.Length)
				{
					_FieldDescriptor.SetValue(_Entity, _FieldValue1.Substring(0, stringSizeAttribute.Size));
				}
				else
				{
					_FieldDescriptor.SetValue(_Entity, _FieldValue1);
				}
			}
			else if (aCTFieldType == FieldDataType.Integer)
			{
				if (typeof(int) == _FieldValue.GetType())
				{
					_FieldDescriptor.SetValue(_Entity, _FieldValue);
				}
				else
				{
					// A trailing percent sign is removed before conversion, so "45%" stores 45.
					// Non-numeric text makes Convert.ToInt32 throw.
					_FieldDescriptor.SetValue(_Entity, Convert.ToInt32(_FieldValue1.TrimEnd(new char[] { '%' })));
				}
			}
			else if (aCTFieldType == FieldDataType.DecimalCurrency || aCTFieldType == FieldDataType.DecimalNonCurrency)
			{
				if (typeof(decimal) == _FieldValue.GetType())
				{
					_FieldDescriptor.SetValue(_Entity, _FieldValue);
				}
				else
				{
					// Dollar signs and the current culture's group separator are removed, along
					// with a trailing percent sign. Under a culture using ",", "$1,234.50" becomes
					// 1234.50m.
					_FieldDescriptor.SetValue(_Entity, Convert.ToDecimal(_FieldValue1.Replace("$", "").Replace(System.Globalization.NumberFormatInfo.CurrentInfo.NumberGroupSeparator, "").TrimEnd(new char[] { '%' })));
				}
			}
			else if (aCTFieldType == FieldDataType.DateTime || aCTFieldType == FieldDataType.DateTimeLegacy || aCTFieldType == FieldDataType.DateTimeAlternative)
			{
				try
				{
					// DateTime.MinValue is treated as "no date". It goes through parent.parseDate
					// instead of being stored, and a MinValue parse result clears the field.
					if (typeof(DateTime) == _FieldValue.GetType() && (DateTime)_FieldValue != DateTime.MinValue)
					{
						_FieldDescriptor.SetValue(_Entity, _FieldValue);
					}
					else
					{
						DateTime parsedDate = this.parent.parseDate(_FieldValue1);
						if (parsedDate != DateTime.MinValue)
						{
							_FieldDescriptor.SetValue(_Entity, parsedDate);
						}
						else
						{
							_FieldDescriptor.SetValue(_Entity, "");
						}
					}
				}
				catch
				{
				}
			}
			else if (aCTFieldType == FieldDataType.PhoneNumber)
			{
				// Phone values are written through a separate phone descriptor, looked up by the
				// key "TableName.ColumnName" built from this field's descriptor.
				Act.Framework.Phones.PhoneNumberFieldDescriptor phoneNumberFieldDescriptor = this.actfwk.PhoneManager.GetPhoneNumberFieldDescriptor(string.Concat(_FieldDescriptor.TableName, ".", _FieldDescriptor.ColumnName));
				if (_FieldValue is PhoneNumber)
				{
					phoneNumberFieldDescriptor.SetValue(_Entity, _FieldValue);
				}
				else
				{
					// Raw phone text is formatted using the country name that the phone manager
					// derives from the record itself.
					string countryName = this.actfwk.PhoneManager.CountryNameFromEntity(_Entity);
					phoneNumberFieldDescriptor.SetValue(_Entity, this.parent.formatPhone(_FieldValue1, countryName, false));
				}
			}
			else
			{
				_FieldDescriptor.SetValue(_Entity, _FieldValue1);
			}
		}

		/// <summary>
		/// Reports whether the field's pick list binding restricts entries to the list's items.
		/// </summary>
		public bool isLimitList(MutableEntityFieldDescriptor FD)
		{
			IPickListControlSupport pickLists = this.actfwk.PickLists;
			PickListFieldBindingInfo pickListBindingInfo = pickLists.GetPickListBindingInfo(FD);
			return pickListBindingInfo.IsLimitToList;
		}

		private FieldDescriptor CreateFieldDescriptor(string fieldName, string fieldAlias, Act.Framework.RecordType recordType, FieldDataType fieldType)
		{
			FieldDescriptor fieldDescriptor = new FieldDescriptor(fieldName, fieldAlias, recordType, fieldType);
			return fieldDescriptor;
		}

		/// <summary>
		/// Unlike the other add methods, this one lets any save exception propagate to the caller.
		/// </summary>
		public void addField(string _FieldName, string _FieldAlias, FieldDataType _FieldType, Act.Framework.RecordType _RecordType)
		{
			FieldDescriptor fieldDescriptor = new FieldDescriptor(_FieldName, _FieldAlias, _RecordType, _FieldType);
			this.actfwk.Fields.Save(fieldDescriptor);
		}

		/// <summary>
		/// Creates a plain string field with the given length. It allows blanks, is neither primary
		/// nor tracked, and has no default, mask or drop-down.
		/// </summary>
		public void addField_Character(Act.Framework.RecordType _RecordType, string _FieldName, int _FieldLength)
		{
			this.addField_Character(_RecordType, _FieldName, FieldDataType.String, true, false, false, "", "", _FieldLength, null);
		}

		/// <summary>
		/// A drop-down is attached only when a pick list name is given and parent.PickLists returns
		/// a pick list for it. Otherwise the field is still created, without a drop-down.
		/// </summary>
		public void addField_Character(Act.Framework.RecordType _RecordType, string _FieldName, int _FieldLength, string _PickListName, string _PickListDescription, List<PickListItem> _PickListItems)
		{
			PickListAttribute pickListAttribute = null;
			bool flag;
			if ((_PickListName == null ? false : _PickListName != string.Empty))
			{
				PickList pickList = this.parent.PickLists.getPickList(_PickListName, true, _PickListDescription, _PickListItems, PickListType.UserDefined);
				flag = pickList != null;
				if (flag)
				{
					pickListAttribute = new PickListAttribute(pickList, false, false, true, false);
				}
			}
			this.addField_Character(_RecordType, _FieldName, FieldDataType.String, true, false, false, "", "", _FieldLength, pickListAttribute);
		}

		public void addField_Character(Act.Framework.RecordType _RecordType, string _FieldName, FieldDataType _FieldType, bool _AllowBlank, bool _IsPrimary, bool _GenerateHistory, string _DefaultValue, string _FieldMask, int _FieldLength, PickListAttribute _DropdownList)
		{
			// The alias is built by inserting the field name into a fixed pattern.
			string format = string.Format("$AL{0}_CtributeTRC_rm", _FieldName);
			FieldDescriptor fieldDescriptor = this.CreateFieldDescriptor(_FieldName, format, _RecordType, _FieldType);
			fieldDescriptor.AllowEmpty = _AllowBlank;
			fieldDescriptor.IsPrimary = _IsPrimary;
			fieldDescriptor.IsTracked = _GenerateHistory;
			FieldDataType fieldType = _FieldType;
			// Length, default value, mask and drop-down are attached only for String and the three
			// data types after it, using the same unsigned range check as setField.
			if ((uint)(fieldType - FieldDataType.String) <= 3)
			{
				fieldDescriptor.Attributes[FieldProperty.Length] = new LengthAttribute(_FieldLength);
				fieldDescriptor.Attributes[FieldProperty.DefaultValue] = new DefaultValueAttribute(_DefaultValue);
				fieldDescriptor.Attributes[FieldProperty.Mask] = new MaskAttribute(_FieldMask);
				if (_DropdownList != null)
				{
					fieldDescriptor.Attributes[FieldProperty.DropdownList] = _DropdownList;
				}
			}
			// A failed save is shown in a message box only in an interactive session. Otherwise
			// the exception is discarded and the method returns normally.
			try
			{
				this.actfwk.Fields.Save(fieldDescriptor);
			}
			catch (Exception exception)
			{
				Exception num = exception;
				bool userInteractive = Environment.UserInteractive;
				if (userInteractive)
				{
					MessageBox.Show(num.Message, string.Concat(num.GetType().ToString(), " when adding field: ", _FieldName));
				}
			}
		}

		/// <summary>
		/// Currency fields get 16 digits before the decimal point and 2 after, with a default of
		/// zero.
		/// </summary>
		public void addField_Currency(Act.Framework.RecordType _RecordType, string _FieldName)
		{
			this.addField_Decimal(_RecordType, _FieldName, FieldDataType.DecimalCurrency, true, false, false, decimal.Zero, 16, 2, null);
		}

		public void addField_Date(Act.Framework.RecordType _RecordType, string fieldname)
		{
			this.addField_Date(_RecordType, fieldname, FieldDataType.DateTime, true, false, false);
		}

		public void addField_Date(Act.Framework.RecordType _RecordType, string _FieldName, FieldDataType _FieldType, bool _AllowBlank, bool _IsPrimary, bool _GenerateHistory)
		{
			// The alias is built by inserting the field name into a fixed pattern.
			string str = string.Format("THIS_{0}_FIELD_IS_SPOILED_DONT_USE_IT", _FieldName);
			FieldDescriptor fieldDescriptor = this.CreateFieldDescriptor(_FieldName, str, _RecordType, _FieldType);
			fieldDescriptor.AllowEmpty = _AllowBlank;
			fieldDescriptor.IsPrimary = _IsPrimary;
			fieldDescriptor.IsTracked = _GenerateHistory;
			try
			{
				this.actfwk.Fields.Save(fieldDescriptor);
			}
			catch (Exception exception)
			{
				Exception num = exception;
				bool userInteractive = Environment.UserInteractive;
				if (userInteractive)
				{
					MessageBox.Show(num.Message, num.GetType().ToString() + " when adding field: " + _FieldName);
				}
			}
		}

		/// <summary>
		/// Non-currency decimals get 16 digits before the decimal point and 9 after, with a default
		/// of zero.
		/// </summary>
		public void addField_Decimal(Act.Framework.RecordType _RecordType, string _FieldName)
		{
			this.addField_Decimal(_RecordType, _FieldName, FieldDataType.DecimalNonCurrency, true, false, false, decimal.Zero, 16, 9, null);
		}

		public void addField_Decimal(Act.Framework.RecordType _RecordType, string _FieldName, FieldDataType _FieldType, bool _AllowEmpty, bool _IsPrimary, bool _GenerateHistory, decimal _DefaultValue, int _LeftPrecision, int _RightPrecision, PickListAttribute _DropdownAttribute)
		{
			// The alias is built by inserting the field name into a fixed pattern.
			string str = string.Format("MY_INCEPTION_{0}_TO_TAKE_THIS_DECIMAL_FIELD_DOWN_WACK_IT_OFF", _FieldName);
			FieldDescriptor fieldDescriptor = this.CreateFieldDescriptor(_FieldName, str, _RecordType, _FieldType);
			fieldDescriptor.AllowEmpty = _AllowEmpty;
			fieldDescriptor.IsPrimary = _IsPrimary;
			fieldDescriptor.IsTracked = _GenerateHistory;
			// Precision, default value and drop-down are set only for decimal and currency fields.
			if (_FieldType == FieldDataType.DecimalNonCurrency || _FieldType == FieldDataType.DecimalCurrency)
			{
				fieldDescriptor.Attributes[FieldProperty.DecimalPrecision] = new DecimalPrecisionAttribute(_LeftPrecision, _RightPrecision);
				fieldDescriptor.Attributes[FieldProperty.DefaultValue] = new DefaultValueAttribute(_DefaultValue);
				if (_DropdownAttribute != null)
				{
					fieldDescriptor.Attributes[FieldProperty.DropdownList] = _DropdownAttribute;
				}
			}
			try
			{
				this.actfwk.Fields.Save(fieldDescriptor);
			}
			catch (Exception exception)
			{
				Exception num = exception;
				bool userInteractive = Environment.UserInteractive;
				if (userInteractive)
				{
					MessageBox.Show(num.Message, num.GetType().ToString() + " when adding field: " + _FieldName);
				}
			}
		}

		public void addField_YesNo(Act.Framework.RecordType _RecordType, string _FieldName)
		{
			// The short form creates an optional, untracked, non-primary Yes/No field that
			// defaults to false.
			this.addField_YesNo(_RecordType, _FieldName, true, false, false, false);
		}

		public void addField_YesNo(Act.Framework.RecordType _RecordType, string _FieldName, bool _AllowEmpty, bool _IsPrimary, bool _GenerateHistory, bool _DefaultValue)
		{
			// The alias is built by inserting the field name into a fixed pattern.
			string str = string.Format("W2SGT_LSTN2ELLR_{0}_GANNA-KTCH_'EM_ALL-IS_NML", _FieldName);
			FieldDescriptor fieldDescriptor = this.CreateFieldDescriptor(_FieldName, str, _RecordType, FieldDataType.Boolean);
			fieldDescriptor.AllowEmpty = _AllowEmpty;
			fieldDescriptor.IsPrimary = _IsPrimary;
			fieldDescriptor.IsTracked = _GenerateHistory;
			fieldDescriptor.Attributes[FieldProperty.DefaultValue] = new DefaultValueAttribute(_DefaultValue);
			try
			{
				this.actfwk.Fields.Save(fieldDescriptor);
			}
			catch (Exception exception)
			{
				Exception num = exception;
				bool userInteractive = Environment.UserInteractive;
				if (userInteractive)
				{
					MessageBox.Show(num.Message, num.GetType().ToString() + " when adding field: " + _FieldName);
				}
			}
		}

		/// <summary>
		/// A null custom entity descriptor returns null. A name that is missing from an existing
		/// custom entity throws instead, through the collection overload.
		/// </summary>
		public FieldDescriptor getFieldDescriptor(CustomEntityDescriptor _CustomEntityDescriptor, string _FieldName)
		{
			FieldDescriptor fieldDescriptor;
			if (_CustomEntityDescriptor != null)
			{
				fieldDescriptor = this.getFieldDescriptor(this.actfwk.Fields.GetFields(_CustomEntityDescriptor), _FieldName);
			}
			else
			{
				fieldDescriptor = null;
			}
			return fieldDescriptor;
		}

		/// <summary>
		/// The comparison lowercases both names, so "Status" matches "status". The first match
		/// wins. A null list or a name with no match throws.
		/// </summary>
		public FieldDescriptor getFieldDescriptor(FieldDescriptorCollection _FieldList, string _FieldName)
		{
			if (_FieldList != null)
			{
				foreach (FieldDescriptor fieldDescriptor in _FieldList)
				{
					if (fieldDescriptor.Name.ToLower() == _FieldName.ToLower())
					{
						return fieldDescriptor;
					}
				}
			}
			throw new Exception(string.Format("<c> is < C>", _FieldName));
		}

		/// <summary>
		/// Looks up the phone descriptor with the same "TableName.ColumnName" key that setField
		/// builds for phone fields.
		/// </summary>
		public Act.Framework.Phones.PhoneNumberFieldDescriptor getPhoneNumberFieldDescriptor(MutableEntityFieldDescriptor _FD)
		{
			Act.Framework.Phones.PhoneNumberFieldDescriptor phoneNumberFieldDescriptor = this.parent.actfwk.PhoneManager.GetPhoneNumberFieldDescriptor(string.Format("{0}.{1}", _FD.TableName, _FD.ColumnName));
			return phoneNumberFieldDescriptor;
		}

		/// <summary>
		/// Collects every field of the record type whose VirtualTypeID equals the template's ID,
		/// skipping fields with no column name.
		/// </summary>
		public FieldDescriptor[] getAddressFields(Act.Framework.RecordType _RecordType, AddressTemplate _AddressTmp)
		{
			List<FieldDescriptor> fieldDescriptors = new List<FieldDescriptor>();
			try
			{
				FieldDescriptorCollection fields = this.parent.actfwk.Fields.GetFields(_RecordType);
				foreach (FieldDescriptor current in fields)
				{
					// An exception on a single field only skips that field, so one bad descriptor
					// does not stop the scan.
					try
					{
						if (current.ColumnName != null && current.VirtualTypeID == _AddressTmp.ID)
						{
							fieldDescriptors.Add(current);
						}
					}
					catch
					{
					}
				}
			}
			catch (Exception exception1)
			{
				// If reading the field list fails, the error is shown when interactive. The fields
				// gathered so far, possibly none, are still returned.
				Exception exception = exception1;
				bool userInteractive = Environment.UserInteractive;
				if (userInteractive)
				{
					MessageBox.Show(string.Format("There was an error retrieving the Address Line 1 fields from the internal field definition list while create a new {0} receord. The error message is: {1}\r\n\r\n{2}", _RecordType.ToString(), exception.Message, exception.StackTrace), "Getting Address 1 Fields", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				}
			}
			return fieldDescriptors.ToArray();
		}
	}
}
