/*
 * Builds the DDL that removes a relation. If the relation is implemented as its own table, the
 * base is set up from the relation. Otherwise it is set up from the entity that holds the foreign
 * key, and that entity's foreign key column is found.
 */
using LANNENEX.Engine;

namespace LANNENEX.SQL
{
	/// <summary> Klasse die den Drop Tabelle oder Drop Spalte DDL  (Drop-Table/ DropColumn) repräsentiert.</summary>
	public class CSQLDeleteRelation : CSQLDDL
	{
		private CDeleteRelation _deleteRelation;
		private CSQLColumn _deleteColumn;

		private CSQLDeleteRelation()
		{
		}

		public CSQLDeleteRelation(ISQL code, CModel model, CDeleteRelation deleteRelation)
			: base(code, model)
		{
			_deleteRelation = deleteRelation;
			
			CRelation relation = Model.Snapshot.Relations.Find(new CModelFinder(_deleteRelation.RelationName).FindRelation);
			if(relation == null)
				throw new CSQLException(GetType().Name + ": relation '" + _deleteRelation.RelationName + "' not found!");
			
			if(CSQLForeignKey.RelationImplementsTable(relation))
				InitUsingRelation(relation);
			else
			{
				InitUsingEntity(Model.Snapshot.Entities.Find(new CModelFinder(CSQLForeignKey.GetNodeImplementingFK(relation).EntityName).FindEntity));
				// Matches only r-type columns named after the primary-key side node, compared
				// case-sensitively.
				_deleteColumn = Columns.Find(new CSQLColumnFinder(CSQLForeignKey.GetNodeImplementingPK(relation).Name).FindFK);
				if(_deleteColumn == null)
					throw new CSQLException(GetType().Name + ": foreign key column '" + CSQLForeignKey.GetNodeImplementingFK(relation).Name + "' not found in table '" + Name + "'!");
			}
		}

		#region DDL Members

		public override string GetSQL ()
		{
			string sql = string.Empty;

			// A found column means the foreign key column path. Otherwise the table is dropped
			// only when IsFK holds, and an empty string is returned if it does not.
			if(_deleteColumn != null) // drop column
			{
				sql += DropColumnObjects(_deleteColumn);
				sql += Code.DropColumn(_deleteColumn);
			}
			else if(IsFK) // delete Lookup Table
			{
				sql += DropAllObjects();
				sql += Code.DropTable(this);
			}
			
			return sql;
		}

		#endregion
	}
}
