/*
 * Sends a part's data to the server as a PUT to the part API path under MelriRexURL, with a
 * URL-encoded form body. The constructor stores every argument in a field, clears the no-internet
 * cancel flag on EndpointServices and then calls DoRequest at once. The base class later calls
 * SendRequestData, which builds the body from those fields, so the fields are assigned before
 * DoRequest runs. The consumer callback and its state object go to the base class along with the
 * URL, verb and content type.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Web;
using System.Text;
using System.IO;

namespace MelriRex.REST {
    public class SavePartEndpoint : EndpointBase {

        // Request/Response Parameters
        public List<string> _partNames;
        public string _refdes;
        public string _symbolXml;
        public string _footprintXml;
        public string _symbolGuid;
        public string _footprintGuid;
        public string _comment;

        // Constructor
        public SavePartEndpoint(List<string> partNames, string refdes, string symbolXml, string footprintXml, string symbolGuid, string footprintGuid, string comment, SendOrPostCallback consumer, object state)
            : base(new Uri(MelriRexURL, "/api/part/"), "PUT", "application/x-www-form-urlencoded", consumer, state) {
            _partNames = partNames;
            _refdes = refdes;
            _symbolXml = symbolXml;
            _footprintXml = footprintXml;
            _symbolGuid = symbolGuid;
            _footprintGuid = footprintGuid;
            _comment = comment;

            // do not cancel because of no internet connection - because using the REST Api means we have an internet connection
            EndpointServices.CanceledNoInternet = false;

            //Ok Let's Get this party started
            DoRequest();
        }

        // writes the form encoded parameters to the request stream
        protected override void SendRequestData(System.IO.Stream stream) {
            var sb = new StringBuilder();

            // The name parameter is always written and comes first, because every later parameter
            // begins with '&'. Names ["R1","R2"] become "name=R1%2cR2", since
            // HttpUtility.UrlEncode escapes the comma. A null list makes string.Join throw.
            sb.Append("name=");
            // the names are sent as one comma separated parameter
            sb.Append(HttpUtility.UrlEncode(string.Join(",", _partNames)));
            // A null or empty optional value leaves its parameter out of the body; it is not sent
            // as an empty value.
            if (!string.IsNullOrEmpty(_refdes)) { sb.Append("&refdes=" + HttpUtility.UrlEncode(_refdes)); }
            if (!string.IsNullOrEmpty(_symbolXml)) { sb.Append("&symbol=" + HttpUtility.UrlEncode(_symbolXml)); }
            if (!string.IsNullOrEmpty(_footprintXml)) { sb.Append("&footprint=" + HttpUtility.UrlEncode(_footprintXml)); }
            if (!string.IsNullOrEmpty(_symbolGuid)) { sb.Append("&symbolguid=" + HttpUtility.UrlEncode(_symbolGuid)); }
            if (!string.IsNullOrEmpty(_footprintGuid)) { sb.Append("&footprintguid=" + HttpUtility.UrlEncode(_footprintGuid)); }
            if (!string.IsNullOrEmpty(_comment)) { sb.Append("&comment=" + HttpUtility.UrlEncode(_comment)); }

            // UrlEncode has already escaped every non-ASCII character as UTF-8 percent codes, so
            // the body's bytes are plain ASCII.
            var bytetostream = Encoding.UTF8.GetBytes(sb.ToString());
            stream.Write(bytetostream, 0, bytetostream.Length);
        }
    }
}
