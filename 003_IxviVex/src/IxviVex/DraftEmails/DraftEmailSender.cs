/*
 * Creates one message through the shared EmailConnector instance. The connector is initialized and
 * a new draft is opened. One recipient, the subject and the body are then set on that draft by its
 * id, and the draft is either sent at once or shown in a draft window. The static helpers take
 * object-typed parameters and cast them back to EmailConnector, so passing any other object throws
 * InvalidCastException.
 */
using Act.UI.Email;
using static HiddenStrings.ObfuscatorRuntime;
namespace IxviVex.DraftEmails
{
    partial class DraftEmailSender
    {
        private IxviVex.ActClass2 actClass;
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public DraftEmailSender(IxviVex.ActClass2 c)
        {
            InitializeBase(this);
            actClass = c;
        }
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ComposeDraft(string toAddress, string toName, string subject, string body, bool plainText, bool sendImmediately)
        {
            int draftId = -1;
            EmailConnector connector = (EmailConnector)GetEmailConnectorInstance();
            EmailConnector.Instance.Initialize(true, false);
            InitializeConnector(connector, true, false);
            // -1 is passed to NewDraft as its short argument, and the returned id keys every later
            // call on this draft.
            draftId = NewDraftId(connector, -1);
            // Only one To recipient is added, with the name passed as given and the last two
            // arguments fixed at null and an empty string.
            connector.ToAdd(draftId, toAddress, toName, null, "");
            connector.SetSubject(draftId, subject);
            MimeType mimeType;
            // For example, plainText=false tags the body as text_html, while true tags it as
            // PlainText.
            if (!plainText)
            {
                mimeType = MimeType.text_html;
            }
            else
            {
                mimeType = MimeType.PlainText;
            }
            connector.SetBody(draftId, false, mimeType, body);
            // When false, the draft is not sent but opened in a window for the user to edit and
            // send.
            if (sendImmediately)
            {
                connector.Send(draftId);
            }
            else
            {
                connector.OpenDraftWindow(draftId);
            }
        }
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetEmailConnectorInstance()
        {
            return EmailConnector.Instance;
        }
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool InitializeConnector(object c, bool e, bool o)
        {
            return ((EmailConnector)c).Initialize(e, o);
        }
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static int NewDraftId(object c, short e)
        {
            return ((EmailConnector)c).NewDraft(e);
        }
    }
}
