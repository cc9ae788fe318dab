/*
 * Starts a GET of /api/custom-part/{id} on the main API as soon as it is constructed.
 */
using System;
using System.Threading;

namespace MelriRex.REST
{
	public class GetCustomObjectFromServer : GetDataEndpoint
	{
		public GetCustomObjectFromServer(SendOrPostCallback consumer, string id, object state)
			: base(new Uri(MelriRexURL, "/api/custom-part/" + id), consumer, state)
		{
			DoRequest();
		}
	}
}
