using System;

namespace LANNENEX.Engine
{
    /// <summary>
    /// Base type for model errors; CChangeNotAddedException derives from it.
    /// </summary>
    public class CModelException : System.Exception
    {
        public CModelException()
            : base()
        {
        }

        public CModelException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// The inner exception keeps the original failure when a lower-level error is wrapped.
        /// </summary>
        public CModelException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
