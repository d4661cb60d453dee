/*
 * Exception type with only the standard constructors, so read failures can be caught apart from
 * other exceptions.
 */
using System;
using System.Runtime.Serialization;

namespace TeldaVia.OpcServer
{
    /// <summary>
    /// Diese Ausnahme wird bei Lesefehlern geworfen
    /// </summary>
    [Serializable]
    public class ReadValueException : Exception
    {
        public ReadValueException() { }
        public ReadValueException(string message) : base(message) { }
        /// <summary>
        /// Keeps the originating exception as InnerException, preserving its stack trace for
        /// diagnosis.
        /// </summary>
        public ReadValueException(string message, Exception inner) : base(message, inner) { }
        /// <summary>
        /// Paired with the Serializable attribute so the exception can be deserialized.
        /// </summary>
        protected ReadValueException(
            SerializationInfo info,
            StreamingContext context) : base(info, context) { }
    }
}
