using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;

using Act.UI;
using Act.Framework;

using Act.Framework.Contacts;
using Act.Framework.Companies;
using Act.Framework.Groups;
using Act.Framework.Opportunities;
using Act.Framework.Users;
using Act.Framework.Lookups;
using Act.Framework.MutableEntities;
using Act.Framework.ComponentModel;
using Act.Framework.Database;
using Act.Framework.Notes;
using Act.Framework.Teams;
using Act.Framework.CustomEntities;
using Act.Framework.SupplementalFiles;
using IxviVex;
using Act.Shared.Collections;

namespace IxviVex
{
    /// <summary>
    /// Every method works through the framework and application taken from the ActClass2 passed in.
    /// Apart from the New-button handler, the class keeps no state of its own between calls.
    /// </summary>
    public class ActClass_Opportunities
    {
        /// <summary>
        /// Back reference for helpers outside this class: user lookup by display name, date
        /// parsing, phone formatting, rich-text removal, and the contact and company sort orders.
        /// </summary>
        ActClass2 ActClass2;
        ActFramework actfw;
        ActApplication actapp;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public ActClass_Opportunities(ActClass2 _ActClass2)
        {
            ActClass2 = _ActClass2;
            // The framework and application are read once here, so this instance keeps the
            // references it saw at construction even if ActClass2 later exposes different ones.
            actfw = ActClass2.Framework;
            actapp = ActClass2.actapp;
        }

        /// <summary>
        /// Summation of discounts of every Product in the Opportunity
        /// </summary>
        /// <returns>the sum of all discounts</returns>
        public decimal TotalDiscount(Opportunity OPP)
        {
            decimal discount = 0;
            // A null opportunity, a null product list and an empty product list all give 0.
            if (OPP != null)
            {
                // The sort array is null because the order of products does not change a sum.
                CustomEntityList<OpportunityProduct> prods = OPP.GetProducts((SortCriteria[])null);
                if (prods != null && prods.Count > 0)
                {
                    foreach (OpportunityProduct prod in prods)
                    {
                        // Each line adds the per-unit gap between list price and discounted price,
                        // times the quantity. Price 100, DiscountPrice 90 and Quantity 3 adds 30.
                        // A DiscountPrice above Price makes the line negative and lowers the
                        // total.
                        discount += (prod.Price - prod.DiscountPrice) * prod.Quantity;
                    }
                }
            }
            return discount;
        }



        /// <summary>
        /// Get Opportunity by ID
        /// </summary>
        public Opportunity getOppportunity(Guid _ID)
        {
            // The ID is wrapped in a one-element array and the first entry of the result is taken,
            // so the caller gets one opportunity rather than a list.
            Opportunity RET = actfw.Opportunities.GetOpportunitiesByID(null, new Guid[1] { _ID })[0];
            return RET;
        }

        /// <summary>
        /// USE THIS EVERYWHERE
        /// Get Product by name
        /// </summary>
        public Product getProduct(string _Name)
        {
            // Pass-through to the framework's name lookup; whatever the framework returns for the
            // name reaches the caller unchanged.
            Product RET = actfw.Products.GetProductByName(_Name);
            return RET;
        }

        /// <summary>
        /// regardless the item number should be allways unique
        /// </summary>
        public Product getProductByItemNumber(string _ItemNumber) {
            // Pass-through to the framework's item-number lookup, returning its result as is.
            Product RET = actfw.Products.GetProductByItemNumber(_ItemNumber);
            return RET;
        }


        /// <summary>
        /// DO NOT USE
        /// Get a standard Opportunity field descriptor
        /// </summary>
        public MutableEntityFieldDescriptor getFieldDescriptor_ByDisplayName(string _FieldName)
        {
            // A dotted name is treated as a table.column reference and sent straight to the
            // framework. The case of the second character picks between the overload taking a
            // boolean and the physical-name lookup. Exceptions from either call reach the caller,
            // unlike in getFieldDescriptor.
            if (_FieldName.IndexOf(".") > -1)
            {
                if (Char.IsUpper(_FieldName[1]))
                {
                    return actfw.Opportunities.GetMutableEntityFieldDescriptor(_FieldName, true);
                }
                else
                {
                    return actfw.Opportunities.GetMutableEntityFieldDescriptor(_FieldName, FieldNameType.PhysicalName);
                }
            }
            else
            {
                // An undotted name is matched against display names first, ignoring case, so "opp.
                // status" finds a field displayed as "Opp. Status". The alias lookup is tried only
                // when no display name matches.
                DBFieldDescriptor[] fields = actfw.Opportunities.GetFieldDescriptors();
                foreach (DBFieldDescriptor field in fields)
                {
                    if (_FieldName.ToLower() == field.DisplayName.ToLower())
                    {
                        return (MutableEntityFieldDescriptor)field;
                    }
                }

                // A failing alias lookup is swallowed so that the method ends with its own
                // not-found exception instead.
                try {
                    MutableEntityFieldDescriptor f = actfw.Opportunities.GetMutableEntityFieldDescriptor(_FieldName, FieldNameType.Alias);
                    if (f != null) {
                        return f;
                    }
                }
                catch {
                }

                throw new Exception(String.Format("There is no field with the name '{0}'.", _FieldName));
            }
        }


        /// <summary>
        /// USE THIS EVERYWHERE
        /// Get a standard Opportunity field descriptor
        /// This also support primary table fields and prepends the field name as table.field
        /// </summary>
        public MutableEntityFieldDescriptor getFieldDescriptor(string _FieldName, bool SEARCH_ALIAS = true)
        {
            // Resolution order: a dotted name through the framework, then the alias when
            // SEARCH_ALIAS is true, then a scan. An exception in either of the first two steps
            // only moves on to the next step. The scan throws when nothing matches, so null comes
            // back only when the dotted lookup itself returns null.
            try
            {
                if (_FieldName.IndexOf(".") > -1)
                {
                    // The case of the second character selects the framework overload. Either
                    // result is returned as is, so a dotted lookup that returns null ends
                    // resolution with null instead of falling through to the alias and scan steps.
                    if (Char.IsUpper(_FieldName[1]))
                    {
                        return actfw.Opportunities.GetMutableEntityFieldDescriptor(_FieldName, true);
                    }
                    else
                    {
                        return actfw.Opportunities.GetMutableEntityFieldDescriptor(_FieldName, FieldNameType.PhysicalName);
                    }
                }
            }
            catch
            {
            }

            // With SEARCH_ALIAS false, the alias step is skipped and the name goes straight to the
            // field scan.
            if (SEARCH_ALIAS) {
                try {
                    MutableEntityFieldDescriptor f = actfw.Opportunities.GetMutableEntityFieldDescriptor(_FieldName, FieldNameType.Alias);
                    if (f != null) {
                        return f;
                    }
                }
                catch {
                }
            }

            DBFieldDescriptor[] fields = actfw.Opportunities.GetFieldDescriptors();
            foreach (DBFieldDescriptor field in fields)
            {
                // A field matches on its display name or on its TABLE.COLUMN text, both ignoring
                // case. Because both sides are upper-cased, "t.c" matches table "T" and column "C"
                // even when the dotted lookup above threw.
                if (_FieldName.ToLower() == field.DisplayName.ToLower() || String.Format("{0}.{1}", field.TableName, field.ColumnName).ToUpper() == _FieldName.ToUpper())
                {
                    return (MutableEntityFieldDescriptor)field;
                }
            }

            throw new Exception(String.Format("There is no field with the name '{0}'.", _FieldName));
        }


        /// <summary>
        /// USE THIS EVERYWHERE
        /// Get a standard Product field descriptor
        /// </summary>
        public CustomEntityFieldDescriptor getOpportunityProductFieldDescriptor(string _FieldName)
        {
            try
            {
                // The opportunity-product manager's fields are scanned in order and the first hit
                // wins: an exact, case-sensitive "Table.Column" match or a case-insensitive
                // display-name match. Any exception during the scan, such as one from a field
                // whose display name is null, is swallowed and ends in the not-found exception
                // below.
                DBFieldDescriptor[] fields = actfw.Products.OpportunityProductManager.GetFieldDescriptors();
                foreach (DBFieldDescriptor field in fields)
                {
                    if (field.TableName + "." + field.ColumnName == _FieldName)
                    {
                        return (CustomEntityFieldDescriptor)field;
                    }
                    else if (_FieldName.ToLower() == field.DisplayName.ToLower())
                    {
                        return (CustomEntityFieldDescriptor)field;
                    }
                }
            }
            catch
            {
            }

            throw new Exception(String.Format("There is no field with the name '{0}'.", _FieldName));
        }


        /// <summary>
        /// USE THIS EVERYWHERE
        /// Get a standard Product field descriptor
        /// </summary>
        public CustomEntityFieldDescriptor getProductFieldDescriptor(string _FieldName)
        {
            // Resolves through getSuperProductFieldDescriptor, so it matches by display name only,
            // among the opportunity-product custom fields.
            return getSuperProductFieldDescriptor(_FieldName);
        }

        /// <summary>
        /// USE THIS EVERYWHERE
        /// Get a standard Product field descriptor
        /// </summary>
        public CustomEntityFieldDescriptor getSuperProductFieldDescriptor(string _FieldName)
        {
            try
            {
                DBFieldDescriptor[] pfields = actfw.Products.GetFieldDescriptors();
                CustomEntityFieldDescriptor[] oppProductFields = actfw.Products.OpportunityProductManager.GetCustomEntityFieldDescriptors();
                // Only the opportunity-product custom-entity descriptors are searched, by display
                // name ignoring case, and fields with no display name are skipped. Column-style
                // names such as "Table.Column" do not match here;
                // getProductFieldDescriptor_ByColumnName handles those.
                foreach (CustomEntityFieldDescriptor field in oppProductFields)
                {
                    if (field.DisplayName != null && _FieldName.ToLower() == field.DisplayName.ToLower())
                    {
                        return field;
                    }
                }
            }
            catch
            {
            }

            throw new Exception(String.Format("There is no field with the name '{0}'.", _FieldName));
        }



        /// <summary>
        /// DO NOT USE
        /// </summary>
        public CustomEntityFieldDescriptor getProductFieldDescriptor_ByColumnName(string _FieldName)
        {
            try
            {
                CustomEntityFieldDescriptor[] fields = actfw.Products.OpportunityProductManager.GetCustomEntityFieldDescriptors();
                foreach (CustomEntityFieldDescriptor field in fields)
                {
                    // Matches only the exact, case-sensitive "TableName.ColumnName" text built
                    // from each descriptor. A different letter case in the argument ends in the
                    // not-found exception.
                    if (_FieldName == ((DBFieldDescriptor)field).TableName + "." + ((DBFieldDescriptor)field).ColumnName)
                    {
                        return field;
                    }
                }
            }
            catch
            {
            }

            throw new Exception(String.Format("There is no field with the name '{0}'.", _FieldName));
        }




        /// <summary>
        /// Gets a field value from the specified Opportunity. The values is returned as an object.
        /// </summary>
        /// <param name="_Opportunity">The Opportunity from which to retrieve the field value.</param>
        /// <param name="_FieldName">The internal Act name for the desired field.</param>
        public object getField(Opportunity _Opportunity, string _FieldName)
        {
            // getFieldDescriptor throws for an unknown name, so the String.Empty branch is reached
            // only when a lookup returned null.
            MutableEntityFieldDescriptor fieldDescriptor = this.getFieldDescriptor(_FieldName, true);
            if (fieldDescriptor != null) {
                return fieldDescriptor.GetValue(_Opportunity);
            } else {
                return String.Empty;
            }
        }


        /// <summary>
        /// Gets a field value from the specified Opportunity. The values is returned as an object.
        /// </summary>
        /// <param name="_Opportunity">The Opportunity from which to retrieve the field value.</param>
        public object getField(Opportunity _Opportunity, MutableEntityFieldDescriptor _FieldDescriptor)
        {
            // The stored object is returned without conversion; a null descriptor gives
            // String.Empty rather than null.
            if (_FieldDescriptor != null)
            {
                return _FieldDescriptor.GetValue(_Opportunity);
            }
            else
            {
                return String.Empty;
            }
        }

        /// <summary>
        /// Returns the value of the boolean field if the value is null returns false
        /// </summary>
        public bool getField_Bool(Opportunity _Opportunity, string _FieldName)
        {
            // The name is resolved on every call. Reading one field from many opportunities can
            // resolve once and use the descriptor overload.
            MutableEntityFieldDescriptor FIELD_DESC = this.getFieldDescriptor(_FieldName, true);
            bool RET = getField_Bool(_Opportunity, FIELD_DESC);
            return RET;
        }

        /// <summary>
        /// Returns the value of the boolean field if the value is null returns false
        /// </summary>
        public bool getField_Bool(Opportunity _Opportunity, MutableEntityFieldDescriptor _FieldDescriptor)
        {
            // A null descriptor or null opportunity gives false without reading anything.
            if (_FieldDescriptor != null && _Opportunity != null)
            {
                object val = _FieldDescriptor.GetValue(_Opportunity);
                if (val != DBNull.Value && val != null)
                {
                    // A Boolean-typed field is unboxed directly. Any other type is converted only
                    // when the value is a string that Boolean.TryParse accepts, meaning "true" or
                    // "false" in any letter case. An int such as 1, or text such as "yes", gives
                    // false, as do null and DBNull.
                    if (_FieldDescriptor.ACTFieldType == Act.Framework.Database.FieldDataType.Boolean)
                    {
                        return (bool)val;
                    }
                    else if (val.GetType() == typeof(System.String))
                    {
                        bool ret;
                        if (Boolean.TryParse(val.ToString(), out ret))
                        {
                            return ret;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the value of the specified date field if null returns MinValue
        /// </summary>
        public DateTime getField_DateTime(Opportunity _Opportunity, string _FieldName)
        {
            MutableEntityFieldDescriptor FIELD_DESC = this.getFieldDescriptor(_FieldName, true);
            DateTime RET = getField_DateTime(_Opportunity, FIELD_DESC);
            return RET;
        }

        /// <summary>
        /// Returns the value of the specified date field if null returns MinValue
        /// </summary>
        public DateTime getField_DateTime(Opportunity _Opportunity, MutableEntityFieldDescriptor _FieldDescriptor)
        {
            if (_FieldDescriptor != null && _Opportunity != null)
            {
                object val = _FieldDescriptor.GetValue(_Opportunity);
                if (val != DBNull.Value && val != null)
                {
                    // A boxed DateTime is returned as stored. A string is parsed with
                    // DateTime.TryParse under the current culture, so the same text can read
                    // differently with day-first and month-first settings. MinValue is the marker
                    // for "no date" that callers must test for.
                    if (val.GetType() == typeof(System.DateTime)) {
                        return (DateTime)val;
                    } else if (val.GetType() == typeof(System.String)) {
                        DateTime ret;
                        if (DateTime.TryParse(val.ToString(), out ret)){
                            return ret;
                        }
                    }
                }
            }
            return DateTime.MinValue;
        }

        /// <summary>
        /// Returns the value of the specified date field if null returns null
        /// </summary>
        public Nullable<DateTime> getField_DateTimeN(Opportunity _Opportunity, string _FieldName)
        {
            MutableEntityFieldDescriptor FIELD_DESC = this.getFieldDescriptor(_FieldName, true);
            Nullable<DateTime> RET = getField_DateTimeN(_Opportunity, FIELD_DESC);
            return RET;
        }

        /// <summary>
        /// Returns the value of the specified date field if null returns null
        /// </summary>
        public Nullable<DateTime> getField_DateTimeN(Opportunity _Opportunity, MutableEntityFieldDescriptor _FieldDescriptor)
        {
            if (_FieldDescriptor != null && _Opportunity != null)
            {
                object val = _FieldDescriptor.GetValue(_Opportunity);
                if (val != DBNull.Value && val != null)
                {
                    // Same conversion as getField_DateTime, but a missing or unparsable value is
                    // reported as null. A MinValue that is actually stored still comes back as
                    // MinValue.
                    if (val.GetType() == typeof(System.DateTime)) {
                        return (DateTime)val;
                    } else if (val.GetType() == typeof(System.String)) {
                        DateTime ret;
                        if (DateTime.TryParse(val.ToString(), out ret)){
                            return ret;
                        }
                    }
                }
            }
            return null;
        }



        /// <summary>
        /// Returns the value of the specified date field if null returns MinValue
        /// </summary>
        public DateTime getProductField_DateTime(OpportunityProduct _OppProduct, string _FieldName)
        {
            // Resolves the name against opportunity-product fields.
            MutableEntityFieldDescriptor FIELD_DESC = this.getOpportunityProductFieldDescriptor(_FieldName);
            DateTime RET = getProductField_DateTime(_OppProduct, FIELD_DESC);
            return RET;
        }

        /// <summary>
        /// Returns the value of the specified date field if null returns MinValue
        /// </summary>
        public DateTime getProductField_DateTime(OpportunityProduct _OppProduct, MutableEntityFieldDescriptor _FieldDescriptor)
        {
            // Applies the getField_DateTime rules to an opportunity product: a DateTime as is, a
            // parsable string, otherwise MinValue.
            if (_FieldDescriptor != null && _OppProduct != null)
            {
                object val = _FieldDescriptor.GetValue(_OppProduct);
                if (val != DBNull.Value && val != null)
                {
                    if (val.GetType() == typeof(System.DateTime)) {
                        return (DateTime)val;
                    } else if (val.GetType() == typeof(System.String)) {
                        DateTime ret;
                        if (DateTime.TryParse(val.ToString(), out ret)){
                            return ret;
                        }
                    }
                }
            }
            return DateTime.MinValue;
        }

        /// <summary>
        /// Gets a field value from the specified Opportunity Product. The values is returned as a string.
        /// </summary>
        /// <param name="_OppProduct">The Opportunity Product from which to retrieve the field value.</param>
        /// <param name="_FieldName">The internal Act name for the desired field.</param>
        public string getProductField_String(OpportunityProduct _OppProduct, string _FieldName, bool _LongDateFormat = false)
        {
            if (_OppProduct != null)
            {
                // This lookup throws when no field matches, so an unknown name fails here instead
                // of returning an empty string. Only a null product gives the empty result.
                CustomEntityFieldDescriptor field = this.getOpportunityProductFieldDescriptor(_FieldName);
                //make sure we have the correct field name
                _FieldName = field.DisplayName;

                object val = field.GetValue(_OppProduct);
                if (val != null)
                {
                    // Dates use the current culture's short pattern unless _LongDateFormat is set.
                    // In that case the fixed "yyyy-MM-dd" pattern is used, which reads the same
                    // under every culture and sorts correctly as text.
                    if ((field.ACTFieldType == FieldDataType.Date || field.ACTFieldType == FieldDataType.DateTime) && val.GetType()==typeof(DateTime))
                    {
                        if (!_LongDateFormat) {
                            return ((DateTime)val).ToShortDateString();
                        }
                        else {
                            return ((DateTime)val).ToString("yyyy-MM-dd");
                        }
                    }
                    // Currency keeps four decimals, so 12.5 becomes "12.5000" and 3 becomes
                    // "3.0000".
                    if (field.ACTFieldType == FieldDataType.Currency && val.GetType() == typeof(decimal))
                    {
                        return ((decimal)val).ToString("0.0000");
                    }
                }

                // Null and DBNull both end as an empty string; any other type uses its own
                // ToString.
                if (val != DBNull.Value && val != null)
                {
                    return val.ToString();
                }
            }
            else {
                return String.Empty;
            }
            return "";
        }

        /// <summary>
        /// Gets a field value from the specified Opportunity Product. The values is returned as a string with line breaks as HTML.
        /// </summary>
        /// <param name="_OppProduct">The Opportunity Product from which to retrieve the field value.</param>
        public string getProductField_StringHTML(OpportunityProduct _OppProduct, CustomEntityFieldDescriptor _FieldDescriptor, string _StringFormat = null)
        {
            string val = this.getProductField_String(_OppProduct, _FieldDescriptor, _StringFormat);
            if (!String.IsNullOrEmpty(val))
            {
                // Environment.NewLine is tried first, and a bare "\n" is replaced only when no
                // Environment.NewLine is present. With a CR LF newline, "a\r\nb" becomes "a<br>b",
                // while text holding both CR LF and a lone LF keeps the lone LF.
                if (val.Contains(Environment.NewLine))
                {
                    val = val.Replace(Environment.NewLine, "<br>");
                }
                else if (val.Contains("\n"))
                {
                    val = val.Replace("\n", "<br>");
                }
            }
            return val;
        }

        public string getProductField_String(OpportunityProduct _OppProduct, CustomEntityFieldDescriptor _FieldDescriptor, string _StringFormat = null)
        {
            // A null descriptor or null product gives String.Empty without reading the field.
            if (_FieldDescriptor != null && _OppProduct != null)
            {
                object val = _FieldDescriptor.GetValue(_OppProduct);
                if (val != null)
                {
                    if ((_FieldDescriptor.ACTFieldType == FieldDataType.Date || _FieldDescriptor.ACTFieldType == FieldDataType.DateTime) && val.GetType() == typeof(DateTime))
                    {
                        // Dates default to the custom pattern "dd/MM/yyyy", in which "/" is
                        // replaced by the current culture's date separator. A non-empty
                        // _StringFormat replaces that pattern and goes straight to
                        // DateTime.ToString, so an invalid pattern throws FormatException.
                        if (String.IsNullOrEmpty(_StringFormat))
                        {
                            return ((DateTime)val).ToString("dd/MM/yyyy");
                        }
                        else
                        {
                            return ((DateTime)val).ToString(_StringFormat);
                        }
                    }

                    // Time fields show only the short time. DateTimeOffset fields whose value
                    // arrives as a DateTime use the general current-culture form with date and
                    // time.
                    if (_FieldDescriptor.ACTFieldType == FieldDataType.Time && val is DateTime)
                    {
                        return ((DateTime)val).ToShortTimeString();
                    }
                    if (_FieldDescriptor.ACTFieldType == FieldDataType.DateTimeOffset && val is DateTime)
                    {
                        return ((DateTime)val).ToString();
                    }
                    // Currency uses the same four-decimal text as the name overload: 7 becomes
                    // "7.0000".
                    if (_FieldDescriptor.ACTFieldType == FieldDataType.Currency && val.GetType() == typeof(decimal))
                    {
                        return ((decimal)val).ToString("0.0000");
                    }
                }

                if (val != DBNull.Value && val != null)
                {
                    return val.ToString();
                }
            }
            else
            {
                return String.Empty;
            }
            return "";
        }

        /// <summary>
        /// Gets a field value from the specified Opportunity Product. The values is returned as an object.
        /// </summary>
        /// <param name="_OppProduct">The Opportunity Product from which to retrieve the field value.</param>
        public object getProductField(OpportunityProduct _OppProduct, CustomEntityFieldDescriptor _FieldDescriptor)
        {
            // No conversion or DBNull handling is applied; the object the descriptor returns is
            // passed on.
            if (_FieldDescriptor != null && _OppProduct != null)
            {
                return _FieldDescriptor.GetValue(_OppProduct);
            }
            else
            {
                return null;
            }
        }


        /// <summary>
        /// Gets a field value from the specified Opportunity Product. The values is returned as a nullable integer.
        /// If the value is null it will return null.
        /// </summary>
        /// <param name="_OppProduct">The Opportunity Product from which to retrieve the field value.</param>
        /// <param name="_FieldName">The internal Act name for the desired field.</param>
        public Nullable<int> getProductField_Int(OpportunityProduct _OppProduct, string _FieldName)
        {
            // An unknown name throws from the descriptor lookup before any value is read.
            return getProductField_Int(_OppProduct, this.getOpportunityProductFieldDescriptor(_FieldName));                    
        }

        public Nullable<int> getProductField_Int(OpportunityProduct _OppProduct, CustomEntityFieldDescriptor _FieldDescriptor)
        {
            if (_FieldDescriptor != null && _OppProduct != null)
            {
                object val = _FieldDescriptor.GetValue(_OppProduct);
                if (val != null)
                {
                    // An Integer field holding an Int32 is unboxed as is.
                    if (_FieldDescriptor.ACTFieldType == FieldDataType.Integer && val is System.Int32) {
                        return (int)val;
                    }
                    else if ((_FieldDescriptor.ACTFieldType == FieldDataType.Currency || _FieldDescriptor.ACTFieldType == FieldDataType.Double) && val is decimal) {
                        // Convert.ToInt32 rounds a decimal to the nearest integer, with halves
                        // going to the even neighbour: 2.5 gives 2, 3.5 gives 4 and 2.6 gives 3.
                        return Convert.ToInt32(val);
                    }
                }

                if (val != DBNull.Value && val != null)
                {
                    // Any other non-null value is converted to int, rounding as above.
                    return Convert.ToInt32(val);
                }
                else {
                    // Null and DBNull both give null, so a missing value can be told apart from a
                    // stored 0.
                    return null;
                }
            }
            else {
                return null;
            }
        }

        /// <summary>
        /// If the OppProduct is null then the decimal will be 0
        /// </summary>
        public decimal getProductField_Decimal(OpportunityProduct _OppProduct, string _FieldName)
        {
            CustomEntityFieldDescriptor FIELD_DESC = this.getProductFieldDescriptor(_FieldName);
            decimal RET = this.getProductField_Decimal(_OppProduct, FIELD_DESC);
            return RET;
        }

        public Nullable<decimal> getProductField_DecimalN(OpportunityProduct _OppProduct, string _FieldName)
        {
            CustomEntityFieldDescriptor FIELD_DESC = this.getProductFieldDescriptor(_FieldName);
            // The decimal read is wrapped in a nullable, so a missing value arrives as 0 with
            // HasValue true rather than as null.
            Nullable<decimal> RET = new Nullable<decimal>(this.getProductField_Decimal(_OppProduct, FIELD_DESC));
            return RET;
        }

        public decimal getProductField_Decimal(OpportunityProduct _OppProduct, string _FieldName, decimal _DefaultValue)
        {
            CustomEntityFieldDescriptor FIELD_DESC = this.getProductFieldDescriptor(_FieldName);
            // The default goes into the descriptor overload, which uses it only when the product
            // or descriptor is null; a stored null or DBNull still reads as 0. The wrapped result
            // always has a value, so its value is what is returned.
            Nullable<decimal> RET = new Nullable<decimal>(this.getProductField_Decimal(_OppProduct, FIELD_DESC, _DefaultValue));
            if (RET.HasValue)
            {
                return RET.Value;
            }
            else
            {
                return _DefaultValue;
            }
        }

        /// <summary>
        /// Returns the value of the decimal field; if the product or the field is null returns the default value
        /// </summary>
        public decimal getProductField_Decimal(OpportunityProduct _OppProduct, CustomEntityFieldDescriptor _FieldDescriptor, decimal _DefaultValue)
        {
            // _DefaultValue covers only a missing product or descriptor. A field that is empty on
            // an existing product reads as Decimal.Zero, not as the default.
            if (_FieldDescriptor != null && _OppProduct != null)
            {
                object val = _FieldDescriptor.GetValue(_OppProduct);
                if (val != null)
                {
                    // Double and Currency fields holding a decimal give that decimal unchanged;
                    // both branches produce the same number.
                    if (_FieldDescriptor.ACTFieldType == FieldDataType.Double && val is decimal) {
                        return (decimal)val;
                    }
                    else if ((_FieldDescriptor.ACTFieldType == FieldDataType.Currency || _FieldDescriptor.ACTFieldType == FieldDataType.Double) && val is decimal) {
                        return Convert.ToDecimal(val);
                    }
                }

                if (val != DBNull.Value && val != null)
                {
                    // Other non-null values, such as a double or int, are converted to decimal.
                    return Convert.ToDecimal(val);
                }
                else {
                    return Decimal.Zero;
                }
            }
            else
            {
                return _DefaultValue;
            }
        }

        /// <summary>
        /// In this two-argument form, a missing product, descriptor or value all give Decimal.Zero.
        /// </summary>
        public decimal getProductField_Decimal(OpportunityProduct _OppProduct, CustomEntityFieldDescriptor _FieldDescriptor)
        {
            if (_FieldDescriptor != null && _OppProduct != null)
            {
                object val = _FieldDescriptor.GetValue(_OppProduct);
                if (val != null)
                {
                    if (_FieldDescriptor.ACTFieldType == FieldDataType.Double && val is decimal) {
                        return (decimal)val;
                    }
                    else if ((_FieldDescriptor.ACTFieldType == FieldDataType.Currency || _FieldDescriptor.ACTFieldType == FieldDataType.Double) && val is decimal) {
                        return Convert.ToDecimal(val);
                    }
                }

                if (val != DBNull.Value && val != null)
                {
                    // A string is parsed by Convert.ToDecimal under the current culture. Text that
                    // is not a number throws FormatException instead of giving zero.
                    return Convert.ToDecimal(val);
                }
                else {
                    return Decimal.Zero;
                }
            }
            else
            {
                return Decimal.Zero;
            }
        }

        /// <summary>
        /// Returns the value of the boolean field if the value is null returns false
        /// </summary>
        public bool getProductField_Bool(OpportunityProduct _OppProduct, string _FieldName)
        {
            bool val;
            // An empty or null name returns false without any lookup. A non-empty unknown name
            // throws from getProductFieldDescriptor, which matches display names only.
            if (!string.IsNullOrEmpty(_FieldName))
            {
                CustomEntityFieldDescriptor FIELD_DESC = this.getProductFieldDescriptor(_FieldName);
                if (FIELD_DESC != null && _OppProduct != null)
                {
                    object tstVal = FIELD_DESC.GetValue(_OppProduct);
                    if (tstVal != null)
                    {
                        // A value that is not a bool on a Boolean field, or any value on another
                        // field type, is turned into text and parsed, so the string "True" on a
                        // text field reads as true.
                        if (FIELD_DESC.ACTFieldType == FieldDataType.Boolean && tstVal is bool)
                        {
                            return (bool)tstVal;
                        }
                        else if (bool.TryParse(tstVal.ToString(),out val))
                        {
                            return val;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Returns the value of the boolean field if the value is null returns false
        /// </summary>
        public bool getProductField_Bool(OpportunityProduct _OppProduct, CustomEntityFieldDescriptor _FieldDescriptor)
        {
            if (_FieldDescriptor != null && _OppProduct != null)
            {
                object val = _FieldDescriptor.GetValue(_OppProduct);
                if (val != null)
                {
                    // Same rules as the name overload, without the lookup: a bool is unboxed and
                    // any other value goes through Boolean.TryParse on its text.
                    if (_FieldDescriptor.ACTFieldType == FieldDataType.Boolean && val is bool) {
                        return (bool)val;
                    } else {
                        bool ret;
                        if (Boolean.TryParse(val.ToString(), out ret)) {
                            return ret;
                        }
                    }
                }
            }
            return false;
        }




        /// <summary>
        /// Gets a field value from the specified Opportunity Product. The values is returned as an integer,
        /// or the default value when there is none.
        /// </summary>
        /// <param name="_OppProduct">The Opportunity Product from which to retrieve the field value.</param>
        public int getProductField_Int(OpportunityProduct _OppProduct, CustomEntityFieldDescriptor _FieldDescriptor, int _DefaultValue)
        {
            // The default replaces only a null result of getProductField_Int, which comes from a
            // missing product, descriptor or value; a stored 0 stays 0.
            Nullable<int> val = getProductField_Int(_OppProduct, _FieldDescriptor);

            if (val.HasValue)
            {
                return val.Value;
            }
            else
            {
                return _DefaultValue;
            }
        }






        /// <summary>
        /// Gets a field value from the specified Opportunity. The values is returned as a string.
        /// </summary>
        /// <param name="_Opportunity">The Opportunity from which to retrieve the field value.</param>
        /// <param name="_FieldName">The internal Act name for the desired field.</param>
        public string getField_String(Opportunity _Opportunity, string _FieldName, string _StringFormat = null)
        {
            // Resolves the name with alias search on and passes _StringFormat through; the
            // descriptor overload decides how the format is used.
            MutableEntityFieldDescriptor FIELD_DESC = this.getFieldDescriptor(_FieldName, true);
            string RET = this.getField_String(_Opportunity, FIELD_DESC, _StringFormat);
            return RET;
        }

        /// <summary>
        /// Gets a field value from the specified Opportunity. The values is returned as a string with line breaks as HTML.
        /// </summary>
        /// <param name="_Opportunity">The Opportunity from which to retrieve the field value.</param>
        public string getField_StringHTML(Opportunity _Opportunity, MutableEntityFieldDescriptor _FieldDescriptor, string _StringFormat = null)
        {
            // Uses the same newline rules as getProductField_StringHTML, applied after the
            // descriptor overload has formatted the value.
            string val = this.getField_String(_Opportunity, _FieldDescriptor, _StringFormat);
            if (!String.IsNullOrEmpty(val))
            {
                if (val.Contains(Environment.NewLine))
                {
                    val = val.Replace(Environment.NewLine, "<br>");
                }
                else if (val.Contains("\n"))
                {
                    val = val.Replace("\n", "<br>");
                }
            }
            return val;
        }


        public string getField_String(Opportunity _Opportunity, MutableEntityFieldDescriptor _FieldDescriptor, string _StringFormat = null)
        {
            if (_FieldDescriptor != null && _Opportunity != null)
            {
                object val = _FieldDescriptor.GetValue(_Opportunity);
                // Date and DateTime fields use "dd/MM/yyyy", with "/" becoming the culture's date
                // separator, unless _StringFormat gives another pattern. For other types the
                // format is ignored, except for "digits" on phone fields.
                if ((_FieldDescriptor.ACTFieldType == FieldDataType.Date || _FieldDescriptor.ACTFieldType == FieldDataType.DateTime) && val != null && val.GetType() == typeof(DateTime))
                {
                    if (String.IsNullOrEmpty(_StringFormat))
                    {
                        return ((DateTime)val).ToString("dd/MM/yyyy");
                    }
                    else
                    {
                        return ((DateTime)val).ToString(_StringFormat);
                    }
                }

                if (_FieldDescriptor.ACTFieldType == FieldDataType.Currency && val != null && val.GetType() == typeof(decimal))
                {
                    // Currency uses "#.##", which gives up to two decimals with no forced zeros:
                    // 12.5 gives "12.5", 12 gives "12" and 0 gives an empty string.
                    return ((decimal)val).ToString("#.##");
                }
                // Passing "digits" as the format on a phone field keeps only the digit characters,
                // so "(12) 345-67" becomes "1234567".
                if (_FieldDescriptor.ACTFieldType == FieldDataType.PhoneNumber && _StringFormat == "digits" && val != null && val is String)
                {
                    System.Text.StringBuilder ret = new System.Text.StringBuilder();
                    string strVal = (string)val;
                    for (int i = 0; i < strVal.Length; i++)
                    {
                        char ch = strVal[i];
                        if (Char.IsDigit(ch))
                        {
                            ret.Append(ch);
                        }
                    }
                    return ret.ToString();
                }

                // Any other value is turned into text and passed through
                // ActClass2.remove_RichTextFormating. Empty text skips that call, and null or
                // DBNull end as an empty string.
                string retValue = (val != DBNull.Value && val != null) ? val.ToString() : "";
                if (! String.IsNullOrEmpty(retValue)) {
                    retValue = ActClass2.remove_RichTextFormating(retValue);
                }

                return retValue;

            }
            else
            {
                return String.Empty;
            }
        }




        public void setProductField(OpportunityProduct _Product, string _FieldName, object _FieldValue)
        {
            // A null product returns without an error, before any lookup.
            if (_Product == null)
                return;

            try
            {
                // "Analyst ID" (exact case) is treated as the record manager. A non-empty value is
                // looked up as a user display name, and the method returns whether or not a user
                // was found. An empty or null value does not return here; it falls through to the
                // ordinary field path.
                if (_FieldName == "Analyst ID")
                {
                    if (_FieldValue != null && !string.IsNullOrEmpty(_FieldValue.ToString()))
                    {
                        User cUser = ActClass2.Users.getUser_FromDisplayName(_FieldValue.ToString());
                        if (cUser != null)
                        {
                            _Product.SetRecordManager(cUser);
                        }
                        return;
                    }
                }

                // Other names resolve by display name among the opportunity-product custom fields.
                // That lookup throws when nothing matches, and the catch below rewraps the
                // exception.
                CustomEntityFieldDescriptor FIELD_DESC = this.getSuperProductFieldDescriptor(_FieldName);
                if (FIELD_DESC != null)
                {
                    // A null value is passed on as "", which setField stores as an empty field.
                    if (_FieldValue != null)
                    {
                        this.setField(_Product, FIELD_DESC, _FieldValue);
                    }
                    else
                    {
                        this.setField(_Product, FIELD_DESC, "");
                    }
                }
            }
            catch (Exception ex)
            {
                // The rewrapped exception carries the field name and the original message as its
                // text.
                throw new Exception(string.Format("Could not set field {0}. Exception: {1}",_FieldName,ex.Message));
            }
        }

        public void setProductField(OpportunityProduct _Product, CustomEntityFieldDescriptor _FieldDescriptor, object _FieldValue)
        {
            try
            {
                // A null descriptor does nothing; a null value is stored as "" through setField.
                if (_FieldDescriptor != null)
                {
                    if (_FieldValue != null)
                    {
                        this.setField(_Product, _FieldDescriptor, _FieldValue);
                    }
                    else
                    {
                        this.setField(_Product, _FieldDescriptor, "");
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors from setField are rethrown with only the message text kept.
                throw new Exception(String.Format("setProductField Error: {0}",ex.Message));
            }
        }

        /// <summary>
        /// WORKS FOR CUSTOM PRODUCT FIELDS
        /// </summary>
        public void setField(OpportunityProduct _Product, CustomEntityFieldDescriptor _FieldDescriptor, object _FieldValue)
        {
            // A null descriptor returns without writing. The Opportunity overload further down
            // applies the same per-type rules and also handles the status field.
            if (_FieldDescriptor == null)
                return;

            // Null, or a value whose text is empty, is stored as "" whatever the field type,
            // before any type-specific handling.
            if (_FieldValue == null || _FieldValue.ToString()==string.Empty)
            {
                _FieldDescriptor.SetValue(_Product, "");
            }
            else
            {
                String VALUE_STRING = _FieldValue.ToString();
                // Checking the display name catches the record-manager field even when it arrives
                // as a descriptor. An unknown user leaves the record manager unchanged.
                if (_FieldDescriptor.DisplayName == "Analyst ID")
                {
                    Act.Framework.Users.User RecordManager = ActClass2.Users.getUser_FromDisplayName(VALUE_STRING);
                    if (RecordManager != null)
                    {
                        _Product.SetRecordManager(RecordManager);
                    }
                }
                else
                {

                    switch (((DBFieldDescriptor)_FieldDescriptor).ACTFieldType)
                    {
                        case FieldDataType.Boolean:
                            bool tmp1;
                            // Boolean.TryParse accepts only "true" or "false" in any letter case.
                            // Anything else, such as "yes" or "1", stores false.
                            if (Boolean.TryParse(VALUE_STRING, out tmp1))
                            {
                                _FieldDescriptor.SetValue(_Product, tmp1);
                            }
                            else
                            {
                                if (VALUE_STRING.ToLower() == "true")
                                {
                                    _FieldDescriptor.SetValue(_Product, true);
                                }
                                else
                                {
                                    _FieldDescriptor.SetValue(_Product, false);
                                }
                            }
                            break;
                        case FieldDataType.AnsiMemo:
                        case FieldDataType.AnsiString:
                        case FieldDataType.Memo:
                        case FieldDataType.String:
                            // Strings longer than the column's StringSizeAttribute size are cut to
                            // fit: with a size of 10, a 15-character value keeps its first 10
                            // characters.
                            StringSizeAttribute ssa = (StringSizeAttribute)_FieldDescriptor.Attributes[typeof(StringSizeAttribute)];
                            if (ssa.Size < VALUE_STRING.Length)
                            {
                                _FieldDescriptor.SetValue(_Product, VALUE_STRING.Substring(0, (int)ssa.Size));
                            }
                            else
                            {
                                _FieldDescriptor.SetValue(_Product, VALUE_STRING);
                            }
                            break;
                        case FieldDataType.Integer:
                            if (VALUE_STRING == "")
                            {
                                _FieldDescriptor.SetValue(_Product, "");
                            }
                            else if (typeof(System.Int32) == _FieldValue.GetType())
                            {
                                // The two Int32 extremes are stored as "" rather than as numbers.
                                if (((System.Int32)_FieldValue) == System.Int32.MinValue || ((System.Int32)_FieldValue) == System.Int32.MaxValue)
                                {
                                    _FieldDescriptor.SetValue(_Product, "");
                                }
                                else 
                                {
                                    _FieldDescriptor.SetValue(_Product, _FieldValue);
                                }
                            }
                            else 
                            {
                                // Text is read as a decimal under the current culture after
                                // trailing percent signs are dropped, and the cast then truncates
                                // toward zero. "12.7%" stores 12 and "-3.9" stores -3. Text that
                                // is not a number throws FormatException.
                                _FieldDescriptor.SetValue(_Product, (System.Int32)System.Convert.ToDecimal(VALUE_STRING.TrimEnd(new char[1] { '%' })));
                            }
                            break;
                        case FieldDataType.Currency:
                        case FieldDataType.Double:
                            if (VALUE_STRING == "")
                            {
                                _FieldDescriptor.SetValue(_Product, "");
                            }
                            else if (typeof(System.Decimal) == _FieldValue.GetType())
                            {
                                // A decimal is stored as given and a double is converted to
                                // decimal; every other type goes through its text.
                                _FieldDescriptor.SetValue(_Product, _FieldValue);
                            }
                            else if (typeof(System.Double) == _FieldValue.GetType())
                            {
                                _FieldDescriptor.SetValue(_Product, System.Convert.ToDecimal(_FieldValue));
                            }
                            else 
                            {
                                // Dollar signs and the current culture's thousands separators are
                                // removed before parsing. Example: "$1,234.50" stores 1234.50.
                                // Other currency symbols are not removed.
                                VALUE_STRING = VALUE_STRING.Replace("$", "").Replace(System.Globalization.NumberFormatInfo.CurrentInfo.NumberGroupSeparator, "").TrimEnd(new char[1] { '%' });
                                // Trailing percent signs were trimmed as well, so "50%" stores 50,
                                // not 0.5. Text that is still not numeric throws FormatException
                                // out of this method.
                                _FieldDescriptor.SetValue(_Product, System.Convert.ToDecimal(VALUE_STRING));
                            }
                            break;
                        case FieldDataType.DateTime:
                        case FieldDataType.DateTimeOffset:
                        case FieldDataType.Date:
                            // Any exception while converting or storing a date is swallowed here,
                            // so date failures never reach the caller.
                            try
                            {
                                System.Globalization.CultureInfo provider = new System.Globalization.CultureInfo("en-AU", true);
                                // A real DateTime is stored as is, except DateTime.MinValue, which
                                // falls through to text parsing. Doubles and decimals are read as
                                // OLE Automation day counts, whose fractional part is the time of
                                // day, so a value ending in .5 means noon.
                                if (typeof(System.DateTime) == _FieldValue.GetType() && (DateTime)_FieldValue != System.DateTime.MinValue)
                                {
                                    _FieldDescriptor.SetValue(_Product, _FieldValue);
                                }
                                else if (_FieldValue is Double)
                                {
                                    _FieldDescriptor.SetValue(_Product, System.DateTime.FromOADate((Double)_FieldValue));
                                }
                                else if (_FieldValue is Decimal)
                                {
                                    _FieldDescriptor.SetValue(_Product, System.DateTime.FromOADate(System.Convert.ToDouble((Decimal)_FieldValue)));
                                }
                                else
                                {
                                    // Any other value goes through ActClass2.parseDate. A MinValue
                                    // result is treated as unparsable, and the field is cleared
                                    // with "".
                                    DateTime d = ActClass2.parseDate(VALUE_STRING);
                                    if(d != System.DateTime.MinValue){
                                        _FieldDescriptor.SetValue(_Product, d);
                                    }
                                    else
                                    {
                                        _FieldDescriptor.SetValue(_Product, "");
                                    }
                                }
                            }
                            catch
                            {
                            }
                            break;
                        case FieldDataType.PhoneNumber:
                            // Phone fields are written through the phone manager's own descriptor,
                            // found by "Table.Column". ActClass2.formatPhone first formats the
                            // text for the country the phone manager derives from this product.
                            var customFieldRef = actfw.PhoneManager.GetPhoneNumberFieldDescriptor(string.Format("{0}.{1}", ((Act.Framework.ComponentModel.DBFieldDescriptor)(_FieldDescriptor)).TableName, ((Act.Framework.ComponentModel.DBFieldDescriptor)(_FieldDescriptor)).ColumnName));
                            var countryFromThisEntity = actfw.PhoneManager.CountryNameFromEntity(_Product);
                            customFieldRef.SetValue(_Product, ActClass2.formatPhone(_FieldValue.ToString(), countryFromThisEntity, false));
                            break;
                        default:
                            // Field types not listed above are stored as their text.
                            _FieldDescriptor.SetValue(_Product, VALUE_STRING);
                            break;
                    }
                }
            }
        }




        /// <summary>
        /// Maps 1 to 8 onto the User1 to User8 properties. Any other number, including 0, gives
        /// null, which the typed readers turn into their defaults.
        /// </summary>
        private object getUserField(Opportunity _Opportunity, int _UserFieldNumber)
        {
            object ret = null;
            switch (_UserFieldNumber)
            {
                case 1:
                    ret = _Opportunity.User1;
                    break;
                case 2:
                    ret = _Opportunity.User2;
                    break;
                case 3:
                    ret = _Opportunity.User3;
                    break;
                case 4:
                    ret = _Opportunity.User4;
                    break;
                case 5:
                    ret = _Opportunity.User5;
                    break;
                case 6:
                    ret = _Opportunity.User6;
                    break;
                case 7:
                    ret = _Opportunity.User7;
                    break;
                case 8:
                    ret = _Opportunity.User8;
                    break;
            }
            return ret;
        }

        public decimal getUserField_Decimal(Opportunity _Opportunity, int _UserFieldNumber)
        {
            object val = this.getUserField(_Opportunity, _UserFieldNumber);
            // Only a boxed decimal counts; an int or a numeric string in the user field reads as
            // zero.
            if (val!=null && val.GetType()==typeof(decimal)) {
                return (decimal)val;
            }
            else {
                return Decimal.Zero;
            }
        }

        public DateTime getUserField_DateTime(Opportunity _Opportunity, int _UserFieldNumber)
        {
            object val = this.getUserField(_Opportunity, _UserFieldNumber);
            // Accepts a DateTime, or a string that DateTime.TryParse understands under the current
            // culture; anything else gives MinValue.
            if (val != null && val.GetType() == typeof(DateTime))
            {
                return (DateTime)val;
            }
            else if (val != null && val.GetType() == typeof(string)) {
                DateTime dateVal;
                if (DateTime.TryParse(val.ToString(), out dateVal)) {
                    return dateVal;
                }
            }
            return DateTime.MinValue;
        }

        /// <summary>
        /// Returns the value of the specified decimal field if null returns decimal 0
        /// </summary>
        public decimal getField_Decimal(Opportunity _Opportunity, string _FieldName)
        {
            MutableEntityFieldDescriptor FIELD_DESC = this.getFieldDescriptor(_FieldName, true);
            decimal RET = getField_Decimal(_Opportunity, FIELD_DESC);
            return RET;
        }

        /// <summary>
        /// Returns the value of the specified decimal field if null returns decimal 0
        /// </summary>
        public decimal getField_Decimal(Opportunity _Opportunity, MutableEntityFieldDescriptor _FieldDescriptor)
        {
            if (_FieldDescriptor != null && _Opportunity != null)
            {
                object val = _FieldDescriptor.GetValue(_Opportunity);
                // Only Double and Currency fields holding a decimal are read. An Integer field, a
                // string, null or DBNull all give zero, unlike getProductField_Decimal, which
                // converts other types.
                if ((_FieldDescriptor.ACTFieldType == FieldDataType.Double || _FieldDescriptor.ACTFieldType == FieldDataType.Currency) && val != null && val.GetType() == typeof(decimal))
                {
                    return (decimal)val;
                }
            }
            return Decimal.Zero;
        }


        /// <summary>
        /// Returns the value of the specified integer field if null returns 0
        /// </summary>
        public int getField_Int(Opportunity _Opportunity, string _FieldName)
        {
            MutableEntityFieldDescriptor FIELD_DESC = this.getFieldDescriptor(_FieldName, true);
            int RET = getField_Int(_Opportunity, FIELD_DESC);
            return RET;
        }

        /// <summary>
        /// Returns the value of the specified integer field if null returns 0
        /// </summary>
        public int getField_Int(Opportunity _Opportunity, MutableEntityFieldDescriptor _FieldDescriptor)
        {
            if (_FieldDescriptor != null && _Opportunity != null)
            {
                object val = _FieldDescriptor.GetValue(_Opportunity);
                // Int values are unboxed, and decimals are rounded to the nearest integer with
                // halves going to the even neighbour (2.5 gives 2). Strings are not parsed here
                // and give 0, unlike in getField_IntN.
                if (val != null && val.GetType() == typeof(int))
                {
                    return (int)val;
                }
                else if (val != null && val.GetType() == typeof(decimal))
                {
                    return System.Convert.ToInt32((decimal)val);
                }
            }
            return 0;
        }

        /// <summary>
        /// Returns the value of the specified integer field if null returns null
        /// </summary>
        public Nullable<int> getField_IntN(Opportunity _Opportunity, string _FieldName)
        {
            MutableEntityFieldDescriptor FIELD_DESC = this.getFieldDescriptor(_FieldName, true);
            Nullable<int> RET = getField_IntN(_Opportunity, FIELD_DESC);
            return RET;
        }

        /// <summary>
        /// Returns the value of the specified integer field if null returns null
        /// </summary>
        public Nullable<int> getField_IntN(Opportunity _Opportunity, MutableEntityFieldDescriptor _FieldDescriptor)
        {
            // Same int and decimal handling as getField_Int, but a missing value gives null and
            // strings are also parsed.
            if (_FieldDescriptor != null && _Opportunity != null)
            {
                object val = _FieldDescriptor.GetValue(_Opportunity);
                if (val != null && val.GetType() == typeof(int))
                {
                    return new Nullable<int>((int)val);
                }
                else if (val != null && val.GetType() == typeof(decimal))
                {
                    return new Nullable<int>(System.Convert.ToInt32((decimal)val));
                }
                else if (val != null && val.GetType() == typeof(string))
                {
                    // Strings are parsed with Int32.TryParse, so "42" gives 42, while "42.0" or
                    // "4,200" fail and give null.
                    int newInt;
                    if (Int32.TryParse((String)val, out newInt))
                    {
                        return new Nullable<int>(newInt);
                    }
                }
            }
            return null;
        }

        public string getUserField_String(Opportunity _Opportunity, int _UserFieldNumber)
        {
            object val = this.getUserField(_Opportunity, _UserFieldNumber);
            // Any non-null user-field value, whatever its type, becomes its ToString text.
            if (val != null)
            {
                return val.ToString();
            }
            else
            {
                return String.Empty;
            }
        }

        public void setUserField(Opportunity _Opportunity, int _UserFieldNumber, object _FieldValue)
        {
            // The value object is assigned as given, with no conversion. Numbers outside 1 to 8
            // are ignored without an error.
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



        public OpportunityProduct new_OpportunityProduct(string _Name, decimal _Cost, decimal _Price, decimal _Quantity)
        {
            // Delegates with an empty item number.
            return this.new_OpportunityProduct(_Name, "", _Cost, _Price, _Quantity);
        }

        public OpportunityProduct new_OpportunityProduct(string _Name, string _ItemNumber, decimal _Cost, decimal _Price, decimal _Quantity)
        {
            // The product is created through the opportunity-product manager and only filled in;
            // Discount starts at zero. Nothing here links it to an opportunity or calls Update, so
            // the caller must do both, as add_OpportunityProduct does.
            OpportunityProduct PROD = this.actfw.Products.OpportunityProductManager.CreateCustomEntity();
            PROD.Name = _Name;
            PROD.ItemNumber = _ItemNumber;
            PROD.Cost = _Cost;
            PROD.Price = _Price;
            PROD.Quantity = _Quantity;
            PROD.Discount = Decimal.Zero;
            return PROD;
        }

        public OpportunityProduct add_OpportunityProduct(Opportunity _Opp, string _Name, decimal _Cost, decimal _Price, decimal _Quantity)
        {
            // Adds the product with a zero discount through the retrying overload below.
            return this.add_OpportunityProduct(_Opp, _Name, "", _Cost, _Price, _Quantity);
        }


        public OpportunityProduct add_OpportunityProduct(Opportunity _Opp, string _Name, string _ItemNumber, decimal _Cost, decimal _Price, decimal _Quantity)
        {
            // Retries the seven-argument add until it succeeds, counting failures and building a
            // fresh product on each attempt. Failures one to four each show a message and loop
            // again. The fifth failure shows a final message and leaves the loop, so the method
            // returns null after five failed attempts; the exceptions are not rethrown.
            int maxcount = 0;
            while (true) {
                try {
                    var prod = this.add_OpportunityProduct(_Opp, _Name, _ItemNumber, _Cost, _Price, _Quantity, Decimal.Zero);
                    return prod;
                }
                catch (System.Exception ex) {
                    maxcount = maxcount + 1;
                    if (maxcount < 5) {
                        // Environment.UserInteractive is false in services and other processes
                        // without a desktop, where the message boxes are skipped and the retries
                        // run silently.
                        if (System.Environment.UserInteractive) {
                            MessageBox.Show(string.Format("Got this exception when trying to add a product with the item number defined by existing product.  We will try until we get a successful save: message - {0}", ex.Message), "add opp product", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                        }
                    }
                    else {
                        if (System.Environment.UserInteractive)
                        {
                            MessageBox.Show(string.Format("Have tried to save this opphty product 5 times and have given up.  Sending notification email to support with last error.  The error we got was {0}", ex.Message), "add opp product", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                        }
                        break;
                    }
                }
            }
            return null;
        }

        public OpportunityProduct add_OpportunityProduct(Opportunity _Opp, string _Name, decimal _Cost, decimal _Price, decimal _Quantity, decimal _Discount)
        {
            // This overload with a discount does not retry; exceptions from the add propagate to
            // the caller.
            return this.add_OpportunityProduct(_Opp, _Name, "", _Cost, _Price, _Quantity, _Discount);
        }

        public OpportunityProduct add_OpportunityProduct(Opportunity _Opp, string _Name, string _ItemNumber, decimal _Cost, decimal _Price, decimal _Quantity, decimal _Discount)
        {
            // The product is built with an empty item number, then linked to the opportunity,
            // given its discount and real item number, and saved by Update. Exceptions from any
            // step propagate.
            OpportunityProduct PROD = this.new_OpportunityProduct(_Name, _Cost, _Price, _Quantity);
            PROD.SetOpportunities(actfw.Opportunities.GetOpportunityAsOpportunityList(_Opp));
            PROD.Discount = _Discount;
            PROD.ItemNumber = _ItemNumber;
            PROD.Update();
            return PROD;
        }



        public string get_Details(Opportunity _Opp)
        {
            // Notes are sorted by creation time, ascending, so the first entry is the earliest
            // note attached to the opportunity. The list is not filtered by note type, so that
            // note can be of any type. With no notes, an empty string is returned.
            NoteSortCriteria[] sortcri = new NoteSortCriteria[] {
                        new NoteSortCriteria(new NoteFieldDescriptor(NoteField.CreateDateTime), System.ComponentModel.ListSortDirection.Ascending)
                    };
            NoteList notes = actfw.Notes.GetNotes(sortcri, _Opp, (IFilterCriteria[])null, false);
            if (notes != null && notes.Count != 0)
            {
                return notes[0].NoteText;
            }
            else
            {
                return string.Empty;
            }
        }

        public Note get_DetailsNote(Opportunity _Opp)
        {
            NoteSortCriteria[] sortcri = new NoteSortCriteria[] {
                        new NoteSortCriteria(new NoteFieldDescriptor(NoteField.CreateDateTime), System.ComponentModel.ListSortDirection.Ascending)
                    };
            // Same ascending query as get_Details, but returns the earliest Note object itself, or
            // null when the opportunity has none.
            NoteList notes = actfw.Notes.GetNotes(sortcri, _Opp, (IFilterCriteria[])null, false);
            if (notes != null && notes.Count != 0)
            {
                return notes[0];
            }
            else
            {
                return null;
            }
        }

        public void add_DetailsNote(Opportunity _Opp, DateTime _NoteDateTime, string _NoteDetails)
        {
            OpportunityList opps = actfw.Opportunities.GetOpportunityAsOpportunityList(_Opp);
            NoteType NOTE_Type = new NoteType((SystemNoteType)100); //DETAILS NOTE
            // The note is attached to the opportunity only, with no contacts, groups, companies or
            // attachment. The current user's ID fills both user arguments, and Update saves the
            // note.
            Note DETAILS = actfw.Notes.CreateNote(NOTE_Type, _NoteDetails, _NoteDateTime, false, (ContactList)null, (GroupList)null, (CompanyList)null, opps, (Attachment)null, actfw.CurrentUser.ID, actfw.CurrentUser.ID);
            DETAILS.Update();
        }



        public void setField(Opportunity _Opportunity, string _FieldName, object _FieldValue)
        {
            try
            {
                // As in setProductField, "Analyst ID" with a non-empty value sets the record
                // manager and returns even when no user matches.
                if (_FieldName == "Analyst ID")
                {
                    if (_FieldValue != null && !string.IsNullOrEmpty(_FieldValue.ToString()))
                    {
                        User cUser = ActClass2.Users.getUser_FromDisplayName(_FieldValue.ToString());
                        if (cUser != null)
                        {
                            _Opportunity.SetRecordManager(cUser);
                        }
                        return;
                    }
                }
                // Status text is matched ignoring case, with two spellings for each closed state:
                // "Closed (W)" and "closed won" both give ClosedWon. Any other non-empty text,
                // including a misspelling, sets Open. The Status property is set directly instead
                // of going through a field descriptor.
                if (_FieldName == "Opp. Status")
                {
                    if (_FieldValue != null && !string.IsNullOrEmpty(_FieldValue.ToString()))
                    {
                        string TXT = _FieldValue.ToString().ToLower();
                        switch (TXT)
                        {
                            case "closed (l)":
                            case "closed lost":
                                _Opportunity.Status = OpportunityStatus.ClosedLost;
                                break;
                            case "closed (w)":
                            case "closed won":
                                _Opportunity.Status = OpportunityStatus.ClosedWon;
                                break;
                            case "inactive":
                                _Opportunity.Status = OpportunityStatus.Inactive;
                                break;
                            default:
                                _Opportunity.Status = OpportunityStatus.Open;
                                    break;
                        }
                        return;
                    }
                }

                // Other names resolve with alias search on. A resolution failure is rewrapped
                // below as the field name, a colon and the message.
                MutableEntityFieldDescriptor FIELD_DESC = this.getFieldDescriptor(_FieldName, true);
                if (FIELD_DESC != null)
                {
                    if (_FieldValue != null)
                    {
                        this.setField(_Opportunity, FIELD_DESC, _FieldValue);
                    }
                    else
                    {
                        this.setField(_Opportunity, FIELD_DESC, "");
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception(_FieldName + ": " + ex.Message);
            }            
        }
        
        /// <summary>
        /// Uses the same per-type rules as the product setField, here recognising both the
        /// record-manager and the status field by display name. The product overload has worked
        /// examples for each type.
        /// </summary>
        public void setField(Opportunity _Opportunity, MutableEntityFieldDescriptor _FieldDescriptor, object _FieldValue)
        {
            if (_FieldDescriptor == null)
                return;

            // Null or empty text is written as "" for every field, including record manager and
            // status, which are not handled specially on this path.
            if (_FieldValue == null || _FieldValue.ToString() == string.Empty)
            {
                _FieldDescriptor.SetValue(_Opportunity, "");
            }
            else
            {                
                String VALUE_STRING = _FieldValue.ToString();
                if (_FieldDescriptor.DisplayName == "Analyst ID") {
                    // An unknown user leaves the record manager unchanged.
                    User cUser = ActClass2.Users.getUser_FromDisplayName(VALUE_STRING);
                    if (cUser != null) {
                        _Opportunity.SetRecordManager(cUser);
                    }
                }
                else if (_FieldDescriptor.DisplayName == "Opp. Status") {
                    // The same case-insensitive status mapping as the name overload; unknown text
                    // sets Open.
                    string TXT = VALUE_STRING.ToLower();
                    switch (TXT)
                    {
                        case "closed (l)":
                        case "closed lost":
                            _Opportunity.Status = OpportunityStatus.ClosedLost;
                            break;
                        case "closed (w)":
                        case "closed won":
                            _Opportunity.Status = OpportunityStatus.ClosedWon;
                            break;
                        case "inactive":
                            _Opportunity.Status = OpportunityStatus.Inactive;
                            break;
                        default:
                            _Opportunity.Status = OpportunityStatus.Open;
                            break;
                    }
                }
                else {
                    switch (_FieldDescriptor.ACTFieldType)
                    {
                        case FieldDataType.Boolean:
                            bool tmp1;
                            // Only "true" or "false", in any letter case, store true or false as
                            // parsed; anything else stores false.
                            if (Boolean.TryParse(VALUE_STRING, out tmp1))
                            {
                                _FieldDescriptor.SetValue(_Opportunity, tmp1);
                            }
                            else
                            {
                                if (VALUE_STRING.ToLower() == "true")
                                {
                                    _FieldDescriptor.SetValue(_Opportunity, true);
                                }
                                else
                                {
                                    _FieldDescriptor.SetValue(_Opportunity, false);
                                }
                            }
                            break;
                        case FieldDataType.AnsiMemo:
                        case FieldDataType.AnsiString:
                        case FieldDataType.Memo:
                        case FieldDataType.String:
                            // Same truncation to the column's StringSizeAttribute size as for
                            // products.
                            StringSizeAttribute ssa = (StringSizeAttribute)_FieldDescriptor.Attributes[typeof(StringSizeAttribute)];
                            if (ssa.Size < VALUE_STRING.Length)
                            {
                                _FieldDescriptor.SetValue(_Opportunity, VALUE_STRING.Substring(0, (int)ssa.Size));
                            }
                            else
                            {
                                _FieldDescriptor.SetValue(_Opportunity, VALUE_STRING);
                            }
                            break;
                        case FieldDataType.Integer:
                            if (VALUE_STRING == "")
                            {
                                _FieldDescriptor.SetValue(_Opportunity, "");
                            }
                            else if (typeof(System.Int32) == _FieldValue.GetType())
                            {
                                // The Int32 extremes are stored as "" here too.
                                if (((System.Int32)_FieldValue) == System.Int32.MinValue || ((System.Int32)_FieldValue) == System.Int32.MaxValue)
                                {
                                    _FieldDescriptor.SetValue(_Opportunity, "");
                                }
                                else
                                {
                                    _FieldDescriptor.SetValue(_Opportunity, _FieldValue);
                                }
                            }
                            else
                            {
                                // A truncating cast, as for products: "7.9" stores 7 and "25%"
                                // stores 25.
                                _FieldDescriptor.SetValue(_Opportunity, (System.Int32)System.Convert.ToDecimal(VALUE_STRING.TrimEnd(new char[1] { '%' })));
                            }
                            break;
                        case FieldDataType.Currency:
                        case FieldDataType.Double:
                            if (VALUE_STRING == "")
                            {
                                _FieldDescriptor.SetValue(_Opportunity, "");
                            }
                            else if (typeof(System.Decimal) == _FieldValue.GetType())
                            {
                                // A decimal is stored as given and a double is converted; other
                                // values are cleaned and parsed as text.
                                _FieldDescriptor.SetValue(_Opportunity, _FieldValue);
                            }
                            else if (typeof(System.Double) == _FieldValue.GetType())
                            {
                                _FieldDescriptor.SetValue(_Opportunity, System.Convert.ToDecimal(_FieldValue));
                            }
                            else
                            {
                                VALUE_STRING = VALUE_STRING.Replace("$", "").Replace(System.Globalization.NumberFormatInfo.CurrentInfo.NumberGroupSeparator, "").TrimEnd(new char[1] { '%' });
                                _FieldDescriptor.SetValue(_Opportunity, System.Convert.ToDecimal(VALUE_STRING));
                            }
                            break;
                        case FieldDataType.DateTime:
                        case FieldDataType.DateTimeOffset:
                        case FieldDataType.Date:
                            // Date conversion failures are swallowed here as well, so they never
                            // reach the rewrapping catch in the name overload.
                            try
                            {
                                System.Globalization.CultureInfo provider = new System.Globalization.CultureInfo("en-AU", true);
                                if (typeof(System.DateTime) == _FieldValue.GetType() && (DateTime)_FieldValue != System.DateTime.MinValue)
                                {
                                    _FieldDescriptor.SetValue(_Opportunity, _FieldValue);
                                }
                                else if (_FieldValue is Double)
                                {
                                    _FieldDescriptor.SetValue(_Opportunity, System.DateTime.FromOADate((Double)_FieldValue));
                                }
                                else if (_FieldValue is Decimal)
                                {
                                    _FieldDescriptor.SetValue(_Opportunity, System.DateTime.FromOADate(System.Convert.ToDouble((Decimal)_FieldValue)));
                                }
                                else
                                {
                                    // Text goes through ActClass2.parseDate, and a MinValue result
                                    // clears the field.
                                    DateTime d = ActClass2.parseDate(VALUE_STRING);
                                    if (d != System.DateTime.MinValue)
                                    {
                                        _FieldDescriptor.SetValue(_Opportunity, d);
                                    }
                                    else
                                    {
                                        _FieldDescriptor.SetValue(_Opportunity, "");
                                    }
                                }
                            }
                            catch
                            {
                            }
                            break;
                        case FieldDataType.PhoneNumber:
                            // Phone values are written through the phone manager's descriptor
                            // after formatting for the country derived from this opportunity.
                            var customFieldRef = actfw.PhoneManager.GetPhoneNumberFieldDescriptor(string.Format("{0}.{1}", _FieldDescriptor.TableName, _FieldDescriptor.ColumnName));
                            var countryFromThisEntity = actfw.PhoneManager.CountryNameFromEntity(_Opportunity);
                            customFieldRef.SetValue(_Opportunity, ActClass2.formatPhone(_FieldValue.ToString(), countryFromThisEntity, false));

                            break;
                        default:
                            // Field types not listed above are stored as their text.
                            _FieldDescriptor.SetValue(_Opportunity, VALUE_STRING);
                            break;
                    }
                }
            }
        }


        public Accessor getAccessorForUser(User _User)
        {
            // The accessor list is fetched and scanned on every call.
            Accessor[] ACCESSORS = this.actfw.Opportunities.GetAccessors();
            // Accessors are matched by enum text plus name. Example: a user named "Sam" matches
            // "User:Sam". This depends on the enum's ToString giving the bare value name.
            String ACCESSOR_STRING = "User:" + _User.DisplayName;
            for (int ii = 0; ii < ACCESSORS.Length; ii++)
            {
                string acc_string = ACCESSORS[ii].AccessorType.ToString() + ":" + ACCESSORS[ii].Name;
                if (acc_string == ACCESSOR_STRING)
                {
                    return ACCESSORS[ii];
                }
            }
            // No match returns Accessor.Empty rather than null, so callers compare the result
            // against that value.
            return Accessor.Empty;
        }

        public Accessor getAccessorForTeam(string _TeamName)
        {
            // An empty team name returns Accessor.Empty without fetching the accessors. The match
            // is exact and case-sensitive on "Team:" followed by the name.
            if (!string.IsNullOrEmpty(_TeamName))
            {
                Accessor[] ACCESSORS = this.actfw.Opportunities.GetAccessors();
                String ACCESSOR_STRING = "Team:" + _TeamName;
                for (int ii = 0; ii < ACCESSORS.Length; ii++)
                {
                    string acc_string = ACCESSORS[ii].AccessorType.ToString() + ":" + ACCESSORS[ii].Name;
                    if (acc_string == ACCESSOR_STRING)
                    {
                        return ACCESSORS[ii];
                    }
                }
            }
            return Accessor.Empty;
        }

        public Accessor getAccessorForTeam(Team _Team)
        {
            // Same matching, using the team's Name. A null team returns Accessor.Empty.
            if (_Team != null)
            {
                Accessor[] ACCESSORS = this.actfw.Opportunities.GetAccessors();
                String ACCESSOR_STRING = "Team:" + _Team.Name;
                for (int ii = 0; ii < ACCESSORS.Length; ii++)
                {
                    string acc_string = ACCESSORS[ii].AccessorType.ToString() + ":" + ACCESSORS[ii].Name;
                    if (acc_string == ACCESSOR_STRING)
                    {
                        return ACCESSORS[ii];
                    }
                }
            }
            return Accessor.Empty;
        }


        public OpportunityList getOpportunitiesEditedAfter(DateTime _EditDate)
        {
            // getFieldDescriptor throws when "LastModify" does not resolve, so the null branch
            // covers only a lookup that returns null.
            MutableEntityFieldDescriptor fd = this.getFieldDescriptor("LastModify", true);
            if (fd != null)
            {
                // The date is passed as its current-culture ToString text. The comparison is
                // greater-or-equal, so an opportunity modified exactly at _EditDate is included.
                Criteria[] criteria = new Criteria[] { 
                            new Criteria(LogicalOperator.BeginGroup, 0, 0, actfw.Lookups.GetCriteriaColumn(fd), OperatorEnum.GreaterThanOrEqual, _EditDate.ToString())
                        };
                return actfw.Lookups.LookupOpportunitiesReplace(criteria).GetOpportunities((SortCriteria[])null);
            }
            else
            {
                return null;
            }
        }


        public OpportunityLookup getOpportunitiesByField(string _SearchFieldName, object _SearchValue)
        {
            MutableEntityFieldDescriptor fd = this.getFieldDescriptor(_SearchFieldName, true);
            if (fd != null)
            {
                // Builds one equality criterion on the resolved field. The lookup itself is
                // returned, and its opportunities are read with GetOpportunities, as
                // getOpportunitiesEditedAfter does.
                Criteria[] criteria = new Criteria[] { 
                    new Criteria(LogicalOperator.BeginGroup, 0, 0, actfw.Lookups.GetCriteriaColumn(fd), OperatorEnum.Equals, _SearchValue)
                };
                return this.actfw.Lookups.LookupOpportunitiesReplace(criteria);
            }
            else
            {
                return null;
            }
        }


        /// <summary>
        /// CONVERT STATUS STRING INTO ENUMERATION
        /// </summary>
        public OpportunityStatus GetOpportunityStatus(String STATUS_STRING)
        {
            if (!string.IsNullOrEmpty(STATUS_STRING))
            {
                // Matching is exact and case-sensitive, unlike in setField, so "closed won" and
                // "Closed (W)" give Open here. Null or empty text also gives Open. The accepted
                // texts are the ones StatusNumberToString produces.
                switch (STATUS_STRING)
                {
                    case "Closed Lost":
                        return OpportunityStatus.ClosedLost;
                    case "Closed Won":
                        return OpportunityStatus.ClosedWon;
                    case "Inactive":
                        return OpportunityStatus.Inactive;
                    case "Open":
                    default:
                        return OpportunityStatus.Open;
                }
            }
            return OpportunityStatus.Open;
        }

        

        public SortCriteria[] SortByField(String _FieldName)
        {
            // Builds a single ascending sort on the resolved field; an unknown name throws from
            // getFieldDescriptor.
            return new SortCriteria[1] { new SortCriteria((System.ComponentModel.PropertyDescriptor)this.getFieldDescriptor(_FieldName, true), System.ComponentModel.ListSortDirection.Ascending) };
        }

        /// <summary>
		/// Gets the SortCriteria[] array used for ordering Opportunities by created date (ascending).
		/// </summary>
		public SortCriteria[] SortByCreateDate
        {
            get
            {
                // A new array is built on every read, and "CreateDate" is resolved each time.
                return new SortCriteria[1] { new SortCriteria((System.ComponentModel.PropertyDescriptor)getFieldDescriptor("CreateDate", true), System.ComponentModel.ListSortDirection.Ascending) };
            }
        }



        public Contact getContact(Opportunity _Opportunity)
        {
            // Returns the first linked contact in ActClass2's contact-name order, or null when
            // none is linked.
            ContactList list = _Opportunity.GetContacts(ActClass2.Contacts.SortBy_ContactName);
            if (list != null && list.Count > 0)
                return list[0];
            else
                return null;
        }

        public Company getCompany(Opportunity _Opportunity)
        {
            // Returns the first linked company in ActClass2's company-name order, or null when
            // none is linked.
            CompanyList list = _Opportunity.GetCompanies(ActClass2.Companies.SortBy_CompanyName);
            if (list != null && list.Count > 0)
                return list[0];
            else
                return null;
        }

        public Process getProcess(string _ProcessName)
        {
            // Only active processes are searched, and the comparison is case-sensitive. The stored
            // name is trimmed but _ProcessName is not, so a process saved as "Sales " matches
            // "Sales", while an argument with extra spaces never matches.
            Process[] allOppProcesses = actfw.StageManager.ActiveProcesses;
            for (int i = 0; i < allOppProcesses.Length; i++)
            {
                Process tstProcess = allOppProcesses[i];
                if (tstProcess.Name.Trim() == _ProcessName)
                {
                    return tstProcess;
                }
            }
            throw new Exception(String.Format("Could not find process with the name '{0}'.", _ProcessName));
        }

        public Stage getStage(string _ProcessName, string _StageName)
        {
            Process opp_Process = this.getProcess(_ProcessName);
            return this.getStage(opp_Process, _StageName);
        }

        public Stage getStage(Process _Process, string _StageName)
        {
            Stage[] allProcStages = _Process.Stages;
            // Exact, case-sensitive match on the stage name within the given process; no match
            // throws.
            for (int j = 0; j < allProcStages.Length; j++)
            {
                Stage tstStage = allProcStages[j];
                if (tstStage.Name == _StageName)
                {
                    return tstStage;
                }
            }
            throw new Exception(String.Format("Can not find stage '{0}' within process '{1}'.", _Process.Name, _StageName));
        }

        public Stage getStage(string _ProcessName, int _StageNumber)
        {
            Process opp_Process = this.getProcess(_ProcessName);
            return this.getStage(opp_Process, _StageNumber);
        }

        public Stage getStage(Process _Process, int _StageNumber)
        {
            Stage[] allProcStages = _Process.Stages;
            // Matches on Stage.Number rather than on the position in the array.
            for (int j = 0; j < allProcStages.Length; j++)
            {
                Stage tstStage = allProcStages[j];
                if (tstStage.Number == _StageNumber)
                {
                    return tstStage;
                }
            }
            throw new Exception(String.Format("Can not find stage '{0}' within process '{1}'.", _Process.Name, _StageNumber));
        }


        /// <summary>
        /// The callback that runs in place of the stock New action. It takes no arguments, so any
        /// context it needs must come from elsewhere.
        /// </summary>
        public delegate void NewOpportunityFunction();
        /// <summary>
        /// Set by Override_NewOpportunity. NewOppBtn_Event calls it and does nothing while it is
        /// null.
        /// </summary>
        NewOpportunityFunction newOppHandler;

        /// <summary>
        /// NoInlining is applied to this method and to the event handlers below, so the JIT never
        /// inlines them.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Override_NewOpportunity(NewOpportunityFunction NEW_OPP_FUNCTION) {
            // Stores the handler and waits for the opportunity view to load; nothing changes in
            // the UI until then. A second call replaces the handler and adds another ViewLoaded
            // subscription.
            this.newOppHandler = NEW_OPP_FUNCTION;
            actapp.ViewLoaded += new ViewEventHandler(this.actapp_ViewLoaded);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void actapp_ViewLoaded(object sender, ViewEventArgs e)
        {
            // Views other than the opportunity view are ignored, and the subscription stays in
            // place until that view loads.
            if (e.View.InterfaceDisplayName() == "OpportunityView")
            {
                // The toolbar controller, the toolbar and its New button are reached by member
                // name through ActClass_Reflection. When the button is not found, no swap happens,
                // but the ItemAdded watch is still set up.
                object TOP_UI_Controller = ActClass_Reflection.getMember(e.View, "TopUI");
                ToolStrip tlstrip = ActClass_Reflection.getMember(TOP_UI_Controller, "actTopUI") as ToolStrip;
                ToolStripButton btn = ActClass_Reflection.getMember(TOP_UI_Controller, "btnNew") as ToolStripButton;
                if (btn != null)
                {
                    // The replacement copies the stock button's text, image and size, and its
                    // Click runs the stored handler. It is appended at the end of the toolbar's
                    // items, not at the stock button's former position.
                    ToolStripButton actBtn = new ToolStripButton(btn.Text, btn.Image);
                    actBtn.Size = btn.Size;
                    actBtn.Click += NewOppBtn_Event;
                    tlstrip.Items.Remove(btn);
                    tlstrip.Items.Add(actBtn);
                }

                // Subscribed after the swap so the Add above does not trigger it; it then catches
                // the stock button being put back later.
                tlstrip.ItemAdded += tlstrip_ItemAdded;

                // Unsubscribing means the swap runs only on the first load of the opportunity
                // view.
                actapp.ViewLoaded -= actapp_ViewLoaded;
            }
        }



        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void NewOppBtn_Event(object sender, EventArgs e)
        {
            // With no handler stored, clicking the replacement button does nothing.
            if (this.newOppHandler != null) {
                this.newOppHandler();
            }
        }


        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void tlstrip_ItemAdded(object sender, ToolStripItemEventArgs e) {
            // The members are looked up again from the application's current view, not from the
            // toolbar that raised the event.
            object TOP_UI_Controller = ActClass_Reflection.getMember(actapp.CurrentView, "TopUI");
            ToolStripButton btn = ActClass_Reflection.getMember(TOP_UI_Controller, "btnNew") as ToolStripButton;
            ToolStrip tlstrip = ActClass_Reflection.getMember(TOP_UI_Controller, "actTopUI") as ToolStrip;

            // Items other than the stock button also raise this event; while the stock button is
            // not found in the toolbar the handler stays attached and waits for a later addition.
            if (btn != null && tlstrip.Items.Contains(btn))
            {
                // Detaching before Items.Add stops this handler from running again for the button
                // it adds itself. After one swap the handler is gone, so a later re-addition of
                // the stock button is left as it is.
                tlstrip.ItemAdded -= tlstrip_ItemAdded;

                ToolStripButton actBtn = new ToolStripButton(btn.Text, btn.Image);
                actBtn.Size = btn.Size;
                actBtn.Click += NewOppBtn_Event;
                tlstrip.Items.Remove(btn);
                tlstrip.Items.Add(actBtn);
            }
        }


        public string StatusNumberToString(int STATUSNUM)
        {
            // Maps 0 to 3 onto the status texts GetOpportunityStatus accepts, so
            // GetOpportunityStatus(StatusNumberToString(1)) gives ClosedWon. Any other number
            // gives an empty string, which GetOpportunityStatus turns into Open.
            switch (STATUSNUM)
            {
                case 0:
                    return "Open";
                case 1:
                    return "Closed Won";
                case 2:
                    return "Closed Lost";
                case 3:
                    return "Inactive";
            }
            return "";
        }
    }
}
