/*
 * Extends a style convention with two entity display flags, show details and show indexes, and
 * adds their XML handling and equality. The base class loads and saves the shared style data;
 * these extension methods handle only the two extra elements.
 */
using System.Drawing;
using System.Xml;

namespace LANNENEX.Engine
{
    public class CEntityStyleConvention : CStyleConvention
    {
        private bool m_showDetails;
        [System.ComponentModel.Category("Content"),
         System.ComponentModel.DisplayName("Show details")]
        public bool ShowDetails
        {
            get { return m_showDetails; }
            set { m_showDetails = value; Dirty = true; }
        }

        private bool m_showIndexes;
        [System.ComponentModel.Category("Content"),
         System.ComponentModel.DisplayName("Show indexes")]
        public bool ShowIndexes
        {
            get { return m_showIndexes; }
            set{ m_showIndexes=value; Dirty = true; }
        }

        #region CStyleConvention members

        /// <summary>
        /// Returns true when the element was one of the two flags and false for any other name, so
        /// unrecognised elements are left to the caller.
        /// </summary>
        public override bool FromXMLExtension(XmlNode node)
        {
            switch (node.Name)
            {
                case "lannenex:showAttributeDetails":
                    ShowDetails = BoolInnerText(node);
                    break;
                case "lannenex:showIndexes":
                    ShowIndexes = BoolInnerText(node);
                    break;
                default:
                    return false;
            }
            return true;
        }

        public override void ToXMLExtension(CXmlWriter writer)
        {
            // Uses bool.ToString, so the values are written as "True" or "False".
            writer.WriteElementString("lannenex:showAttributeDetails", ShowDetails.ToString());
            writer.WriteElementString("lannenex:showIndexes", ShowIndexes.ToString());
        }
        #endregion

        #region CModelElement members

        public bool IsEqual(CEntityStyleConvention cmp)
        {
            return (cmp != null)
                && cmp.ShowDetails == ShowDetails
                && cmp.ShowIndexes == ShowIndexes
                && base.IsEqual(cmp);
        }
        #endregion

        protected CEntityStyleConvention() { }

        /// <summary>
        /// Fields are set directly, so building a convention does not mark it dirty the way the
        /// property setters do.
        /// </summary>
        public CEntityStyleConvention(string styleTag, Color bgColor, Color textColor,
            bool showDetails, bool showIndexes)
            : base(styleTag, bgColor, textColor)
        {
            m_showDetails = showDetails;
            m_showIndexes = showIndexes;
        }

        public CEntityStyleConvention(CEntityStyleConvention copyFrom)
            : base(copyFrom)
        {
            m_showDetails = copyFrom.ShowDetails;
            m_showIndexes = copyFrom.ShowIndexes;
        }
       
    }
}
