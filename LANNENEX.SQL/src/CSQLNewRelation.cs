/*
 * Builds DDL for a new relation. A relation implemented as its own table becomes a table creation
 * with all its objects. Otherwise the table of the entity on the FK side is loaded and one FK
 * column is added, and GetSQL emits only that column and its objects.
 */
using LANNENEX.Engine;

namespace LANNENEX.SQL
{
	/// <summary>
	/// Summary description for CSQLNewRelation.
	/// </summary>
	public class CSQLNewRelation : CSQLDDL
	{
		private CNewRelation _newRelation;
		private CSQLColumn _newColumn = null;
		
		/// <summary>
		/// GetSQL
		/// </summary>
		/// <returns></returns>
		public override string GetSQL()
		{
			string sql = string.Empty;

			// _newColumn stays null exactly when the constructor took the own-table path.
			if (_newColumn == null)
			{
				sql += Code.CreateTable(this);
				sql += CreateAllObjects();
			}
			else
			{
				sql += Code.AddColumn(_newColumn);
				sql += CreateColumnObjects(_newColumn);
			}

			return sql;
		}

		/// <summary>
		/// Constructor
		/// </summary>
		private CSQLNewRelation()
			: base()
		{
		}

		/// <summary>
		/// CSQLNewRelation
		/// </summary>
		/// <param name="code"></param>
		/// <param name="model"></param>
		/// <param name="newRelation"></param>
		public CSQLNewRelation(ISQL code, CModel model, CNewRelation newRelation)
			: base(code, model)
		{
			_newRelation = newRelation;

			if (CSQLForeignKey.RelationImplementsTable(newRelation.Relation))
			{
				InitUsingRelation(_newRelation.Relation);
			}
			else
			{
				InitUsingEntity(Model.Snapshot.Entities.Find(new CModelFinder(CSQLForeignKey.GetNodeImplementingFK(_newRelation.Relation).EntityName).FindEntity));
				_newColumn = new CSQLColumn(Model, this, _newRelation.Relation);
				Columns.Add(_newColumn);
			}
		}
	}
}
