/*
 * Names one side of a join condition, a column on either a table or a view, and builds SQL names
 * for the object and the column. Both naming methods check the table side first and throw
 * CSQLException when neither side was set. A view column is named by its Name as it stands, while
 * a table column uses its own MakeName.
 */
namespace LANNENEX.SQL
{
	/// <summary>
	/// Summary description for CSQLKey.
	/// </summary>
	public class CSQLKey
	{
		/// <summary>
		/// Each constructor sets only one pair, either table and column or view and view column.
		/// </summary>
		private CSQLTable _table;
		private CSQLColumn _tableColumn;
		private CSQLView _view;
		private CSQLViewColumn _viewColumn;

		public CSQLTable Table { get { return _table; } }
		public CSQLColumn TableColumn { get { return _tableColumn; } }
		public CSQLView View { get { return _view; } }
		public CSQLViewColumn ViewColumn { get { return _viewColumn; } }

		/// <summary>
		/// MakeName
		/// </summary>
		/// <returns></returns>
		public string MakeName()
		{
			if(_table != null)
			{
				return _table.MakeName();
			}

			if(_view != null)
			{
				return _view.MakeName();
			}

			throw new CSQLException(GetType().Name + ": Cannot generated SQL name for missing object!");
		}

		/// <summary>
		/// MakeColumnName
		/// </summary>
		/// <returns></returns>
		public string MakeColumnName()
		{
			if(_tableColumn != null)
			{
				return _tableColumn.MakeName();
			}

			if(_viewColumn != null)
			{
				return _viewColumn.Name;
			}

			throw new CSQLException(GetType().Name + ": Cannot generated SQL name for missing object!");
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="table"></param>
		/// <param name="column"></param>
		public CSQLKey(CSQLTable table, CSQLColumn column)
			: base()
		{
			_table = table;
			_tableColumn = column;
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="view"></param>
		/// <param name="viewColumn"></param>
		public CSQLKey(CSQLView view, CSQLViewColumn viewColumn)
			: base()
		{
			_view = view;
			_viewColumn = viewColumn;
		}
	}
}
