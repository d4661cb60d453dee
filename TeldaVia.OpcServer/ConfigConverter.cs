/*
 * Turns a parsed network-data tree of TreeLink nodes into the ConfigNode, ValueNode and ErrorNode
 * hierarchy of a Device, and later copies error fields from a fresh tree into that hierarchy.
 * ConvertConfig empties the device's node list and hands the tree to RecurseConfig. RecurseConfig
 * walks the children of each level in order. A subtree that directly holds "properties" becomes a
 * ConfigNode, with name and nr read by ReadLevelProperties. An "index" entry starts a ValueNode,
 * which the "istwert" and "properties" siblings after it fill through ReadValueProperties. A
 * "system_nr" entry builds an ErrorNode from its sibling fields and ends that level. UpdateConfig
 * finds the "fehler" entries and matches each one to a ConfigNode by nr and name.
 */
using System;
using System.Linq;
using System.Collections.ObjectModel;
using System.Globalization;

namespace TeldaVia.OpcServer
{
    /// <summary>
    /// Convertiert Netzdaten-Tabellen in Objekte 
    /// </summary>
    internal sealed class ConfigConverter
    {
        /// <summary>
        /// Konstruktor
        /// </summary>
        private ConfigConverter()
        {
        }

        /// <summary>
        /// Methode um ein Gerät aufgrund der Netzdaten-Tabelle zu konfigurieren
        /// </summary>
        /// <param name="device">Device Objekt</param>
        /// <param name="datanode">Netzdaten Tabelle als TreeLink</param>
        public static void ConvertConfig(Device device, TreeLink datanode)
        {
            // Clearing first makes a repeated conversion replace the nodes instead of appending to
            // them. Top-level nodes are built with a null parent.
            device.Nodes.Clear();
            RecurseConfig(datanode, null, device.Nodes, device);
        }

        /// <summary>
        /// Methode um ein Gerät mit Fehlerdaten aufgrund der Netzdaten-Tabelle zu aktualisieren
        /// </summary>
        /// <param name="nodes"></param>
        /// <param name="rootnode"></param>
        /// <param name="errmode"></param>
        public static void UpdateConfig(Collection<ConfigNode> nodes, TreeLink rootnode, bool errmode)
        {
            // The outer call only looks for children tagged "fehler". Each child of such an entry
            // is one error record, and it is passed back in with errmode true so the matching
            // branch handles it.
            if (errmode == false)
            {
                foreach (TreeLink treeLink in rootnode.Children)
                {
                    if (treeLink.Data == "fehler")
                    {
                        foreach (TreeLink error in treeLink.Children)
                        {
                            UpdateConfig(nodes, error, true);
                        }
                    }
                }
            }
            else
            {
                // The search is depth-first: each node at this level is compared with the record,
                // and its children are searched before the next sibling.
                foreach (ConfigNode node in nodes)
                {
                    // A record lacking either "nr" or "name" never matches anything, but the loop
                    // still descends into children.
                    if (rootnode.Contains("nr") && rootnode.Contains("name"))
                    {
                        // NR is formatted with the current culture and compared as text, so NR 12
                        // matches "12". Both the number and the name must be equal.
                        if (node.NR.ToString(System.Globalization.CultureInfo.CurrentCulture) == rootnode["nr"].Child.Data && node.Name == rootnode["name"].Child.Data)
                        {
                            // Only an existing ErrorNode is updated. A matching node without one
                            // is left unchanged, yet the search at this level still stops.
                            if (node.ErrorNode != null)
                            {
                                // Each field is copied only when present. Absent keys keep the
                                // value the ErrorNode already had.
                                if (rootnode.Contains("date"))
                                {
                                    node.ErrorNode.Date = rootnode["date"].Child.Data;
                                }
                                if (rootnode.Contains("node_ID"))
                                {
                                    node.ErrorNode.NodeId = rootnode["node_ID"].Child.Data;
                                }
                                if (rootnode.Contains("system_nr"))
                                {
                                    node.ErrorNode.SystemNR = rootnode["system_nr"].Child.Data;
                                }
                                if (rootnode.Contains("text"))
                                {
                                    node.ErrorNode.Text = rootnode["text"].Child.Data;
                                }
                                if (rootnode.Contains("time"))
                                {
                                    node.ErrorNode.Time = rootnode["time"].Child.Data;
                                }
                            }
                            // This leaves only the current recursion level. An outer level that
                            // reached here through the child search keeps looping over its
                            // remaining siblings, so a second node with the same nr and name
                            // elsewhere can also be updated.
                            return;
                        }
                    }
                    // Children are searched whether or not this node itself carried both keys.
                    if (node.HasChildren == true)
                    {
                        UpdateConfig(node.Childs, rootnode, true);
                    }

                }
            }
        }
        
        /// <summary>
        /// Liest rekursiv die Netzdaten-Tabelle ein
        /// </summary>
        /// <param name="datanode">Netzdaten-Tabelle als TreeLink</param>
        /// <param name="parent">Parent-ConfigNode</param>
        /// <param name="nodelist">Liste mit ConfigNode Objekten</param>
        /// <param name="device">Gerät für das die Netzdaten gelten</param>
        private static void RecurseConfig(TreeLink datanode, ConfigNode parent, Collection<ConfigNode> nodelist, Device device)
        {
            // This holds the value being assembled across sibling entries, and it persists between
            // iterations. "index" creates it and later "istwert" or "properties" siblings fill it,
            // so sibling order matters.
            ValueNode valueNode = null;
            ConfigNode configNode = null;
            
            foreach (TreeLink subnode in datanode.Children)
            {

                if (subnode.Data == "system_nr")
                {
                    configNode = new ConfigNode();
                    configNode.Device = device;
                }

                // Subtrees without their own "properties" are flattened into the current level.
                if (subnode.Data != "index" && subnode.Data != "properties" && subnode.Data != "system_nr")
                {
                    // A child that directly holds "properties" becomes its own level. Resetting
                    // valueNode means a later "istwert" or "properties" sibling without a fresh
                    // "index" is ignored.
                    if (subnode.DirectContains("properties"))
                    {
                        configNode = new ConfigNode();
                        configNode.Device = device;
                        valueNode = null;

                        configNode.Tag = subnode.Data;
                        configNode.Parent = parent;

                        // Name and nr come from the subtree's properties; a missing name throws
                        // out of the whole conversion.
                        ReadLevelProperties(configNode, subnode);

                        // The node is added before recursing, so its own Childs and Values are
                        // filled by the recursive call with it as parent.
                        nodelist.Add(configNode);
                        if (subnode.HasChildren == true)
                        {
                            RecurseConfig(subnode, configNode, configNode.Childs, device);
                        }
                    }
                    else if (subnode.HasChildren == true)
                        {
                            // Flattening: the grandchildren land in the same list under the same
                            // parent, as if they were direct children.
                            RecurseConfig(subnode, parent, nodelist, device);
                        }
                }

                if (subnode.Data == "index")
                {
                    valueNode = new ValueNode();
                    valueNode.Parent = parent;
                    // The index is parsed as an invariant integer, e.g. "3" gives Index 3.
                    // Non-numeric text throws FormatException, which nothing here catches.
                    valueNode.Index = int.Parse(subnode.Child.Data, System.Globalization.CultureInfo.InvariantCulture);
                }

                if (subnode.Data == "istwert")
                {
                    // An "istwert" with no pending ValueNode (none yet, or reset by a new level)
                    // is dropped.
                    if (valueNode != null)
                    {
                        valueNode.Istwert = subnode.Child.Data;
                        // If both "istwert" and "properties" follow one index, the ValueNode is
                        // added once.
                        if (!parent.Values.Contains(valueNode))
                        {
                            parent.Values.Add(valueNode);
                        }
                    }
                }

                if (subnode.Data == "properties")
                {
                    if (valueNode != null)
                    {
                        // Missing subentries (NullReferenceException) and numbers too large for
                        // their type (OverflowException) are swallowed. Fields read before the
                        // failure stay set, the rest keep defaults, and the value is still added.
                        // FormatException is not caught.
                        try
                        {
                            ReadValueProperties(valueNode, subnode);
                        }
                        catch(NullReferenceException)
                        {
                        }
                        catch (OverflowException)
                        {
                        }

                        if (!parent.Values.Contains(valueNode))
                        {
                            parent.Values.Add(valueNode);
                        }
                    }
                }

                // "system_nr" marks an error block. Its fields are read from the sibling entries
                // via subnode.Parent, and the system number is read from inside the subnode
                // itself.
                if (subnode.Data == "system_nr")
                {
                    ErrorNode errorNode = new ErrorNode();

                    if (subnode.Contains("system_nr"))
                    {
                        errorNode.SystemNR = subnode["system_nr"].Child.Data;
                    }

                    if (subnode.Parent.Contains("node_ID"))
                    {
                        errorNode.NodeId = subnode.Parent["node_ID"].Child.Data;
                    }
                    if (subnode.Parent.Contains("date"))
                    {
                        errorNode.Date = subnode.Parent["date"].Child.Data;
                    }
                    if (subnode.Parent.Contains("time"))
                    {
                        errorNode.Time = subnode.Parent["time"].Child.Data;
                    }
                    // The ErrorNode is attached to the parent only when a "text" entry exists;
                    // otherwise the built node is discarded.
                    if (subnode.Parent.Contains("text"))
                    {
                        errorNode.Text = subnode.Parent["text"].Child.Data;

                        errorNode.Parent = parent;

                        parent.ErrorNode = errorNode;
                    }
                    // This ends processing of every remaining sibling at this level, not just this
                    // entry.
                    return;
                }
            }
        }

        /// <summary>
        /// Liest die Werte Eigenschaften aus der Netzdaten-Tabelle
        /// </summary>
        /// <param name="valueNode">ValueNode Objekt</param>
        /// <param name="valueTree">Value-Tabelle aus der Netzdaten-Tabelle</param>
        private static void ReadValueProperties(ValueNode valueNode, TreeLink valueTree)
        {
            // Every key is optional, and an absent key keeps the node's prior value. Numeric keys
            // are parsed with the invariant culture, e.g. "decimal" "2" gives Dezimal 2. Bad text
            // throws FormatException, and out-of-range text throws OverflowException to the
            // caller.
            if (valueTree.Contains("attribute") == true)
            {
                valueNode.Attribute = valueTree["attribute"].Child.Data;
            }

            if (valueTree.Contains("cyclic") == true)
            {
                valueNode.Cyclic = valueTree["cyclic"].Child.Data;
            }

            if (valueTree.Contains("decimal") == true)
            {
                valueNode.Dezimal = int.Parse(valueTree["decimal"].Child.Data, System.Globalization.CultureInfo.InvariantCulture);
            }

            if (valueTree.Contains("istwert") == true)
            {
                valueNode.Istwert = valueTree["istwert"].Child.Data;
            }

            if (valueTree.Contains("messeinheit") == true)
            {
                valueNode.Messeinheit = valueTree["messeinheit"].Child.Data;
            }

            if (valueTree.Contains("name") == true)
            {
                valueNode.Name = valueTree["name"].Child.Data;
            }

            if (valueTree.Contains("range_max") == true)
            {
                // The range bounds are longs, e.g. "-1000" gives -1000.
                valueNode.RangeMax = long.Parse(valueTree["range_max"].Child.Data, System.Globalization.CultureInfo.InvariantCulture);
            }

            if (valueTree.Contains("range_min") == true)
            {
                valueNode.RangeMin = long.Parse(valueTree["range_min"].Child.Data, System.Globalization.CultureInfo.InvariantCulture);
            }

            if (valueTree.Contains("type") == true)
            {
                valueNode.Type = valueTree["type"].Child.Data;
            }

            if (valueTree.Contains("update_rate") == true)
            {
                // AddValues later multiplies this by 1000 when it sets the element's update rate.
                valueNode.UpdateRate = int.Parse(valueTree["update_rate"].Child.Data, System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// Liest die Eigenschaften der einzelnen Baumelemente aus der Netzdaten-Tabelle
        /// </summary>
        /// <param name="configNode">ConfigNode Objekt</param>
        /// <param name="levelTree">Level-Tabelle aus der Netzdaten-Tabelle</param>
        private static void ReadLevelProperties(ConfigNode configNode, TreeLink levelTree)
        {
            // NR stays unchanged when nr is missing or not numeric.
            int tempnr = 0;

            try
            {
                // The lookup goes through levelTree.Child. A missing "nr" makes the chained access
                // throw NullReferenceException, which is caught below, and text that fails
                // TryParse leaves NR untouched.
                if (int.TryParse(levelTree.Child["nr"].Child.Data, out tempnr))
                {
                    configNode.NR = tempnr;
                }
            }
            catch (System.NullReferenceException)
            {
                //nr nicht vorhanden, default 0, ... weiter
            }

            // Unlike nr, name is not guarded: a missing entry throws out to RecurseConfig and the
            // whole conversion.
            configNode.Name = levelTree.Child["name"].Child.Data;
        }
    }
}
