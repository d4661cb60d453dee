/*
 * Dialog that fills three labels from the application's product name, version and company, and
 * closes with OK.
 */
using System.Drawing;
using System.Windows.Forms;

namespace TeldaVia.OpcServer
{
    /// <summary>
    /// Zeigt Produkt, Version und Hersteller aus den Assembly-Angaben
    /// </summary>
    public class AboutBox : Form
    {
        private Label lblProduct;
        private Label lblVersion;
        private Label lblCompany;
        private Button btnOK;

        public AboutBox()
        {
            InitializeComponent();
            lblProduct.Text = Application.ProductName;
            // The resource text loaded in InitializeComponent is used as the format pattern, so
            // this line must run after that call.
            lblVersion.Text = string.Format(lblVersion.Text, Application.ProductVersion);
            lblCompany.Text = Application.CompanyName;
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AboutBox));
            this.lblProduct = new Label();
            this.lblVersion = new Label();
            this.lblCompany = new Label();
            this.btnOK = new Button();
            this.SuspendLayout();
            // lblProduct
            this.lblProduct.AutoSize = true;
            this.lblProduct.Font = new Font(FontFamily.GenericSansSerif, 12F, FontStyle.Bold);
            this.lblProduct.Location = new Point(12, 12);
            this.lblProduct.Name = "lblProduct";
            // lblVersion
            resources.ApplyResources(this.lblVersion, "lblVersion");
            this.lblVersion.AutoSize = true;
            this.lblVersion.Location = new Point(12, 42);
            this.lblVersion.Name = "lblVersion";
            // lblCompany
            this.lblCompany.AutoSize = true;
            this.lblCompany.Location = new Point(12, 64);
            this.lblCompany.Name = "lblCompany";
            // btnOK
            this.btnOK.DialogResult = DialogResult.OK;
            this.btnOK.Location = new Point(197, 95);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new Size(75, 23);
            this.btnOK.Text = "OK";
            // AboutBox
            resources.ApplyResources(this, "$this");
            this.AcceptButton = this.btnOK;
            this.ClientSize = new Size(284, 130);
            this.Controls.Add(this.lblProduct);
            this.Controls.Add(this.lblVersion);
            this.Controls.Add(this.lblCompany);
            this.Controls.Add(this.btnOK);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AboutBox";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
