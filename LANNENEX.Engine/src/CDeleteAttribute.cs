/*
 * Schema evolution step that deletes one attribute of an entity, both named by text. It is read
 * from and written to a lannenex:deleteAttribute element, and the shared evolution fields are
 * handled by the CEvolution base. Evolve looks the entity and then the attribute up in the model
 * snapshot. It fires a CDeleteAttributeEvent and only afterwards flags the attribute as deleted,
 * so listeners still see it undeleted.
 */
using System;
using System.Xml;

namespace LANNENEX.Engine
{// 継承: CEvolution
    public class CDeleteAttribute : CEvolution
    {   /*#10. */
        private string m_entityName = string.Empty;
        /*#11. */
        private string m_attributeName = string.Empty;

        public string EntityName { /*#15*/get /*#16*/{ return m_entityName; } /*#17*/set /*#18*/ { m_entityName = value; Dirty = true; } }
        public string AttributeName { /*#20*/get /*#21*/{ return m_attributeName; } /*#22*/set /*#23*/ { m_attributeName = value; Dirty = true; } }
               

        public /*#31. */ CDeleteAttribute()
        {   
        }
        
        /// <summary>
        /// Copies the names through the setters, so the copy starts with Dirty set to true.
        /// </summary>
        public /*#50. */ CDeleteAttribute(CDeleteAttribute copyFrom) : base(copyFrom)
        {
            EntityName = copyFrom.EntityName;
            AttributeName = copyFrom.AttributeName;
        }


        public override /*#501. */ void FromXML(CXmlReader reader, XmlNode node)
        {   
            if (node.Name.CompareTo("lannenex:deleteAttribute") != 0 || node.NodeType != XmlNodeType.Element)
            {   
                throw new CModelException(GetType().Name + ": node of wrong type: " + node.NodeType.ToString() + " " + node.Name);
            }

            // The base reads its own fields from the same node, which is why the loop below skips
            // sequenceNumber and timeStamp instead of raising them as unknown.
            base.FromXML(reader, node);

            foreach (XmlNode child in node.ChildNodes)
            {
                if (child.NodeType == XmlNodeType.Element)
                {
                    switch (child.Name)
                    {
                    case "lannenex:sequenceNumber":
                        break;
                    case "lannenex:timeStamp":
                        break;
                    case "lannenex:entityName":
                        //#015:
                        if (EntityName != string.Empty)
                        {   
                            throw new CModelException(GetType().Name + ": multiple occurances of " +  child.Name + " in " + node.Name + "!");
                        }
                        EntityName = child.InnerText;
                        break;
                    case "lannenex:attributeName":
                        //#025:
                        if (AttributeName != string.Empty)
                        {   
                            throw new CModelException(GetType().Name + ": multiple occurances of " + child.Name + " in " + node.Name + "!");
                        }
                        AttributeName = child.InnerText;
                        break;
                    default:
                        reader.Raise(GetType().Name + ": unknown element " + child.Name + " in " + node.Name + "!");
                        break;
                    }
                }
            }

            // Both names are required after the loop. An element that is present but empty fails
            // the same way as a missing one.
            if (EntityName == string.Empty)
            {   //#530:
                throw new CModelException(GetType().Name + ": element lannenex:entityName missing or empty");
            }

            if (AttributeName == string.Empty)
            {   //#540:
                throw new CModelException(GetType().Name + ": element lannenex:attributeName missing or empty");
            }

            Dirty = false;
        }
        
        public override /*#502. */ void ToXML(CXmlWriter writer)
        {
            writer.WriteStartElement("lannenex:deleteAttribute");

            // The base fields are written inside the deleteAttribute element, before the names,
            // mirroring the read side.
            base.ToXML(writer);
            //#030:
            writer.WriteElementString("lannenex:entityName", EntityName);
            //#040:
            writer.WriteElementString("lannenex:attributeName", AttributeName);

            writer.WriteEndElement();

            Dirty = false;
        }

        /// <summary>
        /// Lookups go by name through CModelFinder against the snapshot. A missing entity or
        /// attribute throws before any event fires. The attribute is not removed from the entity's
        /// list; it is only flagged Deleted.
        /// </summary>
        public override void /*#401*/ Evolve(CModel modelBeforeChange)
        {   //#413:
            //#414:
            CEntity entity = modelBeforeChange.Snapshot.Entities.Find(new CModelFinder(EntityName).FindEntity);
            if (entity == null)
            {   //#415:
                throw new CModelException(GetType().Name + ": entity " + EntityName + " not found!");
            }

            //#417:
            CAttribute attribute = entity.Attributes.Find(new CModelFinder(AttributeName).FindAttribute);
            if (attribute == null)
            {   //#418:
                throw new CModelException(GetType().Name + ": attribute " + AttributeName + " not found in entity " + EntityName + "!");
            }

            //#416:
            modelBeforeChange.FireEvent(new CDeleteAttributeEvent(attribute));

            //#419:
            attribute.Deleted = true;
        }

        public override string /*#901*/ ToString()
        {   //#902:
            // For example, entity "Order" and attribute "Total" give "Delete attribute
            // Order.Total".
            return "Delete attribute " + EntityName + "." + AttributeName;
        }
        
    }
}
