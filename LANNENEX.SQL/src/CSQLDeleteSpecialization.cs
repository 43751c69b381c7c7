/*
 * Builds the DDL that removes a specialization by dropping the parent-reference column from the
 * sub-entity's table. The constructor looks the specialization up in the model snapshot, loads the
 * sub-entity's table and finds the column, throwing if either is missing. GetSQL then drops that
 * column's dependent objects before the column.
 */
using LANNENEX.Engine;

namespace LANNENEX.SQL
{
	/// <summary>Klasse die den Drop Tabelle oder Drop Spalte DDL  (Drop-Table/ DropColumn) repräsentiert.</summary>
	public class CSQLDeleteSpecialization : CSQLDDL
	{
		private CDeleteSpecialization _deleteSpecialization;
		private CSQLColumn _deleteColumn;

		private CSQLDeleteSpecialization()
		{
		}

		public CSQLDeleteSpecialization(ISQL code, CModel model, CDeleteSpecialization deleteSpecialization)
			: base(code, model)
		{
			_deleteSpecialization = deleteSpecialization;
			
			CSpecialization specialization = Model.Snapshot.Specializations.Find(new CModelFinder(deleteSpecialization.SpecializationName).FindSpecialization);
			if(specialization == null)
				throw new CSQLException(GetType().Name + ": specialization '" + deleteSpecialization.SpecializationName + "' not found in model!");

			InitUsingEntity(Model.Snapshot.Entities.Find(new CModelFinder(specialization.SubEntity).FindEntity));
			// FindParent matches only p-type columns whose name equals the super entity name
			// exactly, which is how the specialization column constructor names them.
			_deleteColumn = Columns.Find(new CSQLColumnFinder(specialization.SuperEntity).FindParent);
			if(_deleteColumn == null)
				throw new CSQLException(GetType().Name + ": reference column '" + specialization.SuperEntity + "' not fount in table '" + Name + "'!");
		}

		#region DDL Members

		public override string GetSQL ()
		{
			string sql = string.Empty;

			// delete column
			sql += DropColumnObjects(_deleteColumn);
			sql += Code.DropColumn(_deleteColumn);
			
			return sql;
		}

		#endregion
	}
}
