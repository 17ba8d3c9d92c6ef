using System;
using System.Collections.Generic;
using Act.Framework.ComponentModel;
using Act.Framework.Database;
using Act.Framework.MutableEntities;

using IxviVex;

namespace IxviVex
{
    public class ActClass_MutableEntities
    {
        private ActClass2 ac;
        private Act.Framework.ActFramework actfwk;

        /// <summary>
        /// The maximum length, in characters, that the add-in uses for character fields.
        /// </summary>
        public static int MaximumCharacterFieldLength = 450;

        public ActClass_MutableEntities(ActClass2 _ActClass2)
        {
            this.ac = _ActClass2;
            this.actfwk = this.ac.actfwk;
        }

        /// <summary>
        /// Gets the ACT 7 field descriptor for the specified field in the specified record type.
        /// </summary>
        /// <param name="RecordType">ACT! Record Type (Contacts, Companies, Groups or Opportunities)</param>
        /// <param name="_FieldName">Name of the desired field</param>
        /// <returns>A valid ACT 7 MutableEntityFieldDescriptor object</returns>
        public Act.Framework.MutableEntities.MutableEntityFieldDescriptor getFieldDescriptor(Act.Framework.RecordType _RecordType, string _FieldName)
        {
            Act.Framework.MutableEntities.MutableEntityFieldDescriptor oFD;

            switch (_RecordType)
            {
                case Act.Framework.RecordType.Contact:
                    oFD = this.ac.Contacts.getFieldDescriptor(_FieldName);
                    break;
                case Act.Framework.RecordType.Company:
                    oFD = this.ac.Companies.getFieldDescriptor(_FieldName);
                    break;
                case Act.Framework.RecordType.Group:
                    oFD = this.ac.Groups.getFieldDescriptor(_FieldName);
                    break;
                case Act.Framework.RecordType.Opportunity:
                    // Opportunities take an extra true argument that the other record types do
                    // not.
                    oFD = this.ac.Opportunities.getFieldDescriptor(_FieldName, true);
                    break;
                default:
                    // Record types other than these four are not supported and throw.
                    throw new Exception(string.Format("field descriptor for {0} record type could not be found", _FieldName));
            }
            return oFD;
        } // getFieldDescriptor

        /// <summary>
        /// Gets an ACT! field descriptor from the specified class
        /// </summary>
        /// <param name="_FieldName"></param>
        /// <returns></returns>
        public MutableEntityFieldDescriptor getFieldDescriptor(string _FieldName)
        {
            MutableEntityFieldDescriptor oFD = null;
            // Only the first dot-separated part is tested, and by substring, so "Company.Name" and
            // "CONTACT_X.Field" both resolve; the full name is still passed to the lookup.
            string[] arrFieldName = _FieldName.Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
            // Tests run in this order, so a prefix that contains both "company" and "contact"
            // resolves to companies.
            if (arrFieldName[0].ToLower().Contains("company"))
            {
                oFD = this.ac.Companies.getFieldDescriptor(_FieldName);
            }
            else if (arrFieldName[0].ToLower().Contains("contact"))
            {
                oFD = this.ac.Contacts.getFieldDescriptor(_FieldName);
            }
            else if (arrFieldName[0].ToLower().Contains("group"))
            {
                oFD = this.ac.Groups.getFieldDescriptor(_FieldName);
            }
            else if (arrFieldName[0].ToLower().Contains("opportunity"))
            {
                oFD = this.ac.Opportunities.getFieldDescriptor(_FieldName, true);
            }
            else
            {
                // Thrown when the prefix names none of the four record types; a name that is empty
                // or only dots fails earlier, because the split leaves no first element.
                throw new Exception(string.Format("Error: Unable to determine record type from fieldname {0}", _FieldName));
            }
            return oFD;
        } // getFieldDescriptor

        /// <summary>
        /// Gets the field descriptor for the specified entity object and field.
        /// </summary>
        /// <param name="_Entity">Entity Record</param>
        /// <param name="_FieldName">Field name</param>
        /// <returns>The field descriptor for the specified record and field</returns>
        public MutableEntityFieldDescriptor getFieldDescriptor(MutableEntity _Entity, string _FieldName)
        {
            MutableEntityFieldDescriptor oFD;

            // Exact type comparison: a subclass of one of these entity types is not matched and
            // falls through to the exception.
            if (_Entity.GetType() == typeof(Act.Framework.Contacts.Contact))
            {
                oFD = this.ac.Contacts.getFieldDescriptor(_FieldName);
            }
            else if (_Entity.GetType() == typeof(Act.Framework.Companies.Company))
            {
                oFD = this.ac.Companies.getFieldDescriptor(_FieldName);
            }
            else if (_Entity.GetType() == typeof(Act.Framework.Groups.Group))
            {
                oFD = this.ac.Groups.getFieldDescriptor(_FieldName);
            }
            else if (_Entity.GetType() == typeof(Act.Framework.Opportunities.Opportunity))
            {
                oFD = this.ac.Opportunities.getFieldDescriptor(_FieldName, true);
            }
            else
            {
                throw new Exception(string.Format("Error: Unable to determine record type of entity for fieldname {0}", _FieldName));
            }
            return oFD;
        } // getFieldDescriptor

        /// <summary>
        /// This function mimics the behavior of the DotNET PropertyDescriptor.getvalue method
        /// </summary>
        /// <param name="_Entity"></param>
        /// <param name="_Field"></param>
        /// <returns></returns>
        public object getField(MutableEntity _Entity, MutableEntityFieldDescriptor _Field)
        {
            return _Field.GetValue(_Entity);
        }

        /// <summary>
        /// This function mimics the behavior of the DotNET PropertyDescriptor.getvalue method
        /// </summary>
        /// <param name="_Entity"></param>
        /// <param name="_FieldName"></param>
        /// <returns></returns>
        public object getField(MutableEntity _Entity, string _FieldName)
        {
            MutableEntityFieldDescriptor FD;
            FD = this.getFieldDescriptor(_Entity, _FieldName);
            return FD.GetValue(_Entity);
        }

        /// <summary>
        /// Gets the value of a yes/no field (bool)
        /// </summary>
        /// <param name="_Entity">Entity object to get field from</param>
        /// <param name="_FieldName">Field name</param>
        /// <returns>Field value</returns>
        public bool getField_Bool(MutableEntity _Entity, string _FieldName)
        {
            MutableEntityFieldDescriptor oFD;
            oFD = this.getFieldDescriptor(_Entity, _FieldName);
            return this.getField_Bool(_Entity, oFD);
        }

        /// <summary>
        /// Gets the value of a yes/no field (bool)
        /// </summary>
        /// <param name="_Entity">Entity object to get field from</param>
        /// <param name="_FieldDescriptor">Field descriptor</param>
        /// <returns>Field value</returns>
        public bool getField_Bool(MutableEntity _Entity, MutableEntityFieldDescriptor _FieldDescriptor)
        {
            object oValue;
            bool bReturnValue;
            bool bBooleanValue;
            bool bGetMethodAttempted;

            // Both operands are always evaluated here, but the result is only true when neither
            // argument is null.
            if (_FieldDescriptor != null & _Entity != null)
            {
                oValue = _FieldDescriptor.GetValue(_Entity);
                if (oValue == System.DBNull.Value || oValue == null)
                {
                    bReturnValue = false; // Empty field
                }
                else if (_FieldDescriptor.ACTFieldType == Act.Framework.Database.FieldDataType.YesNo)
                {
                    bReturnValue = (bool)oValue;
                }
                else if (oValue.GetType() == typeof(bool))
                {
                    bGetMethodAttempted = bool.TryParse(oValue.ToString(), out bBooleanValue);
                    if (bGetMethodAttempted)
                    {
                        bReturnValue = bBooleanValue;
                    }
                    else
                        bReturnValue = false;
                }
                else
                {
                    bReturnValue = false;
                }
            }
            else
                bReturnValue = false;

            return bReturnValue;
        }

        /// <summary>
        /// Gets field value of currency for contact record
        /// </summary>
        /// <param name="_Entity"></param>
        /// <param name="_FieldName"></param>
        /// <returns></returns>
        public decimal getField_Decimal(MutableEntity _Entity, string _FieldName)
        {
            MutableEntityFieldDescriptor oFD;
            oFD = this.getFieldDescriptor(_Entity, _FieldName);
            return this.getField_Decimal(_Entity, oFD);
        }

        /// <summary>
        /// Gets field value of currency for contact record
        /// </summary>
        /// <returns></returns>
        public decimal getField_Decimal(MutableEntity _Entity, MutableEntityFieldDescriptor _FieldDescriptor)
        {
            object oValue = null;
            decimal dValue;
            if (_FieldDescriptor != null && _Entity != null)
            {
                oValue = _FieldDescriptor.GetValue(_Entity);

                // Decimal and currency values are returned only when the stored object really is a
                // decimal; a percent field holds an Int32 whole number, so 15 returns 15m, not
                // 0.15m.
                if ((_FieldDescriptor.ACTFieldType == Act.Framework.Database.FieldDataType.Decimal || _FieldDescriptor.ACTFieldType == Act.Framework.Database.FieldDataType.Currency) && oValue != null && oValue.GetType() == typeof(System.Decimal))
                {
                    dValue = (decimal)oValue;
                }
                else if (_FieldDescriptor.ACTFieldType == Act.Framework.Database.FieldDataType.Percent && oValue != null && oValue.GetType() == typeof(Int32))
                {
                    dValue = (decimal)((Int32)oValue);
                }
                else
                    dValue = 0;
            }
            else
            {
                // Missing field or record --> return 0
                dValue = 0;
            }
            return dValue;
        }

        /// <summary>
        /// Gets field value of currency for contact record
        /// </summary>
        /// <param name="_Entity"></param>
        /// <returns></returns>
        public decimal? getField_DecimalN(MutableEntity _Entity, string _FieldName)
        {
            MutableEntityFieldDescriptor oFD;
            oFD = this.getFieldDescriptor(_Entity, _FieldName);
            return this.getField_DecimalN(_Entity, oFD);
        }

        /// <summary>
        /// Gets field value of currency for contact record
        /// </summary>
        /// <param name="_Entity"></param>
        /// <returns></returns>
        public decimal? getField_DecimalN(MutableEntity _Entity, MutableEntityFieldDescriptor _FieldDescriptor)
        {
            // Starts as null so that an empty field, a missing record or an unsupported type can
            // be told apart from a real zero.
            decimal? decReturnValue = null;
            object oValue;
            if (_FieldDescriptor != null && _Entity != null)
            {
                oValue = _FieldDescriptor.GetValue(_Entity);
                if ((_FieldDescriptor.ACTFieldType == Act.Framework.Database.FieldDataType.Decimal || _FieldDescriptor.ACTFieldType == Act.Framework.Database.FieldDataType.Currency) && oValue != null && oValue.GetType() == typeof(System.Decimal))
                {
                    decReturnValue = (decimal)oValue;
                }
                else if (_FieldDescriptor.ACTFieldType == Act.Framework.Database.FieldDataType.Percent && oValue != null && oValue.GetType() == typeof(Int32))
                {
                    decReturnValue = (decimal)((Int32)oValue);// convert percentage (int32) to decimal
                }
            } // if field descriptor & entity is not null
            return decReturnValue;
        }

        /// <summary>
        /// Gets the string value of the specified field in the specified entity object.
        /// </summary>
        /// <param name="_Entity">Entity in which the field resides</param>
        /// <param name="_FieldName">Field name (in form of tablename.columnname)</param>
        /// <returns>Field contents as a string</returns>
        public string getField_String(MutableEntity _Entity, string _FieldName)
        {
            MutableEntityFieldDescriptor oFD;
            oFD = this.getFieldDescriptor(_Entity, _FieldName);
            return this.getField_String(_Entity, oFD);
        }

        /// <summary>
        /// Gets the field value for the specified field in the specified entity object, without using Reflection.
        /// </summary>
        /// <param name="_Entity">Entity in which the field resides</param>
        /// <param name="_FieldDescriptor">Field descriptor object</param>
        /// <returns>String containing the field value</returns>
        public string getField_String(MutableEntity _Entity, MutableEntityFieldDescriptor _FieldDescriptor)
        {
            object oValue = null;
            System.DateTime dDateValue;
            string sReturn;
            if (_FieldDescriptor != null && _Entity != null)
            {
                oValue = _FieldDescriptor.GetValue(_Entity);
                // Dates are returned as short date strings in the current culture, so the time
                // part of a DateTime field is dropped.
                if ((_FieldDescriptor.ACTFieldType == Act.Framework.Database.FieldDataType.Date || _FieldDescriptor.ACTFieldType == Act.Framework.Database.FieldDataType.DateTime) && oValue != null && oValue.GetType() == typeof(System.DateTime))
                {
                    dDateValue = (System.DateTime)oValue;
                    sReturn = dDateValue.ToShortDateString();
                }
                else
                {
                    // Null and DBNull both become an empty string, which the blank check in
                    // setField_IfFieldBlank relies on.
                    sReturn = oValue != null && oValue != System.DBNull.Value ? oValue.ToString() : "";
                }
            }
            else
            {
                sReturn = string.Empty;
            }
            return sReturn;
        }

        /// <summary>
        /// Gets field values without using reflection.
        /// The value is read from the linked record that matches the field descriptor's record type, which helps get
        /// opportunity values in which the opportunity is linked to multiple contacts or companies.
        /// </summary>
        /// <param name="_Contact">Linked contact</param>
        /// <param name="_Company">Linked company</param>
        /// <param name="_Group">Linked group</param>
        /// <param name="_Opportunity">Linked opportunity</param>
        /// <param name="_FieldDescriptor">Field descriptor for the field to be extracted</param>
        /// <param name="_RecordId">Record ID for the table being queried</param>
        /// <returns></returns>
        public string getField_String(Act.Framework.Contacts.Contact _Contact, Act.Framework.Companies.Company _Company, Act.Framework.Groups.Group _Group,
            Act.Framework.Opportunities.Opportunity _Opportunity, Act.Framework.MutableEntities.MutableEntityFieldDescriptor _FieldDescriptor,
            out System.Guid _RecordId)
        {
            MutableEntity oParentRecord;
            bool blnGroup;
            bool blnCompany;
            object oValue;
            DateTime dVal;
            string sReturn;
            // The record ID stays Guid.Empty when no matching linked record was given, so callers
            // can tell that no value was read.
            _RecordId = Guid.Empty;
            oParentRecord = null;

            // The descriptor's type picks which linked record is read. A descriptor that is not a
            // contact, company or group descriptor is taken to belong to the opportunity.
            if (_FieldDescriptor is Act.Framework.Contacts.ContactFieldDescriptor)
            {
                oParentRecord = _Contact as MutableEntity;
            }
            else
            {
                blnCompany = _FieldDescriptor is Act.Framework.Companies.CompanyFieldDescriptor;
                if (blnCompany)
                {
                    oParentRecord = _Company as MutableEntity;
                }
                else
                {
                    blnGroup = _FieldDescriptor is Act.Framework.Groups.GroupFieldDescriptor;
                    if (blnGroup)
                    {
                        oParentRecord = _Group as MutableEntity;
                    }
                    else if (_FieldDescriptor != null)
                    {
                        oParentRecord = _Opportunity as MutableEntity;
                    }
                }
            } // if _FieldDescriptor is Act.Framework.Contacts.ContactFieldDescriptor
            if (_FieldDescriptor != null && oParentRecord != null)
            {
                // The ID reported is that of the record the value was actually read from, which
                // may differ from the record the caller started with.
                _RecordId = oParentRecord.ID;
                oValue = _FieldDescriptor.GetValue(oParentRecord);
                if ((_FieldDescriptor.ACTFieldType == Act.Framework.Database.FieldDataType.Date || _FieldDescriptor.ACTFieldType == Act.Framework.Database.FieldDataType.DateTime) && oValue != null && oValue.GetType() == typeof(System.DateTime))
                {
                    dVal = (System.DateTime)oValue;
                    sReturn = dVal.ToShortDateString();
                }
                else
                {
                    sReturn = oValue != null && oValue != System.DBNull.Value ? oValue.ToString() : "";
                }
            }
            else
            {
                sReturn = string.Empty;
            }

            return sReturn;
        }

        /// <summary>
        /// Sets the value of the specified field IF it is currently blank/null
        /// </summary>
        /// <param name="_Entity">Entity object to find field in</param>
        /// <param name="_FieldName">Field name to replace value of</param>
        /// <param name="_FieldValue">Field value to replace</param>
        public void setField_IfFieldBlank(MutableEntity _Entity, string _FieldName, object _FieldValue)
        {
            MutableEntityFieldDescriptor oFD;
            oFD = this.getFieldDescriptor(_Entity, _FieldName);
            this.setField_IfFieldBlank(_Entity, oFD, _FieldValue);
        }

        /// <summary>
        /// Sets the value of the specified field IF it is currently blank/null
        /// </summary>
        /// <param name="_Entity">Entity object to find field in</param>
        /// <param name="_FieldDescriptor">Field descriptor object of field to replace</param>
        /// <param name="_FieldValue">Field value to replace</param>
        public void setField_IfFieldBlank(MutableEntity _Entity, MutableEntityFieldDescriptor _FieldDescriptor, object _FieldValue)
        {
            string sOldValue;
            bool bOldValueIsBlank;
            // The current value is read as text, so a field counts as blank only when that text is
            // empty. A yes/no field holding false or a number holding 0 reads as non-empty and is
            // left unchanged.
            sOldValue = this.getField_String(_Entity, _FieldDescriptor);
            bOldValueIsBlank = string.IsNullOrEmpty(sOldValue);
            if (!bOldValueIsBlank)
            {
                // Do not overwrite existing value
                return;
            }
            else
            {
                this.setField(_Entity, _FieldDescriptor, _FieldValue);
            }
        } // setField_IfFieldBlank

        /// <summary>
        /// Sets the value of a the specified field in an entity object (ACT 7 and later only)
        /// </summary>
        /// <param name="_Entity">Entity object to find field in</param>
        /// <param name="_FieldName">Field name to replace value of</param>
        /// <param name="_FieldValue">field value to replace</param>
        public void setField(MutableEntity _Entity, string _FieldName, object _FieldValue)
        {
            // Errors from both the descriptor lookup and the write are swallowed, so a caller gets
            // no sign that a value was not stored. A null value is sent on as an empty string,
            // which clears the field.
            bool bFieldDescriptorIsNull;
            bool bFieldValueIsNotNull;
            try
            {
                MutableEntityFieldDescriptor oFD = this.getFieldDescriptor(_Entity, _FieldName);

                bFieldDescriptorIsNull = oFD == null;
                if (bFieldDescriptorIsNull)
                {
                    return;
                }
                bFieldValueIsNotNull = _FieldValue != null;
                if (bFieldValueIsNotNull)
                {
                    this.setField(_Entity, oFD, _FieldValue);
                }
                else
                {
                    this.setField(_Entity, oFD, "");
                }
            }
            catch
            {
                // Ignore errors while setting the field
            } // try ... catch
        } // setField

        /// <summary>
        /// Sets the value of a the specified field in an entity object (ACT 7 and later only)
        /// </summary>
        /// <param name="_Entity">Entity object to find field in</param>
        /// <param name="_FieldDescriptor">Field descriptor object of field to replace</param>
        /// <param name="_FieldValue">field value to replace</param>
        public void setField(MutableEntity _Entity, MutableEntityFieldDescriptor _FieldDescriptor, object _FieldValue)
        {
            bool bIsDecimal;
            bool bIsInteger;
            bool bIsTooLong;
            StringSizeAttribute fieldSizeInfo;
            FieldDataType iFieldType;
            string sFieldValue;
            System.DateTime dValue;
            Act.Framework.Phones.PhoneNumberFieldDescriptor oPhoneFD;
            bool bFieldDescriptorIsNull = (_FieldDescriptor == null);
            if (bFieldDescriptorIsNull)
            {
                return;
            } else if (_FieldValue == null || _FieldValue.ToString() == string.Empty)
            {
                _FieldDescriptor.SetValue(_Entity, "");
                return;
            }
            sFieldValue = _FieldValue.ToString();

            // Transform for store value in fields with particular characterstic
            iFieldType = _FieldDescriptor.ACTFieldType;
            switch (iFieldType)
            {
                case FieldDataType.Date:
                case FieldDataType.DateTime:
                case FieldDataType.DateTimeType:
                    IFormatProvider culture = new System.Globalization.CultureInfo("en-US", true);
                    try
                    {
                        // A DateTime is stored as is unless it equals DateTime.MinValue; that
                        // value, and any non-DateTime input, is instead parsed from its text.
                        bool validDate = typeof(DateTime) == _FieldValue.GetType() && (System.DateTime)_FieldValue != DateTime.MinValue;
                        if (validDate)
                        {
                            _FieldDescriptor.SetValue(_Entity, _FieldValue);
                        }
                        else
                        {
                            dValue = this.ac.parseDate(sFieldValue);
                            // DateTime.MinValue from the parse counts as a failure, and the field
                            // is then cleared instead of holding that value.
                            validDate = dValue != DateTime.MinValue;
                            if (validDate)
                            {
                                _FieldDescriptor.SetValue(_Entity, dValue);
                            }
                            else
                            {
                                _FieldDescriptor.SetValue(_Entity, "");
                            }
                        }
                    }
                    catch
                    {
                        // ignore values that cannot be stored as a date
                    }
                    break;

                case FieldDataType.PhoneNumber:
                    // Phone fields are written through the phone manager's own descriptor, looked
                    // up by "table.column", rather than through the general field descriptor.
                    oPhoneFD = this.actfwk.PhoneManager.GetPhoneNumberFieldDescriptor(_FieldDescriptor.TableName + "." + _FieldDescriptor.ColumnName);
                    if (_FieldValue is Act.Framework.Phones.PhoneNumber)
                    {
                        oPhoneFD.SetValue(_Entity, _FieldValue);
                    }
                    else
                    {
                        // Plain text is reformatted using the country tied to the entity before it
                        // is stored; a PhoneNumber object is stored unchanged.
                        object countryName = this.actfwk.PhoneManager.CountryNameFromEntity(_Entity);
                        oPhoneFD.SetValue(_Entity, this.ac.formatPhone(sFieldValue, (string)countryName, false));
                    }
                    break;

                case FieldDataType.Currency:
                case FieldDataType.Decimal:
                    bIsDecimal = typeof(decimal) == _FieldValue.GetType();
                    if (bIsDecimal)
                    {
                        _FieldDescriptor.SetValue(_Entity, _FieldValue);
                    }
                    else
                    {
                        // A value that is not already a decimal is converted from its text; the
                        // two named placeholder strings and any trailing percent signs are
                        // stripped first, so "1250.50%" is stored as 1250.50. Text that still does
                        // not parse throws here and is not caught in this method.
                        _FieldDescriptor.SetValue(_Entity, System.Convert.ToDecimal(sFieldValue.Replace("CURRENCY_SYMBOL", "").Replace("GROUP_SEPARATOR", "").TrimEnd(new char[] { '%' })));
                    }
                    break;

                case FieldDataType.YesNo:
                    bool valueBoolean = false;
                    // Input that bool.TryParse accepts ("true" or "false" in any case) wins first;
                    // after that only a single "y" or "n" is recognised, and every other text
                    // stores false.
                    if (true == bool.TryParse(sFieldValue, out valueBoolean))
                    {
                        _FieldDescriptor.SetValue(_Entity, valueBoolean);
                    }
                    else if (sFieldValue.ToLower() == "n")
                    {
                        _FieldDescriptor.SetValue(_Entity, false);
                    }
                    else if (sFieldValue.ToLower() == "y")
                    {
                        _FieldDescriptor.SetValue(_Entity, true);
                    }
                    else
                    {
                        _FieldDescriptor.SetValue(_Entity, false);
                    }
                    break;

                case FieldDataType.String:
                case FieldDataType.UniqueString:
                case FieldDataType.AutoNumType:
                case FieldDataType.SerialNumber:
                    fieldSizeInfo = (StringSizeAttribute)_FieldDescriptor.Attributes[typeof(StringSizeAttribute)];
                    // Text longer than the field's declared size is cut to fit rather than
                    // rejected. For a size of 50 and a 60-character value, only the first 50
                    // characters are stored.
                    bIsTooLong = fieldSizeInfo.Size < sFieldValue.Length;
                    if (bIsTooLong)
                    {
                        _FieldDescriptor.SetValue(_Entity, sFieldValue.Substring(0, fieldSizeInfo.Size));
                    }
                    else
                    {
                        _FieldDescriptor.SetValue(_Entity, sFieldValue);
                    }
                    break;

                case FieldDataType.Percent:
                    bIsInteger = typeof(Int32) == _FieldValue.GetType();
                    if (bIsInteger)
                    {
                        _FieldDescriptor.SetValue(_Entity, _FieldValue);
                    }
                    else
                    {
                        // A value that is not already an Int32 has trailing percent signs removed
                        // before conversion, so "15%" is stored as 15. A fractional or non-numeric
                        // string such as "12.5%" throws from Convert.ToInt32 and is not caught in
                        // this method.
                        _FieldDescriptor.SetValue(_Entity, System.Convert.ToInt32(sFieldValue.TrimEnd(new char[] { '%' })));
                    }
                    break;

                default:
                    {
                        _FieldDescriptor.SetValue(_Entity, sFieldValue);
                        break;
                    }
            }
        } // setField


        /// <summary>
        /// Determines if the picklist of a field is limited to its list values
        /// </summary>
        /// <param name="FD">Field descriptor for test</param>
        /// <returns>Boolean (true = values limited to the picklist)</returns>
        public bool isLimitList(MutableEntityFieldDescriptor FD)
        {
            Act.Framework.PickLists.IPickListControlSupport PickLists;
            Act.Framework.PickLists.PickListFieldBindingInfo pickListBindindInfo;
            bool retValue;

            // limitlist info is defined by the fieldDescriptor
            PickLists = (Act.Framework.PickLists.IPickListControlSupport)this.actfwk.PickLists;
            // The picklist binding is looked up from the descriptor cast to DBFieldDescriptor; a
            // descriptor of another type throws an InvalidCastException.
            pickListBindindInfo = PickLists.GetPickListBindingInfo((Act.Framework.ComponentModel.DBFieldDescriptor)FD);
            retValue = pickListBindindInfo.IsLimitToList;

            return retValue;
        }



        /// <summary>
        /// Creates a virtual field descriptor
        /// </summary>
        /// <param name="_FieldName">Name of the field</param>
        /// <param name="_FieldAlias">Alias of the field</param>
        /// <param name="_RecordType">Parent group of the field</param>
        /// <param name="_FieldType">Data type of the field</param>
        /// <returns></returns>
        private FieldDescriptor newFieldDescriptor(string _FieldName, string _FieldAlias,
            Act.Framework.RecordType _RecordType, Act.Framework.Database.FieldDataType _FieldType)
        {

            Act.Framework.Database.FieldDescriptor oFD;
            oFD = new Act.Framework.Database.FieldDescriptor(_FieldName, _FieldAlias, _RecordType, _FieldType);
            return oFD;
        } // newFieldDescriptor()

        /// <summary>
        /// Get a virtual field descriptor version of add vFields
        /// </summary>
        /// <param name="_FieldName">name of the field</param>
        /// <param name="_FieldAlias">alias of the field</param>
        /// <param name="_FieldType">data type of the field</param>
        /// <param name="_RecordType">parent group of the field</param>
        public void addField(string _FieldName, string _FieldAlias,
            Act.Framework.Database.FieldDataType _FieldType, Act.Framework.RecordType _RecordType)
        {
            var vFd = new Act.Framework.Database.FieldDescriptor(_FieldName, _FieldAlias, _RecordType, _FieldType);
            this.actfwk.Fields.Save(vFd);
        }

        /// <summary>
        /// Adds a custom character field to the specified record type
        /// </summary>
        /// <param name="_RecordType">Parent entity of the custom field</param>
        /// <param name="_FieldName">Name of the custom field to create</param>
        /// <param name="_FieldLength">Maximum field length</param>
        public void addField_Character(Act.Framework.RecordType _RecordType, string _FieldName, int _FieldLength)
        {
            this.addField_Character(_RecordType, _FieldName, Act.Framework.Database.FieldDataType.String, true, false,
                false, "", "", _FieldLength, null);
        }

        /// <summary>
        /// Adds a custom character field to the specified record type
        /// </summary>
        /// <param name="_RecordType">Parent entity of the custom field</param>
        /// <param name="_FieldName">Name of the custom field to create</param>
        /// <param name="_FieldLength">Maximum field length</param>
        /// <param name="_PickListName">Optional custom picklist name to create</param>
        /// <param name="_PickListDescription">Optional custom picklist description</param>
        /// <param name="_PickListItems">Optional custom picklist options</param>
        public void addField_Character(Act.Framework.RecordType _RecordType, string _FieldName, int _FieldLength,
            string _PickListName, string _PickListDescription, System.Collections.Generic.List<Act.Framework.PickLists.PickListItem> _PickListItems)
        {
            Act.Framework.Database.PickListAttribute oPickList = null;
            if (_PickListName != null && _PickListName != string.Empty)
            {
                Act.Framework.PickLists.PickList oNewPickList =
                this.ac.PickLists.getPickList(_PickListName, true, _PickListDescription, _PickListItems,
                Act.Framework.PickLists.PickListType.Basic);
                // The picklist attribute is attached only when the picklist is returned; if not,
                // the field is still created, just without a drop-down.
                if (oNewPickList != null)
                    oPickList = new Act.Framework.Database.PickListAttribute(oNewPickList, false, false, true, false);
            }
            this.addField_Character(_RecordType, _FieldName, Act.Framework.Database.FieldDataType.String, true, false,
            false, "", "", _FieldLength, oPickList);
        }

        /// <summary>
        /// Adds a character field to the specified record type
        /// </summary>
        /// <param name="_RecordType">Parent entity of the custom field</param>
        /// <param name="_FieldName">Name of the custom field to create</param>
        /// <param name="_FieldType">Custom '_FieldType' to use (i.e. boolean, date, serial number)</param>
        /// <param name="_AllowBlank">If true, field can be left blank</param>
        /// <param name="_IsPrimary">True if primary (acts like a key) field</param>
        /// <param name="_GenerateHistory">If true, generate a history log for this field, for audit purposes</param>
        /// <param name="_DefaultValue">Default value to use (i.e. "", "123", "true", "2038-01-01")</param>
        /// <param name="_FieldMask">Field mask to use (i.e. "!@#$%^&*()_+{}[]|\\:;\"'<>,.?/~`")</param>
        /// <param name="_FieldLength">Maximum field length</param>
        /// <param name="_DropdownList">Optional Dropdown list attribute to be used by a custom field</param>
        public void addField_Character(Act.Framework.RecordType _RecordType, string _FieldName,
            Act.Framework.Database.FieldDataType _FieldType, bool _AllowBlank, bool _IsPrimary, bool _GenerateHistory,
            string _DefaultValue, string _FieldMask, int _FieldLength,
            Act.Framework.Database.PickListAttribute _DropdownList)
        {
            string sFullFieldName;
            Act.Framework.Database.FieldDescriptor oFD;

            bool bSupportPickList;
            Act.Framework.Database.FieldDataType FieldDataType;

            // Every custom field name is built by joining ActClass2.DB_CRD, "FIELD_" and the given
            // name; the add methods below do the same, so keep them in step.
            sFullFieldName = string.Format(ActClass2.DB_CRD + "FIELD_{0}", _FieldName);
            oFD = this.newFieldDescriptor(_FieldName, sFullFieldName, _RecordType, _FieldType);
            oFD.AllowEmpty = _AllowBlank;
            oFD.IsPrimary = _IsPrimary;
            oFD.IsTracked = _GenerateHistory;

            FieldDataType = _FieldType;

            // Length, default, mask and picklist are attached only for text-like types. Any other
            // type passed here is saved with none of them, and _FieldLength is ignored.
            switch (FieldDataType)
            {
                case Act.Framework.Database.FieldDataType.String:
                case Act.Framework.Database.FieldDataType.UniqueString:
                case Act.Framework.Database.FieldDataType.AutoNumType:
                case Act.Framework.Database.FieldDataType.SerialNumber:
                    oFD.Attributes[Act.Framework.Database.FieldProperty.Length] = new Act.Framework.Database.LengthAttribute(_FieldLength);
                    oFD.Attributes[Act.Framework.Database.FieldProperty.DefaultValue] = new Act.Framework.Database.DefaultValueAttribute(_DefaultValue);
                    oFD.Attributes[Act.Framework.Database.FieldProperty.MaskFormat] = new Act.Framework.Database.MaskAttribute(_FieldMask);
                    bSupportPickList = _DropdownList != null;
                    if (bSupportPickList)
                    {
                        oFD.Attributes[Act.Framework.Database.FieldProperty.PickList] = _DropdownList;
                    }
                    break;
            } // switch type

            try
            {
                // A failed save, including one for a field that already exists, is ignored, so
                // calling this again with the same name does not throw.
                this.actfwk.Fields.Save(oFD);
            }
            catch (System.Exception)
            {
                // Ignore exception (already exists)
            } // try ... catch
        } // addField_Character

        /// <summary>
        /// Adds a custom currency field to the specified record type
        /// </summary>
        /// <param name="_RecordType">Parent entity of the custom field</param>
        /// <param name="_FieldName">Name of the custom field to create</param>
        public void addField_Currency(Act.Framework.RecordType _RecordType, string _FieldName)
        {
            // Currency fields get 16 digits left of the decimal point and 2 to the right, with a
            // default of 0.
            this.addField_Decimal(_RecordType, _FieldName, Act.Framework.Database.FieldDataType.Currency, true, false, false, (decimal)0, 16, 2, null);
        }

        /// <summary>
        /// Adds a custom date field to the specified record type
        /// </summary>
        /// <param name="_RecordType">Parent entity of the custom field</param>
        /// <param name="fieldname">Name of the custom field to create</param>
        public void addField_Date(Act.Framework.RecordType _RecordType, string fieldname)
        {
            this.addField_Date(_RecordType, fieldname, Act.Framework.Database.FieldDataType.Date, true, false, false);
        }

        /// <summary>
        /// Adds a date field to the specified record type
        /// </summary>
        /// <param name="_RecordType">Parent entity of the custom field</param>
        /// <param name="_FieldName">Name of the custom field to create</param>
        /// <param name="_FieldType">Custom '_FieldType' to use (i.e. boolean, date, serial number)</param>
        /// <param name="_AllowBlank">If true, field can be left blank</param>
        /// <param name="_IsPrimary">True if primary (acts like a key) field</param>
        /// <param name="_GenerateHistory">If true, generate a history log for this field, for audit purposes</param>
        public void addField_Date(Act.Framework.RecordType _RecordType, string _FieldName,
            Act.Framework.Database.FieldDataType _FieldType, bool _AllowBlank, bool _IsPrimary, bool _GenerateHistory)
        {
            string sFullFieldName;
            Act.Framework.Database.FieldDescriptor oFD;

            sFullFieldName = string.Format(ActClass2.DB_CRD + "FIELD_{0}", _FieldName);

            oFD = this.newFieldDescriptor(_FieldName, sFullFieldName, _RecordType, _FieldType);

            oFD.AllowEmpty = _AllowBlank;
            oFD.IsPrimary = _IsPrimary;
            oFD.IsTracked = _GenerateHistory;

            try
            {
                this.actfwk.Fields.Save(oFD);
            }
            catch (System.Exception)
            {
                // Ignore exception (already exists)
            } // try ... catch
        } // addField_Date

        /// <summary>
        /// Adds a custom decimal number field to the specified record type
        /// </summary>
        /// <param name="_RecordType">Parent entity of the custom field</param>
        /// <param name="_FieldName">Name of the custom field to create</param>
        public void addField_Decimal(Act.Framework.RecordType _RecordType, string _FieldName)
        {
            // Plain decimal fields get 16 digits left and 9 to the right, with a default of 0.
            this.addField_Decimal(_RecordType, _FieldName, Act.Framework.Database.FieldDataType.Decimal, true, false, false, (decimal)0, 16, 9, null);
        }

        /// <summary>
        /// Adds a custom decimal number field to the specified record type
        /// </summary>
        /// <param name="_RecordType">Parent entity of the custom field</param>
        /// <param name="_FieldName">Name of the custom field to create</param>
        /// <param name="_FieldType">Custom _FieldType to use (i.e. boolean, date, serial number)</param>
        /// <param name="_AllowEmpty">If true, field can be left blank</param>
        /// <param name="_IsPrimary">True if primary (acts like a key) field</param>
        /// <param name="_GenerateHistory">If true, generate a history log for this field, for audit purposes</param>
        /// <param name="_DefaultValue">Default value to use (i.e. "", "123", "true", "2038-01-01")</param>
        /// <param name="_LeftPrecision">Number of digits to use before decimal point</param>
        /// <param name="_RightPrecision">Number of digits to the right of the decimal point</param>
        /// <param name="_DropdownAttribute">Optional dropdown list object for use by custom fields</param>
        public void addField_Decimal(Act.Framework.RecordType _RecordType, string _FieldName,
            Act.Framework.Database.FieldDataType _FieldType, bool _AllowEmpty, bool _IsPrimary,
            bool _GenerateHistory, decimal _DefaultValue, int _LeftPrecision, int _RightPrecision,
            Act.Framework.Database.PickListAttribute _DropdownAttribute)
        {
            string sFullFieldName;
            Act.Framework.Database.FieldDescriptor oFD;
            Act.Framework.Database.FieldDataType FieldDataType;

            sFullFieldName = string.Format(ActClass2.DB_CRD + "FIELD_{0}", _FieldName);

            oFD = this.newFieldDescriptor(_FieldName, sFullFieldName, _RecordType, _FieldType);
            oFD.AllowEmpty = _AllowEmpty;
            oFD.IsTracked = _GenerateHistory;
            oFD.IsPrimary = _IsPrimary;

            FieldDataType = _FieldType;
            // Precision, default and picklist are applied only to the Decimal and Currency types.
            switch (FieldDataType)
            {
                case Act.Framework.Database.FieldDataType.Decimal:
                case Act.Framework.Database.FieldDataType.Currency:
                    oFD.Attributes[Act.Framework.Database.FieldProperty.DecimalPrecision] = new Act.Framework.Database.DecimalPrecisionAttribute(_LeftPrecision, _RightPrecision);
                    oFD.Attributes[Act.Framework.Database.FieldProperty.DefaultValue] = new Act.Framework.Database.DefaultValueAttribute(_DefaultValue);
                    if (_DropdownAttribute != null)
                    {
                        oFD.Attributes[Act.Framework.Database.FieldProperty.PickList] = _DropdownAttribute;
                    }
                    break;
            } // switch

            try
            {
                this.actfwk.Fields.Save(oFD);
            }
            catch (System.Exception)
            {
                // Ignore exception (already exists)
            }
        } // addField_Decimal

        /// <summary>
        /// Adds a custom boolean field (Yes or No) to the specified record type
        /// </summary>
        /// <param name="_RecordType">Parent entity of the custom field</param>
        /// <param name="_FieldName">Name of the custom field to create</param>
        public void addField_YesNo(Act.Framework.RecordType _RecordType, string _FieldName)
        {
            this.addField_YesNo(_RecordType, _FieldName, true, false, false, false);

        }

        /// <summary>
        /// Adds a custom boolean field (Yes or No) to the specified record type
        /// </summary>
        /// <param name="_RecordType">Parent entity of the custom field</param>
        /// <param name="_FieldName">Name of the custom field to create</param>
        /// <param name="_AllowEmpty">If true, field can be left blank</param>
        /// <param name="_IsPrimary">True if primary (acts like a key) field</param>
        /// <param name="_GenerateHistory">If true, generate a history log for this field, for audit purposes</param>
        /// <param name="_DefaultValue">True or False to use as a default value</param>
        public void addField_YesNo(Act.Framework.RecordType _RecordType, string _FieldName,
            bool _AllowEmpty, bool _IsPrimary, bool _GenerateHistory, bool _DefaultValue)
        {
            string sFullFieldName;
            Act.Framework.Database.FieldDescriptor oFD;
            sFullFieldName = string.Format(ActClass2.DB_CRD + "FIELD_{0}", _FieldName);
            oFD = this.newFieldDescriptor(_FieldName, sFullFieldName, _RecordType, Act.Framework.Database.FieldDataType.YesNo);
            oFD.Attributes[Act.Framework.Database.FieldProperty.DefaultValue] = new Act.Framework.Database.DefaultValueAttribute(_DefaultValue);
            oFD.AllowEmpty = _AllowEmpty;
            oFD.IsPrimary = _IsPrimary;
            oFD.IsTracked = _GenerateHistory;

            try
            {
                this.actfwk.Fields.Save(oFD);
            }
            catch (System.Exception)
            {
                // Ignore exception (already exists)
            } // try ... catch
        } // addField_YesNo


        /// <summary>
        /// Gets a custom field descriptor from the the plugin's own custom field collection.
        /// </summary>
        /// <param name="_CustomEntityDescriptor">Custom entity</param>
        /// <param name="_FieldName">Field name to look for</param>
        /// <returns>Custom field descriptor object</returns>
        public Act.Framework.Database.FieldDescriptor getFieldDescriptor
            (Act.Framework.CustomEntities.CustomEntityDescriptor _CustomEntityDescriptor, string _FieldName)
        {
            bool bCustomExtendionIsNotNull;
            Act.Framework.Database.FieldDescriptor oFD;
            bCustomExtendionIsNotNull = _CustomEntityDescriptor != null;
            if (bCustomExtendionIsNotNull)
            {
                oFD = this.getFieldDescriptor(this.actfwk.Fields.GetFields(_CustomEntityDescriptor), _FieldName);
            }
            else
            {
                oFD = null;
            }
            return oFD;
        } // getFieldDescriptor

        /// <summary>
        /// Gets a custom field descriptor from the field descriptor collection
        /// </summary>
        /// <param name="_FieldList">List of fields to search</param>
        /// <param name="_FieldName">Name of field to retrieve</param>
        /// <returns>FieldDescriptor object</returns>
        public Act.Framework.Database.FieldDescriptor getFieldDescriptor
            (Act.Framework.Database.FieldDescriptorCollection _FieldList, string _FieldName)
        {
            bool bFieldDescriptorIsFound;
            System.Collections.IEnumerator oEnumerator;
            Act.Framework.Database.FieldDescriptor oFD;

            if (_FieldList != null)
            {
                oEnumerator = _FieldList.GetEnumerator();
                try
                {
                    // Names are compared without regard to case. The first match is returned, and
                    // if there is none, or the list is null, an exception is thrown instead of
                    // returning null.
                    while (oEnumerator.MoveNext())
                    {
                        oFD = (Act.Framework.Database.FieldDescriptor)oEnumerator.Current;
                        bFieldDescriptorIsFound = oFD.Name.ToLower() == _FieldName.ToLower();
                        if (bFieldDescriptorIsFound)
                        {
                            return oFD; // If field is found, return field descriptor object
                        }
                    } // while
                }
                finally
                {
                    // The enumerator is disposed even when a match returns early from inside the
                    // loop.
                    System.IDisposable tmpobject = oEnumerator as System.IDisposable;
                    if (tmpobject != null) tmpobject.Dispose(); // Dispose of object
                }
            }

            throw new System.Exception(string.Format("field descriptor object for {0} could not be found", _FieldName)); // Otherwise, throw an exception
        } // getFieldDescriptor

        /// <summary>
        /// Returns the field descriptor object for the related phone number field.
        /// </summary>
        /// <param name="_FD">Phone number field (including country) descriptor</param>
        /// <returns>Blank, or related field descriptor if one exists</returns>
        public Act.Framework.Phones.PhoneNumberFieldDescriptor getPhoneNumberFieldDescriptor(MutableEntityFieldDescriptor _FD)
        {
            return this.ac.actfwk.PhoneManager.GetPhoneNumberFieldDescriptor
                (string.Format("{0}.{1}", _FD.TableName, _FD.ColumnName));
        }

        /// <summary>
        /// Returns the address type fields for the specified record type and address template combination
        /// </summary>
        /// <param name="_RecordType">Record type to return fields for (i.e. Contact)</param>
        /// <param name="_AddressTmp">Address template object</param>
        /// <returns></returns>
        public Act.Framework.Database.FieldDescriptor[] getAddressFields(Act.Framework.RecordType _RecordType, Act.Framework.Database.AddressTemplate _AddressTmp)
        {
            System.Collections.Generic.List<Act.Framework.Database.FieldDescriptor> list;
            Act.Framework.Database.FieldDescriptor[] arrReturn;
            list = new System.Collections.Generic.List<Act.Framework.Database.FieldDescriptor>();

            try
            {
                Act.Framework.Database.FieldDescriptorCollection sfd = this.ac.actfwk.Fields.GetFields(_RecordType);
                System.Collections.IEnumerator sfdEnum = sfd.GetEnumerator();
                try
                {
                    while (sfdEnum.MoveNext())
                    {
                        Act.Framework.Database.FieldDescriptor fd = (Act.Framework.Database.FieldDescriptor)sfdEnum.Current;
                        try
                        {
                            bool isCorrectModifier = fd.ColumnName.EndsWith("Line1");
                            // A field is included only when its virtual type ID matches the
                            // template's ID.
                            bool isCorrectTemplate = fd.VirtualTypeID == _AddressTmp.ID;
                            if (isCorrectTemplate)
                            {
                                list.Add(fd);
                            }
                        }
                        catch { }
                    }
                }
                finally
                {
                    System.IDisposable tmpobject = sfdEnum as System.IDisposable;
                    if (tmpobject != null) tmpobject.Dispose();
                }
            }
            catch (System.Exception)
            {
                // Exception while trying to get fields for the record type
            }
            arrReturn = list.ToArray();
            return arrReturn;
        } // getAddressFields

    } // class ActClass_MutableEntities
} // namespace
