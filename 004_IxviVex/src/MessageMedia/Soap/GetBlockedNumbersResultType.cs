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
    public class GetBlockedNumbersResultType
    {
        private RecipientType[] recipients_;

        private uint found_;

        private uint returned_;

        public GetBlockedNumbersResultType()
        {
        }

        [XmlArrayItem("recipient", IsNullable = false)]
        public RecipientType[] recipients
        {
            get
            {
                return this.recipients_;
            }
            set
            {
                this.recipients_ = value;
            }
        }

        [XmlAttribute]
        public uint found
        {
            get
            {
                return this.found_;
            }
            set
            {
                this.found_ = value;
            }
        }

        [XmlAttribute]
        public uint returned
        {
            get
            {
                return this.returned_;
            }
            set
            {
                this.returned_ = value;
            }
        }
    }
}
