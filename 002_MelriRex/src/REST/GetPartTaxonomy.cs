/*
 * Sends a GET of /api/part-count to the part-search host as soon as it is built; the state is null
 * unless one is given.
 */
using System;
using System.Threading;
using CadCore;

namespace MelriRex.REST
{
    public class GetPartTaxonomy : GetDataEndpoint
    {
        public GetPartTaxonomy(SendOrPostCallback consumer, object state = null)
            : base(new Uri(new Uri(BrandUtils.PartSearchHost), "/api/part-count"), consumer, state)
		{
			DoRequest();
		}
    }
}
