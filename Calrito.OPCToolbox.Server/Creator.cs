namespace Calrito.OPCToolbox.Server
{
    /// <summary>
    /// Makes the objects the toolkit's callbacks work with; an application overrides the methods
    /// to use its own classes.
    /// </summary>
    public class Creator
    {
        public virtual NamespaceRoot CreateNamespaceRoot()
        {
            return new NamespaceRoot();
        }

        public virtual NamespaceElement CreateNamespaceElement()
        {
            return new NamespaceElement();
        }

        public virtual Request CreateRequest()
        {
            return new Request();
        }

        public virtual Transaction CreateTransaction(System.Byte TaType, Request[] aRequests)
        {
            return new Transaction(TaType, aRequests);
        }

        public virtual Client CreateClient()
        {
            return new Client();
        }
    }
}
