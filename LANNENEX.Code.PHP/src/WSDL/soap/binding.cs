/*
 * Builds soap:binding; WSDLDocument places one in the SOAP 1.1 binding with the HTTP transport
 * value.
 */
namespace LANNENEX.Code.PHP.WSDL.soap
{
    /// <summary>
    /// <![CDATA[<soap:binding transport="" />]]>
    /// </summary>
    class binding : soapXmlElement
    { 
        public binding(WSDLDocument doc, string transport) : base("binding", doc)
        {
            if (transport != null) CreateAttribute("transport", transport);
        }
    }
}
