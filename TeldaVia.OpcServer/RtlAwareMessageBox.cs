/*
 * Shows a message box whose text reads and aligns right to left when the current UI culture writes
 * right to left; otherwise it passes no options.
 */
using System.Globalization;
using System.Windows.Forms;

namespace TeldaVia.OpcServer
{
    /// <summary>
    /// MessageBox.Show that reads right to left when the UI culture does.
    /// </summary>
    internal static class RtlAwareMessageBox
    {
        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            MessageBoxOptions options = 0;
            if (CultureInfo.CurrentUICulture.TextInfo.IsRightToLeft)
            {
                options = MessageBoxOptions.RtlReading | MessageBoxOptions.RightAlign;
            }
            // This MessageBox.Show overload takes options only together with a default button, so
            // the first button is named explicitly.
            return MessageBox.Show(text, caption, buttons, icon, MessageBoxDefaultButton.Button1, options);
        }
    }
}
