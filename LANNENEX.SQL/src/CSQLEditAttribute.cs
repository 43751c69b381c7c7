using System;
using LANNENEX.Engine;
using System.Collections.Generic;

namespace LANNENEX.SQL
{
	/// <summary>Klasse für den Alter Table DDL (Drop-/Add-Column) repräsentiert.</summary>
	public class CSQLEditAttribute : CSQLDDL
	{
		List<CSQLColumn> _changedColumns = new List<CSQLColumn>();
		private CEditAttribute _editAttribute;

		public CSQLEditAttribute()
		{
		}

		public CSQLEditAttribute(ISQL code, CModel model, CEditAttribute editAttribute)
			:base(code, model, editAttribute.Entity.Name)
		{
			_editAttribute = editAttribute;
			foreach(CAttribute attribute in editAttribute.Entity.Attributes)
			{
				// Every attribute of the edited entity is compared, not just the one that changed.
				_changedColumns.Add(new CSQLColumn(Model, this, attribute));
			}
		}

		#region DDL Members

		public override string GetSQL ()
		{
			string sql = string.Empty;
			CSQLColumn col2;
			foreach(CSQLColumn col1 in _changedColumns)
			{
				col2 = FindColumn(col1);
				if(col2 == null)
					throw new CSQLException(GetType().Name + ": column '" + col1.Name + "' missing in table '" + Name + "'!");

				// Only type, size, scale and nullability force a column change; uniqueness,
				// default and check differences are handled by AlterConstraints.
				if(!EqualProperties(col2, col1))
				{
					sql += DropColumnObjects(col2); // drop external objects
					// Growing an nvarchar with unchanged nullability is sent as a resize; every
					// other change is sent as an alter.
					if(IncreaseTextSize(col2, col1))
						sql += Code.ResizeColumn(col1); // change column
					else
						sql += Code.AlterColumn(col1); // change column (cannot be changed - but SQL Server Dropping & Altering this kind of props automatically)
					sql += CreateColumnObjects(col1); // add external objects
				}
				else // keep column - drop/add constraints only
					sql += AlterConstraints(col2, col1);
			}

			// An empty script is replaced by a comment so the output is never empty.
			if(sql == string.Empty)
				sql += Code.Comment("DATABASE MODEL REQUIRES NO CHANGES!");
			
			return sql; // DDL
		}

		/// <summary> Prüft ob genau dieselben Attribute (relevant für Persistierung) wie bei der Kolonne aus der Datenbank gesetzt sind.</summary>
		protected bool EqualProperties(CSQLColumn col1, CSQLColumn col2)
		{
			if(col1.DataType.CompareTo(col2.DataType) == 0 &&
				(col1.DataSize != null ? 
					(col2.DataSize != null ? col1.DataSize.GetValueOrDefault() == col2.DataSize.GetValueOrDefault() && col1.DataSize.HasValue == col2.DataSize.HasValue : false) :
					col2.DataSize == null)
				&&
				(col1.DataScale != null ? 
					(col2.DataScale != null ? col1.DataScale.GetValueOrDefault() == col2.DataScale.GetValueOrDefault() && col1.DataScale.HasValue == col2.DataScale.HasValue : false) :
					col2.DataScale == null)
				&&
				col1.Nullable == col2.Nullable)
				return true;
			
			return false;
		}

		protected bool IncreaseTextSize(CSQLColumn col1, CSQLColumn col2)
		{
			// A missing current size counts as growable; e.g. size 50 to 100 resizes, 100 to 50
			// does not.
			if(col1.DataType == "nvarchar" && col2.DataType == "nvarchar" && col1.Nullable == col2.Nullable && col2.DataSize != null)
				return col1.DataSize == null || col2.DataSize > col1.DataSize;
			
			return false;
		}
		
		protected string AlterConstraints(CSQLColumn curColumn, CSQLColumn changedColumn)
		{
			string sql = string.Empty;
			sql += Code.DropConstraints(curColumn); // drop attribute constraints
			sql += CreateColumnObjects(changedColumn); // add external objects
			return sql;
		}
		
		/// <summary> Selektiert die geänderte Kolonne in der Colonnen-Liste der Tabelle</summary>
		protected CSQLColumn FindColumn(CSQLColumn changedColumn)
		{
			foreach(CSQLColumn col in Columns)
			{
				if(changedColumn.Type.CompareTo(col.Type) == 0 && changedColumn.Name.CompareTo(col.Name) == 0)
					return col;
			}
			
			return null;
		}

		#endregion
	}
}
