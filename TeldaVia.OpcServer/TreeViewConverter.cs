/*
 * Builds a Windows Forms tree from a device's nodes: each ConfigNode becomes a tree node tagged
 * with itself and given the config menu, its values become child entries with the value menu, and
 * its Childs are added recursively beneath it.
 */
using System.Collections.ObjectModel;
using System.Windows.Forms;

namespace TeldaVia.OpcServer
{
	/// <summary>
	/// Konvertiert den Geräte-Aufbau nach TreeView
	/// </summary>
	internal sealed class TreeViewConverter
	{
		/// <summary>
		/// The private constructor means the class can only be created from inside itself, so
		/// callers use the static methods.
		/// </summary>
		private TreeViewConverter()
		{
		}

		public static void InsertTree(
			TreeNode treeNode, 
			Device device, 
			ContextMenuStrip configNodeStrip, 
			ContextMenuStrip valueNodeStrip)
		{
			InsertTree(treeNode, device.Nodes, configNodeStrip, valueNodeStrip);
		}

		private static void InsertTree(
			TreeNode treeNode,
			Collection<ConfigNode> nodes,
			ContextMenuStrip configNodeStrip, 
			ContextMenuStrip valueNodeStrip)
		{
			TreeNode newTreeNode;

			foreach (ConfigNode node in nodes)
			{
				newTreeNode = treeNode.Nodes.Add(node.Name);
				newTreeNode.Tag = node;
				newTreeNode.ContextMenuStrip = configNodeStrip;

				if (node.Values.Count > 0)
				{
					InsertValues(newTreeNode, node, valueNodeStrip);
				}

				//ErrorNodes
				if (node.ErrorNode != null)
				{
					// Setting ErrorNode replaces the tag and menu after any value children were
					// already added, so the node then acts like a value node.
					newTreeNode.Tag = node.ErrorNode;
					newTreeNode.ContextMenuStrip = valueNodeStrip;
				}

				//child nodes
				if (node.Childs.Count > 0)
				{
					InsertTree(newTreeNode, node.Childs, configNodeStrip, valueNodeStrip);
				}
			}
		}

		private static void InsertValues(TreeNode treeNode, ConfigNode configNode, ContextMenuStrip valueNodeStrip)
		{
			TreeNode newTreeNode;
			foreach (ValueNode valueNode in configNode.Values)
			{
				newTreeNode = treeNode.Nodes.Add(valueNode.Name);
				newTreeNode.Tag = valueNode;
				newTreeNode.ContextMenuStrip = valueNodeStrip;
			}
		}


	}
}
