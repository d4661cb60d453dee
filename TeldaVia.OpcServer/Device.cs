/*
 * Keeps a tree of configuration nodes for one device and keeps their values current over an HTTP
 * data access object. ReadConfigAsync logs on, fetches and parses the configuration on its own
 * thread into Nodes, and reports progress through status events. Ready then indexes every value
 * and error node by path, starts a worker thread that serves queued read and write requests, and
 * starts a timer whose ticks run a full refresh on a further thread. RequestRead and RequestWrite
 * wake the worker through an auto-reset event, and the exit event stops it. The worker and the
 * refresh thread make their hda calls under a lock on hda, and each queue is guarded by its own
 * SyncRoot.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using System.Text.RegularExpressions;
using Calrito.OPCToolbox.Server;
using System.Globalization;

namespace TeldaVia.OpcServer
{
    /// <summary>
    /// Fields marked NonSerialized (connection, timer, threads, events) are left out of
    /// serialization, so a deserialized instance needs them recreated before use.
    /// </summary>
    [Serializable()]
    public class Device : IDisposable
    {
        /// <summary>
        /// Lower bound in seconds for the refresh cycle. RebuildPathLookup starts from this value
        /// and takes a node's rate only when it is at least this large.
        /// </summary>
        private const int MIN_UPDATE_RATE = 5;
        private string deviceName;

        /// <summary>
        /// Stages reported through OnStatusUpdate. Init, LogOn, GetConf and Parse are used while
        /// reading the configuration, Update and Parse during a refresh, and TimerTick when a tick
        /// starts one. IsReady treats Ready and Error as finished.
        /// </summary>
        public enum StatusState
        {
            Init,
            LogOn,
            GetConf,
            Parse,
            Ready,
            Error,
            Update,
            TimerTick
        }

        /// <summary>
        /// Connection for all device traffic. The worker and the refresh thread also use it as
        /// their lock object, so their logon, fetch and logoff calls do not interleave.
        /// </summary>
        [NonSerialized()]
        HttpDataAccess hda;

        /// <summary>
        /// Pending requests for the worker thread. ProcessThread handles writes before reads on
        /// each pass.
        /// </summary>
        Queue<GenericNode> readRequestQueue;
        Queue<GenericNode> writeRequestQueue;

        /// <summary>
        /// Refresh cycle in seconds, handed to the timer as a period in milliseconds (times 1000).
        /// </summary>
        int updateRate;

        /// <summary>
        /// Maps the GetPath of every value and error node in Nodes to that node. It is null until
        /// RebuildPathLookup runs, so GetNode and the refresh need Ready to have been called.
        /// </summary>
        Dictionary<string, GenericNode> lookup;

        [NonSerialized()]
        Timer updateTimer;

        [NonSerialized()]
        Thread readThread;

        [NonSerialized()]
        Thread updateThread;

        /// <summary>
        /// Auto-reset: each Set wakes one WaitAny and then clears itself. Several Sets before the
        /// worker waits collapse into one wake-up, which is enough because each pass drains the
        /// queues.
        /// </summary>
        [NonSerialized()]
        EventWaitHandle NewItemEvent;

        /// <summary>
        /// Manual reset: once set, it stays signalled until Ready resets it, so every later WaitAny
        /// and WaitOne(0) check sees it.
        /// </summary>
        [NonSerialized()]
        EventWaitHandle ExitThreadEvent;

        /// <summary>
        /// WaitAny returns the lowest index when several handles are signalled. With exit at index
        /// 0, a stop wins over a pending new item, and ProcessThread treats a result of 0 as the
        /// signal to stop.
        /// </summary>
        [NonSerialized()]
        WaitHandle[] EventArrayNewOrExit;

        /// <summary>
        /// Captures everything between the first opening and the last closing istwert tag, across
        /// newlines, because the group is greedy. Group 1 holds the value text.
        /// </summary>
        private static Regex regexIstwert = new Regex(@"<istwert>((.|\n)*)</istwert>", RegexOptions.Compiled);

        private bool disposed = false;
        private StatusState status;

        /// <summary>
        /// Setting Status here raises no event; RaiseStatusUpdate sets it and notifies subscribers.
        /// </summary>
        public StatusState Status
        {
            get { return status; }
            set { status = value; }
        }

        /// <summary>
        /// Length of the read queue only, taken without the queue lock.
        /// </summary>
        public int QueueCount
        {
            get { return readRequestQueue.Count; }
        }

        /// <summary>
        /// The setter only traces the change. Ready calls RebuildPathLookup, which overwrites this
        /// value from the node rates before the timer is started or changed, so a value set
        /// beforehand does not reach the timer.
        /// </summary>
        public int UpdateRate
        {
            get { return updateRate; }
            set
            {
                updateRate = value;
                MyTrace.WriteLine("Gerät: " + deviceName + " UpdateRate geändert auf " + updateRate.ToString(CultureInfo.CurrentCulture));
            }
        }

        Collection<ConfigNode> nodes;
        public Collection<ConfigNode> Nodes
        {
            get { return nodes; }
        }

        public string DeviceName
        {
            get { return deviceName; }
            set { deviceName = value; }
        }

        /// <summary>
        /// These credentials and address properties pass straight through to hda, which the
        /// constructor creates, so they can be set on any constructed instance.
        /// </summary>
        public string UserName
        {
            get { return hda.User; }
            set { hda.User = value; }
        }

        public string Password
        {
            get { return hda.Password; }
            set { hda.Password = value; }
        }

        public string HostIP
        {
            get { return hda.ServerHostIP; }
            set { hda.ServerHostIP = value; }
        }

        public int Port
        {
            get { return hda.Port; }
            set { hda.Port = value; }
        }

        /// <summary>
        /// Both events start unsignalled, so a worker started later blocks until a request arrives
        /// or a stop is signalled.
        /// </summary>
        public Device()
        {
            nodes = new Collection<ConfigNode>();

            NewItemEvent = new AutoResetEvent(false);
            ExitThreadEvent = new ManualResetEvent(false);
            EventArrayNewOrExit = new WaitHandle[2];
            EventArrayNewOrExit[0] = ExitThreadEvent;
            EventArrayNewOrExit[1] = NewItemEvent;

            hda = new HttpDataAccess();

            readRequestQueue = new Queue<GenericNode>();
            writeRequestQueue = new Queue<GenericNode>();

            OnInternalReadComplete += new EventHandler<DeviceEventArgs>(Device_OnInternalReadComplete);

            deviceName = "";
        }

        /// <summary>
        /// Forwards the success flag of an internal completion to the OnReadConfigComplete
        /// subscribers.
        /// </summary>
        void Device_OnInternalReadComplete(object sender, DeviceEventArgs e)
        {
            RaiseReadConfigComplete(e.Success);
        }

        public Device(string devicename) : this()
        {
            DeviceName = devicename;
        }

        public Device(string devicename, string userName)
            : this(devicename)
        {
            this.UserName = userName;
        }

        public Device(string devicename, string userName, string password)
            : this(devicename, userName)
        {
            this.Password = password;
        }

        /// <summary>
        /// True once a configuration read or a refresh has ended, whether it succeeded or failed.
        /// False during the intermediate stages.
        /// </summary>
        public bool IsReady()
        {
            return ((Status == StatusState.Ready) || (Status == StatusState.Error));
        }

        /// <summary>
        /// Checks only the worker thread started by Ready; the refresh and configuration threads
        /// are not considered.
        /// </summary>
        public bool IsRunning()
        {
            if (readThread != null)
            {
                if (readThread.IsAlive)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Under the read-queue lock, a node already queued is skipped. The flag is set before
        /// enqueueing, and the event is set only when something was actually added.
        /// </summary>
        public void RequestRead(GenericNode genericNode)
        {
            lock (((ICollection)readRequestQueue).SyncRoot)
            {
                if (!readRequestQueue.Contains(genericNode))
                {
                    genericNode.ReadWrite = GenericNode.ReadWriteFlag.Read;
                    readRequestQueue.Enqueue(genericNode);
                    NewItemEvent.Set();
                }
            }
        }

        /// <summary>
        /// Worker loop. It blocks until exit or a new item arrives, then runs pending writes and
        /// then pending reads. The counts are taken under the locks, but the processing methods
        /// take the locks only briefly, so producers are not blocked while the device is being
        /// contacted. The loop ends when WaitAny returns 0, the exit handle.
        /// </summary>
        private void ProcessThread()
        {
            int numRequests = 0;
            int numWriteRequests = 0;
            int evt = WaitHandle.WaitAny(EventArrayNewOrExit);

            while (evt != 0)
            {
                lock (((ICollection)writeRequestQueue).SyncRoot)
                {
                    numWriteRequests = writeRequestQueue.Count;
                }

                if (numWriteRequests > 0)
                {
                    ProcessWriteRequests();
                }

                lock (((ICollection)readRequestQueue).SyncRoot)
                {
                    numRequests = readRequestQueue.Count;
                }

                if (numRequests > 0)
                {
                    ProcessReadRequests();
                }

                evt = WaitHandle.WaitAny(EventArrayNewOrExit);
            }
            // Kill the thread
        }

        /// <summary>
        /// Drains the write queue one node at a time, sending each one through hda and mapping
        /// errors to qualities. A logon failure puts the node back at the end of the queue after a
        /// 200 ms pause, and any successful write resets the count of such failures. After 10 logon
        /// failures in a row the loop ends with that node still queued, and it is retried on the
        /// next wake-up.
        /// </summary>
        private void ProcessWriteRequests()
        {
            GenericNode genericNode = null;
            int numWriteRequests = 0;
            int deviceRetried = 0;
            ValueNode valueNode;

            lock (((ICollection)writeRequestQueue).SyncRoot)
            {
                numWriteRequests = writeRequestQueue.Count;
            }

            // The exit check uses a zero timeout, so it only polls. A stop therefore takes effect
            // between requests, not in the middle of one.
            while (numWriteRequests > 0 && !ExitThreadEvent.WaitOne(0, false) && deviceRetried < 10)
            {
                // read it out of the queue
                lock (((ICollection)writeRequestQueue).SyncRoot)
                {
                    genericNode = writeRequestQueue.Dequeue();
                    numWriteRequests = writeRequestQueue.Count;
                }

                if (genericNode != null)
                {
                    // Only ValueNodes still flagged Write are sent. Any other node taken from the
                    // queue is dropped.
                    valueNode = genericNode as ValueNode;

                    if (valueNode != null)
                    {
                        if (valueNode.ReadWrite == GenericNode.ReadWriteFlag.Write)
                        {
                            lock (hda)
                            {
                                try
                                {
                                    // The request goes out through the node's SetPath. Success
                                    // clears the consecutive logon-failure count.
                                    hda.SetDP(valueNode.SetPath);
                                    deviceRetried = 0;
                                }
                                catch (WriteValueException)
                                {
                                    // On a failed write the node keeps its current value, and only
                                    // its quality is changed.
                                    valueNode.SetValue(valueNode.Value, EnumQuality.BAD);
                                }
                                catch (System.TimeoutException)
                                {
                                    valueNode.SetValue(valueNode.Value, EnumQuality.COMM_FAILURE);
                                }
                                catch (DeviceFailureException)
                                {
                                    valueNode.SetValue(valueNode.Value, EnumQuality.COMM_FAILURE);
                                }
                                catch (LogOnErrorException)
                                {
                                    valueNode.SetValue(valueNode.Value, EnumQuality.UNCERTAIN);
                                    System.Threading.Thread.Sleep(200);
                                    deviceRetried++;
                                    lock (((ICollection)writeRequestQueue).SyncRoot)
                                    {
                                        writeRequestQueue.Enqueue(valueNode);
                                        numWriteRequests = writeRequestQueue.Count;
                                    }
                                }

                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Drains the read queue but gives way to writes. Each read fetches the node's GetPath,
        /// merges the parsed response into the configuration nodes next to it, and then sets the
        /// node's value from the istwert tag.
        /// </summary>
        private void ProcessReadRequests()
        {
            // take the request off the queue and process them, write the results into the request object
            GenericNode genericNode = null;
            int numRequests = 0;
            int deviceRetried = 0;
            ValueNode valueNode;
            byte quality;
            string content;
            TreeLink tLink;
            Match m;

            lock (((ICollection)readRequestQueue).SyncRoot)
            {
                numRequests = readRequestQueue.Count;
            }

            while (numRequests > 0 && !ExitThreadEvent.WaitOne(0, false))
            {
                lock (((ICollection)writeRequestQueue).SyncRoot)
                {
                    if (writeRequestQueue.Count > 0)
                    {
                        // Setting the event before the break makes the next WaitAny in
                        // ProcessThread return at once. Writes then go first, and the remaining
                        // reads follow in the same pass.
                        NewItemEvent.Set();
                        break;
                    }
                }

                lock (((ICollection)readRequestQueue).SyncRoot)
                {
                    if (readRequestQueue.Count > 0)
                    {
                        genericNode = readRequestQueue.Dequeue();
                    }
                    numRequests = readRequestQueue.Count;
                }

                if (genericNode != null)
                {
                    valueNode = genericNode as ValueNode;

                    if (valueNode != null)
                    {
                        if (valueNode.ReadWrite == GenericNode.ReadWriteFlag.Read)
                        {
                            lock (hda)
                            {
                                // Quality starts at GOOD and content empty, and each catch lowers
                                // the quality. The finally block runs for every outcome, including
                                // exceptions not caught here, so the node's quality is always
                                // updated.
                                quality = EnumQuality.GOOD;
                                content = "";

                                try
                                {
                                    content = hda.GetDP(valueNode.GetPath);
                                    deviceRetried = 0;
                                }
                                catch (LogOnErrorException)
                                {
                                    // The node was dequeued above, so this puts it back at the end
                                    // of the read queue after a 200 ms pause. After 10 logon
                                    // failures in a row the read is given up; any successful read
                                    // resets the count. Meanwhile the value is reported as
                                    // UNCERTAIN.
                                    System.Threading.Thread.Sleep(200);
                                    if (++deviceRetried < 10)
                                    {
                                        RequestRead(valueNode);
                                        numRequests = QueueCount;
                                    }
                                    quality = EnumQuality.UNCERTAIN;
                                }
                                catch (DeviceFailureException)
                                {
                                    quality = EnumQuality.DEVICE_FAILURE;
                                }
                                catch (ReadValueException)
                                {
                                    quality = EnumQuality.SENSOR_FAILURE;
                                }
                                catch (TimeoutException)
                                {
                                    quality = EnumQuality.BAD;
                                }
                                finally
                                {
                                    // The response is parsed into a fresh tree (it is empty after
                                    // a failure) and merged without structural changes. If the
                                    // parent carries the same name as the node, for example value
                                    // X under node X, the grandparent's children are updated;
                                    // otherwise the parent's children are.
                                    tLink = new TreeLink();
                                    ConfigParser.ParseConfig(content, tLink);

                                    if (valueNode.Parent != null)
                                    {
                                        if (valueNode.Parent.Name == valueNode.Name)
                                        {
                                            if (valueNode.Parent.Parent != null)
                                            {
                                                if (valueNode.Parent.Parent.HasChildren)
                                                    ConfigConverter.UpdateConfig(valueNode.Parent.Parent.Childs, tLink,false);
                                            }
                                        }
                                        else
                                        {
                                            if (valueNode.Parent.HasChildren)
                                                ConfigConverter.UpdateConfig(valueNode.Parent.Childs, tLink,false);
                                        }
                                    }
                                    // When the tag matches, the extracted text is stored with the
                                    // quality. Otherwise the old value is kept and only the
                                    // quality changes, so a failed read leaves the last known
                                    // value in place.
                                    m = regexIstwert.Match(content);

                                    if (m.Success)
                                    {
                                        valueNode.SetValue(m.Groups[1].Value, quality, true);
                                    }
                                    else
                                    {
                                        valueNode.SetValue(valueNode.Value, quality);
                                    }
                                }
                            }
                        }
                    }
                }

            }
        }

        /// <summary>
        /// The state is stored before subscribers are notified, so a handler that reads Status sees
        /// the new state. The delegate is copied to a local so that an unsubscribe between the null
        /// check and the call cannot leave it null. The int is a progress figure, for example 16,
        /// 33, 49, 67 and 83 during a refresh.
        /// </summary>
        private void RaiseStatusUpdate(StatusState statusEnum, int status)
        {
            this.status = statusEnum;
            EventHandler<StatusEventArgs> localEventStatusUpdate = OnStatusUpdate;

            if (localEventStatusUpdate != null)
            {
                localEventStatusUpdate(this, new StatusEventArgs(statusEnum, status));
            }
        }

        private void RaiseReadConfigComplete(bool success)
        {
            // Copied to a local for the same reason as in RaiseStatusUpdate.
            EventHandler<DeviceEventArgs> localEventDeviceReadConfigComplete = OnReadConfigComplete;

            if (localEventDeviceReadConfigComplete != null)
            {
                localEventDeviceReadConfigComplete(this, new DeviceEventArgs(this, success));
            }
        }

        internal event EventHandler<StatusEventArgs> OnStatusUpdate;
        internal event EventHandler<DeviceEventArgs> OnReadConfigComplete;

        private event EventHandler<DeviceEventArgs> OnInternalReadComplete;

        /// <summary>
        /// Timer callback, run on a timer thread; state is not used. Each tick starts a new refresh
        /// thread and overwrites updateThread, so Stop joins only the most recent one.
        /// </summary>
        public void UpdateAll(object state)
        {
            ThreadStart startAll = new ThreadStart(UpdateAllThread);
            updateThread = new Thread(startAll);
            updateThread.Start();

            MyTrace.WriteLine("UpdateThread gestartet.");
            RaiseStatusUpdate(StatusState.TimerTick, 0);
        }

        /// <summary>
        /// Full refresh. Every indexed node goes into a checklist keyed by path. The thread logs on
        /// if needed, fetches all data under the hda lock, and parses it into the tree of a
        /// temporary Device. Each returned value or error node whose path is indexed is copied onto
        /// the live node and crossed off the checklist, and whatever remains is marked BAD. The
        /// thread then logs off.
        /// </summary>
        private void UpdateAllThread()
        {
            //Speicher freigeben
            GC.Collect();
            GC.WaitForPendingFinalizers();

            try
            {
                string deviceContent;

                // Every indexed node starts here. Whatever is still present after the merge was
                // not in this response.
                Dictionary<string, GenericNode> checkList = new Dictionary<string, GenericNode>();

                foreach (GenericNode node in lookup.Values)
                {
                    checkList.Add(node.GetPath, node);
                }

                lock (hda)
                {
                    this.RaiseStatusUpdate(Device.StatusState.LogOn, 16);

                    if (!hda.LoggedIn)
                    {
                        // If logon fails, every indexed value node goes BAD and the refresh ends
                        // in Error without reaching Ready.
                        if (!hda.Logon())
                        {
                            RaiseStatusUpdate(StatusState.Error, 0);

                            foreach (GenericNode node in checkList.Values)
                            {
                                ValueNode valueNode = node as ValueNode;

                                if (valueNode != null)
                                {
                                    valueNode.SetValue(valueNode.Value, Calrito.OPCToolbox.Server.EnumQuality.BAD);
                                }
                            }
                            MyTrace.WriteLine("UpdateThread: Konnte nicht einloggen");
                            return;
                        }
                        else
                        {
                            MyTrace.WriteLine("UpdateThread: LogIn erfolgreich (Session: " + hda.SessionId + ")");
                        }
                    }

                    this.RaiseStatusUpdate(Device.StatusState.Update, 33);

                    MyTrace.WriteLine("UpdateThread: Hole Messwerte");

                    deviceContent = hda.GetAll();

                    MyTrace.WriteLine("UpdateThread: Messwerte geholt. Datenlänge: " + deviceContent.Length + " bytes");
                }

                TreeLink tLink = new TreeLink();
                // A throwaway Device is the target for ConvertConfig, so the live tree in Nodes is
                // not replaced. Its nodes are only read by UpdateAllRecurse and then disposed with
                // it.
                Device device = new Device();

                this.RaiseStatusUpdate(Device.StatusState.Parse, 49);

                MyTrace.WriteLine("UpdateThread: Verarbeite Daten");

                ConfigParser.ParseConfig(deviceContent, tLink);

                // Drops the reference to the response string, and later to the tree, once they are
                // no longer needed, so they can be collected while the refresh continues.
                deviceContent = string.Empty;

                this.RaiseStatusUpdate(Device.StatusState.Parse, 67);

                MyTrace.WriteLine("UpdateThread: Erzeuge Baumstruktur");

                ConfigConverter.ConvertConfig(device, tLink);

                tLink.Clear();
                tLink = null;

                this.RaiseStatusUpdate(Device.StatusState.Parse, 83);

                MyTrace.WriteLine("UpdateThread: Aktualisiere OPC Werte");

                UpdateAllRecurse(device.nodes, checkList);
                device.Dispose();

                int counter = 0, counterAll = 0;

                MyTrace.WriteLine("UpdateThread: Setzte BAD Quality für " + checkList.Count.ToString(CultureInfo.CurrentCulture) + " Werte");
                // Counts the value nodes that get BAD quality (counter) against all nodes left
                // over (counterAll), including error nodes, which are counted but not changed.
                foreach (GenericNode node in checkList.Values)
                {
                    ValueNode valueNode = node as ValueNode;
                    if (valueNode != null)
                    {
                        valueNode.SetValue(valueNode.Value, Calrito.OPCToolbox.Server.EnumQuality.BAD);
                        counter++;
                    }
                    counterAll++;
                }

                checkList.Clear();
                checkList = null;

                if (counter > 0)
                {
                    MyTrace.WriteLine("UpdateThread: " + counter + " von " + counterAll + " Messwerten nicht aktualisiert.");
                }

                RaiseStatusUpdate(Device.StatusState.Ready, 0);

                MyTrace.WriteLine("UpdateThread: Status: Abgeschlossen");

                // Logs off after every refresh. If logoff fails, the status moves from Ready to
                // Error.
                lock (hda)
                {
                    if (Logoff())
                    {
                        MyTrace.WriteLine("UpdateThread: LogOff erfolgreich. (Session: " + hda.SessionId + ")");
                    }
                    else
                    {
                        RaiseStatusUpdate(StatusState.Error, 0);
                        MyTrace.WriteLine("UpdateThread: LogOff fehlgeschlagen. (Session: " + hda.SessionId + ")");
                    }
                }
            }
            catch (ThreadAbortException)
            {
                // Caught when Stop aborts this thread, so the end is traced. The runtime raises
                // ThreadAbortException again at the end of the catch.
                MyTrace.WriteLine("UpdateThread: Thread abort");
            }
        }

        /// <summary>
        /// Depth first: children are handled before the node's own values. For an indexed value
        /// path the new Istwert is copied with GOOD quality. For an indexed error node, date, id,
        /// system number, text and time are copied. Paths that are not in the index are ignored, so
        /// nodes new in the response are not added.
        /// </summary>
        private void UpdateAllRecurse(Collection<ConfigNode> newNodes, Dictionary<string, GenericNode> checklist)
        {
            foreach (ConfigNode node in newNodes)
            {
                if (node.HasChildren)
                {
                    UpdateAllRecurse(node.Childs, checklist);
                }

                if (node.HasValues)
                {
                    foreach (ValueNode valueNode in node.Values)
                    {
                        ValueNode existingNode;
                        existingNode = GetNode(valueNode) as ValueNode;

                        if (existingNode != null)
                        {
                            // Removing by the new node's path works because GetNode matched the
                            // live node by that same path.
                            checklist.Remove(valueNode.GetPath);
                            existingNode.SetValue(valueNode.Istwert, Calrito.OPCToolbox.Server.EnumQuality.GOOD, true);
                        }
                    }
                }

                if (node.IsErrorNode())
                {
                    ErrorNode existingNode;
                    existingNode = GetNode(node.ErrorNode) as ErrorNode;

                    if (existingNode != null)
                    {
                        checklist.Remove(existingNode.GetPath);
                        existingNode.Date = node.ErrorNode.Date;
                        existingNode.NodeId = node.ErrorNode.NodeId;
                        existingNode.SystemNR = node.ErrorNode.SystemNR;
                        existingNode.Text = node.ErrorNode.Text;
                        existingNode.Time = node.ErrorNode.Time;
                    }
                }
            }
        }

        /// <summary>
        /// Returns at once. The result arrives through OnReadConfigComplete and the status events,
        /// raised on the new thread.
        /// </summary>
        public void ReadConfigAsync()
        {
            ThreadStart startDelegate = new ThreadStart(ReadConfigThread);
            Thread cfgThread = new Thread(startDelegate);
            cfgThread.Start();
        }

        /// <summary>
        /// The progress figure grows by 16 per stage: Init 0, LogOn 16, GetConf 32, Parse 48, Parse
        /// 64, Ready 80. Each failure path reports Error with 0 and completion with false.
        /// </summary>
        private void ReadConfigThread()
        {
            int timeval = 0;
            int delta = 16;

            MyTrace.WriteLine("ReadConfigThread: Starte");
            this.RaiseStatusUpdate(StatusState.Init, timeval);

            timeval += delta;

            this.RaiseStatusUpdate(StatusState.LogOn, timeval);

            timeval += delta;

            // Thanks to short-circuit evaluation, Logon is tried only when not already logged in.
            if (!hda.LoggedIn && !hda.Logon())
            {
                RaiseStatusUpdate(StatusState.Error, 0);
                RaiseReadConfigComplete(false);

                MyTrace.WriteLine("ReadConfigThread: Konnte nicht einloggen");
                return;
            }

            MyTrace.WriteLine("ReadConfigThread: Eingeloggt");

            this.RaiseStatusUpdate(StatusState.GetConf, timeval);
            timeval += delta;

            string content = hda.GetConfig();

            MyTrace.WriteLine("ReadConfigThread: Konfiguration geladen. (Datenlänge: " + content.Length + " bytes)");

            // A null or empty configuration counts as a failure, so no tree is built.
            if (string.IsNullOrEmpty(content))
            {
                RaiseStatusUpdate(StatusState.Error, 0);

                MyTrace.WriteLine("ReadConfigThread: Fehler, keine Konfiguration empfangen.");
                RaiseReadConfigComplete(false);
                return;
            }

            TreeLink tLink = new TreeLink();

            this.RaiseStatusUpdate(StatusState.Parse, timeval);
            timeval += delta;

            MyTrace.WriteLine("ReadConfigThread: Verarbeite Konfiguration");

            ConfigParser.ParseConfig(content, tLink);

            this.RaiseStatusUpdate(StatusState.Parse, timeval);
            timeval += delta;

            MyTrace.WriteLine("ReadConfigThread: Erzeuge Baumstruktur");

            // Converts straight into this device and fills Nodes. The path index is built only
            // when Ready is called later.
            ConfigConverter.ConvertConfig(this, tLink);
            
            this.RaiseStatusUpdate(StatusState.Ready, timeval);

            RaiseReadConfigComplete(true);

            MyTrace.WriteLine("ReadConfigThread: Konfiguration lesen beendet.");
        }

        public bool Logon()
        {
            return hda.Logon();
        }

        public bool Logoff()
        {
            return hda.Logoff();
        }

        /// <summary>
        /// Order matters. The index is built first because it also sets updateRate from the nodes.
        /// The exit event is cleared so the new worker does not stop at once. Each call starts a
        /// new worker thread. The timer's due time is 0, so the first refresh begins immediately,
        /// and later ones follow every updateRate seconds, for example 5000 ms at the minimum rate
        /// of 5.
        /// </summary>
        public void Ready()
        {
            RebuildPathLookup();

            ExitThreadEvent.Reset();

            if (!hda.LoggedIn)
            {
                hda.Logon();
            }

            readThread = new Thread(new ThreadStart(ProcessThread));
            readThread.Start();

            if (updateTimer == null)
            {
                updateTimer = new Timer(new TimerCallback(UpdateAll), null, 0, updateRate * 1000);
                MyTrace.WriteLine("UpdateTimer initialisiert. Zyklus: " + updateRate + " Sekunden.");
            }
            else
            {
                // Wenn der Update Timer bereits erzeugt wurde,
                // starte ihn neu, mit möglicherweise neuem UpdateRate

                try
                {
                    // Change applies the new period to the existing timer. If that timer was
                    // already disposed, a new one is created in its place.
                    updateTimer.Change(0, updateRate * 1000);
                    MyTrace.WriteLine("UpdateTimer initialisiert. Zyklus: " + updateRate + " Sekunden.");
                }
                catch (ObjectDisposedException)
                {
                    updateTimer = new Timer(new TimerCallback(UpdateAll), null, 0, updateRate * 1000);
                    MyTrace.WriteLine("UpdateTimer initialisiert. Zyklus: " + updateRate + " Sekunden.");
                }
            }
        }

        public void Stop()
        {
            // thread soll jetzt aufhören, evtl. schon gequeue'te read requests
            // werden noch ausgelesen.

            ExitThreadEvent.Set();

            if (readThread != null)
            {
                if (readThread.IsAlive)
                {
                    // Each thread gets up to 1500 ms to end on its own before it is aborted.
                    readThread.Join(1500);
                    if (readThread.IsAlive)
                    {
                        readThread.Abort();

                        MyTrace.WriteLine("ReaderThread abgebrochen");
                    }
                    else
                    {
                        MyTrace.WriteLine("ReaderThread normal beendet");
                    }
                }
                else
                {
                    MyTrace.WriteLine("ReaderThread beendet");
                }
                readThread = null;
            }

            if (updateThread != null)
            {
                if (updateThread.IsAlive)
                {
                    updateThread.Join(1500);
                    if (updateThread.IsAlive)
                    {
                        updateThread.Abort();
                        MyTrace.WriteLine("UpdateThread abgebrochen");
                    }
                    else
                    {
                        MyTrace.WriteLine("UpdateThread normal beendet");
                    }
                }
                else
                {
                    MyTrace.WriteLine("UpdateThread beendet");
                }
                updateThread = null;
            }

            if (updateTimer != null)
            {
                // Setzt den update-Timer-Thread auf halt
                try
                {
                    // Due time and period of -1 stop any further callbacks before the timer is
                    // disposed. A timer disposed elsewhere is ignored, and the field is cleared
                    // either way.
                    updateTimer.Change(-1, -1);
                    updateTimer.Dispose();
                    MyTrace.WriteLine("UpdateTimer gestoppt");
                }
                catch (ObjectDisposedException)
                {
                }
                finally
                {
                    updateTimer = null;
                }
            }
            hda.Logoff();
        }

        /// <summary>
        /// Under the write-queue lock the node takes the new formatted value and the Write flag
        /// even when it is already queued. Because the queue holds that same node, the pending
        /// request picks up the newest value instead of adding a second entry.
        /// </summary>
        internal void RequestWrite(ValueNode valueNode, object newValue)
        {
            lock (((ICollection)writeRequestQueue).SyncRoot)
            {
                valueNode.SetFormattedValue(newValue);
                valueNode.ReadWrite = GenericNode.ReadWriteFlag.Write;

                if (!writeRequestQueue.Contains(valueNode))
                {
                    writeRequestQueue.Enqueue(valueNode);
                    NewItemEvent.Set();
                }
            }
        }

        /// <summary>
        /// Replaces the index and resets the rate to the minimum before walking the tree. The rate
        /// ends up as the largest cyclic node rate of at least 5. For example, cyclic rates of 3,
        /// 10 and 30 give 30, and if no cyclic node reaches 5 the rate stays 5.
        /// </summary>
        public void RebuildPathLookup()
        {
            lookup = new Dictionary<string, GenericNode>();
            updateRate = MIN_UPDATE_RATE;
            RebuildPathLookupRecurse(nodes);
        }

        /// <summary>
        /// Finds the live node with the same GetPath as the given node, or returns null if the path
        /// is not indexed.
        /// </summary>
        public GenericNode GetNode(GenericNode node)
        {
            if (lookup.ContainsKey(node.GetPath))
            {
                return lookup[node.GetPath];
            }

            return null;
        }

        private void RebuildPathLookupRecurse(Collection<ConfigNode> nodes)
        {
            foreach (ConfigNode node in nodes)
            {
                if (node.HasChildren)
                {
                    RebuildPathLookupRecurse(node.Childs);
                }

                if (node.HasValues)
                {
                    foreach (ValueNode valueNode in node.Values)
                    {
                        // Dictionary.Add throws ArgumentException if two nodes share a path, and
                        // the rebuild stops there.
                        lookup.Add(valueNode.GetPath, valueNode);
                        // Only rates larger than the current one are considered, and only for
                        // nodes marked cyclic, so the largest qualifying rate wins.
                        if (updateRate == -1 || updateRate < valueNode.UpdateRate)
                        {
                            if (valueNode.Cyclic == "cyclic")
                            {
                                if (valueNode.UpdateRate >= MIN_UPDATE_RATE)
                                {
                                    updateRate = valueNode.UpdateRate;
                                }
                            }
                        }
                    }
                }

                if (node.IsErrorNode())
                {
                    // Error nodes are indexed too, so a refresh can update them by path.
                    lookup.Add(node.ErrorNode.GetPath, node.ErrorNode);
                }
            }

        }

        #region IDisposable Members

        /// <summary>
        /// Explicit disposal also frees the managed parts and suppresses the finalizer, since the
        /// cleanup is already done.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Both paths signal exit and log off. Explicit disposal then waits for the worker, closes
        /// the events, disposes the timer, drops the thread references and removes all event
        /// subscribers. After the first call the disposed flag makes later calls do nothing.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                // Stop the threads first
                ExitThreadEvent.Set();
                hda.Logoff();

                if (disposing)
                {
                    // Dispose managed resources here, once the read thread has left its loop
                    if (readThread != null)
                    {
                        // Join has no timeout, so this blocks until the worker sees the exit event
                        // after finishing its current request.
                        readThread.Join();
                    }
                    ExitThreadEvent.Close();
                    NewItemEvent.Close();

                    if (updateTimer != null)
                    {
                        updateTimer.Dispose();
                    }

                    readThread = null;
                    updateThread = null;

                    EventArrayNewOrExit = null;

                    OnReadConfigComplete = null;
                    OnStatusUpdate = null;
                }
            }
            disposed = true;
        }

        /// <summary>
        /// Runs only when Dispose was never called, and skips the managed cleanup.
        /// </summary>
        ~Device()
        {
            Dispose(false);
        }

        #endregion
    }

}
