// Merge2Word: the step after a merge that no file held (the method is missing; written from its seven callers in
// Merge2Word.MergeEntity, where it is createFilename, and three in Merge2Word.MergeRecordsAndFollowUp, where the same method is called
// Merged2Word_CreateHistoryActivityGetMergedDocumentPath): the merged document open in Word is saved as DOCX or
// PDF (a PDF with its password), attached to a new history of the merged records, and its path returned.
// Also the two values that the settings menu and the invoice table read and no file set.
using System;
using System.IO;
using Act.Framework.Companies;
using Act.Framework.Contacts;
using Act.Framework.Groups;
using Act.Framework.Histories;
using Act.Framework.Opportunities;
using Act.Framework.SupplementalFiles;

namespace IxviVex
{
    public partial class Merge2Word
    {
        /// <summary>Extension of the settings files that AddSettingsTemplateMenus lists (readXmlConfiguration reads them).</summary>
        const string _fileExtension = "xml";

        /// <summary>The pick list of the invoices' Job field, whose item descriptions name the client of each job.</summary>
        string FenlaVia_ECD_PickList_Name = "Job";

        /// <summary>
        /// Saves the merged document and returns its path. <paramref name="namedOutput"/>: the name comes from the
        /// template and the file name template (GenerateOutputName); else <paramref name="FILENAME_TEMPLATE"/> is the
        /// path itself (a temp file). A name already taken, and every unnamed output, gets a GUID after it, which
        /// OutputFileExists counts as the same name.
        /// </summary>
        string createFilename(ref WordClass WORD, Merge_Records RECORD, string TEMPLATE, bool ATTACH_TO_HISTORY, HistoryType HISTORY_TYPE,
            bool AS_PDF, bool OPEN_DOCUMENT, string FILENAME_TEMPLATE, string PASSWORD, string NAME_SUFFIX, string DESCRIPTION, bool namedOutput)
        {
            int version;
            string file = namedOutput ? GenerateOutputName(RECORD, TEMPLATE, AS_PDF, FILENAME_TEMPLATE, out version, NAME_SUFFIX) : FILENAME_TEMPLATE;
            return SaveMerged(ref WORD, file, TEMPLATE, AS_PDF, PASSWORD, !namedOutput, ATTACH_TO_HISTORY ? HISTORY_TYPE : null, DESCRIPTION,
                RECORD.CONTACT, RECORD.COMPANY, RECORD.GROUP, RECORD.OPPORTUNITY);
        }

        string createFilename(ref WordClass WORD, FenlaVia_MergeRecord RECORD, string TEMPLATE, bool ATTACH_TO_HISTORY, HistoryType HISTORY_TYPE,
            bool AS_PDF, bool OPEN_DOCUMENT, string FILENAME_TEMPLATE, string PASSWORD, string NAME_SUFFIX, string DESCRIPTION, bool namedOutput)
        {
            int version;
            string file = namedOutput ? MergeToFile(RECORD, TEMPLATE, AS_PDF, FILENAME_TEMPLATE, out version, NAME_SUFFIX) : FILENAME_TEMPLATE;
            return SaveMerged(ref WORD, file, TEMPLATE, AS_PDF, PASSWORD, !namedOutput, ATTACH_TO_HISTORY ? HISTORY_TYPE : null, DESCRIPTION,
                null, RECORD.Payer, null, null);
        }

        string Merged2Word_CreateHistoryActivityGetMergedDocumentPath(ref WordClass WORD, Merge_Records RECORD, string TEMPLATE, bool ATTACH_TO_HISTORY, HistoryType HISTORY_TYPE,
            bool AS_PDF, bool OPEN_DOCUMENT, string FILENAME_TEMPLATE, string PASSWORD, string NAME_SUFFIX, string DESCRIPTION, bool namedOutput)
        {
            return createFilename(ref WORD, RECORD, TEMPLATE, ATTACH_TO_HISTORY, HISTORY_TYPE, AS_PDF, OPEN_DOCUMENT, FILENAME_TEMPLATE, PASSWORD, NAME_SUFFIX, DESCRIPTION, namedOutput);
        }

        string SaveMerged(ref WordClass WORD, string file, string template, bool asPdf, string password, bool unique, HistoryType historyType, string description,
            Contact contact, Company company, Group group, Opportunity opportunity)
        {
            if (string.IsNullOrWhiteSpace(file))
                file = actContext.getTempFileName(Path.GetFileNameWithoutExtension(template));
            string extension = asPdf ? ".pdf" : (template ?? "").EndsWith(".doc", StringComparison.OrdinalIgnoreCase) || (template ?? "").EndsWith(".dot", StringComparison.OrdinalIgnoreCase) ? ".doc" : ".docx";
            if (!file.EndsWith(extension, StringComparison.OrdinalIgnoreCase))
                file = Path.ChangeExtension(file, extension);
            if (unique || File.Exists(file))
                file = Path.Combine(Path.GetDirectoryName(file), Path.GetFileNameWithoutExtension(file) + " " + Guid.NewGuid() + extension);
            string folder = Path.GetDirectoryName(file);
            if (!string.IsNullOrEmpty(folder) && !Directory.Exists(folder))
                Directory.CreateDirectory(folder);

            WriteLog(string.Format("Saving {0}.", file));
            object fileName = file;
            object format = asPdf ? Microsoft.Office.Interop.Word.WdSaveFormat.wdFormatPDF : Microsoft.Office.Interop.Word.WdSaveFormat.wdFormatDocumentDefault;
            object docPassword = asPdf || string.IsNullOrEmpty(password) ? (object)Type.Missing : password;
            object missing = Type.Missing;
            WORD.doc.SaveAs(ref fileName, ref format, ref missing, ref docPassword, ref missing, ref missing, ref missing, ref missing,
                ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing);
            if (asPdf && !string.IsNullOrEmpty(password))
                EncryptPdf(file, password);

            if (historyType != null)
            {
                var fw = actContext.Framework;
                History history = fw.Histories.CreateHistory(
                    contact == null ? null : fw.Contacts.GetContactAsContactList(contact),
                    group == null ? null : fw.Groups.GetGroupAsGroupList(group),
                    company == null ? null : fw.Companies.GetCompanyAsCompanyList(company),
                    opportunity == null ? null : fw.Opportunities.GetOpportunityAsOpportunityList(opportunity),
                    Guid.Empty, historyType, false, DateTime.Now, DateTime.Now, Path.GetFileNameWithoutExtension(template), description, null,
                    fw.CurrentUser.ID, fw.CurrentUser.ID);
                history.Update();
                history.Attachment = fw.SupplementalFileManager.CreateAttachment(AttachmentMate.History, file, Path.GetFileName(file), false);
                history.Update();
                WriteLog(string.Format("History \"{0}\" attached {1}.", historyType.Name, file));
            }
            return file;
        }
    }
}
