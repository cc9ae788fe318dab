/*
 * Sends a POST to the logout path built from MelriRexURL as soon as it is constructed, with an
 * empty body and request errors ignored.
 */
using System;
using System.IO;
using System.Threading;

namespace MelriRex.REST
{
	public class LogoutEndpoint : EndpointBase
	{
		public LogoutEndpoint(SendOrPostCallback consumer, object state)
			: base(new Uri(MelriRexURL, "/api/logout"), "POST", "application/x-www-form-urlencoded", consumer, state)
		{
			this.IgnoreErrors = true;
			this.DoRequest();
		}

		protected override void SendRequestData(Stream stream)
		{

		}
	}
}
