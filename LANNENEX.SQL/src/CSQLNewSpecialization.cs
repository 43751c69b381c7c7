using LANNENEX.Engine;

namespace LANNENEX.SQL
{
	/// <summary>
	/// Summary description for CSQLNewSpecialization.
	/// </summary>
	public class CSQLNewSpecialization : CSQLDDL
	{
		private CNewSpecialization _newSpecialization;
		private CSQLColumn _newColumn;
		
		/// <summary>
		/// GetSQL
		/// </summary>
		/// <returns></returns>
		public override string GetSQL()
		{
			string sql = string.Empty;

			sql += Code.AddColumn(_newColumn);
			sql += CreateColumnObjects(_newColumn);

			return sql;
		}

		/// <summary>
		/// Constructor
		/// </summary>
		private CSQLNewSpecialization()
			: base()
		{
		}

		/// <summary>
		/// CSQLNewSpecialization
		/// </summary>
		/// <param name="code"></param>
		/// <param name="model"></param>
		/// <param name="newSpecialization"></param>
		public CSQLNewSpecialization(ISQL code, CModel model, CNewSpecialization newSpecialization)
			: base(code, model)
		{
			_newSpecialization = newSpecialization;

			// The parent key column always goes into the sub entity's table.
			InitUsingEntity(Model.Snapshot.Entities.Find(new CModelFinder(_newSpecialization.Specialization.SubEntity).FindEntity));
			// The column is not added to Columns, unlike new relation columns.
			_newColumn = new CSQLColumn(Model, this, _newSpecialization.Specialization);
		}
	}
}
