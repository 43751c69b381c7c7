/*
 * Defines an evolution step that adds one specialization between a super-entity and a sub-entity.
 * FromXML takes the specialization from the lannenex:newSpecialization element and ToXML writes it
 * back. Evolve checks the name and both entities against the snapshot before adding a copy.
 * Specialization must be set before ToXML, Evolve or IsDirty, since each of them dereferences it.
 */
using System;
using System.Xml;

namespace LANNENEX.Engine
{
	public class CNewSpecialization : CEvolution
	{
		private CSpecialization m_specialization = null;
		public CSpecialization Specialization
		{
			get { return m_specialization; }
			set { m_specialization = value; Dirty = true; }
		}

		#region CDataModelElement implementation
		public override void FromXML(CXmlReader reader, System.Xml.XmlNode node)
		{
			if (node.Name.CompareTo("lannenex:newSpecialization") != 0 ||
				node.NodeType != XmlNodeType.Element)
				throw new CModelException(GetType().Name + ": node isn't a lannenex:newSpecialization element!");
			base.FromXML(reader, node);

			// Only the first lannenex:specialization element is read; unlike CNewRelation, other or
			// unknown elements are silently ignored.
			foreach (XmlNode child in node.ChildNodes)
				if (child.NodeType == XmlNodeType.Element)
					if (child.Name.CompareTo("lannenex:specialization") == 0)
					{
						Specialization = new CSpecialization();
						Specialization.FromXML(reader, child);
						break;
					}

			if (Specialization == null)
				throw new CModelException(GetType().Name + ": no specialization specified!");
			// Clearing Dirty here undoes the flag set by the Specialization setter, so a freshly
			// loaded step counts as unchanged.
			Dirty = false;
		}

		public override void ToXML(CXmlWriter writer)
		{
			writer.WriteStartElement("lannenex:newSpecialization");
			base.ToXML(writer);
			Specialization.ToXML(writer);
			writer.WriteEndElement();
			Dirty = false;
		}
		#endregion

		#region IEvolution implementation
		public override void Evolve(CModel modelBeforeChange)
		{
			// All three checks run before the snapshot changes, so a failed step adds nothing; an
			// unknown super-entity is reported before an unknown sub-entity.
			if (modelBeforeChange.Snapshot.Specializations.Find(new CModelFinder(Specialization.Name).FindSpecialization) != null)
				throw new CModelException(GetType().Name + ": specialization name already in use: " + Specialization.Name + "!");

			if (modelBeforeChange.Snapshot.Entities.Find(new CModelFinder(Specialization.SuperEntity).FindEntity) == null)
				throw new CModelException(GetType().Name + ": specialization having unknown super-entity: " + Specialization.SuperEntity);
			if (modelBeforeChange.Snapshot.Entities.Find(new CModelFinder(Specialization.SubEntity).FindEntity) == null)
				throw new CModelException(GetType().Name + ": specialization having unknown sub-entity: " + Specialization.SubEntity);

			// A new CSpecialization is stored so the snapshot does not hold the same object as
			// this step.
			modelBeforeChange.Snapshot.Specializations.Add(new CSpecialization(Specialization));
		}

		public override bool IsDirty()
		{
			// The step counts as changed if either its own flag or the contained specialization
			// reports changes.
			return Dirty || Specialization.IsDirty();
		}
		#endregion

		public override string ToString()
		{
			if (m_specialization == null)
				return base.ToString();
			return "New specialization " + m_specialization.Name;
		}

		public CNewSpecialization()
			: base()
		{
			// Nothing to do...
		}

		public CNewSpecialization(CNewSpecialization copyFrom)
			: base(copyFrom)
		{
			// Going through the setter marks the copy as dirty.
			Specialization = new CSpecialization(copyFrom.Specialization);
		}
	}
}
