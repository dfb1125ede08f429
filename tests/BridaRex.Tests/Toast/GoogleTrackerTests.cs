/*
 * Runs an HttpListener on a free loopback port that records the body of every analytics hit posted
 * to it. GoogleTrackCom is then driven against it once ToastHost.Start has set the analytics
 * address and property ids, and each hit is parsed as URL-encoded form fields. The retry test
 * first points the tracker at a port where nothing listens, so the hit is queued in
 * GoogleTrackerPendings. It then points the tracker at the listener and checks that the queued hit
 * goes out after the next good one.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using BridaRex.Utils;
using ConsoleCommonGlobalModels.Utils;
using ConsoleCommonWpfLib.Utils.COM;
using Xunit;

namespace BridaRex.Tests.Toast
{
    // GoogleTrackCom as the COM host drives it: the hits GoogleTracker builds and posts, and the
    // queue of hits kept while the analytics service does not answer.
    [Collection("Screens")]
    public class GoogleTrackerTests : IDisposable
    {
        private readonly HttpListener server = new HttpListener();
        private readonly List<string> hits = new List<string>();
        private readonly string url;

        public GoogleTrackerTests()
        {
            url = "http://127.0.0.1:" + FreePort() + "/collect/";
            server.Prefixes.Add(url);
            server.Start();
            // The thread loops until server.Close in Dispose makes GetContext throw, which ends
            // the loop through the empty catch.
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        HttpListenerContext c = server.GetContext();
                        using (var reader = new StreamReader(c.Request.InputStream))
                        {
                            string hit = reader.ReadToEnd();
                            // hits is shared with the test thread, and both take its lock.
                            lock (hits)
                                hits.Add(hit);
                        }
                        c.Response.Close();
                    }
                }
                catch (Exception) { }
            }) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            server.Close();
        }

        private static int FreePort()
        {
            // Binding port 0 lets the OS choose a free port, which is read back and released for
            // the HttpListener.
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        /// <summary>The first hit received that holds the text; hits arrive in any order, each on its own thread.</summary>
        private string Hit(string containing)
        {
            // Polls up to 200 times at 50 ms intervals, about 10 seconds, before giving up with
            // null.
            for (int i = 0; i < 200; i++, Thread.Sleep(50))
                lock (hits)
                    if (hits.Any(h => h.Contains(containing)))
                        return hits.First(h => h.Contains(containing));
            return null;
        }

        private static ILookup<string, string> Fields(string hit)
        {
            // Splits on & and then on the first = only, and URL-decodes each value; a lookup keeps
            // repeated keys. For example, el=Tips+%26+tricks gives el = "Tips & tricks".
            return hit.Split('&').Where(p => p.Length > 0).Select(p => p.Split(new[] { '=' }, 2)).ToLookup(p => p[0], p => WebUtility.UrlDecode(p[1]));
        }

        [Fact]
        public void AnEventHitCarriesTheTrackingIdOfThePropertyAndOnlyTheFieldsGivenWhole()
        {
            ToastHost.Start(url);
            var tracker = new GoogleTrackCom();

            // The label contains &, so it must arrive encoded; the empty label and value in the
            // second call must leave el and ev out of its hit.
            tracker.trackEvent("AnalyticsDefaultProperty", "ACTIONS", "ACTION_TEST", "Tips & tricks", "7");
            tracker.trackEvent("AnalyticsDefaultProperty", "ACTIONS", "ACTION_BARE", "", "");

            var full = Fields(Hit("ea=ACTION_TEST"));
            Assert.Equal(new[] { "1", "UA-1000-1", "event", "ACTIONS", "Tips & tricks", "7" },
                         new[] { "v", "tid", "t", "ec", "el", "ev" }.Select(k => full[k].Single()));
            var bare = Fields(Hit("ea=ACTION_BARE"));
            Assert.False(bare.Contains("el") || bare.Contains("ev"));
        }

        [Fact]
        public void ACallWithoutTrackingIdIsRefusedAndAnUnknownPropertySendsToTheFallbackId()
        {
            ToastHost.Start(url);
            var tracker = new GoogleTrackCom();

            // A null property name throws ArgumentNullException.
            Assert.Throws<ArgumentNullException>(() => tracker.trackPage(null, "HOME", "/home", "Home"));
            tracker.trackPage("NoSuchProperty", "HOME", "/home", "Home");

            Assert.Equal("UA-00000000-0", Fields(Hit("t=pageview"))["tid"].Single());
        }

        [Fact]
        public void AHitTheServiceDoesNotTakeIsQueuedUnderTheRetryPropertyAndSentAfterTheNextGoodHit()
        {
            // Nothing listens on this newly picked port, so the hit cannot be delivered.
            ToastHost.Start("http://127.0.0.1:" + FreePort() + "/collect");
            var tracker = new GoogleTrackCom();
            var pendings = GoogleTrackerPendings.Instance();
            // Empties the singleton queue first, so items left by earlier tests do not count.
            while (pendings.GetPendingItem() != null)
                pendings.Remove(pendings.GetPendingItem());

            tracker.trackException("AnalyticsDefaultProperty", "queued failure", true);
            // Hits that other tests' VPN managers still send while shutting down may be queued too.
            GoogleTrackerPendingsItem queued = null;
            for (int i = 0; i < 100 && queued == null; i++, Thread.Sleep(50))
            {
                queued = pendings.GetPendingItem();
                if (queued != null && !queued.Url.Contains("exd=queued+failure"))
                {
                    pendings.Remove(queued);
                    queued = null;
                }
            }

            Assert.NotNull(queued);
            // The queued hit carries the retry property id UA-1000-9 from ToastHost instead of the
            // default one.
            Assert.Contains("tid=UA-1000-9", queued.Url);
            Assert.Contains("exd=queued+failure", queued.Url);

            ToastHost.Start(url);
            tracker.trackException("AnalyticsDefaultProperty", "good", false);

            Assert.NotNull(Hit("exd=good"));
            // The queued hit is sent again with exactly the URL it was stored with.
            Assert.Equal(queued.Url, Hit("exd=queued+failure"));
            // Waits up to about 5 seconds for the sent hit to leave the head of the queue.
            for (int i = 0; i < 100 && pendings.GetPendingItem()?.Url == queued.Url; i++)
                Thread.Sleep(50);
            Assert.NotEqual(queued.Url, pendings.GetPendingItem()?.Url);
        }
    }
}
