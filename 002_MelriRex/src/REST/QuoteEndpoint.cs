/*
 * Posts quote parameters as an XML body to /api/v2/quote/ on the order host. The request starts
 * from the constructor, and the caller chooses whether errors are ignored.
 */
using System;
using System.IO;
using System.Text;
using System.Threading;
using CadCore;

namespace MelriRex.REST
{
    public class QuoteEndpoint : EndpointBase
    {
        private readonly string _quoteParams;

        public QuoteEndpoint(string quoteParams,
                             SendOrPostCallback consumer,
                             object state,
                             bool ignoreErrors = false)
            : base(
                new Uri(new Uri(BrandUtils.OrderPCBsHost), "/api/v2/quote/"),
                "POST",
                "application/xml",
                consumer,
                state)
        {
            IgnoreErrors = ignoreErrors;
            // Stored before DoRequest, since SendRequestData reads it to write the body.
            _quoteParams = quoteParams;
            DoRequest();
        }

        /// <summary>
        /// Writes the quote text unchanged as UTF-8 bytes, so the caller supplies complete XML.
        /// </summary>
        protected override void SendRequestData(Stream stream)
        {
            var buff = Encoding.UTF8.GetBytes(_quoteParams);
            stream.Write(buff, 0, buff.Length);
        }
    }
}
