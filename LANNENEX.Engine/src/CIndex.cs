/*
 * Models a named database index on an entity: an ordered list of index columns plus a uniqueness
 * flag. It is loaded from and written to lannenex XML and rendered as an HTML fragment. While the
 * index name still equals the name SuggestName derives from its columns, adding or renaming
 * columns keeps the name in step; a name set by hand is left alone. Model events for renamed or
 * deleted attributes, relations, specializations and nodes arrive through the overridden handlers,
 * which either patch the matching column or mark the whole index Deleted. Setters raise Dirty, and
 * loading and saving clear it again.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace LANNENEX.Engine
{
	public class CIndex : CDataModelElement
	{
		/// <summary>
		/// delaration constructor
		/// </summary>
		public CIndex()
		{
		}

		/// <summary>
		/// copy constructor
		/// </summary>
		public CIndex(CIndex copy)
		{
			CopyFrom(copy);
		}

		/// <summary>
		/// Copies the name, the flag, the Deleted state and a fresh copy of every column, deleted
		/// ones included; columns are appended to the current list, so calling it on a non-empty
		/// index keeps the old columns as well.
		/// </summary>
		public void CopyFrom(CIndex copy)
		{
			Name = copy.Name;
			MustBeUnique = copy.MustBeUnique;
			foreach (CIndexColumn indexColumn in copy.Columns)
			{
				Columns.Add(new CIndexColumn(indexColumn));
			}
			Deleted = copy.Deleted;
		}

		/// <summary>
		/// Suggest a default name given the current column attributes
		/// </summary>
		/// <returns></returns>
		public string SuggestName()
		{
			String suggestedName = String.Empty;
			foreach (CIndexColumn column in Columns)
			{
				if (!column.Deleted)
				{
					suggestedName += column.Name();
				}
			}
			return (suggestedName == String.Empty) ? "Index" : suggestedName;
		}

		#region CModelElement ((de-)serialization)
		public override void FromXML(CXmlReader reader, XmlNode node)
		{
			if (node.Name.CompareTo("lannenex:index") != 0 ||
				node.NodeType != XmlNodeType.Element)
			{
				throw new CModelException(GetType().Name + ": node of wrong type: " +
							    node.NodeType.ToString() + " " + node.Name);
			}

			// Children are read in document order and non-element nodes are skipped;
			// lannenex:mustBeUnique may repeat, with the last value winning.
			foreach (XmlNode element in node.ChildNodes)
			{
				if (element.NodeType == XmlNodeType.Element)
				{
					switch (element.Name)
					{
						case "lannenex:name":
						{
							// A second lannenex:name is refused; this works only because Name starts
							// empty.
							if (Name.CompareTo(String.Empty) != 0)
							{
								throw new CModelException(GetType().Name + ": multiple occurances of " + element.Name + " in " + node.Name + "!");
							}
							Name = element.InnerText;
							break;
						}
						case "lannenex:mustBeUnique":
						{
							MustBeUnique = BoolInnerText(element);
							break;
						}
						case "lannenex:indexColumn":
						{
							CIndexColumn indexColumn = new CIndexColumn();
							indexColumn.FromXML(reader, element);
							Columns.Add(indexColumn);
							break;
						}
						default:
						{
							// Unknown children are handed to reader.Raise rather than thrown here,
							// so how strict loading is depends on the reader.
							reader.Raise(GetType().Name + ": unknown element " + element.Name + " in " + node.Name + "!");
							break;
						}
					}
				}
			}

			// A name is mandatory; an index with no columns still loads here and is only refused
			// when written.
			if (Name.CompareTo(String.Empty) == 0)
			{
				throw new CModelException(GetType().Name + ": element lannenex:name missing or empty");
			}
			// Loading went through the setters, which raise Dirty, so the freshly read state is
			// marked clean.
			Dirty = false;
		}

		public override void ToXML(CXmlWriter writer)
		{
			writer.WriteStartElement("lannenex:index");
			writer.WriteElementString("lannenex:name",
										Name);
			writer.WriteElementString("lannenex:mustBeUnique",
										MustBeUnique.ToString());
			// Every written index needs at least one column entry; deleted columns count toward
			// this and are written too.
			if (Columns.Count == 0)
			{
				throw new CModelException(GetType().Name + ": index '" + Name + "' must have 1 or more indexed columns!");
			}
			foreach (CIndexColumn indexColumn in Columns)
			{
				indexColumn.ToXML(writer);
			}
			writer.WriteEndElement(); // lannenex:index
			Dirty = false;
		}

		public override void ToDocument(CHtmlWriter writer)
		{
			writer.WriteLine("<div class=\"index\">");
			if (MustBeUnique)
			{
				writer.Write("Must be <span class=\"indexUniqueFlag\">UNIQUE</span>: ");
			}
			else
			{
				writer.Write("Search index, must not be unique: ");
			}
			// Lists live columns as name plus sort order, comma separated; e.g. attribute "Id"
			// ascending and FkName "Owner" descending become "Id ASC, Owner DESC".
			string columns = String.Empty;
			foreach (CIndexColumn column in Columns)
			{
				if (!column.Deleted)
				{
					if (columns != String.Empty)
					{
						columns += ", ";
					}
					columns += column.Name() + " " + column.OrderBy.ToString().ToUpper();
				}
			}
			writer.Write("<span class=\"indexColumns\">" + columns + "</span>");
			writer.WriteLine("</div>");
		}
		#endregion

		#region public data members
		public string Name
		{
			get
			{
				return m_name;
			}
			set
			{
				m_name = value;
				Dirty = true;
			}
		}

		public bool MustBeUnique
		{
			get
			{
				return m_mustBeUnique;
			}
			set
			{
				m_mustBeUnique = value;
				Dirty = true;
			}
		}

		public List<CIndexColumn> Columns
		{
			get
			{
				return m_columns;
			}
			set
			{
				m_columns = value;
				Dirty = true;
			}
		}
		#endregion

		#region protected methods
		/// <summary>
		/// Predicts what SuggestName would return once indexColumn takes the given attribute and
		/// foreign key names, by swapping in a modified copy for that one column; the real column
		/// is not changed. The rename handlers use it to announce the new index name before they
		/// change the column.
		/// </summary>
		protected string PreSuggestName(CIndexColumn indexColumn, string attrName, string fkName)
		{
			string preSuggestedName = String.Empty;
			foreach (CIndexColumn column in Columns)
			{
				if (!column.Deleted)
				{
					preSuggestedName += (column != indexColumn) ? column.Name() : new CIndexColumn(indexColumn, attrName, fkName).Name();
				}
			}
			return preSuggestedName;
		}

		protected override void OnRenameAttributeEvent(CModelEvent modelEvent)
		{
			CRenameAttributeEvent namedEvent = (CRenameAttributeEvent)modelEvent;
			CAttribute attribute = (CAttribute)namedEvent.Element;
			CEntity parentEntity = namedEvent.Parent as CEntity;

			// Only the live index of the affected entity that carries this name and is this very
			// instance reacts, so same-named indexes of other entities are left alone.
			if (parentEntity.Indexes.Find(new CIndexFinder(Name).FindIndex) == this)
			{
				// VALIDATE INDEX
				CIndexColumn column = Columns.Find(new CIndexFinder(attribute.Name).FindIndexColumnByAttribute);
				if (column != null)
				{
					// With a default name, a rename event carrying the predicted name is fired
					// first, then the column is updated and the name recomputed, so both agree.
					// Example: columns "Id" and "Code" named "IdCode"; renaming "Code" to "Key"
					// fires "IdKey" and ends with Name "IdKey".
					if (Name.CompareTo(SuggestName()) == 0)
					{
						modelEvent.Model.FireEvent(new CRenameIndexEvent(this, PreSuggestName(column, namedEvent.NewName, null)));
						column.AttributeName = namedEvent.NewName;
						column.FkName = null;
						Name = SuggestName();
					}
					else
					{
						column.AttributeName = namedEvent.NewName;
						column.FkName = null;
					}
				}
			}
		}

		/// <summary>
		/// Deleting an attribute that a live column of this index references marks the whole index
		/// Deleted instead of dropping just that column.
		/// </summary>
		protected override void OnDeleteAttributeEvent(CModelEvent modelEvent)
		{
			CDeleteAttributeEvent namedEvent = (CDeleteAttributeEvent)modelEvent;
			CAttribute attribute = (CAttribute)namedEvent.Element;
			CEntity parentEntity = namedEvent.Parent as CEntity;
			if ((parentEntity.Indexes.Find(new CIndexFinder(Name).FindIndex) == this) &&
				(Columns.Find(new CIndexFinder(attribute.Name).FindIndexColumnByAttribute) != null))
			{
				Deleted = true;
			}
		}

		protected override void OnRenameRelationEvent(CModelEvent modelEvent)
		{
			CRenameRelationEvent namedEvent = (CRenameRelationEvent)modelEvent;
			CRelation relation = (CRelation)namedEvent.Element;
			// The owning entity is located by this index's reference; a column is touched only
			// when that entity is one of the relation's two ends.
			CEntity entity = modelEvent.Model.Snapshot.Entities.Find(new CModelFinderByRef(this).FindEntityByIndex);
			if ((entity.Name.CompareTo(relation.Node1.EntityName) == 0) || (entity.Name.CompareTo(relation.Node2.EntityName) == 0))
			{
				CIndexColumn column = Columns.Find(new CIndexFinder(relation.Name).FindIndexColumnByRelation);
				if (column != null)
				{
					if (Name.CompareTo(SuggestName()) == 0)
					{
						column.RelationName = namedEvent.NewName;
					}
					else
					{
						column.RelationName = namedEvent.NewName;
					}
				}
			}
		}

		protected override void OnDeleteRelationEvent(CModelEvent modelEvent)
		{
			CDeleteRelationEvent namedEvent = (CDeleteRelationEvent)modelEvent;
			CRelation relation = (CRelation)namedEvent.Element;
			CEntity entity = modelEvent.Model.Snapshot.Entities.Find(new CModelFinderByRef(this).FindEntityByIndex);
			if (((entity.Name.CompareTo(relation.Node1.EntityName) == 0) || (entity.Name.CompareTo(relation.Node2.EntityName) == 0)) &&
				(Columns.Find(new CIndexFinder(relation.Name).FindIndexColumnByRelation) != null))
			{
				Deleted = true;
			}
		}

		protected override void OnRenameSpecializationEvent(CModelEvent modelEvent)
		{
			CRenameSpecializationEvent namedEvent = (CRenameSpecializationEvent)modelEvent;
			CSpecialization specialization = (CSpecialization)namedEvent.Element;
			CEntity entity = modelEvent.Model.Snapshot.Entities.Find(new CModelFinderByRef(this).FindEntityByIndex);
			if (entity.Name.CompareTo(specialization.SubEntity) == 0)
			{
				CIndexColumn column = Columns.Find(new CIndexFinder(specialization.Name).FindIndexColumnBySpecialization);
				if (column != null)
				{
					if (Name.CompareTo(SuggestName()) == 0)
					{
						column.SpecializationName = namedEvent.NewName;
					}
					else
					{
						column.SpecializationName = namedEvent.NewName;
					}
				}
			}
		}

		protected override void OnDeleteSpecializationEvent(CModelEvent modelEvent)
		{
			CDeleteSpecializationEvent namedEvent = (CDeleteSpecializationEvent)modelEvent;
			CSpecialization specialization = (CSpecialization)namedEvent.Element;
			CEntity entity = modelEvent.Model.Snapshot.Entities.Find(new CModelFinderByRef(this).FindEntityByIndex);
			if ((entity.Name.CompareTo(specialization.SubEntity) == 0) &&
				(Columns.Find(new CIndexFinder(specialization.Name).FindIndexColumnBySpecialization) != null))
			{
				Deleted = true;
			}
		}

		/// <summary>
		/// A cardinality change on a relation that a live column uses marks the whole index
		/// Deleted.
		/// </summary>
		protected override void OnChangeCardinality(CModelEvent modelEvent)
		{
			CChangeCardinality evt = (CChangeCardinality)modelEvent;
			CRelation relation = (CRelation)evt.Element;
			CEntity entity = modelEvent.Model.Snapshot.Entities.Find(new CModelFinderByRef(this).FindEntityByIndex);
			if ((entity.Name.CompareTo(relation.Node1.EntityName) == 0) || (entity.Name.CompareTo(relation.Node2.EntityName) == 0))
			{
				if (Columns.Find(new CIndexFinder(relation.Name).FindIndexColumnByRelation) != null)
				{
					Deleted = true;
				}
			}
		}

		protected override void OnRelinkNodeEvent(CModelEvent modelEvent)
		{
			CRelinkNodeEvent namedEvent = (CRelinkNodeEvent)modelEvent;
			// The relinked node's relation is found by node reference; if that relation touches
			// this index's entity and a live column uses it, the index is marked Deleted.
			CRelation relation = namedEvent.Model.Snapshot.Relations.Find(new CModelFinderByRef((CNode)namedEvent.Element).FindRelationByNode);
			CEntity entity = modelEvent.Model.Snapshot.Entities.Find(new CModelFinderByRef(this).FindEntityByIndex);
			if (((entity.Name.CompareTo(relation.Node1.EntityName) == 0) || (entity.Name.CompareTo(relation.Node2.EntityName) == 0)) &&
				(Columns.Find(new CIndexFinder(relation.Name).FindIndexColumnByRelation) != null))
			{
				Deleted = true;
			}
		}

		protected override void OnRenameNodeEvent(CModelEvent modelEvent)
		{
			CRenameNodeEvent namedEvent = (CRenameNodeEvent)modelEvent;
			CNode node = (CNode)namedEvent.Element;
			CRelation relation = (CRelation)namedEvent.Parent;
			CEntity entity = modelEvent.Model.Snapshot.Entities.Find(new CModelFinderByRef(this).FindEntityByIndex);
			if ((entity.Name.CompareTo(relation.Node1.EntityName) == 0) || (entity.Name.CompareTo(relation.Node2.EntityName) == 0))
			{
				CIndexColumn column = Columns.Find(new CIndexFinder(relation.Name).FindIndexColumnByRelation);
					// Only a column whose FkName equals the node's old name follows the rename;
					// the default-name path mirrors the attribute rename, but keeps the attribute
					// name and replaces the foreign key name.
					if ((column != null) && (column.FkName.CompareTo(node.Name) == 0))
					{
						if (Name.CompareTo(SuggestName()) == 0)
						{
							modelEvent.Model.FireEvent(new CRenameIndexEvent(this, PreSuggestName(column, null, namedEvent.NewName)));
							column.FkName = namedEvent.NewName;
							Name = SuggestName();
						}
						else
						{
							column.FkName = namedEvent.NewName;
						}
					}
			}
		}
		#endregion

		public CIndexColumn AddColumn(CEntity entity, string attributeName, EColumnSortOrder order)
		{
			// Whether the name was the default is taken before the new column changes SuggestName;
			// only then is the name regenerated, via entity.NewIndexName, from the extended column
			// list.
			bool indexIsDefault = (Name.CompareTo(SuggestName()) == 0);

			CIndexColumn indexColumn = new CIndexColumn();
			indexColumn.AttributeName = attributeName;
			indexColumn.OrderBy = order;
			Columns.Add(indexColumn);

			if (indexIsDefault)
			{
				Name = entity.NewIndexName(SuggestName());
			}
			return indexColumn;
		}
		
		public CIndexColumn AddAttributeColumn(CEntity entity, CAttribute attribute, EColumnSortOrder order)
		{
			bool indexIsDefault = (Name.CompareTo(SuggestName()) == 0);

			CIndexColumn indexColumn = new CIndexColumn();
			indexColumn.AttributeName = attribute.Name;
			indexColumn.OrderBy = order;
			Columns.Add(indexColumn);

			if (indexIsDefault)
			{
				Name = entity.NewIndexName(SuggestName());
			}

			return indexColumn;
		}

		public CIndexColumn AddRelationColumn(CEntity entity, CRelation relation, EColumnSortOrder order)
		{
			// Relation columns are allowed only on the entity that carries the relation's foreign
			// key; the column stores the relation name and that foreign key name.
			if (relation.FkEntityName().CompareTo(entity.Name) != 0)
			{
				throw new CModelException(GetType().Name + ": a relation can only be added to an index for the entity that implements the relation!");
			}
			bool indexIsDefault = (Name.CompareTo(SuggestName()) == 0);

			CIndexColumn indexColumn = new CIndexColumn();
			indexColumn.RelationName = relation.Name;
			indexColumn.FkName = relation.FkName();
			indexColumn.OrderBy = order;
			Columns.Add(indexColumn);
			if (indexIsDefault)
			{
				Name = entity.NewIndexName(SuggestName());
			}
			return indexColumn;
		}
		public CIndexColumn AddSpecializationColumn(CEntity entity, CSpecialization specialization, EColumnSortOrder order)
		{
			if (specialization.SubEntity.CompareTo(entity.Name) != 0)
			{
				throw new CModelException(GetType().Name + ": a specialization can only be added to an index on the derived entity!");
			}
			bool indexIsDefault = (Name.CompareTo(SuggestName()) == 0);

			CIndexColumn indexColumn = new CIndexColumn();
			indexColumn.SpecializationName = specialization.Name;
			// The super entity's name serves as FkName, so it becomes this column's part of the
			// suggested index name.
			indexColumn.FkName = specialization.SuperEntity;
			indexColumn.OrderBy = order;
			Columns.Add(indexColumn);
			if (indexIsDefault)
			{
				Name = entity.NewIndexName(SuggestName());
			}
			return indexColumn;
		}
		/// <summary>
		/// Checks that every column still resolves in the snapshot for the named entity: attribute
		/// columns against that entity's attributes, relation columns against a relation whose
		/// foreign key node still has the stored FkName, specialization columns by name only. The
		/// first non-empty reference decides; a column with none fails, and an index with no
		/// columns passes, since TrueForAll is true on an empty list.
		/// </summary>
		public bool IsValid(CModel model, string entityName)
		{
			CEntity entity = model.Snapshot.Entities.Find(new CModelFinder(entityName).FindEntity);
			if (entity == null)
			{
				return false;
			}
			return Columns.TrueForAll(
				// predicate for validation of index columns
				delegate (CIndexColumn indexColumn)
				{
					// validate attribute
					if (!String.IsNullOrEmpty(indexColumn.AttributeName))
					{
						return entity.Attributes.Find(new CModelFinder(indexColumn.AttributeName).FindAttribute) != null;
					}
					// validate relation
					if (!String.IsNullOrEmpty(indexColumn.RelationName))
					{
						CRelation relation = model.Snapshot.Relations.Find(new CModelFinder(indexColumn.RelationName).FindRelation);
						return (relation != null) && (relation.FkNode() != null) && (relation.FkNode().Name == indexColumn.FkName);
					}
					// validate specialization
					if (!String.IsNullOrEmpty(indexColumn.SpecializationName))
					{
						CSpecialization specialization = model.Snapshot.Specializations.Find(new CModelFinder(indexColumn.SpecializationName).FindSpecialization);
						return specialization != null;
					}
					return false;
				});
		}

		#region data members
		private string m_name = String.Empty;
		private bool m_mustBeUnique = false;
		private List<CIndexColumn> m_columns = new List<CIndexColumn>();
		#endregion

		#region CModelElement (miscellaneous)
		/// <summary>
		/// An index counts as changed when its own flag or any column's flag is set, deleted
		/// columns included.
		/// </summary>
		public override bool IsDirty()
		{
			foreach (CIndexColumn indexColumn in Columns)
			{
				if (indexColumn.IsDirty())
				{
					return true;
				}
			}
			return Dirty;
		}

		/// <summary>
		/// Scans the snapshot's entities for the one whose Indexes list holds this exact instance
		/// and caches it in m_parent; later calls return the cache without searching, and null
		/// comes back when no entity holds it.
		/// </summary>
		public override CModelElement GetParent(CModel model)
		{
			if (m_parent == null)
			{
				foreach (CEntity entity in model.Snapshot.Entities)
				{
					if (entity.Indexes.Find(
						// anonymous predicate: find the entity containing this index instance
						delegate(CIndex ind) { return ind == this; }) != null)
					{
						m_parent = entity;
						return m_parent;
					}
				}
			}
			return m_parent;
		}
		#endregion
	}

}
