// IxviVex.Corrections: the history field names that Histories.GetField_String switches on (missing). Each constant
// is the name a caller passes for that field.
namespace IxviVex
{
    public static class Corrections
    {
        public const string _HistoryAll_HistoryType = "HistoryAll.HistoryType";
        public const string _History_HistoryType = "History.HistoryType";
        public const string _History_StartTime = "History.StartTime";
        public const string _History_EndTime = "History.EndTime";
        public const string _History_Duration = "History.Duration";
        public const string _History_StartDate = "History.StartDate";
        public const string _History_EndDate = "History.EndDate";
        public const string _History_Regarding = "History.Regarding";
        public const string _History_Notes = "History.Notes";
        public const string _HistoryAll_CreateDate = "HistoryAll.CreateDate";
        public const string _HistoryAll_EditDate = "HistoryAll.EditDate";
        public const string _History_RecordManager = "History.RecordManager";
    }
}
