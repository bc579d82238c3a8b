// Stand-in for BestHTTP: an HTTP request, sent by HTTPManager and polled as an IEnumerator until it has ended.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

// The game's own FileConnection derives from ConnectionBase and sets the request's state, as it did in one assembly.
[assembly: InternalsVisibleTo("DraveLio")]

namespace BestHTTP
{
    public enum HTTPMethods { Get, Post }

    public enum HTTPRequestStates { Initial, Queued, Processing, Finished, Error, Aborted, ConnectionTimedOut, TimedOut }

    public enum HTTPConnectionStates { Initial, Processing, AbortRequested, TimedOut, Closed }

    public delegate void OnRequestFinishedDelegate(HTTPRequest originalRequest, HTTPResponse response);

    public sealed class HTTPRequest : IEnumerator, IDisposable
    {
        internal readonly Dictionary<string, List<string>> Headers = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
        internal ConnectionBase Connection;
        internal DateTime ProcessingStarted;

        public HTTPRequest(Uri uri) : this(uri, HTTPMethods.Get, true, false, null) { }
        public HTTPRequest(Uri uri, HTTPMethods methodType) : this(uri, methodType, true, false, null) { }
        public HTTPRequest(Uri uri, OnRequestFinishedDelegate callback) : this(uri, HTTPMethods.Get, true, false, callback) { }

        public HTTPRequest(Uri uri, HTTPMethods methodType, bool isKeepAlive, bool disableCache, OnRequestFinishedDelegate callback)
        {
            Uri = uri;
            MethodType = methodType;
            IsKeepAlive = isKeepAlive;
            DisableCache = disableCache;
            Callback = callback;
            Timeout = HTTPManager.RequestTimeout;
        }

        public Uri Uri { get; }
        public Uri CurrentUri => Uri;
        public HTTPMethods MethodType { get; }
        public bool IsKeepAlive { get; set; }
        public bool DisableCache { get; set; }
        public OnRequestFinishedDelegate Callback { get; set; }
        /// <summary>The whole request, connecting included; a streamed request only times out with EnableTimoutForStreaming.</summary>
        public TimeSpan Timeout { get; set; }
        public bool UseStreaming { get; set; }
        public int StreamFragmentSize { get; set; } = 4 * 1024;
        public bool EnableTimoutForStreaming { get; set; }

        public HTTPRequestStates State { get; internal set; }
        public HTTPResponse Response { get; internal set; }
        public Exception Exception { get; internal set; }

        public void AddHeader(string name, string value)
        {
            if (!Headers.TryGetValue(name, out List<string> values)) Headers[name] = values = new List<string>();
            values.Add(value);
        }

        /// <summary>Asks for the content from firstBytePos to its end.</summary>
        public void SetRangeHeader(int firstBytePos) => Headers["Range"] = new List<string> { "bytes=" + firstBytePos + "-" };

        public HTTPRequest Send()
        {
            HTTPManager.SendRequest(this);
            return this;
        }

        public void Abort()
        {
            if (State < HTTPRequestStates.Finished) Connection?.Abort(HTTPConnectionStates.AbortRequested);
        }

        /// <summary>True while the request has not ended, so a coroutine can wait on it.</summary>
        public bool MoveNext() => State < HTTPRequestStates.Finished;
        public object Current => null;
        public void Reset() { }

        public void Dispose() => Abort();
    }
}
