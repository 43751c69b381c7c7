using System;
using System.Collections.Generic;
using System.Xml;

namespace LANNENEX.Engine
{
	/// <summary>
	/// A relation node, having the unique name "Name", relates to the entity Entity
	/// and, optionally, to the attribute Attribute in the entity. The node can be
	/// singular or have a vector cardinality. If singular (Scalar), it may reference
	/// another unique entity instance or none (if allowed by the cardinality).
	/// If the relation node is a vector it can reference any number of instances,
	/// including <code>zero</code>.
	/// </summary>
	public class CNode : CDataModelElement
	{
		/// <summary>
		/// The empty string doubles as the "not yet read" marker in FromXML.
		/// </summary>
		private string m_name = string.Empty;
		public string Name
		{
			get { return m_name; }
			set { m_name = value; Dirty = true; }
		}

		private string m_entityName = string.Empty;
		public string EntityName
		{
			get { return m_entityName; }
			set { m_entityName = value; Dirty = true; }
		}

		/// <summary>
		/// AttributeName stays null when absent, and ToXML then writes no lannenex:attributeName
		/// element.
		/// </summary>
		private string m_attributeName = null;
		public string AttributeName
		{
			get { return m_attributeName; }
			set { m_attributeName = value; Dirty = true; }
		}

		public string SuggestName()
		{
			// The default node name is the entity name; OnRenameEntityEvent relies on that match
			// to rename such nodes together with their entity.
			return EntityName;
		}

		private ECardinality m_cardinality = ECardinality.undefined;
		public ECardinality Cardinality
		{
			get { return m_cardinality; }
			set { m_cardinality = value; }
		}

		/// <summary>
		/// xpath.relation.ID -> xpath.entity.ID.
		/// </summary>
		private Dictionary<string, string> m_references = new Dictionary<string, string>();
		/// <summary>
		/// A key is a relation instance ID and its value the entity instance ID it points to; the
		/// value may be null when a lannenex:reference has no lannenex:refID.
		/// </summary>
		public Dictionary<string, string> References { get { return m_references; } }

		#region CDataModelElement implementation
		public override void FromXML(CXmlReader reader, XmlNode node)
		{
			if (node.Name.CompareTo("lannenex:node") != 0 ||
				node.NodeType != XmlNodeType.Element)
				throw new CModelException(
					GetType().Name + ": node of wrong type: " + node.NodeType.ToString() + " " + node.Name);

			foreach (XmlNode child in node.ChildNodes)
			{
				if (child.NodeType == XmlNodeType.Element)
				{
					switch (child.Name)
					{
						case "lannenex:name":
							// Duplicate detection relies on the empty-string default, so an
							// earlier lannenex:name with empty text does not count and a later one
							// is accepted.
							if (Name != string.Empty)
								throw new CModelException(
									GetType().Name + ": multiple occurances of " + child.Name + " in " + node.Name + "!");
							Name = child.InnerText;
							break;

						case "lannenex:entityName":
							if (EntityName != string.Empty)
								throw new CModelException(
									GetType().Name + ": multiple occurances of " + child.Name + " in " + node.Name + "!");
							EntityName = child.InnerText;
							break;

						case "lannenex:attributeName":
							if (AttributeName != null)
								throw new CModelException(
									GetType().Name + ": multiple occurances of " + child.Name + " in " + node.Name + "!");
							AttributeName = child.InnerText;
							break;

						case "lannenex:cardinality":
							if (Cardinality != ECardinality.undefined)
								throw new CModelException(
									GetType().Name + ": multiple occurances of " + child.Name + " in " + node.Name + "!");
							// Two spellings are accepted per value, for example "0..N" and "0toN"
							// both give zeroToMany, while ToXML always writes the first form such
							// as "0toN".
							switch (child.InnerText)
							{
								case "0or1":
								case "0..1":
									Cardinality = ECardinality.zeroOrOne;
									break;

								case "1":
									Cardinality = ECardinality.one;
									break;

								case "1toN": case "1..N":
									Cardinality = ECardinality.oneToMany;
									break;

								case "0toN": case "0..N":
									Cardinality = ECardinality.zeroToMany;
									break;

								default:
									throw new CModelException(GetType().Name + ": cardinality of undefined value!");
							}
							break;

						case "lannenex:reference":
							string ID = null;
							string refID = null;
							foreach (XmlNode reference in child.ChildNodes)
							{
								if (reference.NodeType == XmlNodeType.Element)
									switch (reference.Name)
									{
										case "lannenex:ID":
											if (ID != null)
												throw new CModelException(
													GetType().Name + ": multiple occurances of " + reference.Name + " in " + child.Name + "!");
											ID = reference.InnerText;
											break;

										case "lannenex:refID":
											if (refID != null)
												throw new CModelException(
													GetType().Name + ": multiple occurances of " + reference.Name + " in " + child.Name + "!");
											refID = reference.InnerText;
											break;

										default:
											reader.Raise(
												GetType().Name + ": unknown element " + reference.Name + " in " + child.Name + "!");
											break;
									}
							}
							// A reference without lannenex:ID is rejected, while a missing
							// lannenex:refID is allowed and stored as null.
							if (ID == null)
								throw new CModelException(
									GetType().Name + ": reference ID not specified!");
							// Duplicate IDs are reported as a model error here instead of letting
							// Dictionary.Add throw ArgumentException.
							if (References.ContainsKey(ID))
								throw new CModelException(
									GetType().Name + ": multiple occurances of instance lannenex:ID = '" + ID + "'!");
							References.Add(ID, refID);
							break;

						default:
							reader.Raise(GetType().Name + ": unknown element " + child.Name + " in " + node.Name + "!");
							break;
					}
				}
			}

			// These checks run after all children are read, so a missing or empty name, entity
			// name or cardinality fails the whole node; AttributeName and References may stay
			// absent or empty.
			if (Name == string.Empty)
				throw new CModelException(GetType().Name + ": element lannenex:name missing or empty");
			if (EntityName == string.Empty)
				throw new CModelException(GetType().Name + ": element lannenex:entityName missing or empty");
			if (Cardinality == ECardinality.undefined)
				throw new CModelException(GetType().Name + ": element lannenex:cardinality missing or empty");
			Dirty = false;
		}

		public override void ToXML(CXmlWriter writer)
		{
			writer.WriteStartElement("lannenex:node");

			writer.WriteElementString("lannenex:name", Name);
			writer.WriteElementString("lannenex:entityName", EntityName);
			if (AttributeName != null)
				writer.WriteElementString("lannenex:attributeName", AttributeName);

			// An undefined cardinality throws after the name elements are already written, leaving
			// the lannenex:node element open in the writer.
			switch (Cardinality)
			{
				case ECardinality.one: writer.WriteElementString("lannenex:cardinality", "1"); break;
				case ECardinality.oneToMany: writer.WriteElementString("lannenex:cardinality", "1toN"); break;
				case ECardinality.zeroOrOne: writer.WriteElementString("lannenex:cardinality", "0or1"); break;
				case ECardinality.zeroToMany: writer.WriteElementString("lannenex:cardinality", "0toN"); break;
				default: throw new CModelException(GetType().Name + ": undefined or missing cardinality!");
			}

			foreach (KeyValuePair<string, string> reference in References)
			{
				writer.WriteStartElement("lannenex:reference");
				writer.WriteElementString("lannenex:ID", reference.Key);
				writer.WriteElementString("lannenex:refID", reference.Value);
				writer.WriteEndElement();
			}

			writer.WriteEndElement();
			Dirty = false;
		}


		public override void ToDocument(CHtmlWriter writer)
		{
			// The type name is compared exactly, so a parent of any other type, subclasses
			// included, produces no output. For example, with entity Order, Name "Buyer",
			// EntityName "Customer" and cardinality one, it writes "Each instance of Order has
			// <b>one</b> instance of Customer" and then "Customer called <b>Buyer</b>".
			if (writer.Parent != null && writer.Parent.GetType().Name.CompareTo("CEntity") == 0)
			{
				CEntity entity = (CEntity)writer.Parent;

				writer.Write("Each instance of " + entity.Name);
				switch (Cardinality)
				{
					case ECardinality.one:
						writer.WriteLine(" has <b>one</b> instance of " + EntityName);
						break;

					case ECardinality.oneToMany:
						writer.WriteLine(" has <b>at least one</b> instance of " + EntityName);
						break;

					case ECardinality.zeroOrOne:
						writer.WriteLine(" has <b>zero or one</b> instance of " + EntityName);
						break;

					case ECardinality.zeroToMany:
						writer.WriteLine(" has <b>any number of</b> " + EntityName + " instances");
						break;

					default:
						writer.Write(" has <b>an undefined number of</b> " + EntityName + " instances");
						break;
				}

				// The role name is added only when it differs from the entity name, since
				// otherwise it adds nothing to the sentence.
				if (Name.CompareTo(EntityName) != 0)
					writer.WriteLine(EntityName + " called <b>" + Name + "</b>");
			}
		}
		#endregion
		
		public CNode()
		{ }

		public CNode(CNode copy)
		{
			CopyFrom(copy);
		}

		/// <summary>
		/// References are added to the existing map, so copying into a node that already holds one
		/// of the same IDs throws ArgumentException; it returns this so calls can be chained.
		/// </summary>
		public CNode CopyFrom(CNode copy)
		{
			Name = copy.Name;
			EntityName = copy.EntityName;
			AttributeName = copy.AttributeName;
			Cardinality = copy.Cardinality;
			foreach (KeyValuePair<string, string> reference in copy.References)
				References.Add(reference.Key, reference.Value);
			return this;
		}

		protected override void OnRenameEntityEvent(CModelEvent modelEvent)
		{
			CRenameEntityEvent renameEvent = (CRenameEntityEvent)modelEvent;
			// If the renamed entity's Name equals EntityName, the node follows the rename. A node
			// whose Name mirrored the entity name is renamed as well, firing CRenameNodeEvent
			// while Name still holds the old value.
			if (((CEntity)renameEvent.Element).Name.CompareTo(EntityName) == 0)
			{
				if (Name.CompareTo(EntityName) == 0)
				{
					modelEvent.Model.FireEvent(new CRenameNodeEvent(this, renameEvent.NewName));
					Name = renameEvent.NewName;
				}
				EntityName = renameEvent.NewName;
			}
		}

		public int NumberOfRelations(string entityInstanceID)
		{
			// For example, with references {r1 to e1, r2 to e1, r3 to e2}, NumberOfRelations("e1")
			// gives 2 and GetRelationInstances("e1") gives [r1, r2].
			int nr = 0;
			// A refID loaded from XML may be null, so string.Compare is used here and in GetRelationInstances.
			foreach (string refID in References.Values)
				if (string.Compare(refID, entityInstanceID) == 0)
					nr++;
			return nr;
		}

		public List<string> GetRelationInstances(string entityInstanceID)
		{
			List<string> list = new List<string>();
			foreach (KeyValuePair<string, string> reference in References)
				if (string.Compare(reference.Value, entityInstanceID) == 0)
					list.Add(reference.Key);
			return list;
		}

		public bool IsScalar()
		{
			// A node with undefined cardinality is neither scalar nor vector.
			return Cardinality == ECardinality.one || Cardinality == ECardinality.zeroOrOne;
		}

		public bool IsVector()
		{
			return Cardinality == ECardinality.oneToMany || Cardinality == ECardinality.zeroToMany;
		}

		public override CModelElement GetParent(CModel model)
		{
			// Relations are matched by object identity, not by name. A found relation is cached,
			// but a null result is not, so the search repeats on later calls.
			if (m_parent == null)
				m_parent = model.Snapshot.Relations.Find(
					delegate(CRelation r)
					{
						return r.Node1 == this || r.Node2 == this;
					});
			return m_parent;
		}
	}
}
