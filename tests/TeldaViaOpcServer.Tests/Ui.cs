using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;

namespace TeldaVia.OpcServer.Tests
{
    /// <summary>
    /// Drives the program's forms in the test process: their private controls and handlers, and
    /// the modal dialogs they open.
    /// </summary>
    static class Ui
    {
        static Ui()
        {
            // Mono still hands messages to the windows of forms that earlier tests closed; the
            // ObjectDisposedException that raises would make it exit the application, closing
            // the form under test. Any other exception fails the test that pumped it.
            Application.ThreadException += (sender, e) =>
            {
                if (!(e.Exception is ObjectDisposedException))
                {
                    throw e.Exception;
                }
            };
        }

        public static T Get<T>(object owner, string field)
        {
            return (T)owner.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }

        public static void Click(object owner, string item)
        {
            object control = Get<object>(owner, item);
            if (control is ToolStripItem)
            {
                ((ToolStripItem)control).PerformClick();
            }
            else
            {
                ((Button)control).PerformClick();
            }
        }

        /// <summary>
        /// Runs the action while each modal dialog it opens is handed to answer and closed with
        /// the result answer gives; returns the captions of the dialogs seen. An assertion that
        /// fails inside answer would leave the dialog open: answer only collects.
        /// </summary>
        public static List<string> Answering(Action action, Func<Form, DialogResult> answer)
        {
            List<string> seen = new List<string>();
            List<Form> known = new List<Form>();
            foreach (Form form in Application.OpenForms)
            {
                known.Add(form);
            }
            Timer timer = new Timer();
            timer.Interval = 100;
            timer.Tick += (sender, e) =>
            {
                foreach (Form form in new List<Form>(EnumerateForms()))
                {
                    try
                    {
                        if (!form.IsDisposed && !known.Contains(form) && form.Visible && !seen.Contains(form.Text + "#" + form.GetHashCode()))
                        {
                            seen.Add(form.Text + "#" + form.GetHashCode());
                            form.DialogResult = answer(form);
                        }
                    }
                    catch (ObjectDisposedException)
                    {
                    }
                }
            };
            timer.Start();
            try
            {
                action();
            }
            finally
            {
                timer.Dispose();
            }
            return seen.ConvertAll(s => s.Substring(0, s.LastIndexOf('#')));
        }

        private static IEnumerable<Form> EnumerateForms()
        {
            foreach (Form form in Application.OpenForms)
            {
                yield return form;
            }
        }

        /// <summary>
        /// Answers a file dialog as a user does: the file name typed in, then its Open or Save
        /// button (Mono's dialog keeps both in private fields).
        /// </summary>
        public static DialogResult ChooseFile(FileDialog dialog, string path)
        {
            BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Instance;
            ((ComboBox)typeof(FileDialog).GetField("fileNameComboBox", flags).GetValue(dialog)).Text = path;
            ((Button)typeof(FileDialog).GetField("openSaveButton", flags).GetValue(dialog)).PerformClick();
            return DialogResult.OK;
        }

        /// <summary>
        /// Lets the form's message loop run for the given time.
        /// </summary>
        public static void Pump(int milliseconds)
        {
            DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
            while (DateTime.Now < end)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(20);
            }
        }

        /// <summary>
        /// Pumps until the condition holds or the time is up.
        /// </summary>
        public static bool WaitFor(Func<bool> condition, int milliseconds)
        {
            DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
            while (!condition())
            {
                if (DateTime.Now > end)
                {
                    return false;
                }
                Pump(50);
            }
            return true;
        }
    }
}
