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
    public class MessageType
    {
        private string origin_;

        private RecipientType[] recipients_;

        private bool deliveryReport_;

        private byte validityPeriod_;

        private DateTime scheduled_;

        private bool scheduledSpecified_;

        private string content_;

        private MessageFormatType format_;

        private uint sequenceNumber_;

        public MessageType()
        {
        }

        public string origin
        {
            get
            {
                return this.origin_;
            }
            set
            {
                this.origin_ = value;
            }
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

        public bool deliveryReport
        {
            get
            {
                return this.deliveryReport_;
            }
            set
            {
                this.deliveryReport_ = value;
            }
        }

        public byte validityPeriod
        {
            get
            {
                return this.validityPeriod_;
            }
            set
            {
                this.validityPeriod_ = value;
            }
        }

        public DateTime scheduled
        {
            get
            {
                return this.scheduled_;
            }
            set
            {
                this.scheduled_ = value;
            }
        }

        [XmlIgnore]
        public bool scheduledSpecified
        {
            get
            {
                return this.scheduledSpecified_;
            }
            set
            {
                this.scheduledSpecified_ = value;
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
        public MessageFormatType format
        {
            get
            {
                return this.format_;
            }
            set
            {
                this.format_ = value;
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
