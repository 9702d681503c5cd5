// Stand-in for NetRpc's contract library (NetRpc.Contract), which no registry here serves: a
// server-side exception reaches the client wrapped in a FaultException whose Detail is the
// original exception.
using System;

namespace NetRpc.Contract
{
    public class FaultException<T> : Exception where T : Exception
    {
        public FaultException(T detail) : base(detail.Message, detail)
        {
            Detail = detail;
        }

        public T Detail { get; }
    }
}
