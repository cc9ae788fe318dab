/*
 * Uploads project files and form fields as a multipart PUT to /api/publish-projects, starting at
 * construction. The state is also kept as a PublishProjectDlg when it is one; otherwise that field
 * is null.
 */
using System;
using System.Threading;
using System.Xml.Serialization;

using System.Collections.Generic;
using CadCore;
using Framework;
using System.Windows;
using MelriRex.Forms;

namespace MelriRex.REST
{
	public class RepublishProjectEndpoint : MultipartBase
    {
        private PublishProjectDlg _dlg;
        private Dictionary<string, byte[]> _data;

		public RepublishProjectEndpoint(Dictionary<string, Tuple<string, string, string>> fileData, Dictionary<string, byte[]> data, SendOrPostCallback consumer, object state)
			: base(new Uri(MelriRexURL, "/api/publish-projects"), "PUT", fileData, data, consumer, state)
		{
            _dlg = state as PublishProjectDlg;
		    _data = data;
			DoRequest();
		}
	}
}
