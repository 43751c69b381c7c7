/*
 * Two message-only subclasses of CModelException, so callers can catch CModelEvolutionException
 * and CChangeHasNoEffectException separately.
 */
namespace LANNENEX.Engine
{
	public class CModelEvolutionException : CModelException
	{
		// methods
		public CModelEvolutionException() 
		{
		}
		public CModelEvolutionException(string message) : base(message)
		{
		}
	}
	public class CChangeHasNoEffectException : CModelException 
	{ 
		// methods
		public CChangeHasNoEffectException() 
		{
		}
		public CChangeHasNoEffectException(string message) : base(message)
		{
		}
	}
}
