// Stand-in for the game's second server at http://zoomservicebus.example/ServiceBus.ashx (the one
// ServiceBus.ClientConnection posts its batches to). It answers each named request in a batch with
// a well-formed reply of the shape the game reads, from a server that holds nothing but the cloud
// backups uploaded while it runs: no ad units, game messages, missions, listings, redeem codes or
// leaderboard results; daily rewards with the server time and empty prizes; stats not taken. Cloud
// upload is on: each UploadBackup is kept in memory (lost when the process ends) under a new blob
// name, GetRestorePoints lists the player's kept backups, DownloadBackup answers a kept Document and
// ReportRecovery succeeds for a kept blob. Request data in the protocol's encoding (ObfuscateData)
// is decoded with the player id; reply data is put in that encoding when the request asks for it.
// Start(port) listens on 127.0.0.1:port; the game keeps its URL and reaches it through
// http_proxy=http://127.0.0.1:port (see LoopbackHttpServer).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.Json.Nodes;

namespace GameServers
{
    public static class ServiceBusServer
    {
        const string Host = "zoomservicebus.example";

        // The uploaded backups, oldest first: the player, the document and its restore point.
        static readonly List<(string PlayerId, string Document, JsonObject Point)> Backups = new List<(string, string, JsonObject)>();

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
                var encode = (bool?)request["ObfuscateData"] == true && !string.IsNullOrEmpty(playerId);
                var data = Answer((string)request["Name"], encode && request["Data"] != null ? Decode((string)request["Data"], playerId) : request["Data"],
                    playerId, (string)batch["GameVersion"]).ToJsonString();
                responses.Add(new JsonObject
                {
                    ["RequestId"] = (int)request["RequestId"],
                    ["Data"] = encode ? Encode(data, playerId) : JsonNode.Parse(data),
                });
            }
            return HttpAnswer.Text("application/json; charset=utf-8", new JsonObject { ["Responses"] = responses }.ToJsonString());
        }

        static JsonNode Answer(string name, JsonNode data, string playerId, string gameVersion)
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
                    return new JsonObject();
                case "CheckIfCloudUploadEnabled":
                    return new JsonObject { ["Enabled"] = true };
                case "UploadBackup":
                    lock (Backups)
                        Backups.Add((playerId, (string)data["Document"], new JsonObject
                        {
                            ["LastBackupDate"] = now, ["GameVersion"] = gameVersion, ["BlobName"] = "backup" + (Backups.Count + 1),
                            ["Stars"] = (long)data["Stars"], ["Credits"] = (long)data["Credits"], ["Coins"] = (long)data["Coins"],
                        }));
                    return new JsonObject();
                case "GetRestorePoints":
                    lock (Backups)
                        return new JsonArray(Backups.Where(b => b.PlayerId == playerId).Select(b => b.Point.DeepClone()).ToArray());
                case "DownloadBackup":
                    var document = Kept(data);
                    return document == null ? new JsonObject() : new JsonObject { ["Document"] = document };
                case "ReportRecovery":
                    return new JsonObject { ["Success"] = Kept(data) != null };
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

        /// <summary>The kept document of the request's BlobName, or null.</summary>
        static string Kept(JsonNode data)
        {
            lock (Backups)
                return Backups.FirstOrDefault(b => (string)b.Point["BlobName"] == (string)data["BlobName"]).Document;
        }

        /// <summary>The protocol's reply-data encoding that the client reads: "VALID" + the JSON as
        /// UTF-8, each byte XORed with the player id (repeated) and 0xBF, in Base64.</summary>
        static string Encode(string json, string playerId)
        {
            return Convert.ToBase64String(Xor(Encoding.UTF8.GetBytes("VALID" + json), playerId));
        }

        /// <summary>The same encoding undone, as the client encodes request data: null unless the
        /// decoded text starts with "VALID".</summary>
        static JsonNode Decode(string data, string playerId)
        {
            var json = Encoding.UTF8.GetString(Xor(Convert.FromBase64String(data), playerId));
            return json.StartsWith("VALID") ? JsonNode.Parse(json.Substring("VALID".Length)) : null;
        }

        static byte[] Xor(byte[] bytes, string playerId)
        {
            var salt = Encoding.UTF8.GetBytes(playerId);
            for (var i = 0; i < bytes.Length; i++)
                bytes[i] = (byte)(bytes[i] ^ salt[i % salt.Length] ^ 0xBF);
            return bytes;
        }
    }
}
