using System;
using Newtonsoft.Json.Linq;

namespace ServiceBus
{
    public class IAPCatalogService : RequestProvider
    {
        /// <summary>
        /// With as, both a failed call and a non-array response reach resultHandler as null.
        /// </summary>
        public void GetListings(Action<JArray> resultHandler)
        {
            Connection.AddRequest(new RequestPayload
            {
                Name = "GetListings",
                Version = 1,
                Data = new JObject(),
                ObfuscateData = true,
                ObfuscateResponse = true,

                ResponseHandler = r => resultHandler(r as JArray)
            }, false);

            Connection.Flush();
        }
    }
}
