using System;

namespace Calrito.OPCToolbox.Server
{
    /// <summary>
    /// One read or write request of a client's batch for one namespace element.
    /// </summary>
    public class Request
    {
        internal IntPtr m_objectHandle;
        internal IntPtr m_requestHandle;
        private int m_propertyID;
        private ValueQT m_value = new ValueQT();
        private NamespaceElement m_namespaceElement;
        private Transaction m_transaction;
        private bool m_completed;

        /// <summary>
        /// 0 for the item's value, otherwise the ID of the property asked for.
        /// </summary>
        public int PropertyID
        {
            get { return m_propertyID; }
            set { m_propertyID = value; }
        }

        public ValueQT Value
        {
            get { return m_value; }
            set { m_value = value; }
        }

        public NamespaceElement NamespaceElement
        {
            get { return m_namespaceElement; }
            set { m_namespaceElement = value; }
        }

        public Transaction Transaction
        {
            get { return m_transaction; }
            set { m_transaction = value; }
        }

        internal bool Completed
        {
            get { return m_completed; }
        }

        /// <summary>
        /// Hands the request with its value back to the toolkit.
        /// </summary>
        public uint Complete()
        {
            m_completed = true;
            return OTS.OTSCompleteRequests(new Request[] { this });
        }
    }

    /// <summary>
    /// A batch of requests from one client.
    /// </summary>
    public class Transaction
    {
        private Request[] m_requestList;
        private IntPtr m_clientKey;

        public Transaction() : this(EnumTransactionType.READ, new Request[0])
        {
        }

        public Transaction(byte type, Request[] requests)
        {
            m_requestList = requests;
        }

        public Request[] RequestList
        {
            get { return m_requestList; }
        }

        /// <summary>
        /// The toolkit's handle of the client that sent the batch.
        /// </summary>
        public IntPtr ClientKey
        {
            get { return m_clientKey; }
            set { m_clientKey = value; }
        }

        /// <summary>
        /// Answers each value request from the cache.
        /// </summary>
        public virtual uint HandleReadRequests()
        {
            foreach (Request request in m_requestList)
            {
                if ((request.PropertyID == 0) && (request.NamespaceElement != null))
                {
                    request.Value = request.NamespaceElement.GetCacheValue(m_clientKey);
                }
            }
            return CompleteRequests();
        }

        /// <summary>
        /// Puts the written values into the cache.
        /// </summary>
        public virtual uint HandleWriteRequests()
        {
            ValuesChanged();
            return CompleteRequests();
        }

        /// <summary>
        /// Hands the value of each request to its element, so the toolkit's cache holds it.
        /// </summary>
        public uint ValuesChanged()
        {
            uint result = EnumResultCode.S_OK;
            foreach (Request request in m_requestList)
            {
                if (request.NamespaceElement != null)
                {
                    if (EnumResultCode.FAILED(request.NamespaceElement.ValueChanged(request.Value)))
                    {
                        result = EnumResultCode.E_FAIL;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Hands every request not yet completed back to the toolkit.
        /// </summary>
        public uint CompleteRequests()
        {
            return OTS.OTSCompleteRequests(Array.FindAll(m_requestList, r => !r.Completed));
        }
    }
}
