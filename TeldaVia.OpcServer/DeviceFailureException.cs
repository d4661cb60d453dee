/*
 * Exception type that adds no state or behaviour of its own, so callers can catch this failure
 * kind apart from other exceptions.
 */
using System;
using System.Runtime.Serialization;

namespace TeldaVia.OpcServer
{
    /// <summary>
    /// Diese Ausnahme wird bei Gerätefehlern geworfen
    /// </summary>
    [Serializable]
    public class DeviceFailureException : Exception
    {
        public DeviceFailureException() { }
        public DeviceFailureException(string message) : base(message) { }
        /// <summary>
        /// Wraps a lower-level exception as InnerException, so its type and stack trace stay
        /// visible to handlers.
        /// </summary>
        public DeviceFailureException(string message, Exception inner) : base(message, inner) { }
        /// <summary>
        /// Lets formatter-based serialization, enabled by the Serializable attribute, rebuild the
        /// exception from stored data.
        /// </summary>
        protected DeviceFailureException(
            SerializationInfo info,
            StreamingContext context) : base(info, context) { }
    }
}
