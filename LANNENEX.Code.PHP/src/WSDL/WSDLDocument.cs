using LANNENEX.Interface;
using System.Collections.Generic;
using System.Xml;

namespace LANNENEX.Code.PHP.WSDL
{
#pragma warning disable 0108

    /// <summary>
    /// Represents a remote webservice document in terms of WSDL (version 1)
    /// </summary>
    class WSDLDocument : XmlDocument
    {
        public const string soap = "soap";
        public const string soapenc = "soapenc";
        public const string wsdl = "wsdl";
        public const string tns = "tns";
        public const string s = "s";
        public const string soap12 = "soap12";
        public const string http = "http";

        /// <summary>
        /// Makes it possible to encapsulate xml:tags in the documents format
        /// </summary>
        public readonly XmlNamespaceManager NamespaceManager;
        /// <summary>
        /// The documents (xml) declaration
        /// </summary>
        public readonly XmlDeclaration Declaration;
        public readonly wsdl.definitions wsdl_definitions;
        public readonly wsdl.types wsdl_types;
        public readonly s.schema s_schema;
        public readonly wsdl.portType wsdl_portType;
        public readonly wsdl.binding wsdl_binding;
        public readonly wsdl.binding wsdl_binding12;
        public readonly wsdl.service wsdl_service;
        public readonly wsdl.port wsdl_port;
        public readonly wsdl.port wsdl_port12;
        /// <summary>
        /// A shortcut for service-namespaces       
        /// </summary>
        public readonly string TargetNamespace;

        /// <summary>
        /// Prefix to namespace map that the constructor registers with the namespace manager and
        /// also writes out as xmlns attributes on the root element.
        /// </summary>
        private static readonly IDictionary<string, string> Namespaces = new NamespacesDictionary
        {
			{ WSDLDocument.soap, "http://schemas.xmlsoap.org/wsdl/soap/" },
			{ WSDLDocument.soapenc, "http://schemas.xmlsoap.org/soap/encoding/" },
			{ WSDLDocument.wsdl, "http://schemas.xmlsoap.org/wsdl/" },
			{ WSDLDocument.s, "http://www.w3.org/2001/XMLSchema" },
			{ WSDLDocument.soap12, "http://schemas.xmlsoap.org/wsdl/soap12/" },
			{ WSDLDocument.http, "http://schemas.xmlsoap.org/wsdl/http/" },
        };

        /// <summary>
        /// Simply stores the last thing that was added
        /// </summary>
        private System.Xml.XmlElement LastInserted;

        /// <summary>
        /// Named subclass of Dictionary, used only to hold the static namespace table above.
        /// </summary>
        private class NamespacesDictionary : Dictionary<string, string>
        {
            public NamespacesDictionary() : base() { }
        }

        /// <summary>
        /// Builds the fixed skeleton: definitions, then types and schema, portType, the two
        /// bindings and the service with two ports. AddMethod later fills these in per method.
        /// </summary>
        public WSDLDocument(string name, string targetNamespace, string location) : base(new NameTable())
        {
            TargetNamespace = targetNamespace;

            // The manager must share this document's NameTable so that prefix and namespace
            // lookups match the names the elements are created with.
            NamespaceManager = new XmlNamespaceManager(base.NameTable);
            foreach (var kv in Namespaces)
                NamespaceManager.AddNamespace(kv.Key, kv.Value);

            //add the targetnamespace to the namespaces
            NamespaceManager.AddNamespace(tns, targetNamespace);

            //add some arbitrary configuration specific xml
            #region create Nodes
            wsdl_definitions = new wsdl.definitions(this, NamespaceManager.LookupNamespace(tns));
            // Children are appended in call order, so types stays the first child of definitions
            // and the messages inserted after it come before portType.
            wsdl_types = wsdl_definitions.types();
            s_schema = wsdl_types.s_schema("qualified", NamespaceManager.LookupNamespace(tns));
            wsdl_portType = wsdl_definitions.portType(name + "Soap");
            // Both bindings point their type at the single portType named name + "Soap".
            wsdl_binding = wsdl_definitions.binding(name + "Soap", "tns:" + name + "Soap");
            wsdl_binding.soap_binding("http://schemas.xmlsoap.org/soap/http");
            wsdl_binding12 = wsdl_definitions.binding(name + "Soap12", "tns:" + name + "Soap");
            wsdl_binding12.soap12_binding("http://schemas.xmlsoap.org/soap/http");
            wsdl_service = wsdl_definitions.service(name);
            wsdl_port = wsdl_service.port(name + "Soap", "tns:" + name + "Soap");
            // With a null location, the target namespace is used as the endpoint address of both
            // ports.
            wsdl_port.soap_address(location == null ? targetNamespace : location);
            wsdl_port12 = wsdl_service.port(name + "Soap12", "tns:" + name + "Soap12");
            wsdl_port12.soap12_address(location == null ? targetNamespace : location);
            #endregion

            //append the xml declaration and definition tag
            AppendChild(Declaration = base.CreateXmlDeclaration("1.0", "utf-8", null));
            // Must follow the declaration, so that definitions becomes the document element after
            // the XML declaration.
            AppendChild(wsdl_definitions);

            //now manually set the namespace declarations
            foreach (var prefix in Namespaces.Keys)
                wsdl_definitions.SetAttribute("xmlns:" + prefix, NamespaceManager.LookupNamespace(prefix));

            //and add the tns namespace
            wsdl_definitions.SetAttribute("xmlns:" + tns, NamespaceManager.LookupNamespace(tns));

            //messages are inserted directly after the types node, ahead of the other child members
            LastInserted = wsdl_types;
        }

        /// <summary>
        /// Easy to use code, explicit uses the overloaded method
        /// </summary>
        /// <param name="prefix"></param>
        /// <param name="localName"></param>
        /// <returns></returns>
        new System.Xml.XmlElement CreateElement(string prefix, string localName)
        {
            // Resolves the namespace from the prefix; an unregistered prefix looks up as null.
            return CreateElement(prefix, localName, NamespaceManager.LookupNamespace(prefix));
        }

        /// <summary>
        /// Returns a new message-tag, makes it easy to add things
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public wsdl.message message(string name) { return (wsdl.message)(XmlElement)(LastInserted = (XmlElement)wsdl_definitions.InsertAfter(new wsdl.message(this, name), LastInserted)); }
    }

#pragma warning restore 
}
