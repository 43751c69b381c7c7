/*
 * Declares an exception type that adds no members of its own and passes its message and inner
 * exception to Exception.
 */
using System;

namespace LANNENEX {
  namespace Engine {

    public class CCodeGeneratorException : Exception {

      public CCodeGeneratorException() {}
      public CCodeGeneratorException(string message) : base(message) {
      }
      /// <summary>
      /// Passes the underlying exception through so callers can still inspect the cause.
      /// </summary>
      public CCodeGeneratorException(string message, Exception innerException) : base(message, innerException) {
      }
    } // class
  } // namespace
} // namespace
