/*
 * Evolution step that creates a whole entity, carried in Entity. Evolve adds a copy to the model
 * snapshot unless a non-deleted entity with that name already exists. ToXML and FromXML round-trip
 * it in a lannenex:newEntity element after the base evolution fields. A further constructor builds
 * the step from an existing entity to duplicate it under a fresh name and registers the step with
 * the model at once.
 */
using System;
using System.Xml;

namespace LANNENEX.Engine
{
    //*****************************************************************************
    public class CNewEntity : CEvolution
    {
        private CEntity m_entity;

        //*********************************************************************
        //	Entity
        public CEntity Entity
        {
            get { return m_entity; }
            set { m_entity = value; Dirty = true; }
        }

        //*********************************************************************
        //	FromXML
        public override void FromXML(CXmlReader reader, XmlNode node)
        {
            // Rejects any node that is not a lannenex:newEntity element before reading.
            if (node.Name.CompareTo("lannenex:newEntity") != 0 || node.NodeType != XmlNodeType.Element)
                throw new CModelException(GetType().Name + ": node isn't a lannenex:newEntity element!");

            base.FromXML(reader, node);

            foreach (XmlNode cn in node.ChildNodes)
                if (cn.NodeType == XmlNodeType.Element)
                {
                    switch (cn.Name)
                    {
                        // Sequence number and time stamp are skipped here so they don't reach the
                        // unknown-element branch.
                        case "lannenex:sequenceNumber":
                            break;

                        case "lannenex:timeStamp":
                            break;

                        case "lannenex:entity":
                            Entity = new CEntity();
                            Entity.FromXML(reader, cn);
                            break;

                        default:
                            // Unknown elements go to reader.Raise rather than throwing here.
                            reader.Raise(GetType().Name + ": unknown element " + cn.Name + " in " + node.Name + "!");
                            break;
                    }
                }	// Kind switch statement

            // An element without an entity child is rejected, since every other member needs
            // Entity.
            if (Entity == null)
                throw new CModelException(GetType().Name + ": no entity specified!");

            Dirty = false;
        }

        //*********************************************************************
        //	ToXML
        public override void ToXML(CXmlWriter writer)
        {
            writer.WriteStartElement("lannenex:newEntity");
            base.ToXML(writer);
            Entity.ToXML(writer);
            writer.WriteEndElement();

            Dirty = false;
        }

        //*********************************************************************
        //	Evolve
        public override void Evolve(CModel modelBeforeChange)
        {
            // FindEntity ignores deleted entities, so the name of a deleted entity can be reused.
            CEntity snapshotedEntity = modelBeforeChange.Snapshot.Entities.Find(new CModelFinder(Entity.Name).FindEntity);
            if (snapshotedEntity != null)
                throw new CModelException(GetType().Name + ": entity name already in use: " + Entity.Name + "!");
            // A copy is added, so later edits to this evolution's Entity don't reach the snapshot
            // object.
            modelBeforeChange.Snapshot.Entities.Add(new CEntity(Entity));
        }

        //*********************************************************************
        //	IsDirty
        public override bool IsDirty()
        {
            return (Dirty || Entity.IsDirty());
        }

        //*********************************************************************
        //	ToString
        public override string ToString()
        {
            if (Entity == null)
                return base.ToString();

            // Null concatenation adds nothing: Order with Id and Date gives "New entity Order with
            // Id, Date", and with no attributes just "New entity Order".
            string attName = string.Empty;
            foreach (CAttribute ca in Entity.Attributes)
                attName += (attName == string.Empty ? string.Empty : ", ") + ca.Name;

            return "New entity " + Entity.Name + (attName != string.Empty ? " with " + attName : null);
        }

        //*********************************************************************
        //	CNewEntity
        public CNewEntity() : base() { }

        //*********************************************************************
        //	CNewEntity [copy constructor]
        public CNewEntity(CNewEntity copyFrom)
          : base(copyFrom)
        {
            Entity = new CEntity(copyFrom.Entity);
        }

        //*********************************************************************
        //	CNewEntity [duplicate constructor]
        public CNewEntity(CModel model, CEntity entityToDuplicate)
        {
            // The duplicate starts as a copy of the source entity and is then renamed and trimmed.
            Entity = new CEntity(entityToDuplicate);
            // NewEntityName is given "Copy of " plus the source name, e.g. "Copy of Order", and
            // supplies the name used.
            Entity.Name = model.Snapshot.NewEntityName("Copy of " + Entity.Name);
            // The copy starts without indexes or instance data.
            Entity.Indexes.Clear();
            Entity.Instances.Clear();
            // Registers the step only after Entity is fully prepared.
            model.AddChange(this);
        }

    }	// CNewEntity	//*****************************************************************************

}
