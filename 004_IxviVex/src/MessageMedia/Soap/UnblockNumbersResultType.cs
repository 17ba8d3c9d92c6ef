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
    public class UnblockNumbersResultType
    {
        private MessageErrorType[] errors_;

        private uint unblocked_;

        private uint failed_;

        public UnblockNumbersResultType()
        {
        }

        [XmlArrayItem("error", IsNullable = false)]
        public MessageErrorType[] errors
        {
            get
            {
                return this.errors_;
            }
            set
            {
                this.errors_ = value;
            }
        }

        [XmlAttribute]
        public uint unblocked
        {
            get
            {
                return this.unblocked_;
            }
            set
            {
                this.unblocked_ = value;
            }
        }

        [XmlAttribute]
        public uint failed
        {
            get
            {
                return this.failed_;
            }
            set
            {
                this.failed_ = value;
            }
        }
    }
}
