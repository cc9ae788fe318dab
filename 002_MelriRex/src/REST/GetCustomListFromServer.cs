/*
 * Builds the custom-part address, appending any options text directly to the path, and starts the
 * request from its constructor.
 */
using System;
using System.Threading;

namespace MelriRex.REST
{
    public class GetCustomListFromServer : GetDataEndpoint
    {
        public GetCustomListFromServer(SendOrPostCallback consumer, string options = null, object state = null)
            : base(new Uri(MelriRexURL, "/api/custom-part" + (String.IsNullOrEmpty(options) ? "" : options)), consumer, state)
        {
            DoRequest();
        }
    }
}
