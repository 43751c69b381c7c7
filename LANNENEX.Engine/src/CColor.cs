/*
 * Holds the background and text colour pair for a diagram element and reads and writes it as a
 * lannenex:color XML element. Colour values are converted through CStyleConvention.EncodeColor and
 * DecodeColor, so both classes share the same text format. Setters raise Dirty, and a completed
 * load or save clears it. GetParent finds the owning draw element lazily by scanning diagrams,
 * then caches it.
 */
using System;
using System.Xml;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms.Design;

namespace LANNENEX.Engine
{// 継承: CModelElement
    /// <summary>
    /// Pair of background and text colours attached to a diagram element; saved as a lannenex:color
    /// element.
    /// </summary>
    public class CColor : CModelElement
    {   /*#10. */
        /// <summary>
        /// Color.Empty marks a colour that has not been set; it has A, R, G and B all 0 and is not
        /// a known colour, so saving it writes "0;0;0;0".
        /// </summary>
        private Color m_bgColor = Color.Empty;
        /*#11. */
        private Color m_textColor = Color.Empty;

        public Color BgColor { /*#14*/ get { return m_bgColor; } /*#15*/ set { m_bgColor = value; Dirty = true; } }
        public Color TextColor { /*#16*/ get { return m_textColor; } /*#17*/ set { m_textColor = value; Dirty = true; } }

        public /*#21. */ CColor()
        {   
        }
        
        /// <summary>
        /// Assigns the fields directly rather than through the properties, so this constructor does
        /// not set Dirty itself.
        /// </summary>
        public /*#30. */ CColor (Color bgColor, Color textColor)
        {
            m_bgColor = bgColor;
            m_textColor = textColor;
        }
        
        /// <summary>
        /// Copies through the property setters, so the new object comes out with Dirty set to true.
        /// </summary>
        public /*#40. */ CColor (CColor copyFrom)
        {
            BgColor = copyFrom.BgColor;
            TextColor = copyFrom.TextColor;
        }

        public override /*#150. */ string ToString()
        {
            return BgColor.ToString() + " " + TextColor.ToString();
        }


        /// <summary>
        /// Child elements may come in any order, and a repeated one simply overwrites the earlier
        /// value. Non-element children such as whitespace or comments are skipped. A missing child
        /// leaves that colour as it was. Unknown elements go to reader.Raise, which throws in
        /// strict mode and otherwise only records a warning.
        /// </summary>
        public override /*#301. */ void FromXML(CXmlReader reader, XmlNode node)
        {   
            // The name must match exactly, including the lannenex: prefix; any other node throws.
            if (node.Name.CompareTo("lannenex:color") != 0 || node.NodeType != XmlNodeType.Element)
            {
                /*m*/throw new CModelException(GetType().Name + ": node of wrong type: " + node.NodeType.ToString() + " " + node.Name);
            }

            foreach (XmlNode child in node.ChildNodes)
            {
                if (child.NodeType == XmlNodeType.Element)
                {
                    switch (child.Name)
                    {
                    case "lannenex:bgColor":
                        //#20:
                        BgColor = /*sf*/CStyleConvention./*ef*/DecodeColor(child.InnerText);
                        break;
                    case "lannenex:textColor":
                        //#21:
                        TextColor = /*sf*/CStyleConvention./*ef*/DecodeColor(child.InnerText);
                        break;
                    default:
                        reader.Raise(GetType().Name + ": unknown element " + child.Name + " in " + node.Name + "!");
                        break;
                    }
                }
            }

            // The setters above set Dirty, so it is reset here to make a freshly loaded object
            // look unmodified.
            Dirty = /*#46*/false;
        }
        
        /// <summary>
        /// Always writes both children, even when a colour is still Color.Empty.
        /// </summary>
        public override /*#302. */ void ToXML(CXmlWriter writer)
        {
            writer.WriteStartElement("lannenex:color");
            //#24:
            writer.WriteElementString("lannenex:bgColor", /*sf*/CStyleConvention./*ef*/EncodeColor(BgColor));
            //#25:
            writer.WriteElementString("lannenex:textColor", /*sf*/CStyleConvention./*ef*/EncodeColor(TextColor));
            writer.WriteEndElement();

            Dirty = /*#47*/false;
        }

        /// <summary>
        /// On the first call this looks in every diagram for a draw element whose Colors property
        /// is this very instance, compared by reference. The first hit is cached in m_parent. When
        /// no diagram contains it, m_parent stays null and the scan is repeated on the next call.
        /// </summary>
        public override /*#341. */ CModelElement GetParent(CModel model)
        {   
            if (m_parent == null)
            {
                //#130:
                foreach (CDiagram d in model.Presentation.Diagrams)
                {   //#131:
                    // Find returns null when this diagram has no match, so m_parent is overwritten
                    // for each diagram until one succeeds.
                    m_parent = d.DrawElements.Find(delegate (CDraw element) { return element.Colors == this; });
                    if (m_parent != null)
                    {
                        break;
                    }                    
                }
            }

            return m_parent;
        }

    }
}
