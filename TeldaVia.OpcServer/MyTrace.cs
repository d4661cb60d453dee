using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace TeldaVia.OpcServer
{
	/// <summary>
	/// Static trace log with a single shared writer; WriteLine does nothing until Init has opened
	/// the file successfully.
	/// </summary>
	static class MyTrace
	{
		static private bool traceActive;
		
		static private string traceFile = Program.CommonAppDataPath + @"\trace.txt";
		
		static private StreamWriter traceWriter;
		
		static public void Init()
		{
            try
            {
                // Appends to the existing file, and AutoFlush keeps each line on disk even if the
                // process ends without CloseTrace.
                traceWriter = new StreamWriter(traceFile, true, System.Text.Encoding.UTF8);
                traceWriter.AutoFlush = true;
                traceActive = true;
            }
            catch (UnauthorizedAccessException e)
            {
                MessageBox.Show(e.ToString());
            }
            catch (IOException e)
            {
                // The writer could not be opened, so a one-shot writer records the error in the
                // same file if it can.
                try
                {
                    using (TextWriter tw = new StreamWriter(traceFile, true))
                    {
                        tw.WriteLine("Error in Init():" + e.ToString() + ", " + e.Message);
                    }
                }
                catch (IOException) // catch no exception, but avoid unhandled exception
                { }
            }
		}
		public static void WriteLine(string text)
		{
			if (traceActive)
			{
				try
				{
					// Locking on the file path string serializes writers and rotation, since
					// RotateTrace replaces traceWriter.
					lock (traceFile)
					{
						// Rotation runs before each line, so the new line goes to the fresh file
						// after a switch.
						RotateTrace();
						if (!traceActive)
						{
							return;
						}
						// Each line holds a time with milliseconds, private memory in bytes,
						// handle count and the text, separated by tabs.
						traceWriter.WriteLine(DateTime.Now.ToLongTimeString() + "." + DateTime.Now.Millisecond.ToString("000", CultureInfo.CurrentCulture) + "\t" + System.Diagnostics.Process.GetCurrentProcess().PrivateMemorySize64.ToString(CultureInfo.CurrentCulture) + "\t" + Process.GetCurrentProcess().HandleCount.ToString(CultureInfo.CurrentCulture) + "\t" + text);
					}
				}
				catch (IOException e)
				{
					try
					{
						using (TextWriter tw = new StreamWriter(traceFile, true))
						{
							tw.WriteLine("Error in WriteLine():" + e.ToString() + ", " + e.Message);
						}
					}
					catch (IOException) // catch no exception, but avoid unhandled exception
					{ }
				}
			}
		}
		internal static void CloseTrace()
		{
			// The writer is null when tracing is off or Init could not open the file.
			if (traceWriter != null)
			{
				traceWriter.Close();
				traceWriter.Dispose();
			}
		}
		
		static private void RotateTrace()
		{
			try
			{
				FileInfo tf = new FileInfo(traceFile);
				// Rotates once the file passes 256 KB (262144 bytes); only one .bak is kept, so
				// older history is lost.
				if (tf.Exists && tf.Length > 256 * 1024)
				{
					traceWriter.Close();
					// Tracing pauses until Init has opened the writer again.
					traceActive = false;
					FileInfo bakFile = new FileInfo(traceFile + ".bak");
					if (bakFile.Exists)
					{
						bakFile.Delete();
					}
					System.IO.File.Move(traceFile, traceFile + ".bak");
					// Reopens the writer on a new empty file at the original path.
					Init();
				}
			}
			catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
			{
				try
				{
					using (TextWriter tw = new StreamWriter(traceFile, true))
					{
						tw.WriteLine("Error in RotateTrace():" + e.ToString() + ", " + e.Message);
					}
				}
				catch (IOException) // catch no exception, but avoid unhandled exception
				{ }
				// The file could not be moved: the writer goes on at the original path.
				if (!traceActive)
				{
					Init();
				}
			}
		}
	}
}
