/*
 * Posts an order as a multipart request to /api/v1/order/ on the order host. File entries and raw
 * byte fields go to the base class, and the request is sent when the object is constructed.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using CadCore;

namespace MelriRex.REST
{
    public class OrderEndpoint: MultipartBase
    {

        public OrderEndpoint(Dictionary<string, Tuple<string, string, string>> fileData,
                             Dictionary<string, byte[]> data,
                             SendOrPostCallback consumer,
                             object state)
            : base(
                new Uri(new Uri(BrandUtils.OrderPCBsHost), "/api/v1/order/"),
                "POST",
                fileData,
                data,
                consumer,
                state)
        {
            // The shared CanceledNoInternet flag is cleared before the request starts.
            EndpointServices.CanceledNoInternet = false;
            DoRequest();
        }
    }
}
