using System;

namespace LANNENEX.SQL
{
	/// <summary>
	/// Summary description for CSQLException.
	/// </summary>
	public class CSQLException : Exception
	{
		/// <summary>
		/// Constructor
		/// </summary>
		public CSQLException ()
			: base()
		{
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="message"></param>
		public CSQLException (string message)
			: base(message)
		{
		}
	}
}
