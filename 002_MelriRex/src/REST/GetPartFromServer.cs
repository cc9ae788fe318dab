/*
 * Sends a GET for one part to the part-search host instead of the main API. Only partNum is
 * URL-encoded; the id and the catalog parameter string are appended as given.
 */
using System;
using System.Threading;
using System.Web;
using CadCore;

namespace MelriRex.REST
{
    public class GetPartFromServer : GetDataEndpoint
    {
        public GetPartFromServer(string partNum, string partId, SendOrPostCallback consumer, object state)
            : base(new Uri(new Uri(BrandUtils.PartSearchHost), "/api/part?part=" + HttpUtility.UrlEncode(partNum)
                + "&id=" + partId + "&" + BrandUtils.PartCatalogAPIParameter()), consumer, state)
        {
            DoRequest();
        }
    }
}
