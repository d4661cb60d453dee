/*
 * Shows a dialog for entering or editing one device's name, host, port, user name and password.
 * Assigning Device fills the text boxes from it, and OK runs CheckSettings; only when every check
 * passes are the boxes written back into that same Device object and DialogResult set to OK. Each
 * failing check marks its box through the ErrorProvider, and typing in the name, host or port box
 * clears that box's mark. When EditMode is false, the add-device label is shown and the checks
 * also reject a name, or a host-and-port pair, already used in the current project.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.Drawing;
using System.Globalization;


namespace TeldaVia.OpcServer
{
    /// <summary>
    /// Summary description for DeviceSettingsForm.
    /// </summary>
    public class DeviceSettingsForm : System.Windows.Forms.Form
    {
        
        /// <summary>
        /// Starts as a new Device from the constructor, so the form can save into it even if Device
        /// is never assigned.
        /// </summary>
        Device device;
        private bool editMode;
        private System.ComponentModel.IContainer components;
        private ErrorProvider errProvider;
        private GroupBox AccessInfo;
        private GroupBox grpCommunicationAddress;
        private Button btnCancel;
        private Button btnOK;
        private FlowLayoutPanel flowLayoutPanel1;
        private Label lblDeviceName;
        private TextBox txtDeviceName;
        private Label lblUsername;
        private TextBox txtPassword;
        private Label lblPassword;
        private TextBox txtUserName;
        private Label lblDeviceIP;
        private TextBox txtDeviceIP;
        private Label lblDevicePort;
        private MaskedTextBox txtDevicePort;
        private Label lblAddDeviceNode;

        public bool EditMode
        {
            get
            {
                return editMode;
            }
            set
            {
                editMode = value;
                // The add-device label is shown only when adding a device, not when editing.
                lblAddDeviceNode.Visible = !editMode;
            }
        }

        /// <summary>
        /// Gets or sets the device.
        /// </summary>
        /// <value>The device.</value>
        internal Device Device
        {
            get
            {
                return device;
            }

            set
            {
                device = value;
                // Assigning a device immediately overwrites whatever the text boxes hold.
                LoadDeviceSettings();
            }
        }
          /// <summary>
        /// Initializes a new instance of the <see cref="DeviceSettingsForm"/> class.
        /// </summary>
        DeviceSettingsForm()
        {
           
            device = new Device();
            InitializeComponent();

           
        }

        public DeviceSettingsForm(bool editMode):this()
        {
            // This runs after the chained constructor has called InitializeComponent, so
            // lblAddDeviceNode already exists when the EditMode setter touches it.
            EditMode = editMode;
        }

        void LoadDeviceSettings()
        {
            txtDeviceIP.Text = device.HostIP;
            txtDeviceName.Text = device.DeviceName;
            txtDevicePort.Text = device.Port.ToString(CultureInfo.CurrentCulture);
            txtUserName.Text = device.UserName;
            txtPassword.Text = device.Password.ToString(CultureInfo.CurrentCulture);
        }

        void SaveDeviceSettings()
        {
            device.DeviceName = txtDeviceName.Text;
            device.HostIP = txtDeviceIP.Text;
            int devicePort = 0;
            // If parsing fails, the port stays 0, but btnOK_Click only calls this after
            // CheckSettings has confirmed the text parses as a UInt16.
            int.TryParse(txtDevicePort.Text, out devicePort);
            device.Port = devicePort;
            device.UserName = this.txtUserName.Text;
            device.Password = this.txtPassword.Text;
        }

        #region Event Handlers
        private void btnOK_Click(object sender, System.EventArgs e)
        {
            if (CheckSettings())
            {
                SaveDeviceSettings();
                // btnOK has no DialogResult of its own, so the dialog stays open after a failed
                // check and closes only here.
                DialogResult = System.Windows.Forms.DialogResult.OK;
            }

        }

        bool CheckSettings()
        {
            // All checks run without stopping at the first failure, so every bad box gets its own
            // error mark at once.
            bool deviceIsValid = true;
            bool isUriValid = false;

            if (txtDeviceName.Text.Length == 0)
            {
                errProvider.SetError(txtDeviceName, OpcServer.Properties.Resources.ErrorEmptyName);
                deviceIsValid = false;

            }

            if (!EditMode)
            {
                // The loop variable hides the device field, so inside the loop device means the
                // project's existing device.
                foreach (Device device in Project.CurrentProject.Devices)
                {
                    if (txtDeviceName.Text.Equals(device.DeviceName, StringComparison.CurrentCultureIgnoreCase))
                    {
                        deviceIsValid = false;
                        errProvider.SetError(txtDeviceName, OpcServer.Properties.Resources.ErrorUniqueName);
                    }

                    if (txtDeviceIP.Text.Equals(device.HostIP, StringComparison.CurrentCultureIgnoreCase))
                    {
                        if (txtDevicePort.Text.Equals(device.Port.ToString(CultureInfo.CurrentCulture), StringComparison.CurrentCultureIgnoreCase))
                        {
                            deviceIsValid = false;
                            errProvider.SetError(txtDeviceIP, OpcServer.Properties.Resources.ErrorDuplicateIP);
                        }
                    }
                }
            }

            if (txtDeviceIP.Text.Length == 0)
            {
                deviceIsValid = false;
                errProvider.SetError(txtDeviceIP, OpcServer.Properties.Resources.ErrorEmptyIP);
            }
            else
            {
                //Checks uri validity considering the HTTP scheme by prefixing it in the uri
                isUriValid = Uri.IsWellFormedUriString("http://" + txtDeviceIP.Text + "/", UriKind.Absolute);
                if (!isUriValid)
                {
                    errProvider.SetError(txtDeviceIP, OpcServer.Properties.Resources.ErrorInvalidHost);
                    deviceIsValid = false;
                }
            }

            if (txtDevicePort.Text.Length == 0)
            {

                deviceIsValid = false;
                errProvider.SetError(txtDevicePort, OpcServer.Properties.Resources.ErrorEmptyPort);
            }
            else
            {
                ushort devicePort;
                // Only values from 0 to 65535 parse; for example, 70000 fails, and the message
                // shows those bounds.
                if (!UInt16.TryParse(txtDevicePort.Text, out devicePort))
                {
                    deviceIsValid = false;

                    errProvider.SetError(txtDevicePort, string.Format(CultureInfo.CurrentCulture, OpcServer.Properties.Resources.ErrorPortOutOfRange, UInt16.MinValue, UInt16.MaxValue));
                }
            }
            return deviceIsValid;
        }



        #endregion

        private void txtDeviceName_TextChanged(object sender, EventArgs e)
        {
            // Setting an empty error string removes the icon, so a mark left by CheckSettings
            // disappears once the user edits that box.
            errProvider.SetError(sender as Control, String.Empty);
        }

        private void txtDeviceIP_TextChanged(object sender, EventArgs e)
        {
            errProvider.SetError(sender as Control, String.Empty);
        }

        private void txtDevicePort_TextChanged(object sender, EventArgs e)
        {
            errProvider.SetError(sender as Control, String.Empty);
        }


        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                // components owns the ErrorProvider created in InitializeComponent, so disposing
                // it also releases the provider.
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DeviceSettingsForm));
            this.errProvider = new System.Windows.Forms.ErrorProvider(this.components);
            this.AccessInfo = new System.Windows.Forms.GroupBox();
            this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            this.lblDeviceName = new System.Windows.Forms.Label();
            this.txtDeviceName = new System.Windows.Forms.TextBox();
            this.lblUsername = new System.Windows.Forms.Label();
            this.txtUserName = new System.Windows.Forms.TextBox();
            this.lblPassword = new System.Windows.Forms.Label();
            this.txtPassword = new System.Windows.Forms.TextBox();
            this.grpCommunicationAddress = new System.Windows.Forms.GroupBox();
            this.lblDeviceIP = new System.Windows.Forms.Label();
            this.txtDeviceIP = new System.Windows.Forms.TextBox();
            this.lblDevicePort = new System.Windows.Forms.Label();
            this.txtDevicePort = new System.Windows.Forms.MaskedTextBox();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnOK = new System.Windows.Forms.Button();
            this.lblAddDeviceNode = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.errProvider)).BeginInit();
            this.AccessInfo.SuspendLayout();
            this.flowLayoutPanel1.SuspendLayout();
            this.grpCommunicationAddress.SuspendLayout();
            this.SuspendLayout();
            // 
            // errProvider
            // 
            this.errProvider.ContainerControl = this;
            resources.ApplyResources(this.errProvider, "errProvider");
            // 
            // AccessInfo
            // 
            this.AccessInfo.AccessibleDescription = null;
            this.AccessInfo.AccessibleName = null;
            resources.ApplyResources(this.AccessInfo, "AccessInfo");
            this.AccessInfo.BackgroundImage = null;
            this.AccessInfo.Controls.Add(this.flowLayoutPanel1);
            this.errProvider.SetError(this.AccessInfo, resources.GetString("AccessInfo.Error"));
            this.AccessInfo.Font = null;
            this.errProvider.SetIconAlignment(this.AccessInfo, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("AccessInfo.IconAlignment"))));
            this.errProvider.SetIconPadding(this.AccessInfo, ((int)(resources.GetObject("AccessInfo.IconPadding"))));
            this.AccessInfo.Name = "AccessInfo";
            this.AccessInfo.TabStop = false;
            // 
            // flowLayoutPanel1
            // 
            this.flowLayoutPanel1.AccessibleDescription = null;
            this.flowLayoutPanel1.AccessibleName = null;
            resources.ApplyResources(this.flowLayoutPanel1, "flowLayoutPanel1");
            this.flowLayoutPanel1.BackgroundImage = null;
            this.flowLayoutPanel1.Controls.Add(this.lblDeviceName);
            this.flowLayoutPanel1.Controls.Add(this.txtDeviceName);
            this.flowLayoutPanel1.Controls.Add(this.lblUsername);
            this.flowLayoutPanel1.Controls.Add(this.txtUserName);
            this.flowLayoutPanel1.Controls.Add(this.lblPassword);
            this.flowLayoutPanel1.Controls.Add(this.txtPassword);
            this.errProvider.SetError(this.flowLayoutPanel1, resources.GetString("flowLayoutPanel1.Error"));
            this.flowLayoutPanel1.Font = null;
            this.errProvider.SetIconAlignment(this.flowLayoutPanel1, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("flowLayoutPanel1.IconAlignment"))));
            this.errProvider.SetIconPadding(this.flowLayoutPanel1, ((int)(resources.GetObject("flowLayoutPanel1.IconPadding"))));
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            // 
            // lblDeviceName
            // 
            this.lblDeviceName.AccessibleDescription = null;
            this.lblDeviceName.AccessibleName = null;
            resources.ApplyResources(this.lblDeviceName, "lblDeviceName");
            this.errProvider.SetError(this.lblDeviceName, resources.GetString("lblDeviceName.Error"));
            this.lblDeviceName.Font = null;
            this.errProvider.SetIconAlignment(this.lblDeviceName, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("lblDeviceName.IconAlignment"))));
            this.errProvider.SetIconPadding(this.lblDeviceName, ((int)(resources.GetObject("lblDeviceName.IconPadding"))));
            this.lblDeviceName.MinimumSize = new System.Drawing.Size(80, 0);
            this.lblDeviceName.Name = "lblDeviceName";
            // 
            // txtDeviceName
            // 
            this.txtDeviceName.AccessibleDescription = null;
            this.txtDeviceName.AccessibleName = null;
            resources.ApplyResources(this.txtDeviceName, "txtDeviceName");
            this.txtDeviceName.BackgroundImage = null;
            this.errProvider.SetError(this.txtDeviceName, resources.GetString("txtDeviceName.Error"));
            this.flowLayoutPanel1.SetFlowBreak(this.txtDeviceName, true);
            this.txtDeviceName.Font = null;
            this.errProvider.SetIconAlignment(this.txtDeviceName, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("txtDeviceName.IconAlignment"))));
            this.errProvider.SetIconPadding(this.txtDeviceName, ((int)(resources.GetObject("txtDeviceName.IconPadding"))));
            this.txtDeviceName.Name = "txtDeviceName";
            this.txtDeviceName.TextChanged += new System.EventHandler(this.txtDeviceName_TextChanged);
            // 
            // lblUsername
            // 
            this.lblUsername.AccessibleDescription = null;
            this.lblUsername.AccessibleName = null;
            resources.ApplyResources(this.lblUsername, "lblUsername");
            this.errProvider.SetError(this.lblUsername, resources.GetString("lblUsername.Error"));
            this.lblUsername.Font = null;
            this.errProvider.SetIconAlignment(this.lblUsername, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("lblUsername.IconAlignment"))));
            this.errProvider.SetIconPadding(this.lblUsername, ((int)(resources.GetObject("lblUsername.IconPadding"))));
            this.lblUsername.MinimumSize = new System.Drawing.Size(80, 0);
            this.lblUsername.Name = "lblUsername";
            // 
            // txtUserName
            // 
            this.txtUserName.AccessibleDescription = null;
            this.txtUserName.AccessibleName = null;
            resources.ApplyResources(this.txtUserName, "txtUserName");
            this.txtUserName.BackgroundImage = null;
            this.errProvider.SetError(this.txtUserName, resources.GetString("txtUserName.Error"));
            this.flowLayoutPanel1.SetFlowBreak(this.txtUserName, true);
            this.txtUserName.Font = null;
            this.errProvider.SetIconAlignment(this.txtUserName, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("txtUserName.IconAlignment"))));
            this.errProvider.SetIconPadding(this.txtUserName, ((int)(resources.GetObject("txtUserName.IconPadding"))));
            this.txtUserName.Name = "txtUserName";
            // 
            // lblPassword
            // 
            this.lblPassword.AccessibleDescription = null;
            this.lblPassword.AccessibleName = null;
            resources.ApplyResources(this.lblPassword, "lblPassword");
            this.errProvider.SetError(this.lblPassword, resources.GetString("lblPassword.Error"));
            this.lblPassword.Font = null;
            this.errProvider.SetIconAlignment(this.lblPassword, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("lblPassword.IconAlignment"))));
            this.errProvider.SetIconPadding(this.lblPassword, ((int)(resources.GetObject("lblPassword.IconPadding"))));
            this.lblPassword.MinimumSize = new System.Drawing.Size(80, 0);
            this.lblPassword.Name = "lblPassword";
            // 
            // txtPassword
            // 
            this.txtPassword.AccessibleDescription = null;
            this.txtPassword.AccessibleName = null;
            resources.ApplyResources(this.txtPassword, "txtPassword");
            this.txtPassword.BackgroundImage = null;
            this.errProvider.SetError(this.txtPassword, resources.GetString("txtPassword.Error"));
            this.flowLayoutPanel1.SetFlowBreak(this.txtPassword, true);
            this.txtPassword.Font = null;
            this.errProvider.SetIconAlignment(this.txtPassword, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("txtPassword.IconAlignment"))));
            this.errProvider.SetIconPadding(this.txtPassword, ((int)(resources.GetObject("txtPassword.IconPadding"))));
            this.txtPassword.Name = "txtPassword";
            this.txtPassword.UseSystemPasswordChar = true;
            // 
            // grpCommunicationAddress
            // 
            this.grpCommunicationAddress.AccessibleDescription = null;
            this.grpCommunicationAddress.AccessibleName = null;
            resources.ApplyResources(this.grpCommunicationAddress, "grpCommunicationAddress");
            this.grpCommunicationAddress.BackgroundImage = null;
            this.grpCommunicationAddress.Controls.Add(this.lblDeviceIP);
            this.grpCommunicationAddress.Controls.Add(this.txtDeviceIP);
            this.grpCommunicationAddress.Controls.Add(this.lblDevicePort);
            this.grpCommunicationAddress.Controls.Add(this.txtDevicePort);
            this.errProvider.SetError(this.grpCommunicationAddress, resources.GetString("grpCommunicationAddress.Error"));
            this.grpCommunicationAddress.Font = null;
            this.errProvider.SetIconAlignment(this.grpCommunicationAddress, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("grpCommunicationAddress.IconAlignment"))));
            this.errProvider.SetIconPadding(this.grpCommunicationAddress, ((int)(resources.GetObject("grpCommunicationAddress.IconPadding"))));
            this.grpCommunicationAddress.Name = "grpCommunicationAddress";
            this.grpCommunicationAddress.TabStop = false;
            // 
            // lblDeviceIP
            // 
            this.lblDeviceIP.AccessibleDescription = null;
            this.lblDeviceIP.AccessibleName = null;
            resources.ApplyResources(this.lblDeviceIP, "lblDeviceIP");
            this.errProvider.SetError(this.lblDeviceIP, resources.GetString("lblDeviceIP.Error"));
            this.lblDeviceIP.Font = null;
            this.errProvider.SetIconAlignment(this.lblDeviceIP, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("lblDeviceIP.IconAlignment"))));
            this.errProvider.SetIconPadding(this.lblDeviceIP, ((int)(resources.GetObject("lblDeviceIP.IconPadding"))));
            this.lblDeviceIP.MinimumSize = new System.Drawing.Size(60, 0);
            this.lblDeviceIP.Name = "lblDeviceIP";
            // 
            // txtDeviceIP
            // 
            this.txtDeviceIP.AccessibleDescription = null;
            this.txtDeviceIP.AccessibleName = null;
            resources.ApplyResources(this.txtDeviceIP, "txtDeviceIP");
            this.txtDeviceIP.BackgroundImage = null;
            this.errProvider.SetError(this.txtDeviceIP, resources.GetString("txtDeviceIP.Error"));
            this.txtDeviceIP.Font = null;
            this.errProvider.SetIconAlignment(this.txtDeviceIP, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("txtDeviceIP.IconAlignment"))));
            this.errProvider.SetIconPadding(this.txtDeviceIP, ((int)(resources.GetObject("txtDeviceIP.IconPadding"))));
            this.txtDeviceIP.Name = "txtDeviceIP";
            this.txtDeviceIP.TextChanged += new System.EventHandler(this.txtDeviceIP_TextChanged);
            // 
            // lblDevicePort
            // 
            this.lblDevicePort.AccessibleDescription = null;
            this.lblDevicePort.AccessibleName = null;
            resources.ApplyResources(this.lblDevicePort, "lblDevicePort");
            this.lblDevicePort.BackColor = System.Drawing.SystemColors.Control;
            this.errProvider.SetError(this.lblDevicePort, resources.GetString("lblDevicePort.Error"));
            this.lblDevicePort.Font = null;
            this.errProvider.SetIconAlignment(this.lblDevicePort, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("lblDevicePort.IconAlignment"))));
            this.errProvider.SetIconPadding(this.lblDevicePort, ((int)(resources.GetObject("lblDevicePort.IconPadding"))));
            this.lblDevicePort.Name = "lblDevicePort";
            // 
            // txtDevicePort
            // 
            this.txtDevicePort.AccessibleDescription = null;
            this.txtDevicePort.AccessibleName = null;
            resources.ApplyResources(this.txtDevicePort, "txtDevicePort");
            this.txtDevicePort.AsciiOnly = true;
            this.txtDevicePort.BackgroundImage = null;
            this.errProvider.SetError(this.txtDevicePort, resources.GetString("txtDevicePort.Error"));
            this.txtDevicePort.Font = null;
            this.txtDevicePort.HidePromptOnLeave = true;
            this.errProvider.SetIconAlignment(this.txtDevicePort, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("txtDevicePort.IconAlignment"))));
            this.errProvider.SetIconPadding(this.txtDevicePort, ((int)(resources.GetObject("txtDevicePort.IconPadding"))));
            this.txtDevicePort.Name = "txtDevicePort";
            this.txtDevicePort.TextMaskFormat = System.Windows.Forms.MaskFormat.ExcludePromptAndLiterals;
            this.txtDevicePort.TextChanged += new System.EventHandler(this.txtDevicePort_TextChanged);
            // 
            // btnCancel
            // 
            this.btnCancel.AccessibleDescription = null;
            this.btnCancel.AccessibleName = null;
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.BackgroundImage = null;
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.errProvider.SetError(this.btnCancel, resources.GetString("btnCancel.Error"));
            this.btnCancel.Font = null;
            this.errProvider.SetIconAlignment(this.btnCancel, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("btnCancel.IconAlignment"))));
            this.errProvider.SetIconPadding(this.btnCancel, ((int)(resources.GetObject("btnCancel.IconPadding"))));
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // btnOK
            // 
            this.btnOK.AccessibleDescription = null;
            this.btnOK.AccessibleName = null;
            resources.ApplyResources(this.btnOK, "btnOK");
            this.btnOK.BackgroundImage = null;
            this.errProvider.SetError(this.btnOK, resources.GetString("btnOK.Error"));
            this.btnOK.Font = null;
            this.errProvider.SetIconAlignment(this.btnOK, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("btnOK.IconAlignment"))));
            this.errProvider.SetIconPadding(this.btnOK, ((int)(resources.GetObject("btnOK.IconPadding"))));
            this.btnOK.Name = "btnOK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // lblAddDeviceNode
            // 
            this.lblAddDeviceNode.AccessibleDescription = null;
            this.lblAddDeviceNode.AccessibleName = null;
            resources.ApplyResources(this.lblAddDeviceNode, "lblAddDeviceNode");
            this.errProvider.SetError(this.lblAddDeviceNode, resources.GetString("lblAddDeviceNode.Error"));
            this.lblAddDeviceNode.Font = null;
            this.errProvider.SetIconAlignment(this.lblAddDeviceNode, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("lblAddDeviceNode.IconAlignment"))));
            this.errProvider.SetIconPadding(this.lblAddDeviceNode, ((int)(resources.GetObject("lblAddDeviceNode.IconPadding"))));
            this.lblAddDeviceNode.Name = "lblAddDeviceNode";
            // 
            // DeviceSettingsForm
            // 
            this.AcceptButton = this.btnOK;
            this.AccessibleDescription = null;
            this.AccessibleName = null;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackgroundImage = null;
            this.CancelButton = this.btnCancel;
            this.Controls.Add(this.lblAddDeviceNode);
            this.Controls.Add(this.AccessInfo);
            this.Controls.Add(this.grpCommunicationAddress);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Font = null;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = null;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DeviceSettingsForm";
            ((System.ComponentModel.ISupportInitialize)(this.errProvider)).EndInit();
            this.AccessInfo.ResumeLayout(false);
            this.AccessInfo.PerformLayout();
            this.flowLayoutPanel1.ResumeLayout(false);
            this.flowLayoutPanel1.PerformLayout();
            this.grpCommunicationAddress.ResumeLayout(false);
            this.grpCommunicationAddress.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
