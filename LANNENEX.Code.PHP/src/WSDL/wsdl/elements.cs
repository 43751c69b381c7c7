/*
 * Defines the wsdl-prefixed elements that make up a WSDL 1.1 skeleton, plus a base for
 * tns-prefixed elements. Each class sets its attributes in the constructor, skipping null
 * arguments, and offers factory methods that append a typed child at the end of itself and return
 * it, so callers can keep building downward. definitions is the root; WSDLDocument creates types,
 * portType, two bindings and a service under it and inserts messages after types. operation serves
 * both under portType, with message references, and under a binding, with SOAP operation and body
 * children.
 */
using System.Xml;

namespace LANNENEX.Code.PHP.WSDL
{
    /// <summary>
    /// Intermediate bases like this fix the prefix, so each subclass supplies only its local name.
    /// </summary>
    class wsdlXmlElement : XmlElement
    {
        /// <summary>
        /// The wsdl prefix resolves to the namespace WSDLDocument registered under it, so these
        /// elements serialize with the wsdl: prefix.
        /// </summary>
        public wsdlXmlElement(string localName, WSDLDocument doc) : base("wsdl", localName, doc.NamespaceManager.LookupNamespace("wsdl"), doc) { }
    }
}

namespace LANNENEX.Code.PHP.WSDL
{
    class tnsXmlElement : XmlElement
    {
        /// <summary>
        /// The tns prefix resolves to the target namespace that the WSDLDocument constructor adds
        /// after the fixed prefixes.
        /// </summary>
        public tnsXmlElement(string localName, WSDLDocument doc) : base("tns", localName, doc.NamespaceManager.LookupNamespace("tns"), doc) { }
    }
}

namespace LANNENEX.Code.PHP.WSDL.wsdl
{
    /// <summary>
    /// <![CDATA[<wsdl:binding name="" type="" />]]>
    /// </summary>
    class binding : wsdlXmlElement
    {
        /// <summary>
        /// type names the portType as a qualified tns reference; WSDLDocument gives both the Soap
        /// and Soap12 bindings the type tns:{name}Soap, so both describe the same portType.
        /// </summary>
        public binding(WSDLDocument doc, string name, string type) : base("binding", doc)
        {
            // A null name or type leaves that attribute out entirely rather than writing an empty
            // one.
            if (name != null) CreateAttribute("name", name);
            if (type != null) CreateAttribute("type", type);
        }

        /// <summary>
        /// <![CDATA[<soap:binding transport="" />]]>
        /// </summary>
        /// <returns></returns>
        public soap.binding soap_binding(string transport) { return (soap.binding)AppendChild(new soap.binding(OwnerDocument, transport)); }

        /// <summary>
        /// <![CDATA[<soap12:binding transport="" />]]>
        /// </summary>
        /// <returns></returns>
        public soap12.binding soap12_binding(string transport) { return (soap12.binding)AppendChild(new soap12.binding(OwnerDocument, transport)); }

        /// <summary>
        /// <![CDATA[<wsdl:operation name="" />]]>
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public operation operation(string name) { return (operation)AppendChild(new operation(OwnerDocument, name)); }
    }

    /// <summary>
    /// <![CDATA[<wsdl:output message="" />]]>
    /// </summary>
    class output : wsdlXmlElement
    {
        /// <summary>
        /// Parameterless form used inside binding operations, where the output carries only a
        /// soap:body or soap12:body child and no message reference.
        /// </summary>
        public output(WSDLDocument doc) : base("output", doc) { }
        /// <summary>
        /// Form used under portType operations; message holds a qualified reference such as
        /// tns:GetSoapOut, matching a message WSDLWriter added to the document.
        /// </summary>
        public output(WSDLDocument doc, string message) : this(doc)
        {
            if (message != null) CreateAttribute("message", message);
        }

        /// <summary>
        /// <![CDATA[<soap:body use="" />]]>
        /// </summary>
        /// <returns></returns>
        public soap.body soap_body(string use) { return (soap.body)AppendChild(new soap.body(OwnerDocument, use)); }

        /// <summary>
        /// <![CDATA[<soap12:body use="" />]]>
        /// </summary>
        /// <returns></returns>
        public soap12.body soap12_body(string use) { return (soap12.body)AppendChild(new soap12.body(OwnerDocument, use)); }
    }

    /// <summary>
    /// <![CDATA[<wsdl:input message="" />]]>
    /// </summary>
    class input : wsdlXmlElement
    {
        /// <summary>
        /// Bare input for binding operations; its body child, not a message attribute, describes
        /// the encoding.
        /// </summary>
        public input(WSDLDocument doc) : base("input", doc) { }
        /// <summary>
        /// Form used under portType operations, for example message tns:GetSoapIn for a method
        /// named Get.
        /// </summary>
        public input(WSDLDocument doc, string message) : this(doc)
        {
            if (message != null) CreateAttribute("message", message);
        }

        /// <summary>
        /// <![CDATA[<soap:body use="" />]]>
        /// </summary>
        /// <returns></returns>
        public soap.body soap_body(string use) { return (soap.body)AppendChild(new soap.body(OwnerDocument, use)); }

        /// <summary>
        /// <![CDATA[<soap12:body use="" />]]>
        /// </summary>
        /// <returns></returns>
        public soap12.body soap12_body(string use) { return (soap12.body)AppendChild(new soap12.body(OwnerDocument, use)); }
    }

    /// <summary>
    /// <![CDATA[<wsdl:message name="" />]]>
    /// </summary>
    class message : wsdlXmlElement
    {
        /// <summary>
        /// WSDLWriter creates these through WSDLDocument.message, which inserts them after types
        /// and earlier messages, rather than through definitions.message, which would append them
        /// after service.
        /// </summary>
        public message(WSDLDocument doc, string name) : base("message", doc) { if (name != null) CreateAttribute("name", name); }

        /// <summary>
        /// <![CDATA[<wsdl:part name="" element="" />]]>
        /// </summary>
        /// <returns></returns>
        public part part(string name, string element) { return (part)AppendChild(new part(OwnerDocument, name, element)); }
    }

    /// <summary>
    /// <![CDATA[<wsdl:operation name="" />]]>
    /// </summary>
    class operation : wsdlXmlElement
    {
        /// <summary>
        /// Shared by portType and binding operations; WSDLWriter gives both the method name, so
        /// each binding operation matches the abstract operation of the same name.
        /// </summary>
        public operation(WSDLDocument doc, string name) : base("operation", doc) { if (name != null) CreateAttribute("name", name); }

        /// <summary>
        /// <![CDATA[<wsdl:input message="" />]]>
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
        public input input(string message) { return (input)AppendChild(new input(OwnerDocument, message)); }

        /// <summary>
        /// <![CDATA[<wsdl:output message="" />]]>
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
        public output output(string message) { return (output)AppendChild(new output(OwnerDocument, message)); }

        /// <summary>
        /// <![CDATA[<soap:operation soapAction="" style="" />]]>
        /// </summary>
        /// <returns></returns>
        public soap.operation soap_operation(string soapAction, string style) { return (soap.operation)AppendChild(new soap.operation(OwnerDocument, soapAction, style)); }

        /// <summary>
        /// <![CDATA[<soap12:operation soapAction="" style="" />]]>
        /// </summary>
        /// <returns></returns>
        public soap12.operation soap12_operation(string soapAction, string style) { return (soap12.operation)AppendChild(new soap12.operation(OwnerDocument, soapAction, style)); }
        /// <summary>
        /// These parameterless overloads append input and output without a message attribute;
        /// WSDLWriter calls them on binding operations and the message overloads on portType
        /// operations.
        /// </summary>
        public input input() { return (input)AppendChild(new input(OwnerDocument)); }
        public output output() { return (output)AppendChild(new output(OwnerDocument)); }
    }

    /// <summary>
    /// <![CDATA[<wsdl:part name="" element="" />]]>
    /// </summary>
    class part : wsdlXmlElement
    {
        /// <summary>
        /// element refers to a top-level schema element by qualified name; WSDLWriter uses part
        /// name "parameters" with tns:Get or tns:GetResponse for a method Get.
        /// </summary>
        public part(WSDLDocument doc, string name, string element) : base("part", doc)
        {
            if (name != null) CreateAttribute("name", name);
            if (element != null) CreateAttribute("element", element);
        }
    }

    /// <summary>
    /// <![CDATA[<wsdl:port name="" binding="" />]]>
    /// </summary>
    class port : wsdlXmlElement
    {
        /// <summary>
        /// binding names the wsdl:binding this port exposes; WSDLDocument pairs the Soap port with
        /// tns:{name}Soap and the Soap12 port with tns:{name}Soap12.
        /// </summary>
        public port(WSDLDocument doc, string name, string binding) : base("port", doc)
        {
            if (name != null) CreateAttribute("name", name);
            if (binding != null) CreateAttribute("binding", binding);
        }

        /// <summary>
        /// <![CDATA[<soap:address location="" />]]>
        /// </summary>
        /// <returns></returns>
        public soap.address soap_address(string location) { return (soap.address)AppendChild(new soap.address(OwnerDocument, location)); }

        /// <summary>
        /// <![CDATA[<soap12:address location="" />]]>
        /// </summary>
        /// <returns></returns>
        public soap12.address soap12_address(string location) { return (soap12.address)AppendChild(new soap12.address(OwnerDocument, location)); }
    }

    /// <summary>
    /// <![CDATA[<wsdl:portType name="" />]]>
    /// </summary>
    class portType : wsdlXmlElement
    {
        /// <summary>
        /// Holds the abstract operations; WSDLDocument creates a single one named {name}Soap, which
        /// both bindings reference through their type attribute.
        /// </summary>
        public portType(WSDLDocument doc, string name) : base("portType", doc) { if (name != null) CreateAttribute("name", name); }

        /// <summary>
        /// <![CDATA[<wsdl:operation name="" />]]>
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public operation operation(string name) { return (operation)AppendChild(new operation(OwnerDocument, name)); }
    }

    /// <summary>
    /// <![CDATA[<wsdl:service name="" />]]>
    /// </summary>
    class service : wsdlXmlElement
    {
        /// <summary>
        /// WSDLDocument creates a single service carrying the document's name, holding one SOAP 1.1
        /// and one SOAP 1.2 port.
        /// </summary>
        public service(WSDLDocument doc, string name) : base("service", doc) { if (name != null) CreateAttribute("name", name); }

        /// <summary>
        /// <![CDATA[<wsdl:port name="" binding="" />]]>
        /// </summary>
        /// <returns></returns>
        public port port(string name, string binding) { return (port)AppendChild(new port(OwnerDocument, name, binding)); }
    }
    
    /// <summary>
    /// <![CDATA[<wsdl:types />]]>
    /// </summary>
    class types : wsdlXmlElement
    {
        /// <summary>
        /// Carries no attributes; WSDLDocument creates exactly one s:schema inside it, and
        /// WSDLWriter puts all schema declarations there.
        /// </summary>
        public types(WSDLDocument doc) : base("types", doc) { } 

        /// <summary>
        /// <![CDATA[<s:schema elementFormDefault="" targetNamespace="" >]]>
        /// </summary>
        /// <returns></returns>
        public s.schema s_schema(string elementFormDefault, string targetNamespace) { return (s.schema)AppendChild(new s.schema(OwnerDocument, elementFormDefault, targetNamespace)); }
    }

    /// <summary>
    /// <![CDATA[<wsdl:definitions targetNamespace="" />]]>
    /// </summary>
    class definitions : wsdlXmlElement 
    {
        /// <summary>
        /// Root of the document; targetNamespace receives the value registered under tns, and
        /// WSDLDocument adds the xmlns declarations for each prefix to it after appending it to the
        /// document.
        /// </summary>
        public definitions(WSDLDocument doc, string targetNamespace) : base("definitions", doc) { if (targetNamespace != null) CreateAttribute("targetNamespace", targetNamespace); }

        /// <summary>
        /// <![CDATA[<wsdl:types />]]>
        /// </summary>
        /// <returns></returns>
        public types types() { return (types)AppendChild(new types(OwnerDocument)); }

        /// <summary>
        /// <![CDATA[<wsdl:message name="" />]]>
        /// </summary>
        /// <returns></returns>
        public message message(string name) { return (message)AppendChild(new message(OwnerDocument, name)); }

        /// <summary>
        /// <![CDATA[<wsdl:portType name="" />]]>
        /// </summary>
        /// <returns></returns>
        public portType portType(string name) { return (portType)AppendChild(new portType(OwnerDocument, name)); }

        /// <summary>
        /// <![CDATA[<wsdl:binding name="" type="" />]]>
        /// </summary>
        /// <returns></returns>
        public binding binding(string name, string type) { return (binding)AppendChild(new binding(OwnerDocument, name, type)); }

        /// <summary>
        /// <![CDATA[<wsdl:service name="" />]]>
        /// </summary>
        /// <returns></returns>
        public service service(string name) { return (service)AppendChild(new service(OwnerDocument, name)); }
    }
}
