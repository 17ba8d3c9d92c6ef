/*
 * Keeps address-geocoding settings, saved as JSON and built by scanning the address templates of
 * four record types. LoadSettings and SaveSettings move the whole object to and from disk, and
 * FileName records the file it came from so a later save can omit the path. InitialiseFields
 * rebuilds Field_Mappings from the database, making one mapping per address template that has a
 * first street line. The lookup methods filter that shared list by record type label, so they find
 * nothing until it has been loaded or initialised.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;

namespace IxviVex.Models
{
    class Addresses_Settings
    {
        /// <summary>
        /// Set by LoadSettings after deserialising, so it matches the file actually read rather
        /// than any path stored inside it; SaveSettings uses it when given no path.
        /// </summary>
        public string FileName { get; set; }
        public string Language { get; set; }
        public string Language_Code { get; set; }
        public bool Use_Short_Name_Results { get; set; }

        public List<Addresses_FieldMapping> Field_Mappings { get; set; }

        /// <summary>
        /// Newtonsoft runs this constructor before applying the JSON, so a file without Language or
        /// Language_Code keys keeps these English defaults.
        /// </summary>
        public Addresses_Settings()
        {
            Language = "English";
            Language_Code = "en";
        }
        /// <summary>
        /// Returns null both when the file is absent and when it holds only whitespace, so callers
        /// must handle null themselves.
        /// </summary>
        public static Addresses_Settings LoadSettings(string JSON_FILENAME)
        {
            bool SETTINGS_FILE_EXISTS = File.Exists(JSON_FILENAME);
            string JSON_STRING;
            Addresses_Settings SETTINGS;
            if (SETTINGS_FILE_EXISTS)
            {
                JSON_STRING = File.ReadAllText(JSON_FILENAME);
                if (string.IsNullOrWhiteSpace(JSON_STRING))
                {
                    SETTINGS = null;
                }
                else
                {
                    SETTINGS = JsonConvert.DeserializeObject<Addresses_Settings>(JSON_STRING);
                    SETTINGS.FileName = JSON_FILENAME;
                }
            }
            else
            {
                SETTINGS = null;
            }

            return SETTINGS;
        }
        public static void SaveSettings(string JSON_FILENAME, Addresses_Settings SETTINGS)
        {
            string JSON_STRING;
            // A blank path falls back to the remembered FileName; if that is blank too, nothing is
            // written and no error is raised.
            if (string.IsNullOrWhiteSpace(JSON_FILENAME))
            {
                JSON_FILENAME = SETTINGS.FileName;
            }
            if (!string.IsNullOrWhiteSpace(JSON_FILENAME))
            {
                JSON_STRING = JsonConvert.SerializeObject(SETTINGS);
                File.WriteAllText(JSON_FILENAME, JSON_STRING);
            }
        }

        /// <summary>
        /// Discards any mappings loaded from JSON and rebuilds them from the database; the record
        /// types are scanned in this order, which becomes the search order of Get_Mapping.
        /// </summary>
        public void InitialiseFields(ActLibrary ac)
        {
            Field_Mappings = new List<Addresses_FieldMapping>();
            // The label passed with each record type is the string every lookup method later
            // compares against RECORD_TYPE.
            Get_AddressFields(ac, Act.Framework.RecordType.Contact, "Contact");
            Get_AddressFields(ac, Act.Framework.RecordType.Company, "Company");
            Get_AddressFields(ac, Act.Framework.RecordType.Optional1, "Optional1");
            Get_AddressFields(ac, Act.Framework.RecordType.Optional2, "Optional2");
        }
        /// <summary>
        /// Builds one mapping per address template of the record type, working out which field
        /// holds each part of the address and the coordinates.
        /// </summary>
        private void Get_AddressFields(ActLibrary ac, Act.Framework.RecordType RECORD_TYPE, string RECORD_TYPE_LABEL)
        {
            Act.Framework.Database.AddressTemplateCollection templates
                = ac.actfwk.Templates.GetAddressTemplates(RECORD_TYPE);
            foreach (Act.Framework.Database.AddressTemplate template in templates)
            {
                Act.Framework.Database.FieldDescriptor[] fd = ac.MutableEntities.getAddressFields(RECORD_TYPE, template);
                // Templates exposing no fields are skipped, and fd[0] is read below, so this check
                // must come first.
                if (fd != null && fd.Length > 0)
                {
                    Addresses_FieldMapping Item = new Addresses_FieldMapping();
                    Item.RecordType = RECORD_TYPE_LABEL;
                    // The first column's prefix identifies the template: a contact template
                    // starting with addr_ takes the contact's company, phone, website and
                    // coordinate fields, each optional one in its own try so a missing field
                    // leaves only that name null.
                    if (RECORD_TYPE == Act.Framework.RecordType.Contact && ((string)fd[0].ColumnName).StartsWith("addr_")) {
                        // in contacts, this always comes up as the company name, and on company, this always shows phone and website
                        // so let's put them here.
                        Item.Company_Fieldname = ac.Contacts.getFieldDescriptor("con_Company").DisplayName;
                        Item.TriggerOn_CompanyField = true;
                        try
                        {
                            Item.Phone_Fieldname = ac.Contacts.getFieldDescriptor("con_Phone1").DisplayName;
                        } catch { }
                        try
                        {
                            Item.Website_Fieldname = (string)ac.Contacts.getFieldDescriptor("con_Website").DisplayName;
                        } catch { }
                        try
                        {
                            Item.Latitude_Fieldname = ac.Contacts.getFieldDescriptor("con_Latitude").DisplayName;
                            Item.Longitude_Fieldname = ac.Contacts.getFieldDescriptor("con_Longitude").DisplayName;
                        } catch { }
                    } else if (RECORD_TYPE == Act.Framework.RecordType.Company && fd[0].ColumnName.StartsWith("cmp_"))
                    {
                        Item.Company_Fieldname = (string)ac.Companies.getFieldDescriptor("cmp_Name").DisplayName;
                        Item.TriggerOn_CompanyField = true;
                        try
                        {
                            Item.Phone_Fieldname = ac.Companies.getFieldDescriptor("cmp_Phone1").DisplayName;
                        }
                        catch { }
                        try
                        {
                            Item.Website_Fieldname = (string)ac.Companies.getFieldDescriptor("cmp_Website").DisplayName;
                        }
                        catch { }
                    }
                    // Matches on the column name's ending, so one scan serves any prefix; for
                    // example cmp_streetcity sets Suburb_Fieldname. These store FIELD.Name,
                    // whereas the company, phone and website names above are display names.
                    foreach (Act.Framework.Database.FieldDescriptor FIELD in fd)
                    {
                        string C = FIELD.ColumnName;
                        if (C.EndsWith("_streetaddr1"))
                        {
                            Item.Address_Line1_Fieldname = FIELD.Name;
                        }
                        else if (C.EndsWith("_streetaddr2"))
                        {
                            Item.Address_Line2_Fieldname = FIELD.Name;
                        }
                        else if (C.EndsWith("_streetaddr3"))
                        {
                            Item.Address_Line3_Fieldname = FIELD.Name;
                        }
                        else if (C.EndsWith("_streetcity"))
                        {
                            Item.Suburb_Fieldname = FIELD.Name;
                        }
                        else if (C.EndsWith("_streetstate"))
                        {
                            Item.State_Fieldname = FIELD.Name;
                        }
                        else if (C.EndsWith("_streetpostalcode"))
                        {
                            Item.Postcode_Fieldname = FIELD.Name;

                        }
                        else if (C.EndsWith("_countrycode"))
                        {
                            Item.Country_Fieldname = FIELD.Name;
                        }
                        else if (C.EndsWith("_lattitude"))
                        {
                            Item.Latitude_Fieldname = FIELD.Name;
                        }
                        else if (C.EndsWith("_longitude"))
                        {
                            Item.Longitude_Fieldname = FIELD.Name;
                        }
                    }
                    // Runs when either coordinate is still missing. The prefix is the first column
                    // name up to its last underscore, so addr_streetaddr1 gives addr and the
                    // lookups try addr_longitude and addr_lattitude; each name is replaced only
                    // when a descriptor comes back, and an exception stops the attempt silently.
                    if (string.IsNullOrWhiteSpace(Item.Longitude_Fieldname) || string.IsNullOrWhiteSpace(Item.Latitude_Fieldname))
                    {
                        // let's try a different way
                        try
                        {
                            string Prefix = ((string)fd[0].ColumnName).Substring(0, fd[0].ColumnName.LastIndexOf("_"));
                            Act.Framework.MutableEntities.MutableEntityFieldDescriptor LON
                                = (Act.Framework.MutableEntities.MutableEntityFieldDescriptor)ac.MutableEntities
                                .getFieldDescriptor(string.Format("{0}_longitude", Prefix, fd[0].TableName));
                            if (LON != null)
                            {
                                Item.Longitude_Fieldname = (string)LON.DisplayName;
                            }
                            Act.Framework.Database.FieldDescriptor LON2
                                = ac.MutableEntities.getFieldDescriptor(string.Format("{0}_lattitude", Prefix, fd[0].TableName));
                            if (LON2 != null)
                            {
                                Item.Latitude_Fieldname = (string)LON2.DisplayName;
                            }
                        }
                        catch { }
                    }
                    // A contact template with cmp_ columns holds the company address on the
                    // contact, so when neither coordinate was found it borrows the contact's
                    // cmp_Latitude and cmp_Longitude fields.
                    if (RECORD_TYPE == Act.Framework.RecordType.Contact
                        && fd[0].ColumnName.StartsWith("cmp_")
                        && string.IsNullOrWhiteSpace(Item.Longitude_Fieldname)
                        && string.IsNullOrWhiteSpace(Item.Latitude_Fieldname))
                    {
                        try
                        {
                            Item.Latitude_Fieldname = ac.Contacts.getFieldDescriptor("cmp_Latitude").DisplayName;
                            Item.Longitude_Fieldname = ac.Contacts.getFieldDescriptor("cmp_Longitude").DisplayName;
                        }
                        catch { }
                    }
                    // Templates with no first street line are dropped even if coordinates were
                    // found; kept ones trigger on that line, and the other trigger flags keep
                    // whatever default the mapping class gives them.
                    if (!string.IsNullOrWhiteSpace(Item.Address_Line1_Fieldname))
                    {
                        Item.TriggerOn_AddressLine1 = true;
                        Field_Mappings.Add(Item);
                    }
                }
            }
        }
        public Addresses_FieldMapping Get_Mapping(string RECORD_TYPE, string FIELD_NAME, out bool COMPANYNAME_TRIGGER)
        {
            // Assigned before anything else so the out value is defined on every path, including a
            // null or empty list.
            COMPANYNAME_TRIGGER = false;
            if (Field_Mappings != null && Field_Mappings.Count > 0)
            {
                foreach (Addresses_FieldMapping fm in Field_Mappings)
                {
                    if (fm.TriggerOn_CompanyField && fm.Company_Fieldname == FIELD_NAME && fm.RecordType == RECORD_TYPE)
                    {
                        COMPANYNAME_TRIGGER = true;
                        return fm;
                    }
                    else if (fm.TriggerOn_AddressLine1 && fm.Address_Line1_Fieldname == FIELD_NAME && fm.RecordType == RECORD_TYPE)
                    {
                        return fm;
                    }
                    else if (fm.TriggerOn_AddressLine2 && fm.Address_Line2_Fieldname == FIELD_NAME && fm.RecordType == RECORD_TYPE)
                    {
                        return fm;
                    }
                    else if (fm.TriggerOn_Suburb && fm.Suburb_Fieldname == FIELD_NAME && fm.RecordType == RECORD_TYPE)
                    {
                        return fm;
                    }
                    else if (fm.TriggerOn_State && fm.State_Fieldname == FIELD_NAME && fm.RecordType == RECORD_TYPE)
                    {
                        return fm;
                    }
                    else if (((fm.TriggerOn_Postcode && fm.Postcode_Fieldname == FIELD_NAME)
                        || (fm.TriggerOn_Country && fm.Country_Fieldname == FIELD_NAME))
                        && fm.RecordType == RECORD_TYPE)
                    {
                        return fm;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Returns every mapping for the record type label in list order, as a new list that is
        /// empty, never null, when nothing matches or nothing is loaded.
        /// </summary>
        public List<Addresses_FieldMapping> Get_Mappings(string RECORD_TYPE)
        {
            List<Addresses_FieldMapping> mappings = new List<Addresses_FieldMapping>();
            if (Field_Mappings != null && Field_Mappings.Count > 0)
            {
                foreach (Addresses_FieldMapping fm in Field_Mappings)
                {
                    if (fm.RecordType == RECORD_TYPE)
                    {
                        mappings.Add(fm);
                    }
                }
            }
            return mappings;
        }

        /// <summary>
        /// Like Get_Mappings but keeps only mappings with both latitude and longitude names set; a
        /// mapping with just one is left out.
        /// </summary>
        public List<Addresses_FieldMapping> Get_GeoCodingMappings(string RECORD_TYPE)
        {
            List<Addresses_FieldMapping> mappings = new List<Addresses_FieldMapping>();
            if (Field_Mappings != null && Field_Mappings.Count > 0)
            {
                foreach (Addresses_FieldMapping fm in Field_Mappings)
                {
                    if (fm.RecordType == RECORD_TYPE)
                    {
                        if (!string.IsNullOrWhiteSpace(fm.Latitude_Fieldname) && !string.IsNullOrWhiteSpace(fm.Longitude_Fieldname))
                        {
                            mappings.Add(fm);
                        }
                    }
                }
            }
            return mappings;
        }
        /// <summary>
        /// Returns the first mapping for the record type that has a company field and both
        /// coordinate names, or null. When built by InitialiseFields, only templates taken by the
        /// addr_ or cmp_ branches carry a company field name.
        /// </summary>
        public Addresses_FieldMapping Get_CompanyGeoCodingMappings(string RECORD_TYPE)
        {
            if (Field_Mappings != null && Field_Mappings.Count > 0)
            {
                foreach (Addresses_FieldMapping fm in Field_Mappings)
                {
                    if (fm.RecordType == RECORD_TYPE && !string.IsNullOrWhiteSpace(fm.Company_Fieldname))
                    {
                        if (!string.IsNullOrWhiteSpace(fm.Latitude_Fieldname) && !string.IsNullOrWhiteSpace(fm.Longitude_Fieldname))
                        {
                            return fm;
                        }
                    }
                }
            }
            return null;
        }
    }
}
