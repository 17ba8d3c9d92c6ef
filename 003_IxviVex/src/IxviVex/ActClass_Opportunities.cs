/*
 * Sums opportunity product discounts, fetches opportunities and products, and looks up field
 * descriptors for opportunity and opportunity-product fields from names given in several forms,
 * then reads field values as typed results. Each lookup tries name forms in a fixed order (alias
 * marker, column name, display name, or `Table.Column`), and the order differs between methods.
 * When nothing matches, a lookup throws an "ACT->" exception. The typed getters look up a
 * descriptor by name and pass it to an overload that reads the value and converts it, falling back
 * to the type's default. Nearly every method goes through `framework`, and the alias checks call
 * `context`, so both must be assigned before use.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Act.Shared;
using Act.Framework;
using Act.Framework.Opportunities;
using Act.Framework.Contacts;
using Act.Framework.Activities;
using Act.Framework.Accounts;
using Act.Framework.ComponentModel;
using Act.Framework.Database;
using Act.Framework.MutableEntities;
using Act.Framework.Entities;
using Act.Framework.CustomEntities;
using Act.UI;
using Act.UI.Core;
using Act.UI.Core.Forms;
using Act.Shared.Collections;

#pragma warning disable 109

namespace IxviVex
{
	public partial class ActClass_Opportunities
	{
		#region --> DEFINITIONS

		/// <summary>
		/// The trailing date and two decimals default to null, so callers may leave them out.
		/// </summary>
		public delegate DialogResult NewOpportunityDialogFunction( 
			Opportunity _Opp, OpportunityStageMetrics _OpportunityStageMetrics, CustomEntity _Contact, CustomEntity _Account, ActGridView _Grid, System.DateTime? d1=null, decimal? d2=null, decimal? d3=null);

		#endregion

		#region --> FIELDS

		/// <summary>
		/// Only `UserPrefix()` is called on it here; it builds the alias markers that
		/// `getFieldDescriptor_ByDisplayName` and `getFieldDescriptor` look for.
		/// </summary>
		ActClass2 context;
		
		ActFramework framework;
		ActApplication application;
		NewOpportunityFunction newOpportunityFunction;

		#endregion

		#region --> OPPORTUNITIES

		#region --> TotalDiscount

		/// <summary>
		/// Adds `(Price - DiscountPrice) * Quantity` for each product. For example, price 100,
		/// discount price 80 and quantity 3 gives 60, and price 50, discount price 50 and quantity
		/// 1 gives 0, for a total of 60.
		/// </summary>
		public decimal TotalDiscount( Opportunity OPP )
		{
			// Zero is returned as is for a null opportunity or a null or empty product list.
			decimal TD = new Decimal();

			if( OPP != null )
			{
				CustomEntityList<OpportunityProduct> OPL = OPP.GetProducts( null );
				if( OPL != null && OPL.Count > 0 )
				{
					foreach( OpportunityProduct P in OPL )
					{
						// A discount price above the price makes the term negative, which lowers
						// the total.
						TD = TD + (P.Price - P.DiscountPrice) * P.Quantity;
					}
				}
			}

			return TD;
		}

		#endregion

		#region --> getOppportunity

		public Opportunity getOppportunity( Guid _ID )
		{
			// Wraps the single ID in an array and returns the first element of the framework's
			// result.
			Opportunity O = framework.Opportunities.GetOpportunitiesByID( null, new Guid[]{ _ID } )[0];

			return O;
		}

		#endregion

		#region --> getProduct

		public Product getProduct( string _Name )
		{
			Product P = framework.Products.GetProductByName( _Name );

			return P;
		}

		#endregion

		#region --> getProductByItemNumber

		public Product getProductByItemNumber( string _ItemNumber )
		{
			Product P = framework.Products.GetProductByItemNumber( _ItemNumber );

			return P;
		}

		#endregion

		#region --> getFieldDescriptor_ByDisplayName

		/// <summary>
		/// Tries names in this order: the alias with the `@` marker, then the display name, then
		/// the column name. It throws if none matches.
		/// </summary>
		public MutableEntityFieldDescriptor getFieldDescriptor_ByDisplayName( string _FieldName )
		{
			# region --> register

			bool AllowAlias = false;

			if( _FieldName != null )
			{
				// Only a name that contains the user prefix followed by `@` takes the alias
				// branch. A null name skips it.
				AllowAlias = _FieldName.IndexOf( context.UserPrefix() + "@" ) > -1;
			}

			# endregion
			# region --> find as alias

			if( AllowAlias )
			{
				// The character at index 1 picks the call. If it is upper case, the overload that
				// takes `AllowAlias` (true here) is used. Otherwise the name is looked up as
				// `NAME_RAW`.
				bool I = char.IsUpper( _FieldName[ 1 ] );

				if( I )
				{
					return framework.Opportunities.GetMutableEntityFieldDescriptor( _FieldName, AllowAlias );
				}
				else
				{
					return framework.Opportunities.GetMutableEntityFieldDescriptor( _FieldName, FieldNameType.NAME_RAW );
				}
			}

			# endregion
			# region --> find by DisplayName

			// Both sides are lowered, so "Amount" and "AMOUNT" match alike. The first match wins
			// and is cast to the mutable descriptor type.
			DBFieldDescriptor[] _FieldDescriptors = framework.Opportunities.GetFieldDescriptors();

			for( int I = 0; I < _FieldDescriptors.Length; I++ )
			{
				DBFieldDescriptor FD = _FieldDescriptors[ I ];

				if( _FieldName.ToLower() == FD.DisplayName.ToLower() )
				{
					return (MutableEntityFieldDescriptor)FD;
				}
			}

			# endregion
			# region --> find by actual

			// Any exception from the column-name lookup is swallowed, so a failure here reaches
			// the throw below just like a null result.
			try
			{
				MutableEntityFieldDescriptor FDX = framework.Opportunities.GetMutableEntityFieldDescriptor( _FieldName, FieldNameType.COLUMN_NAME );

				if( FDX != null )
				{
					return FDX;
				}
			}
			catch{}

			throw new Exception( string.Format( "ACT-> Field '{0}' was not found!", _FieldName ) );
			
			# endregion
		}

		#endregion
		#region --> getFieldDescriptor

		/// <summary>
		/// Resolves in this order: the alias with the `#` marker, then the column name (only when
		/// `SEARCH_ALIAS`), then the display name or `Table.Column`. It throws if none matches.
		/// </summary>
		public MutableEntityFieldDescriptor getFieldDescriptor
			( string _FieldName, bool SEARCH_ALIAS = true )
		{
			# region --> find as alias

			// The whole alias step sits in a try block, so any exception it raises, a null name
			// included, moves on to the next step instead of escaping.
			try
			{
				bool AllowAlias = _FieldName.IndexOf( context.UserPrefix() + "#" ) > -1;

				if( AllowAlias )
				{
					bool I = char.IsUpper( _FieldName[ 1 ] );

					if( I )
					{
						return framework.Opportunities.GetMutableEntityFieldDescriptor(
							_FieldName, AllowAlias );
					}
					else
					{
						return framework.Opportunities.GetMutableEntityFieldDescriptor(
							_FieldName, FieldNameType.NAME_RAW );
					}
				}
			}catch{}

			// Despite its name, `SEARCH_ALIAS` governs the column-name lookup, not the alias step
			// above. Passing false goes straight to the descriptor scan.
			if( SEARCH_ALIAS )
			{
				try
				{
					MutableEntityFieldDescriptor FDC = framework.Opportunities.GetMutableEntityFieldDescriptor( _FieldName, FieldNameType.COLUMN_NAME );

					if( FDC != null )
					{
						return FDC;
					}
				}catch{}
			}

			# endregion
			# region --> find by DisplayName

			DBFieldDescriptor[] _FieldDescriptors = framework.Opportunities.GetFieldDescriptors();

			for( int I = 0; I < _FieldDescriptors.Length; I++ )
			{
				DBFieldDescriptor a = _FieldDescriptors[ I ];

				// Matches either the display name or `TableName.ColumnName`, ignoring case both
				// times. For example, "tbl.col" matches a table "TBL" with a column "Col".
				bool t = _FieldName.ToLower() == a.DisplayName.ToLower()
					|| string.Format( "{0}.{1}"
						,a.TableName,a.ColumnName ).ToUpper() == _FieldName.ToUpper();

				if( t )
				{
					return (MutableEntityFieldDescriptor)a;
				}
			}

			// last one
			throw new Exception( string.Format(
				"ACT-> An attempt has been made to use field name `{0}` that is invalid!", _FieldName ) );
			
			# endregion
		}

		#endregion

		#region --> getOpportunityProductFieldDescriptor

		/// <summary>
		/// Scans the opportunity-product descriptors. Each one is tested first for an exact,
		/// case-sensitive `Table.Column` match and then for its display name ignoring case. A
		/// failed cast or a null display name is caught and ends in the same invalid-field
		/// exception as no match.
		/// </summary>
		public CustomEntityFieldDescriptor getOpportunityProductFieldDescriptor( string _FieldName )
		{
			# region --> find by DisplayName

			try
			{
				DBFieldDescriptor[] _FieldDescriptors = framework.Products.OpportunityProductManager.GetFieldDescriptors();
				
				for( int I = 0; I < _FieldDescriptors.Length; I++ )
				{
					DBFieldDescriptor FD = _FieldDescriptors[ I ];

					bool CP1 = string.Concat( 
						FD.TableName,".", 
						FD.ColumnName 
					) == _FieldName;

					if( CP1 )
					{
						return (CustomEntityFieldDescriptor)FD;
					}

					bool CP2 = _FieldName.ToLower() == ((string)FD.DisplayName).ToLower();

					if( CP2 )
					{
						return (CustomEntityFieldDescriptor)FD;
					}
				}
			}
			catch{}
			
			throw new Exception( string.Format( 
				"ACT-> An attempt has been made to use field name `{0}` that is invalid!", _FieldName ) );

			# endregion
		}

		#endregion

		#region --> getProductFieldDescriptor

		/// <summary>
		/// Passes straight to the custom-descriptor lookup, so only display names resolve here.
		/// </summary>
		public CustomEntityFieldDescriptor getProductFieldDescriptor( string _FieldName )
		{
			return getSuperProductFieldDescriptor( _FieldName );
		}

		#endregion

		#region --> getSuperProductFieldDescriptor

		public CustomEntityFieldDescriptor getSuperProductFieldDescriptor( string _FieldName )
		{
			# region --> find by DisplayName

			try
			{
				CustomEntityFieldDescriptor[] _CustomFieldDescriptors;
				_CustomFieldDescriptors = framework.Products
					.OpportunityProductManager.GetCustomEntityFieldDescriptors();
				
				for( int I = 0; I < _CustomFieldDescriptors.Length; I++ )
				{
					CustomEntityFieldDescriptor FD = _CustomFieldDescriptors[ I ];

					// Descriptors with a null display name are skipped. The first case-insensitive
					// match is returned.
					if( FD.DisplayName != null && _FieldName.ToLower() == FD.DisplayName.ToLower() )
					{
						return FD;
					}
				}
			}
			catch{}

			throw new Exception( string.Format( 
				"ACT-> An attempt has been made to use field name `{0}` that is invalid!", _FieldName ) );

			# endregion
		}

		#endregion

		#region --> getProductFieldDescriptor_ByColumnName

		public CustomEntityFieldDescriptor getProductFieldDescriptor_ByColumnName( string _FieldName )
		{
			# region --> find by DisplayName

			try
			{
				CustomEntityFieldDescriptor[] _FieldDescriptors = framework.Products
					.OpportunityProductManager.GetCustomEntityFieldDescriptors();
				
				for( int I = 0; I < _FieldDescriptors.Length; I++ )
				{
					CustomEntityFieldDescriptor FD = _FieldDescriptors[ I ];

					// Only an exact, case-sensitive `Table.Column` match counts, and there is no
					// display-name fallback.
					bool TEST = _FieldName == string.Format( "{0}.{1}", FD.TableName, FD.ColumnName );

					if( TEST )
					{
						return FD;
					}
				}
			}
			catch{}

			throw new Exception( string.Format( 
				"ACT-> An attempt has been made to use field name `{0}` that is invalid!", _FieldName ) );

			# endregion
		}

		#endregion

		#region --> getField

		/// <summary>
		/// `getFieldDescriptor` throws when nothing matches, so the null check below only covers a
		/// null return. In that case the result is an empty string, not null.
		/// </summary>
		public object getField( Opportunity _Opportunity, string _FieldName )
		{
			# region --> register

			object _Value;

			// FD

			MutableEntityFieldDescriptor _FieldDescriptor = getFieldDescriptor( _FieldName );

			// validation

			bool v1 = _FieldDescriptor != null;

			if( !v1 )
			{
				_Value = string.Empty; 
			}
			else
			{
				// The raw value is returned unconverted, so callers may receive null or
				// `DBNull.Value`.
				_Value = _FieldDescriptor.GetValue( _Opportunity );
			}

			# endregion

			return _Value;
		}

		/// <summary>
		/// Lets a caller look up a descriptor once and reuse it across many opportunities.
		/// </summary>
		public object getField( Opportunity _Opportunity, MutableEntityFieldDescriptor _FieldDescriptor )
		{
			# region --> register

			object _Value;

			// validation

			bool v1 = _FieldDescriptor != null;

			if( !v1 )
			{
				_Value = string.Empty; 
			}
			else
			{
				_Value = _FieldDescriptor.GetValue( _Opportunity );
			}

			# endregion

			return _Value;
		}

		#endregion

		#region --> getField_Bool

		/// <summary>
		/// Errors from the name lookup are passed on to the caller. Only the overload below
		/// converts the value.
		/// </summary>
		public bool getField_Bool( Opportunity _Opportunity, string _FieldName )
		{
			# region --> register

			// FD

			MutableEntityFieldDescriptor _FieldDescriptor = getFieldDescriptor( _FieldName );

			// get results

			bool _Value = getField_Bool( _Opportunity, _FieldDescriptor );

			# endregion
			# region --> get

			return _Value;

			# endregion
		}

		/// <summary>
		/// Returns false unless a value is found and converts. A YesNo field is unboxed directly. A
		/// string goes through `bool.TryParse`, so "true" or " FALSE " parse, while "1" or "yes"
		/// fail and give false.
		/// </summary>
		public bool getField_Bool( Opportunity _Opportunity, MutableEntityFieldDescriptor _FieldDescriptor )
		{
			# region --> register

			bool Result = new bool();
			object _Value = new object();

			// validation

			bool v1 = _Opportunity != null;
			bool v2 = _FieldDescriptor != null;

			if( v1 && v2 )
			{
				_Value = _FieldDescriptor.GetValue( _Opportunity );

				bool v3 = _Value != null && _Value != DBNull.Value;

				if( v3 )
				{
					bool __BoolB = _FieldDescriptor.ACTFieldType == FieldDataType.YesNo;
					if( __BoolB )
					{
						Result = (bool)_Value;
					} 
					else
					{
						// The exact type is compared, so values of any other type, such as
						// numbers, also give false.
						bool v5 = _Value.GetType() == typeof( string );

						if( v5 )
						{
							// TRY TO "PARSE" OUT AS A STANDARD BOOL

							bool ParseResult;
							bool v4 = bool.TryParse( _Value.ToString(), out ParseResult );

							if( v4 )
							{
								Result = ParseResult;
							}
						}
					}
				}
			}

			# endregion

			return Result;
		}

		#endregion

		#region --> getField_DateTime

		public DateTime getField_DateTime( Opportunity _Opportunity, string _FieldName )
		{
			# region --> register

			// FD

			MutableEntityFieldDescriptor _FieldDescriptor = getFieldDescriptor( _FieldName );

			// get results

			DateTime _Value = getField_DateTime( _Opportunity, _FieldDescriptor );

			# endregion
			# region --> get

			return _Value;

			# endregion
		}

		/// <summary>
		/// Returns `DateTime.MinValue` for a null opportunity, a null descriptor, a null or
		/// `DBNull` value, an unparseable string, or a value of another type. That is because `new
		/// DateTime()` equals `MinValue`.
		/// </summary>
		public DateTime getField_DateTime( Opportunity _Opportunity, MutableEntityFieldDescriptor _FieldDescriptor )
		{
			# region --> register

			DateTime Result = new DateTime();
			object _Value = new object();

			// validation

			bool v1 = _Opportunity != null;
			bool v2 = _FieldDescriptor != null;

			if( v1 && v2 )
			{
				_Value = _FieldDescriptor.GetValue( _Opportunity );

				bool v3 = _Value != DBNull.Value && _Value != null;

				if( v3 )
				{
					bool v4 = _Value.GetType() == typeof( DateTime );

					if( v4 )
					{
						Result = (DateTime)_Value;
					}
					else
					{
						bool __DtB = _Value.GetType() == typeof( string );
						if( __DtB )
						{
							// TRY TO "PARSE" OUT AS A STANDARD DATE

							DateTime __Dt;
							// Parses with the current culture, so the same text can give different
							// dates on machines with different settings.
							bool __HasData = DateTime.TryParse( _Value.ToString(), out __Dt );
							if( __HasData )
							{
								Result = __Dt;
							}
						}
					}
				}
				else
				{
					// This sets the same value as the default at the start, so callers have one
					// sentinel to test for every failure.
					Result = DateTime.MinValue;
				}
			}

			# endregion

			return Result;
		}

		#endregion
		#region --> getField_DateTimeN

		/// <summary>
		/// Looks up the descriptor by name and hands it to the descriptor overload, which decides
		/// what null means. Errors from the lookup are passed on unchanged.
		/// </summary>
		public DateTime? getField_DateTimeN( Opportunity _Opportunity, string _FieldName )
		{
			# region --> register

			// FD

			MutableEntityFieldDescriptor _FieldDescriptor = getFieldDescriptor( _FieldName );

			// get results

			DateTime? _Value = getField_DateTimeN( _Opportunity, _FieldDescriptor );

			# endregion
			# region --? get

			return _Value;

			# endregion
		}
		#endregion

		#endregion
	}
}
#pragma warning restore 109
