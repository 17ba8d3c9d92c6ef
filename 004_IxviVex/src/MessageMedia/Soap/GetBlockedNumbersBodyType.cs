using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml.Serialization;

namespace IxviVex.MessageMedia.Soap {
    [GeneratedCode("System.Xml", "4.8.3752.0")]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    [Serializable]
    [XmlType(Namespace = "http://xml.m4u.com.au/2009")]
    public class GetBlockedNumbersBodyType
    {
        private uint maximumRecipients_;

        private bool maximumRecipientsSpecified_;

        public GetBlockedNumbersBodyType()
        {
        }

        public uint maximumRecipients
        {
            get
            {
                return this.maximumRecipients_;
            }
            set
            {
                this.maximumRecipients_ = value;
            }
        }

        [XmlIgnore]
        public bool maximumRecipientsSpecified
        {
            get
            {
                return this.maximumRecipientsSpecified_;
            }
            set
            {
                this.maximumRecipientsSpecified_ = value;
            }
        }
    }
}
