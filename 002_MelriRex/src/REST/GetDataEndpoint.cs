/*
 * Base for bodyless GET requests. The empty content type means none is set, and SendRequestData is
 * never reached because GET opens no request stream.
 */
using System;
using System.IO;
using System.Threading;
using System.Windows;

using CadCore;

namespace MelriRex.REST
{
	public class GetDataEndpoint : EndpointBase 
	{
		public GetDataEndpoint(Uri endpoint, SendOrPostCallback consumer, object state)
			: base(endpoint, "GET", "", consumer, state)
		{
		}

		protected override void SendRequestData(Stream stream)
		{
			// Not Needed for GET request
		}
	}
}
