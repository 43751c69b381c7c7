using System;

namespace LANNENEX.SQL
{
	/// <summary>
	/// Summary description for CSQLIndexColumnFinder.
	/// </summary>
	public class CSQLIndexColumnFinder
	{
		private string _byName = null;
		private CSQLColumn _byColumn = null;

		/// <summary>
		/// Find
		/// </summary>
		/// <param name="cmp"></param>
		/// <returns></returns>
		public bool Find(CSQLIndexColumn cmp)
		{
			return Compare(cmp);
		}

		/// <summary>
		/// Compare
		/// </summary>
		/// <param name="cmp"></param>
		/// <returns></returns>
		protected bool Compare(CSQLIndexColumn cmp)
		{
			// Entries with no column never match, which covers copies whose column could not be
			// found on the new table.
			if(cmp.Column == null)
			{
				return false;
			}

			// Matching by column object takes priority over matching by name.
			if (_byColumn != null)
			{
				return (_byColumn == cmp.Column);
			}

			if (_byName != null)
			{
				return (_byName.CompareTo(cmp.Column.Name) == 0);
			}

			// Both criteria are null only via the protected constructor or a null argument.
			throw new CSQLException(GetType().Name + ": no search criteria provided!");
		}

		/// <summary>
		/// Constructor
		/// </summary>
		protected CSQLIndexColumnFinder()
		{
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="columnName"></param>
		public CSQLIndexColumnFinder(string columnName)
		{
			_byName = columnName;
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="column"></param>
		public CSQLIndexColumnFinder(CSQLColumn column)
		{
			_byColumn = column;
		}
	}
}
