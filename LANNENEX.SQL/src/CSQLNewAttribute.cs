/*
 * Builds DDL for new attributes. The constructor turns every attribute of the new attribute's
 * entity into a column on a table named after that entity, and GetSQL emits an add-column
 * statement followed by the column's objects for each one, in attribute order.
 */
using System.Collections.Generic;
using LANNENEX.Engine;

namespace LANNENEX.SQL
{
	/// <summary>
	/// Summary description for CSQLNewAttribute.
	/// </summary>
	public class CSQLNewAttribute : CSQLDDL
	{
		private CNewAttribute _newAttribute;
		private List<CSQLColumn> _newColumns = new List<CSQLColumn>();
		
		/// <summary>
		/// GetSQL
		/// </summary>
		/// <returns></returns>
		public override string GetSQL()
		{
			string sql = string.Empty;

			foreach(CSQLColumn column in _newColumns)
			{
				sql += Code.AddColumn(column);
				sql += CreateColumnObjects(column);
			}

			return sql;
		}

		/// <summary>
		/// Constructor
		/// </summary>
		private CSQLNewAttribute()
			: base()
		{
		}
		
		/// <summary>
		/// CSQLNewAttribute
		/// </summary>
		/// <param name="code"></param>
		/// <param name="model"></param>
		/// <param name="newAttribute"></param>
		public CSQLNewAttribute(ISQL code, CModel model, CNewAttribute newAttribute)
			: base(code, model, newAttribute.Entity.Name)
		{
			_newAttribute = newAttribute;
			
			foreach(CAttribute attribute in _newAttribute.Entity.Attributes)
			{
				CSQLColumn column = new CSQLColumn(Model, this, attribute);
				// The column is also added to Columns so the table itself lists the new columns,
				// while _newColumns limits the output to them.
				Columns.Add(column);
				_newColumns.Add(column);
			}
		}
	}
}
