/*
 * Offers German and English, preselects the entry that matches the stored language, and on OK
 * stores the chosen item's CI in MySettings.Default.Language without saving it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace TeldaVia.OpcServer
{
    /// <summary>
    /// Sprachauswahl beim ersten Programmstart; die Auswahl wird in MySettings.Default.Language
    /// gespeichert
    /// </summary>
    public class LanguageSelectForm : Form
    {
        private Label lblLanguage;
        private ComboBox cmbLanguage;
        private Button btnOK;

        public LanguageSelectForm()
        {
            InitializeComponent();
            cmbLanguage.Items.Add(new CultureListItem("de"));
            cmbLanguage.Items.Add(new CultureListItem("en"));
            // Any stored language other than "en" falls back to index 0, the "de" entry, so this
            // index order must match the Add calls above.
            cmbLanguage.SelectedIndex = MySettings.Default.Language.TwoLetterISOLanguageName == "en" ? 1 : 0;
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // The list is a DropDownList that gets an index in the constructor, so an item is
            // always selected when this cast runs.
            MySettings.Default.Language = ((CultureListItem)cmbLanguage.SelectedItem).CI;
            Close();
        }

        private void InitializeComponent()
        {
            this.lblLanguage = new Label();
            this.cmbLanguage = new ComboBox();
            this.btnOK = new Button();
            this.SuspendLayout();
            // lblLanguage
            this.lblLanguage.AutoSize = true;
            this.lblLanguage.Location = new Point(12, 15);
            this.lblLanguage.Name = "lblLanguage";
            this.lblLanguage.Text = "Bitte wählen Sie Ihre Sprache / Please choose your language:";
            // cmbLanguage
            this.cmbLanguage.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cmbLanguage.Location = new Point(15, 40);
            this.cmbLanguage.Name = "cmbLanguage";
            this.cmbLanguage.Size = new Size(200, 21);
            // btnOK
            this.btnOK.Location = new Point(287, 75);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new Size(75, 23);
            this.btnOK.Text = "OK";
            this.btnOK.Click += new EventHandler(this.btnOK_Click);
            // LanguageSelectForm
            this.AcceptButton = this.btnOK;
            this.ClientSize = new Size(374, 110);
            this.Controls.Add(this.lblLanguage);
            this.Controls.Add(this.cmbLanguage);
            this.Controls.Add(this.btnOK);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "LanguageSelectForm";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "TeldaVia OPC Server";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
