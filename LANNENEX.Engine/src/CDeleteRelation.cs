/*
 * Schema evolution step that deletes a relation named by text. It is read from and written to a
 * lannenex:deleteRelation element on top of the CEvolution base fields. Evolve finds the relation
 * in the model snapshot, fires a CDeleteRelationEvent, and then flags it Deleted.
 */
using System;
using System.Xml;

namespace LANNENEX.Engine
{// 継承: CEvolution
    public class CDeleteRelation : CEvolution
    {   /*#10. */
        private string m_relationName = string.Empty;

        public string RelationName { /*#15*/get /*#16*/{ return m_relationName; } /*#17*/set /*#18*/ { m_relationName = value; Dirty = true; } }

               

        public /*#31. */ CDeleteRelation()
        {   
        }
        
        /// <summary>
        /// Setting the name through the property leaves the copy marked dirty.
        /// </summary>
        public /*#50. */ CDeleteRelation(CDeleteRelation copyFrom) : base(copyFrom)
        {
            RelationName = copyFrom.RelationName;
        }


        public override /*#501. */ void FromXML(CXmlReader reader, XmlNode node)
        {   
            if (node.Name.CompareTo("lannenex:deleteRelation") != 0 || node.NodeType != XmlNodeType.Element)
            {   
                throw new CModelException(GetType().Name + ": node of wrong type: " + node.NodeType.ToString() + " " + node.Name);
            }

            // Base fields come from the same node, so their element names are accepted and skipped
            // in the loop below.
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
                    case "lannenex:relationName":
                        //#015:
                        if (RelationName != string.Empty)
                        {   
                            throw new CModelException(GetType().Name + ": multiple occurances of " +  child.Name + " in " + node.Name + "!");
                        }
                        RelationName = child.InnerText;
                        break;
                    default:
                        reader.Raise(GetType().Name + ": unknown element " + child.Name + " in " + node.Name + "!");
                        break;
                    }
                }
            }

            // Checked after the whole loop, so the element may appear anywhere among the children;
            // empty text counts as missing.
            if (RelationName == string.Empty)
            {   //#530:
                throw new CModelException(GetType().Name + ": element lannenex:relationName missing or empty");
            }

            Dirty = false;
        }
        
        public override /*#502. */ void ToXML(CXmlWriter writer)
        {
            writer.WriteStartElement("lannenex:deleteRelation");

            base.ToXML(writer);
            //#030:
            writer.WriteElementString("lannenex:relationName", RelationName);

            writer.WriteEndElement();

            Dirty = false;
        }

        /// <summary>
        /// The lookup is by name in the snapshot, and a missing relation throws before any event.
        /// The relation is flagged rather than removed, and only after the event has fired.
        /// </summary>
        public override void /*#401*/ Evolve(CModel modelBeforeChange)
        {   //#413:
            //#414:
            CRelation relation = modelBeforeChange.Snapshot.Relations.Find(new CModelFinder(RelationName).FindRelation);
            if (relation == null)
            {   //#415:
                throw new CModelException(GetType().Name + ": relation " + RelationName + " not found!");
            }
            
            //#416:
            modelBeforeChange.FireEvent(new CDeleteRelationEvent(relation));

            relation.Deleted = true;
        }

        public override string /*#901*/ ToString()
        {   //#902:
            // For example, "OwnsAccount" gives "Delete relation OwnsAccount".
            return "Delete relation " + RelationName;
        }
        
    }
}
