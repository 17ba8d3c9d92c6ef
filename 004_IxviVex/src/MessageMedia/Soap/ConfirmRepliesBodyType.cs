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
    public class ConfirmRepliesBodyType
    {
        private ConfirmItemType[] replies_;

        public ConfirmRepliesBodyType()
        {
        }

        [XmlArrayItem("reply", IsNullable = false)]
        public ConfirmItemType[] replies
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
    }
}
