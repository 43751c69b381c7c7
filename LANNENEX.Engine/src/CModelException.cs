using System;

namespace LANNENEX.Engine
{
    /// <summary>
    /// Exception that might be thrown by any of the model classes
    /// Base type for model errors; CChangeNotAddedException derives from it.
    /// </summary>
    public class CModelException : Exception
    {
        public CModelException()
            : base()
        {
        }

        /// <summary>
        /// Thrown by model elements for malformed XML and for references that cannot be resolved.
        /// </summary>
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
