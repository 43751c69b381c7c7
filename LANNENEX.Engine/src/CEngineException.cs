/*
 * Defines an engine exception type whose three constructors pass message and inner exception
 * straight to Exception.
 */
using System;

namespace LANNENEX.Engine
{
    public class CEngineException : Exception
    {
        public CEngineException() { }
        public CEngineException(string message) : base(message) { }
        public CEngineException(string message, Exception innerException) : base(message, innerException) { }
    }
}
