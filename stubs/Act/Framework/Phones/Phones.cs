// Stand-in for the Act! SDK: phone numbers, phone fields and the country dialling data they are formatted by.
// A phone field holds its number as text; its phone descriptor hands it out as a PhoneNumber. Called members only.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Act.Framework.Database;
using Act.Framework.MutableEntities;

namespace Act.Framework.Phones
{
    /// <summary>How numbers of a country are written: the country and its dialling code.</summary>
    public partial class Mask
    {
        public Mask() { Country = ""; }
        internal Mask(string country, int countryCode) { Country = country; CountryCode = countryCode; }

        public string Country { get; private set; }
        public int CountryCode { get; private set; }
    }

    /// <summary>A phone number: its national digits, the text it was given as, its mask and country code.</summary>
    public partial class PhoneNumber
    {
        public PhoneNumber(string number, string rawNumber, Mask mask, int countryCode)
        {
            Number = number ?? "";
            RawNumber = rawNumber ?? Number;
            Mask = mask ?? new Mask();
            CountryCode = countryCode;
        }

        /// <summary>A stored number: "+CC rest" gives its country code; otherwise the text is the number.</summary>
        internal static PhoneNumber Parse(string text)
        {
            string t = (text ?? "").Trim();
            int code = 0;
            string number = t;
            if (t.StartsWith("+"))
            {
                int space = t.IndexOf(' ');
                int c;
                if (space > 1 && int.TryParse(t.Substring(1, space - 1), NumberStyles.None, CultureInfo.InvariantCulture, out c))
                {
                    code = c;
                    number = t.Substring(space + 1).Trim();
                }
            }
            return new PhoneNumber(number, t, new Mask(PhoneManager.CountryOfCode(code), code), code);
        }

        public string Number { get; private set; }
        public string RawNumber { get; private set; }
        public Mask Mask { get; private set; }
        public int CountryCode { get; private set; }

        /// <summary>The number as stored: "+CC number" when it has a country code.</summary>
        public string FormattedNumber
        {
            get { return CountryCode > 0 && !RawNumber.StartsWith("+") ? "+" + CountryCode.ToString(CultureInfo.InvariantCulture) + " " + Number : RawNumber; }
        }

        public override string ToString() { return FormattedNumber; }
    }

    /// <summary>A phone field of any kind of record; its value is a <see cref="PhoneNumber"/>.</summary>
    public partial class PhoneNumberFieldDescriptor : FieldDescriptor
    {
        internal PhoneNumberFieldDescriptor(FieldDefinition definition, ActFramework framework) : base(definition) { Framework = framework; }

        public override Type PropertyType { get { return typeof(PhoneNumber); } }

        /// <summary>The number of the field on the entity (null when it holds none).</summary>
        public override object GetValue(object component)
        {
            Record r = RecordOf(component);
            string text = r == null ? null : r.GetString(ColumnName);
            return string.IsNullOrEmpty(text) ? null : PhoneNumber.Parse(text);
        }

        /// <summary>Sets a number given as a PhoneNumber or as text.</summary>
        public override void SetValue(object component, object value)
        {
            PhoneNumber p = value as PhoneNumber;
            base.SetValue(component, p != null ? p.FormattedNumber : value);
        }
    }

    /// <summary>Phone fields and the country data numbers are formatted by.</summary>
    public partial class PhoneManager
    {
        private readonly ActFramework framework;
        internal PhoneManager(ActFramework framework) { this.framework = framework; }

        /// <summary>Country, ISO code and dialling code of the countries the stand-in knows.</summary>
        private static readonly string[][] Countries =
        {
            new[] { "Australia", "AU", "61" }, new[] { "United Kingdom", "GB", "44" }, new[] { "United States", "US", "1" },
            new[] { "Canada", "CA", "1" }, new[] { "New Zealand", "NZ", "64" }, new[] { "Ireland", "IE", "353" },
            new[] { "South Africa", "ZA", "27" }, new[] { "Germany", "DE", "49" }, new[] { "France", "FR", "33" },
            new[] { "Netherlands", "NL", "31" }, new[] { "Singapore", "SG", "65" }, new[] { "India", "IN", "91" },
        };

        private static string[] Country(string nameOrIso)
        {
            string n = (nameOrIso ?? "").Trim();
            return Countries.FirstOrDefault(c => string.Equals(c[0], n, StringComparison.OrdinalIgnoreCase) || string.Equals(c[1], n, StringComparison.OrdinalIgnoreCase));
        }

        internal static string CountryOfCode(int code)
        {
            string[] c = Countries.FirstOrDefault(x => x[2] == code.ToString(CultureInfo.InvariantCulture));
            return c == null ? "" : c[0];
        }

        /// <summary>The phone field named "TABLE.COLUMN" (or by its display name) of any kind of record; null when there is none.</summary>
        public PhoneNumberFieldDescriptor GetPhoneNumberFieldDescriptor(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            FieldDefinition d = framework.Store.Fields.Where(f => ActStoreValues.IsPhone(f.Type)).FirstOrDefault(f =>
                string.Equals(f.Name, name, StringComparison.OrdinalIgnoreCase) || string.Equals(f.DisplayName, name, StringComparison.OrdinalIgnoreCase));
            return d == null ? null : new PhoneNumberFieldDescriptor(d, framework);
        }

        /// <summary>The dialling code of a country (by name or ISO code); 0 when it is unknown.</summary>
        public int GetCountryCodeFromCountry(string country)
        {
            string[] c = Country(country);
            return c == null ? 0 : int.Parse(c[2], CultureInfo.InvariantCulture);
        }

        /// <summary>The country of a dialling code; empty when it is unknown.</summary>
        public string GetCountryFromCountryCode(int countryCode) { return CountryOfCode(countryCode); }

        public int SMTPCountryCodeFromName(string country) { return GetCountryCodeFromCountry(country); }

        public Mask GetDefaultMask(string country, bool useDefault)
        {
            string[] c = Country(country);
            return c == null ? new Mask() : new Mask(c[0], int.Parse(c[2], CultureInfo.InvariantCulture));
        }

        /// <summary>The country of a record's address (its COUNTRY field); empty when it has none.</summary>
        public string CountryNameFromEntity(object entity)
        {
            IRecordHolder holder = entity as IRecordHolder;
            return holder == null || holder.Record == null ? "" : holder.Record.GetString("COUNTRY");
        }

        /// <summary>The country of the logged-on user's own contact record.</summary>
        public string CountryNameFromMyRecord(bool useCache)
        {
            Record user = framework.Store.Find("User", framework.currentUserId);
            Record contact = user == null ? null : framework.Store.Find(Contacts.ContactManager.EntityName, user.GetGuid("CONTACTID"));
            return contact == null ? "" : contact.GetString("COUNTRY");
        }

        /// <summary>The country a record's numbers are formatted for: its own, else the user's.</summary>
        public string GetPhoneNumberFormat(object entity)
        {
            string country = CountryNameFromEntity(entity);
            return string.IsNullOrEmpty(country) ? CountryNameFromMyRecord(true) : country;
        }

        /// <summary>The first phone number a record holds (empty when it holds none).</summary>
        public string GetPhoneNumber(object entity)
        {
            IRecordHolder holder = entity as IRecordHolder;
            if (holder == null || holder.Record == null) return "";
            foreach (FieldDefinition f in framework.Store.FieldsOf(holder.Record.Entity).Where(x => ActStoreValues.IsPhone(x.Type)))
            {
                string v = holder.Record.GetString(f.Column);
                if (v.Length > 0) return v;
            }
            return "";
        }
    }
}

namespace Act.Framework.Database
{
    internal static partial class ActStoreValues
    {
        public static bool IsPhone(FieldDataType t)
        {
            return t == FieldDataType.Phone || t == FieldDataType.PhoneNumber || t == FieldDataType.PhoneValue || t == FieldDataType.LookupPhoneNumber;
        }
    }
}

namespace Act.Framework
{
    public partial class ActFramework
    {
        private Phones.PhoneManager phoneManager;
        public Phones.PhoneManager PhoneManager { get { return phoneManager ?? (phoneManager = new Phones.PhoneManager(this)); } }
    }
}
