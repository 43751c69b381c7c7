using LANNENEX.Engine;

namespace LANNENEX.SQL
{
	/// <summary>
	/// Summary description for CSQLNewEntity.
	/// </summary>
	public class CSQLNewEntity : CSQLDDL
	{
		private CNewEntity _newEntity;
		
		/// <summary>
		/// GetSQL
		/// </summary>
		/// <returns></returns>
		public override string GetSQL()
		{
			string sql = string.Empty;

			// The table is created first, then every object that depends on it.
			sql += Code.CreateTable(this);
			sql += CreateAllObjects();

			return sql;
		}

		/// <summary>
		/// Constructor
		/// </summary>
		private CSQLNewEntity()
			: base()
		{
		}

		/// <summary>
		/// CSQLNewEntity
		/// </summary>
		/// <param name="code"></param>
		/// <param name="model"></param>
		/// <param name="newEntity"></param>
		public CSQLNewEntity(ISQL code, CModel model, CNewEntity newEntity)
			: base(code, model, newEntity.Entity)
		{
			_newEntity = newEntity;
		}
	}
}
