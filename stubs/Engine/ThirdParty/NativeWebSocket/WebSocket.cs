// Stand-in for the NativeWebSocket package's WebSocket (plain, for running the game's scripts outside the engine).
// Hands on to System.Net.WebSockets.ClientWebSocket. As in NativeWebSocket, Connect's task ends when the
// connection ends (it runs the receive loop), received messages wait in a queue until DispatchMessageQueue
// raises OnMessage on the calling thread, and failures raise OnError then OnClose instead of throwing.
// OnOpen, OnError and OnClose go to the SynchronizationContext that called Connect when there is one,
// otherwise they too wait for DispatchMessageQueue, so game code never runs on a pool thread.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace NativeWebSocket
{
    public delegate void WebSocketOpenEventHandler();
    public delegate void WebSocketMessageEventHandler(byte[] data);
    public delegate void WebSocketErrorEventHandler(string errorMsg);
    public delegate void WebSocketCloseEventHandler(WebSocketCloseCode closeCode);

    public enum WebSocketState
    {
        Connecting,
        Open,
        Closing,
        Closed
    }

    public enum WebSocketCloseCode
    {
        NotSet = 0,
        Normal = 1000,
        Away = 1001,
        ProtocolError = 1002,
        UnsupportedData = 1003,
        Undefined = 1004,
        NoStatus = 1005,
        Abnormal = 1006,
        InvalidData = 1007,
        PolicyViolation = 1008,
        TooBig = 1009,
        MandatoryExtension = 1010,
        ServerError = 1011,
        TlsHandshakeFailure = 1015
    }

    public class WebSocket
    {
        public event WebSocketOpenEventHandler OnOpen;
        public event WebSocketMessageEventHandler OnMessage;
        public event WebSocketErrorEventHandler OnError;
        public event WebSocketCloseEventHandler OnClose;

        private readonly Uri uri;
        private readonly Dictionary<string, string> headers;
        private ClientWebSocket socket;
        private CancellationTokenSource cancellation;
        private SynchronizationContext context;
        private readonly object queueLock = new object();
        private readonly Queue<Action> queue = new Queue<Action>();
        private Task sendChain = Task.CompletedTask;
        private readonly object sendLock = new object();

        public WebSocket(string url, Dictionary<string, string> headers = null)
        {
            uri = new Uri(url);
            this.headers = headers;
            if (uri.Scheme != "ws" && uri.Scheme != "wss")
                throw new ArgumentException("Unsupported protocol: " + uri.Scheme);
        }

        public WebSocketState State
        {
            get
            {
                if (socket == null)
                    return WebSocketState.Closed;
                switch (socket.State)
                {
                    case System.Net.WebSockets.WebSocketState.Connecting:
                        return WebSocketState.Connecting;
                    case System.Net.WebSockets.WebSocketState.Open:
                        return WebSocketState.Open;
                    case System.Net.WebSockets.WebSocketState.CloseSent:
                    case System.Net.WebSockets.WebSocketState.CloseReceived:
                        return WebSocketState.Closing;
                    default:
                        return WebSocketState.Closed;
                }
            }
        }

        public async Task Connect()
        {
            context = SynchronizationContext.Current;
            try
            {
                cancellation = new CancellationTokenSource();
                socket = new ClientWebSocket();
                if (headers != null)
                    foreach (var header in headers)
                        socket.Options.SetRequestHeader(header.Key, header.Value);
                await socket.ConnectAsync(uri, cancellation.Token).ConfigureAwait(false);
                RaiseEvent(() => OnOpen?.Invoke());
                await Receive().ConfigureAwait(false);
            }
            catch (Exception e)
            {
                string message = e.Message;
                RaiseEvent(() => OnError?.Invoke(message));
                RaiseEvent(() => OnClose?.Invoke(WebSocketCloseCode.Abnormal));
            }
            finally
            {
                if (socket != null)
                {
                    cancellation.Cancel();
                    socket.Dispose();
                }
            }
        }

        public Task Send(byte[] bytes)
        {
            return QueueSend(bytes, WebSocketMessageType.Binary);
        }

        public Task SendText(string message)
        {
            return QueueSend(Encoding.UTF8.GetBytes(message), WebSocketMessageType.Text);
        }

        public async Task Close()
        {
            if (State == WebSocketState.Open)
            {
                try
                {
                    await socket.CloseAsync(WebSocketCloseStatus.NormalClosure, string.Empty, CancellationToken.None)
                        .ConfigureAwait(false);
                }
                catch (Exception)
                {
                    // Already closing or gone: the receive loop reports the close.
                }
            }
            else if (State == WebSocketState.Connecting)
            {
                // Cancelling a connect that is still pending makes ConnectAsync throw, so Connect
                // raises OnError and then OnClose with Abnormal. NativeWebSocket's own Close does
                // nothing unless the socket is open.
                cancellation.Cancel();
            }
        }

        // Raises the queued events (received messages first among them in arrival order) on the calling thread.
        public void DispatchMessageQueue()
        {
            Action[] pending;
            lock (queueLock)
            {
                if (queue.Count == 0)
                    return;
                pending = queue.ToArray();
                queue.Clear();
            }
            foreach (var action in pending)
                action();
        }

        // Sends go out one at a time, in the order they were asked for.
        private Task QueueSend(byte[] bytes, WebSocketMessageType type)
        {
            lock (sendLock)
            {
                sendChain = sendChain.ContinueWith(_ => SendNow(bytes, type), TaskScheduler.Default).Unwrap();
                return sendChain;
            }
        }

        private async Task SendNow(byte[] bytes, WebSocketMessageType type)
        {
            if (State != WebSocketState.Open)
                return;
            try
            {
                await socket.SendAsync(new ArraySegment<byte>(bytes), type, true, cancellation.Token)
                    .ConfigureAwait(false);
            }
            catch (Exception e)
            {
                string message = e.Message;
                RaiseEvent(() => OnError?.Invoke(message));
            }
        }

        private async Task Receive()
        {
            var closeCode = WebSocketCloseCode.Abnormal;
            var buffer = new ArraySegment<byte>(new byte[8192]);
            try
            {
                while (socket.State == System.Net.WebSockets.WebSocketState.Open)
                {
                    using (var ms = new MemoryStream())
                    {
                        WebSocketReceiveResult result;
                        do
                        {
                            result = await socket.ReceiveAsync(buffer, cancellation.Token).ConfigureAwait(false);
                            ms.Write(buffer.Array, buffer.Offset, result.Count);
                        } while (!result.EndOfMessage);

                        if (result.MessageType == WebSocketMessageType.Close)
                        {
                            closeCode = result.CloseStatus.HasValue
                                ? (WebSocketCloseCode)(int)result.CloseStatus.Value
                                : WebSocketCloseCode.NoStatus;
                            if (socket.State == System.Net.WebSockets.WebSocketState.CloseReceived)
                                await socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, string.Empty,
                                    CancellationToken.None).ConfigureAwait(false);
                            break;
                        }

                        byte[] data = ms.ToArray();
                        Enqueue(() => OnMessage?.Invoke(data));
                    }
                }
                if (socket.CloseStatus.HasValue && closeCode == WebSocketCloseCode.Abnormal)
                    closeCode = (WebSocketCloseCode)(int)socket.CloseStatus.Value;
            }
            catch (Exception)
            {
                cancellation.Cancel();
            }
            finally
            {
                var code = closeCode;
                RaiseEvent(() => OnClose?.Invoke(code));
            }
        }

        private void RaiseEvent(Action action)
        {
            if (context != null)
                context.Post(_ => action(), null);
            else
                Enqueue(action);
        }

        private void Enqueue(Action action)
        {
            lock (queueLock)
                queue.Enqueue(action);
        }
    }
}
