using System.Xml;

namespace XmlHelpers
{
    /// <summary>
    /// Instance helpers need document set before use; the static helpers take the document
    /// explicitly instead.
    /// </summary>
    internal class XmlBuilder
    {
        public XmlDocument document;
        public string ToXmlString()
        {
            // return objects
            string p_isWhat = default(string);

            p_isWhat = document.OuterXml;
            return p_isWhat;
        }
        public XmlNode CreateElementWithText(string _NodeName, string _NodeValue)
        {
            // return objects
            XmlNode p_isWhat = default(XmlNode);

            // service local objects
            XmlElement p_item = default(XmlElement);

            p_item = document.CreateElement(_NodeName);
            if (true)
            {
                var argstring2 = _NodeValue;
                // An empty value leaves the element with no child, so it serialises as a
                // self-closing tag; a null value still gets a text node.
                if ((string)argstring2 != string.Empty)
                {
                    XmlText p_newElementValue = default(XmlText);

                    p_newElementValue = document.CreateTextNode(_NodeValue);
                    p_item.AppendChild(p_newElementValue);
                }
            }
            // Appends directly to the document root, so a second call fails because a document may
            // hold only one root element.
            document.AppendChild(p_item);
            p_isWhat = p_item;
            return p_isWhat;
        }
        public XmlNode AppendElement(ref XmlNode ParentNode, string _NodeName, string _NodeValue)
        {
            // return objects
            XmlNode p_isWhat = default(XmlNode);

            // service local objects
            XmlElement p_item = default(XmlElement);
            XmlText p_newElementValue = default(XmlText);

            if (true)
            {
                p_item = document.CreateElement(_NodeName);
                if (true)
                {
                    var argstring2 = _NodeValue;
                    if ((string)argstring2 != string.Empty)
                    {
                        p_newElementValue = document.CreateTextNode(_NodeValue);
                        p_item.AppendChild(p_newElementValue);
                    }
                }
                // The element is created by this document, so ParentNode must belong to the same
                // document or AppendChild throws.
                ParentNode.AppendChild(p_item);
            }
            p_isWhat = p_item;
            return p_isWhat;
        }
        public XmlAttribute AppendAttribute(ref XmlNode ParentNode, string _attributeName, string _AttributeValue)
        {
            // return objects
            XmlAttribute p_isWhat = default(XmlAttribute);

            // service local objects
            XmlAttribute attrib = default(XmlAttribute);

            if (true)
            {
                attrib = CreateAttribute2(_attributeName, _AttributeValue);
                // With a null parent the attribute is still created and returned but left
                // unattached.
                if (ParentNode is object)
                {
                    // Appending an attribute whose name already exists on the parent replaces the
                    // earlier one.
                    ParentNode.Attributes.Append(attrib);
                }
            }
            p_isWhat = attrib;
            return p_isWhat;
        }
        public XmlAttribute CreateAttribute2(string _attributeName, string _AttributeValue)
        {
            // return objects
            XmlAttribute p_isWhat = default(XmlAttribute);

            // service local objects
            XmlAttribute attrib = default(XmlAttribute);

            attrib = document.CreateAttribute(_attributeName);
            // The value is escaped on output, so quotes and ampersands need no pre-encoding.
            attrib.Value = _AttributeValue;
            return attrib;
        }

        // Function wraps string values in a CDATA block safely
        public XmlCDataSection AppendCDataSection(ref XmlNode ParentNode, string NodeValue)
        {
            // return objects
            XmlCDataSection p_isWhat = default(XmlCDataSection);

            // service local objects
            XmlCDataSection docCDATA = default(XmlCDataSection);

            // Call the CData Wrap code
            docCDATA = CreateCDataSection2(NodeValue);
            // Add the new node to the parent node
            if (ParentNode is object)
            {
                // A null parent leaves the section detached; the caller can still insert the
                // returned node.
                ParentNode.AppendChild(docCDATA);
            }

            // Return the node to the caller, in case this is useful to them
            p_isWhat = docCDATA;
            return p_isWhat;
        }
        public XmlCDataSection CreateCDataSection2(string NodeValue)
        {
            // return objects
            XmlCDataSection p_isWhat = default(XmlCDataSection);

            // service local objects
            XmlCDataSection docCDATA;

            // Create a new CData node with the documents values
            docCDATA = document.CreateCDataSection(NodeValue);
            p_isWhat = docCDATA;
            return p_isWhat;
        }

        // xml routines (no instanciation required)
        public static XmlNode AppendTextElement(ref XmlDocument xmlDoc, ref XmlNode xmlLastNode, string _NodeName, string _NodeValue)
        {
            // return objects
            XmlNode p_isWhat = default(XmlNode);

            // service local objects
            XmlElement item;
            XmlText newElementValue = default(XmlText);

            if (true)
            {
                item = xmlDoc.CreateElement(_NodeName);
                if (true)
                {
                    var argstring2 = _NodeValue;
                    // Same rule as the instance helpers: empty text adds no child node, giving an
                    // empty element.
                    if ((string)argstring2 != string.Empty)
                    {
                        newElementValue = xmlDoc.CreateTextNode(_NodeValue);
                        item.AppendChild(newElementValue);
                    }
                }
                // xmlLastNode must come from xmlDoc; a node from another document makes
                // AppendChild throw.
                xmlLastNode.AppendChild(item);
            }
            p_isWhat = item;
            return p_isWhat;
        }
        // <node attributename="attributevalue">blah</node>
        public static XmlAttribute CreateAttributeWithValue(ref XmlDocument xmlDoc, string _attributeName, string _AttributeValue)
        {
            // return objects
            XmlAttribute p_isWhat = default(XmlAttribute);

            // service local objects
            XmlAttribute attrib;

            if (true)
            {
                // Created but not attached; the caller adds it to a node's Attributes collection.
                attrib = xmlDoc.CreateAttribute(_attributeName);
                attrib.Value = _AttributeValue;
            }
            p_isWhat = attrib;
            return p_isWhat;
        }
        // <node><![CDATA[blah needs to go here]]></node>
        public static XmlCDataSection CreateCDataSectionStatic(ref XmlDocument xmlDoc, string NodeValue)
        {
            // return objects
            XmlCDataSection p_isWhat = default(XmlCDataSection);

            // service local objects
            XmlCDataSection docCDATA;

            // Create the new cdata node with the values passed by the caller
            docCDATA = xmlDoc.CreateCDataSection(NodeValue);

            // Return the node to the caller, in case this is useful to them
            p_isWhat = docCDATA;
            return p_isWhat;
        }
    }
}
