/*
 * Writes the in-memory list of reply emails to a text file, replacing any earlier contents. Output
 * is a dashed separator line followed by one line per item. readReplyQueue returns a new empty
 * list and never reads the file.
 */
using IxviVex;

using System.Windows.Forms;
using System.Collections.Generic;
using System.IO;

using Microsoft.Win32;

namespace IxviVex
{
    public class EmailQueue
    {
        string filename;
        FileStream q;
        bool addHeader;

        public List<ReplyEmailItem> emailQ;

        public List<ReplyEmailItem> readReplyQueue() {
            List<ReplyEmailItem> rp = new List<ReplyEmailItem>();
            return rp;
        }

        public void writeQueue() {
            StreamWriter q = new StreamWriter(filename, false);
            q.WriteLine("-----------------------------------------");

            // emailQ and filename must both be set before writeQueue runs, because a null list
            // throws at this loop.
            foreach (ReplyEmailItem e in emailQ)
            {
                // Each line holds the last attempt time (12-hour clock with AM/PM), recipient,
                // subject, body and error, joined by " | ".
                q.WriteLine("{0} | {1} | {2} | {3} | {4}", e.LastAttempt.ToString("MM/dd/yy hh:mm:ss tt"), e.SendTo, e.EmailSubject, e.EmailBody, e.Error);
            }
            q.Flush();
            q.Close();
        }
    }
}
