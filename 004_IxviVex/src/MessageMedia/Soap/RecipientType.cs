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
    public class RecipientType
    {
        private uint uid_;
        private string value_;
        [XmlText]
        public string Value {
            get
            {
                return this.value_;
            }
            set
            {
                this.value_ = value;
            }
        }
        [DefaultValue(typeof(uint), "0")]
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
