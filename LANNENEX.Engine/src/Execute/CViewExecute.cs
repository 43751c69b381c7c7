using System;
using System.Collections.Generic;

namespace LANNENEX.Engine.Execute
{
	/// <summary>
	/// Describes an instance of a view for a snapshot.
	/// </summary>
	public class CViewInstance : IDataSource, IDataContext
	{
		/// <summary>
		/// A list of unique view instances, i.e., unique ID within the view.
		/// </summary>
		private List<string> m_instances = new List<string>();
		/// <summary>
		/// A dictionary that links a view instance ID to a list of nodes: the entity instances ID.
		/// </summary>
		private Dictionary<string, string[]> m_related = new Dictionary<string, string[]>();
		/// <summary>
		/// A dictionary of view extenders.
		/// </summary>
		private Dictionary<string, CViewInstanceExtendWith> m_extenders = new Dictionary<string, CViewInstanceExtendWith>();
		/// <summary>
		/// A list of view attributes.
		/// </summary>
		private List<CViewInstanceAttribute> m_attributes = new List<CViewInstanceAttribute>();
		/// <summary>
		/// The model from which the view instance was created.
		/// </summary>
		private CModel m_model;
		/// <summary>
		/// The view of which the instance is made.
		/// </summary>
		private CView m_view;
		/// <summary>
		/// The 'from entity' instance of which this class is a view instantiation.
		/// </summary>
		private CEntity m_from;
		/// <summary>
		/// The model from which the view instance was created.
		/// </summary>
		public CModel Model
		{
			get
			{
				return m_model;
			}
		}
		/// <summary>
		/// The view of which the instance is made.
		/// </summary>
		public CView View
		{
			get
			{
				return m_view;
			}
		}
		/// <summary>
		/// A list of unique view instances, i.e., unique ID within the view.
		/// </summary>
		public List<string> Instances
		{
			get
			{
				return m_instances;
			}
		}
		/// <summary>
		/// A dictionary that links a view instance ID to a list of nodes: the entity instances ID.
		/// </summary>
		public Dictionary<string, string[]> Related
		{
			get
			{
				return m_related;
			}
		}
		/// <summary>
		/// A list of view attributes.
		/// </summary>
		public List<CViewInstanceAttribute> Attributes
		{
			get
			{
				return m_attributes;
			}
		}
		/// <summary>
		/// Get an extender by name.
		/// </summary>
		/// <param name="extensionName">the extender's name</param>
		/// <returns>an extender or null</returns>
		public CViewInstanceExtendWith GetExtendWith(string extensionName)
		{
			// The Dictionary indexer throws KeyNotFoundException for a name that is not an
			// extender.
			return m_extenders[extensionName];
		}
		/// <summary>
		/// Get the 'from' entity extender.
		/// </summary>
		/// <returns>an extender or null</returns>
		public CViewInstanceExtendWith GetFrom()
		{
			// Returns the extender registered under the empty-string key by Init.
			return m_extenders[string.Empty];
		}
		/// <summary>
		/// IDataSource.ValueType.
		/// </summary>
		public EDataType ValueType
		{
			get
			{
				return EDataType.dtString;
			}
		}
		/// <summary>
		/// IDataSource.ValueOf().
		/// </summary>
		public string ValueOf(string instanceID)
		{
			// The lookup is against the filtered Instances list, so an ID that was removed by the
			// where clause yields null.
			if (false == Instances.Contains(instanceID))
			{
				return null;
			}
			return instanceID;
		}
		/// <summary>
		/// IDataSource.AggregatedValue().
		/// </summary>
		public bool AggregatedValue()
		{
			return false;
		}
		/// <summary>
		/// IDataContext.GetDataSource().
		/// </summary>
		public IDataSource GetDataSource(string[] dataSourcePath)
		{
			if (dataSourcePath.Length == 1)
			{
				// "@id" is matched case-insensitively and resolves to the view itself, whose value
				// is the view instance ID.
				if (0 == dataSourcePath[0].ToLower().CompareTo("@id"))
				{
					return this;
				}
				foreach (CViewInstanceAttribute a in m_attributes)
				{
					// Attribute names are compared case-insensitively. The first match wins.
					if (0 == a.ViewAttribute.Name.ToLower().CompareTo(dataSourcePath[0].ToLower()))
					{
						return a;
					}
				}
			}
			return null;
		}
		/// <summary>
		/// Get columns and values of the instanceID.
		/// </summary>
		/// <param name="instanceID">the instance ID</param>
		/// <returns>columns and values of the instanceID</returns>
		public Dictionary<SColumn, string> GetInstanceColumns(string instanceID)
		{
			Dictionary<SColumn, string> columns = new Dictionary<SColumn, string>();
			// One SColumn value is reused for every column. Because it is a struct, each Add
			// stores a copy. A key whose type and name equal an existing key makes Add throw
			// ArgumentException.
			SColumn column = default(SColumn);

			// ID.
			column.type = EColumnType.ID;
			column.name = "ID";
			// The ID column carries the 'from' entity instance ID, not the view instance ID.
			columns.Add(column, m_related[instanceID][0]);

			// Attributes
			foreach (CViewInstanceAttribute attr in m_attributes)
			{
				column.type = EColumnType.Attribute;
				column.name = attr.ViewAttribute.Name;
				columns.Add(column, attr.GetInstance(instanceID));
			}

			// Extenders.
			for (int i = 0; i < m_view.Extenders.Count; i++)
			{
				column.type = EColumnType.ID;
				column.name = m_view.Extenders[i].Name + "ID";
				// Extender i is read from row index i + 1, following the row layout built in Init.
				columns.Add(column, m_related[instanceID][i + 1]);
			}

			// Done.
			return columns;
		}
		/// <summary>
		/// Setup an extender.
		/// </summary>
		/// <param name="ext">the entity/spec extender</param>
		/// <param name="id">the ID of an instance on the 'from' entity</param>
		/// <returns>a list of instances in source or null</returns>
		protected string[] InitExtend(CExtendWith ext, string id)
		{
			string[] extended = null;

			// The extension is a relation role.
			if (null != ext.RelationName && null != ext.NodeName)
			{
				// Get the instances and exit with success.
				Dictionary<string, string> realted = m_model.Snapshot.Relations.Find(new CModelFinder(ext.RelationName).FindRelation).FindAllRelatedEntityInstances(id, ext.NodeName);
				// An empty relation result leaves extended null, which the caller treats as a
				// miss.
				if (realted.Count > 0)
				{
					extended = new string[realted.Count];
					realted.Values.CopyTo(extended, 0);
				}
			}
			// The extension is a specialization.
			else if (null != ext.SpecializationName)
			{
				CSpecialization spec = m_model.Snapshot.Specializations.Find(new CModelFinder(ext.SpecializationName).FindSpecialization);
				// Upwards
				if (0 == spec.SubEntity.CompareTo(m_from.Name))
				{
					string sup = spec.FindSuperEntityInstanceID(id);
					if (null != sup)
					{
						extended = new string[1];
						extended[0] = sup;
					}
				}
				// Downwards
				else if (0 == spec.SuperEntity.CompareTo(m_from.Name))
				{
					List<string> subs = spec.FindSubEntityInstances(id);
					if (subs.Count > 0)
					{
						extended = subs.ToArray();
					}
				}
			}

			// If this extender has a nested view...
			if (null != extended && 0 < extended.Length && null != m_extenders[ext.Name].SubViewInstance)
			{
				List<string> limited = new List<string>();
				// Iterate through the subview instance's.
				foreach (KeyValuePair<string, string[]> sub in m_extenders[ext.Name].SubViewInstance.Related)
				{
					// Is the instance on the index 0 in the list of ids instance's ids?
					foreach (string extedid in extended)
					{
						// The break keeps each nested row from being added twice when the extended
						// IDs contain duplicates.
						if (0 == sub.Value[0].CompareTo(extedid) && m_extenders[ext.Name].SubViewInstance.Instances.Contains(sub.Key))
						{
							// yes
							limited.Add(sub.Key);
							// stop looking for this instance and move on to next one.
							break;
						}
					}
				}
				// The result can be an empty array, which Init treats the same way as no match.
				extended = limited.ToArray();
			}

			// Done.
			return extended;
		}
		/// <summary>
		/// Setup this instance.
		/// </summary>
		protected void Init()
		{
			// Setup extenders.
			m_extenders.Add(string.Empty, new CViewInstanceExtendWith(this, 0, "@from", m_from, null));
			for (int i = 0; i < m_view.Extenders.Count; i++)
			{
				// A nested view on an extender is fully instantiated here through the
				// CViewInstanceExtendWith constructor, before any rows of this view are built.
				m_extenders.Add(m_view.Extenders[i].Name, new CViewInstanceExtendWith(this, i + 1, m_view.Extenders[i].Name, m_view.Extenders[i].GetEntity(m_model), m_view.Extenders[i].TryGetView(Model)));
			}

			// Iterate through the FROM entity's instances.
			foreach (string fromid in m_from.Instances)
			{
				// This is the default behavior: if it fails for one of the extenders, we drop it all.
				// It can still be potentially instantiated if there are more mandatory=false.
				bool valid = true;

				// A way to dynamically expand a row.
				List<string[]> lists = new List<string[]>();
				// Row layout: index 0 holds the 'from' instance ID and index i + 1 holds extender
				// i. This matches the Column given to each CViewInstanceExtendWith in the loop
				// above.
				lists.Add(new string[m_view.Extenders.Count + 1]);
				lists[0][0] = fromid;

				// Iterate through extensions.
				foreach (CExtendWith ext in m_view.Extenders)
				{
					// Get a list of instances in the context.
					// e.g. (cust0, not mandatory, [preferency: -])
					//		(cust2, mandatory, [preferency: rock, cassics])
					string[] extended = InitExtend(ext, fromid);
					// A null or empty result means this extender found nothing for the 'from'
					// instance.
					if (null == extended || 0 == extended.Length)
					{
						// fail!
						if (false == ext.Mandatory)
						{
							continue;
						}
						// A mandatory miss drops every row for this 'from' instance.
						valid = false;
						break;
					}

					// Amplify the relation.
					int currcount = lists.Count;
					int column = m_extenders[ext.Name].Column;
					// This expands the rows into every combination. For example, 2 rows and 3
					// extended IDs give 6 rows: the first ID is written into each existing row,
					// and 2 copies are appended per row for the other IDs.
					for (int j = 0; j < currcount; j++)
					{
						for (int i = 0; i < extended.Length; i++)
						{
							if (0 == i)
							{
								lists[j][column] = extended[i];
							}
							else
							{
								string[] newrow = new string[m_view.Extenders.Count + 1];
								// The copy keeps the columns already filled by earlier extenders.
								// Only this extender's column differs between the copies.
								lists[j].CopyTo(newrow, 0);
								newrow[column] = extended[i];
								lists.Add(newrow);
							}
						}
					}
				}

				// Save this combination.
				if (valid)
				{
					foreach (string[] line in lists)
					{
						// Insert the instance on the view: index 0 is the instance of the 'from' entity, index N is the instance in the order of extend
						int id = m_related.Count + 1;
						m_instances.Add(id.ToString());
						m_related.Add(id.ToString(), line);
					}
				}
			}
		}
		/// <summary>
		/// Setup the view instance.
		/// </summary>
		/// <param name="model">the model with the snapshot</param>
		/// <param name="view">the view to instantiate</param>
		private void SetupViewInstance(CModel model, CView view)
		{
			m_model = model;
			m_from = m_model.Snapshot.Entities.Find(new CModelFinder(view.EntityName).FindEntity);
			m_view = view;

			// Run
			Init();

			// And then apply the filter
			if (null != m_view.WhereClause && string.Empty != m_view.WhereClause)
			{
				// The where clause is evaluated against this view through CViewInstanceInner. This
				// runs after Init because the filter reads row values out of Related.
				CBuild build = new CBuild(new CViewInstanceInner(this), m_view.WhereClause);
				IDataSource tree = build.Build();
				// Only the instance ID list is filtered. Related still holds every row built by
				// Init, so Related can contain IDs that are not in Instances.
				m_instances = new CFilterSet(tree).Filter(m_instances);
			}

			// Setup view attributes.
			foreach (CViewAttribute vattr in m_view.ViewAttributes)
			{
				// View attributes are created only after filtering. They only wrap the view
				// attribute and resolve values on demand from Related.
				m_attributes.Add(new CViewInstanceAttribute(this, vattr));
			}
		}
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="model">the model with the snapshot</param>
		/// <param name="view">the view to instantiate</param>
		public CViewInstance(CModel model, CView view)
		{
			// Run
			SetupViewInstance(model, view);
		}
	}
	/// <summary>
	/// Describes an instance of a view attribute for a snapshot.
	/// </summary>
	public class CViewInstanceAttribute : IDataSource
	{
		/// <summary>
		/// The parent view instance.
		/// </summary>
		CViewInstance m_parentViewInstance;
		/// <summary>
		/// The view attribute.
		/// </summary>
		CViewAttribute m_viewAttribute;
		/// <summary>
		/// Get the view attribute of this view attribute instance.
		/// </summary>
		public CViewAttribute ViewAttribute
		{
			get
			{
				return m_viewAttribute;
			}
		}
		/// <summary>
		/// IDataSource.ValueType.
		/// </summary>
		public EDataType ValueType
		{
			get
			{
				// A null ExtendWithName means the attribute is resolved through the 'from'
				// extender.
				if (null == m_viewAttribute.ExtendWithName)
				{
					return m_parentViewInstance.GetFrom().GetAttribute(m_viewAttribute.AttributeName).ValueType;
				}
				return m_parentViewInstance.GetExtendWith(m_viewAttribute.ExtendWithName).GetAttribute(m_viewAttribute.AttributeName).ValueType;
			}
		}
		/// <summary>
		/// IDataSource.ValueOf().
		/// </summary>
		public string ValueOf(string instanceID)
		{
			// A view attribute with no attribute name is the ID: its extender's value, the instance ID.
			if (null == m_viewAttribute.AttributeName)
			{
				return (null == m_viewAttribute.ExtendWithName ? m_parentViewInstance.GetFrom() : m_parentViewInstance.GetExtendWith(m_viewAttribute.ExtendWithName)).ValueOf(instanceID);
			}
			if (null == m_viewAttribute.ExtendWithName)
			{
				return m_parentViewInstance.GetFrom().GetAttribute(m_viewAttribute.AttributeName).ValueOf(instanceID);
			}
			return m_parentViewInstance.GetExtendWith(m_viewAttribute.ExtendWithName).GetAttribute(m_viewAttribute.AttributeName).ValueOf(instanceID);
		}
		/// <summary>
		/// IDataSource.AggregatedValue().
		/// </summary>
		public bool AggregatedValue()
		{
			if (null == m_viewAttribute.ExtendWithName)
			{
				return m_parentViewInstance.GetFrom().GetAttribute(m_viewAttribute.AttributeName).AggregatedValue();
			}
			return m_parentViewInstance.GetExtendWith(m_viewAttribute.ExtendWithName).GetAttribute(m_viewAttribute.AttributeName).AggregatedValue();
		}
		/// <summary>
		/// Get an instance of the value.
		/// </summary>
		/// <param name="viewID">an instance on the view</param>
		/// <returns>the attribute value on that instance</returns>
		/// <remarks>
		/// There are different types of view attributes. If this is a attribute from
		/// an extender, no huge deal. Otherwise, if this is an attribute of a nested view,
		/// we need to dig the instance on the nested view before we can go and dig the
		/// requested attribute's instance.
		/// </remarks>
		public string GetInstance(string viewID)
		{
			if (null == m_viewAttribute.AttributeName)
			{
				return ValueOf(viewID);
			}
			if (null != m_viewAttribute.ExtendWithName)
			{
				return m_parentViewInstance.GetExtendWith(m_viewAttribute.ExtendWithName).GetAttribute(m_viewAttribute.AttributeName).GetInstance(viewID);
			}
			return m_parentViewInstance.GetFrom().GetAttribute(m_viewAttribute.AttributeName).GetInstance(viewID);
		}
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="viewInstance">the parent view instance</param>
		/// <param name="viewAttribute">the view attribute</param>
		public CViewInstanceAttribute(
				CViewInstance viewInstance,
				CViewAttribute viewAttribute)
		{
			m_parentViewInstance = viewInstance;
			m_viewAttribute = viewAttribute;
		}
	}
	/// <summary>
	/// Describes an instance of a view extender.
	/// </summary>
	public class CViewInstanceExtendWith : IDataSource, IDataContext
	{
		/// <summary>
		/// The column where this extended entity instance is in the FROM entity view instance.
		/// </summary>
		private int m_column;
		/// <summary>
		/// The relative/reference name.
		/// </summary>
		private string m_refName = string.Empty;
		/// <summary>
		/// A list of view extender attributes.
		/// </summary>
		private List<CViewInstanceExtendWithAttribute> m_attributes = new List<CViewInstanceExtendWithAttribute>();
		/// <summary>
		/// The view instance of which this is an instance.
		/// </summary>
		private CViewInstance m_parentViewInstance;
		/// <summary>
		/// The entity being extended.
		/// </summary>
		private CEntity m_entity;
		/// <summary>
		/// The nested view instance if any.
		/// </summary>
		private CViewInstance m_subViewInstance;
		/// <summary>
		/// The column where this extended entity instance is in the FROM entity view instance.
		/// </summary>
		public int Column
		{
			get
			{
				return m_column;
			}
		}
		/// <summary>
		/// The relative/reference name.
		/// </summary>
		public string RefName
		{
			get
			{
				return m_refName;
			}
		}
		/// <summary>
		/// The entity being extended.
		/// </summary>
		public CEntity Entity
		{
			get
			{
				return m_entity;
			}
		}
		/// <summary>
		/// The view instance of which this is an instance.
		/// </summary>
		public CViewInstance ParentViewInstance
		{
			get
			{
				return m_parentViewInstance;
			}
		}
		/// <summary>
		/// The nested view instance if any.
		/// </summary>
		public CViewInstance SubViewInstance
		{
			get
			{
				return m_subViewInstance;
			}
		}
		/// <summary>
		/// A list of view extender attributes.
		/// </summary>
		public List<CViewInstanceExtendWithAttribute> Attributes
		{
			get
			{
				return m_attributes;
			}
		}
		/// <summary>
		/// Get an extender attribute by name.
		/// </summary>
		/// <param name="name">the extender attribute's name</param>
		/// <returns>an extender attribute or null</returns>
		public CViewInstanceExtendWithAttribute GetAttribute(string name)
		{
			foreach (CViewInstanceExtendWithAttribute ewa in m_attributes)
			{
				// The name comparison is ordinal and case-sensitive, unlike the lookup in
				// CViewInstance.GetDataSource.
				if (0 == ewa.Name.CompareTo(name))
				{
					return ewa;
				}
			}
			return null;
		}
		/// <summary>
		/// IDataSource.ValueType.
		/// </summary>
		public EDataType ValueType
		{
			get
			{
				return EDataType.dtString;
			}
		}
		/// <summary>
		/// IDataSource.ValueOf().
		/// </summary>
		public string ValueOf(string instanceID)
		{
			// Returns the entity or nested view ID held in this extender's column of the row. It
			// can be null when a non-mandatory extender was not filled.
			return m_parentViewInstance.Related[instanceID][m_column];
		}
		/// <summary>
		/// IDataSource.AggregatedValue().
		/// </summary>
		public bool AggregatedValue()
		{
			return false;
		}
		/// <summary>
		/// IDataContext.GetDataSource().
		/// </summary>
		public IDataSource GetDataSource(string[] dataSourcePath)
		{
			if (dataSourcePath.Length == 1)
			{
				// Here "@id" resolves to this extender, whose value is the ID stored in its
				// column.
				if (0 == dataSourcePath[0].ToLower().CompareTo("@id"))
				{
					return this;
				}
				return Attributes.Find(new CViewInstanceFinder(dataSourcePath[0]).FindExtendWithAttribute);
			}
			return null;
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="parentView">the view instance to which this extender belongs</param>
		/// <param name="column">the column where this extended entity instance is in the FROM entity view instance</param>
		/// <param name="refName">the name</param>
		/// <param name="entity">the entity to extend</param>
		/// <param name="subViewIfAny">the eventual nested view</param>
		public CViewInstanceExtendWith(CViewInstance parentView, int column, string refName, CEntity entity, CView subViewIfAny)
		{
			m_parentViewInstance = parentView;
			m_column = column;
			m_refName = refName;
			m_entity = entity;
			// Building a nested view instance here recurses through the CViewInstance constructor,
			// so nested views are built depth-first.
			m_subViewInstance = null != subViewIfAny ? new CViewInstance(parentView.Model, subViewIfAny) : null;

			// Setup view instance extend with attributes.
			if (null != m_subViewInstance)
			{
				// With a nested view, the extender exposes the nested view's attributes instead of
				// the entity's own attributes.
				foreach (CViewInstanceAttribute viattr in m_subViewInstance.Attributes)
				{
					m_attributes.Add(new CViewInstanceExtendWithAttribute(this, viattr));
				}
			}
			else
			{
				foreach (CAttribute attr in m_entity.Attributes)
				{
					m_attributes.Add(new CViewInstanceExtendWithAttribute(this, attr));
				}
			}
		}
	}
	/// <summary>
	/// Describes an instance of a view attribute.
	/// </summary>
	public class CViewInstanceExtendWithAttribute : IDataSource
	{
		/// <summary>
		/// The parent extender.
		/// </summary>
		private CViewInstanceExtendWith m_viewInstanceExtendWith;
		/// <summary>
		/// The attribute on the extended entity if any.
		/// </summary>
		private CAttribute m_attribute;
		/// <summary>
		/// The attribute on the extended view if any.
		/// </summary>
		private CViewInstanceAttribute m_viewInstanceAttribute;
		/// <summary>
		/// Get the instance name.
		/// </summary>
		public string Name
		{
			get
			{
				if (null == m_attribute)
				{
					if (null == m_viewInstanceAttribute)
					{
						// The name is empty only when the attribute wraps neither an entity
						// attribute nor a nested view attribute.
						return string.Empty;
					}
					return m_viewInstanceAttribute.ViewAttribute.Name;
				}
				return m_attribute.Name;
			}
		}
		/// <summary>
		/// IDataSource.ValueType.
		/// </summary>
		public EDataType ValueType
		{
			get
			{
				if (null == m_attribute)
				{
					return m_viewInstanceAttribute.ValueType;
				}
				return m_attribute.ValueType;
			}
		}
		/// <summary>
		/// IDataSource.ValueOf().
		/// </summary>
		public string ValueOf(string instanceID)
		{
			// The row column holds either an entity instance ID or a nested view ID, depending on
			// which constructor built this attribute.
			string attrInstanceID = m_viewInstanceExtendWith.ParentViewInstance.Related[instanceID][m_viewInstanceExtendWith.Column];
			// A null column means the extender was not filled for this row, so there is no value.
			if (null == attrInstanceID)
			{
				return null;
			}
			if (null == m_attribute)
			{
				return m_viewInstanceAttribute.ValueOf(attrInstanceID);
			}
			return m_attribute.ValueOf(attrInstanceID);
		}
		/// <summary>
		/// IDataSource.AggregatedValue().
		/// </summary>
		public bool AggregatedValue()
		{
			if (null == m_attribute)
			{
				return m_viewInstanceAttribute.AggregatedValue();
			}
			return m_attribute.AggregatedValue();
		}
		/// <summary>
		/// Get an attribute of an instance.
		/// </summary>
		/// <param name="viewID">the view instance ID</param>
		/// <returns>an attribute instance on the view ID or null</returns>
		public string GetInstance(string viewID)
		{
			string attrInstanceID = m_viewInstanceExtendWith.ParentViewInstance.Related[viewID][m_viewInstanceExtendWith.Column];
			if (null != attrInstanceID)
			{
				// This attribute belongs to an entity.
				if (null != m_attribute)
				{
					// A missing key means the entity instance has no stored value for this
					// attribute.
					if (false == m_attribute.Instances.ContainsKey(attrInstanceID))
					{
						return null;
					}
					return m_attribute.Instances[attrInstanceID];
				}
				// This attribute belongs to a nested view.
				if (null != m_viewInstanceAttribute)
				{
					// The column holds a nested view ID, so the lookup continues inside the nested
					// view.
					return m_viewInstanceAttribute.GetInstance(attrInstanceID);
				}
			}
			return null;
		}
		/// <summary>
		/// An attribute from an extended entity.
		/// </summary>
		/// <param name="parentExtendWith">the parent extender</param>
		/// <param name="attribute">the attribute on the extended entity</param>
		public CViewInstanceExtendWithAttribute(
				CViewInstanceExtendWith parentExtendWith,
				CAttribute attribute)
		{
			m_viewInstanceExtendWith = parentExtendWith;
			m_attribute = attribute;
		}
		/// <summary>
		/// An attribute from a view of an extended entity.
		/// </summary>
		/// <param name="parentExtendWith">the parent extender</param>
		/// <param name="viewInstanceAttribute">the view instance attribute on the extended entity</param>
		public CViewInstanceExtendWithAttribute(
				CViewInstanceExtendWith parentExtendWith,
				CViewInstanceAttribute viewInstanceAttribute)
		{
			m_viewInstanceExtendWith = parentExtendWith;
			m_viewInstanceAttribute = viewInstanceAttribute;
		}
	}
	/// <summary>
	/// Describes engine comparer functions.
	/// </summary>
	/// <param name="left">the first object to compare</param>
	/// <param name="right">the second object to compare</param>
	/// <returns>a negative number is first is less than second,
	///			 a 0 is first is equal to second,
	///			 a positive number is first is greater than second</returns>
	public delegate int ComparerFunction(string left, string right);
	/// <summary>
	/// Describes engine filter functions that return the value of a specific column.
	/// </summary>
	/// <param name="columnIndex">the column position</param>
	/// <param name="instanceID">the instance ID</param>
	/// <returns>the column value</returns>
	public delegate string DataSourceValueCallback(int columnIndex, string instanceID);
	/// <summary>
	/// Describes a delegate to a 0-argument function returning a string.
	/// </summary>
	/// <returns>the value returned by the function</returns>
	public delegate string ScalarFunction0Arg();
	/// <summary>
	/// Describes a delegate to a 1-argument function returning a string.
	/// </summary>
	/// <param name="value">the first parameter</param>
	/// <returns>the value returned by the function</returns>
	public delegate string ScalarFunction1Arg(string value);
	/// <summary>
	/// Describes a delegate to a 2-arguments function returning a string.
	/// </summary>
	/// <param name="value1">the first parameter</param>
	/// <param name="value2">the second parameter</param>
	/// <returns>the value returned by the function</returns>
	public delegate string ScalarFunction2Arg(string value1, string value2);
	/// <summary>
	/// Describes a delegate to a 3-arguments function returning a string.
	/// </summary>
	/// <param name="value1">the first parameter</param>
	/// <param name="value2">the second parameter</param>
	/// <param name="value3">the third parameter</param>
	/// <returns>the value returned by the function</returns>
	public delegate string ScalarFunction3Arg(string value1, string value2, string value3);
	/// <summary>
	/// Describes a delegate to a -1 argument function returning a string.
	/// </summary>
	/// <param name="instanceID">the instance ID</param>
	/// <returns>the value returned by the function</returns>
	public delegate string ScalarFunctionUnknown(string instanceID);
	/// <summary>
	/// Enumerates the possible logival operators in a multiple conditional filter.
	/// </summary>
	public enum ELogicalOperator
	{
		/// <summary>
		/// Not logical operator.
		/// </summary>
		Not = 0,
		/// <summary>
		/// AND logical operator.
		/// </summary>
		And = 1,
		/// <summary>
		/// OR logical operator.
		/// </summary>
		Or = 2,
	}
	/// <summary>
	/// Filter operators used in filter operations in views.
	/// </summary>
	public enum EFilterOperation
	{
		/// <summary>
		/// Equal operator.
		/// </summary>
		Equals = 0,
		/// <summary>
		/// Like operator for substring checks.
		/// </summary>
		Like = 1,
		/// <summary>
		/// Null value operator for null catch.
		/// </summary>
		Is = 2,
		/// <summary>
		/// Comparison: left less than right.
		/// </summary>
		LessThan = 3,
		/// <summary>
		/// Comparison: left less than or equal right.
		/// </summary>
		LessThanOrEqual = 4,
		/// <summary>
		/// Comparison: left greater than right.
		/// </summary>
		GreaterThan = 5,
		/// <summary>
		/// Comparison: left greater than or equal right.
		/// </summary>
		GreaterThanOrEqual = 6
	}
	/// <summary>
	/// Parameter for function arguments.
	/// </summary>
	public enum EFunctionArgument
	{
		/// <summary>
		/// Parameter from the context of the view.
		/// </summary>
		Variable = 0,
		/// <summary>
		/// Constant from literal string
		/// </summary>
		Constant = 1
	}
}
