/*
 * Saves SMS web settings as a small XML file at the path ActDir returns, and finds or records Act!
 * history entries for a contact. TryFindActivityHistory scans a contact's histories, newest first,
 * for an "Email Out" item whose cleaned details end with an activity-id-plus-guid marker, and
 * falls back to an "SMS Out" item ending with the bare activity id. AddHistoryEntry writes an
 * error-type history only when no identical one already exists. Both history methods swallow every
 * exception.
 */
using System;
using System.IO;
using System.Xml;
using System.Windows.Forms;
using IxviVex.SMS;


using Act.Framework;
using Act.Framework.Activities;
using Act.Framework.Contacts;
using Act.Framework.Histories;




namespace IxviVex
{
    public abstract partial class ActClass_SMS
    {
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]

        public void SaveWebSettings(SMS4Web_Settings SETTINGS)
        {
            XmlDocument doc = new XmlDocument();

            // All three settings become child elements of the single sms4web root.
            XmlNode node = doc.CreateElement("sms4web");


            doc.AppendChild(node);


            XmlHelpers.XmlBuilder.AppendTextElement(ref doc, ref node, "emailaccount", SETTINGS.Username);
            // A null or empty password is stored as an empty element rather than being passed to
            // the encoder.
            XmlHelpers.XmlBuilder.AppendTextElement(ref doc, ref node, "password", string.IsNullOrEmpty(SETTINGS.Password) ? "" : EncDec.encodeString(SETTINGS.Password, EncryptionKey));
            XmlHelpers.XmlBuilder.AppendTextElement(ref doc, ref node, "replyto", SETTINGS.ReplyTo);


            // ActDir is used as a full file path; its directory is created if missing, and any
            // existing file is overwritten.
            FileInfo fileInfo = new FileInfo(ActDir());

            if (!Directory.Exists(fileInfo.DirectoryName))
                Directory.CreateDirectory(fileInfo.DirectoryName);
            // The password is written encoded; GetWebSettings decodes it.
            File.WriteAllText(fileInfo.FullName, doc.OuterXml);
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        internal bool TryFindActivityHistory(Activity atid, Contact aUID, string guid, out History tpHistory)
        {
            tpHistory = null;

            if ((atid != null))
            {
                // A Regarding ending in "#" returns true without a lookup, leaving tpHistory null,
                // so callers must accept true with a null history.
                if ((!string.IsNullOrEmpty(atid.Regarding) && atid.Regarding.EndsWith("#")))
                {
                    return true;
                }
            }

            // Any exception during the search ends it with false.
            try
            {
                //first find by activity id          
                HistorySortCriteria[] sorting = new HistorySortCriteria[] { new HistorySortCriteria(new Act.Framework.Histories.HistoryFieldDescriptor(Act.Framework.Histories.HistoryField.Timestamp), System.ComponentModel.ListSortDirection.Descending) };
                // Descending timestamp order makes the first match the most recent one.
                HistoryList emails = Context.actfwk.Histories.GetHistories(sorting, aUID);


                // Format "B" gives the braced GUID form, so a marker reads "{…id…}#" followed by
                // guid. With no activity, the marker is just guid.
                string atidstr = (atid != null) ? (atid.ActivityId.ToString("B") + "#") : "";

                string n = atidstr + guid;
                string s = null;
                foreach (History item in emails)
                {
                    if (item.HistoryType.Name == "Email Out")
                    {
                        s = (string)CleanDetails(item.Details);
                        if (s.EndsWith(n))
                        {
                            tpHistory = item;
                            return true;
                        }
                    }
                }


                // The second pass runs only when an activity is given and matches "SMS Out"
                // details ending with the braced id alone, without "#" or guid.
                if (atid != null)
                {

                    string atidStr = atid.ActivityId.ToString("B");
                    s = null;
                    foreach (History ah in emails)
                    {
                        if (ah.HistoryType.Name == "SMS Out")
                        {
                            s = (string)CleanDetails(ah.Details);
                            if (s.EndsWith(atidStr))
                            {
                                tpHistory = ah;
                                return true;
                            }
                        }
                    }

                }

            }
            catch
            {
            }

            return false;
        }
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]

        protected internal void AddHistoryEntry(Contact aUID, string tpSubject, string tpContent, bool tpEnd = false)
        {
            try
            {
                // Nothing is recorded unless the error history type has been set.
                if (htError != (HistoryType)null)
                {
                    string prefix = "----IxviVex Projects - SMS - ERROR----";
                    // With tpEnd true and subject "X", regarding becomes the prefix, "_", six
                    // dashes, then "X". Without tpEnd, the "_" is omitted.
                    string endMarker = (!tpEnd) ? "" : "_";
                    string regarding = prefix + endMarker + "------" + tpSubject;

                    // If the duplicate lookup fails, control falls through and the entry is still
                    // written.
                    try
                    {
                        HistorySortCriteria[] sortCriteria = new HistorySortCriteria[] { new HistorySortCriteria(new Act.Framework.Histories.HistoryFieldDescriptor(Act.Framework.Histories.HistoryField.Timestamp), System.ComponentModel.ListSortDirection.Descending) };
                        
                        // Only histories of the error type are fetched for the duplicate check.
                        HistoryList histories = Context.actfwk.Histories.GetHistories(sortCriteria, aUID, new IFilterCriteria[] { new ComparisonFilterCriteria(new Act.Framework.Histories.HistoryFieldDescriptor(Act.Framework.Histories.HistoryField.HistoryTypeID),ComparisonFilterCriteria.Operation.Equal, htError.HistoryTypeId)});
                                                
                        foreach (History l in histories)
                        {
                            // An entry counts as a duplicate only when both regarding and details
                            // match exactly.
                            if ((l.Regarding == regarding) && (l.Details == tpContent))
                            {
                                //found it - so jump out;
                                return;
                            }

                        }
                    }
                    catch
                    {
                    }


                    // So we can't find an identical item, save it
                    Context.Histories.new_History(aUID, htError, System.DateTime.Now, regarding, tpContent, null, false);
                }
            }
            catch
            {
            }

        }
    }
}
