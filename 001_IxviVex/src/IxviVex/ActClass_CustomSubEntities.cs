/*
 * Wraps one Act! custom sub-entity type: it resolves the type's descriptor and manager by name,
 * then creates, finds, lists and deletes records of that type and reads and writes their field
 * values. Field access by name goes through getFieldDescriptor, which tries alias, name and
 * display-name lookups before scanning all fields. The typed getters fall back to defaults or null
 * when a value is missing or of another type. The setters convert text to the field's type, and
 * the form helpers walk a WinForms control tree whose Tags name fields. InitialiseEntity must find
 * the type before any method that uses manager is called, and the host ActClass2 supplies the
 * framework, date parsing and phone formatting.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;
using Act.Framework;
using Act.Framework.Companies;
using Act.Framework.Contacts;
using Act.Framework.Phones;
using Act.Framework.PickLists;
using Act.Framework.CustomEntities;
using Act.Framework.ComponentModel;
using Act.Framework.Database;
using Act.Shared.Collections;
using Act.Shared.Utilities;
using Act.Framework.MutableEntities;

namespace IxviVex
{
    public class ActClass_CustomSubEntities
    {
        /// <summary>
        /// Host object shared with the rest of the program; the date and phone conversions in the
        /// setters and the company and contact list builders are taken from it.
        /// </summary>
        public ActClass2 Context;
        /// <summary>
        /// Framework taken from Context in the constructor; used for entity lookups, pick lists,
        /// phone descriptors and deleting the entity type.
        /// </summary>
        private Act.Framework.ActFramework actfwk;
        /// <summary>
        /// Set by InitialiseEntity; null when no sub-entity type matched the requested name.
        /// </summary>
        public Act.Framework.CustomEntities.CustomEntityDescriptor descriptor;
        /// <summary>
        /// Record manager for the resolved type, assigned only when InitialiseEntity finds a
        /// descriptor, so calls that go through it fail until then.
        /// </summary>
        public Act.Framework.CustomEntities.CustomSubEntityManager<Act.Framework.CustomEntities.CustomSubEntity> manager;
        private Act.UI.ActApplication actapp;
        /// <summary>
        /// Texts that getField_Bool treats as true when a non-logical field holds a string; filled
        /// once in the constructor.
        /// </summary>
        private List<string> trueValues;

        /// <summary>
        /// Gives an empty string rather than throwing while no type has been resolved.
        /// </summary>
        public string entityName
        {
            get
            {
                return descriptor != null ? descriptor.Name : string.Empty;
            }
        }

        public Act.Framework.CustomEntities.CustomEntityDescriptor entityDescriptor
        {
            get
            {
                return descriptor;
            }
        }

        /// <summary>
        /// Only wires up the framework and application from the host; manager stays null until
        /// InitialiseEntity is called.
        /// </summary>
        public ActClass_CustomSubEntities(ActClass2 _ActClass2)
        {
            actapp = null;
            // The list mixes resource strings with a literal "T"; getField_Bool lowercases the
            // stored text before checking it against these entries.
            trueValues = new List<string>() { global::IxviVex.Resources.Strings.StringsUpper1, global::IxviVex.Resources.Strings.StringsUpper2, "T", global::IxviVex.Resources.Strings.StringsLower1, global::IxviVex.Resources.Strings.StringsLower2 };

            Context = _ActClass2;
            actfwk = Context.Framework;
            actapp = Context.actapp;
        }

        /// <summary>
        /// Chains to the basic constructor first, so actfwk is set before InitialiseEntity uses it.
        /// </summary>
        public ActClass_CustomSubEntities(ActClass2 _ActClass2, string _EntityName) : this(_ActClass2)
        {
            InitialiseEntity(_EntityName);
        }

        /// <summary>
        /// Resolves the sub-entity type in two steps: an exact framework lookup, then a scan of all
        /// sub-entity descriptors. On success both descriptor and manager are set. On failure
        /// descriptor becomes null while manager keeps whatever value it had before.
        /// </summary>
        public void InitialiseEntity(string _EntityName)
        {
            descriptor = actfwk.CustomEntities.GetEntityDescriptor(_EntityName);
            if (descriptor == null)
            {
                // Reached only when the direct lookup finds nothing, so a display name or an
                // upper-case spelling can still resolve.
                Act.Framework.CustomEntities.CustomEntityDescriptor[] list = actfwk.CustomEntities.GetCustomSubEntities();
                if ((list != null) && (list.Length > 0))
                {
                    foreach (Act.Framework.CustomEntities.CustomEntityDescriptor itm in list)
                    {
                        // The descriptor's names are upper-cased but the argument is not, so the
                        // match ignores case only for an upper-case argument: "INVOICES" matches a
                        // display name "Invoices", but "invoices" does not.
                        if ((itm.Name == _EntityName) || (itm.DisplayName == _EntityName) || (itm.Name.ToUpper() == _EntityName) || (itm.DisplayName.ToUpper() == _EntityName))
                        {
                            descriptor = itm;
                            break;
                        }
                    }
                }

            }

            // The manager is created only for a found descriptor, so an unknown name leaves any
            // earlier manager in place.
            if (descriptor != null)
                manager = actfwk.CustomEntities.GetSubEntityManager<CustomSubEntity>(descriptor);
        }

        /// <summary>
        /// Loads every record of the type, unsorted and unfiltered, only to count them; a null list
        /// gives 0.
        /// </summary>
        public int getRecordCount()
        {
            CustomEntityList<CustomSubEntity> collection = manager.GetCustomEntities(null);
            if (collection != null)
                return collection.Count;
            else
                return 0;
        }

        /// <summary>
        /// Returns the first linked company, or null when there is none. Any further linked
        /// companies are ignored.
        /// </summary>
        public Act.Framework.Companies.Company getCompany(Act.Framework.CustomEntities.CustomSubEntity _Entity)
        {
            CompanyList lstCompany = _Entity.GetCompanies(null);
            Company Company = ((lstCompany != null) && (lstCompany.Count > 0)) ? lstCompany[0] : null;
            return Company;
        }

        /// <summary>
        /// Returns the first linked contact, or null when there is none. Any further linked
        /// contacts are ignored.
        /// </summary>
        public Act.Framework.Contacts.Contact getContact(Act.Framework.CustomEntities.CustomSubEntity _Entity)
        {
            ContactList lstContact = _Entity.GetContacts(null);
            Contact Contact = ((lstContact != null) && (lstContact.Count > 0)) ? lstContact[0] : null;
            return Contact;
        }

        /// <summary>
        /// A null contact clears all links. Otherwise the links are replaced by a one-item list
        /// when the first current contact is missing or has another ID, so any other linked
        /// contacts are dropped. No Update() call is made here.
        /// </summary>
        public void setContact(Act.Framework.CustomEntities.CustomSubEntity _Entity, Act.Framework.Contacts.Contact _Contact)
        {
            Contact cOld = getContact(_Entity);
            if (_Contact == null)
            {
                clearContacts(_Entity);
            }
            else
            {
                if (cOld == null || _Contact == null || _Contact.ID != cOld.ID || cOld == null)
                {
                    _Entity.SetContacts(actfwk.Contacts.GetContactAsContactList(_Contact));
                }
            }
        }

        public void clearContacts(Act.Framework.CustomEntities.CustomSubEntity _Entity)
        {
            _Entity.ClearContacts();
        }

        /// <summary>
        /// Finds a field descriptor by trying, in order, an alias lookup, the name, the display
        /// name, then a reworded form of the name, then a case-insensitive scan of all display
        /// names. It throws when nothing matches. Failed lookups throw or return null, so each step
        /// is wrapped and the next is tried.
        /// </summary>
        public CustomEntityFieldDescriptor getFieldDescriptor(string _FieldName)
        {
            try
            {
                // fn2 is the reworded candidate: underscores become spaces ("Due_Date" becomes
                // "Due Date" before casing) and the result is passed through ToProperCase and
                // trimmed.
                string fn2 = _FieldName.Replace('_', ' ');
                fn2 = ActClass2.ToProperCase(fn2).Trim();

                // A name that contains the fieldprefix resource text and whose second character is
                // upper case is looked up only as an alias. Whatever that lookup returns,
                // including null, is returned with no fallback, and its exceptions reach the outer
                // catch.
                if ((_FieldName.IndexOf(global::IxviVex.Resources.Strings.fieldprefix) > -1) && Char.IsUpper(_FieldName[1]))
                {
                    return manager.GetCustomEntityFieldDescriptor(_FieldName, FieldNameType.Alias);
                }
                else
                {
                    try
                    {
                        // Lookup by name comes before lookup by display name, so a name that
                        // equals another field's display name resolves to the field with that
                        // name.
                        Act.Framework.CustomEntities.CustomEntityFieldDescriptor fd = manager.GetCustomEntityFieldDescriptor(_FieldName, FieldNameType.Name);
                        if (fd != null)
                            return fd;
                    }
                    catch
                    {
                        // We don't need to do anything
                    }

                    try
                    {
                        Act.Framework.CustomEntities.CustomEntityFieldDescriptor fd = manager.GetCustomEntityFieldDescriptor(_FieldName, FieldNameType.Display);
                        if (fd != null)
                            return fd;
                    }
                    catch
                    {
                        // We don't need to do anything
                    }
                }

                // The reworded lookups run only when rewording changed the text, which saves two
                // framework calls for names that are already in their final form.
                if (fn2 != _FieldName)
                {
                    try
                    {
                        Act.Framework.CustomEntities.CustomEntityFieldDescriptor fd = manager.GetCustomEntityFieldDescriptor(fn2, FieldNameType.Display);
                        if (fd != null)
                            return fd;
                    }
                    catch (Exception)
                    {
                        // We don't need to do anything
                    }
                    try
                    {
                        Act.Framework.CustomEntities.CustomEntityFieldDescriptor fd = manager.GetCustomEntityFieldDescriptor(fn2, FieldNameType.Name);
                        if (fd != null)
                            return fd;
                    }
                    catch (Exception)
                    {
                        // We don't need to do anything
                    }
                }

                // We didn't get anything, let's fall back to the Display Name
                Act.Framework.CustomEntities.CustomEntityFieldDescriptor[] Enity = manager.GetCustomEntityFieldDescriptors();
                // Last resort: every field's display name is compared in lower case with both the
                // raw and the reworded name, so "due date" finds a display name "Due Date".
                foreach (Act.Framework.CustomEntities.CustomEntityFieldDescriptor Field in Enity)
                {
                    if (_FieldName.ToLower() == Field.DisplayName.ToLower())
                        return Field;
                    if (fn2.ToLower() == Field.DisplayName.ToLower())
                        return Field;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            // Reached only when no step matched; the message is built from the resource format and
            // the field name.
            throw new Exception(String.Format(global::IxviVex.Resources.Strings.frmClass_getFieldDescriptor_Field_Exception, _FieldName));
        }

        /// <summary>
        /// Creates a record through manager without saving it; the caller sets fields and calls
        /// Update().
        /// </summary>
        public CustomSubEntity newSubEntity()
        {
            CustomSubEntity Entity = manager.CreateCustomEntity();
            return Entity;
        }

        /// <summary>
        /// Returns null when neither a company nor a non-empty contact list is given. Otherwise it
        /// links what was supplied and saves the new record at once.
        /// </summary>
        public CustomSubEntity newSubEntity(Act.Framework.Companies.Company _Company, Act.Framework.Contacts.ContactList _Contacts)
        {
            if ((_Company == null) && ((_Contacts == null) || (_Contacts.Count == 0)))
            {
                return null;
            }
            else
            {
                // The Update() function was added for this sub-entity.  Because this function will not be called
                // by default (like updating an enternal record), this needs to be called manually
                CustomSubEntity Entity = newSubEntity();
                if (_Company != null)
                    Entity.SetCompanies(Context.Framework.Companies.GetCompanyAsCompanyList(_Company));

                if ((_Contacts != null) && (_Contacts.Count > 0))
                    Entity.SetContacts(_Contacts);

                // Without this call the new record and its links are not saved; the empty overload
                // leaves saving to the caller.
                Entity.Update();
                return Entity;

            }
        }

        /// <summary>
        /// Same as the list overload but for a single contact, which is wrapped in a one-item list
        /// before linking.
        /// </summary>
        public CustomSubEntity newSubEntity(Act.Framework.Companies.Company _Company, Act.Framework.Contacts.Contact _Contact)
        {
            if ((_Company == null) && (_Contact == null))
            {
                return null;
            }
            else
            {
                // The Update() function was added for this sub-entity.  Because this function will not be called
                // by default (like updating an enternal record), this needs to be called manually
                CustomSubEntity Entity = newSubEntity();
                if (_Company != null)
                    Entity.SetCompanies(Context.Framework.Companies.GetCompanyAsCompanyList(_Company));

                if (_Contact != null)
                    Entity.SetContacts(Context.Framework.Contacts.GetContactAsContactList(_Contact));

                Entity.Update();
                return Entity;
            }
        }

        /// <summary>
        /// Any failure gives null: a null or badly formed GUID string throws in the Guid
        /// constructor and is caught, and so does any error from the lookup.
        /// </summary>
        public Act.Framework.CustomEntities.CustomSubEntity getSubEntity(string _EntityIDString)
        {
            try
            {
                Guid Id_A = new Guid(_EntityIDString);
                return getSubEntity(Id_A);
            }
            catch
            {
                return null;
            }

        }

        public Act.Framework.CustomEntities.CustomSubEntity getSubEntity(System.Guid _EntityID)
        {
            // Fetches by a one-element ID array and returns the first hit, or null when the ID is
            // unknown.
            Act.Framework.CustomEntities.CustomEntityList<CustomSubEntity> list = manager.GetCustomEntitiesByID(null, new Guid[] { _EntityID });
            if ((list != null) && (list.Count > 0))
            {
                return list[0];
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// The overloads without filters pass a null sort, so the manager's default order applies.
        /// </summary>
        public Act.Framework.CustomEntities.CustomEntityList<CustomSubEntity> getSubEntities(Act.Framework.Companies.Company _Company)
        {
            CustomEntityList<CustomSubEntity> List = manager.GetCustomSubEntities(_Company, (SortCriteria[])null);
            return List;
        }

        public Act.Framework.CustomEntities.CustomEntityList<CustomSubEntity> getSubEntities(Act.Framework.Contacts.Contact _Contact)
        {
            CustomEntityList<CustomSubEntity> List = manager.GetCustomSubEntities(_Contact, (SortCriteria[])null);
            return List;
        }

        public Act.Framework.CustomEntities.CustomEntityList<CustomSubEntity> getSubEntities(Act.Framework.Groups.Group _Group)
        {
            CustomEntityList<CustomSubEntity> List = manager.GetCustomSubEntities(_Group, (SortCriteria[])null);
            return List;
        }

        public Act.Framework.CustomEntities.CustomEntityList<CustomSubEntity> getSubEntities(Act.Framework.Opportunities.Opportunity _Opportunity, Act.Shared.Collections.SortCriteria[] _SortBy)
        {
            CustomEntityList<CustomSubEntity> List = manager.GetCustomSubEntities(_Opportunity, _SortBy);
            return List;
        }

        /// <summary>
        /// This wrapper takes the filter before the sort, while the manager takes the sort first;
        /// the arguments are swapped on the way through. The same holds for the Contact, Group and
        /// unrestricted overloads below.
        /// </summary>
        public Act.Framework.CustomEntities.CustomEntityList<CustomSubEntity> getSubEntities(Act.Framework.Companies.Company _Company, Act.Framework.IFilterCriteria[] _Filter, Act.Shared.Collections.SortCriteria[] _SortBy)
        {
            CustomEntityList<CustomSubEntity> List = manager.GetCustomSubEntities(_Company, _SortBy, _Filter);
            return List;
        }

        public Act.Framework.CustomEntities.CustomEntityList<CustomSubEntity> getSubEntities(Act.Framework.Contacts.Contact _Contact, Act.Framework.IFilterCriteria[] _Filter, Act.Shared.Collections.SortCriteria[] _SortBy)
        {
            CustomEntityList<CustomSubEntity> List = manager.GetCustomSubEntities(_Contact, _SortBy, _Filter);
            return List;
        }

        public Act.Framework.CustomEntities.CustomEntityList<CustomSubEntity> getSubEntities(Act.Framework.Groups.Group _Group, Act.Framework.IFilterCriteria[] _Filter, Act.Shared.Collections.SortCriteria[] _SortBy)
        {
            CustomEntityList<CustomSubEntity> List = manager.GetCustomSubEntities(_Group, _SortBy, _Filter);
            return List;
        }

        public Act.Framework.CustomEntities.CustomEntityList<CustomSubEntity> getSubEntities(Act.Framework.IFilterCriteria[] _Filter, Act.Shared.Collections.SortCriteria[] _SortBy)
        {
            CustomEntityList<CustomSubEntity> List = manager.GetCustomEntities(_SortBy, _Filter);
            return List;
        }



        /// <summary>
        /// Resolves the field through getFieldDescriptor, which throws when nothing matches, so the
        /// null branch is taken only for a null descriptor from the alias lookup. The raw value is
        /// returned and may be null or DBNull.
        /// </summary>
        public object getField(CustomSubEntity _SubEntity, string _FieldAlias)
        {
            CustomEntityFieldDescriptor fld = getFieldDescriptor(_FieldAlias);
            if (fld != null)
            {
                object value = fld.GetValue(_SubEntity);
                return value;

            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Reads straight from the record's Fields indexer with the caller's name type, skipping
        /// the getFieldDescriptor fallbacks.
        /// </summary>
        public object getField(CustomSubEntity _SubEntity, string _FieldAlias, Act.Framework.MutableEntities.FieldNameType _NameType)
        {
            object value = _SubEntity.Fields[_FieldAlias, _NameType];
            return value;
        }

        public object getField(CustomSubEntity _SubEntity, CustomEntityFieldDescriptor _Field)
        {
            object value = _Field.GetValue(_SubEntity);
            return value;
        }

        /// <summary>
        /// Looks up the field, then reads it as a date; an unknown name throws from
        /// getFieldDescriptor before any read.
        /// </summary>
        public DateTime getField_DateTime(CustomSubEntity _SubEntity, string _FieldName)
        {
            CustomEntityFieldDescriptor fld = getFieldDescriptor(_FieldName);

            DateTime dt = getField_DateTime(_SubEntity, fld);
            return dt;
        }

        /// <summary>
        /// Accepts a stored DateTime, or a string that DateTime.TryParse reads with the current
        /// culture. A null, DBNull, unparseable or other-typed value gives DateTime.MinValue, which
        /// callers must treat as "no date".
        /// </summary>
        public DateTime getField_DateTime(CustomSubEntity _SubEntity, CustomEntityFieldDescriptor _FieldDescriptor)
        {
            if ((_FieldDescriptor != null) && (_SubEntity != null))
            {
                object valueObject = _FieldDescriptor.GetValue(_SubEntity);
                if ((valueObject != System.DBNull.Value) && (valueObject != null))
                {
                    if (valueObject.GetType() == typeof(DateTime))
                    {
                        return (DateTime)valueObject;
                    }
                    else
                    {
                        if (valueObject.GetType() == typeof(string))
                        {
                            if (DateTime.TryParse(valueObject.ToString(), out DateTime d2))
                                return d2;
                        }
                    }
                }
            }

            return DateTime.MinValue;
        }

        /// <summary>
        /// Formats with the current culture's short time pattern; a missing or unreadable value
        /// gives an empty string rather than MinValue's time.
        /// </summary>
        public string getField_TimeString(CustomSubEntity _SubEntity, CustomEntityFieldDescriptor _FieldDescriptor)
        {
            DateTime? dt = getField_DateTimeN(_SubEntity, _FieldDescriptor);

            if (dt.HasValue)
                return dt.Value.ToShortTimeString();
            else
                return "";
        }

        public DateTime? getField_DateTimeN(CustomSubEntity _SubEntity, string _FieldName)
        {
            DateTime? dt = getField_DateTimeN(_SubEntity, getFieldDescriptor(_FieldName));
            return dt;
        }

        /// <summary>
        /// Follows the same rules as getField_DateTime but returns an empty Nullable instead of
        /// MinValue, so a stored MinValue and a missing value can be told apart.
        /// </summary>
        public DateTime? getField_DateTimeN(CustomSubEntity _SubEntity, CustomEntityFieldDescriptor _FieldDescriptor)
        {
            if ((_FieldDescriptor != null) && (_SubEntity != null))
            {
                object valueObject = _FieldDescriptor.GetValue(_SubEntity);
                if ((valueObject != System.DBNull.Value) && (valueObject != null))
                {
                    if (valueObject.GetType() == typeof(DateTime))
                    {
                        return new Nullable<DateTime>((DateTime)valueObject);
                    }
                    else
                    {
                        if (valueObject.GetType() == typeof(string))
                        {
                            DateTime d2;
                            if (DateTime.TryParse(valueObject.ToString(), out d2))
                                return new Nullable<DateTime>(d2);
                        }
                    }
                }
            }

            return new Nullable<DateTime>();
        }

        public string getField_String(CustomSubEntity _SubEntity, string _FieldName)
        {
            CustomEntityFieldDescriptor fieldDescriptor = getFieldDescriptor(_FieldName);

            string s = getField_String(_SubEntity, fieldDescriptor);
            return s;
        }

        /// <summary>
        /// Turns a field value into display text. A DateTime in a Date or SQLDate field gives the
        /// short date and one in a Time field the short time; other types, and DateTimes in other
        /// field types, use ToString(). Null and DBNull give "".
        /// </summary>
        public string getField_String(CustomSubEntity _SubEntity, CustomEntityFieldDescriptor _FieldDescriptor)
        {
            if ((_FieldDescriptor != null) && (_SubEntity != null))
            {
                object valueObject = _FieldDescriptor.GetValue(_SubEntity);
                // Only a boxed DateTime is shaped by field type; date text stored in a string is
                // returned as it stands.
                if ((valueObject != null) && (valueObject.GetType() == typeof(System.DateTime)))
                {
                    if ((_FieldDescriptor.ACTFieldType == Act.Framework.Database.FieldDataType.Date) || (_FieldDescriptor.ACTFieldType == Act.Framework.Database.FieldDataType.SQLDate))
                    {
                        DateTime dtDate = (DateTime)valueObject;
                        return dtDate.ToShortDateString();
                    }
                    else if (_FieldDescriptor.ACTFieldType == Act.Framework.Database.FieldDataType.Time)
                    {
                        DateTime dtTime = (DateTime)valueObject;
                        return dtTime.ToShortTimeString();
                    }
                }

                if ((valueObject != System.DBNull.Value) && (valueObject != null))
                    return valueObject.ToString();
                else
                    return "";

            }
            else
            {
                return string.Empty;
            }
        }

        public List<string> getField_MultiSelect(CustomSubEntity _SubEntity, string FIELDNAME)
        {
            List<string> lst = getField_MultiSelect(_SubEntity, getFieldDescriptor(FIELDNAME));

            return lst;
        }

        /// <summary>
        /// Splits the field's text on ';', drops empty parts and trims the rest: "Red; Blue;;Green
        /// " gives Red, Blue, Green. A part of spaces alone survives the split and becomes "", so
        /// "A; ;B" gives A, "", B.
        /// </summary>
        public List<string> getField_MultiSelect(CustomSubEntity _SubEntity, CustomEntityFieldDescriptor FIELD)
        {
            string value = getField_String(_SubEntity, FIELD);

            List<string> lst = string.IsNullOrEmpty(value) ? new List<string>() : new List<string>(value.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries));

            // Trim any excess whitespace
            if (lst.Count > 0)
            {
                for (int i = 0; i < lst.Count; i++)
                {
                    lst[i] = lst[i].Trim();
                }
            }

            return lst;
        }

        public bool getField_Bool(CustomSubEntity _SubEntity, string _FieldName)
        {
            CustomEntityFieldDescriptor fld = getFieldDescriptor(_FieldName);

            bool bl = getField_Bool(_SubEntity, fld);
            return bl;
        }

        /// <summary>
        /// A Logical field's value is cast straight to bool. For other fields only string values
        /// are checked, by lowercasing the text and looking it up in trueValues. Anything else,
        /// including null, DBNull and unmatched text, gives false.
        /// </summary>
        public bool getField_Bool(CustomSubEntity _SubEntity, CustomEntityFieldDescriptor _FieldDescriptor)
        {
            if ((_FieldDescriptor != null) && (_SubEntity != null))
            {
                object valueObject = _FieldDescriptor.GetValue(_SubEntity);
                if ((valueObject != System.DBNull.Value) && (valueObject != null))
                {
                    if (_FieldDescriptor.ACTFieldType == Act.Framework.Database.FieldDataType.Logical)
                    {
                        return (bool)valueObject;
                    }
                    else
                    {
                        if (valueObject.GetType() == typeof(string))
                        {
                            try
                            {
                                if (trueValues.Contains(valueObject.ToString().ToLower()))
                                {
                                    return true;
                                }
                            }
                            catch
                            {
                                // This parse is reached only when the lookup above throws; an
                                // unmatched string without an exception falls through to false.
                                if (bool.TryParse(valueObject.ToString(), out bool value))
                                    return value;
                            }
                        }
                    }
                }
            }
            return false;
        }

        public decimal? getField_DecimalN(CustomSubEntity _SubEntity, string _FieldName)
        {
            CustomEntityFieldDescriptor fld = getFieldDescriptor(_FieldName);

            decimal? dc = getField_DecimalN(_SubEntity, fld);
            return dc;
        }

        /// <summary>
        /// Returns a stored decimal from a Number or Currency field. Otherwise any non-null value
        /// is tried with Decimal.TryParse on its text in the current culture, so a text field
        /// holding "12.5" gives 12.5. DBNull's text is empty and fails the parse, giving null.
        /// </summary>
        public decimal? getField_DecimalN(CustomSubEntity _SubEntity, CustomEntityFieldDescriptor _FieldDescriptor)
        {
            if ((_FieldDescriptor != null) && (_SubEntity != null))
            {
                object valueObject = _FieldDescriptor.GetValue(_SubEntity);
                if (((_FieldDescriptor.ACTFieldType == Act.Framework.Database.FieldDataType.Number) || (_FieldDescriptor.ACTFieldType == Act.Framework.Database.FieldDataType.Currency)) && (valueObject != null) && (valueObject.GetType() == typeof(decimal)))
                {
                    return new Nullable<decimal>((decimal)valueObject);
                }
                else
                {
                    if (valueObject != null)
                    {
                        if (Decimal.TryParse(valueObject.ToString(), out decimal d2))
                        {
                            return new Nullable<decimal>(d2);
                        }
                    }

                }
            }


            return new Nullable<decimal>();
        }

        public decimal getField_Decimal(CustomSubEntity _SubEntity, string _FieldName)
        {
            CustomEntityFieldDescriptor fld = getFieldDescriptor(_FieldName);

            decimal dc = getField_Decimal(_SubEntity, fld);
            return dc;
        }

        /// <summary>
        /// Stricter than getField_DecimalN: only a boxed decimal in a Number or Currency field is
        /// returned, with no text parsing, and everything else gives 0.
        /// </summary>
        public decimal getField_Decimal(CustomSubEntity _SubEntity, CustomEntityFieldDescriptor _FieldDescriptor)
        {
            if ((_FieldDescriptor != null) && (_SubEntity != null))
            {
                object valueObject = _FieldDescriptor.GetValue(_SubEntity);
                if (((_FieldDescriptor.ACTFieldType == Act.Framework.Database.FieldDataType.Number) || (_FieldDescriptor.ACTFieldType == Act.Framework.Database.FieldDataType.Currency)) && (valueObject != null) && (valueObject.GetType() == typeof(decimal)))
                {
                    return (decimal)valueObject;
                }
            }
            return decimal.Zero;
        }

        /// <summary>
        /// Same check as the overload above, but the caller picks the fallback, so a real 0 can be
        /// told apart from a missing value.
        /// </summary>
        public decimal getField_Decimal(CustomSubEntity _SubEntity, CustomEntityFieldDescriptor _FieldDescriptor, decimal _Default)
        {
            if ((_FieldDescriptor != null) && (_SubEntity != null))
            {
                object valueObject = _FieldDescriptor.GetValue(_SubEntity);
                if (((_FieldDescriptor.ACTFieldType == Act.Framework.Database.FieldDataType.Number) || (_FieldDescriptor.ACTFieldType == Act.Framework.Database.FieldDataType.Currency)) && (valueObject != null) && (valueObject.GetType() == typeof(decimal)))
                {
                    return (decimal)valueObject;
                }
            }
            return _Default;
        }

        public int? getField_IntN(CustomSubEntity _SubEntity, string _FieldName)
        {
            CustomEntityFieldDescriptor fld = getFieldDescriptor(_FieldName);

            int? dc = getField_IntN(_SubEntity, fld);
            return dc;
        }

        /// <summary>
        /// Returns a value only when the field is of Integer type and holds a boxed int; a decimal,
        /// a long or text gives null.
        /// </summary>
        public int? getField_IntN(CustomSubEntity _SubEntity, CustomEntityFieldDescriptor _FieldDescriptor)
        {
            if ((_FieldDescriptor != null) && (_SubEntity != null))
            {
                object valueObject = _FieldDescriptor.GetValue(_SubEntity);
                if ((_FieldDescriptor.ACTFieldType == Act.Framework.Database.FieldDataType.Integer) && (valueObject != null) && (valueObject.GetType() == typeof(int)))
                {
                    return new Nullable<int>((int)valueObject);
                }
            }
            return new Nullable<int>();
        }

        public int getField_Int(CustomSubEntity _SubEntity, string _FieldName)
        {
            CustomEntityFieldDescriptor fld = getFieldDescriptor(_FieldName);

            int dc = getField_Int(_SubEntity, fld);
            return dc;
        }

        /// <summary>
        /// Same test as getField_IntN, with 0 as the fallback.
        /// </summary>
        public int getField_Int(CustomSubEntity _SubEntity, CustomEntityFieldDescriptor _FieldDescriptor)
        {
            if ((_FieldDescriptor != null) && (_SubEntity != null))
            {
                object valueObject = _FieldDescriptor.GetValue(_SubEntity);
                if ((_FieldDescriptor.ACTFieldType == Act.Framework.Database.FieldDataType.Integer) && (valueObject != null) && (valueObject.GetType() == typeof(int)))
                {
                    return (int)valueObject;
                }
            }
            return 0;
        }

        /// <summary>
        /// Entry point by field name: it resolves the descriptor, adjusts decimals and nulls, and
        /// hands over to the descriptor overload. Every exception, including an unknown field name
        /// or a failed conversion, is swallowed here, so a bad value leaves the field unchanged
        /// without notice.
        /// </summary>
        public void setField(CustomSubEntity _SubEntity, string _FieldName, object _FieldValue)
        {
            try
            {
                CustomEntityFieldDescriptor fld = getFieldDescriptor(_FieldName);
                if (fld != null)
                {
                    if (_FieldValue != null)
                    {
                        // Convert.ToInt32 rounds a decimal to the nearest integer, with halves
                        // going to the even one: 2.5m stores 2 and 3.5m stores 4.
                        if ((fld.ACTFieldType == Act.Framework.Database.FieldDataType.Integer) && (_FieldValue.GetType() == typeof(decimal)))
                            _FieldValue = Convert.ToInt32(_FieldValue);

                        setField(_SubEntity, fld, _FieldValue);

                    }
                    else
                    {
                        // A null becomes false for Logical fields and an empty string for all
                        // other fields before the write.
                        if (fld.ACTFieldType == Act.Framework.Database.FieldDataType.Logical)
                            _FieldValue = false;
                        else
                            _FieldValue = string.Empty;

                        setField(_SubEntity, fld, _FieldValue);
                    }
                }
            }
            catch
            {
                // We don't need to do anything
            }


        }

        /// <summary>
        /// Writes a value after converting it for the field's data type. Conversion failures in the
        /// Logical, text, Integer, Number and Phone cases throw to the caller, while the date and
        /// time cases swallow their own errors. Nothing is written for a null descriptor.
        /// </summary>
        public void setField(CustomSubEntity _SubEntity, CustomEntityFieldDescriptor _FieldDescriptor, object _FieldValue)
        {
            if (_FieldDescriptor == null)
            {
                // if no descriptor/fieldname supplied, exit
                return;
            }

            // Convert to string for value check
            if ((_FieldValue == null) || (_FieldValue.ToString() == string.Empty))
            {
                // Null or empty input clears the field: Logical fields get false and all other
                // fields get an empty string.
                if (_FieldDescriptor.ACTFieldType == Act.Framework.Database.FieldDataType.Logical)
                    _FieldDescriptor.SetValue(_SubEntity, false);
                else
                    _FieldDescriptor.SetValue(_SubEntity, "");
            }
            else
            {
                string fieldValue = _FieldValue.ToString();
                switch (_FieldDescriptor.ACTFieldType)
                {
                    case FieldDataType.Logical:
                        bool val = false;
                        // The resource True and False texts are matched ignoring case. Any other
                        // text goes to Convert.ToBoolean, which accepts "True" or "False" in any
                        // case and throws a FormatException for anything else, such as "yes".
                        if (!string.IsNullOrWhiteSpace(fieldValue) && fieldValue.Equals(global::IxviVex.Resources.Strings.True, StringComparison.OrdinalIgnoreCase))
                        {
                            val = true;
                        }
                        else if (!string.IsNullOrWhiteSpace(fieldValue) && fieldValue.Equals(global::IxviVex.Resources.Strings.False, StringComparison.OrdinalIgnoreCase))
                        {
                            val = false;
                        }
                        else
                        {
                            val = Convert.ToBoolean(fieldValue);
                        }
                        _FieldDescriptor.SetValue(_SubEntity, val);
                        break;

                    case FieldDataType.AlphaNumeric:
                    case FieldDataType.Alpha:
                    case FieldDataType.Memo:
                    case FieldDataType.NumericString:
                        // The field's StringSizeAttribute gives its maximum length, and longer
                        // text is cut to fit: with a size of 10, "ABCDEFGHIJKL" is stored as
                        // "ABCDEFGHIJ".
                        StringSizeAttribute sizeAttribute = (StringSizeAttribute)_FieldDescriptor.Attributes[typeof(StringSizeAttribute)];

                        // Need to ensure the string is the correct length
                        if (sizeAttribute.Size < fieldValue.Length)
                        {
                            _FieldDescriptor.SetValue(_SubEntity, fieldValue.Substring(0, (int)sizeAttribute.Size));
                        }
                        else
                        {
                            _FieldDescriptor.SetValue(_SubEntity, fieldValue);
                        }
                        break;

                    case FieldDataType.Integer:
                        // A boxed int is stored as it is. Other values go through their text with
                        // trailing '%' signs removed, so "45%" stores 45, while "45.0" makes
                        // Convert.ToInt32 throw.
                        if (typeof(int) == _FieldValue.GetType())
                            _FieldDescriptor.SetValue(_SubEntity, _FieldValue);
                        else
                            _FieldDescriptor.SetValue(_SubEntity, Convert.ToInt32(fieldValue.TrimEnd(new char[] { '%' })));
                        break;

                    case FieldDataType.Number:
                    case FieldDataType.Currency:
                        // A boxed decimal is stored as it is. Other values have the two currency
                        // resource texts removed and trailing '%' trimmed before Convert.ToDecimal
                        // parses them in the current culture.
                        if (typeof(decimal) == _FieldValue.GetType())
                            _FieldDescriptor.SetValue(_SubEntity, _FieldValue);
                        else
                            _FieldDescriptor.SetValue(_SubEntity, Convert.ToDecimal(fieldValue.Replace(global::IxviVex.Resources.Strings.Currency, "").Replace(global::IxviVex.Resources.Strings.currencyAlt, "").TrimEnd(new char[] { '%' })));
                        break;

                    case FieldDataType.Date:
                    case FieldDataType.SQLDate:
                    case FieldDataType.SmallDateTime:

                        IFormatProvider provider = new System.Globalization.CultureInfo(global::IxviVex.Resources.Strings.SystemLocale, true);
                        try
                        {
                            // A DateTime other than MinValue is stored directly. MinValue is
                            // treated as no date and goes through parseDate like text.
                            if ((typeof(DateTime) == _FieldValue.GetType()) && (((DateTime)_FieldValue) != DateTime.MinValue))
                            {
                                _FieldDescriptor.SetValue(_SubEntity, _FieldValue);
                            }
                            else
                            {
                                // parseDate signals failure with MinValue, and in that case the
                                // field is cleared with "" instead of keeping its old value.
                                DateTime d1 = Context.parseDate(fieldValue);
                                if (d1 != DateTime.MinValue)
                                {
                                    _FieldDescriptor.SetValue(_SubEntity, d1);
                                }
                                else
                                {
                                    _FieldDescriptor.SetValue(_SubEntity, "");
                                }
                            }
                        }
                        catch
                        {
                            // We don't need to do anything
                        }

                        break;

                    case FieldDataType.Time:
                        IFormatProvider istr = new System.Globalization.CultureInfo(global::IxviVex.Resources.Strings.lessThan255Characters, true);
                        try
                        {
                            // Time fields follow the same rules as the date case: a real DateTime
                            // is stored, and anything else is parsed by the host, with failures
                            // clearing the field.
                            if ((typeof(DateTime) == _FieldValue.GetType()) && (((DateTime)_FieldValue) != DateTime.MinValue))
                            {
                                _FieldDescriptor.SetValue(_SubEntity, _FieldValue);
                            }
                            else
                            {
                                DateTime d1 = Context.parseDate(fieldValue);
                                if (d1 != DateTime.MinValue)
                                {
                                    _FieldDescriptor.SetValue(_SubEntity, d1);
                                }
                                else
                                {
                                    _FieldDescriptor.SetValue(_SubEntity, "");
                                }
                            }
                        }
                        catch
                        {
                            // We don't need to do anything
                        }



                        break;

                    case FieldDataType.Phone:
                        // Phone Number must be told the extra details
                        PhoneNumberFieldDescriptor pd = actfwk.PhoneManager.GetPhoneNumberFieldDescriptor(_FieldDescriptor.TableName + "." + _FieldDescriptor.ColumnName);

                        // Set value depending on type passed through
                        if (_FieldValue is PhoneNumber)
                        {
                            // A ready PhoneNumber object is stored as it is. Text is formatted by
                            // the host with the country taken from the record itself.
                            pd.SetValue(_SubEntity, _FieldValue);
                        }
                        else
                        {
                            string countryName = actfwk.PhoneManager.CountryNameFromEntity(_SubEntity);
                            pd.SetValue(_SubEntity, Context.formatPhone(fieldValue, countryName, false));
                        }
                        break;

                    default:
                        // Any other field type receives the value's text unconverted.
                        _FieldDescriptor.SetValue(_SubEntity, fieldValue);
                        break;
                }


            }
        }

        /// <summary>
        /// Writes a value only when its text differs from the current display text and returns
        /// whether a write took place. Because getField_String is the comparison, a date field
        /// whose short date text equals the new value's text is left alone. Every error is rethrown
        /// with the field's display name, the value and the original message.
        /// </summary>
        public bool setField_IfDifferent(CustomSubEntity _SubEntity, CustomEntityFieldDescriptor _FieldDescriptor, object _FieldValue)
        {
            try
            {
                string oldValue, newValue;


                if (_FieldDescriptor == null)
                {
                    // if no descriptor/fieldname supplied, exit
                    return false;
                }

                oldValue = getField_String(_SubEntity, _FieldDescriptor);
                newValue = _FieldValue != null ? _FieldValue.ToString() : string.Empty;

                // If the value is not different, then nothing to do
                if (oldValue == newValue)
                {
                    return false;
                }

                // Convert to string for value check
                if ((_FieldValue == null) || (_FieldValue.ToString() == string.Empty))
                {
                    // Unlike setField, an empty value clears every field type with "", Logical
                    // fields included.
                    _FieldDescriptor.SetValue(_SubEntity, "");
                }
                else
                {
                    switch (_FieldDescriptor.ACTFieldType)
                    {
                        case FieldDataType.Logical:
                            // bool.Parse accepts only "True" or "False" in any case; other text
                            // throws and reaches the outer catch.
                            _FieldDescriptor.SetValue(_SubEntity, bool.Parse(newValue));
                            break;

                        case FieldDataType.AlphaNumeric:
                        case FieldDataType.Alpha:
                        case FieldDataType.Memo:
                        case FieldDataType.NumericString:
                            StringSizeAttribute sizeAttribute = (StringSizeAttribute)_FieldDescriptor.Attributes[typeof(StringSizeAttribute)];

                            // Need to ensure the string is the correct length
                            if (sizeAttribute.Size < newValue.Length)
                            {
                                _FieldDescriptor.SetValue(_SubEntity, newValue.Substring(0, (int)sizeAttribute.Size));
                            }
                            else
                            {
                                _FieldDescriptor.SetValue(_SubEntity, newValue);
                            }
                            break;

                        case FieldDataType.Integer:
                            if (typeof(int) == _FieldValue.GetType())
                                _FieldDescriptor.SetValue(_SubEntity, _FieldValue);
                            else
                                _FieldDescriptor.SetValue(_SubEntity, Convert.ToInt32(newValue.TrimEnd(new char[] { '%' })));
                            break;

                        case FieldDataType.Number:
                        case FieldDataType.Currency:
                            try
                            {
                                // Decimal and double inputs are written directly. Text, with
                                // currency resource texts and trailing '%' removed, goes through
                                // Convert.ToDecimal. Any conversion error in this block stores
                                // zero instead of reaching the outer catch.
                                if (typeof(decimal) == _FieldValue.GetType())
                                    _FieldDescriptor.SetValue(_SubEntity, _FieldValue);
                                if (typeof(double) == _FieldValue.GetType())
                                    _FieldDescriptor.SetValue(_SubEntity, Convert.ToDecimal((double)_FieldValue));
                                if (typeof(double?) == _FieldValue.GetType())
                                    _FieldDescriptor.SetValue(_SubEntity, Convert.ToDecimal((double?)_FieldValue));
                                else
                                    _FieldDescriptor.SetValue(_SubEntity, Convert.ToDecimal(newValue.Replace(global::IxviVex.Resources.Strings.Currency, "").Replace(global::IxviVex.Resources.Strings.CurrencySymbol, "").TrimEnd(new char[] { '%' })));
                            }
                            catch
                            {
                                _FieldDescriptor.SetValue(_SubEntity, decimal.Zero);
                            }
                            break;

                        case FieldDataType.Date:
                        case FieldDataType.SQLDate:
                        case FieldDataType.SmallDateTime:

                            IFormatProvider provider = new System.Globalization.CultureInfo(global::IxviVex.Resources.Strings.SystemLocale, true);
                            try
                            {
                                // Date handling matches setField: a real DateTime is stored, text
                                // is parsed by the host, and an unparseable value clears the
                                // field. Errors here are swallowed.
                                if ((typeof(DateTime) == _FieldValue.GetType()) && (((DateTime)_FieldValue) != DateTime.MinValue))
                                {
                                    _FieldDescriptor.SetValue(_SubEntity, _FieldValue);
                                }
                                else
                                {
                                    DateTime d1 = Context.parseDate(newValue);
                                    if (d1 != DateTime.MinValue)
                                    {
                                        _FieldDescriptor.SetValue(_SubEntity, d1);
                                    }
                                    else
                                    {
                                        _FieldDescriptor.SetValue(_SubEntity, "");
                                    }
                                }
                            }
                            catch
                            {
                                // We don't need to do anything
                            }


                            break;

                        case FieldDataType.Time:
                            IFormatProvider ostr = new System.Globalization.CultureInfo(global::IxviVex.Resources.Strings.Division0, true);
                            try
                            {
                                if ((typeof(DateTime) == _FieldValue.GetType()) && (((DateTime)_FieldValue) != DateTime.MinValue))
                                {
                                    _FieldDescriptor.SetValue(_SubEntity, _FieldValue);
                                }
                                else
                                {
                                    DateTime d1 = Context.parseDate(newValue);
                                    if (d1 != DateTime.MinValue)
                                    {
                                        _FieldDescriptor.SetValue(_SubEntity, d1);
                                    }
                                    else
                                    {
                                        _FieldDescriptor.SetValue(_SubEntity, "");
                                    }
                                }
                            }
                            catch
                            {
                                // We don't need to do anything
                            }



                            break;

                        case FieldDataType.Phone:
                            // Unlike setField, a PhoneNumber object is not stored directly: every
                            // value goes through its text and the host's phone formatting.
                            PhoneNumberFieldDescriptor pd = actfwk.PhoneManager.GetPhoneNumberFieldDescriptor(_FieldDescriptor.TableName + Resources.Strings.Period + _FieldDescriptor.ColumnName);

                            string countryName = actfwk.PhoneManager.CountryNameFromEntity(_SubEntity);
                            pd.SetValue(_SubEntity, Context.formatPhone(newValue, countryName, false));
                            break;

                        default:
                            _FieldDescriptor.SetValue(_SubEntity, newValue);
                            break;
                    }


                }

                // Reports that a write was attempted; swallowed date errors still count as a
                // write.
                return true;
            }
            catch (Exception exMsg)
            {
                // A lot of calls to this code, so we will gracefully catch the exception then
                // throw the error that is more informational
                throw new Exception(String.Format(Resources.Strings.setFieldErrorMsg, _FieldDescriptor.DisplayName, _FieldValue, exMsg.Message));
            }

        }

        // --------------------------------------------------------- UPDATE A RECORD BASED ON THE ENTIRE DIALOG BOX

        public void SaveEntity(Form _EntryForm, CustomSubEntity _CurrentSubEntity)
        {
            // A null record does nothing. Otherwise every tagged control's value is written first,
            // and Update() is called once after all of them.
            if (_CurrentSubEntity != null)
            {
                SaveEntityReccursive(_EntryForm, _CurrentSubEntity);
                _CurrentSubEntity.Update();
            }
        }

        /// <summary>
        /// Depth-first walk of the control tree: a control's own Tag is handled before its
        /// children. A non-empty Tag is taken as a field name. setField by name swallows its
        /// errors, so one bad control does not stop the others.
        /// </summary>
        private void SaveEntityReccursive(Control c, CustomSubEntity e)
        {
            if ((c.Tag != null) && (c.Tag.ToString() != string.Empty))
            {
                object val = string.Empty;
                // first update the actual field
                if (c.GetType() == typeof(DateTimePicker))
                {
                    // A picker always yields a DateTime, which the date case in setField stores
                    // directly unless it equals MinValue.
                    val = ((DateTimePicker)c).Value;
                }
                else
                {
                    if (c.GetType() == typeof(CheckBox))
                    {
                        val = ((CheckBox)c).Checked;
                    }
                    else
                    {
                        if (c.GetType() == typeof(NumericUpDown))
                        {
                            val = ((NumericUpDown)c).Value;
                        }
                        else
                        {
                            val = c.Text;
                        }
                    }
                }

                setField(e, c.Tag.ToString(), val);
            }

            if (c.HasChildren)
            {
                foreach (Control ch in c.Controls)
                {
                    SaveEntityReccursive(ch, e);
                }
            }
        }

        // --------------------------------------------------------- LOAD A RECORD's LISTS INTO THE ENTIRE DIALOG BOX

        public void LoadEntity_Lists(Form _EntryForm)
        {
            LoadEntity_ListsReccursive(_EntryForm);
        }

        /// <summary>
        /// Fills every tagged ComboBox in the tree with its field's pick list items. Items are
        /// appended without clearing, so a second call adds them again. Errors from one control are
        /// swallowed and the walk carries on.
        /// </summary>
        private void LoadEntity_ListsReccursive(Control c)
        {
            if ((c.Tag != null) && (c.Tag.ToString() != string.Empty))
            {
                try
                {
                    // Only need to update if it is a combobox
                    if (c.GetType() == typeof(ComboBox))
                    {
                        Act.Framework.CustomEntities.CustomEntityFieldDescriptor field = getFieldDescriptor(c.Tag.ToString());
                        if (field != null)
                        {
                            // A field without a pick list returns null here and leaves the combo
                            // box untouched.
                            Act.Framework.PickLists.PickList picklist = actfwk.PickLists.GetPickList(field);
                            if (picklist != null)
                            {
                                ComboBox cmb = (ComboBox)c;
                                foreach (PickListItem itm in picklist.Items)
                                {
                                    cmb.Items.Add(itm.Value.ToString());
                                }
                            }
                        }
                    }
                }
                catch
                {
                    // We don't need to do anything on this error
                }
            }

            if (c.HasChildren)
            {
                foreach (Control ch in c.Controls)
                {
                    LoadEntity_ListsReccursive(ch);
                }
            }
        }

        // --------------------------------------------------------- LOAD A RECORD BASED ON THE ENTIRE DIALOG BOX
        public void LoadEntity(Form _EntryForm, CustomSubEntity _LoadEntity)
        {
            LoadEntityReccursive(_EntryForm, _LoadEntity);
        }

        /// <summary>
        /// Loads one record into the tagged controls depth-first. Typed values are written first (a
        /// DateTime to a picker or time text, a bool to a check box, a decimal to a NumericUpDown
        /// or formatted text), then combo boxes, check boxes and plain text are handled. An error
        /// on one control, such as a NumericUpDown value outside its range, is swallowed and the
        /// walk continues.
        /// </summary>
        private void LoadEntityReccursive(Control c, CustomSubEntity e)
        {
            if ((c.Tag != null) && (c.Tag.ToString() != string.Empty))
            {
                try
                {
                    // getField throws for an unknown tag, which skips this control's update and
                    // goes straight on to its children.
                    object val = getField(e, c.Tag.ToString());

                    // A null or empty value sets nothing in this block. The else branch below then
                    // clears the control.
                    if ((val != null) && (val.ToString() != string.Empty))
                    {
                        if (val.GetType() == typeof(DateTime))
                        {
                            if (c.GetType() == typeof(DateTimePicker))
                            {
                                ((DateTimePicker)c).Value = (DateTime)val;
                            }
                            else
                            {
                                // A date shown in a non-picker control is formatted with the HHmm
                                // resource format.
                                c.Text = ((DateTime)val).ToString(Resources.Strings.HHmm);
                            }
                        }
                        else
                        {
                            if ((c.GetType() == typeof(CheckBox)) && (val.GetType() == typeof(bool)))
                            {
                                ((CheckBox)c).Checked = (bool)val;
                            }
                            else
                            {
                                if (val.GetType() == typeof(decimal))
                                {
                                    if (c.GetType() == typeof(NumericUpDown))
                                    {
                                        ((NumericUpDown)c).Value = (decimal)val;
                                    }
                                    else
                                    {
                                        // Decimals in non-spinner controls use the TwoDigitNumeric
                                        // resource format.
                                        c.Text = ((decimal)val).ToString(global::IxviVex.Resources.Strings.TwoDigitNumeric);
                                    }
                                }
                            }
                        }
                    }

                    // This runs whether or not a value was found, so a combo box is always
                    // refilled from its pick list and its selection reset to match the stored
                    // value.
                    if (c.GetType() == typeof(ComboBox))
                    {
                        Act.Framework.CustomEntities.CustomEntityFieldDescriptor field = getFieldDescriptor(c.Tag.ToString());
                        if (field != null)
                        {
                            Act.Framework.PickLists.PickList picklist = actfwk.PickLists.GetPickList(field);
                            if (picklist != null)
                            {
                                ComboBox cmb = (ComboBox)c;
                                foreach (PickListItem itm in picklist.Items)
                                {
                                    cmb.Items.Add(itm.Value.ToString());
                                }


                                if (val != null && !string.IsNullOrEmpty(val.ToString()))
                                {
                                    // FindStringExact matches a whole item without regard to
                                    // case. A stored value not in the pick list is added, so it
                                    // can still be shown as selected.
                                    int index = cmb.FindStringExact(val.ToString());
                                    if (index == -1)
                                    {
                                        index = cmb.Items.Add(val.ToString());
                                    }

                                    // Selecting the found or newly added index shows the stored
                                    // value; FindStringExact returned -1 only when no item
                                    // matched.
                                    cmb.SelectedIndex = index;
                                }
                                else
                                {
                                    // An empty stored value leaves the combo box with no
                                    // selection.
                                    cmb.SelectedIndex = -1;
                                }
                            }
                            else
                            {
                                // A field without a pick list shows its value as plain text in the
                                // combo box.
                                c.Text = val != null ? val.ToString() : string.Empty;
                            }
                        }
                    }
                    else if (c.GetType() == typeof(CheckBox))
                    {
                        // An empty value unchecks the box; a stored bool was already applied
                        // above, and any other type leaves the box as it was.
                        if ((val == null) || (val.ToString() == string.Empty))
                            ((CheckBox)c).Checked = false;
                    }
                    else if (!(val is DateTime) && !(val is decimal))
                    {
                        // DateTime and decimal values were already written in their formats above
                        // and are skipped here. Everything else, including a bool in a control
                        // that is not a check box, is shown through ToString(), and null becomes
                        // "".
                        c.Text = val != null ? val.ToString() : string.Empty;
                    }
                }
                catch
                {
                    // We don't need to do anything
                }
            }

            if (c.HasChildren)
            {
                foreach (Control ch in c.Controls)
                {
                    LoadEntityReccursive(ch, e);
                }
            }
        }


        // --------------------------------------------------------- DELETE A RECORD
        public void DeleteEntity(CustomSubEntity _Entity)
        {
            // Deletes a single record through manager.
            manager.DeleteCustomEntity(_Entity);
        }

        /// <summary>
        /// Deletes the whole sub-entity type through its descriptor; descriptor and manager keep
        /// their values afterwards.
        /// </summary>
        public void DeleteTable()
        {
            if (descriptor != null)
            {
                actfwk.CustomEntities.DeleteCustomEntity(descriptor);
            }
        }

        // --------------------------------------------------------- MISC FUNCTIONS
        public void fillComboBoxWith_CustomTables(ref ComboBox _Cmb, bool _ClearList)
        {
            Act.Framework.CustomEntities.CustomEntityDescriptor[] lst = actfwk.CustomEntities.GetCustomSubEntities();

            // Binding the descriptor array as DataSource replaces the box's items, and each item
            // shows the property named by the DisplayName resource.
            _Cmb.DataSource = lst;
            _Cmb.DisplayMember = global::IxviVex.Resources.Strings.DisplayName;
        }

        public string nextNumber(string _FieldName, string _Prefix, char _PadChar, int _PadLength, int _InitialValue)
        {
            Act.Framework.CustomEntities.CustomEntityFieldDescriptor fld = getFieldDescriptor(_FieldName);

            string s = nextNumber(fld, _Prefix, _PadChar, _PadLength, _InitialValue);
            return s;
        }

        /// <summary>
        /// Works out the next sequence value for a field. Every record is read, the highest number
        /// found after the prefix is taken, one is added, and the result is padded and formatted
        /// with the prefix. When no record qualifies, _InitialValue itself is used, and it also
        /// acts as the floor.
        /// </summary>
        public string nextNumber(CustomEntityFieldDescriptor _Field, string _Prefix, char _PadChar, int _PadLength, int _InitialValue)
        {
            int intNextNumber = _InitialValue;
            // A missing field descriptor stops here with an exception.
            if (_Field == null)
                throw new Exception(descriptor.DisplayName + Resources.Strings.partnerNumberNotFoundMessage_part1 + _Field.DisplayName + Resources.Strings.partnerNumberNotFoundMessage_part2);

            // The records are sorted descending by the field itself. The sort is on the stored
            // text, so "Q-9" comes before "Q-10", and every entry is checked.
            Act.Shared.Collections.SortCriteria[] sortAry = new Act.Shared.Collections.SortCriteria[]
            {
                new Act.Shared.Collections.SortCriteria(_Field, System.ComponentModel.ListSortDirection.Descending)
            };

            // All records of the type are loaded, so the cost grows with the table size.
            CustomEntityList<CustomSubEntity> Lst = manager.GetCustomEntities(sortAry);
            int i;
            // The highest number among entries whose value starts with the prefix and a digit
            // decides the result. Records without the prefix, or whose text after the prefix does
            // not start with a digit, are skipped.
            if (Lst.Count > 0)
            {
                foreach (CustomSubEntity ent in Lst)
                {
                    string s = getField_String(ent, _Field);
                    // With prefix "Q-", the values "Q-9" and "Q-10" qualify, while "X-3" (other
                    // prefix) and "Q-A1" (no digit after the prefix) are skipped. An empty prefix
                    // accepts any value that starts with a digit.
                    if (!string.IsNullOrEmpty(s) && s.StartsWith(_Prefix) && s.Length > _Prefix.Length && char.IsDigit(s[_Prefix.Length]))
                    {
                        s = getField_String(ent, _Field);
                        // An empty prefix leaves the text whole, since there is nothing to cut.
                        if (_Prefix != string.Empty)
                        {
                            s = s.Substring(_Prefix.Length);
                        }

                        string iNum = string.Empty;
                        // Every digit and dot after the prefix is gathered, not just the leading
                        // run, so "Q-12B7" yields "127".
                        foreach (char c in s)
                        {
                            if (Char.IsDigit(c) || c == '.')
                            {
                                iNum += c;
                            }
                        }

                        // Text that int.TryParse rejects is skipped. This covers any gathered dot
                        // ("Q-1.5" gives "1.5") and numbers beyond the int range.
                        if (int.TryParse(iNum, out i))
                        {
                            // Trace with prefix "Q-" and an initial value of 1: "Q-9" raises the
                            // result to 10, then "Q-10" meets 10 and raises it to 11. A value
                            // below the current result changes nothing.
                            if (i >= intNextNumber)
                            {
                                intNextNumber = i + 1;
                            }
                        }
                    }
                }
            }

            // PadLeft only adds characters: 11 with length 5 and pad '0' gives "00011", and a
            // number already longer than the pad length keeps all its digits. The PartnerNumber
            // resource format combines the prefix and the padded number.
            return string.Format(Resources.Strings.PartnerNumber, _Prefix, intNextNumber.ToString().PadLeft(_PadLength, _PadChar));
        }
    }
}
