// FenlaVia_MergeRecord: one invoice to merge, grouped by invoice number (the class is missing; written from
// CustomFunctionatlity.GetCompaniesToMerge, which fills it, and the Merge2Word parts that read it, where it stands
// under the name PayPac_MergeRecord).
using System.Collections.Generic;
using Act.Framework.Companies;
using Act.Framework.CustomEntities;

namespace IxviVex
{
    public class FenlaVia_MergeRecord
    {
        /// <summary>The company that pays the invoice.</summary>
        public Company Payer;
        public bool chargeGST;
        public string invoiceNumber;
        /// <summary>Sum of the totals of the invoice's rows.</summary>
        public decimal invoiceTotal;
        /// <summary>The invoice's rows (custom sub-entity "invoices").</summary>
        public List<CustomSubEntity> invoicing;
    }
}
