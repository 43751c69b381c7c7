/*
 * An evolution step that edits an existing relation: the entity names and names of its two nodes
 * and their cardinalities. Its XML handling matches the attribute-edit step, with a
 * lannenex:relation child. HasEffect rejects cardinalities that the current instances break and
 * reports whether the relation differs from the snapshot. Evolve fires relink, rename and
 * cardinality events against the snapshot's relation and then copies the settings over. Complete
 * makes renamed node names unique within the entity at the other end.
 */
using System.Xml;

namespace LANNENEX.Engine
{
    public class CEditRelation : CEvolution
    {
        private CRelation m_relation;
        public CRelation Relation
        {
            get { return m_relation; }
            // Any assignment sets Dirty, so FromXML clears it again after reading.
            set
            {
                m_relation = value;
                Dirty = true;
            }
        }

        public override void FromXML(CXmlReader reader, XmlNode node)
        {
            if (node.Name.CompareTo("lannenex:editRelation") != 0 ||
                node.NodeType != XmlNodeType.Element)
                throw new CModelException(GetType().Name +
                    ": node of wrong type: " + node.NodeType.ToString() + " " + node.Name);
            base.FromXML(reader, node);
            foreach (XmlNode n in node.ChildNodes)
                if (n.NodeType == XmlNodeType.Element)
                    switch (n.Name)
                    {
                        case "lannenex:sequenceNumber":
                        case "lannenex:timeStamp":
                            break;
                        // With several relation elements, the last one read wins.
                        case "lannenex:relation":
                            Relation = new CRelation();
                            Relation.FromXML(reader, n);
                            break;
                        default:
                            reader.Raise(GetType().Name + ": unknown element " +
	                            n.Name + " in " + node.Name + "!");
                            break;
                    }
            // A relation is required, since every other member dereferences it without a null
            // check.
            if (Relation == null) throw new CModelException(GetType().Name +
                ": no relation specified!");
            Dirty = false;
        }

        public override void ToXML(CXmlWriter writer)
        {
            writer.WriteStartElement("lannenex:editRelation");
            base.ToXML(writer);
            Relation.ToXML(writer);
            writer.WriteEndElement();
            Dirty = false;
        }

        /// <summary>
        /// Events fire in a fixed order: relink then rename for Node1, the same for Node2, and one
        /// cardinality event covering both nodes if either changed. CopySettings runs last, so
        /// every listener sees the original values.
        /// </summary>
        public override void Evolve(CModel modelBeforeChange)
        {
            CRelation originalRelation = modelBeforeChange.Snapshot.Relations.Find(
                new CModelFinder(Relation.Name).FindRelation);
            if (originalRelation == null) throw new CModelException(GetType().Name + 
                ": relation " + Relation.Name + " not found!");
            if (originalRelation.Node1.EntityName.CompareTo(Relation.Node1.EntityName) != 0)
                modelBeforeChange.FireEvent(new CRelinkNodeEvent(originalRelation.Node1,
                    Relation.Node1.EntityName));
            if (originalRelation.Node1.Name.CompareTo(Relation.Node1.Name) != 0)
                modelBeforeChange.FireEvent(new CRenameNodeEvent(originalRelation.Node1,
                    Relation.Node1.Name));
            if (originalRelation.Node2.EntityName.CompareTo(Relation.Node2.EntityName) != 0)
                modelBeforeChange.FireEvent(new CRelinkNodeEvent(originalRelation.Node2,
                    Relation.Node2.EntityName));
            if (originalRelation.Node2.Name.CompareTo(Relation.Node2.Name) != 0)
                modelBeforeChange.FireEvent(new CRenameNodeEvent(originalRelation.Node2,
                    Relation.Node2.Name));
            if ((originalRelation.Node1.Cardinality != Relation.Node1.Cardinality) ||
                (originalRelation.Node2.Cardinality != Relation.Node2.Cardinality))
                modelBeforeChange.FireEvent(new CChangeCardinality(originalRelation,
                    Relation.Node1.Cardinality, Relation.Node2.Cardinality));
            originalRelation.CopySettings(Relation);
        }

        public override bool HasEffect(CModel model)
        {
            CRelation originalRelation = model.Snapshot.Relations.Find(
                new CModelFinder(Relation.Name).FindRelation);
            if (originalRelation == null) throw new CModelException(GetType().Name + 
                ": relation " + Relation.Name + " not found!");
            // When Node1 becomes one or undefined, each instance's Node2 reference is counted. If
            // any has more than one relation, for example 2, the change is rejected before the
            // equality test.
            if (Relation.Node1.Cardinality == ECardinality.one || Relation.Node1.Cardinality == ECardinality.undefined)
                foreach (string s in originalRelation.Instances)
                    if (originalRelation.Node2.NumberOfRelations(originalRelation.Node2.References[s]) > 1)
                        throw new CInstanceCardinalityException(GetType().Name + ": Cardinality '" + Relation.Node1.Cardinality + "' for node '" + Relation.Node1.Name + "' of relation '" + Relation.Name + "' is inconsistent with data!");
            if (Relation.Node2.Cardinality == ECardinality.one || Relation.Node2.Cardinality == ECardinality.undefined)
                foreach (string s in originalRelation.Instances)
                    if (originalRelation.Node1.NumberOfRelations(originalRelation.Node1.References[s]) > 1)
                        throw new CInstanceCardinalityException(GetType().Name + ": Cardinality '" + Relation.Node2.Cardinality + "' for node '" + Relation.Node2.Name + "' of relation '" + Relation.Name + "' is inconsistent with data!");
            // Reached only when both data checks pass, and true only if the relation differs from
            // the snapshot.
            return !originalRelation.IsEqual(Relation);
        }
        
        public override bool IsDirty()
        {
            return Dirty || Relation.IsDirty();
        }

        /// <summary>
        /// For each node whose name changes, looks up the entity named by the opposite node's
        /// EntityName and hands it the renamed node. For example, a renamed Node1 goes to the
        /// entity of Node2. None of the lookups here is null-checked.
        /// </summary>
        public void Complete(CModel model)
        {
            CRelation originalRelation = model.Snapshot.Relations.Find(new CModelFinder(Relation.Name).FindRelation);
            if (originalRelation.Node1.Name.CompareTo(Relation.Node1.Name) != 0)
                model.Snapshot.Entities.Find(new CModelFinder(Relation.Node2.EntityName).FindEntity).AssureEntityUniqueNode(model, Relation.Node1);
            if (originalRelation.Node2.Name.CompareTo(Relation.Node2.Name) != 0)
                model.Snapshot.Entities.Find(new CModelFinder(Relation.Node1.EntityName).FindEntity).AssureEntityUniqueNode(model, Relation.Node2);
        }

        public override string ToString()
        {
            return "Edit relation " + (Relation != null ? Relation.Name : string.Empty);
        }

        public CEditRelation()
        { }

        public CEditRelation(CEditRelation copyFrom)
            : base(copyFrom)
        {
            // The copy shares the same CRelation object as the source.
            Relation = copyFrom.Relation;
        }
    }
}
