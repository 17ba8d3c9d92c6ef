/*
 * Keeps outgoing reply emails and incoming mobile replies in queues saved as tab-separated text
 * files with a header row. Each queue's readReplyQueue parses the file at fn through
 * ParseTextToDataSet into a new list of items, and writeQueue overwrites that file from the
 * queue's public list field. ReplyQueue can also hold a FileStream open on its file between
 * LockQueue and unLockQueue. EmailQueue.Flat is shared by both writers so that no value can break
 * the column layout.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Data;

namespace IxviVex
{
    public partial class PrinoLio_Reply
    {
        public string PhoneNumber;
        public DateTime ReplyDate;
        public string MessageText;
        public uint MessageID = 0;
        public bool MatchFound = false;
        public bool OptOut = false;

        /// <summary>
        /// Sets MatchFound and OptOut to false, the same values their field initializers already
        /// give.
        /// </summary>
        public PrinoLio_Reply()
        {
            MatchFound = false;
            OptOut = false;
        }
    }

    /// <summary>
    /// One outgoing email and one row of the email queue file, with its last send attempt time and
    /// error text.
    /// </summary>
    public class ReplyEmailItem
    {
        public string SendTo { get; set; }
        public string EmailSubject { get; set; }
        public string EmailBody { get; set; }
        public DateTime LastAttempt { get; set; }
        public string Error { get; set; }
    }

    public partial class EmailQueue
    {
        /// <summary>
        /// Path of the queue file, used by both readReplyQueue and writeQueue.
        /// </summary>
        private string fn;
        private System.IO.FileStream lockfs;
        private bool fNew;
        /// <summary>
        /// List written by writeQueue; readReplyQueue returns a new list and does not assign it
        /// here.
        /// </summary>
        public List<ReplyEmailItem> emailQ;

        public List<ReplyEmailItem> readReplyQueue()
        {
            List<ReplyEmailItem> retVal = new List<ReplyEmailItem>();
            // A missing or empty file gives an empty list; a read or parse failure is passed to the caller.
            if (System.IO.File.Exists(fn))
            {
                try
                {
                    string Error;
                    // The table name passed here must match the one looked up in the loop below.
                    DataSet file = ParseTextToDataSet.ProcessFile(fn, "mobileReplies", '\t', true, out Error);
                    // A null result is an error only when the file has bytes; a zero-length file
                    // yields an empty list.
                    if (file == null && new System.IO.FileInfo(fn).Length > 0)
                        throw new System.IO.IOException(string.IsNullOrEmpty(Error) ? fn : Error);
                    if (file != null)
                    {
                        foreach (DataRow row in file.Tables["mobileReplies"].Rows)
                        {
                            ReplyEmailItem ri = new ReplyEmailItem();
                            ri.EmailBody = ParseTextToDataSet.ReadData_String(row, "Body");
                            ri.EmailSubject = ParseTextToDataSet.ReadData_String(row, "Subject");
                            ri.SendTo = ParseTextToDataSet.ReadData_String(row, "SendTo");
                            ri.Error = ParseTextToDataSet.ReadData_String(row, "Error");
                            ri.LastAttempt = ParseTextToDataSet.ReadData_Date(row, "LastAttempt");
                            // Rows with no SendTo or no Subject are dropped; a row with an address
                            // but a blank subject is skipped.
                            if (!string.IsNullOrEmpty(ri.SendTo) && !string.IsNullOrEmpty(ri.EmailSubject))
                            {
                                retVal.Add(ri);
                            }
                        }
                    }
                }
                catch
                {
                    // Rethrows the exception unchanged, keeping its original stack trace for the
                    // caller.
                    throw;
                }
            }
            return retVal;
        }
        /// <summary>
        /// Opens the file with append set to false, so its old contents are replaced. The header
        /// names match the column names readReplyQueue asks for.
        /// </summary>
        public void writeQueue()
        {

            System.IO.StreamWriter sw = null;
            sw = new System.IO.StreamWriter(fn, false);
            sw.WriteLine("LastAttempt\tSendTo\tSubject\tBody\tError");

            // LastAttempt is written to the minute in invariant culture, so its seconds are lost
            // on a write then read.
            foreach (ReplyEmailItem r in emailQ)
            {

                // Tabs or line breaks inside SendTo, the subject, the body or the error are
                // written as spaces so the columns stay intact on the next read.
                sw.WriteLine("{0}\t{1}\t{2}\t{3}\t{4}", r.LastAttempt.ToString("yyyy-MM-dd HH:mm", System.Globalization.CultureInfo.InvariantCulture), Flat(r.SendTo), Flat(r.EmailSubject), Flat(r.EmailBody), Flat(r.Error));

            }

            sw.Flush();
            sw.Close();



        }

        /// <summary>
        /// Null stays null. Each tab, CR or LF becomes one space, so "a\r\nb" becomes "a  b" with
        /// two spaces.
        /// </summary>
        internal static string Flat(string s)
        {
            if (s == null) return s;
            return s.Replace('\t', ' ').Replace('\r', ' ').Replace('\n', ' ');
        }
    }

    /// <summary>
    /// Pairs a reply with the date it was received, which may be null.
    /// </summary>
    public class ReplyQueueItem
    {
        public PrinoLio_Reply reply;
        public DateTime? receivedDate;

        public ReplyQueueItem(DateTime? _RecDate, PrinoLio_Reply _Reply)
        {
            reply = _Reply;
            receivedDate = _RecDate;
        }

    }

    public partial class ReplyQueue
    {
        private string fn;
        private System.IO.FileStream lockfs;
        private bool fNew;
        /// <summary>
        /// List written by writeQueue; readReplyQueue builds and returns a separate list.
        /// </summary>
        public List<ReplyQueueItem> replyQ;

        /// <summary>
        /// Unlike the email queue, every row is kept, including rows with empty fields.
        /// </summary>
        public List<ReplyQueueItem> readReplyQueue()
        {
            List<ReplyQueueItem> retVal = new List<ReplyQueueItem>();
            if (System.IO.File.Exists(fn))
            {
                try
                {
                    string Error;
                    DataSet file = ParseTextToDataSet.ProcessFile(fn, "mobileReplies", '\t', true, out Error);
                    if (file == null && new System.IO.FileInfo(fn).Length > 0)
                        throw new System.IO.IOException(string.IsNullOrEmpty(Error) ? fn : Error);
                    if (file != null)
                    {
                        foreach (DataRow row in file.Tables["mobileReplies"].Rows)
                        {
                            PrinoLio_Reply r = new PrinoLio_Reply();
                            // A missing or unreadable MessageID becomes 0, the same value a new
                            // PrinoLio_Reply starts with.
                            uint checkNumber = ParseTextToDataSet.ReadData_UInt(row, "MessageID") ?? 0;
                            r.MessageID = checkNumber;
                            r.MessageText = ParseTextToDataSet.ReadData_String(row, "MessageText");
                            r.PhoneNumber = ParseTextToDataSet.ReadData_String(row, "PhoneNumber");
                            r.ReplyDate = ParseTextToDataSet.ReadData_Date(row, "ReplyDate");
                            // The received date is today's date at read time, because the file has
                            // no column for it.
                            retVal.Add(new ReplyQueueItem(DateTime.Today, r));
                        }
                    }
                }
                catch
                {
                    throw;
                }
            }
            return retVal;
        }
        public void writeQueue()
        {
            System.IO.StreamWriter sw = null;
            sw = new System.IO.StreamWriter(fn, false);
            sw.WriteLine("ReplyDate\tMessageID\tMessageText\tPhoneNumber");

            foreach (ReplyQueueItem r in replyQ)
            {
                // ReplyDate is written with ToShortDateString, so its time of day is dropped and
                // its format follows the current culture. MessageID is written as a plain number.
                sw.WriteLine("{0}\t{1}\t{2}\t{3}", r.reply.ReplyDate.ToShortDateString(), r.reply.MessageID, EmailQueue.Flat(r.reply.MessageText), EmailQueue.Flat(r.reply.PhoneNumber));
            }
            sw.Flush();

            sw.Close();
        }

        /// <summary>
        /// Opens a stream on the queue file and keeps it in lockfs until unLockQueue closes it.
        /// </summary>
        public void LockQueue()
        {
            // fNew records whether the file was absent before this call; it must be read before
            // the FileStream below, because FileMode.OpenOrCreate makes the file exist.
            fNew = !System.IO.File.Exists(fn);
            // FileMode.OpenOrCreate keeps the contents of any existing file.
            // FileShare.ReadWrite lets other handles still open the same file.
            lockfs = new System.IO.FileStream(fn, System.IO.FileMode.OpenOrCreate, System.IO.FileAccess.ReadWrite, System.IO.FileShare.ReadWrite);
        }

        /// <summary>
        /// Closes the stream from LockQueue, if one was opened; lockfs keeps its reference
        /// afterwards.
        /// </summary>
        public void unLockQueue()
        {
            if (lockfs != null)
            {
                lockfs.Close();
            }
        }
    }

}
