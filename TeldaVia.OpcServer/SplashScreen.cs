/*
 * Borderless, topmost start window that shows the product name and version. It can only be built
 * through StartSplash, which ties its closing to the main form's Shown event. That event fires
 * only once, so StartSplash must be called before the main form is shown, or the splash stays
 * open.
 */
using System.Drawing;
using System.Windows.Forms;

namespace TeldaVia.OpcServer
{
    /// <summary>
    /// Der Startbildschirm: wird gezeigt, solange das Hauptfenster initialisiert wird
    /// </summary>
    internal sealed class SplashScreen : Form
    {
        /// <summary>
        /// The constructor is private, so StartSplash is the only way to create and show the
        /// window.
        /// </summary>
        private SplashScreen()
        {
            Label lblProduct = new Label();
            lblProduct.Dock = DockStyle.Fill;
            lblProduct.Font = new Font(FontFamily.GenericSansSerif, 16F, FontStyle.Bold);
            lblProduct.TextAlign = ContentAlignment.MiddleCenter;
            lblProduct.Text = Application.ProductName + "\n" + Application.ProductVersion;
            this.Controls.Add(lblProduct);
            this.BackColor = Color.White;
            this.ClientSize = new Size(360, 160);
            this.FormBorderStyle = FormBorderStyle.None;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.TopMost = true;
        }

        /// <summary>
        /// Zeigt den Startbildschirm, bis das Hauptfenster angezeigt wird
        /// </summary>
        public static void StartSplash(Form mainForm)
        {
            SplashScreen splash = new SplashScreen();
            // The handler is attached before the splash appears, and it closes the splash when the
            // main form is first displayed.
            mainForm.Shown += (sender, e) => splash.Close();
            splash.Show();
            // Refresh paints the window at once, while the main form is still being initialized.
            splash.Refresh();
        }
    }
}
