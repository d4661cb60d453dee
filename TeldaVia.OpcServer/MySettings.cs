using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Serialization;

namespace TeldaVia.OpcServer
{
	/// <summary>
	/// Manage application settings
	/// </summary>
	[Serializable()]
	[XmlRoot("Settings")]
	public class MySettings
	{
		/// <summary>
		/// Created with the constructor defaults, so the properties can be read before Load or when
		/// no file exists.
		/// </summary>
		static private MySettings _default = new MySettings();
		
		internal static MySettings Default { get { return _default; } set { _default = value; } }

		//Hashtable to hold all settings
		Hashtable settings;
		
		//Initializing all settings to their default values
		MySettings()
		{
			// Every key must be set here because the typed getters unbox directly and would throw
			// on a missing key.
			settings = new Hashtable();
			this["FirstStart"] = false;
			this["Language"] = new CultureInfo("de");
			this["LocationX"] = 0;
			this["LocationY"] = 0;
			this["LastActiveProject"] = String.Empty;
			this["SelectedProject"] = String.Empty;
			this["OpenOnStartUp"] = @"LastActive";
			this["Trace"] = true;
			this["InvisibleOPCStart"] = false;
			this["Delimiter"] = '|';
			this["FloatAsInteger"] = false;
			this["ReplaceSpaceUnderscore"] = false;
		}

		//Indexer to get and set generic settings values
		private object this[string key]
		{
			get { return settings[key]; }
			set { settings[key] = value; }
		}
		
		public bool ReplaceSpaceUnderscore { get { return (bool)this["ReplaceSpaceUnderscore"]; } set { this["ReplaceSpaceUnderscore"] = value; } }
		
		public bool FloatAsInteger { get { return (bool)this["FloatAsInteger"]; } set { this["FloatAsInteger"] = value; } }
		
		public char Delimiter { get { return (char)this["Delimiter"]; } set { this["Delimiter"] = value; } }

		//Start the server invisible
		public bool InvisibleOPCStart { get { return (bool)this["InvisibleOPCStart"]; } set { this["InvisibleOPCStart"] = value; } }
		
		//Wizard at first startup
		public bool FirstStart { get { return (bool)this["FirstStart"]; } set { this["FirstStart"] = value; } }
		
		//User specified language for selected Project
		[XmlIgnore()]
		public CultureInfo Language { get { return (CultureInfo)this["Language"]; } set { this["Language"] = value; } }
		//Property for serialization
		public string LanguageXml
		{
			// Only the two-letter language name is stored, so a region such as de-AT comes back as
			// de.
			get { return Language.TwoLetterISOLanguageName; }
			set
			{
				Language = new CultureInfo(value);
			}
		}
		
		public int LocationX { get { return (int)this["LocationX"]; } set { this["LocationX"] = value; } }
		
		public int LocationY { get { return (int)this["LocationY"]; } set { this["LocationY"] = value; } }
		
		public string LastActiveProject { get { return (string)this["LastActiveProject"]; } set { this["LastActiveProject"] = value; } }
		
		public string SelectedProject { get { return (string)this["SelectedProject"]; } set { this["SelectedProject"] = value; } }
		
		public string OpenOnStartUp { get { return (string)this["OpenOnStartUp"]; } set { this["OpenOnStartUp"] = value; } }
		
		public bool Trace { get { return (bool)this["Trace"]; } set { this["Trace"] = value; } }

		/// <summary>
		/// Load the xml File with the application settings.
		/// </summary>
		public static void Load()
		{
			XmlSerializer serializer = new XmlSerializer(typeof(MySettings));			
			try
			{
				using (XmlTextReader textReader = new System.Xml.XmlTextReader(Program.CommonAppDataPath + @"\settings.xml"))
				{
					// DTDs are ignored and no resolver is set, so the file cannot pull in external
					// entities.
					textReader.DtdProcessing = DtdProcessing.Ignore;
					textReader.XmlResolver = null;
					// A file whose root is not Settings is skipped and the defaults stay in place.
					if (serializer.CanDeserialize(textReader))
					{
						// Deserialization builds a new instance through the constructor, so keys
						// missing from the file keep their defaults.
						Default = (MySettings)serializer.Deserialize(textReader);
					}
				}
			}
			catch (FileNotFoundException)
			{
				//exception not relevant, because settings are saved at first exit
			}
			catch(IOException e)
			{
				MyTrace.WriteLine("IOException (MySettings.Load): " + e.ToString() + ", " + e.Message + ", " + e.Source);
			}
			catch (Exception e) when (e is InvalidOperationException || e is XmlException)
			{
				// A damaged file keeps the defaults; it is overwritten at the next save.
				MyTrace.WriteLine("Exception (MySettings.Load): " + e.ToString() + ", " + e.Message + ", " + e.Source);
			}
		}
		
		/// <summary>
		/// Save the settings as settings.xml
		/// </summary>
		public static void Save()
		{
			try
			{
				XmlSerializer serializer = new XmlSerializer(typeof(MySettings));
				// Overwrites settings.xml completely on each save.
				using (StreamWriter sw = new StreamWriter(Program.CommonAppDataPath + @"\settings.xml"))
				{
					serializer.Serialize(sw, Default);
				}
			}
			catch (UnauthorizedAccessException e)
			{
				MessageBox.Show(e.ToString());
			}
			catch(IOException e)
			{
				MyTrace.WriteLine("IOException (MySettings.Save): " + e.ToString() + ", " + e.Message + ", " + e.Source);
			}
		}
		
		/// <summary>
		/// Delete all files in the common application data path
		/// </summary>
		internal static void Delete()
		{
			// The trace file lies in the same folder and is held open by the writer, so it must be
			// closed before the folder can be deleted.
			MyTrace.CloseTrace();
			string directory = Program.CommonAppDataPath;
			// Removes the whole folder recursively, taking the settings, the trace and its backup
			// with it.
			Directory.Delete(directory, true);
		}
	}
}
