/*
 * Wraps an XmlDocument with helpers that create elements, attributes and CDATA sections and append
 * them to a node or to the document itself. The constructors load from a path only when the file
 * exists, and from a stream only when it has data; otherwise the document stays empty. The static
 * variants do the same building against an XmlDocument the caller supplies.
 */
using System.Linq;
using System.Xml;
using System.IO;

namespace XmlHelpers
{
    internal class XmlDocumentWrapper
    {
        public XmlDocument Document;

        public XmlDocumentWrapper ()
        {
            this.Document = new XmlDocument ();
        }
        public XmlDocumentWrapper (string _Filepath)
        {
            this.Document = new XmlDocument ();
            // A missing or empty path is not an error; Document simply stays empty.
            if (!(string.IsNullOrEmpty ( _Filepath )) && File.Exists ( _Filepath ))
            {
                Document.Load ( _Filepath );
            }
        }

        public XmlDocumentWrapper (Stream _XML)
        {
            this.Document = new XmlDocument ();
            // Reading Length needs a seekable stream, and Load reads from the stream's current
            // position.
            if (_XML != null && _XML.Length > 0)
            {
                Document.Load ( _XML );
            }
        }

        public string GetXml ()
        {
            return Document.OuterXml;
        }

        /// <summary>
        /// Appends to the document itself, and an XmlDocument accepts a single root element, so a
        /// second call throws. Empty content produces an element with no text node, which
        /// serializes as a self-closing tag.
        /// </summary>
        public XmlNode AppendElement (string _location, string _content)
        {
            XmlElement _RootNode = Document.CreateElement ( _location );
            if (_content != string.Empty)
            {
                XmlText _GNodeText = Document.CreateTextNode ( _content );
                _RootNode.AppendChild ( _GNodeText );
            }
            Document.AppendChild ( _RootNode );
            return _RootNode;
        }
        /// <summary>
        /// The ref on _ParentNode is never reassigned. The new element is returned so callers can
        /// nest further under it.
        /// </summary>
        public XmlNode AppendChildElement (ref XmlNode _ParentNode, string _location, string _text)
        {
            XmlElement _RootNode = Document.CreateElement ( _location );
            if (_text != string.Empty)
            {
                XmlText _GNodeText = Document.CreateTextNode ( _text );
                _RootNode.AppendChild ( _GNodeText );
            }
            _ParentNode.AppendChild ( _RootNode );
            return _RootNode;
        }

        /// <summary>
        /// When _Node is null the attribute is still created and returned, just not attached to
        /// anything.
        /// </summary>
        public XmlAttribute AddAttribute (ref XmlNode _Node, string _Attribute, string _Value)
        {
            XmlAttribute _att = CreateAttribute ( _Attribute, _Value );
            if (_Node != null)
            {
                _Node.Attributes.Append ( _att );
            }
            return _att;
        }

        public XmlAttribute CreateAttribute (string _Attribute, string _Value)
        {
            XmlAttribute _att = Document.CreateAttribute ( _Attribute );
            _att.Value = _Value;
            return _att;
        }

        public XmlCDataSection AppendCData (ref XmlNode _GNode, string _data)
        {
            XmlCDataSection data = CreateCData ( _data );
            if (_GNode != null)
            {
                _GNode.AppendChild ( data );
            }
            return data;

        }

        public XmlCDataSection CreateCData (string _data)
        {
            XmlCDataSection data = Document.CreateCDataSection ( _data );
            return data;
        }

        /// <summary>
        /// _Descr must be the document that owns _Cordinate, because a node created by one
        /// XmlDocument cannot be appended into another.
        /// </summary>
        public static XmlNode AppendElementTo (ref XmlDocument _Descr, ref XmlNode _Cordinate, string _location, string _content)
        {
            XmlElement _RootNode = _Descr.CreateElement ( _location );
            if (_content != string.Empty)
            {
                XmlText _GNodeText = _Descr.CreateTextNode ( _content );
                _RootNode.AppendChild ( _GNodeText );
            }
            _Cordinate.AppendChild ( _RootNode );
            return _RootNode;
        }

        public static XmlAttribute CreateAttributeFor (ref XmlDocument _Descr, string _Attribute, string _Value)
        {
            XmlAttribute _att = _Descr.CreateAttribute ( _Attribute );
            _att.Value = _Value;
            return _att;
        }

        public static XmlCDataSection CreateCDataFor (ref XmlDocument _Descr, string _data)
        {
            XmlCDataSection data = _Descr.CreateCDataSection ( _data );
            return data;

        }

    }
}
