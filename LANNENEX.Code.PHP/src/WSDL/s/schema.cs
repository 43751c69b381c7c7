/*
 * Builds the s:schema node inside wsdl:types that collects top-level elements and named
 * complexTypes; both factories append at the end, so declarations appear in the order they are
 * requested.
 */
namespace LANNENEX.Code.PHP.WSDL.s
{
    /// <summary>
    /// <![CDATA[<s:schema elementFormDefault="" targetNamespace="" >]]>
    /// </summary>
    class schema : sXmlElement
    {
        public schema(WSDLDocument doc, string elementFormDefault, string targetNamespace)
            : base("schema", doc)
        {
            // WSDLDocument passes "qualified" and the target namespace here.
            if (elementFormDefault != null) CreateAttribute("elementFormDefault", elementFormDefault);
            if (targetNamespace != null) CreateAttribute("targetNamespace", targetNamespace);
        }

        /// <summary>
        /// <![CDATA[<s:element />]]>
        /// </summary>
        /// <returns></returns>
        public element element(string name) { return (element)AppendChild(new element(OwnerDocument, name)); }

        /// <summary>
        /// <![CDATA[<s:complexType />]]>
        /// </summary>
        /// <returns></returns>
        public complexType complexType(string name) { return (complexType)AppendChild(new complexType(OwnerDocument, name)); }
    }
}
