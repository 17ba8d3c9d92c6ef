/*
 * Reads opportunity data through the Act framework handle taken from an ActClass2: it totals
 * product discounts, fetches opportunities and products, and resolves field descriptors by display
 * name, by column name or by "TABLE.COLUMN" text. The name-based getField overloads first resolve
 * a descriptor and then hand it to the descriptor overloads, which call GetValue on the
 * opportunity. Most descriptor lookups throw a plain Exception when nothing matches, so callers
 * should expect exceptions rather than nulls.
 */
using System;
using Act.Framework;
using Act.Framework.ComponentModel;
using Act.Framework.Entities;
using Act.Framework.MutableEntities;
using Act.Framework.Opportunities;
using Act.Framework.CustomEntities;
using Act.Framework.ProcessScheduling;
using Act.Shared.Collections;
using IxviVex;


namespace IxviVex
{
    public partial class ActClass_Opportunities
    {
        ActClass2 ac;
        Act.Framework.ActFramework actfwk;

        public ActClass_Opportunities(ActClass2 _ActClass2)
        {
            ac = _ActClass2;
            // The framework reference is copied once here, so every later lookup uses the instance
            // ac held at construction time.
            actfwk = ac.actfwk;
        }

        /// <summary>
        /// Sums (Price - Discountprice) * Quantity over the opportunity's products, e.g. price 100,
        /// discount price 80 and quantity 3 add 60. A null opportunity, a null product list or an
        /// empty one gives 0.
        /// </summary>
        public decimal TotalDiscount(Act.Framework.Opportunities.Opportunity OPP)
        {
            decimal discountAmt = 0;

            if ((OPP != null))
            {
                var productList = OPP.GetProducts(null);
                if (productList != null && productList.Count > 0)
                {
                    foreach (Act.Framework.Opportunities.OpportunityProduct product in productList)
                    {
                        discountAmt = discountAmt + (((product.Price - product.Discountprice) * product.Quantity));

                    }
                }
            }
            return discountAmt;
        }

        public Act.Framework.Opportunities.Opportunity getOppportunity(Guid _ID)
        {
            // Asks for a single ID and returns the first element of the result, with no check that
            // anything came back.
            return actfwk.Opportunities.GetOpportunitiesByID(null, new Guid[] { _ID })[0];
        }

        public Act.Framework.Opportunities.Product getProduct(string _Name)
        {
            return actfwk.Products.GetProductByName(_Name);
        }

        public Act.Framework.Opportunities.Product getProductByItemNumber(string _ItemNumber)
        {
            return ((actfwk.Products.WithItemNumber(_ItemNumber)));
        }

        public MutableEntityFieldDescriptor getFieldDescriptor_ByDisplayName(String _FieldName)
        {
            // Get the field descriptor --
            MutableEntityFieldDescriptor OPPFD = null;

            // Names containing "SITELOC" skip the display-name search. The name is then at least
            // seven characters long, so reading index 1 is always in range.
            if (_FieldName.IndexOf("SITELOC") > -1)
            {
                // An upper-case second character selects the overload that takes true. Otherwise
                // the name is looked up as a column name, e.g. "tbl.SITELOC" has 'b' second and
                // goes to the column lookup.
                if (char.IsUpper(_FieldName[1]))
                {
                    OPPFD = actfwk.Opportunities.GetMutableEntityFieldDescriptor(_FieldName, true);
                }
                else
                {
                    OPPFD = actfwk.Opportunities.GetMutableEntityFieldDescriptor(_FieldName, FieldNameType.ColumnName);
                }
            }
            else
            {
                // Linear, case-insensitive scan of display names where the first match wins. The
                // cast throws InvalidCastException if the matched descriptor is not a
                // MutableEntityFieldDescriptor.
                DBFieldDescriptor[] ds = actfwk.Opportunities.GetFieldDescriptors();

                int i = 0;
                while (i < ds.Length)
                {
                    DBFieldDescriptor fd = ds[i];
                    if (_FieldName.ToLower() == fd.DisplayName.ToLower())
                    {
                        OPPFD = (MutableEntityFieldDescriptor)fd;
                        return OPPFD;
                    }
                    i++;
                }

                // Falls back to the framework's own display-name lookup. Its exceptions are
                // swallowed, so any failure ends at the "not found" exception below.
                try
                {
                    var x = actfwk.Opportunities.GetMutableEntityFieldDescriptor(_FieldName, FieldNameType.DisplayName);
                    if (x != null)
                    {
                        return x;
                    }
                }
                catch { }

                throw new Exception(String.Format("Field Descriptor not found for display name:{0}", _FieldName));
            }

            // Reached only from the SITELOC branch, and returns whatever the framework lookup
            // gave, which may be null.
            return OPPFD;
        }

        /// <summary>
        /// Resolution order is the SITELOC lookup, then the framework display-name lookup when
        /// SEARCH_ALIAS is true, then a scan that matches either the display name or
        /// "TABLE.COLUMN", both case-insensitively. Exceptions in the first two steps are swallowed
        /// so the next step still runs.
        /// </summary>
        public MutableEntityFieldDescriptor getFieldDescriptor(String _FieldName, bool SEARCH_ALIAS = true)
        {
            // Get the field descriptor --
            MutableEntityFieldDescriptor OPPFD = null;

            try
            {
                if (_FieldName.IndexOf("SITELOC") > -1)
                {
                    if (char.IsUpper(_FieldName[1]))
                    {
                        OPPFD = actfwk.Opportunities.GetMutableEntityFieldDescriptor(_FieldName, true);
                    }
                    else
                    {
                        OPPFD = actfwk.Opportunities.GetMutableEntityFieldDescriptor(_FieldName, FieldNameType.ColumnName);
                    }
                    return OPPFD;
                }
            }
            catch
            {
            }

            bool useAlias = SEARCH_ALIAS;
            if (useAlias)
            {
                // Try looking up the field descriptor by the display name
                try
                {
                    var x =  actfwk.Opportunities.GetMutableEntityFieldDescriptor(_FieldName, FieldNameType.DisplayName);
                    if (x != null)
                    {
                        OPPFD = x;
                        return OPPFD;
                    }
                }
                catch { }
            }

            var fldDescList = actfwk.Opportunities.GetFieldDescriptors();
            for (int count = 0; count < fldDescList.Length; count++)
            {
                var field = fldDescList[count];

                if (_FieldName.ToLower() == field.DisplayName.ToLower())
                {
                    OPPFD = (MutableEntityFieldDescriptor)field;
                    break;
                }
                else if (String.Format("{0}.{1}", field.TableName, field.ColumnName).ToUpper() == _FieldName.ToUpper())
                {
                    OPPFD = (MutableEntityFieldDescriptor)field;
                    break;
                }
            }

            if (OPPFD != null)
            {
                return OPPFD;
            }
            throw new Exception(String.Format("Field Descriptor not found for database or display name:{0}", _FieldName));

        }

        /// <summary>
        /// Scans opportunity-product descriptors. A "TABLE.COLUMN" match is exact and
        /// case-sensitive, while a display-name match ignores case.
        /// </summary>
        public Act.Framework.CustomEntities.CustomEntityFieldDescriptor getOpportunityProductFieldDescriptor(String _FieldName)
        {
            try
            {
                var fieldDescriptors = actfwk.Products.OpportunityProductManager.GetFieldDescriptors();
                for (int count = 0; count < fieldDescriptors.Length; count++)
                {
                    var field = fieldDescriptors[count];

                    var db_fld_name = String.Format("{0}.{1}", field.TableName, field.ColumnName);
                    if (db_fld_name == _FieldName)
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
            throw new Exception("Field Descriptor not found for field: " + _FieldName);


        }
        public Act.Framework.CustomEntities.CustomEntityFieldDescriptor getProductFieldDescriptor(String _FieldName)
        {
            // Delegates unchanged to the display-name search over product custom entity
            // descriptors.
            return getSuperProductFieldDescriptor(_FieldName);

        }

        public Act.Framework.CustomEntities.CustomEntityFieldDescriptor getSuperProductFieldDescriptor(String _FieldName)
        {
            try
            {
                actfwk.Products.GetFieldDescriptors();
                var fieldDescriptors = actfwk.Products.OpportunityProductManager.GetCustomEntityFieldDescriptors();
                for (int count = 0; count < fieldDescriptors.Length; count++)
                {
                    var field = fieldDescriptors[count];

                    // Descriptors with a null display name are skipped. Only the display name is
                    // compared, case-insensitively.
                    if (field.DisplayName != null && _FieldName.ToLower() == field.DisplayName.ToLower())
                    {
                        return (CustomEntityFieldDescriptor)field;
                    }

                }
            }
            catch
            {
            }
            throw new Exception(String.Format("Field Descriptor not found for field:{0}", _FieldName));


        }

        /// <summary>
        /// Matches only the exact, case-sensitive "TABLE.COLUMN" text, so "tbl.col" does not find
        /// "TBL.COL".
        /// </summary>
        public Act.Framework.CustomEntities.CustomEntityFieldDescriptor getProductFieldDescriptor_ByColumnName(String _FieldName)
        {
            try
            {
                var fieldDescriptors = actfwk.Products.OpportunityProductManager.GetCustomEntityFieldDescriptors();
                for (int count = 0; count < fieldDescriptors.Length; count++)
                {
                    var field = fieldDescriptors[count];

                    if (_FieldName == string.Format("{0}.{1}", field.TableName, field.ColumnName))
                    {
                        return (CustomEntityFieldDescriptor)field;
                    }
                }
            }
            catch
            {
            }
            throw new Exception("Field Descriptor not found for field: " + _FieldName);


        }

       

        /// <summary>
        /// getFieldDescriptor throws when no match is found, so the string.Empty result is returned
        /// only when the SITELOC lookup yields null.
        /// </summary>
        public object getField(Act.Framework.Opportunities.Opportunity _Opportunity, string _FieldName)
        {
            MutableEntityFieldDescriptor _FieldDescriptor = getFieldDescriptor(_FieldName);

            if (_FieldDescriptor == null)
            {
                return string.Empty;
            }

            return _FieldDescriptor.GetValue(_Opportunity);
        }

        /// <summary>
        /// A null descriptor gives string.Empty rather than null. Otherwise the raw stored value is
        /// returned, which may be null or DBNull.
        /// </summary>
        public object getField(Act.Framework.Opportunities.Opportunity _Opportunity, MutableEntityFieldDescriptor _FieldDescriptor)
        {
            object value = null;



            if (_FieldDescriptor != null)
            {
               value = _FieldDescriptor.GetValue(_Opportunity);
            }
            else
            {
                value = string.Empty;
            }

            return value;
        }

        /// <summary>
        /// Resolves the name with alias search on, so an unknown name throws before any value is
        /// read.
        /// </summary>
        public bool getField_Bool(Act.Framework.Opportunities.Opportunity _Opportunity, string _FieldName)
        {
            MutableEntityFieldDescriptor _FieldDescriptor = getFieldDescriptor(_FieldName);

            return getField_Bool(_Opportunity, _FieldDescriptor);
        }
        /// <summary>
        /// Returns false when the opportunity or descriptor is null, or when the stored value is
        /// null or DBNull.
        /// </summary>
        public bool getField_Bool(Act.Framework.Opportunities.Opportunity _Opportunity, MutableEntityFieldDescriptor _FieldDescriptor)
        {
            bool value = false;

            if (_FieldDescriptor != null && _Opportunity != null)
            {
                object test_value = getField(_Opportunity, _FieldDescriptor);

                if (test_value != null && test_value != DBNull.Value)
                {
                    // For fields typed Bool the value is unboxed directly.
                    if (_FieldDescriptor.ACTFieldType == Act.Framework.Database.FieldDataType.Bool)
                    {
                        value = (bool)test_value;
                    }
                    else
                    {
                        // For other field types, only a value whose runtime type is bool is
                        // accepted, via a ToString and TryParse round trip. A string such as
                        // "true" or a number leaves the result false.
                        bool flag = false;
                        if (test_value.GetType() == typeof(bool))
                        {
                            bool parsed = bool.TryParse(test_value.ToString(), out flag);
                            if (parsed)
                            {
                                value = flag;
                            }
                        }
                    }
                }
            }

            return value;
        }
        /// <summary>
        /// Resolves the name with the default alias search, which throws on an unknown name, then
        /// delegates to the descriptor overload.
        /// </summary>
        public DateTime getField_DateTime(Act.Framework.Opportunities.Opportunity _Opportunity, string _FieldName)
        {
            MutableEntityFieldDescriptor _FieldDescriptor = getFieldDescriptor(_FieldName);

            return getField_DateTime(_Opportunity, _FieldDescriptor);
        }
    }
}
