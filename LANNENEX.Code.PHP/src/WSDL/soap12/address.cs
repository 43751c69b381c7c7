/*
 * Defines the base element for the soap12 prefix, whose namespace comes from the owning document's
 * NamespaceManager, and soap12:address, which gives the SOAP 1.2 port its location.
 */
using System.Xml;

namespace LANNENEX.Code.PHP.WSDL
{
    class soap12XmlElement : XmlElement
    {
        public soap12XmlElement(string localName, WSDLDocument doc) : base("soap12", localName, doc.NamespaceManager.LookupNamespace("soap12"), doc) { }
    }
}

namespace LANNENEX.Code.PHP.WSDL.soap12
{
    /// <summary>
    /// <![CDATA[<soap12:address location="" />]]>
    /// </summary>
    class address : soap12XmlElement
    {
        public address(WSDLDocument doc, string location) : base("address", doc)
        {
            if (location != null) CreateAttribute("location", location);
        }
    }
}
