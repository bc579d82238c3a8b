// Stand-in for BestHTTP: the manager that starts each request on a connection of its own and, on the player loop, times
// requests out and hands streamed fragments and the finished response to the request's callback; and the connection
// that really sends the request, with HttpClient.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Threading;
using UnityEngine;

namespace BestHTTP
{
    public static class HTTPManager
    {
        private static readonly List<HTTPRequest> requests = new List<HTTPRequest>();
        private static readonly Type fileConnection = Type.GetType("BestHTTP.FileConnection, DraveLio");
        private static HTTPUpdateDelegator updateDelegator;
        private static HttpClient client;
        private static TimeSpan clientConnectTimeout;

        /// <summary>
        /// Only stored: this stub keeps no cache and never answers from one, whereas BestHTTP keeps
        /// a response cache that this setting turns off.
        /// </summary>
        public static bool IsCachingDisabled { get; set; }
        public static TimeSpan ConnectTimeout { get; set; } = TimeSpan.FromSeconds(20);
        public static TimeSpan RequestTimeout { get; set; } = TimeSpan.FromSeconds(60);

        /// <summary>One client for all requests, made again when ConnectTimeout changes.</summary>
        internal static HttpClient Client
        {
            get
            {
                lock (requests)
                {
                    if (client == null || clientConnectTimeout != ConnectTimeout)
                    {
                        clientConnectTimeout = ConnectTimeout;
                        client = new HttpClient(new SocketsHttpHandler
                        {
                            ConnectTimeout = ConnectTimeout,
                            AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate,
                            UseCookies = false,
                        }) { Timeout = Timeout.InfiniteTimeSpan };
                    }
                    return client;
                }
            }
        }

        /// <summary>file: addresses go to the game's FileConnection, the rest over the network.</summary>
        internal static void SendRequest(HTTPRequest request)
        {
            if (updateDelegator == null)
            {
                GameObject go = new GameObject("HTTP Update Delegator");
                UnityEngine.Object.DontDestroyOnLoad(go);
                updateDelegator = go.AddComponent<HTTPUpdateDelegator>();
            }
            string address = request.CurrentUri.GetLeftPart(UriPartial.Authority);
            // Nothing is queued here, so a request never reaches the Queued state; BestHTTP
            // instead reuses connections per server up to a limit and queues the requests beyond
            // it.
            request.Connection = request.CurrentUri.IsFile && fileConnection != null
                ? (ConnectionBase)Activator.CreateInstance(fileConnection, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new object[] { address }, null)
                : new HTTPConnection(address);
            requests.Add(request);
            request.Connection.Process(request);
        }

        internal static void OnUpdate()
        {
            foreach (HTTPRequest request in requests.ToArray())
            {
                ConnectionBase connection = request.Connection;
                bool timing = !request.UseStreaming || request.EnableTimoutForStreaming;
                if (connection.State == HTTPConnectionStates.Processing && timing && DateTime.UtcNow - request.ProcessingStarted > request.Timeout)
                    connection.Abort(HTTPConnectionStates.TimedOut);
                HTTPResponse response = request.Response;
                if (connection.State != HTTPConnectionStates.Closed)
                {
                    if (response != null && request.UseStreaming && response.HasStreamedFragments) Call(request, response);
                    continue;
                }
                requests.Remove(request);
                Call(request, response);
                if (response != null) response.IsStreamingFinished = true;
            }
        }

        private static void Call(HTTPRequest request, HTTPResponse response)
        {
            try
            {
                request.Callback?.Invoke(request, response);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
    }

    internal sealed class HTTPUpdateDelegator : MonoBehaviour
    {
        private void Update() => HTTPManager.OnUpdate();
    }

    /// <summary>Carries one request on a worker thread from Process until its state is Closed.</summary>
    internal abstract class ConnectionBase
    {
        protected ConnectionBase(string serverAddress) => ServerAddress = serverAddress;

        public string ServerAddress { get; }
        public HTTPConnectionStates State { get; protected set; }
        public HTTPRequest CurrentRequest { get; private set; }
        public DateTime TimedOutStart { get; protected set; }

        internal void Process(HTTPRequest request)
        {
            CurrentRequest = request;
            State = HTTPConnectionStates.Processing;
            request.State = HTTPRequestStates.Processing;
            request.ProcessingStarted = DateTime.UtcNow;
            ThreadPool.QueueUserWorkItem(ThreadFunc);
        }

        internal abstract void Abort(HTTPConnectionStates newState);
        protected abstract void ThreadFunc(object param);
    }

    internal sealed class HTTPConnection : ConnectionBase
    {
        private readonly CancellationTokenSource cancel = new CancellationTokenSource();

        public HTTPConnection(string serverAddress) : base(serverAddress) { }

        internal override void Abort(HTTPConnectionStates newState)
        {
            State = newState;
            if (State == HTTPConnectionStates.TimedOut) TimedOutStart = DateTime.UtcNow;
            cancel.Cancel();
        }

        protected override void ThreadFunc(object param)
        {
            HTTPRequest request = CurrentRequest;
            try
            {
                using (HttpRequestMessage message = new HttpRequestMessage(request.MethodType == HTTPMethods.Post ? HttpMethod.Post : HttpMethod.Get, request.CurrentUri))
                {
                    // A POST always goes out with an empty body in this stub, whereas BestHTTP
                    // sends the request's raw data or form fields.
                    if (request.MethodType == HTTPMethods.Post) message.Content = new ByteArrayContent(new byte[0]);
                    message.Headers.ConnectionClose = !request.IsKeepAlive;
                    foreach (KeyValuePair<string, List<string>> header in request.Headers)
                    {
                        if (!message.Headers.TryAddWithoutValidation(header.Key, header.Value))
                            message.Content?.Headers.TryAddWithoutValidation(header.Key, header.Value);
                    }
                    using (HttpResponseMessage answer = HTTPManager.Client.SendAsync(message, HttpCompletionOption.ResponseHeadersRead, cancel.Token).GetAwaiter().GetResult())
                    using (cancel.Token.Register(answer.Dispose))
                    {
                        HTTPResponse response = new HTTPResponse(request, answer.Content.ReadAsStream(cancel.Token), request.UseStreaming, false)
                        {
                            StatusCode = (int)answer.StatusCode,
                            Message = answer.ReasonPhrase ?? "",
                        };
                        request.Response = response;
                        response.ReadPayload(answer.Content.Headers.ContentLength ?? -1);
                    }
                }
            }
            catch (Exception e)
            {
                request.Response = null;
                switch (State)
                {
                    case HTTPConnectionStates.AbortRequested:
                        request.State = HTTPRequestStates.Aborted;
                        break;
                    case HTTPConnectionStates.TimedOut:
                        request.State = HTTPRequestStates.TimedOut;
                        break;
                    default:
                        // Only an abort cancels our token, so a cancellation here is the handler's connect timeout.
                        if (e is OperationCanceledException) request.State = HTTPRequestStates.ConnectionTimedOut;
                        else
                        {
                            request.Exception = e;
                            request.State = HTTPRequestStates.Error;
                        }
                        break;
                }
            }
            finally
            {
                State = HTTPConnectionStates.Closed;
                if (request.State == HTTPRequestStates.Processing)
                    request.State = request.Response != null ? HTTPRequestStates.Finished : HTTPRequestStates.Error;
            }
        }
    }
}
