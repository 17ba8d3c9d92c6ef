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
    public class CheckRepliesBodyType
    {
        private uint maximumReplies_;

        private bool maximumRepliesSpecified_;

        public CheckRepliesBodyType()
        {
        }

        public uint maximumReplies
        {
            get
            {
                return this.maximumReplies_;
            }
            set
            {
                this.maximumReplies_ = value;
            }
        }

        [XmlIgnore]
        public bool maximumRepliesSpecified
        {
            get
            {
                return this.maximumRepliesSpecified_;
            }
            set
            {
                this.maximumRepliesSpecified_ = value;
            }
        }
    }
}
