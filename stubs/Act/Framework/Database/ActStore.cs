// Stand-in for the Act! database: a plain in-memory store of records, field definitions and links,
// loaded from and saved to one XML file (the file that ActFramework.LogOn names).
// Link kinds (from -> to) of activities, histories, notes, teams: ActivityContact, ActivityCompany, ActivityGroup,
// ActivityOpportunity (activity -> record); HistoryContact, HistoryCompany, HistoryGroup, HistoryOpportunity
// (history -> record); NoteContact, NoteCompany, NoteGroup, NoteOpportunity (note -> record); TeamUser (team -> user).
// Link kinds of contacts, companies, groups, opportunities: CompanyContact (company -> contact), GroupContact,
// GroupCompany (group -> member), OpportunityContact, OpportunityCompany (opportunity -> record), Accessor (record ->
// user or team that may reach it), SubEntityContact/-Company/-Group/-Opportunity (custom sub-entity row -> record).
// Entities besides the built-in ones: Process, Stage (PROCESSID), PickList, PickListItem (PICKLISTID),
// CustomEntity (a custom sub-entity table: NAME, DISPLAYNAME), AddressTemplate (NAME, ENTITY), Association
// (ENTITYONEID, ENTITYTWOID, ROLE1, ROLE2, STATUS, MEMO). Fields of an address block name it: address="...".
// A field may have an alias name: alias="..." (looked up by FieldNameType.Alias, else its display name is).
// A date value of kind "date" may be written relative to the day the file is read: "today", "today+1 09:30".
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;

namespace Act.Framework.Database
{
    /// <summary>One field of one kind of record: a column of its table.</summary>
    internal sealed partial class FieldDefinition
    {
        public string Entity;
        public string Table;
        public string Column;
        public string DisplayName;
        public FieldDataType Type;
        public int Length;
        public bool IsCustom;
        public bool IsPrimary;
        public bool IsReadOnly;
        public bool IsTracked;
        public bool Required;
        public string Alias;
        /// <summary>The name of the address block (template) the field belongs to, if any.</summary>
        public string AddressTemplate;
        public string PickList;
        public object DefaultValue;
        public string Name { get { return Table + "." + Column; } }
    }

    /// <summary>One stored record: its id and its values by column.</summary>
    internal sealed partial class Record
    {
        public Guid ID;
        public string Entity;
        public readonly Dictionary<string, object> Values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        /// <summary>Dates the file wrote relative to the day ("today+1 09:30"), kept so that saving writes them so again.</summary>
        public readonly Dictionary<string, KeyValuePair<string, object>> RelativeTexts = new Dictionary<string, KeyValuePair<string, object>>(StringComparer.OrdinalIgnoreCase);
        public bool IsStored;

        public object Get(string column)
        {
            object value;
            return Values.TryGetValue(column, out value) ? value : null;
        }

        public void Set(string column, object value) { Values[column] = value; }

        public string GetString(string column) { return Convert.ToString(Get(column), CultureInfo.InvariantCulture) ?? ""; }

        public Guid GetGuid(string column)
        {
            object v = Get(column);
            if (v is Guid) return (Guid)v;
            Guid g;
            return v != null && Guid.TryParse(v.ToString(), out g) ? g : Guid.Empty;
        }

        public DateTime? GetDate(string column)
        {
            object v = Get(column);
            if (v is DateTime) return (DateTime)v;
            DateTime d;
            return v != null && DateTime.TryParse(v.ToString(), CultureInfo.InvariantCulture, DateTimeStyles.None, out d) ? d : (DateTime?)null;
        }
    }

    /// <summary>A link between two records: a group member, a contact of an activity, a history's contacts...</summary>
    internal sealed partial class Link
    {
        public string Kind;
        public Guid From;
        public Guid To;
    }

    /// <summary>The whole database, as one XML file.</summary>
    internal sealed partial class ActStore
    {
        public string Path;
        public string Name;
        public string Host;
        public string SerialNumbers;
        /// <summary>The user the stand-in host logs on as (the root's "logon" attribute).</summary>
        public string Logon;
        public readonly List<FieldDefinition> Fields = new List<FieldDefinition>();
        public readonly List<Record> Records = new List<Record>();
        public readonly List<Link> Links = new List<Link>();
        /// <summary>The database's settings by name (settings/setting elements), e.g. SchemaVersion, Subscriber.</summary>
        public readonly Dictionary<string, string> Settings = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public IEnumerable<FieldDefinition> FieldsOf(string entity)
        {
            return Fields.Where(f => string.Equals(f.Entity, entity, StringComparison.OrdinalIgnoreCase));
        }

        public IEnumerable<Record> RecordsOf(string entity)
        {
            return Records.Where(r => string.Equals(r.Entity, entity, StringComparison.OrdinalIgnoreCase));
        }

        public Record Find(Guid id)
        {
            return Records.FirstOrDefault(r => r.ID == id);
        }

        public Record Find(string entity, Guid id)
        {
            return Records.FirstOrDefault(r => r.ID == id && string.Equals(r.Entity, entity, StringComparison.OrdinalIgnoreCase));
        }

        public Record NewRecord(string entity)
        {
            Record r = new Record { ID = Guid.NewGuid(), Entity = entity };
            foreach (FieldDefinition f in FieldsOf(entity))
            {
                if (f.DefaultValue != null) r.Set(f.Column, f.DefaultValue);
            }
            return r;
        }

        /// <summary>Adds the record when it is new, then writes the file.</summary>
        public void Store(Record r)
        {
            if (!r.IsStored)
            {
                Records.Add(r);
                r.IsStored = true;
            }
            Save();
        }

        public void Remove(Record r)
        {
            Records.Remove(r);
            Links.RemoveAll(l => l.From == r.ID || l.To == r.ID);
            Save();
        }

        public IEnumerable<Guid> Linked(string kind, Guid from)
        {
            return Links.Where(l => l.Kind == kind && l.From == from).Select(l => l.To).ToList();
        }

        public IEnumerable<Guid> LinkedBack(string kind, Guid to)
        {
            return Links.Where(l => l.Kind == kind && l.To == to).Select(l => l.From).ToList();
        }

        public void AddLink(string kind, Guid from, Guid to)
        {
            if (!Links.Any(l => l.Kind == kind && l.From == from && l.To == to))
            {
                Links.Add(new Link { Kind = kind, From = from, To = to });
            }
        }

        public void RemoveLink(string kind, Guid from, Guid to)
        {
            Links.RemoveAll(l => l.Kind == kind && l.From == from && l.To == to);
        }

        // ---- the file --------------------------------------------------------------------------------

        public static ActStore Load(string path)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(path);
            XmlElement root = doc.DocumentElement;
            ActStore s = new ActStore
            {
                Path = System.IO.Path.GetFullPath(path),
                Name = root.GetAttribute("name"),
                Host = root.GetAttribute("host"),
                SerialNumbers = root.GetAttribute("serials"),
                Logon = root.GetAttribute("logon"),
            };
            if (string.IsNullOrEmpty(s.Name)) s.Name = System.IO.Path.GetFileNameWithoutExtension(path);
            foreach (XmlElement e in root.SelectNodes("settings/setting"))
            {
                s.Settings[e.GetAttribute("name")] = e.InnerText;
            }
            foreach (XmlElement e in root.SelectNodes("fields/field"))
            {
                FieldDefinition f = new FieldDefinition
                {
                    Entity = e.GetAttribute("entity"),
                    Table = e.GetAttribute("table"),
                    Column = e.GetAttribute("column"),
                    DisplayName = e.GetAttribute("display"),
                    Type = ParseType(e.GetAttribute("type")),
                    Length = e.HasAttribute("length") ? int.Parse(e.GetAttribute("length"), CultureInfo.InvariantCulture) : 0,
                    IsCustom = e.GetAttribute("custom") == "true",
                    IsPrimary = e.GetAttribute("primary") == "true",
                    IsReadOnly = e.GetAttribute("readonly") == "true",
                    PickList = e.HasAttribute("picklist") ? e.GetAttribute("picklist") : null,
                    IsTracked = e.GetAttribute("tracked") == "true",
                    AddressTemplate = e.HasAttribute("address") ? e.GetAttribute("address") : null,
                    Alias = e.HasAttribute("alias") ? e.GetAttribute("alias") : null,
                };
                if (string.IsNullOrEmpty(f.Table)) f.Table = f.Entity.ToUpperInvariant();
                if (string.IsNullOrEmpty(f.DisplayName)) f.DisplayName = f.Column;
                s.Fields.Add(f);
            }
            foreach (XmlElement e in root.SelectNodes("records/record"))
            {
                Record r = new Record { ID = Guid.Parse(e.GetAttribute("id")), Entity = e.GetAttribute("entity"), IsStored = true };
                foreach (XmlElement v in e.SelectNodes("value"))
                {
                    string column = v.GetAttribute("column");
                    FieldDefinition f = s.FieldsOf(r.Entity).FirstOrDefault(x => string.Equals(x.Column, column, StringComparison.OrdinalIgnoreCase));
                    r.Set(column, FromText(v.InnerText, f == null ? FieldDataType.Character : f.Type, v.GetAttribute("kind")));
                    if (RelativeDate(v.InnerText) != null) r.RelativeTexts[column] = new KeyValuePair<string, object>(v.InnerText, r.Get(column));
                }
                s.Records.Add(r);
            }
            foreach (XmlElement e in root.SelectNodes("links/link"))
            {
                s.Links.Add(new Link { Kind = e.GetAttribute("kind"), From = Guid.Parse(e.GetAttribute("from")), To = Guid.Parse(e.GetAttribute("to")) });
            }
            return s;
        }

        public void Save()
        {
            if (string.IsNullOrEmpty(Path)) return;
            XmlDocument doc = new XmlDocument();
            XmlElement root = doc.CreateElement("actdatabase");
            doc.AppendChild(root);
            root.SetAttribute("name", Name);
            if (!string.IsNullOrEmpty(Host)) root.SetAttribute("host", Host);
            if (!string.IsNullOrEmpty(Logon)) root.SetAttribute("logon", Logon);
            if (!string.IsNullOrEmpty(SerialNumbers)) root.SetAttribute("serials", SerialNumbers);
            XmlElement settings = Child(root, "settings");
            foreach (KeyValuePair<string, string> kv in Settings)
            {
                XmlElement e = Child(settings, "setting");
                e.SetAttribute("name", kv.Key);
                e.InnerText = kv.Value;
            }
            XmlElement fields = Child(root, "fields");
            foreach (FieldDefinition f in Fields)
            {
                XmlElement e = Child(fields, "field");
                e.SetAttribute("entity", f.Entity);
                e.SetAttribute("table", f.Table);
                e.SetAttribute("column", f.Column);
                e.SetAttribute("display", f.DisplayName);
                e.SetAttribute("type", f.Type.ToString());
                if (f.Length > 0) e.SetAttribute("length", f.Length.ToString(CultureInfo.InvariantCulture));
                if (f.IsCustom) e.SetAttribute("custom", "true");
                if (f.IsPrimary) e.SetAttribute("primary", "true");
                if (f.IsReadOnly) e.SetAttribute("readonly", "true");
                if (f.PickList != null) e.SetAttribute("picklist", f.PickList);
                if (f.IsTracked) e.SetAttribute("tracked", "true");
                if (f.AddressTemplate != null) e.SetAttribute("address", f.AddressTemplate);
                if (f.Alias != null) e.SetAttribute("alias", f.Alias);
            }
            XmlElement records = Child(root, "records");
            foreach (Record r in Records)
            {
                XmlElement e = Child(records, "record");
                e.SetAttribute("entity", r.Entity);
                e.SetAttribute("id", r.ID.ToString());
                foreach (KeyValuePair<string, object> kv in r.Values)
                {
                    if (kv.Value == null) continue;
                    XmlElement v = Child(e, "value");
                    v.SetAttribute("column", kv.Key);
                    string kind;
                    v.InnerText = ToText(kv.Value, out kind);
                    KeyValuePair<string, object> relative;
                    if (r.RelativeTexts.TryGetValue(kv.Key, out relative) && Equals(relative.Value, kv.Value)) v.InnerText = relative.Key;
                    if (kind != null) v.SetAttribute("kind", kind);
                }
            }
            XmlElement links = Child(root, "links");
            foreach (Link l in Links)
            {
                XmlElement e = Child(links, "link");
                e.SetAttribute("kind", l.Kind);
                e.SetAttribute("from", l.From.ToString());
                e.SetAttribute("to", l.To.ToString());
            }
            string tmp = Path + ".tmp";
            doc.Save(tmp);
            if (File.Exists(Path)) File.Delete(Path);
            File.Move(tmp, Path);
        }

        private static XmlElement Child(XmlElement parent, string name)
        {
            XmlElement e = parent.OwnerDocument.CreateElement(name);
            parent.AppendChild(e);
            return e;
        }

        internal static FieldDataType ParseType(string text)
        {
            FieldDataType t;
            return Enum.TryParse(text, true, out t) ? t : FieldDataType.Character;
        }

        /// <summary>Reads a stored value as the type its field holds (or as the kind the file names).</summary>
        internal static object FromText(string text, FieldDataType type, string kind)
        {
            switch (kind)
            {
                case "guid": return Guid.Parse(text);
                case "date": return RelativeDate(text) ?? DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
                case "number": return decimal.Parse(text, CultureInfo.InvariantCulture);
                case "int": return int.Parse(text, CultureInfo.InvariantCulture);
                case "bool": return text == "true";
                case "string": return text;
            }
            return ActStoreValues.Coerce(text, type);
        }

        /// <summary>A date written relative to the day the file is read: "today", "today+1 09:30", "today-2 16:00".</summary>
        internal static DateTime? RelativeDate(string text)
        {
            System.Text.RegularExpressions.Match m = System.Text.RegularExpressions.Regex.Match(text.Trim(), @"^today([+-]\d+)?(?:\s+(\d{1,2}):(\d{2}))?$");
            if (!m.Success) return null;
            DateTime d = DateTime.Today.AddDays(m.Groups[1].Success ? int.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture) : 0);
            return m.Groups[2].Success ? d.AddHours(int.Parse(m.Groups[2].Value, CultureInfo.InvariantCulture)).AddMinutes(int.Parse(m.Groups[3].Value, CultureInfo.InvariantCulture)) : d;
        }

        internal static string ToText(object value, out string kind)
        {
            kind = null;
            if (value is Guid) { kind = "guid"; return value.ToString(); }
            if (value is DateTime) { kind = "date"; return ((DateTime)value).ToString("o", CultureInfo.InvariantCulture); }
            if (value is bool) { kind = "bool"; return (bool)value ? "true" : "false"; }
            if (value is int) { kind = "int"; return ((int)value).ToString(CultureInfo.InvariantCulture); }
            if (value is decimal || value is double || value is float || value is long || value is short)
            {
                kind = "number";
                return Convert.ToDecimal(value, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
            }
            kind = "string";
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }
    }

    /// <summary>How a value is held for each kind of field.</summary>
    internal static partial class ActStoreValues
    {
        public static bool IsDate(FieldDataType t)
        {
            switch (t)
            {
                case FieldDataType.Date:
                case FieldDataType.DateTime:
                case FieldDataType.Time:
                case FieldDataType.FullNumericDate:
                case FieldDataType.ShortDate:
                case FieldDataType.SQLDate:
                case FieldDataType.AnnualEvent:
                case FieldDataType.DateTimeOffset:
                case FieldDataType.DateTimeMtp:
                case FieldDataType.DateTimeInternal:
                    return true;
            }
            return false;
        }

        public static bool IsNumber(FieldDataType t)
        {
            switch (t)
            {
                case FieldDataType.Currency:
                case FieldDataType.Decimal:
                case FieldDataType.Number:
                case FieldDataType.Integer:
                case FieldDataType.Double:
                case FieldDataType.Real:
                case FieldDataType.Percent:
                case FieldDataType.MonetaryWExternal:
                case FieldDataType.MonetaryWEmbedded:
                case FieldDataType.AutoNumType:
                case FieldDataType.SerialNumber:
                    return true;
            }
            return false;
        }

        public static bool IsFlag(FieldDataType t)
        {
            switch (t)
            {
                case FieldDataType.Boolean:
                case FieldDataType.Bool:
                case FieldDataType.Flag:
                case FieldDataType.Logical:
                case FieldDataType.LogicalYesNo:
                case FieldDataType.YesNo:
                    return true;
            }
            return false;
        }

        /// <summary>Turns a value given by a caller into what a field of this type holds.</summary>
        public static object Coerce(object value, FieldDataType type)
        {
            if (value == null || value is DBNull) return null;
            string text = value as string;
            if (IsDate(type))
            {
                if (value is DateTime) return value;
                if (string.IsNullOrWhiteSpace(text)) return null;
                DateTime d;
                if (DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out d)) return d;
                if (DateTime.TryParse(text, CultureInfo.CurrentCulture, DateTimeStyles.None, out d)) return d;
                return null;
            }
            if (IsNumber(type))
            {
                if (text == null)
                {
                    try { return Convert.ToDecimal(value, CultureInfo.InvariantCulture); } catch { return null; }
                }
                if (string.IsNullOrWhiteSpace(text)) return null;
                decimal n;
                string cleaned = new string(text.Where(c => char.IsDigit(c) || c == '.' || c == '-' || c == ',').ToArray()).Replace(",", "");
                return decimal.TryParse(cleaned, NumberStyles.Any, CultureInfo.InvariantCulture, out n) ? n : (object)null;
            }
            if (IsFlag(type))
            {
                if (value is bool) return value;
                if (text == null) { try { return Convert.ToBoolean(value, CultureInfo.InvariantCulture); } catch { return false; } }
                string t = text.Trim().ToLowerInvariant();
                return t == "true" || t == "yes" || t == "1" || t == "y" || t == "on";
            }
            if (value is Guid) return value;
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }
    }
}
