/*
 * Sends one analytics event as a form-encoded POST to /api/analytics on MelriRexURL, starting the
 * request from the constructor. Errors from this request are ignored.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using CadCore;

namespace MelriRex.REST
{
    public class AnalyticsEndpoint : EndpointBase
    {
        private string _analyticsType;
        private Dictionary<string,string> _values;

        public AnalyticsEndpoint(string analyticsType, Dictionary<string, string> values, SendOrPostCallback consumer = null, object state = null)
            : base(
                new System.Uri(MelriRexURL, "/api/analytics"),
                "POST",
                "application/x-www-form-urlencoded",
                consumer,
                state)
        {
            if (string.IsNullOrEmpty(analyticsType))
            {
                // An empty or null type throws before the base request is started.
                throw new System.Exception("Bad analytics data format.");
            }
            _analyticsType = analyticsType;
            _values = values;
            // The key is added to the caller's own dictionary. Dictionary.Add throws if values
            // already holds "UserGuid", and a null values throws here.
            _values.Add("UserGuid", BrandUtils.userGuid);
            IgnoreErrors = true;
            DoRequest();
        }

		/// <summary>
		/// Writes "analytic=" and the type, then "&amp;key=value" for each entry in the
		/// dictionary's enumeration order, as UTF-8 bytes. Type X with {A: 1} gives
		/// "analytic=X&amp;A=1&amp;UserGuid=…".
		/// </summary>
		protected override void SendRequestData(Stream stream)
		{
			var parameters = new StringBuilder();
			parameters.Append("analytic=" + _analyticsType);
			foreach (KeyValuePair<string, string> kvp in _values)
			{
				parameters.Append("&" + kvp.Key + "=" + kvp.Value);
			}

			var buff2 = Encoding.UTF8.GetBytes(parameters.ToString());
			stream.Write(buff2, 0, buff2.Length);

		}
    }
}
