// Stand-in for the Act! SDK: field descriptors, their data types and attributes. Called members only.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Act.Framework.Database
{
    /// <summary>Kinds of field value. The plug-ins name each of these; their values carry no meaning here.</summary>
    public enum FieldDataType
    {
        Character, String, Text, Memo, Note, Uppercase, UpperCase, Lowercase, LowerCase, InitialCaps, Initials,
        CharacterJustified, CharacterLimited, CharacterFormatted, CharacterDelimited, Char, CharString, CharStringMtp,
        TextMtp, TextBox, MemoString, AnsiMemo, AnsiString, Alpha, AlphaNumeric, FixedString, VariableString, VariableChar,
        LongVariableChar, UniqueString, NumericString, URL, Email, Image, File, BlobData,
        Date, DateTime, Time, FullNumericDate, ShortDate, ShortTime, SQLDate, AnnualEvent, AnnualEventValue, DateTimeOffset,
        DateTimeMtp, DateTimeInternal, DateTimeExternal, DateTimeAlternative, DateTimeLegacy, DateTimeOleDB, DateTimeTimeZone,
        DateTimeType, DateTimeValue, DateValue, DateOnly, DateAndTime, SmallDateTime, TimeValue, TimeOnly,
        Currency, CurrencyValue, Decimal, DecimalCurrency, DecimalNonCurrency, Number, Numeric, NumericDiscreet, Integer,
        IntegerValue, Int, Double, Real, Rate, Percent, PercentLink, MonetaryWExternal, MonetaryWEmbedded, AutoNumType, SerialNumber,
        Boolean, Bool, Flag, Logical, LogicalYesNo, YesNo, BitField,
        Phone, PhoneNumber, PhoneValue, LookupPhoneNumber, Text_Transactional, Text_MultiLine, TextBox_Small, TextBox_Large, Int32,
    }

    /// <summary>The attributes a field descriptor carries, by kind.</summary>
    public enum FieldProperty
    {
        DefaultValue, Length, Mask, MaskFormat, PickList, DropdownList, Precision, DecimalPrecision,
    }

    /// <summary>Base of every field attribute.</summary>
    public abstract partial class FieldDescriptorAttribute
    {
        internal abstract FieldProperty Property { get; }
    }

    /// <summary>The value a new record's field starts with.</summary>
    public partial class DefaultFieldValueAttribute : FieldDescriptorAttribute
    {
        public DefaultFieldValueAttribute(object defaultValue) { DefaultValue = defaultValue; }
        public object DefaultValue { get; private set; }
        internal override FieldProperty Property { get { return FieldProperty.DefaultValue; } }
    }

    public partial class DefaultValueAttribute : DefaultFieldValueAttribute
    {
        public DefaultValueAttribute(object defaultValue) : base(defaultValue) { }
    }

    /// <summary>Whether the field may be left empty.</summary>
    public partial class AllowEmptyFieldAttribute : FieldDescriptorAttribute
    {
        public AllowEmptyFieldAttribute(bool allowEmpty) { AllowEmpty = allowEmpty; }
        public bool AllowEmpty { get; private set; }
        internal override FieldProperty Property { get { return (FieldProperty)(-1); } }
    }

    /// <summary>The length of a character field (it is also the field's text size).</summary>
    public partial class LengthAttribute : MutableEntities.StringSizeAttribute
    {
        public LengthAttribute(int length) : base(length) { }
        public int Length { get { return Size; } }
    }

    public partial class MaskAttribute : FieldDescriptorAttribute
    {
        public MaskAttribute(string mask) { Mask = mask; }
        public string Mask { get; private set; }
        internal override FieldProperty Property { get { return FieldProperty.Mask; } }
    }

    public partial class DecimalPrecisionAttribute : FieldDescriptorAttribute
    {
        public DecimalPrecisionAttribute(int leftPrecision, int rightPrecision) { LeftPrecision = leftPrecision; RightPrecision = rightPrecision; }
        public int LeftPrecision { get; private set; }
        public int RightPrecision { get; private set; }
        internal override FieldProperty Property { get { return FieldProperty.DecimalPrecision; } }
    }

    /// <summary>The attributes of one field, reached by property or by attribute type.</summary>
    public partial class FieldDescriptorAttributeCollection : IEnumerable<FieldDescriptorAttribute>
    {
        private readonly List<KeyValuePair<FieldProperty, FieldDescriptorAttribute>> items = new List<KeyValuePair<FieldProperty, FieldDescriptorAttribute>>();

        public FieldDescriptorAttribute this[FieldProperty property]
        {
            get { return items.Where(a => a.Key == property).Select(a => a.Value).FirstOrDefault(); }
            set
            {
                items.RemoveAll(a => a.Key == property);
                if (value != null) items.Add(new KeyValuePair<FieldProperty, FieldDescriptorAttribute>(property, value));
            }
        }

        public object this[Type attributeType]
        {
            get { return items.Select(a => a.Value).FirstOrDefault(a => attributeType.IsInstanceOfType(a)); }
        }

        public int Count { get { return items.Count; } }


        public IEnumerator<FieldDescriptorAttribute> GetEnumerator() { return items.Select(a => a.Value).GetEnumerator(); }
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    /// <summary>
    /// Describes one field (a column of a table) and reads and writes its value on an entity.
    /// It is a <see cref="PropertyDescriptor"/>, as the plug-ins cast it to one.
    /// </summary>
    public partial class FieldDescriptor : FieldDescriptorBase
    {
        internal readonly FieldDefinition Definition;
        private readonly FieldDescriptorAttributeCollection attributes = new FieldDescriptorAttributeCollection();

        internal FieldDescriptor(FieldDefinition definition) : base(definition.Name)
        {
            Definition = definition;
            if (definition.Length > 0) attributes[FieldProperty.Length] = new LengthAttribute(definition.Length);
            if (definition.DefaultValue != null) attributes[FieldProperty.DefaultValue] = new DefaultValueAttribute(definition.DefaultValue);
            if (definition.PickList != null) attributes[FieldProperty.PickList] = new PickListAttribute(definition.PickList);
            attributes[(FieldProperty)(-1)] = new AllowEmptyFieldAttribute(!definition.Required);
        }

        /// <summary>A new field of a kind of record; it is added to the database when <c>Fields.Save</c> stores it.</summary>
        public FieldDescriptor(string name, Act.Framework.RecordType recordType, FieldDataType type) : this(name, null, recordType, type) { }

        public FieldDescriptor(string name, string alias, Act.Framework.RecordType recordType, FieldDataType type)
            : this(FieldManager.NewDefinition(name, alias, recordType, type)) { }

        internal override string CurrentName { get { return Definition.Name; } }

        /// <summary>"TABLE.COLUMN"; a name without a dot renames the field (its display name).</summary>
        public new string Name
        {
            get { return Definition.Name; }
            set
            {
                int dot = value == null ? -1 : value.IndexOf('.');
                if (dot > 0) { Definition.Table = value.Substring(0, dot); Definition.Column = value.Substring(dot + 1); }
                else Definition.DisplayName = value;
            }
        }

        public override string DisplayName { get { return Definition.DisplayName; } }
        public string ColumnName { get { return Definition.Column; } }
        public string TableName { get { return Definition.Table; } }
        public string Table { get { return Definition.Table; } }
        public string Alias { get { return Definition.Alias; } }
        public FieldDataType ACTFieldType { get { return Definition.Type; } }
        public bool IsCustom { get { return Definition.IsCustom; } }
        public bool IsRemovable { get { return Definition.IsCustom; } }
        public bool IsPrimary { get { return Definition.IsPrimary; } set { Definition.IsPrimary = value; } }
        public bool IsTracked { get { return Definition.IsTracked; } set { Definition.IsTracked = value; } }
        public bool AllowEmpty
        {
            get { return !Definition.Required; }
            set { Definition.Required = !value; attributes[(FieldProperty)(-1)] = new AllowEmptyFieldAttribute(value); }
        }
        public new bool IsReadOnly { get { return Definition.IsReadOnly; } set { Definition.IsReadOnly = value; } }
        internal override bool ReadOnly { get { return Definition.IsReadOnly; } }
        public new FieldDescriptorAttributeCollection Attributes { get { return attributes; } }

        /// <summary>The address block (template) the field belongs to; empty when none.</summary>
        public Guid VirtualTypeID { get { return FieldManager.AddressTemplateID(Framework, Definition); } }

        /// <summary>The framework whose database holds the field (set when the framework hands the descriptor out).</summary>
        internal ActFramework Framework;

        public override Type ComponentType { get { return typeof(object); } }

        public override Type PropertyType
        {
            get
            {
                if (ActStoreValues.IsDate(ACTFieldType)) return typeof(DateTime);
                if (ActStoreValues.IsNumber(ACTFieldType)) return typeof(decimal);
                if (ActStoreValues.IsFlag(ACTFieldType)) return typeof(bool);
                return typeof(string);
            }
        }

        public override bool CanResetValue(object component) { return false; }
        public override void ResetValue(object component) { }
        public override bool ShouldSerializeValue(object component) { return false; }

        /// <summary>The value of this field on the entity (null when it holds none).</summary>
        public override object GetValue(object component)
        {
            Record r = RecordOf(component);
            return r == null ? null : r.Get(ColumnName);
        }

        /// <summary>Sets the value on the entity; it is stored when the entity is updated.</summary>
        public override void SetValue(object component, object value)
        {
            Record r = RecordOf(component);
            if (r == null) throw new ArgumentException("The field " + Name + " does not belong to this record.");
            object old = r.Get(ColumnName);
            object coerced = ActStoreValues.Coerce(value, ACTFieldType);
            r.Set(ColumnName, coerced);
            IRecordHolder holder = component as IRecordHolder;
            if (holder != null) holder.OnFieldChanged(this, old, coerced);
        }

        internal Record RecordOf(object component)
        {
            IRecordHolder holder = component as IRecordHolder;
            if (holder == null || holder.Record == null) return null;
            if (!string.Equals(holder.Record.Entity, Definition.Entity, StringComparison.OrdinalIgnoreCase)) return null;
            return holder.Record;
        }

        public override string ToString() { return DisplayName; }
    }

    /// <summary>The property-descriptor side of a field descriptor (name and read-only state as PropertyDescriptor reports them).</summary>
    public abstract partial class FieldDescriptorBase : PropertyDescriptor
    {
        internal FieldDescriptorBase(string name) : base(name, new Attribute[0]) { }
        internal abstract string CurrentName { get; }
        internal abstract bool ReadOnly { get; }
        public override string Name { get { return CurrentName; } }
        public override bool IsReadOnly { get { return ReadOnly; } }
    }

    /// <summary>What every entity of the stand-in database holds: its stored record.</summary>
    internal interface IRecordHolder
    {
        Record Record { get; }
        void OnFieldChanged(FieldDescriptor field, object oldValue, object newValue);
    }
}
