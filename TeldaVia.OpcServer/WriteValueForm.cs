/*
 * Modal dialog that shows the current value read-only and takes a new value as text. OldValue and
 * NewValue pass these texts in and out, and OK and Cancel close it through their DialogResult.
 */
using System.Drawing;
using System.Windows.Forms;

namespace TeldaVia.OpcServer
{
    /// <summary>
    /// Zeigt den alten Wert und nimmt den neuen Wert entgegen
    /// </summary>
    public class WriteValueForm : Form
    {
        private Label lblOldValue;
        private TextBox txtOldValue;
        private Label lblNewValue;
        private TextBox txtNewValue;
        private Button btnOK;
        private Button btnCancel;

        public WriteValueForm()
        {
            InitializeComponent();
        }

        public string OldValue
        {
            get { return txtOldValue.Text; }
            set { txtOldValue.Text = value; }
        }

        public string NewValue
        {
            // The text is returned exactly as typed, possibly empty, with no parsing or checking
            // here.
            get { return txtNewValue.Text; }
            set { txtNewValue.Text = value; }
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WriteValueForm));
            this.lblOldValue = new Label();
            this.txtOldValue = new TextBox();
            this.lblNewValue = new Label();
            this.txtNewValue = new TextBox();
            this.btnOK = new Button();
            this.btnCancel = new Button();
            this.SuspendLayout();
            // lblOldValue
            resources.ApplyResources(this.lblOldValue, "lblOldValue");
            this.lblOldValue.AutoSize = true;
            this.lblOldValue.Location = new Point(12, 15);
            this.lblOldValue.Name = "lblOldValue";
            // txtOldValue
            this.txtOldValue.Location = new Point(110, 12);
            this.txtOldValue.Name = "txtOldValue";
            this.txtOldValue.ReadOnly = true;
            this.txtOldValue.Size = new Size(160, 20);
            // lblNewValue
            resources.ApplyResources(this.lblNewValue, "lblNewValue");
            this.lblNewValue.AutoSize = true;
            this.lblNewValue.Location = new Point(12, 41);
            this.lblNewValue.Name = "lblNewValue";
            // txtNewValue
            this.txtNewValue.Location = new Point(110, 38);
            this.txtNewValue.Name = "txtNewValue";
            this.txtNewValue.Size = new Size(160, 20);
            // btnOK
            this.btnOK.DialogResult = DialogResult.OK;
            this.btnOK.Location = new Point(114, 72);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new Size(75, 23);
            this.btnOK.Text = "OK";
            // btnCancel
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Location = new Point(195, 72);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(75, 23);
            // WriteValueForm
            resources.ApplyResources(this, "$this");
            this.AcceptButton = this.btnOK;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new Size(284, 107);
            this.Controls.Add(this.lblOldValue);
            this.Controls.Add(this.txtOldValue);
            this.Controls.Add(this.lblNewValue);
            this.Controls.Add(this.txtNewValue);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "WriteValueForm";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
