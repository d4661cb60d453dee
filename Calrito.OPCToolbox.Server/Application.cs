using System;
using System.Collections;
using System.Runtime.InteropServices;

namespace Calrito.OPCToolbox.Server
{

    #region User callback declarations

    /// <summary>
    /// The delegate used by the toolkit to call back user's Shutdown function.
    /// </summary>
    public delegate uint Shutdown();

    #endregion

    #region Interop callbacks declarations

    /// <summary>
    /// The delegate used by the toolkit to call back the user's QueryProperties function.
    /// </summary>
    internal delegate uint oQueryProperties(IntPtr pObject, [MarshalAs(UnmanagedType.LPWStr)] String objItemId, int propID, IntPtr hPropertyList);

    /// <summary>
    /// The delegate used by the toolkit to call back the user's QueryData function.
    /// </summary>
    internal delegate uint oQueryNamespaceElementData([MarshalAs(UnmanagedType.LPWStr)] String objItemId, IntPtr hData);

    /// <summary>
    /// The delegate used by the toolkit to call back the user's QueryNamespaceElementChildren function.
    /// </summary>
    internal delegate uint oQueryNamespaceElementChildren([MarshalAs(UnmanagedType.LPWStr)] String objItemId, IntPtr myList);

    /// <summary>
    /// The delegate used by the toolkit to call back the user's QueryNamespaceElementProperties function.
    /// </summary>
    internal delegate uint oQueryNamespaceElementProperties(int ID, IntPtr myList);

    /// <summary>
    /// The delegate used by the toolkit to call back the user's CreateNamespaceElement function.
    /// </summary>
    internal delegate uint oCreateNamespaceElement([In] IntPtr hParent, [In] IntPtr hObject, [In] NamespaceElementData Data, [In] IntPtr hData);

    /// <summary>
    /// The delegate used by the toolkit to call back the user's DestroyNamespaceElement function.
    /// </summary>
    internal delegate uint oDestroyNamespaceElement([In] OTSObjectData Data);

    /// <summary>
    /// The delegate used by the toolkit to call back the user's RequestHandleReadRequests function.
    /// </summary>
    internal delegate uint oHandleReadRequests(Int32 count, [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.Struct, SizeParamIndex = 0)] OTSRequestData[] aRequests);

    /// <summary>
    /// The delegate used by the toolkit to call back the user's RequestHandleWriteRequests function.
    /// </summary>
    internal delegate uint oHandleWriteRequests(Int32 count, [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.Struct, SizeParamIndex = 0)] OTSRequestData[] aRequests, [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.Struct, SizeParamIndex = 0)] OTSValueData[] aValues);

    /// <summary>
    /// The delegate used by the toolkit to call back the user's ChangeClientCallback function.
    /// </summary>
    internal delegate uint oChangeClientState([In] IntPtr hClient, [In] OTSClientData pClientStateData);

    /// <summary>
    /// The delegate used by the toolkit to call back the user's GetCachedValue function.
    /// </summary>
    internal delegate uint oQueryCacheValue([In] IntPtr hClient, [In] OTSObjectData pObject, ref OTSValueData pValue);

    /// <summary>
    /// The delegate used by the toolkit to call back the user's ChangeItemCallback function.
    /// </summary>
    internal delegate uint oChangeItems([In] UInt32 itemCnt, [In] IntPtr pItemData);

    /// <summary>
    /// The delegate used by the toolkit to call back the user's Shutdown function.
    /// </summary>
    internal delegate uint oShutdown();
    #endregion

    #region App Manager

    /// <summary>
    /// The class responsible for initializing and terminating a User application using the OPC Toolbox.
    /// </summary>
    /// <remarks>
    /// <para>
    /// Prior to any other interaction with the Toolbox from a User application it is important to call the Application.Initialize method,
    /// and at application shutdown to call the Application.Terminate method.
    /// </para>
    /// <para>
    /// Additional duties of this class are: to register the different callback functions with the Toolbox and to get access to the main
    /// properties of the Namespace Root.
    /// </para>
    /// </remarks>
    public class Application
    {
        #region Member Variables

        /// <summary>
        /// Holds the delegates handed to the native toolkit in Advise; being static, they stay
        /// reachable for as long as the toolkit may call them, so the garbage collector cannot free
        /// them under it.
        /// </summary>
        internal static OTSCallbackFunctions OTNSCallBacks = new OTSCallbackFunctions();
        internal static InitData m_initData = new InitData();
        internal static NamespaceRoot m_namespaceRoot = null;
        /// <summary>
        /// Maps the toolkit's client handle to the Client object; entries are added on create and
        /// removed on destroy in ChangeClientState.
        /// </summary>
        internal static Hashtable m_clientList = new Hashtable();
        internal static Creator m_creator = null;
        internal static Shutdown m_shutdown = null;

        #endregion

        #region Initialization

        /// <summary>
        /// Fills the init data with the sample server's identity and settings; the static
        /// properties below overwrite single fields before Initialize passes the whole block to the
        /// toolkit.
        /// </summary>
        internal Application()
        {
            // Replaces the static initializer's instance, so any property set before this
            // constructor runs is lost.
            m_initData = new InitData();
            m_initData.m_versionOTS = Constants.OTS_VERSION_100;
            m_initData.m_appType = EnumApplicationType.EXECUTABLE;
            m_initData.m_clsidDA = "{BCD4ED37-4B34-4214-89C9-4FBB9C98F78D}";
            m_initData.m_progIdDA = "Calrito.OPCToolbox.CS.NET.Smpl.Console.DA";
            m_initData.m_verIndProgIdDA = "Calrito.OPCToolbox.CS.NET Smpl.Console.DA.1";
            m_initData.m_descriptionDA = "Calrito OPC Toolbox.CS.NET Console Server Sample DA";
            m_initData.m_ipPortHTTP = 8081;
            m_initData.m_urlDA = "/OPC/DA";
            m_initData.m_majorVersion = 1;
            m_initData.m_minorVersion = 0;
            m_initData.m_buildNumber = 1;
            m_initData.m_vendorInfo = "Calrito AG";
            m_initData.m_minUpdateRateDA = 20;
            m_initData.m_serviceName = "";
            m_initData.m_namespaceDelimiter = '.';
            m_initData.m_clientCheckPeriod = 1000;
            m_initData.m_propertyDelimiter = '#';
        }
        #endregion

        #region Properties

        /// <summary>
        /// Gets and sets <see cref="Shutdown"/> function.
        /// </summary>
        /// <remarks>
        /// The assigned function is combined with the ones set before and is called when the toolkit requests a shutdown.
        /// </remarks>
        public static Shutdown ShutdownFunction
        {
            get { return m_shutdown; }
            // Uses += so each assignment adds a handler rather than replacing one; assigning null
            // leaves the earlier handlers in place.
            set { m_shutdown += value; }
        }

        /// <summary>
        /// Gets and sets the OTS version required by the application that is making use of OTNS component.
        /// </summary>
        public static System.Int16 VersionOTS
        {
            get { return m_initData.m_versionOTS; }
            set { m_initData.m_versionOTS = value; }
        }

        /// <summary>
        /// Gets and sets the application type desired by the application that is making use of OTNS component.
        /// </summary>
        public static System.Byte AppType
        {
            get { return m_initData.m_appType; }
            set { m_initData.m_appType = value; }
        }

        #region Properties for Windows NT
        /// <summary>
        /// Gets and sets the service name for the OPC application.
        /// </summary>
        public static System.String ServiceName
        {
            get { return m_initData.m_serviceName; }
            set { m_initData.m_serviceName = value; }
        }

        #endregion

        #region Properties for Data Access Server

        /// <summary>
        /// Gets and sets the CLSID for the DA OPC server.
        /// </summary>
        public static System.String ClsidDA
        {
            get { return m_initData.m_clsidDA; }
            set { m_initData.m_clsidDA = value; }
        }

        /// <summary>
        /// Gets and sets the ProgID for the DA OPC server.
        /// </summary>
        public static System.String ProgIdDA
        {
            get { return m_initData.m_progIdDA; }
            set { m_initData.m_progIdDA = value; }
        }

        /// <summary>
        /// Gets and sets the Version independent ProgID for the DA OPC server.
        /// </summary>
        public static System.String VerIndProgIdDA
        {
            get { return m_initData.m_verIndProgIdDA; }
            set { m_initData.m_verIndProgIdDA = value; }
        }

        /// <summary>
        /// Gets and sets the description for the DA OPC server.
        /// </summary>
        public static System.String DescriptionDA
        {
            get { return m_initData.m_descriptionDA; }
            set { m_initData.m_descriptionDA = value; }
        }

        /// <summary>
        /// Gets and sets the IP port for the HTTP connection for the DA OPC server.
        /// </summary>
        public static System.Int32 IpPortHTTP
        {
            get { return m_initData.m_ipPortHTTP; }
            set { m_initData.m_ipPortHTTP = value; }
        }

        /// <summary>
        /// Gets and sets the URL for the HTTP connection for the DA OPC server.
        /// </summary>
        public static System.String UrlDA
        {
            get { return m_initData.m_urlDA; }
            set { m_initData.m_urlDA = value; }
        }

        /// <summary>
        /// Gets and sets the major application version number.
        /// </summary>
        public static System.Int16 MajorVersion
        {
            get { return m_initData.m_majorVersion; }
            set { m_initData.m_majorVersion = value; }
        }

        /// <summary>
        /// Gets and sets the minor application version number.
        /// </summary>
        public static System.Int16 MinorVersion
        {
            get { return m_initData.m_minorVersion; }
            set { m_initData.m_minorVersion = value; }
        }

        /// <summary>
        /// Gets and sets the build application version number.
        /// </summary>
        public static System.Int16 BuildNumber
        {
            get { return m_initData.m_buildNumber; }
            set { m_initData.m_buildNumber = value; }
        }

        /// <summary>
        /// Gets and sets the vendor information for the DA OPC server.
        /// </summary>
        public static System.String VendorInfo
        {
            get { return m_initData.m_vendorInfo; }
            set { m_initData.m_vendorInfo = value; }
        }

        /// <summary>
        /// Gets and sets the character delimitor of the namespace.
        /// </summary>
        public static System.Char NamespaceDelimiter
        {
            get { return m_initData.m_namespaceDelimiter; }
            set { m_initData.m_namespaceDelimiter = value; }
        }

        /// <summary>
        /// Gets and sets the client check period (in milliseconds).
        /// </summary>
        public static System.Int32 ClientCheckPeriod
        {
            get { return m_initData.m_clientCheckPeriod; }
            set { m_initData.m_clientCheckPeriod = value; }
        }

        /// <summary>
        /// Gets and sets the character delimitor of the namespace for properties.
        /// </summary>
        public static System.Char PropertyDelimiter
        {
            get { return m_initData.m_propertyDelimiter; }
            set { m_initData.m_propertyDelimiter = value; }
        }

        /// <summary>
        /// Gets and sets the minimum update rate (in milliseconds) that the DA server supports.
        /// </summary>
        public static System.Int32 MinUpdateRateDA
        {
            get { return m_initData.m_minUpdateRateDA; }
            set { m_initData.m_minUpdateRateDA = value; }
        }

        #endregion

        #region Properties for Namespace Stack

        /// <summary>
        /// Root of the namespace tree is globally known via this properties
        /// </summary>
        public static NamespaceRoot NamespaceRoot
        {
            get { return m_namespaceRoot; }
            set { m_namespaceRoot = value; }
        }

        /// <summary>
        /// Creator is globally known via this property
        /// </summary>
        public static Creator Creator
        {
            get { return m_creator; }
            set { m_creator = value; }
        }

        #endregion

        #endregion

        #region Initialization

        /// <summary>
        /// Activates a product of the toolkit.
        /// </summary>
        /// <param name="product"> The product in which the OPC Toolbox currently acts, normally DA, AE, HDA. </param>
        /// <param name="key"> The key to be passed to the toolkit. </param>
        /// <returns>
        /// The result code of the toolkit.
        /// </returns>
        public static uint Activate(System.Int16 product, System.String key)
        {
            return OTS.OTSActivate(product, key);
        }

        /// <summary>
        /// Initializes the toolkit.
        /// </summary>
        /// <returns>
        /// An HRESULT indicating success or failure.
        /// </returns>
        /// <remarks>
        /// Creates the default creator if none was set, creates the namespace root and initializes the toolkit with the init data.
        /// </remarks>
        public static uint Initialize()
        {
            // A custom Creator must be assigned before Initialize; otherwise the default one is
            // used for the root, requests, transactions, elements and clients.
            if (Creator == null)
            {
                Creator = new Calrito.OPCToolbox.Server.Creator();
            }
            // The root is made before the toolkit starts because every callback looks elements up
            // through it.
            NamespaceRoot = Creator.CreateNamespaceRoot();
            return OTS.OTSInitialize(m_initData);
        }

        /// <summary>
        /// Closes the toolkit.
        /// </summary>
        /// <returns>
        /// An HRESULT indicating success or failure.
        /// </returns>
        public static uint Terminate()
        {
            return OTS.OTSTerminate();
        }

        /// <summary>
        /// Passes the command line parameters to the toolkit.
        /// </summary>
        /// <param name="commandLine">[in] Command line parameter list.</param>
        /// <returns>
        /// An HRESULT indicating success or failure.
        /// </returns>
        public static uint ProcessCommandLine(System.String commandLine)
        {
            return OTS.OTSProcessCommandLine(commandLine);
        }

        #endregion

        #region Advise Callback Functions

        /// <summary>
        /// Registers the callbacks needed for the generic Namespace Toolbox application.
        /// </summary>
        /// <returns>
        /// An HRESULT indicating success or failure.
        /// </returns>
        public static uint Advise()
        {
            // set central callbacks handler
            OTNSCallBacks.m_handleReadRequests = new oHandleReadRequests(HandleReadRequests);
            OTNSCallBacks.m_handleWriteRequests = new oHandleWriteRequests(HandleWriteRequests);
            OTNSCallBacks.m_OTSQueryProperties = new oQueryProperties(QueryProperties);
            OTNSCallBacks.m_shutdown = new oShutdown(Shutdown);
            OTNSCallBacks.m_OTSCreateNamespaceElement = new oCreateNamespaceElement(CreateNamespaceElement);
            OTNSCallBacks.m_OTSDestroyNamespaceElement = new oDestroyNamespaceElement(DestroyNamespaceElement);
            OTNSCallBacks.m_OTSQueryNamespaceElementChildren = new oQueryNamespaceElementChildren(QueryNamespaceElementChildren);
            OTNSCallBacks.m_OTSQueryNamespaceElementData = new oQueryNamespaceElementData(QueryNamespaceElementData);
            OTNSCallBacks.m_OTSChangeClientState = new oChangeClientState(ChangeClientState);
            OTNSCallBacks.m_OTSChangeItems = new oChangeItems(ChangeItems);
            OTNSCallBacks.m_OTSQueryCacheValue = new oQueryCacheValue(QueryCacheValue);

            return OTS.OTSAdvise(OTNSCallBacks);
        }
        #endregion

        #region Start/Stop Application

        /// <summary>
        /// Starts the toolkit.
        /// </summary>
        /// <returns>
        /// An HRESULT indicating success or failure.
        /// </returns>
        public static uint Start()
        {
            return OTS.OTSStart();
        }

        /// <summary>
        /// Tells the toolkit that the application is ready to serve requests.
        /// </summary>
        /// <returns>
        /// An HRESULT indicating success or failure.
        /// </returns>
        public static uint Ready()
        {
            return OTS.OTSReady();
        }

        /// <summary>
        /// Stops the toolkit.
        /// </summary>
        /// <returns>
        /// An HRESULT indicating success or failure.
        /// </returns>
        public static uint Stop()
        {
            return OTS.OTSStop();
        }

        /// <summary>
        /// Called by the toolkit to close the application.
        /// </summary>
        /// <returns>
        /// The result of the user's shutdown function, or E_FAIL when none is set.
        /// </returns>
        internal static uint Shutdown()
        {
            // Without a ShutdownFunction the application cannot close on request.
            if (m_shutdown == null)
            {
                return EnumResultCode.E_FAIL;
            }
            return m_shutdown();
        }
        #endregion

        #region Toolkit callbacks

        /// <summary>
        /// Wraps the native read batch in Request objects; m_userData is the element's index in the
        /// root's array, the same value given to the toolkit in CreateNamespaceElement.
        /// </summary>
        internal static uint HandleReadRequests(Int32 count, [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.Struct, SizeParamIndex = 0)] OTSRequestData[] aRequests)
        {
            int i;
            Request[] requests = new Request[count];
            for (i = 0; i < count; i++)
            {
                requests[i] = m_creator.CreateRequest();
                requests[i].m_objectHandle = aRequests[i].m_objectHandle;
                requests[i].PropertyID = aRequests[i].m_propertyID;
                requests[i].m_requestHandle = aRequests[i].m_requestHandle;
                requests[i].NamespaceElement = m_namespaceRoot.GetElementFromArray(aRequests[i].m_userData);
            }
            Transaction transaction = m_creator.CreateTransaction(EnumTransactionType.READ, requests);
            // The client key is taken from the first request only, so every request in a batch is
            // treated as coming from one client; an empty batch leaves it unset.
            if (count > 0)
            {
                transaction.ClientKey = aRequests[0].m_clientHandle;
            }
            uint result = transaction.HandleReadRequests();
            transaction = null;
            // Clears the references and forces a collection so native values taken over during the
            // transaction do not linger until the next collection.
            for (i = 0; i < count; i++)
            {
                requests[i].Value = null;
                requests[i] = null;
            }
            requests = null;
            System.GC.Collect();
            return result;
        }

        /// <summary>
        /// The values array is sized by the same count as the requests, so aValues[i] always
        /// belongs to aRequests[i].
        /// </summary>
        internal static uint HandleWriteRequests(Int32 count, [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.Struct, SizeParamIndex = 0)] OTSRequestData[] aRequests, [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.Struct, SizeParamIndex = 0)] OTSValueData[] aValues)
        {
            int i;
            Request[] requests = new Request[count];
            for (i = 0; i < count; i++)
            {
                requests[i] = m_creator.CreateRequest();
                requests[i].m_objectHandle = aRequests[i].m_objectHandle;
                requests[i].PropertyID = aRequests[i].m_propertyID;
                requests[i].m_requestHandle = aRequests[i].m_requestHandle;
                requests[i].NamespaceElement = m_namespaceRoot.GetElementFromArray(aRequests[i].m_userData);
                // Relies on the created Request already holding a Value object; the native VARIANT
                // is copied into a managed object here.
                requests[i].Value.Data = Marshal.GetObjectForNativeVariant(aValues[i].m_value);
                FILETIME filetime = new FILETIME();
                filetime.dwHighDateTime = aValues[i].m_timestamp.dwHighDateTime;
                filetime.dwLowDateTime = aValues[i].m_timestamp.dwLowDateTime;
                requests[i].Value.Filetime = filetime;
                // Native quality is 16 bits, but only the low byte is kept.
                requests[i].Value.Quality = (byte)aValues[i].m_quality;
            }
            Transaction transaction = m_creator.CreateTransaction(EnumTransactionType.WRITE, requests);
            if (count > 0)
            {
                transaction.ClientKey = aRequests[0].m_clientHandle;
            }
            // Write requests get a back reference to their transaction; read requests do not.
            for (i = 0; i < count; i++ )
            {
                requests[i].Transaction = transaction;
            }
            uint result = transaction.HandleWriteRequests();
            transaction = null;
            for (i = 0; i < count; i++) 
            {
                requests[i].Value = null;
                requests[i] = null;
            }
            requests = null;
            System.GC.Collect();
            return result;
        }

        /// <summary>
        /// With a non-null pObject, the element is found by its array index; if there is none,
        /// properties are looked up by item ID on the root, which then takes the place of the
        /// element.
        /// </summary>
        internal static uint QueryProperties(IntPtr pObject, [MarshalAs(UnmanagedType.LPWStr)] String objItemId, System.Int32 propID, System.IntPtr hPropertyList)
        {
            OTSObjectData objectData;
            ArrayList list = new ArrayList();
            bool bFound = false;
            NamespaceElement element;
            if (pObject != IntPtr.Zero)
            {
                objectData = (OTSObjectData)Marshal.PtrToStructure(pObject, typeof(OTSObjectData));
                element = m_namespaceRoot.GetElementFromArray(objectData.m_userData);
                if (element != null)
                {
                    element.QueryProperties(ref list);
                }
                else
                {
                    m_namespaceRoot.QueryNamespaceElementProperties(objItemId, ref list);
                    element = m_namespaceRoot;
                }
            }
            else
            {
                m_namespaceRoot.QueryNamespaceElementProperties(objItemId, ref list);
                element = m_namespaceRoot;
            }
            // Property IDs 1 to 6 are always answered with S_FALSE here, whatever the list holds.
            if ((propID > 0) && (propID < 7))
            {
                return EnumResultCode.S_FALSE;
            }
            for (int i = 0; i < list.Count; i++)
            {
                Property property = (Property)list[i];
                property.ListHandle = hPropertyList;
                // A non-zero list handle means the caller wants the properties added; a zero
                // handle means it only asks whether propID exists.
                if (hPropertyList != IntPtr.Zero)
                {
                    element.AddProperty(property);
                }
                // bFound is never set, so a request for one ID with no list returns S_OK as soon
                // as a match is found, and S_FALSE if none matches.
                if ((bFound == false) && (propID != 0) && (property.ID == propID) && (hPropertyList == IntPtr.Zero))
                {
                    return EnumResultCode.S_OK;
                }
            }
            if ((propID != 0) && (bFound == false))
            {
                return EnumResultCode.S_FALSE;
            }
            return EnumResultCode.S_OK;
        }

        internal static uint QueryNamespaceElementData([MarshalAs(UnmanagedType.LPWStr)] String objItemId, IntPtr hData)
        {
            NamespaceElement element = null;
            uint result = m_namespaceRoot.QueryNamespaceElementData(objItemId, out element);
            if ((EnumResultCode.SUCCEEDED(result)) && (element != null))
            {
                NamespaceElementData data = new NamespaceElementData();
                data.m_accessRights = element.m_accessRights;
                data.m_datatype = NamespaceElement.GetVartype(element.m_datatype);
                // The native side expects a byte flag, 1 or 0, for the boolean.
                data.m_hasChildren = element.m_hasChildren == true ? (byte)1 : (byte)0;
                data.m_ioMode = element.m_ioMode;
                data.m_itemID = element.ItemID;
                if (element.m_itemID != null)
                {
                    // Lengths are cut to Int16, so an ID over 32767 characters would come out
                    // wrong.
                    data.m_itemIDLength = (System.Int16)element.m_itemID.Length;
                }
                else
                {
                    data.m_itemIDLength = 0;
                }
                data.m_name = element.m_name;
                if (element.m_name != null)
                {
                    data.m_nameLength = (System.Int16)element.m_name.Length;
                }
                else
                {
                    data.m_nameLength = 0;
                }
                // Hands back the array index as user data so later callbacks can find the element
                // again.
                data.m_userData = element.m_arrayIndex;
                // The struct is copied into CoTaskMem only for the length of the call and is freed
                // right after, whatever the result code; 31 is the field mask passed to the
                // toolkit.
                IntPtr pData = Marshal.AllocCoTaskMem(Marshal.SizeOf(data));
                Marshal.StructureToPtr(data, pData, false);
                result = OTS.OTSSetNamespaceElementData(hData, 31, pData);
                Marshal.FreeCoTaskMem(pData);
            }
            return result;
        }

        internal static uint QueryNamespaceElementChildren([MarshalAs(UnmanagedType.LPWStr)] String objItemId, IntPtr myList)
        {
            ArrayList children = new ArrayList();
            m_namespaceRoot.QueryNamespaceElementChildren(objItemId, children);
            // Unlike QueryNamespaceElementData, this loop does not check the ID or name for null,
            // and the result of OTSAddNamespaceElement is ignored.
            for (int i = 0; i < children.Count; i++)
            {
                NamespaceElementData data = new NamespaceElementData();
                NamespaceElement element = (NamespaceElement)children[i];
                data.m_accessRights = element.m_accessRights;
                data.m_datatype = NamespaceElement.GetVartype(element.m_datatype);
                data.m_hasChildren = element.m_hasChildren == false ? (byte)0 : (byte)1;
                data.m_ioMode = element.m_ioMode;
                data.m_itemID = element.ItemID;
                data.m_itemIDLength = (System.Int16)element.m_itemID.Length;
                data.m_name = element.m_name;
                data.m_nameLength = (System.Int16)element.m_name.Length;
                data.m_userData = element.m_arrayIndex;
                IntPtr pNamespaceElement = IntPtr.Zero;
                OTS.OTSAddNamespaceElement(IntPtr.Zero, myList, data, ref pNamespaceElement);
            }
            return EnumResultCode.S_OK;
        }

        internal static uint CreateNamespaceElement([In] IntPtr hParent, [In] IntPtr hObject, [In] NamespaceElementData Data, [In] IntPtr hData)
        {
            // Only elements without a managed index yet (0 or -1) get a managed counterpart;
            // anything else is taken as already registered.
            if ((Data.m_userData == 0) || (Data.m_userData == -1))
            {
                NamespaceElement element = Application.Creator.CreateNamespaceElement();
                element.m_accessRights = Data.m_accessRights;
                element.m_datatype = NamespaceElement.GetSysType(Data.m_datatype);
                element.m_hasChildren = Data.m_hasChildren == 0 ? false : true;
                element.m_ioMode = Data.m_ioMode;
                element.m_itemID = Data.m_itemID;
                element.m_name = Data.m_name;
                element.m_objectHandle = hObject;
                // The new array index goes back to the toolkit as the element's user data (field
                // mask 16), so that read, write and destroy callbacks can find it.
                element.m_arrayIndex = Application.m_namespaceRoot.AddElementToArray(element);
                NamespaceElementData childData = new NamespaceElementData();
                childData.m_userData = element.m_arrayIndex;
                IntPtr pData = Marshal.AllocCoTaskMem(Marshal.SizeOf(childData));
                Marshal.StructureToPtr(childData, pData, false);
                OTS.OTSSetNamespaceElementData(hData, 16, pData);
                Marshal.FreeCoTaskMem(pData);
                // Runs only after the index is stored in the toolkit, so the hook sees a fully
                // registered element.
                element.ElementCreated();
            }
            return EnumResultCode.S_OK;
        }

        internal static uint DestroyNamespaceElement([In] OTSObjectData Data)
        {
            // An unknown index is ignored and S_OK is still returned.
            NamespaceElement element = Application.m_namespaceRoot.GetElementFromArray(Data.m_userData);
            if (element != null)
            {
                // The element is told first and removed from the array afterwards, so the hook can
                // still reach it through the root.
                element.ElementDestroyed();
                Application.m_namespaceRoot.RemoveElementFromArray(element);
            }
            return EnumResultCode.S_OK;
        }

        /// <summary>
        /// Internal function to handle the client change request.
        /// </summary>
        /// <param name="hClient">The internal handle of the client for the toolbox</param>
        /// <param name="pClientStateData">The state of the client.
        /// The following options are available:
        /// * create. 
        /// * logon. 
        /// * logoff. 
        /// * destroy.</param>
        /// <returns>
        /// An HRESULT indicating success (S_OK) or failure.
        /// * E_FAIL : Invalid client handle or state data. 
        /// * E_UNEXPECTED : The client could not be created or was not found.  
        /// </returns>
        internal static uint ChangeClientState([In] IntPtr hClient, [In] OTSClientData pClientStateData)
        {
            // pClientStateData is a marshalled class and may be null; states not handled below
            // fall through to S_OK.
            if ((hClient == IntPtr.Zero) || (pClientStateData == null))
            {
                return EnumResultCode.E_FAIL;
            }
            switch (pClientStateData.m_state)
            {
                case Constants.OTBN_CLIENT_CREATE:
                    {
                        Client c = Application.Creator.CreateClient();
                        if (c != null)
                        {
                            c.ObjectHandle = hClient;
                            c.Type = pClientStateData.m_type;

                            // Hashtable.Add throws if the handle is already registered, so
                            // creating the same client twice fails before CreateClient runs.
                            Application.m_clientList.Add(hClient, c);
                            c.CreateClient();
                        }
                        else
                            return EnumResultCode.E_UNEXPECTED;
                    }
                    break;
                case Constants.OTBN_CLIENT_DESTROY:
                    {
                        Client c = (Client)Application.m_clientList[hClient];
                        if (c != null)
                        {
                            // DestroyClient runs while the client is still in the list, so
                            // GetClient keeps working inside it.
                            c.DestroyClient();
                            Application.m_clientList.Remove(hClient);
                        }
                        else
                            return EnumResultCode.E_UNEXPECTED;
                    }
                    break;
                case Constants.OTBN_CLIENT_LOGON:
                    {
                        Client c = (Client)Application.m_clientList[hClient];
                        if (c != null)
                        {
                            c.Logon(pClientStateData.m_userName, pClientStateData.m_password);
                        }
                        else
                            return EnumResultCode.E_UNEXPECTED;
                    }
                    break;
                case Constants.OTBN_CLIENT_LOGOFF:
                    {
                        Client c = (Client)Application.m_clientList[hClient];
                        if (c != null)
                        {
                            c.Logoff();
                        }
                        else
                            return EnumResultCode.E_UNEXPECTED;
                    }
                    break;
            }
            return EnumResultCode.S_OK;
        }

        internal static uint QueryCacheValue([In] IntPtr hClient, [In] OTSObjectData pObject, ref OTSValueData pValue)
        {
            // No null check: an index with no element throws here instead of returning an error
            // code.
            NamespaceElement element = Application.m_namespaceRoot.GetElementFromArray(pObject.m_userData);
            ValueQT valueQT = element.GetCacheValue(hClient);
            pValue.m_quality = valueQT.Quality;
            FILETIME filetime = valueQT.Filetime;
            pValue.m_timestamp.dwLowDateTime = filetime.dwLowDateTime;
            pValue.m_timestamp.dwHighDateTime = filetime.dwHighDateTime;
            // Writes the VARIANT into the native buffer that m_value points to, which the caller
            // must have allocated.
            Marshal.GetNativeVariantForObject(valueQT.Data, pValue.m_value);
            return EnumResultCode.S_OK;
        }

        internal static uint ChangeItems([In] System.UInt32 itemCnt, [In] System.IntPtr pItemData)
        {
            bool bFailed = false;
            OTSItemData itemData = new OTSItemData();
            // Items lie contiguously, so item i is at pItemData plus i times the struct size; for
            // example, with a 40-byte struct, item 2 starts at byte offset 80.
            int iSizeOfStructure = Marshal.SizeOf(itemData);
            if ((pItemData != IntPtr.Zero) && (itemCnt > 0))
            {
                for (int i = 0; i < itemCnt; i++)
                {
                    itemData = (OTSItemData)Marshal.PtrToStructure(new IntPtr(pItemData.ToInt64() + (i * iSizeOfStructure)), typeof(OTSItemData));
                    NamespaceElement element = m_namespaceRoot.GetElementFromArray(itemData.m_object.m_userData);
                    if (element != null)
                    {
                        element.Active = itemData.m_active == 0 ? false : true;
                        if (element.Active)
                        {
                            element.UpdateRate = itemData.m_sampleRate;
                        }
                        else
                        {
                            // Inactive items get an update rate of -1 and keep no sample rate.
                            element.UpdateRate = -1;
                        }
                    }
                    else
                    {
                        // An unknown item marks the whole batch failed, but the remaining items
                        // are still processed.
                        bFailed = true;
                    }
                }
            }
            else
            {
                return EnumResultCode.S_FALSE;
            }
            if (!bFailed)
                return EnumResultCode.S_OK;

            return EnumResultCode.E_FAIL;
        }

        #endregion

        #region Helper Functions

        /// <summary>
        /// Get a client object from its handle
        /// </summary>
        /// <param name="hClient">The client handle</param>
        /// <returns>The client object for the handle provided.</returns>
        public static Client GetClient(IntPtr hClient)
        {
            // Returns null for an unknown handle, because the Hashtable indexer returns null for a
            // missing key.
            return (Client)Application.m_clientList[hClient];
        }

        #endregion
    }
    #endregion
}
