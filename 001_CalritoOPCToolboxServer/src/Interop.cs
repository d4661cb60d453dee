using System;
using System.Runtime.InteropServices;


namespace Calrito.OPCToolbox.Server
{
    #region Interop structures

    /// <summary>
    /// The DateTime equivalent.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    internal struct OTSDateTime
    {
        public System.Int32 dwLowDateTime;
        public System.Int32 dwHighDateTime;
    }

    /// <summary>
    /// Field order and Pack = 4 must match the native request struct, since arrays of it are
    /// marshalled straight from native memory.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    internal struct OTSRequestData
    {
        public System.IntPtr m_objectHandle;
        public System.Int32 m_userData;
        public System.Int32 m_propertyID;
        public System.IntPtr m_requestHandle;
        public System.IntPtr m_clientHandle;
    }

    /// <summary>
    /// m_value points to a native VARIANT owned by the toolkit; the timestamp is split into two
    /// FILETIME halves.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    internal struct OTSValueData
    {
        public System.IntPtr m_value;
        public System.UInt16 m_quality;
        public OTSDateTime m_timestamp;
    }

    #endregion
}
