/*
 * Represents one evolution step that flags an index of a named entity as deleted, and reads and
 * writes it as a lannenex:deleteIndex XML element. FromXML checks the element, lets the base class
 * read its part, then collects one entityName and one indexName. ToXML writes them back after the
 * base content. Evolve looks both names up in the model snapshot taken before the change and sets
 * the index's Deleted flag. CModelException is thrown when either name is missing or cannot be
 * found. Property setters mark the step dirty, and a completed read or write clears it.
 */
using System;
using System.Xml;

namespace LANNENEX.Engine
{// 継承: CEvolution
    /// <summary>
    /// Change step that marks an index of a named entity as deleted.
    /// </summary>
    public class CDeleteIndex : CEvolution
    {   /*#10. */
        /// <summary>
        /// Empty means "not yet read". FromXML relies on this to detect a second occurrence of an
        /// element.
        /// </summary>
        private string m_entityName = string.Empty;
        /*#11. */
        private string m_indexName = string.Empty;

        /// <summary>
        /// Every assignment sets Dirty, including the ones made by the copy constructor and
        /// FromXML.
        /// </summary>
        public string EntityName { /*#15*/get /*#16*/{ return m_entityName; } /*#17*/set /*#18*/ { m_entityName = value; Dirty = true; } }
        public string IndexName { /*#20*/get /*#21*/{ return m_indexName; } /*#22*/set /*#23*/ { m_indexName = value; Dirty = true; } }


        public /*#31. */ CDeleteIndex()
        {   
        }
        
        /// <summary>
        /// Copies through the properties, so a new copy starts with Dirty set to true.
        /// </summary>
        public /*#50. */ CDeleteIndex(CDeleteIndex copyFrom) : base(copyFrom)
        {
            EntityName = copyFrom.EntityName;
            IndexName = copyFrom.IndexName;
        }


        public override /*#501. */ void FromXML(CXmlReader reader, XmlNode node)
        {   
            // The name must match exactly and the node must be an element; anything else is
            // rejected before the base class reads anything.
            if (node.Name.CompareTo("lannenex:deleteIndex") != 0 || node.NodeType != XmlNodeType.Element)
            {   
                throw new CModelException(GetType().Name + ": node of wrong type: " + node.NodeType.ToString() + " " + node.Name);
            }

            base.FromXML(reader, node);

            foreach (XmlNode child in node.ChildNodes)
            {
                if (child.NodeType == XmlNodeType.Element)
                {
                    switch (child.Name)
                    {
                    // These two elements are accepted without action here so the default branch
                    // does not report them.
                    case "lannenex:sequenceNumber":
                        break;
                    case "lannenex:timeStamp":
                        break;
                    // The duplicate check only works if the object started with empty names.
                    // Calling FromXML on an already populated object throws at the first
                    // entityName.
                    case "lannenex:entityName":
                        //#015:
                        if (EntityName != string.Empty)
                        {   
                            throw new CModelException(GetType().Name + ": multiple occurances of " +  child.Name + " in " + node.Name + "!");
                        }
                        EntityName = child.InnerText;
                        break;
                    case "lannenex:indexName":
                        //#025:
                        if (IndexName != string.Empty)
                        {   
                            throw new CModelException(GetType().Name + ": multiple occurances of " + child.Name + " in " + node.Name + "!");
                        }
                        IndexName = child.InnerText;
                        break;
                    default:
                        // An unknown element is passed to the reader rather than thrown here, so
                        // how it is handled is up to reader.Raise.
                        reader.Raise(GetType().Name + ": unknown element " + child.Name + " in " + node.Name + "!");
                        break;
                    }
                }
            }

            // Both names are required; missing or empty text throws even outside strict mode.
            if (EntityName == string.Empty)
            {   //#530:
                throw new CModelException(GetType().Name + ": element lannenex:entityName missing or empty");
            }

            if (IndexName == string.Empty)
            {   //#540:
                throw new CModelException(GetType().Name + ": element lannenex:indexName missing or empty");
            }

            // Cleared last, because the property setters above set Dirty while reading.
            Dirty = false;
        }
        
        public override /*#502. */ void ToXML(CXmlWriter writer)
        {
            // The element name here must match the one FromXML checks, so written output can be
            // read back.
            writer.WriteStartElement("lannenex:deleteIndex");

            base.ToXML(writer);
            //#030:
            writer.WriteElementString("lannenex:entityName", EntityName);
            //#040:
            writer.WriteElementString("lannenex:indexName", IndexName);

            writer.WriteEndElement();

            // A successful write leaves the step clean, the same as after FromXML.
            Dirty = false;
        }

        /// <summary>
        /// Fires no event, unlike the other delete steps; the index is only flagged.
        /// </summary>
        public override void /*#401*/ Evolve(CModel modelBeforeChange)
        {   //#413:
            //#414:
            CEntity entity = modelBeforeChange.Snapshot.Entities.Find(new CModelFinder(EntityName).FindEntity);
            // The lookup is done on the snapshot, which is the state before this step is applied.
            if (entity == null)
            {   //#415:
                throw new CModelException(GetType().Name + ": entity " + EntityName + " not found!");
            }

            //#417:
            CIndex index = entity.Indexes.Find(new CModelFinder(IndexName).FindIndex);
            // The index is searched only within the matched entity, so an index with the same name
            // on another entity is never affected.
            if (index == null)
            {   //#418:
                throw new CModelException(GetType().Name + ": index " + IndexName + " not found in entity " + EntityName + "!");
            }
            
            //#419:
            index.Deleted = true;
        }

        public override string /*#901*/ ToString()
        {   //#902:
            // With IndexName "IX1" and EntityName "Customer" this returns "Delete index IX1 on
            // Customer".
            return "Delete index " + IndexName + " on " + EntityName;
        }
        
    }
}
