using System;
using System.IO;
using System.Threading;

namespace MelriRex.REST
{
	public class DeletePublishedProjectEndpoint : EndpointBase
	{
		/// <summary>
		/// Sends DELETE on construction, like DeletePartEndpoint.
		/// </summary>
		public DeletePublishedProjectEndpoint(string id, SendOrPostCallback consumer, object state)
			: base(new Uri(MelriRexURL, "/api/publish-projects/" + id), "DELETE", "application/x-www-form-urlencoded", consumer, state)
		{
			DoRequest();
		}

		protected override void SendRequestData(Stream stream)
		{
			// NonQuery Bodyless Request
		}
	}
}
