/*
 * Builds soap:operation; WSDLWriter sets soapAction to the target namespace followed by the method
 * name, and style to "document".
 */
namespace LANNENEX.Code.PHP.WSDL.soap
{
    /// <summary>
    /// <![CDATA[<soap:operation soapAction="" style="" />]]>
    /// </summary>
    class operation : soapXmlElement
    {
        public operation(WSDLDocument doc, string soapAction, string style) : base("operation", doc)
        {
            if (soapAction != null) CreateAttribute("soapAction", soapAction);
            if (style != null) CreateAttribute("style", style);
        }
    }
}
