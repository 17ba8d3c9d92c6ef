/*
 * Gives one place to read, convert and write Act! record fields, and to create new fields, for
 * contacts, companies, groups, opportunities and opportunity products. Most reads go from a field
 * name to getFieldDescriptor, which returns a field descriptor. getField then reads the raw value
 * through PropertyDescriptor.GetValue, and a typed wrapper coerces it to bool, date, number, Guid,
 * string or phone. Name-only overloads resolve against the shared recordType property, while
 * overloads that take an entity pick the record type from the entity's runtime class. Writes first
 * compare against the current formatted value, then pass to the descriptor-based setField
 * overload. All calls rely on actfwk, ac and recordType being set before use.
 */
using Act.Framework;
using Act.Framework.ComponentModel;
using Act.Framework.CustomEntities;
using Act.Framework.Database;
using Act.Framework.Lookups;
using Act.Framework.MutableEntities;
using Act.Framework.Opportunities;
using Act.Framework.Phones;
using Act.Framework.PickLists;
using Act.Framework.Users;
using Act.Shared.Collections;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;

namespace IxviVex
{
  public partial class MutableEntities
  {
    /// <summary>
    /// Helper library handle; used here for the phone manager, the field list used by the address
    /// helpers, picklist creation and user lookup by name.
    /// </summary>
    internal ActLibrary ac;
    /// <summary>
    /// Framework handle used for most lookups: the contact, company, group, opportunity and product
    /// managers, plus lookups, picklists, users and field saving.
    /// </summary>
    internal ActFramework actfwk;
    /// <summary>
    /// Extra strings that getField_Bool treats as true when bool.TryParse fails; List.Contains
    /// matches them exactly and with case.
    /// </summary>
    private List<string> TrueValues;
    /// <summary>
    /// Default record type for every overload that takes no entity or explicit type, including
    /// field creation through newFieldDescriptor and the primary-field check.
    /// </summary>
    public Act.Framework.RecordType recordType { get; private set; }

    public CriteriaColumn GetCriteriaColumn(string fieldName)
    {
      // The name is resolved against recordType, so an unknown name throws from getFieldDescriptor
      // before Lookups is asked for anything.
      CriteriaColumn criteriaColumn = this.GetCriteriaColumn(this.getFieldDescriptor(fieldName));
      return criteriaColumn;
    }

    public CriteriaColumn GetCriteriaColumn(
      MutableEntityFieldDescriptor field)
    {
      CriteriaColumn criteriaColumn = this.actfwk.Lookups.GetCriteriaColumn(field);
      return criteriaColumn;
    }

    public List<string> GetFieldNames()
    {
      // Reads every descriptor for recordType. Blank display names are dropped and the rest are
      // sorted with the default string comparer, so the result is alphabetical rather than in
      // database order.
      MutableEntityFieldDescriptor[] fieldDescriptors = this.getFieldDescriptors(this.recordType);
      List<string> stringList = new List<string>();
      foreach (MemberDescriptor memberDescriptor in fieldDescriptors)
      {
        if (!string.IsNullOrWhiteSpace(memberDescriptor.DisplayName))
          stringList.Add(memberDescriptor.DisplayName);
      }
      if (stringList.Count > 0)
        stringList.Sort();
      return stringList;
    }

    public MutableEntityFieldDescriptor getFieldDescriptor(
      MutableEntity ExampleRecord,
      string fieldName)
    {
      // The record type comes from the entity's runtime class, not from recordType, so a Contact
      // instance always resolves contact fields even when recordType is Company.
      if (ExampleRecord is Act.Framework.Companies.Company)
        return this.getFieldDescriptor(RecordType.Company, fieldName);
      if (ExampleRecord is Act.Framework.Contacts.Contact)
        return this.getFieldDescriptor(RecordType.Contact, fieldName);
      if (ExampleRecord is Act.Framework.Groups.Group)
        return this.getFieldDescriptor(RecordType.Group, fieldName);
      if (ExampleRecord is Act.Framework.Opportunities.Opportunity)
        return this.getFieldDescriptor(RecordType.Opportunity, fieldName);
      if (ExampleRecord is OpportunityProduct)
        return this.getFieldDescriptor(RecordType.OpportunityProduct, fieldName);
      // Any other class, and a null entity, ends up here; the message names the runtime type or "
      // (NULL) " and the field that was requested.
      string[] strArray = new string[5]
      {
        "Field Descriptor could not obtained for object type ",
        ExampleRecord == null ? " (NULL) " : ExampleRecord.GetType().ToString(),
        " To obtain a MutableEntityFieldDescriptor, object must either be Company, Contact, Group or Opportunity, are OpportunityProduct (inherits from CustomEntity)",
        " - while attempting to obtain field ",
        fieldName
      };
      throw new Exception(string.Concat(strArray));
    }

    public MutableEntityFieldDescriptor getFieldDescriptor(
      string recordTypeName,
      string fieldName)
    {
      // Because GetRecordType maps only four names, OpportunityProduct can never be reached
      // through this string overload; unknown names resolve to Contact fields.
      RecordType recordType = this.GetRecordType(recordTypeName);
      MutableEntityFieldDescriptor fieldDescriptor = this.getFieldDescriptor(recordType, fieldName);
      return fieldDescriptor;
    }

    public RecordType GetRecordType(string recordTypeName)
    {
      // The name is lower-cased before the comparison; anything unrecognised, or null, resolves
      // to Contact.
      string lower = recordTypeName == null ? null : recordTypeName.ToLower();
      RecordType recordType;
      // Comparisons are exact after lower-casing, e.g. "Opportunity" becomes "opportunity" and
      // matches, while "opportunities" or "product" fall through to Contact.
      if (lower == "company")
        recordType = RecordType.Company;
      else if (lower == "contact")
        recordType = RecordType.Contact;
      else if (lower == "group")
        recordType = RecordType.Group;
      else if (lower == "opportunity")
        recordType = RecordType.Opportunity;
      else
        recordType = RecordType.Contact;
      return recordType;
    }

    public MutableEntityFieldDescriptor getFieldDescriptor(
      RecordType rt,
      string fieldName)
    {
      // Treats the name as a database column name when it contains an underscore and its second
      // character is upper case. For example, "CUST_Region" has '_' and an upper-case 'U', so it
      // is looked up as a real name; "Main_Phone" has a lower-case 'a' and "Region" has no
      // underscore, so both are looked up as aliases.
      bool isDatabaseName = fieldName.IndexOf("_") > -1 && char.IsUpper(fieldName[1]);
      MutableEntityFieldDescriptor entityFieldDescriptor1 = (MutableEntityFieldDescriptor) null;
      // Any exception from the framework lookup is swallowed on purpose, so that a failed
      // real-name or alias lookup falls through to the display-name scan below instead of
      // aborting.
      try
      {
        switch (rt)
        {
          case RecordType.Contact:
            if (isDatabaseName)
            {
              entityFieldDescriptor1 = this.actfwk.Contacts.GetContactFieldDescriptor(fieldName, FieldNameType.DatabaseRealName);
              break;
            }
            // Contact aliases are looked up with "Main_" put in front, so a caller passing "Phone"
            // asks for the alias "Main_Phone"; the other record types use the name exactly as
            // given.
            entityFieldDescriptor1 = this.actfwk.Contacts.GetContactFieldDescriptor("Main_" + fieldName, FieldNameType.Alias);
            break;
          case RecordType.Company:
            if (isDatabaseName)
            {
              entityFieldDescriptor1 = this.actfwk.Companies.GetCompanyFieldDescriptor(fieldName, FieldNameType.DatabaseRealName);
              break;
            }
            entityFieldDescriptor1 = this.actfwk.Companies.GetCompanyFieldDescriptor(fieldName, FieldNameType.Alias);
            break;
          case RecordType.Group:
            if (isDatabaseName)
            {
              entityFieldDescriptor1 = this.actfwk.Groups.GetGroupFieldDescriptor(fieldName, FieldNameType.DatabaseRealName);
              break;
            }
            entityFieldDescriptor1 = this.actfwk.Groups.GetGroupFieldDescriptor(fieldName, FieldNameType.Alias);
            break;
          case RecordType.Opportunity:
            if (isDatabaseName)
            {
              entityFieldDescriptor1 = this.actfwk.Opportunities.GetOpportunityFieldDescriptor(fieldName, FieldNameType.DatabaseRealName);
              break;
            }
            entityFieldDescriptor1 = this.actfwk.Opportunities.GetOpportunityFieldDescriptor(fieldName, FieldNameType.Alias);
            break;
          case RecordType.OpportunityProduct:
            if (isDatabaseName)
            {
              // Opportunity products are custom entities, so their fields come from the product
              // manager's custom-entity API and not from a dedicated manager.
              entityFieldDescriptor1 = this.actfwk.Products.OpportunityProductManager.GetCustomEntityFieldDescriptor(fieldName, FieldNameType.DatabaseRealName);
              break;
            }
            entityFieldDescriptor1 = this.actfwk.Products.OpportunityProductManager.GetCustomEntityFieldDescriptor(fieldName, FieldNameType.Alias);
            break;
        }
      }
      catch (Exception)
      {
      }
      // A descriptor found by real name or alias wins at once; the slower scan below runs only
      // when that lookup produced nothing or threw.
      if (entityFieldDescriptor1 != null)
        return entityFieldDescriptor1;
      // Fallback: walk all descriptors of the type and match on the display name users see in the
      // UI.
      MutableEntityFieldDescriptor[] fdCollection = this.getFieldDescriptors(rt);
      // getFieldDescriptors yields null only for record types outside the five it handles, so this
      // guards against an unsupported RecordType value.
      if (fdCollection == null)
        throw new NullReferenceException("fdCollection\r\nThe field descriptors collection was null, this is not supposed to happen.  To correct this error, check to see if all necessary fields are selected, if all else fails please contact support@vendor.example with more details about your application, so we can further debug the issue!");
      for (int index = 0; index < fdCollection.Length; ++index)
      {
        MutableEntityFieldDescriptor entityFieldDescriptor = fdCollection[index];
        // Null entries are skipped. The comparison ignores case and culture, so "company name"
        // matches a field shown as "Company Name", and the first match in framework order is
        // returned.
        if (entityFieldDescriptor != null && fieldName.Equals(entityFieldDescriptor.DisplayName, StringComparison.InvariantCultureIgnoreCase))
          return entityFieldDescriptor;
      }
      // Reached only when both the direct lookup and the display-name scan fail, so this method
      // never returns null; callers either get a descriptor or an exception.
      throw new Exception(string.Format("While attempting to obtain the field {0} for record type {1}, Act! was unable to obtain a field descriptor!", this.recordType, fieldName));
    }

    public MutableEntityFieldDescriptor getFieldDescriptor(
      string fieldName)
    {
      // Name-only shortcut against recordType; used by most name-based readers and writers that
      // take no entity type hint.
      MutableEntityFieldDescriptor fieldDescriptor = this.getFieldDescriptor(this.recordType, fieldName);
      return fieldDescriptor;
    }

    public Act.Framework.Phones.PhoneNumberFieldDescriptor getPhoneNumberFieldDescriptor(
      MutableEntityFieldDescriptor fd)
    {
      // The phone manager keys phone descriptors by "Table-Column", e.g. table X and column Y give
      // "X-Y". The descriptor must really be a DBFieldDescriptor, otherwise the cast throws
      // InvalidCastException.
      Act.Framework.Phones.PhoneNumberFieldDescriptor numberFieldDescriptor = this.ac.actfwk.PhoneManager.GetPhoneNumberFieldDescriptor(((DBFieldDescriptor) fd).TableName + "-" + ((DBFieldDescriptor) fd).ColumnName);
      return numberFieldDescriptor;
    }

    public FieldDescriptor[] getAddressFields(
      AddressTemplate addressTemplate)
    {
      // Keeps every field of recordType whose VirtualTypeID equals the template ID. A field whose
      // test throws is skipped rather than failing the whole call, and no match yields an empty
      // array, never null.
      List<FieldDescriptor> fieldDescriptorList = new List<FieldDescriptor>();
      FieldDescriptorCollection fields = this.ac.actfwk.Fields.GetFields(this.recordType);
      foreach (FieldDescriptor fieldDescriptor in (ReadOnlyCollectionBase) fields)
      {
        try
        {
          if (fieldDescriptor.VirtualTypeID == addressTemplate.ID)
            fieldDescriptorList.Add(fieldDescriptor);
        }
        catch
        {
        }
      }
      return fieldDescriptorList.ToArray();
    }

    /// <summary>
    /// Returns the fields of the given entity type that belong to the given address template
    /// </summary>
    /// <param name="entityType">RecordType of the entity ie: Company, Contact, Opportunity</param>
    public FieldDescriptor[] getAddressFields(
      RecordType entityType,
      AddressTemplate addressTemplate)
    {
      // Same filtering as the other overload, but it reads the fields of the record type passed in
      // instead of the shared recordType.
      List<FieldDescriptor> fieldDescriptorList = new List<FieldDescriptor>();
      FieldDescriptorCollection fields = this.ac.actfwk.Fields.GetFields(entityType);
      foreach (FieldDescriptor fieldDescriptor in (ReadOnlyCollectionBase) fields)
      {
        try
        {
          if (fieldDescriptor.VirtualTypeID == addressTemplate.ID)
            fieldDescriptorList.Add(fieldDescriptor);
        }
        catch
        {
        }
      }
      return fieldDescriptorList.ToArray();
    }

    private MutableEntityFieldDescriptor[] getFieldDescriptors(RecordType type)
    {
      MutableEntityFieldDescriptor[] fieldDescriptors;
      // Each record type maps to its own manager call; opportunities use
      // GetMutableEntityFieldDescriptors and products use the custom-entity manager. Any other
      // type returns null, which getFieldDescriptor turns into a NullReferenceException.
      switch (type)
      {
        case RecordType.Contact:
          fieldDescriptors = this.actfwk.Contacts.GetContactFieldDescriptors();
          break;
        case RecordType.Company:
          fieldDescriptors = this.actfwk.Companies.GetCompanyFieldDescriptors();
          break;
        case RecordType.Group:
          fieldDescriptors = this.actfwk.Groups.GetGroupFieldDescriptors();
          break;
        case RecordType.Opportunity:
          fieldDescriptors = this.actfwk.Opportunities.GetMutableEntityFieldDescriptors();
          break;
        case RecordType.OpportunityProduct:
          fieldDescriptors = this.actfwk.Products.OpportunityProductManager.GetCustomEntityFieldDescriptors();
          break;
        default:
          fieldDescriptors = (MutableEntityFieldDescriptor[]) null;
          break;
      }
      return fieldDescriptors;
    }

    public MutableEntityFieldDescriptor[] getFieldDescriptors(Act.Framework.Database.FieldDataType[] fieldDataTypes)
    {
      MutableEntityFieldDescriptor[] fieldDescriptors;
      // Same five-way dispatch, but driven by recordType and filtered to the given data types. Any
      // other record type returns null.
      switch (this.recordType)
      {
        case RecordType.Contact:
          fieldDescriptors = this.actfwk.Contacts.GetContactFieldDescriptors(fieldDataTypes);
          break;
        case RecordType.Company:
          fieldDescriptors = this.actfwk.Companies.GetCompanyFieldDescriptors(fieldDataTypes);
          break;
        case RecordType.Group:
          fieldDescriptors = this.actfwk.Groups.GetGroupFieldDescriptors(fieldDataTypes);
          break;
        case RecordType.Opportunity:
          fieldDescriptors = this.actfwk.Opportunities.GetOpportunityFieldDescriptors(fieldDataTypes);
          break;
        case RecordType.OpportunityProduct:
          fieldDescriptors = this.actfwk.Products.OpportunityProductManager.GetCustomEntityFieldDescriptors(fieldDataTypes);
          break;
        default:
          fieldDescriptors = (MutableEntityFieldDescriptor[]) null;
          break;
      }
      return fieldDescriptors;
    }

    public MutableEntityFieldDescriptor[] GetPrimaryFieldDescriptors()
    {
      MutableEntityFieldDescriptor[] mutableEntityFieldDescriptorArray;
      // Used by check_AllPrimaryFieldsHaveValues; follows recordType, not the type of any entity,
      // and returns null for unhandled record types.
      switch (this.recordType)
      {
        case RecordType.Contact:
          mutableEntityFieldDescriptorArray = this.actfwk.Contacts.GetPrimaryFieldDescriptors();
          break;
        case RecordType.Company:
          mutableEntityFieldDescriptorArray = this.actfwk.Companies.GetPrimaryFieldDescriptors();
          break;
        case RecordType.Group:
          mutableEntityFieldDescriptorArray = this.actfwk.Groups.GetPrimaryFieldDescriptors();
          break;
        case RecordType.Opportunity:
          mutableEntityFieldDescriptorArray = this.actfwk.Opportunities.GetPrimaryFieldDescriptors();
          break;
        case RecordType.OpportunityProduct:
          mutableEntityFieldDescriptorArray = this.actfwk.Products.OpportunityProductManager.GetPrimaryFieldDescriptors();
          break;
        default:
          mutableEntityFieldDescriptorArray = (MutableEntityFieldDescriptor[]) null;
          break;
      }
      return mutableEntityFieldDescriptorArray;
    }

    public Act.Framework.Contacts.ContactFieldDescriptor getFieldDescriptor_ColumnName_StartsWith(
      string columnName)
    {
      // Always searches contact fields, whatever recordType holds, and casts each entry to
      // ContactFieldDescriptor. The first column whose name starts with the prefix, ignoring case,
      // is returned; for example "cust" would match a column named "CUST_Region".
      MutableEntityFieldDescriptor[] fieldDescriptors = this.getFieldDescriptors(RecordType.Contact);
      for (int index = 0; index < fieldDescriptors.Length; ++index)
      {
        Act.Framework.Contacts.ContactFieldDescriptor fieldDescriptor = (Act.Framework.Contacts.ContactFieldDescriptor) fieldDescriptors[index];
        if (((DBFieldDescriptor) fieldDescriptor).ColumnName.StartsWith(columnName, StringComparison.InvariantCultureIgnoreCase))
          return fieldDescriptor;
      }
      throw new Exception(string.Format("Could not resolve '{0}' to a valid field descriptor, please double check that the fieldname is correct!", columnName));
    }

    public bool FieldExists(string fieldName)
    {
      // getFieldDescriptor never returns null and throws for unknown names, so the answer in
      // practice comes from whether the lookup threw: any exception means false.
      try
      {
        return this.getFieldDescriptor(fieldName) != null;
      }
      catch
      {
        return false;
      }
    }

    public object getField(
      MutableEntity entity,
      MutableEntityFieldDescriptor fd)
    {
      // Returns the raw stored value, which may be null or DBNull.Value; every typed getter below
      // builds on this, or on the same GetValue call.
      return ((PropertyDescriptor) fd).GetValue(entity);
    }

    public object getField(MutableEntity entity, string fieldName)
    {
      // Resolves the descriptor from the entity's runtime type, so this overload works for any of
      // the five supported entity classes.
      object obj = this.getField(entity, this.getFieldDescriptor(entity, fieldName));
      return obj;
    }

    public bool getField_Bool(MutableEntity entity, string fieldName)
    {
      // Like getField, this resolves the field through the entity's class rather than recordType.
      return this.getField_Bool(entity, this.getFieldDescriptor(entity, fieldName));
    }

    /// <summary>
    /// The coercion works like this. A bool is returned as is. A string goes through bool.TryParse,
    /// which accepts "true" or "false" in any case; failing that, it counts as true only if listed
    /// in TrueValues. An int or decimal is true when above zero, so -1 and 0 give false and 0.5m
    /// gives true. Null, DBNull, other types, or a missing entity or descriptor all give false.
    /// </summary>
    public bool getField_Bool(MutableEntity entity, MutableEntityFieldDescriptor fd)
    {
      bool flag = false;
      if (fd != null && entity != null)
      {
        object valueN = this.getField(entity, fd);
        if (valueN != DBNull.Value && valueN != null)
        {
          if (valueN is bool)
          {
            flag = (bool) valueN;
          }
          else if (valueN is string)
          {
            bool result;
            if (bool.TryParse(valueN.ToString(), out result))
              flag = result;
            else if (this.TrueValues.Contains((string) valueN))
              flag = true;
          }
          else if (valueN is int)
          {
            flag = (int) valueN > 0;
          }
          else if (valueN is Decimal)
          {
            flag = (Decimal) valueN > Decimal.Zero;
          }
        }
      }
      return flag;
    }

    public string getField_Bool(
      MutableEntity entity,
      string fieldName,
      string trueValue,
      string falseValue)
    {
      // Maps the boolean result onto caller text, e.g. "Yes"/"No" or "Y"/"N", for display or
      // export.
      return !this.getField_Bool(entity, fieldName) ? falseValue : trueValue;
    }

    public string getField_Bool(
      MutableEntity entity,
      MutableEntityFieldDescriptor fd,
      string trueValue,
      string falseValue)
    {
      return !this.getField_Bool(entity, fd) ? falseValue : trueValue;
    }

    public DateTime getField_DateTime(MutableEntity entity, string fieldName)
    {
      // Unlike the bool and decimal readers, this one resolves the name against recordType and not
      // against the entity's class.
      return this.getField_DateTime(entity, this.getFieldDescriptor(fieldName));
    }

    public DateTime getField_DateTime(MutableEntity entity, MutableEntityFieldDescriptor fd)
    {
      if (fd != null && entity != null)
      {
        object obj = this.getField(entity, fd);
        if (obj != DBNull.Value && obj != null)
        {
          // A stored DateTime is returned unchanged; a string is parsed with the current culture's
          // rules; anything else, or null or DBNull, falls to DateTime.MinValue as the "no value"
          // sentinel.
          if (obj is DateTime)
            return (DateTime) obj;
          DateTime result;
          if (obj is string && DateTime.TryParse(obj.ToString(), out result))
            return result;
        }
      }
      return DateTime.MinValue;
    }

    public DateTime? getField_DateTimeN(MutableEntity entity, string fieldName)
    {
      DateTime? nullable = this.getField_DateTimeN(entity, this.getFieldDescriptor(fieldName));
      return nullable;
    }

    public DateTime? getField_DateTimeN(MutableEntity entity, MutableEntityFieldDescriptor fd)
    {
      DateTime fieldDateTime = this.getField_DateTime(entity, fd);
      DateTime? nullable;
      // MinValue is read as "empty", so a field that actually stores DateTime.MinValue is also
      // returned as null.
      if (fieldDateTime == DateTime.MinValue)
      {
        nullable = new DateTime?();
      }
      else
      {
        DateTime? nullable1 = new DateTime?(fieldDateTime);
        nullable = nullable1;
      }
      return nullable;
    }

    public Decimal getField_Decimal(MutableEntity entity, string fieldName)
    {
      // Resolves through the entity's class, like getField_DecimalN(entity, fieldName).
      return this.getField_Decimal(entity, this.getFieldDescriptor(entity, fieldName));
    }

    public Decimal getField_Decimal(MutableEntity entity, MutableEntityFieldDescriptor fd)
    {
      Decimal? valueN = this.getField_DecimalN(entity, fd);
      if (valueN.HasValue)
        return valueN.Value;
      // Missing, null or unparseable values become zero; use getField_DecimalN to tell zero apart
      // from no value.
      return Decimal.Zero;
    }

    public Decimal? getField_DecimalN(MutableEntity entity, string fieldName)
    {
      MutableEntityFieldDescriptor fieldDescriptor = this.getFieldDescriptor(entity, fieldName);
      Decimal? nullable1 = this.getField_DecimalN(entity, fieldDescriptor);
      return nullable1;
    }

    public Decimal? getField_DecimalN(MutableEntity entity, MutableEntityFieldDescriptor fd)
    {
      if (fd != null && entity != null)
      {
        // Reads the raw value directly. A decimal is returned, an int is widened and a string is
        // parsed with the current culture, so "12.5" gives 12.5 only where '.' is the decimal
        // separator. DBNull and other types give null.
        object obj = ((PropertyDescriptor) fd).GetValue(entity);
        if (obj != null)
        {
          if (obj is Decimal)
            return new Decimal?((Decimal) obj);
          if (obj is int)
            return new Decimal?((Decimal) (int) obj);
          if (obj is string)
          {
            Decimal result;
            if (Decimal.TryParse((string) obj, out result))
              return new Decimal?(result);
          }
        }
      }
      return new Decimal?();
    }

    public Guid getField_Guid(MutableEntity entity, string fieldName, string stringFormat = null)
    {
      // "ID" in any case skips descriptor lookup and returns the record's own identifier; other
      // names resolve against recordType.
      if (fieldName.Equals("ID", StringComparison.CurrentCultureIgnoreCase))
        return entity.ID;
      return this.getField_Guid(entity, this.getFieldDescriptor(fieldName), stringFormat);
    }

    public Guid getField_Guid(
      MutableEntity entity,
      MutableEntityFieldDescriptor fd,
      string stringFormat = null)
    {
      // The value is first formatted as text and then parsed by the Guid constructor; both a
      // missing value and text that is not a GUID give Guid.Empty instead of an exception.
      string str = this.getField_StringN(entity, fd, stringFormat);
      if (str == null)
        return Guid.Empty;
      try
      {
        return new Guid(str);
      }
      catch
      {
        return Guid.Empty;
      }
    }

    public int getField_Int(MutableEntity entity, string fieldName)
    {
      return this.getField_Int(entity, this.getFieldDescriptor(fieldName));
    }

    public int getField_Int(MutableEntity entity, MutableEntityFieldDescriptor fd)
    {
      // Zero stands in for missing or unconvertible values; use getField_IntN to tell them apart.
      int? nullableInt = this.getField_IntN(entity, fd);
      if (nullableInt.HasValue)
        return nullableInt.Value;
      return 0;
    }

    public int? getField_IntN(MutableEntity entity, string fieldName)
    {
      return this.getField_IntN(entity, this.getFieldDescriptor(fieldName));
    }

    public int? getField_IntN(MutableEntity entity, MutableEntityFieldDescriptor fd)
    {
      if (fd != null && entity != null)
      {
        // An int is returned as is. A decimal goes through Convert.ToInt32, which rounds half to
        // even (2.5 gives 2, 3.5 gives 4) and throws OverflowException beyond the int range. A
        // string must be a plain integer, so "12.0" gives null.
        object obj = ((PropertyDescriptor) fd).GetValue(entity);
        if (obj != null)
        {
          if (obj is int)
            return new int?((int) obj);
          if (obj is Decimal)
            return new int?(Convert.ToInt32((Decimal) obj));
          if (obj is string)
          {
            int result;
            if (int.TryParse((string) obj, out result))
              return new int?(result);
          }
        }
      }
      return new int?();
    }

    public Act.Framework.Phones.PhoneNumber getField_Phone(
      MutableEntity entity,
      string fieldName)
    {
      return this.getField_Phone(entity, this.getFieldDescriptor(fieldName));
    }

    public Act.Framework.Phones.PhoneNumber getField_Phone(
      MutableEntity entity,
      MutableEntityFieldDescriptor fd)
    {
      Act.Framework.Phones.PhoneNumber phoneNumber = (Act.Framework.Phones.PhoneNumber) null;
      if (fd != null && entity != null)
      {
        // The value is read through the matching phone descriptor rather than fd, so the caller
        // gets a PhoneNumber object; if the phone manager has no descriptor for the column, the
        // result is null.
        Act.Framework.Phones.PhoneNumberFieldDescriptor numberFieldDescriptor = this.getPhoneNumberFieldDescriptor(fd);
        if (numberFieldDescriptor != null)
          phoneNumber = (Act.Framework.Phones.PhoneNumber) ((PropertyDescriptor) numberFieldDescriptor).GetValue(entity);
      }
      return phoneNumber;
    }

    public string getField_String(
      MutableEntity entity,
      string fieldName,
      string stringFormat = null,
      string emptyValue = "")
    {
      // "ID" in any case returns the record identifier in braces format, e.g.
      // "{00000000-0000-0000-0000-000000000000}" layout; other names resolve through the entity's
      // class.
      if (fieldName.Equals("ID", StringComparison.CurrentCultureIgnoreCase))
        return entity.ID.ToString("B");
      return this.getField_String(entity, this.getFieldDescriptor(entity, fieldName), stringFormat, emptyValue);
    }

    public string getField_String(
      MutableEntity entity,
      MutableEntityFieldDescriptor fd,
      string stringFormat = null,
      string emptyValue = "")
    {
      string fieldStringN = this.getField_StringN(entity, fd, stringFormat);
      // Null, empty and whitespace-only text all become emptyValue, so callers never see a string
      // made only of spaces.
      if (string.IsNullOrWhiteSpace(fieldStringN))
        return emptyValue;
      return fieldStringN;
    }

    public string getField_StringN(
      MutableEntity entity,
      string fieldName,
      string stringFormat = null)
    {
      return this.getField_StringN(entity, this.getFieldDescriptor(fieldName), stringFormat);
    }

    public string getField_StringN(
      MutableEntity entity,
      MutableEntityFieldDescriptor fd,
      string stringFormat = null)
    {
      string str = (string) null;
      // flag1 is true when the caller passed a non-blank format string; it is only consulted for
      // DateTime and non-currency decimal values.
      bool flag1 = !string.IsNullOrWhiteSpace(stringFormat);
      if (fd != null && entity != null)
      {
        object obj = this.getField(entity, fd);
        if (obj != null)
        {
          // Strings come back untouched. Unhandled types, including DBNull.Value whose ToString is
          // the empty string, go through ToString at the end.
          if (obj is string)
          {
            str = (string) obj;
          }
          else if (obj is DateTime)
          {
            DateTime dateTime = (DateTime) obj;
            // The rules run in order. MinValue gives an empty string. An explicit format wins
            // next. After that the field type decides: DateTime fields use the culture's "d" short
            // date, Time fields use the short time, and everything else uses the short date.
            if (dateTime == DateTime.MinValue)
              str = string.Empty;
            else if (flag1)
              str = dateTime.ToString(stringFormat);
            else if (((DBFieldDescriptor) fd).ACTFieldType == Act.Framework.Database.FieldDataType.DateTime)
              str = dateTime.ToString("d");
            else if (((DBFieldDescriptor) fd).ACTFieldType == Act.Framework.Database.FieldDataType.Time)
              str = dateTime.ToShortTimeString();
            else
              str = dateTime.ToShortDateString();
          }
          else if (obj is decimal)
          {
            Decimal num = (Decimal) obj;
            // Currency is checked before the caller's format, so currency fields always come out
            // with the current culture's "C" pattern, e.g. 5m may read "$5.00"; stringFormat has
            // no effect on them.
            if (((DBFieldDescriptor) fd).ACTFieldType == Act.Framework.Database.FieldDataType.Currency)
              str = num.ToString("C");
            else if (flag1)
              str = num.ToString(stringFormat);
            else
              str = obj.ToString();
          }
          else
          {
            str = obj.ToString();
          }
        }
      }
      return str;
    }

    public string getField_StringHTML(MutableEntity entity, string fieldName, string stringFormat = null)
    {
      return this.getField_StringHTML(entity, this.getFieldDescriptor(fieldName), stringFormat);
    }

    public string getField_StringHTML(MutableEntity entity, MutableEntityFieldDescriptor fd, string stringFormat = null)
    {
      // Line breaks become "<br>". Text containing Environment.NewLine has every such sequence
      // replaced. Otherwise a bare "\n" is replaced only when the text contains "@", so "a\nb"
      // without "@" comes back unchanged.
      string fieldStringN = this.getField_StringN(entity, fd, stringFormat);
      if (!string.IsNullOrEmpty(fieldStringN))
      {
        if (fieldStringN.Contains(Environment.NewLine))
          fieldStringN = fieldStringN.Replace(Environment.NewLine, "<br>");
        else if (fieldStringN.Contains("@"))
          fieldStringN = fieldStringN.Replace("\n", "<br>");
      }
      return fieldStringN;
    }

    public string getField_String(
      MutableEntity entity,
      string fieldName,
      bool returnListDescription)
    {
      return this.getField_String(entity, this.getFieldDescriptor(fieldName), returnListDescription);
    }

    public string getField_String(
      MutableEntity entity,
      MutableEntityFieldDescriptor fd,
      bool returnListDescription)
    {
      // The picklist lookup runs only when the caller asks for it and the formatted value is
      // non-blank. A matching item's non-blank description replaces the stored value; otherwise
      // the stored value is kept.
      string fieldString = this.getField_String(entity, fd, (string) null, "");
      if (!string.IsNullOrWhiteSpace(fieldString) & returnListDescription)
      {
        PickList pickList = this.actfwk.PickLists.GetPickList((DBFieldDescriptor) fd);
        if (pickList != null)
        {
          PickListItem pickListItem = pickList.Items.FindByStringValue(fieldString, true);
          if (pickListItem != null && !string.IsNullOrWhiteSpace(pickListItem.Description))
            fieldString = pickListItem.Description;
        }
      }
      return fieldString;
    }

    public string getField_String_ToUpper(MutableEntity entity, string fieldName)
    {
      return this.getField_String_ToUpper(entity, this.getFieldDescriptor(fieldName));
    }

    public string getField_String_ToUpper(
      MutableEntity entity,
      MutableEntityFieldDescriptor fd)
    {
      // getField_String already maps blank values to the empty string, so only real text is
      // upper-cased, using the current culture.
      string str1 = this.getField_String(entity, fd, (string) null, "");
      string str2;
      if (!string.IsNullOrEmpty(str1))
        str2 = str1.ToUpper();
      else
        str2 = string.Empty;
      return str2;
    }

    public string getField_String_ToLower(MutableEntity entity, string fieldName)
    {
      return this.getField_String_ToLower(entity, this.getFieldDescriptor(fieldName));
    }

    public string getField_String_ToLower(MutableEntity entity, MutableEntityFieldDescriptor fd)
    {
      // Same pattern as the upper-case reader, lower-casing with the current culture.
      string fieldString = this.getField_String(entity, fd, (string) null, "");
      string str;
      if (!string.IsNullOrEmpty(fieldString))
        str = fieldString.ToLower();
      else
        str = string.Empty;
      return str;
    }

    public string getField_String_ToInitialCaps(MutableEntity entity, string fieldName)
    {
      return this.getField_String_ToInitialCaps(entity, this.getFieldDescriptor(fieldName));
    }

    public string getField_String_ToInitialCaps(
      MutableEntity entity,
      MutableEntityFieldDescriptor fd)
    {
      // Delegates casing to ActLibrary.ToInitialCaps and casts its result back to string; blank
      // values stay empty.
      string fieldString = this.getField_String(entity, fd, (string) null, "");
      string str;
      if (!string.IsNullOrEmpty(fieldString))
        str = (string) ActLibrary.ToInitialCaps(fieldString);
      else
        str = string.Empty;
      return str;
    }

    public List<string> getField_MultiSelect(
      MutableEntity entity,
      string fieldName)
    {
      return this.getField_MultiSelect(entity, this.getFieldDescriptor(fieldName));
    }

    public List<string> getField_MultiSelect(
      MutableEntity entity,
      MutableEntityFieldDescriptor fd)
    {
      List<string> stringList;
      // Multi-select values are stored as one ';'-separated string. Empty pieces are dropped and
      // each piece is trimmed, so "Red; Blue;;Green " gives Red, Blue, Green. A piece of only
      // spaces, as in "a; ;b", survives the split and becomes an empty string after trimming.
      string fieldString = this.getField_String(entity, fd, (string) null, "");
      if (string.IsNullOrWhiteSpace(fieldString))
      {
        stringList = new List<string>();
      }
      else
      {
        stringList = new List<string>((IEnumerable<string>) fieldString.Split(new char[1]
        {
          ';'
        }, StringSplitOptions.RemoveEmptyEntries));
        for (int index = 0; index < stringList.Count; ++index)
          stringList[index] = stringList[index].Trim();
      }
      return stringList;
    }

    /// <summary>
    /// Given an address field in the form xxx_address, for example, main_address, construct a single line address and return it
    /// </summary>
    public string GetSingleLineAddress(
      MutableEntity entity,
      string addressFieldPrefix,
      out string countryName,
      bool includeCountry = false,
      char lineSeparator = ',',
      bool includeBlankValues = false)
    {
      // With prefix "main" the parts read are "main_street_1", "main_city" and so on; an empty
      // prefix reads the bare names. Each part has its own try, so a field missing on this record
      // type is skipped instead of aborting the whole address.
      StringBuilder sb = new StringBuilder();
      if (!string.IsNullOrWhiteSpace(addressFieldPrefix))
        addressFieldPrefix = addressFieldPrefix + "_";
      try
      {
        string fieldString1 = this.getField_String(entity, addressFieldPrefix + "street_1", (string) null, "");
        // A blank part is left out along with its separator unless includeBlankValues is set; for
        // example street "1 High St", city "Leeds" and postal code "LS1" with the default ',' give
        // "1 High St,Leeds,LS1".
        if (!string.IsNullOrWhiteSpace(fieldString1) | includeBlankValues)
        {
          sb.Append(fieldString1);
          sb.Append(lineSeparator);
        }
      }
      catch
      {
      }
      try
      {
        string fieldString2 = this.getField_String(entity, addressFieldPrefix + "street_2", (string) null, "");
        if (!string.IsNullOrWhiteSpace(fieldString2) | includeBlankValues)
        {
          sb.Append(fieldString2);
          sb.Append(lineSeparator);
        }
      }
      catch
      {
      }
      try
      {
        string fieldString = this.getField_String(entity, addressFieldPrefix + "street_3", (string) null, "");
        if (!string.IsNullOrWhiteSpace(fieldString) | includeBlankValues)
        {
          sb.Append(fieldString);
          sb.Append(lineSeparator);
        }
      }
      catch
      {
      }
      try
      {
        // City is looked up in steps. "city" comes first; if it is empty, "citynm" is tried. If
        // "city" itself throws, "code_desc" is tried, and a failure there is swallowed by the
        // outer catch.
        string s = (string) null;
        try
        {
          s = this.getField_String(entity, addressFieldPrefix + "city", (string) null, "");
          if (string.IsNullOrEmpty(s))
          {
            try
            {
              s = this.getField_String(entity, addressFieldPrefix + "citynm", (string) null, "");
            }
            catch
            {
            }
          }
        }
        catch
        {
          s = this.getField_String(entity, addressFieldPrefix + "code_desc", (string) null, "");
        }
        if (!string.IsNullOrWhiteSpace(s) | includeBlankValues)
        {
          sb.Append(s);
          sb.Append(lineSeparator);
        }
      }
      catch
      {
      }
      try
      {
        string fieldString = this.getField_String(entity, addressFieldPrefix + "state", (string) null, "");
        if (!string.IsNullOrWhiteSpace(fieldString) | includeBlankValues)
        {
          sb.Append(fieldString);
          sb.Append(lineSeparator);
        }
      }
      catch
      {
      }
      try
      {
        string fieldString = this.getField_String(entity, addressFieldPrefix + "postal_code", (string) null, "");
        if (!string.IsNullOrWhiteSpace(fieldString) | includeBlankValues)
        {
          sb.Append(fieldString);
          sb.Append(lineSeparator);
        }
      }
      catch
      {
      }
      // countryName is always assigned, even when includeCountry is false, so callers can read the
      // country separately; it stays "" if the lookup throws.
      countryName = "";
      try
      {
        countryName = this.getField_String(entity, addressFieldPrefix + "country", (string) null, "");
        if (includeCountry && (!string.IsNullOrWhiteSpace(countryName) | includeBlankValues))
        {
          sb.Append(countryName);
          sb.Append(lineSeparator);
        }
      }
      catch
      {
      }
      // With includeBlankValues the trailing separator is kept, so the number of separators stays
      // fixed. Otherwise TrimEnd removes every trailing separator character.
      if (includeBlankValues)
        return sb.ToString();
      return sb.ToString().TrimEnd(lineSeparator);
    }

    public void setRecordManager(MutableEntity entity, string userLogon)
    {
      // The argument is matched as a logon name; an unknown user leaves the record manager
      // unchanged without any error.
      User user = this.actfwk.Users.GetUser(userLogon);
      if (user != null)
        entity.SetRecordManager(user);
    }

    public void setField(
      MutableEntity entity,
      string fieldName,
      object value,
      string formatString = null)
    {
      // On opportunities, "Stage" and "Status" are set through their typed properties and always
      // return early. A value of the wrong type is silently ignored rather than written as a
      // field.
      if (entity is Act.Framework.Opportunities.Opportunity)
      {
        if (fieldName == "Stage")
        {
          if (value is Act.Framework.Opportunities.Stage)
            ((Act.Framework.Opportunities.Opportunity) entity).Stage = (Act.Framework.Opportunities.Stage) value;
          return;
        }
        if (fieldName == "Status")
        {
          if (value is OpportunityStatus)
            ((Act.Framework.Opportunities.Opportunity) entity).Status = (OpportunityStatus) value;
          return;
        }
      }
      // "ReferenceCode" with a non-empty value is treated as a user logon and sets the record
      // manager instead of a field. An empty or null value falls through to an ordinary field
      // write.
      if (fieldName == "ReferenceCode" && value != null && !string.IsNullOrEmpty(value.ToString()))
      {
        this.setRecordManager(entity, value.ToString());
        return;
      }
      // All other names resolve through the entity's class and go to the descriptor-based setField
      // overload with the optional format string.
      this.setField(entity, this.getFieldDescriptor(entity, fieldName), value, formatString);
    }

    /// <summary>
    /// Sets the specified field to the given value, if the new value is not blank.  If the new value is blank, retains contents of the existing field
    /// </summary>
    public bool setField_IfValueNotBlank(
      MutableEntity entity,
      string fieldName,
      object value,
      string formatString = null)
    {
      // Blank means null or a value whose ToString is empty or whitespace. Non-blank values go
      // through setField_IfDifferent, so the return is true only when the field actually changed;
      // the name resolves against recordType.
      if (value != null && !string.IsNullOrWhiteSpace(value.ToString()))
        return this.setField_IfDifferent(entity, this.getFieldDescriptor(fieldName), value, formatString);
      return false;
    }

    /// <summary>
    /// Sets the specified field to the given value, if the new value is not blank.  If the new value is blank, retains contents of the existing field
    /// </summary>
    public bool setField_IfValueNotBlank(
      MutableEntity entity,
      MutableEntityFieldDescriptor fd,
      object value)
    {
      // Same rule as the name overload, with no format string passed on.
      if (value != null && !string.IsNullOrWhiteSpace(value.ToString()))
        return this.setField_IfDifferent(entity, fd, value, (string) null);
      return false;
    }

    /// <summary>
    /// Sets the specified field - if the existing value is blank - to the given value.  If the existing value is NOT blank, does not set anything at all.
    /// </summary>
    public void setField_IfFieldBlank(
      MutableEntity entity,
      string fieldName,
      object value,
      string formatString = null)
    {
      // The bool result of the descriptor overload is dropped here; the name resolves through the
      // entity's class.
      this.setField_IfFieldBlank(entity, this.getFieldDescriptor(entity, fieldName), value, formatString);
    }

    /// <summary>
    /// Sets the specified field to the given value if the existing value is blank.  If the existing value is NOT blank, nothing happens!  
    /// </summary>
    public bool setField_IfFieldBlank(
      MutableEntity entity,
      MutableEntityFieldDescriptor fd,
      object value,
      string formatString = null)
    {
      // The field counts as blank when its formatted value is null, empty or whitespace. In that
      // case the new value is written unconditionally, even if it is itself blank, and true is
      // returned.
      string s = this.getField_String(entity, fd, (string) null, "");
      if (!string.IsNullOrEmpty(s))
        return false;
      this.setField(entity, fd, value, formatString);
      return true;
    }

    /// <summary>
    /// Sets the specified field to the given value, unless the existing value of the field matches the new value exactly.
    /// </summary>
    public bool setField_IfDifferent(
      MutableEntity entity,
      string fieldname,
      object value,
      bool notBlank = true,
      string formatString = null)
    {
      // With notBlank left at true, a null or whitespace value returns false without touching the
      // field. With notBlank false, a null value goes on and is compared as "".
      bool flag = notBlank && (value == null || string.IsNullOrWhiteSpace(value.ToString()));
      if (flag)
        return false;
      // The name resolves against recordType; an unknown name makes getFieldDescriptor throw and
      // the exception reaches the caller.
      MutableEntityFieldDescriptor fd = this.getFieldDescriptor(fieldname);
      if (fd != null)
        return this.setField_IfDifferent(entity, fd, value, formatString);
      return false;
    }

    /// <summary>
    /// Sets the specified field to the given value, unless the existing value of the field matches the new value (ignoring case)
    /// </summary>
    public bool setField_IfDifferent(
      MutableEntity entity,
      MutableEntityFieldDescriptor fd,
      object value,
      string formatString = null)
    {
      // The check compares the field's formatted text with value.ToString() while ignoring case. A
      // currency field holding 5 reads as "$5.00" in some cultures, so passing 5 counts as
      // different and is written again. Each real change is logged with its old and new text
      // before setField runs.
      string str = this.getField_String(entity, fd, (string) null, "");
      string s = value != null ? value.ToString() : "";
      if (s.Equals(str, StringComparison.InvariantCultureIgnoreCase))
        return false;
      Logging.WriteLine(fd.DisplayName + ": Old Value: " + str + ", New Value: " + s + ".", null, true, false);
      this.setField(entity, fd, value, formatString);
      return true;
    }

    public bool isLimitList(MutableEntityFieldDescriptor FD)
    {
      // Asks the picklist binding of the field whether entries are limited to the list; the
      // descriptor must be a DBFieldDescriptor for the cast to succeed.
      PickListFieldBindingInfo bindingInfo = ((IPickListControlSupport) this.actfwk.PickLists).GetPickListBindingInfo((DBFieldDescriptor) FD);
      return bindingInfo.IsLimitToList;
    }

    private FieldDescriptor newFieldDescriptor(
      string fieldName,
      string fieldAlias,
      Act.Framework.Database.FieldDataType fieldType,
      bool allowBlank,
      bool isPrimaryField,
      bool generateHistory)
    {
      // The new descriptor belongs to recordType and uses the given alias; nothing is saved here,
      // so callers must add attributes and then call Fields.Save.
      FieldDescriptor fieldDescriptor2 = new FieldDescriptor(fieldName, fieldAlias, this.recordType, fieldType);
      fieldDescriptor2.AllowEmpty = allowBlank;
      fieldDescriptor2.IsPrimary = isPrimaryField;
      fieldDescriptor2.IsTracked = generateHistory;
      return fieldDescriptor2;
    }

    private void addField(
      string fieldName,
      string fieldAlias,
      Act.Framework.Database.FieldDataType fieldType,
      bool allowBlank,
      bool isPrimaryField,
      bool generateHistory)
    {
      // Creates a field with no type-specific attributes and saves it straight away through the
      // framework.
      FieldDescriptor descriptor = this.newFieldDescriptor(fieldName, fieldAlias, fieldType, allowBlank, isPrimaryField, generateHistory);
      this.actfwk.Fields.Save(descriptor);
    }

    public Act.Framework.Database.PickListAttribute newPickListAttribute(
      string pickListName,
      string pickListDescription,
      List<PickListItem> pickListItems)
    {
      // A null or empty name gives null. Otherwise the named picklist is requested from the helper
      // library with its description, items and Data type, and wrapped in an attribute only if a
      // picklist comes back.
      Act.Framework.Database.PickListAttribute pickListAttribute = (Act.Framework.Database.PickListAttribute) null;
      if (pickListName != null && pickListName != string.Empty)
      {
        PickList pickList = this.ac.PickLists.getPickList(pickListName, true, pickListDescription, pickListItems, PickListType.Data);
        if (pickList != null)
          pickListAttribute = new Act.Framework.Database.PickListAttribute(pickList, false, false, true, false);
      }
      return pickListAttribute;
    }

    public void addField_Character(
      string fieldName,
      int fieldLength,
      Act.Framework.Database.FieldDataType fieldType = Act.Framework.Database.FieldDataType.Text,
      bool allowBlank = true,
      bool isPrimaryField = false,
      bool generateHistory = false,
      string defaultValue = null,
      string fieldMask = null,
      Act.Framework.Database.PickListAttribute dropdownList = null)
    {
      // The alias equals the field name; length, default value, mask and optional picklist are
      // attached only for the Text, File, Image and Note types. Other types are saved with just
      // the basic settings.
      string fieldAlias = fieldName;
      FieldDescriptor descriptor = this.newFieldDescriptor(fieldName, fieldAlias, fieldType, allowBlank, isPrimaryField, generateHistory);
      switch (fieldType)
      {
        case Act.Framework.Database.FieldDataType.Text:
        case Act.Framework.Database.FieldDataType.File:
        case Act.Framework.Database.FieldDataType.Image:
        case Act.Framework.Database.FieldDataType.Note:
          descriptor.Attributes[Act.Framework.Database.FieldProperty.Length] = new Act.Framework.Database.LengthAttribute(fieldLength);
          descriptor.Attributes[Act.Framework.Database.FieldProperty.DefaultValue] = new Act.Framework.Database.DefaultValueAttribute(defaultValue);
          descriptor.Attributes[Act.Framework.Database.FieldProperty.Mask] = new Act.Framework.Database.MaskAttribute(fieldMask);
          if (dropdownList != null)
            descriptor.Attributes[Act.Framework.Database.FieldProperty.PickList] = (Act.Framework.Database.FieldDescriptorAttribute) dropdownList;
          break;
      }
      this.actfwk.Fields.Save(descriptor);
    }

    public void addField_Currency(
      string fieldName,
      bool allowBlank = true,
      bool isPrimaryField = false,
      bool generateHistory = false,
      Decimal defaultValue = 0.0M)
    {
      // The field is created with 16 digits before and 2 after the point.
      this.addField_Decimal(fieldName, fieldName, Act.Framework.Database.FieldDataType.Currency, allowBlank, isPrimaryField, generateHistory, defaultValue, 16, 2, (Act.Framework.Database.PickListAttribute) null);
    }

    /// <summary>
    /// Date fields need no extra attributes, so the generic addField is enough; the alias equals
    /// the name.
    /// </summary>
    public void addField_Date(
      string fieldname,
      bool allowBlank = true,
      bool isPrimaryField = false,
      bool generateHistory = false)
    {
      this.addField(fieldname, fieldname, Act.Framework.Database.FieldDataType.Date, allowBlank, isPrimaryField, generateHistory);
    }

    public void addField_DateTime(
      string fieldName,
      bool allowBlank = true,
      bool isPrimaryField = false,
      bool generateHistory = false)
    {
      this.addField(fieldName, fieldName, Act.Framework.Database.FieldDataType.DateTime, allowBlank, isPrimaryField, generateHistory);
    }

    public void addField_Time(
      string fieldName,
      bool allowBlank = true,
      bool isPrimaryField = false,
      bool generateHistory = false)
    {
      this.addField(fieldName, fieldName, Act.Framework.Database.FieldDataType.Time, allowBlank, isPrimaryField, generateHistory);
    }

    /// <summary>
    /// Creates a nullable, non-primary, untracked decimal field with a zero default; precision
    /// defaults to 16 digits before and 9 after the point.
    /// </summary>
    public void addField_Decimal(string fieldName, int leftPrecision = 16, int rightPrecision = 9)
    {
      this.addField_Decimal(fieldName, fieldName, Act.Framework.Database.FieldDataType.Decimal, true, false, false, Decimal.Zero, leftPrecision, rightPrecision, (Act.Framework.Database.PickListAttribute) null);
    }

    private void addField_Decimal(
      string fieldName,
      string fieldAlias,
      Act.Framework.Database.FieldDataType fieldType,
      bool allowBlank,
      bool isPrimaryField,
      bool generateHistory,
      Decimal defaultValue,
      int leftPrecision,
      int rightPrecision,
      Act.Framework.Database.PickListAttribute dropdownList)
    {
      FieldDescriptor descriptor = this.newFieldDescriptor(fieldName, fieldAlias, fieldType, allowBlank, isPrimaryField, generateHistory);
      // Precision, default and picklist are only set for the Decimal and Currency types.
      if (fieldType == Act.Framework.Database.FieldDataType.Decimal || fieldType == Act.Framework.Database.FieldDataType.Currency)
      {
        descriptor.Attributes[Act.Framework.Database.FieldProperty.Precision] = new Act.Framework.Database.DecimalPrecisionAttribute(leftPrecision, rightPrecision);
        descriptor.Attributes[Act.Framework.Database.FieldProperty.DefaultValue] = new Act.Framework.Database.DefaultValueAttribute((object) defaultValue);
        if (dropdownList != null)
          descriptor.Attributes[Act.Framework.Database.FieldProperty.PickList] = (Act.Framework.Database.FieldDescriptorAttribute) dropdownList;
      }
      // Saved even when the type is neither Decimal nor Currency, in which case no precision,
      // default or picklist is attached.
      this.actfwk.Fields.Save(descriptor);
    }

    public void addField_YesNo(
      string fieldName,
      bool allowBlank = true,
      bool isPrimaryField = false,
      bool generateHistory = false,
      bool defaultValue = false)
    {
      this.addField_YesNo(fieldName, fieldName, allowBlank, isPrimaryField, generateHistory, defaultValue);
    }

    private void addField_YesNo(
      string fieldName,
      string fieldAlias,
      bool allowBlank = true,
      bool isPrimaryField = false,
      bool generateHistory = false,
      bool defaultValue = false)
    {
      // Yes/No fields use the Boolean type with the given default value stored as an attribute.
      FieldDescriptor descriptor = this.newFieldDescriptor(fieldName, fieldAlias, Act.Framework.Database.FieldDataType.Boolean, allowBlank, isPrimaryField, generateHistory);
      descriptor.Attributes[Act.Framework.Database.FieldProperty.DefaultValue] = new Act.Framework.Database.DefaultValueAttribute((object) defaultValue);
      this.actfwk.Fields.Save(descriptor);
    }

    public Accessor getAccessor_ForTeam(Act.Framework.Teams.Team t)
    {
      // Matches on the team's name, so it behaves like the string overload.
      return this.getAccessor_ForTeam(t.Name);
    }

    public Accessor getAccessor_ForTeam(string teamName)
    {
      // A null or empty name returns Accessor.Empty at once. The list comes from the contact
      // manager, and the comparison is case-sensitive.
      if (!string.IsNullOrEmpty(teamName))
      {
        // Accessors are matched on the text "Type:Name", e.g. "Team:Sales", against "Team:" plus
        // the name.
        Accessor[] accessors = this.actfwk.Contacts.GetAccessors();
        string str1 = "Team:" + teamName;
        for (int index = 0; index < accessors.Length; ++index)
        {
          AccessorType accessorType = accessors[index].AccessorType;
          string str2 = accessorType.ToString() + ":" + accessors[index].Name;
          if (str2 == str1)
            return accessors[index];
        }
      }
      return Accessor.Empty;
    }

    /// <summary>
    /// Returns an Accessor object for the given user, matched by its display name
    /// </summary>
    /// <param name="u"></param>
    public Accessor getAccessor_ForUser(Act.Framework.Users.User u)
    {
      // Matches on the user's display name, not the logon name.
      return this.getAccessor_ForUser(u.DisplayName);
    }

    public Accessor getAccessor_ForUser(string userName)
    {
      Accessor[] accessors = this.actfwk.Contacts.GetAccessors();
      // Same case-sensitive "Type:Name" matching as the team lookup, using the "User:" prefix; no
      // match gives Accessor.Empty.
      string str1 = "User:" + userName;
      for (int index = 0; index < accessors.Length; ++index)
      {
        AccessorType accessorType = accessors[index].AccessorType;
        string str2 = accessorType.ToString() + ":" + accessors[index].Name;
        if (str2 == str1)
          return accessors[index];
      }
      return Accessor.Empty;
    }

    /// <summary>
    /// Loads the specified user field, looks up the user it names, and then returns the appropriate accessor.  If the user cannot be found, returns an empty accessor
    /// </summary>
    public Accessor getAccessor_ForUser_FromField(MutableEntity entity, string fieldName)
    {
      // The name resolves against recordType before the field value is read.
      return this.getAccessorForUser_FromField(entity, this.getFieldDescriptor(fieldName));
    }

    /// <summary>
    /// Loads the specified user field, looks up the user it names, and then returns the appropriate accessor.  If the user cannot be found, returns an empty accessor
    /// </summary>
    public Accessor getAccessorForUser_FromField(MutableEntity entity, MutableEntityFieldDescriptor fd)
    {
      if (fd != null)
      {
        // The field's text is treated as a user name for ac.Users.getUser. An empty value, a
        // missing descriptor, a lookup that throws, or an unknown user all give Accessor.Empty.
        string lower = this.getField_String(entity, fd, (string) null, "");
        if (lower != string.Empty)
        {
          try
          {
            Act.Framework.Users.User user = this.ac.Users.getUser(lower, (string) null, true);
            if (user != null)
              return this.getAccessor_ForUser(user);
          }
          catch
          {
          }
        }
      }
      return Accessor.Empty;
    }

    /// <summary>
    /// Checks to ensure that all PRIMARY fields have a value assigned in the object provided (company, contact, product)
    /// </summary>
    public bool check_AllPrimaryFieldsHaveValues(
      MutableEntity entity,
      out List<string> emptyFields)
    {
      // Only a null raw value counts as missing; an empty string or DBNull.Value is treated as
      // filled. The primary fields come from recordType whatever the entity's class, and the
      // method returns true when none are missing.
      emptyFields = new List<string>();
      MutableEntityFieldDescriptor[] primaryFieldDescriptors = this.GetPrimaryFieldDescriptors();
      foreach (MutableEntityFieldDescriptor entityFieldDescriptor in primaryFieldDescriptors)
      {
        object obj = ((PropertyDescriptor) entityFieldDescriptor).GetValue(entity);
        if (obj == null)
          emptyFields.Add(((MemberDescriptor) entityFieldDescriptor).DisplayName);
      }
      return emptyFields.Count == 0;
    }

    public Act.Framework.Contacts.ContactList ConvertToContactList(MutableEntityList meList)
    {
      // Collects the IDs in list order and reloads them as contacts with no sort criteria; IDs
      // that are not contacts are handed to the framework as they are.
      List<Guid> guidList = new List<Guid>();
      foreach (MutableEntity entity in (DataList) meList)
        guidList.Add(entity.ID);
      return this.actfwk.Contacts.GetContactsByID((SortCriteria[]) null, guidList.ToArray());
    }

    public Act.Framework.Companies.CompanyList ConvertToCompanyList(MutableEntityList meList)
    {
      // Same ID-collection approach, reloading the records as companies.
      List<Guid> guidList = new List<Guid>();
      foreach (MutableEntity entity in (DataList) meList)
        guidList.Add(entity.ID);
      return this.actfwk.Companies.GetCompaniesByID((SortCriteria[]) null, guidList.ToArray());
    }

    public Act.Framework.Groups.GroupList ConvertToGroupList(MutableEntityList meList)
    {
      // Same ID-collection approach, reloading the records as groups.
      List<Guid> guidList = new List<Guid>();
      foreach (MutableEntity entity in (DataList) meList)
        guidList.Add(entity.ID);
      return this.actfwk.Groups.GetGroupsByID((SortCriteria[]) null, guidList.ToArray());
    }

    public Act.Framework.Opportunities.OpportunityList ConvertToOpportunityList(
      MutableEntityList meList)
    {
      // Same ID-collection approach, reloading the records as opportunities.
      List<Guid> guidList = new List<Guid>();
      foreach (MutableEntity entity in (DataList) meList)
        guidList.Add(entity.ID);
      return this.actfwk.Opportunities.GetOpportunitiesByID((SortCriteria[]) null, guidList.ToArray());
    }
  }
}
