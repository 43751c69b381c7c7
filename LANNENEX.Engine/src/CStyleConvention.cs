/*
 * A named background and text colour style stored under a configurable XML tag. The class also
 * provides the static colour text format that CColor uses. Subclasses add their own XML content
 * through the ToXMLExtension and FromXMLExtension hooks, which ToXML and FromXML call. GetParent
 * resolves to the model's naming style when this object is one of its four style slots.
 */
using System;
using System.Xml;
using System.Drawing;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms.Design;

namespace LANNENEX.Engine
{// 継承: CModelElement
    public class CStyleConvention : CModelElement
    {   /*#10. */
        /// <summary>
        /// Serves both as the element name ToXML writes and as the only name FromXML accepts. It is
        /// set only by constructors.
        /// </summary>
        private /*#11. */ string m_styleTag = string.Empty;
        /*#12. */
        private Color m_bgColor = Color.White;
        /*#13. */
        private Color m_textColor = Color.Black;

        [Category("Color")]
        [DisplayName("Background")]
        public Color BgColor { /*#14*/get /*#15*/{ return m_bgColor; } /*#16*/set /*#17*/ { m_bgColor = value; Dirty = true; } }

        [Category("Color")]
        [DisplayName("Text")]
        public Color TextColor { /*#18*/get /*#19*/{ return m_textColor; } /*#20*/set /*#21*/ { m_textColor = value; Dirty = true; } }

        protected /*#31. */ CStyleConvention()
        {   
        }
        
        public /*#40. */ CStyleConvention (string styleTag)
        {   
            m_styleTag = styleTag;
        }

        
        public /*#60. */ CStyleConvention (string styleTag, Color bgColor, Color textColor) : this(styleTag)
        {
            m_bgColor = bgColor;
            m_textColor = textColor;
        }
        
        /// <summary>
        /// The chained constructor writes fields directly, so Dirty is then copied from the source
        /// to match its state.
        /// </summary>
        public /*#70. */ CStyleConvention (CStyleConvention copyFrom) : this(copyFrom.m_styleTag, copyFrom.BgColor, copyFrom.TextColor)
        {
            Dirty = copyFrom.Dirty;
        }

        public override /*#300. */ string ToString()
        {   
            return BgColor.ToString() + " " + TextColor.ToString();
        }

        //convertor
        public /*#310. */ static Color DecodeColor(string s)
        {
            string[] c = s.Split(new char[] { ';' });

            //first we look for named color
            if (c.Length > 4)
            {   //parse named color
                try
                {   //here (#334) we catch error if named color not found in KnownColors
                    // Enum.Parse is case-sensitive here, so "red" fails and decoding falls back to
                    // the numeric parts.
                    return Color.FromKnownColor((KnownColor)Enum.Parse(typeof(KnownColor), c[4]));
                }
                catch (Exception)
                {   //make sure we continue if named color not found
                }
            }

            //otherwise we parse clear data (#335)
            return Color.FromArgb(Convert.ToInt32(c[0]), Convert.ToInt32(c[1]), Convert.ToInt32(c[2]), Convert.ToInt32(c[3]));
        }

        /// <summary>
        /// Always writes the four ARGB numbers and appends the name only for known colours. For
        /// example, Color.Red gives "255;255;0;0;Red", and FromArgb(128,10,20,30) gives
        /// "128;10;20;30".
        /// </summary>
        public /*#410. */ static string EncodeColor(Color c)
        {   /*#411:*/
            string s = string.Empty;
            //always save clear colors
            s += c.A.ToString() + ";" + c.R.ToString() + ";" + c.G.ToString() + ";" + c.B.ToString();
            //for some we assign name:
            if (c.IsKnownColor)
            {
                s += ";" + c.Name;
            }

            return s;
        }


        /// <summary>
        /// Compares only the two colours, not the style tag. Color equality also compares the
        /// known-colour name, so Color.Red and FromArgb(255,255,0,0) count as different.
        /// </summary>
        public /*#421*/ bool IsEqual(CStyleConvention cmp)
        {
        	//(#444)
            return cmp != null && cmp.BgColor == BgColor && cmp.TextColor == TextColor;
        }
        
        public override /*#501. */ void FromXML(CXmlReader reader, XmlNode node)
        {   //(#520):
            // Unlike CColor, the expected element name comes from m_styleTag rather than a fixed
            // string.
            if (node.Name.CompareTo(m_styleTag) != 0 || node.NodeType != XmlNodeType.Element)
            {   //(#518):
                throw new CModelException(GetType().Name + ": node of wrong type: " + node.NodeType.ToString() + " " + node.Name);
            }

            //(#516):
            foreach (XmlNode child in node.ChildNodes)
            {   //(#519):
                if (child.NodeType == XmlNodeType.Element)
                {   //(#521):
                    switch (child.Name)
                    {   //(#522):
                    case "lannenex:bgColor":
                        //#523:
                        BgColor = DecodeColor(child.InnerText);
                        break;
                    case "lannenex:textColor":
                        //#524:
                        TextColor = DecodeColor(child.InnerText);
                        break;
                    default:
                        // Unknown children are first offered to the subclass hook, and a warning
                        // or exception is raised only when the hook returns false.
                        if (!FromXMLExtension(child))
                        {   //(#542):
                            reader.Raise(GetType().Name + ": unknown element " + child.Name + " in " + node.Name + "!");
                        }
                        break;
                    }
                }
            }

            //(#536):
            Dirty = false;
        }
        
        public override /*#502. */ void ToXML(CXmlWriter writer)
        {   //(#526):

            writer.WriteStartElement(m_styleTag);

            //(#514):
            writer.WriteElementString("lannenex:bgColor", EncodeColor(BgColor));
            //(#515):
            writer.WriteElementString("lannenex:textColor", EncodeColor(TextColor));

            // Subclass content goes after the two colours but inside the element, where
            // FromXMLExtension will meet it on load.
            ToXMLExtension(writer);

            writer.WriteEndElement();

            //(#537):
            Dirty = false;
        }

        public virtual void /*#510*/ ToXMLExtension(CXmlWriter writer)
        {
        }
        
        /// <summary>
        /// Returning true tells FromXML the child was consumed. The base consumes nothing.
        /// </summary>
        public virtual bool /*#543*/ FromXMLExtension(XmlNode node)
        {   /*#547:*/
            return false;
        }

        /// <summary>
        /// Compares this instance by reference with the Entity, Interface, Text and View styles of
        /// model.Naming.Style, and caches that style as the parent. Any other instance throws
        /// NotImplementedException.
        /// </summary>
        public override /*#541. */ CModelElement GetParent(CModel model)
        {   //(#544):
            if (m_parent == null)
            {   //(#545):
                if (model.Naming.Style.Entity == this || model.Naming.Style.Interface == this || model.Naming.Style.Text == this || model.Naming.Style.View == this)
                {   //(#546):
                    m_parent = model.Naming.Style;
                }
                else
                {   //(#548):
                    throw new NotImplementedException();
                }
            }

            return m_parent;
        }       
    }
}
