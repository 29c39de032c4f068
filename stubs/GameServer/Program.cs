// Start program of the stand-in servers.
//   GameServer --make-cert <pemfile> [<pfxfile>]      make the TLS certificate (the PFX defaults to the PEM's name with .pfx)
//   GameServer --cert <pemfile> [--patch-dir <dir>] [--replies <file>] [--game-port 9410] [--patch-port 9411]
//              run until Ctrl+C or SIGTERM; the certificate is made first when its files are missing.
// Replies file: {"HTTP_CHECKCONN_REQ": [{"PNAME": "HTTP_CHECKCONN_ACK", "PDATA": {"result": 0, ...}}], ...}; PNAME may be
// left out (REQ name with _ACK); a list answers the requests in turn and its last reply answers every later one.
using System.Runtime.InteropServices;

namespace GameServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length >= 2 && args[0] == "--make-cert")
            {
                ServerCert.Make(args[1], args.Length > 2 ? args[2] : null);
                Console.WriteLine("certificate written to " + Path.GetFullPath(args[1]));
                return 0;
            }

            string cert = null, patchDir = null, repliesFile = null;
            int gamePort = StandInServer.DefaultGamePort, patchPort = StandInServer.DefaultPatchPort;
            for (int n = 0; n + 1 < args.Length; n += 2)
            {
                switch (args[n])
                {
                    case "--cert": cert = args[n + 1]; break;
                    case "--patch-dir": patchDir = args[n + 1]; break;
                    case "--replies": repliesFile = args[n + 1]; break;
                    case "--game-port": gamePort = int.Parse(args[n + 1]); break;
                    case "--patch-port": patchPort = int.Parse(args[n + 1]); break;
                    default: return Usage();
                }
            }
            if (cert == null || args.Length % 2 != 0) return Usage();

            using StandInServer server = new StandInServer(ServerCert.LoadOrMake(cert), patchDir, gamePort, patchPort);
            server.Log = line => Console.WriteLine("[server] " + line);
            if (repliesFile != null) server.LoadReplies(repliesFile);
            server.Start();

            using ManualResetEventSlim stop = new ManualResetEventSlim();
            using PosixSignalRegistration onInt = PosixSignalRegistration.Create(PosixSignal.SIGINT, c => { c.Cancel = true; stop.Set(); });
            using PosixSignalRegistration onTerm = PosixSignalRegistration.Create(PosixSignal.SIGTERM, c => { c.Cancel = true; stop.Set(); });
            stop.Wait();
            return 0;
        }

        private static int Usage()
        {
            Console.Error.WriteLine("usage: GameServer --make-cert <pemfile> [<pfxfile>]");
            Console.Error.WriteLine("       GameServer --cert <pemfile> [--patch-dir <dir>] [--replies <file>] [--game-port N] [--patch-port N]");
            return 2;
        }
    }
}
