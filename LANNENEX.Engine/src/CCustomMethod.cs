using System;
using System.Collections.Generic;
using System.Xml;

namespace LANNENEX.Engine
{// 継承: CMethod
    public class CCustomMethod : CMethod
    {//#10.
        /// <summary>
        /// An empty string means "not set"; FromXML relies on this to detect a second
        /// lannenex:include element.
        /// </summary>
        private string m_include = string.Empty;
        public string Include
        {   /*#13*/
            get
            {   /*#14*/
                return m_include;
            }
            /*#15*/
            set
            {   /*#16*/
                m_include = value;
                Dirty = true;
            }
        }

        private string m_class = string.Empty;

        public string Class
        {   /*#24*/
            get
            {   /*#25*/
                return m_class;
            }
            /*#26*/
            set
            {   /*#27*/
                m_class = value;
                Dirty = true;
            }
        }

        /// <summary>
        /// Defaults to false; ToXML omits the element while it is false, and ReturnsArray returns
        /// this value.
        /// </summary>
        private bool m_isListing;

        public bool IsListing
        {   /*#35*/
            get
            {   /*#36*/
                return m_isListing;
            }
            /*#37*/
            set
            {   /*#38*/
                m_isListing = value;
                Dirty = true;
            }
        }

        private bool m_noDatabase;

        public bool NoDatabase
        {   /*#46*/
            get
            {   /*#47*/
                return m_noDatabase;
            }
            /*#48*/
            set
            {   /*#49*/
                m_noDatabase = value;
                Dirty = true;
            }
        }

        public override string /*#110*/SuggestName(CModel model)
        {
            return base.SuggestName(model);
        }

        /// <summary>
        /// Unlike the sibling readers, an unknown child element here always throws instead of going
        /// through reader.Raise. Children may appear in any order. isListing and noDatabase may
        /// repeat, and the last one wins. Parameter lists are handed to the base-class readers.
        /// </summary>
        public override void FromXML(CXmlReader reader, XmlNode node)
        {
            if (node.Name.CompareTo("lannenex:customMethod") != 0 || node.NodeType != XmlNodeType.Element)
            {
                throw new CModelException(GetType().Name + ": node of wrong type: " + node.NodeType.ToString() + " " + node.Name);
            }

            foreach (XmlNode child in node.ChildNodes)
            {
                if (child.NodeType == XmlNodeType.Element)
                {
                    switch (child.Name)
                    {
                        case "lannenex:include":
                            // The duplicate check only works because Include starts empty. An
                            // empty first element followed by a second one passes unnoticed.
                            // Calling FromXML on an already filled object throws at the first
                            // include.
                            if (Include != string.Empty)
                            {
                                throw new CModelException(GetType().Name + ": multiple occurances of " + child.Name + " in " + node.Name + "!");
                            }

                            Include = child.InnerText;
                            break;
                        case "lannenex:class":
                            // Same duplicate rule as Include. For example, two lannenex:class
                            // children "A" and "B" throw on "B".
                            if (Class != string.Empty)
                            {
                                throw new CModelException(GetType().Name + ": multiple occurances of " + child.Name + " in " + node.Name + "!");
                            }
                            Class = child.InnerText;
                            break;
                        case "lannenex:returnSet":
                            ReturnSetFromXML(reader, child);
                            break;
                        case "lannenex:argumentList":
                            ArgumentListFromXML(reader, child);
                            break;
                        case "lannenex:isListing":
                            IsListing = BoolInnerText(child);
                            break;
                        case "lannenex:noDatabase":
                            NoDatabase = BoolInnerText(child);
                            break;
                        default:
                            throw new CModelException(GetType().Name + ": unknown element " + child.Name + " in " + node.Name + "!");
                    }
                }
            }

            // Reached only when every child was parsed without throwing.
            DirtyContainer(false);
        }

        /// <summary>
        /// Include and class are always written, even when empty. The two flags are written only
        /// when true, so a missing element reads back as the default false. For example, IsListing
        /// true produces an element with the text "True".
        /// </summary>
        public override void ToXML(CXmlWriter writer)
        {
            writer.WriteStartElement("lannenex:customMethod");
            writer.WriteElementString("lannenex:include", Include);
            writer.WriteElementString("lannenex:class", Class);
            //(#16) do not write optional element if false
            if (IsListing)
            {   
                writer.WriteElementString("lannenex:isListing", IsListing.ToString());
            }
            if (NoDatabase)
            {   
                writer.WriteElementString("lannenex:noDatabase", NoDatabase.ToString());
            }
            ParameterListsToXML(writer);
            writer.WriteEndElement();

            DirtyContainer(false);
        }

        public override void /*#321*/ToDocument(CHtmlWriter writer)
        {   //(#322):

            CModelElement parentBackup = writer.Parent;
            writer.Parent = this;

            writer.WriteLine("<div class=\"custom\">");

            //(#28):
            writer.Write("<div class=\"customDescription\">This method has a custom implementation");
            if (NoDatabase)
            {   //(#29):
                writer.Write(" and does not use the model default database.");
            }
            writer.WriteLine("</div>");

            // Both values must be non-empty. For example, Class "Export" with an empty Include
            // falls to the else branch and prints the not-specified marker.
            if (!string.IsNullOrEmpty(Class) && !string.IsNullOrEmpty(Include))
            {   //(#30):
                writer.WriteLine("<div class=\"customClass\">It uses <span class=\"customClassName\">" + Class + "</span> included in <span class=\"customClassInclude\">" + Include + "</span></div>");
            }
            else
            {
                writer.WriteLine("<div class=\"customClassNotImplemented \">IMPLEMENTATION NOT SPECIFIED!</div>");
            }

            //(#151):
            base.ToDocument(writer);

            writer.WriteLine("</div>");

            writer.Parent = parentBackup;

            //(#323):
        }

        /// <summary>
        /// The model is not consulted; the answer comes only from IsListing.
        /// </summary>
        public override bool /*#375*/ReturnsArray(CModel model)
        {   //(#376):
            return IsListing;
        }

        /// <summary>
        /// Copies the base state first, then the four custom fields through their setters. It
        /// returns the target so the call can be chained.
        /// </summary>
        public /*#380*/CCustomMethod CopyTo(CCustomMethod target)
        {   /*#381*/
            base.CopyTo(target);

            target.Class = Class;
            target.Include = Include;
            target.IsListing = IsListing;
            target.NoDatabase = NoDatabase;

            // The setters above mark the target dirty, so the flag is cleared to make the copy
            // look like an unmodified element.
            target.Dirty = false;

            return target;
        }

    }
}
