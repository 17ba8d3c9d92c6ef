// ActMergeClass: the names of the invoice-total merge fields (the class is missing; written from Merge2Word.HtmlMergeForRecord,
// which matches a field's name against these constants).
namespace IxviVex
{
    public static class ActMergeClass
    {
        public const string PAYPAC_TOTAL_COMMA = "PAYPAC_TOTAL_COMMA";
        public const string PAYPAC_TOTAL_DIV = "PAYPAC_TOTAL_DIV";
        public const string PAYPAC_TOTAL_PLAIN = "PAYPAC_TOTAL_PLAIN";
        public const string PAYPAC_TOTAL_INV_NUM = "PAYPAC_TOTAL_INV_NUM";
        public const string PAYPAC_TOTAL_TRANS_NUM = "PAYPAC_TOTAL_TRANS_NUM";
        public const string PAYPAC_TOTAL_TRANS_ID = "PAYPAC_TOTAL_TRANS_ID";
    }
}
