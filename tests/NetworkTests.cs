/*
 * Checks the client's HTTP packet path, socket path and plain downloads against a local server
 * that ServerFixture starts for each test. Each test hands its request to GkNetworkProcess and
 * then calls ServerFixture.Pump until the wanted packets are back. It checks both what the client
 * received and what the server recorded in its Received list. Init and SetProcessCount run in the
 * constructor before any send. Dispose closes the process before it disposes the fixture.
 */
using System.ComponentModel;
using System.Net;
using CallaNo;
using GameServer;
using SocketIO;
using SPPacket;
using TelviNex;
using Xunit;

// The client's network layer (GkNetworkProcess, GkNetworkWeb, the socket.io replacement) against the stand-in
// servers, called the way GameProtocol calls it.
public class NetworkTests : IDisposable
{
    // Packet ids as GameProtocol passes them ((int)PID value); the ACK is REQ + 1.
    private const int CheckConnReq = 3;
    /// <summary>
    /// The ACK is REQ + 1, so the answer to 101 comes back with id 102.
    /// </summary>
    private const int GetSocketIdReq = 101;
    /// <summary>
    /// The chat answer the server pushes later uses 152, one above this id.
    /// </summary>
    private const int ChatMsgReq = 151;

    /// <summary>
    /// xUnit makes a new instance of the class for each test, so each test gets its own server and
    /// network process, and Dispose tears both down.
    /// </summary>
    private readonly ServerFixture fixture = new ServerFixture();
    private readonly GkNetworkProcess process = new GkNetworkProcess();

    public NetworkTests()
    {
        process.Init();
        process.SetProcessCount(10);
    }

    public void Dispose()
    {
        // The socket test also calls Close itself, so Close runs a second time there.
        process.Close();
        fixture.Dispose();
    }

    /// <summary>
    /// The request every HTTP test sends; the first test expects its fields serialized to JSON in
    /// declaration order.
    /// </summary>
    private static HTTP_CHECKCONN_REQ CheckConn()
    {
        return new HTTP_CHECKCONN_REQ { patchver = 10001, language = "en", svcode = "android", appver = "1.0.1" };
    }

    [Fact]
    public void HttpPacketComesBackWithTheReplyNameAndData()
    {
        // Counts the delegates on the global certificate callback, or 0 when none is set, so the
        // test can compare the count before the request with the count after the answer.
        Func<int> handlers = () => ServicePointManager.ServerCertificateValidationCallback?.GetInvocationList().Length ?? 0;
        int before = handlers();
        // Registers the JSON the server answers to this packet name; the client must hand it back
        // unchanged, under the ACK name.
        fixture.Server.Reply("HTTP_CHECKCONN_REQ", "{\"result\":0,\"authkey\":\"K1\",\"errormsg\":\"\"}");

        process.SendHttpPacket(CheckConnReq, "HTTP_CHECKCONN_REQ", CheckConn(), fixture.Server.GameHttpUrl + "/users/packetproc", "POST");
        // The gathered packets are compared as (id, name, data) tuples; the ACK id is one above
        // the request's: 3 goes out and 4 comes back.
        var packets = ServerFixture.Pump(process, p => p.Count > 0);

        Assert.Equal((CheckConnReq + 1, "HTTP_CHECKCONN_ACK", "{\"result\":0,\"authkey\":\"K1\",\"errormsg\":\"\"}"), Assert.Single(packets));
        ReceivedPacket sent = Assert.Single(fixture.Server.Received);
        // The server records the HTTP method as the event and the packet id as a long.
        Assert.Equal(("POST", (long)CheckConnReq, "HTTP_CHECKCONN_REQ"), (sent.Event, sent.PID, sent.PNAME));
        Assert.Equal("{\"patchver\":10001,\"language\":\"en\",\"svcode\":\"android\",\"appver\":\"1.0.1\"}", sent.PDATA);
        // The answered packet takes its certificate check off again.
        Assert.True(ServerFixture.WaitUntil(() => handlers() <= before));
    }

    [Fact]
    public void RefusedConnectionGivesTheFailedConnectionPacket()
    {
        // A port nothing listens on, so the connection is refused rather than answered.
        string url = "https://127.0.0.1:" + ServerFixture.FreePort() + "/users/packetproc";

        process.SendHttpPacket(CheckConnReq, "HTTP_CHECKCONN_REQ", CheckConn(), url, "POST");
        var packets = ServerFixture.Pump(process, p => p.Count > 0);

        // The local error packet keeps the request's header; GameProtocol turns it into the ACK name.
        string error = "{\"result\":\"" + (int)eSERVER_RESULT.RESULT_FAILEDCONN + "\",\"errormsg\":\"Failed connection\"}";
        // The id stays 3 rather than 4, and the result is the enum's number written as a JSON
        // string.
        Assert.Equal((CheckConnReq, "HTTP_CHECKCONN_REQ", error), Assert.Single(packets));
    }

    [Fact]
    public void SocketCarriesPacketsAndMessagesBothWays()
    {
        StandInServer server = fixture.Server;
        server.Reply("SOCKET_GET_SOCKETID_REQ", "{\"result\":0}");
        int closed = 0;

        // As GameProtocol.SetConnectInfo and SetSocketConnectInfo do; its open handler sends the socket id request.
        SocketIOComponent socket = process.GetSocketIO();
        socket.url = server.GameSocketUrl;
        socket.autoConnect = true;
        socket.reconnectDelay = 5;
        socket.ackExpirationTime = 30.0f;
        socket.pingInterval = 25.0f;
        socket.pingTimeout = 60.0f;
        // The first callback runs when the socket opens and sends the socket id request; the
        // second counts closes, with Interlocked because it is called apart from the test's own
        // code.
        process.SocketStart("K1",
            e => process.SendSocketPacket(GetSocketIdReq, "SOCKET_GET_SOCKETID_REQ", new SOCKET_GET_SOCKETID_REQ { authkey = "K1" }),
            e => Interlocked.Increment(ref closed));

        var packets = ServerFixture.Pump(process, p => p.Count > 0);
        Assert.Equal((GetSocketIdReq + 1, "SOCKET_GET_SOCKETID_ACK", "{\"result\":0}"), Assert.Single(packets));
        // The auth key given to SocketStart reaches the server once on connecting, and it is
        // carried again inside each packet.
        Assert.Equal("K1", Assert.Single(server.SocketAuthKeys));
        ReceivedPacket sent = Assert.Single(server.Received);
        Assert.Equal(("CPacket", (long)GetSocketIdReq, "SOCKET_GET_SOCKETID_REQ", "{\"authkey\":\"K1\"}", "K1"),
            (sent.Event, sent.PID, sent.PNAME, sent.PDATA, sent.AuthKey));
        Assert.True(process.IsServerConnected());

        // A message goes out under the CMessage event instead of CPacket; its id is not checked
        // here.
        process.SendSocketMessage(ChatMsgReq, "SOCKET_CHATMSG_REQ", new SOCKET_CHATMSG_REQ { chatmsg = "hello" });
        ServerFixture.Pump(process, p => server.Received.Count > 1);
        Assert.Equal(("CMessage", "SOCKET_CHATMSG_REQ", "{\"chatmsg\":\"hello\"}"),
            (server.Received[1].Event, server.Received[1].PNAME, server.Received[1].PDATA));

        // Server-sent events of both kinds arrive in the same packet list, with the id that was
        // given to Push.
        server.Push("SPacket", "SOCKET_USER_LOGIN_NFY", "{\"a\":7,\"b\":8}", 201);
        server.Push("SMessage", "SOCKET_CHATMSG_ACK", "{\"charname\":\"Tester\",\"chatmsg\":\"hello\"}", 152);
        packets = ServerFixture.Pump(process, p => p.Count > 1);
        // The order of the two pushed packets is not fixed, hence Contains.
        Assert.Equal(2, packets.Count);
        Assert.Contains((201, "SOCKET_USER_LOGIN_NFY", "{\"a\":7,\"b\":8}"), packets);
        Assert.Contains((152, "SOCKET_CHATMSG_ACK", "{\"charname\":\"Tester\",\"chatmsg\":\"hello\"}"), packets);

        // Closing must run the close handler exactly once and leave the server with no open
        // sockets.
        process.Close();
        Assert.True(ServerFixture.WaitUntil(() => closed == 1 && server.OpenSockets == 0));
    }

    [Fact]
    public void TextAndFileDownloadFromThePatchServer()
    {
        // The text has CRLF line ends, and it must come back character for character.
        string text = "[GameServerList]\r\nServerInfo=Local,1,127.0.0.1:9410,100,100,1\r\n";
        Directory.CreateDirectory(Path.Combine(fixture.PatchFolder, "maininfo"));
        File.WriteAllText(Path.Combine(fixture.PatchFolder, "maininfo/serverlist.txt"), text);
        // 200 KB of seeded random bytes; the fixed seed makes the content the same on every run.
        byte[] zip = new byte[200 * 1024];
        new Random(5).NextBytes(zip);
        Directory.CreateDirectory(Path.Combine(fixture.PatchFolder, "andpatch/10002"));
        File.WriteAllBytes(Path.Combine(fixture.PatchFolder, "andpatch/10002/10002.zip"), zip);

        GkNetworkWeb web = GkNetworkWeb.Create();
        using ManualResetEventSlim textDone = new ManualResetEventSlim();
        // The callback only signals; the text itself is read afterwards with GetResultData.
        web.DownloadStringAsync(fixture.Server.PatchUrl + "/maininfo/serverlist.txt", (s, e) => textDone.Set());
        Assert.True(textDone.Wait(10000));
        Assert.Equal(text, web.GetResultData());

        string target = Path.Combine(fixture.PatchFolder, "downloaded.zip");
        AsyncCompletedEventArgs result = null;
        using ManualResetEventSlim fileDone = new ManualResetEventSlim();
        // A second GkNetworkWeb downloads the file; the first callback keeps the completion args
        // and signals, and the second does nothing.
        GkNetworkWeb.Create().DownloadFileAsync(fixture.Server.PatchUrl + "/andpatch/10002/10002.zip", target,
            (s, e) => { result = e; fileDone.Set(); }, (s, e) => { });
        Assert.True(fileDone.Wait(10000));
        // A null Error means the download ended without failure; the file is then compared whole,
        // byte for byte.
        Assert.Null(result.Error);
        Assert.Equal(zip, File.ReadAllBytes(target));
    }
}
