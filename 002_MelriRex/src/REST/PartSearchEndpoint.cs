using System;
using System.IO;
using System.Threading;
using System.Windows;

using CadCore;

namespace MelriRex.REST
{
	public class PartSearchEndpoint : EndpointBase
	{
		private readonly string _searchParams;
		/// <summary>
		/// Posts to the part-search host, not MelriRexURL.
		/// </summary>
		public PartSearchEndpoint(string searchParams, SendOrPostCallback consumer, object state) 
            : base(new Uri(new Uri(BrandUtils.PartSearchHost), "/api/search"), "POST", "application/x-www-form-urlencoded", consumer, state)
		{
			_searchParams = searchParams;
		    
            // if were going to run the search dont allow the API request thread to run if the last one was canceled.
            EndpointServices.CanceledNoInternet = false;

            DoRequest();
		}

		protected override void SendRequestData( Stream stream )
		{
			// searchParams is written unchanged in UTF-8, so it must already be form-encoded.
			byte[] bytes = System.Text.Encoding.UTF8.GetBytes(_searchParams);
			stream.Write(bytes, 0, bytes.Length);
		}
	}
}
