/*
 * Wraps HTTP access to a measuring device's CGI scripts behind a session key. Logon sends name and
 * password in the query string and keeps the key from the "KEY:" token of the answer. Logoff,
 * GetConfig and GetAll pass that key as the sessionkey parameter and act only while loggedIn is
 * set. GetDP and SetDP post "sessionId request" (SetDP adds a hex MD5 signature) from a worker
 * thread, wait up to 20 seconds on an AutoResetEvent, then read the shared data field and turn its
 * logon_error, fehler and ans tags into a result or an exception. Every public request locks the
 * single web client, so requests run one at a time, and the worker threads run while the caller
 * holds that lock.
 */
using System;
using System.Text;
using System.Net;
using System.IO;
using System.Threading;
using System.Globalization;
using System.Security.Cryptography;
using TeldaVia.OpcServer.Properties;
using System.Text.RegularExpressions;

namespace TeldaVia.OpcServer
{
    /// <summary>
    /// Diese Klasse kapselt die HTTP Zugriffe auf das Messgerät
    /// </summary>
    internal sealed class HttpDataAccess
    {

        #region Konstanten

        //Namen der CGI Skripte
        const string LOGON = "logon.html";
        const string LOGOFF = "logoff.html";
        const string GETCONF = "getconf.html";
        const string GETDP = "getdp.html";
        const string SETDP = "setdp.html";

        #endregion Konstanten

        #region Member

        /// <summary>
        /// Session key from the logon answer; it goes into every later URL or request body and is
        /// hashed into SetDP signatures.
        /// </summary>
        string sessionId;
        string serverHostIP;
        string user;
        string password;
        bool loggedIn;
        int port;
        /// <summary>
        /// Shared with webClient as its Credentials; the User and Password setters change this
        /// object in place, so the client always sends the current values.
        /// </summary>
        NetworkCredential webClientCred;
        MyWebClient webClient;
        /// <summary>
        /// Signalled by the worker threads when they finish or fail; GetDP and SetDP create a fresh
        /// event for every call.
        /// </summary>
        AutoResetEvent readComplete;
        AutoResetEvent writeComplete;
        /// <summary>
        /// Answer body written by ReadSync or WriteSync and read by the waiting caller once the
        /// event is signalled; reads and writes share this one field.
        /// </summary>
        string data;
        /// <summary>
        /// A Thread can only be started once, so GetDP and SetDP replace a thread that has already
        /// run before starting it.
        /// </summary>
        Thread readAsyncThread;
        Thread writeAsyncThread;
        /// <summary>
        /// Exceptions caught on the worker thread, stored here so the waiting caller can rethrow
        /// them on its own thread.
        /// </summary>
        WebException readException;
        WebException writeException;

        #endregion Member

        #region Konstruktoren

        /// <summary>
        /// Konstruktor: Initialisiert die Klasse
        /// </summary>
        public HttpDataAccess()
        {
            webClientCred = new NetworkCredential();
            webClient = new MyWebClient();
            webClient.Credentials = webClientCred;

            // Going through the setters also puts empty strings into the shared credential.
            User = string.Empty;
            Password = string.Empty;

            // Created unstarted, so the first GetDP or SetDP can start them without replacing
            // them.
            readAsyncThread = new Thread(ReadSync);
            writeAsyncThread = new Thread(WriteSync);
        }
        #endregion Konstruktoren

        #region Eigenschaften

        #region LoggedIn

        /// <summary>
        /// Gibt an ob der Benutzer angemeldet ist
        /// </summary>
        public bool LoggedIn
        {
            get { return loggedIn; }
            set { loggedIn = value; }
        }

        #endregion LoggedIn

        #region SessionID

        ///<summary>
        /// SessionID: Gibt die eindeutige Verbidungs-ID des Benutzers zurück
        /// <see cref="string"/>
        ///</summary>
        public string SessionId { get { return sessionId; } }
        #endregion SessionID

        #region Port

        /// <summary>
        /// lokaler Port an den das Gerät angebunden ist
        /// </summary>
        public int Port
        {
            get { return port; }
            set { port = value; }
        }

        #endregion Port

        #region Benutzer

        ///<summary>
        /// User: Benutzername, setzt den NetworkCredential des MyWebClient
        /// implizit auf den angegebenen Benutzernamen
        /// <see cref="string"/>
        ///</summary>
        public string User
        {
            get { return user; }
            set
            {
                user = value;
                webClientCred.UserName = user;
            }
        }
        #endregion Benutzer

        #region Passwort
        ///<summary>
        /// Password: Passwort, setzt den NetworkCredential des MyWebClient
        /// implizit auf das angegebeneh Passwort
        /// <see cref="string"/>
        ///</summary>
        public string Password
        {
            get { return password; }
            set
            {
                password = value;
                webClientCred.Password = password;
            }
        }
        #endregion Passwort

        #region ServerHostIP
        ///<summary>
        /// ServerHostIP: Host Name oder IP Adresse
        /// <see cref="string"/>
        ///</summary>
        public string ServerHostIP
        {
            get { return serverHostIP; }
            set { serverHostIP = value; }
        }
        #endregion ServerHostIP

        #endregion Eigenschaften

        #region Methoden

        /// <summary>
        /// Gibt die URL nach Schema, IP/Host, Port und dem auf dem Server ablaufenden Skript
        /// zurück
        /// </summary>
        /// <param name="file">Name des Skripts</param>
        /// <returns>vollständige URL des Skripts</returns>
        string GetURL(string file)
        {
            return port > 0 && port != 80 ?
                "http://" + serverHostIP + ":" + port + "/cgi-bin/" + file
                : "http://" + serverHostIP + "/cgi-bin/" + file;
        }

        /// <summary>
        /// Führt den Login Vorgang durch.
        /// </summary>
        /// <returns><b>true</b> wenn die Anmeldung erfolgreich war</returns>
        public bool Logon()
        {
            try
            {
                lock (webClient)
                {
                    // Name and password are escaped because they travel in the query string; the
                    // StreamReader's using block also disposes the response stream.
                    Stream stream = webClient.OpenRead(GetURL(LOGON) + "?name=" + Uri.EscapeDataString(user) + "&passwort=" + Uri.EscapeDataString(password));
                    using (StreamReader streamReader = new StreamReader(stream))
                    {
                        string response = streamReader.ReadToEnd();
                        // regexKey takes the first "KEY:" followed by word characters, so an
                        // answer containing "KEY:a1B2" gives sessionId "a1B2"; without a match
                        // loggedIn keeps its old value and false is returned.
                        Match match = regexKey.Match(response);
                        if (match.Success)
                        {
                            sessionId = match.Groups[1].Value;
                            LoggedIn = true;
                            return true;
                        }
                    }
                }
            }
            catch (WebException e)
            {
                // Only WebException is caught here; other exceptions, such as an IOException while
                // reading, reach the caller.
                MyTrace.WriteLine("HttpDataAccess: Logon WebException " + e.Message);
                return false;
            }
            return false;
        }

        /// <summary>
        /// Führt den LogOff Vorgang durch.
        /// </summary>
        /// <returns><b>true</b> wenn der Vorgang erfolgreich war</returns>
        public bool Logoff()
        {
            try
            {
                lock (webClient)
                {
                    // Without an active session nothing is sent and false is returned.
                    if (loggedIn)
                    {
                        // The answer is read only to complete the request; its content is not
                        // checked, so any answer counts as a successful logoff.
                        Stream stream = webClient.OpenRead(GetURL(LOGOFF) + "?sessionkey=" + sessionId);
                        using (StreamReader streamReader = new StreamReader(stream))
                        {
                            streamReader.ReadToEnd();
                        }
                        loggedIn = false;
                        return true;
                    }
                }
            }
            catch (WebException e)
            {
                MyTrace.WriteLine("HttpDataAccess: Logoff WebException " + e.Message);
                return false;
            }
            return false;
        }

        /// <summary>
        /// Versucht die Gerätekonfiguration zu erhalten. Hierzu wird das Skript getconf.html benutzt.
        /// </summary>
        /// <returns>Gibt die vom Gerät erhaltene Antwort zurück</returns>
        /// <see cref="System.String"/> 
        public string GetConfig()
        {
            try
            {
                lock (webClient)
                {
                    if (loggedIn)
                    {
                        // type=0 asks getconf.html for the configuration; GetAll uses type=1 on
                        // the same script.
                        Uri address = new Uri(GetURL(GETCONF) + "?sessionkey=" + sessionId + "&type=0");
                        Stream stream = webClient.OpenRead(address);
                        string response;

                        using (StreamReader streamReader = new StreamReader(stream))
                        {
                            response = streamReader.ReadToEnd();
                        }

                        // regexAns is greedy, so with several ans blocks the result runs from the
                        // first opening tag to the last closing tag.
                        Match match = regexAns.Match(response);
                        if (match.Success)
                        {
                            return match.Groups[1].Value;
                        }
                    }
                }
            }
            catch (WebException e)
            {
                MyTrace.WriteLine("HttpDataAccess: GetConfig WebException " + e.Message);
                // Network errors and a missing ans tag both give an empty string, so callers
                // cannot tell them apart.
                return string.Empty;
            }
            catch (IOException e)
            {
                MyTrace.WriteLine("HttpDataAccess: GetConfig " + e.ToString() + ", " + e.Message + ", " + e.Source);
            }
            return string.Empty;
        }

        /// <summary>
        /// Versucht alle Gerätedaten (Messwerte) zu erhalten. Hierzu wird das Skript getconf.html benutzt.
        /// </summary>
        /// <returns>Gibt die vom Gerät erhaltene Antwort zurück</returns>
        /// <see cref="string"/> 
        public string GetAll()
        {
            try
            {
                lock (webClient)
                {
                    if (loggedIn)
                    {
                        // Same flow as GetConfig, only with type=1 to get the measured values.
                        Uri address = new Uri(GetURL(GETCONF) + "?sessionkey=" + sessionId + "&type=1");
                        Stream stream = webClient.OpenRead(address);
                        string response;

                        using (StreamReader streamReader = new StreamReader(stream))
                        {
                            response = streamReader.ReadToEnd();
                        }
                        Match match = regexAns.Match(response);
                        response = string.Empty;
                        if (match.Success)
                        {
                            return match.Groups[1].Value;
                        }
                    }
                }
            }
            catch (WebException e)
            {
                MyTrace.WriteLine("HttpDataAccess: GetAll WebException " + e.Message);
                return string.Empty;
            }
            catch (IOException e)
            {
                MyTrace.WriteLine("HttpDataAccess: GetAll " + e.ToString() + ", " + e.Message + ", " + e.Source);
            }
            return string.Empty;
        }

        /// <summary>
        /// Gibt den MD5 Hash aus Passwort, Daten und Session-ID als Hex-String zurück.
        /// </summary>
        /// <param name="data">zu signierende Anforderung</param>
        /// <returns>Hash als Hex-String</returns>
        public string GetHash(string data)
        {
            // Password, request and session key are joined in that order, so password "pw", data
            // "x" and key "k" hash the text "pwxk"; ASCII encoding turns characters outside ASCII
            // into '?' before hashing.
            string message = Password + data + sessionId;
            byte[] bytes = Encoding.ASCII.GetBytes(message);

            HashAlgorithm md5 = new MD5CryptoServiceProvider();
            byte[] hashedBytes = md5.ComputeHash(bytes);

            StringBuilder hexStr = new StringBuilder();
            for (int ix = 0; ix < hashedBytes.Length; ix++)
            {
                // "X2" writes two uppercase hex digits per byte, so the 16-byte MD5 result becomes
                // a 32-character string.
                hexStr.Append(hashedBytes[ix].ToString("X2", CultureInfo.InvariantCulture));
            }

            return hexStr.ToString();
        }

        /// <summary>
        /// Versucht einen Schreibvorgang auszuführen, soll z.B. der Soll Wert des Manuellen Modus im Mischer
        /// oder des Messrohres mit einem neuen Wert überschrieben werden, dann wird dieser hier gesendet
        /// </summary>
        /// <param name="setRequest">Beinhaltet den Schreibvorgang für den Controller</param>
        /// <returns><b>true</b> bei Erfolg</returns>
        /// <exception cref="System.TimeoutException">Wird ausgelöst wenn innerhalb des festgelegten Zeitraumes keine Antwort
        /// von der Gerätegegenstelle erfolgt ist</exception>
        public bool SetDP(string setRequest)
        {
            try
            {
                lock (webClient)
                {
                    // Logon is tried once and the request is sent whatever it returns; a rejected
                    // session then shows up as a logon_error in the answer.
                    if (!loggedIn)
                        Logon();

                    //Adresse für das Sende CGI Skript
                    Uri address = new Uri(Uri.EscapeUriString(GetURL(SETDP)));

                    //AutoResetEvent zum warten
                    writeComplete = new AutoResetEvent(false);
                    // Cleared so a failure left from an earlier write is not rethrown for this
                    // one.
                    writeException = null;
                    // A finished or aborted thread cannot be restarted, so a new one is made; a
                    // thread still Running is kept and not started, and the method then falls
                    // through and returns false.
                    if (writeAsyncThread.ThreadState != ThreadState.Running && writeAsyncThread.ThreadState != ThreadState.Unstarted)
                        writeAsyncThread = new Thread(WriteSync);

                    // The signature covers password, request and session key and is appended
                    // directly after the request, giving the body "key request HASH".
                    string hash = GetHash(setRequest);

                    //Thread nur starten wenn er im Status "Unstarted" ist
                    if (writeAsyncThread.ThreadState == ThreadState.Unstarted)
                    {
                        //Thread mit Parametern starten
                        writeAsyncThread.Start(new object[] { address, sessionId + " " + setRequest + hash });
                        // WriteSync signals in its finally block, so this wait ends early on
                        // success, on a network failure and on an abort alike.
                        if (writeComplete.WaitOne(20000, false) == true)
                        {
                            //der Schreibthread hat die Daten gesendet oder ist am Gerät gescheitert
                            if (writeException != null)
                            {
                                throw writeException;
                            }
                            // A logon_error tag means the device rejected the session; clearing
                            // loggedIn makes the next GetDP or SetDP log on again.
                            Match match = regexLogon.Match(data);
                            if (match.Success)
                            {
                                loggedIn = false;
                                MyTrace.WriteLine("HttpDataAccess: SetDP LogOnErrorException");
                                throw new LogOnErrorException(match.Groups[1].Value);
                            }
                            Match ergebnis = regexAns.Match(data);
                            // Only an ans body of exactly "OK" counts as success; any other
                            // answer, including one without an ans tag, becomes a
                            // WriteValueException.
                            if (ergebnis.Success && ergebnis.Groups[1].Value == "OK")
                            {
                                return true;
                            }
                            MyTrace.WriteLine("HttpDataAccess: SetDP WriteValueException");
                            throw new WriteValueException(Resources.ExceptionWriteValue);
                        }
                        else
                        {
                            //es wurde die Timeout Zeit ueberschritten.
                            writeComplete.Reset();

                            //Thread abbrechen
                            writeAsyncThread.Abort();
                            //neue Schreib-Gegenstelle wird auf den nächstenAufruf initialisiert

                            //auf das Ende des Threads warten
                            writeComplete.WaitOne(5000, false);
                            // Reached after the worker was aborted and given up to 5 seconds to
                            // signal from its finally block; the caller always gets a
                            // TimeoutException here.
                            MyTrace.WriteLine("HttpDataAccess: SetDP Timeout");
                            throw new TimeoutException(Resources.ExceptionNoAnswer);
                        }
                    }
                }
            }
            catch (System.Net.WebException e)
            {
                MyTrace.WriteLine("HttpDataAccess: SetDP WebException " + e.Message);
                // Network errors, including those rethrown from the worker, become
                // DeviceFailureException with the original message; TimeoutException and the logon
                // and write exceptions are not caught and pass through.
                throw new DeviceFailureException(e.Message, e);
            }
            catch (IOException e)
            {
                // An IOException is only logged, and the method returns false.
                MyTrace.WriteLine("HttpDataAccess: SetDP " + e.ToString() + ", " + e.Message + ", " + e.Source);
            }
            return false;
        }

        /// <summary>
        /// Veranlaßt das auslesen bestimmter Gerätedaten, z.B. den augenblicklich am Mischer
        /// befindlichen Chlor Wert bei Inline-Mischmaschine
        /// </summary>
        /// <param name="getRequest">Beinhaltet die Leseanforderung für den Controller</param>
        /// <returns>Gibt die vom Gerät erhaltene Antwort zurück</returns>
        /// <exception cref="System.TimeoutException">Wird ausgelöst wenn innerhalb des festgelegten Zeitraumes keine Antwort
        /// von der Gerätegegenstelle erfolgt ist</exception>
        public string GetDP(string getRequest)
        {
            try
            {
                lock (webClient)
                {
                    if (!loggedIn)
                        Logon();

                    //Adresse für das Empfangs CGI Skript
                    Uri address = new Uri(Uri.EscapeUriString(GetURL(GETDP)));

                    //AutoResetEvent zum warten
                    readComplete = new AutoResetEvent(false);
                    //data leeren (für den nächsten Vorgang)
                    data = "";
                    // data was emptied just above and readException is reset here, so a worker
                    // that ends without writing cannot leave an earlier answer or error to be
                    // parsed.
                    readException = null;
                    //Thread neu erstellen wenn er bereits einmal gestartet wurde
                    if (readAsyncThread.ThreadState != ThreadState.Running && readAsyncThread.ThreadState != ThreadState.Unstarted)
                        readAsyncThread = new Thread(ReadSync);
                    //Thread nur starten wenn er im Status "Unstarted" ist
                    if (readAsyncThread.ThreadState == ThreadState.Unstarted)
                    {
                        //Thread mit Parametern starten
                        readAsyncThread.Start(new object[] { address, sessionId + " " + getRequest });
                        // ReadSync signals in each of its catch branches and after a successful
                        // read, so this wait ends early on those paths.
                        if (readComplete.WaitOne(20000, false) == true)
                        {
                            //der Lesethread hat die Daten abgerufen oder ist am Gerät gescheitert
                            if (readException != null)
                            {
                                throw readException;
                            }
                            // Gathers the device's fehler block, which is put in front of the
                            // answer text.
                            string fehlerText = "";

                            Match match = regexLogon.Match(data);
                            if (match.Success)
                            {
                                loggedIn = false;
                                MyTrace.WriteLine("HttpDataAccess: GetDP LogOnErrorException");
                                throw new LogOnErrorException(match.Groups[1].Value);
                            }

                            // For "<fehler>E1</fehler><ans>5</ans>" the fehler match is the whole
                            // "<fehler>E1</fehler>", including the tags, and the method returns
                            // "<fehler>E1</fehler>5".
                            Match fehler = regexFehler.Match(data.Replace("\r\n", string.Empty));
                            // An empty fehler block is ignored, so only the ans content is
                            // returned.
                            if (fehler.Success && fehler.Groups[1].Value.Length > 0)
                            {
                                fehlerText = fehler.Value;
                            }
                            Match ergebnis = regexAns.Match(data);
                            if (ergebnis.Success)
                            {
                                fehlerText += ergebnis.Groups[1].Value;
                                return fehlerText;
                            }

                            MyTrace.WriteLine("HttpDataAccess: GetDP ReadValueException");
                            // An answer with neither logon_error nor ans is reported as an invalid
                            // response.
                            throw new ReadValueException(Resources.ExceptionInvalidResponse);
                        }
                        else
                        {
                            //es wurde die Timeout Zeit überschritten.
                            //AutoResetEvent wurde noch nicht signalisiert.
                            readComplete.Reset();
                            //Thread abbrechen
                            readAsyncThread.Abort();
                            //neue Gegenstelle wird auf den nächstenAufruf initialisiert
                            //auf das Ende des Threads warten
                            readComplete.WaitOne(5000, false);
                            // The aborted reader signals from its ThreadAbortException branch,
                            // which ends the 5-second wait early; the caller then gets the
                            // timeout.
                            MyTrace.WriteLine("HttpDataAccess: GetDP TimeoutException");
                            throw new TimeoutException(Resources.ExceptionNoAnswer);
                        }
                    }
                }
            }
            catch (System.Net.WebException e)
            {
                MyTrace.WriteLine("HttpDataAccess: GetDP WebException " + e.Message);
                // Unlike SetDP, the message comes from resources, and the WebException is kept as
                // the inner exception.
                throw new DeviceFailureException(Resources.ExceptionDeviceAccess, e);
            }
            catch (IOException e)
            {
                // An IOException is only logged, and an empty string is returned.
                MyTrace.WriteLine("HttpDataAccess: GetDP " + e.ToString() + ", " + e.Message + ", " + e.Source);
            }
            return string.Empty;
        }

        /// <summary>
        /// Schreibt die angeforderten Datan auf das Gerät
        /// </summary>
        /// <param name="param">Adresse und zu sendender Text als Array</param>
        void WriteSync(object param)
        {
            //Paramter zuweisen
            object[] array = ((object[])param);
            // The parameter is the object array built in SetDP: the script address first, then the
            // text to post.
            Uri address = (array[0] as Uri);
            string sendString = (array[1] as string);

            // Two requests are made: the text is posted, and the answer is then fetched with a
            // separate GET to the same address; the POST's own return value is discarded.
            try
            {
                //Upload
                webClient.UploadString(address, "POST", sendString);
                //Webantwort holen
                Stream stream = webClient.OpenRead(address);
                using (StreamReader streamReader = new StreamReader(stream))
                {
                    data = streamReader.ReadToEnd();
                }
            }
            catch (ThreadAbortException)
            {
            }
            catch (WebException e)
            {
                // Stored for SetDP, which rethrows it after the wait and turns it into a
                // DeviceFailureException.
                writeException = e;
            }
            catch (IOException e)
            {
                MyTrace.WriteLine("HttpDataAccess: WriteSync " + e.ToString() + ", " + e.Message + ", " + e.Source);
                // Wrapped as a WebException so SetDP handles it the same way as a network error.
                writeException = new WebException(e.Message, e);
            }
            finally
            {
                // Signalling in finally lets SetDP's waits end on every path, including an abort.
                writeComplete.Set();
            }            
        }

        /// <summary>
        /// Wird im Thread zum auslesen von Gerätedaten benutzt.
        /// </summary>
        /// <param name="param">Adresse und zu sendender Text als Array</param>
        void ReadSync(object param)
        {
            //Paramter zuweisen
            object[] array = ((object[])param);
            Uri address = (array[0] as Uri);
            string sendString = (array[1] as string);

            // Same request sequence as WriteSync, but each path below signals readComplete itself
            // instead of using a finally block.
            try
            {
                //Upload
                webClient.UploadString(address, "POST", sendString);
                //Webantwort holen
                Stream stream = webClient.OpenRead(address);
                using (StreamReader streamReader = new StreamReader(stream))
                {
                    data = streamReader.ReadToEnd();
                }
                readComplete.Set();
            }
            catch (IOException e)
            {
                MyTrace.WriteLine("HttpDataAccess: ReadSync " + e.ToString() + ", " + e.Message + ", " + e.Source);
                // Wrapped as a WebException so GetDP turns it into a DeviceFailureException like
                // any network error.
                readException = new WebException(e.Message, e);
                readComplete.Set();
            }
            catch (ThreadAbortException)
            {
                // An abort leaves readException unset; GetDP has already given up and throws a
                // TimeoutException.
                readComplete.Set();
            }
            catch (WebException e)
            {
                readException = e;
                readComplete.Set();
            }
        }

        #endregion Methoden

        #region RegEx

        //instanziere RegEx Vorlage um die XML Antwort zu erhalten
        private static Regex regexAns = new Regex("<ans>((.|\n)*)</ans>", RegexOptions.Compiled);
        /// <summary>
        /// Greedy like regexAns; the (.|\n) group lets a block span lines, because '.' alone does
        /// not match '\n'.
        /// </summary>
        private static Regex regexFehler = new Regex("<fehler>((.|\n)*)</fehler>", RegexOptions.Compiled);

        /// <summary>
        /// Its content becomes the message of the LogOnErrorException thrown by GetDP and SetDP.
        /// </summary>
        private static Regex regexLogon = new Regex("<logon_error>((.|\n)*)</logon_error>", RegexOptions.Compiled);
        /// <summary>
        /// \w already covers digits, so the key is a run of letters, digits and underscores that
        /// ends at the first other character.
        /// </summary>
        private static Regex regexKey = new Regex(@"KEY:([\w\d]+)", RegexOptions.Compiled);

        #endregion RegEx

    }
}
