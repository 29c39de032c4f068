// Stand-in game server and patch server on loopback, with no game rules: the game server answers
// POST /users/packetproc and socket.io 2 / engine.io 3 events over TLS with replies its caller queued (or a replies
// file gave), and keeps what the client sent; the patch server serves the files of one folder over plain HTTP.
using System.Collections.Concurrent;
using System.Net;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.Json;
using WebSocketSharp.Server;
using WsHttpServer = WebSocketSharp.Server.HttpServer;

namespace GameServer
{
    // One thing the client sent: Event is "POST" (HTTP packet), "CPacket" or "CMessage"; PDATA is JSON text.
    public sealed record ReceivedPacket(string Event, long PID, string PNAME, string PDATA, string AuthKey);

    public sealed class StandInServer : IDisposable
    {
        public const int DefaultGamePort = 9410;
        public const int DefaultPatchPort = 9411;

        public int GamePort { get; }
        public int PatchPort { get; }
        public string PatchFolder { get; }
        // "127.0.0.1:<port>", the domain form the server list and GameProtocol.SetConnectInfo use.
        public string GameDomain { get { return "127.0.0.1:" + GamePort; } }
        public string GameHttpUrl { get { return "https://" + GameDomain; } }
        public string GameSocketUrl { get { return "wss://" + GameDomain + "/socket.io/?EIO=3&transport=websocket"; } }
        public string PatchUrl { get { return "http://127.0.0.1:" + PatchPort; } }
        public Action<string> Log { get; set; }

        private readonly WsHttpServer gameServer;
        private readonly WsHttpServer patchServer;
        private readonly ConcurrentDictionary<string, Queue<QueuedReply>> replies = new ConcurrentDictionary<string, Queue<QueuedReply>>();
        private readonly List<ReceivedPacket> received = new List<ReceivedPacket>();
        private readonly List<string> socketAuthKeys = new List<string>();
        private readonly ConcurrentDictionary<SocketIoSession, bool> sessions = new ConcurrentDictionary<SocketIoSession, bool>();

        // A reply's PDATA that stands for the PDATA the client sent: the request is passed back under the reply's name,
        // as the game server passes a room's sync packets to everyone in the room, the sender too.
        private const string SentMarker = "\"SENT\"";

        private sealed class QueuedReply
        {
            public string PName;
            public string PData;
            public bool Keep;       // stays in the queue: answers every later request too
        }

        public StandInServer(X509Certificate2 certificate, string patchFolder, int gamePort = DefaultGamePort, int patchPort = DefaultPatchPort)
        {
            GamePort = gamePort;
            PatchPort = patchPort;
            PatchFolder = patchFolder == null ? null : Path.GetFullPath(patchFolder);

            gameServer = new WsHttpServer(IPAddress.Loopback, gamePort, true);
            // A restart within a minute finds the port's closed connections still waiting (TIME_WAIT).
            gameServer.ReuseAddress = true;
            gameServer.SslConfiguration.ServerCertificate = certificate;
            gameServer.SslConfiguration.EnabledSslProtocols = SslProtocols.Tls12;
            gameServer.OnPost += OnGamePost;
            gameServer.AddWebSocketService<SocketIoSession>("/socket.io/", session => session.server = this);

            if (PatchFolder != null)
            {
                patchServer = new WsHttpServer(IPAddress.Loopback, patchPort, false);
                patchServer.ReuseAddress = true;
                patchServer.OnGet += OnPatchGet;
            }
        }

        public void Start()
        {
            gameServer.Start();
            patchServer?.Start();
            Write("game server " + GameHttpUrl + (patchServer != null ? ", patch server " + PatchUrl + " serving " + PatchFolder : ""));
        }

        public void Stop()
        {
            foreach (SocketIoSession session in sessions.Keys) session.CloseNow();
            if (gameServer.IsListening) gameServer.Stop();
            if (patchServer != null && patchServer.IsListening) patchServer.Stop();
        }

        public void Dispose()
        {
            Stop();
        }

        // Queues one reply to the next request named requestName (HTTP or socket). The reply's PNAME is
        // replyName, or the request name with _REQ turned into _ACK; its PID is the request's PID + 1.
        public void Reply(string requestName, string pdataJson, string replyName = null)
        {
            AddReply(requestName, replyName, pdataJson, false);
        }

        // Loads a replies file: {"<REQ name>": [{"PNAME": "<reply name>", "PDATA": {...}}, ...], ...}.
        // Replies of a list answer the requests in turn; the last one answers every later request (until another is queued).
        // A PDATA of "SENT" (SentMarker) answers with the PDATA of the request it answers.
        // A list replaces what an earlier file listed for its request.
        public void LoadReplies(string path)
        {
            using JsonDocument root = JsonDocument.Parse(File.ReadAllText(path));
            foreach (JsonProperty entry in root.RootElement.EnumerateObject())
            {
                replies[entry.Name] = new Queue<QueuedReply>();
                int count = entry.Value.GetArrayLength(), n = 0;
                foreach (JsonElement reply in entry.Value.EnumerateArray())
                {
                    JsonElement name, pdata;
                    AddReply(entry.Name, reply.TryGetProperty("PNAME", out name) ? name.GetString() : null,
                        reply.TryGetProperty("PDATA", out pdata) ? pdata.GetRawText() : "{}", ++n == count);
                }
            }
        }

        // Sends an event ("SPacket" or "SMessage") with {PID,PNAME,PDATA} to every open socket.
        public void Push(string eventName, string packetName, string pdataJson, long pid = 0)
        {
            string frame = EventFrame(eventName, pid, packetName, pdataJson);
            foreach (SocketIoSession session in sessions.Keys) session.SendFrame(frame);
            Write("push " + eventName + " " + packetName);
        }

        public IReadOnlyList<ReceivedPacket> Received
        {
            get { lock (received) return received.ToArray(); }
        }

        // The authkey handshake header of each socket opened, in order (null when absent).
        public IReadOnlyList<string> SocketAuthKeys
        {
            get { lock (socketAuthKeys) return socketAuthKeys.ToArray(); }
        }

        public int OpenSockets { get { return sessions.Count; } }

        private void AddReply(string requestName, string replyName, string pdataJson, bool keep)
        {
            Queue<QueuedReply> queue = replies.GetOrAdd(requestName, _ => new Queue<QueuedReply>());
            lock (queue) queue.Enqueue(new QueuedReply { PName = replyName ?? requestName.Replace("_REQ", "_ACK"), PData = pdataJson, Keep = keep });
        }

        private QueuedReply TakeReply(string requestName)
        {
            Queue<QueuedReply> queue;
            if (requestName == null || !replies.TryGetValue(requestName, out queue)) return null;
            lock (queue)
            {
                if (queue.Count == 0) return null;
                return queue.Count == 1 && queue.Peek().Keep ? queue.Peek() : queue.Dequeue();
            }
        }

        // Records an envelope {PID,PNAME,PDATA} and gives the reply envelope, or null when none is queued.
        private string Handle(string eventName, string envelope, string authKey, out string pname)
        {
            using JsonDocument json = JsonDocument.Parse(envelope);
            long pid = (long)json.RootElement.GetProperty("PID").GetDouble();
            pname = json.RootElement.GetProperty("PNAME").GetString();
            JsonElement pdata;
            string pdataText = json.RootElement.TryGetProperty("PDATA", out pdata) ? pdata.GetRawText() : "null";
            lock (received) received.Add(new ReceivedPacket(eventName, pid, pname, pdataText, authKey));

            QueuedReply reply = TakeReply(pname);
            Write(eventName + " " + pname + (reply != null ? " -> " + reply.PName : " (no reply queued)"));
            if (reply == null) return null;
            return Envelope(pid + 1, reply.PName, reply.PData == SentMarker ? pdataText : reply.PData);
        }

        private static string Envelope(long pid, string pname, string pdataJson)
        {
            return "{\"PID\":" + pid + ",\"PNAME\":" + JsonSerializer.Serialize(pname) + ",\"PDATA\":" + pdataJson + "}";
        }

        private static string EventFrame(string eventName, long pid, string pname, string pdataJson)
        {
            return "42[" + JsonSerializer.Serialize(eventName) + "," + Envelope(pid, pname, pdataJson) + "]";
        }

        private void OnGamePost(object sender, WebSocketSharp.Server.HttpRequestEventArgs e)
        {
            string body;
            using (StreamReader reader = new StreamReader(e.Request.InputStream, Encoding.UTF8)) body = reader.ReadToEnd();

            string answer = null;
            string pname = null;
            int status = 404;
            if (e.Request.Url.AbsolutePath == "/users/packetproc")
            {
                try
                {
                    answer = Handle("POST", body, null, out pname);
                    status = answer != null ? 200 : 404;
                    answer ??= "no reply queued for " + pname;
                }
                catch (Exception ex)
                {
                    status = 400;
                    answer = ex.Message;
                }
            }
            Respond(e.Response, status, "application/json; charset=utf-8", Encoding.UTF8.GetBytes(answer ?? "not found"));
        }

        private void OnPatchGet(object sender, WebSocketSharp.Server.HttpRequestEventArgs e)
        {
            string relative = Uri.UnescapeDataString(e.Request.Url.AbsolutePath).TrimStart('/');
            string path = Path.GetFullPath(Path.Combine(PatchFolder, relative));
            bool found = path.StartsWith(PatchFolder, StringComparison.Ordinal) && File.Exists(path);
            Write("GET " + e.Request.Url.AbsolutePath + (found ? " 200" : " 404"));
            if (found) Respond(e.Response, 200, "application/octet-stream", File.ReadAllBytes(path));
            else Respond(e.Response, 404, "text/plain", Encoding.ASCII.GetBytes("not found"));
        }

        private static void Respond(WebSocketSharp.Net.HttpListenerResponse response, int status, string contentType, byte[] body)
        {
            response.StatusCode = status;
            response.ContentType = contentType;
            response.ContentLength64 = body.Length;
            response.OutputStream.Write(body, 0, body.Length);
            response.Close();
        }

        private void Write(string line)
        {
            Log?.Invoke(line);
        }

        // One socket.io client on /socket.io/ (engine.io 3, websocket transport).
        private sealed class SocketIoSession : WebSocketBehavior
        {
            public StandInServer server;
            private string authKey;

            public void SendFrame(string frame)
            {
                if (State == WebSocketSharp.WebSocketState.Open) Send(frame);
            }

            public void CloseNow()
            {
                // The client may have closed the session a moment ago: then there is nothing to close.
                try { if (State == WebSocketSharp.WebSocketState.Open) Sessions.CloseSession(ID); } catch (Exception) { }
            }

            protected override void OnOpen()
            {
                authKey = Context.Headers["authkey"];
                lock (server.socketAuthKeys) server.socketAuthKeys.Add(authKey);
                server.sessions[this] = true;
                server.Write("socket open, authkey " + authKey);
                Send("0{\"sid\":\"" + ID + "\",\"upgrades\":[],\"pingInterval\":25000,\"pingTimeout\":60000}");
                Send("40");
            }

            protected override void OnClose(WebSocketSharp.CloseEventArgs e)
            {
                server.sessions.TryRemove(this, out _);
                server.Write("socket closed");
            }

            protected override void OnMessage(WebSocketSharp.MessageEventArgs e)
            {
                string text = e.Data;
                if (string.IsNullOrEmpty(text)) return;
                if (text[0] == '2')
                {
                    Send("3" + text.Substring(1));
                    return;
                }
                if (!text.StartsWith("42")) return;

                using JsonDocument args = JsonDocument.Parse(text.Substring(2));
                string eventName = args.RootElement[0].GetString();
                if (eventName != "CPacket" && eventName != "CMessage") return;
                string answer = server.Handle(eventName, args.RootElement[1].GetRawText(), authKey, out _);
                if (answer != null) Send("42[" + JsonSerializer.Serialize(eventName == "CPacket" ? "SPacket" : "SMessage") + "," + answer + "]");
            }
        }
    }
}
