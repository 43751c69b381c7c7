/*
 * An evolution step that edits the attributes of one existing entity. FromXML reads a
 * lannenex:editAttribute element whose lannenex:entity child names the entity and lists the edited
 * attributes, and ToXML writes that shape back. HasEffect compares each listed attribute with the
 * one of the same name in the model's snapshot and rejects MustBeUnique or MustExist changes that
 * the stored instances contradict. Evolve fires a CEditAttributeEvent for each attribute and then
 * copies the new settings onto the snapshot's attribute. The Entity setter raises Dirty, and a
 * complete read or write clears it.
 */
using System;
using System.Xml;

namespace LANNENEX.Engine
{
    public class CEditAttribute : CEvolution
    {
        private CEntity m_entity;
        public CEntity Entity
        {
            get { return m_entity; }
            // Any assignment marks the step dirty, including the one made while reading XML, which
            // is why FromXML resets Dirty at its end.
            set
            {
                m_entity = value;
                Dirty = true;
            }
        }

        public override void FromXML(CXmlReader reader, XmlNode node)
        {
            // A wrong element name or node type is a hard error, while unknown child elements
            // below are only passed to reader.Raise.
            if (node.Name.CompareTo("lannenex:editAttribute") != 0
                || node.NodeType != XmlNodeType.Element)
                throw new CModelException(GetType().Name + ": node of wrong type: " +
                    node.NodeType.ToString() + " " + node.Name);
            base.FromXML(reader, node);
            foreach (XmlNode n in node.ChildNodes)
                if (n.NodeType == XmlNodeType.Element)
                    switch (n.Name)
                    {
                        // These elements are accepted and ignored in this loop so they do not
                        // reach the default branch.
                        case "lannenex:sequenceNumber":
                        case "lannenex:timeStamp":
                            break;
                        // If several entity elements appear, each one replaces the previous and
                        // the last wins.
                        case "lannenex:entity":
                            Entity = new CEntity();
                            Entity.FromXML(reader, n);
                            break;
                        default:
                            reader.Raise(GetType().Name + ": unknown element " + n.Name + " in " + node.Name + "!");
                            break;
                    }
            // An entity is required, since ToXML, Evolve, HasEffect and IsDirty all dereference it
            // without a null check.
            if (Entity == null)
                throw new CModelException(GetType().Name + ": no entity specified!");
            Dirty = false;
        }

        public override void ToXML(CXmlWriter writer)
        {
            writer.WriteStartElement("lannenex:editAttribute");
            base.ToXML(writer);
            Entity.ToXML(writer);
            writer.WriteEndElement();
            Dirty = false;
        }

        /// <summary>
        /// Each listed attribute is copied inside the loop, so if a later attribute is missing the
        /// exception comes after earlier attributes have already been changed.
        /// </summary>
        public override void Evolve(CModel modelBeforeChange)
        {
            CEntity originalEntity = modelBeforeChange.Snapshot.Entities.Find(
                new CModelFinder(Entity.Name).FindEntity);
            if (originalEntity == null) throw new CModelException(GetType().Name + ": entity " +
                Entity.Name + " not found!");
            foreach (CAttribute attribute in Entity.Attributes)
            {
                CAttribute modelAttribute = originalEntity.Attributes.Find(
                    new CModelFinder(attribute.Name).FindAttribute);
                if (modelAttribute == null) throw new CModelException(GetType().Name +
                    ": attribute " + attribute.Name + " not found in entity " +
                    originalEntity.Name + "!");
                // The event is fired before CopyFrom, so listeners still see the old settings next
                // to the new attribute.
                modelBeforeChange.FireEvent(new CEditAttributeEvent(modelAttribute, attribute));
                modelAttribute.CopyFrom(attribute);
            }
        }

        /// <summary>
        /// Returns true at the first attribute that differs from the snapshot. It returns false if
        /// all match or the entity lists no attributes, and missing entities or attributes throw as
        /// in Evolve.
        /// </summary>
        public override bool HasEffect(CModel model)
        {
            CEntity originalEntity = model.Snapshot.Entities.Find(
                new CModelFinder(Entity.Name).FindEntity);
            if (originalEntity == null) throw new CModelException(GetType().Name + ": entity " +
                Entity.Name + " not found!");
            foreach (CAttribute attribute in Entity.Attributes)
            {
                CAttribute modelAttribute = originalEntity.Attributes.Find(
                    new CModelFinder(attribute.Name).FindAttribute);
                if (modelAttribute == null) throw new CModelException(GetType().Name +
                    ": attribute " + attribute.Name + " not found in entity " +
                    originalEntity.Name + "!");
                // Instance data is checked only when uniqueness or existence changes. Any failure
                // is rethrown as the same exception type with the text after the first colon of
                // the old message; with "X: value 7 twice" that gives " value 7 twice". With no
                // colon, IndexOf gives -1 and Substring(0) keeps the whole message.
                if (modelAttribute.MustBeUnique != attribute.MustBeUnique ||
                    modelAttribute.MustExist != attribute.MustExist)
                    try
                    {
                        attribute.CheckInstances(originalEntity.Instances,
                            modelAttribute.Instances);
                    }
                    catch (CInstanceMustBeUniqueException e)
                    {
                        throw new CInstanceMustBeUniqueException(GetType().Name + ": Attribute not changed! Data in the Entity (see Data Manager) is incompatible with the change. Setting attribute '" + attribute.Name + "' property MustBeUnique = '" + attribute.MustBeUnique + "' is inconsistent with data. First error: " + e.Message.Substring(e.Message.IndexOf(":") + 1));
                    }
                    catch (CInstanceMustExistException e)
                    {
                        throw new CInstanceMustExistException(GetType().Name + ": Attribute not changed! Data in the Entity (see Data Manager) is incompatible with the change. Setting attribute '" + attribute.Name + "' property MustExist = '" + attribute.MustExist + "' is inconsistent with data. First error: " + e.Message.Substring(e.Message.IndexOf(":") + 1));
                    }
                // Because this returns on the first difference, attributes after it are not
                // checked against the data here.
                if (!modelAttribute.IsEqual(attribute))
                    return true;
            }
            return false;
        }
        
        public override bool IsDirty()
        {
            return Dirty || Entity.IsDirty();
        }

        /// <summary>
        /// An entity Person with attributes Name and Age gives "Edit Person attributes Name, Age".
        /// </summary>
        public override string ToString()
        {
            if (Entity == null) return base.ToString();
            string attributeNames = string.Empty;
            foreach (CAttribute a in Entity.Attributes)
                attributeNames += (attributeNames == string.Empty ? string.Empty : ", ") + a.Name;
            return "Edit " + Entity.Name + " attributes " + attributeNames;
        }

        public CEditAttribute()
        { }

        public CEditAttribute(CEditAttribute copyFrom)
            : base(copyFrom)
        {
            // The copy shares the same CEntity object as the source, not a clone.
            Entity = copyFrom.Entity;
        }

        /// <summary>
        /// Builds a fresh CEntity that carries only the source entity's name plus, when given, a
        /// new attribute built from the one passed in. A null entity leaves Entity null, and a null
        /// attribute leaves the new entity with no attributes. The attribute must have a name and a
        /// data type and must be found in entity.Attributes through CModelFinderByRef.
        /// </summary>
        public CEditAttribute(CEntity entity, CAttribute attribute)
        {
            if (entity != null)
            {
                Entity = new CEntity(entity.Name);
                if (attribute != null)
                {
                    if (string.IsNullOrEmpty(attribute.Name))
                        throw new CModelException(GetType().Name + ": attribute has no name!");
                    if (attribute.DataType == null)
                        throw new CModelException(GetType().Name + ": attribute '" + attribute.Name + "' has no datatype!");
                    CAttribute a = entity.Attributes.Find(new CModelFinderByRef(attribute).FindAttribute);
                    if (a != null)
                    {
                        CAttribute newAttribute = Entity.AddAttribute(attribute.Name, (EDataType)attribute.DataType,
                            attribute.DataSize, attribute.Size.Scale, attribute.MustBeUnique, attribute.MustExist, attribute.DefaultValue,
                            attribute.CheckConstraint, attribute.Description);
                        // The foreign-key data is copied into a new CFKAttribute instead of
                        // sharing the source object.
                        if (attribute.FkAttribute != null)
                            newAttribute.FkAttribute = new CFKAttribute(attribute.FkAttribute);
                    }
                    else throw new CModelException(GetType().Name + ": attribute '" + attribute.Name + "' not found in entity '" + entity.Name + "'!");
                }
            }
        }
    }
}
