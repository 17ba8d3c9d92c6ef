/*
 * Turns optional features of an Act! plug-in on or off according to licence files, and supplies
 * the helpers those features use when documents are merged. CheckForCustomLicenses must run first.
 * It sets the static *_Enabled flags and, for TorraRio, stores a settings path;
 * AddCustomMergeFields, UpdateLastMergeDates and the TorraRio file lookups read that shared state
 * afterwards. GetCompaniesToMerge groups approved invoice sub-entities into one record per invoice
 * number. ValidateData checks a contact against field lists chosen by template name and may ask
 * the user through a message box. The remaining helpers map field values to folder names, staff
 * contacts or template paths.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Data.SqlClient;

using System.IO;
using System.Windows.Forms;


using Act.Shared;

using Act.Framework;
using Act.Framework.CustomEntities;
using Act.Framework.MutableEntities;
using Act.Framework.Opportunities;
using Act.UI;
using Act.Shared.Collections;

using Storage;

namespace IxviVex
{
    /// <summary>
    /// All members are static, so the licence flags and the TorraRio settings set by one call are
    /// seen by every later caller in the process.
    /// </summary>
    public class CustomFunctionatlity
    {


        /// <summary>
        /// These flags start false. The shown code only ever sets them to true, so a licence that
        /// goes invalid stays on until the process restarts. LandaVia_Enabled and
        /// CustomTables_Enabled are never set here at all.
        /// </summary>
        public static bool TorraRio_Enabled = false;
        public static bool FenlaVia_Enabled = false;
        public static bool LandaVia_Enabled = false;
        public static bool QuariTro_Enabled = false;
        public static bool CustomTables_Enabled = false;
        /// <summary>
        /// Read by UpdateLastMergeDates, which does nothing while this is false; set from a licence
        /// file whose name includes the current database name.
        /// </summary>
        public static bool GuardianExerciseValidation_Enabled = false;
        /// <summary>The custom sub-entity of the invoices (GetCompaniesToMerge reads it by this name).</summary>
        public const string FenlaVia_InvoicesECD_ID = "invoices";

        /// <summary>
        /// Settings read from TorraRioLibraryPath. CheckForCustomLicenses sets them first, and each
        /// TorraRio_Get*File call loads them again before use, so those calls always work from a
        /// freshly loaded value.
        /// </summary>
        private static AppSettings TorraRioLib { get; set; }
        /// <summary>
        /// Path of the TorraRio settings file; only CheckForCustomLicenses assigns it.
        /// </summary>
        private static string TorraRioLibraryPath { get; set; }


        /// <summary>
        /// Checks four licence files in the plug-ins folder, each the same way. It builds the file
        /// name, skips the check if the file is absent, and otherwise asks ac.Licensing for the
        /// state under a fixed GUID. The matching flag is turned on only if that state validates.
        /// Call this before any member that reads the flags, since they all start false.
        /// </summary>
        public static void CheckForCustomLicenses(ActClass2 ac)
        {
            string file_fenlavia = ac.getPluginsFileName("4739609b-6ab6-4cb5-8385-c9c90e5a4b7d.act10eLicense");
            if (File.Exists(file_fenlavia))
            {
                IxviVex.License.License.eLicenseState state = ac.Licensing.getLicenseState(new Guid("4739609b-6ab6-4cb5-8385-c9c90e5a4b7d"), file_fenlavia);
                if (ac.Licensing.isValidateLicenseState(state))
                {
                    FenlaVia_Enabled = true;
                }
            }

            // Same pattern as the block above; a valid result here turns on QuariTro_Enabled.
            string file_kitchens = ac.getPluginsFileName("a3e5f004-8eb6-4358-896c-cc93b34662ce.act10eLicense");
            if (File.Exists(file_kitchens))
            {
                IxviVex.License.License.eLicenseState state = ac.Licensing.getLicenseState(new Guid("a3e5f004-8eb6-4358-896c-cc93b34662ce"), file_kitchens);
                if (ac.Licensing.isValidateLicenseState(state))
                {
                    QuariTro_Enabled = true;
                }
            }

            string file_torrario = ac.getPluginsFileName("273b0226-f451-40c5-9fd7-767c9b73f00b.act10eLicense");
            if (File.Exists(file_torrario))
            {
                IxviVex.License.License.eLicenseState state = ac.Licensing.getLicenseState(new Guid("273b0226-f451-40c5-9fd7-767c9b73f00b"), file_torrario);
                if (ac.Licensing.isValidateLicenseState(state))
                {
                    TorraRio_Enabled = true;
                    // The library path and settings are stored only when this licence validates.
                    // Otherwise TorraRioLibraryPath stays null, and the TorraRio_Get* file lookups
                    // below reload from that null path.
                    CustomFunctionatlity.TorraRioLibraryPath = ac.getPluginsFileName("ec011ab8-0f12-4f3c-bcf1-c468a713c2c5-IxviVex.WasteInitiates.dll");

                    CustomFunctionatlity.TorraRioLib = AppSettings.LoadFromFile(CustomFunctionatlity.TorraRioLibraryPath);
                }
            }

            // Unlike the other three, this licence file name embeds ac.Framework.CurrentDatabase,
            // so the feature is licensed per database: a licence file made for one database does
            // not enable it for another, while the GUID passed to getLicenseState stays fixed.
            string file_custom_exercise_validation = ac.getPluginsFileName("elberocustomexercisechecklist-" + ac.Framework.CurrentDatabase + ".act10eLicense");
            if (File.Exists(file_custom_exercise_validation))
            {
                IxviVex.License.License.eLicenseState state = ac.Licensing.getLicenseState(new Guid("6494d9b1-3347-4206-96a9-5a38bb7678c3"), file_custom_exercise_validation);
                if (ac.Licensing.isValidateLicenseState(state))
                {
                    GuardianExerciseValidation_Enabled = true;
                }
            }
        }

        /// <summary>
        /// Builds the extra merge-field tokens to offer, in a fixed order: the one LandaVia token,
        /// then the two FenlaVia tokens, then the 18 TorraRio tokens (three groups of six periods).
        /// Each call returns a new list, which is empty, not null, when no flag is set.
        /// </summary>
        public static List<string> AddCustomMergeFields()
        {
            List<string> out_list = new List<string>();
            if (LandaVia_Enabled)
            {
                out_list.AddRange(new string[] { "{!ProductPlus_ListCodes!}" });
            }
            if (FenlaVia_Enabled)
            {
                out_list.AddRange(new string[] { "{!FenlaVia_Invoice!}", "{!FenlaVia_LineItems!}" });
            }
            if (TorraRio_Enabled)
            {
                out_list.AddRange(new string[]{
                    //Road Ahead
                    "{!Waste_RoadAhead6Months!}",
                    "{!Waste_RoadAhead12Months!}",
                    "{!Waste_RoadAhead24Months!}",
                    "{!Waste_RoadAhead3Years!}",
                    "{!Waste_RoadAhead4Years!}",
                    "{!Waste_RoadAhead5Years!}",
                    //Customer Growth
                    "{!Waste_CustomerGrowth6Months!}",
                    "{!Waste_CustomerGrowth12Months!}",
                    "{!Waste_CustomerGrowth24Months!}",
                    "{!Waste_CustomerGrowth3Years!}",
                    "{!Waste_CustomerGrowth4Years!}",
                    "{!Waste_CustomerGrowth5Years!}",
                    //Operational Efficiency
                    "{!Waste_OperationalEfficiency6Months!}",
                    "{!Waste_OperationalEfficiency12Months!}",
                    "{!Waste_OperationalEfficiency24Months!}",
                    "{!Waste_OperationalEfficiency3Years!}",
                    "{!Waste_OperationalEfficiency4Years!}",
                    "{!Waste_OperationalEfficiency5Years!}",
                });
            }
            return out_list;
        }
        /// <summary>
        /// Returns one FenlaVia_MergeRecord per invoice number, built from invoice sub-entities
        /// whose InvoiceStatus equals Approved. With company null it reads all such invoices;
        /// otherwise it reads only that company's. Lines that share an invoice number are merged
        /// into one record. For example, two lines numbered INV1 with totals 100 and 50 give one
        /// record with two invoicing entries and invoiceTotal 150.
        /// </summary>
        public static Dictionary<string, FenlaVia_MergeRecord> GetCompaniesToMerge(ActClass2 ac, Act.Framework.Companies.Company company)
        {
            Dictionary<string, FenlaVia_MergeRecord> out_list = new Dictionary<string, FenlaVia_MergeRecord>();

            var Invoices_CFD = new ActClass_CustomSubEntities(ac, "invoices");
            var InvoiceNumber_CFD = Invoices_CFD.getFieldDescriptor("InvoiceNumber");
            var InvoiceTotal_CFD = Invoices_CFD.getFieldDescriptor("total");
            // The GST setting is read from the payer company, not from the invoice line.
            var chargeGST_CFD = ac.Companies.getFieldDescriptor("FenlaVia_N_ChargeGST");


            Act.Framework.CustomEntities.CustomEntityList<CustomSubEntity> subEntities = null;
            if (company == null)
            {

                // Sorting by invoice number, then by sub-entity ID, fixes which line of a group
                // comes first, and so which line supplies the payer company and the record's first
                // invoicing entry.
                subEntities = Invoices_CFD.getSubEntities(new IFilterCriteria[] { new ComparisonFilterCriteria(Invoices_CFD.getFieldDescriptor("InvoiceStatus"), ComparisonFilterCriteria.Operation.Equal, "Approved") }, new SortCriteria[] { new SortCriteria(InvoiceNumber_CFD, System.ComponentModel.ListSortDirection.Ascending), new SortCriteria(Invoices_CFD.getFieldDescriptor("CustomSubEntityID"), System.ComponentModel.ListSortDirection.Ascending) });
            }
            else
            {
                subEntities = Invoices_CFD.getSubEntities(company, new IFilterCriteria[] { new ComparisonFilterCriteria(Invoices_CFD.getFieldDescriptor("InvoiceStatus"), ComparisonFilterCriteria.Operation.Equal, "Approved") }, new SortCriteria[] { new SortCriteria(InvoiceNumber_CFD, System.ComponentModel.ListSortDirection.Ascending), new SortCriteria(Invoices_CFD.getFieldDescriptor("CustomSubEntityID"), System.ComponentModel.ListSortDirection.Ascending) });
            }

            foreach (CustomSubEntity lst in subEntities)
            {
                string invoiceID = Invoices_CFD.getField_String(lst, InvoiceNumber_CFD);
                // Lines with an empty invoice number are skipped and appear in no record.
                if (!string.IsNullOrEmpty(invoiceID))
                {
                    if (out_list.ContainsKey(invoiceID))
                    {
                        // A later line only adds itself and its total; Payer and chargeGST keep
                        // the values taken from the group's first line.
                        out_list[invoiceID].invoicing.Add(lst);
                        out_list[invoiceID].invoiceTotal += Invoices_CFD.getField_Decimal(lst, InvoiceTotal_CFD);
                    }
                    else
                    {
                        try
                        {

                            // Payer is the first company linked to the line. If this lookup or any
                            // field read throws, the catch drops the line silently; a later line
                            // with the same number then gets its own chance to create the record.
                            Act.Framework.Companies.Company c = lst.GetCompanies(null)[0];
                            out_list.Add(invoiceID, new FenlaVia_MergeRecord()
                            {
                                Payer = c,
                                chargeGST = ac.Companies.getField_Bool(c, chargeGST_CFD),
                                invoiceNumber = invoiceID,
                                invoiceTotal = Invoices_CFD.getField_Decimal(lst, InvoiceTotal_CFD),
                                invoicing = new List<CustomSubEntity>() { lst }
                            });
                        }
                        catch { }
                    }
                }
            }
            return out_list;
        }




        /// <summary>
        /// Turns a value such as a record number into a folder name for its numeric range.
        /// Characters before the first digit form a prefix; the first digit and everything after
        /// it, letters included, form the number. With itemPerFolder 1000, AB1234 gives prefix AB
        /// and number 1234; 1234/1000 truncates to 1, so the range is 1000 to 1999. Null, empty or
        /// whitespace input returns an empty string.
        /// </summary>
        public static string GetNumberRangeFolder(string fieldValue, int itemPerFolder = 1000)
        {
            string noNumber = "";
            string aNumber = "";

            if (!string.IsNullOrWhiteSpace(fieldValue))
            {
                foreach (char c in fieldValue)
                {
                    if (!char.IsDigit(c) && aNumber.Length == 0)
                    {
                        noNumber += c.ToString();
                    }
                    else
                    {
                        aNumber += c.ToString();
                    }
                }

                // If the tail cannot be parsed (A12B gives the tail 12B), or there are no digits,
                // TryParse leaves 0 and the value lands in the first range, here A0-A999. An
                // itemPerFolder of 0 makes the decimal division throw.
                decimal numberTotal = 0;
                decimal.TryParse(aNumber, out numberTotal);
                int RangeStart = Convert.ToInt32(System.Math.Truncate((numberTotal / itemPerFolder)) * itemPerFolder);
                // RangeEnd is inclusive, so each folder covers exactly itemPerFolder numbers.
                int RangeEnd = RangeStart + itemPerFolder - 1;
                // The prefix is written on both ends, so AB1234 gives AB1000-AB1999, and the
                // result ends with a backslash, ready to be joined with a file name.
                return string.Format("{0}{1}-{0}{2}\\", noNumber, RangeStart, RangeEnd);
            }
            else
            {
                return "";
            }
        }






        /// <summary>
        /// Resolves a staff merge token to the contact of an Act user. The character just after
        /// {!stf- is the staff slot: {!stf-2 reads the opportunity field
        /// 25_respectives_staff_2_oppo, which must hold a user's display name. Only that one
        /// character is read. A null opportunity, any other token, a non-numeric slot, an empty
        /// field or an unknown user all give null.
        /// </summary>
        public static Act.Framework.Contacts.Contact GetStaffContact(ActClass2 ac, Opportunity o, string mergeFieldname)
        {
            // The Length check ensures index 6 exists before it is read.
            if (o != null && !string.IsNullOrWhiteSpace(mergeFieldname) && mergeFieldname.StartsWith("{!stf-") && mergeFieldname.Length > 6)
            {
                char staffNumber = mergeFieldname[6];
                if (char.IsNumber(staffNumber))
                {
                    string staffName = ac.Opportunities.getField_String(o, string.Format("25_respectives_staff_{0}_oppo", staffNumber), null);
                    if (!string.IsNullOrWhiteSpace(staffName))
                    {
                        Act.Framework.Users.User user = ac.Users.getUser_FromDisplayName(staffName);
                        if (user != null)
                        {
                            return user.Contact;
                        }
                        else
                        {
                            return null;
                        }
                    }
                    else
                    {
                        return null;
                    }

                }
                else
                {
                    return null;
                }
            }
            else
            {
                return null;
            }
        }






        /// <summary>
        /// Checks the contact against field lists chosen from the template's file name and returns
        /// whether the merge may go on. Templates that match none of the three names return true
        /// without any check or save. Otherwise the result is also recorded in PopupExtraData on
        /// the contact, which is then saved: NOTEMPTY when anything is missing, an empty string
        /// when everything is filled in.
        /// </summary>
        public static bool ValidateData(ActClass2 ac, string templateFilename, Act.Framework.Contacts.Contact c)
        {

            string filename_without_ext = System.IO.Path.GetFileNameWithoutExtension(templateFilename);


            List<string> GeneralFields = new List<string>();
            List<string> InitialOptionalFields = new List<string>();

            //Filename criteria goes in here
            //if filename contains aaa or starts or ends with aaa, we want apply different validation
            if (filename_without_ext.Contains("HSDiaryGroup1") || filename_without_ext.StartsWith("HSDiaryGroup1", StringComparison.OrdinalIgnoreCase) || filename_without_ext.EndsWith("HSDiaryGroup1", StringComparison.OrdinalIgnoreCase) == true)
            {
                GeneralFields = new List<string>();
                InitialOptionalFields = new List<string>() {
                    "hs_mf1","hs_mf2","hs_mf3","hs_mf4",
"hs_mf5","hs_mf6","hs_mf7","hs_mf8","hs_mf9","hs_mf10","hs_mf11","hs_mf12","hs_mf13","hs_mf14" };
            }
            else if (filename_without_ext.Contains("HSDiaryGroup2") || filename_without_ext.StartsWith("HSDiaryGroup2", StringComparison.OrdinalIgnoreCase) || filename_without_ext.EndsWith("HSDiaryGroup2", StringComparison.OrdinalIgnoreCase) == true)
            {
                GeneralFields = new List<string>();
                InitialOptionalFields = new List<string>() {
                    "hs_mf32","hs_mf33","hs_mf34","hs_mf35","hs_mf36","hs_mf37","hs_mf38","hs_mf39","hs_mf40","hs_mf41","hs_mf42","hs_mf43","hs_mf44","hs_mf45","hs_mf46","hs_mf47","hs_mf48" };
            }
            else if (filename_without_ext.Contains("HSForm") || filename_without_ext.StartsWith("HSForm", StringComparison.OrdinalIgnoreCase) || filename_without_ext.EndsWith("HSForm", StringComparison.OrdinalIgnoreCase) == true)
            {
                GeneralFields = new List<string>();
                InitialOptionalFields = new List<string>() {
                    "hsForm_mf133","hsForm_mf134",
"hsForm_mf135","hsForm_mf136","hsForm_mf137","hsForm_mf138","hsForm_mf142","hsForm_mf143","hsForm_mf144","hsForm_mf145","hsForm_mf146","hsForm_mf147","hsForm_mf148","hsForm_mf149",
"hsForm_mf150","hsForm_mf151","hsForm_mf152","hsForm_mf153","hsForm_mf154","hsForm_mf155","hsForm_mf156","hsForm_mf157" };

                // A Relief shift in hsForm_mf6, compared ignoring case, adds two more fields to
                // check.
                string shiftType = ac.Contacts.getField_String(c, "hsForm_mf6", null);
                if (!string.IsNullOrWhiteSpace(shiftType) && shiftType.Equals("Relief", StringComparison.CurrentCultureIgnoreCase))
                {
                    InitialOptionalFields.AddRange(new string[] { "hsForm_mf35", "hsForm_mf40" });
                }
            }

            // Each flag stays null unless mFirstName or mLastName is in a list. Once set, true
            // means the related contact values are blank; for example, HasAddress is true when
            // County or PostCode is empty.
            System.Nullable<bool> HasAddress = null;
            System.Nullable<bool> HasEmail = null;
            System.Nullable<bool> HasPhone = null;
            System.Nullable<bool> HasMobile = null;

            if (GeneralFields.Count > 0 || InitialOptionalFields.Count > 0)
            {
                // optionalData collects gaps from GeneralFields, which block the merge; extraData
                // collects gaps from InitialOptionalFields, which the user may accept.
                StringBuilder optionalData = new StringBuilder();
                StringBuilder extraData = new StringBuilder();
                foreach (string field in GeneralFields)
                {
                    // Organisation numbers count as missing when null, zero or negative.
                    if (field == ("OrganizationNumber") || field == "OrganisationNumber")
                    {
                        //can't be null, can't be 0 or less than 0
                        decimal? orgval = ac.Contacts.getField_DecimalN(c, field);
                        if (!orgval.HasValue || orgval.Value == 0 || orgval.Value < 0)
                        {
                            optionalData.AppendLine(GetFieldDisplayName(field));
                        }
                    }
                    else if (field == ("mFirstName"))
                    {
                        HasEmail = string.IsNullOrWhiteSpace(ac.Contacts.getField_String(c, "Email1", null)) ||
                            string.IsNullOrWhiteSpace(ac.Contacts.getField_String(c, "Email1", null));

                        HasMobile = string.IsNullOrWhiteSpace(ac.Contacts.getField_String(c, "Phone3", null)) ||
                            string.IsNullOrWhiteSpace(ac.Contacts.getField_String(c, "Phone3", null));
                    }
                    else if (field == ("mLastName"))
                    {
                        HasAddress = string.IsNullOrWhiteSpace(ac.Contacts.getField_String(c, "County", null)) ||
                            string.IsNullOrWhiteSpace(ac.Contacts.getField_String(c, "PostCode", null));

                        HasPhone = string.IsNullOrWhiteSpace(ac.Contacts.getField_String(c, "Phone1", null)) ||
                            string.IsNullOrWhiteSpace(ac.Contacts.getField_String(c, "Phone2", null));
                    }
                    else
                    {
                        // Any other field counts as missing when its value is null, empty or
                        // whitespace; mSecondEmail is reported with a fixed message instead of its
                        // name.
                        string firstNameStr = ac.Contacts.getField_StringN(c, field);
                        if (string.IsNullOrWhiteSpace(firstNameStr))
                        {
                            if (field == ("mSecondEmail"))
                            {
                                optionalData.AppendLine("Second Email empty");
                            }
                            else
                            {
                                optionalData.AppendLine(GetFieldDisplayName(field));
                            }
                        }
                    }
                }

                foreach (string field in InitialOptionalFields)
                {
                    if (field == ("OrganizationNumber") || field == "OrganisationNumber")
                    {
                        //can't be null, can't be 0 or less than 0
                        decimal? orgval = ac.Contacts.getField_DecimalN(c, field);
                        if (!orgval.HasValue || orgval.Value == 0 || orgval.Value < 0)
                        {
                            extraData.AppendLine(GetFieldDisplayName(field));
                        }
                    }
                    else if (field == ("mFirstName"))
                    {
                        HasEmail = string.IsNullOrWhiteSpace(ac.Contacts.getField_String(c, "Email1", null)) ||
                            string.IsNullOrWhiteSpace(ac.Contacts.getField_String(c, "Email1", null));

                        HasMobile = string.IsNullOrWhiteSpace(ac.Contacts.getField_String(c, "Phone3", null)) ||
                            string.IsNullOrWhiteSpace(ac.Contacts.getField_String(c, "Phone3", null));
                    }
                    else if (field == ("mLastName"))
                    {
                        HasAddress = string.IsNullOrWhiteSpace(ac.Contacts.getField_String(c, "County", null)) ||
                            string.IsNullOrWhiteSpace(ac.Contacts.getField_String(c, "PostCode", null));

                        HasPhone = string.IsNullOrWhiteSpace(ac.Contacts.getField_String(c, "Phone1", null)) ||
                            string.IsNullOrWhiteSpace(ac.Contacts.getField_String(c, "Phone2", null));
                    }
                    else
                    {
                        string firstNameStr = ac.Contacts.getField_StringN(c, field);
                        if (string.IsNullOrWhiteSpace(firstNameStr))
                        {
                            if (field == ("mSecondEmail"))
                            {
                                extraData.AppendLine("Second Email empty");
                            }
                            else
                            {
                                extraData.AppendLine(GetFieldDisplayName(field));
                            }
                        }
                    }
                }


                // Summary lines built from the flags. The first applies only when address and
                // phone are blank and neither email nor mobile was checked. The second applies
                // when both email and mobile were checked and there is a blank in each pair:
                // address-or-email, and phone-or-mobile.
                if (HasAddress == true &&
                   !HasEmail.HasValue &&
                   HasPhone == true &&
                   !HasMobile.HasValue)
                {
                    extraData.AppendLine("Address and phone details");
                }
                else if (HasEmail.HasValue &&
                   (HasAddress == true || HasEmail == true) &&
                   HasMobile.HasValue &&
                   (HasPhone == true || HasMobile == true))
                {
                    extraData.AppendLine("Address or email and phone or mobile details");
                }

                // Only optional gaps: the flag is set and saved before the dialog, so it stays
                // NOTEMPTY whether the user picks OK (returns true) or Cancel (returns false).
                if (extraData.Length > 0 && optionalData.Length == 0)
                {

                    ac.Contacts.setField(c, "PopupExtraData", "NOTEMPTY");
                    c.Update();


                    string fields = string.Format("The following information is incomplete or incorrectly filled in:\r\n\r\n{0}\r\n\r\nConfirm you wish to continue creating the selected document with incomplete or incorrect client information?", extraData);
                    DialogResult ret = MessageBox.Show(fields, "Act!", MessageBoxButtons.OKCancel, MessageBoxIcon.Warning);
                    if (ret == DialogResult.OK)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else if (optionalData.Length > 0)
                {

                    // Required gaps take precedence over optional ones: only the required list is
                    // shown, extraData is left out, and the merge is refused.
                    string fields = string.Format("The following information is incomplete or incorrectly filled in:\r\n\r\n{0}\r\n\r\nPlease complete the information and try again.", optionalData);
                    MessageBox.Show(fields, "Act!", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    ac.Contacts.setField(c, "PopupExtraData", "NOTEMPTY");
                    c.Update();

                    return false;
                }
                else
                {

                    // Nothing is missing, so PopupExtraData is cleared and a NOTEMPTY left by an
                    // earlier check does not linger.
                    ac.Contacts.setField(c, "PopupExtraData", "");
                    c.Update();
                }
            }



            return true;

        }

        /// <summary>
        /// Stamps the current time on a contact date field for each merged document whose
        /// lower-cased file name contains checklist, cc_agreement or progress_record. The keywords
        /// are tested in that order with else-if, so a name containing two of them sets only the
        /// first field. A failing setField is ignored. Does nothing unless
        /// GuardianExerciseValidation_Enabled is true.
        /// </summary>
        public static void UpdateLastMergeDates(ActClass2 ac, Act.Framework.Contacts.Contact c, List<string> documents)
        {
            if (GuardianExerciseValidation_Enabled)
            {
                bool dirty = false;
                foreach (string document in documents)
                {
                    // GetFileName drops the folder, so keywords in directory names do not count,
                    // and ToLower makes the match ignore case.
                    string filename = System.IO.Path.GetFileName(document).ToLower();

                    if (filename.Contains(("checklist")))
                    {
                        try
                        {
                            ac.Contacts.setField(c, ("Last_Checklist_Merge"), DateTime.Now);
                            dirty = true;
                        }
                        catch { }
                    }
                    else if (filename.Contains(("cc_agreement")))
                    {
                        try
                        {
                            ac.Contacts.setField(c, ("Last_CC_agreement_Merge"), DateTime.Now);
                            dirty = true;
                        }
                        catch { }
                    }
                    else if (filename.Contains(("progress_record")))
                    {
                        try
                        {
                            ac.Contacts.setField(c, ("SC_Validation_DateProgressRecord"), DateTime.Now);
                            dirty = true;
                        }
                        catch { }
                    }
                }
                // The contact is saved once, after the loop, and only if at least one field was
                // set.
                if (dirty)
                {
                    c.Update();
                }
            }
        }
        /// <summary>
        /// Maps a field name to the label shown in validation messages; every name is returned
        /// unchanged except the empty string, which gets a fixed label.
        /// </summary>
        static string GetFieldDisplayName(string c)
        {
            switch (c)
            {
                case "":
                    return "MotoDesc";
                default:
                    return c;
            }
        }

        /// <summary>
        /// Builds a spec sheet path by joining the folder returned by GetSettingFour to filename
        /// with a backslash. The settings are reloaded on every call; if that yields null, filename
        /// is returned unchanged.
        /// </summary>
        public static string TorraRio_GetSpecSheetFile(string filename)
        {
            CustomFunctionatlity.TorraRioLib = AppSettings.LoadFromFile(TorraRioLibraryPath);

            if (TorraRioLib != null)
            {
                return TorraRioLib.GetSettingFour() + @"\" + filename;
            }
            else
            {
                return filename;
            }
        }
        /// <summary>
        /// Same as TorraRio_GetSpecSheetFile, but takes the folder from GetSettingFive.
        /// </summary>
        public static string TorraRio_GetCaseStudyFile(string filename)
        {
            CustomFunctionatlity.TorraRioLib = AppSettings.LoadFromFile(TorraRioLibraryPath);

            if (TorraRioLib != null)
            {
                return TorraRioLib.GetSettingFive() + @"\" + filename;
            }
            else
            {
                return filename;
            }
        }
        /// <summary>
        /// Returns the first .dotx file in templatesFolder whose name starts with username and an
        /// underscore, e.g. user1_letter.dotx for user1, or null if there is none.
        /// Directory.GetFiles returns files in no set order, so when several match, which one is
        /// first is not fixed; a missing folder makes GetFiles throw.
        /// </summary>
        public static string TorraRio_GetUserProfileFile(string templatesFolder, string username)
        {
            string[] files = Directory.GetFiles(templatesFolder, username + "_*.dotx");
            if (files != null && files.Length > 0)
            {
                return files[0];
            }
            else
            {
                return null;
            }
        }

    }
}
