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
    public class SendMessagesResultType
    {
        private MessageErrorType[] errors_;

        private uint sent_;

        private uint failed_;

        public SendMessagesResultType()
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
        public uint sent
        {
            get
            {
                return this.sent_;
            }
            set
            {
                this.sent_ = value;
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
