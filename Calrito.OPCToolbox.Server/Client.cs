using System;

namespace Calrito.OPCToolbox.Server
{
    /// <summary>
    /// A connected OPC client; the toolkit's handle is its key in Application's client list.
    /// </summary>
    public class Client
    {
        private IntPtr m_objectHandle;
        private byte m_type;

        public IntPtr ObjectHandle
        {
            get { return m_objectHandle; }
            set { m_objectHandle = value; }
        }

        /// <summary>
        /// The client type, see <see cref="EnumClientType"/>.
        /// </summary>
        public byte Type
        {
            get { return m_type; }
            set { m_type = value; }
        }

        public virtual uint CreateClient()
        {
            return EnumResultCode.S_OK;
        }

        public virtual uint DestroyClient()
        {
            return EnumResultCode.S_OK;
        }

        public virtual uint Logon(string userName, string password)
        {
            return EnumResultCode.S_OK;
        }

        public virtual uint Logoff()
        {
            return EnumResultCode.S_OK;
        }
    }

    /// <summary>
    /// A property of a namespace element; ListHandle is the toolkit's list it is added to.
    /// </summary>
    public class Property
    {
        private int m_id;
        private IntPtr m_listHandle;

        public Property(int id)
        {
            m_id = id;
        }

        public int ID
        {
            get { return m_id; }
        }

        public IntPtr ListHandle
        {
            get { return m_listHandle; }
            set { m_listHandle = value; }
        }
    }
}
