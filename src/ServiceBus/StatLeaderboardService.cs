/*
 * Builds leaderboard and stat requests from game values. Each method turns its arguments, and each
 * element of any list argument, into JSON objects inside one JObject. It queues that object as a
 * named version 1 payload on the inherited Connection and flushes at once. The upload methods send
 * the player's Username, Icon and TextEffect together with a Stats array. The query methods send a
 * stat name, a result count, a start date and a sort direction. Responses are passed to the caller
 * unchanged as JContainer.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Taptitude.Stats;
using TalreRia;

namespace ServiceBus
{
	public class StatLeaderboardService : RequestProvider
	{
		/// <summary>
		/// Each level id becomes its own {"LevelId": id} object in Entries. An empty list sends an
		/// empty array, and a null list throws at the foreach before anything is queued.
		/// </summary>
		public void GetLevelHotness(List<string> levels, Action<JContainer> resultHandler) {
			var arguments = new JObject ();
			var entriesArray = new JArray ();

			foreach (string level in levels) {
				var entry = new JObject ();
				entry.Add ("LevelId", level);
				entriesArray.Add (entry);
			}

			arguments.Add ("Entries", entriesArray);

			Connection.AddRequest (new RequestPayload {
				Name = "GetLevelHotness",
				Version = 1,
				Data = arguments,
				ObfuscateData = true,
				ObfuscateResponse = true,
				ResponseHandler = r => resultHandler (r)
			});
			
			Connection.Flush ();
		}

        public void UpdateStats(string username, int icon, int texteffect, List<Stat> stats, Action<JContainer> resultHandler)
        {
			var arguments = new JObject ();
			arguments.Add ("Username", username);
			arguments.Add ("Icon", icon);
			arguments.Add("TextEffect", texteffect);

			var statsArray = new JArray ();

			foreach (Stat stat in stats) {
				var s = new JObject ();
				s.Add ("Stat", stat.SerializeName);
				// The cast to double makes Score a JSON number, whatever type RawValue has.
				s.Add ("Score", (double) stat.RawValue);
				// Every entry from this method is fixed as Descending, while
				// UpdateLeaderboardStats takes the direction from each stat.
				s.Add ("SortDirection", "Descending");
				statsArray.Add (s);
			}

			arguments.Add ("Stats", statsArray);

			Connection.AddRequest (new RequestPayload {
				Name = "UpdateStats",
				Version = 1,
				Data = arguments,
				ObfuscateData = true,
				ObfuscateResponse = true,
				ResponseHandler = r => resultHandler (r)
			});
			
			Connection.Flush ();
        }

        public void UpdateLeaderboardStats(string username, int icon, int texteffect, List<LeaderboardStat> leaderboards, Action<JContainer> resultHandler)
        {
			var arguments = new JObject ();
			arguments.Add ("Username", username);
			arguments.Add ("Icon", icon);
			arguments.Add("TextEffect", texteffect);

			var statsArray = new JArray ();

			foreach (var lbstat in leaderboards) {
				var s = new JObject ();
				s.Add ("Stat", lbstat.SerializeName);
				s.Add ("Score", (double) lbstat.RawValue);
				// Type is sent as its ToString text.
				s.Add ("Type", lbstat.Type.ToString ());
				// Any SortDirection value other than Descending is sent as "Ascending".
				s.Add ("SortDirection", lbstat.SortDirection == TalreRia.SortDirection.Descending ? "Descending":"Ascending");
				statsArray.Add (s);
			}

			arguments.Add ("Stats", statsArray);

			Connection.AddRequest (new RequestPayload {
				Name = "UpdateLeaderboardStats",
				Version = 1,
				Data = arguments,
				ObfuscateData = true,
				ObfuscateResponse = true,
				ResponseHandler = r => resultHandler (r)
			});
			
			Connection.Flush ();
        }
        
        public void GetStats(string stat, int resultCount, DateTime startTime, bool isDescending, Action<JContainer> resultHandler)
        {
			var arguments = new JObject ();
			arguments.Add ("Stat", stat);
			arguments.Add ("ResultCount", resultCount);
			// The date is formatted with the invariant culture, so the string sent does not
			// depend on device locale.
			arguments.Add ("StartDate", startTime.ToString(CultureInfo.InvariantCulture));
			// true sends "Descending" and false sends "Ascending", the same strings the upload
			// methods write.
			arguments.Add ("SortDirection", isDescending ? "Descending":"Ascending");

			Connection.AddRequest (new RequestPayload {
				Name = "GetStats",
				Version = 1, 
				Data = arguments,
				ObfuscateData = true,
				ObfuscateResponse = true,
				ResponseHandler = r => resultHandler (r)
			});
			
			Connection.Flush ();
        }
        
        /// <summary>
        /// This method sends the same arguments as GetStats, formatted the same way, and differs
        /// only in the request Name.
        /// </summary>
        public void GetLeaderboardStats(string stat, int resultCount, DateTime startTime, bool isDescending, Action<JContainer> resultHandler)
        {
			var arguments = new JObject ();
			arguments.Add ("Stat", stat);
			arguments.Add ("ResultCount", resultCount);
			arguments.Add ("StartDate", startTime.ToString(CultureInfo.InvariantCulture));
			arguments.Add ("SortDirection", isDescending ? "Descending":"Ascending");

			Connection.AddRequest (new RequestPayload {
				Name = "GetLeaderboardStats",
				Version = 1, 
				Data = arguments,
				ObfuscateData = true,
				ObfuscateResponse = true,
				ResponseHandler = r => resultHandler (r)
			});
			
			Connection.Flush ();
        }
	}
}
