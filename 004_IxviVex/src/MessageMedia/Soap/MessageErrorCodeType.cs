using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml.Serialization;

namespace IxviVex.MessageMedia.Soap {
    [GeneratedCode("System.Xml", "4.8.3752.0")]
    [Serializable]
    [XmlType(Namespace = "http://xml.m4u.com.au/2009")]
    public enum MessageErrorCodeType
    {
        invalidRecipient,

        noCredit,

        emptyMessage
    }
}
