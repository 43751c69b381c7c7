using System;
using System.Xml;

namespace LANNENEX.Engine
{
	/// <summary>
	/// Rename entity operation
	/// </summary>
	public class CRenameEntity : CEvolution
	{
		string m_entityName = string.Empty;
		string m_newEntityName = string.Empty;

		/// <summary>
		/// Get or set the name of the entity
		/// </summary>
		public string EntityName 
		{ 
			get { return m_entityName; }
			set { m_entityName = value; Dirty = true;}
		}

		/// <summary>
		/// Get or set the new name of the entity
		/// </summary>
		public string NewEntityName
		{
			get { return m_newEntityName; }
			set { m_newEntityName = value;
			Dirty = true;
			}
		}

		/// <summary>
		/// Constructor
		/// </summary>
		public CRenameEntity()
		{
		}

		/// <summary>
		/// Copy constructor
		/// </summary>
		public CRenameEntity(CRenameEntity copyFrom)
			: base(copyFrom)
		{
			EntityName = copyFrom.EntityName;
			NewEntityName = copyFrom.NewEntityName;
		}

		/// <summary>
		/// Initialize this element from the XML
		/// </summary>
		/// <param name="reader"></param>
		/// <param name="node"></param>
		public override void FromXML(CXmlReader reader, XmlNode node)
		{
			if (node.Name.CompareTo("lannenex:renameEntity") != 0 || node.NodeType != XmlNodeType.Element)
			{
				throw new CModelException(GetType().Name + ": node of wrong type: "
					+ node.NodeType.ToString() + " " + node.Name);
			}

			base.FromXML(reader, node);
			// process specific elements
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
						case "lannenex:entityName":
							if (EntityName != string.Empty)
							{
								throw new CModelException(GetType().Name + ": multiple occurances of " + child.Name
									+ " in " + node.Name + "!");
							}
							EntityName = child.InnerText;
							break;
						case "lannenex:newEntityName":
							if (NewEntityName != string.Empty)
							{
								throw new CModelException(GetType().Name + ": multiple occurances of " + child.Name
									+ " in " + node.Name + "!");
							}
							NewEntityName = child.InnerText;
							break;
						default:  // unknown element
							reader.Raise(GetType().Name + ": unknown element " + child.Name
								+ " in " + node.Name + "!");
							break;
					}
				}
			}
			// Both names must be present and non-empty after the loop, or loading throws.
			if (EntityName == string.Empty)
			{
				throw new CModelException(GetType().Name + ": element lannenex:entityName missing or empty");
			}
			if (NewEntityName == string.Empty)
			{
				throw new CModelException(GetType().Name + ": element lannenex:newEntityName missing or empty");
			}
			Dirty = false;
		}

		/// <summary>
		/// Write this element to XML
		/// </summary>
		/// <param name="writer"></param>
		public override void ToXML(CXmlWriter writer)
		{
			writer.WriteStartElement("lannenex:renameEntity");
			base.ToXML(writer);
			writer.WriteElementString("lannenex:entityName", this.EntityName);
			writer.WriteElementString("lannenex:newEntityName", this.NewEntityName);
			writer.WriteEndElement();
			Dirty = false;
		}

		/// <summary>
		/// Make this evolution operation
		/// </summary>
		/// <param name="modelBeforeChange"></param>
		public override void Evolve(CModel modelBeforeChange)
		{
			// Check source
			CEntity theSourceEntity = modelBeforeChange.Snapshot.Entities.Find(
				new CModelFinder(EntityName).FindEntity);
			if (theSourceEntity == null)
			{
				throw new CModelException(GetType().Name + ": entity " + EntityName + " not found!");
			}

			// Check target, is there a collision?
			if (modelBeforeChange.Snapshot.Entities.Find(
				new CModelFinder(NewEntityName).FindEntity) != null)
			{
				throw new CModelException(
					GetType().Name + ": name collision, entity " + NewEntityName + " already exists!");
			}
			// The event fires before the rename so that listeners such as CRelationMethod can
			// compare against the old name.
			modelBeforeChange.FireEvent(new CRenameEntityEvent(theSourceEntity, NewEntityName));
			theSourceEntity.Name = NewEntityName;
		}

		/// <summary>
		/// Make a "no-operation" query for RenameEntity in case of empty name
		/// </summary>
		/// <param name="model"></param>
		/// <returns></returns>
		public override bool HasEffect(CModel model)
		{
			// Renaming an entity to its own name has no effect; Evolve would otherwise throw,
			// since the name is taken by the entity itself.
			if (this.EntityName.CompareTo(this.NewEntityName) != 0)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Define this as a string representation of this object
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			return "Rename entity " + EntityName
					+ " to " + NewEntityName;
		}

	}
}
