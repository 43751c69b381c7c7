/*
 * Evolution step that adds named indexes to an existing entity: the carried Entity's name selects
 * the target and its Indexes list holds the indexes to add. Evolve appends a copy of each index to
 * the snapshot entity. It throws if the entity is missing or an index name is already taken. The
 * XML methods round-trip the carrier in a lannenex:newIndex element after the base evolution
 * fields.
 */
using System;
using System.Xml;

namespace LANNENEX.Engine
{
	//*****************************************************************************
	public class CNewIndex : CEvolution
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
			// A wrong element name or node type throws before anything is read.
			if (node.Name.CompareTo("lannenex:newIndex") != 0 || node.NodeType != XmlNodeType.Element)
				throw new CModelException(GetType().Name + ": node of wrong type: " + node.NodeType.ToString() + " " + node.Name);

			base.FromXML(reader, node);

			foreach (XmlNode cn in node.ChildNodes)
				if (cn.NodeType == XmlNodeType.Element)
				{
					switch (cn.Name)
					{
						// Sequence number and time stamp are skipped so they don't reach the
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
							// Unknown elements are passed to reader.Raise instead of throwing
							// here.
							reader.Raise(GetType().Name + ": unknown element " + cn.Name + " in " + node.Name + "!");
							break;
					}
				}	// Kind switch statement

			// The carrier entity is required; every later member dereferences it.
			if (Entity == null)
				throw new CModelException(GetType().Name + ": no entity specified!");

			Dirty = false;
		}

		//*********************************************************************
		//	ToXML
		public override void ToXML(CXmlWriter writer)
		{
			writer.WriteStartElement("lannenex:newIndex");
			base.ToXML(writer);
			Entity.ToXML(writer);
			writer.WriteEndElement();

			Dirty = false;
		}

		//*********************************************************************
		//	Evolve
		public override void Evolve(CModel modelBeforeChange)
		{
			// Deleted entities are not found by name, so targeting one throws as missing.
			CEntity snapshotedEntity = modelBeforeChange.Snapshot.Entities.Find(new CModelFinder(Entity.Name).FindEntity);

			if (snapshotedEntity == null)
				throw new CModelException(GetType().Name + ": can't add index(es) to missing entity " + Entity.Name + "!");

			foreach (CIndex ci in Entity.Indexes)
			{
				// Index names match case-sensitively and ignore deleted indexes.
				if (snapshotedEntity.Indexes.Find(new CModelFinder(ci.Name).FindIndex) != null)
					throw new CModelException(GetType().Name + ": index " + ci.Name + " already exists in entity " + snapshotedEntity.Name + "!");
				// A new CIndex is built from the carried one, so the snapshot and the carrier hold
				// different index objects.
				snapshotedEntity.Indexes.Add(new CIndex(ci));
			}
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

			string attName = string.Empty;
			// Joins index names with commas, e.g. Order with IX_A and IX_B gives "New Order index
			// IX_A, IX_B".
			foreach (CIndex ci in Entity.Indexes)
				attName += (attName == string.Empty ? string.Empty : ", ") + ci.Name;

			return "New " + Entity.Name + " index " + attName;
		}

		//*********************************************************************
		//	CNewIndex
		public CNewIndex() : base() { }

		//*********************************************************************
		//	CNewIndex [copy constructor]
		public CNewIndex(CNewIndex copyFrom)
			: base(copyFrom)
		{
			Entity = new CEntity(copyFrom.Entity);
		}

	}	// CNewIndex	//*****************************************************************************

}
