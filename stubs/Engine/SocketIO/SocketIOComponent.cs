// Stand-in for SocketIOComponent of the Unity socket.io client asset (with the project's SetHeader): socket.io 2 /
// engine.io 3 text frames over one System.Net.WebSockets.ClientWebSocket, websocket transport only.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using UnityEngine;

namespace SocketIO
{
    // The inner websocket the asset exposes as `socket`.
    public class SocketIOWebSocket
    {
        internal volatile ClientWebSocket ws;

        /// <summary>
        /// Only IsConnected is offered here, unlike the asset, which hands out a websocket-sharp
        /// WebSocket with its whole API, so calls such as Send or Close on it have no counterpart
        /// in this stub.
        /// </summary>
        public bool IsConnected
        {
            get
            {
                ClientWebSocket w = ws;
                return w != null && w.State == WebSocketState.Open;
            }
        }
    }

    // Made with `new` by the game, which calls Awake/Start/Update itself. As in the asset, "open", "close" and
    // "error" are raised on the socket's own thread when they happen; events from the server are queued and handed
    // to their handlers in Update, on the caller's thread.
    public class SocketIOComponent : MonoBehaviour
    {
        public string url = "ws://127.0.0.1:4567/socket.io/?EIO=3&transport=websocket";
        public bool autoConnect = true;
        public int reconnectDelay = 5;              // seconds between connection tries
        /// <summary>
        /// Never read in this stub, which keeps no acknowledgement callbacks; in the asset it is
        /// the age in seconds after which a pending ack callback is dropped.
        /// </summary>
        public float ackExpirationTime = 1800f;
        public float pingInterval = 25f;            // seconds between engine.io pings ("2")
        public float pingTimeout = 60f;             // seconds without a pong ("3") before the socket is dropped

        public SocketIOWebSocket socket { get; private set; } = new SocketIOWebSocket();
        public string sid { get; private set; }
        public bool IsConnected { get { return connected; } }

        private volatile bool connected;
        private Dictionary<string, List<Action<SocketIOEvent>>> handlers = new Dictionary<string, List<Action<SocketIOEvent>>>();
        private readonly Dictionary<string, string> headers = new Dictionary<string, string>();
        private readonly Queue<SocketIOEvent> eventQueue = new Queue<SocketIOEvent>();
        private readonly object sendLock = new object();
        private CancellationTokenSource cts;
        private DateTime lastPong;

        public void Awake()
        {
            handlers = new Dictionary<string, List<Action<SocketIOEvent>>>();
            lock (eventQueue) eventQueue.Clear();
            sid = null;
        }

        public void Start()
        {
            if (autoConnect) Connect();
        }

        public void Update()
        {
            List<SocketIOEvent> events = new List<SocketIOEvent>();
            lock (eventQueue)
            {
                while (eventQueue.Count > 0) events.Add(eventQueue.Dequeue());
            }
            foreach (SocketIOEvent ev in events) EmitEvent(ev);
        }

        public void OnDestroy()
        {
            connected = false;
            if (cts != null) cts.Cancel();
        }

        public void OnApplicationQuit()
        {
            Close();
        }

        public void SetHeader(string name, string value)
        {
            headers[name] = value;
        }

        public void On(string ev, Action<SocketIOEvent> callback)
        {
            if (!handlers.ContainsKey(ev)) handlers[ev] = new List<Action<SocketIOEvent>>();
            handlers[ev].Add(callback);
        }

        public void Connect()
        {
            // A socket still open (a start again, for another channel) is closed as the server expects.
            if (cts != null) Close();
            connected = true;
            cts = new CancellationTokenSource();
            CancellationToken token = cts.Token;
            Thread thread = new Thread(() => RunSocket(token)) { IsBackground = true, Name = "SocketIO" };
            thread.Start();
        }

        public void Close()
        {
            connected = false;
            ClientWebSocket ws = socket.ws;
            if (ws != null && ws.State == WebSocketState.Open)
            {
                Send("41");
                try { ws.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None).Wait(1000); }
                catch (Exception) { }
            }
            if (cts != null) cts.Cancel();
        }

        /// <summary>
        /// Only this overload exists and it sends no ack id, unlike the asset, which also offers
        /// Emit without data and with an ack callback.
        /// </summary>
        public void Emit(string ev, JSONObject data)
        {
            JSONObject args = new JSONObject(JSONObject.Type.ARRAY);
            args.list.Add(new JSONObject(JSONObject.Type.STRING) { str = ev });
            args.list.Add(data);
            Send("42" + args.ToString());
        }

        private void EmitEvent(SocketIOEvent ev)
        {
            List<Action<SocketIOEvent>> list;
            if (!handlers.TryGetValue(ev.name, out list)) return;
            foreach (Action<SocketIOEvent> handler in list.ToArray())
            {
                try { handler(ev); }
                catch (Exception ex) { Debug.LogWarning("[SocketIO] handler of " + ev.name + ": " + ex); }
            }
        }

        private bool Send(string text)
        {
            ClientWebSocket ws = socket.ws;
            if (ws == null || ws.State != WebSocketState.Open)
            {
                Debug.LogWarning("[SocketIO] not connected, dropped: " + text);
                return false;
            }
            try
            {
                byte[] bytes = Encoding.UTF8.GetBytes(text);
                lock (sendLock)
                {
                    ws.SendAsync(new ArraySegment<byte>(bytes), WebSocketMessageType.Text, true, CancellationToken.None).GetAwaiter().GetResult();
                }
                return true;
            }
            catch (Exception ex)
            {
                Debug.LogWarning("[SocketIO] send failed: " + ex.Message);
                return false;
            }
        }

        private void RunSocket(CancellationToken token)
        {
            while (connected && !token.IsCancellationRequested)
            {
                ClientWebSocket ws = new ClientWebSocket();
                foreach (KeyValuePair<string, string> header in headers)
                {
                    ws.Options.SetRequestHeader(header.Key, header.Value);
                }
                try
                {
                    ws.ConnectAsync(new Uri(url), token).GetAwaiter().GetResult();
                }
                catch (Exception ex)
                {
                    ws.Dispose();
                    if (token.IsCancellationRequested) break;
                    EmitEvent(new SocketIOEvent("error", new JSONObject(JSONObject.Type.STRING) { str = ex.Message }));
                    token.WaitHandle.WaitOne(TimeSpan.FromSeconds(reconnectDelay));
                    continue;
                }

                socket.ws = ws;
                lastPong = DateTime.UtcNow;
                Thread pinger = new Thread(() => RunPing(ws, token)) { IsBackground = true, Name = "SocketIO ping" };
                pinger.Start();
                try
                {
                    Receive(ws, token);
                }
                catch (Exception ex)
                {
                    if (!token.IsCancellationRequested)
                    {
                        EmitEvent(new SocketIOEvent("error", new JSONObject(JSONObject.Type.STRING) { str = ex.Message }));
                    }
                }
                ws.Abort();
                ws.Dispose();
                EmitEvent(new SocketIOEvent("close"));
                if (connected) token.WaitHandle.WaitOne(TimeSpan.FromSeconds(reconnectDelay));
            }
        }

        private void RunPing(ClientWebSocket ws, CancellationToken token)
        {
            while (!token.WaitHandle.WaitOne(TimeSpan.FromSeconds(pingInterval)) && ws.State == WebSocketState.Open)
            {
                if ((DateTime.UtcNow - lastPong).TotalSeconds > pingInterval + pingTimeout)
                {
                    Debug.LogWarning("[SocketIO] ping timeout");
                    ws.Abort();
                    return;
                }
                Send("2");
            }
        }

        private void Receive(ClientWebSocket ws, CancellationToken token)
        {
            byte[] buffer = new byte[8192];
            MemoryStream message = new MemoryStream();
            while (ws.State == WebSocketState.Open)
            {
                WebSocketReceiveResult result = ws.ReceiveAsync(new ArraySegment<byte>(buffer), token).GetAwaiter().GetResult();
                if (result.MessageType == WebSocketMessageType.Close) return;
                message.Write(buffer, 0, result.Count);
                if (!result.EndOfMessage) continue;
                string text = Encoding.UTF8.GetString(message.ToArray());
                message.SetLength(0);
                if (result.MessageType == WebSocketMessageType.Text && text.Length > 0)
                {
                    if (!HandleEnginePacket(text)) return;
                }
            }
        }

        // engine.io 3 packet types: 0 open, 1 close, 2 ping, 3 pong, 4 message, 6 noop.
        private bool HandleEnginePacket(string text)
        {
            switch (text[0])
            {
                case '0':
                    JSONObject handshake = JSONObject.Create(text.Substring(1));
                    JSONObject sidField = handshake.GetField("sid");
                    sid = sidField != null ? sidField.str : null;
                    EmitEvent(new SocketIOEvent("open"));
                    break;
                case '1':
                    return false;
                case '2':
                    Send("3" + text.Substring(1));
                    break;
                case '3':
                    lastPong = DateTime.UtcNow;
                    break;
                case '4':
                    if (text.Length > 1 && text[1] == '2') HandleEvent(text.Substring(2));
                    break;
            }
            return true;
        }

        // socket.io 2 event: [/namespace,][ackid]["name",arg...]
        private void HandleEvent(string packet)
        {
            int pos = 0;
            if (packet.StartsWith("/"))
            {
                int comma = packet.IndexOf(',');
                pos = comma < 0 ? packet.Length : comma + 1;
            }
            while (pos < packet.Length && char.IsDigit(packet[pos])) ++pos;
            // An ack id before the arguments is skipped and thrown away, and socket.io packets
            // other than events, such as acks ("43"), never reach this method; the asset instead
            // calls the matching ack callback.
            JSONObject args = JSONObject.Create(packet.Substring(pos));
            if (args.type != JSONObject.Type.ARRAY || args.Count == 0 || args[0].type != JSONObject.Type.STRING) return;
            SocketIOEvent ev = new SocketIOEvent(args[0].str, args.Count > 1 ? args[1] : null);
            lock (eventQueue) eventQueue.Enqueue(ev);
        }
    }
}
