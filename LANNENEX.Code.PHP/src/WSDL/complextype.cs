/*
 * Provides the base for schema-prefixed elements, whose namespace is the one WSDLDocument
 * registered under "s", and the s:complexType element, which is named when declared directly in
 * the schema and anonymous inside an s:element, and which holds an s:sequence.
 */
using System.Xml;

namespace LANNENEX.Code.PHP.WSDL
{
    class sXmlElement : XmlElement
    {
        public sXmlElement(string localName, WSDLDocument doc) : base("s", localName, doc.NamespaceManager.LookupNamespace("s"), doc) { }
    }
}

namespace LANNENEX.Code.PHP.WSDL.s
{
    /// <summary>
    /// <![CDATA[<s:complexType name="">]]>
    /// </summary>
    class complexType : sXmlElement
    {
        public complexType(WSDLDocument doc) : base("complexType", doc) { }
        public complexType(WSDLDocument doc, string name) : this(doc) { if (name != null) CreateAttribute("name", name); }

        /// <summary>
        /// <![CDATA[<s:sequence />]]>
        /// </summary>
        /// <returns></returns>
        public sequence sequence() { return (sequence)AppendChild(new sequence(OwnerDocument)); }
    }
}
