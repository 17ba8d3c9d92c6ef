// Stand-in for Outlook Redemption (the COM library Redemption): SafeMailItem as 001's MailComposer uses it.
// It shares the Office stand-in project, beside the Outlook stand-in whose MailItem it wraps.
namespace Redemption
{
    /// <summary>Wraps an Outlook MailItem (Item): recipients added here are the item's recipients.</summary>
    public partial class SafeMailItem
    {
        public SafeMailItem() { }

        public object Item { get; set; }

        public Microsoft.Office.Interop.Outlook.Recipients Recipients { get { return ((Microsoft.Office.Interop.Outlook.MailItem)Item).Recipients; } }
    }
}
