using System;
using System.Collections.Generic;
using System.Xml;

namespace LANNENEX.Engine
{
	/// <summary>
	/// This describes an entities record in the SOL
	/// </summary>
	public class CSnapshot : CEvolution
	{
		List<CEntity> m_entities = new List<CEntity>();
		List<CRelation> m_relations = new List<CRelation>();
		List<CSpecialization> m_specializations = new List<CSpecialization>();

		private int m_releases;
		int m_releaseSequenceNumber;
		public int Releases
		{
			get { return m_releases; }
		}

		/// <summary>
		/// Sequence number in list of releases of latest release
		/// </summary>
		public int ReleaseSequenceNumber
		{
			get { return m_releaseSequenceNumber; }
		}
		/// <summary>
		/// Get the collection of entities for this element
		/// </summary>
		public List<CEntity> Entities
		{
			get { return m_entities; }
		}
		/// <summary>
		/// Get the collection of relations for this element
		/// </summary>
		public List<CRelation> Relations
		{
			get { return m_relations; }
		}
		public List<CSpecialization> Specializations
		{
			get { return m_specializations; }
		}
		#region published Methods
		/// <summary>
		/// Constructor
		/// </summary>
		public CSnapshot()
		{
		}

		/// <summary>
		/// Copy constructor
		/// </summary>
		public CSnapshot(CSnapshot copyFrom)
		{
			this.SequenceNumber = copyFrom.SequenceNumber;
			m_releases = copyFrom.Releases;
			m_releaseSequenceNumber = copyFrom.ReleaseSequenceNumber;
			foreach (CEntity fromEntity in copyFrom.Entities)
			{
				// Entities, relations and specializations are copied item by item into new
				// objects, not shared with the source.
				this.Entities.Add(new CEntity(fromEntity));
			}
			foreach (CRelation fromRelation in copyFrom.Relations)
			{
				this.Relations.Add(new CRelation(fromRelation));
			}
			foreach (CSpecialization fromSpecialization in copyFrom.Specializations)
			{
				this.Specializations.Add(new CSpecialization(fromSpecialization));
			}
		}

		/// <summary>
		/// Initialize the element from XML
		/// </summary>
		/// <param name="node"></param>
		public override void FromXML(CXmlReader reader, XmlNode node)
		{
			if (node.Name.CompareTo("lannenex:snapshot") != 0 || node.NodeType != XmlNodeType.Element)
			{
				throw new CModelException(GetType().Name + ": node of wrong type: "
					+ node.NodeType.ToString() + " " + node.Name);
			}
			base.FromXML(reader, node);
			// process child elements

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
						case "lannenex:releases":
							// Convert.ToInt32 throws on text that is not a number.
							m_releases = Convert.ToInt32(child.InnerText);
							break;
						case "lannenex:releaseSequenceNumber":
							m_releaseSequenceNumber = Convert.ToInt32(child.InnerText);
							break;
						case "lannenex:entity":
							CEntity aNewEntity = new CEntity();
							aNewEntity.FromXML(reader, child);
							this.Entities.Add(aNewEntity);
							break;
						case "lannenex:relation":
							CRelation aNewRelation = new CRelation();
							aNewRelation.FromXML(reader, child);
							this.Relations.Add(aNewRelation);
							break;
						case "lannenex:specialization":
							CSpecialization aNewSpec = new CSpecialization();
							aNewSpec.FromXML(reader, child);
							this.Specializations.Add(aNewSpec);
							break;
						default:  // unknown element
							reader.Raise(GetType().Name + ": unknown element " + child.Name + " in " + node.Name + "!");
							break;
					}
				}
			}
			Dirty = false;
		}

		/// <summary>
		/// Write this element to XML
		/// </summary>
		/// <param name="writer"></param>
		public override void ToXML(CXmlWriter writer)
		{
			bool oldIncludeDeleted = writer.IncludeDeleted;
			// The snapshot always writes deleted elements, whatever the caller set; the old
			// setting is restored afterwards.
			writer.IncludeDeleted = true;

			writer.WriteStartElement("lannenex:snapshot");
			base.ToXML(writer);
			writer.WriteElementString("lannenex:releases", this.Releases.ToString());
			writer.WriteElementString("lannenex:releaseSequenceNumber", this.ReleaseSequenceNumber.ToString());
			foreach (CEntity anEntity in this.Entities)
			{
				anEntity.ToXML(writer);
			}
			foreach (CRelation aRelation in this.Relations)
			{
				aRelation.ToXML(writer);
			}
			foreach (CSpecialization aSpec in this.Specializations)
			{
				aSpec.ToXML(writer);
			}
			writer.WriteEndElement();
			writer.IncludeDeleted = oldIncludeDeleted;
			Dirty = false;
		}

		/// <summary>
		/// This function gets a new model event
		/// </summary>
		/// <param name="modelEvent"></param>
		public override void SendEvent(CModelEvent modelEvent)
		{
			// Deleted elements are skipped when events are passed on.
			foreach (CEntity anEntity in Entities)
			{
				if (!anEntity.Deleted)
				{
					anEntity.OnEvent(modelEvent);
				}
			}
			foreach (CRelation aRelation in Relations)
			{
				if (!aRelation.Deleted)
				{
					aRelation.OnEvent(modelEvent);
				}
			}
			foreach (CSpecialization aSpec in Specializations)
			{
				if (!aSpec.Deleted)
				{
					aSpec.OnEvent(modelEvent);
				}
			}
		}

		/// <summary>
		/// Make this evolution operation
		/// </summary>
		/// <param name="modelBeforeChange"></param>
		public override void Evolve(CModel modelBeforeChange)
		{
			modelBeforeChange.FireEvent(new CSnapshotEvent(this));
		}

		#endregion

		#region events

		protected override void OnReleaseEvent(CModelEvent modelEvent)
		{
			m_releases++;
			// The release sequence number is taken from the event's element, so this assumes the
			// event comes from a CRelease.
			m_releaseSequenceNumber = ((CRelease) modelEvent.Element).SequenceNumber;
		}

		#endregion events
		#region Methods


		/// <summary>
		/// Get a name for the entity which is not colliding with anything in the model
		/// </summary>
		/// <param name="wantedName"></param>
		/// <returns></returns>
		public string NewEntityName(string wantedName)
		{
			// An invalid wanted name falls back to "Entity". Numbered suffixes are tried from 1
			// upward, e.g. Entity, Entity1, Entity2.
			string theNewName = (IsValidName(wantedName) ? wantedName : "Entity");
			int suffix = 0;
			while (Entities.Find(new CModelFinder(theNewName).FindEntity) != null)
			{
				suffix++;
				theNewName = (IsValidName(wantedName) ? wantedName : "Entity") + suffix.ToString();
			}
			return theNewName;
		}

		
		/// <summary>
		/// Get a name for the new relation which is not colliding with anything in the model
		/// </summary>
		/// <param name="newRelation"></param>
		/// <param name="wantedName"></param>
		/// <returns></returns>
		public string NewRelationName(CRelation newRelation, string wantedName)
		{
			// With no valid wanted name, the base name comes from the relation's own suggestion,
			// or "Relation" when the relation is null.
			string generatedBaseName = (newRelation != null ? newRelation.SuggestName() : "Relation");
			string theNewName = (IsValidName(wantedName) ? wantedName : generatedBaseName);
			int suffix = 0;
			while (Relations.Find(new CModelFinder(theNewName).FindRelation) != null)
			{
				suffix++;
				theNewName = (IsValidName(wantedName) ? wantedName : generatedBaseName) + suffix.ToString();
			}
			return theNewName;
		}
		/// <summary>
		/// Indicate this snapshot has been refactored
		/// </summary>
		/// <param name="refactorRelease"></param>
		public void Refactored(CRelease refactorRelease)
		{
			// Without a release both counters reset to zero; with one, the count becomes 1 at that
			// release's sequence number.
			m_releases = 0;
			m_releaseSequenceNumber = 0;
			if (refactorRelease != null)
			{
				m_releases = 1;
				m_releaseSequenceNumber = refactorRelease.SequenceNumber;
			}
		}

		/// <summary>
		/// Indicate if the contents has changed since last save
		/// </summary>
		/// <returns></returns>
		public override bool IsDirty()
		{
			// The snapshot is dirty if any child is dirty, deleted ones included, or if its own
			// flag is set.
			foreach (CEntity anEntity in Entities)
			{
				if (anEntity.IsDirty())
				{
					return true;
				}
			}
			foreach (CRelation aRelation in Relations)
			{
				if (aRelation.IsDirty())
				{
					return true;
				}
			}
			foreach (CSpecialization aSpec in Specializations)
			{
				if (aSpec.IsDirty())
				{
					return true;
				}
			}
			return Dirty;
		}
		#endregion
	}
}
