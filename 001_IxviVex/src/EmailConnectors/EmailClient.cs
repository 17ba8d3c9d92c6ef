/*
 * Adapts an email connector onto Outlook draft messages, and supplies string encode and decode
 * helpers. NewDraft creates a message and returns its Index. Every other message call looks up
 * that index in the static OutlookMailMessage.Messages collection and forwards to the message
 * found, so NewDraft has to come first. OpenDraftWindow and Discard then run a static
 * ModalDialogCheck that is found by name through reflection. EncDec stores text as a base64 RC2 IV
 * followed by base64 ciphertext, and splits it back at 12 characters.
 */
using System;
using System.Linq;
using System.Reflection;

using Microsoft.Win32;
using System.Net.Mime;
using System.Net.Mail;

using Act.UI.Email;
using Act.UI;
using Act.Shared.Utilities;
using Act.Framework.Preferences;

using StringDecryption;
using StringEncryption;

namespace EmailConnectors
{
    /// <summary>
    /// Keeps no state of its own; each draft lives in OutlookMailMessage.Messages under the int
    /// index that NewDraft hands back.
    /// </summary>
    internal class OutlookEmailConnector : Act.UI.Email.EmailConnector
    {
        #region IEmailConnector implementation

        /// <summary>
        /// Shows Outlook only when called at start; showDialogs is not read, and the result is
        /// always true.
        /// </summary>
        public override bool Initialize(bool showDialogs, bool atStart)
        {
            if (atStart == true)
            {
                OfficeUtilities.ShowOutlook();
            }

            return true;
        }

        /// <summary>
        /// Reports every account index as ready.
        /// </summary>
        public override bool IsAccountReady(short index)
        {
            return true;
        }

        /// <summary>
        /// The returned Index is the messageIndex that every later call uses; emailAccount is not
        /// read.
        /// </summary>
        public override int NewDraft(short emailAccount, bool createHistory)
        {
            OutlookMailMessage mail  = new OutlookMailMessage(createHistory);
            return (mail.Index);
        }

        /// <summary>
        /// Returns true regardless of what the message does with the address and the vCard flag;
        /// CCAdd and BCCAdd follow the same pattern.
        /// </summary>
        public override bool ToAdd(int messageIndex, string emailAddress, string displayName, string fileAs, string dataId, bool attachVCard)
        {
            OutlookMailMessage mail = Act.UI.Email.OutlookMailMessage.Messages[messageIndex] as OutlookMailMessage;
            mail.ToAdd(emailAddress, displayName, fileAs, dataId, attachVCard);

            return true;
        }

        public override bool CCAdd(int messageIndex, string emailAddress, string displayName, string fileAs, string dataId, bool attachVCard)
        {
            OutlookMailMessage mail = Act.UI.Email.OutlookMailMessage.Messages[messageIndex] as OutlookMailMessage;
            mail.CCAdd(emailAddress, displayName, fileAs, dataId, attachVCard);

            return true;
        }

        public override bool BCCAdd(int messageIndex, string emailAddress, string displayName, string fileAs, string dataId, bool attachVCard)
        {
            OutlookMailMessage mail = Act.UI.Email.OutlookMailMessage.Messages[messageIndex] as OutlookMailMessage;
            mail.BCCAdd(emailAddress, displayName, fileAs, dataId, attachVCard);

            return true;
        }

        public override void SetBody(int messageIndex, bool prepend, MimeType mimeType, string body)
        {
            OutlookMailMessage mail = Act.UI.Email.OutlookMailMessage.Messages[messageIndex] as OutlookMailMessage;
            mail.SetBody(prepend, mimeType, body);
        }

        public override void AttachmentFileNameAdd(int messageIndex, string fileName, bool hide)
        {
            OutlookMailMessage mail = Act.UI.Email.OutlookMailMessage.Messages[messageIndex] as OutlookMailMessage;
            mail.AttachmentFileNameAdd(fileName, hide);
        }

        public override void OpenDraftWindow(int messageIndex)
        {
            OutlookMailMessage mail = Act.UI.Email.OutlookMailMessage.Messages[messageIndex] as OutlookMailMessage;
            mail.OpenDraftWindow();

            // The lookup matches ModalDialogCheck whether it is public or non-public static, and
            // it runs with the message index only after the window has opened.
            Type outlook = typeof(Act.UI.Email.OutlookMailMessage);
            MethodInfo method = outlook.GetMethod("ModalDialogCheck", BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public);
            method.Invoke(null, new object[] { messageIndex });
        }

        public override void SetCreateHistory(int messageIndex, Act.Framework.Preferences.Enums.EmailCreateHistoryType createHistoryType, bool createHistoryOnSend)
        {
            OutlookMailMessage mail = Act.UI.Email.OutlookMailMessage.Messages[messageIndex] as OutlookMailMessage;
            mail.SetCreateHistory(createHistoryType, createHistoryOnSend);
        }

        public override void SetReturnReceipt(int messageIndex, bool returnReceipt)
        {
            OutlookMailMessage mail = Act.UI.Email.OutlookMailMessage.Messages[messageIndex] as OutlookMailMessage;
            mail.SetReadReceipt(returnReceipt);
        }

        public override void SetSubject(int messageIndex, string subject)
        {
            OutlookMailMessage mail = Act.UI.Email.OutlookMailMessage.Messages[messageIndex] as OutlookMailMessage;
            mail.SetSubject(subject);
        }

        public override void Send(int messageIndex)
        {
            OutlookMailMessage mail = Act.UI.Email.OutlookMailMessage.Messages[messageIndex] as OutlookMailMessage;
            mail.Send();
        }

        public override void Discard(int messageIndex)
        {
            // The base class discards the draft first; the same reflected ModalDialogCheck then
            // runs for that index.
            base.Discard(messageIndex);

            Type outlook = typeof(Act.UI.Email.OutlookMailMessage);
            MethodInfo method = outlook.GetMethod("ModalDialogCheck", BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public);
            method.Invoke(null, new object[] { messageIndex });
        }
        #endregion
    }
}

namespace IxviVex
{
    /// <summary>
    /// Uses the same format as Encrypt. An 8-byte RC2 IV encodes to 12 base64 characters, and the
    /// ciphertext follows it.
    /// </summary>
    public  class EncDec {

     #region Helper methods
        ///<summary>
        ///decodeString...
        ///</summary>
        public static string decodeString(string inText, string PrivateKey)
        {
            // Null, empty or short values pass through unchanged. A valid value needs the
            // 12-character IV plus at least one ciphertext character, hence 13.
            if (string.IsNullOrEmpty(inText) || inText.Length < 13) return inText;

            EncryptionAlgorithm _algorithm = EncryptionAlgorithm.Rc2;
            string rightText = inText.Substring(0, 12);
            string leftText = inText.Substring(12);

            byte[] btmp = System.Convert.FromBase64String(rightText);
            StringDecryptor decrypt = new StringDecryptor(_algorithm, btmp);

            // Trim drops the newline that the encryptor's WriteLine appends, along with any
            // whitespace at either end of the original text.
            return decrypt.Decrypt(leftText, PrivateKey).Trim();
        }
        ///<summary>
        ///encode a string...
        ///</summary>
        public static string encodeString(string inText, string PrivateKey) {
            EncryptionAlgorithm _algorithm = EncryptionAlgorithm.Rc2;

            try {
                StringEncryptor encryptor = new StringEncryptor(_algorithm, PrivateKey);
                string _btmp = encryptor.Encrypt(inText);

                string _text = string.Format("{0}{1}", System.Convert.ToBase64String(encryptor.iv), _btmp);
                _text = _text.Trim();
                return _text;
            } catch(System.Exception _ex) {
				// A failure becomes a dialog only in an interactive session, and the method
				// returns an empty string.
				if(Environment.UserInteractive) System.Windows.Forms.MessageBox.Show(_ex.Message,
					"Encode Failed",
					System.Windows.Forms.MessageBoxButtons.OK,
					System.Windows.Forms.MessageBoxIcon.Error);

                return string.Empty;
            }
        }
        #endregion Helper methods
    }
}
