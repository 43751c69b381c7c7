using System;
using System.Xml;

namespace LANNENEX.Engine
{
	/// <summary>
	/// This class describes a rename attribute operation
	/// </summary>
	public class CRenameAttribute : CEvolution
	{
		string m_entityName = string.Empty;
		string m_attributeName = string.Empty;
		string m_newAttributeName = string.Empty;

		/// <summary>
		/// Get or set the name of the entity
		/// </summary>
		public string EntityName 
		{ 
			get { return m_entityName; }
			set { m_entityName = value; Dirty = true;}
		}

		/// <summary>
		/// Get or set the name of the attribute
		/// </summary>
		public string AttributeName
		{
			get { return m_attributeName; }
			set { m_attributeName = value; Dirty = true;}
		}

		/// <summary>
		/// Get or set the new attribute name
		/// </summary>
		public string NewAttributeName
		{
			get { return m_newAttributeName; }
			set { m_newAttributeName = value; Dirty = true;}
		}

		/// <summary>
		/// Constructor
		/// </summary>
		public CRenameAttribute()
		{
		}

		/// <summary>
		/// Copy constructor
		/// </summary>
		public CRenameAttribute(CRenameAttribute copyFrom)
			: base(copyFrom)
		{
			EntityName = copyFrom.EntityName;
			AttributeName = copyFrom.AttributeName;
			NewAttributeName = copyFrom.NewAttributeName;
		}

		/// <summary>
		/// Initialize this element from the XML
		/// </summary>
		/// <param name="reader"></param>
		/// <param name="node"></param>
		public override void FromXML(CXmlReader reader, XmlNode node)
		{
			if (node.Name.CompareTo("lannenex:renameAttribute") != 0 || node.NodeType != XmlNodeType.Element)
			{
				throw new CModelException(GetType().Name + ": node of wrong type: "
					+ node.NodeType.ToString() + " " + node.Name);
			}

			base.FromXML(reader, node);
			// process specific LANNENEX elements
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
							// Empty string means "not yet read", so a repeated element throws; an
							// element that is present but empty still fails the checks after the
							// loop.
							if (EntityName != string.Empty)
							{
								throw new CModelException(GetType().Name + ": multiple occurances of " + child.Name
									+ " in " + node.Name + "!");
							}
							EntityName = child.InnerText;
							break;
						case "lannenex:attributeName":
							if (AttributeName != string.Empty)
							{
								throw new CModelException(GetType().Name + ": multiple occurances of " + child.Name
									+ " in " + node.Name + "!");
							}
							AttributeName = child.InnerText;
							break;
						case "lannenex:newAttributeName":
							if (NewAttributeName != string.Empty)
							{
								throw new CModelException(GetType().Name + ": multiple occurances of " + child.Name
									+ " in " + node.Name + "!");
							}
							NewAttributeName = child.InnerText;
							break;
						default:  // unknown element
							reader.Raise(GetType().Name + ": unknown element " + child.Name
								+ " in " + node.Name + "!");
							break;
					}
				}
			}
			if (EntityName == string.Empty)
			{
				throw new CModelException(GetType().Name + ": element lannenex:entityName missing or empty");
			}
			if (AttributeName == string.Empty)
			{
				throw new CModelException(GetType().Name + ": element lannenex:attributeName missing or empty");
			}
			if (NewAttributeName == string.Empty)
			{
				throw new CModelException(GetType().Name + ": element lannenex:newAttributeName missing or empty");
			}
		}

		/// <summary>
		/// Write this element to XML
		/// </summary>
		/// <param name="writer"></param>
		public override void ToXML(CXmlWriter writer)
		{
			writer.WriteStartElement("lannenex:renameAttribute");
			base.ToXML(writer);
			writer.WriteElementString("lannenex:entityName", this.EntityName);
			writer.WriteElementString("lannenex:attributeName", this.AttributeName);
			writer.WriteElementString("lannenex:newAttributeName", this.NewAttributeName);
			// Unlike the other evolutions, Dirty is not cleared after writing here.
			writer.WriteEndElement();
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
			
			CAttribute theSourceAttribute = theSourceEntity.Attributes.Find(
				new CModelFinder(AttributeName).FindAttribute);
			if (theSourceAttribute == null)
			{
				throw new CModelException(
					GetType().Name + ": attribute " + AttributeName 
						+ " not found in entity " + EntityName + "!");
			}

			// Check target, is there a collision?
			if (theSourceEntity.Attributes.Find(
				new CModelFinder(NewAttributeName).FindAttribute) != null)
			{
				throw new CModelException(
					GetType().Name + "name collision, attribute " 
						+ NewAttributeName + " already exists in entity " + EntityName + "!");
			}
			// The event fires while the attribute still has its old name, so listeners can still
			// match references by that name. The Name is assigned afterwards.
			modelBeforeChange.FireEvent(new CRenameAttributeEvent(theSourceAttribute, NewAttributeName));
			theSourceAttribute.Name = NewAttributeName;
		}

		/// <summary>
		/// Make a "no-operation" query for RenameAttribute in case of empty name
		/// </summary>
		/// <param name="model"></param>
		/// <returns></returns>
		public override bool HasEffect(CModel model)
		{
			// The comparison is case-sensitive and ordinal-like, so "Name" to "name" counts as
			// having an effect.
			if (this.AttributeName.CompareTo(this.NewAttributeName) != 0)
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
			return "Rename attribute " + EntityName + "." + AttributeName + " to " + NewAttributeName;
		}
	}
}
