using LANNENEX.Engine;

namespace LANNENEX.SQL
{
	/// <summary>
	/// Summary description for CSQLIndexColumn.
	/// </summary>
	public class CSQLIndexColumn
	{
		private CSQLColumn _column;
		private EColumnSortOrder _order;

		public CSQLColumn Column { get { return _column; } }
		public EColumnSortOrder Order { get { return _order; } }

		/// <summary>
		/// Constructor
		/// </summary>
		protected CSQLIndexColumn()
			: base()
		{
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="column"></param>
		/// <param name="copyFrom"></param>
		public CSQLIndexColumn(CSQLColumn column, CSQLIndexColumn copyFrom)
		{
			_column = column;
			// Only the sort order is copied. The column is supplied by the caller, usually from a
			// different table.
			_order = copyFrom.Order;
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="column"></param>
		/// <param name="order"></param>
		public CSQLIndexColumn(CSQLColumn column, EColumnSortOrder order)
		{
			_column = column;
			_order = order;
		}
	}
}
