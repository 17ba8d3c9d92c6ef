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
    public class MessageErrorType
    {
        private RecipientType[] recipients_;

        private string content_;

        private MessageErrorCodeType code_;

        private uint sequenceNumber_;
        public MessageErrorType()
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

        public string content
        {
            get
            {
                return this.content_;
            }
            set
            {
                this.content_ = value;
            }
        }

        [XmlAttribute]
        public MessageErrorCodeType code
        {
            get
            {
                return this.code_;
            }
            set
            {
                this.code_ = value;
            }
        }

        [XmlAttribute]
        public uint sequenceNumber
        {
            get
            {
                return this.sequenceNumber_;
            }
            set
            {
                this.sequenceNumber_ = value;
            }
        }
    }
}
