/*
 * Sends a DELETE for one custom part as soon as it is built. DoRequest opens a request stream only
 * for PUT and POST, so SendRequestData is never reached.
 */
using System;
using System.IO;
using System.Threading;
using System.Windows;

using CadCore;

namespace MelriRex.REST
{
	public class DeletePartEndpoint : EndpointBase
	{
		public DeletePartEndpoint(string customId, SendOrPostCallback consumer, object state)
			: base(new Uri(MelriRexURL, "/api/custom-part/" + customId), "DELETE", "application/x-www-form-urlencoded", consumer, state)
		{
			DoRequest();
		}

		protected override void SendRequestData(Stream stream)
		{
			// NonQuery Bodyless Request
		}
	}
}
