/*
 * Exception type that carries only a message and an optional cause, letting handlers catch this
 * error kind by type.
 */
using System;
using System.Runtime.Serialization;

namespace TeldaVia.OpcServer
{
    /// <summary>
    /// Diese Ausnahme wird bei Schreibfehlern geworfen
    /// </summary>
    [Serializable]
    public class WriteValueException : Exception
    {
        public WriteValueException() { }
        public WriteValueException(string message) : base(message) { }
        /// <summary>
        /// Records the underlying exception as InnerException instead of discarding it.
        /// </summary>
        public WriteValueException(string message, Exception inner) : base(message, inner) { }
        /// <summary>
        /// Restores message and inner exception when formatter-based serialization rebuilds the
        /// object.
        /// </summary>
        protected WriteValueException(
            SerializationInfo info,
            StreamingContext context) : base(info, context) { }
    }
}
