/*
 * Reads, writes and searches opportunity records and their product line items through the
 * inherited actfwk object. Loosely typed field values become DateTime, string, int, decimal or
 * bool, with fixed fallbacks such as DateTime.MinValue, empty text, null, zero or false. Product
 * fields are found by "Table.Column" or by display name: the name-taking members resolve a
 * descriptor first, throwing when none matches, and then call the descriptor overloads that do the
 * conversion. Product field writes all end in setField, which converts by the field's data type
 * and sends owner values to a user lookup but saves nothing, while creating a linked product line
 * calls Update. The other members cover opportunity user fields 1 to 8, the earliest note, lookups
 * by field, the first linked contact or company, sales process stages and status text.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Act.Shared.Collections;

namespace IxviVex
{
    /// <summary>
    /// Opportunity helper built on MutableEntities; it declares no fields of its own, so all state
    /// it relies on (actfwk, ac, getFieldDescriptor) comes from the base.
    /// </summary>
    public class Opportunities : MutableEntities
    {
        /// <summary>
        /// Binds the base to the opportunity record type together with the given library.
        /// </summary>
        public Opportunities(ActLibrary actLibrary) : base(actLibrary, Act.Framework.RecordType.Opportunity) { }
        /// <summary>
        /// Sums, over every product line of the opportunity, (Price - DiscountPrice) * Quantity.
        /// Example: lines (Price 100, DiscountPrice 80, Quantity 3) and (50, 50, 2) give 20×3 + 0×2
        /// = 60. A null opportunity, a null product list or an empty list all return 0, and a line
        /// whose DiscountPrice is above its Price lowers the total.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public decimal TotalDiscount(Act.Framework.Opportunities.Opportunity opportunity)
        {
            decimal t = 0;
            if (opportunity != null)
            {
                Act.Framework.CustomEntities.CustomEntityList<Act.Framework.Opportunities.OpportunityProduct> oiList = opportunity.GetProducts(null);
                if (oiList != null)
                {
                    if (oiList.Count > 0)
                    {
                        foreach (Act.Framework.Opportunities.OpportunityProduct oi in oiList)
                        {
                            t += (oi.Price - oi.DiscountPrice) * oi.Quantity;
                        }
                    }
                }
            }
            return t;
        }

        /// <summary>
        /// Looks up opportunities for a one-element ID array and returns the first element of the
        /// result as it comes back.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Act.Framework.Opportunities.Opportunity getOppportunity(Guid _ID)
        {
            Act.Framework.Opportunities.Opportunity p = actfwk.Opportunities.GetOpportunitiesByID(null, new Guid[] { _ID })[0];
            return p;
        }

        /// <summary>
        /// Resolves a product by name through the products manager; the direct cast lets a null
        /// result pass through, but a result of another type raises InvalidCastException.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Act.Framework.Opportunities.Product getProduct(string _Name)
        {
            Act.Framework.Opportunities.Product p = (Act.Framework.Opportunities.Product)actfwk.Products.GetProductByName(_Name);
            return p;
        }

        /// <summary>
        /// Item-number counterpart of getProduct, returned without cast or check.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Act.Framework.Opportunities.Product getProductByItemNumber(string _ItemNumber)
        {
            Act.Framework.Opportunities.Product p = actfwk.Products.GetProductByItemNumber(_ItemNumber);
            return p;
        }

        /// <summary>
        /// Searches the opportunity product manager's database field descriptors in order and
        /// returns the first one matching the name. A descriptor matches when its "Table.Column"
        /// equals the name exactly, or when its display name equals the name ignoring case (ToLower
        /// on both sides). Example: "T.C" matches a descriptor with TableName T and ColumnName C,
        /// but "t.c" does not unless that is also its display name. Null is never returned: no
        /// match, or any exception inside the scan, ends in the not-found exception below.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Act.Framework.CustomEntities.CustomEntityFieldDescriptor getOpportunityProductFieldDescriptor(string _FieldName)
        {
            try
            {
                //try to find field in Database field descriptors by table and column name or by display name
                Act.Framework.ComponentModel.DBFieldDescriptor[] dbFieldDescriptors = actfwk.Products.OpportunityProductManager.GetFieldDescriptors();
                for (int i = 0; i < dbFieldDescriptors.Length; i++)
                {
                    Act.Framework.ComponentModel.DBFieldDescriptor dbFieldDescriptor = dbFieldDescriptors[i];
                    // Both tests are applied to one descriptor before the next is examined, so an
                    // earlier descriptor matching by display name wins over a later one matching
                    // by column name.
                    bool match = (dbFieldDescriptor.TableName + "." + dbFieldDescriptor.ColumnName) == _FieldName;
                    if (match)
                    {
                        // A failed cast to the custom entity descriptor type is swallowed by the
                        // empty catch and reported as not found.
                        return (Act.Framework.CustomEntities.CustomEntityFieldDescriptor)dbFieldDescriptor;
                    }
                    else if (_FieldName.ToLower() == dbFieldDescriptor.DisplayName.ToLower())
                    {
                        return (Act.Framework.CustomEntities.CustomEntityFieldDescriptor)dbFieldDescriptor; //found database field
                    }
                }
            }
            catch
            {
            }
            // Reached both when nothing matched and when the catch swallowed an error, so the
            // message does not tell the two apart.
            throw new Exception(String.Format("Customfield:{0} not found in Act!", _FieldName));
        }

        /// <summary>
        /// Resolves names only through getSuperProductFieldDescriptor, so it shares that method's
        /// display-name-only matching and its exception on no match. The int, decimal and bool
        /// getters that take a name use this path, while the DateTime and string getters use
        /// getOpportunityProductFieldDescriptor instead.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Act.Framework.CustomEntities.CustomEntityFieldDescriptor getProductFieldDescriptor(string _FieldName)
        {
            //try super field descriptor
            Act.Framework.CustomEntities.CustomEntityFieldDescriptor p = getSuperProductFieldDescriptor(_FieldName);
            return p;

        }

        /// <summary>
        /// Matches the name against the display names of the opportunity product custom field
        /// descriptors, ignoring case and skipping descriptors whose display name is null; the
        /// first match is returned. Unlike getOpportunityProductFieldDescriptor, a "Table.Column"
        /// string does not match here. setProductField also resolves names through this method.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Act.Framework.CustomEntities.CustomEntityFieldDescriptor getSuperProductFieldDescriptor(string _FieldName)
        {
            try
            {
                Act.Framework.ComponentModel.DBFieldDescriptor[] dbFieldDescriptors = actfwk.Products.GetFieldDescriptors();

                //try to find field in custom field descriptors
                Act.Framework.CustomEntities.CustomEntityFieldDescriptor[] cfieldDescriptors = actfwk.Products.OpportunityProductManager.GetCustomEntityFieldDescriptors();
                for (int j = 0; j < cfieldDescriptors.Length; j++)
                {
                    Act.Framework.CustomEntities.CustomEntityFieldDescriptor cfDescriptor = cfieldDescriptors[j];
                    if ((cfDescriptor.DisplayName != null) && (_FieldName.ToLower() == cfDescriptor.DisplayName.ToLower()))
                    {
                        return (Act.Framework.CustomEntities.CustomEntityFieldDescriptor)cfDescriptor;  //found
                    }
                }
            }
            catch
            {
            }
            // Any failure in the scan ends here as well, including an error while fetching
            // descriptors or a null name, so callers get an exception and never a null.
            throw new Exception("Product Field: " + _FieldName + " not found in Act!");
        }

        /// <summary>
        /// Column-name counterpart: compares the name with each custom descriptor's "Table.Column",
        /// exactly and case-sensitively, and returns the first hit. Example: "T.C" finds the
        /// descriptor with TableName T and ColumnName C, but "t.c" does not. Display names are not
        /// consulted.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Act.Framework.CustomEntities.CustomEntityFieldDescriptor getProductFieldDescriptor_ByColumnName(string _FieldName)
        {
            try
            {
                //try to find field in custom field descriptors
                Act.Framework.CustomEntities.CustomEntityFieldDescriptor[] cfieldDescriptors = actfwk.Products.OpportunityProductManager.GetCustomEntityFieldDescriptors();
                for (int j = 0; j < cfieldDescriptors.Length; j++)
                {
                    Act.Framework.CustomEntities.CustomEntityFieldDescriptor cfDescriptor = cfieldDescriptors[j];
                    bool match = _FieldName == (cfDescriptor.TableName + "." + cfDescriptor.ColumnName);
                    if (match)
                    {
                        return cfDescriptor;  //found
                    }
                }
            }
            catch
            {
            }
            // Thrown on no match and on any swallowed error; a null name never matches and so also
            // lands here.
            throw new Exception(string.Format("ProductField: {0} not found in Act!", _FieldName));
        }

        /// <summary>
        /// Name overload that resolves through getOpportunityProductFieldDescriptor (column or
        /// display name). An unknown name therefore throws before any value is read, even when the
        /// product is null.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public DateTime getProductField_DateTime(Act.Framework.Opportunities.OpportunityProduct _OppProduct, string _FieldName)
        {
            Act.Framework.MutableEntities.MutableEntityFieldDescriptor fieldDescriptor = getOpportunityProductFieldDescriptor(_FieldName);
            DateTime result = getProductField_DateTime(_OppProduct, fieldDescriptor);
            return result;
        }

        /// <summary>
        /// Returns DateTime.MinValue as the "no date" marker for a null product, a null descriptor,
        /// a null or DBNull value, a value of any other type, or an unparseable string. MinValue is
        /// the only sign of a missing date.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public DateTime getProductField_DateTime(Act.Framework.Opportunities.OpportunityProduct _OppProduct, Act.Framework.MutableEntities.MutableEntityFieldDescriptor _FieldDescriptor)
        {
            DateTime result;
            Object fieldValue;
            if (_OppProduct != null)
            {
                if (_FieldDescriptor != null)
                {
                    fieldValue = _FieldDescriptor.GetValue(_OppProduct);

                    if ((fieldValue != null) && (fieldValue != System.DBNull.Value))
                    {
                        // The type test is exact: a boxed DateTime is returned as is, a string is
                        // parsed next, and every other type drops to MinValue.
                        if (fieldValue.GetType() == typeof(System.DateTime))
                        {
                            result = (DateTime)fieldValue;
                            return result;
                        }
                        else if (fieldValue.GetType() == typeof(string))
                        {
                            // try to parse string for datetime 
                            DateTime dateTime;
                            // DateTime.TryParse uses the current culture, so the day/month order
                            // of the text is read by the machine's settings; a failed parse falls
                            // through to MinValue.
                            bool parseOK = DateTime.TryParse(fieldValue.ToString(), out dateTime);
                            if (parseOK)
                            {
                                result = dateTime;
                                return result; // parsed
                            }
                        }
                    }
                    //else return DateTime.MinValue (default)
                } //else return DateTime.MinValue (default)
            } //else return DateTime.MinValue (default)
            result = DateTime.MinValue;
            return result;
        }

        /// <summary>
        /// Name overload with its own formatting. The descriptor is looked up through
        /// getOpportunityProductFieldDescriptor only when the product is non-null, so a null
        /// product returns empty even for an unknown name, while an unknown name with a product
        /// throws. Date fields honour _LongDateFormat. Unlike the descriptor overload, Time and
        /// DateTime fields get no special handling and come out through ToString().
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string getProductField_String(Act.Framework.Opportunities.OpportunityProduct _OppProduct, string _FieldName, bool _LongDateFormat = false)
        {
            string result;
            Object fieldValue;
            if (_OppProduct != null)
            {
                Act.Framework.CustomEntities.CustomEntityFieldDescriptor fd = getOpportunityProductFieldDescriptor(_FieldName);

                _FieldName = fd.DisplayName;

                fieldValue = fd.GetValue(_OppProduct);

                if ((fieldValue != null) && (fieldValue != System.DBNull.Value))
                {
                    // Date formatting needs both a date field type and an actual DateTime value; a
                    // date field holding a string takes the plain ToString branch.
                    if (((fd.ACTFieldType == Act.Framework.Database.FieldDataType.Date) || (fd.ACTFieldType == Act.Framework.Database.FieldDataType.FullNumericDate))
                        && (fieldValue.GetType() == typeof(System.DateTime)))
                    {
                        DateTime dtValue;
                        // With _LongDateFormat the "D" long date pattern is used, otherwise the
                        // short date pattern; both follow the current thread culture.
                        if (_LongDateFormat)
                        {
                            dtValue = (DateTime)fieldValue;
                            result = dtValue.ToString("D");
                        }
                        else
                        {
                            dtValue = (DateTime)fieldValue;
                            result = dtValue.ToShortDateString();
                        }
                    }
                    else if ((fd.ACTFieldType == Act.Framework.Database.FieldDataType.Currency)
                        && (fieldValue.GetType() == typeof(System.Decimal)))
                    {
                        decimal decNumber = (decimal)fieldValue;
                        // Currency decimals are forced to two places with no group separator:
                        // 1234.5 gives "1234.50", and the decimal mark follows the current
                        // culture.
                        result = decNumber.ToString("0.00");
                    }
                    else
                    {
                        result = fieldValue.ToString();
                    }
                }
                else
                {
                    // Null and DBNull give "" here and a null product gives String.Empty below;
                    // both are the same empty string.
                    result = "";
                }
            }
            else
            {
                result = String.Empty;
            }
            return result;
        }

        /// <summary>
        /// Formats through the descriptor overload of getProductField_String and then adapts line
        /// breaks for HTML. If the text contains Environment.NewLine, each one becomes
        /// "&lt;br/&gt;". Only when it contains none is every "LINE_BREAK" marker renamed to
        /// "HTML_LINE_BREAK". Example on Windows: "a\r\nb" becomes "a&lt;br/&gt;b" and
        /// "aLINE_BREAKb" becomes "aHTML_LINE_BREAKb". The new marker contains the old one, so
        /// passing a result through again adds a second HTML_ prefix.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string getProductField_StringHTML(Act.Framework.Opportunities.OpportunityProduct _OppProduct, Act.Framework.CustomEntities.CustomEntityFieldDescriptor _FieldDescriptor, string _StringFormat = null)
        {
            string result;
            string rtnS = getProductField_String(_OppProduct, _FieldDescriptor, _StringFormat);
            if (!String.IsNullOrEmpty(rtnS))
            {
                // On Windows Environment.NewLine is "\r\n", so text that holds only bare "\n"
                // breaks is not caught by this test.
                bool canContainNewLine = rtnS.Contains(Environment.NewLine);
                if (canContainNewLine)
                {
                    rtnS = rtnS.Replace(Environment.NewLine, "<br/>");
                }
                else if (rtnS.Contains("LINE_BREAK"))
                {
                    rtnS = rtnS.Replace("LINE_BREAK", "HTML_LINE_BREAK");
                }
            }
            result = rtnS;
            return result;
        }

        /// <summary>
        /// Descriptor overload used by the HTML variant. It formats by ACTFieldType when the
        /// runtime type of the value fits: Date and FullNumericDate give the short date, Time gives
        /// the short time, DateTime gives ToString() with date and time, and Currency decimals give
        /// "0.00". Anything else, including a date field holding text, goes through ToString(). A
        /// null product or descriptor, a null value and DBNull all return the empty string.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string getProductField_String(Act.Framework.Opportunities.OpportunityProduct _OppProduct, Act.Framework.CustomEntities.CustomEntityFieldDescriptor _FieldDescriptor, string _StringFormat = null)
        {
            string result;
            Object fieldValue;
            if ((_OppProduct != null) && (_FieldDescriptor != null))
            {
                fieldValue = _FieldDescriptor.GetValue(_OppProduct);

                if ((fieldValue != null) && (fieldValue != System.DBNull.Value))
                {
                    if (((_FieldDescriptor.ACTFieldType == Act.Framework.Database.FieldDataType.Date) || (_FieldDescriptor.ACTFieldType == Act.Framework.Database.FieldDataType.FullNumericDate))
                        && (fieldValue.GetType() == typeof(System.DateTime)))
                    {
                        DateTime dtValue = (DateTime)fieldValue;
                        result = dtValue.ToShortDateString();
                    }
                    else if ((_FieldDescriptor.ACTFieldType == Act.Framework.Database.FieldDataType.Time) && (fieldValue is DateTime))
                    {
                        DateTime dtValue = (DateTime)fieldValue;
                        result = dtValue.ToShortTimeString();
                    }
                    else if ((_FieldDescriptor.ACTFieldType == Act.Framework.Database.FieldDataType.DateTime) && (fieldValue is DateTime))
                    {
                        DateTime dtValue = (DateTime)fieldValue;
                        result = dtValue.ToString();
                    }
                    else if ((_FieldDescriptor.ACTFieldType == Act.Framework.Database.FieldDataType.Currency) 
                        && (fieldValue.GetType() == typeof(System.Decimal)))
                    {
                        // Example: 7 gives "7.00" and 0.5 gives "0.50", with the culture's decimal
                        // mark.
                        decimal decNumber = (decimal)fieldValue;
                        result = decNumber.ToString("0.00");
                    }
                    else // not date, time or currency
                    {
                        result = fieldValue.ToString();
                    }
                }
                else
                {
                    result = "";
                }
            }
            else
            {
                result = String.Empty;
            }
            return result;
        }

        /// <summary>
        /// Returns the stored value without conversion, so callers may receive DBNull.Value as well
        /// as null. Null is also returned when the product or the descriptor is missing.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Object getProductField(Act.Framework.Opportunities.OpportunityProduct _OppProduct, Act.Framework.CustomEntities.CustomEntityFieldDescriptor _FieldDescriptor)
        {
            Object result;
            if ((_OppProduct != null) && (_FieldDescriptor != null))
            {
                result = _FieldDescriptor.GetValue(_OppProduct);
            }
            else
            {
                result = null;
            }
            return result;
        }

        /// <summary>
        /// Resolves through getProductFieldDescriptor, which matches custom field display names
        /// only and throws if none matches, before the descriptor overload does the conversion.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public int? getProductField_IntN(Act.Framework.Opportunities.OpportunityProduct oppProduct, string fieldName)
        {
            int? result = getProductField_IntN(oppProduct, getProductFieldDescriptor(fieldName));
            return result;
        }

        /// <summary>
        /// Converts a field to int? in three steps. An Integer field holding an int is returned as
        /// is. A Currency or Double field holding a decimal is rounded with Convert.ToInt32. Any
        /// other non-null, non-DBNull value that is not a string or a DateTime is converted the
        /// same way. Null, DBNull, strings and dates give null, as does a missing product or
        /// descriptor. Convert.ToInt32 throws OverflowException outside the int range and
        /// InvalidCastException for types it cannot convert.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public int? getProductField_IntN(Act.Framework.Opportunities.OpportunityProduct _OppProduct, Act.Framework.CustomEntities.CustomEntityFieldDescriptor _FieldDescriptor)
        {
            int? result;
            if ((_OppProduct != null) && (_FieldDescriptor != null))
            {
                Object fieldValue = _FieldDescriptor.GetValue(_OppProduct);
                if (fieldValue != null)
                {
                    if ((_FieldDescriptor.ACTFieldType == Act.Framework.Database.FieldDataType.Integer) 
                        && (fieldValue is Int32))
                    {
                        result = (int)fieldValue;
                        return result;
                    }
                    if ((_FieldDescriptor.ACTFieldType == Act.Framework.Database.FieldDataType.Currency || _FieldDescriptor.ACTFieldType == Act.Framework.Database.FieldDataType.Double) 
                        && (fieldValue is decimal))
                    {
                        // Convert.ToInt32 on a decimal rounds halves to the nearest even integer:
                        // 2.5 gives 2, 3.5 gives 4 and 2.6 gives 3.
                        result = System.Convert.ToInt32(fieldValue);
                        return result;
                    }
                }
                // Any other number is converted to int, rounding as above; text, dates and
                // DBNull give null.
                result = ((fieldValue != null) && (fieldValue != System.DBNull.Value) && !(fieldValue is string) && !(fieldValue is DateTime)) ? (int?)System.Convert.ToInt32(fieldValue) : null;
                return result;
            }
            else
            {
                result = null;
            }
            return result;
        }

        /// <summary>
        /// Resolves by display name (exception if unknown), then uses the two-argument descriptor
        /// overload, so an empty stored value yields zero.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public decimal getProductField_Decimal(Act.Framework.Opportunities.OpportunityProduct _OppProduct, string _FieldName)
        {
            Act.Framework.CustomEntities.CustomEntityFieldDescriptor fieldDescriptor = getProductFieldDescriptor(_FieldName);
            decimal result = getProductField_Decimal(_OppProduct, fieldDescriptor);
            return result;
        }

        /// <summary>
        /// Also resolves by display name and calls the two-argument descriptor overload. That
        /// overload returns a plain decimal, so every returned result holds a value, with zero
        /// standing for empty.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public decimal? getProductField_DecimalN(Act.Framework.Opportunities.OpportunityProduct _OppProduct, string _FieldName)
        {
            Act.Framework.CustomEntities.CustomEntityFieldDescriptor fieldDescriptor = getProductFieldDescriptor(_FieldName);
            decimal? result = getProductField_Decimal(_OppProduct, fieldDescriptor);
            return result;
        }

        /// <summary>
        /// The resolved descriptor is never null because the lookup throws instead, so
        /// _DefaultValue comes back only when the product is null. An empty stored value yields
        /// zero, not the default.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public decimal getProductField_Decimal(Act.Framework.Opportunities.OpportunityProduct _OppProduct, string _FieldName, decimal _DefaultValue)
        {
            Act.Framework.CustomEntities.CustomEntityFieldDescriptor fieldDescriptor;
            decimal? value;
            fieldDescriptor = getProductFieldDescriptor(_FieldName);
            value = getProductField_Decimal(_OppProduct, fieldDescriptor, _DefaultValue);
            if (value.HasValue)
            {
                return value.Value;
            }
            return _DefaultValue;
        }

        /// <summary>
        /// Returns _DefaultValue only for a null product or descriptor. Once a value is read, a
        /// decimal in a Double or Currency field is returned unchanged. Other non-null, non-DBNull
        /// values go through Convert.ToDecimal, which throws for text that is not a number in the
        /// current culture. Null and DBNull give zero, not the default.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public decimal getProductField_Decimal(Act.Framework.Opportunities.OpportunityProduct _OppProduct, Act.Framework.CustomEntities.CustomEntityFieldDescriptor _FieldDescriptor, decimal _DefaultValue)
        {
            decimal result;
            Object fieldValue;
            if ((_OppProduct != null) && (_FieldDescriptor != null))
            {
                fieldValue = _FieldDescriptor.GetValue(_OppProduct);
                if (fieldValue != null)
                {
                    if ((_FieldDescriptor.ACTFieldType == Act.Framework.Database.FieldDataType.Double) 
                        && (fieldValue is decimal))
                    {
                        result = (decimal)fieldValue;
                        return result;
                    }

                    if (((_FieldDescriptor.ACTFieldType == Act.Framework.Database.FieldDataType.Currency) || (_FieldDescriptor.ACTFieldType == Act.Framework.Database.FieldDataType.Double))
                        && (fieldValue is decimal))
                    {
                        result = Convert.ToDecimal(fieldValue);
                        return result;
                    }
                }

                // field is null or of another type
                result = ((fieldValue != null) && (fieldValue != System.DBNull.Value)) ? Convert.ToDecimal(fieldValue) : Decimal.Zero;
                return result;
            }
            else
            {
                // _OppProduct is null or _FieldDescriptor is null
                result = _DefaultValue;
            }
            return result;
        }

        /// <summary>
        /// Same conversion as the overload above, with zero in place of a default: a null product
        /// or descriptor, a null value and DBNull all give Decimal.Zero. Example: a Double field
        /// holding 12.75m returns 12.75, and a field holding the string "8" returns 8 through
        /// Convert.ToDecimal.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public decimal getProductField_Decimal(Act.Framework.Opportunities.OpportunityProduct _OppProduct, Act.Framework.CustomEntities.CustomEntityFieldDescriptor _FieldDescriptor)
        {
            decimal result;
            Object fieldValue;

            if ((_OppProduct != null) && (_FieldDescriptor != null))
            {
                fieldValue = _FieldDescriptor.GetValue(_OppProduct);
                if (fieldValue != null)
                {
                    if ((_FieldDescriptor.ACTFieldType == Act.Framework.Database.FieldDataType.Double) 
                        && (fieldValue is decimal))
                    {
                        result = (decimal)fieldValue;
                        return result;
                    }

                    if (((_FieldDescriptor.ACTFieldType == Act.Framework.Database.FieldDataType.Currency) || (_FieldDescriptor.ACTFieldType == Act.Framework.Database.FieldDataType.Double))
                        && (fieldValue is decimal))
                    {
                        result = Convert.ToDecimal(fieldValue);
                        return result;
                    }
                }

                // field is null or of another type
                result = ((fieldValue != null) && (fieldValue != System.DBNull.Value)) ? Convert.ToDecimal(fieldValue) : Decimal.Zero;
                return result;
            }
            else // opportunity product is null or field descriptor is null
            {
                result = Decimal.Zero;
            }
            return result;
        }

        /// <summary>
        /// A null or empty name returns false without a lookup; otherwise the name is resolved by
        /// display name and an unknown name throws. A Boolean field holding a bool is returned
        /// directly. Any other value is parsed from its text with Boolean.TryParse, which accepts
        /// only "true" or "false" in any case, with surrounding whitespace allowed. So "True" reads
        /// as true, while "yes" or "1" read as false, even though setField stores "yes" as true.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool getProductField_Bool(Act.Framework.Opportunities.OpportunityProduct _OppProduct, string _FieldName)
        {
            Act.Framework.CustomEntities.CustomEntityFieldDescriptor fieldDescriptor;
            Object fieldValue;
            bool result;
            if (!String.IsNullOrEmpty(_FieldName))
            {
                fieldDescriptor = getProductFieldDescriptor(_FieldName);

                if ((fieldDescriptor != null) && (_OppProduct != null))
                {
                    fieldValue = fieldDescriptor.GetValue(_OppProduct);

                    if (fieldValue != null)
                    {
                        if ((fieldDescriptor.ACTFieldType == Act.Framework.Database.FieldDataType.Boolean) && (fieldValue is bool))
                        {
                            result = (bool)fieldValue;
                            return result;
                        }

                        // try to parse fieldValue for Bool type value
                        bool blnValue;
                        bool isValid = Boolean.TryParse(fieldValue.ToString(), out blnValue);
                        if (isValid)
                        {
                            result = blnValue;
                            return result;
                        }
                    }
                }
            }
            result = false;
            return result;
        }

        /// <summary>
        /// Descriptor overload with the same rules: a bool from a Boolean field, otherwise TryParse
        /// of the value's text, else false. DBNull's text is empty, so DBNull reads as false.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool getProductField_Bool(Act.Framework.Opportunities.OpportunityProduct _OppProduct, Act.Framework.CustomEntities.CustomEntityFieldDescriptor _FieldDescriptor)
        {
            Object fieldValue;
            bool result;
            if ((_FieldDescriptor != null) && (_OppProduct != null))
            {
                fieldValue = _FieldDescriptor.GetValue(_OppProduct);
                if (fieldValue != null)
                {
                    // Check to see if it is bool, if so, return
                    if ((_FieldDescriptor.ACTFieldType == Act.Framework.Database.FieldDataType.Boolean) && (fieldValue is bool))
                        return (bool)fieldValue;
                    bool isValid;
                    // try to parse fieldValue for Bool type value
                    if (Boolean.TryParse(fieldValue.ToString(), out isValid))
                    {
                        result = isValid;
                        return result;
                    }
                }

                // field is null or not boolean type
                result = false;
                return result;
            }
            return false;
        }

        /// <summary>
        /// Falls back to defaultValue whenever getProductField_IntN yields null, which covers
        /// empty, text and date values. An unknown field name still throws from the lookup instead
        /// of giving the default.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public int getProductField_Int(Act.Framework.Opportunities.OpportunityProduct oppProduct, string fieldname, int defaultValue)
        {
            int? result;
            result = getProductField_IntN(oppProduct, fieldname);
            if (result.HasValue)
            {
                return result.Value;
            }
            return defaultValue;
        }

        /// <summary>
        /// Descriptor counterpart: a null product or descriptor also produces the default, since
        /// getProductField_IntN returns null for both.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public int getProductField_Int(Act.Framework.Opportunities.OpportunityProduct _OppProduct, Act.Framework.CustomEntities.CustomEntityFieldDescriptor _FieldDescriptor, int _DefaultValue)
        {
            int? result;
            result = getProductField_IntN(_OppProduct, _FieldDescriptor);
            if (result.HasValue)
            {
                return result.Value;
            }
            return _DefaultValue;
        }



        /// <summary>
        /// Writes a value by field name. The exact lower-case name "owner" with a non-empty value
        /// is treated as a user name: the user found becomes record manager, and the method returns
        /// whether or not a user was found, so nothing else is written. Otherwise the name is
        /// resolved by display name through getSuperProductFieldDescriptor and the value goes to
        /// setField, with a null value replaced by "" so that the field is cleared. Any exception,
        /// including an unresolved name, is rethrown with the field name and the original message.
        /// No Update is called here.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void setProductField(Act.Framework.Opportunities.OpportunityProduct _Product, string _FieldName, Object _FieldValue)
        {
            try
            {
                // Is field name owner?

                bool isUserField = _FieldName == "owner";
                if (isUserField)
                {
                    // field has to be a username
                    if ((_FieldValue != null) && (!String.IsNullOrEmpty(_FieldValue.ToString())))
                    {
                        Act.Framework.Users.User u = ac.Users.getUser(null, _FieldValue.ToString(), false);
                        bool foundUser = u != null;
                        if (foundUser)
                        {
                            _Product.SetRecordManager(u);
                        }
                        // no need to continue
                        return;
                    }
                }

                Act.Framework.CustomEntities.CustomEntityFieldDescriptor fieldDescriptor = getSuperProductFieldDescriptor(_FieldName);
                bool foundFieldDescriptor = fieldDescriptor != null;
                if (foundFieldDescriptor)
                {
                    if (_FieldValue != null)
                    {
                        setField(_Product, fieldDescriptor, _FieldValue);
                    }
                    else
                    {
                        setField(_Product, fieldDescriptor, "");
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Field " + _FieldName + " could not be set with value: "+ ex.Message);
            }
            return;
        }

        /// <summary>
        /// Descriptor counterpart without the "owner" name check; setField itself still sends a
        /// field displayed as "Owner" to the user lookup. A null descriptor is ignored, a null
        /// value clears the field, and failures are rethrown with the original message text. No
        /// Update is called here.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void setProductField(Act.Framework.Opportunities.OpportunityProduct _Product, Act.Framework.CustomEntities.CustomEntityFieldDescriptor _FieldDescriptor, Object _FieldValue)
        {
            try
            {
                if (_FieldDescriptor != null)
                {
                    if (_FieldValue != null)
                    {
                        setField(_Product, _FieldDescriptor, _FieldValue);
                    }
                    else
                    {
                        setField(_Product, _FieldDescriptor, "");
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Opportunity Product field could not be set " + ex.Message);
            }
        }

        /// <summary>
        /// Central writer used by both setProductField overloads. A null descriptor does nothing. A
        /// null value, or one whose text is empty, clears the field by writing "". A field whose
        /// display name is exactly "Owner" is treated as a user name and sets the record manager
        /// when a user is found. All other fields are converted by ACTFieldType in the switch
        /// below, from the value's text except where its runtime type (int, decimal, double,
        /// DateTime) allows a direct store. Nothing is saved here.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void setField(Act.Framework.Opportunities.OpportunityProduct _Product, Act.Framework.CustomEntities.CustomEntityFieldDescriptor _FieldDescriptor, Object _FieldValue)
        {
            String fieldValue;
            Act.Framework.Users.User u;
            Act.Framework.Phones.PhoneNumberFieldDescriptor phoneNumberFieldDescriptor;
            String countryName;

            if (_FieldDescriptor == null)
            {
                return;
            }

            // The empty-text test runs before the owner test, so an empty value for the owner
            // field clears it through the descriptor instead of touching the record manager.
            if ((_FieldValue == null) || (_FieldValue.ToString() == String.Empty))
            {
                ((System.ComponentModel.PropertyDescriptor)_FieldDescriptor).SetValue(_Product, "");
                return;
            }

            fieldValue = _FieldValue.ToString();
            if (_FieldDescriptor.DisplayName == "Owner")
            {
                // lookup user
                u = ac.Users.getUser(null, fieldValue, false);
                bool hasUser = u != null;

                if (hasUser)
                {
                    _Product.SetRecordManager(u);
                }
                return;
            }

            switch (_FieldDescriptor.ACTFieldType)
            {
                // Boolean.TryParse accepts "true" or "false" in any case; failing that, "yes" in
                // any case stores true. Every other text, such as "no", "1" or "Y", stores false
                // instead of leaving the field unchanged.
                case Act.Framework.Database.FieldDataType.Boolean:
                    bool blnValue;
                    bool isValid = Boolean.TryParse(fieldValue, out blnValue);
                    if (isValid)
                    {
                        ((System.ComponentModel.PropertyDescriptor)_FieldDescriptor).SetValue(_Product, blnValue);
                    }
                    else if (fieldValue.ToLower() == "yes")
                    {
                        ((System.ComponentModel.PropertyDescriptor)_FieldDescriptor).SetValue(_Product, true);
                    }
                    else
                    {
                        ((System.ComponentModel.PropertyDescriptor)_FieldDescriptor).SetValue(_Product, false);
                    }
                    break;
                // Text types are cut to the Size of the field's StringSizeAttribute. Example: with
                // Size 10, "ABCDEFGHIJKL" (12 characters) is stored as "ABCDEFGHIJ", while a
                // 10-character value is stored whole. The text form is what gets stored, so a
                // number passed in is written as its ToString().
                case Act.Framework.Database.FieldDataType.Character:
                case Act.Framework.Database.FieldDataType.InitialCaps:
                case Act.Framework.Database.FieldDataType.LowerCase:
                case Act.Framework.Database.FieldDataType.UpperCase:
                    Act.Framework.MutableEntities.StringSizeAttribute stringLength;
                    stringLength = (Act.Framework.MutableEntities.StringSizeAttribute)_FieldDescriptor.Attributes[typeof(Act.Framework.MutableEntities.StringSizeAttribute)];
                    bool isTooLong = stringLength.Size < fieldValue.Length;
                    if (isTooLong)
                    {
                        //if string is longer than DB string length then only update str of size DB length
                        ((System.ComponentModel.PropertyDescriptor)_FieldDescriptor).SetValue(_Product, fieldValue.Substring(0, (int)stringLength.Size));
                    }
                    else
                    {
                        ((System.ComponentModel.PropertyDescriptor)_FieldDescriptor).SetValue(_Product, fieldValue);
                    }
                    break;
                // Integer fields: the literal "<empty>" clears the field. A boxed int equal to
                // int.MinValue or int.MaxValue also clears it, and other ints are stored as they
                // are. Any other value is taken as text: trailing '%' characters are trimmed, the
                // text is read with Convert.ToDecimal in the current culture, and the result is
                // cast to int, which truncates toward zero. So "12.7%" stores 12 and "-3.9" stores
                // -3, while non-numeric text throws FormatException out of setField.
                case Act.Framework.Database.FieldDataType.Integer:
                    if (fieldValue == "<empty>")
                    {
                        ((System.ComponentModel.PropertyDescriptor)_FieldDescriptor).SetValue(_Product, "");
                    }
                    else if (_FieldValue is int)
                    {
                        if (((int)_FieldValue == int.MinValue) || ((int)_FieldValue == int.MaxValue))
                        {
                            ((System.ComponentModel.PropertyDescriptor)_FieldDescriptor).SetValue(_Product, "");
                        }
                        else
                        {
                            ((System.ComponentModel.PropertyDescriptor)_FieldDescriptor).SetValue(_Product, _FieldValue);
                        }
                    }
                    else
                    {
                        ((System.ComponentModel.PropertyDescriptor)_FieldDescriptor).SetValue(_Product, (int)Convert.ToDecimal(fieldValue.TrimEnd('%')));
                    }
                    break;
                // Currency and Double fields: "<empty>" clears the field, a decimal is stored
                // directly, and a double is converted with Convert.ToDecimal. Any other value,
                // including a boxed int, is taken as text with every "%" and every upper-case
                // "YES" removed before Convert.ToDecimal. So "15%" stores 15 and "YES12" stores
                // 12, while lower-case "yes12" throws FormatException.
                case Act.Framework.Database.FieldDataType.Currency:
                case Act.Framework.Database.FieldDataType.Double:
                    if (fieldValue == "<empty>")
                    {
                        ((System.ComponentModel.PropertyDescriptor)_FieldDescriptor).SetValue(_Product, "");
                    }
                    else if (_FieldValue is decimal)
                    {
                        ((System.ComponentModel.PropertyDescriptor)_FieldDescriptor).SetValue(_Product, _FieldValue);
                    }
                    else if (_FieldValue is double)
                    {
                        ((System.ComponentModel.PropertyDescriptor)_FieldDescriptor).SetValue(_Product, Convert.ToDecimal(_FieldValue));
                    }
                    else
                    {
                        string percentString = fieldValue.Replace("%", "").Replace("YES", "").TrimEnd('%');
                        ((System.ComponentModel.PropertyDescriptor)_FieldDescriptor).SetValue(_Product, Convert.ToDecimal(percentString));
                    }
                    break;
                // Date-type fields: a DateTime other than MinValue is stored directly. A double or
                // decimal is read as an OLE Automation date, where the whole part counts days from
                // that format's epoch and the fraction is the time of day, so 0.5 stores noon of
                // the epoch day. Anything else, including DateTime.MinValue, goes as text to
                // ac.parseDate; the result is stored when it has a value, and the field is cleared
                // when it does not.
                case Act.Framework.Database.FieldDataType.Date:
                case Act.Framework.Database.FieldDataType.DateTime:
                case Act.Framework.Database.FieldDataType.FullNumericDate:
                    CultureInfo cultureInfo = new CultureInfo("en-US", true);

                    // Every exception in the date branch is swallowed, so a value that cannot be
                    // stored leaves the field as it was and the caller sees no error.
                    try
                    {
                        if ((_FieldValue is DateTime) && ((DateTime)_FieldValue != DateTime.MinValue))
                        {
                            ((System.ComponentModel.PropertyDescriptor)_FieldDescriptor).SetValue(_Product, _FieldValue);
                        }
                        else if (_FieldValue is double)
                        {
                            ((System.ComponentModel.PropertyDescriptor)_FieldDescriptor).SetValue(_Product, DateTime.FromOADate((double)_FieldValue));
                        }
                        else if (_FieldValue is decimal)
                        {
                            ((System.ComponentModel.PropertyDescriptor)_FieldDescriptor).SetValue(_Product, DateTime.FromOADate(Convert.ToDouble((decimal)_FieldValue)));
                        }
                        else
                        {
                            DateTime? t = ac.parseDate(fieldValue);
                            if (t.HasValue)
                            {
                                ((System.ComponentModel.PropertyDescriptor)_FieldDescriptor).SetValue(_Product, t.Value);
                            }
                            else
                            {
                                ((System.ComponentModel.PropertyDescriptor)_FieldDescriptor).SetValue(_Product, "");
                            }
                        }
                    }
                    catch
                    {
                    }

                    break;
                // Phone fields are written through a phone-specific descriptor fetched by this
                // field's "Table.Column" name, with the country name taken from the product
                // itself. The text is first passed to ac.formatPhone together with that country
                // name.
                case Act.Framework.Database.FieldDataType.PhoneNumber:
                    phoneNumberFieldDescriptor = actfwk.PhoneManager.GetPhoneNumberFieldDescriptor(_FieldDescriptor.TableName + "." + _FieldDescriptor.ColumnName);
                    countryName = actfwk.PhoneManager.CountryNameFromEntity(_Product);
                    ((System.ComponentModel.PropertyDescriptor)phoneNumberFieldDescriptor).SetValue(_Product, ac.formatPhone(fieldValue, countryName, false));
                    break;
                // Remaining field types receive the value's text unchanged.
                default:
                    ((System.ComponentModel.PropertyDescriptor)_FieldDescriptor).SetValue(_Product, fieldValue);
                    break;
            }
        }

        /// <summary>
        /// Short form with no item number and zero discount. Passing an opportunity links and saves
        /// the new line; with no opportunity the item is returned unsaved and unlinked.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Act.Framework.Opportunities.OpportunityProduct new_OpportunityProduct(string _Name, decimal _Cost, decimal _Price, decimal _Quantity, Act.Framework.Opportunities.Opportunity opportunity = null)
        {
            return new_OpportunityProduct(_Name, "", _Cost, _Price, _Quantity, 0, opportunity);
        }

        /// <summary>
        /// Creates a product line through the opportunity product manager and fills in name, item
        /// number, cost, price, quantity and discount. The line is linked to an opportunity and
        /// saved with Update only when one is given. Without one, the caller must link it and call
        /// Update, as the seven-argument add_OpportunityProduct does.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Act.Framework.Opportunities.OpportunityProduct new_OpportunityProduct(string _Name, string _ItemNumber, decimal _Cost, decimal _Price, decimal _Quantity, decimal _Discount, Act.Framework.Opportunities.Opportunity opportunity = null)
        {
            Act.Framework.Opportunities.OpportunityProduct item = actfwk.Products.OpportunityProductManager.CreateCustomEntity();

            item.Name = _Name;
            item.ItemNumber = _ItemNumber;
            item.Cost = _Cost;
            item.Price = _Price;
            item.Quantity = _Quantity;
            item.Discount = _Discount;

            if (opportunity != null)
            {
                item.SetOpportunities(actfwk.Opportunities.GetOpportunityAsOpportunityList(opportunity)); //associate product line item to opportunity
                item.Update();
            }

            return item;
        }

        /// <summary>
        /// Convenience overload with an empty item number that goes through the retrying overload
        /// below.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Act.Framework.Opportunities.OpportunityProduct add_OpportunityProduct(Act.Framework.Opportunities.Opportunity _Opp, string _Name,
            decimal _Cost, decimal _Price, decimal _Quantity)
        {
            return add_OpportunityProduct(_Opp, _Name, "", _Cost, _Price, _Quantity);
        }

        /// <summary>
        /// Tries the full add, with zero discount, up to five times, and each attempt creates a
        /// fresh product line. After each of the first four failures an error box is shown and the
        /// same arguments are tried again. After the fifth failure a final box is shown and null is
        /// returned. Example: if every attempt throws, boxes appear at trialCount 1, 2, 3 and 4
        /// (retry) and at 5 (give up).
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Act.Framework.Opportunities.OpportunityProduct add_OpportunityProduct(Act.Framework.Opportunities.Opportunity _Opp, string _Name,
            string _ItemNumber, decimal _Cost, decimal _Price, decimal _Quantity)
        {
            int trialCount = 0;
            do
            {
                try
                {
                    return add_OpportunityProduct(_Opp, _Name, _ItemNumber, _Cost, _Price, _Quantity, 0);
                }
                catch (Exception ex)
                {
                    trialCount++;
                    if (trialCount < 5)
                    {
                        // MessageBox.Show blocks until the user closes it, so every failed attempt
                        // pauses this call for user input.
                        MessageBox.Show(String.Format(@"Attempting to save product : {0}", ex.Message), "Act! SmartAddress", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        continue;
                    }
                    else
                    {
                        MessageBox.Show(String.Format(@"Opportunity product could not be saved : {0}", ex.Message), "Act! SmartAddress", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        break;
                    }

                }
            } while (trialCount < 5);
            return null;
        }

        /// <summary>
        /// Discount-taking overload with an empty item number. It calls the full add once, with no
        /// retry and no message box, so failures reach the caller.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Act.Framework.Opportunities.OpportunityProduct add_OpportunityProduct(Act.Framework.Opportunities.Opportunity _Opp, string _Name,
            decimal _Cost, decimal _Price, decimal _Quantity, decimal _Discount)
        {
            return add_OpportunityProduct(_Opp, _Name, "", _Cost, _Price, _Quantity, _Discount);
        }

        /// <summary>
        /// Creates the line unlinked through the short new_OpportunityProduct, then links it to
        /// _Opp. It overwrites the zero discount and the empty item number set during creation and
        /// saves everything with one Update.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Act.Framework.Opportunities.OpportunityProduct add_OpportunityProduct(Act.Framework.Opportunities.Opportunity _Opp, string _Name,
            string _ItemNumber, decimal _Cost, decimal _Price, decimal _Quantity, decimal _Discount)
        {
            Act.Framework.Opportunities.OpportunityProduct s;
            // created product here
            s = new_OpportunityProduct(_Name, _Cost, _Price, _Quantity);

            //associate product to opportunity
            s.SetOpportunities(this.actfwk.Opportunities.GetOpportunityAsOpportunityList(_Opp));

            s.Discount = _Discount;

            s.ItemNumber = _ItemNumber;
            s.Update();

            //done so return
            return s;
        }

        /// <summary>
        /// Maps user field numbers 1 to 8 to the opportunity's User1 to User8 properties. Any other
        /// number, such as 0 or 9, gives null, which the typed getters turn into their fallback.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private Object getUserFieldValue(Act.Framework.Opportunities.Opportunity _Opportunity, int _UserFieldNumber)
        {
            Object result;
            switch (_UserFieldNumber)
            {
                case 1:
                    result = _Opportunity.User1;
                    break;
                case 2:
                    result = _Opportunity.User2;
                    break;
                case 3:
                    result = _Opportunity.User3;
                    break;
                case 4:
                    result = _Opportunity.User4;
                    break;
                case 5:
                    result = _Opportunity.User5;
                    break;
                case 6:
                    result = _Opportunity.User6;
                    break;
                case 7:
                    result = _Opportunity.User7;
                    break;
                case 8:
                    result = _Opportunity.User8;
                    break;
                default:
                    result = null;
                    break;
            }
            return result;
        }

        /// <summary>
        /// Returns the user field only when its runtime type is exactly decimal. A null value, a
        /// field number outside 1 to 8, or a value of another type, such as a double or numeric
        /// text, gives zero.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public decimal getUserField_Decimal(Act.Framework.Opportunities.Opportunity _Opportunity, int _UserFieldNumber)
        {
            Object fieldValue = getUserFieldValue(_Opportunity, _UserFieldNumber);
            decimal result;

            if ((fieldValue != null) && (fieldValue.GetType() == typeof(System.Decimal)))
            {
                result = (decimal)fieldValue;
            }
            else
            {
                result = Decimal.Zero;
            }
            return result;

        }

        /// <summary>
        /// Returns a stored DateTime, or a string that DateTime.TryParse reads in the current
        /// culture. Everything else, including field numbers outside 1 to 8 and unparseable text,
        /// gives DateTime.MinValue.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public DateTime getUserField_DateTime(Act.Framework.Opportunities.Opportunity _Opportunity, int _UserFieldNumber)
        {
            Object fieldValue = getUserFieldValue(_Opportunity, _UserFieldNumber);
            DateTime result;
            if ((fieldValue != null) && (fieldValue.GetType() == typeof(System.DateTime)))
            {
                result = (DateTime)fieldValue;
                return result;
            }
            else if ((fieldValue != null) && (fieldValue.GetType() == typeof(string)))
            {

                DateTime dtValue;
                bool isValid = DateTime.TryParse(fieldValue.ToString(), out dtValue);
                if (isValid)
                {
                    result = dtValue;
                    return result;
                }
            }
            result = DateTime.MinValue;
            return result;
        }

        /// <summary>
        /// Assigns the value to User1 to User8 by number and ignores any other number without
        /// error. No Update is called here, so the caller has to save the opportunity.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void setUserField(Act.Framework.Opportunities.Opportunity _Opportunity, int _UserFieldNumber, Object _FieldValue)
        {
            switch (_UserFieldNumber)
            {
                case 1:
                    _Opportunity.User1 = _FieldValue;
                    break;
                case 2:
                    _Opportunity.User2 = _FieldValue;
                    break;
                case 3:
                    _Opportunity.User3 = _FieldValue;
                    break;
                case 4:
                    _Opportunity.User4 = _FieldValue;
                    break;
                case 5:
                    _Opportunity.User5 = _FieldValue;
                    break;
                case 6:
                    _Opportunity.User6 = _FieldValue;
                    break;
                case 7:
                    _Opportunity.User7 = _FieldValue;
                    break;
                case 8:
                    _Opportunity.User8 = _FieldValue;
                    break;
            }
        }

        /// <summary>
        /// Returns the text of the opportunity's earliest note: notes are fetched sorted by Date
        /// ascending, the first is taken, and its NoteText is passed through
        /// Converters.ToPlainText. An opportunity with no notes gives string.Empty.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string GetDetailsText(Act.Framework.Opportunities.Opportunity opportunity)
        {
            // get notes sorted by date
            Act.Framework.Notes.NoteSortCriteria[] noteSortCriteria = new Act.Framework.Notes.NoteSortCriteria[] { new Act.Framework.Notes.NoteSortCriteria(
                new Act.Framework.Notes.NoteFieldDescriptor(Act.Framework.Notes.NoteField.Date), System.ComponentModel.ListSortDirection.Ascending) };

            Act.Framework.Notes.NoteList notes = null;
            if (notes == null)
            {
                notes = actfwk.Notes.GetNotes(noteSortCriteria, opportunity, null, /*reload*/ false);
            }
            bool haveNotes = notes != null;
            if (haveNotes)
                haveNotes = notes.Count != 0;
            if (haveNotes)
            {
                string rtnString = Converters.ToPlainText(((Act.Framework.Notes.Note)notes[0]).NoteText);
                return rtnString;
            }
            return string.Empty;
        }

        /// <summary>
        /// Same fetch and ordering as GetDetailsText, but returns the earliest Note object itself,
        /// or null when the opportunity has no notes.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Act.Framework.Notes.Note GetDetailsNote(Act.Framework.Opportunities.Opportunity opportunity)
        {
            // get notes sorted by date
            Act.Framework.Notes.NoteSortCriteria[] noteSortCriteria = new Act.Framework.Notes.NoteSortCriteria[] { new Act.Framework.Notes.NoteSortCriteria(
                new Act.Framework.Notes.NoteFieldDescriptor(Act.Framework.Notes.NoteField.Date), System.ComponentModel.ListSortDirection.Ascending) };

            Act.Framework.Notes.NoteList notes = null;
            if (notes == null)
            {
                notes = actfwk.Notes.GetNotes(noteSortCriteria, opportunity, null, /*reload*/ false);
            }
            bool haveNotes = notes != null;
            if (haveNotes)
                haveNotes = ((Act.Shared.Collections.DataList<Act.Shared.Collections.IData>)notes).Count != 0;
            if (haveNotes)
            {
                return (Act.Framework.Notes.Note)notes[0];
            }
            return null;
        }

        /// <summary>
        /// Adds a saved history note to the opportunity. When no date is given, the current local
        /// time (DateTime.Now) is used. The note gets the LeadHistoryOpp system type, is linked
        /// only to this opportunity, carries the current user's ID in both user arguments, and is
        /// saved by Update.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void AddDetailsNote(Act.Framework.Opportunities.Opportunity opportunity, string noteDetails, DateTime? noteDateTime = null)
        {
            if (!noteDateTime.HasValue)
            {
                noteDateTime = DateTime.Now;
            }

            //create a new opportunity list and add the opportunity to it.
            Act.Framework.Opportunities.OpportunityList opportunityList = actfwk.Opportunities.GetOpportunityAsOpportunityList(opportunity);

            //use the default history type.
            Act.Framework.Notes.NoteType noteType = new Act.Framework.Notes.NoteType(Act.Framework.Notes.SystemNoteType.LeadHistoryOpp);

            //add a note
            Act.Framework.Notes.Note note = actfwk.Notes.CreateNote(noteType, noteDetails, (DateTime)noteDateTime,
                                            false, null, null, null, opportunityList, null, actfwk.CurrentUser.ID, actfwk.CurrentUser.ID);
            note.Update();

        }

        /// <summary>
        /// Finds opportunities whose modified-date field, resolved by the display name given here,
        /// is on or after _EditDate, using a single-criterion lookup. The date goes in as
        /// _EditDate.ToString(), so its text format follows the current culture. Returns null when
        /// the field descriptor is not found.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Act.Framework.Opportunities.OpportunityList getOpportunitiesEditedAfter(DateTime _EditDate)
        {
            Act.Framework.MutableEntities.MutableEntityFieldDescriptor dateField = getFieldDescriptor("XAct Modified Date");
            if (dateField != null)
            {
                Act.Framework.Lookups.Criteria[] criteria = new Act.Framework.Lookups.Criteria[1] { new Act.Framework.Lookups.Criteria(Act.Framework.Lookups.LogicalOperator.And, 0, 0,
                    actfwk.Lookups.GetCriteriaColumn(dateField), Act.Framework.Lookups.OperatorEnum.GreaterThanOrEqual, _EditDate.ToString()) };

                return ((Act.Framework.Lookups.OpportunityLookup)actfwk.Lookups.LookupOpportunitiesReplace(criteria)).GetOpportunities(null);
            }
            return null;
        }

        /// <summary>
        /// Name overload: resolves the search field through the inherited getFieldDescriptor and
        /// delegates, so a null descriptor makes the result null.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Act.Framework.Opportunities.OpportunityList getOpportunitiesByField(String _SearchFieldName, Object _SearchValue)
        {
            Act.Framework.MutableEntities.MutableEntityFieldDescriptor searchField = getFieldDescriptor(_SearchFieldName);
            Act.Framework.Opportunities.OpportunityList rtnOLst = getOpportunitiesByField(searchField, _SearchValue);
            return rtnOLst;
        }

        /// <summary>
        /// Runs one Contains criterion on the field with the given value and returns the matches
        /// ordered by SortByCreateDate, oldest first. Contains allows partial matches: searching
        /// "abc" also finds a value of "xabcx". Returns null when no descriptor is given.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Act.Framework.Opportunities.OpportunityList getOpportunitiesByField(Act.Framework.MutableEntities.MutableEntityFieldDescriptor _SearchField, Object _SearchValue)
        {
            if (_SearchField != null)
            {
                Act.Framework.Lookups.Criteria[] criteria = new Act.Framework.Lookups.Criteria[1] {
                    new Act.Framework.Lookups.Criteria(Act.Framework.Lookups.LogicalOperator.And, 0, 0,
                    ((Act.Framework.Lookups.LookupManager)actfwk.Lookups).GetCriteriaColumn(_SearchField), Act.Framework.Lookups.OperatorEnum.Contains, _SearchValue) };

                Act.Framework.Opportunities.OpportunityList foundOpportunities = ((Act.Framework.Lookups.OpportunityLookup)actfwk.Lookups.LookupOpportunitiesReplace(criteria)).GetOpportunities(SortByCreateDate);
                return foundOpportunities;
            }
            return null;
        }

        /// <summary>
        /// Builds a one-element ascending sort on the field resolved by name; the descriptor is
        /// passed along as resolved, without a null check.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public SortCriteria[] SortByField(String _FieldName)
        {
            Act.Shared.Collections.SortCriteria[] sortCriteria = new SortCriteria[1] { new SortCriteria(getFieldDescriptor(_FieldName), System.ComponentModel.ListSortDirection.Ascending) };
            return sortCriteria;
        }

        /// <summary>
        /// Builds a new ascending sort on the "Create Date" field each time it is read, so every
        /// caller gets its own array.
        /// </summary>
        public SortCriteria[] SortByCreateDate
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                Act.Shared.Collections.SortCriteria[] sortCriteria = new SortCriteria[1] { new SortCriteria(getFieldDescriptor("Create Date"), System.ComponentModel.ListSortDirection.Ascending) };
                return sortCriteria;
            }
        }

        /// <summary>
        /// Returns the first contact linked to the opportunity, in the order given by
        /// ac.Contacts.SortBy_ContactName, or null when the list is null or empty.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Act.Framework.Contacts.Contact getContact(Act.Framework.Opportunities.Opportunity _Opportunity)
        {
            Act.Framework.Contacts.Contact rtnC;
            // lookup multiple
            Act.Framework.Contacts.ContactList oCLst = _Opportunity.GetContacts(ac.Contacts.SortBy_ContactName);
            if (oCLst != null)
            {
                if (oCLst.Count > 0)
                {
                    rtnC = (Act.Framework.Contacts.Contact)oCLst[0];
                    return rtnC; // return first Contact
                }
            }
            rtnC = null;
            return rtnC;
        }

        /// <summary>
        /// Company counterpart of getContact: first linked company in the order of
        /// ac.Companies.SortBy_CompanyName, or null when the list is null or empty.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Act.Framework.Companies.Company getCompany(Act.Framework.Opportunities.Opportunity _Opportunity)
        {
            Act.Framework.Companies.Company rtnCmp;
            Act.Framework.Companies.CompanyList cmpLst = (Act.Framework.Companies.CompanyList)_Opportunity.GetCompanies(ac.Companies.SortBy_CompanyName);
            if (cmpLst != null)
            {
                if (((Act.Shared.Collections.DataList<Act.Shared.Collections.IData>)cmpLst).Count > 0)
                {
                    rtnCmp = (Act.Framework.Companies.Company)cmpLst[0];
                    return rtnCmp;
                }
            }
            rtnCmp = null;
            return rtnCmp;
        }

        #region Sales Stage Methods

        /// <summary>
        /// Searches only the active sales processes and compares each process name, trimmed of
        /// surrounding whitespace, with processName exactly and case-sensitively; processName
        /// itself is not trimmed. Example: a process stored as "Sales " matches "Sales", but "
        /// Sales" as the argument matches nothing. Throws if no active process matches.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Act.Framework.Opportunities.Process GetProcess(string processName)
        {
            Act.Framework.Opportunities.Process[] processes = actfwk.StageManager.ActiveProcesses;
            for (int i = 0; i < processes.Length; i++)
            {
                Act.Framework.Opportunities.Process process = processes[i];
                bool isMatch = process.Name.Trim() == processName;
                if (isMatch)
                {
                    return process;
                }
            }

            throw new Exception(string.Format("Process {0} does not exist!", processName));
        }

        /// <summary>
        /// Parses "Process/Stage" text: the part before the first '/' is the process name, and the
        /// part after it, up to any next '/', is the stage name. Example: "Sales/Qualify/extra"
        /// looks up stage "Qualify" of process "Sales" and ignores the extra part. Text without '/'
        /// returns null, and a name that does not resolve throws from the lookups below.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Act.Framework.Opportunities.Stage GetStage(string processStageNames)
        {
            string[] ps;
            Act.Framework.Opportunities.Stage s;

            ps = processStageNames.Split('/');
            if (ps.Length > 1)
            {
                s = GetStage(ps[0], ps[1]);
            }
            else
            {
                s = null;
            }
            return s;
        }

        /// <summary>
        /// Resolves the process first, so an unknown process throws before any stage is searched.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Act.Framework.Opportunities.Stage GetStage(string processName, string stageName)
        {
            Act.Framework.Opportunities.Process p = GetProcess(processName);
            Act.Framework.Opportunities.Stage s = GetStage(p, stageName);
            return s;
        }

        /// <summary>
        /// Compares stage names exactly and case-sensitively, in the order of process.Stages; the
        /// first match wins and no match throws.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Act.Framework.Opportunities.Stage GetStage(Act.Framework.Opportunities.Process process, string stageName)
        {
            bool isMatch;
            Act.Framework.Opportunities.Stage[] stage = process.Stages;

            for (int i = 0; i < stage.Length; i++)
            {
                Act.Framework.Opportunities.Stage s = stage[i];
                isMatch = s.Name == stageName;
                if (isMatch)
                {
                    return s;
                }
            }
            throw new Exception(string.Format("Process {0} does not exist!", process.Name, stageName));
        }

        /// <summary>
        /// Resolves the process by name, then finds the stage by its number; either lookup can
        /// throw.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Act.Framework.Opportunities.Stage GetStage(string processName, int stageNumber)
        {
            Act.Framework.Opportunities.Process p;
            Act.Framework.Opportunities.Stage s;

            p = GetProcess(processName);
            s = GetStage(p, stageNumber);

            return s;
        }

        /// <summary>
        /// Matches on Stage.Number in the order of process.Stages; the first match wins, and an
        /// unknown number throws with both the stage number and the process name in the message.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Act.Framework.Opportunities.Stage GetStage(Act.Framework.Opportunities.Process process, int stageNumber)
        {
            bool isMatch;
            Act.Framework.Opportunities.Stage[] stage = process.Stages;

            for (int i = 0; i < stage.Length; i++)
            {
                Act.Framework.Opportunities.Stage s = stage[i];
                isMatch = s.Number == stageNumber;
                if (isMatch)
                {
                    return s;
                }
            }
            throw new Exception(string.Format("Stage number {1} in sales process {0} does not exist!", process.Name, stageNumber));
        }

        #endregion

        #region Status Methods

        /// <summary>
        /// Maps 0 to "Open", 1 to "Won", 2 to "Lost" and 3 to "Closed", and any other number to "".
        /// These are the strings GetOpportunityStatus recognises, so each of the four maps back to
        /// its matching status.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public String StatusNumberToString(Int32 statusNumber)
        {
            switch (statusNumber)
            {
                case 0:
                    return "Open";
                case 1:
                    return "Won";
                case 2:
                    return "Lost";
                case 3:
                    return "Closed";
                default:
                    return "";
            }
        }

        /// <summary>
        /// Exact, case-sensitive mapping of "Lost", "Won" and "Closed" to their statuses. "Open",
        /// an empty string, a null string, other text and different casing such as "won" all give
        /// Open.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Act.Framework.Opportunities.OpportunityStatus GetOpportunityStatus(String statusString)
        {
            switch (statusString)
            {
                case "Lost":
                    return Act.Framework.Opportunities.OpportunityStatus.ClosedLost;
                case "Won":
                    return Act.Framework.Opportunities.OpportunityStatus.ClosedWon;
                case "Closed":
                    return Act.Framework.Opportunities.OpportunityStatus.Closed;
                case "Open":
                default:
                    return Act.Framework.Opportunities.OpportunityStatus.Open;
            }
        }

        #endregion

    }
}
