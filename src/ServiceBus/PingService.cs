/*
 * Sends three device-level requests to a remote service. Each method packs its string arguments
 * into a JSON object under fixed property names, queues one named, version 1 payload on the
 * inherited Connection, and flushes straight away. All three handle the response the same way: the
 * raw result is cast to JObject before the caller's handler receives it.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ServiceBus
{
	public class PingService : RequestProvider
	{
		public void Ping(string platformName, string culture, string deviceId, string deviceManufacturer, string deviceName, string deviceVersion, string deviceFirmware, string deviceMemory, string osVersion, string bigScreenDimension, string smallScreenDimension, string touchEnabled, Action<JObject> resultHandler) {
			var arguments = new JObject (
					new JProperty("Platform", platformName),
					new JProperty("Culture", culture),
					new JProperty("DeviceUniqueId", deviceId),
					new JProperty("DeviceManufacturer", deviceManufacturer),
					new JProperty("DeviceName", deviceName),
					new JProperty("DeviceVersion", deviceVersion),
					new JProperty("DeviceFirmware", deviceFirmware),
					new JProperty("DeviceMemory", deviceMemory),
					new JProperty("OSVersion", osVersion),
					new JProperty("BigScreenDimension", bigScreenDimension),
					new JProperty("SmallScreenDimension", smallScreenDimension),
					new JProperty("TouchEnabled", touchEnabled)
				);
			
			// The handler casts the response to JObject, so a non-null response of any other JSON
			// shape, such as an array, throws InvalidCastException instead of reaching
			// resultHandler.
			Connection.AddRequest (new RequestPayload {
				Name = "Ping",
				Version = 1, 
				Data = arguments,
				ObfuscateData = true,
				ObfuscateResponse = true,
				ResponseHandler = r => resultHandler ((JObject) r)
			});
			
			// Flush comes after AddRequest so that the payload just queued is included in what
			// gets flushed.
			Connection.Flush ();
		}
		
		/// <summary>
		/// This method and GetDailyRewards send the same three identifying fields that Ping starts
		/// with, and differ from each other only in the request Name.
		/// </summary>
		public void GetGameMessages(string platformName, string culture, string deviceId, Action<JObject> resultHandler) {
			var arguments = new JObject (
					new JProperty("Platform", platformName),
					new JProperty("Culture", culture),
					new JProperty("DeviceUniqueId", deviceId)
				);
			
			Connection.AddRequest (new RequestPayload {
				Name = "GetGameMessages",
				Version = 1, 
				Data = arguments,
				ObfuscateData = true,
				ObfuscateResponse = true,
				ResponseHandler = r => resultHandler ((JObject) r)
			});
			
			Connection.Flush ();
		}
		
		public void GetDailyRewards(string platformName, string culture, string deviceId, Action<JObject> resultHandler) {
			var arguments = new JObject (
					new JProperty("Platform", platformName),
					new JProperty("Culture", culture),
					new JProperty("DeviceUniqueId", deviceId)
				);
			
			Connection.AddRequest (new RequestPayload {
				Name = "GetDailyRewards",
				Version = 1, 
				Data = arguments,
				ObfuscateData = true,
				ObfuscateResponse = true,
				ResponseHandler = r => resultHandler ((JObject) r)
			});
			
			Connection.Flush ();
		}
	}
}
