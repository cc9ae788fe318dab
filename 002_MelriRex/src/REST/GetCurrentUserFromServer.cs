/*
 * Starts a GET of /api/user on the main API during construction and passes the parsed XML reply to
 * consumer.
 */
using System;
using System.Threading;

namespace MelriRex.REST
{
    public class GetCurrentUserFromServer : GetDataEndpoint
    {
        public GetCurrentUserFromServer(SendOrPostCallback consumer, object state)
            : base(new Uri(MelriRexURL, "/api/user"), consumer, state)
        {
            DoRequest();
        }
    }
}
