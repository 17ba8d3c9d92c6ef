/*
 * Reads field values from Act framework opportunities and opportunity products through field
 * descriptors and turns them into DateTime, string, HTML text, int, decimal or bool. Each typed
 * getter follows the same path: reject a null entity or descriptor, call the descriptor's
 * GetValue, screen out null and DBNull, return the value directly when the field type and runtime
 * type agree, and otherwise fall back to a parse or Convert call. Name-based overloads look up a
 * descriptor with getOpportunityProductFieldDescriptor or getProductFieldDescriptor and pass it to
 * the descriptor-based overload. A missing value becomes a per-method result: null,
 * DateTime.MinValue, an empty string, zero, a caller default or false.
 */
using System;

using Act.Framework;
using Act.Framework.ComponentModel;
using Act.Framework.CustomEntities;
using Act.Framework.Database;
using Act.Framework.MutableEntities;
using Act.Framework.Opportunities;

namespace IxviVex
{
	public partial class ActClass_Opportunities
	{
		#region get Opportunity DateTime
		/// <summary>
		/// NoInlining keeps each getter a separate call frame, so it appears by name in stack
		/// traces. Returns null, not a sentinel date, when the entity, descriptor or stored value
		/// is missing or unparseable.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public DateTime? getField_DateTimeN(Opportunity _Opportunity, MutableEntityFieldDescriptor _FieldDescriptor)
		{
			if ((_FieldDescriptor != null) && (_Opportunity != null))
			{
				object lvValue = _FieldDescriptor.GetValue( _Opportunity );

				// DBNull is screened out along with null, because an empty database column can
				// come back as either.
				if ((lvValue != DBNull.Value) && (lvValue != null))
				{
					if (lvValue.GetType() == typeof( DateTime ))
					{
						return (DateTime)lvValue;
					} 
					else if (lvValue.GetType() == typeof( string ))
					{
						DateTime lvDate;
						
						if (DateTime.TryParse( lvValue.ToString(), out lvDate ))
						{
							return lvDate;
						}
					}
				}
			}

			return (DateTime?)null;
		}
		#endregion get Opportunity DateTime

		#region get Opportunity Product DateTime functions
   		/// <summary>
   		/// The field is looked up by name and the descriptor overload does the conversion, so a
   		/// failed lookup yields DateTime.MinValue rather than an exception.
   		/// </summary>
   		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public DateTime getProductField_DateTime(OpportunityProduct _OppProduct, string _FieldName)
		{
			MutableEntityFieldDescriptor fieldDescriptor = getOpportunityProductFieldDescriptor(_FieldName);
			DateTime resultProduct = getProductField_DateTime(_OppProduct, fieldDescriptor);
			return resultProduct;
		}
   
   		/// <summary>
   		/// Same conversion as getField_DateTimeN, but DateTime.MinValue stands for "no value", so
   		/// callers must compare against MinValue instead of testing for null.
   		/// </summary>
   		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public DateTime getProductField_DateTime(OpportunityProduct _OppProduct, MutableEntityFieldDescriptor _FieldDescriptor)
		{
			object lvValue = null;
   
			if ((_FieldDescriptor != null) && (_OppProduct != null))
			{
				lvValue = _FieldDescriptor.GetValue( _OppProduct );

				if ((lvValue != DBNull.Value) && (lvValue != null))
				{
					if (lvValue.GetType() == typeof( DateTime ))
					{
						return (DateTime)lvValue;
					} 
					else if (lvValue.GetType() == typeof( string ))
					{
						DateTime lvDate;
						
						if (DateTime.TryParse( lvValue.ToString(), out lvDate ))
						{
							return lvDate;
						}
					}
				}
			} 
			
			return DateTime.MinValue;
		}
		
		#endregion get Opportunity Product DateTime

		#region get Opportunity Product String functions
   		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public string getProductField_String(OpportunityProduct _OppProduct, string _FieldName, bool _LongDateFormat = false)
		{
			if(_OppProduct != null)
			{
				// The descriptor is used without a null check, so an unknown field name ends in an
				// exception here rather than in an empty string.
				CustomEntityFieldDescriptor fieldDescriptor = getOpportunityProductFieldDescriptor(_FieldName);
				_FieldName = fieldDescriptor.DisplayName;
				
				object lvValue = fieldDescriptor.GetValue( _OppProduct );
				bool lvReferenceExists = (lvValue != null);
				if(lvReferenceExists)
				{
				  	string resultString;
					if ((lvValue != DBNull.Value) && (lvValue != null))
				  	{
						// Only a real DateTime on a Date or DateTime field is formatted as a date;
						// a date stored as text falls to ToString and is returned unchanged.
						if (((fieldDescriptor.ACTFieldType == FieldDataType.Date) || (fieldDescriptor.ACTFieldType == FieldDataType.DateTime)) && (lvValue.GetType() == typeof( DateTime ))) 
						{
				   			if (_LongDateFormat)
				   			{
								DateTime lvDate = (DateTime)lvValue;
								// The "f" pattern gives the full date with the short time, for
								// example a weekday, month name, day, year and hours:minutes in
								// the current culture.
								resultString = lvDate.ToString("f");
							}
							else 
							{
								resultString = ((DateTime)lvValue).ToShortDateString();
							}
						}
						else if ((fieldDescriptor.ACTFieldType == FieldDataType.PercentLink) && (lvValue.GetType() == typeof( decimal )))
						{
					   		// The "P" format multiplies by 100, so a stored 0.25 shows as
					   		// twenty-five percent with two decimals, with the symbol and spacing
					   		// set by the current culture.
					   		resultString = ((decimal)(lvValue)).ToString("P");
						}
						else
						{
							resultString = lvValue.ToString();
						}
				  	}
				  	else
				  	{	resultString = "";
					}
				  	return resultString;
				}
				else
				{	return "";
				}
			}
			else
			{	return string.Empty;
			}
		}

   		/// <summary>
   		/// Builds on the descriptor-based string getter and converts line breaks to &lt;br /&gt;
   		/// tags for HTML output; the text itself is otherwise passed through unchanged.
   		/// </summary>
   		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public string getProductField_StringHTML(OpportunityProduct _OppProduct, CustomEntityFieldDescriptor _FieldDescriptor, string _StringFormat = null) 
		{
			string result = getProductField_String(_OppProduct, _FieldDescriptor, _StringFormat);
			
			if(result != null)
			{
				// Environment.NewLine is tried first, and a bare "\n" only when that sequence is
				// absent, so text that contains at least one full NewLine keeps any lone "\n"
				// characters.
				if(result.Contains(Environment.NewLine))
				{
					result = result.Replace( Environment.NewLine, "<br />");
				}
				else if(result.Contains("\n"))
				{
					result = result.Replace( "\n", "<br />");
				}
			}
			return result;
		}

   		/// <summary>
   		/// Unlike the name-based overload, this one also formats Time fields as short times and
   		/// DateTimeOffset fields with the default DateTime.ToString; the _StringFormat argument is
   		/// accepted but not read.
   		/// </summary>
   		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public string getProductField_String(OpportunityProduct _OppProduct, CustomEntityFieldDescriptor _FieldDescriptor, string _StringFormat = null) 
		{
			if(_FieldDescriptor != null)
			{
				bool lvReferenceExists = (_OppProduct != null);
				if(lvReferenceExists)
				{
					object lvValue = _FieldDescriptor.GetValue( _OppProduct );
					if (lvValue != null)
					{
						if (((_FieldDescriptor.ACTFieldType == FieldDataType.Date) || (_FieldDescriptor.ACTFieldType == FieldDataType.DateTime)) && (lvValue.GetType() == typeof( DateTime )))
						{
							DateTime lvDate = (DateTime)lvValue;
							return lvDate.ToShortDateString();
						}
						else if ((_FieldDescriptor.ACTFieldType == FieldDataType.Time) && (lvValue is DateTime))
						{
							DateTime lvDate = (DateTime)lvValue;
							return lvDate.ToShortTimeString();
						}
						else if ((_FieldDescriptor.ACTFieldType == FieldDataType.DateTimeOffset) && (lvValue is DateTime))
						{
							DateTime lvDate = (DateTime)lvValue;
							return lvDate.ToString();
						}
						else if ((_FieldDescriptor.ACTFieldType == FieldDataType.PercentLink) && (lvValue.GetType() == typeof( decimal )))
						{
							decimal lvDecimal = (decimal)lvValue;
							return lvDecimal.ToString("P");
						}
					}

			  		// Values that matched none of the typed branches arrive here, and DBNull gives
			  		// an empty string instead of its own ToString text.
			  		if ((lvValue != DBNull.Value) && (lvValue != null))
			  		{
						return lvValue.ToString();
					}
					else
					{	return "";
					}
				}
				else
				{	return string.Empty;
				}
			}
			else
			{	return string.Empty;
			}
		}

   		/// <summary>
   		/// Returns the raw stored value, which may be DBNull as well as null, for callers that do
   		/// their own conversion.
   		/// </summary>
   		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public object getProductField(OpportunityProduct _OppProduct, CustomEntityFieldDescriptor _FieldDescriptor)
		{	
			if((_FieldDescriptor != null)&&(_OppProduct != null))
			{
		    	return _FieldDescriptor.GetValue( _OppProduct );
		  	}
		  	else
		  	{
		  		return null;
		  	}
		}
		#endregion get Opportunity Product String functions
		
		#region get Opportunity Product Integer functions
   		/// <summary>
   		/// Returns null when the field name resolves to no descriptor, the product is null or the
   		/// value is empty.
   		/// </summary>
   		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public int? getProductField_Int(OpportunityProduct _OppProduct, string _FieldName)
		{
			return getProductField_Int(_OppProduct, getOpportunityProductFieldDescriptor(_FieldName));
		}
   
   		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public int? getProductField_Int(OpportunityProduct _OppProduct, CustomEntityFieldDescriptor _FieldDescriptor)
		{
			if ((_FieldDescriptor != null) && (_OppProduct != null))
			{
				object lvValue = _FieldDescriptor.GetValue( _OppProduct );

				if (lvValue != null)
				{
					if ((_FieldDescriptor.ACTFieldType == FieldDataType.Int32) && (lvValue is Int32))
					{
						return (int)lvValue;
					}
					else if ((_FieldDescriptor.ACTFieldType == FieldDataType.PercentLink) 
						  || (_FieldDescriptor.ACTFieldType == FieldDataType.Decimal)
						  ) 
					{
						// Convert.ToInt32 on a decimal rounds to the nearest integer with ties to
						// even, so 2.5 becomes 2 and 3.5 becomes 4.
						if (lvValue is Decimal) 
						{
							return Convert.ToInt32( lvValue );
						}
					}
				}

				// Any other value type is converted here: a numeric string such as "42" becomes
				// 42, non-numeric text throws FormatException and a value outside the int range
				// throws OverflowException.
				if (lvValue != DBNull.Value && lvValue != null)
				{
					return Convert.ToInt32( lvValue );
				}
			}
			
			return (int?)null;
		}
		#endregion get Opportunity Product Integer functions

		
		#region get Opportunity Product Decimal functions
   		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public decimal getProductField_Decimal(OpportunityProduct _OppProduct, string _FieldName)
		{
			CustomEntityFieldDescriptor fieldDescriptor = getProductFieldDescriptor(_FieldName);
			decimal resultDecimal = getProductField_Decimal(_OppProduct, fieldDescriptor);
			return resultDecimal;
		}
		
   		/// <summary>
   		/// The two-argument overload returns a plain decimal, so this nullable wrapper gives zero,
   		/// not null, when nothing is stored.
   		/// </summary>
   		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public decimal? getProductField_DecimalN(OpportunityProduct _OppProduct, string _FieldName)
		{
			CustomEntityFieldDescriptor fieldDescriptor = getProductFieldDescriptor(_FieldName);
			return getProductField_Decimal(_OppProduct, fieldDescriptor);
		}
		
   		/// <summary>
   		/// The three-argument overload returns the default only for a null descriptor or product; a
   		/// product whose field is empty yields zero.
   		/// </summary>
   		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public decimal getProductField_Decimal(OpportunityProduct _OppProduct, string _FieldName, decimal _DefaultValue)
		{
			CustomEntityFieldDescriptor fieldDescriptor = getProductFieldDescriptor(_FieldName);
			decimal? resultDecimal = getProductField_Decimal(_OppProduct, fieldDescriptor, _DefaultValue);
			
			if (resultDecimal != null)
			{
				return resultDecimal.Value;
			}
			else
			{
				return _DefaultValue;
			}
		}
		
   		/// <summary>
   		/// Both typed branches need the value to already be a Decimal; the second one adds the
   		/// PercentLink field type, since a Decimal field has already been handled by the first.
   		/// </summary>
   		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public decimal getProductField_Decimal(OpportunityProduct _OppProduct, CustomEntityFieldDescriptor _FieldDescriptor, decimal _DefaultValue)
		{
			object lvValue = null;
   
			if(_FieldDescriptor != null)
			{
				if ((_OppProduct != null))
				{
					lvValue = _FieldDescriptor.GetValue( _OppProduct );
					bool lvReferenceExists = (lvValue != null);
					
					if (lvReferenceExists)
					{
						if ((_FieldDescriptor.ACTFieldType == FieldDataType.Decimal) && (lvValue is Decimal))
						{
							return (decimal)lvValue;
						}
						else if (((_FieldDescriptor.ACTFieldType == FieldDataType.PercentLink) || (_FieldDescriptor.ACTFieldType == FieldDataType.Decimal))
							&& (lvValue is Decimal))
						{
							return Convert.ToDecimal(lvValue);
						}


						// The DBNull test must come before Convert.ToDecimal, which throws
						// InvalidCastException for DBNull; text like "12.5" is parsed with the
						// current culture and non-numeric text throws FormatException.
						if (lvValue != DBNull.Value && lvValue != null)
						{
							return Convert.ToDecimal(lvValue);
						}
						else
						{	
							return decimal.Zero;
						}

					}
					else
					{	
						return decimal.Zero;
					}
				}
			}
			
			// Reached only when the descriptor or the product is null.
			return _DefaultValue;
		}
		
   		/// <summary>
   		/// Same conversion as the overload with a default value, except that every missing case,
   		/// including a null descriptor or product, returns decimal.Zero.
   		/// </summary>
   		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public decimal getProductField_Decimal(OpportunityProduct _OppProduct, CustomEntityFieldDescriptor _FieldDescriptor)
		{
			object lvValue = null;
			bool lvReferenceExists;
			
			if(_FieldDescriptor != null)
			{
				if ((_OppProduct != null))
				{
					lvValue = _FieldDescriptor.GetValue( _OppProduct );
					lvReferenceExists = (lvValue != null);
	
					if (lvReferenceExists)
					{
						if ((_FieldDescriptor.ACTFieldType == FieldDataType.Decimal) && (lvValue is Decimal))
						{
							return (decimal)lvValue;
						} 
						else if (((_FieldDescriptor.ACTFieldType == FieldDataType.PercentLink) || (_FieldDescriptor.ACTFieldType == FieldDataType.Decimal))
							&& (lvValue is Decimal))
						{
							return Convert.ToDecimal(lvValue);
						}


						if (lvValue != DBNull.Value && lvValue != null)
						{
							return Convert.ToDecimal(lvValue);
						}
						else
						{	
							return decimal.Zero;
						}

					}
					else
					{	
						return decimal.Zero;
					}
				}
				else
				{	
					return decimal.Zero;
				}
			}
			else
			{	return decimal.Zero;
			}
		}
				
		#endregion get Opportunity Product Decimal functions

		#region get Opportunity Product Boolean functions
   		/// <summary>
   		/// An empty name, unknown field, null product or empty value all give false, so a false
   		/// result cannot tell a stored false from a missing one.
   		/// </summary>
   		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public bool getProductField_Bool(OpportunityProduct _OppProduct, string _FieldName)
		{
			if(!string.IsNullOrEmpty(_FieldName))
			{
				CustomEntityFieldDescriptor fieldDescriptor = getProductFieldDescriptor(_FieldName);
				if(fieldDescriptor != null)
				{
				  	bool lvReferenceExists = ((_OppProduct != null));

					if(lvReferenceExists)
					{
						object lvValue = fieldDescriptor.GetValue( _OppProduct );
						lvReferenceExists = (lvValue != null);
						
						if(lvReferenceExists)
						{
							if ((fieldDescriptor.ACTFieldType == FieldDataType.Boolean) && (lvValue is Boolean))
							{
								return (bool)lvValue;
							}
							else
							{
								bool resultBool;
								// Boolean.TryParse accepts "True" or "false" in any letter case
								// with surrounding spaces, but "1", "yes" or DBNull's empty text
								// fail and return false.
								if (Boolean.TryParse( lvValue.ToString(), out resultBool))
								{
									return resultBool;
								}
							}
						
							return false;
						}
						else
						{	return false;
						}
				  	}
				  	else
				  	{	return false;
				  	}
				}
				else
				{	return false;
				}
			}
			else
			{	return false;
			}
		}
		#endregion get Opportunity Product Boolean functions
	}
}
