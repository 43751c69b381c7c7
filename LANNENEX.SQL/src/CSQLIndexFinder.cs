using System;

namespace LANNENEX.SQL
{
	/// <summary>
	/// Summary description for CSQLIndexFinder.
	/// </summary>
	public class CSQLIndexFinder
	{
		private CSQLColumn _byColumn = null;
		private string _indexName = null;

		/// <summary>
		/// Find
		/// </summary>
		/// <param name="cmp"></param>
		/// <returns></returns>
		public bool Find(CSQLIndex cmp)
		{
			if (_byColumn != null)
			{
				// A column match is by name, not identity, so it also works for copies on another
				// table.
				return (cmp.IndexColumns.Find(new CSQLIndexColumnFinder(_byColumn.Name).Find) != null);
			}

			if (_indexName != null)
			{
				return (cmp.Name.CompareTo(_indexName) == 0);
			}

			// With no criteria, no index matches.
			return false;
		}

		/// <summary>
		/// Constructor
		/// </summary>
		protected CSQLIndexFinder()
			: base()
		{
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="column"></param>
		public CSQLIndexFinder(CSQLColumn column)
		{
			_byColumn = column;
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="indexName"></param>
		public CSQLIndexFinder(string indexName)
		{
			_indexName = indexName;
		}
	}
}
