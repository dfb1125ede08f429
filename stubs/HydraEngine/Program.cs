// Stands in for hydra.exe, the VPN engine (a device) that Hydra.Sdk.Vpn's VpnClient starts. It carries no traffic:
// it connects to the management port on its command line, takes the configuration, reports "connected" and the
// bytes it has exchanged, and reports "exiting" and ends when the server says "stop", goes away, or the exit event
// named in the configuration is set.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace HydraEngine
{
    internal static class Program
    {
        private static long bytesIn;
        private static long bytesOut;

        private static int Main(string[] args)
        {
            using (var client = new TcpClient())
            {
                client.Connect(IPAddress.Loopback, int.Parse(args[0]));
                var stream = client.GetStream();
                var reader = new StreamReader(stream);
                var writer = new StreamWriter(stream) { AutoFlush = true };

                var header = ReadLine(reader); // "config <length>"
                var configuration = new char[int.Parse(header.Substring("config ".Length))];
                for (var read = 0; read < configuration.Length;)
                {
                    var count = reader.Read(configuration, read, configuration.Length - read);
                    if (count == 0)
                    {
                        return 1;
                    }
                    read += count;
                }
                bytesIn += Encoding.UTF8.GetByteCount(configuration);

                var stopped = new ManualResetEvent(false);
                new Thread(() =>
                {
                    try
                    {
                        string line;
                        while ((line = ReadLine(reader)) != null && line != "stop")
                        {
                        }
                    }
                    catch (IOException)
                    {
                    }
                    stopped.Set();
                }) { IsBackground = true }.Start();

                var exitEvent = OpenExitEvent(new string(configuration));
                var handles = exitEvent == null ? new WaitHandle[] { stopped } : new WaitHandle[] { stopped, exitEvent };

                Report(writer, "state connected");
                do
                {
                    Report(writer, $"bytes {Interlocked.Read(ref bytesIn)} {bytesOut}");
                } while (WaitHandle.WaitAny(handles, 500) == WaitHandle.WaitTimeout);

                try
                {
                    Report(writer, "state exiting");
                }
                catch (IOException)
                {
                }
            }
            return 0;
        }

        private static string ReadLine(StreamReader reader)
        {
            var line = reader.ReadLine();
            if (line != null)
            {
                Interlocked.Add(ref bytesIn, line.Length + 1);
            }
            return line;
        }

        private static void Report(StreamWriter writer, string line)
        {
            writer.WriteLine(line);
            bytesOut += line.Length + writer.NewLine.Length;
        }

        private static EventWaitHandle OpenExitEvent(string configuration)
        {
            var name = Regex.Match(configuration, "\"exit-event\"\\s*:\\s*\"([^\"]+)\"").Groups[1].Value;
            try
            {
                return name.Length == 0 ? null : new EventWaitHandle(false, EventResetMode.ManualReset, name);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
