/*
 * Checks that an ask alert group added to the NDK alert pool fills AlertDummyModel's header, path
 * grid and ask state. Answering it with 4 must then discard that group in the pool, under its
 * GUID, with that answer.
 */
using BridaRex.Models.Alerts;
using NdkCoreApiLib;
using Xunit;

namespace BridaRex.Tests.Screens
{
    [Collection("Screens")]
    public class AlertAnswerTests
    {
        [Fact]
        public void AnAlertGroupFillsTheLayoutAndItsAnswerReachesThePool()
        {
            var ctx = ScreenHost.Start();
            var alert = new NDKStringMap();
            alert.SetElement("TitleText", "Blocked");
            alert.SetElement("Path", @"C:\x\tool.exe");
            alert.SetElement("Option1", "Allow");
            var model = new AlertDummyModel();

            model.Refresh(ctx.AlertPool.Add(true, "{A1}", alert));

            Assert.Equal("Blocked", model.PrimaryHeaderText);
            Assert.True(model.IsAskAlert);
            Assert.False(model.CloseActionVisible);
            Assert.Equal(@"C:\x\tool.exe", Assert.Single(model.ListGrid).FieldValue);
            // Answer returns true once it has passed the answer to the pool.
            Assert.True(model.Answer(4u));
            Assert.Equal(System.Tuple.Create("{A1}", 4u), Assert.Single(ctx.AlertPool.Discarded));
        }
    }
}
