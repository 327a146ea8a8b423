// Stand-in for Best HTTP's WebSocket client (BestHTTP.WebSocket): a System.Net.WebSockets.ClientWebSocket.
// Open connects in the background; OnOpen, OnMessage (text), OnBinary, OnClosed (code, reason) and OnError
// come on the engine's main thread at the next frame (none once the player that opened it has ended; no message once
// the client has called Close). Send and Close go out in the order they were called.
// StartPingThread keeps the connection alive with pings. InternalRequest.Response holds the server's answer
// to the upgrade request.
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace BestHTTP.WebSocket
{
    /// <summary>
    /// Each step (connect, send, close, the answer to a server's close) is chained under a lock
    /// onto the previous one, so they run one after another. A background loop joins frames into
    /// whole messages, and every event is posted to the delegator so it runs on the main thread.
    /// </summary>
    public sealed class WebSocket
    {
        readonly Uri m_Uri;
        readonly ClientWebSocket m_Socket = new ClientWebSocket();
        readonly object m_Lock = new object();
        Task m_Chain = Task.CompletedTask;
        HTTPUpdateDelegator m_Delegator;
        bool m_Closing;

        public Action<WebSocket> OnOpen;
        public Action<WebSocket, string> OnMessage;
        public Action<WebSocket, byte[]> OnBinary;
        public Action<WebSocket, ushort, string> OnClosed;
        public Action<WebSocket, Exception> OnError;

        public WebSocket(Uri uri)
        {
            m_Uri = uri;
            InternalRequest = new HTTPRequest();
        }

        public bool StartPingThread { get; set; }

        public HTTPRequest InternalRequest { get; }

        public void Open()
        {
            m_Delegator = HTTPUpdateDelegator.CheckInstance();
            m_Socket.Options.KeepAliveInterval = StartPingThread ? TimeSpan.FromSeconds(1) : TimeSpan.Zero;
            m_Socket.Options.CollectHttpResponseDetails = true;
            Chain(Connect);
        }

        public void Send(string message)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(message);
            Chain(async () =>
            {
                if (m_Socket.State == WebSocketState.Open) await m_Socket.SendAsync(bytes, WebSocketMessageType.Text, true, CancellationToken.None);
            });
        }

        public void Close()
        {
            m_Closing = true;
            Chain(async () =>
            {
                if (m_Socket.State == WebSocketState.Open) await m_Socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "Bye!", CancellationToken.None);
            });
        }

        void Chain(Func<Task> step)
        {
            lock (m_Lock)
            {
                m_Chain = m_Chain.ContinueWith(async _ =>
                {
                    try
                    {
                        await step();
                    }
                    catch (Exception e)
                    {
                        Raise(() => OnError?.Invoke(this, e));
                    }
                }).Unwrap();
            }
        }

        void Raise(Action e)
        {
            m_Delegator?.Post(e);
        }

        async Task Connect()
        {
            try
            {
                await m_Socket.ConnectAsync(m_Uri, CancellationToken.None);
            }
            finally
            {
                int status = (int)m_Socket.HttpStatusCode;
                if (status != 0) InternalRequest.Response = new HTTPResponse(status, new HttpResponseMessage((HttpStatusCode)status).ReasonPhrase);
            }
            Raise(() => OnOpen?.Invoke(this));
            _ = Task.Run(Receive);
        }

        async Task Receive()
        {
            byte[] buffer = new byte[16 * 1024];
            MemoryStream message = new MemoryStream();
            try
            {
                while (true)
                {
                    WebSocketReceiveResult r = await m_Socket.ReceiveAsync(buffer, CancellationToken.None);
                    if (r.MessageType == WebSocketMessageType.Close)
                    {
                        Chain(async () =>
                        {
                            if (m_Socket.State == WebSocketState.CloseReceived) await m_Socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None);
                        });
                        ushort code = (ushort)(r.CloseStatus ?? WebSocketCloseStatus.Empty);
                        string reason = r.CloseStatusDescription;
                        Raise(() => OnClosed?.Invoke(this, code, reason));
                        return;
                    }
                    message.Write(buffer, 0, r.Count);
                    if (!r.EndOfMessage) continue;
                    byte[] data = message.ToArray();
                    message.SetLength(0);
                    if (r.MessageType == WebSocketMessageType.Text)
                    {
                        string text = Encoding.UTF8.GetString(data);
                        Raise(() => { if (!m_Closing) OnMessage?.Invoke(this, text); });
                    }
                    else
                    {
                        Raise(() => { if (!m_Closing) OnBinary?.Invoke(this, data); });
                    }
                }
            }
            catch (Exception e)
            {
                Raise(() => OnError?.Invoke(this, e));
            }
        }
    }
}
