/*
 * Holds the table and column that a foreign key points to, and moves that pair between the model's
 * XML form, an HTML description and copies. FromXML fills both values from a lannenex:fkAttribute
 * element and rejects children that are missing or repeated, ToXML writes the same two elements
 * back, and both end by clearing Dirty so that a freshly loaded or saved element counts as
 * unchanged. GetParent finds the owning attribute lazily by scanning the model's entities and
 * keeps it once it is found.
 */
using System;
using System.Xml;

namespace LANNENEX.Engine
{
    /// <summary>
    /// This class implements a foreign key reference of an attribute
    /// </summary>
    public class CFKAttribute : CModelElement
    {
        /// <summary>
        /// These start empty rather than null; FromXML relies on that to detect both repeated and
        /// missing elements.
        /// </summary>
        private string m_pkTable = string.Empty;
        private string m_pkColumn = string.Empty;

        public string PkTable { get { return m_pkTable; } set { m_pkTable = value; Dirty = true; } }
        public string PkColumn { get { return m_pkColumn; } set { m_pkColumn = value; Dirty = true; } }

        /// <summary>
        /// Read foreign key reference from an XML node
        /// </summary>
        /// <param name="reader">XML reader</param>
        /// <param name="node">node to read from</param>
        /// <exception cref="CModelException"/>
        public override void FromXML(CXmlReader reader, XmlNode node)
        {
            // ensure it's a foreign key node
            if (node.Name.CompareTo("lannenex:fkAttribute") != 0 || node.NodeType != XmlNodeType.Element)
            {
                // Only an element named exactly lannenex:fkAttribute is accepted; anything else
                // aborts the load with a CModelException.
                throw new CModelException(GetType().Name + ": node of wrong type: " + node.NodeType.ToString() + " " + node.Name);
            }

            // read all child nodes
            foreach (XmlNode childNode in node.ChildNodes)
            {
                // Text, comment and whitespace children are skipped without complaint.
                if (childNode.NodeType == XmlNodeType.Element)
                {
                    switch (childNode.Name)
                    {
                        case "lannenex:pkTable":        // table referenced by foreign key
                            // A second pkTable after a non-empty first one throws instead of
                            // overwriting the first value.
                            if (PkTable != string.Empty)
                                throw new CModelException(GetType().Name + ": multiple occurances of " + childNode.Name + " in " + node.Name + "!");
                            PkTable = childNode.InnerText;
                            break;
                        case "lannenex:pkColumn":       // column referenced by foreign key
                            if (PkColumn != string.Empty)
                                throw new CModelException(GetType().Name + ": multiple occurances of " + childNode.Name + " in " + node.Name + "!");
                            PkColumn = childNode.InnerText;
                            break;
                        default:    // report unknown nodes
                            // Unknown children go to the reader's Raise instead of throwing here,
                            // so the reader decides how strictly they are treated.
                            reader.Raise(GetType().Name + ": unknown element " + childNode.Name + " in " + node.Name + "!");
                            break;
                    }
                }
            }

            // check specification
            if (PkTable == string.Empty)
                throw new CModelException(GetType().Name + ": element lannenex:pkTable missing or empty");
            // Both checks run after the loop, so the order of the child elements does not matter.
            if (PkColumn == string.Empty)
                throw new CModelException(GetType().Name + ": element lannenex:pkColumn missing or empty");

            // The setters used above set Dirty to true, so this reset marks the element as
            // matching its stored XML.
            Dirty = false;
        }

        /// <summary>
        /// Write model to an XML stream
        /// </summary>
        /// <param name="writer">stream to write to</param>
        public override void ToXML(CXmlWriter writer)
        {
            writer.WriteStartElement("lannenex:fkAttribute");
            // pkTable is written before pkColumn; FromXML accepts either order when reading back.
            writer.WriteElementString("lannenex:pkTable", PkTable);
            writer.WriteElementString("lannenex:pkColumn", PkColumn);
            writer.WriteEndElement();

            Dirty = false;
        }

        /// <summary>
        /// Write model to a HTML stream
        /// </summary>
        /// <param name="writer">stream to write to</param>
        public override void ToDocument(CHtmlWriter writer)
        {
            // Both values go through Encode, so a name containing < or > shows as text; the div's
            // class matches the fkAttribute style that CHtmlWriter.WriteHead embeds.
            writer.Write("<div class=\"fkAttribute\">Is foreign key referencing " + writer.Encode(PkTable != null ? PkTable : "<unspec>") + "." + writer.Encode(PkColumn != null ? PkColumn : "<unspec>") + "</div>");
        }
        #region Ctor / equal

        public CFKAttribute()
        {
        }

        /// <summary>
        /// Assigns through the properties, so the new copy starts with Dirty set; copy must not be
        /// null.
        /// </summary>
        public CFKAttribute(CFKAttribute copy)
        { 
            PkTable = copy.PkTable;
            PkColumn = copy.PkColumn;
        }

        /// <summary>
        /// Two references are equal when both table and column compare as equal strings; a null
        /// argument yields false instead of throwing.
        /// </summary>
        public bool IsEqual(CFKAttribute compareTo)
        {
            if (compareTo == null)
                return false;

            return PkTable.CompareTo(compareTo.PkTable) == 0 && PkColumn.CompareTo(compareTo.PkColumn) == 0;
        }
        #endregion

        public override CModelElement GetParent(CModel model)
        {
            if (m_parent == null)
            {
                foreach (CEntity entity in model.Snapshot.Entities)
                {
                    // Find compares by reference, so only the attribute that holds this very
                    // instance matches, not one holding an equal copy; each entity's result
                    // overwrites m_parent until a match is found.
                    m_parent = entity.Attributes.Find((CAttribute a) =>
                    {
                        return a.FkAttribute == this;
                    });
                    if (m_parent != null)
                        return m_parent;
                }
            }
            // When no entity owns this reference, null is returned, and because only a found
            // parent is kept the scan runs again on the next call.
            return m_parent;
        }
    }
}
