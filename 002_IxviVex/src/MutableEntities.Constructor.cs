// The constructor of MutableEntities that Contacts, Companies, Groups, Opportunities and ActLibrary call (missing).
using System.Collections.Generic;
using Act.Framework;

namespace IxviVex
{
    public partial class MutableEntities
    {
        public MutableEntities(ActLibrary actLibrary, RecordType recordType)
        {
            ac = actLibrary;
            actfwk = actLibrary.actfwk;
            this.recordType = recordType;
            TrueValues = new List<string> { "Yes", "Y", "1" };
        }
    }
}
