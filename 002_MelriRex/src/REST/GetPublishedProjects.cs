/*
 * Requests the /api/publish-projects path on the base URL for the given consumer and state,
 * starting the request during construction.
 */
using System;
using System.Threading;
using System.Web;

namespace MelriRex.REST {
    public class GetPublishedProjects : GetDataEndpoint {
        public GetPublishedProjects(SendOrPostCallback consumer, object state = null) : 
            base(new System.Uri(EndpointBase.MelriRexURL, "/api/publish-projects"), consumer, state) {
            DoRequest();
        }
    }
}
