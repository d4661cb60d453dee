using System;
using System.Collections;

namespace Calrito.OPCToolbox.Server
{
    /// <summary>
    /// An element of the server's namespace: a node or an item. It is known to the toolkit by its
    /// object handle, and to the callbacks by its index in the root's array.
    /// </summary>
    public class NamespaceElement
    {
        internal string m_name;
        internal string m_itemID;
        internal byte m_accessRights;
        internal Type m_datatype;
        internal byte m_ioMode;
        internal bool m_hasChildren;
        internal IntPtr m_objectHandle;
        internal int m_arrayIndex;
        internal NamespaceElement m_parent;
        private bool m_active;
        private int m_updateRate = -1;

        /// <summary>
        /// The VARIANT types of the system types an element can have.
        /// </summary>
        private static readonly object[,] s_vartypes = new object[,]
        {
            { typeof(Int16), (ushort)2 }, { typeof(Int32), (ushort)3 }, { typeof(Double), (ushort)5 },
            { typeof(String), (ushort)8 }, { typeof(Boolean), (ushort)11 }, { typeof(UInt32), (ushort)19 },
            { typeof(Int64), (ushort)20 }
        };

        public string Name
        {
            get { return m_name; }
            set { m_name = value; }
        }

        /// <summary>
        /// The parent's ItemID, the namespace delimiter and the Name; an element below the root
        /// has its Name as ItemID.
        /// </summary>
        public string ItemID
        {
            get
            {
                if (m_parent != null)
                {
                    string parentID = m_parent.ItemID;
                    m_itemID = String.IsNullOrEmpty(parentID) ? m_name : parentID + Application.NamespaceDelimiter + m_name;
                }
                return m_itemID;
            }
        }

        public byte AccessRights
        {
            get { return m_accessRights; }
            set { m_accessRights = value; }
        }

        public Type Datatype
        {
            get { return m_datatype; }
            set { m_datatype = value; }
        }

        public byte IoMode
        {
            get { return m_ioMode; }
            set { m_ioMode = value; }
        }

        public bool HasChildren
        {
            get { return m_hasChildren; }
            set { m_hasChildren = value; }
        }

        /// <summary>
        /// Whether a client has the item active; set by the toolkit through ChangeItems.
        /// </summary>
        public bool Active
        {
            get { return m_active; }
            set { m_active = value; }
        }

        /// <summary>
        /// The update rate in milliseconds; -1 while inactive.
        /// </summary>
        public int UpdateRate
        {
            get { return m_updateRate; }
            set { m_updateRate = value; }
        }

        /// <summary>
        /// Adds the child below this element: it gets its index in the root's array, and the
        /// toolkit gets the element with that index as user data.
        /// </summary>
        public uint AddChild(NamespaceElement child)
        {
            child.m_parent = this;
            child.m_arrayIndex = Application.NamespaceRoot.AddElementToArray(child);
            NamespaceElementData data = new NamespaceElementData();
            data.m_accessRights = child.m_accessRights;
            data.m_datatype = GetVartype(child.m_datatype);
            data.m_hasChildren = child.m_hasChildren ? (byte)1 : (byte)0;
            data.m_ioMode = child.m_ioMode;
            data.m_itemID = child.ItemID;
            data.m_itemIDLength = (short)data.m_itemID.Length;
            data.m_name = child.m_name;
            data.m_nameLength = (short)child.m_name.Length;
            data.m_userData = child.m_arrayIndex;
            return OTS.OTSAddNamespaceElement(m_objectHandle, IntPtr.Zero, data, ref child.m_objectHandle);
        }

        /// <summary>
        /// Hands a new value to the toolkit, which serves it from its cache.
        /// </summary>
        public uint ValueChanged(ValueQT value)
        {
            return OTS.OTSValuesChanged(new IntPtr[] { m_objectHandle }, new ValueQT[] { value });
        }

        /// <summary>
        /// The value the toolkit's cache holds for this element.
        /// </summary>
        public virtual ValueQT GetCacheValue(IntPtr client)
        {
            return OTS.OTSGetCacheValue(m_objectHandle);
        }

        /// <summary>
        /// Fills the list with the element's own properties; the toolkit serves the standard ones.
        /// </summary>
        public virtual void QueryProperties(ref ArrayList properties)
        {
        }

        /// <summary>
        /// Adds a property to the toolkit's list given in its ListHandle.
        /// </summary>
        public uint AddProperty(Property property)
        {
            return OTS.OTSAddProperty(property.ListHandle, property.ID);
        }

        /// <summary>
        /// Called once the toolkit has made the element.
        /// </summary>
        public virtual void ElementCreated()
        {
        }

        /// <summary>
        /// Called when the toolkit destroys the element.
        /// </summary>
        public virtual void ElementDestroyed()
        {
        }

        public static ushort GetVartype(Type type)
        {
            for (int i = 0; i < s_vartypes.GetLength(0); i++)
            {
                if ((Type)s_vartypes[i, 0] == type)
                {
                    return (ushort)s_vartypes[i, 1];
                }
            }
            return 0;
        }

        public static Type GetSysType(ushort vartype)
        {
            for (int i = 0; i < s_vartypes.GetLength(0); i++)
            {
                if ((ushort)s_vartypes[i, 1] == vartype)
                {
                    return (Type)s_vartypes[i, 0];
                }
            }
            return null;
        }
    }

    /// <summary>
    /// The root of the namespace. It keeps every element in an array whose index the toolkit
    /// hands back as user data; index 0 stays empty, since the toolkit takes 0 for "none".
    /// </summary>
    public class NamespaceRoot : NamespaceElement
    {
        private ArrayList m_elements = new ArrayList();

        public NamespaceRoot()
        {
            m_itemID = String.Empty;
            m_elements.Add(null);
        }

        public int AddElementToArray(NamespaceElement element)
        {
            lock (m_elements)
            {
                return m_elements.Add(element);
            }
        }

        public NamespaceElement GetElementFromArray(int index)
        {
            lock (m_elements)
            {
                return (index > 0) && (index < m_elements.Count) ? (NamespaceElement)m_elements[index] : null;
            }
        }

        public void RemoveElementFromArray(NamespaceElement element)
        {
            lock (m_elements)
            {
                if (GetElementFromArray(element.m_arrayIndex) == element)
                {
                    m_elements[element.m_arrayIndex] = null;
                }
            }
        }

        public uint QueryNamespaceElementData(string itemID, out NamespaceElement element)
        {
            element = FindElement(itemID);
            return element != null ? EnumResultCode.S_OK : EnumResultCode.E_FAIL;
        }

        /// <summary>
        /// Adds the elements whose parent has the item ID ("" for the root) to the list.
        /// </summary>
        public void QueryNamespaceElementChildren(string itemID, ArrayList children)
        {
            lock (m_elements)
            {
                foreach (NamespaceElement element in m_elements)
                {
                    if ((element != null) && (element.m_parent != null) && (element.m_parent.ItemID == itemID))
                    {
                        children.Add(element);
                    }
                }
            }
        }

        public void QueryNamespaceElementProperties(string itemID, ref ArrayList properties)
        {
            NamespaceElement element = FindElement(itemID);
            if (element != null)
            {
                element.QueryProperties(ref properties);
            }
        }

        private NamespaceElement FindElement(string itemID)
        {
            lock (m_elements)
            {
                foreach (NamespaceElement element in m_elements)
                {
                    if ((element != null) && (element.ItemID == itemID))
                    {
                        return element;
                    }
                }
            }
            return null;
        }
    }
}
