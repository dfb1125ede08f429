using BridaRex.Utils;
using BridaRex.Utils.Alerts;
using NdkCoreApiLib;
using Xunit;

namespace BridaRex.Tests.Start
{
    // The alert groups the /App:Alerts mode reads from the alert pool (AlertGroups).
    public class AlertGroupsTests
    {
        [Fact]
        public void AskGroupsComeFirstWithTheirGuidAndFormType()
        {
            var pool = new NdkHost.AlertPool();
            var info = new NDKStringMap();
            var ask = new NDKStringMap();
            ask.SetElement("FormType", 22);
            pool.Add(false, "{I1}", info);
            pool.Add(true, "{A1}", ask);

            var groups = AlertGroups.Read(pool);

            Assert.Equal(new[] { "{A1}", "{I1}" }, groups.ConvertAll(AlertGroups.GetGuid));
            Assert.Equal(AlertsDefs.IdType.UntrustedFile, AlertGroups.GetFormType(groups[0]));
            // No FormType reads as 0, as in the toast manager.
            Assert.Equal(AlertsDefs.IdType.GenericMalware, AlertGroups.GetFormType(groups[1]));
        }
    }
}
