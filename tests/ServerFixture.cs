using System.Net;
using System.Net.Sockets;
using CallaNo;
using GameServer;

// Starts the stand-in game and patch server on free loopback ports with a temporary patch folder. The
// certificate is the one whose PEM the test process trusts through SSL_CERT_FILE (made by
// `GameServer --make-cert`, its PFX beside it).
public sealed class ServerFixture : IDisposable
{
    public StandInServer Server { get; }
    public string PatchFolder { get; }

    public ServerFixture()
    {
        string pem = Environment.GetEnvironmentVariable("SSL_CERT_FILE");
        if (string.IsNullOrEmpty(pem) || !File.Exists(ServerCert.PfxPathFor(pem)))
        {
            throw new InvalidOperationException("Run the tests with SSL_CERT_FILE set to the PEM made by `GameServer --make-cert <pem>` (see README).");
        }
        PatchFolder = Path.Combine(Path.GetTempPath(), "patchserver_" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(PatchFolder);
        Server = new StandInServer(ServerCert.Load(ServerCert.PfxPathFor(pem)), PatchFolder, FreePort(), FreePort());
        Server.Start();
    }

    public void Dispose()
    {
        Server.Dispose();
        Directory.Delete(PatchFolder, true);
    }

    // A free loopback port, never the one given just before: a test's two servers ask one after the other, and the
    // system may hand the port it just freed out again.
    private static int nLastPort;

    public static int FreePort()
    {
        int port;
        do
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
        } while (port == nLastPort);
        nLastPort = port;
        return port;
    }

    // Runs the network process's frame work (as GameProtocol.NetworkUpdate does) until `done` holds for the
    // packets that came out, or 10 seconds pass; gives every packet as (id, name, data).
    public static List<(int id, string name, string data)> Pump(GkNetworkProcess process, Func<List<(int id, string name, string data)>, bool> done)
    {
        List<(int id, string name, string data)> packets = new List<(int id, string name, string data)>();
        DateTime end = DateTime.UtcNow.AddSeconds(10);
        while (!done(packets) && DateTime.UtcNow < end)
        {
            if (process.UpdateProcess())
            {
                for (int i = 0; ; ++i)
                {
                    GkNetworkPacketInfo info = process.GetPacketInfo(i);
                    if (info == null) break;
                    packets.Add((info.GetPacketID(), info.GetPacketName(), info.szPacketData));
                }
                process.InitPacketInfo();
            }
            Thread.Sleep(10);
        }
        return packets;
    }

    public static bool WaitUntil(Func<bool> condition)
    {
        DateTime end = DateTime.UtcNow.AddSeconds(10);
        while (!condition() && DateTime.UtcNow < end) Thread.Sleep(10);
        return condition();
    }
}
