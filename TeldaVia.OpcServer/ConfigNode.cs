/*
 * Models one node of a configuration tree, plus two event-argument types that carry a device
 * status or a device result. Each node holds a number, a name, a tag, child nodes, value nodes and
 * an optional error node. XmlSerializer writes the node to XML and reads it back, and the
 * XmlInclude attributes make ErrorNode and ValueNode known to it. Runtime links to an OPC
 * namespace element, a Device and the parent node are marked XmlIgnore, so they only live in
 * memory. The count and flag properties read the two collections directly.
 */
using System;
using System.Xml.Serialization;
using System.Collections.ObjectModel;
using Calrito.OPCToolbox.Server;

namespace TeldaVia.OpcServer
{
    [Serializable]
    [XmlInclude(typeof(ErrorNode))]
    [XmlInclude(typeof(ValueNode))]
    public class ConfigNode
    {
        private int nr;
        private string name;
        private ConfigNode parent;
        private Collection<ConfigNode> childs;
        private string tag;
        private Collection<ValueNode> values;
        private ErrorNode errorNode;
        /// <summary>
        /// NonSerialized keeps the OPC element out of binary serialization, and the XmlIgnore on
        /// its property keeps it out of XML as well.
        /// </summary>
        [NonSerialized]
        private NamespaceElement opcelement;
        private Device device;

        /// <summary>
        /// Both collections are created here and have no setters, so Childs and Values are never
        /// null, and XmlSerializer adds deserialized items into these same instances.
        /// </summary>
        public ConfigNode()
        {
            childs = new Collection<ConfigNode>();
            values = new Collection<ValueNode>();
        }
        [XmlIgnore()]
        public NamespaceElement Opcelement
        {
            get { return opcelement; }
            set { opcelement = value; }
        }
        [XmlIgnore()]
        public Device Device
        {
            get { return device; }
            set { device = value; }
        }

        public int NR
        {
            get { return nr; }
            set { nr = value; }
        }

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        /// <summary>
        /// Parent points back up the tree, while Childs points down, so serializing it would form a
        /// reference cycle; it has to be restored after loading.
        /// </summary>
        [XmlIgnore()]
        public ConfigNode Parent
        {
            get { return parent; }
            set { parent = value; }
        }

        public Collection<ConfigNode> Childs
        {
            get { return childs; }
        }

        public string Tag
        {
            get { return tag; }
            set { tag = value; }
        }

        public Collection<ValueNode> Values
        {
            get 
            { 
                return values; 
            }
        }

        public ErrorNode ErrorNode
        {
            get { return errorNode; }
            set { errorNode = value; }
        }

        public bool HasValues
        {
            get
            {
                return values.Count > 0;
            }
        }

        /// <summary>
        /// Scans the values in order and returns on the first one whose Cyclic is exactly
        /// "acyclic", matched case-sensitively; an empty collection gives false.
        /// </summary>
        public bool HasAcyclicValues
        {
            get
            {
                foreach (ValueNode vn in values)
                {
                    if (vn.Cyclic == "acyclic")
                        return true;
                }
                return false;
            }
        }

        public int ValueCount
        {
            get { return values.Count; }
        }

        public bool HasChildren
        {
            get { return childs.Count > 0; }
        }

        public int ChildCount
        {
            get { return childs.Count; }
        }

        /// <summary>
        /// A node counts as an error node only while ErrorNode is set, whatever its other contents
        /// are.
        /// </summary>
        public bool IsErrorNode()
        {
            return !(errorNode == null);
        }
    }

    #region StatusEventArgs
    /// <summary>
    /// Carries both the Device.StatusState value and a raw integer status, so a handler can use
    /// either one.
    /// </summary>
    internal class StatusEventArgs : EventArgs
    {
        Device.StatusState statusEnum;
        int status;

        public StatusEventArgs(Device.StatusState statusEnum, int status)
        {
            this.Status = status;
            this.StatusEnum = statusEnum;
        }

        public int Status
        {
            get
            {
                return status;
            }
            set
            {
                status = value;
            }
        }
        public Device.StatusState StatusEnum
        {
            get
            {
                return statusEnum;
            }
            set
            {
                statusEnum = value;
            }
        }

    }
    #endregion

    /// <summary>
    /// Pairs the Device an operation ran on with whether that operation succeeded.
    /// </summary>
    internal class DeviceEventArgs : EventArgs
    {
        private Device device;
        private bool success;

        public DeviceEventArgs(Device device, bool success)
        {
            this.Device = device;
            this.Success = success;
        }
        public Device Device
        {
            get
            {
                return device;
            }
            set
            {
                device = value;
            }
        }
        public bool Success
        {
            get
            {
                return success;
            }
            set
            {
                success = value;
            }
        }
    }
}
