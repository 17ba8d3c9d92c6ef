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
    public class MessageListType
    {
        private MessageType[] message_;

        private MessageSendModeType sendMode_;

        public MessageListType()
        {
        }

        [XmlElement("message")]
        public MessageType[] message
        {
            get
            {
                return this.message_;
            }
            set
            {
                this.message_ = value;
            }
        }

        [XmlAttribute]
        public MessageSendModeType sendMode
        {
            get
            {
                return this.sendMode_;
            }
            set
            {
                this.sendMode_ = value;
            }
        }
    }
}
