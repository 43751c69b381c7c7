using System;

namespace LANNENEX.SQL
{
	/// <summary>
	/// Summary description for CSQLJoinFinder.
	/// </summary>
	public class CSQLJoinFinder
	{
		/// <summary>
		/// The default empty name means the parameterless finder matches only joins with an empty
		/// name.
		/// </summary>
		private string _byName = string.Empty;
		
		/// <summary>
		/// Find
		/// </summary>
		/// <param name="join"></param>
		/// <returns></returns>
		public bool Find(CSQLJoin join)
		{
			return (join.Name.CompareTo(_byName) == 0);
		}

		/// <summary>
		/// FindNoCase
		/// </summary>
		/// <param name="join"></param>
		/// <returns></returns>
		public bool FindNoCase(CSQLJoin join)
		{
			// The case-insensitive match uses the current culture's lowercasing.
			return (join.Name.ToLower().CompareTo(_byName.ToLower()) == 0);
		}
	
		/// <summary>
		/// FindFrom
		/// </summary>
		/// <param name="join"></param>
		/// <returns></returns>
		public bool FindFrom(CSQLJoin join)
		{
			// Matches any join marked as the from join. List.Find returns the first one.
			return (join.IsFrom);
		}
		
		/// <summary>
		/// Constructor
		/// </summary>
		public CSQLJoinFinder()
		{
		}
		
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="byName"></param>
		public CSQLJoinFinder(string byName)
		{
			_byName = byName;
		}
	}
}
