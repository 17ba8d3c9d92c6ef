// Stand-in for the Act! SDK's Office helpers. There is no Outlook: the mail program is the out folder of the
// e-mail stand-in (Act.UI.Email.OutlookMailMessage.OutFolder). Called members only.
using System.IO;

namespace Act.Shared.Utilities
{
    public static partial class OfficeUtilities
    {
        /// <summary>Starts the mail program: here, makes sure the out folder is there.</summary>
        public static void ShowOutlook() { Directory.CreateDirectory(Act.UI.Email.OutlookMailMessage.OutFolder); }
    }
}
