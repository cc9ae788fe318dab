/*
 * Uploads a design for crash recovery as a PUT to a URL built from CadFramework.ProjectId when the
 * endpoint is constructed. Once the request stream opens, the design is serialized under an
 * ElectronicDesign root, a newline is added, and the result is sent as the single form field
 * "xml".
 */
using System;
using System.IO;
using System.Text;
using System.Threading;
using System.Web;
using System.Xml.Linq;

using CadCore;
using Framework;
using Framework.CadObject;
using System.Security.Cryptography;

namespace MelriRex.REST
{
	public class SaveCrashEndpoint : EndpointBase
	{
		private DbDesign _design;

		/// <summary>
		/// The design is serialized only later, on a pool thread, when the request stream opens, so
		/// edits made before then are included.
		/// </summary>
		public SaveCrashEndpoint(DbDesign design, SendOrPostCallback consumer, object state)
			: base(new Uri(MelriRexURL, "/api/crash-recovery/" + CadFramework.ProjectId), "PUT", "application/x-www-form-urlencoded", consumer, state)
		{
			_design = design;

			DoRequest();
		}

		protected override void SendRequestData(Stream stream)
		{
			StringBuilder sbXml = new StringBuilder(50000);
			XElement xNode = new XElement("ElectronicDesign");
			_design.Serialize(xNode);
			sbXml.Append(xNode + Environment.NewLine);
			string str = sbXml.ToString();

			byte[] szBuff = System.Text.Encoding.UTF8.GetBytes(str.ToString());

			SHA1Managed s = new SHA1Managed();
			s.ComputeHash(szBuff);

			StringBuilder sb = new StringBuilder();

			sb.Append("xml=");
			// The whole XML is form-encoded, so '%', '+' and '&' reach the server as written.
			string tmp = HttpUtility.UrlEncode(str);
			sb.Append(tmp);

			byte[] bytes = System.Text.Encoding.UTF8.GetBytes(sb.ToString());
			stream.Write(bytes, 0, bytes.Length);
		}
	}
}
