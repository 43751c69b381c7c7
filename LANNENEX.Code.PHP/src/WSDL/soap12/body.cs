/*
 * Builds soap12:body; WSDLWriter adds one with use "literal" under each Soap12 binding input and
 * output.
 */
namespace LANNENEX.Code.PHP.WSDL.soap12
{
    /// <summary>
    /// <![CDATA[<soap12:body use="" />]]>
    /// </summary>
    class body : soap12XmlElement
    {
        public body(WSDLDocument doc, string use) : base("body", doc)
        {
            if (use != null) CreateAttribute("use", use);
        }
    }
}
