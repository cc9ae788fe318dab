/*
 * Builds the /api/prices address from the caller's query text plus the catalog parameter, and
 * starts the request when constructed.
 */
using System.Threading;
using CadCore;

namespace MelriRex.REST
{
    public class GetPartPrices : GetDataEndpoint
    {
        /// <summary>
        /// parts must already be encoded query text, such as the "parts[]=" term PartPriceModel
        /// builds.
        /// </summary>
        public GetPartPrices(string parts, SendOrPostCallback consumer, object state = null)
            : base(new System.Uri(MelriRexURL, "/api/prices?" + parts + "&" + BrandUtils.PartCatalogAPIParameter()),
                   consumer,
                   state)
        {
            DoRequest();
        }
    }
}
