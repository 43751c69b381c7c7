/*
 * Declares an exception type derived from CModelException whose three constructors pass the
 * message and inner exception straight to the base class.
 */
using System;

namespace LANNENEX.Engine
{
	public class CChangeNotAddedException : CModelException
	{
		public CChangeNotAddedException()
			: base()
		{
		}

		public CChangeNotAddedException(string message)
			: base(message)
		{
		}

		public CChangeNotAddedException(string message, Exception innerException) : base(message, innerException)
		{
		}
    }
}
