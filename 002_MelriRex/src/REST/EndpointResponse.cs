/*
 * Carries one endpoint reply to its callback: the XML root, the caller's state object, and an
 * exception that callers test for null to tell success.
 */
using System;
using System.Xml.Linq;

namespace MelriRex.REST
{
    public class EndpointResponse
    {
        public XElement Xml;
        public object State;
        public Exception Exception;

        public EndpointResponse(XElement root, object state, Exception ex)
        {
            this.Xml = root;
            this.State = state;
            this.Exception = ex;
        }
    }
}
