/*
 * Turns Word documents into HTML strings for merge output and provides the string and temp-file
 * helpers behind that. A Word document is saved as HTML to a temporary file with SaveAs, and then
 * one of the GetHTML overloads reads that file back. Each overload can strip Word markup through
 * FilterWordDocHTML and FilterStrings, and then handles the images. The EmbedImages path swaps
 * local image references for content ids and returns the images to attach. The
 * MakeWordImagePathsAbsolute path rewrites them as absolute paths into the images folder that Word
 * wrote next to the HTML file. Merge records the tax settings in instance fields before passing
 * the records on to merge.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Text;
using Word = Microsoft.Office.Interop.Word;
using Act.Framework.Contacts;
using IxviVex.Resources;

namespace IxviVex
{
    public partial class Merge2Word
    {
        /// <summary>
        /// Reads the opportunity's value from the decimal field held in amountField. It returns 0
        /// when no amount field is configured or when no opportunity is given, so callers never see
        /// a missing value.
        /// </summary>
        private decimal GetOpportunityAmount(Act.Framework.Opportunities.Opportunity opp)
        {
            decimal respPercent;
            if (amountField != null && opp != null)
            {
                respPercent = actContext.Opportunities.getField_Decimal(opp, amountField);
            }
            else
            {
                respPercent = 0;
            }

            return respPercent;
        }

        /// <summary>
        ///  Generate a random temporary file name
        ///  
        /// We specifically do not want the file, so make sure the extension you
        /// want is not the default extension or the file will be created
        /// for you.
        /// </summary>
        private string CreateUniqueTempFilePath()
        {
            // GetTempFileName creates a real zero-byte file. It is deleted at once, so only the
            // unused name is kept and the extension change below leaves no stray file behind.
            string tempFilename = System.IO.Path.GetTempFileName();

            File.Delete(tempFilename);
            tempFilename = Path.ChangeExtension(tempFilename, Strings.mergeprocess_GetTempFileName_HTM);

            // If a file with the new extension already exists, a fresh temp name is drawn and the
            // same delete-and-rename is repeated until the name is free.
            while (File.Exists(tempFilename))
            {
                tempFilename = System.IO.Path.GetTempFileName();
                File.Delete(tempFilename);
                tempFilename = Path.ChangeExtension(tempFilename, Strings.mergeprocess_GetTempFileName_HTML);
            }
            return tempFilename;
        }

        /// <summary>
        /// Read a text file into a string
        /// </summary>
        private static string ReadFileText(string filename)
        {
            string fileContents = String.Empty;

            // Encoding.Default decodes with the system's default code page, not by detecting a
            // UTF-8 or other byte order mark.
            using (StreamReader sr = new StreamReader(filename, Encoding.Default))
            {
                fileContents = sr.ReadToEnd();
                sr.Close();
            }
            return fileContents;
        }

        /// <summary>
        /// Remove every block that starts with startTag and ends with endTag
        /// </summary>
        public static string FilterStrings(string messageBody, string startTag, string endTag)
        {
            // searchIndex only moves forward to the spot where the last block was cut out. Text
            // before it has already been scanned, and text after it has shifted left into that
            // spot.
            int searchIndex = 0;
            int tagStart;

            while ((tagStart = messageBody.IndexOf(startTag, searchIndex)) != -1)
            {
                // tagEnd is the index just past the first endTag after the start tag. For
                // "a<x>b</x>c" with start "<x>" and end "</x>", tagStart is 1, the end tag is
                // found at 5, tagEnd is 9, and removing 8 characters leaves "ac".
                int tagEnd = messageBody.IndexOf(endTag, tagStart + startTag.Length) + endTag.Length;
                messageBody = messageBody.Remove(tagStart, tagEnd - tagStart);
                // The next search starts where the removed block began, because the following text
                // now sits there. Back-to-back blocks are therefore all removed.
                searchIndex = tagStart;
            }
            return messageBody;
        }

        /// <summary>
        /// Strip the Word specific markup from an HTML document
        /// </summary>
        public static string FilterWordDocHTML(string messageBody)
        {
            // One literal replacement runs first, then seventeen start/end block removals in a
            // fixed order, then three literal deletions. Later steps see text already changed by
            // earlier ones, so reordering them can change what is matched.
            messageBody = messageBody.Replace(Strings.mergeprocess_FilterWordDocHTML_find, Strings.mergeprocess_FilterWordDocHTML_replace);
            messageBody = FilterStrings(messageBody, Strings.mergeprocess_FilterWordDocHTML_start1, Strings.mergeprocess_FilterWordDocHTML_end1);
            messageBody = FilterStrings(messageBody, Strings.mergeprocess_FilterWordDocHTML_start2, Strings.mergeprocess_FilterWordDocHTML_end2);
            messageBody = FilterStrings(messageBody, Strings.mergeprocess_FilterWordDocHTML_start3, Strings.mergeprocess_FilterWordDocHTML_end3);
            messageBody = FilterStrings(messageBody, Strings.mergeprocess_FilterWordDocHTML_start4, Strings.mergeprocess_FilterWordDocHTML_end4);
            messageBody = FilterStrings(messageBody, Strings.mergeprocess_FilterWordDocHTML_start5, Strings.mergeprocess_FilterWordDocHTML_end5);
            messageBody = FilterStrings(messageBody, Strings.mergeprocess_FilterWordDocHTML_start6, Strings.mergeprocess_FilterWordDocHTML_end6);
            messageBody = FilterStrings(messageBody, Strings.mergeprocess_FilterWordDocHTML_start7, Strings.mergeprocess_FilterWordDocHTML_end7);
            messageBody = FilterStrings(messageBody, Strings.mergeprocess_FilterWordDocHTML_start8, Strings.mergeprocess_FilterWordDocHTML_end8);
            messageBody = FilterStrings(messageBody, Strings.mergeprocess_FilterWordDocHTML_start9, Strings.mergeprocess_FilterWordDocHTML_end9);
            messageBody = FilterStrings(messageBody, Strings.mergeprocess_FilterWordDocHTML_start10, Strings.mergeprocess_FilterWordDocHTML_end10);
            messageBody = FilterStrings(messageBody, Strings.mergeprocess_FilterWordDocHTML_start11, Strings.mergeprocess_FilterWordDocHTML_end11);
            messageBody = FilterStrings(messageBody, Strings.mergeprocess_FilterWordDocHTML_start12, Strings.mergeprocess_FilterWordDocHTML_end12);
            messageBody = FilterStrings(messageBody, Strings.mergeprocess_FilterWordDocHTML_start13, Strings.mergeprocess_FilterWordDocHTML_end13);
            messageBody = FilterStrings(messageBody, Strings.mergeprocess_FilterWordDocHTML_start14, Strings.mergeprocess_FilterWordDocHTML_end14);
            messageBody = FilterStrings(messageBody, Strings.mergeprocess_FilterWordDocHTML_start15, Strings.mergeprocess_FilterWordDocHTML_end15);
            messageBody = FilterStrings(messageBody, Strings.mergeprocess_FilterWordDocHTML_start16, Strings.mergeprocess_FilterWordDocHTML_end16);
            messageBody = FilterStrings(messageBody, Strings.mergeprocess_FilterWordDocHTML_start17, Strings.mergeprocess_FilterWordDocHTML_end17);
            messageBody = messageBody.Replace(Strings.mergeprocess_FilterWordDocHTML_remove1, string.Empty);
            messageBody = messageBody.Replace(Strings.mergeprocess_FilterWordDocHTML_remove2, string.Empty);
            messageBody = messageBody.Replace(Strings.mergeprocess_FilterWordDocHTML_remove3, string.Empty);
            return messageBody;
        }

        /// <summary>
        /// Returns the text after the first separator. If there is no separator, IndexOf gives -1,
        /// the start becomes 0, and the whole path comes back unchanged.
        /// </summary>
        public static string GetDocumentName(string relativePath)
        {
            return relativePath.Substring(relativePath.IndexOf(Strings.mergeprocess_GetDocumentName_separator) + 1);
        }

        /// <summary>
        /// Find the next image source at or after index
        /// </summary>
        public static bool GetImagePath(string messageBody, ref int index, out string imagePath)
        {
            // imagePath is always assigned, so it is empty when no further source marker is found.
            imagePath = string.Empty;
            int srcIndex = messageBody.IndexOf(Strings.mergeprocess_GetImagePath_src, index);

            if (srcIndex != -1)
            {
                // The path is taken to start a fixed 5 characters after the start of the matched
                // source marker. It ends at the next end marker after that point.
                int pathStart = srcIndex + 5;
                int pathEnd = messageBody.IndexOf(Strings.mergeprocess_GetImagePath_end, pathStart);
                // index is moved past the marker that was found, so the next call with the same
                // index finds the following image instead of this one.
                index = pathStart;
                imagePath = messageBody.Substring(pathStart, pathEnd - pathStart);
                return true;
            }
            return false;
        }

        public static bool GetRelativeImagePath(string messageBody, ref int index, out string relativePath)
        {
            return GetImagePath(messageBody, ref index, out relativePath);
        }

        /// <summary>
        /// Each image path found is left alone if it is empty, contains the protocol string or
        /// begins with the startsWith string. Any other path is rebuilt as prefix + tempFilePath +
        /// its document name, run through one find/replace, and then replaced everywhere in the
        /// body.
        /// </summary>
        public static string MakeWordImagePathsAbsolute(string messageBody, string tempFilePath)
        {
            int index = 0;
            string relativePath;

            while (GetRelativeImagePath(messageBody, ref index, out relativePath))
            {
                if (!string.IsNullOrEmpty(relativePath)
                    && relativePath.IndexOf(Strings.mergeprocess_MakeWordImagePathsAbsolute_protocol) == -1
                    && !relativePath.StartsWith(Strings.mergeprocess_MakeWordImagePathsAbsolute_startsWith))
                {
                    string absolutePath = Strings.mergeprocess_MakeWordImagePathsAbsolute_prefix + tempFilePath + GetDocumentName(relativePath);
                    absolutePath = absolutePath.Replace(Strings.mergeprocess_MakeWordImagePathsAbsolute_find, Strings.mergeprocess_MakeWordImagePathsAbsolute_replace);
                    // Replace changes every occurrence of the same relative path at once, so
                    // repeated references to one image are all rewritten on the first match.
                    messageBody = messageBody.Replace(relativePath, absolutePath);
                }
            }
            return messageBody;
        }

        /// <summary>
        /// Uses the same logic as MakeWordImagePathsAbsolute but reads its own set of HTML-specific
        /// resource strings for the protocol, prefix and find/replace values.
        /// </summary>
        public static string MakeWordImagePathsAbsolute_HTML(string messageBody, string tempFilePath)
        {
            int index = 0;
            string relativePath;

            while (GetRelativeImagePath(messageBody, ref index, out relativePath))
            {
                if (!string.IsNullOrEmpty(relativePath)
                    && relativePath.IndexOf(Strings.mergeprocess_MakeWordImagePathsAbsolute_HTML_protocol) == -1
                    && !relativePath.StartsWith(Strings.mergeprocess_MakeWordImagePathsAbsolute_HTML_startsWith))
                {
                    string absolutePath = Strings.mergeprocess_MakeWordImagePathsAbsolute_HTML_prefix + tempFilePath + GetDocumentName(relativePath);
                    absolutePath = absolutePath.Replace(Strings.mergeprocess_MakeWordImagePathsAbsolute_HTML_find, Strings.mergeprocess_MakeWordImagePathsAbsolute_HTML_replace);
                    messageBody = messageBody.Replace(relativePath, absolutePath);
                }
            }
            return messageBody;
        }

        /// <summary>
        /// Replace local image references with content ids and collect the images to embed
        /// </summary>
        public static string EmbedImages(string messageBody, string tempFilePath, out List<ActClass_Outlook_EmbeddedItem> IMAGES)
        {
            // IMAGES is always a new list, so it is empty rather than null when the body has no
            // images to embed.
            IMAGES = new List<ActClass_Outlook_EmbeddedItem>();
            int index = 0;
            string relativePath;

            while (GetRelativeImagePath(messageBody, ref index, out relativePath))
            {
                if (!string.IsNullOrEmpty(relativePath)
                    && relativePath.IndexOf(Strings.mergeprocess_EmbedImages_protocol) == -1
                    && !relativePath.StartsWith(Strings.mergeprocess_EmbedImages_startsWith))
                {
                    string imageReference = "";

                    // The image file is looked up in the images folder by the part of the path
                    // after the separator. If the file is missing, imageReference stays empty and
                    // the reference is replaced with an empty string.
                    if (File.Exists(tempFilePath + GetDocumentName(relativePath)))
                    {
                        string imageFilename = tempFilePath + GetDocumentName(relativePath);
                        imageFilename = imageFilename.Replace(Strings.mergeprocess_EmbedImages_find, Strings.mergeprocess_EmbedImages_replace);
                        // The content id pairs the image's file name with the character position
                        // just past its source marker, so two references to same-named images at
                        // different positions get different ids.
                        string contentId = Path.GetFileName(imageFilename) + Strings.mergeprocess_EmbedImages_separator + index.ToString();
                        imageReference = string.Format(Strings.mergeprocess_EmbedImages_format, contentId);

                        ActClass_Outlook_EmbeddedItem image = new ActClass_Outlook_EmbeddedItem();
                        image.Filename = imageFilename;
                        image.ContentId = contentId;
                        IMAGES.Add(image);
                    }
                    // Every occurrence of this relative path is replaced, so a repeated image gets
                    // the content id of its first occurrence and is added to IMAGES only once.
                    messageBody = messageBody.Replace(relativePath, imageReference);
                }
            }
            return messageBody;
        }

        /// <summary>
        /// Saves the document as HTML, closes it without saving changes, and reads the HTML back
        /// with absolute image paths and without deleting the file. PlainText is always returned as
        /// null. Any failure inside the try leaves htmlText empty, which is what the caller then
        /// receives.
        /// </summary>
        public string GetHtml(Word._Document document, string temp_filename, string html_images_folder, bool FilterHTML, out string PlainText)
        {
            PlainText = null;
            string tempFileName;
            if (!string.IsNullOrEmpty(temp_filename))
            {
                tempFileName = temp_filename;
            }
            else
            {
                // With no file name given, a fresh temp file is used. Word saves its HTML over
                // that file.
                tempFileName = System.IO.Path.GetTempFileName();
            }

            object tempFileNameObject = tempFileName;
            object wordFormat = Word.WdSaveFormat.wdFormatHTML;
            object missingObject = false;
            object missingString = string.Empty;
            string folderSuffix = string.Empty;
            string htmlText = string.Empty;
            try
            {
                // Get the images
                document.WebOptions.AllowPNG = true;
                object missing_tVali = true;
                object missing = Type.Missing;

                // The sixteen positional ref arguments follow Word's SaveAs parameter order. The
                // first two are the file name and the HTML save format, and Type.Missing leaves
                // the trailing options at Word's defaults.
                document.SaveAs(
                    ref tempFileNameObject, ref wordFormat, ref missingObject,
                    ref missingString, ref missingObject, ref missingString,
                    ref missingObject, ref missingObject, ref missing_tVali,
                    ref missingObject, ref missingObject, ref missing,
                    ref missing, ref missing, ref missing, ref missing);

                // FolderSuffix is read before Close because the document's WebOptions can no
                // longer be reached once it is closed. GetHTML needs the suffix to find the images
                // folder when html_images_folder is empty.
                folderSuffix = document.WebOptions.FolderSuffix;
                object objRecordingFormat = Word.WdSaveOptions.wdDoNotSaveChanges;
                // wdDoNotSaveChanges closes the document without writing the HTML conversion back
                // to its original file.
                document.Close(ref objRecordingFormat, ref missing, ref missing);
                document = null;
                htmlText = GetHTML(tempFileName, FilterHTML, folderSuffix, html_images_folder, false);

                #region clean up
                // Each ReleaseComObject loop repeats until the returned reference count drops to
                // zero, and any exception during release is swallowed.
                try
                {
                    while (System.Runtime.InteropServices.Marshal.ReleaseComObject(document.WebOptions.AllowPNG) > 0) ;
                }
                catch
                {

                }

                try
                {
                    while (System.Runtime.InteropServices.Marshal.ReleaseComObject(document.WebOptions) > 0) ;
                }
                catch
                {

                }
                #endregion
            }
            catch (Exception)
            {

            }

            try
            {
                while (System.Runtime.InteropServices.Marshal.ReleaseComObject(document) > 0) ;
            }
            catch
            {

            }

            return htmlText;
        }

        /// <summary>
        /// Save a Word document as HTML to a temporary file and return that file's name
        /// </summary>
        public static string SaveAsHtml(Word._Document WORD_DOCUMENT, out string IMAGES_FOLDER)
        {
            IMAGES_FOLDER = null;
            // The returned name is this temp file, now overwritten by Word's HTML output. The
            // caller owns it and must delete it together with the images folder.
            string tempFileName = System.IO.Path.GetTempFileName();

            object tempFileNameObject = tempFileName;
            object wordFormat = Word.WdSaveFormat.wdFormatHTML;
            object missingObject = false;
            object missingString = string.Empty;
            try
            {
                // Get the images
                WORD_DOCUMENT.WebOptions.AllowPNG = true;
                object missing = true;
                object missingrecording = Type.Missing;

                WORD_DOCUMENT.SaveAs(
                    ref tempFileNameObject, ref wordFormat, ref missingObject,
                    ref missingString, ref missingObject, ref missingString,
                    ref missingObject, ref missingObject, ref missing,
                    ref missingObject, ref missingObject, ref missingrecording,
                    ref missingrecording, ref missingrecording, ref missingrecording, ref missingrecording);

                // The images folder is built as the temp file's directory and base name, plus
                // Word's FolderSuffix, plus a resource suffix. For C:\Temp\tmp1A.tmp this is
                // C:\Temp\tmp1A followed by those two suffixes. It is read before Close for the
                // same reason as in GetHtml.
                IMAGES_FOLDER = Path.Combine(Path.GetDirectoryName(tempFileName), Path.GetFileNameWithoutExtension(tempFileName)) + WORD_DOCUMENT.WebOptions.FolderSuffix + Strings.mergeprocess_SaveAsHtml_pr_files;
                object objRecordingFormat = Word.WdSaveOptions.wdDoNotSaveChanges;
                WORD_DOCUMENT.Close(ref objRecordingFormat, ref missingrecording, ref missingrecording);
                WORD_DOCUMENT = null;

                return tempFileName;
            }
            catch
            {
                // Any failure returns null. IMAGES_FOLDER then stays null unless the failure came
                // after it was set.
                return null;
            }
        }

        /// <summary>
        /// Works like the GetHTML overload that returns IMAGES but takes the HTML as a string. When
        /// no images folder is passed, it derives one from TEMPLATEFILENAME instead of a temp file
        /// name.
        /// </summary>
        public static string GetHTML_FromHtml(string HTML, string TEMPLATEFILENAME, bool FilterHTML, string folderSuffix, string tempFilePath, out List<ActClass_Outlook_EmbeddedItem> IMAGES)
        {
            string htmlText = HTML;
            IMAGES = new List<ActClass_Outlook_EmbeddedItem>();

            try
            {
                try
                {
                    // Filtering runs before image handling, so image references inside removed
                    // blocks are never embedded.
                    if (FilterHTML)
                    {
                        htmlText = FilterWordDocHTML(htmlText);
                    }

                    // Image handling, and the default images folder, are only needed when the body
                    // still contains the source marker.
                    if (htmlText.Contains(Strings.mergeprocess_GetHTML_src))
                    {
                        if (String.IsNullOrEmpty(tempFilePath)) tempFilePath = Path.Combine(Path.GetDirectoryName(TEMPLATEFILENAME), Path.GetFileNameWithoutExtension(TEMPLATEFILENAME)) + folderSuffix + Strings.mergeprocess_GetHTML_pr_files;
                        htmlText = EmbedImages(htmlText, tempFilePath, out IMAGES);
                    }

                    // The search for the start marker ignores case. When it is found, everything
                    // from it up to the end marker is cut out and the text on both sides is kept.
                    int sIndex = htmlText.IndexOf(Strings.mergeprocess_GetHTML_startHTML, 0, StringComparison.CurrentCultureIgnoreCase);

                    if (sIndex >= 0)
                    {
                        StringBuilder stringBuilder = new StringBuilder(htmlText.Length);
                        stringBuilder.Append(htmlText, 0, sIndex);
                        sIndex = htmlText.IndexOf(Strings.mergeprocess_GetHTML_endHTML, sIndex, StringComparison.CurrentCultureIgnoreCase);

                        if (sIndex >= 0)
                        {
                            // Appending resumes just past the end marker. The count is the text
                            // length minus the end marker position and the length of the second
                            // tag constant.
                            stringBuilder.Append(htmlText, sIndex + Strings.mergeprocess_GetHTML_endHTML_tag.Length, htmlText.Length - (sIndex + Strings.mergeprocess_GetHTML_endHTML_tag2.Length));
                        }
                        htmlText = stringBuilder.ToString();
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
            finally
            {
            }
            return htmlText;
        }


        /// <summary>
        /// Get the HTML contents of a file
        /// </summary>
        public static string GetHTML(string tempFileName, bool FilterHTML, string folderSuffix, string tempFilePath, bool DELETE_FILE, out List<ActClass_Outlook_EmbeddedItem> IMAGES)
        {
            string htmlText = "";
            IMAGES = new List<ActClass_Outlook_EmbeddedItem>();

            try
            {
                try
                {
                    htmlText = ReadFileText(tempFileName);


                    if (FilterHTML)
                    {
                        htmlText = FilterWordDocHTML(htmlText);
                    }

                    if (htmlText.Contains(Strings.mergeprocess_GetHTML_src))
                    {
                        // The default images folder is Word's sibling folder for the HTML file:
                        // the same directory and base name, plus folderSuffix, plus a resource
                        // suffix.
                        if (String.IsNullOrEmpty(tempFilePath)) tempFilePath = Path.Combine(Path.GetDirectoryName(tempFileName), Path.GetFileNameWithoutExtension(tempFileName)) + folderSuffix + Strings.mergeprocess_GetHTML_pr_files;
                        htmlText = EmbedImages(htmlText, tempFilePath, out IMAGES);
                    }

                    int sIndex = htmlText.IndexOf(Strings.mergeprocess_GetHTML_startHTML, 0, StringComparison.CurrentCultureIgnoreCase);

                    if (sIndex >= 0)
                    {
                        StringBuilder stringBuilder = new StringBuilder(htmlText.Length);
                        stringBuilder.Append(htmlText, 0, sIndex);
                        sIndex = htmlText.IndexOf(Strings.mergeprocess_GetHTML_endHTML, sIndex, StringComparison.CurrentCultureIgnoreCase);

                        if (sIndex >= 0)
                        {
                            stringBuilder.Append(htmlText, sIndex + Strings.mergeprocess_GetHTML_endHTML_tag.Length, htmlText.Length - (sIndex + Strings.mergeprocess_GetHTML_endHTML_tag2.Length));
                        }
                        htmlText = stringBuilder.ToString();
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
            finally
            {
                // The file is deleted in finally only when DELETE_FILE is set, so it is removed
                // even if reading or filtering throws. The images folder is never deleted here.
                if (DELETE_FILE && File.Exists(tempFileName))
                {
                    File.Delete(tempFileName);
                }
            }
            return htmlText;
        }

        /// <summary>
        /// Get the HTML contents of a file with absolute image paths
        /// </summary>
        public static string GetHTML(string tempFileName, bool FilterHTML, string folderSuffix, string tempFilePath, bool DELETE_FILE)
        {
            string htmlText = "";

            try
            {
                try
                {
                    htmlText = ReadFileText(tempFileName);


                    if (FilterHTML)
                    {
                        htmlText = FilterWordDocHTML(htmlText);
                    }

                    if (htmlText.Contains(Strings.mergeprocess_GetHTML_src))
                    {
                        if (String.IsNullOrEmpty(tempFilePath)) tempFilePath = Path.Combine(Path.GetDirectoryName(tempFileName), Path.GetFileNameWithoutExtension(tempFileName)) + folderSuffix + Strings.mergeprocess_GetHTML_pr_files;
                        // Images stay files on disk here, so the images folder must still exist
                        // while the returned HTML is in use.
                        htmlText = MakeWordImagePathsAbsolute(htmlText, tempFilePath);
                    }

                    int sIndex = htmlText.IndexOf(Strings.mergeprocess_GetHTML_startHTML, 0, StringComparison.CurrentCultureIgnoreCase);

                    if (sIndex >= 0)
                    {
                        StringBuilder stringBuilder = new StringBuilder(htmlText.Length);
                        stringBuilder.Append(htmlText, 0, sIndex);
                        sIndex = htmlText.IndexOf(Strings.mergeprocess_GetHTML_endHTML, sIndex, StringComparison.CurrentCultureIgnoreCase);

                        if (sIndex >= 0)
                        {
                            stringBuilder.Append(htmlText, sIndex + Strings.mergeprocess_GetHTML_endHTML_tag.Length, htmlText.Length - (sIndex + Strings.mergeprocess_GetHTML_endHTML_tag2.Length));
                        }
                        htmlText = stringBuilder.ToString();
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
            finally
            {
                // As in the other overload, the HTML file is deleted only on request and even
                // after a failure. The images folder is left in place.
                if (DELETE_FILE && File.Exists(tempFileName))
                {
                    File.Delete(tempFileName);
                }
            }
            return htmlText;
        }

        private void MergePdfDocuments(List<string> pdf_documents)
        {

        }

        /// <summary>
        /// Record the tax settings and merge the given records
        /// </summary>
        public void Merge(Merge_Records mergeRecords, Quotes4Act_Settings settings)
        {
            Contact currentUser = framework.CurrentUser.Contact;

            string versionList = null;

            if (settings != null)
            {
                // Document output takes precedence over email. Within document output, PDF is
                // chosen over documents.
                if (settings.MergeToDocument)
                {
                    if (settings.MergeToPDF)
                    {
                        versionList = Strings.RootCompName_MergePDFContacts_PDFs;
                    }
                    else
                    {
                        versionList = Strings.RootCompName_MergePDFContacts_Docs;
                    }
                }
                else if (settings.MergeToEmail)
                {
                    versionList = Strings.RootCompName_MergePDFContacts_emails;
                }
                // Related-contacts output is checked last and overwrites any earlier choice. For
                // example, MergeToDocument and MergeToRelatedContacts both set log the contacts
                // value.
                if (settings.MergeToRelatedContacts)
                {
                    versionList = Strings.RootCompName_MergePDFContacts_contacts;
                }

                // mergeRecords.PRIMARY_TYPE.Value must be non-null here because its runtime type
                // name is written to the log.
                WriteLog(String.Format(Strings.Merge2Word_Merge_DEBUG, versionList, mergeRecords.PRIMARY_TYPE.Value.GetType().ToString()));
            }
            else
            {
                WriteLog(Strings.s40f52d6569bd4c7f89ad5a359621e813);
            }
            // The tax settings are taken only when settings is given.
            if (settings != null)
            {
                // taxRate and taxType are instance fields, so they must be set before merge runs
                // for the merge to use them.
                taxRate = settings.TaxRate;
                taxType = settings.TaxType;
            }
            // The single record set is wrapped in a one-item list because merge takes a list of
            // record sets. Null settings are passed through unchanged.
            List<Merge_Records> r = new List<Merge_Records>();
            r.Add(mergeRecords);
            merge(r, settings);

        }

    }
}
