/*
 * Batches named JSON requests from registered service providers into a single HTTP POST and routes
 * each JSON reply back to the callback that asked for it. Callers queue payloads with AddRequest
 * and call Flush, and the game loop's Update sends the queue. Update also queues payloads from
 * repeated-request providers once their timers run out. Only one POST is in flight at a time: a
 * flush asked for meanwhile is remembered and sent when the reply has been handled. Replies are
 * matched to requests by a generated RequestId. Callbacks are posted to the given
 * SynchronizationContext when there is one.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Linq;
using System.Threading;

using MiveNix.Core;
using MiveNix.Util;
using System.IO.Compression;

namespace ServiceBus
{

    /// <summary>
    /// Base class for services reached through a ClientConnection; the connection is set when the
    /// provider is registered.
    /// </summary>
    public class RequestProvider
    {
        /// <summary>
        /// Assigned by RegisterRequestProvider so the provider can queue requests on this
        /// connection.
        /// </summary>
        internal ClientConnection Connection;
    }

    // NOTE: This class is designed around certain assumptions. Namely that RequestHandler callbacks are always invoked on the same thread, and are executed serially.
    // Care should be taken to consider these assumptions when using this class in higher thread-count environments.
    public class ClientConnection
    {
        /// <summary>
        /// Sent as the Encoding value in every request envelope.
        /// </summary>
        private const int ObfuscationMagic = 195948557;

        /// <summary>
        /// Requests waiting for the next flush; this list is also the lock object for the queue,
        /// the pending flag and the flush-again flag.
        /// </summary>
        private List<RequestPayload> _queuedRequests = new List<RequestPayload>();
        /// <summary>
        /// The batch currently being sent, kept so replies can be matched back to their requests by
        /// RequestId.
        /// </summary>
        private RequestPayload[] _pendingRequests;

        private Uri _service;
        private string _gameVersion;
        private string _playerId;

        /// <summary>
        /// True while a POST is in flight; FlushCore starts no second request until
        /// ProcessResponseStream clears it.
        /// </summary>
        private bool _isRequestPending;

        /// <summary>
        /// Random starting value; GetNextRequestId derives each new id from the previous one.
        /// </summary>
        private int _requestId = MathUtil.RandomInt(268435455);
        /// <summary>
        /// Set when a flush is asked for while a POST is in flight, so the queue is sent as soon as
        /// that reply is handled.
        /// </summary>
        private bool _needsFlush;
        /// <summary>
        /// Set by Flush and used by the next Update, so flushes asked for several times in one
        /// frame make one request.
        /// </summary>
        private bool _flushThisFrame;

        private Dictionary<Type, RequestProvider> _requests = new Dictionary<Type, RequestProvider>();
        private List<ProviderData> _repeatedRequests = new List<ProviderData>();

        /// <summary>
        /// When null, callbacks run on the network callback thread instead of being posted.
        /// </summary>
        private SynchronizationContext _context;

        /// <summary>
        /// Registers the built-in service providers, so Get&lt;T&gt; works for each of them at
        /// once.
        /// </summary>
        public ClientConnection(Uri service, string gameVersion, string playerId, SynchronizationContext context)
        {
            _service = service;
            _gameVersion = gameVersion;
            _playerId = playerId;

            _context = context;

            RegisterRequestProvider(new DojomonMissionsService { Connection = this });
            RegisterRequestProvider(new CloudRestoreService { Connection = this });
            RegisterRequestProvider(new AdStrategyService { Connection = this });
            RegisterRequestProvider(new PingService { Connection = this });
            RegisterRequestProvider(new IAPCatalogService { Connection = this });
            RegisterRequestProvider(new RedeemService { Connection = this });
            RegisterRequestProvider(new StatLeaderboardService { Connection = this });
        }

        /// <summary>
        /// Sent as PlayerId and used as the key to encode request data and decode reply data. The
        /// key for a reply is read when the reply arrives, not when the request was sent.
        /// </summary>
        public string PlayerId
        {
            get { return _playerId; }
            set { _playerId = value; }
        }

        /// <summary>
        /// With replaceExisting, the first queued request with the same Name is swapped in place,
        /// keeping its place in the queue; otherwise the request is added at the end. A request
        /// already sent in the pending batch is never replaced.
        /// </summary>
        public void AddRequest(RequestPayload request, bool replaceExisting = false)
        {
            lock (_queuedRequests)
            {
                if (replaceExisting)
                {
                    for (int i = 0; i < _queuedRequests.Count; i++)
                    {
                        if (_queuedRequests[i].Name == request.Name)
                        {
                            _queuedRequests[i] = request;
                            return;
                        }
                    }
                }

                _queuedRequests.Add(request);
            }
        }

        /// <summary>
        /// Looks up by the exact type the provider was registered under; an unregistered type makes
        /// the dictionary indexer throw KeyNotFoundException.
        /// </summary>
        public T Get<T>() where T : RequestProvider
        {
            return (T)_requests[typeof(T)];
        }
        
        /// <summary>
        /// Keyed by the provider's runtime type, so registering a second provider of the same type
        /// replaces the first.
        /// </summary>
        public void RegisterRequestProvider(RequestProvider provider)
        {
            provider.Connection = this;
            _requests[provider.GetType()] = provider;
        }

        public void AddRepeatedRequest(IRepeatedRequestProvider provider)
        {
            // Each provider gets its own elapsed-time counter, starting at zero.
            _repeatedRequests.Add(new ProviderData { Provider = provider });
        }

        /// <summary>
        /// Only sets a flag; the send happens in the next Update.
        /// </summary>
        public void Flush()
        {
            _flushThisFrame = true;
        }

        private void FlushPrivate()
        {
            // Providers past their MinTime join this flush early. Their timer is not reset here;
            // only Update resets it, when MaxTime is passed.
            foreach (var r in _repeatedRequests)
            {
                if (r.ElapsedTime > r.Provider.MinTime)
                {
                    AddRequest(r.Provider.GetRequestPayload(), false);
                }
            }

            FlushCore();
        }

        /// <summary>
        /// If a POST is already in flight, only _needsFlush is set, and ProcessResponseStream calls
        /// back here when the reply is done.
        /// </summary>
        private void FlushCore()
        {
            lock (_queuedRequests)
            {
                if (!_isRequestPending)
                {
                    _isRequestPending = true;

                    // The queue moves into the pending batch, so requests added from now on go
                    // into the next POST.
                    _pendingRequests = _queuedRequests.ToArray();
                    _queuedRequests.Clear();

                    var request = HttpWebRequest.Create(_service.ToString()) as HttpWebRequest;

                    PostRequest(request, GetRequestStream(), ProcessResponseStream); 
                }
                else
                {
                    _needsFlush = true;
                }
            }
        }

        /// <summary>
        /// Builds the envelope with version, player id, UTC time, encoding value and one JSON
        /// object per pending request. The envelope is written without whitespace into a
        /// MemoryStream.
        /// </summary>
        private Stream GetRequestStream()
        {
            DateTime requestTime = DateTime.UtcNow;

            JObject requestData = new JObject();
            requestData["GameVersion"] = _gameVersion;
            requestData["PlayerId"] = _playerId;
            requestData["PlayerUtc"] = requestTime;
            requestData["Encoding"] = ObfuscationMagic;
            requestData["Requests"] = new JArray(_pendingRequests.Select(r => GetRequestJson(r)).ToArray());

            var requestStream = new MemoryStream();

            var sw = new StreamWriter(requestStream);
            var w = new JsonTextWriter(sw) { Formatting = Formatting.None};
            requestData.WriteTo(w);
            // Keeps the MemoryStream open when the JSON writer is closed, so it can be rewound and
            // returned.
            w.CloseOutput = false;
            w.Flush();
            w.Close();

            // Rewound so PostRequest copies the body from the start.
            requestStream.Seek(0, SeekOrigin.Begin);
            return requestStream;
        }

        /// <summary>
        /// Also changes the payload: it may set its data flag and RequestId, which
        /// ProcessResponseStream later uses.
        /// </summary>
        private JObject GetRequestJson(RequestPayload request)
        {
            var jo = new JObject();

            jo.Add("Name", request.Name);
            jo.Add("Version", request.Version);

            // Asking for an encoded response also marks the data and forces the request data to be
            // encoded.
            if (request.ObfuscateResponse && request.Data != null)
            {
                request.Data["ObfuscateResponse"] = true;
                request.ObfuscateData = true;
            }
            
            jo.Add("ObfuscateData", request.ObfuscateData);

            // Only requests with a handler get an id; replies for others cannot reach a handler.
            if (request.ResponseHandler != null)
            {
                request.RequestId = GetNextRequestId();
                jo.Add("RequestId", request.RequestId);
            }
            
            if (request.Data != null)
            {
                // The data is written to JSON text, read back as a string and encoded with the
                // player id as key. The encoded string takes the place of the JSON object.
                if (request.ObfuscateData)
                {
                    using (var stream = new MemoryStream())
                    {
                        using (var sw = new StreamWriter(stream))
                        {
                            using (var w = new JsonTextWriter(sw) { CloseOutput = false })
                            {
                                request.Data.WriteTo(w);
                            }

                            sw.Flush();
                            stream.Seek(0, SeekOrigin.Begin);

                            using (var memory = new StreamReader(stream))
                            {
                                var serialized = memory.ReadToEnd();
                                jo.Add("Data", Obfuscator.Obfuscate(serialized, _playerId));
                            }
                        }
                    }
                }
                else
                {
                    jo.Add("Data", request.Data);
                }
            }

            return jo;
        }

        /// <summary>
        /// Mixes the previous id into the next one. For example, 1024 gives (0 &lt;&lt; 22) + 2 +
        /// 1024 = 1026, and 513 gives (1 &lt;&lt; 22) + 1 + 513 = 4194818. If the sum wraps
        /// negative, the sign bit is masked off and one is added.
        /// </summary>
        private int GetNextRequestId()
        {
            _requestId = ((_requestId & 511) << 22) + (_requestId >> 9) + _requestId;
            if (_requestId < 0)
                _requestId = (_requestId & int.MaxValue) + 1;
            return _requestId;
        }

        /// <summary>
        /// Needs the response stream to be read before it returns, because HandleResponse disposes
        /// the stream as soon as this method returns.
        /// </summary>
        private void ProcessResponseStream(AsyncResult<Stream> result)
        {
            if (result.Error != null || result.IsCanceled)
            {
                // On a failed or canceled request, every handler in the batch gets null.
                for (int i = 0; i < _pendingRequests.Length; i++)
                {
                    var continuation = _pendingRequests[i].ResponseHandler;

                    if (continuation != null)
                        DispatchContinuation(continuation, null);
                }
            }
            else
            {
                try
                {
                    using (var sr = new StreamReader(result.Value))
                    using (var reader = new JsonTextReader(sr))
                    {
                        var responseData = JObject.Load(reader);

                        // Each reply is matched to its request by RequestId. The handler is
                        // cleared before it is called, so the finally block cannot call it a
                        // second time.
                        foreach (var response in responseData["Responses"].Children())
                        {
                            var request = _pendingRequests.Where(r => r.RequestId == (int)response["RequestId"]).FirstOrDefault();
                            if (request != null)
                            {
                                var continuation = request.ResponseHandler;
                                request.ResponseHandler = null;
                                if (continuation != null)
                                {
                                    JContainer deobfuscatedData = null;

                                    if (request.ObfuscateResponse)
                                    {
                                        string decodedResponse;

                                        if (Obfuscator.TryUnobfuscate((string)response["Data"], _playerId, out decodedResponse))
                                        {
                                            deobfuscatedData = (JContainer)JToken.Parse(decodedResponse);
                                        }
                                        else
                                        {
                                            // Handled by the catch below; the finally block then
                                            // sends null to this handler and to every handler not
                                            // yet called.
                                            throw new Exception("Invalid request data.");
                                        }
                                    }
                                    else
                                    {
                                        deobfuscatedData = (JContainer)response["Data"];
                                    }

                                    DispatchContinuation(continuation, deobfuscatedData);
                                }
                            }           
                        }
                    }
                }
                catch (Exception e)
                {
                    string msg = e.Message;
                    if (msg == "")
                        msg = null;
                }
                finally
                {
                    // Any handler still set had no matching reply, or was skipped by an exception,
                    // and gets null. This way each request with a handler gets exactly one
                    // callback.
                    for (int i = 0; i < _pendingRequests.Length; i++)
                    {
                        var continuation = _pendingRequests[i].ResponseHandler;
                        if (continuation != null)
                            DispatchContinuation(continuation, null);
                    }

                    _pendingRequests = null;
                }
            }

            // Clears the in-flight flag and sends any flush asked for in the meantime.
            lock (_queuedRequests)
            {
                _isRequestPending = false;

                if (_needsFlush)
                {
                    _needsFlush = false;
                    FlushCore();
                }
            }
        }

        /// <summary>
        /// Runs on the framework's callbacks: copies the prepared body into the HTTP request stream
        /// in 4 KB chunks, then starts reading the response. The request stream is disposed after
        /// the copy.
        /// </summary>
        private void PostRequest(HttpWebRequest webRequest, Stream requestStream, Action<AsyncResult<Stream>> continuation)
        {
            webRequest.Method = "POST";
            webRequest.ContentType = "application/json";

            webRequest.BeginGetRequestStream(r =>
            {
                bool responseStarted = false;

                try
                {
                    using (var stream = webRequest.EndGetRequestStream(r))
                    {
                        byte[] buffer = new byte[4096];

                        using(requestStream)
                        while (true)
                        {
                            int read = requestStream.Read(buffer, 0, buffer.Length);
                            if (read == 0)
                                break;

                            stream.Write(buffer, 0, read);
                        }
                    }

                    // Set before the hand-off, so that from here on errors are reported only by
                    // HandleResponse and the continuation gets one result.
                    responseStarted = true;
                    HandleResponse(webRequest, continuation);
                }
                catch (Exception e)
                {
                    if (!responseStarted)
                        continuation(AsyncResult<Stream>.FromException(e));
                }
            }, null);
        }

        /// <summary>
        /// The response stream is disposed once the continuation returns.
        /// </summary>
        private void HandleResponse(HttpWebRequest webRequest, Action<AsyncResult<Stream>> continuation)
        {
            webRequest.BeginGetResponse(r =>
            {
                bool invoked = false;

                try
                {
                    using (var response = webRequest.EndGetResponse(r))
                    using (var responseStream = response.GetResponseStream())
                    {
                        // Set before calling, so an exception thrown by the continuation is not
                        // reported to it a second time as an error.
                        invoked = true;
                        continuation(AsyncResult<Stream>.FromValue(responseStream));
                    }
                }
                catch (Exception e)
                {
                    if (!invoked)
                        continuation(AsyncResult<Stream>.FromException(e));
                }
            }, null);
        }

        /// <summary>
        /// Adds the frame time to each repeated provider. A provider past its MaxTime is reset and
        /// queued, and a flush is asked for. Any pending flush then runs, after the repeated
        /// requests have been queued.
        /// </summary>
        public void Update(GameEngineTime gameTime)
        {
            bool needsFlush = false;

            foreach (var r in _repeatedRequests)
            {
                r.ElapsedTime += gameTime.ElapsedGameTime;

                if (r.ElapsedTime > r.Provider.MaxTime)
                {
                    r.ElapsedTime = TimeSpan.Zero;
                    AddRequest(r.Provider.GetRequestPayload(), false);
                    needsFlush = true;
                }
            }

            if (needsFlush)
            {
                Flush();
            }

            if (_flushThisFrame)
            {
                FlushPrivate();
                _flushThisFrame = false;
            }
        }

        /// <summary>
        /// Captures the result in the posted delegate, so the handler sees the value it was given
        /// when the context runs it later.
        /// </summary>
        private void DispatchContinuation(Action<JContainer> continuation, JContainer result)
        {
            if (_context != null)
            {
                _context.Post(state => { continuation(result); }, null);
            }
            else
            {
                continuation(result);
            }
        }

        /// <summary>
        /// Elapsed time since a provider's last request forced by MaxTime.
        /// </summary>
        private class ProviderData
        {
            public IRepeatedRequestProvider Provider;
            public TimeSpan ElapsedTime;
        }

        /// <summary>
        /// Holds the result of a network operation: a value, an error or cancellation. The private
        /// constructor leaves the static factories as the only way to create one.
        /// </summary>
        private class AsyncResult<T>
        {
            public bool IsCanceled { get; private set; }
            public Exception Error { get; private set; }
            public T Value { get; private set; }

            private AsyncResult()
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
        }
    }
}
