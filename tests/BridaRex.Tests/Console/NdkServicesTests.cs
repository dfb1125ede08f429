using System;
using System.Threading;
using BridaRex.Models.Listeners;
using BridaRex.Tests.Screens;
using BridaRex.Utils;
using NdkCoreApiLib;
using Xunit;

namespace BridaRex.Tests.Console
{
    // Config store, subscriptions and placeholder parsing through the stand-in NDK context the
    // host hands in. NDKProxy is one per process, so these share the screens' collection.
    [Collection("Screens")]
    public class NdkServicesTests
    {
        [Fact]
        public void CfgStoreWritesInTheBackgroundAndReadsBack()
        {
            ScreenHost.Start();

            CfgStore.setValue(ConsoleConfigIds.CONFIG_IDS.IS_LAPTOP, 1);
            // The value is written in the background, so the read is polled up to 100 times at 20
            // ms, about 2 s.
            for (int i = 0; i < 100 && CfgStore.getValue(ConsoleConfigIds.CONFIG_IDS.IS_LAPTOP) == null; i++)
                Thread.Sleep(20);

            Assert.Equal(1, CfgStore.getValue(ConsoleConfigIds.CONFIG_IDS.IS_LAPTOP, 0));
        }

        [Fact]
        public void SubscriptionsRegisterAndUnregisterTheListener()
        {
            var ctx = ScreenHost.Start();
            var listener = new GenericListener(false);

            Assert.True(SubscriptorUtils.registerSuscription("WhiteLabel", listener));
            Assert.Equal(1, ctx.Console.Subscribers("WhiteLabel").Count);
            Assert.True(SubscriptorUtils.unRegisterSuscription("WhiteLabel", listener));
            Assert.Equal(0, ctx.Console.Subscribers("WhiteLabel").Count);
        }

        [Fact]
        public void ParserPutsTheCallbackBeforeTheNotificationDataAndGivesPathsInDosForm()
        {
            ScreenHost.Start();
            var data = new NDKStringMap();
            data.SetElement("Threat", "from data");
            data.SetElement("Name", "from data");
            data.SetElement("Path", @"\??\UNC\srv\share\f.txt");
            var parser = new ParserParamsUtils(data);
            // The callback answers only Name and gives null for every other name, so Threat falls
            // through to the data.
            parser.NotifCallback += (string param, out string result) => result = param == "Name" ? "from callback" : null;

            Assert.Equal(@"from callback, from data, from callback, \\srv\share\f.txt", parser.start_parser("{Name}, {Threat}, {Name}, {Path}"));
        }

        [Fact]
        public void ParserFallsThroughProductInfoConfigAndSpecialNames()
        {
            var ctx = ScreenHost.Start();
            ctx.UAInfo.ProductInfo["Product"] = "from product info";
            // Config id 26 is what cfgitem:1A reads, since hex 1A is 26.
            ctx.Config.SetConfigValue(26, "from config");

            string text = new ParserParamsUtils().start_parser("{Product}|{cfgitem:1A}|{ExtendPcName}|{Unknown}|end");

            Assert.Equal("from product info|from config|" + Environment.MachineName + "|{Unknown}|end", text);
        }

        // The host's notification data fails on a key it does not hold, so the parser goes on to
        // the special names.
        private class HostNotificationData : NDKStringMap, INDKStringMap
        {
            /// <summary>
            /// new hides the base method, and listing INDKStringMap again makes interface calls
            /// reach this version.
            /// </summary>
            public new object GetElement(string key)
            {
                if (!Contains(key))
                    throw new System.Collections.Generic.KeyNotFoundException(key);
                return base.GetElement(key);
            }
        }

        [Fact]
        public void ParserNamesTheDetectedMalware()
        {
            var ctx = ScreenHost.Start();
            var info = new NDKStringMap();
            info.SetElement("Name", "Trojan.Test");
            // The malware info is keyed by the detection id 42 held in the notification data, and
            // its Name fills ExtendMalwareName.
            ctx.MalwareInfo.Known[42] = info;
            var data = new HostNotificationData();
            data.SetElement("DetectionID", 42);

            Assert.Equal("Trojan.Test found", new ParserParamsUtils(data).start_parser("{ExtendMalwareName} found"));
        }

        [Fact]
        public void ParserStopsAtAnEmptyPlaceholder()
        {
            ScreenHost.Start();
            var parser = new ParserParamsUtils();
            parser.NotifCallback += (string param, out string result) => result = "x";

            // Parsing stops at {}, so it and every later placeholder stay as written, even though
            // the callback answers any name.
            Assert.Equal("x {} {b}", parser.start_parser("{a} {} {b}"));
        }
    }
}
