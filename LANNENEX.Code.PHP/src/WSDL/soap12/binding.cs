/*
 * Builds soap12:binding; WSDLDocument places one in the Soap12 binding with the same HTTP
 * transport value as SOAP 1.1.
 */
namespace LANNENEX.Code.PHP.WSDL.soap12
{
    /// <summary>
    /// <![CDATA[<soap12:binding transport="" />]]>
    /// </summary>
    class binding : soap12XmlElement
    {
        public binding(WSDLDocument doc, string transport) : base("binding", doc)
        {
            if (transport != null) CreateAttribute("transport", transport);
        }
    }
}
