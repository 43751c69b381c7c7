/*
 * Builds soap:body; WSDLWriter adds one with use "literal" under each binding input and output.
 */
namespace LANNENEX.Code.PHP.WSDL.soap
{
    /// <summary>
    /// <![CDATA[<soap:body use="" />]]>
    /// </summary>
    class body : soapXmlElement
    {
        public body(WSDLDocument doc, string use) : base("body", doc)
        {
            if (use != null) CreateAttribute("use", use);
        }
    }
}
