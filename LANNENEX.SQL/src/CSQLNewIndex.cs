using System.Collections.Generic;
using LANNENEX.Engine;

namespace LANNENEX.SQL
{
	/// <summary>
	/// Summary description for CSQLNewIndex.
	/// </summary>
	public class CSQLNewIndex : CSQLDDL
	{
		private CNewIndex _newIndex;
		private List<CSQLIndex> _newIndexes = new List<CSQLIndex>();
		
		/// <summary>
		/// GetSQL
		/// </summary>
		/// <returns></returns>
		public override string GetSQL()
		{
			string sql = string.Empty;

			foreach(CSQLIndex index in _newIndexes)
			{
				sql += Code.CreateIndex(index);
			}

			return sql;
		}

		/// <summary>
		/// Constructor
		/// </summary>
		private CSQLNewIndex()
			: base()
		{
		}
		
		/// <summary>
		/// CSQLNewIndex
		/// </summary>
		/// <param name="code"></param>
		/// <param name="model"></param>
		/// <param name="newIndex"></param>
		public CSQLNewIndex(ISQL code, CModel model, CNewIndex newIndex)
			: base(code, model, newIndex.Entity.Name)
		{
			_newIndex = newIndex;

			// Every index on the entity in the change record is treated as new.
			foreach(CIndex index in _newIndex.Entity.Indexes)
			{
				// Columns come from the base constructor's load of the table. An index on a
				// missing column throws.
				CSQLIndex sqlIndex = new CSQLIndex(Model, this, index);
				Indexes.Add(sqlIndex);
				_newIndexes.Add(sqlIndex);
			}
		}
	}
}
