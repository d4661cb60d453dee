/*
 * Entry point of the OPC server: it loads the settings, starts tracing if enabled, and without
 * command-line arguments shows the language selection on first start and then the main window.
 * With arguments it asks the OPC server for a register or unregister command, initializes the
 * server for it instead of starting the GUI, and deletes the settings when "/remove" is given.
 * After the main window closes, the settings are saved and the OPC toolbox server application is
 * stopped and terminated. CommonAppDataPath builds a version-specific folder under the common
 * application data directory and, when creating it, grants full control to several well-known
 * accounts.
 */
using System;
using System.Windows.Forms;
using System.Reflection;
using System.Globalization;
using System.IO;
using System.Security.Principal;
using System.Security.AccessControl;
using System.Threading;

namespace TeldaVia.OpcServer
{
    internal static class Program
    {
        /// <summary>
        /// Serializes CommonAppDataPath, so two callers cannot create the folder and set its rules
        /// at the same time.
        /// </summary>
        private static object internalSyncObject;

        static Program()
        {
            internalSyncObject = new object();
        }

        public static System.String CommonAppDataPath
        {
            get
            {
                string commonFolderName = System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData);
                string companyName = Application.CompanyName;
                string productName = Application.ProductName;
                string productVersion = Application.ProductVersion;
                string companyFolder = string.Format(CultureInfo.CurrentCulture, "{0}\\{1}", commonFolderName, companyName);
                // Gives "<common>\<company>\<product>\<version>", so every program version gets
                // its own folder under one company folder.
                string appDataPath = string.Format(CultureInfo.CurrentCulture, "{0}\\{1}\\{2}\\{3}", commonFolderName, companyName, productName, productVersion);

                // Entered before the try block and released in finally, so every exception path
                // frees the lock.
                Monitor.Enter(internalSyncObject);
                try
                {
                    //Wenn der Ordner noch nicht vorhanden ist
                    if (!Directory.Exists(appDataPath))
                    {
                        #region Access Control
                        //Verzeichnis erstellen
                        Directory.CreateDirectory(appDataPath);
                        //Alle Control-Rechte vergeben.
                        DirectoryInfo dirInfo = new DirectoryInfo(companyFolder);
                        // The rules are set on the company folder, not the version folder; the
                        // container and object inherit flags carry them down to the product and
                        // version folders.
                        DirectorySecurity securitySetting = dirInfo.GetAccessControl();

                        // Well-known Security Identifiers (SIDs):
                        // http://msdn.microsoft.com/en-us/library/system.security.principal.wellknownsidtype.aspx

                        WellKnownSidType[] allAccounts = new WellKnownSidType[]
                        {
							WellKnownSidType.WorldSid,
							WellKnownSidType.BuiltinUsersSid,
							WellKnownSidType.LocalSystemSid,
							WellKnownSidType.LocalServiceSid,
							WellKnownSidType.NetworkServiceSid
						};

                        FileSystemRights fileControlRights = FileSystemRights.FullControl;

                        foreach (WellKnownSidType accountType in allAccounts)
                        {
                            //alle Nutzer erstellen
                            SecurityIdentifier sid = new SecurityIdentifier(accountType, null);
                            // The SID is turned into an account name, which can differ with the
                            // system language, and the rule is built from that name.
                            NTAccount account = sid.Translate(typeof(NTAccount)) as NTAccount;
                            FileSystemAccessRule rule = new FileSystemAccessRule(
                                account.ToString(),
                                fileControlRights,
                                InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
                                PropagationFlags.None, AccessControlType.Allow);

                            // SetAccessRule replaces any allow rule already present for that
                            // account instead of adding a second one.
                            securitySetting.SetAccessRule(rule);
                        }

                        dirInfo.SetAccessControl(securitySetting);
                        #endregion
                    }

                    DirectoryInfo info = new DirectoryInfo(appDataPath);
                    // If the folder still does not exist, a message is shown and Exit is
                    // requested, but the path is still returned.
                    if (!info.Exists)
                    {
                        MessageBox.Show("Verzeichnis " + info.ToString() + " konnte nicht erzeugt werden.");
                        Application.Exit();
                    }
                }
                catch (System.UnauthorizedAccessException e)
                {
                    MessageBox.Show(e.Source + ": " + e.Message);
                    // The message is shown and the exception is passed on to the caller.
                    throw;
                }
                catch (System.PlatformNotSupportedException)
                {
                    // Plattform ohne Zugriffsrechte (z.B. Mono): das Verzeichnis ist angelegt
                }
                finally
                {
                    Monitor.Exit(internalSyncObject);
                }
                return appDataPath;
            }
        }

        [STAThread]
        static void Main()
        {
            #region Init Settings & Tracer

            // Settings must be loaded first, because the Trace flag and the language come from
            // them.
            MySettings.Load();
            if (MySettings.Default.Trace)
            {
                MyTrace.Init();
                MyTrace.WriteLine("TeldaVia OPC Server (Version " + Assembly.GetExecutingAssembly().GetName().Version.ToString() + ") gestartet (" + DateTime.Now.ToString() + ")");
            }

            #endregion Init Settings & Tracer

            bool startGui = true;
            System.Windows.Forms.Application.EnableVisualStyles();
            System.Windows.Forms.Application.SetCompatibleTextRenderingDefault(false);

            //Prüfe ob Parameter reg oder unreg verwendet wurde
            if (Environment.GetCommandLineArgs().Length <= 1)
            {
                #region Program starten

                //Erster Programmstart?
                if (!MySettings.Default.FirstStart)
                {
                    // Dann Sprache auswählen
                    Application.Run(new LanguageSelectForm());

                    // Set once the language dialog closes and saved immediately, so the dialog
                    // appears only until this first save.
                    MySettings.Default.FirstStart = true;
                    MySettings.Save();
                }
                #endregion Program starten
            }
            else
            {
                #region Programmparameter

                #region Register Server
                // A nonzero result means a register or unregister command was given; whether it
                // equals 2 is passed on as Init's second argument.
                int err = MyOpcServer.CheckUnRegserver();
                if (err != 0)
                {
                    MyOpcServer.Init(null, err == 2);
                    //nicht GUI starten
                    startGui = false;

                    //Prüfe ob "/remove" als Parameter angeführt wurde
                    string[] commandLineArgs = System.Environment.GetCommandLineArgs();
                    for (int i = 0; i < commandLineArgs.Length; i++)
                    {
                        string s = commandLineArgs[i];
                        // Comparing in lowercase lets "/REMOVE" or "/Remove" also delete the
                        // settings.
                        if ("/remove".Equals(s.ToLowerInvariant(), StringComparison.InvariantCulture))
                        {
                            MySettings.Delete();
                        }
                    }
                }
                #endregion Register Server
                #endregion Programmparameter
            }

            if (startGui)
            {
                // Sprache setzen
                Thread.CurrentThread.CurrentUICulture = MySettings.Default.Language;
                CultureInfo.DefaultThreadCurrentUICulture = MySettings.Default.Language;
                try
                {
                    Application.Run(new MainForm());
                }
                catch (Exception e)
                {
                    // Errors from the main window are only logged, so the shutdown steps below
                    // still run.
                    MyTrace.WriteLine("Fehler aufgetreten: " + e.Message + "\tQuelle:" + e.Source);

                }

                // Runs after the main window closes, normally or through an exception: the
                // settings are saved before the OPC server is stopped and terminated.
                MySettings.Save();
                Calrito.OPCToolbox.Server.Application.Stop();
                Calrito.OPCToolbox.Server.Application.Terminate();

                MyTrace.WriteLine("TeldaVia OPC Server beendet (" + DateTime.Now.ToString() + ")");
            }
        }
    }
}
