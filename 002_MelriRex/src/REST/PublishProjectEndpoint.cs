/*
 * Sends a multipart POST of the given files and byte data to the publish-projects path under the
 * service base URL, calling DoRequest as soon as it is constructed.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using MelriRex.Forms;

namespace MelriRex.REST
{
    public class PublishProjectEndpoint : MultipartBase
    {
        private PublishProjectDlg _dlg;
        private Dictionary<string, byte[]> _data;

        public PublishProjectEndpoint(Dictionary<string, Tuple<string, string, string>> fileData, Dictionary<string, byte[]> data, SendOrPostCallback consumer, object state) :
            base(new Uri(EndpointBase.MelriRexURL, "/api/publish-projects"), "POST", fileData, data, consumer, state)
        {
            // A state that is not a PublishProjectDlg leaves _dlg null.
            _dlg = state as PublishProjectDlg;
            _data = data;
            DoRequest();
        }
    }
}
