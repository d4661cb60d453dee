/*
 * Sets up and runs the OPC server through the toolkit's static Application object, and publishes
 * the device configuration as its address space. Init activates the toolkit license, sets the
 * server identity and options, and installs MyCreator so the toolkit builds MyTransaction and
 * MyClient objects. It then initializes, handles register or unregister arguments, and starts the
 * server. BuildNamespace runs once, guarded by a static flag. It walks every Device's ConfigNode
 * tree, gives each ValueNode a folder, a value item and property items, and gives each ErrorNode
 * four text items, storing the elements back on those nodes. Reads are answered from the element
 * cache; writes go through MyNamespaceElement.ValueNode to the owning Device's RequestWrite.
 */
using System;
using Calrito.OPCToolbox;
using Calrito.OPCToolbox.Server;
using Microsoft.Win32;

namespace TeldaVia.OpcServer
{
    /// <summary>
    /// Klasse die den OPCServer initialisiert
    /// </summary>
    internal sealed class MyOpcServer
    {
        /// <summary>
        /// MyOpcServer private Konstruktor
        /// </summary>
        private MyOpcServer()
        {
        }

        /// <summary>
        /// This flag is shared by the InitNamespace property and BuildNamespace. While it is true
        /// BuildNamespace does nothing, and resetting it through the property lets BuildNamespace
        /// run again.
        /// </summary>
        private static bool initNamespace = false;

        /// <summary>
        /// Flag ob der Namespace schon initialisiert wurde
        /// </summary>
        public static bool InitNamespace
        {
            get 
            { 
                return initNamespace; 
            }
            set
            {
                initNamespace = value;
            }
        }


        /// <summary>
        /// Statische Methode zur Initialisierung des OPC-Servers
        /// </summary>
        /// <param name="shutdown">Object zum handeln des ShutDownRequest, wird vom
        /// OPC Server immer in einem extra Therad aufgerufen</param>
        /// <param name="unreg">Prüft ob der OPC Server im Unregister-Modus gestartet wurde
        /// Wenn true: Der OPC Server deinstalliert sich</param>
        public static void Init(Shutdown shutdown, bool unreg)
        {
            // Advise is called before any other Application setting.
            Application.Advise();

            // ToolKitLizenz Aktivieren: Wir suchen zuerst nach der Vollversion (bei auch dann der Demo) und wenn wir keine Vollversion finden suchen wir nur nach der Demoversion
            uint result = Application.Activate(1, "<LICENSE_KEY_FULL>");
            if (EnumResultCode.FAILED(result))
            {
                result = Application.Activate(1, "<LICENSE_KEY_DEMO>");

                if (EnumResultCode.FAILED(result))
                {
                    MyTrace.WriteLine("OPC Toolkit aktivierung fehlgeschlagen");
                }
            }

            Application.VersionOTS = 402;
            Application.AppType = EnumApplicationType.EXECUTABLE;

            Application.ClsidDA = "{5FC76C2B-524D-4b66-A46F-7BE473D460F9}";
            Application.ProgIdDA = "TeldaVia.OPC.Server";

            Application.VerIndProgIdDA = "TeldaVia.OPC.Server.1";
            Application.DescriptionDA = "TeldaVia OPC Server";

            // This is the HTTP port the toolkit is configured with.
            Application.IpPortHTTP = 8082;
            Application.UrlDA = "";
            Application.MajorVersion = 1;
            Application.MinorVersion = 0;
            Application.BuildNumber = 1;
            Application.VendorInfo = "TeldaVia Dosiertechnik GmbH";
            Application.MinUpdateRateDA = 20;

            Application.ServiceName = "";

            // The namespace delimiter comes from settings, while the property delimiter below is
            // fixed.
            Application.NamespaceDelimiter = MySettings.Default.Delimiter;
            Application.ClientCheckPeriod = 1000;
            Application.PropertyDelimiter = '~';

            // ret starts at S_OK, so the branch without arguments, which ignores the result of
            // "/RegServer", always goes on to Start.
            uint ret = EnumResultCode.S_OK;
            // The shutdown handler and the object factory are assigned before Initialize is
            // called.
            Application.ShutdownFunction = shutdown;
            Application.Creator = new MyCreator();
            if (EnumResultCode.SUCCEEDED(Application.Initialize()))
            {
                if (unreg)
                {
                    // Unregister mode reads the first argument directly. It never reaches Start or
                    // the RunAs registry change.
                    Application.ProcessCommandLine(Environment.GetCommandLineArgs()[1]);
                    MyTrace.WriteLine("Unregserver ausgeführt");
                }
                else
                {
                    if (Environment.GetCommandLineArgs().Length > 1)
                    {
                        // Any first argument, known or not, is passed to the toolkit, and its
                        // result decides whether Start runs.
                        ret = Application.ProcessCommandLine(Environment.GetCommandLineArgs()[1]);
                        // After the command line is processed, the COM AppID entry is set to run
                        // as the interactive user.
                        ConfigureAsInteractiveUser();
                        
                    }
                    else
                    {
                        // Without arguments the server registers itself on every start.
                        Application.ProcessCommandLine("/RegServer");
                        ConfigureAsInteractiveUser();
                    }

                    if (EnumResultCode.SUCCEEDED(ret))
                    {
                        MyTrace.WriteLine("ProcessCommandLine ausgeführt");

                        if (EnumResultCode.SUCCEEDED(Application.Start()))
                        {
                            MyTrace.WriteLine("Toolkit initialisiert");
                        }
                        else
                        {
                            MyTrace.WriteLine("MyOpcServer.Init: Fehler beim Starten des Toolkits");
                        }
                    }
                    else
                    {
                        MyTrace.WriteLine("MyOpcServer.Init: Fehler bei ProcessCommandLine(/RegServer)");
                    }
                }
            }
            else
            {
                MyTrace.WriteLine("MyOpcServer.Init: Fehler bei Initialisierung des Toolkits");
            }
        }

        /// <summary>
        /// Konfiguriert den OPC Server bei der Installation auf den UserModus 
        /// </summary>
        private static void ConfigureAsInteractiveUser()
        {
            try
            {
                RegistryKey AppId;
                // This GUID is the same as ClsidDA above; only the letter case differs, which
                // Windows registry key names ignore. The key is opened writable.
                AppId = Registry.ClassesRoot.OpenSubKey("AppID\\{5FC76C2B-524D-4B66-A46F-7BE473D460F9}", true);

                // RunAs is written when it is absent, when it is a different string, or when it is
                // not a string. It is left alone only when it already reads "Interactive User".
                object obj = AppId.GetValue("RunAs");

                if (obj == null)
                {
                    AppId.SetValue("RunAs", "Interactive User");
                }
                else
                {
                    string myStr = obj as string;

                    if (myStr != null)
                    {
                        if (myStr != "Interactive User")
                        {
                            AppId.SetValue("RunAs", "Interactive User");
                        }
                    }
                    else
                    {
                        AppId.SetValue("RunAs", "Interactive User");
                    }
                }
                // Any exception is swallowed, including the NullReferenceException that follows
                // when OpenSubKey finds no key. The server then continues without the setting.
                AppId.Close();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Prüft Kommandozeilen Parameter ob der OPC-Server im Reg/Unreg Modus gestartet wurde
        /// </summary>
        /// <returns>0 wenn nichts gefunden wurde, 1 bei Parameter Reg, 2 bei Unreg</returns>
        public static int CheckUnRegserver()
        {
            // Only the first argument is checked, ignoring case. For example, "/UnRegServer" gives
            // 2, "/foo" gives 0, and no argument gives 0.
            if (System.Environment.GetCommandLineArgs().Length > 1)
            {
                string[] args = System.Environment.GetCommandLineArgs();

                MyTrace.WriteLine("Gestartet mit Parameter: " + Environment.CommandLine);

                if (args[1].Equals("/regserver", StringComparison.InvariantCultureIgnoreCase) == true)
                {
                    return 1;
                }
                if (args[1].Equals("/unregserver", StringComparison.InvariantCultureIgnoreCase) == true)
                {
                    return 2;
                }
            }

            return 0;
        }

        public static void BuildNamespace()
        {
            // The flag is set before building, so a reentrant or later call only logs and returns.
            if (initNamespace == false)
            {
                initNamespace = true;
                Calrito.OPCToolbox.Server.NamespaceElement tag;

                MyTrace.WriteLine("OPC Namespace wird aufgebaut");

                foreach (Device device in Project.CurrentProject.Devices)
                {
                    // Null devices and devices with an empty name are skipped together with their
                    // whole node tree.
                    if (device != null)
                    {
                        if (!String.IsNullOrEmpty(device.DeviceName))
                        {
                            MyTrace.WriteLine("OPC Namespace: Erzeuge Gerät " + device.DeviceName);
                            tag = new NamespaceElement();
                            // Device names are trimmed but not passed through ProcessName, unlike
                            // node and value names.
                            tag.Name = device.DeviceName.Trim();
                            tag.AccessRights = Calrito.OPCToolbox.Server.EnumAccessRights.READABLE;
                            tag.Datatype = typeof(Int16);
                            tag.IoMode = Calrito.OPCToolbox.Server.EnumIoMode.NONE;
                            tag.HasChildren = true;
                            Application.NamespaceRoot.AddChild(tag);

                            RecurseConfigNodes(device.Nodes, tag);
                        }
                    }
                }
                // Ready is called only after every device subtree has been added.
                Calrito.OPCToolbox.Server.Application.Ready();
                MyTrace.WriteLine("OPC Namespace bereit");
            }
            else
            {
                MyTrace.WriteLine("BuildNamespace erneut aufgerufen nach initialisierung, keine Neuinitialisierung ist erfolgt.");
            }
        }

        /// <summary>
        /// Erzeugt den OPC-Namespace
        /// </summary>
        /// <param name="nodes">ConfigNode Objekte</param>
        /// <param name="parenttag">parenttag Objekt</param>
        private static void RecurseConfigNodes(System.Collections.ObjectModel.Collection<ConfigNode> nodes, NamespaceElement parenttag)
        {
            NamespaceElement tag;

            foreach (ConfigNode configNode in nodes)
            {
                try
                {
                    tag = new NamespaceElement();
                    tag.Name = ProcessName(configNode.Name.Trim());
                    tag.AccessRights = Calrito.OPCToolbox.Server.EnumAccessRights.READABLE;
                    tag.IoMode = Calrito.OPCToolbox.Server.EnumIoMode.NONE;
                    // The element is a branch when the node has children, values or is an error
                    // node. It is stored on the ConfigNode for later access.
                    tag.HasChildren = configNode.HasChildren || configNode.HasValues || configNode.IsErrorNode();
                    configNode.Opcelement = tag;

                    parenttag.AddChild(tag);

                    // Children of error nodes are not published.
                    if (configNode.HasChildren == true && !configNode.IsErrorNode())
                    {
                        RecurseConfigNodes(configNode.Childs, tag);
                    }

                    if (configNode.HasValues)
                    {
                        AddValues(tag, configNode);
                    }

                    // Error items are added for any node that has an ErrorNode, independent of
                    // IsErrorNode.
                    if (configNode.ErrorNode != null)
                    {
                        AddError(tag, configNode);
                    }
                }
                catch (NullReferenceException nre)
                {
                    // A NullReferenceException, such as from a null Name, is logged and the rest
                    // of this node is skipped. Elements already added stay in the namespace, and
                    // the loop goes on with the next sibling.
                    MyTrace.WriteLine("MyOpcServer.RecurseConfigNodes: " + nre.ToString() + ", " + nre.Message + ", " + nre.Source + ", " + parenttag.Name);
                }
            }
        }

        /// <summary>
        /// Erzeugt einen oder mehrere OPC-Items im Namespace für die Fehlerbehandlung
        /// </summary>
        /// <param name="parenttag"></param>
        /// <param name="configNode"></param>
        private static void AddError(NamespaceElement parenttag, ConfigNode configNode)
        {
            // Four readable string items are created: Text, Date, Time and System_Nr. Each is
            // stored on the ErrorNode and gets its initial value right after it is added, without
            // an explicit quality, unlike AddProperties.
            NamespaceElement tag = new NamespaceElement();

            // Fehlertext
            tag.Name = "Text";
            tag.AccessRights = Calrito.OPCToolbox.Server.EnumAccessRights.READABLE;
            tag.Datatype = typeof(String);
            tag.IoMode = Calrito.OPCToolbox.Server.EnumIoMode.REPORT;
            tag.HasChildren = false;
            configNode.ErrorNode.Opctext = tag;

            parenttag.AddChild(tag);
            tag.ValueChanged(new Calrito.OPCToolbox.Server.ValueQT(configNode.ErrorNode.Text));

            // Fehlerdatum
            tag = new NamespaceElement();
            tag.Name = "Date";
            tag.AccessRights = Calrito.OPCToolbox.Server.EnumAccessRights.READABLE;
            tag.Datatype = typeof(String);
            tag.IoMode = Calrito.OPCToolbox.Server.EnumIoMode.REPORT;
            tag.HasChildren = false;
            configNode.ErrorNode.Opcdate = tag;

            parenttag.AddChild(tag);
            tag.ValueChanged(new Calrito.OPCToolbox.Server.ValueQT(configNode.ErrorNode.Date));

            // Fehlerzeit
            tag = new NamespaceElement();
            tag.Name = "Time";
            tag.AccessRights = Calrito.OPCToolbox.Server.EnumAccessRights.READABLE;
            tag.Datatype = typeof(String);
            tag.IoMode = Calrito.OPCToolbox.Server.EnumIoMode.REPORT;
            tag.HasChildren = false;
            configNode.ErrorNode.Opctime = tag;

            parenttag.AddChild(tag);
            tag.ValueChanged(new Calrito.OPCToolbox.Server.ValueQT(configNode.ErrorNode.Time));

            // Fehlersystemnr
            tag = new NamespaceElement();
            tag.Name = "System_Nr";
            tag.AccessRights = Calrito.OPCToolbox.Server.EnumAccessRights.READABLE;
            tag.Datatype = typeof(String);
            tag.IoMode = Calrito.OPCToolbox.Server.EnumIoMode.REPORT;
            tag.HasChildren = false;
            configNode.ErrorNode.Opcsystemnr = tag;

            parenttag.AddChild(tag);
            tag.ValueChanged(new Calrito.OPCToolbox.Server.ValueQT(configNode.ErrorNode.SystemNR));
        }

        /// <summary>
        /// Erzeugt OPC-Items im Namespace
        /// </summary>
        /// <param name="parenttag">Parent Item</param>
        /// <param name="configNode">ConfigNode Element</param>
        private static void AddValues(NamespaceElement parenttag, ConfigNode configNode)
        {
            // Each ValueNode becomes a folder plus a leaf item with the same name, and
            // AddProperties adds the property items to the folder. For example, "Temp 1" with
            // ReplaceSpaceUnderscore becomes folder "Temp_1" holding item "Temp_1", RangeMin,
            // RangeMax and three more.
            MyNamespaceElement tag;
            MyNamespaceElement attributeTag;

            foreach (ValueNode valueNode in configNode.Values)
            {
                try
                {
                    tag = new MyNamespaceElement();
                    tag.Name = ProcessName(valueNode.Name.Trim());
                    tag.AccessRights = Calrito.OPCToolbox.Server.EnumAccessRights.READABLE;
                    tag.IoMode = Calrito.OPCToolbox.Server.EnumIoMode.NONE;
                    tag.HasChildren = true;

                    attributeTag = new MyNamespaceElement();
                    attributeTag.Name = ProcessName(valueNode.Name.Trim());
                    attributeTag.AccessRights = Calrito.OPCToolbox.Server.EnumAccessRights.READABLE;
                    attributeTag.Datatype = valueNode.GetValueType;
                    attributeTag.IoMode = Calrito.OPCToolbox.Server.EnumIoMode.REPORT;
                    attributeTag.HasChildren = false;
                    // The configured rate is scaled by 1000, e.g. 5 becomes 5000.
                    attributeTag.UpdateRate = valueNode.UpdateRate * 1000;

                    // "rw" makes the item read-write and "w" makes it write-only. Any other
                    // attribute leaves it readable only.
                    if (valueNode.Attribute == "rw")
                    {
                        attributeTag.AccessRights = Calrito.OPCToolbox.Server.EnumAccessRights.READWRITEABLE;
                    }
                    if (valueNode.Attribute == "w")
                    {
                        attributeTag.AccessRights = Calrito.OPCToolbox.Server.EnumAccessRights.WRITEABLE;
                    }

                    parenttag.AddChild(tag);
                    tag.AddChild(attributeTag);

                    // These links go both ways: MyTransaction follows attributeTag.ValueNode to
                    // route writes, and the ValueNode keeps its element.
                    attributeTag.ValueNode = valueNode;
                    valueNode.Opcelement = attributeTag;

                    AddProperties(tag, valueNode);
                    // Gibt default Wert und Qualitywert mit.
                    valueNode.SetValue(valueNode.Value, Calrito.OPCToolbox.Server.EnumQuality.LAST_KNOWN);
                }
                catch (NullReferenceException nre)
                {
                    MyTrace.WriteLine("MyOpcServer.AddValues: " + nre.ToString() + ", " + nre.Message + ", " + nre.Source + ", " + configNode.Name);
                }
            }
        }

        /// <summary>
        /// When the setting is on, spaces become underscores, e.g. "Max Level" becomes "Max_Level";
        /// otherwise the name is unchanged.
        /// </summary>
        private static string ProcessName(string p)
        {
            if (MySettings.Default.ReplaceSpaceUnderscore)
            {
                return p.Replace(' ', '_');
            }
            return p;
        }

        /// <summary>
        /// Fügt Properties eines Wertes in den Namespace ein
        /// </summary>
        /// <param name="parenttag">Parent Element</param>
        /// <param name="valueNode">Element für das die Properties eingefügt werden sollen</param>
        private static void AddProperties(MyNamespaceElement parenttag, ValueNode valueNode)
        {
            // Five readable items go under the value folder: RangeMin and RangeMax as Int64, unit
            // and attributes as strings, and decimal places as Int32. The last three take their
            // names from resources through ProcessName. Each starts with GOOD quality and is
            // stored on the ValueNode.
            Calrito.OPCToolbox.Server.NamespaceElement tag = new Calrito.OPCToolbox.Server.NamespaceElement();
            tag.Name = "RangeMin";
            tag.AccessRights = Calrito.OPCToolbox.Server.EnumAccessRights.READABLE;
            tag.Datatype = typeof(Int64);
            tag.IoMode = Calrito.OPCToolbox.Server.EnumIoMode.REPORT;

            parenttag.AddChild(tag);
            tag.ValueChanged(new Calrito.OPCToolbox.Server.ValueQT(valueNode.RangeMin, Calrito.OPCToolbox.Server.EnumQuality.GOOD));
            valueNode.OpcRangeMin = tag;

            tag = new NamespaceElement();
            tag.Name = "RangeMax";
            tag.AccessRights = Calrito.OPCToolbox.Server.EnumAccessRights.READABLE;
            tag.Datatype = typeof(Int64);
            tag.IoMode = Calrito.OPCToolbox.Server.EnumIoMode.REPORT;

            parenttag.AddChild(tag);
            tag.ValueChanged(new Calrito.OPCToolbox.Server.ValueQT(valueNode.RangeMax, Calrito.OPCToolbox.Server.EnumQuality.GOOD));
            valueNode.OpcRangeMax = tag;

            tag = new NamespaceElement();
            tag.Name = ProcessName(TeldaVia.OpcServer.Properties.Resources.MeasurementUnit);
            tag.AccessRights = Calrito.OPCToolbox.Server.EnumAccessRights.READABLE;
            tag.Datatype = typeof(String);
            tag.IoMode = Calrito.OPCToolbox.Server.EnumIoMode.REPORT;

            parenttag.AddChild(tag);
            tag.ValueChanged(new Calrito.OPCToolbox.Server.ValueQT(valueNode.Messeinheit, Calrito.OPCToolbox.Server.EnumQuality.GOOD));
            valueNode.OpcMesseinheit = tag;

            tag = new NamespaceElement();
            tag.Name = ProcessName(TeldaVia.OpcServer.Properties.Resources.Attributes);
            tag.AccessRights = Calrito.OPCToolbox.Server.EnumAccessRights.READABLE;
            tag.Datatype = typeof(String);
            tag.IoMode = Calrito.OPCToolbox.Server.EnumIoMode.REPORT;
            
            parenttag.AddChild(tag);
            tag.ValueChanged(new Calrito.OPCToolbox.Server.ValueQT(valueNode.Attribute, Calrito.OPCToolbox.Server.EnumQuality.GOOD));
            valueNode.OpcAttribute = tag;

            tag = new NamespaceElement();
            tag.Name = ProcessName(TeldaVia.OpcServer.Properties.Resources.DecimalPlaces);
            tag.AccessRights = Calrito.OPCToolbox.Server.EnumAccessRights.READABLE;
            tag.Datatype = typeof(Int32);
            tag.IoMode = Calrito.OPCToolbox.Server.EnumIoMode.REPORT;

            parenttag.AddChild(tag);
            tag.ValueChanged(new Calrito.OPCToolbox.Server.ValueQT(valueNode.Dezimal, Calrito.OPCToolbox.Server.EnumQuality.GOOD));
            valueNode.OpcNachkommastellen = tag;

        }
    }

    /// <summary>
    /// Elementen Erzeuger
    /// </summary>
    public class MyCreator : Calrito.OPCToolbox.Server.Creator
    {
        /// <summary>
        /// Erstellt ein Transaction-Objekt
        /// </summary>
        /// <param name="TaType">TaType</param>
        /// <param name="aRequests">aRequests</param>
        /// <returns>MyTransaction Objekt</returns>
        public override Calrito.OPCToolbox.Server.Transaction CreateTransaction(System.Byte TaType, Calrito.OPCToolbox.Server.Request[] aRequests)
        {
            // The toolkit calls this factory, so transactions and clients are this program's
            // subclasses. BuildNamespace creates its elements with new rather than through this
            // factory.
            return new MyTransaction(TaType, aRequests);
        }

        /// <summary>
        /// Erstellt ein NamespaceElement-Objekt
        /// </summary>
        /// <returns>MyNamespaceElement Objekt</returns>
        public override Calrito.OPCToolbox.Server.NamespaceElement CreateNamespaceElement()
        {
            return new MyNamespaceElement();
        }

        /// <summary>
        /// Erstellt ein NamespaceRoot-Objekt
        /// </summary>
        /// <returns>NamespaceRoot Objekt</returns>
        public override Calrito.OPCToolbox.Server.NamespaceRoot CreateNamespaceRoot()
        {
            return new Calrito.OPCToolbox.Server.NamespaceRoot();
        }

        /// <summary>
        /// Erstellt ein Client-Objekt
        /// </summary>
        /// <returns>MyClient Object</returns>
        public override Calrito.OPCToolbox.Server.Client CreateClient()
        {
            return new MyClient();
        }
    }

    /// <summary>
    /// Counts the connected DA and XML-DA clients in one static counter shared by every instance.
    /// </summary>
    public class MyClient : Calrito.OPCToolbox.Server.Client
    {
        private static int clientCount = 0;

        /// <summary>
        /// Gibt die Anzahl der verbundenen OPC-Clients zurück
        /// </summary>
        /// <returns>Anzahl der Clients</returns>
        public static int ClientCount
        {
            get { return clientCount; }
        }

        /// <summary>
        /// Wird vom OPC-ToolKit bei einer neuen OPC-Client Anbindung aufgerufen
        /// </summary>
        /// <returns>Status</returns>
        public override uint CreateClient()
        {
            if ((this.Type == EnumClientType.DA) || (this.Type == EnumClientType.XMLDA))
            {
                string strType = "Unbekannt";
                switch (this.Type)
                {
                    case EnumClientType.DA:
                        strType = "DA";
                        break;
                    case EnumClientType.XMLDA:
                        strType = "XMLDA";
                        break;
                }

                // Interlocked keeps the count correct when clients connect or disconnect on
                // different threads. Create and destroy check the same client types, so the count
                // stays balanced.
                System.Threading.Interlocked.Increment(ref MyClient.clientCount);

                MyTrace.WriteLine("OPC Server: Neuer Client erzeugt (" + strType + ")");
            }

            return base.CreateClient();
        }

        /// <summary>
        /// Wird vom OPC-ToolKit bei einer Trennung der OPC-Client Anbindung aufgerufen
        /// </summary>
        public override uint DestroyClient()
        {
            if ((this.Type == EnumClientType.DA) || (this.Type == EnumClientType.XMLDA))
            {
                string strType = "Unbekannt";
                switch (this.Type)
                {
                    case EnumClientType.DA:
                        strType = "DA";
                        break;
                    case EnumClientType.XMLDA:
                        strType = "XMLDA";
                        break;
                }
                System.Threading.Interlocked.Decrement(ref MyClient.clientCount);

                MyTrace.WriteLine("OPC Server: Client Verbindung getrennt (" + strType + ")");
            }
            return base.DestroyClient();
        }
    }


    /// <summary>
    /// Eigene OPC-Transaction 
    /// </summary>
    public class MyTransaction : Calrito.OPCToolbox.Server.Transaction
    {
        /// <summary>
        /// MyTransaction Konstruktor
        /// </summary>
        public MyTransaction()
            : base()
        {
        }

        /// <summary>
        /// MyTransaction Konstruktor
        /// </summary>
        /// <param name="type">Typ</param>
        /// <param name="request">Request</param>
        public MyTransaction(byte type, Calrito.OPCToolbox.Server.Request[] request)
            : base(type, request)
        {
        }

        public override uint HandleReadRequests()
        {
            // Only property ID 0, the item value itself, is answered here, from the element's
            // cache for this client.
            int j = RequestList.Length;

            for (int i = 0; i < j; i++)
            {
                if (RequestList[i].PropertyID == 0)
                {
                    try
                    {
                        RequestList[i].Value = RequestList[i].NamespaceElement.GetCacheValue(ClientKey);
                        RequestList[i].Complete();
                    }
                    catch (NullReferenceException)
                    {
                    }
                }
            }

            // This finishes the transaction for all requests, including those not completed above.
            return CompleteRequests();
        }

        /// <summary>
        /// OPC-Ausgänge schreiben
        /// </summary>
        /// <returns>Status</returns>
        public override uint HandleWriteRequests()
        {
            // ValuesChanged is called before any write is forwarded.
            ValuesChanged();

            int j = RequestList.Length;
            for (int i = 0; i < j; i++)
            {
                // Only MyNamespaceElement items forward writes. Other elements, such as property
                // and error items, are not forwarded.
                MyNamespaceElement myNamespaceElement = RequestList[i].NamespaceElement as MyNamespaceElement;

                if (myNamespaceElement != null)
                {
                    MyTrace.WriteLine("OPC Server: Schreibanfrage für " + myNamespaceElement.Name);
                    // The raw value data goes to the owning device through
                    // ValueNode.Parent.Device.
                    myNamespaceElement.ValueNode.Parent.Device.RequestWrite(myNamespaceElement.ValueNode, RequestList[i].Value.Data);
                }
            }

            return CompleteRequests();
        }
    }

    /// <summary>
    /// OPC Namespace Element
    /// </summary>
    public class MyNamespaceElement : Calrito.OPCToolbox.Server.NamespaceElement 
    {
        /// <summary>
        /// This is set in AddValues so a write request can find its ValueNode and device.
        /// </summary>
        private ValueNode valueNode;

        /// <summary>
        /// ValueNode
        /// </summary>
        public ValueNode ValueNode
        {
            get { return valueNode; }
            set { valueNode = value; }
        }
    }
}
