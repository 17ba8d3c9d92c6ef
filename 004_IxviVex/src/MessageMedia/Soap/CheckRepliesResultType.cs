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
    public class CheckRepliesResultType
    {
        private ReplyType[] replies_;

        private uint returned_;

        private uint remaining_;

        public CheckRepliesResultType()
        {
        }

        [XmlArrayItem("reply", IsNullable = false)]
        public ReplyType[] replies
        {
            get
            {
                return this.replies_;
            }
            set
            {
                this.replies_ = value;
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

        [XmlAttribute]
        public uint remaining
        {
            get
            {
                return this.remaining_;
            }
            set
            {
                this.remaining_ = value;
            }
        }
    }
}
