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
    public class AuthenticationType
    {
        private string userId_;

        private string password_;

        public AuthenticationType()
        {
        }
        public string userId
        {
            get
            {
                return this.userId_;
            }
            set
            {
                this.userId_ = value;
            }
        }

        public string password
        {
            get
            {
                return this.password_;
            }
            set
            {
                this.password_ = value;
            }
        }
    }
}
