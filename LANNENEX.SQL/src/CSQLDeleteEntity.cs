/*
 * Builds the DDL that drops a deleted entity's table.
 */
using LANNENEX.Engine;

namespace LANNENEX.SQL
{
	/// <summary>Klasse die den Drop DDL  (Drop-Table) repräsentiert.</summary>
	public class CSQLDeleteEntity : CSQLDDL
	{
		private CDeleteEntity _deleteEntity;

		private CSQLDeleteEntity()
		{
		}

		public CSQLDeleteEntity(ISQL code, CModel model, CDeleteEntity deleteEntity)
			: base(code, model, deleteEntity.EntityName)
		{
			_deleteEntity = deleteEntity;
		}
		#region DDL Members

		public override string GetSQL ()
		{
			string sql = string.Empty;
			// The table's dependent objects are dropped first, and the table drop comes after them
			// in the script.
			sql += DropAllObjects();
			sql += Code.DropTable(this);
			return sql;
		}

		#endregion
	}
}
