using System;
using System.IO;
using System.Text;
using System.Threading;
using System.Web;

namespace MelriRex.REST
{
	/// <summary>
	/// Used to send a "POST" request to "api/custom-part" base URI
	/// to save a new part to the My Parts folder
	/// </summary>
	public class NewCustomPartEndpoint : EndpointBase
	{
		public string _partName;
		public string _partLabels;
		public string _partData;

    /// <summary>
    /// Constructs an endpoint for requesting the save a part to "My Parts"
    /// </summary>
    /// <param name="partName">The full path to the location to save the part</param>
    /// <param name="partLabels">The labels to save with the part</param>
    /// <param name="partData">The part file contents to save with the part</param>
    /// <param name="consumer">The delegate to handle the response</param>
    /// <param name="state">The look up context</param>
    public NewCustomPartEndpoint(string partName, string partLabels, string partData, SendOrPostCallback consumer, object state = null)
      : base(new Uri(MelriRexURL, "/api/custom-part"), "POST", "application/x-www-form-urlencoded", consumer, state) {
      _partName = partName;
      _partLabels = partLabels;
      _partData = partData;
      // The no-internet cancel flag is cleared before this request, so a cancel from an earlier
      // request does not stop it.
      EndpointServices.CanceledNoInternet = false;
      DoRequest();
    }
    
    protected override void SendRequestData(Stream stream) {
      var postParams = new StringBuilder();
      postParams.Append("name=");
      postParams.Append(HttpUtility.UrlEncode(_partName));
      if (_partLabels != null) {
        postParams.Append("&partlabels=" + HttpUtility.UrlEncode(_partLabels));
      }
      // The xml field is always sent here, even when the data is null, because there is no null
      // check before it.
      postParams.Append("&xml=");
      var encoded = HttpUtility.UrlEncode(_partData);
      postParams.Append(encoded);
      var bytes = Encoding.UTF8.GetBytes(postParams.ToString());
      stream.Write(bytes, 0, bytes.Length);
	  }
	}
}
