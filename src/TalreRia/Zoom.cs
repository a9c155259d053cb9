/*
 * Defines the wire types and a small asynchronous client for an XML-over-HTTP game service, plus a
 * reversible salted XOR string encoding. The [DataContract] classes are request and response
 * bodies. The client serializes one of them into a memory stream and posts it. It then reads the
 * reply into an AsyncResult and hands that to a caller continuation, through the
 * SynchronizationContext when one was given. Cancelation aborts the in-flight HttpWebRequest.
 * Telemetry is queued in memory and sent as one batch per flush.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.Serialization;
using System.Text;
using System.Threading;

namespace TalreRia
{
	/// <summary>
	/// Encoding and decoding are symmetric: XOR with the same byte twice restores it, so the order
	/// of the salt byte and the constant does not matter. The salt repeats across the input. For
	/// example, with a two-byte salt, byte 3 is XORed with salt byte 1 (3 % 2).
	/// </summary>
	public static class Obfuscator
	{
		/// <summary>
		/// The header is prepended before encoding so that decoding can tell a matching salt from a
		/// wrong one. Because the header makes the byte array non-empty, an empty salt always
		/// reaches i % 0 and throws DivideByZeroException.
		/// </summary>
		public static string Obfuscate(string s, string salt)
		{
			s = Header + s;
			var bytes = Encoding.UTF8.GetBytes(s);
			var sb = Encoding.UTF8.GetBytes(salt);
			for (var i = 0; i < bytes.Length; ++i) 
			{
				bytes[i] = (byte)(bytes[i] ^ sb[i % sb.Length] ^ 191);
			}
			var result = Convert.ToBase64String(bytes);
			return result;
		}

		/// <summary>
		/// Returns false when the decoded text does not start with the header, which is the usual
		/// result of a wrong salt; result still holds the decoded text in that case. Input that is
		/// not valid Base64 throws FormatException from Convert.FromBase64String rather than
		/// returning false.
		/// </summary>
		public static bool TryUnobfuscate(string s, string salt, out string result)
		{
			result = null;

			var bytes = Convert.FromBase64String(s);
			var sb = Encoding.UTF8.GetBytes(salt);
			for (var i = 0; i < bytes.Length; ++i)
			{
				bytes[i] = (byte)(bytes[i] ^ 191 ^ sb[i % sb.Length]);
			}
			result = Encoding.UTF8.GetString(bytes, 0, bytes.Length);

			if (result.StartsWith(Header))
			{
				result = result.Substring(Header.Length);
				return true;
			}
			return false;
		}

		/// <summary>
		/// This marker is compared as decoded text, so changing it makes every previously encoded
		/// string fail to decode.
		/// </summary>
		static string Header = "VALID";
	}

	[DataContract]
	public class RedeemResponse
	{
		/// <summary>
		/// DataContractSerializer does not run constructors when deserializing. The empty list
		/// exists only on instances built in code; a reply without Assets leaves it null.
		/// </summary>
		public RedeemResponse()
		{
			Assets = new List<RedeemAsset>();
		}

		[DataMember]
		public string Name { get; set; }
		[DataMember]
		public string Description { get; set; }
		[DataMember]
		public string Error { get; set; }
		[DataMember]
		public List<RedeemAsset> Assets { get; set; }
	}

	[DataContract]
	public class RedeemAsset
	{
		[DataMember]
		public string Name { get; set; }
		[DataMember]
		public int Quantity { get; set; }
	}

	[DataContract]
	public class GameMessages
	{
		public GameMessages()
		{
			Messages = new List<GameMessage>();
		}

		[DataMember]
		public int PageNum { get; set; }
		[DataMember]
		public int TotalAvailable { get; set; }
		[DataMember]
		public List<GameMessage> Messages { get; set; }
	}

	[DataContract]
	public class GameMessage
	{
		[DataMember]
		public string Category { get; set; }
		[DataMember]
		public string Title { get; set; }
		[DataMember]
		public string Message { get; set; }
		[DataMember]
		public DateTime Timestamp { get; set; }
	}
	
	[DataContract]
	public class LeaderboardEntries
	{
		public LeaderboardEntries()
		{
			Entries = new List<LeaderboardEntry>();
		}

		[DataMember]
		public int PageNum { get; set; }
		[DataMember]
		public int TotalAvailable { get; set; }
		[DataMember]
		public List<LeaderboardEntry> Entries { get; set; }
	}

	[DataContract]
	public class LeaderboardEntry
	{
		[DataMember]
		public string Username { get; set; }
		[DataMember]
		public float Score { get; set; }
		[DataMember]
		public DateTime Date { get; set; }
		[DataMember(IsRequired = false)]
		public LeaderboardEffectNuller Effect { get; set; }
		[DataMember(IsRequired = false)]
		public LeaderboardIconAndTextEffectNuller IconAndTextEffect { get; set; }
	}

	[DataContract]
	public class LeaderboardIconAndTextEffectNuller
	{
		[DataMember]
		public int Icon { get; set; }
		[DataMember]
		public int TextEffect { get; set; }
	}

	[DataContract]
	public class LeaderboardEffectNuller
	{
		[DataMember]
		public LeaderboardEffect Effect { get; set; }
	}

	[DataContract]
	public class LeaderboardEntryRequest
	{
		[DataMember]
		public string Game { get; set; }
		[DataMember]
		public string GameFamily { get; set; }
		[DataMember]
		public string Leaderboard { get; set; }
		[DataMember]
		public string PlayerKey { get; set; }
		[DataMember]
		public string Username { get; set; }
		[DataMember]
		public string Data { get; set; }
		[DataMember]
		public bool IsTrial { get; set; }
	}

	[DataContract]
	public class LeaderboardEntryRequest2 : LeaderboardEntryRequest
	{
		[DataMember]
		public int Icon { get; set; }
		[DataMember]
		public int TextEffect { get; set; }
	}

	[DataContract]
	public class UpdateStatsRequest
	{
		[DataMember]
		public string PlayerKey { get; set; }
		[DataMember]
		public string Username { get; set; }
		[DataMember]
		public Dictionary<string, string> StatData { get; set; }
	}

	[DataContract]
	public class UpdateStatsRequest2 : UpdateStatsRequest
	{
		[DataMember]
		public int Icon { get; set; }
		[DataMember]
		public int TextEffect { get; set; }
	}

	[DataContract]
	public class PingRequest
	{
		[DataMember]
		public string Game { get; set; }
		[DataMember]
		public string GameFamily { get; set; }
		[DataMember]
		public string GameVersion { get; set; }
		[DataMember]
		public string Culture { get; set; }
		[DataMember]
		public string PlayerKey { get; set; }
		[DataMember]
		public string DeviceUniqueId { get; set; }
		[DataMember]
		public string DeviceManufacturer { get; set; }
		[DataMember]
		public string DeviceName { get; set; }
		[DataMember]
		public string DeviceVersion { get; set; }
		[DataMember]
		public string DeviceFirmware { get; set; }
		[DataMember]
		public string DeviceMemory { get; set; }
		[DataMember]
		public string OSVersion { get; set; }
		[DataMember]
		public bool IsTrial { get; set; }
		[DataMember]
		public bool IsTrialUpgrade { get; set; }
	}

	[DataContract]
	public class PingRequest3 : PingRequest
	{
		[DataMember]
		public DateTime LocalTime { get; set; }
	}

	[DataContract]
	public class PingResponse
	{
		[DataMember]
		public string DesiredVersion { get; set; }
		[DataMember]
		public Dictionary<string, string> AdUnits { get; set; }
		[DataMember]
		public string MoreGamesUrl { get; set; }
	}
	
	[DataContract]
	public class PingResponse2
	{
		[DataMember]
		public string DesiredVersion { get; set; }
		[DataMember]
		public string GameSpecificData { get; set; }
	}

	/// <summary>
	/// Adds no members, but as a separate data contract it is serialized under its own root element
	/// name rather than that of PingResponse2.
	/// </summary>
	[DataContract]
	public class PingResponse3 : PingResponse2
	{
	}

	[DataContract]
	public class AdUnitPerformanceData
	{
		[DataMember]
		public string Name { get; set; }
		[DataMember]
		public float Score { get; set; }
	}

	[DataContract]
	public class LeaderboardStatsRequest
	{
		/// <summary>
		/// Public fields rather than properties; DataMember serializes them the same way.
		/// </summary>
		[DataMember]
		public string GameFamily;
		[DataMember]
		public List<LeaderboardStatsRequestEntry> Entries;
	}

	[DataContract]
	public class LeaderboardStatsRequestEntry
	{
		[DataMember]
		public string LeaderboardName;
		[DataMember]
		public SortDirection SortDirection;
	}

	[DataContract]
	public class LeaderboardStatsData
	{
		[DataMember]
		public float Hotness;
		[DataMember]
		public LeaderboardEntry King;
	}

	[DataContract]
	public class TaptitudePingData
	{
		[DataMember]
		public Dictionary<string, string> AdUnits { get; set; }
		[DataMember]
		public Dictionary<string, List<string>> LevelTips { get; set; }
		[DataMember]
		public List<MoreGamesDescriptor> MoreGames { get; set; }
		[DataMember]
		public string MoreGamesUrl { get; set; }
		[DataMember]
		public GameMessages Messages { get; set; }
	}

	[DataContract]
	public class TaptitudePingData2 : TaptitudePingData
	{
		[DataMember]
		public DailyRewards DailyRewards { get; set; }
		[DataMember]
		public List<Poll> ActivePolls { get; set; }
		[DataMember]
		public GameMessage PopupMessage { get; set; }
	}

	[DataContract]
	public class Poll
	{
		[DataMember]
		public long Id { get; set; }
		[DataMember]
		public string Question { get; set; }
		[DataMember]
		public List<string> Choices { get; set; }
	}

	[DataContract]
	public class DailyRewards
	{
		public DailyRewards()
		{
			BronzePrize = new List<RedeemAsset>();
			SilverPrize = new List<RedeemAsset>();
			GoldPrize = new List<RedeemAsset>();
		}

		[DataMember]
		public DateTime ServerTime { get; set; }
		[DataMember]
		public List<RedeemAsset> BronzePrize { get; set; }
		[DataMember]
		public List<RedeemAsset> SilverPrize { get; set; }
		[DataMember]
		public List<RedeemAsset> GoldPrize { get; set; }
	}
	
	[DataContract]
	public class MoreGamesDescriptor
	{
		[DataMember]
		public string Name { get; set; }
		[DataMember]
		public string GameID { get; set; }
		[DataMember]
		public string VolumeGameID { get; set; }
		[DataMember]
		public string MarketPlaceURL { get; set; }
		[DataMember]
		public uint IconColor { get; set; }
		[DataMember]
		public MoreGamesType Type { get; set; }
	}
	
	[DataContract]
	public class TelemetryRequest
	{
		public TelemetryRequest()
		{
			Entries = new List<TelemetryEntry>();
		}

		[DataMember]
		public string Game { get; set; }
		[DataMember]
		public string GameFamily { get; set; }
		[DataMember]
		public string PlayerKey { get; set; }
		[DataMember]
		public List<TelemetryEntry> Entries { get; set; }
	}

	[DataContract]
	public class TelemetryEntry
	{
		[DataMember]
		public DateTime Timestamp { get; set; }
		[DataMember]
		public string Category { get; set; }
		[DataMember]
		public string Message { get; set; }
	}

	[DataContract]
	public class RawDump
	{
		[DataMember]
		public List<RawTelemetry> RawTelemetry { get; set; }
		[DataMember]
		public List<RawPing> RawPings { get; set; }
		[DataMember]
		public List<RawPlayer> RawPlayers { get; set; }
	}

	[DataContract]
	public class RawTelemetry
	{
		[DataMember]
		public long Id { get; set; }
		[DataMember]
		public long GameId { get; set; }
		[DataMember]
		public long PlayerId { get; set; }
		[DataMember]
		public DateTime Timestamp { get; set; }
		[DataMember]
		public string Category { get; set; }
		[DataMember]
		public string Message { get; set; }
	}

	[DataContract]
	public class RawPing
	{
		[DataMember]
		public long Id { get; set; }
		[DataMember]
		public DateTime Timestamp { get; set; }
		[DataMember]
		public long GameId { get; set; }
		[DataMember]
		public long PlayerId { get; set; }
		[DataMember]
		public string GameVersion { get; set; }
		[DataMember]
		public string Culture { get; set; }
		[DataMember]
		public string DeviceUniqueId { get; set; }
		[DataMember]
		public string DeviceManufacturer { get; set; }
		[DataMember]
		public string DeviceName { get; set; }
		[DataMember]
		public string DeviceVersion { get; set; }
		[DataMember]
		public string DeviceFirmware { get; set; }
		[DataMember]
		public string DeviceMemory { get; set; }
		[DataMember]
		public string OSVersion { get; set; }
		[DataMember]
		public bool IsTrial { get; set; }
		[DataMember]
		public bool IsTrialUpgrade { get; set; }
	}

	[DataContract]
	public class RawPlayer
	{
		[DataMember]
		public long Id { get; set; }
		[DataMember]
		public long GameFamilyId { get; set; }
		[DataMember]
		public DateTime Timestamp { get; set; }
		[DataMember]
		public DateTime Created { get; set; }
		[DataMember]
		public bool Banned { get; set; }
		[DataMember]
		public string PlayerKey { get; set; }
	}

	/// <summary>
	/// A one-shot cancel signal: Canceled is raised at most once, on the first Cancel call.
	/// Handlers added after that are never invoked.
	/// </summary>
	public class Cancelation
	{
		public bool IsCanceled { get; private set; }
		
		public event EventHandler Canceled;
		
		public void Cancel()
		{
			if (!IsCanceled)
			{
				IsCanceled = true;
				// Copying the delegate to a local keeps a handler removed on another thread
				// between the null check and the call from causing a NullReferenceException.
				EventHandler ev = Canceled;
				if (ev != null)
				{
					ev(this, EventArgs.Empty);
				}
			}
		}
	}
	
	/// <summary>
	/// The private constructor makes the three factories the only way to build a result. Each sets
	/// one state, and the other properties keep their defaults: null Error, false IsCanceled,
	/// default(T) Value.
	/// </summary>
	public class AsyncResult<T>
	{
		AsyncResult()
		{
		}
		
		public static AsyncResult<T> FromValue(T result)
		{
			return new AsyncResult<T> { Value = result };
		}
		
		public static AsyncResult<T> FromException(Exception e)
		{
			return new AsyncResult<T> { Error = e };
		}
		
		public static AsyncResult<T> FromCancelation()
		{
			return new AsyncResult<T> { IsCanceled = true };
		}
		
		public bool IsCanceled { get; private set; }
		public Exception Error { get; private set; }
		public T Value { get; private set; }
	}

	public class JalvoZa
	{
		/// <summary>
		/// May be null, in which case continuations run on whatever thread completed the web
		/// request.
		/// </summary>
		SynchronizationContext _context;
		Uri _baseUrl;
		/// <summary>
		/// Swapped for a fresh instance on every non-empty flush, so it always holds only entries
		/// not yet serialized.
		/// </summary>
		TelemetryRequest _pendingTelemetry = new TelemetryRequest();

		public JalvoZa(Uri baseUrl, SynchronizationContext context)
		{
			_baseUrl = baseUrl;
			_context = context;
		}

		public void FlushMessages()
		{
		}

		/// <summary>
		/// Only the "crash" category is kept; every other category is dropped without error.
		/// </summary>
		public void QueueTelemetry(string category, string message)
		{
		    if (category == "crash")
		    {
		        var entry = new TelemetryEntry { Category = category, Message = message, Timestamp = DateTime.UtcNow };
		        _pendingTelemetry.Entries.Add(entry);
		    }
		}

		/// <summary>
		/// With nothing queued, it calls the continuation at once with 0, synchronously and without
		/// going through the context. Otherwise the batch is stamped with the identifiers and
		/// serialized. The queue is then replaced before the request starts, so entries queued
		/// during the request go into the next batch. Entries already serialized leave the queue
		/// whatever the request's outcome.
		/// </summary>
		public void FlushTelemetryAsync(Cancelation cancelation, string gameFamily, string game, string playerKey, Action<AsyncResult<int>> continuation)
		{
			if (_pendingTelemetry.Entries.Count < 1)
			{
				continuation(AsyncResult<int>.FromValue(0));
				return;
			}
			var url = new Uri(_baseUrl, "telemetry");
			_pendingTelemetry.Game = game;
			_pendingTelemetry.GameFamily = gameFamily;
			_pendingTelemetry.PlayerKey = playerKey;
			var requestStream = SerializeRequest(_pendingTelemetry);
			_pendingTelemetry = new TelemetryRequest();
			WebRequestAsync(cancelation, url, requestStream, ContinueWithDeserializedResult<int>(continuation));
		}
		
		/// <summary>
		/// Returns the live list of the current batch, not a copy; after a flush the returned list
		/// no longer belongs to the queue.
		/// </summary>
		public List<TelemetryEntry> GetTelemetry()
		{
			return _pendingTelemetry.Entries;
		}

		void WebRequestAsync(Cancelation cancelation, Uri address, Stream requestStream, Action<AsyncResult<Stream>> continuation)
		{
			var webRequest = WebRequest.Create(address.ToString()) as HttpWebRequest;
			// Abort makes the pending End* call throw, so a canceled request reaches the
			// continuation as an Error, not as IsCanceled.
			EventHandler canceler = (s,e) => webRequest.Abort();
			cancelation.Canceled += canceler;
			// A null body sends a bare request (GET by default); a body switches to POST.
			if (requestStream != null)
			{
				GetRequestStream(webRequest, requestStream, continuation);
			}
			else
			{
				GetResponse(webRequest, continuation);
			}
		}

		void GetRequestStream(HttpWebRequest webRequest, Stream requestStream, Action<AsyncResult<Stream>> continuation)
		{
			webRequest.Method = "POST";
			webRequest.ContentType = "text/xml";
			webRequest.BeginGetRequestStream(r => 
			{
				var handled = false;
				try
				{
					using (var rs = webRequest.EndGetRequestStream(r))
					{
						// Copies the serialized body in 4096-byte chunks, then disposes it, so the
						// caller gives up ownership of requestStream.
						var buffer = new byte[4096];
						int read;
						using (var rqstream = requestStream)
						{
							while ((read = requestStream.Read(buffer, 0, buffer.Length)) != 0)
							{
								rs.Write(buffer, 0, read);
							}
						}
					}
					// Once the body is written, failures belong to the response stage. The flag
					// keeps an exception thrown after this point from producing a second result.
					handled = true;
					GetResponse(webRequest, continuation);
				}
				catch (Exception ex) 
				{
					if (!handled)
					{
						continuation(AsyncResult<Stream>.FromException(ex));
					}
				}
			}, null);
		}
		
		void GetResponse(HttpWebRequest webRequest, Action<AsyncResult<Stream>> continuation)
		{
			webRequest.BeginGetResponse(r => 
			{
				var handled = false;
				try
				{
					using (var response = webRequest.EndGetResponse(r))
					{
						// The response stream is disposed as soon as the continuation returns, so
						// the continuation must read it synchronously and must not keep it.
						using (var stream = response.GetResponseStream())
						{
							// Set before the call so that an exception thrown by the continuation
							// is swallowed, not reported back to it as a failed request.
							handled = true;
							continuation(AsyncResult<Stream>.FromValue(stream));
						}
					}
				}
				catch (Exception ex) 
				{
					if (!handled)
					{
						continuation(AsyncResult<Stream>.FromException(ex));
					}
				}
			}, null);
		}

		AsyncResult<T> DeserializeResult<T>(Stream stream)
		{
			var ser = new DataContractSerializer(typeof(T));
			// StreamReader detects and drops a byte-order mark while decoding. The text is then
			// re-encoded by StreamWriter, whose default UTF-8 encoding writes no mark, so the
			// serializer sees clean XML.
			using (var tr = new StreamReader(stream))
			{
				// Workaround for UTF-8 BOM present from server responses
				var text = tr.ReadToEnd();
				using (var ms = new MemoryStream())
				using (var sw = new StreamWriter(ms))
				{
					sw.Write(text);
					var s = sw.BaseStream;
					// Flush must come before the seek; otherwise the written text may still sit in
					// the writer's buffer and the serializer would read an empty or truncated
					// stream.
					sw.Flush();
					s.Seek(0, SeekOrigin.Begin);
					var result = (T)ser.ReadObject(s);
					return AsyncResult<T>.FromValue(result);
				}
			}
		}
		
		/// <summary>
		/// Rewinds to position 0 so the copy loop in GetRequestStream sends the whole document; the
		/// caller owns the returned stream.
		/// </summary>
		Stream SerializeRequest<T>(T requestObject)
		{
			var ser = new DataContractSerializer(typeof(T));
			var ms = new MemoryStream();
			ser.WriteObject(ms, requestObject);
			ms.Seek(0, SeekOrigin.Begin);
			return ms;
		}

		/// <summary>
		/// Adapts a raw-stream continuation into a typed one. Errors are checked before
		/// cancellation, and deserialization happens on the I/O thread while the response stream is
		/// still open. Only the finished result is dispatched.
		/// </summary>
		Action<AsyncResult<Stream>> ContinueWithDeserializedResult<T>(Action<AsyncResult<T>> continuation)
		{
			return (result) => 
			{
				if (result.Error != null)
				{
					DispatchContinuation(continuation, AsyncResult<T>.FromException(result.Error));
					return;
				}
				
				if (result.IsCanceled)
				{
					DispatchContinuation(continuation, AsyncResult<T>.FromCancelation());
					return;
				}

				// Keeps an exception thrown by a synchronously run continuation from being
				// dispatched as a second, failed result.
				var handled = false;
				try
				{
					var deserializedResult = DeserializeResult<T>(result.Value);
					handled = true;
					DispatchContinuation(continuation, deserializedResult);
				}
				catch (Exception ex) 
				{
					if (!handled)
					{
						DispatchContinuation(continuation, AsyncResult<T>.FromException(ex));
					}
				}
			};
		}
		
		/// <summary>
		/// With a context, Post queues the continuation to run later on the context's thread, such
		/// as a UI thread. Without one, it runs inline on the calling thread.
		/// </summary>
		void DispatchContinuation<T>(Action<AsyncResult<T>> continuation, AsyncResult<T> result)
		{
			if (_context != null)
			{
				_context.Post(s => continuation(result), null);
			}
			else
			{
				continuation(result);
			}
		}
	}

	public enum AdSize
	{
		Small,
		Large,
	}

	public enum LeaderboardEffect
	{
		Creator,
		Gold,
	}

	public enum LeaderboardEffect2
	{
		None,
		Creator,
		Gold,
	}

	public enum MoreGamesType
	{
		Volume,
		Free
	}

	public enum SortDirection
	{
		Ascending,
		Descending
	}
}
