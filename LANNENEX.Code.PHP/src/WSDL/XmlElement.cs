using System.Linq;
using System.Xml;

namespace LANNENEX.Code.PHP.WSDL
{
    #region WSDLDocument base
    /// <summary>
    /// Makes it easy to implement one tag
    /// </summary>
#pragma warning disable 1057, 0108
    abstract class XmlElement : System.Xml.XmlElement
    {
        /// <summary>
        /// So i do not have to cast so often :P
        /// </summary>
        public new WSDLDocument OwnerDocument { get { return (WSDLDocument)base.OwnerDocument; } }

        /// <summary>
        /// Every WSDL tag is created with a fixed prefix and namespace and is owned by the
        /// WSDLDocument that creates it.
        /// </summary>
        public XmlElement(string prefix, string localName, string namespaceURI, WSDLDocument doc) : base(prefix, localName, namespaceURI, doc) { }

        /// <summary>
        /// Easy to use code
        /// </summary>
        /// <param name="name"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        protected XmlAttribute CreateAttribute(string name, string value)
        {
            // An unprefixed attribute gets no namespace.
            return CreateAttribute(null, name, value);
        }

        /// <summary>
        /// So attributes gets the right namespaces
        /// </summary>
        /// <param name="prefix"></param>
        /// <param name="localName"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        protected XmlAttribute CreateAttribute(string prefix, string localName, string value)
        {
            // A prefixed attribute takes its namespace from the document's manager; a null prefix
            // leaves the namespace null.
            var attr = OwnerDocument.CreateAttribute(prefix, localName, prefix == null ? null : OwnerDocument.NamespaceManager.LookupNamespace(prefix));

            attr.Value = value;

            // The attribute is appended as it is created, so attributes appear in call order.
            this.Attributes.Append(attr);

            return attr;
        }
    }
    #endregion
#pragma warning restore 
}
