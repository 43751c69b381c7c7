/*
 * Defines an evolution step that adds one relation to a model. FromXML reads a
 * lannenex:newRelation element into Relation and rejects elements without one, and ToXML writes
 * the element back. Complete fills in a unique relation name against a model. Evolve then checks
 * the name and both node entities against the snapshot and adds a copy of Relation. Relation must
 * be set before ToXML, Evolve, IsDirty or Complete, since each of them dereferences it.
 */
using System;
using System.Xml;

namespace LANNENEX.Engine
{
	/// <summary>
	/// An evolution step that adds one relation to a model snapshot; it carries its own copy of the
	/// relation and is saved as a lannenex:newRelation element.
	/// </summary>
	public class CNewRelation : CEvolution
	{
		private CRelation m_relation = null;
		public CRelation Relation
		{
			get { return m_relation; }
			set { m_relation = value; Dirty = true; }
		}

		#region CDataModelElement implementation
		public override void FromXML(CXmlReader reader, System.Xml.XmlNode node)
		{
			if (node.Name.CompareTo("lannenex:newRelation") != 0 ||
				node.NodeType != XmlNodeType.Element)
				throw new CModelException(
					GetType().Name + ": node of wrong type: " + node.NodeType.ToString() + " " + node.Name);
			base.FromXML(reader, node);

			foreach (XmlNode child in node.ChildNodes)
			{
				if (child.NodeType == XmlNodeType.Element)
				{
					switch (child.Name)
					{
						// Sequence number and time stamp elements are skipped here rather than
						// reported as unknown.
						case "lannenex:sequenceNumber":
							break;

						case "lannenex:timeStamp":
							break;

						case "lannenex:relation":
							// A later lannenex:relation element replaces an earlier one, so only the
							// last one counts.
							Relation = new CRelation();
							Relation.FromXML(reader, child);
							break;

						default:
							// Unknown elements go to reader.Raise instead of throwing, so how they
							// are handled is left to the reader.
							reader.Raise(GetType().Name + ": unknown element " + child.Name + " in " + node.Name + "!");
							break;
					}
				}
			}

			if (Relation == null)
				throw new CModelException(GetType().Name + ": no relation specified!");
			// Reading from XML must not leave the step marked as changed, so Dirty is cleared
			// after the Relation setter has set it.
			Dirty = false;
		}

		public override void ToXML(CXmlWriter writer)
		{
			writer.WriteStartElement("lannenex:newRelation");
			base.ToXML(writer);
			Relation.ToXML(writer);
			writer.WriteEndElement();
			Dirty = false;
		}
		#endregion

		#region IEvolution implementation
		public override void Evolve(CModel modelBeforeChange)
		{
			// Evolve fails before changing anything if the name is taken or either node's entity
			// is missing, so a rejected step leaves the snapshot untouched.
			if (modelBeforeChange.Snapshot.Relations.Find(new CModelFinder(Relation.Name).FindRelation) != null)
				throw new CModelException(GetType().Name + ": relation name already in use: " + Relation.Name + "!");

			if (modelBeforeChange.Snapshot.Entities.Find(new CModelFinder(Relation.Node1.EntityName).FindEntity) == null)
				throw new CModelException(GetType().Name + ": node 1 relates to undefined entity: " + Relation.Node1.EntityName);
			if (modelBeforeChange.Snapshot.Entities.Find(new CModelFinder(Relation.Node2.EntityName).FindEntity) == null)
				throw new CModelException(GetType().Name + ": node 2 relates to undefined entity: " + Relation.Node2.EntityName);

			// Evolve the specification
			modelBeforeChange.Snapshot.Relations.Add(new CRelation(Relation));
		}

		public override bool IsDirty()
		{
			return Dirty || Relation.IsDirty();
		}
		#endregion

		public void Complete(CModel model)
		{
			// Nodes are made unique first so that the name suggested from the relation reflects
			// its final nodes.
			Relation.AssureUniqueNodes(model);
			Relation.Name = model.Snapshot.NewRelationName(Relation, Relation.SuggestName());
		}
		
		public override string ToString()
		{
			if (m_relation == null)
				return base.ToString();
			return "New relation " + m_relation.Name;
		}

		public CNewRelation()
			: base()
		{
			// Nothing to do...
		}

		public CNewRelation(CNewRelation copyFrom)
			: base(copyFrom)
		{
			// The copy gets its own CRelation built from the source's relation, not a shared
			// reference.
			Relation = new CRelation(copyFrom.Relation);
		}
	}
}
