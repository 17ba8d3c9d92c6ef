/*
 * Wraps the Act framework's company manager with field-descriptor lookups by name, typed readers
 * and a converting writer for company field values, company searches, next-ID generation, sort
 * criteria and accessor lookups. Most members come in pairs: the overload taking a field name
 * resolves it through getFieldDescriptor, which throws when nothing matches, and then hands off to
 * the overload taking a descriptor. The descriptor overloads accept a null descriptor or company
 * and return a default instead. Readers shape the raw value from GetValue by the field's
 * ACTFieldType, and setField turns values back into the type the field expects. Most calls go
 * through the shared _actfwk instance, and a few go through a2.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Reflection;
using System.Text;
using System.Runtime.CompilerServices;
using Act.Framework;
using Act.Framework.Companies;
using Act.Framework.ComponentModel;
using Act.Framework.Contacts;
using Act.Framework.PickLists;
using Act.Framework.Phones;
using Act.Framework.Lookups;
using Act.Framework.MutableEntities;
using Act.Framework.Database;
using Act.Shared.Collections;
using System.Windows.Forms;
using Act.UI;
using Microsoft.Win32.TaskScheduler;
using DevComponents.DotNetBar.Controls;
using System.Drawing;




namespace IxviVex
{
	public class ActClass_Companies
	{

		public static string MenuURN = StringTable.StringTable.WBPbIhuf66(18822);
		ActClass2 a2;
		/// <summary>
		/// Framework session through which the company, lookup, pick-list and phone managers are
		/// reached by most methods here.
		/// </summary>
		ActFramework _actfwk;
		ActApplication _actapp;


		/// <summary>
		/// Resolves a field name in a fixed order. If the name contains the string-table marker,
		/// one direct lookup is made and its result is returned even when null. Otherwise a
		/// table-name lookup is tried first, then a case-insensitive scan of display names. Every
		/// other failure, including a null or one-character name, ends in the thrown exception.
		/// Null therefore comes back only from the marker branch.
		/// </summary>
		public CompanyFieldDescriptor getFieldDescriptor(string _FieldName)
		{

			CompanyFieldDescriptor R = null;
			try
			{
				if (_FieldName.IndexOf(StringTable.StringTable.WBPbIhuf66(18352)) > -1)
				{
					// The case of the second character picks the lookup kind: upper case means a
					// SQL column name, and anything else means a display name.
					if (char.IsUpper(_FieldName[1]))
					{
						R = _actfwk.Companies.GetCompanyFieldDescriptor(_FieldName, FieldNameType.SqlColumnName);
					}
					else
					{
						R = _actfwk.Companies.GetCompanyFieldDescriptor(_FieldName, FieldNameType.DisplayName);
					}
					return R;
				}
				else
				{
					// Exceptions and null results from the table-name lookup are ignored, so the
					// display-name scan still runs.
					try
					{
						CompanyFieldDescriptor fd = _actfwk.Companies.GetCompanyFieldDescriptor(_FieldName, FieldNameType.TableName);
						if (fd != null)
						{
							R = fd;
							return R;
						}
					}
					catch { }

					CompanyFieldDescriptor[] array = ((CompanyManager)_actfwk.Companies).GetCompanyFieldDescriptors();

					foreach (CompanyFieldDescriptor item in array)
					{
						// The comparison lowers both sides, so "name" matches a field displayed as
						// "Name". The first descriptor in array order wins.
						if (_FieldName.ToLower() == item.DisplayName.ToLower())
						{
							R = item;
							return R;
						}
					}
				}
			}
			catch
			{
			}

			// if all previous tries FAILED then
			throw new System.Exception(string.Format(StringTable.StringTable.WBPbIhuf66(18358), _FieldName));
		}

		/// <summary>
		/// Returns the first descriptor, in the order GetCompanyFieldDescriptors returns them,
		/// whose column name starts with the given text, ignoring case. For example, "cust" would
		/// match a column "CUST_ID". Which field wins for an ambiguous prefix depends on that
		/// order. The method throws when nothing matches.
		/// </summary>
		public CompanyFieldDescriptor getFieldDescriptor_ColumnName_StartsWith(string _FieldName)
		{

			CompanyFieldDescriptor R = null;
			try
			{
				CompanyFieldDescriptor[] array = ((CompanyManager)_actfwk.Companies).GetCompanyFieldDescriptors();

				for (int i = 0; i < array.Length; i++)
				{
					if (((DBFieldDescriptor)array[i]).ColumnName.ToLower().StartsWith(_FieldName.ToLower()))
					{
						R = array[i];
						return R;
					}
				}
			}
			catch
			{
			}

			// if all previous tries FAILED then
			throw new System.Exception(string.Format(StringTable.StringTable.WBPbIhuf66(18408), _FieldName));
		}



		/// <summary>
		/// Uses the same marker branch as getFieldDescriptor, but in the other branch it scans
		/// display names before trying the table-name lookup. A name that is the display name of
		/// one field and resolves as a table name of another can therefore give different
		/// descriptors from the two methods.
		/// </summary>
		public CompanyFieldDescriptor getFieldDescriptor_ByDisplayName(string _FieldName)
		{

			CompanyFieldDescriptor R = null;
			try
			{
				if (_FieldName.IndexOf(StringTable.StringTable.WBPbIhuf66(18458)) > -1)
				{
					if (char.IsUpper(_FieldName[1]))
					{
						R = _actfwk.Companies.GetCompanyFieldDescriptor(_FieldName, FieldNameType.SqlColumnName);
					}
					else
					{
						R = _actfwk.Companies.GetCompanyFieldDescriptor(_FieldName, FieldNameType.DisplayName);
					}
					return R;
				}
				else
				{
					CompanyFieldDescriptor[] array = ((CompanyManager)_actfwk.Companies).GetCompanyFieldDescriptors();

					foreach (CompanyFieldDescriptor item in array)
					{
						if (_FieldName.ToLower() == item.DisplayName.ToLower())
						{
							R = item;
							return R;
						}
					}
					try
					{
						CompanyFieldDescriptor fd = ((CompanyManager)_actfwk.Companies).GetCompanyFieldDescriptor(_FieldName, FieldNameType.TableName);
						if (fd != null)
						{
							R = fd;
							return R;
						}
					}
					catch { }
				}
			}
			catch
			{
			}

			// if all previous tries FAILED then
			throw new System.Exception(string.Format(StringTable.StringTable.WBPbIhuf66(18464), _FieldName));
		}

		/// <summary>
		/// Returns the raw stored value, which may be DBNull. The empty-string path is reached only
		/// when the marker branch of getFieldDescriptor yields null, because every other failure
		/// throws first.
		/// </summary>
		public object getField(Company _Company, string _FieldName)
		{
			bool b_ok = false;
			CompanyFieldDescriptor R = null;
			object Temp = null;

			R = getFieldDescriptor(_FieldName);
			b_ok = R != null;

			if (b_ok)
			{
				Temp = R.GetValue(_Company);
			}
			else
			{
				Temp = string.Empty;
			}
			return Temp;
		}


		/// <summary>
		/// A null descriptor returns null. Exceptions from GetValue are not caught and reach the
		/// caller.
		/// </summary>
		public object getField(Company _Company, CompanyFieldDescriptor _CompanyFieldDescriptor)
		{
			bool b_ok = false;
			object Temp = null;
			try
			{
				b_ok = _CompanyFieldDescriptor != null;
			}
			catch
			{
			}
			finally
			{
				if (b_ok)
				{
					Temp = _CompanyFieldDescriptor.GetValue(_Company);
				}
				else
				{
					Temp = null;
				}
			}
			return Temp;
		}

		public bool getField_Bool(Company _Company, string _FieldName)
		{
			CompanyFieldDescriptor R = this.getFieldDescriptor(_FieldName);
			bool Temp = this.getField_Bool(_Company, R);
			return Temp;
		}



		/// <summary>
		/// Values of Boolean fields are cast directly, and string values are read with
		/// bool.TryParse, so "true" and "FALSE" both parse. Every other case gives false: a null
		/// company, null or DBNull values, unparsable text, and other types. A stored false and a
		/// missing value look the same.
		/// </summary>
		public bool getField_Bool(Company _Company, CompanyFieldDescriptor _FieldDescriptor)
		{
			bool R = false;

			object val = default(object);
			bool bool_Conv;

			if (_FieldDescriptor != null)
			{
				if (_Company != null)
				{
					val = _FieldDescriptor.GetValue(_Company);

					if (val != null && val != System.DBNull.Value)
					{
						if (_FieldDescriptor.ACTFieldType == FieldDataType.Boolean)
						{
							R = (bool)val;
							return R;
						}

						if (val.GetType() == typeof(string))
						{
							if (bool.TryParse(val.ToString(), out bool_Conv))
							{
								R = bool_Conv;
								return R;
							}
						}
					}
				}
			}

			R = false;
			return R;
		}


		public string getField_String(Company _Company, string _FieldName, bool _ReturnListDescription)
		{
			// The value is formatted first with no format string, and the pick-list step below may
			// then swap it for the item's description.
			CompanyFieldDescriptor R = this.getFieldDescriptor(_FieldName);
			string Temp = this.getField_String(_Company, R, null);


			try
			{
				// If the description is asked for, the field has a pick list and the stored value
				// matches an item with a description, the description is returned instead of the
				// stored value. Pick-list errors are ignored and the plain value is kept.
				PickList pickList = _actfwk.PickLists.GetPickList((DBFieldDescriptor)R);
				if (_ReturnListDescription && pickList != null)
				{
					PickListItem item = pickList.Items.FindByStringValue(Temp, true);
					if (item != null && !string.IsNullOrWhiteSpace(item.Description))
					{
						return item.Description;
					}
				}
			}
			catch
			{
			}

			return Temp;


		}

		public string getField_String(Company _Company, string _FieldName, string _StringFormat = null)
		{

			CompanyFieldDescriptor R = this.getFieldDescriptor(_FieldName);
			string Temp = this.getField_String(_Company, R, _StringFormat);

			return Temp;

		}

		/// <summary>
		/// Real newline sequences become spaces. Only when none are present is the literal
		/// four-character text backslash-r-backslash-n replaced with "&lt;br&gt;". For example, the
		/// stored text a\r\nb typed as characters gives "a&lt;br&gt;b". An empty value comes back
		/// unchanged.
		/// </summary>
		public string getField_StringHTML(Company _Company, CompanyFieldDescriptor _FieldDescriptor, string _StringFormat = null)
		{
			// stored with formatted HTML text

			string Temp = getField_String(_Company, _FieldDescriptor, _StringFormat);

			string R = null;

			if (!string.IsNullOrEmpty(Temp))
			{
				if (Temp.Contains(System.Environment.NewLine))
				{
					Temp = Temp.Replace(System.Environment.NewLine, " ");
				}
				else if (Temp.Contains(@"\r\n"))
				{
					Temp = Temp.Replace(@"\r\n", "<br>");
				}
			}

			R = Temp;
			return R;
		}

		public string getField_String(Company _Company, CompanyFieldDescriptor _FieldDescriptor, string _StringFormat = null)
		{
			object val = default(object); string R = default(string);

			if (_FieldDescriptor != null && _Company != null)
			{
				val = _FieldDescriptor.GetValue(_Company);

				if ((_FieldDescriptor.ACTFieldType == FieldDataType.Date || _FieldDescriptor.ACTFieldType == FieldDataType.AnnualEvent)
					&& val != null && val.GetType() == typeof(DateTime))
				{
					DateTime dt = (DateTime)val;
					// The date pattern comes from the string table, so this output differs from
					// getField_StringN, which uses the culture's short date.
					R = dt.ToString(StringTable.StringTable.WBPbIhuf66(18550));
				}
				else if (_FieldDescriptor.ACTFieldType == FieldDataType.Time && val is DateTime)
				{
					DateTime dt = (DateTime)val;
					R = dt.ToShortTimeString();
				}
				else if (((DBFieldDescriptor)_FieldDescriptor).ACTFieldType == FieldDataType.DateTime && val is DateTime)
				{
					DateTime dt = (DateTime)val;
					// The parameterless ToString uses the current culture's date and time pattern.
					R = dt.ToString();
				}
				else if (_FieldDescriptor.ACTFieldType == FieldDataType.Currency && val is decimal)
				{
					decimal decimal_ = (decimal)val;
					// For example, 1234.5m gives "1,234.50" and 0m gives "0.00". The group and
					// decimal separators follow the current culture.
					R = decimal_.ToString("#,0.00");
				}
				else if (((DBFieldDescriptor)_FieldDescriptor).ACTFieldType == FieldDataType.PhoneNumber
						&& _StringFormat == "@fixservices" && val is string)
				{
					StringBuilder sb = new StringBuilder();

					// Only digits are kept, so "(555) 123-4567" becomes "5551234567". A value with
					// no digits gives the empty string.
					char[] array = ((string)val).ToCharArray();
					int i = 0;
					while (i < array.Length)
					{
						char c = array[i];
						bool b_C = char.IsDigit(c);
						if (b_C)
						{
							sb.Append(c);
						}
						i++;
					}
					R = sb.ToString();
				}
				else
				{
					// This is the only branch that tests for DBNull. Non-empty text is passed
					// through ActClass2.remove_RichTextFormating before it is returned.
					string str_Comment = (val != System.DBNull.Value && val != null) ? val.ToString() : "";
					if (!string.IsNullOrEmpty(str_Comment))
					{
						R = ActClass2.remove_RichTextFormating(str_Comment);
					}
					else
					{
						R = string.Empty;
					}
				}
			}
			else
			{
				R = string.Empty;
			}

			return R;
		}


		public string getField_StringN(Company _Company, string _FieldName)
		{
			CompanyFieldDescriptor R = this.getFieldDescriptor(_FieldName);
			string Temp = this.getField_StringN(_Company, R);
			return Temp;
		}
		/// <summary>
		/// Works like the descriptor overload of getField_String, with these differences. It
		/// returns null instead of the empty string for a missing descriptor, company or blank
		/// value. Dates use the culture's short date. There is no phone digit-stripping branch. The
		/// currency pattern "#,##0.00" prints the same as "#,0.00", so 1234.5m gives "1,234.50".
		/// </summary>
		public string getField_StringN(Company _Company, CompanyFieldDescriptor _FieldDescriptor)
		{
			string R = null;

			if (_FieldDescriptor != null && _Company != null)
			{
				object val = _FieldDescriptor.GetValue(_Company);

				if ((((DBFieldDescriptor)_FieldDescriptor).ACTFieldType == FieldDataType.Date || _FieldDescriptor.ACTFieldType == FieldDataType.AnnualEvent)
					&& val != null && val.GetType() == typeof(DateTime))
				{
					DateTime dt = (DateTime)val;
					R = dt.ToShortDateString();
				}
				else if (_FieldDescriptor.ACTFieldType == FieldDataType.Time && val is DateTime)
				{
					DateTime dt = (DateTime)val;
					R = dt.ToShortTimeString();
				}
				else if (((DBFieldDescriptor)_FieldDescriptor).ACTFieldType == FieldDataType.DateTime && val is DateTime)
				{
					DateTime dt = (DateTime)val;
					R = dt.ToString();
				}
				else if (((DBFieldDescriptor)_FieldDescriptor).ACTFieldType == FieldDataType.Currency && val is decimal)
				{
					decimal decimal_ = (decimal)val;
					R = decimal_.ToString("#,##0.00");
				}
				else
				{
					string Str = null;
					if (val == DBNull.Value || val == null)
					{
						Str = "";
					}
					else
					{
						Str = val.ToString();
					}

					bool b_Ok = !string.IsNullOrEmpty(Str);
					if (b_Ok)
					{
						R = ActClass2.remove_RichTextFormating(Str);
					}
					else
					{
						R = null;
					}
				}
			}
			else
			{
				R = null;
			}

			return R;
		}


		public DateTime getField_DateTime(Company _Company, string _FieldName)
		{
			CompanyFieldDescriptor R = this.getFieldDescriptor(_FieldName);
			DateTime Temp = this.getField_DateTime(_Company, R);
			return Temp;
		}

		/// <summary>
		/// Unlike getField_DateTime, nothing is parsed here. A boxed DateTime unboxes to DateTime?,
		/// while a string or other type raises InvalidCastException. A null descriptor from the
		/// marker branch fails on GetValue.
		/// </summary>
		public DateTime? getField_DateTimeN(Company _Company, string _FieldName)
		{
			CompanyFieldDescriptor R = this.getFieldDescriptor(_FieldName);

			object val = R.GetValue(_Company);

			// Null and DBNull map to null here.
			DateTime? I = (val == null || val == System.DBNull.Value) ? (DateTime?)null : ((Nullable<DateTime>)val);

			return I;
		}

		/// <summary>
		/// A boxed DateTime is returned as is, and text is parsed with DateTime.TryParse in the
		/// current culture. Everything else gives DateTime.MinValue: a null descriptor or company,
		/// null or DBNull values, and unparsable text. Callers should treat MinValue as "no date".
		/// </summary>
		public DateTime getField_DateTime(Company _Company, CompanyFieldDescriptor _FieldDescriptor)
		{
			DateTime R = default(DateTime);

			object val = default(object);
			DateTime dt;
			dt = default(DateTime);
			bool bool_Conv;

			if (_FieldDescriptor != null)
			{
				if (_Company != null)
				{
					val = _FieldDescriptor.GetValue(_Company);
					if (val != null && val != System.DBNull.Value)
					{
						if (val.GetType() == typeof(System.DateTime))
						{
							R = (DateTime)val;
							return R;
						}
						else
						{
							bool_Conv = val.GetType() == typeof(String);

							if (bool_Conv)
							{
								if (DateTime.TryParse(val.ToString(), out dt))
								{
									R = dt;
									return R;
								}
							}
						}
					}
				}
			}

			R = DateTime.MinValue;

			return R;
		}


		public decimal getField_Decimal(Company _Company, string _FieldName)
		{
			CompanyFieldDescriptor pro = this.getFieldDescriptor(_FieldName);
			decimal Temp = this.getField_Decimal(_Company, pro);

			return Temp;

		}


		/// <summary>
		/// Only a boxed decimal read from a Currency or Decimal field is returned. Every other case
		/// gives 0: values of other field types, integers, text, DBNull, or a null descriptor or
		/// company. A stored zero and a missing value look the same.
		/// </summary>
		public decimal getField_Decimal(Company _Company, CompanyFieldDescriptor _FieldDescriptor)
		{

			object str_Value = default(object);
			decimal R = default(decimal);

			if (_FieldDescriptor != null)
			{
				if (_Company != null)
				{
					str_Value = _FieldDescriptor.GetValue(_Company);

					if ((((DBFieldDescriptor)_FieldDescriptor).ACTFieldType == FieldDataType.Currency || ((DBFieldDescriptor)_FieldDescriptor).ACTFieldType == FieldDataType.Decimal)
												&& str_Value != null && str_Value.GetType() == typeof(decimal))
					{
						R = (decimal)str_Value;
					}
					else
					{
						R = 0;
					}
				}
				else //_Company == null
				{
					R = 0;
				}
			}
			else
			{
				R = 0;
			}

			return R;
		}



		/// <summary>
		/// Reads the value through the phone manager on a2.actfwk rather than _actfwk. The
		/// descriptor is looked up by the bracketed name built from table and column, for example
		/// "[T].[C]". Every failure is swallowed and gives null, including a failed lookup and a
		/// value that is not a PhoneNumber.
		/// </summary>
		public PhoneNumber getField_Phone(Company _Company, CompanyFieldDescriptor _FieldDescriptor)
		{
			PhoneNumber R = null;

			if (_FieldDescriptor != null && _Company != null)
			{
				try
				{
					PhoneNumberFieldDescriptor pfRec = a2.actfwk.PhoneManager.GetPhoneNumberFieldDescriptor("[" + ((DBFieldDescriptor)_FieldDescriptor).TableName + "].[" + ((DBFieldDescriptor)_FieldDescriptor).ColumnName + "]");
					if (pfRec != null)
					{
						R = (PhoneNumber)pfRec.GetValue(_Company);
					}
				}
				catch { }
			}

			return R;
		}

		public PhoneNumber getField_Phone(Company _Company, string _FieldName)
		{
			Act.Framework.Companies.CompanyFieldDescriptor pro = this.getFieldDescriptor(_FieldName);
			PhoneNumber R = this.getField_Phone(_Company, pro);
			return R;
		}

		public decimal? getField_DecimalN(Company _Company, string _FieldName)
		{
			Act.Framework.Companies.CompanyFieldDescriptor pro = this.getFieldDescriptor(_FieldName);
			decimal? Temp = this.getField_DecimalN(_Company, pro);
			return Temp;
		}


		/// <summary>
		/// Follows the same rules as getField_Decimal, but uses null instead of 0 where no decimal
		/// can be produced.
		/// </summary>
		public decimal? getField_DecimalN(Company _Company, CompanyFieldDescriptor _FieldDescriptor)
		{

			if (_FieldDescriptor != null && _Company != null)
			{
				object val = _FieldDescriptor.GetValue(_Company);

				if ((((DBFieldDescriptor)_FieldDescriptor).ACTFieldType == FieldDataType.Currency || ((DBFieldDescriptor)_FieldDescriptor).ACTFieldType == FieldDataType.Decimal)
							&& val != null && val.GetType() == typeof(decimal))
				{
					return (decimal?)val;
				}
			}

			return (decimal?)null;
		}

		public int? getField_IntN(Company _Company, string _FieldName)
		{
			Act.Framework.Companies.CompanyFieldDescriptor pro = this.getFieldDescriptor(_FieldName);
			int? Temp = this.getField_IntN(_Company, pro);
			return Temp;
		}

		/// <summary>
		/// A decimal from a Currency or Decimal field is rounded by Convert.ToInt32 with banker's
		/// rounding, so 2.5 gives 2 and 3.5 gives 4. A value outside the int range throws
		/// OverflowException. A boxed int is returned from any field type, and anything else gives
		/// null.
		/// </summary>
		public int? getField_IntN(Company _Company, CompanyFieldDescriptor _FieldDescriptor)
		{

			if (_FieldDescriptor != null && _Company != null)
			{
				object val = _FieldDescriptor.GetValue(_Company);

				if ((((DBFieldDescriptor)_FieldDescriptor).ACTFieldType == FieldDataType.Currency || ((DBFieldDescriptor)_FieldDescriptor).ACTFieldType == FieldDataType.Decimal)
							&& val != null && val.GetType() == typeof(decimal))
				{
					return (int?)System.Convert.ToInt32((decimal)val);
				}
				else if (val != null && val.GetType() == typeof(int))
				{
					return (int?)(int)val;
				}
			}

			return (int?)null;
		}

		public int getField_Int(Company _Company, string _FieldName)
		{
			CompanyFieldDescriptor pro = this.getFieldDescriptor(_FieldName);
			int Temp = this.getField_Int(_Company, pro);
			return Temp;
		}


		/// <summary>
		/// Follows the rules of getField_IntN, including the rounding of decimals and the overflow
		/// exception, but returns 0 where that method returns null.
		/// </summary>
		public int getField_Int(Company _Company, CompanyFieldDescriptor _FieldDescriptor)
		{

			object val = default(object);
			int R = default(int);


			if (_FieldDescriptor != null && _Company != null)
			{
				val = _FieldDescriptor.GetValue(_Company);

				if ((((DBFieldDescriptor)_FieldDescriptor).ACTFieldType == FieldDataType.Currency || ((DBFieldDescriptor)_FieldDescriptor).ACTFieldType == FieldDataType.Decimal)
					&& val != null && val.GetType() == typeof(decimal))
				{
					R = System.Convert.ToInt32(val);
					return R;
				}

				if (val != null && val.GetType() == typeof(int))
				{
					R = (int)val;
					return R;
				}
			}

			R = 0;

			return R;
		}



		/// <summary>
		/// A PhoneNumber object written to a phone field goes straight to the phone descriptor, so
		/// the object is stored without text conversion. Every other value, including a string for
		/// a phone field, goes through the converting overload. Lookup and conversion errors reach
		/// the caller.
		/// </summary>
		public void setField(Company _Company, string _FieldName, object _FieldValue)
		{
			try
			{
				CompanyFieldDescriptor cfd = getFieldDescriptor(_FieldName);
				// Only the marker branch of getFieldDescriptor can produce null here, and in that
				// case nothing is written.
				if (cfd == null)
				{
					return;
				}

				if (((DBFieldDescriptor)cfd).ACTFieldType != FieldDataType.PhoneNumber || !(_FieldValue is PhoneNumber))
				{
					setField(_Company, cfd, _FieldValue);
				}
				else
				{
					// This bracketed name form matches getField_Phone. The converting overload
					// builds its phone name with a string-table separator instead.
					PhoneNumberFieldDescriptor pfRec = _actfwk.PhoneManager.GetPhoneNumberFieldDescriptor("[" + ((DBFieldDescriptor)cfd).TableName + "].[" + ((DBFieldDescriptor)cfd).ColumnName + "]");
					pfRec.SetValue(_Company, _FieldValue);
				}
			}
			catch (Exception ec1)
			{
				throw ec1;
			}
		}



		/// <summary>
		/// Writes only when GetValue returns null. A DBNull or empty-string value counts as filled
		/// and is left alone. A null new value is sent as "", which the converting overload turns
		/// into a clear. All exceptions are swallowed, including a field name that cannot be
		/// resolved.
		/// </summary>
		public void setField_IfBlank(Company _Company, string _FieldName, object _FieldValue)
		{
			try
			{
				CompanyFieldDescriptor fd = this.getFieldDescriptor(_FieldName);
				if (fd != null)
				{
					object oldVal = fd.GetValue(_Company);

					if ((oldVal == null))
					{
						if ((_FieldValue != null))
						{
							this.setField(_Company, fd, _FieldValue);
						}
						else
						{// Clear or set to blanks
							this.setField(_Company, fd, "");
						}
					}
				}


			}
			catch (Exception ec1)
			{
				string str = ec1.Message;
			}
		}

		/// <summary>
		/// Converts the value to the type the field expects. A null descriptor does nothing. A null
		/// value, or one whose ToString is empty, clears the field with SetValue(null). A value
		/// made only of spaces passes that check and is trimmed to "" before the switch, so a
		/// Boolean field then throws while a text field stores "". Conversion errors propagate,
		/// except in the date branch.
		/// </summary>
		public void setField(Company _Company, CompanyFieldDescriptor _FieldDescriptor, object _FieldValue)
		{
			if (_FieldDescriptor == null)
			{
				return;
			}

			// if _FieldValue is empty-string then clear the field
			if (_FieldValue == null || _FieldValue.ToString() == string.Empty)
			{
				_FieldDescriptor.SetValue(_Company, null);
				return;
			}


			string str_FieldValue = _FieldValue.ToString().Trim();

			switch (((DBFieldDescriptor)_FieldDescriptor).ACTFieldType)
			{
				case FieldDataType.Boolean:
					// bool.Parse accepts only true or false in any letter case. Text such as "1"
					// or "yes" throws FormatException.
					_FieldDescriptor.SetValue(_Company, bool.Parse(str_FieldValue));
					break;

				case FieldDataType.Character:
				case FieldDataType.Email:
				case FieldDataType.Initials:
				case FieldDataType.URL:
					// Text longer than the size in StringSizeAttribute is cut to that size; for
					// example, a size of 10 keeps the first 10 of 14 characters. Without the
					// attribute the whole trimmed text is stored.
					var attr = _FieldDescriptor.Attributes[typeof(StringSizeAttribute)] as StringSizeAttribute;

					if (attr != null && attr.Size < str_FieldValue.Length)
					{
						_FieldDescriptor.SetValue(_Company, str_FieldValue.Substring(0, (int)attr.Size));
					}
					else
					{
						_FieldDescriptor.SetValue(_Company, str_FieldValue);
					}
					break;

				// An int is stored as is, and a decimal is rounded with banker's rounding, so 12.5
				// gives 12. Other values are read as text after trailing percent signs are
				// removed: "15%" gives 15, while "15.5%" throws FormatException.
				case FieldDataType.Percent:
					if (typeof(int) == _FieldValue.GetType())
					{
						_FieldDescriptor.SetValue(_Company, _FieldValue);
					}
					else if (typeof(decimal) == _FieldValue.GetType())
					{
						_FieldDescriptor.SetValue(_Company, System.Convert.ToInt32(_FieldValue));
					}
					else
					{
						_FieldDescriptor.SetValue(_Company, System.Convert.ToInt32(str_FieldValue.TrimEnd(new char[] { '%' })));
					}
					break;

				case FieldDataType.Currency:
				case FieldDataType.Decimal:
					// Only a boxed decimal skips the text path, so an int or double is converted
					// through its string form.
					if (typeof(decimal) == _FieldValue.GetType())
					{
						_FieldDescriptor.SetValue(_Company, _FieldValue);
					}
					else
					{
						// Dollar signs, the culture's group separators and a trailing percent sign are removed. For
						// example, "$1,234.50" gives 1234.50.
						_FieldDescriptor.SetValue(_Company, System.Convert.ToDecimal(str_FieldValue.Replace("$", "").Replace(System.Globalization.NumberFormatInfo.CurrentInfo.NumberGroupSeparator, "").TrimEnd(new char[] { '%' })));
					}
					break;

				// A DateTime other than MinValue is stored directly. Any other value, including
				// MinValue itself, goes through a2.parseDate on the trimmed text. A MinValue
				// result from that call writes "". Exceptions in this branch are swallowed, so a
				// failed date write goes unreported.
				case FieldDataType.Date:
				case FieldDataType.DateTime:
				case FieldDataType.AnnualEvent:
					try
					{
						if (typeof(DateTime) == _FieldValue.GetType() && (DateTime)_FieldValue != DateTime.MinValue)
						{
							_FieldDescriptor.SetValue(_Company, _FieldValue);
						}
						else
						{
							DateTime DT = a2.parseDate(str_FieldValue);
							bool b = DT != DateTime.MinValue;

							if (b)
							{
								_FieldDescriptor.SetValue(_Company, DT);
							}
							else
							{
								_FieldDescriptor.SetValue(_Company, "");
							}
						}
					}
					catch { }
					break;

				case FieldDataType.PhoneNumber:
					// The phone descriptor name joins table and column with a string-table
					// separator.
					PhoneNumberFieldDescriptor pfRec = _actfwk.PhoneManager.GetPhoneNumberFieldDescriptor(((DBFieldDescriptor)_FieldDescriptor).TableName + StringTable.StringTable.WBPbIhuf66(18642) + ((DBFieldDescriptor)_FieldDescriptor).ColumnName);
					// The company's country is passed with the text to a2.formatPhone, and the
					// formatted result is stored.
					string str_Country = _actfwk.PhoneManager.CountryNameFromEntity(_Company);
					pfRec.SetValue(_Company, a2.formatPhone(str_FieldValue, str_Country, false));
					break;

				default:
					// Any other field type receives the trimmed text.
					_FieldDescriptor.SetValue(_Company, str_FieldValue);
					break;
			}
		}


		/// <summary>
		/// Returns one more than the highest whole number stored in the field, padded on the left.
		/// For example, values "7", "10" and "x" with padding 5 and '0' give "00011". The first
		/// number that parses replaces _Default even when it is lower: with a default of 100 and a
		/// single value "5", the result is "6". With no number at all the result is _Default + 1.
		/// PadLeft never shortens, so with padding 3 the number 123456 gives "123457".
		/// </summary>
		public string nextID(string _FieldName, int _Default, int _PaddingCount, char _PaddingCharacter)
		{
			// Companies are sorted descending on the ID field. A text field sorts "9" above "10",
			// so every value is checked and the highest int is kept.
			CompanyList companies = _actfwk.Companies.GetCompanies(new SortCriteria[1] { new SortCriteria(a2.Companies.getFieldDescriptor(_FieldName), ListSortDirection.Descending) });

			int nextNumber = _Default;
			string nextNumber_Str = null;
			bool found = false;

			if (companies != null && companies.Count > 0)
			{
				foreach (Company a in companies)
				{
					try
					{
						// Text that does not parse as an int, or a read that throws, is skipped.
						string aN = a2.Companies.getField_String(a, _FieldName, (string)null);

						int parsedNumber;
						bool b = int.TryParse(aN, out parsedNumber);
						if (b && (!found || parsedNumber > nextNumber))
						{
							nextNumber = parsedNumber;
							found = true;
						}
					}
					catch { }
				}
			}

			nextNumber++;
			nextNumber_Str = nextNumber.ToString().PadLeft(_PaddingCount, _PaddingCharacter);

			return nextNumber_Str;
		}



		/// <summary>
		/// Looks up companies whose "Name" field equals the text and returns the first in the order
		/// the lookup returns them, since no sort is passed. It returns null when none match.
		/// </summary>
		public Company getCompany(string _CompanyName)
		{
			Company R = null;

			CompanyFieldDescriptor cfd = getFieldDescriptor("Name");

			CompanyList li_2 = _actfwk.Lookups.LookupCompaniesReplace(_CompanyName, OperatorEnum.Equals, cfd).GetCompanies(null);

			if (li_2 != null && li_2.Count > 0)
			{
				R = li_2[0];
			}
			else
			{
				R = null;
			}

			return R;

		}


		/// <summary>
		/// Returns the first company whose given field equals the given value.
		/// </summary>
		/// <param name="FIELD">
		/// acceptable CompanyFieldDescriptor field : CompanyFieldDescriptor.
		/// Ex : getFieldDescriptor("Name");
		/// </param>
		/// <param name="_CompanyName"></param>
		/// <returns></returns>
		public Company getCompany(CompanyFieldDescriptor FIELD, string _CompanyName)
		{

			Company R = null;

			CompanyList li_ = _actfwk.Lookups.LookupCompaniesReplace(_CompanyName, OperatorEnum.Equals, FIELD).GetCompanies(null);

			if (li_ != null && li_.Count > 0)
			{
				R = li_[0];
			}
			else
			{
				R = null;
			}

			return R;

		}



		/// <summary>
		/// Returns a CompanyList based on a specific field and its value.
		/// </summary>
		/// <param name="FIELD">
		/// acceptable CompanyFieldDescriptor field : CompanyFieldDescriptor.
		/// Ex : getFieldDescriptor("Name");
		/// </param>
		public CompanyList getCompanies(CompanyFieldDescriptor FIELD, string _CompanyName)
		{
			CompanyList list = null;

			list = _actfwk.Lookups.LookupCompaniesReplace(_CompanyName, OperatorEnum.Equals, FIELD).GetCompanies(null);

			return list;

		}




		/// <summary>
		/// Invalid GUID text and an ID with no company both end in the catch, the latter because
		/// indexing an empty list throws. Both give null.
		/// </summary>
		public Company getCompanyBy_ID(string _CompanyIDStr)
		{
			Company R = null;
			try
			{
				Guid Comp_ID = new Guid(_CompanyIDStr);
				CompanyList R_List = _actfwk.Companies.GetCompaniesByID(null, new Guid[] { Comp_ID });
				R = R_List[0];
			}
			catch
			{
				R = null;
			}
			return R;
		}



		/// <summary>
		/// Follows the same rules as the string overload: an ID with no company gives null.
		/// </summary>
		public Company getCompanyBy_ID(Guid _CompanyID)
		{
			Company R = null;
			try
			{
				CompanyList R_List = _actfwk.Companies.GetCompaniesByID(null, new Guid[] { _CompanyID });
				R = R_List[0];
			}
			catch
			{
				R = null;
			}
			return R;
		}



		/// <summary>
		/// Builds one Equals criterion per value, each joined to the next with Or. The last
		/// criterion's operator is reset to None to end the chain: for {"A","B"} that gives A Or, B
		/// None. An empty array or an unresolved criteria column gives null. Results are sorted by
		/// company name.
		/// </summary>
		public CompanyList getCompanies(string _FieldName, string[] _FieldValues)
		{
			CompanyFieldDescriptor FD = default(CompanyFieldDescriptor);
			CriteriaColumn CriCol = default(CriteriaColumn);
			List<Criteria> Cri1 = default(List<Criteria>);
			CompanyList R = default(CompanyList);


			FD = this.getFieldDescriptor(_FieldName);

			if (FD != null)
			{
				CriCol = _actfwk.Lookups.GetCriteriaColumn(FD);

				if (CriCol != null)
				{
					Cri1 = new List<Criteria>();
					foreach (string Str in _FieldValues)
					{
						Cri1.Add(new Criteria(LogicalOperator.Or, 0, 0, CriCol, OperatorEnum.Equals, Str));
					}

					if (Cri1.Count > 0)
					{
						//last line 
						Cri1[Cri1.Count - 1].LogicalOperator = LogicalOperator.None;

						R = _actfwk.Lookups.LookupCompaniesReplace(Cri1.ToArray()).GetCompanies(SortBy_CompanyName);
						return R;
					}
				}
			}

			R = null;

			return R;


		}

		public CompanyList getCompaniesEditedAfter(DateTime _EditDate)
		{
			CompanyFieldDescriptor dateModifiedField = null;
			Criteria[] allCriteria = null;

			CompanyList R;

			// The bracketed name is resolved through getFieldDescriptor, so it throws rather than
			// returning null unless the marker branch applies.
			dateModifiedField = getFieldDescriptor("[EDITDATE]");
			if (dateModifiedField != null)
			{
				allCriteria = new Criteria[]{
									new Act.Framework.Lookups.Criteria(
																Act.Framework.Lookups.LogicalOperator.None,
																0,
																0,
																_actfwk.Lookups.GetCriteriaColumn(dateModifiedField),
																Act.Framework.Lookups.OperatorEnum.IsAfter,
																_EditDate.ToString())};
				// The date is passed as text from the current culture's ToString, and companies
				// edited after it are returned sorted by name.
				R = _actfwk.Lookups.LookupCompaniesReplace(allCriteria).GetCompanies(SortBy_CompanyName);
			}
			else
			{
				R = null;
			}

			return R;

		}

		/// <summary>
		/// Any failure, including an unknown field name or a failure while building the sort, gives
		/// null. An empty list therefore means no match, while null means the search did not run.
		/// </summary>
		public CompanyList getCompanies(string _FieldName, string _FieldValue)
		{


			CompanyList R;

			try
			{


				R = _actfwk.Lookups.LookupCompaniesReplace(_FieldValue, OperatorEnum.Equals, getFieldDescriptor(_FieldName)).GetCompanies(SortBy_CompanyName);
			}
			catch
			{
				R = null;
			}

			return R;

		}


		/// <summary>
		/// Same as getCompanies, but matches values that start with the given text.
		/// </summary>
		public CompanyList getCompanies_StartsWith(string _FieldName, string _FieldValue)
		{

			CompanyList R;

			try
			{
				R = _actfwk.Lookups.LookupCompaniesReplace(_FieldValue, OperatorEnum.StartsWith, getFieldDescriptor(_FieldName)).GetCompanies(SortBy_CompanyName);
			}
			catch
			{
				R = null;
			}

			return R;

		}



		/// <summary>
		/// The new company is saved by Update as soon as its name is set. No other fields are
		/// filled.
		/// </summary>
		public Company new_Company(string _CompanyName)
		{
			Company R = null;

			R = _actfwk.Companies.CreateCompany();

			Company companies = R;
			companies.Name = _CompanyName;
			companies.Update();

			return R;
		}


		/// <summary>
		/// Rebuilt on each read by resolving the field again, so a field name that cannot be
		/// resolved makes every sorted search throw here. getCompanies with a value array does not
		/// catch that.
		/// </summary>
		public SortCriteria[] SortBy_CompanyName
		{
			get
			{
				CompanyFieldDescriptor FD = getFieldDescriptor(StringTable.StringTable.WBPbIhuf66(18700));
				SortCriteria[] R = new SortCriteria[] { new SortCriteria(FD, ListSortDirection.Ascending) };
				return R;
			}
		}

		/// <summary>
		/// Ascending sort on a field whose name comes from the string table. It is rebuilt on each
		/// read, like SortBy_CompanyName.
		/// </summary>
		public SortCriteria[] SortByCreateDate
		{
			get
			{
				SortCriteria[] R = new SortCriteria[] { new SortCriteria(getFieldDescriptor(StringTable.StringTable.WBPbIhuf66(18736)), ListSortDirection.Ascending) };
				return R;
			}
		}

		/// <summary>
		/// An empty CompanyID means the contact has no linked company, and null is returned without
		/// a query. A null contact throws.
		/// </summary>
		public Act.Framework.Companies.Company getLinkedCompany(Act.Framework.Contacts.Contact _C)
		{
			Company R = null;

			if (_C.CompanyID == Guid.Empty)
			{
				return R;
			}

			CompanyList coli = ((CompanyManager)_actfwk.Companies).GetCompaniesByID(SortBy_CompanyName, new Guid[] { _C.CompanyID });

			if (coli != null && coli.Count > 0)
				return coli[0];
			else
				return R;
		}


		/// <summary>
		/// Compares the text "AccessorType Name" of each company accessor with "Individual " plus
		/// the user's display name. The comparison is exact and case-sensitive, so a user shown as
		/// "Sales" matches only "Individual Sales". Accessor.Empty is returned when nothing
		/// matches.
		/// </summary>
		public Act.Framework.MutableEntities.Accessor getAccessorForUser(Act.Framework.Users.User _User)
		{
			Act.Framework.MutableEntities.Accessor[] accList;
			string accessorDescription;
			string xDescr;
			bool bol_T;


			Act.Framework.MutableEntities.Accessor R;

			accList = ((Act.Framework.MutableEntities.MutableEntityManager)this._actfwk.Companies).GetAccessors();
			accessorDescription = "Individual " + _User.DisplayName;

			for (int j = 0; j < accList.Length; j++)
			{
				xDescr = accList[j].AccessorType.ToString() + " " + accList[j].Name;
				bol_T = xDescr == accessorDescription;

				if (bol_T)
				{
					R = accList[j];
					return R;
				}
			}

			R = Act.Framework.MutableEntities.Accessor.Empty;
			return R;
		}


		/// <summary>
		/// A null or empty team name returns Accessor.Empty without reading any accessors.
		/// Otherwise the exact text "Team " plus the name is matched against each accessor's type
		/// and name.
		/// </summary>
		public Act.Framework.MutableEntities.Accessor getAccessorForTeam(string _TeamName)
		{
			bool b; Act.Framework.MutableEntities.Accessor[] accList;

			string accessorDescription;
			string xDescr;
			bool bol_T;


			Act.Framework.MutableEntities.Accessor R;

			b = !string.IsNullOrEmpty(_TeamName);
			if (b)
			{
				accList = ((Act.Framework.MutableEntities.MutableEntityManager)this._actfwk.Companies).GetAccessors();
				accessorDescription = "Team " + _TeamName;

				for (int j = 0; j < accList.Length; j++)
				{
					string AccessorType_Str = accList[j].AccessorType.ToString();
					xDescr = AccessorType_Str + " " + accList[j].Name;
					bol_T = xDescr == accessorDescription;

					if (bol_T)
					{
						R = accList[j];
						return R;
					}
				}
			}

			R = Act.Framework.MutableEntities.Accessor.Empty;
			return R;
		}

		/// <summary>
		/// Follows the same matching as the name overload, using the team's Name. A null team gives
		/// Accessor.Empty.
		/// </summary>
		public Act.Framework.MutableEntities.Accessor getAccessorForTeam(Act.Framework.Teams.Team _Team)
		{
			bool b;
			Act.Framework.MutableEntities.Accessor[] accList;

			string accessorDescription;
			string xDescr;
			bool bol_T;


			Act.Framework.MutableEntities.Accessor R;

			b = _Team != null;
			if (b)
			{
				accList = ((Act.Framework.MutableEntities.MutableEntityManager)this._actfwk.Companies).GetAccessors();
				accessorDescription = "Team " + _Team.Name;

				for (int j = 0; j < accList.Length; j++)
				{
					string str_AccessorType = accList[j].AccessorType.ToString();
					xDescr = str_AccessorType + " " + accList[j].Name;

					bol_T = xDescr == accessorDescription;

					if (bol_T)
					{
						R = accList[j];
						return R;
					}
				}
			}

			R = Act.Framework.MutableEntities.Accessor.Empty;
			return R;
		}


	}

}
