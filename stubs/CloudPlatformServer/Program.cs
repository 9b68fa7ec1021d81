// Stands in for the teaching cloud platform's HTTP server (own small replacement, not the real platform).
// Usage: CloudPlatformServer <port> [accountsFile]   (default: accounts.json beside the executable)
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;

namespace CloudPlatformServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 1 || args.Length > 2 || !int.TryParse(args[0], out int port) || port < 1 || port > 65535)
            {
                Console.Error.WriteLine("usage: CloudPlatformServer <port> [accountsFile]");
                return 2;
            }
            string accountsFile = args.Length > 1 ? args[1] : Path.Combine(AppContext.BaseDirectory, "accounts.json");
            using var server = new Server();
            try { server.Start(port, accountsFile); }
            catch (Exception e) { Console.Error.WriteLine("cannot start: " + e.Message); return 1; }
            Console.WriteLine("listening on " + server.BaseUrl);
            using var stop = new ManualResetEventSlim();
            Action<PosixSignalContext> quit = c => { c.Cancel = true; stop.Set(); };
            using var term = PosixSignalRegistration.Create(PosixSignal.SIGTERM, quit);
            using var intr = PosixSignalRegistration.Create(PosixSignal.SIGINT, quit);
            stop.Wait(); // runs until killed (SIGTERM/Ctrl+C end it cleanly); stdin is never read
            return 0;
        }
    }
}
