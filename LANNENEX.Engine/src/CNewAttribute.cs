/*
 * Evolution step that adds attributes to an existing entity. Its Entity is a carrier: the name
 * selects the target entity in the model snapshot and the Attributes list holds the attributes to
 * add. HasEffect validates the step against the current snapshot, including whether existing
 * instances rule out the new attributes. Evolve applies it by appending copies to the snapshot
 * entity. FromXML and ToXML round-trip the carrier inside a lannenex:newAttribute element after
 * the base evolution fields.
 */
using System;
using System.Xml;

namespace LANNENEX.Engine
{
    //*****************************************************************************
    public class CNewAttribute : CEvolution
    {
        /// <summary>
        /// Carrier entity; FromXML insists on it, and Evolve, HasEffect, IsDirty and ToXML
        /// dereference it.
        /// </summary>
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
            // A wrong element name or node type throws before anything is read.
            if (node.Name.CompareTo("lannenex:newAttribute") != 0 || node.NodeType != XmlNodeType.Element)
                throw new CModelException($"{GetType().Name}: node of wrong type: {node.NodeType.ToString()} {node.Name}");

            // The base evolution data is read first, from the same node.
            base.FromXML(reader, node);

            foreach (XmlNode cn in node.ChildNodes)
                if (cn.NodeType == XmlNodeType.Element)
                {
                    switch (cn.Name)
                    {
                        // Sequence number and time stamp are skipped in this loop so they don't
                        // fall into the unknown-element branch.
                        case "lannenex:sequenceNumber":
                            break;

                        case "lannenex:timeStamp":
                            break;

                        case "lannenex:entity":
                            Entity = new CEntity();
                            Entity.FromXML(reader, cn);
                            break;

                        default:
                            // Unknown elements are reported through reader.Raise instead of
                            // throwing here.
                            reader.Raise(string.Format("{0}: unknown element {1} in {2}!", GetType().Name, cn.Name, node.Name));
                            break;
                    }
                }	// Kind switch statement

            if (Entity == null)
                throw new CModelException(string.Format("{0}: no entity specified!", GetType().Name));

            Dirty = false;
        }

        //*********************************************************************
        //	ToXML
        public override void ToXML(CXmlWriter writer)
        {
            writer.WriteStartElement("lannenex:newAttribute");
            base.ToXML(writer);
            Entity.ToXML(writer);
            writer.WriteEndElement();

            Dirty = false;
        }

        //*********************************************************************
        //	Evolve
        public override void Evolve(CModel modelBeforeChange)
        {
            // Lookup by name skips deleted entities, so an entity marked Deleted counts as
            // missing.
            CEntity snapshotedEntity = modelBeforeChange.Snapshot.Entities.Find(new CModelFinder(Entity.Name).FindEntity);

            if (snapshotedEntity == null)
                throw new CModelException($"{GetType().Name}: can't add attribute(s) to missing entity {Entity.Name}!");

            foreach (CAttribute ca in Entity.Attributes)
            {
                // Name matching is case-sensitive and ignores deleted attributes, so "price" can
                // be added next to "Price".
                if (snapshotedEntity.Attributes.Find(new CModelFinder(ca.Name).FindAttribute) != null)
                    throw new CModelException($"{GetType().Name}: attribute {ca.Name} already exists in entity {snapshotedEntity.Name}!");
                // A new CAttribute is built from the carried one, so the snapshot and the carrier
                // hold different attribute objects.
                snapshotedEntity.Attributes.Add(new CAttribute(ca));
            }
        }

        //*********************************************************************
        //	HasEffect
        public override bool HasEffect(CModel model)
        {
            CEntity entity;

            // Checked against the model passed in, which need not be the one Evolve later
            // receives.
            entity = model.Snapshot.Entities.Find(new CModelFinder(Entity.Name).FindEntity);
            if (entity == null)
                throw new CModelException($"{GetType().Name}: entity {Entity.Name} not found!");

            foreach (CAttribute ca in Entity.Attributes)
            {
                if (entity.Attributes.Find(new CModelFinder(ca.Name).FindAttribute) != null)
                    throw new CModelException($"{GetType().Name}: attribute {ca.Name} already exists in entity {entity.Name}!");

                // A null MustExist is treated as true: for an entity with 3 instances, an
                // attribute whose MustExist is unset or true throws, and only an explicit false
                // passes.
                if ((ca.MustExist ?? true) && entity.Instances.Count > 0)
                    throw new CInstanceMustExistException($"{GetType().Name}: Attribute not added! Data in the Entity (see Data Manager) is incompatible with the new attribute. Setting attribute '{ca.Name}' property MustExist = '{ca.MustExist}' is inconsistent with a non-empty entity.");

                // A null MustBeUnique is treated as false, so only an explicit true blocks a
                // non-empty entity.
                if ((ca.MustBeUnique ?? false) && entity.Instances.Count > 0)
                    throw new CInstanceMustBeUniqueException($"{GetType().Name}: Attribute not added! Data in the Entity (see Data Manager) is incompatible with the new attribute. Setting attribute '{ca.Name}' property MustBeUnique = '{ca.MustBeUnique}' is inconsistent a non-empty entity.");
            }

            // Returns true whenever no check threw; there is no false outcome.
            return true;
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
            // Before an entity is set, the base description is used.
            if (Entity == null)
                return base.ToString();

            // Joins attribute names with commas, e.g. entity Order with Id and Date gives "New
            // Order attributes Id, Date".
            string attName = string.Empty;
            foreach (CAttribute ca in Entity.Attributes)
                attName += (attName == string.Empty ? string.Empty : ", ") + ca.Name;

            return $"New {Entity.Name} attributes {attName}";
        }

        //*********************************************************************
        //	CNewAttribute
        public CNewAttribute() : base() { }

        //*********************************************************************
        //	CNewAttribute [copy constructor]
        public CNewAttribute(CNewAttribute copyFrom)
          : base(copyFrom)
        {
            // The copy gets its own CEntity object, so the two evolutions don't share the same
            // carrier.
            Entity = new CEntity(copyFrom.Entity);
        }

    }	// CNewAttribute	//*****************************************************************************

}
