/*
 * Drives DialogFirewallRulesDisplayModel over firewall rules created through the NDK context:
 * priority order, text filtering, swapping priorities with a neighbour, and saving through the
 * SyncSaveRules singleton. Each test seeds three rules with priorities 30, 20 and 10 before the
 * model is initialised.
 */
using System.Linq;
using System.Threading;
using BridaRex.Models.Common.Firewall;
using BridaRex.Models.Dialogs;
using NdkCoreApiLib;
using Xunit;

namespace BridaRex.Tests.Screens
{
    [Collection("Screens")]
    public class FirewallRulesTests
    {
        /// <summary>
        /// Keeps the save event's data and sets Done, so the test can wait on a save that completes
        /// on another thread.
        /// </summary>
        class SaveListener : INDKListener
        {
            public readonly ManualResetEventSlim Done = new ManualResetEventSlim();
            public object Result;
            public void Notify(INDKEvent evt) { Result = evt.GetEventData(); Done.Set(); }
        }

        static object NewRule(NdkHost.ApplicationContext ctx, string descript, uint priority, string path)
        {
            var rule = (NdkHost.Rule)ctx.Firewall.CreateNewRule();
            rule.SetDescript(descript);
            rule.SetPriority(priority);
            rule.SetPath(path);
            object r = rule;
            // SetNewRule takes the rule by ref as object, so it is passed through a local of type
            // object.
            ctx.Firewall.SetNewRule(ref r);
            return rule;
        }

        static DialogFirewallRulesDisplayModel LoadModel(NdkHost.ApplicationContext ctx)
        {
            NewRule(ctx, "Browser", 30, @"C:\browser.exe");
            NewRule(ctx, "Mail", 20, @"C:\mail.exe");
            NewRule(ctx, "Updater", 10, @"C:\updater.exe");
            var model = new DialogFirewallRulesDisplayModel();
            // InitializeEx loads the rules already in the firewall, so they are created before it
            // runs.
            model.InitializeEx();
            return model;
        }

        [Fact]
        public void RulesAreListedHighestPriorityFirstAndFilteredByText()
        {
            var model = LoadModel(ScreenHost.Start());

            Assert.Equal(new[] { "Browser", "Mail", "Updater" }, model.Rules.Select(r => r.Descript));
            // The filter matches paths case-insensitively, so MAIL.EXE finds C:\mail.exe.
            model.SetFilter("MAIL.EXE");
            Assert.Equal("Mail", Assert.Single(model.Rules).Descript);
            model.SetFilter("");
            Assert.Equal(3, model.Rules.Count);
        }

        [Fact]
        public void MovingARuleSwapsPriorityWithItsNeighbourOnlyWhenAllowed()
        {
            var model = LoadModel(ScreenHost.Start());
            var mail = model.Rules.Single(r => r.Descript == "Mail");

            // Incrementing Mail (20) swaps it with Browser (30): Mail takes 30 and moves to the
            // top.
            model.incrementPriority(mail);
            Assert.Equal(new[] { "Mail", "Browser", "Updater" }, model.Rules.Select(r => r.Descript));
            Assert.Equal(30u, mail.Priority);

            // With EnablePriorityChange off the decrement is ignored, and Mail keeps 30.
            model.EnablePriorityChange = false;
            model.decrementPriority(mail);
            Assert.Equal(30u, mail.Priority);
        }

        [Fact]
        public void SaveWritesTheChangedRulesAndNotifiesTheListeners()
        {
            var ctx = ScreenHost.Start();
            var model = LoadModel(ctx);
            var updater = model.Rules.Single(r => r.Descript == "Updater");
            var listener = new SaveListener();
            // The singleton's listener list outlives the test, so the listener is removed again in
            // finally.
            SyncSaveRules.getInstance().listeners.Add(listener);
            try
            {
                // Decrementing Mail (20) swaps it with Updater (10), so the saved priority for
                // Updater becomes 20.
                model.decrementPriority(model.Rules.Single(r => r.Descript == "Mail"));

                Assert.True(SyncSaveRules.getInstance().Save());
                Assert.True(listener.Done.Wait(5000));
                Assert.Equal(true, listener.Result);
                Assert.Equal(20u, ctx.Firewall.Rules[updater.Guid].Values["Priority"]);
                // A second Save with nothing changed since the first returns false.
                Assert.False(SyncSaveRules.getInstance().Save());
            }
            finally { SyncSaveRules.getInstance().listeners.Remove(listener); }
        }
    }
}
