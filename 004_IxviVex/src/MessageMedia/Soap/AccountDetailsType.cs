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
    public class AccountDetailsType
    {
        private string type_;

        private uint creditLimit_;

        private uint creditRemaining_;

        public AccountDetailsType()
        {
        }

        [XmlAttribute]
        public string type
        {
            get
            {
                return this.type_;
            }
            set
            {
                this.type_ = value;
            }
        }

        [XmlAttribute]
        public uint creditLimit
        {
            get
            {
                return this.creditLimit_;
            }
            set
            {
                this.creditLimit_ = value;
            }
        }

        [XmlAttribute]
        public uint creditRemaining
        {
            get
            {
                return this.creditRemaining_;
            }
            set
            {
                this.creditRemaining_ = value;
            }
        }
    }
}
