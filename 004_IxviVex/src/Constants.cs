// IxviVex.Constants: the missing marks that ActClass_SMS_MessageMedia_SOAP writes into and looks for in alert
// histories. A template name holding a curly merge field ("{<contactfield>.Name}") is merged per recipient
// (ActClass_TextMerge.MergeText_CurlyBackets); DatePrefix sits between the activity id and the activity date in the
// alert id, which ActClass_SMSAlerts.HasMessageBeenSent searches as "Activity '<id>' Date '<yyyy-MM-dd>'".
namespace IxviVex
{
    internal static class Constants
    {
        public const string DocumentMergePrefix = "{";
        public const string DatePrefix = " Date ";
    }
}
