using System.Collections.Generic;
using System.Xml;

namespace LANNENEX.Engine
{
    public class CVendor : CModelElement
    {
        #region Members

        private string m_name = string.Empty;
        private string m_email = string.Empty;
        private string m_www = string.Empty;
        private string m_copyright = string.Empty;

        #endregion

        #region Properties

        public string Name
        {
            get { return m_name; }
            set
            {
                m_name = value;
                Dirty = true;
            }
        }

        public string Email
        {
            get { return m_email; }
            set
            {
                m_email = value;
                Dirty = true;
            }
        }

        public string WWW
        {
            get { return m_www; }
            set
            {
                m_www = value;
                Dirty = true;
            }
        }

        public string Copyright
        {
            get { return m_copyright; }
            set
            {
                m_copyright = value;
                Dirty = true;
            }
        }

        #endregion

        #region CModelElement

        public override void FromXML(CXmlReader reader, XmlNode node)
        {
            foreach (XmlNode child in node.ChildNodes)
            {
                if (child.NodeType == XmlNodeType.Element)
                {
                    switch (child.Name)
                    {
                        case "lannenex:name":
                            if(Name != string.Empty)
                                throw new CModelException(GetType().Name + ": multiple occurances of " + child.Name + " in " + node.Name + "!");
                            Name = child.InnerText;
                            break;
                        case "lannenex:email":
                            Email = child.InnerText;
                            break;
                        case "lannenex:www":
                            WWW = child.InnerText;
                            break;
                        case "lannenex:copyright":
                            Copyright = child.InnerText;
                            break;
                        default:
                            // Unknown elements are passed to the reader's Raise rather than thrown
                            // here, unlike a duplicate name.
                            reader.Raise(GetType().Name + ": unknown element " + child.Name + " in " + node.Name + "!");
                            break;
                    }
                }
            }
            // The setters called above set Dirty, so it is cleared last, once loading is complete.
            Dirty = false;
        }

        public override void ToXML(CXmlWriter writer)
        {
            writer.WriteStartElement("lannenex:vendor");
            // All four elements are written every time, even when their values are empty.
            writer.WriteElementString("lannenex:name", Name);
            writer.WriteElementString("lannenex:email", Email);
            writer.WriteElementString("lannenex:www", WWW);
            writer.WriteElementString("lannenex:copyright", Copyright);
            writer.WriteEndElement();
            Dirty = false;
        }

        public override void ToDocument(CHtmlWriter writer)
        {
            Dictionary<string, string> m_vendorInfo = new Dictionary<string,string>();

            // Null values become empty strings so the table always receives a string for each of
            // its four rows.
            m_vendorInfo.Add("Vendor", Name ?? string.Empty);
            m_vendorInfo.Add("Email", Email ?? string.Empty);
            m_vendorInfo.Add("WWW", WWW ?? string.Empty);
            m_vendorInfo.Add("Copyright", Copyright ?? string.Empty);

            writer.WriteLine("<div class=\"vendor\">");
            writer.WriteKeyValueTable("<div class=\"vendorLabel\">Vendor information</div>", m_vendorInfo);
            writer.WriteLine("</div>");
        }

        public override CModelElement GetParent(CModel model)
        {
            // The object casts force a reference comparison. The parent is found only when this
            // exact instance is the model's vendor; otherwise the cached m_parent, possibly null,
            // is returned.
            if (m_parent == null && (object)model.ModelInfo.Vendor == (object)this)
            {
                m_parent = model.ModelInfo;
            }
            return m_parent;
        }

        #endregion

    }
}
