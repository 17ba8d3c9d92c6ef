/*
 * Reads field values from Act.Framework opportunities and their product lines through field
 * descriptors, and converts them to DateTime, nullable DateTime, display string, HTML string,
 * nullable int or decimal. Overloads that take a field name first resolve a descriptor with a
 * lookup helper of the class and then defer to the overload that takes a descriptor, which reads
 * the value with GetValue and converts it. No state is shared between calls. Empty and missing
 * values mostly map to a fixed result for each return type: DateTime.MinValue, null, an empty
 * string or zero.
 */
using System;
using System.Linq;
using System.Data.SqlClient;
using System.Data;
using Act.Framework;
using System.Runtime.CompilerServices;
using Microsoft.VisualBasic;

namespace IxviVex
{
	public partial class ActClass_Opportunities
	{

		/// <summary>
		/// Reads an opportunity date field. When an argument is null, returnDate keeps
		/// default(DateTime), which equals DateTime.MinValue, so callers test against MinValue to
		/// detect a missing date. DBNull, null and values of any other type also give MinValue.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public DateTime getField_DateTime(Act.Framework.Opportunities.Opportunity _Opportunity, Act.Framework.MutableEntities.MutableEntityFieldDescriptor _FieldDescriptor)
		{
			object retval = null;
			DateTime returnDate = default(DateTime);
			DateTime dt;
			bool b;

			if (_FieldDescriptor != null && _Opportunity != null)
			{
				retval = _FieldDescriptor.GetValue(_Opportunity);
				if (retval != null && retval != DBNull.Value)
				{
					if (retval.GetType() == typeof(DateTime))
					{
						returnDate = (DateTime)retval;
					}
					else if (retval.GetType() == typeof(string))
					{
						// A string value is parsed with the current culture, and a failed parse
						// leaves MinValue in returnDate.
						b = DateTime.TryParse(retval.ToString(), out dt);
						if (b)
						{
							returnDate = dt;
						}
					}
					else
					{
						returnDate = DateTime.MinValue;
					}
				}
				else
				{
					returnDate = DateTime.MinValue;
				}
			}
			return returnDate;
		}

		/// <summary>
		/// Passes true as the second lookup argument, then defers to the descriptor overload below.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public DateTime? getField_DateTimeN(Act.Framework.Opportunities.Opportunity _Opportunity, string _FieldName)
		{
			Act.Framework.MutableEntities.MutableEntityFieldDescriptor _FieldDescriptor = this.getFieldDescriptor(_FieldName, true);
			return this.getField_DateTimeN(_Opportunity, _FieldDescriptor);
		}

		/// <summary>
		/// Nullable counterpart of getField_DateTime. It returns null instead of MinValue for null
		/// arguments, empty values, unparseable strings and values that are neither dates nor
		/// strings, so a stored MinValue can be told apart from a missing value.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public DateTime? getField_DateTimeN(Act.Framework.Opportunities.Opportunity _Opportunity, Act.Framework.MutableEntities.MutableEntityFieldDescriptor _FieldDescriptor)
		{
			DateTime? returnDate = default(DateTime?);
			object retval;
			if (_FieldDescriptor != null && _Opportunity != null)
			{
				retval = _FieldDescriptor.GetValue(_Opportunity);
				if (retval != null && retval != System.DBNull.Value)
				{
					if (retval.GetType() == typeof(DateTime))
					{
						returnDate = (DateTime)retval;
					}
					else if (retval.GetType() == typeof(string))
					{
						DateTime dt;
						bool b = DateTime.TryParse(retval.ToString(), out dt);
						if (b)
						{
							returnDate = dt;
						}
					}
				}
			}
			return returnDate;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public DateTime getProductField_DateTime(Act.Framework.Opportunities.OpportunityProduct _OppProduct, string _FieldName)
		{
			Act.Framework.MutableEntities.MutableEntityFieldDescriptor _FieldDescriptor = this.getOpportunityProductFieldDescriptor(_FieldName);
			return this.getProductField_DateTime(_OppProduct, _FieldDescriptor);
		}

		/// <summary>
		/// Uses the same conversion rules as getField_DateTime, applied to a product line. Null
		/// arguments and DBNull or null values set MinValue explicitly. Any other value type leaves
		/// the default, which is also MinValue.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public DateTime getProductField_DateTime(Act.Framework.Opportunities.OpportunityProduct _OppProduct, Act.Framework.MutableEntities.MutableEntityFieldDescriptor _FieldDescriptor)
		{
			object retval = null;
			bool isDateTime = default(bool);
			DateTime returnDate = default(DateTime);
			if (_FieldDescriptor != null && _OppProduct != null)
			{
				retval = _FieldDescriptor.GetValue(_OppProduct);
				if (retval != System.DBNull.Value && retval != null)
				{
					isDateTime = retval.GetType() == typeof(DateTime);
					if (isDateTime)
					{
						returnDate = (DateTime)retval;
					}
					else if (retval.GetType() == typeof(string))
					{
						DateTime d;
						bool b = DateTime.TryParse(retval.ToString(), out d);
						if (b)
						{
							returnDate = d;
						}
					}
				}
				else
				{
					returnDate = DateTime.MinValue;
				}
			}
			else
			{
				returnDate = DateTime.MinValue;
			}
			return returnDate;
		}

		/// <summary>
		/// Formats a product field, looked up by name, for display. A Date or AnnualEvent field
		/// that holds a DateTime becomes a short date, or with _LongDateFormat a weekday, day,
		/// month name and year pattern. A Currency field that holds a decimal becomes "$0.00"
		/// style, so 1234.5 gives "$1234.50" with no grouping. A null or DBNull value gives an
		/// empty string, and any other value gives its ToString.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string getProductField_String(Act.Framework.Opportunities.OpportunityProduct _OppProduct, string _FieldName, bool _LongDateFormat = false)
		{
			Act.Framework.CustomEntities.CustomEntityFieldDescriptor _FieldDescriptor = default(Act.Framework.CustomEntities.CustomEntityFieldDescriptor);
			object retval = null;
			string returnString = default(string);
			decimal d = default(decimal);
			if (_OppProduct != null)
			{
				_FieldDescriptor = this.getOpportunityProductFieldDescriptor(_FieldName);
				retval = _FieldDescriptor.GetValue(_OppProduct);
				if (retval != null && (_FieldDescriptor.ACTFieldType == Act.Framework.Database.FieldDataType.Date || _FieldDescriptor.ACTFieldType == Act.Framework.Database.FieldDataType.AnnualEvent) && retval.GetType() == typeof(DateTime))
				{
					if (_LongDateFormat == false)
					{
						returnString = ((DateTime)retval).ToShortDateString();
					}
					else
					{
						returnString = ((DateTime)retval).ToString("dddd, d MMMM, yyyy");
					}
				}
				else if (retval != null && _FieldDescriptor.ACTFieldType == Act.Framework.Database.FieldDataType.Currency && retval.GetType() == typeof(decimal))
				{
					d = (decimal)retval;
					returnString = d.ToString("$0.00");
				}
				else
				{
					if (retval != null && retval != System.DBNull.Value)
					{
						returnString = retval.ToString();
					}
					else
					{
						returnString = "";
					}
				}
			}
			else
			{
				returnString = string.Empty;
			}
			return returnString;
		}

		/// <summary>
		/// Takes the text from the descriptor overload of getProductField_String and turns every
		/// Environment.NewLine and every literal [br] marker into a &lt;br /&gt; tag. _StringFormat
		/// is only passed on.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string getProductField_StringHTML(Act.Framework.Opportunities.OpportunityProduct _OppProduct, Act.Framework.CustomEntities.CustomEntityFieldDescriptor _FieldDescriptor, string _StringFormat = null)
		{
			string rtnString = default(string);
			bool contains;
			rtnString = this.getProductField_String(_OppProduct, _FieldDescriptor, _StringFormat);
			if (!string.IsNullOrEmpty(rtnString))
			{
				{
					var withBlock = rtnString;
					if (withBlock.Contains(Environment.NewLine))
					{
						rtnString = (string)(rtnString.Replace(Environment.NewLine, "<br />"));
					}
					// This test runs on the text as it was before the newline replacement. That
					// replacement only inserts <br />, so the result of the test is the same.
					contains = withBlock.Contains("[br]");
				}

				if (contains)
				{
					rtnString = (string)(rtnString.Replace("[br]", "<br />"));
				}
			}
			return rtnString;
		}

		/// <summary>
		/// Chooses a format by field type, and the first matching check wins. Date and AnnualEvent
		/// give a short date, Time gives a short time, DateTime gives the default ToString, and
		/// Currency gives two decimals with no symbol, so 7 becomes "7.00". A value whose CLR type
		/// does not match its field type falls through to plain ToString. Null arguments, null
		/// values and DBNull all give an empty string.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string getProductField_String(Act.Framework.Opportunities.OpportunityProduct _OppProduct, Act.Framework.CustomEntities.CustomEntityFieldDescriptor _FieldDescriptor, string _StringFormat = null)
		{
			object retval = null;
			bool hasValue = default(bool);
			DateTime d = default(DateTime);
			string returnString = default(string);
			decimal dec;
			if (_FieldDescriptor != null && _OppProduct != null)
			{
				retval = _FieldDescriptor.GetValue(_OppProduct);
				hasValue = retval != null;

				if (hasValue)
				{
					if ((_FieldDescriptor.ACTFieldType == Act.Framework.Database.FieldDataType.Date || _FieldDescriptor.ACTFieldType == Act.Framework.Database.FieldDataType.AnnualEvent) && retval.GetType() == typeof(DateTime))
					{
						d = (DateTime)retval;
						returnString = d.ToShortDateString();
					}
					else if (_FieldDescriptor.ACTFieldType == Act.Framework.Database.FieldDataType.Time && retval is DateTime)
					{
						d = (DateTime)retval;
						returnString = d.ToShortTimeString();
					}
					else if (_FieldDescriptor.ACTFieldType == Act.Framework.Database.FieldDataType.DateTime && retval is DateTime)
					{
						d = (DateTime)retval;
						returnString = d.ToString();
					}
					else if (_FieldDescriptor.ACTFieldType == Act.Framework.Database.FieldDataType.Currency && retval.GetType() == typeof(decimal))
					{
						dec = (decimal)retval;
						returnString = dec.ToString("0.00");
					}
					else if (retval != System.DBNull.Value && retval != null)
					{
						returnString = retval.ToString();
					}
					else
					{
						returnString = "";
					}
				}
				else
				{
					returnString = "";
				}
			}
			else
			{
				returnString = string.Empty;
			}
			return returnString;
		}

		/// <summary>
		/// Returns the raw GetValue result, which can be DBNull, or null when either argument is
		/// null.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public object getProductField(Act.Framework.Opportunities.OpportunityProduct _OppProduct, Act.Framework.CustomEntities.CustomEntityFieldDescriptor _FieldDescriptor)
		{
			object retval = default(object);
			if (_FieldDescriptor != null && _OppProduct != null)
			{
				retval = _FieldDescriptor.GetValue(_OppProduct);
			}
			else
			{
				retval = null;
			}
			return retval;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public int? getProductField_Int(Act.Framework.Opportunities.OpportunityProduct _OppProduct, string _FieldName)
		{
			Act.Framework.CustomEntities.CustomEntityFieldDescriptor _FieldDescriptor = this.getOpportunityProductFieldDescriptor(_FieldName);
			return this.getProductField_Int(_OppProduct, _FieldDescriptor);
		}

		/// <summary>
		/// A Number field that holds an int is returned as is. A Currency or Decimal field that
		/// holds a decimal goes through Convert.ToInt32, which rounds half to even, so 2.5 gives 2
		/// and 3.5 gives 4.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public int? getProductField_Int(Act.Framework.Opportunities.OpportunityProduct _OppProduct, Act.Framework.CustomEntities.CustomEntityFieldDescriptor _FieldDescriptor)
		{
			object retval = default(object);
			if (_FieldDescriptor != null && _OppProduct != null)
			{
				retval = _FieldDescriptor.GetValue(_OppProduct);
				if (retval != null)
				{
					if (_FieldDescriptor.ACTFieldType == Act.Framework.Database.FieldDataType.Number && retval is int)
					{
						return (int)retval;
					}
					if ((_FieldDescriptor.ACTFieldType == Act.Framework.Database.FieldDataType.Currency || _FieldDescriptor.ACTFieldType == Act.Framework.Database.FieldDataType.Decimal) && retval is decimal)
					{
						return Convert.ToInt32(retval);
					}
				}
				// Any other non-empty value is parsed from its string form as a decimal and then
				// rounded in the same way, so "7.6" gives 8. Unparseable text, null and DBNull
				// give null. A value outside the int range makes Convert.ToInt32 throw
				// OverflowException.
				if (retval != DBNull.Value && retval != null) { decimal dv; if (decimal.TryParse(Convert.ToString(retval), out dv)) { return Convert.ToInt32(dv); } return default(int?); } else { return default(int?); }
			}
			return default(int?);
		}

		/// <summary>
		/// The decimal lookups by name use getProductFieldDescriptor, while the date, string and
		/// int lookups by name use getOpportunityProductFieldDescriptor.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public decimal getProductField_Decimal(Act.Framework.Opportunities.OpportunityProduct _OppProduct, string _FieldName)
		{
			Act.Framework.CustomEntities.CustomEntityFieldDescriptor _FieldDescriptor = this.getProductFieldDescriptor(_FieldName);
			return this.getProductField_Decimal(_OppProduct, _FieldDescriptor);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public decimal? getProductField_DecimalN(Act.Framework.Opportunities.OpportunityProduct _OppProduct, string _FieldName)
		{
			Act.Framework.CustomEntities.CustomEntityFieldDescriptor _FieldDescriptor = this.getProductFieldDescriptor(_FieldName);
			return this.getProductField_Decimal(_OppProduct, _FieldDescriptor);
		}

		/// <summary>
		/// The default reaches the result through the descriptor overload below, which returns it
		/// when the descriptor or the product is null.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public decimal getProductField_Decimal(Act.Framework.Opportunities.OpportunityProduct _OppProduct, string _FieldName, decimal _DefaultValue)
		{
			Act.Framework.CustomEntities.CustomEntityFieldDescriptor _FieldDescriptor = this.getProductFieldDescriptor(_FieldName);
			decimal? value = this.getProductField_Decimal(_OppProduct, _FieldDescriptor, _DefaultValue);
			if (value.HasValue)
			{
				return value.Value;
			}
			return _DefaultValue;
		}

		/// <summary>
		/// Currency and Decimal fields that hold a decimal are returned directly. DBNull and null
		/// values give zero rather than _DefaultValue, which is used only when an argument is null.
		/// Any other value goes through Convert.ToDecimal, so under a culture that uses a dot
		/// separator "3.25" gives 3.25, while non-numeric text throws FormatException.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public decimal getProductField_Decimal(Act.Framework.Opportunities.OpportunityProduct _OppProduct, Act.Framework.CustomEntities.CustomEntityFieldDescriptor _FieldDescriptor, decimal _DefaultValue)
		{
			object retval = null;
			bool isValue = default(bool);
			decimal returnDecimal = default(decimal);
			if (_FieldDescriptor != null && _OppProduct != null)
			{
				retval = _FieldDescriptor.GetValue(_OppProduct);
				isValue = retval != null;
				if (isValue && (_FieldDescriptor.ACTFieldType == Act.Framework.Database.FieldDataType.Currency || _FieldDescriptor.ACTFieldType == Act.Framework.Database.FieldDataType.Decimal) && retval is decimal)
				{
					returnDecimal = (decimal)retval;
				}
				else if (retval == System.DBNull.Value)
				{
					returnDecimal = decimal.Zero;
				}
				else if (retval != null)
				{
					returnDecimal = Convert.ToDecimal(retval);
				}
				else
				{
					returnDecimal = decimal.Zero;
				}
			}
			else
			{
				returnDecimal = _DefaultValue;
			}
			return returnDecimal;
		}

	}
}
