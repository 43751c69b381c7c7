/*
 * Builds soap12:operation, the SOAP 1.2 counterpart of soap:operation; WSDLWriter gives it the
 * same soapAction and "document" style as the SOAP 1.1 binding.
 */
namespace LANNENEX.Code.PHP.WSDL.soap12
{
    /// <summary>
    /// <![CDATA[<soap12:operation soapAction="" style="" />]]>
    /// </summary>
    class operation : soap12XmlElement
    {
        public operation(WSDLDocument doc, string soapAction, string style) : base("operation", doc)
        {
            if (soapAction != null) CreateAttribute("soapAction", soapAction);
            if (style != null) CreateAttribute("style", style);
        }
    }
}
