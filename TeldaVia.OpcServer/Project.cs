using System;
using System.Collections.ObjectModel;
using System.Text;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.Xml;
using System.IO;
using System.Globalization;
using TeldaVia.OpcServer.Properties;

namespace TeldaVia.OpcServer
{
	[Serializable()]
	public class Project
	{
		/// <summary>
		/// Process-wide current project; New and LoadProject replace it, and either can also be
		/// assigned through CurrentProject.
		/// </summary>
		private static Project currentProject;

		public static Project CurrentProject
		{
			get { return currentProject; }
			set { currentProject = value; }
		}

		/// <summary>
		/// Unsaved and FileName are session state only; XmlIgnore keeps both out of the saved XML.
		/// </summary>
		[XmlIgnore]
		public bool Unsaved
		{
			get { return unsaved; }
			set { unsaved = value; }
		}
		bool unsaved;

		[XmlIgnore]
		public string FileName
		{
			get { return filename; }
			set { filename = value; }
		}
		string filename = "";

		/// <summary>
		/// There is no setter: the constructor creates the list once, and callers (the serializer
		/// included) add devices to it rather than replacing it.
		/// </summary>
		public Collection<Device> Devices
		{
			get { return devices; }
		}
		Collection<Device> devices;

		public Project()
		{
			devices = new Collection<Device>();
		}

		public static void New()
		{
			currentProject = new Project();
		}

		public static void SaveProject( Project project, string fileName )
		{
			// ValueNode and ErrorNode are passed as extra known types so the serializer can write
			// them.
			XmlSerializer serializer = new XmlSerializer(typeof(Project), new Type[] { typeof(ValueNode), typeof(ErrorNode) });
			XmlWriter writer = new XmlTextWriter(fileName, Encoding.UTF8);
			// The using block closes the file even if serialization throws.
			using (writer)
			{
				serializer.Serialize(writer, project);
			}
		}

		internal static void LoadProject( string filename )
		{
			XmlSerializer serializer = new XmlSerializer(typeof(Project));
			FileInfo fi = new FileInfo(filename);
			if (fi.Exists)
			{
				using (XmlTextReader reader = new XmlTextReader(filename))
				{
					// With no resolver, external DTDs or entities in the file are not fetched.
					reader.XmlResolver = null;
					currentProject = serializer.Deserialize(reader) as Project;
					currentProject.filename = filename;
					// Parent and device links are rebuilt after deserialization.
					UpdateDependencies(currentProject);
				}
			}
			else
			{
				throw new FileNotFoundException(String.Format(CultureInfo.CurrentCulture, Resources.ErrorFileNotFound, fi.Name), filename);
			}
		}

		private static void UpdateDependencies( Project p )
		{
			foreach (Device d in p.Devices)
			{
				foreach (ConfigNode n in d.Nodes)
				{
					// Top-level nodes have no parent but belong directly to their device.
					n.Parent = null;
					n.Device = d;
					UpdateNodes(n);
				}
			}
		}

		private static void UpdateNodes( ConfigNode configNode )
		{
			if (configNode.HasValues)
			{
				foreach (ValueNode valueNode in configNode.Values)
				{
					valueNode.Parent = configNode;
					// Loaded values get LastUpdate set to DateTime.MinValue, so they read as never
					// updated.
					valueNode.LastUpdate = DateTime.MinValue;
				}
			}

			if (configNode.HasChildren)
			{
				foreach (ConfigNode child in configNode.Childs)
				{
					// The device is set before recursing, so every descendant inherits it.
					child.Device = configNode.Device;
					child.Parent = configNode;
					UpdateNodes(child);
				}
			}

			if (configNode.ErrorNode != null)
				configNode.ErrorNode.Parent = configNode;
		}
	}
}
