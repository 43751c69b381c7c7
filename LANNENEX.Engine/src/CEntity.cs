/*
 * Models one entity of a data model: its attributes, its indexes and the IDs of its stored
 * instances. Each instance's values live in the attributes, whose Instances dictionaries are keyed
 * by instance ID. The entity's own Instances list records which IDs exist. Property setters raise
 * the Dirty flag, and loading from or saving to XML clears it. Instance work runs through
 * AddEditInstance, and CopyInstances always runs VerifyCopyInstances before it changes anything.
 * The rest reads the model's snapshot and publish sections to find related relations,
 * specializations, views and interfaces, for HTML output, column lists and data-source lookups.
 */
using System;
using System.Xml;
using System.Xml.Schema;
using System.Collections.Generic;

namespace LANNENEX.Engine
{
	public class CEntity : CDataModelElement, IDataSource, IDataContext
	{
		public const string ID = "ID";

		private string m_name = string.Empty;
		private bool m_isDataType = false;
		/// <summary>
		/// Attributes hold more than definitions: each one also stores this entity's instance
		/// values, keyed by instance ID.
		/// </summary>
		private List<CAttribute> m_attributes = new List<CAttribute>();
		private List<CIndex> m_indexes = new List<CIndex>();
		/// <summary>
		/// Instance IDs in the order they were added; AddEditInstance, CopyInstances and FromXML
		/// each refuse to add an ID twice.
		/// </summary>
		private List<string> m_instances = new List<string>();

		public CEntity()
		{
		}

		public CEntity(string name)
		{
			this.Name = name;
		}

		/// <summary>
		/// Gives a fresh entity an exact copy of the source: attributes and indexes are copied
		/// through their own copy constructors.
		/// </summary>
		public CEntity(CEntity copy)
		{
			this.CopyFrom(copy);
		}

		public override string ToString()
		{
			return this.Name;
		}

		/// <summary>
		/// Appends to the current attribute, index and instance lists rather than replacing them,
		/// and returns this so it can be chained.
		/// </summary>
		public CEntity CopyFrom(CEntity copy)
		{
			this.Name = copy.Name;
			this.IsDataType = copy.IsDataType;
			foreach (CAttribute attribute in copy.Attributes)
			{
				this.Attributes.Add(new CAttribute(attribute));
			}
			foreach (CIndex index in copy.Indexes)
			{
				this.Indexes.Add(new CIndex(index));
			}
			this.Deleted = copy.Deleted;
			foreach (string instance in copy.Instances)
			{
				this.Instances.Add(instance);
			}
			return this;
		}

		public string IDName
		{
			get { return CEntity.ID; }
		}

		public string Name
		{
			// Setters flag Dirty so IsDirty reports unsaved changes; Instances has no setter and
			// is only changed through the list itself.
			set { m_name = value; this.Dirty = true; }
			get { return m_name; }
		}

		public bool IsDataType
		{
			set { m_isDataType = value; this.Dirty = true; }
			get { return m_isDataType; }
		}

		public List<CAttribute> Attributes
		{
			set { m_attributes = value; this.Dirty = true; }
			get { return m_attributes; }
		}

		public List<CIndex> Indexes
		{
			set { m_indexes = value; this.Dirty = true; }
			get { return m_indexes; }
		}

		public List<string> Instances
		{
			get { return m_instances; }
		}

		/// <summary>
		/// The value is not kept on the entity but in CObjectID under the key "CEntity." plus Name,
		/// the same key AddNewInstance uses to allocate IDs, so renaming the entity switches to
		/// another counter.
		/// </summary>
		public int MaxID
		{
			set { CObjectID.SetMaxID("CEntity." + this.Name, value); }
			get { return CObjectID.GetMaxID("CEntity." + this.Name); }
		}

		/// <summary>
		/// Forwards the event to non-deleted attributes first and then non-deleted indexes; the
		/// entity itself does not react here.
		/// </summary>
		public override void SendEvent(CModelEvent modelEvent)
		{
			foreach (CAttribute attribute in this.Attributes)
			{
				if (!attribute.Deleted)
				{
					attribute.OnEvent(modelEvent);
				}
			}
			foreach (CIndex index in this.Indexes)
			{
				if (!index.Deleted)
				{
					index.OnEvent(modelEvent);
				}
			}
		}

		/// <summary>
		/// Acts only when the delete event's Parent is this entity. The cast assumes the event is a
		/// CDeleteAttributeEvent.
		/// </summary>
		protected override void OnDeleteAttributeEvent( CModelEvent modelEvent )
		{
			if( (modelEvent as CDeleteAttributeEvent).Parent as CEntity == this )
			{
				CAttribute attribute = ( CAttribute ) modelEvent.Element;
				// Find returns only the first match, so the search is repeated after each index is
				// marked deleted until no index is found for the attribute name.
				CIndex index = this.Indexes.Find(new CIndexFinder(attribute.Name).FindIndexByAttribute);
				while(index != null)
				{
					index.Deleted = true;
					index = this.Indexes.Find(new CIndexFinder(attribute.Name).FindIndexByAttribute);
				}
			}
		}

		/// <summary>
		/// Falls back to "Attribute" when wantedName is not valid, then appends a counter from 1
		/// while the name is taken. For example, with "Price" and "Price1" present, "Price" yields
		/// "Price2".
		/// </summary>
		public string NewAttributeName(string wantedName)
		{
			string newAttrName = IsValidName(wantedName) ? wantedName : "Attribute";
			int number = 0;
			while (this.Attributes.Find(new CModelFinder(newAttrName).FindAttribute) != null)
			{
				++number;
				newAttrName = (IsValidName(wantedName) ? wantedName : "Attribute")
					+ number.ToString();
			}
			return newAttrName;
		}

		/// <summary>
		/// Same scheme as NewAttributeName, with "Index" as the fallback. With "Index" taken, an
		/// invalid wanted name gives "Index1".
		/// </summary>
		public string NewIndexName(string wantedName)
		{
			string newIndexName = IsValidName(wantedName) ? wantedName : "Index";
			int number = 0;
			while (this.Indexes.Find(new CModelFinder(newIndexName).FindIndex) != null)
			{
				++number;
				newIndexName = (IsValidName(wantedName) ? wantedName : "Index")
					+ number.ToString();
			}
			return newIndexName;
		}

		/// <summary>
		/// Keeps the copied attribute's name as it is, unlike the field-based overloads, which pass
		/// the name through NewAttributeName.
		/// </summary>
		public CAttribute AddAttribute(CAttribute copyAttribute)
		{
			CAttribute newAttribute = new CAttribute(copyAttribute);
			this.Attributes.Add(newAttribute);
			return newAttribute;
		}

		/// <summary>
		/// Overload without a foreign key; it forwards to the full overload with pkTable and
		/// pkColumn null.
		/// </summary>
		public CAttribute AddAttribute(string name, EDataType dataType, int? dataWidth, int? dataScale, bool? mustBeUnqiue, bool? mustExist, string defaultValue, string checkConstraint, string description)
		{
			return this.AddAttribute(
				name,
				dataType,
				dataWidth,
				dataScale,
				mustBeUnqiue,
				mustExist,
				defaultValue,
				checkConstraint,
				null,
				null,
				description);
		}

		/// <summary>
		/// Single-size overload: dataSize becomes the width and the scale is left null.
		/// </summary>
		public CAttribute AddAttribute(string name, EDataType dataType, int? dataSize, bool? mustBeUnqiue, bool? mustExist, string defaultValue, string checkConstraint, string description)
		{
			return this.AddAttribute(
				name,
				dataType,
				dataSize,
				null,
				mustBeUnqiue,
				mustExist,
				defaultValue,
				checkConstraint,
				null,
				null,
				description);
		}

		/// <summary>
		/// Minimal overload: only name, type and size are set; every optional rule and description
		/// stays null.
		/// </summary>
		public CAttribute AddAttribute(string name, EDataType dataType, int? dataSize)
		{
			return this.AddAttribute(
				name,
				dataType,
				dataSize,
				null,
				null,
				null,
				null,
				null,
				null,
				null,
				null);
		}

		/// <summary>
		/// Central overload that the field-based AddAttribute calls end in.
		/// </summary>
		public CAttribute AddAttribute(string name, EDataType dataType, int? dataWidth, int? dataScale, bool? mustBeUnqiue, bool? mustExist, string defaultValue, string checkConstraint, string pkTable, string pkColumn, string description)
		{
			CAttribute attribute = new CAttribute();
			attribute.DataType = dataType;
			attribute.Size = new CAttribute.CDataSize(dataWidth,dataScale);
			attribute.MustBeUnique = mustBeUnqiue;
			attribute.MustExist = mustExist;
			attribute.DefaultValue = defaultValue;
			attribute.CheckConstraint = checkConstraint;
			// A foreign-key link is created only when both pkTable and pkColumn are given; one of
			// them alone is ignored.
			if (pkTable != null && pkColumn != null)
			{
				attribute.FkAttribute = new CFKAttribute();
				attribute.FkAttribute.PkTable = pkTable;
				attribute.FkAttribute.PkColumn = pkColumn;
			}
			attribute.Description = description;
			// The name is made unique last, so on a clash the returned attribute carries a numeric
			// suffix and not the requested name.
			attribute.Name = this.NewAttributeName(name);
			this.Attributes.Add(attribute);
			return attribute;
		}

		/// <summary>
		/// The new index gets a unique name built from its own suggestion and no attributes;
		/// callers fill it after it is added.
		/// </summary>
		public CIndex AddIndex(bool mustBeUnique)
		{
			CIndex index = new CIndex();
			index.MustBeUnique = mustBeUnique;
			index.Name = this.NewIndexName(index.SuggestName());
			this.Indexes.Add(index);
			return index;
		}

		/// <summary>
		/// Add the the value for one instances, this is used for other instances comming in
		/// the future. The information is send to the known attribute instances for this
		/// new item.
		/// </summary>
		/// <param name="snapshotEntity">The snapshot entity supplying data types of new attributes.</param>
		/// <param name="attributeNameValue">The attribute names and their values.</param>
		public void AddNewInstance( CEntity snapshotEntity, Dictionary<string, string> attributeNameValue)
		{
			// An entity name is required because the ID counter key is built from it.
			if (this.Name == null || this.Name == string.Empty)
			{
				throw new CModelException(this.GetType().Name + ": Failed to create instances of unnamed entity!");
			}
			this.AddEditInstance(snapshotEntity, CObjectID.NewID("CEntity." + this.Name).ToString(), attributeNameValue);
		}

		/// <summary>
		/// Writes or overwrites one instance's values. Unknown attribute names create a new
		/// attribute with exactly that name (not passed through NewAttributeName). Its data type is
		/// copied from the same-named attribute of snapshotEntity when that exists. snapshotEntity
		/// may be null.
		/// </summary>
		public void AddEditInstance(CEntity snapshotEntity, string id, Dictionary<string, string> attributeNameValue)
		{
			if (attributeNameValue != null)
			{
				foreach (KeyValuePair<string, string> attribute in attributeNameValue)
				{
					CAttribute snapshotAttribute = snapshotEntity != null ? snapshotEntity.Attributes.Find(new CModelFinder(attribute.Key).FindAttribute) : null;
					CAttribute entAttribute = this.Attributes.Find(new CModelFinder(attribute.Key).FindAttribute);
					if (entAttribute == null)
					{
						entAttribute = new CAttribute();
						entAttribute.Name = attribute.Key;
						if (snapshotAttribute != null)
						{
							entAttribute.DataType = snapshotAttribute.DataType;
						}
						this.Attributes.Add(entAttribute);
					}
					// The indexer overwrites an existing value for this ID or adds a new one.
					entAttribute.Instances[id] = attribute.Value;
				}
			}
			// Reached even for a null dictionary, so the ID is registered with no values.
			if (!this.Instances.Contains(id))
			{
				this.Instances.Add(id);
			}
		}

		/// <summary>
		/// This verifies if all attributes could be copies without any violations of the
		/// rules.
		/// </summary>
		public void VerifyCopyInstances(CEntity copyFrom)
		{
			// Checks everything before CopyInstances changes anything, and throws at the first
			// violation. The two entities must share a name.
			if (copyFrom.Name.CompareTo(this.Name) != 0)
			{
				throw new CModelInstanceException(this.GetType().Name + ": failed to copy instance from entity '" + copyFrom.Name + "' to '" + this.Name + "'!");
			}
			foreach (CAttribute attribute in this.Attributes)
			{
				if (!attribute.Deleted)
				{
					// A must-exist attribute missing from the source only fails when the source
					// brings at least one instance ID the target does not already have; instances
					// already present are exempt.
					if (attribute.MustExist != null && (bool)attribute.MustExist)
					{
						CAttribute copyAttribute = copyFrom.Attributes.Find(new CModelFinder(attribute.Name).FindAttribute);
						foreach (string id in copyFrom.Instances)
						{
							if (!this.Instances.Contains(id))
							{
								if (copyAttribute == null)
								{
									throw new CInstanceMustExistException(this.GetType().Name + ": Attribute '" + attribute.Name + "' must exist for new instances of entity '" + this.Name + "'!");
								}
							}
						}
					}
				}
			}
			// Every non-deleted source attribute must exist in the target, and its values are then
			// passed to the target attribute's CheckInstances together with the source's instance
			// list.
			foreach (CAttribute copyAttribute in copyFrom.Attributes)
			{
				if (!copyAttribute.Deleted)
				{
					CAttribute attribute = this.Attributes.Find(new CModelFinder(copyAttribute.Name).FindAttribute);
					if (attribute == null)
					{
						throw new CModelInstanceException(this.GetType().Name + ": Attribute '" + copyAttribute.Name + "' missing in target instances of entity '" + this.Name + "'!");
					}
					attribute.CheckInstances(copyFrom.Instances, copyAttribute.Instances);
				}
			}
		}

		/// <summary>
		/// Verifying first means a failed copy leaves the target untouched.
		/// </summary>
		public void CopyInstances(CEntity copyFrom)
		{
			this.VerifyCopyInstances(copyFrom);
			foreach (CAttribute copyAttribute in copyFrom.Attributes)
			{
				if (!copyAttribute.Deleted)
				{
					// Cannot be null here, because VerifyCopyInstances has already thrown for any
					// non-deleted source attribute missing in the target.
					CAttribute attribute = this.Attributes.Find(new CModelFinder(copyAttribute.Name).FindAttribute);
					// Source values win: an existing value for the same instance ID is
					// overwritten.
					foreach (KeyValuePair<string, string> instance in copyAttribute.Instances)
					{
						if (attribute.Instances.ContainsKey(instance.Key))
						{
							attribute.Instances[instance.Key] = instance.Value;
						}
						else
						{
							attribute.Instances.Add(instance.Key, instance.Value);
						}
					}
				}
			}
			// IDs are merged after the values, skipping those already present.
			foreach (string id in copyFrom.Instances)
			{
				if (!this.Instances.Contains(id))
				{
					this.Instances.Add(id);
				}
			}
		}

		/// <summary>
		/// IDs not belonging to this entity are ignored.
		/// </summary>
		public void DeleteInstances(CModel model, List<string> deleteInstances)
		{
			foreach (string deleteInstance in deleteInstances)
			{
				if (this.Instances.Contains(deleteInstance))
				{
					// The event is fired before any values are removed, so handlers can still read
					// the instance's data.
					model.FireEvent(new CDeleteInstanceEvent(this, deleteInstance));
					// Values are removed from every attribute, deleted ones included.
					foreach (CAttribute attribute in this.Attributes)
					{
						if (attribute.Instances.ContainsKey(deleteInstance))
						{
							attribute.Instances.Remove(deleteInstance);
						}
					}
					this.Instances.Remove(deleteInstance);
				}
			}
		}

		// Return the attribute name togheter with the value for the attribute for the selected
		// instanceID.
		public Dictionary<string, string> GetInstanceData(string instanceID)
		{
			// With a null instanceID, the result lists every non-deleted attribute name mapped to
			// null, which serves as a column template; an unknown non-null ID throws.
			Dictionary<string, string> attributesValue = new Dictionary<string, string>();
			if (instanceID != null && !this.Instances.Contains(instanceID))
			{
				throw new CModelException(this.GetType().Name + ": Instance '" + instanceID + "' not found for entity '" + this.Name + "'!");
			}
			foreach (CAttribute attribute in this.Attributes)
			{
				if (!attribute.Deleted)
				{
					attributesValue.Add(attribute.Name, instanceID != null ? (attribute.Instances.ContainsKey(instanceID) ? attribute.Instances[instanceID] : null) : null);
				}
			}
			return attributesValue;
		}

		/// <summary>
		/// Picks a display string for an instance, in this order: the value of a unique string or
		/// text attribute, then the first must-exist string or text value, then the first string or
		/// text value, then the first non-blob value, else the ID itself. Example: A (string, must
		/// exist, "x"), B (string, "y"), C (int, "5") yields "x".
		/// </summary>
		public string GetInstanceSignature(string instanceID)
		{
			string anyStr = string.Empty;
			string mustExistStr = string.Empty;
			string stringTypeStr = string.Empty;
			string nonBlobStr = string.Empty;
			Dictionary<string, string> attributesValue = this.GetInstanceData(instanceID);
			foreach (CAttribute attribute in this.Attributes)
			{
				// Only non-deleted attributes with a non-empty value take part; the short-circuit
				// keeps deleted attributes out of the dictionary lookup, where they have no key.
				if (!attribute.Deleted && !String.IsNullOrEmpty(attributesValue[attribute.Name]))
				{
					if (attribute.MustBeUnique != null)
					{
						if ((bool)attribute.MustBeUnique)
						{
							if (attribute.DataType != null)
							{
								if ((EDataType)attribute.DataType == EDataType.dtString || (EDataType)attribute.DataType == EDataType.dtText)
								{
									anyStr = attributesValue[attribute.Name];
									// A unique string value ends the search, so later attributes
									// are never examined.
									break; // Any with unique is best signature, break loop!
								}
							}
						}
					}
					if (String.IsNullOrEmpty(mustExistStr))
					{
						if (attribute.MustExist != null)
						{
							if ((bool)attribute.MustExist)
							{
								if (attribute.DataType != null)
								{
									if ((EDataType)attribute.DataType == EDataType.dtString || (EDataType)attribute.DataType == EDataType.dtText)
									{
										mustExistStr = attributesValue[attribute.Name];
										// continue keeps this value from also filling the
										// lower-priority slots.
										continue;
									}
								}
							}
						}
					}
					if (String.IsNullOrEmpty(stringTypeStr))
					{
						if (attribute.DataType != null)
						{
							if ((EDataType)attribute.DataType == EDataType.dtString || (EDataType)attribute.DataType == EDataType.dtText)
							{
								stringTypeStr = attributesValue[attribute.Name];
								continue;
							}
						}
					}
					// Attributes with no data type never qualify; a later string attribute can
					// land here once the string slot is already filled.
					if (String.IsNullOrEmpty(nonBlobStr))
					{
						if (attribute.DataType != null)
						{
							if ((EDataType)attribute.DataType != EDataType.dtBlob)
							{
								nonBlobStr = attributesValue[attribute.Name];
							}
						}
					}
				}
			}
			if (String.IsNullOrEmpty(anyStr))
			{
				if (String.IsNullOrEmpty(mustExistStr))
				{
					if (String.IsNullOrEmpty(stringTypeStr))
					{
						if (String.IsNullOrEmpty(nonBlobStr))
						{
							return instanceID.ToString();
						}
						else
						{
							return nonBlobStr;
						}
					}
					else
					{
						return stringTypeStr;
					}
				}
				else
				{
					return mustExistStr;
				}
			}
			else
			{
				return anyStr;
			}
		}

		/// <summary>
		/// Builds a column-to-value map in three groups: attribute values, then one column per
		/// relation end that touches this entity, then one per specialization. Relation columns
		/// count the instances related through the far node, and specialization columns count sub
		/// instances, or give "1"/"0" for a super instance when this entity is the sub. A null
		/// instanceID gives the same columns with null values.
		/// </summary>
		public Dictionary<SColumn,string> GetInstanceColumns(CModel model, string instanceID)
		{
			Dictionary<SColumn,string> instanceColumns = new Dictionary<SColumn,string>();
			Dictionary<string, string> attributesValue = this.GetInstanceData(instanceID);
			foreach (KeyValuePair<string, string> attribute in attributesValue)
			{
				SColumn column = new SColumn();
				column.type = EColumnType.Attribute;
				column.name = attribute.Key;
				instanceColumns.Add(column, attribute.Value);
			}
			foreach (CRelation relation in model.Snapshot.Relations)
			{
				if (!relation.Deleted)
				{
					// A relation from this entity to itself matches both tests and so contributes
					// two columns, one per node.
					if (relation.Node1.EntityName.CompareTo(this.Name) == 0)
					{
						SColumn column = new SColumn();
						column.type = EColumnType.Relation;
						column.name = relation.Name;
						column.subName = relation.Node2.Name;
						Dictionary<string, string> instanceIDs = instanceID != null ? relation.FindAllRelatedEntityInstances(instanceID,relation.Node2.Name) : null;
						instanceColumns.Add(column, instanceID != null ? instanceIDs.Count.ToString() : null);
					}
					if (relation.Node2.EntityName.CompareTo(this.Name) == 0)
					{
						SColumn column = new SColumn();
						column.type = EColumnType.Relation;
						column.name = relation.Name;
						column.subName = relation.Node1.Name;
						Dictionary<string, string> instanceIDs = instanceID != null ? relation.FindAllRelatedEntityInstances(instanceID, relation.Node1.Name) : null;
						instanceColumns.Add(column, instanceID != null ? instanceIDs.Count.ToString() : null);
					}
				}
			}
			foreach (CSpecialization spec in model.Snapshot.Specializations)
			{
				if (!spec.Deleted)
				{
					SColumn column = new SColumn();
					column.type = EColumnType.Specialization;
					column.name = spec.Name;
					if (spec.SuperEntity.CompareTo(this.Name) == 0)
					{
						column.subName = spec.SubEntity;
						List<string> subIDs = instanceID != null ? spec.FindSubEntityInstances(instanceID) : null;
						instanceColumns.Add(column, instanceID != null ? subIDs.Count.ToString() : null);
					}
					else if (spec.SubEntity.CompareTo(this.Name) == 0)
					{
						column.subName = spec.SuperEntity;
						instanceColumns.Add(column, instanceID != null ? (spec.FindSuperEntityInstanceID(instanceID) != null ? "1" : "0") : null);
					}
				}
			}
			return instanceColumns;
		}

		/// <summary>
		/// The result can list the same object more than once, for example one entity reached by
		/// two relations.
		/// </summary>
		public SRelatedObject[] GetRelatedObjects(CModel model, EObjectType objectType)
		{
			List<SRelatedObject> related = new List<SRelatedObject>();
			// Related entities are added for Entity or All, views and interfaces only for View,
			// Interface or All.
			if (objectType == EObjectType.Entity || EObjectType.All == objectType)
			{
				List<CRelation> relations = model.Snapshot.Relations.FindAll(new CModelFinder(this.Name).FindRelationByEntity);
				foreach (CRelation relation in relations)
				{
					string entityName = relation.Node1.EntityName.CompareTo(this.Name) == 0 ? relation.Node2.EntityName : relation.Node1.EntityName;
					// Relations from this entity to itself are left out; specializations have no
					// such check.
					if (entityName.CompareTo(this.Name) != 0)
					{
						SRelatedObject relatedEntity;
						relatedEntity.type = EObjectType.Entity;
						relatedEntity.name = entityName;
						related.Add(relatedEntity);
					}
				}
				List<CSpecialization> specs = model.Snapshot.Specializations.FindAll(new CModelFinder(this.Name).FindSpecializationByEntity);
				foreach (CSpecialization spec in specs)
				{
					SRelatedObject relatedEntity;
					relatedEntity.type = EObjectType.Entity;
					// Takes whichever side of the specialization is not this entity.
					relatedEntity.name = spec.SubEntity.CompareTo(this.Name) == 0 ? spec.SuperEntity : spec.SubEntity;
					related.Add(relatedEntity);
				}
			}
			if (objectType == EObjectType.View || EObjectType.All == objectType)
			{
				List < CView > views = model.Publish.Views.FindAll(new CModelFinder(this.Name).FindViewByEntity);
				
				foreach (CView view in views)
				{
					SRelatedObject relatedView;
					relatedView.type = EObjectType.View;
					relatedView.name = view.Name;
					related.Add(relatedView);
				}
			}

			if ( objectType == EObjectType.Interface || EObjectType.All == objectType )
			{
				foreach (CInterface _interface in model.Publish.Interfaces)
				{
					if (_interface.Methods.Exists(new CModelFinder(this.Name).FindMethodByEntity))
					{
						SRelatedObject relatedInterface;
						relatedInterface.type = EObjectType.Interface;
						relatedInterface.name = _interface.Name;
						related.Add(relatedInterface);
					}
				}
			}
			return related.ToArray();
		}

		public override void FromXML(CXmlReader reader, XmlNode node)
		{
			// Only a lannenex:entity element is accepted. A second lannenex:name or a repeated lannenex:ID is
			// rejected, while unknown child elements go to reader.Raise rather than stopping the
			// load.
			if (node.Name.CompareTo("lannenex:entity") != 0 || node.NodeType != XmlNodeType.Element)
			{
				throw new CModelException(this.GetType().Name + ": node of wrong type: " + node.NodeType.ToString() + " " + node.Name);
			}
			foreach (XmlNode child in node.ChildNodes)
			{
				if (child.NodeType == XmlNodeType.Element)
				{
					switch (child.Name)
					{
						case "lannenex:name":
							// Duplicate detection relies on Name starting empty, so this must run
							// on a freshly constructed entity.
							if (this.Name != string.Empty)
							{
								throw new CModelException(this.GetType().Name + ": multiple occurances of " + child.Name + " in " + node.Name + "!");
							}
							this.Name = child.InnerText;
							break;
						case "lannenex:isDataType":
							this.IsDataType = BoolInnerText(child);
							break;
						case "lannenex:attribute":
							// The child is added to the list before it reads its own XML.
							CAttribute attribute = new CAttribute();
							this.Attributes.Add(attribute);
							attribute.FromXML(reader, child);
							break;
						case "lannenex:index":
							CIndex index = new CIndex();
							this.Indexes.Add(index);
							index.FromXML(reader, child);
							break;
						case "lannenex:deleted":
							this.Deleted = BoolInnerText(child);
							break;
						case "lannenex:maxID":
							// The setter writes CObjectID's counter under a key built from Name,
							// so lannenex:maxID must come after lannenex:name to land on the right
							// counter; ToXML writes them in that order.
							this.MaxID = IntInnerText(child);
							break;
						case "lannenex:ID":
							if (this.Instances.Contains(child.InnerText))
							{
								throw new CModelException(this.GetType().Name + ": multiple occurances of " + child.Name + " = '" + child.InnerText + "'!");
							}
							this.Instances.Add(child.InnerText);
							break;
						default:
							reader.Raise(this.GetType().Name + ": unknown element " + child.Name + " in " + node.Name + "!");
							break;
					}
				}
			}
			if (this.Name == string.Empty)
			{
				throw new CModelException(this.GetType().Name + ": element lannenex:name missing or empty");
			}
			// Loading went through setters that set Dirty, so the flag is reset once the element
			// is fully read.
			this.Dirty = false;
		}

		/// <summary>
		/// Writes name, optional isDataType, attributes, indexes, optional deleted flag, maxID and
		/// then the instance IDs, the order FromXML needs for maxID.
		/// </summary>
		public override void ToXML(CXmlWriter writer)
		{
			writer.WriteStartElement("lannenex:entity");
			writer.WriteElementString("lannenex:name", this.Name);
			if (this.IsDataType)
			{
				writer.WriteElementString("lannenex:isDataType", this.IsDataType.ToString());
			}
			foreach (CAttribute attribute in this.Attributes)
			{
				// Deleted attributes are written only when the writer asks for them, while deleted
				// indexes are always left out.
				if (writer.IncludeDeleted || !attribute.Deleted)
				{
					attribute.ToXML(writer);
				}
			}
			foreach (CIndex index in this.Indexes)
			{
				if (!index.Deleted)
				{
					index.ToXML(writer);
				}
			}
			if (this.Deleted)
			{
				writer.WriteElementString("lannenex:deleted", this.Deleted.ToString());
			}
			writer.WriteElementString("lannenex:maxID", this.MaxID.ToString());
			foreach (string instance in this.Instances)
			{
				writer.WriteElementString("lannenex:ID", instance);
			}
			writer.WriteEndElement();
			this.Dirty = false;
		}

		/// <summary>
		/// Saves writer.Parent, points it at this entity while writing and restores it at the end;
		/// the hint rows switch it to the relation and back.
		/// </summary>
		public override void ToDocument(CHtmlWriter writer)
		{
			CModelElement parent = writer.Parent;
			writer.Parent = this;

			writer.WriteLine("<div class=\"entity\">");
			if (this.IsDataType)
			{
				writer.WriteLine("<div class=\"entityComplex\">This entity is a complex datatype.</div>");
			}
			if (this.Instances.Count > 0)
			{
				writer.WriteLine("<div class=\"entityInstances\">There exists " + this.Instances.Count.ToString() + " instances of this entity.</div>");
			}
			writer.WriteLine("<table cellpadding=\"0\" cellspacing=\"0\">");
			// The header row depends only on the list count, so it appears even when every
			// attribute is deleted.
			if (this.Attributes.Count > 0)
			{
				writer.WriteLine("<tr><td class=\"entityAttributeLabel\" colspan=2>Attributes</td></tr>");
				foreach (CAttribute attribute in this.Attributes)
				{
					if (!attribute.Deleted)
					{
						writer.WriteLine("<tr><td class=\"entityAttributeName\">" + attribute.Name + "</td><td class=\"entityAttribute\">");
						attribute.ToDocument(writer);
						writer.WriteLine("</td></tr>");
					}
				}
			}
			if (this.Indexes.Count > 0)
			{
				writer.WriteLine("<tr><td class=\"entityIndexLabel\" colspan=2>Indexes</td></tr>");
				foreach (CIndex index in this.Indexes)
				{
					if (!index.Deleted)
					{
						writer.WriteLine("<tr><td  class=\"entityIndexName\">" + index.Name + "</td><td class=\"entityIndex\">");
						index.ToDocument(writer);
						writer.WriteLine("</td></tr>");
					}
				}
			}
			// This label is written unconditionally, even with no related rows after it.
			writer.WriteLine("<tr><td class=\"entityRelatedLabel\" colspan=2>Related entities</td></tr>");
			foreach (CSpecialization spec in writer.Model.Snapshot.Specializations)
			{
				if (!spec.Deleted)
				{
					if (this.Name.CompareTo(spec.SubEntity) == 0)
					{
						writer.WriteLine("<tr><td class=\"entitySubName\"><a href=\"#entity." + spec.SuperEntity + "\">" + spec.SuperEntity + "</a></td><td class=\"entitySub\">");
						spec.ToDocument(writer);
					}
					else if (this.Name.CompareTo(spec.SuperEntity) == 0)
					{
						writer.WriteLine("<tr><td  class=\"entitySuperName\"><a href=\"#entity." + spec.SubEntity + "\">" + spec.SubEntity + "</a></td><td class=\"entitySuper\">");
						spec.ToDocument(writer);
					}
				}
			}
			foreach (CRelation relation in writer.Model.Snapshot.Relations)
			{
				if (!relation.Deleted)
				{
					// For a relation from this entity to itself, shows the node whose name differs
					// from the entity name, falling back to Node2.
					if (relation.Node1.EntityName.CompareTo(this.Name) == 0 && relation.Node2.EntityName.CompareTo(this.Name) == 0)
					{
						writer.WriteLine("<tr><td class=\"entityRelatedSelf\"><a href=\"#entity." + this.Name + "\">Self</a></td><td>");
						if (relation.Node1.Name.CompareTo(relation.Node1.EntityName) != 0)
						{
							relation.Node1.ToDocument(writer);
						}
						else
						{
							relation.Node2.ToDocument(writer);
						}
						writer.WriteLine("</td></tr>");
					}
					else if (relation.Node1.EntityName.CompareTo(this.Name) == 0)
					{
						writer.WriteLine("<tr><td class=\"entityRelated\"><a href=\"#entity." + relation.Node2.EntityName + "\">" + relation.Node2.EntityName + "</a></td><td>");
						relation.Node2.ToDocument(writer);
						writer.WriteLine("</td></tr>");
					}
					else if (relation.Node2.EntityName.CompareTo(this.Name) == 0)
					{
						writer.WriteLine("<tr><td class=\"entityRelated\"><a href=\"#entity." + relation.Node1.EntityName + "\">" + relation.Node1.EntityName + "</a></td><td>");
						relation.Node1.ToDocument(writer);
						writer.WriteLine("</td></tr>");
					}
					// Hint rows are added only for relations touching this entity whose direction
					// is not Bi.
					if ((relation.Node1.EntityName.CompareTo(this.Name) == 0 || relation.Node2.EntityName.CompareTo(this.Name) == 0) && relation.Hint.Direction != ERelationDirection.Bi)
					{
						writer.Parent = relation;
						writer.Write("<tr><td></td><td class=\"entityRelationHint\">Hint ");
						relation.Hint.ToDocument(writer);
						writer.WriteLine("</td></tr>");
						writer.Parent = this;
					}
				}
			}
			// Keyed by view name so each view is listed once, with the first reason found kept.
			Dictionary<string, string> dependentViews = new Dictionary<string, string>();
			foreach (CView view in writer.Model.Publish.Views)
			{
				if (view.EntityName.CompareTo(this.Name) == 0)
				{
					if (!dependentViews.ContainsKey(view.Name))
					{
						dependentViews.Add(view.Name, "Is based on entity " + this.Name);
					}
				}
				else
				{
					foreach (CExtendWith extendview in view.Extenders)
					{
						// Only extenders without a ViewName are resolved to an entity and
						// compared.
						if (extendview.ViewName == null && extendview.GetEntity(writer.Model).Name.CompareTo(this.Name) == 0)
						{
							if (!dependentViews.ContainsKey(view.Name))
							{
								dependentViews.Add(view.Name, "Is extended by entity " + this.Name);
							}
						}
					}
				}
			}
			if (dependentViews.Count > 0)
			{
				writer.WriteLine("<tr><td class=\"entityViewsLabel\" colspan=2>Dependent views</td></tr>");
				foreach (KeyValuePair<string, string> depEntry in dependentViews)
				{
					writer.WriteLine("<tr><td class=\"entityViewName\"><a href=\"#view." + depEntry.Key + "\">" + depEntry.Key + "</a></td><td class=\"entityView\">" + depEntry.Value + "</td></tr>");
				}
			}
			Dictionary<string, string> dependentInterfaces = new Dictionary<string, string>();
			foreach (CInterface _interface in writer.Model.Publish.Interfaces)
			{
				foreach (CMethod method in _interface.Methods)
				{
					// Matches the exact runtime type name, so classes derived from CEntityMethod
					// are not counted.
					if (method.GetType().Name.CompareTo("CEntityMethod") == 0)
					{
						if (((CEntityMethod)method).EntityName.CompareTo(this.Name) == 0)
						{
							if (!dependentInterfaces.ContainsKey(_interface.Name))
							{
								dependentInterfaces.Add(_interface.Name, "Method: " + method.Name);
							}
							else
							{
								// Further methods of the same interface are appended, giving for
								// example "Method: Get, Put".
								dependentInterfaces[_interface.Name] = dependentInterfaces[_interface.Name] + ", " + method.Name;
							}
						}
					}
				}
			}
			if (dependentInterfaces.Count > 0)
			{
				writer.WriteLine("<tr><td class=\"entityInterfacesLabel\" colspan=2>Dependent interfaces</td></tr>");
				foreach (KeyValuePair<string, string> depEntry in dependentInterfaces)
				{
					writer.WriteLine("<tr><td class=\"entityInterfaceName\"><a href=\"#interface." + depEntry.Key + "\">" + depEntry.Key + "</a></td><td class=\"entityInterface\">" + depEntry.Value + "</td></tr>");
				}
			}
			writer.WriteLine("</table>");
			writer.WriteLine("</div>");
			// The model documentation is written after the entity's div while writer.Parent is
			// still this entity.
			writer.Model.Documentation.ToDocument(writer);
			writer.Parent = parent;
		}

		/// <summary>
		/// Adds this entity, then each non-deleted relation to an entity already in copyList. A
		/// relation is taken only once both of its entities are listed, which happens when the
		/// second of them runs ToCopy.
		/// </summary>
		override public void ToCopy(CModel model, List<CModelElement> copyList)
		{
			this.AddToCopy(copyList, this);
			foreach (CRelation relation in model.Snapshot.Relations)
			{
				if (!relation.Deleted)
				{
					if (relation.EntityRelated(this))
					{
						if (copyList.Contains(relation.RelatedEntity(model, this)))
						{
							relation.ToCopy(model, copyList);
						}
					}
				}
			}
		}

		/// <summary>
		/// Comparison for List.Sort by entity name; new hides the inherited version for this type.
		/// </summary>
		public static new int CompareByName(CEntity left, CEntity right)
		{
			return left.Name.CompareTo(right.Name);
		}

		/// <summary>
		/// The entity as a data source always yields a string: the instance ID.
		/// </summary>
		public EDataType ValueType
		{
			get { return EDataType.dtString; }
		}

		/// <summary>
		/// Returns the ID itself when the entity knows it, else null.
		/// </summary>
		public string ValueOf(string instanceID)
		{
			if (!this.Instances.Contains(instanceID))
			{
				return null;
			}
			return instanceID;
		}

		public bool AggregatedValue()
		{
			return false;
		}

		public IDataSource GetDataSource(string[] dataSourcePath)
		{
			string dataName = string.Empty;
			if (dataSourcePath.Length == 1)
			{
				dataName = dataSourcePath[0];
			}
			else if (dataSourcePath.Length == 2)
			{
				if (dataSourcePath[0].ToLower().CompareTo(this.Name.ToLower()) == 0)
				{
					dataName = dataSourcePath[1];
				}
				else
				{
					return null;
				}
			}
			else
			{
				return null;
			}
			if (dataName.ToLower().CompareTo("@id") == 0)
			{
				return this;
			}
			return this.Attributes.Find(new CModelFinder(dataName).FindAttributeNoCase);
		}

		/// <summary>
		/// For every non-deleted relation touching this entity, collects the far node when
		/// targetNodes is true, else the near node. A relation from this entity to itself
		/// contributes both nodes.
		/// </summary>
		public List<CNode> ListDependingNodes(CModel model, bool targetNodes)
		{
			List<CNode> list = new List<CNode>();
			foreach (CDataModelElement modelItem in model.Snapshot.Relations)
			{
				if (!modelItem.Deleted)
				{
					CRelation relation = modelItem as CRelation;
					if (relation != null)
					{
						if (relation.Node1.EntityName.CompareTo(this.Name) == 0)
						{
							list.Add(targetNodes ? relation.Node2 : relation.Node1);
						}
						if (relation.Node2.EntityName.CompareTo(this.Name) == 0)
						{
							list.Add(targetNodes ? relation.Node1 : relation.Node2);
						}
					}
				}
			}
			return list;
		}

		/// <summary>
		/// Node names are compared ignoring case.
		/// </summary>
		protected bool IsUniqueTargetNodeName(CModel model, List<CNode> entityNodes, string nodeName)
		{
			foreach (CNode node in entityNodes)
			{
				if (nodeName.ToLower().CompareTo(node.Name.ToLower()) == 0)
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Renames crossNode in place, appending a counter from 1 until no listed node shares the
		/// name; "Order" with "order" present becomes "Order1".
		/// </summary>
		public void AssureEntityUniqueNode(CModel model, List<CNode> entityNodes, CNode crossNode)
		{
			string nodeName = crossNode.Name;
			int number = 1;
			while (!this.IsUniqueTargetNodeName(model, entityNodes, nodeName))
			{
				nodeName = crossNode.Name + number.ToString();
				++number;
			}
			crossNode.Name = nodeName;
		}

		/// <summary>
		/// Checks against the far nodes of this entity's relations.
		/// </summary>
		public void AssureEntityUniqueNode(CModel model, CNode crossNode)
		{
			this.AssureEntityUniqueNode(model, this.ListDependingNodes(model, true), crossNode);
		}

		/// <summary>
		/// An unsaved change in any attribute or index, deleted ones included, makes the entity
		/// dirty even if its own flag is clear.
		/// </summary>
		public override bool IsDirty()
		{
			foreach (CAttribute attribute in this.Attributes)
			{
				if (attribute.IsDirty())
				{
					return true;
				}
			}
			foreach (CIndex index in this.Indexes)
			{
				if (index.IsDirty())
				{
					return true;
				}
			}
			return this.Dirty;
		}

		/// <summary>
		/// Looks this object up by reference in the snapshot's entities and caches the snapshot as
		/// parent; an entity not found there and with no parent set returns null.
		/// </summary>
		public override CModelElement GetParent(CModel model)
		{
			if (this.m_parent == null && model.Snapshot.Entities.Find(e =>
			{
				return e == this;
			}) != null)
			{
				this.m_parent = model.Snapshot;
				return this.m_parent;
			}
			return this.m_parent;
		}
	}
}
