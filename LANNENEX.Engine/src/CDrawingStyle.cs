using System;
using System.Xml;
using LANNENEX.Engine;

namespace LANNENEX.Engine
{
    /// <summary>
    /// Holds the diagram drawing mode for a model.
    /// </summary>
    public class CDrawingStyle : CModelElement
    {
        EDrawingMode m_drawingMode;
        [System.ComponentModel.Category("Mode"),
        System.ComponentModel.DisplayName("Mode")]
        public EDrawingMode DrawingMode
        {
            get { return m_drawingMode; }
            // Every assignment marks the object dirty, including assignments made while loading.
            set { m_drawingMode = value; Dirty = true; }
        }
        
        public override string ToString()
        {
            return DrawingMode.ToString();
        }

        #region CModelElement members

        public bool IsEqual(CDrawingStyle cmp)
        {
            return (cmp != null) && (cmp.DrawingMode == DrawingMode);
        }

        // assume reader is positioned on node <lannenex:drawingStyle>
        public override void FromXML(CXmlReader reader, XmlNode node)
        {
            // The node must be an element named "lannenex:drawingStyle". Anything else throws.
            if (node.Name.CompareTo("lannenex:drawingStyle") != 0
                || node.NodeType != XmlNodeType.Element)
                throw new CModelException(GetType().Name + ": node of wrong type: " + node.NodeType.ToString() + " " + node.Name);

            foreach (XmlNode child in node.ChildNodes)
            {
                if (child.NodeType != XmlNodeType.Element)
                    continue;

                switch (child.Name)
                {
                    case "lannenex:drawingMode":
                        // Enum.Parse throws on an unknown value, so a bad "lannenex:drawingMode"
                        // aborts the load.
                        DrawingMode = (EDrawingMode)Enum.Parse(typeof(EDrawingMode), child.InnerText);
                        break;
                    // This element is written after "lannenex:drawingMode", so when both are present
                    // its value overrides that one. An unknown value here falls back to ERD and is
                    // reported instead of thrown.
                    case "lannenex:drawingModeX":
                        try
                        {
                            DrawingMode = (EDrawingMode)Enum.Parse(typeof(EDrawingMode), child.InnerText);
                        }
                        catch (Exception)
                        {
                            DrawingMode = EDrawingMode.ERD;
                            reader.Raise(GetType().Name + ": unknown enum  " + child.InnerText + " in " + node.Name + "!");
                        }
                        break;
                    default:
                        reader.Raise(GetType().Name + ": unknown element " + child.Name + " in " + node.Name + "!");
                        break;
                }
            }
            // Needed because the DrawingMode setter set Dirty during parsing.
            Dirty = false;
        }

        public override void ToXML(CXmlWriter writer)
        {
            writer.WriteStartElement("lannenex:drawingStyle");
            // RDB is stored as ERD in "lannenex:drawingMode", and the real mode goes in
            // "lannenex:drawingModeX". A reader that only knows the first element therefore gets ERD.
            writer.WriteElementString("lannenex:drawingMode", 
                (DrawingMode == EDrawingMode.RDB) ? EDrawingMode.ERD.ToString() : DrawingMode.ToString());
            if (DrawingMode == EDrawingMode.RDB)
                writer.WriteElementString("lannenex:drawingModeX", DrawingMode.ToString());
            writer.WriteEndElement();
            Dirty = false;
        }

        /// <summary>
        /// Caches the parent on first use. Only the model's own DrawingStyle instance is accepted;
        /// any other instance throws.
        /// </summary>
        public override CModelElement GetParent(CModel model)
        {
            if (m_parent == null)
            {
                if (model.Naming.Style.DrawingStyle == this)
                {
                    m_parent = model.Naming.Style;
                    return m_parent;
                }
                else
                    throw new NotImplementedException();
            }
            return m_parent;
        }

        #endregion

        public CDrawingStyle()
        {
        }

        /// <summary>
        /// Assigns the field, not the property, so a new style does not start dirty.
        /// </summary>
        public CDrawingStyle(EDrawingMode drawingMode)
        {
            m_drawingMode = drawingMode;
        }

        public CDrawingStyle(CDrawingStyle copyFrom)
            : this(copyFrom.DrawingMode)
        {
            Dirty = copyFrom.Dirty;
        }
    }
}
