/*
 * Represents one index of a table as an ordered list of table columns, a uniqueness flag and a
 * name. It is built either by copying another index onto a table or by resolving a model CIndex
 * against the table's columns. The MakeName overloads build the database name from the model
 * prefix, table type, a table name and an index name through the model's naming rules, so callers
 * can ask for names after a table or index rename. NewName recomputes the name when a column is
 * renamed, but only for indexes whose name equals the concatenation of their column names.
 */
using System;
using System.Collections.Generic;
using LANNENEX.Engine;

namespace LANNENEX.SQL
{
	/// <summary>
	/// Summary description for CSQLIndex.
	/// </summary>
	public class CSQLIndex
	{
		private CModel _model;
		private CSQLTable _table;
		private string _name = string.Empty;
		private bool _unique;
		private List<CSQLIndexColumn> _indexColumns = new List<CSQLIndexColumn>();

		public CModel Model { get { return _model; } }
		public CSQLTable Table { get { return _table; } }
		public string Name { get { return _name; } set { _name = value; } }
		public bool Unique { get { return _unique; } }
		public List<CSQLIndexColumn> IndexColumns { get { return _indexColumns; } }
		
		/// <summary>
		/// MakeName
		/// </summary>
		/// <returns></returns>
		public string MakeName()
		{
			return Model.Naming.DbNaming.IndexName(Model.ModelInfo.Prefix, Table.Type, Table.Name, Name);
		}
		
		/// <summary>
		/// MakeName
		/// </summary>
		/// <param name="newTableName"></param>
		/// <returns></returns>
		public string MakeName(string newTableName)
		{
			return Model.Naming.DbNaming.IndexName(Model.ModelInfo.Prefix, Table.Type, newTableName, Name);
		}
		
		/// <summary>
		/// MakeName
		/// </summary>
		/// <returns></returns>
		public string MakeName(string newTableName, string newName)
		{
			return Model.Naming.DbNaming.IndexName(Model.ModelInfo.Prefix, Table.Type, newTableName, newName);
		}

		/// <summary>
		/// NewName
		/// </summary>
		/// <param name="columnName"></param>
		/// <param name="newColumnName"></param>
		/// <returns></returns>
		public string NewName(string columnName, string newColumnName)
		{
			// Example: with columns A and B and name "AB", NewName("B", "C") returns "AC"; with
			// name "IX" the index is not auto-named and "IX" comes back unchanged.
			if (!IsAutoNamed())
			{
				return Name;
			}

			string name = string.Empty;
			foreach(CSQLIndexColumn indexColumn in IndexColumns)
			{
				if (indexColumn.Column.Name.CompareTo(columnName) == 0)
				{
					name += newColumnName;
				}
				else
				{
					name += indexColumn.Column.Name;
				}
			}
			return name;
		}

		/// <summary>
		/// IsAutoNamed
		/// </summary>
		/// <returns></returns>
		private bool IsAutoNamed()
		{
			// An index counts as auto-named when its name equals its column names joined in index
			// order with no separator.
			string name = string.Empty;
			foreach(CSQLIndexColumn indexColumn in IndexColumns)
			{
				name += indexColumn.Column.Name;
			}
			
			return name.CompareTo(Name) == 0;
		}

		/// <summary>
		/// GetColumn
		/// </summary>
		/// <param name="columnName"></param>
		/// <returns></returns>
		public CSQLIndexColumn GetColumn(string columnName)
		{
			return IndexColumns.Find(new CSQLIndexColumnFinder(columnName).Find);
		}

		/// <summary>
		/// Constructor
		/// </summary>
		protected CSQLIndex()
			: base()
		{
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="table"></param>
		/// <param name="copyFrom"></param>
		public CSQLIndex(CSQLTable table, CSQLIndex copyFrom)
		{
			_model = copyFrom.Model;
			_table = table;
			_name = copyFrom.Name;
			_unique = copyFrom.Unique;

			foreach(CSQLIndexColumn indexColumn in copyFrom.IndexColumns)
			{
				// Each copied column is replaced by the matching column of the target table, found
				// by CSQLColumnFinder from the source column, so the copy refers to the new
				// table's columns while keeping the sort order.
				_indexColumns.Add(new CSQLIndexColumn(_table.Columns.Find(new CSQLColumnFinder(indexColumn.Column).Find), indexColumn));
			}
		}

		/// <summary>
		/// CSQLIndex
		/// </summary>
		/// <param name="model"></param>
		/// <param name="table"></param>
		/// <param name="index"></param>
		public CSQLIndex(CModel model, CSQLTable table, CIndex index)
		{
			_model = model;
			_table = table;
			_name = index.Name;
			_unique = index.MustBeUnique;
			CSQLColumn column;

			foreach(CIndexColumn indexColumn in index.Columns)
			{
				// Deleted index columns are skipped. A column is resolved by attribute name, else
				// by FK name for relation columns, else by parent for specialization columns; a
				// column matching none of these stays null and throws.
				if (!indexColumn.Deleted)
				{
					column = null;
					if (indexColumn.AttributeName != null)
					{
						column = _table.Columns.Find(new CSQLColumnFinder(indexColumn.AttributeName).Find);
					}
					else if(indexColumn.RelationName != null)
					{
						column = _table.Columns.Find(new CSQLColumnFinder(indexColumn.FkName).FindFK);
					}
					else if(indexColumn.SpecializationName != null)
					{
						column = _table.Columns.Find(new CSQLColumnFinder(indexColumn.FkName).FindParent);
					}
					
					if (column == null)
					{
						throw new CSQLException(GetType().Name + ": indexed column '" + indexColumn.Name() + "' not found in table '" + _table.Name + "'!");
					}

					IndexColumns.Add(new CSQLIndexColumn(column, indexColumn.OrderBy));
				}
			}

			// An index whose columns are all deleted is rejected.
			if (IndexColumns.Count == 0)
			{
				throw new CSQLException(GetType().Name + ": index '" + Name + "' has no columns!");
			}
		}
	}
}
