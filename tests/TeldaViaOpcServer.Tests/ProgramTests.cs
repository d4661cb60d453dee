/*
 * Tests the program's start-up, registration, settings, language, help and trace in two ways. Some
 * launch the built executable under mono as a child process and inspect what it leaves in the
 * application-data folder and in Mono's on-disk registry; others open its forms inside the test
 * process. In-process tests open the main window with OpenMainForm and end with CloseMainForm,
 * which stops and terminates the toolbox and resets InitNamespace for the next window. Settings
 * changed on MySettings.Default are restored in finally blocks, because every test in the process
 * shares them.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using Toolbox = Calrito.OPCToolbox.Server.Application;

namespace TeldaVia.OpcServer.Tests
{
    /// <summary>
    /// Start, command line, settings, language, help, about and trace: the built program as a
    /// child process, and its forms in the test process.
    /// </summary>
    public class ProgramTests
    {
        /// <summary>
        /// The executable is expected beside the test assembly.
        /// </summary>
        internal static readonly string Exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TeldaViaOpcServer.exe");
        /// <summary>
        /// Fixed folder whose settings.xml and trace.txt the tests read and write. The start test
        /// recreates it, and '/unregserver /remove' deletes it.
        /// </summary>
        internal static readonly string AppData = "/usr/share/TeldaVia Dosiertechnik GmbH/TeldaVia OPC Server/1.0.0.0";

        internal static Process Run(string arguments)
        {
            // The path is quoted so that spaces in it survive, and MONO_IOMAP=all makes Mono match
            // file paths case-insensitively and accept either slash.
            ProcessStartInfo info = new ProcessStartInfo("mono", "\"" + Exe + "\" " + arguments);
            info.UseShellExecute = false;
            info.EnvironmentVariables["MONO_IOMAP"] = "all";
            return Process.Start(info);
        }

        /// <summary>
        /// The RunAs value of the server's AppID key as Mono's registry holds it on disk; another
        /// process's changes do not reach this process's registry cache.
        /// </summary>
        internal static string RunAs()
        {
            string file = "/etc/mono/registry/ClassesRoot/appid/{5fc76c2b-524d-4b66-a46f-7be473d460f9}/values.xml";
            // Only whether the file mentions Interactive User is checked; a missing file or any
            // other content gives null, which the unregister test expects.
            return File.Exists(file) && File.ReadAllText(file).Contains("Interactive User") ? "Interactive User" : null;
        }

        internal static string Trace()
        {
            // Returns an empty string when no trace exists yet, so Contains checks fail instead of
            // throwing.
            return File.Exists(AppData + "/trace.txt") ? File.ReadAllText(AppData + "/trace.txt") : "";
        }

        /// <summary>
        /// Opens the main window in this process; the test host's arguments make it an autostart.
        /// </summary>
        internal static MainForm OpenMainForm()
        {
            MainForm form = new MainForm();
            form.Show();
            // Pumping for 300 ms before returning gives the window's start-up work time to run.
            Ui.Pump(300);
            return form;
        }

        internal static void CloseMainForm(MainForm form)
        {
            // Closes the window, then stops and terminates the toolbox, then resets InitNamespace.
            // Later windows opened in this process depend on this teardown.
            form.Close();
            Toolbox.Stop();
            Toolbox.Terminate();
            MyOpcServer.InitNamespace = false;
        }

        [Fact]
        public void FirstStartAsksTheLanguage()
        {
            using (LanguageSelectForm form = new LanguageSelectForm())
            {
                form.Show();
                // Index 1 of the language list is English, as the saved 'en' afterwards shows.
                Ui.Get<ComboBox>(form, "cmbLanguage").SelectedIndex = 1;
                Ui.Click(form, "btnOK");
                Assert.False(form.Visible);
            }
            Assert.Equal("en", MySettings.Default.LanguageXml);
        }

        [Fact]
        public void StartInitialisesRegistersAndStartsTheToolkitAndSavesSettingsAtExit()
        {
            if (Directory.Exists(AppData))
            {
                // The folder is wiped so the run starts from known files.
                Directory.Delete(AppData, true);
            }
            Directory.CreateDirectory(AppData);
            // A truncated settings.xml is loaded first, so Load must not throw on unparseable XML.
            // A valid file then asks for a first start in English with no project.
            File.WriteAllText(AppData + "/settings.xml", "<Settings><FirstStart>tr");
            MySettings.Load();
            File.WriteAllText(AppData + "/settings.xml", "<Settings><FirstStart>true</FirstStart><LanguageXml>en</LanguageXml><OpenOnStartUp>None</OpenOnStartUp></Settings>");
            using (Process process = Run(""))
            {
                try
                {
                    // Start-up is confirmed by a line in the trace, allowing up to 60 s for mono
                    // to start; the trace text is the failure message.
                    Assert.True(Ui.WaitFor(() => Trace().Contains("Toolkit initialisiert"), 60000), Trace());
                    using (WebClient client = new WebClient())
                    {
                        // Ending the process through the shutdown action lets its exit-time work,
                        // such as saving settings and the closing trace line, be checked
                        // afterwards.
                        Assert.StartsWith("OK", client.DownloadString("http://127.0.0.1:8082/shutdown"));
                    }
                    Assert.True(process.WaitForExit(30000));
                }
                finally
                {
                    // A process still running after a failed step is killed so that it does not
                    // outlive the test.
                    if (!process.HasExited)
                    {
                        process.Kill();
                    }
                }
            }
            Assert.Contains("TeldaVia OPC Server beendet", Trace());
            // A normal start also registers the server, leaving RunAs set to Interactive User.
            Assert.Equal("Interactive User", RunAs());
            Assert.Contains("<LanguageXml>en</LanguageXml>", File.ReadAllText(AppData + "/settings.xml"));
        }

        [Fact]
        public void RegServerRegistersWithoutWindowAndUnregServerRemoveCleansUp()
        {
            using (Process process = Run("/regserver"))
            {
                // /regserver exits on its own without a window and leaves both the RunAs value and
                // a trace line about the start parameter.
                Assert.True(process.WaitForExit(30000));
            }
            Assert.Equal("Interactive User", RunAs());
            Assert.Contains("Gestartet mit Parameter", Trace());
            // Settings with Trace set to false are written before the next run.
            File.WriteAllText(AppData + "/settings.xml", "<Settings><Trace>false</Trace></Settings>");
            // '/unregserver /remove' clears the RunAs value and deletes the whole application-data
            // folder.
            using (Process process = Run("/unregserver /remove"))
            {
                Assert.True(process.WaitForExit(30000));
            }
            Assert.Null(RunAs());
            Assert.False(Directory.Exists(AppData));
        }

        [Fact]
        public void AutostartIsMinimisedAndHiddenWithInvisibleOPCStart()
        {
            // With InvisibleOPCStart set, the autostart window is minimised, hidden and kept off
            // the taskbar.
            MySettings.Default.InvisibleOPCStart = true;
            MainForm form = OpenMainForm();
            try
            {
                Assert.Equal(FormWindowState.Minimized, form.WindowState);
                Assert.False(form.Visible);
                Assert.False(form.ShowInTaskbar);
            }
            finally
            {
                MySettings.Default.InvisibleOPCStart = false;
                CloseMainForm(form);
            }
        }

        [Fact]
        public void BasicSettingsSavesTheSettingsNothingElseSets()
        {
            MainForm form = OpenMainForm();
            try
            {
                // The dialog callback fills in the controls and clicks OK itself; only the four
                // settings checked afterwards are asserted.
                Ui.Answering(() => Ui.Click(form, "basicSettingsToolStripMenuItem"), dialog =>
                {
                    Ui.Get<RadioButton>(dialog, "rbSelected").Checked = true;
                    Ui.Get<TextBox>(dialog, "txtSelectedProject").Text = "/tmp/plant.opc";
                    Ui.Get<TextBox>(dialog, "txtDelimiter").Text = ".";
                    Ui.Get<CheckBox>(dialog, "chkReplaceSpaceUnderscore").Checked = true;
                    Ui.Click(dialog, "btnOK");
                    return DialogResult.OK;
                });
                Assert.Equal("Selected", MySettings.Default.OpenOnStartUp);
                Assert.Equal("/tmp/plant.opc", MySettings.Default.SelectedProject);
                Assert.Equal('.', MySettings.Default.Delimiter);
                Assert.True(MySettings.Default.ReplaceSpaceUnderscore);
            }
            finally
            {
                // The defaults the other tests rely on are put back before the window closes.
                MySettings.Default.OpenOnStartUp = "LastActive";
                MySettings.Default.Delimiter = '|';
                MySettings.Default.ReplaceSpaceUnderscore = false;
                CloseMainForm(form);
            }
        }

        /// <summary>
        /// The next start is Program.Main in this process; its window closes once the status bar
        /// shows the Ready text that the device's thread sets, or after 15 s.
        /// </summary>
        [Fact]
        public void LanguageMenuSavesTheChoiceForTheNextStart()
        {
            // German is set first, so clicking the second language item is a real change and
            // brings up exactly one dialog.
            MySettings.Default.LanguageXml = "de";
            using (Plant plant = new Plant(8103, false))
            {
                // Saving the plant's project as the last active one gives the next start a project
                // to open.
                MySettings.Default.LastActiveProject = plant.SaveProject();
                MainForm form = OpenMainForm();
                try
                {
                    ToolStripMenuItem language = Ui.Get<ToolStripMenuItem>(form, "languageToolStripMenuItem");
                    Assert.Equal(2, language.DropDownItems.Count);
                    Assert.Single(Ui.Answering(() => language.DropDownItems[1].PerformClick(), dialog => DialogResult.OK));
                    Assert.Equal("en", MySettings.Default.LanguageXml);
                    Assert.Contains("<LanguageXml>en</LanguageXml>", File.ReadAllText(Program.CommonAppDataPath + "/settings.xml"));
                }
                finally
                {
                    CloseMainForm(form);
                }

                // The UI culture is saved here, and in the finally block it is restored and the
                // default culture is cleared.
                CultureInfo culture = Thread.CurrentThread.CurrentUICulture;
                // The expected text comes from the English resources, because the choice saved
                // above makes the next start English.
                string ready = Properties.Resources.ResourceManager.GetString("ToolStripStatusDefault", new CultureInfo("en"));
                string status = null;
                DateTime end = DateTime.Now.AddSeconds(15);
                // Main blocks in its message loop, so a WinForms timer on this thread checks every
                // 100 ms for the new main window, skipping the one already closed. Closing that
                // window lets Invoke return.
                using (System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer())
                {
                    timer.Interval = 100;
                    timer.Tick += (sender, e) =>
                    {
                        foreach (Form open in Application.OpenForms)
                        {
                            if (open is MainForm && open != form)
                            {
                                status = Ui.Get<ToolStripStatusLabel>(open, "toolStripStatusLabel").Text;
                                if (status == ready || DateTime.Now > end)
                                {
                                    timer.Stop();
                                    open.Close();
                                }
                                break;
                            }
                        }
                    };
                    timer.Start();
                    try
                    {
                        // Main is private and static and takes no arguments, so it is invoked by
                        // reflection with null for both.
                        typeof(Program).GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
                    }
                    finally
                    {
                        MyOpcServer.InitNamespace = false;
                        CultureInfo.DefaultThreadCurrentUICulture = null;
                        Thread.CurrentThread.CurrentUICulture = culture;
                    }
                }
                // Comparing with the literal Ready also checks the English resource text; if the
                // 15 s ran out, status holds the last text seen.
                Assert.Equal("Ready", status);
            }
        }

        [Fact]
        public void HelpTellsWhenThePdfCannotBeOpenedAndAboutShowsTheAssembly()
        {
            // Both manuals are deployed, so the error dialog is not caused by a missing file.
            Assert.True(File.Exists(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TeldaViaOpcServer-de.pdf")));
            Assert.True(File.Exists(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TeldaViaOpcServer-en.pdf")));
            MainForm form = OpenMainForm();
            try
            {
                Assert.Equal(new[] { Properties.Resources.MsgBoxHelpErrorCaption }, Ui.Answering(() => Ui.Click(form, "contentsToolStripMenuItem1"), dialog => DialogResult.OK));
                Form about = null;
                // The About box is captured in the dialog callback so its type and company label
                // can be checked.
                Ui.Answering(() => Ui.Click(form, "aboutToolStripMenuItem1"), dialog => { about = dialog; return DialogResult.OK; });
                Assert.IsType<AboutBox>(about);
                Assert.Equal("TeldaVia Dosiertechnik GmbH", Ui.Get<Label>(about, "lblCompany").Text);
            }
            finally
            {
                CloseMainForm(form);
            }
        }

        [Fact]
        public void TraceIsRotatedPast256KB()
        {
            MyTrace.Init();
            string trace = Program.CommonAppDataPath + "/trace.txt";
            // Lines of 100 characters are written until a .bak file appears. At most 3000 lines
            // are written, about 300,000 bytes, which is more than the 262,144 of 256 KB.
            for (int i = 0; i < 3000 && !File.Exists(trace + ".bak"); i++)
            {
                MyTrace.WriteLine(new string('x', 100));
            }
            Assert.True(File.Exists(trace + ".bak"));
            // After rotation the current file starts over and stays under the limit.
            Assert.True(new FileInfo(trace).Length < 256 * 1024);

            // The trace cannot be moved aside: it goes on in the same file.
            File.Delete(trace + ".bak");
            Directory.CreateDirectory(trace + ".bak");
            try
            {
                for (int i = 0; i < 3000; i++)
                {
                    MyTrace.WriteLine(new string('y', 100));
                }
                // Another 3000 lines take the file past 256 KB, showing that writing goes on in
                // place instead of stopping.
                Assert.True(new FileInfo(trace).Length > 256 * 1024);
            }
            finally
            {
                // The blocking directory is removed so later runs can rotate again.
                Directory.Delete(trace + ".bak");
            }
        }
    }
}
