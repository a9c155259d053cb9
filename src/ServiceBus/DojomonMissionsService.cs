using System;
using Newtonsoft.Json.Linq;

namespace ServiceBus
{
    public class DojomonMissionsService : RequestProvider
    {
        /// <summary>
        /// The handler gets null on failure. If the response is an object rather than an array, the
        /// cast throws.
        /// </summary>
        public void GetMissions(Action<JArray> resultHandler)
        {
          Connection.AddRequest(new RequestPayload
                                  {
                                    Name = "GetMissions",
                                    Version = 1,
                                    Data = new JObject(),
                                    ObfuscateData = true,
                                    ObfuscateResponse = true,
                                    ResponseHandler = r => resultHandler((JArray)r)
                                  }, false);
          Connection.Flush();
        }
    }
}
