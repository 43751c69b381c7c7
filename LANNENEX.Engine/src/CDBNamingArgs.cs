using System;

namespace LANNENEX.Engine
{
	/// <summary>CDBNamingArgs provides a structured way to refer to database naming arguments.
	/// </summary>
	public class CDBNamingArgs
	{
		#region Model prefix naming convention

		private string m_modelPrefix = string.Empty;

		public string ModelPrefix
		{
			get { return m_modelPrefix; }
			set { m_modelPrefix = value; }
		}

		#endregion

		#region Entity table naming convention

		private string m_entity = string.Empty;

		public string Entity
		{
			get { return m_entity; }
			set { m_entity = value; }
		}

		#endregion

		#region Attribute column naming convention

		private string m_attribute = string.Empty;

		public string Attribute
		{
			get { return m_attribute; }
			set { m_attribute = value; }
		}

		#endregion

		#region Relation table naming convention

		private string m_relation = string.Empty;

		public string Relation
		{
			get { return m_relation; }
			set { m_relation = value; }
		}

		#endregion

		#region Foreign key column convention

		private string m_pknode = string.Empty;
		
		public string PkNode
		{
			get { return m_pknode; }
			set { m_pknode = value; }
		}

		private bool m_id;

		public bool Id
		{
			get { return m_id; }
			set { m_id = value; }
		}

		#endregion

		#region Index naming convention

		private string m_index = string.Empty;

		public string Index
		{
			get { return m_index; }
			set { m_index = value; }
		}

		#endregion

		#region Delete operations

		/// <summary>True or false depending on whether we are dropping tables or just to delete
		/// all of the existing records
		/// </summary>
		public bool TableDelete
		{
			get { return m_tableDelete; }
			set { m_tableDelete = value; }
		}

		/// <summary>True or false depending on whether we are dropping table columns or just to delete
		/// indiviaul rows
		/// </summary>
		public bool ColumnDelete
		{
			get { return m_columnDelete; }
			set { m_columnDelete = value; }
		}

		private bool m_tableDelete;
		private bool m_columnDelete;

		#endregion

		#region View operations

		/// <summary>The name of the view, if any
		/// </summary>
		public string View
		{
			get { return m_view; }
			set { m_view = value; }
		}

		private string m_view = string.Empty;

		#endregion

		#region Utility functions
		
		/// <summary>
		/// Test to see what we have been asked to drop
		/// </summary>
		public bool IsTable()
		{
			// True when either an entity name or a relation name is set.
			return IsEntityTable() || IsRelationTable();
		}

		/// <summary>
		/// Test to see what we have been asked to drop
		/// </summary>
		public bool IsIndex()
		{
			return !string.IsNullOrEmpty(Index);
		}
		
		/// <summary>
		/// Test to see what we have been asked to drop
		/// </summary>
		public bool IsView()
		{
			return !string.IsNullOrEmpty(View);
		}
		
		/// <summary>
		/// Test to see what we have been asked to drop
		/// </summary>
		public bool IsEntityTable()
		{
			return !string.IsNullOrEmpty(Entity);
		}
		
		/// <summary>
		/// Test to see what we have been asked to drop
		/// </summary>
		public bool IsRelationTable()
		{
			return !string.IsNullOrEmpty(Relation);
		}
		
		/// <summary>
		/// Test to see what we have been asked to drop
		/// </summary>
		public bool IsIdColumn()
		{
			// Needs Id set. The five-argument constructor also sets Attribute to the column
			// name whenever Id is true.
			return Id;
		}
		
		/// <summary>
		/// Test to see what we have been asked to drop
		/// </summary>
		public bool IsAttributeColumn()
		{
			// A plain attribute column: a name is set but it is not the id column.
			return !Id && !string.IsNullOrEmpty(Attribute);
		}
		
		/// <summary>
		/// Test to see what we have been asked to drop
		/// </summary>
		public bool IsForeginKeyColumn()
		{
			return !string.IsNullOrEmpty(PkNode);
		}

		#endregion
	
		/// <summary>Default construct, allows the properties to be used as fields.
		/// </summary>
		public CDBNamingArgs()
		{
		}

		/// <summary>Construct from standard args.
		/// </summary>
		public CDBNamingArgs(string modelPrefix, string tableType, string tableName, string columnType, string columnName)
		{
			// Type codes: tableType "u" means entity and "r" means relation. columnType "id" means
			// id, "u" means attribute and "r" or "p" (a specialization's link) means foreign key.
			// Any other code leaves the matching field empty.
			ModelPrefix = modelPrefix;
			// Each CompareTo call below throws if its string argument is null.
			Id = columnType.CompareTo("id") == 0;
			Entity = tableType.CompareTo("u") == 0 ? tableName : string.Empty;
			Relation = tableType.CompareTo("r") == 0 ? tableName : string.Empty;
			// Example: ("p", "u", "Person", "u", "Age") gives Entity "Person", Attribute "Age", Id
			// false, Relation and PkNode empty.
			Attribute = Id || columnType.CompareTo("u") == 0 ? columnName : string.Empty;
			PkNode = columnType.CompareTo("r") == 0 || columnType.CompareTo("p") == 0 ? columnName : string.Empty;
		}
	}
}
