// STAND-IN for a TeldaVia dosing device's web interface (its CGI scripts under /cgi-bin), as
// HttpDataAccess uses it. It listens on 127.0.0.1; its state is a text file in the device's tag
// format, read on each request; accepted writes go back into that file.
//   mono DeviceStandIn.exe <port> <user> <password> <state file>
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace TeldaVia.DeviceStandIn
{
    /// <summary>
    /// Serves a device's web scripts over HTTP on the loopback address, handling one request per
    /// connection on a background thread and rereading the device's state from a text file on every
    /// request. Logon checks the name and passwort query values and hands out a session key, which
    /// getconf, logoff and the POSTed getdp and setdp requests must carry; EndSessions drops every
    /// key. A POST to getdp or setdp stores its answer for that script, and a later GET of the same
    /// script returns the stored answer. For getdp, the value is found by walking the request's
    /// tag, nr and name levels down to an index, and the current error list is added to the answer.
    /// For setdp, the request also needs an MD5 hex signature over the password, the request up to
    /// its closing set tag and the session key, and the value must be marked writable; the new
    /// istwert is then written into the state file. Start must run before any request is served,
    /// and Stop ends the accept loop.
    /// </summary>
    public class DeviceStandIn
    {
        private const RegexOptions Singleline = RegexOptions.Singleline;
        private readonly TcpListener listener;
        private readonly string user;
        private readonly string password;
        private readonly string stateFile;
        private readonly List<string> sessions = new List<string>();
        // getdp and setdp are a POST of the request and a GET of its answer on the same address.
        private readonly Dictionary<string, string> answers = new Dictionary<string, string>();

        public DeviceStandIn(int port, string user, string password, string stateFile)
        {
            this.user = user;
            this.password = password;
            this.stateFile = stateFile;
            listener = new TcpListener(IPAddress.Loopback, port);
        }

        public static void Main(string[] args)
        {
            DeviceStandIn device = new DeviceStandIn(int.Parse(args[0]), args[1], args[2], args[3]);
            device.Start();
            Console.WriteLine("Device stand-in on http://127.0.0.1:" + args[0] + "/");
            Thread.Sleep(Timeout.Infinite);
        }

        public void Start()
        {
            listener.Start();
            Thread thread = new Thread(Serve);
            thread.IsBackground = true;
            thread.Start();
        }

        public void Stop()
        {
            listener.Stop();
        }

        /// <summary>
        /// Ends every session, as a restarted device would.
        /// </summary>
        public void EndSessions()
        {
            lock (sessions)
            {
                sessions.Clear();
            }
        }

        /// <summary>
        /// Serves one HTTP request a connection: request line, headers, body, then the answer.
        /// </summary>
        private void Serve()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = listener.AcceptTcpClient();
                }
                catch (Exception)
                {
                    return;
                }
                using (client)
                {
                    try
                    {
                        NetworkStream stream = client.GetStream();
                        StreamReader reader = new StreamReader(stream, Encoding.UTF8);
                        string[] request = reader.ReadLine().Split(' ');
                        int length = 0;
                        for (string header = reader.ReadLine(); !string.IsNullOrEmpty(header); header = reader.ReadLine())
                        {
                            if (header.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase))
                            {
                                length = int.Parse(header.Substring(15).Trim());
                            }
                            if (header.StartsWith("Expect: 100-continue", StringComparison.OrdinalIgnoreCase))
                            {
                                Write(stream, "HTTP/1.1 100 Continue\r\n\r\n");
                            }
                        }
                        char[] body = new char[length];
                        int read = 0;
                        while (read < length)
                        {
                            read += reader.Read(body, read, length - read);
                        }
                        string answer = Answer(request[0], new Uri("http://127.0.0.1" + request[1]), new string(body, 0, read));
                        Write(stream, "HTTP/1.1 200 OK\r\nContent-Type: text/html; charset=utf-8\r\nContent-Length: " + Encoding.UTF8.GetByteCount(answer) + "\r\nConnection: close\r\n\r\n" + answer);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        private static void Write(Stream stream, string text)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            stream.Write(bytes, 0, bytes.Length);
        }

        private static string Query(Uri url, string name)
        {
            foreach (string pair in url.Query.TrimStart('?').Split('&'))
            {
                if (pair.StartsWith(name + "=", StringComparison.Ordinal))
                {
                    return Uri.UnescapeDataString(pair.Substring(name.Length + 1).Replace('+', ' '));
                }
            }
            return null;
        }

        private string Answer(string method, Uri url, string body)
        {
            string state = File.ReadAllText(stateFile, Encoding.UTF8);
            string script = url.AbsolutePath;
            string session = Query(url, "sessionkey");
            if (script == "/")
            {
                return "<html><body><h1>" + Regex.Match(state, "<name>([^<]*)</name>").Groups[1].Value + "</h1></body></html>";
            }
            if (script == "/cgi-bin/logon.html")
            {
                if ((Query(url, "name") != user) || (Query(url, "passwort") != password))
                {
                    return "<logon_error>wrong user or password</logon_error>";
                }
                session = Guid.NewGuid().ToString("N");
                lock (sessions)
                {
                    sessions.Add(session);
                }
                return "KEY:" + session;
            }
            if (script == "/cgi-bin/logoff.html")
            {
                lock (sessions)
                {
                    sessions.Remove(session);
                }
                return "OK";
            }
            if (method == "POST")
            {
                session = body.Substring(0, Math.Max(0, body.IndexOf(' ')));
                answers[script] = Known(session) ? DataPoint(script, body.Substring(body.IndexOf(' ') + 1), session, state) : "<logon_error>unknown session</logon_error>";
                return answers[script];
            }
            if ((script == "/cgi-bin/getdp.html") || (script == "/cgi-bin/setdp.html"))
            {
                string answer;
                return answers.TryGetValue(script, out answer) ? answer : "";
            }
            if (script == "/cgi-bin/getconf.html")
            {
                if (!Known(session))
                {
                    return "<logon_error>unknown session</logon_error>";
                }
                // type 1 is every current value: the device leaves out the acyclic ones.
                if (Query(url, "type") == "1")
                {
                    state = Regex.Replace(state, @"<index>\d+</index>\s*<properties>((?!</properties>).)*<cyclic>acyclic</cyclic>.*?</properties>", "", Singleline);
                }
                return "<ans>" + state + "</ans>";
            }
            return "unknown script";
        }

        private bool Known(string session)
        {
            lock (sessions)
            {
                return sessions.Contains(session);
            }
        }

        /// <summary>
        /// Answers a getdp or setdp request: the path names the levels by tag, nr and name, then
        /// the value's index.
        /// </summary>
        private string DataPoint(string script, string request, string session, string state)
        {
            Match properties = FindValue(request, state);
            if (script == "/cgi-bin/getdp.html")
            {
                if (!properties.Success)
                {
                    return "unknown datapoint";
                }
                return "<ans>" + Regex.Match(properties.Value, "<istwert>.*?</istwert>", Singleline).Value + "</ans>" + Errors(state);
            }
            int end = request.LastIndexOf("</set>", StringComparison.Ordinal) + 6;
            string signature = request.Substring(end);
            Match value = Regex.Match(request, "<wert>(.*?)</wert>", Singleline);
            if (!properties.Success || !value.Success || (signature != Hash(password + request.Substring(0, end) + session))
                || !Regex.IsMatch(properties.Value, "<attribute>r?w</attribute>"))
            {
                return "<ans>ERROR</ans>";
            }
            Match istwert = Regex.Match(properties.Value, "<istwert>(.*?)</istwert>", Singleline);
            int at = properties.Index + istwert.Groups[1].Index;
            File.WriteAllText(stateFile, state.Substring(0, at) + value.Groups[1].Value + state.Substring(at + istwert.Groups[1].Length), Encoding.UTF8);
            return "<ans>OK</ans>";
        }

        /// <summary>
        /// The properties of the value the request names, found level by level in the state.
        /// </summary>
        private static Match FindValue(string request, string state)
        {
            int from = 0;
            int to = state.Length;
            foreach (Match level in Regex.Matches(request, @"<(\w+)><nr>(\d+)</nr><name>([^<]*)</name></\1>"))
            {
                string tag = level.Groups[1].Value;
                Match found = new Regex("<" + tag + @">\s*<properties>\s*<nr>" + level.Groups[2].Value + @"</nr>\s*<name>" + Regex.Escape(level.Groups[3].Value) + "</name>.*?</" + tag + ">", Singleline).Match(state, from, to - from);
                if (!found.Success)
                {
                    return found;
                }
                from = found.Index;
                to = found.Index + found.Length;
            }
            Match index = Regex.Match(request, @"<index>(\d+)</index>");
            return new Regex("<index>" + index.Groups[1].Value + @"</index>\s*<properties>.*?</properties>", Singleline).Match(state, from, to - from);
        }

        /// <summary>
        /// The current errors: every level that holds a system_nr, with its nr and name.
        /// </summary>
        private static string Errors(string state)
        {
            StringBuilder errors = new StringBuilder("<fehler>");
            foreach (Match error in Regex.Matches(state, @"<(\w+)>\s*<properties>\s*<nr>(\d+)</nr>\s*<name>([^<]*)</name>\s*</properties>(((?!<properties>).)*?<system_nr>.*?)</\1>", Singleline))
            {
                errors.Append("<eintrag><nr>").Append(error.Groups[2].Value).Append("</nr><name>").Append(error.Groups[3].Value).Append("</name>").Append(error.Groups[4].Value).Append("</eintrag>");
            }
            return errors.Append("</fehler>").ToString();
        }

        private static string Hash(string message)
        {
            StringBuilder hex = new StringBuilder();
            foreach (byte b in MD5.Create().ComputeHash(Encoding.ASCII.GetBytes(message)))
            {
                hex.Append(b.ToString("X2"));
            }
            return hex.ToString();
        }
    }
}
