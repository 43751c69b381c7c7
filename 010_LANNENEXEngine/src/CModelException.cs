using System;

namespace LANNENEX.Engine
{
    /// <summary>
    /// Exception that might be thrown by any of the model classes
    /// </summary>
    public class CModelException : Exception
    {
        public CModelException()
        {

        }

        /// <summary>
        /// Thrown by model elements for malformed XML and for references that cannot be resolved.
        /// </summary>
        public CModelException(string message)
            : base(message)
        {

        }
    }
}
