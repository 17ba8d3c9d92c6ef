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
    public class ReplyType
    {
        private string origin_;

        private DateTime received_;

        private string content_;

        private uint receiptId_;

        private uint uid_;

        public ReplyType()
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

        public DateTime received
        {
            get
            {
                return this.received_;
            }
            set
            {
                this.received_ = value;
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
        public uint receiptId
        {
            get
            {
                return this.receiptId_;
            }
            set
            {
                this.receiptId_ = value;
            }
        }

        [XmlAttribute]
        public uint uid
        {
            get
            {
                return this.uid_;
            }
            set
            {
                this.uid_ = value;
            }
        }
    }
}
