/*
 * Exercises the static Application class of the OPC toolbox server by calling its public methods
 * and the callbacks the native runtime would call, handing in hand-built marshalled request, value
 * and item structures. Each test first calls Start, which sets Application's static creator and
 * delimiter, initializes it and builds the namespace Root → Device → Value. Because Application is
 * static and shared by every test, the assembly attribute turns off parallel tests, so one test's
 * Start cannot rebuild the namespace under another. The Test* subclasses record which overrides
 * the toolbox calls, so tests can assert on call order and side effects.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using Calrito.OPCToolbox.Server;
using Microsoft.Win32;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TeldaVia.OpcServer.Tests
{
    /// <summary>
    /// The toolbox's .NET face, through Application's public calls and its callbacks as the
    /// runtime calls them.
    /// </summary>
    public class ToolboxTests
    {
        /// <summary>
        /// Appends a tag for each lifecycle override to Calls before calling the base, so one
        /// string comparison checks both which calls came and their order.
        /// </summary>
        class TestClient : Client
        {
            public string Calls = "";
            public override uint CreateClient() { Calls += "create;"; return base.CreateClient(); }
            public override uint Logon(string userName, string password) { Calls += "logon " + userName + ";"; return base.Logon(userName, password); }
            public override uint Logoff() { Calls += "logoff;"; return base.Logoff(); }
            public override uint DestroyClient() { Calls += "destroy;"; return base.DestroyClient(); }
        }

        /// <summary>
        /// Reports one extra property, ID 5001, and flags its own destruction; QueryProperties and
        /// Terminate tests depend on both.
        /// </summary>
        class TestElement : NamespaceElement
        {
            public bool Destroyed;
            public override void QueryProperties(ref ArrayList properties) { properties.Add(new Property(5001)); }
            public override void ElementDestroyed() { Destroyed = true; }
        }

        /// <summary>
        /// Keeps the client it returned, so a test can inspect the exact object that Application
        /// asked for.
        /// </summary>
        class TestCreator : Creator
        {
            public TestClient LastClient;
            public override Client CreateClient() { return LastClient = new TestClient(); }
        }

        /// <summary>
        /// Sets the delimiter before building the namespace: with '.', the leaf's ItemID becomes
        /// "Device.Value". Returns the leaf, the only element tests act on.
        /// </summary>
        static TestElement Start(Creator creator)
        {
            Application.Creator = creator;
            Application.NamespaceDelimiter = '.';
            Application.Advise();
            Assert.Equal(EnumResultCode.S_OK, Application.Initialize());
            NamespaceElement device = new NamespaceElement();
            device.Name = "Device";
            device.HasChildren = true;
            Application.NamespaceRoot.AddChild(device);
            TestElement item = new TestElement();
            item.Name = "Value";
            item.Datatype = typeof(double);
            item.AccessRights = EnumAccessRights.READWRITEABLE;
            device.AddChild(item);
            return item;
        }

        /// <summary>
        /// Builds a one-entry batch; m_userData carries the element's array index, which links the
        /// request to the element, and the request handle keys the completion the test reads back.
        /// </summary>
        static OTSRequestData[] Requests(NamespaceElement element, int requestHandle)
        {
            OTSRequestData request = new OTSRequestData();
            request.m_objectHandle = element.m_objectHandle;
            request.m_userData = element.m_arrayIndex;
            request.m_requestHandle = new IntPtr(requestHandle);
            return new OTSRequestData[] { request };
        }

        /// <summary>
        /// The structure lives in COM task memory; the caller must free it with FreeCoTaskMem.
        /// </summary>
        static IntPtr Object(NamespaceElement element)
        {
            OTSObjectData data = new OTSObjectData();
            data.m_userData = element.m_arrayIndex;
            IntPtr pObject = Marshal.AllocCoTaskMem(Marshal.SizeOf(data));
            Marshal.StructureToPtr(data, pObject, false);
            return pObject;
        }

        [Fact]
        public void InitializeMakesTheRootWithTheDefaultOrTheGivenCreator()
        {
            // A null creator is replaced by a plain Creator, and the root gets an empty ItemID, so
            // child IDs start without a delimiter.
            Start(null);
            Assert.IsType<Creator>(Application.Creator);
            Assert.Equal("", Application.NamespaceRoot.ItemID);
            TestCreator creator = new TestCreator();
            Start(creator);
            Assert.Same(creator, Application.Creator);
        }

        [Fact]
        public void RegServerWritesTheComKeysAndUnregServerRemovesThem()
        {
            Application.ClsidDA = "{0A1B2C3D-4E5F-4A6B-8C7D-9E0F1A2B3C4D}";
            Application.ProgIdDA = "TeldaVia.Test.Server";
            Application.VerIndProgIdDA = "TeldaVia.Test.Server.1";
            Application.DescriptionDA = "Test Server";
            Start(null);
            // Expects /RegServer to write the CLSID, ProgID and AppID keys under
            // HKEY_CLASSES_ROOT, which the next lines read back.
            Assert.Equal(EnumResultCode.S_OK, Application.ProcessCommandLine("/RegServer"));
            Assert.NotNull(Registry.ClassesRoot.OpenSubKey("CLSID\\{0A1B2C3D-4E5F-4A6B-8C7D-9E0F1A2B3C4D}\\LocalServer32"));
            Assert.Equal("{0A1B2C3D-4E5F-4A6B-8C7D-9E0F1A2B3C4D}", Registry.ClassesRoot.OpenSubKey("TeldaVia.Test.Server\\CLSID").GetValue(""));
            Assert.NotNull(Registry.ClassesRoot.OpenSubKey("AppID\\{0A1B2C3D-4E5F-4A6B-8C7D-9E0F1A2B3C4D}"));
            Assert.Equal(EnumResultCode.S_OK, Application.ProcessCommandLine("/UnregServer"));
            // After /UnregServer, both the CLSID key and the version-independent ProgID key must
            // be gone.
            Assert.Null(Registry.ClassesRoot.OpenSubKey("CLSID\\{0A1B2C3D-4E5F-4A6B-8C7D-9E0F1A2B3C4D}"));
            Assert.Null(Registry.ClassesRoot.OpenSubKey("TeldaVia.Test.Server.1"));
        }

        [Fact]
        public void AnAddedElementGetsAnIndexAndItsItemIdAndIsFoundByIt()
        {
            TestElement item = Start(null);
            Assert.Equal("Device.Value", item.ItemID);
            // The array index stored in the element finds the same instance again.
            Assert.Same(item, Application.NamespaceRoot.GetElementFromArray(item.m_arrayIndex));
            Assert.Equal(EnumResultCode.S_OK, Application.QueryNamespaceElementData("Device.Value", item.m_objectHandle));
            // An ID missing from the namespace fails even when the object handle is valid.
            Assert.Equal(EnumResultCode.E_FAIL, Application.QueryNamespaceElementData("Device.Other", item.m_objectHandle));
        }

        [Fact]
        public void AReadBatchCompletesWithTheCachedValue()
        {
            TestElement item = Start(null);
            // Seeds the cache; the read must return both data 42.5 and quality UNCERTAIN
            // unchanged.
            item.ValueChanged(new ValueQT(42.5, EnumQuality.UNCERTAIN));
            Assert.Equal(EnumResultCode.S_OK, Application.HandleReadRequests(1, Requests(item, 900001)));
            ValueQT answer = OTS.TakeCompleted(new IntPtr(900001));
            Assert.Equal(42.5, answer.Data);
            Assert.Equal(EnumQuality.UNCERTAIN, answer.Quality);
        }

        [Fact]
        public void AWriteBatchPutsTheWrittenValueIntoTheCache()
        {
            TestElement item = Start(null);
            OTSValueData[] values = { new OTSValueData() };
            // 24 bytes fits a native VARIANT in both 32-bit (16 bytes) and 64-bit (24 bytes)
            // processes.
            values[0].m_value = Marshal.AllocCoTaskMem(24);
            values[0].m_quality = EnumQuality.GOOD;
            Marshal.GetNativeVariantForObject(7.25, values[0].m_value);
            Assert.Equal(EnumResultCode.S_OK, Application.HandleWriteRequests(1, Requests(item, 900002), values));
            // The variant is freed before the cache is checked, so the assertions pass only if the
            // cache kept its own value.
            Marshal.FreeCoTaskMem(values[0].m_value);
            Assert.Equal(7.25, item.GetCacheValue(IntPtr.Zero).Data);
            Assert.Equal(EnumQuality.GOOD, item.GetCacheValue(IntPtr.Zero).Quality);
        }

        [Fact]
        public void ChangeClientStateDrivesTheClientAndRefusesBadHandles()
        {
            TestCreator creator = new TestCreator();
            Start(creator);
            OTSClientData data = new OTSClientData();
            data.m_type = EnumClientType.DA;
            IntPtr hClient = new IntPtr(4242);
            // Drives one client handle through create, logon, logoff and destroy, in that order;
            // only the logon tag includes the user name.
            foreach (byte state in new byte[] { Constants.OTBN_CLIENT_CREATE, Constants.OTBN_CLIENT_LOGON, Constants.OTBN_CLIENT_LOGOFF, Constants.OTBN_CLIENT_DESTROY })
            {
                data.m_state = state;
                data.m_userName = "operator";
                Assert.Equal(EnumResultCode.S_OK, Application.ChangeClientState(hClient, data));
            }
            Assert.Equal("create;logon operator;logoff;destroy;", creator.LastClient.Calls);
            // Once destroyed, the handle no longer maps to a client.
            Assert.Null(Application.GetClient(hClient));
            Assert.Equal(EnumResultCode.E_FAIL, Application.ChangeClientState(IntPtr.Zero, data));
            data.m_state = Constants.OTBN_CLIENT_LOGON;
            // A logon on the destroyed handle gives E_UNEXPECTED, unlike the E_FAIL returned for a
            // zero handle.
            Assert.Equal(EnumResultCode.E_UNEXPECTED, Application.ChangeClientState(hClient, data));
        }

        [Fact]
        public void ChangeItemsSetsActiveAndUpdateRate()
        {
            TestElement item = Start(null);
            int size = Marshal.SizeOf(typeof(OTSItemData));
            // Room for two records; the second is written at offset size.
            IntPtr pItems = Marshal.AllocCoTaskMem(2 * size);
            OTSItemData data = new OTSItemData();
            data.m_object.m_userData = item.m_arrayIndex;
            data.m_active = 1;
            data.m_sampleRate = 500;
            Marshal.StructureToPtr(data, pItems, false);
            Assert.Equal(EnumResultCode.S_OK, Application.ChangeItems(1, pItems));
            Assert.True(item.Active);
            Assert.Equal(500, item.UpdateRate);
            data.m_active = 0;
            Marshal.StructureToPtr(data, pItems, false);
            // Index 99999 names no element: the batch as a whole returns E_FAIL, but the first
            // record, now inactive, is still applied.
            data.m_object.m_userData = 99999;
            Marshal.StructureToPtr(data, new IntPtr(pItems.ToInt64() + size), false);
            Assert.Equal(EnumResultCode.E_FAIL, Application.ChangeItems(2, pItems));
            Assert.False(item.Active);
            // An inactive item reports rate -1 even though m_sampleRate is still 500.
            Assert.Equal(-1, item.UpdateRate);
            // An empty batch returns S_FALSE.
            Assert.Equal(EnumResultCode.S_FALSE, Application.ChangeItems(0, pItems));
            Marshal.FreeCoTaskMem(pItems);
        }

        [Fact]
        public void QueryPropertiesAnswersForStandardKnownAndUnknownIds()
        {
            TestElement item = Start(null);
            IntPtr pObject = Object(item);
            // Property ID 3 gives S_FALSE, 5001 from TestElement gives S_OK, and unknown 4711
            // gives S_FALSE.
            Assert.Equal(EnumResultCode.S_FALSE, Application.QueryProperties(pObject, item.ItemID, 3, IntPtr.Zero));
            Assert.Equal(EnumResultCode.S_OK, Application.QueryProperties(pObject, item.ItemID, 5001, IntPtr.Zero));
            Assert.Equal(EnumResultCode.S_FALSE, Application.QueryProperties(pObject, item.ItemID, 4711, IntPtr.Zero));
            // With no object pointer, the element is still found by its item ID.
            Assert.Equal(EnumResultCode.S_OK, Application.QueryProperties(IntPtr.Zero, item.ItemID, 5001, IntPtr.Zero));
            Marshal.FreeCoTaskMem(pObject);
        }

        [Fact]
        public void ShutdownCallsTheShutdownFunction()
        {
            // Clearing the stored function makes Shutdown return E_FAIL.
            Application.m_shutdown = null;
            Assert.Equal(EnumResultCode.E_FAIL, Application.Shutdown());
            bool called = false;
            Application.ShutdownFunction = () => { called = true; return EnumResultCode.S_OK; };
            Assert.Equal(EnumResultCode.S_OK, Application.Shutdown());
            Assert.True(called);
        }

        [Fact]
        public void TerminateDestroysTheElements()
        {
            TestElement item = Start(null);
            // Terminate must call ElementDestroyed on each element and clear its slot in the
            // array.
            Assert.Equal(EnumResultCode.S_OK, Application.Terminate());
            Assert.True(item.Destroyed);
            Assert.Null(Application.NamespaceRoot.GetElementFromArray(item.m_arrayIndex));
        }
    }
}
