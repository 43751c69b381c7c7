/*
 * Defines base elements for the soap, http and soapenc prefixes, each resolving its namespace
 * through the owning document's NamespaceManager, and the soap:address element that gives the SOAP
 * 1.1 port its endpoint location.
 */
using System.Xml;

namespace LANNENEX.Code.PHP.WSDL
{
    class soapXmlElement : XmlElement
    {
        public soapXmlElement(string localName, WSDLDocument doc) : base("soap", localName, doc.NamespaceManager.LookupNamespace("soap"), doc) { }
    }
}

namespace LANNENEX.Code.PHP.WSDL
{
    class httpXmlElement : XmlElement
    {
        public httpXmlElement(string localName, WSDLDocument doc) : base("http", localName, doc.NamespaceManager.LookupNamespace("http"), doc) { }
    }
}

namespace LANNENEX.Code.PHP.WSDL
{
    class soapencXmlElement : XmlElement
    {
        public soapencXmlElement(string localName, WSDLDocument doc) : base("soapenc", localName, doc.NamespaceManager.LookupNamespace("soapenc"), doc) { }
    }
}

namespace LANNENEX.Code.PHP.WSDL.soap
{
    /// <summary>
    /// <![CDATA[<soap:address location="" />]]>
    /// </summary>
    class address : soapXmlElement
    {
        public address(WSDLDocument doc, string location) : base("address", doc) 
        { 
            // WSDLDocument passes the location it was given, or the target namespace when that
            // location is null.
            if(location != null) CreateAttribute("location", location); 
        }
    }
}
