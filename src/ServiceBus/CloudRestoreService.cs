using System;
using System.IO.Compression;
using System.Xml.Linq;
using Newtonsoft.Json.Linq;

namespace ServiceBus
{
    public class CloudRestoreService : RequestProvider
    {
        public void CheckIfCloudUploadEnabled(Action<bool> resultHandler)
        {
            Connection.AddRequest(new RequestPayload
            {
                Name = "CheckIfCloudUploadEnabled",
                Version = 1,
                Data = new JObject(),
                ObfuscateData = true,
                ObfuscateResponse = true,

                ResponseHandler = r =>
                {
                    // Starts false, so a non-object reply or a missing Enabled field both report
                    // disabled, while {"Enabled": true} reports true.
                    bool status = false;

                    var obj = r as JObject;

                    if (obj != null)
                    {
                        var value = obj["Enabled"];

                        // The bool cast throws if Enabled holds a value that cannot convert to
                        // bool, such as an object or an array.
                        if (value != null && (bool)value)
                            status = true;
                    }

                    resultHandler(status);
                }
            }, false);

            Connection.Flush();
        }

        /// <summary>
        /// A reply that is not a JArray reaches resultHandler as null.
        /// </summary>
        public void GetRestorePoints(Action<JArray> resultHandler)
        {
            Connection.AddRequest(new RequestPayload
            {
                Name = "GetRestorePoints",
                Version = 1,
                Data = new JObject(),
                ObfuscateData = true,
                ObfuscateResponse = true,
                ResponseHandler = r => resultHandler(r as JArray)
            }, false);

            Connection.Flush();
        }

        /// <summary>
        /// The document is sent as indented XML text, and the four counters go alongside it as
        /// separate numeric properties.
        /// </summary>
        public void UploadBackup(XDocument doc, long stars, long credits, long coins, long gameStartCount, Action resultHandler)
        {
            Connection.AddRequest(new RequestPayload
            {
                Name = "UploadBackup",
                Version = 1,
                ObfuscateData = true,
                ObfuscateResponse = true,

                Data = new JObject(
                    new JProperty("Document", doc.ToString(SaveOptions.None)),
                    new JProperty("Stars", stars),
                    new JProperty("Credits", credits),
                    new JProperty("Coins", coins),
                    new JProperty("GameStartCount", gameStartCount)),

                ResponseHandler = r => resultHandler()
            }, false);

            Connection.Flush();
        }

        public void DownloadBackup(string blobName, Action<XDocument> resultHandler)
        {
            Connection.AddRequest(new RequestPayload
            {
                Name = "DownloadBackup",
                Version = 1,
                ObfuscateData = true,
                ObfuscateResponse = true,

                Data = new JObject(new JProperty("BlobName", blobName)),

                ResponseHandler = r =>
                {
                    // Any failure, whether a non-object reply, a missing Document or malformed
                    // XML, yields null. If resultHandler itself throws, the catch calls it a
                    // second time with null.
                    try
                    {
                        var doc = XDocument.Parse((string)(r as JObject)["Document"]);
                        resultHandler(doc);
                    }
                    catch (Exception)
                    {
                        resultHandler(null);
                    }
                }
            }, false);

            Connection.Flush();
        }

        /// <summary>
        /// The reply is handed over as it is, with no type check.
        /// </summary>
        public void ReportRecovery(string blobName, Action<JContainer> resultHandler)
        {
            Connection.AddRequest(new RequestPayload
            {
                Name = "ReportRecovery",
                Version = 1,
                ObfuscateData = true,
                ObfuscateResponse = true,

                Data = new JObject(new JProperty("BlobName", blobName)),
                ResponseHandler = r => resultHandler(r),
            }, false);

            Connection.Flush();
        }
    }
}
