/*
 * Builds the s:sequence node whose element method appends one field declaration per call, so
 * fields keep their call order.
 */
namespace LANNENEX.Code.PHP.WSDL.s
{
    /// <summary>
    /// <![CDATA[<s:sequence />]]>
    /// </summary>
    class sequence : sXmlElement
    {
        public sequence(WSDLDocument doc) : base("sequence", doc) { }

        public element element(string minOccurs, string maxOccurs, string name, string nillable, string type)
        {
            return (element)AppendChild(new element(OwnerDocument, minOccurs, maxOccurs, name, nillable, type));
        }
    }
}
