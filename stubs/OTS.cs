// STAND-IN for the OPC toolbox's native runtime (the OTS library), which cannot be had here.
// A managed replacement, compiled into Calrito.OPCToolbox.Server, for the calls Application.cs and
// the toolbox classes make: licence activation (always refused), init data, callbacks, the COM
// registration in Registry.ClassesRoot, the namespace elements with their cached values, and the
// completed requests. OTSClientFace.cs serves OPC clients through the same callbacks.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;
using Microsoft.Win32;

namespace Calrito.OPCToolbox.Server
{
    internal static partial class OTS
    {
        /// <summary>
        /// An element as the runtime holds it: its data, its parent and its cached value.
        /// </summary>
        internal class RuntimeElement
        {
            public IntPtr Handle;
            public IntPtr Parent;
            public NamespaceElementData Data;
            public ValueQT Cache = new ValueQT();
        }

        private static readonly object s_lock = new object();
        private static int s_nextHandle;
        private static InitData s_initData;
        private static OTSCallbackFunctions s_callbacks;
        private static bool s_ready;
        private static readonly Dictionary<IntPtr, RuntimeElement> s_elements = new Dictionary<IntPtr, RuntimeElement>();
        private static readonly Dictionary<IntPtr, List<RuntimeElement>> s_elementLists = new Dictionary<IntPtr, List<RuntimeElement>>();
        private static readonly Dictionary<IntPtr, List<int>> s_propertyLists = new Dictionary<IntPtr, List<int>>();
        private static readonly Dictionary<IntPtr, ValueQT> s_completed = new Dictionary<IntPtr, ValueQT>();

        internal static IntPtr NewHandle()
        {
            return new IntPtr(Interlocked.Increment(ref s_nextHandle));
        }

        /// <summary>
        /// The licence check: this stand-in holds no licence, so every key is refused.
        /// </summary>
        internal static uint OTSActivate(short product, string key)
        {
            return EnumResultCode.E_FAIL;
        }

        internal static uint OTSInitialize(InitData initData)
        {
            s_initData = initData;
            return EnumResultCode.S_OK;
        }

        internal static uint OTSAdvise(OTSCallbackFunctions callbacks)
        {
            s_callbacks = callbacks;
            return EnumResultCode.S_OK;
        }

        /// <summary>
        /// /RegServer writes the COM registration from the init data, /UnregServer removes it.
        /// </summary>
        internal static uint OTSProcessCommandLine(string commandLine)
        {
            // A GUID written the way COM writes it: braces, upper case.
            string clsid = new Guid(s_initData.m_clsidDA).ToString("B").ToUpperInvariant();
            string[] keys = { "CLSID\\" + clsid, "AppID\\" + clsid, s_initData.m_progIdDA, s_initData.m_verIndProgIdDA };
            try
            {
                if (commandLine.Trim().Equals("/RegServer", StringComparison.OrdinalIgnoreCase))
                {
                    using (RegistryKey key = Registry.ClassesRoot.CreateSubKey(keys[0]))
                    {
                        key.SetValue("", s_initData.m_descriptionDA);
                        key.SetValue("AppID", clsid);
                        key.CreateSubKey("ProgID").SetValue("", s_initData.m_progIdDA);
                        key.CreateSubKey("VersionIndependentProgID").SetValue("", s_initData.m_verIndProgIdDA);
                        key.CreateSubKey("LocalServer32").SetValue("", System.Reflection.Assembly.GetEntryAssembly() == null ? "" : System.Reflection.Assembly.GetEntryAssembly().Location);
                    }
                    Registry.ClassesRoot.CreateSubKey(keys[1]).SetValue("", s_initData.m_descriptionDA);
                    Registry.ClassesRoot.CreateSubKey(keys[2] + "\\CLSID").SetValue("", clsid);
                    Registry.ClassesRoot.CreateSubKey(keys[3] + "\\CLSID").SetValue("", clsid);
                }
                else if (commandLine.Trim().Equals("/UnregServer", StringComparison.OrdinalIgnoreCase))
                {
                    foreach (string key in keys)
                    {
                        Registry.ClassesRoot.DeleteSubKeyTree(key, false);
                    }
                }
            }
            catch (Exception)
            {
                return EnumResultCode.E_FAIL;
            }
            return EnumResultCode.S_OK;
        }

        internal static uint OTSStart()
        {
            return StartClientFace();
        }

        /// <summary>
        /// The namespace is built: clients may browse, read and write from now on.
        /// </summary>
        internal static uint OTSReady()
        {
            s_ready = true;
            return EnumResultCode.S_OK;
        }

        internal static uint OTSStop()
        {
            StopClientFace();
            return EnumResultCode.S_OK;
        }

        /// <summary>
        /// Destroys every element it holds through the DestroyNamespaceElement callback.
        /// </summary>
        internal static uint OTSTerminate()
        {
            List<RuntimeElement> elements;
            lock (s_lock)
            {
                elements = new List<RuntimeElement>(s_elements.Values);
                s_elements.Clear();
                s_ready = false;
            }
            foreach (RuntimeElement element in elements)
            {
                OTSObjectData objectData = new OTSObjectData();
                objectData.m_objectHandle = element.Handle;
                objectData.m_userData = element.Data.m_userData;
                s_callbacks.m_OTSDestroyNamespaceElement(objectData);
            }
            return EnumResultCode.S_OK;
        }

        /// <summary>
        /// Makes an element below hParent, or in the list hList of a children query, and calls
        /// back CreateNamespaceElement as the runtime does for each element it makes.
        /// </summary>
        internal static uint OTSAddNamespaceElement(IntPtr hParent, IntPtr hList, NamespaceElementData data, ref IntPtr hElement)
        {
            RuntimeElement element = new RuntimeElement();
            element.Handle = NewHandle();
            element.Parent = hParent;
            element.Data = data;
            lock (s_lock)
            {
                if ((hList != IntPtr.Zero) && !s_elementLists.ContainsKey(hList))
                {
                    return EnumResultCode.E_FAIL;
                }
                s_elements[element.Handle] = element;
                if (hList != IntPtr.Zero)
                {
                    s_elementLists[hList].Add(element);
                }
            }
            hElement = element.Handle;
            return s_callbacks.m_OTSCreateNamespaceElement(hParent, element.Handle, data, element.Handle);
        }

        /// <summary>
        /// Sets the data of an element: mask 16 is the user data, the lower bits the rest.
        /// </summary>
        internal static uint OTSSetNamespaceElementData(IntPtr hElement, int mask, IntPtr pData)
        {
            NamespaceElementData data = (NamespaceElementData)Marshal.PtrToStructure(pData, typeof(NamespaceElementData));
            lock (s_lock)
            {
                RuntimeElement element;
                if (!s_elements.TryGetValue(hElement, out element))
                {
                    return EnumResultCode.E_FAIL;
                }
                int userData = (mask & 16) != 0 ? data.m_userData : element.Data.m_userData;
                if ((mask & 15) != 0)
                {
                    element.Data = data;
                }
                element.Data.m_userData = userData;
            }
            return EnumResultCode.S_OK;
        }

        /// <summary>
        /// Takes new values into the cache of the elements.
        /// </summary>
        internal static uint OTSValuesChanged(IntPtr[] hElements, ValueQT[] values)
        {
            uint result = EnumResultCode.S_OK;
            lock (s_lock)
            {
                for (int i = 0; i < hElements.Length; i++)
                {
                    RuntimeElement element;
                    if (s_elements.TryGetValue(hElements[i], out element))
                    {
                        element.Cache = Copy(values[i]);
                    }
                    else
                    {
                        result = EnumResultCode.E_FAIL;
                    }
                }
            }
            return result;
        }

        internal static ValueQT OTSGetCacheValue(IntPtr hElement)
        {
            lock (s_lock)
            {
                RuntimeElement element;
                return s_elements.TryGetValue(hElement, out element) ? Copy(element.Cache) : new ValueQT();
            }
        }

        /// <summary>
        /// Takes the answers of completed requests, by request handle.
        /// </summary>
        internal static uint OTSCompleteRequests(Request[] requests)
        {
            lock (s_lock)
            {
                foreach (Request request in requests)
                {
                    s_completed[request.m_requestHandle] = Copy(request.Value);
                }
            }
            return EnumResultCode.S_OK;
        }

        /// <summary>
        /// The answer of a completed request, taken out of the runtime; null while not completed.
        /// </summary>
        internal static ValueQT TakeCompleted(IntPtr requestHandle)
        {
            lock (s_lock)
            {
                ValueQT value;
                if (s_completed.TryGetValue(requestHandle, out value))
                {
                    s_completed.Remove(requestHandle);
                }
                return value;
            }
        }

        internal static uint OTSAddProperty(IntPtr hList, int propertyID)
        {
            lock (s_lock)
            {
                List<int> list;
                if (!s_propertyLists.TryGetValue(hList, out list))
                {
                    return EnumResultCode.E_FAIL;
                }
                list.Add(propertyID);
            }
            return EnumResultCode.S_OK;
        }

        private static ValueQT Copy(ValueQT value)
        {
            ValueQT copy = new ValueQT(value == null ? null : value.Data, value == null ? EnumQuality.BAD : value.Quality);
            if (value != null)
            {
                copy.TimeStamp = value.TimeStamp;
            }
            return copy;
        }
    }
}
