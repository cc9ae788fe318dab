using System;
using System.IO;
using System.Text;
using System.Threading;
using System.Web;

namespace MelriRex.REST
{
	/// <summary>
	/// Used to send a "PUT" request to "api/custom-part" base URI
	/// to save an existing part to the My Parts folder
	/// </summary>
	public class SaveCustomPartEndpoint : EndpointBase
	{
		/// <summary>
		/// These fields must be set before DoRequest runs, because SendRequestData reads them to
		/// build the body.
		/// </summary>
		public string _partName;
		public string _partLabels;
		public string _partData;

		/// <summary>
		/// Constructs an endpoint for saving an existing part to MyParts
		/// </summary>
		/// <param name="partName">The final name of the saved part</param>
		/// <param name="partLabels">The final label set for the saved part</param>
		/// <param name="partData">The final data for the saved part</param>
		/// <param name="customId">The part's ID</param>
		/// <param name="consumer">The delegate to handle the response</param>
		/// <param name="state">The response handler's context</param>
		public SaveCustomPartEndpoint(string partName, string partLabels, string partData, int customId, SendOrPostCallback consumer, object state) 
		  : base(new Uri(MelriRexURL, "/api/custom-part/" + customId), "PUT", "application/x-www-form-urlencoded", consumer, state) 
		{
		  _partName = partName;
		  _partLabels = partLabels;
		  _partData = partData;
		  // The no-internet cancel flag is cleared before every new request, so a cancel from an
		  // earlier request does not stop this one.
		  EndpointServices.CanceledNoInternet = false;
		  DoRequest();
		}

    protected override void SendRequestData(Stream stream) {
      var postParams = new StringBuilder();
      postParams.Append("name=");
      postParams.Append(HttpUtility.UrlEncode(_partName));
      // Labels and data are sent only when not null, so a null value leaves that field out of the
      // body.
      if (_partLabels != null) {
        postParams.Append("&partlabels=" + HttpUtility.UrlEncode(_partLabels));
      }
      if (_partData != null){
        postParams.Append("&xml=");
        var encoded = HttpUtility.UrlEncode(_partData);
        postParams.Append(encoded);
      }
     // The body is URL-encoded and then UTF-8 bytes, to match the form content type given to the
     // base.
     var bytes = Encoding.UTF8.GetBytes(postParams.ToString());
     stream.Write(bytes, 0, bytes.Length);
	  }
	}
}
