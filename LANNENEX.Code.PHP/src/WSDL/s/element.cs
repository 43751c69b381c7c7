/*
 * Builds s:element nodes in two forms: a named top-level declaration in the schema, which then
 * gets an anonymous complexType child, or a field inside a sequence that carries occurrence,
 * nillable and type attributes.
 */
namespace LANNENEX.Code.PHP.WSDL.s
{
    /// <summary>
    /// <![CDATA[<s:element name="" />]]>
    /// </summary>
    class element : sXmlElement
    {
        private element(WSDLDocument doc) : base("element", doc) { }
        public element(WSDLDocument doc, string name) : this(doc) { if (name != null) CreateAttribute("name", name); }
        /// <summary>
        /// <![CDATA[<s:element minOccurs="" maxOccurs="" name="" type="" />]]>
        /// </summary>
        /// <param name="minOccurs"></param>
        /// <param name="maxOccurs"></param>
        /// <param name="name"></param>
        /// <param name="nillable"></param>
        /// <param name="type"></param>
        public element(WSDLDocument doc, string minOccurs, string maxOccurs, string name, string nillable, string type) : this(doc)
        {
            // Each attribute is added only for a non-null argument, in this fixed order; for
            // example minOccurs "0", maxOccurs "1", name "Id", nillable null and type "s:string"
            // give four attributes and no nillable.
            if (minOccurs != null)  CreateAttribute("minOccurs", minOccurs);
            if (maxOccurs != null)  CreateAttribute("maxOccurs", maxOccurs);
            if (name != null)       CreateAttribute("name", name);
            if (nillable != null)   CreateAttribute("nillable", nillable);
            if (type != null)       CreateAttribute("type", type);
        }

        /// <summary>
        /// <![CDATA[<s:complexType />]]>
        /// </summary>
        /// <returns></returns>
        public complexType complexType() { return (complexType)AppendChild(new complexType(OwnerDocument)); }
    }
}
