/*
 * Holds one leaderboard entry and builds it from a server JSON object. FromJson reads each field
 * with an explicit JToken cast. A missing Score, Icon or TextEffect therefore throws, while a
 * missing Username or Effect becomes null.
 */
using System;
using Newtonsoft.Json.Linq;

namespace Taptitude
{
    public class ServiceBusLeaderboardResult
    {
        public string Username 
        {
            get;
            set;
        }

        public float Score
        {
            get;
            set;
        }

        public DateTime Date
        {
            get;
            set;
        }

        public string Effect
        {
            get;
            set;
        }

        public int Icon
        {
            get;
            set;
        }

        public int TextEffect
        {
            get;
            set;
        }

        public static ServiceBusLeaderboardResult FromJson(JObject ja)
        {
            ServiceBusLeaderboardResult res = new ServiceBusLeaderboardResult();
            res.Username = (string)ja["Username"];
            res.Score = (float)ja["Score"];
            res.Effect = (string)ja["Effect"];
            res.Icon = (int)ja["Icon"];
            res.TextEffect = (int)ja["TextEffect"];
            // Date falls back to the current UTC time when the field is absent, JSON null or
            // unparsable; for example, "soon" keeps UtcNow.
            res.Date = DateTime.UtcNow;
            if (ja["Date"] != null)
            {
                DateTime date = DateTime.UtcNow;
                if (DateTime.TryParse(ja["Date"].ToString(), out date))
                {
                    res.Date = date;
                }
            }
            return res;
        }
    }
}
