/*
 * Exception type that adds no members beyond the usual constructors, giving this error kind its
 * own catchable type.
 */
using System;
using System.Runtime.Serialization;

namespace TeldaVia.OpcServer
{
    /// <summary>
    /// Diese Auznahme wird bei Anmeldeproblemen geworfen
    /// </summary>
    [Serializable]
    public class LogOnErrorException : Exception
    {
        public LogOnErrorException() { }
        public LogOnErrorException(string message) : base(message) { }
        /// <summary>
        /// The inner argument becomes InnerException, so the cause is not lost when the exception
        /// is rewrapped.
        /// </summary>
        public LogOnErrorException(string message, Exception inner) : base(message, inner) { }
        /// <summary>
        /// Used by formatter-based serialization to restore the message and inner exception.
        /// </summary>
        protected LogOnErrorException(
            SerializationInfo info,
            StreamingContext context) : base(info, context) { }
    }
}
