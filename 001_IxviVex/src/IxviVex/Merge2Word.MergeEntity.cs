/*
 * Runs one mail-merge pass for a master record. It logs the requested mode, shows the merge
 * dialog, then loops over the records the dialog returns, producing merged documents, combined
 * PDFs or emails for each. When the dialog fills FenlaVia_InvoicingRecords, each
 * FenlaVia_MergeRecord goes through the record-based helper overloads; otherwise each
 * Merge_Records entry goes through overloads that take contact, company, group, opportunity and
 * custom entity separately. One WordClass instance, OpenWordDocument, is passed by ref through
 * doMerge, createFilename and the send helpers, so it is reused across records and closed once at
 * the end. Paths of individually saved files collect in olderversions, which drive the later
 * desktop save, deletion or opening.
 */
using Act.Framework.Companies;
using Act.Framework.Contacts;
using Act.Framework.CustomEntities;
using Act.Framework.Groups;
using Act.Framework.Histories;
using Act.Framework.MutableEntities;
using Act.Framework.Opportunities;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace IxviVex
{
    public partial class Merge2Word
    {	//----------------------------------------------------------------------
		/// <summary>
		/// NoInlining stops the JIT from inlining Merge into its caller, so Merge always runs as
		/// its own method call.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void Merge(MutableEntity MASTER_RECORD, Quotes4Act_Settings SETTINGS)
        {	//------------------------------------------------------------------
            // currentEntity is set before anything else because the validation step below reads it
            // rather than MASTER_RECORD.
            currentEntity = MASTER_RECORD;
            CompanyList companyList = null;
            ContactList contactList = null;
            GroupList groupList = null;
            OpportunityList opportunityList = null;
            // The current user's contact is passed as skipToUser into every doMerge and
            // doMerge_HTML call for every record.
            Contact skipToUser = framework.CurrentUser.Contact;
            string TraceSummary = null;
            WordClass OpenWordDocument;
            // showDocument first means "settings were supplied" and is then reused to hold
            // MergeToDocument. With null SETTINGS the else branch below logs a fixed message
            // without a record type.
            bool showDocument = SETTINGS != null;
            if (showDocument)
            {
                showDocument = SETTINGS.MergeToDocument;

                if (showDocument)
                {
                    // TraceSummary only labels the log line. It chooses between the PDF and
                    // non-PDF labels when merging to a document.
                    if (SETTINGS.MergeToPDF)
                        TraceSummary = StringDecoder.Strings.Decode(97246);
                    else
                        TraceSummary = StringDecoder.Strings.Decode(97256);
                }
                else if (SETTINGS.MergeToEmail)
                {
                    // The email label is used only when MergeToDocument is off. If neither
                    // document nor email is set, TraceSummary stays null and string.Format writes
                    // nothing in its place.
                    TraceSummary = StringDecoder.Strings.Decode(97268);
                }

                // This assignment runs after the document/email choice, so MergeToRelatedContacts
                // overrides both labels. For example, MergeToDocument and MergeToRelatedContacts
                // both true logs the 97282 label, not the document one.
                if (SETTINGS.MergeToRelatedContacts)
                {
                    TraceSummary = StringDecoder.Strings.Decode(97282);
                }
                // The log line pairs the mode label with the runtime type of the master record.
                WriteLog(string.Format(StringDecoder.Strings.Decode(97318), TraceSummary,
                    MASTER_RECORD.GetType()));
            }
            else
            {
                // A null SETTINGS means the preferences are loaded from files further down rather
                // than passed in.
                WriteLog(StringDecoder.Strings.Decode(97368));
            }

            // OpenWordDocument starts null. It is later created either inside doMerge through its
            // ref parameter or by the explicit WordClass constructor in the attachment loops.
            OpenWordDocument = null;

            //----------------------------------
            try
            {	//------------------------------
                // The progress bar is requested from the dialog only when the caller supplied
                // SETTINGS.
                bool showProgressBar = false;
                // The first preferences come from a plugins settings file. They are used here
                // mainly to resolve the history type before preferences is replaced further down.
                Quotes4Act_Settings preferences = new Quotes4Act_Settings(actContext.getPluginsFileName(StringDecoder.Strings.Decode(97390)));
                HistoryType historyType = null;

                // The history type is taken from the plugins-file preferences, not from SETTINGS
                // or the dialog result, so it is fixed before preferences changes.
                if (preferences != null)
                    historyType = actContext.Histories.get_HistoryType(preferences.HistoryType);


                //--------------------------------------------
                if (SETTINGS == null)
                {   //----------------------------------------

                    // Without caller settings, a per-database XML file in app data, named from the
                    // current database, replaces the plugins-file preferences. If that file is
                    // missing, the plugins-file values stay in use.
                    string DATA_filePath = ActClass2.getAppDataFileName(string.Format(StringDecoder.Strings.Decode(97442), actContext.Framework.CurrentDatabase));
                    if (File.Exists(DATA_filePath))
                    {
                        // readXmlConfiguration returns a fresh settings object, so none of the
                        // plugins-file values carry over.
                        preferences = Quotes4Act_Settings.readXmlConfiguration(actContext, DATA_filePath);
                    }

                }
                else
                {
                    // The caller's settings object is used directly as the starting preferences
                    // for the dialog.
                    preferences = SETTINGS;
                    showProgressBar = true;
                }

                //--------------------------------------------
                frmMailMerge2 mailmerge;
                // A CustomSubEntity master record goes to the constructor that takes the entity.
                // All other record types get the constructor without it. Both receive the
                // documentAttachment and relatedContacts members as they are.
                if (MASTER_RECORD is CustomSubEntity)
                    mailmerge = new frmMailMerge2((CustomSubEntity)MASTER_RECORD, actContext, preferences, this, showProgressBar, documentAttachment, relatedContacts);
                else
                    mailmerge = new frmMailMerge2(actContext, preferences, this, showProgressBar, documentAttachment, relatedContacts);
                // Cancelling the dialog ends the merge before any record is touched. The finally
                // block still closes the log.
                if (mailmerge.ShowDialog() == DialogResult.Cancel)
                    return;

                // From here on every decision uses the settings the user confirmed in the dialog,
                // not the ones passed in or loaded from file.
                preferences = mailmerge.Settings;

                //-----------------------------------------------------------
                taxRate = preferences.TaxRate;
                // taxRate and taxType are not locals. They are set from the dialog's settings
                // before any record is merged, and taxRate is assigned again from the same object
                // further down.
                taxType = preferences.TaxType;

                //-----------------------------------------
                if (CustomFunctionatlity.GuardianExerciseValidation_Enabled)
                {
                    // Validation runs only when the custom flag is on and the master record is a
                    // Contact. Each enabled output is checked against its own template: the
                    // document template for document mode and the attachment template for email
                    // mode.
                    if (currentEntity is Contact)
                    { 
                        // A failed check returns before any record is merged, so a single invalid
                        // template cancels the whole run.
                        if (preferences.MergeToDocument && !CustomFunctionatlity.ValidateData(actContext, preferences.DocumentTemplate, (currentEntity as Contact)))
                            return;
                        if (preferences.MergeToEmail && !CustomFunctionatlity.ValidateData(actContext, preferences.EmailAttachmentTemplate, (currentEntity as Contact)))
                            return;
                    }
                }
                //------------------------------------------------------------
                List<string> olderversions = new List<string>();
                // If no history type was found from the plugins-file name, a default type is
                // looked up by a decoded name and preferences.HistoryType is set from a separately
                // decoded string.
                if (historyType == null)
                {
                    historyType = actContext.Histories.get_HistoryType(StringDecoder.Strings.Decode(97492));
                    preferences.HistoryType = StringDecoder.Strings.Decode(97528);
                }
                // These two values are captured now and read only after both merge loops, when
                // deciding whether to open the saved documents.
                bool mergetoEmail = preferences.MergeToEmail;
                bool openAfter = preferences.OpenDocument;
                taxRate = preferences.TaxRate;


                //-------------------------------------------------------------

                companyList = mailmerge.SelectedCompanies;
                contactList = mailmerge.SelectedContacts;
                groupList = mailmerge.SelectedGroups;
                opportunityList = mailmerge.SelectedOpportunities;
                // The opportunity amount field descriptor goes into the amountField member. Any
                // failure to fetch it leaves amountField null instead of aborting the merge.
                try
                {
                    amountField = actContext.Opportunities.getFieldDescriptor(StringDecoder.Strings.Decode(97564), true);
                }
                catch { amountField = null; }

                // The flag turns true whenever a merged document is left visible for the user. The
                // cleanup after the loops then skips closing OpenWordDocument.
                bool OBSOLETE_enableFIELDSDocumentation = false;

                // The dialog fills FenlaVia_InvoicingRecords only for the invoicing merge type. A
                // non-null value selects this branch, and the opportunity branch below is skipped
                // entirely.
                if (mailmerge.FenlaVia_InvoicingRecords != null)
                {//------ FenlaVia_InvoicingRecords is not null ---------------
                 //
                 //  If this variable is populated, the user request an InvoicingMergeType
                 //  Otherwise, we are using an OpportunityMerge Type
                    Dictionary<string, FenlaVia_MergeRecord> mergeRecords = mailmerge.FenlaVia_InvoicingRecords;
                    // The count falls back to 0 for a null dictionary, although the branch
                    // condition already ensures it is not null.
                    WriteLog(string.Format(StringDecoder.Strings.Decode(97582), mergeRecords == null ? 0 : mergeRecords.Count()));
                    // newpdf exists only when CombineDocuments is set. In document mode it
                    // collects the pages of every record's PDF for a single save after the loop.
                    PdfDocument newpdf = preferences.CombineDocuments ? new PdfDocument() : null;

                    //------------------------------------------
                    foreach (FenlaVia_MergeRecord mergeRecord in mergeRecords.Values)
                    {	//--------------------------------------

                        // desc stays empty in this branch and is passed as the description to
                        // every createFilename call.
                        string desc = "";
                        // The template path is expanded per record, so different records can pick
                        // different template files. An empty setting yields "", which is then
                        // passed to doMerge as it is.
                        string templatefile = string.IsNullOrEmpty(preferences.DocumentTemplate) ? "" : ExpandTemplatePath(preferences.DocumentTemplate, mergeRecord);
                        int copycount = 0;
                        // MergeToFile yields the output name and, through copycount, a count that
                        // is forwarded into every doMerge call for this record. PDF output is
                        // requested when either MergeToPDF or AttachAsPDF is set.
                        string file = MergeToFile(mergeRecord, templatefile, preferences.MergeToPDF || preferences.AttachAsPDF, preferences.FilenameTemplate, out copycount, "");
                        WriteLog(string.Format(StringDecoder.Strings.Decode(97646), file));

                        //---------------------------------
                        string docPassword = string.IsNullOrWhiteSpace(preferences.DocumentPassword) ? "" :
                            MergeTemplateText(preferences.DocumentPassword, "", null, mergeRecord.Payer, null, null, null, "");
                        // docPassword is itself a template merged against the record's Payer, so
                        // each record can get its own password, and a blank setting gives "".
                        // Document mode takes priority here: when MergeToDocument is set, the
                        // email options are not acted on for this record.
                        if (preferences.MergeToDocument)
                        {
                            WriteLog(string.Format(StringDecoder.Strings.Decode(97676), templatefile));
                            // doMerge fills OpenWordDocument through its ref parameter. A false
                            // result skips saving for this record but does not stop the loop.
                            if (doMerge(templatefile, skipToUser, mergeRecord, preferences.MergeToEmail, preferences.DisplayHiddenProducts, ref OpenWordDocument, copycount))
                            {
                                // There are three outcomes after a successful merge: save and
                                // attach on its own, save as PDF and append to newpdf, or leave
                                // the document visible to the user.
                                if (preferences.AttachDocument && !preferences.CombineDocuments)
                                {
                                    WriteLog(string.Format(StringDecoder.Strings.Decode(97724), templatefile));
                                    // createFilename saves the open document and returns the saved
                                    // path. The path is kept in olderversions so it can be opened
                                    // after the loop.
                                    var docno = createFilename(ref OpenWordDocument, mergeRecord, templatefile, preferences.AttachDocument, historyType, preferences.MergeToPDF, preferences.OpenDocument, preferences.FilenameTemplate, docPassword, "", desc, true);
                                    olderversions.Add(docno);
                                    WriteLog(string.Format(StringDecoder.Strings.Decode(97754), docno));
                                }
                                else if (preferences.CombineDocuments)
                                {
                                    // For combining, the file is always saved as PDF (the sixth
                                    // argument is true) with attaching turned off, so there is a
                                    // file on disk to read pages from.
                                    var docno = createFilename(ref OpenWordDocument, mergeRecord, templatefile, false, historyType, true, preferences.OpenDocument, preferences.FilenameTemplate, docPassword, "", desc, false);
                                    // load document and append
                                    PdfDocument currentpdf = PdfReader.Open(docno, PdfDocumentOpenMode.Import);
                                    newpdf.Version = currentpdf.Version;
                                    foreach (PdfPage currentpage in currentpdf.Pages)
                                        newpdf.AddPage(currentpage);
                                    // Per-record PDFs are kept in olderversions so the block after
                                    // the loop can delete them once the combined file is saved.
                                    olderversions.Add(docno);
                                }
                                else
                                {
                                    // With neither attaching nor combining, the merged document is
                                    // shown, and the flag keeps it from being closed at the end.
                                    OpenWordDocument.setVisible(true);
                                    OBSOLETE_enableFIELDSDocumentation = true;
                                }
                            }
                        }
                        //--------------------------------
                        else if (preferences.MergeToEmail || preferences.MergeToRelatedContacts)
                        {   //----------------------------

                            // docNames collects every path to attach to this record's email.
                            // FIRSTATTACHED_order stays "" unless stitched files produce a
                            // combined PDF.
                            List<string> docNames = new List<string>();
                            string FIRSTATTACHED_order = "";
                            if (preferences.AttachSelectedDocuments)
                            {
                                // The host UI returns both selected documents and plain file paths
                                // (through the out list), filtered by five decoded strings.
                                List<string> attachedDocuments = actContext.UserInterface.GetSelectedDocuments(new List<string>() { StringDecoder.Strings.Decode(97778), StringDecoder.Strings.Decode(97790), StringDecoder.Strings.Decode(97804), StringDecoder.Strings.Decode(97816), StringDecoder.Strings.Decode(97830) }, out List<string> filesDocuments);
                                // The whole attachment block is skipped when both lists are empty,
                                // so no progress form is created in that case.
                                if (attachedDocuments.Count > 0 || filesDocuments.Count > 0)
                                {
                                    WriteLog(string.Format(StringDecoder.Strings.Decode(97842), attachedDocuments.Count));

                                    // The ordering dialog appears only when there are two or more
                                    // files. Cancelling it returns from Merge, which abandons this
                                    // and all remaining records, while the finally block still
                                    // closes the log.
                                    if (filesDocuments.Count > 1)
                                    {
                                        WriteLog(string.Format(StringDecoder.Strings.Decode(97916), filesDocuments.Count));

                                        FileOrder Files = new FileOrder(filesDocuments);
                                        if (Files.ShowDialog() == DialogResult.OK)
                                        {
                                            filesDocuments = Files.ordered_files;
                                        }
                                        else
                                        {
                                            WriteLog(StringDecoder.Strings.Decode(98000));
                                            return;
                                        }
                                    }

                                    //-------------------------------------------------
                                    var progress = new ProgressForm(StringDecoder.Strings.Decode(98034), "",
                                        attachedDocuments.Count);
                                    // The progress form is shown and refreshed right away so it
                                    // paints before the per-file work blocks the UI thread.
                                    progress.Show();
                                    progress.Refresh();

                                    //-------------------------------------------------
                                    List<string> documentStitch = new List<string>();

                                    // Selected documents are attached unchanged and come first in
                                    // the attachment order.
                                    if (attachedDocuments.Count > 0) docNames.AddRange(attachedDocuments);

                                    //-------------------------------------------
                                    foreach (string uploadFile in filesDocuments)
                                    {
                                        // Each file advances the progress form by one step,
                                        // labelled with its path.
                                        progress.stepprogresbar(uploadFile);
                                        WriteLog(string.Format(StringDecoder.Strings.Decode(98110), uploadFile));
                                        // When AttachAsPDF is set and the file ends with one of
                                        // four decoded suffixes, the file is opened and saved
                                        // again as PDF. Every other file is used as it is.
                                        if (preferences.AttachAsPDF && (uploadFile.EndsWith(StringDecoder.Strings.Decode(98158), StringComparison.CurrentCultureIgnoreCase) ||
                                            uploadFile.EndsWith(StringDecoder.Strings.Decode(98170), StringComparison.CurrentCultureIgnoreCase) ||
                                            uploadFile.EndsWith(StringDecoder.Strings.Decode(98182), StringComparison.CurrentCultureIgnoreCase) ||
                                            uploadFile.EndsWith(StringDecoder.Strings.Decode(98196), StringComparison.CurrentCultureIgnoreCase)))
                                        {
                                            // The single WordClass instance is created on first
                                            // use and reused by Open for later files, so only one
                                            // instance serves the whole run.
                                            if (OpenWordDocument == null)
                                            {
                                                WriteLog(StringDecoder.Strings.Decode(98210));
                                                OpenWordDocument = new WordClass(uploadFile, true, false, true);
                                                WriteLog(StringDecoder.Strings.Decode(98260));
                                            }
                                            else
                                            {
                                                WriteLog(StringDecoder.Strings.Decode(98296));
                                                OpenWordDocument.Open(uploadFile, true, false, true);
                                                WriteLog(StringDecoder.Strings.Decode(98358));
                                            }
                                            OpenWordDocument.setVisible(true);
                                            //-----------------------------------
                                            string tempFilename = actContext.getTempFileName(StringDecoder.Strings.Decode(98394));

                                            // The conversion saves as PDF, without attaching or
                                            // opening, using a temp name as the filename template.
                                            // The password is left out when combining, because the
                                            // combined file is encrypted once after stitching.
                                            var res = createFilename(ref OpenWordDocument, mergeRecord, uploadFile, false, historyType, true, false,
                                                tempFilename, preferences.CombineDocuments ? "" : docPassword, "", desc, false);

                                            WriteLog(string.Format(StringDecoder.Strings.Decode(98428), res));

                                            // A converted file either joins the stitch list or is
                                            // attached on its own.
                                            if (preferences.CombineDocuments)
                                            {
                                                documentStitch.Add(res);
                                            }
                                            else
                                            {
                                                docNames.Add(res);
                                            }
                                        }
                                        else
                                        {
                                            // Unconverted files ending with the decoded suffix
                                            // join the stitch list when combining. All other files
                                            // are attached unchanged.
                                            if (preferences.CombineDocuments && uploadFile.EndsWith(StringDecoder.Strings.Decode(98458), StringComparison.CurrentCultureIgnoreCase))
                                            {
                                                documentStitch.Add(uploadFile);
                                            }
                                            else
                                            {
                                                docNames.Add(uploadFile);
                                            }
                                        }
                                    }
                                    // Stitching happens only when combining and at least one file
                                    // qualified. It fills a fresh PdfDocument held in the same
                                    // newpdf variable that the desktop save after the loop checks.
                                    if (preferences.CombineDocuments && documentStitch.Count > 0)
                                    {
                                        WriteLog(string.Format(StringDecoder.Strings.Decode(98470), documentStitch.Count));

                                        //-------------------------------------------------
                                        newpdf = new PdfDocument();
                                        // Pages are copied in list order, so the order chosen in
                                        // the ordering dialog is also the page order of the
                                        // combined file.
                                        foreach (string docItem in documentStitch)
                                        {
                                            PdfDocument currentpdf = PdfReader.Open(docItem, PdfDocumentOpenMode.Import);
                                            newpdf.Version = currentpdf.Version;
                                            foreach (PdfPage currentpage in currentpdf.Pages)
                                                newpdf.AddPage(currentpage);
                                            WriteLog(string.Format(StringDecoder.Strings.Decode(98514), docItem));
                                        }
                                        //-------------------------------------------------
                                        int FIRSTATTACHED_start = 1;
                                        // With a blank FilenameTemplate, the combined file keeps
                                        // the first stitched file's name inside a new temp folder
                                        // named by a 32-digit GUID, for example
                                        // <temp>\<guid>\Quote.pdf. Otherwise MergeToFile builds
                                        // the name from the template and the list of stitched
                                        // names.
                                        string FIRSTATTACHED = string.IsNullOrWhiteSpace(preferences.FilenameTemplate) ?
                                            Path.Combine(Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName, Path.GetFileName(documentStitch[0])) :
                                            MergeToFile(mergeRecord, preferences.FilenameTemplate, true, preferences.FilenameTemplate, out FIRSTATTACHED_start, BuildAttachmentNames(documentStitch));
                                        // The file must be saved before EncryptPdf, because
                                        // EncryptPdf works on the path, not on the in-memory
                                        // document.
                                        newpdf.Save(FIRSTATTACHED);
                                        WriteLog(string.Format(StringDecoder.Strings.Decode(98540), FIRSTATTACHED));
                                        //---------------------------------------------
                                        if (!string.IsNullOrWhiteSpace(docPassword))
                                        {
                                            WriteLog(StringDecoder.Strings.Decode(98588));
                                            // Only the combined file is password protected here,
                                            // matching the empty password given to each converted
                                            // part.
                                            EncryptPdf(FIRSTATTACHED, docPassword);
                                            WriteLog(StringDecoder.Strings.Decode(98624));
                                        }
                                        //---------------------------------------------

                                        docNames.Add(FIRSTATTACHED);

                                        // The same stitched-name list is passed to the send call
                                        // as FIRSTATTACHED_order alongside the combined
                                        // attachment.
                                        FIRSTATTACHED_order = BuildAttachmentNames(documentStitch);
                                    }

                                    // The progress form is closed inside this block because it is
                                    // only created here.
                                    progress.Close();
                                }
                            }

                            // Additional attachments are appended after the selected, converted
                            // and combined files. The merged attachment template, if any, is added
                            // last.
                            if (preferences.AdditionalAttachments != null && preferences.AdditionalAttachments.Count > 0)
                            {
                                docNames.AddRange(preferences.AdditionalAttachments);
                            }

                            // Both email templates are expanded per record. An empty setting gives
                            // "", which the File.Exists checks below then skip.
                            string attachmenttemplate = string.IsNullOrEmpty(preferences.EmailAttachmentTemplate) ? "" : ExpandTemplatePath(preferences.EmailAttachmentTemplate, mergeRecord);
                            string emailtemplate = string.IsNullOrEmpty(preferences.EmailBodyTemplate) ? "" : ExpandTemplatePath(preferences.EmailBodyTemplate, mergeRecord);

                            // The attachment template is merged only when it resolves to an
                            // existing file. Its saved output, as PDF when AttachAsPDF is set,
                            // becomes the last attachment.
                            if (!string.IsNullOrWhiteSpace(attachmenttemplate) && File.Exists(attachmenttemplate))
                            {
                                WriteLog(string.Format(StringDecoder.Strings.Decode(98674), attachmenttemplate));
                                if (doMerge(attachmenttemplate, skipToUser, mergeRecord, preferences.MergeToEmail, preferences.DisplayHiddenProducts, ref OpenWordDocument, copycount))
                                {
                                    WriteLog(StringDecoder.Strings.Decode(98726));
                                    docNames.Add(createFilename(ref OpenWordDocument, mergeRecord, attachmenttemplate, preferences.AttachDocument, historyType, preferences.AttachAsPDF, preferences.OpenDocument, preferences.FilenameTemplate, docPassword, "", desc, true));
                                }
                            }

                            // A missing or blank body template does not stop the email: the else
                            // branch below still sends it with the collected attachments.
                            if (!string.IsNullOrWhiteSpace(emailtemplate) && File.Exists(emailtemplate))
                            {
                                // The suffix test reads the raw EmailBodyTemplate setting, not the
                                // expanded path, to choose between the HTML route and the document
                                // route.
                                if (preferences.EmailBodyTemplate.EndsWith(StringDecoder.Strings.Decode(98764), StringComparison.CurrentCultureIgnoreCase) ||
                                    preferences.EmailBodyTemplate.EndsWith(StringDecoder.Strings.Decode(98778), StringComparison.CurrentCultureIgnoreCase))
                                {

                                    WriteLog(string.Format(StringDecoder.Strings.Decode(98790), emailtemplate));
                                    // doMerge_HTML produces the body text and a list of embedded
                                    // images for SendMergedEmail. The second argument is the
                                    // attachment template path when one is set, otherwise the body
                                    // template path.
                                    if (doMerge_HTML(emailtemplate, skipToUser, mergeRecord,
                                        preferences.DisplayHiddenProducts, out string messagebody, out List<ActClass_Outlook_EmbeddedItem> images, copycount))
                                    {
                                        //-----------------------------------------
                                        SendMergedEmail(preferences.EmailSubject,
                                            string.IsNullOrEmpty(attachmenttemplate) ? emailtemplate : attachmenttemplate,
                                            messagebody, docNames, mergeRecord, ref OpenWordDocument, null, null,
                                            preferences.ToEmailFieldDescriptors.ToArray(),
                                            preferences.CCEmailFieldDescriptors.ToArray(),
                                            preferences.Email_IncludeBCC ? preferences.Email_BCC : "",
                                            preferences.SendImmediately, images,
                                            FIRSTATTACHED_order);
                                    }
                                }
                                else
                                {
                                    WriteLog(string.Format(StringDecoder.Strings.Decode(98868), emailtemplate));
                                    // For a non-HTML body template, the body is merged into
                                    // OpenWordDocument, and SendMergedEmailWithHtml then sends
                                    // from that open document. BCC is passed only when
                                    // Email_IncludeBCC is set.
                                    if (doMerge(emailtemplate, skipToUser, mergeRecord, preferences.MergeToEmail, preferences.DisplayHiddenProducts, ref OpenWordDocument, copycount))
                                    {
                                        // Send in the message that is open and the filenames that will be attached 
                                        SendMergedEmailWithHtml(
                                            preferences.EmailSubject,
                                            (string.IsNullOrEmpty(attachmenttemplate) ? emailtemplate : attachmenttemplate), docNames, mergeRecord,
                                            ref OpenWordDocument, null, null,
                                            preferences.ToEmailFieldDescriptors.ToArray(),
                                            preferences.CCEmailFieldDescriptors.ToArray(),
                                            preferences.Email_IncludeBCC ? preferences.Email_BCC : "",
                                            preferences.SendImmediately,
                                            FIRSTATTACHED_order);
                                    }
                                }
                            }
                            else
                            {
                                // Without a usable body template, the email is still sent with
                                // docNames and an empty or missing template path.
                                SendMergedEmailWithHtml(
                                    preferences.EmailSubject,
                                    (string.IsNullOrEmpty(attachmenttemplate) ? emailtemplate : attachmenttemplate), docNames, mergeRecord,
                                    ref OpenWordDocument, null, null,
                                    preferences.ToEmailFieldDescriptors.ToArray(),
                                    preferences.CCEmailFieldDescriptors.ToArray(),
                                    preferences.Email_IncludeBCC ? preferences.Email_BCC : "",
                                    preferences.SendImmediately, FIRSTATTACHED_order);
                            }
                        }
                    }
                    //------------------------------------------------

                    //----------------------------
                    if (preferences.CombineDocuments && newpdf != null)
                    {
                        // After all records, the combined PDF goes to a desktop file whose name is
                        // built from today's date. Every per-record file is then deleted, and a
                        // failed delete is ignored.
                        string FILENAME = actContext.getDesktopFileName(string.Format(StringDecoder.Strings.Decode(98946), DateTime.Today));
                        newpdf.Save(FILENAME);
                        foreach (string file in olderversions)
                        {
                            try
                            {
                                File.Delete(file);
                            }
                            catch { }
                        }
                        // Clearing the list means the open-after step at the end opens nothing.
                        // The combined file is opened here instead when OpenDocument is set.
                        olderversions.Clear();
                        if (preferences.OpenDocument)
                            ActClass2.open_File_WithDefaultApplication(FILENAME);
                    }
                }
                else
                {//------ FenlaVia_InvoicingRecords is null -------------------  Opportunity Merge Record List used.
                    //
                    //  Opportunity Merge Records Used
                    //
                    List<Merge_Records> mergeRecords = mailmerge.MergeRecords;
                    // This branch handles the dialog's Merge_Records list. Unlike the invoicing
                    // branch, it has no desktop combine step, and it schedules an activity for
                    // each record when ScheduleActivity is set.
                    WriteLog(string.Format(StringDecoder.Strings.Decode(98986), mergeRecords == null ? 0 : mergeRecords.Count()));

                    //---------------------------
                    foreach (Merge_Records mergeRecord in mergeRecords)
                    {
                        // CONTACT_NAME is used in the log and as the description for every
                        // createFilename call in this branch.
                        string CONTACT_NAME = GetCopyTo(mergeRecord.CONTACT, preferences);
                        WriteLog(string.Format(StringDecoder.Strings.Decode(99050), CONTACT_NAME));

                        //---------------------------------
                        string templatefile = string.IsNullOrEmpty(preferences.DocumentTemplate) ? "" :
                            MergeFilePathText(preferences.DocumentTemplate, mergeRecord.CONTACT,
                            mergeRecord.COMPANY, mergeRecord.GROUP,
                            mergeRecord.OPPORTUNITY, null);

                        int copycount = 0;
                        // GenerateOutputName plays the role MergeToFile plays above: it produces
                        // the name and the copycount that is passed to doMerge.
                        string file = GenerateOutputName(mergeRecord, templatefile, preferences.MergeToPDF || preferences.AttachAsPDF,
                            preferences.FilenameTemplate, out copycount, "");
                        WriteLog(string.Format(StringDecoder.Strings.Decode(99076), file));

                        //---------------------------------
                        string docPassword = string.IsNullOrWhiteSpace(preferences.DocumentPassword) ? "" :
                            MergeTemplateText(preferences.DocumentPassword, "",
                             mergeRecord.CONTACT, mergeRecord.COMPANY, mergeRecord.GROUP,
                             mergeRecord.OPPORTUNITY, null, "");

                        // As in the invoicing branch, document mode takes priority and the email
                        // options are ignored for the record.
                        if (preferences.MergeToDocument)
                        {
                            WriteLog(string.Format(StringDecoder.Strings.Decode(99106), templatefile));
                            // This doMerge overload receives the record's entities separately,
                            // including the custom entity, instead of a single record object.
                            if (doMerge(templatefile, skipToUser, mergeRecord.CONTACT,
                                mergeRecord.COMPANY, mergeRecord.GROUP,
                                mergeRecord.OPPORTUNITY, mergeRecord.CUSTOMENTITY,
                                preferences.DisplayHiddenProducts, ref OpenWordDocument, copycount))
                            {
                                // There is no combine option here: the document is either saved
                                // for attaching or left visible and kept open.
                                if (preferences.AttachDocument)
                                {
                                    WriteLog(string.Format(StringDecoder.Strings.Decode(99154), templatefile));
                                    var docno = createFilename(ref OpenWordDocument, mergeRecord, templatefile, preferences.AttachDocument, historyType, preferences.MergeToPDF, preferences.OpenDocument, preferences.FilenameTemplate, docPassword, "", CONTACT_NAME, true);
                                    olderversions.Add(docno);
                                    WriteLog(string.Format(StringDecoder.Strings.Decode(99184), docno));

                                }
                                else
                                {
                                    OpenWordDocument.setVisible(true);
                                    OBSOLETE_enableFIELDSDocumentation = true;
                                }
                            }
                        }
                        else if (preferences.MergeToEmail || preferences.MergeToRelatedContacts)
                        {
                            List<string> docNames = new List<string>();
                            string FIRSTATTACHED_order = "";
                            if (preferences.AttachSelectedDocuments)
                            {
                                // The document selection call is the same as in the invoicing
                                // branch, with its own five decoded filter strings.
                                List<string> attachedDocuments = actContext.UserInterface.GetSelectedDocuments(new List<string>() { StringDecoder.Strings.Decode(99208), StringDecoder.Strings.Decode(99220), StringDecoder.Strings.Decode(99234), StringDecoder.Strings.Decode(99246), StringDecoder.Strings.Decode(99260) }, out List<string> filesDocuments);
                                if (attachedDocuments.Count > 0 || filesDocuments.Count > 0)
                                {
                                    WriteLog(string.Format(StringDecoder.Strings.Decode(99272), attachedDocuments.Count));
                                    // Cancelling the ordering dialog here also returns from Merge,
                                    // abandoning the remaining records.
                                    if (filesDocuments.Count > 1)
                                    {
                                        WriteLog(string.Format(StringDecoder.Strings.Decode(99346), filesDocuments.Count));

                                        FileOrder Files = new FileOrder(filesDocuments);
                                        if (Files.ShowDialog() == DialogResult.OK)
                                        {
                                            filesDocuments = Files.ordered_files;
                                        }
                                        else
                                        {
                                            WriteLog(StringDecoder.Strings.Decode(99430));
                                            return;
                                        }
                                    }


                                    //-------------------------------------------------
                                    var progress = new ProgressForm(StringDecoder.Strings.Decode(99464), "",
                                        attachedDocuments.Count);
                                    progress.Show();
                                    progress.Refresh();

                                    //-------------------------------------------------
                                    List<string> documentStitch = new List<string>();
                                    // Selected documents are attached unchanged. Next,
                                    // UpdateLastMergeDates receives the record's contact and the
                                    // file list after any reordering. This step runs only in this
                                    // branch.
                                    if (attachedDocuments.Count > 0) docNames.AddRange(attachedDocuments);

                                    //-------------------------------------------
                                    CustomFunctionatlity.UpdateLastMergeDates(actContext, mergeRecord.CONTACT, filesDocuments);
                                    foreach (string uploadFile in filesDocuments)
                                    {

                                        progress.stepprogresbar(uploadFile);
                                        WriteLog(string.Format(StringDecoder.Strings.Decode(99540), uploadFile));
                                        // Conversion follows the same rule as the invoicing
                                        // branch: AttachAsPDF plus one of four decoded suffixes
                                        // triggers a reopen and a PDF save.
                                        if (preferences.AttachAsPDF && (uploadFile.EndsWith(StringDecoder.Strings.Decode(99588), StringComparison.CurrentCultureIgnoreCase) ||
                                            uploadFile.EndsWith(StringDecoder.Strings.Decode(99600), StringComparison.CurrentCultureIgnoreCase) ||
                                            uploadFile.EndsWith(StringDecoder.Strings.Decode(99612), StringComparison.CurrentCultureIgnoreCase) ||
                                            uploadFile.EndsWith(StringDecoder.Strings.Decode(99626), StringComparison.CurrentCultureIgnoreCase)))
                                        {

                                            if (OpenWordDocument == null)
                                            {
                                                WriteLog(StringDecoder.Strings.Decode(99640));
                                                OpenWordDocument = new WordClass(uploadFile, true, false, true);
                                                WriteLog(StringDecoder.Strings.Decode(99690));
                                            }
                                            else
                                            {
                                                WriteLog(StringDecoder.Strings.Decode(99726));
                                                OpenWordDocument.Open(uploadFile, true, false, true);
                                                WriteLog(StringDecoder.Strings.Decode(99788));
                                            }
                                            OpenWordDocument.setVisible(true);
                                            string tempFilename = actContext.getTempFileName(StringDecoder.Strings.Decode(99824));

                                            // The password is left out when combining, because the
                                            // combined file is encrypted after stitching.
                                            var res = createFilename(ref OpenWordDocument, mergeRecord, uploadFile, false, historyType, true, false, tempFilename, preferences.CombineDocuments ? "" : docPassword, "", CONTACT_NAME, false);
                                            WriteLog(string.Format(StringDecoder.Strings.Decode(99858), res));
                                            if (preferences.CombineDocuments)
                                            {
                                                documentStitch.Add(res);
                                            }
                                            else
                                            {
                                                docNames.Add(res);
                                            }
                                        }
                                        else
                                        {
                                            if (preferences.CombineDocuments && uploadFile.EndsWith(StringDecoder.Strings.Decode(99888), StringComparison.CurrentCultureIgnoreCase))
                                            {
                                                documentStitch.Add(uploadFile);
                                            }
                                            else
                                            {
                                                docNames.Add(uploadFile);
                                            }
                                        }
                                    }
                                    // Here stitching goes through MergePdfs, which writes straight
                                    // to the chosen path and leaves newpdf untouched.
                                    if (preferences.CombineDocuments && documentStitch.Count > 0)
                                    {
                                        WriteLog(string.Format(StringDecoder.Strings.Decode(99900), documentStitch.Count));
                                        int FIRSTATTACHED_start = 1;
                                        // The name follows the same rule as above: a GUID temp
                                        // folder keeping the first file's name when
                                        // FilenameTemplate is blank, otherwise GenerateOutputName
                                        // with the stitched-name list.
                                        string FIRSTATTACHED = string.IsNullOrWhiteSpace(preferences.FilenameTemplate) ?
                                                Path.Combine(Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName, Path.GetFileName(documentStitch[0])) :
                                                GenerateOutputName(mergeRecord, preferences.FilenameTemplate, true, preferences.FilenameTemplate, out FIRSTATTACHED_start, BuildAttachmentNames(documentStitch));
                                        MergePdfs(FIRSTATTACHED, documentStitch);
                                        WriteLog(string.Format(StringDecoder.Strings.Decode(99944), FIRSTATTACHED));
                                        if (!string.IsNullOrWhiteSpace(docPassword))
                                        {
                                            WriteLog(StringDecoder.Strings.Decode(99992));
                                            // Encryption runs after MergePdfs has written the
                                            // file, because EncryptPdf works on the saved path.
                                            EncryptPdf(FIRSTATTACHED, docPassword);
                                            WriteLog(StringDecoder.Strings.Decode(100028));
                                        }
                                        docNames.Add(FIRSTATTACHED);
                                        FIRSTATTACHED_order = BuildAttachmentNames(documentStitch);
                                    }

                                    progress.Close();
                                }
                            }

                            // Additional attachments follow the selected, converted and combined
                            // files in docNames.
                            if (preferences.AdditionalAttachments != null && preferences.AdditionalAttachments.Count > 0)
                            {
                                docNames.AddRange(preferences.AdditionalAttachments);
                            }

                            // Template paths are expanded against the record's contact, company,
                            // group and opportunity, but without the custom entity.
                            string attachmenttemplate = string.IsNullOrEmpty(preferences.EmailAttachmentTemplate) ? "" : MergeFilePathText(preferences.EmailAttachmentTemplate, mergeRecord.CONTACT,
                                mergeRecord.COMPANY, mergeRecord.GROUP, mergeRecord.OPPORTUNITY, null);

                            string emailtemplate = string.IsNullOrEmpty(preferences.EmailBodyTemplate) ? "" : MergeFilePathText(preferences.EmailBodyTemplate, mergeRecord.CONTACT,
                                mergeRecord.COMPANY, mergeRecord.GROUP, mergeRecord.OPPORTUNITY, null);

                            if (!string.IsNullOrWhiteSpace(attachmenttemplate) && File.Exists(attachmenttemplate))
                            {
                                WriteLog(string.Format(StringDecoder.Strings.Decode(100078), attachmenttemplate));
                                if (doMerge(attachmenttemplate, skipToUser, mergeRecord.CONTACT,
                                    mergeRecord.COMPANY, mergeRecord.GROUP,
                                    mergeRecord.OPPORTUNITY,
                                    mergeRecord.CUSTOMENTITY, preferences.DisplayHiddenProducts, ref OpenWordDocument, copycount))
                                {
                                    WriteLog(StringDecoder.Strings.Decode(100130));
                                    // The merged attachment template is saved through
                                    // createFilename and appended as the last attachment, with
                                    // CONTACT_NAME as its description.
                                    docNames.Add(createFilename(ref OpenWordDocument, mergeRecord, attachmenttemplate, preferences.AttachDocument, historyType, preferences.AttachAsPDF, preferences.OpenDocument, preferences.FilenameTemplate, docPassword, "", CONTACT_NAME, true));
                                }
                            }

                            if (!string.IsNullOrWhiteSpace(emailtemplate) && File.Exists(emailtemplate))
                            {
                                // As above, the raw setting's suffix decides between an HTML body
                                // and a merged document body.
                                if (preferences.EmailBodyTemplate.EndsWith(StringDecoder.Strings.Decode(100168), StringComparison.CurrentCultureIgnoreCase) ||
                                    preferences.EmailBodyTemplate.EndsWith(StringDecoder.Strings.Decode(100182), StringComparison.CurrentCultureIgnoreCase))
                                {

                                    // The HTML route passes the merged body text and embedded
                                    // images to MergeAndSendEmail, together with the record's
                                    // entities.
                                    WriteLog(string.Format(StringDecoder.Strings.Decode(100194), emailtemplate));
                                    if (doMerge_HTML(emailtemplate, skipToUser, mergeRecord.CONTACT,
                                        mergeRecord.COMPANY, mergeRecord.GROUP, mergeRecord.OPPORTUNITY,
                                        preferences.DisplayHiddenProducts, out string messagebody, out List<ActClass_Outlook_EmbeddedItem> images, copycount))
                                    {
                                        // Send in the HTML Message Body and filenames to attach 
                                        MergeAndSendEmail(preferences.EmailSubject,
                                            string.IsNullOrEmpty(attachmenttemplate) ? emailtemplate : attachmenttemplate,
                                            messagebody, docNames, mergeRecord.CONTACT, mergeRecord.COMPANY, mergeRecord.GROUP, mergeRecord.OPPORTUNITY,
                                            ref OpenWordDocument, null, null,
                                            preferences.ToEmailFieldDescriptors.ToArray(),
                                            preferences.CCEmailFieldDescriptors.ToArray(),
                                            preferences.Email_IncludeBCC ? preferences.Email_BCC : "",
                                            preferences.SendImmediately, images,
                                            FIRSTATTACHED_order);
                                    }
                                }
                                else
                                {
                                    WriteLog(string.Format(StringDecoder.Strings.Decode(100272), emailtemplate));
                                    if (doMerge(emailtemplate, skipToUser, mergeRecord.CONTACT,
                                        mergeRecord.COMPANY, mergeRecord.GROUP, mergeRecord.OPPORTUNITY,
                                        mergeRecord.CUSTOMENTITY, preferences.DisplayHiddenProducts, ref OpenWordDocument, copycount))
                                    {
                                        // Send in the message that is open and the filenames that will be attached 
                                        Contact CUSTOMENTITYCONTACT = mergeRecord.CUSTOMENTITY == null ? null :
                                            actContext.Users.getUser((mergeRecord.CUSTOMENTITY as MutableEntity).RecordManagerID).Contact;
                                        // MergeAndSendWithDocument also receives the contact of
                                        // the user who manages the record's custom entity, or null
                                        // when the record has no custom entity.
                                        MergeAndSendWithDocument(
                                            preferences.EmailSubject,
                                            (string.IsNullOrEmpty(attachmenttemplate) ? emailtemplate : attachmenttemplate),
                                            docNames, mergeRecord.CONTACT, mergeRecord.COMPANY, mergeRecord.GROUP, mergeRecord.OPPORTUNITY,
                                            ref OpenWordDocument, null, null, preferences.ToEmailFieldDescriptors.ToArray(),
                                            preferences.CCEmailFieldDescriptors.ToArray(),
                                            preferences.Email_IncludeBCC ? preferences.Email_BCC : "",
                                            preferences.SendImmediately, FIRSTATTACHED_order, CUSTOMENTITYCONTACT);
                                    }
                                }
                            }
                            else
                            {
                                // Even without a usable body template, the email is sent, with the
                                // same custom-entity manager contact lookup as above.
                                Contact CUSTOMENTITYCONTACT = mergeRecord.CUSTOMENTITY == null ? null :
                                actContext.Users.getUser((mergeRecord.CUSTOMENTITY as MutableEntity).RecordManagerID).Contact;
                                MergeAndSendWithDocument(
                                    preferences.EmailSubject,
                                    (string.IsNullOrEmpty(attachmenttemplate) ? emailtemplate : attachmenttemplate),
                                    docNames, mergeRecord.CONTACT, mergeRecord.COMPANY, mergeRecord.GROUP,
                                    mergeRecord.OPPORTUNITY, ref OpenWordDocument, null, null, preferences.ToEmailFieldDescriptors.ToArray(),
                                    preferences.CCEmailFieldDescriptors.ToArray(),
                                    preferences.Email_IncludeBCC ? preferences.Email_BCC : "",
                                    preferences.SendImmediately, FIRSTATTACHED_order,
                                    CUSTOMENTITYCONTACT);
                            }
                        }

                        //*********************************
                        if (preferences.ScheduleActivity)
                            ScheduleActivity(mergeRecord, preferences);
                    }
                    //****************** END OF MERGE RECORD **********************
                }

                // OpenWordDocument is closed only if it exists and nothing was left visible for
                // the user. Any failure while closing is swallowed so that cleanup cannot raise
                // the error dialog.
                if (OpenWordDocument != null && !OBSOLETE_enableFIELDSDocumentation)
                {
                    try
                    {
                        OpenWordDocument.Close(false, true, true);
                    }
                    catch
                    {
                    }
                }

                // Individually saved documents are opened only outside email mode and only when
                // both attaching and open-after were chosen. In invoicing combine mode the list
                // was already cleared, so nothing opens here.
                if (!mergetoEmail && preferences.AttachDocument && openAfter)
                {
                    foreach (var docOpen in olderversions)
                    {
                        ActClass2.open_File_WithDefaultApplication(docOpen);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure inside the try, including one from a single record, ends the whole
                // run and shows the message and stack trace. The finally block still closes the
                // log on every exit path, including the early returns.
                System.Windows.Forms.MessageBox.Show(ex.Message + Environment.NewLine +
                    Environment.NewLine + ex.StackTrace, StringDecoder.Strings.Decode(100350),
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally { CloseLog(); }
        }
    }
}
