// Stand-in for the backend servers (sign-in and VPN provisioning service): runs the plain HTTP
// server on 127.0.0.1 until Ctrl+C. Usage: BackendServer <port>
using BackendServer;

if (args.Length < 1 || !int.TryParse(args[0], out int port))
{
    Console.Error.WriteLine("usage: BackendServer <port>");
    return 2;
}

using var server = new StandInServer(port);
server.Start();
Console.WriteLine($"Backend stand-in listening on {server.BaseUri}");

using var stop = new ManualResetEventSlim();
Console.CancelKeyPress += (_, e) => { e.Cancel = true; stop.Set(); };
AppDomain.CurrentDomain.ProcessExit += (_, _) => stop.Set();
stop.Wait();
return 0;
