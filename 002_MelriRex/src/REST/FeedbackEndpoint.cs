/*
 * Posts user feedback to the /api/feedback path of MelriRexURL as a URL-encoded form. The
 * constructor stores the reason, title, description and design and may clear
 * EndpointServices.CanceledNoInternet. It then starts the request through the base class's
 * DoRequest, and the response reaches the caller's SendOrPostCallback along with its state.
 * SendRequestData writes the body: fixed fields and the dispatcher journal, and, when a design is
 * given, its serialized XML with a SHA-1 digest.
 */
using System;
using System.Text;
using System.IO;
using System.Threading;
using System.Security.Cryptography;
using System.Xml.Linq;
using System.Web;

using Framework;

using Framework.CadObject;
using System.Windows;
using MelriRex.REST;
using MelriRex.Widgets;


namespace MelriRex.REST
{
    /// <summary>
    /// Sends a feedback request to PCB-Web and calls provided callback with feedback response
    /// </summary>
    public class FeedbackEndpoint : EndpointBase
    {
        DbDesign _design;
        FeedbackReason _reason;
        string _title;
        string _description;

        public FeedbackEndpoint(FeedbackReason reason, string title, string description, DbDesign design, SendOrPostCallback consumer, object state)

            : base(new Uri(MelriRexURL, "/api/feedback"), "POST", "application/x-www-form-urlencoded", consumer, state)
        {
            this._reason = reason;
            this._title = title;
            this._description = description;
            this._design = design;

            // For feature requests we always want to be able to send regardless of connection status.
            if (_reason == FeedbackReason.Bug || _reason == FeedbackReason.Feature)
            {
                EndpointServices.CanceledNoInternet = false;
            }

            // Called last so that every field SendRequestData reads is already assigned.
            this.DoRequest();
        }

        protected override void SendRequestData(Stream stream)
        {
            // The name sent when no design is attached; with a design, its DesignName property
            // replaces it.
            string name = "No design supplied";
            if (_design != null)
            {
                name = _design[SysPropId.DesignName] as string;
            }

            StringBuilder sb = new StringBuilder();
            sb.Append("name=" + HttpUtility.UrlEncode(name));
            // Enum names are appended unencoded, while the free-text fields go through UrlEncode.
            sb.Append("&reason="); sb.Append(this._reason.ToString());
            sb.Append("&title="); sb.Append(HttpUtility.UrlEncode(this._title));
            sb.Append("&description="); sb.Append(HttpUtility.UrlEncode(this._description));
			sb.Append("&journal="); sb.Append(HttpUtility.UrlEncode(Dispatcher.GetJournalLog()));

            if (_design != null)
            {
                StringBuilder temp = new StringBuilder(50000);

                // The design is serialized into an ElectronicDesign element and turned into text
                // with a trailing newline; that exact string is both hashed and sent.
                XElement node = new XElement("ElectronicDesign");
                this._design.Serialize(node);
                temp.Append(node + Environment.NewLine);
                string xml = temp.ToString();

                // output Sha1
                byte[] byteArray = Encoding.UTF8.GetBytes(xml.ToString());
                SHA1Managed sha = new SHA1Managed();
                byte[] hash = sha.ComputeHash(byteArray);
                sb.Append("&sha1=");
                // Each of SHA-1's 20 bytes becomes two lowercase hex digits, giving a 40-character
                // digest.
                foreach (byte b in hash)
                {
                    sb.Append(b.ToString("x2"));
                }

                // output XML file in Html friendly format
                sb.Append("&xml="); { var xmlhtml = HttpUtility.UrlEncode(xml); sb.Append(xmlhtml); }
            }

            // The whole form body is written to the request stream as UTF-8 in one call.
            byte[] bodyBytes = Encoding.UTF8.GetBytes(sb.ToString());
            stream.Write(bodyBytes, 0, bodyBytes.Length);
        }
    }
}
