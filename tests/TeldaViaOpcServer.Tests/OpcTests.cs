/*
 * Drives the OPC server's client interface with plain HTTP requests to a fixed local port, while a
 * Plant fixture holds the main window open on one device. Requests are built by Opc, which turns
 * name/value pairs into a query and returns the answer body even for error statuses, and Connect,
 * which takes the client handle out of the connect answer. Most tests connect first, pass that
 * handle to every later action and disconnect at the end, and each test gives Plant its own port.
 * The browse test changes the process-wide delimiter and space settings and puts them back in a
 * finally block.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Windows.Forms;
using Calrito.OPCToolbox.Server;
using TeldaVia.OpcServer.Properties;
using Xunit;

namespace TeldaVia.OpcServer.Tests
{
    /// <summary>
    /// OPC clients through the runtime stand-in's client face, against the main window with a
    /// device stand-in.
    /// </summary>
    public class OpcTests
    {
        /// <summary>
        /// Full item path of the Sollwert value with the default '|' delimiter, ending in the value
        /// node and its own item of the same name.
        /// </summary>
        const string Value = "Anlage 1|Dosieranlage|Mischer|Sollwert|Sollwert";

        /// <summary>
        /// A client action; the answer's first line is OK or ERROR with the result code.
        /// </summary>
        static string Opc(string action, params string[] query)
        {
            StringBuilder url = new StringBuilder("http://127.0.0.1:8082/" + action + "?");
            // query holds alternating names and values, so its length must be even; repeated names
            // such as two item entries stay in order, which the two-item read relies on.
            for (int i = 0; i < query.Length; i += 2)
            {
                // Only values are escaped; names go in as given, and the URL keeps a trailing '&'.
                url.Append(query[i]).Append('=').Append(Uri.EscapeDataString(query[i + 1])).Append('&');
            }
            using (WebClient client = new WebClient())
            {
                // UTF-8 is set so that non-ASCII characters in answers decode correctly.
                client.Encoding = Encoding.UTF8;
                try
                {
                    return client.DownloadString(url.ToString());
                }
                catch (WebException e)
                {
                    // An error HTTP status raises WebException; returning its response body lets
                    // callers assert on the ERROR line and result code directly.
                    return new StreamReader(e.Response.GetResponseStream()).ReadToEnd();
                }
            }
        }

        static string Connect()
        {
            string answer = Opc("connect", "type", "DA");
            // The handle is everything after the first 'client=' in the answer, trimmed, so an
            // answer ending in 'client=7' and a line break gives '7'.
            return answer.Substring(answer.IndexOf("client=") + 7).Trim();
        }

        [Fact]
        public void ClientsConnectLogOnAndOffAndBlockChangesWhileConnected()
        {
            using (Plant plant = new Plant(8111, true))
            {
                plant.Open();
                string client = Connect();
                // ClientCount is read on the type, so it counts the clients of the whole process.
                Assert.Equal(1, MyClient.ClientCount);
                Assert.StartsWith("OK", Opc("logon", "client", client, "user", "op", "password", "pw"));
                Assert.StartsWith("OK", Opc("logoff", "client", client));
                // Answering answers each dialog with the given result and returns the captions
                // seen. The one warning caption, together with the single remaining device, shows
                // that the new-project button changed nothing while a client was connected.
                Assert.Equal(new[] { Resources.MsgWarningChangeSettingsCaption }, Ui.Answering(() => Ui.Click(plant.Form, "newToolStripButton"), dialog => DialogResult.OK));
                Assert.Single(Project.CurrentProject.Devices);
                // Answering No to the clients-connected warning keeps the window open, which the
                // still-running device confirms.
                Assert.Equal(new[] { Resources.MsgBoxWarningClientsConnectedCaption }, Ui.Answering(() => plant.Form.Close(), dialog => DialogResult.No));
                Assert.True(plant.TheDevice.IsRunning());
                Assert.StartsWith("OK", Opc("disconnect", "client", client));
                Assert.Equal(0, MyClient.ClientCount);
                // Once the handle is disconnected it is unknown, so a second disconnect and a read
                // with it both fail with the same result code.
                Assert.StartsWith("ERROR 0x8000FFFF", Opc("disconnect", "client", client));
                Assert.StartsWith("ERROR 0x8000FFFF", Opc("read", "client", client, "item", Value));
            }
        }

        [Fact]
        public void BrowseShowsDevicesGroupsValuesWithTheirItemsAndErrors()
        {
            // These settings are shared by the whole process, so the finally block restores the
            // '|' delimiter and no-replacement defaults that the other tests expect.
            MySettings.Default.Delimiter = '.';
            MySettings.Default.ReplaceSpaceUnderscore = true;
            try
            {
                using (Plant plant = new Plant(8112, true))
                {
                    // Renaming the value to 'Soll wert' before opening gives a space, which
                    // ReplaceSpaceUnderscore turns into 'Soll_wert' in browse paths.
                    plant.Edit("<name>Sollwert</name>", "<name>Soll wert</name>");
                    plant.Open();
                    string client = Connect();
                    // Browse answers give one tab-separated line per child: full path, name, and
                    // 'node' or 'item', with items also giving their .NET type. An empty item
                    // browses the root.
                    Assert.Contains("Anlage 1\tAnlage 1\tnode", Opc("browse", "client", client, "item", ""));
                    string group = Opc("browse", "client", client, "item", "Anlage 1.Dosieranlage.Mischer");
                    Assert.Contains("Anlage 1.Dosieranlage.Mischer.Soll_wert\tSoll_wert\tnode", group);
                    Assert.Contains("Anlage 1.Dosieranlage.Mischer.Stoerung\tStoerung\tnode", group);
                    string value = Opc("browse", "client", client, "item", "Anlage 1.Dosieranlage.Mischer.Soll_wert");
                    foreach (string item in new[] { "Soll_wert\titem\tSystem.Double\t3", "RangeMin\titem\tSystem.Int64", "RangeMax\titem\tSystem.Int64", Resources.MeasurementUnit + "\titem\tSystem.String", Resources.Attributes + "\titem\tSystem.String", Resources.DecimalPlaces + "\titem\tSystem.Int32" })
                    {
                        // Each expected entry starts with the child name, so for
                        // 'RangeMin\titem\tSystem.Int64' this looks for
                        // '.Soll_wert.RangeMin\tRangeMin\titem\tSystem.Int64'.
                        Assert.Contains(".Soll_wert." + item.Substring(0, item.IndexOf('\t')) + "\t" + item, value);
                    }
                    string error = Opc("browse", "client", client, "item", "Anlage 1.Dosieranlage.Mischer.Stoerung");
                    foreach (string item in new[] { "Text", "Date", "Time", "System_Nr" })
                    {
                        Assert.Contains(".Stoerung." + item + "\t" + item + "\titem\tSystem.String", error);
                    }
                    // A read answer gives the value followed by C0 for both an error's text and a
                    // value's range limit.
                    Assert.Contains("Druck zu niedrig\tC0", Opc("read", "client", client, "item", "Anlage 1.Dosieranlage.Mischer.Stoerung.Text"));
                    Assert.Contains("\t100000\tC0", Opc("read", "client", client, "item", "Anlage 1.Dosieranlage.Mischer.Soll_wert.RangeMax"));
                    Opc("disconnect", "client", client);
                }
            }
            finally
            {
                MySettings.Default.Delimiter = '|';
                MySettings.Default.ReplaceSpaceUnderscore = false;
            }
        }

        [Fact]
        public void ReadWritePropertiesAndActivationWorkThroughTheCallbacks()
        {
            using (Plant plant = new Plant(8113, true))
            {
                plant.Open();
                string client = Connect();
                // Two item pairs read both values in one request.
                string read = Opc("read", "client", client, "item", Value, "item", "Anlage 1|Dosieranlage|Pumpe|Drehzahl|Drehzahl");
                // The timestamp field must equal the value's LastUpdate to the second, in the
                // sortable format without fractions.
                Assert.Contains(Value + "\t12.5\tC0\t" + plant.Value("Sollwert").LastUpdate.ToString("yyyy-MM-ddTHH:mm:ss"), read);
                Assert.Contains("Drehzahl\t120\tC0", read);
                // A read from the cache source gives the same value and field.
                Assert.Contains(Value + "\t12.5\tC0", Opc("read", "client", client, "source", "cache", "item", Value));
                Assert.StartsWith("ERROR", Opc("read", "client", client, "item", "Anlage 1|Nichts"));

                Assert.StartsWith("OK", Opc("write", "client", client, "item", Value, "value", "14.5"));
                // Writing 14.5 shows up in the device state file as 1450, that is 14.5 times 100.
                // The file is polled for up to 10 s because the change need not be there at once.
                Assert.True(Ui.WaitFor(() => File.ReadAllText(plant.State).Contains("<istwert>1450</istwert>"), 10000));
                Assert.Equal(14.5, plant.Value("Sollwert").Value);
                // A non-numeric value is refused, and so is a write to the Temperatur value.
                Assert.StartsWith("ERROR", Opc("write", "client", client, "item", Value, "value", "viel"));
                Assert.StartsWith("ERROR", Opc("write", "client", client, "item", "Anlage 1|Dosieranlage|Mischer|Temperatur|Temperatur", "value", "1"));

                string properties = Opc("properties", "client", client, "item", Value);
                Assert.StartsWith("OK", properties);
                // Properties come as id, name and value; id 2 carries the value just written.
                Assert.Contains("2\tItem Value\t14.5", properties);
                Assert.Contains("5\tItem Access Rights\t3", properties);

                // The element is fetched once so that its Active and UpdateRate can be checked
                // directly after each call.
                NamespaceElement element = plant.Value("Sollwert").Opcelement;
                Assert.StartsWith("OK", Opc("activate", "client", client, "item", Value, "rate", "1000"));
                Assert.True(element.Active);
                Assert.Equal(1000, element.UpdateRate);
                Assert.StartsWith("OK", Opc("deactivate", "client", client, "item", Value));
                // Deactivation sets UpdateRate back to -1.
                Assert.Equal(-1, element.UpdateRate);
                Opc("disconnect", "client", client);
            }
        }

        [Fact]
        public void ExitStopsTheDevicesAndTerminateDestroysTheElements()
        {
            using (Plant plant = new Plant(8114, true))
            {
                plant.Open();
                Device device = plant.TheDevice;
                // m_arrayIndex is the element's slot in the toolbox namespace array, and while the
                // server runs that slot holds this same object.
                MyNamespaceElement element = (MyNamespaceElement)plant.Value("Sollwert").Opcelement;
                Assert.Same(element, Calrito.OPCToolbox.Server.Application.NamespaceRoot.GetElementFromArray(element.m_arrayIndex));
                ProgramTests.CloseMainForm(plant.Form);
                plant.Form = null;
                // After the window closes, the device has stopped, the element's slot is empty and
                // the HTTP interface no longer answers, so connect throws.
                Assert.False(device.IsRunning());
                Assert.Null(Calrito.OPCToolbox.Server.Application.NamespaceRoot.GetElementFromArray(element.m_arrayIndex));
                Assert.Throws<WebException>(() => new WebClient().DownloadString("http://127.0.0.1:8082/connect"));
            }
        }
    }
}
