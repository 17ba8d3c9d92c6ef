/*
 * Reads, writes and creates fields on company, contact, group and opportunity records through the
 * framework's field descriptors. Reads first resolve a descriptor in one of three ways: by record
 * type, by the part of the field name before the first dot, or by the entity's exact runtime type.
 * The raw value is then turned into a bool, decimal or string, with a default when it can't be
 * converted. Writes go through setField, which converts text to the field's declared data type
 * before SetValue: character fields are cut to length, numbers and dates are parsed, and phone
 * numbers are formatted. The addField methods build a Database.FieldDescriptor with attributes for
 * its type and save it through the framework's Fields manager, showing a message box on failure
 * only in interactive sessions.
 */
using System;
using System.Data.OleDb;
using Act.Framework.Condition;
using Act.Framework.ComponentModel;
using Act.Framework.Database;
using Act.Framework.EditControls;
using Act.Framework.Licensing;
using Act.Framework.Policies;
using Act.Framework.MutableEntities;
using Act.Framework;
using Act.UI.EditControls;
using Act.UI;
using Act.UI.ObjectManagement;
using Act.Shared.Data;
using Act.Shared.Licensing;
using Act.Shared.MNS;
using Act.Shared.Utilities;
using Act.Shared;
using IxviVex;

namespace IxviVex
{
    /// <summary>
    /// Holds no state of its own beyond references taken from the ActClass2 passed in, so ActClass2
    /// must already have its framework set when this is constructed.
    /// </summary>
    public class ActClass_MutableEntities
    {
        /// <summary>
        /// Used for phone descriptors, pick list bindings and saving new fields.
        /// </summary>
        private Act.Framework.ActFramework actfwk;
        private Act.UI.ActApplication actapp;
        /// <summary>
        /// Supplies the per-record-type descriptor helpers, pick lists, date parsing and phone
        /// formatting that this class delegates to.
        /// </summary>
        ActClass2 _ActClass2;
        /// <summary>
        /// Public, static and writable, so a change by any caller is seen by every instance.
        /// </summary>
        public static int MaximumCharacterFieldLength = 450;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public ActClass_MutableEntities(ActClass2 _ActClass2)
        {
            this._ActClass2 = _ActClass2;

            // The references are copied once here; if ActClass2 later replaces its Framework, this
            // instance keeps using the one it had at construction.
            actfwk = _ActClass2.Framework;
            actapp = _ActClass2.actapp;
        }
        


        #region Get/Set Field Values by .FieldName
        /// <summary>
        /// Dispatches on the record type to the matching helper on ActClass2; any record type other
        /// than the four handled throws a System.Exception whose message includes the field name.
        /// </summary>
        public Act.Framework.MutableEntities.MutableEntityFieldDescriptor getFieldDescriptor(Act.Framework.RecordType _RecordType, string _FieldName)
        {
            if(_RecordType == Act.Framework.RecordType.Company)
            {
                return _ActClass2.Companies.getFieldDescriptor(_FieldName);
            }
            else if(_RecordType == Act.Framework.RecordType.Contact)
            {
                return _ActClass2.Contacts.getFieldDescriptor(_FieldName);
            }
            else if(_RecordType == Act.Framework.RecordType.Group)
            {
                return _ActClass2.Groups.getFieldDescriptor(_FieldName);
            }
            else if(_RecordType == Act.Framework.RecordType.Opportunity)
            {
                // Opportunity lookups alone pass the extra true argument to their helper.
                return _ActClass2.Opportunities.getFieldDescriptor(_FieldName, true);
            }
            else
            {
                throw new System.Exception(string.Format(StringDecoder.Strings.FJXR3KWvpK(14260), _FieldName));
            }
        }
        #region Get the Associated Field Descriptor
        /// <summary>
        /// Routes a dotted name such as "Contact.Phone" by its first segment; the whole name,
        /// prefix included, is passed on unchanged to the chosen helper.
        /// </summary>
        public Act.Framework.MutableEntities.MutableEntityFieldDescriptor getFieldDescriptor(string _FieldName)
        {
            // RemoveEmptyEntries drops empty segments, so ".Contact.Phone" still gives "Contact"
            // first; a name that is empty or all dots gives an empty array, and nameParts[0] then
            // throws IndexOutOfRangeException.
            string[] nameParts = _FieldName.Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
            // The match is a lowercase substring test, not equality, so the order of these checks
            // decides which helper wins when a prefix contains more than one of the looked-up
            // texts.
            if(nameParts[0].ToLower().Contains(StringDecoder.Strings.FJXR3KWvpK(14310)))
            {
                return _ActClass2.Companies.getFieldDescriptor(_FieldName);
            }
            else if(nameParts[0].ToLower().Contains(StringDecoder.Strings.FJXR3KWvpK(14326)))
            {
                return _ActClass2.Contacts.getFieldDescriptor(_FieldName);
            }
            else if(nameParts[0].ToLower().Contains(StringDecoder.Strings.FJXR3KWvpK(14344)))
            {
                return _ActClass2.Groups.getFieldDescriptor(_FieldName);
            }
            else if(nameParts[0].ToLower().Contains(StringDecoder.Strings.FJXR3KWvpK(14358)))
            {
                return _ActClass2.Opportunities.getFieldDescriptor(_FieldName, true);
            }
            else
            {
                throw new System.Exception(string.Format(StringDecoder.Strings.FJXR3KWvpK(14382), _FieldName));
            }
        }
        #endregion Get the Associated Field Descriptor
        #region Get the Associated Field Descriptor [based on given entity]
        /// <summary>
        /// Compares the exact runtime type with ==, so a subclass of one of these entity types does
        /// not match and reaches the throw; a null entity throws at GetType.
        /// </summary>
        public Act.Framework.MutableEntities.MutableEntityFieldDescriptor getFieldDescriptor(Act.Framework.MutableEntities.MutableEntity _Entity, string _FieldName)
        {
            if(_Entity.GetType() == typeof(Act.Framework.Companies.Company))
            {
                return _ActClass2.Companies.getFieldDescriptor(_FieldName);
            }
            else if(_Entity.GetType() == typeof(Act.Framework.Contacts.Contact))
            {
                return _ActClass2.Contacts.getFieldDescriptor(_FieldName);
            }
            else if(_Entity.GetType() == typeof(Act.Framework.Groups.Group))
            {
                return _ActClass2.Groups.getFieldDescriptor(_FieldName);
            }
            else if(_Entity.GetType() == typeof(Act.Framework.Opportunities.Opportunity))
            {
                return _ActClass2.Opportunities.getFieldDescriptor(_FieldName, true);
            }
            else
            {
                throw new System.Exception(string.Format(StringDecoder.Strings.FJXR3KWvpK(14432), _FieldName));
            }
        }
        #endregion Get the Associated Field Descriptor [based on given entity]

        /// <summary>
        /// Has no null guard: a null descriptor or entity fails inside the call rather than
        /// returning a default.
        /// </summary>
        public object getField(Act.Framework.MutableEntities.MutableEntity _Entity, Act.Framework.MutableEntities.MutableEntityFieldDescriptor _Field)
        {
            object value = _Field.GetValue(_Entity);
            return value;
        }

        /// <summary>
        /// Unlike the typed getters below, nothing is guarded here: an unsupported entity type
        /// throws from the descriptor lookup, and the raw value, DBNull included, is returned as
        /// is.
        /// </summary>
        public object getField(Act.Framework.MutableEntities.MutableEntity _Entity, string _FieldName)
        {
            Act.Framework.MutableEntities.MutableEntityFieldDescriptor fieldDescriptor = getFieldDescriptor(_Entity, _FieldName);
            object value = fieldDescriptor.GetValue(_Entity);
            return value;
        }

        public bool getField_Bool(Act.Framework.MutableEntities.MutableEntity _Entity, string _FieldName)
        {
            Act.Framework.MutableEntities.MutableEntityFieldDescriptor fieldDescriptor = getFieldDescriptor(_Entity, _FieldName);
            bool result = getField_Bool(_Entity, fieldDescriptor);
            return result;
        }

        /// <summary>
        /// Returns false for a null descriptor or entity, a null or DBNull value, a non-string
        /// value in a non-yes/no field, or text that Boolean.TryParse rejects. For example, a text
        /// field holding "True" gives true, but "yes" gives false.
        /// </summary>
        public bool getField_Bool(Act.Framework.MutableEntities.MutableEntity _Entity, Act.Framework.MutableEntities.MutableEntityFieldDescriptor _FieldDescriptor)
        {
            if(_FieldDescriptor != null && _Entity != null)
            {
                object value = _FieldDescriptor.GetValue(_Entity);
                if(value != DBNull.Value && value != null)
                {
                    if(_FieldDescriptor.ACTFieldType == FieldDataType.LogicalYesNo)
                    {
                        // The direct cast expects a yes/no field to hold a boxed bool; any other
                        // boxed type throws InvalidCastException here.
                        return (bool)value;
                    }
                    else if(value.GetType() == typeof(System.String))
                    {
                        bool parsed;
                        if(Boolean.TryParse(value.ToString(), out parsed))
                        {
                            return parsed;
                        }
                    }
                }
            }
            return false;
        }

        public decimal getField_Decimal(Act.Framework.MutableEntities.MutableEntity _Entity, string _FieldName)
        {
            Act.Framework.MutableEntities.MutableEntityFieldDescriptor fieldDescriptor = getFieldDescriptor(_Entity, _FieldName);
            decimal result = getField_Decimal(_Entity, fieldDescriptor);
            return result;
        }

        /// <summary>
        /// Only a monetary field holding a boxed decimal, or a numeric field holding a boxed int,
        /// is converted. Everything else, including DBNull, returns 0.00M, so a stored zero and a
        /// missing value look the same; use getField_DecimalN to tell them apart.
        /// </summary>
        public decimal getField_Decimal(Act.Framework.MutableEntities.MutableEntity _Entity, Act.Framework.MutableEntities.MutableEntityFieldDescriptor _FieldDescriptor)
        {
            if(_FieldDescriptor != null && _Entity != null)
            {
                object value = _FieldDescriptor.GetValue(_Entity);
                if((_FieldDescriptor.ACTFieldType == FieldDataType.MonetaryWEmbedded || _FieldDescriptor.ACTFieldType == FieldDataType.MonetaryWExternal) && value != null && value.GetType() == typeof(decimal))
                {
                    return (decimal)value;
                }
                if(_FieldDescriptor.ACTFieldType == FieldDataType.NumericDiscreet && value != null && value.GetType() == typeof(int))
                {
                    // Unboxing must be to the exact stored type first; casting the object straight
                    // to decimal would throw for a boxed int. A stored 7 becomes 7M.
                    return (decimal)(int)value;
                }
            }
            return 0.00M;
        }

        public decimal? getField_DecimalN(Act.Framework.MutableEntities.MutableEntity _Entity, string _FieldName)
        {
            Act.Framework.MutableEntities.MutableEntityFieldDescriptor fieldDescriptor = getFieldDescriptor(_Entity, _FieldName);
            decimal? result = getField_DecimalN(_Entity, fieldDescriptor);
            return result;
        }

        /// <summary>
        /// Follows the same conversion rules as getField_Decimal but returns null instead of 0 when
        /// the value is missing or of an unexpected type.
        /// </summary>
        public decimal? getField_DecimalN(Act.Framework.MutableEntities.MutableEntity _Entity, Act.Framework.MutableEntities.MutableEntityFieldDescriptor _FieldDescriptor)
        {
            if(_FieldDescriptor != null && _Entity != null)
            {
                object value = _FieldDescriptor.GetValue(_Entity);
                if((_FieldDescriptor.ACTFieldType == FieldDataType.MonetaryWEmbedded || _FieldDescriptor.ACTFieldType == FieldDataType.MonetaryWExternal) && value != null && value.GetType() == typeof(decimal))
                {
                    return (decimal)value;
                }
                else if(_FieldDescriptor.ACTFieldType == FieldDataType.NumericDiscreet && value != null && value.GetType() == typeof(int))
                {
                    return (decimal)(int)value;
                }
            }
            return null;
        }

        public string getField_String(Act.Framework.MutableEntities.MutableEntity _Entity, string _FieldName)
        {
            Act.Framework.MutableEntities.MutableEntityFieldDescriptor fieldDescriptor = getFieldDescriptor(_Entity, _FieldName);
            string result = getField_String(_Entity, fieldDescriptor);
            return result;
        }

        public string getField_String(Act.Framework.MutableEntities.MutableEntity _Entity, Act.Framework.MutableEntities.MutableEntityFieldDescriptor _FieldDescriptor)
        {
            if(_FieldDescriptor != null && _Entity != null)
            {
                object value = _FieldDescriptor.GetValue(_Entity);
                // Date fields holding a DateTime are shown as a short date in the current thread
                // culture, dropping the time of day; a date field holding anything else falls
                // through to ToString.
                if((_FieldDescriptor.ACTFieldType == FieldDataType.DateTimeInternal || _FieldDescriptor.ACTFieldType == FieldDataType.DateTimeExternal) && value != null && value.GetType() == typeof(DateTime))
                {
                    DateTime date = (DateTime)value;
                    return date.ToShortDateString();
                }
                else
                {
                    // Null and DBNull both become an empty string; every other value uses its own
                    // ToString, so a yes/no field reads "True" or "False".
                    return (value != DBNull.Value && value != null ? value.ToString() : "");
                }
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Picks the entity that matches the descriptor's concrete class, reads the value with the
        /// same date and blank rules as getField_String, and reports that entity's ID. If the
        /// chosen entity argument is null, for example a ContactFieldDescriptor with _Contact null,
        /// it returns "" and Guid.Empty.
        /// </summary>
        public string getField_String(Act.Framework.Contacts.Contact _Contact, Act.Framework.Companies.Company _Company, Act.Framework.Groups.Group _Group, Act.Framework.Opportunities.Opportunity _Opportunity, Act.Framework.MutableEntities.MutableEntityFieldDescriptor _FieldDescriptor, out System.Guid _RecordId)
        {
            // The out parameter must be assigned on every path, so it starts as Guid.Empty and is
            // only overwritten once an entity has been chosen.
            _RecordId = Guid.Empty;
            Act.Framework.MutableEntities.MutableEntity entity = null;
            if(_FieldDescriptor is Act.Framework.Contacts.ContactFieldDescriptor)
            {
                entity = _Contact;
            }
            else if(_FieldDescriptor is Act.Framework.Companies.CompanyFieldDescriptor)
            {
                entity = _Company;
            }
            else if(_FieldDescriptor is Act.Framework.Groups.GroupFieldDescriptor)
            {
                entity = _Group;
            }
            else if(_FieldDescriptor != null)
            {
                // Any non-null descriptor that is not a contact, company or group descriptor is
                // treated as an opportunity field.
                entity = _Opportunity;
            }
            if(_FieldDescriptor != null && entity != null)
            {
                _RecordId = entity.ID;
                object value = _FieldDescriptor.GetValue(entity);
                if((_FieldDescriptor.ACTFieldType == FieldDataType.DateTimeInternal || _FieldDescriptor.ACTFieldType == FieldDataType.DateTimeExternal) && value != null && value.GetType() == typeof(DateTime))
                {
                    DateTime date = (DateTime)value;
                    return date.ToShortDateString();
                }
                else
                {
                    return (value != DBNull.Value && value != null ? value.ToString() : "");
                }
            }
            else
            {
                return string.Empty;
            }
        }
        #endregion Get/Set Field Values by .FieldName

        #region Set Field Values only if blank
        /// <summary>
        /// Unlike setField by name, there is no try block here, so a failed descriptor lookup
        /// propagates to the caller.
        /// </summary>
        public void setField_IfFieldBlank(Act.Framework.MutableEntities.MutableEntity _Entity, string _FieldName, object _FieldValue)
        {
            Act.Framework.MutableEntities.MutableEntityFieldDescriptor fieldDescriptor = getFieldDescriptor(_Entity, _FieldName);
            setField_IfFieldBlank(_Entity, fieldDescriptor, _FieldValue);
        }

        public void setField_IfFieldBlank(Act.Framework.MutableEntities.MutableEntity _Entity, Act.Framework.MutableEntities.MutableEntityFieldDescriptor _FieldDescriptor, object _FieldValue)
        {
            // Blank means an empty string form: null, DBNull or empty text. A yes/no field reads
            // "False" and a numeric zero reads "0", so neither counts as blank and neither is
            // overwritten.
            string currentValue = getField_String(_Entity, _FieldDescriptor);
            if(string.IsNullOrEmpty(currentValue))
            {
                setField(_Entity, _FieldDescriptor, _FieldValue);
            }
        }
        #endregion Set Field Values only if blank

        #region Set Field Values by .FieldName
        /// <summary>
        /// Swallows every exception, from the descriptor lookup and from the conversions in the
        /// overload it calls, so a failed write leaves the field unchanged without telling the
        /// caller. A null value is passed on as "", which clears the field.
        /// </summary>
        public void setField(Act.Framework.MutableEntities.MutableEntity _Entity, string _FieldName, object _FieldValue)
        {
            try
            {
                Act.Framework.MutableEntities.MutableEntityFieldDescriptor fieldDescriptor = getFieldDescriptor(_Entity, _FieldName);
                if (fieldDescriptor != null)
                {
                    if (_FieldValue != null)
                    {
                        setField(_Entity, fieldDescriptor, _FieldValue);
                    }
                    else
                    {
                        setField(_Entity, fieldDescriptor, "");
                    }
                }
            }
            catch
            { }
        }

        /// <summary>
        /// A null descriptor is a no-op. Conversion errors from the numeric branches propagate from
        /// this overload, while the date branch catches its own.
        /// </summary>
        public void setField(Act.Framework.MutableEntities.MutableEntity _Entity, Act.Framework.MutableEntities.MutableEntityFieldDescriptor _FieldDescriptor, object _FieldValue)
        {
            if(_FieldDescriptor == null)
            {
                return;
            }
            // Null or empty text writes "" whatever the field type, which is how any field is
            // cleared through this method.
            if(_FieldValue == null || _FieldValue.ToString() == string.Empty)
            {
                _FieldDescriptor.SetValue(_Entity, "");
                return;
            }
            // All parsing below works on this text form, except in the branches that pass an
            // already-typed value straight through.
            string valueText = _FieldValue.ToString();
            switch(_FieldDescriptor.ACTFieldType)
            {
                case FieldDataType.LogicalYesNo:
                    bool boolValue = false;
                    // When Boolean.TryParse rejects the text, it is compared in lowercase against
                    // two looked-up words; any other text leaves boolValue false, so unrecognised
                    // input stores false rather than failing.
                    if(!Boolean.TryParse(valueText, out boolValue))
                    {
                        if(valueText.ToLower() == StringDecoder.Strings.FJXR3KWvpK(14514))
                        {
                            boolValue = false;
                        }
                        else if(valueText.ToLower() == StringDecoder.Strings.FJXR3KWvpK(14522)) { boolValue = true; }
                    }
                    _FieldDescriptor.SetValue(_Entity, boolValue);
                    break;
                case FieldDataType.CharacterDelimited:
                case FieldDataType.CharacterJustified:
                case FieldDataType.CharacterLimited:
                case FieldDataType.CharacterFormatted:
                    // Text longer than the field's declared size is cut. For example, a size of 10
                    // and "HelloWorld!!" (12 characters) stores "HelloWorld".
                    StringSizeAttribute sizeAttribute = (StringSizeAttribute)_FieldDescriptor.Attributes[typeof(StringSizeAttribute)];
                    if(sizeAttribute.Size < valueText.Length) { _FieldDescriptor.SetValue(_Entity, valueText.Substring(0, (int)sizeAttribute.Size)); }
                    else { _FieldDescriptor.SetValue(_Entity, valueText); }
                    break;
                case FieldDataType.NumericDiscreet:
                    // A boxed int is stored as is. Otherwise a trailing percent sign is trimmed
                    // and the rest parsed, so "25%" stores 25, while "2.5" throws FormatException.
                    if(typeof(System.Int32) == _FieldValue.GetType()) { _FieldDescriptor.SetValue(_Entity, _FieldValue); }
                    else
                    {
                        _FieldDescriptor.SetValue(_Entity, Convert.ToInt32(valueText.TrimEnd(new char[] { '%' })));
                    }
                    break;
                case FieldDataType.MonetaryWEmbedded:
                case FieldDataType.MonetaryWExternal:
                    // A boxed decimal is stored as is. Otherwise two looked-up substrings are
                    // removed and trailing percent signs trimmed before Convert.ToDecimal, which
                    // parses in the current culture.
                    if(typeof(System.Decimal) == _FieldValue.GetType()) { _FieldDescriptor.SetValue(_Entity, _FieldValue); }
                    else
                    {
                        _FieldDescriptor.SetValue(_Entity, Convert.ToDecimal(valueText.Replace(StringDecoder.Strings.FJXR3KWvpK(14502), "").Replace(StringDecoder.Strings.FJXR3KWvpK(14508), "").TrimEnd(new char[] { '%' })));
                    }
                    break;
                case FieldDataType.DateTimeInternal:
                case FieldDataType.DateTimeOleDB:
                case FieldDataType.DateTimeExternal:
                    System.Globalization.CultureInfo culture = new System.Globalization.CultureInfo(StringDecoder.Strings.FJXR3KWvpK(14482), true);
                    // Any exception in the date branch is swallowed, so an unparseable date leaves
                    // the stored value unchanged unless parseDate returns MinValue.
                    try
                    {
                        // DateTime.MinValue is treated as "no date": it is re-parsed from its text
                        // rather than stored directly.
                        if(typeof(DateTime) == _FieldValue.GetType() && ((DateTime)_FieldValue) != DateTime.MinValue)
                        {
                            _FieldDescriptor.SetValue(_Entity, _FieldValue);
                        }
                        else
                        {
                            DateTime parsedDate = _ActClass2.parseDate(valueText);
                            // parseDate signals failure with MinValue, in which case the field is
                            // cleared instead.
                            if(parsedDate != DateTime.MinValue)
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
                    { }
                    break;
                case FieldDataType.PhoneNumber:
                    // The phone descriptor is keyed by table name, a looked-up separator and
                    // column name; getPhoneNumberFieldDescriptor builds its key from the same two
                    // parts.
                    var phoneDescriptor = actfwk.PhoneManager.GetPhoneNumberFieldDescriptor(_FieldDescriptor.TableName + StringDecoder.Strings.FJXR3KWvpK(14496) + _FieldDescriptor.ColumnName);
                    if(_FieldValue is Act.Framework.Phones.PhoneNumber)
                    {
                        // A PhoneNumber object is stored directly; any other value is treated as
                        // text and formatted.
                        phoneDescriptor.SetValue(_Entity, _FieldValue);
                    }
                    else
                    {
                        // The country derived from the entity is passed to formatPhone so the
                        // number is formatted for that country.
                        string countryName = actfwk.PhoneManager.CountryNameFromEntity(_Entity);
                        phoneDescriptor.SetValue(_Entity, _ActClass2.formatPhone(valueText, countryName, false));
                    }
                    break;
                default:
                    // Data types without a case above are stored as plain text.
                    _FieldDescriptor.SetValue(_Entity, valueText);
                    break;
            }
        }
        #endregion Set Field Values by .FieldName
        /// <summary>
        /// Reports whether the pick list bound to this field restricts entries to its items, read
        /// from the framework's binding info for the descriptor.
        /// </summary>
        public bool isLimitList(Act.Framework.MutableEntities.MutableEntityFieldDescriptor FD)
        {
            Act.Framework.PickLists.IPickListControlSupport pickLists = actfwk.PickLists;
            Act.Framework.PickLists.PickListFieldBindingInfo bindingInfo = pickLists.GetPickListBindingInfo(FD);
            bool isLimit = bindingInfo.IsLimitToList;
            return isLimit;
        }

        /// <summary>
        /// Shared by the typed addField methods, which then set flags and attributes on the result
        /// before saving.
        /// </summary>
        private Act.Framework.Database.FieldDescriptor createFieldDescriptor(string _FieldName, string _FieldAlias, Act.Framework.RecordType _RecordType, Act.Framework.Database.FieldDataType _FieldType)
        {
            var fieldDescriptor = new Act.Framework.Database.FieldDescriptor(_FieldName, _FieldAlias, _RecordType, _FieldType);
            return fieldDescriptor;
        }

        /// <summary>
        /// Saves a bare descriptor with no attributes and no error handling, so unlike the typed
        /// variants, a save failure reaches the caller.
        /// </summary>
        public void addField(string _FieldName, string _FieldAlias, Act.Framework.Database.FieldDataType _FieldType, Act.Framework.RecordType _RecordType)
        {
            Act.Framework.Database.FieldDescriptor fieldDescriptor = new Act.Framework.Database.FieldDescriptor(_FieldName, _FieldAlias, _RecordType, _FieldType);
            actfwk.Fields.Save(fieldDescriptor);
        }

        /// <summary>
        /// Creates a justified character field that allows blanks, is not primary, keeps no
        /// history, and has an empty default, no mask and no pick list.
        /// </summary>
        public void addField_Character(Act.Framework.RecordType _RecordType, string _FieldName, int _FieldLength)
        {
            addField_Character(_RecordType, _FieldName, Act.Framework.Database.FieldDataType.CharacterJustified, true, false, false, "", "", _FieldLength, null);
        }

        /// <summary>
        /// The pick list is fetched or created by name through ActClass2; if the name is null or
        /// empty, or no list comes back, the field is created without a drop-down.
        /// </summary>
        public void addField_Character(Act.Framework.RecordType _RecordType, string _FieldName, int _FieldLength, string _PickListName, string _PickListDescription, System.Collections.Generic.List<Act.Framework.PickLists.PickListItem> _PickListItems)
        {
            Act.Framework.Database.PickListAttribute pickListAttribute = null;
            if(_PickListName != null && _PickListName != string.Empty)
            {
                var pickList = _ActClass2.PickLists.getPickList(_PickListName, true, _PickListDescription, _PickListItems, Act.Framework.PickLists.PickListType.Custom);
                if(pickList != null)
                {
                    pickListAttribute = new Act.Framework.Database.PickListAttribute(pickList, false, false, true, false);
                }
            }
            addField_Character(_RecordType, _FieldName, Act.Framework.Database.FieldDataType.CharacterJustified, true, false, false, "", "", _FieldLength, pickListAttribute);
        }

        public void addField_Character(Act.Framework.RecordType _RecordType, string _FieldName, Act.Framework.Database.FieldDataType _FieldType, bool _AllowBlank, bool _IsPrimary, bool _GenerateHistory, string _DefaultValue, string _FieldMask, int _FieldLength, Act.Framework.Database.PickListAttribute _DropdownList)
        {
            // The alias is the field name put into a looked-up pattern; each addField variant has
            // its own pattern.
            string fieldAlias = string.Format(StringDecoder.Strings.FJXR3KWvpK(14532), _FieldName);
            Act.Framework.Database.FieldDescriptor fieldDescriptor = createFieldDescriptor(_FieldName, fieldAlias, _RecordType, _FieldType);
            fieldDescriptor.AllowEmpty = _AllowBlank;
            fieldDescriptor.IsPrimary = _IsPrimary;
            fieldDescriptor.IsTracked = _GenerateHistory;
            // Length, default, mask and pick list are set only for the four character types; any
            // other type passed in is saved with just the three flags.
            switch(_FieldType)
            {
                case FieldDataType.CharacterDelimited:
                case FieldDataType.CharacterJustified:
                case FieldDataType.CharacterLimited:
                case FieldDataType.CharacterFormatted:
                    fieldDescriptor.Attributes[Act.Framework.Database.FieldProperty.Length] = new Act.Framework.Database.LengthAttribute(_FieldLength);
                    fieldDescriptor.Attributes[Act.Framework.Database.FieldProperty.DefaultValue] = new Act.Framework.Database.DefaultValueAttribute(_DefaultValue);
                    fieldDescriptor.Attributes[Act.Framework.Database.FieldProperty.Mask] = new Act.Framework.Database.MaskAttribute(_FieldMask);
                    if(_DropdownList != null) { fieldDescriptor.Attributes[Act.Framework.Database.FieldProperty.PickList] = _DropdownList; }
                    break;
            }
            try
            {
                // Save failures are caught and, in a non-interactive process, dropped silently, so
                // callers can't tell whether the field was created.
                actfwk.Fields.Save(fieldDescriptor);
            }
            catch(System.Exception ex)
            {
                // The caption joins the exception type name, a looked-up text and the field name,
                // so the user can see which field failed.
                if(Environment.UserInteractive) { System.Windows.Forms.MessageBox.Show(ex.Message, ex.GetType().ToString() + StringDecoder.Strings.FJXR3KWvpK(14542) + _FieldName); }
            }
        }

        /// <summary>
        /// Differs from the two-argument addField_Decimal only in its data type and in keeping two
        /// decimal places instead of nine.
        /// </summary>
        public void addField_Currency(Act.Framework.RecordType _RecordType, string _FieldName)
        {
            // This passes MonetaryWEmbedded, for which addField_Decimal sets the 16/2 precision
            // and the 0 default.
            addField_Decimal(_RecordType, _FieldName, Act.Framework.Database.FieldDataType.MonetaryWEmbedded, true, false, false, 0M, 16, 2, null);
        }

        public void addField_Date(Act.Framework.RecordType _RecordType, string fieldname)
        {
            // Creates an internal date field that allows blanks, is not primary and keeps no
            // history.
            addField_Date(_RecordType, fieldname, Act.Framework.Database.FieldDataType.DateTimeInternal, true, false, false);
        }

        /// <summary>
        /// Date fields get only the three flags; no default, length or mask attribute is set before
        /// saving.
        /// </summary>
        public void addField_Date(Act.Framework.RecordType _RecordType, string _FieldName, Act.Framework.Database.FieldDataType _FieldType, bool _AllowBlank, bool _IsPrimary, bool _GenerateHistory)
        {
            string fieldAlias = string.Format(StringDecoder.Strings.FJXR3KWvpK(14554), _FieldName);
            Act.Framework.Database.FieldDescriptor fieldDescriptor = createFieldDescriptor(_FieldName, fieldAlias, _RecordType, _FieldType);
            fieldDescriptor.AllowEmpty = _AllowBlank;
            fieldDescriptor.IsPrimary = _IsPrimary;
            fieldDescriptor.IsTracked = _GenerateHistory;
            try
            {
                actfwk.Fields.Save(fieldDescriptor);
            }
            catch(System.Exception ex)
            {
                if(Environment.UserInteractive) { System.Windows.Forms.MessageBox.Show(ex.Message, ex.GetType().ToString() + StringDecoder.Strings.FJXR3KWvpK(14564) + _FieldName); }
            }
        }

        public void addField_Decimal(Act.Framework.RecordType _RecordType, string _FieldName)
        {
            // Creates an external monetary field with 16 digits before and 9 after the decimal
            // point, a default of 0, blanks allowed and no pick list.
            addField_Decimal(_RecordType, _FieldName, Act.Framework.Database.FieldDataType.MonetaryWExternal, true, false, false, 0M, 16, 9, null);
        }

        /// <summary>
        /// Field types other than the two monetary ones are saved with only the three flags; save
        /// failures are handled as in addField_Character.
        /// </summary>
        public void addField_Decimal(Act.Framework.RecordType _RecordType, string _FieldName, Act.Framework.Database.FieldDataType _FieldType, bool _AllowEmpty, bool _IsPrimary, bool _GenerateHistory, Decimal _DefaultValue, int _LeftPrecision, int _RightPrecision, Act.Framework.Database.PickListAttribute _DropdownAttribute)
        {
            string fieldAlias = string.Format(StringDecoder.Strings.FJXR3KWvpK(14576), _FieldName);
            Act.Framework.Database.FieldDescriptor fieldDescriptor = createFieldDescriptor(_FieldName, fieldAlias, _RecordType, _FieldType);
            fieldDescriptor.AllowEmpty = _AllowEmpty;
            fieldDescriptor.IsPrimary = _IsPrimary;
            fieldDescriptor.IsTracked = _GenerateHistory;
            switch(_FieldType)
            {
                // Precision, default and pick list are applied only to MonetaryWExternal and
                // MonetaryWEmbedded fields.
                case FieldDataType.MonetaryWExternal:
                case FieldDataType.MonetaryWEmbedded:
                    fieldDescriptor.Attributes[Act.Framework.Database.FieldProperty.Precision] = new Act.Framework.Database.DecimalPrecisionAttribute(_LeftPrecision, _RightPrecision);
                    fieldDescriptor.Attributes[Act.Framework.Database.FieldProperty.DefaultValue] = new Act.Framework.Database.DefaultValueAttribute(_DefaultValue);
                    if(_DropdownAttribute != null) { fieldDescriptor.Attributes[Act.Framework.Database.FieldProperty.PickList] = _DropdownAttribute; }
                    break;
            }
            try
            {
                actfwk.Fields.Save(fieldDescriptor);
            }
            catch(System.Exception ex)
            {
                if(Environment.UserInteractive) { System.Windows.Forms.MessageBox.Show(ex.Message, ex.GetType().ToString() + StringDecoder.Strings.FJXR3KWvpK(14586) + _FieldName); }
            }
        }

        public void addField_YesNo(Act.Framework.RecordType _RecordType, string _FieldName)
        {
            // Creates a yes/no field that allows blanks, is not primary, keeps no history and
            // defaults to false.
            addField_YesNo(_RecordType, _FieldName, true, false, false, false);
        }

        public void addField_YesNo(Act.Framework.RecordType _RecordType, string _FieldName, bool _AllowEmpty, bool _IsPrimary, bool _GenerateHistory, bool _DefaultValue)
        {
            string fieldAlias = string.Format(StringDecoder.Strings.FJXR3KWvpK(14598), _FieldName);
            Act.Framework.Database.FieldDescriptor fieldDescriptor = createFieldDescriptor(_FieldName, fieldAlias, _RecordType, Act.Framework.Database.FieldDataType.LogicalYesNo);
            fieldDescriptor.AllowEmpty = _AllowEmpty;
            fieldDescriptor.IsPrimary = _IsPrimary;
            fieldDescriptor.IsTracked = _GenerateHistory;
            // Unlike the other field types, the default attribute is always set here, so a new
            // yes/no field starts with an explicit value.
            fieldDescriptor.Attributes[Act.Framework.Database.FieldProperty.DefaultValue] = new Act.Framework.Database.DefaultValueAttribute(_DefaultValue);
            try
            {
                actfwk.Fields.Save(fieldDescriptor);
            }
            catch(System.Exception ex)
            {
                if(Environment.UserInteractive) { System.Windows.Forms.MessageBox.Show(ex.Message, ex.GetType().ToString() + StringDecoder.Strings.FJXR3KWvpK(14608) + _FieldName); }
            }
        }
        #region Get Field and Return Field Descriptor
        /// <summary>
        /// A null custom entity descriptor returns null, while the overload below throws when no
        /// field matches.
        /// </summary>
        public Act.Framework.Database.FieldDescriptor getFieldDescriptor(Act.Framework.CustomEntities.CustomEntityDescriptor _CustomEntityDescriptor, string _FieldName)
        {
            if(_CustomEntityDescriptor != null) { return getFieldDescriptor(actfwk.Fields.GetFields(_CustomEntityDescriptor), _FieldName); }
            else { return null; }
        }
        #endregion Get Field and Return Field Descriptor
        #region Get Field and Return Field Descriptor
        /// <summary>
        /// Compares lowercased names and returns the first match, so "Region" finds a field named
        /// "REGION". A null list or no match throws a System.Exception naming the field.
        /// </summary>
        public Act.Framework.Database.FieldDescriptor getFieldDescriptor(Act.Framework.Database.FieldDescriptorCollection _FieldList, string _FieldName)
        {
            if(_FieldList != null)
            {
                foreach(Act.Framework.Database.FieldDescriptor FD in _FieldList)
                {
                    if(FD.Name.ToLower() == _FieldName.ToLower())
                    {
                        return FD;
                    }
                }
            }
            throw new System.Exception(string.Format(StringDecoder.Strings.FJXR3KWvpK(14620), _FieldName));
        }
        #endregion Get Field and Return Field Descriptor

        public Act.Framework.Phones.PhoneNumberFieldDescriptor getPhoneNumberFieldDescriptor(Act.Framework.MutableEntities.MutableEntityFieldDescriptor _FD)
        {
            // Builds the same table-and-column key that setField uses for phone fields and returns
            // whatever the phone manager finds for it.
            var phoneDescriptor = _ActClass2.Framework.PhoneManager.GetPhoneNumberFieldDescriptor(string.Format(StringDecoder.Strings.FJXR3KWvpK(14670), _FD.TableName, _FD.ColumnName));
            return phoneDescriptor;
        }

        #region Get Fields that are related to an Addres Template's virtual id
        /// <summary>
        /// Collects the record type's fields whose VirtualTypeID equals the address template's ID.
        /// The result is an empty array rather than null when nothing matches or when reading the
        /// field list fails.
        /// </summary>
        public Act.Framework.Database.FieldDescriptor[] getAddressFields(Act.Framework.RecordType _RecordType, Act.Framework.Database.AddressTemplate _AddressTmp)
        {
            var addressFields = new System.Collections.Generic.List<Act.Framework.Database.FieldDescriptor>();
            try
            {
                var fields = _ActClass2.Framework.Fields.GetFields(_RecordType);
                foreach(Act.Framework.Database.FieldDescriptor FD in fields)
                {
                    // A field that throws while being checked is skipped, so one bad descriptor
                    // doesn't stop the scan; with a null template, every check throws here and the
                    // result is empty.
                    try
                    {
                        if(FD.VirtualTypeID == _AddressTmp.ID)
                        {
                            addressFields.Add(FD);
                        }
                    }
                    catch
                    { }
                }
            }
            catch(System.Exception ex)
            {
                // Fields found before an outer failure are still returned; in interactive sessions
                // the error, including its stack trace, is also shown in a message box.
                if(Environment.UserInteractive) { System.Windows.Forms.MessageBox.Show(string.Format(StringDecoder.Strings.FJXR3KWvpK(14710), _RecordType.ToString(), ex.Message, ex.StackTrace), StringDecoder.Strings.FJXR3KWvpK(14798), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error); }
            }
            return addressFields.ToArray();
        }
        #endregion Get Fields that are related to an Addres Template's virtual id
    }
}
