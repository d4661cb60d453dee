/*
 * Runs the main window of the OPC server: a device tree on the left, a property list on the right,
 * and toolbar, menu and status bar actions around them, all working on the static
 * Project.CurrentProject. Load starts the OPC server through MyOpcServer.Init with the static
 * Shutdown as callback and may open a project. Selection changes, device edits and project loads
 * all end in UpdateUI, which fills the list and moves the UpdateEvent subscriptions to whichever
 * node the list now shows, kept in propertiesListView.Tag. Device status and config events arrive
 * off the UI thread and are passed back onto it with Invoke before they touch controls. Every
 * action that changes devices or projects first calls ClientConnectCheck and stops there while any
 * OPC client is connected.
 */
namespace TeldaVia.OpcServer
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Linq;
    using System.Threading;
    using System.Windows.Forms;
    using Application = System.Windows.Forms.Application;

    using Calrito.OPCToolbox.Server;
    using Calrito.OPCToolbox;

    using TeldaVia.OpcServer.Properties;
    using System.Diagnostics;

    /// <summary>
    /// Haupt-Window
    /// </summary>
    public partial class MainForm : Form
    {
        /// <summary>
        /// Number shown as "update in" in the status bar. A TimerTick status from any device sets
        /// it to that device's UpdateRate, and tmrUpdate (1000 ms) lowers it by one per tick,
        /// stopping at 0. Example: UpdateRate 5 shows 4, 3, 2, 1, 0 on the next five ticks.
        /// </summary>
        private int countDown;

        /// <summary>
        /// Set once in MainForm_Load. The static Shutdown callback uses it to reach the window, and
        /// Load uses it to detect that it is running a second time for the same form.
        /// </summary>
        private static MainForm me;

        /// <summary>
        /// Konstruktor
        /// </summary>
        public MainForm()
        {
            // Controls must exist before anything below touches them. Project.New must come before
            // SetWindowTitle, which reads Project.CurrentProject.
            InitializeComponent();

            Project.New();
            SetWindowTitle();

            // The default placement is replaced only when both saved coordinates lie strictly
            // inside the primary screen. Example: on a 1920x1080 screen, X=300, Y=200 is used.
            // X=0, or Y=1080 and above, keeps the default.
            this.StartPosition = FormStartPosition.WindowsDefaultLocation;

            if (MySettings.Default.LocationY > 0)
            {
                if (MySettings.Default.LocationY < Screen.PrimaryScreen.Bounds.Height)
                {
                    if (MySettings.Default.LocationX > 0)
                    {
                        if (MySettings.Default.LocationX < Screen.PrimaryScreen.Bounds.Width)
                        {
                            // Location only takes effect before the first show when StartPosition
                            // is Manual.
                            this.StartPosition = FormStartPosition.Manual;
                            this.Location = new Point(MySettings.Default.LocationX, MySettings.Default.LocationY);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Wird beim Laden des Forms aufgerufen
        /// </summary>
        private void MainForm_Load(object sender, EventArgs e)
        {
            // Mono raises Load once more when ShowInTaskbar below recreates the window handle.
            if (me == this)
            {
                // The second Load would otherwise show the splash again, call MyOpcServer.Init
                // again, reload the project and add the language items a second time.
                return;
            }
            // Assigned before MyOpcServer.Init, so that Shutdown can find the form once the server
            // can call it.
            me = this;

            // Element 0 is the program itself, so a length of 1 means no arguments. Any extra
            // argument, whatever its text, is treated as an autostart.
            string[] args = System.Environment.GetCommandLineArgs();
            if (args.Length <= 1)
            {
                // kein Autostart -> Splash anzeigen, normal starten
                SplashScreen.StartSplash(this);
                // Processes pending window messages so the splash can draw before the rest of Load
                // runs on this thread.
                Application.DoEvents();
            }
            else
            {
                // Autostart -> kein Splash, ggf. unsichtbaren Start, anschliessend minimieren
                if (MySettings.Default.InvisibleOPCStart == true)
                {
                    // Only removes the taskbar entry. MainForm_Shown hides the window itself under
                    // the same setting-plus-arguments condition.
                    this.ShowInTaskbar = false;
                }
                // Every autostart starts minimized, whether or not InvisibleOPCStart is set.
                this.WindowState = FormWindowState.Minimized;
            }

            // Shutdown is handed over as the callback delegate, so the server can close this
            // window through the static me.
            MyOpcServer.Init(new Shutdown(Shutdown), false);

            // zuletzt geoeffnete Datei (nur bei Einstellung "LastActive"!)
            if (MySettings.Default.OpenOnStartUp == "LastActive")
            {
                // No existence check on this path. A missing file goes to LoadProject, whose
                // FileNotFoundException handler shows the message to the user.
                if (!String.IsNullOrEmpty(MySettings.Default.LastActiveProject))
                {
                    // Any other OpenOnStartUp text leaves the empty project created in the
                    // constructor.
                    LoadProject(MySettings.Default.LastActiveProject);
                }
            }
            // beim Starten zu oeffnende Datei
            if (MySettings.Default.OpenOnStartUp == "Selected")
            {
                // On the "Selected" path a missing file is skipped without any message.
                if (!String.IsNullOrEmpty(MySettings.Default.SelectedProject))
                {
                    if (System.IO.File.Exists(MySettings.Default.SelectedProject))
                    {
                        LoadProject(MySettings.Default.SelectedProject);
                    }
                }
            }
            
            // Das Menue Sprache soll die vorhandenen Sprachen anzeigen
            CultureListItem de = new CultureListItem("de");
            // The two language items offered in the menu. Adding a language needs another
            // CultureListItem, menu item, Tag and Click wiring here.
            CultureListItem en = new CultureListItem("en");

            // DropDownListe fuer das Menue wird aufgebaut
            ToolStripMenuItem language_de = languageToolStripMenuItem.DropDownItems.Add(de.ToString()) as ToolStripMenuItem;
            // The item is created from the display text of the CultureListItem.
            ToolStripMenuItem language_en = languageToolStripMenuItem.DropDownItems.Add(en.ToString()) as ToolStripMenuItem;
            // SwitchLanguage_Click reads the chosen culture back from Tag.
            language_de.Tag = de;
            language_de.Click += new EventHandler(SwitchLanguage_Click);
            language_en.Tag = en;
            language_en.Click += new EventHandler(SwitchLanguage_Click);

            // Matched by DisplayName. If the stored language matches neither item, no item is
            // checked.
            if (MySettings.Default.Language.DisplayName == de.CI.DisplayName)
            {
                language_de.CheckState = CheckState.Checked;
            }
            if (MySettings.Default.Language.DisplayName == en.CI.DisplayName)
            {
                language_en.CheckState = CheckState.Checked;
            }

            // While the namespace is not initialised, the status bar shows the red restart hint
            // instead of a normal status.
            if (MyOpcServer.InitNamespace == false)
            {
                SetRestartTooltip();
            }

            // Sets the enabled state of the device actions and the window title for whatever was
            // loaded above.
            UpdateUI();
        }

        /// <summary>
        /// Sprache wechseln
        /// </summary>
        private void SwitchLanguage_Click(object sender, EventArgs e)
        {
            // Both language items share this handler. The sender tells them apart.
            ToolStripMenuItem menu = sender as ToolStripMenuItem;
            if (menu != null)
            {
                // Carries the culture that was stored when the menu was built in MainForm_Load.
                CultureListItem cItem = menu.Tag as CultureListItem;
                // The choice is only stored and saved here. Nothing in this form re-localises the
                // open window, and the restart message tells the user to restart.
                MySettings.Default.Language = cItem.CI;
                MySettings.Save();
                RtlAwareMessageBox.Show(Resources.MsgBoxRestartAppText, Resources.MsgBoxRestartAppCaption, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        /// <summary>
        /// Erstelle neues Projekt (leer)
        /// </summary>
        private void NewProject_Click(object sender, EventArgs e)
        {
            // Refused while clients are connected, before any prompt or change.
            if (ClientConnectCheck() == false)
            {
                return;
            }

            // Cancel on the namespace notice leaves the current project as it is.
            if (MyOpcServer.InitNamespace == true)
            {
                DialogResult result = RtlAwareMessageBox.Show(Properties.Resources.MsgBoxNamespaceInitText,
                                    Properties.Resources.MsgBoxNamespaceInitCaption,
                                    MessageBoxButtons.OKCancel,
                                    MessageBoxIcon.Information);
                if (result == DialogResult.Cancel)
                {
                    return;
                }
            }

            // Yes saves first and No throws the changes away. Either way the new project follows.
            if (Project.CurrentProject.Unsaved)
            {
                DialogResult result = RtlAwareMessageBox.Show(Properties.Resources.MsgBoxWarningUnsavedText,
                                                                Properties.Resources.MsgBoxWarningUnsavedCaption,
                                                                MessageBoxButtons.YesNo,
                                                                MessageBoxIcon.Question
                                                            );
                if (result == DialogResult.Yes)
                {
                    SaveProject(false);
                }
            }

            // Devices of the discarded project are stopped so they no longer report status or
            // update values.
            foreach (Device device in Project.CurrentProject.Devices)
            {
                device.Stop();
            }

            // Resets the status bar counters, because no device is left to drive them.
            countDown = 0;
            updateRateToolStrip.Text = "0";

            // Replaces Project.CurrentProject. The tree and list are cleared to match, since they
            // still point to the old devices and nodes.
            Project.New();
            deviceTreeView.Nodes.Clear();
            propertiesListView.Items.Clear();
            UpdateUI();
            // Set after UpdateUI, so the red restart hint is what remains in the status bar.
            SetRestartTooltip();
        }

        /// <summary>
        /// Shows the restart hint as red text with an error icon. SetStatusText undoes all three of
        /// these properties.
        /// </summary>
        private void SetRestartTooltip()
        {
            toolStripStatusLabel.Text = Resources.ToolStripStatusRestart;
            toolStripStatusLabel.ForeColor = Color.Red;
            toolStripStatusLabel.Image = Resources.Control_ErrorProvider;
        }

        /// <summary>
        /// Clears the icon and sets ForeColor to Color.Empty, which gives back the default text
        /// colour after a red restart hint.
        /// </summary>
        private void SetStatusText(string text)
        {
            toolStripStatusLabel.Image = null;
            toolStripStatusLabel.ForeColor = Color.Empty;
            toolStripStatusLabel.Text = text;
        }

        /// <summary>
        /// Projekt von HDD laden
        /// </summary>
        private void OpenProject_Click(object sender, EventArgs e)
        {
            // Refused while clients are connected, before the file dialog opens.
            if (ClientConnectCheck() == false)
            {
                return;
            }

            DialogResult result = openFileDialog.ShowDialog();
            if (result == DialogResult.OK)
            {
                // Unlike NewProject_Click, this notice only has OK, so the open cannot be
                // cancelled here.
                if (MyOpcServer.InitNamespace == true)
                {
                    RtlAwareMessageBox.Show(Properties.Resources.MsgBoxNamespaceInitText,
                                        Properties.Resources.MsgBoxNamespaceInitCaption,
                                        MessageBoxButtons.OK,
                                        MessageBoxIcon.Information);
                }
                // As with New, only Yes saves; No discards the changes.
                if (Project.CurrentProject.Unsaved && RtlAwareMessageBox.Show(Properties.Resources.MsgBoxWarningUnsavedText,
                        Properties.Resources.MsgBoxWarningUnsavedCaption, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    SaveProject(false);
                }
                // The tree, settings and namespace are only replaced if this load succeeds. See
                // the handling inside LoadProject.
                LoadProject(openFileDialog.FileName);
                // Shown even when the load failed, because it runs after LoadProject whatever the
                // outcome.
                SetRestartTooltip();
            }
        }

        /// <summary>
        /// Projekt laden
        /// </summary>
        /// <param name="filename">Dateiname</param>
        private void LoadProject(string filename)
        {
            // The tree, the remembered file, the namespace and the devices of the project open
            // until now are only touched after a successful load. An IOException is only traced.
            // The UI is refreshed in every case.
            bool loaded = false;
            // Kept so that its devices can still be stopped once Project.CurrentProject refers to
            // the newly loaded project.
            Project oldProject = Project.CurrentProject;
            
            try
            {
                Project.LoadProject(filename);
                loaded = true;
            }
            catch (System.IO.FileNotFoundException ex)
            {
                // This catch must come before the IOException catch because FileNotFoundException
                // derives from it. C# rejects the reverse order.
                MyTrace.WriteLine("LoadProject: " + filename + " FileNotFoundException");
                RtlAwareMessageBox.Show(ex.Message, Resources.MsgBoxErrorCaption, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            catch (System.IO.IOException ex)
            {
                MyTrace.WriteLine("IOException (MainForm.LoadProject): " + ex.ToString() + ", " + ex.Message + ", " + ex.Source);
            }
            catch (InvalidOperationException ex)
            {
                // A damaged project file
                MyTrace.WriteLine("LoadProject: " + filename + " " + ex.Message);
                RtlAwareMessageBox.Show(ex.Message, Resources.MsgBoxErrorCaption, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            
            if (loaded == true)
            {
                // The devices of the project open until now are no longer part of it.
                foreach (Device device in oldProject.Devices)
                {
                    device.Stop();
                }

                // Device nodes of the old project are dropped before the new ones are added.
                deviceTreeView.Nodes.Clear();

                TreeNode tn;

                foreach (Device device in Project.CurrentProject.Devices)
                {
                    // Creates the root node for the device. InsertTree then hangs its config and
                    // value nodes below it, with the two node context menus.
                    tn = AddDeviceTreeNode(device);
                    TreeViewConverter.InsertTree(tn, device, configNodeContextMenu, valueNodeContextMenu);
                }

                // Zuletzt geoeffnete Datei merken
                MySettings.Default.LastActiveProject = filename;
                // Saved at once, so the next start with "LastActive" reopens this file.
                MySettings.Save();

                // Built after the project is loaded and before the devices are made ready.
                MyOpcServer.BuildNamespace();

                foreach (Device device in Project.CurrentProject.Devices)
                {
                    // Subscribed before Ready, so status reports from the device already reach
                    // this form.
                    device.OnStatusUpdate += new EventHandler<StatusEventArgs>(device_OnStatusUpdate);
                    device.OnReadConfigComplete += new EventHandler<DeviceEventArgs>(device_OnReadConfigComplete);
                    device.Ready();
                }

                if (deviceTreeView.Nodes.Count > 0)
                {
                    // Selecting the first device raises AfterSelect, which runs UpdateUI. The
                    // final call below runs it once more.
                    deviceTreeView.SelectedNode = deviceTreeView.Nodes[0];
                }
            }
            
            this.UpdateUI();
        }

        /// <summary>
        /// Aktualisiert Statusleiste und ListView
        /// </summary>
        private void UpdateUI()
        {
            // True only when a Device node is selected. It enables the device actions further
            // down.
            bool active = false;
            Device selectedDevice = null;

            if (deviceTreeView.SelectedNode != null)
            {
                // The node's Tag holds the model object behind it: a Device, ConfigNode, ValueNode
                // or ErrorNode.
                object selectedTag = deviceTreeView.SelectedNode.Tag;
                ConfigNode configNode = selectedTag as ConfigNode;
                ValueNode valueNode = selectedTag as ValueNode;
                ErrorNode errorNode = selectedTag as ErrorNode;

                selectedDevice = selectedTag as Device;

                if (configNode != null)
                {
                    // A config node that is an error node is shown with the error layout of its
                    // ErrorNode.
                    if (configNode.IsErrorNode() == true)
                    {
                        errorNode = configNode.ErrorNode;
                        configNode = null;
                    }
                }

                // Before the list is refilled, the handler is detached from the node shown until
                // now. Otherwise each re-selection would add one more UpdateListViewEvent
                // subscription and the node would redraw the list several times per update.
                if (propertiesListView.Tag is ConfigNode)
                {
                    foreach (ValueNode value in (propertiesListView.Tag as ConfigNode).Values)
                    {
                        value.UpdateEvent -= UpdateListViewEvent;
                    }
                }

                if (propertiesListView.Tag is ValueNode)
                {
                    ValueNode value = propertiesListView.Tag as ValueNode;
                    value.UpdateEvent -= UpdateListViewEvent;
                }

                if (propertiesListView.Tag is ErrorNode)
                {
                    ErrorNode error = propertiesListView.Tag as ErrorNode;
                    error.UpdateEvent -= UpdateListViewEvent;
                }

                // Cleared for every selection. When a Device is selected the list stays empty, but
                // its Tag keeps the old node, so the next call detaches from it again.
                propertiesListView.Items.Clear();

                if (selectedDevice != null)
                {
                    active = true;
                    // The update rate label shows the rate of the selected device.
                    updateRateToolStrip.Text = selectedDevice.UpdateRate.ToString();
                }

                if (configNode != null)
                {
                    // UpdateProperties uses Tag to decide how to refresh. For a ConfigNode it
                    // updates the rows in place.
                    propertiesListView.Tag = configNode;

                    if (configNode.Values.Count > 0)
                    {
                        foreach (ValueNode value in configNode.Values)
                        {
                            // Sub-item order matches the columns: name, value, timestamp, quality,
                            // type. UpdateProperties writes SubItems[1] to [3] by these positions.
                            ListViewItem item = propertiesListView.Items.Add(value.Name);
                            item.SubItems.Add(value.Value.ToString());
                            if (MyOpcServer.InitNamespace == true)
                            {
                                item.SubItems.Add(value.LastUpdate.ToLongTimeString());
                                if (value.Quality == EnumQuality.GOOD)
                                {
                                    item.SubItems.Add("GOOD");
                                }
                                if (value.Quality == EnumQuality.BAD)
                                {
                                    item.SubItems.Add("BAD");
                                }
                                if (value.Quality == EnumQuality.LAST_KNOWN)
                                {
                                    item.SubItems.Add("LAST KNOWN");
                                }
                                if (value.Quality == EnumQuality.COMM_FAILURE)
                                {
                                    item.SubItems.Add("COMM_FAILURE");
                                }
                                if (value.Quality == EnumQuality.DEVICE_FAILURE)
                                {
                                    item.SubItems.Add("DEVICE_FAILURE");
                                }
                                if (value.Quality == EnumQuality.UNCERTAIN)
                                {
                                    item.SubItems.Add("UNCERTAIN");
                                }
                            }
                            else
                            {
                                // Without an initialised namespace, two blanks keep the type in
                                // its fifth column.
                                item.SubItems.Add("");
                                item.SubItems.Add("");
                            }
                            // Each row keeps its ValueNode in Tag, which is how UpdateProperties
                            // finds the value for each row.
                            item.SubItems.Add(value.GetValueType.Name);
                            item.Tag = value;

                            // One subscription per value, so any value of the group refreshes the
                            // whole group in the list.
                            value.UpdateEvent += new EventHandler<EventArgs>(UpdateListViewEvent);
                        }
                    }
                }

                if (valueNode != null)
                {
                    // Eleven attribute rows in a fixed order. UpdateProperties rebuilds the same
                    // rows in the same order, so a change must be made in both places.
                    propertiesListView.Items.Add(Resources.Attributes).SubItems.Add(valueNode.Attribute);
                    propertiesListView.Items.Add("Cyclic").SubItems.Add(valueNode.Cyclic);
                    propertiesListView.Items.Add(Resources.DecimalPlaces).SubItems.Add(valueNode.Dezimal.ToString());
                    propertiesListView.Items.Add("Index").SubItems.Add(valueNode.Index.ToString());
                    propertiesListView.Items.Add(Resources.ActualValue).SubItems.Add(valueNode.Istwert);
                    propertiesListView.Items.Add(Resources.MeasurementUnit).SubItems.Add(valueNode.Messeinheit);
                    propertiesListView.Items.Add("Name").SubItems.Add(valueNode.Name);
                    propertiesListView.Items.Add("Range_Max").SubItems.Add(valueNode.RangeMax.ToString());
                    propertiesListView.Items.Add("Range_Min").SubItems.Add(valueNode.RangeMin.ToString());
                    propertiesListView.Items.Add("Type").SubItems.Add(valueNode.Type);
                    propertiesListView.Items.Add("Update_Rate").SubItems.Add(valueNode.UpdateRate.ToString());

                    propertiesListView.Tag = valueNode;

                    valueNode.UpdateEvent += new EventHandler<EventArgs>(UpdateListViewEvent);
                }

                if (errorNode != null)
                {
                    // UpdateProperties overwrites Items[0] to Items[3] by position, so these four
                    // rows must keep this order.
                    propertiesListView.Items.Add("Text").SubItems.Add(errorNode.Text);
                    propertiesListView.Items.Add("System_Nr").SubItems.Add(errorNode.SystemNR);
                    propertiesListView.Items.Add("Zeit").SubItems.Add(errorNode.Time);
                    propertiesListView.Items.Add("Datum").SubItems.Add(errorNode.Date);

                    propertiesListView.Tag = errorNode;

                    errorNode.UpdateEvent += new EventHandler<EventArgs>(UpdateListViewEvent);
                }
            }
            else
            {
                // Nothing is selected, so the device actions are disabled below.
                active = false;
            }

            bool ready = false;
            // Ready depends on the device. Remove, edit and reload need both a selected device and
            // a ready one.
            if (selectedDevice != null)
            {
                if (selectedDevice.IsReady() == true)
                {
                    ready = true;
                }
            }

            // Opening the website only needs a selected device, not a ready one.
            openDeviceWebsiteToolStripButton.Enabled = active;
            removeDeviceToolStripButton.Enabled = active && ready;
            removeDeviceMenuItem.Enabled = active && ready;
            editDeviceMenuItem.Enabled = active && ready;
            deleteDeviceToolStripMenuItem.Enabled = active && ready;
            loadDeviceConfigToolStripButton.Enabled = active && ready;
            editDeviceToolStripMenuItem.Enabled = active && ready;
            loadDeviceConfigToolStripMenuItem.Enabled = active && ready;
            // Labels are hidden whenever the namespace is not initialised, and shown when the
            // selected device is running. In any other case they keep their last visibility.
            if (MyOpcServer.InitNamespace == false)
            {
                toolStripUpdateIn.Visible = false;
                toolStripUpdaterate.Visible = false;
                updateInToolStrip.Visible = false;
                updateRateToolStrip.Visible = false;
            }
            else if (selectedDevice != null && selectedDevice.IsRunning() == true)
            {
                toolStripUpdateIn.Visible = true;
                toolStripUpdaterate.Visible = true;
                updateInToolStrip.Visible = true;
                updateRateToolStrip.Visible = true;
            }

            SetWindowTitle();
        }

        /// <summary>
        /// wenn ein Wert geaendert wurde, Eigenschaftenanzeige aktualisieren
        /// </summary>
        private void UpdateListViewEvent(object sender, EventArgs e)
        {
            // May be raised on a device thread. UpdateProperties switches to the UI thread itself.
            UpdateProperties();
        }

        /// <summary>
        /// Parameterless delegate that lets UpdateProperties pass itself to Invoke.
        /// </summary>
        private delegate void UpdatePropertiesDelegate();

        /// <summary>
        /// Eigenschaftenanzeige aktualisieren
        /// </summary>
        private void UpdateProperties()
        {
            // Invoke blocks the raising thread until the UI thread has run the refresh, then this
            // call returns without drawing a second time.
            if (this.InvokeRequired == true)
            {
                this.Invoke(new UpdatePropertiesDelegate(UpdateProperties));
                return;
            }
            
            // A ValueNode view is rebuilt in full. BeginUpdate and EndUpdate hold repainting until
            // all eleven rows are back.
            if (propertiesListView.Tag is ValueNode)
            {
                ValueNode valueNode = propertiesListView.Tag as ValueNode;

                this.propertiesListView.BeginUpdate();
                this.propertiesListView.Items.Clear();
                this.propertiesListView.Items.Add(Resources.Attributes).SubItems.Add(valueNode.Attribute);
                this.propertiesListView.Items.Add("Cyclic").SubItems.Add(valueNode.Cyclic);
                this.propertiesListView.Items.Add(Resources.DecimalPlaces).SubItems.Add(valueNode.Dezimal.ToString());
                this.propertiesListView.Items.Add("Index").SubItems.Add(valueNode.Index.ToString());
                this.propertiesListView.Items.Add(Resources.ActualValue).SubItems.Add(valueNode.Istwert);
                this.propertiesListView.Items.Add(Resources.MeasurementUnit).SubItems.Add(valueNode.Messeinheit);
                this.propertiesListView.Items.Add("Name").SubItems.Add(valueNode.Name);
                this.propertiesListView.Items.Add("Range_Max").SubItems.Add(valueNode.RangeMax.ToString());
                this.propertiesListView.Items.Add("Range_Min").SubItems.Add(valueNode.RangeMin.ToString());
                this.propertiesListView.Items.Add("Type").SubItems.Add(valueNode.Type);
                this.propertiesListView.Items.Add("Update_Rate").SubItems.Add(valueNode.UpdateRate.ToString());
                this.propertiesListView.EndUpdate();
            }

            // A ConfigNode view is updated in place. Only rows whose Tag is a ValueNode are
            // touched, using the sub-item positions set up in UpdateUI.
            if (propertiesListView.Tag is ConfigNode)
            {
                ConfigNode configNode = propertiesListView.Tag as ConfigNode;
                if (configNode.Values.Count > 0)
                {
                    this.propertiesListView.BeginUpdate();
                    foreach (ListViewItem item in this.propertiesListView.Items)
                    {
                        ValueNode node = item.Tag as ValueNode;
                        if (node != null)
                        {
                            item.SubItems[1].Text = node.Value.ToString();
                            if (MyOpcServer.InitNamespace == true)
                            {
                                // The refresh takes the timestamp from VValue.TimeStamp, while the
                                // first fill in UpdateUI used LastUpdate.
                                item.SubItems[2].Text = node.VValue.TimeStamp.ToLongTimeString();
                                if (node.VValue.Quality == EnumQuality.GOOD)
                                {
                                    item.SubItems[3].Text = "GOOD";
                                }
                                if (node.VValue.Quality == EnumQuality.BAD)
                                {
                                    item.SubItems[3].Text = "BAD";
                                }
                                if (node.VValue.Quality == EnumQuality.LAST_KNOWN)
                                {
                                    item.SubItems[3].Text = "LAST KNOWN";
                                }
                                if (node.VValue.Quality == EnumQuality.COMM_FAILURE)
                                {
                                    item.SubItems[3].Text = "COMM_FAILURE";
                                }
                                if (node.VValue.Quality == EnumQuality.DEVICE_FAILURE)
                                {
                                    item.SubItems[3].Text = "DEVICE_FAILURE";
                                }
                                if (node.VValue.Quality == EnumQuality.UNCERTAIN)
                                {
                                    item.SubItems[3].Text = "UNCERTAIN";
                                }
                            }
                        }
                    }
                    this.propertiesListView.EndUpdate();
                }
            }
            if (propertiesListView.Tag is ErrorNode)
            {
                ErrorNode errorNode = propertiesListView.Tag as ErrorNode;

                if (errorNode != null)
                {
                    this.propertiesListView.BeginUpdate();

                    // Positional writes. They rely on the four rows that UpdateUI adds for an
                    // ErrorNode.
                    this.propertiesListView.Items[0].SubItems[1].Text = errorNode.Text;
                    this.propertiesListView.Items[1].SubItems[1].Text = errorNode.SystemNR;
                    this.propertiesListView.Items[2].SubItems[1].Text = errorNode.Time;
                    this.propertiesListView.Items[3].SubItems[1].Text = errorNode.Date;

                    this.propertiesListView.EndUpdate();
                }
            }
        }

        private void deviceTreeView_AfterSelect(object sender, TreeViewEventArgs e)
        {
            // Also raised when code sets SelectedNode, as LoadProject and the right-click handler
            // do.
            UpdateUI();
        }

        /// <summary>
        /// Neues Geraet hinzufuegen
        /// </summary>
        private void deviceAdd_Click(object sender, EventArgs e)
        {
            // Refused while clients are connected. The restart notice must then be confirmed with
            // OK before the dialog opens.
            if (ClientConnectCheck() == false)
            {
                return;
            }

            if (RestartNotification() == true)
            {
                // The false argument is the add mode. deviceEdit_Click passes true and gives the
                // dialog an existing Device before showing it.
                using (DeviceSettingsForm dlg = new DeviceSettingsForm(false))
                {
                    dlg.StartPosition = FormStartPosition.CenterParent;
                    dlg.Owner = this;
                    if (dlg.ShowDialog() == DialogResult.OK)
                    {
                        // The dialog supplies the new Device. It is added to the project before
                        // the handlers are attached and its config is read.
                        Project.CurrentProject.Devices.Add(dlg.Device);

                        // Handlers are attached before ReadDeviceConfig, so the completion event
                        // of the first config read reaches device_OnReadConfigComplete and fills
                        // the tree.
                        dlg.Device.OnStatusUpdate += new EventHandler<StatusEventArgs>(device_OnStatusUpdate);
                        dlg.Device.OnReadConfigComplete += new EventHandler<DeviceEventArgs>(device_OnReadConfigComplete);

                        // Only the root node is created here. Its children are added when the
                        // asynchronous config read finishes.
                        AddDeviceTreeNode(dlg.Device);
                        ReadDeviceConfig(dlg.Device);

                        Project.CurrentProject.Unsaved = true;
                    }
                }
            }

            // Runs whether the user confirmed, cancelled the notice or cancelled the dialog.
            this.UpdateUI();
        }

        /// <summary>
        /// True only when the user presses OK. Cancel, or closing the box, gives false.
        /// </summary>
        private bool RestartNotification()
        {
            DialogResult result = RtlAwareMessageBox.Show(Properties.Resources.MsgBoxRestartNotificationText,
                                                    Properties.Resources.MsgBoxRestartNotificationCaption,
                                                    MessageBoxButtons.OKCancel,
                                                    MessageBoxIcon.Information);
            if (result == DialogResult.OK)
            {
                return true;
            }
            return false;
        }

        private void aboutToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using (AboutBox dialog = new AboutBox())
            {
                dialog.Owner = this;
                dialog.StartPosition = FormStartPosition.CenterParent;
                dialog.ShowDialog();
            }
        }

        /// <summary>
        /// Geraet loeschen
        /// </summary>
        private void deviceDel_Click(object sender, EventArgs e)
        {
            // Refused while clients are connected. Then a Yes and an OK on the restart notice are
            // both needed.
            if (ClientConnectCheck() == false)
            {
                return;
            }
            DialogResult result = RtlAwareMessageBox.Show(Properties.Resources.MsgBoxRemoveDeviceText,
                                                        Properties.Resources.MsgBoxRemoveDeviceCaption,
                                                        MessageBoxButtons.YesNo,
                                                        MessageBoxIcon.Question);
            if (result == DialogResult.Yes)
            {
                if (RestartNotification())
                {
                    // Only a selected Device node is removed. Any other selection, or none,
                    // changes nothing.
                    if (deviceTreeView.SelectedNode != null)
                    {
                        Device device = deviceTreeView.SelectedNode.Tag as Device;
                        if (device != null)
                        {
                            // Stopped before it leaves the project, so it does not keep reporting
                            // on a node that no longer exists.
                            device.Stop();

                            Project.CurrentProject.Devices.Remove(device);
                            deviceTreeView.SelectedNode.Remove();

                            Project.CurrentProject.Unsaved = true;
                        }
                    }
                }
            }
            this.UpdateUI();
        }

        /// <summary>
        /// Geraet editieren
        /// </summary>
        private void deviceEdit_Click(object sender, EventArgs e)
        {
            // Same guards as adding: no connected clients, then OK on the restart notice.
            if (ClientConnectCheck() == false)
            {
                return;
            }

            if (RestartNotification() == true)
            {
                using (DeviceSettingsForm dlg = new DeviceSettingsForm(true))
                {
                    // Only a Device node can be edited. Other selections leave the dialog unshown
                    // and just refresh the UI.
                    TreeNode node = deviceTreeView.SelectedNode;
                    if (node != null && node.Tag is Device)
                    {
                        // The dialog works on the same Device object that the tree and project
                        // hold.
                        dlg.Device = deviceTreeView.SelectedNode.Tag as Device;
                        dlg.Owner = this;
                        dlg.StartPosition = FormStartPosition.CenterParent;
                        if (dlg.ShowDialog() == DialogResult.OK)
                        {
                            // Only the root node text is refreshed. The config subtree below it
                            // stays as it was.
                            UpdateDeviceTreeNode(node, dlg.Device);
                            Project.CurrentProject.Unsaved = true;

                            // Shown again after a saved edit. Its result is not used.
                            RestartNotification();
                        }
                    }
                }
            }

            this.UpdateUI();
        }

        /// <summary>
        /// Returns false, after a message, while MyClient reports any connected client. Adding,
        /// editing, removing, reloading devices and New or Open all stop on false.
        /// </summary>
        private static bool ClientConnectCheck()
        {
            if (MyClient.ClientCount > 0)
            {
                RtlAwareMessageBox.Show(Properties.Resources.MsgWarningChangeSettingsText,
                                        Properties.Resources.MsgWarningChangeSettingsCaption,
                                        MessageBoxButtons.OK,
                                        MessageBoxIcon.Information
                                    );
                return false;
            }
            return true;
        }


        /// <summary>
        /// Root-level node for a device. It is returned so that LoadProject can attach the config
        /// subtree.
        /// </summary>
        private TreeNode AddDeviceTreeNode(Device device)
        {
            TreeNode tn = new TreeNode();
            deviceTreeView.Nodes.Add(tn);
            UpdateDeviceTreeNode(tn, device);

            return tn;
        }

        private void UpdateDeviceTreeNode(TreeNode tn, Device device)
        {
            tn.Text = device.DeviceName + " (" + device.HostIP + ")";
            // Device nodes are found later by comparing this Tag with the device reference, in
            // device_OnStatusUpdate and UpdateTreeViewFromDevice.
            tn.Tag = device;
            tn.ContextMenuStrip = deviceContextMenu;
        }

        /// <summary>
        /// Projekt speichern
        /// </summary>
        private void saveProject_Click(object sender, EventArgs e)
        {
            SaveProject(false);
        }

        /// <summary>
        /// forceSelectFileName is true for Save As. Otherwise the dialog only appears when the
        /// project has no file name yet.
        /// </summary>
        private void SaveProject(bool forceSelectFileName)
        {
            if (String.IsNullOrEmpty(Project.CurrentProject.FileName) ||
                forceSelectFileName)
            {
                DialogResult result = saveFileDialog.ShowDialog();
                if (result == DialogResult.OK)
                {
                    // The name is stored on the project and remembered as the last active project
                    // before the write is tried.
                    Project.CurrentProject.FileName = saveFileDialog.FileName;
                    //last active project
                    MySettings.Default.LastActiveProject = saveFileDialog.FileName;
                    MySettings.Save();
                }
                else {
                    // Cancelling the dialog writes nothing and leaves the Unsaved flag and the
                    // title unchanged.
                    return;
                }
            }
            try
            {
                Project.SaveProject(Project.CurrentProject, Project.CurrentProject.FileName);
            }
            catch (Exception ex) when (ex is System.IO.IOException || ex is UnauthorizedAccessException)
            {
                // The project stays unsaved, and the user is told why.
                MyTrace.WriteLine("IOException (MainForm.SaveProject): " + ex.ToString() + ", " + ex.Message + ", " + ex.Source);
                RtlAwareMessageBox.Show(ex.Message, Resources.MsgBoxErrorCaption, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            // Reached only after a successful write, so the "*" disappears from the title only
            // then.
            Project.CurrentProject.Unsaved = false;
            SetWindowTitle();
        }

        /// <summary>
        /// Three guards: no connected clients, OK on the restart notice, and a selected Device that
        /// is ready.
        /// </summary>
        private void loadDeviceConfig_Click(object sender, EventArgs e)
        {
            if (ClientConnectCheck() == false)
            {
                return;
            }

            if (RestartNotification() == false)
            {
                return;
            }

            if (deviceTreeView.SelectedNode != null)
            {
                Device configDevice = deviceTreeView.SelectedNode.Tag as Device;
                if (configDevice != null)
                {
                    // Same ready condition that UpdateUI uses to enable this command.
                    if (configDevice.IsReady())
                    {
                        this.ReadDeviceConfig(configDevice);
                    }
                }
            }
        }

        private void ReadDeviceConfig(Device device)
        {
            // Marked unsaved because reading the config replaces the device's subtree.
            Project.CurrentProject.Unsaved = true;

            // The wait cursor is set for the whole application. device_OnReadConfigComplete clears
            // it.
            Application.UseWaitCursor = true;

            // Disabled until device_OnReadConfigComplete enables them again, so no second read can
            // start while one is running.
            loadDeviceConfigToolStripButton.Enabled = false;
            loadDeviceConfigToolStripMenuItem.Enabled = false;

            // The device is stopped before the config is read again.
            device.Stop();

            // Returns at once. The result arrives through OnReadConfigComplete, which must have
            // been subscribed before this call.
            device.ReadConfigAsync();
        }

        private void device_OnReadConfigComplete(object sender, DeviceEventArgs e)
        {
            // The event can come from a device thread. The method then runs itself again on the UI
            // thread with the same arguments and returns.
            if (this.InvokeRequired == true)
            {
                try
                {
                    // Invoke takes a Delegate, so the method group goes through a typed local
                    // variable first.
                    EventHandler<DeviceEventArgs> reply = device_OnReadConfigComplete; // workaround für den Compiler
                    this.Invoke(reply, new object[] {sender, e});
                }
                catch (NullReferenceException)
                {
                }
                return;
            }

            // The wait cursor is cleared whether the read succeeded or failed.
            Application.UseWaitCursor = false;

            if (e.Success == true)
            {
                // On success the progress bar is reset, the restart hint shown, and the device's
                // subtree rebuilt from the new config.
                toolStripProgressBar1.Value = 0;
                SetRestartTooltip();

                UpdateTreeViewFromDevice(e.Device);
            }

            // The buttons are enabled again after a failure as well.
            loadDeviceConfigToolStripButton.Enabled = true;
            loadDeviceConfigToolStripMenuItem.Enabled = true;
            
            // Shows the rate of the device that finished, even if another node is selected.
            updateRateToolStrip.Text = e.Device.UpdateRate.ToString();
        }

        private void device_OnStatusUpdate(object sender, StatusEventArgs e)
        {
            // Same marshalling as the config-complete handler. If the form is already disposed,
            // Invoke throws ObjectDisposedException, which is only traced.
            if (this.InvokeRequired == true)
            {
                try
                {
                    EventHandler<StatusEventArgs> reply = device_OnStatusUpdate; // workaround für den Compiler
                    this.Invoke(reply, new object[] { sender, e });
                }
                catch (ObjectDisposedException oex)
                {
                    MyTrace.WriteLine("OnStatusUpdate: Catched ObjectDisposedException (" + oex.Message + ")");
                }

                return;
            }

            // Color stays Empty except for Ready with an initialised namespace (GreenYellow) and
            // Error (Red). Empty gives the device node its default background back.
            Color color = Color.Empty;
            switch (e.StatusEnum)
            {
                case Device.StatusState.LogOn:
                    SetStatusText(Resources.ToolStripStatusLogin);
                    break;
                case Device.StatusState.GetConf:
                    SetStatusText(Resources.ToolStripStatusLoadConfig);
                    break;
                case Device.StatusState.Parse:
                    SetStatusText(Resources.ToolStripStatusParseConfig);
                    break;
                case Device.StatusState.Ready:
                    if (MyOpcServer.InitNamespace == true)
                    {
                        SetStatusText(Resources.ToolStripStatusDefault);
                        color = Color.GreenYellow;
                    }
                    else
                    {
                        SetRestartTooltip();
                    }
                    break;
                case Device.StatusState.Error:
                    SetStatusText(Resources.ExceptionDeviceAccess);
                    color = Color.Red;
                    break;
                case Device.StatusState.Update:
                    SetStatusText(Resources.ToolStripStatusUpdate);
                    break;
                case Device.StatusState.TimerTick:
                    // The shared countdown restarts from the rate of whichever device ticked, not
                    // only the selected one.
                    countDown = (sender as Device).UpdateRate;
                    break;
                default:
                    if (MyOpcServer.InitNamespace == true)
                    {
                        SetStatusText(Resources.ToolStripStatusDefault);
                    }
                    else
                    {
                        SetRestartTooltip();
                    }
                    break;
            }

            Device device = sender as Device;
            if (device != null)
            {
                // Only root nodes are searched, because device nodes are always added at root
                // level.
                foreach (TreeNode treeNode in deviceTreeView.Nodes)
                {
                    if (treeNode.Tag == device)
                    {
                        treeNode.BackColor = color;
                    }
                }
            }
            // Progress comes from the status event, whatever node is selected.
            toolStripProgressBar1.Value = e.Status;
            UpdateDeviceState(e.StatusEnum);
        }

        /// <summary>
        /// Enables the device actions only in the Ready or Error state and disables them in every
        /// other state. This is done for the reporting device, regardless of which node is
        /// selected, until the next UpdateUI recomputes it from the selection.
        /// </summary>
        private void UpdateDeviceState(Device.StatusState statusState)
        {
            switch (statusState)
            {
                case Device.StatusState.Ready:
                case Device.StatusState.Error:
                    removeDeviceToolStripButton.Enabled = true;
                    deleteDeviceToolStripMenuItem.Enabled = true;
                    loadDeviceConfigToolStripButton.Enabled = true;
                    editDeviceToolStripMenuItem.Enabled = true;
                    loadDeviceConfigToolStripMenuItem.Enabled = true;
                    removeDeviceMenuItem.Enabled = true;
                    editDeviceMenuItem.Enabled = true;
                    break;
                default:
                    removeDeviceToolStripButton.Enabled = false;
                    deleteDeviceToolStripMenuItem.Enabled = false;
                    loadDeviceConfigToolStripButton.Enabled = false;
                    editDeviceToolStripMenuItem.Enabled = false;
                    loadDeviceConfigToolStripMenuItem.Enabled = false;
                    removeDeviceMenuItem.Enabled = false;
                    editDeviceMenuItem.Enabled = false;
                    break;
            }
        }

        private void openDeviceWebsite_Click(object sender, EventArgs e)
        {
            if (deviceTreeView.SelectedNode.Tag is Device)
            {
                Device device = deviceTreeView.SelectedNode.Tag as Device;

                string deviceUri = "http://" + device.HostIP;
                if (device.Port != 80)
                {
                    deviceUri += ":" + device.Port;
                }

                // Browser im Hintergrund starten, ansonsten werden OPC-Requests verzoegert bzw. auf Timeout gelaufen
                BackgroundWorker bw = new BackgroundWorker();
                bw.DoWork += (o, dwea) =>
                {
                    Process.Start(dwea.Argument.ToString());
                };
                bw.RunWorkerAsync(deviceUri);
            }
        }

        private void saveProjectAs_Click(object sender, EventArgs e)
        {
            SaveProject(true);
        }

        private void SetWindowTitle()
        {
            // Example: an unsaved "C:\data\plant.opc" becomes "*plant.opc" and is put into
            // MainWindowCaption at {0}.
            string filename = Project.CurrentProject.FileName;
            if (String.IsNullOrEmpty(Project.CurrentProject.FileName))
            {
                filename = Resources.ProjectEmptyFilename;
            }
            // Only backslash separators are cut off. Any other separator leaves the path in the
            // title.
            if (filename.Contains("\\"))
            {
                filename = filename.Substring(filename.LastIndexOf('\\') + 1);
            }
            if (Project.CurrentProject.Unsaved == true)
            {
                filename = "*" + filename;
            }

            this.Text = String.Format(Resources.MainWindowCaption, filename);
        }

        /// <summary>
        /// Rebuilds the children of the device's root node from the device's current config. If no
        /// node carries this device, nothing happens.
        /// </summary>
        private void UpdateTreeViewFromDevice(Device device)
        {
            TreeNode deviceNode = null;

            foreach (TreeNode treeNode in deviceTreeView.Nodes)
            {
                if (treeNode.Tag == device)
                {
                    deviceNode = treeNode;
                    break;
                }
            }

            if (deviceNode != null)
            {
                // Old config nodes are removed before InsertTree adds the new ones, so a repeated
                // read does not duplicate them.
                deviceNode.Nodes.Clear();
                TreeViewConverter.InsertTree(deviceNode, device, configNodeContextMenu, valueNodeContextMenu);
            }
        }


        private void MainForm_ResizeEnd(object sender, EventArgs e)
        {
            // ResizeEnd is also raised when the user finishes moving the window. The values are
            // only saved to disk by a later MySettings.Save, from one of the other paths that call
            // it.
            MySettings.Default.LocationX = this.Location.X;
            MySettings.Default.LocationY = this.Location.Y;
        }

        private void exitApplication_Click(object sender, EventArgs e)
        {
            // Goes through MainForm_FormClosing, so the connected-client prompt also applies here.
            this.Close();
        }

        private void basicSettingsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using (BasicSettings dlg = new BasicSettings())
            {
                dlg.Owner = this;
                dlg.StartPosition = FormStartPosition.CenterParent;
                dlg.ShowDialog();
            }
        }

        private void deviceContextMenu_Opening(object sender, CancelEventArgs e)
        {
            // Right-clicking a node selects it first in deviceTreeView_NodeMouseClick, so the
            // check applies to the clicked node. For any other node type the menu is cancelled.
            if (!(deviceTreeView.SelectedNode.Tag is Device))
            {
                e.Cancel = true;
            }
        }

        private void deviceTreeView_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            // rechte Maustaste selektiert den Knoten
            if (e.Button == MouseButtons.Right)
            {
                // Context-menu actions work on SelectedNode. Without this step they would act on
                // the node that was selected before the right-click.
                this.deviceTreeView.SelectedNode = e.Node;
            }
        }

        /// <summary>
        /// Callback registered through MyOpcServer.Init. It logs how many clients are connected,
        /// then closes the window through me. FormClosing may still ask the user and cancel the
        /// close. S_OK is returned in every case.
        /// </summary>
        public static uint Shutdown()
        {
            MyTrace.WriteLine("OPC Shutdown aufgerufen");
            if (MyClient.ClientCount == 0)
            {
                MyTrace.WriteLine("Keine Clients verbunden.");
            }
            else
            {
                MyTrace.WriteLine("Clients verbunden: " + MyClient.ClientCount.ToString());
            }

            me.Close();

            return EnumResultCode.S_OK;
        }

        private void readValue_Click(object sender, EventArgs e)
        {
            if (deviceTreeView.SelectedNode != null)
            {
                // A value node is read on its own. An error node is read through its parent's
                // device the same way.
                ValueNode node = deviceTreeView.SelectedNode.Tag as ValueNode;
                if (node != null)
                {
                    // Any new value reaches the list through the node's UpdateEvent subscription
                    // set up in UpdateUI.
                    node.Parent.Device.RequestRead(node);
                    return;
                }

                ErrorNode errorNode = deviceTreeView.SelectedNode.Tag as ErrorNode;
                if (errorNode != null)
                {
                    errorNode.Parent.Device.RequestRead(errorNode);
                }
            }
        }

        private void help_Click(object sender, EventArgs e)
        {
            string exePath = Application.ExecutablePath;
            // Example: "C:\app\OpcServer.exe" gives "OpcServer.exe". The next line drops the last
            // four characters, which assumes a three-letter extension.
            string exeFileName = exePath.Substring(exePath.LastIndexOf(System.IO.Path.DirectorySeparatorChar) + 1);
            string exeNameNoExt = exeFileName.Substring(0, exeFileName.Length - 4);
            try
            {
                // The help file is named after the program and the language. Example: LanguageXml
                // "en" opens "OpcServer-en.pdf" next to the program.
                Process.Start(Application.StartupPath + System.IO.Path.DirectorySeparatorChar + exeNameNoExt + "-" + MySettings.Default.LanguageXml + ".pdf");
            }
            catch (System.ComponentModel.Win32Exception ex)
            {
                // Process.Start throws Win32Exception when the file cannot be opened. Its message
                // is added to the help error text.
                RtlAwareMessageBox.Show(Resources.MsgBoxHelpErrorText + ex.Message, Resources.MsgBoxHelpErrorCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        
        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // With connected clients, the warning names the count when there is more than one. No
            // cancels the close, and the devices keep running.
            if (MyClient.ClientCount > 0)
            {
                DialogResult result = DialogResult.No;
                if (MyClient.ClientCount > 1)
                {
                    result = RtlAwareMessageBox.Show(String.Format(Resources.MsgBoxWarningClientsConnectedText, MyClient.ClientCount),
                            Resources.MsgBoxWarningClientsConnectedCaption,
                            MessageBoxButtons.YesNo,
                            MessageBoxIcon.Warning
                        );
                }
                else
                {
                    result = RtlAwareMessageBox.Show(Resources.MsgBoxWarningClientConnectedText,
                            Resources.MsgBoxWarningClientsConnectedCaption,
                            MessageBoxButtons.YesNo,
                            MessageBoxIcon.Warning
                        );
                }

                if (result == DialogResult.No)
                {
                    e.Cancel = true;
                    return;
                }
            }

            // Reached when no client is connected or the user chose Yes. Every device of the
            // current project is stopped before the window closes.
            foreach (Device device in Project.CurrentProject.Devices)
            {
                device.Stop();
            }
        }

        private void writeValue_Click(object sender, EventArgs e)
        {
            if (deviceTreeView.SelectedNode != null)
            {
                // Only value nodes can be written. The Edit menu entry is always enabled, so other
                // selections just do nothing here.
                ValueNode node = deviceTreeView.SelectedNode.Tag as ValueNode;
                if (node != null)
                {
                    string newValue;
                    using (WriteValueForm wvf = new WriteValueForm())
                    {
                        wvf.StartPosition = FormStartPosition.CenterParent;
                        wvf.OldValue = node.Value.ToString();
                        // Any result other than Cancel goes on to the write with the text the user
                        // entered.
                        DialogResult result = wvf.ShowDialog(this);
                        if (result == DialogResult.Cancel)
                        {
                            return;
                        }
                        // Read before the using block disposes the dialog.
                        newValue = wvf.NewValue;
                    }

                    // The write request goes through the device of the node's parent config node.
                    node.Parent.Device.RequestWrite(node, newValue);
                    // Redraws the list from propertiesListView.Tag right after the request.
                    this.UpdateProperties();
                }
            }
        }

        private void readGroup_Click(object sender, EventArgs e)
        {
            if (deviceTreeView.SelectedNode != null)
            {
                ConfigNode node = deviceTreeView.SelectedNode.Tag as ConfigNode;
                if (node != null)
                {
                    RecursiveRead(node);
                }
            }
        }

        /// <summary>
        /// Depth first, so the values of child groups are requested before the node's own values.
        /// Example: a group with 3 values and a child holding 2 values gives 5 requests, the
        /// child's 2 first.
        /// </summary>
        private void RecursiveRead(ConfigNode configNode)
        {
            if (configNode.HasChildren)
            {
                foreach (ConfigNode childConfigNode in configNode.Childs)
                {
                    RecursiveRead(childConfigNode);
                }
            }

            if (configNode.HasValues)
            {
                foreach (ValueNode value in configNode.Values)
                {
                    // One request per value, all sent to the device of the group being walked.
                    configNode.Device.RequestRead(value);
                }
            }
        }

        private void valueNodeContextMenu_Opening(object sender, CancelEventArgs e)
        {
            ValueNode valueNode = deviceTreeView.SelectedNode.Tag as ValueNode;

            if (valueNode != null)
            {
                // Writing is offered only for the exact attribute texts "rw" and "w". For example,
                // "r" disables it.
                wertSchreibenToolStripMenuItem.Enabled = valueNode.Attribute == "rw" || valueNode.Attribute == "w";
            }
            else
            {
                // The value menu does not open for selections that are not value nodes.
                e.Cancel = true;
            }
        }

        private void tmrUpdate_Tick(object sender, EventArgs e)
        {
            // Enabled from start with a 1000 ms interval. The value stops at 0 until the next
            // TimerTick status sets it again.
            if (countDown > 0)
            {
                countDown--;
            }

            updateInToolStrip.Text = countDown.ToString();
        }

        private void MainForm_Shown(object sender, EventArgs e)
        {
            string[] args = System.Environment.GetCommandLineArgs();
            // Same autostart test as in MainForm_Load. The window is hidden here because the form
            // becomes visible after Load returns, which would undo hiding it there.
            if ((MySettings.Default.InvisibleOPCStart == true) && (args.Length > 1))
            {
                this.Visible = false;
            }
        }
    }
}
