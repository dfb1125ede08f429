/*
 * Runs the management endpoint for one engine connection at a time. Run ends any earlier session
 * and listens on a loopback port that the OS picks, exposed as Port. A background thread accepts a
 * single client, sends it the Configuration, then reads lines and raises StateChanged or
 * BytesCountChanged for each one. Stop closes the listener, and closes the connection after
 * sending "stop". Both threads share listener and engine under sync, and each checks that its own
 * listener or client is still current, so a thread left over from an earlier Run quits instead of
 * touching the newer session.
 */
using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Hydra.Sdk.Vpn.Server
{
    // Management endpoint the hydra engine connects to on loopback (port on its command line). Line protocol:
    // server sends "config <length>" and the configuration, later "stop"; the engine sends "state <name>" and
    // "bytes <in> <out>".
    public class HydraServer
    {
        /// <summary>
        /// Guards listener and engine, which Run, Stop and the accept thread all change.
        /// </summary>
        private readonly object sync = new object();
        private TcpListener listener;
        /// <summary>
        /// The accepted connection. It is null until the engine connects, and null again after Stop
        /// or once the connection ends.
        /// </summary>
        private TcpClient engine;

        public event EventHandler<StateChangedEventArgs> StateChanged;

        public event EventHandler<BytesCountChangedEventArgs> BytesCountChanged;

        public int Port { get; private set; }

        public string Configuration { get; set; }

        public void Run()
        {
            // Stop comes first, so a second Run ends the earlier session and that session's thread
            // finds its listener replaced.
            Stop();
            var newListener = new TcpListener(IPAddress.Loopback, 0);
            newListener.Start();
            lock (sync)
            {
                listener = newListener;
            }
            Port = ((IPEndPoint)newListener.LocalEndpoint).Port;
            // Each thread is handed its own listener and compares it with the field to learn
            // whether it is still current.
            new Thread(() => Serve(newListener)) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            lock (sync)
            {
                // Stopping the listener ends a pending AcceptTcpClient with an exception that
                // Serve's catch filter swallows, which ends the thread.
                listener?.Stop();
                listener = null;
                if (engine != null)
                {
                    try
                    {
                        // The IOException is ignored so that the connection is still closed when
                        // the engine is already gone.
                        Send(engine, "stop\n");
                    }
                    catch (IOException)
                    {
                    }
                    engine.Close();
                    engine = null;
                }
            }
        }

        private void Serve(TcpListener owner)
        {
            try
            {
                using (var client = owner.AcceptTcpClient())
                {
                    try
                    {
                        lock (sync)
                        {
                            // Stop or a newer Run replaced this listener between the accept and
                            // the lock; returning lets the using block close the late client.
                            if (listener != owner)
                            {
                                return;
                            }
                            engine = client;
                            // Configuration is read under the lock at connect time, and null goes
                            // out as "config 0" with nothing after it. For example, "abc" is sent
                            // as "config 3\nabc", with no newline after the text.
                            var configuration = Configuration ?? string.Empty;
                            Send(client, $"config {configuration.Length}\n{configuration}");
                        }

                        var reader = new StreamReader(client.GetStream());
                        string line;
                        while ((line = reader.ReadLine()) != null)
                        {
                            // When Stop has cleared engine, the loop leaves without dispatching
                            // any further lines.
                            lock (sync)
                            {
                                if (engine != client)
                                {
                                    return;
                                }
                            }
                            // Dispatch runs outside the lock, so event handlers run on this
                            // background thread and may call Stop without blocking on sync.
                            Dispatch(line.Split(' '));
                        }
                    }
                    finally
                    {
                        // the engine is gone: a later Stop must not use the closed connection
                        lock (sync)
                        {
                            // Only this thread's own client is cleared, so a newer connection
                            // stays in place.
                            if (engine == client)
                            {
                                engine = null;
                            }
                        }
                    }
                }
            }
            catch (Exception ex) when (ex is IOException || ex is SocketException || ex is ObjectDisposedException)
            {
            }
        }

        private void Dispatch(string[] message)
        {
            // The line is split on spaces: "bytes 1500 320" raises BytesCountChanged with 1500 and
            // 320, parsed with the invariant culture, and "state x" raises StateChanged with x.
            // Lines whose first word is anything else are ignored.
            switch (message[0])
            {
                case "state":
                    StateChanged?.Invoke(this, new StateChangedEventArgs(DateTime.Now, message[1]));
                    break;
                case "bytes":
                    BytesCountChanged?.Invoke(this, new BytesCountChangedEventArgs(
                        long.Parse(message[1], CultureInfo.InvariantCulture),
                        long.Parse(message[2], CultureInfo.InvariantCulture)));
                    break;
            }
        }

        private static void Send(TcpClient client, string text)
        {
            // Encodes the text as UTF-8 and writes it in one call; callers add the newlines
            // themselves.
            var data = new System.Text.UTF8Encoding(false).GetBytes(text);
            client.GetStream().Write(data, 0, data.Length);
        }
    }
}
