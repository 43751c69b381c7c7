/*
 * Keeps per-user code generator settings in an XML file under the application data folder. The
 * constructor loads every generator element into a list of CCodeGeneratorProperty, and Get finds
 * an entry by a type's full name. Save(Type, ...) updates or creates that entry and passes it to
 * Save(property), which reads the file from disk again, rewrites only that generator's element and
 * writes the whole document back. The nested property class carries the name, product, version,
 * license and serialized XML as strings, and moves them to and from a generator element's prefixed
 * attributes and text. Exceptions from loading and saving are caught and discarded.
 */
using System;
using System.IO;
using System.Xml;
using System.Collections.Generic;
using System.Text;

namespace LANNENEX.Engine
{
    public class CCodeGeneratorConfig
    {
        /// <summary>
        /// Holds one entry per generator element read at construction, plus any that Save adds;
        /// Generators returns this same list, so changes made through it affect later lookups.
        /// </summary>
        private List<CCodeGeneratorProperty> m_generators = new List<CCodeGeneratorProperty>();

        public List<CCodeGeneratorProperty> Generators { get { return m_generators; } }

        /// <summary>
        /// Returns null when nothing matches; with duplicate names the first entry in list order
        /// wins.
        /// </summary>
        public CCodeGeneratorProperty Get(Type propertyInstance)
        {
            // Settings are keyed by the full type name of the generator property type.
            return Generators.Find(delegate(CCodeGeneratorProperty ccp) { return propertyInstance.FullName == ccp.Name; });
        }

        public void Save(Type propertyInstance, string product, string version, string license, string serializedXml)
        {
            // A property not found in the loaded list is created for the save and added to
            // Generators.
            CCodeGeneratorProperty property = Get(propertyInstance);
            if (property == null)
            {
                property = new CCodeGeneratorProperty(propertyInstance.FullName);
                m_generators.Add(property);
            }
            property.Product = product;
            property.Version = version;
            property.License = license;
            property.SerializedXml = serializedXml;

            Save(property);
        }

        /// <summary>
        /// Works from the file on disk, not the in-memory list, so generators present in the file
        /// but not in Generators are kept. A null argument still rewrites the file, or creates it,
        /// without changing any generator. Any exception, including a failed write, is discarded,
        /// so the caller cannot tell whether the save succeeded.
        /// </summary>
        public void Save(CCodeGeneratorProperty generator)
        {
            try
            {
                string filePath = GetFilePath();
                XmlDocument xmlDoc = new XmlDocument();
                // With no resolver, Load does not fetch external resources such as an external
                // DTD.
                xmlDoc.XmlResolver = null;
                try
                {
                    // A missing or unreadable file is replaced with a fresh document holding only
                    // the doctype and an empty root.
                    xmlDoc.Load(filePath);
                }
                catch (Exception)
                {
                    // Create a new document
                    xmlDoc = new XmlDocument();
                    // The DTD text becomes the internal subset, with no public or system
                    // identifier.
                    XmlDocumentType doctype = xmlDoc.CreateDocumentType(Prefix("generators"), null, null, DTD());
                    xmlDoc.AppendChild(doctype);
                    // CCodeGeneratorProperty.Save appends new generator elements under this root
                    // through DocumentElement.
                    xmlDoc.AppendChild(xmlDoc.CreateElement(Prefix("generators"), m_nsURI));
                }

                // The manager binds the prefix to the namespace URI, so prefixed XPath queries
                // match elements by namespace, not by the literal prefix written in the file.
                XmlNamespaceManager nsmngr = new XmlNamespaceManager(xmlDoc.NameTable);
                nsmngr.AddNamespace(m_prefix, m_nsURI);

                if (generator != null)
                {
                    // Only the given generator's node is updated; other generators in the file are
                    // left as they are.
                    generator.Save(xmlDoc, nsmngr);
                }

                // The whole document, including any untouched generators, is written back to the
                // same path, indented and UTF-8 encoded.
                CXmlWriter writer = new CXmlWriter(filePath, Encoding.UTF8);
                writer.Formatting = Formatting.Indented;
                xmlDoc.Save(writer);
                writer.Flush();
                writer.Close();
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// The file is read only once per instance; later changes on disk are seen by Save, which
        /// rereads it, but not by Generators. If a failure happens part-way through, the entries
        /// added before it stay in the list.
        /// </summary>
        public CCodeGeneratorConfig()
        {
            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.XmlResolver = null;
                // A missing or broken file leaves the generator list empty instead of failing
                // construction.
                xmlDoc.Load(GetFilePath());

                XmlNamespaceManager nsmngr = new XmlNamespaceManager(xmlDoc.NameTable);
                nsmngr.AddNamespace(m_prefix, m_nsURI);

                // The descendant search finds generator elements at any depth, and they are added
                // in document order.
                foreach (XmlNode generator in xmlDoc.SelectNodes("//" + Prefix("generator"), nsmngr))
                {
                    m_generators.Add(new CCodeGeneratorProperty(generator));
                }
            }
            catch (Exception)
            { }
        }

        private string GetFilePath()
        {
            // Joins the user's application data folder with the relative vendor path; the
            // backslash in that path gives two nested folder levels on Windows.
            string appDataDir = System.IO.Path.Combine(System.Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), m_appDataDir);
            if (!System.IO.Directory.Exists(appDataDir))
            {
                // The per-user folder is created on demand, so even reading settings can create
                // it.
                System.IO.Directory.CreateDirectory(appDataDir);
            }

            return System.IO.Path.Combine(appDataDir, m_file);
        }

        /// <summary>
        /// Element and attribute names are built from the prefix and namespace fields, so the
        /// declared names follow any change to them.
        /// </summary>
        private static string DTD()
        {
            string dtd = string.Empty;
            dtd += "<!--DTD for LANNENEX code generator settings XML 1.1 by Modeler Vendor,copyright 2010-2011 -->\r\n";
            dtd += "<!ELEMENT " + m_prefix + ":generators (" + m_prefix + ":target*)>\r\n";
            dtd += "<!ATTLIST " + m_prefix + ":generators xmlns:" + m_prefix + " CDATA #FIXED \"" + m_nsURI + "\">\r\n";
            dtd += "<!ELEMENT " + m_prefix + ":generator (PCDATA)>\r\n";
            dtd += "<!ATTLIST " + m_prefix + ":generator " + m_prefix + ":name CDATA #REQUIRED>\r\n";
            dtd += "<!ATTLIST " + m_prefix + ":generator " + m_prefix + ":version CDATA #IMPLIED>\r\n";
            dtd += "<!ATTLIST " + m_prefix + ":generator " + m_prefix + ":product CDATA #IMPLIED>\r\n";
            dtd += "<!ATTLIST " + m_prefix + ":generator " + m_prefix + ":license CDATA #IMPLIED>\r\n";
            return dtd;
        }

        /// <summary>
        /// For example, Prefix("name") gives "risecgc:name", the qualified name used both in XPath
        /// queries and in attribute lookups.
        /// </summary>
        protected static string Prefix(string el)
        {
            return m_prefix + ":" + el;
        }

        /// <summary>
        /// These fields are static and shared by every instance, so every configuration object
        /// reads and writes the same file.
        /// </summary>
        private static string m_appDataDir = "Modeler Vendor\\LANNENEX.CodeGenerators";
        private static string m_file = "codegenerator.config";
        private static string m_prefix = "risecgc";
        private static string m_nsURI = "http://www.modeler.example/ns/risecgc/";

        /// <summary>
        /// Settings for one generator; every value starts as an empty string rather than null.
        /// </summary>
        public class CCodeGeneratorProperty
        {
            public string Name { get { return m_name; } set { m_name = value; } }
            public string Product { get { return m_product; } set { m_product = value; } }
            public string Version { get { return m_version; } set { m_version = value; } }
            public string License { get { return m_license; } set { m_license = value; } }
            public string SerializedXml { get { return m_xml; } set { m_xml = value; } }

            private string m_name = string.Empty;
            private string m_product = string.Empty;
            private string m_version = string.Empty;
            private string m_license = string.Empty;
            private string m_xml = string.Empty;

            public CCodeGeneratorProperty(string name)
            {
                m_name = name;
            }

            public CCodeGeneratorProperty(XmlNode node)
            {
                // InnerText concatenates the element's text content, so SerializedXml holds text
                // and not child markup.
                m_xml = node.InnerText;
                // Missing attributes read as empty strings, so a generator without a name gets an
                // empty name.
                m_name = ValueOf(node.Attributes[Prefix("name")]);
                m_product = ValueOf(node.Attributes[Prefix("product")]);
                m_version = ValueOf(node.Attributes[Prefix("version")]);
                m_license = ValueOf(node.Attributes[Prefix("license")]);
            }

            protected string ValueOf(XmlAttribute attr)
            {
                if (attr == null)
                {
                    return string.Empty;
                }
                return attr.Value;
            }

            /// <summary>
            /// An attribute that already exists is overwritten in place, so Save can run repeatedly
            /// on the same element without duplicating attributes.
            /// </summary>
            protected void StoreValue(XmlNode node, string attrName, string value)
            {
                XmlAttribute attribute = node.Attributes[Prefix(attrName)];
                if (attribute == null)
                {
                    // Attributes are created in the prefixed namespace so later lookups by the
                    // prefixed name find them.
                    attribute = node.OwnerDocument.CreateAttribute(m_prefix, attrName, m_nsURI);
                    node.Attributes.Append(attribute);
                }
                attribute.Value = value;
            }

            /// <summary>
            /// Matches the name attribute against m_name by exact, case-sensitive string
            /// comparison.
            /// </summary>
            public void Save(XmlDocument doc, XmlNamespaceManager nsmngr)
            {
                XmlNode target = null;
                // The first generator node with a matching name is reused, so saving again
                // overwrites instead of appending.
                foreach (XmlNode candidate in doc.SelectNodes("//" + Prefix("generator"), nsmngr))
                {
                    XmlAttribute nameAttr = candidate.Attributes[Prefix("name")];
                    if (nameAttr != null && nameAttr.Value == m_name)
                    {
                        target = candidate;
                        break;
                    }
                }
                if (target == null)
                {
                    // The new element becomes the last child of the root, which must exist; the
                    // fresh document built in the outer Save has one.
                    target = doc.CreateElement(m_prefix, "generator", m_nsURI);
                    doc.DocumentElement.AppendChild(target);
                }

                // All four attributes are written every time, including those whose value is
                // empty.
                StoreValue(target, "name", m_name);
                StoreValue(target, "product", m_product);
                StoreValue(target, "version", m_version);
                StoreValue(target, "license", m_license);
                // Setting InnerText replaces all child content of the node with the serialized XML
                // as plain escaped text.
                target.InnerText = m_xml;
            }
        }
    }

}
