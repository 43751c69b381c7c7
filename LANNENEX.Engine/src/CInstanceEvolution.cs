/*
 * Carries instance data for exactly one entity, relation or specialization inside an evolution
 * step and applies it to a model. Each payload setter clears the other two, so at most one is
 * held, and serialization and Evolve test them in the order entity, relation, specialization. The
 * XML element name is fixed at construction and is used both to check the node being read and to
 * open the element written.
 */
using System;
using System.Xml;

namespace LANNENEX.Engine
{
	/// <summary>
	/// a model evolution operation that implements instance evolution
	/// </summary>
	public class CInstanceEvolution : CEvolution
	{
		#region data members
		private string m_XmlOperationElement = String.Empty;
		private CEntity m_entity = null;
		private CRelation m_relation = null;
		private CSpecialization m_specialization = null;
		#endregion

		#region public access
		public string XmlOperationElement
		{
			get
			{
				return m_XmlOperationElement;
			}
		}

		public CEntity Entity
		{
			get
			{
				return m_entity;
			}
			set
			{
				m_entity = value;
				m_relation = null;
				m_specialization = null;
				Dirty = true;
			}
		}
		
		public CRelation Relation
		{
			get
			{
				return m_relation;
			}
			set
			{
				m_relation = value;
				m_entity = null;
				m_specialization = null;
				Dirty = true;
			}
		}

		public CSpecialization Specialization
		{
			get
			{
				return m_specialization;
			}
			set
			{
				m_specialization = value;
				m_entity = null;
				m_relation = null;
				Dirty = true;
			}
		}
		#endregion

		#region construction
		public CInstanceEvolution(string xmlOperationElement)
		{
			m_XmlOperationElement = xmlOperationElement;
		}

		/// <summary>
		/// The payload is deep-copied through its own copy constructor and assigned via the setter,
		/// which also clears the other two references.
		/// </summary>
		public CInstanceEvolution(CInstanceEvolution copyFrom)
			:
			base(copyFrom)
		{
			m_XmlOperationElement = copyFrom.XmlOperationElement;
			if (copyFrom.Entity != null)
			{
				Entity = new CEntity(copyFrom.Entity);
			}
			else
			if (copyFrom.Relation != null)
			{
				Relation = new CRelation(copyFrom.Relation);
			}
			else
			if (copyFrom.Specialization != null)
			{
				Specialization = new CSpecialization(copyFrom.Specialization);
			}
		}
		#endregion

		#region de(serialization)
		public override void FromXML(CXmlReader reader, XmlNode node)
		{
			if (node.Name.CompareTo(XmlOperationElement) != 0 ||
				node.NodeType != XmlNodeType.Element)
			{
				throw new CModelException(GetType().Name + ": node isn't a " + XmlOperationElement + " element!");
			}

			// The base class reads its part of the node first; this loop then handles only the
			// payload.
			base.FromXML(reader, node);

			foreach (XmlNode element in node.ChildNodes)
			{
				if (element.NodeType == XmlNodeType.Element)
				{
					switch (element.Name)
					{
						// Sequence number and time stamp are accepted and skipped here, so they
						// are not reported as unknown.
						case "lannenex:sequenceNumber":
						{
							break;
						}
						case "lannenex:timeStamp":
						{
							break;
						}
						// If several payload elements appear, the last one read wins, since each
						// setter clears the others.
						case "lannenex:entity":
						{
							Entity = new CEntity();
							Entity.FromXML(reader, element);
							break;
						}
						case "lannenex:relation":
						{
							Relation = new CRelation();
							Relation.FromXML(reader, element);
							break;
						}
						case "lannenex:specialization":
						{
							Specialization = new CSpecialization();
							Specialization.FromXML(reader, element);
							break;
						}
						default:
						{
							reader.Raise(GetType().Name + ": unknown element " + element.Name + " in " + node.Name + "!");
							break;
						}
					}
				}
			}

			Dirty = false;
		}

		public override void ToXML(CXmlWriter writer)
		{
			writer.WriteStartElement(XmlOperationElement);
			base.ToXML(writer);

			if (Entity != null)
			{
				Entity.ToXML(writer);
			}
			else
			if (Relation != null)
			{
				Relation.ToXML(writer);
			}
			else
			if (Specialization != null)
			{
				Specialization.ToXML(writer);
			}

			writer.WriteEndElement(); // XmlOperationElement
			Dirty = false;
		}
		#endregion

		#region CEvolution (evolution)
		/// <summary>
		/// Finds the element with the same name in modelBeforeChange and copies the held instances
		/// into it; a missing target throws, and with no payload nothing happens. The relation and
		/// specialization copies also receive the model.
		/// </summary>
		public override void Evolve(CModel modelBeforeChange)
		{
			// EntityAdd
			if (Entity != null)
			{
				CEntity entity = modelBeforeChange.Snapshot.Entities.Find(new CModelFinder(Entity.Name).FindEntity);
				if (entity == null)
				{
					throw new CModelException(GetType().Name + ": Entity '" + Entity.Name + "' not found in model!");
				}
				entity.CopyInstances(Entity);
			}
			else
			// RelationAdd
			if (Relation != null)
			{
				CRelation relation=modelBeforeChange.Snapshot.Relations.Find(new CModelFinder(Relation.Name).FindRelation);
				if (relation == null)
				{
					throw new CModelException(GetType().Name + ": Relation '" + Relation.Name + "' not found in model!");
				}
				relation.CopyInstances(modelBeforeChange, Relation);
			}
			else
			// SpecializationAdd
			if (Specialization != null)
			{
				CSpecialization specialization=modelBeforeChange.Snapshot.Specializations.Find(new CModelFinder(Specialization.Name).FindSpecialization);
				if (specialization == null)
				{
					throw new CModelException(GetType().Name + ": Specialization '" + Specialization.Name + "' not found in model!");
				}
				specialization.CopyInstances(modelBeforeChange, Specialization);
			}
		}
		#endregion

		#region IXmlElement, CModelElement (miscellaneous)
		/// <summary>
		/// Dirty when the base state or the held payload reports a change; with no payload only the
		/// base counts.
		/// </summary>
		public override bool IsDirty()
		{
			return (base.IsDirty() || ((Entity != null) ? Entity.IsDirty() :
				((Relation != null) ? Relation.IsDirty() : (Specialization != null) ? Specialization.IsDirty() : false)));
		}
		#endregion
	}
}
