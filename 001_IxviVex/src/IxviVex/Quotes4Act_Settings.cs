/*
 * Holds the options for merging quotes to email and documents and for scheduling a follow-up
 * activity, and moves them between memory and three file formats. Load_Settings deserializes the
 * object with XmlSerializer. writeXmlConfiguration and readXmlConfiguration use a hand-built
 * Configuration element with one child per setting. The string constructor reads a line-based
 * key=value text file. The To and CC recipient lists live in memory as descriptor objects:
 * GetToFields and GetCCFields flatten them to comma-separated dotted names on write, and
 * readXmlConfiguration rebuilds them through the field lookup on the ActClass2 it is given. Every
 * loader starts from one of the two constructors, so any setting missing from a file keeps that
 * constructor's default.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using System.Windows.Forms;
using System.Xml;

using Act.Framework.ComponentModel;
using Act.Framework.MutableEntities;
using Act.Shared.Collections;
using XmlHelpers;

namespace IxviVex
{
    /// <summary>
    /// The data-contract attributes mark which properties belong to the serialized form, and the
    /// two descriptor lists are marked to be left out. writeXmlConfiguration saves their contents
    /// as the text that GetToFields and GetCCFields build.
    /// </summary>
    [DataContract]
    public class Quotes4Act_Settings
    {
        /// <summary>
        /// Defaults to true only in the text-file constructor; the parameterless constructor leaves
        /// it false.
        /// </summary>
        [DataMember]
        public bool UseCurrentRecord { get; set; }
        [DataMember]
        public bool UseCurrentLookup { get; set; }
        [DataMember]
        public bool UseCurrentSelection { get; set; }

        /// <summary>
        /// True by default only when built from a text file, as are AttachAsPDF and MergeToPDF; the
        /// parameterless constructor leaves all three false.
        /// </summary>
        [DataMember]
        public bool MergeToEmail { get; set; }
        [DataMember]
        public bool MergeToDocument { get; set; }
        [DataMember]
        public bool MergeToRelatedContacts { get; set; }

        /// <summary>
        /// Dotted field names as plain text. The text-file constructor seeds this list with
        /// "Contact.EmailAddress", while readXmlConfiguration fills only ToEmailFieldDescriptors
        /// and leaves this list empty.
        /// </summary>
        [DataMember]
        public List<string> ToEmailFields { get; set; }
        /// <summary>
        /// Holds MutableEntityFieldDescriptor or Quotes4Act_RelatedContactField objects;
        /// GetToFields writes only those two kinds and skips anything else. Both constructors
        /// create it empty, and GetToFields needs it to be non-null.
        /// </summary>
        [IgnoreDataMember]
        public List<object> ToEmailFieldDescriptors { get; set; }

        /// <summary>
        /// The constructors create this list empty, and none of the load or save methods in this
        /// class fill it.
        /// </summary>
        [DataMember]
        public List<string> CCEmailFields { get; set; }
        /// <summary>
        /// Holds the same two object kinds as the To list. readXmlConfiguration appends to it, so a
        /// CCEmailFields element that appears twice adds both sets of entries.
        /// </summary>
        [IgnoreDataMember]
        public List<object> CCEmailFieldDescriptors { get; set; }

        /// <summary>
        /// In the text-file format this takes every line that matches no known key, so the last
        /// such line wins.
        /// </summary>
        [DataMember]
        public string EmailSubject { get; set; }

        [DataMember]
        public string EmailSubject_Company { get; set; }
        [DataMember]
        public string EmailSubject_Contact { get; set; }
        [DataMember]
        public string EmailSubject_Group { get; set; }
        [DataMember]
        public string EmailSubject_Opportunity { get; set; }

        [DataMember]
        public string EmailBodyTemplate { get; set; }
        [DataMember]
        public string EmailAttachmentTemplate { get; set; }

        [DataMember]
        public bool Email_IncludeBCC { get; set; }
        [DataMember]
        public string Email_BCC { get; set; }

        [DataMember]
        public bool AttachAsPDF { get; set; }
        [DataMember]
        public bool AttachAsWord { get; set; }

        [DataMember]
        public bool MergeToPDF { get; set; }
        [DataMember]
        public bool MergeToWord { get; set; }

        [DataMember]
        public string DocumentTemplate { get; set; }

        /// <summary>
        /// Set to "PST" only by the text-file constructor; the parameterless one leaves it null.
        /// </summary>
        [DataMember]
        public string TaxType { get; set; }
        /// <summary>
        /// Defaults to 10 only when built from a text file. The parameterless constructor, which
        /// Load_Settings and readXmlConfiguration start from, leaves it at 0 until a TaxRate value
        /// is read.
        /// </summary>
        [DataMember]
        public decimal TaxRate { get; set; }

        [DataMember]
        public bool OpenDocument { get; set; }

        [DataMember]
        public bool AttachDocument { get; set; }

        /// <summary>
        /// writeXmlConfiguration replaces a null or blank value with "History" on the object itself
        /// before saving it.
        /// </summary>
        [DataMember]
        public string HistoryType { get; set; }

        [DataMember]
        public string FilenameTemplate { get; set; }

        [DataMember]
        public string FilenameTemplate_Company { get; set; }
        [DataMember]
        public string FilenameTemplate_Contact { get; set; }
        [DataMember]
        public string FilenameTemplate_Group { get; set; }
        [DataMember]
        public string FilenameTemplate_Opportunity { get; set; }

        [DataMember]
        public bool SendImmediately { get; set; }
        [DataMember]
        public bool RecordEmailHistory { get; set; }

        [DataMember]
        public bool DisplayHiddenProducts { get; set; }

        [DataMember]
        public bool AttachSelectedDocuments { get; set; }
        [DataMember]
        public string DocumentPassword { get; set; }
        [DataMember]
        public bool CombineDocuments { get; set; }

        [DataMember]
        public bool ShowFromWriteMenu { get; set; }

        /// <summary>
        /// Neither constructor creates this list, so it stays null until readXmlConfiguration finds
        /// a non-empty AdditionalAttachments element; SaveAdditionalAttachments accepts null.
        /// </summary>
        [DataMember]
        public List<string> AdditionalAttachments { get; set; }

        [DataMember]
        public bool ScheduleActivity { get; set; }

        [DataMember]
        public string ActivityType { get; set; }
        [DataMember]
        public string ActivityRegarding { get; set; }
        [DataMember]
        public string ActivityStartsIn { get; set; }
        [DataMember]
        public string ActivityDuration { get; set; }
        [DataMember]
        public string ActivityAlarm { get; set; }
        [DataMember]
        public string ActivityPriority { get; set; }
        [DataMember]
        public string ActivityLocation { get; set; }
        [DataMember]
        public string ActivityScheduledFor { get; set; }


        /// <summary>
        /// Writes each attachment path followed by a '|', the separator that readXmlConfiguration
        /// splits on; a null or empty list gives an empty string.
        /// </summary>
        public string SaveAdditionalAttachments()
        {
            // For ["a.pdf", "b.doc"] the result is "a.pdf|b.doc|". The trailing '|' does no harm,
            // because the reader splits with RemoveEmptyEntries.
            var res = new System.Text.StringBuilder();

            if (this.AdditionalAttachments != null && this.AdditionalAttachments.Count > 0)
                foreach (var item in this.AdditionalAttachments)
                    res.AppendFormat("{0}|", item);

            return res.ToString();
        }
        /// <summary>
        /// Flattens CCEmailFieldDescriptors into the comma-separated text that readXmlConfiguration
        /// parses. A plain descriptor becomes "Table.Column" and a related-contact field becomes
        /// "Relationship.Table.Column", so a plain Contact.EmailAddress plus a Spouse-related one
        /// give "Contact.EmailAddress,Spouse.Contact.EmailAddress". An empty list gives an empty
        /// string.
        /// </summary>
        public string GetCCFields()
        {
            var fields = new System.Text.StringBuilder();

            // If a related field's relationship is null, String.Format writes empty text. The
            // entry then becomes ".Table.Column", and the reader later gives it the relationship
            // "Contact".
            foreach (var item in CCEmailFieldDescriptors)
            {
                // The two-dot form of a related field is what sends it to the relationship branch
                // in the reader, while a plain field's single dot sends it to the direct lookup.
                if (item is MutableEntityFieldDescriptor)
                    fields.Append(((MutableEntityFieldDescriptor)item).TableName + "." + ((MutableEntityFieldDescriptor)item).ColumnName).Append(",");
                else if (item is Quotes4Act_RelatedContactField)
                    fields.Append(String.Format("{0}", ((Quotes4Act_RelatedContactField)item).Relationship) + "." + ((Quotes4Act_RelatedContactField)item).FieldDescriptor.TableName + "." + ((Quotes4Act_RelatedContactField)item).FieldDescriptor.ColumnName).Append(",");
            }
            // TrimEnd removes the trailing separator, since every entry appends one comma after
            // itself and no entry is empty.
            var result = fields.ToString().TrimEnd(',');
            return result;
        }
        /// <summary>
        /// Applies the same flattening as GetCCFields to ToEmailFieldDescriptors;
        /// writeXmlConfiguration stores the result in the ToEmailFields element.
        /// </summary>
        public string GetToFields()
        {
            var fields = new System.Text.StringBuilder();

            foreach (var item in ToEmailFieldDescriptors)
            {
                if (item is MutableEntityFieldDescriptor)
                    fields.Append(((MutableEntityFieldDescriptor)item).TableName + "." + ((MutableEntityFieldDescriptor)item).ColumnName).Append(",");
                else if (item is Quotes4Act_RelatedContactField)
                    fields.Append(String.Format("{0}", ((Quotes4Act_RelatedContactField)item).Relationship) + "." + ((Quotes4Act_RelatedContactField)item).FieldDescriptor.TableName + "." + ((Quotes4Act_RelatedContactField)item).FieldDescriptor.ColumnName).Append(",");
            }
            string result = fields.ToString().TrimEnd(',');
            return result;
        }
        /// <summary>
        /// Deserializes the object with XmlSerializer, which builds it through the parameterless
        /// constructor. XmlSerializer expects a root element named after the class, so a file whose
        /// root is Configuration does not deserialize here and yields the defaults.
        /// </summary>
        public static Quotes4Act_Settings Load_Settings(string FILENAME)
        {
            try
            {
                if (System.IO.File.Exists(FILENAME))
                {
                    var serializer = new System.Xml.Serialization.XmlSerializer(typeof(Quotes4Act_Settings));
                    // FileMode.Open needs an existing file, and the using block closes the stream
                    // whether Deserialize returns or throws.
                    using (var stream = new System.IO.FileStream(FILENAME, System.IO.FileMode.Open))
                        return (Quotes4Act_Settings)serializer.Deserialize(stream);
                }
            }
            catch (Exception E)
            {
                // The message carries the file name and the exception text, and goes to standard
                // error rather than to the user.
                string msg = String.Format("Error when loading settings file: {0}\n{1}", FILENAME, E.Message);
                System.Console.Error.WriteLine(msg);
            }
            // Reached both when the file is absent and after a caught exception, so callers always
            // get a usable object.
            return new Quotes4Act_Settings();
        }
        /// <summary>
        /// Writes SETTINGS as a Configuration root with one child element per setting, each named
        /// exactly as the case labels in readXmlConfiguration expect, then overwrites _FileName
        /// with the document's XML text. The reader matches elements by name, so their order here
        /// doesn't matter to it.
        /// </summary>
        public static void writeXmlConfiguration(Quotes4Act_Settings SETTINGS, string _FileName)
        {
            // Creates the target folder first so the final write has a folder to go into.
            string f = Path.GetDirectoryName(_FileName);
            if (!Directory.Exists(f))
                Directory.CreateDirectory(f);

            XmlDocument doc = new XmlDocument();
            // The root name must stay "Configuration", because readXmlConfiguration selects
            // exactly that node.
            XmlNode Configuration = doc.CreateElement("Configuration");
            doc.AppendChild(Configuration);

            // Booleans are written as bool.ToString() text, "True" or "False", which bool.TryParse
            // in the reader accepts.
            XmlDocumentWrapper.AppendElementTo(ref doc, ref Configuration, "AttachAsPDF", SETTINGS.AttachAsPDF.ToString());
            XmlDocumentWrapper.AppendElementTo(ref doc, ref Configuration, "AttachAsWord", SETTINGS.AttachAsWord.ToString());

            XmlDocumentWrapper.AppendElementTo(ref doc, ref Configuration, "AttachDocument", SETTINGS.AttachDocument.ToString());

            // Recipient lists come from the descriptor lists, not from the plain ToEmailFields and
            // CCEmailFields strings, so both descriptor lists must be non-null here.
            XmlDocumentWrapper.AppendElementTo(ref doc, ref Configuration, "CCEmailFields", SETTINGS.GetCCFields());
            XmlDocumentWrapper.AppendElementTo(ref doc, ref Configuration, "ToEmailFields", SETTINGS.GetToFields());

            XmlDocumentWrapper.AppendElementTo(ref doc, ref Configuration, "DocumentTemplate", SETTINGS.DocumentTemplate);
            XmlDocumentWrapper.AppendElementTo(ref doc, ref Configuration, "EmailAttachmentTemplate", SETTINGS.EmailAttachmentTemplate);
            XmlDocumentWrapper.AppendElementTo(ref doc, ref Configuration, "EmailBodyTemplate", SETTINGS.EmailBodyTemplate);
            XmlDocumentWrapper.AppendElementTo(ref doc, ref Configuration, "EmailSubject", SETTINGS.EmailSubject);
            XmlDocumentWrapper.AppendElementTo(ref doc, ref Configuration, "EmailSubject_Company", SETTINGS.EmailSubject_Company);
            XmlDocumentWrapper.AppendElementTo(ref doc, ref Configuration, "EmailSubject_Contact", SETTINGS.EmailSubject_Contact);
            XmlDocumentWrapper.AppendElementTo(ref doc, ref Configuration, "EmailSubject_Group", SETTINGS.EmailSubject_Group);
            XmlDocumentWrapper.AppendElementTo(ref doc, ref Configuration, "EmailSubject_Opportunity", SETTINGS.EmailSubject_Opportunity);

            XmlDocumentWrapper.AppendElementTo(ref doc, ref Configuration, "FilenameTemplate", SETTINGS.FilenameTemplate);
            XmlDocumentWrapper.AppendElementTo(ref doc, ref Configuration, "FilenameTemplate_Company", SETTINGS.FilenameTemplate_Company);
            XmlDocumentWrapper.AppendElementTo(ref doc, ref Configuration, "FilenameTemplate_Contact", SETTINGS.FilenameTemplate_Contact);
            XmlDocumentWrapper.AppendElementTo(ref doc, ref Configuration, "FilenameTemplate_Group", SETTINGS.FilenameTemplate_Group);
            XmlDocumentWrapper.AppendElementTo(ref doc, ref Configuration, "FilenameTemplate_Opportunity", SETTINGS.FilenameTemplate_Opportunity);

            // This default is written back into SETTINGS, so the caller's object changes as well
            // as the file.
            if (String.IsNullOrWhiteSpace(SETTINGS.HistoryType)) 
                SETTINGS.HistoryType = "History";
            
            XmlDocumentWrapper.AppendElementTo(ref doc, ref Configuration, "HistoryType", SETTINGS.HistoryType);

            XmlDocumentWrapper.AppendElementTo(ref doc, ref Configuration, "MergeToDocument", SETTINGS.MergeToDocument.ToString());
            XmlDocumentWrapper.AppendElementTo(ref doc, ref Configuration, "MergeToEmail", SETTINGS.MergeToEmail.ToString());
            XmlDocumentWrapper.AppendElementTo(ref doc, ref Configuration, "MergeToRelatedContacts", SETTINGS.MergeToRelatedContacts.ToString());
            XmlDocumentWrapper.AppendElementTo(ref doc, ref Configuration, "MergeToPDF", SETTINGS.MergeToPDF.ToString());
            XmlDocumentWrapper.AppendElementTo(ref doc, ref Configuration, "MergeToWord", SETTINGS.MergeToWord.ToString());
            XmlDocumentWrapper.AppendElementTo(ref doc, ref Configuration, "OpenDocument", SETTINGS.OpenDocument.ToString());
            XmlDocumentWrapper.AppendElementTo(ref doc, ref Configuration, "SendImmediately", SETTINGS.SendImmediately.ToString());
            // Written with decimal.ToString() in the current culture; readXmlConfiguration reads
            // it back through ActClass2.convert_StringToDecimal.
            XmlDocumentWrapper.AppendElementTo(ref doc, ref Configuration, "TaxRate", SETTINGS.TaxRate.ToString());
            XmlDocumentWrapper.AppendElementTo(ref doc, ref Configuration, "TaxType", SETTINGS.TaxType);
            XmlDocumentWrapper.AppendElementTo(ref doc, ref Configuration, "UseCurrentLookup", SETTINGS.UseCurrentLookup.ToString());
            XmlDocumentWrapper.AppendElementTo(ref doc, ref Configuration, "UseCurrentRecord", SETTINGS.UseCurrentRecord.ToString());
            XmlDocumentWrapper.AppendElementTo(ref doc, ref Configuration, "UseCurrentSelection", SETTINGS.UseCurrentSelection.ToString());
            XmlDocumentWrapper.AppendElementTo(ref doc, ref Configuration, "DisplayHiddenProducts", SETTINGS.DisplayHiddenProducts.ToString());

            XmlDocumentWrapper.AppendElementTo(ref doc, ref Configuration, "DocumentPassword", SETTINGS.DocumentPassword);
            XmlDocumentWrapper.AppendElementTo(ref doc, ref Configuration, "AttachSelectedDocuments", SETTINGS.AttachSelectedDocuments.ToString());
            XmlDocumentWrapper.AppendElementTo(ref doc, ref Configuration, "CombineDocuments", SETTINGS.CombineDocuments.ToString());
            XmlDocumentWrapper.AppendElementTo(ref doc, ref Configuration, "ShowFromWriteMenu", SETTINGS.ShowFromWriteMenu.ToString());


            XmlDocumentWrapper.AppendElementTo(ref doc, ref Configuration, "Email_IncludeBCC", SETTINGS.Email_IncludeBCC.ToString());
            XmlDocumentWrapper.AppendElementTo(ref doc, ref Configuration, "Email_BCC", SETTINGS.Email_BCC);

            // Uses the '|'-terminated form from SaveAdditionalAttachments, which the reader splits
            // on '|'.
            XmlDocumentWrapper.AppendElementTo(ref doc, ref Configuration, "AdditionalAttachments", SETTINGS.SaveAdditionalAttachments());

            XmlDocumentWrapper.AppendElementTo(ref doc, ref Configuration, "ScheduleActivity", SETTINGS.ScheduleActivity.ToString());
            XmlDocumentWrapper.AppendElementTo(ref doc, ref Configuration, "ActivityDuration", SETTINGS.ActivityDuration);
            XmlDocumentWrapper.AppendElementTo(ref doc, ref Configuration, "ActivityLocation", SETTINGS.ActivityLocation);
            XmlDocumentWrapper.AppendElementTo(ref doc, ref Configuration, "ActivityPriority", SETTINGS.ActivityPriority);
            XmlDocumentWrapper.AppendElementTo(ref doc, ref Configuration, "ActivityRegarding", SETTINGS.ActivityRegarding);
            XmlDocumentWrapper.AppendElementTo(ref doc, ref Configuration, "ActivityScheduledFor", SETTINGS.ActivityScheduledFor);
            XmlDocumentWrapper.AppendElementTo(ref doc, ref Configuration, "ActivityStartsIn", SETTINGS.ActivityStartsIn);
            XmlDocumentWrapper.AppendElementTo(ref doc, ref Configuration, "ActivityType", SETTINGS.ActivityType);
            XmlDocumentWrapper.AppendElementTo(ref doc, ref Configuration, "ActivityAlarm", SETTINGS.ActivityAlarm);

            FileInfo fi = new FileInfo(_FileName);
            if (!Directory.Exists(fi.DirectoryName))
                Directory.CreateDirectory(fi.DirectoryName);
            // File.WriteAllText replaces any existing file in full. OuterXml has no XML
            // declaration, because none was added to doc.
            File.WriteAllText(_FileName, doc.OuterXml);

        }
        /// <summary>
        /// Rebuilds settings from the Configuration format, using AC2 to turn saved field names
        /// back into field descriptors. It starts from the parameterless constructor's defaults, so
        /// a missing file or a missing or childless Configuration root returns those defaults. An
        /// element that is absent or fails to parse leaves its property at its default. doc.Load
        /// sits outside any try, so malformed XML throws to the caller.
        /// </summary>
        public static Quotes4Act_Settings readXmlConfiguration(ActClass2 AC2, string FILENAME)
        {
            var setting = new Quotes4Act_Settings();
            if (File.Exists(FILENAME))
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(FILENAME);
                // Selecting from the document node finds the root only when the root element is
                // named Configuration.
                var node = doc.SelectSingleNode("Configuration");
                if (node != null && node.HasChildNodes)
                {
                    // One out variable serves every bool.TryParse below. Each case assigns it to
                    // its property only when the parse succeeds, so a leftover value never carries
                    // into another setting.
                    bool nodeBool = false;
                    setting = new Quotes4Act_Settings();
                    // Elements are handled in document order and matched by name. Unknown names
                    // are ignored, and a repeated scalar element overwrites the earlier value.
                    foreach (XmlNode item in node.ChildNodes)
                    {
                        switch (item.Name)
                        {
                            case "AttachAsPDF":
                                if (bool.TryParse(item.InnerText, out nodeBool))
                                    setting.AttachAsPDF = nodeBool;
                                break;
                            case "AttachAsWord":
                                if (bool.TryParse(item.InnerText, out nodeBool))
                                    setting.AttachAsWord = nodeBool;
                                break;
                            case "AttachDocument":
                                if (bool.TryParse(item.InnerText, out nodeBool))
                                    setting.AttachDocument = nodeBool;
                                break;
                            case "CCEmailFields":
                                var data = item.InnerText;
                                if (!string.IsNullOrEmpty(data))
                                {
                                    // Both ';' and ',' separate entries and empty pieces are
                                    // dropped, so "A.B;,C.D" gives "A.B" and "C.D".
                                    var fields = data.Split(new char[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries);
                                    if (fields != null && fields.Length != 0)
                                    {
                                        foreach (var d in fields)
                                        {
                                            // An entry with two dots is a related-contact field:
                                            // the text before the first dot is the relationship
                                            // and everything after it is handed to the field
                                            // lookup, so "Spouse.Contact.EmailAddress" gives
                                            // relationship "Spouse" and column
                                            // "Contact.EmailAddress".
                                            if (d.IndexOf(".") != d.LastIndexOf("."))
                                            {
                                                // Any exception in this block, such as from the
                                                // lookup, drops only this entry; the rest of the
                                                // list still loads.
                                                try
                                                {
                                                    var tn = d.Substring(0, d.IndexOf("."));
                                                    // An entry that starts with a dot, such as
                                                    // ".Contact.EmailAddress", gets the relationship
                                                    // "Contact".
                                                    if (string.IsNullOrWhiteSpace(tn)) tn = "Contact";
                                                    // The remainder after the first dot may itself
                                                    // contain dots, as in "Contact.EmailAddress", and is
                                                    // passed whole to the lookup.
                                                    var cn = d.Substring(d.IndexOf(".") + 1);
                                                    var f = AC2.MutableEntities.getFieldDescriptor(cn);
                                                    // The label joins the relationship and the field's
                                                    // display name, so "Spouse" and a display name
                                                    // "E-mail" give "Spouse.E-mail".
                                                    setting.CCEmailFieldDescriptors.Add(new Quotes4Act_RelatedContactField() { Label = String.Format("{0}.{1}", tn, f.DisplayName), FieldDescriptor = f, Relationship = tn });
                                                }
                                                catch { }
                                            }
                                            else
                                            {
                                                // An entry with no dot at all also lands here and is
                                                // passed to the lookup as it stands.
                                                try
                                                {
                                                    // Any other entry, such as the "Table.Column" that
                                                    // GetCCFields writes for a plain field, is resolved
                                                    // as a plain field descriptor and stored as the
                                                    // descriptor itself.
                                                    var c = AC2.MutableEntities.getFieldDescriptor(d);
                                                    setting.CCEmailFieldDescriptors.Add(c);
                                                }
                                                catch { }
                                            }
                                        }
                                    }
                                }
                                break;
                            case "ToEmailFields":
                                // The data variable was declared in the CCEmailFields case; all
                                // switch sections share one scope, so it is only assigned here.
                                data = item.InnerText;
                                if (!string.IsNullOrEmpty(data))
                                {
                                    var fields = data.Split(new char[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries);
                                    if (fields != null && fields.Length != 0)
                                    {
                                        foreach (var d in fields)
                                        {
                                            // Same parsing as the CC list: with two dots, text
                                            // before the first dot is the relationship, an empty
                                            // prefix becomes "Contact", and a failed lookup drops
                                            // only that entry.
                                            if (d.IndexOf(".") != d.LastIndexOf("."))
                                            {
                                                try
                                                {
                                                    var tn = d.Substring(0, d.IndexOf("."));
                                                    if (string.IsNullOrWhiteSpace(tn)) tn = "Contact";
                                                    var cn = d.Substring(d.IndexOf(".") + 1);
                                                    var f = AC2.MutableEntities.getFieldDescriptor(cn);
                                                    setting.ToEmailFieldDescriptors.Add(new Quotes4Act_RelatedContactField() { Label = String.Format("{0}.{1}", tn, f.DisplayName), FieldDescriptor = f, Relationship = tn });
                                                }
                                                catch { }
                                            }
                                            else
                                            {
                                                try
                                                {
                                                    // As in the CC list, a failed lookup drops only this
                                                    // entry.
                                                    var c = AC2.MutableEntities.getFieldDescriptor(d);
                                                    setting.ToEmailFieldDescriptors.Add(c);
                                                }
                                                catch { }
                                            }
                                        }
                                    }
                                }
                                break;
                            case "DocumentTemplate":
                                // Text settings take the element's InnerText as is, so an empty
                                // element sets an empty string rather than leaving the property
                                // null.
                                setting.DocumentTemplate = item.InnerText;
                                break;
                            case "EmailAttachmentTemplate":
                                setting.EmailAttachmentTemplate = item.InnerText;
                                break;
                            case "EmailBodyTemplate":
                                setting.EmailBodyTemplate = item.InnerText;
                                break;
                            case "EmailSubject":
                                setting.EmailSubject = item.InnerText;
                                break;
                            case "EmailSubject_Company":
                                setting.EmailSubject_Company = item.InnerText;
                                break;
                            case "EmailSubject_Contact":
                                setting.EmailSubject_Contact = item.InnerText;
                                break;
                            case "EmailSubject_Group":
                                setting.EmailSubject_Group = item.InnerText;
                                break;
                            case "EmailSubject_Opportunity":
                                setting.EmailSubject_Opportunity = item.InnerText;
                                break;
                            case "FilenameTemplate":
                                setting.FilenameTemplate = item.InnerText;
                                break;
                            case "FilenameTemplate_Company":
                                setting.FilenameTemplate_Company = item.InnerText;
                                break;
                            case "FilenameTemplate_Contact":
                                setting.FilenameTemplate_Contact = item.InnerText;
                                break;
                            case "FilenameTemplate_Group":
                                setting.FilenameTemplate_Group = item.InnerText;
                                break;
                            case "FilenameTemplate_Opportunity":
                                setting.FilenameTemplate_Opportunity = item.InnerText;
                                break;
                            case "HistoryType":
                                // Read as stored; the "History" fallback applies only when
                                // writing.
                                setting.HistoryType = item.InnerText;
                                break;
                            case "MergeToDocument":
                                if (bool.TryParse(item.InnerText, out nodeBool))
                                    setting.MergeToDocument = nodeBool;
                                break;
                            case "MergeToEmail":
                                if (bool.TryParse(item.InnerText, out nodeBool))
                                    setting.MergeToEmail = nodeBool;
                                break;
                            case "MergeToRelatedContacts":
                                if (bool.TryParse(item.InnerText, out nodeBool))
                                    setting.MergeToRelatedContacts = nodeBool;
                                break;
                            case "DisplayHiddenProducts":
                                if (bool.TryParse(item.InnerText, out nodeBool))
                                    setting.DisplayHiddenProducts = nodeBool;
                                break;
                            case "MergeToPDF":
                                if (bool.TryParse(item.InnerText, out nodeBool))
                                    setting.MergeToPDF = nodeBool;
                                break;
                            case "MergeToWord":
                                if (bool.TryParse(item.InnerText, out nodeBool))
                                    setting.MergeToWord = nodeBool;
                                break;
                            case "OpenDocument":
                                if (bool.TryParse(item.InnerText, out nodeBool))
                                    setting.OpenDocument = nodeBool;
                                break;
                            case "SendImmediately":
                                if (bool.TryParse(item.InnerText, out nodeBool))
                                    setting.SendImmediately = nodeBool;
                                break;
                            case "TaxRate":
                                // The 10m passed here matches the TaxRate default of the text-file
                                // constructor.
                                setting.TaxRate = ActClass2.convert_StringToDecimal(item.InnerText, 10m);
                                break;
                            case "TaxType":
                                setting.TaxType = item.InnerText;
                                break;
                            case "UseCurrentLookup":
                                if (bool.TryParse(item.InnerText, out nodeBool))
                                    setting.UseCurrentLookup = nodeBool;
                                break;
                            case "UseCurrentRecord":
                                if (bool.TryParse(item.InnerText, out nodeBool))
                                    setting.UseCurrentRecord = nodeBool;
                                break;
                            case "UseCurrentSelection":
                                if (bool.TryParse(item.InnerText, out nodeBool))
                                    setting.UseCurrentSelection = nodeBool;
                                break;
                            case "AttachSelectedDocuments":
                                if (bool.TryParse(item.InnerText, out nodeBool))
                                    setting.AttachSelectedDocuments = nodeBool;
                                break;
                            case "DocumentPassword":
                                setting.DocumentPassword = item.InnerText;
                                break;
                            case "CombineDocuments":
                                if (bool.TryParse(item.InnerText, out nodeBool))
                                    setting.CombineDocuments = nodeBool;
                                break;
                            case "ShowFromWriteMenu":
                                if (bool.TryParse(item.InnerText, out nodeBool))
                                    setting.ShowFromWriteMenu = nodeBool;
                                break;
                            case "Email_IncludeBCC":
                                if (bool.TryParse(item.InnerText, out nodeBool))
                                    setting.Email_IncludeBCC = nodeBool;
                                break;
                            case "Email_BCC":
                                setting.Email_BCC = item.InnerText;
                                break;
                            case "AdditionalAttachments":
                                var att = item.InnerText;
                                // An empty element leaves AdditionalAttachments null; otherwise
                                // "a.pdf|b.doc|" gives a two-item list.
                                if (!string.IsNullOrEmpty(att))
                                    setting.AdditionalAttachments = new List<string>(att.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries));
                                break;
                            case "ScheduleActivity":
                                if (bool.TryParse(item.InnerText, out nodeBool))
                                    setting.ScheduleActivity = nodeBool;
                                break;
                            case "ActivityDuration":
                                setting.ActivityDuration = item.InnerText;
                                break;
                            case "ActivityLocation":
                                setting.ActivityLocation = item.InnerText;
                                break;
                            case "ActivityPriority":
                                setting.ActivityPriority = item.InnerText;
                                break;
                            case "ActivityRegarding":
                                setting.ActivityRegarding = item.InnerText;
                                break;
                            case "ActivityScheduledFor":
                                setting.ActivityScheduledFor = item.InnerText;
                                break;
                            case "ActivityStartsIn":
                                setting.ActivityStartsIn = item.InnerText;
                                break;
                            case "ActivityType":
                                setting.ActivityType = item.InnerText;
                                break;
                            case "ActivityAlarm":
                                setting.ActivityAlarm = item.InnerText;
                                break;
                        }
                    }
                }
            }
            // When nothing was read, this is the default object created at the start.
            return setting;
        }

        /// <summary>
        /// Defaults used by Load_Settings, through XmlSerializer and its fallback, and by
        /// readXmlConfiguration. It sets the preset activity text and empty To and CC lists. All
        /// other booleans stay false, TaxRate stays 0, and the remaining strings and
        /// AdditionalAttachments stay null.
        /// </summary>
        public Quotes4Act_Settings()
        {
            ScheduleActivity = false;
            ActivityType = "Todo";
            ActivityStartsIn = "5 Minutes";
            ActivityDuration = "0.25 hours";
            ActivityAlarm = "5 Minutes before";
            ActivityPriority = "Normal";

            // These lists must exist before GetToFields, GetCCFields or readXmlConfiguration add
            // to them or walk them.
            this.ToEmailFields = new List<string>();
            this.ToEmailFieldDescriptors = new List<object>();

            this.CCEmailFields = new List<string>();
            this.CCEmailFieldDescriptors = new List<object>();
        }
        /// <summary>
        /// Reads a line-based text format. It sets the same defaults as the parameterless
        /// constructor, plus TaxRate 10, TaxType "PST", UseCurrentRecord, MergeToEmail,
        /// AttachAsPDF, MergeToPDF and a "Contact.EmailAddress" To field. It then overlays the
        /// values found in FILENAME.
        /// </summary>
        public Quotes4Act_Settings(string FILENAME)
        {
            ScheduleActivity = false;
            ActivityType = "Todo";
            ActivityStartsIn = "5 Minutes";
            ActivityDuration = "0.25 hours";
            ActivityAlarm = "5 Minutes before";
            ActivityPriority = "Normal";

            this.ToEmailFields = new List<string>();
            this.ToEmailFieldDescriptors = new List<object>();

            this.CCEmailFields = new List<string>();
            this.CCEmailFieldDescriptors = new List<object>();

            this.TaxRate = 10m;
            this.TaxType = "PST";

            this.UseCurrentRecord = true;

            this.MergeToEmail = true;
            this.AttachAsPDF = true;
            this.MergeToPDF = true;

            // Only the plain-text list is seeded; ToEmailFieldDescriptors stays empty, so
            // GetToFields on this object returns an empty string.
            this.ToEmailFields.Add("Contact.EmailAddress");

            // Any exception, such as from a missing or unreadable file, is swallowed, and the
            // object keeps the defaults set above.
            try
            {
                var lines = System.IO.File.ReadAllLines(FILENAME);
                String[] SETTING = null;
                foreach (var Line in lines)
                {
                    // Checked first, so a '#' line never reaches the catch-all that sets
                    // EmailSubject.
                    if (Line.StartsWith("#"))
                        continue;
                    if (Line.StartsWith("HistoryType="))
                    {
                        // "HistoryType=" is 12 characters long, so the value starts at index 12,
                        // and a line with nothing after the '=' is ignored.
                        if (Line.Length > 12)
                            this.HistoryType = Line.Substring(12);
                    }
                    else if (Line.StartsWith("EmailSubject_Contact="))
                    {
                        // Splitting into at most two parts keeps any later '=' in the value, so
                        // "EmailSubject_Contact=Quote a=b" gives "Quote a=b".
                        SETTING = Line.Split(new char[] { '=' }, 2);
                        // A key with nothing after the '=' yields an empty second part and sets an
                        // empty string.
                        if (SETTING.Length > 1)
                            this.EmailSubject_Contact = SETTING[1];
                    }
                    else if (Line.StartsWith("EmailSubject_Company="))
                    {
                        SETTING = Line.Split(new char[] { '=' }, 2);
                        if (SETTING.Length > 1)
                            this.EmailSubject_Company = SETTING[1];
                    }
                    else if (Line.StartsWith("EmailSubject_Group="))
                    {
                        SETTING = Line.Split(new char[] { '=' }, 2);
                        if (SETTING.Length > 1)
                            this.EmailSubject_Group = SETTING[1];
                    }
                    else if (Line.StartsWith("EmailSubject_Opportunity="))
                    {
                        SETTING = Line.Split(new char[] { '=' }, 2);
                        if (SETTING.Length > 1)
                            this.EmailSubject_Opportunity = SETTING[1];
                    }
                    else if (Line.StartsWith("FilenameTemplate_Contact="))
                    {
                        SETTING = Line.Split(new char[] { '=' }, 2);
                        if (SETTING.Length > 1)
                            this.FilenameTemplate_Contact = SETTING[1];
                    }
                    else if (Line.StartsWith("FilenameTemplate_Company="))
                    {
                        SETTING = Line.Split(new char[] { '=' }, 2);
                        if (SETTING.Length > 1)
                            this.FilenameTemplate_Company = SETTING[1];
                    }
                    else if (Line.StartsWith("FilenameTemplate_Group="))
                    {
                        SETTING = Line.Split(new char[] { '=' }, 2);
                        if (SETTING.Length > 1)
                            this.FilenameTemplate_Group = SETTING[1];
                    }
                    else if (Line.StartsWith("FilenameTemplate_Opportunity="))
                    {
                        SETTING = Line.Split(new char[] { '=' }, 2);
                        if (SETTING.Length > 1)
                            this.FilenameTemplate_Opportunity = SETTING[1];
                    }
                    else if (Line.StartsWith("TaxRate=") || Line.StartsWith("Tax="))
                    {
                        // Both "TaxRate=" and the shorter "Tax=" key set the rate.
                        SETTING = Line.Split(new char[] { '=' }, 2);
                        if (SETTING.Length > 1)
                        {
                            decimal f;
                            // Parsed in the current culture. Text that doesn't parse leaves the
                            // rate at 10, or at the last value that did parse.
                            if (decimal.TryParse(SETTING[1], out f))
                                this.TaxRate = f;
                        }
                    }
                    else
                    {
                        // Every other line, blank ones included, is stored whole as the subject,
                        // so the last unmatched line in the file wins.
                        this.EmailSubject = Line;
                    }
                }
            }
            catch{ }
        }



    }
}
