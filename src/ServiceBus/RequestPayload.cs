using System;
using Newtonsoft.Json.Linq;

namespace ServiceBus
{
    public class RequestPayload
    {
        public string Name;
        public int Version;
        /// <summary>
        /// Assigned by ClientConnection only when ResponseHandler is set, and used to match the
        /// response to it.
        /// </summary>
        public int RequestId;

        public JContainer Data;
        public Action<JContainer> ResponseHandler;

        public bool ObfuscateData;
        public bool ObfuscateResponse;
    }
}
