/*
 * Exception hierarchy for instance and expression errors; each class only forwards an optional
 * message to its base. CModelInstanceException covers the instance-rule, function and expression
 * errors. CExpressionException and CFunctionException each narrow to their own subtypes.
 * CRecursionException sits directly under CModelException instead, so a catch of
 * CModelInstanceException does not catch it.
 */
namespace LANNENEX.Engine
{
	#region exceptions
	public class CModelInstanceException : CModelException
	{
		// methods
		public CModelInstanceException() 
		{
		}
		public CModelInstanceException(string message) : base(message)
		{
		}
	}
	/// <summary>
	/// The five instance-rule exceptions, from here through CInstanceInvalidDataTypeException,
	/// derive straight from CModelInstanceException and carry no data beyond the message.
	/// </summary>
	public class CInstanceMustExistException : CModelInstanceException
	{
		// methods
		public CInstanceMustExistException() 
		{
		}
		public CInstanceMustExistException(string message) : base(message)
		{
		}
	}
	public class CInstanceMustBeUniqueException : CModelInstanceException
	{
		// methods
		public CInstanceMustBeUniqueException() 
		{
		}
		public CInstanceMustBeUniqueException(string message) : base(message)
		{
		}
	}
	public class CInstanceCardinalityException : CModelInstanceException
	{
		// methods
		public CInstanceCardinalityException() 
		{
		}
		public CInstanceCardinalityException(string message) : base(message)
		{
		}
	}

	public class CInstanceSpecializedException : CModelInstanceException
	{
		// methods
		public CInstanceSpecializedException() 
		{
		}
		public CInstanceSpecializedException(string message) : base(message)
		{
		}
	}
	public class CInstanceInvalidDataTypeException : CModelInstanceException
	{
		// methods
		public CInstanceInvalidDataTypeException() 
		{
		}
		public CInstanceInvalidDataTypeException(string message) : base(message)
		{
		}
	}

	/// <summary>
	/// Summary description for CFunctionException.
	/// </summary>
	public class CFunctionException : CModelInstanceException
	{
		// methods
		public CFunctionException()
		{
		}
		public CFunctionException(string message) : base(message)
		{
		}
	}

	/// <summary>
	/// Parent of the data-type mismatch, undefined-constant, sort-by, value-set and
	/// invalid-statement exceptions, so a single catch of this type handles all five.
	/// </summary>
	public class CExpressionException : CModelInstanceException
	{
		// methods
		public CExpressionException()
		{
		}
		public CExpressionException(string message) : base(message)
		{
		}
	}

	public class CExpressionDataTypeMismatchException : CExpressionException
	{
		// methods
		public CExpressionDataTypeMismatchException()
		{
		}
		public CExpressionDataTypeMismatchException(string message) : base(message)
		{
		}
	}

	public class CUndefinedConstantException : CExpressionException
	{
		// methods
		public CUndefinedConstantException()
		{
		}
		public CUndefinedConstantException(string message) : base(message)
		{
		}
	}

	/// <summary>
	/// Derives from CFunctionException, not CExpressionException, so a catch of
	/// CExpressionException does not intercept it.
	/// </summary>
	public class CUndefinedScalarFunctionException : CFunctionException
	{
		// methods
		public CUndefinedScalarFunctionException()
		{
		}
		public CUndefinedScalarFunctionException(string message) : base(message)
		{
		}
	}

	public class CSortByIllegalDataTypeException : CExpressionException
	{
		// methods
		public CSortByIllegalDataTypeException()
		{
		}
		public CSortByIllegalDataTypeException(string message) : base(message)
		{
		}
	}

	public class CValueSetOutOfRangeException : CExpressionException
	{
		// methods
		public CValueSetOutOfRangeException()
		{
		}
		public CValueSetOutOfRangeException(string message) : base(message)
		{
		}
	}
	public class CInvalidStatementException : CExpressionException
	{
		// methods
		public CInvalidStatementException()
		{
		}
		public CInvalidStatementException(string message) : base(message)
		{
		}
	}

	/// <summary>
	/// Summary description for CRecursionException.
	/// </summary>
	public class CRecursionException : CModelException
	{
		// methods
		public CRecursionException()
		{
		}
		public CRecursionException(string message) : base(message)
		{
		}
	}
	#endregion
}
