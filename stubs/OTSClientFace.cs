// STAND-IN for the client face of the OPC toolbox's native runtime: where the real runtime serves
// OPC DA clients over COM and XML-DA, this one serves them on 127.0.0.1 at the init data's HTTP
// port in a plain HTTP form (see README.md), and runs every client action through the callbacks
// that the real runtime calls.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

namespace Calrito.OPCToolbox.Server
{
    internal static partial class OTS
    {
        /// <summary>
        /// A native VARIANT is 24 bytes in a 64-bit process, 16 in a 32-bit one.
        /// </summary>
        private const int VARIANT_SIZE = 24;
        /// <summary>
        /// Listens on a background thread and answers requests one at a time. The URL path names
        /// the action, and the query carries the client, item, value and other arguments. Dispatch
        /// turns these into calls of the application's callbacks, and it keeps the handles of
        /// connected clients and the resolved elements under s_lock. Every answer starts with OK or
        /// ERROR and the result code in eight hex digits, followed by tab-separated lines, and a
        /// failed result gets status 400. StopClientFace closes the listener, which ends the
        /// serving loop.
        /// </summary>
        private static HttpListener s_listener;
        private static readonly List<IntPtr> s_clients = new List<IntPtr>();

        private static uint StartClientFace()
        {
            try
            {
                s_listener = new HttpListener();
                s_listener.Prefixes.Add("http://127.0.0.1:" + s_initData.m_ipPortHTTP + "/");
                s_listener.Start();
            }
            catch (Exception)
            {
                s_listener = null;
                return EnumResultCode.E_FAIL;
            }
            HttpListener listener = s_listener;
            Thread thread = new Thread(() => Serve(listener));
            thread.IsBackground = true;
            thread.Start();
            return EnumResultCode.S_OK;
        }

        private static void StopClientFace()
        {
            if (s_listener != null)
            {
                s_listener.Close();
                s_listener = null;
            }
        }

        private static void Serve(HttpListener listener)
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                StringBuilder answer = new StringBuilder();
                uint result;
                try
                {
                    result = Dispatch(context.Request.Url.AbsolutePath.Trim('/'), context.Request.QueryString, answer);
                }
                catch (Exception e)
                {
                    result = EnumResultCode.E_FAIL;
                    answer.Append(e.Message).Append('\n');
                }
                byte[] body = Encoding.UTF8.GetBytes((EnumResultCode.SUCCEEDED(result) ? "OK" : "ERROR") + " 0x" + result.ToString("X8", CultureInfo.InvariantCulture) + "\n" + answer);
                context.Response.StatusCode = EnumResultCode.SUCCEEDED(result) ? 200 : 400;
                context.Response.ContentType = "text/plain; charset=utf-8";
                context.Response.ContentLength64 = body.Length;
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
                if (context.Request.Url.AbsolutePath.Trim('/') == "shutdown")
                {
                    // The request is answered before the program closes: it may end the process.
                    s_callbacks.m_shutdown();
                }
            }
        }

        private static uint Dispatch(string action, NameValueCollection query, StringBuilder answer)
        {
            if (action == "connect")
            {
                OTSClientData data = new OTSClientData();
                data.m_state = Constants.OTBN_CLIENT_CREATE;
                data.m_type = query["type"] == "XMLDA" ? EnumClientType.XMLDA : EnumClientType.DA;
                IntPtr hClient = NewHandle();
                uint created = s_callbacks.m_OTSChangeClientState(hClient, data);
                if (EnumResultCode.SUCCEEDED(created))
                {
                    lock (s_lock)
                    {
                        s_clients.Add(hClient);
                    }
                    answer.Append("client=").Append(hClient).Append('\n');
                }
                return created;
            }
            if (action == "shutdown")
            {
                return EnumResultCode.S_OK;
            }
            IntPtr client = new IntPtr(long.Parse(query["client"] ?? "0", CultureInfo.InvariantCulture));
            if ((action == "logon") || (action == "logoff") || (action == "disconnect"))
            {
                OTSClientData data = new OTSClientData();
                data.m_state = action == "logon" ? Constants.OTBN_CLIENT_LOGON : action == "logoff" ? Constants.OTBN_CLIENT_LOGOFF : Constants.OTBN_CLIENT_DESTROY;
                data.m_userName = query["user"];
                data.m_password = query["password"];
                uint changed = s_callbacks.m_OTSChangeClientState(client, data);
                if ((action == "disconnect") && EnumResultCode.SUCCEEDED(changed))
                {
                    lock (s_lock)
                    {
                        s_clients.Remove(client);
                    }
                }
                return changed;
            }
            lock (s_lock)
            {
                if (!s_clients.Contains(client))
                {
                    answer.Append("unknown client\n");
                    return EnumResultCode.E_UNEXPECTED;
                }
                if (!s_ready)
                {
                    answer.Append("namespace not ready\n");
                    return EnumResultCode.E_FAIL;
                }
            }
            string[] items = query.GetValues("item") ?? new string[] { "" };
            if (action == "browse")
            {
                return Browse(items[0], answer);
            }
            List<RuntimeElement> elements = new List<RuntimeElement>();
            foreach (string itemID in items)
            {
                RuntimeElement element;
                uint found = Resolve(itemID, out element);
                if (EnumResultCode.FAILED(found))
                {
                    answer.Append("unknown item ").Append(itemID).Append('\n');
                    return found;
                }
                elements.Add(element);
            }
            switch (action)
            {
                case "read":
                    return query["source"] == "cache" ? ReadCache(client, elements, answer) : ReadDevice(client, elements, answer);
                case "write":
                    return Write(client, elements[0], query["value"], answer);
                case "properties":
                    return Properties(elements[0], answer);
                case "activate":
                case "deactivate":
                    return ChangeItems(elements, action == "activate", int.Parse(query["rate"] ?? "0", CultureInfo.InvariantCulture));
            }
            answer.Append("unknown action\n");
            return EnumResultCode.E_FAIL;
        }

        /// <summary>
        /// Finds a held element by item ID; one it does not hold it asks for through
        /// QueryNamespaceElementData, and makes it through CreateNamespaceElement.
        /// </summary>
        private static uint Resolve(string itemID, out RuntimeElement element)
        {
            lock (s_lock)
            {
                element = FindElement(itemID);
                if (element != null)
                {
                    return EnumResultCode.S_OK;
                }
                element = new RuntimeElement();
                element.Handle = NewHandle();
                s_elements[element.Handle] = element;
            }
            uint result = s_callbacks.m_OTSQueryNamespaceElementData(itemID, element.Handle);
            if (EnumResultCode.FAILED(result))
            {
                lock (s_lock)
                {
                    s_elements.Remove(element.Handle);
                }
                element = null;
                return result;
            }
            return s_callbacks.m_OTSCreateNamespaceElement(IntPtr.Zero, element.Handle, element.Data, element.Handle);
        }

        private static RuntimeElement FindElement(string itemID)
        {
            foreach (RuntimeElement element in s_elements.Values)
            {
                if (element.Data.m_itemID == itemID)
                {
                    return element;
                }
            }
            return null;
        }

        /// <summary>
        /// The children of an item ID ("" for the root): those it holds, or else those the
        /// application adds through QueryNamespaceElementChildren.
        /// </summary>
        private static uint Browse(string itemID, StringBuilder answer)
        {
            List<RuntimeElement> children = new List<RuntimeElement>();
            lock (s_lock)
            {
                RuntimeElement parent = FindElement(itemID);
                if ((parent != null) || (itemID.Length == 0))
                {
                    IntPtr hParent = parent == null ? IntPtr.Zero : parent.Handle;
                    children.AddRange(Array.FindAll(new List<RuntimeElement>(s_elements.Values).ToArray(), e => e.Parent == hParent));
                }
            }
            if ((children.Count == 0) && (itemID.Length > 0))
            {
                IntPtr hList = NewHandle();
                lock (s_lock)
                {
                    s_elementLists[hList] = children;
                }
                uint result = s_callbacks.m_OTSQueryNamespaceElementChildren(itemID, hList);
                lock (s_lock)
                {
                    s_elementLists.Remove(hList);
                }
                if (EnumResultCode.FAILED(result))
                {
                    return result;
                }
            }
            foreach (RuntimeElement child in children)
            {
                answer.Append(child.Data.m_itemID).Append('\t').Append(child.Data.m_name).Append('\t')
                    .Append(child.Data.m_hasChildren == 1 ? "node" : "item").Append('\t')
                    .Append(NamespaceElement.GetSysType(child.Data.m_datatype)).Append('\t')
                    .Append(child.Data.m_accessRights).Append('\n');
            }
            return EnumResultCode.S_OK;
        }

        private static OTSRequestData NewRequest(IntPtr client, RuntimeElement element)
        {
            OTSRequestData request = new OTSRequestData();
            request.m_objectHandle = element.Handle;
            request.m_userData = element.Data.m_userData;
            request.m_requestHandle = NewHandle();
            request.m_clientHandle = client;
            return request;
        }

        private static void AppendValue(StringBuilder answer, RuntimeElement element, object data, int quality, DateTime timeStamp)
        {
            answer.Append(element.Data.m_itemID).Append('\t').Append(Convert.ToString(data, CultureInfo.InvariantCulture)).Append('\t')
                .Append(quality.ToString("X2", CultureInfo.InvariantCulture)).Append('\t')
                .Append(timeStamp.ToString("o", CultureInfo.InvariantCulture)).Append('\n');
        }

        /// <summary>
        /// A read from the device: HandleReadRequests, answered through CompleteRequests.
        /// </summary>
        private static uint ReadDevice(IntPtr client, List<RuntimeElement> elements, StringBuilder answer)
        {
            OTSRequestData[] requests = elements.ConvertAll(e => NewRequest(client, e)).ToArray();
            uint result = s_callbacks.m_handleReadRequests(requests.Length, requests);
            for (int i = 0; i < requests.Length; i++)
            {
                ValueQT value = TakeCompleted(requests[i].m_requestHandle);
                if (value == null)
                {
                    answer.Append(elements[i].Data.m_itemID).Append("\tnot completed\n");
                    result = EnumResultCode.E_FAIL;
                }
                else
                {
                    AppendValue(answer, elements[i], value.Data, value.Quality, value.TimeStamp);
                }
            }
            return result;
        }

        /// <summary>
        /// A read from the cache: QueryCacheValue, which writes into a native VARIANT.
        /// </summary>
        private static uint ReadCache(IntPtr client, List<RuntimeElement> elements, StringBuilder answer)
        {
            foreach (RuntimeElement element in elements)
            {
                OTSObjectData objectData = new OTSObjectData();
                objectData.m_objectHandle = element.Handle;
                objectData.m_userData = element.Data.m_userData;
                OTSValueData value = new OTSValueData();
                value.m_value = Marshal.AllocCoTaskMem(VARIANT_SIZE);
                try
                {
                    Marshal.GetNativeVariantForObject(null, value.m_value);
                    uint result = s_callbacks.m_OTSQueryCacheValue(client, objectData, ref value);
                    if (EnumResultCode.FAILED(result))
                    {
                        return result;
                    }
                    long fileTime = ((long)value.m_timestamp.dwHighDateTime << 32) | (uint)value.m_timestamp.dwLowDateTime;
                    AppendValue(answer, element, Marshal.GetObjectForNativeVariant(value.m_value), value.m_quality, DateTime.FromFileTime(fileTime));
                }
                finally
                {
                    Marshal.FreeCoTaskMem(value.m_value);
                }
            }
            return EnumResultCode.S_OK;
        }

        /// <summary>
        /// A write: the value, turned into the item's type, goes to HandleWriteRequests as a
        /// native VARIANT.
        /// </summary>
        private static uint Write(IntPtr client, RuntimeElement element, string text, StringBuilder answer)
        {
            if ((element.Data.m_accessRights & EnumAccessRights.WRITEABLE) == 0)
            {
                answer.Append("item is not writeable\n");
                return EnumResultCode.E_FAIL;
            }
            object data;
            try
            {
                data = Convert.ChangeType(text, NamespaceElement.GetSysType(element.Data.m_datatype) ?? typeof(string), CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                answer.Append("value does not fit the item's type\n");
                return EnumResultCode.E_FAIL;
            }
            OTSRequestData[] requests = { NewRequest(client, element) };
            OTSValueData[] values = { new OTSValueData() };
            values[0].m_value = Marshal.AllocCoTaskMem(VARIANT_SIZE);
            values[0].m_quality = EnumQuality.GOOD;
            long now = DateTime.Now.ToFileTime();
            values[0].m_timestamp.dwLowDateTime = (int)(now & 0xFFFFFFFF);
            values[0].m_timestamp.dwHighDateTime = (int)(now >> 32);
            try
            {
                Marshal.GetNativeVariantForObject(data, values[0].m_value);
                return s_callbacks.m_handleWriteRequests(1, requests, values);
            }
            finally
            {
                Marshal.FreeCoTaskMem(values[0].m_value);
                TakeCompleted(requests[0].m_requestHandle);
            }
        }

        /// <summary>
        /// The standard properties 1 to 6 from the element's data and cache, then the ones the
        /// application adds through QueryProperties.
        /// </summary>
        private static uint Properties(RuntimeElement element, StringBuilder answer)
        {
            IntPtr hList = NewHandle();
            List<int> added = new List<int>();
            lock (s_lock)
            {
                s_propertyLists[hList] = added;
            }
            OTSObjectData objectData = new OTSObjectData();
            objectData.m_objectHandle = element.Handle;
            objectData.m_userData = element.Data.m_userData;
            IntPtr pObject = Marshal.AllocCoTaskMem(Marshal.SizeOf(objectData));
            uint result;
            try
            {
                Marshal.StructureToPtr(objectData, pObject, false);
                result = s_callbacks.m_OTSQueryProperties(pObject, element.Data.m_itemID, 0, hList);
            }
            finally
            {
                Marshal.FreeCoTaskMem(pObject);
                lock (s_lock)
                {
                    s_propertyLists.Remove(hList);
                }
            }
            ValueQT cache = OTSGetCacheValue(element.Handle);
            answer.Append("1\tItem Canonical DataType\t").Append(NamespaceElement.GetSysType(element.Data.m_datatype)).Append('\n');
            answer.Append("2\tItem Value\t").Append(Convert.ToString(cache.Data, CultureInfo.InvariantCulture)).Append('\n');
            answer.Append("3\tItem Quality\t").Append(cache.Quality.ToString("X2", CultureInfo.InvariantCulture)).Append('\n');
            answer.Append("4\tItem Timestamp\t").Append(cache.TimeStamp.ToString("o", CultureInfo.InvariantCulture)).Append('\n');
            answer.Append("5\tItem Access Rights\t").Append(element.Data.m_accessRights).Append('\n');
            answer.Append("6\tServer Scan Rate\t").Append(s_initData.m_minUpdateRateDA).Append('\n');
            foreach (int propertyID in added)
            {
                answer.Append(propertyID).Append('\n');
            }
            return result;
        }

        /// <summary>
        /// Activates or deactivates items with an update rate: ChangeItems with the items in
        /// native memory.
        /// </summary>
        private static uint ChangeItems(List<RuntimeElement> elements, bool active, int rate)
        {
            int size = Marshal.SizeOf(typeof(OTSItemData));
            IntPtr pItems = Marshal.AllocCoTaskMem(size * elements.Count);
            try
            {
                for (int i = 0; i < elements.Count; i++)
                {
                    OTSItemData item = new OTSItemData();
                    item.m_object.m_objectHandle = elements[i].Handle;
                    item.m_object.m_userData = elements[i].Data.m_userData;
                    item.m_active = active ? (byte)1 : (byte)0;
                    item.m_sampleRate = rate;
                    Marshal.StructureToPtr(item, new IntPtr(pItems.ToInt64() + (i * size)), false);
                }
                return s_callbacks.m_OTSChangeItems((uint)elements.Count, pItems);
            }
            finally
            {
                Marshal.FreeCoTaskMem(pItems);
            }
        }
    }
}
