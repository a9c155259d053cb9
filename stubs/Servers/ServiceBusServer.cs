// Stand-in for the game's second server at http://zoomservicebus.example/ServiceBus.ashx (the one
// ServiceBus.ClientConnection posts its batches to). It answers each named request in a batch with
// a well-formed reply of the shape the game reads, from a server that holds nothing: no ad units,
// game messages, missions, listings, restore points, redeem codes or leaderboard results; cloud
// upload off; daily rewards with the server time and empty prizes; stats not taken. Request data
// is never decoded (the stand-in needs only the plain Name, RequestId, PlayerId and ObfuscateData
// fields of the batch); reply data is put in the protocol's encoding when the request asks for it.
// Start(port) listens on 127.0.0.1:port; the game keeps its URL and reaches it through
// http_proxy=http://127.0.0.1:port (see LoopbackHttpServer).
using System;
using System.Text;
using System.Text.Json.Nodes;

namespace GameServers
{
    public static class ServiceBusServer
    {
        const string Host = "zoomservicebus.example";

        public static void Start(int port)
        {
            LoopbackHttpServer.AddRoute(port, Host, "/ServiceBus.ashx", Handle);
        }

        public static void Stop()
        {
            LoopbackHttpServer.RemoveRoute(Host);
        }

        static HttpAnswer Handle(string method, Uri url, byte[] body)
        {
            if (method != "POST" || !url.AbsolutePath.EndsWith("/ServiceBus.ashx", StringComparison.OrdinalIgnoreCase))
                return null;

            var batch = JsonNode.Parse(body);
            var playerId = (string)batch["PlayerId"];
            var responses = new JsonArray();
            foreach (var request in (JsonArray)batch["Requests"] ?? new JsonArray())
            {
                if (request?["RequestId"] == null)
                    continue; // the client waits for no answer
                var data = Answer((string)request["Name"]).ToJsonString();
                var encode = (bool?)request["ObfuscateData"] == true && !string.IsNullOrEmpty(playerId);
                responses.Add(new JsonObject
                {
                    ["RequestId"] = (int)request["RequestId"],
                    ["Data"] = encode ? Encode(data, playerId) : JsonNode.Parse(data),
                });
            }
            return HttpAnswer.Text("application/json; charset=utf-8", new JsonObject { ["Responses"] = responses }.ToJsonString());
        }

        static JsonNode Answer(string name)
        {
            var now = DateTime.UtcNow.ToString("o");
            switch (name)
            {
                case "Ping":
                    return new JsonObject { ["ServerGameProperties"] = new JsonArray(), ["Messages"] = new JsonArray() };
                case "GetGameMessages":
                    return new JsonObject { ["Messages"] = new JsonArray() };
                case "GetDailyRewards":
                    return new JsonObject
                    {
                        ["DailyRewards"] = new JsonObject
                        {
                            ["ServerTime"] = now, ["Bronze"] = new JsonArray(), ["Silver"] = new JsonArray(), ["Gold"] = new JsonArray(),
                        },
                    };
                case "GetAdUnitsWin8":
                case "GetAdUnitsWP":
                case "GetAdUnitsWPCommon":
                case "GetAdUnitsAndroid":
                case "GetAdUnitsIos":
                case "UploadBackup":
                case "DownloadBackup":
                    return new JsonObject();
                case "CheckIfCloudUploadEnabled":
                    return new JsonObject { ["Enabled"] = false };
                case "ReportRecovery":
                    return new JsonObject { ["Success"] = false };
                case "GetRestorePoints":
                case "GetMissions":
                case "GetListings":
                    return new JsonArray();
                case "VerifyRedeem":
                case "ConfirmRedeem":
                    return new JsonObject { ["Error"] = "Invalid code." };
                case "UpdateStats":
                case "UpdateLeaderboardStats":
                    return new JsonObject { ["UpdatedStats"] = 0, ["UpdatedDate"] = now };
                case "GetLevelHotness":
                case "GetStats":
                case "GetLeaderboardStats":
                    return new JsonObject { ["Results"] = new JsonArray() };
                default:
                    return new JsonObject { ["Error"] = "Unknown request." };
            }
        }

        /// <summary>The protocol's reply-data encoding that the client reads: "VALID" + the JSON as
        /// UTF-8, each byte XORed with the player id (repeated) and 0xBF, in Base64.</summary>
        static string Encode(string json, string playerId)
        {
            var bytes = Encoding.UTF8.GetBytes("VALID" + json);
            var salt = Encoding.UTF8.GetBytes(playerId);
            for (var i = 0; i < bytes.Length; i++)
                bytes[i] = (byte)(bytes[i] ^ salt[i % salt.Length] ^ 0xBF);
            return Convert.ToBase64String(bytes);
        }
    }
}
