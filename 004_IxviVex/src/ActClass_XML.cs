using System.Windows.Forms;
using System.Xml;
using System.IO;
namespace IxviVex
{
    /// <summary>
    /// Wraps one XmlDocument. Instance methods build nodes owned by that document, and the static
    /// ones take the document explicitly, since a node can only be appended inside the document
    /// that created it.
    /// </summary>
    class ActClass_XML
    {
        /// <summary>
        /// Make sure you can access this class to add method calls since it doesn't have the typical method set
        /// </summary>
        public System.Xml.XmlDocument document;

        public ActClass_XML()
        {
            this.document = new XmlDocument();
        }
        /// <summary>
        /// A null, empty or nonexistent path leaves an empty document instead of throwing; a file
        /// that exists but holds malformed XML still throws from Load.
        /// </summary>
        public ActClass_XML(string LOAD_FILENAME)
        {
            bool doIt = false;
            if (!string.IsNullOrEmpty(LOAD_FILENAME))
                doIt = File.Exists(LOAD_FILENAME);
            this.document = new XmlDocument();
            if (doIt) this.document.Load(LOAD_FILENAME);
        }
        public string getText()
        {
            return document.OuterXml;
        }

        public XmlNode newRootElement(string TAG, string TEXT)
        {
            // An empty string adds no text node, giving an element such as <tag /> with no
            // children. A null TEXT is not equal to string.Empty, so it goes to CreateTextNode.
            XmlElement elem = this.document.CreateElement(TAG);
            // Make sure that you can include an empty string
            if (TEXT != string.Empty)
            {
                XmlText elemText = this.document.CreateTextNode(TEXT);
                elem.AppendChild(elemText);
            }
            // An XmlDocument accepts only one root element, so a second call throws.
            this.document.AppendChild(elem);
            return elem;
        }

        public XmlNode newElement(ref XmlNode PARENT, string TAG, string TEXT)
        {
            XmlElement elem = this.document.CreateElement(TAG);
            // Make sure that you can include an empty string
            if (TEXT != string.Empty)
            {
                XmlText elemText = this.document.CreateTextNode(TEXT);
                elem.AppendChild(elemText);
            }
            PARENT.AppendChild(elem);
            return elem;
        }

        /// <summary>
        ///  Method to create a new attribute object and append it to the parent node when one is given.
        /// </summary>
        /// <param name="PARENT"></param>
        /// <param name="ATTNAME"></param>
        /// <param name="ATTVALUE"></param>
        /// <returns></returns>
        public XmlAttribute newAttribute(ref XmlNode PARENT, string ATTNAME, string ATTVALUE)
        {
            XmlAttribute attrib = newAttribute(ATTNAME, ATTVALUE);
            // A null parent returns an unattached attribute that the caller can append later.
            if (PARENT != null)
                PARENT.Attributes.Append(attrib);
            return attrib;
        }

        /// <summary>
        /// Method to create new attribute object which is not bound to any parent node. 
        /// The attribute is added to a parent node using the first overloaded method above
        /// </summary>
        /// <param name="ATTNAME"></param>
        /// <param name="ATTVALUE"></param>
        /// <returns></returns>
        public XmlAttribute newAttribute(string ATTNAME, string ATTVALUE)
        {
            XmlAttribute attrib = document.CreateAttribute(ATTNAME);
            attrib.Value = ATTVALUE;
            return attrib;
        }
        /// <summary>
        /// Method to create a CDATA element as a child of the parent node.
        /// </summary>
        /// <param name="PARENTNODE"></param>
        /// <param name="DATA"></param>
        /// <returns></returns>
        public XmlCDataSection newCDATA(ref XmlNode PARENTNODE, string DATA)
        {
            XmlCDataSection volatileNode = this.newCDATA(DATA);
            // As with attributes, a null parent returns a detached CDATA node.
            if (PARENTNODE != null)
                PARENTNODE.AppendChild(volatileNode);
            return volatileNode;
        }

        /// <summary>
        /// Convenience method to create CDATA node
        /// </summary>
        /// <param name="DATA"></param>
        /// <returns></returns>
        public XmlCDataSection newCDATA(string DATA)
        {
            // CDATA keeps markup characters unescaped, but the data must not contain the sequence
            // that closes a CDATA section.
            XmlCDataSection volatileNode = (XmlCDataSection)this.document.CreateCDataSection(DATA);
            return volatileNode;
        }

        public static XmlNode addElement(ref XmlDocument DOC, ref XmlNode PARENT, string TAG, string TEXT)
        {
            XmlElement node = (XmlElement)DOC.CreateElement(TAG);
            // Same empty-string rule as newElement; PARENT must belong to DOC.
            if (TEXT != string.Empty)
            {
                XmlText element = (XmlText)DOC.CreateTextNode(TEXT);
                node.AppendChild(element);
            }
            PARENT.AppendChild(node);
            return node;
        }

        public static XmlAttribute createAttribute(ref XmlDocument DOC, string ATTNAME, string ATTVALUE)
        {
            XmlAttribute attrib = DOC.CreateAttribute(ATTNAME);
            attrib.Value = ATTVALUE;
            return attrib;
        }

        /// <summary>
        /// Create an XMLCDataSection object
        /// </summary>
        /// <param name="DOC"></param>
        /// <param name="DATA"></param>
        /// <returns></returns>
        public static XmlCDataSection createCDATA(ref XmlDocument DOC, string DATA)
        {
            XmlCDataSection volatileNode = DOC.CreateCDataSection(DATA);
            return volatileNode;
        }
    }

}
