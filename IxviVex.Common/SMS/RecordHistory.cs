// IxviVex.RecordHistory: the missing enum that the SMS senders of 003 and 004 take (ActClass_SMS and its callers).
// How a sent or received SMS is written to Act! history. "No record" is the default value (004 ActClass_SMS tests
// `!= default(RecordHistory)`); 003 spells it History_None or No, 004 NoRecord.
namespace IxviVex
{
    public enum RecordHistory
    {
        NoRecord = 0,
        NoHistoryDetails,
        FullHistoryDetails,
        History_None = NoRecord,
        No = NoRecord
    }
}
