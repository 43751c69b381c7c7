using System;
using System.Xml;

namespace LANNENEX.Engine
{
	/// <summary>
	/// Rename relation operation
	/// </summary>
	public class CRenameRelation : CEvolution
	{
		string m_relationName = string.Empty;
		string m_newRelationName = string.Empty;

		/// <summary>
		/// Get or set the name of the relation
		/// </summary>
		public string RelationName 
		{ 
			get { return m_relationName; }
			set { m_relationName = value; Dirty = true;}
		}

		/// <summary>
		/// Get or set the new name of the relation
		/// </summary>
		public string NewRelationName
		{
			get { return m_newRelationName; }
			set { m_newRelationName = value;
			Dirty = true;
			}
		}

		/// <summary>
		/// Constructor
		/// </summary>
		public CRenameRelation()
		{
		}

		/// <summary>
		/// Copy constructor
		/// </summary>
		public CRenameRelation(CRenameRelation copyFrom)
			: base(copyFrom)
		{
			RelationName = copyFrom.RelationName;
			NewRelationName = copyFrom.NewRelationName;
		}

		/// <summary>
		/// Initialize this element from the XML
		/// </summary>
		/// <param name="reader"></param>
		/// <param name="node"></param>
		public override void FromXML(CXmlReader reader, XmlNode node)
		{
			if (node.Name.CompareTo("lannenex:renameRelation") != 0 || node.NodeType != XmlNodeType.Element)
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
						case "lannenex:relationName":
							if (RelationName != string.Empty)
							{
								throw new CModelException(GetType().Name + ": multiple occurances of " + child.Name
									+ " in " + node.Name + "!");
							}
							RelationName = child.InnerText;
							break;
						case "lannenex:newRelationName":
							if (NewRelationName != string.Empty)
							{
								throw new CModelException(GetType().Name + ": multiple occurances of " + child.Name
									+ " in " + node.Name + "!");
							}
							NewRelationName = child.InnerText;
							break;
						default:  // unknown element
							reader.Raise(GetType().Name + ": unknown element " + child.Name
								+ " in " + node.Name + "!");
							break;
					}
				}
			}
			if (RelationName == string.Empty)
			{
				throw new CModelException(GetType().Name + ": element lannenex:relationName missing or empty");
			}
			if (NewRelationName == string.Empty)
			{
				throw new CModelException(GetType().Name + ": element lannenex:newRelationName missing or empty");
			}
			Dirty = false;
		}

		/// <summary>
		/// Write this element to XML
		/// </summary>
		/// <param name="writer"></param>
		public override void ToXML(CXmlWriter writer)
		{
			writer.WriteStartElement("lannenex:renameRelation");
			base.ToXML(writer);
			writer.WriteElementString("lannenex:relationName", this.RelationName);
			writer.WriteElementString("lannenex:newRelationName", this.NewRelationName);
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
			CRelation theSourceRelation = modelBeforeChange.Snapshot.Relations.Find(
				new CModelFinder(RelationName).FindRelation);
			if (theSourceRelation == null)
			{
				throw new CModelException(GetType().Name + ": relation " + RelationName + " not found!");
			}

			// Check target, is there a collision?
			if (modelBeforeChange.Snapshot.Relations.Find(
				new CModelFinder(NewRelationName).FindRelation) != null)
			{
				throw new CModelException(
					GetType().Name + ": name collision, relation " + NewRelationName + " already exists!");
			}
			// Fired before the name changes: CRelationMethod.OnRenameRelationEvent compares
			// oldRelation.Name with its own RelationName.
			modelBeforeChange.FireEvent(new CRenameRelationEvent(theSourceRelation, NewRelationName));
			theSourceRelation.Name = NewRelationName;
		}

		/// <summary>
		/// Make a "no-operation" query for RenameRelation in case of empty name
		/// </summary>
		/// <param name="model"></param>
		/// <returns></returns>
		public override bool HasEffect(CModel model)
		{
			// Equal names mean the rename has no effect; the check is case-sensitive.
			if (this.RelationName.CompareTo(this.NewRelationName) != 0)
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
			return "Rename relation " + RelationName
					+ " to " + NewRelationName;
		}
	}
}
