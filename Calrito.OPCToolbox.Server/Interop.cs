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

namespace Calrito.OPCToolbox.Server
{
    #region Interop data

    /// <summary>
    /// The identity and settings handed to the toolkit in Initialize.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    internal class InitData
    {
        public System.Int16 m_versionOTS;
        public System.Byte m_appType;
        public System.String m_clsidDA;
        public System.String m_progIdDA;
        public System.String m_verIndProgIdDA;
        public System.String m_descriptionDA;
        public System.Int32 m_ipPortHTTP;
        public System.String m_urlDA;
        public System.Int16 m_majorVersion;
        public System.Int16 m_minorVersion;
        public System.Int16 m_buildNumber;
        public System.String m_vendorInfo;
        public System.Int32 m_minUpdateRateDA;
        public System.String m_serviceName;
        public System.Char m_namespaceDelimiter;
        public System.Int32 m_clientCheckPeriod;
        public System.Char m_propertyDelimiter;
    }

    /// <summary>
    /// The callbacks handed to the toolkit in Advise.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal class OTSCallbackFunctions
    {
        public oHandleReadRequests m_handleReadRequests;
        public oHandleWriteRequests m_handleWriteRequests;
        public oQueryProperties m_OTSQueryProperties;
        public oShutdown m_shutdown;
        public oCreateNamespaceElement m_OTSCreateNamespaceElement;
        public oDestroyNamespaceElement m_OTSDestroyNamespaceElement;
        public oQueryNamespaceElementChildren m_OTSQueryNamespaceElementChildren;
        public oQueryNamespaceElementData m_OTSQueryNamespaceElementData;
        public oChangeClientState m_OTSChangeClientState;
        public oChangeItems m_OTSChangeItems;
        public oQueryCacheValue m_OTSQueryCacheValue;
    }

    /// <summary>
    /// A toolkit element: its handle and the user data (the index in the root's array).
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    internal struct OTSObjectData
    {
        public System.IntPtr m_objectHandle;
        public System.Int32 m_userData;
    }

    /// <summary>
    /// One item of a ChangeItems batch.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    internal struct OTSItemData
    {
        public OTSObjectData m_object;
        public System.Byte m_active;
        public System.Int32 m_sampleRate;
    }

    /// <summary>
    /// The new state of a client; the user name and password are only set on logon.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    internal class OTSClientData
    {
        public System.Byte m_state;
        public System.Byte m_type;
        public System.String m_userName;
        public System.String m_password;
    }

    /// <summary>
    /// The data of a namespace element as the toolkit keeps it.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4, CharSet = CharSet.Unicode)]
    internal struct NamespaceElementData
    {
        public System.Byte m_accessRights;
        public System.UInt16 m_datatype;
        public System.Byte m_hasChildren;
        public System.Byte m_ioMode;
        public System.String m_itemID;
        public System.Int16 m_itemIDLength;
        public System.String m_name;
        public System.Int16 m_nameLength;
        public System.Int32 m_userData;
    }

    #endregion
}
