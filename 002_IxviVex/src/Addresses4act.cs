// Addresses4act: the add-on's core (missing; written from its callers ActPlugin and Hooks/Addresses4Act_WindowHooks,
// over its data Models/Addresses_Settings and Addresses_FieldMapping). It keeps the settings (saved as JSON in the
// user's application data), completes addresses with Google Places as mapped fields are edited, geocodes records
// (latitude and longitude fields) and looks records up by a range of postcodes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Act.Framework.Companies;
using Act.Framework.Contacts;
using Act.Framework.Groups;
using Act.Framework.Lookups;
using Act.Framework.MutableEntities;
using Act.Framework.Opportunities;
using IxviVex.Google.APIs;
using IxviVex.Google.Models;
using IxviVex.Models;
using IxviVex.Trial_Subsciption;

namespace IxviVex
{
    internal class Addresses4act
    {
        /// <summary>Set while Act! copies a record (its address panels close): the next field change is not looked up.</summary>
        public static bool duplicating_record;

        public Addresses_Settings settings;
        public ActClass_Subscriptions sub;
        public Places_AutoComplete google;

        private readonly ActUI ac;
        private readonly List<Listener> listeners = new List<Listener>();
        private bool filling;

        public Addresses4act(ActUI actLibrary, ActClass_Subscriptions subscription)
        {
            ac = actLibrary;
            sub = subscription;
            string file = ActLibrary.getAppDataFileName(ac.Plugin.Name + "_Settings.json");
            settings = Addresses_Settings.LoadSettings(file);
            if (settings == null)
            {
                // First run: the mappings come from the database's address fields.
                settings = new Addresses_Settings { FileName = file };
                try { settings.InitialiseFields(ac); } catch (Exception ex) { Logging.WriteLine("InitialiseFields: " + ex.Message, null, true, false); }
                Addresses_Settings.SaveSettings(file, settings);
            }
            google = new Places_AutoComplete { API_Key = Properties.Resources.K, language = settings.Language_Code };
        }

        #region Field listeners

        /// <summary>One record whose field changes are watched, with the record type label its mappings use.</summary>
        private class Listener
        {
            public Addresses4act Owner;
            public MutableEntity Entity;
            public string Label;
            public void Changed(string fieldName) { Owner.Field_Changed(this, fieldName); }
        }

        public void Add_FieldChanged_Listeners()
        {
            var state = ac.actapp.ApplicationState;
            Listen(state.CurrentContact);
            Listen(state.CurrentCompany);
            Listen(state.CurrentGroup);
            Listen(state.CurrentOpportunity);
        }

        public void Remove_FieldChanged_Listeners()
        {
            foreach (Listener l in listeners) l.Entity.Fields.FieldChanged -= l.Changed;
            listeners.Clear();
        }

        public void Refresh_FieldChanged_Listeners()
        {
            Remove_FieldChanged_Listeners();
            Add_FieldChanged_Listeners();
        }

        /// <summary>Run by the refresh timer after a detail view loads: follows the records that are now current.</summary>
        public void Refresh_Opportunity_FieldChange_Listeners()
        {
            var state = ac.actapp.ApplicationState;
            var current = new MutableEntity[] { state.CurrentContact, state.CurrentCompany, state.CurrentGroup, state.CurrentOpportunity }.Where(e => e != null).ToList();
            if (current.Count != listeners.Count || current.Any(e => !listeners.Any(l => l.Entity.ID == e.ID)))
                Refresh_FieldChanged_Listeners();
        }

        private void Listen(MutableEntity entity)
        {
            if (entity == null) return;
            var l = new Listener { Owner = this, Entity = entity, Label = LabelOf(entity) };
            entity.Fields.FieldChanged += l.Changed;
            listeners.Add(l);
        }

        private void Field_Changed(Listener l, string fieldName)
        {
            if (filling) return;
            if (duplicating_record) { duplicating_record = false; return; }
            try
            {
                bool companyTrigger;
                Addresses_FieldMapping mapping = settings.Get_Mapping(l.Label, fieldName, out companyTrigger);
                if (mapping == null)
                {
                    MutableEntityFieldDescriptor fd = ac.MutableEntities.getFieldDescriptor(l.Entity, fieldName);
                    mapping = settings.Get_Mapping(l.Label, fd.Name, out companyTrigger) ?? settings.Get_Mapping(l.Label, fd.DisplayName, out companyTrigger);
                }
                if (mapping != null) Complete_Address(l.Entity, mapping, companyTrigger);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Properties.Resources.Product_Name, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>Looks the company name (or the address typed so far) up with Places and fills the mapped fields from the place chosen.</summary>
        private void Complete_Address(MutableEntity entity, Addresses_FieldMapping m, bool companyTrigger)
        {
            string query = companyTrigger ? Get(entity, m.Company_Fieldname) : Address_Of(entity, m);
            if (string.IsNullOrWhiteSpace(query)) return;
            google.session_token = Places_AutoComplete.new_uuid();
            google.Input = query;
            google.limit_to_country = Google_Countries.Get_CountryCode(Get(entity, m.Country_Fieldname));
            List<Prediction> predictions = google.SendRequest();
            if (predictions.Count == 0) return;
            using (var results = new Google.Forms.frmAutocompleteResults(google, predictions, sub.Is_Trial, sub.Trial_Expiry_Days, settings.Use_Short_Name_Results))
            {
                if (results.ShowDialog() != DialogResult.OK || results.Selected_Prediction == null) return;
                var details = new Places_Details(google.API_Key) { place_id = results.Selected_Prediction.place_id, session_token = google.session_token, language = google.language };
                Place place = details.SendRequest();
                google.session_token = "";
                if (place != null) Fill(entity, m, place);
            }
        }

        /// <summary>Writes the place's parts into the mapped fields and saves the record.</summary>
        internal void Fill(MutableEntity entity, Addresses_FieldMapping m, Place place)
        {
            filling = true;
            try
            {
                string street = string.Join(" ", new[] { place.Long("street_number"), place.Long("route") }.Where(s => !string.IsNullOrEmpty(s)));
                Set(entity, m.Address_Line1_Fieldname, street);
                Set(entity, m.Suburb_Fieldname, place.Long("locality") ?? place.Long("postal_town") ?? place.Long("sublocality"));
                Set(entity, m.State_Fieldname, place.Short("administrative_area_level_1"));
                Set(entity, m.Postcode_Fieldname, place.Long("postal_code"));
                Set(entity, m.Country_Fieldname, place.Long("country"));
                Set(entity, m.Phone_Fieldname, place.formatted_phone_number);
                Set(entity, m.Website_Fieldname, place.website);
                Set_Location(entity, m, place);
                entity.Update();
            }
            finally { filling = false; }
        }

        #endregion

        #region Geocoding

        /// <summary>Geocodes the current contact (menu): a message tells when nothing could be geocoded.</summary>
        public bool Geocode_Record(MutableEntity entity)
        {
            try
            {
                if (Geocode(entity, null)) return true;
                MessageBox.Show("No mapped address with latitude and longitude fields could be geocoded.", Properties.Resources.Product_Name);
            }
            catch (Exception ex) { MessageBox.Show(ex.Message, Properties.Resources.Product_Name, MessageBoxButtons.OK, MessageBoxIcon.Error); }
            return false;
        }

        /// <summary>Geocodes the logon user's own record, without any message.</summary>
        public bool GeocodeMe(Contact me)
        {
            try { return Geocode(me, null); }
            catch (Exception ex) { Logging.WriteLine("GeocodeMe: " + ex.Message, null, true, false); return false; }
        }

        /// <summary>Geocodes every user's own record; returns how many were geocoded.</summary>
        public int Geocode_MyRecords()
        {
            int done = 0;
            try
            {
                foreach (var user in ac.actfwk.Users.Users)
                    if (user.Contact != null && Geocode(user.Contact, null)) done++;
            }
            catch (Exception ex) { MessageBox.Show(ex.Message, Properties.Resources.Product_Name, MessageBoxButtons.OK, MessageBoxIcon.Error); }
            return done;
        }

        /// <summary>Geocodes every record of a lookup, with the mappings of the record type label given; returns how many were geocoded.</summary>
        public int Geocode_Lookup(IEnumerable records, string recordTypeLabel)
        {
            int done = 0;
            try
            {
                if (records != null)
                    foreach (MutableEntity entity in records)
                        if (Geocode(entity, recordTypeLabel)) done++;
            }
            catch (Exception ex) { MessageBox.Show(ex.Message, Properties.Resources.Product_Name, MessageBoxButtons.OK, MessageBoxIcon.Error); }
            return done;
        }

        /// <summary>
        /// Geocodes each mapped address of the record that has latitude and longitude fields (a mapping whose address
        /// is blank is geocoded by its company name) and saves the record. False when nothing was geocoded.
        /// </summary>
        private bool Geocode(MutableEntity entity, string recordTypeLabel)
        {
            if (entity == null) return false;
            List<Addresses_FieldMapping> mappings = settings.Get_GeoCodingMappings(recordTypeLabel ?? LabelOf(entity));
            if (mappings.Count == 0 && recordTypeLabel != null) mappings = settings.Get_GeoCodingMappings(LabelOf(entity));
            var geocoder = new Geocoding(google.API_Key) { language = google.language };
            bool done = false;
            filling = true;
            try
            {
                foreach (Addresses_FieldMapping m in mappings)
                {
                    string address = Address_Of(entity, m);
                    if (string.IsNullOrWhiteSpace(address)) address = Get(entity, m.Company_Fieldname);
                    if (string.IsNullOrWhiteSpace(address)) continue;
                    Place place = geocoder.SendRequest(address).FirstOrDefault();
                    if (place == null || place.geometry == null || place.geometry.location == null) continue;
                    Set_Location(entity, m, place);
                    done = true;
                }
                if (done) entity.Update();
            }
            finally { filling = false; }
            return done;
        }

        private void Set_Location(MutableEntity entity, Addresses_FieldMapping m, Place place)
        {
            if (place.geometry == null || place.geometry.location == null) return;
            Set(entity, m.Latitude_Fieldname, place.geometry.location.lat.ToString(CultureInfo.InvariantCulture));
            Set(entity, m.Longitude_Fieldname, place.geometry.location.lng.ToString(CultureInfo.InvariantCulture));
        }

        #endregion

        #region Postcode ranges

        public void doLookupPostcodeRange_Contact()
        {
            LookupPostcodeRange(Act.Framework.RecordType.Contact, c => { ac.actapp.ApplicationState.CurrentContactList = ac.actfwk.Lookups.LookupContactsReplace(c, true, true).GetContacts(null); });
        }

        public void doLookupPostcodeRange_Company()
        {
            LookupPostcodeRange(Act.Framework.RecordType.Company, c => { ac.actapp.ApplicationState.CurrentCompanyList = ac.actfwk.Lookups.LookupCompaniesReplace(c).GetCompanies(null); });
        }

        public void doLookupPostcodeRange_Group()
        {
            LookupPostcodeRange(Act.Framework.RecordType.Group, c => { ac.actapp.ApplicationState.CurrentGroupList = ac.actfwk.Lookups.LookupGroupsReplace(c).GetGroups(null); });
        }

        public void doLookupPostcodeRange_Opportunity()
        {
            LookupPostcodeRange(Act.Framework.RecordType.Opportunity, c => { ac.actapp.ApplicationState.CurrentOpportunityList = ((OpportunityLookup)ac.actfwk.Lookups.LookupOpportunitiesReplace(c)).GetOpportunities(null); });
        }

        /// <summary>
        /// Asks for the first and last postcode and looks up the records whose mapped postcode field (any of them) lies in
        /// that range; the lookup becomes the current one.
        /// </summary>
        private void LookupPostcodeRange(Act.Framework.RecordType recordType, Action<Criteria[]> lookup)
        {
            string recordTypeLabel = LabelOf(recordType);
            try
            {
                List<string> fields = settings.Get_Mappings(recordTypeLabel).Select(m => m.Postcode_Fieldname)
                    .Where(f => !string.IsNullOrWhiteSpace(f)).Distinct().ToList();
                if (fields.Count == 0)
                {
                    MessageBox.Show("No postcode field is mapped for " + recordType + " records.", Properties.Resources.Product_Name);
                    return;
                }
                string from, to;
                if (!frmPostcodeRange.Ask(recordType.ToString(), out from, out to)) return;
                var criteria = new List<Criteria>();
                foreach (string field in fields)
                {
                    CriteriaColumn column = ac.actfwk.Lookups.GetCriteriaColumn(ac.MutableEntities.getFieldDescriptor(recordType, field));
                    criteria.Add(new Criteria(LogicalOperator.And, 1, 0, column, OperatorEnum.GreaterThanOrEqual, from));
                    criteria.Add(new Criteria(LogicalOperator.Or, 0, 1, column, OperatorEnum.LessThanOrEqual, to));
                }
                criteria[criteria.Count - 1].LogicalOperator = LogicalOperator.None;
                lookup(criteria.ToArray());
            }
            catch (Exception ex) { MessageBox.Show(ex.Message, Properties.Resources.Product_Name, MessageBoxButtons.OK, MessageBoxIcon.Error); }
        }

        #endregion

        /// <summary>The record type label that the settings' mappings carry (Addresses_Settings.InitialiseFields): groups and
        /// opportunities have the two optional address record kinds.</summary>
        internal static string LabelOf(Act.Framework.RecordType recordType)
        {
            if (recordType == Act.Framework.RecordType.Group) return "Optional1";
            return recordType == Act.Framework.RecordType.Opportunity ? "Optional2" : recordType.ToString();
        }

        private static string LabelOf(MutableEntity entity)
        {
            if (entity is Contact) return LabelOf(Act.Framework.RecordType.Contact);
            if (entity is Company) return LabelOf(Act.Framework.RecordType.Company);
            if (entity is Group) return LabelOf(Act.Framework.RecordType.Group);
            return entity is Opportunity ? LabelOf(Act.Framework.RecordType.Opportunity) : entity.GetType().Name;
        }

        /// <summary>The mapped address as one line ("1 Main St, Springfield, NSW, 2000, Australia").</summary>
        private string Address_Of(MutableEntity entity, Addresses_FieldMapping m)
        {
            return string.Join(", ", new[] { m.Address_Line1_Fieldname, m.Address_Line2_Fieldname, m.Address_Line3_Fieldname, m.Suburb_Fieldname, m.State_Fieldname, m.Postcode_Fieldname, m.Country_Fieldname }
                .Select(f => Get(entity, f)).Where(v => !string.IsNullOrWhiteSpace(v)));
        }

        private string Get(MutableEntity entity, string fieldName)
        {
            if (string.IsNullOrWhiteSpace(fieldName)) return "";
            try { return ac.MutableEntities.getField_String(entity, fieldName); } catch { return ""; }
        }

        private void Set(MutableEntity entity, string fieldName, string value)
        {
            if (string.IsNullOrWhiteSpace(fieldName) || string.IsNullOrWhiteSpace(value)) return;
            ac.MutableEntities.setField(entity, fieldName, value);
        }
    }

    /// <summary>Asks for the first and last postcode of a range.</summary>
    internal class frmPostcodeRange : Form
    {
        internal readonly TextBox txtFrom = new TextBox { Name = "txtFrom", Width = 120 };
        internal readonly TextBox txtTo = new TextBox { Name = "txtTo", Width = 120 };

        public frmPostcodeRange(string recordTypeLabel)
        {
            Text = "Postcode range: " + recordTypeLabel;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = MinimizeBox = false;
            var panel = new FlowLayoutPanel { Dock = DockStyle.Fill, Padding = new Padding(10) };
            var ok = new Button { Name = "btnOK", Text = "OK", DialogResult = DialogResult.OK };
            var cancel = new Button { Name = "btnCancel", Text = "Cancel", DialogResult = DialogResult.Cancel };
            panel.Controls.AddRange(new Control[] { new Label { Text = "From", AutoSize = true }, txtFrom, new Label { Text = "To", AutoSize = true }, txtTo, ok, cancel });
            Controls.Add(panel);
            AcceptButton = ok;
            CancelButton = cancel;
            ClientSize = new System.Drawing.Size(330, 90);
        }

        /// <summary>False when cancelled or when either end is blank.</summary>
        public static bool Ask(string recordTypeLabel, out string from, out string to)
        {
            using (var f = new frmPostcodeRange(recordTypeLabel))
            {
                bool ok = f.ShowDialog() == DialogResult.OK;
                from = f.txtFrom.Text.Trim();
                to = f.txtTo.Text.Trim();
                return ok && from.Length > 0 && to.Length > 0;
            }
        }
    }
}
