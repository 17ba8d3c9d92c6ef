/*
 * Stores one reply email with its recipient, subject, body, last attempt time and error text. The
 * constructor sets the filename first, so Load can read saved values.
 */
using IxviVex;
using Act.Framework;

using System;
using System.Windows.Forms;
using System.Net.Mail;

namespace IxviVex
{
    public partial class ReplyEmailItem
    {
        public string SendTo { get; set; }
        public string EmailSubject { get; set; }
        public string EmailBody { get; set; }

        public DateTime LastAttempt { get; set; }
        public string Error { get; set; }

        public ReplyEmailItem() {
            SetFilename();
            Load();
        }
    }
}
