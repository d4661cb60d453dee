/*
 * Drives the main window and its dialogs against a local DeviceStandIn through the Ui helpers,
 * whose Answering result is compared with lists of dialog captions. Plant prepares each test: it
 * copies the sample device state, starts DeviceStandIn on the test's own port (8091 to 8102),
 * resets the startup settings, and cleans all of this up again in Dispose. The tests share static
 * state, namely MySettings.Default and Project.CurrentProject, so every test resets it through
 * Plant or Project.New before use. Tests change what the device reports by editing the state file
 * through Plant.Edit and then wait for the window to show the change.
 */
using System;
using System.IO;
using System.Net;
using System.Windows.Forms;
using Calrito.OPCToolbox.Server;
using TeldaVia.OpcServer.Properties;
using Xunit;

namespace TeldaVia.OpcServer.Tests
{
    /// <summary>
    /// A device stand-in with a copy of the sample state, and the main window with a project
    /// that holds it.
    /// </summary>
    sealed class Plant : IDisposable
    {
        /// <summary>
        /// DeviceStandIn reads its values from State, so edits to that file reach the next read
        /// from the window.
        /// </summary>
        public readonly DeviceStandIn.DeviceStandIn Device;
        /// <summary>
        /// A temp file per plant, so tests never change the sample file next to the binaries.
        /// </summary>
        public readonly string State = Path.GetTempFileName();
        public readonly int Port;
        /// <summary>
        /// Set by Open or directly by a test; Dispose closes it only when set.
        /// </summary>
        public MainForm Form;

        /// <summary>
        /// An hourly plant has its cycle only once, at the start, so reads are not overtaken.
        /// </summary>
        public Plant(int port, bool hourly)
        {
            Port = port;
            string sample = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "device-state.txt"));
            // With hourly, the text "<update_rate>5<" becomes "<update_rate>3600<". If the sample
            // lacks that exact text, Replace changes nothing and the plant keeps the rate of 5
            // that the cyclic test expects.
            File.WriteAllText(State, hourly ? sample.Replace("<update_rate>5<", "<update_rate>3600<") : sample);
            // These credentials match those SaveProject and the add-device test give the device;
            // one test later sets a different password to make logon fail.
            Device = new DeviceStandIn.DeviceStandIn(port, "admin", "geheim", State);
            Device.Start();
            // With an empty LastActiveProject, OpenMainForm starts with no devices, as the
            // open-project test asserts before it opens a file.
            MySettings.Default.OpenOnStartUp = "LastActive";
            MySettings.Default.LastActiveProject = "";
        }

        public void Edit(string from, string to)
        {
            // Plain text replacement over the whole file, with no check; if from is absent the
            // file stays as it was.
            File.WriteAllText(State, File.ReadAllText(State).Replace(from, to));
        }

        /// <summary>
        /// A project file with the device and its configuration.
        /// </summary>
        public string SaveProject()
        {
            // Starts from an empty current project, so no device of an earlier test gets into the
            // saved file.
            Project.New();
            Device device = new Device("Anlage 1", "admin", "geheim");
            device.HostIP = "127.0.0.1";
            device.Port = Port;
            bool read = false;
            // ReadConfigAsync reports through the event; the wait below fails the test unless the
            // read succeeds within the 10000 limit.
            device.OnReadConfigComplete += (sender, e) => read = e.Success;
            device.ReadConfigAsync();
            Assert.True(Ui.WaitFor(() => read, 10000));
            // Added only after its configuration was read, so the saved file carries that
            // configuration.
            Project.CurrentProject.Devices.Add(device);
            // The port in the name keeps the project files of different plants apart.
            string path = Path.Combine(Path.GetTempPath(), "plant" + Port + ".opc");
            Project.SaveProject(Project.CurrentProject, path);
            // The file is written by now; the comment in Dispose gives why a device left logged on
            // is a problem.
            device.Dispose();
            return path;
        }

        /// <summary>
        /// The main window, opening the project on start, with the device ready.
        /// </summary>
        public MainForm Open()
        {
            // Must be set before the window opens, because OpenOnStartUp is "LastActive".
            MySettings.Default.LastActiveProject = SaveProject();
            Form = ProgramTests.OpenMainForm();
            Assert.True(Ui.WaitFor(() => TheDevice.IsReady(), 10000));
            return Form;
        }

        public Device TheDevice
        {
            // Reads the current project every time, so after another project is opened it gives
            // that project's first device.
            get { return Project.CurrentProject.Devices[0]; }
        }

        public TreeNode Select(string text)
        {
            TreeView tree = Ui.Get<TreeView>(Form, "deviceTreeView");
            // A text that is not found sets SelectedNode to null, so Select returns null; tests
            // use that inside WaitFor to test whether a node exists yet.
            tree.SelectedNode = Find(tree.Nodes, text);
            // Lets the form handle the selection, which fills the properties list, before the
            // caller looks at it.
            Ui.Pump(100);
            return tree.SelectedNode;
        }

        /// <summary>
        /// Depth-first search, parents before children, returning the first node whose Text equals
        /// the text exactly.
        /// </summary>
        public static TreeNode Find(TreeNodeCollection nodes, string text)
        {
            foreach (TreeNode node in nodes)
            {
                TreeNode found = node.Text == text ? node : Find(node.Nodes, text);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        public ValueNode Value(string name)
        {
            // The node's Tag is the value node; Tag is cast with as, so a tag of another type
            // gives null.
            return Find(Ui.Get<TreeView>(Form, "deviceTreeView").Nodes, name).Tag as ValueNode;
        }

        public ErrorNode Error
        {
            get { return (ErrorNode)Find(Ui.Get<TreeView>(Form, "deviceTreeView").Nodes, "Stoerung").Tag; }
        }

        public void Dispose()
        {
            // The window closes first, then the devices are disposed, then DeviceStandIn stops.
            // Clearing LastActiveProject lets the next window start empty.
            if (Form != null)
            {
                ProgramTests.CloseMainForm(Form);
            }
            // A device still logged on logs off in its finalizer, and under Mono an HTTP request
            // from the finalizer blocks the unloading of the test domain.
            foreach (Device device in Project.CurrentProject.Devices)
            {
                device.Dispose();
            }
            Device.Stop();
            MySettings.Default.LastActiveProject = "";
        }
    }

    /// <summary>
    /// The main window's device jobs against the device stand-in.
    /// </summary>
    public class DeviceTests
    {
        static DialogResult Ok(Form dialog)
        {
            // Answers every dialog with OK; used where no dialog needs a choice.
            return DialogResult.OK;
        }

        [Fact]
        public void NewProjectStopsAndDropsTheDevices()
        {
            using (Plant plant = new Plant(8091, true))
            {
                MainForm form = plant.Open();
                Device device = plant.TheDevice;
                // Forces the unsaved warning, which is answered No. The expected captions show the
                // namespace message first and the warning second.
                Project.CurrentProject.Unsaved = true;
                var seen = Ui.Answering(() => Ui.Click(form, "newToolStripButton"), dialog => dialog.Text == Resources.MsgBoxWarningUnsavedCaption ? DialogResult.No : DialogResult.OK);
                Assert.Equal(new[] { Resources.MsgBoxNamespaceInitCaption, Resources.MsgBoxWarningUnsavedCaption }, seen);
                Assert.Empty(Project.CurrentProject.Devices);
                Assert.Empty(Ui.Get<TreeView>(form, "deviceTreeView").Nodes);
                Assert.False(device.IsRunning());
            }
        }

        [Fact]
        public void DeviceDialogRefusesEachInvalidEntry()
        {
            Project.New();
            Device existing = new Device("Anlage 1");
            existing.HostIP = "127.0.0.1";
            existing.Port = 8090;
            Project.CurrentProject.Devices.Add(existing);
            using (DeviceSettingsForm dialog = new DeviceSettingsForm(false))
            {
                // Show rather than ShowDialog, so the test keeps control. The check sets the three
                // fields, clicks OK and returns the error texts for name, host and port in that
                // order.
                dialog.Show();
                ErrorProvider errors = Ui.Get<ErrorProvider>(dialog, "errProvider");
                Func<string, string, string, string[]> check = (name, host, port) =>
                {
                    Ui.Get<TextBox>(dialog, "txtDeviceName").Text = name;
                    Ui.Get<TextBox>(dialog, "txtDeviceIP").Text = host;
                    Ui.Get<MaskedTextBox>(dialog, "txtDevicePort").Text = port;
                    Ui.Click(dialog, "btnOK");
                    return new[] { errors.GetError(Ui.Get<Control>(dialog, "txtDeviceName")), errors.GetError(Ui.Get<Control>(dialog, "txtDeviceIP")), errors.GetError(Ui.Get<Control>(dialog, "txtDevicePort")) };
                };
                Assert.Equal(new[] { Resources.ErrorEmptyName, Resources.ErrorEmptyIP, Resources.ErrorEmptyPort }, check("", "", ""));
                // "anlage 1" differs from "Anlage 1" only in case and still counts as taken. The
                // same host and port give the duplicate error on the host field, and none on the
                // port.
                Assert.Equal(new[] { Resources.ErrorUniqueName, Resources.ErrorDuplicateIP, "" }, check("anlage 1", "127.0.0.1", "8090"));
                // 70000 lies above 65535, so the message gets the range 0 to 65535 filled in. "bad
                // host" is refused as a host name.
                Assert.Equal(new[] { "", Resources.ErrorInvalidHost, string.Format(Resources.ErrorPortOutOfRange, 0, 65535) }, check("Anlage 2", "bad host", "70000"));
                // The dialog stays open while any error is shown.
                Assert.Equal(DialogResult.None, dialog.DialogResult);
                Assert.Equal(new[] { "", "", "" }, check("Anlage 2", "localhost", "8091"));
                Assert.Equal(DialogResult.OK, dialog.DialogResult);
                Assert.Equal(8091, dialog.Device.Port);
            }
        }

        [Fact]
        public void AddDeviceReadsItsConfigurationIntoTheTree()
        {
            using (Plant plant = new Plant(8092, true))
            {
                plant.Form = ProgramTests.OpenMainForm();
                // Opens the window without a project and fills the device dialog. Every other
                // dialog, such as messages, is answered OK.
                Ui.Answering(() => Ui.Click(plant.Form, "addDeviceToolStripMenuItem"), dialog =>
                {
                    if (dialog is DeviceSettingsForm)
                    {
                        Ui.Get<TextBox>(dialog, "txtDeviceName").Text = "Anlage 1";
                        Ui.Get<TextBox>(dialog, "txtUserName").Text = "admin";
                        Ui.Get<TextBox>(dialog, "txtPassword").Text = "geheim";
                        Ui.Get<TextBox>(dialog, "txtDeviceIP").Text = "127.0.0.1";
                        Ui.Get<MaskedTextBox>(dialog, "txtDevicePort").Text = "8092";
                        Ui.Click(dialog, "btnOK");
                    }
                    return DialogResult.OK;
                });
                // The configuration arrives asynchronously, so the test waits for a value node to
                // appear.
                Assert.True(Ui.WaitFor(() => plant.Select("Sollwert") != null, 10000));
                Assert.NotNull(plant.Select("Anlage 1 (127.0.0.1)"));
                Assert.True(Project.CurrentProject.Unsaved);
                // Shows the scaling: the properties test reads raw value 1250 for Sollwert, and
                // the node shows 12.5.
                Assert.Equal(12.5, plant.Value("Sollwert").Value);
            }
        }

        [Fact]
        public void EditDeviceChangesItsSettings()
        {
            using (Plant plant = new Plant(8093, true))
            {
                plant.Open();
                plant.Select("Anlage 1 (127.0.0.1)");
                string port = null;
                var seen = Ui.Answering(() => Ui.Click(plant.Form, "editDeviceToolStripMenuItem"), dialog =>
                {
                    if (dialog is DeviceSettingsForm)
                    {
                        // Read before the edit, to check that the dialog opens with the device's
                        // current port.
                        port = Ui.Get<MaskedTextBox>(dialog, "txtDevicePort").Text;
                        Ui.Get<TextBox>(dialog, "txtDeviceName").Text = "Anlage 2";
                        Ui.Click(dialog, "btnOK");
                    }
                    return DialogResult.OK;
                });
                // Three dialogs in all are seen during the edit.
                Assert.Equal(3, seen.Count);
                Assert.Equal("8093", port);
                Assert.Equal("Anlage 2", plant.TheDevice.DeviceName);
                Assert.NotNull(plant.Select("Anlage 2 (127.0.0.1)"));
                Assert.True(Project.CurrentProject.Unsaved);
            }
        }

        [Fact]
        public void RemoveDeviceStopsItAndTakesItOut()
        {
            using (Plant plant = new Plant(8094, true))
            {
                plant.Open();
                Device device = plant.TheDevice;
                plant.Select("Anlage 1 (127.0.0.1)");
                // Yes to the removal question; any other dialog gets OK.
                Ui.Answering(() => Ui.Click(plant.Form, "deleteDeviceToolStripMenuItem"), dialog => dialog.Text == Resources.MsgBoxRemoveDeviceCaption ? DialogResult.Yes : DialogResult.OK);
                Assert.Empty(Project.CurrentProject.Devices);
                Assert.Empty(Ui.Get<TreeView>(plant.Form, "deviceTreeView").Nodes);
                Assert.False(device.IsRunning());
            }
        }

        [Fact]
        public void ReloadReadsTheChangedConfiguration()
        {
            using (Plant plant = new Plant(8095, true))
            {
                plant.Open();
                // Renames a value in the device's state, so the reload must drop Betriebsart and
                // show Modus.
                plant.Edit("<name>Betriebsart</name>", "<name>Modus</name>");
                plant.Select("Anlage 1 (127.0.0.1)");
                Ui.Answering(() => Ui.Click(plant.Form, "loadDeviceConfigToolStripMenuItem"), Ok);
                Assert.True(Ui.WaitFor(() => plant.Select("Modus") != null, 10000));
                Assert.Null(plant.Select("Betriebsart"));
            }
        }

        [Fact]
        public void SaveAndSaveAsWriteTheProject()
        {
            using (Plant plant = new Plant(8096, true))
            {
                plant.Open();
                string path = Project.CurrentProject.FileName;
                // Deleted so the assertion proves that the save wrote the file again.
                File.Delete(path);
                Ui.Click(plant.Form, "saveToolStripButton");
                Assert.Contains("<Port>8096</Port>", File.ReadAllText(path));
                Project.CurrentProject.Unsaved = true;
                // FileShare.None holds the file open, so the save fails with the error message and
                // the project stays unsaved.
                using (new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.None))
                {
                    Assert.Equal(new[] { Resources.MsgBoxErrorCaption }, Ui.Answering(() => Ui.Click(plant.Form, "saveToolStripButton"), Ok));
                }
                Assert.True(Project.CurrentProject.Unsaved);
                string other = Path.Combine(Path.GetTempPath(), "saved-as.opc");
                File.Delete(other);
                // The save dialog is answered by choosing the other path. Save As then makes that
                // path the last active project and clears Unsaved.
                Ui.Answering(() => Ui.Click(plant.Form, "saveAsToolStripMenuItem1"), dialog => Ui.ChooseFile(Ui.Get<SaveFileDialog>(plant.Form, "saveFileDialog"), other));
                Assert.Contains("<DeviceName>Anlage 1</DeviceName>", File.ReadAllText(other));
                Assert.Equal(other, MySettings.Default.LastActiveProject);
                Assert.False(Project.CurrentProject.Unsaved);
            }
        }

        [Fact]
        public void OpenProjectAndOpenOnStartBuildTheTreeAndNamespaceAndStartTheDevices()
        {
            using (Plant plant = new Plant(8097, true))
            {
                // Only the file is written, with LastActiveProject still empty, so the window
                // opens without devices.
                string path = plant.SaveProject();
                plant.Form = ProgramTests.OpenMainForm();
                Assert.Empty(Project.CurrentProject.Devices);
                // OK to the namespace message; any other dialog is the open-file dialog, which
                // gets the path.
                Ui.Answering(() => Ui.Click(plant.Form, "openToolStripButton"), dialog => dialog.Text == Resources.MsgBoxNamespaceInitCaption ? DialogResult.OK : Ui.ChooseFile(Ui.Get<OpenFileDialog>(plant.Form, "openFileDialog"), path));
                Assert.NotNull(plant.Select("Sollwert"));
                Assert.True(MyOpcServer.InitNamespace);
                NamespaceElement element;
                // The namespace item ID joins the device name and the tree path with '|'.
                Assert.Equal(EnumResultCode.S_OK, Calrito.OPCToolbox.Server.Application.NamespaceRoot.QueryNamespaceElementData("Anlage 1|Dosieranlage|Mischer|Sollwert|Sollwert", out element));
                Assert.True(plant.TheDevice.IsRunning());
                Assert.Equal(path, MySettings.Default.LastActiveProject);

                // A damaged file leaves the open project running; another project stops its
                // devices, and unsaved changes are asked for first.
                Device first = plant.TheDevice;
                string damaged = Path.Combine(Path.GetTempPath(), "damaged.opc");
                // Cut-off XML, so loading it must fail.
                File.WriteAllText(damaged, "<Project><Devices>");
                // Builds a dialog answerer for a file: No to the unsaved warning, OK to the
                // namespace and error messages, and the file for the open dialog.
                Func<string, Func<Form, DialogResult>> open = file => dialog => dialog.Text == Resources.MsgBoxWarningUnsavedCaption ? DialogResult.No : dialog.Text == Resources.MsgBoxNamespaceInitCaption || dialog.Text == Resources.MsgBoxErrorCaption ? DialogResult.OK : Ui.ChooseFile(Ui.Get<OpenFileDialog>(plant.Form, "openFileDialog"), file);
                Assert.Contains(Resources.MsgBoxErrorCaption, Ui.Answering(() => Ui.Click(plant.Form, "openToolStripButton"), open(damaged)));
                Assert.Same(first, plant.TheDevice);
                Assert.True(first.IsRunning());
                Project.CurrentProject.Unsaved = true;
                // The unsaved warning comes first. The old project's device stops and the device
                // of the newly opened project runs.
                Assert.Contains(Resources.MsgBoxWarningUnsavedCaption, Ui.Answering(() => Ui.Click(plant.Form, "openToolStripButton"), open(path)));
                Assert.False(first.IsRunning());
                Assert.True(plant.TheDevice.IsRunning());
                ProgramTests.CloseMainForm(plant.Form);

                // "Selected" opens SelectedProject on start even though LastActiveProject is
                // empty. The setting is put back right after the window opens.
                MySettings.Default.OpenOnStartUp = "Selected";
                MySettings.Default.SelectedProject = path;
                MySettings.Default.LastActiveProject = "";
                plant.Form = ProgramTests.OpenMainForm();
                MySettings.Default.OpenOnStartUp = "LastActive";
                Assert.NotNull(plant.Select("Sollwert"));
                Assert.True(plant.TheDevice.IsRunning());
            }
        }

        [Fact]
        public void CyclicUpdateRefreshesValuesErrorsAndStatusBar()
        {
            // Not hourly, so the device keeps its rate of 5, which the status bar shows.
            using (Plant plant = new Plant(8098, false))
            {
                plant.Open();
                plant.Select("Anlage 1 (127.0.0.1)");
                Assert.Equal("5", Ui.Get<ToolStripStatusLabel>(plant.Form, "updateRateToolStrip").Text);
                // The window is never asked to read here, so this quality comes from the cyclic
                // update.
                Assert.True(Ui.WaitFor(() => plant.Value("Betriebsstunden").Quality == EnumQuality.BAD, 10000));
                plant.Edit("<istwert>215</istwert>", "<istwert>230</istwert>");
                plant.Edit("Druck zu niedrig", "Filter verstopft");
                // Waits on the next cycle rather than on a read request, so the limit is longer
                // than the 10000 used elsewhere.
                Assert.True(Ui.WaitFor(() => plant.Error.Text == "Filter verstopft", 12000));
                // Raw 230 shows as 23.0.
                Assert.Equal(23.0, plant.Value("Temperatur").Value);
                Assert.Equal(EnumQuality.GOOD, plant.Value("Temperatur").Quality);
                // A quality that went BAD stays BAD after the cycle.
                Assert.Equal(EnumQuality.BAD, plant.Value("Betriebsstunden").Quality);
                Assert.True(Ui.WaitFor(() => Ui.Get<ToolStripStatusLabel>(plant.Form, "toolStripStatusLabel").Text == Resources.ToolStripStatusDefault, 10000));
                Assert.True(Ui.Get<ToolStripStatusLabel>(plant.Form, "updateInToolStrip").Visible);
            }
        }

        [Fact]
        public void PropertiesListShowsGroupValueAndErrorAndFollowsChanges()
        {
            using (Plant plant = new Plant(8099, true))
            {
                plant.Open();
                ListView list = Ui.Get<ListView>(plant.Form, "propertiesListView");
                plant.Select("Mischer");
                // A group lists its values in this order.
                Assert.Equal(new[] { "Temperatur", "Sollwert", "Betriebsart" }, new[] { list.Items[0].Text, list.Items[1].Text, list.Items[2].Text });
                Assert.Equal("GOOD", list.Items[1].SubItems[3].Text);
                plant.Select("Sollwert");
                // A value node shows 11 property rows; the fifth row holds the raw value 1250.
                Assert.Equal(11, list.Items.Count);
                Assert.Equal("1250", list.Items[4].SubItems[1].Text);
                plant.Select("Stoerung");
                Assert.Equal("Druck zu niedrig", list.Items[0].SubItems[1].Text);
                plant.Edit("Druck zu niedrig", "Filter verstopft");
                // A read of another value is enough to bring the new error text into the open
                // list.
                plant.TheDevice.RequestRead(plant.Value("Temperatur"));
                Assert.True(Ui.WaitFor(() => list.Items[0].SubItems[1].Text == "Filter verstopft", 10000));
            }
        }

        [Fact]
        public void ReadValueAndGroupGiveValuesErrorsAndFailureQualities()
        {
            using (Plant plant = new Plant(8100, true))
            {
                plant.Open();
                plant.Edit("<istwert>215</istwert>", "<istwert>230</istwert>");
                plant.Select("Temperatur");
                Ui.Click(plant.Form, "readValueToolStripMenuItem");
                // 23.0.Equals is false unless the value is a double equal to 23.0, so the wait
                // also checks the type.
                Assert.True(Ui.WaitFor(() => 23.0.Equals(plant.Value("Temperatur").Value), 10000));
                plant.Edit("Druck zu niedrig", "Druck <> Soll");
                plant.Select("Mischer");
                Ui.Click(plant.Form, "gruppeLesenToolStripMenuItem");
                Assert.True(Ui.WaitFor(() => plant.Error.Text == "Druck <> Soll", 10000));

                // Changing the index in Temperatur's entry makes the next read report
                // SENSOR_FAILURE.
                plant.Edit("<index>1</index><properties><name>Temperatur", "<index>9</index><properties><name>Temperatur");
                plant.TheDevice.RequestRead(plant.Value("Temperatur"));
                Assert.True(Ui.WaitFor(() => plant.Value("Temperatur").Quality == EnumQuality.SENSOR_FAILURE, 10000));

                // A wrong password and closed sessions make the next logon fail. The read then
                // gives UNCERTAIN, and the count of updates over 5 seconds must stay between 1 and
                // 10.
                plant.TheDevice.Password = "falsch";
                plant.Device.EndSessions();
                int tries = 0;
                plant.Value("Sollwert").UpdateEvent += (sender, e) => tries++;
                plant.TheDevice.RequestRead(plant.Value("Sollwert"));
                Assert.True(Ui.WaitFor(() => plant.Value("Sollwert").Quality == EnumQuality.UNCERTAIN, 10000));
                Ui.Pump(5000);
                Assert.InRange(tries, 1, 10);
                // With the right password back, the same read succeeds again.
                plant.TheDevice.Password = "geheim";
                plant.TheDevice.RequestRead(plant.Value("Sollwert"));
                Assert.True(Ui.WaitFor(() => plant.Value("Sollwert").Quality == EnumQuality.GOOD, 10000));

                // A read against the stopped DeviceStandIn gives DEVICE_FAILURE, while a write
                // against it gives COMM_FAILURE further below.
                plant.Device.Stop();
                plant.TheDevice.RequestRead(plant.Value("Drehzahl"));
                Assert.True(Ui.WaitFor(() => plant.Value("Drehzahl").Quality == EnumQuality.DEVICE_FAILURE, 10000));
            }
        }

        [Fact]
        public void WriteValueSendsTheSignedRawValueAndMarksARefusalBad()
        {
            using (Plant plant = new Plant(8101, true))
            {
                plant.Open();
                plant.Select("Sollwert");
                string oldValue = null;
                Ui.Answering(() => Ui.Click(plant.Form, "writeValueToolStripMenuItem"), dialog =>
                {
                    oldValue = ((WriteValueForm)dialog).OldValue;
                    ((WriteValueForm)dialog).NewValue = "13.75";
                    return DialogResult.OK;
                });
                Assert.Equal("12.5", oldValue);
                // 13.75 reaches the device as the raw integer 1375.
                Assert.True(Ui.WaitFor(() => File.ReadAllText(plant.State).Contains("<istwert>1375</istwert>"), 10000));
                plant.Select("Temperatur");
                Ui.Answering(() => Ui.Click(plant.Form, "writeValueToolStripMenuItem"), dialog =>
                {
                    ((WriteValueForm)dialog).NewValue = "30";
                    return DialogResult.OK;
                });
                Assert.True(Ui.WaitFor(() => plant.Value("Temperatur").Quality == EnumQuality.BAD, 10000));
                // The refused write of 30 marks Temperatur BAD and leaves the raw 215 in the
                // state.
                Assert.Contains("<istwert>215</istwert>", File.ReadAllText(plant.State));

                plant.Device.Stop();
                plant.Select("Sollwert");
                Ui.Answering(() => Ui.Click(plant.Form, "writeValueToolStripMenuItem"), dialog =>
                {
                    ((WriteValueForm)dialog).NewValue = "14";
                    return DialogResult.OK;
                });
                Assert.True(Ui.WaitFor(() => plant.Value("Sollwert").Quality == EnumQuality.COMM_FAILURE, 10000));
            }
        }

        [Fact]
        public void DeviceWebsiteIsTheDevicesAddress()
        {
            using (Plant plant = new Plant(8102, true))
            {
                plant.Open();
                plant.Select("Anlage 1 (127.0.0.1)");
                Assert.True(Ui.Get<ToolStripButton>(plant.Form, "openDeviceWebsiteToolStripButton").Enabled);
                // The click opens the site. The test then fetches the same host and port itself,
                // expecting the device's page, which contains "Dosieranlage".
                Ui.Click(plant.Form, "openDeviceWebsiteToolStripButton");
                using (WebClient client = new WebClient())
                {
                    Assert.Contains("Dosieranlage", client.DownloadString("http://" + plant.TheDevice.HostIP + ":" + plant.TheDevice.Port));
                }
            }
        }
    }
}
