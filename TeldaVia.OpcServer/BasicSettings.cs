/*
 * Dialog for the basic settings. Its constructor copies the current MySettings.Default values into
 * the controls, and OK writes them back and saves them. Cancel only sets its DialogResult, so the
 * settings stay untouched. Browse picks a .opc file and also switches to the Selected option.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace TeldaVia.OpcServer
{
    /// <summary>
    /// Grundeinstellungen: die Einstellungen, die sonst nirgends gesetzt werden
    /// </summary>
    public class BasicSettings : Form
    {
        private GroupBox grpOpenOnStartUp;
        private RadioButton rbLastActive;
        private RadioButton rbSelected;
        private TextBox txtSelectedProject;
        private Button btnBrowse;
        private CheckBox chkTrace;
        private CheckBox chkInvisibleOPCStart;
        private Label lblDelimiter;
        private TextBox txtDelimiter;
        private CheckBox chkFloatAsInteger;
        private CheckBox chkReplaceSpaceUnderscore;
        private Button btnOK;
        private Button btnCancel;
        private OpenFileDialog openFileDialog;

        public BasicSettings()
        {
            InitializeComponent();
            // If OpenOnStartUp holds neither string, no radio button is checked; OK then stores
            // "LastActive", because only rbSelected is tested there.
            rbLastActive.Checked = MySettings.Default.OpenOnStartUp == "LastActive";
            rbSelected.Checked = MySettings.Default.OpenOnStartUp == "Selected";
            txtSelectedProject.Text = MySettings.Default.SelectedProject;
            chkTrace.Checked = MySettings.Default.Trace;
            chkInvisibleOPCStart.Checked = MySettings.Default.InvisibleOPCStart;
            txtDelimiter.Text = MySettings.Default.Delimiter.ToString();
            chkFloatAsInteger.Checked = MySettings.Default.FloatAsInteger;
            chkReplaceSpaceUnderscore.Checked = MySettings.Default.ReplaceSpaceUnderscore;
        }

        private void btnBrowse_Click(object sender, EventArgs e)
        {
            if (openFileDialog.ShowDialog(this) == DialogResult.OK)
            {
                txtSelectedProject.Text = openFileDialog.FileName;
                // Picking a file also checks the matching option, so that OK stores "Selected"
                // together with the path.
                rbSelected.Checked = true;
            }
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            MySettings.Default.OpenOnStartUp = rbSelected.Checked ? "Selected" : "LastActive";
            MySettings.Default.SelectedProject = txtSelectedProject.Text;
            MySettings.Default.Trace = chkTrace.Checked;
            MySettings.Default.InvisibleOPCStart = chkInvisibleOPCStart.Checked;
            // An empty box keeps the previous delimiter, and MaxLength 1 limits typed text to at
            // most one character.
            if (txtDelimiter.Text.Length == 1)
            {
                MySettings.Default.Delimiter = txtDelimiter.Text[0];
            }
            MySettings.Default.FloatAsInteger = chkFloatAsInteger.Checked;
            MySettings.Default.ReplaceSpaceUnderscore = chkReplaceSpaceUnderscore.Checked;
            MySettings.Save();
            // btnOK has no DialogResult of its own, so the values are stored and saved before this
            // assignment closes the modal dialog.
            DialogResult = DialogResult.OK;
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BasicSettings));
            this.grpOpenOnStartUp = new GroupBox();
            this.rbLastActive = new RadioButton();
            this.rbSelected = new RadioButton();
            this.txtSelectedProject = new TextBox();
            this.btnBrowse = new Button();
            this.chkTrace = new CheckBox();
            this.chkInvisibleOPCStart = new CheckBox();
            this.lblDelimiter = new Label();
            this.txtDelimiter = new TextBox();
            this.chkFloatAsInteger = new CheckBox();
            this.chkReplaceSpaceUnderscore = new CheckBox();
            this.btnOK = new Button();
            this.btnCancel = new Button();
            this.openFileDialog = new OpenFileDialog();
            this.grpOpenOnStartUp.SuspendLayout();
            this.SuspendLayout();
            // grpOpenOnStartUp
            resources.ApplyResources(this.grpOpenOnStartUp, "grpOpenOnStartUp");
            this.grpOpenOnStartUp.Controls.Add(this.rbLastActive);
            this.grpOpenOnStartUp.Controls.Add(this.rbSelected);
            this.grpOpenOnStartUp.Controls.Add(this.txtSelectedProject);
            this.grpOpenOnStartUp.Controls.Add(this.btnBrowse);
            this.grpOpenOnStartUp.Location = new Point(12, 12);
            this.grpOpenOnStartUp.Name = "grpOpenOnStartUp";
            this.grpOpenOnStartUp.Size = new Size(400, 100);
            // rbLastActive
            resources.ApplyResources(this.rbLastActive, "rbLastActive");
            this.rbLastActive.Location = new Point(10, 20);
            this.rbLastActive.Name = "rbLastActive";
            this.rbLastActive.Size = new Size(380, 20);
            // rbSelected
            resources.ApplyResources(this.rbSelected, "rbSelected");
            this.rbSelected.Location = new Point(10, 44);
            this.rbSelected.Name = "rbSelected";
            this.rbSelected.Size = new Size(380, 20);
            // txtSelectedProject
            this.txtSelectedProject.Location = new Point(28, 68);
            this.txtSelectedProject.Name = "txtSelectedProject";
            this.txtSelectedProject.Size = new Size(320, 20);
            // btnBrowse
            this.btnBrowse.Location = new Point(354, 66);
            this.btnBrowse.Name = "btnBrowse";
            this.btnBrowse.Size = new Size(36, 23);
            this.btnBrowse.Text = "...";
            this.btnBrowse.Click += new EventHandler(this.btnBrowse_Click);
            // chkTrace
            resources.ApplyResources(this.chkTrace, "chkTrace");
            this.chkTrace.Location = new Point(12, 120);
            this.chkTrace.Name = "chkTrace";
            this.chkTrace.Size = new Size(400, 20);
            // chkInvisibleOPCStart
            resources.ApplyResources(this.chkInvisibleOPCStart, "chkInvisibleOPCStart");
            this.chkInvisibleOPCStart.Location = new Point(12, 144);
            this.chkInvisibleOPCStart.Name = "chkInvisibleOPCStart";
            this.chkInvisibleOPCStart.Size = new Size(400, 20);
            // lblDelimiter
            resources.ApplyResources(this.lblDelimiter, "lblDelimiter");
            this.lblDelimiter.Location = new Point(12, 171);
            this.lblDelimiter.Name = "lblDelimiter";
            this.lblDelimiter.Size = new Size(250, 20);
            // txtDelimiter
            this.txtDelimiter.Location = new Point(268, 168);
            this.txtDelimiter.MaxLength = 1;
            this.txtDelimiter.Name = "txtDelimiter";
            this.txtDelimiter.Size = new Size(30, 20);
            // chkFloatAsInteger
            resources.ApplyResources(this.chkFloatAsInteger, "chkFloatAsInteger");
            this.chkFloatAsInteger.Location = new Point(12, 196);
            this.chkFloatAsInteger.Name = "chkFloatAsInteger";
            this.chkFloatAsInteger.Size = new Size(400, 20);
            // chkReplaceSpaceUnderscore
            resources.ApplyResources(this.chkReplaceSpaceUnderscore, "chkReplaceSpaceUnderscore");
            this.chkReplaceSpaceUnderscore.Location = new Point(12, 220);
            this.chkReplaceSpaceUnderscore.Name = "chkReplaceSpaceUnderscore";
            this.chkReplaceSpaceUnderscore.Size = new Size(400, 20);
            // btnOK
            this.btnOK.Location = new Point(256, 252);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new Size(75, 23);
            this.btnOK.Text = "OK";
            this.btnOK.Click += new EventHandler(this.btnOK_Click);
            // btnCancel
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Location = new Point(337, 252);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(75, 23);
            // openFileDialog
            this.openFileDialog.DefaultExt = "opc";
            this.openFileDialog.Filter = "*.opc|*.opc";
            // BasicSettings
            resources.ApplyResources(this, "$this");
            this.AcceptButton = this.btnOK;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new Size(424, 287);
            this.Controls.Add(this.grpOpenOnStartUp);
            this.Controls.Add(this.chkTrace);
            this.Controls.Add(this.chkInvisibleOPCStart);
            this.Controls.Add(this.lblDelimiter);
            this.Controls.Add(this.txtDelimiter);
            this.Controls.Add(this.chkFloatAsInteger);
            this.Controls.Add(this.chkReplaceSpaceUnderscore);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "BasicSettings";
            this.grpOpenOnStartUp.ResumeLayout(false);
            this.grpOpenOnStartUp.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
