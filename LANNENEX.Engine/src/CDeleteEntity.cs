/*
 * Schema evolution step that deletes a whole entity named by text. It is read from and written to
 * a lannenex:deleteEntity element on top of the CEvolution base fields. Evolve finds the entity in
 * the model snapshot, fires a CDeleteEntityEvent, and then sets its Deleted flag.
 */
using System;
using System.Xml;

namespace LANNENEX.Engine
{// 継承: CEvolution
    public class CDeleteEntity : CEvolution
    {   /*#12. */
        private string m_entityName = string.Empty;

        public string EntityName { /*#17*/get /*#18*/{ return m_entityName; } /*#19*/set /*#20*/ { m_entityName = value; Dirty = true; } }


        public /*#31. */ CDeleteEntity()
        {   
        }
        
        /// <summary>
        /// The name is copied through the setter, so the copy is left dirty.
        /// </summary>
        public /*#50. */ CDeleteEntity(CDeleteEntity copyFrom) : base(copyFrom)
        {
            EntityName = copyFrom.EntityName;
        }


        public override /*#501. */ void FromXML(CXmlReader reader, XmlNode node)
        {   
            if (node.Name.CompareTo("lannenex:deleteEntity") != 0 || node.NodeType != XmlNodeType.Element)
            {   
                throw new CModelException(GetType().Name + ": node of wrong type: " + node.NodeType.ToString() + " " + node.Name);
            }

            // sequenceNumber and timeStamp are read by the base from this same node, so the loop
            // ignores them.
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
                        //#020:
                        if (EntityName != string.Empty)
                        {   
                            throw new CModelException(GetType().Name + ": multiple occurances of " +  child.Name + " in " + node.Name + "!");
                        }
                        EntityName = child.InnerText;
                        break;
                    default:
                        reader.Raise(GetType().Name + ": unknown element " + child.Name + " in " + node.Name + "!");
                        break;
                    }
                }
            }

            // Required field; an empty lannenex:entityName element is rejected just like a missing
            // one.
            if (EntityName == string.Empty)
            {   //#530:
                throw new CModelException(GetType().Name + ": element lannenex:entityName missing or empty");
            }

            Dirty = false;
        }
        
        public override /*#502. */ void ToXML(CXmlWriter writer)
        {
            writer.WriteStartElement("lannenex:deleteEntity");

            base.ToXML(writer);
            //#030:
            writer.WriteElementString("lannenex:entityName", EntityName);

            writer.WriteEndElement();

            Dirty = false;
        }

        /// <summary>
        /// An unknown name throws before the event. The entity stays in the snapshot's list and is
        /// only marked Deleted, after listeners have been notified.
        /// </summary>
        public override void /*#401*/ Evolve(CModel modelBeforeChange)
        {   //#413:
            //#414:
            CEntity entity = modelBeforeChange.Snapshot.Entities.Find(new CModelFinder(EntityName).FindEntity);
            if (entity == null)
            {   //#415:
                throw new CModelException(GetType().Name + ": entity " + EntityName + " not found!");
            }
            //#431:
            modelBeforeChange.FireEvent(new CDeleteEntityEvent(entity));

            entity.Deleted = true;
        }

        public override string /*#901*/ ToString()
        {   //#902:
            // For example, "Customer" gives "Delete entity Customer".
            return "Delete entity " + EntityName;
        }
        
    }
}
